/*
 * Maps one row of the werkbereich table, together with the bereiche row that points to it, onto an
 * object whose display name is taken from that Bereich. The parameterless constructor reserves a
 * new row in a transaction right away, storing its ID, creation date and generated number.
 * SaveInsert or Save later fill in the remaining columns, and Discard deletes a row that is still
 * new. The loading constructors read by number or by ID with an inner join on bereiche, and
 * History is switched off while fields are filled. Property setters record changes in a lazily
 * created HistoryLogHelper, which Save persists and Discard rejects. An opt-in static cache lets
 * GetWerkbereich hand out shared instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using PPS.Konstanten;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Interfaces;
using PersonalModul.Unternehmensstruktur;

namespace PPS.Organisationseinheiten
{

	public class Werkbereich : PPS.Betriebsmittel.AbstractDetaildatensatz, IDatensatz, IWerkbereich
	{
		#region Fields
		/// <summary>
		/// Null means caching is off. When it is set, the dictionary is shared by all callers of
		/// GetWerkbereich, so an instance changed by one caller is seen by every later caller with
		/// the same ID.
		/// </summary>
		static Dictionary<int, Werkbereich> dictCacheWerkbereich = null;
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private DatabaseLibrary.DbConnection dbConn;
		private PPS.Planung.Technologien.Logging.HistoryLogHelper histLogHelper = null;
		private LaufnummerAlpha lfdnr;
		private bool isnew;
		private bool modified;
		private bool deleted;
		private bool standardwerkbereich;
		private int werkbereichID;
		/// <summary>
		/// Zero means no Bereich is linked; the Bereich property then returns null and Bezeichnung
		/// returns "".
		/// </summary>
		private int bereichID;
		private decimal flächenKostenProQm;
		private PersonalModul.Unternehmensstruktur.Bereich bereich = null;
		#endregion

		#region Konstruktors
		/// <summary>
		/// This is the constructor for a newly created "werkbereich" object.
		/// </summary>
		public Werkbereich()
		{
			this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			this.dbConn = user.Datenbankverbindung;
			// A fresh object counts as new and modified until SaveInsert or Save clears both
			// flags.
			this.isnew = true;
			this.modified = true;

			try
			{
				// The ID reservation, number generation and insert share one transaction. On any
				// failure the transaction is rolled back and an ApplicationException carrying only
				// the original message is thrown.
				dbConn.BeginTransaction_OBSOLETE();
				this.AngelegtAm = dbConn.GetDateTime(false);
				this.werkbereichID = dbConn.NextAvailableID("werkbereich", "WerkbereichID");

				lfdnr = new LaufnummerAlpha(NummerTyp.Werkbereich, "werkbereich", "aWerkbereichNummer", null, true);
				// The generated number is assigned to the field rather than through Nummer, so
				// History.AendereNummer is not called for it.
				this.nummer = lfdnr.Nummer;
				
				// Only the ID, creation date and number are written here. All other columns stay
				// unset until SaveInsert or Save updates this row.
				dbConn.InsertValues("werkbereich",
					new Parameter("WerkbereichID", this.werkbereichID),
					new Parameter("dateErstelltAm", this.AngelegtAm),
					new Parameter("aWerkBereichNummer", this.nummer)
					);

				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();

				throw new ApplicationException(ex.Message);
			}
		}//constructor

		/// <summary>
		/// Chaining to this() inserts the row first, so ID is already valid when it is written back
		/// into the Bereich. The Bereich is then stored with update(). Without this back link, the
		/// inner joins in the loading constructors would find no row for this Werkbereich.
		/// </summary>
		public Werkbereich(PersonalModul.Unternehmensstruktur.Bereich bereich) : this()
		{
			BereichID = bereich.ID;
			Bereich = bereich;
			Bereich.WerkbereichID = ID;
			Bereich.Werkbereich = this;
			Bereich.update();
		}

		/// <summary>
		/// This is the constructor to access an existing "werkbereich" object by number.
		/// </summary>
		/// <param name="WerkbereichNummer">
		/// The nummer that identifies the requested record.
		/// </param>
		public Werkbereich(String WerkbereichNummer)
		{
			this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			this.dbConn = this.user.Datenbankverbindung;

			using (IDataReaderEx reader = dbConn.getResultReaderEx(
				"SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " werkbereich.*,werkbereich.WerkBereichID AS ID,bereiche.BereicheID FROM werkbereich JOIN bereiche ON bereiche.WerkbereichID=werkbereich.WERKBEREICHID WHERE aWerkBereichNummer=?",
				new Parameter("aWerkBereichNummer", WerkbereichNummer)))
			{
				if (reader.Read())
				{
					// History is switched off while the fields are filled. Nummer is set through
					// its property, which reports to History.
					this.History.Enabled=false;
					this.werkbereichID = reader.GetInt32("werkbereichID");
					// Only the first row is read. If several bereiche rows point to the same
					// werkbereich row, the BereicheID of the first one returned is kept.
					this.bereichID = reader.GetInt32("bereicheid");
					this.matchCode = reader.GetString("aMatchCode");
					this.Nummer = reader.GetString("aWerkBereichNummer");
					this.AngelegtAm=reader.GetDateTime("dateErstelltAm");
					this.LetzteÄnderung=reader.GetZephirDate("dateLetzteAenderung");       
		 			this.beschreibungRTF = reader.GetString("aBeschreibung");
					// This overwrites the werkbereichID read above with the aliased ID column; the
					// value is 0 if that column is null.
					this.werkbereichID = reader.GetNullsafeInt("ID", 0);
					this.kstID = reader.GetNullsafeInt("KostenstelleID", 0);
					this.ktrID = reader.GetNullsafeInt("KostentraegerID", 0);
					this.standardwerkbereich = reader.GetBoolean("bStandardwerkbereich");
					this.flächenKostenProQm = reader.GetDecimal("fpFlaechenKostenProQm");
					this.History.Enabled = true;
				}
				else
				{
					// An unknown number, or a werkbereich row with no matching bereiche row, ends
					// here. GetStandardwerkbereich catches this exception type.
					throw new ZephirRecordNotFoundException(
					    WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Werkbereich wurde nicht gefunden!"));
				}
			}
		}//constructor


		

		/// <summary>
		/// This is the constructor to access an existing "werkbereich" object by ID.
		/// </summary>
		/// <param name="id">
		/// The ID that identifies the requested record.
		/// </param>
		public Werkbereich(int id)
		{
			this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			this.dbConn = this.user.Datenbankverbindung;

			// Set before the query but replaced from the ID column once a row is found.
			this.werkbereichID = id;
			using (IDataReaderEx reader = dbConn.getResultReaderEx(
				"SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " werkbereich.*,werkBereich.WerkBereichID AS ID,bereiche.BereicheID FROM werkbereich JOIN bereiche ON bereiche.WerkbereichID=werkbereich.WerkbereichID WHERE werkbereich.WerkBereichID=" + id.ToString()
				))
			{
				if (reader.Read())
				{
					this.History.Enabled = false;
					this.bereichID = reader.GetInt32("bereicheid");
					this.matchCode = reader.GetString("aMatchCode");
					this.Nummer = reader.GetString("aWerkBereichNummer");
					this.AngelegtAm=reader.GetDateTime("dateErstelltAm");
					this.LetzteÄnderung=reader.GetZephirDate("dateLetzteAenderung");       
		 			this.beschreibungRTF = reader.GetString("aBeschreibung");
					this.werkbereichID = reader.GetNullsafeInt("ID", 0);
					this.kstID = reader.GetNullsafeInt("KostenstelleID", 0);
					this.ktrID = reader.GetNullsafeInt("KostentraegerID", 0);
					this.standardwerkbereich = reader.GetBoolean("bStandardwerkbereich");
					this.flächenKostenProQm = reader.GetDecimal("fpFlaechenKostenProQm");
					this.History.Enabled = true;
	            }
				else
				{
					throw new ZephirRecordNotFoundException(
						WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Werkbereich wurde nicht gefunden!"));
				}
			}
		}//constructor
		#endregion

		#region Funktionen/Methodes
		public static bool CacheDataFromDB
		{
			get { return dictCacheWerkbereich != null; }
			// Turning caching on keeps an existing dictionary and creates an empty one only when
			// none exists. Turning it off drops all cached instances. For example, true, true
			// keeps one cache, while true, false, true starts an empty one.
			set
			{
				if (value == false && dictCacheWerkbereich != null)
					dictCacheWerkbereich = null;
				else if (value == true && dictCacheWerkbereich == null)
					dictCacheWerkbereich = new Dictionary<int, Werkbereich>();
			}
		}
		public int BereichID
		{
			get { return bereichID; }
			set { bereichID = value; }
		}

		public Bereich Bereich
		{
			get
			{
				// The Bereich is loaded once on first access and kept. The setter replaces the
				// object without changing bereichID.
				if (bereichID == 0)
					return null;
				if (bereich == null)
					bereich = new Bereich(bereichID);
				return bereich;
			}
			set
			{
				bereich = value;
			}
		}

		public int ID
		{
			get { return werkbereichID; }
		}
		public override string Bezeichnung
		{
			get
			{
				if (Bereich != null)
					return Bereich.Bezeichnung;
				else
					return "";
			}
		}
		public bool Standardwerkbereich
		{
			get { return standardwerkbereich; }
			set { standardwerkbereich = value; }
		}
		public bool IsNew
		{
			get { return this.isnew; }
		}

		public bool Deleted
		{
			get { return this.deleted; }
		}

		public bool Modified
		{
			get { return this.modified; }
		}
		public decimal FlächenKostenProQm
		{
			get { return this.flächenKostenProQm;}
			set 
			{
                // A negative value is rejected before anything is logged, and 0 is allowed. The
                // history entry stores the old and new cost per square metre.
                if (value < 0)
				    throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Kosten pro m² Fläche dürfen nicht unter 0 liegen!"));
				this.History.AddEntry(new PPS.Planung.Technologien.Logging.HistoryCheckEntry(this.flächenKostenProQm, value, WerkbereichKonstanten.PROPERTYNAME_FLAECHENKOSTEN));
				this.flächenKostenProQm = value;
			}
		}

		public override string MatchCode
		{
			get
			{
				return base.MatchCode;
			}
			set
			{
				this.History.AddEntry(new PPS.Planung.Technologien.Logging.HistoryCheckEntry(base.MatchCode, value,Konstanten.Konstanten.MATCHCODE_PROPNAME));
				base.MatchCode = value;
			}
		}

		public override string BeschreibungRTF
		{
			get { return base.BeschreibungRTF; }
			set
			{
				this.History.AddEntry(new PPS.Planung.Technologien.Logging.HistoryCheckEntry(base.BeschreibungRTF, value,WerkbereichKonstanten.PROPERTYNAME_BESCHREIBUNG));
				base.BeschreibungRTF = value;
			}
		}

		public override string Nummer
		{
			get { return base.Nummer; }
			set
			{
				this.History.AendereNummer(base.Nummer, value);
				base.Nummer = value;
			}
		}

		public PPS.Planung.Technologien.Logging.HistoryLogHelper History
		{
			get
			{
				if(histLogHelper == null)
					histLogHelper = new PPS.Planung.Technologien.Logging.HistoryLogHelper(this, PPS.Planung.Technologien.Logging.HistoryTables.Werkbereich);
				return histLogHelper;
			}
		}

		/// <summary>
		/// Saves the modified record.
		/// </summary>
		public void Save()
		{
			try
			{
				// Every column is written from the current field values; LetzteÄnderung is not
				// refreshed here. The flags are cleared only after the commit and History.Save
				// have both succeeded.
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.UpdateValues("werkbereich", "WerkBereichID=" + werkbereichID.ToString(),
					new Parameter("aBeschreibung", this.beschreibungRTF),
					new Parameter("aWerkBereichNummer", this.nummer),
					new Parameter("aMatchCode", this.matchCode),
					new Parameter("dateErstelltAm", this.AngelegtAm),
					new Parameter("dateLetzteAenderung", this.LetzteÄnderung),
					new Parameter("KostenstelleID", this.kst),
					new Parameter("KostentraegerID", this.ktr),
					new Parameter("bStandardwerkbereich", this.standardwerkbereich),
					new Parameter("fpFlaechenKostenProQm", this.flächenKostenProQm)
				);
				dbConn.Commit_OBSOLETE();
				this.History.Save();
				this.isnew = false;
				this.modified = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE();

				throw new ApplicationException(
					WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Werkbereich ist bereits vergeben!\nBitte wählen Sie eine andere Nummer aus!"));
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		/// <summary>
		/// Saves the new record.
		/// </summary>
		public void SaveInsert()
		{
			try
			{
				// This writes the same columns as Save but does not call History.Save. Every
				// error, including a duplicate key, is wrapped in an ApplicationException with
				// only its message.
				dbConn.BeginTransaction_OBSOLETE();
				// The row reserved by the constructor is filled in, so the ID and number stay.
				dbConn.UpdateValues("werkbereich", "WerkBereichID=" + werkbereichID.ToString(),
					new Parameter("aBeschreibung", this.beschreibungRTF),
					new Parameter("aWerkBereichNummer", this.nummer),
					new Parameter("aMatchCode", this.matchCode),
					new Parameter("dateErstelltAm", this.AngelegtAm),
					new Parameter("dateLetzteAenderung", this.LetzteÄnderung),
					new Parameter("KostenstelleID", this.kst),
					new Parameter("KostentraegerID", this.ktr),
					new Parameter("bStandardwerkbereich", this.standardwerkbereich),
					new Parameter("fpFlaechenKostenProQm", this.flächenKostenProQm)
					);
				dbConn.Commit_OBSOLETE();
				this.isnew = false;
				this.modified = false;
			}
			catch (Exception e)
			{
				dbConn.Rollback_OBSOLETE();

				throw new ApplicationException(e.Message);
			}
		}

		/// <summary>
		/// Deletes the current record.
		/// </summary>
		public void Delete()
		{
			try
			{
				this.dbConn.BeginTransaction_OBSOLETE();
				// Only the werkbereich row is deleted; the bereiche row pointing to it is not
				// touched.
				dbConn.nonquery("DELETE FROM werkbereich WHERE WerkBereichID=" + this.ID.ToString());
				this.dbConn.Commit_OBSOLETE();
				this.History.Delete();
				this.deleted = true;
				this.isnew = false;
				this.modified = false;
			}
			catch (Exception e)
			{

				// Every failure is passed to VerweisManager and then reported with the same "still
				// in use" message, whatever its cause.
				Daten.VerweisManager.SendException(e);
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Datensatz wird noch verwendet!"));
			}
		}


		/// <summary>
		/// Set the modified flag to true.
		/// </summary>
		public void SetModified()
		{
			this.modified = true;
		}

		/// <summary>
		/// Set the modified flag to false.
		/// </summary>
		public void SetModifiedFalse()
		{
			this.modified = false;
		}

		/// <summary>
		/// Discard the changes to this record.
		/// </summary>
		public void Discard()
		{
			// A Werkbereich that is still new has its reserved row deleted. Otherwise only the
			// modified flag is cleared, and field values are not reloaded. In both cases pending
			// history entries are rejected.
			if (this.isnew)
			{
				this.Delete();
			}
			else
			{
				this.modified = false;
			}
			this.History.Reject();
		}
		public override string ToString()
		{
			return Bezeichnung;
		}

		/// <summary>
		/// Gets a Werkbereich identified by its ID from the Werkbereich module
		/// </summary>
		/// <param name="id">ID of the Werkbereich</param>
		/// <returns>Werkbereich object identified by the ID</returns>
		public static Werkbereich GetWerkbereich(int id)
		{
			// When caching is off, every call runs a new query and returns a new object. When it
			// is on, the first call for an ID loads and stores the instance, and later calls
			// return that same instance. A failed load throws before Add, so nothing is cached for
			// that ID.
			if (dictCacheWerkbereich == null) return new Werkbereich(id);
			Werkbereich wb = null;
			if (!dictCacheWerkbereich.TryGetValue(id, out wb))
			{
				wb = new Werkbereich(id);
				dictCacheWerkbereich.Add(id, wb);
			}
			return wb;
		}

		/// <summary>
		/// Gets the Standardwerbereich of the Werkbereich module
		/// </summary>
		/// <returns>The Standardwerkbereich</returns>
		public static Werkbereich GetStandardwerkbereich()
		{
			try
			{
				// If no row is flagged as standard, the scalar is null and ID 1 is used instead.
				// If row 1 does not exist either, the constructor throws
				// ZephirRecordNotFoundException and null is returned.
				Object id = DbConnection.Current.getScalar("SELECT " + DbConnection.Current.Functions.SQL_Cache.ExpressionString + " WerkbereichID FROM werkbereich WHERE bStandardwerkbereich=1");
				return new Werkbereich(id == null ? 1 : Convert.ToInt32(id));
			}
			catch (ZephirRecordNotFoundException)
			{
				return null;
			}
		}
		public static int GetStandardwerkbereichID()
		{
			try
			{
				Object id = DbConnection.Current.getScalar("SELECT " + DbConnection.Current.Functions.SQL_Cache.ExpressionString + " WerkbereichID FROM werkbereich WHERE bStandardwerkbereich=1");
				// Uses the same fallback to 1 as GetStandardwerkbereich but does not check that
				// row 1 exists. It returns 0 only if the lookup throws
				// ZephirRecordNotFoundException.
				return id == null ? 1 : Convert.ToInt32(id);
			}
			catch (ZephirRecordNotFoundException)
			{
				return 0;
			}
		}
		public static List<Werkbereich> GetAlleWerkbereiche(int? omitWerkbereichID=null)
		{
			List<Werkbereich> wbs = new List<Werkbereich>();
			// The inner join lists only werkbereich rows that have a bereiche row, and a row with
			// two bereiche rows appears twice. With omitWerkbereichID = 3, the query adds "WHERE
			// werkbereich.WerkbereichID<>3".
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx( 
				" SELECT werkbereich.WerkbereichID FROM werkbereich "+
				" JOIN bereiche ON bereiche.WerkbereichID=werkbereich.WerkbereichID"+
				(omitWerkbereichID == null ? "" : " WHERE werkbereich.WerkbereichID<>" + omitWerkbereichID.Value.ToString())))
			{
				while (reader.Read())
				{
					// Each row is loaded by its own constructor call, one extra query per row,
					// bypassing the static cache.
					Werkbereich wb = new Werkbereich(reader.GetInt32("WerkbereichID"));
					wbs.Add(wb);
				}
			}
			return wbs;
		}
		#endregion
	}//class Werkbereich
}//namespace PPS.Organisationseinheiten
