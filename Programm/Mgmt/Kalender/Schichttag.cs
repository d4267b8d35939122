/*
 * Describes one weekday of a shift: the working span and two breaks in minutes after midnight, an
 * active flag, a holiday flag and a date range of validity, stored in the table schichttag. Load
 * reads the rows of one shift that overlap an optional date window; each instance is built with
 * its parent Schicht and then filled by LoadFieldsRaw, which rejects a row belonging to another
 * shift. SetFromStrings turns h:m texts into minute spans and adds 1440 to times past midnight, so
 * that every span keeps Von below Bis. GetDauer derives the working time, shift length or break
 * time from these spans.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using System;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace Mgmt.Kalender;

public class Schichttag : Datensatz
{
	public static TableDefinition Table { get; } = new TableDefinition(
		  "schichttag",
		  "SchichttagID",
		  Translate("Schichttag"));

	/// <summary>
	/// A new day defaults to 8:00–17:00 (480–1020 minutes) with no breaks, is inactive on weekends
	/// and is valid for the whole date range.
	/// </summary>
	public Schichttag(Schicht Schicht, Wochentag Wochentag) : base()
	{
		this.Schicht = Schicht;
		this.Wochentag = Wochentag;
		this.Schichtzeit = new EinsatzPlanung.Spanne(8 * 60, 17 * 60);
		this.Pause1 = default;
		this.Pause2 = default;
		this.IsAktiv = !Wochentag.IsWochenende;
		this.GültigVonDatum = DateTime.MinValue.Date;
		this.GültigBisDatum = DateTime.MaxValue.Date;
	}
	/// <summary>
	/// The given Schicht must be the row's owner, because LoadFieldsRaw checks the loaded SchichtID
	/// against it.
	/// </summary>
	public Schichttag(Schicht Schicht, int ID, bool Load = true) : base(ID, Load)
	{
		this.Schicht = Schicht;
	}
	public Schicht Schicht { get; private set; }
	public Wochentag Wochentag { get; private set; }
	public bool IsAktiv { get; set; }
	public bool ArbeitAnFeiertag { get; set; }
	public DateTime GültigVonDatum { get; set; }
	public DateTime GültigBisDatum { get; set; }
	/// <summary>
	/// The spans are fields, not properties, so SetFromStrings can change Von and Bis in place;
	/// values above 1440 stand for times on the following day.
	/// </summary>
	public EinsatzPlanung.Spanne Schichtzeit;
	public EinsatzPlanung.Spanne Pause1;
	public EinsatzPlanung.Spanne Pause2;

	public override TableDefinition TableDefinition => Table;

	protected override Parameter[] GetSaveParameter() => new Parameter[]
	{
		new Parameter("SchichtID", this.Schicht.ID),
		new Parameter("eWochentag", this.Wochentag),
		new Parameter("MinutenSchichtVon", this.Schichtzeit.Von),
		new Parameter("MinutenSchichtBis", this.Schichtzeit.Bis),
		new Parameter("MinutenPause1Von", this.Pause1.Von),
		new Parameter("MinutenPause1Bis", this.Pause1.Bis),
		new Parameter("MinutenPause2Von", this.Pause2.Von),
		new Parameter("MinutenPause2Bis", this.Pause2.Bis),
		new Parameter("bIsAktiv", this.IsAktiv),
		new Parameter("bArbeitAnFeiertag", this.ArbeitAnFeiertag),
		new Parameter("dateGueltigVon", this.GültigVonDatum),
		new Parameter("dateGueltigBis", this.GültigBisDatum),
	};

	protected override void LoadFieldsRaw(IDataReaderEx rd)
	{
		// Guards against filling a day with a row of another shift.
		if (this.Schicht.ID != rd.GetInt32("SchichtID")) throw new InvalidOperationException($"Invalide Schicht-ID {rd.GetInt32("SchichtID")} statt {this.Schicht.ID}");

		this.Wochentag = EnumWrapper.GetByID<Wochentag>(rd.GetInt32("eWochentag"));
		this.Schichtzeit = new Spanne(rd.GetInt32("MinutenSchichtVon"), rd.GetInt32("MinutenSchichtBis"));
		this.Pause1 = new Spanne(rd.GetInt32("MinutenPause1Von"), rd.GetInt32("MinutenPause1Bis"));
		this.Pause2 = new Spanne(rd.GetInt32("MinutenPause2Von"), rd.GetInt32("MinutenPause2Bis"));
		this.IsAktiv = rd.GetBoolean("bIsAktiv");
		this.ArbeitAnFeiertag = rd.GetBoolean("bArbeitAnFeiertag");
		this.GültigVonDatum = rd.GetDateTime("dateGueltigVon");
		this.GültigBisDatum = rd.GetDateTime("dateGueltigBis");
	}

	/// <summary>
	/// Compares dates only, and both ends are inclusive.
	/// </summary>
	public bool IsGültig(DateTime GültigDatum) => this.GültigVonDatum <= GültigDatum.Date && this.GültigBisDatum >= GültigDatum.Date;

	public enum Dauertyp
	{ SchichtAbzglPausen, NurSchicht, NurPausen }

	/// <summary>
	/// NurPausen counts only the break minutes that fall inside the shift, by intersecting the
	/// shift with both breaks. Example: a shift of 480–1020 gives 540 for NurSchicht.
	/// </summary>
	public int GetDauer(Dauertyp Dauertyp = Dauertyp.SchichtAbzglPausen)
	{
		switch (Dauertyp)
		{
			case Dauertyp.SchichtAbzglPausen:
				return (this.Schichtzeit - this.Pause1 - this.Pause2).Dauer;
			case Dauertyp.NurSchicht:
				return this.Schichtzeit.Dauer;
			case Dauertyp.NurPausen:
				return SpanneCollection.GetSchnittmenge(this.Schichtzeit.ToCollection(), this.Pause1 + this.Pause2).Dauer;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The copy is a new, unsaved record for TargetSchicht; given validity dates are cut to the
	/// date, and missing ones are taken over from this day.
	/// </summary>
	public Schichttag CreateCopy(Schicht TargetSchicht, DateTime? GültigVonDatum = null, DateTime? GültigBisDatum = null) => new Schichttag(TargetSchicht, this.Wochentag)
	{
		Schichtzeit = this.Schichtzeit,
		Pause1 = this.Pause1,
		Pause2 = this.Pause2,
		IsAktiv = this.IsAktiv,
		ArbeitAnFeiertag = this.ArbeitAnFeiertag,
		GültigVonDatum = GültigVonDatum.HasValue ? GültigVonDatum.Value.Date : this.GültigVonDatum,
		GültigBisDatum = GültigBisDatum.HasValue ? GültigBisDatum.Value.Date : this.GültigBisDatum
	};

	public string GetGültigkeitString() => Zeitspanne.GetZeitspanneString(this.GültigVonDatum, this.GültigBisDatum);

	public void SetFromStrings(string SchichtVon, string SchichtBis, string Pause1Von, string Pause1Bis, string Pause2Von, string Pause2Bis)
	{
		// Example: a shift of 22:00 to 6:00 parses to 1320 and 360; because Bis is not after Von
		// it becomes 1800. Equal times give a 24-hour shift.
		this.Schichtzeit = new Spanne(TimeSpan.ParseExact(SchichtVon, "h\\:m", System.Globalization.CultureInfo.InvariantCulture), TimeSpan.ParseExact(SchichtBis, "h\\:m", System.Globalization.CultureInfo.InvariantCulture));
		if (this.Schichtzeit.Bis <= this.Schichtzeit.Von)
			this.Schichtzeit.Bis += 1440;  //Über Mitternacht

		this.Pause1 = new Spanne(TimeSpan.ParseExact(Pause1Von, "h\\:m", System.Globalization.CultureInfo.InvariantCulture), TimeSpan.ParseExact(Pause1Bis, "h\\:m", System.Globalization.CultureInfo.InvariantCulture));
		// Equal Von and Bis mean there is no break, and it is left unchanged.
		if (this.Pause1.Von != this.Pause1.Bis)
		{
			// A break starting before the shift lies after midnight: with the shift above, a break
			// at 2:00–2:30 becomes 1560–1590.
			if (this.Pause1.Von < this.Schichtzeit.Von) //Pause ist schon am nächsten Tag (über Mitternacht)
			{
				this.Pause1.Von += 1440;
				this.Pause1.Bis += 1440;
			}
			// A break of 23:45–0:15 parses to 1425–15, and its end becomes 1455.
			if (this.Pause1.Bis < this.Pause1.Von)
				this.Pause1.Bis += 1440;  //Pause reicht über Mitternacht
		}

		this.Pause2 = new Spanne(TimeSpan.ParseExact(Pause2Von, "h\\:m", System.Globalization.CultureInfo.InvariantCulture), TimeSpan.ParseExact(Pause2Bis, "h\\:m", System.Globalization.CultureInfo.InvariantCulture));
		if (this.Pause2.Von != this.Pause2.Bis) // Wenn die Pause gesetzt ist
		{
			if (this.Pause2.Von < this.Schichtzeit.Von) //Pause ist schon am nächsten Tag (über Mitternacht)
			{
				this.Pause2.Von += 1440;
				this.Pause2.Bis += 1440;
			}
			if (this.Pause2.Bis < this.Pause2.Von)
				this.Pause2.Bis += 1440;  //Pause reicht über Mitternacht
		}
	}

	#region Statische Methoden
	/// <summary>
	/// Rows whose validity ends before it starts are skipped. With both dates given, a row is
	/// returned when its validity range overlaps the window, ends included.
	/// </summary>
	public static List<Schichttag> Load(Schicht Schicht, DateTime? GültigVonDatum = null, DateTime? GültigBisDatum = null)
	{
		var erg = new List<Schichttag>();
		var sql =
		$" SELECT *" +
		$" FROM schichttag WHERE SchichtID={Schicht.ID} AND dateGueltigBis >= dateGueltigVon" +
			(!GültigVonDatum.HasValue ? null : " AND dateGueltigBis >= " + DbTools.DateTimeToDBValueApostr(GültigVonDatum.Value.Date)) +
			(!GültigBisDatum.HasValue ? null : " AND dateGueltigVon <= " + DbTools.DateTimeToDBValueApostr(GültigBisDatum.Value.Date)) +
		$" ORDER BY SchichttagID";
		using (var rd = DbConnection.Current.getResultReaderEx(sql))
		{
			while (rd.Read())
			{
				// The row is built without loading and then filled from the open reader, so each
				// day costs no extra query.
				var a = new Schichttag(Schicht, rd.GetInt32("SchichttagID"), false);
				a.LoadFields(rd);
				erg.Add(a);
			}
		}
		return erg;
	}

	#endregion
}
