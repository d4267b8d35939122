/*
 * Holds one row of the versenderadresse table and loads, saves and deletes it through the current
 * database connection. An instance built from an ID reads the row at once and gets a row locker.
 * Instances built without an ID have no locker and start as new and modified. Delete first takes
 * the edit lock through QueryEditmode, which may re-read the row. Save inserts or updates inside a
 * transaction, and when Standard is set it clears that flag on every other row. The IsNew and
 * Modified flags are cleared only after a successful commit or by Discard.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using DatabaseLibrary;
using Tools;
using DatabaseLibrary.Base;

using WindowsControlLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{
	public class Versenderadresse : IDatensatz,ILockableDatensatz
	{
		int adresseID;
		string strasse;
		string plz;
		string beladestelle;
		string nummer;
		bool standard;
        bool deleted;
        bool ismodified;
        bool isnew;

        DatabaseLibrary.DbConnection dbconn;
        /// <summary>
        /// Edit lock for the loaded row. It stays null for new instances, and then QueryEditmode
        /// returns false and LeaveEditmode does nothing.
        /// </summary>
        private global::WindowsControlLibrary.Base.Helper.DataRowLocker rowVersionInfo;		

		public Versenderadresse() 
		{
			
            this.dbconn = DatabaseLibrary.DbConnection.Current;
            
            this.isnew = true;
            this.ismodified = true;
		}
		
		/// <summary>
		/// Loads the row at once, so a missing row or any read error throws ApplicationException
		/// before the locker is created.
		/// </summary>
		public Versenderadresse(int ID) 
		{

			this.adresseID = ID;
            this.dbconn = DatabaseLibrary.DbConnection.Current;
            this.Load(this.adresseID);
			

            this.rowVersionInfo = CreateDataRowLocker();
		}

        public Versenderadresse(string Strasse, string PLZ, string Beladestelle, string Nummer,bool Standard)
        {
			
            this.dbconn = DatabaseLibrary.DbConnection.Current;

            this.strasse = Strasse;
            this.plz = PLZ;
            this.beladestelle = Beladestelle;
            this.nummer = Nummer;
            this.standard = Standard;
            this.isnew = true;
            this.ismodified = true;
        }

		
        #region Gettter/Setter
		public bool Deleted
		{
			get{ return deleted;}
		}
		public bool Editiermodus
		{
			get{ return this.rowVersionInfo.Editiermodus;}
		}
		public int ID
		{
			get 
			{ 
				
                return this.adresseID; 
			}
			
		}
		public bool IsNew
		{
			get{ return this.isnew;}
		}
		public bool Modified
		{
			get{ return this.ismodified;}
		}
		public string Strasse
		{
			get {return this.strasse;}
			set {this.strasse = value;}
		}
		public string PLZ
		{
			get {return this.plz;}
			set {this.plz = value;}
		}
		public string Beladestelle
		{
			get {return this.beladestelle;}
			set {this.beladestelle = value;}
		}
		public string Nummer
		{
			get {return this.nummer;}
			set {this.nummer = value;}
		}
        public bool Standard
        {
            get { return this.standard; }
            set { this.standard = value; }
        }
		#endregion

        /// <summary>
        /// Returns a locker for the versenderadresse row keyed by VersenderadresseID when a current
        /// user exists or the ID is nonzero, otherwise null.
        /// </summary>
        public DataRowLocker CreateDataRowLocker()
        {
            if (global::WindowsControlLibrary.Benutzerverwaltung.User.Current != null || this.adresseID != 0)
               return  new DataRowLocker(global::WindowsControlLibrary.Benutzerverwaltung.User.Current, "versenderadresse", "VersenderadresseID", this.adresseID);
            else
               return null;
            
        }
        public void Delete()
		{
            // Called outside the try, so a lock held by another user surfaces with its own message
            // rather than the generic delete error.
            this.QueryEditmode();
            try
			{
                // Any Sendung3 row that still references this address blocks the delete: a warning
                // is shown, Deleted stays false and nothing is removed.
                IList l_Sendungen = this.dbconn.getmore("SELECT sendung3id FROM Sendung3 WHERE VersenderadresseID=" + this.adresseID.ToString());
                if (l_Sendungen != null && l_Sendungen.Count != 0)
                {
                    Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Versenderadresse konnte nicht gelöscht werden, da sie noch verwendet ist."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.deleted = false;
                    return;
                }
                    this.dbconn.nonquery("DELETE FROM versenderadresse WHERE VersenderadresseID=" + this.adresseID.ToString());
				this.deleted = true;
			}
			catch(ApplicationException) 
			{
				// Only ApplicationException from the queries is caught and rethrown with a fixed
				// message; other exception types pass through unchanged.
				this.deleted=false;
					throw new ApplicationException(Sprachtools.Translate("Die Versenderadresse konnte nicht gelöscht werden."));
			}
		}

		
		public void LeaveEditmode()
		{
            if (this.rowVersionInfo != null)
                this.rowVersionInfo.LeaveEditmode();
		}

		
		#region DB und Sonstiges
		private void Load(int ID)
		{
			try
			{
				using(IDataReaderEx dr=this.dbconn.getResultReaderEx("SELECT * FROM versenderadresse WHERE VersenderadresseID="+ID.ToString()))
				{
					
					if(!dr.Read()) 
					{
						throw(new ApplicationException(Sprachtools.Translate("Die Versenderadresse konnte nicht gefunden werden.")));
					}
					
					this.adresseID = ID;
                    this.strasse = dr.GetString("aStrasse");
                    this.plz = dr.GetString("aPLZ");
                    this.nummer = dr.GetString("aNummer");
                    this.beladestelle = dr.GetString("aBeladestelle");
                    this.standard = dr.GetBoolean("bStandard");
				}				
			}
			catch(Exception)
			{
				// Replaces every failure, including the not-found message thrown above, with one
				// generic load error.
				throw(new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Adresse aufgetreten")));
			}
		}

		public bool QueryEditmode()
		{
            try
            {
                if (this.rowVersionInfo == null)
                    return false;

                // When the locker returns true, the fields are re-read from the database before
                // that true is returned.
                bool reload = this.rowVersionInfo.QueryEditmode();

                if (reload)
                    this.Load(this.ID);

                return reload;
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException exp)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Die Versenderadresse kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", exp.User.VollName));
            }
		}

		
		/// <summary>
		/// Only clears the flags; the field values are not restored from the database.
		/// </summary>
		public void Discard()
		{
			ismodified = false;
			isnew = false;
		}

		public void Save()
		{
			try
			{
                // The insert or update, the Standard reset and the commit share one transaction,
                // so a failure in any step rolls all of them back.
                dbconn.BeginTransaction_OBSOLETE();
				if(isnew) 
				{
					this.adresseID = this.dbconn.InsertValues_ID(
                        "versenderadresse",
						new DatabaseLibrary.Parameter("aStrasse", this.strasse),
                        new DatabaseLibrary.Parameter("aPLZ", this.plz),
                        new DatabaseLibrary.Parameter("aBeladestelle", this.beladestelle),
                        new DatabaseLibrary.Parameter("aNummer", this.nummer),
                        new DatabaseLibrary.Parameter("bStandard", this.standard)
						);
				}
				else
				{
					this.dbconn.UpdateValues(
                        "versenderadresse",
						"VersenderadresseID=" + this.adresseID.ToString(),
						new DatabaseLibrary.Parameter("aStrasse", this.strasse),
                        new DatabaseLibrary.Parameter("aPLZ", this.plz),
						new DatabaseLibrary.Parameter("aBeladestelle", this.beladestelle),
                        new DatabaseLibrary.Parameter("aNummer", this.nummer),
						new DatabaseLibrary.Parameter("bStandard", this.standard)
						);
				}
                // Clears bStandard on every other row. For example, saving ID 5 as standard runs
                // the update with versenderadresseID<>5, which relies on the key that the insert
                // above has just returned.
                if (this.standard == true)
                    this.dbconn.nonquery("UPDATE versenderadresse SET bStandard=0 WHERE versenderadresseID<>" + this.adresseID.ToString());


                this.dbconn.Commit_OBSOLETE();

				this.isnew = false;
				this.ismodified = false;
			}
			catch(Exception ex)
			{
                this.dbconn.Rollback_OBSOLETE();
				// Only the message of the original exception is kept in the rethrown
				// ApplicationException.
				throw(new ApplicationException(ex.Message));
			}
		}

		/// <summary>
		/// Property setters do not set ismodified themselves, so this is how an edit gets recorded.
		/// </summary>
		public void SetModified()
		{
			this.ismodified = true;
		}
		#endregion

	}
}
