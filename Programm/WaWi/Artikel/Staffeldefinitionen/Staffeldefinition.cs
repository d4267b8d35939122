/*
 * Manages one scale definition record: creating it with a running number, loading it, locking it
 * for editing, saving, deleting and enumerating its entries. The parameterless constructor inserts
 * a new row in a transaction and then takes the edit lock. The ID constructor only reads Nummer
 * and Bezeichnung and sets up a locker without entering edit mode. Entries are loaded on first
 * enumeration, and each row is wrapped by a StaffeldefinitionenEintrag. Save writes the header
 * fields, any loaded entry changes and the running number, and marks the row modified in one
 * transaction.
 */
using System;
using System.Text;
using System.Data;

using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Änderungsverfolgung;

namespace WaWi.Artikel.Staffeldefinitionen
{
	/// <summary>
	/// Summary description for Staffeldefinition.
	/// </summary>
	public class Staffeldefinition : IDatensatz, IDatabaseRow, System.Collections.IEnumerable, ILockableDatensatz
	{
		private bool isnew = false;
		private bool modified = false;
		private bool deleted = false;
		private DataRowLocker rowLocker;
		/// <summary>
		/// Stays null until GetEnumerator runs; new entries and Save depend on it being loaded.
		/// </summary>
		internal ZephirDataTable TableStaffeldefinitionEinträge;
		private KategorieListe kategorienListe;
		private int staffeldefinitionID = 0;

		public KategorieListe KategorienListe
		{
			get
			{
				if (kategorienListe == null)
				{
					// Created on first access, using the record's ID to read its category
					// assignments.
					kategorienListe = new KategorieListe(ID, "StaffeldefinitionKategorienZuordnung", "StaffeldefinitionID", KategorieTyp.Artikel, null, true);
				}

				return kategorienListe;
			}
		}

		public int ID { get { return staffeldefinitionID; } }
		public string Bezeichnung;
		public string Nummer;

		/// <summary>
		/// Set only by the constructor that creates a record, so only new records save a running
		/// number.
		/// </summary>
		private LaufnummerAlpha lfdnr;


		/// <summary>
		/// Create a new Staffeldefinition
		/// </summary>
		public Staffeldefinition()

		{
			try
			{
				// The number draw and the insert share one transaction, so a failure rolls back
				// both.
				DbConnection.Current.BeginTransaction_OBSOLETE();

				lfdnr = new LaufnummerAlpha(WindowsControlLibrary.LaufendeNummern.NummerTyp.StaffeldefinitionsNummer, "staffeldefinition", "aNummer", null, true);
				Nummer = lfdnr.Nummer;

				InsertNew();

				DbConnection.Current.Commit_OBSOLETE();

				// Marked new only after the commit, and the edit lock is then taken so the creator
				// can edit at once.
				isnew = true;

				rowLocker = CreateDataRowLocker();
				QueryEditmode();
			}
			catch (Exception)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				// Any failure in creation surfaces as this translated exception.
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Staffeldefinition konnte nicht angelegt werden."));
			}
		}

