using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Pool
{
	/// <summary>
	/// Legt fest, welche Berechnungsmethode für einen Pool benutzt wird
	/// </summary>
	internal class PoolKostenBerechnung : EnumWrapper
	{
		/// <summary>
		/// Benutzt immer die Ressource des Pools, die die niedrigsten Kosten pro Ausführung hat.
		/// </summary>
		public static PoolKostenBerechnung Niedrigster = new PoolKostenBerechnung (0, Sprachtools.Translate ("Berechnung auf Basis kostengünstigster Ressource"));

		/// <summary>
		/// Benutzt immer die Ressource des Pools, die die höchsten Kosten pro Ausführung hat.
		/// </summary>
		public static PoolKostenBerechnung Höchste = new PoolKostenBerechnung (1, Sprachtools.Translate ("Berechnung auf Basis kostenintensivster Ressource"));

		/// <summary>
		/// Benutzt immer den Durchschnitt der Stundensätze aller Ressourcen des Pools.
		/// </summary>
		public static PoolKostenBerechnung Durchschnitt = new PoolKostenBerechnung (2, Sprachtools.Translate ("Berechnung auf Basis Durchschnitt aller Kostensätze"));

		/// <summary>
		/// Private so the three static instances are the only values; their numbers match
		/// eBerechnung in PoolRessourcen.
		/// </summary>
		private PoolKostenBerechnung (int val, string bez) : base (val, bez)
		{ }

		/// <summary>
		/// Hides the base method to return the typed array.
		/// </summary>
		public static new PoolKostenBerechnung[] GetValues ()
		{
			return (PoolKostenBerechnung[])EnumWrapper.GetValues (typeof (PoolKostenBerechnung));
		}

		/// <summary>
		/// Used by Load to map the stored eBerechnung number to one of the static instances.
		/// </summary>
		public static new PoolKostenBerechnung GetByID (int val)
		{
			return (PoolKostenBerechnung)EnumWrapper.GetByID (typeof (PoolKostenBerechnung), val);
		}
	}
}
