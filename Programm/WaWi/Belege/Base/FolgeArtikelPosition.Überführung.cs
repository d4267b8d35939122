/*
 * Builds a position on a follow-up document from a source position on an earlier document, and
 * exposes properties that read through to the originating order position. The constructor checks
 * its inputs and stock booking, then copies dates, representatives, prices and accounts from the
 * source. It may ask the user to reconcile the delivery address, and it works out the invoiced
 * quantity and the predecessor links. It then chooses the target and source stock locations by
 * document type and by the sign of the quantity. Last, it settles the tax key and account and runs
 * the credit-limit test. The constructor's order matters: beleg is assigned before WawiEinrichtung
 * is read, bestellungsPositionID before the first read of BestellungsPosition, and
 * SetzeVorgängerPosition runs before the ancestor chain is walked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using Tools;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Daten;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Stückliste;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;

namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : IArtikelPosition, WaWi.Artikel.Lagerverwaltung.Lagerplanung.ILagerplanung
    {
        /// <summary>
        /// Returns the backing list itself rather than a copy, so a caller that adds or removes IDs
        /// on the returned list changes this position's state directly.
        /// </summary>
        public List<int> VorgängerpositionenIDs
        {
            get => vorgängerpositonenIDs;
            set => vorgängerpositonenIDs = value;
        }

        public WaWiEinrichtung.WaWiEinrichtung WawiEinrichtung
        {
            get
            {
                // Uses the settings of the owning document when one is attached and falls back to
                // the global settings otherwise; the constructor assigns beleg before its first
                // read of this property.
                return beleg != null ? beleg.Wawieinrichtung : WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
            }
        }

        public virtual ArtikelDruckAnsicht ArtikelDruckAnsicht
        {
            get => this.artikelDruckAnsicht;
            set => this.artikelDruckAnsicht = value;
        }

        public virtual IDatensatz LagerführungsDatensatz
        {
            get
            {
                // Stock-keeping data is not held on the follow-up position; it always comes from
                // the originating order position.
                return BestellungsPosition.LagerführungsDatensatz;
            }
        }

        /// <summary>
        /// Creates the object collection on first access and caches it in objekte, so every later
        /// read returns that same instance bound to this position.
        /// </summary>
        public virtual IPositionsObjektCollection EinzelObjekte => objekte ?? (objekte = new FolgePositionsObjektCollection(this));

        public virtual Stückliste.Stückliste Stückliste
        {
            // Reads and writes go to the order position, so setting the bill of materials here
            // changes it for every position that shares that order position.
            get => this.BestellungsPosition.Stückliste;
            set => this.BestellungsPosition.Stückliste = value;
        }

        public virtual Kostenstelle Kostenstelle
        {
            get
            {
                return BestellungsPosition.Kostenstelle;
            }
            set
            {
                BasisArtikelPosition basispos = BestellungsPosition;
                // Vergleich returning false means the stored and new cost centres differ. Only
                // then are both the in-memory object on the order position and its stored ID
                // updated. A null value writes a null KostenstelleID, and assigning the value
                // already held writes nothing.
                if (DatensatzToolkit.Vergleich(basispos.Kostenstelle, value) == false)
                {
                    basispos.Kostenstelle = value;
                    Setze_BestellungsPosition(hauptBelegTable.KostenstelleID, value == null ? null : value.ID);
                }
            }
        }

        public virtual Kostenstelle Kostenträger
        {
            get
            {
                return BestellungsPosition.Kostenträger;
            }
            set
            {
                BasisArtikelPosition basispos = BestellungsPosition;
                // Same write-through as Kostenstelle, but the ID goes to the KostentraegerID
                // column of the order position.
                if (DatensatzToolkit.Vergleich(basispos.Kostenträger, value) == false)
                {
                    basispos.Kostenträger = value;
                    Setze_BestellungsPosition(hauptBelegTable.KostentraegerID, value == null ? null : value.ID);
                }
            }
        }

        public virtual Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner
        {
            get
            {
                return BestellungsPosition.ZugeordneterGeschäftspartner;
            }
            set
            {
                BasisArtikelPosition basispos = BestellungsPosition;
                // Same write-through pattern; the partner's ID, or null when the value is null, is
                // written to ZugeordneterGeschaeftspartnerID of the order position.
                if (DatensatzToolkit.Vergleich(basispos.ZugeordneterGeschäftspartner, value) == false)
                {
                    basispos.ZugeordneterGeschäftspartner = value;
                    Setze_BestellungsPosition(hauptBelegTable.ZugeordneterGeschaeftspartnerID, value == null ? null : value.ID);
                }
            }
        }

        public virtual ZephirDate FälligkeitsDatumBestätigt
        {
            // The confirmed due date lives on the order position, whereas FälligkeitsDatum and
            // FälligkeitsDatum2 below are held by this position itself.
            get => BestellungsPosition.FälligkeitsDatumBestätigt;
            set => BestellungsPosition.FälligkeitsDatumBestätigt = value;
        }

        public virtual ZephirDate FälligkeitsDatum { get; set; }

        public virtual ZephirDate FälligkeitsDatum2 { get; set; }

        public virtual ZephirDate MappedLieferfrist
        {
            get
            {
                // Delivery notes, take-back orders and return orders show this position's own due
                // date; every other document type shows the order position's due date. beleg is
                // dereferenced without a null check here, and assignments to this property are
                // discarded.
                if (BelegTypen.IstLieferschein(beleg.BelegTyp) || 
                    BelegTypen.IstRücknahmeauftrag(beleg.BelegTyp) ||
                    BelegTypen.IstRückgabeauftrag(beleg.BelegTyp))
                {
                    return FälligkeitsDatum;
                }
   
                return BestellungsPosition.FälligkeitsDatum;

            }
            set { }
        }

        public ZephirDate MHD
        {
            get => mhd;
            set => mhd = value;
        }

        /// <summary>
        /// Bereitet den Test auf serielle Lagerartikel vor.
        /// </summary>
        /// <param name="Beleg">der Beleg, auf den die Position abgebildet werden soll (ist nur die Sammelposition)</param>
        /// <param name="QuellPos">die Position, von der abgebildet werden soll</param>
        /// <param name="Menge">die Menge, die umgebucht wird</param>
        public FolgeArtikelPosition(IBeleg Beleg, IArtikelPosition QuellPos, decimal Menge)
        {
            // Pflichtfelder bekommen einen zu prüfenden Wert
            if (Beleg == null)
                throw new ArgumentNullException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Parameter 'Beleg' darf nicht 'null' sein."));
            // Both checks run before any field is set, so a null argument leaves no partly
            // initialised object behind.
            if (QuellPos == null)
                throw new ArgumentNullException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Parameter 'QuellPos' darf nicht 'null' sein."));
            // The current user's database connection is captured once and is used for every query
            // and update this constructor issues.
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            beleg = Beleg;
            belegID = beleg.ID;
            // vorgängerBelegID records the document the source position sits on, while belegID is
            // the document this new position belongs to.
            vorgängerBelegID = QuellPos.BelegID;
			fibuParameter = FiBuParameter.GetFibuParameter();

            IBeleg QuellBeleg = QuellPos.Beleg;
            BelegTyp QuellBelegTyp=QuellBeleg.BelegTyp;
            BelegTyp PositionsBelegTyp = Beleg.BelegTyp;
            // The three assignments amount to a logical OR. The position counts as a return
            // position if the source already is one, or if the target is a return delivery note or
            // a sales credit note. A normal source drawn into a GutschriftVK therefore ends up
            // true.
            bool retourenpositionsGattung = QuellPos.IstRetourePos;
            retourenpositionsGattung = retourenpositionsGattung ? true : PositionsBelegTyp == BelegTyp.Belegtyp_Ruecklieferschein;
            retourenpositionsGattung = retourenpositionsGattung ? true: PositionsBelegTyp == BelegTyp.GutschriftVK;

            this.istRetourePos = retourenpositionsGattung;
            this.Vertreter1 = QuellPos.Vertreter1;
            this.Vertreter2 = QuellPos.Vertreter2;
            this.isnew = true;
            // For return delivery notes and sales credit notes the due date starts from the
            // default delivery time. Otherwise it takes the source's FälligkeitsDatum2, or its
            // FälligkeitsDatum when that is null, because ?? binds tighter than the conditional
            // operator.
            FälligkeitsDatum = (PositionsBelegTyp == BelegTyp.Belegtyp_Ruecklieferschein || PositionsBelegTyp == BelegTyp.GutschriftVK) ?
                LieferfristVoreinstellung():QuellPos.FälligkeitsDatum2 ?? QuellPos.FälligkeitsDatum;

            // Unless the target is a pro forma invoice, a stock-managed source must already have
            // been booked to stock. The message is tailored for a delivery-note source.
            if (WindowsControlLibrary.Belege.BelegTypen.IstProformarechnung(PositionsBelegTyp) == false && QuellPos.Bestandsführung && QuellPos.Lagerbebucht == false)
                throw new ZephirIllegalOperationException(QuellBelegTyp == BelegTyp.Lieferschein ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Lagerbuchung des Lieferscheins wurde noch nicht durchgeführt. Stellen Sie sicher, dass Sie im Lieferschein alle Seriennummern eingegeben haben und genügend Bestand vorhanden ist.") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Sie müssen erst die Lagerbebuchung für diesen Beleg durchführen, bevor Sie Folgebelege erstellen können."));

            Belege.SerialTest(QuellPos);
            // The as-cast yields null when the source is an order position rather than a follow-up
            // position, so SetzeVorgängerPosition then receives null.
            SetzeVorgängerPosition(QuellPos as FolgeArtikelPosition);

            this.fremdleistungFlag = 0;
            // This first value is replaced in the order-position / predecessor branch further
            // down, but it is already needed by the address block that reads BestellungsPosition.
            this.bestellungsPositionID = QuellPos.BestellungsPositionID;
            this.abgerufeneMenge = 0.0M;

            #region Geschäftspartneranschrift aktualisieren
            // The delivery address is compared only when the setting asks for it and the current
            // address belongs to a partner; ID 0 means no partner and skips the whole block.
            if (WawiEinrichtung.GeschäftspartneranschriftVergleich && Lieferanschrift.GeschäftspartnerID != 0)
            {
                BasisArtikelPosition ArtPos = BestellungsPosition;

                // aktuellste LieferanschriftID aus der Datenbank auslesen
                string strQueryIDsFrom_BestellungsArtikelPositionen =
                   string.Format("SELECT LieferanschriftID FROM bestellungartikelpositionen WHERE BestellungArtikelPositionenID = {0}", ArtPos.ID);
                // Reloads the address ID stored in the database for the order position, so an
                // address changed since the order position was loaded replaces the stale in-memory
                // one before comparing.
                IList lstLieferanschriftID = dbConn.getSingleColumn_Int32(strQueryIDsFrom_BestellungsArtikelPositionen);
                if (lstLieferanschriftID != null && lstLieferanschriftID.Count > 0 && (int)lstLieferanschriftID[0] != ArtPos.Lieferanschrift.ID)
                {
                    ArtPos.Lieferanschrift = ArtPos.Beleg.GetLieferanschriftFromID((int)lstLieferanschriftID[0]);

                }
                // Builds the address the order document holds for the same partner and contact
                // person and compares it with this position's address.
                Lieferanschrift ldbAnschrift = new Lieferanschrift(ArtPos.Beleg, this.Lieferanschrift.GeschäftspartnerID, this.Lieferanschrift.AnsprechpartnerID);
                if (Lieferanschrift.LieferanschriftenGleich(ldbAnschrift) == false)
                {
                    // A choice already made for this document is reused, so the selection dialog
                    // appears at most once per document even when many positions are drawn.
                    Lieferanschrift lfanschriftneu = beleg.LieferanschriftÜbernahme != null ? beleg.LieferanschriftÜbernahme : Daten.Wawi.VerweisManager.Instanz.ShowLieferanschriftAuswahlDialog(Lieferanschrift, ldbAnschrift);
                    // A real (non-dummy) selection is remembered on the document and is added only
                    // if no address with the same ID is already attached.
                    if (lfanschriftneu != null && !lfanschriftneu.Dummy)
                    {
                        beleg.LieferanschriftÜbernahme = lfanschriftneu;
                        // Prüfen, ob Anschrift schon vorhanden ist
                        bool blanschrneu_vorhanden = false;
                        foreach (Lieferanschrift lfanschr in beleg.Lieferanschriften)
                        {
                            if (lfanschr.ID == lfanschriftneu.ID)
                            {
                                blanschrneu_vorhanden = true;
                                break;
                            }
                        }
                        // Hinzufügen der neuen Lieferanschrift zum Beleg (wenn noch nicht vorhanden)
                        // und "nachziehen" der Lieferanschriften-ID in die Bestellungsposition.
                        if (blanschrneu_vorhanden == false)
                        {
                            // The new address is saved first so that it has an ID. Then every
                            // order position of the same order that pointed at the old address ID
                            // is repointed to it in one UPDATE, and the in-memory order position
                            // follows.
                            lfanschriftneu.insert();
                            Beleg.Lieferanschriften.Add(lfanschriftneu);
                            dbConn.nonquery("UPDATE bestellungartikelpositionen SET LieferanschriftID=" + lfanschriftneu.ID +
                                " WHERE LieferanschriftID = " + Lieferanschrift.ID + " AND BestellungID = " + ArtPos.Beleg.ID);
                            BestellungsPosition.Lieferanschrift = lfanschriftneu;
                        }
                    }
                    else if (beleg.LieferanschriftÜbernahme == null)
                    {
                        // When the user picks nothing or a dummy and no earlier choice exists, an
                        // empty address is stored so later positions of this document skip the
                        // dialog.
                        beleg.LieferanschriftÜbernahme = new Lieferanschrift();
                    }
                }
            }
            #endregion

				
            // Only for delivery notes: the first existing position's address is the reference. The
            // details text is sent before the exception, and an empty delivery note accepts any
            // address.
            if (PositionsBelegTyp == BelegTyp.Lieferschein) // Liefermenge 
            {
                if (Beleg.ArtikelPositionen.Count != 0)
                {
                    string tmp;
                    if (!Beleg.ArtikelPositionen[0].Lieferanschrift.LieferanschriftenGleich(QuellPos.Lieferanschrift, out tmp))
                    {
                        VerweisManager.SendMessage(tmp);
                        throw new ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("In einen Lieferschein können nur Artikel mit derselben Lieferanschrift gezogen werden."));
                    }
                }
            }
            // The drawn quantity counts as invoiced only when the source is fully invoiced or the
            // target is a return order. Example: source Menge 10 with InRechnung 10 and a draw of
            // 4 gives 4; with InRechnung 6 it gives 0.
            inRechnung = (QuellPos.InRechnung == QuellPos.Menge || WindowsControlLibrary.Belege.BelegTypen.IstRetoureauftrag(PositionsBelegTyp)) ?
                         Menge :
                         0.0M;

            // For cancellation documents (other than GAEB documents), consumption documents and
            // pro forma invoices, the invoiced, returned and called-off quantities all take the
            // field menge. Invoice documents set only the returned quantity.
            if ((WindowsControlLibrary.Belege.BelegTypen.IstStornobeleg(PositionsBelegTyp) && !this.Beleg.IstGaebBeleg) || //Bestellstorno kein GAEB
                                                       WindowsControlLibrary.Belege.BelegTypen.IstVerbrauchsbeleg(PositionsBelegTyp) ||
                                                       WindowsControlLibrary.Belege.BelegTypen.IstProformarechnung(PositionsBelegTyp))
            {
                inRechnung = menge;
                this.retoureMenge = menge;
                this.abgerufeneMenge = menge;
            }
            else if (WindowsControlLibrary.Belege.BelegTypen.IstRechnungsbeleg(PositionsBelegTyp))
            {
                retoureMenge = menge;
            }
            // posMengeImHB carries the original order quantity down the chain: an order-position
            // source supplies its own Menge, and a follow-up source passes on the value it
            // inherited.
            this.posMengeImHB = QuellPos is BasisArtikelPosition ? QuellPos.Menge : QuellPos.PosMengeImHB;

            menge = Menge; //Parameter wieder in Eigenschaft Menge schreiben (wurde in InRechnung zum Testen verwendet
            // The allowed maximum is the assigned quantity bounded by zero and by what the target
            // document still permits to be transferred from this source.
            this.maxMenge = FMath.Clamp(menge, 0, Beleg.MaxÜberführungsmenge(QuellPos));

			// An order-position source becomes the order position itself and leaves no follow-up
			// predecessor (0). A follow-up source passes on its order position ID and becomes the
			// predecessor.
			if (QuellPos as BasisArtikelPosition != null)
			{
				bestellungsPositionID = QuellPos.ID;
				vorgängerPositionID = 0;
			}
			else if (QuellPos is FolgeArtikelPosition)
			{
				bestellungsPositionID = ((FolgeArtikelPosition)QuellPos).BestellungsPositionID;
				vorgängerPositionID = QuellPos.ID;
			}

			if (menge == 0 && !only4Import_0_Menge_zulassen) //importer erstellt die Position mit 0 um die Felder zu kopieren und ruft nochmal mit richtiger Menge auf
                throw new ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Menge darf nicht 0 sein."));

            // When source and target documents price differently, the unit price is converted with
            // the source's tax rate: from net to gross when the source is net, otherwise from
            // gross to net.
            if (QuellBeleg.BruttoNetto != Beleg.BruttoNetto)
			{
				if (QuellBeleg.BruttoNetto == BruttoNetto.Netto)
					this.einzelpreis = FMath.NettoSteuernAufschlagen(QuellPos.EinzelPreis, QuellPos.Steuerschlüssel.Steuersatz);
				else
					this.einzelpreis = FMath.BruttoSteuernAbschlagen(QuellPos.EinzelPreis, QuellPos.Steuerschlüssel.Steuersatz);
			}
			else
			{
					this.einzelpreis = QuellPos.EinzelPreis;
			}

			// Discount, purchase price, supplier discount, sales price and weights are copied
			// unchanged, without any gross/net conversion.
			this.Rabatt = QuellPos.Rabatt;
            this.ekp = QuellPos.EKP;
            this.lieferantenrabatt = QuellPos.Lieferantenrabatt;
            this.vkpreis = QuellPos.VKpreis;
            this.gewichtEinzel = QuellPos.GewichtEinzel;
            this.gewichtGesamt = QuellPos.GewichtGesamt;

			// The stock-in setting is read once here and then drives the location choice in both
			// quantity branches below.
			bool EinlagerungErstellen = EinlagerungErzeugen;
			bool RüstscheinErstellen = RüstscheinErzeugen;

			//Prüfen, wer Vater und Großvater sind
			IArtikelPosition vater = VorgängerPosition;
            // VaterBelegTyp holds the document type of großvater (two steps up) and
            // GroßvaterBelegTyp that of urgroßvater (three steps up). Each is Unknown when the
            // chain is shorter, for example when the source is an order position.
            IArtikelPosition großvater = (vater == null ? null : vater.VorgängerPosition);
            IArtikelPosition urgroßvater = (großvater == null ? null : großvater.VorgängerPosition);
            BelegTyp VaterBelegTyp = (großvater == null ? BelegTyp.Unknown : großvater.Beleg.BelegTyp);
            BelegTyp GroßvaterBelegTyp = (urgroßvater == null ? BelegTyp.Unknown : urgroßvater.Beleg.BelegTyp);


            // A negative quantity reverses the movement, so the target location is picked for the
            // way back to stock.
            if (menge < 0) //Storno
            {
                #region Stornogeschichten

                // Reversing an order acceptance or take-back order with stock-in enabled sends the
                // goods to the default goods-out location.
                if (EinlagerungErstellen && (PositionsBelegTyp == BelegTyp.Belegtyp_Bestellannahme ||
                                             PositionsBelegTyp == BelegTyp.RücknahmeauftragHB))
                {
                    zielLager = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                }
                else if (PositionsBelegTyp == BelegTyp.Bestellung)
                {
                    zielLager = QuellPos.BestellungsPosition.Ausgangslager;
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_LagerFertigung)
                {
                    // Under chaotic storage, with the order position on the chaotic default
                    // location, the user picks a location. If the dialog is cancelled, zielLager
                    // keeps the value it had before this branch.
                    if (WawiEinrichtung.ChaotischeLagerführung && this.BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                    {
                        (DialogResult result, LagerPlatz lagerPlatz) = Daten.Wawi.VerweisManager.Instanz.ShowLagerauswahlDialog(this.Artikel);
                        if (result == DialogResult.OK)
                        {
                            zielLager = lagerPlatz;
                        }
                    }
                    else
                    {
                        // Only subcontracted work gets a location, namely the order position's
                        // source stock; everything else gets none.
                        zielLager = (PositionsTyp == PositionsTyp.Fremdleistung) ? BestellungsPosition.Ausgangslager : null;
                    }
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_Serviceauftrag)
                {
                    zielLager = null;
                }
                else if (PositionsBelegTyp == BelegTyp.Auftrag ||
                         PositionsBelegTyp == BelegTyp.Belegtyp_Produktionslieferschein)
                {
                    // Cancelling an order or a production delivery note returns the goods to the
                    // default goods-in location.
                    zielLager = LagerManager.GetWareneingangsLagerDefaultPlatz();
                }
                else if (PositionsBelegTyp == BelegTyp.Lieferschein)
                {

                    // Consignment sales go back to the customer consignment stock; otherwise the
                    // goods go to the order position's target location.
                    zielLager = VerkaufKonsignation ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager) : BestellungsPosition.ZielLager;
                }
                else
                {
                    zielLager = QuellPos.ZielLager;
                }

                #endregion
            }
            else
            {
                #region Beginn Menge>=0

                // Applies to a delivery drawn from an order, and to every aftermarket delivery
                // note whatever its source.
                if (
                    (QuellBelegTyp == BelegTyp.Auftrag &&
                    PositionsBelegTyp == BelegTyp.Lieferschein)
                    ||
                    PositionsBelegTyp == BelegTyp.Belegtyp_Aftermarketlieferschein
                    )//AS-Lieferung
                {
                    // Goods produced under chaotic storage (two steps up is a stock production)
                    // keep the location the source position already holds.
                    if (WawiEinrichtung.ChaotischeLagerführung && this.BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz() && VaterBelegTyp == BelegTyp.Belegtyp_LagerFertigung)
                    {
                        zielLager = QuellPos.ZielLager;
                    }
                    else if (PositionsBelegTyp == BelegTyp.Belegtyp_Aftermarketlieferschein && VaterBelegTyp != BelegTyp.Belegtyp_LagerFertigung && GroßvaterBelegTyp != BelegTyp.Belegtyp_LagerFertigung)
                    {
                        zielLager = QuellPos.ZielLager;
                    }
                    else if (PositionsBelegTyp == BelegTyp.Belegtyp_Aftermarketlieferschein)
                    {
                        zielLager = BestellungsPosition.ZielLager;
                    }
                    else if (PositionsBelegTyp == BelegTyp.Lieferschein && VerkaufKonsignation)
                    {
                        zielLager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                    }
                    else
                    {
                        // An ordinary delivery from an order without consignment leaves the target
                        // location empty.
                        zielLager = null;
                    }
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_Retourenauftrag ||
                         PositionsBelegTyp == BelegTyp.Belegtyp_Bestellannahme ||
                         PositionsBelegTyp == BelegTyp.RücknahmeauftragHB)
                {
                    // With stock-in enabled, returns and acceptances arrive at the default
                    // goods-in location, ahead of every other rule in this branch.
                    if (EinlagerungErstellen)
                    {
                        zielLager = LagerManager.GetWareneingangsLagerDefaultPlatz();
                    }
                    else if (PositionsTyp == PositionsTyp.Fremdleistung)
                    {
                        zielLager = BestellungsPosition.Ausgangslager; // Artikel der zu einer Fremdleistung bestellt wird, den ZIELlagerplatz bzw. KRITERIUM!   
                    }
                    else if (QuellBelegTyp == BelegTyp.Belegtyp_Aftermarketlieferschein)
                    {
                        zielLager = BestellungsPosition.ZielLager;
                    }
                    else
                    {
                        zielLager = QuellPos.ZielLager;
                    }
                }
                else if ((PositionsBelegTyp == BelegTyp.Belegtyp_Arbeitsauftrag) ||
                    (PositionsBelegTyp == BelegTyp.GutschriftVK))
                {
                    // A position that is not a Beistellung, or any position when
                    // BeistellungOhneHilfslagerVerkauf is set, goes to the configured repair
                    // stock, falling back to the order position's target. Otherwise it goes to the
                    // KBS default location.
                    zielLager = (PositionsTyp != PositionsTyp.Beistellung || BeistellungOhneHilfslagerVerkauf) ?
                        (WawiEinrichtung.ReparaturLager ?? BestellungsPosition.ZielLager) :
                        LagerManager.GetKBSLagerDefaultPlatz();
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_LagerFertigung)
                {
                    // Unlike the cancellation path, cancelling the location dialog here aborts the
                    // whole construction with an exception.
                    if (WawiEinrichtung.ChaotischeLagerführung && this.BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                    {
                        (DialogResult result, LagerPlatz lagerPlatz) = Daten.Wawi.VerweisManager.Instanz.ShowLagerauswahlDialog(this.Artikel);
                        if (result == DialogResult.OK)
                        {
                            zielLager = lagerPlatz;
                        }
                        else
                        {
                            throw new ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Das Ziellager ist ungültig."));
                        }
                    }
                    else
                    {
                        zielLager = (PositionsTyp == PositionsTyp.Fremdleistung) ? 
                            this.BestellungsPosition.Ausgangslager :
                            this.BestellungsPosition.ZielLager;
                    }
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_Serviceauftrag)
                {
                    // Service orders use the order position's target only with
                    // BeistellungOhneHilfslagerVerkauf, otherwise the KBS default location.
                    zielLager = BeistellungOhneHilfslagerVerkauf ? BestellungsPosition.ZielLager : LagerManager.GetKBSLagerDefaultPlatz();
                }
                else if (PositionsBelegTyp == BelegTyp.Angebot)
                {
                    // The location comes from the source's own predecessor, so the source must
                    // have a predecessor position for this branch to work.
                    zielLager = QuellPos.VorgängerPosition.ZielLager;
                }
                else if (PositionsBelegTyp == BelegTyp.Auftrag ||
                         PositionsBelegTyp == BelegTyp.Belegtyp_Packliste ||
                         PositionsBelegTyp == BelegTyp.Belegtyp_Produktionslieferschein)
                {
                    // Produced goods under chaotic storage with no target on the order position
                    // keep the source's location; all other cases go to the default goods-out
                    // location.
                    zielLager = (WawiEinrichtung.ChaotischeLagerführung && this.BestellungsPosition.ZielLager == null && VaterBelegTyp == BelegTyp.Belegtyp_LagerFertigung) ?
                                                    QuellPos.ZielLager : LagerManager.GetWarenausgangsLagerDefaultPlatz();
                }
                else if (PositionsBelegTyp == BelegTyp.Belegtyp_Reparaturrechnung || 
                         PositionsBelegTyp == BelegTyp.Belegtyp_Ruecklieferschein ||
                         PositionsBelegTyp == BelegTyp.Bestellung)
                {
                    // A source from stock production under chaotic storage keeps its location;
                    // otherwise the order position's target is preferred when one exists.
                    if (
                        WawiEinrichtung.ChaotischeLagerführung
                        &&
                        (this.BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                        && 
                        (QuellBelegTyp == BelegTyp.Belegtyp_LagerFertigung)
                        )
                        zielLager = QuellPos.ZielLager;
                    else
                        zielLager = (QuellPos.BestellungsPosition == null) ? //Wenn über Schema gezogen, dann nicht vorhanden
                            QuellPos.ZielLager :
                            QuellPos.BestellungsPosition.ZielLager;
                }
                else if (PositionsBelegTyp == BelegTyp.Lieferschein && VerkaufKonsignation)
                {
                    // A delivery note drawn from anything other than an order still lands in
                    // customer consignment stock when sold on consignment.
                    zielLager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                }
                else
                {
                    zielLager = QuellPos.ZielLager;
                }
                #endregion
            }

            #region Ende Lagerplatz for all transactions

            // The outgoing location swaps direction with the quantity sign. For aftermarket
            // delivery notes a zero quantity counts as reverse and takes the source's target; for
            // all other types zero counts as forward and takes the source's outgoing location.
            if (PositionsBelegTyp == BelegTyp.Belegtyp_Aftermarketlieferschein)
                ausgangslager = (menge <= 0) ? QuellPos.ZielLager : QuellPos.Ausgangslager;
            else
                ausgangslager = (menge >= 0) ? QuellPos.Ausgangslager : QuellPos.ZielLager;
#endregion

            // A pro forma invoice must carry exactly the predecessor's quantity; only the import
            // flag only4Import_Ignore_ProformaMenge lifts this rule.
            if (WindowsControlLibrary.Belege.BelegTypen.IstProformarechnung(beleg.BelegTyp) && menge != VorgängerPosition.Menge &&
                !only4Import_Ignore_ProformaMenge)
                throw new ZephirIllegalOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Proformarechnungen können nur per Komplettüberführung erzeugt werden."));
            else
            {
				Belege.DruckFlagsAnpassen(this, QuellPos.ArtikelDruckAnsicht, QuellPos.Beleg.DefaultArtikelDruckAnsichtVorbeleg, Artikel?.BasisArtikel?.DruckUnterdrücken == true);

				// A position with a non-zero total always prints, even if the copied flags would
				// suppress it.
				if (this.GesamtPreis != 0)
                    this.ArtikelDruckAnsicht &= ~WindowsControlLibrary.Belege.ArtikelDruckAnsicht.DruckUnterdrücken;

                this.FiBuKonto = QuellPos.FiBuKonto;
                // Only free-text positions without an article are checked. A VAT account on a
                // purchase document, or an input-tax account on a sales document, is swapped for
                // the account of another tax key with the same rate but of the opposite kind.
                if (this.Artikel == null && this.fibukonto != null)
                {
                    string ersatzSchlüsselBez = "";
                    string alteSchlüsselBez = this.fibukonto.Steuerschlüssel.Bezeichnung;
                    bool neuerSchlüssel = false;
                    if (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) && this.fibukonto.Funktion == KontoFunktion.Mehrwertst)
                    {//MWST Fiktiv
                        object dbres = this.dbConn.getScalar("SELECT Kostenkonto FROM steuerschluessel" +
                                                             $" WHERE SteuerschluesselID<>{this.fibukonto.Steuerschlüssel.ID}" +
                                                             " AND fpSteuersatz=" + DbTools.ValueToDBValue(this.fibukonto.Steuerschlüssel.Steuersatz) +
                                                             $" AND eSchluesselArt={SchlüsselArt.Vorsteuer.ID}");
                        // No matching key leaves the account unchanged and reports the key as
                        // faulty. A match loads the replacement account, and the user is told both
                        // the old and the new key.
                        if (dbres == null)
                        {
                            ersatzSchlüsselBez = null;
                        }
                        else
                        {
                            this.FiBuKonto = beleg.Belegcontroller.SachkontoLaden(Convert.ToInt32(dbres));
                            ersatzSchlüsselBez = this.fibukonto.Steuerschlüssel.Bezeichnung;
                        }
                        neuerSchlüssel = true;
                    }
                    else if (WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp) && this.fibukonto.Funktion == KontoFunktion.Vorst)
                    {//VORST fiktiv
                        object dbres = this.dbConn.getScalar("SELECT Erloeskonto FROM steuerschluessel" +
                                                             $" WHERE SteuerschluesselID<>{this.fibukonto.Steuerschlüssel.ID}" +
                                                             " AND fpSteuersatz=" + DbTools.ValueToDBValue(this.fibukonto.Steuerschlüssel.Steuersatz) +
                                                             $" AND eSchluesselart={SchlüsselArt.Mehrwertsteuer.ID}");
                        if (dbres == null)
                        {
                            ersatzSchlüsselBez = null;
                        }
                        else
                        {
                            this.FiBuKonto = beleg.Belegcontroller.SachkontoLaden(Convert.ToInt32(dbres));
                            ersatzSchlüsselBez = this.fibukonto.Steuerschlüssel.Bezeichnung;
                        }
                        neuerSchlüssel = true;
                    }
                    if (neuerSchlüssel)
                    {
                        if (ersatzSchlüsselBez == null)
                            VerweisManager.SendMessage(Sprachtools.Translate("Der Steuerschlüssel '{0}' für den Direkt- oder Katalogartikel '{1}' ist fehlerhaft und muß angepaßt werden!", alteSchlüsselBez, QuellPos.Bezeichnung1));
                        else
                            VerweisManager.SendMessage(Sprachtools.Translate("Der vorhandene Steuerschlüssel '{0}' für den Direkt- oder Katalogartikel '{1}' hatte den falschen Schlüsseltyp und wurde korrigiert. Der neue Steuerschlüssel lautet nun '{2}'.", alteSchlüsselBez, QuellPos.Bezeichnung1, ersatzSchlüsselBez));
                    } 
                }


                // Best-before date and both collective accounts are taken from the source before
                // the tax key is settled, and may be overwritten below.
                this.MHD = QuellPos.MHD;

				this.SammelkontoEK = QuellPos.SammelkontoEK;
				this.SammelkontoVK = QuellPos.SammelkontoVK;

				// Moving between the sales side and the purchase side means the source's tax key
				// and account no longer fit, so the key is determined afresh. When it was
				// overwritten and an article exists, the article's cost account (purchase) or
				// revenue account (sales) is used. With SKRKolumbienEingestellt set, the
				// collective accounts are taken from the article as well.
				if (WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(QuellBelegTyp) && WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(PositionsBelegTyp) ||
                    WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(QuellBelegTyp) && WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(PositionsBelegTyp))
                {//Die beiden Belege sind unterschiedliche Belegtypen, gehen also nicht über dasselbe Konto.
                    bool wurdeÜberschrieben;
                    this.Steuerschlüssel = Belege.SteuerschlüsselZuweisen(this, this.Artikel, out wurdeÜberschrieben);
                    if (this.Artikel != null)
                    {
                        if (wurdeÜberschrieben)
                            this.FiBuKonto = WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(PositionsBelegTyp) ? Artikel.BasisArtikel.Kostenkonto : Artikel.BasisArtikel.Erlöskonto; //wenn überschrieben
						if (fibuParameter.SKRKolumbienEingestellt)
						{
							SammelkontoEK = this.Artikel.BasisArtikel.SammelkontoEK;
							SammelkontoVK = this.Artikel.BasisArtikel.SammelkontoVK;
						}
                    }

                }
                else
                {
                    if (QuellPos.Steuerschlüssel != null)
                    {
                        // On the same side the source's key is passed by ID through the target
                        // document's own check rather than copied directly.
                        this.Steuerschlüssel = beleg.SteuerschlüsselTest(QuellPos.Steuerschlüssel.ID);
                    }
                    else
                    {//Dann muß eine Steuerschlüsselermittlung her, die Kostencenter-Kombi oder neun benutzt
                        this.Steuerschlüssel = Belege.SteuerschlüsselZuweisen(this, this.Artikel, out bool neuerSchlüssel);
                    }
                }

                // Kreditlimit prüfen
                switch (PositionsBelegTyp)
                {
                    // Take-back orders and orders skip the credit-limit test. Every other document
                    // type is tested against the document's partner with this position's gross
                    // total.
                    case BelegTyp.RücknahmeauftragHB:
                    case BelegTyp.Bestellung:
                        break;
                    default:
                        Belege.KreditlimitTest(this.beleg, this.beleg.Geschäftspartner, this.GesamtPreisBrutto, -1);
                        break;
                }
            }
        }
    }
}
