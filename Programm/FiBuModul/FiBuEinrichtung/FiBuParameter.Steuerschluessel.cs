using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Dal.Schema;
using Fenvito.Dal.Schema;

namespace FiBuModul.FiBuEinrichtung
{
	public partial class FiBuParameter
	{
		/// <summary>Spalten der Steuerschlüssel, die auf ein Sachkonto des Kontenrahmens zeigen.</summary>
		private static readonly string[] steuerschlüsselKontoSpalten =
			{ "ErloesKonto", "KostenKonto", "MwStKonto", "VstKonto", "MwStNFKonto", "SkontoKonto", "SteuerVerkaufskonto", "SteuerEinkaufskonto", "Befreiungskonto" };

		/// <summary>
		/// Legt die Steuerschlüssel (Nummer &lt;&gt; 0) des bisherigen Kontenrahmens im Kontenrahmen
		/// <paramref name="SKR"/> an. Die Konten werden über die Kontonummer auf die gleichnamigen Sachkonten
		/// des neuen Kontenrahmens umgesetzt; fehlt dort ein Konto, bleibt die Spalte leer.
		/// </summary>
		private void Clone_Steuerschlüssel(SachKontoRahmen SKR)
		{
			if (this.SKR == null || this.SKR.ID == SKR.ID)
				return;

			string idFeldName = new SteuerschluesselTable("s").SteuerschluesselID.ColumnName;
			List<string> feldnamen = Support.GetFieldNames(typeof(SteuerschluesselTable))
				.Where(f => f != idFeldName && f != "VersionHash").ToList();

			var auswahl = feldnamen.Select(f =>
				f == "SKRNummer" ? "?" :
				steuerschlüsselKontoSpalten.Contains(f)
					? "(SELECT n.SachkontoID FROM sachkonto a JOIN sachkonto n ON n.Nummer=a.Nummer AND n.SKRNummer=? WHERE a.SachkontoID=s." + f + " LIMIT 1)"
					: "s." + f);

			var parameter = new List<Parameter>();
			foreach (string f in feldnamen)
				if (f == "SKRNummer" || steuerschlüsselKontoSpalten.Contains(f))
					parameter.Add(new Parameter("SKRNummer", SKR.ID));
			parameter.Add(new Parameter("AltSKRNummer", this.SKR.ID));

			dbConn.nonquery("INSERT INTO steuerschluessel(" + string.Join(",", feldnamen) + ")\nSELECT " + string.Join(",", auswahl)
				+ "\nFROM steuerschluessel s WHERE s.Nummer<>0 AND s.SKRNummer=?", parameter.ToArray());
		}
	}
}
