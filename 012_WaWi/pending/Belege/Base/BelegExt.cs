using System;
using DatabaseLibrary;
using FiBuModul.Zahlungsbedingungen;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Belege;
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
        private Ansprechpartner tempAnsprechpartner;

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
                decimal summe = 0.0M;
                foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
                    if (pos.Skontierbar)
                        summe += pos.GesamtPreisNetto;
                return summe;
            }
        }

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
            decimal kurs = KursVon(Währung);
            return kurs == 0 ? FMath.Round(Wert, AnzNKS) : FMath.Round(Wert * kurs, AnzNKS);
        }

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
            return DruckInBelegwährung ? Wert_BW2MW(Wert, AnzNKS, Währung) : FMath.Round(Wert, AnzNKS);
        }

        /// <summary>
        /// Wert in der Währung eines Katalogartikels: erst in die Mandantenwährung, dann in die Anzeige.
        /// </summary>
        public decimal KAW_zu_GUI(decimal Wert, int AnzNKS, Währung KatArtWährung)
        {
            decimal mw = KatArtWährung == null ? Wert : Wert / KatArtWährung.KursmandantenWährung;
            return MW_zu_GUI(mw, AnzNKS, null);
        }
    }
}
