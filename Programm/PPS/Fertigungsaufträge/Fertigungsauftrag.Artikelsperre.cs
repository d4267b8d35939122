/*
 * Holds the order-level properties of a production order and the actions run over the whole order
 * tree: blocked-article and unit-conflict checks, receipt assignments, restoring a hidden
 * operation, archiving, scrap reporting and copying technology documents. The checks start at
 * HauptPosition and its sub-positions, then call the same method on each entry of UnterAufträge,
 * and report failure by throwing ApplicationException with the order's VolleNummer. The
 * blocked-article check can swap material for an alternative article the user picks, then rebuild
 * that technology position's material list. Receipt assignments are inserted into
 * FeAuftragBelegzuordnung at once by AddBelegZuordnung when the order already has an ID, otherwise
 * later by BelegZuordnungSichern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using PPS.Fertigungsaufträge.ProduktionbedarfListen;
using PPS.Planung;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Disposition;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Terminierung;
using PPS.Ressourcen;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Maschinen;
using PPS.Fertigungsaufträge.Steuerung;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Rabatte;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;

using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
	public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
	{
		#region Property

		/// <summary>
		/// Ändert die TechnologieGeändertWarnung-Option dieses Auftrages und markiert ihn als geändert
		/// </summary>
        public bool TechnologieGeändertWarnung
		{
            get
            {
                // The flag lives in bit 1 of iOptionen. The setter changes only that bit and calls
                // SetModified only if the bit really flipped, so setting true when it is already
                // set does not mark the order as changed.
                return (iOptionen & 1) == 1;
            }
            set
            {
                int alteOptionen = iOptionen;
                if (value)
                    iOptionen |= 1;
                else
                    iOptionen &= ~(1);
                if (iOptionen != alteOptionen)
                    SetModified();
            }
        }

        public bool RestriktiveBDE
        {
            get { return restriktiveBDE; }
            set { restriktiveBDE = value; }
        }
        public bool TechKopie
        {
            get
            {
                return techKopie;
            }
            set
            {
                techKopie = value;
            }
        }
        public bool TechPositionCaching
		{
			get { return techPositionCaching; }
			// Only switching caching off has an effect beyond the field: ResetTechPosition is
			// called on every position from GetAllePositionen, and only when a HauptPosition
			// exists.
			set
			{
				techPositionCaching = value;
				if (techPositionCaching == false && HauptPosition != null)
				{
					foreach (FertigungsauftragPosition fap in GetAllePositionen())
					{
						fap.ResetTechPosition();

					}
				}
			}
		}

		public TerminierungManager TerminierungManager { get; }

		public DispositionManager DispositionManager { get; }

		public SteuerungManager SteuerungManager { get; }

		/// <summary>
		/// Maps a plain direction flag onto the four AusschussStrategie values, keeping Simple or
		/// Absolute and switching only the direction. For example AbsoluteBottomUp with TopDown =
		/// true becomes AbsoluteTopDown. Any other strategy value is left unchanged by the setter
		/// and reads as false.
		/// </summary>
		public bool TopDown
		{
			get { return AusschussStrategie == AusschussStrategie.SimpleTopDown || AusschussStrategie == AusschussStrategie.AbsoluteTopDown; }
			set
			{
				if (value == true)
				{
					if (AusschussStrategie == AusschussStrategie.SimpleBottomUp)
					{
						AusschussStrategie = AusschussStrategie.SimpleTopDown;
					}
					if (AusschussStrategie == AusschussStrategie.AbsoluteBottomUp)
					{
						AusschussStrategie = AusschussStrategie.AbsoluteTopDown;
					}
				}
				else
				{
					if (AusschussStrategie == AusschussStrategie.SimpleTopDown)
					{
						AusschussStrategie = AusschussStrategie.SimpleBottomUp;
					}
					if (AusschussStrategie == AusschussStrategie.AbsoluteTopDown)
					{
						AusschussStrategie = AusschussStrategie.AbsoluteBottomUp;
					}
				}
			}
		}

		public int AuftragNummer
		{
			get { return auftragNummer; }
			set { auftragNummer = value; }
		}

		public int Druckoptionen
		{
			get { return iDruckoption; }
			set { iDruckoption = value; }
		}

		public int ErstelltVonID
		{
			get { return erstelltVonID; }
		}

		public int ID
		{
			get { return auftragID; }
		}

		/// <summary>
		/// Used by CopyDoks as the technology whose document rows and file folder are copied.
		/// </summary>
		public int OriginalTechnologieID { get; set; }

		private int leftValue
		{
			get { return left; }
		}

		public int ParentFaID { get; set; }
		public int ParentFapID { get; set; }

		public int ParentMatPosID { get; set; }

		private int rightValue
		{
			get { return right; }
		}
		public int VorkalkulationID
		{
			get { return vorkalkulationID; }
			// The cached vorkalkulation object is dropped together with the ID change, so no
			// object loaded for the old ID stays attached.
			set
			{
				vorkalkulationID = value;
				vorkalkulation = null;
			}
		}

		public int WerkbereichID
		{
			get { return werkbereichID; }
			set { werkbereichID = value; }
		}

		/// <summary>
		/// Runs a database query on every read and returns the count as a string. The
		/// deleted-position filter sits in the JOIN condition, not in WHERE, so an order without
		/// live positions still yields one row with COUNT 0.
		/// </summary>
		public string AnzahlPositionen
		{
			get
			{
				return dbConn.getSingleColumn_Raw("SELECT COUNT(DISTINCT(fap.PositionID)) AS Positionen " +
							"FROM fertigungsauftrag f LEFT JOIN fertigungsauftragsposition fap " +
							"ON f.AuftragID=fap.AuftragID AND fap.fapgeloeschtid is null WHERE f.auftragID = " + ID + " ")[0].ToString();

			}
		}

		public string Bez2
		{
			get { return bez2; }
		}

		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		public string VolleNummer
		{
			// With a space between Kürzel and number, while VolleNummerListview joins them with no
			// separator.
			get { return String.Format("{0} {1}", Art.Kürzel, AuftragNummer); }
		}

		public string VolleNummerListview
		{
			get { return Art.Kürzel + "" + AuftragNummer; }
		}

		public string ZeichnungsNummer
		{
			get { return zeichnungsNummer; }
			set { zeichnungsNummer = value; }
		}

		#endregion Property

		#region Methods

		/// <summary>
		/// Runs the check and, in the finally block, opens the parent of the blocking position for
		/// editing via PositionBearbeiten when the abort flag is set. The out parameter is written
		/// before the throw, so fap is already set here. No catch exists, so the exception still
		/// reaches the caller after this.
		/// </summary>
		public void AbbruchBeiArtikelSperre()
		{
			FertigungsauftragPosition fap = null;

			try
			{
				AbbruchBeiArtikelSperre(out fap);
			}

			finally
			{
				if (AbbruchWegenArtikelsperre == true && fap != null)
				{
					//bei verweis auf Unterposition muss hier die Oberposition angegeben werden
					this.PositionBearbeiten(fap.OberPosition, fap.Typ, false);
					// Reset so a later run does not reopen a position for an earlier abort.
					AbbruchWegenArtikelsperre = false;
				}
			}
		}

		/// <summary>
		/// The main position's article is checked first; a blocked article with BasisArtikel.ID of
		/// 0 or 1 is ignored here and in the private overload. Then sub-positions are walked from
		/// level 0, and every sub-order is checked the same way, each call writing FAP again.
		/// </summary>
		public void AbbruchBeiArtikelSperre(out FertigungsauftragPosition FAP)
		{
			if (HauptPosition?.WaWiArtikel != null)
			{
				if (HauptPosition.WaWiArtikel.BasisArtikel.ArtikelSperre && HauptPosition.WaWiArtikel.BasisArtikel.ID > 1)
				{
					throw new ApplicationException(VolleNummer + "\r\n" + "Der Artikel ist gesperrt".Translate() + ": " + HauptPosition.WaWiArtikel.Artikelnummer + " - " + HauptPosition.Bezeichnung);
				}
			}
			AbbruchBeiArtikelSperre(HauptPosition.UnterPositionen, 0, out FAP);
			foreach (Fertigungsauftrag FA in UnterAufträge)
			{
				FA.AbbruchBeiArtikelSperre(out FAP);
			}
		}

		/// <summary>
		/// For each Material or Technologie position with a blocked article: without alternatives
		/// it aborts; with alternatives the user picks one in a dialog, and cancelling also aborts.
		/// On a pick, the material entry matching the position's MatZuOrdnungID and TechPosID is
		/// replaced by a new MaterialPosition for the successor article. Recursion goes only one
		/// level down (Level 0 calls Level 1), and the collected replacements are applied at Level
		/// 1.
		/// </summary>
		private void AbbruchBeiArtikelSperre(List<FertigungsauftragPosition> Fapc, int Level, out FertigungsauftragPosition Fap)
		{
			Fap = null;
			// matzo holds the old material assignments by MatZuOrdnungID and faps the changed
			// positions by ID. Hashtable.Add throws on a duplicate key, so a second entry with the
			// same key in one call raises ArgumentException.
			Hashtable matzo = new Hashtable();
			Hashtable faps = new Hashtable();
			for (int i = 0; i <= Fapc.Count - 1; i++)
			{
				FertigungsauftragPosition fap = Fapc[i];
				if (fap.Typ == FapTyp.Material || fap.Typ == FapTyp.Technologie)
				{
					if (fap.WaWiArtikel.BasisArtikel.ArtikelSperre && fap.WaWiArtikel.BasisArtikel.ID > 1)
					{
						if (fap.WaWiArtikel.GetAlternativArtikel().Length != 0)
						{
							Alternativartikel alt = Daten.Pps.VerweisManager.Instanz.ShowPPSAlternativArtikelDlg(fap.WaWiArtikel);
							if (alt != null)
							{
								MaterialPosition matOld = null;
								Fap = fap;
								if (Fap.Typ == FapTyp.Material && Fap.TechPosition.MaterialCollection.Count > 0)
								{
									foreach (MaterialPosition mp in Fap.TechPosition.MaterialCollection)
									{
										if (mp.MatZuOrdnungID == Fap.TechPosMatZuordnungID && mp.TechPosID == Fap.TechPosID)
										{
											matOld = mp;
											break;
										}
									}
								}
								// An old entry with VariantenID 1 is removed right away with false
								// as second argument. The entries recorded in matzo are removed
								// later with true.
								if (matOld != null && matOld.VariantenID == 1)
								{
									Fap.TechPosition.MaterialCollection.Remove(matOld, false);
								}
								// A new entry is only built when the successor variant differs
								// from the current article. Without a matching material entry
								// nothing is replaced or recorded and no exception is thrown.
								if (matOld != null && matOld.Artikel.ID != alt.FolgeArtikel.VariantenID)
								{
									MaterialPosition matNew = new MaterialPosition(Fap.TechPosition, alt.FolgeArtikel.VariantenID);
									matNew.PosNum = matOld.PosNum;
									matNew.DirektArtikelBezeichnung = alt.FolgeArtikel.Bezeichnung;
									matNew.EKP = alt.FolgeArtikel.EKP;
									matNew.LagerplatzID = alt.FolgeArtikel.TempDefaultLager.ID; ;
									matNew.Lieferant = alt.FolgeArtikel.BasisArtikel.Lieferant;
									matNew.Lieferzeit = alt.FolgeArtikel.VorlaufBestellung;
									// Old fixed and variable quantities are taken as plain numbers
									// in the successor's PPS unit and multiplied by the
									// alternative's quantity. For example 4 with alt.Menge 2 gives
									// 8.
									matNew.MengeFix = new WertEinheit(matOld.MengeFix.Wert, alt.FolgeArtikel.BasisArtikel.PPSEinheit) * alt.Menge;
									matNew.MengeVar = new WertEinheit(matOld.MengeVar.Wert, alt.FolgeArtikel.BasisArtikel.PPSEinheit) * alt.Menge;
									matNew.IsDirektArtikel = false;
									matNew.MaterialFaktor = 0;
									matNew.IsKundenbeistellung = matOld.IsKundenbeistellung;
									matNew.OptionalSelected = matOld.OptionalSelected;
									matNew.Bemerkung = matOld.Bemerkung;
									matzo.Add(matOld.MatZuOrdnungID, matOld.GetMatZuordnungBaseDaten());
									faps.Add(fap.ID, fap);
									matNew.Update();
								}
							}
							else
							{
								// Abort without message text, because the user cancelled the
								// alternative dialog.
								AbbruchWegenArtikelsperre = true;
								Fap = fap;
								throw new ApplicationException(VolleNummer + "\r\n");
							}
						}
						else
						{
							AbbruchWegenArtikelsperre = true;
							Fap = fap;
							throw new ApplicationException(VolleNummer + "\r\n" + "Der Artikel ist gesperrt".Translate() + ": " + fap.WaWiArtikel.Artikelnummer + " - " + fap.Bezeichnung);
						}
					}
				}
				else if (fap.Typ == FapTyp.Arbeitsgang)
				{
					// Reads Fremdleistung and discards the value; only the getter's own effects
					// matter.
					_ = fap.Fremdleistung;
				}
				if (Level < 1)
				{
					//bis zu einer Stufe
					AbbruchBeiArtikelSperre(fap.UnterPositionen, Level + 1, out Fap);
				}
			}
			// Runs only at Level 1 after replacements. The loop goes backwards so removing an
			// entry does not shift the indices still to be visited. After re-sorting, the parent
			// position is updated with the changed positions in faps.
			if (Level == 1 && matzo.Keys.Count > 0)
			{
				for (int i = Fap.TechPosition.MaterialCollection.Count - 1; i >= 0; i--)
				{
					MaterialPosition matpos = Fap.TechPosition.MaterialCollection[i];
					if (matzo.ContainsKey(matpos.MatZuOrdnungID))
					{
						Fap.TechPosition.MaterialCollection.Remove(matpos, true);
					}
				}
				Fap.TechPosition.MaterialCollection.TableNeuSortieren();
				UpdateFertigungsauftragsPositionOnÄnderung(Fap.OberPosition, Fap.TechPosition, faps);
			}
		}

		/// <summary>
		/// Throws on the first order in the tree whose last operation's output unit differs from
		/// the technology's lot size unit. Sub-orders are checked only if this order passes.
		/// </summary>
		public void AbbruchBeiEinheitenkonflikt()
		{
			if (Technologie.EinheitenkonfliktLosgrößeLetzterAG() == true)
			{
				throw new ApplicationException("Technologie".Translate() + ": " + Technologie.Nummer + " - " + Technologie.Bezeichnung + "\r\n" + "Einheiten von Ausbringmenge des letzten Arbeitsganges und der Losgröße der Technologie sind verschieden.".Translate());
			}
			foreach (Fertigungsauftrag FA in UnterAufträge)
			{
				FA.AbbruchBeiEinheitenkonflikt();
			}
		}

		/// <summary>
		/// Fügt den übergebenen Beleg der Belegzuordungsliste hinzu, wenn Belz nicht schon vorhanden ist
		/// </summary>
		/// <param name="Belz">der hinzuzufügende Beleg</param>
		public void AddBelegZuordnung(BelegZuordnung Belz)
		{
			if (BelegZuordnungCollection == null)
				BelegZuordnungCollection = new List<BelegZuordnung>();

			// An assignment with the same BelegID and BestellungArtikelPositionenID is already
			// there, so the call returns without changing anything, including FaID.
			for (int i = BelegZuordnungCollection.Count - 1; i >= 0; i--)
			{
				if (BelegZuordnungCollection[i].BelegID == Belz.BelegID && BelegZuordnungCollection[i].BestellungArtikelPositionenID == Belz.BestellungArtikelPositionenID)
					return;
			}
			Belz.FaID = ID;
			BelegZuordnungCollection.Add(Belz);
			// Inserted at once only for a new, non-dummy assignment on an order that already has a
			// nonzero ID. Otherwise the row is written later by BelegZuordnungSichern.
			if (Belz.IsNew && ID != 0 && !Belz.IsDummy)
			{
				Belz.ID = dbConn.InsertValues_ID("FeAuftragBelegzuordnung", new Parameter("FeAuftragID", ID), new Parameter("WawiBelegID", Belz.BelegID), new Parameter("VariantenID", Belz.VarianteID), new Parameter("KundenID", Belz.KundenID), new Parameter("BestellungArtikelPositionenID", Belz.BestellungArtikelPositionenID), new WertParameter("fpMenge", Belz.Menge), new EinheitParameter("fpMengeWE", Belz.Menge), new WertParameter("fpMengeZusatz", Belz.ZusatzMenge), new EinheitParameter("fpMengeZusatzWE", Belz.ZusatzMenge));
				Belz.IsNew = false;

				// When ecoDMS is configured, the receipt's documents are linked to this order in
				// the PPS_Fertigung folder. With no client or no documents, nothing is linked.
				if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt)
				{
					IEcoDmsClient client = Daten.Wawi.VerweisManager.Instanz.ErstelleEcoDmsClient();
					if (client != null)
					{
						List<IEcoDmsDokument> docs = EcodmsDokumenteLaden(Belz.BelegID);
						if (docs != null && docs.Count > 0)
						{
							client.VerknüpfeDoks(false, docs, ID, Daten.Basis.Dms.DmsOrdnerEnum.PPS_Fertigung, true, 0);
						}
					}
				}
			}
		}

		public void AllePositionenLöschen()
		{
			HauptPosition.Delete();
		}

		/// <summary>
		/// Restores a hidden Arbeitsgang position inside one transaction with several DB caches
		/// switched on. It returns "" on success or when the position is not hidden, and a
		/// translated message for expected failures. Early returns inside the try still commit and
		/// reset the caches in finally. Any other exception rolls back and is rethrown.
		/// </summary>
		public string ArbeitsgangWiederherstellen(FertigungsauftragPosition Fap)
		{

			bool rollback = false;
			RessourcenFactory.CacheDataFromDB = true;
			Maschine.CacheDataFromDB = true;
			Arbeitskraft.CacheDataFromDB = true;
			Variante.CacheDataFromDB = true;
			Arbeitsgang.CacheDataFromDB_Arbeitsgänge = true;
			Lieferant.CacheDataFromDB_Lieferanten = true;
			DbConnection.Current.BeginTransaction_OBSOLETE();
			try
			{
				if (Fap.IsHidden == false)
				{
					return "";
				}
				if (Fap.Typ != FapTyp.Arbeitsgang)
				{
					return "Die Ausgewählte Position ist kein Arbeitsgang.".Translate();
				}

				Arbeitsgang ar = null;
				try
				{
					// Any error loading the master operation turns into a message return. No
					// rollback happens, so the finally block commits.
					ar = new Arbeitsgang(Fap.GelöschteFAPDaten.StammArbeitsgangID);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
					Trace.WriteLine(ex.StackTrace);
					return "Der Stammarbeitsgang existiert nicht mehr.".Translate();
				}
				try
				{
					// Only ApplicationException from the copy becomes a message. Other exceptions
					// reach the outer catch and roll back.
					ar = ar.CopyForAuftrag(false);
				}
				catch (ApplicationException ex)
				{
					return ex.Message;
				}
				// The new technology position gets the next free position number under
				// HauptPosition. The deleted position's stored data is copied into it and into the
				// copied operation.
				TechnologiePosition tpos = new TechnologiePosition(Technologie.Positioncollection, Technologie);
				//Wie auch immer die Termine in der neuen Technologieposition gesetzt werden sollen (wie im eigentlichen AG ist keine gute Idee)
				tpos.PositionsNummer = GetNextPosNummerInt(HauptPosition);
				tpos.Überführungsflag = 0;
				tpos.IsNew = true;
				Fap.GelöschteFAPDaten.CopyTo(ar, tpos);
				List<FLRabattCache> FLRCs = FLRabattCache.FremdleistungTechPosWiederherstellen(Fap.ID, tpos);
				// The position is written before its scale prices are read by tpos.ID, and the
				// cached discounts for outsourced work are then restored into that collection.
				Technologie.Positioncollection.UpdateSinglePosition(tpos, true);
				RabattCollection rc = RabattCollection.TechnologiePositionStaffelpreise(tpos.ID, false);
				foreach (FLRabattCache FLRC in FLRCs)
				{
					FLRC.RabattWiederherstellen(rc);
				}

				ar.QueryEditmode();
				ar.Save();
				ar.LeaveEditmode();
				// Only after the operation is saved is the position undeleted against the new
				// technology position and saved. Then resources, material and assemblies are taken
				// over, each step passing on the running counter.
				Fap.LöschenRückgängigAG(tpos);
				Fap.Save(ID, true);
				int newPositions = 0;

				newPositions = UebernahmeRessourcen(newPositions, Fap);
				newPositions = UebernahmeMaterial(newPositions, Fap);
				newPositions = UebernahmeBaugruppe(newPositions, Fap);

				// Quantities are recalculated from the main position with NICHT_SPEICHERN, so the
				// recalculation itself is not saved.
				MengenVerrechnen(HauptPosition, Fertigungsauftrag.NICHT_SPEICHERN);
				return "";
			}

			catch (Exception)
			{
				rollback = true;
				throw;
			}
			finally
			{
				if (rollback)
					DbConnection.Current.Rollback_OBSOLETE();
				else
					DbConnection.Current.Commit_OBSOLETE();
				RessourcenFactory.CacheDataFromDB = false;
				Maschine.CacheDataFromDB = false;
				Arbeitskraft.CacheDataFromDB = false;
				Variante.CacheDataFromDB = false;
				Arbeitsgang.CacheDataFromDB_Arbeitsgänge = false;
				Lieferant.CacheDataFromDB_Lieferanten = false;
			}
		}

		public void Archivieren()
		{
			// Only completed orders can be archived; any other status shows a message and changes
			// nothing.
			if (Status != FertigungsauftragStatus.Abgeschlossen)
			{
				Daten.VerweisManager.SendMessage_OBSOLETE("Nur abgeschlossene Aufträge können archiviert werden.".Translate(), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			bArchiv = true;
			// The single stock objects of every position are deleted before the archive flag is
			// written. LöscheUnbenutzteObjekte then clears objects no longer in use.
			foreach (FertigungsauftragPosition fap in GetAllePositionen())
			{
				dbConn.nonquery("DELETE FROM LagerEinzelobjekte WHERE FapID = " + fap.ID);
			}
			dbConn.UpdateValues("Fertigungsauftrag", "AuftragID = " + ID, new Parameter("bArchiv", bArchiv));
			LagerEinzelobjekt.LöscheUnbenutzteObjekte();
		}

		/// <summary>
		/// The first call creates the total in the unit of its argument. After that only Wert is
		/// added, rounded up, and the total never drops below 0. Example: total 2 and difference
		/// -3.4 gives Ceiling(-3.4) = -3, so -1, clamped to 0. A difference of 1.2 adds 2.
		/// </summary>
		public void AusschussMelden(WertEinheit AusschussDifferenz)
		{
			if (mAusschuss == null)
			{
				mAusschuss = new WertEinheit(0, AusschussDifferenz.AktEinheit);
			}
			mAusschuss.Wert+=System.Math.Ceiling(AusschussDifferenz.Wert);
			mAusschuss.Wert = System.Math.Max(0, mAusschuss.Wert);
		}

		/// <summary>
		/// Inserts every non-dummy assignment when the whole order or that assignment is new, with
		/// the same columns and ecoDMS linking as AddBelegZuordnung. Any failure is rethrown as
		/// ApplicationException carrying only the original message.
		/// </summary>
		private void BelegZuordnungSichern()
		{
			try
			{
				foreach (BelegZuordnung Belz in BelegZuordnungCollection)
				{
					if (IsNew || Belz.IsNew)
					{
						if (!Belz.IsDummy)
						{
							Belz.ID = dbConn.InsertValues_ID("FeAuftragBelegzuordnung", new Parameter("FeAuftragID", ID), new Parameter("WawiBelegID", Belz.BelegID), new Parameter("VariantenID", Belz.VarianteID), new Parameter("KundenID", Belz.KundenID), new Parameter("BestellungArtikelPositionenID", Belz.BestellungArtikelPositionenID), new WertParameter("fpMenge", Belz.Menge), new EinheitParameter("fpMengeWE", Belz.Menge), new WertParameter("fpMengeZusatz", Belz.ZusatzMenge), new EinheitParameter("fpMengeZusatzWE", Belz.ZusatzMenge));
							Belz.IsNew = false;

							if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt)
							{
								IEcoDmsClient client = Daten.Wawi.VerweisManager.Instanz.ErstelleEcoDmsClient();
								if (client != null)
								{
									List<IEcoDmsDokument> docs = EcodmsDokumenteLaden(Belz.BelegID);
									if (docs != null && docs.Count > 0)
									{
										client.VerknüpfeDoks(false, docs, ID, Daten.Basis.Dms.DmsOrdnerEnum.PPS_Fertigung, true, 0);
									}
								}
							}

						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Sets the caching flag on this order and, if requested, on the whole sub-order tree with
		/// the same value.
		/// </summary>
		public void CachenEigenleistungen(bool Cache, bool Unteraufträge)
		{
			CacheEigenleistungen = Cache;
			if (Unteraufträge)
			{
				foreach (Fertigungsauftrag Unterauftrag in UnterAufträge)
				{
					Unterauftrag.CachenEigenleistungen(Cache, Unteraufträge);
				}
			}
		}

		/// <summary>
		/// Eingesteuert orders are never deletable. Any other order is deletable only if every
		/// sub-order is, checked recursively, so an order without sub-orders passes.
		/// </summary>
		public bool CanDelete()
		{
			if (Status != FertigungsauftragStatus.Eingesteuert)
				return !UnterAufträge.Any(auftrag => !auftrag.CanDelete());
			return false;
		}

		public void CopyDoks(Fertigungsauftrag FA)
		{
			dbConn.BeginTransaction_OBSOLETE();
			// The query reads the document rows of FA's technology, and the copied files below
			// come from the folder of that same technology.
			IDataReaderEx reader = dbConn.getResultReaderEx("select * from technologiedokumente where dokumentenid = " + FA.OriginalTechnologieID);
			while (reader.Read())
			{
				// Each source row becomes a document row of this order. Its ID goes into
				// DOKUMENTENID and aZielVerzeichnis, the current user into aUser, and text values
				// are quote-escaped by SqlText.
				dbConn.nonquery("insert into fertigungsdokumente (DOKUMENTENID, apfad, adateiname, averzeichnis, atyp, dateerstellt, dategeaendert, fpgroesse, bmove, aQuelle, abeschreibung, daterunat, daterunto, aZielVerzeichnis, aPcName, aUser) values(" + ID + ", '" + SqlText(reader.GetString("apfad")) + "', '" + SqlText(reader.GetString("adateiname")) + "', '" + SqlText(reader.GetString("averzeichnis")) + "', '" + SqlText(reader.GetString("aTyp")) + "', '" + MakeDBDateString(reader.GetDateTime("dateerstellt")) + "', '" + MakeDBDateString(reader.GetDateTime("dategeaendert")) + "', '" + reader.GetDecimal("fpgroesse").ToString() + "', '" + reader.GetInt16("bmove").ToString() + "', '" + SqlText(reader.GetString("aQuelle")) + "', '" + SqlText(reader.GetString("abeschreibung")) + "', '" + MakeDBDateString(reader.GetDateTime("daterunat")) + "', '" + MakeDBDateString(reader.GetDateTime("daterunto")) + "', '" + ID + "', '" + SqlText(reader.GetString("aPcName")) + "', '" + User.Current.ID + "')");
			}
			dbConn.Commit_OBSOLETE();
			// Both base paths get a trailing backslash so the ID can be appended as a folder name.
			String artikelPath = new DocPfad(User.Current).Artikel;
			if (!artikelPath.EndsWith("\\"))
			{
				artikelPath += "\\";
			}
			string feDokPath = new DocPfad(User.Current).PPS_Fertigung;
			if (!feDokPath.EndsWith("\\"))
			{
				feDokPath += "\\";
			}
			String[] files = new String[0];
			// Without a source folder no files are copied, but the rows inserted above stay
			// committed. Existing target files with the same name are overwritten, and only the
			// part after the last backslash is kept as file name.
			if (Directory.Exists(artikelPath + FA.OriginalTechnologieID))
			{
				files = Directory.GetFiles(artikelPath + FA.OriginalTechnologieID);
				if (!Directory.Exists(feDokPath + ID))
				{
					Directory.CreateDirectory(feDokPath + ID);
				}
				for (int i = 0; i < files.Length; i++)
				{
					String[] erg = files[i].Split('\\');
					File.Copy(files[i], feDokPath + ID + "\\" + erg[erg.Length - 1], true);
				}
			}
		}

		/// <summary>
		/// Doubles single quotes for use inside a SQL string literal, for example a'b becomes a''b.
		/// Null stays null and so becomes empty text when concatenated.
		/// </summary>
		private static string SqlText(string wert)
		{
			return wert?.Replace("'", "''");
		}
		
		/// <summary>
		/// The lock targets this order's row in table Fertigungsauftrag by AuftragID for the
		/// current user.
		/// </summary>
		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(User.Current, "Fertigungsauftrag", "AuftragID", ID);
		}

		#endregion Methods

	}
}
