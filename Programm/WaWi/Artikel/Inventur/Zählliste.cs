/*
 * Manages one count list of a stock inventory. It reads and writes the list's header row in the
 * zaehlliste table and holds the inventory variant positions that belong to the list. It groups
 * those positions into count position tags for entry, and UpdateLEOIstMenge spreads a counted
 * total for a tag back onto the tag's positions. When more is counted than the system holds, it
 * can create new positions and storage single objects. Abschliessen finishes the count in one
 * transaction: it locks the variant rows, refreshes and saves each position, and can copy the
 * counted values into the variants' inventory value. When the position list is empty, it is loaded
 * on demand from InventurVariante.Auflisten, so a list built only from its ID can still be grouped
 * or finished.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Diagnostics;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Daten;

namespace WaWi.Artikel.Inventur
{
	public class Zählliste
	{
		#region Members
		/// <summary>
		/// Its Datenbankverbindung is taken as dbConn in the constructor and used for every
		/// instance query; the static methods use the connection of the user passed to them.
		/// </summary>
		public WindowsControlLibrary.Benutzerverwaltung.User user;
		DbConnection dbConn;
		/// <summary>
		/// Selection kind; persisted in the low four bits of the packed Auswahlart column.
		/// </summary>
		ZähllistenAuswahlArt art;
		/// <summary>
		/// Grouping mode used by Aufteilung2; persisted in the bits above the low four of
		/// Auswahlart.
		/// </summary>
		public AufzählungsArt aufzählart;
		/// <summary>
		/// When ZuwenigEinheiten, BestimmeEKPs reverses its price order so that shortages are taken
		/// from the most expensive storage objects first.
		/// </summary>
		public Fehlmengenbasis fehler;
		ZephirDate zähldatum;
		List<Artikel.Inventur.InventurVariante> inventurVarianten = new List<Artikel.Inventur.InventurVariante>();
		/// <summary>
		/// Count position tags built from inventurVarianten; cleared and rebuilt by
		/// ErmittleAlleArtikelpositionen2 and shrunk by Delete.
		/// </summary>
		List<ZähllistenPositionsTag> zpositionen = new List<ZähllistenPositionsTag>();

		WaWi.Artikel.Lagerverwaltung.LagerEinrichtung lagerEinrichtung;

		public bool ChargenNrKopiern;
		public bool modified;
		/// <summary>
		/// Static, so it is shared by all instances; UpdateLEOIstMenge sets it when newly created
		/// positions carry the empty object designation or need a reload.
		/// </summary>
		public static bool Neuladen;
		public bool ZeichnungsNrKopiern;
		/// <summary>
		/// Parallel arrays filled by BestimmeEKPs: storage object IDs ordered by their purchase
		/// price, used by UpdateLEOIstMenge to pick which positions absorb a shortage.
		/// </summary>
		decimal[] leoEKPs;
		int[] leoIds;
		private int artikelID;
		private int InventurID;
		private int lagerbereichID;
		private int lagerID;
		private int lagerplatzID;
		/// <summary>
		/// Stored position count; raised by AddPosition, reset from the list size on lazy load, and
		/// written to the header row.
		/// </summary>
		private int positionen;
		private int zählerID;
		private int zähllisteID;
		private string artikelNummer;
		private string nummer;
		#endregion Members

		#region Constructors
		/// <summary>
		/// Every other constructor chains here, so the connection and storage setup are always set
		/// before any loading.
		/// </summary>
		public Zählliste(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			lagerEinrichtung = WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung();
		}

		/// <summary>
		/// Loads the header row; Laden throws ApplicationException if the ID has no row, so no
		/// half-filled instance is returned.
		/// </summary>
		public Zählliste(WindowsControlLibrary.Benutzerverwaltung.User User, int ZähllisteID)
			: this(User)
		{
			Laden(ZähllisteID);
			lagerEinrichtung = WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung();
		}

		/// <summary>
		/// Builds a new, not yet saved list around a single position: storage scope and counter
		/// come from the arguments, and the article ID and number are read for the position's
		/// variant. Insert must be called to create the row.
		/// </summary>
		public Zählliste(WindowsControlLibrary.Benutzerverwaltung.User User, ZähllistenOption Option, InventurVariante IV, int InventurID)
			: this(User)
		{
			this.art = Option.art;
			this.InventurID = InventurID;
			this.lagerID = IV.LagerOrtID;
			this.lagerbereichID = IV.LagerBereichID;
			this.lagerplatzID = IV.LagerplatzID;
			this.zählerID = Option.zählerID;
			BestimmeArtikelDaten(IV.VariantenID);
			AddPosition(IV);
			lagerEinrichtung = WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung();
		}
		#endregion Constructors

		#region Properties

		public List<Artikel.Inventur.InventurVariante> Inventurvarianten
		{
			get { return inventurVarianten; }
			set { inventurVarianten = value; }
		}

		public List<ZähllistenPositionsTag> ZPositionen
		{
			get { return zpositionen; }
		}

		public ZephirDate Zähldatum
		{
			get { return zähldatum; }
			set { zähldatum = value; }
		}

		public ZähllistenAuswahlArt Art
		{
			get { return art; }
		}

		public int ArtikelID
		{
			get { return artikelID; }
		}

		public int LagerbereichID
		{
			get { return lagerbereichID; }
		}

		public int LagerID
		{
			get { return lagerID; }
		}

		public int LagerplatzID
		{
			get { return lagerplatzID; }
		}

		public int Positionen
		{
			get { return positionen; }
		}

		public int ZählerID
		{
			get { return zählerID; }
			set { zählerID = value; }
		}

		public int ZähllisteID
		{
			get { return zähllisteID; }
		}
		
		public string ArtikelNummer
		{
			get
			{
				// A list without article filter (ID 0) yields an empty string; otherwise the
				// number is queried once and cached, unless BestimmeArtikelDaten already filled
				// it.
				if (artikelID == 0)
					artikelNummer = "";
				else if (artikelNummer == null)
					artikelNummer = dbConn.gettext($"SELECT aArtikelnummer FROM Varianten WHERE BasisartikelID={artikelID}");
				return artikelNummer;
			}
		}
		public string Nummer
		{
			get { return nummer; }
			set { nummer = value; }
		}
		#endregion Properties

		#region Methoden

        /// <summary>
        /// Clearing the positions makes the next ErmittleAlleArtikelpositionen2 or Abschliessen
        /// reload them through Auflisten.
        /// </summary>
        internal void ResetToRelode()
        {
            this.inventurVarianten.Clear();
            this.modified = true;
        }

        /// <summary>
        /// Finishes the count. All database work runs in one transaction: locking, refreshing and
        /// saving positions, removing storage objects without an article, and the optional
        /// inventory value update. An abort from the dialog rolls back and returns without an
        /// exception.
        /// </summary>
        public void Abschliessen(WindowsControlLibrary.SpecialControls.ProgressDialoge.IProgressDialog1_OBSLETE IPD, bool Updateinventurwert)
		{
			try
			{
				if (inventurVarianten.Count == 0)
					inventurVarianten = Artikel.Inventur.InventurVariante.Auflisten(user, this);

				int i = 0;
				// Taken from the first position processed and used as the filter of the inventory
				// value update; it stays -1 when there are no positions.
				int lInventurID = -1;
				int anzPositionen = inventurVarianten.Count;
				// Sums IstMenge per variant ID over all storage places while the positions are
				// processed.
				var _artikel = new Dictionary<int, Artikel.Inventur.ArtikelStruct>(inventurVarianten.Count);
				var _ekps = new Dictionary<ulong, decimal>(inventurVarianten.Count);
				IPD.SetMinimum(0);
				IPD.SetMaximum(anzPositionen);
				dbConn.BeginTransaction_OBSOLETE();

				// alle VarianteIDs sperren
				{
					int varianteid;
					var _sbVIDs = new StringBuilder();
					var _vids = new Dictionary<int, int>();
					foreach (var iv in inventurVarianten)
					{
						varianteid = iv.VariantenID;
						if (!_vids.ContainsKey(varianteid))
						{
							_vids.Add(varianteid, 0);
							_sbVIDs.Append(varianteid.ToString() + ",");
						}
					}
					if (_sbVIDs.Length > 0)
					{
						_sbVIDs[_sbVIDs.Length - 1] = ')';
						_sbVIDs.Insert(0, '(');
						FIXIt.LockRows(dbConn, _sbVIDs.ToString());
					}
				}

				// Variant ID maps to storage place ID, which maps to the positions in list order.
				// The sorted dictionaries make the later loop run in ascending variant and place
				// order rather than list order.
				var dict_variantenId_dict_lagerplatzId_lstIV = new SortedDictionary<int, SortedDictionary<int, List<Artikel.Inventur.InventurVariante>>>();
				// Sollbestände werden in für jede Variante für jeden Lagerplatz aufgenommen
				foreach (var iv in inventurVarianten)
				{
					if (dict_variantenId_dict_lagerplatzId_lstIV.ContainsKey(iv.VariantenID))
					{
						var dict_lp_lstIV = dict_variantenId_dict_lagerplatzId_lstIV[iv.VariantenID];
						if (dict_lp_lstIV.ContainsKey(iv.LagerplatzID))
						{
							// Only the last position per variant and place keeps
							// NegativbestandPrüfen set. Example: positions A, B and C for the same
							// variant and place end as false, false, true.
							dict_lp_lstIV[iv.LagerplatzID][dict_lp_lstIV[iv.LagerplatzID].Count - 1].NegativbestandPrüfen = false;
							iv.NegativbestandPrüfen = true;
							dict_lp_lstIV[iv.LagerplatzID].Add(iv);
						}
						else
						{
							var lstIV = new List<Artikel.Inventur.InventurVariante>();
							iv.NegativbestandPrüfen = true;
							lstIV.Add(iv);
							dict_lp_lstIV.Add(iv.LagerplatzID, lstIV);
						}
					}
					else
					{
						var dict_lp_lstIV = new SortedDictionary<int, List<InventurVariante>>();
						var lstIV = new List<Artikel.Inventur.InventurVariante>();
						iv.NegativbestandPrüfen = true;
						lstIV.Add(iv);
						dict_lp_lstIV.Add(iv.LagerplatzID, lstIV);
						dict_variantenId_dict_lagerplatzId_lstIV.Add(iv.VariantenID, dict_lp_lstIV);
					}
				}
				// Negativbestand für den Lagerplatz ermitteln (Systembestand des jeweils letzten Artikels im aktivem LP plus und minus istbestand der Artikel im aktuellem LP)
				foreach (var list_variantenId_dict in dict_variantenId_dict_lagerplatzId_lstIV)
				{
					foreach (var list_dict in list_variantenId_dict.Value)
					{

						foreach (var iv in list_dict.Value)
						{
							if (lInventurID == -1)
								lInventurID = iv.InventurID;
							Artikel.Inventur.ArtikelStruct art;
							try
							{
								// Each position's storage object data is refreshed before it is
								// saved. Any failure here is rewrapped and then reaches the outer
								// catch, which rolls back.
								iv.AktualisiereLEO();
								if (IPD.Aborted)
								{
									dbConn.Rollback_OBSOLETE();
									return;
								}

							}
							catch (Exception e) { throw new ApplicationException(e.Message, e); }
							if (iv.Modified)
							{
								// For changed positions, the code checks that the referenced
								// storage object row still exists. If the scalar is not an int,
								// meaning there is no row, leoID is reset to 0 before the position
								// is saved.
								object obj = dbConn.getScalar("SELECT LagerObjektID FROM lagereinzelobjekte WHERE LagerObjektID = " + iv.leoID.ToString() + " ;");
								int id;
								if (obj is int)
								{
									id = (int)obj;
									iv.leoID = id;
								}
								else
								{
									iv.leoID = 0;
								}
								iv.Save(false);
							}
							// Artikelbestand im Dictionary aktualisieren
							if (_artikel.TryGetValue(iv.VariantenID, out art))
							{                               // Schon vorhanden -> Variantenbestand um Istbestand addieren
								art.Menge += iv.IstMenge;
								_artikel[iv.VariantenID] = art;
							}
							else
							{                                               // Verantennr. noch nicht in Dictionary -> neuen Artikel hinzufügen
								art = new Artikel.Inventur.ArtikelStruct() { Artikelnummer = iv.VariantenNummer, Menge = iv.IstMenge };
								_artikel.Add(iv.VariantenID, art);
							}
							// Progress counts positions, which matches the maximum set from the
							// list size.
							i++;
							IPD.SetText(WindowsControlLibrary.Globalization.Sprachtools.Translate("{0} von {1} Positionen bearbeitet.", i, anzPositionen));
							IPD.Increment(1);
							if (IPD.Aborted)
							{
								dbConn.Rollback_OBSOLETE();
								return;
							}
						}
					}

				}


				// Lagerobjekte ohne Artikelbezug löschen
				WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt.LöscheUnbenutzteObjekte();

				// Inventurwert updaten
				if (Updateinventurwert)
					dbConn.nonquery("UPDATE varianten v,inventurvariante iv SET v.fpInventurWert=iv.fpIstWert WHERE v.VariantenID=iv.VariantenID AND iv.InventurID=" + lInventurID.ToString());
				// Commit happens only after every step succeeded.
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception e)
			{
				// Any failure rolls back the whole finish and rethrows as ApplicationException,
				// keeping the message and the original exception as inner exception.
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message, e);
			}
		}

		public void AddPosition(InventurVariante IV)
		{
			// No duplicate check; the same position can be added twice and is then counted twice
			// in positionen.
			inventurVarianten.Add(IV);
			positionen++;
		}

		private void Aufteilung2(InventurVariante iv, Dictionary<string, ZähllistenPositionsTag> dictionary)
		{
			// Positions that share a key are merged into one tag. Example: variant 7 on place 3
			// with charge "A1" in Chargen mode gets the key "7•3•A1". Serial-managed positions in
			// the serial modes skip the dictionary and each become their own tag in zpositionen.
			// An aufzählart value with no case adds nothing.
			switch (aufzählart)
			{
				case AufzählungsArt.Keine:
					AddZähllistenPositionsTag(string.Format("{0}•{1}", iv.VariantenID, iv.LagerplatzID), iv, dictionary);
					break;
				case AufzählungsArt.Chargen:
					AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Chargennummer), iv, dictionary);
					break;
				case AufzählungsArt.Zeichnung:
					AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Zeichnungsnummer), iv, dictionary);
					break;
				case AufzählungsArt.Serien:
					if (iv.SeriennrVerw)
						zpositionen.Add(new ZähllistenPositionsTag(iv));
					else
						AddZähllistenPositionsTag(string.Format("{0}•{1}", iv.VariantenID, iv.LagerplatzID), iv, dictionary);
					break;
				case AufzählungsArt.SerieCharge:
					if (iv.SeriennrVerw)
						zpositionen.Add(new ZähllistenPositionsTag(iv));
					else
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Chargennummer), iv, dictionary);
					break;
				case AufzählungsArt.SerieZeichnung:
					if (iv.SeriennrVerw)
						zpositionen.Add(new ZähllistenPositionsTag(iv));
					else
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Zeichnungsnummer), iv, dictionary);
					break;
				case AufzählungsArt.ChargeZeichnung:
					// Charge-managed positions are keyed by charge, all others by drawing number.
					if (iv.ChargennrVerw)
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Chargennummer), iv, dictionary);
					else
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Zeichnungsnummer), iv, dictionary);
					break;
				case AufzählungsArt.SerieChargeZeichnung:
					if (iv.SeriennrVerw)
						zpositionen.Add(new ZähllistenPositionsTag(iv));
					else if (iv.ChargennrVerw && iv.ZeichnungsnrVerw)
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}•{3}", iv.VariantenID, iv.LagerplatzID, iv.Chargennummer, iv.Zeichnungsnummer), iv, dictionary);
					else if (iv.ChargennrVerw)
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Chargennummer), iv, dictionary);
					else
						AddZähllistenPositionsTag(string.Format("{0}•{1}•{2}", iv.VariantenID, iv.LagerplatzID, iv.Zeichnungsnummer), iv, dictionary);
					break;
			}
		}

		private void AddZähllistenPositionsTag(string key, InventurVariante iv, Dictionary<string, ZähllistenPositionsTag> dictionary)
		{
			// On the customer consignment or customer supply place, KundenID is appended to the
			// key, so stock of different customers on that shared place is not merged.
			if (iv.LagerplatzID == InventurVariante.Kundenkonsignationslagerplatz.ID)
				key += '•' + iv.KundenID;
			else if (iv.LagerplatzID == InventurVariante.Kundenbeistelllagerplatz.ID)
				key += '•' + iv.KundenID;

			// An existing key gets the position added to its tag; a new key starts a tag with this
			// position.
			if (dictionary.ContainsKey(key))
				dictionary[key].AddIV(iv);
			else
				dictionary.Add(key, new ZähllistenPositionsTag(iv));
		}

		/// <summary>
		/// Fills artikelID and artikelNummer from the variant's base article. A missing variant
		/// leaves both unchanged, and any database failure becomes an ApplicationException with an
		/// empty message.
		/// </summary>
		private void BestimmeArtikelDaten(int variantenID)
		{
			try
			{
				using (var dr = dbConn.getResultReaderEx("SELECT b.BasisArtikelID,v.aArtikelNummer FROM varianten v, basisartikel b WHERE b.BasisArtikelID=v.BasisArtikelID AND v.VariantenID=" + variantenID.ToString()))
				{
					if (dr.Read())
					{
						artikelID = dr.GetInt32("BasisArtikelID");
						artikelNummer = dr.GetString("aArtikelNummer");
					}
				}
			}
			catch (Exception)
			{
				throw new ApplicationException("");
			}
		}

		public bool ContainsLagerVariante(Artikel.Inventur.InventurVariante IV)
		{
			// Uses the list's Equals-based lookup on the loaded positions only.
			return inventurVarianten.Contains(IV);
		}
		
		/// <summary>
		/// Deletes every position of the tag from memory and the database, then drops the tag. A
		/// position is removed from the list before the search, so the search sees only other
		/// positions. The single flag of the inventory selection is cleared only when no other
		/// position with the same variant and place remains.
		/// </summary>
		public void Delete(ZähllistenPositionsTag Ztag)
		{
		
			foreach (Artikel.Inventur.InventurVariante IV in Ztag.IVs)
			{
				var found = false;
				inventurVarianten.Remove(IV);
				foreach (var item in inventurVarianten)
				{
					if (item.VariantenID == IV.VariantenID && item.LagerplatzID == IV.LagerplatzID)
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
					Artikel.Inventur.InventurAuswahl.LöscheEinzelFlag(user, IV.InventurVarianteID);
				}
				IV.Delete();
			}
			zpositionen.Remove(Ztag);
		}
		/// <summary>
		/// Affects the in-memory list only; nothing is written to the database.
		/// </summary>
		private void Delete(Artikel.Inventur.InventurVariante IV)
		{
			inventurVarianten.Remove(IV);
		}

		/// <summary>
		/// Rebuilds zpositionen from the positions, loading them first if the list is empty. The
		/// dialog is optional; with null, no progress is shown and abort is not checked. An abort
		/// returns early, leaving only the tags added so far and the dialog open.
		/// </summary>
		public void ErmittleAlleArtikelpositionen2(WindowsControlLibrary.SpecialControls.ProgressDialoge.IProgressDialog1_OBSLETE IPD)
		{
			if (inventurVarianten.Count == 0)
			{
				if (IPD != null)
				{
					Trace.WriteLine("=== Artikel werden geladen ===", "ZÄHLLISTE");
					IPD.SetText(WindowsControlLibrary.Globalization.Sprachtools.Translate("Artikel werden geladen."));
				}
				inventurVarianten = Artikel.Inventur.InventurVariante.Auflisten(user, this);
				this.positionen = inventurVarianten.Count;
			}
			int zähler = 0;

			if (IPD != null)
			{
				IPD.SetText(WindowsControlLibrary.Globalization.Sprachtools.Translate("Zählliste wird generiert."));
				IPD.SetStep(1);
				IPD.SetMaximum(this.positionen);
			}

			// Serial tags are appended to zpositionen during the loop; the grouped tags follow
			// after the loop, in the dictionary's enumeration order.
			zpositionen.Clear();
			var tagDictionary = new Dictionary<string, ZähllistenPositionsTag>();
			foreach (InventurVariante iv in inventurVarianten)
			{
				this.Aufteilung2(iv, tagDictionary);

				if (IPD != null)
				{
					if (IPD.Aborted) return;
					zähler++;
					IPD.PerformStep();
				}
			}

			foreach (var kvp in tagDictionary.Values)
				zpositionen.Add(kvp);

			if (IPD != null)
			{
				IPD.CloseDialog(false);
			}
		}

		/// <summary>
		/// Creates the header row and stores its new ID in zähllisteID. Auswahlart packs both
		/// kinds: aufzählart 2 and art 1 give (2&lt;&lt;4)|1 = 33. On failure, the transaction is
		/// rolled back and the exception is rethrown.
		/// </summary>
		public void Insert()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				zähllisteID = dbConn.InsertValues_ID("zaehlliste",
				new Parameter("InventurID", InventurID),
				new Parameter("aNummer", nummer),
				new Parameter("ZaehlerID", zählerID),
				new Parameter("Auswahlart", ((int)aufzählart << 4) | (int)art),
				new Parameter("ArtikelID", artikelID),
				new Parameter("LagerID", lagerID),
				new Parameter("LagerbereichID", lagerbereichID),
				new Parameter("LagerplatzID", lagerplatzID),
				new Parameter("Positionen", positionen));
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
		}

		/// <summary>
		/// Unpacks Auswahlart the same way Insert packs it: 33 &amp; 0x0f = 1 for art, 33 &gt;&gt;
		/// 4 = 2 for aufzählart. Nullable storage IDs default to 0, meaning no filter. A missing
		/// row or any read error ends in the same translated message.
		/// </summary>
		private void Laden(int ZähllisteID)
		{
			try
			{
				using (var dr = dbConn.getResultReaderEx("select * from Zaehlliste where zaehllisteID =" + ZähllisteID.ToString()))
				{
					if (!dr.Read())
						throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Daten der Zählliste #{0} konnten nicht gelesen werden!", ZähllisteID));
					zähllisteID = ZähllisteID;
					InventurID = dr.GetInt32("InventurID");
					nummer = dr.GetString("aNummer");
					zählerID = dr.GetInt32("ZaehlerID");
					artikelID = dr.GetNullsafeInt("ArtikelID", 0);
					lagerID = dr.GetNullsafeInt("LagerID", 0);
					lagerbereichID = dr.GetNullsafeInt("LagerbereichID", 0);
					lagerplatzID = dr.GetNullsafeInt("LagerplatzID", 0);
					zähldatum = dr.GetZephirDate("dateDatum");
					positionen = dr.GetInt32("Positionen");
					art = ZähllistenAuswahlArt.GetByID(dr.GetInt32("Auswahlart") & 0x0f);
					aufzählart = (AufzählungsArt)(dr.GetInt32("Auswahlart") >> 4);
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Daten der Zählliste #{0} konnten nicht gelesen werden!", ZähllisteID));
			}
		}

		/// <summary>
		/// Writes this list's ID to every loaded position in the database and in memory, so call it
		/// after Insert has set zähllisteID. Without a dialog this runs in its own transaction.
		/// With a dialog no transaction is opened, so an abort returns and keeps the positions
		/// already updated.
		/// </summary>
		public void SetZählistenID(WindowsControlLibrary.SpecialControls.ProgressDialoge.IProgressDialog1_OBSLETE IPD)
		{

			if (IPD == null)
				dbConn.BeginTransaction_OBSOLETE();
			else
				IPD.SetMaximum(inventurVarianten.Count);
			foreach (Artikel.Inventur.InventurVariante iv in inventurVarianten)
			{
				Artikel.Inventur.InventurVariante.UpdateZähllistenID(user, iv.InventurVarianteID, zähllisteID);
				iv.ZähllisteID = zähllisteID;

				if (IPD != null)
				{
					IPD.Increment(1);
					if (IPD.Aborted) return;
				}
			}

			if (IPD == null)
				dbConn.Commit_OBSOLETE();
		}
		
		public void SpeichernAlleArtikel()
		{
			// Saves every position, changed or not, in one transaction.
			dbConn.BeginTransaction_OBSOLETE();
			foreach (Artikel.Inventur.InventurVariante iv in inventurVarianten)
			{
				iv.Save(false);
			}
			dbConn.Commit_OBSOLETE();
		}

		/// <summary>
		/// Saves only positions flagged Modified. An abort rolls the transaction back and returns
		/// without closing the dialog; a normal run commits and then closes it.
		/// </summary>
		public void SpeichernModifiedArtikel(WindowsControlLibrary.SpecialControls.ProgressDialoge.IProgressDialog1_OBSLETE IPD)
		{
			dbConn.BeginTransaction_OBSOLETE();
			int anzPositionen = inventurVarianten.Count;
			int zähler = 0;
			if (IPD != null)
			{
				IPD.SetMaximum(anzPositionen);
			}

			foreach (Artikel.Inventur.InventurVariante iv in inventurVarianten)
			{
				if (iv.Modified)
				{
					iv.Save(false);
				}
				if (IPD != null)
				{
					zähler++;
					IPD.SetText(WindowsControlLibrary.Globalization.Sprachtools.Translate("{0} von {1} Positionen gespeichert.", zähler, anzPositionen));

					IPD.Increment(1);
					if (IPD.Aborted) { dbConn.Rollback_OBSOLETE(); return; }
				}
			}
			dbConn.Commit_OBSOLETE();
			if (IPD != null)
				IPD.CloseDialog(false);
		}

		public void Update()
		{
			// Writes only number, counter, packed selection and date; the storage scope, article
			// and position count stay as inserted.
			dbConn.UpdateValues("zaehlliste", "ZaehllisteID=" + zähllisteID.ToString(),
				new Parameter("aNummer", this.Nummer),
				new Parameter("ZaehlerID", zählerID),
				new Parameter("Auswahlart", ((int)aufzählart << 4) | (int)art),
				new Parameter("dateDatum", zähldatum.ToString()));
		}

		/// <summary>
		/// Updated für eine LagerObjektID den IstMenge dementsprechend, so das eine SummenMenge genau der Summe der liste entspricht
		/// </summary>
		/// <param name="zTag">ZählPositionsTag</param>
		/// <param name="istMenge">Summenmenge nach eingabe</param>
		/// <returns>Gelöschte IVs</returns>
		public List<InventurVariante> UpdateLEOIstMenge(ZähllistenPositionsTag zTag, decimal istMenge, List<InventurVariante> deletedInventurVarianten)
		{
			// Works on a copy, so the caller's list is not changed by the branches that return the
			// copy; new positions created below are appended to it.
			var _deletedInventurVarianten = new List<InventurVariante>(deletedInventurVarianten);
			decimal kapazität;
			// Without storage place checking, the difference between the counted total and the
			// tag's quantity is pushed through the positions in order. This branch returns the
			// caller's own list. Example: Menge 10 and istMenge 7 give -3; a first position with
			// IstMenge 2 is set to 0 and the difference becomes -1; the next position gets its
			// SollMenge minus 1, and the loop stops.
			if ((lagerEinrichtung.Lagerplatzprüfung == false) && (zTag.IVCount > 0))
			{
				decimal mengenunterschied = istMenge - zTag.Menge;
				for (int i = 0; (i < zTag.IVs.Count) && (Math.Abs(mengenunterschied) > 00M); i++)
				{
					InventurVariante iv = zTag.IVs[i];

					if (iv.IstMenge + mengenunterschied < 0) //wenn die variante im lager nicht ausreicht dann erhöhen wir den unterschied um den auszugleichenden istmengen betrag 
					{
						mengenunterschied += iv.IstMenge;
						iv.IstMenge = 0M;
					}
					else
					{
						iv.IstMenge = iv.SollMenge + mengenunterschied;
						mengenunterschied = 0M;
					}
				}
				return deletedInventurVarianten;
			}
			// A zero count zeroes the tag and all its positions; no storage objects are touched.
			if (istMenge == 0.0M)
			{
				zTag.IstMenge = 0;
				zTag.IVs.ForEach(iv => iv.IstMenge = 0);
				return _deletedInventurVarianten;
			}

			kapazität = decimal.MaxValue;    //steht für unendlichen Lagerplatzbestand

			// A capacity limit applies only to a managed, non-default storage place with a
			// positive ID; otherwise it stays unlimited.
			if (IsKapazitätInStandardlagerAusreichend(zTag))
				kapazität = BerechneMaximaleKapazitätFürLagervariante(zTag, istMenge, kapazität);

			// Menge gleich -> nix zu tun
			if (zTag.Menge == istMenge)
			{
				// An unchanged total restores each position to its system quantity.
				zTag.IVs.ForEach(iv => iv.IstMenge = iv.SollMenge);
				return _deletedInventurVarianten;
			}
			else if (zTag.Menge > istMenge) // Mehr Varianten angezählt als im System vorhanden
			{
				// Shortage case: positions are taken in the order built by BestimmeEKPs, by
				// purchase price ascending or, for ZuwenigEinheiten, descending. Example: Menge 10
				// and istMenge 6 give a shortage of 4; a first position with SollMenge 3 drops to
				// 0 and leaves 1; the next position with SollMenge 5 ends at 4.
				BestimmeEKPs(zTag);
				zTag.IVs.ForEach(iv => iv.geändert = false);
				decimal istBestand = (zTag.Menge - istMenge);//estableen mengenunterschied
				// Every position's LEOID is in leoIds, including 0 for positions without an
				// object, so this reorders the tag's positions by their index in the price-sorted
				// array.
				InventurVariante[] leos = zTag.IVs.Where(iv => leoIds.Contains(iv.LEOID) && !iv.geändert).OrderBy(iv => Array.IndexOf(leoIds, iv.LEOID)).ToArray();//so als ein lagerobjekt kommt in eine position soll und ist sind somit immer vorgegeben
				for (int i = 0; i < leos.Length; i++)//alle leo-iv slote
				{
					InventurVariante IV = leos[i];
					IV.geändert = true;

					IV.IstMenge = IV.SollMenge;

					if (istBestand != 0.0M)//bedeutet immernoch ein bestands unterschied vorliegt
					{
						if ((IV.IstMenge) >= istBestand)// istmenge in der vorher angezählt wurde ist höher als der mengenunterschied
						{
							IV.IstMenge -= istBestand; //abzüglich des mengenuntyerschied
							istBestand = 0;
						}
						else
						{
							istBestand -= IV.IstMenge;
							IV.IstMenge = 0;
						}
					}

					if (istBestand == 0.0M)
						break;


					// If a shortage is still left at the position whose index matches the last
					// array slot, the whole remainder is subtracted from that position.
					if (i == leoIds.Length - 1 && istBestand != 0.0M)
					{
						IV.IstMenge -= istBestand;
						istBestand = 0;
					}
				}
			}
			else if (zTag.Menge < istMenge) // Zuwenig Varianten angezählt
			{
				// Surplus case. Each position is first reset to SollMenge. Serial positions at
				// zero take one unit each while a difference remains. The first non-serial
				// position takes the whole difference if it fits the capacity; otherwise it is
				// filled to capacity and later non-serial positions are set to 0. Example:
				// capacity 10, SollMenge 8 and diff 5 give IstMenge 10 and a remaining diff of 3.
				bool kapazitätÜberschritten = false;
				decimal diff = istMenge - zTag.Menge;
				decimal menge = 0;
				decimal gesamt = 0;
				foreach (InventurVariante IV in zTag.IVs)
				{
					IV.IstMenge = IV.SollMenge;
					gesamt += IV.IstMenge;
					if (IV.SeriennrVerw)
					{
						if ((diff != 0.0M) && (IV.IstMenge == 0) && (IV.IstMenge + 1.0M <= kapazität))
						{
							IV.IstMenge += 1.0M;
							diff -= 1.0M;
						}
					}
					else
					{
						if (kapazitätÜberschritten == false)
						{
							if (IV.SollMenge + diff <= kapazität)
							{
								menge += diff;
								IV.IstMenge = IV.SollMenge + diff;
								diff = 0.0M;
							}
							else
							{
								menge += kapazität - IV.IstMenge;
								diff -= (kapazität - IV.SollMenge);
								IV.IstMenge = kapazität;
								kapazitätÜberschritten = true;
							}
						}
						else
							IV.IstMenge = 0.0M;
					}
				}
				// The remaining surplus of serial articles becomes new positions of one unit each.
				// Each is copied from the first position, gets a new storage object, is inserted,
				// and is assigned to this list.
				if (zTag.SerienNrVerw)
				{
					if (diff > 0.0M)
					{
						InventurVariante model = zTag.IVs[0];

						menge = 0.0M;

						while (diff > 0.0M)
						{
							gesamt++;
							// gesamt counts the existing plus the new units; place checking is
							// passed to the new position only once that count exceeds the
							// capacity.
							InventurVariante IV = new InventurVariante(model, ChargenNrKopiern, ZeichnungsNrKopiern, (gesamt > kapazität) ? lagerEinrichtung.Lagerplatzprüfung : false);
							IV.SollMenge = 0;
							IV.IstMenge = 1;
							WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt ob;
							ob = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(IV.Artikel, IV.Lagerplatz, 0.0M, 0.0M, true, true);
							ob.EKP = IV.SollWert;
							IV.leoID = ob.ID;
							IV.Insert(true);
							if (ob != null)
							{
								if (IV.SeriennrVerw)
									ob.Serial = IV.Seriennummer;
								if (IV.ChargennrVerw)
									ob.Charge = IV.Chargennummer;
								if (IV.ZeichnungsnrVerw)
									ob.Zeichnungsnummer = IV.Zeichnungsnummer;
								ob.Save();
							}
							inventurVarianten.Add(IV);
							_deletedInventurVarianten.Add(IV);
							InventurVariante.UpdateZähllistenID(user, IV.InventurVarianteID, zähllisteID);
							menge++;
							diff--;
							Zählliste.Neuladen = IV.Seriennummer == WaWi.Artikel.Inventur.Inventur.LeerObjektBezeichnung;
							// The first loop stops once the new units exceed the capacity; the
							// loop below creates the remaining units with place checking always
							// passed.
							if (menge > kapazität)
								break;
						}
						for (int i = 0; i < diff; i++)
						{
							InventurVariante IV = new InventurVariante(model, ChargenNrKopiern, ZeichnungsNrKopiern, lagerEinrichtung.Lagerplatzprüfung);
							IV.leoID = zTag.IVs[0].leoID;
							IV.SollMenge = 0;
							IV.IstMenge = 1;
							WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt ob;
							ob = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(IV.Artikel, IV.Lagerplatz, 0.0M, 0.0M, true, true);
							ob.EKP = IV.SollWert;
							IV.leoID = ob.ID;
							IV.Insert(true);
							if (ob != null)
							{
								if (IV.SeriennrVerw)
									ob.Serial = IV.Seriennummer;
								if (IV.ChargennrVerw)
									ob.Charge = IV.Chargennummer;
								if (IV.ZeichnungsnrVerw)
									ob.Zeichnungsnummer = IV.Zeichnungsnummer;
								ob.Save();
							}
							_deletedInventurVarianten.Add(IV);
							inventurVarianten.Add(IV);
							InventurVariante.UpdateZähllistenID(user, IV.InventurVarianteID, zähllisteID);
							Zählliste.Neuladen = IV.Seriennummer == WaWi.Artikel.Inventur.Inventur.LeerObjektBezeichnung;
						}
					}
				}
				else if (zTag.ChargenNrVerw || zTag.ZeichnungsNrVerw)
				{
					// For charge or drawing articles, the surplus is split into new positions of
					// at most the capacity each. Example: diff 25 and capacity 10 give 10, 10 and
					// 5. With unlimited capacity, one position takes everything. A capacity of 0
					// creates none.
					while (diff > 0.0M && kapazität != 0)
					{
						InventurVariante IV = new InventurVariante(zTag.IVs[0], ChargenNrKopiern, ZeichnungsNrKopiern, lagerEinrichtung.Lagerplatzprüfung);
						if (diff > kapazität)
						{
							diff -= kapazität;
							IV.IstMenge = kapazität;
						}
						else
						{
							IV.IstMenge = diff;
							diff = 0;
						}
						WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt ob;
						ob = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(IV.Artikel, IV.Lagerplatz, 0.0M, 0.0M, true, true);
						ob.EKP = IV.SollWert;
						IV.leoID = ob.ID;
						IV.SollMenge = 0;
						IV.Insert(true);
						if (ob != null)
						{
							if (IV.SeriennrVerw)
								ob.Serial = IV.Seriennummer;
							if (IV.ChargennrVerw)
								ob.Charge = IV.Chargennummer;
							if (IV.ZeichnungsnrVerw)
								ob.Zeichnungsnummer = IV.Zeichnungsnummer;
							ob.Save();
						}
						_deletedInventurVarianten.Add(IV);
						inventurVarianten.Add(IV);
						InventurVariante.UpdateZähllistenID(user, IV.InventurVarianteID, zähllisteID);
						Zählliste.Neuladen = (zTag.ZeichnungsNrVerw && this.ZeichnungsNrKopiern == false && IV.Zeichnungsnummer == WaWi.Artikel.Inventur.Inventur.LeerObjektBezeichnung)
							|| (zTag.ChargenNrVerw && this.ChargenNrKopiern == false && IV.Chargennummer == WaWi.Artikel.Inventur.Inventur.LeerObjektBezeichnung);
					}
				}
				else
				{
					// Plain articles: the first position absorbs the surplus up to the capacity,
					// and any rest goes into one new position with its own storage object, which
					// always sets Neuladen.
					if (kapazität != 0 && (zTag.IstMenge + diff) > kapazität)
					{
						diff -= (kapazität - zTag.IstMenge) + menge;
						zTag.IVs[0].IstMenge = kapazität;
					}
					else
					{
						zTag.IVs[0].IstMenge += diff;
						diff = 0;
					}

					if (diff > 0.0M)
					{
						WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt ob;
						InventurVariante IV = new InventurVariante(zTag.IVs[0], lagerEinrichtung.Lagerplatzprüfung);
						IV.SollMenge = 0;
						IV.IstMenge = diff;
						ob = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(IV.Artikel, IV.Lagerplatz, 0.0M, 0.0M, true, true);
						ob.EKP = IV.SollWert;
						IV.leoID = ob.ID;
						IV.Insert(true);
						if (ob != null)
						{
							if (IV.SeriennrVerw)
								ob.Serial = IV.Seriennummer;
							if (IV.ChargennrVerw)
								ob.Charge = IV.Chargennummer;
							if (IV.ZeichnungsnrVerw)
								ob.Zeichnungsnummer = IV.Zeichnungsnummer;
							ob.Save();
						}
						_deletedInventurVarianten.Add(IV);
						inventurVarianten.Add(IV);
						InventurVariante.UpdateZähllistenID(user, IV.InventurVarianteID, zähllisteID);
						Zählliste.Neuladen = true;
					}
				}
			}
			return _deletedInventurVarianten;
		}
		/// <summary>
		/// Returns the place's maximum stock for the tag's variant when it is nonzero; otherwise,
		/// or if loading fails, the passed value is kept. menge is only used to decide whether to
		/// show the over-capacity message, which appears only when place checking is on.
		/// </summary>
		decimal BerechneMaximaleKapazitätFürLagervariante(ZähllistenPositionsTag zTag, decimal menge, decimal kapazität)
		{
			try
			{
				var v = WaWi.Artikel.Artikelstamm.Variante.Load(zTag.VariantenID);

				var lv = new WaWi.Artikel.Lagerverwaltung.LagerVariante(v, zTag.Lagerplatz);
				decimal Max = lv.Max;
				if (Max != 0)
					kapazität = Max;
			}
			catch { };
			if (kapazität != 0 && kapazität < menge && lagerEinrichtung.Lagerplatzprüfung)
				Daten.VerweisManager.SendMessage(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die eingegebene Istmenge liegt über der maximalen Kapazität des Lagerplatzes.\r\nAlle Mengen die über dem Maximum des Lagerplatzes liegen, werden in den übergeordneten Lagerbereich gebucht."));
			return kapazität;
		}

		/// <summary>
		/// Fills leoIds and leoEKPs with one slot per position of the tag; positions without a
		/// storage object get price 0 and sort first. Array.Sort orders the IDs by price. Example:
		/// prices 5, 2, 9 for IDs 11, 12, 13 give 12, 11, 13, reversed to 13, 11, 12 for
		/// ZuwenigEinheiten.
		/// </summary>
		private void BestimmeEKPs(ZähllistenPositionsTag Ztag)
		{
			leoIds = new int[Ztag.IVs.Count];
			leoEKPs = new decimal[Ztag.IVs.Count];
			int i = 0;
			foreach (Artikel.Inventur.InventurVariante IV in Ztag.IVs)
			{
				if (IV.LEOID > 0)
				{
					try
					{
						using (var dr = dbConn.getResultReaderEx(string.Format("SELECT fpEKP FROM LagerEinzelObjekte WHERE LagerObjektID={0}", IV.LEOID)))
						{
							if (dr.Read())
								leoEKPs[i] = dr.GetDecimal("fpEKP");
							else
								leoEKPs[i] = 0;
							leoIds[i] = IV.LEOID;
							i++;
						}
					}
					catch (Exception e)
					{
						throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden des fpEKP aus dem Lagereinzelobjekt ID={0} aufgetreten", IV.LEOID));
					}
				}
				else
				{
					leoEKPs[i] = 0;
					leoIds[i] = IV.LEOID;
					i++;
				}
			}
			Array.Sort(leoEKPs, leoIds);
			if (this.fehler == Fehlmengenbasis.ZuwenigEinheiten)
			{
				Array.Reverse(leoEKPs);
				Array.Reverse(leoIds);
			}
		}

		private bool IsKapazitätInStandardlagerAusreichend(ZähllistenPositionsTag zTag)
		{
			// Capacity is considered only for a managed place with a positive ID that is not the
			// default place.
			return zTag.Lagerplatzverwaltung && zTag.LagerplatzID > 0 && !zTag.Lagerplatz.IsDefault;
		}

		#region static funktions
		
		/// <summary>
		/// Reads every header row of an inventory with the same unpacking as Laden. Positions are
		/// not loaded; they load later on demand. Any failure gives a single translated message.
		/// </summary>
		public static List<Zählliste> AlleZähllisten(WindowsControlLibrary.Benutzerverwaltung.User User, int InventurID)
		{
			var result = new List<Zählliste>();
			try
			{
				using (var dr = User.Datenbankverbindung.getResultReaderEx(string.Format("SELECT * FROM zaehlliste WHERE InventurID={0}", InventurID)))
				{
					while (dr.Read())
					{
						Zählliste z = new Zählliste(User);
						z.zähllisteID = dr.GetInt32("ZaehllisteID");
						z.InventurID = dr.GetInt32("InventurID");
						z.nummer = dr.GetString("aNummer");
						z.zählerID = dr.GetInt32("ZaehlerID");
						z.artikelID = dr.GetNullsafeInt("ArtikelID", 0);
						z.lagerID = dr.GetNullsafeInt("LagerID", 0);
						z.lagerbereichID = dr.GetNullsafeInt("LagerbereichID", 0);
						z.lagerplatzID = dr.GetNullsafeInt("LagerplatzID", 0);
						z.zähldatum = dr.GetZephirDate("dateDatum");
						z.positionen = dr.GetInt32("Positionen");
						z.art = ZähllistenAuswahlArt.GetByID(dr.GetInt32("Auswahlart") & 0x0f);
						z.aufzählart = (AufzählungsArt)(dr.GetInt32("Auswahlart") >> 4);
						result.Add(z);
					}
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Ermitteln der Zähllisten aufgetreten."));
			}
			return result;
		}
		public static int BasisArtikelID(WindowsControlLibrary.Benutzerverwaltung.User User, int VariantenID)
		{
			// Returns 0 when the variant does not exist.
			using (var dr = User.Datenbankverbindung.getResultReaderEx(string.Format("SELECT BasisArtikelID FROM varianten WHERE VariantenID={0}", VariantenID)))
			{
				if (dr.Read())
					return dr.GetInt32("BasisArtikelID");
			}
			return 0;
		}

		/// <summary>
		/// Creates list number 1 without article or storage filter, using the option's packed
		/// kinds. After the commit, every position of the inventory is assigned to it in a separate
		/// statement outside the transaction.
		/// </summary>
		public static int CreateStandardStartZählliste(WindowsControlLibrary.Benutzerverwaltung.User User, ZähllistenOption Option, Inventur Inventur, int Anzahlpositionen)
		{
			User.Datenbankverbindung.BeginTransaction_OBSOLETE();
			int ID = User.Datenbankverbindung.InsertValues_ID("zaehlliste", 
				new Parameter("InventurID", Inventur.InventurID),
				new Parameter("aNummer", 1), 
				new Parameter("ArtikelID", null), 
				new Parameter("Auswahlart", ((int)Option.aufzählungsart << 4) | (int)Option.art), 
				new Parameter("LagerID", null), 
				new Parameter("LagerbereichID", null), 
				new Parameter("LagerplatzID", null), 
				new Parameter("Positionen", Anzahlpositionen),
				new Parameter("ZaehlerID", Option.zählerID));
			User.Datenbankverbindung.Commit_OBSOLETE();
			User.Datenbankverbindung.nonquery(string.Format("UPDATE inventurvariante SET ZaehllisteID={0} WHERE InventurID={1}", ID, Inventur.InventurID));
			return ID;
		}
		public static void Delete(WindowsControlLibrary.Benutzerverwaltung.User User, int InventurID)
		{
			// Removes all header rows of the inventory; the inventory positions and their
			// ZaehllisteID values are not changed here.
			User.Datenbankverbindung.nonquery(string.Format("DELETE FROM zaehlliste WHERE InventurID={0}", InventurID));
		}

		public static string VKEinheit(WindowsControlLibrary.Benutzerverwaltung.User User, int VariantenID)
		{
			DbConnection dbConn = User.Datenbankverbindung;
			try
			{
				
						// ELT picks the unit sign, name or plural by the base article's mode 1 to
						// 3; for any other mode ELT yields NULL and IFNULL falls back to the unit
						// sign.
						using (var dr = dbConn.getResultReaderEx("SELECT IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID WHERE v.VariantenID=" + VariantenID))
						{
							if (dr.Read())
						{
								// The stored text is passed to ZJson with the current user's ISO
								// code, and ZJson returns the result.
								return new ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, dr.GetString("aVKEinheit")).GetString();
						}
						}
			}
			catch (Exception) { throw new ApplicationException(""); }
			// An unknown variant yields an empty string; any database failure becomes an
			// ApplicationException with an empty message.
			return "";
		}
		#endregion static funktions
		#endregion Methoden
	}

}
