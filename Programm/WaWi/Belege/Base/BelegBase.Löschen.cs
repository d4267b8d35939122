/*
 * Deletes a document together with its positions, header row, delivery addresses, DMS links and
 * stock history entries, and offers helpers for releasing the object, due-date calculation, DMS
 * and e-invoice lookups, and navigation to predecessor and follow-up documents and delivery
 * addresses. Delete runs its guard checks before opening a transaction. It then does the database
 * work inside that transaction and commits before the remaining cleanup. If the deletion does not
 * complete, it reloads the document. Several steps read data through the positions before they are
 * deleted, because the later steps need it once the rows are gone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Zahlungsbedingungen;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Belege.Zugferd;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Wawi;

namespace WaWi.Belege.Base {
    public abstract partial class BelegBase : BelegExt, IBeleg, IDatensatzExt, IDatensatz, IDatabaseRow, ILockableDatensatz2, ILockableDatensatz, ILagerbewegung, IDisposable {
        /// <summary>
        /// Both flags are passed unchanged to every article position's Delete. The guards run in a
        /// fixed order before any transaction is opened, so a rejected call changes nothing in the
        /// database.
        /// </summary>
        public void Delete(bool Bestandzurücksetzen, bool IgnorePPSconstraints) {
            if (deleted)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Beleg bereits gelöscht!"));

            if (verbucht)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Gebuchte Belege dürfen nicht gelöscht werden!"));

            if (Bezahlt)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Bezahlte Belege dürfen nicht gelöscht werden!"));

            if (Abgeschlossen && BelegTypen.IstRechnungsbeleg(BelegTyp))
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Abgeschlossene Rechnungen dürfen nicht gelöscht werden!"));

            if (ExistierenSchlussoderTeilschlussrechnungen())
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Stornierungen oder Abschlagsrechnungen mit bereits vorhandenen Teilschluss- oder  Schlussrechnungen dürfen nicht gelöscht werden!"));

            // Without the delete right for purchase or sales documents, the document is only saved
            // and the method returns normally: no exception is raised, and deleted stays false.
            if (!User.Current.RollePermission(BelegTypen.IstEinkaufbeleg(belegTyp) ? Rolle.WaWi_Einkauf_Belege : Rolle.WaWi_Verkauf_Belege, RolleAccess.Delete)) {
                Save();
                return;
            }

            // The catalog IDs are collected before the positions disappear, because
            // UpdateEKVK_Timestamp needs them after the rows are deleted.
            if (BelegTypen.IstRechnungsbeleg(belegTyp)) {
                // die Kataloge passend zu den Bestellungen sammeln, die zu Rechnungsbelege gehören
                LfKatIDs.TryAddRange(Lieferantenkatalog.PrepareEKVK_Timestamp(this, BsArtIDs));
            }

            // Starting with the dummy means the catch blocks can always call Rollback, even when
            // BeginTransaction_OBSOLETE itself throws.
            IDbTransaction _trans = DummyTransaction.Instance;

            try {
                _trans = dbConn.BeginTransaction_OBSOLETE();
                // This query reaches the predecessor documents through this document's positions,
                // so it must run before the positions are deleted. The IDs are checked again after
                // the commit.
                var vorgängerbelegIDs = dbConn.getSingleColumn_Int32("SELECT DISTINCT vap.BelegID FROM einkaufartikelpositionen eap JOIN einkaufartikelpositionen vap ON vap.EinkaufArtikelPositionenID=eap.VorgaengerPositionID" +
                        $" WHERE eap.BelegID={ID}");

                Laufnummer.LöscheNummer(GetNummernBez(), belegnummer);

                var nabCount = HauptbelegeIDs.Count;
                // Cleared while the deletion runs and set again only after it has succeeded.
                neuladen = false;
                var dict = new Dictionary<int, BelegBase>();
                // Collects each predecessor order (Auftrag) or purchase order (Bestellung) once,
                // keyed by BelegID, even when several positions point to it. It reads
                // VorgängerPosition, so it must run before the positions are deleted.
                foreach (var pos in ArtikelPositionen) {
                    if (pos.VorgängerPosition != null && pos.VorgängerPosition.Beleg is BelegBase) {
                        if (pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Auftrag || pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Bestellung) {
                            if (!dict.ContainsKey(pos.VorgängerPosition.BelegID))
                                dict.Add(pos.VorgängerPosition.BelegID, pos.VorgängerPosition.Beleg as BelegBase);
                        }
                    }
                }

                // Iterates a copy, so that positions removed during the loop do not disturb the
                // enumeration.
                foreach (var pos in Positionen.ToCloneArray()) {
                    if (pos is IArtikelPosition apos) {
                        // A position that already has a follow-up aborts the whole deletion: the
                        // constraint catch below rolls back and reports the follow-up message.
                        if (apos.HatFolgeposition)
                            throw new ZephirConstraintException();

                        // Subpositions are skipped by this loop and are not deleted here directly.
                        if (apos.PositionsTyp != PositionsTyp.Unterposition)
                            apos.Delete(Bestandzurücksetzen, true, IgnorePPSconstraints);
                    }
                    else if (pos is BestellungTextPosition bstepos) {
                        bstepos.Delete();
                    }
                    else {
                        pos.Delete();
                    }
                }

                // For each collected predecessor, edit mode is entered only if it was not already
                // active, and it is left only if this loop entered it. The delivery deadline is
                // then recalculated, the confirmation is cleared, and just the due-date and
                // confirmation fields are quick-saved.
                foreach (BelegBase bela in dict.Values) {
                    var @edit = false;
                    if (!bela.Editiermodus) {
                        bela.SetTempEditiermodus(bela, true);
                        edit = true;
                    }

                    bela.NeueLieferfristBerechnen();

                    bela.Bestätigt = false;
                    bela.QuickSave(QuickSaveEnumBeleg.dateFaellig | QuickSaveEnumBeleg.Bestätigt);

                    if (edit) {
                        bela.LeaveEditmode(false);
                    }
                }
                // For contracts only a notice is shown; the header row, addresses, DMS links and
                // history are not touched in this branch.
                if (BelegTyp == BelegTyp.VerkaufVertrag || belegTyp == BelegTyp.EinkaufVertrag) {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die Vertragszuordnung wurde entfernt."), Sprachtools.S_Hinweis, null, null, null, MessageOutput.MessageBox);
                }
                else {
                    StringBuilder builder = new StringBuilder();

                    // Builds one delete statement for this document's delivery addresses, leaving
                    // out the tenant's own address. For example, IDs 5 and 9 give "5,9,", and the
                    // trailing comma becomes ')'. Other database types throw, and the general
                    // catch rolls back and rethrows.
                    if (dbConn.DbType == DB_TYPE.MySQL) {
                        using (var reader = dbConn.getResultReaderEx("SELECT AnschriftID FROM bestellunglieferanschriften" + $" WHERE BelegID={belegID} AND AnschriftID<>{Mandant.Current.AnschriftID}")) {
                            while (reader.Read())
                                builder.Append(reader[0]).Append(',');

                            if (builder.Length > 0) {
                                builder.Insert(0, "DELETE IGNORE FROM anschrift WHERE AnschriftID IN(");
                                builder[builder.Length - 1] = ')';
                            }
                        }
                    }
                    else
                        throw new InvalidCastException("Bitte die Methode (BelegBase::Delete) für den aktuellen DB-Treiber erweitern.");

                    // The header row is deleted before the pool check below, so the count of
                    // remaining headers no longer includes this document.
                    dbConn.nonquery("DELETE FROM einkaufbeleg WHERE BelegID=" + belegID);

                    var dmsVerweise = new Dictionary<DmsOrdnerEnum, List<int>>();
                    if (verbucht) {
                        var buchungID = LadeBuchungID();
                        dmsVerweise.Add(DmsOrdnerEnum.Standardbuchung, new List<int> { buchungID });
                    }
                    Daten.Wawi.VerweisManager.Instanz.EcoDmsLadeundLöscheDokumente(DmsOrdnerEnum.Belege, belegID, dmsVerweise);

                    // The number goes into the pool only if it is neither pooled yet nor used by
                    // another header of the same type, and only for these four types. For example,
                    // a deleted Eingangsrechnung whose number appears in neither table gets one
                    // pool row with its document date.
                    var poolAnzahl = dbConn.getSingleColumn_Int32("SELECT COUNT(*) FROM  belegnummern_pool WHERE BelegTyp=" + (int)belegTyp + " AND Belegnummer =" + belegnummer);
                    var belegAnzahl = dbConn.getSingleColumn_Int32("SELECT COUNT(*) FROM  einkaufbeleg WHERE BelegTyp=" + (int)belegTyp + " AND Belegnummer =" + belegnummer);
                    if (poolAnzahl != null && poolAnzahl[0] < 1 && belegAnzahl != null && belegAnzahl[0] < 1) {
                        if (belegTyp == BelegTyp.Eingangsrechnung || belegTyp == BelegTyp.EingangRechnungStorno || belegTyp == BelegTyp.VerkaufGutschriftReparaturKaufmann || belegTyp == BelegTyp.VerkaufRechnungKstorno) {
                            dbConn.InsertValues("belegnummern_pool", new Parameter[] {
                                new Parameter("Belegnummer", belegnummer),
                                new Parameter("Belegtyp", (int)belegTyp),
                                new Parameter("DateAusgang", BelegDatum)
                            });
                        }
                    }

                    // The address statement built earlier runs only now, after the header row is
                    // gone.
                    if (builder.Length > 0)
                        dbConn.nonquery(builder.ToString());

                    anschrift?.Delete();

                    // The identifier is the type's short code, a space and the number. The
                    // matching 'Lagerpflege' history rows are detached from the record and get
                    // this identifier prefixed to aWert, so they still name the document after it
                    // is gone.
                    var kennung = BelegeToolkit.BelegTypKurzzeichen(belegTyp) + " " + belegnummer;
                    dbConn.nonquery("UPDATE history SET DatensatzID=NULL,aWert=CONCAT(" + DbTools.ValueToDBValue(kennung) + ",' ',aWert) WHERE eHistoryModul = " + history.HistoryModul.ID +
                                    " AND DatensatzID = " + belegID + " AND eStatus=4 AND aFeld='Lagerpflege'");
                    history.Delete(kennung);

                    // Uses the catalog IDs collected before the positions were deleted.
                    if (BelegTypen.IstRechnungsbeleg(belegTyp))
                        Lieferantenkatalog.UpdateEKVK_Timestamp(dbConn, belegTyp, LfKatIDs, BsArtIDs);
                }

                user.DeleteNutzereinstellung(User.Konditionsartikel + ID);

                // Everything after the commit runs outside the transaction.
                _trans.Commit();

                try {
                    // A hidden payment term attached to this document is removed. Constraint and
                    // application exceptions are swallowed, so a term that is still in use does
                    // not make the deletion fail.
                    if (zahlungsbedingung != null) {
                        if (zahlungsbedingung.Hidden)
                            zahlungsbedingung.Delete();
                    }
                }
                catch (ZephirConstraintException) {
                }
                catch (ApplicationException) {
                }

                // Uses the predecessor IDs read before the positions were deleted.
                VorgängerBelegeAufKomplettPrüfen(vorgängerbelegIDs);

                // These flags are set only after every step has succeeded; the finally block
                // depends on deleted.
                neuladen = true;
                deleted = true;
                modified = false;
            }
            catch (ZephirIllegalOperationException) {
                _trans.Rollback();
                throw; //Nicht in den catch (Exception) ApplicationException-Block reinlaufen
            }
            catch (ZephirConstraintException) {
                // Any constraint failure, including a position with a follow-up, is reported with
                // this fixed message, whatever the original cause.
                _trans.Rollback();
                throw new ApplicationException(Sprachtools.Translate("Der Beleg konnte nicht gelöscht werden, da bereits Folgebelege oder Zuordnungen zu Verträgen, Fertigungsaufträgen oder Postbucheinträgen existieren."));
            }
            catch (Exception ex) {
                _trans.Rollback();
                // Other exceptions are rethrown as ApplicationException carrying only the original
                // message.
                throw new ApplicationException(ex.Message);
            }
            finally {
                // After a failed or rolled-back deletion, the document is reloaded so that its
                // in-memory state matches the database again.
                if (!deleted)
                    Reload();
            }
        }

        public void Dispose() {
            // Benötigt um LockableDatensatz2 freizugeben/unlocking der datensätze und unlocking von Hauptbelegen/datenzreihen wenn close gedrückt wird im formular
            try {
                Trace.WriteLine("DISPOSE " + TRACE_Kennung(), "><<°>");

                // Only writes a trace line when locked main documents are still listed with the
                // controller; nothing is thrown here.
                if (gesperrteHauptBelege.Count > 0 &&
                     BelegID_Abgleich_Inklusion(gesperrteHauptBelege.Keys, belegController.GesperrteHauptBelegeIDs_List).Count > 0)
                    Trace.WriteLine("DISPOSE MIT GESPERRTEN HAUPTBELEGEN!!!", "><<°>");

                gesperrteHauptBelege.Clear();

                positionen?.Clear();

                hauptBelege?.Clear();

                disposed = true;
                // The disposed flag is set before the controller is detached. Any exception during
                // disposal is swallowed, so Dispose never throws.
                _RemoveBelegController_();
            }
            catch {
                ;
            }
        }

        /// <summary>
        /// Returns an empty list when ecoDMS is not configured. Otherwise it loads the documents
        /// linked to this record that have no FolgeDmsID.
        /// </summary>
        public List<IEcoDmsDokument> EcodmsDokumenteLaden() {
            var dokumente = new List<IEcoDmsDokument>();
            if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt) {
                dokumente = EcoDmsDokument.DokumenteLaden($"WHERE eTabellenname = {DmsOrdnerEnum.Belege.ID} AND DatensatzID = {ID} AND FolgeDmsID IS NULL");
            }
            return dokumente;
        }


        /// <summary>
        /// Looks for a DMS entry of this document with the exported file name, adding ".pdf" when
        /// it is missing; for example "R_100" is searched as "R_100.pdf". A null or empty count
        /// result yields false.
        /// </summary>
        public bool ERechnungenvorhanden() {
            var ret = false;

            var name = ZugferdXMLExport.DateinamenAusgeben(this);
            if (!name.EndsWith(".pdf"))
                name += ".pdf";
            var sqlEcodms = $"SELECT COUNT(*) FROM ecodmsdokumente WHERE eTabellenname = {DmsOrdnerEnum.Belege.ID} AND DatensatzID =" + ID + " AND aDateiname = " + DbTools.ValueToDBValue(name);
            var tmpEcodms = dbConn.getSingleColumn_Int32(sqlEcodms);
            if (tmpEcodms != null) {
                if (tmpEcodms.Count > 0) {
                    ret = tmpEcodms[0] > 0;
                }
            }


            return ret;
        }

        /// <summary>
        /// Prüft auf bereits vorhandene TEilschlussrechnungen oder Schlussrechnungen
        /// oder Stornierungen
        /// </summary>
        /// <returns></returns>
        public bool ExistierenSchlussoderTeilschlussrechnungen() {
            // Only GAEB documents that are final invoices or cancellations are checked, and only
            // against the first main document ID. Any non-null result from ABRUndStornobelege
            // counts as existing.
            if (IstGaebBeleg) {
                if (TypSchlüssel == TypSchlüssel.Schlussrechnung || WindowsControlLibrary.Belege.BelegTypen.IstStornobeleg(this.BelegTyp)) {
                    int[] hbIDs = Belegdruck.GetHautbelegIDs(this);
                    if (hbIDs != null && hbIDs.Length > 0) {
                        ZephirDataTable dataTab;
                        if (GaebSupport.ABRUndStornobelege(this.ID, BelegDatum, hbIDs[0], out dataTab,
                            0.ToString(), 0.ToString(), true, false, true, true, false) != null)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For Auftrag and Bestellung, a non-zero company value wins even if it is negative, while
        /// the setup value is used only if it is positive. Otherwise the offset is 0. For example,
        /// company 0 and setup 14 give BelegDatum plus 14 days. Both types also continue into the
        /// final else branch.
        /// </summary>
        public void FälligkeitsDatumBerechnen() {
            if (belegTyp == BelegTyp.Auftrag) {
                var frist = 0;//Fallback
                if (firma != null && firma.AuftragsbestätigungsfristTage != 0)
                    frist = firma.AuftragsbestätigungsfristTage;
                else if (Wawieinrichtung.Auftragsbestätigungsfrist > 0)
                    frist = Wawieinrichtung.Auftragsbestätigungsfrist;
                FälligkeitsDatum2 = BelegDatum.AddDays(frist);//Technischer Fälligkeitstermin
            }
            else if (belegTyp == BelegTyp.Bestellung) {
                var frist = 0;//Fallback
                if (firma != null && firma.AuftragsbestätigungsfristTage != 0)
                    frist = firma.AuftragsbestätigungsfristTage;
                else if (Wawieinrichtung.BestellBestätigungsFrist > 0) {
                    frist = Wawieinrichtung.BestellBestätigungsFrist;
                }
                FälligkeitsDatum2 = BelegDatum.AddDays(frist);//Technischer Fälligkeitstermin
            }

            if (belegTyp == BelegTyp.Angebot) {
                var frist = 0;//Fallback
                if (firma != null && firma.AngebotsfristTage != 0)
                    frist = firma.AngebotsfristTage;
                else if (Wawieinrichtung.Angebotsfrist > 0)
                    frist = Wawieinrichtung.Angebotsfrist;
                // An offer uses the same company-first rule for its validity date. The follow-up
                // date is set only if the setup defines one.
                FälligkeitsDatum = BelegDatum.AddDays(frist);
                var frist2 = 0;//Nie Fallback einlegen, da normalerweise nichts mit Nachfasstermin festgelegt ist.
                if (Wawieinrichtung.Angebotswiedervorlagefrist > 0) {
                    frist2 = Wawieinrichtung.Angebotswiedervorlagefrist;
                    FälligkeitsDatum2 = BelegDatum.AddDays(frist2);
                }
            }

            else if (belegTyp == BelegTyp.Preisanfrage) {
                var frist = 0;//Fallback
                if (firma != null && firma.AngebotsfristTage != 0)
                    frist = firma.AngebotsfristTage;
                else if (Wawieinrichtung.PreisanfrageBestätigungsFrist > 0)
                    frist = Wawieinrichtung.PreisanfrageBestätigungsFrist;
                FälligkeitsDatum = BelegDatum.AddDays(frist);

                // Set only for a new record, counting from today rather than from BelegDatum, and
                // written to the field directly instead of the property.
                if (isnew == true && Wawieinrichtung.Preisanfragewiedervorlagefrist > 0) {// einmalig setzen
                    fälligkeitsDatum2 = new ZephirDate(DateTime.Now.Date).AddDays(Wawieinrichtung.Preisanfragewiedervorlagefrist);
                }


            }
            else {
                // For invoice types with payment terms, the due date comes from the net days,
                // fixed dates and next-month flag. The next branch is reached for its two types
                // only when they are not invoice types.
                if (BelegTypen.IstRechnungsbeleg(belegTyp) && zahlungsbedingung != null)
                    FälligkeitsDatum = Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, zahlungsbedingung.NettoTage, zahlungsbedingung.FixeTermine, zahlungsbedingung.Folgemonat);
                else if ((belegTyp == BelegTyp.VerkaufRechnungKstorno || belegTyp == BelegTyp.VerkaufGutschriftReparaturKaufmann) && zahlungsbedingung != null) {
                    FälligkeitsDatum = Zahlungsbedingung.Fälligkeitsdatumausrechnen(BelegDatum, zahlungsbedingung.NettoTage, zahlungsbedingung.FixeTermine, zahlungsbedingung.Folgemonat);
                }
                else {
                    // Order of preference: the company's delivery days, then the storage period
                    // (only if stock receipts are created), then the purchase delivery period,
                    // then 0.
                    if (belegTyp == BelegTyp.Bestellung) {
                        var frist = 0;//1. Fallback
                        if (firma != null && firma.LieferfristTage != 0)
                            frist = firma.LieferfristTage;
                        else if (Wawieinrichtung.Einlagerungsfrist > 0 && EinlagerungErzeugen)
                            frist = Wawieinrichtung.Einlagerungsfrist;
                        else if (Wawieinrichtung.EKLieferfrist > 0)
                            frist = Wawieinrichtung.EKLieferfrist;
                        FälligkeitsDatum = BelegDatum.AddDays(frist);
                    }
                    else {
                        // Storage transfers, inventories and call-off orders keep their current
                        // due date. Without a company, the due date is BelegDatum itself.
                        if (belegTyp != BelegTyp.LagerumbuchungsBeleg && belegTyp != BelegTyp.InventurBeleg && belegTyp != BelegTyp.AbrufBestellung) {
                            if (firma != null)
                                FälligkeitsDatum = BelegDatum.AddDays(firma.LieferfristTage == 0 ? Wawieinrichtung.Lieferfrist : firma.LieferfristTage);
                            else
                                FälligkeitsDatum = BelegDatum;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Ermittelt die BelegIDs der Vorgängerbelege zu den verwendeten Belegpositionen.
        /// </summary>
        /// <returns>IDs der verknüpften Belege</returns>
        internal Dictionary<int, object> FindeVerknüpfteBelegIDs(bool NurGeladene) {
            // The dictionary is used as a set of IDs, and every value is null. When NurGeladene is
            // true nothing is added, so the result is empty. Zero IDs are skipped.
            int test;
            var evtll = !NurGeladene;
            var dict = new Dictionary<int, object>();
            foreach (IArtikelPosition artpos in ArtikelPositionen) {
                if (evtll) {
                    test = artpos.VorgängerBelegID;
                    if (test != 0) {
                        if (!dict.ContainsKey(test))
                            dict.Add(test, null);
                    }
                }

                //Beleg durchsnchuefeln, ob es folgematerial für diesen Geöff Beleg gibt
                if (artpos is FolgeArtikelPosition) {
                    var fap = artpos as FolgeArtikelPosition;
                    if (evtll) {
                        // For follow-up positions, the referenced order's ID is added as well.
                        test = fap.BestellungID;
                        if (test != 0) {
                            if (!dict.ContainsKey(test))
                                dict.Add(test, null);
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Versucht Belegdaten auf Ursprungszustand zurückzusetzen, 
        /// wieder einschliesslich ids z.b. von positionen oder anschriften oder sonstigen datensätzen.
        /// </summary>
        internal void FixIt_after_Rollback() {
            // The order matters: the document is removed from the controller, its positions are
            // resynced, and then the header is reloaded from the database.
            belegController.Entferne_Belege(belegID);
            Sync_Belegpositionen_Intern();
            LadeBelegkopf(false, false);
        }

        public List<int> FolgebelegeAusgeben() {
            // Returns the documents whose positions refer back to a position of this document
            // through BestellungArtikelPositionenID.
            return dbConn.getSingleColumn_Int32("SELECT DISTINCT eb.BelegID FROM bestellungartikelpositionen bap JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID" +
                                                $" AND bap.bestellungID={ID}" +
                                                " JOIN einkaufbeleg eb ON eb.BelegID=eap.BelegID");
        }

        public Dictionary<BelegTyp, Dictionary<int, int>> FolgebelegeAusgebenAbhängigVomTyp() {
            var dict = new Dictionary<BelegTyp, Dictionary<int, int>>();

            // GetHashCode on these enum values gives their integer codes, so only call-off orders,
            // receipts, incoming invoices and incoming statements are returned.
            var reader = dbConn.getResultReaderEx($"SELECT Distinct eb.BelegID, eb.BelegTyp, eb.BelegNummer FROM bestellungartikelpositionen bap JOIN einkaufartikelpositionen eap" +
                                                  " ON eap.BestellungArtikelPositionenID = bap.BestellungArtikelPositionenID" +
                                                  $" AND bap.bestellungid = {ID} JOIN einkaufbeleg eb ON eb.belegid = eap.belegid WHERE eb.BelegTyp IN ({BelegTyp.AbrufBestellung.GetHashCode()},{BelegTyp.LieferscheinErhalt.GetHashCode()},{BelegTyp.Eingangsrechnung.GetHashCode()},{BelegTyp.EingangAbrechnung.GetHashCode()})");
            try {
                while (reader.Read()) {
                    var ID = reader.GetInt32("BelegID");
                    var BelegNummer = reader.GetInt32("BelegNummer");
                    var typ = (BelegTyp)reader.GetInt32("BelegTyp");

                    // Groups the results by type, with each inner dictionary mapping a BelegID to
                    // its number. Repeated IDs within a type are ignored.
                    var innerDict = new Dictionary<int, int>();
                    innerDict.Add(ID, BelegNummer);

                    if (!dict.ContainsKey(typ))
                        dict.Add(typ, innerDict);
                    else {
                        var existIDs = dict[typ];
                        if (!existIDs.ContainsKey(ID))
                            existIDs.Add(ID, BelegNummer);
                    }
                }
            }
            finally {
                // The reader is disposed even if reading fails.
                reader?.Dispose();
            }

            return dict;
        }

        public void ForceLeaveEditmode_DIRTY_() {
            rowLocker.ForceLeaveEditmode_DIRTY_();
        }

        public BasisArtikelPosition GetBasisArtikelPositionByID(int ArtikelPositionID) {
            // The collection is loaded before the lookup. The result is null when the found
            // position is not a BasisArtikelPosition.
            GetArtikelCollection();
            return artikelPositionen.GetByID(ArtikelPositionID, true) as BasisArtikelPosition;
        }

        public Bewegungsobjekt GetBewegungsObjekt(Bewegungsbereich bereich) {
            // A null area defaults to Wawi; the sequence value passed is always 0.
            if (bereich == null)
                bereich = Bewegungsbereich.Wawi;

            return new Bewegungsobjekt(belegTyp.ToString(), belegnummer.ToString(), belegID, 0, bereich);
        }

        public Lieferanschrift GetDefaultLieferanschrift() {
            Lieferanschrift l;
            try {
                // Any exception from the lookup is treated as "not found".
                l = GetLieferanschriftFromID(DefaultLieferanschriftID);
            }
            catch {
                l = null;
            }

            if (l == null) {
                if (Lieferanschriften.Count > 0)
                    l = Lieferanschriften[0];

                // When no address is known yet, document-dependent values are loaded from the
                // first position only, since every path through the loop breaks after it, and the
                // first address is then read.
                if (l == null && positionen.Count > 0) {
                    foreach (IArtikelPosition position in positionen) {
                        if (position is FolgeArtikelPosition) {
                            (position as FolgeArtikelPosition).BestellungsPosition.BelegAbhängigeWerteLaden(this);
                            break;
                        }

                        if ((position is BasisArtikelPosition) == false)
                            break;

                        (position as BasisArtikelPosition).BelegAbhängigeWerteLaden(this);
                        break;
                    }
                    l = Lieferanschriften[0];
                }

            }

            return l;
        }

        public FolgeArtikelPosition GetFolgeArtikelPositionByID(int ArtikelPositionID) {
            GetArtikelCollection();
            return artikelPositionen.GetByID(ArtikelPositionID, false) as FolgeArtikelPosition;
        }

        public IBeleg GetGesperrtenBeleg(int BelegID) {
            // Returns a document only for IDs in this document's locked main documents; otherwise
            // null.
            if (belegController != null && gesperrteHauptBelege.ContainsKey(BelegID))
                return belegController.Lade_Beleg(BelegID, false);

            return null;
        }
        public Lieferanschrift GetLieferanschriftFromID(int LieferanschriftID) {
            // ID 0 returns null. Any other ID that is not among the known addresses yields a new
            // Lieferanschrift for this document, so a non-zero ID never returns null here.
            if (LieferanschriftID == 0)
                return null;

            foreach (Lieferanschrift _anschrift in Lieferanschriften) {
                if (_anschrift.ID == LieferanschriftID)
                    return _anschrift;
            }

            return new Lieferanschrift(this, LieferanschriftID);
        }
    }
}
