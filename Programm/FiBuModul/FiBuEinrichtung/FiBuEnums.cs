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
		public static readonly SachKontoRahmen Anderer = new SachKontoRahmen(99, Sprachtools.Translate("Anderer"));
		public static readonly  SachKontoRahmen KolumbienPuc97 = new SachKontoRahmen(97, Sprachtools.Translate("Kolumbien PUC 97"));
		public static readonly SachKontoRahmen KolumbienPuc98 = new SachKontoRahmen(98, Sprachtools.Translate("Kolumbien PUC 98"));
		public static readonly SachKontoRahmen SKR03 = new SachKontoRahmen(03, Sprachtools.Translate("SKR 03"));
		public static readonly SachKontoRahmen SKR04 = new SachKontoRahmen(04, Sprachtools.Translate("SKR 04"));
		private SachKontoRahmen(int ID, string Bez):base(ID,Bez, null){ }
		public static SachKontoRahmen GetByID(int Val)
		{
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
	public class TorderelSchnittstelle : EnumWrapper
	{
		public static readonly TorderelSchnittstelle alleBuchungen= new TorderelSchnittstelle(4, Sprachtools.Translate("alle Buchungen auslagern"));
		public static readonly TorderelSchnittstelle Ausgangsbelege= new TorderelSchnittstelle(1, Sprachtools.Translate("Ausgangsbelege auslagern"));
		public static readonly TorderelSchnittstelle Eingangsbelege = new TorderelSchnittstelle(2, Sprachtools.Translate("Eingangsbelege auslagern"));
		public static readonly TorderelSchnittstelle EinUndAusgangsbelege = new TorderelSchnittstelle(3, Sprachtools.Translate("Ein- und Ausgangsbelege auslagern"));
		public static readonly TorderelSchnittstelle keineAuslagerung = new TorderelSchnittstelle(0, Sprachtools.Translate("keine Auslagerung"));

		private TorderelSchnittstelle(int ID, string Bez):base(ID,Bez, null){ }
		public static TorderelSchnittstelle GetByID(int Val)
		{
			return (TorderelSchnittstelle)GetByID(typeof(TorderelSchnittstelle),Val);
		}

		public static TorderelSchnittstelle[] GetValues()
		{
			return (TorderelSchnittstelle[])EnumWrapper.GetValues(typeof(TorderelSchnittstelle));
		}
	}
}
