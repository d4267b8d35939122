/*
 * Reads and writes rows of the quellenkategorien table, one category per instance, and builds
 * lists of such instances. An instance made with an ID loads its row at once. One made without an
 * ID is inserted on its first Speichern, and later calls update it. Every insert or update runs in
 * a transaction and then copies the category's interval to all categories whose place has the same
 * place name, so places sharing a name keep one interval. Database errors are rethrown as
 * ApplicationException with a translated message, and the original exception is not kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Stammdaten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;

namespace FiBuModul.Steuerschlüssel.Quellensteuerschlüssel
{
    public class QuellenSteuerschlüsselKategorie
    {
        private DbConnection dbConn;
        /// <summary>
        /// True only after the parameterless constructor, and Speichern clears it after a
        /// successful insert. It decides between insert and update.
        /// </summary>
        public bool Isnew;
        /// <summary>
        /// Gates the place-name lookup in the OrtID setter. Speichern resets it after an update and
        /// after any failure, but nothing here sets it to true, so callers must set it before
        /// assigning OrtID if they want Ortsbezeichnung refreshed.
        /// </summary>
        public bool Ismodified;
        private Base.Abrechnungsintervall qStintervall;
        private bool dienstleistung;
        private decimal steuersatz;
        private int ortID;
        private int qStID;
        private int qStKategorieID;
        private int qStNummer;
        private string bezeichnung;
        private string nummer;
        private string ortsbezeichnung;
        public SchlüsselArt Schlüsselart = SchlüsselArt.QuellensteuerGwSt;

        /// <summary>
        /// Marks the instance as new, so the first Speichern inserts a row and takes the generated
        /// ID.
        /// </summary>
        public QuellenSteuerschlüsselKategorie()
        {
            dbConn = DbConnection.Current;
            Isnew = true;
            ortID = 0;
        }
        /// <summary>
        /// Loads the row immediately and leaves Isnew false, so Speichern will update this row. It
        /// throws if the ID does not exist.
        /// </summary>
        public QuellenSteuerschlüsselKategorie(int ID)
        {
            dbConn = DbConnection.Current;
            qStKategorieID = ID;
            Laden();
        }

        #region Properties
        public Base.Abrechnungsintervall QStintervall
        {
            get 
            {
                // Falls back to bimonthly when no interval was set, so a category saved without a
                // chosen interval stores Zweimonatlich. Einfügen and Speichern read this property,
                // which fills the field before SpeichernIntervall uses it.
                if (qStintervall == null) 
                {
                    qStintervall = Base.Abrechnungsintervall.Zweimonatlich;
                }
                return qStintervall; 
            }
            set { qStintervall = value; }
        }
        public bool Dienstleistung
        {
            get { return dienstleistung; }
            set { dienstleistung = value; }
        }
        public decimal Steuersatz
        {
            get { return steuersatz; }
            set { steuersatz = value; }
        }
        public int ID
        {
            get { return qStKategorieID; }
            set { qStKategorieID = value; }
        }
        public int OrtID
        {
            get { return ortID; }
            set 
            {
                ortID = value;
                // The lookup is skipped while loading because Ismodified is false then, and Laden
                // sets Ortsbezeichnung from the join right after OrtID anyway.
                if (DatensatzToolkit.IsValidID(ortID) && Ismodified)
                {
                    ortsbezeichnung = new Stammdaten.Orte.Ort(ortID).Ortsname;
                }
            }
        }
        public int QStID
        {
            get { return qStID; }
            set { qStID = value; }
        }
        public int QStNummer
        {
            get { return qStNummer; }
            set { qStNummer = value; }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        public string Nummer
        {
            get { return nummer; }
            set { nummer = value; }
        }
        public string Ortsbezeichnung
        {
            get { return ortsbezeichnung; }
            set { ortsbezeichnung = value; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Inserts the row, stores the generated ID and spreads the interval in one transaction. On
        /// any error the transaction is rolled back and a generic message is thrown.
        /// </summary>
        private void Einfügen()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                qStKategorieID = dbConn.InsertValues_ID("quellenkategorien", new Parameter[7] 
                {
                    new Parameter("ePeriodenintervallQSt", QStintervall),
                    new Parameter("bDienstleistung", dienstleistung), 
                    new Parameter("Nummer", DbConnection.NullsafeString(nummer)), 
                    new Parameter("fpSteuersatz", steuersatz), 
                    new Parameter("QStID", DbConnection.NullsafeInt(qStID)), 
                    new Parameter("aBezeichnung", bezeichnung), 
                    new Parameter("OrtID", ortID)
                });
                SpeichernIntervall();
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Einfügen in die Tabelle Quellenkategorien aufgetreten."));   
            }
        }
        /// <summary>
        /// The WHERE condition on o.aOrt means categories without a place never match, even though
        /// the join is a LEFT JOIN. Null arguments become empty strings, so they match only stored
        /// empty values. Any non-null scalar from the query counts as a duplicate.
        /// </summary>
        public bool ExistiertDuplikat(bool Dienstleistung, string Ortsname, string Bezeichnung, string Nummer)
        {
            bool erg = false;
            // The service flag is written into the SQL as the literal 1 or 0, and the text fields
            // are passed as parameters.
            string sql = "SELECT qk.* FROM quellenkategorien qk LEFT JOIN ort o ON o.OrtID = qk.OrtID WHERE qk.bDienstleistung = " + (Dienstleistung ? "1" : "0") + " AND qk.aBezeichnung = @Bezeichnung AND o.aOrt = @Ortsname AND qk.Nummer = @Nummer";

            if (dbConn.getScalar(sql,
                new Parameter("@Bezeichnung", Bezeichnung ?? ""),
                new Parameter("@Ortsname", Ortsname ?? ""),
                new Parameter("@Nummer", Nummer ?? "")) != null) { erg = true; }
            return erg;
        }
        public void Laden()
        {
            try
            {
                // Joins the place name and the linked tax key's number so a single query fills
                // every field.
                string sql = "SELECT qk.*, o.aOrt, s.Nummer AS QStNummer FROM quellenkategorien qk LEFT JOIN ort o ON o.OrtID = qk.OrtID LEFT JOIN steuerschluessel s ON s.SteuerschluesselID = qk.QStID WHERE qk.QuellenkategorieID=" + qStKategorieID.ToString();
                using (IDataReaderEx reader = dbConn.getResultReaderEx(sql))
                {
                    // This exception is caught by the surrounding catch and replaced by the outer
                    // message, so callers see only that one.
                    if (!reader.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Quellenkategorie #{0} aufgetreten.", qStKategorieID));
                    }
                    QStintervall = Base.Abrechnungsintervall.GetByID(reader.GetInt32("ePeriodenintervallQSt"));
                    Dienstleistung = reader.GetBoolean("bDienstleistung");
                    QStID = reader.GetNullsafeInt("QStID", 0);
                    // Null place and tax-key IDs become 0.
                    OrtID = reader.GetNullsafeInt("OrtID", 0);
                    Bezeichnung = reader.GetString("aBezeichnung");
                    Ortsbezeichnung = reader.GetNullsafeString("aOrt");
                    Nummer = reader.GetNullsafeString("Nummer");
                    Steuersatz = reader.GetNullsafeDecimal("fpSteuersatz");
                    // Comes from steuerschluessel.Nummer through QStID and is 0 when no key is
                    // linked.
                    QStNummer = reader.GetNullsafeInt("QStNummer", 0);
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der QuellenkategorieID #{0} aufgetreten.",qStKategorieID));
            }
        }
        /// <summary>
        /// Deletes only this category's row by ID. The instance keeps its fields and flags
        /// afterwards.
        /// </summary>
        public void Löschen()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("delete from quellenkategorien where QuellenkategorieID=" + qStKategorieID.ToString());
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der QuellenkategorieID #{0} aufgetreten.",qStKategorieID));
            }
        }
        public void Speichern()
        {
            try
            {
                if (Isnew)
                {
                    Einfügen();
                    // Cleared after the insert so the next call updates the row under the newly
                    // generated ID.
                    Isnew = false;
                }
                else
                {
                    dbConn.BeginTransaction_OBSOLETE();
                    // Writes the same seven columns as Einfügen, keyed by the current ID.
                    dbConn.UpdateValues("quellenkategorien", "QuellenkategorieID = " + qStKategorieID.ToString(), new Parameter[7]
                        {
                            new Parameter("ePeriodenintervallQSt", QStintervall),
                            new Parameter("bDienstleistung", dienstleistung), 
                            new Parameter("Nummer", DbConnection.NullsafeString(nummer)), 
                            new Parameter("fpSteuersatz", steuersatz), 
                            new Parameter("QStID", DbConnection.NullsafeInt(qStID)), 
                            new Parameter("aBezeichnung", bezeichnung), 
                            new Parameter("OrtID", ortID)
                        });
                    SpeichernIntervall();
                    dbConn.Commit_OBSOLETE();
                    Ismodified = false;
                }
            }
            catch (Exception)
            {
                // Ismodified is cleared on failure too, so after a failed save the OrtID setter
                // stops refreshing the place name until a caller sets it again.
                Ismodified = false;
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Anlegen der Quellenkategorie #{0} aufgetreten.",qStKategorieID));
            }
        }
        /// <summary>
        /// Finds every Ort row whose name equals this category's Ortsbezeichnung and sets this
        /// category's interval on all categories of those places, this one included. It matches by
        /// name, not by ortID. If no place has that name, nothing is updated. It runs inside the
        /// caller's open transaction.
        /// </summary>
        private void SpeichernIntervall()
        {
            try
            {
                //Intervall bei allen Kategorien des gleichen Ortes aktualisieren
                string sql = "";
                bool ergliste = false;
                using (DatabaseLibrary.IDataReaderEx reader = dbConn.getResultReaderEx("SELECT DISTINCT o.OrtID"
                + "  FROM Ort o WHERE o.aOrt = @Ortsbezeichnung", new Parameter("@Ortsbezeichnung", ortsbezeichnung ?? "")))
                {
                    while (reader.Read())
                    {
                        if (!ergliste)
                        {
                            ergliste = true;
                            // Builds an IN list. For places 3 and 7 the text becomes "(3,7" and
                            // then "(3,7)" after the loop.
                            sql = sql + "(" + reader.GetInt32("OrtID").ToString();
                        }
                        else
                        {
                            sql = sql + "," + reader.GetInt32("OrtID").ToString();
                        }
                    }
                }
                if (ergliste) { sql = sql + ")"; }

                if (ergliste)
                {
                    // Reads the field directly. It is not null here because the caller's Parameter
                    // already went through the QStintervall getter.
                    dbConn.nonquery("UPDATE quellenkategorien SET ePeriodenintervallQSt = "
                    + qStintervall.ID.ToString() + " WHERE OrtID IN " + sql);
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// The text returned by OrtIDListeAusgeben is appended straight after k.OrtID, so it must
        /// be a complete condition fragment. LIMIT 1 without ORDER BY takes whichever matching row
        /// the database returns first. With no match, or a null list, the result is bimonthly.
        /// </summary>
        public static Base.Abrechnungsintervall IntervallLaden(int OrtID)
        {
            Base.Abrechnungsintervall interv = Base.Abrechnungsintervall.Zweimonatlich;
            string sql = "SELECT k.ePeriodenintervallQSt FROM quellenkategorien k"
            + " WHERE k.OrtID" + FiBuModul.AuswertungsAufbau.Quellensteuer.QStPosition.OrtIDListeAusgeben(OrtID) + " LIMIT 1";
                
            IList lst = DbConnection.Current.getSingleColumn_Int32(sql);
            if (lst != null && lst.Count > 0)
            {
                interv = Base.Abrechnungsintervall.GetByID((int)lst[0]);
            }
            return interv;
        }
        /// <summary>
        /// Reads only the IDs and lets the ID constructor load each row, so N categories cost one
        /// query plus N Laden queries.
        /// </summary>
        public static List<QuellenSteuerschlüsselKategorie> QuellenkategorienLaden()
        {
            DbConnection db = DbConnection.Current;
            List<QuellenSteuerschlüsselKategorie> lst = new List<QuellenSteuerschlüsselKategorie>();
            try
            {
                string sql = "SELECT QuellenkategorieID FROM quellenkategorien";

                using (IDataReaderEx reader = db.getResultReaderEx(sql))
                {
                    while (reader.Read())
                    {
                        QuellenSteuerschlüsselKategorie q = new QuellenSteuerschlüsselKategorie(reader.GetInt32("QuellenkategorieID"));
                        lst.Add(q);
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Quellenkategorie ist aufgetreten."));
            }
            return lst;
        }
        public static List<QuellenSteuerschlüsselKategorie> QuellenkategorienLadenOrt(Stammdaten.Orte.Ort Ort)
        {
            DbConnection db = DbConnection.Current;
            List<QuellenSteuerschlüsselKategorie> lst = new List<QuellenSteuerschlüsselKategorie>();
            try
            {
                // Filters by place name, not OrtID, so categories of every Ort row with that name
                // are returned. A null name is sent as an empty string.
                string sql = "SELECT qk.QuellenkategorieID FROM quellenkategorien qk JOIN ort o ON o.OrtID = qk.OrtID AND o.aOrt = @Ortsname";
                using (IDataReaderEx reader = db.getResultReaderEx(sql, new Parameter("@Ortsname", Ort.Ortsname ?? "")))
                {
                    while (reader.Read())
                    {
                        QuellenSteuerschlüsselKategorie q = new QuellenSteuerschlüsselKategorie(reader.GetInt32("QuellenkategorieID"));
                        lst.Add(q);
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Quellenkategorie ist aufgetreten."));
            }
            return lst;
        }
        public static List<QuellenSteuerschlüsselKategorie> QuellenkategorienLadenQStSchlüssel(int QStID, bool FreieKategorien, string Ortsname)
        {
            DbConnection db = DbConnection.Current;
            List<QuellenSteuerschlüsselKategorie> lst = new List<QuellenSteuerschlüsselKategorie>();
            try
            {
                string sql = "";
                // With FreieKategorien the QStID argument is ignored and the result is the named
                // place's categories that have no tax key yet. Otherwise Ortsname is ignored and
                // only categories linked to that QStID are returned.
                if (FreieKategorien)
                {
                    sql = "SELECT qk.QuellenkategorieID FROM quellenkategorien qk JOIN ort o ON o.OrtID = qk.OrtID AND o.aOrt = @Ortsname WHERE qk.QStID IS NULL";
                }
                else
                {
                    sql = "SELECT QuellenkategorieID FROM quellenkategorien WHERE QStID = " + QStID.ToString();
                }
                // The @Ortsname parameter is passed in both branches, and only the first branch's
                // SQL uses it.
                using (IDataReaderEx reader = db.getResultReaderEx(sql, new Parameter("@Ortsname", Ortsname ?? "")))
                {
                    while (reader.Read())
                    {
                        QuellenSteuerschlüsselKategorie q = new QuellenSteuerschlüsselKategorie(reader.GetInt32("QuellenkategorieID"));
                        lst.Add(q);
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Quellenkategorie ist aufgetreten."));
            }
            return lst;
        }
        #endregion
    }
}
