/*
 * Does the same loading and access as the bestellung collection, but for the einkauf tables, and
 * wraps each row in a FolgePositionsObjekt. AutoInc is switched on for this table. Validate checks
 * the quantity sign of each object. It also requires serial, batch (Charge) and drawing numbers
 * wherever the position's matching Behandlung is EingabeErzwingen. Save always validates, writes
 * this table, then saves the object collection of the position's BestellungsPosition with Verify
 * false. A nested comparer treats two objects as duplicates when serial, Charge and
 * Zeichnungsnummer all match.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Serials
{
	public class FolgePositionsObjektCollection : DatabaseLibrary.ZephirReadOnlyCollection, IEnumerable, IPositionsObjektCollection
	{
		private Base.FolgeArtikelPosition pos;
		private ZephirDataTable zdt;
		public IPositionsEinzelObjekt this[int Index]
		{
			get
			{
				// MoveTo sets the table's current row, which CurrentDataRow then reads.
				if (zdt.MoveTo(Index))
				{
					return (IPositionsEinzelObjekt)zdt.CurrentDataRow[zdt.CurrentDataRow.ObjektIndex];
				}
				throw new ArgumentOutOfRangeException("Index");
			}
		}
		public ZephirDataTable SerialsTable => zdt;

		public decimal GesamtMenge
		{
			get
			{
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
		/// Objects count as equal only when all three identifiers match, so a matching serial with
		/// a different Charge is a distinct entry.
		/// </summary>
		private class DublettenTest : IEqualityComparer, IComparer
		{
			public int Compare(object X, object Y)
			{
				IPositionsEinzelObjekt iPositionsEinzelObjekt = X as IPositionsEinzelObjekt;
				IPositionsEinzelObjekt iPositionsEinzelObjekt2 = Y as IPositionsEinzelObjekt;
				if (iPositionsEinzelObjekt.Serial == iPositionsEinzelObjekt2.Serial && iPositionsEinzelObjekt.Charge == iPositionsEinzelObjekt2.Charge && iPositionsEinzelObjekt.Zeichnungsnummer == iPositionsEinzelObjekt2.Zeichnungsnummer)
				{
					return 0;
				}
				return X.GetHashCode() - Y.GetHashCode();
			}

			bool IEqualityComparer.Equals(object X, object Y)
			{
				// Two nulls are equal and one null is unequal, so Compare never receives a null
				// from this path.
				if (X == null && Y == null)
				{
					return true;
				}
				if (X == null || Y == null)
				{
					return false;
				}
				return Compare(X, Y) == 0;
			}

			public int GetHashCode(object Obj)
			{
				IPositionsEinzelObjekt iPositionsEinzelObjekt = Obj as IPositionsEinzelObjekt;
				// The three hashes are XORed so objects that are equal under Compare also hash
				// equally.
				return iPositionsEinzelObjekt.Serial.GetHashCode() ^ iPositionsEinzelObjekt.Zeichnungsnummer.GetHashCode() ^ iPositionsEinzelObjekt.Charge.GetHashCode();
			}
		}

		internal FolgePositionsObjektCollection(Base.FolgeArtikelPosition Pos)
		{
			pos = Pos;
			ColumnDescriptor[] columns = new ColumnDescriptor[1]
			{
				new ColumnDescriptor("Objekt", "int")
			};
			if (pos.PositionsTyp == PositionsTyp.Gebindeträger)
			{
				zdt = new ZephirDataTable(DbConnection.Current, "einkaufgebindeobjekt", "SELECT * FROM einkaufgebindeobjekt WHERE EinkaufGebindePositionenID=" + pos.ID.ToString(), columns, new string[1]
				{
					"EinkaufGebindeObjektID"
				});
			}
			else
			{
				zdt = new ZephirDataTable(DbConnection.Current, "einkaufartikelobjekt", "SELECT * FROM einkaufartikelobjekt WHERE EinkaufArtikelPositionenID=" + pos.ID.ToString(), columns, new string[1]
				{
					"EinkaufArtikelObjektID"
				});
			}
			// Set before the rows are wrapped, and only in this collection.
			zdt.AutoInc = true;
			foreach (ZephirDataRow item in zdt)
			{
				new FolgePositionsObjekt(pos, item);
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
			// Validation cannot be switched off here, unlike the Validierung flag of the
			// bestellung collection.
			Validate();
			Save(Verify: true);
		}

		public void Save(bool Verify)
		{
			SerialsTable.Update();
			// Called with Verify false after this table is written, so it goes straight to the
			// linked collection's Save(bool) and not through its parameterless Save.
			pos.BestellungsPosition.EinzelObjekte.Save(Verify: false);
		}

		public void Validate()
		{
			foreach (IPositionsEinzelObjekt item in this)
			{
				if (item.Menge != decimal.Zero && Math.Sign(item.Menge) != Math.Sign(pos.Menge))
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Falsches Vorzeichen. Bitte korrigieren Sie die Mengen der Seriennummern."));
				}
				// An empty serial is rejected only under EingabeErzwingen. Under any other
				// setting, blank values pass.
				if (pos.SerialBehandlung == SerialBehandlung.EingabeErzwingen && item.Serial == "")
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Sie müssen eine Seriennummer eingeben."));
				}
				// Each check throws on the first failing object, so later objects are not
				// examined.
				if (pos.ChargenBehandlung == ChargenBehandlung.EingabeErzwingen && item.Charge == "")
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Sie müssen eine Chargennummer eingeben."));
				}
				if (pos.ZeichnungsnummerBehandlung == ZeichnungsnummerBehandlung.EingabeErzwingen && item.Zeichnungsnummer == "")
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Sie müssen eine Zeichnungsnummer eingeben."));
				}
			}
		}
	}
}
