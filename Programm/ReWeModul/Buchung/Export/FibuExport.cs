/*
 * Reads the bookings of a month range from the database together with their tax keys, business
 * partners and payments, then loads each booking's sub-lines and each payment's positions with one
 * query apiece, and writes the collected records either as sectioned CSV text or as tables of a
 * DataSet. A caller constructs the object with the section flags and the period, calls
 * AuslesenInitialisierung to fill the lists, and then calls ExportCSV, ExportXLS or ExportXML,
 * possibly after changing the flags with AktualisiereExportParameter. Each export copies the
 * booking and sub-line lists, replaces collective payments, split bookings and document bookings
 * by one booking row per sub-line as the flags ask, writes the sections and then puts the copied
 * lists back. Read errors are shown through VerweisManager.SendMessage and reading goes on, while
 * export errors are thrown again as ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DatabaseLibrary;
using Daten;
using FiBuModul.Base;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace ReWeModul.Buchung.Export
{
    /// <summary>
    /// Holds all read records in instance lists; reading fills them, and each export works on them
    /// and then restores the booking and sub-line lists, so one instance can serve several exports
    /// of the same data.
    /// </summary>
    public class FibuExport
    {
        #region Felder

        /// <summary>
        /// Upper bound of the period; only its year and month enter the WHERE clause, and null
        /// leaves the range open at the top.
        /// </summary>
        private ZephirDate zeitraumBis;
        /// <summary>
        /// Lower bound of the period, used the same way; null leaves the range open at the bottom.
        /// </summary>
        private ZephirDate zeitraumVon;
        /// <summary>
        /// Result of ExportXLS or ExportXML; null until one of them runs, and replaced by a new
        /// DataSet on each of those calls.
        /// </summary>
        private DataSet dsFiBuDaten;
        /// <summary>
        /// Copy of listeBuchungen taken by UrsprungsListenSpeichern before an export rewrites the
        /// list; set back to null once restored.
        /// </summary>
        private List<Buchung> SicherListeBuchungen;
        /// <summary>
        /// Copy of listeBuchungsvorgänge, kept and restored together with SicherListeBuchungen.
        /// </summary>
        private List<Buchungsvorgang> SicherListeBuchungsvorgänge;

        /// <summary>
        /// Datenbankverbindung
        /// </summary>
        private DbConnection dbconn;
        /// <summary>
        /// When set, bookings read with a document (BelegID present) are replaced in the export by
        /// one row per sub-line.
        /// </summary>
        private bool bBelegpositionen;
        /// <summary>
        /// Controls the sub-line section in CSV and the Buchungsvorgang table; it does not affect
        /// reading, which loads sub-lines regardless.
        /// </summary>
        private bool bbuchungsvorgänge;
        /// <summary>
        /// Controls the business partner section and table.
        /// </summary>
        private bool bgeschäftspartner;
        /// <summary>
        /// When set, bookings flagged as collective payments are replaced in the export by one row
        /// per sub-line.
        /// </summary>
        private bool bSammelzahlungen;
        /// <summary>
        /// When set, bookings flagged as split bookings are replaced in the export by one row per
        /// sub-line.
        /// </summary>
        private bool bSplitbuchungen;
        /// <summary>
        /// Controls the tax key section and table.
        /// </summary>
        private bool bsteuerschlüssel;
        /// <summary>
        /// Controls the payment section and table; the CSV payment position section needs this flag
        /// as well as bzahlungspositionen.
        /// </summary>
        private bool bzahlungen;
        /// <summary>
        /// Controls the payment position section; the Zahlungsposition table depends on this flag
        /// alone.
        /// </summary>
        private bool bzahlungspositionen;
        /// <summary>
        /// Bookings from the main query, one entry per BuchungID; during an export this list is
        /// rewritten in place and afterwards replaced by the saved copy.
        /// </summary>
        private List<Buchung> listeBuchungen = new List<Buchung>();
        /// <summary>
        /// Sub-lines of the read bookings, grouped by booking in the order of ListeBuchungen and
        /// numbered within a booking by vorgangsnr.
        /// </summary>
        private List<Buchungsvorgang> listeBuchungsvorgänge = new List<Buchungsvorgang>();
        /// <summary>
        /// Tax keys met in booking rows or sub-lines, each id once.
        /// </summary>
        private List<Steuerschlüssel> listeSteuerschlüssel = new List<Steuerschlüssel>();
        /// <summary>
        /// Business partners met in booking rows or sub-lines, each id once, the first read row
        /// deciding the stored values.
        /// </summary>
        private List<Geschäftspartner> listeGeschäftspartner = new List<Geschäftspartner>();
        /// <summary>
        /// Payments from the main query rows; ZahlungspositionAuslesen walks this list to load the
        /// positions.
        /// </summary>
        private List<Zahlung> listeZahlungen = new List<Zahlung>();
        /// <summary>
        /// Payment positions of all read payments, numbered from 1 within each payment.
        /// </summary>
        private List<Zahlungsposition> listeZahlungspositionen = new List<Zahlungsposition>();

        #endregion

        #region Konstruktor

        /// <summary>
        /// Sets the eight section flags in the order Sammel, Split, Beleg, Buvor, Gepa, Stschl, Za,
        /// Zapo and the period; reading and exporting happen only in later calls.
        /// </summary>
        public FibuExport(bool Sammel, bool Split, bool Beleg, bool Buvor, bool Gepa, bool Stschl, bool Za, bool Zapo, ZephirDate Zrvon, ZephirDate Zrbis)
        {
            // Without a current user no connection is taken, dbconn stays null and
            // AuslesenInitialisierung then returns without reading anything.
            if (User.Current != null)
            {
                dbconn = DbConnection.Current;
            }
            bSammelzahlungen = Sammel;
            bSplitbuchungen = Split;
            bBelegpositionen = Beleg;
            bbuchungsvorgänge = Buvor;
            bgeschäftspartner = Gepa;
            bsteuerschlüssel = Stschl;
            bzahlungen = Za;
            bzahlungspositionen = Zapo;
            // The bounds are kept as given, null included; they are used only when
            // AuslesenInitialisierung builds its WHERE clause.
            zeitraumVon = Zrvon;
            zeitraumBis = Zrbis;
        }

        #endregion
        #region Eigenschaften

        /// <summary>
        /// Gibt die Liste mit den Buchungen zurück
        /// </summary>
        public List<Buchung> ListeBuchungen
        {
            // Returns the live list, not a copy: during an export it holds the rewritten rows,
            // afterwards the restored copy.
            get { return listeBuchungen; }
        }

        /// <summary>
        /// Gibt die Liste mit den Steuerschlüsseln zurück
        /// </summary>
        public List<Steuerschlüssel> ListeSteuerschlüssel
        {
            get { return listeSteuerschlüssel; }
        }

        /// <summary>
        /// Gibt die Liste mit den Geschäftspartnern zurück
        /// </summary>
        public List<Geschäftspartner> ListeGeschäftspartner
        {
            get { return listeGeschäftspartner; }
        }

        /// <summary>
        /// Gibt die Liste mit den Zahlungen zurück
        /// </summary>
        public List<Zahlung> ListeZahlungen
        {
            get { return listeZahlungen; }
        }

        /// <summary>
        /// Gibt die Liste mit den Buchungsvorgängen zurück
        /// </summary>
        public List<Buchungsvorgang> ListeBuchungsvorgänge
        {
            // Also the live list; during an export it lacks the sub-lines turned into booking rows
            // until the copy is restored.
            get { return listeBuchungsvorgänge; }
        }

        /// <summary>
        /// Gibt die Liste mit den Zahlungspositionen zurück.
        /// </summary>
        public List<Zahlungsposition> ListeZahlungspositionen
        {
            get { return listeZahlungspositionen; }
        }

        /// <summary>
        /// Gibt den Bis-Zeitraum zurück
        /// </summary>
        /// <returns>Bis-Zeitraum</returns>
        public ZephirDate ZeitraumBis
        {
            get { return zeitraumBis; }
        }

        /// <summary>
        /// Gibt den Von-Zeitraum zurück
        /// </summary>
        /// <returns>Von-Zeitraum</returns>
        public ZephirDate ZeitraumVon
        {
            get { return zeitraumVon; }
        }

        /// <summary>
        /// Gibt den DataSet mit dem Ergebnis für die XLS/XML-Exportmethoden zurück.
        /// </summary>
        public DataSet DsFiBuDaten
        {
            // Null before the first XLS/XML export; an aborted export leaves a DataSet with only
            // the tables built or begun before the abort.
            get { return dsFiBuDaten; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Aktualisiert die Parameter nach denen exportiert werden soll.
        /// </summary>
        public void AktualisiereExportParameter(bool Sammel, bool Split, bool Beleg, bool Buvor, bool Gepa, bool Stschl, bool Za, bool Zapo)
        {
            // Only the flags change; period, connection and the lists read so far stay, so the
            // same read data can be exported again with other sections.
            bSammelzahlungen = Sammel;
            bSplitbuchungen = Split;
            bBelegpositionen = Beleg;
            bbuchungsvorgänge = Buvor;
            bgeschäftspartner = Gepa;
            bsteuerschlüssel = Stschl;
            bzahlungen = Za;
            bzahlungspositionen = Zapo;
        }

        /// <summary>
        /// Appends the sections in the fixed order tax keys, business partners, bookings,
        /// sub-lines, payments, payment positions; a section method returns null once the progress
        /// dialog reports an abort, and each one checks HasAborted before touching CSV.
        /// </summary>
        private StringBuilder AufbereitenFürCsvExport(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            CSV = ExportCsvSteuerschlüssel(ProgressManager, CSV);
            CSV = ExportCsvGeschäftspartner(ProgressManager, CSV);
            CSV = ExportCsvBuchungen(ProgressManager, CSV);
            CSV = ExportCsvBuchungspositionen(ProgressManager, CSV);
            CSV = ExportCsvZahlungen(ProgressManager, CSV);
            CSV = ExportCsvZahlungsPositionen(ProgressManager, CSV);
            return CSV;
        }

        /// <summary>
        /// Builds the tables in the order partners, tax keys, bookings, sub-lines, payments,
        /// positions, which differs from the CSV order; the Buchung table is added on every call
        /// that is not aborted, the others only when their flag is set.
        /// </summary>
        private void AufbereitenFürXmlExport(IProgressDialog ProgressManager, bool XLS)
        {
            // Returns when dsFiBuDaten was not created; ExportXLS and ExportXML create it right
            // before calling here.
            if (dsFiBuDaten == null) { return; }
            ExportXmlGeschäftspartner(ProgressManager, XLS);
            ExportXmlSteuerschlüssel(ProgressManager, XLS);
            ExportXmlBuchungen(ProgressManager, XLS);
            ExportXmlBuchungsvorgänge(ProgressManager, XLS);
            ExportXmlZahlungen(ProgressManager, XLS);
            ExportXmlZahlungspositionen(ProgressManager, XLS);
        }

        /// <summary>
        /// Startet die Auslesung der FIBU-Datensätze in den Puffer.
        /// </summary>
        public void AuslesenInitialisierung(IProgressDialog ProgressManager)
        {
            // The four parts are concatenated as they are, so each part brings its own leading
            // space and keyword; WhereErstellen may return an empty string.
            string select = SelectErstellen();
            string from = FromErstellen();
            string where = WhereErstellen();
            string order = OrderByErstellen();
            string abfrage = select + from + where + order;
            try
            {
                // With no connection the method returns silently and all lists stay as they were.
                if (dbconn == null)
                {
                    return;
                }
                else
                {
                    //Buchung
                    using (IDataReaderEx RD = dbconn.getResultReaderEx(abfrage))
                    {
                        // The progress total is the COUNT over the same FROM and WHERE, i.e. over
                        // joined rows, not bookings: a booking joined to two payments counts
                        // twice, matching the loop below, which also sees it twice.
                        using (IProgressIncrement increment = ProgressManager.UseIncrement(
                                int.Parse(dbconn.gettext("SELECT COUNT(b.BuchungID) " + from + where)),
                                Sprachtools.Translate("Buchungsdaten"),
                                Sprachtools.Translate("werden ausgelesen")))
                        {
                            // All booking rows are read before the sub-lines are loaded, because
                            // BuchungsvorgangAuslesen walks ListeBuchungen and sets the split flag
                            // on those objects; the position loader likewise needs ListeZahlungen
                            // complete.
                            while (RD.Read())
                            {
                                // The step is counted before the abort check, so the aborted row
                                // still advances the bar.
                                increment.BeginIncrement();

                                // Breaking here only ends the main read; the sub-line and position
                                // loaders that follow check HasAborted at their start and return
                                // at once.
                                if (ProgressManager.HasAborted) { break; }

                                // Each joined row feeds all four readers; each reader skips the
                                // row when its own key column is null, so a row can yield a
                                // booking without partner, tax key or payment.
                                BuchungAuslesen(RD);
                                SteuerschlüsselAuslesen(RD);
                                GeschäftspartnerAuslesen(RD);
                                ZahlungAuslesen(RD);
                            }
                        }
                    }

                    //Buchungsvorgang
                    BuchungsvorgangAuslesen(ProgressManager);

                    //Zahlungspositionen
                    ZahlungspositionAuslesen(ProgressManager);
                }
            }
            catch (Exception ex)
            {
                // An error from the query, the count or the reader lands here; it is shown as a
                // message, and whatever was read before it stays in the lists.
                VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der FIBU-Datensätze"));
            }
        }

        /// <summary>
        /// Replaces each document booking still in ListeBuchungen by one row per sub-line, choosing
        /// debit and credit from the sub-line's own amounts; it runs last, after the collective and
        /// split expansions.
        /// </summary>
        private void BelegbuchungenAufbereiten(List<Buchung> Liste)
        {
            foreach (Buchung aFibuE in Liste)
            {
                // A booking already removed by the collective or split expansion is skipped;
                // Contains goes through Buchung.Equals, which compares id and the data fields but
                // not nummer or the flags.
                if (!ListeBuchungen.Contains(aFibuE)) { continue; }
                // FindAll returns a new list, so removing sub-lines from ListeBuchungsvorgänge
                // inside this loop does not disturb the enumeration.
                foreach (Buchungsvorgang xFibuVor in ListeBuchungsvorgänge.FindAll(ergebnis => ergebnis.buchungid == aFibuE.id))
                {
                    Buchung swapFibuE = new Buchung();
                    swapFibuE.id = aFibuE.id;
                    swapFibuE.nummer = aFibuE.nummer + "-" + xFibuVor.vorgangsnr;
                    swapFibuE.periode = aFibuE.periode;
                    swapFibuE.datum = aFibuE.datum;
                    swapFibuE.belegnr = xFibuVor.belegnr1;
                    swapFibuE.belegnr2 = xFibuVor.belegnr2;
                    swapFibuE.geschäftspartnernr = xFibuVor.geschäftspartnernr;
                    // The sub-line's account goes to the side its turnover is on, the counter
                    // account to the other side: umsatzsoll 100 with umsatzhaben 0 gives debit
                    // kontonummer, credit gegenkontonr; umsatzsoll 0 with umsatzhaben 100 gives
                    // debit gegenkontonr, credit kontonummer.
                    swapFibuE.sollkontokennzeichen = xFibuVor.umsatzsoll != 0 ? xFibuVor.kontokennzeichen : xFibuVor.gegenkontokennzeichen;
                    swapFibuE.sollkontonr = xFibuVor.umsatzsoll != 0 ? xFibuVor.kontonummer : xFibuVor.gegenkontonr;
                    swapFibuE.habenkontokennzeichen = xFibuVor.umsatzhaben != 0 ? xFibuVor.kontokennzeichen : xFibuVor.gegenkontokennzeichen;
                    swapFibuE.habenkontonr = xFibuVor.umsatzhaben != 0 ? xFibuVor.kontonummer : xFibuVor.gegenkontonr;
                    // The amount is the debit turnover when it is non-zero, otherwise the credit
                    // turnover.
                    swapFibuE.betrag = xFibuVor.umsatzsoll != 0 ? xFibuVor.umsatzsoll : xFibuVor.umsatzhaben;
                    // The generated rows carry no tax amounts; only the sub-line's tax key goes
                    // into the first slot.
                    swapFibuE.steuerbetrag1 = 0;
                    swapFibuE.steuerbetrag2 = 0;
                    swapFibuE.steuerbetrag3 = 0;
                    swapFibuE.buchungstext = xFibuVor.buchungstext;
                    swapFibuE.steuerschl1 = xFibuVor.steuerschl;
                    ListeBuchungen.Insert(ListeBuchungen.IndexOf(aFibuE), swapFibuE);
                    // The consumed sub-line is removed so it does not also appear in the sub-line
                    // section; IndexOf matches by id.
                    ListeBuchungsvorgänge.RemoveAt(ListeBuchungsvorgänge.IndexOf(xFibuVor));
                }
                // The original booking is dropped after its rows are inserted; a document booking
                // with no sub-lines is therefore dropped without replacement.
                ListeBuchungen.RemoveAt(ListeBuchungen.IndexOf(aFibuE));
            }
        }

        /// <summary>
        /// Turns one joined row into a Buchung and adds it unless a booking with the same id is
        /// already listed.
        /// </summary>
        private void BuchungAuslesen(IDataReaderEx RD)
        {
            Buchung swap = new Buchung();
            try
            {
                // A row without BuchungID yields no booking.
                if (RD.IsDBNull("BuchungID"))
                    return;

                swap.id = RD.GetInt32("BuchungID");
                // The booking number is kept as text so that expanded rows can append -k to it.
                swap.nummer = RD.GetInt32("Buchungsnummer").ToString();
                // The period text comes from Sprachtools.Translate with the pattern {0} / {1},
                // month first and year second.
                swap.periode = Sprachtools.Translate("{0} / {1}", RD.GetString("Monat"), RD.GetString("Jahr"));
                swap.datum = RD.GetDateTime("dateBelegDatum");
                // -1 marks a booking without document; BuchungsvorgangAuslesen and the
                // istBelegbuchung flag below test for it.
                swap.belegid = (!RD.IsDBNull("BelegID")) ? RD.GetInt32("BelegID") : -1;
                swap.belegnr = RD.GetString("aBelegNr1");
                swap.belegnr2 = RD.GetString("aBelegNr2");
                // -1 marks a missing partner; the exports write the partner number only when it is
                // above 0.
                swap.geschäftspartnernr = (!RD.IsDBNull("GeschaeftspartnerNr")) ? RD.GetInt32("GeschaeftspartnerNr") : -1;
                // The account kinds are stored as the text of the KontoArt entry for the byte code
                // read.
                swap.sollkontokennzeichen = KontoArt.GetByID(RD.GetByte("eKontoArtSoll")).ToString();
                swap.sollkontonr = RD.GetInt32("KontoSoll");
                swap.habenkontokennzeichen = KontoArt.GetByID(RD.GetByte("eKontoArtHaben")).ToString();
                swap.habenkontonr = RD.GetInt32("KontoHaben");
                swap.betrag = RD.GetDecimal("fpBetrag");
                swap.steuerbetrag1 = RD.GetDecimal("fpSteuerBetrag1");
                swap.steuerbetrag2 = RD.GetDecimal("fpSteuerBetrag2");
                swap.steuerbetrag3 = RD.GetDecimal("fpSteuerBetrag3");
                swap.buchungstext = RD.GetString("aBuchungText");
                // -1 marks an empty tax key slot; the exports leave such slots blank.
                swap.steuerschl1 = (!RD.IsDBNull("StSchlNr1")) ? RD.GetInt32("StSchlNr1") : -1;
                swap.steuerschl2 = (!RD.IsDBNull("StSchlNr2")) ? RD.GetInt32("StSchlNr2") : -1;
                swap.steuerschl3 = (!RD.IsDBNull("StSchlNr3")) ? RD.GetInt32("StSchlNr3") : -1;

                // The eHerkunft value comes from the joined payment row; value 5 flags the booking
                // for the collective payment expansion.
                if (!RD.IsDBNull("eHerkunft") && RD.GetByte("eHerkunft") == 5)
                {
                    swap.istSammelzahlung = true;
                }
                // A booking that the payment join returns in a further row is kept once; only its
                // collective payment flag is taken over.
                Buchung vorhanden = listeBuchungen.Find(ergebnis => ergebnis.id == swap.id);
                if (vorhanden != null)
                {
                    // OR keeps the flag set once any of the booking's joined rows carried it.
                    vorhanden.istSammelzahlung = vorhanden.istSammelzahlung || swap.istSammelzahlung;
                    return;
                }
                // Added before the flag below is set; the list holds the same object, so the flag
                // still reaches the listed entry.
                listeBuchungen.Add(swap);

                if (swap.belegid != -1)
                {
                    swap.istBelegbuchung = true;
                }
            }
            catch (Exception ex)
            {
                // Any read error drops this row's booking, shows a message and lets the main loop
                // go on with the next row.
                VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Buchungen"));
            }
        }

        /// <summary>
        /// Loads the sub-lines of each booking with a separate query. Each booking appears only
        /// once in ListeBuchungen, even when the payment join returns it in several rows.
        /// </summary>
        private void BuchungsvorgangAuslesen(IProgressDialog ProgressManager)
        {
            // One progress step and one query per booking.
            using (IProgressIncrement increment = ProgressManager.UseIncrement(
                    ListeBuchungen.Count,
                    Sprachtools.Translate("Buchungsvorgänge"),
                    Sprachtools.Translate("werden ausgelesen")))
            {
                // The readers called in the loop add only to the partner and tax key lists, so
                // ListeBuchungen itself is not changed while it is enumerated.
                foreach (Buchung aFibuE in ListeBuchungen)
                {
                    try
                    {
                        increment.BeginIncrement();

                        // An abort ends the whole method, leaving later bookings without
                        // sub-lines.
                        if (ProgressManager.HasAborted) { return; }

                        // The partner and tax key columns get the same aliases as in the main
                        // query, so GeschäftspartnerAuslesen and SteuerschlüsselAuslesen can read
                        // this reader too; only tax key slot 1 is selected, and slots 2 and 3 are
                        // skipped by the catch in SteuerschlüsselAuslesen.
                        string select = "SELECT bv.*, ss.Nummer AS StSchl, kst.aName AS kst, ktr.aName AS ktr, "
                                        + "ku.KundenID AS GeschaeftspartnerID, ku.Nummer AS GeschaeftspartnerNr, aFirm1, aStrasse, aPLZ, aOrt, aBundesland, aLandname "
                                        + ", ss.SteuerschluesselID AS StSchlID1, ss.Nummer AS StSchlNr1, ss.aBezeichnung AS StSchlBez1, ss.ErloesKonto AS StSchlErloeskonto1, ss.KostenKonto AS StSchlKostenkonto1, ss.MwStKonto AS StSchlMwStKonto1, ss.VstKonto AS StSchlVstKonto1,  ss.MwStNFKonto AS StSchlMwStNFKonto1, ss.SkontoKonto AS StSchlSkontoKonto1, ss.fpSteuersatz AS StSchlSteuersatz1 ";
                        string from = " FROM Buchungsvorgang bv ";
                        from += " LEFT JOIN Steuerschluessel ss ON bv.SteuerschluesselID = ss.SteuerschluesselID ";
                        // The partner is found by the sub-line's account number equalling a
                        // customer number; a sub-line on an account with no such customer gets no
                        // partner.
                        from += " LEFT JOIN Kunden ku ON ku.Nummer = bv.Konto ";
                        from += " LEFT JOIN Anschrift an ON an.AnschriftID = ku.AnschriftID ";
                        from += " LEFT JOIN Land la ON la.LandID = an.LandID ";
                        // Kostenstelle is joined twice and told apart by eTyp: once for the cost
                        // centre name, once for the cost unit name.
                        from += " LEFT JOIN Kostenstelle kst ON bv.KostenstelleID = kst.KostenstelleID AND kst.eTyp=" + (int)FiBuModul.Kostenstelle.KstKtrTyp.Kostenstelle;
                        from +=" LEFT JOIN Kostenstelle ktr ON bv.KostentraegerID = ktr.KostenstelleID AND ktr.eTyp=" + (int)FiBuModul.Kostenstelle.KstKtrTyp.Kostenträger;
                        // Restricts the sub-lines to the current booking; the id is an int and
                        // goes into the text as digits.
                        string where = " WHERE BuchungID = " + aFibuE.id;
                        string abfrage = select + from + where;

                        // Sub-lines are numbered from 1 per booking in the order the reader
                        // returns them; the number feeds the -k suffix of expanded rows.
                        int vorgangsnr = 1;
                        using (IDataReaderEx RD = dbconn.getResultReaderEx(abfrage))
                        {

                            while (RD.Read())
                            {
                                if (ProgressManager.HasAborted) { break; }

                                Buchungsvorgang swap = new Buchungsvorgang();
                                swap.id = RD.GetInt32("BuchungvorgangID");
                                swap.buchungid = aFibuE.id;
                                swap.vorgangsnr = vorgangsnr;
                                swap.kontokennzeichen = KontoArt.GetByID(RD.GetByte("eKontoArtKonto")).ToString();
                                swap.kontonummer = RD.GetInt32("Konto");
                                swap.gegenkontokennzeichen = KontoArt.GetByID(RD.GetByte("eKontoArtGegenKonto")).ToString();
                                swap.gegenkontonr = RD.GetInt32("GegenKonto");
                                // The turnovers are read with GetNullsafeDecimal; the expansions
                                // later compare them with 0 to pick the side.
                                swap.umsatzsoll = RD.GetNullsafeDecimal("fpUmsatzSoll");
                                swap.umsatzhaben = RD.GetNullsafeDecimal("fpUmsatzHaben");
                                swap.steuersatz = RD.GetNullsafeDecimal("fpSteuersatz");
                                swap.buchungstext = RD.GetString("aBuchungsText");
                                // -1 marks a sub-line without tax key.
                                swap.steuerschl = (!RD.IsDBNull("StSchl")) ? RD.GetInt32("StSchl") : -1;
                                swap.kst = RD.GetString("kst");
                                swap.ktr = RD.GetString("ktr");
                                swap.belegnr1 = RD.GetString("aBelegNr1");
                                swap.belegnr2 = RD.GetString("aBelegNr2");
                                swap.geschäftspartnernr = (!RD.IsDBNull("GeschaeftspartnerNr")) ? RD.GetInt32("GeschaeftspartnerNr") : -1;
                                // Added before the split test, so every read sub-line is listed
                                // whatever the flag outcome.
                                listeBuchungsvorgänge.Add(swap);
                                // Split flag: for a booking without document the first sub-line
                                // with gegenkontonr 0 sets it; any sub-line with a counter
                                // account, or any sub-line of a document booking, clears it.
                                // Counter accounts 0, 0, 0 give true; 0, 1200, 0 give false; 1200,
                                // 0 gives false because the 0 comes second.
                                if (aFibuE.belegid == -1 && swap.gegenkontonr == 0)
                                {
                                    if (swap.vorgangsnr == 1)
                                    {
                                        aFibuE.istSplitbuchung = true;
                                    }
                                }
                                else
                                {
                                    aFibuE.istSplitbuchung = false;
                                }

                                // Partners and tax keys met only on sub-lines are added here; both
                                // readers ignore ids already listed.
                                GeschäftspartnerAuslesen(RD);
                                SteuerschlüsselAuslesen(RD);

                                vorgangsnr++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one booking is reported and the loop goes on with the next;
                        // sub-lines of that booking read before the error stay in the list.
                        VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Buchungsvorgänge"));
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the lists for one export: saves them, picks the candidates for each enabled
        /// expansion, and expands in the order collective payments, split bookings, document
        /// bookings.
        /// </summary>
        private void DatensätzeAufbereiten()
        {
            // The copies share the Buchung and Buchungsvorgang objects; that is enough for the
            // restore because the expansions only insert new objects and remove entries, never
            // changing the existing ones.
            UrsprungsListenSpeichern();
            List<Buchung> Sammelzahlungen = null;
            List<Buchung> Splitbuchungen = null;
            List<Buchung> Belegbuchungen = null;
            // All candidate lists are taken from the unchanged ListeBuchungen before any expansion
            // runs, so a booking with more than one flag lands in more than one list.
            if (bSammelzahlungen)
            {
                Sammelzahlungen = ListeBuchungen.FindAll(delegate(Buchung ergebnis)
                {
                    return ergebnis.istSammelzahlung;
                });
            }
            if (bSplitbuchungen)
            {
                Splitbuchungen = ListeBuchungen.FindAll(delegate(Buchung ergebnis)
                {
                    return ergebnis.istSplitbuchung;
                });
            }
            if (bBelegpositionen)
            {
                Belegbuchungen = ListeBuchungen.FindAll(delegate(Buchung ergebnis)
                {
                    return ergebnis.istBelegbuchung;
                });
            }
            // A null list means the option is off; an enabled option with no matching booking
            // gives an empty list and the call does nothing.
            if (Sammelzahlungen != null)
            {
                SammelzahlungenAufbereiten(Sammelzahlungen);
            }
            if (Splitbuchungen != null)
            {
                SplitbuchungenAufbereiten(Splitbuchungen);
            }
            if (Belegbuchungen != null)
            {
                BelegbuchungenAufbereiten(Belegbuchungen);
            }
        }

        /*
         * 
         * CSV-Export
         * 
         */

        /// <summary>
        /// Exportiert die Felder als CSV-Datensatz
        /// </summary>
        /// <param name="CSV">CSV-Datensatz</param>
        public StringBuilder ExportCSV(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            // Rewrites the booking and sub-line lists for this export; they are put back after the
            // sections are written.
            DatensätzeAufbereiten();

            // The sections are appended to the caller's builder itself, so CSV holds the result
            // whatever is returned here; after an abort it ends with the finished sections and the
            // part of the section that was under way.
            AufbereitenFürCsvExport(ProgressManager, CSV);

            // Restores the lists as read, so a later export with other flags starts from the same
            // data.
            UrsprungsListenWiederherstellen();

            return CSV;
        }

        /// <summary>
        /// Writes the booking section, which has no flag of its own and appears whenever
        /// ListeBuchungen is not empty.
        /// </summary>
        private StringBuilder ExportCsvBuchungen(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                // Returning null signals the abort to AufbereitenFürCsvExport; the next section
                // also sees HasAborted and stops.
                if (ProgressManager.HasAborted) { return null; }
                if (ListeBuchungen.Count == 0) { return CSV; }
                // Every section is framed by a start marker *-NAME-* and an end marker *-/NAME-*,
                // each on its own CRLF line, with a semicolon-separated header line after the
                // start marker.
                CSV.Append("*-BUCHUNGEN-*\r\n");
                CSV.Append("ID;" +
                            "Nummer;" +
                            "Buchungsperiode;" +
                            "Datum;" +
                            "Belegnummer_1;" +
                            "Belegnummer_2;" +
                            "Geschäftspartnernummer;" +
                            "Kennzeichen_Konto_Soll;" +
                            "Konto_Nr_Soll;" +
                            "Kennzeichen_Konto_Haben;" +
                            "Konto_Nr_Haben;" +
                            "Betrag;" +
                            "Steuerbetrag_1;" +
                            "Steuerbetrag_2;" +
                            "Steuerbetrag_3;" +
                            "Buchungstext;" +
                            "Steuerschlüssel1;" +
                            "Steuerschlüssel2;" +
                            "Steuerschlüssel3\r\n");

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                        ListeBuchungen.Count, Sprachtools.Translate("Buchungen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Buchung aFibuE in ListeBuchungen)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // Every value is put in double quotes with inner quotes doubled, so a text
                        // Ab"c becomes "Ab""c"; amounts use n2 in the current culture, so 1234.5
                        // is written 1,234.50 under en-US and 1.234,50 under de-DE, and dates use
                        // the culture's short date. Partner numbers not above 0 and tax keys of -1
                        // become empty quoted fields.
                        CSV.Append("\"" + aFibuE.id.ToString() + "\";" +
                                    "\"" + aFibuE.nummer.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.periode.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.datum.ToShortDateString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.belegnr.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.belegnr2.Replace("\"", "\"\"") + "\";" +
                                    "\"" + (aFibuE.geschäftspartnernr > 0 ? aFibuE.geschäftspartnernr.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + aFibuE.sollkontokennzeichen.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.sollkontonr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.habenkontokennzeichen.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.habenkontonr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.betrag.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.steuerbetrag1.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.steuerbetrag2.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.steuerbetrag3.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuE.buchungstext.Replace("\"", "\"\"") + "\";" +
                                    "\"" + (aFibuE.steuerschl1 > -1 ? aFibuE.steuerschl1.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuE.steuerschl2 > -1 ? aFibuE.steuerschl2.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuE.steuerschl3 > -1 ? aFibuE.steuerschl3.ToString().Replace("\"", "\"\"") : string.Empty) + "\"\r\n");
                    }
                }
                CSV.Append("*-/BUCHUNGEN-*\r\n");

                return CSV;
            }
            catch (Exception ex)
            {
                // Any error is thrown again as ApplicationException carrying a translated prefix
                // and the original message; the original exception object is not attached.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Buchungen\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Writes the sub-lines left after the expansions; those turned into booking rows were
        /// removed from ListeBuchungsvorgänge and do not appear here.
        /// </summary>
        private StringBuilder ExportCsvBuchungspositionen(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                if (ProgressManager.HasAborted) { return null; }
                if (!bbuchungsvorgänge || ListeBuchungsvorgänge.Count == 0) { return CSV; }
                CSV.Append("*-BUCHUNGSVORGAENGE-*\r\n");
                CSV.Append("Buchung;" +
                            "Vorgangsnummer;" +
                            "Kennzeichen_Konto;" +
                            "Konto;" +
                            "Kennzeichen_Gegenkonto;" +
                            "Gegenkonto;" +
                            "Umsatz_Soll;" +
                            "Umsatz_Haben;" +
                            "Steuersatz;" +
                            "Buchungstext;" +
                            "Steuerschluessel;" +
                            "Kostenstelle;" +
                            "Kostentraeger;" +
                            "Belegnummer;" +
                            "Belegnummer2;" +
                            "Geschaeftspartnernummer\r\n");

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeBuchungsvorgänge.Count, Sprachtools.Translate("Buchungsvorgänge"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Buchungsvorgang aFibuVor in ListeBuchungsvorgänge)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // Each Append opens with the quote that closes the previous field and the
                        // separator, so the row is built field by field and finished by the final
                        // quote and CRLF.
                        CSV.Append("\"" + aFibuVor.buchungid.ToString());
                        CSV.Append("\";\"" + aFibuVor.vorgangsnr.ToString());
                        CSV.Append("\";\"" + aFibuVor.kontokennzeichen.Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.kontonummer.ToString().Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.gegenkontokennzeichen.Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.gegenkontonr.ToString().Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.umsatzsoll.ToString("n2").Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.umsatzhaben.ToString("n2").Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.steuersatz.ToString("n2").Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.buchungstext.Replace("\"", "\"\""));
                        CSV.Append("\";\"" + (aFibuVor.steuerschl > -1 ? aFibuVor.steuerschl.ToString().Replace("\"", "\"\"") : string.Empty));
                        // Cost centre and cost unit come from LEFT JOINs and may be null; null is
                        // written as an empty field.
                        CSV.Append("\";\"" + (aFibuVor.kst != null ? aFibuVor.kst.Replace("\"", "\"\"") : ""));
                        CSV.Append("\";\"" + (aFibuVor.ktr != null ? aFibuVor.ktr.Replace("\"", "\"\"") : ""));
                        CSV.Append("\";\"" + aFibuVor.belegnr1.Replace("\"", "\"\""));
                        CSV.Append("\";\"" + aFibuVor.belegnr2.Replace("\"", "\"\""));
                        CSV.Append("\";\"" + (aFibuVor.geschäftspartnernr > 0 ? aFibuVor.geschäftspartnernr.ToString().Replace("\"", "\"\"") : string.Empty));
                        CSV.Append("\"\r\n");
                    }
                }
                CSV.Append("*-/BUCHUNGSVORGAENGE-*\r\n");
                return CSV;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Buchungsvorgänge\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Writes one row per business partner collected during reading.
        /// </summary>
        private StringBuilder ExportCsvGeschäftspartner(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                if (ProgressManager.HasAborted) { return null; }
                if (!bgeschäftspartner || ListeGeschäftspartner.Count == 0) { return CSV; }
                CSV.Append("*-GESCHÄFTSPARTNER-*\r\n");
                CSV.Append("Nummer;" +
                            "Bezeichnung;" +
                            "Straße;" +
                            "PLZ;" +
                            "Ort;" +
                            "Bundesland;" +
                            "Land\r\n");

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                        ListeGeschäftspartner.Count, Sprachtools.Translate("Geschäftspartner"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Geschäftspartner aFibuGP in ListeGeschäftspartner)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // The partner number is written as digits; the other fields are quoted
                        // text with quotes doubled.
                        CSV.Append("\"" + aFibuGP.nr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.bezeichnung.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.strasse.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.plz.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.ort.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.bundesland.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuGP.land.Replace("\"", "\"\"") + "\"\r\n");
                    }
                }
                CSV.Append("*-/GESCHÄFTSPARTNER-*\r\n");

                return CSV;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Geschäftspartner\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Writes one row per tax key.
        /// </summary>
        private StringBuilder ExportCsvSteuerschlüssel(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                if (ProgressManager.HasAborted) { return null; }
                if (!bsteuerschlüssel || ListeSteuerschlüssel.Count == 0) { return CSV; }
                CSV.Append("*-STEUERSCHLÜSSEL-*\r\n");
                CSV.Append("Nummer;" +
                            "Bezeichnung;" +
                            "Steuersatz;" +
                            "Erlöskonto;" +
                            "Kostenkonto;" +
                            "MwSt-Konto;" +
                            "Vst-Konto;" +
                            "Skonto-Konto;" +
                            "MwStNF-Konto\r\n");
                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeSteuerschlüssel.Count, Sprachtools.Translate("Steuerschlüssel"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Steuerschlüssel aFibuSt in ListeSteuerschlüssel)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // The rate is written with the default number format, not n2; accounts
                        // stored as -1 after being read as 0 are written empty through the > 0
                        // test.
                        CSV.Append("\"" + aFibuSt.nr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuSt.bezeichnung.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuSt.steuersatz.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + (aFibuSt.erlöskonto > 0 ? aFibuSt.erlöskonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuSt.kostenkonto > 0 ? aFibuSt.kostenkonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuSt.mwstkonto > 0 ? aFibuSt.mwstkonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuSt.vstkonto > 0 ? aFibuSt.vstkonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuSt.skontokonto > 0 ? aFibuSt.skontokonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\";" +
                                    "\"" + (aFibuSt.mwstnfkonto > 0 ? aFibuSt.mwstnfkonto.ToString().Replace("\"", "\"\"") : string.Empty) + "\"\r\n");
                    }
                }
                CSV.Append("*-/STEUERSCHLÜSSEL-*\r\n");

                return CSV;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Steuerschlüssel\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Writes one row per payment.
        /// </summary>
        private StringBuilder ExportCsvZahlungen(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                if (ProgressManager.HasAborted) { return null; }
                if (!bzahlungen || ListeZahlungen.Count == 0) { return CSV; }
                CSV.Append("*-ZAHLUNGEN-*\r\n");
                CSV.Append("ID;" +
                            "Buchung;" +
                            "Zahlungsnummer;" +
                            "Zahlungsart;" +
                            "Buchungsnummer;" +
                            "Betrag;" +
                            "Erstellt_am;" +
                            "Typ;" +
                            "Kontonummer;" +
                            "BLZ;" +
                            "Fällig_am\r\n");

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeZahlungen.Count, Sprachtools.Translate("Zahlungen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Zahlung aFibuZa in ListeZahlungen)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // Account number and bank code are 64-bit values written as plain digits;
                        // the creation and due dates use the culture's short date.
                        CSV.Append("\"" + aFibuZa.id.ToString() + "\";" +
                                    "\"" + aFibuZa.buchungid.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.nummer.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.zahlungsart.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.buchungsnr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.betrag.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.erstelltam.ToShortDateString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.typ.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.kontonr.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.blz.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZa.fälligam.ToShortDateString().Replace("\"", "\"\"") + "\"\r\n");
                    }
                }
                CSV.Append("*-/ZAHLUNGEN-*\r\n");

                return CSV;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Zahlungen\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Writes one row per payment position.
        /// </summary>
        private StringBuilder ExportCsvZahlungsPositionen(IProgressDialog ProgressManager, StringBuilder CSV)
        {
            try
            {
                if (ProgressManager.HasAborted) { return null; }
                // The position section needs both payment flags and is decided by the payment
                // count, so payments without any positions still give an empty section with
                // markers and header.
                if (!bzahlungen || !bzahlungspositionen || ListeZahlungen.Count == 0) { return CSV; }
                CSV.Append("*-ZAHLUNGSPOSITIONEN-*\r\n");
                CSV.Append("Zahlung;" +
                            "Positionsnummer;" +
                            "Betrag;" +
                            "Geschäftspartner;" +
                            "Kontonummer;" +
                            "BLZ;" +
                            "Verwendungszweck\r\n");

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeZahlungspositionen.Count, Sprachtools.Translate("Zahlungspositionen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Zahlungsposition aFibuZaP in ListeZahlungspositionen)
                    {
                        if (ProgressManager.HasAborted) { return null; }
                        increment.BeginIncrement();

                        // Account number and bank code are written without quote doubling since
                        // their digits contain no quotes.
                        CSV.Append("\"" + aFibuZaP.zahlungid.ToString() + "\";" +
                                    "\"" + aFibuZaP.positionsnummer.ToString().Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZaP.betrag.ToString("n2").Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZaP.geschäftspartner.Replace("\"", "\"\"") + "\";" +
                                    "\"" + aFibuZaP.kontonr.ToString() + "\";" +
                                    "\"" + aFibuZaP.blz.ToString() + "\";" +
                                    "\"" + aFibuZaP.verwendungszweck.Replace("\"", "\"\"") + "\"\r\n");
                    }
                }
                CSV.Append("*-/ZAHLUNGSPOSITIONEN-*\r\n");

                return CSV;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Zahlungspositionen\n\n\r") + ex.Message);
            }
        }

        /*
         * 
         * XLS/XML-Export
         * 
         */

        /// <summary>
        /// Erstellt einen DataSet für den XLS-Export
        /// </summary>
        public void ExportXLS(IProgressDialog ProgressManager)
        {
            // A new DataSet is made on each call, so tables of an earlier export are dropped and
            // adding a table name already present, which DataTableCollection.Add rejects, cannot
            // happen.
            dsFiBuDaten = new DataSet("Exportdaten_Finanzbuchhaltung");
            // Rewrites the lists, builds the tables and restores the lists, in the same sequence
            // as ExportCSV.
            DatensätzeAufbereiten();
            AufbereitenFürXmlExport(ProgressManager, true);
            UrsprungsListenWiederherstellen();
        }

        /// <summary>
        /// Erstellt einen DataSet für den XML-Export
        /// </summary>
        public void ExportXML(IProgressDialog ProgressManager)
        {
            // Same steps as ExportXLS, with false passed as the XLS argument.
            dsFiBuDaten = new DataSet("Exportdaten_Finanzbuchhaltung");
            DatensätzeAufbereiten();
            AufbereitenFürXmlExport(ProgressManager, false);
            UrsprungsListenWiederherstellen();
        }

        /// <summary>
        /// Builds the Buchung table with typed columns; it is added on every export that is not
        /// aborted, even when ListeBuchungen is empty.
        /// </summary>
        private void ExportXmlBuchungen(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted) { return; }
                // Tables.Add with a name creates and returns the table; the name must be new in
                // dsFiBuDaten.
                DataTable dtBuch = dsFiBuDaten.Tables.Add("Buchung");
                dtBuch.Columns.Add("ID", typeof(int));
                dtBuch.Columns.Add("Nr.", typeof(string));
                dtBuch.Columns.Add("Buchungsperiode", typeof(string));
                dtBuch.Columns.Add("Datum", typeof(DateTime));
                dtBuch.Columns.Add("Belegnummer_1", typeof(string));
                dtBuch.Columns.Add("Belegnummer_2", typeof(string));
                dtBuch.Columns.Add("Geschäftspartnernr.", typeof(int));
                dtBuch.Columns.Add("Kennzeichen_Konto_Soll", typeof(string));
                dtBuch.Columns.Add("Konto_Soll", typeof(int));
                dtBuch.Columns.Add("Kennzeichen_Konto_Haben", typeof(string));
                dtBuch.Columns.Add("Konto_Haben", typeof(int));
                dtBuch.Columns.Add("Betrag", typeof(decimal));
                dtBuch.Columns.Add("Steuerbetrag_1", typeof(decimal));
                dtBuch.Columns.Add("Steuerbetrag_2", typeof(decimal));
                dtBuch.Columns.Add("Steuerbetrag_3", typeof(decimal));
                dtBuch.Columns.Add("Buchungstext", typeof(string));
                dtBuch.Columns.Add("Steuerschluessel_1", typeof(int));
                dtBuch.Columns.Add("Steuerschluessel_2", typeof(int));
                dtBuch.Columns.Add("Steuerschluessel_3", typeof(int));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeBuchungen.Count, Sprachtools.Translate("Buchungen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Buchung aFibuE in ListeBuchungen)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = null;
                        // Rows.Add() without values adds a row with default values to the table
                        // first, then the fields are filled; columns not set stay DBNull.
                        dr = dtBuch.Rows.Add();
                        dr["ID"] = aFibuE.id;
                        dr["Nr."] = aFibuE.nummer;
                        dr["Buchungsperiode"] = aFibuE.periode;
                        dr["Datum"] = aFibuE.datum;
                        dr["Belegnummer_1"] = aFibuE.belegnr;
                        dr["Belegnummer_2"] = aFibuE.belegnr2;
                        // A missing partner and empty tax key slots are left DBNull instead of
                        // receiving their marker values.
                        if (aFibuE.geschäftspartnernr > 0)
                        {
                            dr["Geschäftspartnernr."] = aFibuE.geschäftspartnernr;
                        }
                        dr["Kennzeichen_Konto_Soll"] = aFibuE.sollkontokennzeichen;
                        dr["Konto_Soll"] = aFibuE.sollkontonr;
                        dr["Kennzeichen_Konto_Haben"] = aFibuE.habenkontokennzeichen;
                        dr["Konto_Haben"] = aFibuE.habenkontonr;
                        dr["Betrag"] = aFibuE.betrag;
                        dr["Steuerbetrag_1"] = aFibuE.steuerbetrag1;
                        dr["Steuerbetrag_2"] = aFibuE.steuerbetrag2;
                        dr["Steuerbetrag_3"] = aFibuE.steuerbetrag3;
                        dr["Buchungstext"] = aFibuE.buchungstext;
                        if (aFibuE.steuerschl1 > -1) { dr["Steuerschluessel_1"] = aFibuE.steuerschl1; }
                        if (aFibuE.steuerschl2 > -1) { dr["Steuerschluessel_2"] = aFibuE.steuerschl2; }
                        if (aFibuE.steuerschl3 > -1) { dr["Steuerschluessel_3"] = aFibuE.steuerschl3; }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message for this table names bookings and sub-lines together.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Buchungen und Buchungsvorgänge\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Builds the sub-line table from what is left after the expansions, only when
        /// bbuchungsvorgänge is set.
        /// </summary>
        private void ExportXmlBuchungsvorgänge(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted || !bbuchungsvorgänge) { return; }
                DataTable dtBuchVor = dsFiBuDaten.Tables.Add("Buchungsvorgang");
                dtBuchVor.Columns.Add("Buchung", typeof(int));
                dtBuchVor.Columns.Add("Vorgangsnummer", typeof(int));
                dtBuchVor.Columns.Add("Kennzeichen_Konto", typeof(string));
                dtBuchVor.Columns.Add("Konto", typeof(int));
                dtBuchVor.Columns.Add("Kennzeichen_Gegenkonto", typeof(string));
                dtBuchVor.Columns.Add("Gegenkonto", typeof(int));
                dtBuchVor.Columns.Add("Umsatz_Soll", typeof(decimal));
                dtBuchVor.Columns.Add("Umsatz_Haben", typeof(decimal));
                dtBuchVor.Columns.Add("Steuersatz", typeof(decimal));
                dtBuchVor.Columns.Add("Buchungstext", typeof(string));
                dtBuchVor.Columns.Add("Steuerschluessel", typeof(int));
                dtBuchVor.Columns.Add("Kostenstelle", typeof(string));
                dtBuchVor.Columns.Add("Kostentraeger", typeof(string));
                dtBuchVor.Columns.Add("Belegnummer", typeof(string));
                dtBuchVor.Columns.Add("Belegnummer2", typeof(string));
                dtBuchVor.Columns.Add("Geschaeftspartnernummer", typeof(int));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeBuchungsvorgänge.Count, Sprachtools.Translate("Buchungsvorgänge"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Buchungsvorgang aFibuVor in ListeBuchungsvorgänge)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = null;
                        dr = dtBuchVor.Rows.Add();
                        dr["Buchung"] = aFibuVor.buchungid;
                        dr["Vorgangsnummer"] = aFibuVor.vorgangsnr;
                        dr["Kennzeichen_Konto"] = aFibuVor.kontokennzeichen;
                        dr["Konto"] = aFibuVor.kontonummer;
                        dr["Kennzeichen_Gegenkonto"] = aFibuVor.gegenkontokennzeichen;
                        dr["Gegenkonto"] = aFibuVor.gegenkontonr;
                        dr["Umsatz_Soll"] = aFibuVor.umsatzsoll;
                        dr["Umsatz_Haben"] = aFibuVor.umsatzhaben;
                        dr["Steuersatz"] = aFibuVor.steuersatz;
                        dr["Buchungstext"] = aFibuVor.buchungstext;
                        if (aFibuVor.steuerschl > -1) { dr["Steuerschluessel"] = aFibuVor.steuerschl; }
                        dr["Kostenstelle"] = aFibuVor.kst;
                        dr["Kostentraeger"] = aFibuVor.ktr;
                        dr["Belegnummer"] = aFibuVor.belegnr1;
                        dr["Belegnummer2"] = aFibuVor.belegnr2;
                        if (aFibuVor.geschäftspartnernr > 0)
                        {
                            dr["Geschaeftspartnernummer"] = aFibuVor.geschäftspartnernr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Buchungsvorgänge\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Geschäftspartner table when bgeschäftspartner is set.
        /// </summary>
        private void ExportXmlGeschäftspartner(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted || !bgeschäftspartner) { return; }
                DataTable dtGp = dsFiBuDaten.Tables.Add("Geschäftspartner");
                dtGp.Columns.Add("Nr.", typeof(int));
                dtGp.Columns.Add("Bezeichnung", typeof(string));
                dtGp.Columns.Add("Straße", typeof(string));
                dtGp.Columns.Add("PLZ", typeof(string));
                dtGp.Columns.Add("Ort", typeof(string));
                dtGp.Columns.Add("Bundesland", typeof(string));
                dtGp.Columns.Add("Land", typeof(string));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeGeschäftspartner.Count, Sprachtools.Translate("Geschäftspartner"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Geschäftspartner aFibuGP in ListeGeschäftspartner)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = dtGp.Rows.Add();
                        dr["Nr."] = aFibuGP.nr;
                        dr["Bezeichnung"] = aFibuGP.bezeichnung;
                        dr["Straße"] = aFibuGP.strasse;
                        dr["PLZ"] = aFibuGP.plz;
                        dr["Ort"] = aFibuGP.ort;
                        dr["Bundesland"] = aFibuGP.bundesland;
                        dr["Land"] = aFibuGP.land;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Geschäftspartner:\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Steuerschlüssel table when bsteuerschlüssel is set; accounts stored as -1 are
        /// left DBNull.
        /// </summary>
        private void ExportXmlSteuerschlüssel(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted || !bsteuerschlüssel) { return; }
                DataTable dtSteuer = dsFiBuDaten.Tables.Add("Steuerschlüssel");
                dtSteuer.Columns.Add("Nr.", typeof(int));
                dtSteuer.Columns.Add("Bezeichnung", typeof(string));
                dtSteuer.Columns.Add("Steuersatz", typeof(decimal));
                dtSteuer.Columns.Add("Erlöskonto", typeof(int));
                dtSteuer.Columns.Add("Kostenkonto", typeof(int));
                dtSteuer.Columns.Add("MwSt-Konto", typeof(int));
                dtSteuer.Columns.Add("Vst-Konto", typeof(int));
                dtSteuer.Columns.Add("Skonto-Konto", typeof(int));
                dtSteuer.Columns.Add("MwStNF-Konto", typeof(int));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeSteuerschlüssel.Count, Sprachtools.Translate("Steuerschlüssel"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Steuerschlüssel aFibuSt in ListeSteuerschlüssel)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = dtSteuer.Rows.Add();
                        dr["Nr."] = aFibuSt.nr;
                        dr["Bezeichnung"] = aFibuSt.bezeichnung;
                        dr["Steuersatz"] = aFibuSt.steuersatz;
                        if (aFibuSt.erlöskonto > 0) { dr["Erlöskonto"] = aFibuSt.erlöskonto; }
                        if (aFibuSt.kostenkonto > 0) { dr["Kostenkonto"] = aFibuSt.kostenkonto; }
                        if (aFibuSt.mwstkonto > 0) { dr["MwSt-Konto"] = aFibuSt.mwstkonto; }
                        if (aFibuSt.vstkonto > 0) { dr["Vst-Konto"] = aFibuSt.vstkonto; }
                        if (aFibuSt.skontokonto > 0) { dr["Skonto-Konto"] = aFibuSt.skontokonto; }
                        if (aFibuSt.mwstnfkonto > 0) { dr["MwStNF-Konto"] = aFibuSt.mwstnfkonto; }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Steuerschlüssel\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Zahlung table when bzahlungen is set; account number and bank code columns
        /// are Int64 to match the 64-bit fields.
        /// </summary>
        private void ExportXmlZahlungen(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted || !bzahlungen) { return; }
                DataTable dtZah = dsFiBuDaten.Tables.Add("Zahlung");
                dtZah.Columns.Add("ID", typeof(int));
                dtZah.Columns.Add("Buchung", typeof(int));
                dtZah.Columns.Add("Nr.", typeof(string));
                dtZah.Columns.Add("Zahlungsart", typeof(string));
                dtZah.Columns.Add("Buchungsnr.", typeof(int));
                dtZah.Columns.Add("Betrag", typeof(decimal));
                dtZah.Columns.Add("Erstellt_am", typeof(DateTime));
                dtZah.Columns.Add("Typ", typeof(string));
                dtZah.Columns.Add("Kontonummer", typeof(Int64));
                dtZah.Columns.Add("BLZ", typeof(Int64));
                dtZah.Columns.Add("Fällig_am", typeof(DateTime));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeZahlungen.Count, Sprachtools.Translate("Zahlungen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Zahlung aFibuZa in ListeZahlungen)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = dtZah.Rows.Add();
                        dr["ID"] = aFibuZa.id;
                        dr["Nr."] = aFibuZa.nummer;
                        dr["Zahlungsart"] = aFibuZa.zahlungsart;
                        dr["Buchung"] = aFibuZa.buchungid;
                        dr["Buchungsnr."] = aFibuZa.buchungsnr;
                        dr["Betrag"] = aFibuZa.betrag;
                        dr["Erstellt_am"] = aFibuZa.erstelltam;
                        dr["Typ"] = aFibuZa.typ;
                        dr["Kontonummer"] = aFibuZa.kontonr;
                        dr["BLZ"] = aFibuZa.blz;
                        dr["Fällig_am"] = aFibuZa.fälligam;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Zahlungen\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Zahlungsposition table when bzahlungspositionen is set, without looking at
        /// bzahlungen as the CSV section does.
        /// </summary>
        private void ExportXmlZahlungspositionen(IProgressDialog ProgressManager, bool XLS)
        {
            try
            {
                if (ProgressManager.HasAborted || !bzahlungspositionen) { return; }
                DataTable dtZaPos = dsFiBuDaten.Tables.Add("Zahlungsposition");
                dtZaPos.Columns.Add("Zahlung", typeof(int));
                dtZaPos.Columns.Add("Positionsnummer", typeof(int));
                dtZaPos.Columns.Add("Betrag", typeof(decimal));
                dtZaPos.Columns.Add("Geschäftspartner", typeof(string));
                dtZaPos.Columns.Add("Kontonummer", typeof(Int64));
                dtZaPos.Columns.Add("BLZ", typeof(int));
                dtZaPos.Columns.Add("Verwendungszweck", typeof(string));

                using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeZahlungspositionen.Count, Sprachtools.Translate("Zahlungspositionen"), Sprachtools.Translate("werden exportiert")))
                {
                    foreach (Zahlungsposition aFibuZapos in ListeZahlungspositionen)
                    {
                        if (ProgressManager.HasAborted) { return; }
                        increment.BeginIncrement();

                        DataRow dr = dtZaPos.Rows.Add();
                        dr["Zahlung"] = aFibuZapos.zahlungid;
                        dr["Positionsnummer"] = aFibuZapos.positionsnummer;
                        dr["Betrag"] = aFibuZapos.betrag;
                        dr["Geschäftspartner"] = aFibuZapos.geschäftspartner;
                        dr["Kontonummer"] = aFibuZapos.kontonr;
                        dr["BLZ"] = aFibuZapos.blz;
                        dr["Verwendungszweck"] = aFibuZapos.verwendungszweck;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Exportieren der FIBU-Datensätze für Zahlungspositionen\n\n\r") + ex.Message);
            }
        }

        /// <summary>
        /// Fügt die From-Sektion des Select-Statements zusammen.
        /// </summary>
        private string FromErstellen()
        {
            // Every join is LEFT, so each booking yields at least one row; the partner comes
            // through the purchase document's business partner, and the payment join matches
            // payments pointing at the booking or named by it, so a booking with several such
            // payments gives several rows, which BuchungAuslesen folds into one booking.
            string from = " FROM Buchung b" +
                            " LEFT JOIN Steuerschluessel ss ON b.SteuerschluesselID1 = ss.SteuerschluesselID " +
                            " LEFT JOIN Steuerschluessel ss2 ON b.SteuerschluesselID2 = ss2.SteuerschluesselID " +
                            " LEFT JOIN Steuerschluessel ss3 ON b.SteuerschluesselID3 = ss3.SteuerschluesselID " +
                            " LEFT JOIN Sitzung si ON b.SitzungID = si.SitzungID " +
                            " LEFT JOIN Buchungsperiode bp ON si.PeriodeID = bp.PeriodeID " +
                            " LEFT JOIN EinkaufBeleg eb ON eb.BelegID = b.UrBelegID " +
                            " LEFT JOIN Kunden ku ON ku.KundenID = eb.GeschaeftspartnerID " +
                            " LEFT JOIN Anschrift an ON an.AnschriftID = ku.AnschriftID " +
                            " LEFT JOIN Land la ON la.LandID = an.LandID " +
                            " LEFT JOIN Zahlung za ON za.BuchungID = b.BuchungID OR za.ZahlungID = b.ZahlungID";
            return from;
        }

        private void GeschäftspartnerAuslesen(IDataReaderEx RD)
        {
            Geschäftspartner swap = new Geschäftspartner();
            try
            {
                // Rows without a partner id add nothing.
                if (RD.IsDBNull("GeschaeftspartnerID"))
                    return;

                swap.id = RD.GetInt32("GeschaeftspartnerID");
                swap.nr = RD.GetInt32("GeschaeftspartnerNr");
                swap.bezeichnung = RD.GetString("aFirm1");
                swap.strasse = RD.GetString("aStrasse");
                swap.plz = RD.GetString("aPLZ");
                swap.ort = RD.GetString("aOrt");
                swap.bundesland = RD.GetString("aBundesland");
                // The country name is passed through TranslateVar before it is stored.
                swap.land = Sprachtools.TranslateVar(RD.GetString("aLandname"));
                // Contains compares ids, so a partner met again keeps the values read first.
                if (!listeGeschäftspartner.Contains(swap))
                {
                    listeGeschäftspartner.Add(swap);
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Geschäftspartner"));
            }
        }

        /// <summary>
        /// Fügt die Order-Sektion des Select-Statements zusammen.
        /// </summary>
        private string OrderByErstellen()
        {
            string order = string.Empty;
            // Sorts by year, month, booking number and the running number LfdNummer, which
            // ZahlungAuslesen reads as the payment number.
            order = " ORDER BY Jahr, Monat, Buchungsnummer, LfdNummer";
            return order;
        }

        /// <summary>
        /// Replaces each collective payment by one row per sub-line with fixed sides: the counter
        /// account always debit, the sub-line account always credit, whatever side the turnover is
        /// on; e.g. konto 10000, gegenkonto 1200 and umsatzhaben 50 give debit 1200, credit 10000,
        /// betrag 50.
        /// </summary>
        private void SammelzahlungenAufbereiten(List<Buchung> Liste)
        {
            foreach (Buchung aFibuE in Liste)
            {
                // FindAll yields a separate list, so removing consumed sub-lines inside the loop
                // does not disturb it.
                foreach (Buchungsvorgang xFibuVor in ListeBuchungsvorgänge.FindAll(ergebnis => ergebnis.buchungid == aFibuE.id))
                {
                    Buchung swapFibuE = new Buchung();
                    swapFibuE.id = aFibuE.id;
                    swapFibuE.nummer = aFibuE.nummer + "-" + xFibuVor.vorgangsnr;
                    swapFibuE.periode = aFibuE.periode;
                    swapFibuE.datum = aFibuE.datum;
                    swapFibuE.belegnr = xFibuVor.belegnr1;
                    swapFibuE.belegnr2 = xFibuVor.belegnr2;
                    swapFibuE.geschäftspartnernr = xFibuVor.geschäftspartnernr;
                    swapFibuE.sollkontokennzeichen = xFibuVor.gegenkontokennzeichen;
                    swapFibuE.sollkontonr = xFibuVor.gegenkontonr;
                    swapFibuE.habenkontokennzeichen = xFibuVor.kontokennzeichen;
                    swapFibuE.habenkontonr = xFibuVor.kontonummer;
                    swapFibuE.betrag = xFibuVor.umsatzsoll != 0 ? xFibuVor.umsatzsoll : xFibuVor.umsatzhaben;
                    swapFibuE.steuerbetrag1 = 0;
                    swapFibuE.steuerbetrag2 = 0;
                    swapFibuE.steuerbetrag3 = 0;
                    swapFibuE.buchungstext = xFibuVor.buchungstext;
                    swapFibuE.steuerschl1 = xFibuVor.steuerschl;
                    // Insert before and RemoveAt after follow the same index scheme as in
                    // BelegbuchungenAufbereiten, so the generated rows take the original's place
                    // in sub-line order.
                    ListeBuchungen.Insert(ListeBuchungen.IndexOf(aFibuE), swapFibuE);
                    ListeBuchungsvorgänge.RemoveAt(ListeBuchungsvorgänge.IndexOf(xFibuVor));
                }
                ListeBuchungen.RemoveAt(ListeBuchungen.IndexOf(aFibuE));
            }
        }

        /// <summary>
        /// Fügt die Select-Sektion des Select-Statements zusammen.
        /// </summary>
        private string SelectErstellen()
        {
            string select = string.Empty;

            // Each of the three tax key slots is selected with the suffix 1, 2 or 3, the naming
            // SteuerschlüsselAuslesen builds from its loop counter; UrBelegID appears twice, once
            // under its own name and once as BelegID.
            select = "SELECT b.BuchungID AS BuchungID, b.UrBelegID, dateBelegDatum, KontoSoll, KontoHaben, aBuchungText," +
                     " fpBetrag, eKontoArtSoll, eKontoArtHaben, b.UrBelegID AS BelegID, aBelegNr1, aBelegNr2, fpSteuerBetrag1, fpSteuerBetrag2, fpSteuerBetrag3, Monat, Jahr, b.Nummer AS Buchungsnummer " +
                     ", ss.SteuerschluesselID AS StSchlID1, ss.Nummer AS StSchlNr1, ss.aBezeichnung AS StSchlBez1, ss.ErloesKonto AS StSchlErloeskonto1, ss.KostenKonto AS StSchlKostenkonto1, ss.MwStKonto AS StSchlMwStKonto1, ss.VstKonto AS StSchlVstKonto1," +
                     " ss.MwStNFKonto AS StSchlMwStNFKonto1, ss.SkontoKonto AS StSchlSkontoKonto1, ss.fpSteuersatz AS StSchlSteuersatz1 " +
                     ", ss2.SteuerschluesselID AS StSchlID2, ss2.Nummer AS StSchlNr2, ss2.aBezeichnung AS StSchlBez2, ss2.ErloesKonto AS StSchlErloeskonto2, ss2.KostenKonto AS StSchlKostenkonto2, ss2.MwStKonto AS StSchlMwStKonto2, ss2.VstKonto AS StSchlVstKonto2," +
                     " ss2.MwStNFKonto AS StSchlMwStNFKonto2, ss2.SkontoKonto AS StSchlSkontoKonto2, ss2.fpSteuersatz AS StSchlSteuersatz2 " +
                     ", ss3.SteuerschluesselID AS StSchlID3, ss3.Nummer AS StSchlNr3, ss3.aBezeichnung AS StSchlBez3, ss3.ErloesKonto AS StSchlErloeskonto3, ss3.KostenKonto AS StSchlKostenkonto3, ss3.MwStKonto AS StSchlMwStKonto3, ss3.VstKonto AS StSchlVstKonto3," +
                     " ss3.MwStNFKonto AS StSchlMwStNFKonto3, ss3.SkontoKonto AS StSchlSkontoKonto3, ss3.fpSteuersatz AS StSchlSteuersatz3 " +
                     ", ku.KundenID AS GeschaeftspartnerID, ku.Nummer AS GeschaeftspartnerNr, aFirm1, aStrasse, aPLZ, aOrt, aBundesland, aLandname" +
                     ", za.ZahlungID, LfdNummer, za.eZahlungsart AS eZahlungsart, fpGesamtbetrag, dateErstellt, za.eHerkunft AS eHerkunft, Kontonummer, BLZ, za.dateFaellig AS dateFaellig";
            return select;
        }

        /// <summary>
        /// Replaces each split booking by one row per sub-line: the sub-line account takes the side
        /// its turnover is on and the other side keeps the booking's own account; e.g. a booking
        /// with debit 1200 and credit 8400 and a sub-line on 4400 with umsatzhaben 80 give debit
        /// 1200, credit 4400, betrag 80.
        /// </summary>
        private void SplitbuchungenAufbereiten(List<Buchung> Liste)
        {
            foreach (Buchung aFibuE in Liste)
            {
                foreach (Buchungsvorgang xFibuVor in ListeBuchungsvorgänge.FindAll(ergebnis => ergebnis.buchungid == aFibuE.id))
                {
                    Buchung swapFibuE = new Buchung();
                    swapFibuE.id = aFibuE.id;
                    swapFibuE.nummer = aFibuE.nummer + "-" + xFibuVor.vorgangsnr;
                    swapFibuE.periode = aFibuE.periode;
                    swapFibuE.datum = aFibuE.datum;
                    swapFibuE.belegnr = xFibuVor.belegnr1;
                    swapFibuE.belegnr2 = xFibuVor.belegnr2;
                    swapFibuE.geschäftspartnernr = xFibuVor.geschäftspartnernr;
                    swapFibuE.sollkontokennzeichen = xFibuVor.umsatzsoll != 0 ? xFibuVor.kontokennzeichen : aFibuE.sollkontokennzeichen;
                    swapFibuE.sollkontonr = xFibuVor.umsatzsoll != 0 ? xFibuVor.kontonummer : aFibuE.sollkontonr;
                    swapFibuE.habenkontokennzeichen = xFibuVor.umsatzhaben != 0 ? xFibuVor.kontokennzeichen : aFibuE.habenkontokennzeichen;
                    swapFibuE.habenkontonr = xFibuVor.umsatzhaben != 0 ? xFibuVor.kontonummer : aFibuE.habenkontonr;
                    swapFibuE.betrag = xFibuVor.umsatzsoll != 0 ? xFibuVor.umsatzsoll : xFibuVor.umsatzhaben;
                    swapFibuE.steuerbetrag1 = 0;
                    swapFibuE.steuerbetrag2 = 0;
                    swapFibuE.steuerbetrag3 = 0;
                    swapFibuE.buchungstext = xFibuVor.buchungstext;
                    swapFibuE.steuerschl1 = xFibuVor.steuerschl;
                    ListeBuchungen.Insert(ListeBuchungen.IndexOf(aFibuE), swapFibuE);
                    ListeBuchungsvorgänge.RemoveAt(ListeBuchungsvorgänge.IndexOf(xFibuVor));
                }
                ListeBuchungen.RemoveAt(ListeBuchungen.IndexOf(aFibuE));
            }
        }

        /// <summary>
        /// Reads up to three tax keys from one row, one per column suffix 1 to 3, each slot with
        /// its own error handling so a failing slot does not stop the others.
        /// </summary>
        private void SteuerschlüsselAuslesen(IDataReaderEx RD)
        {
            for (int i = 1; i <= 3; i++)
            {
                Steuerschlüssel swap = new Steuerschlüssel();
                try
                {
                    // The inner try skips a slot whose ID column is null or whose lookup throws,
                    // as happens for slots 2 and 3 on the sub-line reader, which selects only slot
                    // 1.
                    try
                    {
                        if (RD.IsDBNull("StSchlID" + i.ToString()))
                            continue;
                    }
                    catch
                    {
                        continue;
                    }

                    swap.id = RD.GetInt32("StSchlID" + i.ToString());
                    swap.nr = RD.GetInt32("StSchlNr" + i.ToString());
                    swap.bezeichnung = RD.GetString("StSchlBez" + i.ToString());
                    swap.steuersatz = RD.GetDecimal("StSchlSteuersatz" + i.ToString());
                    // An account read as 0 is stored as -1, which both exports treat as empty;
                    // each column is read twice, once for the test and once for the value.
                    swap.erlöskonto = RD.GetNullsafeInt("StSchlErloeskonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlErloeskonto" + i.ToString()) : -1;
                    swap.kostenkonto = RD.GetNullsafeInt("StSchlKostenkonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlKostenkonto" + i.ToString()) : -1;
                    swap.mwstkonto = RD.GetNullsafeInt("StSchlMwStKonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlMwStKonto" + i.ToString()) : -1;
                    swap.vstkonto = RD.GetNullsafeInt("StSchlVstKonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlVstKonto" + i.ToString()) : -1;
                    swap.skontokonto = RD.GetNullsafeInt("StSchlSkontoKonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlSkontoKonto" + i.ToString()) : -1;
                    swap.mwstnfkonto = RD.GetNullsafeInt("StSchlMwStNFKonto" + i.ToString()) != 0 ? RD.GetNullsafeInt("StSchlMwStNFKonto" + i.ToString()) : -1;

                    // Contains compares ids, so a key already listed is not added again.
                    if (!listeSteuerschlüssel.Contains(swap))
                    {
                        listeSteuerschlüssel.Add(swap);
                    }
                }
                catch (Exception ex)
                {
                    VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Steuerschlüssel"));
                }
            }
        }

        private void UrsprungsListenSpeichern()
        {
            // New lists over the same objects, so later Insert and RemoveAt on the live lists
            // leave the copies untouched.
            SicherListeBuchungen = new List<Buchung>(ListeBuchungen);
            SicherListeBuchungsvorgänge = new List<Buchungsvorgang>(ListeBuchungsvorgänge);
        }

        private void UrsprungsListenWiederherstellen()
        {
            // Putting back the copy and nulling the field makes a second call do nothing; tax
            // keys, partners and payments need no copy because the expansions do not change them.
            if (SicherListeBuchungen != null)
            {
                listeBuchungen = SicherListeBuchungen;
                SicherListeBuchungen = null;
            }
            if (SicherListeBuchungsvorgänge != null)
            {
                listeBuchungsvorgänge = SicherListeBuchungsvorgänge;
                SicherListeBuchungsvorgänge = null;
            }
        }

        /// <summary>
        /// Fügt die Where-Sektion des Select-Statements zusammen.
        /// </summary>
        private string WhereErstellen()
        {
            // Builds the month-range filter; only year and month are compared, so the day in each
            // bound has no effect. A from-bound in month 3 of year Y and a to-bound in month 6 of
            // Y give WHERE (Jahr > 'Y' OR (Jahr = 'Y' AND Monat >= '3')) AND (Jahr < 'Y' OR (Jahr
            // = 'Y' AND Monat <= '6')), i.e. months 3 to 6 of Y; a null bound adds no condition
            // and two null bounds give an empty string.
            string where = string.Empty;
            if (zeitraumVon != null)
            {
                if (string.IsNullOrEmpty(where))
                {
                    where = " WHERE (Jahr > '" + zeitraumVon.Datum.Year + "' OR (Jahr = '" + zeitraumVon.Datum.Year + "' AND Monat >= '" + zeitraumVon.Datum.Month + "'))";
                }
                else
                {
                    where += " AND (Jahr > '" + zeitraumVon.Datum.Year + "' OR (Jahr = '" + zeitraumVon.Datum.Year + "' AND Monat >= '" + zeitraumVon.Datum.Month + "'))";
                }
            }
            if (zeitraumBis != null)
            {
                if (string.IsNullOrEmpty(where))
                {
                    where = " WHERE (Jahr < '" + zeitraumBis.Datum.Year + "' OR (Jahr = '" + zeitraumBis.Datum.Year + "' AND Monat <= '" + zeitraumBis.Datum.Month + "'))";
                }
                else
                {
                    where += " AND (Jahr < '" + zeitraumBis.Datum.Year + "' OR (Jahr = '" + zeitraumBis.Datum.Year + "' AND Monat <= '" + zeitraumBis.Datum.Month + "'))";
                }
            }
            return where;
        }

        /// <summary>
        /// Turns the payment columns of one joined row into a Zahlung tied to that row's booking.
        /// </summary>
        private void ZahlungAuslesen(IDataReaderEx RD)
        {
            Zahlung swap = new Zahlung();
            try
            {
                // Rows without a payment add nothing.
                if (RD.IsDBNull("ZahlungID"))
                    return;

                swap.id = RD.GetInt32("ZahlungID");
                swap.buchungid = RD.GetInt32("BuchungID");
                swap.nummer = RD.GetString("lfdNummer");
                // Payment kind and type are stored as text: the kind from ZahlungsArt.GetByID, the
                // type as the name of the Herkunft value for the byte read.
                swap.zahlungsart = ZahlungsArt.GetByID(RD.GetNullsafeInt("eZahlungsart")).ToString();
                swap.buchungsnr = RD.GetInt32("Buchungsnummer");
                swap.betrag = RD.GetDecimal("fpGesamtBetrag");
                swap.erstelltam = RD.GetDateTime("dateErstellt");
                swap.typ = ((Herkunft)RD.GetByte("eHerkunft")).ToString();
                swap.kontonr = RD.GetInt64("Kontonummer");
                swap.blz = RD.GetInt64("BLZ");
                swap.fälligam = RD.GetDateTime("dateFaellig");
                listeZahlungen.Add(swap);
            }
            catch (Exception ex)
            {
                // A read error drops this payment and shows a message; the booking from the same
                // row was already handled by BuchungAuslesen and stays.
                VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Zahlungen"));
            }
        }

        /// <summary>
        /// Loads positions with one query per payment, numbering them from 1 within each payment in
        /// the order the reader returns them.
        /// </summary>
        private void ZahlungspositionAuslesen(IProgressDialog ProgressManager)
        {
            using (IProgressIncrement increment = ProgressManager.UseIncrement(
                            ListeZahlungen.Count,
                            Sprachtools.Translate("Zahlungspositionen"),
                            Sprachtools.Translate("werden ausgelesen")))
            {
                foreach (Zahlung aFibuZa in ListeZahlungen)
                {
                    try
                    {
                        increment.BeginIncrement();

                        // An abort ends the whole method; payments not reached get no positions.
                        if (ProgressManager.HasAborted) { return; }

                        string abfrage = "SELECT * FROM Zahlungsposition WHERE ZahlungID = " + aFibuZa.id;

                        int positionsnummer = 1;
                        using (IDataReaderEx RD = dbconn.getResultReaderEx(abfrage))
                        {

                            while (RD.Read())
                            {
                                if (ProgressManager.HasAborted) { break; }

                                Zahlungsposition swap = new Zahlungsposition();
                                swap.id = RD.GetInt32("ZahlungspositionID");
                                swap.zahlungid = aFibuZa.id;
                                swap.positionsnummer = positionsnummer;
                                swap.betrag = RD.GetDecimal("fpBetrag");
                                // The two name fields are joined with no separator, and the four
                                // purpose lines likewise: parts AB, CD, empty, empty give ABCD.
                                swap.geschäftspartner = string.Format("{0}{1}", RD.GetString("aFirmenname"), RD.GetString("aFirmenname2"));
                                swap.kontonr = RD.GetInt64("Kontonummer");
                                swap.blz = RD.GetInt64("BLZ");
                                swap.verwendungszweck = string.Format("{0}{1}{2}{3}", RD.GetString("aVerwZweck1"), RD.GetString("aVerwZweck2"),
                                                                                        RD.GetString("aVerwZweck3"), RD.GetString("aVerwZweck4"));
                                listeZahlungspositionen.Add(swap);

                                positionsnummer++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one payment is reported and the loop goes on; its positions
                        // read before the error stay.
                        VerweisManager.SendMessage(ex.Message, Sprachtools.Translate("Fehler beim Auslesen der Zahlungspositionen"));
                    }
                }
            }
        }

        #endregion

        #region Datenstrukturen

        /// <summary>
        /// Booking row for export; an expanded row reuses the original id with a nummer of the form
        /// N-k.
        /// </summary>
        public class Buchung : Datenstruktur
        {
            public Buchung() { }
            public DateTime datum;
            /// <summary>
            /// Set in BuchungAuslesen when a BelegID exists; selects the booking for the document
            /// expansion.
            /// </summary>
            public bool istBelegbuchung;
            /// <summary>
            /// Set when any joined payment row of the booking had eHerkunft 5.
            /// </summary>
            public bool istSammelzahlung;
            /// <summary>
            /// Set and cleared by BuchungsvorgangAuslesen from the sub-lines' counter accounts.
            /// </summary>
            public bool istSplitbuchung;
            public decimal betrag;
            public decimal steuerbetrag1;
            public decimal steuerbetrag2;
            public decimal steuerbetrag3;
            /// <summary>
            /// -1 when the booking has no document.
            /// </summary>
            public int belegid;
            /// <summary>
            /// -1 when there is no partner; written only when above 0.
            /// </summary>
            public int geschäftspartnernr;
            public int habenkontonr;
            public int sollkontonr;
            /// <summary>
            /// -1 for an empty slot; slots 2 and 3 stay 0 on expanded rows.
            /// </summary>
            public int steuerschl1;
            public int steuerschl2;
            public int steuerschl3;
            public string belegnr;
            public string belegnr2;
            public string buchungstext;
            public string habenkontokennzeichen;
            /// <summary>
            /// Text, so that expanded rows can carry N-k.
            /// </summary>
            public string nummer;
            /// <summary>
            /// Period text built from month and year.
            /// </summary>
            public string periode;
            public string sollkontokennzeichen;

            /// <summary>
            /// Equal only to another Buchung with the same id and equal data fields; nummer and the
            /// three flags are not compared, and strings compare by value.
            /// </summary>
            public override bool Equals(object OBJ)
            {
                Buchung DS = OBJ as Buchung;
                if (DS == null)
                {
                    return false;
                }
                return base.Equals(OBJ) &&
                        this.periode == DS.periode &&
                        this.datum == DS.datum &&
                        this.belegid == DS.belegid &&
                        this.belegnr == DS.belegnr &&
                        this.belegnr2 == DS.belegnr2 &&
                        this.geschäftspartnernr == DS.geschäftspartnernr &&
                        this.sollkontokennzeichen == DS.sollkontokennzeichen &&
                        this.sollkontonr == DS.sollkontonr &&
                        this.habenkontokennzeichen == DS.habenkontokennzeichen &&
                        this.habenkontonr == DS.habenkontonr &&
                        this.betrag == DS.betrag &&
                        this.steuerbetrag1 == DS.steuerbetrag1 &&
                        this.steuerbetrag2 == DS.steuerbetrag2 &&
                        this.steuerbetrag3 == DS.steuerbetrag3 &&
                        this.buchungstext == DS.buchungstext &&
                        this.steuerschl1 == DS.steuerschl1 &&
                        this.steuerschl2 == DS.steuerschl2 &&
                        this.steuerschl3 == DS.steuerschl3;
            }
            /// <summary>
            /// Same comparison for a typed argument; a null argument gives false through the base
            /// check before any field is read.
            /// </summary>
            public bool Equals(Buchung DS)
            {
                return base.Equals(DS) &&
                        this.periode == DS.periode &&
                        this.datum == DS.datum &&
                        this.belegid == DS.belegid &&
                        this.belegnr == DS.belegnr &&
                        this.belegnr2 == DS.belegnr2 &&
                        this.geschäftspartnernr == DS.geschäftspartnernr &&
                        this.sollkontokennzeichen == DS.sollkontokennzeichen &&
                        this.sollkontonr == DS.sollkontonr &&
                        this.habenkontokennzeichen == DS.habenkontokennzeichen &&
                        this.habenkontonr == DS.habenkontonr &&
                        this.betrag == DS.betrag &&
                        this.steuerbetrag1 == DS.steuerbetrag1 &&
                        this.steuerbetrag2 == DS.steuerbetrag2 &&
                        this.steuerbetrag3 == DS.steuerbetrag3 &&
                        this.buchungstext == DS.buchungstext &&
                        this.steuerschl1 == DS.steuerschl1 &&
                        this.steuerschl2 == DS.steuerschl2 &&
                        this.steuerschl3 == DS.steuerschl3;
            }
            /// <summary>
            /// The hash is the id alone, which stays consistent because equal bookings share the
            /// id.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Sub-line of a booking; equality is by id only.
        /// </summary>
        public class Buchungsvorgang : Datenstruktur
        {
            public Buchungsvorgang() { }
            public decimal steuersatz;
            public decimal umsatzhaben;
            public decimal umsatzsoll;
            public int buchungid;
            public int gegenkontonr;
            public int geschäftspartnernr;
            public int kontonummer;
            public int steuerschl;
            /// <summary>
            /// 1-based position within its booking.
            /// </summary>
            public int vorgangsnr;
            public string belegnr1;
            public string belegnr2;
            public string buchungstext;
            public string gegenkontokennzeichen;
            public string kontokennzeichen;
            /// <summary>
            /// Names of cost centre and cost unit, null when the joins find none.
            /// </summary>
            public string kst;
            public string ktr;

            public override bool Equals(object OBJ)
            {
                if (!(OBJ is Buchungsvorgang)) { return false; }
                return base.Equals(OBJ);
            }
            public bool Equals(Buchungsvorgang DS)
            {
                return base.Equals(DS);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Base of all export records: equality and hash come from id alone, and every derived
        /// Equals builds on this check, which List.Contains and IndexOf then use.
        /// </summary>
        public class Datenstruktur
        {
            public int id;
            public Datenstruktur() { }

            public override bool Equals(object OBJ)
            {
                if (OBJ == null) { return false; }

                Datenstruktur DS = OBJ as Datenstruktur;
                if (DS == null)
                {
                    return false;
                }
                else
                {
                    // Compares ids only; the concrete type is checked by the overrides in the
                    // derived classes.
                    return id == DS.id;
                }
            }
            public bool Equals(Datenstruktur DS)
            {
                if (DS == null) { return false; }
                return id == DS.id;
            }
            public override int GetHashCode()
            {
                // The id itself serves as hash, so equal ids hash alike.
                return id;
            }
        }

        /// <summary>
        /// Business partner; equal to another Geschäftspartner with the same id.
        /// </summary>
        public class Geschäftspartner : Datenstruktur
        {
            public Geschäftspartner() { }
            public int nr;
            public string bezeichnung;
            public string bundesland;
            public string land;
            public string ort;
            public string plz;
            public string strasse;

            public override bool Equals(object OBJ)
            {
                // Requires the same record type, so a partner never equals a tax key with the same
                // id.
                if (!(OBJ is Geschäftspartner)) { return false; }
                return base.Equals(OBJ);
            }
            public bool Equals(Geschäftspartner DS)
            {
                return base.Equals(DS);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Datenstruktur der FiBuDaten für Steuerschlüssel
        /// </summary>
        public class Steuerschlüssel : Datenstruktur
        {
            public Steuerschlüssel() { }
            public decimal steuersatz;
            /// <summary>
            /// Account numbers of the key; -1 stands for an account read as 0.
            /// </summary>
            public int erlöskonto;
            public int kostenkonto;
            public int mwstkonto;
            public int mwstnfkonto;
            public int nr;
            public int skontokonto;
            public int vstkonto;
            public string bezeichnung;

            public override bool Equals(object OBJ)
            {
                if (!(OBJ is Steuerschlüssel)) { return false; }
                return base.Equals(OBJ);
            }
            public bool Equals(Steuerschlüssel DS)
            {
                return base.Equals(DS);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Payment; kind and type are kept as display text.
        /// </summary>
        public class Zahlung : Datenstruktur
        {
            public Zahlung() { }
            public DateTime erstelltam;
            public DateTime fälligam;
            public decimal betrag;
            public int buchungid;
            public int buchungsnr;
            /// <summary>
            /// 64-bit, as read with GetInt64.
            /// </summary>
            public Int64 blz;
            public Int64 kontonr;
            public string nummer;
            public string typ;
            public string zahlungsart;

            public override bool Equals(object OBJ)
            {
                if (!(OBJ is Zahlung)) { return false; }
                return base.Equals(OBJ);
            }
            public bool Equals(Zahlung DS)
            {
                return base.Equals(DS);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Payment position; positionsnummer counts from 1 within its payment.
        /// </summary>
        public class Zahlungsposition : Datenstruktur
        {
            public Zahlungsposition() { }
            public decimal betrag;
            public int positionsnummer;
            public int zahlungid;
            public Int64 blz;
            public Int64 kontonr;
            public string geschäftspartner;
            public string verwendungszweck;

            public override bool Equals(object OBJ)
            {
                if (!(OBJ is Zahlungsposition)) { return false; }
                return base.Equals(OBJ);
            }
            public bool Equals(Zahlungsposition DS)
            {
                return base.Equals(DS);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        #endregion
    }
}
