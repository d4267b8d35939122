/*
 * Keeps a change log for one element: rows of user ID, message and timestamp in a table whose name
 * and ID column are passed in. The constructors either load all rows for the element ordered by
 * timestamp or start with an empty list. Save inserts a row and appends it to the in-memory list.
 * Delete removes the element's rows from the database only. Entries are read one at a time through
 * getNextEntry, and Reset moves back to the start. The first entry counts as CREATED and every
 * later one as CHANGED. PropertyHistoryEntry separately tracks the old and new value of one named
 * property and turns them into a translated message.
 */
using DatabaseLibrary;


using System;
using System.Collections;

namespace PPS.Planung.Arbeitsgänge {

	/// <summary>
	/// Handler für die Eigenschaftshistorie der LVP-Daten
	/// </summary>
	public class History {
		/// <summary>
		/// Column names shared by the insert in Save and the select in load.
		/// </summary>
		private const string TIMESTAMP = "TIMESTAMP";
		private const string USERID = "USERID";
		private const string MESSAGE = "AMESSAGE";
		private string table;
		private int elementid;
		private string idname;

		private ArrayList entries;

		/// <summary>
		/// Index of the next entry that getNextEntry returns; load and Reset set it to 0.
		/// </summary>
		private int position;	// für die Bereitstellung der Einträge in eine Liste/Konsole

		

		/// <summary>
		/// Loads at once; a database error reaches the caller as an ApplicationException.
		/// </summary>
		public History(string table, string idname, int elementid) {
			initValues(table, idname, elementid);
			load(DbConnection.Current);
		}

		/// <summary>
		/// With load false, no database access takes place and the list starts empty.
		/// </summary>
		public History(string table, string idname, int elementid, bool load) {

			if(!load) {
				initValues(table, idname, elementid);
				this.entries = new System.Collections.ArrayList();
			}
			else {
				try {
					initValues(table, idname, elementid);
					this.load(DbConnection.Current);
				}
				catch(Exception e) {
					throw new ApplicationException(e.Message);
				}
			}
		}

		/**
		 * Löscht die History einschliesslich aller Property-History
		 * @param dbconn Datenbankverbindung
		 */
		public void Delete(DbConnection dbconn) {
			// Removes every row whose ID column equals elementid; the in-memory entries and the
			// cursor are left as they are.
			try {
				dbconn.DeleteMultipleRows(this.table, idname + "=" + this.elementid);
			}
			catch (Exception e) {
				throw new ApplicationException(e.Message);
			}

		}

		/**
		 * Speichere den Histroy-Eintrag.
		 * @param dbconn	Datenbankverbindung
		 * @param userid	Anwender-ID des aktuellen Anwenders
		 * @param message	Aenderungsnachricht(en)
		 */
		public void Save(DbConnection dbconn, int userid, string message) {

			// The timestamp is stored as DateTime ticks taken from the connection's time. The new
			// entry is marked CREATED only when the list is empty, so after a constructor call
			// with load false the first save is marked CREATED even if rows already exist.
			try {
				long timestamp = dbconn.GetDateTime(false).Ticks;
				dbconn.InsertValues_ID(this.table, new Parameter(USERID, userid), new Parameter(idname, elementid), new Parameter(MESSAGE, message), new Parameter(TIMESTAMP, timestamp));
				this.entries.Add(new HistoryEntry(userid, message, timestamp, entries.Count==0));
			}
			catch (Exception e) {
				throw new ApplicationException(e.Message);
			}
		}

		/**
		 * @return nächsten oder letzten Eintrag (Interator)
		 */
		public HistoryEntry getNextEntry() {
			// Returns the entry at the cursor and then advances it. With two entries, successive
			// calls return the first entry, the second, then null until Reset is called. A failed
			// cast also returns null.
			if(this.position < entries.Count) {
				try {
					return (HistoryEntry) (entries[this.position++]);
				}
				catch (Exception) {
					return null;
				}
			}
			else	// keine oder nicht mehr Einträge in der Liste
				return null;
		}

		/**
		 * setzt den Interator auf den ersten Eintrag zurück.
		 */
		public void Reset() {
			this.position = 0;
		}


		/**
		 * Einfa che Werte initialisieren.
		 * @param t Name der Tabelle
		 * @param ip Name der ElementID der Tabelle
		 * @param elementid ElementsID
		 */
		private void initValues(string t, string ip, int elementid) {
			this.table		= t;
			this.idname		= ip;
			this.elementid	= elementid;
			this.entries	= new System.Collections.ArrayList();
		}

