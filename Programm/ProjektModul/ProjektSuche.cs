/*
 * Builds the SQL text for a project search over Projekte, left-joined with Personal on the
 * responsible employee. The translated static labels act as the keys for the search field. Suchen
 * matches SuchArt against them and picks the columns that SucheToolkit.GetSuchString searches.
 * Optional filters for employee, start date and completion date are then appended.
 */
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using PersonalModul;


namespace ProjektModul
{
	/// <summary>
	/// Zusammenfassende Beschreibung für ProjektSuche.
	/// </summary>
	public class ProjektSuche
	{
		//Statische Strings für die Auswahl des Suchfeldes
		public static readonly string Abschluss = Sprachtools.Translate("Abschluss");

		/// <summary>
		/// These values are translated at type load, so callers must pass one of these fields as
		/// SuchArt, not an untranslated literal.
		/// </summary>
		public static readonly string AlleFelder = Sprachtools.Translate("Alle Felder");

		public static readonly string Bearbeiter = Sprachtools.Translate("Bearbeiter");

		public static readonly string Bezeichnung = Sprachtools.Translate("Bezeichnung");

		public static readonly string Nummer = Sprachtools.Translate("Nummer");

		public static readonly string Start = Sprachtools.Translate("Start");

		public static readonly string Status = Sprachtools.Translate("Status");

		public static readonly string Volltext = Sprachtools.Translate("Volltext");

		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private ProjektSuche()
		{
		}

		/// <summary>
		/// Returns only the SQL text. An unknown SuchArt adds no search condition; 0=0 follows the
		/// trailing AND.
		/// </summary>
		public static string Suchen(string Search, string SuchArt, bool Aktive, bool Offene, bool Abgeschlossene, Mitarbeiter Bearbeiter, ZephirDate Von, ZephirDate Bis)
		{
			string sql;
			string sqlReader;

			// The LEFT JOIN keeps projects that have no responsible employee. A filter on employee
			// fields or on Bearbeiter then drops them again.
			sql = " FROM Projekte pr LEFT JOIN Personal p ON pr.BearbeiterID=p.PersID "
				+ " WHERE 0=0 AND ";

			sqlReader = "SELECT pr.ProjektID,pr.Nummer,pr.aBezeichnung,pr.aBeschreibung,pr.dateStart,pr.dateAbschluss,p.aVName,p.aName";

			// An empty search field searches all seven listed columns.
			if(SuchArt == "")
				SuchArt = AlleFelder;

			//Suchstring bauen
			if (SuchArt == AlleFelder)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.Nummer", "pr.aBezeichnung", "pr.aBeschreibung","pr.dateStart","pr.dateAbschluss","p.aVName","p.aName"}, Search);
			else if(SuchArt == Nummer)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.Nummer"}, Search);
			else if(SuchArt == Bezeichnung)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.aBezeichnung"}, Search);
			else if(SuchArt == Start)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.dateStart"}, Search);
			else if(SuchArt == Abschluss)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.dateAbschluss"}, Search);
			else if(SuchArt == Volltext)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"pr.aBeschreibung"}, Search);
			else if(SuchArt == ProjektSuche.Bearbeiter)
				sql = sql + SucheToolkit.GetSuchString(new string[] {"p.aVName","p.aName"}, Search);
			else
				sql = sql + " 0=0 ";

			// Filters on the employee's ID, independently of the text search.
			if (Bearbeiter != null)
				sql = sql + " AND p.PersID = " + Bearbeiter.ID;

			// Von restricts the start date and Bis restricts the completion date. A range
			// therefore selects projects that lie within it, not projects that overlap it.
			if(Von!=null)
				sql = sql + " AND pr.dateStart >= " + DbTools.ValueToDBValue(Von);

			if(Bis!=null)
				sql = sql + " AND pr.dateAbschluss <= " + DbTools.ValueToDBValue(Bis);

			// The select list comes first, then the FROM/WHERE part, which was built on its own.
			return sqlReader + sql;
		}
	}
}
