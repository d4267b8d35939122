/*
 * Represents one task row of the "aufgaben" table, either a project's main task or an ordinary
 * task or subtask. It is loaded through a query that adds the responsible person's name and the
 * owning project. Each property setter passes the old and new value to History.OnUpdateValue
 * before storing it, so edits are logged. On save, GetSaveParameter supplies the column values
 * from the backing fields, SavePrä validates them against the task tree exposed by Node, and
 * SavePost commits the reserved running number. Status changes, edit mode and deletion are gated
 * by the target-group permissions of the current or target status.
 */
using Daten.Mgmt.Projekt;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PersonalModul;
using PersonalModul.Person;
using PersonalModul.Projektstunden;
using ProjektModul;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WindowsControlLibrary;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;

namespace ProjektModul.Aufgaben
{
	public partial class Aufgabe : LockableDatensatz, IAufgabe
	{
		/// <summary>
		/// The query takes the responsible person's first and last name from personal, falling back
		/// field by field to Leiharbeiter through IFNULL. ProjektID and bSperre are only non-null
		/// when a project uses this task as its HauptaufgabenID.
		/// </summary>
		public override TableDefinition TableDefinition { get; } = new TableDefinition("aufgaben", "AufgabenID", Sprachtools.Translate("Aufgabe"), "a", " SELECT a.*, TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS VerantwortlichName,pr.ProjektID,pr.bSperre FROM aufgaben a LEFT JOIN personal p ON a.BearbeiterID=p.PersID  LEFT JOIN Leiharbeiter l ON a.BearbeiterFremdpersonalID=l.LeihArbID  LEFT JOIN projekte pr ON pr.HauptaufgabenID = a.AufgabenID");

		/// <summary>
		/// Constructor for a new task. The responsible person defaults to the current user only for
		/// the Mitarbeiter or Leiharbeiter user types; for any other type VerantwortlicherLight
		/// stays default, and SavePrä rejects the task until one is set.
		/// </summary>
		public Aufgabe(bool IsProjektaufgabe)
		{
			this.IsProjektaufgabe = IsProjektaufgabe;
			if (User.Current.Benutzertyp == Benutzertyp.Mitarbeiter)
				VerantwortlicherLight = (PersonalTable.Mitarbeiter, User.Current.PersonID, User.Current.VollName);
			else if (User.Current.Benutzertyp == Benutzertyp.Leiharbeiter)
				VerantwortlicherLight = (PersonalTable.Leiharbeiter, User.Current.PersonID, User.Current.VollName);

			// Project tasks draw their number from the Projekte series, counted only over tasks
			// that are project main tasks; other tasks use a separate series over the remaining
			// rows. The number is taken now, and SavePost stores it after a successful save.
			laufnummerAlpha = this.IsProjektaufgabe ? new LaufnummerAlpha(NummerTyp.Projekte, "aufgaben", "AufgabenNummer", "AufgabenID IN (SELECT HauptAufgabenID FROM projekte)", true) :
				new LaufnummerAlpha("Aufgabennummer", "aufgaben", "AufgabenNummer", "AufgabenID NOT IN (SELECT HauptAufgabenID FROM projekte)", true);
			nummer = laufnummerAlpha.Nummer;

			// Picks the active status with the lowest sort position. If none exists, a "Neu"
			// status is created and saved immediately, so constructing a task can write to the
			// database.
			status = Aufgabenstatus.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.Sortierposition).FirstOrDefault();
			if (status == null)
			{
				status = new Aufgabenstatus { Bezeichnung = Sprachtools.Translate("Neu") };
				status.Save();
			}

			var settings = MarketingEinrichtung.GetEinrichtung();
			ExakterZeitpunkt = settings.AufgabeExakterZeitpunkt;
			// A duration of 0 leaves the end empty. Otherwise the end is start plus the duration:
			// in date-only mode, 2880 minutes gives a start of today and an end two days later,
			// truncated to the date.
			start = ExakterZeitpunkt ? dbConn.GetDateTime(false) : dbConn.GetDate().Date;
			ende = settings.AufgabeDauerMinuten == 0 ? default(DateTime?) : start.AddMinutes(settings.AufgabeDauerMinuten);
			if (!ExakterZeitpunkt)
				ende = ende?.Date;
		}

