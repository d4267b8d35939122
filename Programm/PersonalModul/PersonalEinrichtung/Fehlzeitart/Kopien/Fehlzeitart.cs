/*
 * Represents a kind of absence in the table fehlzeitarten, with a type, a paid flag, an active
 * flag and multilingual Bezeichnung and Beschreibung held in ZJson objects. Saving packs the two
 * flags into the bits of eOptionen and writes the whole JSON of both texts; LoadFieldsRaw unpacks
 * the bits and rebuilds the ZJson objects from the stored JSON. Definition describes the table,
 * and Cache is built on it. FehlzeitartTyp supplies the three values stored in eTyp.
 */
using System;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PersonalModul.PersonalEinrichtung.Fehlzeitart;

public class Fehlzeitart : Datensatz
{
	public FehlzeitartTyp Typ { get; set; } = FehlzeitartTyp.Entschuldigt;
	public bool IsAktiv { get; set; } = true;

	public Fehlzeitart() : base()
	{

	}
	public Fehlzeitart(int ID, bool Load = true) : base(ID, Load)
	{

	}

	#region Felder
	/// <summary>
	/// The string properties read and write text through this ZJson object, while saving writes its
	/// whole JSON.
	/// </summary>
	private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
	public string Beschreibung
	{
		get => jsonBeschreibung.ToString();
		set => jsonBeschreibung.SetString(value);
	}

	private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);
	public string Bezeichnung
	{
		get => jsonBezeichnung.ToString();
		set => jsonBezeichnung.SetString(value);
	}

	public bool Bezahlt { get; set; }
	#endregion

	#region Statische Felder
	public static TableDefinition<Fehlzeitart> Definition { get; } = new TableDefinition<Fehlzeitart>(
		  Table: "fehlzeitarten",
		  PrimaryKeyDB: nameof(FehlzeitartID),
		  CreateObject: (id, load) => new Fehlzeitart(id, load),
		  Speech: Translate("Fehlzeitart"));
	public static TableCache<Fehlzeitart> Cache { get; } = new TableCache<Fehlzeitart>(Definition);

	#endregion

	#region Instanz
	public override TableDefinition TableDefinition => Definition;

	/// <summary>
	/// Returns true when no other row holds the text as a quoted JSON value (matching :"text"
	/// within aBezeichnung); the record's own ID is excluded, so saving it again under its own name
	/// passes.
	/// </summary>
	public bool ValidateBezeichnung(string Bezeichnung) => Convert.ToInt32(dbConn.getScalar($" SELECT COUNT(*) FROM fehlzeitarten WHERE aBezeichnung LIKE '%:\"{DbTools.Escape(Bezeichnung)}\"%' AND FehlzeitartID != " + this.ID.ToString())) == 0;

	/// <summary>
	/// Bit 1 of eOptionen marks paid and bit 2 marks inactive: a paid, inactive type stores 3, and
	/// an unpaid, active one stores 0.
	/// </summary>
	protected override DatabaseLibrary.Parameter[] GetSaveParameter() => new[]
	{
		new DatabaseLibrary.Parameter("aBezeichnung", jsonBezeichnung.JSON),
		new DatabaseLibrary.Parameter("aBeschreibung", jsonBeschreibung.JSON),
		new DatabaseLibrary.Parameter("eTyp", Typ),
		new DatabaseLibrary.Parameter("eOptionen", (this.Bezahlt ? 1 : 0) | (this.IsAktiv ? 0 : 2))
	};

	protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx rd)
	{
		// Replaces both text objects with ones parsed from the stored JSON, so texts from other
		// languages are kept.
		jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
		jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
		this.Typ = EnumWrapper.GetByID<FehlzeitartTyp>(rd.GetInt32("eTyp"));
		var opt = rd.GetInt32("eOptionen");
		this.Bezahlt = opt.HasFlag(1);
		this.IsAktiv = !opt.HasFlag(2);
	}
	#endregion
}
/// <summary>
/// Wraps eTyp values 0, 1 and 2; the constructor is private, so these three static instances are
/// the only values, and LoadFieldsRaw resolves them by ID.
/// </summary>
public class FehlzeitartTyp : EnumWrapper
{
	private FehlzeitartTyp(int id, string bez) : base(id, bez)
	{

	}
	public static FehlzeitartTyp Unentschuldigt = new FehlzeitartTyp(0, Sprachtools.Translate("Unentschuldigt"));
	public static FehlzeitartTyp Entschuldigt = new FehlzeitartTyp(1, Sprachtools.Translate("Entschuldigt"));
	public static FehlzeitartTyp Stundenabbau = new FehlzeitartTyp(2, Sprachtools.Translate("Stundenabbau"));
}
