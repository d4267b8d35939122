/*
 * Models the qualifications recorded for one personnel record and moves them to and from the
 * qualifikation table. A Qualifikation either inserts an almost empty row as soon as it is built,
 * or loads an existing row by ID; its text fields are held as ZJson values tied to the current
 * user's IsoCode. Save later writes every field back to the row, together with a duration text
 * computed from the two dates. QualifikationsListe loads all qualifications of one owner, saves
 * them in bulk and deletes all of the owner's rows. PersonalArt supplies three fixed enum-like
 * values with translated labels.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace PersonalModul
{
    /// <summary>
    /// One qualification row; its QualifikationID is fixed by the constructor that runs, and its
    /// flags tell callers whether Save is still pending.
    /// </summary>
    public class Qualifikation
    {
        // fremder Key (zu Personalbase)
        private PersonalBase personalBase;
        // aktueller Benutzer
        private User user;
        // Daten für diese Qualifikation
        private ZJson abschluss;
        private ZJson bemerkung;
        private ZJson bewertung;
        private ZJson bezeichnung;
        private ZJson qualifikationsArt;
        private ZJson qualifikationsTyp;
        /// <summary>
        /// Either date may be null; Dauer then returns an empty string.
        /// </summary>
        public ZephirDate DateBis;
        public ZephirDate DateVon;
        private bool isnew;
        private bool modified;
        private bool deleted;
        /// <summary>
        /// Comes from NextAvailableID when a row is inserted, or from the caller when an existing
        /// row is loaded.
        /// </summary>
        private int qualiID;
        private int sprachID;
        /// <summary>
        /// Only the display name of the language; Save writes SprachID, not this text.
        /// </summary>
        private string sprache;

        /// <summary>
        /// Goes through the user captured when the object was built, not through User.Current at
        /// call time.
        /// </summary>
        protected DbConnection dbConn => user.Datenbankverbindung;

        /// <summary>
        /// Inserts the database row at once, so the object has a valid QualiID before any Save.
        /// </summary>
        public Qualifikation(PersonalBase PersonalBase)
        {
            personalBase = PersonalBase;
            user = User.Current;
            InsertNew();
        }
        /// <summary>
        /// Clones each ZJson so later edits do not reach the source object. Because abschluss is
        /// already set, InsertNew keeps these values, and the copy gets a new row and ID; Sprache
        /// is not copied.
        /// </summary>
        public Qualifikation(PersonalBase PersonalBase, Qualifikation Qualifikation)
        {
            user = User.Current;
            personalBase = PersonalBase;
            DateBis = Qualifikation.DateBis;
            DateVon = Qualifikation.DateVon;
            abschluss = Qualifikation.abschluss.Clone();
            bemerkung = Qualifikation.bemerkung.Clone();
            bewertung = Qualifikation.bewertung.Clone();
            bezeichnung = Qualifikation.bezeichnung.Clone();
            qualifikationsArt = Qualifikation.qualifikationsArt.Clone();
            qualifikationsTyp = Qualifikation.qualifikationsTyp.Clone();
            sprachID = Qualifikation.SprachID;
            InsertNew();
        }
        /// <summary>
        /// Fills every field from the database; throws ApplicationException when the row cannot be
        /// read.
        /// </summary>
        public Qualifikation(PersonalBase PersonalBase, int ID)
        {
            personalBase = PersonalBase;
            user = User.Current;
            qualiID = ID;
            Laden();
        }

        public bool Deleted => deleted;
        public bool IsNew => isnew;
        public bool Modified => modified;
        public int QualiID => qualiID;
        public int SprachID { get => sprachID; set => sprachID = value; }
        public string Abschluss
        {
            get { return abschluss.GetString(); }
            // Replaces the ZJson with one built from the current user's IsoCode and the new text.
            set { abschluss = new ZJson(User.Current.IsoCode, value); }
        }
        public string Bemerkung
        {
            get { return bemerkung.GetString(); }
            // Unlike the other text setters, this one keeps the existing ZJson and updates it
            // through SetString.
            set { bemerkung.SetString(value); }
        }
        public string Bewertung
        {
            get { return bewertung.GetString(); }
            set { bewertung = new ZJson(User.Current.IsoCode, value); }
        }
        public string Bezeichnung
        {
            get { return bezeichnung.GetString(); }
            set { bezeichnung = new ZJson(User.Current.IsoCode, value); }
        }
        /// <summary>
        /// Builds a years, months, days text from DateVon to DateBis, leaving out any part that is
        /// zero.
        /// </summary>
        public string Dauer
        {
            get
            {
                if (DateBis is null || DateVon is null)
                    return "";

                int tage = 0;
                int monate = 0;
                int jahre = 0;
                string dauer = "";
                string sDauer = "";
                string yDauer = "";
                if (DateVon.Datum.Year == DateBis.Datum.Year)
                {
                    if (DateVon.Datum.Month == DateBis.Datum.Month)
                    {
                        // Same month: plain day difference, and a zero difference becomes one day.
                        // Example: the 3rd to the 10th gives 7 days, and the 5th to the 5th gives
                        // 1.
                        tage = DateBis.Datum.Day - DateVon.Datum.Day;
                        if (tage == 0)
                            tage += 1;
                    }
                    else
                    {
                        // Across months of one year: the rest of the start month plus the days of
                        // the end month, with only the full months in between counted unless the
                        // end day reaches the start day. Example: 20
                        // Jan to 5 Mar gives 31-20+5 = 16 days and 3-2 = 1 month.
                        tage = DateTime.DaysInMonth(DateVon.Datum.Year, DateVon.Datum.Month) - DateVon.Datum.Day;
                        int mfolge = DateVon.Datum.Month + 1;
                        monate = DateBis.Datum.Month - mfolge;
                        if (DateBis.Datum.Day >= DateVon.Datum.Day)
                        {
                            monate = monate + 1;
                            tage = DateBis.Datum.Day - DateVon.Datum.Day;
                        }
                        else
                            tage = tage + DateBis.Datum.Day;
                    }
                }
                else
                {
                    // Different years: the rest of the start month, the months after the start
                    // month in that year, the whole years in between and the months of the end
                    // year. Example: 15 Nov 2020 to 20 Feb 2022 gives 30-15 = 15 days, 12-12 = 0
                    // months, 1 year, then 0+2 = 2 months. Because 20 >= 15, months become 3 and
                    // days 20-15 = 5, so the text is 1 year, 3 months, 5 days.
                    tage = DateTime.DaysInMonth(DateVon.Datum.Year, DateVon.Datum.Month) - DateVon.Datum.Day;
                    int mfolge = DateVon.Datum.Month + 1;
                    monate = 12 - mfolge;
                    jahre = DateBis.Datum.Year - DateVon.Datum.Year - 1;
                    monate = monate + DateBis.Datum.Month;
                    if (DateBis.Datum.Day >= DateVon.Datum.Day)
                    {
                        monate = monate + 1;
                        tage = DateBis.Datum.Day - DateVon.Datum.Day;
                    }
                    else
                        tage = tage + DateBis.Datum.Day;
                    // Carries surplus months into years, so the month count ends between 0 and 11.
                    while (monate >= 12)
                    {
                        monate = monate - 12;
                        jahre += 1;
                    }
                }
                // Parts equal to zero stay empty, so equal dates in different years can produce an
                // empty text.
                if (tage != 0)
                    dauer = tage.ToString() + Sprachtools.Translate(" Tag(e)");
                if (monate != 0)
                    sDauer = monate.ToString() + Sprachtools.Translate(" Monat(e) ");
                if (jahre != 0)
                    yDauer = jahre.ToString() + Sprachtools.Translate(" Jahr(e) ");
                // Output order is years, months, days, each with its own translated unit.
                return yDauer + sDauer + dauer;
            }
        }
        public string QualifikationsArt
        {
            get { return qualifikationsArt.GetString(); }
            set { qualifikationsArt = new ZJson(User.Current.IsoCode, value); }
        }
        public string QualifikationsTyp
        {
            get { return qualifikationsTyp.GetString(); }
            set { qualifikationsTyp = new ZJson(User.Current.IsoCode, value); }
        }
        /// <summary>
        /// Es wird die Sprache selbst gespeichert.
        /// </summary>
        public string Sprache
        {
            get { return sprache; }
            set { sprache = value; }
        }

        /// <summary>
        /// Removes the row at once and marks the object deleted; modified is left unchanged.
        /// </summary>
        public void Delete()
        {
            dbConn.nonquery("DELETE FROM qualifikation WHERE QualifikationID=" + qualiID, System.Array.Empty<Parameter>());
            deleted = true;
            isnew = false;
        }

        /// <summary>
        /// Allocates the next QualifikationID and inserts a row holding only that ID and the owner
        /// key. It also creates empty ZJson fields, but only when abschluss is still null, which
        /// keeps the fields of a copied object.
        /// </summary>
        public void InsertNew()
        {
            IsoCode isoCode = User.Current.IsoCode;
            if (abschluss is null)
            {
                abschluss = new ZJson(isoCode);
                bemerkung = new ZJson(isoCode);
                bewertung = new ZJson(isoCode);
                bezeichnung = new ZJson(isoCode);
                qualifikationsArt = new ZJson(isoCode);
                qualifikationsTyp = new ZJson(isoCode);
            }
            dbConn.BeginTransaction_OBSOLETE();
            qualiID = dbConn.NextAvailableID("qualifikation", "QualifikationID");
            dbConn.InsertValues("qualifikation", new Parameter("QualifikationID", qualiID), 
                new Parameter(personalBase.TableDefinition.PrimaryColumnName, personalBase.ID));
            // The row exists but holds no field data yet, so both flags show that a Save is still
            // needed.
            isnew = true;
            modified = true;
            dbConn.Commit_OBSOLETE();
        }
        private void Laden()
        {
            try
            {
                // The LEFT JOIN supplies the untranslated language name as SPaSprache and yields
                // null when no language is linked.
                string sql = "SELECT q.*, sp.aSprache AS SPaSprache FROM qualifikation q LEFT JOIN sprache sp ON sp.glSprachID = q.SpracheID WHERE q.QualifikationID=" + qualiID;
                IsoCode isoCode = User.Current.IsoCode;
                using (IDataReaderEx r = dbConn.getResultReaderEx(sql, System.Array.Empty<Parameter>()))
                {
                    if (r.Read())
                    {
                        qualifikationsArt = new ZJson(isoCode, r.GetString("aQualifikationsArt"));
                        qualifikationsTyp = new ZJson(isoCode, r.GetString("aQualifikationsTyp"));
                        bezeichnung = new ZJson(isoCode, r.GetString("aBezeichnung"));
                        abschluss = new ZJson(isoCode, r.GetString("aAbschluss"));
                        bemerkung = new ZJson(isoCode, r.GetString("aBemerkung"));
                        bewertung = new ZJson(isoCode, r.GetString("aBewertung"));
                        // A NULL SpracheID is read as 0.
                        sprachID = r.GetNullsafeInt("SpracheID", 0);
                        // For users whose IsoCode is not GER, the language name is translated
                        // through the string-key tables. spst1 is the text for MandantenspracheID
                        // 1 and is matched to sprache.aSprache; spst2 is the text in the user's
                        // profile language, and IFNULL falls back to spst1 when it is missing.
                        if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(sprachID) && user.IsoCode != IsoCode.GER)
                        {
                            SpracheTable spr = new SpracheTable("s");
                            string sqlSp = "SELECT " +
                                       "IFNULL(spst2.aText,spst1.aText) AS aSprache " +
                                       " FROM stringkeysourcefiles sksf " +
                                       "JOIN sprachstringfile ssf ON ssf.FileID=sksf.FileID " +
                                       "JOIN stringkey sk ON ssf.StringKeyID=sk.StringKeyID " +
                                       $"JOIN sprachstring spst1 ON sk.StringKeyID=spst1.StringKeyID AND spst1.MandantenspracheID=1 " +
                                       $"LEFT JOIN sprachstring spst2 ON sk.StringKeyID=spst2.StringKeyID AND spst2.MandantenspracheID={user.Profile.MandSprachID} " +
                                       "JOIN sprache sp ON sp.aSprache=spst1.aText " +
                                       $"WHERE sksf.Filepath={DbTools.ValueToDBValue($"datenbank\\{spr.TableName}•{spr.aSprache.ColumnName}")} " +
                                       $"AND sp.glSprachID={sprachID}";
                            var spracheName = dbConn.getSingleColumn(sqlSp, System.Array.Empty<Parameter>());
                            // When no translation row is found, Sprache stays unset.
                            if (spracheName != null && spracheName.Count > 0)
                                Sprache = spracheName[0].ToString();
                        }
                        else
                            Sprache = r.GetNullsafeString("SPaSprache");
                        DateBis = r.GetZephirDate("dateBis");
                        DateVon = r.GetZephirDate("dateVon");
                    }
                    else
                        throw new ApplicationException(Sprachtools.Translate("Keine Datensätze gefunden!\nBitte informieren Sie Ihren Systemadministrator."));
                }
                // The flags are cleared only after a successful read.
                isnew = false;
                modified = false;
            }
            catch (Exception)
            {
                // Every failure, including the "no records" exception above, is rethrown as one
                // translated message that carries the qualification ID.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Qualifikation #{0}\" aufgetreten.", qualiID));
            }
        }
        /// <summary>
        /// Overwrites every column of the row. The stored aDauer text is computed from the dates
        /// and the active translation at the moment of saving.
        /// </summary>
        public void Save()
        {
            dbConn.UpdateValues(
                "Qualifikation",
                "QualifikationID=" + QualiID,
                new Parameter(personalBase.TableDefinition.PrimaryColumnName, DbConnection.IntToDB(personalBase.ID)),
                new Parameter("aQualifikationsArt", qualifikationsArt.JSON),
                new Parameter("aQualifikationsTyp", qualifikationsTyp.JSON),
                new Parameter("aBezeichnung", bezeichnung.JSON),
                new Parameter("aAbschluss", abschluss.JSON),
                new Parameter("aBewertung", bewertung.JSON),
                new Parameter("aBemerkung", bemerkung.JSON),
                new Parameter("SpracheID", DbConnection.NullsafeInt(SprachID)),
                new Parameter("dateVon", DateVon),
                new Parameter("dateBis", DateBis),
                new Parameter("aDauer", Dauer));
            // A saved object counts as neither new nor modified.
            modified = false;
            isnew = false;
        }
    }
    /// <summary>
    /// Holds every Qualifikation that belongs to one personnel record.
    /// </summary>
    public class QualifikationsListe
    {
        public readonly PersonalBase personalBase;
        public readonly List<Qualifikation> Liste = new List<Qualifikation>();

        public QualifikationsListe(PersonalBase PersonalBase)
        {
            personalBase = PersonalBase;
            // Each returned ID string is parsed and loaded through its own Qualifikation
            // constructor, so every entry costs one more query.
            foreach (string s in DbConnection.Current.getSingleColumn(
                "select QualifikationID from Qualifikation where " +
                personalBase.TableDefinition.PrimaryColumnName + "=" + personalBase.ID, System.Array.Empty<Parameter>()))
            {
                var Bew = new Qualifikation(personalBase, int.Parse(s));
                Liste.Add(Bew);
            }
        }

        /// <summary>
        /// Deletes all of the owner's rows in the database, but leaves Liste and each entry's
        /// Deleted flag as they were.
        /// </summary>
        public void Delete() => DbConnection.Current.nonquery("delete from qualifikation where " + personalBase.TableDefinition.PrimaryColumnName + "=" + personalBase.ID, System.Array.Empty<Parameter>());

        /// <summary>
        /// Calls Save on every entry in Liste, whatever its flags.
        /// </summary>
        public void Save()
        {
            foreach (var q in Liste)
                q.Save();
        }
    }
    /// <summary>
    /// Enum-like type for the kind of person, with an extra label that includes the article.
    /// </summary>
    public class PersonalArt : EnumWrapper
    {

        /// <summary>
        /// The third base argument is passed as null.
        /// </summary>
        public PersonalArt(int Val, string Bez, string BezeichnungMitArtikel) : base(Val, Bez, null)
        {
            this.BezeichnungMitArtikel = BezeichnungMitArtikel;
        }

        public string BezeichnungMitArtikel { get; }

        /// <summary>
        /// These static labels are translated once, when the type is first initialized, in the
        /// language active at that moment.
        /// </summary>
        public static PersonalArt Mitarbeiter = new PersonalArt(0, Sprachtools.Translate("Mitarbeiter"), Sprachtools.Translate("Der Mitarbeiter"));
        public static PersonalArt Bewerber = new PersonalArt(1, Sprachtools.Translate("Bewerber"), Sprachtools.Translate("Der Bewerber"));
        public static PersonalArt Leiharbeiter = new PersonalArt(2, Sprachtools.Translate("Fremdpersonal"), Sprachtools.Translate("Das Fremdpersonal"));
    }
}
