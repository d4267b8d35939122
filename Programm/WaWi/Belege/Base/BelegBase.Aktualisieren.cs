/*
 * Keeps a purchase or sales document in step with its data: it guards a temporary edit mode, sets
 * supplier and type fields, manages a small fixed array of tax keys, and converts amounts between
 * document and display currency. Sync_Belegpositionen_Intern reconciles the in-memory position
 * lists with the rows of the order and purchase position tables. It updates known positions, adds
 * new ones, removes those without a row and re-sorts. UpdateStats recomputes totals through
 * GesamtWerteAktualisieren, optionally compares them with the stored values to raise warnings,
 * copies the results into the fields and clears tax-key slots that nothing uses.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;

namespace WaWi.Belege.Base
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;
	public abstract partial class BelegBase : BelegExt, IBeleg
	{
		/// <summary>
		/// Only a main document that is itself really in edit mode can lend a temporary edit mode.
		/// Both checks throw ApplicationException before rowLocker is called, so a failed check
		/// leaves the lock state unchanged.
		/// </summary>
		public void SetTempEditiermodus(IBeleg Hauptbeleg, int Version)
		{
			if (!BelegTypen.IstHauptbeleg(Hauptbeleg.BelegTyp))
				throw new ApplicationException(Sprachtools.Translate("SetTempEditiermodus: Der Beleg ist kein Hauptbeleg."));
			if (!Hauptbeleg.RealEditiermodus)
				throw new ApplicationException(Sprachtools.Translate("Der Beleg kann nicht gespeichert werden, da er nicht im Bearbeitungsmodus ist."));
			rowLocker.SetTempEditiermodus(true, Version);
		}

		internal void Setze_nur_Geschäftspartner(Geschäftspartner GP, Ansprechpartner LSAnsprechpartner, string LSAnsprechpartnerName)
		{
			// Only requests for quotation and orders take a partner here. Any other type returns
			// without touching partner, number or contact.
			if (belegTyp != BelegTyp.Preisanfrage && belegTyp != BelegTyp.Bestellung)
				return;
			// A history entry is written only when the partner really changes, so assigning the
			// same partner again records nothing.
			if (!DatensatzToolkit.Vergleich(this.firma, GP))
				this.History.OnUpdateValue(Sprachtools.Translate("Geschäftspartner"), this.firma, GP);
			this.firma = GP;
			geschäftspartnerID = DatensatzToolkit.GetNullSafeID(GP);
			// With a partner, only the number is taken from it and the three name lines keep their
			// old text. Without a partner, the name lines and contact text are cleared and the
			// number becomes 0.
			if (this.firma != null)
				lieferantennummer = this.firma.Nummer;
			else
			{
				lieferantenBez = "";
				lieferantenBez2 = "";
				lieferantenBez3 = "";
				lieferantenAnsp = "";
				lieferantennummer = 0;
			}
			// Contact and contact name are set last through their properties, so they override the
			// contact text cleared above.
			Ansprechpartner = LSAnsprechpartner;
			LieferantenAnsp = LSAnsprechpartnerName;
		}

		internal void Setzte_komplette_LieferantenBezeichnung(IBeleg Beleg, string Bez1, string Bez2, string Bez3)
		{
			// The check uses the type of the passed document, not of this one, and returns for
			// anything that is not an order.
			if (Beleg.BelegTyp != BelegTyp.Bestellung)
				return;
			lieferantenBez = Bez1;
			lieferantenBez2 = Bez2;
			lieferantenBez3 = Bez3;
		}

		public bool SetzteBelegTyp(BelegTyp Belegtyp)
		{
			// A type change is allowed only while there are no article positions and the low five
			// bits (mask 31) of old and new type agree. For example, 33 and 1 both give 1 and are
			// interchangeable, while 1 and 2 are not. On success only the type field is saved
			// through QuickSave; otherwise nothing changes and false is returned.
			if (artikelPositionen.Count == 0 && (((int)this.belegTyp & 31) == ((int)Belegtyp & 31)))
			{
				this.belegTyp = Belegtyp;
				QuickSave(QuickSaveEnumBeleg.BelegTyp);
				return true;
			}
			else
				return false;
		}

		public Steuerschlüssel SteuerschlüsselTest(int StSchlID)
		{
			// Both 0 and the ID of the configured null tax key mean "no tax key", so null is
			// returned without touching the array.
			if (StSchlID == 0 || StSchlID == FiBuParameter.NullSteuerschlüssel.ID)
				return null;
			int I;
			for (I = 0; I < stSchl.Length; I++)
				if (stSchl[I] != null && stSchl[I].ID == StSchlID)
					return stSchl[I];
			// An unknown key is loaded into the first empty slot. When every slot is filled,
			// ArgumentOutOfRangeException is thrown with the limit 3 in its message.
			for (I = 0; I < stSchl.Length; I++)
				if (Steuerschlüssel[I] == null)
				{
					Steuerschlüssel[I] = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(StSchlID);
					return Steuerschlüssel[I];
				}
			throw new ArgumentOutOfRangeException(Sprachtools.Translate("Es dürfen maximal {0} Steuerschlüssel pro Beleg existieren!", 3));
		}

		/// <summary>
		/// If nothing has been loaded yet, a full load runs instead. Otherwise every known ID is
		/// first noted, per position kind, as a deletion candidate. Each database row then either
		/// syncs the matching object and strikes its ID, or adds a new object. IDs still left at
		/// the end had no row and are removed.
		/// </summary>
		internal void Sync_Belegpositionen_Intern()
		{
			if (positionen == null || this.artikelPositionen == null || positionen.Count == 0)
			{
				Load_Belegpositionen_Intern();
				return;
			}
			List<int> allePositionenLoeschenID = new List<int>();
			List<int> folgeArtikelPositionenLoeschenID = new List<int>();
			List<int> bestellungTextPositionenLoeschenID = new List<int>();
			List<int> belegTextPositionenLoeschenID = new List<int>();
			foreach (IPosition Pos in positionen)
			{
				// Positions of any other kind land in no list and are therefore never removed by
				// this sync.
				if (Pos is BasisArtikelPosition)
					allePositionenLoeschenID.Add(Pos.ID);
				else if (Pos is FolgeArtikelPosition)
					folgeArtikelPositionenLoeschenID.Add(Pos.ID);
				else if (Pos is BestellungTextPosition)
					bestellungTextPositionenLoeschenID.Add(Pos.ID);
				else if (Pos is BelegTextPosition)
					belegTextPositionenLoeschenID.Add(Pos.ID);
			}
			using (DataReaderEx I = dbConn.getResultReaderEx("SELECT bap.*,bapv.BestellungID AS VgBelegID,o.aOrt  FROM bestellungartikelpositionen bap LEFT JOIN bestellungartikelpositionen bapv ON bap.VorgaengerArtikelPositionenID=bapv.BestellungArtikelPositionenID LEFT JOIN ort o ON o.OrtID=bap.OrtID  WHERE bap.BestellungID=" + belegID.ToString()))
			{
				while (I.Read())
				{
					var ID = I.GetInt32("BestellungArtikelPositionenID");
					// The flag true selects base article positions and false (see the purchase
					// query) selects follow-up positions. The same flag must be passed to RemoveID
					// at the end so that the right kind is removed.
					if (this.artikelPositionen.GetByID(ID, true) is BasisArtikelPosition Pos)
					{
						Pos.Sync_mit_BelegController(I);
						allePositionenLoeschenID.Remove(ID);
					}
					else
						this.artikelPositionen.Add(new BasisArtikelPosition(this, I));
				}
			}
			using (DataReaderEx I = dbConn.getResultReaderEx(string.Format("SELECT * FROM bestellungtextpositionen WHERE BestellungID={0}", belegID)))
			{
				while (I.Read())
				{
					var ID = I.GetInt32("BestellungTextPositionenID");
					if (positionen.GetByID(ID) is BestellungTextPosition Pos)
					{
						Pos.Sync_mit_BelegController(I);
						bestellungTextPositionenLoeschenID.Remove(ID);
					}
					else
						positionen.Add(new BestellungTextPosition(this, I));
				}
			}
			// Each purchase article position is joined to its order position. The row therefore
			// also carries the order ID, the quantity in the main document (fpPosMengeImHB) and
			// the location of the order position.
			using (DataReaderEx I = dbConn.getResultReaderEx("SELECT eap.*,bap.BestellungID,bap.fpMenge AS fpPosMengeImHB,eapv.BelegID AS VgBelegID,o.aOrt FROM einkaufartikelpositionen eap JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID LEFT JOIN einkaufartikelpositionen eapv ON eap.VorgaengerPositionID=eapv.EinkaufArtikelPositionenID LEFT JOIN ort o ON o.OrtID=bap.OrtID  WHERE eap.BelegID=" + this.belegID.ToString()))
			{
				while (I.Read())
				{
					var ID = I.GetInt32("EinkaufArtikelPositionenID");
					if (this.artikelPositionen.GetByID(ID, false) is FolgeArtikelPosition Pos)
					{
						Pos.Sync_mit_BelegController(I);
						folgeArtikelPositionenLoeschenID.Remove(ID);
					}
					else
						this.artikelPositionen.Add(new FolgeArtikelPosition(this, I));
				}
			}
			// Text lines without their own text take the text of the linked order text line; text
			// lines that carry their own text keep it.
			using (DataReaderEx I = dbConn.getResultReaderEx("SELECT et.*,bt.aText AS aBestellungPosText FROM einkauftextpositionen et LEFT JOIN bestellungtextpositionen bt ON bt.BestellungTextPositionenID=et.BestellungTextPositionenID AND et.aText IS NULL WHERE et.BelegID=" + this.belegID.ToString()))
			{
				while (I.Read())
				{
					var ID = I.GetInt32("EinkaufTextPositionenID");
					if (positionen.GetByID(ID) is BelegTextPosition Pos)
					{
						Pos.Sync_mit_BelegController(I);
						belegTextPositionenLoeschenID.Remove(ID);
					}
					else
						positionen.Add(new BelegTextPosition(this, I));
				}
			}
			foreach (int ID2 in allePositionenLoeschenID)
				artikelPositionen.RemoveID(ID2, true);
			foreach (int ID3 in folgeArtikelPositionenLoeschenID)
				artikelPositionen.RemoveID(ID3, false);
			foreach (int ID4 in bestellungTextPositionenLoeschenID)
				positionen.RemoveID(ID4);
			foreach (int ID5 in belegTextPositionenLoeschenID)
				positionen.RemoveID(ID5);
			// Sorting comes last because new positions were appended at the end of the lists.
			positionen.Sort(IPositionsSorter.Compare);
		}

		public void SynchronisiereLieferanschriften(LieferanschriftCollection Lanschriften)
		{
			// When the document has no addresses yet, addresses already owned by this document
			// (same ID) are taken over directly, and all others are cloned onto it.
			if (Lieferanschriften.Count == 0)
			{
				foreach (var Lanschrift in Lanschriften)
				{
					if (Lanschrift.Beleg != null && Lanschrift.Beleg.ID == this.ID)
						lieferAnschriften.Add(Lanschrift);
					else
						Lanschrift.Clone(this);
				}

			}
			else
			{
				foreach (var Lanschrift in Lanschriften)
				{
					bool haveCloned = false;
					// As soon as one incoming address equals an existing one, the whole method
					// returns, and later addresses in the collection are not looked at.
					for (int I = lieferAnschriften.Count - 1; I >= 0; I--)
						if (Lanschrift.LieferanschriftenGleich(lieferAnschriften[I]))
							return;
					// Otherwise an incoming address is cloned only if some article position uses
					// an equal delivery address.
					for (int I = 0; I < Positionen.Count; I++)
					{
						if (Positionen[I] is IArtikelPosition APos && Lanschrift.LieferanschriftenGleich(APos.Lieferanschrift))
						{
							haveCloned = true;
							break;
						}
					}
					if (haveCloned)
						Lanschrift.Clone(this);
				}
			}
		}

		/// <summary>
		/// The entry with the same ID is replaced by APos. If no ID matches, nothing happens.
		/// </summary>
		internal void SyncPosition(IArtikelPosition APos)
		{
			foreach (IArtikelPosition A in ArtikelPositionen)
			{
				if (A.ID == APos.ID)
				{
					artikelPositionen.UpdateItem(A.ID, APos);
					return;
				}
			}
		}

		public IPosition TextPositionsÜberführung(ITextPosition QuellPos)
		{
			// In GAEB lock mode, a source text whose alternate position number already exists on
			// this document is not transferred, and null is returned.
			if (IstGaebLock)
			{
				foreach (IPosition Pos in Positionen)
				{
					if (Pos is ITextPosition TPos && QuellPos.BelegPositionsNummerAlternativ == TPos.BelegPositionsNummerAlternativ)
						return null;
				}
			}

			BestellungTextPosition ePos = new BestellungTextPosition(this, QuellPos);
			// The GAEB main position link is cleared so the new text line is not tied to the main
			// position of the source.
			ePos.GaebHauptPosNr = "";
			ePos.GaebHauptPos = null;
			// The position number is the value returned by Add plus one, and the line is saved at
			// once.
			ePos.BelegPosition = Positionen.Add(ePos) + 1;
            ePos.Save();
			return ePos;
		}

		public override string ToString()
		{
			// With a debugger attached, the text shows type abbreviation, number and ID; otherwise
			// it shows only the document number.
			if (Debugger.IsAttached)
				return string.Format("{0} {1} (ID={2})", BelegeToolkit.BelegTypKurzzeichen(belegTyp), belegnummer, belegID);
			else
				return this.BelegNummer.ToString();
		}

		public string TRACE_Kennung()
		{
			// Unlike ToString, this always uses the extended type abbreviation and also shows the
			// UID.
			return string.Format("{0} {1} (ID={2}, UID={3})", BelegeToolkit.BelegTypKurzzeichenExt(belegTyp), belegnummer, belegID, UID);
		}

		/// <summary>
		/// The search order is: a slot already holding the ID, then the first empty slot. That slot
		/// takes the key only if it has the account for the document direction. Failing that, for
		/// variant IDs above 1, the article's own key is reused or placed there. After that comes
		/// the first filled slot, and finally the default key written into slot 0.
		/// </summary>
		public Steuerschlüssel TrySteuerschlüsselHinzufügen(int StSchlID, int Variantenid)
		{
			/** wenn es schon da ist, geben wir das Gewünschte zurück **/
			for (int I = 0; I < Steuerschlüssel.Length; I++)
				if (Steuerschlüssel[I] != null && Steuerschlüssel[I].ID == StSchlID)
					return Steuerschlüssel[I];

			for (int I = 0; I < Steuerschlüssel.Length; I++)
				if (Steuerschlüssel[I] == null)
				{
					Steuerschlüssel STG = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, StSchlID);

					// Because && binds tighter than ||, this reads as purchase document with cost
					// account, or sales document with revenue account.
					if (BelegTypen.IstEinkaufbeleg(belegTyp) && STG.Kostenkonto != null || BelegTypen.IstVerkaufbeleg(belegTyp) && STG.Erlöskonto != null)
					{
						Steuerschlüssel[I] = STG;
						return STG;
					}
					else if (Variantenid > 1)
					{
						string S = BelegTypen.IstEinkaufbeleg(belegTyp) ? "stschlekid" : "stschlvkid";
						// The column name comes from one of two fixed strings, and the variant ID
						// is an int, so only these values enter the SQL text.
						using (IDataReaderEx DR = DbConnection.Current.getResultReaderEx(string.Format("SELECT ba.{0} FROM varianten v JOIN basisartikel ba ON ba.BasisartikelID=v.BasisartikelID AND v.VariantenID={1}", S, Variantenid)))
						{
							if (DR.Read() && !DR.IsDBNull(S))
							{
								for (int R = 0; R < Steuerschlüssel.Length; R++)
									if (Steuerschlüssel[R] != null && DR.GetInt32(S) == Steuerschlüssel[R].ID)
										return Steuerschlüssel[R];

								return Steuerschlüssel[I] = new FiBuModul.Steuerschlüssel.Steuerschlüssel(User.Current, DR.GetInt32(S));
							}
						}
					}
					// Only the first empty slot is ever tried; the loop ends here whatever the
					// outcome.
					break;
				}

			for (int I = 0; I < Steuerschlüssel.Length; I++)
				if (Steuerschlüssel[I] != null)
					return Steuerschlüssel[I];

			// This line is reached only when every slot is empty, so writing slot 0 overwrites
			// nothing.
			return Steuerschlüssel[0] = BelegTypen.IstEinkaufbeleg(belegTyp) ? FiBuParameter.GetFibuParameter().SteuerschlüsselEinkauf : FiBuParameter.GetFibuParameter().SteuerschlüsselVerkauf;
		}

		/// <summary>
		/// Returns true when no purchase document row has this number under the paired type. For
		/// return orders the pair is the two return order types; otherwise it is the RückFa pair.
		/// </summary>
		private bool ÜberprüfeBelegnummer()
		{
			BelegTyp AnderenBelegTyp;

			if (BelegTypen.IstRückgabeauftrag(belegTyp))
				AnderenBelegTyp = belegTyp == BelegTyp.AuftragMinusMinusRückgabeFolge ? BelegTyp.AuftragMinusMinusRückgabe : BelegTyp.AuftragMinusMinusRückgabeFolge;
			else
				AnderenBelegTyp = belegTyp == BelegTyp.RückFaKeNullFolge ? BelegTyp.RückFahNullAlt : BelegTyp.RückFaKeNullFolge;

			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM einkaufbeleg " +
				string.Format("WHERE Belegnummer AND Belegnummer={0} AND Belegtyp={1}", belegnummer, (int)AnderenBelegTyp))) == 0;
		}

		public void UpdateStats()
		{
			// The flag is cleared before recomputing, and this overload never verifies.
			if (needStatsUpdate)
			{
				needStatsUpdate = false;
				UpdateStats(false);
			}
		}

		public void UpdateStats(bool Verify)
		{
			GetArtikelCollection();

			// j stays 0, so the checks below compare stats[0] with the stored fields. They must
			// run before those fields are overwritten further down.
			stats = GesamtWerteAktualisieren(this.artikelPositionen.Items, Steuerschlüssel, Währung, user, false);

			if (Verify)
			{
				warningMessage = "";
				int I, j = 0;
				KonsistenzFehlerTyp Ersten;
				for (I = 0; I < stSchl.Length; I++)
				{
					Ersten = WertÜberprüfen(stats[j].StSchlGesamtWert[I], this.stSchlGesamtWert[I], KonsistenzFehlerTyp.Anderes);
					// Any result other than Neu raises a warning. The warning is skipped only in
					// GAEB mode with one of the two LVM type keys; the same rule repeats for every
					// check below.
					if (Ersten != KonsistenzFehlerTyp.Neu)
					{
						if (!GaebModus
						    || TypSchlüssel != TypSchlüssel.KVPK_LVM
						    && TypSchlüssel != TypSchlüssel.KMPK_LVM)
							AddWarning(Sprachtools.Translate("Die Steuerschl.-Gesamtwerte stimmen nicht. Errechnet: ") + stats[j].StSchlGesamtWert[I].ToString("n" + NksBelegwährung) + Sprachtools.Translate(" Gefunden: ") + this.stSchlGesamtWert[I].ToString("n" + NksBelegwährung), Ersten);
					}
				}
				for (I = 0; I < stSchl.Length; I++)
				{
					Ersten = WertÜberprüfen(stats[j].StSchlSteuerBetrag[I], this.stSchlSteuerBeträge[I], KonsistenzFehlerTyp.Anderes);
					if (Ersten != KonsistenzFehlerTyp.Neu)
					{
						if (!GaebModus
						    || TypSchlüssel != TypSchlüssel.KVPK_LVM
						    && TypSchlüssel != TypSchlüssel.KMPK_LVM)
							AddWarning(Sprachtools.Translate("Die Steuerbeträge für Steuerschl. {0} stimmen nicht. Errechnet: ", I + 1) + stats[j].StSchlSteuerBetrag[I].ToString("n" + NksBelegwährung) + Sprachtools.Translate(" Gefunden: ") + this.stSchlSteuerBeträge[I].ToString("n" + NksBelegwährung), Ersten);
					}
				}
				Ersten = WertÜberprüfen(stats[j].NettoGesamtWert, nettoGesamtwert, KonsistenzFehlerTyp.Anderes);

				if (Ersten != KonsistenzFehlerTyp.Neu)
				{
					if (!GaebModus
					    || TypSchlüssel != TypSchlüssel.KVPK_LVM
					    && TypSchlüssel != TypSchlüssel.KMPK_LVM)
						AddWarning(Sprachtools.Translate("Der Nettogesamtwert stimmt nicht. Errechnet: ") + stats[j].NettoGesamtWert.ToString("n" + NksBelegwährung) + Sprachtools.Translate(" Gefunden: ") + this.nettoGesamtwert.ToString("n" + NksBelegwährung), Ersten);
				}
				Ersten = WertÜberprüfen(stats[j].SteuerBetrag, steuerBetrag, KonsistenzFehlerTyp.Anderes);
				if (Ersten != KonsistenzFehlerTyp.Neu)
				{
					if (!GaebModus
					    || TypSchlüssel != TypSchlüssel.KVPK_LVM
					    && TypSchlüssel != TypSchlüssel.KMPK_LVM)
						AddWarning(Sprachtools.Translate("Der Steuerbetrag stimmt nicht. Errechnet: ") + stats[j].SteuerBetrag.ToString("n" + NksBelegwährung) + Sprachtools.Translate(" Gefunden: ") + this.steuerBetrag.ToString("n" + NksBelegwährung), Ersten);
				}
				// Gross profit is checked only for sales documents and uses its own error type.
				if (BelegTypen.IstVerkaufbeleg(this.BelegTyp))
				{
					Ersten = WertÜberprüfen(stats[j].Rohgewinn, rohgewinn, KonsistenzFehlerTyp.Rohgewinn);
					if (Ersten != KonsistenzFehlerTyp.Neu)
					{
						if (!GaebModus
						    || TypSchlüssel != TypSchlüssel.KVPK_LVM
						    && TypSchlüssel != TypSchlüssel.KMPK_LVM)
							AddWarning(Sprachtools.Translate("Der Rohertrag stimmt nicht. Errechnet: ") + stats[j].Rohgewinn.ToString("n" + NksBelegwährung) + Sprachtools.Translate(" Gefunden: ") + this.rohgewinn.ToString("n" + NksBelegwährung), Ersten);
					}
				}
			}

			nettoGesamtwert = stats[0].NettoGesamtWert;
			bruttoGesamtwert = stats[0].BruttoGesamtWert;
			nettoGesamtwertRoh = stats[0].RohGesamtWertNetto;
			bruttoGesamtwertRoh = stats[0].RohGesamtWertBrutto;
			steuerBetrag = stats[0].SteuerBetrag;
			skontoBetrag1 = stats[0].Skontobetrag1;
			skontoBetrag2 = stats[0].Skontobetrag2;
			stSchlSteuerBeträge = stats[0].StSchlSteuerBetrag;
			stSchlGesamtWert = stats[0].StSchlGesamtWert;
			skontiert1 = stats[0].Skontiert1;
			skontiert2 = stats[0].Skontiert2;
			rohgewinn = stats[0].Rohgewinn;
			marge = stats[0].Marge;

			nettoGesamtWertGaeb = stats[0].NettoGesamtWertGaeb;
			bruttoGesamtWertGaeb = stats[0].BruttoGesamtWertGaeb;
			nettoGesamtwertRohGaeb = stats[0].RohGesamtWertNettoGaeb;
			bruttoGesamtwertRohGaeb = stats[0].RohGesamtWertBruttoGaeb;
			steuerBetragGaeb = stats[0].SteuerBetragGaeb;
			skontoBetrag1Gaeb = stats[0].Skontobetrag1Gaeb;
			skontoBetrag2Gaeb = stats[0].Skontobetrag2Gaeb;
			stSchlSteuerBeträgeGaeb = stats[0].StSchlSteuerBetragGaeb;
			stSchlSteuerBeträgeGaebOhneKurs = stats[0].StSchlSteuerBetragGaebOhneKurs;
			stSchlGesamtWertGaeb = stats[0].StSchlGesamtWertGaeb;
			stSchlGesamtWertGaebOhneKurs = stats[0].StSchlGesamtWertGaebOhneKurs;
			skontiert1Gaeb = stats[0].Skontiert1Gaeb;
			skontiert2Gaeb = stats[0].Skontiert2Gaeb;
			rohgewinnGaeb = stats[0].RohgewinnGaeb;
			margeGaeb = stats[0].MargeGaeb;

			qStGewinnBetrag = stats[0].QStGewinnSteuerBetrag;
			qStMwStBetrag = stats[0].QStMwStSteuerBetrag;
			qStGwStBetrag = stats[0].QStGwStSteuerBetrag;

			// Each article position marks at most one slot, the first whose key equals its own.
			bool[] verwendeteStSchl = new bool[3];
			foreach (IArtikelPosition A in this.ArtikelPositionen)
			{
				if (DatensatzToolkit.Vergleich(A.Steuerschlüssel, stSchl[0]))
					verwendeteStSchl[0] = true;
				else if (DatensatzToolkit.Vergleich(A.Steuerschlüssel, stSchl[1]))
					verwendeteStSchl[1] = true;
				else if (DatensatzToolkit.Vergleich(A.Steuerschlüssel, stSchl[2]))
					verwendeteStSchl[2] = true;
			}
			// A slot that matches the partner's tax key also counts as used, even without
			// positions.
			if (this.Geschäftspartner != null)
				if (Geschäftspartner.Steuerschlüssel != null)
				{
					if (!verwendeteStSchl[0] && DatensatzToolkit.Vergleich(stSchl[0], this.Geschäftspartner.Steuerschlüssel))
						verwendeteStSchl[0] = true;
					if (!verwendeteStSchl[1])
						if (this.Geschäftspartner?.Steuerschlüssel != null && DatensatzToolkit.Vergleich(stSchl[1], this.Geschäftspartner.Steuerschlüssel))
							verwendeteStSchl[1] = true;
					if (!verwendeteStSchl[2])
						if (this.Geschäftspartner?.Steuerschlüssel != null && DatensatzToolkit.Vergleich(stSchl[2], this.Geschäftspartner.Steuerschlüssel))
							verwendeteStSchl[2] = true;
				}
			// Unused slots are set to null, which frees them for the tax-key lookups above.
			for (int i = 0; i < stSchl.Length; i++)
				stSchl[i] = verwendeteStSchl[i] ? stSchl[i] : null;
		}

		/// <summary>
		/// Each predecessor is loaded and checked for completeness. Main documents are checked
		/// afterwards, skipping those already checked and this document itself.
		/// </summary>
		private void VorgängerBelegeAufKomplettPrüfen(IList<int> VorgängerBelegeIDs)
		{
			foreach (int B in VorgängerBelegeIDs)
				KomplettPrüfung(belegController.Lade_Beleg(B, false));

			// Ein Hauptbeleg führt sich selbst unter seinen Hauptbelegen; der eben gelöschte wird nicht mehr geprüft.
			foreach (int B in HauptBelege.BelegIDs)
				if (!VorgängerBelegeIDs.Contains(B) && B != belegID)
					KomplettPrüfung(belegController.Lade_Beleg(B, false));
		}

		/// <summary>
		/// Follow-up return types are mapped to their base type before the lookup, and this mapping
		/// is written into the document's own belegTyp field.
		/// </summary>
		public BelegTyp[] VorgängerBelegTypen()
		{
			if (belegTyp == BelegTyp.AuftragMinusMinusRückgabeFolge)
				belegTyp = BelegTyp.AuftragMinusMinusRückgabe;
			else if (belegTyp == BelegTyp.RückFaKeNullFolge)
				belegTyp = BelegTyp.RückFahNullAlt;
			return Belege.VorgängerBelegTypen(belegTyp);
		}

		/// <summary>
		/// Uses two decimal places by default.
		/// </summary>
		public decimal WertAnzeigen(decimal Wert)
		{
			return WertAnzeigen(Wert, 2);
		}

		public decimal WertAnzeigen(decimal Wert, int AnzNKS)
		{
			return BW_zu_GUI(Wert, AnzNKS);
		}

		public decimal WertAnzeigen(decimal Wert, Währung Währung)
		{
			return WertAnzeigen(Wert, 2, Währung);
		}

		/// <summary>
		/// With no currency, the amount is only rounded when printing in document currency;
		/// otherwise it is divided by kurs unless kurs is 0. The document or tenant currency is
		/// only rounded. Any other currency is divided by its own rate, or by kurs when that rate
		/// is 0. For example, 120 at rate 1.2 gives 100.00.
		/// </summary>
		public decimal WertAnzeigen(decimal Wert, int AnzNKS, Währung Währung)
		{
			if (Währung == null)
				return this.DruckInBelegwährung
					? FMath.Round(Wert, AnzNKS)
					: kurs != 0 ? FMath.Round(Wert / kurs, AnzNKS) : FMath.Round(Wert, AnzNKS);
			else if (Währung.ID == this.Währung.ID || Währung.ID == Mandant.Current.WährungID)
				return FMath.Round(Wert, AnzNKS);
			else
				return this.DruckInBelegwährung
					? Währung.FremdwährungsKurs == 0 ? FMath.Round(Wert / kurs, AnzNKS) : FMath.Round(Wert / Währung.FremdwährungsKurs, AnzNKS)
					: Währung.FremdwährungsKurs == 0 ? FMath.Round(Wert / kurs, AnzNKS) : FMath.Round(Wert / Währung.FremdwährungsKurs, AnzNKS);
		}

		public decimal WertAnzeigen2(decimal Wert)
		{
			return WertAnzeigen2(Wert, 2);
		}

		public decimal WertAnzeigen2(decimal Wert, int AnzNKS)
		{
			return MW_zu_GUI(Wert, AnzNKS);
		}

		/// <summary>
		/// Uses two decimal places by default; this only matters when printing in document
		/// currency.
		/// </summary>
		public decimal WertEingeben(decimal Wert)
		{
			return WertEingeben(Wert, 2);
		}

		/// <summary>
		/// Entries in display currency are multiplied back to the document currency and kept at six
		/// decimal places so that converting back loses little. For example, 83.33 at rate 1.2
		/// becomes 99.996 (rounded to six places). A rate of 0 is not caught here.
		/// </summary>
		public decimal WertEingeben(decimal Wert, int AnzNKS)
		{
			return !this.DruckInBelegwährung
				? FMath.Round(Wert * Kurs, 6)
				: FMath.Round(Wert, AnzNKS);
		}
	}
}
