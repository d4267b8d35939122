using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Optionen
{
    /// <summary>
    /// Beschreibt eine Zuordnung eine Attributes eines PPS-Objektes(Ressource, Prozeß, Material) zur Option und einer Wertzuordnungstabelle
    /// </summary>
    public class VariantenFertigungZuordnung : IDatensatz
    {
        #region Fields

        /// <summary>
        /// Der Benutzer des Programms.
        /// </summary>
        WindowsControlLibrary.Benutzerverwaltung.User user;
        DbConnection dbconn;
        ArtikelOptionsWert2 aow;
        bool ismodified = false;
        bool isnew = false;
        int ppsObjektID;
        int typID;
        int zuoID;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Private so an assignment cannot be created without user and connection.
        /// </summary>
        VariantenFertigungZuordnung()
        {
        }

        /// <summary>
        /// Ladet die Zuordnung aus der Datenbank.
        /// </summary>
        /// <param name="ID">ID der Zuordnung.</param>
        public VariantenFertigungZuordnung(int ID)
        {
            // Only the ID is stored; object ID, type and value are not loaded, so they stay 0 or
            // null.
            user = User.Current;
            dbconn = user.Datenbankverbindung;
            this.zuoID = ID;
        }

        /// <summary>
        /// Ladet die Erweiterung zur Ressource bzw Prozess aus der Datenbank
        /// </summary>
        /// <param name="AOW">Aktuell geladener Artikeloptionswert</param>
        /// <param name="ObjID">Ressource- bzw ProzessID</param>
        public VariantenFertigungZuordnung(ArtikelOptionsWert2 AOW, int ObjID)
        {
            this.aow = AOW;

            user = User.Current;
            dbconn = user.Datenbankverbindung;

            // When no row matches, the ID, object ID and type all stay 0, and a later Save updates
            // the row with ID 0.
            string sql = "SELECT * FROM variantenppszuordnung WHERE ArtikelOptionsWerteID = " + aow.ID.ToString() + " AND PPSObjektID = " + ObjID.ToString();

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(sql))
            {
              if (dr.Read())
              {
                  this.zuoID = dr.GetInt32("VariantenPPSZuordnungID");
                  this.ppsObjektID = ObjID;
                  // eTyp is read as a 16-bit value and widened to int.
                  this.typID = dr.GetInt16("eTyp");
              }
            }
        }

        /// <summary>
        /// Erstellt eine neue Zuordnung.
        /// </summary>
        /// <param name="AOW">ArtikelOptionWert, für den die Zuordnung gültig ist.</param>
        /// <param name="ID">ID des PPS-Attributes.</param>
        /// <param name="TypID">Variantenfertigungszuordnungstyp</param>
        public VariantenFertigungZuordnung(ArtikelOptionsWert2 AOW, int ID, int TypID)
        {
          user = User.Current;
          dbconn = user.Datenbankverbindung;

            // A new assignment is only held in memory; the row is created by Save, which then
            // stores the generated ID.
            this.isnew = true;
            this.ppsObjektID = ID;
            this.typID = TypID;
            this.aow = AOW;
            this.isnew = true;
            this.ismodified = true;
        }

        #endregion Constructors

        #region Properties

        public bool IsNew
        {
            get { return isnew; }
        }

        public bool Modified
        {
            get { return ismodified; }
        }

        /// <summary>
        /// ID der Zuordnung.
        /// </summary>
        public int ID
        {
            get { return zuoID; }
        }

        /// <summary>
        /// ID des zugeordnetem PPS-Objekts(Ressource,Prozeß,Material).
        /// </summary>
        public int PPSObjektID
        {
            get { return ppsObjektID; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Loescht die Zuordnung.
        /// </summary>
        public void Delete()
        {
            dbconn.nonquery("DELETE FROM variantenppszuordnung WHERE VariantenPPSZuordnungID = " + this.zuoID.ToString());
        }

        /// <summary>
        /// Vergleicht zwei Zuordnungen mit einander.
        /// </summary>
        /// <param name="Obj">Zuordnung die mit dieser Instanz verglichen wird.</param>
        /// <returns></returns>
        public override bool Equals(Object Obj)
        {
            if (Obj is VariantenFertigungZuordnung == false)
                return false;
            // Equality depends only on the ID, so two unsaved assignments, both with ID 0, count
            // as equal.
            if (((VariantenFertigungZuordnung)Obj).ID != this.ID)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The hash code is not derived from ID, so equal assignments can get different hash
            // codes and hash-based lookups may not find them.
            return base.GetHashCode();
        }

        /// <summary>
        /// Verwirft die Aenderungen an der Datenmenge der Zuordnung.
        /// </summary>
        public void Discard()
        {
            // An unsaved assignment still has ID 0, so Delete targets VariantenPPSZuordnungID = 0.
            if (isnew)
                Delete();
            isnew = false;
            ismodified = false;
        }

        /// <summary>
        /// Speichert die Datenmenge in die Datenbank.
        /// </summary>
        public void Save()
        {
            if (this.IsNew)
            {
              zuoID = dbconn.InsertValues_ID("variantenppszuordnung", new Parameter("ArtikelOptionsWerteID", aow.ID), new Parameter("PPSObjektID", ppsObjektID), new Parameter("eTyp", typID));
            }
            else
            {
              // With no linked value the foreign key is written as NULL; the insert branch needs
              // aow to be set.
              dbconn.UpdateValues("variantenppszuordnung", "VariantenPPSZuordnungID = " + zuoID.ToString(), new Parameter("ArtikelOptionsWerteID", aow == null ? null : aow.ID),
                  new Parameter("PPSObjektID", ppsObjektID), new Parameter("eTyp", typID));
            }

            isnew = false;
            ismodified = false;
        }

        /// <summary>
        /// Setzt den Modified-Status der Datenmenge auf modifiziert.
        /// </summary>
        public void SetModified()
        {
            ismodified = true;
        }

        /// <summary>
        /// Fuegt einen neuen Eintrag in die Tabelle VariantenPPSZuordnung
        /// </summary>
        /// <param name="AOWID">Artikeloptionswert</param>
        /// <param name="PPSObjektID">Variantenfertigungszuordnungsobjekt. Ressource Material oder Prozess</param>
        /// <param name="TypID">Variantenfertigungszuordnungstyp</param>
        public static void InsertEintrag(int AOWID, int PPSObjektID, int TypID)
        {
            string sql;
            // The insert lists no column names, so the three values must match the table's column
            // count and order exactly.
            sql = "INSERT INTO variantenppszuordnung VALUES(" + AOWID.ToString() + "," + PPSObjektID.ToString() + "," + TypID.ToString() + ")";
            DbConnection.Current.nonquery(sql);
        }

        #endregion Methods
    }
}
