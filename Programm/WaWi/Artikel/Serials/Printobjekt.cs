/*
 * Collects article, serial and batch data into a one-table DataSet and hands it to the form
 * module, either as a preview form or as a direct print. Values come from a SuchergebnisObjekt
 * given to a constructor, from the public properties, and from SQL_query, which adds dates,
 * supplier, manufacturer, currency and six sale prices from the database. Print and QuickPrint
 * both go through Get_Print_DataSet, which first adds the columns with SET_DataTable and then adds
 * rows. It adds one row from the current fields, or, for a list, runs Clear, copying and SQL_query
 * for each entry before adding its row. Columns and the table are added to shared instance
 * objects, so the DataSet can be built only once per instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using Daten;
using FormularModul;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;

namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// One instance serves one print run: the fields always hold the values of the row being built,
    /// and the table grows by one row per Get_DataRow call.
    /// </summary>
    internal class Printobjekt
    {
        #region Variablen

        /// <summary>
        /// DT becomes part of DS during the first Get_Print_DataSet, and every row added by
        /// Get_DataRow accumulates in this same table.
        /// </summary>
        DataSet DS = new DataSet("PrintDataSet");
        DataTable DT = new DataTable("PrintTable");

        /// <summary>
        /// These column handles stay null until SET_DataTable assigns them, and Get_DataRow indexes
        /// its new row by them, so SET_DataTable has to run first.
        /// </summary>
        DataColumn dcArtikelbez;
        DataColumn dcArtikelID;
        DataColumn dcArtikeln;
        DataColumn dcbarcode;
        DataColumn dcBemerkungen;
        DataColumn dcCharge;
        DataColumn dcEKDate;
        DataColumn dcEKP;
        DataColumn dcHerstellername;
        DataColumn dcHerstellernr;
        DataColumn dcHerstellungsDate;
        DataColumn dcLieferant;
        DataColumn dcLieferantennr;
        DataColumn dcMHD;
        DataColumn dcSerial;
        DataColumn dcVariante;
        DataColumn dcVersion;
        DataColumn dcVersion_Von;
        DataColumn dcVKP1;
        DataColumn dcVKP2;
        DataColumn dcVKP3;
        DataColumn dcVKP4;
        DataColumn dcVKP5;
        DataColumn dcVKP6;
        DataColumn dcWährung;
        DataColumn dcZeichnung;

        /// <summary>
        /// Einheit backs the Währung property and the Waehrung column and holds the currency text
        /// that SQL_query writes; all these strings are null until a constructor, a property,
        /// SQL_query or Clear sets them.
        /// </summary>
        string Artikelbezeichnung, Artnummer, barcode, Bemerkung, Charge, Einheit, EKPreis, Hersteller, Herstellernr, Lieferant, Lieferantennr;
        string Serial, Variante, Version, Zeichnung;

        /// <summary>
        /// An unset date stays at default(DateTime), which equals DateTime.MinValue, the same value
        /// Clear and SQL_query use for no date.
        /// </summary>
        DateTime Herstellungsdatum, EKDate, MHD, Version_von;

        /// <summary>
        /// One slot per price column VKP1 to VKP6 and per database column fpPL1 to fpPL6;
        /// Get_DataRow reads indices 0 to 5, so the array must hold at least six elements.
        /// </summary>
        string[] VKPreis = new string[6];

        /// <summary>
        /// Keeps the enum's default value unless a constructor or Drucken_Als sets it; Print picks
        /// the label form only when it equals DruckArt.Label.
        /// </summary>
        DruckArt Art;
        int Artikelid;
        /// <summary>
        /// SQL_query checks whether this is a LagerObjekt to take the expiry date and remarks from
        /// it; the list path replaces it for each entry.
        /// </summary>
        SuchergebnisObjekt SuchObjekt;
        /// <summary>
        /// Taken again from DbConnection.Current at the start of each SQL_query.
        /// </summary>
        DbConnection dbconn;

        /// <summary>
        /// Selects the list path in Get_Print_DataSet; only the two list constructors set it, so
        /// every other constructor leaves it false.
        /// </summary>
        bool MultiPrint;
        List<SuchergebnisObjekt> PrintArray;

        #endregion Variablen

        #region Konstruktoren

        /// <summary>
        /// Erzeugt eine Druckinstanz ohne Datensatzbelegung - dient der manuellen Einpflegung der Inhalte
        /// </summary>
        public Printobjekt()
        {
        }

        /// <summary>
        /// Erzeugt eine Druckinstanz für einen Array an zu extrahierenden Daten anhand der Suchergebnisobjekte
        /// </summary>
        /// <param name="RealPrint">Druckarray </param>
        /// <param name="Art">Druckart</param>
        public Printobjekt(List<SuchergebnisObjekt> RealPrint, DruckArt Art)
        {
            // No fields are copied here; Create_MultiPrint reads each list entry only when the
            // DataSet is built, so later changes to the list still count.
            this.MultiPrint = true;
            this.PrintArray = RealPrint;
            this.Art = Art;
        }

        /// <summary>
        /// Erzeugt eine Druckinstanz anhand eines einzelnen Suchergebnisobjekts ohne vorspezifizierte Druckroutine
        /// </summary>
        /// <param name="SuchergObjekt">Suchergebnisobjekt zum Drucken</param>
        public Printobjekt(SuchergebnisObjekt SuchergObjekt)
        {
            // Copies only the values that come straight from the search result; dates, supplier,
            // manufacturer, currency and sale prices stay unset until SQL_query runs or the
            // properties are set, because the single-row path does not query the database itself.
            Artikelid = SuchergObjekt.ArtikelID;
            Artikelbezeichnung = SuchergObjekt.Artikel.Bezeichnung;
            Artnummer = SuchergObjekt.Artikel.Artikelnummer;
            Serial = SuchergObjekt.Serial;
            Charge = SuchergObjekt.Charge;
            Zeichnung = SuchergObjekt.Zeichnungsnummer;
            Version = SuchergObjekt.Version;
            barcode = SuchergObjekt.Artikel.Barcode;
            EKPreis = SuchergObjekt.Artikel.EKP.ToString();
            this.SuchObjekt = SuchergObjekt;
        }

        /// <summary>
        /// Erzeugt eine Druckinstanz für einen Array an zu extrahierenden Daten anhand der Suchergebnisobjekte ohne vorspezifizierte Druckroutine
        /// </summary>
        /// <param name="RealPrint">Suchergebnisobjektarray zum Drucken</param>
        public Printobjekt(List<SuchergebnisObjekt> RealPrint)
        {
            this.MultiPrint = true;
            this.PrintArray = RealPrint;
        }

        /// <summary>
        /// Erzeugt eine Druckinstanz anhand eines einzelnen Suchergebnisobjekts sowie einer vorspezifizierten Druckroutine
        /// </summary>
        /// <param name="SuchergObjekt">Suchergebnisobjekt zum Drucken</param>
        /// <param name="Art">Druckart</param>
        public Printobjekt(SuchergebnisObjekt SuchergObjekt, DruckArt Art)
        {
            // Same copying as the single-object constructor, plus the print type that Print later
            // uses to choose the form.
            Artikelid = SuchergObjekt.ArtikelID;
            Artikelbezeichnung = SuchergObjekt.Artikel.Bezeichnung;
            Artnummer = SuchergObjekt.Artikel.Artikelnummer;
            Serial = SuchergObjekt.Serial;
            Charge = SuchergObjekt.Charge;
            Zeichnung = SuchergObjekt.Zeichnungsnummer;
            Version = SuchergObjekt.Version;
            barcode = SuchergObjekt.Artikel.Barcode;
            EKPreis = SuchergObjekt.Artikel.EKP.ToString();
            this.Art = Art;
            this.SuchObjekt = SuchergObjekt;
        }
        #endregion Konstruktoren

        #region Eigenschaften

        /// <summary>
        /// Bestimmt ob der Print als Etikett oder als Einzeldruck erfolgt
        /// </summary>
        public DruckArt Drucken_Als
        {
            // Only Print reads this; QuickPrint takes the form from the user's stored printer
            // settings instead.
            set { this.Art = value; }
            get { return this.Art; }
        }

        /// <summary>
        /// EKDatum als DateTime
        /// </summary>
        public DateTime EKDatum
        {
            set { this.EKDate = value; }
            get { return this.EKDate; }
        }

        /// <summary>
        /// MHD Wert als DateTime
        /// </summary>
        public DateTime Haldbarkeitsdatum
        {
            set { this.MHD = value; }
            get { return this.MHD; }
        }

        /// <summary>
        /// Datum der Herstellung als DateTime
        /// </summary>
        public DateTime Herstellt
        {
            set { this.Herstellungsdatum = value; }
            get { return this.Herstellungsdatum; }
        }

        /// <summary>
        /// Datum der Version als DateTime
        /// </summary>
        public DateTime Versionsdatum
        {
            set { this.Version_von = value; }
            get { return this.Version_von; }
        }

        /// <summary>
        /// ArtikelID des Artikels
        /// </summary>
        public int ArtikelID
        {
            // A value of zero or below is ignored and the previous ID stays, e.g. setting 5 and
            // then 0 leaves 5; only Clear writes 0 directly to the field.
            set
            {
                if (value > 0)
                    Artikelid = value;
            }
            get { return Artikelid; }
        }

        /// <summary>
        /// Artikelbezeichnung
        /// </summary>
        public string Artikelname
        {
            set { this.Artikelbezeichnung = value; }
            get { return this.Artikelbezeichnung; }
        }

        /// <summary>
        /// Artikelnummer des Artikels
        /// </summary>
        public string Artikelnummer
        {
            set { this.Artnummer = value; }
            get { return this.Artnummer; }
        }

        /// <summary>
        /// Barcode des Artikels
        /// </summary>
        public string Barcode
        {
            set { this.barcode = value; }
            get { return this.barcode; }
        }

        /// <summary>
        /// Zusätzliche Bemerkungen zur Charge/Serial 
        /// </summary>
        public string Bemerkungen
        {
            set { this.Bemerkung = value; }
            get { return this.Bemerkung; }
        }

        /// <summary>
        /// Chargennummer des Artikels
        /// </summary>
        public string Chargennummer
        {
            set { this.Charge = value; }
            get { return this.Charge; }
        }

        /// <summary>
        /// 	Standard Einkaufspreis
        /// </summary>
        public string EKP
        {
            set { this.EKPreis = value; }
            get { return this.EKPreis; }
        }

        /// <summary>
        /// Herstellername
        /// </summary>
        public string Herstellername
        {
            set { this.Hersteller = value; }
            get { return this.Hersteller; }
        }

        /// <summary>
        /// Herstellernummer
        /// </summary>
        public string Herstellernummer
        {
            set { this.Herstellernr = value; }
            get { return this.Herstellernr; }
        }

        /// <summary>
        /// Lieferant
        /// </summary>
        public string Lieferantenname
        {
            set { this.Lieferant = value; }
            get { return this.Lieferant; }
        }
        ///<summary>
        /// Lieferantennr
        /// </summary>
        public string Lieferantennummer
        {
            set { this.Lieferantennr = value; }
            get { return this.Lieferantennr; }
        }

        /// <summary>
        /// Seriennummer des Artikels
        /// </summary>
        public string Seriennummer
        {
            set { this.Serial = value; }
            get { return this.Serial; }
        }

        /// <summary>
        /// Variantennummer des Artikels
        /// </summary>
        public string Variantennummer
        {
            set { this.Variante = value; }
            get { return this.Variante; }
        }

        /// <summary>
        /// Version ID eines Artikels
        /// </summary>
        public string Versionsnummer
        {
            set { this.Version = value; }
            get { return this.Version; }
        }

        /// <summary>
        /// Währung
        /// </summary>
        public string Währung
        {
            set { this.Einheit = value; }
            get { return this.Einheit; }
        }

        /// <summary>
        /// Die Zeichnungsnummer des Artikels
        /// </summary>
        public string Zeichnungsnummer
        {
            set { this.Zeichnung = value; }
            get { return this.Zeichnung; }
        }

        /// <summary>
        /// The array reference is stored as given, so later changes by the caller show up in the
        /// printed row; Get_DataRow needs at least six elements here.
        /// </summary>
        public string[] VKP
        {
            set { this.VKPreis = value; }
            get { return this.VKPreis; }
        }

        #endregion Eigenschaften

        #region Methoden

        /// <summary>
        /// Resets every data field to empty text or DateTime.MinValue but sets VKPreis to null, so
        /// a six-element array must be assigned again, through VKP or as Create_MultiPrint does,
        /// before Get_DataRow or the price part of SQL_query runs. Art, MultiPrint, PrintArray,
        /// SuchObjekt and the table stay as they are.
        /// </summary>
        public void Clear()
        {
            Artikelid = 0;
            Artikelbezeichnung = "";
            Artnummer = "";
            Serial = "";
            Charge = "";
            Zeichnung = "";
            Version = "";
            Version_von = DateTime.MinValue;
            Variante = "";
            barcode = "";
            Herstellungsdatum = DateTime.MinValue;
            MHD = DateTime.MinValue;
            Bemerkung = "";
            EKPreis = "";
            VKPreis = null;
            Einheit = "";
            Hersteller = "";
            Lieferant = "";
            EKDate = DateTime.MinValue;
            Lieferantennr = "";
            Herstellernr = "";
        }

        /// <summary>
        /// Columns must exist before any row is added, so SET_DataTable runs first. Each entry
        /// starts from cleared fields and reloads the database values; fields SQL_query leaves
        /// untouched when a column is NULL or no row is found stay empty.
        /// </summary>
        private void Create_MultiPrint()
        {
            SET_DataTable();
            foreach (SuchergebnisObjekt current in this.PrintArray)
            {
                // Nothing of the previous entry carries over; SQL_query fills the slots again.
                this.Clear();
                // Clear left VKPreis null; a fresh array also keeps the previous entry's prices
                // out of slots whose fpPL column is NULL for this entry.
                this.VKPreis = new string[6];
                this.Artikelid = current.ArtikelID;
                this.Artikelbezeichnung = current.Artikel.Bezeichnung;
                this.Artnummer = current.Artikel.Artikelnummer;
                this.Serial = current.Serial;
                this.Charge = current.Charge;
                this.Zeichnung = current.Zeichnungsnummer;
                this.Version = current.Version;
                this.barcode = current.Artikel.Barcode;
                this.EKPreis = current.Artikel.EKP.ToString();
                this.SuchObjekt = current;
                // Runs after SuchObjekt and the key fields are set, because it builds its WHERE
                // conditions from Serial, Charge, Zeichnung and Artikelid and reads the expiry
                // date from SuchObjekt.
                SQL_query();
                // Get_DataRow adds to the same table and returns it, so DT stays the same object;
                // an empty PrintArray leaves a table with all columns and no rows.
                DT = Get_DataRow(DT);
            }
        }

        /// <summary>
        /// Builds one row from the current field values and appends it to the instance table; the
        /// row comes from the passed table's NewRow, and each caller passes this.DT, so both refer
        /// to the same table.
        /// </summary>
        private DataTable Get_DataRow(DataTable DT)
        {
            DataRow drnew = DT.NewRow();

            // ArtikelID is a string column, so the int is stored as its text form.
            drnew[this.dcArtikelID] = this.Artikelid;
            drnew[this.dcArtikelbez] = this.Artikelbezeichnung;
            drnew[this.dcArtikeln] = this.Artnummer;
            drnew[this.dcSerial] = this.Serial;
            drnew[this.dcCharge] = this.Charge;
            drnew[this.dcZeichnung] = this.Zeichnung;
            drnew[this.dcVersion] = this.Version;
            drnew[this.dcVersion_Von] = this.Version_von;
            drnew[this.dcVariante] = this.Variante;
            drnew[this.dcbarcode] = this.barcode;
            drnew[this.dcHerstellungsDate] = this.Herstellungsdatum;
            drnew[this.dcMHD] = this.MHD;
            drnew[this.dcBemerkungen] = this.Bemerkung;
            drnew[this.dcEKP] = this.EKPreis;
            // Throws when VKPreis is null, as after Clear, or has fewer than six elements.
            drnew[this.dcVKP1] = this.VKPreis[0];
            drnew[this.dcVKP2] = this.VKPreis[1];
            drnew[this.dcVKP3] = this.VKPreis[2];
            drnew[this.dcVKP4] = this.VKPreis[3];
            drnew[this.dcVKP5] = this.VKPreis[4];
            drnew[this.dcVKP6] = this.VKPreis[5];
            drnew[this.dcWährung] = this.Einheit;
            drnew[this.dcHerstellername] = this.Hersteller;
            drnew[this.dcLieferant] = this.Lieferant;
            drnew[this.dcEKDate] = this.EKDate;
            drnew[this.dcHerstellernr] = this.Herstellernr;
            drnew[this.dcLieferantennr] = this.Lieferantennr;

            this.DT.Rows.Add(drnew);
            return this.DT;
        }

        /// <summary>
        /// Returns the table as it stands; before Get_Print_DataSet has run it has no columns and
        /// no rows.
        /// </summary>
        private DataTable GET_DataTable()
        {
            return DT;
        }

        /// <summary>
        /// The list path looks up database values per entry inside Create_MultiPrint, while the
        /// single path only writes the fields as they are, so SQL_query must be called beforehand
        /// for the extra data. A second call on the same instance would add existing column names
        /// again and add DT to DS a second time, and both throw.
        /// </summary>
        private DataSet Get_Print_DataSet()
        {
            if (this.MultiPrint)
            {
                this.Create_MultiPrint();
                this.DS.Tables.Add(this.DT);
            }
            else
            {
                this.SET_DataTable();
                this.DT = Get_DataRow(this.DT);
                this.DS.Tables.Add(this.DT);
            }
            return this.DS;
        }

        /// <summary>
        /// Drucker Funktion
        /// <br>erzeugt die Vorschaumaske mit gesetzter Datentabelle</br>
        /// </summary>
        public PreviewForm Print()
        {
            PreviewForm PV = new PreviewForm();

            PV.DataSet = Get_Print_DataSet();
            PV.DatenbankAnmeldung = true;
            PV.KomplettesDataSet = true;

            // Only DruckArt.Label selects the Artikel_Label sub-mask; every other value, the
            // enum's default included, loads Artikel_Einzeldruck. The form is returned without
            // being shown, so the caller decides what to do with it.
            if (Art == DruckArt.Label)
            {
                PV.Laden(ModulNummer.LagerModul, Formularmasken.Maske.Artikel, Formularmasken.SubMaske.Artikel_Label, 0, null, -1, 0, false, true, null);
            }
            else
            {
                PV.Laden(ModulNummer.LagerModul, Formularmasken.Maske.Artikel, Formularmasken.SubMaske.Artikel_Einzeldruck, 0, null, -1, 0, false, true, null);
            }

            return PV;
        }

        public void QuickPrint(IProgressDialog ProgressDialog)
        {
            ModulNummer Modul;
            // Placeholder values keep both variables assigned when the user has no Druckerparam
            // rows; EncodeID then uses them as they are.
            Formularmasken.Maske Mske = Formularmasken.Maske.Mandantenstammdaten;
            Formularmasken.SubMaske SubMske = Formularmasken.SubMaske.bla_Mandantenstammdatenmaske;
            int SubmaskenID = 0;
            int FID;

            //Mit der Suche wird bestimmt welche Einstellungen gesetzt sind
            using (DataReaderEx Leser = DbConnection.Current.getResultReaderEx("SELECT FormularID FROM Druckerparam WHERE UserID=" + User.Current.ID.ToString()))
            {
                // Stops at the first stored form that is a LagerModul Artikel label or
                // single-sheet form. If no row matches, Mske and SubMske keep the values decoded
                // from the last row read, or the placeholders when there were no rows at all.
                while (Leser.Read())
                {
                    FormularModul.Tools.DecodeID(Leser.GetNullsafeInt("FormularID", 0), out Modul, out Mske, out SubMske, out SubmaskenID);
                    if ((Modul == ModulNummer.LagerModul) && (Mske == Formularmasken.Maske.Artikel) && ((SubMske == Formularmasken.SubMaske.Artikel_Label) || (SubMske == Formularmasken.SubMaske.Artikel_Einzeldruck)))
                    {
                        break;
                    }
                }
            }

            // The module is always LagerModul, whatever Modul was decoded, and SubmaskenID is not
            // passed on.
            FID = FormularModul.Tools.EncodeID(ModulNummer.LagerModul, Mske, SubMske);

            // The DataSet is built only here, as the last step, so the one-build-per-instance rule
            // of Get_Print_DataSet holds for QuickPrint too.
            var P = FormularModul.CRXI_R2.KernelBase.CreateKernel();
            P.QuickPrint(ProgressDialog, FID, null, null, true, true, null, Get_Print_DataSet());
        }

        /// <summary>
        /// Adds the 26 columns to DT and keeps their handles for Get_DataRow; a column name that
        /// already exists would make Add throw, so this runs once per table.
        /// </summary>
        private void SET_DataTable()
        {
            dcArtikelID = DT.Columns.Add("ArtikelID", typeof(string));
            dcArtikelbez = DT.Columns.Add("ArtikelBezeichnung", typeof(string));
            dcArtikeln = DT.Columns.Add("Artikelnummer", typeof(string));
            dcSerial = DT.Columns.Add("Seriennummer", typeof(string));
            dcCharge = DT.Columns.Add("Chargennummer", typeof(string));
            dcZeichnung = DT.Columns.Add("Zeichnungsnummer", typeof(string));
            dcVersion = DT.Columns.Add("Version", typeof(string));
            dcVersion_Von = DT.Columns.Add("VersionVon", typeof(DateTime));
            dcVariante = DT.Columns.Add("Variante", typeof(string));
            dcbarcode = DT.Columns.Add("Barcode", typeof(string));
            dcHerstellungsDate = DT.Columns.Add("Herstellungsdatum", typeof(DateTime));
            // MHD is a string column, unlike the three other date columns, so the DateTime written
            // by Get_DataRow is stored as text.
            dcMHD = DT.Columns.Add("MHD", typeof(string));
            dcBemerkungen = DT.Columns.Add("Bemerkungen", typeof(string));
            dcEKP = DT.Columns.Add("EKP", typeof(string));
            dcVKP1 = DT.Columns.Add("VKP1", typeof(string));
            dcVKP2 = DT.Columns.Add("VKP2", typeof(string));
            dcVKP3 = DT.Columns.Add("VKP3", typeof(string));
            dcVKP4 = DT.Columns.Add("VKP4", typeof(string));
            dcVKP5 = DT.Columns.Add("VKP5", typeof(string));
            dcVKP6 = DT.Columns.Add("VKP6", typeof(string));
            dcWährung = DT.Columns.Add("Waehrung", typeof(string));
            dcHerstellername = DT.Columns.Add("Herstellername", typeof(string));
            dcLieferant = DT.Columns.Add("Lieferant", typeof(string));
            dcEKDate = DT.Columns.Add("EKDatum", typeof(DateTime));
            dcHerstellernr = DT.Columns.Add("Herstellernummer", typeof(string));
            dcLieferantennr = DT.Columns.Add("Lieferantennummer", typeof(string));
        }

        /// <summary>
        /// Maskiert einen Text für die Verwendung innerhalb eines SQL-Stringliterals
        /// </summary>
        private static string SqlText(string Wert)
        {
            // Null becomes empty text, so the quoted literal in the query compares with an empty
            // value.
            if (Wert == null)
            {
                return "";
            }
            // Doubling both characters keeps a quote or backslash inside the value from ending or
            // escaping the SQL literal, e.g. A'B\7 becomes A''B\\7.
            return Wert.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Ermittelt die zusätzlichen Druckdaten aus der Datenbank
        /// <para> 
        /// Haltbarkeitsdatum, Bemerkung, Währung, Versionsdatum, Variante, Lieferant, Hersteller, Einkaufs- und Herstellungsdatum sowie Verkaufspreise
        /// </para>
        /// </summary>
        public void SQL_query()
        {
            dbconn = DbConnection.Current;

            // Only a LagerObjekt supplies an expiry date and remarks; for any other search result
            // Bemerkung becomes empty and MHD keeps its earlier value.
            if (SuchObjekt is LagerObjekt Leo)
            {
                if (Leo.Leo.VerfallsDatum != null)
                {
                    this.MHD = Leo.Leo.VerfallsDatum.Datum;
                }
                else
                {
                    this.MHD = DateTime.MinValue;
                }
                this.Bemerkung = Leo.Leo.Bemerkungen;
            }
            else
            {
                this.Bemerkung = "";
            }

            // The currency comes from the current Mandant, not from the article, and its WKZ text
            // fills the Waehrung column.
            Währung myWKZ = Mandant.Current.Währung;
            Einheit = myWKZ.WKZ.ToString();

            // Only these three text values go through SqlText; Artikelid is an int and goes into
            // the query through ToString.
            string sSerial = SqlText(Serial);
            string sCharge = SqlText(Charge);
            string sZeichnung = SqlText(Zeichnung);

            // The outer query joins Basisartikel, Varianten and lagerbewegung rows that match
            // serial, batch, article ID and drawing number and keeps one row. Its subqueries take
            // EKDate as the earliest date of a type-1 movement with a BelegID, and Lieferant and
            // LieferantNummer from Kunden through the Einkaufbeleg's GeschaeftspartnerID.
            // Hersteller and HerstellerNummer come through Basisartikel.DefaultHerstellerID, and
            // Herstellungsdatum is the earliest type-1 movement with an FEAuftragID.
            var query1 = "SELECT ba.dateVersionVon, (v.aAddon) AS Variante, (SELECT min(lbw2.dateBewegdatum) FROM Basisartikel ba2 LEFT JOIN Varianten v2 ON (ba2.BasisartikelID = v2.BasisartikelID) LEFT JOIN lagerbewegung lbw2 ON (v2.VariantenID = lbw2.VariantenID) WHERE (lbw.aSeriennummer='" + sSerial + "') AND (lbw.aChargennummer='" + sCharge + "') AND (ba2.BasisartikelID = " + Artikelid.ToString() + ") AND (ba2.aZeichnungsnummer = '" + sZeichnung + "') AND(lbw2.bbewegungtyp=1) AND (lbw2.BelegID is not null) LIMIT 1) AS EKDate, (SELECT k.aFirm1 FROM Basisartikel ba3 LEFT JOIN Varianten v3 ON (ba3.BasisartikelID = v3.BasisartikelID) LEFT JOIN lagerbewegung lbw3 ON (v3.VariantenID = lbw3.VariantenID) LEFT JOIN Einkaufbeleg ekb ON (lbw3.BelegID=ekb.BelegID) LEFT JOIN Kunden k ON (ekb.GeschaeftspartnerID=k.KundenID) WHERE (lbw3.aSeriennummer='" + sSerial + "') AND (lbw3.aChargennummer='" + sCharge + "') AND (ba3.BasisartikelID = " + Artikelid.ToString() + ") AND (ba3.aZeichnungsnummer = '" + sZeichnung + "') AND(lbw3.bbewegungtyp=1) AND (lbw3.BelegID is not null) LIMIT 1) AS Lieferant, (SELECT k.Nummer FROM Basisartikel ba3 LEFT JOIN Varianten v3 ON (ba3.BasisartikelID = v3.BasisartikelID) LEFT JOIN lagerbewegung lbw3 ON (v3.VariantenID = lbw3.VariantenID) LEFT JOIN Einkaufbeleg ekb ON (lbw3.BelegID=ekb.BelegID) LEFT JOIN Kunden k ON (ekb.GeschaeftspartnerID=k.KundenID) WHERE (lbw3.aSeriennummer='" + sSerial + "') AND (lbw3.aChargennummer='" + sCharge + "') AND (ba3.BasisartikelID = " + Artikelid.ToString() + ") AND (ba3.aZeichnungsnummer = '" + sZeichnung + "') AND(lbw3.bbewegungtyp=1) AND (lbw3.BelegID is not null) LIMIT 1) AS LieferantNummer, (SELECT k.aFirm1 FROM Basisartikel ba3 LEFT JOIN Varianten v3 ON (ba3.BasisartikelID = v3.BasisartikelID) LEFT JOIN lagerbewegung lbw3 ON (v3.VariantenID = lbw3.VariantenID) LEFT JOIN Kunden k ON (ba3.DefaultHerstellerID=k.KundenID) WHERE (lbw3.aSeriennummer='" + sSerial + "') AND (lbw3.aChargennummer='" + sCharge + "') AND (ba3.BasisartikelID = " + Artikelid.ToString() + ") AND (ba3.aZeichnungsnummer = '" + sZeichnung + "') AND(lbw3.bbewegungtyp=1) AND (lbw3.BelegID is not null) LIMIT 1) AS Hersteller, (SELECT k.Nummer FROM Basisartikel ba3 LEFT JOIN Varianten v3 ON (ba3.BasisartikelID = v3.BasisartikelID) LEFT JOIN lagerbewegung lbw3 ON (v3.VariantenID = lbw3.VariantenID) LEFT JOIN Kunden k ON (ba3.DefaultHerstellerID=k.KundenID) WHERE (lbw3.aSeriennummer='" + sSerial + "') AND (lbw3.aChargennummer='" + sCharge + "') AND (ba3.BasisartikelID = " + Artikelid.ToString() + ") AND (ba3.aZeichnungsnummer = '" + sZeichnung + "') AND(lbw3.bbewegungtyp=1) AND (lbw3.BelegID is not null) LIMIT 1) AS HerstellerNummer, (SELECT min(lbw2.dateBewegdatum) FROM Basisartikel ba2 LEFT JOIN Varianten v2 ON (ba2.BasisartikelID = v2.BasisartikelID) LEFT JOIN lagerbewegung lbw2 ON (v2.VariantenID = lbw2.VariantenID) WHERE (lbw.aSeriennummer='" + sSerial + "') AND (lbw.aChargennummer='" + sCharge + "') AND (ba2.BasisartikelID = " + Artikelid.ToString() + ") AND (ba2.aZeichnungsnummer = '" + sZeichnung + "') AND (lbw2.bbewegungtyp=1) AND (lbw2.FEAuftragID is not null) LIMIT 1) AS Herstellungsdatum FROM Basisartikel ba LEFT JOIN Varianten v ON (ba.BasisartikelID = v.BasisartikelID) LEFT JOIN lagerbewegung lbw ON (v.VariantenID = lbw.VariantenID) WHERE (lbw.aSeriennummer='" + sSerial + "') AND (lbw.aChargennummer='" + sCharge + "') AND (ba.BasisartikelID = " + Artikelid.ToString() + ") AND (ba.aZeichnungsnummer = '" + sZeichnung + "')  LIMIT 1;";

            using (DataReaderEx Leser = dbconn.getResultReaderEx(query1))
            {
                // With LIMIT 1 the loop runs at most once; when no row matches, none of these
                // fields is touched and they keep what Clear, a constructor or the properties left
                // in them.
                while (Leser.Read())
                {
                    // Dates are assigned only when not NULL, so a NULL keeps the earlier date,
                    // e.g. DateTime.MinValue after Clear.
                    if (!Leser.IsDBNull("dateVersionVon"))
                    {
                        Version_von = Leser.GetDateTime("dateVersionVon");
                    }

                    Variante = Leser.GetString("Variante");

                    if (!Leser.IsDBNull("EKDate"))
                    {
                        EKDate = Leser.GetDateTime("EKDate");
                    }

                    Lieferant = Leser.GetString("Lieferant");
                    Lieferantennr = Leser.GetString("LieferantNummer");

                    // Unlike Variante and Lieferant, the manufacturer fields are checked for NULL
                    // and then set to empty text.
                    if (!Leser.IsDBNull("Hersteller"))
                    {
                        Hersteller = Leser.GetString("Hersteller");
                    }
                    else
                    {
                        Hersteller = "";
                    }

                    if (!Leser.IsDBNull("HerstellerNummer"))
                    {
                        Herstellernr = Leser.GetString("HerstellerNummer");
                    }
                    else
                    {
                        Herstellernr = "";
                    }

                    if (!Leser.IsDBNull("Herstellungsdatum"))
                    {
                        Herstellungsdatum = Leser.GetDateTime("Herstellungsdatum");
                    }
                }
            }
            // The serial and batch conditions sit in the LEFT JOIN's ON clause and so do not
            // filter rows: the prices come from the first Varianten row of the article with this
            // drawing number, whether or not a matching movement exists.
            using (DataReaderEx Leser = dbconn.getResultReaderEx("SELECT v.fpPL1, v.fpPL2, v.fpPL3, v.fpPL4, v.fpPL5, v.fpPL6 FROM Basisartikel ba LEFT JOIN Varianten v ON ba.BasisartikelID=v.BasisartikelID LEFT JOIN Lagerbewegung lbw ON v.VariantenID=lbw.VariantenID AND (lbw.aSeriennummer='" + sSerial + "') AND (lbw.aChargennummer='" + sCharge + "') WHERE (ba.aZeichnungsnummer = '" + sZeichnung + "') AND (ba.BasisartikelID=" + Artikelid.ToString() + ") LIMIT 1"))
            {
                while (Leser.Read())
                {
                    // Each price slot is written only when its column is not NULL; a NULL leaves
                    // the slot as it was, which is null right after the new array in
                    // Create_MultiPrint. VKPreis must not be null here.
                    if (!Leser.IsDBNull("fpPL1"))
                    {
                        this.VKPreis[0] = Leser.GetString("fpPL1").ToString();
                    }
                    if (!Leser.IsDBNull("fpPL2"))
                    {
                        this.VKPreis[1] = Leser.GetString("fpPL2").ToString();
                    }
                    if (!Leser.IsDBNull("fpPL3"))
                    {
                        this.VKPreis[2] = Leser.GetString("fpPL3").ToString();
                    }
                    if (!Leser.IsDBNull("fpPL4"))
                    {
                        this.VKPreis[3] = Leser.GetString("fpPL4").ToString();
                    }
                    if (!Leser.IsDBNull("fpPL5"))
                    {
                        this.VKPreis[4] = Leser.GetString("fpPL5").ToString();
                    }
                    if (!Leser.IsDBNull("fpPL6"))
                    {
                        this.VKPreis[5] = Leser.GetString("fpPL6").ToString();
                    }
                }
            }
        }
        #endregion Methoden
    }
}
