/*
 * Stores project diary entries in the ProjektTagebuchEintrag table, with each entry tied to one
 * Projekt. An instance is built for a project and connection, then filled either by Load from an
 * existing row or by setting properties with IsNew true. Save inserts or updates that row. The
 * Delete overloads and Save each run inside a connection transaction and roll back on failure. The
 * static Kopieren copies all entries of one project to another without an instance.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

 
namespace ProjektModul.ProjektTagebuch
{
    public class ProjektTagebucheintrag : IDatensatz, IDatabaseRow
    {
        public string Name { get; set; } = string.Empty;
        public ZephirDate DateEintrag { get; set; }
      
        public bool IsNew { get; set; }
        public bool Modified { get; set; }
        public int ID { get { return projektTagebuchEintragID; } }
        public int TagebuchEintragTypID { get; set; }
        public int UserID { get; set; }
        private string beschreibung = string.Empty;
        /// <summary>
        /// Both the getter and the setter pass the text through
        /// RichTextConverter.ConvertToRtfIfNot, so plain text from the database or a caller comes
        /// out as RTF.
        /// </summary>
        public string Beschreibung
        {
            get { return RichTextConverter.ConvertToRtfIfNot(beschreibung); }
            set { beschreibung = RichTextConverter.ConvertToRtfIfNot(value); }


        }
        public Projekt zugehörigesProjekt;

        private readonly DbConnection dbConn;

        public int projektTagebuchEintragID;
        /// <summary>
        /// UserID starts as the current user, so a new entry is credited to whoever creates it;
        /// Load overwrites it with the stored author.
        /// </summary>
        public ProjektTagebucheintrag(Projekt Projekt, DbConnection DBConn)
        {
            this.zugehörigesProjekt = Projekt;
            this.dbConn = DBConn;
            this.UserID = User.Current.ID;
        }
        #region IDatensatz
        /// <summary>
        /// Removes every row whose ProjektID matches the owning project, not only this entry, and
        /// does nothing when the project's Nummer is empty. Any error is rethrown as a translated
        /// generic message after rollback.
        /// </summary>
        public void Delete()
        {
            if (this.zugehörigesProjekt.Nummer == "")
                return;
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                this.dbConn.DeleteMultipleRows("ProjektTagebuchEintrag", "ProjektID = " + this.zugehörigesProjekt.ID.ToString() + "");
                this.Modified = false;
                this.IsNew = false;
                this.dbConn.Commit_OBSOLETE();
            }
            catch
            {
                this.dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("Beim Löschen des Tagebuchs ist ein Fehler aufgetreten."));
            }
        }
        /// <summary>
        /// Deletes the row with the given ID, which need not be this instance's ID, under the same
        /// Nummer guard and transaction handling as Delete().
        /// </summary>
        public void Delete(int ID)
        {
            if (this.zugehörigesProjekt.Nummer == "")
                return;
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                this.dbConn.DeleteRow("ProjektTagebuchEintrag", "ProjektTagebuchEintragID = " + ID.ToString() + "");
                this.dbConn.Commit_OBSOLETE();
            }
            catch
            {
                this.dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("Beim Löschen des Tagebuchs ist ein Fehler aufgetreten."));
            }
        }

        /// <summary>
        /// Matches on both the entry ID and the owning project's ID, so an entry from another
        /// project is not read. If no row matches, the fields stay as they were, but IsNew and
        /// Modified are still cleared.
        /// </summary>
        public void Load(int ID)
        {
            using (IDataReaderEx reader = this.dbConn.getResultReaderEx("Select * from ProjektTagebuchEintrag where ProjektTagebuchEintragID= " + ID.ToString() + " and ProjektID= " + this.zugehörigesProjekt.ID.ToString(), new Parameter[0]))
            {
                while (reader.Read())
                {
                    this.projektTagebuchEintragID = reader.GetNullsafeInt("ProjektTagebuchEintragID", 0);
                    this.Name=reader.GetNullsafeString("aName");
                    this.Beschreibung = reader.GetNullsafeString("aBeschreibung");
                    // DateEintrag is a ZephirDate, so the DateTime from the reader is converted
                    // when it is assigned.
                    this.DateEintrag = reader.GetDateTime("dateDatum");
                    this.TagebuchEintragTypID = reader.GetNullsafeInt("ProjektTagebuchEintragTypID", 0);
                    this.UserID = reader.GetNullsafeInt("UserID", 0);
                }
            }
            this.IsNew = false;
            this.Modified = false;
        }

        /// <summary>
        /// Only clears the Modified flag. Property values already changed in memory are not
        /// reloaded.
        /// </summary>
        public void Discard()
        {
            this.Modified = false;
        }
        /// <summary>
        /// A locked project (Sperre) is rejected before any transaction starts.
        /// </summary>
        public void Save()
        {
            if (this.zugehörigesProjekt.Sperre)
                throw new Exception(Sprachtools.Translate("Der Inhalt des Tagebuchs kann nicht verändert werden, da das zugehörige Projekt gesperrt ist."));

            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                string where = "";
                if (this.IsNew)
                {
                    // On insert the generated key is written back into projektTagebuchEintragID,
                    // so later saves of this instance take the update branch.
                    this.projektTagebuchEintragID = this.dbConn.InsertValues_ID("ProjektTagebuchEintrag", new Parameter[] { new Parameter("ProjektID", this.zugehörigesProjekt.ID), new Parameter("aName", this.Name), new Parameter("aBeschreibung", this.Beschreibung), new Parameter("dateDatum", this.DateEintrag), new Parameter("ProjektTagebuchEintragTypID", this.TagebuchEintragTypID), new Parameter("UserID", this.UserID) });
                }
                else
                {
                    where = "ProjektID = " + this.zugehörigesProjekt.ID.ToString() + " and ProjektTagebuchEintragID = " + this.projektTagebuchEintragID + "";
                    // The update repeats the ProjektID condition, so the row is changed only if it
                    // belongs to the owning project.
                    this.dbConn.UpdateValues("ProjektTagebuchEintrag", where, new Parameter("aName", this.Name), new Parameter("aBeschreibung", this.Beschreibung), new Parameter("dateDatum", this.DateEintrag), new Parameter("ProjektTagebuchEintragTypID", this.TagebuchEintragTypID), new Parameter("UserID", this.UserID));
                }
                this.IsNew = false;
                this.Modified = false;
                this.dbConn.Commit_OBSOLETE();
            }
            catch
            {
                this.dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("Es ist ein Fehler beim Speichervorgang aufgetreten"));
            }
        }

        #endregion
        #region IDatabaseRow
        public void SetModified()
        {
            this.Modified = true;
        }
        #endregion
        #region allgemeine Datenbank-Methoden
        /// <summary>
        /// Reads every entry of ProjektIDAlt through DbConnection.Current and inserts a copy under
        /// ProjektIDNeu, with each date moved by Zeitverschiebung. For example, a two-day TimeSpan
        /// moves an entry dated Monday 10:00 to Wednesday 10:00. The copy runs without a
        /// transaction.
        /// </summary>
        public static void Kopieren(int ProjektIDAlt, int ProjektIDNeu, TimeSpan Zeitverschiebung)
        {
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("Select * from ProjektTagebuchEintrag where  ProjektID= " + ProjektIDAlt.ToString(), new Parameter[0]))
            {
                while (reader.Read())
                {
                    DbConnection.Current.InsertValues("ProjektTagebuchEintrag", new Parameter[] { new Parameter("ProjektID", ProjektIDNeu), new Parameter("aName", reader.GetNullsafeString("aName")), new Parameter("aBeschreibung", reader.GetNullsafeString("aBeschreibung")), new Parameter("dateDatum", reader.GetDateTime("dateDatum").Add(Zeitverschiebung)), new Parameter("ProjektTagebuchEintragTypID", reader.GetNullsafeInt("ProjektTagebuchEintragTypID", 0)), new Parameter("UserID", reader.GetNullsafeInt("UserID", 0)) });
                }
            }
        }
        #endregion
    }
}
