/*
 * Loads the per-object rows of one position into a ZephirDataTable and exposes them read-only by
 * index and by enumeration. The table is bestellunggebindeobjekt when the position's PositionsTyp
 * is Gebindeträger, and bestellungartikelobjekt otherwise. A PositionsEinzelObjekt is built for
 * each loaded row at construction, and the indexer and both enumerators read the objects back from
 * the row's Objekt column. GesamtMenge sums their quantities. Save checks the quantity signs
 * unless Validierung is off, then writes the table back.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Serials
{
	public class BasisPositionsObjektCollection : DatabaseLibrary.ZephirReadOnlyCollection, IEnumerable, IPositionsObjektCollection
	{
		private Interfaces.IArtikelPosition pos;
		private ZephirDataTable zdt;
		public IPositionsEinzelObjekt this[int Index]
		{
			get
			{
				// MoveTo also moves the table's current row, and CurrentDataRow is read right
				// after it, so the two steps must stay in this order.
				if (!zdt.MoveTo(Index))
				{
					throw new ArgumentOutOfRangeException(WindowsControlLibrary.Globalization.Sprachtools.Translate("index"), WindowsControlLibrary.Globalization.Sprachtools.Translate("diese serial existiert nicht in der collection"));
				}
				return (IPositionsEinzelObjekt)zdt.CurrentDataRow[zdt.CurrentDataRow.ObjektIndex];
			}
		}
		public ZephirDataTable SerialsTable => zdt;
		public decimal GesamtMenge
		{
			get
			{
				// An empty collection yields 0; items of 2, 3 and -1 yield 4.
				decimal summe = 0m;
				foreach (IPositionsEinzelObjekt item in this)
				{
					summe += item.Menge;
				}
				return summe;
			}
		}

		public int Count => zdt.RowCount;
		/// <summary>
		/// When false, the parameterless Save skips Validate and only writes the table.
		/// </summary>
		public bool Validierung = true;

		internal BasisPositionsObjektCollection(Interfaces.IArtikelPosition Pos)
		{
			pos = Pos;
			// A single extra int column named Objekt is declared for every row.
			ColumnDescriptor[] columns = new ColumnDescriptor[1]
			{
				new ColumnDescriptor("Objekt", "int")
			};
			if (pos.PositionsTyp == PositionsTyp.Gebindeträger)
			{
				zdt = new ZephirDataTable(DbConnection.Current, "bestellunggebindeobjekt", "SELECT * FROM bestellunggebindeobjekt WHERE BestellungGebindePositionenID=" + pos.ID.ToString(), columns, new string[1]
				{
					"BestellungGebindeObjektID"
				});
			}
			else
			{
				zdt = new ZephirDataTable(DbConnection.Current, "bestellungartikelobjekt", "SELECT * FROM bestellungartikelobjekt WHERE BestellungArtikelPositionenID=" + pos.ID.ToString(), columns, new string[1]
				{
					"BestellungArtikelObjektID"
				});
			}
			// The new object is not kept here; the indexer reads each object from its row instead.
			foreach (ZephirDataRow item in zdt)
			{
				new PositionsEinzelObjekt(pos, item);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new ZephirEnumerator(zdt);
		}

		System.Collections.Generic.IEnumerator<IPositionsEinzelObjekt> System.Collections.Generic.IEnumerable<IPositionsEinzelObjekt>.GetEnumerator()
		{
			foreach (IPositionsEinzelObjekt Objekt in this)
				yield return Objekt;
		}

		public void Save()
		{
			if (Validierung)
			{
				Validate();
			}
			Save(Verify: true);
		}

		public void Save(bool Verify)
		{
			SerialsTable.Update();
		}

		public void Validate()
		{
			foreach (IPositionsEinzelObjekt item in this)
			{
				// Zero quantities are exempt. With pos.Menge 5, an item of -2 gives signs -1 and 1
				// and throws, and with pos.Menge 0 any nonzero item throws.
				if (item.Menge != decimal.Zero && Math.Sign(item.Menge) != Math.Sign(pos.Menge))
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Falsches Vorzeichen. Bitte korrigieren Sie die Mengen der Seriennummern."));
				}
			}
		}
	}
}
