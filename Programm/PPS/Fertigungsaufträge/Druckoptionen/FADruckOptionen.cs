/*
 * Defines a fixed set of print options for production orders as enum-like EnumWrapper instances,
 * each pairing a distinct power-of-two ID (1, 2, 4 … 524288) with a translated label. Because each
 * ID is a single bit, options combine as integers with bitwise OR and are tested with AND. For
 * example, FALangtext | Bemerkungen gives 1 | 2 = 3, and 3 & TechKurztext is 3 & 4 = 0, so that
 * option is not set. The two implicit operators turn instances into ints for this arithmetic and
 * wrap a resulting int back into an instance. The two-argument constructor passes autoAdd true to
 * the base, while the int conversion passes false.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Fertigungsaufträge.Druckoptionen
{
	/// <summary>
	/// 
	/// </summary>
	[CLSCompliant(false)]
	public class FADruckOptionen : EnumWrapper
	{
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen FALangtext = new FADruckOptionen(1, Sprachtools.Translate("FA-Langtext"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen Bemerkungen = new FADruckOptionen(2, Sprachtools.Translate("Bemerkungen"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen TechKurztext = new FADruckOptionen(4, Sprachtools.Translate("Tech-Kurztext"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen Eingelagert = new FADruckOptionen(8, Sprachtools.Translate("Eingelagert"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen Arbeitsgang = new FADruckOptionen(16, Sprachtools.Translate("Arbeitsgang"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen AGLangtext = new FADruckOptionen(32, Sprachtools.Translate("AG-Langtext"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen AGKurztext = new FADruckOptionen(64, Sprachtools.Translate("AG-Kurztext"));

		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen AGTA = new FADruckOptionen(128, Sprachtools.Translate("AG-TS"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen AGTS = new FADruckOptionen(256, Sprachtools.Translate("AG-TP"));

		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDEHistorie = new FADruckOptionen(512, Sprachtools.Translate("BDE-Historie"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDESoll = new FADruckOptionen(1024, Sprachtools.Translate("BDE-Sollmenge"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDEIst = new FADruckOptionen(2048, Sprachtools.Translate("BDE-Istmenge"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDEDiff = new FADruckOptionen(4096, Sprachtools.Translate("BDE-Differenz"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDEAuss = new FADruckOptionen(8192, Sprachtools.Translate("BDE-Ausschuss"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDEMehr = new FADruckOptionen(16384, Sprachtools.Translate("BDE-Mehrarbeit"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen BDENach = new FADruckOptionen(32768, Sprachtools.Translate("BDE-Nacharbeit"));
		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen AGgelöscht = new FADruckOptionen(65536, Sprachtools.Translate("gelöschter AG"));

		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen FLLohnschein = new FADruckOptionen(131072, Sprachtools.Translate("FL in Lohnschein"));

		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen FLPDLSnachWB = new FADruckOptionen(262144, Sprachtools.Translate("FL in PDLS nach WB"));

		/// <summary>
		/// 
		/// </summary>
		public static readonly FADruckOptionen KundenLieferAdresse = new FADruckOptionen(524288, Sprachtools.Translate("Lieferadresse"));

		/// <summary>
		/// 
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="bezeichnung"></param>
		public FADruckOptionen(int ID, string bezeichnung) : base(ID, bezeichnung, true, null, null)
		{

		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="bezeichnung"></param>
		/// <param name="autoAdd"></param>
		public FADruckOptionen(int ID, string bezeichnung, bool autoAdd) : base(ID, bezeichnung, autoAdd, null, null)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static FADruckOptionen GetByID(int val)
		{
			// Delegates the lookup by type and ID to the EnumWrapper base and casts the result
			// back to FADruckOptionen.
			return (FADruckOptionen)(EnumWrapper.GetByID(typeof(FADruckOptionen), val));
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public static FADruckOptionen[] GetValues()
		{
			// The array cast succeeds only if the base returns an array whose runtime element type
			// is FADruckOptionen; an object[] holding these instances would throw
			// InvalidCastException.
			return (FADruckOptionen[])(EnumWrapper.GetValues(typeof(FADruckOptionen)));
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="tpo"></param>
		/// <returns></returns>
		public static implicit operator int(FADruckOptionen tpo)
		{
			// A null option converts to 0, so it adds no bit when ORed into a combination. For
			// example, FALangtext | null yields 1 | 0 = 1.
			return tpo is object ? tpo.ID : 0;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public static implicit operator FADruckOptionen(int ID)
		{
			// Any int becomes a new instance labelled "combined", including a single bit or a sum
			// such as 3. It is built with autoAdd false, unlike the named options, which use the
			// two-argument constructor with autoAdd true.
			return new FADruckOptionen(ID, "combined", false);
		}
	}
}
