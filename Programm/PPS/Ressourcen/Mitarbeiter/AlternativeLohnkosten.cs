using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Konstanten;
using PPS.Enumerations;

using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Mitarbeiter
{
	/// <summary>
	/// Dieses Objekt dient dazu 3 verschiedene Lohnkosten an einer Arbeitskraft zu pflegen
	/// Normalfall = keine Einstellung am Pool vorhanden
	/// PoolKuerzer = wird angewendet wenn der Arbeitsschritt im Pool in dem die Arbeitskraft liegt kürzer als der Normalfall ist
	/// PoolLaenger = wird angewendet wenn der Arbeitsschritt im Pool in dem die Arbeitskraft liegt länger als der Normalfall ist
	/// Zusätzlich wird noch der VORAUSSETZUNG (immer, wochentag, tag, monat) angegeben die vorhanden sein muss um dann mit den speziellen Kostenwert zu rechnen
	/// </summary>
	public class AlternativeLohnkosten
	{
		private readonly User user;
		private readonly DbConnection dbConn;

		/// <summary>
		/// Without a table, LohnkostenTabelle stays null, since the property has no setter and only
		/// the other constructor assigns it.
		/// </summary>
		public AlternativeLohnkosten ()
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;
		}
		public AlternativeLohnkosten (ZephirDataTable lohnkostenTabelle)
		{
			LohnkostenTabelle = lohnkostenTabelle;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
		}
		#region Methoden
		/// <summary>
		/// Writes nothing; the table passed in is not saved by this call.
		/// </summary>
		public void Save ()
		{

		}
		#endregion
		#region Properties

		public ZephirDataTable LohnkostenTabelle { get; }
		#endregion
		#region static Methoden

		/// <summary>
		/// Always returns null, so callers must handle a missing table.
		/// </summary>
		public static ZephirDataTable GetAlternativeLohnkosten (Arbeitskraft arbeitskraft)
		{
			return null;
		}
		#endregion
	}
}
