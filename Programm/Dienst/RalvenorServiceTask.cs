/*
 * Runs as a periodic service task with two independent jobs, each on its own minute interval taken
 * from the PersonalEinrichtung settings. ImportRalvenorDaten reads new terminal events for every
 * employee and temp worker linked to Ralvenor, turns them into attendances and interruptions, and
 * stores the last event number per person so the next run resumes after it.
 * RefreshZeitwirtschaftMeldungen recomputes balance and deviation messages from the monthly close
 * up to yesterday and syncs them with the stored messages. Run calls both, and SollIstAbweichung
 * is the shared tolerance check.
 */
using DatabaseLibrary;
using Daten;
using Daten.Basis.RALVENOR;
using Mgmt.EinsatzPlanung;
using Mgmt.Kalender;
using PersonalModul.PersonalEinrichtung;
using PersonalModul.PersonalEinrichtung.Personalabschluss;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Dienst
{
	public class RalvenorServiceTask : ServiceTask
	{
		/// <summary>
		/// Minute offset passed as the negative second argument to Schichtzeit.Contains when
		/// matching a clock-in to a shift, and reused as the minutes-per-hour factor for the
		/// balance limits.
		/// </summary>
		public const int SCHICHT_POST_MINUTEN = 60;

		public RalvenorServiceTask() : base(ZephirServiceTyp.RalvenorService)
		{
		}

		/// <summary>
		/// The base task is woken every minute if either job is enabled, or never if both intervals
		/// are zero or below; Run then decides per job whether its own interval has elapsed.
		/// </summary>
		protected override void SetIntervallMinuten()
		{
			var pe = PersonalEinrichtung.GetPersonalEinrichtung();
			if (pe.VersionVerändert)
				PersonalEinrichtung.ResetCache();
			IntervallMinuten = pe.RalvenorImportIntervallMinuten <= 0 && pe.MeldungenIntervallMinuten <= 0 ? 0 : 1;
		}

		/// <summary>
		/// Last result of each job, kept between ticks so Run still reports a failure on ticks
		/// where that job does not run.
		/// </summary>
		private bool successRalvenorImport;
		private bool successMeldungen;
		/// <summary>
		/// MinValue makes each enabled job run on the first tick after start.
		/// </summary>
		private DateTime lastTickRalvenorImport = DateTime.MinValue;
		private DateTime lastTickMeldungen = DateTime.MinValue;

		protected override bool Run()
		{
			var pe = PersonalEinrichtung.GetPersonalEinrichtung();
			
			if (pe.RalvenorImportIntervallMinuten > 0)
			{
				// Example: with an interval of 15, a job last started at 10:00 runs again on the
				// first tick at or after 10:15; the tick time is stored before the job runs, so a
				// slow job does not shift the schedule.
				if (DateTime.Now - lastTickRalvenorImport >= TimeSpan.FromMinutes(pe.RalvenorImportIntervallMinuten))
				{
					lastTickRalvenorImport = DateTime.Now;
					successRalvenorImport = ImportRalvenorDaten();
				}
			}
			else
				successRalvenorImport = true;

			if (pe.MeldungenIntervallMinuten > 0)
			{
				if (DateTime.Now - lastTickMeldungen >= TimeSpan.FromMinutes(pe.MeldungenIntervallMinuten))
				{
					lastTickMeldungen = DateTime.Now;
					successMeldungen = RefreshZeitwirtschaftMeldungen();
				}
			}
			else
				successMeldungen = true;

			return successRalvenorImport && successMeldungen;
		}

		/// <summary>
		/// Returns false only when connecting, loading or reading fails; an error for one person is
		/// logged and the loop moves on to the next person.
		/// </summary>
		public bool ImportRalvenorDaten()
		{
			try
			{
				using (var transaction = Transaction.Wrap(DbConnection.Current))
				{
					try
					{
						using (var conRalvenor = new Logik.Mgmt.RalvenorClient())
						{
							conRalvenor.Connect();

							var alleUnterbrechungsarten = Unterbrechungsart.Definition.Load();
							var lfdEintraege = 0;

							// Both tables are read in one result set, and eRessourceTyp tells the
							// rows apart so later queries and updates pick the matching table and
							// ID column.
							using (var reader = DbConnection.Current.getResultReaderEx(
								$" SELECT {RessourceTyp.Mitarbeiter.ID} AS eRessourceTyp, PersID AS PersonalID, RalvenorUserGuid, RalvenorLfdNummer" +
								$" FROM personal WHERE RalvenorUserGuid IS NOT NULL UNION" +
								$" SELECT {RessourceTyp.Leiharbeiter.ID} AS eRessourceTyp, LeiharbID AS PersonalID, RalvenorUserGuid, RalvenorLfdNummer" +
								$" FROM leiharbeiter WHERE RalvenorUserGuid IS NOT NULL"))
							{
								while (reader.Read())
								{
									var ressourceTyp = EnumWrapper.GetByID<RessourceTyp>(reader.GetInt32("eRessourceTyp"));
									var personalID = reader.GetInt32("PersonalID");
									var guid = new Guid(reader.GetString("RalvenorUserGuid"));
									var lfd = reader.GetNullableInt("RalvenorLfdNummer");
									// A negative stored number is treated like no number, so the
									// import for that person starts from the beginning.
									if (lfd < 0)
										lfd = null;

									try
									{
										// Asks for events after the last imported number: stored
										// 41 requests from 42, while null makes lfd + 1 null and
										// the call falls back to 0.
										var conRalvenorDaten = conRalvenor.GetDaten(guid, lfd + 1 ?? 0);

										// People with no new events are skipped before any
										// database work, and their stored number stays unchanged.
										if (conRalvenorDaten.Count == 0)
											continue;
										lfdEintraege += conRalvenorDaten.Count;

										// Finds the latest attendance that started before the
										// first new event and takes its ID only if it is still
										// open; if that latest one is closed, the result is null
										// even when an older one is open.
										var anwesenheitID = DbTools.ToNullableInt(DbConnection.Current.getScalar(
											$" SELECT CASE WHEN MinutenBis IS NULL THEN ZefAnwesenheitID ELSE NULL END FROM zefAnwesenheit WHERE DATE_ADD(dateSchichttag, INTERVAL MinutenVon MINUTE) < {DbTools.DateTimeToDBValueApostr(conRalvenorDaten.First().ZeitstempelRs)}" +
											$" AND {(ressourceTyp == RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID")} = {personalID}" +
											$" ORDER BY DATE_ADD(dateSchichttag, INTERVAL MinutenVon MINUTE) DESC, ZefAnwesenheitID DESC LIMIT 1"));
										Anwesenheit anwesenheit = null;
										if (anwesenheitID != null)
											anwesenheit = Anwesenheit.Load(null, null, null, null, anwesenheitID.Value).SingleOrDefault();
										var neueAnwesenheiten = new List<Anwesenheit>();
										var wirtschaftsmeldungen = new List<(Anwesenheit anwesenheit, string text)>();
										// The still-open attendance goes into the save list
										// because the events below may end it or change its
										// interruptions.
										if (anwesenheit != null)
											neueAnwesenheiten.Add(anwesenheit);

										// Loads the schedule from one day before the first event
										// to one day after the last, which covers the previous-day
										// and next-day shift lookups below.
										var er = EinsatzplanungRessource.Get(ressourceTyp, personalID, conRalvenorDaten.Min(m => m.ZeitstempelRs.Date.AddDays(-1)), conRalvenorDaten.Max(m => m.ZeitstempelRs.Date.AddDays(1)));

										foreach (var ele in conRalvenorDaten)
										{
											// Tracks the number of the last handled event; after
											// the loop it is written back as the resume point.
											lfd = ele.LfdNr;

											if (ele.EreignissGuid == Daten.Basis.RALVENOR.GUID.Kommen)
											{
												var letzeUnterbrechung = anwesenheit?.Unterbrechungen.LastOrDefault();
												// A clock-in while an interruption is open only
												// closes that interruption, measured in minutes from
												// the attendance's shift day, and creates no new
												// attendance.
												if (letzeUnterbrechung != null && letzeUnterbrechung.Bis == null)
												{
													letzeUnterbrechung.SetBis(Bis: (int)(ele.ZeitstempelRs - anwesenheit.SchichttagDatum).TotalMinutes, Erfassungsquelle: Erfassungsquelle.VonEingabequelle(ele.Typ)); //Kommen schließt Unterbrechung automatisch
													continue;
												}

												// Any other open attendance is ended at the clock-in
												// time and a message is recorded, so one person
												// never has two open attendances.
												if (anwesenheit != null)
												{
													anwesenheit.SchichtEnde(ele.ZeitstempelRs, wirtschaftsmeldungen, Erfassungsquelle.Automatisch, er);
													wirtschaftsmeldungen.Add((anwesenheit, Sprachtools.Translate("Anwesenheit wurde automatisch beendet, da ein Schichtstart gemeldet wurde.")));
													anwesenheit = null;
												}

												DateTime neueAnwesenheitDatum;
												// Picks the shift day for the new attendance: the
												// event's own day, then the previous day with the
												// minute moved up by 1440, then the next day with
												// 1440 subtracted. Example: a clock-in at 01:30 is
												// minute 90, checked as 1530 against yesterday's
												// shift and -1350 against tomorrow's. With no match
												// it stays on the event's own day.
												if (EinsatzplanungTag.Get(ressourceTyp, personalID, ele.ZeitstempelRs.Date, er).Soll.Schichttag?.Schichtzeit.Contains((int)ele.ZeitstempelRs.TimeOfDay.TotalMinutes, -SCHICHT_POST_MINUTEN) ?? false)
													neueAnwesenheitDatum = ele.ZeitstempelRs.Date;
												else if (EinsatzplanungTag.Get(ressourceTyp, personalID, ele.ZeitstempelRs.Date.AddDays(-1), er).Soll.Schichttag?.Schichtzeit.Contains((int)ele.ZeitstempelRs.TimeOfDay.TotalMinutes + 1440, -SCHICHT_POST_MINUTEN) ?? false)
													neueAnwesenheitDatum = ele.ZeitstempelRs.Date.AddDays(-1);
												else if (EinsatzplanungTag.Get(ressourceTyp, personalID, ele.ZeitstempelRs.Date.AddDays(1), er).Soll.Schichttag?.Schichtzeit.Contains((int)ele.ZeitstempelRs.TimeOfDay.TotalMinutes - 1440, -SCHICHT_POST_MINUTEN) ?? false)
													neueAnwesenheitDatum = ele.ZeitstempelRs.Date.AddDays(1);
												else
													neueAnwesenheitDatum = ele.ZeitstempelRs.Date;

												anwesenheit = new Anwesenheit(ressourceTyp, personalID)
												{
													SchichttagDatum = neueAnwesenheitDatum,
													RalvenorLfdNummer = ele.LfdNr,
												};
												// Start minute is relative to the chosen shift day,
												// so the 01:30 clock-in booked on the previous day
												// starts at 1530.
												anwesenheit.SetVon((int)(ele.ZeitstempelRs - neueAnwesenheitDatum).TotalMinutes, Erfassungsquelle: Erfassungsquelle.VonEingabequelle(ele.Typ));
												neueAnwesenheiten.Add(anwesenheit);
											}
											else if (ele.EreignissGuid == Daten.Basis.RALVENOR.GUID.Gehen)
											{
												// A clock-out with no open attendance creates one
												// that starts at the clock-out time, so the shift
												// can still be closed and flagged with a message.
												if (anwesenheit == null)
												{
													anwesenheit = new Anwesenheit(ressourceTyp, personalID);
													anwesenheit.SchichttagDatum = ele.ZeitstempelRs.Date;
													anwesenheit.RalvenorLfdNummer = ele.LfdNr;

													anwesenheit.SetVon((int)ele.ZeitstempelRs.TimeOfDay.TotalMinutes, Erfassungsquelle.Automatisch);
													wirtschaftsmeldungen.Add((anwesenheit, Sprachtools.Translate("Anwesenheit wurde automatisch hinzugefügt, da ein Schichtende ohne vorherigen Schichtstart gemeldet wurde.")));
													neueAnwesenheiten.Add(anwesenheit);
												}
												anwesenheit.SchichtEnde(ele.ZeitstempelRs, wirtschaftsmeldungen, Erfassungsquelle.VonEingabequelle(ele.Typ), er);
												// After a clock-out the next events start with no
												// open attendance.
												anwesenheit = null;
											}
											else if (ele.EreignissGuid == Daten.Basis.RALVENOR.GUID.TokenErfassen)
											{
												// unbedeutend
											}
											else
											{
												// Every other event type is treated as the start of
												// an interruption; one is added to a new attendance
												// if none is open.
												if (anwesenheit == null)
												{
													anwesenheit = new Anwesenheit(ressourceTyp, personalID);
													anwesenheit.SchichttagDatum = ele.ZeitstempelRs.Date;
													anwesenheit.RalvenorLfdNummer = ele.LfdNr;

													anwesenheit.SetVon((int)ele.ZeitstempelRs.TimeOfDay.TotalMinutes, Erfassungsquelle.Automatisch);
													wirtschaftsmeldungen.Add((anwesenheit, Sprachtools.Translate("Anwesenheit wurde automatisch hinzugefügt, da eine Unterbrechung gemeldet wurde.")));
													neueAnwesenheiten.Add(anwesenheit);
												}
												// The interruption type is found by matching the
												// event GUID; when none matches, a message names
												// whatever type the returned interruption was given.
												var art = alleUnterbrechungsarten.Where(w => w.RalvenorEventGuid == ele.EreignissGuid).FirstOrDefault();
												var neueUnterbrechung = anwesenheit.UnterbrechungStart(ele.ZeitstempelRs, art, wirtschaftsmeldungen, Erfassungsquelle.VonEingabequelle(ele.Typ));

												if (art == null)
													wirtschaftsmeldungen.Add((anwesenheit, Sprachtools.Translate("Für Ralvenor-Event '{0}' wurde keine Unterbrechungsart hinterlegt. Unterbrechung '{1}' wurde vorläufig als '{2}' angelegt.", ele.EreignissText, Spanne.GetZeitpunktString(anwesenheit.SchichttagDatum, neueUnterbrechung.Von), neueUnterbrechung.Unterbrechungsart.Bezeichnung)));
											}
										}

										// Saves are wrapped per person, so a failure rolls back
										// only this person's attendances, messages and resume
										// number before the error is logged below.
										using (var personTransaction = Transaction.Wrap(DbConnection.Current))
										{
											try
											{
												foreach (var neueAnwesenheit in neueAnwesenheiten)
												{
													neueAnwesenheit.Save();
													foreach (var neueUnterbrechung in neueAnwesenheit.Unterbrechungen)
														neueUnterbrechung.Save();
												}

												// Messages are written after the attendances, and
												// each stores the ID of its attendance.
												foreach (var (Anwesenheit, Text) in wirtschaftsmeldungen)
													new ZeitwirtschaftMeldung(Anwesenheit.RessourceTyp, Anwesenheit.PersonalID, Anwesenheit.SchichttagDatum, Meldungstyp.RalvenorTerminal, Anwesenheit.ID) { Text = Text }.Save();

												// The resume number is stored in the same
												// transaction as the data, so a failed save makes
												// the next run fetch the same events again.
												DbConnection.Current.UpdateValues(ressourceTyp == RessourceTyp.Mitarbeiter ? "personal" : "leiharbeiter",
													$"{(ressourceTyp == RessourceTyp.Mitarbeiter ? "PersID=" : "LeiharbID=")}{personalID}",
													new Parameter("RalvenorLfdNummer", lfd));
											}
											catch
											{
												personTransaction.Rollback();
												throw;
											}
										}
									}
									catch (Exception ex)
									{
										VerweisManager.SendException(ex, null, null, null, null, $"ZEF-Import für {ressourceTyp} {personalID}", false, Daten.MessageOutput.ServiceLog);
									}
								}
								// The count covers every fetched event, including those of people
								// whose save later failed.
								VerweisManager.SendMessage($"Ralvenor-Daten erfolgreich abgerufen. {lfdEintraege} neue Ereignisse wurden importiert.", output: Daten.MessageOutput.ServiceLog);
								return true;
							}
						}
					}
					catch
					{
						transaction.Rollback();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex, $"Abruf der Ralvenor-Daten fehlgeschlagen. {ex.Message}", output: MessageOutput.ServiceLog);
				return false;
			}
		}

		/// <summary>
		/// Syncs stored messages with the current data: a message is created or updated while its
		/// condition holds and deleted once it no longer does.
		/// </summary>
		public bool RefreshZeitwirtschaftMeldungen()
		{
			var sollIstSchichtEndeDiff = SCHICHT_POST_MINUTEN;

			try
			{
				// The date comes from the database, and all checks end with the day before it.
				var heute = DbConnection.Current.GetDate();
				var gestern = heute.AddDays(-1);

				var sql =
					" SELECT" +
					$" {RessourceTyp.Mitarbeiter.ID} as eRessourceTyp, PersID AS PersonalID," +
					" fpMaxUeberstunden, fpMaxMinusstunden, pm.jahr AS pm_jahr, pm.eMonat AS pm_eMonat FROM personal LEFT JOIN pmonatsabschluss pm ON pm.pMonatsabschlussID=personal.pMonatsabschlussID WHERE PersID>1 AND bBewerber = 0 AND bMitarbeiternochaktiv = 1 UNION" +
					$" SELECT {RessourceTyp.Leiharbeiter.ID} as eRessourceTyp, LeiharbID AS PersonalID," +
					" fpMaxUeberstunden, fpMaxMinusstunden, pm.jahr AS pm_jahr, pm.eMonat AS pm_eMonat FROM leiharbeiter LEFT JOIN pmonatsabschluss pm ON pm.pMonatsabschlussID=leiharbeiter.pMonatsabschlussID WHERE LeihArbID>1 AND bNochaktiv = 1";

				var lfdMeldungen = ZeitwirtschaftMeldung.Load(true);
				using (var reader = DbConnection.Current.getResultReaderEx(sql))
				{
					while (reader.Read())
					{
						var ressourceTyp = EnumWrapper.GetByID<RessourceTyp>(reader.GetInt32("eRessourceTyp"));
						var personalID = reader.GetInt32("PersonalID");
						// Next open month after the last monthly close: a close of month 3 gives
						// the first day of month 4 in the same year. A year of 0 means no close,
						// and that person is skipped entirely.
						var nextAbschlussDatum = reader.GetInt32("pm_jahr") != 0 ? new DateTime(reader.GetInt32("pm_jahr"), reader.GetInt32("pm_eMonat"), 1).AddMonths(1) : (DateTime?)null;
						var fpMaxUeberstunden = reader.GetNullableDecimal("fpMaxUeberstunden");
						var fpMaxMinusstunden = reader.GetNullableDecimal("fpMaxMinusstunden");


						if (nextAbschlussDatum != null)
						{
							// Monatsabschluss
							void AddOrUpdateOrDeleteMeldung(bool AddOrUpdateElseDelete, DateTime SchichttagDatum, Meldungstyp Meldungstyp, string Text)
							{
								var lfdMeldung = lfdMeldungen.Where(w => w.RessourceTyp == ressourceTyp && w.PersonalID == personalID && w.SchichttagDatum == SchichttagDatum && w.Meldungstyp == Meldungstyp).FirstOrDefault();
								if (lfdMeldung != null)
								{
									if (AddOrUpdateElseDelete)
									{
										if (lfdMeldung.Text != Text)
										{
											lfdMeldung.Text = Text;
											lfdMeldung.Save();
										}
									}
									else
										lfdMeldung.Delete();
								}
								else if (AddOrUpdateElseDelete)
								{
									lfdMeldung = new ZeitwirtschaftMeldung(ressourceTyp, personalID, SchichttagDatum, Meldungstyp, null);
									lfdMeldung.Text = Text;
									lfdMeldung.Save();
								}
							}

							// The range runs from the first open month to yesterday, so the days
							// already closed are not checked again.
							var er = EinsatzplanungRessource.Get(ressourceTyp, personalID, nextAbschlussDatum.Value.FirstDayInMonth(), gestern);

							var ersteSollUeberMonatsgrenze = er.EinsatzplanungTage.Sum(s => s.Zeitkonto.FehlzeitStundenabbau);
							var ersteIstUeberMonatsgrenze = er.EinsatzplanungTage.Sum(s => s.Zeitkonto.Differenz);
							var sollIstKorrekturZeitbuch = Korrektur.GetKorrektur(ressourceTyp, personalID, nextAbschlussDatum.Value, gestern);
							// Minutes balance: the carry-over from earlier months minus the
							// absence reductions plus the daily differences plus the time-book
							// corrections.
							var monatsDiffMin = Monatskonto.GetVortragVormonate(ressourceTyp, personalID, nextAbschlussDatum.Value) - ersteSollUeberMonatsgrenze + ersteIstUeberMonatsgrenze + sollIstKorrekturZeitbuch;

							// The limits are read as hours and multiplied by 60; a null limit
							// makes the lifted comparison false, so that direction is never
							// reported.
							bool minus = monatsDiffMin < 0 && monatsDiffMin < (fpMaxMinusstunden * sollIstSchichtEndeDiff);
							bool plus = monatsDiffMin > 0 && monatsDiffMin > (fpMaxUeberstunden * sollIstSchichtEndeDiff);
							AddOrUpdateOrDeleteMeldung(minus || plus, gestern, Meldungstyp.Stundensaldo, minus ? Sprachtools.Translate("{0} Minusstunden", Spanne.GetMinutenString(-monatsDiffMin)) : Sprachtools.Translate("{0} Überstunden", Spanne.GetMinutenString(monatsDiffMin)));

							foreach (var tag in er.EinsatzplanungTage)
							{
								// SollIst
								int Abweichung = 0;
								// Abweichung is set by the SollIstAbweichung call inside the first
								// argument before the text argument is built; when an earlier
								// condition short-circuits, the text uses a stale value but the
								// message is then deleted. Without a shift the tolerance (0, 0)
								// reports any deviation.
								AddOrUpdateOrDeleteMeldung(tag.Soll.SchichtplanZuordnung != null && SollIstAbweichung(tag.Zeitkonto.Soll, tag.Zeitkonto.Ist, tag.Soll.Schicht?.SollIstDiff ?? (0, 0), out Abweichung), tag.Datum, Meldungstyp.SollIst, Abweichung < 0 ? Sprachtools.Translate("Anwesenheit {0} h zu kurz", Spanne.GetMinutenString(-Abweichung)) : Sprachtools.Translate("Anwesenheit {0} h zu lang", Spanne.GetMinutenString(Abweichung)));

								// Schichtstart
								bool gesollteSchicht = tag.Soll.Schicht != null && tag.Ist.Anwesenheiten.Count > 0;
								AddOrUpdateOrDeleteMeldung(gesollteSchicht && SollIstAbweichung(tag.Soll.Schichttag.Schichtzeit.Von, tag.Ist.Anwesenheiten.Min(m => m.VonMeldezeit), tag.Soll.Schicht.SchichtstartDiff, out Abweichung),
									tag.Datum, Meldungstyp.Schichtstart, Abweichung < 0 ? Sprachtools.Translate("Schichtstart {0} h zu früh", Spanne.GetMinutenString(-Abweichung)) : Sprachtools.Translate("Schichtstart {0} h zu spät", Spanne.GetMinutenString(Abweichung)));

								// Pausendauer
								AddOrUpdateOrDeleteMeldung(gesollteSchicht && SollIstAbweichung(tag.Soll.Schichttag.GetDauer(Schichttag.Dauertyp.NurPausen), tag.Zeitkonto.UnterbrechungPrivat, tag.Soll.Schicht.PausendauerDiff, out Abweichung),
									tag.Datum, Meldungstyp.Pausendauer, Abweichung < 0 ? Sprachtools.Translate("Pause {0} h zu kurz", Spanne.GetMinutenString(-Abweichung)) : Sprachtools.Translate("Pause {0} h zu lang", Spanne.GetMinutenString(Abweichung)));
								// Schichtende
								AddOrUpdateOrDeleteMeldung(gesollteSchicht && (tag.Ist.Anwesenheiten.Max(m => m.BisMeldezeit) is int enddeIst && SollIstAbweichung(tag.Soll.Schichttag.Schichtzeit.Bis, enddeIst, tag.Soll.Schicht.SchichtendeDiff, out Abweichung)),
									tag.Datum, Meldungstyp.Schichtende, Abweichung < 0 ? Sprachtools.Translate("Schichtende {0} h zu früh", Spanne.GetMinutenString(-Abweichung)) : Sprachtools.Translate("Schichtende {0} h zu spät", Spanne.GetMinutenString(Abweichung)));

								// Offene Anwesenheiten
								AddOrUpdateOrDeleteMeldung(tag.Ist.Anwesenheiten.Where(w => w.BisMeldezeit == null).Any(), tag.Datum, Meldungstyp.OffeneAnwesenheit, Sprachtools.Translate("Offene Anwesenheit im Schichttag"));
								// Both open checks ignore the shift plan, so they report days
								// without a scheduled shift as well.
								AddOrUpdateOrDeleteMeldung(tag.Ist.Anwesenheiten.SelectMany(s => s.Unterbrechungen).Where(w => w.Bis == null).Any(), tag.Datum, Meldungstyp.OffeneUnterbrechung, Sprachtools.Translate("Offene Unterbrechung im Schichttag"));
							}
						}
					}
				}

				VerweisManager.SendMessage($"Zeitwirtschaftsmeldungen erfolgreich aktualisiert.", output: Daten.MessageOutput.ServiceLog);
				return true;
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex, "Aktualisierung der Zeitwirtschaftsmeldungen fehlgeschlagen. " + ex.Message, output: MessageOutput.ServiceLog);
				return false;
			}
		}

		/// <param name="DiffMax">(Minus, Plus)</param>
		private bool SollIstAbweichung(int Soll, int Ist, (int? Minus, int? Plus) DiffMax, out int Diff)
		{
			// Example: planned 480, actual 450 gives -30; with a Minus bound of -15 that is
			// reported, and with a null bound the lifted comparison is false and nothing is
			// reported.
			Diff = Ist - Soll;
			if (Diff < 0 && Diff < DiffMax.Item1)
				return true;
			if (Diff > 0 && Diff > DiffMax.Item2)
				return true;
			return false;
		}
	}
}
