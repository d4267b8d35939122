namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Summary description for WartungTyp.
	/// </summary>
	public enum WartungTyp
	{
		/// <summary>
		/// Done is 2 and Job is 4, so values are not consecutive; stored values must not be
		/// renumbered.
		/// </summary>
		Installation		= 0,
		DbUpdate			= 1,
		Done				= 2,
		/// <summary>
		/// Lagerbereinigung (Teilung der LEOs mit S/N); die Inventur-Rücksetzungen (FIXIt.LogUser) schreiben diesen Wert als 3.
		/// </summary>
		Initialisierung		= 3,
		Job					= 4,
		/// <summary>
		/// 99 stays apart from the regular steps.
		/// </summary>
		Pending				= 99
	}
}
