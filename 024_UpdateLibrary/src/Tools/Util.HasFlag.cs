namespace Tools
{
	public static partial class Util
	{
		/// <summary>
		/// Wahr, wenn alle Bits von Flag in Wert gesetzt sind (Optionsfelder wie eOptionen).
		/// </summary>
		public static bool HasFlag(int Wert, int Flag)
			=> (Wert & Flag) == Flag;
	}
}
