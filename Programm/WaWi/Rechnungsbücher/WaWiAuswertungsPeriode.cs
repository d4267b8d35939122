/*
 * Holds one reporting period, stored as a month and year start and end in the
 * WaWiAuswertungsPeriode table, and handles loading, saving, deleting and row locking through a
 * DataRowLocker. Loading an existing period creates the locker first and then reads the row, while
 * a new period gets its locker only on its first Save, after the insert has produced an ID.
 * Abschliessen ties the methods together: it locks this period, builds and saves the following
 * period of equal length, marks this one closed, and points the WaWi settings at the new period.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Rechnungsbücher
{
	public class WaWiAuswertungsPeriode : ILockableDatensatz
	{
		/// <summary>
		/// Row lock for this period; it stays null for a new period until Save has inserted the
		/// row.
		/// </summary>
		private DataRowLocker rowVersionInfo;
		private User user;
		private DbConnection dbConn;

		private bool abgeschlossen;
		private bool isDeleted;
		private bool isNew;
		private bool isModified;

		private int id;
		private int jahrAnfang;
		private int jahrEnde;
		private int monatAnfang;
		private int monatEnde;
		private string bezeichnung;

		/// <summary>
		/// New, unsaved period: isNew makes the next Save insert a row instead of updating one.
		/// </summary>
		public WaWiAuswertungsPeriode(User User)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			isNew = true;
			isModified = true;
			abgeschlossen = false;
		}

		/// <summary>
		/// Existing period: throws ApplicationException from Load if no row has this ID.
		/// </summary>
		public WaWiAuswertungsPeriode(User User, int ID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			id = ID;
			rowVersionInfo = CreateDataRowLocker();
			Load();
		}

		public User User
		{
			get { return user; }
		}

		public bool Abgeschlossen
		{
			get { return abgeschlossen; }
			set
			{
				abgeschlossen = value;
			}
		}
		public bool Editiermodus
		{
			// A new period has no locker yet, so it is never in edit mode.
			get { return rowVersionInfo != null && rowVersionInfo.Editiermodus; }
		}

		public bool IsDeleted
		{
			get { return isDeleted; }
		}

		public bool IsNew
		{
			get { return isNew; }
		}

		public bool Modified
		{
			get { return isModified; }
		}

		public int ID
		{
			get { return id; }
		}

		public int JahrAnfang
		{
			get { return jahrAnfang; }
			set
			{
				jahrAnfang = value;
			}
		}

		public int JahrEnde
		{
			get { return jahrEnde; }
			set
			{
				jahrEnde = value;
			}
		}

		public int MonatAnfang
		{
			get { return monatAnfang; }
			set
			{
				monatAnfang = value;
			}
		}

		public int MonatEnde
		{
			get { return monatEnde; }
			set
			{
				monatEnde = value;
			}
		}

		public string Bezeichnung
		{
			get { return bezeichnung; }
			set { bezeichnung = value; }
		}

		/// <summary>
		/// Schließt die Auswertungsperiode ab und legt eine neue Periode an, die nach dieser Periode geht.
		/// Achtung: Der passende DatabaseTransaction-Handler muss vom aufrufenden Code übernommen werden.
		/// </summary>
		public WaWiAuswertungsPeriode Abschliessen()
		{
			if (!PeriodeOK())
			{
				throw new ApplicationException(Sprachtools.Translate("Bitte überprüfen Sie die Datumsangaben. Es wurde entweder kein gültiges Datum angegeben oder das Enddatum liegt vor dem Anfangsdatum."));
			}

			QueryEditmode();

			// Only the fields are set on the new period; Bezeichnung stays null, so Save gives it
			// the default "monat/jahr - monat/jahr" label.
			WaWiAuswertungsPeriode neuePeriode = new WaWiAuswertungsPeriode(user);
			DateTime start = new DateTime(jahrAnfang, monatAnfang, 1);
			DateTime end = new DateTime(jahrEnde, monatEnde, 1);

			// Differenz zwischen beiden Datumswerten in _vollen_ Monaten
			var diffMonth = (end.Year - start.Year)*12 + (end.Month - start.Month);

			// Zuerst einen Monat nach Ende der alten Periode anfangen, diesen um die errechnete
			// Anzahl an Monaten verschieben, dann das "Ende" der neuen Periode bestimmen
			DateTime newStart = end.AddMonths(1);
			// Example: a period of 1/2023 to 12/2023 gives diffMonth 11, newStart January 2024 and
			// newEnd December 2024. The calculation uses the field values as they stand after
			// QueryEditmode, which reloads them when it returns true.
			DateTime newEnd = newStart.AddMonths(diffMonth);

			neuePeriode.monatAnfang = newStart.Month;
			neuePeriode.jahrAnfang = newStart.Year;
			neuePeriode.monatEnde = newEnd.Month;
			neuePeriode.jahrEnde = newEnd.Year;

			// Save on the new period inserts it and locks it through QueryEditmode, so the
			// following LeaveEditmode releases that lock again.
			neuePeriode.Save();
			neuePeriode.LeaveEditmode();

			abgeschlossen = true;
			// Stored only after the new period exists, so it has a successor by the time it is
			// written as closed.
			Save();

			// AktAuswertungsPeriode in den WaWi-Einstellungen
			WaWiEinrichtung einrichtung = WaWiEinrichtung.GetEinrichtung();
			einrichtung.AktAuswertungsPeriode = neuePeriode;
			einrichtung.Save();

			LeaveEditmode();

			return neuePeriode;
		}

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(user, "WaWiAuswertungsPeriode", "WaWiAuswertungsPeriodeID", id);
		}

		public void Delete()
		{
			try
			{
				// Any failure is replaced by a translated ApplicationException; the flags change
				// only when the delete succeeded.
				dbConn.DeleteRow("WaWiAuswertungsPeriode", "WaWiAuswertungsPeriodeID=" + id);
				isDeleted = true;
				isModified = false;
			}
			catch(Exception)
			{
				throw new ApplicationException(Sprachtools.Translate("Die gewählte Auswertungsperiode konnte nicht gelöscht werden."));
			}
		}

		public void LeaveEditmode()
		{
			// Does nothing for a new period that has no locker yet.
			if(rowVersionInfo != null)
				rowVersionInfo.LeaveEditmode();
		}

		private void Load()
		{
			string SELECT = "SELECT * FROM WaWiAuswertungsPeriode WHERE WaWiAuswertungsPeriodeID = " + id;

			using (IDataReaderEx rd = dbConn.getResultReaderEx(SELECT))
			{
				if (rd.Read() == false)
				{
					throw new ApplicationException(Sprachtools.Translate("Die gesuchte Auswertungsperiode konnte nicht gefunden werden."));
				}

				bezeichnung = rd.GetString("aBezeichnung");
				monatAnfang = rd.GetInt32("monatAnfang");
				monatEnde = rd.GetInt32("monatEnde");
				jahrAnfang = rd.GetInt32("jahrAnfang");
				jahrEnde = rd.GetInt32("jahrEnde");
				abgeschlossen = rd.GetBoolean("bAbgeschlossen");
			}
		}

		public bool PeriodeOK()
		{
			try
			{
				DateTime anfang = new DateTime(jahrAnfang, monatAnfang, 1);
				// The end date is the last day of the end month, so a period that starts and ends
				// in the same month still passes, because that day comes after the 1st. A month
				// outside 1–12 or an invalid year makes the DateTime constructor throw, and the
				// method returns false.
				DateTime ende = new DateTime(jahrEnde, monatEnde, DateTime.DaysInMonth(jahrEnde, monatEnde));
				return ende > anfang;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Prüft, ob das Element schon im Bearbeitungsmodus ist. Falls nicht, wird
		/// es gesperrt und sein Element aktualisiert.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				// When the lock is acquired, the fields are reloaded so that edits start from the
				// stored row rather than stale values.
				if (rowVersionInfo.QueryEditmode() == true)
				{
					Load();
					return true;
				}

				return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese AuswertungsPeriode kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));		
			}
		}

		/// <summary>
		/// Setzt den Änderungsstatus zurück und verlässt den Bearbeitungsmodus.
		/// </summary>
		public void Discard()
		{
			isModified = false;
			LeaveEditmode();
		}

		/// <summary>
		/// Schreibt die Veränderungen in die Datenbank und erhöht dabei die RowVersion.
		/// </summary>
		/// <exception cref="System.Exception">Alle Fehlerzustände führen zu einer Exception</exception>
		public void Save()
		{
			try
			{
				// Without a Bezeichnung the label is built from the dates, e.g. "1/2023 -
				// 12/2023".
				string bez = bezeichnung ?? (monatAnfang + "/" + jahrAnfang + " - " + monatEnde + "/" + jahrEnde);

				Parameter[] parameter =
					{
						new Parameter("aBezeichnung", bez),
						new Parameter("monatAnfang", monatAnfang),
						new Parameter("monatEnde", monatEnde),
						new Parameter("jahrAnfang", jahrAnfang),
						new Parameter("jahrEnde", jahrEnde),
						new Parameter("bAbgeschlossen", abgeschlossen),
					};

				if(isNew)
				{
					// The insert supplies the ID that the locker needs, so the locker can only be
					// created after it. QueryEditmode then locks the new row and reloads it.
					id = dbConn.InsertValues_ID("WaWiAuswertungsPeriode", parameter);
					rowVersionInfo = CreateDataRowLocker();
					QueryEditmode();
				}
				else
				{
					dbConn.UpdateValues("WaWiAuswertungsPeriode", "WaWiAuswertungsPeriodeID=" + id, parameter);
				}

				// Runs after both the insert and the update path, so it needs rowVersionInfo to be
				// set.
				rowVersionInfo.Modify();

				isNew = false;
				isModified = false;
			}
			catch(Exception)
			{
				throw;
			}
		}

		public void SetModified()
		{
			isModified = true;
		}

		public static WaWiAuswertungsPeriode GetLetzteAuswertungsPeriode()
		{
			string SELECT =
				"SELECT wawiAuswertungsPeriodeID FROM wawiAuswertungsPeriode " +
				"ORDER BY jahrEnde DESC, monatEnde DESC LIMIT 1";

			DbConnection dbConnection = DbConnection.Current;
			// The period with the latest end year and month is chosen; a null result means no
			// period was found.
			string result = dbConnection.gettext(SELECT);

			if (result == null)
				return null;

			return new WaWiAuswertungsPeriode(User.Current, int.Parse(result));
		}
	}
}
