/*
 * Turns shipment data into printable delivery notes. Init fills one Druck_Lieferschein from a
 * shipment delivery note and its shipment: sender data comes from the current client, recipient
 * data from the note, and order numbers and the earliest goods-issue date from the database. It
 * also groups the note's article positions into print positions, each carrying a list of packaging
 * rows. Equivalent packages and packaging aids are merged into one row whose VerpacktIn count
 * grows, while the Packpositionen list passed in by the caller records each package ID already
 * handled, so a package is counted once even when it holds several articles or the same list is
 * passed to several Init calls. LieferscheineDrucken then sorts each position's rows, fills header
 * and line tables, optionally logs them to XML and either returns the data or opens a print
 * preview.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections;
using System.Data;


using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;

using MapiSupport.SmtpMail;

using FormularModul;
using static FormularModul.Formularmasken;

using WaWi.Belege.Interfaces;
using WaWi.Belege.Base;

using System.IO;

using WindowsControlLibrary.Misc;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;

namespace WaWi.Pakete
{
	/// <summary>
	/// One printable delivery note: public fields hold the header values, and the private
	/// collections hold the print positions and the registries Init uses to find equivalent
	/// positions.
	/// </summary>
	public class Druck_Lieferschein
	{
		#region Variablen
		/// <summary>
		/// Sender block: Lief1 is the client's company name and Lief2 to LiefOrt its address; Lief0
		/// holds the loading's sender number, VersWerk and VersAblst the plant and unloading point
		/// of the note.
		/// </summary>
		public string
			Lief0 = "",
			Lief1 = "",
			Lief2 = "",
			Lief3 = "",
			LiefPlz = "",
			LiefOrt = "",
			LiefLand = "",
			VersWerk = "",
			VersAblst = "";

		/// <summary>
		/// Recipient block; Empf1 becomes the customer designation parsed from the note's positions
		/// or, failing that, the shipment customer's designation.
		/// </summary>
		public string
			LSnum = "",
			Lagerkunde = "",
			Empf1 = "",
			Empf2 = "",
			Empf3 = "",
			EmpfPlz = "",
			EmpfOrt = "",
			EmpfLand = "",
			IhrZeichen = "",
			ZusatzBest = "";

		public WaWi.Belege.Interfaces.VDAversandart Versandart = VDAversandart.Kein;
		public WaWi.Belege.Interfaces.VDAfrankaturschlüssel Frankaturschlüssel = VDAfrankaturschlüssel.Kein;

		public Sendung3Lieferschein Sendung3Lieferschein;

		/// <summary>
		/// MinValue marks "no date yet"; Init lowers it to the earliest goods-issue date, and
		/// printing turns MinValue into an empty field.
		/// </summary>
		public DateTime DatumVers = DateTime.MinValue;

		/// <summary>
		/// Distinct, trimmed, non-empty document numbers from the query in Init, in first-seen
		/// order; printed one per line.
		/// </summary>
		public List<string> BestNr = new List<string>();
		public List<string> AuftrNr = new List<string>();

		/// <summary>
		/// Summed in kg during Init; gross also receives the weight of each packaging position
		/// once, net only article weights.
		/// </summary>
		public decimal GewBrutto = 0;
		public decimal GewNetto = 0;

		/// <summary>
		/// Print positions keyed by the Sendung3Position ID of the shipment position that created
		/// them; later positions with the same article state are merged into that entry instead of
		/// being added.
		/// </summary>
		SortedList<int, Druck_Lieferscheinposition> dlspList = new SortedList<int, Druck_Lieferscheinposition>();

		/// <summary>
		/// Shipment positions that created an entry in dlspList, scanned with
		/// EntsprichtArtikelStand to find a position to merge into. Init clears none of these
		/// collections, so a second Init on the same object keeps merging into the positions of the
		/// first call.
		/// </summary>
		private List<Sendung3Position> erfassteArtikelpositionen = new List<Sendung3Position>(); 

		/// <summary>
		/// Article positions whose direct packaging already has a row, searched for an equivalent
		/// packaging hierarchy with quantity.
		/// </summary>
		private List<Sendung3Position> erfassteDirekteVerpackungsPositionen = new List<Sendung3Position>();
		/// <summary>
		/// Level-1 packaging aids of the shipment that already have a row, searched with
		/// EntsprichtÜbergeordneterSendung.
		/// </summary>
		private List<Sendung3Position> erfassteÜbergeordnetePackhilfsmittelPositionen = new List<Sendung3Position>();

		//dlsp.id, sendung3position.id
		private SortedList<int, List<Sendung3Position>> erfasstePackhilfsmittelPositionenNachDlspID = new SortedList<int, List<Sendung3Position>>();
		/// <summary>
		/// Per print position ID, the packaging and packaging-aid positions already represented, so
		/// matching only happens inside one print position.
		/// </summary>
		private SortedList<int, List<Sendung3Position>> erfassteVerpackungsPositionenNachDlspID = new SortedList<int, List<Sendung3Position>>();

		#endregion

		#region Funktionen
		/// <summary>
		/// Initialisiert die Lieferschein-Daten aus dem Sendungslieferschein und der Sendung
		/// </summary>
		public void Init(Sendung3Lieferschein S3ls, Sendung3 S, SortedList<int, int> Packpositionen)
		{
			this.Sendung3Lieferschein = S3ls;

			// ======= Absender ======
			LSnum = S3ls.LieferscheinNr;
			VersWerk = S3ls.VDAwerk;
			VersAblst = S3ls.VDAabladestelle;

			IhrZeichen = S3ls.ZeichenKunde;
			Lagerkunde = S3ls.LagerKunde;

			Versandart = S3ls.Versandart;
			Frankaturschlüssel = S.Frankaturschlüssel;

			ZusatzBest = S3ls.Zusatzdaten;

			//Hier steht die Kundennummer drin
			Lief0 = S.Verladung.Sendernummer;

			//Firmenname
			Lief1 = Mandant.Current.Firma1;
			// Without a client address, street, PO box, postcode, country and city stay empty
			// strings.
			if (Mandant.Current.Anschrift != null)
			{
				var AnschriftM = Mandant.Current.Anschrift;
				Lief2 = AnschriftM.Straße;
				Lief3 = AnschriftM.Postfach;
				LiefPlz = AnschriftM.Plz;
				LiefLand = AnschriftM.Ländercode;
				LiefOrt = AnschriftM.Ort;
			}

			// ====== Empfänger =====
			var KundenNummer = "";
			if (S.ArtikelPositionen.Count > 0)
			{
				// Every position of this note overwrites KundenNummer, so the last matching
				// position wins; the looked-up text is split at CRLF and its second line is used.
				foreach (var S3pariter in S.ArtikelPositionen)
				{
					if (S3pariter.LieferscheinID == S3ls.ID)
						KundenNummer = Sendung3Lieferschein.KundenNrBezAusLieferschein(S3pariter.HauptbelegPositionID).Split(new string[] { "\r\n" }, StringSplitOptions.None)[1];
				}
			}
			// KundenNummer is empty when no position belongs to this note, and then the shipment
			// customer's designation is used.
			Empf1 = string.IsNullOrEmpty(KundenNummer) ? S.SendungKundeBez : KundenNummer;
			Empf2 = S3ls.Straße;
			Empf3 = S3ls.Postfach;
			EmpfPlz = S3ls.PLZ;
			EmpfOrt = S3ls.Ort;

			// When the customer has no address, EmpfLand stays empty.
			if (S.SendungKunde.Anschrift != null)
				EmpfLand = S.SendungKunde.Anschrift.Ländercode; //Anschriften sollten immer verfügbar sein.

			// ==== Bestell- u. Auftragsnummern und Datum bestimmen ====
			using (var R = DbConnection.Current.getResultReaderEx(string.Concat("SELECT bb.belegnummer,bb.belegnummer2,be.dateAusgang FROM sendung3position sp ",
				"JOIN einkaufartikelpositionen e ON sp.einkaufartikelpositionenid=e.einkaufartikelpositionenid ",
				"AND sp.sendung3lsid=", S3ls.ID.ToString(), " ",
				"JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e.bestellungartikelpositionenid ",
				"JOIN einkaufbeleg bb ON bb.belegid=p.bestellungid ",
				"JOIN einkaufbeleg be ON be.belegid=e.belegid")))
			{
				// Each row links a shipment position of this note through its purchase position to
				// the order document (belegnummer, belegnummer2) and to the purchase document with
				// dateAusgang.
				while (R.Read())
				{
					var CurrentAuftSN = R.GetNullsafeString("belegnummer").Trim();
					var CurrentBestSN = R.GetNullsafeString("belegnummer2").Trim();

					// Contains keeps duplicates out, since several positions of one note can lead
					// to the same document.
					if ((!string.IsNullOrEmpty(CurrentAuftSN)) && (!AuftrNr.Contains(CurrentAuftSN)))
						AuftrNr.Add(CurrentAuftSN);

					if ((!string.IsNullOrEmpty(CurrentBestSN)) && (!BestNr.Contains(CurrentBestSN)))
						BestNr.Add(CurrentBestSN);

					// The earliest date over all rows is kept: whether a later or an earlier row
					// comes first, DatumVers ends on the earlier date.
					var CurrentLieferscheinDate = R.GetDateTime("dateAusgang");
					if (DatumVers == DateTime.MinValue || CurrentLieferscheinDate < DatumVers)
						DatumVers = CurrentLieferscheinDate;
				}
			}

			// Summarised article positions of the whole shipment; those of other notes are skipped
			// in the loop.
			var S3pL = S.ArtikelPositionenZusammengefasst;

			//sendung3position.id, Gewicht bereits addiert
			var GewichtHinzugefügt = new SortedList<int, int>();

			// Poscounter yields printed position numbers and PosCounter position IDs; both rise
			// together for each new print position, so PosNr equals ID within one Init call.
			int Poscounter = 0;

			//Speichert Druckverpackungsposition je Sendung3-Verpackungsposition über diese übergreifend hinweg
			var DirekteVerpackungsPositionen = new Dictionary<int, Druck_Lieferscheinzeile>();
			// Per print position ID, packaging rows keyed by packaging position ID, for packaging
			// that is not an article's direct parent.
			var VerpackungsPositionenNachDlspID = new Dictionary<int, Dictionary<int, Druck_Lieferscheinzeile>>();

			// dlsp.ID, Druckzeilen
			Dictionary<int, Druck_Lieferscheinzeile> PackhilfsmittelDruckzeilen = null;

			//sendung3position.ID => Druckzeilen, pro gleichem Packhilfsmittel immer eine kummulierte Zeile
			var DirektePackhilfsmittelPositionen = new Dictionary<int, Druck_Lieferscheinzeile>();
			// Level-1 packaging-aid rows keyed by aid position ID; the whole collection is
			// appended to the current print position whenever one of them is created or increased.
			var ÜbergeordnetePackhilfsmittelPositionen = new Dictionary<int, Druck_Lieferscheinzeile>();

			int PosCounter = 0;
			foreach (var S3p in S3pL)
			{
				if (S3p.LieferscheinID != S3ls.ID) continue;

				Druck_Lieferscheinposition DLSP = null;
				// Looks for an earlier position with the same article state that already has a
				// print position; on a match DLSP is reused and only quantity and weight are
				// added.
				foreach (var EAPos in erfassteArtikelpositionen) 
					if (S3p.EntsprichtArtikelStand(EAPos) && dlspList.TryGetValue(EAPos.ID, out DLSP)) break;
				
				if (DLSP == null)
				{
					DLSP = new Druck_Lieferscheinposition();
					DLSP.Bezeichnung1 = S3p.ColBezeichnung;
					DLSP.Bezeichnung2 = S3p.ColBezeichnung2;
					//Nutze Bestellnummer, falls vorhanden und abweichend, sonst eigene Sachnummer
					DLSP.SachnummerKunde = (S3p.Sachnummer != S3p.Bestellnummer) && (S3p.Bestellnummer != string.Empty) ? S3p.Bestellnummer : S3p.Sachnummer;
					DLSP.SachnummerLieferant = S3p.Artikelnummer;
					DLSP.Artikelnummer2 = S3p.Artikelnummer2;
					DLSP.MHD = S3p.MHD;
					DLSP.Zusatzdaten = KurztextHolen(S3p, S.SendungKunde);
					DLSP.PosNr = ++Poscounter;

					// Starts at zero because the quantity of this and of every merged position is
					// added after the block.
					DLSP.Menge = 0;
					//Falls kein Artikel hinterlegt ist, wird die Mengeneinheit in Stück angegeben
					DLSP.MengenEinheit = (S3p.Artikel == null) 
						? EinheitenTabelle.StückEinheit.Einheitenzeichen
						: VDAhelper.Einheit2Kurzzeichen(EinheitenTabelle.GetEinheitByMatchCode(S3p.Artikel.BasisArtikel.VKEinheit));

					DLSP.ID = ++PosCounter;
					DLSP.BelegPositionsID = S3p.FolgebelegPositionID;

					// Both registries are filled together: the lookup above needs the position in
					// the list and its ID as key in dlspList.
					erfassteArtikelpositionen.Add(S3p);
					dlspList.Add(S3p.ID, DLSP);
				}
				// Example: two positions of the same article with 3 and 5 pieces give Menge 8.
				DLSP.Menge += S3p.MengeInSendungPosition;
				
				// Mass per unit times quantity: 0.5 kg and 8 pieces add 4 kg to both gross and
				// net.
				GewBrutto += S3p.Masse_kg * S3p.MengeInSendungPosition;
				GewNetto += S3p.Masse_kg * S3p.MengeInSendungPosition;

				// The article's parent chain is walked from its last entry back to the first;
				// DLZ_Parent remembers the last packaging row handled in this walk.
				List<Sendung3Position> S3Pariter = S3p.ParentTree(true, true);
				Druck_Lieferscheinzeile DLZ_Parent = null;
				for (int i = S3Pariter.Count - 1; i >= 0; i--)
				{
					var S3pa = S3Pariter[i];

					Druck_Lieferscheinzeile DLZ = null;
					if (S3pa.PositionTyp == Sendung3PositionTyp.Verpackung)
					{
						// Packaging that is the article's direct parent is matched through the
						// article position, since DirekteVerpackungsPositionen is keyed by article
						// position ID; any other packaging is matched per print position in the
						// block further down.
						if (S3p.Parent.ID == S3pa.ID)
						{
							// A match needs an equivalent packaging hierarchy with quantity and a
							// stored row for the earlier article position.
							foreach(var DVP in erfassteDirekteVerpackungsPositionen)
								if (S3p.EntsprichtPackartikelHierarchieMitMenge(DVP) && DirekteVerpackungsPositionen.TryGetValue(DVP.ID, out DLZ))
								{
									// Package not yet counted: its quantity is added to the
									// existing row and it is marked as counted.
									if (!Packpositionen.ContainsKey(S3pa.ID))
									{
										// The row is re-read by Index from the current print
										// position's Zeilen; Index equals the row's place in
										// Zeilen because Init only appends rows, and reordering
										// happens only when printing.
										DLZ = DLSP.Zeilen[DLZ.Index];
										DLZ.VerpacktIn += (int)S3pa.MengeInSendungPosition;

										// Packpositionen belongs to the caller, so marking here
										// also stops later notes built with the same list from
										// counting this package again.
										Packpositionen.Add(S3pa.ID, 0);
										if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
											DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);
									}
									else
									{
										//add the packposition to EindeutigePackpositionen
										if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
										{
											// Package already counted but not yet shown under this
											// print position: a copy with zero quantity and count
											// is appended so it is listed without being counted
											// twice, and EindeutigePackpositionen prevents a
											// second copy.
											Druck_Lieferscheinzeile DLZ_Clone = new Druck_Lieferscheinzeile(DLZ);
											DLZ_Clone.Menge = 0;
											DLZ_Clone.VerpacktIn = 0;
											DLZ_Clone.Index = DLSP.Zeilen.Count;

											DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);
											DLSP.Zeilen.Add(DLZ_Clone);
										}
									}
								}

							// No equivalent found: a new row takes VerpacktIn from the packaging
							// quantity.
							if (DLZ == null)
							{
								DLZ = new Druck_Lieferscheinzeile(S3pa);
								DLZ.Index = DLSP.Zeilen.Count;
								DLZ.PositionID = DLSP.ID;

								// Keyed by article position ID so later articles with an
								// equivalent direct packaging find this row.
								if (!DirekteVerpackungsPositionen.ContainsKey(S3p.ID))
									DirekteVerpackungsPositionen.Add(S3p.ID, DLZ);

								erfassteDirekteVerpackungsPositionen.Add(S3p);

								// If the package was counted before, for example by another note,
								// the new row shows it with zero count and quantity.
								if (!Packpositionen.ContainsKey(S3pa.ID))
									Packpositionen.Add(S3pa.ID, 0);
								else
								{
									DLZ.VerpacktIn = 0;
									DLZ.Menge = 0;
								}

								if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
									DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);

								DLSP.Zeilen.Add(DLZ);
							}
						}

						// Reached for packaging that is not the article's direct parent, because
						// the direct branch always leaves DLZ set.
						if (DLZ == null)
						{
							// Creates this print position's row registry on first use.
							if (!VerpackungsPositionenNachDlspID.TryGetValue(DLSP.ID, out PackhilfsmittelDruckzeilen))
							{
								PackhilfsmittelDruckzeilen = new Dictionary<int, Druck_Lieferscheinzeile>();
								VerpackungsPositionenNachDlspID.Add(DLSP.ID, PackhilfsmittelDruckzeilen);
							}

							List<Sendung3Position> erfassteVerpackungsPositionen = null;
							if(erfassteVerpackungsPositionenNachDlspID.TryGetValue(DLSP.ID, out erfassteVerpackungsPositionen))
							{
								foreach(var eVP in erfassteVerpackungsPositionen)
								{
									// Same merge rules as for direct packaging, but matching
									// compares the packaging position itself and looks its row up
									// by that position's ID.
									if(S3pa.EntsprichtPackartikelHierarchieMitMenge(eVP)&&PackhilfsmittelDruckzeilen.TryGetValue(eVP.ID, out DLZ))
									{
										if (!Packpositionen.ContainsKey(S3pa.ID))
										{
											DLZ = DLSP.Zeilen[DLZ.Index];
											DLZ.VerpacktIn += (int)S3pa.MengeInSendungPosition;
											Packpositionen.Add(S3pa.ID, 0);
											if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
												DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);
										}
										else
										{
											if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
											{
												Druck_Lieferscheinzeile DLZ_Clone = new Druck_Lieferscheinzeile(DLZ);
												DLZ_Clone.Menge = 0;
												DLZ_Clone.VerpacktIn = 0;
												DLZ_Clone.Index = DLSP.Zeilen.Count;

												DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);
												DLSP.Zeilen.Add(DLZ_Clone);
											}
										}
									}
								}
							}
							
							// Creates this print position's list on first use so the new row below
							// can be recorded.
							if (erfassteVerpackungsPositionen == null)
							{
								erfassteVerpackungsPositionen = new List<Sendung3Position>();
								erfassteVerpackungsPositionenNachDlspID.Add(DLSP.ID, erfassteVerpackungsPositionen);
							}

							if (DLZ == null)
							{
								DLZ = new Druck_Lieferscheinzeile(S3pa);
								DLZ.Index = DLSP.Zeilen.Count;
								DLZ.PositionID = DLSP.ID;
								erfassteVerpackungsPositionen.Add(S3pa);
								if (!PackhilfsmittelDruckzeilen.ContainsKey(S3pa.ID))
									PackhilfsmittelDruckzeilen.Add(S3pa.ID, DLZ);

								// A package counted before gets a zero row, as in the direct case.
								if (!Packpositionen.ContainsKey(S3pa.ID))
									Packpositionen.Add(S3pa.ID, 0);
								else
								{
									DLZ.VerpacktIn = 0;
									DLZ.Menge = 0;
								}

								if (!DLSP.EindeutigePackpositionen.ContainsKey(S3pa.ID))
									DLSP.EindeutigePackpositionen.Add(S3pa.ID, 0);

								DLSP.Zeilen.Add(DLZ);
							}
						}
					}
					else if (S3pa.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
					{
						// A packaging aid already counted is skipped entirely; unlike packaging,
						// it gets no zero-quantity copy.
						if (!Packpositionen.ContainsKey(S3pa.ID))
						{
							List<Sendung3Position> erfassteVerpackungsPositionen = null;
							// This list holds the print position's packaging aids; an equivalent
							// aid in the same higher-level shipment receives this aid's quantity.
							if (erfasstePackhilfsmittelPositionenNachDlspID.TryGetValue(DLSP.ID, out erfassteVerpackungsPositionen))
							{
								foreach(var eVP in erfassteVerpackungsPositionen)
								{
									if (S3pa.EntsprichtÜbergeordneterSendung(eVP) && DirektePackhilfsmittelPositionen.TryGetValue(eVP.ID, out DLZ))
									{
										DLZ = DLSP.Zeilen[DLZ.Index];
										DLZ.VerpacktIn += (int)S3pa.MengeInSendungPosition;

										Packpositionen.Add(S3pa.ID, 0);
									}
								}
							}

							if (erfassteVerpackungsPositionen == null)
							{
								erfassteVerpackungsPositionen = new List<Sendung3Position>();
								erfasstePackhilfsmittelPositionenNachDlspID.Add(DLSP.ID, erfassteVerpackungsPositionen);
							}

							// No match: a new packaging-aid row is created and the aid is marked
							// as counted.
							if (DLZ == null)
							{
								//Direktes Packhilfsmittel erstellen
								DLZ = new Druck_Lieferscheinzeile(S3pa);
								DLZ.Index = DLSP.Zeilen.Count;
								DLZ.PositionID = DLSP.ID;
								if (!DirektePackhilfsmittelPositionen.ContainsKey(S3pa.ID))
									DirektePackhilfsmittelPositionen.Add(S3pa.ID, DLZ);

								erfassteVerpackungsPositionen.Add(S3pa);

								Packpositionen.Add(S3pa.ID, 0);
								DLSP.Zeilen.Add(DLZ);
							}
						}
					}

					//Verpackung stellt die Hauptverpackung dar, bewahre Änderungen auf!
					if (S3pa.PositionTyp == Sendung3PositionTyp.Verpackung)
					{
						// The first packaging met in the walk gets the article's single quantity
						// as Menge and is flagged LevelArtikel, which puts it at the top when
						// printing.
						if (DLZ_Parent == null)
						{
							//Challenge: Was ist, wenn Artikel z.B. MenSG ist, die Einzelmenge aber die vollständige Menge darstellt
							DLZ.Menge = S3p.Einzelmenge;
							DLZ.LevelArtikel = true;
						}
						DLZ_Parent = DLZ;
					}

					// Each packaging position's weight enters gross weight once per Init call,
					// even if it holds several articles; net weight gets no packaging.
					if (!GewichtHinzugefügt.ContainsKey(S3pa.ID))
					{
						GewBrutto += S3pa.Masse_kg * S3pa.MengeInSendungPosition;
						GewichtHinzugefügt.Add(S3pa.ID, 0);
					}
					
					#region Übergeordnetes Packhilfsmittel
					// At level 1, every direct packaging aid of the whole shipment is checked:
					// equivalent aids add their quantity to an existing row, others get a new row,
					// and Packpositionen keeps each aid from being handled twice.
					if (S3pa.Level == 1)
					{
						bool Rauswert = false;
						foreach(var DPHP in S.DirektePackhilfsmittelPositionen)
						{
							Druck_Lieferscheinzeile dlzPack = null;
							foreach (var Äquivalentes_Übergeordnetes_Paket_in_Sendung3 in erfassteÜbergeordnetePackhilfsmittelPositionen)
								if (DPHP.EntsprichtÜbergeordneterSendung(Äquivalentes_Übergeordnetes_Paket_in_Sendung3) && ÜbergeordnetePackhilfsmittelPositionen.TryGetValue(Äquivalentes_Übergeordnetes_Paket_in_Sendung3.ID, out dlzPack))
									if(!Packpositionen.ContainsKey(DPHP.ID))
									{
										dlzPack.VerpacktIn += (int)DPHP.MengeInSendungPosition;
										Packpositionen.Add(DPHP.ID, 0);
										Rauswert = true;
									}

							// Only when no equivalent row was found and the aid is not yet
							// counted.
							if (dlzPack == null && !Packpositionen.ContainsKey(DPHP.ID))
							{
								dlzPack = new Druck_Lieferscheinzeile(DPHP);
								dlzPack.Index = DLSP.Zeilen.Count;

								//Muss auf jeden Fall gemacht werden -> Wird sonst einfach neu geschrieben und verliert jegliche Korrelation zu der erfassten Position (significance of dlspList and DirektePackhilfsmittelPositionen)
								if (!ÜbergeordnetePackhilfsmittelPositionen.ContainsKey(DPHP.ID))
								{
									ÜbergeordnetePackhilfsmittelPositionen.Add(DPHP.ID, dlzPack);

								}
								erfassteÜbergeordnetePackhilfsmittelPositionen.Add(DPHP);

								Packpositionen.Add(DPHP.ID, 0);
								
								Rauswert = true;
							}
						}
						// Rauswert records that a row was created or increased; then all level-1
						// aid rows gathered so far are appended to this print position.
						if (Rauswert)
							DLSP.Zeilen.AddRange(ÜbergeordnetePackhilfsmittelPositionen.Values);
					}
					#endregion
				}
			}
		}

		/// <summary>
		/// Lädt den Kurztext eines Artikels
		/// </summary>
		/// <param name="S3pa">Sendungsposition des Artikels</param>
		/// <param name="GP">Sendungsempfänger</param>
		/// <returns>Kurztext als reiner Text</returns>
		string KurztextHolen(Sendung3Position S3pa, WaWi.Geschäftspartner.Geschäftspartner GP)
		{
			// Without an article or base article there is no short text.
			if (S3pa.Artikel == null || S3pa.Artikel.BasisArtikel == null) return "";

			// The language comes from the country of the recipient's address; without a recipient,
			// country ID 0 is passed.
			int Sprache = 0;
			//Sprache aus Sendungsempfänger holen.
			Sprache = WindowsControlLibrary.Globalization.Sprache.SpracheSuchen(GP != null ? GP.Anschrift.LandID : 0, 0, "", null, true, false);

			bool useHardcodedSprache = false;

			// The base article's short description is fetched for that language, with the first
			// contact person's ISO and CSV language codes, and converted from RTF to plain text.
			return RichTextConverter.ConvertRtfToText(WaWi.Belege.Base.Belege.SprachTextHolen(S3pa.Artikel.BasisArtikel.KurzBeschreibung,
					Sprache,
					GP.Ansprechpartner[0] != null ? GP.Ansprechpartner[0].Sprachkürzeliso : "",
					GP.Ansprechpartner[0] != null ? GP.Ansprechpartner[0].Sprachkürzelcsv : "",
					out useHardcodedSprache));
		}
		#endregion

		#region Datenfunktionen
		/// <summary>
		/// Orders one print position's rows: article-level packaging first in original order, then
		/// other packaging, then packaging aids; rows of any other type are dropped. Example: [aid
		/// A, pack P1 level, pack P2, pack P3 level] becomes [P1, P3, P2, A] with Index 0 to 3.
		/// </summary>
		private static void Drucklieferschein_Sortieren_Zeilen(Druck_Lieferscheinposition DLSP)
		{
			//Sortiere Verpackungszeilen "nach oben" und verschiebe Packhilfsmittelzeilen des höchsten Levels in die unterste Reihe nach unten
			List<Druck_Lieferscheinzeile> zeilen = new List<Druck_Lieferscheinzeile>();
			List<Druck_Lieferscheinzeile> packhilfsmittelZeilen = new List<Druck_Lieferscheinzeile>();
			int einfügePosition = 0;

			foreach (var pos in DLSP.Zeilen)
			{
				if (pos.Typ == Sendung3PositionTyp.Verpackung)
				{
					if (pos.LevelArtikel)
					{
						// einfügePosition is the insert point just after the last article-level row, which
						// keeps those rows in their original order.
						zeilen.Insert(einfügePosition, pos);
						++einfügePosition;
					}
					else
						zeilen.Add(pos);
				}
				else if (pos.Typ == Sendung3PositionTyp.Packhilfsmittel)
				{
					packhilfsmittelZeilen.Add(pos);
				}
			}
			zeilen.AddRange(packhilfsmittelZeilen);
			// Index is reset so it matches the new order.
			DrucklieferscheinzeilenNeuIndizieren(zeilen);
			DLSP.Zeilen = zeilen;
		}

		/// <summary>
		/// Sets each row's Index to its place in the list, starting at 0.
		/// </summary>
		private static void DrucklieferscheinzeilenNeuIndizieren(List<Druck_Lieferscheinzeile> List)
		{
			int cnt = 0;
			foreach (var DLZ in List)
			{
				DLZ.Index = cnt;
				++cnt;
			}
		}

		//Ausgedruckte Lieferscheine
		public static DataSet LieferscheineDrucken(List<Druck_Lieferschein> Liste, string SenderNr, bool DruckUnterdrücken, out PreviewForm PreviewForm)
		{
			// protokoll file: define columns
			DataTable DataTableLS = new DataTable("VDALieferschein");

			// Header table, one row per note; dchID links it to its line rows in
			// VDALieferscheinZeile through dcID.
			DataColumn ColdchID = DataTableLS.Columns.Add("dchID", typeof(Int32));
			DataColumn ColEmpf1 = DataTableLS.Columns.Add("Empf1", typeof(string));
			DataColumn ColEmpf2 = DataTableLS.Columns.Add("Empf2", typeof(string));
			DataColumn ColEmpf3 = DataTableLS.Columns.Add("Empf3", typeof(string));
			DataColumn ColEmpfLand = DataTableLS.Columns.Add("EmpfLand", typeof(string));
			DataColumn ColEmpfPlz = DataTableLS.Columns.Add("EmpfPlz", typeof(string));
			DataColumn ColEmpfOrt = DataTableLS.Columns.Add("EmpfOrt", typeof(string));
			DataColumn ColEingVerm = DataTableLS.Columns.Add("EingVerm", typeof(string));
			DataColumn ColLSnum = DataTableLS.Columns.Add("LSnum", typeof(string));
			DataColumn ColDatumVers = DataTableLS.Columns.Add("DatumVers", typeof(string));
			DataColumn ColLief1 = DataTableLS.Columns.Add("Lief1", typeof(string));
			DataColumn ColLief2 = DataTableLS.Columns.Add("Lief2", typeof(string));
			DataColumn ColLief3 = DataTableLS.Columns.Add("Lief3", typeof(string));
			DataColumn ColLiefLand = DataTableLS.Columns.Add("LiefLand", typeof(string));
			DataColumn ColLiefPlz = DataTableLS.Columns.Add("LiefPlz", typeof(string));
			DataColumn ColLiefOrt = DataTableLS.Columns.Add("LiefOrt", typeof(string));
			DataColumn ColLiefWerkNr = DataTableLS.Columns.Add("LiefWerkNr", typeof(string));
			DataColumn ColIhrZeichen = DataTableLS.Columns.Add("IhrZeichen", typeof(string));
			DataColumn ColVersLager = DataTableLS.Columns.Add("VersLager", typeof(string));
			DataColumn ColBestNr = DataTableLS.Columns.Add("BestNr", typeof(string));
			DataColumn ColZusatzBest = DataTableLS.Columns.Add("ZusatzBest", typeof(string));
			DataColumn ColAbteilung = DataTableLS.Columns.Add("Abteilung", typeof(string));
			DataColumn ColAuftrNr = DataTableLS.Columns.Add("AuftrNr", typeof(string));
			DataColumn ColVersandart = DataTableLS.Columns.Add("Versandart", typeof(string));
			DataColumn ColFrei = DataTableLS.Columns.Add("Frei", typeof(string));
			DataColumn ColGewBrutto = DataTableLS.Columns.Add("GewBrutto", typeof(string));
			DataColumn ColGewNetto = DataTableLS.Columns.Add("GewNetto", typeof(string));
			DataColumn ColVers1 = DataTableLS.Columns.Add("Vers1", typeof(string));
			DataColumn ColVers2 = DataTableLS.Columns.Add("Vers2", typeof(string));
			DataColumn ColVers3 = DataTableLS.Columns.Add("Vers3", typeof(string));
			DataColumn ColVers4 = DataTableLS.Columns.Add("Vers4", typeof(string));
			DataColumn ColVersWerk = DataTableLS.Columns.Add("VersWerk", typeof(string));
			DataColumn ColVersAblst = DataTableLS.Columns.Add("VersAblst", typeof(string));
		
			// Line table: each print position yields four rows plus one per packaging row, and
			// dcTag holds the indentation: 0 for the article rows, 1 for the heading, 2 for
			// packaging rows.
			DataTable DataTableLSZ = new DataTable("VDALieferscheinZeile");
			DataColumn ColdcID = DataTableLSZ.Columns.Add("dcID", typeof(Int32));
			DataColumn ColdcTag = DataTableLSZ.Columns.Add("dcTag", typeof(Int32));
			DataColumn ColPosNr = DataTableLSZ.Columns.Add("PosNr", typeof(string));
			DataColumn ColMHD = DataTableLSZ.Columns.Add("MHD", typeof(string));
			DataColumn ColSachNrVerp = DataTableLSZ.Columns.Add("SachNrVerp", typeof(string));
			DataColumn ColZeichnungsNr = DataTableLSZ.Columns.Add("ZeichnungsNr", typeof(string));
			DataColumn ColBez = DataTableLSZ.Columns.Add("Bez", typeof(string));
			DataColumn ColMenge = DataTableLSZ.Columns.Add("Menge", typeof(string));
			DataColumn ColEinheit = DataTableLSZ.Columns.Add("Einheit", typeof(string));
			DataColumn ColBelegPositionsID = DataTableLSZ.Columns.Add("BelegPositionsID", typeof(int));

			// Running number shared by a header row and all its line rows, starting at 1.
			int LSID = 0;
			#region Ursprünglich Druck_Lieferschein
			foreach (Druck_Lieferschein DLS in Liste)
			{
				DataRow DataRowLS = DataTableLS.NewRow();
				DataRowLS[ColdchID] = ++LSID;
				DataRowLS[ColEmpf1] = DLS.Empf1;
				DataRowLS[ColEmpf3] = DLS.Empf2;
				DataRowLS[ColEmpf2] = DLS.Empf3;
				DataRowLS[ColEmpfLand] = DLS.EmpfLand;
				DataRowLS[ColEmpfPlz] = DLS.EmpfPlz;
				DataRowLS[ColEmpfOrt] = DLS.EmpfOrt;
				DataRowLS[ColEingVerm] = "";
				DataRowLS[ColLSnum] = DLS.LSnum;
				// MinValue means no date was found and prints as empty.
				DataRowLS[ColDatumVers] = DLS.DatumVers == DateTime.MinValue ? "" : DLS.DatumVers.ToShortDateString();
				// The Lief1 column gets the passed sender number, Lief2 the company name, and
				// Lief3 the street plus a translated PO box label and number when one is set.
				DataRowLS[ColLief1] = SenderNr;
				DataRowLS[ColLief2] = DLS.Lief1;
				DataRowLS[ColLief3] = DLS.Lief2 + (DLS.Lief3 == "" ? "" : "  " + Sprachtools.Translate("Postfach ") + DLS.Lief3);
				DataRowLS[ColLiefLand] = DLS.LiefLand;
				DataRowLS[ColLiefPlz] = DLS.LiefPlz;
				DataRowLS[ColLiefOrt] = DLS.LiefOrt;
				DataRowLS[ColLiefWerkNr] = "1";
				DataRowLS[ColIhrZeichen] = DLS.IhrZeichen;
				DataRowLS[ColVersLager] = DLS.Lagerkunde;

				DataRowLS[ColBestNr] = "";
				DataRowLS[ColZusatzBest] = DLS.ZusatzBest;
				DataRowLS[ColAbteilung] = "";
				DataRowLS[ColAuftrNr] = "";
				// Kein prints as empty; other values print their Bezeichnung.
				DataRowLS[ColVersandart] = (DLS.Versandart == VDAversandart.Kein) ? "" : DLS.Versandart.Bezeichnung;
				DataRowLS[ColFrei] = DLS.Frankaturschlüssel.Bezeichnung;
				// "n3" gives three decimals with the current culture's group separators, for
				// example 1234.5 as 1,234.500 under an English culture.
				DataRowLS[ColGewBrutto] = DLS.GewBrutto.ToString("n3");
				DataRowLS[ColGewNetto] = DLS.GewNetto.ToString("n3");
				DataRowLS[ColVers1] = DLS.Empf1;
				DataRowLS[ColVers2] = "";
				DataRowLS[ColVers3] = DLS.Empf2;
				// Example: country DE, postcode 12345 and city Town give "DE-12345 Town".
				DataRowLS[ColVers4] = DLS.EmpfLand + "-" + DLS.EmpfPlz + " " + DLS.EmpfOrt;
				DataRowLS[ColVersWerk] = DLS.VersWerk;
				DataRowLS[ColVersAblst] = DLS.VersAblst;

				// Numbers are joined with "\n" and the trailing one is removed: A1 and A2 give
				// "A1\nA2"; an empty list leaves the column empty.
				if (DLS.AuftrNr.Count > 0)
				{
					string Auftragsnummern = "";
					foreach(var AN in DLS.AuftrNr)
						Auftragsnummern += AN + "\n";

					Auftragsnummern = Auftragsnummern.Remove(Auftragsnummern.LastIndexOf("\n"));
					DataRowLS[ColAuftrNr] = Auftragsnummern;
				}
				if (DLS.BestNr.Count > 0)
				{
					string Bestellnummern = "";
					foreach (var BN in DLS.BestNr)
						Bestellnummern += BN + "\n";

					Bestellnummern = Bestellnummern.Remove(Bestellnummern.LastIndexOf("\n"));
					DataRowLS[ColBestNr] = Bestellnummern;
				}

				#region Zeilen

				// The header row is added before its lines, which refer to it through LSID.
				DataTableLS.Rows.Add(DataRowLS);
				int PosLSZ = 0;
				// Print positions are re-keyed by PosNr so they print in numbering order; a
				// duplicate PosNr is skipped.
				SortedList<int, Druck_Lieferscheinposition> DLSPList = new SortedList<int, Druck_Lieferscheinposition>();
				foreach (var Druck_Lieferscheinposition in DLS.dlspList.Values)
				{
					if (!DLSPList.ContainsKey(Druck_Lieferscheinposition.PosNr))
						DLSPList.Add(Druck_Lieferscheinposition.PosNr, Druck_Lieferscheinposition);
				}


				foreach (Druck_Lieferscheinposition Druck_Lieferscheinposition in DLSPList.Values)
				{
					#region hier
					//Sortiere alle packungen nach oben.
					Drucklieferschein_Sortieren_Zeilen(Druck_Lieferscheinposition);
					
					// First row: position number, customer part number, designation, best-before
					// date, quantity and unit; a null or MinValue MHD prints empty.
					DataRowLS = DataTableLSZ.NewRow();
					DataRowLS[ColdcID] = LSID;
					DataRowLS[ColdcTag] = 0;
					DataRowLS[ColPosNr] = (++PosLSZ).ToString();
					DataRowLS[ColSachNrVerp] = Druck_Lieferscheinposition.SachnummerKunde;
					DataRowLS[ColBez] = Druck_Lieferscheinposition.Bezeichnung1;
					DataRowLS[ColMHD] = Druck_Lieferscheinposition.MHD == null || Druck_Lieferscheinposition.MHD.Datum == DateTime.MinValue ? "" : Druck_Lieferscheinposition.MHD.Datum.ToShortDateString();
					DataRowLS[ColMenge] = Druck_Lieferscheinposition.Menge.ToString("n3");
					DataRowLS[ColEinheit] = Druck_Lieferscheinposition.MengenEinheit;
					DataRowLS[ColBelegPositionsID] = Druck_Lieferscheinposition.BelegPositionsID;
					DataTableLSZ.Rows.Add(DataRowLS);
					
					// Second row: supplier part number, the short text in the drawing-number
					// column, and the second designation.
					DataRowLS = DataTableLSZ.NewRow();
					DataRowLS[ColdcID] = LSID;
					DataRowLS[ColdcTag] = 0;
					DataRowLS[ColPosNr] = "";
					DataRowLS[ColSachNrVerp] = Druck_Lieferscheinposition.SachnummerLieferant;
					DataRowLS[ColZeichnungsNr] = Druck_Lieferscheinposition.Zusatzdaten;
					DataRowLS[ColBez] = Druck_Lieferscheinposition.Bezeichnung2;
					DataRowLS[ColMHD] = "";
					DataRowLS[ColMenge] = "";
					DataRowLS[ColEinheit] = "";
					DataRowLS[ColBelegPositionsID] = Druck_Lieferscheinposition.BelegPositionsID;
					DataTableLSZ.Rows.Add(DataRowLS);
					
					// Third row shows only Artikelnummer2.
					DataRowLS = DataTableLSZ.NewRow();
					DataRowLS[ColdcID] = LSID;
					DataRowLS[ColdcTag] = 0;
					DataRowLS[ColPosNr] = "";
					DataRowLS[ColSachNrVerp] = Druck_Lieferscheinposition.Artikelnummer2;
					DataRowLS[ColZeichnungsNr] = "";
					DataRowLS[ColBez] = "";
					DataRowLS[ColMHD] = "";
					DataRowLS[ColMenge] = "";
					DataRowLS[ColEinheit] = "";
					DataRowLS[ColBelegPositionsID] = Druck_Lieferscheinposition.BelegPositionsID;
					DataTableLSZ.Rows.Add(DataRowLS);

					// Heading row that introduces this position's packaging rows.
					DataRowLS = DataTableLSZ.NewRow();
					DataRowLS[ColdcID] = LSID;
					DataRowLS[ColdcTag] = 1;								//indentation level
					DataRowLS[ColPosNr] = "";
					DataRowLS[ColSachNrVerp] = Sprachtools.Translate("Verpackt in");
					DataRowLS[ColBez] = "";
					DataRowLS[ColMHD] = "";
					DataRowLS[ColMenge] = "";
					DataRowLS[ColEinheit] = "";
					DataRowLS[ColBelegPositionsID] = Druck_Lieferscheinposition.BelegPositionsID;
					DataTableLSZ.Rows.Add(DataRowLS);

					// One indented row per packaging row: the package count in the part-number
					// column, the packaging part number as designation, and the per-package
					// quantity without decimals in the article's unit.
					foreach(var LSZeile in Druck_Lieferscheinposition.Zeilen)
					{
						DataRowLS = DataTableLSZ.NewRow();
						DataRowLS[ColdcID] = LSID;
						DataRowLS[ColdcTag] = 2;
						DataRowLS[ColPosNr] = "";
						DataRowLS[ColSachNrVerp] = LSZeile.VerpacktIn;
						DataRowLS[ColBez] = LSZeile.Sachnummer;
						DataRowLS[ColMHD] = "";
						DataRowLS[ColMenge] = LSZeile.Menge.ToString("n0");
						DataRowLS[ColEinheit] = Druck_Lieferscheinposition.MengenEinheit;
						DataRowLS[ColBelegPositionsID] = Druck_Lieferscheinposition.BelegPositionsID;
						DataTableLSZ.Rows.Add(DataRowLS);
					}

					#endregion
				}


				#endregion
			}
			#endregion

			// At first the data set holds only the line table, so the XML log below contains only
			// the lines.
			DataSet Data = new DataSet("VDA");
			Data.Tables.Add(DataTableLSZ);

			// CreateSubKey opens or creates the user's key; LogLS.xml is written with schema only
			// when ExportDataSets is "1" and DSExportPath names an existing directory.
			using (var Key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
			{
				string S = Key.GetValue("ExportDataSets", "0").ToString().Trim();

				if (S == "1")
				{
					S = Key.GetValue("DSExportPath", "").ToString().Trim();
					if (S != "" && Directory.Exists(S))
						Data.WriteXml(S + "\\LogLS.xml", XmlWriteMode.WriteSchema);
				}
			}

			// With printing suppressed, the caller gets the line-only data set and no preview.
			if(DruckUnterdrücken)
			{
				PreviewForm = null;
				return Data;
			}

			// Otherwise the header table is added and the preview gets the full data set plus the
			// line table as subreport source; the method then returns null, so callers tell the
			// modes apart by the return value or by PreviewForm.
			Data.Tables.Add(DataTableLS);

			PreviewForm = new PreviewForm(User.Current, ModulNummer.LogistikModul, Maske.VDA_Lieferschein, SubMaske.Normal, 0, null,
				Data, null, true, null, -1, 0, false, true,
				new SubreportDataSource("VDALieferscheinZeile", DataTableLSZ));
			return null;
		}
		#endregion

		#region Druck Datenstrukturen
		/// <summary>
		/// One printed article position: the merged quantity, identifying numbers and the packaging
		/// rows listed under it.
		/// </summary>
		private class Druck_Lieferscheinposition
		{ 
			public string
				SachnummerKunde,
				SachnummerLieferant, 
				Artikelnummer2, 
				Bezeichnung1, 
				Bezeichnung2, 
				MengenEinheit, 
				Zusatzdaten;

			public decimal Menge = 0;
			public List<Druck_Lieferscheinzeile> Zeilen = new List<Druck_Lieferscheinzeile>();

			/// <summary>
			/// Used as a set of packaging position IDs already shown under this position; every
			/// value stored is 0.
			/// </summary>
			public SortedList<int, int> EindeutigePackpositionen = new SortedList<int, int>();

			public int BelegPositionsID = 0;
			/// <summary>
			/// ID keys the per-position registries in Init; PosNr sets the print order.
			/// </summary>
			public int ID = 0, PosNr;
			public ZephirDate MHD;
		}

		/// <summary>
		/// One packaging or packaging-aid row: VerpacktIn counts the packages, Menge is the
		/// quantity per package, and Index is the row's place in the owning position's Zeilen.
		/// </summary>
		private class Druck_Lieferscheinzeile
		{
			public int 
				VerpacktIn = 0, 
				Index, 
				PositionID;
			
			public decimal
				Menge = 0;
			
			public string 
				Sachnummer;
			
			public Sendung3PositionTyp 
				Typ;
			
			/// <summary>
			/// Marks packaging directly at article level; such rows sort first.
			/// </summary>
			public bool LevelArtikel = false;

			public Druck_Lieferscheinzeile()
			{

			}
			/// <summary>
			/// Copies every value except Index, which the caller sets to the copy's place in
			/// Zeilen.
			/// </summary>
			public Druck_Lieferscheinzeile(Druck_Lieferscheinzeile DLZ)
			{
				VerpacktIn = DLZ.VerpacktIn;
				Menge = DLZ.Menge;
				Sachnummer = DLZ.Sachnummer;
				Typ = DLZ.Typ;
				Index = 0;
				LevelArtikel = DLZ.LevelArtikel;
				PositionID = DLZ.PositionID;
			}

			/// <summary>
			/// New row from a shipment position: VerpacktIn is the position quantity truncated to
			/// int (2.7 becomes 2) and Menge is 0; Index and PositionID are left for the caller.
			/// </summary>
			public Druck_Lieferscheinzeile(Sendung3Position S3p)
			{
				Sachnummer = S3p.Sachnummer;
				VerpacktIn = (int)S3p.MengeInSendungPosition;
				Menge = 0;
				Typ = S3p.PositionTyp;
			}
		}
		#endregion
	}
}
