/*
 * Holds one article's number, name, unit and ID together with an array of quantities per period,
 * and derives their total. The array stays null until assigned; Berechnungsgrundlage sizes it for
 * the chosen forecast method and fills it from the database.
 */
using System;

namespace Disposition.Verbrauchsgesteuert
{
	/// <summary>
	/// Data Object für jeden (möglichen) Artikel
	/// </summary>
	public class ArtikelObjekte
	{
		#region private Variables

		/// <summary>
		/// Quantity per period, indexed by the period number that Berechnungsgrundlage.Berechnung
		/// reads from each row.
		/// </summary>
		decimal[] periodenMengenObjekt;
		int artID;
		string bezObjekt;
		string einheitObjekt;
		string nummerObjekt;

		#endregion

		#region Constructor

		public ArtikelObjekte()
		{

		}

		#endregion
		#region Properties
		/// <summary>
		/// Recomputed on every read by adding all period quantities; an empty array gives 0, and
		/// reading before PeriodenMengenObjekt is set throws, since foreach cannot run over null.
		/// </summary>
		public decimal SummenObjekt
		{
			get
			{
				decimal wert = 0;
				foreach (decimal menge in this.PeriodenMengenObjekt)
				{
					wert += menge;
				}
				return wert;
			}
		}

		public decimal[] PeriodenMengenObjekt
		{
			get
			{
				return periodenMengenObjekt;
			}
			set
			{
				periodenMengenObjekt = value;
			}
		}

		public int ArtID
		{
			get
			{
				return artID;
			}
			set
			{
				artID = value;
			}
		}

		public string BezObjekt
		{
			get
			{
				return bezObjekt;
			}
			set
			{
				bezObjekt = value;
			}
		}

		public string EinheitObjekt
		{
			get
			{
				return einheitObjekt;
			}
			set
			{
				einheitObjekt = value;
			}
		}

		public string NummerObjekt
		{
			get
			{
				return nummerObjekt;
			}
			set
			{
				nummerObjekt = value;
			}
		}


		#endregion
	}
}
