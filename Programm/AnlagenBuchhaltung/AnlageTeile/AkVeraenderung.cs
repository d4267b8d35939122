/*
 * Defines a fixed set of acquisition-cost change kinds as static EnumWrapper instances, each with
 * an integer ID and a label translated once when the type is first used. Callers look a kind up by
 * its stored ID, or get the list EnumWrapper reports for this type, either complete or without the
 * ID-0 entry.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace AnlagenBuchhaltung.AnlageTeile
{
	public class AkVeränderung : EnumWrapper
	{
		public static readonly AkVeränderung Bestandteil = new AkVeränderung(0, Sprachtools.Translate("Bestandteil"));

		public static readonly AkVeränderung NachträglicheAk = new AkVeränderung(1, Sprachtools.Translate("Nachträgliche Anschaffungskosten"));

		public static readonly AkVeränderung Zugang = new AkVeränderung(2, Sprachtools.Translate("Zugang / Teilzugang"));

		public static readonly AkVeränderung Zuschuss = new AkVeränderung(3, Sprachtools.Translate("Zuschuss"));

		public static readonly AkVeränderung AkMinderung = new AkVeränderung(4, Sprachtools.Translate("Minderung der Anschaffungskosten"));

		public static readonly AkVeränderung Teilabgang = new AkVeränderung(5, Sprachtools.Translate("Teilabgang"));

		public AkVeränderung(int val, string bez)
			: base(val, bez, null)
		{
		}

		/// <summary>
		/// Builds the list without ID 0, which is Bestandteil here, so the list starts with
		/// NachträglicheAk.
		/// </summary>
		public static AkVeränderung[] GetValuesNew()
		{
			EnumWrapper[] values = EnumWrapper.GetValues(typeof(AkVeränderung));
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			foreach (EnumWrapper enumWrapper in values)
			{
				if (enumWrapper.ID != 0)
				{
					arrayList.Add(enumWrapper);
				}
			}
			// Passing the element type makes ToArray create a typed AkVeränderung array, so the
			// cast succeeds.
			return (AkVeränderung[])arrayList.ToArray(typeof(AkVeränderung));
		}

		public static AkVeränderung[] GetValues()
		{
			return (AkVeränderung[])EnumWrapper.GetValues(typeof(AkVeränderung));
		}

		public static AkVeränderung GetByID(int val)
		{
			return (AkVeränderung)EnumWrapper.GetByID(typeof(AkVeränderung), val);
		}
	}
}
