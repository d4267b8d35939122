/*
 * Builds a DataSet whose single table lists text keys with their German text and their text in a
 * selected language. The public properties hold the filter values that FillDataSet joins into its
 * SQL: both language IDs, version, empty-field and unchanged-field fragments, search term and the
 * field to search. Daten stays null until FillDataSet has run, and each call replaces the DataSet.
 */
using System;
using System.Data;
using System.Text;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using Fenvito.Dal.Schema;

namespace Mehrsprachigkeit
{
    //--------------------------------------------
    //Auswertung nach: Ausgeb Sprache, alle Felder, 
    //Versions-Felder, nicht geänderte Felder, nur
    //leere Felder
    public class Auswertung
    {
        public Auswertung()
        {
            // This connection is stored in the field, while FillDataSet reads DbConnection.Current
            // into its own local variable.
            dbConn = DbConnection.Current;
        }

        public DataSet Daten
        {
            get { return ds; }
        }

        public int DeutschID
        {
            get { return deutschid; }
            set { deutschid = value; }
        }

        public int MandantenSpracheID
        {
            get { return mandantenspracheID; }
            set { mandantenspracheID = value; }
        }

        public int StringKeyID
        {
            get { return stringkeyID; }
            set { stringkeyID = value; }
        }
        public string Aktivesprache
        {
            get { return aktivesprache; }
            set { aktivesprache = value; }
        }

        /// <summary>
        /// Wo wird gesucht
        /// </summary>
        public string Auswahl
        {
            get { return auswahl; }
            set { auswahl = value; }
        }

        /// <summary>
        /// Filter für leere Felder
        /// </summary>
        public string LeereFelder
        {
            get { return leerefelder; }
            set { leerefelder = value; }
        }

        /// <summary>
        /// Filter für Felder in der Versionsnummer noch nicht geändert wurden
        /// </summary>
        public string Nichgeändert
        {
            get { return nichtgeändert; }
            set { nichtgeändert = value; }
        }

        /// <summary>
        /// Suchbegriff
        /// </summary>
        public string Suchbegriff
        {
            get { return suchbegriff; }
            set { suchbegriff = value; }
        }

        /// <summary>
        /// Version
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Each row gets a running number starting at 1 as ID, so the third row read has ID 3; it
        /// is not a database key.
        /// </summary>
        public void FillDataSet()
        {
            ds = new DataSet("Sprachen");
            dtk = new DataTable("Liste");
            dtk.Columns.Add("ID", typeof(int));
            dtk.Columns.Add("Schlüssel", typeof(String));
            dtk.Columns.Add("Deutsch", typeof(String));
            dtk.Columns.Add("Ausgewählte Sprache", typeof(String));

            // An empty term becomes "*"; a null term stays null.
            if (suchbegriff == "")
                suchbegriff = "*";

            String s, sSQL;
            s = "SELECT k.aKey, k.Version, s.aText, s.SprachStringID, k.StringKeyID, v.aText, v.SprachStringID ";

            // StringKey is joined twice to SprachString: alias s for the German text (deutschid),
            // alias v for the selected language (mandantenspracheID). version, leerefelder and
            // nichtgeändert are appended verbatim, so each must be empty, null or a complete
            // condition starting with "and". The text ends in "and", so a condition must always
            // follow.
            sSQL = "FROM StringKey k left join SprachString s on k.StringKeyID=s.StringKeyID " +
                "left join SprachString v on k.StringKeyID=v.StringKeyID " +
                "WHERE s.MandantenSpracheID = " + deutschid.ToString() +
                " and v.MandantenSpracheID = " + mandantenspracheID.ToString() + version +
                leerefelder + nichtgeändert + " and ";

            // Auswahl is compared with the translated labels from the field initializers, so it
            // must hold exactly one of them. Any other value appends " 1=1 ", which keeps every
            // row.
            if (auswahl == schlüssel)
                sSQL += SucheToolkit.GetSuchString(new string[] { "k.aKey" }, suchbegriff);
            else if (auswahl == deutsch)
                sSQL += SucheToolkit.GetSuchString(new string[] { "s.aText" }, suchbegriff);
            else if (auswahl == ausgewählteSprache)
                sSQL += SucheToolkit.GetSuchString(new string[] { "v.aText" }, suchbegriff);
            else if (auswahl == alleFelder)
                sSQL += SucheToolkit.GetSuchString(new string[] { "s.aText", "k.aKey", "v.aText" }, suchbegriff);
            else
                sSQL += " 1=1 ";

            int test = 1;
            DbConnection dbConn = DbConnection.Current;
            using (DataReaderEx rd = dbConn.getResultReaderEx(s + sSQL))
            {
                while (rd.Read())
                {
                    string rsehrKey = rd.GetString("aKey");
                    string rsehrSprache = rd.GetString("aText");
                    int ripsStringKey = rd.GetInt32("StringKeyID");
                    // A separate query per row reads the selected language's text for the key, so
                    // n result rows cause n further queries.
                    string rvwasPfui = dbConn.gettext("SELECT aText FROM sprachstring" +
                        " WHERE StringKeyID=" + ripsStringKey.ToString() + " AND MandantenspracheID=" + mandantenspracheID.ToString() + "");
                    dtk.Rows.Add(new object[] { test, rsehrKey, rsehrSprache, rvwasPfui });
                    test++;
                }
            }
            ds.Tables.Add(dtk);
        }

        Fenvito.Dal.Schema.StringkeyTable strktab = Fenvito.Dal.Schema.Tables.Stringkey;
        Fenvito.Dal.Schema.SprachstringTable sprstrtab = Fenvito.Dal.Schema.Tables.Sprachstring;
        Fenvito.Dal.Schema.MandantenspracheTable mandtab = Fenvito.Dal.Schema.Tables.Mandantensprache;

        DataSet ds;
        DataTable dtk;
        DbConnection dbConn;
        int deutschid;
        int mandantenspracheID;
        int stringkeyID;
        /// <summary>
        /// These labels are translated once, when the object is created.
        /// </summary>
        String alleFelder = Sprachtools.Translate("Alle Felder");
        String ausgewählteSprache = Sprachtools.Translate("Ausgewählte Sprache");
        String deutsch = Sprachtools.Translate("Deutsch");
        String schlüssel = Sprachtools.Translate("Schlüssel");
        string aktivesprache;
        string auswahl;
        string leerefelder;
        String nichtgeändert;
        string suchbegriff;
        string version;
    }
}
