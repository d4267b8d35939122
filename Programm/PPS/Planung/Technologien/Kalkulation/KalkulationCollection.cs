using System;
using System.Collections;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Technologien.Kalkulation
{
	/// <summary>
	/// Mengenstaffeln einer Kalkulation bzw. der Kalkulationseinstellungen einer Technologie (Tabelle kalkmengenstaffel).
	/// Die Zeilen stehen in <see cref="Table"/>; jede Zeile trägt ihr KalkMengenStaffel-Objekt in der Spalte "object".
	/// </summary>
	public class KalkulationCollection : IKalkulationCollection, IEnumerable<KalkMengenStaffel>
	{
		private readonly Kalkulation kalkulation;
		private readonly KalkulationsEinstellungen einstellungen;

		public ZephirDataTable Table { get; }

		/// <summary>
		/// Mengenstaffeln einer Kalkulation, nach MengeAb sortiert.
		/// </summary>
		public KalkulationCollection(Kalkulation Kalkulation)
		{
			kalkulation = Kalkulation;
			Table = Laden("KalkulationsID", Kalkulation.IsNew ? 0 : Kalkulation.ID);
			foreach (ZephirDataRow zdr in Table.Tabelle)
				new KalkMengenStaffel(zdr, kalkulation);
		}

		/// <summary>
		/// Mengenstaffeln der Kalkulationseinstellungen einer Technologie.
		/// </summary>
		public KalkulationCollection(KalkulationsEinstellungen Einstellungen)
		{
			einstellungen = Einstellungen;
			Table = Laden("TechnologieKalkEinstellungID", Einstellungen.ID);
			foreach (ZephirDataRow zdr in Table.Tabelle)
				new KalkMengenStaffel(zdr, einstellungen);
		}

		private static ZephirDataTable Laden(string Schlüssel, int ID)
		{
			string sql = "SELECT * FROM kalkmengenstaffel WHERE " + Schlüssel + " = " + ID.ToString() + " ORDER BY MengeAb, KalkMengenStaffelID";
			return new ZephirDataTable(DbConnection.Current, "kalkmengenstaffel", sql, new[] { new ColumnDescriptor("object") }, true, "KalkMengenStaffelID");
		}

		public int Count => Table.RowCount;

		public KalkMengenStaffel this[int Index]
		{
			get
			{
				if (Index < 0 || Index >= Count)
					throw new IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));
				return (KalkMengenStaffel)Table.GetDataRow(Index)[Table.GetDataRow(Index).ObjektIndex];
			}
		}

		/// <summary>
		/// Zugriff über den Index als Text ("0" ist die erste Staffel).
		/// </summary>
		public IKalkMengenStaffel this[string Index] => this[Convert.ToInt32(Index)];

		/// <summary>
		/// Legt eine neue (noch nicht gespeicherte) Mengenstaffel an.
		/// </summary>
		public KalkMengenStaffel Add()
		{
			return kalkulation != null ? new KalkMengenStaffel(this, kalkulation) : new KalkMengenStaffel(this, einstellungen.Technologie);
		}

		public IEnumerator<KalkMengenStaffel> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
