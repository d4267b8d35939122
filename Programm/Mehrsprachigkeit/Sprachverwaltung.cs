using System.Data;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using Fenvito.Dal.Schema;
using WindowsControlLibrary.Base.Helper;

namespace Mehrsprachigkeit
{
    ///<summary>
    ///Sprachverwaltungsklasse für die Zugriffe auf die SQL-Datenbank zum Lesen und Schreiben.
    ///</summary>
    public class Sprachverwaltung : LockableDatensatz
    {
        private int iStringKeyID;
        Fenvito.Dal.Schema.StringkeyTable table = Fenvito.Dal.Schema.Tables.Stringkey;
        Fenvito.Dal.Schema.SprachstringTable table2 = Fenvito.Dal.Schema.Tables.Sprachstring;
        private string sAusgeSprache = "";
        private string sDeutsch = "";
        private string sSchlüssel = "";

        public override TableDefinition TableDefinition { get; } = new TableDefinition(Fenvito.Dal.Schema.Tables.Stringkey, Sprachtools.Translate("Schlüssel"),
                "k", "SELECT k.aKey FROM StringKey k LEFT JOIN sprachstring s on k.StringKeyID=s.StringKeyID");

        /// <summary>
        /// Erstellt einen neuen Schlüssel.
        /// </summary>
        public Sprachverwaltung()
        {
        }

        ///<summary>
        ///Lädt den Schlüssel mit der angegebenen Nummer und sperrt ihn.
        ///</summary>
        /// <param name="ID">Nummer des Schlüssels.</param>
        public Sprachverwaltung(int ID)
            : base(ID, true)
        {
        }

        ///<summary>
        ///ausgewählte Sprache für Anzeige in den Tabs
        ///</summary>
        public string AusgeSprache
        {
            get { return sAusgeSprache; }
            set { sAusgeSprache = value; }
        }
        ///<summary>
        ///deutsche Sprache für Anzeige in den Tabs
        ///</summary>
        public string Deutsch
        {
            get { return sDeutsch; }
            set { sDeutsch = value; }
        }

        ///<summary>
        ///Eindeutige Stringbezeichnung für den Benutzer
        ///</summary>
        public string Schlüssel
        {
            get { return sSchlüssel; }
            set { sSchlüssel = value; }
        }

        ///<summary>
        ///Schlüssel, mit dem die Datensätze in der DB eindeutig identifziert
        ///werden. (Stringkey Schlüssel)
        ///</summary>
        public int StringKeyID
        {
            get { return iStringKeyID; }
            set { iStringKeyID = value; }
        }

        ///<summary>
        ///Liefert die Parameter zum Speichern des Datensatzes.
        ///</summary>
        protected override Parameter[] GetSaveParameter()
        {
            // Both texts go to the same aText column; which one wins depends on how the base class
            // handles duplicate parameters.
            return new Parameter[]  
                { 
#pragma warning disable 618
                new Parameter(table.aKey, sSchlüssel),
                new Parameter(table.StringKeyID, iStringKeyID),
                new Parameter(table2.aText, sDeutsch),
                new Parameter(table2.aText, sAusgeSprache)
#pragma warning restore 618
                };
        }

        //Zuweisungen an die einzelnen Datenfelder der Sprachverwaltungsklasse
        //und geben diese an Eigenschaften weiter.
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            sSchlüssel = RD.GetString(table.aKey.ColumnName);
            // Both text fields read the same column, so Deutsch and AusgeSprache get the same
            // value.
            sDeutsch = RD.GetString(table2.aText.ColumnName);
            sAusgeSprache = RD.GetString(table2.aText.ColumnName);
            iStringKeyID = RD.GetInt32(table.StringKeyID.ColumnName);
        }

        /// <summary>
        /// Prüft bevor ein SQL-Speichervorgang beginnt die internen Daten vor der Übergabe an den Server.   
        /// </summary>
        /// <param name="OnlyIfModified">(Optional)</param>
        protected override void SavePrä(bool OnlyIfModified)
        {
            // IDs 0 and -1 count as no key chosen and stop the save.
            if (iStringKeyID == -1 || iStringKeyID == 0)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("falsche Eingabe"));
        }
    }
}
