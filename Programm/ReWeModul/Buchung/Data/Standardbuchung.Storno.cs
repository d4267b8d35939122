/*
 * Creates the ledger entries (Buchungsvorgang) of a standard booking and deletes them again. The
 * parameterless BuchungsvorgängeBuchen chooses a layout from the current tax key and the Soll and
 * Haben accounts. It writes Soll, Haben, tax and collective-account entries, then withholding tax.
 * The overload taking an open item posts that item's gain/loss amount and gives every entry its
 * own running number, returning the last one. BuchungsvorgängeLöschen loads each entry of the
 * booking by ID, runs its correction and cost-centre cleanup, and finally calls Löschen. All three
 * share the aktBuchVorgang field, which always refers to the entry created or loaded last.
 */
using System;
using System.Collections.Generic;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using ReWeModul;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;

namespace ReWeModul.Buchung.Data
{
    public partial class Standardbuchung : ILockableDatensatz
    {
        /// <summary>
        /// Splits the booking amount into entries using the first matching layout: the null tax
        /// key, a key of type Mehrwertsteuer, a Soll account with Vorst function, or the fallback.
        /// Each new Buchungsvorgang overwrites aktBuchVorgang, so afterwards the field refers only
        /// to the last entry created. QuellensteuerBuchen is called at the end whichever layout was
        /// taken.
        /// </summary>
        public void BuchungsvorgängeBuchen()
        {
            // Only the null-key layout works from this running copy; the other layouts read betrag
            // directly.
            decimal aktBetrag = betrag;
            // The collective account that mirrors entries on customer or supplier accounts; it is
            // chosen below before any layout uses it.
            IKontoInterface aktSammelkonto;

            // Both account kinds are read once here; later checks compare these cached values,
            // though some layouts read KontoArt again from the accounts.
            KontoArt soll = KontoSoll.KontoArt;
            KontoArt haben = KontoHaben.KontoArt;

            // Withholding tax counts only when the flag is set, a location source exists and
            // QStGwStBetrag is nonzero. With the flag on but an amount of 0, the suffix stays
            // empty and the location ID stays 0.
            bool quellensteuer = this.Quellensteuerbuchen &&
                (this.QStSchlüsselGwSt != null || this.Ort != null) &&
                this.QStGwStBetrag != 0;

            // These defaults are what every entry receives when there is no withholding tax: no
            // text suffix and location 0.
            string zeilenText = "";
            int ortID = 0;

            if (quellensteuer)
            {
                // Ort wins over the key: when both Ort and QStSchlüsselGwSt are set, suffix and ID
                // come from Ort. The leading space lets the suffix be appended straight to
                // BuchungText.
                if (this.Ort != null)
                {
                    zeilenText = " " + this.Ort.Ortsname;
                    ortID = this.Ort.ID;
                }
                else if (this.QStSchlüsselGwSt != null)
                {
                    zeilenText = " " + this.QStSchlüsselGwSt.Ortsbezeichnung;
                    ortID = this.QStSchlüsselGwSt.OrtID;
                }
            }

            // A supplier on either side selects the purchase collective account, including a
            // supplier paired with a customer. All other combinations, two Sachkonten among them,
            // use the sales account.
            if (soll == KontoArt.Lieferant || haben == KontoArt.Lieferant)
            {
                aktSammelkonto = this.SammelkontoEK;
                _ = this.fibuParameter.SaldenvortragLikonto;
            }
            else
            {
                aktSammelkonto = this.SammelkontoVK;
                _ = this.fibuParameter.SaldenvortragKukonto;
            }

            // Null tax key: no tax entry is written, and the amounts carry only withholding-tax
            // and discount adjustments. Example with betrag 1000, QStGesamtBetrag 50, a
            // PersonKonto on Haben and no Skonto: Soll gets 1050, tempBetrag drops to 950 and
            // Haben gets 950 + 50 = 1000. tempBetrag then returns to 1000 for the collective
            // entries.
            if (this.AktStSchl.ID == FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID)
            {
                decimal tempBetrag = aktBetrag;

                // This condition must match the one before the Haben entry. The +Q here and the
                // -2Q there net to betrag - Q, and the Haben entry adds Q back. When the condition
                // is false, Soll gets betrag and Haben gets betrag + Q.
                if (this.KontoHaben is PersonKonto || (this.KontoSoll is SachKonto && this.KontoHaben is SachKonto && this.KontoSoll.Funktion == KontoFunktion.Vorst && this.KontoHaben.Funktion == KontoFunktion.KeineUmsatzbuchung))
                {
                    tempBetrag += QStGesamtBetrag;
                }

                //Skonto beim Soll Konto
                if (this.SkontoEin)
                {
                    // By operator precedence this reads: soll is not a Sachkonto, or the booking
                    // is a carry-forward whose Soll account is marked as a carry-forward account
                    // in the setup and is none of fibuParameter's three carry-forward accounts.
                    // Only then is SkontoBetrag added and the account's own tax key used.
                    if (soll != KontoArt.Sachkonto || this.VortragBuchung &&
                        this.KontoSoll.IstSaldenVortragskontoEinrichtung &&
                        this.KontoSoll.ID != this.fibuParameter.SaldenvortragSKkonto.ID &&
                        this.KontoSoll.ID != this.fibuParameter.SaldenvortragKukonto.ID &&
                        this.KontoSoll.ID != this.fibuParameter.SaldenvortragLikonto.ID)
                    {
                        // The Soll entry takes the Soll-side cost centre and cost unit; its text
                        // and location carry the withholding-tax suffix and location ID.
                        this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll,
                                                                  this.KontoHaben, tempBetrag + this.SkontoBetrag,
                                                                  KontoSeite.Soll, this.kstSoll, this.ktrSoll,
                                                                  this.KontoSoll.Steuerschlüssel,
                                                                  this.BuchungText + zeilenText, ortID);
                    }
                    else
                    {
                        // Skonto is on but the account is excluded by the rule above, so the plain
                        // amount is posted under the booking's current key.
                        this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll,
                                                                  this.KontoHaben, tempBetrag, KontoSeite.Soll,
                                                                  this.kstSoll, this.ktrSoll, this.AktStSchl,
                                                                  this.BuchungText + zeilenText, ortID);
                    }
                }
                else
                {
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll, this.KontoHaben, tempBetrag,
                                                              KontoSeite.Soll, this.kstSoll, this.ktrSoll,
                                                              this.AktStSchl, this.BuchungText + zeilenText, ortID);
                }

