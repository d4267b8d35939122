/*
 * Represents one Quellensteuermeldung row in table qstmeldung, either loaded by its ID or created
 * for a month, a quarter, a year or a multi-month interval. The creating constructors find the
 * newest position layout year in qstpositionen, insert the header row to get an ID, and then run a
 * query that sums account turnover per position. initialisierenQSt turns that query result into
 * QStMeldungpositionen entries, a one-row DataSet named "ica" and the payable total. Save writes
 * the header fields and inserts the positions, and Discard deletes a header that was inserted but
 * never saved.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Daten;
using Stammdaten.Orte;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using FiBuModul.AuswertungsAufbau.Quellensteuer;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;


namespace PeriodenAbschluss.Quellensteuer
{
    /// <summary>
    /// Tracks its own record state through isNew, modified and deleted, which Save, Discard and
    /// Delete read and reset.
    /// </summary>
    public class QStMeldung : IDatensatz, IDatabaseRow
    {
        #region Privates Feld
        private bool berichtigteGemeldet;
        private bool deleted = false;
        private bool isNew;
        private bool gemeldet;
        /// <summary>
        /// Set only at the end of initialisierenQSt. Until then the QStZahllast getter throws, and
        /// so does Save, which reads it.
        /// </summary>
        private bool gesamtbetragKalkuliert;
        private bool modified = false;
        private bool spende;
        /// <summary>
        /// Built by initialisierenQSt and stays null when that method does not run, which is the
        /// case for any chart of accounts other than the Colombian one.
        /// </summary>
        private DataSet dataSet;
        /// <summary>
        /// These columns are created inside initialisierenQSt and are used only there to fill the
        /// single parameter row.
        /// </summary>
        private DataColumn dcParamsAdrUnternehmenName1;
        private DataColumn dcParamsAdrUnternehmenName2;
        private DataColumn dcParamsBerichtigung;
        private DataColumn dcParamsBuFaNr;
        private DataColumn dcParamsJahr;
        private DataColumn dcParamsTyp;
        private DataColumn dcParamsPeriode;
        private DataColumn dcParamsPLZ;
        private DataColumn dcParamsSanktion;
        private DataColumn dcParamsSpende;
        private DataColumn dcParamsSteuernummer;
        private DatabaseLibrary.DbConnection dbConn;
        private DatabaseLibrary.ZephirDate datumQStAbschluss;
        private DatabaseLibrary.ZephirDate datumQStGesendet;
        private decimal qStZahllast;
        private int jahr;
        private int ortID;
        /// <summary>
        /// -1 means the position layout year has not been looked up yet, and QStVariante throws
        /// while it holds that value.
        /// </summary>
        private int qstposJahr = -1;
        private int periode;
        private int qStID;
        /// <summary>
        /// Stored in the eTyp column and copied into the "Type" parameter column of the DataSet.
        /// </summary>
        private Abrechnungsintervall intervall;
        private BerichtigungsArtQStGwSt berichtigungsart;
        private SanktionQStGwSt sanktion;
        private SachKontoRahmen skr;
        private string ortsbezeichnung;
        private User user;
        /// <summary>
        /// Filled by initialisierenQSt with one entry per column-1 or column-2 position. Save
        /// inserts these entries and Delete removes them.
        /// </summary>
        private List<QStMeldungpositionen> qStListPos = new List<QStMeldungpositionen>();
        /// <summary>
        /// Cache for the PLZ property; it stays null until PLZ is first read.
        /// </summary>
        private Ort ort;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Loads an existing record. If the record is missing it throws; if no position layout year
        /// exists it reports the problem through VerweisManager instead of throwing.
        /// </summary>
        public QStMeldung(User User, int QStID)
        {
            try
            {
                user = User;
                dbConn = user.Datenbankverbindung;
                qStID = QStID;

                // Inner join with ort, so a record whose OrtID has no matching ort row reads as
                // not found.
                using (IDataReaderEx tmpCursor = dbConn.getResultReaderEx("SELECT q.*, o.aOrt FROM qstmeldung q JOIN ort o ON q.OrtID = o.OrtID WHERE q.QStMeldungID=" + qStID))
                {
                    // An empty result ends construction here, before any field beyond user, dbConn
                    // and qStID is set.
                    if (!tmpCursor.Read()) throw new ApplicationException(Sprachtools.Translate("Die Quellensteuermeldung wurde nicht gefunden."));
                    Jahr = tmpCursor.GetInt32("Jahr");
                    OrtID = tmpCursor.GetInt32("OrtID");
                    Ortsbezeichnung = tmpCursor.GetString("aOrt");
                    Periode = tmpCursor.GetInt32("Periode");
                    DatumQStAbschluss = tmpCursor.GetZephirDate("dateDatum");
                    // For the Colombian chart this stored total is replaced, because
                    // initialisierenQSt resets it to zero and rebuilds it from the positions.
                    QStZahllast = tmpCursor.GetDecimal("fpQStZahllast");
                    Intervall = Abrechnungsintervall.GetByID(tmpCursor.GetInt32("eTyp"));
                    Berichtigungsart = BerichtigungsArtQStGwSt.GetByID(tmpCursor.GetInt32("bBerichtigt"));
                    BerichtigteGemeldet = tmpCursor.GetBoolean("bBerichtigteGemeldet");
                    datumQStGesendet = tmpCursor.GetZephirDate("dateGesendet");
                    Spende = tmpCursor.GetBoolean("bZusatzbeitrag");
                    Sanktion = SanktionQStGwSt.GetByID(tmpCursor.GetInt32("eSanktion"));
                    Gemeldet = tmpCursor.GetBoolean("bGemeldet");

                    // Must be read before the position year lookup below, which filters on skr.ID.
                    skr = SachKontoRahmen.GetByID(tmpCursor.GetInt32("eSKR"));

                    //können nur solche kommen die wirklich in tabelle reinpassen
                    using (DataReaderEx tmpVar = dbConn.getResultReaderEx("SELECT DISTINCT q.Jahr FROM qstpositionen q WHERE q.Jahr<=" + jahr + " AND q.eSKR = " + skr.ID + " AND q.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " ORDER BY q.Jahr DESC LIMIT 1"))
                    {
                        // Picks the newest layout year that is not later than the record's year.
                        // For example, with jahr 2024 and layouts stored for 2019 and 2022, the
                        // query returns 2022.
                        if (tmpVar.Rows == 0) throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Quellensteuerpositionen vorhanden.", jahr));
                        tmpVar.Read();
                        qstposJahr = tmpVar.GetInt32(0);
                        // A stored layout year of 0 is treated the same as having no layout at
                        // all.
                        if (qstposJahr == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                    }

                    // The WHERE on qstmeldungpos.QStMeldungID drops positions that have no stored
                    // amount, so this returns only amounts saved earlier for this ID. Text and
                    // Caption are selected but are not read by initialisierenQSt.
                    string query = " SELECT qstpos.Kennzahl," +
                        "qstmeldungpos.fpBetrag AS Summe," +
                        "qstpos.QStZeile," +
                        "qstpos.QStSpalte," +
                        "qstpos.aDetailliert AS Text, " +
                        " qstpos.aBezeichnung AS Caption," +
                        "qstpos.Options " +
                        "FROM qstpositionen qstpos " +
                        "LEFT JOIN qstmeldungpositionen qstmeldungpos ON qstpos.QStZeile=qstmeldungpos.QStZeile AND qstpos.QStSpalte=qstmeldungpos.QStSpalte " +
                        " AND qstpos.Kennzahl=qstmeldungpos.Kennzahl " +
                        "LEFT JOIN qstmeldung ON qstmeldungpos.QStMeldungID=qstmeldung.QStMeldungID " +
                        "WHERE qstmeldungpos.QStMeldungID=" + ID + " " +
                        "AND qstpos.Jahr=" + qstposJahr + " " +
                        "AND qstpos.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                        "AND qstpos.eSKR = " + skr.ID + " " +
                        "GROUP BY qstpos.QStZeile,qstpos.QStSpalte " +
                        "ORDER BY qstpos.QStZeile,qstpos.QStSpalte";

                    //Meldung ausschließlich für Kolumbien
                    if (SachKontoRahmen.IstKolumbien(skr.ID))
                        initialisierenQSt(query);

                    // Marks the record as already stored, so that Discard only clears the modified
                    // flag and never deletes it.
                    isNew = false;
                    modified = false;
                }
            }
            catch (ZephirException exc)
            {
                // The exception is passed to VerweisManager and not rethrown, so the caller gets
                // an instance holding whatever fields were set before the failure.
                VerweisManager.SendException(exc);
            }
        }

        /// <summary>
        /// Creates a monthly record for one booking period. Periode takes the month number and Jahr
        /// takes the period's year.
        /// </summary>
        public QStMeldung(User User, BuchungPeriode Periode, BerichtigungsArtQStGwSt Berichtigungsart, SachKontoRahmen SKR, Ort Ort)
        {
            user = User;
            skr = SKR;
            dbConn = user.Datenbankverbindung;
            // Marked as modified from the start because the header row is created without amounts,
            // flags or a total.
            modified = true;
            this.Periode = Periode.Monat;
            Jahr = Periode.Jahr;
            OrtID = Ort.ID;
            Ortsbezeichnung = Ort.Ortsname;
            // Uses the database server's current date as the closing date, not the client clock.
            DatumQStAbschluss = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDate());
            Intervall = Abrechnungsintervall.Monatliche;
            this.Berichtigungsart = Berichtigungsart;
            Sanktion = SanktionQStGwSt.Ohne;

            try
            {
                //können nur solche kommen die wirklich in tabelle reinpassen
                using (DataReaderEx tmpVar = dbConn.getResultReaderEx("SELECT DISTINCT q.Jahr FROM qstpositionen q WHERE q.Jahr<=" + jahr + " AND q.eSKR = " + skr.ID + " AND q.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " ORDER BY q.Jahr DESC LIMIT 1"))
                {
                    // This check runs before the insert, so a failure here leaves isNew false and
                    // Discard deletes nothing.
                    if (tmpVar.Rows == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                    tmpVar.Read();
                    qstposJahr = tmpVar.GetInt32(0);
                    if (qstposJahr == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                }

                // Inserts only the identifying columns and takes the new key as qStID. The
                // remaining columns are written by Save.
                qStID = dbConn.InsertValues_ID("qstmeldung",
                                                new DatabaseLibrary.Parameter("dateDatum", DatumQStAbschluss),
                                                new DatabaseLibrary.Parameter("Periode", this.Periode),
                                                new DatabaseLibrary.Parameter("Jahr", Jahr),
                                                new DatabaseLibrary.Parameter("OrtID", OrtID),
                                                new DatabaseLibrary.Parameter("eTyp", Intervall),
                                                new DatabaseLibrary.Parameter("eSKR", skr.ID));

                // From this point on, a ZephirException makes Discard delete the header row just
                // inserted.
                isNew = true;

                // Per position, sums fpUmsatzHaben minus fpUmsatzSoll of all accounts assigned to
                // it through qstgwstkontozuordnung, limited to this booking period and location
                // and excluding bookings whose origin is Herkunft.Abschluss. IFNULL turns a
                // position with no bookings into 0.
                string query = "SELECT " +
                    "qstpos.Kennzahl," +
                    "IFNULL(SUM(a.Summ),0) AS Summe," +
                    "qstpos.QStZeile," +
                    "qstpos.QStSpalte," +
                    "qstpos.Options " +
                    "FROM qstpositionen qstpos " +
                    "LEFT JOIN qstgwstkontozuordnung qk ON qk.QStID=qstpos.QStID " +
                    "LEFT JOIN (" +
                    "  SELECT sk.SachkontoID AS SachkontoID,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Summ " +
                    "  FROM buchungsvorgang bv " +
                    "  JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID " +
                    "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID + " " +
                    " JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "  WHERE b.eHerkunft<>" + (int)Herkunft.Abschluss + " " +
                    "AND b.PeriodeID=" + Periode.ID + " " +
                    "AND sk.SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID + " " +
                    "AND bv.OrtID" + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                    " GROUP BY bv.Konto) a ON qk.SkID=a.SachkontoID " +
                    " WHERE qstpos.Jahr=" + qstposJahr + " " +
                    "AND qstpos.eSKR =" + skr.ID + " " +
                    "AND qstpos.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                    "GROUP BY qstpos.QStZeile,qstpos.QStSpalte " +
                    "ORDER BY qstpos.QStZeile,qstpos.QStSpalte";

                //Meldung ausschließlich für Kolumbien
                if (SachKontoRahmen.IstKolumbien(skr.ID)) initialisierenQSt(query);
            }
            catch (ZephirException)
            {
                // Removes the inserted header if there is one; the original exception then
                // propagates to the caller.
                Discard();
                throw;
            }
        }

        /// <summary>
        /// Creates a yearly record and sums every booking period of the given year.
        /// </summary>
        public QStMeldung(User User, int Jahr, BerichtigungsArtQStGwSt Berichtigungsart, SachKontoRahmen SKR, Ort Ort)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            skr = SKR;
            modified = true;
            // For yearly records the period value is the year itself, for example 2023 for both
            // Periode and Jahr.
            Periode = Jahr;
            this.Jahr = Jahr;
            OrtID = Ort.ID;
            Ortsbezeichnung = Ort.Ortsname;
            DatumQStAbschluss = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDate());
            Intervall = Abrechnungsintervall.Jährliche;
            this.Berichtigungsart = Berichtigungsart;
            Sanktion = SanktionQStGwSt.Ohne;

            try
            {
                //können nur solche kommen die wirklich in tabelle reinpassen
                using (DataReaderEx tmpVar = dbConn.getResultReaderEx("SELECT DISTINCT q.Jahr FROM qstpositionen q WHERE q.Jahr<=" + jahr + " AND q.eSKR = " + skr.ID + " AND q.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " ORDER BY q.Jahr DESC LIMIT 1"))
                {
                    if (tmpVar.Rows == 0) throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Quellensteuerpositionen vorhanden.", jahr));
                    tmpVar.Read();
                    qstposJahr = tmpVar.GetInt32(0);
                    if (qstposJahr == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                }

                qStID = dbConn.InsertValues_ID("qstmeldung",
                                                new DatabaseLibrary.Parameter("dateDatum", DatumQStAbschluss),
                                                new DatabaseLibrary.Parameter("Periode", Periode),
                                                new DatabaseLibrary.Parameter("Jahr", Jahr),
                                                new DatabaseLibrary.Parameter("OrtID", OrtID),
                                                new DatabaseLibrary.Parameter("eTyp", Intervall),
                                                new DatabaseLibrary.Parameter("eSKR", skr.ID));

                isNew = true;

                // Same summing as the monthly query, but it filters on bp.jahr instead of a single
                // period. Without IFNULL, positions without bookings yield NULL, which
                // initialisierenQSt converts to zero.
                string query = "SELECT qstpos.Kennzahl," +
                    "SUM(a.Summ) AS Summe," +
                    "qstpos.QStZeile," +
                    "qstpos.QstSpalte,qstpos.Options " +
                    "FROM qstpositionen qstpos " +
                    "LEFT JOIN qstgwstkontozuordnung qk ON qk.QStID=qstpos.QStID " +
                    "LEFT JOIN (" +
                    "  SELECT sk.sachkontoid AS sachkontoid,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Summ " +
                    "  FROM buchungsvorgang bv " +
                    "  LEFT JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID + " " +
                    "  LEFT JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "  LEFT JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID " +
                    "  WHERE b.eHerkunft<>" + (int)Herkunft.Abschluss + " " +
                    "AND sk.SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID + " " +
                    "AND bp.jahr=" + jahr + " " +
                    "AND bv.OrtID" + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                    " GROUP BY bv.konto ) a ON qk.SkID=a.SachkontoID WHERE qstpos.Jahr=" + qstposJahr + " AND qstpos.eSKR =" + skr.ID + " AND qstpos.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " GROUP BY qstpos.QStZeile,qstpos.QStSpalte ORDER BY qstpos.QStZeile,qstpos.QStSpalte";

                //Meldung ausschließlich für Kolumbien
                if (SachKontoRahmen.IstKolumbien(skr.ID))
                    initialisierenQSt(query);
            }
            catch (ZephirException)
            {
                Discard();
                throw;
            }
        }

        /// <summary>
        /// Creates a quarterly record. It first checks how many months of the quarter are locked
        /// (bGesperrt=1) and asks the user before continuing if fewer than three are.
        /// </summary>
        public QStMeldung(User User, int Quartal, int Jahr, BerichtigungsArtQStGwSt Berichtigungsart, SachKontoRahmen SKR, Ort Ort)
        {
            user = User;
            dbConn = this.user.Datenbankverbindung;
            skr = SKR;
            // gettext returns null when no month of the quarter is locked, because GROUP BY then
            // yields no row. Otherwise it returns the count as text.
            string gesperrt = dbConn.gettext(string.Format("SELECT COUNT(Monat) FROM buchungsperiode WHERE Jahr={0} AND Quartal={1} AND bGesperrt=1 GROUP BY Quartal", Jahr, Quartal));

            if (gesperrt != "3")
            {
                string frage = Sprachtools.Translate("Im gewählten Quartal {0} abgeschlossen worden.\rFür eine vierteljährliche Quellensteuermeldung werden jeweils 3 abgeschlossene Monate (Quartal) benötigt.");
                // null gives the "no month" wording and "1" gives the "1 month" wording. Any other
                // value that is not "3", such as "2", gives the "2 months" wording.
                if (gesperrt == null)
                    frage = string.Format(frage, Sprachtools.Translate("ist noch kein Monat"));
                else if (gesperrt == "1")
                    frage = string.Format(frage, Sprachtools.Translate("ist erst 1 Monat"));
                else frage = string.Format(frage, Sprachtools.Translate("sind erst 2 Monate"));
                frage += Sprachtools.Translate("\r\rMöchten sie trotzdem mit der Erstellung fortfahren?");
                // The dialog defaults to No. Answering No throws ZephirRecordNotFoundException
                // before any field is set or any row is inserted.
                if (VerweisManager.SendMessage_OBSOLETE(frage, "Achtung", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
                    throw new ZephirRecordNotFoundException();
            }
            modified = true;
            // Periode holds the quarter number, for example 2 for April to June.
            Periode = Quartal;
            this.Jahr = Jahr;
            OrtID = Ort.ID;
            Ortsbezeichnung = Ort.Ortsname;
            DatumQStAbschluss = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDate());
            Intervall = Abrechnungsintervall.Vierteljährliche;
            this.Berichtigungsart = Berichtigungsart;
            Sanktion = SanktionQStGwSt.Ohne;

            try
            {
                //können nur solche kommen die wirklich in tabelle reinpassen
                using (DataReaderEx tmpVar = dbConn.getResultReaderEx("SELECT DISTINCT q.Jahr FROM qstpositionen q WHERE q.Jahr<=" + jahr + " AND q.eSKR = " + skr.ID + " AND q.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " ORDER BY q.Jahr DESC LIMIT 1"))
                {
                    if (tmpVar.Rows == 0) throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Quellensteuerpositionen vorhanden.", jahr));
                    tmpVar.Read();
                    qstposJahr = tmpVar.GetInt32(0);
                    if (qstposJahr == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                }

                qStID = dbConn.InsertValues_ID("qstmeldung",
                                                new DatabaseLibrary.Parameter("dateDatum", DatumQStAbschluss),
                                                new DatabaseLibrary.Parameter("Periode", Periode),
                                                new DatabaseLibrary.Parameter("Jahr", Jahr),
                                                new DatabaseLibrary.Parameter("OrtID", OrtID),
                                                new DatabaseLibrary.Parameter("eTyp", Intervall),
                                                new DatabaseLibrary.Parameter("eSKR", skr.ID));

                isNew = true;

                // Adds bp.Quartal to the yearly filter, so only booking periods of the chosen
                // quarter and year are summed.
                string query = "SELECT qstpos.Kennzahl," +
                    "SUM(a.Summ) AS Summe," +
                    "qstpos.QStZeile," +
                    "qstpos.QstSpalte," +
                    "qstpos.Options " +
                    "FROM qstpositionen qstpos " +
                    "LEFT JOIN qstgwstkontozuordnung qk ON qk.QStID=qstpos.QStID " +
                    "LEFT JOIN (" +
                    "  SELECT sk.sachkontoid AS sachkontoid,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Summ " +
                    "  FROM buchungsvorgang bv " +
                    "  LEFT JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID + " " +
                    "  LEFT JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "  LEFT JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID " +
                    "  WHERE b.eHerkunft<>" + (int)Herkunft.Abschluss + " " +
                    "AND sk.SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID + " " +
                    "AND bp.jahr=" + jahr + " " +
                    "AND bp.Quartal=" + Quartal + " " +
                    "AND bv.OrtID" + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                    " GROUP BY bv.konto ) a ON qk.SkID=a.SachkontoID WHERE qstpos.Jahr=" + qstposJahr + " AND qstpos.eSKR =" + skr.ID + " AND qstpos.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " GROUP BY qstpos.QStZeile,qstpos.QStSpalte ORDER BY qstpos.QStZeile,qstpos.QStSpalte";

                //Meldung ausschließlich für Kolumbien
                if (SachKontoRahmen.IstKolumbien(skr.ID))
                    initialisierenQSt(query);
            }
            catch (ZephirException)
            {
                Discard();
                throw;
            }
        }

        /// <summary>
        /// Creates a record for a multi-month interval. Monatsintervall is the block number within
        /// the year that Monatsliste translates into months.
        /// </summary>
        public QStMeldung(User User, int Monatsintervall, int Jahr, BerichtigungsArtQStGwSt Berichtigungsart, Abrechnungsintervall Intervall, SachKontoRahmen SKR, Ort Ort)
        {
            user = User;
            dbConn = this.user.Datenbankverbindung;
            skr = SKR;
            modified = true;
            Periode = Monatsintervall;
            this.Jahr = Jahr;
            OrtID = Ort.ID;
            Ortsbezeichnung = Ort.Ortsname;
            DatumQStAbschluss = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDate());
            this.Intervall = Intervall;
            this.Berichtigungsart = Berichtigungsart;
            Sanktion = SanktionQStGwSt.Ohne;

            try
            {
                //können nur solche kommen die wirklich in tabelle reinpassen
                using (DataReaderEx tmpVar = dbConn.getResultReaderEx("SELECT DISTINCT q.Jahr FROM qstpositionen q WHERE q.Jahr<=" + jahr + " AND q.eSKR = " + skr.ID + " AND q.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " ORDER BY q.Jahr DESC LIMIT 1"))
                {
                    if (tmpVar.Rows == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                    tmpVar.Read();
                    qstposJahr = tmpVar.GetInt32(0);
                    if (qstposJahr == 0) throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Quellensteuermeldung <= {0} vorhanden.", jahr));
                }

                qStID = dbConn.InsertValues_ID("qstmeldung",
                                                new DatabaseLibrary.Parameter("dateDatum", DatumQStAbschluss),
                                                new DatabaseLibrary.Parameter("Periode", Periode),
                                                new DatabaseLibrary.Parameter("Jahr", Jahr),
                                                new DatabaseLibrary.Parameter("OrtID", OrtID),
                                                new DatabaseLibrary.Parameter("eTyp", Intervall),
                                                new DatabaseLibrary.Parameter("eSKR", skr.ID));

                isNew = true;

                // Reads the fields set above, so the month list follows the Intervall and Periode
                // passed to this constructor. For example, Viermonatlich with period 2 gives
                // "5,6,7,8".
                string monate = Monatsliste(intervall, periode);

                // The month list is placed inside an IN clause on bp.Monat, together with bp.Jahr,
                // in the join condition of buchungsperiode.
                string query = "SELECT " +
                    "qstpos.Kennzahl," +
                    "IFNULL(SUM(a.Summ),0) AS Summe," +
                    "qstpos.QStZeile," +
                    "qstpos.QStSpalte," +
                    "qstpos.Options " +
                    "FROM qstpositionen qstpos " +
                    "LEFT JOIN qstgwstkontozuordnung qk ON qk.QStID=qstpos.QStID " +
                    "LEFT JOIN (" +
                    "  SELECT sk.SachkontoID AS SachkontoID,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Summ " +
                    "  FROM buchungsvorgang bv " +
                    "  JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID + " " +
                    "  JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "  JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID AND bp.Monat IN (" + monate + ") AND bp.Jahr=" + jahr + " " +
                    "  WHERE b.eHerkunft<>" + (int)Herkunft.Abschluss + " " +
                    "AND sk.SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID + " " +
                    "AND bv.OrtID" + QStPosition.OrtIDListeAusgeben(ortID) + " " +
                    " GROUP BY bv.Konto) a ON qk.SkID=a.SachkontoID " +
                    " WHERE qstpos.Jahr=" + qstposJahr + " AND qstpos.eSKR =" + skr.ID + " AND qstpos.OrtID " + QStPosition.OrtIDListeAusgeben(ortID) + " GROUP BY qstpos.QStZeile,qstpos.QStSpalte ORDER BY qstpos.QStZeile,qstpos.QStSpalte";

                //Meldung ausschließlich für Kolumbien
                if (SachKontoRahmen.IstKolumbien(skr.ID))
                    initialisierenQSt(query);
            }
            catch (ZephirException)
            {
                Discard();
                throw;
            }
        }

        #endregion

        #region Public Methoden

        #region Properties
        public SachKontoRahmen SKR
        {
            get { return skr; }
            set { skr = value; }
        }

        public Abrechnungsintervall Intervall
        {
            get { return intervall; }
            set { intervall = value; }
        }

        public List<QStMeldungpositionen> QstListPos
        {
            get { return qStListPos; }
            set { qStListPos = value; }
        }

        public BerichtigungsArtQStGwSt Berichtigungsart
        {
            get { return berichtigungsart; }
            set { berichtigungsart = value; }
        }

        public SanktionQStGwSt Sanktion
        {
            get { return sanktion; }
            set { sanktion = value; }
        }

        public DatabaseLibrary.ZephirDate DatumQStAbschluss
        {
            get { return datumQStAbschluss; }
            set { datumQStAbschluss = value; }
        }

        public DatabaseLibrary.ZephirDate DatumQStGesendet
        {
            get { return datumQStGesendet; }
            set { datumQStGesendet = value; }
        }

        /// <summary>
        /// True for any Berichtigungsart whose ID is above zero, so ID 0 counts as not corrected.
        /// </summary>
        public bool Berichtigt
        {
            get { return Berichtigungsart.ID > 0; }
        }

        public bool BerichtigteGemeldet
        {
            get { return berichtigteGemeldet; }
            set { berichtigteGemeldet = value; }
        }

        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        public bool Gemeldet
        {
            get { return gemeldet; }
            set { gemeldet = value; }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Modified
        {
            get { return modified; }
        }

        public bool Spende
        {
            get { return spende; }
            set { spende = value; }
        }

        public decimal QStZahllast
        {
            get
            {
                // Guards against reading a total that initialisierenQSt has not computed.
                // Assigning through the setter does not clear this guard.
                if (!gesamtbetragKalkuliert) throw new ZephirException(Sprachtools.Translate("Der Gesamtbetrag wurde noch nicht errechnet."));
                return qStZahllast;
            }
            set { qStZahllast = value; }
        }

        public int ID
        {
            get { return qStID; }
        }

        public int Jahr
        {
            get { return jahr; }
            set { jahr = value; }
        }

        public int OrtID
        {
            get { return ortID; }
            set { ortID = value; }
        }

        public int Periode
        {
            get { return periode; }
            set { periode = value; }
        }

        public int QStVariante
        {
            get
            {
                // Throws until a constructor has looked up the position layout year.
                if (qstposJahr == -1) throw new ArgumentOutOfRangeException(Sprachtools.Translate("Die Variante ist nicht initialisiert."));

                int variante = qstposJahr - 2000;
                if (qstposJahr >= 2000)
                    variante = 1;
                return variante;
            }
        }

        public string Ortsbezeichnung
        {
            get { return ortsbezeichnung; }
            set { ortsbezeichnung = value; }
        }

        public string PLZ
        {
            get
            {
                // The Ort is loaded from ortID on first access and kept in the field afterwards.
                if (ort == null) ort = new Ort(ortID);
                return ort.PLZ5Stellig;
            }
        }
        #endregion

        /// <summary>
        /// Löschen einer Quellensteuermeldung
        /// </summary>
        public void Delete()
        {
            // Removes the positions held in QstListPos first, then the header row. deleted
            // reflects whether an ApplicationException occurred.
            try
            {
                foreach (QStMeldungpositionen qstmldpos in this.QstListPos)
                {
                    qstmldpos.Delete();
                }

                // Only the header row for this ID is deleted here. Stored position rows that are
                // not in QstListPos are removed by QstListPosLöschen.
                dbConn.nonquery("DELETE FROM qstmeldung WHERE QStMeldungID=" + ID);
                deleted = true;
            }
            catch (ApplicationException)
            {
                // Any ApplicationException from a position or the header delete leaves the record
                // flagged as not deleted and is not rethrown.
                deleted = false;
            }
        }

        /// <summary>
        /// Returns null unless initialisierenQSt has run.
        /// </summary>
        public DataSet GetDataSet()
        {
            return dataSet;
        }

        /// <summary>
        /// Es wird ein DataSet generiert, welches Anhand des ICA Codes entgegen genommen werden kann.
        /// </summary>
        private void initialisierenQSt(string Query)
        {
            //Datentabelle deklarieren
            ZephirDataTable dt = new ZephirDataTable(dbConn, Query);

            //Zieldatenstruktur 
            dataSet = new DataSet("ica");

            DataTable table = new DataTable("ica");
            DataRow row = table.NewRow();

            // The query groups by line and column, so each pair appears once and no column name is
            // added twice.
            dt.First();
            // the payable total is built from the positions alone (a loaded return read it from its row before)
            qStZahllast = 0;
            //einzelne positionen zusammenführen
            while (!dt.EOF)
            {
                // Column names are read in lowercase, while the queries select QStZeile and
                // QStSpalte (or QstSpalte), so the reader's lookup must match them without regard
                // to case.
                int zeile = dt.GetInt32("qstzeile");
                int spalte = dt.GetInt32("qstspalte");

                decimal Wert;
                // Rows with a column other than 1 or 2 are skipped entirely: they add no DataSet
                // column, no list entry and nothing to the total.
                if (spalte == 1)
                {
                    // The amount is stored as an absolute value, so a credit-minus-debit sum of
                    // -500 is written as 500.
                    DataColumn col = table.Columns.Add("v" + zeile + "x", typeof(decimal));
                    Wert = !dt.IsDBNull("summe") ? dt.GetDecimal("summe") : decimal.Zero;
                    Wert = Math.Abs(Wert);
                    row[col] = Wert;

                    //zahllast bilden
                    if (zeile >= 8)
                    {
                        qStZahllast += Wert;
                    }
                    if (zeile == 8)
                        qStZahllast += Wert * 0.15M;

                    // Each entry carries the record's ID, so the record must have its ID before
                    // this runs. In the creating constructors the insert supplies that ID.
                    qStListPos.Add(new QStMeldungpositionen(ID,
                                                            zeile,
                                                            spalte,
                                                            Wert,
                                                            dt.GetInt32("kennzahl"),
                                                            dt.GetInt32("options")));
                }
                else if (spalte == 2)
                {
                    DataColumn col = table.Columns.Add("v" + zeile + "y", typeof(decimal));
                    Wert = !dt.IsDBNull("summe") ? dt.GetDecimal("summe") : decimal.Zero;
                    Wert = Math.Abs(Wert);
                    row[col] = Wert;

                    qStListPos.Add(new QStMeldungpositionen(ID,
                                                            zeile,
                                                            spalte,
                                                            Wert,
                                                            dt.GetInt32("kennzahl"),
                                                            dt.GetInt32("options")));
                }

                dt.Next();
            }

            #region neue Parameter
            // The parameter columns are added after the position columns, so they follow every
            // "v..x"/"v..y" column in the table.
            dcParamsJahr = table.Columns.Add("Year", typeof(int));
            dcParamsPeriode = table.Columns.Add("Period", typeof(int));
            dcParamsSteuernummer = table.Columns.Add("TaxNumber", typeof(string));
            dcParamsAdrUnternehmenName1 = table.Columns.Add("AdrCompanyName1", typeof(string));
            dcParamsAdrUnternehmenName2 = table.Columns.Add("AdrCompanyName2", typeof(string));
            dcParamsTyp = table.Columns.Add("Type", typeof(int));
            dcParamsBerichtigung = table.Columns.Add("Correction", typeof(int));
            dcParamsBuFaNr = table.Columns.Add("BUFANr", typeof(int));
            dcParamsPLZ = table.Columns.Add("PLZ", typeof(string));
            dcParamsSanktion = table.Columns.Add("Sanktion", typeof(int));
            dcParamsSpende = table.Columns.Add("Spende", typeof(int));

            row[dcParamsJahr] = jahr;
            // The string is written into an int column, so for example period 3 goes in as "03"
            // and period 12 as "012".
            row[dcParamsPeriode] = "0" + periode.ToString();
            row[dcParamsSteuernummer] = Mandant.Current.UST_ID_OhneSonderzeichen;
            row[dcParamsAdrUnternehmenName1] = Mandant.Current.Firma1;
            row[dcParamsAdrUnternehmenName2] = Mandant.Current.Firma2;
            row[dcParamsTyp] = (int)intervall;
            row[dcParamsBerichtigung] = Berichtigungsart.ID;
            row[dcParamsBuFaNr] = Mandant.Current.BUFA_Nr;
            // Reading PLZ here loads the Ort on first use.
            row[dcParamsPLZ] = PLZ;
            row[dcParamsSanktion] = Sanktion.ID;
            row[dcParamsSpende] = Spende;
            #endregion

            //In die Tabelle schreiben
            table.Rows.Add(row);
            // The DataSet always holds exactly one table with exactly one row.
            dataSet.Tables.Add(table);

            // Set only after the loop has finished, so an exception while reading the rows leaves
            // QStZahllast unreadable.
            gesamtbetragKalkuliert = true;
        }

        /// <summary>
        /// Verwerfen der Änderungen
        /// </summary>
        public void Discard()
        {
            // isNew is cleared before Delete, so a second Discard call cannot delete the row
            // again.
            if (isNew)
            {
                isNew = false;
                Delete();
            }

            // For a loaded record (isNew false), nothing is removed from the database; only the
            // flag is reset.
            modified = false;
        }

        /// <summary>
        /// Writes every header field for this ID. Because it reads QStZahllast, it throws unless
        /// initialisierenQSt has run.
        /// </summary>
        public void Save()
        {
            dbConn.UpdateValues("qstmeldung", "QStMeldungID=" + qStID,
                                 new DatabaseLibrary.Parameter("fpQStZahllast", QStZahllast),
                                 new DatabaseLibrary.Parameter("dateDatum", DatumQStAbschluss),
                                 new DatabaseLibrary.Parameter("dateGesendet", DatumQStGesendet),
                                 new DatabaseLibrary.Parameter("periode", Periode),
                                 new DatabaseLibrary.Parameter("Jahr", Jahr),
                                 new DatabaseLibrary.Parameter("OrtID", OrtID),
                                 new DatabaseLibrary.Parameter("eTyp", Intervall),
                                 new DatabaseLibrary.Parameter("bBerichtigt", Berichtigungsart.ID),
                                 new DatabaseLibrary.Parameter("eSanktion", Sanktion.ID),
                                 new DatabaseLibrary.Parameter("bZusatzbeitrag", Spende),
                                 new DatabaseLibrary.Parameter("bGemeldet", Gemeldet),
                                 new DatabaseLibrary.Parameter("bBerichtigteGemeldet", BerichtigteGemeldet),
                                 new DatabaseLibrary.Parameter("eSKR", skr.ID));

            // Each call inserts one qstmeldungpositionen row per list entry and never updates
            // existing rows. QstListPosLöschen removes all rows stored under this ID.
            foreach (QStMeldungpositionen pos in QstListPos)
            {
                dbConn.InsertValues_ID("qstmeldungpositionen",
                            new DatabaseLibrary.Parameter("QStMeldungID", qStID),
                            new DatabaseLibrary.Parameter("fpBetrag", pos.Betrag),
                            new DatabaseLibrary.Parameter("Kennzahl", pos.Kennzahl),
                            new DatabaseLibrary.Parameter("QStZeile", pos.QStZeile),
                            new DatabaseLibrary.Parameter("QStSpalte", pos.QStSpalte));
            }

            // After saving, Discard no longer deletes the record because isNew is false.
            modified = false;
            isNew = false;
        }

        public void SetModified()
        {
            modified = true;
        }

        public void QstListPosLöschen()
        {
            // Deletes only the stored position rows; QstListPos and the header row are left
            // untouched.
            dbConn.nonquery("DELETE FROM qstmeldungpositionen WHERE QStMeldungID=" + qStID);
        }

        /// <summary>
        /// Gibt die Monate des jeweiligen Abrechnungsintervalls zurück.
        /// </summary>
        public static string Monatsliste(Abrechnungsintervall Intervall, int Periode)
        {
            // Returns a comma-separated month list for use in an IN clause.
            string monate = "";
            // Two-month blocks: period 1 gives "1,2" and period 3 gives "5,6". Any period value
            // other than 1 to 5 gives "11,12".
            if (Intervall == Abrechnungsintervall.Zweimonatlich)
            {
                if (Periode == 1)
                {
                    monate += "1,2";
                }
                else if (Periode == 2)
                    monate = "3,4";
                else if (Periode == 3)
                    monate = "5,6";
                else if (Periode == 4)
                    monate += "7,8";
                else if (Periode == 5)
                    monate = "9,10";
                else monate = "11,12";
            }
            else if (Intervall == Abrechnungsintervall.Viermonatlich)
            {
                // Four-month blocks: period 1 gives "1,2,3,4", period 2 gives "5,6,7,8", and any
                // other value gives "9,10,11,12".
                if (Periode == 1)
                {
                    monate += "1,2,3,4";
                }
                else if (Periode == 2)
                    monate = "5,6,7,8";
                else monate = "9,10,11,12";
            }
            // Intervals other than the two handled above return the empty string.
            return monate;
        }
        #endregion
    }
}
