/*
 * Keeps running time for one production order position, per employee and optional machine, in
 * three independent counters: TA (setup), TSLohn (labour) and TSMasch (machine), each with a
 * running flag, a start time and accumulated seconds. A start method takes the database clock as
 * the start time and raises the flag; a stop method adds the elapsed seconds to the total and
 * clears the start. Both then save the row and write a LfdZeiterfassungHistorie entry inside one
 * transaction. The Aktuell properties add the time elapsed since start to the stored total without
 * saving anything. The static helpers load matching rows, stop their counters with saving switched
 * off through saveActive, and then save each row once.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using PPS.Planung.Terminierung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;
using DbConnection = DatabaseLibrary.DbConnection;
using IDatabaseRow = DatabaseLibrary.IDatabaseRow;
using DatabaseLibrary.Base;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using PPS.Ressourcen;
using FapTyp = WindowsControlLibrary.Interfaces.FapTyp;

namespace PPS.Fertigungsaufträge.BDE
{
	/// <summary>
	/// Die Zeiterfassung.
	/// </summary>
	public class LfdZeiterfassung : IDatensatz, IDatabaseRow
	{
		/// <summary>
		/// Private Variablen.
		/// </summary>
		private int id;

		/// <summary>
		/// Position ID; with mitarbeiter and maschine it forms the key that Save checks to allow
		/// only one row per combination.
		/// </summary>
		private int fapID;
		private int mitarbeiter;
		/// <summary>
		/// Zero means no machine; Save writes it as NULL and GetID matches NULL or 0 for it.
		/// </summary>
		private int maschine;
		/// <summary>
		/// Start times only carry meaning while the matching run flag is set; the stop methods
		/// reset them to DateTime.MinValue.
		/// </summary>
		private DateTime startTA;
		private DateTime startTSLohn;
		private DateTime startTSMasch;
		private bool TArun;
		private bool TSLohnrun;
		private bool TSMaschrun;
		/// <summary>
		/// Seconds accumulated over finished run intervals, excluding the interval currently
		/// running.
		/// </summary>
		private int tasec;
		private int tslsec;
		private int tsmsec;
		private bool deleted;
		private bool isnew;
		private bool modified;
		private DbConnection dbConn;
		/// <summary>
		/// When false, Save returns at once, so several stop calls can be followed by a single
		/// write of the row.
		/// </summary>
		private bool saveActive=true;

		/// <summary>
		/// Tables data holder.
		/// </summary>
		private static FertigungsauftragpositionzeiterfassungTable tab = Tables.Fertigungsauftragpositionzeiterfassung;



		/// <summary>
		/// Erstellt eine neue Zeiterfassung für den Fertigungsauftrag und Mitarbeiter.
		/// </summary>
		/// <param name="Parent">Fertigungsauftrag.</param>
		public LfdZeiterfassung(IDatensatz Parent, int MitarbeiterID, int MaschineID)
		{
			// A new record is only in memory; isnew makes the first Save insert it after checking
			// that no row exists yet for the same position, employee and machine.
			dbConn = DbConnection.Current;
			fapID = Parent.ID;
			mitarbeiter = MitarbeiterID;
			maschine = MaschineID;
			isnew = true;
			TArun = false;
			TSLohnrun = false;
			TSMaschrun = false;
		}

		/// <summary>
		/// Lädt eine Lfd-Zeiterfassung.
		/// </summary>
		public LfdZeiterfassung(int ID)
		{
			dbConn = DbConnection.Current;
			id = ID;
			Load();
		}

		/// <summary>
		/// Used by the static helpers and the loader; isnew stays false, so a later Save updates
		/// the existing row instead of inserting.
		/// </summary>
		private LfdZeiterfassung()
		{
			dbConn = DbConnection.Current;
		}

		public int FertigungsAuftragPosition	{ get { return fapID; } }
		public bool TARunning						{ get { return TArun; } }
		public bool TSLohnRunning					{ get { return TSLohnrun; } }
		public bool TSMaschineRunning				{ get { return TSMaschrun; } }
		public int MitarbeiterID					{ get { return mitarbeiter; } }
		public int MaschinenID						{ get { return maschine; } }
		public DateTime StartTA						{ get { return startTA; } }
		public DateTime StartTSLohn					{ get { return startTSLohn; } }
		public DateTime StartTSMasch				{ get { return startTSMasch; } }
		public int TAnichtAbgeschlossen				{ get { return tasec; } }
		public int TSLohnNichtAbgeschlossen			{ get { return tslsec; } }
		public int TSMaschineNichtAbgeschlossen	{ get { return tsmsec; } }

		/// <summary>
		/// Returns the total as a DateTime counted from DateTime's default value, so its
		/// time-of-day reads as the duration; e.g. 3725 s gives 01:02:05 on day one.
		/// </summary>
		public DateTime TAAktuell
		{
			get
			{
				DateTime tmp = new DateTime();
				if (TArun)
				{

					// Both sides are converted to UTC, so the difference does not depend on local
					// time zone offsets of the two values.
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTA.ToUniversalTime();
					tmp = tmp.AddSeconds(ts.TotalSeconds);
					tmp = tmp.AddSeconds(tasec);
				}
				else
				{
					tmp = tmp.AddSeconds(tasec);
				}
				return tmp;
			}
		}
		public DateTime TSLohnAktuell
		{
			get
			{
				DateTime tmp = new DateTime();
				if (TSLohnrun)
				{
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSLohn.ToUniversalTime();
					tmp = tmp.AddSeconds(ts.TotalSeconds);
					tmp = tmp.AddSeconds(tslsec);
				}
				else
				{
					tmp = tmp.AddSeconds(tslsec);
				}
				return tmp;
			}
		}
		public DateTime TSMaschineAktuell
		{
			get
			{
				DateTime tmp = new DateTime();
				if (TSMaschrun)
				{
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSMasch.ToUniversalTime();
					tmp = tmp.AddSeconds(ts.TotalSeconds);
					tmp = tmp.AddSeconds(tsmsec);
				}
				else
				{
					tmp = tmp.AddSeconds(tsmsec);
				}
				return tmp;
			}
		}

		/// <summary>
		/// Same total as TAAktuell, in whole seconds; Convert.ToInt32 rounds the elapsed part, e.g.
		/// 90.6 s running plus 30 stored gives 121.
		/// </summary>
		public int TAAktuellint
		{
			get
			{
				if (TArun)
				{
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTA.ToUniversalTime();
					return Convert.ToInt32(ts.TotalSeconds) + tasec;
				}
				return tasec;
			}
		}
		public int TSLohnAktuellint
		{
			get
			{
				if (TSLohnrun)
				{
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSLohn.ToUniversalTime();
					return Convert.ToInt32(ts.TotalSeconds) + tslsec;
				}
				return tslsec;
			}
		}
		public int TSMaschineAktuellint
		{
			get
			{
				if (TSMaschrun)
				{
					TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSMasch.ToUniversalTime();
					return Convert.ToInt32(ts.TotalSeconds) + tsmsec;
				}
				return tsmsec;
			}
		}





		/// <summary>
		/// Startet die Zeiterfassung für die Tätigkeit "TS Rüsten".
		/// </summary>
		public void StarteTsRüst()
		{
			if (TArun)
			{
				return;
			}

			// The database clock is used rather than the local one, so start and stop times on
			// different clients share one time source.
			startTA = dbConn.GetDateTime(false);
			TArun = true;
			// This first Save runs outside the transaction; on a new record it inserts and clears
			// isnew, so the Save inside the transaction then updates.
			Save();

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			// The history entry and the row update are committed together in one transaction.
			LfdZeiterfassungHistorie.Beginnen(startTA, maschine, mitarbeiter, fapID, Arbeitsschritt.Rüsten);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Startet die Zeiterfassung für die Tätigkeit "TWP Arbeitskraft".
		/// </summary>
		public void StarteTwpArbeitskraft()
		{
			// Returns early when already running, so repeated start calls keep the original start
			// time and log no second history entry.
			if (TSLohnrun)
			{
				return;
			}

			startTSLohn = dbConn.GetDateTime(false);
			TSLohnrun = true;

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			LfdZeiterfassungHistorie.Beginnen(startTSLohn, maschine, mitarbeiter, fapID, Arbeitsschritt.DurchlaufArbeitskraft);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Startet die Zeiterfassung für die Tätigkeit "TM Maschine".
		/// </summary>
		public void StarteTmpMaschine()
		{
			if (TSMaschrun)
			{
				return;
			}

			startTSMasch = dbConn.GetDateTime(false);
			TSMaschrun = true;

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			LfdZeiterfassungHistorie.Beginnen(startTSMasch, maschine, mitarbeiter, fapID, Arbeitsschritt.DurchlaufMaschine);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Stoppt die Zeiterfassung für die Tätigkeit "TS Rüsten".
		/// </summary>
		public void StoppeTsRüst()
		{
			if (!TArun)
			{
				return;
			}

			// Elapsed time is added to the total; e.g. started 10:00:00 and stopped 10:15:30 adds
			// 930 s to tasec.
			TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTA.ToUniversalTime();
			tasec += Convert.ToInt32(ts.TotalSeconds);
			TArun = false;
			// Clearing the start time marks the counter as idle in the stored row as well as
			// through TArun.
			startTA = DateTime.MinValue;
			Save();

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			LfdZeiterfassungHistorie.Beenden(maschine, mitarbeiter, fapID, Arbeitsschritt.Rüsten);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Stoppt die Zeiterfassung für die Tätigkeit "TWP Arbeitskraft".
		/// </summary>
		public void StoppeTwpArbeitskraft()
		{
			if (!TSLohnrun)
			{
				return;
			}

			TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSLohn.ToUniversalTime();
			tslsec += Convert.ToInt32(ts.TotalSeconds);
			TSLohnrun = false;
			// Unlike StoppeTsRüst, the row is saved only once, inside the transaction with the
			// history entry.
			startTSLohn = DateTime.MinValue;

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			LfdZeiterfassungHistorie.Beenden(maschine, mitarbeiter, fapID, Arbeitsschritt.DurchlaufArbeitskraft);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Stoppt die Zeiterfassung für die Tätigkeit "TM Maschine".
		/// </summary>
		public void StoppeTmpMaschine()
		{
			if (!TSMaschrun)
			{
				return;
			}

			TimeSpan ts = dbConn.GetDateTime(false).ToUniversalTime() - startTSMasch.ToUniversalTime();
			tsmsec += Convert.ToInt32(ts.TotalSeconds);
			TSMaschrun = false;
			startTSMasch = DateTime.MinValue;

			dbConn.BeginTransaction_OBSOLETE();
			Save();

			LfdZeiterfassungHistorie.Beenden(maschine, mitarbeiter, fapID, Arbeitsschritt.DurchlaufMaschine);

			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Beendet vorhandene Zeiterfassungen für einen Fertigungsauftrag.
		/// </summary>
		/// <param name="fa">Fertigungsauftrag.</param>
		public static void ZeiterfassungenBeenden(Fertigungsauftrag fa)
		{
			// The join selects the time records of all positions of the order, whether running or
			// not; the stop methods return early for idle counters.
			using (var reader = DbConnection.Current.getResultReaderEx("SELECT z.FAPZID FROM fertigungsauftragpositionzeiterfassung z JOIN fertigungsauftragsposition fap ON fap.positionid=z.PositionID AND fap.auftragid=" + fa.ID.ToString()))
			{
				while (reader.Read())
				{
					// Uses the private constructor, so Load fills the fields and the final Save
					// updates rather than inserts.
					LfdZeiterfassung ze = new LfdZeiterfassung { id = reader.GetInt32("FAPZID") };
					ze.Load();

					// With saving off, each stop call still writes its history entry in a
					// transaction but leaves the row unsaved until the Save below.
					ze.saveActive=false;
					ze.StoppeTsRüst();
					ze.StoppeTwpArbeitskraft();
					ze.StoppeTmpMaschine();
					ze.saveActive=true;

					// One write stores the stopped state and the new totals of all three counters.
					ze.Save();
				}
			}
		}

		/// <summary>
		/// Beendet vorhandene Zeiterfassungen für eine Fertigungsauftragsposition.
		/// </summary>
		/// <param name="fap">Fertigungsauftagsposition.</param>
		public static void ZeiterfassungenBeenden(FertigungsauftragPosition fap)
		{
			using (var reader = DbConnection.Current.getResultReaderEx("SELECT FAPZID FROM fertigungsauftragpositionzeiterfassung WHERE PositionID=" + fap.ID.ToString()))
			{
				// Every recording of the position is ended, since several employees
				// can record on the same position.
				while (reader.Read())
				{
					LfdZeiterfassung ze = new LfdZeiterfassung { id = reader.GetInt32("FAPZID") };
					ze.Load();

					ze.saveActive=false;
					ze.StoppeTsRüst();
					ze.StoppeTwpArbeitskraft();
					ze.StoppeTmpMaschine();
					ze.saveActive=true;

					ze.Save();
				}
			}
		}

		/// <summary>
		/// Beendet alle LfdZeiterfassungen.
		/// </summary>
		/// <returns>true wenn Umstempeln nötig ist</returns>
		public static bool AlleLfdZeiterfasungenBeenden()
		{
			// Only rows with at least one running counter are read.
			using (var reader = DbConnection.Current.getResultReaderEx("SELECT fapzid FROM fertigungsauftragpositionzeiterfassung WHERE bTArunning = 1 OR bTSLohnrunning = 1 OR bTSMaschinerunning = 1"))
			{
				bool gefunden = false;
				while (reader.Read())
				{
					// Set for each row read, so the result is true when at least one recording was
					// running and has been stopped.
					gefunden = true;
					LfdZeiterfassung ze = new LfdZeiterfassung();
					ze.id = reader.GetInt32("fapzid");
					ze.Load();

					ze.saveActive=false;
					ze.StoppeTsRüst();
					ze.StoppeTwpArbeitskraft();
					ze.StoppeTmpMaschine();
					ze.saveActive=true;

					ze.Save();
				}
				return gefunden;
			}
		}

		/// <summary>
		/// Liefert die ID einer Lfd-Zeiterfassung.
		/// </summary>
		public static int GetID(int FertigungsauftragPositionID, int mitarbeiterID, int maschinenID)
		{
			// A machine ID of 0 turns the machine condition into IS NULL OR equal to 0, mirroring
			// Save writing 0 as NULL; for a nonzero ID only the exact value matches. The result is
			// handed to Convert.ToInt32.
			return Convert.ToInt32(DbConnection.Current.gettext("SELECT " + tab.FapzID.ColumnName + " FROM " + tab.TableName + " WHERE " + tab.PositionID.ColumnName + "=" + FertigungsauftragPositionID + " AND " + tab.Mitarbeiter.ColumnName + "=" + mitarbeiterID + " AND (" + tab.Maschine.ColumnName + (maschinenID == 0 ? " IS NULL OR " + tab.Maschine.ColumnName + "=0" : "=" + maschinenID) + ")"));
		}

		/// <summary>
		/// Lädt eine LFD-Zeiterfassung.
		/// </summary>
		private void Load()
		{
			// Passes this instance, so the static loader fills these fields instead of creating
			// new objects.
			Load(this, "SELECT * FROM " + tab.TableName + " WHERE " + tab.FapzID.ColumnName + " = " + ID.ToString());
		}

		/// <summary>
		/// IDs of 0 or below are left out of the filter; e.g. (0, 7, 3) gives WHERE on employee 7
		/// AND machine 3, and (0, 0, 0) reads the whole table.
		/// </summary>
		public static ArrayList GetZeiterfassungen(int fapID, int mitarbeiterID, int maschinenID)
		{
			bool anyCondition = false;
			string filter = "SELECT * FROM " + tab.TableName;

			if (fapID > 0)
			{
				filter += " WHERE " + tab.PositionID.ColumnName + "=" + fapID;
				anyCondition = true;
			}

			if (mitarbeiterID > 0)
			{
				filter += (anyCondition ? " AND " : " WHERE ") + tab.Mitarbeiter.ColumnName + "=" + mitarbeiterID;
				anyCondition = true;
			}

			if (maschinenID > 0)
			{
				filter += (anyCondition ? " AND " : " WHERE ") + tab.Maschine.ColumnName + "=" + maschinenID;
			}

			return Load(null, filter);
		}

		/// <summary>
		/// With ze null, a new instance is built for each row; with ze set, every row is written
		/// into that one instance, which is then added once per row and ends up holding the last
		/// row's values.
		/// </summary>
		private static ArrayList Load(LfdZeiterfassung ze, string query)
		{
			ArrayList zeiterfassungen = new ArrayList();
			using (var reader = DbConnection.Current.getResultReaderEx(query))
			{
				while (reader.Read())
				{
					LfdZeiterfassung zeit;
					if (ze == null)
					{
						zeit = new LfdZeiterfassung();
					}
					else
					{
						zeit = ze;
					}
					zeiterfassungen.Add(zeit);
					zeit.id = reader.GetInt32(tab.FapzID.ColumnName);
					zeit.fapID = reader.GetInt32(tab.PositionID.ColumnName);
					// NULL employee or machine columns become 0, matching the in-memory meaning of
					// no machine.
					zeit.mitarbeiter = reader.GetNullsafeInt(tab.Mitarbeiter.ColumnName, 0);
					zeit.maschine = reader.GetNullsafeInt(tab.Maschine.ColumnName, 0);
					zeit.startTA = reader.GetDateTime(tab.DatetimeStartTA.ColumnName);
					zeit.startTSLohn = reader.GetDateTime(tab.DatetimeStartTSLohn.ColumnName);
					zeit.startTSMasch = reader.GetDateTime(tab.DatetimeStartTSMaschine.ColumnName);
					zeit.TArun = reader.GetBoolean(tab.bTArunning.ColumnName);
					zeit.TSLohnrun = reader.GetBoolean(tab.bTSLohnrunning.ColumnName);
					zeit.TSMaschrun = reader.GetBoolean(tab.bTSMaschinerunning.ColumnName);
					zeit.tasec = reader.GetInt32(tab.TASec.ColumnName);
					zeit.tslsec = reader.GetInt32(tab.TSLohnSec.ColumnName);
					zeit.tsmsec = reader.GetInt32(tab.TSMaschSec.ColumnName);
				}
			}
			return zeiterfassungen;
		}



		#region IDatensatz Member

		public bool Deleted
		{
			get
			{
				return deleted;
			}
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
		}

		public void SetModified()
		{
			modified = true;
		}

		/// <summary>
		/// Reloads the row by its ID, overwriting any unsaved changes to the fields.
		/// </summary>
		public void Discard()
		{
			Load();
		}

		public void Delete()
		{
			dbConn.BeginTransaction_OBSOLETE();
			// The row is removed first; the in-memory fields are then reset to zero and MinValue.
			dbConn.nonquery("delete from " + tab.TableName + " where " + tab.FapzID.ColumnName + " = " + ID);
			dbConn.Commit_OBSOLETE();


			// With this flag set, any later Save throws instead of writing.
			deleted = true;

			fapID = 0;
			id = 0;
			mitarbeiter = 0;
			startTA = DateTime.MinValue;
			startTSLohn = DateTime.MinValue;
			startTSMasch = DateTime.MinValue;
			TArun = false;
			TSLohnrun = false;
			TSMaschrun = false;
			tasec = 0;
			tslsec = 0;
			tsmsec = 0;
		}

		public void Save()
		{
			// Lets the static helpers bundle several stop calls into one write.
			if (!saveActive)
				return;

			if (deleted)
				throw new ApplicationException(Sprachtools.Translate("Objekt wurde gelöscht."));

			// For a new record, an existing row with the same position, employee and machine is
			// rejected before anything is written.
			if (isnew && GetID(fapID, mitarbeiter, maschine) != 0)
				throw new InvalidOperationException(Sprachtools.Translate("Zu einer Fertigungsauftragsposition darf nicht mehr als eine Zeitmessung gleichzeitig erfolgen."));

			dbConn.BeginTransaction_OBSOLETE();

			if (isnew)
			{
				// Insert returns the generated ID, which replaces the 0 held until now.
				id = dbConn.InsertValues_ID(tab.TableName,
												new Parameter(tab.PositionID.ColumnName, fapID),
												new Parameter(tab.Mitarbeiter.ColumnName, mitarbeiter),
												(maschine == 0 ? new Parameter(tab.Maschine.ColumnName, DBNull.Value) : new Parameter(tab.Maschine.ColumnName, maschine)),
												new Parameter(tab.DatetimeStartTA.ColumnName, startTA),
												new Parameter(tab.DatetimeStartTSLohn.ColumnName, startTSLohn),
												new Parameter(tab.DatetimeStartTSMaschine.ColumnName, startTSMasch),
												new Parameter(tab.bTArunning.ColumnName, TArun),
												new Parameter(tab.bTSLohnrunning.ColumnName, TSLohnrun),
												new Parameter(tab.bTSMaschinerunning.ColumnName, TSMaschrun),
												new Parameter(tab.TASec.ColumnName, tasec),
												new Parameter(tab.TSLohnSec.ColumnName, tslsec),
												new Parameter(tab.TSMaschSec.ColumnName, tsmsec));

				// From here on Save updates this row by its ID.
				isnew = false;
			}
			else
			{
				// An update writes all columns, so every field of the object overwrites the stored
				// row.
				dbConn.UpdateValues(tab.TableName, tab.FapzID.ColumnName + " = " + id,
											new Parameter(tab.PositionID.ColumnName, fapID),
											new Parameter(tab.Mitarbeiter.ColumnName, mitarbeiter),
											(maschine == 0 ? new Parameter(tab.Maschine.ColumnName, DBNull.Value) : new Parameter(tab.Maschine.ColumnName, maschine)),
											new Parameter(tab.DatetimeStartTA.ColumnName, startTA),
											new Parameter(tab.DatetimeStartTSLohn.ColumnName, startTSLohn),
											new Parameter(tab.DatetimeStartTSMaschine.ColumnName, startTSMasch),
											new Parameter(tab.bTArunning.ColumnName, TArun),
											new Parameter(tab.bTSLohnrunning.ColumnName, TSLohnrun),
											new Parameter(tab.bTSMaschinerunning.ColumnName, TSMaschrun),
											new Parameter(tab.TASec.ColumnName, tasec),
											new Parameter(tab.TSLohnSec.ColumnName, tslsec),
											new Parameter(tab.TSMaschSec.ColumnName, tsmsec));

			}
			dbConn.Commit_OBSOLETE();
		}

		public int ID
		{
			get
			{
				return id;
			}
		}

		#endregion

		/// <summary>
		/// Prüft ob eine Ressource zu einem beliebigen Datum in der Produktion bzw. im Lohndurchlauf ist.
		/// </summary>
		/// <param name="date2check">Tag an dem der Check auf Produktivität erfolgt.</param>
		/// <param name="iri">Die Ressource.</param>
		public static bool InProduktion(DateTime date2check, Ressource iri)
		{
			// Counts rows that have a matching counter running since date2check or earlier; one
			// such row is enough to return true.
			string query = "SELECT COUNT(*) FROM fertigungsauftragpositionzeiterfassung WHERE ";

			if (iri.FapTyp == FapTyp.Arbeitskraft)
			{
				// An employee counts as busy through setup or labour time, a machine below through
				// setup or machine time.
				query += "Mitarbeiter=" + iri.ID + " AND ((bTArunning && datetimeStartTA<= '" + DbConnection.DateTimeToDBString(date2check) + "') OR (bTSLohnrunning && datetimeStartTSLohn<= '" + DbConnection.DateTimeToDBString(date2check) + "'))";
			}
			else if (iri.FapTyp == FapTyp.Maschine)
			{
				query += "Maschine=" + iri.ID + " AND ((bTArunning && datetimeStartTA<= '" + DbConnection.DateTimeToDBString(date2check) + "') OR (bTSMaschinerunning && datetimeStartTSMaschine<= '" + DbConnection.DateTimeToDBString(date2check) + "'))";
			}

			int count = Convert.ToInt32(DbConnection.Current.gettext(query));

			return count > 0;
		}
	}
}