		/**
		 * lade die Einträge aus der Datenbank in dise Instanz
		 * @param dbconn Datenbankverbindung 
		 */
		private void load(DbConnection dbconn) {
			try {
				// The rows are sorted by timestamp ascending, so the oldest row becomes the
				// CREATED entry.
				using (IDataReaderEx reader = dbconn.getResultReaderEx("SELECT h.USERID, h.AMESSAGE, h.TIMESTAMP FROM " + this.table + " h WHERE " + this.idname + "=" + this.elementid + " ORDER BY h.TIMESTAMP")) {
					this.entries = new System.Collections.ArrayList();
					bool first = true;
					while(reader.Read()) {
						entries.Add (new HistoryEntry(reader.GetInt16(USERID), reader.GetString(MESSAGE), reader.GetInt64(TIMESTAMP), first));
						if(first) first = false;
					}
					position = 0;
				}
			}
			catch(Exception e) {
				// After a failure the list is emptied, so the instance never keeps a partial load
				// before the error is rethrown.
				entries = new ArrayList();
				throw new ApplicationException(e.Message);
			}
		}

		
		///=======================================
		/// History-Eintraege
		///=======================================

		public class HistoryEntry
		{

			private int userID;
			private string message;
			private string type;
			private long timestamp;

			/**
			 * Konstruktor
			 * @param user		Anwender-ID
			 * @param message	Text-Nachricht
			 * @param timestamp Zeitstempel
			 * @param isFirst   Flag, ob den ersten Eintrag (isFirst=true) bedeutet
			 */
			public HistoryEntry(int user, string message, long timestamp, bool isFirst) 
			{
				this.userID = user;
				this.message = message;
				this.timestamp = timestamp;
				this.type = isFirst ? "CREATED" : "CHANGED";
			}

			public int UserID { get { return this.userID;	}}

			public string Message { get { return this.message; } }

			public string Type { get { return this.type; }}

			public long Timestamp 	{ get { return this.timestamp; }}

			/**
			 * @return	Zeitstempel als String
			 */
			public string GetDate() {

				// The stored ticks are turned back into a DateTime and formatted with the current
				// culture.
				return new System.DateTime(this.Timestamp).ToString();
			}

		}	// End-of-Class HistorytEntry
	
	}

	/// <summary>
	/// Tracks one property's old and new value to decide which message applies: new, changed,
	/// removed, or none.
	/// </summary>
	public class PropertyHistoryEntry
	{
		// Eigenschafts- und Artnamen
		private string propertyname;
		private string oldvalue;
		private string newvalue;
		private bool changed;

		public PropertyHistoryEntry(string pname) {
			Initialize(pname);
		}

		public PropertyHistoryEntry(string pname, string oldvalue) {
			Initialize(pname);
			this.oldvalue = oldvalue;
		}

		private void Initialize(string pname) {
			propertyname = pname;
			changed = false;
			oldvalue = null;
			newvalue = null;
		}

		public void ChangeProperty(string newvalue) {

			// Example with old "A": a new value of "B" marks a change, and passing "A" again
			// clears it. Passing null counts as a change to null. With no old value, any new
			// value, including null, counts as new.
			if(oldvalue != null && !oldvalue.Equals(newvalue)) {
				this.newvalue = newvalue;
				this.changed = true;
			}
			else if(oldvalue != null && oldvalue.Equals(newvalue)) {
				this.newvalue = null;
				this.changed = false;
			}
			else if(oldvalue == null) {
				this.newvalue = newvalue;
				changed = true;
			}
		}

		/// <summary>
		/// Both values become null with changed set, so IsNew is also true; ToString and
		/// ToShortString test IsRemoved first for that reason.
		/// </summary>
		public void RemoveProperty() {
			this.oldvalue = null;
			this.newvalue = null;
			this.changed = true;
		}

		public override string ToString() {
			// The order of the checks matters: IsRemoved implies IsNew, and an unchanged entry
			// yields an empty string.
			if(IsRemoved)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde entfernt");
			else if(IsNew)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde mit \"{0}\" angelegt", new object[]{newvalue});
			else if(HasChanged)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde von \"{0}\" auf \"{1}\" geändert", new object[]{oldvalue, newvalue});
			else
				return "";
		}

		public string ToShortString() {
			if(IsRemoved)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde entfernt");
			else if(IsNew)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde angelegt");
			else if(HasChanged)
				return propertyname + WindowsControlLibrary.Globalization.Sprachtools.Translate(" wurde geändert");
			else
				return "";
		}


		/// <summary>
		/// Needs an old value, so a newly added property never reports as changed.
		/// </summary>
		public bool HasChanged { get { return oldvalue != null && changed; }	}

		public bool IsNew { get { return changed && oldvalue == null; }	}

		public bool IsRemoved { get { return changed && oldvalue == null && newvalue == null; }	}

		/// <summary>
		/// True exactly when ToString and ToShortString return a non-empty text.
		/// </summary>
		public bool HasMessage { get { return IsNew || IsRemoved || HasChanged; }	}
	}
}
