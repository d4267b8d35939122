/*
 * Implements the IArtikelPosition members of a document line item as properties over private
 * fields. Many of these properties normalize text input, derive values from price, discount and
 * quantity, or consult the owning document held in beleg. Setting Rabatt writes a history entry
 * and recomputes VKpreis, while Rohertrag and Steuerbetrag combine totals computed elsewhere in
 * the class with the document's discount, energy surcharge and currency conversion. The methods
 * work on the database through dbConn: they load tax keys, sum parts-list weights, look up linked
 * subcontracting records and delete the position inside one transaction. Delete first reverses
 * stock and quantity transfers and clears references held by successor rows, then removes the row.
 * Only after the commit does it recheck the affected documents and remove the position from the
 * document's list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Stückliste;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base
{
	/// <summary>
	/// Diese Klasse soll alle fallspezifischen Eigenschaften aller Positionen verwalten!
	/// </summary>
	public partial class BasisArtikelPosition : Interfaces.IArtikelPosition
	{

		#region IArtikelPosition

		/// <summary>
		/// Rabatt den der Kunde bei normaler Position erhält.
		/// </summary>
		public decimal Rabatt
		{
			get { return rabatt; }
			set
			{
				// A history entry is written only when the discount really changes, but the price
				// below is recomputed on every assignment, even when the value is the same.
				if (value != rabatt)
				{
					historieSpeichern(Sprachtools.Translate("Artikelpositionsrabatt"), value.ToString());
				}
				rabatt = value;
				// The unit price goes through the total-price calculation with quantity and factor
				// 1, so the result is a per-unit price. When an article is set whose base article
				// does not allow position discounts, 0 is passed instead of rabatt. Rounding here
				// uses the decimals configured in the WaWi setup, not the document's price
				// decimals.
				VKpreis = Belege.PositionsGesamtpreisBerechnen(einzelPreis, 1, 1, (Artikel != null && (!BasisArtikel.PositionsRabatt)) ? 0 : rabatt, WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert, bVerkaufseinheitAusgewählt);
			}
		}

		/// <summary>
		/// transient
		/// Diese Variable bringt den Rabattwert in absoluter Form beginnend vom Einzelpreis.
		/// </summary>
		public decimal RabattAbsolutEinzelPreis
		{
			// Percentage of the net unit price; e.g. EinzelPreisNetto 80 and Rabatt 25 give 80 *
			// 0.25 = 20.
			get { return EinzelPreisNetto * (Rabatt / 100m); }
		}

		/// <summary>
		/// transient
		/// Diese Variable bringt den Rabattwert in absoluter Form beginnend von der Artikelpositionsmenge.
		/// </summary>
		public decimal RabattAbsolutGesamtPreis
		{
			// Scales the per-unit discount by the quantity; e.g. 20 per unit at Menge 3 gives 60.
			get { return RabattAbsolutEinzelPreis * Menge; }
		}

		/// <summary>
		/// Retourenmenge der Position.
		/// </summary>
		public decimal RetoureMenge
		{
			get { return retoureMenge; }
			set { retoureMenge = value; }
		}

		/// <summary>
		/// Ertrag = Nettopreis (abzgl. Belegrabatt, zzgl. Energiekostenzuschlag) - EKP.
		///
		/// KANN NEGATIV SEIN!!
		/// </summary>
		public decimal Rohertrag
		{
			get
			{
				// Without printing in document currency, the margin is reported in home currency;
				// otherwise it stays in document currency.
				if (!beleg.DruckInBelegwährung) // rueckfuehrung von BW -> MW
				{
					// The net total is reduced by the document discount and raised by the energy
					// surcharge, then converted from document to home currency before the purchase
					// cost is subtracted. E.g. net 200, BelegRabatt 10 and surcharge 5 give 200 *
					// 0.9 * 1.05 = 189 before conversion.
					return beleg.Wert_BW2MW(GesamtPreisNetto * (1m - beleg.BelegRabatt / 100m) * (1m + beleg.EnergiekostenZuschlag / 100m), 10, null) - GesamtEKP;
				}
				else
				{
					return Rohertrag_BW;
				}
			}
		}

		private decimal Rohertrag_BW
		{
			get
			{
				decimal rohertrag = GesamtPreisNetto * (1m - beleg.BelegRabatt / 100m) * (1m + beleg.EnergiekostenZuschlag / 100m);
				// Same formula as above, but here the purchase cost is converted into document
				// currency instead of converting the revenue.
				rohertrag -= beleg.Wert_MW2BW(GesamtEKP, 10, null);
				return rohertrag;
			}
		}

		/// <summary>
		/// Rundungsmenge EK zu Lager, bezogen auf die zu überführenden Seriennummern.
		/// </summary>
		public decimal RundungsMengeEkZuLagerRückgerechnet
		{
			get { return PositionsToolkit.RundungsMengeEkZuLagerKorrigiert(this, ZuÜberführendeSeriennummern, true, false); }
		}


		/// <summary>
		/// transient
		/// Gibt den Steuerbetrag aus der Differenz von Netto- und Bruttobetrag wieder.
		/// </summary>
		public decimal Steuerbetrag
		{
			get
			{
				// Derived from the two totals, e.g. gross 119 and net 100 give 19.
				return GesamtPreisBrutto - GesamtPreisNetto;
			}
		}

		/// <summary>
		/// transient
		/// Vor der Zuweisung wird geprüft, ob ein Teilabruf zulässig ist.
		/// </summary>
		public decimal TempÜberführungsMenge
		{
			get
			{
				return tempÜberführungsMenge;
			}
			set
			{
				// The check runs before the assignment, so a rejected quantity throws and leaves
				// the previous value in place.
				DemandTeilabrufMenge(value);
				tempÜberführungsMenge = value;
			}
		}

		public decimal Überlieferungsmenge
		{
			get { return überlieferungsmenge; }
			set
			{
				überlieferungsmenge = value;
			}
		}


		public decimal VKpreis
		{
			get
			{
				// A zero vkpreis counts as not yet computed and is filled lazily from the unit
				// price with the document's price decimals. It stays zero when there is no unit
				// price, and a 100 % discount is excluded so that its zero result is not
				// recomputed on every read.
				if (vkpreis == 0m && einzelPreis != 0m && rabatt != 100m)
				{
					vkpreis = Belege.PositionsGesamtpreisBerechnen(einzelPreis, 1, 1, (Artikel != null && (!BasisArtikel.PositionsRabatt)) ? 0 : rabatt, beleg.NksPreise, bVerkaufseinheitAusgewählt);
				}
				return vkpreis;
			}
			set
			{
				// Assigned prices are rounded to the document's price decimals before being
				// stored.
				vkpreis = FMath.Round(value, Beleg.NksPreise);
			}
		}


		/// <summary>
		/// Nächste überführbare Menge - abgeleitet
		/// </summary>
		public decimal ÜberführbareMenge
		{
			// Ordered quantity minus the quantity already called off, e.g. menge 10 and
			// AbgerufeneMenge 4 give 6.
			get { return menge - AbgerufeneMenge; }
		}

		/// <summary>
		/// Gibt die gesamte Menge der zu überführende Seriennummern zurück.
		/// </summary>
		public decimal ZuÜberführendeSeriennummern
		{
			get
			{
				decimal posMenge;
				posMenge = 0m;

				// Sums the transfer quantity of every individual object; with no objects the
				// result is 0.
				foreach (IPositionsEinzelObjekt i in EinzelObjekte)
				{
					posMenge += i.ÜberführungsMenge;
				}
				return posMenge;
			}
		}

		/// <summary>
		/// Bei Stücklistenpositionen ist keine gültige Artikel-ID zulässig.
		/// </summary>
		public int ArtikelID
		{
			get
			{
				return artikelID;
			}
			set
			{
				// Only a valid ID on a parts-list position is rejected, so resetting the ID to an
				// invalid value is still allowed.
				if (DatensatzToolkit.IsValidID(value) && positionsTyp == PositionsTyp.Stückliste)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Unzulässige Zuweisung"));
				}
				artikelID = value;
			}
		}
		/// <summary>
		/// Die ID des Beleges
		/// </summary>
		public int BelegID
		{
			get
			{
				return belegID;
			}
		}

		/// <summary>
		/// lfd Nummer der Position im Beleg
		/// </summary>
		public int BelegPosition
		{
			get { return belegPosition; }
			set { belegPosition = value; }
		}

		/// <summary>
		/// Die ID des Datensatzes aus der Bestellung.
		/// </summary>
		public int BestellungsPositionID
		{
			// The getter goes through ID and can throw for a stored position without an ID, while
			// the setter writes the field directly.
			get { return ID; }
			set { id = value; }
		}

		public int DirektlieferungsAuftragsPositionID
		{
			// Shares the field vorgängerPositionID with VorgängerPositionID, so setting this also
			// changes the predecessor position.
			get { return vorgängerPositionID; }
			set
			{
				vorgängerPositionID = value;
			}
		}

		/// <summary>
		/// ID der Position. Ungültig, wenn die Position bereits gelöscht oder noch nicht erzeugt ist.
		/// </summary>
		public int ID
		{
			get
			{
				// A stored position (istNeu false) with id 0 is treated as deleted or never
				// written and throws; a new position may return 0.
				if (!istNeu && id == 0)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Die ID ist ungültig. Die Position ist entweder bereits gelöscht oder noch nicht erzeugt worden."));
				}
				return id;
			}
		}

		/// <summary>
		/// Ermittelt die ID des EKFaktors dieser Position.
		/// </summary>
		internal int EKFaktorID
		{
			get
			{
				return ekf.ID;
			}
		}

		/// <summary>
		/// ID der übergeordneten Position in der Artikelfolgeverarbeitung.
		/// </summary>
		public int FolgeverarbeitungsParentID
		{
			get
			{
				return folgeverarbeitungsParentID;
			}
			set
			{
				folgeverarbeitungsParentID = value;
			}
		}

		public int FremdleistungFlag
		{
			get
			{
				return fremdleistungFlag;
			}
			set { fremdleistungFlag = value; }
		}

		/// <summary>
		/// ID des Kundenartikels in der Artikelstammtabelle.
		/// </summary>
		public int KundenArtikelstammID
		{
			get
			{
				return kundenArtikelstammID;
			}
			set
			{
				kundenArtikelstammID = value;
			}
		}

		/// <summary>
		/// ID der Artikelnummer, die der Lieferant erstellt hat
		/// </summary>
		public int LieferantenartikelID
		{
			get
			{
				// Backed by the field katalogartikelID.
				return katalogartikelID;
			}
			set
			{
				katalogartikelID = value;
			}
		}

		/// <summary>
		/// OrtID ist die Zuordnung des Ortes (Lagerplatz).
		/// </summary>
		public int OrtID
		{
			get
			{
				return ortID;
			}
			set
			{
				ortID = value;
			}
		}

		public int StücklistenImportObjekte
		{
			get
			{
				return stücklistenImportObjekte;
			}
			set
			{
				stücklistenImportObjekte = value;
			}
		}

		/// <summary>
		/// Gibt die Verknüpfung zu einer Position desselben Beleges wieder.
		/// </summary>
		public int VerknuepftePositionID
		{
			get
			{
				return verknuepfteBasisArtikelPositionID;
			}
		}

		/// <summary>
		/// Zum Teilen des Umsatzes
		/// </summary>
		public int VertreterAnteil2
		{
			get { return prozentFürVertreter2; }
			set { prozentFürVertreter2 = value; }
		}

		/// <summary>
		/// Vorgängerposition in der Artikelfolgeverarbeitung.
		/// </summary>
		public int VorgaengerFolgeVerarbeitungsID
		{
			get
			{
				return vorgaengerFolgeVerarbeitungsID;
			}
			set { vorgaengerFolgeVerarbeitungsID = value; }
		}

		/// <summary>
		/// ID des Vorgängerbeleges
		/// </summary>
		public int VorgängerBelegID
		{
			get
			{
				return vorgängerBelegID;
			}
		}

		/// <summary>
		/// ArtikelpositionsID auf die sich die aktuell referenzierte Position bezieht. zur Verknüpfung der Belege untereinander
		/// </summary>
		public int VorgängerPositionID
		{
			get
			{
				return vorgängerPositionID;
			}
		}

		/// <summary>
		/// Zweite sprachabhängige Artikelbezeichnung, gibt es diese nicht, dann leer.
		/// </summary>
		public string Artikelbezeichnung2Sprachvariante
		{
			get
			{
				return artikelbezeichnung2Sprachvariante;
			}
			set
			{
				// Null and whitespace-only values are stored as an empty string, so the getter
				// never returns null.
				artikelbezeichnung2Sprachvariante = (string.IsNullOrWhiteSpace(value) ? "" : value);
			}
		}

		/// <summary>
		/// Sprachabhängige Artikelbezeichnung, gibt es diese nicht, dann leer.
		/// </summary>
		public string ArtikelbezeichnungSprachvariante
		{
			get
			{
				return artikelbezeichnungSprachvariante;
			}
			set
			{
				artikelbezeichnungSprachvariante = (string.IsNullOrWhiteSpace(value) ? "" : value);
			}
		}

		public string ArtikelNummer
		{
			get
			{
				return artikelNummer;
			}
			set
			{
				artikelNummer = value;
			}
		}

		public string ArtikelNummer2
		{
			get
			{
				return artikelNummer2;
			}
			set
			{
				artikelNummer2 = value;
			}
		}

		/// <summary>
		/// die Position im Beleg
		/// </summary>
		public string BelegPositionsNummer
		{
			get
			{
				return belegPositionsNummer;
			}
			set
			{
				belegPositionsNummer = value;
				// Setting the number also overwrites the history number; to keep a different
				// history number, set BelegPositionsNummerHistorie afterwards.
				belegPositionsNummerHistorie = value;
			}
		}

		/// <summary>
		/// Setzer für die alternative Positionsnummer
		/// </summary>
		public string BelegPositionsNummerAlternativ
		{
			get { return belegPositionsNummerAlternativ; }
			set { belegPositionsNummerAlternativ = value; }
		}

		public string BelegPositionsNummerAlternativGaeb
		{
			get
			{
				// Without manual position numbering in the print settings, the regular number is
				// used.
				if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.ManuellePositionsnummern) == 0)
					return BelegPositionsNummer;

				// A position without its own alternative number falls back to its regular number
				// only if no position in the document has an alternative number. Otherwise it
				// returns its empty alternative number.
				if (String.IsNullOrEmpty(belegPositionsNummerAlternativ))
				{
					bool bAlterePositionVorhanden = false;
					foreach (IArtikelPosition apos in beleg.ArtikelPositionen)
					{
						if (!String.IsNullOrEmpty(apos.BelegPositionsNummerAlternativ))
						{
							bAlterePositionVorhanden = true;
							break;
						}
					}
					if (!bAlterePositionVorhanden)
						return BelegPositionsNummer;

					return belegPositionsNummerAlternativ;
				}
				return belegPositionsNummerAlternativ;
			}
			set { belegPositionsNummerAlternativ = value; }
		}

		/// <summary>
		/// transient
		/// Gibt die Positionsnummer wieder, die angezeigt werden soll.
		/// </summary>
		public string BelegPositionsNummerAngezeigt
		{
			get
			{
				// Unlike BelegPositionsNummerAlternativGaeb, this returns the alternative number
				// even when it is empty.
				if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.ManuellePositionsnummern) == 0)
					return BelegPositionsNummer;
				return BelegPositionsNummerAlternativ;
			}
		}

		public string BelegPositionsNummerHistorie
		{
			get { return belegPositionsNummerHistorie; }
			set { belegPositionsNummerHistorie = value; }
		}


		public string Bestellnummer
		{
			get
			{
				return bestellnummer;
			}
			set
			{
				bestellnummer = value;
			}
		}

		// Description of an item or subject
		public string Bezeichnung1
		{
			get
			{
				return bezeichnung1;
			}
			set
			{
				bezeichnung1 = value;
			}
		}

		// First additional Description
		public string Bezeichnung2
		{
			get
			{
				return bezeichnung2;
			}
			set
			{
				bezeichnung2 = value;
			}
		}

		/// <summary>
		/// transient
		/// </summary>
		public string EinheitBezeichnung
		{
			get
			{
				return einheit.Bezeichnung;
			}
		}

		public string FLNotiz
		{
			get
			{
				return flnotiz;
			}
			set
			{
				flnotiz = (string.IsNullOrWhiteSpace(value) ? "" : value);
			}
		}

		/// <summary>
		/// GAEB
		/// Hauptpositionsnummer
		/// </summary>
		public string GaebHauptPosNr
		{
			get
			{
				// The value always comes from the GAEB main position and is null without one;
				// assignments are ignored.
				if (GaebHauptPos == null)
					return null;
				return GaebHauptPos.BelegPositionsNummerAlternativ;
			}
			set
			{
			}
		}

		/// <summary>
		/// Die Kundenartikelnummer
		/// </summary>
		public string Kundenartikelnummer
		{
			get
			{
				return kundenartikelnummer;
			}
			set
			{
				kundenartikelnummer = value;
			}
		}

		/// <summary>
		/// Zeilenumbrüche und Tabulatoren werden entfernt.
		/// </summary>
		public string KundenPositionsNummer
		{
			get
			{
				return kundenPosition;
			}
			set
			{
				// Null becomes "", and line breaks and tabs are removed before trimming, e.g. "
				// A\n12\t" becomes "A12".
				kundenPosition = value == null ? "" : value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
			}
		}
		/// <summary>
		/// Die nächste Beschreibungszeile
		/// </summary>
		public string KurzText
		{
			get
			{
				return kurzText;
			}
			set
			{
				kurzText = string.IsNullOrWhiteSpace(value) ? "" : value;
			}
		}

		/// <summary>
		/// Lagerkunde, max. 7 Zeichen
		/// </summary>
		public string LagerKunde
		{
			get
			{
				return lagerKunde;
			}
			set
			{
				// Null becomes an empty string; other values are cleaned like
				// KundenPositionsNummer and then cut to 7 characters, e.g. "ABCDEFGHI" becomes
				// "ABCDEFG".
				if (value == null)
				{
					lagerKunde = "";
					return;
				}
				lagerKunde = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
				if (lagerKunde.Length > 7) lagerKunde = lagerKunde.Substring(0, 7);
			}
		}

		/// <summary>
		/// Der mehrzeilige Beschreibungstext
		/// </summary>
		public string LangText
		{
			get
			{
				return langText;
			}
			set
			{
				langText = string.IsNullOrWhiteSpace(value) ? "" : value;
			}
		}

		public string Notizen
		{
			get { return notizen; }
			set { notizen = value; }
		}


		public string OrtName
		{
			get { return ortName; }
			set
			{
				ortName = value;
			}
		}

		public string QuellBelegIdOhneQuellbeleg
		{
			get
			{
				return quellBelegIdOhneQuellbeleg;
			}
			set
			{
				quellBelegIdOhneQuellbeleg = value;
			}
		}
		/// <summary>
		/// Zeile aus ABR (Blattnummer).
		/// </summary>
		public string QuellZeileABR
		{
			get { return quellZeileABR; }
			set { quellZeileABR = value; }
		}


		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}
		/// <summary>
		/// Vertragslaufzeit
		/// </summary>
		public int VertragsPeriode
		{
			get
			{
				return vertragsPeriode;
			}
			set
			{
				vertragsPeriode = value;
			}
		}

		/// <summary>
		/// Zeichen des Kunden, 4 Stellig
		/// </summary>
		public string ZeichenKunde
		{
			get
			{
				return zeichenKunde;
			}
			set
			{
				if (value == null)
				{
					zeichenKunde = "";
					return;
				}
				// Same cleanup as LagerKunde, but cut to 4 characters, e.g. "ABCDE" becomes
				// "ABCD".
				zeichenKunde = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
				if (zeichenKunde.Length > 4) zeichenKunde = zeichenKunde.Substring(0, 4);
			}
		}

		public string Zeichnungsnummer
		{
			get
			{
				return zeichnungsnummer;
			}
			set
			{
				zeichnungsnummer = value;
			}
		}

		public bool IsBedarfsposition { get; set; }

		/// <summary>
		/// transient - Kennung der kumulierten Position.
		/// </summary>
		public bool IsTempKumuliert
		{
			get
			{
				return isTempKumuliert;
			}
			set
			{
				isTempKumuliert = value;
			}
		}

		#endregion

		/// <summary>
		/// Lädt die belegabhängigen Werte (Lieferanschrift, Steuerschlüssel).
		/// </summary>
		public void BelegAbhängigeWerteLaden(IBeleg Beleg)
		{
			// The delivery address is loaded only once; an address that is already set is kept.
			if (lieferanschrift == null) lieferanschrift = Beleg.GetLieferanschriftFromID(lieferanschriftID);

			// Each tax key is loaded only for a valid ID; with an invalid ID the previously loaded
			// object stays in place.
			if (DatensatzToolkit.IsValidID(qStSchlüsselGewinnID))
			{
				qStSchlüsselGewinn = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGewinnID);
			}
			if (DatensatzToolkit.IsValidID(qStSchlüsselMwStID))
			{
				qStSchlüsselMwSt = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselMwStID);
			}
			if (DatensatzToolkit.IsValidID(qStSchlüsselGwStID))
			{
				qStSchlüsselGwSt = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGwStID);
				// Loading this key also overwrites ortID with the key's location.
				ortID = qStSchlüsselGwSt.OrtID;
			}
		}

		/// <summary>
		/// Berechnet das Gewicht der Stückliste für die übergebene Menge.
		/// </summary>
		public WertEinheit BerechneStücklistenGewicht(Stückliste.Stückliste SL, decimal Menge)
		{
			// Without a parts list the weight is 0 in the unit with ID 19.
			if (SL == null)
			{
				return WertEinheit.GetWertEinheit(0,19);
			}
			WertEinheit gesamtGewicht, stucklistenGewicht, tempGewicht;
			gesamtGewicht = new WertEinheit();
			stucklistenGewicht = new WertEinheit();
			tempGewicht = new WertEinheit();
			// Every top-level parts list (BaseStklstID 0) with the given number contributes its
			// lines.
			using (IDataReaderEx dr = dbConn.getResultReaderEx("Select StuecklistenID from stuecklisten where aNummer=? and BaseStklstID=0", new Parameter("aNummer", SL.SL_Nummer)))
			{
				while (dr.Read())
				{
					int SLID = dr.GetInt32("StuecklistenID");
					// Only article lines with a non-empty article number count; the parts-list ID
					// and position type are formatted into the SQL text.
					using (IDataReaderEx dr2 = dbConn.getResultReaderEx(string.Format("Select aArtikelnummer,fpMenge from stklst_positionen where StuecklistenID={0} and Art={1} and aArtikelnummer!=''", SLID, (int)PositionsTyp.Artikel)))
					{
						while (dr2.Read())
						{
							tempGewicht = new WertEinheit();
							// Reads the variant's weight together with the purchase factor of its
							// base article.
							using (IDataReaderEx dr3 = dbConn.getResultReaderEx(
									"SELECT v.fpGewicht,v.fpGewichtWE,f.fpFaktorEkZuVk,f.bFaktorVkZuEk " +
									"FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN einkauffaktor f ON b.EKFaktorID=f.EKFaktorID " +
									"WHERE v.aArtikelnummer=?",
									new Parameter("aArtikelnummer", dr2.GetString("aArtikelnummer"))))
							{
								while (dr3.Read())
								{
									var artikelgewicht = WE.GetWertEinheit(dr3, "fpGewicht");
									// Weights without a unit (unit ID 0) are skipped, so such a
									// line adds an empty value.
									if (artikelgewicht != null && artikelgewicht.AktEinheit.ID != 0)
									{
										decimal menge = dr2.GetDecimal("fpMenge");
										decimal umrechnungsFaktor = dr3.GetNullsafeDecimal("fpFaktorEkZuVk");
										// A factor of 0 counts as 1, and bFaktorVkZuEk inverts the
										// factor, e.g. 4 becomes 0.25. For purchase documents,
										// weight 2, line quantity 3 and factor 4 give 24; other
										// document types ignore the factor and give 6.
										if (umrechnungsFaktor == 0)
											umrechnungsFaktor = 1;
										else if (dr3.GetNullsafeBoolean("bFaktorVkZuEk"))
											umrechnungsFaktor = 1 / umrechnungsFaktor;
										// tempGewicht is assigned, not added, so when several
										// variant rows match, the last row with a unit determines
										// the line weight.
										tempGewicht = BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ?
											(artikelgewicht * menge) * umrechnungsFaktor :
											(artikelgewicht * menge);
									}
								}
							}
							// Added once per line read. If no weight row matched, tempGewicht is
							// empty for this line.
							stucklistenGewicht += tempGewicht;
						}
					}
				}
			}
			// If nothing was summed and no unit was set, a zero in the unit with ID 19 is used, so
			// that the multiplication below has a unit.
			stucklistenGewicht = stucklistenGewicht.Wert == 0 && stucklistenGewicht.AktEinheit == null ? new WertEinheit(0, EinheitenTabelle.GetEinheitByID(19)) : stucklistenGewicht;
			// The weight of one parts-list unit is multiplied by the requested quantity and added
			// to the empty start value.
			gesamtGewicht += stucklistenGewicht * Menge;
			return gesamtGewicht;
		}

		public int ConstraintPreisanfrageFremdleistungID()
		{
			// Returns 0 when no request exists; ID can throw for a stored position without an ID.
			object obj = dbConn.getScalar("SELECT FremdleistungPreisanfrageID FROM fremdleistungpreisanfrage WHERE BapID=" + ID.ToString());
			if (obj != null)
				return Convert.ToInt32(obj);
			else
				return 0;
		}

		public int[] ConstraintFeAuftragBelegZuordnungIDs()
		{
			List<int> ids = new List<int>();
			// Collects every assignment ID of this position; with none, the result is an empty
			// array.
			using (IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT ZuordnungID FROM feauftragbelegzuordnung WHERE BestellungArtikelPositionenID=" + ID.ToString()))
			{
				while (rdr.Read())
					ids.Add(rdr.GetInt32("ZuordnungID"));
			}
			return ids.ToArray();
		}

		public int ConstraintFremdleistungID()
		{
			object obj = dbConn.getScalar("SELECT FlID FROM fremdleistung WHERE BapID=" + ID.ToString());
			if (obj != null)
				return Convert.ToInt32(obj);
			else
				return 0;
		}

		/// <summary>
		/// Liefert die Arbeitsplanposition einer Fremdleistung, falls möglich
		/// </summary>
		/// <returns>string</returns>
		public string GetTechPosNrFromBasisArtikelPositionID()
		{
			string arbeitsgang = string.Empty;
			string sql = @"SELECT t.aTechnologieNummer FROM fremdleistung fl LEFT JOIN fertigungsauftragsposition fap ON fap.PositionID=fl.FAPID LEFT JOIN techposition tpos ON tpos.PositionID = fap.TechPosID LEFT JOIN technologie t ON t.TechnologieID=tpos.TechnologieID WHERE fl.BapID=" + ID.ToString();
			using (IDataReaderEx rdr = dbConn.getResultReaderEx(sql))
			{
				while (rdr.Read())
				{
					// With several rows, the technology number of the last row wins, and a NULL
					// value yields an empty string.
					arbeitsgang = rdr.GetNullsafeString("aTechnologieNummer");
				}
			}
			// Without a technology number, the base article's string form is used; the result
			// stays empty without an article.
			if (string.IsNullOrEmpty(arbeitsgang))
			{
				if (Artikel?.BasisArtikel != null)
				{
					arbeitsgang = Artikel.BasisArtikel.ToString();
				}
			}
			return arbeitsgang;
		}

		private Lagerplanung CreateLagerplanung(LagerplanungsTyp Typ)
		{
			Lagerplanung lp = new Lagerplanung(Typ);
			// Each new stock planning is registered in LagerplanungsListe before it is returned.
			LagerplanungsListe.Add(lp);
			return lp;
		}

		/// <summary>
		/// Position aus DB löschen.
		/// </summary>
		public void Delete()
		{
			// Default deletion resets stock, runs the document checks and keeps the production
			// constraints in force.
			Delete(true, false, false);
		}

		public void Delete(bool Bestandzurücksetzen, bool DeletingBeleg, bool IgnorePPSconstraints)
		{
			// The ID getter throws for a stored position with id 0, so ID == 0 is reached here
			// only for new positions. These and already deleted positions skip all database work:
			// they only run the checks and leave the list.
			if (deleted || ID == 0)
			{
				if (!DeletingBeleg)
				{
					BestellungsPosition.Beleg.KomplettPrüfung();
					IArtikelPosition p = VorgängerPosition;
					if (p != null)
						p.Beleg.KomplettPrüfung();
				}
				deleted = true;
				beleg.ArtikelPositionen.Remove(this);
				return;
			}

			// trans holds a placeholder until the transaction begins, so it is not null in the
			// catch blocks.
			IDbTransaction trans = DummyTransaction.Instance;

			try
			{
				trans = dbConn.BeginTransaction_OBSOLETE();

				/* wenn die Position bereits in einen Folgebeleg überführt wurde,
				 * wird gefragt, ob sie trotzdem gelöscht werden soll.
				 */
				if (HatHauptbelegFolgeposition)
				{
					// Answering No throws ApplicationException, which the generic catch rolls back
					// and rethrows, cancelling the whole deletion.
					if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Position {0} wurde bereits in einen Folgebeleg überführt.\nMöchten sie diese Position trotzdem löschen?\n\n(Mit \"Nein\" können sie den komplette Löschvorgang abbrechen.)", belegPositionsNummer), Sprachtools.S_Achtung, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
						throw new ApplicationException(Sprachtools.Translate("Der Löschvorgang wurde abgebrochen."));

					// Must run before the last statement: it finds raw-material surcharge
					// successors through VorgaengerFolgeVerarbeitungsID, which that statement then
					// clears. It points their predecessor at their FolgeVerarbeitungsParentID.
					dbConn.nonquery("UPDATE bestellungartikelpositionen SET VorgaengerartikelpositionenID=FolgeVerarbeitungsParentID WHERE VorgaengerFolgeVerarbeitungsID=" + id.ToString() + " AND eFolgeverarbeitungsTyp=" + FolgeverarbeitungsTyp.Rohstoffaufpreis.ID.ToString());
					dbConn.nonquery("UPDATE bestellungartikelpositionen SET VorgaengerArtikelpositionenID=NULL WHERE VorgaengerArtikelpositionenID=" + id.ToString());
					dbConn.nonquery("UPDATE bestellungartikelpositionen SET VorgaengerFolgeVerarbeitungsID=NULL WHERE VorgaengerFolgeVerarbeitungsID=" + id.ToString());
				}

				if (VerknuepfteBasisArtikelPosition != null)
				{
					// The linked position is deleted recursively with the same flags. The break
					// stops the enumeration right after that call, which removes the linked
					// position from the document's list.
					foreach (BasisArtikelPosition bap in beleg.ArtikelPositionen)
					{
						if (VerknuepfteBasisArtikelPosition.ID == bap.ID)
						{
							bap.Delete(Bestandzurücksetzen, DeletingBeleg, IgnorePPSconstraints);
							break;
						}
					}
				}

				// For an additional-cost position, the linked position loses its individual
				// objects when its article has no number management in stock, and its link is
				// reset.
				if (Positionstyp == PositionsTyp.Zusatzkosten)
				{
					IPosition pos = beleg.GetVerknüpftePosition(this);
					if (pos != null)
					{
						BasisArtikelPosition bapos = (BasisArtikelPosition)pos;
						if (bapos != null)
						{
							if (bapos.Artikel.NummernverwaltungInLager == false)
							{
								// The objects are copied into a separate list first, so
								// EinzelObjekte is not enumerated while its objects are deleted.
								List<IPositionsEinzelObjekt> posEO = new List<IPositionsEinzelObjekt>();
								foreach (IPositionsEinzelObjekt p in bapos.EinzelObjekte)
								{
									posEO.Add(p);
								}
								foreach (IPositionsEinzelObjekt p in posEO)
								{
									p.Delete();
								}
							}
							bapos.ResetVerknüpftePosition();
						}
					}
				}

				// Flags the position as being deleted while stock and quantities are reversed; the
				// finally block clears it on every path.
				wirdGelöscht = true;
				// Raw-material surcharge positions skip the stock reversal and undo their
				// raw-material quantity transfer further below instead.
				if (positionsTyp != PositionsTyp.HWertRohstoffaufpreis)
				{
					LagerUpdateRückgängig();
				}

				// Dependent subcontracting rows are removed only when production constraints are
				// ignored. Otherwise those rows make the row delete fail with
				// ZephirConstraintException.
				if (IgnorePPSconstraints)
				{
					dbConn.nonquery("DELETE FROM fremdleistung WHERE BapID=" + ID.ToString());
					dbConn.nonquery("DELETE FROM feauftragbelegzuordnung WHERE BestellungArtikelPositionenID=" + ID.ToString());
				}

				if (positionsTyp == PositionsTyp.HWertRohstoffaufpreis)
				{
					Mengenüberführung_Rohstoff(Option.Rückgängig);
				}
				else
				{
					IArtikelPosition p = VorgängerPosition;
					if (p != null)
					{
						WindowsControlLibrary.Belege.BelegTyp vorgängerTyp = p.Beleg.BelegTyp;

						// The quantity transfer is undone only for a production order from a
						// workshop order and for a delivery note from a commission.
						if ((beleg.BelegTyp == BelegTyp.Fertigungsauftrag && vorgängerTyp == BelegTyp.Werkstattauftrag)
							|| (beleg.BelegTyp == BelegTyp.Lieferschein && vorgängerTyp == BelegTyp.Kommission))
						{
							Mengenüberführung(Option.Rückgängig);
						}

						// For store-in and store-out predecessors, the links are swapped through
						// EkVkKoppler; the last argument is true for Einlagerung.
						if (vorgängerTyp == BelegTyp.Einlagerung || vorgängerTyp == BelegTyp.Auslagerung)
						{
							EkVkKoppler.Verknüpfungs_Tauscher(id, vorgängerPositionID, belegID, p.BelegID, vorgängerTyp == BelegTyp.Einlagerung);
						}
					}
				}

				dbConn.nonquery("DELETE FROM bestellungartikelpositionen WHERE BestellungArtikelPositionenID=" + id);

				// The position's own parts list is deleted too; an ApplicationException from this
				// is swallowed so the position deletion still commits.
				if (positionsTyp == PositionsTyp.Stückliste && DatensatzToolkit.IsValidID(stücklisteID))
				{
					try
					{
						global::WaWi.Stückliste.Stückliste.Delete(dbConn, null, stücklisteID, 0);
					}
					catch (ApplicationException)
					{ }
				}
				// A deletion history entry is written only if history is enabled and no entries
				// are pending; otherwise none is written and the flag is set back to true.
				if (HistorieEinträgeSpeichern && historieeinträge.Count == 0)
				{
					BelegHistorie.ItemGelöscht(beleg, this);
				}
				else HistorieEinträgeSpeichern = true;
				beleg.SetModified();
				trans.Commit();
			}
			catch (ZephirConstraintException)
			{
				trans.Rollback();
				// When production constraints are ignored, the message omits the production-order
				// wording.
				string lovtbezeichnung = IgnorePPSconstraints ? "" : Sprachtools.Translate("Fertigungsauftrag oder ");
				throw new ApplicationException(Sprachtools.Translate("Die Position konnte nicht gelöscht werden, da sie bereits in einem Folgebeleg verwendet wird oder eine Zuordnung zu einem {0}Vertrag hat.", lovtbezeichnung));
			}
			catch (Exception)
			{
				trans.Rollback();
				throw;
			}
			finally
			{
				wirdGelöscht = false;
			}

			// Reached only after a successful commit; after any exception the position stays in
			// the document's list and is not marked deleted.
			if (!DeletingBeleg)
			{
				BestellungsPosition.Beleg.KomplettPrüfung();
				IArtikelPosition p = VorgängerPosition;
				if (p != null)
					p.Beleg.KomplettPrüfung();
			}
			deleted = true;
			beleg.ArtikelPositionen.Remove(this);
		}

		/// <summary>
		/// kann von außen aufgerufen werden, um vor der Zuweisung einer Variable zu sehen, ob sie zulässig ist.
		/// </summary>
		/// <param name="Abrufmenge"></param>
		public void DemandTeilabrufMenge(decimal Abrufmenge)
		{
			// Throws only when partial call-offs are not allowed and the amount is neither 0, 1
			// nor the full quantity. E.g. with menge 5, the values 0, 1 and 5 pass and 3 throws.
			if (
				((!TeilabrufZulässig) && Abrufmenge != 0m) &&
				(Abrufmenge != 1m) &&
				(menge != Abrufmenge)
				)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Es ist kein Teilabruf (Menge <> 1) zulässig, da die Stückliste mindestens einen seriennummernpflichtigen Artikel besitzt."));
			}
		}

		public void Dispose()
		{
			Trace.WriteLine(@"DISPOSE BasisArtPos", @"><<°>");
			Disposed = true;
			// After disposal beleg is null, so members that read it, such as Rohertrag or
			// BelegPositionsNummerAngezeigt, can no longer be used.
			beleg = null;
			vorgängerPositionID = 0;
		}

		private void FertigungsauftragBelegzuordnungUpdaten()
		{
			// Runs only with a valid article or parts-list ID, and walks the article objects that
			// the position resolves to for its quantity.
			if (DatensatzToolkit.IsValidID(ArtikelID) || DatensatzToolkit.IsValidID(stücklisteID))
			{
				List<ArtikelObjekt> lao = Belege.BasisPositionsArtikelIDListe(this, LagerführungsDatensatz, Menge, true);
				foreach (ArtikelObjekt ao in lao)
				{
					if (DatensatzToolkit.IsValidID(ao.ArtikelID))
					{
						// Only production articles have order assignments updated; the quantity is
						// converted from sales unit to production unit before it is written.
						if (ao.BasisArtikel.ArtikelTyp == WaWi.Artikel.Artikelstamm.ArtikelTyp.Produktionsartikel)
						{
							dbConn.nonquery(
							@"
						update FeAuftragBelegZuordnung fbz, bestellungartikelpositionen anp, Fertigungsauftrag feau
						set 
						feau.bFertigungsauftragTyp = ?,
						fbz.BestellungArtikelPositionenID = ?,
						fbz.WaWiBelegID = ?, 
						fbz.fpMenge = ?
						where 
						feau.AuftragID=fbz.FeAuftragID
						and fbz.BestellungArtikelPositionenID = anp.BestellungArtikelPositionenID 
						and anp.BestellungArtikelPositionenID = ?
						and fbz.variantenID = anp.artikelID 
						and fbz.variantenID =?",
								new Parameter("bFertigungsauftragTyp", WindowsControlLibrary.Interfaces.FertigungsauftragTyp.Auftrag),
								new Parameter("BestellungArtikelPositionenID", ID),
								new Parameter("bestellungID", beleg.ID),
								new Parameter("fpMenge", ao.BasisArtikel.VkEinheitZuPpsEinheit(ao.Menge)),
								new Parameter("VorgaengerArtikelPositionenID", vorgängerPositionID),
								new Parameter("VariantenID", ao.ArtikelID));
						}
					}
				}
			}
		}

		internal void Force_ELRS(bool EL, bool RS)
		{
			// Sets both generation flags in one call from the given arguments.
			einlagerungErzeugen = EL;
			rüstscheinErzeugen = RS;
		}
	}
}
