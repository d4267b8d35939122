/*
 * Defines three fixed option sets for the accounting setup: chart of accounts, splitting of
 * bookings and export of documents. Each is an EnumWrapper subclass with a private constructor and
 * public static instances. Each instance pairs a numeric ID with a label passed through
 * Sprachtools.Translate. Each class hands its own type to the base class, either to look up one
 * instance by ID or to get all of them as an array.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
namespace FiBuModul.FiBuEinrichtung
{
	/// <summary>
	/// Chart-of-accounts choices; the numeric IDs are the values stored and compared, not list
	/// positions.
	/// </summary>
	public class SachKontoRahmen : EnumWrapper
	{
		/// <summary>
		/// Each label is translated once, when the class's static fields are initialized, so it
		/// keeps the language active at that moment.
		/// </summary>
		public static readonly SachKontoRahmen Anderer = new SachKontoRahmen(99, Sprachtools.Translate("Anderer"));
		public static readonly  SachKontoRahmen KolumbienPuc97 = new SachKontoRahmen(97, Sprachtools.Translate("Kolumbien PUC 97"));
		public static readonly SachKontoRahmen KolumbienPuc98 = new SachKontoRahmen(98, Sprachtools.Translate("Kolumbien PUC 98"));
		/// <summary>
		/// The literals 03 and 04 are just the integers 3 and 4; the leading zero has no meaning in
		/// C#.
		/// </summary>
		public static readonly SachKontoRahmen SKR03 = new SachKontoRahmen(03, Sprachtools.Translate("SKR 03"));
		public static readonly SachKontoRahmen SKR04 = new SachKontoRahmen(04, Sprachtools.Translate("SKR 04"));
		/// <summary>
		/// Because the constructor is private, the only values are the static fields declared in
		/// this class.
		/// </summary>
		private SachKontoRahmen(int ID, string Bez):base(ID,Bez, null){ }
		public static SachKontoRahmen GetByID(int Val)
		{
			// The base lookup returns an EnumWrapper, which is cast back to this class.
			return (SachKontoRahmen)GetByID(typeof(SachKontoRahmen),Val);
		}

		public static SachKontoRahmen[] GetValues()
		{
			return (SachKontoRahmen[])EnumWrapper.GetValues(typeof(SachKontoRahmen));
		}

		/// <summary>
		/// True for either Colombian chart, IDs 97 and 98.
		/// </summary>
		public static bool IstKolumbien(int SKRNummer)
		{
			return SKRNummer == KolumbienPuc97.ID || SKRNummer == KolumbienPuc98.ID;
		}

		/// <summary>
		/// Only ID 98 matches; 97 returns false here, although IstKolumbien accepts it.
		/// </summary>
		public static bool IstSKR98(int SKRNummer)
		{
			return SKRNummer == KolumbienPuc98.ID;
		}
	}

	
	/// <summary>
	/// Splitting options; IDs 0 to 2 run from no splitting through turnover-only to all bookings.
	/// </summary>
	public class AufteilungsTyp : EnumWrapper
	{
		/// <summary>
		/// The fields are declared in the order 2, 0, 1, so the ID, not the field position, says
		/// which option is meant.
		/// </summary>
		public static readonly AufteilungsTyp allesAufteilen = new AufteilungsTyp(2, Sprachtools.Translate("Splitting / Aufteilung für alle Buchungen"));
		public static readonly  AufteilungsTyp KeineAufteilung = new AufteilungsTyp(0, Sprachtools.Translate("keine Splitting / Aufteilung"));
		public static readonly AufteilungsTyp UmsatzAufteilen = new AufteilungsTyp(1, Sprachtools.Translate("Splitting / Aufteilung nur für Umsatzbuchungen"));

		private AufteilungsTyp(int ID, string Bez):base(ID,Bez, null){ }
		public static AufteilungsTyp GetByID(int Val)
		{
			return (AufteilungsTyp)GetByID(typeof(AufteilungsTyp),Val);
		}

		public static AufteilungsTyp[] GetValues()
		{
			return (AufteilungsTyp[])EnumWrapper.GetValues(typeof(AufteilungsTyp));
		}
	}

	/// <summary>
	/// Export options; 3 covers both incoming and outgoing documents and 4 covers all bookings.
	/// </summary>
	public class DatevSchnittstelle : EnumWrapper
	{
		/// <summary>
		/// As in the other classes, declaration order differs from ID order: here 4, 1, 2, 3, 0.
		/// </summary>
		public static readonly DatevSchnittstelle alleBuchungen= new DatevSchnittstelle(4, Sprachtools.Translate("alle Buchungen auslagern"));
		public static readonly DatevSchnittstelle Ausgangsbelege= new DatevSchnittstelle(1, Sprachtools.Translate("Ausgangsbelege auslagern"));
		public static readonly DatevSchnittstelle Eingangsbelege = new DatevSchnittstelle(2, Sprachtools.Translate("Eingangsbelege auslagern"));
		public static readonly DatevSchnittstelle EinUndAusgangsbelege = new DatevSchnittstelle(3, Sprachtools.Translate("Ein- und Ausgangsbelege auslagern"));
		public static readonly DatevSchnittstelle keineAuslagerung = new DatevSchnittstelle(0, Sprachtools.Translate("keine Auslagerung"));

		private DatevSchnittstelle(int ID, string Bez):base(ID,Bez, null){ }
		public static DatevSchnittstelle GetByID(int Val)
		{
			return (DatevSchnittstelle)GetByID(typeof(DatevSchnittstelle),Val);
		}

		public static DatevSchnittstelle[] GetValues()
		{
			return (DatevSchnittstelle[])EnumWrapper.GetValues(typeof(DatevSchnittstelle));
		}
	}
}
