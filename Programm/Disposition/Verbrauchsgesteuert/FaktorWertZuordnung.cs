/*
 * Pairs a weight for the weighted moving average with a period number. Berechnung_Formel reads the
 * weights by their position in the array, not by Periode.
 */
using System.Windows.Forms;

using WindowsControlLibrary.Globalization;

namespace Disposition.Verbrauchsgesteuert
{
	/// <summary>
	///  Klasse für die Faktoren-/Periodenkopplung
	/// </summary>
	public class FaktorWertZuordnung
	{
		#region Felder

		decimal faktorGewog;
		int periode;

		#endregion

		public FaktorWertZuordnung()
		{

		}

		#region Properties

		public decimal FaktorGewog
		{
			get
			{
				return faktorGewog;
			}
			set
			{
				// A value outside 0 to 100 only brings up a warning dialog; it is stored either
				// way.
				if (value < 0.0M || value > 100.00M)
				{
					Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der eingegebene Faktor darf nicht unter 0 und nicht über 100 Prozent liegen!"), Sprachtools.Translate("Achtung!"),
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				faktorGewog = value;
			}
		}

		public int Periode
		{
			get
			{
				return periode;
			}
			set
			{
				periode = value;
			}
		}

		#endregion
	}
}
