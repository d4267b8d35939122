/*
 * Keeps one row per closed booking year and carries staff through the year-end close. A record is
 * found by year or built from an ID, and must be saved before `PersonAbschließen` runs for each
 * person. For employees, that step sets the leave carry-over, then writes the year onto the person
 * inside a transaction. `RestansprücheVerfallenLassen` later works out how much carried-over leave
 * expires and flags the year. The static helpers find the current year as the highest closed year
 * plus one, and the dialog entry point checks which year may be closed next.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Collections.Generic;
using System.Linq;
using System;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;
using WindowsControlLibrary.Misc;

namespace PersonalModul.PersonalEinrichtung.Personalabschluss
{
	public class Jahresabschluss : Datensatz
	{
		#region Datensatzeigenschaften

		public static TableDefinition Table { get; } = new TableDefinition("pjahresabschluss", "PJahresabschlussID", Translate("Jahresabschluss"));

		public override TableDefinition TableDefinition { get { return Table; } }

		#endregion Datensatzeigenschaften

		#region Konstruktoren

		/// <summary>
		/// Finds the record by year. If no row has this year, ID keeps whatever the base
		/// constructor gave it, so `IsErstabschluss` reports true when that is 0.
		/// </summary>
		public Jahresabschluss(int Jahr) : base()
		{
			this.Jahr = Jahr;
			var res = dbConn.getScalar("select pJahresabschlussID from pjahresabschluss where Jahr=" + this.Jahr);
			if (res != null)
			{
				ID = Convert.ToInt32(res);
			}
		}

		/// <summary>
		/// When the year is passed in, the base load is skipped because the caller already has the
		/// value, as `Load` does from its reader. When the year is null, the base constructor loads
		/// it from the row.
		/// </summary>
		public Jahresabschluss(int ID, int? Jahr) : base(ID, Jahr == null)
		{
			if (Jahr != null)
			{
				this.Jahr = Jahr.Value;
			}
		}

		#endregion Konstruktoren


		#region Eigenschaften

		/// <summary>
		/// Jahr
		/// </summary>
		public int Jahr { get; private set; }

		/// <summary>
		/// Erstabschluss?
		/// </summary>
		public bool IsErstabschluss
		{
			get
			{
				return ID == 0;
			}
		}

		#endregion


		#region Methoden

		protected override Parameter[] GetSaveParameter()
		{
			return new[] { new Parameter("Jahr", Jahr) };
		}

		protected override void LoadFieldsRaw(IDataReaderEx rd)
		{
			Jahr = rd.GetInt32("Jahr");
		}

		/// <summary>
		/// The person may only close the year directly after their own `Abschlussjahr`, and their
		/// month close must already reach December of `Jahr`.
		/// </summary>
		public void PersonAbschließen(PersonalBase PersonalBase)
		{
			if (IsNew)
				throw new ArgumentException("Der Jahresabschluss muss zuerst gespeichert werden.");

			var ersterJahresabschluss = PersonalBase.Abschlussjahr;
			if (ersterJahresabschluss == null || PersonalBase.Abschlussmonat == null)
				throw new Exception(Translate("Der Erstabschluss wurde noch nicht festgelegt."));

			if (PersonalBase.Abschlussjahr >= Jahr)
				throw new Exception(Translate("Das lfd. Jahr für {0} ist {1}. Der Jahresabschluss {2} ist nicht möglich.", PersonalBase.VollName, PersonalBase.Abschlussjahr.Value, Jahr));

			// Example: `Abschlussmonat` December 2023 plus one month gives 2024, which is greater
			// than 2023, so closing 2023 passes. November 2023 gives December 2023, so the close
			// throws.
			if (((DateTime)PersonalBase.Abschlussmonat).AddMonths(1).Year <= Jahr)
				throw new Exception(Translate("Der lfd. Monat für {0} ist {1}. Der Jahresabschluss {2} ist nicht möglich.", PersonalBase.VollName, ((DateTime)PersonalBase.Abschlussmonat).AddMonths(1).ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture), Jahr));

			using (var trans = Transaction.Wrap(DbConnection.Current))
			{
				try
				{
					if (PersonalBase is Mitarbeiter mit)
					{
						// If there is no entry date, `eintritsjahr` is null, the comparison is
						// false, and the carry-over is taken from the leave account.
						var eintritsjahr = mit.EintrittsDatum?.Datum.Year; 
						if (eintritsjahr > Jahr)
						{
                            mit.UrlaubVortragVorjahr = 0;
						}
						else
						{
							PersonalModul.Arbeitszeiterfassung.Urlaubskonto uk = new PersonalModul.Arbeitszeiterfassung.Urlaubskonto(mit);
							// `Rest` is read from an account built for the year being closed,
							// before `Abschlussjahr` moves forward.
							mit.UrlaubVortragVorjahr = uk.Rest; //verfällt wird im nachhinein berechnet, und den Restanspruch verfallen genormt
						}
						
						mit.UrlaubVortragVerfallen = 0;
						mit.ZusatzurlaubTage = 0;
					}

					PersonalBase.QueryEditmode();
					// The `finally` leaves edit mode even when `Save` throws. The outer catch then
					// rolls back and adds the person's name to the message.
					try
					{
						PersonalBase.JahresabschlussID = ID;
						PersonalBase.Abschlussjahr = Jahr;
						PersonalBase.Save();
					}
					finally
					{
						PersonalBase.LeaveEditmode();
					}

				}
				catch (Exception exp)
				{
					trans.Rollback();
					throw new Exception(Translate("Fehler beim Jahresabschluss von {0}: {1}", PersonalBase.VollName, exp.Message), exp);
				}
			}
		}

		/// <summary>
		/// Restansprüche verfallen lassen
		/// </summary>
		public void RestansprücheVerfallenLassen(IEnumerable<Mitarbeiter> Personen)
		{
			try
			{
				foreach (Mitarbeiter ma in Personen)
				{
					var uk = new PersonalModul.Arbeitszeiterfassung.Urlaubskonto(ma);
					ma.QueryEditmode();
					ma.UrlaubVortragVerfallen = Math.Max(0, ma.UrlaubVortragVorjahr - uk.BeanspruchteTage.Item1);
					ma.Save();
					ma.LeaveEditmode();
				}

				// The year is flagged only after every person has been saved. Errors are reported
				// and not rethrown, and this loop has no transaction, so persons already saved are
				// not undone here.
				dbConn.UpdateValues("pjahresabschluss",
									"PJahresabschlussID=" + ID,
									new Parameter("bVerfallen", true));
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex, null, Translate("Fehler beim Speichern der Urlaubs-Restansprüche"), showToSupport: false);
			}
		}


		#endregion Methoden


		#region Statische Methoden

		/// <summary>
		/// Gibt eine Liste der Jahresabschlüsse zurück.
		/// </summary>
		public static List<Jahresabschluss> Load(int JahrVon = 1, int JahrBis = 9999, int? Limit = null)
		{
			var list = new List<Jahresabschluss>();
			using (var rd = (DbConnection.Current.getResultReaderEx(" SELECT * FROM PJahresabschluss WHERE jahr >=" + JahrVon +
																	" AND jahr <=" + JahrBis + " ORDER BY jahr" +
																	(Limit.HasValue ? " LIMIT " + Limit.ToString() : null))))
			{
				while (rd.Read())
				{
					list.Add(new Jahresabschluss(rd.GetInt32("PJahresabschlussID"), rd.GetInt32("jahr")));
				}
			}

			return list;
		}

		public static Jahresabschluss GetLetzterJahresabschluss()
		{
			// The last closed year is the current year minus 1, i.e. `MAX(jahr)`, looked up again
			// through the year constructor.
			var i = GetLfdJahr();
			if (i != null)
				return new Jahresabschluss(i.Value - 1);
			else
				return null;
		}

		/// <summary>
		/// Gibt das lfd. Jahr zurück. Das letzte Buchungsjahr um 1 erhöht ergibt das lfd Jahr
		/// </summary>
		public static int? GetLfdJahr()
		{
			// Only years above 0 count. Example: a highest year of 2023 makes 2024 current, and
			// with no such row the result is null.
			var tmp = DbTools.ToNullableInt(DbConnection.Current.getScalar("select MAX(jahr) from pjahresabschluss WHERE jahr > 0"));
			if (tmp == null)
				return null;
			else
                return tmp.Value + 1;
        }

        /// <summary>
        /// Gibt an ob der Restanspruch von Urlaub im Jahr Verfallen lassen wurde.
        /// </summary>
        public static bool? RestanspruchVerfallen(int Jahr)
        {
			// The result is null when no record exists for the year.
			var tmp = DbConnection.Current.getScalar("select bVerfallen from pjahresabschluss where Jahr=" + Jahr);
			if (tmp != null)
				return Convert.ToBoolean(tmp);
			else
				return null;
		}

		/// <summary>
		/// Zeigt den Dialog an um das lfd Jahr oder das Jahr 
		/// von SelectedPerson abzuschließen
		/// </summary>
		public static void ShowJahresabschlussDialog(PersonalBase SelectedPerson = null, List<Mgmt.Kalender.ZeitwirtschaftMeldung> LfdMeldungen=null)
		{
			try
			{
				// This is null when no person was chosen, and then the year check below is
				// skipped.
				int? nextAbschlussjahr = SelectedPerson?.Abschlussjahr + 1;
				var personalabschlüsse = Personalabschluss.GetPersonalabschlüsse();
				var lfdJahr = GetLfdJahr();
				// If some person is still at the year two before the current one, the previous
				// year is closed first. Example: with current year 2024 and a person at 2022, the
				// target is 2023. A null current year gives a null target, which throws below.
				var letzteAbgeschlossenesJahr = personalabschlüsse.Any(w => w.Abschlussjahr == lfdJahr - 2) ? lfdJahr - 1 : lfdJahr;

				if (lfdJahr == null || letzteAbgeschlossenesJahr == null)
					throw new Exception(Translate("Der Erstabschluss wurde noch nicht festgelegt."));

				if (nextAbschlussjahr != null && nextAbschlussjahr != letzteAbgeschlossenesJahr && nextAbschlussjahr != lfdJahr)
				{
					throw new Exception(Translate("Das Jahr {0} kann nicht abgeschlossen werden.", nextAbschlussjahr.Value));
				}

				if (letzteAbgeschlossenesJahr != lfdJahr)
				{
					// The question is skipped when the chosen person is the one behind.
					if (nextAbschlussjahr == letzteAbgeschlossenesJahr ||
						VerweisManager.SendMessage(Translate("Für das Buchungsjahr {0} wurde noch nicht für alle Mitarbeiter ein Jahresabschluss durchgeführt.\nMöchten Sie das nun nachholen?", letzteAbgeschlossenesJahr),
												S_Achtung,
												MessageType.Question,
												MessageOptions.YesNo) == MessageOption.Yes)
					{
						Daten.Mgmt.Personal.VerweisManager.Instanz.ShowPersonalabschlussDialog(new Jahresabschluss(letzteAbgeschlossenesJahr.Value), personalabschlüsse, SelectedPerson, LfdMeldungen);
					}
				}
				else if (letzteAbgeschlossenesJahr >= DbConnection.Current.GetDate().Year)
					throw new Exception(Translate("Das lfd. Jahr {0} ist noch nicht zu Ende.", letzteAbgeschlossenesJahr.Value));
				else
					Daten.Mgmt.Personal.VerweisManager.Instanz.ShowPersonalabschlussDialog(new Jahresabschluss(letzteAbgeschlossenesJahr.Value), personalabschlüsse, SelectedPerson, LfdMeldungen);
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex);
			}
		}


		#endregion Statische Methoden
	}
}
