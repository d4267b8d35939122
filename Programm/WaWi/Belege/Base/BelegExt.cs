/*
 * Serves as the shared base for document totals and currency conversion. It reaches the concrete
 * document through the IBeleg cast in Beleg, so a subclass that does not implement IBeleg fails
 * with an InvalidCastException on the first member that uses it. GesamtWerteAktualisieren first
 * builds the totals in document currency with GesamtWerteAktualisieren_BW, then converts each
 * value separately through Wert_BW2MW. The GUI conversions choose a direction by
 * DruckInBelegwährung and delegate to Wert_BW2MW or Wert_MW2BW. Both of those get their rate from
 * KursVon, which uses the given currency or else the document's own Kurs.
 */
using System;
using System.Collections.ObjectModel;
using DatabaseLibrary;
using FiBuModul.Zahlungsbedingungen;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Gemeinsame Basis von BelegBase und Beleg_aus_DB: Umrechnung der Werte zwischen Belegwährung (BW, so in der DB),
    /// Mandantenwährung (MW), Anzeige (GUI, je nach "In Belegwährung drucken") und Katalogartikelwährung (KAW).
    /// Der Kurs ist der Kurs der Belegwährung zur Mandantenwährung: MW = BW / Kurs.
    /// </summary>
    public abstract class BelegExt
    {
        /// <summary>
        /// Ein Beleg führt höchstens drei Steuerschlüssel (Kopfspalten 1 bis 3).
        /// </summary>
        protected const int AnzahlSteuerschlüssel = 3;

        // Von BelegBase (aus dem Beleg im Speicher) und Beleg_aus_DB (aus der Datenbankzeile) gesetzt.
        protected int belegID;
        protected decimal kurs;
        protected int währungID;
        protected Währung währung;
        protected BelegDruckeinstellungen belegDruckeinstellungen = BelegDruckeinstellungen.KeineAnsicht;
        protected Preisbasis preisbasisÜberführung;

        protected Ansprechpartner tempAnsprechpartner;

        /// <summary>
        /// Every member below that reads document data goes through this cast, not through the
        /// protected fields above.
        /// </summary>
        private IBeleg Beleg => (IBeleg)this;

        // Von BelegBase (aus dem Beleg im Speicher) und Beleg_aus_DB (aus der Datenbankzeile) überschrieben.
        public abstract BelegTyp BelegTyp { get; set; }
        public abstract BruttoNetto BruttoNetto { get; set; }
        public abstract ZephirDate BelegDatum { get; set; }
        public abstract Währung Währung { get; set; }
        public abstract int NksBelegwährung { get; set; }
        public abstract Zahlungsbedingung Zahlungsbedingung { get; set; }
        public abstract Steuerschlüsselwrapper Steuerschlüssel { get; }
        public abstract decimal BelegRabatt { get; set; }
        public abstract decimal EnergiekostenZuschlag { get; set; }
        public abstract decimal SteuerBetrag { get; }
        public abstract decimal SteuerBetragGaeb { get; set; }

        /// <summary>
        /// Typschlüssel des Belegs (Standard, Abschlags-, Teilschluss-, Schlussrechnung, ...); BelegBase und Beleg_aus_DB
        /// geben ihn mit "new" weiter.
        /// </summary>
        public TypSchlüssel TypSchlüssel { get; set; }

        /// <summary>
        /// Nur für die Dauer einer Bearbeitung gemerkter Ansprechpartner; er wird nicht gespeichert.
        /// </summary>
        public Ansprechpartner TempAnsprechpartner
        {
            get => tempAnsprechpartner;
            set => tempAnsprechpartner = value;
        }

        /// <summary>
        /// Summe der skontierbaren Artikelpositionen (Gesamtpreis netto), Grundlage des Skontos im Belegdruck.
        /// </summary>
        public decimal SkontierbarSumme
        {
            get
            {
                // Unlike GesamtWerteAktualisieren_BW, this counts every position, including those
                // with a non-normal AlternativPosition, those marked NichtEnthalten and parts of a
                // SuperPosition. It applies no document discount or surcharge, and an empty
                // position list gives 0.
                decimal summe = 0.0M;
                foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
                    if (pos.Skontierbar)
                        summe += pos.GesamtPreisNetto;
                return summe;
            }
        }

        /// <summary>
        /// Summen des Belegs in Belegwährung ([0]) und Mandantenwährung ([1], mit dem Kurs des Belegs bzw. der
        /// angegebenen Währung umgerechnet).
        /// </summary>
        public BelegStatistik[] GesamtWerteAktualisieren(ReadOnlyCollection<IArtikelPosition> Positionen, Steuerschlüsselwrapper Steuerschlüssel,
            Währung Währung, User User, bool GaebModus)
        {
            // Discount and surcharge come from the document itself, not from parameters, so the
            // caller cannot override them here.
            BelegStatistik bw = GesamtWerteAktualisieren_BW(Positionen, Beleg.BelegRabatt, Beleg.EnergiekostenZuschlag, Steuerschlüssel, GaebModus);
            int nks = Beleg.NksBelegwährung;
            // Each value is rounded to the document currency's decimals after dividing by the
            // rate. For example, at Kurs 1.25 a BW value of 100.00 becomes 80.00 MW.
            Func<decimal, decimal> mw = w => Wert_BW2MW(w, nks, Währung);
            // Each total is converted and rounded on its own, so the MW brutto can differ by one
            // rounding unit from MW netto plus MW tax. The margins are copied unconverted.
            BelegStatistik m = new BelegStatistik
            {
                BruttoGesamtWert = mw(bw.BruttoGesamtWert), BruttoGesamtWertGaeb = mw(bw.BruttoGesamtWertGaeb),
                EkpTotal = mw(bw.EkpTotal), EkpTotalGaeb = mw(bw.EkpTotalGaeb),
                Marge = bw.Marge, MargeGaeb = bw.MargeGaeb,
                NettoGesamtWert = mw(bw.NettoGesamtWert), NettoGesamtWertGaeb = mw(bw.NettoGesamtWertGaeb),
                QStGewinnBasisBetrag = mw(bw.QStGewinnBasisBetrag), QStGewinnSteuerBetrag = mw(bw.QStGewinnSteuerBetrag),
                QStGwStBasisBetrag = mw(bw.QStGwStBasisBetrag), QStGwStSteuerBetrag = mw(bw.QStGwStSteuerBetrag),
                QStMwStBasisBetrag = mw(bw.QStMwStBasisBetrag), QStMwStSteuerBetrag = mw(bw.QStMwStSteuerBetrag),
                RohGesamtWertBrutto = mw(bw.RohGesamtWertBrutto), RohGesamtWertBruttoGaeb = mw(bw.RohGesamtWertBruttoGaeb),
                RohGesamtWertNetto = mw(bw.RohGesamtWertNetto), RohGesamtWertNettoGaeb = mw(bw.RohGesamtWertNettoGaeb),
                Rohgewinn = mw(bw.Rohgewinn), RohgewinnGaeb = mw(bw.RohgewinnGaeb),
                Skontiert1 = mw(bw.Skontiert1), Skontiert1Gaeb = mw(bw.Skontiert1Gaeb),
                Skontiert2 = mw(bw.Skontiert2), Skontiert2Gaeb = mw(bw.Skontiert2Gaeb),
                Skontobetrag1 = mw(bw.Skontobetrag1), Skontobetrag1Gaeb = mw(bw.Skontobetrag1Gaeb),
                Skontobetrag2 = mw(bw.Skontobetrag2), Skontobetrag2Gaeb = mw(bw.Skontobetrag2Gaeb),
                SteuerBetrag = mw(bw.SteuerBetrag), SteuerBetragGaeb = mw(bw.SteuerBetragGaeb),
            };
            // Writes into the arrays of the new BelegStatistik, so they must already hold at least
            // AnzahlSteuerschlüssel entries.
            for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            {
                m.StSchlGesamtWert[i] = mw(bw.StSchlGesamtWert[i]);
                m.StSchlGesamtWertGaeb[i] = mw(bw.StSchlGesamtWertGaeb[i]);
                m.StSchlSteuerBetrag[i] = mw(bw.StSchlSteuerBetrag[i]);
                m.StSchlSteuerBetragGaeb[i] = mw(bw.StSchlSteuerBetragGaeb[i]);
                // "OhneKurs": die Werte stehen in beiden Ergebnissen unumgerechnet
                m.StSchlGesamtWertGaebOhneKurs[i] = bw.StSchlGesamtWertGaebOhneKurs[i];
                m.StSchlSteuerBetragGaebOhneKurs[i] = bw.StSchlSteuerBetragGaebOhneKurs[i];
            }
            return new[] { bw, m };
        }

        /// <summary>
        /// Summen des Belegs in Belegwährung aus seinen Artikelpositionen. Es zählen nur normale Positionen (keine
        /// Alternativ- oder Optionalpositionen, keine nicht enthaltenen, keine Teile einer Superposition). Je Steuerschlüssel
        /// des Kopfs (höchstens drei): Netto = Summe der Positionsnetto mit Belegrabatt und Energiekostenzuschlag
        /// (erst Rabatt, dann Zuschlag; wie GesamtPreisNettoMitBelegRabattZuschlag), Steuer = Netto * Steuersatz, beide auf
        /// die Nachkommastellen der Belegwährung gerundet. Skonto wie in Beleg_aus_DB: auf den Bruttowert der skontierbaren
        /// Positionen abzüglich der Quellensteuer, mit den Skontosätzen der Zahlungsbedingung. Die GAEB-Werte werden ebenso aus
        /// den GAEB-Gesamtpreisen gebildet; mit GaebModus gelten die GAEB-Gesamtpreise auch für die normalen Werte.
        /// </summary>
        public BelegStatistik GesamtWerteAktualisieren_BW(ReadOnlyCollection<IArtikelPosition> Positionen, decimal BelegRabatt,
            decimal EnergiekostenZuschlag, Steuerschlüsselwrapper Steuerschlüssel, bool GaebModus)
        {
            BelegStatistik stat = new BelegStatistik();
            int nks = Beleg.NksBelegwährung;
            // Discount and surcharge are percentages turned into factors. For example, BelegRabatt
            // 10 and EnergiekostenZuschlag 5 give 0.9 and 1.05, so a net 200.00 becomes 200 * 0.9
            // * 1.05 = 189.00. A discount of 100 makes every discounted value 0.
            decimal rabFaktor = 1M - BelegRabatt / 100M;
            decimal energieFaktor = 1M + EnergiekostenZuschlag / 100M;
            decimal[] netto = new decimal[AnzahlSteuerschlüssel];
            decimal[] nettoGaeb = new decimal[AnzahlSteuerschlüssel];
            decimal[] skontierbar = new decimal[AnzahlSteuerschlüssel];
            decimal[] skontierbarGaeb = new decimal[AnzahlSteuerschlüssel];
            decimal ohneSchlüssel = 0M, ohneSchlüsselGaeb = 0M, qSt = 0M;

            foreach (IArtikelPosition pos in Positionen)
            {
                // A null AlternativPosition counts as a normal position.
                if (pos.AlternativPosition != null && pos.AlternativPosition != AlternativPosition.Normal)
                    continue;
                if (pos.NichtEnthalten || pos.GehörtZuSuperPosition != null)
                    continue;

                decimal wertGaeb = pos.GesamtPreisNettoGaeb;
                // In GaebModus the normal and GAEB sums are built from the same GAEB price, so
                // both results match.
                decimal wert = GaebModus ? wertGaeb : pos.GesamtPreisNetto;
                stat.RohGesamtWertNetto += wert;
                stat.RohGesamtWertNettoGaeb += wertGaeb;
                // Purchase cost does not depend on GAEB prices, so the same amount goes into both
                // EKP totals.
                stat.EkpTotal += pos.EinzelNettoEKP * pos.Menge;
                stat.EkpTotalGaeb += pos.EinzelNettoEKP * pos.Menge;
                stat.QStGewinnSteuerBetrag += pos.QStGewinnBetrag;
                stat.QStMwStSteuerBetrag += pos.QStMwStBetrag;
                stat.QStGwStSteuerBetrag += pos.QStGwStBetrag;
                // The withholding-tax bases take the position value before document discount and
                // surcharge.
                if (pos.QStSchlüsselGewinn != null) stat.QStGewinnBasisBetrag += wert;
                if (pos.QStSchlüsselMwSt != null) stat.QStMwStBasisBetrag += wert;
                if (pos.QStSchlüsselGwSt != null) stat.QStGwStBasisBetrag += wert;

                // A position is matched by ID to the first of at most three header tax keys. If
                // its key is null or matches none, it goes into the untaxed sums and never into
                // the skonto base, even when it is Skontierbar.
                int slot = -1;
                for (int i = 0; i < Steuerschlüssel.Length && i < AnzahlSteuerschlüssel; i++)
                    if (pos.Steuerschlüssel != null && Steuerschlüssel[i] != null && Steuerschlüssel[i].ID == pos.Steuerschlüssel.ID)
                    {
                        slot = i;
                        break;
                    }
                if (slot < 0)
                {
                    ohneSchlüssel += wert;
                    ohneSchlüsselGaeb += wertGaeb;
                    continue;
                }
                netto[slot] += wert;
                nettoGaeb[slot] += wertGaeb;
                if (pos.Skontierbar)
                {
                    skontierbar[slot] += wert;
                    skontierbarGaeb[slot] += wertGaeb;
                }
            }
            // All three withholding-tax amounts are added into one sum, which is subtracted at
            // most once from the skonto base.
            qSt = stat.QStGewinnSteuerBetrag + stat.QStMwStSteuerBetrag + stat.QStGwStSteuerBetrag;

            decimal skontoBasis = 0M, skontoBasisGaeb = 0M;
            // die Quellensteuer geht nur einmal ab, beim ersten Steuerschlüssel mit skontierbarem Wert (wie in Beleg_aus_DB)
            int ersterSkonto = Array.FindIndex(skontierbar, w => w != 0M), ersterSkontoGaeb = Array.FindIndex(skontierbarGaeb, w => w != 0M);
            for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            {
                // A slot beyond the header's keys, or with a null key, is treated as a 0 percent
                // rate. Steuersatz is a percentage.
                decimal satz = i < Steuerschlüssel.Length && Steuerschlüssel[i] != null ? Steuerschlüssel[i].Steuersatz : 0M;
                // Discount and surcharge are applied to the slot's summed net before rounding. For
                // example, a net of 200 with factors 0.9 and 1.05 and 2 decimals gives 189.00, and
                // at 19 percent the tax is 35.91.
                stat.StSchlGesamtWert[i] = FMath.Round(netto[i] * rabFaktor * energieFaktor, nks);
                stat.StSchlSteuerBetrag[i] = FMath.Round(stat.StSchlGesamtWert[i] * satz / 100M, nks);
                stat.StSchlGesamtWertGaeb[i] = FMath.Round(nettoGaeb[i] * rabFaktor * energieFaktor, nks);
                stat.StSchlSteuerBetragGaeb[i] = FMath.Round(stat.StSchlGesamtWertGaeb[i] * satz / 100M, nks);
                stat.StSchlGesamtWertGaebOhneKurs[i] = stat.StSchlGesamtWertGaeb[i];
                stat.StSchlSteuerBetragGaebOhneKurs[i] = stat.StSchlSteuerBetragGaeb[i];
                stat.NettoGesamtWert += stat.StSchlGesamtWert[i];
                stat.SteuerBetrag += stat.StSchlSteuerBetrag[i];
                stat.NettoGesamtWertGaeb += stat.StSchlGesamtWertGaeb[i];
                stat.SteuerBetragGaeb += stat.StSchlSteuerBetragGaeb[i];
                // The raw brutto adds tax to the net before document discount and surcharge,
                // rounded per slot.
                stat.RohGesamtWertBrutto += FMath.Round(FMath.NettoSteuernAufschlagen(netto[i], satz), nks);
                stat.RohGesamtWertBruttoGaeb += FMath.Round(FMath.NettoSteuernAufschlagen(nettoGaeb[i], satz), nks);
                // The skonto base per slot is the discounted skontierbar net plus tax, minus the
                // withholding tax in the first skontierbar slot only, rounded per slot.
                if (skontierbar[i] != 0M)
                    skontoBasis += FMath.Round(FMath.NettoSteuernAufschlagen(skontierbar[i] * rabFaktor * energieFaktor, satz) - (i == ersterSkonto ? qSt : 0M), nks);
                if (skontierbarGaeb[i] != 0M)
                    skontoBasisGaeb += FMath.Round(FMath.NettoSteuernAufschlagen(skontierbarGaeb[i] * rabFaktor * energieFaktor, satz) - (i == ersterSkontoGaeb ? qSt : 0M), nks);
            }
            // Positionen ohne einen Steuerschlüssel des Kopfs zählen steuerfrei mit
            stat.NettoGesamtWert += FMath.Round(ohneSchlüssel * rabFaktor * energieFaktor, nks);
            // Untaxed positions do get discount and surcharge in the net total. In the raw brutto
            // they are added at their plain value, because they have no tax to add.
            stat.NettoGesamtWertGaeb += FMath.Round(ohneSchlüsselGaeb * rabFaktor * energieFaktor, nks);
            stat.RohGesamtWertBrutto += FMath.Round(ohneSchlüssel, nks);
            stat.RohGesamtWertBruttoGaeb += FMath.Round(ohneSchlüsselGaeb, nks);
            // The raw net sums are rounded once at the end, not per position.
            stat.RohGesamtWertNetto = FMath.Round(stat.RohGesamtWertNetto, nks);
            stat.RohGesamtWertNettoGaeb = FMath.Round(stat.RohGesamtWertNettoGaeb, nks);

            // Brutto is the sum of already rounded per-key values, so it matches the per-key lines
            // rather than a recomputation from raw sums.
            stat.BruttoGesamtWert = stat.NettoGesamtWert + stat.SteuerBetrag;
            stat.BruttoGesamtWertGaeb = stat.NettoGesamtWertGaeb + stat.SteuerBetragGaeb;
            // Gross profit uses the discounted net total against the undiscounted purchase cost.
            stat.Rohgewinn = stat.NettoGesamtWert - stat.EkpTotal;
            stat.RohgewinnGaeb = stat.NettoGesamtWertGaeb - stat.EkpTotalGaeb;
            stat.Marge = FMath.MargeVonRohgewinn(stat.Rohgewinn, stat.NettoGesamtWert);
            stat.MargeGaeb = FMath.MargeVonRohgewinn(stat.RohgewinnGaeb, stat.NettoGesamtWertGaeb);

            Zahlungsbedingung zb = Beleg.Zahlungsbedingung;
            // Without a Zahlungsbedingung both skonto rates fall to 0.
            decimal satz1 = zb != null ? zb.SkontoSatz : 0M, satz2 = zb != null ? zb.SkontoSatz2 : 0M;
            stat.Skontobetrag1 = FMath.Round(FMath.SkontoBerechnen(skontoBasis, satz1), nks);
            stat.Skontobetrag2 = FMath.Round(FMath.SkontoBerechnen(skontoBasis, satz2), nks);
            stat.Skontobetrag1Gaeb = FMath.Round(FMath.SkontoBerechnen(skontoBasisGaeb, satz1), nks);
            stat.Skontobetrag2Gaeb = FMath.Round(FMath.SkontoBerechnen(skontoBasisGaeb, satz2), nks);
            // The skonto amount is subtracted from the full brutto, which also contains positions
            // that are not skontierbar.
            stat.Skontiert1 = stat.BruttoGesamtWert - stat.Skontobetrag1;
            stat.Skontiert2 = stat.BruttoGesamtWert - stat.Skontobetrag2;
            stat.Skontiert1Gaeb = stat.BruttoGesamtWertGaeb - stat.Skontobetrag1Gaeb;
            stat.Skontiert2Gaeb = stat.BruttoGesamtWertGaeb - stat.Skontobetrag2Gaeb;
            return stat;
        }

        /// <summary>
        /// Missing print settings count as the flag not being set, so the GUI then works in MW.
        /// </summary>
        public bool DruckInBelegwährung => Beleg.BelegDruckeinstellungen != null
            && Beleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.InBelegwährungDrucken);

        /// <summary>
        /// Nachkommastellen der Preise: Einkaufsbelege nach den Einkaufs-, alle anderen nach den Verkaufspreisen.
        /// </summary>
        public int NksPreise => BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp)
            ? ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS
            : ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK;

        // Ohne Währung gilt der Kurs des Belegs; ein Kurs von 0 rechnet nicht um.
        private decimal KursVon(Währung Währung) => Währung != null ? Währung.KursmandantenWährung : Beleg.Kurs;

        public decimal Wert_BW2MW(decimal Wert, int AnzNKS)
        {
            return Wert_BW2MW(Wert, AnzNKS, null);
        }

        /// <summary>
        /// For example, at a rate of 1.25, 100.00 BW becomes 80.00 MW. A rate of 0 only rounds and
        /// leaves the value unconverted.
        /// </summary>
        public decimal Wert_BW2MW(decimal Wert, int AnzNKS, Währung Währung)
        {
            decimal kurs = KursVon(Währung);
            return kurs == 0 ? FMath.Round(Wert, AnzNKS) : FMath.Round(Wert / kurs, AnzNKS);
        }

        public decimal Wert_MW2BW(decimal Wert, int AnzNKS)
        {
            return Wert_MW2BW(Wert, AnzNKS, null);
        }

        /// <summary>
        /// Wandelt einen Wert von der Zahlungswährung in die DB-Währung (=Basiswährung) um
        /// </summary>
        public decimal Wert_MW2BW(decimal Wert, int AnzNKS, Währung Währung)
        {
            // This is the inverse of Wert_BW2MW: at a rate of 1.25, 80.00 MW becomes 100.00 BW. A
            // rate of 0 only rounds.
            decimal kurs = KursVon(Währung);
            return kurs == 0 ? FMath.Round(Wert, AnzNKS) : FMath.Round(Wert * kurs, AnzNKS);
        }

        /// <summary>
        /// Uses a fixed 2 decimals, not the document's NksBelegwährung.
        /// </summary>
        public decimal BW_zu_GUI(decimal Wert)
        {
            return BW_zu_GUI(Wert, 2, null);
        }

        public decimal BW_zu_GUI(decimal Wert, int AnzNKS)
        {
            return BW_zu_GUI(Wert, AnzNKS, null);
        }

        public decimal BW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung)
        {
            // With the print-in-document-currency flag the GUI shows BW, so only rounding happens.
            // Otherwise the value is converted to MW.
            return DruckInBelegwährung ? FMath.Round(Wert, AnzNKS) : Wert_BW2MW(Wert, AnzNKS, Währung);
        }

        public decimal GUI_zu_BW(decimal Wert)
        {
            return GUI_zu_BW(Wert, 2, null);
        }

        public decimal GUI_zu_BW(decimal Wert, int AnzNKS)
        {
            return GUI_zu_BW(Wert, AnzNKS, null);
        }

        public decimal GUI_zu_BW(decimal Wert, int AnzNKS, Währung Währung)
        {
            // This reverses BW_zu_GUI: MW input is multiplied back by the rate, while BW input is
            // only rounded.
            return DruckInBelegwährung ? FMath.Round(Wert, AnzNKS) : Wert_MW2BW(Wert, AnzNKS, Währung);
        }

        public decimal MW_zu_GUI(decimal Wert)
        {
            return MW_zu_GUI(Wert, 2, null);
        }

        public decimal MW_zu_GUI(decimal Wert, int AnzNKS)
        {
            return MW_zu_GUI(Wert, AnzNKS, null);
        }

        public decimal MW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung)
        {
            // With the flag set, the GUI shows BW, so an MW value is multiplied by the rate.
            // Without it, the value is only rounded.
            return DruckInBelegwährung ? Wert_MW2BW(Wert, AnzNKS, Währung) : FMath.Round(Wert, AnzNKS);
        }

        public decimal GUI_zu_MW(decimal Wert)
        {
            return GUI_zu_MW(Wert, 2, null);
        }

        public decimal GUI_zu_MW(decimal Wert, int AnzNKS)
        {
            return GUI_zu_MW(Wert, AnzNKS, null);
        }

        public decimal GUI_zu_MW(decimal Wert, int AnzNKS, Währung Währung)
        {
            // This reverses MW_zu_GUI: a GUI value in BW is divided by the rate to get MW.
            return DruckInBelegwährung ? Wert_BW2MW(Wert, AnzNKS, Währung) : FMath.Round(Wert, AnzNKS);
        }

        /// <summary>
        /// Wert in der Währung eines Katalogartikels: erst in die Mandantenwährung, dann in die Anzeige.
        /// </summary>
        public decimal KAW_zu_GUI(decimal Wert, int AnzNKS, Währung KatArtWährung)
        {
            // The intermediate MW value is not rounded; only MW_zu_GUI rounds it. For example, 50
            // at a catalog rate of 0.5 gives 100 MW before display conversion.
            decimal mw = KatArtWährung == null ? Wert : Wert / KatArtWährung.KursmandantenWährung;
            return MW_zu_GUI(mw, AnzNKS, null);
        }
    }
}