                // Undoes the +Q and subtracts Q once more, leaving betrag - Q; every Haben entry
                // below adds QStGesamtBetrag back.
                if (this.KontoHaben is PersonKonto || (this.KontoSoll is SachKonto && this.KontoHaben is SachKonto && this.KontoSoll.Funktion == KontoFunktion.Vorst && this.KontoHaben.Funktion == KontoFunktion.KeineUmsatzbuchung))
                {
                    tempBetrag -= 2 * QStGesamtBetrag;
                }

                //Skonto beim Haben Konto
                if (this.SkontoEin)
                {
                    // Same precedence rule as on the Soll side, tested on KontoHaben.
                    if (haben != KontoArt.Sachkonto || this.VortragBuchung &&
                        this.KontoHaben.IstSaldenVortragskontoEinrichtung &&
                        this.KontoHaben.ID != this.fibuParameter.SaldenvortragSKkonto.ID &&
                        this.KontoHaben.ID != this.fibuParameter.SaldenvortragKukonto.ID &&
                        this.KontoHaben.ID != this.fibuParameter.SaldenvortragLikonto.ID)
                    {
                        // Haben entries use the overload without a location argument, and their
                        // text lacks the withholding-tax suffix.
                        this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, tempBetrag + this.SkontoBetrag + QStGesamtBetrag, KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.KontoHaben.Steuerschlüssel, this.BuchungText);
                    }
                    else
                    {
                        // The discount is not added here, but Q still is, so the Haben amount
                        // equals betrag when the condition before the Haben entries held and
                        // betrag + Q otherwise.
                        this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, tempBetrag + QStGesamtBetrag, KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.AktStSchl, this.BuchungText);
                    }
                }
                else
                {
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, tempBetrag + QStGesamtBetrag, KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.AktStSchl, this.BuchungText);
                }

                // Q is restored only for a PersonKonto on Haben, so the collective entries get
                // betrag. In the Vorst/KeineUmsatzbuchung Sachkonto case tempBetrag stays at
                // betrag - Q.
                if (this.KontoHaben is PersonKonto)
                {
                    tempBetrag += QStGesamtBetrag;
                }

                //Kunde oder Lieferant
                if (this.SkontoEin)
                {
                    // Whenever Skonto is on, the collective entries include the discount,
                    // regardless of the carry-forward exclusion applied to the Soll and Haben
                    // entries.
                    tempBetrag += this.SkontoBetrag;
                }

                // A personal account on the Soll side is mirrored onto the collective account on
                // the same side, with location 0 and the plain text.
                if (soll == KontoArt.Lieferant || soll == KontoArt.Kunde)
                {
                    //auf die Lieferanten / Kunden- konten
                    this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoHaben, tempBetrag, KontoSeite.Soll, this.kstSoll, this.ktrSoll, this.KontoSoll.Steuerschlüssel, this.BuchungText, 0);
                }

                // This test is independent of the Soll-side one, so two personal accounts produce
                // two mirror entries on the same collective account.
                if (haben == KontoArt.Lieferant || haben == KontoArt.Kunde)
                {
                    //auf die Lieferanten / Kunden- konten
                    this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoSoll, tempBetrag, KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.KontoHaben.Steuerschlüssel, this.BuchungText, 0);
                }
            }
            else if (this.AktStSchl.Schlüsselart == SchlüsselArt.Mehrwertsteuer)
            {
                // Mehrwertsteuer key: one side takes the gross amount without cost objects; the
                // other takes net plus QStGesamtBetrag with cost objects and location, plus a
                // separate MwstKonto entry. Example with gross 119, SteuerBetrag[0] 19 and Q 0:
                // 119 against 100 + 19, so both sides balance. A Haben account with Mehrwertst
                // function puts the gross on Soll; otherwise the layout is mirrored. Only the
                // first SteuerBetrag element is used, so the array needs at least one.
                if (KontoHaben.Funktion == KontoFunktion.Mehrwertst)
                {
                    //Mehrwertsteuer Nettobetrag = Bruttobetrag
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll, this.KontoHaben, betrag,
                                                   KontoSeite.Soll, null, null, this.AktStSchl, this.BuchungText);

                    //auf das Haben Konto
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, betrag - this.SteuerBetrag[0] + QStGesamtBetrag,
                        KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.AktStSchl, this.BuchungText + zeilenText, ortID);

                    //auf das wie der MwSt- konto
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.MwstKonto, this.KontoSoll, this.SteuerBetrag[0], KontoSeite.Haben,
                        null, null, this.AktStSchl, Sprachtools.Translate("MwSt. ") + this.BuchungText + zeilenText, ortID);

                    //Kunde oder Lieferant
                    if (this.KontoSoll.KontoArt == KontoArt.Lieferant || this.KontoSoll.KontoArt == KontoArt.Kunde)
                    {
                        //auf die Lieferanten / Kunden- konten
                        this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoHaben, betrag, KontoSeite.Soll,
                            null, null, this.KontoSoll.Steuerschlüssel, this.BuchungText, 0);
                    }
                }
                else
                {
                    //Mehrwertsteuer Nettobetrag = Bruttobetrag
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, betrag,
                                                  KontoSeite.Haben, null, null, this.AktStSchl, this.BuchungText);

                    //auf das Soll Konto
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll, this.KontoHaben, betrag - this.SteuerBetrag[0] + QStGesamtBetrag,
                                                    KontoSeite.Soll, this.kstSoll, this.ktrSoll, this.AktStSchl, this.BuchungText + zeilenText, ortID);

                    //auf das wie der MwSt- konto
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.MwstKonto, this.KontoHaben, this.SteuerBetrag[0], KontoSeite.Soll,
                        null, null, this.AktStSchl, Sprachtools.Translate("MwSt. ") + this.BuchungText + zeilenText, ortID);

                    //Lieferant oder Kunde
                    if (this.KontoHaben.KontoArt == KontoArt.Lieferant || this.KontoHaben.KontoArt == KontoArt.Kunde)
                    {
                        //auf die Lieferanten / Kunden- konten
                        this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoSoll, betrag, KontoSeite.Haben,
                            null, null, this.KontoHaben.Steuerschlüssel, this.BuchungText);
                    }
                }
            }
            else if (this.KontoSoll.Funktion == KontoFunktion.Vorst)
            {
                // Soll account with Vorst function: Haben takes the gross betrag without cost
                // objects, and Soll takes betrag - SteuerBetrag[0] + Q with cost objects and
                // location. Example with gross 107, tax 7 and Q 0: Haben 107, Soll 100, VStKonto
                // 7. A customer or supplier on Haben gets a collective mirror on the Haben side.
                this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, betrag,
                                                   KontoSeite.Haben, null, null, this.AktStSchl, this.BuchungText);

                //auf das Soll Konto
                this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll, this.KontoHaben, betrag - this.SteuerBetrag[0] + QStGesamtBetrag,
                                                KontoSeite.Soll, this.kstSoll, this.ktrSoll, this.AktStSchl, this.BuchungText + zeilenText, ortID);

                //auf das wie der VSt- konto
                if (this.SteuerBetrag[0] != 0.0M)
                {
                    // A zero tax amount writes no VStKonto entry; the Soll entry then simply
                    // carries betrag + Q.
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.VStKonto, this.KontoHaben, this.SteuerBetrag[0], KontoSeite.Soll,
                        null, null, this.AktStSchl, Sprachtools.Translate("VorSt. ") + this.BuchungText + zeilenText, ortID);

                }

                //Kunde oder Lieferant
                if (this.KontoHaben.KontoArt == KontoArt.Lieferant || this.KontoHaben.KontoArt == KontoArt.Kunde)
                {
                    //auf die Lieferanten / Kunden- konten
                    this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoSoll, betrag,
                        KontoSeite.Haben, null, null, this.KontoHaben.Steuerschlüssel, this.BuchungText, 0);
                }
            }
            else
            {
                // Fallback for a key that is neither null nor Mehrwertsteuer with a Soll account
                // not marked Vorst. Soll takes the gross without cost objects, and Haben takes the
                // net plus Q with cost objects. For a nonzero tax, VStKonto is posted on the Haben
                // side. A personal Soll account gets a collective mirror.
                this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoSoll, this.KontoHaben, betrag,
                    KontoSeite.Soll, null, null, this.AktStSchl, this.BuchungText, 0);

                //auf das Haben Konto
                this.aktBuchVorgang = new Buchungsvorgang(this, this.KontoHaben, this.KontoSoll, betrag - this.SteuerBetrag[0] + QStGesamtBetrag,
                    KontoSeite.Haben, this.kstHaben, this.ktrHaben, this.AktStSchl, this.BuchungText + zeilenText, ortID);

                //auf das wie der VSt- konto
                if (this.SteuerBetrag[0] != 0.0M)
                {
                    // As in the Vorst layout, a zero tax amount produces no separate tax entry.
                    this.aktBuchVorgang = new Buchungsvorgang(this, this.VStKonto, this.KontoSoll, this.SteuerBetrag[0], KontoSeite.Haben,
                        null, null, this.AktStSchl, Sprachtools.Translate("VorSt. ") + this.BuchungText + zeilenText, ortID);
                }

                //Kunde oder Lieferant
                if (this.KontoSoll.KontoArt == KontoArt.Lieferant || this.KontoSoll.KontoArt == KontoArt.Kunde)
                {
                    //auf die Lieferanten / Kunden - konten
                    this.aktBuchVorgang = new Buchungsvorgang(this, aktSammelkonto, this.KontoHaben, betrag, KontoSeite.Soll,
                        null, null, this.KontoSoll.Steuerschlüssel, this.BuchungText, 0);
                }
            }

            // Runs after whichever layout was taken, so withholding-tax entries always follow the
            // regular ones.
            this.QuellensteuerBuchen();
        }

        /// <summary>
        /// Die Buchungsvorgänge werden erstellt. Hierbei ist auszuführen das, 
        /// in Abhängigkeit vom Soll- und Haben Konto, jeweils 2 oder möglicherweise 4 
        /// Buchungsvorgänge erstellt werden. Dies ist abhängig von der Schlüssel- Buchungsart
        /// und der Kontoart der Sach oder Personenkonten. Bei Sammelkonten von Lieferanten und Kunden
        /// sind immer 2 weitere Buchungsvorgänge zur Buchung vorzugeben.
        /// </summary>
        public LaufendeNummer BuchungsvorgängeBuchen(OffenePosten aktOP,
            LaufendeNummer aktuelleNummer)
        {
            // The default collective account is the sales one of the open item's own booking
            // (aktOP.AktBuchung), not of this booking.
            IKontoInterface aktSammelkonto = aktOP.AktBuchung.SammelkontoVK;
            _ = fibuParameter.SaldenvortragKukonto;

                // Supplier is tested before customer, so a supplier/customer pair uses the
                // purchase account; with no personal account on either side, the default remains.
                if (KontoSoll.KontoArt == KontoArt.Lieferant || KontoHaben.KontoArt == KontoArt.Lieferant)
                {
                    aktSammelkonto = aktOP.AktBuchung.SammelkontoEK;
                    _ = fibuParameter.SaldenvortragLikonto;
                }
                else if (KontoSoll.KontoArt == KontoArt.Kunde || KontoHaben.KontoArt == KontoArt.Kunde)
                {
                    aktSammelkonto = aktOP.AktBuchung.SammelkontoVK;
                    _ = fibuParameter.SaldenvortragKukonto;
                }

                // Only the null tax key creates entries here. Any other key goes to
                // IstVersteuerung, and aktuelleNummer is returned exactly as passed in.
                if (this.AktStSchl.ID == FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID)
                {
                    try
                    {
                        decimal aktBetrag = Math.Abs(aktOP.Restbetrag);

                        // Every entry in this layout posts this gain/loss amount from the open
                        // item. It is computed from the booking's accounts, the foreign-currency
                        // flag, the decimal places and the key; the leading false is passed as it
                        // stands.
                        decimal gewinnVerlustBetrag = aktOP.KursGuVBerechnen(false, this.kontoSoll, this.kontoHaben,
                            IsFremdwährung, NachkommaStelle, this.AktStSchl);

                        // Chooses the orientation. With a supplier or customer on Soll and a
                        // positive remainder, or on Haben and a negative remainder, each account
                        // is posted on its own side. In every other case, including a Restbetrag
                        // of 0, each account goes to the opposite side. Cost centre and cost unit
                        // stay with the account, not the side.
                        if ((this.kontoSoll.KontoArt == KontoArt.Lieferant && aktOP.Restbetrag > 0) ||
                            (this.kontoHaben.KontoArt == KontoArt.Lieferant && aktOP.Restbetrag < 0) ||
                            (this.kontoHaben.KontoArt == KontoArt.Kunde && aktOP.Restbetrag < 0) ||
                            (this.kontoSoll.KontoArt == KontoArt.Kunde && aktOP.Restbetrag > 0))
                        {
                            // A personal account with a discount takes the full amount under its
                            // own tax key; otherwise the discount is deducted under AktStSchl.
                            // Example with amount 500, SkontoAbzug 10, a customer on Soll and a
                            // Sachkonto on Haben: Soll 500, Haben 490. With SkontoAbzug 0 both
                            // entries take 500.
                            if (aktOP.SkontoAbzug != 0.0M && this.kontoSoll.KontoArt != KontoArt.Sachkonto)
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoSoll,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Soll,//aktKontoSeite
                                    this.kstSoll,//aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.kontoSoll.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                // Each entry receives the open item's two voucher numbers
                                // immediately after it is created.
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                // The next running number is built from the last Nummer with a
                                // query joining buchungsvorgang via buchung to buchungsperiode,
                                // filtered on the period's JahrID, so numbering runs per fiscal
                                // year. The next entry receives this new object, which is also
                                // what the method returns.
                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                            else
                            {
                                // Sachkonto or no discount: the amount net of SkontoAbzug is
                                // posted under the booking's current key.
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoSoll,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag - aktOP.SkontoAbzug,//aktBetrag
                                    KontoSeite.Soll,//aktKontoSeite
                                    this.kstSoll,//aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.AktStSchl,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // The same discount rule applied to the Haben account, which here
                            // lands on KontoSeite.Haben.
                            if (aktOP.SkontoAbzug != 0.0M && this.kontoHaben.KontoArt != KontoArt.Sachkonto)
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoHaben,//aktSollKonto
                                    this.kontoSoll, //aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstHaben, //aktSollKst
                                    this.ktrHaben, //aktSollKtr
                                    this.kontoHaben.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                            else
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoHaben,//aktSollKonto
                                    this.kontoSoll,//aktHabenKonto
                                    gewinnVerlustBetrag - aktOP.SkontoAbzug,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstHaben,//aktSollKst
                                    this.ktrHaben,//aktSollKtr
                                    this.AktStSchl,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // Collective mirrors always post the full gain/loss amount, whatever
                            // the discount, under the personal account's own tax key.
                            if (this.kontoSoll.KontoArt == KontoArt.Lieferant || this.kontoSoll.KontoArt == KontoArt.Kunde)
                            {
                                //auf die Lieferanten / Kunden- konten
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    aktSammelkonto,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Soll,//aktKontoSeite
                                    this.kstSoll,//aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.kontoSoll.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                // The join text is split across literals but concatenates to the
                                // same query used for the other entries.
                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b" +
                                    " ON b.BuchungID=bv.BuchungID" +
                                    " JOIN buchungsperiode bp" +
                                    " ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // Independent of the Soll-side test, so two personal accounts each
                            // consume a running number for their own mirror.
                            if (this.kontoHaben.KontoArt == KontoArt.Lieferant || this.kontoHaben.KontoArt == KontoArt.Kunde)
                            {
                                //auf die Lieferanten / Kunden- konten
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    aktSammelkonto,//aktSollKonto
                                    this.kontoSoll,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstHaben, //aktSollKst
                                    this.ktrHaben, //aktSollKtr
                                    this.kontoHaben.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b" +
                                    " ON b.BuchungID=bv.BuchungID" +
                                    " JOIN buchungsperiode bp" +
                                    " ON bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                        }
                        else
                        {
                            // Swapped orientation with the same amount and discount rules: the
                            // Soll account is posted on KontoSeite.Haben and the Haben account on
                            // Soll, and the collective mirrors swap sides as well.
                            if (aktOP.SkontoAbzug != 0.0M && this.kontoSoll.KontoArt != KontoArt.Sachkonto)
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoSoll,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstSoll,//aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.kontoSoll.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON  bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                            else
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoSoll,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag - aktOP.SkontoAbzug,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstSoll,//aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.AktStSchl,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp on bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // Discount rule for the Haben account, posted here on the Soll side.
                            if (aktOP.SkontoAbzug != 0.0M && this.kontoHaben.KontoArt != KontoArt.Sachkonto)
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoHaben,//aktSollKonto
                                    this.kontoSoll,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Soll,//aktKontoSeite
                                    this.kstHaben,//aktSollKst
                                    this.ktrHaben,//aktSollKtr
                                    this.kontoHaben.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp on bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                            else
                            {
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    this.kontoHaben,//aktSollKonto
                                    this.kontoSoll,//aktHabenKonto
                                    gewinnVerlustBetrag - aktOP.SkontoAbzug,//aktBetrag
                                    KontoSeite.Soll, //aktKontoSeite
                                    this.kstHaben,//aktSollKst
                                    this.ktrHaben, //aktSollKtr
                                    this.AktStSchl, //aktStSchl
                                    this.BuchungText, //aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp on bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // The Soll-side personal account's mirror, on the Haben side in this
                            // orientation.
                            if (this.kontoSoll.KontoArt == KontoArt.Lieferant || this.kontoSoll.KontoArt == KontoArt.Kunde)
                            {
                                //auf die Lieferanten / Kunden- konten
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    aktSammelkonto,//aktSollKonto
                                    this.kontoHaben,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Haben,//aktKontoSeite
                                    this.kstSoll, //aktSollKst
                                    this.ktrSoll,//aktSollKtr
                                    this.kontoSoll.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp on bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer",
                                    "JahrID=" + this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }

                            // The Haben-side personal account's mirror, on the Soll side in this
                            // orientation.
                            if (this.kontoHaben.KontoArt == KontoArt.Lieferant || this.kontoHaben.KontoArt == KontoArt.Kunde)
                            {
                                //auf die Lieferanten / Kunden- konten
                                this.aktBuchVorgang = new Buchungsvorgang(this,//aktBuchung
                                    aktSammelkonto,//aktSollKonto
                                    this.kontoSoll,//aktHabenKonto
                                    gewinnVerlustBetrag,//aktBetrag
                                    KontoSeite.Soll,//aktKontoSeite
                                    this.kstHaben,//aktSollKst
                                    this.ktrHaben,//aktSollKtr
                                    this.kontoHaben.Steuerschlüssel,//aktStSchl
                                    this.BuchungText,//aktText
                                    aktuelleNummer);
                                this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);

                                aktuelleNummer = new LaufendeNummer(dbConn,
                                    false,
                                    "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp on bp.PeriodeID=b.PeriodeID",
                                    "bv.Nummer", "JahrID=" +
                                    this.AktPeriode.JahrID.ToString(),
                                    false,
                                    aktuelleNummer.Nummer);
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    // Non-null keys are handed to IstVersteuerung, and no running numbers are
                    // taken from aktuelleNummer here.
                    this.IstVersteuerung();
                }

                // The parameter is reassigned only locally, so a caller booking several open items
                // must continue with this returned number.
                return aktuelleNummer;
        }
        /// <summary>
        /// Die Buchungsvorgänge der Buchung werden aus der Datenbank gelöscht.
        /// </summary>
        public void BuchungsvorgängeLöschen()
        {
            try
            {
                // Cleared first so that, for a booking without entries, the final Löschen call is
                // skipped instead of acting on a leftover entry.
                aktBuchVorgang = null;
                // Entry IDs are selected by BuchungID, which is concatenated into the SQL text, so
                // the parameter array is empty.
                List<int> buchungsvorgangIDs = this.dbConn.getSingleColumn_Int32("SELECT BuchungvorgangID FROM buchungsvorgang WHERE BuchungID="
                    + this.BuchungID.ToString(), new DatabaseLibrary.Parameter[0]);

                foreach(int vorgangID in buchungsvorgangIDs)
                {
                    // Each entry is loaded by ID with the two trailing zeros passed as they stand.
                    // KorrekturKontenErstellen receives this booking before any cost-accounting
                    // cleanup.
                    aktBuchVorgang = new Buchungsvorgang(user, vorgangID, 0, 0);
                    aktBuchVorgang.KorrekturKontenErstellen(this);
                    // Cost-centre postings are removed only for bookings whose Herkunft is neither
                    // Reisekosten nor FB.
                    if(Herkunft != Herkunft.Reisekosten && Herkunft != Herkunft.FB)
                    {
                        aktBuchVorgang.KSTBuchenLöschen(AktPeriode);
                    }
                }

                // Löschen runs once, after every entry has had its correction and cost-centre
                // handling. It is called on the last loaded entry with this booking passed in.
                if (aktBuchVorgang != null)
                {
                    aktBuchVorgang.Löschen(this);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