		public Aufgabe(int ID, bool Load = true) : base(ID, Load)
		{
		}

		public Aufgabe(IDataReaderEx RD) : base(RD, RD.GetInt32("AufgabenID"))
		{
		}

		/// <summary>
		/// Copy constructor. It first runs the new-task constructor, which supplies a fresh number,
		/// the default status and the current user. It then overwrites those fields from the
		/// template, shifting both dates by Zeitverschiebung, and saves so this task has an ID
		/// before its resources and children reference it.
		/// </summary>
		public Aufgabe(Aufgabe Vorlage, bool IsProjektaufgabe, KopieParameter KopieParameter) : this(IsProjektaufgabe)
		{
			bezeichnung = Vorlage.bezeichnung;
			beschreibung = Vorlage.beschreibung;
			kategorie = Vorlage.kategorie;
			priorität = Vorlage.priorität;
			TicketNummer = Vorlage.TicketNummer;
			verantwortlicher = Vorlage.verantwortlicher;
			VerantwortlicherLight = Vorlage.VerantwortlicherLight;
			ExakterZeitpunkt = Vorlage.ExakterZeitpunkt;
			start = Vorlage.start.Add(KopieParameter.Zeitverschiebung);
			ende = Vorlage.ende?.Add(KopieParameter.Zeitverschiebung);
			stundenVorgabe = KopieParameter.Sollstunden ? Vorlage.stundenVorgabe : 0;
			Save();
			if (KopieParameter.Sollstunden)
			{
				foreach (var r in Vorlage.Ressourcen)
				{
					// Vorlage.Ressourcen covers the template's whole subtree, so only the
					// resources booked directly on the template are copied here.
					if (r.AufgabenID == Vorlage.ID)
						new Projektressource(this, r.Personal) { SollStunden = r.SollStunden }.Save();
				}
			}

			if (KopieParameter.Unteraufgaben)
			{
				// Each child is copied as a non-project task through this same constructor, so
				// grandchildren are copied recursively. The child saves itself once without a
				// parent inside its constructor, then is saved again after OberaufgabeID points to
				// this task.
				foreach (var child in Vorlage.Node.Children)
				{
					new Aufgabe(child.Aufgabe, false, KopieParameter)
					{ OberaufgabeID = ID }.Save();
				}
			}
		}

		#region Properties