		public static Staffeldefinition LadenFromMatchcode(User user, string matchcode)
		{
			// Single quotes in the matchcode are doubled, and a null matchcode is searched as
			// empty.
			string id = user.Datenbankverbindung.gettext("select StaffeldefinitionID from Staffeldefinition where aNummer='" + (matchcode ?? "").Replace("'", "''") + "'");
			if (id != null)
				return new Staffeldefinition(int.Parse(id));

			throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Staffeldefinition mit dem Matchcode \"{0}\" konnte nicht gefunden werden.",matchcode));
		}

		private void InsertNew()
		{
			// Inserts a row with no field values; the generated ID becomes this record's ID.
			staffeldefinitionID = DbConnection.Current.InsertValues_ID("Staffeldefinition");
		}

		/// <param name="staffeldefinitionID">Staffeldefinition.StaffeldefinitionID</param>
		public Staffeldefinition(int staffeldefinitionID)
		{

			this.staffeldefinitionID = staffeldefinitionID;

			using (IDataReaderEx rs = DbConnection.Current.getResultReaderEx("select * from staffeldefinition where staffeldefinitionID=" + staffeldefinitionID.ToString()))
			{
				// An ID with no matching row throws instead of leaving an empty object.
				if (!rs.Read())
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die angegebene Staffeldefinition konnte nicht gefunden werden."));

				Nummer = rs.GetString("aNummer");
				Bezeichnung = rs.GetString("aBezeichnung");

			}

			rowLocker = CreateRowVersionInfo();
		}

		public bool IsNew
		{
			get { return isnew; }
		}

		public bool Modified
		{
			get { return modified; }
		}

		public void SetModified()
		{
			modified = true;
		}

		public bool QueryEditmode()
		{
			try
			{
				// Returns true when the lock is taken now and false when this instance already
				// holds it.
				if (rowLocker.QueryEditmode())
				{
					return true; // Obtained
				}
				else
					return false; // Editmode already obtained
			}
			catch (EditmodeFailedException ex)
			{
				// A lock held by another user becomes an ApplicationException naming that user.
				throw new System.ApplicationException(Sprachtools.Translate("Die Staffeldefinition kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}

		public void LeaveEditmode()
		{
			rowLocker.LeaveEditmode();
		}

		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(User.Current, "staffeldefinition", "staffeldefinitionID", staffeldefinitionID);
		}

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(User.Current, "staffeldefinition", "staffeldefinitionID", staffeldefinitionID);
		}


		public bool Editiermodus
		{
			get
			{
				return rowLocker.Editiermodus;
			}
		}


		public bool Deleted { get { return deleted; } }
		#region Methods

		public void Save()
		{
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();

				DbConnection.Current.UpdateValues("Staffeldefinition", "staffeldefinitionID=" + staffeldefinitionID.ToString(),
							new Parameter("aBezeichnung", Bezeichnung),
							new Parameter("aNummer", Nummer)
							);

				// Entries are written only if they were loaded by enumeration; unloaded entries
				// stay untouched.
				if (TableStaffeldefinitionEinträge != null)
					TableStaffeldefinitionEinträge.Update(false);
				
				// Saves the current, possibly edited Nummer as the used running number.
				if (lfdnr != null)
					lfdnr.Save(Nummer);

				rowLocker.Modify();
				DbConnection.Current.Commit_OBSOLETE();
				// The flags are reset only after the commit succeeds; on failure they keep their
				// values.
				isnew = false;
				modified = false;
			}
			catch (Exception)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw;
			}
		}



		public void Delete()
		{
			try
			{

				// Removes the header row and sets the deleted flag.
				DbConnection.Current.DeleteRow("Staffeldefinition", "staffeldefinitionID=" + staffeldefinitionID.ToString()
					);

				deleted = true;
				modified = false;
			}
			catch (Exception)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw;
			}
		}

		public void Discard()
		{
			// A new record is removed from the database, while an existing one only loses its
			// modified flag and its fields keep their in-memory values.
			if (isnew)
				Delete();

			modified = false;
		}
		#endregion


		public System.Collections.IEnumerator GetEnumerator()
		{
			if (TableStaffeldefinitionEinträge == null)
			{
				TableStaffeldefinitionEinträge = new ZephirDataTable(DbConnection.Current,
							"StaffeldefinitionenEintrag",
							"select * from StaffeldefinitionenEintrag where StaffeldefinitionID=" + ID.ToString(),
							new ColumnDescriptor[] { new ColumnDescriptor("Object") }, new string[] { "StaffeldefinitionenEintragID" });
				// New entry rows get their IDs generated automatically.
				TableStaffeldefinitionEinträge.AutoInc = true;

				foreach (ZephirDataRow row in TableStaffeldefinitionEinträge)
				{
					// The entry constructor stores itself in the row, so each row can reach its
					// wrapper object.
					StaffeldefinitionenEintrag eintrag = new StaffeldefinitionenEintrag(this, row);
				}
			}

			return new ZephirEnumerator(TableStaffeldefinitionEinträge);
		}

	}
}
