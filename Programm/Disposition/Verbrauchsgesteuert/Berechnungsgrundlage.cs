/*
 * Computes one article's forecast demand by one of four methods: moving average, weighted moving
 * average, and first- or second-order exponential smoothing. The constructor stores the settings
 * and sizes the article's period array for the chosen method. Berechnung then fills that array
 * from the query VerbrauchDispo builds for the article and calls Berechnung_Formel, which writes
 * the result only into the field of the selected method. The other Bedarf properties keep whatever
 * value they had. The database connection is taken from the current user.
 */
using System.Data;
using System.Windows.Forms;

using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Disposition.Verbrauchsgesteuert
{
	public class Berechnungsgrundlage
	{
		private User user = User.Current;
		private DbConnection dbConn;
		
		private VerbrauchDispo verbrdispo_berech;
		private ArtikelObjekte selektArtObj;

		private PrognoseVerfahrenAuswahl prog;
		private FaktorWertZuordnung[] fakGewog;

		/// <summary>
		/// One result per method; each is written only when its method is the selected one.
		/// </summary>
		private decimal bedarfGewogMittelwert;
		private decimal bedarfGleitMittelwert;
		private decimal bedarfExpGlaetErstOrd;
		private decimal bedarfExpGlaetZweitOrd;

		/// <summary>
		/// Weight given to the period value in each smoothing step; the previous smoothed value
		/// gets 1 minus this.
		/// </summary>
		private decimal fakExp;

		private int anzahlPerExp;
		private int anzahlPerGewog;
		private int anzahlPerGleit;
		/// <summary>
		/// Shared between methods: Berechnung leaves it at the last period read, and the
		/// exponential branches leave it at anzahlPerExp + 1.
		/// </summary>
		private int periode;

		#region Konstruktor

		public Berechnungsgrundlage(ArtikelObjekte SelektArtObj, PrognoseVerfahrenAuswahl Prog, int AnzahlPerGleit,
										int AnzahlPerGewog, int AnzahlPerExp, FaktorWertZuordnung[] FakGewog, decimal FakExp, VerbrauchDispo VD)
		{
			dbConn = user.Datenbankverbindung;
			selektArtObj = SelektArtObj;
			prog = Prog;

			anzahlPerGleit = AnzahlPerGleit;
			anzahlPerGewog = AnzahlPerGewog;
			anzahlPerExp = AnzahlPerExp;

			fakGewog = FakGewog;
			fakExp = FakExp;
			
			verbrdispo_berech = VD;
			
			if (prog == PrognoseVerfahrenAuswahl.GleitMittelwert)
			{
				selektArtObj.PeriodenMengenObjekt = new decimal[anzahlPerGleit];
			}
			else if (prog == PrognoseVerfahrenAuswahl.GewogGleitMittelwert)
			{
				selektArtObj.PeriodenMengenObjekt = new decimal[anzahlPerGewog];
			}
			else if (prog == PrognoseVerfahrenAuswahl.ExpGlaetErstOrdnung || prog == PrognoseVerfahrenAuswahl.ExpGlaetZweitOrdnung)
			{
				// Exponential smoothing needs one extra slot: index 0 seeds the result and indices
				// 1 to anzahlPerExp are smoothed in, so anzahlPerExp 3 gives length 4. If prog
				// matches no branch, the array is left as it was.
				selektArtObj.PeriodenMengenObjekt = new decimal[anzahlPerExp + 1];
			}
		}

		#endregion

		#region Eigenschaften

		public PrognoseVerfahrenAuswahl progVerfahren
		{
			get
			{
				return prog;
			}
		}

		public decimal BedarfExpGlaetErstOrd
		{
			get
			{
				return bedarfExpGlaetErstOrd;
			}
			set
			{
				bedarfExpGlaetErstOrd = value;
			}
		}

		public decimal BedarfExpGlaetZweitOrd
		{
			get
			{
				return bedarfExpGlaetZweitOrd;
			}
			set
			{
				bedarfExpGlaetZweitOrd = value;
			}
		}

		public decimal BedarfGewogMittelwert
		{
			get
			{
				return bedarfGewogMittelwert;
			}
			set
			{
				bedarfGewogMittelwert = value;
			}
		}

		public decimal BedarfGleitMittelwert
		{
			get
			{
				return bedarfGleitMittelwert;
			}
			set
			{
				bedarfGleitMittelwert = value;
			}
		}

		/// <summary>
		/// Returns the count configured for the selected method, or -1 if prog matches none of the
		/// four; for exponential smoothing it is one less than the array length.
		/// </summary>
		public int AnzahlPerioden
		{
			get
			{
				if (prog == PrognoseVerfahrenAuswahl.GleitMittelwert)
				{
					return anzahlPerGleit;
				}
				else if (prog == PrognoseVerfahrenAuswahl.GewogGleitMittelwert)
				{
					return anzahlPerGewog;
				}
				else if (prog == PrognoseVerfahrenAuswahl.ExpGlaetErstOrdnung || prog == PrognoseVerfahrenAuswahl.ExpGlaetZweitOrdnung)
				{
					return anzahlPerExp;
				}
				else return -1;
			}
		}

		public int Periode
		{
			get
			{
				return periode;
			}
			set
			{
				periode = value;
			}
		}

		#endregion

		#region Methoden

		public void Berechnung()
		{ 
			// Zuweisung für welchen Artikel die Perioden ausgewertet werden sollen.
			verbrdispo_berech.ArtikelIdent = selektArtObj.ArtID;

			// Setzen der initialen Werte der Periodenliste
			for (int i = 0; i <= selektArtObj.PeriodenMengenObjekt.Length - 1; i++)
			{
				// Zeroing is required because rows are added with +=, and the same article object
				// may already hold totals from an earlier call.
				selektArtObj.PeriodenMengenObjekt[i] = 0;
			}

			// Each row carries a period index and a quantity, and rows for the same period are
			// summed. Rows at or beyond the array length are dropped, so with length 3 a row for
			// period 5 is ignored.
			using (IDataReaderEx lesen = dbConn.getResultReaderEx(verbrdispo_berech.GetQueryString()))
			{
				while (lesen.Read())
				{
					periode = lesen.GetInt32("Periode");
					if (lesen.GetInt32("Periode") < selektArtObj.PeriodenMengenObjekt.Length)
					{
						selektArtObj.PeriodenMengenObjekt[periode] += lesen.GetDecimal("MengePeriode");
					}
				}
			}

			// Runs only after the array holds the fresh totals.
			Berechnung_Formel();
		}

		/// <summary>
		/// Can also be called on its own to recompute from the array as it currently stands.
		/// </summary>
		public void Berechnung_Formel()
		{
			if (prog == PrognoseVerfahrenAuswahl.GleitMittelwert)
			{
				bedarfGleitMittelwert = 0;
				foreach (decimal mittel in selektArtObj.PeriodenMengenObjekt)
				{
					// Each addition is a running sum that starts from 0 on every call, so calling
					// this again recomputes the result. Example: 10, 20 and 30 over 3 periods give 20.
					bedarfGleitMittelwert += mittel / anzahlPerGleit;
				}
			}

			else if (prog == PrognoseVerfahrenAuswahl.GewogGleitMittelwert)
			{
				decimal zaehler = 0.0M;
				decimal nenner = 0.0M;
				// Weights are paired with quantities by array index, so fakGewog needs at least
				// anzahlPerGewog entries. Example: quantities 10, 20, 30 with weights 1, 2, 3 give
				// (10 + 40 + 90) / 6 = 23.33.
				for (int i = 0; i < anzahlPerGewog; i++)
				{
					zaehler += selektArtObj.PeriodenMengenObjekt[i] * fakGewog[i].FaktorGewog;
					nenner += fakGewog[i].FaktorGewog;
				}
				bedarfGewogMittelwert = zaehler / nenner;
			}

			else if (prog == PrognoseVerfahrenAuswahl.ExpGlaetErstOrdnung)
			{
				// Seeds with period 0, then folds in periods 1 to anzahlPerExp. Example with
				// factor 0.5 and values 10, 20: 0.5 * 20 + 0.5 * 10 = 15.
				bedarfExpGlaetErstOrd = selektArtObj.PeriodenMengenObjekt[0];
				for (periode = 1; periode < anzahlPerExp + 1; periode++)
				{
					bedarfExpGlaetErstOrd = ZwischenRechnungExpGlaett(fakExp, selektArtObj.PeriodenMengenObjekt[periode], bedarfExpGlaetErstOrd);
				}
			}

			else if (prog == PrognoseVerfahrenAuswahl.ExpGlaetZweitOrdnung)
			{
				// The second order smooths the first-order series again in the same pass, and both
				// start from period 0. Example with factor 0.5 and values 10, 20: the first order
				// gives 15, the second 0.5 * 15 + 0.5 * 10 = 12.5.
				decimal einfacheGlaettung = selektArtObj.PeriodenMengenObjekt[0];
				bedarfExpGlaetZweitOrd = selektArtObj.PeriodenMengenObjekt[0];
				
				for (periode = 1; periode < anzahlPerExp + 1; periode++)
				{
					einfacheGlaettung = ZwischenRechnungExpGlaett(fakExp, selektArtObj.PeriodenMengenObjekt[periode], einfacheGlaettung);
					bedarfExpGlaetZweitOrd = ZwischenRechnungExpGlaett(fakExp, einfacheGlaettung, bedarfExpGlaetZweitOrd);
				}
			}
		}

		private decimal ZwischenRechnungExpGlaett(decimal FaktorGlaettung, decimal PeriodenWert, decimal VorPeriodenWert)
		{
			// One smoothing step. Example: factor 0.2, value 50 and previous 40 give 10 + 32 = 42.
			return FaktorGlaettung * PeriodenWert + (1 - FaktorGlaettung) * VorPeriodenWert;
		}

		#endregion
	}
}
