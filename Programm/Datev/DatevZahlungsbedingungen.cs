/*
 * Holds one DATEV payment-term row from table datevzahlungsbedingungen and writes it back. The row
 * is either read by ID or copied from a FiBu payment term. The ID constructor loads the row and
 * creates a row locker. The copy constructor marks the object new and modified and creates no
 * locker, so the first Save inserts it and later calls update it by the returned key.
 * QueryEditmode takes the row lock and reloads the fields, and Delete needs that lock before it
 * removes the row inside a transaction. A static loader lists rows by export flag, and
 * Save_AusgelagertSachkonten flags rows as exported in bulk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Datev
{
	public class DatevZahlungsbedingungen : DatabaseLibrary.Base.ILockableDatensatz
	{
		/// <summary>
		/// Connection of the current user, taken at construction; every query and transaction of
		/// this object runs through it.
		/// </summary>
		public DatabaseLibrary.DbConnection dbConn;

		private User user;
		private DataRowLocker rowVersionInfo;
		/// <summary>
		/// The three date fields are only set through their properties; Laden and Save neither read
		/// nor write them.
		/// </summary>
		private DatabaseLibrary.ZephirDate datumFällig;
		private DatabaseLibrary.ZephirDate datumSkonto1;
		private DatabaseLibrary.ZephirDate datumSkonto2;
		private bool ausgelagert;
		private bool fixeTermine;
		private bool folgemonat;
		private bool isDeleted;
		private bool isNew;
		private bool isModified;
		public decimal SkontoSatz;
		public decimal SkontoSatz2;
		public int DatevZahlungsbedingungenID;
		private int nettoTage;
		private int skontoTage;
		private int skontoTage2;
		public int ZahlungsbedingungenID;
		private string bezeichnung;
		/// <summary>
		/// Defaults to DatevSchema.Zahlungsbedingungen; nothing in this class reads it.
		/// </summary>
		private DatevSchema typ = DatevSchema.Zahlungsbedingungen;

		public DatevZahlungsbedingungen(int ID)
		{
			this.user = User.Current;
			this.dbConn = this.user.Datenbankverbindung;
			// ID must be set before the locker is created, because CreateDataRowLocker passes
			// DatevZahlungsbedingungenID; in the reverse order the locker would get 0.
			this.ID = ID;
			this.rowVersionInfo = this.CreateDataRowLocker();
			this.Laden();
		}

		public DatevZahlungsbedingungen(FiBuModul.Zahlungsbedingungen.Zahlungsbedingung ZB)
		{
			this.user = User.Current;
			this.dbConn = this.user.Datenbankverbindung;
			// No row locker is created here or later in Save, so rowVersionInfo stays null for
			// objects built this way; Discard and LeaveEditmode check for that.
			this.isNew = true;
			this.isModified = true;
			this.ZahlungsbedingungenID = ZB.ZahlungsbedingungenID;
			this.Bezeichnung = ZB.BezeichnungÜbersetzAlsText;
			this.NettoTage = ZB.NettoTage;
			this.SkontoSatz = ZB.SkontoSatz;
			this.SkontoTage = ZB.SkontoTage;
			this.SkontoSatz2 = ZB.SkontoSatz2;
			this.SkontoTage2 = ZB.SkontoTage2;
			this.FixeTermine = ZB.FixeTermine;
			this.Folgemonat = ZB.Folgemonat;
		}

		public DatabaseLibrary.ZephirDate DatumFällig { get => this.datumFällig; set => this.datumFällig = value; }
		public DatabaseLibrary.ZephirDate DatumSkonto1 { get => this.datumSkonto1; set => this.datumSkonto1 = value; }
		public DatabaseLibrary.ZephirDate DatumSkonto2 { get => this.datumSkonto2; set => this.datumSkonto2 = value; }
		public DatevSchema Typ { get => this.typ; set => this.typ = value; }
		public bool Ausgelagert { get => this.ausgelagert; set => this.ausgelagert = value; }
		public bool Deleted => this.isDeleted;
		public bool Editiermodus => this.rowVersionInfo.Editiermodus;
		public bool FixeTermine { get => this.fixeTermine; set => this.fixeTermine = value; }
		public bool Folgemonat { get => this.folgemonat; set => this.folgemonat = value; }
		public bool IsDeleted => this.isDeleted;
		public bool IsNew => this.isNew;
		public bool Modified => this.isModified;
		/// <summary>
		/// Same field as DatevZahlungsbedingungenID; Save stores the inserted key there.
		/// </summary>
		public int ID { get => this.DatevZahlungsbedingungenID; set => this.DatevZahlungsbedingungenID = value; }
		public int NettoTage { get => this.nettoTage; set => this.nettoTage = value; }
		public int SkontoTage { get => this.skontoTage; set => this.skontoTage = value; }
		public int SkontoTage2 { get => this.skontoTage2; set => this.skontoTage2 = value; }
		public string Bezeichnung { get => this.bezeichnung; set => this.bezeichnung = value; }

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(this.user, "datevzahlungsbedingungen", "DatevZahlungsbedingungenID", this.DatevZahlungsbedingungenID);
		}

		public void Delete()
		{
			if (this.Deleted)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Zahlungsbedingung ist bereits gelöscht."));
			}

			try
			{
				// The returned flag is not checked. If another user holds the lock, QueryEditmode
				// throws, so the delete does not run. If the lock is granted, the fields are
				// reloaded first.
				this.QueryEditmode();

				this.dbConn.BeginTransaction_OBSOLETE();
				this.dbConn.DeleteRow("datevzahlungsbedingungen", "DatevZahlungsbedingungenID=" + this.DatevZahlungsbedingungenID);
				this.dbConn.Commit_OBSOLETE();
				this.isDeleted = true;
			}
			catch (ZephirConstraintException)
			{
				// A constraint violation rolls back and releases the lock but is not rethrown, so
				// Deleted stays false and the caller sees no exception.
				this.dbConn.Rollback_OBSOLETE();
				this.LeaveEditmode();
			}
		}

		/// <summary>
		/// A new record is deleted by ID only when it has a row locker; modified is
		/// cleared either way.
		/// </summary>
		public void Discard()
		{
			if (this.isNew && this.rowVersionInfo != null)
			{
				this.Delete();
			}

			this.isModified = false;
		}

		private void Laden()
		{
			using (DatabaseLibrary.IDataReaderEx idr = this.dbConn.getResultReaderEx("SELECT * FROM datevzahlungsbedingungen WHERE DatevZahlungsbedingungenID = " + this.ID))
			{
				if (!idr.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Die Zahlungsbedingung konnte nicht gefunden werden"));
				}

				// Numeric columns are parsed from their string form; fpskonto and fpskonto2 hold
				// the two discount rates.
				this.SkontoTage = int.Parse(idr["SkontoTage"].ToString());
				this.NettoTage = int.Parse(idr["NettoTage"].ToString());
				this.SkontoSatz = decimal.Parse(idr["fpskonto"].ToString());
				this.SkontoTage2 = int.Parse(idr["SkontoTage2"].ToString());
				this.SkontoSatz2 = decimal.Parse(idr["fpskonto2"].ToString());
				this.ZahlungsbedingungenID = idr.GetInt32("ZBedID");
				this.Bezeichnung = idr.GetString("aBezeichnung");
				this.FixeTermine = idr.GetBoolean("bFixTermine");
				this.Folgemonat = idr.GetBoolean("bFolgemonat");
				// Written to the field directly; Ausgelagert has a plain setter, so the result is
				// the same.
				this.ausgelagert = idr.GetBoolean("bAusgelagert");
			}
		}

		public void LeaveEditmode()
		{
			if (this.rowVersionInfo != null)
			{
				this.rowVersionInfo.LeaveEditmode();
			}
		}

		public bool QueryEditmode()
		{
			try
			{
				// When the lock is granted, the row is reloaded so edits start from the stored
				// values. A refusal arrives as EditmodeFailedException and is turned into a
				// message naming the user who holds the row.
				if (this.rowVersionInfo.QueryEditmode())
				{
					this.Laden();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Zahlungsbedingung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird.", ex.User.VollName));
			}
		}

		public void Save()
		{
			try
			{
				this.dbConn.BeginTransaction_OBSOLETE();
				// Parameter names are the column names; the same set serves both insert and
				// update.
				DatabaseLibrary.Parameter[] p = new DatabaseLibrary.Parameter[] {
					new DatabaseLibrary.Parameter("aBezeichnung", this.Bezeichnung),
					new DatabaseLibrary.Parameter("SkontoTage", this.SkontoTage),
					new DatabaseLibrary.Parameter("NettoTage",this.NettoTage),
					new DatabaseLibrary.Parameter("fpskonto", this.SkontoSatz),
					new DatabaseLibrary.Parameter("SkontoTage2", this.SkontoTage2),
					new DatabaseLibrary.Parameter("fpskonto2",this.SkontoSatz2),
					new DatabaseLibrary.Parameter("bFixTermine", this.FixeTermine),
					new DatabaseLibrary.Parameter("bFolgemonat",this.Folgemonat),
					new DatabaseLibrary.Parameter("bAusgelagert",this.ausgelagert),
					new DatabaseLibrary.Parameter("ZBedID",this.ZahlungsbedingungenID)};
				if (this.isNew)
				{
					// InsertValues_ID returns the generated key. Together with isNew being cleared
					// below, this makes every later Save take the update branch.
					this.DatevZahlungsbedingungenID = this.dbConn.InsertValues_ID("datevzahlungsbedingungen", p);
				}
				else
				{
					this.dbConn.UpdateValues("datevzahlungsbedingungen", "DatevZahlungsbedingungenID=" + this.DatevZahlungsbedingungenID, p);
				}
				this.dbConn.Commit_OBSOLETE();
				this.isNew = false;
				this.isModified = false;
			}
			catch (ZephirDuplicateEntryException ex)
			{
				// A duplicate key is reported as a translated message, with the original exception
				// kept as the inner exception.
				this.dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Die Nummer war schon vorhanden."), ex);
			}
			catch (Exception ex)
			{
				this.dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		/// <summary>
		/// Sets bDatevAusgelagert on each given ZBedID in zahlungsbedingungen, then sets
		/// bAusgelagert on every datevzahlungsbedingungen row still at 0, not just this object's
		/// row. This object's own Ausgelagert stays unchanged. With an empty array only the bulk
		/// update runs. Any error is rethrown as an ApplicationException carrying only the message.
		/// </summary>
		public void Save_AusgelagertSachkonten(int[] ZBIDs)
		{
			try
			{
				for (int i = 0; i < ZBIDs.Length; i++)
				{
					this.dbConn.UpdateValues("zahlungsbedingungen", "ZBedID =" + ZBIDs[i], new DatabaseLibrary.Parameter("bDatevAusgelagert", true));
				}
				DatabaseLibrary.Parameter[] p = new DatabaseLibrary.Parameter[] { new DatabaseLibrary.Parameter("bAusgelagert", true) };
				this.dbConn.UpdateValues("datevzahlungsbedingungen", "bAusgelagert= 0", p);
				this.isModified = false;
			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
		}

		public void SetModified()
		{
			this.isModified = true;
		}

		public override string ToString()
		{
			// For example, name "30 Tage", NettoTage 30, SkontoSatz 2, SkontoTage 10, second tier
			// 0/0 gives "30 Tage (Netto: 30 Tage, Skonto 1: 2% in 10 Tagen, Skonto 2: 0% in 0
			// Tagen, Fixe Termine: False, Folgemonat: False)".
			return string.Format("{0} (Netto: {1} Tage, Skonto 1: {2}% in {3} Tagen, Skonto 2: {4}% in {5} Tagen, Fixe Termine: {6}, Folgemonat: {7})",
				this.Bezeichnung,
				this.NettoTage,
				this.SkontoSatz,
				this.SkontoTage,
				this.SkontoSatz2,
				this.SkontoTage2,
				this.FixeTermine,
				this.Folgemonat);
		}

		/// <summary>
		/// Returns every row whose bAusgelagert equals the given value, e.g. 0 for rows not yet
		/// flagged by Save_AusgelagertSachkonten. Each element is built through the ID constructor,
		/// so it re-reads its own row and gets its own locker: one extra query per row on top of
		/// the list query.
		/// </summary>
		public static List<DatevZahlungsbedingungen> ZahlungsbedindungenLaden(int Ausgelagert)
		{
			//Objekt erstellen
			List<DatevZahlungsbedingungen> Daten = new List<DatevZahlungsbedingungen>();

			DatabaseLibrary.DbConnection dbConn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;
			string sql = "SELECT * " +
				"FROM datevzahlungsbedingungen " +
				"WHERE bAusgelagert=" + Ausgelagert;

			using (DatabaseLibrary.IDataReaderEx idr = dbConn.getResultReaderEx(sql))
			{
				//Zeilen durchlaufen
				while (idr.Read())
				{
					DatevZahlungsbedingungen Datum = new DatevZahlungsbedingungen(idr.GetInt32("DatevZahlungsbedingungenID"));
					Daten.Add(Datum);
				}
			}
			return Daten;
		}
	}
}
