/*
 * Keeps one cost-area record in step with its database row, covering creation, loading, editing
 * under a row lock, saving and deleting. The creating constructor inserts a row at once, so every
 * instance is backed by a stored row. Edits go through QueryEditmode, which takes the lock and
 * reloads the row. Save and Delete each write inside a transaction. Discard removes a row that was
 * never saved.
 */
using System;
using System.Data;

using WindowsControlLibrary.Base.Helper;
using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace FiBuModul.Kostenstelle.Kostenbereiche
{
	public class Kostenbereich : ILockableDatensatz
	{
		public readonly DbConnection dbConn;
		WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Holds the edit lock for this row. It is rebuilt on every Load, so it always refers to
		/// the current ID.
		/// </summary>
		WindowsControlLibrary.Base.Helper.DataRowLocker rowLocker;

		public readonly ZephirDataTable Kostenstelle;
		bool isnew;
		bool deleted;
		/// <summary>
		/// Set only through SetModified and cleared by Save, Delete and Discard; the setters
		/// themselves never change it.
		/// </summary>
		bool modified;
		bool obligatorisch;
		bool standard;
		decimal gemeinkostenfaktor;
		int bereichID;
		int nummer;
		string bemerkung;
		string bezeichnung;

		public Kostenbereich(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			// The next free value of column "nummer" in table Kostenbereich becomes the default
			// number of the new record.
			FreieLaufendeNummer freieLaufendeNummer = new FreieLaufendeNummer("Kostenbereich", "Kostenbereich", "nummer");
			nummer = (int) freieLaufendeNummer.Nummer;
			// The row is inserted straight away with only its number, so that an ID exists to
			// lock; all other columns keep their database defaults until Save.
			bereichID = dbConn.InsertValues_ID("Kostenbereich",new Parameter("Nummer",nummer)) ;
			rowLocker = CreateRowLocker();
			// Locks the new row and loads it, which fills the fields from the freshly inserted
			// defaults.
			this.QueryEditmode();
			this.isnew = true;
		}
		
		public Kostenbereich(WindowsControlLibrary.Benutzerverwaltung.User User,  int BereichID) 
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			this.bereichID = BereichID;
			// Only reads the row; the caller must still call QueryEditmode before editing.
			this.Load();
		}

		public WindowsControlLibrary.Benutzerverwaltung.User User 
		{
			get {return user;}
		}

		public bool Deleted
		{
			get {return this.deleted;}
		}

		public bool Editiermodus 
		{
			get {return rowLocker.Editiermodus;}
		}
			
		public bool IsNew 
		{
			get {return this.isnew;}
			set {this.isnew = value;}
		}

		public bool Modified 
		{
			get {return this.modified;}
		}

		public bool Obligatorisch 
		{
			get {return this.obligatorisch;}
			set {this.obligatorisch = value;}
		}

		public bool Standard
		{
			get {return this.standard;}
			set {this.standard = value;}
		}

		public decimal Gemeinkostenfaktor
		{
			get {return this.gemeinkostenfaktor;}
			set{this.gemeinkostenfaktor = value;}
		}

		public int ID
		{
			get { return this.bereichID; }
		}

		public int Nummer
		{
			get { return this.nummer; }
			set { this.nummer = value;}
		}
		
		public string Bemerkung
		{
			get{return this.bemerkung;}
			set{this.bemerkung = value;}	
		}
		public string Bezeichnung
		{
			get{return this.bezeichnung;}
			set{this.bezeichnung = value;}	
		}

		private WindowsControlLibrary.Base.Helper.DataRowLocker CreateRowLocker()
		{
			return new WindowsControlLibrary.Base.Helper.DataRowLocker(user, "Kostenbereich", "KostenbereichID", this.ID);
		}

		public void Delete()
		{	
			try
			{
				// The lock is requested first, but its boolean result is not checked.
				this.QueryEditmode();
				dbConn.BeginTransaction_OBSOLETE();
                // Before the row is deleted, every cost centre that points to this area is
                // repointed to the value NullsafeInt(0) yields, in the same transaction as the
                // delete.
                dbConn.UpdateValues("Kostenstelle", "KostenbereichID = " + this.ID.ToString(), new Parameter("KostenbereichID", DbConnection.NullsafeInt(0)));
                dbConn.nonquery("delete from Kostenbereich where KostenbereichID = " + this.bereichID.ToString());
                dbConn.Commit_OBSOLETE();			
				deleted = true;
				modified = false;
			}
			catch(Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
			finally
			{
				// Runs on success and on failure, so the lock is always released.
				this.LeaveEditmode();
			}
		}

		public void LeaveEditmode()
		{
			rowLocker.LeaveEditmode();
		}
		
		private void Load()
		{
			try
			{
				using(IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT * FROM Kostenbereich " +
					" WHERE KostenbereichID = " + this.bereichID.ToString())) 
				{
					// An unknown ID raises a translated "not found" error, and no fields are
					// changed.
					if (!rdr.Read())
					{
						throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", this.ID));
					}
					this.bezeichnung = rdr.GetString("aBezeichnung");
					this.bemerkung = rdr.GetString("aBemerkung");
				    this.nummer = rdr.GetInt32("Nummer");				
					this.standard = rdr.GetBoolean("bStandard");
					this.obligatorisch = rdr.GetBoolean("bObligatorisch");
					this.gemeinkostenfaktor = rdr.GetDecimal("fpGKF");
				}
				// Creates a new locker for the loaded ID.
				rowLocker = CreateRowLocker();				
			}
			catch(ApplicationException e)
			{
				throw e;
			}
		}

		public bool QueryEditmode()
		{
			try
			{
				// Reloads only when the lock was granted, so that editing starts from the stored
				// state and not from stale fields.
				if (rowLocker.QueryEditmode())
				{
					this.Load();
					return true;
				}
				return false;
			}
			catch(WindowsControlLibrary.Base.EditmodeFailedException e)
			{
				// A lock already held by someone else becomes an ApplicationException that names
				// that user.
				throw new ApplicationException(Sprachtools.Translate("Der Kostenbereich kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", e.User.VollName));
			}
		}

		public void Discard()
		{			
			// A record that was never saved still has the row inserted by its constructor, so
			// Discard deletes that row.
			if (this.isnew)
			{
				this.Delete();
			}
			this.modified = false;
		}

		public void Save()
		{			
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Writes every editable column at once, whether it changed or not.
				dbConn.UpdateValues("Kostenbereich", "KostenbereichID = " + this.ID.ToString(),
							new Parameter("aBezeichnung", Bezeichnung),
							new Parameter("aBemerkung", Bemerkung),
							new Parameter("bStandard", Standard),
							new Parameter("bObligatorisch", Obligatorisch),				
							new Parameter("Nummer", Nummer),
							new Parameter("fpGKF", gemeinkostenfaktor));
				dbConn.Commit_OBSOLETE();
				this.modified = false;
				this.isnew = false;
			}
			catch(ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE();
				// A duplicate-key failure, which the message ties to the number, is rolled back
				// and reported as "number already taken".
				throw new ApplicationException(Sprachtools.Translate("Die Nummer ist schon vergeben!"));
			}
			catch(Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		public void SetModified()
		{
			this.modified = true;
		}

		public static Kostenbereich KostenbereichLaden(WindowsControlLibrary.Benutzerverwaltung.User User, string Nummer)
		{
			int ID;
			string myIDStr;
			int nummerWert;
			// For example, "12" looks up Nummer = 12. Text that is not a number skips the query.
			if (int.TryParse(Nummer, out nummerWert))
				myIDStr = User.Datenbankverbindung.gettext("SELECT KostenbereichID FROM Kostenbereich " +
					" WHERE Nummer = " + nummerWert.ToString());
			else
				myIDStr = null;
			// If there was no parse or no lookup result, ID -1 is passed to the loading
			// constructor.
			if (myIDStr != null)
				ID = int.Parse(myIDStr);
			else
				ID = -1;
					
			return new Kostenbereich(User, ID);
		}

	}
}
