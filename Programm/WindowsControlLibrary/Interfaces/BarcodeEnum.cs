using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Barcode kinds. The display name is the two-digit code, matching the ID.
	/// </summary>
	public class BarcodeEnum : EnumWrapper
	{
		private BarcodeEnum( int val, string bez ) : base( val, bez, null ) { }

		public static BarcodeEnum[] GetValues()
		{
			return ( BarcodeEnum[] )GetValues( typeof( BarcodeEnum ) );
		}
		public static BarcodeEnum GetByID( int val )
		{
			return ( BarcodeEnum )GetByID( typeof( BarcodeEnum ), val );
		}

		/// <summary>
		/// Standard-Arbeitsgang; wird im Terminal zum schnellem Buchen genutzt (FAXX-fußg-codeXX):
		/// FA - AG - FußNr - TN - Code
		/// 20-2-15-30-1
		/// Regeln
		/// ~ Wenn FAAG erkannt Unterschritte bis letzter und dann vom FA beim 1. begonnen
		/// ~ Wenn FAAGFu erkannt Unterschritt genau Buchen, kein autom. Fortsetzen
		/// ~ Wenn FAAGFuTN erkannt Teilbuchung am Unterschritt (Entnahme) (TN sind auch fortlaufend)
		/// ~ Wenn FAAGFuMS erkannt Teilbuchung am Unterschritt (Maschinenleistung)
		/// </summary>
		public static BarcodeEnum PPS_ArbeitsgangStandard = new BarcodeEnum( 1, "01" );
		/// <summary>
		/// Identifiziert Arbeitsgänge:
		/// AG - Code
		/// 2-1
		/// </summary>
		public static BarcodeEnum PPS_Arbeitsgang = new BarcodeEnum( 2, "02" );
		/// <summary>
		/// Identifiziert Technologien:
		/// TN - Code
		/// 3-1
		/// </summary>
		public static BarcodeEnum PPS_Technologie = new BarcodeEnum( 3, "03" );
		/// <summary>
		/// Identifiziert Fertigungsaufträge:
		/// FA - Code
		/// 20-1
		/// </summary>
		public static BarcodeEnum PPS_FEAuftrag = new BarcodeEnum( 4, "04" );
		/// <summary>
		/// Identifiziert Fertigungsaufträge mit Unterschrittposition:
		/// FA - Fußnr - Code
		/// 20-10-1
		/// </summary>
		public static BarcodeEnum PPS_FEAuftragPos = new BarcodeEnum( 5, "05" );
		/// <summary>
		/// Identifiziert Material:
		/// MA - Code
		/// 4-1
		/// </summary>
		public static BarcodeEnum PPS_Material = new BarcodeEnum( 6, "06" );
		/// <summary>
		/// Identifiziert Arbeitskräfte:
		/// AK - Code
		/// 15-1
		/// </summary>
		public static BarcodeEnum PPS_Arbeitskraft = new BarcodeEnum( 7, "07" );
		/// <summary>
		/// Identifiziert Fremdleistungsposition:
		/// FA - FAPID - FLID - LOCode - 5
		/// 20-10-15-1-5
		/// </summary>
		public static BarcodeEnum PPS_FEAuftragLohn = new BarcodeEnum( 8, "08" );
		/// <summary>
		/// Identifiziert Fremdleistungsposition:
		/// FA - FAPID - FLID - LOCode - 3
		/// 20-10-15-1-3
		/// </summary>
		public static BarcodeEnum PPS_FEAuftragMat = new BarcodeEnum( 9, "09" );
		/// <summary>
		/// Identifiziert Maschinen:
		/// MS - Code:
		/// 10-1
		/// </summary>
		public static BarcodeEnum PPS_Maschine = new BarcodeEnum( 10, "10" );
	}
}
