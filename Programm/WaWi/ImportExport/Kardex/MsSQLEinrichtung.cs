/*
 * Keeps one settings row for the Kardex link in the table postgresqlverbindung, holding server
 * address, database name, login, default storage place, sync time and two flags. The constructor
 * loads that row at once, and if it is missing, it writes defaults through Save. GetEinrichtung
 * hands out one shared instance for the current user, and each successful Save makes the saved
 * object that shared instance. Editing goes through a DataRowLocker: QueryEditmode takes the lock
 * and reloads, Save writes in a transaction and then marks the locker modified, and LeaveEditmode
 * releases the lock.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Lagerverwaltung;

namespace WaWi.ImportExport.Kardex
{
	/// <summary>
	/// Eine Einrichtung für den Mandanten
	/// </summary>
	public class MsSQLEinrichtung : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow, DatabaseLibrary.Base.ILockableDatensatz
	{
		/// <summary>
		/// Key of the single settings row, used by the select in Laden, by both writes in Save and
		/// by the row locker, so changing it moves all of them to another row together.
		/// </summary>
		public static int MsSQL_EinrichtungID = 2;

		/// <summary>
		/// Shared instance behind GetEinrichtung; Save replaces it with whichever instance was
		/// saved last, so later callers see the newest stored values.
		/// </summary>
		private static MsSQLEinrichtung einrichtung;

		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private DatabaseLibrary.DbConnection dbConn;

		/// <summary>
		/// Created at the end of the first Laden; Editiermodus, QueryEditmode and LeaveEditmode use
		/// it without a null check and so need a finished constructor.
		/// </summary>
		private WindowsControlLibrary.Base.Helper.DataRowLocker rowVersionInfo;

		/// <summary>
		/// Only the time of day matters; Laden keeps just TimeOfDay of the stored date value.
		/// </summary>
		private System.TimeSpan abgleichZeit;				// Zeit des Abgleich
		private bool automatischerAbgleich;					// monatlicher automatischer Abgleich
		private bool isnew = false;							// Is the instance a new one and not yet finally saved to
		private bool modified = false;							// do we have unsaved changes

        /// <summary>
        /// Read from and written to the column bZephirExportAutomatisch.
        /// </summary>
        private bool windowsAnmeldung ;

		private int lagerplatzID;				// Standard-Lagerplatz beim Abgleich
		



        private string benutzer;
		private string datenbank;

		private string passwort;
		private string serverIP;


		public static bool LagerBuchen = false;

		/// <summary>
		/// Einrichtung der objektbezogenen Eigenschaften (Konstruktor)
		/// </summary>
		public MsSQLEinrichtung(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			user = User;
			// The connection must be set before Laden, which queries through it.
			dbConn = user.Datenbankverbindung;
			Laden();
		}

		/// <summary>
		/// Der automatischer Abgleich ?
		/// </summary>
		public bool AutomatischerAbgleich
		{
			get { return automatischerAbgleich; }
			set { automatischerAbgleich = value; }
		}

        public bool WindowsAnmeldung
        {
            get
            {
                return windowsAnmeldung;
            }
            set
            {
                windowsAnmeldung = value;
            }
        }
		/// <summary>
		/// Die Datenbank
		/// </summary>
		public string Datenbank
		{
			get { return datenbank; }
			set { datenbank = value; }
		}

		/// <summary>
		/// Mod er Datensatz bearbeitet wird True / False
		/// </summary>
		public bool Editiermodus
		{
			get { return rowVersionInfo.Editiermodus; }
		}

		/// <summary>
		/// Der Standard-Lagerplatz im Mandanten.
		/// </summary>
		public LagerPlatz Lagerplatz
		{
			get
			{
				// An ID of zero or less means no place, and the setter below stores 0 for null, so
				// null reads back as null.
				if(lagerplatzID <= 0)
					return null;
				return LagerManager.GetLagerPlatz(lagerplatzID);
			}
			set { lagerplatzID = value == null ? 0 : value.ID; }
		}

		/// <summary>
		/// Die ID des Lagerplatzes des Mandanten
		/// </summary>
		public int LagerplatzID
		{
			get { return lagerplatzID; }
			set { lagerplatzID = value; }
		}

		/// <summary>
		/// Das Passwort in die Datenbank
		/// </summary>
		public string Passwort
		{
			get { return passwort; }
			set { passwort = value; }
		}

		/// <summary>
		/// Der Benutzer in die Datenbank
		/// </summary>
		public string Benutzer
		{
			get { return benutzer; }
			set { benutzer = value; }
		}

		/// <summary>
		/// Die IP-Adresse von Kardex
		/// </summary>
		public string ServerIP
		{
			get { return serverIP; }
			set { serverIP = value; }
		}

		#region IDatensatz Member

		/// <summary>
		/// Fixed at 1, independent of MsSQL_EinrichtungID (2), which is the key actually used in
		/// the table.
		/// </summary>
		public int ID
        {
			get { return 1; }
		}

		public bool IsNew
		{
			get { return isnew; }
			set { isnew = value; }
		}

		public bool Modified
		{
			// Set only by SetModified; the property setters do not touch it, while Save and
			// Discard clear it.
			get { return modified; }
		}

		/// <summary>
		/// Prüft ob die Einrichtung vollständig ausgefüllt ist (z.B. alle Felder gefüllt sind).
		/// </summary>
		public bool Vollständig
		{
			get
			{
				// The password is not checked, so a setup with an empty password still counts as
				// complete.
				if(string.IsNullOrEmpty(datenbank))
					return false;

				if(string.IsNullOrEmpty(benutzer))
					return false;

				if(string.IsNullOrEmpty(serverIP))
					return false;

				if(Lagerplatz == null)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Zeit des Abgleich
		/// </summary>
		public TimeSpan AbgleichZeit
		{
			get { return abgleichZeit; }
			set { abgleichZeit = value; }
		}

		#endregion

		/// <summary>
		/// Ist mindestens eine Kardex-Lizenz vorhanden?
		/// </summary>
		public static bool KardexMöglich
		{
			// True as soon as at least one license of the Kardex import type exists.
			get { return CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.Warehouse_KardexImport) > 0; }
		}

		private DataRowLocker CreateRowVersionInfo()
		{
			// Locks the same row Laden reads: the table, its key column and MsSQL_EinrichtungID.
			return new DataRowLocker(user, "postgresqlverbindung", "PostgresqlverbindungID", MsSQL_EinrichtungID);
		}
		#region IDatensatz Member

		public void Delete()
		{
			// Every call throws, so the settings row cannot be removed through this class.
			throw new ZephirIllegalOperationException();
		}
		#endregion

		#region IDatabaseRow Member

		public void Laden()
		{
			// Reads every column of the settings row by key, with the cache expression from the
			// connection placed before the column list.
			using(IDataReaderEx erg = dbConn.getResultReaderEx("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " *" +
				string.Format(" FROM postgresqlverbindung WHERE PostgresqlverbindungID={0}", MsSQL_EinrichtungID)))
				{
					
				// With no stored row, the object is marked new and modified, gets empty defaults,
				// and Save inserts them; afterwards IsNew and modified are both false.
				if (! erg.Read()) // Keine Satz im DB?
				{
					IsNew = true;
					this.SetModified();
					// Defaults for properties
					this.datenbank = string.Empty;
					this.passwort = string.Empty;
					this.benutzer = string.Empty;
					this.serverIP = string.Empty;
					this.lagerplatzID = 0;
					this.abgleichZeit = TimeSpan.Zero;
					this.automatischerAbgleich = false;
                    this.windowsAnmeldung = false;

					Save();
				}
				else
				{
					IsNew = false;
					this.datenbank = erg.GetNullsafeString("aDatenbank");
					this.passwort = erg.GetNullsafeString("aPasswort");
					this.benutzer = erg.GetNullsafeString("aUser");
					this.serverIP = erg.GetNullsafeString("aServerIP");
					this.lagerplatzID = erg.GetNullsafeInt("LagerplatzID", 0);
					
					// If the stored time is null, abgleichZeit keeps its current value:
					// TimeSpan.Zero on a first load, or the earlier value on a reload.
					if(erg.GetZephirDate("ZeitZephirImport") != null)
						this.abgleichZeit = erg.GetZephirDate("ZeitZephirImport").Datum.TimeOfDay;
					this.automatischerAbgleich = erg.GetBoolean("bZephirImportAutomatisch");
                    this.windowsAnmeldung = erg.GetBoolean("bZephirExportAutomatisch");
				}
			}

			// Only the first load creates the locker; reloads from QueryEditmode keep the existing
			// one and its lock state.
			if(rowVersionInfo == null)
				rowVersionInfo = CreateRowVersionInfo();
			}

		#endregion

		#region IDatensatz Member

		/// <summary>
		/// Leave editmode
		/// </summary>
		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// Enter editmode
		/// </summary>
		/// <returns>TRUE: enter successful</returns>
		public bool QueryEditmode()
		{
			try
			{
				// Reloading after the lock is granted makes edits start from the stored values,
				// not from what was read earlier.
				if(rowVersionInfo.QueryEditmode())
				{
					Laden();
					return true;
				}
				return false;
			}
			catch(EditmodeFailedException exc)
			{
				// hier ist ein ZEPHIRUSER garantiert!
                throw new System.ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", exc.User.VollName));
			}
		}


		/// <summary>
		/// Clears only the flag; edited values stay in the fields until Laden is called again.
		/// </summary>
		public void Discard()
		{
			this.modified = false;
		}

		/// <summary>
		/// Writes all fields in one transaction, inserting when IsNew is set and updating
		/// otherwise; any failure rolls back and is rethrown.
		/// </summary>
		public void Save()
		{
			try
			{
				//Save
				dbConn.BeginTransaction_OBSOLETE();

				if (IsNew)
				{
					dbConn.InsertValues("postgresqlverbindung",
						new DatabaseLibrary.Parameter("PostgresqlverbindungID", MsSQL_EinrichtungID),
						new DatabaseLibrary.Parameter("aServerIP", DatabaseLibrary.DbConnection.NullsafeString(serverIP)),
						new DatabaseLibrary.Parameter("aDatenbank", DatabaseLibrary.DbConnection.NullsafeString(datenbank)),
						new DatabaseLibrary.Parameter("aUser", DatabaseLibrary.DbConnection.NullsafeString(benutzer)), 
						new DatabaseLibrary.Parameter("aPasswort", DatabaseLibrary.DbConnection.NullsafeString(passwort)), 
						new DatabaseLibrary.Parameter("ZeitZephirImport", abgleichZeit), 
						new DatabaseLibrary.Parameter("bZephirImportAutomatisch", automatischerAbgleich), 
                        new DatabaseLibrary.Parameter("bZephirExportAutomatisch", windowsAnmeldung), 
						new DatabaseLibrary.Parameter("LagerplatzID", DatabaseLibrary.DbConnection.NullsafeInt(lagerplatzID))
						);
				}
				else
				{
					// Same values as the insert, minus the key column, which serves as the row
					// filter instead.
					dbConn.UpdateValues("postgresqlverbindung", "PostgresqlverbindungID=" + MsSQL_EinrichtungID.ToString(), 
						new DatabaseLibrary.Parameter("aServerIP", DatabaseLibrary.DbConnection.NullsafeString(serverIP)),
						new DatabaseLibrary.Parameter("aDatenbank", DatabaseLibrary.DbConnection.NullsafeString(datenbank)),
						new DatabaseLibrary.Parameter("aUser", DatabaseLibrary.DbConnection.NullsafeString(benutzer)), 
						new DatabaseLibrary.Parameter("aPasswort", DatabaseLibrary.DbConnection.NullsafeString(passwort)), 
						new DatabaseLibrary.Parameter("ZeitZephirImport", abgleichZeit), 
						new DatabaseLibrary.Parameter("bZephirImportAutomatisch", automatischerAbgleich), 
                        new DatabaseLibrary.Parameter("bZephirExportAutomatisch", windowsAnmeldung), 
						new DatabaseLibrary.Parameter("LagerplatzID", DatabaseLibrary.DbConnection.NullsafeInt(lagerplatzID))
						);
				}

				// Null during the first Laden, because the locker is created only after that Save
				// returns.
				if (rowVersionInfo != null)
					rowVersionInfo.Modify();

				dbConn.Commit_OBSOLETE();
				// The flags are reset only after commit, so a failed insert leaves IsNew true and
				// the next Save tries an insert again.
				IsNew = false;
				this.modified = false;
				einrichtung = this; // explicit overwrite the main-instance
			}
			catch (Exception exc)
			{
				dbConn.Rollback_OBSOLETE();
				throw exc;
			}
			
			try
			{
				TimerAktualisieren();
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Merkt, dass Änderungen am Objekt durchgeführt wurden
		/// </summary>
		public void SetModified()
		{
			this.modified = true;
		}
		#endregion

		/// <summary>
		/// Den Timer aktualisieren
		/// </summary>
		private void TimerAktualisieren()
		{
			
		}

		#region static

		/// <summary>
		/// Die main-Instanz dieser Klasse
		/// </summary>
		/// <returns></returns>
		public static MsSQLEinrichtung GetEinrichtung()
		{
			// The first call builds the instance for User.Current, which loads the row and may
			// insert the default row.
			if (einrichtung == null)
				einrichtung = new MsSQLEinrichtung(WindowsControlLibrary.Benutzerverwaltung.User.Current);
			return einrichtung;
		}
		#endregion

	



	}
}
