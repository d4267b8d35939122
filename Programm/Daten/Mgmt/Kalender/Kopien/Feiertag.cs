/*
 * Models a holiday stored in the "feiertage" table and computes its date for a given year. Each
 * Feiertag takes a base date from one of four references (a fixed day and month, Easter Sunday,
 * Buß- und Bettag, or another holiday's computed date). It then shifts that date by BezugTage days
 * and can move it again with a weekday strategy. LoadFieldsRaw and GetSaveParameter map the same
 * columns in both directions, packing two boolean options into one integer column. IsGültig
 * decides whether a holiday applies in a year, and GetDatum yields its actual date or null.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.Kalender;
using System;
using System.Collections.Generic;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace Daten.Mgmt.Kalender
{
	public class Feiertag : Datensatz
	{
		/// <summary>
		/// Table metadata: the table name, the key column, a factory that builds a record for an
		/// id, and the translated display name.
		/// </summary>
		public static TableDefinition<Feiertag> Definition = new TableDefinition<Feiertag>(
			"feiertage", 
			"FeiertagID",
			(id, load) => new Feiertag(id, load), 
			Sprachtools.Translate("Feiertag"));

		/// <summary>
		/// Creates an unsaved holiday bound to a state; BundeslandID has a private setter, so this
		/// constructor and loading are the only places it is set.
		/// </summary>
		public Feiertag(int? BundeslandID) : base()
		{
			this.BundeslandID = BundeslandID;
		}

		/// <summary>
		/// Creates a record for an existing id; Load is passed on to the base constructor.
		/// </summary>
		public Feiertag(int ID, bool Load = true) : base(ID, Load)
		{
		}

		public string Bezeichnung { get; set; }

		/// <summary>
		/// With the defaults (Ostersonntag, BezugTage 0, Strategie Keine), a new holiday falls on
		/// Easter Sunday.
		/// </summary>
		public FeiertagBezug Bezug { get; set; } = FeiertagBezug.Ostersonntag;

		/// <summary>
		/// GetDatum uses only Month and Day from this value and ignores its year.
		/// </summary>
		public DateTime BezugFestesDatum { get; set; }

		/// <summary>
		/// Offset in days added to the base date, ignored for FesterTag; for example, -2 with
		/// Ostersonntag gives the Friday before Easter.
		/// </summary>
		public int BezugTage { get; set; }

		public int? BezugAndererFeiertagID { get; set; }

		public FeiertagStrategie Strategie { get; set; } = FeiertagStrategie.Keine;

		public bool IsBenutzerdefiniert { get; set; } = true;

		public bool IsGesperrt { get; set; }

		/// <summary>
		/// New records are valid from the year they are created in; null means there is no lower
		/// bound.
		/// </summary>
		public int? JahrGültigVon { get; set; } = DateTime.Now.Year;

		public int? JahrGültigBis { get; set; }

		public int? BundeslandID { get; private set; }

		public override TableDefinition TableDefinition => Definition;

		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			Bezeichnung = RD.GetString("aBezeichnung");
			Bezug = EnumWrapper.GetByID<FeiertagBezug>(RD.GetInt32("eBezug"));
			Strategie = EnumWrapper.GetByID<FeiertagStrategie>(RD.GetInt32("eStrategie"));
			BezugFestesDatum = RD.GetDateTime("dateBezug");
			BezugTage = RD.GetInt32("BezugTage");
			BezugAndererFeiertagID = RD.GetNullableInt("BezugFeiertagID");
			JahrGültigVon = RD.GetNullableInt("JahrGueltigVon");
			JahrGültigBis = RD.GetNullableInt("JahrGueltigBis");
			BundeslandID = RD.GetNullableInt("BundeslandID");

			// Bit 1 holds IsBenutzerdefiniert and bit 2 holds IsGesperrt, the same packing
			// GetSaveParameter writes back; for example, 3 sets both.
			int fOptions = RD.GetInt32("eOptionen");
			IsBenutzerdefiniert = fOptions.HasFlag(1);
			IsGesperrt = fOptions.HasFlag(2);
		}

		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[]
			{
				new Parameter("aBezeichnung", Bezeichnung),
				new Parameter("eBezug", Bezug),
				new Parameter("eStrategie", Strategie),
				new Parameter("dateBezug",BezugFestesDatum),
				new Parameter("BezugTage", BezugTage),
				new Parameter("BezugFeiertagID", BezugAndererFeiertagID),
				new Parameter("JahrGueltigVon", JahrGültigVon),
				new Parameter("JahrGueltigBis", JahrGültigBis),
				new Parameter("BundeslandID", BundeslandID),
				new Parameter("eOptionen", (IsBenutzerdefiniert ? 1 : 0) | (IsGesperrt ? 2 : 0)),
			};
		}

		public override string ToString()
		{
			return Bezeichnung;
		}

		/// <summary>
		/// A blocked holiday is invalid in every year; otherwise the year must lie in the inclusive
		/// range, and a null bound leaves that side open.
		/// </summary>
		public bool IsGültig(int Jahr)
		{
			if(IsGesperrt)
				return false;

			if (JahrGültigVon.HasValue && Jahr < JahrGültigVon.Value)
				return false;

			if (JahrGültigBis.HasValue && Jahr > JahrGültigBis.Value)
				return false;

			return true;
		}

		/// <summary>
		/// Returns null when no base date can be formed, or when the shifted result falls outside
		/// the requested year.
		/// </summary>
		public DateTime? GetDatum(int Jahr)
		{
			DateTime? basis;

			if (Bezug == FeiertagBezug.FesterTag)
			{
				// A day that does not exist in that year, such as 29 February in 2023, makes the
				// constructor throw, and the holiday yields null.
				try
				{
					basis = new DateTime(Jahr, BezugFestesDatum.Month, BezugFestesDatum.Day);
				}catch
				{
					basis = null;
				}
			}
			else if (Bezug == FeiertagBezug.AndererFeiertag)
			{
				if (BezugAndererFeiertagID == null)
					basis = null;
				else
				{
					// Follows only one level: if the referenced holiday is itself based on another
					// holiday, the result is null. The referenced holiday's own offset and
					// strategy are applied by its GetDatum before BezugTage is added here.
					Feiertag otherF = FeiertagTools.GetFeiertag(BezugAndererFeiertagID.Value, BundeslandID);

					if (otherF.Bezug == FeiertagBezug.AndererFeiertag)
						basis = null;
					else
					{
						var other = otherF.GetDatum(Jahr);

						basis = other?.AddDays(BezugTage);
					}
				}
			}
			else if (Bezug == FeiertagBezug.Ostersonntag)
			{
				var n = FeiertagTools.GetOstersonntag(Jahr);
				basis = n.AddDays(BezugTage);
			}
			else if (Bezug == FeiertagBezug.BussBettag)
			{
				var n = FeiertagTools.GetBussBettag(Jahr);
				basis = n.AddDays(BezugTage);
			}
			else
				throw new Exception($"Invalider FeiertagBezug {Bezug}.");

			// A null base stays null through every branch below because each step uses ?. calls.
			if (Strategie != FeiertagStrategie.Keine)
			{
				if (Strategie == FeiertagStrategie.NächsterWerktag)
				{
					// The date moves only when IsWochenende reports a weekend day; weekdays are
					// kept.
					if(basis?.DayOfWeek.IsWochenende() == true)
						basis = basis?.Nächster(DayOfWeek.Monday);
				}
				else if(Strategie == FeiertagStrategie.VorherigerWerktag)
				{
					if ( basis?.DayOfWeek.IsWochenende() == true)
						basis = basis?.Vorheriger(DayOfWeek.Friday);
				}
				else if(Strategie == FeiertagStrategie.NächsterMonntagWennNichtSonntag)
				{
					// Every day except Sunday is moved; a null base also enters this branch and
					// stays null.
					if(basis?.DayOfWeek != DayOfWeek.Sunday)
						basis = basis?.Nächster(DayOfWeek.Monday);
				}
				else if (Strategie == FeiertagStrategie.NächsterMontag)
				{
					basis = basis?.Nächster(DayOfWeek.Monday);
				}
				else if (Strategie == FeiertagStrategie.NächsterDienstag)
				{
					basis = basis?.Nächster(DayOfWeek.Tuesday);
				}
				else if (Strategie == FeiertagStrategie.NächsterMittwoch)
				{
					basis = basis?.Nächster(DayOfWeek.Wednesday);
				}
				else if (Strategie == FeiertagStrategie.NächsterDonnerstag)
				{
					basis = basis?.Nächster(DayOfWeek.Thursday);
				}
				else if (Strategie == FeiertagStrategie.NächsterFreitag)
				{
					basis = basis?.Nächster(DayOfWeek.Friday);
				}
				else if (Strategie == FeiertagStrategie.NächsterSamstag)
				{
					basis = basis?.Nächster(DayOfWeek.Saturday);
				}
				else if (Strategie == FeiertagStrategie.NächsterSonntag)
				{
					basis = basis?.Nächster(DayOfWeek.Sunday);
				}
				else
					throw new Exception($"Invalide FeiertagStrategie {Strategie}.");
			}

			// Also covers null, because null?.Year differs from Jahr. A shift across New Year,
			// such as a 31 December base moved to a Monday in January, likewise drops the holiday
			// for that year.
			if (basis?.Year != Jahr)
				return null;

			return basis;
		}

		/// <summary>
		/// Returns the holidays stored for the given state id, filtered on the BundeslandID column.
		/// </summary>
		public static List<Feiertag> Load(int BundeslandID)
		{
			return Definition.Load("WHERE BundeslandID="+BundeslandID);
		}
	}

	/// <summary>
	/// Ids 0 to 6 equal the numeric System.DayOfWeek values of the named day (Sunday 0 through
	/// Saturday 6), Keine is -1, and 7 to 9 are the special shifts handled in GetDatum.
	/// </summary>
	public class FeiertagStrategie : EnumWrapper
	{
		private FeiertagStrategie(int id, string bez) : base(id, bez, null)
		{
		}

		public static FeiertagStrategie Keine = new FeiertagStrategie(-1, Sprachtools.Translate("Jeder"));
		public static FeiertagStrategie NächsterSonntag = new FeiertagStrategie(0, Sprachtools.Translate("Nächster {0}", Wochentag.Sonntag.Bezeichnung));
		public static FeiertagStrategie NächsterMontag = new FeiertagStrategie(1, Sprachtools.Translate("Nächster {0}", Wochentag.Montag.Bezeichnung));
		public static FeiertagStrategie NächsterDienstag = new FeiertagStrategie(2, Sprachtools.Translate("Nächster {0}", Wochentag.Dienstag.Bezeichnung));
		public static FeiertagStrategie NächsterMittwoch = new FeiertagStrategie(3, Sprachtools.Translate("Nächster {0}", Wochentag.Mittwoch.Bezeichnung));
		public static FeiertagStrategie NächsterDonnerstag = new FeiertagStrategie(4, Sprachtools.Translate("Nächster {0}", Wochentag.Donnerstag.Bezeichnung));
		public static FeiertagStrategie NächsterFreitag = new FeiertagStrategie(5, Sprachtools.Translate("Nächster {0}", Wochentag.Freitag.Bezeichnung));
		public static FeiertagStrategie NächsterSamstag = new FeiertagStrategie(6, Sprachtools.Translate("Nächster {0}", Wochentag.Samstag.Bezeichnung));
		public static FeiertagStrategie NächsterMonntagWennNichtSonntag = new FeiertagStrategie(7, Sprachtools.Translate("Nächster Montag wenn nicht Sonntag"));
		public static FeiertagStrategie NächsterWerktag = new FeiertagStrategie(8, Sprachtools.Translate("Nächster Mo-Fr"));
		public static FeiertagStrategie VorherigerWerktag = new FeiertagStrategie(9, Sprachtools.Translate("Vorheriger Mo-Fr"));
	}

	public class FeiertagBezug : EnumWrapper
	{
		private FeiertagBezug(int id, string bez) : base(id, bez, null)
		{
		}

		/// <summary>
		/// True for every reference whose date is derived from another date, meaning all except
		/// FesterTag.
		/// </summary>
		public bool Basierend => this != FesterTag;

		public static FeiertagBezug FesterTag = new FeiertagBezug(0, Sprachtools.Translate("Fester Tag"));
		public static FeiertagBezug AndererFeiertag = new FeiertagBezug(1, Sprachtools.Translate("Anderer Feiertag"));
		public static FeiertagBezug Ostersonntag = new FeiertagBezug(2, Sprachtools.Translate("Ostersonntag"));
		public static FeiertagBezug BussBettag = new FeiertagBezug(3, Sprachtools.Translate("Buß- und Bettag"));
	}

	/// <summary>
	/// Abstract holder for one settable static Instanz; the protected constructor leaves creation
	/// to subclasses.
	/// </summary>
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }

		protected VerweisManager()
		{

		}
	}
}
