/*
 * Handles the Quellensteuer and open-item postings of a Standardbuchung and writes its changes
 * back to the database. QuellenSteuernErmitteln picks the Quellensteuer keys from the business
 * partner's account, computes the Gewinn, MwSt and GwSt amounts, and derives Zahlbetrag. The
 * private QuellensteuerBuchen later turns each non-zero amount into a Buchungsvorgang, using the
 * keys and amounts stored by that call. QuellensteuerLeeren resets that shared state. The save
 * methods wrap their updates in a transaction and roll it back when any exception occurs.
 */
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.BankenControls.KontenControls;
using System;
using System.Windows.Forms;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Serviceklasse zum Hinzufügen von Standardbuchungen
	/// </summary>
	public partial class Standardbuchung : ILockableDatensatz, IStandardbuchung
	{
		/// <summary>
		/// Offene Posten verbuchen
		/// </summary>
		/// <param name="Bankverbindung"></param>
		/// <returns></returns>
		public OffenePosten OPVerbuchen(WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung Bankverbindung = null)
		{
			// The Soll side is checked first, so if both accounts are customer or supplier
			// accounts, only the Soll account gets an open item. On this side Restbetrag is the
			// negated amount: Betrag 100 gives UmsatzSoll 100 and Restbetrag -100.
			if (this.KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Kunde || this.KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
			{
				//Sollseite
				var opPosten = new OffenePosten(this.user, this, this.KontoSoll, this.AktStSchl)
				{
					UmsatzSoll = this.Betrag,
					Restbetrag = -this.Betrag
				};
				opPosten.SkontoAusrechnen();
				opPosten.Währung = Währung;
				opPosten.Kurs = Kurs;
				// An explicitly passed Bankverbindung is only used on the Soll side. Otherwise the
				// account's default bank connection is taken, and the cast assumes Kunde and
				// Lieferant accounts are PersonKonto instances.
				if (Bankverbindung != null)
				{
					opPosten.Bankverbindung = Bankverbindung;
				}
				else
				{
					if (((FiBuModul.Base.PersonKonto)KontoSoll).Bankverbindungen != null)
					{
						opPosten.Bankverbindung = ((FiBuModul.Base.PersonKonto)KontoSoll).Bankverbindungen.DefaultKonto;
					}
				}
				// Posting happens only after amount, Skonto, currency, rate and bank connection
				// are set on the item.
				opPosten.OPVerbuchen();
				return opPosten;
			}

			// Haben side: the open item keeps a positive Restbetrag equal to Betrag, and the
			// default bank connection of the account is always used.
			if (this.KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde || this.KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant)
			{
				//Habenseite
				var opPosten = new OffenePosten(this.user, this, this.KontoHaben, this.AktStSchl)
				{
					UmsatzHaben = this.Betrag,
					Restbetrag = this.Betrag
				};
				opPosten.Währung = Währung;
				opPosten.Kurs = Kurs;
				opPosten.SkontoAusrechnen();
				if (((FiBuModul.Base.PersonKonto)KontoHaben).Bankverbindungen != null)
				{
					opPosten.Bankverbindung = ((FiBuModul.Base.PersonKonto)KontoHaben).Bankverbindungen.DefaultKonto;
				}
				opPosten.OPVerbuchen();
				return opPosten;
			}

			// Null means neither account is a customer or supplier account, so no open item is
			// created.
			return null;
		}

		/// <summary>
		/// Quellensteuer verbuchen
		/// </summary>
		private void QuellensteuerBuchen()
		{
			// Nothing is posted unless the Quellensteuerbuchen flag is set. Keys and amounts come
			// from the fields filled by QuellenSteuernErmitteln.
			if (Quellensteuerbuchen)
			{
				string buchungstext = "";
				FiBuModul.Base.IKontoInterface Konto = null;
				FiBuModul.Base.IKontoInterface PersKonto = null;
				bool Buchungsvorgang = false;

				string Ortsname = "";
				int OrtPK = 0;

				// kontoSeite stays null for key types other than the three checked below, and that
				// null is passed to every Buchungsvorgang.
				FiBuModul.Base.KontoSeite kontoSeite = null;
				if (AktStSchl.Schlüsselart == SchlüsselArt.Mehrwertsteuer)
				{
					// For a Mehrwertsteuer key the tax postings go to Soll when the Haben account
					// is the Mehrwertst account, and to Haben otherwise.
					kontoSeite = (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst ? FiBuModul.Base.KontoSeite.Soll : FiBuModul.Base.KontoSeite.Haben);
				}
				else if (AktStSchl.Schlüsselart == SchlüsselArt.Vorsteuer)
				{
					// For a Vorsteuer key the tax postings go to Haben when the Soll account is
					// the Vorst account, and to Soll otherwise.
					kontoSeite = (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst ? FiBuModul.Base.KontoSeite.Haben : FiBuModul.Base.KontoSeite.Soll);
				}
				else if (AktStSchl.Schlüsselart == SchlüsselArt.NullSchlüssel)
				{
					// Because && binds tighter than ||, this yields Haben for any of three account
					// pairs: MwSt/customer, Vorst/supplier or Vorst/KeineUmsatzbuchung; all other
					// pairs yield Soll.
					kontoSeite = (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst && KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Kunde || KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant || KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung ? FiBuModul.Base.KontoSeite.Haben : FiBuModul.Base.KontoSeite.Soll);
				}

				//Quellensteuer Gewinnbuchung
				if (QStSchlüsselGewinn != null && QStGewinnBetrag != 0)
				{
					// A person account on the Soll side is used unless the other account is a
					// Geldkonto. Suppliers book to the key's EinkaufsKonto, every other account
					// type to VerkaufsKontozumBuchen.
					if (KontoSoll is FiBuModul.Base.PersonKonto && KontoHaben.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
					{
						PersKonto = KontoSoll;
						Konto = (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselGewinn.EinkaufsKonto : QStSchlüsselGewinn.VerkaufsKontozumBuchen);
						Buchungsvorgang = true;
					}
					else if (KontoHaben is FiBuModul.Base.PersonKonto && KontoSoll.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
					{
						PersKonto = KontoHaben;
						Konto = (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselGewinn.EinkaufsKonto : QStSchlüsselGewinn.VerkaufsKontozumBuchen);
						Buchungsvorgang = true;
					}
					else if (KontoHaben is FiBuModul.Sachkonto.SachKonto && KontoSoll is FiBuModul.Sachkonto.SachKonto)
					{
						// With two Sachkonten, only the Vorst/KeineUmsatzbuchung and
						// KeineUmsatzbuchung/Mehrwertst pairs are posted. The Sachkonto without
						// tax function takes the place of the partner account, and the sales case
						// uses VerkaufsKonto rather than VerkaufsKontozumBuchen.
						if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
						{
							Konto = QStSchlüsselGewinn.EinkaufsKonto;
							PersKonto = KontoHaben;
							Buchungsvorgang = true;
						}
						else if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst && KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
						{
							Konto = QStSchlüsselGewinn.VerkaufsKonto;
							PersKonto = KontoSoll;
							Buchungsvorgang = true;
						}
					}

					if (Buchungsvorgang)
					{
						// The place name is appended to the buchungstext only when a municipal tax amount
						// exists. A manually entered Ort takes precedence over the place of the
						// municipal tax key.
						if (Ort != null || QStSchlüsselGwSt != null)
						{
							if (QStGwStBetrag != 0)
							{
								// Example: with a manual Ort named Aarau and a non-zero GwSt
								// amount, Ortsname becomes " Aarau", so the text ends in "... aus
								// <BuchungText> Aarau".
								Ortsname = " " + (Ort != null ? Ort.Ortsname : QStSchlüsselGwSt.Ortsbezeichnung);
								OrtPK = (Ort != null ? Ort.ID : QStSchlüsselGwSt.OrtID);
							}
						}
						// Only the prefix is passed through Sprachtools.Translate; BuchungText and
						// the place name are appended untranslated.
						buchungstext = Sprachtools.Translate("QSt Gewinn aus ") + BuchungText + Ortsname;

						// The constructor is called only for its effect and the object is
						// discarded. The Gewinn key goes in the first key slot, the MwSt and GwSt
						// slots stay null, and the last argument is 0 because no manual rate
						// applies.
						new Buchungsvorgang(this, Konto, PersKonto, QStGewinnBetrag, kontoSeite,
							null, null, null, buchungstext, null, QStSchlüsselGewinn,
							null, null, OrtPK, 0);
					}
				}

				//Quellensteuer Quellensteuerbuchung
				if (QStSchlüsselMwSt != null && QStMwStBetrag != 0)
				{
					if (KontoSoll is FiBuModul.Base.PersonKonto && KontoHaben.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
					{
						PersKonto = KontoSoll;
						Konto = (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselMwSt.EinkaufsKonto : QStSchlüsselMwSt.VerkaufsKontozumBuchen);
						Buchungsvorgang = true;
					}
					else if (KontoHaben is FiBuModul.Base.PersonKonto && KontoSoll.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
					{
						PersKonto = KontoHaben;
						Konto = (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselMwSt.EinkaufsKonto : QStSchlüsselMwSt.VerkaufsKontozumBuchen);
						Buchungsvorgang = true;
					}
					else if (KontoHaben is FiBuModul.Sachkonto.SachKonto && KontoSoll is FiBuModul.Sachkonto.SachKonto)
					{
						if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
						{
							Konto = QStSchlüsselMwSt.EinkaufsKonto;
							PersKonto = KontoHaben;
							Buchungsvorgang = true;
						}
						else if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst && KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
						{
							Konto = QStSchlüsselMwSt.VerkaufsKonto;
							PersKonto = KontoSoll;
							Buchungsvorgang = true;
						}
					}

					if (Buchungsvorgang)
					{
						if (Ort != null || QStSchlüsselGwSt != null)
						{
							if (QStGwStBetrag != 0)
							{
								Ortsname = " " + (Ort != null ? Ort.Ortsname : QStSchlüsselGwSt.Ortsbezeichnung);
								OrtPK = (Ort != null ? Ort.ID : QStSchlüsselGwSt.OrtID);
							}
						}
						buchungstext = Sprachtools.Translate("QSt MwSt aus ") + BuchungText + Ortsname;

						// Same call shape as the Gewinn posting, but the key moves to the MwSt
						// slot.
						new Buchungsvorgang(this, Konto, PersKonto, QStMwStBetrag, kontoSeite,
							null, null, null, buchungstext, null, null,
							QStSchlüsselMwSt, null, OrtPK, 0);
					}
				}

				//Quellensteuer Gemeindesteuerbuchung
				if (QStSchlüsselGwSt != null || Ort != null)
				{
					// This section also runs without a GwSt key when a manual Ort is set. In that
					// case every branch posts to QStGwStManuellKonto instead of a key account.
					if (QStGwStBetrag != 0)
					{
						if (KontoSoll is FiBuModul.Base.PersonKonto && KontoHaben.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
						{
							PersKonto = KontoSoll;
							Konto = (QStSchlüsselGwSt != null) ? (KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselGwSt.EinkaufsKonto : QStSchlüsselGwSt.VerkaufsKontozumBuchen) : QStGwStManuellKonto;
							Buchungsvorgang = true;
						}
						else if (KontoHaben is FiBuModul.Base.PersonKonto && KontoSoll.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
						{
							PersKonto = KontoHaben;
							Konto = (QStSchlüsselGwSt != null) ? (KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant ? QStSchlüsselGwSt.EinkaufsKonto : QStSchlüsselGwSt.VerkaufsKontozumBuchen) : QStGwStManuellKonto;
							Buchungsvorgang = true;
						}
						else if (KontoHaben is FiBuModul.Sachkonto.SachKonto && KontoSoll is FiBuModul.Sachkonto.SachKonto)
						{
							if (KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
							{
								Konto = (QStSchlüsselGwSt != null) ? QStSchlüsselGwSt.EinkaufsKonto : QStGwStManuellKonto;
								PersKonto = KontoHaben;
								Buchungsvorgang = true;
							}
							else if (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst && KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung)
							{
								Konto = (QStSchlüsselGwSt != null) ? QStSchlüsselGwSt.VerkaufsKonto : QStGwStManuellKonto;
								PersKonto = KontoSoll;
								Buchungsvorgang = true;
							}
						}
						if (Buchungsvorgang)
						{
							if (Ort != null || QStSchlüsselGwSt != null)
							{
								if (QStGwStBetrag != 0)
								{
									// The enclosing conditions already guarantee a key or Ort and
									// a non-zero amount, so Ortsname and OrtPK are always filled
									// in this section.
									Ortsname = " " + (Ort != null ? Ort.Ortsname : QStSchlüsselGwSt.Ortsbezeichnung);
									OrtPK = (Ort != null ? Ort.ID : QStSchlüsselGwSt.OrtID);
								}
							}
							buchungstext = Sprachtools.Translate("QSt GwSt aus ") + BuchungText + Ortsname;

							// The GwSt key may be null here in the manual case, and the manual
							// rate QStGwStSteuersatz is passed as the final argument.
							new Buchungsvorgang(this, Konto, PersKonto, QStGwStBetrag, kontoSeite,
								null, null, null, buchungstext, null, null,
								null, QStSchlüsselGwSt, OrtPK, QStGwStSteuersatz);
						}
					}
				}
			}
		}

		/// <summary>
		/// Quellensteuern ermitteln
		/// </summary>
		/// <param name="Betragsetzen"></param>
		/// <param name="SteuerschlüsselNeuSetzen"></param>
		public void QuellenSteuernErmitteln(bool Betragsetzen, bool SteuerschlüsselNeuSetzen)
		{
			//Quellensteuerschlüssel löschen, falls im Aufruf als True markiert
			if (SteuerschlüsselNeuSetzen)
			{
				// Passing false keeps the manual Ort, rate and account, so a manual Gemeindesteuer
				// survives re-selection of the keys.
				QuellensteuerLeeren(false);
			}
			// Both accounts must be set; otherwise the final branch clears everything, including
			// the manual GwSt data.
			if (KontoSoll != null && KontoHaben != null)
			{
				bool Lieferant = false;
				IGeschäftspartner Geschäftspartner = null;
				bool Übernehmen = false;

				//suchen ob Personenkonto vorhanden, geprüft wird hier auch noch, dass das andere Konto nicht vom Typ Geldkonto ist. Wenn ja, ablehnen ansonsten übernehmen
				if (KontoSoll is FiBuModul.Base.PersonKonto && KontoHaben.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
				{
					Geschäftspartner = KontoSoll as IGeschäftspartner;
					// The supplier flag is inverted when passed to the key lookup below, and it
					// also decides the purchase or sales account in QuellensteuerBuchen.
					Lieferant = KontoSoll.KontoArt == FiBuModul.Base.KontoArt.Lieferant;
					Übernehmen = true;
				}
				else if (KontoHaben is FiBuModul.Base.PersonKonto && KontoSoll.Funktion != FiBuModul.Base.KontoFunktion.Geldkonto)
				{
					Geschäftspartner = KontoHaben as IGeschäftspartner;
					Lieferant = KontoHaben.KontoArt == FiBuModul.Base.KontoArt.Lieferant;
					Übernehmen = true;
				}
				//suchen nach einer passenden Kontenkombination
				else if (!SteuerschlüsselNeuSetzen && KontoSoll is FiBuModul.Sachkonto.SachKonto && KontoHaben is FiBuModul.Sachkonto.SachKonto)
				{
					// This branch is only reachable when keys are not re-selected, because there
					// is no business partner to look them up from. The existing keys are kept and
					// only the amounts are recomputed.
					if ((KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.Vorst && KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung) || (KontoHaben.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst && KontoSoll.Funktion == FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung))
					{
						Übernehmen = true;
					}
				}

				if (Übernehmen)
				{
					if (SteuerschlüsselNeuSetzen)
					{
						//Quellensteuergewinnschlüssel setzen
						this.QStSchlüsselGewinn = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGewinn, Geschäftspartner, null, !Lieferant, fibuParameter);

						//Quellensteuermehrwertsteuerschlüssel setzen
						QStSchlüsselMwSt = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, Geschäftspartner, null, !Lieferant, fibuParameter);

						//Gemeindesteuerschlüssel setzen, falls kein Ort manuell angegeben ist
						if (Ort == null)
						{
							// The GwSt key lookup additionally gets the partner's address Ort and
							// the Ort of the Bearbeiter's branch office address.
							QStSchlüsselGwSt = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt, Geschäftspartner, null, !Lieferant, fibuParameter, Geschäftspartner.Anschrift.Ort, Bearbeiter.Niederlassunganschrift.Ort);
						}
						else
						{
							// With a manual Ort no GwSt key is kept; the amount is then computed
							// from QStGwStSteuersatz instead.
							QStSchlüsselGwSt = null;
						}
					}

					//Basisbetrag für MwSt, GeSt und GwSt-Schlüssel ermitteln
					decimal Betrag = new decimal();

					//Quellensteuer Gewinnsteuer
					this.Zahlbetrag = this.Betrag;
					// Zahlbetrag starts at Betrag and each tax amount is subtracted in turn.
					// Example: Betrag 1000, Gewinn 50, MwSt 20, GwSt 10 gives Zahlbetrag 920.
					if (QStSchlüsselGewinn != null)
					{
						// Each base amount is computed from the gross Betrag, not from the already
						// reduced Zahlbetrag. This makes the three taxes independent of each other
						// and of their order.
						Betrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(QStSchlüsselGewinn, this.Betrag, WindowsControlLibrary.Belege.BruttoNetto.Brutto, 0, 0, AktStSchl.Steuersatz, NachkommaStelle);
						QStGewinnBetrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(Betrag, QStSchlüsselGewinn);
						this.Zahlbetrag = this.Zahlbetrag - QStGewinnBetrag;
						Betrag = new decimal();
					}
					else
					{
						// A zero amount makes QuellensteuerBuchen skip this posting.
						QStGewinnBetrag = 0;
						Betrag = new decimal();
					}

					//Quellensteuer Mehrwertsteuer
					if (QStSchlüsselMwSt != null)
					{
						Betrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(QStSchlüsselMwSt, this.Betrag, WindowsControlLibrary.Belege.BruttoNetto.Brutto, 0, 0, AktStSchl.Steuersatz, NachkommaStelle);
						QStMwStBetrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(Betrag, QStSchlüsselMwSt);
						this.Zahlbetrag = this.Zahlbetrag - QStMwStBetrag;
						Betrag = new decimal();
					}
					else
					{
						QStMwStBetrag = 0;
						Betrag = new decimal();
					}

					//Quellensteuer Gemeindesteuer bzw. Gemeindesteuer manuell
					if (QStSchlüsselGwSt != null || Ort != null)
					{
						//Berechnung manuelle Gemeindesteuer
						if (Ort != null)
						{
							// A manual Ort takes precedence over a GwSt key. Such a key can still
							// remain here when keys were not re-selected.
							Betrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.BasisbetragAusgebenManuell(this.Betrag, AktStSchl.Steuersatz, NachkommaStelle);
							QStGwStBetrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.SteuerbetragausgebenManuell(Betrag, QStGwStSteuersatz);
						}
						//normale Berechnung
						else
						{
							Betrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(QStSchlüsselGwSt, this.Betrag, WindowsControlLibrary.Belege.BruttoNetto.Brutto, 0, 0, AktStSchl.Steuersatz, NachkommaStelle);
							QStGwStBetrag = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(Betrag, QStSchlüsselGwSt);
						}

						this.Zahlbetrag = Zahlbetrag - QStGwStBetrag;
						Betrag = new decimal();
					}
					else
					{
						QStGwStBetrag = 0;
						Betrag = new decimal();
					}

					if (Betragsetzen)
					{
						// Betrag is overwritten with the net payment amount. A later call then
						// uses this reduced value as the base for every tax.
						this.Betrag = this.Zahlbetrag;
					}
				}
				else
				{
					// Neither a person account nor a qualifying Sachkonto pair was found, so keys,
					// amounts and the manual GwSt data are all cleared.
					QuellensteuerLeeren(true);
				}
			}
			else if (KontoSoll == null || KontoHaben == null)
			{
				// This condition is always true here; it is the complement of the check above.
				QuellensteuerLeeren(true);
			}
		}

		/// <summary>
		/// Quellensteuer leeren
		/// </summary>
		/// <param name="QStGwStManuell"></param>
		public void QuellensteuerLeeren(bool QStGwStManuell)
		{
			// Zahlbetrag is reset to 0, not to Betrag, so callers reading it after a reset see
			// zero.
			this.QStMwStBetrag = 0;
			this.QStGwStBetrag = 0;
			this.QStGewinnBetrag = 0;
			this.QStSchlüsselGewinn = null;
			this.QStSchlüsselMwSt = null;
			this.QStSchlüsselGwSt = null;
			this.Zahlbetrag = 0;

			// The manual Gemeindesteuer fields are only dropped when requested, so key
			// re-selection can preserve them.
			if (QStGwStManuell)
			{
				this.Ort = null;
				this.QStGwStSteuersatz = 0;
				this.QStGwStManuellKonto = null;
			}
		}

		/// <summary>
		/// Versucht, die Buchung in den Bearbeitungsmodus zu versetzen, und lädt sie bei Erfolg neu.
		/// </summary>
		/// <returns></returns>
		public bool QueryEditmode()
		{
			try
			{
				// The row is reloaded after the edit lock is granted, so editing starts from the
				// stored values rather than stale ones.
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
			{
				// A lock held by someone else surfaces as an ApplicationException naming that
				// user.
				throw new ApplicationException(Sprachtools.Translate("Diese Buchung kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", ex.User.VollName));
			}
		}

		/// <summary>
		/// Saldenvortrag
		/// </summary>
		/// <returns></returns>
		public bool SaldenvortragsBuchung()
		{
			try
			{
				// Posting, Buchungsvorgänge, open item and carry-forward all run in one
				// transaction. A failed consistency check below therefore undoes every step.
				dbConn.BeginTransaction_OBSOLETE();

				BuchungVerbuchen();
				BuchungsvorgängeBuchen();

				OPVerbuchen();

				Vortragsbuchung.VortragsBuchungManuell(this, AktPeriode.Geschäftsjahr, fibuParameter);

				// The consistency checks run before the commit, so an unbalanced posting is never
				// stored.
				if (!this.KonsistenzPrüfungSumme())
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(KonsistenzWarnung_Summe);
				}
				if (!this.KonsistenzPrüfungOPSumme())
				{
					throw new DatabaseLibrary.Base.ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
				}

				dbConn.Commit_OBSOLETE();
				// The flags are cleared only after a successful commit.
				modified = false;
				isnew = false;
				return true;
			}
			catch (ApplicationException ex)
			{
				dbConn.Rollback_OBSOLETE();
				// Application errors are rewrapped with a translated prefix; any other exception
				// is rethrown after the rollback.
				throw new ApplicationException(Sprachtools.Translate("Fehler in der Buchung aufgetreten!\n{0}", ex.Message));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		/// <summary>
		/// Speichert die Änderungen der Buchung samt ihrer Buchungsvorgänge und offenen Posten.
		/// </summary>
		public virtual void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// Only these header fields are written; amount and accounts are not updated by
				// this method.
				dbConn.UpdateValues("buchung", "BuchungID=" + this.ID, new Parameter() { Name = "dateBelegdatum", Value = this.Belegdatum },
					new Parameter() { Name = "dateLeistungsDatum", Value = this.LeistungsDatum },
					new Parameter() { Name = "dateStornierung", Value = this.StornoDatum },
					new Parameter() { Name = "bStorniert", Value = this.Storniert },
					new Parameter("StornierungsUrBuchungID", DatabaseLibrary.DbConnection.NullsafeInt(StornierungsUrBuchungID)),
					new Parameter() { Name = "aBuchungText", Value = this.BuchungText },
					new Parameter("aFakturaNotizen", DatabaseLibrary.DbConnection.NullsafeString(Fakturahinweis)),
					new Parameter() { Name = "aBelegnr1", Value = this.Belegnummer1 },
					new Parameter() { Name = "aBelegnr2", Value = this.Belegnummer2 },
					new Parameter() { Name = "DatevSteuerschluessel", Value = this.DatevSchl },
					new Parameter() { Name = "bDatevAktiv", Value = this.DatevAktiv },
					new Parameter("KassenbelegID", DatabaseLibrary.DbConnection.NullsafeInt(KassenbelegID)));

				// Each stored Buchungsvorgang of this Buchung is reloaded by ID and saved again
				// with the current BuchungText.
				foreach (string buchvorgang in dbConn.getSingleColumn("SELECT BuchungvorgangID FROM buchungsvorgang WHERE BuchungID=" + this.ID))
				{
					var fiBuModul = new Buchungsvorgang(this.user, int.Parse(buchvorgang), 0, 0);
					fiBuModul.SpeichernKorrektur(BuchungText);
				}
				// The open items belonging to this Buchung are likewise reloaded and saved as
				// corrections in the same transaction.
				foreach (string opPosten in dbConn.getSingleColumn("SELECT opID FROM offene_posten WHERE BuchungID=" + this.ID))
				{
					var fiBuModul = new OffenePosten(this.user, int.Parse(opPosten));
					fiBuModul.SpeichernKorrektur();
				}

				isnew = false;
				modified = false;

				// The row version is updated inside the transaction, so a rollback also discards
				// it.
				rowVersionInfo.Modify();

				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}

		}

		/// <summary>
		/// Stores only the EU posting link of this Buchung in its own transaction and then clears
		/// the modified and new flags.
		/// </summary>
		public void SaveEULieferung()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// NullSafeID decides what is written for an unset euBuchungID.
				dbConn.UpdateValues("buchung", "BuchungID=" + this.ID, new Parameter() { Name = "EUBuchungID", Value = DatabaseLibrary.DbTools.NullSafeID(euBuchungID) });

				modified = false;

				isnew = false;
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		/// <summary>
		/// Spezielle Methode zum Speichern von Zahlungsbuchungen.
		/// </summary>
		public void SaveOP()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Only the payment and open-item links are written, and the modified flag is left
				// unchanged.
				dbConn.UpdateValues("buchung", "BuchungID=" + this.ID, new DatabaseLibrary.Parameter("ZahlungID", DatabaseLibrary.DbTools.NullSafeID(this.ZahlungID)), new DatabaseLibrary.Parameter("OPBuchungID", DatabaseLibrary.DbTools.NullSafeID(this.OPBuchungID)));
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				dbConn.Rollback_OBSOLETE();
				// The bare throw rethrows the original exception after the rollback.
				throw;
			}
		}
		/// <summary>
		/// Zum Speichern der Skontoerhaltung aus Zahlungsausgleich
		/// </summary>
		public void SaveSkonto()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Writes only the Skonto amount, in its own transaction.
				dbConn.UpdateValues("buchung", "BuchungID=" + this.ID, new DatabaseLibrary.Parameter("fpSkonto", SkontoBetrag));
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

        //Datev-Berichtigung (zum nachbuchen, falls bemerkt wird, dass eine Standardbuchung/OP-Buchung nicht geändert werden darf)
        public void SetNotModified()
        {
            // Clears the modified flag without saving, so pending changes are no longer flagged as
            // modified.
            modified = false;
        }

        public void SetModified()
        {
            // Marks the Buchung as modified without changing any data.
            modified = true;
        }
    }
}
