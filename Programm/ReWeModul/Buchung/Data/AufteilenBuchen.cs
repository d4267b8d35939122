/*
 * Collects the auxiliary accounts (Hilfskonto) that one Standardbuchung is split across, along
 * with at most StSchlCount tax keys kept in fixed slots, and passes both to the booking when
 * Verbuchen is called. SteuerschlüsselTest fills the slots: it reuses a slot whose key has a
 * matching ID, or else takes the first empty one. Löschen frees a slot once no remaining account
 * uses that key. SteuerBerechnen and AufteilBetragPrüfen leave their inputs and results in the
 * public amount fields. The static AufteilenPrüfen decides, from the FiBu parameters and the two
 * account sides, whether splitting applies at all.
 */
namespace ReWeModul.Buchung.Data
{
	using System;
	using System.Collections.Generic;
	using DatabaseLibrary;
	using DatabaseLibrary.Base;
	using FiBuModul;
	using FiBuModul.Base;
	using FiBuModul.FiBuEinrichtung;
	using FiBuModul.Kostenstelle;
	using FiBuModul.Sachkonto;
	using FiBuModul.Steuerschlüssel;
	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Belege;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Globalization;
	using WindowsControlLibrary.Misc;

	public class AufteilenBuchen : IDatensatz, IDatabaseRow
	{
		/// <summary>
		/// Size of the tax key slot array; once every slot holds some other key,
		/// SteuerschlüsselTest throws.
		/// </summary>
		public const int StSchlCount = 3;

		private FiBuParameter aktParameter;
		public DbConnection dbConn;
		public User user;
		public IKontoInterface Konto;
		private IKontoInterface KontoHaben;
		private IKontoInterface KontoSoll;
		public Standardbuchung aktBuchung;
		public Kostenstelle kst;
		public Kostenstelle ktr;
		public Steuerschlüssel aktSteuerschlüssel;
		/// <summary>
		/// A null entry marks a free slot: Löschen sets slots back to null and SteuerschlüsselTest
		/// fills the first null one.
		/// </summary>
		Steuerschlüssel[] stSchl = new Steuerschlüssel[StSchlCount];
		public bool HilfskontenVerbucht;
		private bool isNew;
		private bool modified;
		/// <summary>
		/// SchlüsselNochBenötigt replaces this list with the one it is given, so after Löschen it
		/// refers to the caller's list.
		/// </summary>
		public List<Hilfskonto> Konten = new List<Hilfskonto>();
		public decimal AusgangsBetrag;
		public decimal BruttoBetrag;
		public decimal NettoBetrag;
		public string Buchtext;

		public AufteilenBuchen(Standardbuchung AktBuchung, IKontoInterface KontoSoll, IKontoInterface KontoHaben)
		{
			this.KontoSoll = KontoSoll;
			this.KontoHaben = KontoHaben;
			this.aktBuchung = AktBuchung;
		}

		public Steuerschlüssel[] Steuerschlüssel
		{
			get
			{
				return this.stSchl;
			}
			set
			{
				this.stSchl = value;
			}
		}

		public bool IsNew
		{
			get
			{
				return this.isNew;
			}
		}

		public bool Modified
		{
			get
			{
				return this.modified;
			}
		}

		public int ID
		{
			get
			{
				return 0;
			}
		}

		public bool AufteilBetragPrüfen(decimal AufzuteilenderBetrag, decimal Ausgangsbetrag)
		{
			AusgangsBetrag = Ausgangsbetrag;

			decimal GesamtAufteilungSoll = new decimal(0.00);
			decimal GesamtAufteilungHaben = new decimal(0.00);

			foreach (Hilfskonto HK in this.Konten)
			{
				// Any side other than Soll is counted as Haben.
				if (HK.KontoSeite == KontoSeite.Soll)
				{
					GesamtAufteilungSoll += HK.BruttoBetrag;
				}
				else
				{
					GesamtAufteilungHaben += HK.BruttoBetrag;
				}
			}

			if (GesamtAufteilungSoll + AufzuteilenderBetrag > AusgangsBetrag && GesamtAufteilungHaben + AufzuteilenderBetrag > AusgangsBetrag)
			{
				return false;
			}
			return true;
		}

		public void Delete()
		{ }

		public void Löschen(Hilfskonto HK, List<Hilfskonto> Konten)
		{
			// The line is removed first, so the check below sees only the remaining lines. Then
			// every slot equal to the removed line's key is cleared.
			Konten.Remove(HK);

			if (!this.SchlüsselNochBenötigt(HK.Steuerschlüssel, Konten))
			{
				for (int i = 0; i < this.Steuerschlüssel.Length; i++)
				{
					if (DatensatzToolkit.Vergleich(HK.Steuerschlüssel, this.Steuerschlüssel[i]))
					{
						this.Steuerschlüssel[i] = null;
					} // if
				} // for i
			} // if
		}

		public void Discard()
		{
			this.modified = false;
			this.isNew = false;
		}

		public void Save()
		{
			this.modified = false;
			this.isNew = false;
		}

		public bool SchlüsselNochBenötigt(Steuerschlüssel AktSteuerschlüssel, List<Hilfskonto> Konten)
		{
			// This assignment is a side effect: the passed list becomes this.Konten.
			this.Konten = Konten;

			foreach (Hilfskonto HK in Konten)
			{
				if (DatensatzToolkit.Vergleich(HK.Steuerschlüssel, AktSteuerschlüssel))
				{
					return true;
				}
			}
			return false;
		}

