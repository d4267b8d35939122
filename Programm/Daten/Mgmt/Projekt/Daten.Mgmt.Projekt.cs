/*
 * Defines option lists for a planning-board view, a single settings record, and the project record
 * with its yearly cost plans. A Projekt stores no name, number or lock of its own: it reads and
 * writes them on its main task (Hauptaufgabe) and keeps that task's ID in its own row. Yearly
 * Projektplanung objects are created on demand through GetProjektplanung, kept in a dictionary
 * keyed by year, saved after the project in SavePost and dropped whenever the project reloads.
 * Cost queries combine rows stored in the database with planning values that exist only in memory.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using Daten.Mgmt.Personal;
using Daten.Basis;
using Daten.Basis.Dms;
using Daten.Basis.Formulare;

namespace Daten.Mgmt.Projekt
{
    /// <summary>
    /// Filter choices for the planning view, each with an ID, a translated label and a tooltip; IDs
    /// 0 to 2 are the task-based views and 10 and 11 the attendance and absence views.
    /// </summary>
    public class AnsichtFilterung : WindowsControlLibrary.Base.EnumWrapper
    {
		AnsichtFilterung(int ID, string Bezeichnung, string ToolTip) : base(ID, Bezeichnung, ToolTip)
		{ }

		public static readonly AnsichtFilterung Aufgaben = new AnsichtFilterung(0, WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.PPS, "Alle Aufgaben"), WindowsControlLibrary.Globalization.Sprachtools.Translate("Für jede Aufgabe einen Balken anzeigen"));
		public static readonly AnsichtFilterung AufgabenOhneRessourcen = new AnsichtFilterung(1, WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.PPS, "Aufgaben ohne Ress."), WindowsControlLibrary.Globalization.Sprachtools.Translate("Für jede Aufgabe, die keine Ressource enthält, einen Balken anzeigen"));
		public static readonly AnsichtFilterung Ressourcen = new AnsichtFilterung(2, WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.PPS, "Ressourcen"), WindowsControlLibrary.Globalization.Sprachtools.Translate("Für jede Aufgaben-Ressource einen Balken anzeigen"));

		public static readonly AnsichtFilterung Anwesenheiten = new AnsichtFilterung(10, WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.PPS, "Schichten"), WindowsControlLibrary.Globalization.Sprachtools.Translate("Anwesenheiten (Schichten abzgl. Pausen, Arbeit an Feiertagen, Schicht-Abweichungen etc.)"));
		public static readonly AnsichtFilterung Abwesenheiten = new AnsichtFilterung(11, WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.PPS, "Abwesenheiten"), WindowsControlLibrary.Globalization.Sprachtools.Translate("Abwesenheiten (Feiertage, Krankheit, Urlaub, Fehlzeiten, Inaktivität von Arbeitskräften, Schicht-Abweichungen etc.)"));
	}

	/// <summary>
	/// Field choices for labelling rows of a planning-board dimension; which ones a dimension
	/// offers is set by Zuordnungen.
	/// </summary>
	public class DimensionBeschreibung : WindowsControlLibrary.Base.EnumWrapper, WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen.IDimensionBeschreibung
	{
		private DimensionBeschreibung(int val, string bez) : base(val, bez)
		{

		}

		public static readonly DimensionBeschreibung Nr = new DimensionBeschreibung(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Nummer"));
		public static readonly DimensionBeschreibung Bez = new DimensionBeschreibung(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bezeichnung"));
		public static readonly DimensionBeschreibung BezNr = new DimensionBeschreibung(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bez. (Nr.)"));

		public static readonly DimensionBeschreibung RessourceTyp = new DimensionBeschreibung(20, WindowsControlLibrary.Globalization.Sprachtools.Translate("Personal-Art"));

		public static readonly DimensionBeschreibung AufgabeStatus = new DimensionBeschreibung(30, WindowsControlLibrary.Globalization.Sprachtools.Translate("Status"));
		public static readonly DimensionBeschreibung AufgabePriorität = new DimensionBeschreibung(31, WindowsControlLibrary.Globalization.Sprachtools.Translate("Priorität"));
		public static readonly DimensionBeschreibung AufgabeVerantwortlicher = new DimensionBeschreibung(33, WindowsControlLibrary.Globalization.Sprachtools.Translate("Verantwortlich"));
		public static readonly DimensionBeschreibung AufgabeStart = new DimensionBeschreibung(34, WindowsControlLibrary.Globalization.Sprachtools.Translate("Start"));
		public static readonly DimensionBeschreibung AufgabeEnde = new DimensionBeschreibung(35, WindowsControlLibrary.Globalization.Sprachtools.Translate("Ende"));
		public static readonly DimensionBeschreibung AufgabeFortschritt = new DimensionBeschreibung(36, WindowsControlLibrary.Globalization.Sprachtools.Translate("Fortschritt"));
		public static readonly DimensionBeschreibung AufgabeKategorie = new DimensionBeschreibung(37, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kategorie"));

		public static readonly DimensionBeschreibung ProjektNr = new DimensionBeschreibung(38, WindowsControlLibrary.Globalization.Sprachtools.Translate("Nr. Projekt"));
		public static readonly DimensionBeschreibung ProjektBez = new DimensionBeschreibung(39, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bez. Projekt"));

		/// <summary>
		/// Maps each dimension to the fields it may show; task rows also offer the parent project's
		/// number and name, while resource rows offer only number, name and personnel type.
		/// </summary>
		public static Dictionary<WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension, List<DimensionBeschreibung>> Zuordnungen =
			new Dictionary<WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension, List<DimensionBeschreibung>>
			{
				{ WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.ProjektplanProjekt, new List<DimensionBeschreibung> { Nr, Bez, BezNr, AufgabeStatus, AufgabePriorität, AufgabeVerantwortlicher, AufgabeStart, AufgabeEnde, AufgabeFortschritt, AufgabeKategorie } },
				{ WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.ProjektplanAufgabe, new List<DimensionBeschreibung> { Nr, Bez, BezNr, AufgabeStatus, AufgabePriorität, AufgabeVerantwortlicher, AufgabeStart, AufgabeEnde, AufgabeFortschritt, AufgabeKategorie, ProjektNr, ProjektBez } },
				{ WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.ProjektplanRessource, new List<DimensionBeschreibung> { Nr, Bez, BezNr, RessourceTyp } },
			};

		/// <summary>
		/// Explicit interface implementation that passes the wrapper's own label through to the
		/// planning board.
		/// </summary>
		string WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen.IDimensionBeschreibung.Bezeichnung => base.Bezeichnung;
	}
	/// <summary>
	/// Abstract holder whose single shared instance is reached through Instanz.
	/// </summary>
	public abstract class VerweisManager
	{
		protected VerweisManager()
		{
			
		}

		/// <summary>
		/// Stays null until some code assigns it; nothing here sets it.
		/// </summary>
		public static VerweisManager Instanz { get; set; }
	}
}
namespace ProjektModul
{
	/// <summary>
	/// Settings record read through GetEinrichtung, which keeps one cached object per process until
	/// ResetCache is called.
	/// </summary>
	public class MarketingEinrichtung : DatabaseLibrary.Base.LockableDatensatz
	{
		private static MarketingEinrichtung einrichtung = null;
		public string TicketAdresse { get; set; } = "";
		/// <summary>
		/// Private, so new objects come only from GetEinrichtung; it passes 1 to the base
		/// constructor in the same way Projekt(int) passes its ID.
		/// </summary>
		private MarketingEinrichtung() : base(1, true) { }

		/// <summary>
		/// How many days back and ahead the project plan spans.
		/// </summary>
		public int ProjektplanTageZurück { get; set; }
        public int ProjektplanTageVor { get; set; }

        public enum Kontaktausrichtung
        {
            TopDown,
            BottomUp
        }

		public Kontaktausrichtung KontaktTextausrichtung { get; set; }
		public int KontakteArchivierenAb { get; set; }
		public int BelegeInKonatkteArchivieren { get; set; }
        public int AufgabeDauerMinuten { get; set; }
        /// <summary>
        /// Stored as bit 1 of the eOptionen column instead of its own column.
        /// </summary>
        public bool AufgabeExakterZeitpunkt { get; set; }

        public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition => Table;

		public static WindowsControlLibrary.Base.Helper.TableDefinition Table { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition("marketingeinrichtung", "MarketingeinrichtungID", WindowsControlLibrary.Globalization.Sprachtools.Translate("Marketing-Einrichtung"), null);

		/// <summary>
		/// The settings row cannot be deleted; any call fails with InvalidOperationException.
		/// </summary>
		public override void Delete()
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Parameter names are column names, so they differ from some property names
		/// (ProjektplanTageZurueck, BelegeInKontakteArchivieren) and must match LoadFieldsRaw.
		/// </summary>
		protected override DatabaseLibrary.Parameter[] GetSaveParameter()
		{
            return new DatabaseLibrary.Parameter[]
            {
				new DatabaseLibrary.Parameter("KontakteArchivierenAb",KontakteArchivierenAb),
				new DatabaseLibrary.Parameter("BelegeInKontakteArchivieren",BelegeInKonatkteArchivieren),
				new DatabaseLibrary.Parameter("eKontaktausrichtung",(int)KontaktTextausrichtung),
                new DatabaseLibrary.Parameter("ProjektplanTageZurueck",ProjektplanTageZurück),
                new DatabaseLibrary.Parameter("ProjektplanTageVor",ProjektplanTageVor),
				new DatabaseLibrary.Parameter("TicketAdresse",TicketAdresse),
                new DatabaseLibrary.Parameter("AufgabeDauerMinuten",AufgabeDauerMinuten),
				new DatabaseLibrary.Parameter("eOptionen",AufgabeExakterZeitpunkt ? 1 : 0)
            };
		}

		protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx reader)
		{
			KontaktTextausrichtung = (Kontaktausrichtung)reader.GetInt32("eKontaktausrichtung");
			KontakteArchivierenAb = reader.GetInt32("KontakteArchivierenAb");
			BelegeInKonatkteArchivieren = reader.GetInt32("BelegeInKontakteArchivieren");
			ProjektplanTageZurück = reader.GetInt32("ProjektplanTageZurueck");
			ProjektplanTageVor = reader.GetInt32("ProjektplanTageVor");
			TicketAdresse = reader.GetString("TicketAdresse");
			AufgabeDauerMinuten = reader.GetInt32("AufgabeDauerMinuten");
			// Only bit 1 is read, so the flag is set when opt is 1 or 3 and clear when opt is 0 or
			// 2; on saving, eOptionen is written as just 1 or 0.
			int opt = reader.GetInt32("eOptionen");
			AufgabeExakterZeitpunkt = WindowsControlLibrary.Misc.Util.HasFlag(opt, 1);
		}

		/// <summary>
		/// Builds the object on the first call and returns that same cached object on later calls,
		/// so changes made by one caller are seen by all.
		/// </summary>
		public static MarketingEinrichtung GetEinrichtung()
		{
			if (einrichtung == null)
			{
				einrichtung = new MarketingEinrichtung();
			}

			return einrichtung;
		}

		/// <summary>
		/// Drops the cached object so the next GetEinrichtung call builds a fresh one.
		/// </summary>
		public static void ResetCache()
		{
			einrichtung = null;
		}
	}


	/// <summary>
	/// Project record whose visible data lives on its main task; the project row itself stores only
	/// the lock, the multilingual name reference, the main task ID and the template project ID.
	/// </summary>
	public class Projekt : DatabaseLibrary.Base.Datensatz, WindowsControlLibrary.Interfaces.IProjekt
	{
		public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition("Projekte", "ProjektID", WindowsControlLibrary.Globalization.Sprachtools.Translate("Projekte"), null ); 

		/// <summary>
		/// A new project also gets a new main task, so Bezeichnung, Nummer and Sperre have
		/// something to read from.
		/// </summary>
		public Projekt() : base()
		{
			Hauptaufgabe = new Aufgaben.Aufgabe(true);
		}

		/// <summary>
		/// Loads an existing project; LoadFieldsRaw then replaces Hauptaufgabe with the stored main
		/// task.
		/// </summary>
		public Projekt(int ID) : base(ID, true)
		{

		}

		/// <summary>
		/// Yearly plans that have been opened or created in this object, keyed by year; it does not
		/// hold every year stored in the database.
		/// </summary>
		public Dictionary<int, Projektplanung> Projektplanung { get; } = new Dictionary<int, Projektplanung>();

		/// <summary>
		/// Creates a new project from a template: copies the current year's planned costs, copies
		/// the main task tree, saves, and then optionally copies the diary.
		/// </summary>
		public Projekt(Projekt Vorlage, Aufgaben.Aufgabe.KopieParameter KopieParameter) : this()
        {
	        // The year comes from the database connection's date, so it follows the server clock
	        // rather than the local one.
	        var neueProjektPlanung = GetProjektplanung(dbConn.GetDate().Year);
	        // Costs are copied only if the template already holds a plan for that year in its
	        // dictionary; since loading clears that dictionary, a freshly loaded template leaves
	        // both costs at zero.
	        if (Vorlage.Projektplanung.TryGetValue(neueProjektPlanung.Planungsjahr, out Projektplanung VorlageProjektPlanung))
	        {
				neueProjektPlanung.Materialkosten = VorlageProjektPlanung.Materialkosten;
				neueProjektPlanung.Personalkosten = VorlageProjektPlanung.Personalkosten;
	        }

			// Replaces the empty main task made by this() with a copy of the template's task tree.
			Hauptaufgabe = new Aufgaben.Aufgabe(Vorlage.Hauptaufgabe, true, KopieParameter);
			// Saving comes before the diary copy because Kopieren needs the new project's ID.
			Save();

            // The diary entries are shifted by the copy's time offset so they line up with the
            // shifted tasks.
            if (KopieParameter.Tagebuch)
            {
                ProjektTagebuch.ProjektTagebucheintrag.Kopieren(Vorlage.ID, ID, KopieParameter.Zeitverschiebung);
            }
        }
		public Aufgaben.Aufgabe Hauptaufgabe { get; private set; }

		private bool sperre = false;
		/// <summary>
		/// The lock is kept on the main task; the setter logs old and new value to the main task's
		/// history before changing it.
		/// </summary>
		public bool Sperre
		{
			get => Hauptaufgabe.ProjektSperre;
            set
            {
                Hauptaufgabe.History.OnUpdateValue(WindowsControlLibrary.Globalization.Sprachtools.Translate("Projektsperre"), Hauptaufgabe.ProjektSperre, value);
				Hauptaufgabe.ProjektSperre = value;
            }
        }
        /// <summary>
        /// Name and number are read from and written to the main task, so changing them changes the
        /// task and nothing here writes to the history.
        /// </summary>
        public string Bezeichnung
        {
            get => Hauptaufgabe.Bezeichnung;
            set => Hauptaufgabe.Bezeichnung = value;
        }
        public string Nummer
        {
            get => Hauptaufgabe.Nummer;
            set => Hauptaufgabe.Nummer = value;
        }
        /// <summary>
        /// Null when the project was not made from a template.
        /// </summary>
        public int? VorlageProjektID { get; set; }

        public WindowsControlLibrary.SpecialControls.MehrsprachenText BezeichnungSprachText { get; set; }

		/// <summary>
		/// Hauptaufgabe.ID is written into the project row, so the main task must already have an
		/// ID when this runs; SavePrä saves it for that reason.
		/// </summary>
		protected override DatabaseLibrary.Parameter[] GetSaveParameter()
		{
			return new DatabaseLibrary.Parameter[]
			{
				new DatabaseLibrary.Parameter("bSperre", Sperre),
				new DatabaseLibrary.Parameter("aBezeichnungID", BezeichnungSprachText?.ID),
				new DatabaseLibrary.Parameter("HauptaufgabenID", Hauptaufgabe.ID),
				new DatabaseLibrary.Parameter("VorlageProjektID", VorlageProjektID)
			};
		}

		/// <summary>
		/// Column lookups use the name abezeichnungID here but aBezeichnungID when saving.
		/// </summary>
		protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx RD)
		{
			BezeichnungSprachText = RD.IsDBNull("abezeichnungID") ? null : new WindowsControlLibrary.SpecialControls.MehrsprachenText(WindowsControlLibrary.Benutzerverwaltung.User.Current, RD.GetInt32("abezeichnungID"), false);
			VorlageProjektID = RD.GetNullableInt("VorlageProjektID");
			// Ends editing on the previous main task before it is replaced, so that object is not
			// left in edit mode.
			Hauptaufgabe?.LeaveEditmode();
			// Each load builds a new main task object from the stored ID, so references to the old
			// object go stale.
			Hauptaufgabe = new Aufgaben.Aufgabe(RD.GetInt32("HauptaufgabenID"), true);
			Hauptaufgabe.ProjektSperre = RD.GetBoolean("bSperre");
			// Discards cached yearly plans so they are read again from the database on the next
			// GetProjektplanung call.
			Projektplanung.Clear();
		}

		/// <summary>
		/// Saves the main task and the name text before the project row, which refers to both by
		/// ID.
		/// </summary>
		protected override void SavePrä(bool OnlyIfModified)
		{
			Hauptaufgabe.Save();
			BezeichnungSprachText?.Save();
		}

        /// <summary>
        /// Yearly plans are saved after the project row because each one stores Projekt.ID.
        /// </summary>
        protected override void SavePost(bool OnlyIfModified)
        {
			foreach (var pp in Projektplanung.Values)
			{
				pp.Save();
			}
        }

		/// <summary>
		/// After the project row is gone, its main task and its multilingual name are deleted as
		/// well.
		/// </summary>
		protected override void DeletePost()
		{
			Hauptaufgabe.Delete();
			BezeichnungSprachText?.Delete();
		}

		public override string ToString()
		{
			return Bezeichnung;
		}

		/// <summary>
		/// Returns the cached plan for a year or creates one; the Projektplanung constructor loads
		/// an existing database row for that year if there is one, so a plan is never added twice
		/// for the same year.
		/// </summary>
		public Projektplanung GetProjektplanung(int Jahr)
		{
			if (!Projektplanung.TryGetValue(Jahr, out var pp))
			{
				pp = new Projektplanung(this, Jahr);
				Projektplanung.Add(Jahr, pp);
			}
			return pp;
		}

		/// <summary>
		/// Sums planned personnel or material costs from JahrVon to JahrBis inclusive. Years held
		/// in the dictionary are excluded from the query and added from memory, so values not yet
		/// saved count and no year is counted twice. Example: for a three-year range with only the
		/// middle year loaded, the query sums the first and last years and the middle year comes
		/// from memory. With an empty dictionary, DefaultIfEmpty yields a single 0, giving NOT IN
		/// (0), so the list is never empty.
		/// </summary>
		public decimal GetSollkosten(bool PersonalSonstMaterial, int JahrVon, int JahrBis)
		{
			return DbConnection.Current.getScalar(" SELECT SUM("+ (PersonalSonstMaterial ? "fpPersonalkosten" : "fpMaterialkosten" ) +") FROM projektplanung p " +
				" JOIN projekte e ON p.projektID = e.projektID WHERE p.projektID = " + ID +
				" AND p.Jahr >= " + JahrVon +
				" AND p.Jahr <= " + JahrBis +
				" AND p.Jahr NOT IN (" + string.Join(",",Projektplanung.Keys.DefaultIfEmpty()) + ")"
				).ToNullsafeDecimal() + Projektplanung.Values
				.Where(w => w.Planungsjahr >= JahrVon &&  w.Planungsjahr <= JahrBis)
				.Sum(s => PersonalSonstMaterial ? s.Personalkosten : s.Materialkosten);
		}

		/// <summary>
		/// Sums the total prices of order positions booked to this project through incoming-invoice
		/// positions, counting only posted invoices whose creation date lies between DatumVon and
		/// DatumBis inclusive; null from the query becomes zero.
		/// </summary>
		public decimal GetMaterialIstkosten(DateTime DatumVon, DateTime DatumBis)
		{
			return DbConnection.Current.getScalar(" SELECT sum(bp.fpgesamtpreis) FROM einkaufbeleg e " +
								" JOIN einkaufartikelpositionen ep ON ep.belegid = e.belegid " +
								" JOIN bestellungartikelpositionen bp ON bp.Bestellungartikelpositionenid = ep.Bestellungartikelpositionenid " +
								" JOIN projekte p ON bp.ProjektID = p.projektID " +
								" WHERE p.projektID = " + ID +
								" AND e.BelegTyp = " + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung +
								" AND e.dateErstellung >= '" + DbConnection.DateTimeToDBString(DatumVon) + "'" +
								" AND e.dateErstellung <= '" + DbConnection.DateTimeToDBString(DatumBis) + "'" +
								" AND e.bVerbucht = 1"
								).ToNullsafeDecimal();
		}

		/// <summary>
		/// Sums hours times rate over this project's task tree within the date range. The rate is
		/// the staff member's verrechnung value, or if that is null the temporary worker's
		/// fpkostensatz times 60. Example: 2 hours with verrechnung null and fpkostensatz 0.5 gives
		/// 2 × 30 = 60. The task list comes from every node under the main task, the main task
		/// included if AllRekursiv contains it.
		/// </summary>
		public decimal GetPersonalIstkosten(DateTime DatumVon, DateTime DatumBis)
		{
            return DbConnection.Current.getScalar
            (
                @"
				SELECT SUM(ps.fpstunden * IFNULL(p.verrechnung, l.fpkostensatz * 60))
				FROM projektstunden ps
				JOIN projektressourcen pr ON ps.ProjektRessourcenID=pr.ProjektRessourcenID
				JOIN aufgaben au ON pr.aufgabenid=au.aufgabenid
				LEFT JOIN personal p ON pr.persid=p.persid
				LEFT JOIN leiharbeiter l ON pr.leiharbID=l.leiharbID
				WHERE au.aufgabenid IN (" + string.Join(",", Hauptaufgabe.Node.AllRekursiv.Select(s => s.ID)) + ") " +
                " AND ps.datedatum >= '" + DbConnection.DateTimeToDBString(DatumVon) + "'" +
                "AND ps.datedatum <= '" + DbConnection.DateTimeToDBString(DatumBis) + "'"
            ).ToNullsafeDecimal();
		}

		/// <summary>
		/// Returns every task element in this project with the same name as the given task, plus
		/// all project-level tasks when the given task is itself a project task.
		/// </summary>
		public List<Daten.Mgmt.Projekt.AufgabeElement> GetVorlagen(Aufgaben.Aufgabe Aufgabe)
		{
			return Hauptaufgabe.Node.AllRekursiv.Where(w => (w.Aufgabe.Bezeichnung == Aufgabe.Bezeichnung) || (w.IsProjektaufgabe && Aufgabe.IsProjektaufgabe)).ToList();
		}

		/// <summary>
		/// Finds the project whose main task carries the given number and loads it; throws the
		/// not-found exception when no project matches.
		/// </summary>
		public static Projekt LoadByNummer(string Nummer)
		{
            int? pID = DbConnection.Current.getScalar(" SELECT ProjektID FROM Projekte pr " +
                                 " JOIN aufgaben a on a.AufgabenID=pr.HauptaufgabenID " +
                                 " WHERE a.AufgabenNummer=?"
                , new DatabaseLibrary.Parameter("AufgabenNummer", Nummer)).ToNullableInt();
            if (!pID.HasValue) { throw new DatabaseLibrary.ZephirRecordNotFoundException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Das Projekt konnte nicht gefunden werden.")); }
            return new Projekt(pID.Value);

        }

        /// <summary>
        /// Reverse lookup from a main task ID to its project; returns null when the task is not a
        /// project's main task.
        /// </summary>
        public static int? GetProjektID(int HauptaufgabenID)
        {
            return DbConnection.Current.getScalar(" SELECT ProjektID FROM projekte " +
                                    " WHERE HauptaufgabenID=" + HauptaufgabenID
            ).ToNullableInt();
        }

    }

	/// <summary>
	/// Planned material and personnel costs of one project for one year, stored as one row per
	/// project and year.
	/// </summary>
	public class Projektplanung : DatabaseLibrary.Base.Datensatz
	{
		public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition("projektplanung", "ProjektPlanungID", WindowsControlLibrary.Globalization.Sprachtools.Translate("Projektplanung"), null);

		/// <summary>
		/// The Projekt passed in is kept for the life of this plan; both its ID and its main task
		/// are used later for saving and history.
		/// </summary>
		public Projektplanung(Projekt Projekt, int? Planungsjahr = null): base()
		{
			this.Projekt = Projekt;

			// Without an explicit year, the database server's current year is used.
			this.Planungsjahr = Planungsjahr ?? dbConn.GetDate().Year;

            // Looks for an existing row for this project and year; if one is found the plan loads
            // it, otherwise it stays new with both costs at zero until it is saved.
            var d = dbConn.getScalar("SELECT projektplanungid FROM projektplanung WHERE ProjektID =" + Projekt.ID + " AND Jahr = " + this.Planungsjahr).ToNullableInt();

			if (d != null)
			{
				ID = (int)d;
				Load();
			}
		}

		private Projekt Projekt { get; }

		public int Planungsjahr { get; }

		private decimal materialkosten;
		/// <summary>
		/// Each change of either cost is logged on the project's main task history, labelled with
		/// the cost name and the year in parentheses.
		/// </summary>
		public decimal Materialkosten
		{
			get => materialkosten;
            set
            {
                Projekt.Hauptaufgabe.History.OnUpdateValue(WindowsControlLibrary.Globalization.Sprachtools.Translate("Materialkosten") + " (" + Planungsjahr + ")", materialkosten, value);
				materialkosten = value;
			}
        }
		private decimal personalkosten;
		public decimal Personalkosten
		{
			get => personalkosten;
            set
            {
                Projekt.Hauptaufgabe.History.OnUpdateValue(WindowsControlLibrary.Globalization.Sprachtools.Translate("Personalkosten") + " (" + Planungsjahr + ")", personalkosten, value);
				personalkosten = value;
			}
        }


		/// <summary>
		/// Writes the backing fields directly, so saving adds no history entries.
		/// </summary>
		protected override DatabaseLibrary.Parameter[] GetSaveParameter()
		{
			return new[]
			{
				new DatabaseLibrary.Parameter("projektID", Projekt.ID),
				new DatabaseLibrary.Parameter("jahr", Planungsjahr),
				new DatabaseLibrary.Parameter("fpMaterialkosten", materialkosten),
				new DatabaseLibrary.Parameter("fpPersonalkosten", personalkosten)
			};
		}

		/// <summary>
		/// Sets the backing fields and skips the setters, so loading adds no history entries.
		/// </summary>
		protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx RD)
		{
			materialkosten = RD.GetDecimal("fpMaterialkosten");
			personalkosten = RD.GetDecimal("fpPersonalkosten");
		}
	}
}
