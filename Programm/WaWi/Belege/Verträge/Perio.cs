/*
 * Holds one contract period entry with its actual and planned period numbers, dates, text type,
 * position and key.
 */
using System;

namespace WaWi.Belege.Verträge
{
	public class Perio
	{
		public PerioTextPosTyp Textpos;
		public DateTime Ende;
		public DateTime Start;
		public int Cursor;
		public int IstPeriode;
		public int Pos;
		public int SollPeriode;
		public long Key;

		public bool AbweichendePeriode
		{
			get
			{
				return this.IstPeriode != this.SollPeriode;
			}
		}

		public bool RekoPeriode
		{
			get
			{
				return this.IstPeriode == 0;
			}
		}

		/// <summary>
		/// Planned period when set, else the actual one: SollPeriode 0 with IstPeriode 3 gives 3.
		/// </summary>
		public int ZielPeriode
		{
			get
			{
				if (SollPeriode != 0)
					return SollPeriode;
				else
					return IstPeriode;
			}
		}
	}
}