		public bool SchlüsselVorhanden(Steuerschlüssel AktSteuerschlüssel, System.Collections.IList Steuerschlüssel)
		{
			for (int i = 0; i < Steuerschlüssel.Count; i++)
			{
				if (DatensatzToolkit.Vergleich((Steuerschlüssel)Steuerschlüssel[i], AktSteuerschlüssel))
				{
					return true;
				}
			}
			return false;
		}

		public void SetModified()
		{
			this.modified = true;
		}

		public decimal SteuerBerechnen(decimal Betrag, Steuerschlüssel AktSteuerschlüssel)
		{
			// Example: Betrag 100 with Steuersatz 19 gives BruttoBetrag 119.00 and a return value
			// of 19.00.
			this.NettoBetrag = Betrag;

			// With a null key or a key with ID 0, gross equals net and the tax is 0.
			if (AktSteuerschlüssel != null && AktSteuerschlüssel.ID != 0)
			{
				this.BruttoBetrag = Betrag * (1M + (AktSteuerschlüssel.Steuersatz / 100));
				// Gross is rounded to two places, so the returned tax carries that rounding.
				this.BruttoBetrag = FMath.Round(BruttoBetrag, 2);
			}
			else
			{
				this.BruttoBetrag = Betrag;
			}

			return this.BruttoBetrag - this.NettoBetrag;
		}

		// Steuerschlüsselprüfung 
		public bool SteuerschlüsselPrüfen(IKontoInterface Konto)
		{
			// The booking's current key is accepted only if its kind fits the account function.
			// VAT accounts take Mehrwertsteuer, input-tax accounts take Vorsteuer, and both also
			// take the null key. Non-revenue, money and collective accounts take only the null
			// key. Every other function returns false.
			if (Konto.Funktion == KontoFunktion.Mehrwertst)
			{
				if (aktBuchung.AktStSchl.Schlüsselart == SchlüsselArt.Mehrwertsteuer
					|| aktBuchung.AktStSchl.Schlüsselart == SchlüsselArt.NullSchlüssel)
				{
					return true;
				}
			}
			else if (Konto.Funktion == KontoFunktion.Vorst)
			{
				if (aktBuchung.AktStSchl.Schlüsselart == SchlüsselArt.Vorsteuer
					|| aktBuchung.AktStSchl.Schlüsselart == SchlüsselArt.NullSchlüssel)
				{
					return true;
				}
			}
			else if (Konto.Funktion == KontoFunktion.KeineUmsatzbuchung || Konto.Funktion == KontoFunktion.Geldkonto || Konto.Funktion == KontoFunktion.Sammelkonto)
			{
				if (aktBuchung.AktStSchl.Schlüsselart == SchlüsselArt.NullSchlüssel)
				{
					return true;
				}
			}

			return false;
		}

		public Steuerschlüssel SteuerschlüsselTest(int StSchlID)
		{
			// The null tax key's ID is let through even if IsValidID rejects it; any other invalid
			// ID yields null.
			if (DatensatzToolkit.IsValidID(StSchlID) || StSchlID == FiBuParameter.NullSteuerschlüssel.ID)
			{
				for (int i = 0; i < Steuerschlüssel.Length; i++)
				{
					if (Steuerschlüssel[i] != null)
					{
						if (Steuerschlüssel[i].ID == StSchlID)
						{
							return Steuerschlüssel[i];
						}
					}
				}

				// This is reached only when no slot has the ID. A new key is loaded for the
				// current user into the first free slot.
				for (int i = 0; i < Steuerschlüssel.Length; i++)
				{
					if (Steuerschlüssel[i] == null)
					{
						this.Steuerschlüssel[i] = new Steuerschlüssel(User.Current, StSchlID);
						return Steuerschlüssel[i];
					}
				}
				throw new ApplicationException(Sprachtools.Translate("Es dürfen maximal {0} Steuerschlüssel pro Buchung existieren!", StSchlCount));
			}
			else
			{
				return null;
			}
		}

		public void Verbuchen()
		{
			// The flag is set on the booking before the slots and lines are handed over.
			aktBuchung.Aufteilen = true;
			aktBuchung.AufteilenVerbuchen(this.Steuerschlüssel, this.Konten);
		}

		public static bool AufteilenPrüfen(FiBuParameter AktParameter, IKontoInterface KontoSoll, IKontoInterface KontoHaben)
		{
			if (AktParameter.AufteilungBuchung == AufteilungsTyp.allesAufteilen)
			{
				// Every split mode needs at least one Sachkonto side.
				return KontoSoll.KontoArt == KontoArt.Sachkonto || KontoHaben.KontoArt == KontoArt.Sachkonto;
			}
			else if (AktParameter.AufteilungBuchung == AufteilungsTyp.UmsatzAufteilen)
			{
				// In revenue mode a side qualifies as a VAT Sachkonto, or through the Vorst
				// function regardless of its KontoArt.
				return (KontoSoll.KontoArt == KontoArt.Sachkonto && KontoSoll.Funktion == KontoFunktion.Mehrwertst) || (KontoSoll.Funktion == KontoFunktion.Vorst)
					|| (KontoHaben.KontoArt == KontoArt.Sachkonto && KontoHaben.Funktion == KontoFunktion.Mehrwertst) || (KontoHaben.Funktion == KontoFunktion.Vorst);
			}
			else
			{
				return false;
			}
		}
	}
}
