/*
 * Static helpers for the positions that a document line pulls along with it: Folgeartikel
 * positions, Gebindeträger positions and Rohstoffaufpreis positions. They also cover purchase
 * price lookup, unit rounding, transferable quantities and withholding tax totals. The two
 * insertion methods collect RohstoffZuschlag entries, either summed from a Stückliste by
 * KupferSummiererStückliste or taken from the article. They refresh prices through
 * RohstoffPreisAktualisieren and build every surcharge position through Daldevio, whose
 * description text RohstoffPreis_zu_Bez_1_2 writes and PosFromRohstoffAufpreis_Extra parses back.
 * Existing follow-up positions are reused first, and leftovers are deleted. Static fields carry
 * state between calls: rspPosmap and rspExistiert within one insertion call,
 * rohstoffpreisDictionary from the Stückliste insertion to later transfers, and
 * rohstoffPreisgeändert from the price dialog to the price recalculation.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using Oid = System.Int32;
using Daten;
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.Misc;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Rabatte;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Geschäftspartner;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.WaWiEinrichtung;
using FiBuModul.Base;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Steuerschlüssel.Quellensteuerschlüssel;
using FiBuModul.FiBuEinrichtung;
using Stammdaten.Rohstoffpreise;
using WaWi.Stückliste;



namespace WaWi.Belege.Base
{
	/// <summary>
	/// Zusammenfassung für PositionsToolkit.
	/// </summary>
	public class PositionsToolkit
	{
		/// <summary>
		/// Every member is static, and the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private PositionsToolkit()
		{ }

		/// <summary>
		/// Fügt die Folgeartikel einen Position (im Status Eingabe) hinzu
		/// Erhält QuellPos null zurück es wurde im ersten Durchgang eingefügt, sonst im zweiten
		/// </summary>
		/// <param name="QuellPos"></param>
		/// <param name="Pos"></param>
		/// <param name="Kupferpreisabfragen"></param>
		/// <param name="KupferpreisNeuberechnung"></param>
		/// <param name="überführung"></param>
		/// <param name="Verschiedenebeleg"></param>
		/// <param name="Überführungsmodus"></param>
		/// <param name="IstStücklistenDialogAktiv"></param>
		public static void FolgeartikelPositionenZuPositionEinfügen(
			IArtikelPosition QuellPos,
			IArtikelPosition Pos,
			bool Kupferpreisabfragen,
			bool KupferpreisNeuberechnung = true,
			bool überführung = false,
			bool Verschiedenebeleg = false,
			bool Überführungsmodus = false,
			bool IstStücklistenDialogAktiv = false)
		{
			// rspPos only receives the Folgeartikel position built in the article branch, which is
			// then used to find the matching position already loaded in the document.
			IArtikelPosition rspPos;
			// tmpPos keeps the position passed in, because Pos can be switched to another document
			// position inside the article loop, while the Folgeartikel quantity and the Rohstoff
			// check must stay bound to the original.
			IArtikelPosition tmpPos = Pos;
			// Records whether existing follow-up positions were found; it is passed on so Daldevio
			// can leave the price of a reused surcharge position alone when no recalculation is
			// requested.
			bool rohstoffPosQCount = false;

			// Nothing to do for a position with neither a valid article ID nor a Stückliste.
			if (!Pos.ArtikelID.IsValidID() && Pos.Stückliste == null)
				return;

			// Existing follow-up positions of Pos. Each one consumed with Dequeue or taken out of
			// the queue is kept and reused; whatever is still queued when the method ends is
			// deleted, so a repeated run replaces surcharges instead of adding more.
			System.Collections.Generic.Queue<BasisArtikelPosition> queue = new System.Collections.Generic.Queue<BasisArtikelPosition>(Belege.GetFolgeartikelPositionen(Pos));
			if (queue.Count > 0)
				rohstoffPosQCount = true;

			//  Einkaufbeleg? Verkaufbeleg? Kupfer ausweisen?
			IBeleg EkVk = Pos.Beleg;

			BelegTyp bt = EkVk.BelegTyp;
			// Surcharges are shown for the setting EinkaufUndVerkauf, for Einkauf on a purchase
			// document, or for Verkauf on a sales document. Example: the setting Einkauf on a
			// sales document gives false, so no surcharge is built and queued old ones are deleted
			// below.
			RohstoffAufschlägeAusweisen RaAusweisen = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().RohstoffAufschlägeAusweisen;
			bool RohstoffeAusweisen = (RaAusweisen == RohstoffAufschlägeAusweisen.EinkaufUndVerkauf)
			|| ((RaAusweisen == RohstoffAufschlägeAusweisen.Einkauf) && BelegTypen.IstEinkaufbeleg(bt))
			|| ((RaAusweisen == RohstoffAufschlägeAusweisen.Verkauf) && BelegTypen.IstVerkaufbeleg(bt));
			if (RohstoffeAusweisen)
			{
				List<BasisArtikelPosition> FolgeverarbeitungsPositionen = null;
				
				// For Verschiedenebeleg the list stays null, which sends control to the article
				// branch.
				if (!Verschiedenebeleg)
				{
					// An exception while collecting leaves the list null, so the article branch
					// runs instead.
					try
					{
						// In the first pass (no QuellPos) the positions come from Pos itself, and
						// only then is the Stückliste dialog flag passed on; a source position is
						// always asked with false.
						if (QuellPos == null)
						{
							FolgeverarbeitungsPositionen = ((BasisArtikelPosition)Pos).GetFolgeverarbeitungsPositionen(Überführungsmodus, IstStücklistenDialogAktiv);
						}
						else if (QuellPos is BasisArtikelPosition)
						{
							FolgeverarbeitungsPositionen = ((BasisArtikelPosition)QuellPos).GetFolgeverarbeitungsPositionen(Überführungsmodus, false);
						}
						else if (QuellPos is FolgeArtikelPosition)
						{
							FolgeverarbeitungsPositionen = ((FolgeArtikelPosition)QuellPos).GetFolgeverarbeitungsPositionen(QuellPos);
						}
					}
					catch { }
				}

				BasisArtikelPosition NewPos = null;
				DatabaseLibrary.DbConnection dbc = DatabaseLibrary.DbConnection.Current;
				// Insert index directly below Pos; every inserted position advances it so the
				// surcharges keep their order under Pos.
				int InsertPos = EkVk.Positionen.IndexOf(Pos) + 1;
			
				//Für die Stücklisten Artikelpositionen liegen die Folgeverarbeitungspositionene vor. 
				//Die werden an dieser Position eingefügt
				if (FolgeverarbeitungsPositionen != null && FolgeverarbeitungsPositionen.Count != 0 && (Pos.Artikel == null || Überführungsmodus))
				{
					decimal Menge = 0;
					// Nummer and the Zahler counter below both step by two per round (1, 3, 5, …),
					// so the k-th follow-up position is paired with the k-th entry of RaGwList.
					// Example: the second position has Nummer 3, which Zahler reaches at the
					// second key.
					int Nummer = 0;
					foreach (BasisArtikelPosition FolgeverarbeitungsPosition in FolgeverarbeitungsPositionen)
					{
						Nummer++;
						// The caller's flag decides whether the price entry is asked while this
						// position is processed; it is set back to true at the end of the round.
						FolgeverarbeitungsPosition.RohstoffpreisAbfragen = Kupferpreisabfragen;
						

						if (Pos.Stückliste == null)
						{
							// The queue head, if any, is the existing position to reuse and
							// supplies the quantity Menge later handed to ResteVerwerter.
							BasisArtikelPosition instPos = queue.Count > 0 ? queue.Peek() : null;
							if (instPos != null)
								Menge = instPos.Menge;

							// In the first pass the follow-up position itself is the position to
							// update. In a later pass it is the queued existing position, which
							// may be null, and then Daldevio creates a new one.
							NewPos = PosFromRohstoffAufpreis_Extra(Pos, FolgeverarbeitungsPosition, QuellPos == null ? 
								FolgeverarbeitungsPosition : instPos, KupferpreisNeuberechnung, rohstoffPosQCount);
						}
						else
						{
							KupferTupfer rohstoffaufpreisUndGesamtgewicht;

							Dictionary<string, KupferTupfer> RaGwList;
							// During a transfer the entries stored by
							// FolgeartikelPositionenZuStücklistenPositionEinfügen are reused
							// instead of summing the Stückliste again, so the transferred
							// surcharges keep the same prices; an empty dictionary falls back to
							// summing.
							if (!Überführungsmodus || rohstoffpreisDictionary.Count == 0)
								RaGwList = KupferSummiererStückliste(Pos);
							else
							{
								RaGwList = new Dictionary<string, KupferTupfer>();
								foreach (var rohstoffaufpreisGesamtgewicht in rohstoffpreisDictionary)
								{
									var data = rohstoffaufpreisGesamtgewicht.Value;
									KupferTupfer rspObj = new KupferTupfer() { Rohstoffaufpreis = data.RohstoffZuschlag, Gesamtgewicht = data.Gesamtgewicht };
									RaGwList.Add(rohstoffaufpreisGesamtgewicht.Key, rspObj);
								}
							}

							BasisArtikelPosition instPos = queue.Count > 0 ? queue.Peek() : null;
							if (instPos != null)
								Menge = instPos.Menge;

							int Zahler = 0;
							// Keys are walked in the dictionary's enumeration order, and the loop
							// stops at the entry paired with this follow-up position.
							foreach (string EkaufID in RaGwList.Keys)
							{
								Zahler++;
								if (Zahler == Nummer)
								{
									rohstoffaufpreisUndGesamtgewicht = RaGwList[EkaufID];


									NewPos = PosFromRohstoffAufpreis_Stückliste(
										Pos,
										FolgeverarbeitungsPosition,
										QuellPos == null ? FolgeverarbeitungsPosition : instPos,
										rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis,
										rohstoffaufpreisUndGesamtgewicht.Gesamtgewicht,
										false);
									break;
								}

								Zahler++;
							}

						}
						

						// A new position is inserted only when no existing one is queued;
						// otherwise the queue head is consumed, which keeps it from being deleted
						// at the end.
						if (NewPos != null)
						{
							if (queue.Count == 0)
							{
								EkVk.Positionen.Insert(InsertPos, NewPos);
								InsertPos++;
							}
							else
							{
								queue.Dequeue();
							}

							// In the first pass and on call-off documents the follow-up position
							// itself is removed from the queue, so the final cleanup keeps it. The
							// queue is rebuilt without it because Queue offers no removal by item.
							if (QuellPos == null || BelegTypen.IstAbrufbeleg(bt))
							{
								if (queue.Contains(FolgeverarbeitungsPosition))
								{
									if (queue.Count == 1)
									{
										queue.Clear();
									}
									else
									{
										var newQueue = new System.Collections.Generic.Queue<BasisArtikelPosition>();

										foreach (BasisArtikelPosition Pos01 in queue)
										{
											if (Pos01 != FolgeverarbeitungsPosition)
												newQueue.Enqueue(Pos01);
										}

										queue = newQueue;
									}
								}
							}
							else
							{
								// Otherwise the quantities of the surcharge positions along the
								// predecessor chain are brought in line, except when the source is
								// an Auftrag or a Bestellung or the follow-up quantity is zero.
								BelegTyp BtQB = QuellPos.Beleg.BelegTyp;
								if ((BtQB != BelegTyp.Auftrag)
									&& (BtQB != BelegTyp.Bestellung)
									&& (FolgeverarbeitungsPosition.Menge != 0))
								{
									ParameterArray PA = new ParameterArray();
									ResteVerwerter(dbc, BtQB, bt, FolgeverarbeitungsPosition, NewPos.Menge, Menge, Option.Normal);
								}
							}

							if (NewPos != null)
							{
								// The note names the article numbers of the position the surcharge
								// belongs to, and the position is saved right away.
								NewPos.Notizen = $"Rohstoffaufpreis für Art.Nr: {Pos.ArtikelNummer} / Art.Nr2: {Pos.ArtikelNummer2}";
								NewPos.Save();
							}
						}

						FolgeverarbeitungsPosition.RohstoffpreisAbfragen = true;
						Nummer++;
					}
				}
				else if (Pos.Artikel != null)
				{
					// Article branch: each Folgeverarbeitungsobjekt is handled in order.
					// Folgeartikel objects create follow-up article positions, and
					// RohstoffZuschlag objects create surcharge positions.
					foreach (FolgeverarbeitungsObjekt FolgeVerarbeitungsObjekt in Pos.Artikel.FolgeverarbeitungsObjekte)
					{
						// On a transfer within the same document the first Folgeartikel ends the
						// whole loop, so no later object is processed.
						if (FolgeVerarbeitungsObjekt is Folgeartikel && überführung && !Verschiedenebeleg)
							break;

						// On a transfer into a different document the Folgeartikel position is
						// created, flagged, saved and counted in the insert index here.
						if (FolgeVerarbeitungsObjekt is Folgeartikel && überführung && Verschiedenebeleg)
						{
							IArtikelPosition newPos = PosFromFolgeArtikel(Pos, tmpPos, (Folgeartikel)FolgeVerarbeitungsObjekt, true);
							newPos.Folgeartikel = true;
							newPos.Save();
							InsertPos++;
						}

						Pos.RohstoffpreisAbfragen = Kupferpreisabfragen;

						//  Folgeartikel in Position einfuegen
						RohstoffZuschlag RA = (FolgeVerarbeitungsObjekt as RohstoffZuschlag);

						if (FolgeVerarbeitungsObjekt is Folgeartikel)
						{
							// Builds the Folgeartikel position, then switches Pos to the document
							// position with the same article (the last match wins), so the steps
							// below work on the loaded instance.
							rspPos = PosFromFolgeArtikel(Pos, tmpPos, (Folgeartikel)FolgeVerarbeitungsObjekt, true);
							// Position aus den geladenen Versionen holen
							foreach (IArtikelPosition newPos01 in EkVk.ArtikelPositionen)
							{
								if (rspPos.Artikel == newPos01.Artikel)
								{
									Pos = newPos01;
								}
							}
						}
						//Ist der rohstoffpreis in dem Artikel vorhanden,der ihm zugeordnet ist?
						//Ist der ursprüngliche Artikel bzw der Artikelset dem der rohstoff zugeordnet ist aus einer oberen ebene?
						bool anderernohstoffpreisvorhanden = false;
						// Both flags come from the original article. darfrohstoffanpassen is true
						// when it has any object of type FolgeArtikel.
						// anderernohstoffpreisvorhanden is true when such a Folgeartikel is valid
						// for this document side or for both sides.
						bool darfrohstoffanpassen = false;
						foreach (var rohstoff in tmpPos.Artikel.FolgeverarbeitungsObjekte)
						{
							if (rohstoff.FolgeverarbeitungsTyp == FolgeverarbeitungsTyp.FolgeArtikel)
							{
								darfrohstoffanpassen = true;
								if (rohstoff is Folgeartikel && (BelegTypen.IstEinkaufbeleg(EkVk.BelegTyp) && ((Folgeartikel)rohstoff).GültigkeitsBereich == RohstoffAufschlägeAusweisen.Einkauf
								|| ((Folgeartikel)rohstoff).GültigkeitsBereich == WaWiBereich.EinkaufUndVerkauf
								|| BelegTypen.IstVerkaufbeleg(EkVk.BelegTyp) && ((Folgeartikel)rohstoff).GültigkeitsBereich == RohstoffAufschlägeAusweisen.Verkauf))
								{
									anderernohstoffpreisvorhanden = true;
								}
							}
						}

						// A surcharge is made for a RohstoffZuschlag when the original article has
						// no Folgeartikel or has one valid for this side. Example: a Folgeartikel
						// valid only for Verkauf on a purchase document sets darfrohstoffanpassen
						// but not the other flag, so nothing is made.
						if (((RA != null) && anderernohstoffpreisvorhanden) || (RA != null && !darfrohstoffanpassen))
						{
							// Public static flag; this method sets it to true and does not reset
							// it.
							rohstoffZuschlagExistiert = true;
							// Only main and invoice documents refresh the price from the
							// document's price cache or the price dialog; other types keep the
							// stored price.
							if (BelegTypen.IstHauptbeleg(bt) || BelegTypen.IstRechnungsbeleg(bt))
							{
								RA.Rohstoffpreis = RohstoffPreisAktualisieren(Pos, RA);

							}

							// With no queued position a new one is built, but it is inserted into
							// the document only during a transfer. In brutto documents its net
							// price is raised by the tax rate (0 without tax key) and rounded to
							// the document's price decimals.
							if (queue.Count == 0)
							{
								NewPos = PosFromRohstoffAufpreis_Artikel(Pos, null, RA, true, false);

								if (NewPos != null && Überführungsmodus)
								{
									if (EkVk.BruttoNetto == BruttoNetto.Brutto)
										NewPos.EinzelPreis = FMath.Round(FMath.NettoSteuernAufschlagen(NewPos.EinzelPreis, (NewPos.Steuerschlüssel?.Steuersatz ?? 0)), EkVk.NksPreise);
									EkVk.Positionen.Insert(InsertPos, NewPos);
									InsertPos++;
								}
							}
							else
							{
								// Reuses the queue head. The assignment passes false and also
								// leaves KupferpreisNeuberechnung false for every later object of
								// this call.
								NewPos = PosFromRohstoffAufpreis_Artikel(Pos, queue.Dequeue(), RA, KupferpreisNeuberechnung = false, rohstoffPosQCount);
								InsertPos++;
							}

							if (NewPos != null && Überführungsmodus)
							{
								NewPos.Notizen = $"Rohstoffaufpreis für Art.Nr: {Pos.ArtikelNummer} / Art.Nr2: {Pos.ArtikelNummer2}";
								NewPos.Save();
							}

						}
						Pos.RohstoffpreisAbfragen = true;
						// A Folgeartikel outside a transfer takes a slot below Pos, so the next
						// surcharge goes one place further down.
						if (FolgeVerarbeitungsObjekt is Folgeartikel && überführung == false)
							InsertPos++;
					}
				}
			}

			// Alle übrigen Positionen löschen
			while (queue.Count > 0)
			{
				// Follow-up positions from an earlier run that were not reused are deleted.
				queue.Dequeue().Delete();
			}

			// When surcharges are not shown, Pos is saved here; the surcharge branches save only
			// the positions they create.
			if (!RohstoffeAusweisen)
				Pos.Save();
			// rspPosmap tracks the prices handled during one call, so it is emptied for the next
			// one.
			rspPosmap.Clear();
		}

		/// <summary>
		/// Fügt die Folgeartikel einer Position (im Status Eingabe) hinzu.
		/// </summary>
		/// <param name="Pos"></param>
		/// <param name="NEU"></param>
		/// <param name="KupferpreisNeuberechnen"></param>
		public static void FolgeartikelPositionenZuStücklistenPositionEinfügen(
			IArtikelPosition Pos,
			bool NEU = true,
			bool KupferpreisNeuberechnen = true)
		{
			// Precondition: the position must carry a Stückliste and NEU must be true; anything
			// else throws ArgumentException before anything is changed.
			if ((Pos.Stückliste == null) || !NEU)
				throw new ArgumentException();

			//  Alle alten Folgeartikel löschen
			foreach (BasisArtikelPosition FolgeP in Belege.GetFolgeartikelPositionen(Pos))
				FolgeP.Delete();

			IBeleg Beleg = Pos.Beleg;
			BelegTyp bt = Beleg.BelegTyp;
			RohstoffAufschlägeAusweisen RaAusweisen = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().RohstoffAufschlägeAusweisen;
			// Same visibility rule as in FolgeartikelPositionenZuPositionEinfügen; when it fails,
			// the old surcharges are still deleted and only Pos is saved.
			if ((RaAusweisen == RohstoffAufschlägeAusweisen.EinkaufUndVerkauf)
			|| ((RaAusweisen == RohstoffAufschlägeAusweisen.Einkauf) && BelegTypen.IstEinkaufbeleg(bt))
			|| ((RaAusweisen == RohstoffAufschlägeAusweisen.Verkauf) && BelegTypen.IstVerkaufbeleg(bt)))
			{
				// For main, invoice and credit-note documents the price of each material is
				// refreshed and remembered for later transfers.
				bool StandardBelegtyp = BelegTypen.IstHauptbeleg(bt) ||
						BelegTypen.IstRechnungsbeleg(bt) ||
						BelegTypen.IstGutschriftbeleg(bt);
				int InsertPos = Beleg.Positionen.IndexOf(Pos) + 1;

				// One entry per distinct price, base and unit key, holding the weight summed over
				// all parts of the Stückliste.
				Dictionary<string, KupferTupfer> RaGwList = KupferSummiererStückliste(Pos);
				bool EK = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp);

				foreach (string EkaufID in RaGwList.Keys)
				{
					KupferTupfer rohstoffaufpreisUndGesamtgewicht = RaGwList[EkaufID];
					if (StandardBelegtyp)
					{
						// The clone taken before the refresh lets the code fall back to the
						// unchanged surcharge when the value stays the same.
						originalRohstoffPreis = rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis.Clone_in_Memory();
						rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis.Rohstoffpreis = RohstoffPreisAktualisieren(Pos, rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis);
						// Only the Wert of the two prices is compared.
						istRohstoffPreisGeändert = IsRohstoffWertChanged(Pos, originalRohstoffPreis, rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis);

						var rohstoffpreis = rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis.Rohstoffpreis;
						var rohstoffZuschlag = rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis;

						// Same key layout as in KupferSummiererStückliste; "n2" follows the
						// current culture, so ID 7, base 2.5 and unit 1 give 7;2.50/1.00 under an
						// English culture.
						string key = rohstoffpreis.ID + ";" + rohstoffZuschlag.AnteilBasis.ToString("n2") + "/" + rohstoffpreis.ProKilogramm.ToString("n2");

						// The static dictionary keeps its entries across calls and is read by
						// FolgeartikelPositionenZuPositionEinfügen during a transfer; a repeated
						// key overwrites the older entry.
						rohstoffpreisDictionary[key] = new RohstoffData() { RohstoffZuschlag = rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis, Rohstoffpreis = rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis.Rohstoffpreis, Gesamtgewicht = rohstoffaufpreisUndGesamtgewicht.Gesamtgewicht };
					}

					// Gesamtgewicht is passed as the single weight, so Daldevio multiplies it by
					// Pos.Menge: 0.8 kg per Stückliste and Menge 5 give 4 kg. For other document
					// types the two static fields hold what the last call that set them stored.
					BasisArtikelPosition NewPos = PosFromRohstoffAufpreis_Stückliste(Pos, null, null, istRohstoffPreisGeändert ? rohstoffaufpreisUndGesamtgewicht.Rohstoffaufpreis : originalRohstoffPreis, rohstoffaufpreisUndGesamtgewicht.Gesamtgewicht, KupferpreisNeuberechnen);
					if (NewPos != null)
					{
						NewPos.Notizen = $"Rohstoffaufpreis für Art.Nr: {Pos.ArtikelNummer} / Art.Nr2: {Pos.ArtikelNummer2}";
						// Each surcharge is inserted below Pos and the index advanced, so they
						// appear in key order.
						Beleg.Positionen.Insert(InsertPos, NewPos);
						InsertPos++;
						NewPos.Save();
					}
				}
			}
			else
				Pos.Save();
		}

		public static bool IsRohstoffWertChanged(IArtikelPosition pos, RohstoffZuschlag orginalpreis, RohstoffZuschlag rohstoffZuschlag)

		{

			// Only Wert counts: a changed Bezeichnung, ProKilogramm or Aufschlag alone returns
			// false, and pos is not used.
			decimal newWert = rohstoffZuschlag.Rohstoffpreis.Wert;

			decimal orginalwert = orginalpreis.Rohstoffpreis.Wert;

			return newWert != orginalwert;

		}


		/// <summary>
		/// Stellt fest ob eine Geschäftspartnerübernahme in einen Beleg gemacht werden soll
		/// </summary>
		/// <param name="PosStart"></param>
		/// <param name="PosZiel"></param>
		/// <param name="GPZiel"></param>
		public static bool Geschäftspartnerübernahme(IArtikelPosition PosStart, IArtikelPosition PosZiel, WaWi.Geschäftspartner.Geschäftspartner GPZiel = null)
		{
			// Starts true and is cleared when a customer (from PosStart or GPZiel) meets a sales
			// document, or a supplier meets a purchase document. Example: a Kunde as GPZiel on a
			// sales document gives false. PosZiel and its Beleg must not be null.
			bool GpUebernehmen = true;
			if (((PosStart != null) && (PosStart.ZugeordneterGeschäftspartner != null) && (PosStart.ZugeordneterGeschäftspartner is Kunde))
			|| ((GPZiel != null) && (GPZiel is Kunde)))
			{
				//  Kundenpositionen in VK-Beleg?
				if (BelegTypen.IstVerkaufbeleg(PosZiel.Beleg.BelegTyp))
					GpUebernehmen = false;
			}
			if (((PosStart != null) && (PosStart.ZugeordneterGeschäftspartner != null) && (PosStart.ZugeordneterGeschäftspartner is Lieferant))
			|| ((GPZiel != null) && (GPZiel is Lieferant)))
			{
				//  Lieferantenpositionen in EK-Beleg?
				if (BelegTypen.IstEinkaufbeleg(PosZiel.Beleg.BelegTyp))
					GpUebernehmen = false;
			}
			return GpUebernehmen;
		}

		/// <summary>
		/// gibt die weil selling - Menge wie in einem EkVk Beleg angebracht an
		/// Wenn die Menge in der Lagereinheitenangabe vorhanden ist, dann wird sie im belegangegebenen Modus umgerechnet
		/// Gerundet auf 'MengenangabenMaxNKS' nks
		/// </summary>
		/// <param name="Pos"></param>
		/// <param name="Menge"></param>
		/// <param name="Faktor"></param>
		public static decimal GetArtikelpositionMengeDividiert(IArtikelPosition Pos, decimal Menge, decimal Faktor)
		{
			// A factor of 0 is treated as 1, so the division below cannot fail.
			if (Faktor == 0)
				Faktor = 1;
			// Only quantities not already in the sales unit are divided: Menge 10 and Faktor 4
			// give 2.5, which is then rounded to MengenAngabenMaxNKS decimals.
			if (!Pos.bVerkaufseinheitAusgewählt)
				Menge = Menge / Faktor;
			return Math.Round(Menge, ZephirEinrichtung.GetEinrichtung().MengenAngabenMaxNKS);
		}

		/// <summary>
		/// gibt die weil selling - Menge wie in einem EkVk Beleg angebracht an
		/// Wenn die Menge in der Lagereinheitenangabe vorhanden ist, dann wird sie im belegangegebenen Modus umgerechnet
		/// </summary>
		/// <param name="Pos"></param>
		/// <param name="Menge"></param>
		/// <param name="Faktor"></param>
		public static decimal GetArtikelpositionMengeMultipliziert(IArtikelPosition Pos, decimal Menge, decimal Faktor)
		{
			// Multiplies into the other unit (Menge 2.5, Faktor 4 gives 10), then corrects the
			// EK/stock rounding before rounding to MengenAngabenMaxNKS.
			if (!Pos.bVerkaufseinheitAusgewählt)
				Menge = Menge * Faktor;

			Menge = RundungsMengeEkZuLagerKorrigiert(Pos, Menge, false, false);

			return Math.Round(Menge, ZephirEinrichtung.GetEinrichtung().MengenAngabenMaxNKS);
		}

		/// <summary>
		/// Wertet Menge, Kunden, Artikel etc. aus
		/// Wird nur benutzt in Positionsklassen und Preislistenabelle
		/// </summary>
		/// <param name="Pos"></param>
		/// <param name="Menge"></param>
		/// <param name="GP"></param>
		/// <param name="Preisbasis"></param>
		/// <param name="KatalogArtikel"></param>
		public static decimal GetEinkaufspreis(
			IArtikelPosition Pos,
			decimal Menge,
			WaWi.Geschäftspartner.Geschäftspartner GP,
			Preisbasis Preisbasis,
			ref Lieferantenkatalog KatalogArtikel)
		{
			// Selbstkostenpreis always returns the position's EKP; Automatisch does so only when
			// that EKP is non-zero. Otherwise the sources below are tried in order: catalog
			// article, article master, catalog list, price list.
			if ((Preisbasis == Preisbasis.Selbstkostenpreis)
				|| (Preisbasis == Preisbasis.Automatisch))
			{
				//  Kosten
				if ((Preisbasis == Preisbasis.Selbstkostenpreis) || ((Preisbasis == Preisbasis.Automatisch) && (Pos.EKP != 0)))
					return Pos.EKP;
			}

			decimal EK = 0;
			// Document currency, or the client's currency when the document has none; its
			// FremdwährungsKurs scales every price below.
			Währung Währung = Pos.Beleg.Währung == null ? Mandant.Current.Währung : Pos.Beleg.Währung;

			//  Lieferantenkatalogartikel
			if ((Preisbasis == Preisbasis.Katalogartikel)
			|| (Preisbasis == Preisbasis.Automatisch))
			{
				// A catalog article that suggests its price wins at once and becomes
				// KatalogArtikel. Example: list price 100, document rate 1.1 and catalog rate 1.0
				// give 110.
				if ((Pos.Lieferantenartikel != null) && Pos.Lieferantenartikel.Preisvorschlagen)
				{
					KatalogArtikel = Pos.Lieferantenartikel;

					EK = Pos.Lieferantenartikel.Listenpreis;

					if (Pos.Lieferantenartikel.Währung != null)
						return ((EK * Währung.FremdwährungsKurs) / Pos.Lieferantenartikel.Währung.FremdwährungsKurs);
					else
						return EK * Währung.FremdwährungsKurs;
				}
			}

			//  Artikelstamm
			if (((Preisbasis == Preisbasis.Stammartikel)
			|| (Preisbasis == Preisbasis.Automatisch)) && (Pos.Artikel != null))
			{
				// Master price in document currency; for Automatisch without an article the
				// position's EKP is the fallback.
				EK = Pos.Artikel.EKP * Währung.FremdwährungsKurs;
			}
			//  Durchgefallen?
			else if ((Preisbasis == Preisbasis.Automatisch))
				EK = Pos.EKP;

			//  Listenpreise von Lieferantenkatalog und Artikelstamm
			if ((((Preisbasis == Preisbasis.Katalogartikel)
			|| (Preisbasis == Preisbasis.Automatisch)) && (GP != null))
			|| (Pos.Lieferantenartikel != null))
			{
				//  Lieferantenkatalog: nur zu einem Lieferanten
				if (Pos.Lieferantenartikel == null)
				{
					// Reached only with a GP, because without a Lieferantenartikel the condition
					// above requires one; loads that partner's catalog entries for the article.
					Lieferantenkatalog[] Liste = Lieferantenkatalog.KatalogartikelLaden(GP.ID, Pos.ArtikelID, "");
					
					// -1 means no matching fixed price, and for Automatisch a lowest price of 0 is
					// passed over.
					decimal NiedrigsterPreis = GetNiedrigsterPreis(Liste, Pos, Menge, ref KatalogArtikel);
					if (NiedrigsterPreis != -1)
					{
						if ((Preisbasis != Preisbasis.Automatisch) || (NiedrigsterPreis != 0))
							return NiedrigsterPreis;
					}

					// The loop runs only while EK is 0, so it is skipped when the article master
					// already gave a price. The first entry with a positive list price is
					// converted to stock units: 50 with rate 1 and factor 10 gives 5.
					for (int i = 0; (i < Liste.Length) && (EK == 0); i++)
					{
						if (Liste[i].Listenpreis > 0)
						{
							KatalogArtikel = Liste[i];

							decimal LK = 0;

							if ((Liste[i].Währung == null) || (Liste[i].Währung.ID == Mandant.Current.WährungID))
								LK = Liste[i].Listenpreis * Währung.FremdwährungsKurs / Liste[i].FaktorEkZuLagerZurBerechnung;
							else
								LK = Liste[i].Listenpreis * Währung.FremdwährungsKurs / (Liste[i].FaktorEkZuLagerZurBerechnung * Liste[i].Währung.FremdwährungsKurs);

							if ((Preisbasis != Preisbasis.Automatisch) || (LK != 0))
								return LK;
						}
					}
					//  EK hier: Falls Katalogpreis = 0 oder gar kein Listenpreis da war ...
					decimal StammEK = (Pos.Artikel == null) ? Pos.EKP : Pos.Artikel.EKP * Währung.FremdwährungsKurs;

					// Last fallback of this branch: the converted master price, or the position's
					// EKP without an article.
					if ((Preisbasis != Preisbasis.Automatisch) || (StammEK != 0))
						return StammEK;
				}
				else
				{
					//  Las Catalogas
					KatalogArtikel = Pos.Lieferantenartikel;
					// An existing catalog article only has its own staffel prices considered;
					// without a matching fixed price its list price becomes EK.
					decimal NiedrigsterPreis = GetNiedrigsterPreis(new Lieferantenkatalog[] { KatalogArtikel }, Pos, Menge, ref KatalogArtikel);
					if (NiedrigsterPreis != -1)
					{
						if ((Preisbasis != Preisbasis.Automatisch) || (NiedrigsterPreis != 0))
							return NiedrigsterPreis;
					}
					else
						EK = Pos.Lieferantenartikel.Listenpreis;
				}

				//  Wegen Pos.Lieferantenartikel kann es zu dieser Stelle kommen
				if (EK != 0)
					return EK;
			}

			//  *** ARTIKELPREISLISTE ***
			//  letzte Chance, Rabatte/Preise aus ArtikelPreisliste zu holen
			if (Pos.Artikel != null)
			{
				// Starts from the EK found so far, which is replaced by the first fixed-price
				// discount (from or up to a quantity) if there is one.
				decimal Betrag = EK;
				// Without a document date the default DateTime value is used for the discount
				// lookup.
				System.DateTime Datum = (Pos.Beleg.BelegDatum == null) ? new System.DateTime() : Pos.Beleg.BelegDatum.Datum;
				RabattCollection Rabattliste = RabattCollection.BelegPositionsrabatte(Pos, Menge, GP, WaWiBereich.Einkauf, Datum, true);
				Rabatt Pr = null;
				for (int i = 0; i < Rabattliste.Rabatte.Length; i++)
				{
					if ((Rabattliste.Rabatte[i].RabattTyp == RabattTyp.FestpreisAbMenge)
					|| (Rabattliste.Rabatte[i].RabattTyp == RabattTyp.FestpreisBisMenge))
					{
						Pr = Rabattliste.Rabatte[i];
						break;
					}
				}
				if (Pr != null)
				{
					// Converts from the discount's currency into the document currency.
					Betrag = Pr.Wert * Währung.FremdwährungsKurs;

					if (Pr.WährungID != 0)
					{
						Betrag /= Währung.GetByIDnullSafe(Pr.WährungID).FremdwährungsKurs;
					}

					// A discount tied to a catalog article switches the position type to
					// Katalogartikelposition as a side effect and divides by that article's
					// EK-to-stock factor.
					if ((Pr.lieferantenartikelID != 0) && (Preisbasis != Preisbasis.Stammartikel))
					{
						Pos.PositionsTyp = PositionsTyp.Katalogartikelposition;
						Lieferantenkatalog LiKat = new Lieferantenkatalog(Pr.lieferantenartikelID);
						KatalogArtikel = LiKat;
						Betrag /= LiKat.FaktorEkZuLagerZurBerechnung;
					}
				}

				// GetEK applies the document's brutto/netto mode, then the amount is scaled: EKP
				// 20, EKMenge 10, VKMenge 1 and factor 1 give 2.
				decimal EKP = Pos.Artikel.GetEK(Betrag, Pos.Beleg.BruttoNetto);

				Basisartikel BA = Pos.Artikel.BasisArtikel;

				return FMath.Round(EKP / BA.EKMenge * BA.VKMenge / BA.FaktorEkZuLagerZurBerechnung);
			}
			return EK;
		}

		/// <summary>
		/// Errechnung des Selbskostenpreises (der ja aus der Stückliste berechnet wird'
		/// Die Preise (Preise,Lieferen'tenspreise, etc) werden nicht hier verechnet. Die werden auf der Positionsoberfläche ausgewertet
		/// </summary>
		/// <param name="Pos"></param>
		/// <param name="Menge"></param>
		/// <param name="ZugeordneterGeschäftspartner"></param>
		/// <returns></returns>
		public static decimal GetKosten(
			IArtikelPosition Pos,
			decimal Menge,
			WaWi.Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner)
		{
			// Without an article the stored EKP is returned unchanged.
			if (Pos.Artikel == null)
				return Pos.EKP;
			// Cost for the requested quantity from the article; the partner parameter is not used.
			decimal Kosten = Pos.Artikel.GetKosten(Menge);
			decimal EKP = Pos.Artikel.GetEK(Kosten, Pos.Beleg.BruttoNetto);

			Basisartikel BA = Pos.Artikel.BasisArtikel;
			decimal ret = 0;
			// Scaled as in GetEinkaufspreis and rounded to 2 decimals: EKP 20, EKMenge 10, VKMenge
			// 1 and factor 1 give 2.00.
			ret = FMath.Round(EKP / BA.EKMenge * BA.VKMenge / BA.FaktorEkZuLagerZurBerechnung, 2);
			return ret;
		}

		/// <summary>
		/// Auswahl des niedrigsten von einer Reihe von Katalogpreisen
		/// </summary>
		/// <param name="Liste"></param>
		/// <param name="Pos"></param>
		/// <param name="Menge"></param>  
		private static decimal GetNiedrigsterPreis(Lieferantenkatalog[] Liste, IArtikelPosition Pos, decimal Menge, ref Lieferantenkatalog KatalogArtikel)
		{
			// Discount rows whose Bemerkung equals this translated text count as matching
			// regardless of quantity; an empty translation is replaced by a fixed fallback text.
			string MbStr = Sprachtools.Translate("Lieferantenkatalog - Mindestbestellmenge");
			if (MbStr == "")
				MbStr = "default value";

			// -1 tells the callers that nothing was found; any real price replaces it.
			decimal FinalPrice = -1;
			decimal FinalFaktorEkZuLagerZurBerechnung = 1;
			for (int i = 0; i < Liste.Length; i++)
			{
				//  StaffelPreise aufstellen
				RabattCollection Rabattliste = RabattCollection.EinkaufKatalogartikelStaffelpreise(Liste[i], Menge / Liste[i].FaktorEkZuLagerZurBerechnung);
				// Staffel prices are requested for Menge converted into catalog units, that is,
				// divided by the catalog factor.
				for (int j = 0; j < Rabattliste.Rabatte.Length; j++)
				{
					bool GefundeneMenge = true;

					decimal LnnNrMin = Rabattliste.Rabatte[j].MengeInVKE;

					if (Liste[i] != null)
					{
						FinalFaktorEkZuLagerZurBerechnung = Liste[i].FaktorEkZuLagerZurBerechnung;
					}					
					else if ((Pos.Artikel != null) && BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp))
					{
						FinalFaktorEkZuLagerZurBerechnung = Pos.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
					}

					// From-quantity types match when their threshold is at most factor ×
					// TempÜberführungsMenge, other types when it is at least that. Example: factor
					// 1 and TempÜberführungsMenge 50 accept a from-50 row and reject a from-100
					// row. The Menge parameter plays no part in this test.
					if ((Rabattliste.Rabatte[j].RabattTyp == RabattTyp.RabattAbMenge)
					|| (Rabattliste.Rabatte[j].RabattTyp == RabattTyp.FestpreisAbMenge)
						|| (Rabattliste.Rabatte[j].RabattTyp == RabattTyp.NachlassFestAbMenge))
						GefundeneMenge =
							(Rabattliste.Rabatte[j].Bemerkung == MbStr) ||
							(LnnNrMin <= FinalFaktorEkZuLagerZurBerechnung * Pos.TempÜberführungsMenge);
					else
						GefundeneMenge =
							(Rabattliste.Rabatte[j].Bemerkung == MbStr) ||
							(LnnNrMin >= FinalFaktorEkZuLagerZurBerechnung * Pos.TempÜberführungsMenge);

					// Only fixed-price rows are candidates, and a row bound to a catalog article
					// other than the position's is skipped.
					if (((Rabattliste.Rabatte[j].RabattTyp == RabattTyp.FestpreisAbMenge) || (Rabattliste.Rabatte[j].RabattTyp == RabattTyp.FestpreisBisMenge)) && GefundeneMenge && Rabattliste.Rabatte[j] != null)
					{
						if ((Rabattliste.Rabatte[j].lieferantenartikelID > 0)
							&& (Pos.LieferantenartikelID > 0)
							&& (Rabattliste.Rabatte[j].lieferantenartikelID != Pos.LieferantenartikelID))
							continue;

						// IstUmbuchung ends up true only on a Lieferschein document for a row
						// whose source is not a Lieferschein, and such rows are ignored.
						bool IstUmbuchung = (Rabattliste.Rabatte[j].QuellBelegTyp != BelegTyp.Lieferschein);
						if (IstUmbuchung && (Pos.Beleg.BelegTyp != BelegTyp.Lieferschein))
							IstUmbuchung = false;

						// Unit price for the document's price list: 120 with MengeProPreis 10
						// gives 12, and a catalog factor of 4 then gives 3.
						decimal Res = Rabattliste.Rabatte[j].Preisliste[Pos.Beleg.PreisListe] / Rabattliste.Rabatte[j].MengeProPreis;

						if (Rabattliste.Rabatte[j].Katalogartikel == null)
						{
							//  Für Verkauf: Preis ist in VKE, also ggf. in LE umrechnen
							if ((Rabattliste.Rabatte[j].WaWiBereich == WaWiBereich.Verkauf)
							&& (Rabattliste.Rabatte[j].Artikel != null) && (Rabattliste.Rabatte[j].Artikel.ID > 1))
								Res *= Rabattliste.Rabatte[j].Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
						}
						else
						{
							//  Wenn Katalogartikel selbst + EK, dann Preis LE nach LieferantenartikelEinheit
							Res /= Rabattliste.Rabatte[j].Katalogartikel.FaktorEkZuLagerZurBerechnung;
						}

						// Rows in a foreign currency are divided by that currency's rate; an
						// unknown currency leaves the price as it is.
						if ((Rabattliste.Rabatte[j].WährungID != 0) && (Rabattliste.Rabatte[j].WährungID != Mandant.Current.WährungID))
						{
							Währung rabattwährung = Währung.GetByIDnullSafe(Rabattliste.Rabatte[j].WährungID);
							if (rabattwährung != null)
								Res /= rabattwährung.FremdwährungsKurs;
						}

						// Keeps the lowest price and remembers its catalog entry in
						// KatalogArtikel.
						if (!IstUmbuchung && ((FinalPrice == -1) || (Res < FinalPrice)))
						{
							FinalPrice = Res;
							KatalogArtikel = Liste[i];
						}
					}
				}
			}
			return FinalPrice;
		}

		/// <summary>
		/// Gewichtsangabe (für Kupfer, Bronze, edle Metallen) auswerten
		/// </summary>
		/// <param name="Gewicht"></param>
		/// <returns></returns>
		private static decimal Gewichtig(string Gewicht)
		{
			// Umrechnung stays 0 for text without a unit, and that returns 0. "kg" is tested first
			// because it also ends in "g"; "kg" keeps the number and "g" multiplies it by 1000, so
			// "2kg" gives 2 and "2g" gives 2000. Unparsable numbers give 0, and parsing follows
			// the current culture.
			decimal Umrechnung = 0;
			if (Gewicht.EndsWith("kg"))
			{
				Umrechnung = 1;
				Gewicht = Gewicht.Replace("kg", "");
			}
			else
				if (Gewicht.EndsWith("g"))
			{
				Umrechnung = 1000;
				Gewicht = Gewicht.Replace("g", "");
			}
			if ((Umrechnung == 0) || !decimal.TryParse(Gewicht, out decimal Ret))
				return 0;
			return Ret * Umrechnung;
		}


		public static bool HatObjektbehandlung(IArtikelPosition Pos)
		{
			return
				(Pos.SerialBehandlung != SerialBehandlung.Keine) ||
				(Pos.ChargenBehandlung != ChargenBehandlung.Keine) ||
				(Pos.ZeichnungsnummerBehandlung != ZeichnungsnummerBehandlung.Keine);
		}
		/// <summary>
		/// Set by RohstoffPreisAktualisieren when the price was already recorded in rspPosmap for
		/// the same parent article; PosFromRohstoffAufpreis_Extra then skips its early return for
		/// that surcharge.
		/// </summary>
		private static bool rspExistiert = false;

		/// <summary>
		/// Reset at the start of PosFromRohstoffAufpreis_Extra and set when the price dialog
		/// changed a value; it forces the surcharge price to be recalculated.
		/// </summary>
		private static bool rohstoffPreisgeändert = false;

		/// <summary>
		/// Maps the parent article number to the Rohstoff prices handled for it during one
		/// insertion call; emptied at the end of FolgeartikelPositionenZuPositionEinfügen.
		/// </summary>
		private static Dictionary<string, List<Rohstoffpreis>> rspPosmap = new Dictionary<string, List<Rohstoffpreis>>();
		private static bool IsRohstoffExist(Dictionary<string, List<Rohstoffpreis>> rspPosmap, string artikelNummer, Rohstoffpreis rsp)
		{
			// An unknown article number gives false; otherwise the result is true when any
			// recorded price has the same Bezeichnung.
			if (!rspPosmap.ContainsKey(artikelNummer))
				return rspPosmap.ContainsKey(artikelNummer);
			else
			{
				foreach (var rspData in rspPosmap[artikelNummer])
				{
					if (rspData.Bezeichnung == rsp.Bezeichnung)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Public flag set once a surcharge position has been made for an article's
		/// RohstoffZuschlag.
		/// </summary>
		public static bool rohstoffZuschlagExistiert = false;


		/// <summary>
		/// Die Grundlage für die Feststellung des Kupferzuschlags ist das Gewicht
		/// Das Gewicht wird bei der jeweiligen Artikelposition ermittelt. Das Kupfer hat ein 
		/// bestimmtes Verhältnis zum Gewicht der Artikelposition.
		/// Die Grundlage ist eine Berechnung Preis/Gewicht
		/// Es muss sichergestellt sein, dass der Kupferzuschlag das gleiche Gewicht hat wie das Material
		/// </summary>
		private struct RohstoffData
		{
			/// <summary>
			/// One stored entry per material key: the refreshed surcharge, its price and the weight
			/// summed over the Stückliste.
			/// </summary>
			public WaWi.Artikel.Artikelstamm.Folgeverarbeitung.RohstoffZuschlag RohstoffZuschlag { get; set; }
			public Rohstoffpreis Rohstoffpreis { get; set; }
			public decimal Gesamtgewicht { get; set; }
		}

		/// <summary>
		/// Filled by FolgeartikelPositionenZuStücklistenPositionEinfügen for main, invoice and
		/// credit-note documents and read by FolgeartikelPositionenZuPositionEinfügen during
		/// transfers; keys have the form used by KupferSummiererStückliste.
		/// </summary>
		private static Dictionary<string, RohstoffData> rohstoffpreisDictionary = new Dictionary<string, RohstoffData>();

		/// <summary>
		/// Labels of the Bezeichnung2 text, translated once when the type is initialised;
		/// PosFromRohstoffAufpreis_Extra uses them to split the text back into label and value
		/// pairs.
		/// </summary>
		private static string[] rohstoffTexte = new string[]
		{
			Sprachtools.Translate("Gewicht"),
			Sprachtools.Translate("Preis"),
			Sprachtools.Translate("Basis"),
			Sprachtools.Translate("Bezugskosten")
		};

		/// <summary>
		/// A surcharge with the weight summed over a Stückliste. As a struct, a changed copy has to
		/// be written back into its dictionary.
		/// </summary>
		private struct KupferTupfer
		{
			public RohstoffZuschlag Rohstoffaufpreis;
			public decimal Gesamtgewicht;
		}

		/// <summary>
		/// Sammelt eine Liste von hjochrechenbaren Materialaufpreisen zusammen
		/// </summary>
		/// <param name="Pos"></param>
		/// <returns></returns>
		private static Dictionary<string, KupferTupfer> KupferSummiererStückliste(IArtikelPosition Pos)
		{
			// t indexes UnterstufenFaktor, which runs parallel to the flattened position list, so
			// every path through the loop must advance it exactly once.
			int t = 0;
			List<decimal> UnterstufenFaktor = new List<decimal>();
			List<StücklistenPosition> UnterstufenStücklistenPosition = new List<StücklistenPosition>();

			Dictionary<string, KupferTupfer> RaGwList = new Dictionary<string, KupferTupfer>();
			// Flattens the Stückliste into positions with their cumulated quantity factors,
			// starting from factor 1.
			Belege.GetStücklistenPositionenMitKumulierterMenge(Pos.Stückliste, ref UnterstufenStücklistenPosition, ref UnterstufenFaktor, 1);

			foreach (StücklistenPosition sp in UnterstufenStücklistenPosition)
			{
				if (sp.ArtikelID.IsValidID())
				{
					Variante var = null;

					// Plain articles load their variant and catalog positions take the catalog
					// entry's article; other kinds leave var null and are skipped.
					if (sp.Art == PositionsTyp.Artikel)
					{
						var = Variante.Load(sp.ArtikelID);
					}
					else if (sp.Art == PositionsTyp.Katalogartikelposition)
					{
						var = (new Lieferantenkatalog(sp.ArtikelID)).Artikel;
					}


					if (var == null)
					{
						t++;
						continue;
					}

					foreach (FolgeverarbeitungsObjekt fo in var.FolgeverarbeitungsObjekte)
					{
						//Artikelstammattribut mit den Rohstoffpreisen
						if (fo is RohstoffZuschlag rohstoffzuschlag)
						{
							// Weight of this material in one unit of the Stückliste: 0.2 kg per
							// part × cumulated factor 3 = 0.6 kg.
							decimal Gewicht = rohstoffzuschlag.GetEinzelgewicht() * UnterstufenFaktor[t];

							Rohstoffpreis RaRohstoffpreis = rohstoffzuschlag.Rohstoffpreis;
							// Entries with the same price ID, base share and unit share one key,
							// so their weights add up: 0.6 kg plus 0.2 kg from another part give
							// 0.8 kg.
							string rohstoffID = RaRohstoffpreis.ID + ";" + rohstoffzuschlag.AnteilBasis.ToString("n2") + "/" + RaRohstoffpreis.ProKilogramm.ToString("n2");


							bool ok = RaGwList.TryGetValue(rohstoffID, out KupferTupfer result);
							if (ok)
							{
								result.Gesamtgewicht += Gewicht;
								RaGwList[rohstoffID] = result;
							}
							else
							{
								// The first occurrence stores the result of Clone_in_Memory
								// together with its weight.
								result = new KupferTupfer()
								{	//Position existiert noch nicht in der Liste -> klonen
									Rohstoffaufpreis = rohstoffzuschlag.Clone_in_Memory(),
									Gesamtgewicht = Gewicht
								};
								RaGwList.Add(rohstoffID, result);
							}
						}
					}
				}
				t++;
			}
			return RaGwList;
		}

		/// <summary>
		/// Berechnet die Überführungsmenge (freie Menge für eine Überführung)
		/// Das wird beim der Überführung in einen Auftrag berechnet - es werden bereits gelöschte Positionen nochmals zurückgezählt
		/// </summary>
		/// <param name="Pos">Ausgangsposition</param>
		/// <param name="ZielBelegTyp">Zielbeleg Belegtyp</param>
		/// <param name="ZB_TypSchlüssel">Zielbeleg Typschlüssel</param>
		/// <param name="Hautpbelegübergabe"></param>
		/// <returns></returns>
		public static decimal MaxÜberführungsMenge(IArtikelPosition Pos, BelegTyp ZielBelegTyp, TypSchlüssel ZB_TypSchlüssel, bool Hautpbelegübergabe)
		{
			//  Vorsichtsmaßnahme: alle Methoden, die diese Methode aufrufen können, müssen diese Variable
			//  selber setzen!
			Pos.ExistiertSRE = false;

			// Invoice targets: contract documents or a main-document handover get Menge −
			// InRechnung. Collective and proforma invoices also subtract the advance quantity,
			// never going below 0: 10 − 4 − 3 = 3.
			if (BelegTypen.IstRechnungsbeleg(ZielBelegTyp))
			{
				//  R/GS: "zu fakturieren" bei Vertragsbelegen
				if (Pos.Beleg.VertragID != 0 | Hautpbelegübergabe)
					return Pos.Menge - Pos.InRechnung;
				else
					//  Hat keine Hauptbelegs ID...							
					//  R/GS: Sammelrechnung/Schlusszahlung/A/K
					if (ZB_TypSchlüssel == TypSchlüssel.Sammelrechnung
					|| BelegTypen.IstProformarechnung(ZielBelegTyp))
				{
					return Math.Max(0, Pos.Menge - Pos.Abschlagsmenge - Pos.InRechnung);
				}
				else
				//  R/GS: von Stornoabrechnung rückwärts nach oben
				if ((ZB_TypSchlüssel >= TypSchlüssel.Abschlagsrechnung) && (ZB_TypSchlüssel <= TypSchlüssel.Stornoabrechnung))
				{
					// For follow-up positions in the Abschlagsrechnung to Stornoabrechnung range,
					// AUBE2ABR gives 0; otherwise a non-zero Folge2ABR2SRE_Rest is returned as it
					// stands.
					FolgeArtikelPosition FolP = Pos as FolgeArtikelPosition;
					if (FolP != null)
					{
						if (FolP.AUBE2ABR)
							//  Menge nach ASA/K schon verplant							
							return 0;
						else
						{
							decimal Ret = FolP.Folge2ABR2SRE_Rest;
							if (Ret != 0)
								return Ret;
						}
					}
				}

				//  Rest kleiner "in Rechnung" - Retouren
				IArtikelPosition BevP = Pos.BestellungsPosition;

				// Fallback: FMath.Clamp gets Menge − InRechnung with the bounds 0 and Menge −
				// AbgerufeneMenge. Example: Menge 10, InRechnung 3 and AbgerufeneMenge 8 pass 7
				// with upper bound 2.
				return FMath.Clamp(Pos.Menge - Pos.InRechnung, 0, Pos.Menge - Pos.AbgerufeneMenge);
			}
			else
			if ((ZielBelegTyp == BelegTyp.Vorauszahlung) && (Pos.Beleg.BelegTyp == BelegTyp.Auftrag) ||
				(ZielBelegTyp == BelegTyp.eVorauszahlung) && (Pos.Beleg.BelegTyp == BelegTyp.Auftrag))
			{
				// Prepayment from an Auftrag gets what has not been called off yet.
				return Pos.Menge - Pos.AbgerufeneMenge;
			}
			else
				//  Stornorechnungseinzelübergabe
				if (BelegTypen.IstRetoureauftrag(ZielBelegTyp))
			{
				//  Auftrag: "zu erfüllen"
				if ((Pos.Beleg.BelegTyp == BelegTyp.Einlagerung) && Pos.EinlagerungErzeugen)
					return Pos.Menge - Pos.RetoureMenge;
				else
					return Pos.Menge - Pos.RetoureMenge;
			}
			else
				if (BelegTypen.IstRetourebeleg(ZielBelegTyp))
			{
				// Credit notes outside GAEB documents: the quantity already credited is summed
				// over positions that name this one as predecessor in a credit note of the same
				// side, and the rest is returned; 10 delivered and 4 credited give 6.
				if (BelegTypen.IstGutschriftbeleg(ZielBelegTyp) && !Pos.Beleg.IstGaebBeleg)
				{
					decimal GetGutschriftWert = 0;
					string sel = "SELECT SUM(fpMenge) \n";
					sel += "FROM einkaufartikelpositionen eap  \n";
					sel += "JOIN einkaufbeleg eb ON eb.BelegID = eap.BelegID  \n";
					sel += "WHERE VorgaengerPositionID = " + Pos.ID.ToString();
					sel += " AND BelegTyp = " + ((BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp)) ? (int)BelegTyp.GutschriftEK : (int)BelegTyp.GutschriftVK);
					System.Collections.IList sum = DatabaseLibrary.DbConnection.Current.getSingleColumn(sel);
					if (sum != null && sum.Count > 0)
					{
						GetGutschriftWert = Convert.ToDecimal(sum[0]);
					}
					decimal RetoautMenge = Pos.Menge - GetGutschriftWert;
					return RetoautMenge;
				}
				else
				{
					//  "muss im Lager erfasst werden"
					return Pos.Menge - Pos.RetoureMenge;
				}
			}
			else
				if ((BelegTyp.WareneingangAnkommend == ZielBelegTyp))
			{
				//  Retourenware anfordern				
				return Pos.Menge - Pos.RetoureMenge;
			}
			else
				//  Hauptbeleg an Hauptbeleg einfach
				if (BelegTypen.IstHauptbeleg(ZielBelegTyp) && BelegTypen.IstHauptbeleg(Pos.Beleg.BelegTyp))
				return Pos.Menge;
			else
					if (BelegTypen.IstStornobeleg(ZielBelegTyp))
			{
				// Storno targets: on GAEB documents an existing Stornoabrechnung of the matching
				// storno type that references this position sets ExistiertSRE and returns 0.
				BelegTyp SRELinkOption;
				if (Pos.Beleg.IstGaebBeleg)
					SRELinkOption = BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? BelegTyp.Lieferantenstornorechnung : BelegTyp.Kundenstornorechnung;
				else
					SRELinkOption = BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? BelegTyp.Lieferantenstornogutschrift : BelegTyp.Kundenstornogutschrift;

				if (Pos.Beleg.IstGaebBeleg)
				{
					//z.b. Lieferantenstornorechnung
					var existingStornos = DatabaseLibrary.DbConnection.Current.getSingleColumn(
						"SELECT COUNT(eb.BelegID)\r\nFROM einkaufartikelpositionen eap\r\n" +
						"JOIN einkaufbeleg eb ON eb.BelegID=eap.BelegID\r\n" +
						$"WHERE eb.BelegTyp = {(int)SRELinkOption} AND BestellungArtikelPositionenID = " +
						Pos.ID.ToString() + " AND eTypSchluessel IN (" + ((int)TypSchlüssel.Stornoabrechnung).ToString() + ")");
					if (existingStornos != null && existingStornos.Count > 0 && Convert.ToDecimal(existingStornos[0]) > 0)
					{
						Pos.ExistiertSRE = true;
						return 0;
					}
				}

				// Otherwise the quantity not yet called off is returned.
				return Pos.Menge - Pos.AbgerufeneMenge;
			}
			else
						return Pos.Menge - Pos.AbgerufeneMenge;
		}

		/// <summary>
		/// Gibt true wenn Serialeingabe,... die Eingabe in der Standardsituation erzwingt
		/// Wenn diese Funktion true zurückgibt ist davon auszugehen, dass ein oder mehrere Objekte behandelt werden müssen 
		/// </summary>
		/// <param name="Pos"></param>
		/// <returns></returns>
		public static bool ObjekteingabeErzwingen(IArtikelPosition Pos)
		{
			// True as soon as any of the three kinds enforces input.
			return
					(Pos.SerialBehandlung == SerialBehandlung.EingabeErzwingen) ||
					(Pos.ChargenBehandlung == ChargenBehandlung.EingabeErzwingen) ||
					(Pos.ZeichnungsnummerBehandlung == ZeichnungsnummerBehandlung.EingabeErzwingen);
		}

		/// <summary>
		/// Checkt, ob die Objektmengen 
		/// 		StucklPosMenge,
		///		EinzelPosMenge,
		///		QMenge,
		///		PMenge
		///	angezeigt werden.  Leere Anzeige: Tabelle muss mit/ohne Objektverwaltung zurechtkommen!
		/// </summary>
		/// <param name="Pos"></param>
		/// <returns></returns>
		public static bool ObjektMengeAnzeigen(IArtikelPosition Pos)
		{
				// True only for batch or drawing-number handling without serial handling.
				return HatObjektbehandlung(Pos) &&
										(Pos.SerialBehandlung == SerialBehandlung.Keine);
		}

		/// <summary>
		/// Artikelposition
		/// </summary>
		/// <param name="OrigPos"></param>
		/// <param name="orginalPosition"></param>
		/// <param name="FA"></param>
		/// <returns></returns>
		public static IArtikelPosition PosFromFolgeArtikel(IArtikelPosition OrigPos, IArtikelPosition orginalPosition, Folgeartikel FA, bool keinRabattAnwenden = false)
		{
			IBeleg Beleg = OrigPos.Beleg;
			// Customer provision on a sales document when FA.KBS is set, supplier provision on a
			// purchase document when FA.LBS is set, otherwise a plain article.
			PositionsTyp pt;
			//  Kaution?
			if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp) && (FA.KBS))
				pt = PositionsTyp.Kundenbeistellung;
			else
			//  Bestellung: "Kaution für Beistellung"?
			if (BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) && (FA.LBS))
				pt = PositionsTyp.Lieferantenbeistellung;
			else
				pt = PositionsTyp.Artikel;

			IArtikelPosition Pos = new BasisArtikelPosition(Beleg, pt, true);

			Belege.ArtikeldatenInPosÜbernehmen(Pos, FA.FolgeArtikel, true, OrigPos, true);
			//  Folgeartikel als "alternativ" markieren, wenn Originalposition-Artikel alternativ markiert
			if (OrigPos.AlternativPosition == AlternativPosition.Alternativ)
				Pos.AlternativPosition = AlternativPosition.Alternativ;
			
			// Fixed quantity, or the quantity of orginalPosition times FA.Menge: 5 × 2 = 10, while
			// a fixed 2 stays 2.
			Pos.Menge = FA.MengeFixiert ? FA.Menge : orginalPosition.Menge * FA.Menge;

			// With the SKRKolumbien setting the collective accounts are taken over from the
			// original position.
			if (FiBuParameter.GetFibuParameter().SKRKolumbienEingestellt)
			{
				Pos.SammelkontoEK = OrigPos.SammelkontoEK;
				Pos.SammelkontoVK = OrigPos.SammelkontoVK;
			}

			//  LBS: FibuKonto = null
			if ((pt == PositionsTyp.Kundenbeistellung) || (pt == PositionsTyp.Lieferantenbeistellung))
			{
				// Provision positions get no discount, no FiBu account, price 0 and no tax key;
				// their source warehouse is the article's default or the standard one, and IDs
				// below 2 count as no article.
				Pos.Rabatt = 0;
				Pos.FiBuKonto = null;
				//  LBS: EP=0, Steuerschlüssel=null
				Pos.EinzelPreis = 0;
				Pos.Steuerschlüssel = null;

				//  Vorsichtsmaßnahme: Lagerplatz vom Artikel abholen, wenn gegeben (bzw. PositionsTyp override'n?)
				Pos.Ausgangslager = (Pos.ArtikelID < 2 || (Pos.Artikel.BasisArtikel.DefaultLager == null))
					? LagerEinrichtung.GetEinrichtung().Standardlager : Pos.Artikel.BasisArtikel.DefaultLager;

				//  Hilfslager
				if (pt == PositionsTyp.Lieferantenbeistellung)
					Pos.ZielLager = Lager.GetLieferantenbeistellLager().DefaultLagerPlatz;
				else
				{
					// Customer provision goes to the article's warehouse (or the standard one)
					// when OrigPos books without an auxiliary warehouse, otherwise to the customer
					// provision warehouse.
					Pos.ZielLager = OrigPos.BeistellungOhneHilfslagerVerkauf
						? ((Pos.Artikel == null) || (Pos.Artikel.BasisArtikel.DefaultLager == null))
							? LagerEinrichtung.GetEinrichtung().Standardlager : Pos.Artikel.DefaultLager
						: Lager.GetKundenbeistellLager().DefaultLagerPlatz;
				}
				Pos.BeistellungOhneHilfslagerVerkauf = OrigPos.BeistellungOhneHilfslagerVerkauf;
			}
			else
			{
				//  Zielager aus Artikelstamm
				if (Pos.Artikel.DefaultLager != null)
					Pos.ZielLager = Pos.Artikel.DefaultLager;


				//  Experiment EkVk
				if (FA.Listenpreis)
				{
					// With FA.Listenpreis the article's EK or price-list VK is taken and, unless
					// keinRabattAnwenden is set, SelectRabatt runs and may open the price dialog;
					// otherwise FA.Einzelpreis is converted for the document's brutto/netto mode.
					Pos.EinzelPreis = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ?
						Pos.Artikel.GetEK(Pos.Artikel.EKP, Beleg.BruttoNetto) :
							Pos.Artikel.GetVK(Pos.Artikel.PreisListe[Beleg.PreisListe], Beleg.BruttoNetto);

					// Rabatt holen
					if (!keinRabattAnwenden)
						Pos = SelectRabatt(Pos);
				}
				else
					Pos.EinzelPreis = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ?
						FA.FolgeArtikel.GetEK(FA.Einzelpreis, Beleg.BruttoNetto) :
							FA.FolgeArtikel.GetVK(FA.Einzelpreis, Beleg.BruttoNetto);
			}

			Pos.Skontierbar = FA.Skontierbar;

			FiBuModul.FiBuEinrichtung.FiBuParameter FibuP = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter();
			// Withholding tax keys are set only when the FiBu setup allows them. The GwSt key also
			// depends on the delivery address town and the clerk's branch town, and it supplies
			// the position's OrtID.
			if (FibuP.Quellensteuermöglich)
			{
				Basisartikel BasisArt = (FA.FolgeArtikel != null) && (FA.FolgeArtikel.BasisArtikel != null) ? FA.FolgeArtikel.BasisArtikel : null;
				Pos.QStSchlüsselGewinn = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGewinn, Beleg.Geschäftspartner, BasisArt, true, FibuP, "", "", "");
				Pos.QStSchlüsselMwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, Beleg.Geschäftspartner, BasisArt, true, FibuP, "", "", "");
				Pos.QStSchlüsselGwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt, Beleg.Geschäftspartner, BasisArt, true, FibuP, Pos.Lieferanschrift.Anschrift.Ort, Beleg.Bearbeiter.Niederlassunganschrift.Ort, "");

				if (Pos.QStSchlüsselGwSt != null)
					Pos.OrtID = Pos.QStSchlüsselGwSt.OrtID;
			}

			return Pos;

		}



		/// <summary>
		/// Gibt den Rohstoffzuschlag wieder
		/// </summary>
		/// <param name="OrigPos"></param>
		/// <param name="KupferPos"></param>
		/// <param name="RspPos"></param>
		/// <param name="KupferpreisNeuberechnen"></param>
		/// <param name="rohstoffPosQCount"></param>
		/// <returns></returns>
		public static BasisArtikelPosition PosFromRohstoffAufpreis_Extra(
			IArtikelPosition OrigPos,
			IArtikelPosition KupferPos,
			BasisArtikelPosition RspPos,
			bool KupferpreisNeuberechnen = true,
			bool rohstoffPosQCount = false)
		{
			// RA is the surcharge the position is rebuilt from; it stays null until one of the
			// article's surcharges is chosen.
			RohstoffZuschlag RA = null;
			Rohstoffpreis Rsp;
			decimal Einzelgewicht = 0;

			//Schon geklont, wieder reseten
			rohstoffPreisgeändert = false;


			//  Alternative Bezeichnungen? "Zuschlag für ", "Gewicht"...)
			//  Z.B. Bezeichnung solcher Kupferposition:
			//	Bezeichnung1: "Zuschlag für Kupfer"
			//	Bezeichnung2: "Gewicht: 0,363kg, Preis: 8,10EUR/1Kg, Basis: 2,94EUR"
			//Nur 'Rohstoffname' aus Bez 1 holen
			int SchlagPos = KupferPos.Bezeichnung1.IndexOf("schlag für ");
			// Material name after "schlag für " (11 characters); because SchlagPos must be above
			// 0, a text starting with the marker gives an empty name.
			string suchRspBez = (SchlagPos > 0) ? KupferPos.Bezeichnung1.Substring(SchlagPos + 11) : "";

			//  Bez 2 besser, alle Infos
			string suchRspBez2 = KupferPos.Bezeichnung2;


			// Candidates are the surcharges of the article on OrigPos's order position, so OrigPos
			// needs a BestellungsPosition with an article.
			FolgeverarbeitungsObjekt[] rsp = OrigPos.BestellungsPosition.Artikel.FolgeverarbeitungsObjekte;
			if (rsp.Length > 0)
			{
				foreach (FolgeverarbeitungsObjekt foObj in rsp)
				{
					if (foObj is RohstoffZuschlag)
					{
						var tmpRA = (foObj as RohstoffZuschlag);

						Einzelgewicht = tmpRA.GetEinzelgewicht();
						// Weight for the whole quantity, used to rebuild the Bezeichnung2 text for
						// comparison.
						decimal RA_Gewicht = Einzelgewicht * OrigPos.Menge;

						BelegTyp bt = OrigPos.Beleg.BelegTyp;
						// Main and invoice documents refresh the price and return with the first
						// surcharge whose price was not already handled for this article; when
						// RohstoffPreisAktualisieren reports it as handled, the loop moves on.
						if (BelegTypen.IstHauptbeleg(bt) || BelegTypen.IstRechnungsbeleg(bt))
						{
							rspExistiert = false;

							Rohstoffpreis useThisPreis = RohstoffPreisAktualisieren(KupferPos, tmpRA);

							tmpRA.Rohstoffpreis = useThisPreis;

							RA = tmpRA;
							if (!rspExistiert)
							{
                                // falls rohstoffartikel(artikelnummer) nicht im dict vorhanden dann hinzufügen
                                if (!rspPosmap.ContainsKey(tmpRA.ElterArtikel.Artikelnummer))
                                {
                                    rspPosmap[tmpRA.ElterArtikel.Artikelnummer] = new List<Rohstoffpreis>();
                                }
                                rspPosmap[tmpRA.ElterArtikel.Artikelnummer].Add(tmpRA.Rohstoffpreis);

                                //  Häufige Abfragen und Material- Kostenpreisänderungen:
                                return Daldevio(OrigPos, KupferPos, RspPos, RA, Einzelgewicht, KupferpreisNeuberechnen, rohstoffPosQCount);
							}
							
						}
						else
						{
							//Wenn der Preis nur zum 'Ausgeben' vorhanden ist,
							//dann muss erst die rohstoffid und bezeichung geholt werden.
							RohstoffPreis_zu_Bez_1_2(tmpRA, RA_Gewicht, out string tmpStr);

							// Other document types identify the surcharge by matching the material
							// name and the end of Bezeichnung2 against text freshly built from it.
							if (tmpRA.Rohstoffpreis.Bezeichnung == suchRspBez && suchRspBez2.EndsWith(tmpStr))
							{
								RA = tmpRA;
								Rsp = RA.Rohstoffpreis;
							}
						}
					}
				}
			}

			// No match: price and surcharge are rebuilt from the two description texts.
			if (RA == null)
			{
				// Ich erzeuge hier einen neuen Rohstoffzuschlag,
				// er wird aufgrund der neuen Logik nicht automatisch geholt
				Rsp = new Rohstoffpreis(suchRspBez);
				RA = new RohstoffZuschlag(OrigPos.Artikel) { Rohstoffpreis = Rsp };

				List<string> rds = new List<string>();

				//  Rohstoffparameter holen
				try
				{

					// A § goes before each known label followed by a colon, then the text is split
					// at § and colons; this gives alternating label and value entries with
					// trailing spaces and commas trimmed.
					string tmpStr = suchRspBez2;
					foreach (string rt in rohstoffTexte)
					{
						string stest = Sprachtools.TranslateVar(rt) + ":";
						if (tmpStr.Contains(stest))
							tmpStr = tmpStr.Replace(stest, "§" + stest);
					}

					foreach (var ch in tmpStr.Split(new[] { '§', ':' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string data = ch.TrimEnd(' ', ',');

						rds.Add(data);
					}
				}
				catch { }

				//  "Gewicht"
				try
				{
					// Each lookup removes the label, which moves its value to the same index,
					// reads the value, then removes it too; each try block swallows a missing or
					// malformed part and leaves the default.
					SchlagPos = rds.IndexOf(Sprachtools.Translate("Gewicht"));
					if (SchlagPos > -1)
					{
						rds.RemoveAt(SchlagPos);
						Gewichtig(rds[SchlagPos]);
						rds.RemoveAt(SchlagPos);
					}
				}
				catch { }
				//  "Preis"
				{
					// Currency code or, when that is empty, the short name; the price and base
					// amounts are the text in front of it.
					String WKZ = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;

					try
					{
						SchlagPos = rds.IndexOf(Sprachtools.Translate("Preis"));
						if (SchlagPos > -1)
						{
							rds.RemoveAt(SchlagPos);
							// Text before the currency code becomes Wert; the part after '/' goes
							// through Gewichtig into ProKilogramm.
							string tmpStr = rds[SchlagPos].Substring(0, rds[SchlagPos].IndexOf(WKZ));
							Rsp.ProKilogramm = Gewichtig(rds[SchlagPos].Remove(0,rds[SchlagPos].IndexOf('/')+1));
							decimal tmpWert;
							if (decimal.TryParse(tmpStr, out tmpWert))
								Rsp.Wert = tmpWert;
							rds.RemoveAt(SchlagPos);
						}
					}
					catch { }
					//  "Bezugskosten"
					try
					{
						SchlagPos = rds.IndexOf(Sprachtools.Translate("Bezugskosten"));
						if (SchlagPos > -1)
						{
							rds.RemoveAt(SchlagPos);
							decimal tmpAufschlag;
							// Bezugskosten are the number in front of the percent sign.
							if (decimal.TryParse(rds[SchlagPos].Substring(0, rds[SchlagPos].IndexOf('%')), out tmpAufschlag))
								Rsp.Aufschlag = tmpAufschlag;
							rds.RemoveAt(SchlagPos);
						}
					}
					catch { }
					//  "Basis"
					try
					{
						SchlagPos = rds.IndexOf(Sprachtools.Translate("Basis"));
						if (SchlagPos > -1)
						{
							rds.RemoveAt(SchlagPos);
							decimal tmpBasis = 0;
							// The translated Hohlpreis marker means a base share of 0. Otherwise
							// base amount, weight unit and Gewichtsanteil = Einzelgewicht ×
							// Gewichtsmerker, rounded to 2 decimals, are read.
							if (rds[SchlagPos].Contains(Sprachtools.Translate("Hohlpreis")))
							{
								RA.AnteilBasis = 0;
							}
							else
							{
								string tmpStr = rds[SchlagPos].Substring(0, rds[SchlagPos].IndexOf(WKZ));
								RA.Gewichtsmerker = Gewichtig(rds[SchlagPos].Remove(0,rds[SchlagPos].IndexOf('/') + 1));
								RA.Gewichtsanteil = Math.Round(Einzelgewicht * RA.Gewichtsmerker, 2);
								
								if (decimal.TryParse(tmpStr, out tmpBasis))
									RA.AnteilBasis = tmpBasis;
							}
							rds.RemoveAt(SchlagPos);
						}
					}
					catch { }
				}
			}

			// A price changed in the dialog forces recalculation even when the caller asked for
			// none.
			if (rohstoffPreisgeändert)
				KupferpreisNeuberechnen = true;

			return Daldevio(OrigPos, KupferPos, RspPos, RA, Einzelgewicht, KupferpreisNeuberechnen, rohstoffPosQCount);
		}



		/// <summary>
		/// Creates and saves a Gebindeträger position for OrigPos, then records the link on OrigPos
		/// and saves OrigPos as well.
		/// </summary>
		public static IArtikelPosition PosFromGebindeträger(IArtikelPosition OrigPos, Gebindeträger GbT)
		{
			IBeleg Beleg = OrigPos.Beleg;
			PositionsTyp pt;
			pt = PositionsTyp.Gebindeträger;

			IArtikelPosition Pos = new BasisArtikelPosition(Beleg, pt, true);
			Belege.ArtikeldatenInPosÜbernehmen(Pos, GbT.GebindeträgerArtikel, true, OrigPos, true);
			//  Folgeartikel als "alternativ" markieren, wenn Originalposition-Artikel alternativ markiert
			if (OrigPos.AlternativPosition == AlternativPosition.Alternativ)
				Pos.AlternativPosition = AlternativPosition.Alternativ;

			// Takes the first container definition for article and carrier; at least one must
			// exist, or the index access throws.
			Gebindedefinition Def = Gebindedefinition.GetGebindeDefinitionenArtikelGebindeTräger(OrigPos.ArtikelID, GbT.ID)[0];

			Pos.Menge = BerechneGebindeträgerAnzahl(OrigPos, Def);
			
			if (FiBuParameter.GetFibuParameter().SKRKolumbienEingestellt)
			{ 
				Pos.SammelkontoEK = OrigPos.SammelkontoEK;
			    Pos.SammelkontoVK = OrigPos.SammelkontoVK;
			}

			//  Zielager aus Artikelstamm
			if (OrigPos.ZielLager != null)
				Pos.ZielLager = OrigPos.ZielLager;
			else if (Pos.Artikel.DefaultLager != null)
				Pos.ZielLager = Pos.Artikel.DefaultLager;


			//  Experiment EkVk
			if (GbT.Listenpreis)
			{
				// With Listenpreis, SelectRabatt always runs and may open the price dialog;
				// otherwise GbT.Einzelpreis is converted for the document's brutto/netto mode.
				Pos.EinzelPreis = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ?
					Pos.Artikel.GetEK(Pos.Artikel.EKP, Beleg.BruttoNetto) :
						Pos.Artikel.GetVK(Pos.Artikel.PreisListe[Beleg.PreisListe], Beleg.BruttoNetto);

				// Rabatt holen
				Pos = SelectRabatt(Pos);
			}
			else
			{
				Pos.EinzelPreis = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ?
					GbT.GebindeträgerArtikel.GetEK(GbT.Einzelpreis, Beleg.BruttoNetto) :
						GbT.GebindeträgerArtikel.GetVK(GbT.Einzelpreis, Beleg.BruttoNetto);
			}

			Pos.Skontierbar = GbT.Skontierbar;

			FiBuModul.FiBuEinrichtung.FiBuParameter FibuP = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter();
			if (FibuP.Quellensteuermöglich)
			{
				Basisartikel BasisArt = (GbT.GebindeträgerArtikel != null) && (GbT.GebindeträgerArtikel.BasisArtikel != null) ? GbT.GebindeträgerArtikel.BasisArtikel : null;
				Pos.QStSchlüsselGewinn = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGewinn, Beleg.Geschäftspartner, BasisArt, true, FibuP, "", "", "");
				Pos.QStSchlüsselMwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, Beleg.Geschäftspartner, BasisArt, true, FibuP, "", "", "");
				Pos.QStSchlüsselGwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt, Beleg.Geschäftspartner, BasisArt, true, FibuP, Pos.Lieferanschrift.Anschrift.Ort, Beleg.Bearbeiter.Niederlassunganschrift.Ort, "");

				if (Pos.QStSchlüsselGwSt != null)
					Pos.OrtID = Pos.QStSchlüsselGwSt.OrtID;
			}

			// The new position is saved before OrigPos stores its parameters for it and is saved
			// in turn.
			Pos.Save();
			OrigPos.SetzeParameterFürGebindePosition(Pos, Def);
			OrigPos.Save();

			return Pos;
		}

		/// <summary>
		/// Number of carriers: 25 units with capacity 10 give Ceiling(2.5) = 3, and with Übermenge
		/// the result is always 1. A capacity of 0 throws DivideByZeroException.
		/// </summary>
		public static decimal BerechneGebindeträgerAnzahl(IArtikelPosition artikelposition, Gebindedefinition gebdef)
		{
			if (!gebdef.HasÜbermenge)
				return Math.Ceiling(artikelposition.Menge / gebdef.Kapazität);
			else
				return 1m;
		}

		/// <summary>
		/// Erzeugt die Rohstoffaufpreisposition zu einer Stücklistenposition
		/// </summary>
		/// <param name="OrigPos"></param>
		/// <param name="KupferPos"></param>
		/// <param name="RspPos"></param>
		/// <param name="RA"></param>
		/// <param name="Einzelgewicht"></param>
		/// <param name="KupferpreisNeuberechnen"></param>
		/// <returns></returns>
		public static BasisArtikelPosition PosFromRohstoffAufpreis_Stückliste(
			IArtikelPosition OrigPos,
			IArtikelPosition KupferPos,
			BasisArtikelPosition RspPos,
			RohstoffZuschlag RA,
			decimal Einzelgewicht,
			bool KupferpreisNeuberechnen = true)
		{
			// Einzelgewicht is the weight per unit of OrigPos, and rohstoffPosQCount stays false,
			// so without recalculation the price is scaled from KupferPos.
			return Daldevio(OrigPos, KupferPos, RspPos, RA, Einzelgewicht, KupferpreisNeuberechnen);
		}

		/// <summary>
		/// Numbers are shown for article positions whose print view lacks the DruckUnterdrücken
		/// flag, except surcharge positions.
		/// </summary>
		public static bool PositionsnummerAnzeigen(IPosition Pos)
		{
			return
				(Pos is IArtikelPosition) &&
				((Pos.ArtikelDruckAnsicht & ArtikelDruckAnsicht.DruckUnterdrücken) == 0) &&
				(Pos.PositionsTyp != PositionsTyp.Rohstoffaufpreis);
		}

		/// <summary>
		/// Erzeugt die Rohstoffaufpreisposition zu einem Rohstoffzuschlag des Artikels
		/// </summary>
		/// <param name="OrigPos"></param>
		/// <param name="RspPos"></param>
		/// <param name="RA"></param>
		/// <param name="KupferpreisNeuberechnen"></param>
		/// <param name="rohstoffPosQCount"></param>
		/// <returns></returns>
		public static BasisArtikelPosition PosFromRohstoffAufpreis_Artikel(
			IArtikelPosition OrigPos,
			BasisArtikelPosition RspPos,
			RohstoffZuschlag RA,
			bool KupferpreisNeuberechnen = true,
			bool rohstoffPosQCount = false)
		{
			// OrigPos's order position serves as predecessor, and the surcharge's own single
			// weight is the weight per unit.
			return Daldevio(OrigPos, OrigPos.BestellungsPosition, RspPos, RA, RA.GetEinzelgewicht(), KupferpreisNeuberechnen, rohstoffPosQCount);
		}

		private static IArtikelPosition PreisProAktualisieren(IArtikelPosition Pos)
		{
			bool EK = BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp);

			// Catalog positions take the catalog's quantity per price, and article IDs below 2
			// count as no article and get 1; the others take VKMenge on sales and EKMenge on
			// purchase documents.
			if (Pos.LieferantenartikelID > 0)
			{
				Pos.MengeProPreis = Pos.Lieferantenartikel.MengeProPreis;
			}
			else
			{
				if (Pos.ArtikelID < 2)
					Pos.MengeProPreis = 1;
				else
					Pos.MengeProPreis = !EK ? Pos.Artikel.BasisArtikel.VKMenge : Pos.Artikel.BasisArtikel.EKMenge;
			}

			return Pos;
		}

		/// <summary>
		/// Sums withholding tax per kind, booking account and town over all article positions
		/// except provision positions.
		/// </summary>
		public static Dictionary<string, Quellsteuerzuordnung> QuellensteuerzuordnungLaden(IBeleg Beleg, bool Beträgeausrechnen)
		{
			Dictionary<string, Quellsteuerzuordnung> Ret = new Dictionary<string, Quellsteuerzuordnung>();

			bool Verkauf = BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp);
			IKontoInterface Konto = null;
			decimal BasisBetrag = 0;
			foreach (IArtikelPosition Pos in Beleg.ArtikelPositionen)
			{
				if ((Pos.PositionsTyp != PositionsTyp.Lieferantenbeistellung) && (Pos.PositionsTyp != PositionsTyp.Kundenbeistellung))
				{
					// When Beträgeausrechnen is false, the amounts stored on the position are
					// summed and BasisBetrag stays 0.
					if (Pos.QStSchlüsselGewinn != null)
					{
						if (Beträgeausrechnen)
						{
							BasisBetrag = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(Pos.QStSchlüsselGewinn, Pos.GesamtPreis, Beleg.BruttoNetto, Beleg.BelegRabatt, Beleg.EnergiekostenZuschlag, Pos.QStSchlüsselGewinn.Steuersatz, Beleg.NksBelegwährung);
							Pos.QStGewinnBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(BasisBetrag, Pos.QStSchlüsselGewinn);
						}
						if (Verkauf)
							Konto = Pos.QStSchlüsselGewinn.VerkaufsKontozumBuchen;
						else
							Konto = Pos.QStSchlüsselGewinn.EinkaufsKonto;

						// The key is kind ID, account ID and the OrtID of the GwSt key (0 without
						// one), for example 3-120-0; amounts for an existing key are added to it.
						if (Ret.ContainsKey(SchlüsselArt.QuellensteuerGewinn.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)))
						{
							Ret[SchlüsselArt.QuellensteuerGewinn.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].Betrag += Pos.QStGewinnBetrag;
							Ret[SchlüsselArt.QuellensteuerGewinn.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].BasisBetrag += BasisBetrag;
						}
						else
						{
							Quellsteuerzuordnung QStZ = new Quellsteuerzuordnung(Pos.QStGewinnBetrag, Konto, Verkauf, SchlüsselArt.QuellensteuerGewinn, Pos.QStSchlüsselGewinn, Pos.QStSchlüsselGwSt == null ? "" : Pos.QStSchlüsselGwSt.Ortsbezeichnung, Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID, BasisBetrag);
							Ret.Add(SchlüsselArt.QuellensteuerGewinn.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID), QStZ);
						}
						// Reset so the next kind starts from zero.
						Konto = null;
						BasisBetrag = 0;
					}
					if (Pos.QStSchlüsselMwSt != null)
					{
						if (Beträgeausrechnen)
						{
							// The MwSt base uses the position's VAT rate rather than a rate from
							// the withholding key.
							BasisBetrag = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(Pos.QStSchlüsselMwSt, Pos.GesamtPreis, Beleg.BruttoNetto, Beleg.BelegRabatt, Beleg.EnergiekostenZuschlag, Pos.Steuerschlüssel.Steuersatz, Beleg.NksBelegwährung);
							Pos.QStMwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(BasisBetrag, Pos.QStSchlüsselMwSt);
						}
						if (Verkauf)
							Konto = Pos.QStSchlüsselMwSt.VerkaufsKontozumBuchen;
						else
							Konto = Pos.QStSchlüsselMwSt.EinkaufsKonto;

						if (Ret.ContainsKey(SchlüsselArt.QuellensteuerMwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)))
						{
							Ret[SchlüsselArt.QuellensteuerMwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].Betrag += Pos.QStMwStBetrag;
							Ret[SchlüsselArt.QuellensteuerMwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].BasisBetrag += BasisBetrag;
						}
						else
						{
							Quellsteuerzuordnung QStZ = new Quellsteuerzuordnung(Pos.QStMwStBetrag, Konto, Verkauf, SchlüsselArt.QuellensteuerMwSt, Pos.QStSchlüsselMwSt, Pos.QStSchlüsselGwSt == null ? "" : Pos.QStSchlüsselGwSt.Ortsbezeichnung, Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID, BasisBetrag);
							Ret.Add(SchlüsselArt.QuellensteuerMwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID), QStZ);
						}
						Konto = null;
						BasisBetrag = 0;
					}

					if (Pos.QStSchlüsselGwSt != null)
					{
						if (Beträgeausrechnen)
						{
							BasisBetrag = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(Pos.QStSchlüsselGwSt, Pos.GesamtPreis, Beleg.BruttoNetto, Beleg.BelegRabatt, Beleg.EnergiekostenZuschlag, Pos.QStSchlüsselGwSt.Steuersatz, Beleg.NksBelegwährung);
							Pos.QStGwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(BasisBetrag, Pos.QStSchlüsselGwSt);
						}
						if (Verkauf)
							Konto = Pos.QStSchlüsselGwSt.VerkaufsKontozumBuchen;
						else
							Konto = Pos.QStSchlüsselGwSt.EinkaufsKonto;

						if (Ret.ContainsKey(SchlüsselArt.QuellensteuerGwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)))
						{
							Ret[SchlüsselArt.QuellensteuerGwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].Betrag += Pos.QStGwStBetrag;
							Ret[SchlüsselArt.QuellensteuerGwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID)].BasisBetrag += BasisBetrag;
						}
						else
						{
							Quellsteuerzuordnung QStZ = new Quellsteuerzuordnung(Pos.QStGwStBetrag, Konto, Verkauf, SchlüsselArt.QuellensteuerGwSt, Pos.QStSchlüsselGwSt, Pos.QStSchlüsselGwSt.Ortsbezeichnung, Pos.QStSchlüsselGwSt.OrtID, BasisBetrag);
							Ret.Add(SchlüsselArt.QuellensteuerGwSt.ID + "-" + Konto.ID + "-" + (Pos.QStSchlüsselGwSt == null ? 0 : Pos.QStSchlüsselGwSt.OrtID), QStZ);
						}
						Konto = null;
						BasisBetrag = 0;
					}
				}
			}

			return Ret;
		}

		/// <summary>
		/// Sucht den Rest einer Beleg in gelöschten Belegen
		/// </summary>
		/// <param name="DBConn">Datenbankverbindung</param>		
		/// <param name="BtQB">Belegtyp des Quellbelges</param>
		/// <param name="BtZB">Belegtyp des Zielbelges</param>
		/// <param name="Bap">Position des Quellbelges</param>
		/// <param name="Menge">übergebene Menge</param>
		/// <param name="AlteMenge"></param>
		/// <param name="option"></param>
		internal static void ResteVerwerter(DatabaseLibrary.DbConnection DBConn, BelegTyp BtQB, BelegTyp BtZB, BasisArtikelPosition Bap, decimal Menge, decimal AlteMenge, WaWi.Artikel.Lagerverwaltung.Option option)
		{
			// A zero quantity needs nothing, and main-to-main transfers are left alone unless the
			// source is a call-off document.
			if (Bap.Menge == 0)
				return;

			if (!BelegTypen.IstAbrufbeleg(BtQB) && BelegTypen.IstHauptbeleg(BtZB) && BelegTypen.IstHauptbeleg(BtQB))
				return;

			ResteVerwerter_NEW(DBConn, BtQB, BtZB, Bap, Menge, AlteMenge, option);
		}

		internal static void ResteVerwerter_NEW(
			DatabaseLibrary.DbConnection DBConn,
			BelegTyp BtQB,
			BelegTyp BtZB,
			BasisArtikelPosition Bap,
			decimal Menge,
			decimal AlteMenge,
			WaWi.Artikel.Lagerverwaltung.Option Option)
		{
			//abrufmengen der abgerufenen belege müssen upgedatet werden
			var VorgängerPositions = Bap;
			BelegController bc = Bap.Beleg.Belegcontroller;
			// Walks up the predecessor chain and updates only surcharge positions; the walk stops
			// when a predecessor is not a BasisArtikelPosition.
			while (VorgängerPositions != null)
			{
				if (VorgängerPositions.PositionsTyp == PositionsTyp.Rohstoffaufpreis
					&& VorgängerPositions.FolgeverarbeitungsTyp == FolgeverarbeitungsTyp.Rohstoffaufpreis)
				{
					if (!VorgängerPositions.BelegGeladen)
					{
						VorgängerPositions.LadeBeleg(bc);
					}

					bool isatHaupt = BelegTypen.IstHauptbeleg(VorgängerPositions.Beleg.BelegTyp);
					// Zugehörige Artikelposition des Vorgängerbelegs laden
					IArtikelPosition tmp;
					// Loads the article position the surcharge belongs to
					// (FolgeverarbeitungsParentID) from the main or the follow-up document.
					if (isatHaupt)
						tmp = bc.Lade_HauptbelegArtikelPosition(VorgängerPositions.Beleg.ID, VorgängerPositions.FolgeverarbeitungsParentID);
					else
						tmp = bc.Lade_FolgebelegArtikelPosition(VorgängerPositions.Beleg.ID, VorgängerPositions.FolgeverarbeitungsParentID);

					BelegBase bb = VorgängerPositions.Beleg as BelegBase;
					bool SrcEditiermodus = false;
					// Outside edit mode a main document is put into temporary edit mode, while a
					// follow-up document is flagged so that a change later calls SetModifiedFinal
					// instead of SetModifiedExt.
					if (!bb.Editiermodus)
					{
						//abruf fall
						if (isatHaupt)
							bb.SetTempEditiermodus(VorgängerPositions);
						else
							SrcEditiermodus = true;
					}

					bool modified = false;
					// Called-off, invoiced and returned quantities are copied from the parent
					// position, and the surcharge is saved only if one of them changed.
					if (VorgängerPositions.AbgerufeneMenge != tmp.AbgerufeneMenge)
					{
						VorgängerPositions.AbgerufeneMenge = tmp.AbgerufeneMenge;
						modified = true;
					}


					if (VorgängerPositions.InRechnung != tmp.InRechnung)
					{
						VorgängerPositions.InRechnung = tmp.InRechnung;
						modified = true;
					}

					if (VorgängerPositions.RetoureMenge != tmp.RetoureMenge)
					{
						VorgängerPositions.RetoureMenge = tmp.RetoureMenge;
						modified = true;
					}

					if (modified)
					{
						VorgängerPositions.Save();
						if (SrcEditiermodus)
							bb.SetModifiedFinal();
						else
							bb.SetModifiedExt();
					}
				}
				VorgängerPositions = VorgängerPositions.VorgängerPosition as BasisArtikelPosition;
			}
		}

		public static string RohstoffPreis_zu_Bez_1_2(RohstoffZuschlag RhstfAp, decimal GesamtGewicht, out string Bezeichnung2)
		{
			Rohstoffpreis Rsp = RhstfAp.Rohstoffpreis;
			String WKZ = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;
			// Unit part: currency code, '/', ProKilogramm and "kg", so ProKilogramm 1 ends in
			// /1.00kg under an English culture.
			String preis = WKZ + "/" + Rsp.ProKilogramm.ToString("n2") + "kg";

			// ACHTUNG "schlag für " wird in PosFromRohstoffAufpreis_Extra verwendet
			string Bezeichnung1 =  Sprachtools.Translate("Zuschlag für ") + Rsp.Bezeichnung;

			// Weights that round to 0.0 at one decimal are shown in grams, so 0.04 kg becomes
			// 40.0g while 0.363 kg stays 0.363kg; a base share of 0 prints the Hohlpreis text.
			// PosFromRohstoffAufpreis_Extra parses these labels back, so they must match
			// rohstoffTexte.
			Bezeichnung2 =
				  Sprachtools.Translate("Gewicht") + ": " +
							((Math.Round(GesamtGewicht, 1) == 0) ? (GesamtGewicht * 1000).ToString("0.0##") + "g, " : GesamtGewicht.ToString("0.0##") + "kg, ") +
				  Sprachtools.Translate("Preis") + ": " + Rsp.Wert.ToString("n2") + preis + ", " +
				  Sprachtools.Translate("Basis") + ": " +
										((RhstfAp.AnteilBasis == 0) ? Sprachtools.Translate("Hohlpreis") : RhstfAp.AnteilBasis.ToString("n2") + preis);
			// Bezugskosten appear only for a non-zero Aufschlag.
			if (Rsp.Aufschlag != 0)
				Bezeichnung2 += ", " + Sprachtools.Translate("Bezugskosten: {0:n2}", Rsp.Aufschlag) + "%";

			return Bezeichnung1;
		}

		private static Rohstoffpreis RohstoffPreisAktualisieren(IArtikelPosition Pos, RohstoffZuschlag Ra)
		{
			#region Rohstoffpreiszuschläge mit Datum aufrufen

			Rohstoffpreis Rsp = null;

			bool rohstoffpreisVorhanden = false;
			// First choice: a price with the same Bezeichnung already in the document's
			// TempRohstoffpreiseList is returned, so a material found there is not asked again. If
			// it was already recorded for the parent article in rspPosmap, it is added again and
			// rspExistiert is set.
			foreach (Rohstoffpreis rspCandidate in Pos.Beleg.TempRohstoffpreiseList)
			{
				if (rspCandidate.Bezeichnung == Ra.Rohstoffpreis.Bezeichnung)
				{
					rohstoffpreisVorhanden = IsRohstoffExist(rspPosmap, Ra.ElterArtikel.Artikelnummer, rspCandidate);

					if (rspCandidate.Bezeichnung == Ra.Rohstoffpreis.Bezeichnung)
					{
						if (!rspPosmap.ContainsKey(Ra.ElterArtikel.Artikelnummer))
							rspPosmap[Ra.ElterArtikel.Artikelnummer] = new List<Rohstoffpreis>();
						
						if (rohstoffpreisVorhanden)
						{
							rspPosmap[Ra.ElterArtikel.Artikelnummer].Add(rspCandidate);
							rspExistiert = true;
						}

					}

					return rspCandidate;

				}
			}

			try
			{
				// Second choice: the stored price of that name if its last change is today by the
				// database date; it is cached in the document. Errors while loading skip this
				// step.
				Rohstoffpreis initialRp = new Rohstoffpreis(Ra.Rohstoffpreis.Bezeichnung);
				if (initialRp.LetzteÄnderung.Datum == DbConnection.Current.GetDateTime(false).Date)
				{

					Pos.Beleg.TempRohstoffpreiseList.Add(initialRp);
					return initialRp;
				}
			}
			catch { }

			// A FolgeArtikelPosition whose predecessor has no follow-up positions keeps the
			// surcharge's current price; the others get a copy that is cached in the document
			// before any dialog.
			bool EK = (Pos is FolgeArtikelPosition);

			rspExistiert = false;

			var VorgängerPosition = Pos.VorgängerPosition;
			if (VorgängerPosition != null)
			{
				var FolgeverarbeitungsPositionen = Belege.GetFolgeartikelPositionen(VorgängerPosition);
				if (FolgeverarbeitungsPositionen != null && FolgeverarbeitungsPositionen.Count > 0)
				{
					EK = false;
				}
			}

			if (!EK && Rsp == null)
			{
				Rohstoffpreis Vorher = Ra.Rohstoffpreis;
				// Copy of the current price; it stays in the cache even when the dialog is
				// cancelled or not shown, so later calls for this material return it.
				Rsp = new Rohstoffpreis();
				Rsp.Wert = Vorher.Wert;
				Rsp.Aufschlag = Vorher.Aufschlag;
				Rsp.Bezeichnung = Vorher.Bezeichnung;
				Rsp.ProKilogramm = Vorher.ProKilogramm;
				Rsp.LetzteÄnderung = Vorher.LetzteÄnderung;
				Rsp.ID = Vorher.ID;

				Pos.Beleg.TempRohstoffpreiseList.Add(Rsp);
				//der rohstoffpreis bezieht sich auf das Datum des Beleges
				if (Pos.RohstoffpreisAbfragen)
				{
					// Cancel, or an unchanged Wert, Bezeichnung and ProKilogramm, keeps the old
					// price; a real change sets rohstoffPreisgeändert and returns the edited copy.
					if (!Daten.Wawi.VerweisManager.Instanz.ShowRohstoffpreiseEingabeDlg(Rsp, true, true))
						return Ra.Rohstoffpreis;
					//Falls keine neue Felder angelegt werden, dann brauch man nur wert und bezeichnung vergleichen
					if (Rsp.Wert == Vorher.Wert && Rsp.Bezeichnung == Vorher.Bezeichnung && Rsp.ProKilogramm == Vorher.ProKilogramm)
						return Ra.Rohstoffpreis;

					rohstoffPreisgeändert = true;
				}
				else
				{
					return Ra.Rohstoffpreis;
				}

			}
			return Rsp ?? Ra.Rohstoffpreis;


			#endregion
		}


		/// <summary>
		/// Präsentiert eine IArtikelPosition von der alten Rungundungsmenge zu der neuen Rundungsmenge
		/// </summary>
		public static decimal RundungsMengeEkZuLagerKorrigiert(IArtikelPosition Pos, decimal Menge, bool Rückrechnen, bool Lagereinheit)
		{
			// Applies only when EK and VK units differ, the sales unit is not selected and the
			// quantity is non-zero; otherwise Menge is returned unchanged.
			if (Pos.bEkVkEinheitenUnterschiedlich && !Pos.bVerkaufseinheitAusgewählt && (Menge != 0))
			{
				decimal EkZuLagerFaktor = (Pos.PositionsTyp == PositionsTyp.Kundenbeistellung) ? Pos.EinheitUmrechnungsFaktorZurBerechnung : Pos.FaktorEkZuLagerZurBerechnung;
				// Factor rounded to MengenangabenNKS; if that rounds to 0 the raw factor is used,
				// so the divisions below stay valid.
				decimal RundenNach = FMath.Round(EkZuLagerFaktor, ZephirEinrichtung.GetEinrichtung().MengenangabenNKS);

				if (RundenNach == 0)
					RundenNach = EkZuLagerFaktor;

				decimal LagerZuEkFaktor = 1/(RundenNach);

				decimal LagerZuEkFaktor_to_EK = RundenNach / EkZuLagerFaktor;

				decimal NeueMenge = Menge;

				// Forward direction: a whole quantity that is not a multiple of the rounded factor
				// is scaled by rounded/raw factor. Example: factor 0.3333333 with 2 decimals gives
				// RundenNach 0.33, and Menge 5 becomes about 4.95.
				if (!Rückrechnen && (NeueMenge != RundenNach) && (((NeueMenge % RundenNach) != 0) && ((NeueMenge % 1) == 0)))
					NeueMenge = NeueMenge * LagerZuEkFaktor_to_EK;
				//  Eingegeben mit EK differente VK-Mengeneinheit, Menge aber nicht gerundet bzw. Stelle nach VK, hier LE-EK-Zähler-Konvertierung vorziehen,
				//  um korrektes Rundungsergebnis zu erhalten.

				decimal r = NeueMenge;

				//  In LEM? Mit EK/VK-Einheiten-Differenz-Rundungsproblematik!
				if (Rückrechnen)
				{
					// Backward direction: whole quantities use 1/RundenNach times the same ratio,
					// so Menge 3 gives about 9; other quantities use 1/RundenNach only.
					if ((NeueMenge % 1) == 0)
					{
						LagerZuEkFaktor = LagerZuEkFaktor * LagerZuEkFaktor_to_EK;
					}
					r = NeueMenge * LagerZuEkFaktor;
				}

				// For stock units the result is also multiplied by the unrounded factor.
				if (Lagereinheit)
					r = r * EkZuLagerFaktor;

				return r;
			}
			else
				return Menge;
		}

		private static IArtikelPosition SelectRabatt(IArtikelPosition Pos)
		{
			try
			{
				// Assigns the document partner to the position when Geschäftspartnerübernahme
				// allows it.
				if (Geschäftspartnerübernahme(null, Pos, Pos.Beleg.Geschäftspartner))
					Pos.ZugeordneterGeschäftspartner = Pos.Beleg.Geschäftspartner;

				RabattCollection Rabattliste = new RabattCollection();
				DateTime heute = DbConnection.Current.GetDate();
				// Both lists are fetched with the same arguments and quantity 0.
				// Fixed-price-from-quantity rows come from the first, all other types from the
				// second, so each row enters Rabattliste once. Catalog positions keep only rows
				// without a catalog article or with their own order number.
				RabattCollection KundeRabattliste = RabattCollection.BelegPositionsrabatte(Pos, 0, Pos.ZugeordneterGeschäftspartner, heute);
				RabattCollection AllgemeinRabattliste = RabattCollection.BelegPositionsrabatte(Pos, 0, Pos.ZugeordneterGeschäftspartner, heute);

				foreach (Rabatt CachedRabatt in KundeRabattliste.Rabatte)
					if (CachedRabatt.RabattTyp == RabattTyp.FestpreisAbMenge)
						if ((Pos.PositionsTyp != PositionsTyp.Katalogartikelposition)
							|| (CachedRabatt.Katalogartikel == null)
							|| (Pos.Bestellnummer == CachedRabatt.Katalogartikel.Bestellnummer))
							new Rabatt(Rabattliste, CachedRabatt);


				foreach (Rabatt CachedRabatt in AllgemeinRabattliste.Rabatte)
					if (CachedRabatt.RabattTyp != RabattTyp.FestpreisAbMenge)
						if ((Pos.PositionsTyp != PositionsTyp.Katalogartikelposition)
							|| (CachedRabatt.Katalogartikel == null)
							|| (Pos.Bestellnummer == CachedRabatt.Katalogartikel.Bestellnummer))
							new Rabatt(Rabattliste, CachedRabatt);

				Lieferant GP = Pos.Beleg.Geschäftspartner as Lieferant;
				// The dialog is shown when there are rows, or on non-sales documents when the
				// catalog suggests a purchase price.
				bool LiKat = (!BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp)) && Lieferantenkatalog.EinkaufspreisVorschlagen(GP, Pos.ArtikelID, Pos.LieferantenartikelID);
				//  ART gefunden, oder: LiKat-Artikel und Einkaufbeleg
				if ((Rabattliste.Rabatte.Length != 0) | LiKat)
				{

					(var dr, ListView lv, Währung rabWähr, Lieferantenkatalog liKatArt, decimal Preis, decimal Rabat) = Daten.Wawi.VerweisManager.Instanz.ShowPreisfindungsDialog(Rabattliste, Pos, Pos.Menge, BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp), Pos.Beleg.Währung, true, false, null);



					// Caching is switched on while the dialog result is processed and switched off
					// again in finally.
					Währung.CacheDataFromDB_Währung = true;
					Lieferantenkatalog.GetFaktorEkZuLager_Cache = true;

					try
					{
						decimal ChangedPrice = 1;

						bool wasLiKat = false;

						//  Neue Menge und Rabatt zuordnen
						if (dr == DialogResult.OK)
						{
							//WährungNegativfaktor:
							decimal Wc = 1;

							//  LnKo für Preisumrechnung von anderen als LnKo-Preisen						
							decimal Lnko = 1;
							decimal RnR = 1;
							if ((lv.SelectedItems.Count > 0) && (Pos.Beleg.Währung.ID != rabWähr.ID))
							{
								// Currency factor = document rate / row currency rate (a rate of 0
								// counts as 1), rounded to 6 decimals, and the user is told about
								// it.
								Wc = FMath.Round(Pos.Beleg.Währung.FremdwährungsKurs / ((rabWähr.FremdwährungsKurs != 0) ? rabWähr.FremdwährungsKurs : 1), 6);

								Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Artikel hat eine vom Beleg abweichende Währung ({0}).\rDiese Währung wird nun mit dem Faktor {1:n8} in die Belegwährung ({2}) umgerechnet.", rabWähr.Bezeichnung, Wc, Pos.Beleg.Währung.Bezeichnung), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							}

							if ((Pos.Lieferantenartikel == null) && (liKatArt != null))
							{
								// Yes turns the position into a catalog article position with
								// version and drawing number from its article. No keeps the
								// article and converts the catalog price with Lnko and RnR.
								if (DialogResult.Yes == Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie haben Katalogartikeldaten ausgewählt. Soll der entsprechende Lieferantenkatalogartikel gezogen werden?"), Sprachtools.Translate("Zum Katalogartikel wechseln"), MessageBoxButtons.YesNo))
								{
									//  Hauptartikel in Katalogartikel wechseln! -> das dient später als **Intitialisierung**
									//  der Artikelpos aus dem Artikelstamm, denn sonst wird immer ein leerer/falltiger
									//  LKart eingesetzt, was dann Artikelnr. u.ä. anscheindend falsch setzen würde.

									Pos.PositionsTyp = PositionsTyp.Katalogartikelposition;

									Lieferantenkatalog NeuLiKat = liKatArt;
									Pos.Lieferantenartikel = NeuLiKat;

                                    if (NeuLiKat.Artikel != null)
                                    {
                                        Pos.Version = NeuLiKat.Artikel.BasisArtikel.Version;
                                        Pos.Zeichnungsnummer = NeuLiKat.Artikel.BasisArtikel.Zeichnungsnummer;
                                    }
                                    else 
                                    {
                                        Pos.Version = "";
                                        Pos.Zeichnungsnummer = "";
                                    }

								}
								else
								{
									if (Pos.Artikel != null)
										Lnko = (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? Pos.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung : 1) / liKatArt.FaktorEkZuLagerZurBerechnung;

									RnR = BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? liKatArt.MengeProPreis : 1;
									wasLiKat = true;
								}
							}

							Pos = PreisProAktualisieren(Pos);
							// Price minus discount, converted, raised by VAT in brutto documents,
							// then scaled: Preis 12 and Rabat 2 give 10, and with Lnko 0.25 and
							// RnR 5 that becomes 0.5 before MengeProPreis is applied.
							ChangedPrice = Preis - Rabat;

							if (Wc != 1)
								ChangedPrice = FMath.Round(ChangedPrice * Wc, 6);
							Pos.EinzelPreis = (Pos.Beleg.BruttoNetto == BruttoNetto.Brutto) ?
								FMath.NettoSteuernAufschlagen(ChangedPrice, Pos.Steuerschlüssel.Steuersatz) :
								ChangedPrice;

							Pos.EinzelPreis *= Lnko / RnR;

							if (wasLiKat)
								Pos.EinzelPreis *= Pos.MengeProPreis;

							// A catalog article on the position that was not chosen in the dialog
							// multiplies by its factor and, on purchase documents, its quantity
							// per price; a different chosen catalog article converts by the ratio
							// of both.
							if ((liKatArt == null) && (Pos.Lieferantenartikel != null))
							{
								Pos.EinzelPreis *= Pos.Lieferantenartikel.FaktorEkZuLagerZurBerechnung
									* (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? Pos.Lieferantenartikel.MengeProPreis : 1);
							}
							else
							if ((liKatArt != null) && (Pos.Lieferantenartikel != null) && (liKatArt.ID != Pos.Lieferantenartikel.ID))
							{
								Pos.EinzelPreis *= ((BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ?
									Pos.Lieferantenartikel.MengeProPreis : 1) * Pos.Lieferantenartikel.FaktorEkZuLagerZurBerechnung) /
										((BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? liKatArt.MengeProPreis : 1) * liKatArt.FaktorEkZuLagerZurBerechnung);
							}

							if (lv.SelectedItems.Count > 0)
							{
								Rabatt RbNRab = (Rabatt)lv.SelectedItems[0].Tag;

								// A price taken from an order stores that order's document ID,
								// looked up by its number through a query parameter.
								if (RbNRab.QuellBelegTyp == BelegTyp.Bestellung)
								{
									string QuellBelegID = DatabaseLibrary.DbConnection.Current.gettext(
										"SELECT BelegID FROM einkaufbeleg WHERE Belegnummer=@Belegnummer AND BelegTyp=" + (int)BelegTyp.Bestellung,
										new DatabaseLibrary.Parameter("@Belegnummer", RbNRab.PreisQuelle));
									if (!string.IsNullOrEmpty(QuellBelegID))
										Pos.QuellBelegIdOhneQuellbeleg = QuellBelegID;
								}
							}

						}// dialogresult.ok
					}
					finally
					{
						Währung.CacheDataFromDB_Währung = false;
						Lieferantenkatalog.GetFaktorEkZuLager_Cache = false;
					}

				}
			}

			catch (Exception ex)
			{
				// Every failure is rethrown as ApplicationException carrying the full text of the
				// original exception.
				throw new System.ApplicationException(ex.ToString());
			}


			return Pos;
		}

		/// <summary>
		/// Gibt die im Parameter gesetzte SS-Nr vom GP wieder
		/// </summary>	
		public static int StSchlIndex(Steuerschlüssel SS, Steuerschlüsselwrapper Steuerschlüssel)
		{
			// Index of the first equal key; 0 when none matches, the same as a match at index 0.
			for (int i = 0; i < Steuerschlüssel.Length; i++)
				if (DatabaseLibrary.Base.DatensatzToolkit.Vergleich(Steuerschlüssel[i], SS))
				{
					return i;
				}
			return 0;
		}

		private static BasisArtikelPosition Daldevio(
			IArtikelPosition OrigPos,
			IArtikelPosition VorgängerPosition,
			BasisArtikelPosition RspPos,
			RohstoffZuschlag RA,
			decimal Einzelgewicht,
			bool KupferpreisNeuBerechnen = true,
			bool rohstoffPosQCount = false)
		{
			IBeleg Beleg = OrigPos.Beleg;
			BelegTyp bt = Beleg.BelegTyp;

			// Updates RspPos when one is given; otherwise a new surcharge position gets the tax
			// key of OrigPos and is linked to OrigPos.ID.
			BasisArtikelPosition Pos = RspPos;

			// For a FolgeArtikelPosition the result is null unless a new position can be linked to
			// the predecessor's first follow-up position below.
			bool EK = (OrigPos is FolgeArtikelPosition);
			//  aus VorgängerBestellung?
			//  FolgeBest und Rohstoffaufpreisposition existieren, Rohstoffposition holen
			if (RspPos == null)
			{
				//  Neue Position
				Pos = new BasisArtikelPosition(Beleg, PositionsTyp.Rohstoffaufpreis, true);

				Pos.Steuerschlüssel = OrigPos.Steuerschlüssel;

				Pos.SetzeParameterFürRohstoffPosition(OrigPos.ID);
			}

			IArtikelPosition VorgängerBestellung = OrigPos.VorgängerPosition;
			List<BasisArtikelPosition> FolgeverarbeitungsPositionen;
			if ((RspPos == null) && (VorgängerBestellung != null))
			{
				// Linking copies the discount of the predecessor's surcharge and makes it the
				// predecessor; the follow-up ID is OrigPos.ID on call-off documents and the order
				// position ID otherwise.
				FolgeverarbeitungsPositionen = Belege.GetFolgeartikelPositionen(VorgängerBestellung);
				if (FolgeverarbeitungsPositionen != null && FolgeverarbeitungsPositionen.Count > 0)
				{
					BasisArtikelPosition FolgeverarbeitungsPosition = FolgeverarbeitungsPositionen[0];

					//  Bestellungen? -> !EK
					Pos.VorgaengerFolgeVerarbeitungsID = (BelegTypen.IstAbrufbeleg(bt)) ? OrigPos.ID : OrigPos.BestellungsPositionID;

					Pos.Rabatt = FolgeverarbeitungsPosition.Rabatt;
					Pos.SetVorgängerPosition(FolgeverarbeitungsPosition);
					EK = false;
				}
			}
			//  Bestellungen? -> !EK
			if (EK)
				return null;

			// Total weight: Menge 4 × 0.5 kg = 2 kg.
			decimal RA_Gewicht = OrigPos.Menge * Einzelgewicht;

			Rohstoffpreis Kupfer = RA.Rohstoffpreis;
			// Recalculation prices the total weight from RA for the document side. Otherwise,
			// outside the queue case, the predecessor price is scaled: 30 for Menge 3 gives 20 for
			// Menge 2, rounded to the price decimals. With rohstoffPosQCount and no recalculation
			// the price stays as it is.
			if (KupferpreisNeuBerechnen)
			{
				Pos.EinzelPreis = RohstoffZuschlag.GetRohstoffaufpreis_Stückliste(RA,
					BelegTypen.IstEinkaufbeleg(bt) ? EinkaufVerkauf.Eink : EinkaufVerkauf.Verk, RA_Gewicht);
			}
			else if (!KupferpreisNeuBerechnen && !rohstoffPosQCount)
			{
				//   Bei der preis berechnung rechne bei einem Menge von 2, der positionpreis nur mal 2
				decimal teilpreis = VorgängerPosition.EinzelPreis / VorgängerPosition.Menge * OrigPos.Menge;

				Pos.EinzelPreis = FMath.Round(teilpreis, Pos.Beleg.NksPreise);
			}


			Pos.EKP = Pos.EinzelPreisInEinkaufsEinheit;

			// A predecessor with quantity 0 zeroes all quantities. Otherwise they are copied from
			// OrigPos, and MengeProPreis equals Menge, matching a price computed for the whole
			// weight.
			if (VorgängerPosition != null && VorgängerPosition.Menge == 0)
			{
				Pos.Menge = 0;
				Pos.InRechnung = 0;
				Pos.RetoureMenge = 0;
				Pos.MengeProPreis = 0;

				Pos.AbgerufeneMenge = 0;
			}
			else
			{
				Pos.Menge = OrigPos.Menge;
				Pos.InRechnung = OrigPos.InRechnung;
				Pos.RetoureMenge = OrigPos.RetoureMenge;
				Pos.MengeProPreis = OrigPos.Menge;

				//sonst kommt menge = 0 an
				//  Max-Abgleich für LiefAbruf-KuPo
				if (BelegTypen.IstAbrufbeleg(Pos.Beleg.BelegTyp))
				{
					// On call-off documents the called-off quantity is capped at Menge and raised
					// to the callable maximum. Example: Menge 10 and Max 12 give 10, and Max 6
					// with 4 called off gives 6; negative quantities use the mirrored comparisons.
					decimal Max = 0;
					Pos.GetMaximusAbrufus(out Max);

					if (Pos.Menge >= 0 ? Max > Pos.Menge : Max < Pos.Menge)
						Pos.AbgerufeneMenge = Pos.Menge;
					else
						if (Pos.AbgerufeneMenge >= 0 ? Max > Pos.AbgerufeneMenge : Max < Pos.AbgerufeneMenge)
						Pos.AbgerufeneMenge = Max;
				}
				else
					if (Pos.Menge != 0)
					//Wenn der Rohstoffaufpreis aus den Positionen der Fremd-/Eigenfertigung gezogen wird, 
					//dann muss die Abrufmenge aus der VorgängerPosition gezogen werden
					Pos.AbgerufeneMenge = OrigPos.AbgerufeneMenge;
			}

			//  Preis pro Einheit
			Pos.WaWiEinheit = WaWiEinheit.LeereEinheit;

			//  Eventuell UPDATE EK PREIS
			Pos.UpdateEkfFürRohstoffPosition();

			// Texts come from RohstoffPreis_zu_Bez_1_2, which PosFromRohstoffAufpreis_Extra later
			// parses back.
			string Bezeichnung2 = "";
            Pos.Bezeichnung1 = RohstoffPreis_zu_Bez_1_2(RA, RA_Gewicht, out Bezeichnung2);

            Pos.Bezeichnung2 = Bezeichnung2;

			// Fixed article number "*", print view Bezeichnung2, and no commission or cash
			// discount.
			Pos.ArtikelNummer = "*";
			Pos.ArtikelDruckAnsicht = ArtikelDruckAnsicht.Bezeichnung2;
			Pos.Provisionierbar = false;
			Pos.Skontierbar = false;
			
			// Cost centre and cost unit follow the predecessor.
			if (VorgängerPosition != null)
			{
				Pos.Kostenstelle = VorgängerPosition.Kostenstelle;
				Pos.Kostenträger = VorgängerPosition.Kostenträger;
			}

			return Pos;
		}

		/// <summary>
		/// Surcharge as it was before the latest refresh, and whether its Wert changed; both are
		/// kept across loop rounds and calls of
		/// FolgeartikelPositionenZuStücklistenPositionEinfügen.
		/// </summary>
		private static RohstoffZuschlag originalRohstoffPreis;
		private static bool istRohstoffPreisGeändert;
	}
}
