/*
 * Wraps a task record as a node in a parent/child tree of tasks, and lets it serve as a
 * planning-board row and bar, a dimension value and a notification. The public filtered Load turns
 * search filters into one SQL query for matching task IDs. The private Load then reads those rows,
 * widens the set up through the superior tasks and down through the subtasks with repeated queries
 * until no new IDs appear, and links Parent and Children from OberaufgabeID.
 * LoadStatusBenachrichtigungen runs that loader for the signed-in user and keeps only the tasks
 * whose status settings ask for a notification.
 */
using DatabaseLibrary;
using ProjektModul.Aufgaben;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using Benutzerverwaltung = WindowsControlLibrary.Benutzerverwaltung;

namespace Daten.Mgmt.Projekt
{
	/// <summary>
	/// <see cref="WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.ProjektplanAufgabe"/>
	/// </summary>
	public class AufgabeElement : DimensionElement<int>, WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement, WindowsControlLibrary.BaseControls.PlantafelControl.IFokusElement, PIMModul.IBenachrichtigung
	{
		//----------------------------------------------------------------
		//-- Basisklasse
		//----------------------------------------------------------------

		// Kindelemente
		public List<AufgabeElement> Children { get; } = new List<AufgabeElement>();

		// Überschrieben wegen Entitäts-Abhängigkeit der Dimension
		public override PlantafelDimension PlantafelDimension { get; } = PlantafelDimension.ProjektplanAufgabe;

		/// <summary>
		/// StukturVollständig receives AddOberaufgaben &amp; AddUnteraufgaben from the loader, so
		/// the task's back-reference is set only when the tree was loaded in both directions.
		/// </summary>
		private AufgabeElement(Aufgabe Aufgabe, IProjektplanKontext Kontext, bool StukturVollständig) : base(Aufgabe.ID, Kontext)
		{
			this.Aufgabe = Aufgabe;
			if (StukturVollständig) this.Aufgabe.node = this;
		}
		/// <summary>
		/// The reader must already sit on a row: the ID for the base class and the Aufgabe are both
		/// read from that current row.
		/// </summary>
		private AufgabeElement(IDataReaderEx RD, IProjektplanKontext Kontext, bool StukturVollständig) : base(RD.GetInt32("AufgabenID"), Kontext)
		{
			Aufgabe = new Aufgabe(RD);
			if (StukturVollständig) Aufgabe.node = this;
		}

		//----------------------------------------------------------------
		//-- Properties
		//----------------------------------------------------------------
		public Aufgabe Aufgabe { get; }                                                                 // Aufgabe
		public int ID => Aufgabe.ID;                                                                    // Aufgabe.ID
		public int? OberaufgabeID => Aufgabe.OberaufgabeID;                                             // Aufgabe.OberaufgabeID
		public bool IsProjektaufgabe => Aufgabe.IsProjektaufgabe;                                       // Ob es eine Hauptaufgabe eines Projektes ist
		public AufgabeElement Parent { get; private set; }                                              // übergeordnetes Element
		/// <summary>
		/// Pre-order walk: this element first, then each child's whole subtree in Children order.
		/// It is lazy and is evaluated again on every enumeration.
		/// </summary>
		public IEnumerable<AufgabeElement> AllRekursiv => new[] { this }.Concat(Children.SelectMany(s => s.AllRekursiv));    // Alle rekursiv
		/// <summary>
		/// Lists this element, then its parent, and so on up to the topmost loaded element.
		/// </summary>
		public IEnumerable<AufgabeElement> ThisAndParents => new[] { this }.Concat(Parent?.ThisAndParents ?? new AufgabeElement[] { });
		/// <summary>
		/// Walks upward to the first element flagged as a project task. It returns null when the
		/// loaded chain has none, for example when superior tasks were not loaded.
		/// </summary>
		public AufgabeElement ProjektElement => IsProjektaufgabe ? this : Parent?.ProjektElement;       // übergeber Projekt-Aufgabeelement, ist es selbst eine Hauptaufgabe, wird sie selbst zurückgegeben
		/// <summary>
		/// Reaches only as high as the loaded tree; an element whose superior was not loaded is its
		/// own root.
		/// </summary>
		public AufgabeElement RootElement => Parent?.RootElement ?? this;                               // Element ganz oben im Baum

