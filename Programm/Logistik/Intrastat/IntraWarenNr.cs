/*
 * Holds one Intrastat commodity number from IntrastatWarenNummern and handles loading, saving,
 * deleting and row locking for it. A new instance starts as new and modified, with no lock.
 * Loading by ID reads the row and attaches a DataRowLocker. A lookup by number reads only a few
 * columns and never attaches a lock. Save inserts or updates inside a transaction. After the first
 * insert it creates the lock and enters edit mode. While there is no locker, Editiermodus reports
 * true and QueryEditmode reports false.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Logistik.Intrastat
{
	public class IntraWarenNr : ILockableDatensatz
	{
		private int						IntraWarenNrID;					//WarenNummernID
		private string					besondereMaßeinheit;			//aBesMasseinheit
		private string					intraWarenNrBeschreibung;		//aBeschreibung
		private string					intraWarenNummer;				//aWarenNummer
		
		private User					user;
		private DbConnection			dbConn;

		/// <summary>
		/// Null until the record has an ID in the database, or for good when the instance was built
		/// from a commodity number string.
		/// </summary>
		private DataRowLocker			rowLocker;
		private bool					deleted				=false;
		private bool					isnew				=false;
		private bool					gewichtAngeben		=false;			//bEigenmasse
		private bool					modified			=false;

		public bool Deleted => deleted;

		[ZephirNonSerialisable]
		public bool Editiermodus
		{
			// With no locker the record counts as editable; otherwise the locker decides.
			get => rowLocker == null || rowLocker.Editiermodus;
		}

		public bool GewichtAngeben
		{
			get => gewichtAngeben;
			set => gewichtAngeben = value;
		}

		public bool IsNew => isnew;

		public bool Modified
		{
			get => modified;
			set => modified = value;
		}

		public int ID => IntraWarenNrID;

		public string BesondereMaßeinheit
		{
			get => besondereMaßeinheit;
			set => besondereMaßeinheit = value;
		}

		public string IntraWarenNrBeschreibung
		{
			get => intraWarenNrBeschreibung;
			set => intraWarenNrBeschreibung = value;
		}

		public string IntraWarenNummer
		{
			get => intraWarenNummer;
			set => intraWarenNummer = value;
		}

		#region Konstruktoren

		/// <summary>
		/// New record: ID stays 0 and modified is true, so the caller still has to save it.
		/// </summary>
		public IntraWarenNr()
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			isnew = true;
			modified = true;
		}

		/// <summary>
		/// Load throws ZephirRecordNotFoundException for an unknown ID before any locker is
		/// created.
		/// </summary>
		public IntraWarenNr(int ID)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			IntraWarenNrID = ID;
			Load(IntraWarenNrID);

			rowLocker = CreateDataRowLocker();
		}

		public IntraWarenNr(string Warennummer)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			try
			{
				// Doubling single quotes keeps the value inside the SQL literal; for example, A'B
				// becomes 'A''B'.
				using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT * FROM IntrastatWarenNummern WHERE aWarennummer ='" + Warennummer?.Replace("'", "''") + "'"))
				{
					if (!RD.Read())
						throw new ZephirRecordNotFoundException(Sprachtools.Translate("Warennummer wurde nicht gefunden!"));

					// Only ID, number and description are read; GewichtAngeben and
					// BesondereMaßeinheit keep their defaults.
					IntraWarenNrID = RD.GetInt32("WarennummernID");
					intraWarenNummer = RD.GetString("aWarenNummer");
					intraWarenNrBeschreibung = RD.GetString("aBeschreibung");
				}
			}
			catch (ZephirRecordNotFoundException e)
			{
				// Re-throws a not-found result as an ApplicationException with the same message.
				throw new ApplicationException(e.Message);
			}
		}

		#endregion

		private WindowsControlLibrary.Base.Helper.DataRowLocker CreateDataRowLocker()
		{
			return new WindowsControlLibrary.Base.Helper.DataRowLocker(User.Current, "IntrastatWarenNummern", "WarenNummernID", ID);
		}

		#region ILockableDatensatz Member
		/// <summary>
		/// Deletes in its own transaction and sets deleted only after commit; any failure rolls
		/// back first.
		/// </summary>
		public void Delete()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("IntrastatWarenNummern", "WarenNummernID= " + this.ID.ToString());
				dbConn.Commit_OBSOLETE();
				deleted = true;
			}
			catch (ZephirDuplicateEntryException e)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message);
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		public void LeaveEditmode()
		{
			rowLocker?.LeaveEditmode();
		}

		private void Load(int ID)
		{
			using (IDataReaderEx dRead = dbConn.getResultReaderEx("SELECT * FROM IntrastatWarenNummern WHERE WarenNummernID=" +ID.ToString() + " ;"))
			{
				if (!dRead.Read())
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Meldung wurde nicht gefunden"));

				intraWarenNummer = dRead.GetString("aWarenNummer");
				intraWarenNrBeschreibung = dRead.GetString("aBeschreibung");
				// bEigenmasse holds 1 for true; any other stored value reads as false.
				gewichtAngeben = dRead.GetInt16("bEigenmasse") == 1;
				besondereMaßeinheit = dRead.GetNullsafeString("aBesMasseinheit");
			}
		}

		/// <summary>
		/// Without a locker edit mode is refused. After the lock is granted the row is reloaded, so
		/// editing starts from the stored values. A lock held by another user becomes an
		/// ApplicationException that names them.
		/// </summary>
		public bool QueryEditmode()
		{
			if (rowLocker == null)
				return false;

			try
			{
				if (rowLocker.QueryEditmode())
				{
					Load(IntraWarenNrID);
					return true;
				}
				return false;
			}
			catch(EditmodeFailedException e)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Intrastatwarennummer kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", e.User.VollName));
			}
		}

		public void Discard()
		{
			// A new record is removed through Delete, which targets the current ID.
			if (isnew)
			{
				Delete();
				isnew = false;
			}
			modified = false;
		}

		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// The same five values serve both insert and update.
				Parameter[] parameter = new Parameter[5];
				parameter[0] = new Parameter("WarenNummernID", IntraWarenNrID);
				parameter[1] = new Parameter("aWarenNummer", intraWarenNummer);
				parameter[2] = new Parameter("aBeschreibung", intraWarenNrBeschreibung);
				parameter[3] = new Parameter("aBesMasseinheit", besondereMaßeinheit);
				parameter[4] = new Parameter("bEigenmasse", gewichtAngeben ? 1 : 0);

				if (isnew)
				{
					// The insert returns the new key. The locker needs that key, so it is created
					// only now, and QueryEditmode then takes the lock and reloads the row.
					IntraWarenNrID = dbConn.InsertValues_ID("IntrastatWarenNummern", parameter);
					rowLocker = CreateDataRowLocker();
					QueryEditmode();
				}
				else
				{
					dbConn.UpdateValues("IntrastatWarenNummern", "WarenNummernID= " + IntraWarenNrID.ToString(), parameter);
				}
				// Runs for both insert and update when a locker exists, inside the same transaction as the write.
				rowLocker?.Modify();

				dbConn.Commit_OBSOLETE();

				// Flags are reset only after commit; after a failure isnew stays true, so the next
				// Save inserts again.
				isnew = false;
				modified = false;
			}
			catch (Exception e)
			{
				// Rolls back, then throws a new Exception that carries only the message.
				dbConn.Rollback_OBSOLETE();
				throw new Exception(e.Message);
			}
		}

		public void SetModified()
		{
			modified = true;
		}

		#endregion
	}
}