		/// <summary>
		/// Only assigned by the new-task constructor; for loaded tasks it stays null and SavePost
		/// skips it.
		/// </summary>
		private LaufnummerAlpha laufnummerAlpha;
		private string nummer;
		public string Nummer
		{
			get => nummer;
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Nummer"), nummer, value);
				nummer = value;
			}
		}

		private string bezeichnung = "";
		public string Bezeichnung
		{
			get => bezeichnung;
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Bezeichnung"), bezeichnung, value);
				bezeichnung = value;
			}
		}

		private string beschreibung = "";
		public string Beschreibung
		{
			get => beschreibung;
			set
			{
				// The history records the plain text of both values, while the stored value is
				// converted to RTF if it is not RTF already.
				History.OnUpdateValue(Sprachtools.Translate("Beschreibung"), RichTextConverter.ConvertRtfToText(beschreibung), RichTextConverter.ConvertRtfToText(value));
				beschreibung = RichTextConverter.ConvertToRtfIfNot(value);
			}
		}

		private List<Projektressource> ressourcen;
		private List<Projektstunde> stunden;
		/// <summary>
		/// Loaded on first access for this task and every task below it in Node, then cached in the
		/// field.
		/// </summary>
		public List<Projektressource> Ressourcen => ressourcen ?? (ressourcen = Projektressource.Load(Node.AllRekursiv.Select(s => s.ID)));

		private Kategorie kategorie;
		public Kategorie Kategorie
		{
			get => kategorie;
			set
			{
				// Choosing the root category of the task category type is stored as null, meaning
				// the default category.
				if (value?.ID == KategorieTyp.Aufgaben.ID)
					value = null;//Standardkategorie

				History.OnUpdateValue(Sprachtools.Translate("Kategorie"), kategorie, value);
				kategorie = value;
			}
		}

		public override DatensatzHistory History => base.History ??= new DatensatzHistory(HistoryModul.Aufgaben, this);

		private Aufgabenstatus status;
		public Aufgabenstatus Status
		{
			get => status;
			set
			{
				// Both the current and the new status must be non-null here. The permission check
				// throws before anything is logged or changed if the user may not set the target
				// status.
				if (status.ID != value.ID)
				{
					CheckBerechtigung(value.StatusSetzenVon, Sprachtools.Translate("Nur folgende Zielgruppen sind berechtigt, diesen Status zu setzen:"));

					History.OnUpdateValue(Sprachtools.Translate("Status"), status, value);
					status = value;
				}
			}
		}

		private AufgabenPriorität priorität = AufgabenPriorität.Normal;
		public AufgabenPriorität Priorität
		{
			get => priorität;
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Priorität"), priorität, value);
				priorität = value;
			}
		}

		public int? TicketNummer { get; set; }

		/// <summary>
		/// Holds the person table, person ID and full name. An ID of 0 means no responsible person,
		/// which Verantwortlicher and SavePrä check for.
		/// </summary>
		public (PersonalTable, int, string) VerantwortlicherLight { get; private set; }

		private PersonalBase verantwortlicher;
		public PersonalBase Verantwortlicher
		{
			get
			{
				if (VerantwortlicherLight.Item2 == default)
					return null;

				// Resolves the full person record from the tuple on first access and caches it.
				return verantwortlicher ?? (verantwortlicher = PersonalHelper.Laden(VerantwortlicherLight.Item1, VerantwortlicherLight.Item2));
			}
			set
			{
				if (value == null)
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte legen Sie einen Verantwotlichen fest."));

				History.OnUpdateValue(Sprachtools.Translate("Verantwortlicher"), verantwortlicher, value);
				verantwortlicher = value;
				VerantwortlicherLight = (value.PersonalTable, value.ID, value.VollName);
			}
		}

		public string StartFormatted => Format.Date((DateTime?)Start, ExakterZeitpunkt);
		public string EndeFormatted => Format.Date(EndeKorrigiert, ExakterZeitpunkt);

		private DateTime start;
		public DateTime Start
		{
			// In date-only mode, both the getter and the setter strip the time part.
			get => ExakterZeitpunkt ? start : start.Date;
			set
			{
				value = ExakterZeitpunkt ? value : value.Date;
				History.OnUpdateValue(Sprachtools.Translate("Start"), start, value);
				start = value;
			}
		}

		private DateTime? ende;
		public DateTime? Ende
		{
			get => ExakterZeitpunkt ? ende : ende?.Date;
			set
			{
				value = ExakterZeitpunkt ? value : value?.Date;
				History.OnUpdateValue(Sprachtools.Translate("Abschluss"), ende, value);
				ende = value;
			}
		}

		/// <summary>
		/// In date-only mode, the stored end is shown one day earlier; an end stored on the 11th
		/// displays as the 10th. The minimum date is returned unchanged because subtracting a day
		/// from it would throw.
		/// </summary>
		public DateTime? EndeKorrigiert => ExakterZeitpunkt || (Ende?.Date == DateTime.MinValue.Date) ? Ende : Ende?.Date.AddDays(-1);

		public bool ExakterZeitpunkt { get; set; }

		private decimal stundenVorgabe;
		public decimal StundenVorgabe
		{
			get => stundenVorgabe;
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Sollstunden"), stundenVorgabe, value);
				stundenVorgabe = value;
			}
		}

		/// <summary>
		/// Both sums run over the resources of the whole subtree, not just this task.
		/// </summary>
		public decimal StundenSoll => Ressourcen.Sum(s => s.SollStunden);
		public decimal StundenIst => Ressourcen.SelectMany(s => s.Projektstunden).Sum(s => s.IstStunden);

		private int fortschrittProzent;
		public int FortschrittProzent
		{
			get => fortschrittProzent;
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Fortschritt"), fortschrittProzent, value);
				fortschrittProzent = value;
			}
		}

		public int? OberaufgabeID { get; private set; }

		public bool IsProjektaufgabe { get; private set; }

		public bool ProjektSperre { get; internal set; }

		internal AufgabeElement node;
		public AufgabeElement Node
		{
			get
			{
				if (node != null)
				{
					// The cached node is rebuilt whenever its ID, parent or project flag no longer
					// matches the task, for example after a save assigns the ID or SetOberaufgabe
					// changes the parent.
					if (node.ID != this.ID || node.Parent?.ID != this.OberaufgabeID || node.IsProjektaufgabe != this.IsProjektaufgabe)
						node = null;
				}

				return node ?? (node = AufgabeElement.Load(this));
			}
		}

		/// <summary>
		/// The history shows the parent's number, or "Keine Zuordnung" for null, but only the ID is
		/// stored.
		/// </summary>
		public void SetOberaufgabe(int? OberaufgabeID, string OberaufgabeNummer)
		{
			History.LogFeldGeändert(Sprachtools.Translate("Oberaufgabe"), OberaufgabeID == null ? Sprachtools.Translate("Keine Zuordnung") : OberaufgabeNummer, false);
			this.OberaufgabeID = OberaufgabeID;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Full project admins and system admins pass immediately. Otherwise ZielgruppenID is read
		/// as a bit mask, and each Zielgruppe whose bit is set is tested; membership in any one of
		/// them is enough. A mask of 0 matches no group, so only admins pass, and the exception
		/// message lists the groups checked.
		/// </summary>
		public void CheckBerechtigung(int ZielgruppenID, string Message)
		{
			if (User.Current.RollePermission(Rolle.Marketing_Projekte_Admin, RolleAccess.Full)
				|| User.Current.RollePermission(Rolle.System_Admin, RolleAccess.Full))
				return;

			var zielgruppen = EnumWrapper.GetValues<Zielgruppe>().Where(w => Util.HasFlag(ZielgruppenID, w.Bit)).ToList();
			if (zielgruppen.Any(a => a.UserInZielgruppe(this, User.Current)))
				return;

			throw new Exception(Message + " " + string.Join(", ", zielgruppen.Select(s => s.Bezeichnung)));
		}

		/// <summary>
		/// Entering edit mode requires the BearbeitenVon permission of the current status, before
		/// the base class handles locking.
		/// </summary>
		public override bool QueryEditmode()
		{
			CheckBerechtigung(Status.BearbeitenVon, Sprachtools.Translate("Nur folgende Zielgruppen sind berechtigt, eine Aufgabe in diesem Status zu bearbeiten:"));
			return base.QueryEditmode();
		}

		#endregion

		#region db

		/// <summary>
		/// The responsible person is split into two columns by table type, with the other column
		/// written as null. ExakterZeitpunkt is stored as 1 or 0 in eOptionen.
		/// </summary>
		protected override Parameter[] GetSaveParameter() => new Parameter[]
		{
				new Parameter("AufgabenNummer", nummer),
				new Parameter("UeberaufgabeID", OberaufgabeID),
				new Parameter("aBezeichnung", bezeichnung),
				new Parameter("BearbeiterID", VerantwortlicherLight.Item1 == PersonalTable.Mitarbeiter ? VerantwortlicherLight.Item2 : null),
				new Parameter("BearbeiterFremdpersonalID", VerantwortlicherLight.Item1 == PersonalTable.Leiharbeiter ? VerantwortlicherLight.Item2 : null),
				new Parameter("ePrioritaet", priorität),
				new Parameter("AufgabenstatusID", status),
				new Parameter("Fortschritt", fortschrittProzent),
				new Parameter("TicketNummer",TicketNummer),
				new Parameter("aBeschreibung", beschreibung),
				new Parameter("fpStundenSoll", stundenVorgabe),
				new Parameter("dateStart", start),
				new Parameter("dateAbschluss", ende),
				new Parameter("KategorienID", kategorie?.ID),
				new Parameter("eOptionen", ExakterZeitpunkt ? 1 : 0)
		};

		/// <summary>
		/// Runs before every save and throws ZephirIllegalOperationException on the first rule that
		/// fails, so the record is never written.
		/// </summary>
		protected override void SavePrä(bool OnlyIfModified)
		{
			if (string.IsNullOrWhiteSpace(nummer))
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte geben Sie eine Nummer an."));

			// Project task numbers must parse as an integer unless the Projekte series is
			// configured as alphanumeric.
			if (IsProjektaufgabe && !LaufnummerAlpha.GetIsSetToAlphaFromDB(NummerTyp.Projekte.ToString()) && !Int32.TryParse(nummer, out var a))
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Nummer darf nur Ziffern enthalten."));

			if (string.IsNullOrWhiteSpace(bezeichnung))
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte geben Sie eine Bezeichnung an."));

			if (VerantwortlicherLight.Item2 == default)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte legen Sie einen Verantwortlichen fest."));

			// If the end is null, the lifted comparison is false, so a task without an end passes
			// this check.
			if (start >= ende)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Der geplante Start muss vor dem geplanten Ende liegen."));

			if (IsProjektaufgabe && OberaufgabeID != null)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Einer Projektaufgabe kann keine Oberaufgabe zugeordnet werden."));

			if (ID == OberaufgabeID)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Eine Aufgabe kann nicht sich selbst als Oberaufgabe zugeordnet werden."));

			if (Status == null)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte legen Sie den Aufgabenstatus fest."));

			if (Status.AufgabeGeschlossen)
			{
				// A task can only be closed when every other task in its subtree is closed.
				// Reopening a task is refused while its direct parent is closed.
				if (Node.AllRekursiv.Where(w => w.ID != ID).Any(a => !a.Aufgabe.Status.AufgabeGeschlossen))
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Ungültiger Status. Aufgabe kann nicht geschlossen werden da noch nicht alle Unteraufgaben geschlossen sind."));
			}
			else if (Node.Parent?.Aufgabe.Status.AufgabeGeschlossen == true)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Ungültiger Status. Aufgabe kann nicht reaktiviert werden, solange eine Oberaufgabe geschlossen ist."));
			}
		}

		/// <summary>
		/// Commits the running number only after the row has been written.
		/// </summary>
		protected override void SavePost(bool OnlyIfModified)
		{
			laufnummerAlpha?.Save(Nummer);
		}

		/// <summary>
		/// Deleting requires the same permission as editing in the current status.
		/// </summary>
		protected override void DeletePrä()
		{
			CheckBerechtigung(Status.BearbeitenVon, Sprachtools.Translate("Nur folgende Zielgruppen sind berechtigt, eine Aufgabe in diesem Status zu bearbeiten:"));
		}

		#endregion

		#region Misc

		public override string ToString() => Nummer;

		/// <summary>
		/// Throws ZephirRecordNotFoundException when no task has the number, instead of returning
		/// null.
		/// </summary>
		public static Aufgabe LoadByNummer(string Nummer)
		{
			var ID = DbTools.ToNullableInt(DbConnection.Current.getScalar("SELECT AufgabenID FROM aufgaben WHERE AufgabenNummer=?", new Parameter("AufgabenNummer", Nummer)));
			if (ID == null)
				throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Aufgabe konnte nicht gefunden werden."));

			return new Aufgabe(ID.Value);
		}

		/// <summary>
		/// Controls copying: Unteraufgaben copies children, Sollstunden copies target hours and
		/// resource hours, and Zeitverschiebung is added to the start and end.
		/// </summary>
		public record KopieParameter(bool Unteraufgaben, bool Sollstunden, bool Tagebuch, TimeSpan Zeitverschiebung);
		#endregion
	}
}
