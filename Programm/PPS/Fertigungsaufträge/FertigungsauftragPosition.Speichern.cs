/*
 * Books finished product into stock for a production-order position, and writes or deletes the
 * position row together with its child positions. ProduktEinlagern runs one transaction that
 * records the storage entry, logs it, books the article into stock at a cost price taken from the
 * pre-calculation, reduces the planned stock and may set an inventory value. The private Save
 * either archives or deletes a deleted position inside its own transaction, or writes the position
 * row and then recurses into UnterPositionen, so a parent always gets its ID before its children
 * are written. QueryEditmode reloads quantities before taking the row lock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daten;
using Daten.Basis.Formulare;
using Daten.Pps;
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Serials;
using WaWi.ImportExport.Kardex;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using WaWi;
using WindowsControlLibrary.ZephirEinrichtung.ImportExport;

namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition
    {
        #region Public-Methoden
        /// <summary>
        /// Menge is the finished quantity in any unit; ErstesObjekt becomes the inventory warning
        /// flag of the stock movement. If any step inside the transaction fails, everything booked
        /// so far is rolled back and the failure comes back as an ApplicationException with the
        /// original message.
        /// </summary>
        public void ProduktEinlagern(WertEinheit Menge, string Seriennr, string Chargennr,
            string Zeichnnr, string Version, bool ErstesObjekt, ZephirDate MHD)
        {
            // A storage location is needed here because the Kardex check below compares against
            // Lagerplatz, and lagerPlatzID is used for the storage entry.
            if (Lagerplatz == null)
            {
                DefaultLagerbereichÜbernehmen();
            }
            // FertigungsGeng is true only if Kardex is possible, the Kardex setup is complete,
            // automatic reconciliation is on, its storage location is this position's location and
            // LagerBuchen is off. If any one of these fails, stock is booked normally.
            bool FertigungsGeng = false;
            if (MsSQLEinrichtung.KardexMöglich)
            {
                var einrichtung = new MsSQLEinrichtung(User.Current);
                FertigungsGeng = einrichtung.Vollständig;
                FertigungsGeng &= einrichtung.AutomatischerAbgleich;
                FertigungsGeng &= einrichtung.Lagerplatz == Lagerplatz;
                FertigungsGeng &= !MsSQLEinrichtung.LagerBuchen;
            }
            // Returning here happens before the transaction starts, so neither Eingelagert nor any
            // stock figure of this position changes.
            if (FertigungsGeng)
            {
                //Wird das Produkt direkt im Kardex eingelagert, wird gar nichts gebucht.
                //Die gesamte Lagerverwaltung macht Kardex.
                return;
            }

            // The variable is reused with a new meaning: whether the current user is the
            // Fertigungsgeng storage user. That user later gets the automatic inventory
            // calculation without dialogs.
            FertigungsGeng =
                string.Equals(User.Current.Username, Lagernutzer.Fertigungsgeng.ToString());
            dbConn.BeginTransaction_OBSOLETE();
            try
            {
                Fertigungsauftrag auftrag = Auftrag;
                AuftragID = auftrag.ID;

                // The best-before date comes from the order. A missing MHD flag on the article
                // only raises a warning and does not stop storage.
                ZephirDate mhd = auftrag.MHDBestimmen();
                if (mhd != null && !WaWiArtikel.BasisArtikel.MHD)
                {
                    Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Artikel '{0}' hat kein MHD gesetzt. Es wird empfohlen, das MHD-Feld zu pflegen.", WaWiArtikel.Bezeichnung),
                                 Sprachtools.Translate("MHD-Haken fehlt"), MessageBoxButtons.OK,
                                 MessageBoxIcon.Exclamation);
                }

                // Records the storage entry as already carried out (IstEntnahme false,
                // WurdeDurchgeführt true). Entry and production timestamps are read from the
                // database clock, not from the client clock.
                var EE = new EntnahmeEinlagerungZuo(this, AuftragID, lagerPlatzID, Menge)
                {
                    Eintrag = new ZephirDate(dbConn.GetDateTime(false)),
                    Serial = Seriennr,
                    Charge = Chargennr,
                    Zeichnungsnummer = Zeichnnr,
                    Version = Version,
                    IstEntnahme = false,
                    WurdeDurchgeführt = true,
                    HerstellungsDatum = new ZephirDate(dbConn.GetDateTime(false)),
                    MHD = mhd
                };
                // The entry is saved first so that the history text below can report its quantity
                // and EE.Lagerplatz.FullName.
                EE.Save();
                PPS.Planung.Technologien.Logging.History.SaveLogInfo(
                   auftrag.VolleNummer + ":" + Sprachtools.Translate(" Eingelagerte Menge: {0} im Lager '{1}'", EE.Menge, EE.Lagerplatz.FullName), auftrag, HistoryTables.Fertigungsauftrag);

                var artikel = WaWiArtikel.BasisArtikel;

                // ConvertTo's return value is not used. The next line reads Menge.Wert as an
                // amount in PPS units and converts it to the sales unit used for stock quantities.
                Menge.ConvertTo(artikel.PPSEinheit);
                decimal lagerMenge = artikel.PpsEinheitZuVkEinheit(Menge.Wert);

                // ekWert stays 0 when there is no pre-calculation, and the stock is then booked
                // with a cost price of zero.
                decimal ekWert = 0;

                if (auftrag.Vorkalkulation != null)
                {
                    WertEinheit mengenstaffelModel = null;
                    // Because && binds tighter than ||, the first tier is always taken, even if
                    // its MengeAb exceeds the total. After that, a tier replaces it only if its
                    // MengeAb is larger and still within Sollmenge + Zusatzmenge + last position's
                    // Mehrmenge. Example: tiers 1, 10 and 100 with a total of 50 select tier 10.
                    foreach (var staffel in auftrag.Vorkalkulation.KalkulationCollection)
                    {
                        // Jede einzelne Staffel durchgehen. Die Letzte Staffel mit einer Menge in der Mengenstaffel in den Berechnungen
                        // verwenden, die kleiner Gleich ist der tatsächlichen Gesamtmenge (Sollmenge + evtl. Zusatzmenge + Mehrmenge) ist.
                        if (mengenstaffelModel == null || mengenstaffelModel < staffel.MengeAb &&
                            staffel.MengeAb <= auftrag.Sollmenge + auftrag.Zusatzmenge + auftrag.LetztePosition.IstMehrmenge)
                        {
                            mengenstaffelModel = staffel.MengeAb;
                            ekWert = staffel.SelbstkostenMitZuschlag;
                        }
                    }
                    // Turns the tier's total cost into a cost per PPS unit. Example: tier 10
                    // pieces with SelbstkostenMitZuschlag 200 gives 20. The division is skipped
                    // when the converted tier quantity is 0.
                    if (mengenstaffelModel != null && ekWert > 0)
                    {
                        WertEinheit mengenDerBasiseinheit =
                            mengenstaffelModel.Convert(artikel.PPSEinheit);

                        if (mengenDerBasiseinheit.Wert > 0)
                        {
                            ekWert /= mengenDerBasiseinheit.Wert;
                        }
                    }

                    //Umrechnungsfaktor von Vorkalkulationsmenge zu VPE für Lagerung in Lagermenge (EK im Lager berechnen)
                    ekWert = FMath.Round(ekWert
                                            * artikel.FaktorLagerZuPPS
                                            * artikel.FaktorEkZuLagerZurBerechnung
                                            * artikel.EKMenge,
                                         WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS);
                }


                //Das Artikel-Objekt erstellen.
                ArtikelObjekt AO = new ArtikelObjekt()
                {
                    Artikel = WaWiArtikel,
                    LagerObjekt = EE,
                };
                // An empty storage-object name is filled from the article name.
                if (AO.Artikel != null && string.IsNullOrEmpty(AO.LagerObjekt.Bezeichnung))
                {
                    AO.LagerObjekt.Bezeichnung = AO.Artikel.Bezeichnung;
                }
                // The same cost price and stock quantity go to both the article object and its
                // storage object.
                AO.EKP = ekWert;
                AO.Menge = lagerMenge;
                AO.LagerObjekt.EKP = ekWert;
                AO.LagerObjekt.Menge = lagerMenge;
                AO.LagerPlatz = Lagerplatz;
                // The purchase factor record is looked up from the article's EK quantity,
                // EK-to-stock factor, EK unit and factor direction; its ID goes into the purchase
                // data of the booking.
                AO.EKFaktorID = EinkaufsFaktor.GetEinkaufsFaktor(artikel.EKMenge, artikel.FaktorEkZuLagerZurBerechnung,
                                                                             artikel.EkEinheitID,
                                                                             artikel.bFaktorLagerZuEk).ID;

                // Only serial-managed articles get batch, serial, version and drawing number. An
                // empty version or drawing number falls back to the order's values.
                if (AO.SerialFührung)
                {
                    AO.LagerObjekt.Charge = Chargennr;
                    AO.LagerObjekt.Serial = Seriennr;
                    AO.LagerObjekt.Version = string.IsNullOrEmpty(Version) ? auftrag.Version : Version;
                    AO.LagerObjekt.Zeichnungsnummer = string.IsNullOrEmpty(Zeichnnr) ? auftrag.ZeichnungsNummer : Zeichnnr;
                }

                // Lagerzugang erfassen
                Bewegungsobjekt BO = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, auftrag.AuftragNummer.ToString(),
                                                         auftrag.ID, this.ID, Bewegungsbereich.Produktion)
                {
                    Inventurwarnung = ErstesObjekt
                };
                // Performs the actual stock booking with the cost price, movement object, the
                // article's supplier, MHD and the configured storage strategy.
                WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Ein_lagern_AO(AO, new EinkaufDaten(AO.EKP, AO.EKFaktorID), BO,
                                                              artikel.Lieferant, Option.None, mhd, ppseinrichtung.Lagerhaltungsstrategie, false);

                //MHD des Produkts im Auftrag setzen
                Auftrag.MHD = mhd;

                // Eingelagerte Menge in FEAP-Position hinzufügen
                Eingelagert += Menge;
                SichereLagerstand();

                // Only the first planning entry of type Produziert on the same location is
                // adjusted. Example: planned 50 and stored 20 leaves 30; stored 60 deletes the
                // entry.
                Lagerplanung[] plan = Lagerplanung.GetLagerPlanung(auftrag.ID, WaWiArtikel, -1);
                foreach (Lagerplanung item in plan)
                {
                    if (item.LagerPlatz == AO.LagerPlatz &&
                        item.LagerplanungsTyp == LagerplanungsTyp.Produziert)
                    {
                        if (item.Menge > AO.Menge)
                        {
                            item.Menge -= AO.Menge;
                            item.Save();
                        }
                        else
                        {
                            item.Delete(LagerplanungsTyp.Produziert);
                        }

                        break;
                    }
                }

                // The inventory value is only set when no inventory variant row exists for this
                // article ID.
                if (DbConnection.Current.getScalar("SELECT InventurVarianteID FROM inventurvariante WHERE VariantenID=" + WaWiArtikel.ID + " LIMIT 1") == null)
                {

                    // Inventory schema Vorkalkulation, PPS terminal users and the Fertigungsgeng
                    // user all get the automatic calculation, so these paths never open a dialog.
                    if (ppseinrichtung.InventurSchema == Einrichtung.PPSEinrichtung.INVENTURVORKALKULATION
                        || User.Current.Benutzertyp == Benutzertyp.Terminal_PPS
                        || FertigungsGeng)
                    {
                        BerechenetInventurWert();
                    }
                    else if (ppseinrichtung.InventurSchema == Einrichtung.PPSEinrichtung.INVENTURMANUELL)
                    {
                        // Manual schema: the value comes from a dialog and is then processed by
                        // InventurwertBerechnen.
                        WaWiArtikel.Inventurwert = Daten.Pps.VerweisManager.Instanz.ShowInventurWertDialog(this);
                        WaWiArtikel.InventurwertBerechnen();
                    }
                    else if (ppseinrichtung.InventurSchema == Einrichtung.PPSEinrichtung.INVENTURNACHKALKULATION)
                    {
                        if (Auftrag != null && Auftrag.Technologie != null)
                        {
                            // If additional quantities were reported, the user may rerun the
                            // pre-calculation with Sollmenge + Mehrmenge + Zusatzmenge before the
                            // post-calculation dialog opens.
                            if (Auftrag.Mehrmenge.Wert != 0)
                            {
                                WertEinheit neueGesamt = Auftrag.Sollmenge + Auftrag.Mehrmenge +
                                                         Auftrag.Zusatzmenge;
                                if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate(
                                    "Es wurden Mehrmengen zurückgemeldet. Sollmenge in der Vorkalkulation anheben?"),
                                    Sprachtools.Translate("Erneute Vorkalkulation"),
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) ==
                                    DialogResult.Yes)
                                    Auftrag.VorKalkulieren(neueGesamt);
                            }

                            // An ApplicationException from the post-calculation only shows a
                            // warning. The transaction continues and the inventory value stays
                            // unchanged.
                            try
                            {
                                decimal? invWert =
                                    Daten.Pps.VerweisManager.Instanz.ShowNachKalkulationDialog( Auftrag, true);
                                // A null result, presumably a cancelled dialog, leaves the
                                // inventory value as it was.
                                if (invWert != null)
                                {
                                    WaWiArtikel.Inventurwert = (decimal)invWert;
                                    WaWiArtikel.InventurwertBerechnen();
                                }
                            }
                            catch (ApplicationException ae)
                            {
                                Daten.VerweisManager.SendMessage_OBSOLETE(ae.Message, Sprachtools.S_Achtung,
                                                 MessageBoxButtons.OK,
                                                 MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate(
                            "Der Fertigungsauftrag ist noch nicht bereit zur Nachkalkulation."),
                            Sprachtools.S_Achtung, MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        }

                    }

                    // Only a non-zero inventory value is written to the varianten row. A value of
                    // 0 leaves the stored value untouched.
                    if (WaWiArtikel.Inventurwert != 0)
                    {
                        DbConnection.Current.UpdateValues("varianten", "VariantenID=" + WaWiArtikel.VariantenID,
                                                          new Parameter("fpInventurWert", WaWiArtikel.Inventurwert));
                    }
                }

                // Commits the storage entry, stock booking, Eingelagert change, planning change
                // and inventory value together.
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();

                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Sperrt den Datensatz (Edit-Mode)
        /// </summary>
        /// <returns>Gibt true zurück, falls die Sperrung erfolgreich / beendet war;
        /// andernfalls gibt die Funktion false aus.</returns>
        public bool QueryEditmode()
        {
            // Quantities are reloaded before locking, so the edit starts from the current database
            // values.
            try
            {
                LadeMengen();
                // The result is the row locker's answer. A failed lock reported by
                // EditmodeFailedException becomes an ApplicationException naming the user who
                // holds the lock.
                if (rowVersionInfo.QueryEditmode())
                {
                    return true;
                }

                return false;
            }
            catch (EditmodeFailedException ex)
            {
                throw new ApplicationException(
                    Sprachtools.Translate(
                        "Der Bereich kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird",
                        ex.User.VollName));
            }
        }

        /// <summary>
        /// Zurücksetzen der Technologieposition.
        /// </summary>
        internal void ResetTechPosition()
        {
            // Clears only the backing field; the technology position object itself is not changed.
            techPosition = null;
        }

        /// <summary>
        /// Zurücksetzen des WaWiArtikel. Verhindert, dass Änderungen übernommen werden.
        /// </summary>
        public void ResetWaWiArtikel()
        {
            // Clears only the backing field, so the article object held until now is dropped
            // without being saved.
            wawiArtikel = null;
        }
        #endregion

        /// <summary>
        /// Through the interface, the position is saved under its own AuftragID, and a deleted
        /// position is also removed from the technology. The public Save defaults to not removing
        /// it.
        /// </summary>
        void IDatensatz.Save()
        {
            Save(this.AuftragID, true);
        }

        /// <summary>
        /// Speichert diese Position einschließlich der Unterpositonen in DB.
        /// </summary>
        /// <param name="FEAID">Eqhaltene ID des Fertigungsauftrags: Hier erscheint kurios,
        /// dennoch wird der PAram benötigt, da der Auftrag u.U. gesetzt wird</param>
        /// <param name="GelöschtTechMitglied">True, falls die Arbeitsgangposition auch aus der Technologie gelöscht werden soll.
        /// Unbeachtlich, wenn diese Position keine Arbeitsgangposition ist.</param>
        public void Save(int FEAID, bool GelöschtTechMitglied = false)
        {
              // Passing the current OberPositionID makes the override at the start of the private
              // Save a no-op, and resources are not archived on this path.
              Save(FEAID, GelöschtTechMitglied, false, this.OberPositionID);
        }

        /// <summary>
        /// First handles a deleted, visible position (archive or hard delete). Then, unless the
        /// position was hard-deleted, writes the row if Modified and recurses into the children.
        /// RessourcenArchivieren is true only for the children of a deleted work step.
        /// </summary>
        private void Save(int FEAID, bool GelöschtTechMitglied, bool RessourcenArchivieren, int OberPositionID)
        {
            // Falls eine OberPositionID mitgeliefer wurde, wird diese gesetzt
            if ((OberPositionID != 0) && (this.OberPositionID != OberPositionID)) this.OberPositionID = OberPositionID;

            // FwkGeng true means the write path below is skipped. An archived position resets it
            // to false so that it is written again, linked to its deletion record.
            bool FwkGeng = false;

            // Hidden positions are already archived and are not deleted a second time.
            if (this.Deleted && !this.IsHidden)
            {
                FwkGeng = true;

                try
                {
                    // A new position has no row yet. It is only taken out of its parent's list,
                    // and no database work happens.
                    if (!IsNew)
                    {
                        try
                        {
                            dbConn.BeginTransaction_OBSOLETE();

                            //die FAPosition muss in die GeloeschteFAPDaten kopiert werden.
                            if ((Typ == FapTyp.Arbeitskraftgruppe || Typ == FapTyp.Arbeitskraftpool ||
                                Typ == FapTyp.Arbeitskraft || Typ == FapTyp.Maschine || Typ == FapTyp.Maschinenpool) && RessourcenArchivieren ||
                                Typ == FapTyp.Material ||
                                Typ == FapTyp.Technologie ||
                                Typ == FapTyp.Arbeitsgang)
                            {
                                // Modified is set so that the write path stores the row again with
                                // fapGeloeschtID pointing to the new deletion record.
                                Modified = true;
                                FwkGeng = false;
                                GelöschteFAPDaten = GelöschteFAPDaten.ErzeugeGFAPausFAP(this);

                                OberPosition.UnterpositionVerdecken(this);
                                PositionsNummerFürGelöschtePosition();

                                if (this.Typ != FapTyp.Arbeitsgang)
                                {
                                    // Child rows of non-work-step positions are deleted directly
                                    // in the database. Material and technology positions also
                                    // archive their stock withdrawals.
                                    this.dbConn.DeleteMultipleRows(
                                        "FertigungsauftragsPosition", "OberPositionID=" + this.ID.ToString());
                                    if (Typ == FapTyp.Material || Typ == FapTyp.Technologie)
                                        this.LagerentnahmeArchivieren();
                                }
                                else
                                {
                                    // Position mit Unterpositionen löschen. 
                                    for (int i = this.UnterPositionen.Count - 1; i >= 0; i--)
                                    {
                                        // Walking backwards keeps unvisited indices valid while
                                        // children leave the list during their own saves. Each
                                        // child gets the 999999 prefix and is saved with
                                        // RessourcenArchivieren true, so its resources are
                                        // archived too.
                                        var fap = this.UnterPositionen[i];
                                        fap.Deleted = true;
                                        fap.PositionsNummerSetPrefix(999999);
                                        fap.Save(FEAID, false, true, this.ID);
                                    }
                                }
                            }
                            else
                            {
                                dbConn.DeleteRow("FertigungsauftragsPosition", "PositionID=" + this.ID.ToString());
                            }

                            if (Typ == FapTyp.Arbeitsgang && GelöschtTechMitglied)
                            {
                                // The while loop ends only if each Delete removes element 0 from
                                // fremdleistungen.
                                if (this.fremdleistungen.Count != 0)
                                {
                                    while (this.fremdleistungen.Count != 0)
                                    {
                                        this.fremdleistungen[0].Delete();
                                    }
                                }

                                // The work step leaves the technology and TechPosID is cleared, so
                                // the row no longer refers to it.
                                this.feAuftrag.Technologie.Positioncollection.Remove(this.TechPosition);
                                TechPosID = 0;
                            }
                            else if (GelöschtTechMitglied)
                            {
                                // For child positions, the matching entry is removed from the
                                // parent work step's technology position. Each search stops right
                                // after Remove so the foreach does not continue over the changed
                                // collection.
                                TechnologiePosition ag = OberPosition.TechPosition;
                                if (ag != null)
                                {
                                    if (Typ == FapTyp.Technologie)
                                    {
                                        //Kindpositionen der Baugruppenposition löschen
                                        this.dbConn.DeleteMultipleRows("FertigungsauftragsPosition",
                                                                       "OberPositionID=" + this.ID.ToString());
                                        foreach (BaugruppenPosition material in ag.BaugruppenCollection)
                                        {
                                            if (material.TechnologieID == this.KomponentenID)
                                            {
                                                ag.BaugruppenCollection.Remove(material, true);
                                                break;
                                            }
                                        }
                                    }
                                    else if (Typ == FapTyp.Material)
                                    {
                                        // A direct article is matched by its material assignment
                                        // ID; any other material is matched by its variant ID.
                                        if (TechPosMatzuordnung.IsDirektArtikel)
                                        {
                                            foreach (MaterialPosition material in ag.MaterialCollection)
                                            {
                                                if (material.MatZuOrdnungID == TechPosMatZuordnungID)
                                                {
                                                    ag.MaterialCollection.Remove(material, true);
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (MaterialPosition material in ag.MaterialCollection)
                                            {
                                                if (material.VariantenID == this.KomponentenID)
                                                {
                                                    ag.MaterialCollection.Remove(material, true);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (Typ == FapTyp.Maschine || Typ == FapTyp.Maschinenpool ||
                                        Typ == FapTyp.Werkzeug || Typ == FapTyp.Arbeitskraft ||
                                        Typ == FapTyp.Arbeitskraftpool || Typ == FapTyp.Arbeitskraftgruppe)
                                    {
                                        // Resource positions are matched by the ressource ID
                                        // against KomponentenID.
                                        foreach (
                                            EigenleistungRessourcen eigenleistungRessource in
                                                ag.Arbeitsgang.Eigenleistung.Ressourcen)
                                        {
                                            if (eigenleistungRessource.Ressource.ID == this.KomponentenID)
                                            {
                                                ag.Arbeitsgang.Eigenleistung.RemoveEigenleistungRessource(
                                                    eigenleistungRessource);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                        throw new ApplicationException(
                                            Sprachtools.Translate(
                                                "Unbekannter Typ in einer Unterfertigungsauftragposition."));
                                }
                            }

                            // Commits the archive or delete together with the technology changes.
                            // An unknown type throws above and is rolled back.
                            dbConn.Commit_OBSOLETE();
                        }
                        catch (Exception)
                        {
                            // The rollback undoes this position's database changes. The outer
                            // handler then wraps the error with the delete message.
                            dbConn.Rollback_OBSOLETE();
                            throw;
                        }
                    }

                    // This runs for new and existing deleted positions alike, and also for
                    // archived ones, which are then saved again below.
                    if (OberPosition != null)
                        OberPosition.UnterPositionen.Remove(this);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der AuftragsPosition! {0}", ex.Message), ex);
                }
            }

            if (!FwkGeng)
            {
                // An archived hidden position with a saved deletion record only updates its
                // quantities and skips the row write and its children.
                if (this.IsHidden && this.GelöschteFAPDaten.ID > 0)
                {
                    if (!this.IsNew)
                        SaveMengen();

                    return;
                }
                try
                {
                    // The row is written only when Modified, but the children below are visited
                    // either way.
                    if (this.Modified)
                    {
                        Parameter OberPosId;
                        if (this.OberPosition == null)
                        {
                            // Top-level positions store a database NULL as OberPositionID.
                            OberPosId = new Parameter("OberPositionID", null);
                        }
                        else
                        {
                            OberPosId = new Parameter("OberPositionID", this.OberPosition.ID);
                        }

                        Parameter GelöschteFapId;
                        if (this.GelöschteFAPDaten == null)
                        {
                            GelöschteFapId = new Parameter("fapGeloeschtID", null);
                        }
                        else
                        {
                            // The deletion record is saved first so its ID exists for
                            // fapGeloeschtID.
                            this.GelöschteFAPDaten.Save();
                            GelöschteFapId = new Parameter("fapGeloeschtID", this.GelöschteFAPDaten.ID);
                        }

                        // The archive flag is stored as 0 or 1.
                        int Archiv = this.bArchiv ? 1 : 0;

                        // Each quantity or time is stored as a value column plus a unit column. A
                        // missing target quantity without scrap is stored as 0 with a null unit.
                        var par = new Parameter[] {
                            new Parameter("AuftragID", FEAID), new Parameter("eTyp", this.Typ), 
                            new Parameter("eStatus", Status.ID), new Parameter("bArchiv", Archiv), 
                            new Parameter("fixeKosten", FixeKosten), new Parameter("fpMengeAGSoll", SollAgDurchläufe), 
                            new Parameter("fpIstMenge", this.IstMenge.Wert),new Parameter("fpIstMengeWE", this.IstMenge.AktEinheit), 
                            new Parameter("fpSollMenge", this.SollGesamtmenge.Wert),new Parameter("fpSollMengeWE", this.SollGesamtmenge.AktEinheit), 
                            new Parameter("fpSollMengeOhneAusschuss", (fpSollMengeOhneGeplantenAusschuss != null)? fpSollMengeOhneGeplantenAusschuss.Wert : 0), 
                            new Parameter("fpSollMengeOhneAusschussWE", fpSollMengeOhneGeplantenAusschuss?.AktEinheit), 
                            new Parameter("fpNacharbeit", this.Nacharbeit.Wert),new Parameter("fpNacharbeitWE", this.Nacharbeit.AktEinheit), 
                            new Parameter("fpAusschuss", this.IstAusschuss.Wert),new Parameter("fpAusschussWE", this.IstAusschuss.AktEinheit),
                            new Parameter("fpMehrarbeit", this.IstMehrmenge.Wert),new Parameter("fpMehrarbeitWE", this.IstMehrmenge.AktEinheit),
                            new Parameter("fpSollZeit", this.SollzeitTWP.Wert),new Parameter("fpSollzeitWE", this.SollzeitTWP.AktEinheit),
                            new Parameter("fpIstZeit", this.IstzeitTWP.Wert),new Parameter("fpIstZeitWE", this.IstzeitTWP.AktEinheit),
                            new Parameter("fpSollzeitMaschine", this.SollzeitTMP.Wert),new Parameter("fpSollzeitMaschineWE", this.SollzeitTMP.AktEinheit),
                            new Parameter("fpIstzeitMaschine", this.IstzeitTMP.Wert),new Parameter("fpIstzeitMaschineWE", this.IstzeitTMP.AktEinheit),
                            new Parameter("fpRuestzeitIst", this.IstzeitTS.Wert),new Parameter("fpRuestzeitIstWE", this.IstzeitTS.AktEinheit),
                            new Parameter("fpRuestzeitSoll", this.SollzeitTS.Wert),new Parameter("fpRuestzeitSollWE", this.SollzeitTS.AktEinheit),
                            new Parameter("fpSollKosten", this.SollKosten), new Parameter("fpIstKosten", this.IstKosten),
                            new Parameter("fpMengeEF", this.SollMengeEF.Wert),new Parameter("fpMengeEFWE", this.SollMengeEF.AktEinheit),
                            new Parameter("fpMengeFF", this.SollMengeFF.Wert),new Parameter("fpMengeFFWE", this.SollMengeFF.AktEinheit),
                            new Parameter("fpMengeLager", this.SollMengeLager.Wert),new Parameter("fpMengeLagerWE", this.SollMengeLager.AktEinheit),
                            new Parameter("fpEingelagert", this.Eingelagert.Wert),new Parameter("fpEingelagertWE", this.Eingelagert.AktEinheit),
                            new Parameter("fpEntnahme", this.Entnahme.Wert),new Parameter("fpEntnahmeWE", this.Entnahme.AktEinheit),
                            new Parameter("fpSeriennrMenge", this.SeriennrMenge.Wert),new Parameter("fpSeriennrMengeWE", this.SeriennrMenge.AktEinheit),
                            new Parameter("aPositionsNummer", this.aPositionsNummer), new Parameter("KomponentenID", this.komponentenID),
                            new Parameter("dateBestellung", this.Bestelldatum), new Parameter("LagerplatzID", DbConnection.NullsafeInt(this.lagerPlatzID)),
                            new Parameter("TechPosID", DbConnection.NullsafeInt(this.TechPosID)), new Parameter("LieferantenID", DbConnection.NullsafeInt(this.LieferantenID)), new Parameter("TechPosMatID", this.TechPosMatZuordnungID),
                            new Parameter("bFremdleistungAbgeschlossen", this.FLAbgeschloßen), new Parameter("fpFortschritt", this.FortschrittAnarbeitung), OberPosId, GelöschteFapId
                        };


                        // The insert returns the new ID. It must exist before the children below
                        // are saved, because they receive this.ID as their OberPositionID.
                        if (this.IsNew)
                        {
                            ID = dbConn.InsertValues_ID("Fertigungsauftragsposition", par);
                        }
                        else
                        {
                            dbConn.UpdateValues("Fertigungsauftragsposition", "PositionID = " + ID.ToString(), par);
                        }

                        // A new row locker is created after each write so that later lock checks
                        // start from the row just written.
                        this.rowVersionInfo = this.CreateDataRowLocker();

                        this.IsNew = false;
                        this.Modified = false;
                    }
                    // A deleted child whose OberPosition is this position removes itself from this
                    // list during its save. The index is stepped back so that the next entry,
                    // shifted down by one, is not skipped.
                    for (int refI = 0; refI < this.UnterPositionen.Count; refI++)
                    {
                        FertigungsauftragPosition unterPosition = this.UnterPositionen[refI];
                        if (unterPosition.Deleted)
                            refI--;
                        // Children are saved with technology removal on, and this.ID is passed as
                        // their parent ID.
                        unterPosition.Save(FEAID, true, false, this.ID);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the write path comes back as a ZephirException carrying only
                    // the original message. Rows already written are not rolled back here.
                    throw new ZephirException(Sprachtools.Translate("Fehler beim Speichern der Auftragsposition: {0}", ex.Message));
                }
            }
        }


        /// <summary>
        /// Diese Funktion sichert das Bestelldatum. Notwendig für den Pps-Bestellviewer.
        /// </summary>
        public void SaveBestelldatum()
        {
            // Only dateBestellung is written, regardless of Modified. Other pending changes to the
            // position stay unsaved.
            Parameter[] par = { new Parameter("dateBestellung", this.Bestelldatum) };
            try
            {
                this.dbConn.UpdateValues("fertigungsauftragsposition", "PositionID=" + ID.ToString(), par);
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Sichern des Bestelldatums:\n{0}", e.Message));
            }
        }
    }

}
