/*
 * Handles stock-side bookings for article variants: summing stock figures per store or storage
 * place, returning material to stock, transferring between places and building the position-object
 * chain along a document's predecessor positions. The return and transfer methods all follow the
 * same order: validate arguments, open a transaction, adjust place assignment and single stock
 * objects, book a Lagerbewegung with the current variant stock, then change the variant stock and
 * commit. Any exception rolls back and is rethrown, and the shared inventurmeldunganzeigen flag is
 * set in every outcome. The private helpers decide which serial, batch, drawing and date values
 * are copied between stock objects and position objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Daten;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner;
using WaWi.Stückliste;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
	public sealed partial class Lagerverwaltung
	{
		#region LagerInfo
		/// <summary>
		/// Sums stock figures over all unlocked storage places of the store given by
		/// Lagerplatz.Lager, or over the single place when LagerplatzSuche is true.
		/// </summary>
		public static LagerInfoMAC GetLagerInfo(int ArtikelID, LagerPlatz Lagerplatz, bool LagerplatzSuche = false)
		{
			// Without a place or a store there is nothing to filter by, so the article-wide
			// overload is used and its result converted.
			if (Lagerplatz == null || Lagerplatz.Lager == null)
			{
				return LagerInfo.KonvertiereZuLagerinfoMAC(GetLagerInfo(ArtikelID));
			}
			DbConnection DBConn = DbConnection.Current;

			// Column order in the result row: 0 Bestand, 1 Bestellt, 2 Verfügt, 3 Min, 4 Max, 5
			// Norm, 6 Reserviert, 7 RetoureEK, 8 RetoureVK, 9 InProduktion; rows in a locked area,
			// store or place are excluded from every sum.
			IList A = DBConn.getSingleRow_Raw("SELECT SUM(lv.fpBestand),SUM(fpBestellt),SUM(fpVerfuegt),SUM(fpMinbestand),SUM(fpMaxbestand),SUM(fpNormbestand),SUM(IFNULL(lv.fpReserviert,0)),SUM(IFNULL(lv.fpRetoureEK,0)),SUM(IFNULL(lv.fpRetoureVK,0)),SUM(IFNULL(lv.fpInProduktion,0)) FROM lagervariante lv JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID JOIN lagerort lo ON lo.lagerortid=lb.lagerortID WHERE lv.VariantenID=" + ArtikelID + " AND " + (!LagerplatzSuche ? "lb.LagerOrtID=" + Lagerplatz.Lager.ID : "lp.LagerplatzID=" + Lagerplatz.ID) + " AND lb.bBereichsperre=0 AND lo.bLagerSperre=0 AND lp.bLagerplatzSperre = 0 GROUP BY lv.VariantenID");
			LagerInfoMAC Result = new LagerInfoMAC();
			// No matching row leaves every figure of the new LagerInfoMAC at its default value.
			if (A != null)
			{
				Result.Min = Convert.ToDecimal(A[3]);
				Result.Max = Convert.ToDecimal(A[4]);
				Result.Norm = Convert.ToDecimal(A[5]);
				Result.Bestand = Convert.ToDecimal(A[0]);
				Result.Verfügt = Convert.ToDecimal(A[2]);
				Result.Bestellt = Convert.ToDecimal(A[1]);
				Result.Reserviert = Convert.ToDecimal(A[6]);
				Result.Rückgabe = Convert.ToDecimal(A[7]);
				Result.Rücknahme = Convert.ToDecimal(A[8]);
				// The tenth column is read only if the row actually has it.
				if (A.Count > 9)
				{
					Result.InProduktion = Convert.ToDecimal(A[9]);
				}
				// The hypothetical stock starts equal to the real stock.
				Result.BestandHypothetisch = Result.Bestand;
			}
			return Result;
		}
		#endregion


		#region Hilfscheiterhaufen_
		private static LagerVariante GetLagerVariante(LagerPlatz Lagerplatz, Variante Artikel)
		{
			// A missing row gives a LagerVariante built from the article and place; an existing
			// row is loaded by its LagerVarianteID.
			object A = DbConnection.Current.getScalar("SELECT LagerVarianteID FROM lagervariante WHERE VariantenID=" + Artikel.VariantenID + " AND LagerplatzID=" + Lagerplatz.ID);
			return A == null ? new LagerVariante(Artikel, Lagerplatz) : new LagerVariante(Artikel, Convert.ToInt32(A));
		}

		/// <summary>
		/// Creates a single stock object with the given quantity and purchase price, stamps the
		/// purchase date with the database server time and saves it before returning it.
		/// </summary>
		private static LagerEinzelobjekt LagereinzelobjektErzeugen(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge, string Serial, string Charge, string Zeichnungsnummer, string Version, decimal EKP, int EtikettenProCharge)
		{
			LagerEinzelobjekt Result = new LagerEinzelobjekt(Artikel, LagerPlatz, Menge, EKP);
			{
				Result.Serial = Serial;
				Result.Charge = Charge;
				Result.EtikettenProCharge = EtikettenProCharge;
				Result.EinkaufsDatum = DbConnection.Current.GetDateTime();
				Result.Zeichnungsnummer = Zeichnungsnummer;
				Result.Version = Version;
			}
			Result.Save();
			return Result;
		}

		//Hilfsfunktionen zum Sortieren der Einzelobjekte mit Hilfe von IList.sort .
		private static int LEO_MengenSorter_ASC(LagerEinzelobjekt A, LagerEinzelobjekt B)
		{
			// Larger Menge sorts first: for quantities 5 and 3 the comparer returns -1, so 5 comes
			// before 3.
			return A.Menge.Equals(B.Menge) ? 0 : (A.Menge < B.Menge ? 1 : -1);
		}
		//Hilfsfunktionen zum Sortieren der Einzelobjekte mit Hilfe von IList.sort .
		private static int LEO_MengenSorter_DESC(LagerEinzelobjekt A, LagerEinzelobjekt B)
		{
			// Smaller Menge sorts first: for quantities 5 and 3 the comparer returns 1, so 3 comes
			// before 5.
			return A.Menge.Equals(B.Menge) ? 0 : (A.Menge > B.Menge ? 1 : -1);
		}

		private static bool LEO_SN_Suche(DbConnection DBConn, int ArtikelID, string SN, string CN, bool PosMenge)
		{
			// True when a single stock object of this article with the given serial and batch
			// exists whose quantity is positive (PosMenge true) or negative (PosMenge false); a
			// null serial or batch is compared as an empty string.
			return DBConn.getScalar("SELECT LagerObjektID FROM lagereinzelobjekte WHERE fpMenge" + (PosMenge ? ">0" : "<0") + " AND VariantenID = " + ArtikelID + " AND aSeriennummer=" + DbTools.ValueToDBValue(SN ?? "") + " AND aChargennummer=" + DbTools.ValueToDBValue(CN ?? "")) != null;
		}
		#endregion


		#region MaterialRückgabe
		/// <summary>Methode für die Rückläufer.
		/// </summary>
		public static void MaterialRückgabe(ArtikelObjekt AO, Bewegungsobjekt BO, decimal Menge, int GebindeID, ZephirDate MHD)
		{
			// Articles without stock keeping are left untouched, with no booking and no
			// transaction.
			if (AO.Artikel.BasisArtikel.Bestandführung == false)
			{
				return;
			}

			// Both checks run before the transaction opens, so an invalid article, stock object or
			// quantity throws before anything is written.
			CheckNummernpflichtigeLeo(AO.Artikel, AO.LagerObjekt);
			LagerVariante LV = CheckEinlagernArguments(AO.Artikel, AO.LagerPlatz, Menge, BO);

			DbConnection DBConn = DbConnection.Current;
			IDbTransaction trans = null;

			try
			{
				trans = DBConn.BeginTransaction_OBSOLETE();

				// With place management, a non-default place is assigned to the article and its
				// storage area saved.
				if (AO.Artikel.BasisArtikel.LagerplatzFührung && !AO.LagerPlatz.IsDefault)
				{
					AO.LagerPlatz.Artikel = AO.Artikel;
					AO.LagerPlatz.LagerBereich.Save();
				}

				//Serien-Art sind im 'Lagereinzelobjekt'
				if (!AO.Artikel.NummernverwaltungInLager)
				{
					// Here the stock object must be a LagerEinzelobjekt; its quantity is increased
					// by the returned amount.
					LagerEinzelobjekt Leo = (LagerEinzelobjekt)AO.LagerObjekt;
					Leo.Menge += Menge;
					Leo.SetNullMengeSperrFlag(true);
					// Liegt der Artikel im Konsiglager?
					// Dann wird das Konsignation.Verbrauchsobjekt reduziert.
					LagerPlatz ConsiLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
					// When the object sits on the default supplier-consignment place, the matching
					// consumption record shrinks by the returned amount, e.g. 10 minus 4 leaves 6;
					// if nothing would remain, the record is deleted.
					if (Leo.LagerplatzID == ConsiLagerPlatz.ID)
					{
						Verbrauchsobjekte vo = new Verbrauchsobjekte(Leo.EinkaufsBelegID, Leo.EinkaufpositionID);
						if (vo.Menge - Menge == 0M)
						{
							vo.löschen();
						}
						else
						{
							vo.aktualisierenMenge(vo.Menge - Menge);
						}
					}

					Leo.Save();
				}

				string Serial;
				string Charge;
				string Zeichnungsnummer;
				string Version;
				int EtikettenProCharge;

				NummernNurImLager(AO.Artikel, AO.LagerObjekt, out Serial, out Charge, out Zeichnungsnummer, out Version, out EtikettenProCharge);

				Gebinde G_AB = Gebinde.LadenMitGebindeID(GebindeID);
				// The movement is booked with the variant stock as it was before this return,
				// which is only raised afterwards by BestandAnpassen.
				Lagerbewegung.LagerBewegungBuchen(DBConn, Menge, LV.Bestand, AO.LagerPlatz, BO, AO.Artikel, Serial, Charge, Zeichnungsnummer, Version, G_AB == null ? "" : G_AB.Gebindenummer, true, MHD);
				LV.BestandAnpassen(Menge);

				trans.Commit();
			}
			catch (Exception)
			{
				if (trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
			finally
			{
				// Runs after commit as well as after rollback.
				inventurmeldunganzeigen = true;
			}
		}
		#endregion


		#region Message Methoden_
		//VALIDIERUNG LAGERBESTAND
		private static void Message_Negativbestand(Variante Artikel, LagerPlatz Lagerplatz, decimal Menge)
		{
			int LagerplatzID = Lagerplatz.ID;
			decimal Bestand = 0;

			// Only the variant on the same place is used; if none matches, Bestand stays 0 and no
			// warning is sent.
			foreach (LagerVariante LV in Artikel.LagerVarianten)
			{
				if (LV.LagerPlatz.ID == LagerplatzID)
				{
					// Example: stock 2 and quantity 5 give -3, which is shown in the message.
					Bestand = LV.Bestand - Menge;
					break;
				}
			}
			if (Bestand < 0)
			{
				// Placeholders: {0} article number, {1} description, {2} full place name, {3}
				// resulting stock.
				VerweisManager.SendMessage(Sprachtools.Translate("Der Bestand im Lager '{2}' ist negativ." +
																 "\r\n\r\n" +
																 "  Artikel-Nr.: {0}" +
																 "\r\n" +
																 "  Artikel-Bez.: {1}" +
																 "\r\n" +
																 "  Bestand: {3}", Artikel.Nummer, Artikel.Bezeichnung, Lagerplatz.FullName, Bestand), Sprachtools.S_Achtung, MessageType.Warning, output: MessageOutput.Both);
			}
		}
		#endregion


		#region NummernNurImLager
		/// <summary>
		/// Decides which identifying values of a stock object go into a stock movement, depending
		/// on how the base article manages each number.
		/// </summary>
		private static void NummernNurImLager(Variante Artikel, ILagerObjekt LagerObjekt, out string Serial, out string Charge, out string Zeichnungsnummer, out string Version, out int EtikettenProCharge)
		{
			Basisartikel BAS = Artikel == null ? null : Artikel.BasisArtikel;
			// Without a stock object every text value is empty and the labels-per-batch count is
			// 0.
			if (LagerObjekt == null)
			{
				Serial = "";
				Charge = "";
				EtikettenProCharge = 0;
				Zeichnungsnummer = "";
				Version = "";
				return;
			}

			// Without a base article the stock object's values are taken unchanged.
			if (BAS == null)
			{
				Serial = LagerObjekt.Serial;
				Charge = LagerObjekt.Charge;
				EtikettenProCharge = LagerObjekt.EtikettenProCharge;
				Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
				Version = LagerObjekt.Version;
			}
			else
			{
				// The serial is taken when the article manages serials in stock and sales, or when
				// the object already carries one (even if empty); otherwise it is blanked.
				Serial = BAS.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf || LagerObjekt.Serial != null ? LagerObjekt.Serial : "";
				Charge = BAS.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf || LagerObjekt.Charge != null ? LagerObjekt.Charge : "";
				EtikettenProCharge = BAS.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf || LagerObjekt.Charge != null ? LagerObjekt.EtikettenProCharge : 0;
				// Drawing number and version are taken or blanked together.
				if (BAS.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf || !string.IsNullOrEmpty(BAS.Zeichnungsnummer) || LagerObjekt.Zeichnungsnummer != null || LagerObjekt.Version != null)
				{
					Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
					Version = LagerObjekt.Version;
				}
				else
				{
					Zeichnungsnummer = "";
					Version = "";
				}
			}

			// Only non-empty values are trimmed, so null values stay null.
			if (!string.IsNullOrEmpty(Serial))
			{
				Serial = Serial.Trim();
			}
			if (!string.IsNullOrEmpty(Charge))
			{
				Charge = Charge.Trim();
			}
			if (!string.IsNullOrEmpty(Version))
			{
				Version = Version.Trim();
			}
			if (!string.IsNullOrEmpty(Zeichnungsnummer))
			{
				Zeichnungsnummer = Zeichnungsnummer.Trim();
			}
		}
		#endregion

		#region NummernobjektEinlagern_MRP_VK
		/// <summary>Methode für die PPS_ARtikel
		/// </summary>
		public static void NummernobjektRückgabe_PPS(ArtikelObjekt AO, Bewegungsobjekt Bewegungsobjekt, ZephirDate MHD)
		{
			// Same early exit as MaterialRückgabe: without stock keeping nothing is booked.
			if (AO.Artikel.BasisArtikel.Bestandführung == false)
			{
				return;
			}

			// The quantity comes from the article object itself, not from a parameter.
			decimal Menge = AO.Menge;
			//Prüft die Parameter
			CheckNummernpflichtigeLeo(AO.Artikel, AO.LagerObjekt);
			LagerVariante LV = CheckEinlagernArguments(AO.Artikel, AO.LagerPlatz, Menge, Bewegungsobjekt);

			DbConnection DBConn = DbConnection.Current;
			IDbTransaction trans = null;

			try
			{
				trans = DBConn.BeginTransaction_OBSOLETE();

				//Wenn nicht mehr im Standartlager bearbeitet wird, muss der Platz aktualisiert werden.
				if (AO.Artikel.BasisArtikel.LagerplatzFührung && !AO.LagerPlatz.IsDefault)
				{
					AO.LagerPlatz.Artikel = AO.Artikel;
					AO.LagerPlatz.LagerBereich.Save();
				}

				string Serial;
				string Charge;
				string Zeichnungsnummer;
				string Version;
				int EtikettenProCharge;

				NummernNurImLager(AO.Artikel, AO.LagerObjekt, out Serial, out Charge, out Zeichnungsnummer, out Version, out EtikettenProCharge);
				// The booking carries only serial and batch; drawing number, version and Gebinde
				// are passed as empty strings.
				Lagerbewegung.LagerBewegungBuchen(DBConn, Menge, LV.Bestand, AO.LagerPlatz, Bewegungsobjekt, AO.Artikel, Serial, Charge, "", "", "", true, MHD);

				// Stock is adjusted after booking so the movement records the stock before the
				// return.
				LV.BestandAnpassen(Menge);

				trans.Commit();
			}
			catch (Exception)
			{
				if (trans != null)
				{
					trans.Rollback();
				}
				throw;
			}
			finally
			{
				inventurmeldunganzeigen = true;
			}
		}
		#endregion



		#region ObjektGeneratoren
		/// <summary>
		/// Creates position objects along the chain from the root position to
		/// Bewegungsobjekt.ArtPos so each position in the document chain gets an object for Menge.
		/// </summary>
		private static void ObjektGenerator(Bewegungsobjekt Bewegungsobjekt, LagerEinzelobjekt Leo, decimal Menge, bool Einlagern)
		{
			FolgeArtikelPosition ElternPosition;
			IPositionsEinzelObjekt OBJ;
			IArtikelPosition VorgängerPosition = Bewegungsobjekt.ArtPos;
			Stack<FolgeArtikelPosition> KindPositionen = new Stack<FolgeArtikelPosition>();

			// Zero is accepted; only negative quantities are rejected.
			if (Menge < 0)
			{
				throw new ApplicationException("Es wurde eine negative Menge an die Methode 'LagerModul.Lagerverwaltung.ObjektGenerator' übergeben.");
			}

			int ErzeugteObjekte = 0;

			// At most two passes: if the first creates nothing, the stack is cleared and the chain
			// is rebuilt once more.
			for (int g = 0; g < 2; g++)
			{
				VorgängerPosition = Bewegungsobjekt.ArtPos;
				// Pushes the current position and each predecessor except the root, so the top of
				// the stack is the position right after the root and the bottom is ArtPos.
				while (VorgängerPosition.VorgängerPosition != null)
				{
					KindPositionen.Push(VorgängerPosition as FolgeArtikelPosition);
					VorgängerPosition = VorgängerPosition.VorgängerPosition;
				}
				// Abbruch der Methode, da der nächste und letzte Schritt übersprungen werden muss.
				if (VorgängerPosition is BasisArtikelPosition == false)
				{
					return;
				}
				// On the first pass, chains with more than one follow-up position take the
				// distributing branch even when not storing in.
				bool SpecialTreatment = KindPositionen.Count > 1 && g == 0;
				if (Einlagern || SpecialTreatment)
				{
					FolgeArtikelPosition KP = null;
					ElternPosition = null;
					bool First = true;
					while (KindPositionen.Count > 0)
					{
						// While still at the start, follow-up positions that already have objects
						// are popped and skipped, so new objects start below the last filled
						// position.
						if (First)
						{
							KP = KindPositionen.Peek();
							if (KP.EinzelObjekte != null && KP.EinzelObjekte.Count > 0)
							{
								ElternPosition = KindPositionen.Pop();
								continue;
							}
						}
						if (ElternPosition != null)
						{
							VorgängerPosition = ElternPosition;
						}
						// A position without objects first gets one PositionsEinzelObjekt for the
						// whole quantity, filled from the stock object.
						if (VorgängerPosition.EinzelObjekte == null || VorgängerPosition.EinzelObjekte.Count == 0)
						{
							OBJ = new PositionsEinzelObjekt(VorgängerPosition);
							OBJ.Menge = Menge;
							SetFPOData(OBJ, false, Leo);
							OBJ.Save();
							ErzeugteObjekte++;
						}
						ElternPosition = KindPositionen.Pop();
						if (ElternPosition != null)
						{
							First = false;
							decimal Rest = Menge;
							// Splits Menge over the predecessor's objects in order: with Menge 5
							// and objects of 3 and 4, the follow-up objects get 3 and 2.
							foreach (IPositionsEinzelObjekt VorgängerObjekt in VorgängerPosition.EinzelObjekte)
							{
								OBJ = new FolgePositionsObjekt(ElternPosition, VorgängerObjekt);
								if (VorgängerObjekt.Menge <= Rest)
								{
									OBJ.Menge = VorgängerObjekt.Menge;
									Rest -= VorgängerObjekt.Menge;
								}
								else
								{
									OBJ.Menge = Rest;
									Rest = 0;
								}
								OBJ.Save();
								ErzeugteObjekte++;
								if (Rest == 0)
								{
									break;
								}
							}
						}
					}
				}
				else
				{
					// The simple path creates one root object and then one follow-up object per
					// child, each linked to the object before it and carrying the full quantity.
					OBJ = new PositionsEinzelObjekt(VorgängerPosition);
					OBJ.Menge = Menge;
					SetFPOData(OBJ, false, Leo);
					OBJ.Save();
					ErzeugteObjekte++;
					while (KindPositionen.Count > 0)
					{
						ElternPosition = KindPositionen.Pop();
						if (ElternPosition != null)
						{
							OBJ = new FolgePositionsObjekt(ElternPosition, OBJ);
							OBJ.Menge = Menge;
							OBJ.Save();
							ErzeugteObjekte++;
						}
					}
				}
				if (ErzeugteObjekte == 0)
				{
					KindPositionen.Clear();
				}
				else
				{
					break;
				}
			}
		}
		#endregion

		#region SetObjectData_
		// 25.06.10 Das IPositionsEinzelObjekt gibt es auch im Warenausgang ohne IFPE (Artikel mit PPS_Fertigung) SN_Anforderung
		private static void SetFPOData(ILagerObjekt LagerObjekt, bool Save, LagerEinzelobjekt Leo)
		{
			// Copies dates, manufacturer, supplier and purchase price from the stock object to the
			// position object that holds this data.
			if (LagerObjekt == null)
			{
				return;
			}

			ILagerObjektEx FPO = null;

			// For a follow-up object the VorgängerObjekt chain is walked until a
			// PositionsEinzelObjekt is found; that one receives the values.
			if (LagerObjekt is FolgePositionsObjekt)
			{
				ILagerObjekt Parent = LagerObjekt;
				do
				{
					Parent = (Parent as FolgePositionsObjekt).VorgängerObjekt;
				}
				while (Parent != null && !(Parent is PositionsEinzelObjekt));
				FPO = Parent as PositionsEinzelObjekt;
			}
			else if (LagerObjekt is PositionsEinzelObjekt)
			{
				FPO = LagerObjekt as PositionsEinzelObjekt;
			}
			else if (LagerObjekt is SingleObject)
			{
				FPO = LagerObjekt as SingleObject;
			}
			// Any other object type, or a chain without a PositionsEinzelObjekt, is left
			// unchanged.
			if (FPO == null)
			{
				return;
			}

			bool Update = false;
			if (FPO.HerstellungsDatum != Leo.HerstellungsDatum)
			{
				FPO.HerstellungsDatum = Leo.HerstellungsDatum;
				Update = true;
			}
			if (FPO.MHD != Leo.MHD)
			{
				FPO.MHD = Leo.MHD;
				Update = true;
			}
			if (FPO.EinkaufsDatum != Leo.EinkaufsDatum)
			{
				FPO.EinkaufsDatum = Leo.EinkaufsDatum;
				Update = true;
			}
			if (FPO.VerfallsDatum != Leo.VerfallsDatum)
			{
				FPO.VerfallsDatum = Leo.VerfallsDatum;
				Update = true;
			}
			if (FPO.HerstellerID != Leo.HerstellerID)
			{
				FPO.HerstellerID = Leo.HerstellerID;
				Update = true;
			}
			if (FPO.LieferantID != Leo.LieferantID)
			{
				FPO.LieferantID = Leo.LieferantID;
				Update = true;
			}
			if (FPO.EKP != Leo.EKP)
			{
				FPO.EKP = Leo.EKP;
				Update = true;
			}
			//LeoSN setzen wenn Bewegungen rückgängig gemacht werden
			if (Leo.ID == -135243545)
			{
				if (FPO.Charge != Leo.Charge)
				{
					FPO.Charge = Leo.Charge;
					FPO.EtikettenProCharge = Leo.EtikettenProCharge;
					Update = true;
				}
				if (FPO.Serial != Leo.Serial)
				{
					FPO.Serial = Leo.Serial;
					Update = true;
				}
				if (FPO.Version != Leo.Version)
				{
					FPO.Version = Leo.Version;
					Update = true;
				}
				if (FPO.Zeichnungsnummer != Leo.Zeichnungsnummer)
				{
					FPO.Zeichnungsnummer = Leo.Zeichnungsnummer;
					Update = true;
				}
			}
			// Saving happens only if the caller asked for it and a value actually changed.
			if (Update && Save)
			{
				FPO.Save();
			}
		}

		/// <summary>
		/// Copies identifying numbers from LagerObjekt into LEO; Modus 1 additionally copies dates,
		/// partners, price and texts.
		/// </summary>
		private static void SetObjectData(Variante Artikel, ILagerObjekt LagerObjekt, bool Save, int Modus, ref LagerEinzelobjekt LEO)
		{
			bool Update = false;
			Basisartikel BAS = Artikel.BasisArtikel;
			// A deleted LEO or a missing source object gets no number changes; in Modus 1 only the
			// manufacturer of the base article is set.
			if (LEO.Gelöscht || LagerObjekt == null)
			{
				if (Modus == 1)
				{
					LEO.HerstellerID = BAS.HerstellerID;
				}
				return;
			}

			// The comparison relies on the numeric order of the enum: only modes above Verkauf
			// copy the serial.
			if ((int)BAS.SerienNrVerw > (int)SerienNrVerw.Verkauf && LEO.Serial != LagerObjekt.Serial)
			{
				LEO.Serial = LagerObjekt.Serial;
				Update = true;
			}
			if ((int)BAS.ChargenNrVerw > (int)ChargenNrVerw.Verkauf && LEO.Charge != LagerObjekt.Charge)
			{
				LEO.Charge = LagerObjekt.Charge;
				LEO.EtikettenProCharge = LagerObjekt.EtikettenProCharge;
				Update = true;
			}
			// A drawing number on the base article is enough to copy version and drawing number,
			// whatever the management mode.
			if ((int)BAS.ZeichnungsNrVerw > (int)ZeichnungsNrVerw.Verkauf || !string.IsNullOrEmpty(BAS.Zeichnungsnummer))
			{
				if (LEO.Version != LagerObjekt.Version || LEO.Zeichnungsnummer != LagerObjekt.Zeichnungsnummer)
				{
					LEO.Version = LagerObjekt.Version;
					LEO.Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
					Update = true;
				}
			}
			// Modus 1 always marks the object as changed, even if every copied value is equal.
			if (Modus == 1) //AssimRückext
			{
				LEO.EinkaufsDatum = LagerObjekt.EinkaufsDatum;
				LEO.HerstellungsDatum = LagerObjekt.HerstellungsDatum;
				LEO.MHD = LagerObjekt.MHD;
				LEO.VerfallsDatum = LagerObjekt.VerfallsDatum;
				LEO.LieferantID = LagerObjekt.LieferantID;
				LEO.HerstellerID = LagerObjekt.HerstellerID;
				LEO.VerkaufskonsignationskundeID = LagerObjekt.VerkaufskonsignationskundeID;
				LEO.EKP = LagerObjekt.EKP;
				LEO.Bemerkungen = LagerObjekt.Bemerkungen;
				LEO.Bezeichnung = LagerObjekt.Bezeichnung;
				Update = true;
			}
			if (Update && Save)
			{
				LEO.Save();
			}
		}
		#endregion

		#region Um_lagern
		public static int Um_lagern_AO(ArtikelObjekt AO, EinkaufDaten EinkaufDaten, Bewegungsobjekt Bewegungsobjekt, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner,
									   Option Option, ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
		{
			// Uses LEOTyp.Bestand as the stock object type.
			return Um_lagern_AO(AO, EinkaufDaten, Bewegungsobjekt, Geschäftspartner, Option, LEOTyp.Bestand, MHD, LHS, Kardex);
		}

		/// <summary>
		/// Works out source and destination places for a transfer or its reversal and passes them
		/// to Aus_Um_lagern, whose integer result is returned.
		/// </summary>
		public static int Um_lagern_AO(ArtikelObjekt AO, EinkaufDaten EinkaufDaten, Bewegungsobjekt Bewegungsobjekt, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner,
									   Option Option, LEOTyp LeoTyp, ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
		{
			LagerPlatz AusLagerplatz;
			LagerPlatz EinLagerplatz;
			// Without a position object, a reversal simply swaps origin and current place.
			if (AO.LagerObjekt == null || !(AO.LagerObjekt is IPositionsEinzelObjekt_Ex))
			{
				if (Option == Option.Rückgängig)
				{
					AusLagerplatz = AO.LagerPlatz;
					EinLagerplatz = AO.UrsprungsLagerPlatz;
				}
				else
				{
					AusLagerplatz = AO.UrsprungsLagerPlatz;
					EinLagerplatz = AO.LagerPlatz;
				}
			}
			else
			{
				IPositionsEinzelObjekt_Ex PEO = AO.LagerObjekt as IPositionsEinzelObjekt_Ex;
				IArtikelPosition VorgängerPos = Bewegungsobjekt.ArtPos.VorgängerPosition;
				// Beleg1 is the position two steps back from the current position; its document
				// type decides whether a production origin applies.
				IArtikelPosition Beleg1 = VorgängerPos == null ? null : VorgängerPos.VorgängerPosition;
				BelegTyp Beleg1Typ = Beleg1 == null ? default(BelegTyp) : Beleg1.Beleg.BelegTyp;
				if (Option == Option.Rückgängig)
				{
					AusLagerplatz = AO.LagerPlatz;

					// When goods-in is the origin, a reversal returns stock to the goods-in place;
					// the same happens after production, otherwise it goes back to the predecessor
					// position's place.
					if (AO.UrsprungsLagerPlatz == LagerManager.GetWareneingangsLagerDefaultPlatz() && AO.LagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager))
					{
						EinLagerplatz = AO.UrsprungsLagerPlatz;
					}
					else if (AO.UrsprungsLagerPlatz == LagerManager.GetWareneingangsLagerDefaultPlatz() || Beleg1Typ == BelegTyp.Fertigung)
					{
						EinLagerplatz = AO.UrsprungsLagerPlatz;
					}
					else
					{
						EinLagerplatz = PEO.LagerplatzVgPos;
					}
				}
				else
				{
					if (AO.UrsprungsLagerPlatz == LagerManager.GetWareneingangsLagerDefaultPlatz() && AO.LagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager))
					{
						AusLagerplatz = AO.UrsprungsLagerPlatz;
					}
					else if (AO.UrsprungsLagerPlatz == LagerManager.GetWareneingangsLagerDefaultPlatz() || Beleg1Typ == BelegTyp.Fertigung)
					{
						// From goods-in or production, stock leaves the origin place only when the
						// target is the default goods-out place; otherwise it leaves the
						// predecessor position's place.
						AusLagerplatz = AO.LagerPlatz == LagerManager.GetWarenausgangsLagerDefaultPlatz() ? AO.UrsprungsLagerPlatz : PEO.LagerplatzVgPos;
					}
					else
					{
						AusLagerplatz = PEO.LagerplatzVgPos;
					}
					// A target store from the order position replaces the current place only when
					// the current place is the default chaotic-store place.
					EinLagerplatz = Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && AO.LagerPlatz == LagerManager.GetChaotischesLagerDefaultPlatz() ? Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager : AO.LagerPlatz;
				}
			}
			// Without planning data the position type is Artikel; the accumulated purchase price
			// of the withdrawal is written back into the article object.
			return Aus_Um_lagern(AO.Artikel, AusLagerplatz, EinLagerplatz, AO.LagerObjekt, EinkaufDaten, AO.LagerplanungsObjekt == null ? PositionsTyp.Artikel : AO.LagerplanungsObjekt.Positionstyp, Bewegungsobjekt, AO.Menge, Geschäftspartner, Option, out AO.KummulierterEKPentnahme, LeoTyp, false, false, MHD, LHS, Kardex);
		}
		#endregion


		#region Update von bestimmten Artikeln
		public static void UpdateBelegeLieferbarkeit(Variante Artikel)
		{
			// Forwards with no document, so only the article limits the update.
			UpdateBelegeLieferbarkeit(null, Artikel);
		}

		public static void UpdateBelegeLieferbarkeit(IBeleg Beleg)
		{
			// Forwards with no article, so only the document limits the update.
			UpdateBelegeLieferbarkeit(Beleg, null);
		}
		#endregion
	}
}
