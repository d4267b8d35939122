/*
 * Holds one month's correction of an account's minutes for a single resource, either an employee
 * or a temp worker, stored in the table pkorrektur. Saving and loading go through the overridden
 * GetSaveParameter and LoadFieldsRaw, where RessourceTyp decides which of the two ID columns is
 * used. The static Load lists a resource's corrections for one year, and GetKorrektur sums the
 * minutes over a range of months directly in SQL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace Mgmt.Kalender;

public class Korrektur : Datensatz
{
	public static TableDefinition<Korrektur> Definition { get; } = new TableDefinition<Korrektur>(
		  "pkorrektur",
		  "PKorrekturID",
		  (id, load) => new Korrektur(id, load),
		  Translate("Korrektur"));

	/// <summary>
	/// Builds a new record for the given resource; Jahr and Monat start at the current month and
	/// Erstellungsdatum at today until a row is loaded.
	/// </summary>
	public Korrektur(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int RessourceID) : base()
	{
		this.RessourceTyp = RessourceTyp;
		this.RessourceID = RessourceID;
	}

	public Korrektur(int ID, bool Load = true) : base(ID, Load)
	{

	}

	public EinsatzPlanung.RessourceTyp RessourceTyp { get; private set; }
	public int RessourceID { get; private set; }
	public int Jahr { get; set; } = System.DateTime.Today.Year;
	public Monat Monat { get; set; } = System.DateTime.Today.Monat();
	public int KontoMinuten { get; set; } = 0;
	public string Bezeichnung { get; set; } = string.Empty;
	public string Bemerkungen { get; set; } = string.Empty;
	public System.DateTime Erstellungsdatum { get; private set; } = System.DateTime.Today;

	public System.DateTime JahrMonat => new System.DateTime(this.Jahr, this.Monat.ID, 1);

	public override TableDefinition TableDefinition => Definition;

	/// <summary>
	/// Only one of the ID columns PersonalID and LeiharbeiterID is written, depending on
	/// RessourceTyp; a null Bezeichnung or Bemerkungen is stored as an empty string.
	/// Erstellungsdatum is not written here.
	/// </summary>
	protected override Parameter[] GetSaveParameter() => new Parameter[]
	{
		new(this.RessourceTyp==Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter?"PersonalID":"LeiharbeiterID", this.RessourceID),
		new("Jahr", this.Jahr),
		new("eMonat", this.Monat),
		new("KontoMinuten", this.KontoMinuten),
		new("aBezeichnung", this.Bezeichnung ?? string.Empty),
		new("aBemerkungen", this.Bemerkungen ?? string.Empty),
	};

	protected override void LoadFieldsRaw(IDataReaderEx rd)
	{
		// The resource type is inferred from the row: a null PersonalID is read as a temp worker,
		// otherwise the row is read as an employee, whatever LeiharbeiterID holds.
		this.RessourceTyp = rd.IsDBNull("PersonalID") ? EinsatzPlanung.RessourceTyp.Leiharbeiter : EinsatzPlanung.RessourceTyp.Mitarbeiter;
		this.RessourceID = rd.GetInt32(this.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID");
		this.Jahr = rd.GetInt32("Jahr");
		this.Monat = EnumWrapper.GetByID<Monat>(rd.GetInt32("eMonat"));
		this.KontoMinuten = rd.GetInt32("KontoMinuten");
		this.Bezeichnung = rd.GetString("aBezeichnung");
		this.Bemerkungen = rd.GetString("aBemerkungen");
		this.Erstellungsdatum = rd.GetDateTime("dateErstellt");
	}

	/// <summary>
	/// Passing no Monat drops the month filter, so the whole year is returned, sorted by month.
	/// </summary>
	public static List<Korrektur> Load(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int RessourceID, int Jahr, Monat Monat = null)
		=> Definition.Load($" WHERE  {(RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID")} = {RessourceID}" +
						   $" AND Jahr=" + Jahr +
						   (Monat == null ? null : " AND eMonat=" + Monat.ID) +
						   $" ORDER BY Jahr, eMonat");

	/// <summary>Gibt die Summe der Korrekturminuten im Zeitraum von MonatVon bis MonatBis zurück.</summary>
	public static int GetKorrektur(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int RessourceID, System.DateTime MonatVon, System.DateTime MonatBis)
	{
		// Only the year and month of both dates count, and both ends are inclusive; for MonatVon
		// in November of year Y and MonatBis in February of Y+1, the rows matched are November and
		// December of Y and January and February of Y+1.
		var sql = " SELECT SUM(KontoMinuten) FROM pkorrektur" +
				   $" WHERE  {(RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID")} = {RessourceID}" +
				   $" AND ((Jahr={MonatVon.Year} AND eMonat >= {MonatVon.Month}) OR Jahr > {MonatVon.Year})" +
				   $" AND ((Jahr={MonatBis.Year} AND eMonat <= {MonatBis.Month}) OR Jahr < {MonatBis.Year})";
		return Convert.ToInt32(DbConnection.Current.getScalar(sql));
	}
}
