/*
 * Helper routines for a document article position: copying a bill of materials with its single
 * objects, resyncing cached state, quantity and deliverability calculations, stock-planning
 * cleanup, and distributing item objects into container objects. Several routines work directly on
 * the database through the current connection, while others work on loaded documents, positions
 * and stock-planning objects. The bill-of-materials copy runs inside a transaction that is rolled
 * back if any step throws. Stock planning is the shared state: deliverable quantities are read
 * from it, and the zeroing and deletion helpers rewrite it for this position and its follow-up
 * positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Tools;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using Daten;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Stückliste;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;
using WaWi.Belege.Bedarfsliste;
using FolgeartikelBelegzuordnung = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeartikelBelegzuordnung;

namespace WaWi.Belege.Base
{
	public partial class BasisArtikelPosition : IArtikelPosition, ILagerplanung
	{
		#region Stückliste kopieren
		/// <summary>
		/// Duplicates the given bill of materials in the database, reloads the copy by its new ID,
		/// then rebuilds each copied position's single objects from the original's. The copy is
		/// returned only after Save and Commit; if any step throws, the finally block rolls back
		/// and the exception propagates.
		/// </summary>
		private WaWi.Stückliste.Stückliste StücklisteKopieren(WaWi.Stückliste.Stückliste Stklst)
		{
			// Set only after Commit succeeds, so an exception thrown by Save or Commit itself
			// still leads to a rollback.
			bool success = false;
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				int newID = WaWi.Stückliste.Stückliste.Duplizieren(user, Stklst.ID, 0, Stklst.SL_Nummer,true,true,false);
				WaWi.Stückliste.Stückliste stklst = new WaWi.Stückliste.Stückliste(user.Datenbankverbindung, newID);
				// Edit mode must be entered before properties and objects are changed, and is left
				// only after Save.
				stklst.QueryEditmode();
				stklst.HatSeriennummernführung = Stklst.HatSeriennummernführung;
				stklst.HatChargennummernführung = Stklst.HatChargennummernführung;
				// The copy's positions are walked in lockstep with the original's, pairing the
				// n-th original with the n-th copy. This relies on the duplicate keeping the same
				// positions in the same order.
				System.Collections.IEnumerator enumerator = stklst.GetEnumerator();
				// Only used to seed New; each object's storage place is then overwritten with the
				// original's value.
				LagerPlatz defaultLagerplatz = LagerEinrichtung.GetEinrichtung().Standardlager;
				foreach (StücklistenPosition originalPosition in Stklst)
				{
					// Advanced for every original position, including those without objects, so
					// the pairing stays aligned.
					enumerator.MoveNext();
					if (originalPosition.Objekte != null)
					{
						StücklistenPosition newPosition = (StücklistenPosition)enumerator.Current;
						// An article is loaded only for a valid ID; otherwise null is passed to
						// the new object collection.
						Variante artikel = newPosition.ArtikelID.IsValidID() ? Variante.Load(newPosition.ArtikelID) : null;
						// Replaces the copied position's objects with a fresh collection bound to
						// the new list ID, the position ID and the position quantity.
						newPosition.Objekte = new SingleObjects(stklst.ID, newPosition.ID, artikel, newPosition.Menge);
						foreach (SingleObject Objekt in originalPosition.Objekte)
						{
							SingleObject neuesObjekt = newPosition.Objekte.New(defaultLagerplatz.ID);
							neuesObjekt.Charge = Objekt.Charge;
							neuesObjekt.EtikettenProCharge = Objekt.EtikettenProCharge;
							neuesObjekt.Serial = Objekt.Serial;
							neuesObjekt.Version = Objekt.Version;
							neuesObjekt.Zeichnungsnummer = Objekt.Zeichnungsnummer;
							neuesObjekt.LagerplatzID = Objekt.LagerplatzID ;
							neuesObjekt.Bemerkungen = Objekt.Bemerkungen;
							// A missing designation is stored as an empty string.
							neuesObjekt.Bezeichnung = Objekt.Bezeichnung ?? "";
							neuesObjekt.Menge = Objekt.Menge;
							neuesObjekt.EKP = Objekt.EKP;
							neuesObjekt.Lieferant = Objekt.Lieferant;
							neuesObjekt.Hersteller = Objekt.Hersteller;
							neuesObjekt.EinkaufsDatum = Objekt.EinkaufsDatum;
							neuesObjekt.VerfallsDatum = Objekt.VerfallsDatum;
							neuesObjekt.HerstellungsDatum = Objekt.HerstellungsDatum;
							neuesObjekt.MHD = Objekt.MHD;
						}//foreach single object
					}
				}//foreach positionen
				stklst.Save();
				stklst.LeaveEditmode();
				dbConn.Commit_OBSOLETE();
				success = true;

				return stklst;
			}
			finally
			{
				if (!success)
				{
					dbConn.Rollback_OBSOLETE();
				}
			}
		}
		#endregion



		/// <summary>
		/// Reloads the fields from the reader first, then drops the stock-planning list and
		/// position cache so both are rebuilt from the freshly loaded data.
		/// </summary>
		public void Sync_mit_BelegController(IDataReaderEx RD)
		{
			Load(RD);
			LagerplanungsListe.Clear();
			positionsCache = false;
			list_PositionsCache.Clear();
		}

		/// <summary>
		/// Over-delivery is allowed only for these target/source type pairs, and only when the
		/// document is not GAEB and the position is neither sales nor purchase consignment. Even
		/// then the quantity must not be negative. Example: target Anlieferschein with source
		/// Bestellung gives false.
		/// </summary>
		public bool ÜberlieferungMöglich(BelegTyp ZielBelegtyp, BelegTyp QuellBelegtyp)
		{
			return ((
				(ZielBelegtyp == BelegTyp.Anlieferschein && (QuellBelegtyp != BelegTyp.Bestellung)) ||
				(ZielBelegtyp == BelegTyp.Bestellung) ||
				(ZielBelegtyp == BelegTyp.Retourebestellung) ||
				(ZielBelegtyp == BelegTyp.Retoureanlieferschein && (QuellBelegtyp != BelegTyp.Retourebestellung))) &&
				!beleg.IstGaebBeleg && !VerkaufKonsignation && !EinkaufKonsignation) ? (Menge >= 0) : false;
		}

		internal void UpdateEkfFürRohstoffPosition()
		{
			// The purchase factor is rebuilt from the current quantity with factor 1 and the empty
			// unit.
			ekf = EinkaufsFaktor.GetEinkaufsFaktor(menge, 1, EinheitenTabelle.LeereEinheit.ID,false);
		}

		public bool Vorgangabgeschlossen()
		{
			// With EinlagerungErzeugen set, the first and third conditions both become "fully
			// called off". Example: Menge 10 and AbgerufeneMenge 10 makes them true; if InRechnung
			// is also 10, all three conditions passed in are true.
			return Belege.VorgangIsAbgeschlossen(beleg.BelegTyp, EinlagerungErzeugen || ((Menge - AbgerufeneMenge) == 0), (Menge == InRechnung), ((EinlagerungErzeugen) ? (Menge - AbgerufeneMenge) == 0 : true));
		}

		/// <summary>
		/// Sums the quantities of other positions that share the same predecessor, excluding this
		/// position and positions whose follow-up parent is that predecessor. Example: positions 7
		/// (qty 3) and 8 (qty 2) reference predecessor 5; for position 8 the result is 3. The
		/// result is 0 without a predecessor, for offer or return-offer predecessors, or when no
		/// rows match.
		/// </summary>
		internal static decimal AbrufmengeErmitteln(DbConnection DBConn, IArtikelPosition Pos, IArtikelPosition VorgängerPos, BelegTyp VorgängerBelegTyp)
		{
			if (VorgängerPos != null && VorgängerBelegTyp != BelegTyp.Angebot && VorgängerBelegTyp != BelegTyp.Retoureangebot)
			{
				object o = DBConn.getScalar("SELECT SUM(fpMenge) FROM bestellungartikelpositionen WHERE VorgaengerartikelpositionenID=" + VorgängerPos.ID.ToString() + " AND BestellungartikelpositionenID<>" + Pos.ID.ToString() + " AND IFNULL(FolgeVerarbeitungsParentID,0)<>" + VorgängerPos.ID.ToString() + " GROUP BY VorgaengerartikelpositionenID");
				if (o != null)
				{
					return Convert.ToDecimal(o);
				}
			}
			return 0;
		}

		/// <summary>
		/// Leaves edit mode on the current document, then for each listed document loads it, marks
		/// it modified, saves only the positions whose IDs appear in PosIDs, saves it and removes
		/// it from the controller. The current document re-enters edit mode at the end. Exceptions
		/// are passed to VerweisManager rather than thrown.
		/// </summary>
		public static void BelegPositionenSpeichern(IBeleg aktBeleg, List<int> BelegIDs, List<int> PosIDs)
		{
			try
			{
				
				BelegController BelegCon = aktBeleg.Belegcontroller;
				aktBeleg.LeaveEditmode();
				foreach (int ID in BelegIDs)
				{
					var B = BelegCon.Lade_Beleg(ID, false);
					B.QueryEditmode();
					B.SetModified();
					foreach (IArtikelPosition Pos in B.ArtikelPositionen)
					{
						foreach (int posID in PosIDs)
						{
							if (Pos.ID == posID)
							{
								Pos.Save();
							}
						}
					}
					B.Save();
					B.LeaveEditmode();
					// Drops the loaded document from the controller once it has been saved.
					BelegCon.Remove_Beleg(B, false);
				}
				aktBeleg.QueryEditmode();
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex);
			}
		}

		/// <summary>
		/// Adds a history row holding the current database time, the confirmed date and the
		/// position ID. Nothing is written when there is no current user or no date.
		/// </summary>
		public static void BestätigtZumDatumSpeichern(DateTime? BestätigtZum, int PositionsID)
		{
			var user = User.Current;
			if (user == null || !BestätigtZum.HasValue)
			{
				return;
			}
			// The timestamp comes from the database connection rather than the local clock.
			string Now = user.Datenbankverbindung.GetDateTime(false).DateTimeToDBValueApostr();
			string Datum = BestätigtZum.Value.DateTimeToDBValueApostr();

			string sql = $"INSERT INTO datehistory (dateZeit, datefaellig, PositionsID) VALUES({Now},{Datum},{PositionsID})";
			user.Datenbankverbindung.nonquery(sql);
		}

		/// <summary>
		/// Looks up the document ID that owns the position and returns 0 when no row is found.
		/// </summary>
		public static int GetBelegID(int BasisArtikelPositionID)
		{
			object ID = DbConnection.Current.getScalar("SELECT BestellungID FROM bestellungartikelpositionen" +
				$" WHERE BestellungartikelpositionenID={BasisArtikelPositionID}");
			if (ID != null)
			{
				return Convert.ToInt32(ID);
			}
			else
			{
				return 0;
			}
		}


		#region Belegposition liefern

		/// <summary>
		/// Ermittelt die maximal lieferbare Menge eines Artikels
		/// </summary>
		/// <param name="ArtikelPosition">ArtikelPosition des Belegs, für den der Artikel ermittelt wird</param>
		/// <param name="WarnungenAnzeigen">Gibt an, ob Warnungen anzuzeigen sind, falls Lager Mengen negativ werden</param>
		/// <param name="NegativZulässigeAlsLieferbarAnzeigen">Gibt an, ob der negativ zulässige Bestand als Lieferbar gewertet werden soll</param>
		public static decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, IArtikelPosition ArtikelPosition, bool Bestandsführung,IDatensatz LagerführungsDatensatz)
		{
			// maxMenge starts at the position quantity and is only lowered in the stock-managed
			// branch.
			decimal maxMenge = ArtikelPosition.Menge,akZugriffsMenge=0;
			IDatensatz au_position = LagerführungsDatensatz;

			// Covers positions without a stock record, or without stock management.
			if (au_position == null || !Bestandsführung) //Kein artikel
			{
				bool immerlieferbar = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().DirektArtikelImmerLieferbar;
				
				// When the setting makes direct articles always deliverable, indirect
				// deliverability is 0 and direct deliverability is the full quantity.
				if (immerlieferbar)
				{
					if (Typ == LieferbarkeitsTyp.Indirekt) return 0;
					else return ArtikelPosition.Menge;
				}

				// For an Auftrag with purchase/sales links, the deliverable amount is the sum of
				// linked goods-receipt remainders. Otherwise a direct article yields 0, because
				// immerlieferbar is known to be false here, and any other position yields its full
				// quantity.
				decimal bestellmenge = ArtikelPosition.Beleg.BelegTyp == BelegTyp.Auftrag && EkVkKoppler.AU_Verknüpfer_Finder_Counter(ArtikelPosition.ID) > 0
										? EkVkKoppler.WE_Restmenge_Summe_Finder(ArtikelPosition.ID)
										: ((ArtikelPosition.IstDirektartikel && !immerlieferbar) ? 0 : ArtikelPosition.Menge);
				if (Typ == LieferbarkeitsTyp.Indirekt) return 0;
				else return bestellmenge;
			}
			else //Artikel
			{
				
				// Artikel keeps one accessible quantity per article and storage place. SNCN marks
				// sales-side batch or serial handling, and SinnvollMenge sums what each object can
				// actually cover.
				Dictionary<ArtikelObjekt, decimal> Artikel = new Dictionary<ArtikelObjekt, decimal>();
				bool SNCN = false;
				decimal SinnvollMenge = 0;
				foreach (ArtikelObjekt B0B in Belege.BasisPositionsArtikelIDListe(ArtikelPosition, au_position, ArtikelPosition.Menge, true))
				{
					if (B0B.BasisArtikel.Bestandführung)
					{
						bool exists = false;
						// The first object for a given article and storage place keeps its
						// quantity; later ones with the same pair are not added.
						foreach (ArtikelObjekt Exists in Artikel.Keys)
						{
							if (Exists.ArtikelID == B0B.ArtikelID && Exists.LagerPlatz == B0B.LagerPlatz)
							{
								exists = true;
							}
						}
						// When negative stock is allowed and should count as deliverable, stock
						// never limits. The accessible quantity is the component quantity for
						// bills of materials and the position quantity otherwise.
						if (B0B.BasisArtikel.NegativbestandZulassen & NegativZulässigeAlsLieferbarAnzeigen)
						{
							akZugriffsMenge = (ArtikelPosition.PositionsTyp == PositionsTyp.Stückliste ? B0B.Menge : ArtikelPosition.Menge);
						}
						else
						{
                            bool einberechnen = true;
                            // Indirect counts only the planned part: stock available at the due
                            // date minus current stock. The due date falls back to now when it is
                            // missing.
                            if (Typ == LieferbarkeitsTyp.Indirekt)
                            {
                                akZugriffsMenge = Lagerplanung.VerfügbarerLagerbestandAnDatum(B0B.ArtikelID, B0B.LagerPlatz, ArtikelPosition.FälligkeitsDatum == null ? DateTime.Now : ArtikelPosition.FälligkeitsDatum.Datum, 0, einberechnen, ArtikelPosition.Lagerplanungen, null)- 
									Lagerplanung.Bestand(B0B.ArtikelID, B0B.LagerPlatz,false,null,LEOTyp.Bestand);
                            }
                            else if (Typ == LieferbarkeitsTyp.Direkt)
                            {
								akZugriffsMenge = Lagerplanung.VerfügbarerLagerbestandAnDatum(B0B.ArtikelID, B0B.LagerPlatz, ArtikelPosition.FälligkeitsDatum == null ? DateTime.Now : ArtikelPosition.FälligkeitsDatum.Datum, 0, einberechnen, ArtikelPosition.Lagerplanungen, null);									
							}
                            else
                            {
								akZugriffsMenge = Lagerplanung.VerfügbarerLagerbestandAnDatum(B0B.ArtikelID, B0B.LagerPlatz, ArtikelPosition.FälligkeitsDatum == null ? DateTime.Now : ArtikelPosition.FälligkeitsDatum.Datum, 0, einberechnen, ArtikelPosition.Lagerplanungen, null);
							}
                            // Converts a base-unit quantity into the position unit, rounded to the
                            // configured decimals. Example: 25 with factor 10 and 2 decimals gives
                            // 2.5. A zero quantity is divided by 1.
                            if (ArtikelPosition.bVerkaufseinheitAusgewählt == false)
                            {
                                ZephirEinrichtung ze1 = ZephirEinrichtung.GetEinrichtung();
                                akZugriffsMenge = Math.Round(akZugriffsMenge / (akZugriffsMenge == 0m ? 1m : ArtikelPosition.EinheitUmrechnungsFaktorZurBerechnung), ze1.MengenAngabenMaxNKS);
                            }

						}

						if (((ArtikelPosition.ChargenBehandlung == ChargenBehandlung.Ja && (ArtikelPosition.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf || ArtikelPosition.ChargenNrVerw == ChargenNrVerw.Verkauf)) ||
							(ArtikelPosition.SerialBehandlung == SerialBehandlung.Ja && (ArtikelPosition.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf || ArtikelPosition.SerienNrVerw == SerienNrVerw.Verkauf))))
						{
							//#######Verkaufs-Charge/Serial######
							SNCN = true;
							// Each object contributes at most its own need. Example: need 4 with
							// accessible -3 adds 3, because the absolute value is used.
							SinnvollMenge += Math.Min(B0B.Menge, Math.Abs(akZugriffsMenge));
						}
						if (!(exists || exists)) Artikel.Add(B0B, akZugriffsMenge);
					}
				}
				foreach (ArtikelObjekt B_Artikel in Artikel.Keys)
				{
					akZugriffsMenge = Artikel[B_Artikel];

					if (WarnungenAnzeigen)
					{
						// Warnings are skipped for bill-of-materials positions with negative
						// accessible stock. Otherwise a warning is sent when accessible stock is
						// below the open quantity (Menge minus AbgerufeneMenge), with wording
						// chosen by the article's negative-stock-warning flag.
						if (!(ArtikelPosition.PositionsTyp == PositionsTyp.Stückliste && akZugriffsMenge < 0))
						{
							if (akZugriffsMenge < (ArtikelPosition.Menge - ArtikelPosition.AbgerufeneMenge))
							{
								Variante tArtikel = B_Artikel.Artikel;
								if (tArtikel.BasisArtikel.Negativbestandwarnung)
								{
									VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Der Lagerbestand des Artikels '{0}' ({1}) wird negativ", tArtikel.Bezeichnung, tArtikel.Artikelnummer));
								}
								else
								{
									VerweisManager.SendMessage(Sprachtools.Translate("Der Artikel '{0}' ({1}) hat ungenügenden Lagerbestand", tArtikel.Bezeichnung, tArtikel.Artikelnummer));
								}
							}
						}
					}
					// Die Stücklistenartikel könnten nicht nochmal aufgelistet enthalten sein (würde dann außerdem die Menge dieses Artikels zählen)
					if (ArtikelPosition.PositionsTyp == PositionsTyp.Stückliste)
					{						
						if (B_Artikel.Menge > 0)
						{
							// Scales accessible stock to position units and truncates. Example:
							// position 5, component needs 10, accessible 6 gives trunc(6/10*5) =
							// 3, so maxMenge becomes 3. The smallest value over all components
							// wins.
							decimal minKind = Math.Truncate(akZugriffsMenge / B_Artikel.Menge * ArtikelPosition.Menge);
							if (minKind < maxMenge) maxMenge = minKind;
						}
					}
					else if (ArtikelPosition.ChargenBehandlung != ChargenBehandlung.Ja || (ArtikelPosition.ChargenNrVerw != ChargenNrVerw.LagerPlusVerkauf && ArtikelPosition.ChargenNrVerw != ChargenNrVerw.Verkauf))
					{
						if (ArtikelPosition.SerialBehandlung != SerialBehandlung.Ja && ArtikelPosition.ChargenBehandlung != ChargenBehandlung.Ja && ArtikelPosition.ZeichnungsnummerBehandlung != ZeichnungsnummerBehandlung.Ja)
						{
							maxMenge = Math.Min(ArtikelPosition.Menge, akZugriffsMenge);
						}
						else
						{
							// When serial, batch or drawing number handling is on, the amount of
							// this storage place is taken, capped at the position quantity.
							maxMenge = Math.Min(ArtikelPosition.Menge, akZugriffsMenge);
						}
						return (maxMenge < 0) ? 0 : maxMenge;
					}
				}
				// Reached by bill-of-materials positions and by sales-side batch positions. When
				// SNCN is set, the result is the position quantity capped by SinnvollMenge.
				if (!SNCN)
				{
					return (maxMenge < 0) ? 0 : maxMenge;
				}
				else
				{
					return Math.Min(ArtikelPosition.Menge, SinnvollMenge);
				}
			}
		}


		#endregion


		/// <summary>
		/// Walks the predecessor chain starting with the position itself and returns the first
		/// position whose document is a main document or a return order. Positions without a
		/// document are passed over, and null is returned when the chain ends without a match.
		/// </summary>
		public static IArtikelPosition GetReferenzArtikelPosition(IArtikelPosition ArtikelPosition)
		{
			IArtikelPosition Position = ArtikelPosition;
			BelegTyp type;
			while (Position != null)
			{
				if (Position.Beleg != null)
				{
					type = Position.Beleg.BelegTyp;
					if (BelegTypen.IstHauptbeleg(type) || BelegTypen.IstRetoureauftrag(type))
					{
						return Position;
					}
				}
				Position = Position.VorgängerPosition;
			}
			return null;
		}

		/// <summary>
		/// Resets this position's stock plannings, and those of its follow-up positions, to
		/// quantity 0 for the listed document types. The planning type is derived from the position
		/// when none is given.
		/// </summary>
		public static void Lagerplanung_Nullen(IArtikelPosition Pos, LagerplanungsTyp LPTyp = null, int AlteStklstID = 0, decimal AlteMenge = 0)
		{
			BelegTyp BelegTyp = Pos.Beleg.BelegTyp;
			if (LPTyp == null)
			{
				bool dummy;
				LPTyp = LagerplanungsTyp.GetPlanungstyp(BelegTyp, Pos.Positionstyp, Pos.Menge, Pos.PositionReservieren, out dummy);
			}
			if (Pos.Stückliste != null)
			{
				// Zero means "not given", so the current bill-of-materials ID and quantity are
				// used. A caller passing a real old quantity of 0 therefore gets the current
				// quantity.
				if (AlteStklstID == 0)
					AlteStklstID = Pos.Stückliste.ID;
				if (AlteMenge == 0)
					AlteMenge = Pos.Menge;
			}
			if ((BelegTyp == BelegTyp.Angebot && Pos.PositionReservieren) || BelegTypen.IstRetoureauftrag(BelegTyp) || BelegTyp == BelegTyp.Lieferschein || BelegTyp == BelegTyp.Retoureauftrag || BelegTyp == BelegTyp.Retourelieferschein || BelegTyp == BelegTyp.Auftrag)
			{
				foreach (Lagerplanung LP in Pos.Lagerplanungen)
				{
					if (LP.WaWiBelegPosID == Pos.ID)
					{
						// Return and take-back plannings are touched only on return documents; all
						// other planning types are always touched.
						if (((LP.LagerplanungsTyp == LagerplanungsTyp.Rückgabe || LP.LagerplanungsTyp == LagerplanungsTyp.Rücknahme) && BelegTypen.IstRetourebeleg(BelegTyp)) || !(LP.LagerplanungsTyp == LagerplanungsTyp.Rückgabe || LP.LagerplanungsTyp == LagerplanungsTyp.Rücknahme))
						{
							if (Pos.Stückliste == null)
							{
								if (Pos.ArtikelID == LP.ArtikelID)
								{
									LP.Menge = 0;
									LP.LagerplanungsTyp = LPTyp;
								}
								else
								{
									// Delete receives the existing type, so it runs before the
									// article and type are replaced.
									LP.Delete(LP.LagerplanungsTyp);
									LP.ArtikelID = Pos.ArtikelID;
									LP.LagerplanungsTyp = LPTyp;
								}
							}
							else
							{
								// Bill-of-materials plannings are cleared only while the bill of
								// materials is unchanged, using the old quantity.
								if (Pos.Stückliste.ID == AlteStklstID)
								{
									(Pos as BasisArtikelPosition).LagerplanungLöschen2(AlteMenge);
								}
							}
						}
					}
				}
				BasisArtikelPosition p = Pos as BasisArtikelPosition;
				if (p == null)
				{
					// A position that is not a BasisArtikelPosition is treated as a follow-up
					// position, and its order position is used instead.
					p = (Pos as FolgeArtikelPosition).BestellungsPosition;
				}

				LagerplanungsTyp lpv = LPTyp;
				// Finde alle FolgeArtikelBelege zu dieser Position anhand der BasisPositionsID
				foreach (FolgeartikelBelegzuordnung FAB in FolgeartikelBelegzuordnung.GetFolgeartikelPositionen(p,true))
				{
					BasisArtikelPosition Beleg = FAB.Belegposition;
					lpv = LPTyp;
					// A follow-up position that does not reserve has its reserved plannings
					// recorded as Verfügt, so those are what get zeroed. Plannings of the negated
					// type are zeroed as well.
					if (LPTyp == LagerplanungsTyp.Reserviert && (FAB.Belegposition.PositionReservieren == false))
						lpv = LagerplanungsTyp.Verfügt;
					foreach (Lagerplanung LP in Beleg.Lagerplanungen)
					{
						if (LP.WaWiBelegPosID == Beleg.ID)
						{
							if (LP.LagerplanungsTyp == lpv || LP.LagerplanungsTyp == LPTyp.Negate())
							{
								LP.Menge = 0;
							}
						}
					}					
				}
			}
		}


		/// <summary>
		/// Returns the position quantity multiplied by the supplier article's purchase factor. A
		/// missing or non-positive factor counts as 1, and the sales-to-purchase flag uses the
		/// reciprocal. Example: quantity 12 with factor 4 gives 48, or 3 when the flag is set. The
		/// result is 0 when the position does not exist.
		/// </summary>
		public static decimal LoadStammartikelMenge(int BasisArtikelPositionID)
		{
			using (IDataReaderEx Stammartikel = DbConnection.Current.getResultReaderEx(
				"SELECT p.fpMenge,ekf.fpFaktorEkZuVk,IFNULL(ekf.bFaktorVkZuEk,0) AS bFaktorVkZuEk FROM bestellungartikelpositionen p " +
				"LEFT JOIN lieferantenartikelstamm las ON las.LieferantenartikelstammID=p.LieferantenartikelstammID " +
				"LEFT JOIN einkauffaktor ekf ON ekf.EkFaktorID=las.EkFaktorID " +
				"WHERE p.BestellungartikelpositionenID=" + BasisArtikelPositionID.ToString()))
			{
				if (Stammartikel.Read())
				{
					decimal faktor = Stammartikel.GetNullsafeDecimal("fpfaktorekzuvk");
					if (faktor <= 0)
						faktor = 1;
					else if (Stammartikel.GetBoolean("bFaktorVkZuEk")) faktor = 1 / faktor;
					return faktor * Stammartikel.GetDecimal("fpMenge");
				}
			}
			return 0;
		}
		/// <summary>
		/// Löscht alle Lagerplanungen der Position, deren Menge Null ist.
		/// </summary>
		/// <param name="LPTyp">Lagerplanungstyp für das Löschen; ist er null, wird er aus der Position ermittelt</param>
		public static void Null_Lagerplanungen_Löschen(IArtikelPosition Pos, LagerplanungsTyp LPTyp)
		{
			LagerplanungsTyp lpt = LPTyp;
			if (lpt == null)
			{
				bool dummy;
				lpt = LagerplanungsTyp.GetPlanungstyp(Pos.Beleg.BelegTyp, Pos.Positionstyp, Pos.Menge, Pos.PositionReservieren, out dummy);
			}

			// Runs from the last index down, so the loop stays valid even if Delete removes
			// entries from the list. Null entries are skipped.
			for(int i= Pos.Lagerplanungen.Count-1;i>=0;i--)
			{
				Lagerplanung LP = Pos.Lagerplanungen[i];
				if (LP != null)
				{
					if (LP.Menge == 0)
					{
						LP.Delete(lpt);
					}
				}
			}
		}

		/// <summary>
		/// Places an item object into a container object's remaining capacity. The result is true
		/// only when the whole quantity was placed. False means either nothing was done (null
		/// input, no container definition, no capacity left) or a remainder stays in
		/// artikelobjekt.Menge. Capacity comes from the first matching definition.
		/// </summary>
		public static bool PrüfeGebindeObjektVerteilungZusammenfassungMöglich(IArtikelPosition artikelposition, IPositionsEinzelObjekt artikelobjekt, IPositionsEinzelObjekt gebindeobjekt)
		{
			if (artikelposition == null || artikelobjekt == null || gebindeobjekt == null)
				return false;

			List<Gebindedefinition> defs = Gebindedefinition.GetGebindeDefinitionenArtikelGebindeArtikel(artikelposition.ArtikelID, gebindeobjekt.Artikel.ID, DbConnection.Current);
			if (defs.Count == 0)
				return false;

			Gebindedefinition def = defs[0];

			decimal verplant = GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(gebindeobjekt.BestellungArtikelObjektID);
			decimal verbleibend = def.Kapazität - verplant;
			if (verbleibend <= 0)
				return false;

			var zuordnungen = GebindeBestellungArtikelObjektZuordnung.GetZugeordneteArtikelZuordnungen(gebindeobjekt.BestellungArtikelObjektID, DbConnection.Current);
			foreach (GebindeBestellungArtikelObjektZuordnung verteilung in zuordnungen)
			{				
				// When an already assigned object of the position has the same identification
				// data, the quantity is merged into it. A full fit deletes the source object;
				// otherwise only the remaining capacity is moved.
				foreach (IPositionsEinzelObjekt eo in artikelposition.EinzelObjekte)
				{
					if (eo.BestellungArtikelObjektID == verteilung.BestellungArtikelObjektID && eo.EntsprichtIdentifikationsdaten(artikelobjekt))
					{
						if (artikelobjekt.Menge <= verbleibend)
						{
							eo.Menge += artikelobjekt.Menge;
							verteilung.Menge += artikelobjekt.Menge;
							verteilung.Save();

							artikelobjekt.Menge = 0;
							artikelobjekt.Delete();
							artikelposition.EinzelObjekte.Save();

							return true;
						}
						else
						{
							artikelobjekt.Menge -= verbleibend;
							verteilung.Menge += verbleibend;
							verteilung.Save();
							eo.Menge += verbleibend;							
							artikelposition.EinzelObjekte.Save();

							return false;
						}
					}
				}
			}

			// Without a matching object, a new assignment is created when the quantity fits.
			// Otherwise the object is split. Example: capacity 100, occupied 70, object 50 gives
			// remaining 30, so a copy with 30 is assigned and the original keeps 20.
			if (artikelobjekt.Menge <= verbleibend)
			{
				var neueZuordnung = new GebindeBestellungArtikelObjektZuordnung(DbConnection.Current)
				{
					BestellungGebindeObjektID = gebindeobjekt.BestellungArtikelObjektID,
					BestellungArtikelObjektID = artikelobjekt.BestellungArtikelObjektID,
					Menge = artikelobjekt.Menge
				};
				neueZuordnung.Save();
				return true;
			}
			else
			{
				var pos = (BasisArtikelPosition)artikelposition;
				PositionsEinzelObjekt pao = (PositionsEinzelObjekt)artikelobjekt;
				var neuesObjekt = new PositionsEinzelObjekt(pos, pao);
				neuesObjekt.Menge = verbleibend;
				// The split-off copy carries no labels per batch.
				neuesObjekt.EtikettenProCharge = 0;
				neuesObjekt.Save();

				var neueZuordnung = new GebindeBestellungArtikelObjektZuordnung(DbConnection.Current)
				{
					BestellungGebindeObjektID = gebindeobjekt.BestellungArtikelObjektID,
					BestellungArtikelObjektID = neuesObjekt.BestellungArtikelObjektID
				};

				artikelobjekt.Menge -= verbleibend;
				neueZuordnung.Menge += verbleibend;
				neueZuordnung.Save();			
				artikelposition.EinzelObjekte.Save();
				return false;
			}
		}

	}
}
