/*
 * Posts a finished sales or purchase document (Beleg) into the ledger as one Standardbuchung, with
 * its line items (Buchungsvorgänge), an open item, withholding-tax lines and an optional follow-up
 * tax posting. VerbuchenEinzelbeleg drives a fixed sequence inside one database transaction. It
 * first groups the positions, then settles the collective account (Sammelkonto) and the Skonto tax
 * key, and writes the header with BuchungsKopfVerbuchen. Next it posts the lines with
 * BuchenEinzeln or BuchenZusammengefasst, each of which ends by creating the open item. Last come
 * the withholding-tax lines and Folgebuchung. Most working state lives in instance fields that
 * these steps set and read in turn, so the methods rely on being called in this order. A
 * Stornobuchung passed to the constructor switches every step into reversal mode, which swaps
 * debit and credit sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Daten;
using Daten.Basis.Dms;
using Daten.Rewe;
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using ReWeModul.Buchung.Data;
using ReWeModul.Kassenbuch;
using ReWeModul.Sitzung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Belege.Zugferd;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;

namespace BelegVerbuchen
{
	/// <summary>
	/// Keeps per-Beleg state in fields, so one instance posts one Beleg at a time;
	/// VerbuchenBelegListe reuses it for each Beleg in sequence.
	/// </summary>
	public class BelegBuchung : IBelegBuchung
	{
		private DbConnection dbConn;
		private User user;
		IBeleg aktBeleg;

		/// <summary>
		/// Header posting built by BuchungsKopfVerbuchen; every Buchungsvorgang created here is
		/// attached to it. In reversal mode this is the same object as stornobuchung.
		/// </summary>
		Standardbuchung aktBuchung;
		/// <summary>
		/// When not null, the instance works in reversal mode (see Stornomodus), and the reversal's
		/// predecessor supplies the Sammelkonto and Skonto key when the positions disagree.
		/// </summary>
		Standardbuchung stornobuchung;
		/// <summary>
		/// Open item created by OPzuBelegVerbuchen at the end of either posting method;
		/// FolgebuchungOP reads its numbers and ID.
		/// </summary>
		OffenePosten aktOffenerPosten;
		/// <summary>
		/// Groups of positions that share an account, tax key, Kostenstelle and Kostenträger,
		/// rebuilt for each Beleg by ArtikelzuBuchungListe.
		/// </summary>
		List<Zuordnung> BuchungListe = new List<Zuordnung>();
		IEcoDmsClient dmsClient;

		/// <summary>
		/// Partner account, posting account and Sammelkonto, all set before the line postings;
		/// KontenSperren reads all three, so they must be assigned before it runs.
		/// </summary>
		IKontoInterface Personkonto;
		IKontoInterface BuchungKonto;
		IKontoInterface sammelkonto;
		/// <summary>
		/// Tax key whose SkontoKonto is locked and handed to the open item; chosen in
		/// VerbuchenEinzelbeleg from the positions or from a dialog.
		/// </summary>
		Steuerschlüssel skontosteuerschlüssel;
		FiBuParameter aktParameter;
		/// <summary>
		/// Withholding-tax postings keyed by string, loaded by ArtikelzuBuchungListe and posted by
		/// QuellensteuerBuchen, then cleared after each Beleg.
		/// </summary>
		Dictionary<string, Quellsteuerzuordnung> quellensteuerkontozuordnung;
		/// <summary>
		/// Current debit/credit side, shared state read by BuchungsvorgängeErstellen; the posting
		/// methods change it before each call and sometimes leave it changed for later calls.
		/// </summary>
		KontoSeite kontoSeite;
		Sitzung aktSitzung;
		WaWiEinrichtung we;
		/// <summary>
		/// Set to true by ArtikelzuBuchungListe when any position carries a GwSt withholding key;
		/// it forces position-by-position posting and is reset after each Beleg.
		/// </summary>
		bool splittungnachOrt = false;

		/// <summary>
		/// Withholding-tax totals for the current Beleg, zeroed before and after each Beleg and
		/// filled by ArtikelzuBuchungListe; the header amount, open item amount and difference
		/// checks all subtract qStgesamtbetrag.
		/// </summary>
		decimal qStgesamtbetrag = 0;
		decimal qStGewinnBetrag = 0;
		decimal qStGwStBetrag = 0;
		decimal qStMwStBetrag = 0;

		/// <summary>
		/// Collects error texts from VerbuchenBelegListe. It is set to an empty string only once
		/// the FiBu parameters have loaded, so it stays null if the constructor reported a failure.
		/// </summary>
		public string Fehler;

		/// <summary>
		/// Takes the database connection from the user. A missing DMS client is taken from the
		/// VerweisManager factory, and loading the FiBu parameters failing with
		/// ApplicationException is reported by message rather than thrown.
		/// </summary>
		public BelegBuchung(User User, WaWiEinrichtung WE, Standardbuchung Stornobuchung = null, IEcoDmsClient DmsClient = null)
		{
			this.user = User;
			this.dbConn = user.Datenbankverbindung;
			this.stornobuchung = Stornobuchung;
			we = WE;

			dmsClient = DmsClient ?? Daten.Wawi.VerweisManager.Instanz.ErstelleEcoDmsClient();

			try
			{
				aktParameter = FiBuParameter.GetFibuParameter(User);
				Fehler = "";
			}
			catch (ApplicationException aex)
			{
				Daten.VerweisManager.SendMessage(aex.Message, Sprachtools.S_Achtung);
			}
		}

		/// <summary>
		/// Read-only access to the DMS client in use and to the open item of the last posted Beleg.
		/// </summary>
		public IEcoDmsClient DmsClient { get { return dmsClient; } }
		public OffenePosten AktOffenerPosten { get { return aktOffenerPosten; } }
		public Sitzung AktSitzung
		{
			get { return aktSitzung; }
			set { aktSitzung = value; }
		}
		/// <summary>
		/// Reversal mode is derived solely from whether a Stornobuchung was passed in; it is fixed
		/// for the instance's lifetime.
		/// </summary>
		public bool Stornomodus { get { return stornobuchung != null; } }

		/// <summary>
		/// Posts each non-empty position separately. Every position gets a partner line and a
		/// Sammelkonto line at its gross value less withholding tax, a net line on its account, and
		/// a tax line. After that, rounding gaps between per-position values and the Beleg's totals
		/// are closed with balancing lines. Requires that BuchungsKopfVerbuchen has already run and
		/// that each position's tax key is one of the Beleg's three keys.
		/// </summary>
		public void BuchenEinzeln()
		{
			// Multi-row locker filled by KontenSperren and released in the finally block when MRL
			// is in use.
			MRL_Person_Sachkonto MRL_psk = new MRL_Person_Sachkonto(user);
			try
			{
				bool einkauf = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp);
				decimal gesamtbetrag = 0;
				Steuerschlüssel st = null;
				int i;
				// Per tax-key slot: converted net total of the Beleg minus the sum of per-position
				// converted nets, i.e. the rounding gap caused by converting positions one by one.
				decimal[] steuerdifferenz = new decimal[3];
				// colAusgleich collects, per tax key ID, the tax computed position by position,
				// from which the Beleg's stated tax is later subtracted; colNetto sums converted
				// nets per key.
				Dictionary<int, decimal> colAusgleich = new Dictionary<int, decimal>(3);
				Dictionary<int, decimal> colNetto = new Dictionary<int, decimal>(3);
				Dictionary<int, decimal> NettoWerte = new Dictionary<int, decimal>(3);
				Dictionary<int, decimal> colSteuern = new Dictionary<int, decimal>(3);

				// Must run before the dictionaries are read: it seeds colNetto, colSteuern and
				// NettoWerte with one entry per Beleg tax key and locks every account that will be
				// posted.
				KontenSperren(ref MRL_psk, ref colNetto, ref colSteuern, ref NettoWerte);

				KontoSeiteSetzen();

				// Only keys present on the Beleg get a balancing slot; a position whose key is
				// missing here makes the later indexer throw.
				for (i = 0; i < 3; i++)
				{
					if (aktBeleg.Steuerschlüssel[i] != null) colAusgleich.Add(aktBeleg.Steuerschlüssel[i].ID, 0);
				}

				// NettoWerte holds raw net sums in Beleg currency; converting the total once gives
				// the reference against which the per-position conversions are compared.
				for (i = 0; i < 3; i++)
				{
					st = aktBeleg.Steuerschlüssel[i];
					if (st != null)
					{
						decimal u = NettoWerte[st.ID];
						decimal ux = aktBeleg.Wert_BW2MW(u, 2);
						steuerdifferenz[i] = ux;
					}
				}

				decimal bruttobetrag = 0;
				// bruttobetrag sums per-position gross values and gesamtbetrag sums nets plus
				// posted taxes; both are compared with the header amount after the loop.
				foreach (IArtikelPosition pos in aktBeleg.ArtikelPositionen)
				{
					// Comment lines, blank lines and zero-priced positions produce no postings.
					if (pos.PositionsTyp == PositionsTyp.Kommentar || pos.PositionsTyp == PositionsTyp.Leerzeile || pos.GesamtPreis == 0)
						continue;

					// Document discount and energy surcharge are percentages applied to every
					// position, e.g. 10 % discount and 2 % surcharge give 0.9 × 1.02 = 0.918, so a
					// net of 100 becomes 91.80.
					decimal rabatt = 1 - aktBeleg.BelegRabatt / 100;
					decimal energie = 1 + aktBeleg.EnergiekostenZuschlag / 100;

					decimal bruttowert;
					// For net-priced Belege the gross comes from adding tax to the rounded
					// converted net; for gross-priced ones the position's gross is converted
					// directly, each rounded to two places.
					if (aktBeleg.BruttoNetto == BruttoNetto.Netto)
					{
						bruttowert = FMath.Round(FMath.NettoSteuernAufschlagen(FMath.Round(aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 10), 2), pos.Steuerschlüssel.Steuersatz), 2);
					}
					else
					{
						bruttowert = FMath.Round(aktBeleg.Wert_BW2MW(pos.GesamtPreisBrutto * rabatt * energie, 10), 2);
					}

					decimal netto = aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2);

					st = pos.Steuerschlüssel;

					// Tax is the rounded taxed amount minus the net, e.g. a net of 91.80 whose
					// taxed value rounds to 109.24 gives 17.44; a missing key counts as a zero
					// rate.
					decimal steuer = FMath.Round(FMath.NettoSteuernAufschlagen(netto, pos.Steuerschlüssel == null ? 0 : pos.Steuerschlüssel.Steuersatz)) - netto;

					// Accumulates the per-position tax so it can later be compared with the
					// Beleg's stated tax for the same key.
					colAusgleich[st.ID] += steuer;

					IKontoInterface kto = null;
					if (pos.FiBuKonto == null) //gibt es keine (für die Position) festgelegte Buchungskontonr
                                                    //dann nehme das Konto des STschl
					{
						if (einkauf) { kto = st.Kostenkonto; } else { kto = st.Erlöskonto; }
					}
					else { kto = pos.FiBuKonto; } // ansonsten das der Position

					// Partner and Sammelkonto lines use the side opposite to the account lines:
					// credit for incoming invoices, purchase pro formas and sales credit notes,
					// debit otherwise, each flipped again in reversal mode.
					kontoSeite = (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK) ? KontoSeite.Haben : KontoSeite.Soll;
					kontoSeite = KontoSeiteSetzenStornobuchung();

					// The same gross less withholding tax is written twice, once against the
					// partner account and once against the Sammelkonto.
					BuchungsvorgängeErstellen(Personkonto, kto, aktBuchung, null, null, pos.Steuerschlüssel, bruttowert - pos.QStGesamtBetrag, aktBuchung.BuchungText + Sprachtools.Translate(", Pos {0}", pos.BelegPositionsNummer), 0);
					BuchungsvorgängeErstellen(sammelkonto, kto, aktBuchung, null, null, pos.Steuerschlüssel, bruttowert - pos.QStGesamtBetrag, aktBuchung.BuchungText + Sprachtools.Translate(", Pos {0}", pos.BelegPositionsNummer), 0);
					// Restores the account side for the net and tax lines that follow.
					KontoSeiteSetzen();
					// The net line carries the position's Kostenstelle, Kostenträger and location
					// ID; the location name, when present, is appended to the text.
					BuchungsvorgängeErstellen(kto, Personkonto, aktBuchung, pos.Kostenstelle, pos.Kostenträger, st, netto, aktBuchung.BuchungText + (string.IsNullOrEmpty(pos.OrtName) ? "" : " " + pos.OrtName) + Sprachtools.Translate(", Pos {0}", pos.BelegPositionsNummer), pos.OrtID);
					bruttobetrag += bruttowert;
					// The net is recomputed with the same formula as netto, so gesamtbetrag and
					// colNetto match the posted net lines.
					gesamtbetrag += aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2);
					colNetto[st.ID] += aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2);
					// Cost-centre turnover is booked on the debit column for purchases and the
					// credit column for sales; the account is cast to SachKonto, so position and
					// key accounts must be ledger accounts.
					if (pos.Kostenstelle != null)
					{
						Kostenstelle kst = pos.Kostenstelle;
						if (einkauf)
							kst.UmsatzBuchen((SachKonto)kto, aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2), 0, aktBuchung.AktPeriode);
						else
							kst.UmsatzBuchen((SachKonto)kto, 0, aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2), aktBuchung.AktPeriode);
					}

					if (pos.Kostenträger != null)
					{
						Kostenstelle ktr = pos.Kostenträger;
						if (einkauf)
							ktr.UmsatzBuchen((SachKonto)kto, aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2), 0, aktBuchung.AktPeriode);
						else
							ktr.UmsatzBuchen((SachKonto)kto, 0, aktBeleg.Wert_BW2MW(pos.GesamtPreisNetto * rabatt * energie, 2), aktBuchung.AktPeriode);
					}

					// Tax is posted only when the position itself carries a nonzero tax amount;
					// only then is it added to gesamtbetrag.
					st = pos.Steuerschlüssel;
					if (st != null)
						if (pos.Steuerbetrag != 0)
						{
							if (einkauf)
							{
								BuchungsvorgängeErstellen(st.VstKonto, Personkonto, aktBuchung, null, null, st, steuer, Sprachtools.Translate("VSt.aus ") + aktBuchung.BuchungText + (string.IsNullOrEmpty(pos.OrtName) ? "" : " " + pos.OrtName) + Sprachtools.Translate(", Pos {0}", pos.BelegPositionsNummer), pos.OrtID);
							}
							else
							{
								BuchungsvorgängeErstellen(st.MwStKonto, Personkonto, aktBuchung, null, null, st, steuer, Sprachtools.Translate("MwSt.aus ") + aktBuchung.BuchungText + (string.IsNullOrEmpty(pos.OrtName) ? "" : " " + pos.OrtName) + Sprachtools.Translate(", Pos {0}", pos.BelegPositionsNummer), pos.OrtID);
							}
							gesamtbetrag += steuer;
						}
				}

				// Turns steuerdifferenz into the conversion gap per slot and reduces colAusgleich
				// by the Beleg's stated tax, leaving only the per-position rounding excess.
				for (i = 0; i < aktBeleg.Steuerschlüssel.Length; i++)
				{
					st = aktBeleg.Steuerschlüssel[i];
					if (st != null)
					{
						steuerdifferenz[i] -= colNetto[st.ID];
						if (aktBeleg.SteuerschlüsselSteuerBetrag[i] != 0)
						{
							colAusgleich[st.ID] -= aktBeleg.SteuerschlüsselSteuerBetrag[i];
						}
					}
				}

				// diff is what the header amount still lacks after the posted nets and taxes;
				// originaldiff compares the header with the summed per-position gross values.
				gesamtbetrag -= qStgesamtbetrag;
				decimal diff = aktBuchung.Betrag - gesamtbetrag;
				decimal originaldiff = aktBuchung.Betrag - bruttobetrag;

				// For each key whose per-position tax differs from the stated tax, the absolute
				// gap is posted to the input or output tax account as a balancing line.
				foreach (int stid in colAusgleich.Keys)
				{
					st = null;
					if (colAusgleich[stid] != 0)
					{
						KontoSeite vorseite = kontoSeite;
						// Picks debit when the reversal-adjusted current side is credit and the
						// gap is positive, or debit and the gap negative; otherwise credit. The
						// result is then flipped again in reversal mode.
						kontoSeite = (KontoSeiteSetzenStornobuchung(vorseite) == KontoSeite.Haben && colAusgleich[stid] > 0 || KontoSeiteSetzenStornobuchung(vorseite) == KontoSeite.Soll && colAusgleich[stid] < 0) ? KontoSeite.Soll : KontoSeite.Haben;
						kontoSeite = KontoSeiteSetzenStornobuchung();

						// Looks up the Beleg key with this ID. If no slot matches, st ends as the
						// last slot's value, which may be null.
						for (i = 0; i < aktBeleg.Steuerschlüssel.Length; i++)
						{
							st = aktBeleg.Steuerschlüssel[i];
							if (aktBeleg.Steuerschlüssel[i] != null && aktBeleg.Steuerschlüssel[i].ID == stid)
							{
								st = aktBeleg.Steuerschlüssel[i];
								break;
							}
						}
						if (st != null)
						{
							BuchungsvorgängeErstellen(einkauf ? st.VstKonto : st.MwStKonto, Personkonto, aktBuchung, null, null, st, Math.Abs(colAusgleich[stid]), (einkauf ? Sprachtools.Translate("VSt.aus ") : Sprachtools.Translate("MwSt.aus ")) + aktBuchung.BuchungText + Sprachtools.Translate(" [Ausgleich]"), 0);
							// The balancing tax line changes what the header still lacks, so diff
							// is adjusted by the signed gap.
							diff += colAusgleich[stid];
						}
						// Restores the side saved before the balancing line so later lines are
						// unaffected.
						kontoSeite = vorseite;
					}
				}

				// A gross gap of more than half a cent is corrected by KorrekturBuchungssatz, e.g.
				// a header of 119.00 against positions summing to 118.99 posts 0.01.
				if (Math.Abs(originaldiff) > 0.005m)
				{
					KorrekturBuchungssatz(originaldiff);
				}

				// Conversion gaps are posted to a key's cost or revenue account only if adding the
				// gap to that key's net still reproduces the stated tax when rounded; each posting
				// reduces diff, and the loop stops once diff is zero.
				if (diff != 0)
				{
					for (i = 0; i < steuerdifferenz.Length; i++)
					{
						st = aktBeleg.Steuerschlüssel[i];
						if (steuerdifferenz[i] != 0)
						{
							if (FMath.Round((colNetto[st.ID] + steuerdifferenz[i]) * (st.Steuersatz / 100), 2) == colSteuern[st.ID])
							{
								if (steuerdifferenz[i] < 0)
								{
									// A negative gap flips the shared side, and the flip stays in
									// effect for later lines.
									kontoSeite = (kontoSeite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
								}
								BuchungsvorgängeErstellen((einkauf) ? st.Kostenkonto : st.Erlöskonto, Personkonto, aktBuchung, null, null, st, Math.Abs(steuerdifferenz[i]), aktBuchung.BuchungText + Sprachtools.Translate(" [Korr.]"), 0);
								diff -= steuerdifferenz[i];
								if (diff == 0) break;
							}
						}
					}
				}

				// Whatever difference is left is posted on BuchungKonto as a final balancing line,
				// with the side flipped for a negative amount.
				if (diff != 0)
				{
					if (diff < 0)
					{
						kontoSeite = (kontoSeite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
					}
					BuchungsvorgängeErstellen(BuchungKonto, Personkonto, aktBuchung, null, null, aktBuchung.AktStSchl, Math.Abs(diff), aktBuchung.BuchungText + Sprachtools.Translate(" [Ausgleich]"), 0);
				}

				// The open item is created only after all lines exist, because OffenePosten
				// receives the finished header posting.
				OPzuBelegVerbuchen();
				return;
			}
			catch (ApplicationException aex)
			{
				throw aex;
			}
			finally
			{
				// Releases the locks taken by KontenSperren whether posting succeeded or not.
				if (MRL_Base.MRLVerwenden)
					MRL_psk.LeaveEditMode();
			}
		}

		/// <summary>
		/// Posts one set of lines per Zuordnung group rather than per position. Next, tax lines for
		/// each Beleg key use the Beleg's stated tax amounts. Finally, any remaining difference to
		/// the header amount is distributed by a bounded search over cent adjustments. Requires
		/// BuchungsKopfVerbuchen to have run.
		/// </summary>
		public void BuchenZusammengefasst()
		{
			MRL_Person_Sachkonto MRL_psk = new MRL_Person_Sachkonto(user);

			try
			{

				if (BuchungListe != null)
				{
					Steuerschlüssel st;
					Dictionary<int, decimal> colNetto = new Dictionary<int, decimal>(3);
					Dictionary<int, decimal> NettoWerte = new Dictionary<int, decimal>(3);
					Dictionary<int, decimal> colSteuern = new Dictionary<int, decimal>(3);

					bool einkauf = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp);

					KontenSperren(ref MRL_psk, ref colNetto, ref colSteuern, ref NettoWerte);

					KontoSeiteSetzen();

					decimal gesamtbetrag = 0;

					decimal[] steuerdifferenz = new decimal[3];
					BuchungPeriode AktPeriode = aktBuchung.AktPeriode;
					if (Mandant.Current.Währung.ID != aktBeleg.Währung.ID)
					{
						decimal currency = aktBeleg.Kurs;

						for (int i = 0; i < 3; i++)
						{
							st = aktBeleg.Steuerschlüssel[i];
							if (st != null)
							{
								decimal u = NettoWerte[st.ID];
								decimal ux = aktBeleg.Wert_BW2MW(u, 2);
								decimal g = FMath.Round(FMath.NettoSteuernAufschlagen(u, st.Steuersatz));
								decimal gx = FMath.Round(FMath.NettoSteuernAufschlagen(ux, st.Steuersatz));
								decimal g3 = Math.Round(g / currency, 2);
								steuerdifferenz[i] = g3 - gx;
							}
						}
					}

					// Sums net plus tax of each group; compared below with the Beleg's gross total
					// to detect a missing cent.
					decimal bruttobetrag = new decimal(0.00);

					// Each group yields a partner line, a Sammelkonto line (both gross less
					// withholding tax) and a net line with cost-centre data, all sharing a text
					// that names the group's position count.
					foreach (Zuordnung z in BuchungListe)
					{
						string bt = aktBuchung.BuchungText + " " + z.ArtikelListe.Count + Sprachtools.Translate(" Pos.");
						kontoSeite = (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK) ? KontoSeite.Haben : KontoSeite.Soll;
						kontoSeite = KontoSeiteSetzenStornobuchung();
						BuchungsvorgängeErstellen(Personkonto, z.FiBuKonto, aktBuchung, null, null, z.Steuerschlüssel, z.GesamtBruttoWert - z.GesamtQStWert, bt, 0);
						BuchungsvorgängeErstellen(sammelkonto, z.FiBuKonto, aktBuchung, null, null, z.Steuerschlüssel, z.GesamtBruttoWert - z.GesamtQStWert, bt, 0);
						KontoSeiteSetzen();
						BuchungsvorgängeErstellen(z.FiBuKonto, Personkonto, aktBuchung, z.Kostenstelle, z.Kostenträger, z.Steuerschlüssel, z.GesamtNettoWert, bt, 0);
						colNetto[z.Steuerschlüssel.ID] += z.GesamtNettoWert;
						gesamtbetrag += z.GesamtNettoWert;
						bruttobetrag += z.GesamtNettoWert + z.SteuerBetrag;
						if (z.Kostenstelle != null)
						{
							Kostenstelle kst = z.Kostenstelle;
							if (einkauf)
								kst.UmsatzBuchen((SachKonto)z.FiBuKonto, z.GesamtNettoWert, 0, AktPeriode);
							else
								kst.UmsatzBuchen((SachKonto)z.FiBuKonto, 0, z.GesamtNettoWert, AktPeriode);
						}

						if (z.Kostenträger != null)
						{
							Kostenstelle ktr = z.Kostenträger;
							if (einkauf)
								ktr.UmsatzBuchen((SachKonto)z.FiBuKonto, z.GesamtNettoWert, 0, AktPeriode);
							else
								ktr.UmsatzBuchen((SachKonto)z.FiBuKonto, 0, z.GesamtNettoWert, AktPeriode);
						}
					}

					//Prozess zum fehlenden Cent
					decimal diffe = aktBeleg.BruttoGesamtWert - bruttobetrag;
					// Posts the gap through KorrekturBuchungssatz when it exceeds half a cent,
					// e.g. a gross total of 238.01 against group sums of 238.00.
					if (Math.Abs(diffe) > 0.005m)
					{
						KorrekturBuchungssatz(diffe);
					}

					// Tax lines use the Beleg's own per-key tax amounts, not amounts recomputed
					// from the groups.
					for (int i = 0; i < aktBeleg.Steuerschlüssel.Length; i++)
					{
						st = aktBeleg.Steuerschlüssel[i];
						if (st != null)
							if (aktBeleg.SteuerschlüsselSteuerBetrag[i] != 0)
							{
								if (einkauf)
								{
									BuchungsvorgängeErstellen(st.VstKonto, Personkonto, aktBuchung, null, null, st, aktBeleg.SteuerschlüsselSteuerBetrag[i], Sprachtools.Translate("VSt.aus ") + aktBuchung.BuchungText, 0);
								}
								else
								{
									BuchungsvorgängeErstellen(st.MwStKonto, Personkonto, aktBuchung, null, null, st, aktBeleg.SteuerschlüsselSteuerBetrag[i], Sprachtools.Translate("MwSt.aus ") + aktBuchung.BuchungText, 0);
								}
								gesamtbetrag += aktBeleg.SteuerschlüsselSteuerBetrag[i];
							}
					}

					// diff is the gap between the header amount and the posted nets plus taxes,
					// both net of withholding tax.
					gesamtbetrag -= qStgesamtbetrag;
					decimal diff = aktBuchung.Betrag - gesamtbetrag;

					decimal rest = 0;
					if (diff != 0)
					{
						// Runs at most ten passes. Each pass tries to post diff as a correction on
						// the first key whose rounded tax on (net + diff) still equals its stated
						// tax. If none fits, one cent moves from diff into rest and the pass
						// repeats; after a successful match, rest becomes the next diff. Example:
						// diff 0.03 with no fitting key gives diff 0.02/rest 0.01, then 0.01/0.02,
						// then stops, and 0.03 goes to BuchungKonto.
						for (int durchgang = 0; durchgang < 10; durchgang++)
						{
							for (int i = 0; i < 3; i++)
							{
								st = aktBeleg.Steuerschlüssel[i];
								if (st != null)
								{
									// Only a correction that leaves the stated tax for the key
									// unchanged after rounding is posted on that key's cost or
									// revenue account.
									if (FMath.Round((colNetto[st.ID] + diff) * (st.Steuersatz / 100), 2) == colSteuern[st.ID])
									{
										if (diff < 0)
										{
											kontoSeite = (kontoSeite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
										}
										BuchungsvorgängeErstellen((einkauf) ? st.Kostenkonto : st.Erlöskonto, Personkonto, aktBuchung, null, null, st, Math.Abs(diff), aktBuchung.BuchungText + Sprachtools.Translate(" [Korr.]"), 0);
										// The accepted amount raises colNetto, so later passes
										// test against the corrected net.
										colNetto[st.ID] += diff;
										diff = 0;
										break;
									}
								}
							}
							// Cents move into rest only while diff exceeds one cent in absolute
							// value; at a cent or less the search ends.
							if (diff != 0)
							{
								if (diff > 0.01m)
								{
									diff -= 0.01m;
									rest += 0.01m;
								}
								else if (diff < -0.01m)
								{
									diff += 0.01m;
									rest -= 0.01m;
								}
								else
								{
									break;
								}
							}
							else
							{
								// After a successful match, an empty rest ends the search;
								// otherwise rest is retried as the new diff.
								if (rest == 0) { break; }
								diff = rest;
								rest = 0;
							}
						}
					}

					// Unmatched cents are merged back and posted as one balancing line on
					// BuchungKonto.
					diff += rest;
					if (diff != 0)
					{
						if (diff < 0)
						{
							kontoSeite = (kontoSeite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
						}
						BuchungsvorgängeErstellen(BuchungKonto, Personkonto, aktBuchung, null, null, aktBuchung.AktStSchl, Math.Abs(diff), aktBuchung.BuchungText + Sprachtools.Translate(" [Ausgleich]"), 0);
					}
				}

				OPzuBelegVerbuchen();
				return;
			}
			catch (ApplicationException aex)
			{
				throw aex;
			}
			finally
			{
				if (MRL_Base.MRLVerwenden)
					MRL_psk.LeaveEditMode();
			}
		}

		/// <summary>
		/// Builds and saves the header posting: text, amounts, currency, up to three tax slots, the
		/// posting account and debit/credit accounts. It then triggers the carry-forward posting
		/// for the period's fiscal year. In reversal mode it reuses the Stornobuchung object and
		/// keeps its session and text.
		/// </summary>
		public void BuchungsKopfVerbuchen()
		{
			try
			{
				bool einkauf = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp);
				string belegnr = (einkauf) ? aktBeleg.BelegNummer2 : aktBeleg.BelegNummer.ToString();
				aktBuchung = new Standardbuchung(user);

				// In reversal mode the freshly created Standardbuchung is discarded in favour of
				// the given reversal.
				if (Stornomodus)
				{
					aktSitzung = stornobuchung.AktSitzung;
					aktBuchung = stornobuchung;
				}
				else
				{
					aktBuchung.Belegdatum = aktBeleg.BelegDatum.Datum;
					aktBuchung.Herkunft = (einkauf) ? Herkunft.EinkaufBeleg : Herkunft.VerkaufBeleg;
					string buchungstypkurzzeichen = BelegeToolkit.BelegTypKurzzeichen(aktBeleg.BelegTyp);
					if (aktBeleg.IstGaebBeleg)
					{
						buchungstypkurzzeichen = BelegTypen.ReKürzel[(int)aktBeleg.TypSchlüssel];
					}
					// Text combines the type code (the GAEB code for GAEB documents), document
					// number (the second number for purchases), date, the partner account type's
					// label and the partner number.
					aktBuchung.BuchungText = buchungstypkurzzeichen + " " + belegnr + " " + aktBeleg.BelegDatum.Datum.ToShortDateString() + " " + aktBeleg.Geschäftspartner.PersonKonto.KontoArt.Bezeichnung + " " + aktBeleg.Geschäftspartner.Nummer;
				}
				// Pro forma invoices and partial invoices are marked on the header with the
				// matching down-payment kind.
				if (BelegTypen.IstProformarechnung(aktBeleg.BelegTyp))
				{
					aktBuchung.Anzahlungsart = Anzahlungsart.Proformarechnung;
				}
				else if (aktBeleg.IstAbschlagsrechnung)
				{
					aktBuchung.Anzahlungsart = aktBeleg.IstVersteuerung ? Anzahlungsart.Versteuerung : Anzahlungsart.Vereinnahmung;
				}
				aktBuchung.AktSitzung = aktSitzung;
				aktBuchung.SteuerNichtAusrechnen = true;
				// Header amount is net plus tax less withholding tax; the line postings are
				// balanced against this value.
				aktBuchung.Betrag = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
				aktBuchung.QStGewinnBetrag = qStGewinnBetrag;
				aktBuchung.QStMwStBetrag = qStMwStBetrag;
				aktBuchung.QStGwStBetrag = qStGwStBetrag;
				aktBuchung.Währung = aktBeleg.Währung;
				aktBuchung.Kurs = aktBeleg.Kurs;
				aktBuchung.BuchungDatum = user.Datenbankverbindung.GetDate();
				aktBuchung.UrBelegID = aktBeleg.ID;
				// Counts the used tax slots; a service date is carried only when at most one key
				// is used, e.g. slots [A, null, B] count 2 and give no date.
				int st = 0;
				for (int i = 0; i < aktBeleg.Steuerschlüssel.Length; i++)
				{
					if (aktBeleg.Steuerschlüssel[i] != null)
						st++;
				}
				aktBuchung.LeistungsDatum = (st < 2) ?
					aktBeleg.LeistungsDatum
					: null;

				aktBuchung.Zahlungsbedingung = aktBeleg.Zahlungsbedingung;
				aktBuchung.Fakturahinweis = aktBeleg.Fakturahinweis;
				aktBuchung.Belegnummer1 = aktBeleg.BelegNummer.ToString();
				aktBuchung.Belegnummer2 = aktBeleg.BelegNummer2;
				// When slot 0 is set, all three slots are copied one to one; otherwise the first
				// used slot is moved into header slot 0 and, from slot 1, slot 2 is also carried
				// over; with no key at all the parameter's zero tax key is used.
				if (aktBeleg.Steuerschlüssel[0] != null)
				{
					aktBuchung.AktStSchl = aktBeleg.Steuerschlüssel[0];
					aktBuchung.SteuerBetrag = aktBeleg.SteuerschlüsselSteuerBetrag;
					aktBuchung.StSchlWert = aktBeleg.SteuerschlüsselGesamtWert;
					aktBuchung.Steuerschlüssel = aktBeleg.Steuerschlüssel.ToArray();
					for (int i = 0; i < aktBuchung.Steuerschlüssel.Length; i++)
					{
						if (aktBuchung.Steuerschlüssel[i] != null)
						{
							aktBuchung.Steuersatz[i] = aktBuchung.Steuerschlüssel[i].Steuersatz;
						}
						else
						{
							aktBuchung.Steuersatz[i] = 0;
						}
					}
				}
				else if (aktBeleg.Steuerschlüssel[1] != null)
				{
					aktBuchung.AktStSchl = aktBeleg.Steuerschlüssel[1];
					aktBuchung.SteuerBetrag[0] = aktBeleg.SteuerschlüsselSteuerBetrag[1];
					aktBuchung.Steuersatz[0] = aktBeleg.Steuerschlüssel[1].Steuersatz;
					aktBuchung.StSchlWert[0] = aktBeleg.SteuerschlüsselGesamtWert[1];
					aktBuchung.Steuerschlüssel[2] = aktBeleg.Steuerschlüssel[2];
					aktBuchung.SteuerBetrag[2] = aktBeleg.SteuerschlüsselSteuerBetrag[2];
					aktBuchung.Steuersatz[2] = aktBuchung.Steuerschlüssel[2] != null ? aktBuchung.Steuerschlüssel[2].Steuersatz : 0;
					aktBuchung.StSchlWert[2] = aktBeleg.SteuerschlüsselGesamtWert[2];
				}
				else if (aktBeleg.Steuerschlüssel[2] != null)
				{
					aktBuchung.AktStSchl = aktBeleg.Steuerschlüssel[2];
					aktBuchung.SteuerBetrag[0] = aktBeleg.SteuerschlüsselSteuerBetrag[2];
					aktBuchung.Steuersatz[0] = aktBeleg.Steuerschlüssel[2].Steuersatz;
					aktBuchung.StSchlWert[0] = aktBeleg.SteuerschlüsselGesamtWert[2];
				}
				else
				{
					aktBuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
				}

				// The posting account is the single group's account when there is exactly one
				// group; otherwise the active key's cost or revenue account when at most one tax
				// slot is used, else the default from FiBuParameter.
				if (einkauf)
				{
					if (BuchungListe != null && BuchungListe.Count == 1 && BuchungListe[0].FiBuKonto != null)
					{
						BuchungKonto = BuchungListe[0].FiBuKonto;
					}
					else
					{
						// True when at least two of the three slots are empty, i.e. at most one
						// tax key is in use.
						if (aktBeleg.Steuerschlüssel[1] == null && aktBeleg.Steuerschlüssel[2] == null
							||
							(aktBeleg.Steuerschlüssel[0] == null && aktBeleg.Steuerschlüssel[1] == null ||
							aktBeleg.Steuerschlüssel[0] == null && aktBeleg.Steuerschlüssel[2] == null)
						)
						{
							BuchungKonto = aktBuchung.AktStSchl.Kostenkonto;
						}
						else
						{
							BuchungKonto = aktParameter.Kostenkonto;
						}
					}
					// For purchases an incoming invoice debits the posting account and credits the
					// partner; a purchase credit note does the reverse; other types leave the
					// sides as they are.
					Personkonto = new PersonKonto(aktBeleg.Geschäftspartner.KontoID);

					if (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung)
					{
						aktBuchung.KontoSoll = BuchungKonto;
						aktBuchung.KontoHaben = Personkonto;
					}
					else if (aktBeleg.BelegTyp == BelegTyp.GutschriftEK)
					{
						aktBuchung.KontoSoll = Personkonto;
						aktBuchung.KontoHaben = BuchungKonto;
					}
				}
				else
				{
					if (BuchungListe != null && BuchungListe.Count == 1 && BuchungListe[0].FiBuKonto != null)
					{
						BuchungKonto = BuchungListe[0].FiBuKonto;
					}
					else
					{
						if (aktBeleg.Steuerschlüssel[1] == null && aktBeleg.Steuerschlüssel[2] == null
							||
							(aktBeleg.Steuerschlüssel[0] == null && aktBeleg.Steuerschlüssel[1] == null ||
							aktBeleg.Steuerschlüssel[0] == null && aktBeleg.Steuerschlüssel[2] == null)
						)
						{
							BuchungKonto = aktBuchung.AktStSchl.Erlöskonto;
						}
						else
						{
							BuchungKonto = aktParameter.Erlöskonto;
						}
					}
					// For sales an outgoing invoice or sales pro forma debits the partner and
					// credits the posting account; a sales credit note does the reverse.
					Personkonto = new PersonKonto(aktBeleg.Geschäftspartner.KontoID);
					if (aktBeleg.BelegTyp == BelegTyp.Ausgangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungVK)
					{
						aktBuchung.KontoSoll = Personkonto;
						aktBuchung.KontoHaben = BuchungKonto;
					}
					else if (aktBeleg.BelegTyp == BelegTyp.GutschriftVK)
					{
						aktBuchung.KontoHaben = Personkonto;
						aktBuchung.KontoSoll = BuchungKonto;
					}
				}
				// Reverses the sides: a side holding BuchungKonto becomes the partner account and
				// any other side becomes BuchungKonto.
				if (Stornomodus)
				{
					aktBuchung.KontoSoll = (aktBuchung.KontoSoll.ID == BuchungKonto.ID) ?
						Personkonto :
						BuchungKonto;
					aktBuchung.KontoHaben = (aktBuchung.KontoHaben.ID == BuchungKonto.ID) ?
						Personkonto :
						BuchungKonto;
				}

				// The header is saved before any line is created, since Buchungsvorgang and
				// OffenePosten receive this object.
				aktBuchung.BuchungVerbuchen();

				Vortragsbuchung.VortragsBuchungManuell(aktBuchung, aktBuchung.AktPeriode.Geschäftsjahr, aktParameter);
			}
			catch (ApplicationException aex)
			{
				throw aex;
			}
		}

		/// <summary>
		/// Creates a line using the current shared kontoSeite, with no withholding keys.
		/// </summary>
		private void BuchungsvorgängeErstellen(IKontoInterface KontoSoll, IKontoInterface KontoHaben, Standardbuchung aktBuchung, Kostenstelle kst, Kostenstelle ktr, Steuerschlüssel stschl, decimal betrag, string Buchungstext, int OrtID)
		{
			BuchungsvorgängeErstellenGesamt(kontoSeite, KontoSoll, KontoHaben, aktBuchung, kst, ktr, stschl, betrag, Buchungstext, null, null, null, OrtID);
		}

		/// <summary>
		/// Creating a Buchungsvorgang is enough to post it; the constructed object is not kept.
		/// </summary>
		private void BuchungsvorgängeErstellenGesamt(KontoSeite KontoSeite, IKontoInterface KontoSoll, IKontoInterface KontoHaben, ReWeModul.Buchung.Data.Standardbuchung AktBuchung, Kostenstelle Kst, Kostenstelle Ktr, Steuerschlüssel Stschl, decimal Betrag, string Buchungstext, Steuerschlüssel QStGewinn = null, Steuerschlüssel QStMwSt = null, Steuerschlüssel QStGwSt = null, int OrtID = -1)
		{
			try
			{
				new Buchungsvorgang(AktBuchung, KontoSoll, KontoHaben, Betrag, KontoSeite, Kst, Ktr, Stschl, Buchungstext, null, QStGewinn, QStMwSt, QStGwSt, OrtID);
			}
			catch (ApplicationException aex)
			{
				throw aex;
			}
		}

		/// <summary>
		/// Creates a separate follow-up tax posting when a tax key's cost or revenue account is a
		/// ledger account flagged for follow-up posting and has both tax accounts. The amount is
		/// the key's net total times the key's second rate, or the standard rate when that rate is
		/// zero. It links the result to the header and shows a message. The Einkauf argument is not
		/// read.
		/// </summary>
		private void Folgebuchung(bool Einkauf)
		{
			decimal steuerbetrag = 0;
			IKontoInterface persKonto = null;
			IKontoInterface puffer = null;
			int persID = 0;
			int bufID = 0;
			int countSt = 0;
			int countBuf = 0;

			decimal stSatz;
			// Standard rate comes from FiBuParameter.Steuersatz19, replaced by Steuersatz16 when
			// the service date lies within a fixed window.
			decimal stdSatz = FiBuParameter.Steuersatz19 / 100;
			if (aktBeleg.LeistungsDatum != null)
			{
				if (aktBeleg.LeistungsDatum.Datum < new DateTime(2021, 1, 1) && aktBeleg.LeistungsDatum.Datum > new DateTime(2020, 6, 30, 23, 59, 59))
				{
					stdSatz = FiBuParameter.Steuersatz16 / 100;
				}
			}

			// Sums over all qualifying slots, e.g. a net of 1000 at a second rate of 19 adds 190.
			for (int i = 0; i < aktBeleg.Steuerschlüssel.Length; i++)
			{
				if (aktBeleg.Steuerschlüssel[i] != null)
				{
					// Steuersatz2 is a percentage, so it is divided by 100 like the standard rate.
					stSatz = aktBeleg.Steuerschlüssel[i].Steuersatz2 != 0 ? aktBeleg.Steuerschlüssel[i].Steuersatz2 / 100 : stdSatz;
					if (aktBeleg.Steuerschlüssel[i].Schlüsselart == SchlüsselArt.Vorsteuer)
					{
						if (aktBeleg.Steuerschlüssel[i] != null && aktBeleg.Steuerschlüssel[i].Kostenkonto != null && ((SachKonto)aktBeleg.Steuerschlüssel[i].Kostenkonto).Folgebuchung &&
							((SachKonto)aktBeleg.Steuerschlüssel[i].Kostenkonto).MwStKonto != null && ((SachKonto)aktBeleg.Steuerschlüssel[i].Kostenkonto).VstKonto != null)
						{
							// After the first qualifying input-tax slot, further slots are added
							// only if they share the same cost account ID; the same applies
							// separately to output-tax slots.
							if (countSt == 0 || persID == aktBeleg.Steuerschlüssel[i].Kostenkonto.ID)
							{
								steuerbetrag += aktBeleg.SteuerschlüsselGesamtWert[i] * stSatz;
								// The posting accounts are taken from the last slot that was
								// added, input or output.
								persKonto = ((SachKonto)aktBeleg.Steuerschlüssel[i].Kostenkonto).VstKonto;
								puffer = ((SachKonto)aktBeleg.Steuerschlüssel[i].Kostenkonto).MwStKonto;
								persID = aktBeleg.Steuerschlüssel[i].Kostenkonto.ID;
							}
							countSt = -1;
						}
					}
					else if (aktBeleg.Steuerschlüssel[i].Schlüsselart == SchlüsselArt.Mehrwertsteuer)
					{
						if (aktBeleg.Steuerschlüssel[i] != null && aktBeleg.Steuerschlüssel[i].Erlöskonto != null && ((SachKonto)aktBeleg.Steuerschlüssel[i].Erlöskonto).Folgebuchung &&
							((SachKonto)aktBeleg.Steuerschlüssel[i].Erlöskonto).MwStKonto != null && ((SachKonto)aktBeleg.Steuerschlüssel[i].Erlöskonto).VstKonto != null)
						{
							if (countBuf == 0 || bufID == aktBeleg.Steuerschlüssel[i].Erlöskonto.ID)
							{
								steuerbetrag += aktBeleg.SteuerschlüsselGesamtWert[i] * stSatz;
								persKonto = ((SachKonto)aktBeleg.Steuerschlüssel[i].Erlöskonto).VstKonto;
								puffer = ((SachKonto)aktBeleg.Steuerschlüssel[i].Erlöskonto).MwStKonto;
								bufID = aktBeleg.Steuerschlüssel[i].Erlöskonto.ID;
							}
							countBuf = -1;
						}
					}
				}
			}

			if (steuerbetrag != 0)
			{
				// Credit notes post the follow-up amount with a negative sign.
				if (aktBeleg.BelegTyp == BelegTyp.GutschriftEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK)
				{
					steuerbetrag *= -1;
				}
				// Debits the account's input-tax account and credits its output-tax account;
				// reversal swaps them and copies the reversal's status, date and origin, plus the
				// predecessor's follow-up posting ID.
				Standardbuchung eurechnung = new Standardbuchung(User.Current);
				eurechnung.KontoSoll = persKonto;
				eurechnung.KontoHaben = puffer;
				if (Stornomodus)
				{
					eurechnung.KontoSoll = puffer;
					eurechnung.KontoHaben = persKonto;

					eurechnung.Storniert = stornobuchung.Storniert;
					eurechnung.StornoDatum = stornobuchung.StornoDatum;
					eurechnung.Herkunft = stornobuchung.Herkunft;
					if (stornobuchung.VorgängerBuchung != null && stornobuchung.VorgängerBuchung.EUBuchung != null)
					{
						eurechnung.StornierungsUrBuchungID = stornobuchung.VorgängerBuchung.EUBuchung.ID;
					}
				}
				eurechnung.Belegnummer1 = aktBeleg.BelegNummer.ToString();
				eurechnung.Belegnummer2 = aktBeleg.BelegNummer2.ToString();
				eurechnung.Belegdatum = aktBeleg.BelegDatum.Datum;
				eurechnung.BuchungDatum = dbConn.GetDateTime(false).Date;
				eurechnung.Betrag = steuerbetrag;
				eurechnung.Währung = aktBeleg.Währung;
				eurechnung.Kurs = aktBeleg.Kurs;
				eurechnung.Zahlungsbedingung = aktBeleg.Zahlungsbedingung;
				eurechnung.BuchungText = (Stornomodus ? Sprachtools.Translate("Storno ") : "") + BelegeToolkit.BelegTypKurzzeichen(aktBeleg.BelegTyp) + " " + aktBeleg.BelegNummer2 + " " + aktBeleg.BelegDatum.Datum.ToShortDateString() + " " + aktBeleg.Geschäftspartner.PersonKonto.KontoArt.Bezeichnung + " " + aktBeleg.Geschäftspartner.Nummer;
				eurechnung.Fakturahinweis = aktBeleg.Fakturahinweis;

				if (BelegTypen.IstProformarechnung(aktBeleg.BelegTyp))
				{
					eurechnung.Anzahlungsart = Anzahlungsart.Proformarechnung;
				}
				else if (aktBeleg.IstAbschlagsrechnung)
				{
					eurechnung.Anzahlungsart = aktBeleg.IstVersteuerung ? Anzahlungsart.Versteuerung : Anzahlungsart.Vereinnahmung;
				}
				// The follow-up posting carries no tax key, tax amounts, DATEV key or withholding
				// amounts and is excluded from DATEV.
				eurechnung.Herkunft = Herkunft.Unbestimmt;
				eurechnung.AktSitzung = aktSitzung;
				eurechnung.DatevAktiv = false;
				eurechnung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
				eurechnung.SteuerBetrag[0] = 0;
				eurechnung.DatevSchl = 0;
				eurechnung.QStGewinnBetrag = 0;
				eurechnung.QStMwStBetrag = 0;
				eurechnung.QStGwStBetrag = 0;

				eurechnung.StandardBuchungVerbuchen();

				// Failing either consistency check throws, which rolls back the whole Beleg
				// posting in VerbuchenEinzelbeleg.
				if (!eurechnung.KonsistenzPrüfungSumme())
				{
					throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_Summe);
				}

				if (!eurechnung.KonsistenzPrüfungOPSumme())
				{
					throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_OPSumme);
				}
				// Links the follow-up posting to the header posting and saves the link.
				aktBuchung.EUBuchungID = eurechnung.ID;
				aktBuchung.SaveEULieferung();
				Standardbuchung.MeldungFolgebuchungAusgeben(Sprachtools.Translate("Steuer"), persKonto.KontoNr.ToString(), persKonto.Bezeichnung, puffer.KontoNr.ToString(), puffer.Bezeichnung, steuerbetrag, eurechnung.AktSitzung.Bezeichnung);
			}
		}

		/// <summary>
		/// Settles the open item of a zero-total Beleg with a zero-amount posting between the
		/// chosen money account and the partner account. For customers the money account is
		/// debited; for all other partners it is credited.
		/// </summary>
		private void FolgebuchungOP(SachKonto Konto)
		{
			Standardbuchung eurechnung = new Standardbuchung(User.Current);
			eurechnung.KontoSoll = (aktBeleg.Geschäftspartner is Kunde) ?
											Konto :
											aktBeleg.Geschäftspartner.PersonKonto;
			eurechnung.KontoHaben = (aktBeleg.Geschäftspartner is Kunde) ?
											aktBeleg.Geschäftspartner.PersonKonto :
											Konto;
			// In reversal mode each side is replaced: a side not holding Konto gets Konto, and the
			// side holding it gets the partner account.
			if (Stornomodus)
			{
				eurechnung.KontoHaben = (eurechnung.KontoHaben.ID != Konto.ID) ?
											Konto :
											aktBeleg.Geschäftspartner.PersonKonto;
				eurechnung.KontoSoll = (eurechnung.KontoSoll.ID != Konto.ID) ?
											Konto :
											aktBeleg.Geschäftspartner.PersonKonto;
			}
			eurechnung.Belegnummer1 = aktOffenerPosten.BelegNr1;
			eurechnung.Belegnummer2 = aktOffenerPosten.BelegNr2;
			eurechnung.Belegdatum = dbConn.GetDateTime(false).Date;
			// The service date is copied only when Konto is not a money account.
			if (Konto.Funktion != KontoFunktion.Geldkonto)
				eurechnung.LeistungsDatum = aktBeleg.LeistungsDatum;
			eurechnung.BuchungDatum = dbConn.GetDateTime(false).Date;
			eurechnung.Betrag = 0m;
			eurechnung.Währung = aktBeleg.Währung;
			eurechnung.Kurs = aktBeleg.Kurs;
			// The zero-amount posting is tied to the open item by its ID so OPBuchung can settle
			// it.
			eurechnung.OPs.Add(aktOffenerPosten.ID);
			// Text uses the translated code for credit notes or invoices and formats a payment
			// amount of 0.
			string opTyp = (aktOffenerPosten.OffenerPostenTyp == OPTyp.Gutschrift) ? Sprachtools.TranslateDom(Domain.Belege, "G") : Sprachtools.TranslateDom(Domain.Belege, "R");
			string AusgangBuchText = Sprachtools.Translate("Zahlung {0}/{1}Nr.{2}/ZB {3:N2}", aktOffenerPosten.KontoNr, opTyp, aktOffenerPosten.BelegnummerFürVerwendungszweck, 0);
			eurechnung.BuchungText = AusgangBuchText;
			eurechnung.Fakturahinweis = aktBeleg.Fakturahinweis;
			eurechnung.AusgangBuchText = AusgangBuchText;

			if (BelegTypen.IstProformarechnung(aktBeleg.BelegTyp))
			{
				eurechnung.Anzahlungsart = Anzahlungsart.Proformarechnung;
			}
			else if (aktBeleg.IstAbschlagsrechnung)
			{
				eurechnung.Anzahlungsart = aktBeleg.IstVersteuerung ? Anzahlungsart.Versteuerung : Anzahlungsart.Vereinnahmung;
			}
			eurechnung.Herkunft = Herkunft.OPManager;
			eurechnung.AktSitzung = aktSitzung;
			eurechnung.DatevAktiv = false;
			eurechnung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
			eurechnung.SteuerBetrag[0] = 0;
			eurechnung.DatevSchl = 0;
			eurechnung.QStGewinnBetrag = 0;
			eurechnung.QStMwStBetrag = 0;
			eurechnung.QStGwStBetrag = 0;
			// Books against the open item with the Beleg's payment method and bank details and a
			// zero amount, then runs the same consistency checks as Folgebuchung.
			eurechnung.OPBuchung(FiBuModul.Base.RestbetragDialogResult.DoNotKnow, aktBeleg.Zahlungsart, 0, false, aktBeleg.Bankverbindung);

			if (!eurechnung.KonsistenzPrüfungSumme())
			{
				throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_Summe);
			}

			if (!eurechnung.KonsistenzPrüfungOPSumme())
			{
				throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_OPSumme);
			}

			Standardbuchung.MeldungFolgebuchungAusgeben(Sprachtools.Translate("Steuer"), eurechnung.KontoSoll.KontoNr.ToString(), eurechnung.KontoSoll.Bezeichnung, eurechnung.KontoHaben.KontoNr.ToString(), eurechnung.KontoHaben.Bezeichnung, eurechnung.Betrag, eurechnung.AktSitzung.Bezeichnung);
		}

		/// <summary>
		/// Seeds the per-key dictionaries, registers the partner account and every account the
		/// posting will touch with the multi-row locker, and enters edit mode. Accounts that appear
		/// more than once get the same locker assigned directly. Requires Personkonto,
		/// BuchungKonto, sammelkonto and skontosteuerschlüssel to be set and each Beleg key ID to
		/// be unique, because Add throws on duplicates.
		/// </summary>
		private void KontenSperren(ref MRL_Person_Sachkonto MRL_psk, ref Dictionary<int, decimal> ColNetto, ref Dictionary<int, decimal> ColSteuern, ref Dictionary<int, decimal> NettoWerte)
		{
			bool einkauf = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp);
			// daten holds the ledger accounts keyed by ID and daten2 the partner account; mehrfach
			// and mehrfach2 collect repeats that are not added to daten.
			var daten = new Dictionary<int, ILockableDatensatz3>();

			var daten2 = new Dictionary<int, ILockableDatensatz3>();
			var mehrfach = new List<IKontoInterface>();
			var mehrfach2 = new List<IKontoInterface>();
			// BuchungKonto is never added to daten; it always goes through the repeat list.
			mehrfach2.Add(BuchungKonto);
			daten2.Add(Personkonto.ID, Personkonto);
			// For each used key: the stated tax goes into ColSteuern, zero into ColNetto and
			// NettoWerte, and its tax account and cost or revenue account are registered.
			for (int i = 0; i < 3; i++)
			{
				if (aktBeleg.Steuerschlüssel[i] != null)
				{
					ColSteuern[aktBeleg.Steuerschlüssel[i].ID] = aktBeleg.SteuerschlüsselSteuerBetrag[i];
					ColNetto.Add(aktBeleg.Steuerschlüssel[i].ID, 0);
					NettoWerte.Add(aktBeleg.Steuerschlüssel[i].ID, 0);

					if (!daten.ContainsKey(einkauf ? aktBeleg.Steuerschlüssel[i].VstKonto.ID : aktBeleg.Steuerschlüssel[i].MwStKonto.ID))
					{
						daten.Add(einkauf ? aktBeleg.Steuerschlüssel[i].VstKonto.ID : aktBeleg.Steuerschlüssel[i].MwStKonto.ID, (einkauf ? aktBeleg.Steuerschlüssel[i].VstKonto : aktBeleg.Steuerschlüssel[i].MwStKonto));
					}
					else
					{
						mehrfach.Add(einkauf ? aktBeleg.Steuerschlüssel[i].VstKonto : aktBeleg.Steuerschlüssel[i].MwStKonto);
					}
					if (!daten.ContainsKey(einkauf ? aktBeleg.Steuerschlüssel[i].Kostenkonto.ID : aktBeleg.Steuerschlüssel[i].Erlöskonto.ID))
					{
						daten.Add(einkauf ? aktBeleg.Steuerschlüssel[i].Kostenkonto.ID : aktBeleg.Steuerschlüssel[i].Erlöskonto.ID, (einkauf ? aktBeleg.Steuerschlüssel[i].Kostenkonto : aktBeleg.Steuerschlüssel[i].Erlöskonto));
					}
					else
					{
						mehrfach2.Add(einkauf ? aktBeleg.Steuerschlüssel[i].Kostenkonto : aktBeleg.Steuerschlüssel[i].Erlöskonto);
					}
				}
			}

			// Each group's account, then the Sammelkonto and the Skonto account, are registered; a
			// group account already present is added to the repeat list.
			foreach (Zuordnung z in BuchungListe)
			{
				if (!daten.ContainsKey(z.FiBuKonto.ID))
				{
					daten.Add(z.FiBuKonto.ID, z.FiBuKonto);
				}
				else
				{
					mehrfach.Add(z.FiBuKonto);
				}
			}

			if (!daten.ContainsKey(sammelkonto.ID))
			{
				daten.Add(sammelkonto.ID, sammelkonto);
			}

			if (!daten.ContainsKey(skontosteuerschlüssel.SkontoKonto.ID))
			{
				daten.Add(skontosteuerschlüssel.SkontoKonto.ID, skontosteuerschlüssel.SkontoKonto);
			}

			// Positions add their own account and their key's accounts; their raw nets (comment
			// and blank lines excluded) are summed into NettoWerte per key.
			foreach (IArtikelPosition pos in aktBeleg.ArtikelPositionen)
			{
				if (pos.FiBuKonto != null)
				{
					if (!daten.ContainsKey(pos.FiBuKonto.ID))
					{
						daten.Add(pos.FiBuKonto.ID, pos.FiBuKonto);
					}
					else
					{
						mehrfach.Add(pos.FiBuKonto);
					}
				}

				if (!daten.ContainsKey(einkauf ? pos.Steuerschlüssel.Kostenkonto.ID : pos.Steuerschlüssel.Erlöskonto.ID))
				{
					daten.Add(einkauf ? pos.Steuerschlüssel.Kostenkonto.ID : pos.Steuerschlüssel.Erlöskonto.ID, (einkauf ? pos.Steuerschlüssel.Kostenkonto : pos.Steuerschlüssel.Erlöskonto));
				}
				else
				{
					mehrfach.Add(einkauf ? pos.Steuerschlüssel.Kostenkonto : pos.Steuerschlüssel.Erlöskonto);
				}

				if (!daten.ContainsKey(einkauf ? pos.Steuerschlüssel.VstKonto.ID : pos.Steuerschlüssel.MwStKonto.ID))
				{
					daten.Add(einkauf ? pos.Steuerschlüssel.VstKonto.ID : pos.Steuerschlüssel.MwStKonto.ID, (einkauf ? pos.Steuerschlüssel.VstKonto : pos.Steuerschlüssel.MwStKonto));
				}
				else
				{
					mehrfach.Add(einkauf ? pos.Steuerschlüssel.VstKonto : pos.Steuerschlüssel.MwStKonto);
				}
				if (pos.PositionsTyp != PositionsTyp.Kommentar && pos.PositionsTyp != PositionsTyp.Leerzeile)
				{
					NettoWerte[pos.Steuerschlüssel.ID] += pos.GesamtPreisNetto;
				}
			}

			// Locking happens only after all accounts are collected; QueryEditMode then puts the
			// registered records into edit mode.
			MRL_psk.Init(daten2, daten);
			MRL_psk.QueryEditMode();

			// Each repeated account is cast to SachKonto and given the same locker, so they share
			// the locks already taken.
			if (mehrfach.Count > 0)
			{
				foreach (IKontoInterface k in mehrfach)
				{
					((SachKonto)k).SetMultiRowLocker(MRL_psk);
				}
			}

			if (mehrfach2.Count > 0)
			{
				foreach (IKontoInterface k in mehrfach2)
				{
					((SachKonto)k).SetMultiRowLocker(MRL_psk);
				}
			}
		}

		/// <summary>
		/// Posts a rounding correction Wert on the partner account and the Sammelkonto, both
		/// against one revenue or cost account. That account is the single group's account, else
		/// the first used key's account, else the parameter default with its default key. It then
		/// restores the account-side setting.
		/// </summary>
		private void KorrekturBuchungssatz(decimal Wert)
		{
			IKontoInterface ki = null;
			Steuerschlüssel st = null;

			if (BuchungListe != null && BuchungListe.Count == 1 && BuchungListe[0].FiBuKonto != null)
			{
				ki = BuchungListe[0].FiBuKonto;
				st = BuchungListe[0].Steuerschlüssel;
			}
			else if (aktBeleg.Steuerschlüssel[0] != null)
			{
				ki = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp) ? aktBeleg.Steuerschlüssel[0].Kostenkonto : aktBeleg.Steuerschlüssel[0].Erlöskonto;
				st = aktBeleg.Steuerschlüssel[0];
			}
			else if (aktBeleg.Steuerschlüssel[1] != null)
			{
				ki = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp) ? aktBeleg.Steuerschlüssel[1].Kostenkonto : aktBeleg.Steuerschlüssel[1].Erlöskonto;
				st = aktBeleg.Steuerschlüssel[1];
			}
			else if (aktBeleg.Steuerschlüssel[2] != null)
			{
				ki = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp) ? aktBeleg.Steuerschlüssel[2].Kostenkonto : aktBeleg.Steuerschlüssel[2].Erlöskonto;
				st = aktBeleg.Steuerschlüssel[2];
			}
			else
			{
				ki = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp) ? aktParameter.Kostenkonto : aktParameter.Erlöskonto;
				st = BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp) ? aktParameter.SteuerschlüsselEinkauf : aktParameter.SteuerschlüsselVerkauf;
			}
			// Uses the partner side (credit for incoming invoices, purchase pro formas and sales
			// credit notes, debit otherwise, flipped in reversal mode); a negative Wert is passed
			// through unchanged.
			kontoSeite = (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK) ? KontoSeite.Haben : KontoSeite.Soll;
			kontoSeite = KontoSeiteSetzenStornobuchung();
			BuchungsvorgängeErstellen(Personkonto, ki, aktBuchung, null, null, st, Wert, aktBuchung.BuchungText + Sprachtools.Translate(" [Korr.]"), 0);
			BuchungsvorgängeErstellen(sammelkonto, ki, aktBuchung, null, null, st, Wert, aktBuchung.BuchungText + Sprachtools.Translate(" [Korr.]"), 0);
			KontoSeiteSetzen();
		}

		/// <summary>
		/// Sets the account side: debit for incoming invoices, purchase pro formas and sales credit
		/// notes, credit otherwise, swapped in reversal mode.
		/// </summary>
		private void KontoSeiteSetzen() //der Wert, ob auf S oder H gebucht werden soll
		{
			kontoSeite = (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK) ? KontoSeite.Soll : KontoSeite.Haben;
			kontoSeite = KontoSeiteSetzenStornobuchung();
		}

		/// <summary>
		/// Returns the given side, or the current kontoSeite when null, swapped when in reversal
		/// mode; it never changes kontoSeite itself.
		/// </summary>
		private KontoSeite KontoSeiteSetzenStornobuchung(KontoSeite Seite = null)
		{
			Seite = Seite ?? kontoSeite;
			if (Stornomodus)
			{
				Seite = (Seite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
			}
			return Seite;
		}

		/// <summary>
		/// Creates and posts the open item for the header posting on the partner's supplier or
		/// customer account. The amount is net plus tax less withholding tax; the side depends on
		/// the document type and is swapped in reversal mode. Types not listed get the Umbuchung
		/// type and no amount.
		/// </summary>
		private void OPzuBelegVerbuchen()
		{
			aktOffenerPosten = null;
			if (BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp))
			{
				// Purchase documents use the supplier account created from the partner number,
				// sales documents the customer account.
				IKontoInterface kI = KontoFactory.CreateKonto(user, aktBeleg.Geschäftspartner.Nummer, KontoArt.Lieferant);
				aktOffenerPosten = new OffenePosten(user, aktBuchung, kI, skontosteuerschlüssel);
				if (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Rechnung;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else if (aktBeleg.BelegTyp == BelegTyp.GutschriftEK)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Gutschrift;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else if (aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.ProformaRechnung;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Umbuchung;
				}
			}
			else
			{
				IKontoInterface kI = KontoFactory.CreateKonto(user, aktBeleg.Geschäftspartner.Nummer, KontoArt.Kunde);
				aktOffenerPosten = new OffenePosten(user, aktBuchung, kI, skontosteuerschlüssel);
				if (aktBeleg.BelegTyp == BelegTyp.Ausgangsrechnung)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Rechnung;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else if (aktBeleg.BelegTyp == BelegTyp.GutschriftVK)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Gutschrift;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else if (aktBeleg.BelegTyp == BelegTyp.ProformarechnungVK)
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.ProformaRechnung;
					if (!Stornomodus)
					{
						aktOffenerPosten.UmsatzSoll = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
					else
					{
						aktOffenerPosten.UmsatzHaben = aktBeleg.NettoGesamtWert + aktBeleg.SteuerBetrag - qStgesamtbetrag;
					}
				}
				else
				{
					aktOffenerPosten.OffenerPostenTyp = OPTyp.Umbuchung;
				}
			}
			// Payment terms, numbers, currency, rate, both Skonto amounts and bank details are
			// copied from the Beleg before the item is saved.
			aktOffenerPosten.Zahlungsbedingung = aktBeleg.Zahlungsbedingung;
			aktOffenerPosten.ZahlungsArt = aktBeleg.Zahlungsart;
			aktOffenerPosten.BelegNr1 = aktBeleg.BelegNummer.ToString();
			aktOffenerPosten.BelegNr2 = aktBeleg.BelegNummer2.ToString();
			aktOffenerPosten.Kurs = aktBeleg.Kurs;
			aktOffenerPosten.Währung = aktBeleg.Währung;
			aktOffenerPosten.SkontoBetrag1 = aktBeleg.Skontobetrag1;
			aktOffenerPosten.SkontoBetrag2 = aktBeleg.Skontobetrag2;
			aktOffenerPosten.Bankverbindung = aktBeleg.Bankverbindung;

			aktOffenerPosten.OPVerbuchen();
		}

		/// <summary>
		/// Posts one line per withholding-tax entry, on that entry's account against the partner
		/// account, carrying its withholding keys and location.
		/// </summary>
		private void QuellensteuerBuchen()
		{
			// Side matches the partner lines: credit for incoming invoices, purchase pro formas
			// and sales credit notes, debit otherwise, swapped in reversal mode.
			KontoSeite gewinnSeite = (aktBeleg.BelegTyp == BelegTyp.Eingangsrechnung || aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.GutschriftVK) ? KontoSeite.Haben : KontoSeite.Soll;
			gewinnSeite = KontoSeiteSetzenStornobuchung(gewinnSeite);

			// An entry whose kind matches none of the three withholding kinds is still posted,
			// with an empty text.
			foreach (Quellsteuerzuordnung qstz in quellensteuerkontozuordnung.Values)
			{
				string bezeichnung = "";
				if (qstz.QStArt.ID == SchlüsselArt.QuellensteuerGewinn.ID)
				{
					bezeichnung = Sprachtools.Translate("QSt Gewinn aus ") + aktBuchung.BuchungText + (string.IsNullOrEmpty(qstz.OrtName) ? "" : " " + qstz.OrtName);
				}
				else if (qstz.QStArt.ID == SchlüsselArt.QuellensteuerMwSt.ID)
				{
					bezeichnung = Sprachtools.Translate("QSt MwSt aus ") + aktBuchung.BuchungText + (string.IsNullOrEmpty(qstz.OrtName) ? "" : " " + qstz.OrtName);
				}
				else if (qstz.QStArt.ID == SchlüsselArt.QuellensteuerGwSt.ID)
				{
					bezeichnung = Sprachtools.Translate("QSt GwSt aus ") + aktBuchung.BuchungText + " " + qstz.OrtName;
				}
				BuchungsvorgängeErstellenGesamt(gewinnSeite, qstz.Konto, Personkonto, aktBuchung, null, null, null, qstz.Betrag, bezeichnung, qstz.QStGewinn, qstz.QStMwSt, qstz.QStGwSt, qstz.OrtID);
			}
		}

		/// <summary>
		/// Belege mehrerer Belege verbuchen
		/// </summary>
		/// <param name="BelegListe">Liste der zu buchenden Belege</param>
		/// <param name="ProgressDialog">Fortschrittsdialog</param>
		public void VerbuchenBelegListe(List<IBeleg> BelegListe, IProgressDialog ProgressDialog = null, IProgressIncrement Progress = null)
		{
			// A null or empty list does nothing.
			if (BelegListe != null && BelegListe.Count > 0)
			{
				// Turns on cost-centre caching for the batch and restores the previous setting
				// afterwards, even on failure.
				bool tmp = Kostenstelle.CacheDataFromDB_Kostenstelle;
				Kostenstelle.CacheDataFromDB_Kostenstelle = true;
				// One token is shared by all Belege so their row locks belong to the same lock
				// owner.
				Token token = new Token();

				try
				{
					foreach (IBeleg Beleg in BelegListe)
					{
						try
						{
							// A failing Beleg does not stop the batch; its number and message are
							// appended to Fehler and the next Beleg is processed.
							Beleg.SetRowLockerToken(token);
							VerbuchenEinzelbeleg(Beleg, token, ProgressDialog);
							Progress?.BeginIncrement();
						}
						catch (Exception ex)
						{
							if (this.Fehler == "")
							{
								this.Fehler = Sprachtools.Translate("Fehler beim Buchen :\r\n ");
							}
							this.Fehler = this.Fehler + Sprachtools.Translate("Beleg Nr. ") + Beleg.BelegNummer.ToString() + "\n" + ex.Message + "\r\n";
						}
					}
				}
				finally
				{
					Kostenstelle.CacheDataFromDB_Kostenstelle = tmp;
				}
			}
		}

		/// <summary>
		/// Einzelbeleg verbuchen
		/// </summary>
		/// <param name="AktBeleg">Zu buchender Beleg</param>
		/// <param name="Token">Token für das Mutirow-Locking</param>
		/// <param name="ProgressDialog">Fortschritsdialog (für die Verrechnung)</param>
		public void VerbuchenEinzelbeleg(IBeleg AktBeleg, Token Token, IProgressDialog ProgressDialog = null)
		{
			try
			{
				// Everything up to the document printing runs inside one transaction, and any
				// exception rolls it back.
				using (Transaction dbTransaction = Transaction.Wrap(dbConn))
				{
					try
					{
						aktBeleg = AktBeleg;
						// Edit mode, and so the row lock, is requested only outside reversal mode;
						// the finally block releases it under the same condition.
						if (!Stornomodus)
						{
							try
							{
								aktBeleg.QueryEditmode(true, Token);
							}
							catch (Exception ex)
							{
								System.Diagnostics.Trace.WriteLine(ex.Message, "TODO");
								throw;
							}
						}
						// Rejects unfinished Belege, Belege already posted (outside reversal), pro
						// forma invoices and Belege with a consistency warning, which is shown
						// before throwing.
						if (!aktBeleg.Abgeschlossen)
						{
							throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} ist nicht abgeschlossen", aktBeleg.BelegTyp.ToString() + " " + aktBeleg.BelegNummer.ToString()));
						}
						if (!Stornomodus && aktBeleg.Verbucht)
						{
							throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} ist bereits gebucht", aktBeleg.BelegTyp.ToString() + " " + aktBeleg.BelegNummer.ToString()));
						}
						if (aktBeleg.BelegTyp == BelegTyp.ProformarechnungEK || aktBeleg.BelegTyp == BelegTyp.ProformarechnungVK)
						{
							throw new ApplicationException(Sprachtools.Translate("Die Proformarechnung {0} kann nicht gebucht werden", aktBeleg.BelegTyp.ToString() + " " + aktBeleg.BelegNummer.ToString()));
						}
						if (!string.IsNullOrEmpty(aktBeleg.WarningMessage))
						{
							Daten.Rewe.VerweisManager.Instanz.ShowKonsistenzwarnungDlg(aktBeleg);
							throw new ApplicationException(Sprachtools.Translate("Die Rechnung muss unabgeschlossen neu geöffnet werden."));
						}

						// Withholding totals are reset before grouping, since
						// ArtikelzuBuchungListe adds to them.
						qStgesamtbetrag = 0;
						qStGewinnBetrag = 0;
						qStMwStBetrag = 0;
						qStGwStBetrag = 0;
						quellensteuerkontozuordnung = new Dictionary<string, Quellsteuerzuordnung>();
						// Passes a non-null dictionary so withholding amounts are collected; null
						// currency leaves the choice to GesamtwerteBerechnen.
						BuchungListe = ArtikelzuBuchungListe(aktBeleg, ref quellensteuerkontozuordnung, ref qStgesamtbetrag, ref qStGewinnBetrag, ref qStMwStBetrag, ref qStGwStBetrag, ref splittungnachOrt, null);
						sammelkonto = null;

						// Uses the positions' common Sammelkonto; a mismatch sets sammelKontoSet.
						// Every position is compared, comment lines included.
						bool sammelKontoSet = false;
						foreach (IArtikelPosition pos in aktBeleg.ArtikelPositionen)
						{
							if (sammelkonto == null)
							{
								sammelkonto = pos.Sammelkonto;
							}
							else
							{
								if (sammelkonto.ID != pos.Sammelkonto.ID)
								{
									sammelKontoSet = true;
									break;
								}
							}
						}

						if (sammelKontoSet)
						{
							// In reversal mode the Sammelkonto is taken from the first line of the
							// predecessor posting whose account or contra account is a ledger
							// account with the collective-account function.
							if (Stornomodus)
							{
								foreach (Buchungsvorgang buchv in stornobuchung.VorgängerBuchung.Buchungsvorgänge)
								{
									if (buchv.KontoArtKonto == KontoArt.Sachkonto && ((SachKonto)buchv.Konto).Funktion == KontoFunktion.Sammelkonto)
									{
										sammelkonto = buchv.Konto;
										break;
									}
									else if (buchv.KontoArtGKonto == KontoArt.Sachkonto && ((SachKonto)buchv.GegenKonto).Funktion == KontoFunktion.Sammelkonto)
									{
										sammelkonto = buchv.GegenKonto;
										break;
									}
								}
								if (sammelkonto == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Es wurde kein Sammelkonto gefunden."));
								}
							}
							else
							{
								// Outside reversal mode the user must pick a collective account;
								// cancelling throws and rolls back.
								sammelkonto = null;
								Daten.VerweisManager.SendMessage(Sprachtools.Translate("In den Belegpositionen sind unterschiedliche Sammelkonten eingestellt. Bitte wählen Sie ein neues Sammelkonto aus."), Sprachtools.Translate("Warnung"));
								sammelkonto = Daten.Rewe.VerweisManager.Instanz.ShowSachkontoDialog(KontoFunktion.Sammelkonto);
								if (sammelkonto == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Es wurde kein Sammelkonto ausgewählt."));
								}
							}
						}

						skontosteuerschlüssel = null;

						// Uses the positions' common tax key for Skonto; differing rates or Skonto
						// accounts set skontoKontoSet.
						bool skontoKontoSet = false;
						foreach (IArtikelPosition pos in aktBeleg.ArtikelPositionen)
						{
							if (skontosteuerschlüssel == null)
							{
								skontosteuerschlüssel = pos.Steuerschlüssel;
							}
							else
							{
								if (skontosteuerschlüssel.Steuersatz != pos.Steuerschlüssel.Steuersatz || skontosteuerschlüssel.SkontoKonto.ID != pos.Steuerschlüssel.SkontoKonto.ID)
								{
									skontoKontoSet = true;
									break;
								}
							}
						}

						if (skontoKontoSet)
						{
							// In reversal mode the key comes from the predecessor's open item;
							// none found throws.
							if (Stornomodus)
							{
								OffenePosten op = stornobuchung.VorgängerBuchung.OffenePostenLaden();
								if (op != null)
								{
									skontosteuerschlüssel = op.Skontosteuerschlüssel;
								}
								if (skontosteuerschlüssel == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Es wurde kein Skontosteuerschlüssel gefunden."));
								}
							}
							else
							{
								Daten.VerweisManager.SendMessage(Sprachtools.Translate("In den Belegpositionen sind unterschiedliche Skontokonten oder Skontosteuersätze eingestellt. Bitte wählen Sie einen Standardskontosteuerschlüssel für die Buchung."), Sprachtools.Translate("Warnung"));
								skontosteuerschlüssel = null;
								// The chosen key must be one of the Beleg's keys; if any position
								// uses a key with follow-up posting, the chosen one must also have
								// it.
								Steuerschlüssel st = Daten.Rewe.VerweisManager.Instanz.ShowSteuerschlüsselDialog(BelegTypen.IstVerkaufbeleg(aktBeleg.BelegTyp) ? SchlüsselArt.Mehrwertsteuer : SchlüsselArt.Vorsteuer, false);
								if (st != null)
								{
									foreach (Steuerschlüssel s in aktBeleg.Steuerschlüssel)
									{
										if (s != null && s.ID == st.ID)
										{
											skontosteuerschlüssel = st;
											break;
										}
									}
									if (skontosteuerschlüssel == null)
									{
										throw new ApplicationException(Sprachtools.Translate("Der ausgewählte Skontosteuerschlüssel passt nicht zu den Steuerschlüsseln in dem Beleg {0} {1}.", aktBeleg.BelegTyp, aktBeleg.BelegNummer));
									}
									if (skontosteuerschlüssel != null && !skontosteuerschlüssel.Folgebuchung)
									{
										foreach (IArtikelPosition p in aktBeleg.ArtikelPositionen)
										{
											if (p.Steuerschlüssel != null && p.Steuerschlüssel.Folgebuchung)
											{
												throw new ApplicationException(Sprachtools.Translate("Der ausgewählte Skontosteuerschlüssel passt nicht zu den Steuerschlüsseln in dem Beleg {0} {1}. Es muss ein Steuerschlüssel mit Folgebuchung ausgewählt werden.", aktBeleg.BelegTyp, aktBeleg.BelegNummer));
											}
										}
									}
								}
								if (skontosteuerschlüssel == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Es wurde kein Skontosteuerschlüssel ausgewählt."));
								}
							}
						}

						// Header first: the line postings read aktBuchung, BuchungKonto and
						// Personkonto set there.
						BuchungsKopfVerbuchen();

						// Position-by-position posting is used when configured or when a GwSt
						// withholding key was found; otherwise groups are posted.
						if (aktParameter.BelegeEinzelnVerbuchen || splittungnachOrt)
						{
							BuchenEinzeln();
						}
						else
						{
							BuchenZusammengefasst();
						}

						// Marks the Beleg as posted and saves it inside the transaction; reversals
						// leave the flag untouched.
						if (!Stornomodus)
						{
							aktBeleg.Verbucht = true;
							aktBeleg.Save();
						}
						// Withholding lines and the follow-up posting come after the open item,
						// still inside the transaction.
						QuellensteuerBuchen();
						Folgebuchung(BelegTypen.IstEinkaufbeleg(aktBeleg.BelegTyp));

						// Clears per-Beleg withholding state so the next Beleg in a batch starts
						// from zero.
						qStgesamtbetrag = 0;
						qStGewinnBetrag = 0;
						qStMwStBetrag = 0;
						qStGwStBetrag = 0;
						quellensteuerkontozuordnung.Clear();
						// With DMS configured, linked documents are attached to the header
						// posting; sales Belege without an existing e-invoice are printed, with a
						// ZUGFeRD export when configured.
						if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt && dmsClient != null)
						{
							List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> dokumente = aktBeleg.EcodmsDokumenteLaden();
							if (dokumente != null && dokumente.Count > 0)
							{
								dmsClient.VerknüpfeDoks(false, dokumente, aktBuchung.ID, DmsOrdnerEnum.Standardbuchung, true, 0);
							}
							if (BelegTypen.IstVerkaufbeleg(aktBeleg.BelegTyp) && !aktBeleg.ERechnungenvorhanden())
							{
								ZugferdXMLExport Zugferd = null;
								if (we.ElektronischeRechnungArt.ID == ElektronischeRechnungArt.Zugferd.ID)
								{
									// A failed ZUGFeRD export is reported and printing continues
									// without XML.
									try
									{
										Zugferd = new ZugferdXMLExport(user, aktBeleg, we, true);
									}
									catch (Exception ex)
									{
										Daten.VerweisManager.SendMessage(Sprachtools.Translate("Fehler beim Erstellen der elektronischen Rechnung: {0}", ex.Message) + "\n" + Sprachtools.Translate("Es wird eine PDF-Datei erstellt ohne XML."), Sprachtools.Translate("Elektronische Rechnung"));
										Zugferd = null;
									}
								}
								Belegdruck.Belegdrucken(Zugferd, aktBeleg, dmsClient, ProgressDialog);
							}
						}
						// Reset for the next Beleg; on failure it is reset only when the next
						// Beleg is grouped.
						splittungnachOrt = false;
					}
					catch (ApplicationException aex)
					{
						// Business errors roll back and are rethrown as a new ApplicationException
						// with a leading line break; other errors are reported, rolled back and
						// rethrown unchanged.
						dbTransaction.Rollback();
						throw new ApplicationException(Sprachtools.Translate("\n{0}", aex.Message));
					}
					catch (Exception ex)
					{
						Daten.VerweisManager.SendException(ex);
						dbTransaction.Rollback();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// Rethrows while keeping the original stack trace.
				ExceptionDispatchInfo.Capture(ex).Throw();
			}
			finally
			{
				if (!Stornomodus)
				{
					aktBeleg.Geschäftspartner.LeaveEditmode();
					aktBeleg.LeaveEditmode();
				}
			}
			try
			{
				// Runs after the transaction block: a zero-total Beleg may have its open item
				// settled at once against a money account chosen by the user.
				if (aktBeleg.Gesamtwert == 0)
				{
					if (Daten.MessageOption.Yes == Daten.VerweisManager.SendMessage(Sprachtools.Translate("Es liegt eine 0 {0} Rechnung vor.\nMöchten Sie jetzt den Offenen Posten automatisch buchen?", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez),
																		Sprachtools.Translate("Folgebuchung"), null, MessageOptions.YesNo))
					{
						Daten.VerweisManager.SendMessage(Sprachtools.Translate("Bitte wählen Sie ein Geldkonto aus."), Sprachtools.Translate("Sachkontoauswahl"));
						SachKonto KtoGeld = Daten.Rewe.VerweisManager.Instanz.ShowSachkontoDialog(KontoFunktion.Geldkonto);
						if (KtoGeld != null)
						{
							FolgebuchungOP(KtoGeld);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Daten.VerweisManager.SendException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the BelegIDs from EinkaufBeleg with bVerbucht=0 and bGebucht=1 whose type is one
		/// of the invoice, credit-note or pro forma types.
		/// </summary>
		public static IList AlleBelege()
		{
			IList RetListe = new ArrayList();
			RetListe = DbConnection.Current.getSingleColumn("SELECT BelegID FROM EinkaufBeleg WHERE bVerbucht=0 AND bGebucht=1 AND (BelegTyp=" +
				((int)BelegTyp.Ausgangsrechnung).ToString() + " OR BelegTyp=" +
				((int)BelegTyp.Eingangsrechnung).ToString() + " OR BelegTyp=" +
				((int)BelegTyp.GutschriftVK).ToString() + " OR BelegTyp=" +
				((int)BelegTyp.GutschriftEK).ToString() + " OR BelegTyp=" +
				((int)BelegTyp.ProformarechnungEK).ToString() + " OR BelegTyp=" +
				((int)BelegTyp.ProformarechnungVK).ToString() + ")");
			return RetListe;
		}

		/// <summary>
		/// Groups the Beleg's non-empty positions into Zuordnung objects that share an account, tax
		/// key, Kostenstelle and Kostenträger. When a dictionary is passed it also loads the
		/// withholding entries and sums the withholding amounts. Each group's totals are computed
		/// in the given currency.
		/// </summary>
		public static List<Zuordnung> ArtikelzuBuchungListe(IBeleg Beleg, ref Dictionary<string, Quellsteuerzuordnung> Quellensteuerkontozuordnung, ref decimal QStgesamtbetrag, ref decimal QStGewinnBetrag, ref decimal QStMwStBetrag, ref decimal QStGwStBetrag, ref bool SplittungnachOrt, Währung Währung)
		{
			bool bForeach = false;
			Zuordnung z = null;
			List<Zuordnung> zuordnungen = new List<Zuordnung>();

			// Clearing the passed dictionary and then replacing it means a null dictionary skips
			// both the loading and the summing of withholding amounts.
			if (Quellensteuerkontozuordnung != null)
			{
				Quellensteuerkontozuordnung.Clear();
				Quellensteuerkontozuordnung = PositionsToolkit.QuellensteuerzuordnungLaden(Beleg, false);
			}

			foreach (IArtikelPosition wp in Beleg.ArtikelPositionen)
			{
				// Comment lines, blank lines and zero-priced positions are neither grouped nor
				// counted.
				if (wp.PositionsTyp != PositionsTyp.Kommentar && wp.PositionsTyp != PositionsTyp.Leerzeile && wp.GesamtPreis != 0)
				{
					if (Quellensteuerkontozuordnung != null)
					{
						if (wp.QStSchlüsselGewinn != null)
						{
							QStGewinnBetrag += wp.QStGewinnBetrag;
							QStgesamtbetrag += wp.QStGewinnBetrag;
						}
						if (wp.QStSchlüsselMwSt != null)
						{
							QStMwStBetrag += wp.QStMwStBetrag;
							QStgesamtbetrag += wp.QStMwStBetrag;
						}
						// Any GwSt withholding key forces position-by-position posting through
						// SplittungnachOrt.
						if (wp.QStSchlüsselGwSt != null)
						{
							SplittungnachOrt = true;
							QStGwStBetrag += wp.QStGwStBetrag;
							QStgesamtbetrag += wp.QStGwStBetrag;
						}
					}

					int i = 0;

					// The first position always starts a new group.
					if (zuordnungen.Count == 0) // wenn keine Zuordnungen vorhanden sind dann erstelle eine und füge sie direkt ein
					{
						z = new Zuordnung(wp);
						zuordnungen.Add(z);
						continue;
					}

					// Scans the groups for one whose account matches the position's account, or
					// the key's cost or revenue account when the position has none. The tax key,
					// Kostenstelle and Kostenträger must match too. Each miss raises i, so after a
					// full scan with no match i passes the group count and the loop ends with
					// bForeach false.
					while (i <= zuordnungen.Count)
					{
						foreach (Zuordnung zu in zuordnungen)
						{
							// wenn entweder die Artikelposition eine Sachkontonummer hat und diese mit einem der 
							// drei Konten der Zuordnung (Kosten, Erlös, diese) übereinstimmt
							// oder die Sachkontonummer von dem Artikel übereinstimmt dann
							if ((wp.FiBuKonto == null &&
								(DatensatzToolkit.Vergleich(zu.FiBuKonto, wp.Steuerschlüssel.Kostenkonto) ||
								DatensatzToolkit.Vergleich(zu.FiBuKonto, wp.Steuerschlüssel.Erlöskonto)))
								|| DatensatzToolkit.Vergleich(zu.FiBuKonto, wp.FiBuKonto)
								)
							{
								// überprüfe auf die Steuertabellenzugehörigkeit, die Kostenstelle und den Kostenträger
								if
								(
									DatensatzToolkit.Vergleich(zu.Steuerschlüssel, wp.Steuerschlüssel)
									&& DatensatzToolkit.Vergleich(zu.Kostenstelle, wp.Kostenstelle)
									&& DatensatzToolkit.Vergleich(zu.Kostenträger, wp.Kostenträger)
								)
								{
									bForeach = true; // Position gefunden
									z = zu;
									break;
								}
							}
							// Resets the match flag after each group that does not match, so only
							// a break leaves it true.
							bForeach = false;
							i++;
						}
						if (bForeach)
						{
							break;
						}
					}

					// A matching position is added to the group's list and to its running totals
					// via Add_THIS; otherwise it starts a new group.
					if (bForeach)
					{
						//aus Performancegründen nicht alle Links neu berechnen
						z.ArtikelListe.Add(wp);
						z.Add_THIS(wp);
					}
					else
					{
						z = new Zuordnung(wp);
						zuordnungen.Add(z);
					}
				}
			}

			// Totals are computed once per group after all positions are assigned.
			foreach (Zuordnung z_pos in zuordnungen)
			{
				z_pos.GesamtwerteBerechnen(Währung);
			}

			return zuordnungen;
		}
	}
}
