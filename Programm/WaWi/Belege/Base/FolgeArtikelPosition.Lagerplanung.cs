/*
 * Deletes a follow-up document position and manages its stock planning and booking. Delete runs in
 * one transaction: it removes a linked follow-up position in the same document, detaches a linked
 * goods-receipt position, logs and reverses stock bookings, deletes the database row, and takes
 * the position out of the document or its superposition before committing. After the commit, the
 * status of the order document and the predecessor document is re-checked. Planning calls go
 * either to this position's own LagerplanungsListe or to the order position (BestellungsPosition),
 * depending on the document type and on whether a predecessor exists. Several methods walk the
 * VorgängerPosition chain to reach the position that holds the stores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Daten;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Stückliste;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Base
{
	/// <summary>
	/// Repräsentiert eine Folgeposition eines Belegs, die auf eine Bestellungsposition verweist
	/// </summary>
	public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
	{
		#region methods

		/// <summary>
		/// Any exception rolls back the transaction and is rethrown. wirdGelöscht is true only
		/// while this runs, and GetBewegungsObjekt copies it onto movement objects. DeletingBeleg
		/// suppresses the status re-checks after the commit.
		/// </summary>
		public virtual void Delete(bool Bestand_zurücksetzen, bool DeletingBeleg, bool IgnorePPSconstraints)
		{
			IDbTransaction TranH = null;

			try
			{
				TranH = dbConn.BeginTransaction_OBSOLETE();
				wirdGelöscht = true;
				// Read at the start, before the linked position is deleted and before stock is
				// reversed.
				bool lagerbebucht = Lagerbebucht;

				// Modul 1
				// Verknüpfte Folgeposition im selben Beleg mitlöschen
				if (VerknuepfteFolgeArtikelPosition != null)
				{
					// Only the first position in this document whose ID matches the linked
					// follow-up position is deleted recursively, with the same flags.
					foreach (IArtikelPosition iapVerknüpft in beleg.ArtikelPositionen)
					{
						if (iapVerknüpft is FolgeArtikelPosition ap && ap.ID == VerknuepfteFolgeArtikelPosition.ID)
						{
							ap.Delete(Bestand_zurücksetzen, DeletingBeleg, IgnorePPSconstraints);
							break;
						}
					}
				} // Modul 1

				// Modul 2
				if (PositionsTyp == PositionsTyp.Wareneingang)
				{
					// For goods-receipt positions, the linked position loses its single objects
					// unless its article manages numbers in stock. Its link is reset in either
					// case.
					IPosition lppTmp = beleg.GetVerknüpftePosition(this);

					if (lppTmp != null)
					{
						FolgeArtikelPosition lpp = (FolgeArtikelPosition)lppTmp;

						if (lpp != null)
						{
							if (!lpp.Artikel.NummernverwaltungInLager)
							{
								// The single objects are copied first, so the delete loop works on
								// a snapshot and not on the live EinzelObjekte collection.
								List<IPositionsEinzelObjekt> lô = new List<IPositionsEinzelObjekt>();

								foreach (IPositionsEinzelObjekt lô_tmp in lpp.EinzelObjekte)
								{
									lô.Add(lô_tmp);
								}

								foreach (IPositionsEinzelObjekt ds in lô)
								{
									ds.Delete();
								}
							}

							lpp.ResetVerknüpftePosition();
						}
					}
				} // Modul 2

				#region Lagerpflege nach Belegposition löschen
				// The branch below always overwrites this value. It becomes true when there is a
				// Stückliste or the base article keeps stock, and false otherwise.
				bool buchungErforderlich = ausgangslager != null || zielLager != null;

				if (this.Stückliste != null || (Artikel != null && Artikel.BasisArtikel != null && Artikel.BasisArtikel.Bestandführung))
				{
					buchungErforderlich = true;
					// When stock was booked and the caller keeps it, a history entry records the
					// article number and name (or the Stückliste), the quantity and the unit, and
					// the history is saved at once.
					if (lagerbebucht && !Bestand_zurücksetzen)
					{
						if (Artikel != null)
						{
							beleg.History.LogPositionGelöscht(
								Sprachtools.Translate("Lagerpflege"),
								string.Format("(" + Sprachtools.Translate("Artikel:") + " {0}/{1}, " + Sprachtools.Translate("Menge:") + " {2} {3})", Artikel.Artikelnummer, Artikel.Bezeichnung, menge, WaWiEinheit.Bezeichnung),
								false);

							beleg.History.Save();
						}
						else if (Stückliste != null)
						{
							beleg.History.LogPositionGelöscht(
								Sprachtools.Translate("Lagerpflege"),
								string.Format("(" + Sprachtools.Translate("Stückliste:") + " {0}, " + Sprachtools.Translate("Menge:") + " {1} {2})", Stückliste.ToString(), menge, WaWiEinheit.Bezeichnung),
								false);

							beleg.History.Save();
						}
					}
				}
				else
				{
					buchungErforderlich = false;
				}

				// Example: the caller passes true, but there is no Stückliste and the base article
				// keeps no stock. The flag becomes false, so LagerUpdatenRückgängig does not reset
				// stock.
				Bestand_zurücksetzen &= buchungErforderlich;

				// Captured before deletion, because it is needed later to save its single objects
				// and to re-check its document.
				IArtikelPosition vorgängerPosition = VorgängerPosition;
				LagerUpdatenRückgängig(Bestand_zurücksetzen, true);
				#endregion

				try
				{
					if (!isnew)
					{
						#region Einzelposten löschen

						// Single objects are walked from last to first. Each one whose predecessor
						// is a PositionsEinzelObjekt has that predecessor deleted, and the
						// predecessor position's collection is saved once if anything was deleted.
						if (Artikel != null && !Artikel.BasisArtikel.Objektverwaltung)
						{
							bool rückgängig = false;

							for (int i = EinzelObjekte.Count - 1; i >= 0; i--)
							{
								if (EinzelObjekte[i].VorgängerObjekt is PositionsEinzelObjekt ô3)
								{
									rückgängig = true;
									ô3.Delete();
								}
							}

							if (rückgängig)
							{
								vorgängerPosition.EinzelObjekte.Save();
							}
						}
						#endregion

						// Only saved positions have a row and quantities to revert. A constraint
						// exception anywhere in this try block becomes an ApplicationException
						// saying the position is used in a follow-up document.
						dbConn.nonquery(
							$"DELETE FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID={id}");

						Mengenüberführung(false, IgnorePPSconstraints, true);
					}

					BelegHistorie.ItemGelöscht(beleg, this);

					SuperPosition sp = GehörtZuSuperPosition;

					// With no superposition, or when this is its only member, the position leaves
					// the document directly, delivery addresses are removed and the superposition
					// is recycled. Otherwise the superposition is found in the document by its
					// displayed number.
					if ((sp == null) || (sp.Count == 1))
					{
						beleg.ArtikelPositionen.Remove(this);

						beleg.LieferanschriftenLöschen(false);

						sp?.Recyler();
					}
					else
					{
						string pTmp = sp.BelegPositionsNummerAngezeigt;

						foreach (IArtikelPosition iapTmp in beleg.ArtikelPositionen)
						{
							if ((iapTmp as SuperPosition)?.BelegPositionsNummerAngezeigt == pTmp)
							{
								(iapTmp as SuperPosition).Remove(this);
								break;
							}
						}
					}

					beleg.SetModified();
				}
				catch (ZephirConstraintException)
				{
					throw new ApplicationException(Sprachtools.Translate("Die Position konnte nicht gelöscht werden, da sie bereits in einem Folgebeleg verwendet wird."));
				}

				#region GS-1673 Warnung
				// For sales credit notes, the order position's InRechnung is compared with the
				// summed fpMenge of positions of the queried document type that reference the same
				// order position. Example: InRechnung 5 and sum 8 give a warning with 5 and 8.
				if (beleg.BelegTyp == BelegTyp.GutschriftVK)
				{
					decimal InRechnungNeu = BestellungsPosition.InRechnung;
					decimal InRechnungAlt = Convert.ToDecimal(DbConnection.Current.getScalar(
						$"SELECT SUM(eap.fpMenge) FROM einkaufartikelpositionen eap JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID" +
						$" WHERE eb.BelegTyp={7} AND" +
						$" eap.BestellungArtikelPositionenID={bestellungsPositionID}"));

					if (InRechnungNeu < InRechnungAlt)
					{
						Belegüberführung.GutschriftsWarnung(beleg.BelegTyp, InRechnungNeu, InRechnungAlt);
					}
				}
				#endregion

				// The commit comes before the status re-checks, so KomplettPrüfung runs outside
				// this transaction.
				TranH.Commit();

				if (!DeletingBeleg)
				{
					//Eine entsprechende Folgeposition wurde gelöscht, folglich sollten die Belege ihren Status neu bestimmen
					IBeleg best = BestellungsPosition.Beleg;

					best.KomplettPrüfung();

					// The predecessor document is checked only when it differs from the order
					// document, so it is not checked twice.
					IBeleg vgpos = vorgängerPosition?.Beleg;

					if (vgpos != null && best.ID != vgpos.ID)
					{
						vgpos.KomplettPrüfung();
					}
				}

				// Set only after the commit succeeded.
				deleted = true;
			}
			catch (Exception)
			{
				if (TranH != null)
				{
					TranH.Rollback();
				}

				throw;
			}
			finally
			{
				wirdGelöscht = false;
			}
		}

		public virtual void DemandTeilabrufMenge(decimal Abrufmenge) => BestellungsPosition.DemandTeilabrufMenge(Abrufmenge);

		/// <summary>
		/// Only sets disposed_ and clears the document reference and both IDs. No database row is
		/// touched.
		/// </summary>
		public void Dispose()
		{
			Trace.WriteLine("DISPOSE FolgeArtPos", "><<°>");

			disposed_ = true;

			beleg = null;
			bestellungsPositionID = 0;
			vorgängerPositionID = 0;
		}

		/// <summary>
		/// Skips every follow-up position in the predecessor chain and returns the target store
		/// (Ziellager true) or source store of the first other position. Example: follow-up →
		/// follow-up → order position returns the order position's store. Returns null when the
		/// chain ends first.
		/// </summary>
		internal LagerPlatz GetBestellungsPosLager(bool Ziellager)
		{
			IArtikelPosition vgp = VorgängerPosition;

			while (vgp != null)
			{
				//falls Vorgängerposition nochmal Folge ist, gehe noch eine Position weiter
				if (vgp is FolgeArtikelPosition fa)
				{
					vgp = fa.VorgängerPosition;
				}
				else
				{
					return Ziellager ? vgp.ZielLager : vgp.Ausgangslager;
				}
			}

			return null;
		}

		private Bewegungsobjekt GetBewegungsObjekt()
		{
			Bewegungsobjekt bwobj = beleg.GetBewegungsObjekt(null);

			bwobj.WirdGelöscht = wirdGelöscht;

			return bwobj;
		}

		/// <summary>
		/// A positive cached value is returned directly; nothing here stores a result in it.
		/// Otherwise the factor comes from the supplier article's purchase factor, then from the
		/// base article's factor, and is 1 if neither query returns a row.
		/// </summary>
		public virtual decimal GetFaktorEkZuPPS()
		{
			decimal gfem;
			decimal gfe;

			if (getFaktorEkZuPPS > 0)
			{
				return getFaktorEkZuPPS;
			}

			using (IDataReaderEx dre = dbConn.getResultReaderEx(
				$"SELECT b.fpFaktorVKzuPPS,e.fpFaktorEkZuVk,e.bFaktorVkZuEk FROM einkaufartikelpositionen eap " +
				$" JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID" +
				$" JOIN lieferantenartikelstamm l ON l.lieferantenartikelstammid=bap.lieferantenartikelstammid " +
				$" LEFT JOIN varianten v ON l.variantenid=v.variantenid " +
				$" LEFT JOIN basisartikel b ON b.basisartikelid=v.basisartikelid " +
				$" JOIN einkauffaktor e ON e.EKFaktorID=l.EKFaktorID" +
				$" WHERE eap.EinkaufArtikelPositionenID={id}"))
			{
				if (dre.Read())
				{
					bool faktorvkzuek = false;

					if (!dre.IsDBNull("bFaktorVkZuEk"))
					{
						faktorvkzuek = dre.GetBoolean("bFaktorVkZuEk");
					}

					// A stored factor of 0 counts as 1, and the bFaktorVkZuEk flag inverts it.
					// Example: 4 inverted gives 0.25, and 0.25 times fpFaktorVKzuPPS 10 gives 2.5.
					// A zero fpFaktorVKzuPPS leaves 0.25.
					gfem = dre.GetNullsafeDecimal("fpFaktorEkZuVk");

					if (gfem == 0)
					{
						gfem = 1;
					}
					else if (faktorvkzuek)
					{
						gfem = 1 / gfem;
					}

					gfe = dre.GetNullsafeDecimal("fpFaktorVKzuPPS");

					return gfe == 0 ? gfem : gfem * gfe;
				}
			}


			// Fallback: the variant and base article are taken from the order position's
			// artikelid, and the factor from the base article.
			using (IDataReaderEx dre = dbConn.getResultReaderEx(
				$"SELECT b.fpFaktorVKzuPPS,e.fpFaktorEkZuVk,e.bFaktorVkZuEk FROM einkaufartikelpositionen eap " +
				$" JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID" +
				$" JOIN varianten v ON bap.artikelid=v.variantenid AND v.variantenid>{1}" +
				$" JOIN basisartikel b ON b.basisartikelid=v.basisartikelid " +
				$" JOIN einkauffaktor e ON e.EKFaktorID=b.EKFaktorID" +
				$" WHERE eap.EinkaufArtikelPositionenID={id}"))
			{
				if (dre.Read())
				{
					bool faktorvkzuek = false;

					if (!dre.IsDBNull("bFaktorVkZuEk"))
					{
						faktorvkzuek = dre.GetBoolean("bFaktorVkZuEk");
					}

					gfem = dre.GetNullsafeDecimal("fpFaktorEkZuVk");

					if (gfem == 0)
					{
						gfem = 1;
					}
					else if (faktorvkzuek)
					{
						gfem = 1 / gfem;
					}

					gfe = dre.GetNullsafeDecimal("fpFaktorVKzuPPS");

					return gfe == 0 ? gfem : gfem * gfe;
				}
			}

			return 1;
		}

		/// <summary>
		/// BasisArtikelPosition references handle this themselves. Otherwise, unless the
		/// reference's order position is itself a raw-material surcharge, the result holds the
		/// surcharge positions in the reference's document whose parent ID equals this position's
		/// ID. In every other case the list is empty.
		/// </summary>
		public virtual List<BasisArtikelPosition> GetFolgeverarbeitungsPositionen(IArtikelPosition Referenz)
		{
			if (Referenz is BasisArtikelPosition)
			{
				return (Referenz as BasisArtikelPosition).GetFolgeverarbeitungsPositionen(false, false);
			}

			List<BasisArtikelPosition> li = new List<BasisArtikelPosition>();

			if (Referenz.BestellungsPosition.FolgeverarbeitungsTyp != WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.Rohstoffaufpreis)
			{
				foreach (IArtikelPosition iap in Referenz.Beleg.ArtikelPositionen)
				{
					BasisArtikelPosition bap = iap as BasisArtikelPosition;

					if (
						(bap != null) &&
						(bap.FolgeverarbeitungsParentID == ID) &&
						(bap.FolgeverarbeitungsTyp == WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.Rohstoffaufpreis)
						)
					{
						li.Add(bap);
					}
				}
			}

			return li;
		}

		public virtual decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ) => GetMaxLieferMenge(Typ, false, true);

		/// <summary>
		/// The overloads with a needed quantity delegate entirely to the order position.
		/// </summary>
		public virtual decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, decimal Benötigt) => BestellungsPosition.GetMaxLieferMenge(Typ, false, true, Benötigt);

		public virtual decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen)
		{
			// Picking documents use this position itself. Other documents use the reference
			// position, and stock keeping comes from the order position.
			IArtikelPosition artpos = BelegTypen.IstRüstbeleg(beleg.BelegTyp) ? this : BasisArtikelPosition.GetReferenzArtikelPosition(this);

			BasisArtikelPosition bap = BestellungsPosition;

			return BasisArtikelPosition.GetMaxLieferMenge(
				Typ,
				WarnungenAnzeigen,
				NegativZulässigeAlsLieferbarAnzeigen,
				artpos,
				bap.Bestandsführung,
				bap.LagerführungsDatensatz);
		}

		public virtual decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, decimal Benötigt) => BestellungsPosition.GetMaxLieferMenge(Typ, WarnungenAnzeigen, NegativZulässigeAlsLieferbarAnzeigen, Benötigt);

		/// <summary>
		/// Returns the stored IDs without loading either position.
		/// </summary>
		public virtual void GetVorgängerPositionID(out int HauptBelegPositionID, out int FolgeBelegPositionID)
		{
			HauptBelegPositionID = bestellungsPositionID;
			FolgeBelegPositionID = vorgängerPositionID;
		}

		/// <summary>
		/// The new row gets the document, the order and predecessor IDs and both stores, and its
		/// generated key becomes id.
		/// </summary>
		private void Insert()
		{
			beleg.SetModified();

			id = dbConn.InsertValues_ID("einkaufartikelpositionen",
				new Parameter("BelegID", beleg.ID),
				new Parameter("BestellungArtikelPositionenID", DbConnection.NullsafeInt(bestellungsPositionID)),
				new Parameter("VorgaengerPositionID", DbConnection.NullsafeInt(vorgängerPositionID)),
				new Parameter("AusgangslagerplatzID", ausgangslager),
				new Parameter("LagerPlatzID", zielLager));
		}

		/// <summary>
		/// For return orders, or when a predecessor exists, the planning is recorded in this
		/// position's own list. Otherwise it is forwarded to the order position.
		/// </summary>
		public virtual void Lagerplanen(LagerplanungsTyp Typ, decimal Menge, DateTime Datum, IBeleg Beleg, int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Lager, Option Option, bool Reservieren, bool Negiert)
		{
			if (BelegTypen.IstRetoureauftrag(Beleg.BelegTyp) || (VorgängerPosition != null))
			{
				LagerplanungHelper.Lagerplanen(LagerplanungsListe, Typ, Menge, Datum, Beleg, PosID, ArtikelObjekt, Lager, Option, Reservieren, Negiert);
			}
			else
			{
				BestellungsPosition.Lagerplanen(Typ, Menge, Datum, Beleg, PosID, ArtikelObjekt, Lager, Option, Reservieren, Negiert);
			}
		}

		/// <summary>
		/// When the order position keeps stock and the predecessor has a target store but is not
		/// booked yet, a message is shown and nothing is booked.
		/// </summary>
		public virtual void Lagerplanung_buchen(bool Planung, bool Negiert)
		{
			Belege.SerialTest(this);

			if (BestellungsPosition.Bestandsführung && VorgängerPosition != null && !VorgängerPosition.Lagerbebucht && VorgängerPosition.ZielLager != null)
			{
				VerweisManager.SendMessage(
					Sprachtools.Translate(
						"Sie müssen erst die Lagerbebuchung im Vorgängerbeleg vornehmen, bevor Sie in diesen Beleg eine Lagerbebuchung vornehmen können.")
						);

				return;
			}

			LagerUpdaten(Planung);
		}

		public virtual void Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt AO, LagerplanungsTyp Typ, bool LagerupdatenRückgängig = false)
		{
			int BelegPosID;
			IBeleg iBeleg;
			IArtikelPosition vgp = VorgängerPosition;
			BasisArtikelPosition BestPos = BestellungsPosition;

			// When reversing, the planning refers to the predecessor (if it is present and its ID
			// is valid) or to the order position. Otherwise it refers to this document and this
			// position.
			if (LagerupdatenRückgängig)
			{
				if (vgp != null && DatensatzToolkit.IsValidID(vorgängerPositionID))
				{
					iBeleg = vgp.Beleg;
					BelegPosID = vorgängerPositionID;
				}
				else
				{
					iBeleg = BestPos.Beleg;
					BelegPosID = bestellungsPositionID;
				}
			}

			else
			{
				iBeleg = beleg;
				BelegPosID = id;
			}

			if (BelegTypen.IstRetoureauftrag(beleg.BelegTyp) || BelegTypen.IstWarenrücknahmerückgabe(beleg.BelegTyp) || (beleg.BelegTyp == BelegTyp.Umlagerung))
			{
				if ((PositionsTyp == PositionsTyp.Warenausgang) && (AO.LagerplanungsObjekt != null))
				{
					AO.LagerplanungsObjekt.Lagerplanen(Typ, AO.Menge, MappedLieferfrist.Datum, iBeleg, BelegPosID, AO, AO.LagerPlatz, Option.Normal, PositionReservieren, false);
				}
				else
				{
					LagerplanungHelper.Lagerplanen(LagerplanungsListe, Typ, AO.Menge, MappedLieferfrist.Datum, iBeleg, BelegPosID, AO, AO.LagerPlatz, Option.Normal, PositionReservieren, false);
				}
			}
			else
			{
				// Store precedence: UrsprungsLagerPlatz, then the single object's LagerplatzVgPos,
				// then AO.LagerPlatz. The origin store wins again when it is the default outgoing
				// store under consignment, or a consignment default store.
				LagerPlatz ls = AO.UrsprungsLagerPlatz;

				if (ls == null)
				{
					ls = AO.LagerObjekt is IPositionsEinzelObjekt_Ex ex ? ex.LagerplatzVgPos : AO.LagerPlatz;
				}

				if (EinkaufKonsignation || VerkaufKonsignation)
				{
					if (AO.UrsprungsLagerPlatz == LagerManager.GetWarenausgangsLagerDefaultPlatz())
					{
						ls = AO.UrsprungsLagerPlatz;
					}
				}

				if (
					(AO.UrsprungsLagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager))
					||
					(AO.UrsprungsLagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager))
					)
				{
					ls = AO.UrsprungsLagerPlatz;
				}

				// Nothing is planned without an order position. The date is its due date, or today
				// if that date is missing or default.
				if (BestPos != null)
				{
					AO.LagerplanungsObjekt.Lagerplanen(Typ, AO.Menge,
					(BestPos.FälligkeitsDatum == null || BestPos.FälligkeitsDatum.Datum == default(DateTime)) ? DateTime.Today : BestPos.FälligkeitsDatum.Datum,
					iBeleg, BelegPosID, AO, ls, Option.Normal, PositionReservieren, false);
				}
			}
		}

		public virtual void Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt AO, LagerplanungsTyp Typ)
		{
			// For these document types, the reversal is planned against this document and
			// position. Outgoing positions with a planning object go through that object, and the
			// rest go through Lagerplanen's routing.
			if ((beleg.BelegTyp == BelegTyp.AbrufAuftrag) ||
				(beleg.BelegTyp == BelegTyp.Retoureauftrag) ||
				(beleg.BelegTyp == BelegTyp.ARwareneingang) ||
				(beleg.BelegTyp == BelegTyp.WareneingangAufRechnung))
			{
				if ((AO.LagerplanungsObjekt != null) && (PositionsTyp == PositionsTyp.Warenausgang))
				{
					AO.LagerplanungsObjekt.Lagerplanen(
					Typ, AO.Menge, MappedLieferfrist.Datum, beleg, ID, AO, AO.LagerPlatz, Option.Rückgängig, PositionReservieren, false);
				}
				else
				{
					Lagerplanen(Typ, AO.Menge, MappedLieferfrist.Datum, beleg, ID, AO, AO.LagerPlatz, Option.Rückgängig, PositionReservieren, false);
				}
			}
			else
			{
				// This branch puts the single object's LagerplatzVgPos before UrsprungsLagerPlatz
				// and plans against the predecessor with DateTime.MinValue, so it relies on
				// VorgängerPosition being set.
				LagerPlatz ls = AO.LagerObjekt is IPositionsEinzelObjekt_Ex ex ? ex.LagerplatzVgPos : AO.UrsprungsLagerPlatz;

				if (ls == null)
				{
					ls = AO.LagerPlatz;
				}

				if (EinkaufKonsignation || VerkaufKonsignation)
				{
					if (AO.UrsprungsLagerPlatz == LagerManager.GetWarenausgangsLagerDefaultPlatz())
					{
						ls = AO.UrsprungsLagerPlatz;
					}
				}

				if (
					(AO.UrsprungsLagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager)) ||
					(AO.UrsprungsLagerPlatz == LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager))
					)
				{
					ls = AO.UrsprungsLagerPlatz;
				}

				if (AO.LagerplanungsObjekt != null)
				{
					AO.LagerplanungsObjekt.Lagerplanen(Typ, AO.Menge, DateTime.MinValue, VorgängerPosition.Beleg, VorgängerPosition.ID, AO, ls, Option.Rückgängig, PositionReservieren, false);
				}
				else
				{
					BestellungsPosition.Lagerplanen(Typ, AO.Menge, DateTime.MinValue, VorgängerPosition.Beleg, VorgängerPosition.ID, AO, ls, Option.Rückgängig, PositionReservieren, false);
				}
			}
		}

		/// <summary>
		/// Every planning of every article object derived for the current quantity gets the new due
		/// date and is saved one by one.
		/// </summary>
		public virtual void LagerplanungAktualisieren(DateTime FälligkeitsDatum)
		{
			List<ArtikelObjekt> ArtikelliComplete = Belege.BasisPositionsArtikelIDListe(this, LagerführungsDatensatz, menge, true);

			for (int i = ArtikelliComplete.Count - 1; i >= 0; i--)
			{
				ArtikelObjekt ao = ArtikelliComplete[i];

				if (ao.LagerplanungsObjekt?.Lagerplanungen != null)
				{
					foreach (Lagerplanung lpla in ao.LagerplanungsObjekt.Lagerplanungen)
					{
						lpla.DatumBenötigt = FälligkeitsDatum;
						lpla.Save();
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when no planning list exists.
		/// </summary>
		public void Lagerplanungen_leeren()
		{
			LagerplanungsListe?.Clear();
		}

		#endregion methods
	}
}
