using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Schnelle Liste, deren Zeilen aus einer SQL-Abfrage kommen: jede Spalte liest ihren Wert über den
	/// SqlSelector ihres Spaltentyps aus einer Spalte der Abfrage, jede Zeile trägt die ID, die der
	/// ID-Selektor aus ihr liest. Neuladen wiederholt die letzte Abfrage, mit einer Bedingung nur für die
	/// Zeilen, die ihr genügen (die übrigen Zeilen bleiben).
	/// </summary>
	[ToolboxItem(true)]
	public class ZephirSqlListView : ZephirFastListView
	{
		private string sql;
		private Func<DataReaderEx, int> idSelektor;
		private Action<int> anzahlAktion;
		private int ergebnismenge;
		private Parameter[] parameter;

		/// <summary>Zeile der Abfrage: die gelesenen Werte je Spaltenkopf-Index.</summary>
		private class SqlZeile<TKey> : VirtualItem<TKey>
		{
			public readonly Dictionary<int, object> Werte = new Dictionary<int, object>();

			public SqlZeile(ZephirFastListView Elter, TKey Datensatz, int ID) : base(Elter, Datensatz, ID) { }
		}

		/// <summary>Nach dem nächsten Laden wird die Zeile mit dieser ID selektiert; gesetzt sofort, wenn sie schon da ist.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int? SelektionsID
		{
			get => selektionsID;
			set
			{
				selektionsID = value;
				if (value != null && FindByTag(value.Value, true) != null)
					SelektionDurchID(value.Value);
			}
		}
		private int? selektionsID;

		/// <summary>Spalte, deren Wert aus der Spalte SqlIndex der Abfrage gelesen wird.</summary>
		public void InitSpalte<TKey, TValue>(ColumnHeader Spaltenkopf, ColumnType<TValue> SpaltenTyp, int SqlIndex)
		{
			int spalte = Spaltenkopf.Index;
			spaltenLeser[spalte] = dr => SpaltenTyp.SqlSelector != null ? SpaltenTyp.SqlSelector(dr, SqlIndex) : dr[SqlIndex];
			InitSpalte(new ColumnDescriptor<TKey, TValue>(Spaltenkopf, SpaltenTyp,
				item => ((SqlZeile<TKey>)item).Werte.TryGetValue(spalte, out object w) && w is TValue t ? t : default,
				null, SqlIndex));
		}
		private readonly Dictionary<int, Func<DataReaderEx, object>> spaltenLeser = new Dictionary<int, Func<DataReaderEx, object>>();

		/// <summary>
		/// Lädt die Zeilen der Abfrage. IdSelektor liest die ID einer Zeile, Anzahl erfährt die Zahl der
		/// Zeilen, set ist die Ergebnismenge der Abfrage, die gelesen wird; Parameter sind die Werte der
		/// Abfrage (auch für jedes Neuladen).
		/// </summary>
		public void InitDatensätze(string Sql, Func<DataReaderEx, int> IdSelektor, Action<int> Anzahl = null, int set = 0, params Parameter[] Parameter)
		{
			parameter = Parameter ?? new Parameter[0];
			sql = Sql;
			idSelektor = IdSelektor;
			anzahlAktion = Anzahl;
			ergebnismenge = set;
			Neuladen<int>(false, null);
		}

		/// <summary>
		/// Wiederholt die letzte Abfrage. Ohne Bedingung werden alle Zeilen neu geladen; mit Bedingung
		/// (SQL, an die WHERE-Klausel angehängt) nur die Zeilen, die ihr genügen: sie ersetzen die Zeilen
		/// gleicher ID oder kommen hinzu. SelektionBehalten selektiert danach wieder die vorher gewählten IDs.
		/// </summary>
		public void Neuladen<TKey>(bool SelektionBehalten, string Bedingung)
		{
			if (sql == null)
				return;
			List<int> selektiert = SelektionBehalten
				? SelectedIndices.Cast<int>().Select(LadeVirtuellItem).Where(i => i?.DatensatzID != null).Select(i => i.DatensatzID.Value).ToList()
				: new List<int>();
			bool teil = !string.IsNullOrEmpty(Bedingung);
			string abfrage = !teil ? sql
				: sql + (sql.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase) >= 0 ? " AND (" : " WHERE (") + Bedingung + ")";

			var neu = new List<IVirtualItem>();
			DbConnection db = dbConn ?? DbConnection.Current;
			using (DataReaderEx dr = db.getResultReaderEx(abfrage, parameter))
			{
				for (int i = 0; i < ergebnismenge; i++)
					dr.NextResult();
				while (dr.Read())
				{
					int id = idSelektor(dr);
					var zeile = new SqlZeile<int>(this, id, id);
					foreach (var l in spaltenLeser)
						zeile.Werte[l.Key] = l.Value(dr);
					neu.Add(zeile);
				}
			}

			BeginUpdate();
			try
			{
				if (teil)
				{
					var ids = new HashSet<int?>(neu.Select(n => n.DatensatzID));
					var alle = VirtuelleItems.Where(v => !ids.Contains(v.DatensatzID)).ToList();
					alle.AddRange(neu);
					neu = alle;
				}
				UnselectAll();
				VirtuelleItems = neu;
				version++;
				SynchronisiereZustand(true);
				InitialisiereNeuItem();
			}
			finally
			{
				EndUpdate();
			}
			anzahlAktion?.Invoke(VirtuelleItems.Count);
			AuslösenAnzahlVerändert(VirtuelleItems.Count);

			foreach (int id in selektiert)
				SelektionDurchID(id, false);
			if (selektionsID != null)
				SelektionDurchID(selektionsID.Value);
		}

		/// <summary>Die (geladene) Zeile mit dieser ID, null ohne sie.</summary>
		public new ListViewItem FindByTag(object Tag) => FindByTag(Tag, true)?.LadeLvi();

		/// <summary>Selektiert die Zeile mit dieser ID (exklusiv) und bringt sie in Sicht.</summary>
		public void SelektionDurchID(int ID, bool Exklusiv = true)
		{
			IVirtualItem item = FindByTag(ID, true);
			if (item == null)
				return;
			int index = VirtuelleItems.IndexOf(item) + (HatNeuItem ? 1 : 0);
			SelektionItem(index, Exklusiv);
			EnsureVisible(index);
		}
	}
}
