/*
 * Turns purchase proposals, grouped by supplier ID, into order or price-request documents.
 * BelegErzeugen walks the suppliers one by one. For each, it lets the user reuse an open document
 * of the requested type or creates a new one, shows billing notes, and then, inside a database
 * transaction, sends each proposal down one of three routes: an external PPS controller for
 * outsourced work, a call-off link, or BasisArtikelPositionAusEinkaufsvorschlag. That helper fills
 * a position with article, tax, price, quantity and supplier catalogue data, saves it, optionally
 * links it to the source orders and marks the proposal as processed.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul;
using FiBuModul.Steuerschlüssel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Base;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Bedarfsliste
{
	public static class EinkaufslisteBelegFactory
	{
		#region Nicht-öffentlich Methoden.
		/// <summary>
		/// Returns the saved position, or null when the supplier has several catalogue entries and
		/// UnvollständigePositionenZulassen is false. Only orders and price requests are accepted:
		/// the type check near the end throws InvalidOperationException for any other document
		/// type, after the position has been saved.
		/// </summary>
		private static BasisArtikelPosition BasisArtikelPositionAusEinkaufsvorschlag(IBeleg Beleg, Einkaufsvorschlag Vorschlag, bool UnvollständigePositionenZulassen,bool BestellungZuordnen)
		{
			// Without a supplier article the position starts as a free (befreit) position,
			// otherwise as an article with extended info.
			PositionsTyp posTyp = ((Vorschlag.Lieferantenartikel == null) ? PositionsTyp.befreit : PositionsTyp.ArtikelMitExtinfo);
			BasisArtikelPosition bPos = new BasisArtikelPosition(Beleg, posTyp, true);
			bPos.KonditionsArtikel = Vorschlag.KonditionsArtikel;
			if(PositionsToolkit.Geschäftspartnerübernahme(null, bPos, Vorschlag.Kunde))
			{
				bPos.ZugeordneterGeschäftspartner = Vorschlag.Kunde;
			}
			// The proposal's unit is copied only for free positions that have no article ID.
			if (Vorschlag.ArtikelID == 0 && posTyp==PositionsTyp.befreit && Vorschlag.WaWiEinheit != null)
			{
				bPos.WaWiEinheit = Vorschlag.WaWiEinheit;
			}
			// Article data comes from a predecessor order position only when an article exists and
			// linking is requested. Any exception here, such as a source document or position that
			// can't be loaded, is swallowed, and the position then has no predecessor.
			if (Vorschlag.Artikel != null & BestellungZuordnen)
			{
				try
				{
					ArtikelBestandsbedingung bestand=null;
					// wenn nur einen Bestand verwendet wird dann nehm ich den auf jeden Fall
					if (Vorschlag.Aufträge.Count==1)
					{
						// A single demand source is taken regardless of its quantity.
						bestand = Vorschlag.Aufträge[0];
						if (bestand.BelegPosID != 0)
						{
							BelegController bc = BelegController.CreateBelegControllerWeak(false);
							IArtikelPosition vorgängerPosition = bc.Lade_Beleg(bestand.BelegID, false).ArtikelPositionen.GetByID(bestand.BelegPosID, true);
							bPos.SetVorgängerPosition(vorgängerPosition as BasisArtikelPosition);
							Base.Belege.ArtikeldatenInPosÜbernehmen(bPos, Vorschlag.Artikel, false, vorgängerPosition);
							// The predecessor document is left if it is in edit mode, so the
							// lookup does not keep it open.
							if(vorgängerPosition.Beleg.Editiermodus)
							{
								vorgängerPosition.Beleg.LeaveEditmode();
							}
						}
						else
						{
							Base.Belege.ArtikeldatenInPosÜbernehmen(bPos, Vorschlag.Artikel, false, null);
						}
					}
					else
					{
						//mehrere bestände vorhanden Versuchen ob ein vollständiger Bestand vorhanden ist
						bool leschSuche = true;
						decimal maxBestand = 0;
						foreach (ArtikelBestandsbedingung bestelleintrag in Vorschlag.Aufträge)
						{
							if (bestelleintrag.BelegPosID != 0)
							{
								// An exact quantity match wins at once. For example, with MengeVK
								// 5 and sources of 3 and 5, the source with 5 becomes the
								// predecessor.
								if (bestelleintrag.Menge == Vorschlag.MengeVK)
								{
									BelegController bc = BelegController.CreateBelegControllerWeak(false);
									IArtikelPosition vorgängerPosition = bc.Lade_Beleg(bestelleintrag.BelegID, false).ArtikelPositionen.GetByID(bestelleintrag.BelegPosID, true);
									bPos.SetVorgängerPosition(vorgängerPosition as BasisArtikelPosition);
									Base.Belege.ArtikeldatenInPosÜbernehmen(bPos, Vorschlag.Artikel, false, vorgängerPosition);
									if (vorgängerPosition.Beleg.Editiermodus)
									{
										vorgängerPosition.Beleg.LeaveEditmode();
									}
									leschSuche = false;
									break;
								}
								if (bestelleintrag.Menge < Vorschlag.MengeVK && bestelleintrag.Menge > maxBestand)
								{
									bestand = bestelleintrag;
									maxBestand = bestelleintrag.Menge;
								}
							}
						}
						// Without an exact match, the first source that refers to a position
						// becomes the predecessor.
						if (leschSuche)
						{
							foreach (ArtikelBestandsbedingung bestelleintrag in Vorschlag.Aufträge)
							{
								if (bestelleintrag.BelegPosID != 0)
								{
									bestand = bestelleintrag;
									break;
								}
							}
							if (bestand != null && bestand.BelegPosID != 0)
							{
								BelegController bc = BelegController.CreateBelegControllerWeak(false);
								IArtikelPosition vorgängerPosition = bc.Lade_Beleg(bestand.BelegID, false).ArtikelPositionen.GetByID(bestand.BelegPosID, true);
								bPos.SetVorgängerPosition(vorgängerPosition as BasisArtikelPosition);
								Base.Belege.ArtikeldatenInPosÜbernehmen(bPos, Vorschlag.Artikel, false, vorgängerPosition);
								if (vorgängerPosition.Beleg.Editiermodus)
								{
									vorgängerPosition.Beleg.LeaveEditmode();
								}
							}
							else
							{
								// No source refers to a position, so article data is copied
								// without a predecessor.
								Base.Belege.ArtikeldatenInPosÜbernehmen(bPos, Vorschlag.Artikel, false, null);
							}
						}
					}
					
				}
				catch { } // Keine Vorgänger Position gefunden!
			}
			else
			{
				// Uses the document's first tax key and falls back to the user's standard purchase
				// or sales key when that key is missing or has ID 0.
				Steuerschlüssel Schlüssel = bPos.Beleg.Steuerschlüssel[0];
				if (BelegTypen.IstEinkaufbeleg(bPos.Beleg.BelegTyp))
				{
					if (Schlüssel == null || Schlüssel.ID == 0)
					{
						Schlüssel = Steuerschlüssel.GetStandardSchlüsselEK(User.Current);
					}
				}
				else
				{
					if (Schlüssel == null || Schlüssel.ID == 0)
					{
						Schlüssel = Steuerschlüssel.GetStandardSchlüsselVK(User.Current);
					}
				}
				// A tax key the document does not accept is reported, but the position is still
				// built.
				try
				{
					bPos.Steuerschlüssel = bPos.Beleg.SteuerschlüsselTest(Schlüssel.ID);

					if (bPos.Steuerschlüssel == null)
						throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel darf nicht null sein"));
				}
				catch (ApplicationException ex)
				{
					VerweisManager.SendException(ex);
				}

				bPos.ArtikelNummer = (Vorschlag.Lieferantenartikel == null) ? Vorschlag.Artikelnummer : Vorschlag.Lieferantenartikel.Bestellnummer;
				// "*" marks positions without a master article. Their order number, texts and
				// notes are then copied from a matching position in the source documents.
				if (bPos.ArtikelNummer == "*" &&  Vorschlag.Aufträge!=null) // kommt wahrscheinlich von einem Verkaufsbeleg und hat somit keinen Artikel
				{
					try
					{
						using (BelegController belegControl = BelegController.CreateBelegControllerWeak())
						{
							IArtikelPosition vorgängerPosition = null;
							// With exactly one source, the position is looked up by the proposal's
							// BestellungpositionID inside that document.
							if (Vorschlag.Aufträge?.Count == 1)
							{
								vorgängerPosition = belegControl.Lade_Beleg(Vorschlag.Aufträge[0].BelegID, false).ArtikelPositionen.GetByID(Vorschlag.BestellungpositionID, true);
							}

							if (vorgängerPosition == null)
							{
								// Otherwise the first position in any source document wins if both
								// descriptions and the assigned partner ID match the proposal. The
								// goto leaves both loops.
								foreach (var eintrag in Vorschlag.Aufträge)
								{
									foreach (IArtikelPosition bp in belegControl.Lade_Beleg(eintrag.BelegID, false).ArtikelPositionen)
									{
										if (bp.Bezeichnung1 == Vorschlag.Bez1 && bp.Bezeichnung2 == Vorschlag.Bez2 && bp.ZugeordneterGeschäftspartner?.ID == Vorschlag.LieferantID)
										{
											vorgängerPosition = bp;
											goto l1;
										}
									}
								}
							}
							l1:
							if (vorgängerPosition != null)
							{
								bPos.Bestellnummer = vorgängerPosition.Bestellnummer;
								bPos.KurzText = vorgängerPosition.KurzText;
								bPos.LangText = vorgängerPosition.LangText;
								bPos.Notizen = vorgängerPosition.Notizen;
								if(BestellungZuordnen)
									bPos.SetVorgängerPosition(vorgängerPosition.ID,vorgängerPosition.BelegID);
							}
						}
					}
					catch
					{
					}
				}
			}
			bPos.Lieferantenartikel = Vorschlag.Lieferantenartikel;
			// Rounds the quantity up to MengenangabenNKS decimals. For example, with 2 decimals,
			// 3.141 becomes ceiling(314.1) = 315, which gives 3.15.
			bPos.Menge = Math.Ceiling(PositionsToolkit.GetArtikelpositionMengeDividiert(bPos, Vorschlag.MengeVK, bPos.EinheitUmrechnungsFaktorZurBerechnung) * (decimal)Math.Pow(10d, ZephirEinrichtung.GetEinrichtung().MengenangabenNKS)) / (decimal)Math.Pow(10d, ZephirEinrichtung.GetEinrichtung().MengenangabenNKS); //Auf den MengenangabenNks runden
			// Uses the document rate, divided by the supplier article's currency rate when it has
			// a currency. For example, a document rate of 1 and a currency rate of 0.5 give 2.
			decimal fremdWährungsKurs = ((Vorschlag.Lieferantenartikel == null || (Vorschlag.Lieferantenartikel.Währung==null)) ? bPos.Beleg.Kurs : (bPos.Beleg.Kurs / Vorschlag.Lieferantenartikel.Währung.FremdwährungsKurs));
			if (Vorschlag.Artikel == null)
			{
				// For example, EKP 2, conversion factor 1, MengeProPreis 100 and rate 1 give a
				// unit price of 200.
				bPos.EinzelPreis = ((Vorschlag.Lieferantenartikel != null) ? (Vorschlag.EKP * bPos.EinheitUmrechnungsFaktorZurBerechnung * Vorschlag.Lieferantenartikel.MengeProPreis * fremdWährungsKurs) : (Vorschlag.EKP * fremdWährungsKurs));
			}
			else
			{
				bPos.EinzelPreis = Vorschlag.EKP * bPos.EinheitUmrechnungsFaktorZurBerechnung * Vorschlag.Artikel.BasisArtikel.EKMenge * fremdWährungsKurs;
			}
			bPos.Rabatt = Vorschlag.Lieferantenrabatt;
			bPos.Lieferantenrabatt = Vorschlag.Rabatt;
			bPos.EKP = Vorschlag.EKP * fremdWährungsKurs;
			// A 100 % discount forces the unit price to zero.
			if (bPos.Rabatt == 100.0M)
			{
				bPos.EinzelPreis = 0.0M;
			}
			bPos.Bezeichnung1 = Vorschlag.Bez1;
			bPos.Bezeichnung2 = Vorschlag.Bez2;
			// For a master article without a supplier article, the supplier catalogue of the
			// document's partner is searched.
			if (Vorschlag.Lieferantenartikel == null && Vorschlag.Artikel!=null)
			{
				Lieferantenkatalog[] lieferantenkatalogArtikel = Lieferantenkatalog.KatalogartikelLaden(bPos.Beleg.Geschäftspartner.ID, Vorschlag.ArtikelID, "");
				bool fehlerKatalog = false;
				// With no catalogue entry, the user is warned and the position keeps only the
				// article ID.
				if (lieferantenkatalogArtikel.Length==0)
				{
					VerweisManager.SendMessage(Sprachtools.Translate("Achtung für den Artikel \"{0}\" sind keine Lieferantenspezifischen Daten für Lieferant \"{1}\" hinterlegt.\r\nBitte legen Sie einen Katalogartikel an oder geben Sie die Werte manuell ein.", new object[]{bPos.ArtikelNummer,bPos.Beleg.Geschäftspartner.FirmBez1}));
					bPos.ArtikelID = Vorschlag.ArtikelID;
				}
				else if (lieferantenkatalogArtikel.Length != 1)
				{
					VerweisManager.SendMessage(Sprachtools.Translate("Achtung für den Artikel \"{0}\" und den Lieferant \"{1}\" sind mehrere Katalogartikel hinterlegt.\r\nBitte wählen Sie manuell aus.", new object[]{bPos.ArtikelNummer,bPos.Beleg.Geschäftspartner.FirmBez1}));
					fehlerKatalog = true;
				}
				else
				{
					// With exactly one entry, price, discount group, quantity, unit and
					// descriptions come from the catalogue article.
					bPos.PositionsTyp = PositionsTyp.ArtikelMitExtinfo;
					Lieferantenkatalog kArtikel = lieferantenkatalogArtikel[0];
					bPos.Lieferantenartikel = kArtikel;
					bPos.EinzelPreis = PositionsToolkit.GetEinkaufspreis(bPos, Vorschlag.MengeVK, bPos.ZugeordneterGeschäftspartner, Preisbasis.Katalogartikel, ref kArtikel);
					if (kArtikel.Preisvorschlagen)
					{
						bPos.Rabatt = kArtikel.Rabattgruppe;
					}
					decimal nks=(decimal)Math.Pow(10d, ZephirEinrichtung.GetEinrichtung().MengenangabenNKS);
					// Divides the sales quantity by the purchase-to-stock factor, rounds up and
					// enforces the minimum order quantity. For example, 10 / 3 with 0 decimals
					// gives 4, and a minimum of 5 raises it to 5.
					bPos.Menge = Math.Ceiling(Vorschlag.MengeVK * nks / bPos.Lieferantenartikel.FaktorEkZuLagerZurBerechnung) / nks;
					if(bPos.Menge< kArtikel.MinBestellmenge)
					{
						bPos.Menge = kArtikel.MinBestellmenge;
					}
					if (bPos.bVerkaufseinheitAusgewählt)
					{
						bPos.WaWiEinheit = bPos.Lieferantenartikel.WaWiEinheit;
					}
					bPos.Bezeichnung1 = kArtikel.Bezeichnung1;
					bPos.Bezeichnung2 = kArtikel.Bezeichnung2;
				}
				if(fehlerKatalog && !UnvollständigePositionenZulassen)
				{
					return null;
				}
			}

			// For condition articles with an assigned customer, the customer's purchase discount
			// overrides the earlier discount.
			if (bPos.KonditionsArtikel && bPos.BasisArtikel != null && bPos.ZugeordneterGeschäftspartner != null && bPos.Beleg.Geschäftspartner!=null)
			{
				KundenKondition k = KundenKondition.Konditionladen(bPos.ZugeordneterGeschäftspartner, bPos.Beleg);
				if (k != null)
				{
					bPos.Rabatt = k.EKRabatt;
					if (bPos.Rabatt == 100.0M)
					{
						bPos.EinzelPreis = 0.0M;
					}
				}
			}
			if (Vorschlag.Lieferfrist != null)
			{
				bPos.MappedLieferfrist = Vorschlag.Lieferfrist;
			}
			if (Vorschlag.Bemerkungen != "")
			{
				// Line breaks in the remarks become spaces.
				bPos.Notizen = Vorschlag.Bemerkungen.Replace(Environment.NewLine, " ");
			}
			// Lagervorschlagen
			if (Vorschlag.Lager != null)
			{
				bPos.ZielLager = Vorschlag.Lager;
			}





			// Position numbers are one-based, taken from the index that Add returns. The position
			// must be saved before linking, because the links use its ID.
			bPos.BelegPosition = 1 + Beleg.Positionen.Add(bPos);
			bPos.BelegPositionsNummer = Beleg.GetNewPosNumber(Beleg.Positionen.IndexOf(bPos));
			bPos.Save();
			//Mit der Bestellung (Vorgänger) Verbinden
			if(BestellungZuordnen)
			{
				// Sources with a position ID are linked in order until their quantities cover the
				// position quantity. Any remaining demand is linked through the
				// BestellungpositionIDs tuples (position ID, quantity, document ID). For example,
				// a quantity of 10 with sources of 6 and 3 links both, and the remaining 1 goes to
				// the tuples.
				decimal bedarf = bPos.Menge;
				foreach (ArtikelBestandsbedingung bestand in Vorschlag.Aufträge)
				{
					if(bestand.BelegPosID>0)
					{
						EkVkKoppler.AU_BE_Verknüpfer(bestand.BelegPosID, bPos.ID, bestand.BelegID, bPos.BelegID, EkVkKoppler.Zuo_Status.Bestellt);
						bedarf -= bestand.Menge;
						if(bedarf<=0)
						{
							break;
						}
					}
				}
				if(bedarf>0)
				{
					foreach (Tuple<int,decimal, int> bestand in Vorschlag.BestellungpositionIDs)
					{
						if (bestand.Item1 > 0)
						{
							EkVkKoppler.AU_BE_Verknüpfer(bestand.Item1, bPos.ID, bestand.Item3, bPos.BelegID, EkVkKoppler.Zuo_Status.Bestellt);
							bedarf -= bestand.Item2;
							if (bedarf <= 0)
							{
								break;
							}
						}
					}
				}
			}

			// Stock planning is booked immediately unless the settings defer it until the document
			// is completed.
			if (!WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().LagerplanungErstNachBelegabschluss)
			{
				bPos.Lagerplanung_buchen(true, false);
			}
			//Fogeartikel aufnehmen
			PositionsToolkit.FolgeartikelPositionenZuPositionEinfügen(null,bPos, bPos.RohstoffpreisAbfragen);
			//Status der Einkaufsliste Setzen
			Vorschlag.BestellungErstellt = bPos.Beleg.BelegTyp == BelegTyp.Bestellung;
			Vorschlag.PreisanfrageErstellt = bPos.Beleg.BelegTyp == BelegTyp.Preisanfrage;
			Vorschlag.Permanent = false;
			if (bPos.Beleg.BelegTyp != BelegTyp.Bestellung && bPos.Beleg.BelegTyp != BelegTyp.Preisanfrage) throw new InvalidOperationException();
			// Proposals for outsourced work are not saved, so their flag changes are not kept.
			if (!Vorschlag.IsFremdleistung)  // Einkaufslisten für Fertigungsaufträge sollen nicht erhalten bleiben.
			{
				Vorschlag.Save();
			}
			return bPos;
		}
		#endregion

		#region Statische Methoden.
		/// <summary>
		/// Asks for confirmation only when the number of suppliers is not exactly one. Each
		/// supplier is handled on its own. An ApplicationException only ends that supplier's
		/// document, but any other exception propagates. A failure to enter edit mode on a chosen
		/// document ends the whole run.
		/// </summary>
		public static void BelegErzeugen(Form Parent, Dictionary<int, List<Einkaufsvorschlag>> LieferantenZuordnung, BelegTyp BelegTyp, bool BestellungZuordnen)
		{
			if (LieferantenZuordnung.Count == 1 || VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Möchten Sie die ausgewählten Positionen in eine {0} überführen?", new object[] { BelegTypenEnum.GetByID(BelegTyp).Bezeichnung }), Sprachtools.Translate("{0} erzeugen", new object[] { BelegTypenEnum.GetByID(BelegTyp).Bezeichnung }), MessageBoxButtons.OKCancel) == DialogResult.OK)
			{		
				bool fehler = false;
				// Protocol entries are cached for the whole run and flushed by EndCache at each
				// exit.
				ProtokollCache.BeginCache(false);
				DbConnection con = DbConnection.Current;
				// One controller is reused and cleared for each supplier.
				BelegController bc = BelegController.CreateBelegControllerStrong();
				foreach (int lieferantsid in LieferantenZuordnung.Keys)
				{
					BelegBase beleg = null;
					fehler = false;
					bc.Clear();
					Lieferant lieferant = new Lieferant(lieferantsid);
					if (lieferant != null)
					{
						// Builds the search for this supplier's documents of the requested type.
						// It is used first for a count and then for the selection dialog.
						string sql = Allgemein.BelegSuche.BelegeLaden("*", null, lieferant, null, 0, null, null, FiBuModul.Base.WaWiBereich.Einkauf, false, false, false, Allgemein.Suchart.AlleFelder, BelegTyp, null, Allgemein.LEFsuchmodus.STARTSWITH, Allgemein.XMLsuchmodus.ALLE, false, false).Trim();

						// Turns the statement into a count by replacing the text between index 7
						// and " FROM " with COUNT(*). This assumes a seven-character prefix such
						// as "SELECT ". For example, "SELECT a, b FROM x" becomes "SELECT
						// COUNT(*)\n FROM x".
						if (Convert.ToInt32(con.getScalar(sql.Remove(7, sql.IndexOf(" FROM ", StringComparison.InvariantCultureIgnoreCase) - 7).Insert(7, "COUNT(*)\n"))) > 0)
						{
							(DialogResult dr, BelegBase resultBeleg) = Daten.Wawi.VerweisManager.Instanz.ShowBestellungsListeDlg(lieferant, BelegTyp, sql);
							// Yes reuses the chosen document in edit mode under a new row-lock
							// token and takes the supplier from it. Cancel skips the supplier. Any
							// other answer creates a new document.
							if (dr == DialogResult.Yes)
							{
								try
								{
									beleg = resultBeleg;
									beleg.QueryEditmode(true);
									Token token = new Token();
									beleg.SetRowLockerToken(token);
									lieferant = (Lieferant)beleg.Geschäftspartner;
								}
								catch (Exception ex)
								{
									VerweisManager.SendException(ex);
									ProtokollCache.EndCache(true, null);
									return;
								}
							}
							else if (dr == DialogResult.Cancel)
							{
								continue;
							}
						}
						
						
						if (beleg == null)
						{

							beleg = bc.Erzeuge_Beleg(BelegTyp, new Token(), TypSchlüssel.Standard);
						}
						string Sammeltext = "";
						try
						{
							beleg.Geschäftspartner = lieferant;
							beleg.Ansprechpartner = Base.Belege.AnspVorauswahl(beleg.BelegTyp, beleg.Geschäftspartner);
							if (beleg.Geschäftspartner != null && beleg.Geschäftspartner.Steuerschlüssel!=null)
								beleg.SteuerschlüsselTest(beleg.Geschäftspartner.Steuerschlüssel.ID);

							// Gathers the billing notes of the supplier, the document and its
							// parent documents, and shows them in one window if any exist.
							string txt = "";
							List<BelegeFakturahinweis> fh = new List<BelegeFakturahinweis>();
							fh = BelegeFakturahinweis.GetElternBelegFakturahinweise(beleg.ID);
							if (beleg.Geschäftspartner != null && beleg.Geschäftspartner.FakturaNotizen != "")
							{
								txt += beleg.Geschäftspartner.Firmenname + ":\r\n" + beleg.Geschäftspartner.FakturaNotizen + "\r\n\r\n";
							}
							if (beleg.Fakturahinweis.Trim() != "")
							{
								txt += BelegeToolkit.BelegTypKurzzeichen(beleg.BelegTyp) + " " + beleg.BelegNummer + ":\r\n" + beleg.Fakturahinweis + "\r\n\r\n";
							}

							foreach (BelegeFakturahinweis item in fh)
							{
								txt += item.Bezeichnung + ":\r\n" + item.FakturaHinweis + "\r\n\r\n";
							}
							if (txt.Trim() != "")
							{
								VerweisManager.SendMessage(txt, Sprachtools.Translate("Fakturahinweise"), null, null, null, MessageOutput.Window);

							}
							// The transaction starts only after the notes dialog has been shown.
							con.BeginTransaction_OBSOLETE();
							List<Einkaufsvorschlag> Vorschläge = LieferantenZuordnung[lieferantsid];
							bool needSave = false;
							foreach (Einkaufsvorschlag Vorschlag in Vorschläge)
							{
								if (Vorschlag.IsFremdleistung && BelegTyp == BelegTyp.Bestellung)
								{
									// Outsourced-work orders go through the PPS controller, called
									// via reflection. An empty reply means success. Other replies
									// are collected and shown in the finally block.
									string meldung = (string)ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Fertigungsaufträge.Fremdleistung.FremdleistungController", "BestellungAuslösenAusWawi", new object[] { Vorschlag, beleg });
									// needSave stays set once any proposal handled this way
									// succeeds.
									needSave = needSave || meldung == "";
									if (meldung != "")
									{
										Sammeltext += meldung + "\r\n";
									}
								}
								else if (Vorschlag.Artikel != null && WaWi.Belege.Base.Belegüberführung.AbrufVerknüpfen(Parent, beleg, lieferantsid,Vorschlag.Artikel.ID, Vorschlag.Artikel.Artikelnummer, Vorschlag.MengeVK, bc, Vorschlag.postyp))
								{
									needSave = true;
								}
								else if (BasisArtikelPositionAusEinkaufsvorschlag(beleg, Vorschlag,false,BestellungZuordnen) != null)
								{
									needSave = true;
								}
							}
							// A document left without positions is deleted.
							if (beleg.Positionen.Count == 0)
							{
								beleg.Delete();
							}
							if (needSave)
							{
								beleg.Save();
								Daten.Wawi.VerweisManager.Instanz.OpenEinkaufsBelegEditFormular(beleg, Parent);
							}
						}
						catch (ApplicationException ex)
						{
							// Rolls back, reports and then moves on to the next supplier.
							fehler = true;
							// roll back transaction if any availability
							con.Rollback_OBSOLETE();

							VerweisManager.SendException(ex);
						}
						catch (Exception)
						{
							// Rolls back and rethrows after the finally block has run.
							fehler = true;
							// roll back transaction if any availability
							con.Rollback_OBSOLETE();
							throw;
						}
						finally
						{
							//zeige Return von Fremdleistung an
							if (Sammeltext != "")
							{
								VerweisManager.SendMessage(Sammeltext, Sprachtools.Translate("Aufgetretene Fehler"), null, null, null, MessageOutput.Window);
							}
							// Belegbearbeitung beenden
							if (fehler)
							{
								// After a failure the document leaves edit mode. Otherwise the
								// transaction is committed.
								beleg.LeaveEditmode();
							}
							else
							{
								con.Commit_OBSOLETE();
							}
						}
					}
					else
					{
						// Shown when the supplier object is null.
						VerweisManager.SendMessage(Sprachtools.Translate("Der angegebene Lieferant existiert nicht. Der Beleg konnte nicht angelegt werden."));
					}
				}
				ProtokollCache.EndCache(true, null);
			}
		}
		#endregion
	}
}
