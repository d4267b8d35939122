/*
 * Settles open items for a Standardbuchung inside one database transaction. It checks the chosen
 * remainder handling against how many items were passed, then collects every ledger and person
 * account the postings will touch into ID-keyed dictionaries and locks them through one shared
 * multi-row locker. With AufNull or OPanlegen, this booking itself is posted against a single
 * item. With any other choice, a new Standardbuchung is built and posted for each item. Each path
 * records a Zahlung with its position and OP assignment, updates the source document, runs the
 * follow-up and carry-forward bookings, checks consistency, links DMS documents and adds the
 * posted booking to Buchungsliste; on failure the OP data is reset and the transaction rolled
 * back.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using Daten.Basis.Dms;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using WindowsControlLibrary.BankenControls.KontenControls;

namespace ReWeModul.Buchung.Data
{
	public partial class Standardbuchung : ILockableDatensatz, IDatensatz, IDatabaseRow, IStandardbuchung
	{
		/// <summary>
		/// Returns true after the commit; every failure surfaces as an exception. Restbetrag picks
		/// the path. OPrestbetrag is read only by OPanlegen when the origin is not OPDatev. Bezahlt
		/// is read only by AufNull. Bankverbindung only reaches OPVerbuchen. Beleg is reused
		/// instead of reloaded when its ID matches the source document.
		/// </summary>
		public bool OPDatevBuchung(RestbetragDialogResult Restbetrag, ZahlungsArt Zahlungsart, decimal OPrestbetrag, bool Bezahlt, IBeleg Beleg, List<OffenePosten> offenePostenListe, Bankverbindung Bankverbindung = null)
		{
			// AufNull is the only choice that accepts an empty list; every other choice needs at
			// least one item.
			if (Restbetrag != RestbetragDialogResult.AufNull && offenePostenListe.Count == 0)
			{
				throw new ApplicationException(Sprachtools.Translate("Keine Offenen Posten sind vorhanden.", new object[0]));
			}
			// OPanlegen works on offenePostenListe[0] alone, so a longer list is rejected before
			// any database work starts.
			if (Restbetrag == RestbetragDialogResult.OPanlegen && offenePostenListe.Count > 1)
			{
				throw new ApplicationException(Sprachtools.Translate("Der Restbetrag darf nicht weiterhin als OP bestehen bleiben,\nda die Herkunft dieses neuen Offenen Postens später sehr schwer nachvollziehbar ist.", new object[0]));
			}
			// Created outside the try so the finally block can reach it; it receives its accounts
			// only at the Init call after all accounts are collected.
			MRL_Person_Sachkonto kontenSperre = new MRL_Person_Sachkonto(user);
			try
			{
				// Everything up to the commit runs in this one transaction, and both catch blocks
				// roll it back.
				dbConn.BeginTransaction_OBSOLETE();
				// Created once and used by both paths for document linking; it may be null, which
				// the later checks allow for.
				IEcoDmsClient ecoDmsClient = Daten.Wawi.VerweisManager.Instanz.ErstelleEcoDmsClient();
				// Accounts are keyed by ID. An account whose ID is already present goes to the
				// matching weitere list instead, because Dictionary.Add throws on a duplicate key.
				// Example: if Soll and Haben are the same ledger account with ID 1200, sachkonten
				// holds one entry and weitereSachkonten the second reference.
				Dictionary<int, ILockableDatensatz3> sachkonten = new Dictionary<int, ILockableDatensatz3>();
				Dictionary<int, ILockableDatensatz3> personenkonten = new Dictionary<int, ILockableDatensatz3>();
				List<IKontoInterface> weitereSachkonten = new List<IKontoInterface>();
				List<IKontoInterface> weiterePersonenkonten = new List<IKontoInterface>();
				// The purchase collective account is used when either side is a supplier;
				// otherwise the sales one is used.
				IKontoInterface sammelkonto = ((KontoSoll.KontoArt == KontoArt.Lieferant || KontoHaben.KontoArt == KontoArt.Lieferant) ? SammelkontoEK : SammelkontoVK);
				// A ledger account is locked as a Sachkonto, and a supplier or customer account as
				// a person account; an account of any other kind is not added here.
				if (kontoSoll is SachKonto)
				{
					sachkonten.Add(kontoSoll.ID, kontoSoll);
				}
				else if (kontoSoll.KontoArt == KontoArt.Lieferant || kontoSoll.KontoArt == KontoArt.Kunde)
				{
					personenkonten.Add(kontoSoll.ID, kontoSoll);
				}
				// The Haben side needs the duplicate check because the Soll side may already have
				// registered the same ID.
				if (kontoHaben is SachKonto)
				{
					if (!sachkonten.ContainsKey(kontoHaben.ID))
					{
						sachkonten.Add(kontoHaben.ID, kontoHaben);
					}
					else
					{
						weitereSachkonten.Add(kontoHaben);
					}
				}
				else if (kontoHaben.KontoArt == KontoArt.Lieferant || kontoHaben.KontoArt == KontoArt.Kunde)
				{
					if (!personenkonten.ContainsKey(kontoHaben.ID))
					{
						personenkonten.Add(kontoHaben.ID, kontoHaben);
					}
					else
					{
						weiterePersonenkonten.Add(kontoHaben);
					}
				}
				// The collective account is locked only when at least one side is a supplier or
				// customer.
				if (sammelkonto != null)
				{
					if (KontoSoll.KontoArt == KontoArt.Lieferant || KontoSoll.KontoArt == KontoArt.Kunde || KontoHaben.KontoArt == KontoArt.Lieferant || KontoHaben.KontoArt == KontoArt.Kunde)
					{
						if (!sachkonten.ContainsKey(sammelkonto.ID))
						{
							sachkonten.Add(sammelkonto.ID, sammelkonto);
						}
						else
						{
							weitereSachkonten.Add(sammelkonto);
						}
					}
				}
				// Tax and withholding-key accounts are collected only when this booking itself is
				// posted; the per-item path does not add them.
				if (Restbetrag == RestbetragDialogResult.AufNull || Restbetrag == RestbetragDialogResult.OPanlegen)
				{
					// A Mehrwertsteuer key locks MwstKonto and a Vorsteuer key locks VStKonto;
					// other key types add neither.
					if (AktStSchl.Schlüsselart == SchlüsselArt.Mehrwertsteuer)
					{
						if (!sachkonten.ContainsKey(MwstKonto.ID))
						{
							sachkonten.Add(MwstKonto.ID, MwstKonto);
						}
						else
						{
							weitereSachkonten.Add(MwstKonto);
						}
					}
					else if (AktStSchl.Schlüsselart == SchlüsselArt.Vorsteuer)
					{
						if (!sachkonten.ContainsKey(VStKonto.ID))
						{
							sachkonten.Add(VStKonto.ID, VStKonto);
						}
						else
						{
							weitereSachkonten.Add(VStKonto);
						}
					}
					if (QStGwStManuellKonto != null)
					{
						if (!sachkonten.ContainsKey(QStGwStManuellKonto.ID))
						{
							sachkonten.Add(QStGwStManuellKonto.ID, QStGwStManuellKonto);
						}
						else
						{
							weitereSachkonten.Add(QStGwStManuellKonto);
						}
					}
					// For each withholding key, the Einkaufskonto is used when the Soll side is a
					// supplier, and VerkaufsKontozumBuchen otherwise. Only KontoSoll is tested
					// here, unlike the EK/VK choice above, which also looks at KontoHaben.
					if (QStSchlüsselGewinn != null)
					{
						if (!sachkonten.ContainsKey((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGewinn.EinkaufsKonto.ID : QStSchlüsselGewinn.VerkaufsKontozumBuchen.ID))
						{
							sachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGewinn.EinkaufsKonto.ID : QStSchlüsselGewinn.VerkaufsKontozumBuchen.ID, (KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGewinn.EinkaufsKonto : QStSchlüsselGewinn.VerkaufsKontozumBuchen);
						}
						else
						{
							weitereSachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGewinn.EinkaufsKonto : QStSchlüsselGewinn.VerkaufsKontozumBuchen);
						}
					}
					if (QStSchlüsselMwSt != null)
					{
						if (!sachkonten.ContainsKey((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselMwSt.EinkaufsKonto.ID : QStSchlüsselMwSt.VerkaufsKontozumBuchen.ID))
						{
							sachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselMwSt.EinkaufsKonto.ID : QStSchlüsselMwSt.VerkaufsKontozumBuchen.ID, (KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselMwSt.EinkaufsKonto : QStSchlüsselMwSt.VerkaufsKontozumBuchen);
						}
						else
						{
							weitereSachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselMwSt.EinkaufsKonto : QStSchlüsselMwSt.VerkaufsKontozumBuchen);
						}
					}
					if (QStSchlüsselGwSt != null)
					{
						if (!sachkonten.ContainsKey((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGwSt.EinkaufsKonto.ID : QStSchlüsselGwSt.VerkaufsKontozumBuchen.ID))
						{
							sachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGwSt.EinkaufsKonto.ID : QStSchlüsselGwSt.VerkaufsKontozumBuchen.ID, (KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGwSt.EinkaufsKonto : QStSchlüsselGwSt.VerkaufsKontozumBuchen);
						}
						else
						{
							weitereSachkonten.Add((KontoSoll.KontoArt == KontoArt.Lieferant) ? QStSchlüsselGwSt.EinkaufsKonto : QStSchlüsselGwSt.VerkaufsKontozumBuchen);
						}
					}
				}
				// For each item, the discount account, the collective account of the item's own
				// booking and, where needed, an exchange-difference account are added.
				foreach (OffenePosten posten in offenePostenListe)
				{
					// A discount account is needed only when the item carries a nonzero discount.
					if (posten.SkontoAbzug != 0m)
					{
						IKontoInterface skontoKonto = posten.Skontosteuerschlüssel.SkontoKonto;
						if (skontoKonto == null)
						{
							// If the item's tax key has no discount account, the configured
							// customer discount account is used for a customer on either side,
							// otherwise the supplier discount account.
							skontoKonto = ((KontoHaben.KontoArt == KontoArt.Kunde || KontoSoll.KontoArt == KontoArt.Kunde) ? fibuParameter.KuSkontikonto : fibuParameter.LiSkontikonto);
						}
						if (!sachkonten.ContainsKey(skontoKonto.ID))
						{
							sachkonten.Add(skontoKonto.ID, skontoKonto);
						}
						else
						{
							weitereSachkonten.Add(skontoKonto);
						}
					}
					// The item's collective account follows the same EK/VK rule as the booking's
					// own.
					IKontoInterface opSammelkonto = ((KontoSoll.KontoArt == KontoArt.Lieferant || KontoHaben.KontoArt == KontoArt.Lieferant) ? posten.AktBuchung.SammelkontoEK : posten.AktBuchung.SammelkontoVK);
					if (opSammelkonto != null)
					{
						if (KontoSoll.KontoArt == KontoArt.Lieferant || KontoSoll.KontoArt == KontoArt.Kunde || KontoHaben.KontoArt == KontoArt.Lieferant || KontoHaben.KontoArt == KontoArt.Kunde)
						{
							if (!sachkonten.ContainsKey(opSammelkonto.ID))
							{
								sachkonten.Add(opSammelkonto.ID, opSammelkonto);
							}
							else
							{
								weitereSachkonten.Add(opSammelkonto);
							}
						}
					}
					// Exchange differences are handled here only on the per-item path, for foreign
					// currency with the null tax key. The item's rate and KursGuV are set before
					// locking so that the account needed is known in advance.
					if (Restbetrag != RestbetragDialogResult.AufNull && Restbetrag != RestbetragDialogResult.OPanlegen && isFremdwährung && AktStSchl.ID == FiBuParameter.NullSteuerschlüssel.ID)
					{
						posten.Zahlungskurs = Kurs;
						posten.KursGuVBerechnen(true, kontoSoll, kontoHaben, isFremdwährung, NachkommaStelle, AktStSchl);
						if (!KursdifferenzNichtVorhanden(posten, währungID))
						{
							IKontoInterface kurskonto;
							// A negative KursGuV uses the expense account, or the income account
							// when the Colombian chart setting is on, and a zero or positive
							// KursGuV uses the income account. Example: KursGuV -3.50 with the
							// setting off gives AufwendungenKurskonto. A missing account throws,
							// which rolls back.
							if (posten.KursGuV < 0m)
							{
								if (fibuParameter.SKRKolumbienEingestellt)
								{
									kurskonto = fibuParameter.ErträgeKurskonto;
								}
								else
								{
									kurskonto = fibuParameter.AufwendungenKurskonto;
								}
								if (kurskonto == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Bitte legen Sie das Konto für Aufwendungen aus Kursdifferenzen in der FiBu-Einrichtung fest!", new object[0]));
								}
							}
							else
							{
								kurskonto = fibuParameter.ErträgeKurskonto;
								if (kurskonto == null)
								{
									throw new ApplicationException(Sprachtools.Translate("Bitte legen Sie das Konto für Erträge aus Kursdifferenzen in der FiBu-Einrichtung fest!", new object[0]));
								}
							}
							if (!sachkonten.ContainsKey(kurskonto.ID))
							{
								sachkonten.Add(kurskonto.ID, kurskonto);
							}
							else
							{
								weitereSachkonten.Add(kurskonto);
							}
						}
					}
				}
				// The accounts are locked only after every one of them is known, so all are locked
				// together in one step.
				kontenSperre.Init(personenkonten, sachkonten);
				kontenSperre.QueryEditMode();
				// Duplicate references get the same locker attached instead of a second lock on
				// the same row.
				if (weitereSachkonten.Count > 0)
				{
					foreach (SachKonto sachKonto in weitereSachkonten)
					{
						sachKonto.SetMultiRowLocker(kontenSperre);
					}
				}
				if (weiterePersonenkonten.Count > 0)
				{
					foreach (PersonKonto personKonto in weiterePersonenkonten)
					{
						personKonto.SetMultiRowLocker(kontenSperre);
					}
				}
				// The operation number runs per fiscal year (JahrID). BuchungsvorgängeBuchen and
				// SkontoVerbuchen return the instance to keep using, so the result is reassigned
				// at each call.
				LaufendeNummer lilaLaufendeNummer = new LaufendeNummer(dbConn, false, "buchungsvorgang bv JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID", "bv.Nummer", "JahrID=" + AktPeriode.JahrID, false);
				if (Restbetrag == RestbetragDialogResult.AufNull || Restbetrag == RestbetragDialogResult.OPanlegen)
				{
					OffenePosten offenePosten = null;
					// AufNull: when a source document exists, the down-payment type is set to
					// Löschung before posting.
					if (Restbetrag == RestbetragDialogResult.AufNull)
					{
						if (urBelegID != 0)
						{
							Anzahlungsart = Anzahlungsart.Löschung;
						}
						// Posting comes first, then the operations; OPVerbuchen returns the item
						// used for the rest of this branch.
						BuchungVerbuchen();
						BuchungsvorgängeBuchen();
						offenePosten = OPVerbuchen(Bankverbindung);
						offenePosten.QueryEditmode();
						// The payment uses ZahlungsArt.Kein, and the assignment covers the
						// absolute remainder with no discount. Example: a remainder of -250 gives
						// a ZahlungsBetrag of 250.
						aktZahlung = new Zahlung(user, ZahlungsArt.Kein);
						aktZahlung.Währung = Währung;
						aktZahlung.Kurs = Kurs;
						aktZahlung.QueryEditmode();
						aktPosition = new Zahlungsposition(user, aktZahlung);
						opZahlungZuordnung = new OPZahlungZuordnung(user, aktPosition, offenePosten);
						opZahlungZuordnung.ZahlungsBetrag = Math.Abs(offenePosten.Restbetrag);
						opZahlungZuordnung.SkontoAbzug = 0m;
						opZahlungZuordnung.Save();
						aktPosition.SkontoBetrag = offenePosten.SkontoAbzug;
						aktPosition.OPBetrag = offenePosten.Restbetrag;
						aktPosition.KundenNummer = offenePosten.Geschäftspartner.KontoArt.Bezeichnung + " " + offenePosten.Geschäftspartner.KontoNr;
						aktPosition.KundenOrt = offenePosten.Geschäftspartner.Anschrift.Ort;
						aktPosition.Firmenname = offenePosten.Geschäftspartner.FirmBez1;
						aktPosition.Firmenname2 = offenePosten.Geschäftspartner.FirmBez2;
						aktPosition.Firmenname3 = offenePosten.Geschäftspartner.FirmBez3;
						aktPosition.Betrag = Betrag;
						aktPosition.Save();
						// The item is blocked for payment before it is saved and released from
						// edit mode.
						offenePosten.ZahlungGesperrt = true;
						offenePosten.Save();
						offenePosten.LeaveEditmode();
						// Exactly one record is posted, so the total is the absolute booking
						// amount.
						aktZahlung.GesamtBetrag = Math.Abs(Betrag);
						aktZahlung.AnzahlDatensätze = 1;
						aktZahlung.Herkunft = Herkunft.Kein;
						aktZahlung.Verbucht = true;
						aktZahlung.Save();
						aktZahlung.LeaveEditmode();
						// Both IDs must be set on this booking before SaveOP runs.
						ZahlungID = aktZahlung.ID;
						OPBuchungID = offenePosten.AktBuchung.ID;
						SaveOP();
						if (urBelegID != 0)
						{
							bool editiermodusGesetzt = false;
							IBeleg gewählterBeleg;
							// The caller's document is used only when its ID matches; otherwise it
							// is loaded by urBelegID.
							if (Beleg == null || Beleg.ID != urBelegID)
							{
								IBeleg geladenerBeleg = new Beleg_aus_DB(urBelegID);
								gewählterBeleg = geladenerBeleg;
							}
							else
							{
								gewählterBeleg = Beleg;
							}
							IBeleg urBeleg = gewählterBeleg;
							try
							{
								// Edit mode is requested, and later left, only when it was not
								// already active on the chosen document; a document the caller
								// is already editing stays in edit mode.
								if (!urBeleg.Editiermodus)
								{
									urBeleg.QueryEditmode();
									editiermodusGesetzt = true;
								}
								// Paid status and last payment date depend on Bezahlt, while
								// Verbucht and Abgeschlossen are set on every run.
								if (Bezahlt)
								{
									urBeleg.Bezahlt = true;
									urBeleg.LetzteZahlung = Belegdatum;
								}
								urBeleg.Verbucht = true;
								urBeleg.Abgeschlossen = true;
								urBeleg.BereitsBezahlt = BereitsBezahlt(offenePosten);
								urBeleg.Save();
							}
							catch (ApplicationException ex)
							{
								throw ex;
							}
							finally
							{
								if (editiermodusGesetzt)
								{
									urBeleg.LeaveEditmode();
								}
							}
						}
					}
					else if (Restbetrag == RestbetragDialogResult.OPanlegen)
					{
						// OPanlegen: with OPDatev origin, the item is first reversed with this
						// Betrag and SkontoBetrag, and its amounts are later negated instead of
						// overwritten.
						bool opDatevHerkunft = Herkunft == Herkunft.OPDatev;
						offenePosten = offenePostenListe[0];
						// The collective accounts are taken from the item's own booking so that
						// this posting uses the same ones.
						SammelkontoEK = offenePosten.AktBuchung.SammelkontoEK;
						SammelkontoVK = offenePosten.AktBuchung.SammelkontoVK;
						if (opDatevHerkunft)
						{
							offenePosten.OPRückgängigAusbuchen(Betrag, SkontoBetrag);
						}
						// For a foreign transfer in a currency other than the client currency,
						// Betrag is converted by dividing by Kurs and rounding with FMath.Round.
						// Example: 110 at rate 1.1 gives 100.
						if (ZahlungsArt == ZahlungsArt.Auslandsüberweisung && währungID != Mandant.Current.WährungID)
						{
							Betrag = FMath.Round(Betrag / Kurs);
						}
						Anzahlungsart = offenePosten.AktBuchung.Anzahlungsart;
						BuchungVerbuchen();
						BuchungsvorgängeBuchen();
						aktZahlung = new Zahlung(user, Zahlungsart);
						aktZahlung.Währung = Währung;
						aktZahlung.Kurs = Kurs;
						aktZahlung.QueryEditmode();
						// This check follows posting, so a thrown exception undoes that posting
						// through the rollback.
						if (offenePosten.ZVSammel)
						{
							throw new ApplicationException(Sprachtools.Translate("Der Offene Posten kann nicht mehr manuell ausgebucht werden. Es ist die Funktion 'Zahlungen buchen' zu verwenden.", new object[0]));
						}
						offenePosten.QueryEditmode();
						// SkontoVerbuchen runs with the item already in edit mode.
						lilaLaufendeNummer = SkontoVerbuchen(offenePosten, lilaLaufendeNummer);
						aktPosition = new Zahlungsposition(user, aktZahlung);
						aktPosition.SkontoBetrag = offenePosten.SkontoAbzug;
						aktPosition.OPBetrag = offenePosten.Restbetrag;
						aktPosition.KundenNummer = offenePosten.Geschäftspartner.KontoArt.Bezeichnung + " " + offenePosten.Geschäftspartner.KontoNr;
						aktPosition.KundenOrt = offenePosten.Geschäftspartner.Anschrift.Ort;
						aktPosition.Firmenname = offenePosten.Geschäftspartner.FirmBez1;
						aktPosition.Firmenname2 = offenePosten.Geschäftspartner.FirmBez2;
						aktPosition.Firmenname3 = offenePosten.Geschäftspartner.FirmBez3;
						opZahlungZuordnung = new OPZahlungZuordnung(user, aktPosition, offenePosten);
						opZahlungZuordnung.ZahlungsBetrag = Betrag;
						opZahlungZuordnung.SkontoAbzug = offenePosten.SkontoAbzug;
						opZahlungZuordnung.Save();
						aktPosition.Betrag = Betrag;
						// Without OPDatev origin, the item takes Betrag as its payment and
						// OPrestbetrag as its remainder. With it, both values change sign.
						// Example: a ZahlungsBetrag of 80 becomes -80.
						if (!opDatevHerkunft)
						{
							offenePosten.ZahlungsBetrag = Betrag;
							offenePosten.Restbetrag = OPrestbetrag;
						}
						else
						{
							offenePosten.ZahlungsBetrag = offenePosten.ZahlungsBetrag * -1m;
							offenePosten.Restbetrag = offenePosten.Restbetrag * -1m;
						}
						offenePosten.Save();
						offenePosten.LeaveEditmode();
						// The exchange difference is booked after the item has been saved with its
						// new amounts.
						aktZahlung.GesamtBetrag += Betrag;
						aktZahlung.AnzahlDatensätze++;
						aktZahlung.KursDifferenzBuchen(this, offenePosten);
						aktPosition.Save();
						// The item's source document is freshly loaded, so it always enters and
						// leaves edit mode. It is marked unpaid, and its last payment date is
						// cleared.
						if (offenePosten.AktBuchung.urBelegID != 0)
						{
							IBeleg opBeleg = new Beleg_aus_DB(offenePosten.AktBuchung.urBelegID);
							try
							{
								opBeleg.QueryEditmode();
								opBeleg.Bezahlt = false;
								opBeleg.LetzteZahlung = null;
								opBeleg.BereitsBezahlt = BereitsBezahlt(offenePosten);
								opBeleg.Save();
							}
							catch (ApplicationException ex)
							{
								throw ex;
							}
							finally
							{
								opBeleg.LeaveEditmode();
							}
						}
						aktZahlung.Herkunft = Herkunft.Kein;
						aktZahlung.Verbucht = true;
						aktZahlung.Save();
						aktZahlung.LeaveEditmode();
						ZahlungID = aktZahlung.ID;
						OPBuchungID = offenePosten.AktBuchung.ID;
						SaveOP();
					}
					// At this point offenePosten is set on both branches. A follow-up booking runs
					// only for a partner with a type, passing true for a supplier.
					if (offenePosten.Geschäftspartner.Typ != GeschäftspartnerTyp.Kein)
					{
						Zahlung.Folgebuchung(offenePosten.Geschäftspartner.Typ == GeschäftspartnerTyp.Lieferant, offenePosten, aktPosition.Betrag, Belegdatum, Belegnummer1, Belegnummer2, BuchungText, AktSitzung, Herkunft.Kein, this, Fakturahinweis, LeistungsDatum);
					}
					// After the carry-forward booking, both consistency checks run; a failure
					// throws, and the catch blocks roll everything back.
					Vortragsbuchung.VortragsBuchungManuell(this, AktPeriode.Geschäftsjahr, fibuParameter, false, false);
					if (!KonsistenzPrüfungSumme())
					{
						throw new ZephirIllegalOperationException(KonsistenzWarnung_Summe);
					}
					if (!KonsistenzPrüfungOPSumme())
					{
						throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
					}
					// Documents stored under the OP booking are linked to this booking's ID.
					if (VerweisManager.Instanz.EcoDMSEingestellt && ecoDmsClient != null)
					{
						List<IEcoDmsDokument> dokumente = EcodmsDokumenteLaden(OPBuchungID);
						if (dokumente != null && dokumente.Count > 0)
						{
							ecoDmsClient.VerknüpfeDoks(false, dokumente, ID, DmsOrdnerEnum.Standardbuchung, true);
						}
					}
					Buchungsliste.Add(this);
				}
				else
				{
					// Every other choice: each item gets its own payment and its own new
					// Standardbuchung.
					foreach (OffenePosten posten in offenePostenListe)
					{
						aktZahlung = new Zahlung(user, Zahlungsart);
						aktZahlung.Währung = Währung;
						aktZahlung.Kurs = Kurs;
						aktZahlung.QueryEditmode();
						if (posten.ZVSammel)
						{
							throw new ApplicationException(Sprachtools.Translate("Der Offene Posten kann nicht mehr manuell ausgebucht werden. Es ist die Funktion 'Zahlungen buchen' zu verwenden", new object[0]));
						}
						posten.QueryEditmode();
						// The remainder is added to the item's payment amount before the item is
						// saved.
						posten.ZahlungsBetrag += posten.Restbetrag;
						posten.Save();
						posten.LeaveEditmode();
						// In correction mode this booking is deleted once; the deleted flag stops
						// a repeat for later items.
						if (Korrekturmodus && !deleted)
						{
							Delete();
						}
						// The new booking copies session, currency, rate, dates, cancellation data
						// and texts from this one, and its booking date is the database server's
						// current date.
						Standardbuchung lilaStandardbuchung = new Standardbuchung(user);
						lilaStandardbuchung.BuchungDatum = dbConn.GetDateTime().Date;
						lilaStandardbuchung.AktSitzung = AktSitzung;
						lilaStandardbuchung.Währung = Währung;
						lilaStandardbuchung.Kurs = Kurs;
						lilaStandardbuchung.kassenbelegID = KassenbelegID;
						lilaStandardbuchung.SammelkontoEK = posten.AktBuchung.SammelkontoEK;
						lilaStandardbuchung.SammelkontoVK = posten.AktBuchung.SammelkontoVK;
						// Sides are kept for a supplier on Soll or a customer on Soll with a
						// positive remainder, or for either on Haben with a negative remainder;
						// otherwise they are swapped. Example: customer on Soll with a remainder
						// of -40 swaps the sides.
						if ((KontoSoll.KontoArt == KontoArt.Lieferant && posten.Restbetrag > 0m) || (KontoHaben.KontoArt == KontoArt.Lieferant && posten.Restbetrag < 0m) || (KontoHaben.KontoArt == KontoArt.Kunde && posten.Restbetrag < 0m) || (KontoSoll.KontoArt == KontoArt.Kunde && posten.Restbetrag > 0m))
						{
							lilaStandardbuchung.KontoSoll = KontoSoll;
							lilaStandardbuchung.KontoHaben = KontoHaben;
						}
						else
						{
							lilaStandardbuchung.KontoSoll = KontoHaben;
							lilaStandardbuchung.KontoHaben = KontoSoll;
						}
						lilaStandardbuchung.Belegdatum = Belegdatum;
						lilaStandardbuchung.LeistungsDatum = LeistungsDatum;
						lilaStandardbuchung.StornoDatum = StornoDatum;
						lilaStandardbuchung.Storniert = Storniert;
						lilaStandardbuchung.StornierungsUrBuchungID = StornierungsUrBuchungID;
						lilaStandardbuchung.Herkunft = Herkunft.Kein;
						lilaStandardbuchung.Anzahlungsart = posten.AktBuchung.Anzahlungsart;
						lilaStandardbuchung.AusgangBuchText = AusgangBuchText;
						lilaStandardbuchung.BuchungText = BuchungText;
						lilaStandardbuchung.Fakturahinweis = posten.AktBuchung.Fakturahinweis;
						lilaStandardbuchung.AktStSchl = AktStSchl;
						// SkontoEin is copied only when there is a discount, and the item's
						// discount is added to SkontoBetrag.
						if (posten.SkontoAbzug != 0m)
						{
							lilaStandardbuchung.SkontoEin = SkontoEin;
						}
						lilaStandardbuchung.SkontoBetrag += posten.SkontoAbzug;
						lilaStandardbuchung.UrsprungsBelegnummer1 = posten.BelegNr1;
						lilaStandardbuchung.ZahlungID = aktZahlung.ID;
						lilaStandardbuchung.OPBuchungID = posten.AktBuchung.ID;
						lilaStandardbuchung.Belegnummer1 = posten.BelegNr1;
						lilaStandardbuchung.Belegnummer2 = posten.BelegNr2;
						// The amount is the absolute remainder minus the discount, converted by
						// Kurs for a foreign transfer. Example: a remainder of -500 with a
						// discount of 10 gives 490.
						if (ZahlungsArt == ZahlungsArt.Auslandsüberweisung && währungID != Mandant.Current.WährungID)
						{
							lilaStandardbuchung.Betrag = FMath.Round((Math.Abs(posten.Restbetrag) - posten.SkontoAbzug) / Kurs);
						}
						else
						{
							lilaStandardbuchung.Betrag = Math.Abs(posten.Restbetrag) - posten.SkontoAbzug;
						}
						// Posting, operations and discount run in this order, and the running
						// number is passed from one call to the next.
						lilaStandardbuchung.BuchungVerbuchen();
						lilaLaufendeNummer = lilaStandardbuchung.BuchungsvorgängeBuchen(posten, lilaLaufendeNummer);
						lilaLaufendeNummer = lilaStandardbuchung.SkontoVerbuchen(posten, lilaLaufendeNummer);
						aktPosition = new Zahlungsposition(lilaStandardbuchung.user, aktZahlung);
						aktPosition.SkontoBetrag = posten.SkontoAbzug;
						aktPosition.OPBetrag = posten.Restbetrag;
						aktPosition.KundenNummer = posten.Geschäftspartner.KontoArt.Bezeichnung + " " + posten.Geschäftspartner.KontoNr;
						aktPosition.KundenOrt = posten.Geschäftspartner.Anschrift.Ort;
						aktPosition.Firmenname = posten.Geschäftspartner.FirmBez1;
						aktPosition.Firmenname2 = posten.Geschäftspartner.FirmBez2;
						aktPosition.Firmenname3 = posten.Geschäftspartner.FirmBez3;
						opZahlungZuordnung = new OPZahlungZuordnung(user, aktPosition, posten);
						opZahlungZuordnung.ZahlungsBetrag = Math.Abs(posten.Restbetrag) - posten.SkontoAbzug;
						opZahlungZuordnung.SkontoAbzug = posten.SkontoAbzug;
						opZahlungZuordnung.Save();
						// A negative remainder subtracts from the total and a positive one adds to
						// it; the total is made absolute further down. Example: a remainder of
						// -300 with no discount takes the total to -300, which becomes 300.
						bool positiv = posten.Restbetrag < 0m;
						aktPosition.Betrag = Math.Abs(posten.Restbetrag) - posten.SkontoAbzug;
						// The item is written off with the new booking's document date after its
						// assignment has been saved.
						posten.OPAusbuchen(new ZephirDate(lilaStandardbuchung.Belegdatum));
						if (positiv)
						{
							aktZahlung.GesamtBetrag -= aktPosition.Betrag;
						}
						else
						{
							aktZahlung.GesamtBetrag += aktPosition.Betrag;
						}
						aktZahlung.AnzahlDatensätze++;
						aktZahlung.KursDifferenzBuchen(lilaStandardbuchung, posten);
						aktPosition.Save();
						// The caller's document is reused when its ID matches. Edit mode is
						// entered only if it was not already active and is left only if this code
						// entered it and it is still active. BereitsBezahlt is not updated for a
						// proforma invoice.
						if (posten.AktBuchung.urBelegID != 0)
						{
							IBeleg gewählterBeleg;
							bool editiermodusSetzen;
							if (Beleg == null || Beleg.ID != posten.AktBuchung.urBelegID)
							{
								IBeleg geladenerBeleg = new Beleg_aus_DB(posten.AktBuchung.urBelegID);
								gewählterBeleg = geladenerBeleg;
							}
							else
							{
								gewählterBeleg = Beleg;
							}
							IBeleg urBeleg = gewählterBeleg;
							editiermodusSetzen = !urBeleg.Editiermodus;
							try
							{
								if (editiermodusSetzen)
								{
									urBeleg.QueryEditmode();
								}
								urBeleg.Bezahlt = true;
								if (!BelegTypen.IstProformarechnung(urBeleg.BelegTyp))
								{
									urBeleg.BereitsBezahlt = lilaStandardbuchung.BereitsBezahlt(posten);
								}
								urBeleg.LetzteZahlung = lilaStandardbuchung.Belegdatum;
								urBeleg.Save();
							}
							catch (ApplicationException ex)
							{
								throw ex;
							}
							finally
							{
								if (editiermodusSetzen && urBeleg.Editiermodus)
								{
									urBeleg.LeaveEditmode();
								}
							}
						}
						// Abs here turns a total built by subtraction back into a positive amount.
						aktZahlung.GesamtBetrag = Math.Abs(aktZahlung.GesamtBetrag);
						aktZahlung.Herkunft = Herkunft.Kein;
						aktZahlung.Verbucht = true;
						aktZahlung.Save();
						aktZahlung.LeaveEditmode();
						// The follow-up, carry-forward, consistency checks and document linking
						// match the single-item path but use the new booking and the item's own
						// Fakturahinweis.
						if (posten.Geschäftspartner.Typ != GeschäftspartnerTyp.Kein)
						{
							Zahlung.Folgebuchung(posten.Geschäftspartner.Typ == GeschäftspartnerTyp.Lieferant, posten, aktPosition.Betrag, lilaStandardbuchung.Belegdatum, lilaStandardbuchung.Belegnummer1, lilaStandardbuchung.Belegnummer2, lilaStandardbuchung.BuchungText, lilaStandardbuchung.AktSitzung, Herkunft.Kein, lilaStandardbuchung, posten.AktBuchung.Fakturahinweis, LeistungsDatum);
						}
						Vortragsbuchung.VortragsBuchungManuell(lilaStandardbuchung, lilaStandardbuchung.AktPeriode.Geschäftsjahr, fibuParameter, false, false);
						if (!lilaStandardbuchung.KonsistenzPrüfungSumme())
						{
							throw new ZephirIllegalOperationException(KonsistenzWarnung_Summe);
						}
						if (!lilaStandardbuchung.KonsistenzPrüfungOPSumme())
						{
							throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
						}
						if (VerweisManager.Instanz.EcoDMSEingestellt && ecoDmsClient != null)
						{
							List<IEcoDmsDokument> dokumente = EcodmsDokumenteLaden(lilaStandardbuchung.OPBuchungID);
							if (dokumente != null && dokumente.Count > 0)
							{
								ecoDmsClient.VerknüpfeDoks(false, dokumente, lilaStandardbuchung.ID, DmsOrdnerEnum.Standardbuchung, true);
							}
						}
						Buchungsliste.Add(lilaStandardbuchung);
					}
				}
				// The flags are cleared only after a successful commit.
				dbConn.Commit_OBSOLETE();
				isnew = false;
				modified = false;
				return true;
			}
			catch (ApplicationException ex)
			{
				// OP data is reset before the rollback. An ApplicationException is rethrown
				// wrapped with a translated prefix, and any other exception is rethrown unchanged.
				OPDatenZurückSetzen();
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler in der Buchung aufgetreten.\n{0}", ex.Message), ex);
			}
			catch (Exception)
			{
				OPDatenZurückSetzen();
				dbConn.Rollback_OBSOLETE();
				throw;
			}
			finally
			{
				// The accounts are released only when multi-row locking is in use; this also runs
				// when an exception is thrown.
				if (MRL_Base.MRLVerwenden)
				{
					kontenSperre.LeaveEditMode();
				}
			}
		}
	}
}
