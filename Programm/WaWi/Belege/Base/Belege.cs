/*
 * Static helper collection for purchase and sales documents (Belege) and their positions. It picks
 * contact persons, copies article data into a position, and splits a position into ArtikelObjekt
 * entries per storage place. It also computes prices, discounts and weights, derives document
 * status and serial or batch handling, checks credit limit and deliverability, renumbers
 * positions, and loads predecessor and follow-up position info through SQL. The only shared state
 * is the setup object cached in einr on first access; the other members work on the objects passed
 * in and on the database. A typical chain is ArtikeldatenInPosÜbernehmen → SteuerschlüsselZuweisen
 * → SteuerschlüsselGeändert. BasisPositionsArtikelIDListe feeds PositionsArtikelIDListe and both
 * deliverability checks, and SerialTest hands bills of materials to StücklistenSerialTest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using Ansprechpartner = WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner;
using WaWi.Belege.Einkauf;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.Verkauf;
using WaWi.Stückliste;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Base
{
	/// <summary>
	/// Holds only static members; the private constructor below keeps it from being instantiated.
	/// </summary>
	public class Belege
	{
		/// <summary>
		/// Number of tax key slots per document; the code here addresses Beleg.Steuerschlüssel[0],
		/// [1] and [2], and the selection dialog in SteuerschlüsselZuweisen offers exactly these
		/// three.
		/// </summary>
		public const int StSchlCount = 3;
		/// <summary>
		/// Cached setup, null until the Einrichtung getter first runs; nothing in this class resets
		/// it, so later setup changes are not picked up by these methods during the process
		/// lifetime.
		/// </summary>
		private static ZephirEinrichtung einr;

		private Belege()
		{
		}

		private static ZephirEinrichtung Einrichtung
		{
			get
			{
				// Loads the setup once and stores it in einr; every later read returns the same
				// instance.
				return einr ?? (einr = ZephirEinrichtung.GetEinrichtung());
			}
		}

		/// <summary>
		/// Decimal places configured for unit prices, read from the cached setup.
		/// </summary>
		public static int AnzahlEinzelpreisNKS
		{
			get { return Einrichtung.EinzelpreiseNKS; }
		}

		/// <summary>
		///     Sucht soweit möglich den vermutlich am besten passenden Ansprechpartner zum Beleg. Beim
		///     ersten Ansprechpartner wird es nahezu immer ein Treffer sein (Eine Ausnahme stellt PROFORMA
		///     dar)
		/// </summary>
		/// <param name="Typ">Der Belegtyp, zu dem der Ansprechpartner gesucht wird</param>
		/// <param name="Firma">Die Firma des Belegs</param>
		public static Ansprechpartner AnspVorauswahl(BelegTyp Typ, Geschäftspartner.Geschäftspartner Firma) {
			// Non-strict search: if no contact matches the document type, the first non-archived
			// contact is still returned.
			return AnspVorauswahl(Typ, Firma, false);
		}

		/// <summary>
		///     Sucht soweit möglich den vermutlich am besten passenden Ansprechpartner zum Beleg. Beim
		///     ersten Ansprechpartner wird es nahezu immer ein Treffer sein (Eine Ausnahme stellt PROFORMA
		///     dar)
		/// </summary>
		/// <param name="Typ">Der Belegtyp, zu dem der Ansprechpartner gesucht wird</param>
		/// <param name="Firma">Die Firma des Belegs</param>
		/// <param name="NurPassendeOderEinziger">
		///     Wenn Ja, wird qualifiziert geprüft. Ist gar kein passender
		///     Ansprechpartner vorhanden, kann aber ein nicht passender davon aber immerhin angegeben werden,
		///     wird er dennoch ausgewählt. Nicht empfehlenswert. Ist dieses Flag gesetzt, ist die Chance, dass
		///     dann kein Ansprechpartner ausgewählt wird höher. Noch Empfehlenswerter ist es, bei diesem Flag
		///     und NULL ausgewähltem Ansprechpartner den Ansprechpartnerdialog zu zeigen.
		/// </param>
		public static Ansprechpartner AnspVorauswahl(BelegTyp Typ, Geschäftspartner.Geschäftspartner Firma, bool NurPassendeOderEinziger)
		{
			// Without any contact there is nothing to choose, so callers must handle a null
			// result.
			if (Firma.Ansprechpartner == null || Firma.Ansprechpartner.Count == 0)
			{
				return null;
			}

			// Der (fast) immer gültige Abschnitt.
			foreach (Ansprechpartner Ansp in Firma.Ansprechpartner)
			{
				// Each document type is paired with one contact flag; the first contact in list
				// order whose flag fits wins. Example: a Lieferschein accepts a contact with
				// VersandInfo or Lieferschein set, a Bestellung uses the Auftrag flag. Types not
				// listed here, such as Rüstschein, never match and go to the fallback below.
				if ((Typ == BelegTyp.Preisanfrage && Ansp.Angebot)
					|| ((Typ == BelegTyp.Bestellung || Typ == BelegTyp.AbrufBestellung) && Ansp.Auftrag)
					|| (Typ == BelegTyp.VorlageBelegEK && Ansp.Auftrag)
					|| (Typ == BelegTyp.ProformarechnungEK && Ansp.Rechnung)
					|| (Typ == BelegTyp.Eingangsrechnung && Ansp.Rechnung)
					|| (Typ == BelegTyp.GutschriftEK && Ansp.Gutschrift)
					|| (Typ == BelegTyp.Warenrückgabe && Ansp.Rueckgabe)
					|| (BelegTypen.IstRückgabeauftrag(Typ) && Ansp.Rueckgabe)
					|| (Typ == BelegTyp.Wareneingang && Ansp.Lieferschein)
					|| (Typ == BelegTyp.Beistelllieferschein && Ansp.Beistellung)
					|| (Typ == BelegTyp.Angebot && Ansp.Angebot)
					|| ((Typ == BelegTyp.Auftrag || Typ == BelegTyp.AbrufAuftrag) && Ansp.Auftrag)
					|| (Typ == BelegTyp.VorlageBelegVK && Ansp.Auftrag)
					|| (Typ == BelegTyp.Lieferschein && Ansp.VersandInfo)
					|| (Typ == BelegTyp.Lieferschein && Ansp.Lieferschein)
					|| (Typ == BelegTyp.Ausgangsrechnung && Ansp.Rechnung)
					|| (Typ == BelegTyp.ProformarechnungVK && Ansp.Rechnung)
					|| (Typ == BelegTyp.Warenrücknahme && Ansp.Rueckgabe)
					|| (BelegTypen.IstRücknahmeauftrag(Typ) && Ansp.Rueckgabe)
					|| (Typ == BelegTyp.GutschriftVK && Ansp.Gutschrift)
					|| (Typ == BelegTyp.Beistelleingang && Ansp.Beistellung))
				{
					// Archived contacts are skipped even when their flag fits, and the loop moves
					// on to the next contact.
					if (!Ansp.Archiviert)
					{
						return Ansp;
					}
				}
			}
			// Strict mode with several contacts and no match yields null, so the caller can show a
			// selection dialog. With exactly one contact it falls through, and that single contact
			// is returned if it is not archived.
			if (NurPassendeOderEinziger && Firma.Ansprechpartner.Count > 1)
				return null;

			// Fallback: first non-archived contact regardless of flags; null when every contact is
			// archived.
			foreach (Ansprechpartner Ansp in Firma.Ansprechpartner)
			{
				if (!Ansp.Archiviert)
				{
					return Ansp;
				}
			}

			return null;
		}

		/// <summary>
		///     Diese Methode übergibt den Artikel an die Position Pos und die zwar sowohl bei der Anbindung
		///     eines schon bestehenden Artikels, als auch beim Erzeugen eines neuen Artikels.
		/// </summary>
		/// <param name="Pos">IArtikelPosition hinter der der Wert übergeben werden soll.</param>
		/// <param name="Artikel">Artikel Variante</param>
		/// <param name="IstFolgeartikel">
		///     Bestimmt die Suchreihenfolge für Kostenträger und Kostenstelle
		///     (Basisposition bevorzugen oder Folgepositionen bevorzugen)
		/// </param>
		/// <param name="Einheitüberschreiben">
		///     Bestimmt ob die Einheit immer überschrieben werden soll, oder es hier schon eine
		///     Einheit geben kann
		/// </param>
		public static void ArtikeldatenInPosÜbernehmen(IArtikelPosition Pos, Variante Artikel, bool IstFolgeartikel = false,
		 IArtikelPosition OrigPos = null, bool Einheitüberschreiben = true)
		{
			// Artikel is dereferenced right away, so it must not be null; its base article
			// supplies units, accounts and price quantities.
			Basisartikel BasisArt = Artikel.BasisArtikel;
			Pos.Artikel = Artikel;

			// Purchase documents take the EK unit, cost account and EK quantity, sales documents
			// the VK unit, revenue account and VK quantity. On the purchase side the unit is only
			// replaced when no sales unit was chosen and Einheitüberschreiben is true; the sales
			// side replaces it in every case.
			if (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp))
			{
				if (!Pos.bVerkaufseinheitAusgewählt & Einheitüberschreiben)
				{
					Pos.WaWiEinheit = BasisArt.EkEinheit;
				}
				Pos.FiBuKonto = BasisArt.Kostenkonto;
				Pos.MengeProPreis = BasisArt.EKMenge;
			}
			else
			{
				Pos.WaWiEinheit = BasisArt.VkEinheit;

				Pos.FiBuKonto = BasisArt.Erlöskonto;
				Pos.MengeProPreis = BasisArt.VKMenge;
			}
			if (FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SKRKolumbienEingestellt)
			{
				Pos.SammelkontoEK = BasisArt.SammelkontoEK;
				Pos.SammelkontoVK = BasisArt.SammelkontoVK;
			}

			Pos.SammelkontoEK = BasisArt.SammelkontoEK;
			Pos.SammelkontoVK = BasisArt.SammelkontoVK;

			// The display factor and its direction flag are copied for the position; the price
			// below uses the separate calculation factor.
			Pos.EinheitUmrechnungsFaktor = BasisArt.FaktorEkZuLagerZurAnzeige;
			Pos.bFaktorLagerZuEk = BasisArt.bFaktorLagerZuEk;
			Pos.ArtikelNummer = Artikel.QualifizierteNummer;
			Pos.ArtikelNummer2 = Artikel.Artikelnummer2;
			Pos.Bezeichnung1 = Artikel.Bezeichnung;
			Pos.Bezeichnung2 = Artikel.Beschreibung;
			Pos.Bestellnummer = Artikel.Herstellernummer;
			Pos.Zeichnungsnummer = BasisArt.Zeichnungsnummer;
			Pos.Version = BasisArt.Version;
			// The purchase price (net or gross as the document requires) per EKMenge is rescaled
			// to VKMenge and divided by the calculation factor. Example: EK 10.00 for EKMenge 1,
			// VKMenge 100, factor 10 → 10 / 1 × 100 / 10 = 100. EKMenge and the factor must be
			// non-zero, or the decimal division throws DivideByZeroException.
			Pos.EKP = FMath.Round(Artikel.GetEK(Artikel.EKP, Pos.Beleg.BruttoNetto) / BasisArt.EKMenge * BasisArt.VKMenge
			 / BasisArt.FaktorEkZuLagerZurBerechnung);

			// Language is derived from the partner's country (0 without a partner) and the
			// contact's language ID and ISO code (0 and "" without a contact).
			int SprachID = Sprache.SpracheSuchen(
				Pos.Beleg.Geschäftspartner == null ? 0 : Pos.Beleg.Geschäftspartner.Anschrift.LandID,
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.SprachID : 0,
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzeliso : "", Einrichtung, true,
				false);
			bool bSprache;
			// Long and short texts are picked in the document language through SprachTextHolen;
			// the found flag is ignored, and the result is null when the base article has no
			// texts.
			Pos.LangText = SprachTextHolen(BasisArt.LangBeschreibung, SprachID,
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzeliso : "",
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out bSprache);
			Pos.KurzText = SprachTextHolen(BasisArt.KurzBeschreibung, SprachID,
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzeliso : "",
				Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out bSprache);
			// Language variants of the article names are only set when the article has them;
			// otherwise the position keeps its previous values.
			if (Artikel.ArtikelbezeichnungSprachvarianten != null)
			{
				Pos.ArtikelbezeichnungSprachvariante = SprachTextHolen(Artikel.ArtikelbezeichnungSprachvarianten, SprachID,
					Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzeliso : "",
					Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out bSprache);
			}

			if (Artikel.Artikelbezeichnung2Sprachvarianten != null)
			{
				Pos.Artikelbezeichnung2Sprachvariante = SprachTextHolen(Artikel.Artikelbezeichnung2Sprachvarianten, SprachID,
					Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzeliso : "",
					Pos.Beleg.Ansprechpartner != null ? Pos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out bSprache);
			}

			// The base article's default storage becomes the target only when the variant has none
			// of its own; otherwise ZielLager stays as it is.
			if (Pos.Artikel.DefaultLager == null && BasisArt.DefaultLager != null)
				Pos.ZielLager = BasisArt.DefaultLager;

			bool bAendern;
			// Assigning the tax key also overwrites cost centre and cost unit with the document
			// defaults through SteuerschlüsselGeändert; the returned account flag is not used
			// here.
			SteuerschlüsselZuweisen(Pos, Artikel, out bAendern);

			// Because the step above has just written the document defaults, the base article's
			// cost centre only applies when that default was null. Follow-up articles always
			// replace it: with OrigPos they copy the original position's value, without it they
			// take the base article's.
			if (Pos.Kostenstelle == null || IstFolgeartikel)
			{
				Pos.Kostenstelle = (IstFolgeartikel && OrigPos != null) ? OrigPos.Kostenstelle : BasisArt.Kostenstelle;
			}

			// Same rule as for the cost centre, applied to the cost unit.
			if (Pos.Kostenträger == null || IstFolgeartikel)
			{
				Pos.Kostenträger = (IstFolgeartikel && OrigPos != null) ? OrigPos.Kostenträger : BasisArt.Kostenträger;
			}
		}

		/// <summary>
		/// Renames the article number in every row of bestellungartikelpositionen that carries the
		/// old number, across all documents; identical numbers cause no query. Both values go
		/// through DbTools.ValueToDBValue before being placed in the SQL.
		/// </summary>
		public static void ArtikelnummerAktualisieren(string AlteNummer, string NeueNummer)
		{
			if (AlteNummer != NeueNummer)
			{
				DbConnection.Current.nonquery(
					"UPDATE bestellungartikelpositionen SET aArtikelNummer=" + DbTools.ValueToDBValue(NeueNummer)
					 + " WHERE aArtikelNummer=" + DbTools.ValueToDBValue(AlteNummer));
			}
		}

		/// <summary>
		///     Liefert die ID's aller Artikel, die zum Erfüllen der angegebenen Menge dieser Position nötig
		///     sind.
		/// </summary>
		/// <param name="Pos">Artikelposition als "holder" der Informationen.</param>
		/// <param name="ArtikelObjekt">Der Artikel dieser Position.</param>
		/// <param name="Menge">Menge, die von der Liste und der Multiplikation berücksichtigt werden soll.</param>
		/// <returns>Liste aller ArtikelObjekte, die durch diese Position abgedeckt werden.</returns>
		public static List<ArtikelObjekt> BasisPositionsArtikelIDListe(IArtikelPosition Pos, IDatensatz ArtikelObjekt, decimal Menge)
		{
			// Shortcut with KeineSerials false.
			return BasisPositionsArtikelIDListe(Pos, ArtikelObjekt, Menge, false);
		}

		/// <summary>
		///     Liefert die ID's aller Artikel, die zum Erfüllen der angegebenen Menge dieser Position
		///     benötigt werden.
		/// </summary>
		/// <param name="Pos">Artikelposition als "holder" der Informationen.</param>
		/// <param name="ArtikelObjekt">Der Artikel dieser Position.</param>
		/// <param name="Menge">Menge, die von der Liste und der Multiplikation berücksichtigt werden soll.</param>
		/// <param name="KeineSerials">Eine Unterscheidung zwischen Ein- und Verkauf im Bezug zu Stücklisten.</param>
		/// <returns>Liste aller ArtikelObjekte, die durch diese Position abgedeckt werden.</returns>
		public static List<ArtikelObjekt> BasisPositionsArtikelIDListe(IArtikelPosition Pos, IDatensatz ArtikelObjekt, decimal Menge,
		 bool KeineSerials)
		{
			// The purchase-to-storage factor applies on purchase documents, for production inflow
			// at EK value and for positions with a supplier article, and only when no sales unit
			// is selected; all other cases use 1. It scales the uncovered rest quantity and the
			// bill of materials quantity below.
			decimal FaktorVkEk;
			if (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) || Pos.PositionsTyp == PositionsTyp.ProduktionszugangEKWert
			 || Pos.LieferantenartikelID > 0)
			{
				FaktorVkEk = Pos.bVerkaufseinheitAusgewählt ? 1 : Pos.EinheitUmrechnungsFaktorZurBerechnung;
			}
			else
			{
				FaktorVkEk = 1;
			}
			// With a sales unit the quantity is used unchanged; otherwise it is corrected by
			// PositionsToolkit and rounded to the configured maximum quantity decimals. Example:
			// corrected 2.12345 with 3 decimals → 2.123.
			decimal RundungsMenge = Pos.bVerkaufseinheitAusgewählt
			 ? Menge
			 : Math.Round(PositionsToolkit.RundungsMengeEkZuLagerKorrigiert(Pos, Menge, false, true),
				 Einrichtung.MengenAngabenMaxNKS);

			List<ArtikelObjekt> ListeArtPos = new List<ArtikelObjekt>();

			// Only article-like position types with a non-null article object take this path; the
			// object must be a Variante or the cast throws InvalidCastException.
			if ((Pos.PositionsTyp == PositionsTyp.Artikel || Pos.PositionsTyp == PositionsTyp.Stückliste
			 || Pos.PositionsTyp == PositionsTyp.ProduktionszugangEKWert || Pos.PositionsTyp == PositionsTyp.ProduktionsabgangEKWert
			 || Pos.PositionsTyp == PositionsTyp.ManuelleProduktion) && ArtikelObjekt != null)
			{
				Variante Article = (Variante) ArtikelObjekt;
				KeineSerials = false;
				// RestMenge starts at the rounded quantity and is reduced by each individual
				// object taken below; whatever remains is booked as a generic entry further down.
				decimal RestMenge = RundungsMenge;
				ArtikelObjekt Item;
				if ((KeineSerials == false) || (Pos.Positionstyp == PositionsTyp.ManuelleProduktion)
				 || Pos.VorgängerPosition?.VerknuepftePositionID > 0)
				{
					// Each serial or batch object with a non-zero remaining quantity becomes its
					// own ArtikelObjekt that keeps the object's storage place.
					if (Pos.EinzelObjekte.Count != 0)
					{
						foreach (IPositionsEinzelObjekt_Ex Objekt in Pos.EinzelObjekte)
						{
							// Objects whose remaining quantity is 0 are skipped entirely, and
							// their quantity is not subtracted from RestMenge.
							if (Objekt.RestMenge != 0)
							{
								RestMenge -= Objekt.Menge;

								Item = new ArtikelObjekt();
								Item.ArtikelPosition = Pos;
								// Sales positions pass both consignment flags, purchase positions
								// only the purchase consignment flag.
								if (BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp))
								{
									Item.VerkaufKonsignation = Pos.VerkaufKonsignation;
									Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
								}
								else
								{
									Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
								}

								Item.BeistellungOhneHilfslagerVerkauf = Pos.BeistellungOhneHilfslagerVerkauf;
								Item.ArtikelID = ArtikelObjekt.ID;
								Item.Menge = Objekt.Menge;
								Item.Artikel = Objekt.Artikel;
								Item.LagerObjekt = Objekt;
								// For follow-up objects in a purchase order chain with a real
								// (non-intermediate) target storage, the storage place comes from
								// the nearest PositionsEinzelObjekt up the predecessor chain, as
								// the inline note explains.
								if (BelegTypen.IstEinkaufbeleg(Pos.BestellungsPosition.Beleg.BelegTyp)
								 && Pos.PositionsTyp != PositionsTyp.ProduktionsabgangEKWert
								 && (Objekt.Position is FolgeArtikelPosition)
								 && Pos.ZielLager != null
								 && !Pos.ZielLager.IsZwischenlager
								 )
								{
									IPositionsEinzelObjekt VorgängerObjekt = Objekt.VorgängerObjekt;
									// Wenn man Einkauf und über Einkauf bestellt hat, liegt es im Lager wo das zukünftige
									// Zielobjekt ist.
									while (!ReferenceEquals(null, VorgängerObjekt))
									{
										// Walks past predecessors of other types and stops at the
										// first PositionsEinzelObjekt or at the end of the chain.
										if (!(VorgängerObjekt is PositionsEinzelObjekt))
										{
											VorgängerObjekt = VorgängerObjekt.VorgängerObjekt;
											if (VorgängerObjekt == null)
												break;
										}
										else
											break;
									}
									// If the chain ended without a PositionsEinzelObjekt, the
									// object's own storage place is used.
									Item.LagerPlatz = Item.LagerPlatz =
										ReferenceEquals(null, VorgängerObjekt) ? Objekt.Lagerplatz : VorgängerObjekt.Lagerplatz;
								}
								else
								{
									Item.LagerPlatz = Objekt.Lagerplatz;
								}
								// Every entry of this position gets the same storage EKP from
								// GetEkpFürLager.
								Item.EKP = GetEkpFürLager(Pos);
								Item.LagerplanungsObjekt = Pos;
								// For a Warenrücknahme whose predecessor went to the supplier
								// consignment default place, that place becomes the origin of the
								// movement.
								if (Pos.VorgängerPosition != null
								 && Pos.VorgängerPosition.ZielLager == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager)
								 && Pos.Beleg.BelegTyp == BelegTyp.Warenrücknahme)
								{
									Item.UrsprungsLagerPlatz = Pos.VorgängerPosition.ZielLager;
								}
								ListeArtPos.Add(Item);
							}
						}
						// If the objects cover less than the rounded quantity (compared by
						// absolute value, so negative quantities work too), one more entry takes
						// the uncovered difference, scaled by the factor. Example: quantity 5,
						// objects total 3, factor 1 → extra entry of 2. RestMenge is set to 0 so
						// the generic block below does not book it again.
						if (Math.Abs(Pos.EinzelObjekte.GesamtMenge) < Math.Abs(RundungsMenge))
						{
							RestMenge = 0;

							Item = new ArtikelObjekt();
							Item.ArtikelPosition = Pos;
							if (BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp))
							{
								Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
								Item.VerkaufKonsignation = Pos.VerkaufKonsignation;
							}
							else
							{
								Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
							}
							Item.BeistellungOhneHilfslagerVerkauf = Pos.BeistellungOhneHilfslagerVerkauf;
							Item.ArtikelID = ArtikelObjekt.ID;
							Item.Menge = (RundungsMenge - Pos.EinzelObjekte.GesamtMenge) * FaktorVkEk;
							Item.Artikel = Article;
							Item.EKP = GetEkpFürLager(Pos);
							Item.LagerplanungsObjekt = Pos;
							// The difference is booked on the target storage, except for a
							// production outflow that is not being deleted, which uses the source
							// storage.
							Item.LagerPlatz = Pos.PositionsTyp != PositionsTyp.ProduktionsabgangEKWert || Pos.WirdGelöscht
							 ? Pos.ZielLager
							 : Pos.Ausgangslager;
							ListeArtPos.Add(Item);
						}
					}
				}

				// A generic entry is created when a rest is left (no objects, or objects exceeding
				// the quantity so the rest is negative) and also for quantity 0, so callers still
				// get one entry. Example: quantity 4 and no objects → one entry of 4.
				if ((RestMenge != 0) || (Menge == 0))
				{
					// The generic entry carries the EK factor of the underlying order position.
					Item = new ArtikelObjekt { EKFaktorID = Pos.BestellungsPosition.EKFaktorID };
					Item.ArtikelPosition = Pos;
					if (BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp))
					{
						Item.VerkaufKonsignation = Pos.VerkaufKonsignation;
						Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
					}
					else
					{
						Item.EinkaufKonsignation = Pos.EinkaufKonsignation;
					}
					Item.BeistellungOhneHilfslagerVerkauf = Pos.BeistellungOhneHilfslagerVerkauf;
					Item.Artikel = Article;
					Item.Menge = RestMenge;
					Item.EKP = GetEkpFürLager(Pos);
					Item.LagerplanungsObjekt = Pos;
					// Production outflow (except Beistellungsrückgabe) without a predecessor, or
					// coming only from a template or price inquiry, moves from and to the source
					// storage. Otherwise it goes to the target storage, with the origin taken from
					// the source storage after a base position and from the predecessor's target
					// in other cases.
					if (Pos.PositionsTyp == PositionsTyp.ProduktionsabgangEKWert && Pos.Beleg.BelegTyp != BelegTyp.Beistellungsrückgabe)
					{
						if (Pos.VorgängerPosition == null
						 || Pos.Beleg.BelegTyp == BelegTyp.Bestellung && Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.VorlageBelegEK
						 || Pos.Beleg.BelegTyp == BelegTyp.VorlageBelegEK && Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Preisanfrage
						 || Pos.Beleg.BelegTyp == BelegTyp.Bestellung && Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Preisanfrage)
						{
							Item.LagerPlatz = Pos.Ausgangslager;
							Item.UrsprungsLagerPlatz = Pos.Ausgangslager;
						}
						else
						{
							Item.LagerPlatz = Pos.ZielLager;
							Item.UrsprungsLagerPlatz = Pos.VorgängerPosition is BasisArtikelPosition
							 ? Pos.Ausgangslager
							 : Pos.VorgängerPosition.ZielLager;
						}
					}
					else if (Pos.VorgängerPosition != null)
					{
						// With a predecessor the origin is always the predecessor's target. Only a
						// position being deleted after a base position or a return order books a
						// production outflow back from the source storage.
						IArtikelPosition VorgängerPos = Pos.VorgängerPosition;
						BelegTyp VorgängerBelegTyp = VorgängerPos.Beleg.BelegTyp;
						if (Pos.WirdGelöscht && (VorgängerPos is BasisArtikelPosition || BelegTypen.IstRetoureauftrag(VorgängerBelegTyp)))
						{
							Item.LagerPlatz = Pos.PositionsTyp == PositionsTyp.ProduktionsabgangEKWert ? Pos.Ausgangslager : Pos.ZielLager;
						}
						else
						{
							Item.LagerPlatz = Pos.ZielLager;
						}
						Item.UrsprungsLagerPlatz = VorgängerPos.ZielLager;
					}
					else
					{
						// Without a predecessor the target storage is used, and the source storage
						// becomes the origin only if one is set.
						Item.LagerPlatz = Pos.ZielLager;
						if (Pos.Ausgangslager != null)
							Item.UrsprungsLagerPlatz = Pos.Ausgangslager;
					}
					// Still no place: stock-managed articles fall back to the variant's temporary
					// default storage.
					if (Item.LagerPlatz == null)
					{
						if (Item.BasisArtikel.Bestandführung == true)
						{
							Item.LagerPlatz = Item.Artikel.TempDefaultLager;
						}
					}

					// An entry without a storage place is not kept on its own. It becomes the only
					// entry if the list is empty; otherwise its quantity is added to the first
					// entry, whatever place that entry has.
					if (Item.LagerPlatz == null)
					{
						if (ListeArtPos.Count == 0)
							ListeArtPos.Add(Item);
						else
							ListeArtPos[0].Menge += Item.Menge;
					}
					else
						ListeArtPos.Add(Item);
				}
			}

			// Bill of materials parts are expanded into their component entries instead of one
			// article entry.
			if (Pos.PositionsTyp == PositionsTyp.Stücklistenteil)
			{
				bool Aendern = true;
				Pos.PositionsCache = false;
				var Typ = Pos.Beleg.BelegTyp;
				// Storage movement documents, Beistelllieferschein, and receipts or returns that
				// generate a storage document put every component on the position's target
				// storage.
				bool lager = BelegTypen.IstRüstbeleg(Typ) || BelegTypen.IstEinlagerungsbeleg(Typ)
				 || Typ == BelegTyp.Beistelllieferschein || ((Typ == BelegTyp.Wareneingang || Typ == BelegTyp.Warenrücknahme
					 || Typ == BelegTyp.Beistelleingang) && Pos.EinlagerungErzeugen);
				if (Pos.PositionsCache && Pos.listPositionsCache.Count > 0)
				{
					foreach (ArtikelObjekt aob in Pos.listPositionsCache)
					{
						ArtikelObjekt item = new ArtikelObjekt(aob);
						aob.EKFaktorID = Pos.BestellungsPosition.EKFaktorID;
						// Cached component quantities are per unit of the position, so each copy
						// is multiplied by the position quantity. Example: 2 per unit × quantity 3
						// → 6.
						item.Menge = aob.Menge * Menge;
						if (lager)
						{
							item.LagerPlatz = Pos.ZielLager;
						}
						ListeArtPos.Add(item);
					}
					Aendern = false;
				}
				if (Aendern)
				{
					// Any object that is not a Stückliste yields no component entries.
					Stückliste.Stückliste Stklst = ArtikelObjekt as Stückliste.Stückliste;
					if (Stklst != null)
					{
						if (Pos.PositionsCache)
						{
							Pos.listPositionsCache.Clear();
							// The cache is refilled for quantity 1 so that it holds per-unit
							// quantities, which are then multiplied like the cached branch above.
							foreach (var item in Stklst.GetStücklistenArtikelPositionen(User.Current, 1, KeineSerials))
							{
								Pos.listPositionsCache.Add(item);
							}
							foreach (ArtikelObjekt aob in Pos.listPositionsCache)
							{
								ArtikelObjekt item = new ArtikelObjekt(aob);
								aob.EKFaktorID = Pos.BestellungsPosition.EKFaktorID;
								item.Menge = aob.Menge * Menge;
								if (lager)
								{
									// An Einlagerung takes its components from the goods-receipt
									// default place.
									if (Pos.Beleg.BelegTyp == BelegTyp.Einlagerung)
									{
										item.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
									}
									item.LagerPlatz = Pos.ZielLager;

								}
								ListeArtPos.Add(item);
							}
						}
						else
						{
							/*
						* else ist zwingend erforderlich, weil es sonst zu doppeltem Abzug von Komponenten auf Lager kommt,
						* sowie zu unerkannter Seriennummerntrennung.
						*/
							foreach (ArtikelObjekt item in Stklst.GetStücklistenArtikelPositionen(User.Current, Menge * FaktorVkEk, KeineSerials))
							{
								ListeArtPos.Add(item);
							}
						}
					}
				}
			}
			// Position types not handled above, such as text positions, return an empty list.
			return ListeArtPos;
		}

		/// <summary>
		///     Diese Methode erzeugt einen genau(!) definierten Beleg. Das bedeutet die Nummernkreise sind wie
		///     typdefiniert eingestellt (kein Fallback).
		/// </summary>
		public static BelegBase BelegErzeugen(BelegTyp Typ)
		{
			// Creates the document without a controller.
			return BelegErzeugen(Typ, null);
		}

		/// <summary>
		///     Diese Methode erzeugt einen genau(!) definierten Beleg. Das bedeutet die Nummernkreise sind wie
		///     typdefiniert eingestellt (kein Fallback).
		/// </summary>
		public static BelegBase BelegErzeugen(BelegTyp Typ, BelegController BC)
		{
			// Purchase types become EinkaufsBeleg and sales types VerkaufsBeleg; purchase is
			// checked first. Any other type throws ApplicationException with a translated message.
			if (BelegTypen.IstEinkaufbeleg(Typ))
			{
				return new EinkaufsBeleg(Typ, BC);
			}
			else
			{
				if (BelegTypen.IstVerkaufbeleg(Typ))
				{
					return new VerkaufsBeleg(Typ, BC);
				}
				else
				{
					throw new ApplicationException(Sprachtools.Translate("Unbekannter BelegTyp"));
				}
			}
		}

		public static void DruckFlagsAnpassen(IPosition Pos, WindowsControlLibrary.Belege.ArtikelDruckAnsicht AnsichtVorbeleg,
		 WindowsControlLibrary.Belege.ArtikelDruckAnsicht DefaultArtikelDruckAnsichtVorbeleg, bool IstArtikelUnterdrückt = false)
		{
			// Base, follow-up and order text positions copy a suppressed predecessor view
			// unchanged when suppression is requested and the view has DruckUnterdrücken set.
			var isBasisOrFolgeartikel = (Pos is BasisArtikelPosition) || (Pos is FolgeArtikelPosition) || (Pos is BestellungTextPosition);
			if (isBasisOrFolgeartikel && IstArtikelUnterdrückt && AnsichtVorbeleg.IsFlagSet(ArtikelDruckAnsicht.DruckUnterdrücken))
			{
				Pos.ArtikelDruckAnsicht = AnsichtVorbeleg;
			}
			else
			{
				// Otherwise the position starts from the document default and gains only those
				// predecessor flags that are also set in the default predecessor mask. Example:
				// default A, predecessor B|C, mask B → A|B.
				Pos.ArtikelDruckAnsicht = Pos.Beleg.DefaultArtikelDruckAnsicht;
				int Tmp = (int) DefaultArtikelDruckAnsichtVorbeleg;
				Pos.ArtikelDruckAnsicht |= (AnsichtVorbeleg & (ArtikelDruckAnsicht) Tmp);
			}
		}

		/// <summary>
		///     Lädt alle Folgebelege der angegebenen Position oder des Belegs.
		/// </summary>
		public static Dictionary<string, BelegPosInfo> FolgeBelegPosInfosLaden(IBeleg Beleg, IArtikelPosition Pos = null)
		{
			// Base positions are looked up by their own ID; other positions by their own ID and by
			// their order position ID. The lists are comma strings used inside SQL IN clauses.
			Dictionary<string, BelegPosInfo> Liste = new Dictionary<string, BelegPosInfo>();
			Dictionary<string, BelegPosInfo> ListeB;
			Dictionary<string, BelegPosInfo> ListeF;
			string PosIDListeF = "";
			string PosIDListeHB = "";
			string PosIDListeVP = "";
			if (Pos != null)
			{
				if (Pos is BasisArtikelPosition)
				{
					PosIDListeF += Pos.ID + ",";
				}
				else
				{
					PosIDListeHB += Pos.ID + ",";
					PosIDListeVP += Pos.BestellungsPositionID + ",";
				}
			}
			else
			{
				foreach (IArtikelPosition LagerPos in Beleg.ArtikelPositionen)
				{
					if (LagerPos is BasisArtikelPosition)
					{
						PosIDListeF += LagerPos.ID + ",";
					}
					else
					{
						PosIDListeHB += LagerPos.ID + ",";
						PosIDListeVP += LagerPos.BestellungsPositionID + ",";
					}
				}
			}

			if (PosIDListeF.Length > 0)
			{
				// Drops the trailing comma, e.g. "12,15," → "12,15".
				PosIDListeF = PosIDListeF.Remove(PosIDListeF.Length - 1);
			}
			if (PosIDListeHB.Length > 0)
			{
				PosIDListeHB = PosIDListeHB.Remove(PosIDListeHB.Length - 1);
			}
			if (PosIDListeVP.Length > 0)
			{
				PosIDListeVP = PosIDListeVP.Remove(PosIDListeVP.Length - 1);
			}

			if (!string.IsNullOrEmpty(PosIDListeF))
			{
				// The base query gets the order position IDs as well; Beleg.ID is stored in each
				// result as the requesting document.
				ListeB = FolgeBelegPosInfosLaden(Beleg.ID, PosIDListeF, PosIDListeVP, true, Beleg.BelegTyp);
			}
			else
			{
				ListeB = new Dictionary<string, BelegPosInfo>();
			}
			if (!string.IsNullOrEmpty(PosIDListeHB))
			{
				ListeF = FolgeBelegPosInfosLaden(Beleg.ID, PosIDListeHB, PosIDListeVP, false, Beleg.BelegTyp);
			}
			else
			{
				ListeF = new Dictionary<string, BelegPosInfo>();
			}

			// Base results are merged first, so on a duplicate key the entry from the base query
			// wins.
			foreach (KeyValuePair<string, BelegPosInfo> KVP in ListeB)
			{
				if (!Liste.ContainsKey(KVP.Key))
				{
					Liste.Add(KVP.Key, KVP.Value);
				}
			}
			foreach (KeyValuePair<string, BelegPosInfo> KVP in ListeF)
			{
				if (!Liste.ContainsKey(KVP.Key))
				{
					Liste.Add(KVP.Key, KVP.Value);
				}
			}

			return Liste;
		}


		/// <summary>
		/// Returns follow-up positions keyed by BelegID + "F" or "B" + PosID, where PosArt 'true'
		/// (stock position rows) gives "F" and 'false' (order position rows) gives "B". Example:
		/// BelegID 40, PosID 7 → "40F7" or "40B7". Dictionary.Add throws ArgumentException if the
		/// same key comes back twice.
		/// </summary>
		private static Dictionary<string, BelegPosInfo> FolgeBelegPosInfosLaden(int BelegID, string PosIDListeAkBeleg, string PosIDListeHauptbeleg,
		 bool IstHauptposition, BelegTyp Belegtyp)
		{
			Dictionary<string, BelegPosInfo> Liste = new Dictionary<string, BelegPosInfo>();
			DbConnection DB = User.Current.Datenbankverbindung;
			if (IstHauptposition)
			{
				// Shared tail of both queries: unit joins plus the filter on the given order
				// position IDs and on rows that actually have a document number. The LEFT JOINs
				// yield null document numbers for positions without follow-ups, and this filter
				// removes those rows.
				string JoinTeile = " LEFT JOIN einkauffaktor ekf ON ekf.EkFaktorID = baUrPos.EkFaktorID \n"
				 + " LEFT JOIN ppseinheit eh ON eh.EinheitID = ekf.EkEinheitID \n" + " WHERE baUrPos.BestellungartikelPositionenID IN (" + PosIDListeAkBeleg
				 + ") AND BelegNummer IS NOT NULL \n";

				// ELT picks the unit sign, name or plural by eEinheitModus 1 to 3, and IFNULL
				// falls back to the sign. The address joins street, ", " (only when the street is
				// not empty), postcode and city.
				string Sql1 = "SELECT e.fpMenge AS fpMenge, IFNULL(ELT(baUrPos.eEinheitModus, eh.aEinheitenzeichen, eh.aBez, eh.aBezeichnungMZ), eh.aEinheitenzeichen) AS aEinheit, \n"
				 + "b1.BelegNummer AS BelegNummer,b1.BelegTyp AS BelegTyp,b1.dateErstellung AS dateErstellung, \n"
				 + "e.aBelegpositionsNummer AS aBelegpositionsNummer,baUrPos.aArtikelNummer AS Artikelnummer, baUrPos.aBez1, e.BelegID AS BelegID, \n"
				 + "e.EinkaufArtikelPositionenID AS PosID,'true' AS PosArt, \n" + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
				 + "FROM bestellungartikelpositionen baUrPos \n"
				 + "LEFT JOIN einkaufartikelpositionen e ON e.BestellungartikelPositionenID = baUrPos.BestellungartikelPositionenID \n"
				 + "LEFT JOIN einkaufbeleg b1 ON b1.BelegID = e.BelegID \n" + "LEFT JOIN kunden k ON k.KundenID = b1.GeschaeftspartnerID \n"
				 + "LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n" + JoinTeile;

				// Second part: order positions whose predecessor is one of the given order
				// positions.
				string Sql2 = "SELECT baFolgePos.fpMenge AS fpMenge, IFNULL(ELT(baUrPos.eEinheitModus, eh.aEinheitenzeichen, eh.aBez, eh.aBezeichnungMZ), eh.aEinheitenzeichen) AS aEinheit, \n"
				 + "b2.BelegNummer AS BelegNummer,b2.BelegTyp AS BelegTyp,b2.dateErstellung AS dateErstellung, \n"
				 + "baFolgePos.aBelegpositionsNummer AS aBelegpositionsNummer,baUrPos.aArtikelNummer AS Artikelnummer,baUrPos.aBez1,baFolgePos.BestellungID AS BelegID, \n"
				 + "baFolgePos.BestellungArtikelPositionenID AS PosID,'false' AS PosArt,  \n" + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
				 + "FROM bestellungartikelpositionen baUrPos \n"
				 + "LEFT JOIN bestellungartikelpositionen baFolgePos ON baFolgePos.VorgaengerArtikelPositionenID = baUrPos.BestellungartikelPositionenID \n";

				Sql2 += " LEFT JOIN einkaufbeleg b2 ON baFolgePos.BestellungID = b2.BelegID \n"
				 + " LEFT JOIN kunden k ON k.KundenID = b2.GeschaeftspartnerID \n" + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n" + JoinTeile;
				// UNION combines both parts and drops rows that are identical in every column.
				string Sql = Sql1 + " UNION \n" + Sql2;

				using (IDataReaderEx Reader = DB.getResultReaderEx(Sql))
				{
					while (Reader.Read())
					{
						int id = Reader.GetInt32("BelegID");
						int pos = Reader.GetInt32("PosID");
						string posart = Reader.GetNullsafeString("PosArt");

						string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
						// The unit text is read through ZJson with the current user's ISO code;
						// the requesting document ID is passed as a separate field.
						Liste.Add(PosIDXXXX,
							new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("Belegtyp")), Reader.GetInt64("BelegNummer"),
								Reader.GetDateTime("dateErstellung"), Reader.GetNullsafeString("aBelegpositionsNummer"),
								Reader.GetNullsafeString("aBez1"), Reader.GetNullsafeDecimal("fpMenge"),
								new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
									.GetString(),
								BelegID, Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
					}
				}
				return Liste;
			}

			// For non-base positions, stock positions pointing at the given positions as
			// predecessor are counted first, and only if there are any are they loaded.
			int EinverBest = Convert.ToInt32(DB.getScalar("SELECT COUNT(*) \n"
			 + " FROM einkaufartikelpositionen e \n" + " JOIN einkaufbeleg b ON b.BelegID=e.BelegID \n"
			 + " WHERE VorgaengerPositionID IN (" + PosIDListeAkBeleg + ")"));

			if (EinverBest > 0)
			{
				string Sql = "SELECT e.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit,\n"
				 + "b.BelegNummer,b.BelegTyp,b.dateErstellung,e.aBelegpositionsNummer,p.aArtikelNummer  AS Artikelnummer,p.aBez1,e.BelegID, \n"
				 + "e.EinkaufArtikelPositionenID AS PosID,'true' AS PosArt, \n" + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
				 + " FROM einkaufartikelpositionen e \n" + " JOIN einkaufbeleg b ON b.BelegID=e.BelegID \n"
				 + " JOIN bestellungartikelpositionen p ON p.BestellungartikelPositionenID=e.BestellungartikelPositionenID \n"
				 + " LEFT JOIN kunden k ON k.KundenID = b.GeschaeftspartnerID \n" + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n"
				 + " LEFT JOIN einkauffaktor ekf ON ekf.EkFaktorID=p.EkFaktorID \n"
				 + " JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID \n" + " WHERE VorgaengerPositionID IN ("
				 + PosIDListeAkBeleg + @")";

				using (IDataReaderEx Reader = DB.getResultReaderEx(Sql))
				{
					while (Reader.Read())
					{
						int id = Reader.GetInt32("BelegID");
						int pos = Reader.GetInt32("PosID");
						string posart = Reader.GetNullsafeString("PosArt");

						string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
						Liste.Add(PosIDXXXX,
							new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("BelegTyp")), Reader.GetInt64("Belegnummer"),
								Reader.GetDateTime("dateErstellung"), Reader.GetNullsafeString("aBelegpositionsNummer"),
								Reader.GetNullsafeString("aBez1"), Reader.GetNullsafeDecimal("fpMenge"),
								new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
									.GetString(),
								BelegID, Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
					}
				}
			}
			else if (Belegtyp == BelegTyp.Bestellung || Belegtyp == BelegTyp.Auftrag)
			{
				// Without such follow-ups, only Bestellung and Auftrag look for stock positions
				// attached directly to their order positions without a predecessor; other types
				// return an empty dictionary.
				string Sql1 = "SELECT e.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit, \n"
				 + "b.BelegNummer,b.BelegTyp,b.dateErstellung,e.aBelegpositionsNummer,p.aArtikelNummer  AS Artikelnummer,p.aBez1,e.BelegID, \n"
				 + "e.EinkaufArtikelPositionenID AS PosID,'true' AS PosArt, \n" + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
				 + " FROM einkaufartikelpositionen e \n" + " JOIN einkaufbeleg b ON b.BelegID=e.BelegID \n"
				 + " JOIN bestellungartikelpositionen p ON p.BestellungartikelPositionenID=e.BestellungartikelPositionenID \n"
				 + " LEFT JOIN kunden k ON k.KundenID = b.GeschaeftspartnerID \n" + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n"
				 + " LEFT JOIN einkauffaktor ekf ON ekf.EkFaktorID=p.EkFaktorID \n"
				 + " LEFT JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID \n"
				 + " WHERE e.VorgaengerPositionID IS NULL AND e.BestellungartikelPositionenID IN (" + PosIDListeHauptbeleg + ")";
				using (IDataReaderEx Reader = DB.getResultReaderEx(Sql1))
				{
					while (Reader.Read())
					{
						int id = Reader.GetInt32("BelegID");
						int pos = Reader.GetInt32("PosID");
						string posart = Reader.GetNullsafeString("PosArt");

						string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
						Liste.Add(PosIDXXXX,
							new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("BelegTyp")), Reader.GetInt64("Belegnummer"),
								Reader.GetDateTime("dateErstellung"), Reader.GetNullsafeString("aBelegpositionsNummer"),
								Reader.GetNullsafeString("aBez1"), Reader.GetNullsafeDecimal("fpMenge"),
								new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
									.GetString(),
								BelegID, Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
					}
				}
			}

			return Liste;
		}

		public static decimal GesamtEkpBerechnen(decimal EKP, decimal Menge, decimal VKPreisProMenge)
		{
			// Example: EKP 2.50 × quantity 10 / 5 = 5.00; a price quantity of 0 throws
			// DivideByZeroException.
			return EKP * Menge / VKPreisProMenge;
		}

		/// <summary>
		///     Liefert den Status eines Belegs
		/// </summary>
		/// <returns>eine oder überlagerte Belegstatus</returns>
		public static BelegStatus GetBelegStatus(DateTime CurrentDate, BelegTyp BelegTyp, int LiefererinnerungTagVorFrist,
		 ZephirDate DateFällig, ZephirDate DateFällig2, bool VorgangAbgeschlossen, bool Bestätigt, bool WareVollständig, bool Lieferfertig,
		 bool LieferfertigIndirekt, string GaebFormat, int BelegID)
		{

			// Status flags are ORed together, so one call can return several overlapping states.
			BelegStatus ret = BelegStatus.None;
			if (BelegTyp == BelegTyp.Auftrag)
			{
				// An order needs confirmation once the second date is reached and it is not
				// confirmed; both dates must be set even though only the second one is compared.
				if (DateFällig != null && DateFällig2 != null && (CurrentDate >= DateFällig2.Datum && !Bestätigt))
				{
					ret |= BelegStatus.Auftragsbestätigung;
				}
			}
			else if (BelegTyp == BelegTyp.Bestellung)
			{
				// An order to a supplier additionally drops the flag once goods are complete or
				// the process is closed.
				if (DateFällig != null && DateFällig2 != null && (CurrentDate >= DateFällig2.Datum && !Bestätigt && !WareVollständig && !VorgangAbgeschlossen))
				{
					ret |= BelegStatus.Bestellbestätigung;
				}
			}


			// Offers and price inquiries are valid up to and including the first date and due for
			// resubmission from the second date on, so both flags appear together when CurrentDate
			// lies between DateFällig2 and DateFällig.
			if (BelegTyp == BelegTyp.Angebot)
			{
				if (DateFällig != null && (CurrentDate <= DateFällig.Datum && !Bestätigt))
				{
					ret |= BelegStatus.AngebotGültig;
				}
				if (DateFällig != null && DateFällig2 != null && (CurrentDate >= DateFällig2.Datum && !Bestätigt))
				{
					ret |= BelegStatus.Angebotswiedervorlage;
				}
			}
			else if (BelegTyp == BelegTyp.Preisanfrage)
			{
				if (DateFällig != null && (CurrentDate <= DateFällig.Datum && !Bestätigt))
				{
					ret |= BelegStatus.PreisanfrageGültig;
				}
				if (DateFällig != null && DateFällig2 != null && (CurrentDate >= DateFällig2.Datum && !Bestätigt))
				{
					ret |= BelegStatus.Preisanfragewiedervorlage;
				}
			}
			else if (BelegTyp != BelegTyp.Beistellungsrückgabe)
			{
				if (BelegTyp == BelegTyp.VorlageBelegEK || BelegTyp == BelegTyp.VorlageBelegVK)
				{
					// Templates become due after the first date and expired after the second, as
					// long as the process is open.
					if (DateFällig != null && (CurrentDate > DateFällig.Datum && !VorgangAbgeschlossen))
					{
						ret |= BelegStatus.Fällig;
					}
					if (DateFällig2 != null && (CurrentDate > DateFällig2.Datum && !VorgangAbgeschlossen))
					{
						ret |= BelegStatus.AblaufterminÜberschritten;
					}
				}
				else
				{
					// Fällig is set only strictly after the due date.
					if (DateFällig != null && (CurrentDate > DateFällig.Datum && !VorgangAbgeschlossen))
					{
						ret |= BelegStatus.Fällig;
					}

					// Reminder once today plus the lead days reaches the due date. Example: due on
					// the 10th, 3 lead days → set from the 7th on (7 + 3 ≥ 10), not on the 6th.
					if (DateFällig != null && (!VorgangAbgeschlossen && Util.AddDays(CurrentDate, LiefererinnerungTagVorFrist)
						 >= DateFällig.Datum))
					{
						ret |= BelegStatus.Liefererinnerung;
					}

					// Direct deliverability takes precedence; indirect is only set when direct is
					// false, and neither is set once goods are complete.
					if (!WareVollständig & Lieferfertig)
					{
						ret = ret | BelegStatus.DirektLieferbar;
					}
					else if (!WareVollständig & LieferfertigIndirekt)
					{
						ret = ret | BelegStatus.IndirektLieferbar;
					}

					// Overdue GAEB delivery notes lose both Fällig and Liefererinnerung as soon as
					// one position has a partial quantity greater than 0 and not above its total
					// quantity; this runs a database query on each call.
					if (BelegTyp == BelegTyp.Lieferschein && !string.IsNullOrEmpty(GaebFormat) && (ret & BelegStatus.Fällig) != 0)
					{
						foreach (IList row in DbConnection.Current.getmore(string.Format(
							"SELECT fpAbschlagMenge, fpMenge FROM einkaufartikelpositionen WHERE BelegID={0}", BelegID)))
						{
							if (row[0] != null && row[1] != null && (decimal) row[0] > 0 && (decimal) row[1] > 0 &&
								  (decimal)row[0] <= (decimal)row[1])
							{
								ret =ret & ~BelegStatus.Liefererinnerung;
								ret = ret & ~BelegStatus.Fällig;
								break;
							}
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		///     Liefert die Information, welche Chargen der angebenen Position erfüllen soll.
		/// </summary>
		/// <returns>ChargenBehandlung.</returns>
		public static ChargenBehandlung GetChargenBehandlung(BelegTyp Typ, ChargenNrVerw ChargenNrVerw, bool EinlagerungErzeugen,
		 bool RüstscheinErzeugen)
		{
			// Sales documents handle batches for Verkauf and LagerPlusVerkauf, purchase documents
			// only for LagerPlusVerkauf; every other combination gives Keine.
			if (((BelegTypen.IstVerkaufbeleg(Typ) && (ChargenNrVerw == ChargenNrVerw.Verkauf || ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf))
			 || (BelegTypen.IstEinkaufbeleg(Typ) && ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf)))
			{
				// Input is forced for Rüstschein, Lieferschein and Einlagerung, for Wareneingang
				// without storage document generation, and for Auftrag or RücknahmeauftragHB when
				// a picking slip is generated; otherwise the result is Ja.
				return (Typ == BelegTyp.Rüstschein || Typ == BelegTyp.Lieferschein || Typ == BelegTyp.Einlagerung)
				 || (Typ == BelegTyp.Wareneingang && !EinlagerungErzeugen)
				 || (RüstscheinErzeugen && (Typ == BelegTyp.Auftrag || Typ == BelegTyp.RücknahmeauftragHB))
				 ? ChargenBehandlung.EingabeErzwingen
				 : ChargenBehandlung.Ja;
			}
			return ChargenBehandlung.Keine;
		}

		private static decimal GetEkpFürLager(IArtikelPosition Pos)
		{
			// Purchase positions already hold the net single purchase price.
			if (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp))
				return Pos.EinzelNettoEKP;
			Variante Artikel = Pos.Artikel;
			Basisartikel BasisArt = Artikel.BasisArtikel;
			// Reverses the EKP formula of ArtikeldatenInPosÜbernehmen, then removes the overhead
			// and article surcharges given in percent. Example: EKP 1000, EKMenge 1, VKMenge 100,
			// factor 1 → 10; with 10 % overhead and 0 % article surcharge → 10 / 1.1 ≈ 9.0909
			// before rounding.
			return FMath.Round((Pos.EKP * BasisArt.EKMenge / BasisArt.VKMenge * BasisArt.FaktorEkZuLagerZurBerechnung)
			 / (1 + (LagerEinrichtung.GetEinrichtung().GemeinkostenZuschlag / 100)) / (1 + (Artikel.EkZuschlag / 100)));
		}

		public static List<BasisArtikelPosition> GetFolgeartikelPositionen(IArtikelPosition Pos)
		{
			// Menge starts at the position quantity and is reduced as follow-up positions are
			// assigned; StartPos is used to prefer follow-ups listed after Pos.
			int StartPos = Pos.BelegPosition;
			decimal Menge = Pos.Menge;
			bool Hat95 = false;

			List<BasisArtikelPosition> Liste = new List<BasisArtikelPosition>();
			// Test auf vollständige Folgeartikel
			foreach (IArtikelPosition LagerPos in Pos.Beleg.ArtikelPositionen)
			{
				{
					// Only follow-up processing positions whose order position descends from a
					// base article position are considered in every pass.
					if ((LagerPos.PositionsTyp == PositionsTyp.Folgeverarbeitung) && (LagerPos.BestellungsPosition.VorgängerPosition is BasisArtikelPosition))
						if (LagerPos.FolgeverarbeitungsParentID == Pos.ID)
						{
							// First pass: positions explicitly parented to Pos. If they cover its
							// quantity, the search ends. Example: quantity 10, parented 6 and 4 →
							// Menge 0 → return both.
							Liste.Add(LagerPos as BasisArtikelPosition);
							Menge = Menge - LagerPos.Menge;
						}
				}
			}
			if (Menge <= 0)
			{
				return Liste;
			}

			//Setze erste
			foreach (IArtikelPosition LagerPos in Pos.Beleg.ArtikelPositionen)
			{
				{
					// Second pass: follow-ups of the same order position. Parented ones are added;
					// unparented ones after Pos are added, with those whose name contains "schlag
					// für " taken only when their quantity equals the remaining quantity.
					if ((LagerPos.PositionsTyp == PositionsTyp.Folgeverarbeitung) && (LagerPos.BestellungsPosition.VorgängerPosition is BasisArtikelPosition))
						if ((LagerPos.BestellungsPosition.VorgängerPositionID == Pos.BestellungsPositionID))
						{
							BasisArtikelPosition x = LagerPos as BasisArtikelPosition;

							if (x.FolgeverarbeitungsParentID == Pos.ID)
							{
								if (!Liste.Contains(x))
									Liste.Add(x);
							}
							else if (x.FolgeverarbeitungsParentID == 0)
							{
								// A name containing "schlag für " sets Hat95, which enables the
								// two extra searches below.
								if (x.Bezeichnung1.IndexOf("schlag für ") > -1)
								{
									Hat95 = true;
									if (x.BelegPosition > StartPos && Menge == x.Menge)
									{
										if (!Liste.Contains(x))
											Liste.Add(x);
										Menge = 0;
									}
								}
								else if (x.BelegPosition > StartPos && !Liste.Contains(x))
								{
									Liste.Add(x);
								}
							}
						}
				}
			}
			// Third pass: the first marked position at or before Pos whose quantity equals the
			// remaining quantity.
			if (Hat95 && Menge != 0)
			{
				//Suche den 95% Folgeartikel
				foreach (IArtikelPosition LagerPos in Pos.Beleg.ArtikelPositionen)
				{
					{
						if ((LagerPos.PositionsTyp == PositionsTyp.Folgeverarbeitung) && (LagerPos.BestellungsPosition.VorgängerPosition is BasisArtikelPosition))
							if (LagerPos.BestellungsPosition.VorgängerPositionID == Pos.BestellungsPositionID)
							{
								BasisArtikelPosition x = LagerPos as BasisArtikelPosition;
								if (x.Bezeichnung1.IndexOf("schlag für ") > -1)
								{
									if (x.BelegPosition <= StartPos && Menge == x.Menge)
									{
										if (!Liste.Contains(x))
											Liste.Add(x);
										Menge = 0;
										//Break die Position wurde gefunden
										break;
									}
								}
							}
					}
				}
			}
			// Last pass: the first marked position of the same order position, regardless of order
			// and quantity; its quantity is subtracted.
			if (Hat95 && Menge != 0)
			{
				//Suche den 95% Folgeartikel
				foreach (IArtikelPosition LagerPos in Pos.Beleg.ArtikelPositionen)
				{
					{
						if ((LagerPos.PositionsTyp == PositionsTyp.Folgeverarbeitung) && (LagerPos.BestellungsPosition.VorgängerPosition is BasisArtikelPosition))
							if (LagerPos.BestellungsPosition.VorgängerPositionID == Pos.BestellungsPositionID)
							{
								BasisArtikelPosition x = LagerPos as BasisArtikelPosition;
								if (x.Bezeichnung1.IndexOf("schlag für ") > -1)
								{
									if (!Liste.Contains(x))
										Liste.Add(x);
									Menge = Menge - x.Menge;
									//Break die Position wurde gefunden
									break;
								}
							}
					}
				}
			}
			return Liste;
		}


		public static GeschäftspartnerTyp GetGeschäftspartnerTyp(BelegTyp BelegTyp)
		{
			// Purchase documents belong to suppliers, all other types to customers.
			return !BelegTypen.IstEinkaufbeleg(BelegTyp) ? GeschäftspartnerTyp.Kunde : GeschäftspartnerTyp.Lieferant;
		}

		/// <summary>
		///     Liefert die Information, welche Seriennummern der angebenen Position erfüllen soll.
		/// </summary>
		public static SerialBehandlung GetSerialBehandlung(BelegTyp Typ, SerienNrVerw SerienNrVerw, bool EinlagerungErzeugen,
		 bool RüstscheinErzeugen)
		{
			// Same decision table as GetChargenBehandlung, applied to serial number handling.
			if (((BelegTypen.IstVerkaufbeleg(Typ)
			   && (SerienNrVerw == SerienNrVerw.Verkauf || SerienNrVerw == SerienNrVerw.LagerPlusVerkauf))
			 || (BelegTypen.IstEinkaufbeleg(Typ) && SerienNrVerw == SerienNrVerw.LagerPlusVerkauf)))
			{
				return (Typ == BelegTyp.Rüstschein || Typ == BelegTyp.Lieferschein || Typ == BelegTyp.Einlagerung)
				 || (Typ == BelegTyp.Wareneingang && !EinlagerungErzeugen)
				 || (RüstscheinErzeugen && (Typ == BelegTyp.Auftrag || Typ == BelegTyp.RücknahmeauftragHB))
				 ? SerialBehandlung.EingabeErzwingen
				 : SerialBehandlung.Ja;
			}
			return SerialBehandlung.Keine;
		}

		/// <summary>
		///     Diese Methode iteriert (rekursiv) durch die Stückliste und liefert alle Positionen auf
		///     Basisartikel zurück.
		/// </summary>
		/// <param name="Stklst">Die Stückliste, die ausgelotet werden soll.</param>
		/// <param name="Liste">Die Liste, die die gefundenen Positionen enthalten soll.</param>
		/// <param name="Mengen">Die kumulierten Mengen zu den gefundenen Positionen.</param>
		/// <param name="Menge">Die Menge der Stückliste.</param>
		public static void GetStücklistenPositionenMitKumulierterMenge(Stückliste.Stückliste Stklst, ref List<StücklistenPosition> Liste,
		 ref List<decimal> Mengen, decimal Menge)
		{
			// Flattens a bill of materials. Liste and Mengen stay parallel, so Mengen[i] is the
			// cumulative quantity of Liste[i]. Zero-quantity entries and types other than article,
			// bill of materials and part are skipped.
			foreach (StücklistenPosition SLPos in Stklst)
			{
				if (SLPos.Menge == 0)
				{
					continue;
				}

				if (SLPos.Art == PositionsTyp.Artikel || SLPos.Art == PositionsTyp.Stückliste)
				{
					// Example: 2 units of a list containing 3 of a sub-list that contains 4 screws
					// → screw entry 2 × 3 × 4 = 24.
					decimal NeueMenge = Menge * SLPos.Menge;
					Liste.Add(SLPos);
					Mengen.Add(NeueMenge);
				}
				else if (SLPos.Art == PositionsTyp.Stücklistenteil)
				{
					// Sub-lists are loaded from the database by ArtikelID and walked with the
					// multiplied quantity.
					GetStücklistenPositionenMitKumulierterMenge(new Stückliste.Stückliste(DbConnection.Current, SLPos.ArtikelID), ref Liste, ref Mengen,
						Menge * SLPos.Menge);
				}
			}
		}


		/// <summary>
		///     Liefert die Information, welche Zeichnungsnummern der angebenen Position erfüllen soll.
		/// </summary>
		public static ZeichnungsnummerBehandlung GetZeichnungsnummerBehandlung(BelegTyp Typ, ZeichnungsNrVerw ZeichnungsNrVerw,
		 bool EinlagerungErzeugen, bool RüstscheinErzeugen)
		{
			// Same decision table as GetChargenBehandlung, applied to drawing number handling.
			if (((BelegTypen.IstVerkaufbeleg(Typ) && (ZeichnungsNrVerw == ZeichnungsNrVerw.Verkauf || ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf))
			 || (BelegTypen.IstEinkaufbeleg(Typ) && ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf)))
			{
				return (Typ == BelegTyp.Rüstschein || Typ == BelegTyp.Lieferschein || Typ == BelegTyp.Einlagerung)
				 || (Typ == BelegTyp.Wareneingang && !EinlagerungErzeugen)
				 || (RüstscheinErzeugen && (Typ == BelegTyp.Auftrag || Typ == BelegTyp.RücknahmeauftragHB))
				 ? ZeichnungsnummerBehandlung.EingabeErzwingen
				 : ZeichnungsnummerBehandlung.Ja;
			}
			return ZeichnungsnummerBehandlung.Keine;
		}

		/// <summary>
		///     Prüft, ob mit dem aktuellen Beleg und Betrag das Kreditlimit überschritten wird.
		/// </summary>
		/// <param name="Beleg">IBeleg.</param>
		/// <param name="GP">Der Datensatz des zugehörigen Geschäftspartners</param>
		public static void KreditlimitTest(IBeleg Beleg, Geschäftspartner.Geschäftspartner GP)
		{
			// Manual document: no extra amount and no contract period.
			KreditlimitTest(Beleg, GP, 0, -1);
		}

		/// <summary>
		///     Prüft, ob mit dem aktuellen Beleg und Betrag das Kreditlimit überschritten wird.
		/// </summary>
		/// <param name="Beleg">IBeleg.</param>
		/// <param name="GP">Der Datensatz des zugehörigen Geschäftspartners</param>
		/// <param name="ZusatzWert">
		///     Wert, der bei mass-invoicing, also ohne speichern des Belegs schon im Beleg berücksichtigt
		///     werden soll.
		/// </param>
		/// <param name="VertragsPeriode">
		///     Der index (ab 0) des Vertrages in der Liste, falls er zu den problematischen gehört. Bei
		///     -1 ist es ein Manueller Beleg.
		/// </param>
		public static void KreditlimitTest(IBeleg Beleg, Geschäftspartner.Geschäftspartner GP, decimal ZusatzWert, int VertragsPeriode = -1)
		{
			// Cash payments and invoice documents are not checked.
			if (Beleg.Barzahlung)
				return;

			if (BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp))
				return;

			if (GP == null)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Es ist kein Geschäftspartner vorhanden."));

			// Credit sufficiency is evaluated once, including the extra amount, and reused by
			// every check below.
			bool Ausreichend = GP.KreditAusreichend(ZusatzWert);

			// Each later check overwrites Meldung, so only the last applicable message is shown.
			// Example: a delivery block together with a missing inquiry date reports only the
			// missing date.
			string Meldung = null;

			// Liefersperre des Kunden
			if (DbConnection.Current.gettext(string.Format("SELECT bLiefersperre FROM kunden WHERE KundenID={0}", GP.ID))
			 == "1")
				Meldung = Sprachtools.Translate("Dieser Kunde hat zur Zeit Liefersperre!");

			// Liefersperre bei Überschreitung des Kreditlimits
			if (DbConnection.Current.gettext(string.Format("SELECT bLiefersperreLimit FROM kunden WHERE KundenID={0}", GP.ID))
			 == "1")
				if (!Ausreichend && !BelegTypen.IstHauptbeleg(Beleg.BelegTyp))
					Meldung = Sprachtools.Translate("Für diesen Kunden dürfen keine Lieferscheine erstellt werden, da das Kreditlimit von {0} erreicht ist!",
						GP.Bonitaet.Kreditlimit);

			// Liefersperre ab der eingestellten Mahnstufe
			if (GP.LiefersperreAbMahnstufe != 0)
				if (GP.MahnStufeID >= GP.LiefersperreAbMahnstufe)
					Meldung = Sprachtools.Translate("Für diesen Kunden dürfen keine Lieferscheine erstellt werden, da die maximale Mahnstufe erreicht ist!");

			BelegTyp BT = Beleg.BelegTyp;

			// Alter der letzten Bonitätsanfrage
			if (!GP.AnfragedatumsPruefung(GP.ID))
			{
				// The inquiry age is checked for delivery notes, non-main documents and orders
				// when a year limit is configured; one year gets a singular message.
				if (BT == BelegTyp.Lieferschein || !BelegTypen.IstHauptbeleg(BT) || BT == BelegTyp.Auftrag)
					if (FiBuParameter.GetFibuParameter().KreditlimitJahre != 0)
					{
						if (FiBuParameter.GetFibuParameter().KreditlimitJahre == 1)
						{
							Meldung = Sprachtools.Translate(
								"Ihre letzte Bonitätsanfrage ist älter als {0} Jahr. Bitte führen Sie eine erneute Bonitätsprüfung durch.",
								FiBuParameter.GetFibuParameter().KreditlimitJahre);
						}
						else
						{
							Meldung = Sprachtools.Translate(
								"Ihre letzte Bonitätsanfrage ist älter als {0} Jahre. Bitte führen Sie eine erneute Bonitätsprüfung durch.",
								FiBuParameter.GetFibuParameter().KreditlimitJahre);
						}
					}
			}
			string DbowUnitsVorsatz = DbConnection.Current.gettext("SELECT b.dateAnfragedatum FROM kunden AS k JOIN bonitaet AS b ON k.BoniID =b.BoniID WHERE k.KundenID = " + GP.ID.ToString());
			int iJahre = FiBuParameter.GetFibuParameter().KreditlimitJahre;
			// A missing inquiry date is reported only for customers and only when a year limit is
			// configured.
			if (string.IsNullOrEmpty(DbowUnitsVorsatz) && iJahre != 0 && GP.Typ == GeschäftspartnerTyp.Kunde)
			{
				Meldung = Sprachtools.Translate("Es wurde kein gültiges Bonitätsprüfungsdatum für den Geschäftspartner {1} (ID : {0}) gefunden. Bitte führen Sie eine " + 
					" Bonitätsprüfung durch und geben Sie in Kartei Kunden/Faktura das Datum und die Bonität ein.", GP.Nummer, GP.FirmBez1);
			}

			// A delivery note throws and a picking slip only shows the message; an order shows it
			// only without an order block, because that case throws further down. Other types drop
			// the message.
			if (Meldung != null)
			{
				if (BT == BelegTyp.Lieferschein)
				{
					throw new ZephirIllegalOperationException(Meldung);
				}
				else
				{
					if (BT == BelegTyp.Rüstschein)
					{
						VerweisManager.SendMessage(Meldung);
					}
					else
						if (BT == BelegTyp.Auftrag && !GP.Auftragssperre)
					{
						VerweisManager.SendMessage(Meldung);
					}
				}
			}

			// An order block throws for orders and only warns for offers.
			if (GP.Auftragssperre)
			{
				if (BT == BelegTyp.Auftrag)
				{
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Dieser Kunde hat zur Zeit Auftragssperre!"));
				}
				else
					if (BT == BelegTyp.Angebot)
				{
					VerweisManager.SendMessage(Sprachtools.Translate("Dieser Kunde hat zur Zeit Auftragssperre!"));
				}
			}

			// Open sales documents without received goods, and every delivery note, show the limit
			// dialog when credit is insufficient, except for sales return documents and partners
			// whose info flag is already set.
			if ((BelegTypen.IstVerkaufbeleg(BT) && (!Beleg.Abgeschlossen && !Beleg.WareErhalten && !Ausreichend)) || (BT == BelegTyp.Lieferschein && !Ausreichend))
			{
				if (!BelegTypen.IstRetourebelegVK(BT) && !GP.InfoKreditlimit)
				{
					var result = VerweisManager.Instanz.ShowNichtMehrAnzeigenDialog(
						Sprachtools.Translate(
							"Kreditlimit wird überschritten! \r\r({0} {1})" + "\r\n" + "Kreditlimit: {2}",
							BelegTypenEnum.GetByID(BT).Bezeichnung, Beleg.BelegNummer, GP.Bonitaet.Kreditlimit),
						Sprachtools.S_Hinweis, Sprachtools.Translate("Dialog für diesen Beleg nicht mehr anzeigen"),
							MessageOptions.Default, GP.InfoKreditlimit);

					if (!GP.InfoKreditlimit)
					{
						// The flag is set on the partner object when the user ticks the checkbox
						// or when VertragsPeriode is greater than 0; 0 and the default -1 do not
						// set it on their own.
						if (result.Value || VertragsPeriode > 0)
						{
							GP.InfoKreditlimit = true;
						}
					}
				}
			}
		}

		/// <summary>
		///     Prüft ob die Position lieferbar ist.
		/// </summary>
		/// <param name="Pos">IArtikelPosition.</param>
		/// <returns>bool.</returns>
		public static bool LieferfähigkeitPrüfen(IArtikelPosition Pos)
		{
			// Return orders and articles without stock keeping are treated as deliverable without
			// checking stock.
			if (BelegTypen.IstRücknahmeauftrag(Pos.Beleg.BelegTyp))
				return true;

			bool bRet = true;

			Variante Artikel = Pos.Artikel;
			Basisartikel BasisArt = Artikel.BasisArtikel;
			if (BasisArt.Bestandführung == false)
				return true;

			string Liste = Sprachtools.Translate("Folgende Stücklistenpositionen sind nicht rechtzeitig lieferbar: \n\nArt.-Nr. \t Bezeichnung \t\t Bestand \t Bestellt \t Verfügt        \n");
			decimal Mengenbedarf = 0;

			Dictionary<LagerPlatz, ArtikelObjekt> ListenProLager = new Dictionary<LagerPlatz, ArtikelObjekt>();

			// Only positive quantities count, and each storage place is kept once with its first
			// entry, so every place is queried once below.
			foreach (ArtikelObjekt ArtObj in BasisPositionsArtikelIDListe(Pos, Pos.LagerführungsDatensatz, Pos.Menge, true))
			{
				if (ArtObj.Menge <= 0)
					continue;
				Mengenbedarf += ArtObj.Menge;
				if (!ListenProLager.ContainsKey(ArtObj.LagerPlatz))
				{
					ListenProLager.Add(ArtObj.LagerPlatz, ArtObj);
				}
			}
			decimal Mengenauffang = 0;
			LagerInfo Info = new LagerInfo();
			// Stock figures are summed over all places for the message; the availability at the
			// due date decides the result.
			foreach (ArtikelObjekt Element in ListenProLager.Values)
			{
				LagerInfo tmplagerinfo = Lagerverwaltung.GetLagerInfo(Artikel.ID, Element.LagerPlatz);
				Info.Verfügt += tmplagerinfo.Verfügt;
				Info.Bestand += tmplagerinfo.Bestand;
				Info.Bestellt += tmplagerinfo.Bestellt;
				Info.Reserviert += tmplagerinfo.Reserviert;
				Mengenauffang += Lagerplanung.VerfügbarerLagerbestandAnDatum(Element.ArtikelID, Element.LagerPlatz,
					Pos.FälligkeitsDatum.Datum, 0, false, Element.LagerplanungsObjekt?.Lagerplanungen, null);
			}

			double Lieferzeit;
			// Lead time is the article's order lead converted with EinheitenTabelle unit 14 plus
			// the setup buffer; without an article lead, the setup lead time plus buffer is used.
			if (Artikel.VorlaufBestellung != null && Artikel.VorlaufBestellung.Wert != 0)
			{
				Lieferzeit = (double) Artikel.VorlaufBestellung.Convert(EinheitenTabelle.GetEinheitByID(14)).Wert + WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Lieferpufferzeit;
			}
			else
			{
				Lieferzeit = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit + WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Lieferpufferzeit;
			}

			// Earliest date a reorder could arrive, counted from the database date.
			DateTime LieferVorlaufWunschTermin = Util.AddDays(DbConnection.Current.GetDate(), Lieferzeit);

			if (Pos.PositionsTyp == PositionsTyp.Stücklistenteil)
			{
				// A bill of materials part is short only if availability is below its quantity and
				// a reorder would arrive after the due date; the row is collected for the Yes/No
				// question below.
				if (Mengenauffang < Pos.Menge && LieferVorlaufWunschTermin > Pos.FälligkeitsDatum.Datum)
				{
					string Bezeichnung = Artikel.Bezeichnung;
					if (Bezeichnung.Length < 15)
						Bezeichnung += "\t";
					Liste += Sprachtools.Translate("{0} \t {1} \t {2} \t {3} \t {4}\n", Artikel.Artikelnummer, Bezeichnung, Info.Bestand,
						Info.Bestellt, Info.Verfügt);
					bRet = false;
				}
			}
			else
			{
				// Other positions compare only the quantity not yet called off. Example: rest 10,
				// 6 available, due in 5 days, lead time 7 → dialog; due in 10 days → no dialog.
				decimal Rest = Pos.Menge - Pos.AbgerufeneMenge;
				if (Rest != 0 && Mengenauffang < Rest && LieferVorlaufWunschTermin > Pos.FälligkeitsDatum.Datum)
				{
					string Frage = Sprachtools.Translate("Der Artikel hat weniger Bestand als die aufgeführte Menge. Weitere Informationen siehe Details.\nSoll der Artikel trotzdem gespeichert werden?");

					string ArtNr = Artikel != null ? (Artikel.Artikelnummer + " " + Artikel.Bezeichnung) : (Pos.ArtikelNummer + " " + Pos.Bezeichnung1);
					string HEinheit = BasisArt.VKEinheit;
					string msg = Sprachtools.Translate("Der Artikel \"{0}\" kann bis zu dem angegebenen Datum nicht vollständig geliefert werden!", ArtNr) + "\r\n\r\n"
						+ Sprachtools.Translate("Bestand") + "\t\t" + Info.Bestand.ToString() + " " + HEinheit + "\r\n"
						+ Sprachtools.Translate("Bestellt") + "\t\t" + Info.Bestellt.ToString() + " " + HEinheit + "\r\n"
						+ Sprachtools.Translate("Verfügt") + "\t\t" + Info.Verfügt.ToString() + " " + HEinheit + "\r\n"
						+ Sprachtools.Translate("Vorlaufzeit") + " \t" + Lieferzeit.ToString() + " " + Sprachtools.Translate("Tage") + "\r\n"
						+ Sprachtools.Translate("Maximal bis Lieferfrist lieferbar:") + " \t" + (Mengenauffang < 0 ? "0" : Mengenauffang.ToString()) + " " + HEinheit;

					// The user can cancel saving here, in which case the method returns false.
					if (!Daten.Wawi.VerweisManager.Instanz.ShowÜberführungLogDlg(Frage, msg))
						return false;
				}
			}


			if (!bRet)
				try
				{
					// Throwing and catching right away routes the collected text into the Yes/No
					// message; No returns false.
					throw new ZephirIllegalOperationException(Liste);
				}
				catch (ZephirIllegalOperationException e)
				{
					if (VerweisManager.SendMessage_OBSOLETE(
						Sprachtools.Translate("{0}\r\n\r\nMöchten Sie die Position trotzdem speichern?", e.Message),
						Sprachtools.Translate("Achtung - nicht lieferbar"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
					 == DialogResult.No)
						return false;
				}
			return true;
		}

		/// <summary>
		/// Trägt die Artikel der Position, die zum angegebenen Datum nicht ausreichend verfügbar sind, in die Liste ein.
		/// </summary>
		public static void LieferfähigkeitTesten(IArtikelPosition Pos, DateTime Datum, ListView LV)
		{
			// Every stock-managed entry with a positive quantity that is short at Datum adds one
			// row: position number, article number, name, stock, ordered, committed, reserved and
			// in production.
			foreach (ArtikelObjekt ArtObj in BasisPositionsArtikelIDListe(Pos, Pos.LagerführungsDatensatz, Pos.Menge, true))
			{
				if (ArtObj.Menge <= 0 || !ArtObj.BasisArtikel.Bestandführung)
					continue;

				decimal Mengenauffang = Lagerplanung.VerfügbarerLagerbestandAnDatum(ArtObj.ArtikelID, ArtObj.LagerPlatz, Datum, 0, false, ArtObj.LagerplanungsObjekt?.Lagerplanungen, null);

				LagerInfo Info = Lagerverwaltung.GetLagerInfo(ArtObj.ArtikelID, ArtObj.LagerPlatz);

				if (Mengenauffang < ArtObj.Menge)
				{
					try
					{
						ListViewItem lvi = new ListViewItem(Pos.BelegPositionsNummer);
						lvi.SubItems.Add(ArtObj.Artikel.Artikelnummer);
						lvi.SubItems.Add(ArtObj.Artikel.Bezeichnung);
						lvi.SubItems.Add(Info.Bestand.ToString());
						lvi.SubItems.Add(Info.Bestellt.ToString());
						lvi.SubItems.Add(Info.Verfügt.ToString());
						lvi.SubItems.Add(Info.Reserviert.ToString());
						lvi.SubItems.Add(Info.InProduktion.ToString());
						LV.Items.Add(lvi);
					}
					catch (Exception ex)
					{
						VerweisManager.SendMessage(ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Trägt die Stücklistenposition in die Liste ein, wenn sie zum angegebenen Datum nicht ausreichend verfügbar ist.
		/// </summary>
		public static void LieferfähigkeitTestenStücklistenPosition(StücklistenPosition Pos, DateTime Datum, ListView LV)
		{
			int LagerplatzID = Pos.LagerplatzID;
			// Place ID 0 means no specific place, so null is passed to the stock queries.
			LagerPlatz Lagerplatz = LagerplatzID == 0 ? null : LagerManager.GetLagerPlatz(LagerplatzID);
			
			decimal Mengenauffang = Lagerplanung.VerfügbarerLagerbestandAnDatum(Pos.ArtikelID, Lagerplatz, Datum, 0, false, Pos.Lagerplanungen, null);
			// Positions without a valid article add no row.
			if (Pos.ArtikelID <= 0)
			{
				return;
			}

			LagerInfo Info = Lagerverwaltung.GetLagerInfo(Pos.ArtikelID, Lagerplatz);

			if (Mengenauffang < Pos.Menge)
			{
				try
				{
					ListViewItem lvi = new ListViewItem(Pos.Position.ToString());
					lvi.SubItems.Add(Pos.Artikelnummer);
					lvi.SubItems.Add(Pos.Bezeichnung);
					lvi.SubItems.Add(Info.Bestand.ToString());
					lvi.SubItems.Add(Info.Bestellt.ToString());
					lvi.SubItems.Add(Info.Verfügt.ToString());
					lvi.SubItems.Add(Info.Reserviert.ToString());
					lvi.SubItems.Add(Info.InProduktion.ToString());
					// Unlike rows for document positions, this row also shows the number of the
					// bill of materials.
					lvi.SubItems.Add(Pos.Stückliste.SL_Nummer.ToString());
					LV.Items.Add(lvi);
				}
				catch (Exception ex)
				{
					VerweisManager.SendMessage(ex.Message);
				}
			}
		}

		public static bool NeueArtikelnummerVergeben(int ArtikelID, string AlteNummer, string NeueNummer)
		{
			if (AlteNummer != NeueNummer)
			{
				// Returns true when another article already uses the new number in
				// bestellungartikelpositionen; an unchanged number or no hit returns false.
				using (DataReaderEx Reader = DbConnection.Current.getResultReaderEx(
					"SELECT aArtikelNummer FROM bestellungartikelpositionen" + " WHERE aArtikelNummer="
					+ DbTools.ValueToDBValue(NeueNummer) + " AND (NOT ArtikelID=" + ArtikelID + ")"))
				{
					if (Reader.Read())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		///     Nummeriert die Positionsliste im Beleg anhand der Artikelpositionen neu
		/// </summary>
		/// <param name="Beleg">Beleg der Position</param>
		/// <param name="Option">Nummernoption</param>
		public static void PositionenNeuNummerieren(IBeleg Beleg, PosNummerierungsOptionen Option)
		{
			// GAEB-locked documents keep their numbering untouched.
			if (Beleg.IstGaebLock) return;
			WaWiEinrichtung.WaWiEinrichtung WaWiEinr = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
			int Schrittweite = Beleg.PositionsnummernSchrittweite;

			// Two counters: Positionszähler counts every position, Nummernzähler advances only for
			// positions that show a number. Example with step 10: article, text, article →
			// BelegPosition 1, 2, 3 and numbers "10", none, "20".
			int Nummernzähler = Schrittweite;
			int Positionszähler = 1;
			bool GeändertesFlag = false;
			foreach (IPosition Pos in Beleg.Positionen)
			{
				IArtikelPosition ArtPos = Pos as IArtikelPosition;

				bool EchteNummer = PositionsToolkit.PositionsnummerAnzeigen(Pos);
				if (Pos.BelegPosition != Positionszähler || (EchteNummer && (ArtPos.BelegPositionsNummer != Nummernzähler.ToString())))
				{
					// NurNumerisch replaces only numbers that consist solely of digits, so "20" is
					// renumbered and "20a" kept; with any other option no number is rewritten, but
					// BelegPosition is still updated.
					if (EchteNummer && (Option == PosNummerierungsOptionen.Alle || (Option == PosNummerierungsOptionen.NurNumerisch && !Regex.IsMatch(ArtPos.BelegPositionsNummer, @"[^0-9]"))))
						ArtPos.BelegPositionsNummer = WaWiEinr.PositionsnummerFormatieren(Nummernzähler);
					Pos.BelegPosition = Positionszähler;
					// The position and the document are marked changed only when something
					// actually changed.
					Pos.SetPosition();
					GeändertesFlag = true;
				}

				Positionszähler++;
				if (EchteNummer)
					Nummernzähler += Schrittweite;
			}

			if (GeändertesFlag == true)
				Beleg.SetModified();
		}

		/// <summary>
		///     Nummeriert die Positionsliste anhand der Artikelpositionen neu
		/// </summary>
		public static void PositionenNeuNummerieren(List<IPosition> Positionen, int Schrittweite, PosNummerierungsOptionen Option)
		{
			// Variant for a loose list: the step is passed in, there is no GAEB check, and neither
			// SetPosition nor a modified flag is set.
			WaWiEinrichtung.WaWiEinrichtung WaWiEinr = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();

			int Nummernzähler = Schrittweite;
			int Positionszähler = 1;
			foreach (IPosition Pos in Positionen)
			{
				IArtikelPosition ArtPos = Pos as IArtikelPosition;

				bool EchteNummer = PositionsToolkit.PositionsnummerAnzeigen(Pos);
				if (Pos.BelegPosition != Positionszähler || (EchteNummer && (ArtPos.BelegPositionsNummer != Nummernzähler.ToString())))
				{
					if (EchteNummer && (Option == PosNummerierungsOptionen.Alle || (Option == PosNummerierungsOptionen.NurNumerisch && !Regex.IsMatch(ArtPos.BelegPositionsNummer, @"[^0-9]"))))
						ArtPos.BelegPositionsNummer = WaWiEinr.PositionsnummerFormatieren(Nummernzähler);
					Pos.BelegPosition = Positionszähler;
				}

				Positionszähler++;
				if (EchteNummer)
					Nummernzähler += Schrittweite;
			}
		}

		/// <summary>
		///     Liefert die nächste freie Positionsnummer des Belegs
		/// </summary>
		/// <param name="Beleg">Beleg der Position</param>
		/// <param name="Option">Nummernoption</param>
		public static string PositionenNummerHistoriefiltern(IBeleg Beleg, PosNummerierungsOptionen Option)
		{
			WaWiEinrichtung.WaWiEinrichtung WaWiEinr = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
			int Schrittweite = Beleg.PositionsnummernSchrittweite;

			// Next number = step × (numbered positions + 1). Example: step 10 and 3 numbered
			// positions → 40.
			int Nummer = Schrittweite;
			foreach (IPosition Pos in Beleg.Positionen)
			{
				if (PositionsToolkit.PositionsnummerAnzeigen(Pos))
				{
					Nummer += Schrittweite;
				}
			}
			return WaWiEinr.PositionsnummerFormatieren(Nummer);
		}

		/// <summary>
		///     Liefert die ID's aller Artikel, die zum Erfüllen der angegebenen Menge dieser Position nötig
		///     sind.
		/// </summary>
		/// <param name="Pos">Artikelposition als "holder" der Informationen.</param>
		/// <returns>Liste der betroffenen ArtikelObjekte.</returns>
		public static List<ArtikelObjekt> PositionsArtikelIDListe(IArtikelPosition Pos)
		{
			// Uses the position's own stock record and quantity, with serials allowed.
			return BasisPositionsArtikelIDListe(Pos, Pos.LagerführungsDatensatz, Pos.Menge, false);
		}

		/// <summary>
		///     Berechnet den Einzelpreis einer Position. Dabei wird beachtet, dass bei Rabattierung der Einzelpreis
		///     immer auf zwei Kommastellen gerundet wird. Außerdem erzeugt die Rundung, dass ein Gesamtpreis in seltenen
		///     Fällen um den Cent zu niedrig war. Das wird auch korrigiert.
		/// </summary>
		/// <param name="Gesamtpreis">Gesamtpreis der Position.</param>
		/// <param name="Einzelpreismenge">Die staffelung des Einzelpreises.</param>
		/// <param name="Menge">Menge der Position.</param>
		/// <param name="Rabatt">Rabatt der Position.</param>
		/// <param name="RundungsRestRabatt">Der Rabatt, der sich aus dem Rundungsrest ergibt.</param>
		/// <param name="NKS">Die Nachkommastellen, die zur Berechnung des Einzelpreises herangezogen werden.</param>
		/// <param name="Verkaufseinheitausgewählt"></param>
		public static decimal PositionsEinzelpreisBerechnen(decimal Gesamtpreis, decimal Einzelpreismenge, decimal Menge, decimal Rabatt,
		 out decimal RundungsRestRabatt, int NKS, bool Verkaufseinheitausgewählt)
		{
			// Removes the discount to get the undiscounted total. Example: total 90 at 10 % → 100.
			// A discount of 100 makes the divisor 0 and throws.
			decimal Hilf = Gesamtpreis / (100 - Rabatt) * 100;
			// Quantity 0 is treated as 1 here.
			if (Menge == 0) { Menge = 1; }
			decimal Blank;

			if (Verkaufseinheitausgewählt)
			{
				// Multiplying by 100 before rounding and dividing after keeps two more decimals
				// than NKSEinzelpreisRabattiert. Example: 100 / 3 × 100 = 3333.33…, with 0 places
				// → 3333 / 100 = 33.33.
				Blank = FMath.Round(Hilf / Menge * 100, WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert) / 100;
			}
			else
			{
				Blank = FMath.Round(Hilf / Menge * Einzelpreismenge * 100, WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert) / 100;
			}

			// The total is recomputed from the rounded unit price, and the discount that
			// reproduces the requested total is returned through RundungsRestRabatt.
			decimal WertEinzeln = PositionsGesamtpreisBerechnen(Blank, Einzelpreismenge, Menge, Rabatt, NKS, Verkaufseinheitausgewählt);

			RundungsRestRabatt = FMath.RabattBerechnen(WertEinzeln, Gesamtpreis);
			return Blank;
		}

		public static decimal PositionsEinzelpreisProBerechnen(decimal Einzelpreis, decimal Einzelpreismenge, int NKS = 11)
		{
			// Example: 12.50 per 100 units → 0.125 per unit.
			return FMath.Round(Einzelpreis / Einzelpreismenge, NKS);
		}

		/// <summary>
		///     Berechnet den Gesamtpreis einer Position.
		/// </summary>
		/// <param name="Einzelpreis">Einzelpreis der Position.</param>
		/// <param name="Einzelpreismenge">Die gestaffelung des Einzelpreises.</param>
		/// <param name="Menge">Menge der Position.</param>
		/// <param name="Rabatt">Rabatt der Position.</param>
		/// <param name="NKS">Die Nachkommastellen, die zur Berechnung des Gesamtpreises herangezogen werden.</param>
		/// <param name="Verkaufseinheitausgewählt"></param>
		public static decimal PositionsGesamtpreisBerechnen(decimal Einzelpreis, decimal Einzelpreismenge, decimal Menge, decimal Rabatt, int NKS,
		 bool Verkaufseinheitausgewählt = false)
		{
			// Example: price 12.50 per 100, quantity 250, 10 % → 31.25 − 3.125 = 28.125, then
			// rounded to NKS places; with a sales unit the price is multiplied by the quantity
			// directly.
			decimal Brutto = Verkaufseinheitausgewählt ? Einzelpreis * Menge : (Einzelpreis * Menge) / Einzelpreismenge;
			return FMath.Round(Brutto - (Brutto * (Rabatt / 100)), NKS);
		}

		public static WertEinheit PositionsGewichtBerechnen(IArtikelPosition Pos, IBeleg Beleg, decimal Menge)
		{
			// Starts from a zero WertEinheit with unit 19 as passed; this value is returned for
			// other position types, for ArtikelID 0 and when no weight with a unit is stored.
			WertEinheit Gewicht = WertEinheit.GetWertEinheit(0, 19);

			DbConnection Db = DbConnection.Current;
			if (Pos != null)
			{
				if (Pos.PositionsTyp == PositionsTyp.Artikel || Pos.PositionsTyp == PositionsTyp.Stückliste)
				{
					if (Pos.ArtikelID != 0)
					{
						using (DataReaderEx Reader1 = Db.getResultReaderEx("SELECT fpGewicht,fpGewichtWE FROM varianten WHERE Variantenid="
						 + Pos.ArtikelID))
						{
							while (Reader1.Read())
							{
								WertEinheit wesp = WE.GetWertEinheit(Reader1, "fpGewicht");
								// Weights without a unit are ignored; on purchase documents the
								// weight per storage unit is multiplied by the purchase-to-storage
								// factor and the quantity.
								if (wesp != null && wesp.AktEinheit.ID != 0)
								{
									wesp *= BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp)
									 ? Pos.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung * Menge
									 : Menge;
									Gewicht = wesp;
								}
							}
						}
					}
				}
				else
					if (Pos.PositionsTyp == PositionsTyp.Stücklistenteil)
				{
					// Bill of materials parts compute their weight from their components.
					Gewicht = Pos.BerechneStücklistenGewicht(Pos.Stückliste, Menge);
				}
			}
			return Gewicht;
		}

		/// <summary>
		///     Berechnet den Rabatt einer Position.
		/// </summary>
		/// <param name="Gesamtpreis">Gesamtpreis der Position.</param>
		/// <param name="Einzelpreis">Einzelpreis der Position.</param>
		/// <param name="Einzelpreismenge">Einzelpreismenge der Position.</param>
		/// <param name="Menge">Menge der Position.</param>
		/// <param name="Verkaufseinheitausgewählt"></param>
		public static decimal PositionsRabattBerechnen(decimal Gesamtpreis, decimal Einzelpreis, decimal Einzelpreismenge, decimal Menge,
		 bool Verkaufseinheitausgewählt)
		{
			if (Menge == 0) { Menge = 1; }
			// Example: price 10, quantity 5, per 1 → gross 50; total 45 → (50 − 45) / 50 × 100 =
			// 10. A gross of 0 returns 0 instead of dividing.
			decimal Brutto = Verkaufseinheitausgewählt ? Einzelpreis * Menge : (Einzelpreis * Menge) / Einzelpreismenge;
			if (Brutto != 0)
			{
				return ((Brutto - Gesamtpreis) / Brutto) * 100;
			}
			return 0;
		}

		public static string PositionsTypKürzelErweitwert(PositionsTyp Typ, BelegTyp BelegTyp, SerienNrVerw SerienNrVerwOhneArtikelLaden,
		 ChargenNrVerw ChargenNrVerwOhneArtikelLaden, AlternativPosition AlternativPosition, bool EinkaufKonsignation, bool VerkaufKonsignation,
		 int ConstraintFremdleistungID, int ConstraintPreisanfrageFremdleistungID, bool Unterdrücken = false)
		{
			// Example: base "A" on a sales document with serial Verkauf, alternative, suppressed
			// and sales consignment → "(A!*) (K)"; the parentheses wrap only the base, "!" and
			// "*".
			string Ret = BelegeToolkit.PositionsTypKürzel(Typ);
			// "!" marks serial or batch tracking: LagerPlusVerkauf on any document, Verkauf only
			// on sales documents.
			if ((SerienNrVerwOhneArtikelLaden == SerienNrVerw.LagerPlusVerkauf
				 || ChargenNrVerwOhneArtikelLaden == ChargenNrVerw.LagerPlusVerkauf) || (BelegTypen.IstVerkaufbeleg(BelegTyp)
				 && (SerienNrVerwOhneArtikelLaden == SerienNrVerw.Verkauf || ChargenNrVerwOhneArtikelLaden == ChargenNrVerw.Verkauf)))
				Ret += "!";
			if (AlternativPosition != Base.AlternativPosition.Normal)
				Ret += "*";
			if (Unterdrücken) Ret = "(" + Ret + ")";
			if (BelegTypen.IstVerkaufbeleg(BelegTyp))
			{
				if (VerkaufKonsignation)
					Ret += Sprachtools.Translate(" (K)");
			}
			else
			{
				if (EinkaufKonsignation)
					Ret += Sprachtools.Translate(" (K)");
			}
			// " (FL)" is only added on purchase documents with an outside-service or price-inquiry
			// outside-service link.
			if (BelegTypen.IstEinkaufbeleg(BelegTyp))
				if (ConstraintFremdleistungID != 0 || ConstraintPreisanfrageFremdleistungID != 0)
					Ret += Sprachtools.Translate(" (FL)");
			return Ret;
		}

		/// <summary>
		///     Prüft, ob zu den Hauptbelegen unbezahlte Proformarechnungen existieren, und fragt gegebenenfalls nach,
		///     ob der Rüstschein trotzdem erstellt werden soll.
		/// </summary>
		/// <param name="ZielBelegtyp">Der Belegtyp, in den überführt werden soll.</param>
		/// <param name="HauptBelegIDListe">Die IDs der Hauptbelege; wird um die gefundenen Hauptbelege ergänzt.</param>
		/// <param name="QuellBeleg">Der Beleg, aus dem überführt wird.</param>
		public static bool ProformaRechnungsAbfrage(BelegTyp ZielBelegtyp, List<int> HauptBelegIDListe, IBeleg QuellBeleg)
		{
			bool Ret = false;
			string ListeHauptbelegIDs = "";
			int zaehler = 0;

			// HauptBelegIDListe is filled in place, so the caller sees every document added here.
			if (BelegTypen.IstHauptbeleg(QuellBeleg.BelegTyp))
			{
				if (!HauptBelegIDListe.Contains(QuellBeleg.ID))
					HauptBelegIDListe.Add(QuellBeleg.ID);
			}

			if (QuellBeleg.ArtikelPositionen.Count > 0)
			{
				foreach (IArtikelPosition QuellPos in QuellBeleg.ArtikelPositionen)
				{
					if (QuellPos.VorgängerPosition != null && QuellPos.VorgängerPosition.Beleg.BelegTyp != QuellBeleg.BelegTyp)
					{
						// && binds tighter than ||, so the predecessor counts only when both
						// documents are purchase or both are sales; such positions skip the
						// grandparent check via continue.
						if (BelegTypen.IstEinkaufbeleg(QuellPos.VorgängerPosition.Beleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp)
						 || BelegTypen.IstVerkaufbeleg(QuellPos.VorgängerPosition.Beleg.BelegTyp) && BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp))
						{
							if (HauptBelegIDListe.Contains(QuellPos.VorgängerPosition.BelegID))
								continue;
							HauptBelegIDListe.Add(QuellPos.VorgängerPosition.BelegID);
							continue;
						}
					}

					// Otherwise the predecessor's predecessor is checked under the same same-side
					// rule.
					if (QuellPos.VorgängerPosition != null && QuellPos.VorgängerPosition.VorgängerPosition != null
					 && QuellPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp != QuellBeleg.BelegTyp)
					{
						if (BelegTypen.IstEinkaufbeleg(QuellPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp)
						 && BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp)
						 || BelegTypen.IstVerkaufbeleg(QuellPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp)
						 && BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp))
						{
							if (!HauptBelegIDListe.Contains(QuellPos.VorgängerPosition.VorgängerPosition.BelegID))
								HauptBelegIDListe.Add(QuellPos.VorgängerPosition.VorgängerPosition.BelegID);
						}
					}
				}
			}

			if (HauptBelegIDListe?.Count > 0)
			{
				foreach (int HBeID in HauptBelegIDListe)
				{
					if (zaehler != 0)
					{
						ListeHauptbelegIDs = ListeHauptbelegIDs + "," + HBeID.ToString();
					}
					else
					{
						ListeHauptbelegIDs += HBeID.ToString();
					}
					zaehler++;
				}
			}

			// Without any main document the source document's own ID is used.
			if (string.IsNullOrEmpty(ListeHauptbelegIDs))
			{
				ListeHauptbelegIDs += QuellBeleg.ID.ToString();
			}

			// Counts unpaid purchase or sales proforma invoices with positions that come from the
			// collected documents.
			string Sql1 = "SELECT COUNT(b.bBezahlt) \n" + " FROM einkaufbeleg b \n" + " JOIN einkaufartikelpositionen p ON p.BelegID=b.BelegID \n"
			 + " JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID \n"
			 + string.Format(" WHERE b.BelegTyp IN({0}, {1}) AND b.bBezahlt=0 AND bap.BestellungID IN({2})", (int) BelegTyp.ProformarechnungVK,
				 (int) BelegTyp.ProformarechnungEK, ListeHauptbelegIDs);
			object Dr = DbConnection.Current.getScalar(Sql1);

			BelegTyp[] UTab = BelegBase.Überführungskette(QuellBeleg, ZielBelegtyp);
			bool resAUEZ = false;
			// The chain is scanned up to its second-to-last step, so only a Rüstschein before the
			// target counts.
			for (int BelegTypCounter = 0; BelegTypCounter < UTab.Length - 1; BelegTypCounter++)
			{
				if (UTab[BelegTypCounter] == BelegTyp.Rüstschein)
				{
					resAUEZ = true;
					break;
				}
			}

			if (Dr != null && Convert.ToInt32(Dr) > 0)
			{
				// For delivery notes and goods receipts, an unpaid proforma blocks the conversion
				// unless a Rüstschein lies in the chain; then the user may confirm.
				if (ZielBelegtyp == BelegTyp.Lieferschein || ZielBelegtyp == BelegTyp.Wareneingang)
				{
					string msg = Sprachtools.Translate(
						@"Es existiert mindestens eine unbezahlte Proformarechnung, die von einem Hauptbeleg erzeugt wurde. Der {0} kann nicht erstellt werden.",
						ZielBelegtyp);
					if (!resAUEZ)
					{
						throw new ZephirIllegalOperationException(msg);
					}
					else
					{
						if (VerweisManager.SendMessage_OBSOLETE(msg + Sprachtools.Translate("\nSoll der Rüstschein erstellt werden?"),
							Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							throw new ZephirIllegalOperationException(Sprachtools.Translate("Überführung nicht möglich"));

						Ret = true;
					}
				}
				else
				{
					// Every other target asks directly; No aborts with an exception, and Yes makes
					// the method return true.
					if (VerweisManager.SendMessage_OBSOLETE(
						Sprachtools.Translate(
							"Es existiert mindestens eine unbezahlte Proformarechnung, die von einem Auftrag erzeugt wurde.\nSoll der Rüstschein erstellt werden?"),
						Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Überführung nicht möglich"));

					Ret = true;
				}
			}
			return Ret;
		}

		public static void SerialTest(IArtikelPosition Pos)
		{
			// test ob alle serialien für die position eingetragen wurden.
			if (Pos.Artikel != null)
			{
				// Position-level objects are validated first when the base article manages
				// individual objects.
				if (Pos.BasisArtikel != null)
				{
					if (Pos.BasisArtikel.Objektverwaltung)
						Pos.EinzelObjekte.Validate();
				}
			}
			if (Pos.Stückliste == null)
			{
				if (PositionsToolkit.HatObjektbehandlung(Pos))
				{
					// Menge überschreitung
					if (Math.Abs(Pos.EinzelObjekte.GesamtMenge)
					 > Math.Abs(ObjektnummernGenerator.GetMaximaleObjektMengeUmrechnung(Pos, 0, SerialBehandlung.Keine)))
					{
						throw new ZephirIllegalOperationException(
							Sprachtools.Translate("Die Menge der Seriennummern darf nicht größer als die Menge der Position sein."));
					}

					// sind alle Objektnummern eingegeben worden?
					if (PositionsToolkit.ObjekteingabeErzwingen(Pos) && Math.Abs(Pos.EinzelObjekte.GesamtMenge)
					 < Math.Abs(ObjektnummernGenerator.GetMaximaleObjektMengeUmrechnung(Pos, 0, SerialBehandlung.Keine)))
					{
						// The message names only the kinds of numbers that apply, joined by "/",
						// e.g. "Seriennummern/Chargennummern".
						string Msg = string.Join("/",
						 new[]
						 {
								Pos.SerienNrVerw != SerienNrVerw.Keine ? Sprachtools.Translate("Seriennummern") : null,
								Pos.ChargenNrVerw != ChargenNrVerw.Keine ? Sprachtools.Translate("Chargennummern") : null,
								Pos.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine ? Sprachtools.Translate("Zeichnungsnummern") : null
						 }.Where(s => s != null));

						throw new PositionIncompleteException(Sprachtools.Translate("Es sind noch nicht alle {0} eingegeben worden.", Msg), Pos);
					}
				}
			}
			else
			{
				// Bills of materials are checked per component in StücklistenSerialTest.
				StücklistenSerialTest(Pos);
			}
		}

		/// <summary>
		///     Liefert die Informationen Sprache.
		/// </summary>
		/// <param name="Beleg">Der Beleg, zu dem die Sprache gesucht werden soll.</param>
		/// <param name="LandID">Die ID des Landes der Adresse.</param>
		/// <param name="ApSprachID">Die Sprach-ID des Ansprechpartners.</param>
		/// <param name="SprachIsokürzel">Das isoKürzel des Ansprechpartners.</param>
		/// <param name="ZE">Zephir Einrichtung.</param>
		/// <returns>Die gesuchte Sprach-ID.</returns>
		public static int SprachIDHolen(IBeleg Beleg, ref int LandID, ref int ApSprachID, ref string SprachIsokürzel, ZephirEinrichtung ZE)
		{
			// Defaults come from the document's partner address and contact; Geschäftspartner must
			// not be null.
			LandID = Beleg.Geschäftspartner.Anschrift.LandID;

			ApSprachID = Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.SprachID : 0;
			SprachIsokürzel = Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzeliso : "";
			// Delivery notes use the partner and contact of the first default delivery address.
			if (Beleg.BelegTyp == BelegTyp.Lieferschein && Beleg.Lieferanschriften != null && Beleg.Lieferanschriften.Count > 0)
			{
				foreach (Lieferanschrift Li in Beleg.Lieferanschriften)
				{
					if (Li.IsDefault)
					{
						LandID = Li.Geschäftspartner.Anschrift.LandID;
						ApSprachID = Li.Ansprechpartner != null ? Li.Ansprechpartner.SprachID : 0;
						SprachIsokürzel = Li.Ansprechpartner != null ? Li.Ansprechpartner.Sprachkürzeliso : "";
						break;
					}
				}
			}
			else
			{
				if (BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp) || BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp))
				{
					LandID = Beleg.Geschäftspartner.Anschrift.LandID;
					ApSprachID = Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.SprachID : 0;
					SprachIsokürzel = Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzeliso : "";
				}
			}

			// bei diesen Belegen gilt die Sprache des Mandanten
			bool blVersIn = BelegTypen.IstMandantenSprachBeleg(Beleg.BelegTyp);

			// Documents in the client's language override everything with the client's country and
			// language and an empty ISO code.
			if (blVersIn)
			{
				LandID = Mandant.Current.LandID;
				ApSprachID = Mandant.Current.SprachID;
				SprachIsokürzel = "";
			}

			// Suche die Sprache anhand der LandID/SprachID aus
			return Sprache.SpracheSuchen(LandID, ApSprachID, SprachIsokürzel, ZE, true, true);
		}

		/// <summary>
		///     Liefert die Informationen gesuchte Text.
		/// </summary>
		public static string SprachTextHolen(MehrsprachenText MST, int SprachID, string Sprachkürzeliso
		 , string Sprachkürzelcsv, out bool SpracheGefunden)
		{
			// Null input or an empty text list returns null with SpracheGefunden false.
			SpracheGefunden = false;
			// ohne MehrsprachenText oder ohne Texte brauchen wir nicht versuchen etw zu finden
			if (MST == null || MST.Texte.Count == 0)
			{
				return null;
			}

			// Spracheinstellung im Belegkopf?
			if (DatensatzToolkit.IsValidID(SprachID) && MST.SpracheVorhanden(SprachID))
			{
				SpracheGefunden = true;
				return MST[SprachID];
			}

			// Spracheinstellung in der Firma?
			int GrundSpracheID = MST.GrundSprache(Sprachkürzeliso, Sprachkürzelcsv);
			if (DatensatzToolkit.IsValidID(GrundSpracheID) && MST.SpracheVorhanden(GrundSpracheID))
			{
				SprachID = MST.GrundSprache(Sprachkürzeliso, Sprachkürzelcsv);
				SpracheGefunden = true;
				return MST[SprachID];
			}

			// The last fallbacks are the client language and then the first text's Rtf;
			// SpracheGefunden stays false for them.
			string SpracheText;

			// verwandte Sprache?
			List<int> TestSprachen = MST.Naehesprache(Sprachkürzeliso, Sprachkürzelcsv);
			if (TestSprachen.Count != 0 && MST.SprachelISTEVorhanden(TestSprachen, out SprachID))
			{
				SpracheGefunden = true;
				return MST[SprachID];
			}

			TestSprachen = MST.Naehesprache(Sprachkürzeliso, Sprachkürzelcsv);
			if (TestSprachen.Count != 0 && MST.SprachelISTEVorhanden(TestSprachen, out SprachID))
			{
				SpracheGefunden = true;
				SpracheText = MST[SprachID];
				return SpracheText;
			}

			// Spracheinstellung des Mandanten, sonst der erste Text
			if (MST.SpracheVorhanden(Mandant.Current.SprachID))
			{
				SpracheText = MST[Mandant.Current.SprachID];
			}
			else
			{
				SpracheText = MST.Texte[0].Rtf;
			}
			if (MST.SpracheVorhanden(Mandant.Current.SprachID))
			{
				SpracheText = MST[Mandant.Current.SprachID];
			}
			else
			{
				SpracheText = MST.Texte[0].Rtf;
			}

			// An empty fallback text is returned as null.
			if (!string.IsNullOrEmpty(SpracheText))
			{
				return SpracheText;
			}
			return null;
		}

		/// <summary>
		///     Diese Methode kapselt die Set-blöcke aller Belege, die bei einer Änderung des Steuerschlüssels
		///     statt habe. d.h in der Artikelposition werden alle Referenzen aktualisiert.
		/// </summary>
		public static void SteuerschlüsselGeändert(IArtikelPosition Pos, Steuerschlüssel StSchl)
		{
			Kostenstelle Kostenstelle;
			Kostenstelle Kostenträger;
			// The key is matched against slots 1 and 2 of the document to choose the second or
			// third default set; anything else, including slot 0, uses the first set.
			if (DatensatzToolkit.Vergleich(StSchl, Pos.Beleg.Steuerschlüssel[1]))
			{
				Kostenstelle = Pos.Beleg.DefaultKostenstelle2;
				Kostenträger = Pos.Beleg.DefaultKostenträger2;
			}
			else if (DatensatzToolkit.Vergleich(StSchl, Pos.Beleg.Steuerschlüssel[2]))
			{
				Kostenstelle = Pos.Beleg.DefaultKostenstelle3;
				Kostenträger = Pos.Beleg.DefaultKostenträger3;
			}
			else
			{
				Kostenstelle = Pos.Beleg.DefaultKostenstelle;
				Kostenträger = Pos.Beleg.DefaultKostenträger;
			}

			// Cost centre and cost unit are overwritten even when the chosen default is null.
			Pos.Kostenstelle = Kostenstelle;

			Pos.Kostenträger = Kostenträger;
		}

		public static Steuerschlüssel SteuerschlüsselZuweisen(IArtikelPosition Pos, Variante Artikel, out bool FibuKontoÄndern)
		{
			Steuerschlüssel Steuerschlüssel;
			bool EK = false;
			if (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp))
			{
				EK = true;
				if (Artikel != null && Pos.Beleg.Geschäftspartner != null)
				{
					// Partners taxed normally use the article's EK key. Partners without taxes
					// keep it only at rate 0 and otherwise get the document's first key. Example:
					// tax-free partner, article rate 19 % → slot 0.
					if (!MwStBerechungsart.IstOhneSteuern(Pos.Beleg.Geschäftspartner.MwStBerechungsart)
					 || (MwStBerechungsart.IstOhneSteuern(Pos.Beleg.Geschäftspartner.MwStBerechungsart) && Artikel.BasisArtikel.SteuerschlüsselEK.Steuersatz
					   == 0))
					{
						Steuerschlüssel = Artikel.BasisArtikel.SteuerschlüsselEK;
					}
					else
						Steuerschlüssel = Pos.Beleg.Steuerschlüssel[0];
				}
				else
					Steuerschlüssel = Pos.Beleg.Steuerschlüssel[0];
				// A missing key or ID 0 falls back to the user's standard purchase key.
				if (Steuerschlüssel == null || Steuerschlüssel.ID == 0)
				{
					Steuerschlüssel = Steuerschlüssel.GetStandardSchlüsselEK(User.Current);
				}
			}

			else
			{
				if (Artikel != null && Pos.Beleg.Geschäftspartner != null)
				{
					if (!MwStBerechungsart.IstOhneSteuern(Pos.Beleg.Geschäftspartner.MwStBerechungsart)
					 || (MwStBerechungsart.IstOhneSteuern(Pos.Beleg.Geschäftspartner.MwStBerechungsart) && Artikel.BasisArtikel.SteuerschlüsselVK.Steuersatz
					   == 0))
					{
						// The sales side follows the same rule with the article's VK key.
						Steuerschlüssel = Artikel.BasisArtikel.SteuerschlüsselVK;
					}
					else
						Steuerschlüssel = Pos.Beleg.Steuerschlüssel[0];
				}
				else
					Steuerschlüssel = Pos.Beleg.Steuerschlüssel[0];
				// A missing key or ID 0 falls back to the user's standard sales key.
				if (Steuerschlüssel == null || Steuerschlüssel.ID == 0)
				{
					Steuerschlüssel = Steuerschlüssel.GetStandardSchlüsselVK(User.Current);
				}
			}

			FibuKontoÄndern = true;
			try
			{
				// The document validates the key by ID, and an ArgumentOutOfRangeException leads
				// to the selection dialog.
				Pos.Steuerschlüssel = Pos.Beleg.SteuerschlüsselTest(Steuerschlüssel.ID);
				if (Pos.Steuerschlüssel == null)
					throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel darf nicht 'null' sein."));
			}
			catch (ArgumentOutOfRangeException)
			{
				// wenn der Artikel einen im Beleg nicht vorhandenen Steuerschlüssel hat, wird ein vorhandener ausgewählt
				Steuerschlüssel Steuerschlüssel2 = Daten.Wawi.VerweisManager.Instanz.ShowSteuerschlüsselAuswahlDialog(
					EK ? Artikel.BasisArtikel.SteuerschlüsselEK : Artikel.BasisArtikel.SteuerschlüsselVK, Pos.Beleg.Steuerschlüssel[0], Pos.Beleg.Steuerschlüssel[1],
					Pos.Beleg.Steuerschlüssel[2]);
				// Cancelling the dialog throws an Exception that is not caught here. A chosen key
				// also sets the position account from that key, and FibuKontoÄndern becomes false.
				if (Steuerschlüssel2 == null)
					throw new Exception(Sprachtools.Translate("Es dürfen maximal 3 verschiedene Steuerschlüssel vorhanden sein."));
				else
				{
					Pos.Steuerschlüssel = Steuerschlüssel2;
					Pos.FiBuKonto = EK ? Steuerschlüssel2.Kostenkonto : Steuerschlüssel2.Erlöskonto;
					Steuerschlüssel = Steuerschlüssel2;
					FibuKontoÄndern = false;
				}
			}
			catch (ApplicationException e)
			{
				// An ApplicationException, including the null check above, is only reported;
				// Pos.Steuerschlüssel can stay null and processing continues.
				VerweisManager.SendException(e);
			}

			// Cost centre and unit are reset for the final key in every path that does not throw.
			SteuerschlüsselGeändert(Pos, Steuerschlüssel);
			return Steuerschlüssel;
		}

		private static void StücklistenSerialTest(IArtikelPosition Pos)
		{
			List<decimal> Mengen = new List<decimal>();
			List<StücklistenPosition> Liste = new List<StücklistenPosition>();
			// Flattens the bill of materials; Tmp walks Mengen in step with Liste.
			GetStücklistenPositionenMitKumulierterMenge(Pos.Stückliste, ref Liste, ref Mengen, Pos.Menge);
			int Tmp = 0;
			foreach (StücklistenPosition SPos in Liste)
			{
				SerialBehandlung SerialBeh = GetSerialBehandlung(Pos.Beleg.BelegTyp, SPos.SerienNrVerw, Pos.EinlagerungErzeugen, Pos.RüstscheinErzeugen);
				ChargenBehandlung ChargBeh = GetChargenBehandlung(Pos.Beleg.BelegTyp, SPos.ChargenNrVerw, Pos.EinlagerungErzeugen, Pos.RüstscheinErzeugen);
				if (SerialBeh != SerialBehandlung.Keine || ChargBeh != ChargenBehandlung.Keine)
				{
					// Components with serial or batch handling may not carry more objects than
					// their cumulative quantity.
					if (SPos.Objekte != null
					 && Math.Abs(SPos.Objekte.GesamtMenge) > Math.Abs(Mengen[Tmp]))
						throw new ZephirIllegalOperationException(
							Sprachtools.Translate("Die Menge der Seriennummern darf nicht größer als die Menge der Position sein."));
					// Only forced serial input also requires objects to exist, pass the validity
					// test and reach the cumulative quantity.
					if (SerialBeh == SerialBehandlung.EingabeErzwingen)
					{
						if (SPos.Objekte == null || !SPos.Objekte.Teste_SNr_Gültigkeit()
						 || Math.Abs(SPos.Objekte.GesamtMenge) < Math.Abs(Mengen[Tmp]))
						{
							throw new PositionIncompleteException(Sprachtools.Translate("Es sind noch nicht alle Seriennummern eingegeben worden."), Pos);
						}
					}
				}

				Tmp++;
			}
		}

		/// <summary>
		/// Lädt alle Vorgängerbelege der angegebenen Position oder des Belegs.
		/// </summary>
		public static Dictionary<string, BelegPosInfo> VorgängerBelegPosInfosLaden(IBeleg Beleg, IArtikelPosition Pos = null)
		{
			Dictionary<string, BelegPosInfo> Liste = new Dictionary<string, BelegPosInfo>();
			Dictionary<string, BelegPosInfo> ListeB;
			Dictionary<string, BelegPosInfo> ListeF;
			string PosIDListeF = "";
			string PosIDListeHB = "";
			string PosIDListeVP = "";
			if (Pos != null)
			{
				if (Pos is BasisArtikelPosition)
				{
					// Base positions are looked up by their predecessor ID.
					PosIDListeF += Pos.VorgängerPositionID + ",";
				}
				else if (DatensatzToolkit.IsValidID(Pos.VorgängerPositionID))
				{
					// After a RüstscheinWR or Einlagerung that has its own predecessor, one level
					// is skipped and the grandparent is used; this skip applies only when a single
					// position is passed.
					if ((Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.RüstscheinWR || Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Einlagerung)
					 && Pos.VorgängerPosition.VorgängerPositionID > 0)
					{
						PosIDListeHB += Pos.VorgängerPosition.VorgängerPositionID + ",";
					}
					else
					{
						PosIDListeHB += Pos.VorgängerPositionID + ",";
					}
				}
				else
				{
					// Positions without a valid predecessor are looked up by their order position
					// ID.
					PosIDListeVP += Pos.BestellungsPositionID + ",";
				}
			}
			else
			{
				foreach (IArtikelPosition LagerPos in Beleg.ArtikelPositionen)
				{
					if (LagerPos is BasisArtikelPosition)
					{
						PosIDListeF += LagerPos.VorgängerPositionID + ",";
					}
					else if (DatensatzToolkit.IsValidID(LagerPos.VorgängerPositionID))
					{
						PosIDListeHB += LagerPos.VorgängerPositionID + ",";
					}
					else
					{
						PosIDListeVP += LagerPos.BestellungsPositionID + ",";
					}
				}
			}

			if (PosIDListeF.Length > 0)
			{
				PosIDListeF = PosIDListeF.Remove(PosIDListeF.Length - 1);
			}
			if (PosIDListeHB.Length > 0)
			{
				PosIDListeHB = PosIDListeHB.Remove(PosIDListeHB.Length - 1);
			}
			if (PosIDListeVP.Length > 0)
			{
				PosIDListeVP = PosIDListeVP.Remove(PosIDListeVP.Length - 1);
			}

			if (!string.IsNullOrEmpty(PosIDListeF))
			{
				// The private overload takes (base, order, predecessor) lists, so the order
				// position IDs go to FolgePosIDListeHauptbeleg and the predecessor IDs to
				// FolgePosIDListeVorgängerPos.
				ListeB = VorgängerBelegPosInfosLaden(PosIDListeF, PosIDListeVP, PosIDListeHB, true);
			}
			else
			{
				ListeB = new Dictionary<string, BelegPosInfo>();
			}
			if (!string.IsNullOrEmpty(PosIDListeVP) || !string.IsNullOrEmpty(PosIDListeHB))
			{
				ListeF = VorgängerBelegPosInfosLaden(PosIDListeF, PosIDListeVP, PosIDListeHB, false);
			}
			else
			{
				ListeF = new Dictionary<string, BelegPosInfo>();
			}

			// As in FolgeBelegPosInfosLaden, base results win on duplicate keys.
			foreach (KeyValuePair<string, BelegPosInfo> KVP in ListeB)
			{
				if (!Liste.ContainsKey(KVP.Key))
				{
					Liste.Add(KVP.Key, KVP.Value);
				}
			}

			foreach (KeyValuePair<string, BelegPosInfo> KVP in ListeF)
			{
				if (!Liste.ContainsKey(KVP.Key))
				{
					Liste.Add(KVP.Key, KVP.Value);
				}
			}

			return Liste;
		}

		private static Dictionary<string, BelegPosInfo> VorgängerBelegPosInfosLaden(string BasisPosIDListe, string FolgePosIDListeHauptbeleg,
		 string FolgePosIDListeVorgängerPos, bool IstHauptposition)
		{
			Dictionary<string, BelegPosInfo> Liste = new Dictionary<string, BelegPosInfo>();
			DbConnection DB = User.Current.Datenbankverbindung;
			if (IstHauptposition)
			{
				// Base predecessors are order position rows, keyed with "B".
				string Sql = "SELECT p.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit,\n"
				 + "b.Belegnummer,b.Belegtyp,b.dateErstellung,aBelegpositionsNummer,p.aArtikelNummer  AS Artikelnummer,p.aBez1,p.BestellungID AS BelegID,\n"
				 + "p.BestellungArtikelPositionenID AS PosID,'false' AS PosArt,  \n"
				 + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n FROM einkaufbeleg b\n"
				 + " JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID AND p.BestellungartikelpositionenID"
				 + " IN (" + BasisPosIDListe + ") \n"
				 + " LEFT JOIN kunden k ON k.KundenID = b.GeschaeftspartnerID \n"
				 + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n";
				// Inner joins on the EK factor and unit drop positions without them.
				Sql += " JOIN einkauffaktor ekf ON ekf.EkFaktorID=p.EkFaktorID \n";

				Sql += " JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID \n";

				using (IDataReaderEx Reader = DB.getResultReaderEx(Sql))
				{
					while (Reader.Read())
					{
						int id = Reader.GetInt32("BelegID");
						int pos = Reader.GetInt32("PosID");
						string posart = Reader.GetNullsafeString("PosArt");

						string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
						// Duplicate keys are skipped here instead of throwing.
						if (!Liste.ContainsKey(PosIDXXXX))
						{
							Liste.Add(PosIDXXXX,
								new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("Belegtyp")), Reader.GetInt64("belegnummer"),
									Reader.GetDateTime("dateErstellung"), Reader.GetNullsafeString("aBelegpositionsnummer"),
									Reader.GetNullsafeString("aBez1"), Reader.GetNullsafeDecimal("fpMenge"),
									new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
										.GetString(),
									Reader.GetInt32("BelegID"), Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
						}
					}
				}
			}
			else
			{
				// Order positions are keyed with "B" and stock positions from the predecessor list
				// with "F".
				if (!string.IsNullOrEmpty(FolgePosIDListeHauptbeleg))
				{
					string Sql = "SELECT p.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit, \n"
					 + "b.BelegNummer,b.BelegTyp,b.dateErstellung,p.aBelegpositionsNummer,p.aArtikelNummer  AS Artikelnummer,p.aBez1,p.BestellungID AS BelegID, \n"
					 + "p.BestellungArtikelPositionenID AS PosID,'false' AS PosArt,  \n"
					 + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
					 + " FROM einkaufbeleg b \n" + " JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID"
					 + " AND p.BestellungartikelPositionenID IN (" + FolgePosIDListeHauptbeleg + ") \n"
					 + " LEFT JOIN kunden k ON k.KundenID = b.GeschaeftspartnerID \n"
					 + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n";
					Sql += " JOIN einkauffaktor ekf ON ekf.EkFaktorID=p.EkFaktorID \n";
					Sql += " JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID \n";

					using (IDataReaderEx Reader = DB.getResultReaderEx(Sql))
					{
						while (Reader.Read())
						{
							int id = Reader.GetInt32("BelegID");
							int pos = Reader.GetInt32("PosID");
							string posart = Reader.GetNullsafeString("PosArt");

							string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
							if (!Liste.ContainsKey(PosIDXXXX))
							{
								Liste.Add(PosIDXXXX,
									new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("Belegtyp")), Reader.GetInt64("BelegNummer"),
										Reader.GetDateTime("dateErstellung"), Reader.GetString("aBelegpositionsNummer"),
										Reader.GetString("aBez1"), Reader.GetDecimal("fpMenge"),
										new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
											.GetString(),
										Reader.GetInt32("BelegID"), Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
							}
						}
					}
				}

				if (!string.IsNullOrEmpty(FolgePosIDListeVorgängerPos))
				{
					string Sql = "SELECT e.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit,\n"
					 + "b.BelegNummer,b.BelegTyp,b.dateErstellung,p.aBelegpositionsNummer,p.aArtikelNummer  AS Artikelnummer,p.aBez1,e.BelegID, \n"
					 + "e.EinkaufArtikelPositionenID AS PosID,'true' AS PosArt, \n"
					 + "k.aFirm1, CONCAT(a.aStrasse, IF(a.aStrasse IS NULL OR a.aStrasse = \"\",\"\",\", \"), a.aPLZ,\" \",a.aOrt) AS Anschrift \n"
					 + " FROM einkaufartikelpositionen e \n" + " JOIN einkaufbeleg b ON b.BelegID=e.BelegID"
					 + " AND e.einkaufartikelpositionenid IN (" + FolgePosIDListeVorgängerPos + ") \n"
					 + " JOIN bestellungartikelpositionen p ON p.BestellungartikelPositionenID=e.BestellungartikelPositionenID \n"
					 + " LEFT JOIN kunden k ON k.KundenID = b.GeschaeftspartnerID \n"
					 + " LEFT JOIN anschrift a ON a.AnschriftID = k.AnschriftID \n";
					Sql += " JOIN einkauffaktor ekf ON ekf.EkFaktorID=p.EkFaktorID \n";
					Sql += " JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID \n";

					using (IDataReaderEx Reader = DB.getResultReaderEx(Sql))
					{
						while (Reader.Read())
						{
							int id = Reader.GetInt32("BelegID");
							int pos = Reader.GetInt32("PosID");
							string posart = Reader.GetNullsafeString("PosArt");

							string PosIDXXXX = id + (posart == "true" ? "F" : "B") + pos;
							if (!Liste.ContainsKey(PosIDXXXX))
							{
								Liste.Add(PosIDXXXX,
									new BelegPosInfo(id, BelegTypenEnum.GetByID(Reader.GetInt32("Belegtyp")), Reader.GetInt64("BelegNummer"),
										Reader.GetDateTime("dateErstellung"), Reader.GetString("aBelegpositionsNummer"),
										Reader.GetString("aBez1"), Reader.GetDecimal("fpMenge"),
										new ZJson(User.Current.IsoCode, Reader.GetNullsafeString("aEinheit"))
											.GetString(),
										Reader.GetInt32("BelegID"), Reader.GetNullsafeString("aFirm1"), Reader.GetNullsafeString("Anschrift"), null, Reader.GetNullsafeString("Artikelnummer")));
							}
						}
					}
				}
			}

			return Liste;
		}

		/// <summary>
		///     Liefert die Belegtypen, aus denen ein Beleg des angegebenen Typs entstehen kann.
		/// </summary>
		public static BelegTyp[] VorgängerBelegTypen(BelegTyp BelegTyp)
		{
			// Lists the document types a document of the given type can be created from; several
			// include the type itself. An unknown type throws.
			switch (BelegTyp)
			{
				case BelegTyp.Angebot:
				case BelegTyp.Anfrage:
					return new[] { BelegTyp.Angebot, BelegTyp.Auftrag, BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Anfrage };
				case BelegTyp.Auftrag:
					return new[] { BelegTyp.Angebot, BelegTyp.VorlageBelegVK, BelegTyp.Auftrag, BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Anfrage };
				case BelegTyp.RücknahmeauftragHB:
					return new[] { BelegTyp.RücknahmeauftragHB };
				case BelegTyp.VorlageBelegVK:
					return new[] { BelegTyp.VorlageBelegVK, BelegTyp.VorlageBelegEK, BelegTyp.Angebot, BelegTyp.Auftrag, BelegTyp.Bestellung, BelegTyp.Preisanfrage };
				case BelegTyp.Preisanfrage:
					return new[] { BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Angebot, BelegTyp.Auftrag };
				case BelegTyp.Bestellung:
					return new[] { BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Auftrag, BelegTyp.Bestellanforderung, BelegTyp.VorlageBelegEK };
				case BelegTyp.RückgabeauftragHB:
					return new[] { BelegTyp.RückgabeauftragHB };
				case BelegTyp.Bestellanforderung:
					return new[] { BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Auftrag, BelegTyp.Angebot, BelegTyp.Bestellanforderung };
				case BelegTyp.VorlageBelegEK:
					return new[] { BelegTyp.VorlageBelegVK, BelegTyp.VorlageBelegEK, BelegTyp.Bestellung, BelegTyp.Preisanfrage, BelegTyp.Angebot, BelegTyp.Auftrag };
				case BelegTyp.ProformarechnungEK:
					return new[] { BelegTyp.Bestellung };
				case BelegTyp.Wareneingang:
					return new[] { BelegTyp.Bestellung, BelegTyp.Warenrückgabe, BelegTyp.Beistelllieferschein };
				case BelegTyp.Eingangsrechnung:
					return new[] { BelegTyp.Wareneingang, BelegTyp.Einlagerung, BelegTyp.Bestellung, BelegTyp.Beistelllieferschein, BelegTyp.Wareneingangskontrolle, BelegTyp.Eingangsrechnung };
				case BelegTyp.Einlagerung:
					return new[] { BelegTyp.Wareneingang };
				case BelegTyp.RüstscheinWR:
					return new[] { BelegTyp.RückgabeauftragHB, BelegTyp.Lieferantenreklamation };
				case BelegTyp.Beistellauftrag:
					return new[] { BelegTyp.Bestellung };
				case BelegTyp.Lieferantenreklamation:
					return new[] { BelegTyp.Wareneingang, BelegTyp.Einlagerung, BelegTyp.Wareneingangskontrolle };
				case BelegTyp.Warenrückgabe:
					return new[] { BelegTyp.RückgabeauftragHB, BelegTyp.Lieferantenreklamation, BelegTyp.RüstscheinWR };
				case BelegTyp.GutschriftEK:
					return new[] { BelegTyp.RückgabeauftragHB, BelegTyp.Warenrückgabe, BelegTyp.Wareneingang, BelegTyp.Einlagerung };
				case BelegTyp.Beistelllieferschein:
					return new[] { BelegTyp.Bestellung, BelegTyp.Beistellauftrag };
				case BelegTyp.Beistellungsrückgabe:
					return new[] { BelegTyp.Beistelllieferschein };
				case BelegTyp.Wareneingangskontrolle:
					return new[] { BelegTyp.Einlagerung, BelegTyp.Wareneingang };
				case BelegTyp.AbrufBestellung:
					return new[] { BelegTyp.VorlageBelegEK, BelegTyp.Bestellung };
				case BelegTyp.ProformarechnungVK:
					return new[] { BelegTyp.Auftrag, BelegTyp.VorlageBelegVK };
				case BelegTyp.VersandInfo:
					return new[] { BelegTyp.Lieferschein };
				case BelegTyp.Lieferschein:
					return new[] { BelegTyp.Auftrag, BelegTyp.Rüstschein, BelegTyp.Warenrücknahme, BelegTyp.Reparaturauftrag, BelegTyp.Beistelleingang, BelegTyp.Beistellungsfertigung };
				case BelegTyp.Ausgangsrechnung:
					return new[] { BelegTyp.Lieferschein, BelegTyp.Rüstschein, BelegTyp.Auftrag, BelegTyp.Beistelleingang, BelegTyp.VersandInfo, BelegTyp.Ausgangsrechnung };
				case BelegTyp.Rüstschein:
					return new[] { BelegTyp.Auftrag, BelegTyp.Warenrücknahme, BelegTyp.Reparaturauftrag, BelegTyp.Beistelleingang, BelegTyp.Beistellungsfertigung };
				case BelegTyp.Reklamation:
					return new[] { BelegTyp.Lieferschein, BelegTyp.VersandInfo };
				case BelegTyp.Warenrücknahme:
					return new[] { BelegTyp.RücknahmeauftragHB, BelegTyp.Reklamation };
				case BelegTyp.Beistelleingang:
					return new[] { BelegTyp.Auftrag };
				case BelegTyp.Reparaturauftrag:
					return new[] { BelegTyp.Warenrücknahme, BelegTyp.RücknahmeauftragHB, BelegTyp.Reklamation };
				case BelegTyp.Beistellungsfertigung:
					return new[] { BelegTyp.Beistelleingang };
				case BelegTyp.GutschriftVK:
					return new[] { BelegTyp.RücknahmeauftragHB, BelegTyp.Warenrücknahme, BelegTyp.Reparaturauftrag };
				case BelegTyp.AbrufAuftrag:
					return new[] { BelegTyp.VorlageBelegVK, BelegTyp.Auftrag };
				case BelegTyp.Beistellungsabrechnung:
					return new[] { BelegTyp.Beistelleingang, BelegTyp.Beistellungsfertigung };
				default:
					throw new Exception(Sprachtools.Translate("unbekannter Belegtyp"));
			}
		}

		/// <summary>
		///     Prüft, ob der Vorgang eines Belegs abgeschlossen ist.
		/// </summary>
		public static bool VorgangIsAbgeschlossen(BelegTyp BelegTyp, bool WareKomplett, bool RechnungKomplett, bool WareKomplettMitEinl)
		{
			// Invoice documents and credit notes always count as closed. Main documents need goods
			// complete including storage, and delivery notes need the invoice complete.
			if (BelegTypen.IstRechnungsbeleg(BelegTyp)
			 || (BelegTypen.IstHauptbeleg(BelegTyp) && WareKomplettMitEinl && WareKomplett)
			 || (BelegTyp == BelegTyp.Lieferschein && RechnungKomplett)
			 || (BelegTyp == BelegTyp.Wareneingang && WareKomplettMitEinl && RechnungKomplett)
			 || (BelegTyp == BelegTyp.Wareneingang && WareKomplett && WareKomplettMitEinl
				 && WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().EinlagerungErzeugen)
			 || (BelegTyp == BelegTyp.Einlagerung && WareKomplett && RechnungKomplett)
			 || BelegTyp == BelegTyp.GutschriftEK || BelegTyp == BelegTyp.GutschriftVK)
			{
				return true;
			}

			// Lager- und Retourebelege sind mit vollständiger Ware abgeschlossen
			if (WareKomplett && WareKomplettMitEinl
			 && (BelegTyp == BelegTyp.Rüstschein || BelegTyp == BelegTyp.Beistelleingang || BelegTyp == BelegTyp.Beistelllieferschein
				 || BelegTyp == BelegTyp.RüstscheinWR || BelegTyp == BelegTyp.Warenrücknahme || BelegTyp == BelegTyp.Warenrückgabe
				 || BelegTypen.IstRetourebeleg(BelegTyp)))
			{
				return true;
			}

			// Every other type needs goods, invoice and storage complete.
			return WareKomplett && RechnungKomplett && WareKomplettMitEinl;
		}

		#region BelegTypKonstanten

		/// <summary>
		/// Integer values named after two document types, declared readonly rather than const, so
		/// the values are read at run time instead of being copied into callers.
		/// </summary>
		public static readonly int Einlagerung = 2;

		public static readonly int Rüstschein = 1;

		#endregion
	}
}
