/*
 * Manages the scheduling of one production order. The order's FaTerminierung is loaded lazily from
 * Daten.Pps.VerweisManager and cached in _terminierung until ResetCache clears it. Terminieren
 * runs licence, status, edit-mode, operation, quantity and resource checks before handing off to
 * FaTerminierung.Terminieren. If a schedule of a different type already exists, Terminieren first
 * deletes it together with all subordinate orders and then calls itself again. TerminierungLöschen
 * deletes this order's schedule, and optionally the schedules of its recursively found subordinate
 * orders, then clears the order's dates and saves it. The enum-like wrappers at the end fix the
 * scheduling types, material planning types and work steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Tools;
using PPS.Fertigungsaufträge;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using CallaTia;

namespace PPS.Planung.Terminierung
{
	/// <summary>
	/// Holds one production order and its database connection, and acts as the gateway to that
	/// order's schedule.
	/// </summary>
	public class TerminierungManager
	{
		/// <summary>
		/// Cache behind Terminierung: null means not yet loaded. Terminieren fills it after
		/// success, and ResetCache empties it.
		/// </summary>
		private FaTerminierung _terminierung;
        public TerminierungManager(Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
		{
			this.Fertigungsauftrag = Fertigungsauftrag;
			this.DBConnection = DBConnection;
		}

        protected Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag { get; }

        protected DbConnection DBConnection { get; }
	
		/// <summary>
		/// The first access queries VerweisManager. Later accesses return the same instance until
		/// ResetCache is called.
		/// </summary>
		public FaTerminierung Terminierung
		{
			get
			{
				if (_terminierung == null)
				{
					_terminierung = Daten.Pps.VerweisManager.Instanz.GetTerminierung(Fertigungsauftrag);
				}
				return _terminierung;
			}
		}

		/// <summary>
		/// Tells whether the cache is filled, without triggering a load.
		/// </summary>
		public bool TerminierungLoaded => _terminierung != null;
        /// <summary>
        /// Reading this loads the schedule through Terminierung if it is not cached yet.
        /// </summary>
        public Terminierungsart Art => Terminierung.Art;

        /// <summary>
        /// True for any type other than Keine, so Fls, Grob and Kw all count as scheduled.
        /// </summary>
        public bool IsTerminiert => Art != Terminierungsart.Keine;

		/// <summary>
		/// Returns false when a check rejects the order, when the user declines, or when an
		/// exception occurs; exceptions are reported through SendException. Inside the method, the
		/// parameter Art shadows the property, so this.Art means the stored schedule type.
		/// </summary>
		public bool Terminieren(IProgressDialog ProgressLevel, Terminierungsart Art, bool Benutzerabfrage, bool CheckRessourcenInaktiv = true)
		{
			using (ProgressLevel.UseIndefinit(Sprachtools.Translate("Terminierung wird vorbereitet")))
			{
				using (Measure.UsingSpan("TerminierungHelper.Terminieren", () => "FaID " + Fertigungsauftrag.ID + ", Terminierungsart " + Art?.ToString()))
				{
					try
					{
						using (Measure.UsingSpan("wenn Abbruch"))
						{
							if (Art == Terminierungsart.Keine)
							{
								return false;
							}

							// A licence count of zero blocks all scheduling.
							if (Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.PPS_Disposition_Per_FA_Start_Und_Grobterminierung) == 0)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Keine Lizenz für die Kapazitätsplanung vorhanden."), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}

							if (Fertigungsauftrag.Status == FertigungsauftragStatus.Eingesteuert || Fertigungsauftrag.Status == FertigungsauftragStatus.Abgeschlossen)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Damit der Auftrag terminiert werden kann, darf der Auftrag nicht den Status '{0}' besitzen.", Fertigungsauftrag.Status.Bezeichnung), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}

							if (!Fertigungsauftrag.Editiermodus)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Der Fertigungsauftrag befindet sich nicht im Editiermodus."), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}
							if (Fertigungsauftrag.HauptPosition == null || Fertigungsauftrag.HauptPosition.UnterPositionen.Count == 0)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Die Terminierung kann nicht durchgeführt werden, weil keine Arbeitsgänge definiert sind."), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}
							// An article lock is signalled by ApplicationException; its message is
							// shown with an abort note. Other exception types fall through to the
							// outer catch.
							try
							{
								Fertigungsauftrag.AbbruchBeiArtikelSperre();
							}
							catch (ApplicationException e)
							{
								VerweisManager.SendMessage(e.Message + "\r\n" + Sprachtools.Translate("Die Terminierung wird abgebrochen."), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}

							// The quantities are added, not checked one by one. For example, 5 + 0
							// proceeds silently, while 0 + 0 asks the user first.
							if (Fertigungsauftrag.Sollmenge.Wert + Fertigungsauftrag.Zusatzmenge.Wert == 0m)
							{
								if (VerweisManager.SendMessage(Sprachtools.Translate("Soll- und Zusatzmenge sind 0.\nFortfahren?"), Sprachtools.S_Warnung, MessageType.Warning, MessageOptions.YesNo) == MessageOption.No)
								{
									return false;
								}
							}

							// RessourcenInaktiv returns warning text. Empty or whitespace means
							// nothing to report; any answer other than Ok cancels.
							if (CheckRessourcenInaktiv)
							{
								var msg = Fertigungsauftrag.RessourcenInaktiv(true);
								if (!string.IsNullOrWhiteSpace(msg))
								{
									if (VerweisManager.SendMessage(msg, Sprachtools.Translate("Ressourcen - Warnung"), logOption: MessageOptions.OkCancel, output: MessageOutput.MessageBox) != MessageOption.Ok)
									{
										return false;
									}
								}
							}
						}

						// Three cases follow. With no schedule stored, a new object of the
						// requested type is fetched. With the same type, the cached one is reused.
						// With a different type, the user is asked, the old schedule is deleted
						// and the method runs again.
						FaTerminierung FaTerm;
						if (this.Art == Terminierungsart.Keine)
						{
							FaTerm = Daten.Pps.VerweisManager.Instanz.GetTerminierung(Fertigungsauftrag, Art);
						}
						else if (this.Art == Art)
						{
							FaTerm = Terminierung;
						}
						else
						{
							if (VerweisManager.SendMessage(Sprachtools.Translate("Für den Fertigungsauftrag liegt bereits eine {0} vor. Soll er trotzdem terminiert werden?\nMit ja wird die aktuelle Terminierung des Auftrags und aller Unteraufträge gelöscht.", Terminierung.Art.Bezeichnung),
											  Sprachtools.Translate("Terminierung löschen"), MessageType.Question, MessageOptions.YesNo) == MessageOption.No)
							{
								return false;
							}

							// The deletion includes subordinate orders (MitUas true) and asks no
							// further question. Because it ends with ResetCache, the recursive
							// call reloads the schedule instead of seeing the old type.
							if (!TerminierungLöschen(ProgressLevel, true, false))
							{
								VerweisManager.SendMessage("Die aktuelle Terminierung konnte nicht gelöscht werden.", Sprachtools.S_Achtung, MessageType.Warning);
								return false;
							}
							// The recursion always re-enables the resource check, even if the
							// caller passed false.
							return Terminieren(ProgressLevel, Art, Benutzerabfrage, true);
						}
						if (FaTerm.Terminieren(ProgressLevel, Benutzerabfrage))
						{
							// Caching the new object lets Art and IsTerminiert reflect the fresh
							// schedule without a reload.
							_terminierung = FaTerm;
							return true;
						}

						return false;
					}
					catch (Exception ex)
					{
						VerweisManager.SendException(ex);
						return false;
					}
				}
			}
		}

		/// <summary>
		/// MitUas null asks the user whether to include any subordinate orders found. True includes
		/// them all; false deletes only this order. This overload always runs the finishing step.
		/// </summary>
		public bool TerminierungLöschen(IProgressDialog ProgressLevel, bool? MitUas, bool Benutzerabfrage)
		{
			return TerminierungLöschen(ProgressLevel, MitUas, Benutzerabfrage, true);
		}

		/// <summary>
		/// Subordinate deletions pass CallFinished false, so only the top-level call runs
		/// TerminierungLöschenFinished, after every subordinate order has been handled.
		/// </summary>
		private bool TerminierungLöschen(IProgressDialog ProgressBar, bool? MitUas, bool Benutzerabfrage, bool CallFinished)
		{
			using (ProgressBar.UseIndefinit(Sprachtools.Translate("Löschen der Terminierung wird vorbereitet")))
			{
				using (Measure.UsingSpan("TerminierungHelper.TerminierungLöschen", () => "FaID " + Fertigungsauftrag.ID + ", MitUas " + MitUas.ToString()))
				{
					try
					{
						using (Measure.UsingSpan("wenn Abbruch"))
						{
							// An unscheduled order counts as successfully deleted, and nothing is
							// changed.
							if (!IsTerminiert)
							{
								return true;
							}

							// Only Eingesteuert blocks deletion, whereas Terminieren also blocks
							// Abgeschlossen.
							if (Fertigungsauftrag.Status == FertigungsauftragStatus.Eingesteuert)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Damit die Terminierung gelöscht werden kann, darf der Auftrag {0} nicht den Status '{1}' besitzen.", Fertigungsauftrag.VolleNummer, Fertigungsauftrag.Status.Bezeichnung), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}
							if (!Fertigungsauftrag.Editiermodus)
							{
								VerweisManager.SendMessage(Sprachtools.Translate("Der Fertigungsauftrag befindet sich nicht im Editiermodus."), Sprachtools.S_Warnung, MessageType.Warning);
								return false;
							}
							// When MitUas is not true, the appended part is null and adds nothing
							// to the question text.
							if (Benutzerabfrage && VerweisManager.SendMessage(Sprachtools.Translate("Soll die {0} für '{1}' ", Art.Bezeichnung, Fertigungsauftrag.VolleNummer) + (MitUas == true ? Sprachtools.Translate("(einschließlich Unteraufträge) ") : null) + Sprachtools.Translate("gelöscht werden?"), Sprachtools.Translate("Terminierung löschen"), MessageType.Question, MessageOptions.YesNo) ==
								MessageOption.No)
							{
								return false;
							}
						}

						// With MitUas false, the recursive lookup is skipped. With true or null,
						// every level below this order is collected into one flat list.
						var untereinträge = MitUas == false ? new List<Fertigungsauftrag>() : Fertigungsauftrag.GetUnteraufträgeRekursiv().ToList();
						// Cancel aborts before anything is deleted. No empties the list so that
						// only the main order is processed.
						if (!MitUas.HasValue && untereinträge.Count > 0)
						{
							var res = VerweisManager.SendMessage(Sprachtools.Translate($"Soll auch die Terminierung für folgende Unteraufträge gelöscht werden?\r\n") + string.Join(", ", (from s in untereinträge select s.VolleNummer)), Sprachtools.Translate("{0} - Terminierung löschen", Fertigungsauftrag.VolleNummer), MessageType.Question,
								MessageOptions.YesNoCancel, output: MessageOutput.MessageBox);
							if (res == MessageOption.Cancel)
							{
								return false;
							}
							else if (res == MessageOption.No)
							{
								untereinträge.Clear();
							}
						}


						// The main order is handled first. If it fails, the method returns false
						// and the subordinate orders stay untouched. On success, the status moves
						// from Terminiert back to Erstellt where applicable, the start and end
						// dates are cleared, and the order is saved.
						if (Terminierung.TerminierungLöschen(ProgressBar))
						{
							if (Fertigungsauftrag.Status == FertigungsauftragStatus.Terminiert)
							{
								FAStatiChanger.Terminiert2Erstellt(Fertigungsauftrag, false);
							}
							Fertigungsauftrag.SetModified();
							Fertigungsauftrag.FaStart = null;
							Fertigungsauftrag.FaEnde = null;
							Fertigungsauftrag.Save(false, false, false, false);
						}
						else
						{
							return false;
						}

						// Collects one line per failed subordinate order, so one failure does not
						// stop the rest.
						var errors = "";
						using (var increment = ProgressBar.UseIncrement(untereinträge.Count, Sprachtools.Translate("Unteraufträge"), Sprachtools.Translate("werden verarbeitet")))
						{
							foreach (var untereintrag in untereinträge)
							{
								increment.BeginIncrement(untereintrag.VolleNummer);
								try
								{
									// Edit mode is required because the deletion rejects orders
									// not in edit mode. The finally block leaves edit mode even
									// after a failure. MitUas false is passed because the list is
									// already recursive, so each order deletes only its own
									// schedule.
									untereintrag.QueryEditmode();
									if (!untereintrag.TerminierungManager.TerminierungLöschen(ProgressBar, false, false, false))
									{
										throw new InvalidOperationException(Sprachtools.Translate("Die Terminierung des Unterauftrags konnte nicht gelöscht werden."));
									}
								}
								catch (Exception e)
								{
									errors += $"{untereintrag.VolleNummer}: {e.Message}\r\n";
								}
								finally
								{
									untereintrag.LeaveEditmode();
								}
							}
						}

						// All failures are shown in one message box, and the method still returns
						// true afterwards.
						if (errors != "")
						{
							VerweisManager.SendMessage(errors, Sprachtools.Translate("Terminierung löschen")+" - "+Sprachtools.Translate("Meldungen"),  output: MessageOutput.MessageBox);
						}

						if (CallFinished)
							Terminierung.TerminierungLöschenFinished(ProgressBar);
						// Drops the cached schedule so the next access reloads the now-deleted
						// state.
						ResetCache();
					}
					catch (Exception ex)
					{
						VerweisManager.SendException(ex);
						return false;
					}

					return true;
				}
			}
		}

		
		/// <summary>
		/// Looks up the start and end of one operation by its TechPosID. If the ID has no entry,
		/// both outputs are null.
		/// </summary>
		public void GetAgStartEnde(int TechPosID, out DateTime? AgStart, out DateTime? AgEnde)
		{

			Terminierung.AgTerminierungen.TryGetValue(TechPosID, out AgTerminierung val);
			AgStart = val?.AgStart;
			AgEnde = val?.AgEnde;
		}

		public void ResetCache()
		{
			_terminierung = null;
		}
	}

	/// <summary>
	/// The private constructor limits the values to the four instances below; Keine (0) means no
	/// schedule exists.
	/// </summary>
	public class Terminierungsart : EnumWrapper
	{
		private Terminierungsart(int val, string bez) : base(val, bez)
		{
		}

		public static readonly Terminierungsart Keine = new Terminierungsart(0, Sprachtools.Translate("Keine Terminierung"));
		public static readonly Terminierungsart Fls = new Terminierungsart(1, Sprachtools.Translate("FLEX-Terminierung"));
		public static readonly Terminierungsart Grob = new Terminierungsart(2, Sprachtools.Translate("Grobterminierung"));
		public static readonly Terminierungsart Kw = new Terminierungsart(3, Sprachtools.Translate("KW-Terminierung"));
	}

	/// <summary>
	/// Fixed set of material planning options, each with a value and a translated label; Aus has
	/// value 0.
	/// </summary>
	public class Materialplanungstyp : EnumWrapper
	{
		private Materialplanungstyp(int val, string bez) : base(val, bez)
		{
		}

		public static readonly Materialplanungstyp Aus = new Materialplanungstyp(0, Sprachtools.Translate("Aus"));
		public static readonly Materialplanungstyp Vorlauf = new Materialplanungstyp(1, Sprachtools.Translate("Lieferzeiten aus Kalkulation"));
		public static readonly Materialplanungstyp Bestellungen = new Materialplanungstyp(2, Sprachtools.Translate("Offene Bestellungen"));
		public static readonly Materialplanungstyp BestellungenBestätigt = new Materialplanungstyp(3, Sprachtools.Translate("Bestätigte Bestellungen"));
	}

    /// <summary>
    /// Work step types, each with a translated short code in Kürzel. IsEigenleistung is simply the
    /// negation of IsFremdleistung, so Rüsten and Unterauftrag also count as Eigenleistung.
    /// IsDurchlauf covers exactly the three Bearbeiten variants.
    /// </summary>
    public class Arbeitsschritt : EnumWrapper
    {
        public bool IsEigenleistung => !IsFremdleistung;
        public bool IsDurchlauf => this == Durchlauf || this == DurchlaufMaschine || this == DurchlaufArbeitskraft;
        public bool IsFremdleistung => this == Fremdleistung;
        public string Kürzel { get; }

        private Arbeitsschritt(int val, string bez, string Kürzel) : base(val, bez) => this.Kürzel = Kürzel;

		public static readonly Arbeitsschritt Rüsten = new Arbeitsschritt(0, Sprachtools.Translate("Rüsten"), Sprachtools.TranslateDom(Domain.PPS, "TS"));
		public static readonly Arbeitsschritt Durchlauf = new Arbeitsschritt(1, Sprachtools.Translate("Bearbeiten"), Sprachtools.TranslateDom(Domain.PPS, "TP"));
		public static readonly Arbeitsschritt DurchlaufMaschine = new Arbeitsschritt(2, Sprachtools.Translate("Bearbeiten (Maschine)"), Sprachtools.TranslateDom(Domain.PPS, "TMP"));
		public static readonly Arbeitsschritt DurchlaufArbeitskraft = new Arbeitsschritt(3, Sprachtools.Translate("Bearbeiten (Arbeitskraft)"), Sprachtools.TranslateDom(Domain.PPS, "TWP"));
		public static readonly Arbeitsschritt Unterauftrag = new Arbeitsschritt(4, Sprachtools.Translate("Unterauftrag"), Sprachtools.TranslateDom(Domain.PPS, "UA"));
		public static readonly Arbeitsschritt Eigenleistung = new Arbeitsschritt(5, Sprachtools.Translate("Eigenleistung"), Sprachtools.TranslateDom(Domain.PPS, "EL"));
		public static readonly Arbeitsschritt Fremdleistung = new Arbeitsschritt(6, Sprachtools.Translate("Fremdleistung"), Sprachtools.TranslateDom(Domain.PPS, "FL"));
	}
}