		/// <summary>
		/// Marks the context first, then asks for edit mode and only after that marks the task
		/// modified. It returns the edit-mode answer taken before the task was marked.
		/// </summary>
		public bool SetModified()
		{
			Kontext.SetModified();
			var r = Aufgabe.QueryEditmode();
			Aufgabe.SetModified();
			return r;
		}
		/// <summary>
		/// Does nothing unless the task is in edit mode; otherwise it saves and then leaves edit
		/// mode in that order.
		/// </summary>
		public void Save()
		{
			if (Aufgabe.Editiermodus)
			{
				Aufgabe.Save(true);
				Aufgabe.LeaveEditmode();
			}
		}
		#region PIMModul.IBenachrichtigung
		Benachrichtigungstyp PIMModul.IBenachrichtigung.Benachrichtigungstyp => Benachrichtigungstyp.Aufgabe;
		/// <summary>
		/// Hoch and Niedrig map to the same levels; any other priority becomes Mittel.
		/// </summary>
		WaWi.Geschäftspartner.TermineControl.Priorität PIMModul.IBenachrichtigung.Priorität => Aufgabe.Priorität == AufgabenPriorität.Hoch ? WaWi.Geschäftspartner.TermineControl.Priorität.Hoch : Aufgabe.Priorität == AufgabenPriorität.Niedrig ? WaWi.Geschäftspartner.TermineControl.Priorität.Niedrig : WaWi.Geschäftspartner.TermineControl.Priorität.Mittel;
		bool PIMModul.IBenachrichtigung.Sound => false;
		/// <summary>
		/// Uses the corrected end when there is one, otherwise the start.
		/// </summary>
		DateTime PIMModul.IBenachrichtigung.Termin => Aufgabe.EndeKorrigiert ?? Aufgabe.Start;
		/// <summary>
		/// The suffix is added only when there is at least one child and every child is closed. The
		/// Any check matters because All is true on an empty list; when the condition fails,
		/// appending null leaves the prefix unchanged.
		/// </summary>
		string PIMModul.IBenachrichtigung.Titel => TitelPrefix + (Children.Any() && Children.All(a => a.Aufgabe.Status.AufgabeGeschlossen) ? $" ({Sprachtools.Translate("Unteraufg. geschlossen")})" : null);
		public string TitelPrefix { get; set; } = Sprachtools.Translate("Status-Benachrichtigung");
		#endregion

