/*
 * Books quantities for a production-order position. It records reported good, scrap, excess and
 * rework quantities, checks whether a deleted position still holds stock objects, returns numbered
 * stock objects to the position, and books the finished product out with stock planning.
 * MengenMelden first rebalances good against excess quantity through
 * ModifiziereGutmengeMehrabeitWennNötig. It then writes history entries, triggers automatic
 * withdrawal and updates IstMenge, IstMehrmenge, IstAusschuss and Nacharbeit. ProduktAuslagern
 * runs all its bookings in one database transaction and returns an error text instead of throwing.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Enum;
using PPS.Fertigungsaufträge.Fremdleistung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Serials;
using WaWi.Geschäftspartner;
using WaWi.ImportExport.Kardex;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
 
namespace PPS.Fertigungsaufträge
{
	public partial class FertigungsauftragPosition : IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
	{
		public void MengenMelden(WertEinheit Zurückgemeldet, WertEinheit Ausschuss, WertEinheit Mehrmenge, WertEinheit Nacharbeit, Arbeitskraft Arbeitskraft, Maschine Maschine, int AGID)
		{
			// When all four reported values are zero, nothing happens: no history entry, no stock
			// movement and no counter change.
			if (Zurückgemeldet.Wert == 0m && Ausschuss.Wert == 0m && Mehrmenge.Wert == 0m && Nacharbeit.Wert == 0m)
				return;
			// Scrap is part of the reported quantity, so good = reported − scrap; reporting 10
			// with 2 scrap gives 8.
			var gutmenge = Zurückgemeldet - Ausschuss;
			var mehrmenge = Mehrmenge;
			checkPositiveWerte(Nacharbeit, Ausschuss, gutmenge, mehrmenge);
			WertEinheit[] GmUndMa = new WertEinheit[2];
			GmUndMa[0] = gutmenge;
			GmUndMa[1] = mehrmenge;
			// The good and excess values travel through a two-element array (index 0 good, 1
			// excess) so the helper can shift quantity between them.
			GmUndMa = ModifiziereGutmengeMehrabeitWennNötig(GmUndMa);
			gutmenge = GmUndMa[0];
			mehrmenge = GmUndMa[1];
			// Uses the good quantity after rebalancing, so any part moved to excess is not counted
			// here.
			var gemeldeteMenge = gutmenge + Ausschuss;
			// Seeded with actual plus excess quantity; each following block adds its amount to
			// Gutmenge before writing its history entry.
			var gwIstmengen = new GutmengenWrapper(SollGesamtmenge, IstMenge + IstMehrmenge);
			if (gemeldeteMenge.Wert != 0)
			{
				gwIstmengen.Gutmenge += Zurückgemeldet;
				HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Mengenerfassung, gemeldeteMenge, SollGesamtmenge, gwIstmengen.Istmenge);
			}
			if (mehrmenge.Wert != 0)
			{
				gwIstmengen.Gutmenge += mehrmenge;
				// The running value for this entry is computed directly from IstMenge rather than
				// taken from the wrapper.
				HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Mehrarbeit, mehrmenge, SollGesamtmenge, IstMenge + gemeldeteMenge + mehrmenge);
			}
			if (Ausschuss.Wert != 0)
			{
				gwIstmengen.Gutmenge += Ausschuss;
				// Only the scrap entry also receives the operation ID and the extra arguments.
				HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Ausschuss, Ausschuss, SollGesamtmenge, IstMenge + gemeldeteMenge + mehrmenge - Ausschuss, AGID, 1, true);
			}
			if (Nacharbeit.Wert != 0)
			{
				HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Nacharbeit, Nacharbeit, SollGesamtmenge, IstMenge + gemeldeteMenge + mehrmenge - Ausschuss);
			}
			// Total passed to automatic withdrawal, e.g. good 8 + scrap 2 + excess 0 = 10.
			var tmpZurückgemeldet = gutmenge + Ausschuss + mehrmenge;
			if (tmpZurückgemeldet.Wert != 0)
			{
				// The cache flag is saved and set for the withdrawal; the finally block restores
				// it even if AutoAuslagernBeiBDE throws.
				bool tmp = Variante.CacheDataFromDB;
				try
				{
					Variante.CacheDataFromDB = true;
					AutoAuslagernBeiBDE(tmpZurückgemeldet, false, true, 0, null);
				}
				finally
				{
					Variante.CacheDataFromDB = tmp;
				}
			}
			// For an external-service position whose order is not closed, the whole report goes
			// into IstMehrmenge and IstMenge is left unchanged.
			if (Fremdleistung != null && Auftrag.Status != FertigungsauftragStatus.Abgeschlossen)
				IstMehrmenge += gutmenge + mehrmenge + Ausschuss;
			else
			{
				IstMehrmenge += mehrmenge;
				IstMenge += gutmenge;
			}
			// Scrap and rework accumulate in both branches.
			IstAusschuss += Ausschuss;
			this.Nacharbeit += Nacharbeit;
			SpeichereFertigungsauftragAusschuss(Ausschuss);
 
			// Only the order's last position passes its quantities on via HauptposMengenSetzen.
			if (ID == Auftrag.LetztePosition.ID)
				HauptposMengenSetzen();
		}
 
		/// <summary>
		/// Applies three corrections in order, and each one sees the result of the one before.
		/// Quantity beyond the target moves to excess. Reported excess then fills a remaining
		/// shortfall. A negative good quantity is then offset against existing actual excess.
		/// </summary>
		private WertEinheit[] ModifiziereGutmengeMehrabeitWennNötig(WertEinheit[] GmUndMa)
		{
			WertEinheit Gutmenge = GmUndMa[0];
			WertEinheit Mehrmenge = GmUndMa[1];
			// Example: target 100, actual 95, good 8 gives 3 over target, so good becomes 5 and
			// excess grows by 3.
			var hilfsMenge = Gutmenge + IstMenge - SollGesamtmenge;
			//Zuviel gemeldete Menge wird als Mehrmenge verbucht
			if (hilfsMenge.Wert > 0)
			{
				Gutmenge -= hilfsMenge;
				Mehrmenge += hilfsMenge;
			}
			// Recomputed after the first step; a negative value means the target is still not
			// reached.
			hilfsMenge = Gutmenge + IstMenge - SollGesamtmenge;
			//Vorgemeldete Mehrmenge wurde von der BDE hochkorrigiert aber es wurde eigentlich doch schon die Mehrarbeit gemacht
			if (hilfsMenge.Wert < 0 && Mehrmenge.Wert > 0)
			{
				// Example: target 100, actual 90, good 5, excess 4 gives a shortfall of 5, which
				// is capped to 4. Good becomes 9 and excess becomes 0.
				var umbuch = new WertEinheit(0 - hilfsMenge.Wert, hilfsMenge.AktEinheit);
				if (umbuch > Mehrmenge)
					umbuch = Mehrmenge;
				Gutmenge += umbuch;
				Mehrmenge -= umbuch;
			}
			// A negative good quantity (scrap above reported) is offset by at most IstMehrmenge.
			// Example: good −3 with IstMehrmenge 2 gives good −1 and excess −2, which later lowers
			// IstMehrmenge.
			if (Gutmenge.Wert < 0 && IstMehrmenge.Wert > 0)
			{
				var umbuch = new WertEinheit(0 - Gutmenge.Wert, Gutmenge.AktEinheit);
				if (umbuch > IstMehrmenge)
					umbuch = IstMehrmenge;
				Gutmenge += umbuch;
				Mehrmenge -= umbuch;
			}
 
			// Writes back into the same array instance it was given.
			GmUndMa[0] = Gutmenge;
			GmUndMa[1] = Mehrmenge;
			return GmUndMa;
		}
		
		/// <summary>
		/// Returns true when a deleted, visible, already saved position still has stock-object
		/// quantity booked against it. Top-level positions (OberPositionID 0) return false at once.
		/// </summary>
		public bool NotwendigeLagerPflege(int FEAID)
		{
			if (OberPositionID == 0)
				return false;
			bool returnValue = false;
			// Only deleted, not hidden and not new positions are checked, and these are marked
			// Modified first.
			if (this.Deleted == true && this.IsHidden == false && this.IsNew == false)
			{
				Modified = true;
				
				// Material and technology positions query directly, operations recurse into their
				// sub-positions, and any other type ends with false.
				if (Typ != FapTyp.Arbeitsgang)
				{
					if (Typ == FapTyp.Material || Typ == FapTyp.Technologie)
					{
						
						if (wawiArtikel != null  && this.ID > 0 )
						{
						
								decimal sumStichproben = 0;
								// Sums the quantities of stock objects on the article's default
								// location for this variant and position ID.
								string sqlString = "SELECT leo.fpMenge AS WertRepariertGesamtmenge FROM `lagereinzelobjekte` leo WHERE leo.LagerplatzID="
								+ wawiArtikel.DefaultLager.ID + " AND leo.VariantenID=" + wawiArtikel.VariantenID.ToString() + " AND leo.FapID=" + this.ID;
			
								try
								{
									using (var dr = DbConnection.Current.getResultReaderEx(sqlString))
									{
										while (dr.Read())
										{
											// This is a sum of quantities, not a row count; any
											// nonzero total, including a negative one, yields
											// true.
											sumStichproben  = sumStichproben  + dr.GetDecimal("WertRepariertGesamtmenge");
										}
									}
									
									if (sumStichproben != 0)
									{
		
										returnValue=true;
										return returnValue;
									}
									
									return returnValue;
									
								}
								catch (Exception)
								{
									// A failed query is passed on to the caller, which owns the
									// open transaction.
									throw;
								}
						
						}
						return returnValue;
	
					}
				}
				
				else
				{
					// Walks the sub-positions backwards and marks each one deleted before checking
					// it. On the first true result the loop stops, so the remaining sub-positions
					// are not marked.
					for (int i = UnterPositionen.Count - 1; i >= 0; i--)
					{
						FertigungsauftragPosition FAP = UnterPositionen[i];
						FAP.Deleted = true;
						returnValue = FAP.NotwendigeLagerPflege( FEAID);
						if (returnValue == true)
						{
							break;
						}
					}
					return returnValue;
				}
				
				
			}
			return returnValue;
		}
		private WertEinheit NullsafeWerteinheitZeit(WertEinheit WE)
		{
			// A null input is replaced by a new value in the unit loaded from EinheitenTabelle
			// under ID 12.
			if (WE != null)
				return WE;
			else
				return new WertEinheit(EinheitenTabelle.GetEinheitByID(12));
		}
 
		public void NummerobjektEinlagern(LagerEinzelobjekt Leo)
		{
			// Returns the object's full quantity.
			NummerobjektEinlagern(Leo, Leo.Menge);
		}
 
		/// <summary>
		/// Records the return of a numbered stock object to this position. It saves a completed
		/// withdrawal record with the negated quantity in PPS units and adds that to IstMenge and
		/// Entnahme, so returning 3 lowers both by 3. It then books the return in stock management.
		/// </summary>
		public void NummerobjektEinlagern(LagerEinzelobjekt Leo, decimal EinlagerMenge)
		{
			ArtikelObjekt AVO = new ArtikelObjekt()
			{
				LagerPlatz = WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(Leo.LagerplatzID),
				Menge = EinlagerMenge,
				LagerObjekt = Leo,
				EKP = Leo.EKP,
				ArtikelID = Leo.VariantenID,
				Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(Leo.VariantenID)
			};
			PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MaterialPosition MatPos = null;
			// Matches on this position's article variant, not on Leo's, and without a break the
			// last match wins.
			foreach (PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MaterialPosition MP in this.TechPosition.MaterialCollection)
			{
				if (MP.VariantenID == this.wawiArtikel.VariantenID)
				{
					MatPos = MP;
				}
			}
			int TechPosMatZuordnungID = 0;
			// Without a material position, the mapping ID comes from the first row of a query.
			// That query links the position's technology to technologies sharing the variant's
			// technology number.
			if (MatPos == null)
			{
				ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT tpmz.TechPosMatZuordnungID"
					+ " FROM techPosMatZuordnung tpmz"
					+ " JOIN technologie t1 ON tpmz.TechnologieID=t1.TechnologieID"
					+ " JOIN technologie t2 ON t1.aTechnologieNummer=t2.aTechnologieNummer"
					+ " JOIN varianten v ON t2.TechnologieID=v.TechnologieID AND v.VariantenID=" + this.wawiArtikel.VariantenID
					+ " WHERE tpmz.TechPosID=" + TechPosID
				);
				zdt.First();
				TechPosMatZuordnungID = zdt.GetInt32(0);
			}
			EntnahmeEinlagerungZuo EEZ = new EntnahmeEinlagerungZuo(this, AuftragID, Leo.LagerplatzID, new WertEinheit(-AVO.Artikel.BasisArtikel.VkEinheitZuPpsEinheit(EinlagerMenge), AVO.Artikel.BasisArtikel.PPSEinheit))
			{
				LagerplatzID = Leo.LagerplatzID,
				LagerEinzelobjektID = Leo.ID,
			};
			// The proposal is created with zero quantity. A nonzero queried mapping ID wins over
			// the matched material position's.
			Entnahmevorschlag EntVo = new Entnahmevorschlag(AVO.ArtikelID, Leo.LagerplatzID, this.ID, new WertEinheit(0, EEZ.Menge.AktEinheit), (TechPosMatZuordnungID == 0 ? MatPos.MatZuOrdnungID : TechPosMatZuordnungID));
			EEZ.EntnahmeVorschlagID = EntVo.ID;
 
			EEZ.Materialschein = Auftrag.MaterialEntnahmeSchein;
			EEZ.Eintrag = new ZephirDate(dbConn.GetDateTime(false));
			EEZ.Serial = Leo.Serial;
			EEZ.Charge = Leo.Charge;
			EEZ.MHD = Leo.MHD;
			EEZ.Zeichnungsnummer = Leo.Zeichnungsnummer;
			EEZ.IstEntnahme = true;
			// Flagged as a withdrawal that is already carried out, so the record counts as booked.
			EEZ.WurdeDurchgeführt = true;
			EEZ.Save();
			IstMenge += EEZ.Menge;
			Entnahme += EEZ.Menge;
			// Persists the changed counters before the stock movement is booked.
			SichereLagerstand();
 
			var Bew = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, this.Auftrag.AuftragNummer.ToString(), EEZ.AuftragID, this.ID, Bewegungsbereich.Produktion);
			WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.NummernobjektRückgabe_PPS(AVO, Bew, Leo.MHD);
		}
 
		/// <summary>
		/// Name ist verwirrend. Setzt die PositionsNummer auf 9999 falls diese Position ausgemustert wurde.
		/// Die Position wird nur genau einmal pro Änderung ausgeblendet. 
		/// </summary>
		private void PositionsNummerFürGelöschtePosition()
		{
			// The EndsWith check keeps an already renamed position from being changed again.
			// Example: "3-12" becomes "3-999999", and "7" without a dash becomes "999999".
			if (this.IsHidden && !aPositionsNummer.EndsWith("999999"))
			{
				var positionsNummerSplitted = aPositionsNummer.Split(new string[] { "-" }, StringSplitOptions.None);
				if (positionsNummerSplitted.Length < 2)
				{
					aPositionsNummer = "999999";
				}
				else
				{
					aPositionsNummer = aPositionsNummer.Substring(0, aPositionsNummer.Length - positionsNummerSplitted[positionsNummerSplitted.Length - 1].Length) + "999999";
				}
			}
		}
 
		private void PositionsNummerSetPrefix(int Prefix)
		{
			// Keeps only the second dash segment. With prefix 5, "4-2-1" becomes "5-2" and "4"
			// becomes "5".
			var positionsNummerSplitted = aPositionsNummer.Split(new string[] { "-" }, StringSplitOptions.None);
 
			aPositionsNummer = Prefix.ToString();
			if (positionsNummerSplitted.Length < 2) return;
			aPositionsNummer = aPositionsNummer + "-" + positionsNummerSplitted[1];
		}
 
		public string ProduktAuslagern(decimal Menge, string Seriennr, string Chargennr, string Zeichnnr, string Versionnr, ZephirDate DatumHerstellung, bool ErstesObjekt, ZephirDate DatumMHD)
		{
			var menge = new WertEinheit(Menge, SollGesamtmenge.AktEinheit);
			// The decimal is taken in the target quantity's unit, and the configured stock
			// strategy is used.
			return ProduktAuslagern(menge, Seriennr, Chargennr, Zeichnnr, Versionnr, DatumHerstellung, ErstesObjekt, DatumMHD, ppseinrichtung.Lagerhaltungsstrategie);
		}
		/// <summary>
		/// Returns an empty string on success and a message otherwise. The interface check returns
		/// before any transaction is opened.
		/// </summary>
		public string ProduktAuslagern(WertEinheit Menge, string Seriennr, string Chargennr, string Zeichnnr, string Versionnr, ZephirDate DatumHerstellung, bool ErstesObjekt, ZephirDate DatumMHD, Lagerhaltungsstrategien LHS)
		{
			string diag = "";
			bool LagerKardexFlag = false;
			// Manual handling is refused only when all four settings hold together, including a
			// matching location and disabled stock booking.
			if (MsSQLEinrichtung.KardexMöglich)
			{
				MsSQLEinrichtung msSQLEinrichtung = new MsSQLEinrichtung(User.Current);
				LagerKardexFlag = msSQLEinrichtung.Vollständig;
				LagerKardexFlag = LagerKardexFlag && msSQLEinrichtung.AutomatischerAbgleich;
				LagerKardexFlag = LagerKardexFlag && msSQLEinrichtung.Lagerplatz == Lagerplatz;
				LagerKardexFlag = LagerKardexFlag && MsSQLEinrichtung.LagerBuchen == false;
			}
			if (LagerKardexFlag)
			{
				diag = "Die Lagerverwaltung für diesen Produktionsartikel wird von der Kardex Schnittstelle übernommen.";
				diag += "Manuelle Lagerverwaltung für dieses Produkt ist deaktiviert.";
				return diag;
			}
			// Every following booking belongs to one transaction. Any exception rolls all of them
			// back, and its message is returned instead of rethrown.
			dbConn.BeginTransaction_OBSOLETE();
			try
			{
				Fertigungsauftrag auftrag = Auftrag;
				var magArtikel = WaWiArtikel.BasisArtikel;
				// The quantity is brought into the article's PPS unit, and the sales-unit amount
				// used for the stock check and the booking is derived from it.
				Menge.ConvertTo(magArtikel.PPSEinheit);
				decimal MengeInVK = magArtikel.PpsEinheitZuVkEinheit(Menge.Wert);
				// When any identifying attribute is given, the stock objects on the position's
				// location that are not tied to a position and match all given attributes must
				// together hold at least the requested sales-unit quantity.
				if (!string.IsNullOrEmpty(Seriennr) || !string.IsNullOrEmpty(Chargennr) || !string.IsNullOrEmpty(Zeichnnr) || !string.IsNullOrEmpty(Versionnr) || !(DatumHerstellung == null))
				{
					string Recordset = "SELECT SUM(fpmenge) AS menge" + " FROM lagereinzelobjekte"
						+ " WHERE VariantenID=" + WaWiArtikel.ID
						+ " AND LagerplatzID=" + lagerPlatzID
						+ " AND FapID IS NULL";
					if (!string.IsNullOrEmpty(Seriennr))
					{
						Recordset += " AND aSeriennummer='" + DbTools.Escape(Seriennr) + "'";
					}
					if (!string.IsNullOrEmpty(Chargennr))
					{
						Recordset += " AND aChargennummer='" + DbTools.Escape(Chargennr) + "'";
					}
					if (!string.IsNullOrEmpty(Zeichnnr))
					{
						Recordset += " AND aZeichnungsnummer='" + DbTools.Escape(Zeichnnr) + "'";
					}
					if (!string.IsNullOrEmpty(Versionnr))
					{
						Recordset += " AND aVersion='" + DbTools.Escape(Versionnr) + "'";
					}
					if (DatumHerstellung != null)
					{
						Recordset += " AND dateHerstellung = " + DbTools.DateToDBValue(DatumHerstellung);
					}

                    using (var dr = dbConn.getResultReaderEx(Recordset))
                    {
                        // A missing row or too little stock throws, e.g. asking for 5 when the
                        // matching objects hold 3. The catch below turns this into the returned
                        // message.
                        if (!dr.Read() || dr.GetNullsafeDecimal("menge") < MengeInVK)
                        {
                            throw new ApplicationException(Sprachtools.Translate("Das ausgewählte Objekt wurde nicht gefunden.")
                                + "\r\n"
                                + Sprachtools.Translate("S/N: {0}\r\nC/N: {1}\r\nZ/N: {2}\r\nVersion: {3}\r\nMenge: {4}\r\nLager: {5}\r\n",
                                Seriennr,
                                Chargennr,
                                Zeichnnr,
                                Versionnr,
                                MengeInVK.ToString("n2"),
                                LagerManager.GetLagerPlatz(lagerPlatzID).FullName)
                                );
                        }
                    }
				}
				// log history entry
				EntnahmeEinlagerungZuo EEZ = new EntnahmeEinlagerungZuo(this, AuftragID, lagerPlatzID, new WertEinheit(-Menge.Wert, Menge.AktEinheit))
				{
				Eintrag = new ZephirDate(dbConn.GetDateTime(false)),
				Serial = Seriennr,
				Charge = Chargennr,
				Zeichnungsnummer = Zeichnnr,
				Version = Versionnr,
				IstEntnahme = false,
				WurdeDurchgeführt = true,
				MHD = DatumMHD,
				HerstellungsDatum = DatumHerstellung
				};
				// The record holds the negated PPS quantity and IstEntnahme false, marked as
				// already carried out.
				EEZ.Save();
 
				PPS.Planung.Technologien.Logging.History.SaveLogInfo(auftrag.VolleNummer + ":" + Sprachtools.Translate(" Ausgelagerte Menge: {0} vom Lager '{1}'", EEZ.Menge.ToString(), EEZ.Lagerplatz.FullName), auftrag, HistoryTables.Fertigungsauftrag);
				ArtikelObjekt av = new ArtikelObjekt()
				{
					Artikel = WaWiArtikel,
					LagerObjekt = EEZ
				};
				// The stock object and movement quantity use the sales unit, unlike the record
				// saved above.
				av.LagerObjekt.Menge = MengeInVK;
				av.LagerPlatz = Lagerplatz;
				av.Menge = MengeInVK;
				av.LagerObjekt.MHD = DatumMHD;
				av.LagerObjekt.Version = Versionnr;
                // Serial, batch and drawing number are set only for serial-managed articles. A
                // missing drawing number falls back to the order's.
                if (av.SerialFührung)
                {
                    av.LagerObjekt.Charge = Chargennr;
                    av.LagerObjekt.Serial = Seriennr;
                    av.LagerObjekt.Zeichnungsnummer = string.IsNullOrEmpty(Zeichnnr) ? auftrag.ZeichnungsNummer : Zeichnnr;
                }
				// ErstesObjekt is passed on as the inventory-warning flag of the movement.
				Bewegungsobjekt Bew = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, auftrag.AuftragNummer.ToString(), auftrag.ID, ID, Bewegungsbereich.Produktion)
				{
				Inventurwarnung = ErstesObjekt
				};
				WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Aus_lagern_AO(av, null, Bew, null, Option.Präsenzbuchung, DatumMHD, LHS, false);
				// Reduced in the PPS unit, not by the sales-unit amount.
				Eingelagert -= Menge;
				SichereLagerstand();
				Decimal ProduziereVorgMenge = av.Menge;
                // The quantity is added to the first existing Produziert planning entry on the
                // same location; only if none exists is a new entry created below.
                foreach (var curLagP in Lagerplanung.GetLagerPlanung(auftrag.ID, WaWiArtikel,-1))
                {
                    if (curLagP.LagerPlatz == av.LagerPlatz && curLagP.LagerplanungsTyp == LagerplanungsTyp.Produziert)
                    {
                        curLagP.Menge += ProduziereVorgMenge;
                        ProduziereVorgMenge = 0;
                        curLagP.Save();
                        break;
                    }
                }
				if (auftrag.Status != FertigungsauftragStatus.Abgeschlossen && ProduziereVorgMenge != 0) // Wenn der Auftrag abgeschlossen ist, darf dieser Posten nicht angelegt werden, sonst erscheint der Artikel in falschen Zuganglisten
				{
					// Due date falls back from scheduled end to desired end to delivery deadline,
					// and finally to the latest possible date.
					Lagerplanung lp = new Lagerplanung(LagerplanungsTyp.Produziert)
					{
						Belegnummer = auftrag.VolleNummer
                        ,FertigungsauftragID=auftrag.ID
                        ,LagerPlatz = av.LagerPlatz
						,Artikel = WaWiArtikel 
						,Menge = ProduziereVorgMenge
					    ,DatumErstellt = System.DateTime.Now
						,Geschäftspartner = string.Join(", ", auftrag.BelegZuordnungCollection.Select(s => s.KundenBez).Distinct())
					    ,DatumBenötigt = auftrag.TerminierungManager.Terminierung.FaEnde ?? auftrag.WunschEnde?.Datum ?? auftrag.LieferFrist?.Datum ?? DateTime.MaxValue.Date
						,Priorität = 100
					};
					lp.Save();
				}
				// Commit only after stock, counters and planning have all been saved.
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				diag = ex.Message;
			}
 
			return diag;
		}
		public void ProduktEinlagern(decimal Menge, string Seriennr, string Chargennr, string Zeichnnr, string Version, bool ErstesObjekt, ZephirDate MHD)
		{
			// The decimal is interpreted in the unit of SollGesamtmenge.
			ProduktEinlagern(new WertEinheit(Menge, SollGesamtmenge.AktEinheit), Seriennr, Chargennr, Zeichnnr, Version, ErstesObjekt, MHD);
		}
	}
}
