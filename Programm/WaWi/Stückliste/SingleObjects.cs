using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Stückliste
{
	/// <summary>
	/// Die Einzelobjekte (Serien-, Chargen-, Zeichnungsnummern) einer Stücklistenposition (Tabelle stklst_posobj),
	/// zusammen mit der Menge der Position, die sie nicht überschreiten dürfen.
	/// </summary>
	public class SingleObjects : IEnumerable<SingleObject>
	{
		private readonly List<SingleObject> objekte = new List<SingleObject>();

		/// <summary>
		/// Leere Objekte einer Position.
		/// </summary>
		/// <param name="StücklistenID">Stückliste; 0, solange sie nicht gespeichert ist.</param>
		/// <param name="PosID">Stücklistenposition; 0, solange sie nicht gespeichert ist.</param>
		/// <param name="Artikel">Artikel der Position.</param>
		/// <param name="Menge">Menge der Position.</param>
		public SingleObjects(int StücklistenID, int PosID, Variante Artikel, decimal Menge)
		{
			this.StücklistenID = StücklistenID;
			this.PosID = PosID;
			this.Artikel = Artikel;
			this.Menge = Menge;
		}

		/// <summary>
		/// Objekte einer geladenen Position, beginnend mit ihrer ersten Zeile aus stklst_posobj; die weiteren Zeilen der
		/// Position kommen mit <see cref="Add"/> dazu.
		/// </summary>
		public SingleObjects(int StücklistenID, int PosID, ZephirDataRow Row, ZephirDataTable Tabelle, decimal Menge)
			: this(StücklistenID, PosID, null, Menge)
		{
			Add(Row);
		}

		public int StücklistenID { get; set; }

		public int PosID { get; set; }

		/// <summary>
		/// Artikel der Position; null, wenn die Objekte aus der Datenbank geladen wurden.
		/// </summary>
		public Variante Artikel { get; set; }

		/// <summary>
		/// Menge der Position.
		/// </summary>
		public decimal Menge { get; set; }

		public int Count => objekte.Count;

		/// <summary>
		/// Summe der Mengen aller Objekte.
		/// </summary>
		public decimal GesamtMenge => objekte.Sum(o => o.Menge);

		/// <summary>
		/// Übernimmt das Objekt aus einer Zeile von stklst_posobj.
		/// </summary>
		public void Add(ZephirDataRow Row)
		{
			objekte.Add(new SingleObject(this, Row));
		}

		/// <summary>
		/// Legt ein neues Objekt auf dem Lagerplatz an.
		/// </summary>
		public SingleObject New(int LagerplatzID)
		{
			return New(LagerplatzID, this);
		}

		/// <summary>
		/// Legt ein neues Objekt auf dem Lagerplatz in den angegebenen Objekten an.
		/// </summary>
		public SingleObject New(int LagerplatzID, SingleObjects Objekte)
		{
			SingleObject neu = new SingleObject(Objekte) { LagerplatzID = LagerplatzID };
			Objekte.objekte.Add(neu);
			return neu;
		}

		/// <summary>
		/// Das zuletzt hinzugekommene Objekt; null, wenn es keins gibt.
		/// </summary>
		public SingleObject LastObject()
		{
			return objekte.Count == 0 ? null : objekte[objekte.Count - 1];
		}

		/// <summary>
		/// Gültig, wenn jedes Objekt eine Seriennummer hat und keine doppelt vorkommt.
		/// </summary>
		public bool Teste_SNr_Gültigkeit()
		{
			if (objekte.Any(o => string.IsNullOrEmpty(o.Serial)))
				return false;
			return objekte.Select(o => o.Serial).Distinct().Count() == objekte.Count;
		}

		/// <summary>
		/// Speichert alle Objekte unter StücklistenID und PosID.
		/// </summary>
		public void Save()
		{
			foreach (SingleObject objekt in objekte)
				objekt.Save();
		}

		public IEnumerator<SingleObject> GetEnumerator() => objekte.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