		#region IDimensionElement
		/// <summary>
		/// Dimension ID 10 resolves to the root of the loaded tree and 11 to this element; any
		/// other dimension gives null.
		/// </summary>
		public override IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
		{
			switch (PlantafelDimension.ID)
			{
				case 10: return RootElement;
				case 11: return this;
			}
			return null;
		}
		/// <summary>
		/// When this element is the root, the list holds the same element twice.
		/// </summary>
		public override List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext) => new List<IDimensionElement>() { this, RootElement };
		public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang)
		{
			// The long form is only the number; the short form appends the name. A task numbered
			// 12 named Test gives "12" for Lang and "12 - Test" otherwise.
			return Aufgabe.Nummer + (Lang ? null : " - " + Aufgabe.Bezeichnung);
		}
		/// <summary>
		/// Checks the requested description against each known one in turn; unknown requests give
		/// null. Formatter is set only for start, end and progress and stays null otherwise.
		/// </summary>
		public override object GetBeschreibung(PlantafelKontext Kontext, WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen.IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter)
		{
			Formatter = null;
			if (ElementBeschreibung == DimensionBeschreibung.Nr)
				return Aufgabe.Nummer;
			if (ElementBeschreibung == DimensionBeschreibung.Bez)
				return Aufgabe.Bezeichnung;
			if (ElementBeschreibung == DimensionBeschreibung.BezNr)
				return Aufgabe.Bezeichnung + " (" + Aufgabe.Nummer + ")";
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeStatus)
				return Aufgabe.Status.Bezeichnung;
			if (ElementBeschreibung == DimensionBeschreibung.AufgabePriorität)
				return Aufgabe.Priorität.Bezeichnung;
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeVerantwortlicher)
				return Aufgabe.VerantwortlicherLight.Item3;
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeStart)
			{
				// The formatter ignores its argument and shows the task's own formatted start; the
				// raw value is still returned for sorting or comparing.
				Formatter = o => Aufgabe.StartFormatted;
				return Aufgabe.Start;
			}
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeEnde)
			{
				Formatter = o => Aufgabe.EndeFormatted;
				return Aufgabe.Ende;
			}
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeFortschritt)
			{
				// A progress value of 40 is shown as "40 %".
				Formatter = o => o + " %";
				return Aufgabe.FortschrittProzent;
			}
			if (ElementBeschreibung == DimensionBeschreibung.AufgabeKategorie)
				return Aufgabe.Kategorie?.Bezeichnung ?? KategorieTyp.Aufgaben.Bezeichnung;
			if (ElementBeschreibung == DimensionBeschreibung.ProjektNr)
				return ProjektElement?.Aufgabe.Nummer;
			if (ElementBeschreibung == DimensionBeschreibung.ProjektBez)
				return ProjektElement?.Aufgabe.Bezeichnung;

			return null;
		}
		#endregion

		#region IDatenElement
		public DateTime? StartZeit => Aufgabe.Start;
		/// <summary>
		/// A task without an end gets its start as end, so it still has a time span of zero length.
		/// </summary>
		public DateTime? EndeZeit => Aufgabe.Ende ?? Aufgabe.Start;
		int? WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement.MinMinuten => null;
		/// <summary>
		/// The cast comes before the division, so 45 gives 0.45 rather than the integer result 0.
		/// </summary>
		public double? Fortschritt => (double)Aufgabe.FortschrittProzent / 100;
		public override IDimensionElement ParentZeile => Parent;
		/// <summary>
		/// Span of this element and all its descendants. LINQ Min and Max over nullable values skip
		/// nulls and give null only when every value is null.
		/// </summary>
		public override DateTime? StartZeitRekursiv => AllRekursiv.Min(m => m.StartZeit);
		public override DateTime? EndeZeitRekursiv => AllRekursiv.Max(m => m.EndeZeit);
		Pen WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement.DrawInnenrand(PlantafelKontext Kontext)
		{
			// Closed tasks get a dashed inner border; open tasks get none.
			return
				Aufgabe.Status.AufgabeGeschlossen
				? PlantafelTools.PenBlackWhiteGestrichelt
				: null;
		}
		bool WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement.DrawKursiv(PlantafelKontext Kontext) => false;
		bool WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement.DatenElementIsAusgefiltert(PlantafelKontext Kontext)
		{
			return false;
		}
		/// <summary>
		/// Ob die Zeile dieses DatenElementes ausgefiltert wird.
		/// </summary>
		public override bool ZeileIsAusgefiltertPrev(PlantafelKontext Kontext)
		{
			return false;
		}
		public string GetToolTip(PlantafelKontext Kontext)
		{
			// When there is no project element, r stays null, so the text begins with the line
			// break of the task line. If this task is itself the project task, both lines name the
			// same task.
			string r = null;
			if (ProjektElement != null)
				r += Sprachtools.Translate("Projekt") + ":      \t" + ProjektElement.GetBezeichnung(Kontext, true) + " • " + ProjektElement.Aufgabe.Status.Bezeichnung;
			r += "\n" + Sprachtools.Translate("Aufgabe") + ": \t" + GetBezeichnung(Kontext, true) + " • " + Aufgabe.Status.Bezeichnung;
			r += "\n" + Sprachtools.Translate("Fortschritt") + ": \t" + Aufgabe.FortschrittProzent + " %";
			return r;
		}
		string WindowsControlLibrary.BaseControls.PlantafelControl.IDatenElement.GetDatenBezeichnung(PlantafelKontext Kontext, bool Lang)
		{
			string r = null;
			// The project prefix appears only in the long form, only when a project exists, and
			// only when neither the row nor the colour dimension is already the project or task
			// dimension.
			if (Lang && ProjektElement != null && Kontext.ZeilenDimension != PlantafelDimension.ProjektplanProjekt && Kontext.FarbDimension != PlantafelDimension.ProjektplanProjekt && Kontext.ZeilenDimension != PlantafelDimension.ProjektplanAufgabe && Kontext.FarbDimension != PlantafelDimension.ProjektplanAufgabe)
				r += ProjektElement.GetBezeichnung(Kontext, false) + " • ";
			r += GetBezeichnung(Kontext, Lang);
			return r;
		}
		#endregion

		//----------------------------------------------------------------
		//-- Methoden
		//----------------------------------------------------------------
		public static List<AufgabeElement> Load(bool AddOberaufgaben, bool AddUnteraufgaben, string Suchbegriffe = "", AufgabenSuchfelder Suchfelder = null, AufgabenSuchmodus Suchmodus = AufgabenSuchmodus.AlleAufgaben, (PersonalModul.PersonalTable Tabelle, int ID)? Verantwortlicher = null, DateTime? Von = null, DateTime? Bis = null, List<int> AufgabenIDs = null, Aufgabenstatus Status = null, AufgabenPriorität Priorität = null, bool MitGeschlossenenAufgaben = true, WindowsControlLibrary.KategorienControls.Kategorie Kategorie = null, IProjektplanKontext Kontext = null, bool CheckBerechtigung = true, IEnumerable<int> AufgabenIDsAlwaysInclude = null)
		{
			// The category join is added only for a category below the task category root. It
			// keeps tasks whose category lies inside that category's lft/rgt range, which takes in
			// its descendant categories. The WHERE clause starts with the search condition, and
			// every later filter is appended with AND.
			string s = @" SELECT DISTINCT a.AufgabenID " +
					   "FROM aufgaben a " +
					   "LEFT JOIN personal p ON a.BearbeiterID=p.PersID " +
					   " LEFT JOIN Leiharbeiter l ON a.BearbeiterFremdpersonalID=l.LeihArbID " +
					   (Kategorie == null || Kategorie.ID == KategorieTyp.Aufgaben.ID ? null : $" JOIN kategorien kat on kat.lft>={Kategorie.Left} and kat.rgt<={Kategorie.Right} and kat.root={Kategorie.KategorieTyp.ID} and a.kategorienID=kat.kategorienID ") +
					   " WHERE ";
			// A null or unrecognised Suchfelder searches all listed columns, including the worker
			// names from both staff tables.
			if (Suchfelder == AufgabenSuchfelder.Nummer)
				s += SucheToolkit.GetSuchString(new[] { "a.aufgabenNummer" }, Suchbegriffe);
			else if (Suchfelder == AufgabenSuchfelder.Bezeichnung)
				s += SucheToolkit.GetSuchString(new[] { "a.aBezeichnung" }, Suchbegriffe);
			else if (Suchfelder == AufgabenSuchfelder.Bearbeiter)
				s += SucheToolkit.GetSuchString(new[] { "p.aVName", "p.aName", "l.aVName", "l.aName" }, Suchbegriffe);
			else if (Suchfelder == AufgabenSuchfelder.Ticket)
				s += SucheToolkit.GetSuchString(new[] { "a.TicketNummer" }, Suchbegriffe);
			else if (Suchfelder == AufgabenSuchfelder.Beschreibung)
				s += SucheToolkit.GetSuchString(new[] { "a.aBeschreibung" }, Suchbegriffe);
			else
				s += SucheToolkit.GetSuchString(new[] { "a.aufgabenNummer", "a.aBezeichnung", "a.aBeschreibung", "p.aVName", "p.aName", "l.aVName", "l.aName", "a.TicketNummer" }, Suchbegriffe);

			// Overlap test with the range: a task without a completion date counts as open until
			// 9999-12-31. It matches when it ends on or after Von and starts on or before Bis.
			if (Von != null) s += " AND IFNULL(a.dateAbschluss, '9999-12-31') >=" + DbTools.ValueToDBValue(Von);
			if (Bis != null) s += " AND a.dateStart <=" + DbTools.ValueToDBValue(Bis);

			// The IN list comes from the status cache. If no status is marked as closed, the list
			// holds only -1.
			if (!MitGeschlossenenAufgaben)
				s += " AND a.AufgabenStatusID NOT IN(" + String.Join(",", Aufgabenstatus.Cache.LoadAll().Where(w => w.AufgabeGeschlossen).Select(st => st.ID.ToString()).Concat(new[] { "-1" })) + ")";

			if (Status != null)
				s += " AND a.AufgabenStatusID = " + Status.ID;

			if (Priorität != null)
				s += " AND a.ePrioritaet = " + Priorität.ID;

			// The tuple's table chooses the column for the ID; a null Verantwortlicher adds no
			// condition.
			if (Verantwortlicher?.Tabelle == PersonalModul.PersonalTable.Mitarbeiter)
				s += " AND a.BearbeiterID = " + Verantwortlicher.Value.ID;
			if (Verantwortlicher?.Tabelle == PersonalModul.PersonalTable.Leiharbeiter)
				s += " AND a.BearbeiterFremdpersonalID = " + Verantwortlicher.Value.ID;
			// The appended -1 keeps the IN list valid SQL, so an empty AufgabenIDs list becomes
			// IN(-1) instead of the invalid IN().
			if (AufgabenIDs != null)
				s += " AND a.AufgabenID IN(" + String.Join(",", AufgabenIDs.Concat(new[] { -1 })) + ")";
			if (Suchmodus != AufgabenSuchmodus.AlleAufgaben)
			{
				// Seeds the set with top-level tasks that are not the main task of any project.
				List<int> aufProj = DbConnection.Current.getSingleColumn_Int32(@" SELECT a.AufgabenID 
FROM aufgaben a 
LEFT JOIN projekte pr ON pr.HauptaufgabenID = a.AufgabenID 
WHERE a.UeberaufgabeID IS NULL 
AND pr.ProjektID IS NULL")
				;
				// Adds the direct subtasks of the set each round until a round finds none. For A
				// at the top, B under A and C under B, the rounds add B, then C, then find nothing
				// and stop, leaving every task in project-less trees.
				while (aufProj.Count > 0)
				{
					List<int> add = DbConnection.Current.getSingleColumn_Int32(@" SELECT a.AufgabenID 
FROM aufgaben a 
JOIN aufgaben über ON über.AufgabenID = a.UeberaufgabeID
WHERE a.AufgabenID NOT IN (" + String.Join(",", aufProj) + ") AND über.AufgabenID IN (" + String.Join(",", aufProj) + ")");
					if (add.Count == 0) break;
					aufProj.AddRange(add);
				}
				// Only these two modes use the computed set; any other mode apart from
				// AlleAufgaben adds no condition.
				if (Suchmodus == AufgabenSuchmodus.AufgabenOhneProjekte)
					s += " AND a.AufgabenID IN(" + String.Join(",", aufProj.Concat(new[] { -1 })) + ")";
				else if (Suchmodus == AufgabenSuchmodus.ProjektlosAufgabenAusserhalb)
					s += " AND a.AufgabenID NOT IN(" + String.Join(",", aufProj.Concat(new[] { -1 })) + ")";
			}
			// The always-include IDs skip every SQL filter, and Distinct removes duplicates. They
			// still go through the permission check in the private loader.
			return Load(DbConnection.Current.getSingleColumn_Int32(s).Concat(AufgabenIDsAlwaysInclude ?? Array.Empty<int>()).Distinct(), AddOberaufgaben, AddUnteraufgaben, Kontext, null, CheckBerechtigung);
		}
		/// <summary>
		/// Builds the full tree around an Aufgabe instance already in memory, without a permission
		/// check. Single throws unless exactly one element carries that ID.
		/// </summary>
		public static AufgabeElement Load(Aufgabe Aufgabe)
		{
			return Load(new int[0], true, true, null, Aufgabe, false).Single(s => s.ID == Aufgabe.ID);
		}
		private static List<AufgabeElement> Load(IEnumerable<int> AufgabenIDs, bool AddOberaufgaben, bool AddUnteraufgaben, IProjektplanKontext Kontext, Aufgabe BestehendeAufgabe = null, bool CheckBerechtigung = false)
		{
			// Keys by ID so each task appears once; later Add calls rely on that and would throw
			// on a duplicate key.
			var r = new Dictionary<int, AufgabeElement>();
			// The existing instance is stored first, so the elements use that in-memory object
			// rather than a fresh copy from the database.
			if (BestehendeAufgabe != null) r.Add(BestehendeAufgabe.ID, new AufgabeElement(BestehendeAufgabe, Kontext, AddOberaufgaben & AddUnteraufgaben));
			// The count guard prevents an empty IN list.
			if (AufgabenIDs.Count() > 0) using (DataReaderEx RD = DbConnection.Current.getResultReaderEx(@"SELECT a.*, TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS VerantwortlichName,pr.ProjektID,pr.bSperre 
FROM aufgaben a 
LEFT JOIN personal p ON a.BearbeiterID=p.PersID 
 LEFT JOIN Leiharbeiter l ON a.BearbeiterFremdpersonalID=l.LeihArbID 
 LEFT JOIN projekte pr ON pr.HauptaufgabenID = a.AufgabenID
WHERE a.AufgabenID IN (" + String.Join(",", AufgabenIDs) + ")"))
			{
				while (RD.Read())
				{
					// Skips the database row of the existing task so that its in-memory instance
					// stays in the dictionary.
					if (BestehendeAufgabe == null || RD.GetInt32("AufgabenID") != BestehendeAufgabe.ID)
					{
						var el = new AufgabeElement(RD, Kontext, AddOberaufgaben & AddUnteraufgaben);
						if (CheckBerechtigung)
						{
							// Any exception from the permission check silently drops the task from
							// the result.
							try { el.Aufgabe.CheckBerechtigung(el.Aufgabe.Status.EinsehenVon | el.Aufgabe.Status.BearbeitenVon, ""); }
							catch { continue; }
						}
						r.Add(el.ID, el);
					}
				}
			}
			// Each round fetches the superiors of the current set that are not in it yet, until a
			// query returns no rows. For the existing task, the CASE uses its in-memory
			// OberaufgabeID instead of the stored UeberaufgabeID; without one, -1 is used. GROUP
			// BY returns a shared superior once even when several subtasks point to it.
			if (AddOberaufgaben)
			{
				while (r.Count > 0)
				{
					using (DataReaderEx RD = DbConnection.Current.getResultReaderEx(@"SELECT a.*, TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS VerantwortlichName,pr.ProjektID,pr.bSperre 
FROM aufgaben a 
JOIN aufgaben unter ON CASE unter.AufgabenID WHEN " + (BestehendeAufgabe?.ID ?? -1) + " THEN " + (BestehendeAufgabe?.OberaufgabeID ?? -1) + @" ELSE unter.UeberaufgabeID END = a.AufgabenID
 LEFT JOIN personal p ON a.BearbeiterID=p.PersID 
 LEFT JOIN Leiharbeiter l ON a.BearbeiterFremdpersonalID=l.LeihArbID 
 LEFT JOIN projekte pr ON pr.HauptaufgabenID = a.AufgabenID
WHERE a.AufgabenID NOT IN (" + String.Join(",", r.Keys) + ") AND unter.AufgabenID IN (" + String.Join(",", r.Keys) + @")
GROUP BY a.AufgabenID"))
					{
						if (!RD.Read()) break;
						do
							r.Add(RD.GetInt32("AufgabenID"), new AufgabeElement(RD, Kontext, AddOberaufgaben & AddUnteraufgaben));
						while (RD.Read());
					}
				}
			}
			// Runs after the upward pass, so it starts from the ancestors too and loads sibling
			// branches and every descendant of each root. The same CASE makes the existing task
			// count as a child of its in-memory superior. No GROUP BY is needed because each row
			// is a distinct task.
			while (AddUnteraufgaben && r.Count > 0)
				using (DataReaderEx RD = DbConnection.Current.getResultReaderEx(@"SELECT a.*, TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS VerantwortlichName,pr.ProjektID, pr.bSperre 
FROM aufgaben a
JOIN aufgaben über ON über.AufgabenID = CASE a.AufgabenID WHEN " + (BestehendeAufgabe?.ID ?? -1) + " THEN " + (BestehendeAufgabe?.OberaufgabeID ?? -1) + @" ELSE a.UeberaufgabeID END
 LEFT JOIN personal p ON a.BearbeiterID=p.PersID 
 LEFT JOIN Leiharbeiter l ON a.BearbeiterFremdpersonalID=l.LeihArbID 
 LEFT JOIN projekte pr ON pr.HauptaufgabenID = a.AufgabenID
WHERE a.AufgabenID NOT IN (" + String.Join(",", r.Keys) + ") AND über.AufgabenID IN (" + String.Join(",", r.Keys) + ")"))
				{
					if (!RD.Read()) break;
					do
						r.Add(RD.GetInt32("AufgabenID"), new AufgabeElement(RD, Kontext, AddOberaufgaben & AddUnteraufgaben));
					while (RD.Read());
				}
			// Iterates over a snapshot. An element whose superior is not in the dictionary gets no
			// Parent and becomes a root.
			foreach (var el in r.Values.ToList())
			{
				if (el.OberaufgabeID.HasValue && r.TryGetValue(el.OberaufgabeID.Value, out AufgabeElement über))
				{
					el.Parent = über;
					über.Children.Add(el);
				}
			}
			return r.Values.ToList();
		}
		public static List<AufgabeElement> LoadStatusBenachrichtigungen()
		{
			// Only employees and temporary workers get notifications; other user types get an
			// empty list.
			if (Benutzerverwaltung.User.Current.Benutzertyp != Benutzerverwaltung.Benutzertyp.Mitarbeiter && Benutzerverwaltung.User.Current.Benutzertyp != Benutzerverwaltung.Benutzertyp.Leiharbeiter)
				return new List<AufgabeElement>();

			// The reference time comes from the database connection, not from the local clock.
			var now = DbConnection.Current.GetDateTime(false);
			// Alle Aufgaben laden, bei denen der angemeldete Benutzer als Ressource eingetragen ist
			HashSet<int> aufgabenIDsRessourcen = DbConnection.Current.getSingleColumn_Int32(@" SELECT DISTINCT a.AufgabenID FROM projektressourcen pr JOIN aufgaben a ON a.AufgabenID = pr.AufgabenID JOIN aufgabenstatus s ON a.AufgabenStatusID = s.AufgabenStatusID WHERE " + (Benutzerverwaltung.User.Current.Benutzertyp == Benutzerverwaltung.Benutzertyp.Mitarbeiter ? "pr.PersID" : "pr.LeiharbID") + "=" + Benutzerverwaltung.User.Current.PersonID + " AND s.eOptionen & 1 = 0" + string.Format(" AND s.eStatusBenachrichtigungAn & {0} = {1}", Zielgruppe.Ressourcen.Bit, Zielgruppe.Ressourcen.Bit)).ToHashSet();

			// Loads open tasks for which the user is responsible, with a permission check, plus
			// the resource tasks, all with superiors and subtasks. Each result is then widened to
			// its whole root tree and deduplicated. It keeps open tasks outside locked projects
			// whose status targets a group the user belongs to. Where a status limits the
			// notification, a task passes only if that condition holds. A task without children
			// meets the "all subtasks closed" condition, and one without an end date never counts
			// as overdue.
			return Load(true, true, "", null, AufgabenSuchmodus.AlleAufgaben, (Benutzerverwaltung.User.Current.Benutzertyp == Benutzerverwaltung.Benutzertyp.Mitarbeiter ? PersonalModul.PersonalTable.Mitarbeiter : PersonalModul.PersonalTable.Leiharbeiter, Benutzerverwaltung.User.Current.PersonID), null, null, null, null, null, false, null, null, true, aufgabenIDsRessourcen)
				.SelectMany(s => s.RootElement.AllRekursiv)
				.Distinct()
				.Where(w => !w.Aufgabe.Status.AufgabeGeschlossen)
				.Where(w => w.ProjektElement == null || !w.ProjektElement.Aufgabe.ProjektSperre)
				.Where(w =>
					(WindowsControlLibrary.Misc.Util.HasFlag(w.Aufgabe.Status.StatusBenachrichtigungAn, Zielgruppe.Ressourcen.Bit) && aufgabenIDsRessourcen.Contains(w.ID)) ||
					(WindowsControlLibrary.Misc.Util.HasFlag(w.Aufgabe.Status.StatusBenachrichtigungAn, Zielgruppe.Verantwortlicher.Bit) && Zielgruppe.Verantwortlicher.UserInZielgruppe(w.Aufgabe, Benutzerverwaltung.User.Current)) ||
					(WindowsControlLibrary.Misc.Util.HasFlag(w.Aufgabe.Status.StatusBenachrichtigungAn, Zielgruppe.OberaufgabeVerantwortlicher.Bit) && Zielgruppe.OberaufgabeVerantwortlicher.UserInZielgruppe(w.Aufgabe, Benutzerverwaltung.User.Current)) ||
					(WindowsControlLibrary.Misc.Util.HasFlag(w.Aufgabe.Status.StatusBenachrichtigungAn, Zielgruppe.AlleÜbergeordneteVerantwortliche.Bit) && Zielgruppe.AlleÜbergeordneteVerantwortliche.UserInZielgruppe(w.Aufgabe, Benutzerverwaltung.User.Current)) ||
					(WindowsControlLibrary.Misc.Util.HasFlag(w.Aufgabe.Status.StatusBenachrichtigungAn, Zielgruppe.ProjektVerantwortlicher.Bit) && Zielgruppe.ProjektVerantwortlicher.UserInZielgruppe(w.Aufgabe, Benutzerverwaltung.User.Current)))
				.Where(w => !w.Aufgabe.Status.StatusBenachrichtigungNurUnteraufgabenGeschlossen && !w.Aufgabe.Status.StatusBenachrichtigungNurAbschlussÜberschritten ||
					w.Aufgabe.Status.StatusBenachrichtigungNurUnteraufgabenGeschlossen && w.Children.All(a => a.Aufgabe.Status.AufgabeGeschlossen) ||
					w.Aufgabe.Status.StatusBenachrichtigungNurAbschlussÜberschritten && (w.Aufgabe.Ende ?? DateTime.MaxValue) < now)
				.Where(w => !w.Aufgabe.Status.StatusBenachrichtigungNurStartzeitÜberschritten || w.Aufgabe.Start < now)
				.Where(w => !w.Aufgabe.Status.StatusBenachrichtigungNurProjektstartÜberschritten || w.Aufgabe.Node.ProjektElement == null || w.Aufgabe.Node.ProjektElement.Aufgabe.Start < now)
				.ToList();
		}
	}
}
