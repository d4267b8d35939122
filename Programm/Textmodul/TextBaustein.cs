/*
 * Edits one row of the textmodul table together with its multilingual text. A new or copied text
 * block is inserted into the database inside its constructor, with a fresh text number and ID.
 * Save later writes the remaining fields, and Discard deletes such a row again. Save and Delete
 * each wrap their statements in one transaction that is rolled back and rethrown on failure.
 * SprachTextHolen picks the best available language from a multilingual text.
 */
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Benutzerverwaltung;
using System;
using System.Text;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace Textmodul
{
    /// <summary>
    /// Klasse zur Bearbeitung eines Textbausteins.
    /// </summary>
    public class TextBaustein : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatenbankZeile
    {
        /// <summary>
        /// Der verwendete <see cref="User" />.
        /// </summary>
        public readonly User User;
        /// <summary>
        /// Der mehrsprachigen Text des Textmoduls.
        /// </summary>
        public readonly WindowsControlLibrary.SpecialControls.MehrsprachenText MehrsprachenText;
        /// <summary>
        /// Die Textnummer des Textbausteins.
        /// </summary>
        public string Nummer;
        private int? authorID;
        /// <summary>
        /// isnew and modified are set by the creating constructors and cleared by Save or Delete;
        /// isdeleted is set only by Delete.
        /// </summary>
        private bool isnew, modified, isdeleted;
        private int id = 0;

        private string code;
        private string bezeichnung;
        private DbConnection dbConn;
        /// <summary>
        /// Set only by InsertNew, so it stays null for text blocks loaded by ID.
        /// </summary>
        private LaufnummerAlpha lfdnr;

        /// <summary>
        /// Instanziiert einen neuen Textbaustein.
        /// </summary>
        /// <param name="user">Der verbundene User</param>
        public TextBaustein(User user)
        {
            this.User = user;
            dbConn = user.Datenbankverbindung;
            // Text object and row are committed together; on any failure the transaction is rolled
            // back and the exception rethrown.
            try
            {
                (dbConn).BeginTransaction();
                MehrsprachenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(true);
                InsertNew();
                (dbConn).Commit();
                
                // These values are set after InsertNew, so the inserted row has no author yet;
                // Save writes them.
                code = "";
                this.Bezeichnung = "";
                this.AuthorID = user.ID;
                isnew = true;
                modified = true;
            }
            catch (Exception)
            {
                (dbConn).Rollback();
                throw;
            }
        }

        /// <summary>
        /// Instanziiert einen neuen Textbaustein.
        /// </summary>
        public TextBaustein(TextBaustein modul)
        {
            this.User = modul.User;
            dbConn = User.Datenbankverbindung;
            try
            {
                (dbConn).BeginTransaction();
                // The copy gets its own text object, number and ID. Code, description and author
                // are taken over and written by the next Save.
                MehrsprachenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(modul.MehrsprachenText);
                InsertNew();
                code = modul.Code;
                this.Bezeichnung = modul.Bezeichnung;
                this.AuthorID = modul.AuthorID;
                (dbConn).Commit();
                this.modified = true;
                isnew = true;
        }
            catch (Exception)
            {
                (dbConn).Rollback();
                throw;
            }
        }

        /// <summary>
        /// Instanziiert einen bestehenden Textbaustein.
        /// </summary>
        /// <param name="user">Der verbundene User</param>
        /// <param name="id">der _Identifizierung_ des Textmoduls</param>
        public TextBaustein(User user, int id)
        {
            this.User = user;
            dbConn = User.Datenbankverbindung;
            this.id = id;
            int tID;
            using (DataReaderEx rd = (dbConn).getResultReaderEx(
                "SELECT aTextNr, aCode, aBezeichnung, TexteID, AuthorID FROM textmodul WHERE glTextmodulID=" + id.ToString()))
            {
                // A missing row throws; a null TexteID becomes 0 for the text object.
                if (!rd.Read())
                    throw new ApplicationException(Sprachtools.Translate("Das Textmodul konnte nicht gefunden werden"));
                this.Nummer = rd.GetString("aTextNr");
                this.Code = rd.GetString("aCode");
                this.Bezeichnung = rd.GetString("aBezeichnung");
                this.AuthorID = rd.GetNullableInt("AuthorID");
                tID = rd.GetNullsafeInt("TexteID", 0);
            }
            MehrsprachenText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(tID);
        }

        /// <summary>
        /// Ruft die _Identifizierung_ des Textmoduls ab.
        /// </summary>
        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// Ruft ab, ob der Textbaustein gelöscht wurde.
        /// </summary>
        public bool IsDeleted
        {
            get { return isdeleted; }
        }

        /// <summary>
        /// Ruft ab, ob der Datensatz ein neuer Datensatz ist.
        /// </summary>
        public bool IsNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// Ruft ab, ob der Datensatz verändert wurde.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public int? AuthorID
        {
            get { return authorID; }
            set { authorID = value; }
        }
        private void InsertNew()
        {
            // Draws the next text number and the next free ID, then inserts a row holding only ID,
            // text ID, number and author. The caller owns the transaction.
            lfdnr = new LaufnummerAlpha(NummerTyp.Textnummer, "TextModul", "aTextNr", null, true);
            Nummer = lfdnr.Nummer;
            id = dbConn.NextAvailableID("Textmodul", "glTextmodulId");
            (dbConn).InsertValues("Textmodul", new Parameter[] { 
                new Parameter("glTextModulID", id),
                new Parameter("TexteID", DbConnection.NullsafeInt(MehrsprachenText.ID)),
                new Parameter("aTextNr", Nummer),
                new Parameter("AuthorID", AuthorID)
            }
            );
        }

        /// <summary>
        /// Der Datensatz wird da er modifiziert wurde beim Speichern von der Datenbank aktualisiert.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Speichert den Datensatz
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();
                // The text is saved before the row update, so TexteID receives the text's ID as it
                // stands after that save.
                MehrsprachenText.Save();
                (dbConn).UpdateValues("textmodul", "glTextmodulID=" + id.ToString(), new Parameter[] {
                    new Parameter("aTextNr", Nummer),
                    new Parameter("TexteID", DbConnection.NullsafeInt(MehrsprachenText.ID)),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("aCode", code),
                    new Parameter("AuthorID", AuthorID)
                });
                // Only new or copied text blocks store their running number; a loaded one leaves
                // it untouched.
                if (lfdnr != null)
                    lfdnr.Save(Nummer);
                (dbConn).Commit();
                // Flags change only after the commit; after a rollback they keep their values.
                modified = false;
                isnew = false;
            }
            catch (Exception)
            {
                (dbConn).Rollback();
                throw;
            }
        }

        /// <summary>
        /// Löscht den Zugehörigen Datensatz von der Datenbank.
        /// </summary>
        public void Delete()
        {
            try
            {
                (dbConn).BeginTransaction();
                (dbConn).nonquery("delete from textmodul where glTextModulId=" + id.ToString());
                // The row is deleted before its text; both are undone together on failure.
                MehrsprachenText.Delete();
                (dbConn).Commit();
                modified = false;
                isnew = false;
                isdeleted = true;
            }
            catch (Exception)
            {
                (dbConn).Rollback();
                throw;
            }
        }

        /// <summary>
        /// Verwirft Änderungen am Datensatz.
        /// </summary>
        public void Discard()
        {
            // A new record is removed from the database, because the constructor already inserted
            // its row. A loaded record only loses its modified flag, and its fields in memory stay
            // as they are.
            modified = false;
            if (isnew)
            {
                Delete();
                return;
            }
        }

        /// <summary>
        /// Falls back step by step: an empty text set gives "", then comes the requested language,
        /// then its base language, then the tenant's language, and finally the first stored text's
        /// Rtf. The base language is found from the two parts GetSprachKürzel returns. For a
        /// language without text whose base language has one, the base language's text is returned.
        /// An empty text counts as missing at each step.
        /// </summary>
        public static string SprachTextHolen(WindowsControlLibrary.SpecialControls.MehrsprachenText mst, int SprachID)
        {
            string returnText = "";
            if (mst.Texte.Count == 0)
                return "";
            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(SprachID) && mst.SpracheVorhanden(SprachID))
                returnText = mst[SprachID];
            // SprachID 0 skips the base-language step.
            if (returnText == "" && SprachID != 0)
            {
                string[] sprachinfo = WindowsControlLibrary.Globalization.Sprache.GetSprachKürzel(SprachID);
                int dsp_sprachid = mst.GrundSprache(sprachinfo[0], sprachinfo[1]);
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(dsp_sprachid) && mst.SpracheVorhanden(dsp_sprachid))
                    returnText = mst[dsp_sprachid];
            }
            if (returnText == "")
                returnText = mst.SpracheVorhanden(WindowsControlLibrary.Mandanten.Mandant.Current.SprachID)
                    ? mst[WindowsControlLibrary.Mandanten.Mandant.Current.SprachID]
                    :
                    mst.Texte[0].Rtf;
            return returnText;
        }

    }
}
