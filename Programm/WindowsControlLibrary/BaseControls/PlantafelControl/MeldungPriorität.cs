/*
 * Defines three message priority values, 0 for information, 1 for warning and 2 for a critical
 * problem, each with a translated label; the private constructor keeps other code from adding
 * values.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
	public class MeldungPriorität : EnumWrapper
	{
		private MeldungPriorität(int val, string bez) : base(val, bez)
		{
		}

		public static readonly MeldungPriorität Info = new MeldungPriorität(0, Sprachtools.Translate("Information"));
		public static readonly MeldungPriorität Warnung = new MeldungPriorität(1, Sprachtools.Translate("Warnung"));
		public static readonly MeldungPriorität Kritisch = new MeldungPriorität(2, Sprachtools.Translate("Kritisches Problem"));
	}
}
