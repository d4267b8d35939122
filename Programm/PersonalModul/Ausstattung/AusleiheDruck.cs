/*
 * Builds the print data for a single loan and returns a form preview for it. Drucken fills a
 * DataSet with an Ausleihe table holding one row that combines loan and Ausstattung values, and a
 * schlüssel table with one row per key attached to the loan. It then hands the complete set to a
 * PreviewForm loaded with the Ausstattung mask of the PersonalModul and returns that form.
 */
using System.Data;
using FormularModul;

namespace PersonalModul.Ausstattung
{
   public class AusleiheDruck
    {
        public FormularModul.PreviewForm Drucken(Ausleihe Ausleihe)
        {
            System.Data.DataSet formulardaten = new System.Data.DataSet();

            // The table and column names defined here make up both the DataSet the preview
            // receives and the schema that may be exported below.
            DataTable Datei_Ausleihen = new DataTable("Ausleihe");
            DataColumn Spalte_A_ID = Datei_Ausleihen.Columns.Add("AusleiheID", typeof(System.Int32));
            DataColumn Spalte_A_Number = Datei_Ausleihen.Columns.Add("Nummer", typeof(System.Int32));

            DataColumn Spalte_Bezeichnung = Datei_Ausleihen.Columns.Add("Bezeichnung", typeof(System.String));
            DataColumn Spalte_Invnr = Datei_Ausleihen.Columns.Add("Inventarnummer", typeof(System.String));
            DataColumn Spalte_Sernr = Datei_Ausleihen.Columns.Add("Seriennummer", typeof(System.String));

            DataColumn Spalte_AusgeliehenAm = Datei_Ausleihen.Columns.Add("AusgeliehenAm", typeof(System.DateTime));
            DataColumn Spalte_ZurückgebenBis = Datei_Ausleihen.Columns.Add("ZurückgebenBis", typeof(System.DateTime));

            DataColumn Spalte_Bemerkungen = Datei_Ausleihen.Columns.Add("Bemerkungen", typeof(System.String));
            DataColumn Spalte_Person = Datei_Ausleihen.Columns.Add("Person", typeof(System.String));

            DataColumn Spalte_Personalnr_Bezeichnung = Datei_Ausleihen.Columns.Add("PersonalnummerBez", typeof(System.String));
            DataColumn Spalte_Personalnr = Datei_Ausleihen.Columns.Add("Personalnummer", typeof(System.String));

            DataColumn Spalte_Menge = Datei_Ausleihen.Columns.Add("Menge", typeof(System.Decimal));


            formulardaten.Tables.Add(Datei_Ausleihen);
            System.Data.DataRow ausl = Datei_Ausleihen.NewRow();

            ausl[Spalte_A_ID] = Ausleihe.ID;
            // AusleiheNr is a string and may be a supplier or customer number or empty; the column
            // is Int32, so a non-numeric value is written as DBNull.
            ausl[Spalte_A_Number] = int.TryParse(Ausleihe.AusleiheNr, out int nummer) ? nummer : System.DBNull.Value;
            ausl[Spalte_Bezeichnung] = Ausleihe.Ausstattung.Bezeichnung;
            ausl[Spalte_Invnr] = Ausleihe.Ausstattung.Inventarnummer;
            ausl[Spalte_Sernr] = Ausleihe.Ausstattung.Kennzeichen;
            // A missing date is written as DBNull, since these columns are typed DateTime.
            ausl[Spalte_AusgeliehenAm] = Ausleihe.DatumAusleihe == null ? System.DBNull.Value : Ausleihe.DatumAusleihe.Datum;
            ausl[Spalte_ZurückgebenBis] = Ausleihe.DatumRückgabefrist == null ? System.DBNull.Value : Ausleihe.DatumRückgabefrist.Datum;
            ausl[Spalte_Bemerkungen] = Ausleihe.Bemerkungen;
            ausl[Spalte_Person] = Ausleihe.Vorname + " " + Ausleihe.Nachname;
            // Only a valid PersID selects the staff label and PersNummer. Every other owner,
            // whether Fremdarbeiter, supplier, customer, user or none, gets the Fremdarbeiter
            // label and LeiharbNummer.
            ausl[Spalte_Personalnr_Bezeichnung] = DatabaseLibrary.Base.DatensatzToolkit.IsValidID(Ausleihe.PersID) ? "Personalnummer" : "Fremdarbeiternummer";
            ausl[Spalte_Personalnr] = DatabaseLibrary.Base.DatensatzToolkit.IsValidID(Ausleihe.PersID) ? Ausleihe.PersNummer : Ausleihe.LeiharbNummer;
            // The printed quantity is Restmenge, not Gesamtmenge.
            ausl[Spalte_Menge] = Ausleihe.Restmenge;
            Datei_Ausleihen.Rows.Add(ausl);

            var schlüsselTable = new System.Data.DataTable("schlüssel");
            var schlüsselIDColumn = schlüsselTable.Columns.Add("SchlüsselID", typeof(int));
            var schlüsselNrColumn = schlüsselTable.Columns.Add("SchlüsselSNR", typeof(string));
            var schlüsselChargeColumn = schlüsselTable.Columns.Add("SchlüsselCN", typeof(string));
            var schlüsselStatusColumn = schlüsselTable.Columns.Add("SchlüsselStatus", typeof(string));
            var schlüsselBezColumn = schlüsselTable.Columns.Add("SchlüsselBezeichnung", typeof(string));
            var schlüsselTypColumn = schlüsselTable.Columns.Add("SchlüsselTyp", typeof(string));

            formulardaten.Tables.Add(schlüsselTable);
            // When Tools.bExportDataSets is set, the schema is written before the key rows are
            // added, so it covers the structure of both tables.
            if (FormularModul.Tools.bExportDataSets)
                formulardaten.WriteXmlSchema(System.IO.Path.Combine(FormularModul.Tools.DSExportPath, "ausleihe.xml"));

            // Schlüssel filters the Ausstattung's keys down to this loan's ID, so a loan without
            // keys leaves the table empty.
            foreach (var schlüssel in Ausleihe.Schlüssel)
            {
                System.Data.DataRow schlüsselRow = schlüsselTable.NewRow();
                schlüsselRow[schlüsselIDColumn] = schlüssel.ID;
                schlüsselRow[schlüsselNrColumn] = schlüssel.Seriennummer;
                schlüsselRow[schlüsselChargeColumn] = schlüssel.Charge;
                schlüsselRow[schlüsselStatusColumn] = schlüssel.KompletterStatusString;
                schlüsselRow[schlüsselBezColumn] = schlüssel.Bezeichnung;
                schlüsselRow[schlüsselTypColumn] = schlüssel.Typ;
                schlüsselTable.Rows.Add(schlüsselRow);
            }

            // An empty field list is passed to Laden, and the preview is given the complete
            // DataSet with the database login flag set before loading.
            System.Collections.ArrayList MaskenFelder = new System.Collections.ArrayList();
            FormularModul.PreviewForm Vorschau = new FormularModul.PreviewForm();
            Vorschau.DataSet = formulardaten;
            Vorschau.DatenbankAnmeldung = true;
            Vorschau.KomplettesDataSet = true;
            Vorschau.Laden(FormularModul.ModulNummer.PersonalModul, FormularModul.Formularmasken.Maske.Ausstattung, FormularModul.Formularmasken.SubMaske.Union, 0, null, -1, 0, false, true, MaskenFelder);

            return Vorschau;
        }
    }
}
