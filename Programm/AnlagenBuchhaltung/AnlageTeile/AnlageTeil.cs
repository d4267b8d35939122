/*
 * Holds one row of the AnlageTeile table that belongs to an Anlagengut. The ID constructor loads
 * the row, and the Anlagengut constructor starts an unsaved part. Save checks the date order and
 * then writes all 13 columns inside a transaction, inserting or updating depending on IsNew. Edits
 * and deletes go through a DataRowLocker keyed on the table, its key column and this part's ID.
 * QueryEditmode reloads the row once the lock is granted, so unsaved field changes are replaced by
 * the stored values. The isnew and modified flags are cleared after a successful commit.
 */
using System;
using AnlagenBuchhaltung.AnlagenGüter;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace AnlagenBuchhaltung.AnlageTeile
{
	public class AnlageTeil : ILockableDatensatz, IDatensatz, IDatabaseRow
	{
		public static readonly char[] Separators = new char[3]
		{
			'\\',
			'/',
			'.'
		};

		private int anlageTeileID;

		private int anlagengutID;

		private string aBezeichnung;

		private ZephirDate dateKaufdatum;

		private ZephirDate dateVerkaufsdatum;

		private decimal einkaufspreis;

		private decimal verkaufspreis;

		private decimal ank;

		private decimal preisnachlass;

		private ZephirDate dateBaubeginn;

		private ZephirDate dateBauende;

		private string belegNr;

		private bool deleted;

		private bool isnew;

		private bool modified;

		private AkVeränderung akVeränderung;

		private User user;

		private DbConnection dbConn;

		private DataRowLocker rowVersionInfo;

		private Lieferant lieferant;

		private int lieferantID;

		/// <summary>
		/// Depreciation starts at the construction end date when one is set, otherwise at the
		/// purchase date, with the time of day dropped.
		/// </summary>
		public System.DateTime BeginnAbschreibung
		{
			get
			{
				System.DateTime empty;
				if (DateBauende != null)
				{
					empty = DateBauende.Datum;
				}
				else
				{
					System.DateTime datum = DateKaufdatum.Datum;
					empty = datum;
				}
				return empty.Date;
			}
		}

		/// <summary>
		/// Loads the supplier lazily from lieferantID on first read. The setter keeps the ID in
		/// step, so Save writes the ID of whatever supplier was assigned last.
		/// </summary>
		public Lieferant Lieferant
		{
			get
			{
				if (lieferant == null && DatensatzToolkit.IsValidID(lieferantID))
				{
					lieferant = new Lieferant(lieferantID);
				}
				return lieferant;
			}
			set
			{
				lieferant = value;
				lieferantID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public AkVeränderung AkVeränderung
		{
			get
			{
				return akVeränderung;
			}
			set
			{
				akVeränderung = value;
			}
		}

		/// <summary>
		/// Created on first access; it can still be null when there is no current user and the ID
		/// is 0.
		/// </summary>
		public DataRowLocker RowVersionInfo
		{
			get
			{
				if (rowVersionInfo == null)
				{
					rowVersionInfo = CreateDataRowLocker();
				}
				return rowVersionInfo;
			}
		}

		public string Bezeichnung
		{
			get
			{
				return aBezeichnung;
			}
			set
			{
				aBezeichnung = value;
			}
		}

		public decimal Einkaufspreis
		{
			get
			{
				return einkaufspreis;
			}
			set
			{
				einkaufspreis = value;
			}
		}

		public decimal Anschaffungsnebenkosten
		{
			get
			{
				return ank;
			}
			set
			{
				ank = value;
			}
		}

		public decimal Verkaufspreis
		{
			get
			{
				return verkaufspreis;
			}
			set
			{
				verkaufspreis = value;
			}
		}

		public decimal Preisnachlass
		{
			get
			{
				return preisnachlass;
			}
			set
			{
				preisnachlass = value;
			}
		}

		/// <summary>
		/// Purchase price plus incidental costs minus discount, e.g. 1000 + 50 − 100 = 950.
		/// </summary>
		public decimal EffektiverPreis => einkaufspreis + ank - preisnachlass;

		public string BelegNr
		{
			get
			{
				return belegNr;
			}
			set
			{
				belegNr = value;
			}
		}

		public ZephirDate DateKaufdatum
		{
			get
			{
				return dateKaufdatum;
			}
			set
			{
				dateKaufdatum = value;
			}
		}

		public ZephirDate DateVerkaufsdatum
		{
			get
			{
				return dateVerkaufsdatum;
			}
			set
			{
				dateVerkaufsdatum = value;
			}
		}

		public ZephirDate DateBaubeginn
		{
			get
			{
				return dateBaubeginn;
			}
			set
			{
				dateBaubeginn = value;
			}
		}

		public ZephirDate DateBauende
		{
			get
			{
				return dateBauende;
			}
			set
			{
				dateBauende = value;
			}
		}

		/// <summary>
		/// Starts an unsaved part for the given asset with ID 0 and IsNew true. Nothing is read
		/// from the database.
		/// </summary>
		public AnlageTeil(AnlagenBuchhaltung.AnlagenGüter.Anlagengut gut)
		{
			dbConn = DbConnection.Current;
			anlageTeileID = 0;
			anlagengutID = gut.ID;
			isnew = true;
		}

		/// <summary>
		/// With id 0 nothing is loaded and IsNew stays false, unlike the constructor that takes an
		/// asset.
		/// </summary>
		public AnlageTeil(int id)
		{
			user = User.Current;
			dbConn = DbConnection.Current;
			if (id != 0)
			{
				Load(id);
			}
		}

		/// <summary>
		/// Fills every field from the row and throws ApplicationException if the row does not
		/// exist. When there is no connection the fields are left as they are, but the lock info is
		/// still created.
		/// </summary>
		private void Load(int id)
		{
			if (dbConn != null)
			{
				string query = $"SELECT * FROM AnlageTeile WHERE AnlageTeileID={id}";
				using IDataReaderEx dataReaderEx = dbConn.getResultReaderEx(query);
				if (!dataReaderEx.Read())
				{
					throw new System.ApplicationException(Sprachtools.Translate("AnlageTeil wurde nicht gefunden!"));
				}
				anlageTeileID = id;
				// Column names here, such as anlagegutID and dateVerkaufdatum, differ from the
				// property names and must match the parameter names in Save.
				anlagengutID = dataReaderEx.GetNullsafeInt("anlagegutID", 0);
				aBezeichnung = dataReaderEx.GetString("aBezeichnung");
				dateKaufdatum = dataReaderEx.GetZephirDate("dateKaufdatum");
				dateVerkaufsdatum = dataReaderEx.GetZephirDate("dateVerkaufdatum");
				einkaufspreis = dataReaderEx.GetDecimal("fpEinkaufspreis");
				verkaufspreis = dataReaderEx.GetDecimal("fpVerkaufspreis");
				ank = dataReaderEx.GetDecimal("fpANK");
				preisnachlass = dataReaderEx.GetDecimal("fpPreisnachlass");
				dateBaubeginn = dataReaderEx.GetZephirDate("dateBaubeginn");
				dateBauende = dataReaderEx.GetZephirDate("dateBauende");
				lieferantID = dataReaderEx.GetNullsafeInt("lieferantID", 0);
				belegNr = dataReaderEx.GetString("BelegNr");
				AkVeränderung = AkVeränderung.GetByID(dataReaderEx.GetInt32("artAkVeraenderungID"));
			}
			// Lock info is created on the first load, bound to this part's ID; a reload after
			// QueryEditmode keeps the locker that holds the lock.
			if (rowVersionInfo == null)
				rowVersionInfo = CreateRowVersionInfo();
		}

		public int ID => anlageTeileID;

		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public void SetModified()
		{
			modified = true;
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
			set
			{
				isnew = value;
			}
		}

		/// <summary>
		/// Only clears the state flags; field values are not reverted.
		/// </summary>
		public void Discard()
		{
			modified = false;
			isnew = false;
		}

		public bool Deleted => deleted;

		/// <summary>
		/// Takes the edit lock first, which also reloads the row. If the lock is held by someone
		/// else, QueryEditmode throws before anything is deleted.
		/// </summary>
		public void Delete()
		{
			QueryEditmode();
			try
			{
				dbConn.nonquery("delete from AnlageTeile where AnlageTeileID = " + ID);
				deleted = true;
			}
			catch (ZephirConstraintException)
			{
				deleted = false;
				throw new System.ApplicationException(Sprachtools.Translate("Das Anlageteil kann nicht gelöscht werden"));
			}
		}

		/// <summary>
		/// Build end must not precede build start, and sale must not precede purchase; either
		/// violation throws before any database work.
		/// </summary>
		public void Save()
		{
			if (DateBaubeginn > DateBauende)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Datum Bauende darf nicht vor Datum Baubeginn liegen."));
			}
			if (DateKaufdatum > DateVerkaufsdatum)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Datum Verkauf darf nicht vor Datum Einkauf liegen."));
			}
			// Uses the current connection at save time rather than the one captured in the
			// constructor.
			dbConn = DbConnection.Current;
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Order does not matter, but each name has to match the column read in Load.
				Parameter[] values = new Parameter[13]
				{
					new Parameter("AnlagegutID", DbConnection.NullsafeInt(anlagengutID)),
					new Parameter("aBezeichnung", aBezeichnung),
					new Parameter("dateKaufdatum", dateKaufdatum),
					new Parameter("dateVerkaufdatum", dateVerkaufsdatum),
					new Parameter("fpVerkaufspreis", verkaufspreis),
					new Parameter("fpEinkaufspreis", einkaufspreis),
					new Parameter("fpANK", ank),
					new Parameter("fpPreisnachlass", preisnachlass),
					new Parameter("dateBaubeginn", dateBaubeginn),
					new Parameter("dateBauende", dateBauende),
					new Parameter("lieferantID", DbConnection.NullsafeInt(lieferantID)),
					new Parameter("BelegNr", belegNr),
					new Parameter("ArtAkVeraenderungID", AkVeränderung.ID)
				};
				if (IsNew)
				{
					// The insert returns the generated key, which becomes this part's ID.
					anlageTeileID = dbConn.InsertValues_ID("AnlageTeile", values);
					QueryEditmode();
				}
				else
				{
					dbConn.UpdateValues("AnlageTeile", "AnlageTeileID =" + ID, values);
				}
				// Flags are cleared only after the commit, so a failed save leaves the part new or
				// modified.
				dbConn.Commit_OBSOLETE();
				isnew = false;
				modified = false;
			}
			catch (System.Exception ex)
			{
				// Every failure rolls back the transaction. The rethrow keeps only the message, so
				// the original exception type and stack are lost.
				dbConn.Rollback_OBSOLETE();
				throw new System.ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Builds the same locker as CreateDataRowLocker. It returns null only when there is no
		/// current user and the ID is 0.
		/// </summary>
		public DataRowLocker CreateRowVersionInfo()
		{
			if (User.Current != null || anlageTeileID != 0)
			{
				return new DataRowLocker(User.Current, "AnlageTeile", "AnlageTeileID", anlageTeileID);
			}
			return null;
		}

		public DataRowLocker CreateDataRowLocker()
		{
			if (User.Current != null || anlageTeileID != 0)
			{
				return new DataRowLocker(User.Current, "AnlageTeile", "AnlageTeileID", anlageTeileID);
			}
			return null;
		}

		/// <summary>
		/// New parts return false without locking. When the lock is granted the row is reloaded and
		/// true is returned. If another user holds the lock, an ApplicationException naming that
		/// user is thrown.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (IsNew)
				{
					return false;
				}
				if (RowVersionInfo.QueryEditmode())
				{
					Load(ID);
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new System.ApplicationException(Sprachtools.Translate("Das Anlageteil kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}

		/// <summary>
		/// Reads the field, not the property, so it never creates a locker and reports false until
		/// one exists.
		/// </summary>
		public bool Editiermodus => rowVersionInfo?.Editiermodus ?? false;

		/// <summary>
		/// Goes through the property, so a locker is created first if none exists yet.
		/// </summary>
		public void LeaveEditmode()
		{
			RowVersionInfo.LeaveEditmode();
		}
	}
}
