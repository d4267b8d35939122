/*
 * Builds the data for a recapitulative statement of customer sales for one year and period under a
 * given chart of accounts. The constructor looks up which VAT-return lines carry the key figures
 * 41, 42, 21 and 77 and then loads a detail table of matching bookings. CreateQuery supplies the
 * shared FROM/WHERE clause, including the period filter, for every query. The DataSet property
 * lazily assembles a positions table and a header table. The positions are grouped per customer
 * VAT ID, numbered in sheets of anzahl lines and padded with blank lines. The header table reads
 * the finished positions table to count sheets.
 */
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace PeriodenAbschluss.Umsatzsteuer
{
    public class ZMeldung
    {
        private static DateTimeFormatInfo dtfi = System.Globalization.DateTimeFormatInfo.GetInstance(new System.Globalization.CultureInfo(1031));
        public bool anzeige;
        public bool berichtigung;
        public int Elsterquartal;
        public string Elsterquartalbezeichnung;
        public int jahr;
        private DbConnection dbConn = DbConnection.Current;
        /// <summary>
        /// Lines per sheet. It drives the wrap of Nummer, the blank-line padding and the sheet
        /// count in the header.
        /// </summary>
        private int anzahl = 35;
        private DataSet ds;
        private DataTable dtkopf;
        private DataTable dtpositionen;
        private SachKontoRahmen skr;
        private User user;
        private ZephirDataTable positionen;
        private int quartal;

        /// <summary>
        /// Period codes stored in Elsterquartal: 1–4 quarters, 5 whole year, 11–14 two-month
        /// periods, 21–32 single months. Elsterquartalsetzen maps the constructor's period number
        /// onto these codes.
        /// </summary>
        public enum zeitraum : int
        {
            Quartal_1 = 1,
            Quartal_2 = 2,
            Quartal_3 = 3,
            Quartal_4 = 4,
            Jahresmeldung = 5,
            Jan_Feb = 11, // 0x0000000B
            April_Mai = 12, // 0x0000000C
            Juli_Aug = 13, // 0x0000000D
            Okt_Nov = 14, // 0x0000000E
            Januar = 21, // 0x00000015
            Februar = 22, // 0x00000016
            März = 23, // 0x00000017
            April = 24, // 0x00000018
            Mai = 25, // 0x00000019
            Juni = 26, // 0x0000001A
            Juli = 27, // 0x0000001B
            August = 28, // 0x0000001C
            September = 29, // 0x0000001D
            Oktober = 30, // 0x0000001E
            November = 31, // 0x0000001F
            Dezemeber = 32, // 0x00000020
        }

        /// <summary>
        /// Fallback line numbers. The constructor overwrites each one only if the lookup returns a
        /// row for its key figure, so a missing key figure leaves the value shown here.
        /// </summary>
        public readonly int UStZeile_Dreiecksgeschäft = 38;
        public readonly int UStZeile_SonstigeLeistungen = 41;
        public readonly int UStZeile_Warenlieferung = 20;
        public readonly int UStZeile_Warenlieferung2 = 29;
        public bool widerruf;
        private const string xmlns = "http://www.lucom.com/ffw/xml-data-1.0.xsd";

        public ZMeldung(int Quartal, int Jahr, bool Berichtigung, bool Widerruf, bool Anzeige, SachKontoRahmen SKR)
        {
            this.user = User.Current;
            this.skr = SKR;
            this.jahr = Jahr;
            this.quartal = Quartal;
            this.Elsterquartalsetzen();
            this.berichtigung = Berichtigung;
            this.widerruf = Widerruf;
            this.anzeige = Anzeige;
            // Takes the newest year not after Jahr that has rows without ElsterNummer for this
            // chart, and reads column-1 lines for the four key figures. Example: a row with
            // Kennzahl 42 and UStZeile 40 sets UStZeile_Dreiecksgeschäft to 40.
            using (IDataReaderEx idataReaderEx = this.dbConn.getResultReaderEx("SELECT UStZeile,Kennzahl FROM ustpositionen WHERE UStSpalte=1 AND Kennzahl IN (41,42,21,77) AND eSKR = " + skr.ID.ToString() + " AND Jahr=(SELECT MAX(Jahr) FROM ustpositionen WHERE ElsterNummer IS NULL AND Jahr<=" + Jahr.ToString() + " AND eSKR = " + skr.ID.ToString() + ")"))
            {
                while (idataReaderEx.Read())
                {
                    if (((DataRecordEx)idataReaderEx).GetInt32(1) == 41)
                        this.UStZeile_Warenlieferung = ((DataRecordEx)idataReaderEx).GetInt32(0);
                    else if (((DataRecordEx)idataReaderEx).GetInt32(1) == 42)
                        this.UStZeile_Dreiecksgeschäft = ((DataRecordEx)idataReaderEx).GetInt32(0);
                    else if (((DataRecordEx)idataReaderEx).GetInt32(1) == 21)
                        this.UStZeile_SonstigeLeistungen = ((DataRecordEx)idataReaderEx).GetInt32(0);
                    else if (((DataRecordEx)idataReaderEx).GetInt32(1) == 77)
                        this.UStZeile_Warenlieferung2 = ((DataRecordEx)idataReaderEx).GetInt32(0);
                }
            }
            // Detail rows for all four lines, amount taken as credit minus debit turnover, sorted
            // by customer VAT ID and then line. The query runs as soon as the object is built, so
            // CreateQuery's exceptions surface from the constructor.
            string sql = string.Format("SELECT fpUmsatzHaben-fpUmsatzSoll AS Summ,fpsteuerbetrag1,fpsteuersatz1,dateBelegdatum,b.aBelegNr1,ustpos.UStZeile AS UStZeile,ustpos.UStSpalte AS UStSpalte,k.Nummer,k.aFirm1,k.aFirm2,k.UST\n{0} AND ustpos.UStZeile IN ({1},{2},{3},{4})\nORDER BY k.USt,ustpos.UStZeile", this.CreateQuery(), this.UStZeile_Warenlieferung, this.UStZeile_Dreiecksgeschäft, this.UStZeile_SonstigeLeistungen, this.UStZeile_Warenlieferung2);
            this.positionen = new ZephirDataTable(this.dbConn, sql);
        }

        public ZephirDataTable ZM_Positionen
        {
            get
            {
                return this.positionen;
            }
        }

        public DataSet DataSet
        {
            get
            {
                // Both tables are cleared and rebuilt, and the positions are added first on
                // purpose. CreateDataTableKopf reads dtpositionen.Rows.Count and fails if
                // DataTableKopf is read while dtpositionen is still null.
                if (this.ds == null)
                {
                    this.dtkopf = null;
                    this.dtpositionen = null;
                    this.ds = new DataSet("ZusammenfassendeMeldung");
                    this.ds.Tables.Add(this.DataTablePositionen);
                    this.ds.Tables.Add(this.DataTableKopf);
                }
                return this.ds;
            }
            set
            {
                this.ds = value;
            }
        }

        public DataTable DataTableKopf
        {
            get
            {
                if (this.dtkopf == null)
                    this.dtkopf = this.CreateDataTableKopf();
                return this.dtkopf;
            }
        }

        public DataTable DataTablePositionen
        {
            get
            {
                if (this.dtpositionen == null)
                    this.dtpositionen = this.CreateDataTablePositionen();
                return this.dtpositionen;
            }
        }

        private DataTable CreateDataTableKopf()
        {
            this.dtkopf = new DataTable("ZusammenfassendeMeldungKopf");
            this.dtkopf.Columns.Add("Jahr", typeof(int));
            this.dtkopf.Columns.Add("UStIdNrKomplett", typeof(string));
            this.dtkopf.Columns.Add("Firmenname", typeof(string));
            this.dtkopf.Columns.Add("Straße", typeof(string));
            this.dtkopf.Columns.Add("PLZ", typeof(string));
            this.dtkopf.Columns.Add("Ort", typeof(string));
            this.dtkopf.Columns.Add("Einlagebogenanzahl", typeof(string));
            this.dtkopf.Columns.Add("MonatlicheAbgabe", typeof(string));
            this.dtkopf.Columns.Add("Widerruf", typeof(string));
            this.dtkopf.Columns.Add("Berichtigung", typeof(string));
            this.dtkopf.Columns.Add("Meldezeitraum", typeof(string));
            this.dtkopf.Columns.Add("Unterschriftsdatum", typeof(string));
            DataRow row = this.dtkopf.NewRow();
            row["Jahr"] = this.jahr.ToString();
            row["UStIdNrKomplett"] = Mandant.Current.UST_ID;
            row["Firmenname"] = Mandant.Current.Firma;
            row["Straße"] = Mandant.Current.Anschrift.Straße;
            row["PLZ"] = Mandant.Current.Anschrift.Plz;
            row["Ort"] = Mandant.Current.Anschrift.Ort;
            // Sheet count is the row count divided by anzahl, rounded up. Padding makes the count
            // a multiple of 35: 40 entries become 70 rows, 70 / 35 = 2 sheets, and an empty result
            // becomes 35 blank rows, giving 1 sheet.
            Decimal bogenAnzahl = System.Math.Ceiling(Convert.ToDecimal(this.dtpositionen.Rows.Count) / this.anzahl);
            row["Einlagebogenanzahl"] = bogenAnzahl.ToString();
            row["MonatlicheAbgabe"] = this.anzeige ? "1" : "";
            row["Widerruf"] = this.widerruf ? "1" : "";
            row["Berichtigung"] = this.berichtigung ? "1" : "";
            // The raw period number from the constructor goes here, not the mapped Elsterquartal
            // code.
            row["Meldezeitraum"] = this.quartal.ToString();
            // Signing date comes from the database connection's clock, formatted as a short date
            // in the current culture.
            DateTime date = this.user.Datenbankverbindung.GetDate();
            string shortDateString = date.Date.ToShortDateString();
            row["Unterschriftsdatum"] = shortDateString;
            this.dtkopf.Rows.Add(row);
            return this.dtkopf;
        }

        /// <summary>
        /// Fills the table in three passes, each with its own query and the same merge logic. The
        /// passes are goods deliveries (both goods lines), triangular transactions and other
        /// services. Nummer and zeilenAnzahl carry across all three passes, so the numbering
        /// continues from one section into the next.
        /// </summary>
        private DataTable CreateDataTablePositionen()
        {
            this.dtpositionen = new DataTable("ZusammenfassendeMeldungPositionen");
            this.dtpositionen.Columns.Add("Nummer", typeof(int));
            this.dtpositionen.Columns.Add("Länderkennzeichen", typeof(string));
            this.dtpositionen.Columns.Add("UStIdKomplett", typeof(string));
            this.dtpositionen.Columns.Add("UStIdNr", typeof(string));
            this.dtpositionen.Columns.Add("Betrag", typeof(string));
            this.dtpositionen.Columns.Add("DreiecksgeschäftKZ", typeof(string));
            int nummer = 0;
            int zeilenAnzahl = 0;
            // Sums per customer account; several accounts sharing one VAT ID arrive as separate
            // rows and are merged below by VAT ID.
            string sqlWarenlieferung = "SELECT k.UST,k.Nummer,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Betrag " + this.CreateQuery() + " AND ustpos.UStZeile IN ({0},{1})\n GROUP BY k.kontoid";
            string ustId = "";
            string länderkennzeichen = "";
            string ustIdNr = "";
            Decimal betrag;
            Decimal summe = new Decimal();
            // Running total per VAT ID within the current pass only; it is cleared between passes,
            // so the same ID in two sections yields two lines.
            System.Collections.Generic.Dictionary<string, Decimal> dictionary = new System.Collections.Generic.Dictionary<string, Decimal>();
            using (IDataReaderEx idataReaderEx = this.dbConn.getResultReaderEx(string.Format(sqlWarenlieferung, this.UStZeile_Warenlieferung, this.UStZeile_Warenlieferung2)))
            {
                while (idataReaderEx.Read())
                {
                    ((DataRecordEx)idataReaderEx).GetString("Nummer");
                    betrag = ((DataRecordEx)idataReaderEx).GetDecimal("Betrag");
                    ustId = ((DataRecordEx)idataReaderEx).GetNullsafeString("UST");
                    // A repeated VAT ID adds its amount to the running total and rewrites Betrag
                    // on the rows whose UStIdKomplett matches, instead of adding a line. Example:
                    // 100 then 50 for one ID leaves one line showing 150.
                    if (dictionary.ContainsKey(ustId))
                    {
                        summe = dictionary[ustId] + betrag;
                        dictionary[ustId] = summe;
                        foreach (DataRow row in this.dtpositionen.Rows)
                        {
                            if (row["UStIdKomplett"].ToString() == ustId)
                                row["Betrag"] = summe.ToString("F0");
                        }
                        summe = new Decimal();
                    }
                    else
                    {
                        ++nummer;
                        ++zeilenAnzahl;
                        dictionary.Add(ustId, betrag);
                        // The number wraps to 1 after passing anzahl: with 35 it runs 1..35 and then
                        // 1 again.
                        if (nummer > this.anzahl)
                            nummer = 1;
                        DataRow row = this.dtpositionen.NewRow();
                        row["Nummer"] = nummer;
                        // First two characters become the country code and the rest the number,
                        // e.g. "AT12345" gives "AT" and "12345". IDs of two characters or fewer,
                        // including the empty string from a NULL, leave both fields empty.
                        if (ustId.Length > 2)
                        {
                            länderkennzeichen = ustId.Substring(0, 2);
                            ustIdNr = ustId.Substring(2, ustId.Length - 2);
                        }
                        else
                        {
                            länderkennzeichen = "";
                            ustIdNr = "";
                        }
                        row["Länderkennzeichen"] = länderkennzeichen;
                        row["UStIdNr"] = ustIdNr;
                        row["UStIdKomplett"] = ustId;
                        // Formatted with F0, a whole number without decimals.
                        row["Betrag"] = betrag.ToString("F0");
                        // Marker column: empty for goods deliveries, "2" for triangular
                        // transactions and "1" for other services in the later passes.
                        row["DreiecksgeschäftKZ"] = "";
                        this.dtpositionen.Rows.Add(row);
                    }
                }
            }
            dictionary.Clear();
            // Single-line variant of the grouping query, reused for both the triangular and the
            // other-services pass.
            string sqlZeile = "SELECT k.UST,k.Nummer,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Betrag " + this.CreateQuery() + " AND ustpos.UStZeile={0}\n GROUP BY k.kontoid";
            using (IDataReaderEx idataReaderEx = this.dbConn.getResultReaderEx(string.Format(sqlZeile, this.UStZeile_Dreiecksgeschäft)))
            {
                while (idataReaderEx.Read())
                {
                    ((DataRecordEx)idataReaderEx).GetString("Nummer");
                    betrag = ((DataRecordEx)idataReaderEx).GetDecimal("Betrag");
                    ustId = ((DataRecordEx)idataReaderEx).GetNullsafeString("UST");
                    if (dictionary.ContainsKey(ustId))
                    {
                        summe = dictionary[ustId] + betrag;
                        dictionary[ustId] = summe;
                        foreach (DataRow row in this.dtpositionen.Rows)
                        {
                            if (row["UStIdKomplett"].ToString() == ustId)
                                row["Betrag"] = summe.ToString("F0");
                        }
                        summe = new Decimal();
                    }
                    else
                    {
                        ++zeilenAnzahl;
                        ++nummer;
                        if (nummer > this.anzahl)
                            nummer = 1;
                        DataRow row = this.dtpositionen.NewRow();
                        row["Nummer"] = nummer;
                        if (ustId.Length > 2)
                        {
                            länderkennzeichen = ustId.Substring(0, 2);
                            ustIdNr = ustId.Substring(2, ustId.Length - 2);
                        }
                        else
                        {
                            länderkennzeichen = "";
                            ustIdNr = "";
                        }
                        row["Länderkennzeichen"] = länderkennzeichen;
                        row["UStIdNr"] = ustIdNr;
                        row["UStIdKomplett"] = ustId;
                        row["Betrag"] = betrag.ToString("F0");
                        // Marks triangular transactions.
                        row["DreiecksgeschäftKZ"] = "2";
                        this.dtpositionen.Rows.Add(row);
                    }
                }
            }
            dictionary.Clear();
            using (IDataReaderEx idataReaderEx = this.dbConn.getResultReaderEx(string.Format(sqlZeile, this.UStZeile_SonstigeLeistungen)))
            {
                while (idataReaderEx.Read())
                {
                    ((DataRecordEx)idataReaderEx).GetString("Nummer");
                    betrag = ((DataRecordEx)idataReaderEx).GetDecimal("Betrag");
                    ustId = ((DataRecordEx)idataReaderEx).GetNullsafeString("UST");
                    if (dictionary.ContainsKey(ustId))
                    {
                        summe = dictionary[ustId] + betrag;
                        dictionary[ustId] = summe;
                        foreach (DataRow row in this.dtpositionen.Rows)
                        {
                            if (row["UStIdKomplett"].ToString() == ustId)
                                row["Betrag"] = summe.ToString("F0");
                        }
                        summe = new Decimal();
                    }
                    else
                    {
                        ++zeilenAnzahl;
                        ++nummer;
                        if (nummer > this.anzahl)
                            nummer = 1;
                        DataRow row = this.dtpositionen.NewRow();
                        row["Nummer"] = nummer;
                        if (ustId.Length > 2)
                        {
                            länderkennzeichen = ustId.Substring(0, 2);
                            ustIdNr = ustId.Substring(2, ustId.Length - 2);
                        }
                        else
                        {
                            länderkennzeichen = "";
                            ustIdNr = "";
                        }
                        row["Länderkennzeichen"] = länderkennzeichen;
                        row["UStIdNr"] = ustIdNr;
                        row["UStIdKomplett"] = ustId;
                        row["Betrag"] = betrag.ToString("F0");
                        // Marks other services.
                        row["DreiecksgeschäftKZ"] = "1";
                        this.dtpositionen.Rows.Add(row);
                    }
                }
            }
            dictionary.Clear();
            if (zeilenAnzahl % this.anzahl != 0 || zeilenAnzahl == 0)
            {
                for (int index = nummer + 1; index < this.anzahl + 1; ++index)
                {
                    DataRow row = this.dtpositionen.NewRow();
                    row["Nummer"] = index;
                    row["Länderkennzeichen"] = "";
                    row["UStIdNr"] = "";
                    row["Betrag"] = "";
                    row["DreiecksgeschäftKZ"] = "";
                    this.dtpositionen.Rows.Add(row);
                }
            }
            return this.dtpositionen;
        }

        /// <summary>
        /// Returns a clause starting with FROM and ending inside WHERE; callers prepend their
        /// SELECT list and append further AND conditions, so the text must stay open for extra
        /// conditions.
        /// </summary>
        public string CreateQuery()
        {
            // Picks the newest year of VAT line definitions not after jahr for this chart. It
            // throws if none exists, or if that year reads as "0".
            using (DataReaderEx idataReaderEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT Jahr FROM ustpositionen WHERE Jahr <= " + this.jahr.ToString() + " AND eSKR = " + this.skr.ID.ToString() + " ORDER BY Jahr DESC LIMIT 1"))
            {
                if (idataReaderEx.Rows == 0)
                    throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Umsatzsteuerpositionen vorhanden.", new object[1]
                    {
            this.jahr
                    }));
                idataReaderEx.Read();
                string ustJahr = idataReaderEx.GetString("Jahr");
                if (ustJahr == "0")
                    throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Umsatzsteuer-Voranmeldung <= {0} vorhanden.", new object[1]
                    {
            this.jahr
                    }));
                StringBuilder stringBuilder = new StringBuilder();
                // Links bookings to general-ledger accounts mapped to VAT-return lines of type 0
                // in column 1, with a nonzero line. The customer is found either as counter
                // account or as credit account of customer type. Bookings with origin 4 are
                // excluded, and only accounts of the configured chart flagged for the VAT return,
                // in periods of jahr, are kept.
                stringBuilder.AppendFormat("FROM buchungsvorgang bv\n LEFT JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString() + "\n LEFT JOIN buchung b ON bv.BuchungID=b.BuchungID\n JOIN ustvakontozuordnung uvk ON uvk.SkID=sk.SachkontoID JOIN ustpositionen ustpos ON ustpos.eSKR = " + this.skr.ID.ToString() + " AND ustpos.UStID=uvk.UStID AND ustpos.eTyp=0 AND ustpos.UStZeile<>0 AND ustpos.UStSpalte = 1 AND ustpos.Jahr=" + ustJahr + " JOIN kunden k ON ((bv.GegenKontoID=k.KontoID AND bv.eKontoartGegenkonto={0}) OR (b.KontoHabenID=k.KontoID AND b.eKontoartHaben={0})) \n LEFT JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID\n WHERE b.eHerkunft<>{1} AND sk.SKRNummer={2} AND sk.bUStVA=1 AND bp.Jahr={3}", new object[4]
                {
          KontoArt.Kunde.ID,
          4,
          FiBuParameter.GetFibuParameter().SKR.ID,
          this.jahr
                });
                // Adds a period filter by number: 0 means the whole year, 1–4 a quarter, 5–16 a
                // month (5 gives January, 16 December), and 18–21 a two-month pair. Negative
                // numbers and numbers of 22 or more add no filter.
                if (this.quartal > 0)
                {
                    if (this.quartal < 5)
                        stringBuilder.Append(" AND bp.Quartal=").Append(this.quartal);
                    else if (this.quartal < 17)
                    {
                        stringBuilder.Append(" AND bp.Monat=").Append(this.quartal - 4);
                    }
                    else if (this.quartal < 22)
                    {
                        // First month of the pair: 18 gives months 1 and 2, 19 gives 4 and 5, 20
                        // gives 7 and 8, 21 gives 10 and 11.
                        int ersterMonat = (this.quartal - 18) * 3 + 1;
                        stringBuilder.AppendFormat(" AND bp.Monat IN ({0},{1})", ersterMonat, ersterMonat + 1);
                    }
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Translates the constructor's period number into an enum code and stores that member's
        /// name as the label. Numbers without a case, such as 17 or anything above 21, leave
        /// Elsterquartal at 0 and the label null.
        /// </summary>
        private void Elsterquartalsetzen()
        {
            switch (this.quartal)
            {
                // Period 0, the whole year, maps to Jahresmeldung, code 5.
                case 0:
                    this.Elsterquartal = 5;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Jahresmeldung.ToString();
                    break;
                case 1:
                    this.Elsterquartal = 1;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Quartal_1.ToString();
                    break;
                case 2:
                    this.Elsterquartal = 2;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Quartal_2.ToString();
                    break;
                case 3:
                    this.Elsterquartal = 3;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Quartal_3.ToString();
                    break;
                case 4:
                    this.Elsterquartal = 4;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Quartal_4.ToString();
                    break;
                // Periods 5–16 are single months and map to codes 21–32.
                case 5:
                    this.Elsterquartal = 21;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Januar.ToString();
                    break;
                case 6:
                    this.Elsterquartal = 22;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Februar.ToString();
                    break;
                case 7:
                    this.Elsterquartal = 23;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.März.ToString();
                    break;
                case 8:
                    this.Elsterquartal = 24;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.April.ToString();
                    break;
                case 9:
                    this.Elsterquartal = 25;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Mai.ToString();
                    break;
                case 10:
                    this.Elsterquartal = 26;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Juni.ToString();
                    break;
                case 11:
                    this.Elsterquartal = 27;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Juli.ToString();
                    break;
                case 12:
                    this.Elsterquartal = 28;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.August.ToString();
                    break;
                case 13:
                    this.Elsterquartal = 29;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.September.ToString();
                    break;
                case 14:
                    this.Elsterquartal = 30;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Oktober.ToString();
                    break;
                case 15:
                    this.Elsterquartal = 31;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.November.ToString();
                    break;
                case 16:
                    this.Elsterquartal = 32;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Dezemeber.ToString();
                    break;
                // Periods 18–21 are two-month periods and map to codes 11–14.
                case 18:
                    this.Elsterquartal = 11;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Jan_Feb.ToString();
                    break;
                case 19:
                    this.Elsterquartal = 12;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.April_Mai.ToString();
                    break;
                case 20:
                    this.Elsterquartal = 13;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Juli_Aug.ToString();
                    break;
                case 21:
                    this.Elsterquartal = 14;
                    this.Elsterquartalbezeichnung = ZMeldung.zeitraum.Okt_Nov.ToString();
                    break;
            }
        }
    }
}
