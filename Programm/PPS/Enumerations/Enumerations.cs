/*
 * Defines fixed sets of named, numbered values for the PPS module: calculation timing, cost basis,
 * calculation method, material relation, quantity evaluation kind, resource status,
 * bill-of-material type and technology status. Each set is a class derived from EnumWrapper. Each
 * class holds its values as static fields built from an integer ID and a label. Its lookups are
 * passed on to the static EnumWrapper.GetValues and GetByID, together with the class's own type.
 * Most labels come from Sprachtools.Translate, which runs when the class's static fields are
 * initialized.
 */
using System;

namespace PPS.Enumerations
{
	/// <summary>
	/// Zeitbezug einer Kalkulation
	/// </summary>
	public class Kalkulationszeitbezug : WindowsControlLibrary.Base.EnumWrapper
	{
		/// <summary>
		/// The constructor is public, so code outside the class can create further instances
		/// besides the static fields below, unlike the classes in this file that have private
		/// constructors.
		/// </summary>
		public Kalkulationszeitbezug(int val, String bez)
			: base(val, bez)
		{
		}

		public static Kalkulationszeitbezug[] GetValues()
		{
			// The cast to Kalkulationszeitbezug[] succeeds only if the array returned by the base
			// has that runtime element type; otherwise it throws InvalidCastException here.
			return (Kalkulationszeitbezug[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(Kalkulationszeitbezug));
		}
		public static Kalkulationszeitbezug GetByID(int val)
		{
			// The IDs declared below are 0, 1 and 2. What an ID without a match yields is decided
			// by EnumWrapper.GetByID.
			return (Kalkulationszeitbezug)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(Kalkulationszeitbezug), val);
		}
		/// <summary>
		/// Static field initializers run once, in textual order, when the class is first
		/// initialized. Each label therefore keeps the translation that was active at that moment,
		/// and a later language switch does not change it.
		/// </summary>
		public static readonly Kalkulationszeitbezug Vorkalkulation = new Kalkulationszeitbezug(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Vorkalkulation"));
		public static readonly Kalkulationszeitbezug Zwischenkalkulation = new Kalkulationszeitbezug(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zwischenkalkulation"));
		public static readonly Kalkulationszeitbezug Nachkalkulation = new Kalkulationszeitbezug(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Nachkalkulation"));
	}


	/// <summary>
	/// Kalkulationsbasis einer Kalkulation
	/// </summary>
	public class KalkBasis : WindowsControlLibrary.Base.EnumWrapper
	{
		public KalkBasis(int val, String bez)
			: base(val, bez)
		{
		}

		public static KalkBasis[] GetValues()
		{
			return (KalkBasis[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(KalkBasis));
		}
		public static KalkBasis GetByID(int val)
		{
			return (KalkBasis)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(KalkBasis), val);
		}
		public static readonly KalkBasis Vollkosten = new KalkBasis(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Vollkosten"));
		public static readonly KalkBasis Teilkosten = new KalkBasis(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Teilkosten"));
	}


	/// <summary>
	/// Kalkulationsverfahren einer Kalkulation
	/// </summary>
	public class Kalkulationsverfahren : WindowsControlLibrary.Base.EnumWrapper
	{
		public Kalkulationsverfahren(int val, String bez)
			: base(val, bez)
		{
		}

		public static Kalkulationsverfahren[] GetValues()
		{
			return (Kalkulationsverfahren[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(Kalkulationsverfahren));
		}
		public static Kalkulationsverfahren GetByID(int val)
		{
			return (Kalkulationsverfahren)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(Kalkulationsverfahren), val);
		}
		/// <summary>
		/// The four methods are numbered 0 to 3 in declaration order. Only the label text is
		/// translated; the field names and IDs are fixed.
		/// </summary>
		public static readonly Kalkulationsverfahren Einstufig = new Kalkulationsverfahren(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("einstufige Zuschlagskalkulation"));
		public static readonly Kalkulationsverfahren Mehrstufig = new Kalkulationsverfahren(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("mehrstufige Zuschlagskalkulation"));
		public static readonly Kalkulationsverfahren Differenziert = new Kalkulationsverfahren(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("differenzierte Zuschlagskalkulation"));
		public static readonly Kalkulationsverfahren Maschine = new Kalkulationsverfahren(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Maschinenstundensatzrechnung"));
	}

	/// <summary>
	/// Marked Serializable, unlike the other classes in this file. The private constructor means
	/// only code inside the class can create instances.
	/// </summary>
	[System.Serializable()]
	public class MatBgBezug : WindowsControlLibrary.Base.EnumWrapper
	{
		private MatBgBezug(int val, string bez)
			: base(val, bez)
		{
		}
		
		public static MatBgBezug[] GetValues()
		{
			return (MatBgBezug[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(MatBgBezug));
		}
	
		public static MatBgBezug GetByID(int val)
		{
			return (MatBgBezug)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(MatBgBezug), val);
		}

		/// <summary>
		/// Declaration order and ID order differ. BezugAufLosgröße is declared last but carries ID
		/// 0, so a lookup by 0 yields it. These labels are plain strings and do not pass through
		/// Sprachtools.Translate.
		/// </summary>
		public static MatBgBezug BezugAufAusbringgröße = new MatBgBezug(1, "Bezug auf die Ausbringgröße dieses Arbeitsganges");
		public static MatBgBezug BezugAufDurchführungen = new MatBgBezug(2, "Bezug auf die Anzahl der Durchführungen des Arbeitsganges");
		public static MatBgBezug BezugAufLosgröße = new MatBgBezug(0, "Bezug auf die Losgröße einer Technologie");

	}




	public class MengenAuswertArt : WindowsControlLibrary.Base.EnumWrapper
	{
		public MengenAuswertArt(int val, string bez) : base(val, bez)
		{
		}
		public static MengenAuswertArt[] GetValues()
		{
			return (MengenAuswertArt[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(MengenAuswertArt));
		}
		public static MengenAuswertArt GetByID(int val)
		{
			return (MengenAuswertArt)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(MengenAuswertArt), val);
		}
		/// <summary>
		/// The label "Strukturstückliste" is also used by StücklistenTyp.Strukturliste, with ID 19
		/// instead of 0, so matching values across these classes by label text does not identify
		/// one ID.
		/// </summary>
		public static MengenAuswertArt StrukturStückliste = new MengenAuswertArt(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Strukturstückliste"));
		public static MengenAuswertArt MengenStückliste = new MengenAuswertArt(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mengenstückliste"));
		public static MengenAuswertArt LagerÜbersicht = new MengenAuswertArt(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Lagerübersicht"));
		public static MengenAuswertArt LagerStrukturÜbersicht = new MengenAuswertArt(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Lagerstrukturübersicht"));
	}

	/// <summary>
	/// This class offers only GetByID and has no GetValues wrapper, so its four statuses cannot be
	/// listed through this class.
	/// </summary>
	public class RessourcenStatus : WindowsControlLibrary.Base.EnumWrapper
	{
		private RessourcenStatus(int val, String bez)
			: base(val, bez)
		{
		}
		public static RessourcenStatus GetByID(int val)
		{
			return (RessourcenStatus)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(RessourcenStatus), val);
		}
		public static RessourcenStatus Frei = new RessourcenStatus(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Frei"));
		public static RessourcenStatus InProduktion = new RessourcenStatus(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("In Produktion"));
		public static RessourcenStatus Gesperrt = new RessourcenStatus(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Gesperrt"));
		public static RessourcenStatus Inaktiv = new RessourcenStatus(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Inaktiv"));
	}


	public class StücklistenTyp : WindowsControlLibrary.Base.EnumWrapper
	{
		private StücklistenTyp(int val, string bez)
			: base(val, bez)
		{
		}
		public static StücklistenTyp[] GetValues()
		{
			return (StücklistenTyp[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(StücklistenTyp));
		}
		public static StücklistenTyp GetByID(int val)
		{
			return (StücklistenTyp)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(StücklistenTyp), val);
		}


		/// <summary>
		/// The IDs here are 18 to 20 rather than starting at 0, and Strukturliste (19) is declared
		/// before Mengenliste (18). GetByID must be given these exact values; for example, 0
		/// matches none of them.
		/// </summary>
		public static readonly StücklistenTyp Strukturliste = new StücklistenTyp(19, WindowsControlLibrary.Globalization.Sprachtools.Translate("Strukturstückliste"));
		public static readonly StücklistenTyp Mengenliste = new StücklistenTyp(18, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mengenübersichtsliste"));
		public static readonly StücklistenTyp Baukasten = new StücklistenTyp(20, WindowsControlLibrary.Globalization.Sprachtools.Translate("Baukastenliste"));
	}

	public class TechnologieStatus : WindowsControlLibrary.Base.EnumWrapper
	{
		private TechnologieStatus(int val, String bez)
			: base(val, bez)
		{
		}
		public static TechnologieStatus[] GetValues()
		{
			return (TechnologieStatus[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(TechnologieStatus));
		}
		public static TechnologieStatus GetByID(int val)
		{
			return (TechnologieStatus)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(TechnologieStatus), val);
		}
		/// <summary>
		/// Five statuses with IDs 0 to 4. Gesperrt here (ID 4) is a different object with a
		/// different ID from RessourcenStatus.Gesperrt (ID 2), although both share the label
		/// "Gesperrt".
		/// </summary>
		public static TechnologieStatus Neu = new TechnologieStatus(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Neu"));
		public static TechnologieStatus Zertifiziert = new TechnologieStatus(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zertifiziert"));
		public static TechnologieStatus InEntwicklung = new TechnologieStatus(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("In Entwicklung"));
		public static TechnologieStatus Abgelaufen = new TechnologieStatus(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Abgelaufen"));
		public static TechnologieStatus Gesperrt = new TechnologieStatus(4, WindowsControlLibrary.Globalization.Sprachtools.Translate("Gesperrt"));
	}


}
