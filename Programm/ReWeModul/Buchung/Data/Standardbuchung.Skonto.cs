/*
 * Posts the cash-discount part of an open item, builds, checks and clears the split entries of a
 * booking, posts a standard booking into the database, and fills the per-key tax values.
 * StandardBuchungVerbuchen either validates the split list with SplitdatenValidieren and hands it
 * to AufteilenVerbuchen, or runs the posting steps inside one database transaction. That
 * transaction is committed only after both consistency checks and the follow-up booking succeed.
 * SplitdatenValidieren fills an empty Splitkonten list through SplitkontenAktualisieren, and
 * SplitkontenLöschen removes the stored split rows and can rebuild that list. SteuernErmitteln
 * sets Betrag and SteuerBetrag[0], which SplitkontenAktualisieren reads for its net amounts.
 * SkontoVerbuchen passes a LaufendeNummer through every posting it creates and returns the next
 * one.
 */
using System;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using ReWeModul.Buchung.Data;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;

using Daten;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Klasse ist die Basisklasse für eine Standardbuchung.
	/// Eine solche Buchung wird auch für die Erfassung einer wiederkehrenden Buchung verwendet
	/// </summary>
	public partial class Standardbuchung : ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
	{
        #region Methoden
        /// <summary>
        /// Methode zum Verbuchen des Skontos.
        /// </summary>
        /// <param name="aktOP">Das offene Posten Objekt</param>
        /// <param name="aktuelleNummer">Die aktuell Laufende Nummer</param>
        /// <returns>Gibt die aktuelle Laufende Nummer zurück</returns>
        private LaufendeNummer SkontoVerbuchen(OffenePosten aktOP, LaufendeNummer aktuelleNummer)
        {
            // The posting text is the translated discount word followed by the booking text with
            // the translated payment and credit-note words removed. Replace drops every
            // occurrence, not just a leading one, so with untranslated words a text of Zahlung RE
            // 4711 becomes Skonto RE 4711.
            string SkontoBuchungText = Sprachtools.Translate("Skonto ") + this.BuchungText
                .Replace(Sprachtools.Translate("Zahlung "), "")
                .Replace(Sprachtools.Translate("Gutschrift "), "");
            // With a zero discount no posting is made, SkontoSteuer keeps whatever value it had,
            // and the number object passed in is returned unchanged. A negative discount passes
            // this check too.
            if (aktOP.SkontoAbzug != 0) // Nur wenn auch ein Skonto möglich ist
            {
                // The open item's discount tax key supplies the rate used here and the input-tax,
                // output-tax and discount accounts read below.
                Steuerschlüssel skontoStSchl = aktOP.Skontosteuerschlüssel;
                decimal skontoSatz = skontoStSchl.Steuersatz;

                // The tax share is the gross discount minus the value BruttoSteuernAbschlagen
                // returns for it, the same gross-minus-result pattern SteuernErmitteln uses. If
                // that call yields 10.00 for a discount of 11.90 at a rate of 19, the tax share is
                // 1.90.
                decimal skontoSteuer = aktOP.SkontoAbzug - FMath.BruttoSteuernAbschlagen(aktOP.SkontoAbzug,
                                                                                  skontoSatz);
                // Rounded to the booking's decimal places and kept in a field, because every
                // posting below uses the rounded value. The discount postings take SkontoAbzug
                // minus this value, so the discount part and the tax part add up exactly to
                // SkontoAbzug whatever the rounding did.
                this.SkontoSteuer = System.Math.Round(skontoSteuer, this.NachkommaStelle);

                // Supplier cases post the tax share to the input-tax account and customer cases
                // post it to the output-tax account; each tax posting uses only one of them.
                IKontoInterface vStKonto = skontoStSchl.VstKonto;
                IKontoInterface mwStKonto = skontoStSchl.MwStKonto;
                // The tax key's own discount account is used when it has one; otherwise the
                // fallback below picks it from the FiBu parameters.
                IKontoInterface skontoKonto = skontoStSchl.SkontoKonto;
                // Only these two account types and the sign of Restbetrag decide which blocks
                // below run. When neither side is a customer or supplier, no posting is made at
                // all, although SkontoSteuer has already been set.
                KontoArt sollKontoArt = this.KontoSoll.KontoArt;
                KontoArt habenKontoArt = this.KontoHaben.KontoArt;
                if (skontoKonto == null)
                {
                    // When the tax key names no discount account, the default comes from the FiBu
                    // parameters. A customer on either side takes the customer discount
                    // account, and every other case takes the supplier discount account.
                    skontoKonto = (habenKontoArt == KontoArt.Kunde || sollKontoArt == KontoArt.Kunde) ? fibuParameter.KuSkontikonto : fibuParameter.LiSkontikonto;
                }
                // Chooses the posting direction. The first branch covers a customer or supplier on
                // the debit side with a positive Restbetrag, or on the credit side with a negative
                // one. Everything else, including a Restbetrag of exactly zero, takes the else
                // branch, which posts the same account pairs with KontoSeite flipped. Example: a
                // supplier as KontoSoll with Restbetrag 50 takes the first branch and posts on the
                // Haben side, while the same accounts with Restbetrag -50 post on the Soll side.
                if ((sollKontoArt == KontoArt.Kunde && aktOP.Restbetrag > 0) ||
                    (sollKontoArt == KontoArt.Lieferant && aktOP.Restbetrag > 0) ||
                    (habenKontoArt == KontoArt.Lieferant && aktOP.Restbetrag < 0) ||
                    (habenKontoArt == KontoArt.Kunde && aktOP.Restbetrag < 0))
                {
                    // The four blocks in each branch are separate if statements, not alternatives.
                    // When KontoSoll is a supplier and KontoHaben a customer, both this block and
                    // the customer block below run, and four postings are made. A debit-side match
                    // passes KontoHaben as the second account, and a credit-side match passes
                    // KontoSoll.
                    if (sollKontoArt == KontoArt.Lieferant)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoHaben,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        // Copies the open item's two document numbers onto the posting just
                        // created. The number object is then replaced, seeded with the number just
                        // used and restricted to the current period's JahrID, so the tax posting
                        // gets a number object of its own.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf VStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                vStKonto,
                                                                this.KontoHaben,
                                                                this.SkontoSteuer,
                                                                 KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("VSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        // Both postings of the pair carry the same document numbers. A fresh
                        // number object is created once more, so later postings and the caller
                        // continue after this one.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    // Customer on the credit side: the discount and output-tax postings go on the
                    // Soll side with KontoSoll as second account, mirroring the supplier case
                    // above.
                    if (habenKontoArt == KontoArt.Kunde)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoSoll,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        // The same stamping and renumbering step as in the supplier block; every
                        // posting in this method is followed by a new number object, two per
                        // matched block.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen

                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf MwStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                mwStKonto,
                                                                this.KontoSoll,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("MwSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        // The output-tax posting also receives the open item's document numbers
                        // before the number object moves on.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    #region umgekehrte Soll und Haben Buchung
                    // This region handles a supplier on the credit side and a customer on the
                    // debit side within the same direction branch. A negative Restbetrag with a
                    // supplier as KontoHaben lands here and posts on the Soll side against
                    // KontoSoll.
                    if (habenKontoArt == KontoArt.Lieferant)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoSoll,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        // The document numbers attached here come from the open item, not from
                        // this booking.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf VStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                vStKonto,
                                                                this.KontoSoll,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("VSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    // Customer on the debit side: the discount amount less tax and its output tax
                    // go on the Haben side with KontoHaben as second account. Example: SkontoAbzug
                    // 11.90 and SkontoSteuer 1.90 give 10.00 to the discount account and 1.90 to
                    // the output-tax account.
                    if (sollKontoArt == KontoArt.Kunde)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoHaben,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen

                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf MwStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                mwStKonto,
                                                                this.KontoHaben,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("MwSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        // Mirrors the supplier tax posting of the first block, but goes to the
                        // output-tax account.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    #endregion
                }
                else // wenn umgekehrte Soll und Haben Buchung
                {
                    // Reversed direction: the same four account-type checks as above, each posting
                    // its discount and tax pair on the opposite side. A supplier on the debit side
                    // now posts on the Soll side, still with KontoHaben as second account.
                    if (sollKontoArt == KontoArt.Lieferant)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoHaben,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf VStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                vStKonto,
                                                                this.KontoHaben,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("VSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    // Customer on the credit side in the reversed direction posts on the Haben
                    // side against KontoSoll. A Restbetrag of zero with a customer as KontoHaben
                    // ends up here.
                    if (habenKontoArt == KontoArt.Kunde)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoSoll,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen

                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf MwStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                mwStKonto,
                                                                this.KontoSoll,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("MwSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    #region umgekehrte Soll und Haben Buchung
                    // Supplier on the credit side in the reversed direction posts its discount and
                    // input-tax pair on the Haben side against KontoSoll.
                    if (habenKontoArt == KontoArt.Lieferant)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoSoll,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf VStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                vStKonto,
                                                                this.KontoSoll,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Haben,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("VSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    // Customer on the debit side in the reversed direction posts discount and
                    // output tax on the Soll side against KontoHaben. This happens, for example,
                    // with a negative Restbetrag when KontoHaben is neither customer nor supplier.
                    if (sollKontoArt == KontoArt.Kunde)
                    {
                        // Skontobetrag abzgl. Skontosteuer auf das Skontokonto buchen

                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                skontoKonto,
                                                                this.KontoHaben,
                                                                aktOP.SkontoAbzug - this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                SkontoBuchungText,
                                                                aktuelleNummer,
                                                                0);
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);


                        // Nummernobj der nächsten Transaktion besorgen

                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);

                        // Skontosteuer auf MwStKonto buchen
                        this.aktBuchVorgang = new Buchungsvorgang(this,
                                                                mwStKonto,
                                                                this.KontoHaben,
                                                                this.SkontoSteuer,
                                                                KontoSeite.Soll,
                                                                null,
                                                                null,
                                                                skontoStSchl,
                                                                Sprachtools.Translate("MwSt.aus ") + SkontoBuchungText,
                                                                aktuelleNummer, 0);
                        // When this block runs last, the number object created after this posting
                        // is the one the method returns.
                        this.aktBuchVorgang.SpeichernBelegNr(aktOP.BelegNr1, aktOP.BelegNr2);
                        // Nummernobj der nächsten Transaktion besorgen
                        aktuelleNummer = new LaufendeNummer(this.dbConn, false,
                            "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer",
                            "JahrID=" + AktPeriode.JahrID.ToString(), false,
                            aktuelleNummer.Nummer);
                    }
                    #endregion
                }
            }
            // Returns the number object passed in when nothing was posted. Otherwise it returns
            // the one created after the final posting, which no posting in this method has used.
            return aktuelleNummer;
        }

        /// <summary>
        /// Methode speichert die Belegnr für alle Vorgänge zu dieser Buchung
        /// </summary>
        public void SpeichernBelegNr(string BelegNr1, string BelegNr2)
        {
            // Reads the IDs of every posting stored for this booking, and an empty result leaves
            // everything as it was. All postings of the booking get the two numbers, not only the
            // discount postings.
            var Buchungsvorgaenge = dbConn.getSingleColumn_Int32(
                "SELECT BuchungvorgangID FROM Buchungsvorgang WHERE BuchungID=" + ID.ToString());
            foreach (int buchungvorgangid in Buchungsvorgaenge)
            {
                // Each posting is loaded by its ID for the current user and stores the numbers
                // through its own SpeichernBelegNr.
                Buchungsvorgang bv_obj = new Buchungsvorgang(user, buchungvorgangid, 0, 0);
                bv_obj.SpeichernBelegNr(BelegNr1, BelegNr2);
            }
        }

        /// <summary>
        /// Methode, die die Splitkonten lädt.
        /// </summary>
        public void SplitkontenAktualisieren()
        {
            // Discards the current split list, including any edited entries, and rebuilds it from
            // the two main accounts: at most one Soll entry followed by one Haben entry.
            Splitkonten.Clear();
            // A missing debit account yields no Soll entry, so the list can end up with one entry
            // or none.
            if (KontoSoll != null)
            {
                var soll = new Hilfskonto();
                soll.Konto = KontoSoll;
                soll.KontoSeite = FiBuModul.Base.KontoSeite.Soll;
                soll.BuchungText = BuchungText;
                // With a real tax key on the booking, the entry takes the debit account's own key;
                // with the null key, it takes the booking's key.
                Steuerschlüssel stsoll = this.AktStSchl.Schlüsselart != SchlüsselArt.NullSchlüssel ?
                        this.KontoSoll.Steuerschlüssel :
                        this.AktStSchl;
                BruttoNetto brnetsoll;
                decimal bruttonetto;
                // Net mode applies only when the booking has a real key and the debit account is
                // an output-tax or input-tax account; the amount is then Betrag minus
                // SteuerBetrag[0]. Example: Betrag 119 with SteuerBetrag[0] 19 gives 100.
                // SteuerBetrag[0] comes from SteuernErmitteln, so a stale value there gives a
                // stale net amount.
                if (this.AktStSchl.Schlüsselart != SchlüsselArt.NullSchlüssel &&
                        (this.KontoSoll.Funktion == KontoFunktion.Mehrwertst ||
                        this.KontoSoll.Funktion == KontoFunktion.Vorst))
                {
                    brnetsoll = BruttoNetto.Netto;
                    bruttonetto = this.Betrag - this.SteuerBetrag[0];
                }
                else
                {
                    // Every other case carries the full booking amount as gross.
                    brnetsoll = BruttoNetto.Brutto;
                    bruttonetto = this.Betrag;
                }
                soll.SteuerdatenSetzen(stsoll, brnetsoll, bruttonetto);
                // The debit side's cost centre and cost unit travel with the entry;
                // SplitdatenValidieren requires the values of both sides to appear somewhere in
                // the list.
                soll.Kostenstelle = KSTSoll;
                soll.Kostenträger = KTRSoll;
                Splitkonten.Add(soll);
            }
            if (KontoHaben != null)
            {
                var haben = new Hilfskonto();
                haben.Konto = KontoHaben;
                haben.KontoSeite = FiBuModul.Base.KontoSeite.Haben;
                // Applies the same key and net/gross rules as for the debit entry, evaluated for
                // KontoHaben, so the two entries can differ in mode and amount.
                Steuerschlüssel stHaben = this.AktStSchl.Schlüsselart != SchlüsselArt.NullSchlüssel ?
                        KontoHaben.Steuerschlüssel :
                        this.AktStSchl;
                BruttoNetto brnetHaben;
                decimal brutto;
                if (this.AktStSchl.Schlüsselart != SchlüsselArt.NullSchlüssel &&
                        (KontoHaben.Funktion == KontoFunktion.Mehrwertst ||
                        KontoHaben.Funktion == KontoFunktion.Vorst))
                {
                    brnetHaben = BruttoNetto.Netto;
                    brutto = this.Betrag - this.SteuerBetrag[0];
                }
                else
                {
                    brnetHaben = BruttoNetto.Brutto;
                    brutto = this.Betrag;
                }
                haben.SteuerdatenSetzen(stHaben, brnetHaben, brutto);
                haben.BuchungText = BuchungText;
                haben.Kostenstelle = KSTHaben;
                haben.Kostenträger = KTRHaben;
                Splitkonten.Add(haben);
            }
        }

        /// <summary>
        /// Methode zum Löschen der Splitkonten.
        /// </summary>
        /// <param name="SplitdatenNeuladen">Variable, die angibt ob die Splitkonten wieder neu Geladen werden sollen.</param>
        public void SplitkontenLöschen(bool SplitdatenNeuladen)
        {
            // Recurring bookings keep their split rows in a separate table keyed by WKBuchungID;
            // every other booking uses buchungsplitkonto keyed by BuchungID. Only the rows of
            // this.ID are removed.
            if (this is WiederkehrendeBuchung)
            {
                dbConn.nonquery("DELETE FROM wkSplitkonto WHERE WKBuchungID =" + this.ID.ToString());

            }
            else
            {
                dbConn.nonquery("DELETE FROM buchungsplitkonto WHERE BuchungID =" + this.ID.ToString());
            }
            // Deleting rows does not touch the in-memory Splitkonten. Only with the flag set is
            // the list rebuilt from the main accounts, which replaces any split positions still
            // held.
            if (SplitdatenNeuladen)
            {
                this.SplitkontenAktualisieren();
            }
        }

        /// <summary>
        /// Methode, die die Splitkonten validiert und ihre Übereinstimmung mit der Buchung prüft.
        /// </summary>
        public bool SplitdatenValidieren(bool SplitkontenLöschen, bool ValidierungHart = false)
        {
            // Without splitting and without hard validation, nothing is checked and true is
            // returned.
            bool value = true;
            if (Aufteilen || ValidierungHart)
            {
                // An empty list is first filled from the main accounts, so a booking without
                // explicit splits is checked against its own default entries.
                if (this.Splitkonten.Count == 0)
                {
                    this.SplitkontenAktualisieren();
                }
                value = false;
                bool sollgefunden = false;
                bool habengefunden = false;
                decimal gesamtBruttobetrag = 0;
                bool stGefunden = false;
                bool ktrsollgefunden = false;
                bool ktrhabengefunden = false;
                bool kstsollgefunden = false;
                bool ksthabengefunden = false;
                // Each flag needs only one matching entry anywhere in the list, and different
                // entries may satisfy different flags; only the amount is summed across entries.
                foreach (Hilfskonto splitbuchung in this.Splitkonten)
                {
                    // Only Soll entries count toward the total, which must equal Betrag exactly.
                    // Example: Soll entries of 70 and 49 against a Betrag of 119 pass, while 70
                    // and 40 fail whatever the Haben entries hold.
                    if (splitbuchung.KontoSeite == KontoSeite.Soll)
                    {
                        gesamtBruttobetrag += splitbuchung.BruttoBetrag;
                    }
                    if (splitbuchung.KontoID == kontoSollID)
                    {
                        sollgefunden = true;
                    }
                    if (splitbuchung.KontoID == kontoHabenID)
                    {
                        habengefunden = true;
                    }
                    // Matches the booking's tax key by ID or, when the booking has no key, any
                    // entry without one.
                    if ((this.AktStSchl != null && splitbuchung.SteuerschlüsselID == this.AktStSchl.ID) ||
                        (this.AktStSchl == null && splitbuchung.Steuerschlüssel == null))
                    {
                        stGefunden = true;
                    }
                    // Each of the booking's four cost centre and cost unit IDs must occur on at
                    // least one entry.
                    if (KSTSollID == splitbuchung.KostenStellenID)
                    {
                        kstsollgefunden = true;
                    }
                    if (KSTHabenID == splitbuchung.KostenStellenID)
                    {
                        ksthabengefunden = true;
                    }
                    if (KTRSollID == splitbuchung.KostenträgerID)
                    {
                        ktrsollgefunden = true;
                    }
                    if (KTRHabenID == splitbuchung.KostenträgerID)
                    {
                        ktrhabengefunden = true;
                    }
                }
                // All seven conditions must hold; a single mismatch rejects the whole split.
                value = (sollgefunden && habengefunden &&
                        gesamtBruttobetrag == this.Betrag) &&
                        stGefunden && ktrsollgefunden && ktrhabengefunden && kstsollgefunden && ksthabengefunden;
                if (!value)
                {
                    string fehlermeldung = Sprachtools.Translate("Daten, wie Konten, Beträge, KTR, KST oder Steuerschlüssel stimmen nicht überein.");
                    // With the delete flag, the stored split rows are removed, the list is rebuilt
                    // from the main accounts and splitting is switched off, yet false is still
                    // returned.
                    if (SplitkontenLöschen)
                    {
                        fehlermeldung += Sprachtools.Translate("Die aktuellen Splitpositionen werden überschrieben.");
                        this.SplitkontenLöschen(true);
                        Aufteilen = false;
                    }                    
                    // Hard validation shows no message; the caller only sees the false result.
                    if (!ValidierungHart)
                    {
                        Daten.VerweisManager.SendMessage(fehlermeldung, output:Daten.MessageOutput.MessageBox);
                    }
                }

            }

            return value;
        }

        /// <summary>
        /// Methode verbucht die Standardbuchung in die Datenbank.
        /// </summary>
        public bool StandardBuchungVerbuchen()
        {
            // Split bookings bypass the transaction below and go through AufteilenVerbuchen with
            // the booking's tax keys and the checked split list.
            if (Aufteilen)
            {
                // Validation runs with deletion enabled. So by the time the exception below is
                // thrown, the stored split rows are gone, the list has been rebuilt and Aufteilen
                // is false.
                if (SplitdatenValidieren(true))
                {
                    this.AufteilenVerbuchen(Steuerschlüssel, Splitkonten);
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Der aufzuteilende Betrag ist nicht ausgeglichen!"));
                }
                return true;
            }
            
            try
            {
                // Everything from the main booking to the follow-up booking runs in one
                // transaction, and a failure in any step rolls all of it back.
                this.dbConn.BeginTransaction_OBSOLETE();
                // The booking itself is written first, then the open item, its postings and the
                // cost centre postings, then the carry-forward booking for the current fiscal
                // year. The sum checks below run over what these steps wrote.
                this.BuchungVerbuchen();
                this.OPVerbuchen(null);
                this.BuchungsvorgängeBuchen();
                this.KostenstellenVerbuchen();

                Vortragsbuchung.VortragsBuchungManuell(this, AktPeriode.Geschäftsjahr,
                                                  fibuParameter, false, false);

                // Either consistency check failing raises an exception before the commit, so the
                // catch blocks roll the transaction back.
                if (!this.KonsistenzPrüfungSumme())
                {
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_Summe);
                }
                if (!this.KonsistenzPrüfungOPSumme())
                {
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
                }

                // The follow-up booking is written inside the same transaction, so it is undone
                // together with the main booking if the commit is not reached.
                Folgebuchung();

                this.dbConn.Commit_OBSOLETE();
                // The flags are reset only after a successful commit, so a failed attempt leaves
                // them as they were.
                this.isnew = false;
                this.modified = false;
                return true;
            }
            catch (ApplicationException ex)
            {
                // Application errors are rolled back and rethrown as a new exception carrying a
                // translated prefix and the original message.
                this.dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler in der Buchung aufgetreten!\n{0}", ex.Message));
            }
            catch (Exception ex)
            {
                // Any other error is rolled back and rethrown as the same exception object.
                this.dbConn.Rollback_OBSOLETE();
                throw ex;
            }

        }

        /// <summary>
        /// Methode, die die einzelnen Steuerbeträge berechnet
        /// </summary>
        /// <param name="Betrag">Der Betrag der Buchung</param>
        /// <returns>Gibt den Steuerbetrag des ersten Steuerschlüssels zurück</returns>
        public decimal SteuernErmitteln(decimal Betrag)
        {
            // Stores the amount first, since SplitkontenAktualisieren later derives net amounts
            // from Betrag and SteuerBetrag[0].
            this.Betrag = Betrag;
            if (this.Steuerschlüssel[0] != null)
            {
                // Only the first key is evaluated. StSchlWert[0] receives the rounded value
                // BruttoSteuernAbschlagen returns for Betrag, and SteuerBetrag[0] receives the
                // rounded difference to Betrag. Example: Betrag 119 at rate 19 with a returned
                // value of 100 gives StSchlWert[0] 100 and SteuerBetrag[0] 19.
                this.Steuersatz[0] = this.Steuerschlüssel[0].Steuersatz;
                this.StSchlWert[0] = FMath.Round(FMath.BruttoSteuernAbschlagen(
                                    Betrag,
                                    this.Steuersatz[0]), this.NachkommaStelle);
                this.SteuerBetrag[0] = System.Math.Round(Betrag -
                                                FMath.BruttoSteuernAbschlagen(Betrag,
                                                                              this.Steuersatz[0]),
                                                                              this.NachkommaStelle);
            }
            else
            {
                // Without a first key, the null tax key from the FiBu parameters is stored in the
                // field and all first-slot values are zero, so the method returns 0.
                this.stSchl[0] = FiBuParameter.NullSteuerschlüssel;
                this.Steuersatz[0] = 0;
                this.StSchlWert[0] = 0;
                this.SteuerBetrag[0] = 0;
            }
            // Slots 1 and 2 are cleared on every call, so values left over from a booking with
            // several keys do not survive.
            this.Steuersatz[1] = 0;
            this.StSchlWert[1] = 0;
            this.SteuerBetrag[1] = 0;
            this.Steuersatz[2] = 0;
            this.StSchlWert[2] = 0;
            this.SteuerBetrag[2] = 0;

            return this.SteuerBetrag[0];
        }

        #endregion

    }
}
