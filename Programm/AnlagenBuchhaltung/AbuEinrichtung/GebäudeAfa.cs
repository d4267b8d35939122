/*
 * Keeps one row of table SonderGebaeudeAfa in memory and writes it back: special or building
 * depreciation rules with validity range, maximum rate, period and minimum retention. The
 * parameterless constructor inserts a row at once to obtain an ID, so Save only ever updates.
 * Editing goes through a DataRowLocker: QueryEditmode takes the lock and reloads the row, Delete
 * requests it first, and LeaveEditmode releases it. The two static list methods select IDs by the
 * bSonderAfa flag and build a loaded object for each. The step count is not a column but is
 * counted from GebaeudeAfaStufe on every load.
 */
using System;
using System.Collections;
using System.Data;

using DatabaseLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace AnlagenBuchhaltung.AbuEinrichtung
{
	public class SonderGebäudeAfa
	{
		public static readonly char[] Separators = new char[] {'\\','/','.'};
		private ZephirDate dateGültigBis;
		private ZephirDate dateGültigVon;
		private User user;
		private DbConnection dbConn;
		/// <summary>
		/// Created lazily by RowVersionInfo or set by the Load methods and constructors; stays null
		/// when CreateDataRowLocker returns null.
		/// </summary>
		private DataRowLocker rowVersionInfo;

		private bool bSonderAfa;
		private bool deleted;
		private bool isnew;
		private bool modified;
		private decimal satzMaximal;
		private int mindestverbleib;
		private int sonderGebäudeAfaID;
		private int stufenanzahl;
		private int zeitraum;
		private string aAfaArt;
		private string aZusatzangaben;
		/// <summary>
		/// Inserts a row from the current field values, empty strings for the texts and defaults
		/// for the rest, and stores the returned ID; user stays unset here.
		/// </summary>
		public SonderGebäudeAfa()
		{
			dbConn = DbConnection.Current;
			this.aAfaArt = "";
			this.aZusatzangaben = "";
			this.sonderGebäudeAfaID = dbConn.InsertValues_ID ("SonderGebaeudeAfa",
				new Parameter("aAfaArt",aAfaArt),
				new Parameter("dateGueltigVon",dateGültigVon),
				new Parameter("dateGueltigBis",dateGültigBis),
				new Parameter("fpSatzMax",satzMaximal),
				new Parameter("zeitraum",zeitraum),
				new Parameter("mindestverbleib",mindestverbleib),
				new Parameter("aZusatzangaben",aZusatzangaben),
				new Parameter("bSonderAfa",bSonderAfa)			
				);
			this.isnew = true;
		}
		/// <summary>
		/// With ID 0 nothing is read and no locker is created, so the fields keep their defaults
		/// until RowVersionInfo creates one on demand.
		/// </summary>
		public SonderGebäudeAfa(int ID)
		{
			this.user = User.Current;
			this.dbConn = DbConnection.Current;
			this.sonderGebäudeAfaID = ID;
			if(ID != 0)
			{
				this.Load(ID);
			}
		}
		/// <summary>
		/// Loads unconditionally, so a missing row throws; Load(int) already sets a locker, which
		/// is then replaced by a freshly created one.
		/// </summary>
		public SonderGebäudeAfa(User User, int SonderGebäudeAfaID)
		{
			this.user = User;
			this.dbConn = user.Datenbankverbindung;
			this.sonderGebäudeAfaID = SonderGebäudeAfaID;
			this.Load (sonderGebäudeAfaID);
			this.rowVersionInfo = this.CreateDataRowLocker();
		}
	

		public ZephirDate DateGültigBis
		{
			get
			{
				return dateGültigBis;
			}
			set
			{
				dateGültigBis = value;
			}
		}

		public ZephirDate DateGültigVon
		{
			get
			{
				return dateGültigVon;
			}
			set
			{
				dateGültigVon = value;
			}
		}

		/// <summary>
		/// Can still return null if no current user exists and the ID is 0, since
		/// CreateDataRowLocker then yields null.
		/// </summary>
		public DataRowLocker RowVersionInfo
		{
			get
			{
				if(rowVersionInfo == null)
				{
					rowVersionInfo = this.CreateDataRowLocker();
				}
				return rowVersionInfo;
			}
		}
		public bool Deleted
		{
			get
			{
				return deleted;
			}
		}
		/// <summary>
		/// Reads the field, not RowVersionInfo, so it reports false if no locker was created yet.
		/// </summary>
		public bool Editiermodus
		{
			get
			{
				return this.rowVersionInfo != null && this.rowVersionInfo.Editiermodus;
			}
		}
		public bool IsNew
		{
			get
			{
				return this.isnew;
			}
		}
		public bool Modified
		{
			get
			{
				return modified;
			}
		}
		public bool SonderAfa
		{
			get
			{
				return bSonderAfa;
			}
			set
			{
				bSonderAfa = value;
			}
		}
	
		public decimal SatzMaximal
		{
			get
			{
				return satzMaximal;
			}
			set
			{
				satzMaximal = value;
			}
		}
		public int ID
		{
			get
			{
				return this.sonderGebäudeAfaID;
			}
		}

		public int Mindestverbleib
		{
			get
			{
				return mindestverbleib;
			}
			set
			{
				mindestverbleib = value;
			}
		}
		public int Stufenanzahl
		{
			get
			{
				return stufenanzahl;
			}
			set
			{
				stufenanzahl = value;
			}
		}
		public int Zeitraum
		{
			get
			{
				return zeitraum;
			}
			set
			{
				zeitraum = value;
			}
		}
		public string AfaArt
		{
			get
			{
				return aAfaArt;
			}
			set
			{
				aAfaArt = value;
			}
		}

		public string Zusatzangaben
		{
			get
			{
				return aZusatzangaben;
			}
			set
			{
				aZusatzangaben = value;
			}
		}
		/// <summary>
		/// Returns null only when both User.Current is null and the ID is 0; note it uses
		/// User.Current, not the user passed to the constructor.
		/// </summary>
		public DataRowLocker CreateDataRowLocker()
		{
			if(User.Current != null || this.sonderGebäudeAfaID != 0)
			{
				return new DataRowLocker (User.Current,"SonderGebaeudeAfa", 
					"SonderGebaeudeAfaID", this.sonderGebäudeAfaID);
			}
			return null;
		}

		/// <summary>
		/// Same condition and arguments as CreateDataRowLocker; the Load methods call this one.
		/// </summary>
		public DataRowLocker CreateRowVersionInfo()
		{
			if(User.Current != null || this.sonderGebäudeAfaID != 0)
			{
				return new DataRowLocker (User.Current, "SonderGebaeudeAfa", 
					"SonderGebaeudeAfaID", this.sonderGebäudeAfaID);
			}
			return null;
		}
		/// <summary>
		/// The result of QueryEditmode is not checked here; only an EditmodeFailedException,
		/// rethrown as ApplicationException, stops the delete.
		/// </summary>
		public void Delete()
		{
			this.QueryEditmode();
			try
			{
				dbConn.nonquery("delete from SonderGebaeudeAfa where SonderGebaeudeAfaID = " + this.ID.ToString());
				this.deleted = true;
			}
			catch(ApplicationException)
			{
				this.deleted = false;
				throw new ApplicationException ( 
					Sprachtools.Translate (
					"Die Sonder- oder Gebäudeabschreibung kann nicht gelöscht werden"));
			}
		}
		/// <summary>
		/// Counts the GebaeudeAfaStufe rows linked to this ID; the query result comes back as text
		/// and is converted with Convert.ToInt32.
		/// </summary>
		public int GetStufenAnzahl()
		{
			int stufenanzahl = Convert.ToInt32(dbConn.gettext(string.Format
				("SELECT Count(GebaeudeAfaStufeID) FROM GebaeudeAfaStufe WHERE SonderGebaeudeAfaID = {0}",this.ID)));
			return stufenanzahl;
		}
		public void LeaveEditmode()
		{
			this.RowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// Reloads the current ID and turns every failure, including a missing row, into one
		/// generic load error; an existing locker is kept.
		/// </summary>
		private void Load()
		{
			string query;
			query = string.Format("SELECT * FROM SonderGebaeudeAfa WHERE SonderGebaeudeAfaID = {0}",this.ID);
			try
			{
				using(DataReaderEx dr = this.dbConn.getResultReaderEx(query))
				{
					if (!dr.Read()) 
					{
						throw new ApplicationException ( 
							Sprachtools.Translate (
							"Die Sonder- oder Gebäudeabschreibung konnte nicht gefunden werden"));
					}
					this.AfaArt = dr.GetString("aAfaArt");
					this.Zusatzangaben = dr.GetString("aZusatzangaben");
					this.dateGültigBis = dr.GetZephirDate ("dateGueltigBis");
					this.dateGültigVon = dr.GetZephirDate ("dateGueltigVon");
					mindestverbleib = dr.GetInt32("mindestverbleib");
					this.SatzMaximal = dr.GetDecimal("fpSatzMax");
					this.zeitraum = dr.GetInt32("zeitraum");
					this.SonderAfa = dr.GetBoolean("bSonderAfa");
					this.stufenanzahl = this.GetStufenAnzahl();
					
				}
				if (this.rowVersionInfo == null)
					this.rowVersionInfo = CreateRowVersionInfo();
			}
			catch (Exception )
			{
				throw new ApplicationException (Sprachtools.Translate (
					"Fehler beim Laden der Sonder- oder Gebäudeabschreibung #{0}\" aufgetreten",
					this.ID));
			}
		}
		/// <summary>
		/// Unlike Load(), this has no catch, so a missing row surfaces with its own message; when
		/// dbConn is null nothing is read, yet the locker is still replaced.
		/// </summary>
		private void Load (int ID)
		{
			if(dbConn != null)
			{
				string query = string.Format("SELECT * FROM SonderGebaeudeAfa WHERE SonderGebaeudeAfaID = {0}",ID);
				using(IDataReaderEx dr = dbConn.getResultReaderEx(query))
				{
					if (!dr.Read()) 
					{
						throw new ApplicationException ( 
							Sprachtools.Translate (
							"Die Sonder- oder Gebäudeabschreibung konnte nicht gefunden werden"));
					}
					this.AfaArt = dr.GetString("aAfaArt");
					this.Zusatzangaben = dr.GetString("aZusatzangaben");
					this.dateGültigBis = dr.GetZephirDate ("dateGueltigBis");
					this.dateGültigVon = dr.GetZephirDate ("dateGueltigVon");
					mindestverbleib = dr.GetInt32("mindestverbleib");
					this.SatzMaximal = dr.GetDecimal("fpSatzMax");
					this.zeitraum = dr.GetInt32("zeitraum");
					this.SonderAfa = dr.GetBoolean("bSonderAfa");
					// GetStufenAnzahl queries by this.ID, not by the parameter; the constructors
					// set the field before calling, so both agree.
					this.stufenanzahl = this.GetStufenAnzahl();
				}
				
			}
			this.rowVersionInfo = CreateRowVersionInfo();
		}
		/// <summary>
		/// A new object never enters edit mode; on success the row is reloaded so edits start from
		/// the values currently stored.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if(this.IsNew)
				{
					return false;
				}
				if(this.RowVersionInfo.QueryEditmode())
				{
					this.Load();
					return true;
				}
				return false;
			}
			catch(WindowsControlLibrary.Base.EditmodeFailedException ex)
			{
				throw new ApplicationException (Sprachtools.Translate (
					"Die Sonder- oder Gebäudeabschreibung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird",
					ex.User.VollName));
			}
		}
		/// <summary>
		/// Only clears the flags; field values are not restored and the edit lock is not released.
		/// </summary>
		public void Reject()
		{
			this.modified = false;
			this.isnew = false;
		}

		/// <summary>
		/// Always an UPDATE, which works for new objects because their row was inserted by the
		/// constructor; stufenanzahl is not written, and edit mode is left unchanged.
		/// </summary>
		public void Save()
		{
			if (this.dbConn == null)
				this.dbConn = DbConnection.Current;

			dbConn.UpdateValues("SonderGebaeudeAfa","SonderGebaeudeAfaID =" + 
				this.ID.ToString(),
				new Parameter("aAfaArt",aAfaArt), 
				new Parameter("dateGueltigVon",dateGültigVon),
				new Parameter("dateGueltigBis",dateGültigBis),
				new Parameter("fpSatzMax",satzMaximal),
				new Parameter("zeitraum",zeitraum),
				new Parameter("mindestverbleib",mindestverbleib),
				new Parameter("aZusatzangaben",aZusatzangaben),
				new Parameter("bSonderAfa",bSonderAfa)			
				);
		
			this.isnew = false;
			this.modified = false;
		}
		public void SetModified()
		{
			this.modified = true;
		}
		/// <summary>
		/// Returns rows with bSonderAfa = 0; each object runs its own load and count queries while
		/// this reader is still open, and no match gives an empty list.
		/// </summary>
		public static IList GetGebäudeAfaListe(User User)
		{
			IList sdlist = new ArrayList();

			string query = "SELECT SonderGebaeudeAfaID FROM SonderGebaeudeAfa WHERE bSonderAfa = 0";
		
			if(sdlist.Count >= 0)
			{
				using(IDataReaderEx dr = User.Datenbankverbindung.getResultReaderEx(query))
				{
					while(dr.Read())
					{
						SonderGebäudeAfa sd = new SonderGebäudeAfa(User, dr.GetInt32("SonderGebaeudeAfaID"));
						sdlist.Add(sd);
					}
				}
			}
			return sdlist;
		}
		/// <summary>
		/// Same as GetGebäudeAfaListe but for rows with bSonderAfa = 1.
		/// </summary>
		public static IList GetSonderAfaListe(User User)
		{
			IList sdlist = new ArrayList();

			string query = "SELECT SonderGebaeudeAfaID FROM SonderGebaeudeAfa WHERE bSonderAfa = 1";
		
			if(sdlist.Count >= 0)
			{
				using(IDataReaderEx dr = User.Datenbankverbindung.getResultReaderEx(query))
				{
					while(dr.Read())
					{
						SonderGebäudeAfa sd = new SonderGebäudeAfa(User, dr.GetInt32("SonderGebaeudeAfaID"));
						sdlist.Add(sd);
					}
				}
			}
			return sdlist;
		}
	}
}
