/*
 * Record of the zeitwirtschaftMeldung table, saved and loaded through Datensatz and
 * TableDefinition. A notice belongs either to an employee or to a temp worker. Saving writes
 * PersonalID into the PersonalID or LeiharbeiterID column depending on RessourceTyp. Loading
 * infers the type from which of those columns is NULL. Load builds a filtered join query that also
 * supplies a display name and number. FürAnwesenheit then matches notices to attendances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using Daten.Basis.RALVENOR;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace Mgmt.Kalender;

/// <summary>
/// Time-tracking notice for one employee or temp worker on one shift day, optionally tied to a
/// specific attendance.
/// </summary>
public class ZeitwirtschaftMeldung : Datensatz
{
	/// <summary>
	/// The factory lets the table create instances by ID when it reads query results.
	/// </summary>
	public static TableDefinition<ZeitwirtschaftMeldung> Table { get; } = new TableDefinition<ZeitwirtschaftMeldung>(
		  "zeitwirtschaftMeldung",
		  "MeldungID",
		  (id, load) => new ZeitwirtschaftMeldung(id, load),
		  Translate("Zeitwirtschaftsmeldung"));

	/// <summary>
	/// Creates a notice that is not yet saved. Text starts empty and Erledigt starts false.
	/// </summary>
	public ZeitwirtschaftMeldung(
		  Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp,
		  int PersonalID,
		  System.DateTime SchichttagDatum,
		  Mgmt.EinsatzPlanung.Meldungstyp Meldungstyp,
		  int? AnwesenheitID) : base()
	{
		this.RessourceTyp = RessourceTyp;
		this.PersonalID = PersonalID;
		this.Meldungstyp = Meldungstyp;
		this.SchichttagDatum = SchichttagDatum;
		this.AnwesenheitID = AnwesenheitID;
	}

	public ZeitwirtschaftMeldung(int ID, bool Load = true) : base(ID, Load)
	{

	}

	/// <summary>
	/// Person, day, type and attendance have private setters, so only the constructors and loading
	/// set them. Text, Erledigt and the display fields can be changed afterwards.
	/// </summary>
	public Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp { get; private set; }
	/// <summary>
	/// Holds the temp worker ID as well when RessourceTyp is Leiharbeiter.
	/// </summary>
	public int PersonalID { get; private set; }
	/// <summary>
	/// Defaults to today for new notices. FürAnwesenheit compares the full DateTime, so a time part
	/// would prevent matches.
	/// </summary>
	public System.DateTime SchichttagDatum { get; private set; } = System.DateTime.Today;
	public string Text { get; set; } = string.Empty;
	public Mgmt.EinsatzPlanung.Meldungstyp Meldungstyp { get; private set; }
	/// <summary>
	/// Null means the notice applies to the person's whole shift day. Load with FürAnwesenheitID
	/// keeps only these among the filtered rows. It also adds every notice of that attendance
	/// regardless of the other filters, because that condition sits outside the parenthesized
	/// group.
	/// </summary>
	public int? AnwesenheitID { get; private set; }
	/// <summary>
	/// With NurLaufendeMeldungen, Load keeps done notices only if their shift day is on or after
	/// the start of the month following the monthly closing. That start is the first day of the
	/// year plus eMonat months, so eMonat 5 gives the first day of month 6.
	/// </summary>
	public bool Erledigt { get; set; }
	/// <summary>
	/// Filled only through Load: "P" plus the personnel number, or "L" plus the temp-worker number.
	/// </summary>
	public string PersonalNummer { get; set; }
	/// <summary>
	/// Filled only through Load, as first name, a space, then surname.
	/// </summary>
	public string PersonalName { get; set; }

	public override TableDefinition TableDefinition => Table;

	/// <summary>
	/// Only one of the two person columns is written, chosen by RessourceTyp. The other column is
	/// not among the parameters.
	/// </summary>
	protected override Parameter[] GetSaveParameter() => new Parameter[]
	{
		new Parameter((this.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID"), this.PersonalID),
		new Parameter("dateSchichttag", this.SchichttagDatum),
		new Parameter("eMeldungstyp", this.Meldungstyp),
		new Parameter("aText", this.Text),
		new Parameter("bErledigt", this.Erledigt),
		new Parameter("AnwesenheitID", this.AnwesenheitID),
	};

	protected override void LoadFieldsRaw(IDataReaderEx rd)
	{
		// A NULL PersonalID column means a temp worker. That column therefore decides RessourceTyp
		// and which ID column is read next.
		this.RessourceTyp = rd.IsDBNull("PersonalID") ? Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter : Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter;
		this.PersonalID = rd.GetInt32(this.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID");
		this.SchichttagDatum = rd.GetDateTime("dateSchichttag");
		this.Meldungstyp = EnumWrapper.GetByID<Mgmt.EinsatzPlanung.Meldungstyp>(rd.GetInt32("eMeldungstyp"));
		this.Text = rd.GetString("aText");
		this.Erledigt = rd.GetBoolean("bErledigt");
		// A NULL column becomes null, which marks a notice for the whole shift day.
		this.AnwesenheitID = rd.GetNullableInt("AnwesenheitID");
		// Name and number columns exist only when loaded through Load's join query, so they are
		// read only if present.
		if (rd.TryGetOrdinal("PersonalNummer") >= 0)
			this.PersonalNummer = rd.GetString("PersonalNummer");
		if (rd.TryGetOrdinal("PersonalName") >= 0)
			this.PersonalName = rd.GetString("PersonalName");
	}

	/// <summary>
	/// A notice with an attendance ID matches only that attendance; one without matches any
	/// attendance of the same person and shift day.
	/// </summary>
	public bool FürAnwesenheit(Anwesenheit Anwesenheit) => Anwesenheit.ID == this.AnwesenheitID ||
															(this.AnwesenheitID == null &&
															 Anwesenheit.RessourceTyp == this.RessourceTyp &&
															 Anwesenheit.PersonalID == this.PersonalID &&
															 Anwesenheit.SchichttagDatum == this.SchichttagDatum);

	/// <param name="FürAnwesenheitID">Anwesenheit, für die Meldungen von anderen Anwesenheiten ignoriert werden</param>
	public static List<ZeitwirtschaftMeldung> Load(bool NurLaufendeMeldungen, Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp = null, int? PersonalID = null, DateTime? SchichttagDatum = null, int? FürAnwesenheitID = null)
		=> Table.LoadByQuery(
		$" SELECT  m.*, CASE WHEN personal.PersID IS NOT NULL THEN CONCAT(personal.aVName, ' ', personal.aName) ELSE CONCAT(leiharbeiter.aVName, ' ', leiharbeiter.aName) END AS PersonalName, " +
							"CASE WHEN personal.PersID IS NOT NULL THEN CONCAT('P', personal.Nummer) ELSE CONCAT('L', leiharbeiter.Nummer) END AS PersonalNummer " +
		$" FROM zeitwirtschaftMeldung m LEFT JOIN personal ON personal.PersID = PersonalID " +
		$" LEFT JOIN leiharbeiter ON leiharbeiter.LeihArbID = LeiharbeiterID " +
		$" LEFT JOIN pmonatsabschluss pm ON pm.pMonatsabschlussID=IFNULL(personal.pMonatsabschlussID, leiharbeiter.pMonatsabschlussID)" +
		$" WHERE (True " +
			(NurLaufendeMeldungen ? " AND (bErledigt = 0 OR m.dateSchichttag >= DATE_ADD(MAKEDATE(pm.jahr, 1), INTERVAL (pm.eMonat) MONTH))" : null) +
			(RessourceTyp == null ? null : $" AND {(RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersID IS NOT NULL" : "LeiharbID IS NOT NULL")}") +
			(PersonalID == null ? null : " AND IFNULL(PersID, LeiharbID)=" + PersonalID) +
			(!SchichttagDatum.HasValue ? null : " AND dateSchichttag=" + DbTools.DateTimeToDBValueApostr(SchichttagDatum.Value)) +
			(!FürAnwesenheitID.HasValue ? ")" : " AND AnwesenheitID IS NULL) OR AnwesenheitID=" + FürAnwesenheitID.Value) +
		$" ORDER BY dateSchichttag DESC, PersonalID, LeiharbeiterID"

		);
}
