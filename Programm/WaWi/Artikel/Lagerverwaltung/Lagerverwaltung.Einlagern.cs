using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using static WaWi.Artikel.Gebindeverwaltung.GebindeObjektZuordnungen;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner;
using WaWi.Stückliste;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
	public sealed partial class Lagerverwaltung
	{
		/// <summary>
		///     Warenzugangsbuchung: Lagert ein Artikel auf den gewünschten Lagerplatz ein.
		/// </summary>
		/// <param name="Artikel"> Gewünschter Artikel. </param>
		/// <param name="LagerPlatzZ"> Gewünschter Lagerplatz. </param>
		/// <param name="LagerObjekt"> Angaben über Serial- und Chargennummer. </param>
		/// <param name="EinkaufDaten"> Angaben über den Einkauf. </param>
		/// <param name="Bewegungsobjekt"> Warenbewegungsdaten. </param>
		/// <param name="Menge"> Anzahl der Artikel, die gelagert werden sollen. </param>
		/// <param name="Geschäftspartner">Geschäftspartner des Artikels.</param>
		/// <param name="PositionsTyp"> Positionstyp, der dem Objekt beiliegen soll.</param>
		/// <param name="Option"> Nachkalkulationsoption Abgleich/Rückgängig </param>
		/// <param name="LeoTyp"> Legt fest, nach welchem Lagertyp der gewünschte Artikel gesucht werden soll </param>
		/// <param name="EinfacheSuche"> Gibt an ob die Suche nach einem Artikel vereinfacht durchgeführt werden soll </param>
		/// <param name="LagerplatzSuche"> Gibt an ob die Suche nach einem Artikel ohne Berücksichtigung des Lagerplatzes durchgeführt werden soll </param>
		/// <param name="MHD">MHD nach der gesucht werden soll. Wird nur nach Artikeln gesucht die kein MHD besitzen, ist MHD null</param>
		/// <returns>0 Artikel konnte nicht eingelagert werden. Andere Zahl: Lagereinzelobjekt, bei dem etwas zum ersten Mal verändert wurde. (Höchstwahrscheinliche ID)</returns>
		public static int Ein_lagern(Artikelstamm.Variante Artikel,
		                             LagerPlatz LagerPlatzZ,
		                             ILagerObjekt LagerObjekt,
		                             PositionsTyp PositionsTyp,
		                             EinkaufDaten EinkaufDaten,
		                             Lagerhistory.Bewegungsobjekt Bewegungsobjekt,
		                             decimal Menge,
		                             Geschäftspartner.Geschäftspartner Geschäftspartner,
		                             Option Option,
		                             LEOTyp LeoTyp,
		                             bool EinfacheSuche,
		                             bool LagerplatzSuche,
		                             ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
		{
			if(LagerPlatzZ == null)
				throw new ArgumentException("Es wurde kein Ziellager übergeben.");

			LagerPlatz hilfslager = LagerManager.GetChaotischesLagerDefaultPlatz();
			// Booking into the chaotic-storage default location is rejected; it is compared by
			// reference, so only that exact instance is caught.
			if(LagerPlatzZ == hilfslager)
				throw new ArgumentException(Sprachtools.Translate("Das Hilfslager '{0}' darf nicht verwendet werden.", hilfslager.FullNumber));

			//falls die Menge negativ ist, rufe Ausbuchung auf.
			if(Menge < 0)
			{
				decimal fEKPentnahme;
				// A negative quantity is handed to the removal path with its sign flipped, so
				// Aus_Um_lagern always receives a positive amount; the final true argument is
				// passed only from here and from the undo path below.
				return Aus_Um_lagern(Artikel, LagerPlatzZ, null, LagerObjekt, EinkaufDaten, PositionsTyp, Bewegungsobjekt,
					-Menge, Geschäftspartner, Option, out fEKPentnahme, LeoTyp, EinfacheSuche, LagerplatzSuche, MHD, LHS, Kardex, true);
			}

			//bei Kardex wird nur in Hilfslager eingelagert
			if(Kardex && !LagerPlatzZ.IsHilfslager)
				return 0;

			Artikelstamm.Basisartikel basisArtikel = Artikel.BasisArtikel;
			// Zero quantity or an article without stock keeping is a no-op and returns 0, so
			// callers must treat 0 as "nothing booked", not as an error.
			if(Menge == 0 || !basisArtikel.Bestandführung)
				return 0;

			CheckNummernpflichtigeLeo(Artikel, LagerObjekt, Option);

			string fertigungsChg;
			string fertigungsSn;
			string fertigungsZeichnungNummer;
			string fertigungsZeichnungText;
			int fertigungsEtiketten;
			// The numbers that are kept only in stock (serial, batch, drawing number and text,
			// labels per batch) are taken from the storage object here and used for the search,
			// the duplicate check and the movement record.
			NummernNurImLager(Artikel, LagerObjekt, out fertigungsSn, out fertigungsChg, out fertigungsZeichnungNummer, out fertigungsZeichnungText,
				out fertigungsEtiketten);
			// A missing batch also resets the label count, because labels per batch are
			// meaningless without a batch.
			if(fertigungsChg == null)
			{
				fertigungsChg = "";
				fertigungsEtiketten = 0;
			}

			// Null values are turned into empty strings so that later comparisons and the search
			// lists never carry null; an empty serial skips the duplicate check below.
			if(fertigungsSn == null)
				fertigungsSn = "";
			if(fertigungsZeichnungText == null)
				fertigungsZeichnungText = "";
			if(fertigungsZeichnungNummer == null)
				fertigungsZeichnungNummer = "";

			DatabaseLibrary.DbConnection db = DbConnection.Current;

			//In der Mehrplatz-Seriennummernverwaltung prüfen wir jetzt zunächst, ob die einzulagernde SNr. noch nicht
			//im gleichen Lager vorhanden ist. Wenn doch, Fehler werfen.
			if(LagerObjekt != null && fertigungsSn != "")
				foreach(Variante nextVariante in basisArtikel.Varianten)
					if(LEO_SN_Suche(db, nextVariante.ID, fertigungsSn, fertigungsChg, Menge > 0))
					{
						string ergaenzung;
						// The message names only the serial when no batch is set on the storage
						// object, otherwise the serial and batch pair; the two translated parts
						// are joined into one sentence.
						if(String.IsNullOrEmpty(LagerObjekt.Charge))
							ergaenzung = Sprachtools.Translate("Die Seriennummer '{0}", LagerObjekt.Serial);
						else
							ergaenzung = Sprachtools.Translate("Die Kombination aus Seriennummer '{0}' und Chargennummer '{1}",
								fertigungsSn, fertigungsChg);
						ergaenzung += Sprachtools.Translate("' existiert für den Artikel '{0} / {1}' schon im Lager.", Artikel.Nummer,
							Artikel.Bezeichnung);
						throw new ZephirDuplicateEntryException(ergaenzung);
					}

			LEOList objektListe = null;
			LagerPlatz verkaufskLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

			//kundenspezifische Kons wird nur gesetzt, wenn der Positionstyp verkauf_konsig in den VA generiert wurde
			int kundenkonsID = 0;
			// A customer-specific consignment ID is set only when the target is the default
			// customer consignment location and the movement comes from a sales document;
			// otherwise it stays 0 and the search does not filter by customer.
			if(LagerPlatzZ != null && LagerPlatzZ.ID == verkaufskLagerPlatz.ID && Bewegungsobjekt.ArtPos != null
			     && Bewegungsobjekt.ArtPos.Beleg != null && BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp))
			{
				kundenkonsID = Bewegungsobjekt.ArtPos.Beleg.Geschäftspartner.ID;
			}

			//wenn das Lager eine Ursprungsbelegliste gesetzt hat, soll der Geschaeftspartner beim Lagerobjekt eingetragen werden,
			//der in den darin hinterlegten ArtikelPosition gesetzt wurde.
			Geschäftspartner.Geschäftspartner geschaeftspartnerZiel = GetGeschäftspartner(Geschäftspartner, LagerPlatzZ,
				Bewegungsobjekt.ZielBelegTyp, LagerObjekt as FolgePositionsObjekt, PositionsTyp);
			{
				//Suche nach der einzulagernden Ware.
				LEOList objLst2;
				LEOList_Score LEOScoreListe = new LEOList_Score();
				{
					List<string> sn = new List<string>();
					// Serial, batch and drawing number are added to the search only when the
					// article keeps them in stock; an empty list means that criterion is not
					// searched on.
					if(basisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf)
						sn.Add(fertigungsSn);

					List<string> chg = new List<string>();
					if(basisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf)
						chg.Add(fertigungsChg);
					
					List<string> zhg = new List<string>();
					// A drawing number on the base article forces the drawing number into the
					// search even when drawing tracking is not set to stock plus sales.
					if(basisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf || !String.IsNullOrEmpty(basisArtikel.Zeichnungsnummer)) //Zeichnungsnummer wird immer berücksichtigt
						zhg.Add(fertigungsZeichnungNummer);

					DatabaseLibrary.ZephirDate zephirDateMHD = null;
					// The expiry date of the storage object takes precedence over the MHD
					// parameter; the parameter is used only when no storage object is given.
					if(LagerObjekt != null)
						zephirDateMHD = LagerObjekt.MHD;
					else if(MHD != null)
					{
						zephirDateMHD = MHD;
					}

					// The search returns the normal hits plus scored hits; the scored ones are
					// appended below, so normal hits come first in objektListe and are tried first
					// when merging.
					objektListe = LagerEinzelobjekt.Suchen2_Ext(Artikel, sn, chg, zhg, fertigungsZeichnungText,
						Bewegungsobjekt.Stages > 1, LagerPlatzZ, null, null, null, -1, Menge, false, false,
						Bewegungsobjekt.Einkauf, geschaeftspartnerZiel, LeoTyp, null, out objLst2, ref LEOScoreListe, kundenkonsID,
						EinfacheSuche, LagerplatzSuche, null, zephirDateMHD, LHS);

					if(LEOScoreListe != null)
						foreach(LEO_Score nextScore in LEOScoreListe)
							objektListe.Add(nextScore.LEO);
				}

				// The arguments are checked and the stock variant is fetched before the
				// transaction starts, so a failing check leaves nothing to roll back.
				LagerVariante lagerVariante = CheckEinlagernArguments(Artikel, LagerPlatzZ, Menge, Bewegungsobjekt);
				int Result = 0; //ID des datensatzes, der es hoffentlich eingelagert hat
				IDbTransaction transaction = null;
				try
				{
					transaction = db.BeginTransaction_OBSOLETE();

					LagerEinzelobjekt existingObjekt = null;
					// An existing record whose quantity equals minus the incoming amount is a
					// negative balance that this booking exactly clears.
					decimal mengeNegativ = -Menge;
					//Wir haben also etwas gefunden. Dies auf unterschiedlichste Art weiterbehandeln. (AO, Position Ausbuchung)
					if(objektListe.Count > 0)
					{
						//in der Mehrplatzserialsmang prüfen wir anders.
						if(basisArtikel.SerienNrVerw == SerienNrVerw.Keine ||
						   (Bewegungsobjekt.Einkauf && basisArtikel.SerienNrVerw == SerienNrVerw.Verkauf && objektListe[0].Serial == "")
						   || (Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Inventur &&
						       basisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf) || objektListe[0].Menge == mengeNegativ)
						{
							// First pass: an exactly offsetting compatible record is deleted
							// outright, since adding would leave it at zero. Kit containers never
							// merge.
							foreach(LagerEinzelobjekt nextExistingObjekt in objektListe)
							{
								// The comparison price comes from the storage object first, then
								// from the purchase data, otherwise 0.
								decimal ekp = 0;

								if(LagerObjekt != null)
								{
									ekp = LagerObjekt.EKP;
								}
								else if(EinkaufDaten != null)
								{
									ekp = EinkaufDaten.EKP;
								}

								if(nextExistingObjekt.Menge == mengeNegativ)
								{
									if(nextExistingObjekt.Kompatibel(LagerObjekt, LagerPlatzZ.ID, EinkaufDaten == null
										? basisArtikel.EKFaktorID
										: EinkaufDaten.EKFaktorID,
										EinfacheSuche, LagerplatzSuche, Artikel, ekp) && PositionsTyp != PositionsTyp.Bausatzgebinde)
									{
										existingObjekt = nextExistingObjekt;
										existingObjekt.Delete();
										break;
									}
								}
							}

							if(existingObjekt == null)
							{
								// Second pass: the first compatible record gets the amount added.
								// If it reaches zero it is deleted instead of saved, so no
								// zero-quantity records remain.
								foreach(LagerEinzelobjekt nextExistingObjekt in objektListe)
								{
									decimal ekp = 0;

									if(LagerObjekt != null)
									{
										ekp = LagerObjekt.EKP;
									}
									else if(EinkaufDaten != null)
									{
										ekp = EinkaufDaten.EKP;
									}

									if(nextExistingObjekt.Kompatibel(LagerObjekt, LagerPlatzZ.ID, EinkaufDaten == null
										? basisArtikel.EKFaktorID
										: EinkaufDaten.EKFaktorID,
										EinfacheSuche, LagerplatzSuche, Artikel, ekp) && PositionsTyp != PositionsTyp.Bausatzgebinde)
									{
										existingObjekt = nextExistingObjekt;
										existingObjekt.Menge += Menge;
										if(existingObjekt.Menge == 0)
										{
											existingObjekt.Delete();
											break;
										}
										if(LagerObjekt != null)
											existingObjekt.Towerausgelagert = LagerObjekt.Towerausgelagert;

										existingObjekt.Save();

										break;
									}
								}
							}
						}
					}


					// No record was merged, so a new one is created. Consignment returns are split
					// into one record per consumption object; everything else becomes a single
					// record.
					if(existingObjekt == null)
					{
						//Serienverfolgung für Einkaufkonsignationsware umsetzen
						LagerPlatz EinkaufskLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
						// True for returns that come from goods receipt and go back to the
						// supplier consignment location. The hard casts assume the movement
						// position is a FolgeArtikelPosition with an order position; a different
						// position type throws an InvalidCastException, which rolls back the
						// transaction.
						bool zielkonsKommtAusWareneingang = ((Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.RetourenAuftrag &&
						                                      BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)) ||
						                                     (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.RetourenAuftrag &&
						                                      Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenlieferschein))
						                                    && ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos).EinlagerungErzeugen
						                                    && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null &&
						                                    Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID ==
						                                    EinkaufskLagerPlatz.ID;

						//wareneingang(dirkt aus ek) zu verkaufkonsignation
						bool wareneingangzurverkaufkonsignation = (EinkaufskLagerPlatz.ID == LagerPlatzZ.ID &&
						                                           ((Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenlieferschein &&
						                                             (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Sperrauftrag ||
						                                              Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.RetourenAuftrag ||
						                                              Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Ausgangsrechnung)) ||
						                                            (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.RetourenAuftrag &&
						                                             BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)))) ||
						                                          zielkonsKommtAusWareneingang;

						// Return delivery notes based on an order whose target was supplier
						// consignment; these records are placed in the goods-out location.
						bool retourenlieferscheinZumLieferschein = Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenlieferschein &&
						                                           Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Bestellung &&
						                                           Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager !=
						                                           null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager
							                                           .ID == EinkaufskLagerPlatz.ID;

						if(wareneingangzurverkaufkonsignation || retourenlieferscheinZumLieferschein)
						{
							VerbrauchsobjektListe verbrObjektListe = new VerbrauchsobjektListe(User.Current, Bewegungsobjekt, LagerObjekt);
							existingObjekt = null;
							Verbrauchsobjekte VbObjekt = new Verbrauchsobjekte();
							//erstellt fuer jedes wiedereingelagerte Objekt einen Datensatz in LE
							foreach(Verbrauchsobjekte nextVObjekt in verbrObjektListe.Positionen)
							{
								// The location for each new record depends on the case: goods-out
								// for a return delivery note, goods-in for returns from goods
								// receipt, otherwise supplier consignment. The LagerPlatzZ
								// argument is ignored on this path.
								int LagerplatzID;
								if(retourenlieferscheinZumLieferschein)
									LagerplatzID = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager).ID;
								else
									LagerplatzID = (zielkonsKommtAusWareneingang
										? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Wareneingangslager).ID
										: EinkaufskLagerPlatz.ID);

								existingObjekt = new LagerEinzelobjekt(nextVObjekt.VariantenID, LagerplatzID);
								// Every field, including quantity, is copied from the consumption
								// object, so the records written here hold the consumed amounts,
								// not Menge.
								existingObjekt.SetIsNew = true;
								existingObjekt.EinkaufsBelegID = nextVObjekt.EinkaufsBelegID;
								existingObjekt.EinkaufpositionID = nextVObjekt.EinkaufpositionID;
								existingObjekt.FertigungsauftragpositionID = nextVObjekt.FapID;
								existingObjekt.nullMengeSperrFlag = nextVObjekt.nullmengenSperrflag;
								existingObjekt.Serial = nextVObjekt.Seriennummer;
								existingObjekt.EtikettenProCharge = nextVObjekt.EtikettenProCharge;
								existingObjekt.Charge = nextVObjekt.Chargennummer;
								existingObjekt.Zeichnungsnummer = nextVObjekt.Zeichnungsnummer;
								existingObjekt.Version = nextVObjekt.Version;
								existingObjekt.Menge = nextVObjekt.Menge;
								existingObjekt.HerstellungsDatum = nextVObjekt.HerstellungsDatum;
								existingObjekt.MHD = nextVObjekt.MHD;
								existingObjekt.EinkaufsDatum = nextVObjekt.EinkaufsDatum;
								existingObjekt.VerfallsDatum = nextVObjekt.VerfallsDatum;
								existingObjekt.MHD = nextVObjekt.MHD;
								existingObjekt.EKP = nextVObjekt.Ekp;
								existingObjekt.EKFaktorID = nextVObjekt.EKFaktorID;
								existingObjekt.Bezeichnung = nextVObjekt.Bezeichnung;
								existingObjekt.Bemerkungen = nextVObjekt.Bemerkungen;
								existingObjekt.LieferantID = nextVObjekt.LieferantId;
								existingObjekt.HerstellerID = nextVObjekt.HerstellerID;

								if(LagerObjekt != null)
									existingObjekt.Towerausgelagert = LagerObjekt.Towerausgelagert;

								existingObjekt.Save();

								if(LagerObjekt is FolgePositionsObjekt fpo)
								{
									if(PositionsTyp == PositionsTyp.Bausatzgebinde)
									{
										// Each new record is linked back to the purchase
										// kit-container object or the linked article object so
										// that later removal can find it.
										GebindePositionsObjekteZuLagerObjekte.Add(fpo.EinkaufGebindeObjektID, existingObjekt.ID);
									}
									else if(fpo.Position.VerknuepftePositionID > 0)
									{
										//gleiches bei artikeln die nicht die positionkonsig sind
										ArtikelPositionsObjekteZuLagerObjekte.Add(fpo.EinkaufArtikelObjektID, existingObjekt.ID);
									}
								}
								// Only the last consumption object is kept; the delete or update
								// below acts on that one alone. If the list is empty, it acts on a
								// freshly created empty object.
								VbObjekt = nextVObjekt;
							}

							//wenn ein ungewollter Datensatz (z.b. durch LBDatensatzID gleich null) erzeugt wird,
							//kein löschen der Verbrauchsobjekt
							if(wareneingangzurverkaufkonsignation && !zielkonsKommtAusWareneingang)
							{
								// Sales consignment consumption is deleted only on the plain
								// return path; for returns from goods receipt it is updated
								// instead.
								VbObjekt.löschenVerkauf();
							}
							else if(zielkonsKommtAusWareneingang || retourenlieferscheinZumLieferschein)
							{
								int EinkaufsbelegID;
								int EinkaufspositionID;
								if(zielkonsKommtAusWareneingang)
								{
									// For a return delivery note the purchase document is the
									// predecessor position's document; otherwise it is the
									// movement's own document and position.
									EinkaufsbelegID = Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenlieferschein
										? Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID
										: Bewegungsobjekt.LBDatensatzID;
									EinkaufspositionID = Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenlieferschein
										? ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos.VorgängerPosition).ID
										: ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos).ID;
								}
								else
								{
									EinkaufsbelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
									EinkaufspositionID = ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos.VorgängerPosition).ID;
								}
								// The consumption object is updated unless the position is both
								// purchase and sales consignment, creates a booking, and sits on a
								// returns order.
								if(!Bewegungsobjekt.ArtPos.EinkaufKonsignation || !Bewegungsobjekt.ArtPos.VerkaufKonsignation ||
								   !Bewegungsobjekt.ArtPos.EinlagerungErzeugen ||
								   Bewegungsobjekt.ArtPos.Beleg.BelegTyp != BelegTyp.RetourenAuftrag)
									VbObjekt.aktualisieren(EinkaufsbelegID, EinkaufspositionID);
							}
						}
						else
						{
							// Wenn das LagerObjekt auf null gesetzt ist dann kann es sich nur um eine SingleObject Instanz
							// Dadurch müssen nicht der Kopf wie Bezeichnung oder HHD gesetzt werden sondern nur der Wert/Artikel aus dem EKP

							//Wenn der EKP auf null gesetzt ist beim ersten Lageraufruf dann werden die Kopfdaten des AO nicht richtig gesetzt
							//Hinweis: Das LEO ist immer der Kopf des AO/SO also prüfen auf  LagerObjekt == null
							bool HerstellerVomArtSetzen = false;
							// Without a storage object, or with a SingleObject, the record starts
							// from the article price and is then overwritten by the purchase data;
							// a plain null storage object also takes the MHD parameter and may
							// generate a life record.
							if(LagerObjekt == null || LagerObjekt is SingleObject)
							{
								//Neues (=leeres) Lagerobjekt erstellen!
								existingObjekt = new LagerEinzelobjekt(Artikel, LagerPlatzZ, Menge, Artikel.EKP,
									geschaeftspartnerZiel, PositionsTyp);

								if(EinkaufDaten != null)
								{
									existingObjekt.EKP = EinkaufDaten.EKP;
									existingObjekt.EKFaktorID = EinkaufDaten.EKFaktorID;
									existingObjekt.EinkaufsDatum = EinkaufDaten.EinkaufDatum;
									existingObjekt.Hersteller = basisArtikel.Hersteller;
									HerstellerVomArtSetzen = true;
								}


								if(LagerObjekt == null)
									existingObjekt.MHD = MHD;

								if(LagerObjekt == null && Bewegungsobjekt.ArtPos != null &&
								   Bewegungsobjekt.ArtPos.LebenslaufErzeugen)
									ObjektGenerator(Bewegungsobjekt, existingObjekt, Menge, true);
							}
							else
								existingObjekt = new LagerEinzelobjekt(Artikel, LagerPlatzZ, Menge,
									LagerObjekt.EKP, LagerObjekt.Geschäftspartner, PositionsTyp);

							//BeistellKunde wird einmal gesetzt (NIE mehr ändern)
							//muss beachtet werden, da bei erweiterte EKP vom Beistellungsobjekt nicht das Geandpart vorhanden ist
							if(existingObjekt.BeistellKunde == null && Geschäftspartner != null &&
							   PositionsTyp == PositionsTyp.BeistellungLost)
								existingObjekt.BeistellKunde = (Kunde)Geschäftspartner;

							//der Lieferantenangabe Bestand setzen.
							//das Ziellager soll kein Hilfslager sein, und Geschäftspartner muss auch gefüllt sein
							//sonst wird Bsp.: beim Abgleich eines Bestellungsauftrag von einem Hilfslager(AL) zurueck nach
							//Bestand(DL) der Bestand mit dem LEO von BestellungsauftragPosition gefüllt(Lieferantpartner)
							else if(BelegTypen.IstEinkaufbeleg(BelegTypenEnum.GetByBelegtyp(Bewegungsobjekt.ZielBelegTyp).BelegTyp) &&
							        Geschäftspartner is Lieferant)
								existingObjekt.Lieferant = Geschäftspartner as Lieferant;

							// Document data is copied only for movements that are neither the SK
							// nor the Kardex target type.
							if(Bewegungsobjekt.ZielBelegTyp != ZielbelegtypSK && Bewegungsobjekt.ZielBelegTyp != ZielbelegtypKardex)
							{
								if(LagerObjekt != null)
								{
									// Purchases or production being reconciled, and non-purchase
									// undo, take the full object data; all other cases take only
									// the follow-position data.
									if((Bewegungsobjekt.Einkauf ||
									    Bewegungsobjekt.Bewegungsbereich == Bewegungsbereich.Produktion)
									   && Option == Option.Abgleich ||
									   (!Bewegungsobjekt.Einkauf && Option == Option.Rückgängig))
										SetObjectData(Artikel, LagerObjekt, true, 1, ref existingObjekt);
									else
										SetFPOData(LagerObjekt, true, existingObjekt);
								}
								else if(!HerstellerVomArtSetzen && Artikel != null)
								{
									existingObjekt.Bezeichnung = Artikel.Bezeichnung;
									existingObjekt.EinkaufsDatum = Artikel.DateLetzterEKP;
									existingObjekt.Hersteller = basisArtikel.Hersteller;
									existingObjekt.EKP = Artikel.EKP;
								}
							}

							// The expiry date is filled only if nothing above set it: storage
							// object first, then the parameter.
							if(existingObjekt.MHD == null)
							{
								if(LagerObjekt != null)
								{
									existingObjekt.MHD = LagerObjekt.MHD;
								}
								else
								{
									if(MHD != null)
										existingObjekt.MHD = MHD;
								}
							}


							//Seriennummern- und Chargennummerverwaltung
							if(Artikel != null && Artikel.BasisArtikel != null)
							{
								// Tracked numbers are written only for the kinds the article keeps
								// in stock. Without a base article every number is written
								// unconditionally.
								if(Artikel.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf)
									existingObjekt.Serial = fertigungsSn;
								if(Artikel.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf)
								{
									existingObjekt.Charge = fertigungsChg;
									existingObjekt.EtikettenProCharge = fertigungsEtiketten;
								}

								if(Artikel.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf ||
								   !String.IsNullOrEmpty(Artikel.BasisArtikel
									   .Zeichnungsnummer)) //Zeichnungsnummer wird immer berücksichtigt
								{
									existingObjekt.Zeichnungsnummer = fertigungsZeichnungNummer;
									existingObjekt.Version = fertigungsZeichnungText;
								}
							}
							else
							{
								existingObjekt.Charge = fertigungsChg;
								existingObjekt.EtikettenProCharge = fertigungsEtiketten;
								existingObjekt.Serial = fertigungsSn;
								existingObjekt.Version = fertigungsZeichnungText;
								existingObjekt.Zeichnungsnummer = fertigungsZeichnungNummer;
							}

							//einkaufsbeleg pruefungen
							LagerPlatz warenausgaengslager =
								LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager); //from wareneingang to warenausgang
							// Records in supplier consignment get their purchase reference from
							// the returns order, or, on undo of a return, from two positions back.
							// The unguarded ArtPos access assumes a position exists here.
							if (EinkaufskLagerPlatz.ID == existingObjekt.LagerplatzID)
                            {
								if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenbestellung && !Bewegungsobjekt.ArtPos.EinlagerungErzeugen)
								{
									existingObjekt.EinkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                    existingObjekt.EinkaufpositionID = ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos).ID;
                                }
                                else if (BelegTypen.IstRückgabeauftrag(Bewegungsobjekt.UrsprungsbelegTyp) && Option == Option.Rückgängig)
                                {
                                    existingObjekt.EinkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.BelegID;
                                    existingObjekt.EinkaufpositionID = ((FolgeArtikelPosition)Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition).ID;
                                }
                            }
                            else if (verkaufskLagerPlatz.ID == existingObjekt.LagerplatzID && Bewegungsobjekt.ArtPos is not null && Bewegungsobjekt.ArtPos.Beleg.BelegTyp == BelegTyp.Lieferschein)
                            {
                                // For delivery notes into customer consignment, the purchase
                                // reference is taken from the first consumption object, if there
                                // is one.
                                VerbrauchsobjektListe verbObktListe = new VerbrauchsobjektListe(User.Current, Bewegungsobjekt, LagerObjekt);
                                if (verbObktListe.Positionen.Count > 0)
                                {
                                    Verbrauchsobjekte verbrObj = verbObktListe.Positionen[0];
                                    existingObjekt.EinkaufsBelegID = verbrObj.EinkaufsBelegID;
                                    existingObjekt.EinkaufpositionID = verbrObj.EinkaufpositionID;
                                }
                            }
                            //verkaufsbelegpruefung
                            if(existingObjekt.LagerplatzID == verkaufskLagerPlatz.ID)
							{
								if(Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.Beleg != null &&
								   BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp))
								{
									existingObjekt.VerkaufskonsignationskundeID = Bewegungsobjekt.ArtPos.Beleg.GeschäftspartnerID;
								}
								else
								{
									if(LagerObjekt != null)
										existingObjekt.VerkaufskonsignationskundeID = LagerObjekt.VerkaufskonsignationskundeID;
								}
							}

							if(LagerObjekt != null)
								existingObjekt.Towerausgelagert = LagerObjekt.Towerausgelagert;

							existingObjekt.Save(); //neu anlegen

							if(LagerObjekt is FolgePositionsObjekt fpo)
							{
								if(PositionsTyp == PositionsTyp.Bausatzgebinde)
								{
									// Link the new record to its purchase object, as for the
									// consignment records above. This checks the predecessor
									// position's link, while the consignment path checks the
									// position itself.
									GebindePositionsObjekteZuLagerObjekte.Add(fpo.EinkaufGebindeObjektID, existingObjekt.ID);
								}
								else if(fpo.Position.VorgängerPosition.VerknuepftePositionID > 0)
								{
									//gleiches bei artikeln die nicht die positionkonsig sind
									ArtikelPositionsObjekteZuLagerObjekte.Add(fpo.EinkaufArtikelObjektID, existingObjekt.ID);
								}
							}
						}

						// Result holds the last record created or merged; it stays 0 when a
						// deleted record left nothing.
						if(existingObjekt != null)
							Result = existingObjekt.ID;
					}

					// The movement is recorded and stock adjusted in the same transaction as the
					// record changes, so a failure rolls back all three.
					Lagerbewegung.LagerBewegungBuchen(db, Menge, lagerVariante.Bestand, LagerPlatzZ, Bewegungsobjekt, Artikel, fertigungsSn, fertigungsChg,
						fertigungsZeichnungNummer, fertigungsZeichnungText, "", true, MHD);

					lagerVariante.BestandAnpassen2(Menge, true);

					if(transaction != null)
						transaction.Commit();

					return Result;
				}
				catch
				{
					if(transaction != null)
						transaction.Rollback();
					throw;
				}
				finally
				{
					// The stocktaking message flag is set again on every exit, including errors.
					inventurmeldunganzeigen = true;
				}
			}
		}

		/// <summary>
		///     Wrapper-Funktion für Ein_lagern: Für den Einkauf.
		/// </summary>
		/// <param name="AO">Angaben über den gewünschten Artikel.</param>
		/// <param name="EinkaufDaten">Angaben über den Einkauf.</param>
		/// <param name="Bewegungsobjekt">Warenbewegungsdaten.</param>
		/// <param name="Geschäftspartner">der geschäftspartner kann leer sein!!!</param>
		/// <param name="Option">Nachkalkulationsoption: Abgleich, Rückgängig</param>
		/// <param name="MHD">MHD nach der gesucht werden soll. Wird nur nach Artikeln gesucht die kein MHD besitzen, ist MHD null</param>
		/// <returns>0 Artikel konnte nicht eingelagert werden. Andere Zahl: Lagereinzelobjekt, bei dem etwas zum ersten Mal verändert wurde.</returns>
		public static int Ein_lagern_AO(ArtikelObjekt AO,
		                                EinkaufDaten EinkaufDaten,
		                                Lagerhistory.Bewegungsobjekt Bewegungsobjekt,
		                                Geschäftspartner.Geschäftspartner Geschäftspartner,
		                                Option Option,
		                                ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
		{
			return Ein_lagern_AO(AO, EinkaufDaten, Bewegungsobjekt, Geschäftspartner, Option, LEOTyp.Bestand, false, false,
				MHD, LHS, Kardex);
		}

		/// <summary>
		///     Wrapper-Funktion für Ein_lagern: Für den Einkauf.
		/// </summary>
		/// <param name="AO">Angaben über den gewünschten Artikel.</param>
		/// <param name="EinkaufDaten">Angaben über den Einkauf.</param>
		/// <param name="Bewegungsobjekt">Warenbewegungsdaten.</param>
		/// <param name="Geschäftspartner">der geschäftspartner kann leer sein!!!</param>
		/// <param name="Option">Nachkalkulationsoption: Abgleich, Rückgängig</param>
		/// <param name="EinfacheSuche">Gibt an ob die Suche nach einem Artikel vereinfacht durchgeführt werden soll</param>
		/// <param name="LagerplatzSuche">Gibt an ob die Suche nach einem Artikel ohne Berücksichtigung des Lagerplatzes durchgeführt werden soll </param>
		/// <param name="MHD">MHD nach der gesucht werden soll. Wird nur nach Artikeln gesucht die kein MHD besitzen, ist MHD null</param>
		/// <returns>0 Artikel konnte nicht eingelagert werden. Andere Zahl: Lagereinzelobjekt, bei dem etwas zum ersten Mal verändert wurde.</returns>
		public static int Ein_lagern_AO(ArtikelObjekt AO,
		                                EinkaufDaten EinkaufDaten,
		                                Lagerhistory.Bewegungsobjekt Bewegungsobjekt,
		                                Geschäftspartner.Geschäftspartner Geschäftspartner,
		                                Option Option,
		                                bool EinfacheSuche,
		                                bool LagerplatzSuche,
		                                ZephirDate MHD, Lagerhaltungsstrategien LHS)
		{
			return Ein_lagern_AO(AO, EinkaufDaten, Bewegungsobjekt, Geschäftspartner, Option, LEOTyp.Bestand, EinfacheSuche,
				LagerplatzSuche, MHD, LHS, false);
		}

		/// <summary>
		///     Wrapper-Funktion für Ein_lagern: Für den Einkauf.
		/// </summary>
		/// <param name="AO">Angaben über den gewünschten Artikel.</param>
		/// <param name="EinkaufDaten">Angaben über den Einkauf.</param>
		/// <param name="Bewegungsobjekt">Warenbewegungsdaten.</param>
		/// <param name="Geschäftspartner">Geschäftspartner des Artikels.</param>
		/// <param name="Option">Nachkalkulationsoption: Abgleich, Rückgängig</param>
		/// <param name="LeoTyp">Legt fest, nach welchem Lagertyp der gewünschte Artikel gesucht werden soll </param>
		/// <param name="EinfacheSuche">Gibt an ob die Suche nach einem Artikel vereinfacht durchgeführt werden soll</param>
		/// <param name="LagerplatzSuche">Gibt an ob die Suche nach einem Artikel ohne Berücksichtigung des Lagerplatzes durchgeführt werden soll </param>
		/// <param name="MHD">MHD nach der gesucht werden soll. Wird nur nach Artikeln gesucht die kein MHD besitzen, ist MHD null</param>
		/// <returns>0 Artikel konnte nicht eingelagert werden. Andere Zahl: Lagereinzelobjekt, bei dem etwas zum ersten Mal verändert wurde.</returns>
		public static int Ein_lagern_AO(ArtikelObjekt AO,
		                                EinkaufDaten EinkaufDaten,
		                                Lagerhistory.Bewegungsobjekt Bewegungsobjekt,
		                                Geschäftspartner.Geschäftspartner Geschäftspartner,
		                                Option Option,
		                                LEOTyp LeoTyp,
		                                bool EinfacheSuche,
		                                bool LagerplatzSuche,
		                                ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false)
		{
			LagerPlatz Lagerplatz;
			ILagerObjekt lObjekt = AO.LagerObjekt;

			// For a SingleObject, its own location is used, except for returns orders that create
			// a booking but were recorded on the standard location; those use the AO location,
			// since removal expects stock > 0 there.
			switch(lObjekt)
			{
				case SingleObject singleObject:
					Lagerplatz = singleObject.Lagerplatz;
					IArtikelPosition pos = Bewegungsobjekt.ArtPos;
					if(pos != null && pos.EinlagerungErzeugen && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Retourenbestellung &&
					   Lagerplatz.ID == LagerManager.GetStandardLagerDefaultPlatz().ID)
						Lagerplatz = AO.LagerPlatz; //hier war standardlager eingetragen, wurde in Entnahme erwartet > 0 Bestand im Lager
					break;
				default:
					Lagerplatz = AO.LagerPlatz;
					break;
			}

			// Undo books the quantity out instead and writes the accumulated removal price into
			// the AO.
			if(Option == Option.Rückgängig)
				return Aus_Um_lagern(AO.Artikel, Lagerplatz, null, AO.LagerObjekt, EinkaufDaten,
					AO.LagerplanungsObjekt == null ? PositionsTyp.Original : AO.LagerplanungsObjekt.Positionstyp,
					Bewegungsobjekt, AO.Menge, Geschäftspartner, Option, out AO.KummulierterEKPentnahme, LeoTyp, EinfacheSuche,
					LagerplatzSuche, MHD, LHS, Kardex, true);
			return Ein_lagern(AO.Artikel, Lagerplatz, AO.LagerObjekt,
				AO.LagerplanungsObjekt == null ? PositionsTyp.Original : AO.LagerplanungsObjekt.Positionstyp, EinkaufDaten, Bewegungsobjekt, AO.Menge,
				Geschäftspartner, Option, LeoTyp, EinfacheSuche, LagerplatzSuche, MHD, LHS, Kardex);
		}
	}
}
