using System;

namespace WaWi.Bestellobligoliste
{
	/// <summary>
	/// Klasse des Bestellobligo eines Beleges
	/// </summary>
	public class BestellobligoBeleg
	{
		private int		belegID;
		private long	belegNr;
		private string	belegTyp;
		private string	lieferant;
		private int		lieferantNr;
		private decimal	netto;
		private decimal	brutto;
		private decimal	steuer;
		private DatabaseLibrary.ZephirDate ewLT;
		private DatabaseLibrary.ZephirDate zzo;
		private DatabaseLibrary.ZephirDate zzm;
		private decimal skontosatz;
		private string weBelegNr;
		private DatabaseLibrary.ZephirDate weDatum;

		/// <summary>
		///  Erzeugt eine neue Instanz der Klasse BestellobligoBeleg
		/// </summary>
		public BestellobligoBeleg()
		{
			this.belegID = 0;
			this.belegNr = 0;
			this.belegTyp = "";
			this.lieferant = "";
			this.netto = 0.00m;
			this.brutto = 0.00m;
			this.steuer = 0.00m;
			// Unset dates default to 01.01.1900 and not to DateTime.MinValue, so these fields
			// always hold a concrete date even if the record carries no date.
			this.ewLT = Convert.ToDateTime("01.01.1900");
			this.zzo = Convert.ToDateTime("01.01.1900");
			this.zzm = Convert.ToDateTime("01.01.1900");
			// The discount rate starts at 1.0, not 0. Code that reads Skontosatz before it is set
			// gets that factor.
			this.skontosatz = 1.0m;
			// "-" marks a document with no goods receipt yet, so a report column is never empty.
			this.weBelegNr = "-";
			this.weDatum = Convert.ToDateTime("01.01.1900");
		}

		/// <summary>
		/// Erzeugt ein neues Objekt vom Typ BestellobligoBeleg
		/// </summary>
		/// <param name="beleg">Einzusetzende Attribute</param>
		public BestellobligoBeleg(BestellobligoBeleg beleg)
		{
			this.belegID = beleg.BelegID;
			this.belegNr = beleg.BelegNr;
			this.belegTyp = beleg.BelegTyp;
			this.lieferant = beleg.Lieferant;
			// The parameterless constructor never assigns lieferantNr, so it stays 0 until set.
			this.lieferantNr = beleg.LieferantNr;
			this.netto = beleg.Netto;
			this.brutto = beleg.Brutto;
			this.steuer = beleg.Steuer;
			this.ewLT = beleg.EwLT;
			this.zzo = beleg.ZZo;
			this.zzm = beleg.ZZm;
			this.skontosatz = beleg.Skontosatz;
			this.weBelegNr = beleg.WEBelegNummer;
			this.weDatum = beleg.weDatum;
		}

		/// <summary>
		/// Gibt die BelegID des BestellobligoBelegs wieder
		/// </summary>
		public int BelegID
		{
			get
			{
				return belegID;
			}

			set
			{
				this.belegID = value;
			}
		}

		/// <summary>
		/// Gibt die Belegnummer des BestellobligoBelegs wieder
		/// </summary>
		public long BelegNr
		{
			get
			{
				return belegNr;
			}

			set
			{
				this.belegNr = value;
			}
		}

		/// <summary>
		/// Gibt den einzutragenen Belegtyp des BestellobligoBelegs wieder
		/// </summary>
		public string BelegTyp
		{
			get
			{
				return belegTyp;
			}

			set
			{
				this.belegTyp = value;
			}
		}

		/// <summary>
		/// Gibt den einzutragenen Lieferanten als Übersetzung der Nummer wieder.
		/// </summary>
		public string Lieferant
		{
			get
			{
				return lieferant;
			}

			set
			{
				this.lieferant = value;
			}
		}

		/// <summary>
		/// Gibt die LieferantenNr des Lieferanten des BestellobligoBelegs wieder
		/// </summary>
		public int LieferantNr
		{
			get
			{
				return lieferantNr;
			}

			set
			{
				this.lieferantNr = value;
			}
		}

		/// <summary>
		/// Gibt den Nettobetrag des BestellobligoBelegs wieder
		/// </summary>
		public decimal Netto
		{
			get
			{
				// Only the getter rounds, so the stored value keeps full precision. Sums taken
				// over the properties can differ from a rounded sum of the raw values.
				return Decimal.Round(netto, 2);
			}

			set
			{
				this.netto = value;
			}
		}

		/// <summary>
		/// Gibt den BruttoBetrag des BestellobligoBelegs wieder
		/// </summary>
		public decimal Brutto
		{
			get
			{
				return Decimal.Round(brutto, 2);
			}

			set
			{
				this.brutto = value;
			}
		}

		/// <summary>
		/// Gibt den Steuerbetrag des BestellobligoBelegs wieder
		/// </summary>
		public decimal Steuer
		{
			get
			{
				return Decimal.Round(steuer, 2);
			}

			set
			{
				this.steuer = value;
			}
		}

		/// <summary>
		/// Gibt das Datum der geplanten Entwicklungslieferzeit des BestellobligoBelegs wieder
		/// </summary>
		public DatabaseLibrary.ZephirDate EwLT
		{
			get
			{
				return ewLT;
			}

			set
			{
				this.ewLT = value;
			}
		}

		/// <summary>
		/// Gibt das Datum des zugesagten Lieferzeitpunktes des BestellobligoBelegs wieder
		/// </summary>
		public DatabaseLibrary.ZephirDate ZZo
		{
			get
			{
				return zzo;
			}

			set
			{
				this.zzo = value;
			}
		}

		/// <summary>
		/// Gibt das Datum des zugesagten Lieferzeitpunktes des BestellobligoBelegs wieder
		/// </summary>
		public DatabaseLibrary.ZephirDate ZZm
		{
			get
			{
				return zzm;
			}

			set
			{
				this.zzm = value;
			}
		}

		/// <summary>
		/// Gibt den Skontosatz des BestellobligoBelegs wieder
		/// </summary>
		public decimal Skontosatz
		{
			get
			{
				return skontosatz;
			}

			set
			{
				skontosatz = value;
			}
		}

		/// <summary>
		/// Gibt die WE Belegnummer wieder
		/// </summary>
		public string WEBelegNummer
		{
			get
			{
				return weBelegNr;
			}
			set
			{
				this.weBelegNr = value;
			}
		}

		/// <summary>
		/// Gibt das Wareneingangsdatum des Lieferantenbelegs
		/// </summary>
		public DatabaseLibrary.ZephirDate WEDatum
		{
			get
			{
				return weDatum;
			}
			set
			{
				this.weDatum = value;
			}
		}
	}
}
