/*
 * Fills a task from one data reader row: plain columns go into their fields, and the responsible
 * person is built from one of two ID columns. The objects verantwortlicher and ressourcen are
 * cleared.
 */
using DatabaseLibrary;

using PersonalModul;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.KategorienControls;

namespace ProjektModul.Aufgaben
{
	public partial class Aufgabe
	{
		/// <summary>
		/// Liest die Spalten, die <see cref="GetSaveParameter"/> schreibt, dazu aus der Abfrage der
		/// Tabellendefinition den Namen des Verantwortlichen sowie Projekt-ID und -Sperre der Hauptaufgabe.
		/// </summary>
		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			nummer = RD.GetNullsafeString("AufgabenNummer");
			OberaufgabeID = RD.GetNullableInt("UeberaufgabeID");
			bezeichnung = RD.GetNullsafeString("aBezeichnung");
			// The name column is read only if the query has it; otherwise the name stays null.
			var verantwortlichName = RD.TryGetOrdinal("VerantwortlichName") >= 0 ? RD.GetNullsafeString("VerantwortlichName") : null;
			// BearbeiterID wins when both IDs are set; with neither set, the light value is
			// default.
			if (!RD.IsDBNull("BearbeiterID"))
				VerantwortlicherLight = (PersonalTable.Mitarbeiter, RD.GetInt32("BearbeiterID"), verantwortlichName);
			else if (!RD.IsDBNull("BearbeiterFremdpersonalID"))
				VerantwortlicherLight = (PersonalTable.Leiharbeiter, RD.GetInt32("BearbeiterFremdpersonalID"), verantwortlichName);
			else
				VerantwortlicherLight = default;
			// Reset on every load, like ressourcen below, so nothing from an earlier load is kept.
			verantwortlicher = null;
			priorität = EnumWrapper.GetByID<AufgabenPriorität>(RD.GetNullsafeInt("ePrioritaet"));
			status = Aufgabenstatus.Cache.Get(RD.GetInt32("AufgabenstatusID"));
			fortschrittProzent = RD.GetNullsafeInt("Fortschritt");
			TicketNummer = RD.GetNullableInt("TicketNummer");
			beschreibung = RD.GetNullsafeString("aBeschreibung");
			stundenVorgabe = RD.GetNullsafeDecimal("fpStundenSoll");
			start = RD.GetDateTime("dateStart");
			ende = RD.GetNullableDateTime("dateAbschluss");
			kategorie = RD.IsDBNull("KategorienID") ? null : new Kategorie(RD.GetInt32("KategorienID"));
			// Only the lowest bit of eOptionen is read: 3 and 1 both give true, 2 gives false.
			ExakterZeitpunkt = (RD.GetNullsafeInt("eOptionen") & 1) != 0;
			IsProjektaufgabe = RD.TryGetOrdinal("ProjektID") >= 0 && !RD.IsDBNull("ProjektID");
			// bSperre is read only for project tasks, so a task without ProjektID keeps
			// ProjektSperre false.
			ProjektSperre = IsProjektaufgabe && RD.GetNullsafeBoolean("bSperre");
			ressourcen = null;
		}
	}
}
