/*
 * Builds, stores and reloads fixed-width transfer files made of 128-character records: one 711
 * header, per shipment a 712, per delivery note a 713, per article a 714 followed by its 716 texts
 * and 715 packaging records, and one 719 trailer with the record counts. A loading (Verladung) is
 * turned into this nested tree of nested record objects by ErzeugeStream or
 * ErzeugeStringMitAufzählung. The tree is then written out in a fixed depth-first order.
 * ErzeugeStream and ErzeugeContent also encode the text as IBM273 bytes into a MemoryStream. Save
 * and the ID constructor persist and reload only the text, the customer name, the number and the
 * date through the vda4913datensatz table. The static helpers pad, cut and number-check the fields
 * and pick a free transfer number per customer and year.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using DatabaseLibrary;
using System.Collections.Generic;
using WindowsControlLibrary.Misc.Encode.EBCDIC;
using WindowsControlLibrary.Globalization;

using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using System.Data;

namespace WaWi.Pakete
{
  /// <summary>
  /// Holds one transfer: the record tree while it is built from a loading, and afterwards the
  /// serialized text and its encoded bytes; the nested record classes all keep a reference back to
  /// it so their ToString can read the line-break setting.
  /// </summary>
  public class VDA4913
	{
		/// <summary>
		/// Serialized record text; filled from the database by the ID constructor or rebuilt by the
		/// Erzeuge methods, and written to the adaten column by Save.
		/// </summary>
		private string content = "";
		/// <summary>
		/// Encoded bytes of content; stays null until ErzeugeContent or ErzeugeStream has run.
		/// </summary>
		private MemoryStream stream;
		private DateTime übertragung;
		private VDA4913.Satz711 satz711;
		/// <summary>
		/// Top-level shipment records (712) in output order; each owns its delivery notes, which
		/// own their article positions.
		/// </summary>
		private List<VDA4913.Satz712> Sendungen;
		/// <summary>
		/// Trailer whose counters are added up while the tree is serialized, so its ToString must
		/// run last.
		/// </summary>
		private VDA4913.Satz719 satz719;
		private Verladung verladung;
		private string kunde = "";
		/// <summary>
		/// True only for instances built from a loading; a record loaded by ID has no loading to
		/// rebuild from, so the build methods skip the tree work for it.
		/// </summary>
		private bool erzeugbar;
		/// <summary>
		/// Read by every record's ToString except 719, which then appends CR LF; it must be set
		/// before serialization starts.
		/// </summary>
		private bool zeilenumbrüche;
		/// <summary>
		/// Zero until the first Save inserts a row; afterwards Save updates that row instead.
		/// </summary>
		private int id;
		private int übertragungsNr;

		/// <summary>
		/// Reloads a stored transfer by its key and throws an ApplicationException when no row
		/// matches. It fills only the text, number, date and customer name: the record tree and the
		/// loading stay unset, so Save returns without writing and ErzeugeStringMitAufzählung just
		/// returns the stored text.
		/// </summary>
		public VDA4913(int ID)
		{
			erzeugbar = false;

			using (IDataReaderEx ReaderDaten = DbConnection.Current.getResultReaderEx("SELECT * FROM vda4913datensatz WHERE vda4913datensatzid=" + ID.ToString()))
			{
				if (!ReaderDaten.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Datensatz nicht gefunden."));
				}
				id = ID;
				übertragung = ReaderDaten.GetDateTime("dtuebertragung");
				übertragungsNr = ReaderDaten.GetInt32("uenum");
				kunde = ReaderDaten.GetString("akundenbez");
				content = ReaderDaten.GetString("adaten");
			}	// using
		}

		/// <summary>
		/// Prepares a new transfer for a loading: the header record takes the old and new transfer
		/// numbers (each clamped to 0..99999), and the empty shipment list is filled later by
		/// ErzeugeStream or ErzeugeStringMitAufzählung.
		/// </summary>
		public VDA4913(DateTime Übertragung, Verladung Verladung, int ÜbertragungsNrAlt, int ÜbertragungsNrNeu)
		{
			satz711 = new Satz711(this, Übertragung, Verladung, ÜbertragungsNrAlt, ÜbertragungsNrNeu);
			Sendungen = new List<VDA4913.Satz712>();
			satz719 = new Satz719();

			verladung = Verladung;
			übertragung = Übertragung;
			übertragungsNr = ÜbertragungsNrNeu;
			kunde = verladung.MasterKundeBez;
			erzeugbar = true;
		}

		/// <summary>
		/// Serializes the record tree that is already built, without rebuilding it, and replaces
		/// both content and stream. The five counters are zeroed first, so repeated calls give the
		/// same trailer. For each article the 716 texts are written before its 715 packaging
		/// records; the 719 counts must match this walk, for example 2 shipments, 3 notes, 5
		/// articles, 4 texts and 6 packaging records give 2, 3, 5, 6 and 4 in the counter fields.
		/// </summary>
		public void ErzeugeContent()
		{
			StringBuilder strContent = new StringBuilder();
			strContent.Append(satz711.ToString());
			satz719.cnt712 = 0;
			satz719.cnt713 = 0;
			satz719.cnt714 = 0;
			satz719.cnt715 = 0;
			satz719.cnt716 = 0;

			satz719.cnt712 += Sendungen.Count;
			foreach (VDA4913.Satz712 satzS in Sendungen)
			{
				strContent.Append(satzS.ToString());

				satz719.cnt713 += satzS.Lieferscheine.Count;
				foreach (VDA4913.Satz713 satzLS in satzS.Lieferscheine)
				{
					strContent.Append(satzLS.ToString());

					satz719.cnt714 += satzLS.Positionen.Count;
					foreach (VDA4913.Satz714 satzA in satzLS.Positionen)
					{
						strContent.Append(satzA.ToString());
						satz719.cnt716 += satzA.Texte.Count;
						foreach (VDA4913.Satz716 satzZ in satzA.Texte)
						{
							strContent.Append(satzZ.ToString());
						}
						satz719.cnt715 += satzA.Packmittel.Count;
						foreach (VDA4913.Satz715 satzP in satzA.Packmittel)
						{
							strContent.Append(satzP.ToString());
						}
					}
				}
			}
			strContent.Append(satz719.ToString());

			content = strContent.ToString();

			// Every byte 0x25 produced by the encoding is rewritten to 0x0a before the stream is
			// built; the content string keeps its original characters.
			byte[] C = Encoding.GetEncoding(20273) /* EBCDIC Deutschland/Österreich (IBM273) */.GetBytes(content);
			for (int i = 0; i < C.Length; i++)
			{
				if (C[i] == 0x25)
				{
					C[i] = 0x0a;
				}
			}
			stream = new MemoryStream(C);
		}

		/// <summary>
		/// Builds the full record tree, packaging included, from the loading and then serializes it
		/// the same way ErzeugeContent does. Each call appends new shipment records to Sendungen,
		/// and the 719 counters are added to without being zeroed first, so a second call on the
		/// same instance repeats records and totals.
		/// </summary>
		public void ErzeugeStream(bool Zeilenumbrüche)
		{
			if (!erzeugbar)
			{
				return;
			}
			// Stored first because every record's ToString reads it through the owning instance
			// during the serialization further down.
			zeilenumbrüche = Zeilenumbrüche;
			// Each shipment gets a 712 record, but it is kept only when at least one delivery note
			// with positions ends up under it.
			foreach (Sendung3 Sendung in verladung.Sendungen)
			{
				VDA4913.Satz712 satzS = new Satz712(this, Sendung);

				List<Sendung3Position> ArtikelPositionen = Sendung.ArtikelPositionenZusammengefasst;
				if (ArtikelPositionen.Count > 0)
				{
					// LSindex maps a delivery note ID to its slot in the parallel lists
					// SatzLSListe and PositionListeProLS; for example notes arriving as IDs 5, 8,
					// 5 give {5:0, 8:1}, and the third position reuses slot 0.
					SortedList<int, int> LSindex = new SortedList<int, int>();
					List<VDA4913.Satz713> SatzLSListe = new List<VDA4913.Satz713>();
					int index = -1;
					// Maps the ID of the article position that created a 714 to that record, so
					// later equal articles of the same note can be merged into it.
					SortedList<int, VDA4913.Satz714> SatzAListe = new SortedList<int, VDA4913.Satz714>();
					List<List<Sendung3Position>> PositionListeProLS = new List<List<Sendung3Position>>();
					List<Sendung3Position> PositionListe;
					List<Sendung3Position> BearbeitetePositionen = new List<Sendung3Position>();
					// Per packaging key (ID_FürVda4913), a list of 715 records keyed by position
					// ID. It lives for the whole shipment, so packaging shared by several articles
					// is found again and not counted twice.
					SortedList<int, SortedList<int, Satz715>> packhilfsmittelListeProPacker= new SortedList<int, SortedList<int, Satz715>>();
					// Verpackungen collects every packaging or aid position whose quantity has
					// already been put into some 715; the FindeGleiche… lookups against it decide
					// whether a new record carries the real count or zero.
					List<Sendung3Position> Verpackungen = new List<Sendung3Position>();
					List<Sendung3Position> Packhilfsmittel = new List<Sendung3Position>();
					List<Sendung3Position> Sendungshilfsmittel = new List<Sendung3Position>();

					VDA4913.Satz713 satzLS;
					VDA4913.Satz714 satzA;
					// Shared by reference across all articles of this shipment and handed to each
					// hierarchy lookup; a new one is created per shipment.
					IntWrapper PositionsNr = new IntWrapper();
	
					foreach (Sendung3Position Artikelposition in ArtikelPositionen)
					{
						// Positions without a delivery note (ID 0 or below) produce no records at
						// all.
						if (Artikelposition.LieferscheinID > 0)
						{
							//satzLS suchen,Gleiche Lieferscheine vermeiden
							string lieferscheinNr = Artikelposition.Lieferschein.LieferscheinNummer.ToString();
							if (LSindex.TryGetValue(Artikelposition.LieferscheinID, out index))
							{
								satzLS = SatzLSListe[index];
								PositionListe = PositionListeProLS[index];
							}
							else
							{
								satzLS = new Satz713(this, Artikelposition.Lieferschein, Sendung.Übergabe, Artikelposition.ColKundenauftrag);
								LSindex.Add(Artikelposition.LieferscheinID, SatzLSListe.Count);
								PositionListeProLS.Add(new List<Sendung3Position>());
								PositionListe = PositionListeProLS[SatzLSListe.Count];
								SatzLSListe.Add(satzLS);
							}

							//gleiche Artikel vermeiden,vorher gleiche Artikel auch im selben LS zusammenfassen
							satzA = null;
							// The scan stops at the first earlier position of the same note that
							// has the same article state and owns a 714 record. That record's
							// Menge1 grows, for example 10 + 5 = 15, and no new line number is
							// used.
							foreach (Sendung3Position aPos in PositionListe)
							{
								if (aPos.EntsprichtArtikelStand(Artikelposition) && SatzAListe.TryGetValue(aPos.ID, out satzA))
								{
									satzA.Menge1 += Artikelposition.MengeInSendungPosition;
									break;
								}
							}
							// Artikel oder Sendeung kann keinen neuen Satz ergeben
							// Position mehrfach pro Artikel je nach Lageradresse
							if (satzA == null)
							{
								// The note's counter gives the line number: the first new article
								// of a note becomes 1, the next 2, and so on. This replaces the
								// number set from FolgebelegPositionNummerInt in the Satz714
								// constructor, and both are clamped to 0..999.
								satzA = new Satz714(this, Artikelposition);
								satzLS.LsPosNr++;
								satzA.LsPosNr = satzLS.LsPosNr;
								PositionListe.Add(Artikelposition);
								satzLS.Positionen.Add(satzA);
								SatzAListe.Add(Artikelposition.ID, satzA);
							}
							// Runs for merged and new articles alike; AddHinweis ignores empty
							// comments and texts that are already present.
							satzA.AddHinweis(Artikelposition.Kommentar);


							
							// The returned packaging chain for this article is walked in order;
							// Verpackungen is handed over as well and keeps growing as the loop
							// below marks positions as counted.
							List<Sendung3Position> Verpackungshierachien = Artikelposition.ParentTreeFür_VDA4913_Export(PositionsNr, Verpackungen);
							bool HatPM_PositionNr = false;
							VDA4913.Satz715 DefaultSatz715 = null;
							for (int i = 0; i < Verpackungshierachien.Count; i++)
							{
								Sendung3Position Hierarchieposition = Verpackungshierachien[i];
								Satz715 SatzP = null;
								// Set once any entry of the chain has label value 0, and it stays
								// set for the rest of this article; it decides whether a
								// zero-count default record may be attached.
								if (HatPM_PositionNr == false && (int)Hierarchieposition.Label == 0)
								{
									HatPM_PositionNr = true;
								}

								SortedList<int, VDA4913.Satz715> Packhilfsmittelliste_pro_Packposition = null;

								// Creates the per-packer record list on first use, so later
								// TryGetValue calls on it never see a missing key.
								if (packhilfsmittelListeProPacker.TryGetValue(Hierarchieposition.ID_FürVda4913, out Packhilfsmittelliste_pro_Packposition) == false)
								{
									Packhilfsmittelliste_pro_Packposition = new SortedList<int, Satz715>();
									packhilfsmittelListeProPacker.Add(Hierarchieposition.ID_FürVda4913, Packhilfsmittelliste_pro_Packposition);
								}
								//Packhierarchie aufbauen
								//Verpackungen
								if (Hierarchieposition.PositionTyp == Sendung3PositionTyp.Verpackung)
								{
									// Packaging that directly holds the article gets its own 715
									// under the article's position ID. When an equal packaging was
									// already counted, the record stays but with count and fill
									// quantity 0, so the 719 totals list it without doubling
									// quantities.
									if (Artikelposition.Parent.ID == Hierarchieposition.ID && Packhilfsmittelliste_pro_Packposition.TryGetValue(Artikelposition.ID, out SatzP) == false)
									{
										SatzP = new Satz715(this, Hierarchieposition, lieferscheinNr);
										SatzP.AnzahlPM = (int)Hierarchieposition.MengeInSendungPosition;
										SatzP.LsPosNr = satzA.LsPosNr;
										SatzP.ID_FürVda4913 = Hierarchieposition.ID_FürVda4913;
										Packhilfsmittelliste_pro_Packposition.Add(Artikelposition.ID, SatzP);
										if ((Hierarchieposition.bID_FürVda4913Benutzen ? Hierarchieposition.FindeGleicheSendungsPositionenMitVdaID(Verpackungen).Count : Hierarchieposition.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
										{
											Verpackungen.Add(Hierarchieposition);
										}
										else
										{
											SatzP.AnzahlPM = 0;
											SatzP.Füllmenge = 0;
										}
										satzA.Packmittel.Add(SatzP);
									}
									//Defaultsatz zur Mengenzuordnung der Verpackungen
									if (SatzP == null)
									{
										// With no direct record, earlier packaging positions of
										// the same key are searched. SatzP ends up holding the
										// result of the last lookup that ran, so a later failed
										// lookup resets it to null and the block below may still
										// create a new record.
										foreach (var item in BearbeitetePositionen)
										{
											decimal Füllmenge = Sendung3Position.FüllMengeBestimmen(item, false);
											if (item.EntsprichtPackartikelHierarchieMitMenge(Hierarchieposition) &&
												item.ID_FürVda4913 == Hierarchieposition.ID_FürVda4913 &&
												Packhilfsmittelliste_pro_Packposition.TryGetValue(item.ID, out SatzP))
											{
												if ((Hierarchieposition.bID_FürVda4913Benutzen ? Hierarchieposition.FindeGleicheSendungsPositionenMitVdaID(Verpackungen).Count : Hierarchieposition.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
												{
													// Not yet counted: a fresh record with the full
													// count is added, and the position is marked as
													// counted.
													SatzP = new Satz715(this, Hierarchieposition, lieferscheinNr);
													SatzP.AnzahlPM = (int)Hierarchieposition.MengeInSendungPosition;
													SatzP.LsPosNr = satzA.LsPosNr;
													SatzP.ID_FürVda4913 = Hierarchieposition.ID_FürVda4913;
													Verpackungen.Add(Hierarchieposition);
													if (!satzA.Packmittel.Contains(SatzP))
													{
														satzA.Packmittel.Add(SatzP);
													}
												}
												else if (!satzA.Packmittel.Contains(SatzP))
												{
													// Already counted and not yet on this article: a
													// record with count 0 that carries only the fill
													// quantity from FüllMengeBestimmen. It is attached
													// only when the chain had a label-0 entry.
													DefaultSatz715 = new Satz715(this, Hierarchieposition, lieferscheinNr);
													DefaultSatz715.Füllmenge = Füllmenge;
													DefaultSatz715.AnzahlPM = 0;
													DefaultSatz715.LsPosNr = satzA.LsPosNr;
													DefaultSatz715.ID_FürVda4913 = Hierarchieposition.ID_FürVda4913;
													if (HatPM_PositionNr)
													{
														satzA.Packmittel.Add(DefaultSatz715);
													}
												}
											}
										}
									}
									//Neu anlegen, nötig wenn gleiche Verpackungsvariante für unterschiedliche Packstücke
									if (SatzP == null)
									{
										// Same packaging variant for a different package: the new
										// record is registered under its own position ID and in
										// BearbeitetePositionen, so later articles can find it
										// through the default search above.
										SatzP = new Satz715(this, Hierarchieposition, lieferscheinNr);
										SatzP.AnzahlPM = (int)Hierarchieposition.MengeInSendungPosition;
										SatzP.LsPosNr = satzA.LsPosNr;
										SatzP.ID_FürVda4913 = Hierarchieposition.ID_FürVda4913;
										BearbeitetePositionen.Add(Hierarchieposition);
										Packhilfsmittelliste_pro_Packposition.Add(Hierarchieposition.ID, SatzP);
										//bereits enthaltene suchen, wenn was gefunden wird erhöhung vermeiden, mengen auf null
										if ((Hierarchieposition.bID_FürVda4913Benutzen ? Hierarchieposition.FindeGleicheSendungsPositionenMitIDundVdaID(Verpackungen).Count : Hierarchieposition.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
										{
											Verpackungen.Add(Hierarchieposition);
										}
										else
										{
											SatzP.AnzahlPM = 0;
											SatzP.Füllmenge = 0;
										}
										satzA.Packmittel.Add(SatzP);
									}
								}

								//Packhilfsmittel
								else if (Hierarchieposition.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
								{
									// Earlier packaging aids with the same parent and key add this
									// aid's quantity to their record, and only while this position
									// has not been counted yet; SatzP keeps the last lookup
									// result.
									foreach (Sendung3Position pos in Packhilfsmittel)
									{
										if (pos.EntsprichtÜbergeordneterPackposition(Hierarchieposition) &&
												pos.ID_FürVda4913 == Hierarchieposition.ID_FürVda4913 &&
												Packhilfsmittelliste_pro_Packposition.TryGetValue(pos.ID, out SatzP))
										{
											if ((Hierarchieposition.bID_FürVda4913Benutzen ? Hierarchieposition.FindeGleicheSendungsPositionenMitIDundVdaID(Verpackungen).Count : Hierarchieposition.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
											{
												SatzP.AnzahlPM += (int)Hierarchieposition.MengeInSendungPosition;
												Verpackungen.Add(Hierarchieposition);
											}
										}
                  }

									if (SatzP == null)
									{
                   
                    // A new aid record is stored in the per-packer list in any case. It is
                    // attached to the article only when the position was not counted before, so a
                    // repeated aid leaves no zero line here.
                    SatzP = new Satz715(this, Hierarchieposition, lieferscheinNr);
										SatzP.AnzahlPM = (int)Hierarchieposition.MengeInSendungPosition;
										SatzP.Füllmenge = 0;
										SatzP.LsPosNr = satzA.LsPosNr;
										SatzP.ID_FürVda4913 = Hierarchieposition.ID_FürVda4913;
										Packhilfsmittel.Add(Hierarchieposition);
										Packhilfsmittelliste_pro_Packposition.Add(Hierarchieposition.ID, SatzP);
										if ((Hierarchieposition.bID_FürVda4913Benutzen ? Hierarchieposition.FindeGleicheSendungsPositionenMitVdaID(Verpackungen).Count : Hierarchieposition.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
										{
											Verpackungen.Add(Hierarchieposition);
											satzA.Packmittel.Add(SatzP);
										}

                  }
                  
								}

								//Füllmennge setzen, Packmittel auf oberer Ebene auslassen
								if (Hierarchieposition.PositionTyp == Sendung3PositionTyp.Verpackung && SatzP != null && Artikelposition.Parent.ID == Hierarchieposition.ID)
								{
									SatzP.Füllmenge = Artikelposition.Einzelmenge;
									SatzP.LevelArtikel = true;
								}
								//SS
								if (Hierarchieposition.Level == 1)
								{
									foreach (Sendung3Position pos in Sendung.DirektePackhilfsmittelPositionen)
									{
										Satz715 SatzPHS = null;
										foreach (Sendung3Position BearbeiteteSS in Sendungshilfsmittel)
										{
											if (BearbeiteteSS.EntsprichtÜbergeordneterSendung(pos) &&
												BearbeiteteSS.ID_FürVda4913 == pos.ID_FürVda4913 &&
												Packhilfsmittelliste_pro_Packposition.TryGetValue(BearbeiteteSS.ID, out SatzPHS))
											{
												if ((pos.bID_FürVda4913Benutzen ? pos.FindeGleicheSendungsPositionenMitVdaID(Verpackungen).Count : pos.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
												{
													SatzPHS.AnzahlPM += (int)pos.MengeInSendungPosition;
													Verpackungen.Add(pos);
												}
											}
										}
										// A shipment aid is created only when no earlier record
										// was found and it was not counted yet; its fill quantity
										// is always 0.
										if (SatzPHS == null)
										{
											if ((pos.bID_FürVda4913Benutzen ? pos.FindeGleicheSendungsPositionenMitVdaID(Verpackungen).Count : pos.FindeGleicheSendungsPositionenMitID(Verpackungen).Count) == 0)
											{
												SatzPHS = new Satz715(this, pos, lieferscheinNr);
												SatzPHS.AnzahlPM = (int)pos.MengeInSendungPosition;
												SatzPHS.Füllmenge = 0;
												SatzPHS.LsPosNr = satzA.LsPosNr;
												SatzPHS.ID_FürVda4913 = pos.ID_FürVda4913;
												Sendungshilfsmittel.Add(pos);
												Packhilfsmittelliste_pro_Packposition.Add(pos.ID, SatzPHS);
												Verpackungen.Add(pos);
												satzA.Packmittel.Add(SatzPHS);
											}
										}
									}
								}
								//Wenn kein Pachhilfsmittel in der meteriallist vorhanden ist, trage den Auf unnötigen defaultsatz ein
								if (HatPM_PositionNr == false && i == Verpackungshierachien.Count && DefaultSatz715 != null && satzA.Packmittel.Count == 0)
								{
									satzA.Packmittel.Add(DefaultSatz715);
								}
							}
							// The order matters: sorting first brings packaging records ahead of
							// aids with the same key, then neighbouring package numbers are
							// joined, and finally equal aids are summed into one record.
							satzA.Sortieren_Satz715();
							satzA.PackstücknummernZusammenfassen_Satz715();
							satzA.PackhilfsmittelZusammenfassen();
						}
					}
					// Notes are copied in first-seen order, and a note without positions is
					// dropped, so it adds no 713 record.
					foreach (VDA4913.Satz713 satz in SatzLSListe)
					{
						if (satz.Positionen.Count > 0)
						{
							satzS.Lieferscheine.Add(satz);
						}
					}
					if (satzS.Lieferscheine.Count > 0)
					{
						Sendungen.Add(satzS);
					}
				}
			}

			// Same serialization walk as in ErzeugeContent, except that the counters are not
			// zeroed first.
			StringBuilder strContent = new StringBuilder();
			strContent.Append(satz711.ToString());
			satz719.cnt712 += Sendungen.Count;
			foreach (VDA4913.Satz712 satzS in Sendungen)
			{
				strContent.Append(satzS.ToString());

				satz719.cnt713 += satzS.Lieferscheine.Count;
				foreach (VDA4913.Satz713 satzLS in satzS.Lieferscheine)
				{
					strContent.Append(satzLS.ToString());

					satz719.cnt714 += satzLS.Positionen.Count;
					foreach (VDA4913.Satz714 satzA in satzLS.Positionen)
					{
						strContent.Append(satzA.ToString());
						satz719.cnt716 += satzA.Texte.Count;
						foreach (VDA4913.Satz716 satzZ in satzA.Texte)
						{
							strContent.Append(satzZ.ToString());
						}
						satz719.cnt715 += satzA.Packmittel.Count;
						foreach (VDA4913.Satz715 satzP in satzA.Packmittel)
						{
							strContent.Append(satzP.ToString());
						}
					}
				}
			}
			strContent.Append(satz719.ToString());

			content = strContent.ToString();

			byte[] C = Encoding.GetEncoding(20273) /* EBCDIC Deutschland/Österreich (IBM273) */.GetBytes(content);
			for (int i = 0; i < C.Length; i++)
			{
				if (C[i] == 0x25)
				{
					C[i] = 0x0a;
				}
			}
			stream = new MemoryStream(C);
		}

		/// <summary>
		/// Builds the same shipment, note and article tree as ErzeugeStream but without any 715
		/// packaging records, then returns the serialized text without encoding it or touching
		/// stream. Like ErzeugeStream it appends to Sendungen and adds to the counters on every
		/// call. An instance loaded by ID just gets its stored text back.
		/// </summary>
		public string ErzeugeStringMitAufzählung()
		{
			if (!erzeugbar)
			{
				return content;
			}
			foreach (Sendung3 Sendung in verladung.Sendungen)
			{
				VDA4913.Satz712 satzS = new Satz712(this, Sendung);

				List<Sendung3Position> ArtikelPositionen = Sendung.ArtikelPositionenZusammengefasst;
				if (ArtikelPositionen.Count > 0)
				{
					SortedList<int, int> LSindex = new SortedList<int, int>();
					List<VDA4913.Satz713> SatzLSListe = new List<VDA4913.Satz713>();
					int index = -1;
					List<VDA4913.Satz714> SatzAListe = new List<VDA4913.Satz714>();
					List<List<Sendung3Position>> PositionListeProLS = new List<List<Sendung3Position>>();
					List<Sendung3Position> PositionListe;
					List<Sendung3Position> BearbeitetePositionen = new List<Sendung3Position>();
					VDA4913.Satz713 satzLS;
					VDA4913.Satz714 satzA;
					IntWrapper PositionsNr = new IntWrapper();

					foreach (Sendung3Position Artikelposition in ArtikelPositionen)
					{
						if (Artikelposition.LieferscheinID > 0)
						{
							//satzLS suchen,Gleiche Lieferscheine vermeiden
							if (LSindex.TryGetValue(Artikelposition.LieferscheinID, out index))
							{
								satzLS = SatzLSListe[index];
								PositionListe = PositionListeProLS[index];
							}
							else
							{
								satzLS = new Satz713(this, Artikelposition.Lieferschein, Sendung.Übergabe, Artikelposition.ColKundenauftrag);
								LSindex.Add(Artikelposition.LieferscheinID, SatzLSListe.Count);
								PositionListeProLS.Add(new List<Sendung3Position>());
								PositionListe = PositionListeProLS[SatzLSListe.Count];
								SatzLSListe.Add(satzLS);
							}

							//gleiche Artikel vermeiden,vorher gleiche Artikel auch im selben LS zusammenfassen
							int AufzählungCount = 0;
							satzA = null;
							foreach (Sendung3Position aPos in PositionListe)
							{
								if (aPos.EntsprichtArtikelStand(Artikelposition))
								{
									// AufzählungCount is the position's index in PositionListe and
									// is used to index satzLS.Positionen, which grows with it.
									satzA = satzLS.Positionen[AufzählungCount];
									satzA.Menge1 += Artikelposition.MengeInSendungPosition;
									break;
								}
								AufzählungCount++;
							}
							// Artikel oder Sendeung kann keinen neuen Satz ergeben
							// Position mehrfach pro Artikel je nach Lageradresse
							if (satzA == null)
							{
								satzA = new Satz714(this, Artikelposition);
								satzLS.LsPosNr++;
								satzA.LsPosNr = satzLS.LsPosNr;
								PositionListe.Add(Artikelposition);
								satzLS.Positionen.Add(satzA);
								SatzAListe.Add(satzA);
							}
							satzA.AddHinweis(Artikelposition.Kommentar);

							// The returned chain is not used here; BearbeitetePositionen and the
							// shared counter object are passed in.
							Artikelposition.ParentTreeFür_VDA4913_Export(PositionsNr, BearbeitetePositionen);
						}
					}
					foreach (VDA4913.Satz713 satz in SatzLSListe)
					{
						if (satz.Positionen.Count > 0)
						{
							satzS.Lieferscheine.Add(satz);
						}
					}
					if (satzS.Lieferscheine.Count > 0)
					{
						Sendungen.Add(satzS);
					}
				}
			}

			StringBuilder strContent = new StringBuilder();
			strContent.Append(satz711.ToString());
			satz719.cnt712 += Sendungen.Count;
			foreach (VDA4913.Satz712 satzS in Sendungen)
			{
				strContent.Append(satzS.ToString());

				satz719.cnt713 += satzS.Lieferscheine.Count;
				foreach (VDA4913.Satz713 satzLS in satzS.Lieferscheine)
				{
					strContent.Append(satzLS.ToString());

					satz719.cnt714 += satzLS.Positionen.Count;
					foreach (VDA4913.Satz714 satzA in satzLS.Positionen)
					{
						strContent.Append(satzA.ToString());
						satz719.cnt716 += satzA.Texte.Count;
						foreach (VDA4913.Satz716 satzZ in satzA.Texte)
						{
							strContent.Append(satzZ.ToString());
						}
						satz719.cnt715 += satzA.Packmittel.Count;
						foreach (VDA4913.Satz715 satzP in satzA.Packmittel)
						{
							strContent.Append(satzP.ToString());
						}
					}
				}
			}
			strContent.Append(satz719.ToString());

			// The result also replaces content, so a later Save stores this text.
			return content = strContent.ToString();
		}

		public MemoryStream Stream
		{
			get
			{
				return stream;
			}
		}

		public DateTime Übertragung
		{
			get
			{
				return übertragung;
			}
		}

		public bool Zeilenumbrüche
		{
			get
			{
				return zeilenumbrüche;
			}
		}

		public int ÜbertragungsNr
		{
			get
			{
				return übertragungsNr;
			}
		}

		public string Content
		{
			get
			{
				return content;
			}
		}

		/// <summary>
		/// Writes the text and its key data to the database: the first call inserts and remembers
		/// the new key, later calls update that row. An instance loaded by ID has no loading and is
		/// never written.
		/// </summary>
		public void Save()
		{
			if (verladung == null)
			{
				return;
			}
			Parameter[] P = new Parameter[]
			{
				new Parameter("kundeid", verladung.MasterKundenID),
				new Parameter("verladungid", verladung.ID),
				new Parameter("akundenbez", verladung.MasterKundeBez),
				new Parameter("uenum", übertragungsNr),
				new Parameter("dtuebertragung", übertragung),
				new Parameter("adaten", content)
			};
			if (id == 0)
			{
				id = DbConnection.Current.InsertValues_ID("vda4913datensatz", P);
			}
			else
			{
				DbConnection.Current.UpdateValues("vda4913datensatz", "vda4913datensatzid=" + id.ToString(), P);
			}
		}

		/// <summary>
		/// Scales the value by 10 to the power of Nks, rounds to a whole number and fixes the
		/// width. For example (12.3456, 13, 3) gives 12345.6, then 12346 and "0000000012346".
		/// Math.Round on a decimal rounds halves to the even number, so 0.0025 with 3 places
		/// becomes 2, not 3. Numbers that are too long keep only their rightmost Length digits.
		/// </summary>
		public static string Decimal2String(decimal Dezimal, int Length, int Nks)
		{
			decimal D = Dezimal;
			for (int i = 0; i < Nks; i++)
			{
				D *= 10;
			}
			// The long cast throws an OverflowException when the scaled value leaves the range of
			// long.
			string str = ((long)Math.Round(D)).ToString();
			if (str.Length > Length)
			{
				return str.Substring(str.Length - Length);
			}
			while (str.Length < Length)
			{
				str = "0" + str;
			}
			return str;
		}

		/// <summary>
		/// Removes the stored row by key; no other tables are touched here.
		/// </summary>
		public static void Delete(int ID)
		{
			DbConnection.Current.nonquery("DELETE FROM vda4913datensatz WHERE vda4913datensatzid=" + ID.ToString());
		}

		/// <summary>
		/// Pads with leading zeros or keeps the rightmost digits: (7, 3) gives "007" and (12345, 3)
		/// gives "345".
		/// </summary>
		public static string Integer2String(int Nummer, int Length)
		{
			string str = Nummer.ToString();
			if (str.Length > Length)
			{
				return str.Substring(str.Length - Length);
			}
			while (str.Length < Length)
			{
				str = "0" + str;
			}
			return str;
		}

		/// <summary>
		/// A number counts as taken when this customer already has a stored transfer with it, in
		/// any loading of the same year.
		/// </summary>
		public static bool IstNummerVerfügbar(Verladung Verladung, int Vorschlag)
		{
			using (IDataReaderEx R = DbConnection.Current.getResultReaderEx("SELECT v.vda4913datensatzid FROM vda4913datensatz v JOIN verladung l ON l.verladungid=v.verladungid AND l.jahr=" + Verladung.Jahr.ToString() + " AND v.uenum=" + Vorschlag.ToString() + " AND v.kundeid=" + Verladung.MasterKundenID.ToString()))
			{
				return !R.Read();
			}	// using
		}

		/// <summary>
		/// Same padding and cutting rule as Integer2String, for long values.
		/// </summary>
		public static string Long2String(long Nummer, int Length)
		{
			string str = Nummer.ToString();
			if (str.Length > Length)
			{
				return str.Substring(str.Length - Length);
			}
			while (str.Length < Length)
			{
				str = "0" + str;
			}
			return str;
		}

		/// <summary>
		/// Forces a text into a fixed-width field: CR and LF become spaces, and the text is cut to
		/// Length or padded on the right with spaces. With TrimStart true, leading whitespace is
		/// removed first, because an empty character array makes TrimStart remove whitespace. For
		/// example (true, "  AB\r\n", 5) gives "AB   ". A null Str throws.
		/// </summary>
		public static string ToParsableString(bool TrimStart, string Str, int Length)
		{
			string str = TrimStart ? Str.TrimStart(new char[0]).Replace("\n", " ").Replace("\r", " ") : Str.Replace("\n", " ").Replace("\r", " ");
			if (str.Length > Length)
			{
				return str.Substring(0, Length);
			}
			while (str.Length < Length)
			{
				str += " ";
			}
			return str;
		}

		/// <summary>
		/// Picks a transfer number for the customer and year. The suggestion is returned when it is
		/// free. Otherwise the next number after the stored maximum is used, for example 4711
		/// stored gives 4712. When the customer has no number yet, or the next one would exceed
		/// 100000, number 1 is checked first and then random numbers from 1 to 99998.
		/// </summary>
		public static int VorschlagNeueNummer(Verladung Verladung, int Vorschlag)
		{
			if (IstNummerVerfügbar(Verladung, Vorschlag))
			{
				return Vorschlag;
			}
			int ret = 1;

			using (IDataReaderEx R = DbConnection.Current.getResultReaderEx("SELECT MAX(v.uenum) AS uen FROM vda4913datensatz v JOIN verladung l ON l.verladungid=v.verladungid AND l.jahr=" + Verladung.Jahr.ToString() + " AND v.kundeid=" + Verladung.MasterKundenID.ToString()))
			{
				if (R.Read() && !R.IsDBNull("uen"))
				{
					// The next number after the maximum is above every stored one, so it is
					// returned without a further check.
					ret = 1 + R.GetInt32("uen");
					if (ret <= 100000)
					{
						return ret;
					}
					ret = 1;
				}
			} // using

			// Keine Nummer gefunden oder Maximum überschritten: bis zu 10 Vorschläge auf Verfügbarkeit prüfen
			Random R2 = new Random();
			// At most ten lookups are made; after the tenth the last drawn number is returned as
			// it is.
			for (int i = 0; i < 10; i++)
			{
				using(IDataReaderEx R = DbConnection.Current.getResultReaderEx("SELECT v.uenum FROM vda4913datensatz v JOIN verladung l ON l.verladungid=v.verladungid AND l.jahr=" + Verladung.Jahr.ToString() + " AND v.kundeid=" + Verladung.MasterKundenID.ToString() + " AND v.uenum=" + ret.ToString()))
				{
					if (!R.Read())
					{
						return ret;
					}
				}	// using
				ret = R2.Next(1, 99999);
			}
			return ret;
		}

		/// <summary>
		/// Header record: receiver, sender and carrier numbers padded to 9 characters, the two
		/// transfer numbers, the date as yyMMdd and the two key codes, all on one line of 128
		/// characters.
		/// </summary>
		class Satz711
		{
			private VDA4913 vda4913;
			private int üNummerAlt;
			private int üNummerNeu;
			public DateTime ÜDatum = DateTime.MinValue;
			public VDAlagerhalterSchlüssel LhSchlüssel = VDAlagerhalterSchlüssel.DurchLieferant;
			public VDAlieferungskennung LieferKennung = VDAlieferungskennung.Standard;
			private const string blank09 = "         ";
			private const string blank69 = "                                                                     ";
			private string datenEmpfängerNummer = "         ";  // max 9
			private string datenSenderNummer = "         ";	// max 9
			private string frachtführerNummer = "         ";	// max 9

			public Satz711(VDA4913 Vda4913, DateTime Übertragung, Verladung Verladung, int ÜbertragungsNrAlt, int ÜbertragungsNrNeu)
			{
				DatenEmpfängerNummer = Verladung.Empfängernummer;
				DatenSenderNummer = Verladung.Sendernummer;
				ÜNummerAlt = ÜbertragungsNrAlt;
				ÜNummerNeu = ÜbertragungsNrNeu;
				ÜDatum = Übertragung;
				FrachtführerNummer = Verladung.FrachtführerNr;
				LhSchlüssel = Verladung.LagerhalterSchlüssel;
				LieferKennung = Verladung.Lieferungskennung;
				vda4913 = Vda4913;
			}

			public string DatenEmpfängerNummer
			{
				get
				{
					return datenEmpfängerNummer;
				}
				set
				{
					datenEmpfängerNummer = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public string DatenSenderNummer
			{
				get
				{
					return datenSenderNummer;
				}
				set
				{
					datenSenderNummer = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public int ÜNummerAlt
			{
				get
				{
					return üNummerAlt;
				}
				set
				{
					// Clamped so the 5-digit field always fits: -3 becomes 0 and 123456 becomes
					// 99999.
					üNummerAlt = Math.Min(99999, Math.Max(0, value));
				}
			}

			public int ÜNummerNeu
			{
				get
				{
					return üNummerNeu;
				}
				set
				{
					üNummerNeu = Math.Min(99999, Math.Max(0, value));
				}
			}

			public string FrachtführerNummer
			{
				get
				{
					return frachtführerNummer;
				}
				set
				{
					frachtführerNummer = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public override string ToString()
			{
				// The fields add up to 57 characters plus the two codes and 69 blanks, and
				// ToParsableString then makes it exactly 128 characters.
				string str = "71103" + datenEmpfängerNummer + datenSenderNummer + VDA4913.Integer2String(üNummerAlt, 5) + VDA4913.Integer2String(üNummerNeu, 5)
				  + ÜDatum.ToString("yyMMdd") + blank09 + frachtführerNummer + this.LhSchlüssel.VDAcode + this.LieferKennung.VDAcode + blank69;

				str = VDA4913.ToParsableString(true, str, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Shipment record: shipment number, carrier, handover time, weights, freight terms, number
		/// of packages, transport means and the target arrival time.
		/// </summary>
		class Satz712
		{
			private VDA4913 vda4913;
			public List<VDA4913.Satz713> Lieferscheine = new List<VDA4913.Satz713>();
			public DateTime ÜbergabeFF = DateTime.MinValue;
			public VDAfrankaturschlüssel Frankaturschlüssel = VDAfrankaturschlüssel.Kein;
			public bool DFÜnachVDA4920;
			public VDAtransportmittelschlüssel Transportmittelschlüssel = VDAtransportmittelschlüssel.Kein;
			public DateTime EintreffSoll = DateTime.MinValue;
			private const string blank07 = "       ";
			private const string blank09 = "         ";
			private const string blank10 = "          ";
			private const string blank14 = "              ";
			private const string blank25 = "                         ";
			private string frachtführer = "              ";	// max 14
			private string transportmittelNummer = "                         ";	// max 25
			private int anzahlPackstücke;
			private int gewichtBrutto;
			private int gewichtNetto;
			private int slbNummer;
			private string werkLieferant = "1  ";	// immer so lt. VDA

			public Satz712(VDA4913 Vda4913, Sendung3 Sendung)
			{
				decimal GewichtBrutto;
				decimal GewichtNetto;
				int AnzahlPackstücke;
				// Weights come back as decimals and are rounded to whole numbers; the setters then
				// clamp them to the 7-digit field.
				Sendung.GetGewicht(out GewichtBrutto, out GewichtNetto, out AnzahlPackstücke);
				this.SLBnummer = Sendung.Nummer;
				this.Frachtführer = Sendung.Frachtführernummer;
				this.ÜbergabeFF = Sendung.Übergabe;
				this.GewichtBrutto = (int)Math.Round(GewichtBrutto);
				this.GewichtNetto = (int)Math.Round(GewichtNetto);
				this.Frankaturschlüssel = Sendung.Frankaturschlüssel;
				this.DFÜnachVDA4920 = Sendung.DFÜnachVDA4920;
				this.AnzahlPackstücke = AnzahlPackstücke;
				this.Transportmittelschlüssel = Sendung.Transportmittelschlüssel;
				this.TransportmittelNummer = Sendung.Transportmittel;
				this.EintreffSoll = Sendung.EintreffSoll;
				vda4913 = Vda4913;
			}

			public int AnzahlPackstücke
			{
				get
				{
					return anzahlPackstücke;
				}
				set
				{
					anzahlPackstücke = Math.Min(9999, Math.Max(0, value));
				}
			}

			public int GewichtBrutto
			{
				get
				{
					return gewichtBrutto;
				}
				set
				{
					gewichtBrutto = Math.Min(9999999, Math.Max(0, value));
				}
			}

			public int GewichtNetto
			{
				get
				{
					return gewichtNetto;
				}
				set
				{
					gewichtNetto = Math.Min(9999999, Math.Max(0, value));
				}
			}

			public int SLBnummer
			{
				get
				{
					return slbNummer;
				}
				set
				{
					// Clamped to 0..99999999 so it fits the 8-digit field.
					slbNummer = Math.Min(99999999, Math.Max(0, value));
				}
			}

			public string Frachtführer
			{
				get
				{
					return frachtführer;
				}
				set
				{
					frachtführer = VDA4913.ToParsableString(true, value, 14);
				}
			}

			public string TransportmittelNummer
			{
				get
				{
					return transportmittelNummer;
				}
				set
				{
					transportmittelNummer = VDA4913.ToParsableString(true, value, 25);
				}
			}

			public override string ToString()
			{
				// A target arrival time of DateTime.MinValue is written as 10 blanks; any other
				// value becomes yyMMdd followed by HHmm, also 10 characters.
				string str = "71203" + VDA4913.Integer2String(slbNummer, 8) + werkLieferant + frachtführer + ÜbergabeFF.ToString("yyMMdd") + ÜbergabeFF.ToString("HHmm")
				  + VDA4913.Integer2String(gewichtBrutto, 7) + VDA4913.Integer2String(gewichtNetto, 7) + VDA4913.Integer2String(Frankaturschlüssel.ID, 2)
				  + (DFÜnachVDA4920 ? "1" : " ") + VDA4913.Integer2String(anzahlPackstücke, 4) + blank14
				  + VDA4913.Integer2String(Transportmittelschlüssel.ID, 2) + transportmittelNummer + blank09
				  + (EintreffSoll == DateTime.MinValue ? blank10 : EintreffSoll.ToString("yyMMdd") + EintreffSoll.ToString("HHmm")) + blank07;

				str = VDA4913.ToParsableString(true, str, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Delivery note record; its Positionen are the 714 articles, and lsPosNr is the line
		/// counter that ErzeugeStream raises for each new article.
		/// </summary>
		class Satz713
		{
			private VDA4913 vda4913;
			public List<VDA4913.Satz714> Positionen = new List<VDA4913.Satz714>();
			public DateTime VersandDatum = DateTime.MinValue;
			public VDAversandart Versandart = VDAversandart.Kein;
			private const string blank07 = "       ";
			private const string blank09 = "         ";
			private const string blank10 = "          ";
			private const string blank12 = "            ";
			private string abladestelle = "     ";	// max 5
			private string auftragsnummer = "            ";	// max 12
			private string lagerKunde = "       ";	// max 7
			private string lieferantenNr = "         ";	// max 9
			private string werkKunde = "   ";	// max 3
			private string zeichenKundeLAB = "    ";	// max 6
			private int lieferscheinNr;
			private int lsPosNr;

			/// <summary>
			/// LieferantenNr is not set here, so it stays nine blanks in the output. LsPosNr starts
			/// at 0, so the first article of a note gets line number 1.
			/// </summary>
			public Satz713(VDA4913 Vda4913, Sendung3Lieferschein S3ls, DateTime Übergabe, string Auftragsnummer)
			{
				vda4913 = Vda4913;
				this.LieferscheinNr = S3ls.LieferscheinNummer;
				this.VersandDatum = Übergabe;
				this.Abladestelle = S3ls.VDAabladestelle;
				this.Versandart = S3ls.Versandart;
				this.ZeichenKundeLAB = S3ls.ZeichenKunde;
				this.Auftragsnummer = Auftragsnummer;
				this.WerkKunde = S3ls.VDAwerk;
				this.LagerKunde = S3ls.LagerKunde;
			}

			public int LieferscheinNr
			{
				get
				{
					return lieferscheinNr;
				}
				set
				{
					lieferscheinNr = Math.Min(99999999, Math.Max(0, value));
				}
			}

			public int LsPosNr
			{
				get
				{
					return lsPosNr;
				}
				set
				{
					// Clamped to 999, so from the 999th article of a note on, every new article
					// gets the same line number.
					lsPosNr = Math.Min(999, Math.Max(0, value));
				}
			}

			public string Abladestelle
			{
				get
				{
					return abladestelle;
				}
				set
				{
					abladestelle = VDA4913.ToParsableString(true, value, 5);
				}
			}

			public string Auftragsnummer
			{
				get
				{
					return auftragsnummer;
				}
				set
				{
					auftragsnummer = VDA4913.ToParsableString(true, value, 12);
				}
			}

			public string LagerKunde
			{
				get
				{
					return lagerKunde;
				}
				set
				{
					lagerKunde = VDA4913.ToParsableString(true, value, 7);
				}
			}

			public string LieferantenNr
			{
				get
				{
					return lieferantenNr;
				}
				set
				{
					lieferantenNr = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public string WerkKunde
			{
				get
				{
					return werkKunde;
				}
				set
				{
					werkKunde = VDA4913.ToParsableString(true, value, 3);
				}
			}

			public string ZeichenKundeLAB
			{
				get
				{
					return zeichenKundeLAB;
				}
				set
				{
					// The setter always pads to 6 characters; ToString relies on at least 4 of
					// them for its Substring call.
					zeichenKundeLAB = VDA4913.ToParsableString(true, value, 6);
				}
			}

			public override string ToString()
			{
				// The customer mark appears twice: its first 4 characters near the front and the
				// full 6 characters near the end; "00000000" and the blank runs are fixed filler.
				string str = "71303" + VDA4913.Integer2String(lieferscheinNr, 8) + VersandDatum.ToString("yyMMdd") + abladestelle
				  + VDA4913.Integer2String(Versandart.ID, 2) + ZeichenKundeLAB.Substring(0, 4)
				  + Auftragsnummer + "      " + werkKunde + "00000000          " + lagerKunde + lieferantenNr + "                  " + ZeichenKundeLAB + "                   ";

				str = VDA4913.ToParsableString(true, str, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Article record: part numbers, origin country, quantities with units, line number, batch
		/// and the usage, preference, customs and change flags; it owns the article's texts (716)
		/// and packaging (715).
		/// </summary>
		class Satz714
		{
			private VDA4913 vda4913;
			public List<VDA4913.Satz715> Packmittel = new List<VDA4913.Satz715>();
			public List<VDA4913.Satz716> Texte = new List<VDA4913.Satz716>();
			public VDAverwendungsschlüssel Verwendungsschlüssel = VDAverwendungsschlüssel.Serie;
			public VDApräferenzschlüssel Präferenzschlüssel = VDApräferenzschlüssel.G;
			public bool Änderung;
			public bool Zollgut;
			public int Ursprungsland = VDAländerschlüssel.Deutschland.ID;
			private decimal menge1;
			private decimal menge2;
			public string Einheit1 = "";
			public string Einheit2 = "";
			private int lsPosNr;
			private const string blank08 = "        ";
			private const string blank15 = "               ";
			private const string blank22 = "                      ";
			private string chargenNr = "               ";	// max 15
			private string sachnummer = "                      ";	// max 22
			private string sachnummer2 = "                      ";	// max 22

			/// <summary>
			/// A text record is created only when there is a change reason or a best-before date.
			/// It goes to index 0, ahead of any later comments. Änderung is set only by the reason,
			/// and ÄnderungsgrundGleich depends on this order.
			/// </summary>
			public Satz714(VDA4913 Vda4913, Sendung3Position ArtikelPosition)
			{
				vda4913 = Vda4913;
				Sachnummer2 = ArtikelPosition.Sachnummer;
				Sachnummer = ArtikelPosition.Artikelnummer;   // Satz 715 nicht vergessen
				Ursprungsland = ArtikelPosition.Länderschlüssel;
				Menge1 = ArtikelPosition.MengeInSendungPosition;
				// Unit short code taken from the sales unit of the base article.
				Einheit1 = VDAhelper.Einheit2Kurzzeichen(ArtikelPosition.Artikel.BasisArtikel.VKEinheit);
				LsPosNr = ArtikelPosition.FolgebelegPositionNummerInt;
				ChargenNr = ArtikelPosition.ColChargennummer;
				Verwendungsschlüssel = ArtikelPosition.Verwendungsschlüssel;
				Präferenzschlüssel = ArtikelPosition.Präferenzschlüssel;
				Zollgut = ArtikelPosition.Zollpflicht;
				string ÄndGrund = ArtikelPosition.Änderungsgrund;
				DateTime MHD = ArtikelPosition.MHD;
				if (ÄndGrund == "" && MHD == DateTime.MinValue)
				{
					return;
				}
				VDA4913.Satz716 Text = new VDA4913.Satz716(vda4913);
				if (ÄndGrund != "")
				{
					Änderung = true;
					Text.Text1 = ÄndGrund;
				}
				if (MHD != DateTime.MinValue)
				{
					Text.Text2 = MHD.ToString("dd.MM.yyyy");
				}
				Texte.Insert(0, Text);
			}

			public decimal Menge1
			{
				get
				{
					return menge1;
				}
				set
				{
					// Clamped to 0..9999999999; written with 3 decimals in a 13-digit field, so
					// 25.5 becomes "0000000025500".
					menge1 = Math.Min(new decimal(9999999999L), Math.Max(new decimal(0), value));
				}
			}

			public decimal Menge2
			{
				get
				{
					return menge2;
				}
				set
				{
					menge2 = Math.Min(new decimal(9999999999L), Math.Max(new decimal(0), value));
				}
			}

			public int LsPosNr
			{
				get
				{
					return lsPosNr;
				}
				set
				{
					lsPosNr = Math.Min(999, Math.Max(0, value));
				}
			}

			public string ChargenNr
			{
				get
				{
					return chargenNr;
				}
				set
				{
					chargenNr = VDA4913.ToParsableString(true, value, 15);
				}
			}

			public string Sachnummer
			{
				get
				{
					return sachnummer;
				}
				set
				{
					sachnummer = VDA4913.ToParsableString(true, value, 22);
				}
			}

			public string Sachnummer2
			{
				get
				{
					return sachnummer2;
				}
				set
				{
					sachnummer2 = VDA4913.ToParsableString(true, value, 22);
				}
			}

			/// <summary>
			/// Splits a comment into up to three 40-character lines: 40 characters or fewer use
			/// Text1; 41 to 80 use Text1 and Text2; longer ones use all three, and the Text3 setter
			/// cuts everything after character 120. For example 95 characters give 40, 40 and 15. A
			/// text equal in all three padded lines to an existing one is not added again.
			/// </summary>
			public void AddHinweis(string Hinweis)
			{
				if (Hinweis == "")
				{
					return;
				}
				VDA4913.Satz716 Text = new VDA4913.Satz716(vda4913);

				if (Hinweis.Length <= 40)
				{
					Text.Text1 = Hinweis;
				}
				if (Hinweis.Length > 80)
				{
					Text.Text1 = Hinweis.Substring(0, 40);
					Text.Text2 = Hinweis.Substring(40, 40);
					Text.Text3 = Hinweis.Substring(80);
				}
				else if (Hinweis.Length > 40)
				{
					Text.Text1 = Hinweis.Substring(0, 40);
					Text.Text2 = Hinweis.Substring(40);
				}
				foreach (VDA4913.Satz716 Z in Texte)
				{
					if (Text.Text1 == Z.Text1 && Text.Text2 == Z.Text2 && Text.Text3 == Z.Text3)
					{
						return;
					}
				}
				Texte.Add(Text);
			}

			public bool ÄnderungsgrundGleich(string Änderungsgrund)
			{
				// True when the change text at index 0 equals the given reason; without a change
				// flag or texts, only "" matches.
				return ((Änderung && Texte.Count > 0) ? Texte[0].Text1 : "") == Änderungsgrund;
			}
		  /// <summary>
		  /// Sums equal packaging aid records. For each pair that matches in EnstprichtSatz715 and
		  /// where both are aids, the second count is added to the first, for example 2 + 3 = 5,
		  /// and the second is removed; j is lowered so the item that moved into the freed slot is
		  /// checked too.
		  /// </summary>
		  internal void PackhilfsmittelZusammenfassen()
		  {
        for (int i = 0; i < this.Packmittel.Count; i++)
        {
		      for (int j = i+1; j < this.Packmittel.Count; j++)
		      {
		        if (this.Packmittel[i].EnstprichtSatz715(this.Packmittel[j]))
		        {
		          VDA4913.Satz715 PM1 = this.Packmittel[i];
		          VDA4913.Satz715 PM2 = this.Packmittel[j];
		          if (PM1.Typ == PM2.Typ && PM1.Typ == Sendung3PositionTyp.Packhilfsmittel)
		          {
		            PM1.AnzahlPM += PM2.AnzahlPM;
		            this.Packmittel.Remove(PM2);
		            j--;
		          }

            }
          }

		    }
      }

		  /// <summary>
		  /// Sortieren von Packstücknummern, kein einfluss auf Export
		  /// Verpackung von kleiner bis größer
		  /// nach PackhelferID (PM_PositionNr)
		  /// </summary>
		  internal void PackStücknummernSortieren_Satz715()
		  {
        // Swaps two packaging records on the same level when the earlier one has the larger first
        // package number; records of other types are not moved.
        for (int i = 0; i < this.Packmittel.Count; i++)
        {
          for (int j = i+1; j < this.Packmittel.Count; j++)
          {
		        int Psn1 = this.Packmittel[i].PsnVonZahl;
		        int Psn2 = this.Packmittel[j].PsnVonZahl;
		        bool PH1 = this.Packmittel[i].Typ == Sendung3PositionTyp.Verpackung;
		        bool PH2 = this.Packmittel[j].Typ == Sendung3PositionTyp.Verpackung;

            //Sortierung Packstücknummer
		        if (PH1 && PH2 && this.Packmittel[i].Level == this.Packmittel[j].Level && Psn1 > Psn2)
		        {
		          VDA4913.Satz715 Poshelf1 = this.Packmittel[i];
		          VDA4913.Satz715 Poshelf2 = this.Packmittel[j];

		          this.Packmittel[i] = Poshelf2;
		          this.Packmittel[j] = Poshelf1;
            }
          }

		    }
      }

		  /// <summary>
		  /// Joins equal records whose package number ranges touch. The local names mix up from and
		  /// to: the first pair holds record i's from and to numbers, the second pair record j's.
		  /// Example: i covers 345678001–345678002 and j 345678003–345678005; since 2 = 3 − 1, i
		  /// becomes 345678001–345678005, the counts are added and j is removed.
		  /// </summary>
		  internal void PackstücknummernZusammenfassen_Satz715()
		  {
		    for (int i = 0; i < this.Packmittel.Count; i++)
		    {
		      for (int j = i+1; j < this.Packmittel.Count; j++)
		      {
		        if (this.Packmittel[i].EnstprichtSatz715(this.Packmittel[j]))
		        {
		          int Psn1Bis = this.Packmittel[i].PsnVonZahl;
		          int Psn2Bis = this.Packmittel[i].PsnBisZahl;
		          int Psn1Von = this.Packmittel[j].PsnVonZahl;
		          int Psn2Von = this.Packmittel[j].PsnBisZahl;

              //Zusammenfassung Packstücknummer

		          if (Psn2Bis == Psn1Von-1 || Psn1Bis == Psn2Von+1)
		          {
		            VDA4913.Satz715 Packmittel1 = this.Packmittel[i];
                VDA4913.Satz715 Packmittel2 = this.Packmittel[j];

                Packmittel1.AnzahlPM += Packmittel2.AnzahlPM;
                // Extends the end when j follows i, or the start when j comes before i; blank
                // package numbers read as 0 and do not match.
                if (Psn2Bis == Psn1Von-1)
                {
                  Packmittel1.PsnBis = Packmittel2.PsnBis;
                }
                else if (Psn1Bis == Psn2Von+1)
                {
                  Packmittel1.PsnVon = Packmittel2.PsnVon;
                }
		            this.Packmittel.Remove(Packmittel2);
		            j--;
		          }
		        }
		      }

        }
      }

      /// <summary>
      /// Sendungshilfsmittel müssen vor den Verpackungen stehen
      /// </summary>
      internal void Sortieren_Satz715()
      {
        // Moves packaging records ahead of aid records with the same key by swapping pairs. PH is
        // created but never filled.
        List<VDA4913.Satz715> PH = new List<VDA4913.Satz715>();
        for (int i = 0; i < this.Packmittel.Count; i++)
        {
          for (int j = i+1; j < this.Packmittel.Count; j++)
          {
            if (this.Packmittel[i].Typ == Sendung3PositionTyp.Packhilfsmittel
                && this.Packmittel[j].Typ == Sendung3PositionTyp.Verpackung
                && this.Packmittel[i].ID_FürVda4913 == this.Packmittel[j].ID_FürVda4913)
            {
                VDA4913.Satz715 Packmittel1 = this.Packmittel[i];
                VDA4913.Satz715 Packmittel2 = this.Packmittel[j];
                this.Packmittel[i] = Packmittel2;
                this.Packmittel[j] = Packmittel1;
            }
          }
	      }

      }
		  public override string ToString()
			{
				// The text before the padding is 128 characters when Einheit1, Einheit2 and the
				// usage code each add 2 characters and the preference letter 1; the padding or
				// cutting below fixes the length either way.
				string str = "71403" + sachnummer2 + sachnummer + VDA4913.Integer2String(Ursprungsland, 3) + VDA4913.Decimal2String(menge1, 13, 3) + VDA4913.ToParsableString(true, Einheit1, 2) + VDA4913.Decimal2String(menge2, 13, 3) + VDA4913.ToParsableString(true, Einheit2, 2) + "000 " + VDA4913.Integer2String(lsPosNr, 3) + " " + chargenNr + Verwendungsschlüssel.Code + blank08 + Präferenzschlüssel.Buchstabe + (Zollgut ? "1  " : "   ") + (Änderung ? " T" : "  ") + blank08;

				str = VDA4913.ToParsableString(true, str, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Packaging or aid record: part numbers, count, line number, fill quantity, first and last
		/// package number, dimensions, stacking factor and label and pack codes. Equality goes by
		/// the source position ID only, which List.Contains uses in ErzeugeStream.
		/// </summary>
		class Satz715
		{
			private VDA4913 vda4913;
			private bool hatLabelkennung;
			public WaWi.Belege.Interfaces.EnumLabelkennung Labelkennung = EnumLabelkennung.S;
			private VDApackkennung Packkennung = VDApackkennung.kein;

			//Position Vorhanden 
			public bool LevelArtikel;
			private decimal anzahlPM;
			private decimal füllmenge;
			private int breite;
			private int höhe;
			private int länge;
			public int level;
			private int lsPosNr;
			public int Sendung3PositionID;
			private int stapelfaktor;
			/// <summary>
			/// Grouping key of the source position; records with different keys are never merged or
			/// reordered against each other.
			/// </summary>
			public long ID_FürVda4913;	//Merken für mengenzusammenfassung

			private const string blank09 = "         ";
			private const string blank15 = "               ";
			private const string blank22 = "                      ";
			private string psnBis = "         ";	// max 9  Letzte Packstücknummer oder nichts
			private string psnVon = "         ";	// max 9  Erste oder einzelne Packstücknummer
			private string sachnummer = "                      ";	// max 22
			private string sachnummer2 = "                      ";	// max 22
			private Sendung3PositionTyp typ;

			public Satz715(VDA4913 Vda4913, Sendung3Position PackPos, string LSNummer)
			{
				vda4913 = Vda4913;
				this.Sendung3PositionID = PackPos.ID;
				Sachnummer2 = PackPos.Sachnummer;
				Sachnummer = PackPos.Artikelnummer;
				// Package numbers are made only for packaging with a label type; a number of 0
				// becomes blank, and aids or unlabelled packaging always get blank package numbers
				// and a blank label letter.
				if (PackPos.Labelkennung != VDAlabelkennung.keine && PackPos.PositionTyp == Sendung3PositionTyp.Verpackung)
				{
          this.PsnVon = PackPos.PackstücknummerVon == 0 ? "" : PackstückNummerGenerieren(PackPos.PackstücknummerVon, LSNummer);
          this.PsnBis = PackPos.PackstücknummerBis == 0 ? "" : PackstückNummerGenerieren(PackPos.PackstücknummerBis, LSNummer);
          hatLabelkennung = true;
        }
				else 
				  hatLabelkennung = false;

				// Dimensions and stacking factor are written straight into the fields, past the
				// clamping setters.
				PackPos.GetMaße(ref länge, ref breite, ref höhe, ref stapelfaktor);

				Labelkennung = PackPos.GetEnumLabelkennung(PackPos.EnumLabelkennungAuto);
        Packkennung = PackPos.Packkennung;
				this.typ = PackPos.PositionTyp;
				level = PackPos.Level;
			}

			public Sendung3PositionTyp Typ
			{
				get
				{
					return typ;
				}
			}

			public decimal AnzahlPM
			{
				get
				{
					return anzahlPM;
				}
				set
				{
					// Clamped at zero from below, so the zeroed counts used for already-counted
					// packaging stay 0.
					anzahlPM = Math.Min(new decimal(9999999999999), Math.Max(new decimal(0), value));
				}
			}

			public decimal Füllmenge
			{
				get
				{
					return füllmenge;
				}
				set
				{
					füllmenge = Math.Min(new decimal(9999999999L), Math.Max(new decimal(0), value));
				}
			}

			public int Breite
			{
				get
				{
					return breite;
				}
				set
				{
					breite = Math.Min(9999, Math.Max(0, value));
				}
			}

			public int Höhe
			{
				get
				{
					return höhe;
				}
				set
				{
					höhe = Math.Min(9999, Math.Max(0, value));
				}
			}

			public int Länge
			{
				get
				{
					return länge;
				}
				set
				{
					länge = Math.Min(9999, Math.Max(0, value));
				}
			}

			public int Level
			{
				get
				{
					return level;
				}
			}

			public int LsPosNr
			{
				get
				{
					return lsPosNr;
				}
				set
				{
					lsPosNr = Math.Min(999, Math.Max(0, value));
				}
			}

			public int PsnBisZahl
			{
				get
				{
					int psnBisZahl = 0;
					// int.TryParse allows the padding spaces around the digits; a blank field
					// fails and reads as 0.
					if (int.TryParse(psnBis, out psnBisZahl))
					{
						return psnBisZahl;
					}
					else
					{
						return 0;
					}
				}
			}

			public int PsnVonZahl
			{
				get
				{
					int psnVonZahl = 0;
					if (int.TryParse(psnVon, out psnVonZahl))
					{
						return psnVonZahl;
					}
					else
					{
						return 0;
					}
				}
			}

			public int Stapelfaktor
			{
				get
				{
					return stapelfaktor;
				}
				set
				{
					stapelfaktor = Math.Min(9, Math.Max(0, value));
				}
			}

			/// <summary>
			/// Three characters: S, M or G when a label type is present and a blank otherwise, then
			/// the two-character pack code or two blanks.
			/// </summary>
			private string LVEkennung
			{
				get
				{
					string erg;
					if (!hatLabelkennung)
					{
						erg = " ";
					}
					else if (Labelkennung ==  EnumLabelkennung.S)
					{
						erg = "S";
					}
					else if (Labelkennung == EnumLabelkennung.M)
					{
						erg = "M";
					}
					else
					{
						erg = "G";
					}

					if (Packkennung == VDApackkennung.E)
					{
						erg += "E ";
					}
					else if (Packkennung == VDApackkennung.MD)
					{
						erg += "MD";
					}
					else if (Packkennung == VDApackkennung.MK)
					{
						erg += "MK";
					}
					else if (Packkennung == VDApackkennung.ML)
					{
						erg += "ML";
					}
					else
					{
						erg += "  ";
					}
					return erg;
				}
			}

			public string PsnBis
			{
				get
				{
					return psnBis;
				}
				set
				{
					psnBis = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public string PsnVon
			{
				get
				{
					return psnVon;
				}
				set
				{
					psnVon = VDA4913.ToParsableString(true, value, 9);
				}
			}

			public string Sachnummer
			{
				get
				{
					return sachnummer;
				}
				set
				{
					sachnummer = VDA4913.ToParsableString(true, value, 22);
				}
			}

			public string Sachnummer2
			{
				get
				{
					return sachnummer2;
				}
				set
				{
					sachnummer2 = VDA4913.ToParsableString(true, value, 22);
				}
			}

			/// <summary>
			/// mit Exportschnittstelle identisch
			/// </summary>
			public bool EnstprichtSatz715(Satz715 Vergleich)
			{
				return this.sachnummer == Vergleich.sachnummer && this.lsPosNr == Vergleich.lsPosNr &&
						this.füllmenge == Vergleich.füllmenge && this.Labelkennung == Vergleich.Labelkennung &&
						this.Packkennung == Vergleich.Packkennung && ID_FürVda4913 == Vergleich.ID_FürVda4913 &&
						this.Typ == Vergleich.Typ && (this.Typ == Sendung3PositionTyp.Packhilfsmittel || this.Level == Vergleich.Level);
			}

      public override bool Equals(object Obj)
			{
				//Prüfung gegen nicht nullable globale Variablen Sendung3PositionID
				if (Obj == null)
				{
					return false;
				}
				Satz715 Satz = Obj as Satz715;
				if (Satz == null)
				{
					return false;
				}
				return Sendung3PositionID == Satz.Sendung3PositionID;
			}

			public bool Equals(Satz715 DS)
			{
				if (DS == null)
				{
					return false;
				}
				return Sendung3PositionID == DS.Sendung3PositionID;
			}

			/// <summary>
			/// Matches Equals, which compares only the source position ID.
			/// </summary>
			public override int GetHashCode()
			{
				return Sendung3PositionID;
			}

			/// <summary>
			/// Pads the package number to at least 3 digits and puts the last 6 characters of the
			/// delivery note number in front. For example 7 with "12345678" gives "345678" + "007"
			/// = "345678007". From 1000 upward the result has 10 characters, and the PsnVon or
			/// PsnBis setter cuts it to the first 9.
			/// </summary>
			private string PackstückNummerGenerieren(int Packstücknummer, string LSNr)
			{
				string PSN = "";

				int Stellen = Packstücknummer.ToString().Length;

				if (Stellen == 1)
				{
					PSN = "00" + Packstücknummer.ToString();
				}
				else if (Stellen == 2)
				{
					PSN = "0" + Packstücknummer.ToString();
				}
				else
				{
					PSN = Packstücknummer.ToString();
				}

				if (LSNr.Length > 6)
				{
					LSNr = LSNr.Substring(LSNr.Length - 6);
				}

				return LSNr + PSN;
			}

			public override string ToString()
			{

				// A package number range whose end equals its start is written as a single number
				// followed by 9 blanks.
				string str = "71503" + sachnummer2 + sachnummer + VDA4913.Decimal2String(anzahlPM, 13, 0) + VDA4913.Integer2String(lsPosNr, 3) + VDA4913.Decimal2String(füllmenge, 13, 3) + psnVon + (psnBis == psnVon ? blank09 : psnBis) + VDA4913.Integer2String(länge, 4) + VDA4913.Integer2String(breite, 4) + VDA4913.Integer2String(höhe, 4) + VDA4913.Integer2String(stapelfaktor, 1) + blank15 + LVEkennung + " ";

				str = VDA4913.ToParsableString(true, str, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Text record with three 40-character lines; each setter pads or cuts to 40 characters.
		/// </summary>
		class Satz716
		{
			private VDA4913 vda4913;
			private const string blank40 = "                                        ";	// 40 chars
			private string text1 = "                                        ";	// max 40
			private string text2 = "                                        ";	// max 40
			private string text3 = "                                        ";	// max 40

			public Satz716(VDA4913 Vda4913)
			{
				vda4913 = Vda4913;
			}

			public string Text1
			{
				get
				{
					return text1;
				}
				set
				{
					text1 = VDA4913.ToParsableString(true, value, 40);
				}
			}

			public string Text2
			{
				get
				{
					return text2;
				}
				set
				{
					text2 = VDA4913.ToParsableString(true, value, 40);
				}
			}

			public string Text3
			{
				get
				{
					return text3;
				}
				set
				{
					text3 = VDA4913.ToParsableString(true, value, 40);
				}
			}

			public override string ToString()
			{
				// The leading whitespace of the first line is kept, because trimming is off here;
				// 5 + 120 characters are padded to 128.
				string str = VDA4913.ToParsableString(false, "71602" + text1 + text2 + text3, 128);
				if (vda4913.Zeilenumbrüche)
				{
					str += "\r\n";
				}
				return str;
			}
		}

		/// <summary>
		/// Trailer with one counter per record type from 712 to 716; the serialization walks fill
		/// the counters, and they are written as 7 digits each. It is written without a line break,
		/// since it does not read the line-break setting.
		/// </summary>
		class Satz719
		{
			public int cnt712;
			public int cnt713;
			public int cnt714;
			public int cnt715;
			public int cnt716;
			private const string blank30 = "                              ";	// 30 chars

			public override string ToString()
			{
				// The counters appear in the order 712, 713, 714, 715, 716, between fixed leading
				// and trailing digit blocks and trailing blanks.
				string str = VDA4913.ToParsableString(true, "719020000001" + VDA4913.Integer2String(cnt712, 7) + VDA4913.Integer2String(cnt713, 7) + VDA4913.Integer2String(cnt714, 7) + VDA4913.Integer2String(cnt715, 7) + VDA4913.Integer2String(cnt716, 7) + "000000000000010000000" + "                                                            ", 128);
				return str;
			}
		}
	}
}
