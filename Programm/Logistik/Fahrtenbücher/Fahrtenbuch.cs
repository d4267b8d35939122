/*
 * Represents one vehicle logbook trip and maps it to a row of the fahrtenbuch table. A new entry
 * from the user-only constructor counts as new and modified. An existing one is loaded by ID and
 * gets a row locker, through which QueryEditmode and LeaveEditmode manage the edit lock. Setters
 * validate single values. Save validates the whole trip, saves both addresses, then inserts or
 * updates the row in a transaction. Save reports validation and database errors as messages and
 * returns instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using Logistik.Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using AnschriftControls = WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Logistik.Fahrtenbücher
{
	/// <summary>
	/// Klasse zur Darstellung eines Fahrtenbuch-Datensatzes
	/// </summary>
	public class Fahrtenbuch : ILockableDatensatz, IDatabaseRow
	{
		#region Konstruktoren
		/// <summary>
		/// New entries get empty addresses and no row locker, so Editiermodus is false and
		/// QueryEditmode grants editing at once.
		/// </summary>
		public Fahrtenbuch(User User) 
		{
			anschriftVon = new AnschriftControls.Anschrift(false);
			anschriftNach = new AnschriftControls.Anschrift(false);
			user = User;
			dbConn = user.Datenbankverbindung;
			isnew = true;
			modified = true;
		}

		/// <summary>
		/// Loads before creating the locker. The addresses are only created from a matching row, so
		/// they stay null if no row has this ID.
		/// </summary>
		public Fahrtenbuch(User User, int ID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			fahrtenbuchID = ID;
			Laden();
			rowLocker = CreateDataRowLocker();
		}
		#endregion
		#region Felder
		private AnschriftControls.Anschrift anschriftNach, anschriftVon;
		private DateTime abfahrt = DateTime.Now;
		private DateTime ankunft = DateTime.Now;
		private DbConnection dbConn;
		private DataRowLocker rowLocker;
		private User user;
		private Route route;

		private bool deleted;
		/// <summary>
		/// When true, Save skips the check against the last posted trip. Save resets it to false
		/// once validation passes.
		/// </summary>
		public bool editstorno;
		private bool isnew;
		private bool modified;

		private decimal kmStandAnfang;
		private decimal kmStandEnde;
		private decimal entfernung;

		private int fahrtenbuchID;
		private int fahrzeugid;
		private int fremdid;
		private int kategorieid;
		private int nutzungsid;
		private int personalid;
		private int reiseid;
		private int routenID;
		/// <summary>
		/// Kept as 0/1 ints to match the bStorniert and bVerbucht columns; Storniert and Verbucht
		/// expose them as bool.
		/// </summary>
		private int storniert;
		private int verbucht;

		private string bemerkungen = "";
		private string fahrername = "";
		private string fahrervorname = "";
		private string nachOrt = "";
		private string nutzung = "";
		private string vonOrt = "";
		#endregion

		#region Eigenschaften
		public AnschriftControls.Anschrift AnschriftNach
		{
			get
			{
				return anschriftNach;
			}
			set
			{
				anschriftNach = value;
			}
		}

		public AnschriftControls.Anschrift AnschriftVon
		{
			get
			{
				return anschriftVon;
			}
			set
			{
				anschriftVon = value;
			}
		}

		public DateTime Abfahrt
		{
			get
			{
				return abfahrt;
			}
			set
			{
				abfahrt = value;
			}
		}

		public DateTime Ankunft
		{
			get
			{
				return ankunft;
			}
			set
			{
				ankunft = value;
			}
		}

		/// <summary>
		/// Loaded on first read if routenID is a valid ID, then cached; the RoutenID setter
		/// replaces or clears it when the ID changes.
		/// </summary>
		public Route Route
		{
			get
			{
				if (route == null && routenID.IsValidID())
				{
					route = new(user, routenID);
				}
				return route;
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
		/// False for new entries, since they have no locker.
		/// </summary>
		public bool Editiermodus
		{
			get
			{
				return rowLocker != null && rowLocker.Editiermodus;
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

		public bool Storniert
		{
			get
			{
				return storniert != 0;
			}
			set
			{
				storniert = value ? 1 : 0;
			}
		}

		public bool Verbucht
		{
			get
			{
				return verbucht != 0;
			}
			set
			{
				verbucht = value ? 1 : 0;
			}
		}

		public decimal Entfernung
		{
			get
			{
				return entfernung;
			}
			set
			{
				// Zero and negative distances throw; Laden writes the field directly and skips
				// this check.
				if (value > 0)
				{
					entfernung = value;
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Die Reise hat keine Distanz."));
				}
			}
		}

		public decimal KmStandAnfang
		{
			get
			{
				return kmStandAnfang;
			}
			set
			{
				kmStandAnfang = value;
			}
		}

		public decimal KmStandEnde
		{
			get
			{
				return kmStandEnde;
			}
			set
			{
				kmStandEnde = value;
			}
		}

		public int Fahrzeugid
		{
			get
			{
				return fahrzeugid;
			}
			set
			{
				fahrzeugid = value;
			}
		}

		public int Fremdid
		{
			get
			{
				return fremdid;
			}
			set
			{
				fremdid = value;
			}
		}

		public int ID
		{
			get
			{
				return fahrtenbuchID;
			}
		}

		public int KategorieID
		{
			get
			{
				return kategorieid;
			}
			set
			{
				kategorieid = value;
			}
		}

		public int Nutzungsid
		{
			get
			{
				return nutzungsid;
			}
			set
			{
				// Both 0 and -1 mean unset and are rejected.
				if (value != -1 && value != 0)
				{
					nutzungsid = value;
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Nutzung nicht gesetzt"));
				}
			}
		}

		public int Personalid
		{
			get
			{
				return personalid;
			}
			set
			{
				personalid = value;
			}
		}

		public int ReiseID
		{
			get
			{
				return reiseid;
			}
			set
			{
				// -1 means no trip; 0 and other negative values throw.
				if (value > 0 || value == -1)
				{
					reiseid = value;
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Ungültige ReiseID übergeben -1 für keine Reise."));
				}
			}
		}

		public int RoutenID
		{
			get
			{
				return routenID;
			}
			set
			{
				routenID = value;
				// Only a route that is already loaded is refreshed here; otherwise the Route
				// getter loads it later.
				if (route != null && route.ID != routenID)
				{
					route = routenID.IsValidID() ? new(user, routenID) : null;
				}
			}
		}

		public string Bemerkungen
		{
			get
			{
				return bemerkungen;
			}
			set
			{
				bemerkungen = value;
			}
		}

		public string Fahrername
		{
			get
			{
				return fahrername;
			}
			set
			{
				// Only the empty string is rejected; null is stored.
				if (value != "")
				{
					fahrername = value;
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Fahrer-Nachname nicht gesetzt."));
				}
			}
		}

		public string Fahrervorname
		{
			get
			{
				return fahrervorname;
			}
			set
			{
				if (value != "")
				{
					fahrervorname = value;
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Fahrer-Vorname nicht gesetzt"));
				}
			}
		}

		public string NachOrt
		{
			get
			{
				return nachOrt;
			}
			set
			{
				nachOrt = value;
			}
		}

		public string Nutzung
		{
			get
			{
				return nutzung;
			}
			set
			{
				nutzung = value;
			}
		}

		public string VonOrt
		{
			get
			{
				return vonOrt;
			}
			set
			{
				vonOrt = value;
			}
		}
		#endregion
		#region Methoden
		private DataRowLocker CreateDataRowLocker()
		{
			// Locks the fahrtenbuch row by its FahrtenbuchID, using User.Current.
			return new(User.Current, "fahrtenbuch", "FahrtenbuchID", ID);
		}

		/// <summary>
		/// Löscht einen Fahrtenbuch-Datensatz
		/// </summary>
		public void Delete()
		{
			try
			{
				// The delete runs in a transaction; on failure it is rolled back, the message is
				// shown and the flags keep their values.
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("fahrtenbuch", "FahrtenbuchID = " + ID);
				modified = false;
				isnew = false;
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				Daten.VerweisManager.SendMessage(ex.Message);
			}
		}

		/// <summary>
		/// Only clears the modified flag; field values are not reloaded.
		/// </summary>
		public void Discard()
		{
			modified = false;
		}

		/// <summary>
		/// Lädt einen Datensatz aus der Datenbank
		/// </summary>
		private void Laden()
		{
			// If no row matches, every field keeps its previous value.
			using (IDataReaderEx lesen = dbConn.getResultReaderEx("Select * FROM fahrtenbuch WHERE FahrtenbuchID= " + ID))
			{
				while (lesen.Read())
				{
					fahrzeugid = lesen.GetInt32("FahrzeugID");
					nutzungsid = lesen.GetInt32("NutzungsID");
					kategorieid = lesen.GetNullsafeInt("KategorieID", 0);
					kmStandEnde = lesen.GetDecimal("fpKmStandEnde");
					kmStandAnfang = lesen.GetDecimal("fpKmStandAnfang");
					entfernung = lesen.GetDecimal("fpEntfernung");
					abfahrt = lesen.GetDateTime("datetimeAbfahrt");
					ankunft = lesen.GetDateTime("datetimeAnkunft");
					vonOrt = lesen.GetString("aVonOrt");
					// A null route or category is read as 0.
					routenID = lesen.GetNullsafeInt("FahrzeugRouteID", 0);
					nachOrt = lesen.GetString("aNachOrt");
					fahrername = lesen.GetString("aFahrerName");
					fahrervorname = lesen.GetString("aFahrerVorname");
					bemerkungen = lesen.GetString("aBemerkungen");
					nutzung = lesen.GetString("aNutzung");
					anschriftVon = new(lesen.GetInt32("AnschriftVonID"));
					anschriftNach = new(lesen.GetInt32("AnschriftNachID"));
					personalid = lesen.GetNullsafeInt("PersID", 0);
					fremdid = lesen.GetNullsafeInt("LeihArbID", 0);
					reiseid = lesen.GetInt32("ReiseID");
					storniert = lesen.GetInt16("bStorniert");
					verbucht = lesen.GetInt16("bVerbucht");

					// 0 from a null column becomes -1, which Save, like 0, treats as no person.
					if (personalid == 0)
					{
						personalid = -1;
					}
					if (fremdid == 0)
					{
						fremdid = -1;
					}
				}
			}
		}
		
		public void LeaveEditmode()
		{
			rowLocker?.LeaveEditmode();
		}


		/// <summary>
		/// Returns true without locking when there is no locker. Once a lock is granted, the row is
		/// reloaded so that editing starts from the stored state. A failed lock is rethrown as a
		/// new EditmodeFailedException for the current user.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (rowLocker == null)
				{
					return true;
				}
				if (rowLocker.QueryEditmode())
				{
					Laden();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException)
			{
				throw new EditmodeFailedException(User.Current);
			}
		}

		/// <summary>
		/// Besitzt keine PersonalID oder eine FremdpersonalID setzt er eine Fehlermeldung
		/// aus und speichert nicht in der Datenbank
		/// </summary>
		public void Save()
		{
			try
			{
				// Checks run in order; the first failure shows its message and ends the save
				// before the database is touched.
				if (abfahrt >= ankunft)
				{
					throw new ArgumentException(Sprachtools.Translate("Die Fahrt hat keine Dauer.\nWenn Sie eine Fahrt mit Rückfahrt eingetragen prüfen Sie den Aufenthalt."));
				}
				// A true result aborts the save with the overlap message; the entry's own ID is
				// passed along with the vehicle and times.
				if (FBToolkit.CheckFahrtzeit(fahrzeugid, abfahrt, ankunft, fahrtenbuchID))
				{
					throw new ArgumentException(Sprachtools.Translate("Die Fahrtzeit überschneidet sich mit einer anderen Fahrt."));
				}
				// Unless editstorno is set, the arrival may not come before the latest arrival
				// among posted, non-cancelled trips of the same vehicle.
				if ((editstorno == false) && (Convert.ToDateTime(dbConn.gettext("SELECT MAX(datetimeAnkunft) FROM fahrtenbuch WHERE bVerbucht = 1 AND bStorniert = 0 AND FahrzeugID = " + fahrzeugid.ToString())) > ankunft))
				{
					throw new ArgumentException(Sprachtools.Translate("Die einzutragende Fahrt darf nicht vor der letzten schon verbuchten Fahrt liegen."));
				}
				if (anschriftVon.Ort == "" || anschriftVon.Plz == "")
				{
					throw new ArgumentException(Sprachtools.Translate("Die Felder Abfahrt-PLZ und Abfahrt-Ort dürfen nicht leer sein."));
				}
				if (anschriftNach.Ort == "" || anschriftNach.Plz == "")
				{
					throw new ArgumentException(Sprachtools.Translate("Die Felder Ankunft-PLZ und Ankunft-Ort dürfen nicht leer sein."));
				}
				// Every postal code character must pass Char.IsNumber, so 12345 passes and 12A45
				// fails.
				for (int i = 0; i <= anschriftVon.Plz.Length - 1; i++)
				{
					if (!(Char.IsNumber(anschriftVon.Plz, i)))
					{
						throw new ArgumentException(Sprachtools.Translate("Die Felder Abfahrt-PLZ und Ankunft-PLZ sind ungültig."));
					}
				}
				for (int i = 0; i <= anschriftNach.Plz.Length - 1; i++)
				{
					if (!(Char.IsNumber(anschriftNach.Plz, i)))
					{
						throw new ArgumentException(Sprachtools.Translate("Die Felder Abfahrt-PLZ und Ankunft-PLZ sind ungültig."));
					}
				}
			}
			catch (ArgumentException ex)
			{
				Daten.VerweisManager.SendMessage_OBSOLETE(ex.Message, Sprachtools.Translate("Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Reset only after validation passes, so a rejected save keeps the flag for the next
			// attempt.
			editstorno = false;

			try
			{
				Parameter PersID = null;
				Parameter LeihArbID = null;
				// Staff and external staff exclude each other, and 0 or -1 is written as null.
				// Example: personalid 7 with fremdid -1 writes PersID 7 and LeihArbID null.
				// Setting both throws, and the catch below shows that as a message.
				if (personalid == 0 || personalid == -1)
				{
					PersID = new("PersID", null);
					if (fremdid == 0 || fremdid == -1)
					{
						LeihArbID = new("LeihArbID", null);
					}
					else
					{
						LeihArbID = new("LeihArbID", fremdid);
					}
				}
				else
				{
					PersID = new("PersID", personalid);
					if (fremdid == 0 || fremdid == -1)
					{
						LeihArbID = new("LeihArbID", null);
					}
					else
					{
						throw new ArgumentException(Sprachtools.Translate("Es dürfen nicht PersonalID und FremdpersonalID gesetzt sein"));
					}
				}

				// The addresses are saved first so their IDs are available for AnschriftVonID and
				// AnschriftNachID.
				anschriftVon.Save();
				anschriftNach.Save();

				dbConn.BeginTransaction_OBSOLETE();

				string indizes = "";
				Parameter[] param = new Parameter[]{
												new("aBemerkungen", bemerkungen),
												new("aFahrerName", fahrername),
												new("aFahrerVorname", fahrervorname),
												new("aNachOrt", nachOrt),
												new("FahrzeugRouteID", DbConnection.NullsafeInt(routenID)),
												new("aVonOrt", vonOrt),
												new("datetimeAbfahrt", abfahrt),
												new("datetimeAnkunft", ankunft),
												new("NutzungsID", nutzungsid),
												new("aNutzung", nutzung),
												new("KategorieID", kategorieid),
												new("fpEntfernung", entfernung),
												new("fpKmStandAnfang", kmStandAnfang),
												new("fpKmStandEnde", kmStandEnde),
												new("FahrzeugID", fahrzeugid),
												new("bStorniert", storniert),
												new("bVerbucht", verbucht),
												new("AnschriftVonID", anschriftVon.ID),
												new("AnschriftNachID", anschriftNach.ID),
												new("ReiseID", reiseid),
												PersID,
												LeihArbID

												};
				// A new row stores its generated ID, so later saves update that row instead of
				// inserting again.
				if (isnew)
				{
					fahrtenbuchID = dbConn.InsertValues_ID("fahrtenbuch", param);
				}
				else
				{
					indizes = "FahrtenbuchID = " + fahrtenbuchID;
					dbConn.UpdateValues("fahrtenbuch", indizes, param);
				}

				modified = false;
				isnew = false;
				dbConn.Commit_OBSOLETE();
			}   //try
			catch (Exception ex)
			{
				// Any failure from the staff check through the commit is rolled back and shown as
				// a message; the caller gets no exception.
				dbConn.Rollback_OBSOLETE();
				Daten.VerweisManager.SendMessage(ex.Message);
			}   //catch
		}

		/// <summary>
		/// Marks unsaved changes; the property setters do not set this flag themselves.
		/// </summary>
		public void SetModified()
		{
			modified = true;
		}
		#endregion
	}
}
