/*
 * Builds the SQL for the stock movement history from a set of filter fields, and books single
 * movement rows into the lagerbewegung table. Callers set the public filter fields on an instance
 * and then call ErstelleBewegungsAbfrage. That method joins each movement to its article, unit,
 * purchase document, partner and storage hierarchy, and adds one AND condition for each filter
 * that is set. The static LagerBewegungBuchen overloads do not use instance state. The overload
 * that takes objects unpacks the place and article and forwards to the full overload, which
 * inserts one row inside a transaction.
 */
using System;

using DatabaseLibrary;

using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung.Lagerhistory
{
    /// <summary>
    /// Each filter field starts as null, zero or false, and every one of these values means no
    /// restriction. The fields are read only when the query is built, so changing them afterwards
    /// has no effect on a string that was already returned.
    /// </summary>
    public class Lagerbewegung
    {
        /// <summary>
        /// Set only in the constructor. Besides deciding whether a query is built at all, it
        /// supplies the server date for the current-month filter.
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// Null means all areas. Otherwise its ID is compared with bew.eBewegungsBereich.
        /// </summary>
        public Bewegungsbereich Bereich;
        public DatabaseLibrary.ZephirDate BelegDatumBis, BelegDatumVon, DateBis, DateVon, MHD;
        public Variante Artikel;
        public Kunde Kunde;
        public Lieferant Lieferant;
        public bool NurAktMon, NurAuslagerung, NurEinlagerung;
        public decimal Menge;
        /// <summary>
        /// Zero disables the filter at that level. Each nonzero ID adds its own condition, so a
        /// place ID combined with a location it does not belong to yields no rows.
        /// </summary>
        public int LagerBereichID, LagerOrtID, LagerPlatzID;
        /// <summary>
        /// Matched exactly, not by pattern, against the serial, batch and drawing number columns.
        /// </summary>
        public string Objektnr;

        public Lagerbewegung()
        {
            this.dbConn = DbConnection.Current;
        }
        /// <summary>
        /// Builds the SQL for the movement history from the filter fields. It returns an empty
        /// string when no current connection existed at construction time.
        /// </summary>
        public string ErstelleBewegungsAbfrage()
        {
            if (this.dbConn != null)
            {
                // Outgoing movements are shown negative. The balance is the previous quantity plus
                // or minus the amount: for example, 10 before with 3 out gives -3 and a balance of
                // 7.
                string select = "SELECT bew.dateBewegDatum,bew.bBewegungTyp,bew.aBelegTyp,bew.aBelegNr," + Lager.GetLagerBezQuery("lao", "lb", "lp", "LagerBezeichnung") +
                "," +
                "bew.aArtikelNummer" +
                ",v.aBez" +
                "," +
                "bew.fpMengeBefore" +
                ",IF(bew.bBewegungTyp>0 ,bew.fpMenge, bew.fpMenge*-1) as fpMenge," +
                "IF(bew.bBewegungTyp>0,bew.fpMenge+bew.fpMengeBefore,\tbew.fpMengeBefore-bew.fpMenge) AS fpSaldo" +
                ",IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit" +
                ",bew.aSeriennummer" +
                ",bew.aChargenNummer" +
                ",bew.aZeichnungsNummer" +
                ",bew.aVersion" +
                ",bew.aGebindenummer" +
                ",bew.eBewegungsbereich" +
                ",bew.aUserName" +
                ",ekb.Belegnummer2" +
                ",bew.aText" +
                ",ekb.DateAusgang" +
                ",bew.dateMHD" +
                ",gp.aFirm1" +
                ",gp.Nummer" +
                ", bew.InventurID" +
                ",bew.FEAuftragID" +
                ",bew.VariantenID" +
                ",bew.BelegID" +
                ",bew.LagerbewegungID" +
                ",lao.LagerortID" +
                ",lb.LagerBereichID" +
                ",lp.LagerplatzID" +
                " \n";
                // The inner joins drop any movement whose variant, base article or sales unit row
                // is missing. The left joins keep movements that have no purchase document or no
                // storage place. Location and area are reached only through the place.
                string from = "FROM lagerbewegung bew " +
                "\n" +
                "JOIN varianten v " +
                "ON bew.VariantenID=v.VariantenID " +
                "\n" +
                "JOIN basisartikel ba " +
                "ON v.BasisartikelID=ba.BasisartikelID" +
                " \n" +
                "JOIN ppseinheit eh " +
                "ON eh.EinheitID=ba.VkEinheitID" +
                " \n" +
                "LEFT JOIN einkaufbeleg ekb " +
                "ON bew.BelegID=ekb.BelegID " +
                "\n" +
                "LEFT JOIN kunden gp " +
                "ON gp.KundenID = ekb.geschaeftspartnerID " +
                "\n" +
                "LEFT JOIN lagerplatz lp " +
                "ON bew.LagerplatzID=lp.LagerplatzID " +
                "\n" +

                "LEFT JOIN lagerbereich lb " +
                "ON lp.LagerBereichID=lb.LagerBereichID " +
                "\n" +
                "LEFT JOIN lagerort lao " +
                "ON lb.LagerortID=lao.LagerortID " +
                "\n";

                // "1=1" lets each filter be appended with AND.
                string where = "WHERE 1=1";
                // The current month runs from the 1st of the month at the server date up to, but
                // excluding, the 1st of the next month. The other date filters are then ignored.
                if (NurAktMon)
                {
                    // The database date is used instead of the local clock, so the month boundary
                    // follows the server.
                    System.DateTime serverDate = dbConn.GetDate();
                    System.DateTime akt = new System.DateTime(serverDate.Year, serverDate.Month, 1);
                    // Example: a server date of 17 March gives the range 1 March up to, but
                    // excluding, 1 April. For December, AddMonths rolls over to 1 January of the
                    // next year.
                    System.DateTime nextMon = akt.AddMonths(1);

                    where += " AND dateBewegDatum >= " + DbTools.DateToDBValue(akt);
                    where += " AND dateBewegDatum < " + DbTools.DateToDBValue(nextMon);
                }
                else
                {
                    // The end date is made inclusive by using the following midnight as an
                    // exclusive limit. For example, DateBis of the 15th at 14:00 becomes < the
                    // 16th at 00:00, so the whole 15th is included.
                    if (DateBis != null)
                        where += " AND dateBewegDatum < " + DbTools.DateToDBValue(DateBis.Datum.Date.AddDays(1));
                    // Unlike the end date, the start date keeps any time part, so movements
                    // earlier on that day are excluded.
                    if (DateVon != null)
                        where += " AND dateBewegDatum  >= " + DbTools.DateToDBValue(DateVon.Datum);

                    // DateAusgang comes from the left-joined einkaufbeleg, so rows without a
                    // document drop out when this filter is set.
                    if (BelegDatumVon != null)
                        where += " AND DateAusgang >= " + DbTools.DateToDBValue(BelegDatumVon.Datum);
                    // Handled the same way as DateBis, so the whole end day of the document date
                    // is included.
                    if (BelegDatumBis != null)
                        where += " AND DateAusgang < " + DbTools.DateToDBValue(BelegDatumBis.Datum.Date.AddDays(1));
                }

                if (LagerOrtID != 0)
                    where += " AND lao.LagerOrtID=" + LagerOrtID.ToString();
                if (LagerBereichID != 0)
                    where += " AND lb.LagerBereichID=" + LagerBereichID.ToString();
                if (LagerPlatzID != 0)
                    where += " AND lp.LagerPlatzID=" + LagerPlatzID.ToString();

                if (Bereich != null)
                    where += " AND bew.eBewegungsBereich=" + Bereich.ID.ToString();
                if (this.Artikel != null)
                    where += " AND bew.VariantenID=" + this.Artikel.ID.ToString();

                // Einlagerung takes precedence when both flags are set.
                if (NurEinlagerung)
                    where += " AND bew.bBewegungTyp=1";
                else if (NurAuslagerung)
                    where += " AND bew.bBewegungTyp=0";
                if (!string.IsNullOrEmpty(Objektnr))
                {
                    // Backslashes and single quotes are doubled before the value is placed in the
                    // quoted string literal.
                    string objektnr = Objektnr.Replace("\\", "\\\\").Replace("'", "''");
                    where += " AND (bew.aSeriennummer='" + objektnr + "' OR bew.aChargenNummer='" + objektnr + "' OR bew.aZeichnungsNummer='" + objektnr + "')";
                }
                // Both filters test the same column, so setting Kunde and Lieferant together only
                // matches when the IDs are equal.
                if (Kunde != null)
                    where += " AND ekb.geschaeftspartnerID =" + Kunde.ID.ToString();
                if (Lieferant != null)
                    where += " AND ekb.geschaeftspartnerID =" + Lieferant.ID.ToString();

                // No ORDER BY is added, so the row order is left to the database.
                return select + from + where;
            }
            return "";
        }
        #region BuchungEinAuslagern
        /// <summary>
        /// Convenience overload; Lagerplatz and Artikel must not be null.
        /// </summary>
        public static void LagerBewegungBuchen(DbConnection DBConn, decimal Menge, decimal MengeVorher, LagerPlatz Lagerplatz, Bewegungsobjekt Bewegungsobjekt, Variante Artikel, string SerienNr, string ChargenNr, string ZeichnungsNr, string Version, string GebindeID, bool Einlagern, DatabaseLibrary.ZephirDate MHD)
        {
            // Passes the place's Bezeichnung and ID and the article's Artikelnummer and
            // VariantenID, and hands MHD on explicitly.
            LagerBewegungBuchen(DBConn, Menge, MengeVorher, Lagerplatz.Bezeichnung, Lagerplatz.ID, Bewegungsobjekt, Artikel.Artikelnummer, Artikel.VariantenID, SerienNr, ChargenNr, ZeichnungsNr, Version, GebindeID, Einlagern, MHD);
        }
        /// <summary>
        /// MengeVorher is stored as fpMengeBefore, which the history query uses to compute the
        /// balance. Menge is stored as given; Einlagern, written as bBewegungTyp, decides whether
        /// the query shows it as positive or negative.
        /// </summary>
        public static void LagerBewegungBuchen(DbConnection DBConn, decimal Menge, decimal MengeVorher, string LagerBezeichnung, int LagerplatzID, Bewegungsobjekt Bewegungsobjekt, string Artikelnummer, int VariantenID, string SerienNr, string ChargenNr, string ZeichnungsNr, string Version, string GebindeNr, bool Einlagern, DatabaseLibrary.ZephirDate MHD = null)
        {
            #region Methodenstart

            // Without a connection nothing is booked and no error is raised.
            if (DBConn == null)
                return;
            #endregion

            try
            {
                #region try

                // The transaction is opened before the parameters are built. An exception while
                // building them, for example from the area check below, therefore still reaches
                // the rollback.
                DBConn.BeginTransaction_OBSOLETE();

                // The movement date comes from DBConn.Functions.DateAndTime rather than from a
                // client timestamp, and the user name is taken from the current user.
                ParameterArray prms = new ParameterArray(new Parameter[] {
					new Parameter("fpMenge", Menge),
					new Parameter("bBewegungTyp", Einlagern),
					new Parameter("fpMengeBefore", MengeVorher),
					new Parameter("LagerplatzID", LagerplatzID),
					new Parameter("VariantenID", VariantenID),
					new Parameter("aArtikelNummer", Artikelnummer),
					new Parameter("aBelegNr", Bewegungsobjekt.ZielBelegNr),
					new Parameter("aBelegTyp", Bewegungsobjekt.ZielBelegTyp),
					new Parameter("dateBewegDatum", DBConn.Functions.DateAndTime),
					new Parameter("eBewegungsBereich", (int)Bewegungsobjekt.Bewegungsbereich),
					new Parameter("dateMHD", MHD),
					new Parameter("aUserName", User.Current.VollName)
				});

                // Optional text columns are only written when they are not empty, so the database
                // default applies otherwise.
                if (!string.IsNullOrEmpty(LagerBezeichnung))
                    prms.Add(new Parameter("aLagerBez", LagerBezeichnung));
                if (!string.IsNullOrEmpty(SerienNr))
                    prms.Add(new Parameter("aSerienNummer", SerienNr));
                if (!string.IsNullOrEmpty(ChargenNr))
                    prms.Add(new Parameter("aChargennummer", ChargenNr));
                if (!string.IsNullOrEmpty(GebindeNr))
                    prms.Add(new Parameter("aGebindenummer", GebindeNr));
                if (!string.IsNullOrEmpty(ZeichnungsNr))
                    prms.Add(new Parameter("aZeichnungsnummer", ZeichnungsNr));
                if (!string.IsNullOrEmpty(Version))
                    prms.Add(new Parameter("aVersion", Version));

                // The area decides which column receives the record ID. Import writes none, and
                // any other area aborts, which rolls back the transaction.
                if (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Wawi)
                    prms.Add(new Parameter("BelegID", Bewegungsobjekt.LBDatensatzID));
                else if (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Inventur)
                    prms.Add(new Parameter("InventurID", Bewegungsobjekt.LBDatensatzID));
                else if (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Produktion)
                {
                    // LBDatensatzID is written to FEAuftragID unconditionally, so a value of 0 is
                    // stored as well. FAPID, by contrast, is skipped when its value is zero.
                    prms.Add(new Parameter("FEAuftragID", Bewegungsobjekt.LBDatensatzID));
                    if (Bewegungsobjekt.LBDatensatz2ID != 0)
                        prms.Add(new Parameter("FAPID", Bewegungsobjekt.LBDatensatz2ID));
                }
                else if (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Lagerkorrektur)
                    prms.Add(new Parameter("aText", "LagerBewegungsKorrektur"));
                else if (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Versand)
                    prms.Add(new Parameter("PackmittelID", Bewegungsobjekt.LBDatensatz2ID));
                else if (Bewegungsobjekt.Bewegungsbereich != Bewegungsbereich.Import)
                    throw new InvalidOperationException(Sprachtools.Translate("Kein gültiger Lagerbuchungstyp zugewiesen."));

                // Only the columns collected in prms are set. Any column left out, such as the ID
                // columns belonging to other areas, keeps its database default.
                DBConn.InsertValues("lagerbewegung", prms);

                DBConn.Commit_OBSOLETE();
                #endregion
            }
            catch (Exception)
            {
                #region catch

                // Any exception, including InvalidOperationException from the area check, undoes
                // the open transaction. It is then rethrown with throw; so the original stack
                // trace is kept.
                DBConn.Rollback_OBSOLETE();
                throw;
                #endregion
            }
        }
        #endregion
    }
}
