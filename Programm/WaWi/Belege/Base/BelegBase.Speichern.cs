/*
 * Partial BelegBase logic that takes a document (Beleg) into edit mode, writes it back to the
 * einkaufbeleg table and manages its row locker and the related main documents (Hauptbelege).
 * QueryEditmode locks the document through its rowLocker and, on request, locks each main document
 * first, passing one HauptbelegeHelper pool down the nested calls so no document is locked twice.
 * Save and QuickSave require edit mode and the update permission of the matching role. They write
 * inside a transaction and finish with rowLocker.Modify, History.Save and Commit. QuickSave and
 * SetGedruckt take edit mode only for the duration of the write when it is not already held. The
 * SetModified, SetRowLockerToken and SetTempEditiermodus methods keep the row locker, the
 * belegController and the modified flags in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using Daten.Wawi;
using Laufendenummer = WindowsControlLibrary.LaufendeNummern.Laufnummer;

namespace WaWi.Belege.Base
{
    public abstract partial class BelegBase : BelegExt, IBeleg, ILagerbewegung
    {
        /// <summary>
        /// Finds the proforma invoices or outgoing invoices that share order position PosID with
        /// this document, and reports whether all of them are paid and how much has been paid on
        /// them in total. Returns false with IstBezahlt false and GezahlterBetrag 0 when no such
        /// invoice exists.
        /// </summary>
        public bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, int PosID)
        {
            // The lookup runs from a follow-up document to the invoices, so calling it on a
            // proforma invoice is rejected before any query runs.
            if (BelegTypen.IstProformarechnung(belegTyp))
                throw new InvalidOperationException(Sprachtools.Translate("Diese Methode ist nur für Folgebelege gültig, die selbst keine Proformarechnungen sind."));

            string strQuery;

            // A main document reaches the order position through bestellungartikelpositionen by
            // its own ID. A follow-up document first maps its own einkaufartikelpositionen row to
            // the shared BestellungArtikelPositionenID. GROUP BY BelegID yields one row per
            // invoice.
            if (BelegTypen.IstHauptbeleg(belegTyp))
                strQuery = "SELECT pr.fpBezahlt,pr.BelegID AS ID,pr.bBezahlt FROM bestellungartikelpositionen rpos,einkaufartikelpositionen prpos,einkaufbeleg pr WHERE rpos.BestellungID=? AND rpos.BestellungArtikelPositionenID=? AND rpos.BestellungArtikelPositionenID=prpos.BestellungArtikelPositionenID AND (pr.BelegTyp=? OR pr.BelegTyp=?) AND prpos.BelegID=pr.BelegID GROUP by pr.BelegID";
            else
                strQuery = "SELECT pr.fpBezahlt,pr.BelegID AS ID,pr.bBezahlt FROM einkaufartikelpositionen rpos,einkaufartikelpositionen prpos,einkaufbeleg pr WHERE rpos.BelegID=? AND rpos.EinkaufArtikelPositionenID=? AND rpos.BestellungArtikelPositionenID=prpos.BestellungArtikelPositionenID AND (pr.BelegTyp=? OR pr.BelegTyp=?) AND prpos.BelegID=pr.BelegID GROUP by pr.BelegID";

            // The placeholders are positional, so the parameter order must match the "?" order in
            // both queries: document ID, position ID, then the two accepted invoice types.
            using (var dr = dbConn.getResultReaderEx(strQuery, new Parameter("BelegID", ID), new Parameter("ArtikelID", PosID), new Parameter("BelegTyp", BelegTyp.ProformarechnungVK), new Parameter("BelegTyp", BelegTyp.Ausgangsrechnung)))
            {
                // The first row seeds both out values. The loop then only lowers IstBezahlt and
                // adds amounts. For example, rows (paid, 100) and (unpaid, 50) give IstBezahlt
                // false and GezahlterBetrag 150.
                if (dr.Read())
                {
                    //Es gibt mind einen Datensatz, den wir direkt für die Standardbefüllung merken.
                    IstBezahlt = dr.GetBoolean("bBezahlt");
                    GezahlterBetrag = dr.GetNullsafeDecimal("fpBezahlt");

                    //Und dann lesen wir wieter und prüfen je Datensatz auf Bezahlzustände und kumulieren die Bezahlbeträge
                    while (dr.Read())
                    {
                        if (!dr.GetBoolean("bBezahlt"))
                            IstBezahlt = false;

                        GezahlterBetrag += dr.GetNullsafeDecimal("fpBezahlt");
                    }
                    return true;
                }

                IstBezahlt = false;
                GezahlterBetrag = 0;
                return false;
            }
        }

        /// <summary>
        /// Each of these overloads builds a fresh HauptbelegeHelper pool, seeded with the given
        /// already-locked transfer document IDs or with none. It then delegates to the pool-taking
        /// overload, using the row locker's current token when no token is passed.
        /// </summary>
        public bool QueryEditmode()
        {
            var pool = new HauptbelegeHelper(null, this);
            return this.QueryEditmode(true, rowLocker.Token, ref pool);
        }

        public bool QueryEditmode(bool HauptbelegeSperren)
        {
            var pool = new HauptbelegeHelper(null, this);
            return this.QueryEditmode(HauptbelegeSperren, rowLocker.Token, ref pool);
        }

        public bool QueryEditmode(bool HauptbelegeSperren, Token Token)
        {
            var pool = new HauptbelegeHelper(null, this);
            return this.QueryEditmode(HauptbelegeSperren, Token, ref pool);
        }

        public bool QueryEditmode(bool HauptbelegeSperren, Token Token, ReadOnlyCollection<int> GesperrteÜberführungsBelegIDs)
        {
            var pool = new HauptbelegeHelper(GesperrteÜberführungsBelegIDs, this);
            return this.QueryEditmode(HauptbelegeSperren, Token, ref pool);
        }

        /// <summary>
        /// Returns true only when the row locker granted the lock in this call. The ref pool
        /// collects every main document ID locked along the way, so nested calls on main documents
        /// skip IDs that are already locked.
        /// </summary>
        public bool QueryEditmode(bool HauptbelegeSperren, Token Token, ref HauptbelegeHelper gesperrteHauptbelegePool)
        {
            // A disposed document never enters edit mode.
            if (this.disposed) return false;

            // Without a token, the row locker's own token is used, and one is created on first
            // use. The same token is then handed to every main document locked below.
            if (Token == null)
            {
                if (this.rowLocker.Token == null)
                    this.rowLocker.SetToken(new Token());

                Token = this.rowLocker.Token;
            }

            if (HauptbelegeSperren)
            {
                // For return documents, "main document" is decided by IstRetoureHauptbeleg() == 1.
                // For all other types it is decided by the document type.
                if (BelegTypen.IstRetourebeleg(this.belegTyp) ? this.IstRetoureHauptbeleg() == 1 : BelegTypen.IstHauptbeleg(this.belegTyp))
                {
                    try
                    {
                        foreach (int hauptbelegID in this.HauptbelegeIDs_Komplett)
                        {
                            // IDs already locked by the controller, or already in the shared pool,
                            // are skipped, so a main document reached twice is not queried twice.
                            if (this.belegController.HatGesperrtenBeleg(hauptbelegID) || gesperrteHauptbelegePool.ContainsKey(hauptbelegID))
                                continue;

                            // The nested call passes false for HauptbelegeSperren, so the
                            // recursion stops one level down. A lock failure there surfaces as an
                            // ApplicationException wrapping an EditmodeFailedException, which the
                            // catch below unwraps to name the locking user.
                            this.Belegcontroller.Lade_Beleg(hauptbelegID, false).QueryEditmode(false, Token, ref gesperrteHauptbelegePool);
                            this.AddGesperrtenBeleg(hauptbelegID);
                            this.HauptBelege.Add(hauptbelegID);
                            gesperrteHauptbelegePool.Add(hauptbelegID);
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        // Rewraps the nested failure, so the message names this document's number
                        // together with the user who holds the main document.
                        EditmodeFailedException innerException = (EditmodeFailedException)ex.InnerException;
                        throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} kann nicht bearbeitet werden, da ein dazugehöriger Hauptbeleg bereits von {1} bearbeitet wird bzw. gesperrt wurde.", this.VolleNummer, innerException.User.VollName), innerException);
                    }
                }
                else
                {
                    try
                    {
                        // Follow-up branch: each main document is loaded, and it is skipped only
                        // if it is both in edit mode and already listed in this document's own
                        // gesperrteHauptBelege.
                        foreach (int hauptbelegID in this.HauptbelegeIDs_Komplett)
                        {
                            IBeleg hauptbeleg = this.Belegcontroller.Lade_Beleg(hauptbelegID, false);
                            if (hauptbeleg.Editiermodus && this.gesperrteHauptBelege.ContainsKey(hauptbelegID))
                                continue;

                            hauptbeleg.QueryEditmode(false, Token, ref gesperrteHauptbelegePool);
                            this.AddGesperrtenBeleg(hauptbelegID);
                            gesperrteHauptbelegePool.Add(hauptbelegID);
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        EditmodeFailedException innerException = ex.InnerException as EditmodeFailedException;
                        throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} kann nicht bearbeitet werden, da ein dazugehöriger Hauptbeleg bereits von {1} bearbeitet wird bzw. gesperrt wurde.", this.VolleNummer, innerException.User.VollName), innerException);
                    }
                }
            }

            try
            {
                // If this document is already marked as locked and the row locker reports state 1,
                // it switches to temporary edit mode and returns false instead of requesting a new
                // lock.
                if (gesperrteHauptbelegePool.ContainsKey(this.belegID) || belegController.HatGesperrtenBeleg(this.belegID))
                {
                    if (this.rowLocker.CheckEditmode(this.belegID) == 1)
                    {
                        rowLocker.SetTempEditiermodus(true, -1);
                        return false;
                    }
                }
                bool gesperrt = false;
                // Once the lock is granted, the header is reloaded so edits start from current
                // database values. If positions are already in memory, they are resynchronised
                // rather than reloaded.
                if (this.rowLocker.QueryEditmode(Token))
                {
                    bool hatPositionen = this.positionen?.Count > 0;
                    // The first argument is true only when no positions are loaded yet.
                    this.LadeBelegkopf(!hatPositionen, false);
                    if (hatPositionen)
                    {
                        this.FindeVerknüpfteBelegIDs(false);
                        this.Sync_Belegpositionen_Intern();
                    }
                    gesperrt = true;
                }
                // The document is registered as locked even when the row locker did not grant the
                // lock; in that case the method still returns false.
                this.AddGesperrtenBeleg(this.belegID);
                // For invoice types, the supplier catalogue IDs are captured here. Save later
                // extends them and updates their EK/VK timestamps after committing.
                if (BelegTypen.IstRechnungsbeleg(belegTyp))
                    LfKatIDs = Lieferantenkatalog.PrepareEKVK_Timestamp(this, BsArtIDs);

                return gesperrt;
            }
            catch (EditmodeFailedException ex)
            {
                // The EditmodeFailedException is kept as the inner exception, which is what the
                // catch blocks above read when this document is itself locked as a main document.
                throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} kann nicht bearbeitet werden, da er bereits von {1} bearbeitet wird bzw. gesperrt wurde.", this.VolleNummer, ex.User.VollName), ex);
            }
        }

        /// <summary>
        /// Loads the main document and its position through the controller, fills the position's
        /// document-dependent values, and records BestellungID as a main document of this one.
        /// </summary>
        public BasisArtikelPosition QueryHauptBelegPos(int BestellungID, int BestellungsPositionID)
        {
            IBeleg hauptbeleg = this.belegController.Lade_Beleg(BestellungID, false);
            BasisArtikelPosition result = this.belegController.Lade_HauptbelegArtikelPosition(hauptbeleg, BestellungsPositionID);
            result.BelegAbhängigeWerteLaden(hauptbeleg);
            this.AddHauptBeleg(BestellungID);
            return result;
        }

        /// <summary>
        /// Writes only the header fields selected by the flags in Param, directly into
        /// einkaufbeleg. A new document has no row yet, so it goes through a full Save instead.
        /// </summary>
        public void QuickSave(QuickSaveEnumBeleg Param)
        {
            if (this.isnew)
            {
                this.Save();
                return;
            }
            // Set when edit mode was acquired here, so the finally block releases it again. A
            // document that was already in edit mode stays in it.
            var needQueryEditmode = false;
            if (!this.Editiermodus)
            {
                this.QueryEditmode(false);
                if (!this.Editiermodus)
                    throw new ApplicationException(Sprachtools.Translate("Der Beleg kann nicht gespeichert werden, da er nicht im Bearbeitungsmodus ist."));

                needQueryEditmode = true;
            }
            // Without update permission, nothing is written and no error is raised; only an edit
            // mode taken here is released.
            if (!User.Current.RollePermission(BelegTypen.IstEinkaufbeleg(belegTyp) ? Rolle.WaWi_Einkauf_Belege : Rolle.WaWi_Verkauf_Belege, RolleAccess.Update))
            {
                if (needQueryEditmode)
                    LeaveEditmode(false, this);
                return;
            }

            // Starts as the dummy transaction, so the Rollback in the catch block is harmless when
            // the failure happens before a real transaction is opened.
            IDbTransaction tmp = DummyTransaction.Instance;

            try
            {
                var pa = new ParameterArray();
                // Walks the flags from the lowest bit upward, clearing each handled bit and
                // stopping once none are left. For example, 0b101 handles bit 1, skips bit 2,
                // handles bit 4, then stops with bitfield 0 instead of testing the remaining 29
                // bits.
                var bitfield = (uint)Param;
                uint num = 1;

                for (int i = 0; i < 32; i++)
                {
                    if ((num & bitfield) > 0)
                    {
                        switch ((QuickSaveEnumBeleg)num)
                        {
                            case QuickSaveEnumBeleg.ArchivFlag:
                                pa.Add(new Parameter("bArchiv", archiv));
                                break;
                            case QuickSaveEnumBeleg.Ausgedruckt:
                                // For an order (Auftrag) printed as an order confirmation, the
                                // first print also confirms it, stamped with the database server's
                                // time. Both confirmation columns are written whenever this case
                                // applies.
                                if (belegTyp == BelegTyp.Auftrag && DruckAsAUBestätigung)
                                {
                                    if (ausgedruckt)
                                    {
                                        //beim ersten Druck wird die Auftragsbestätigung auch gleich bestätigt.
                                        Bestätigt = true;
                                        AUbestätigtAm = new ZephirDate(dbConn.GetDateTime(false));
                                    }
                                    pa.Add(new Parameter("bBestaetigt", bestätigt));
                                    pa.Add(new Parameter("dateAUbestAm", aUBestätigtAm));
                                }
                                pa.Add(new Parameter("FormularID", DbConnection.NullsafeInt(FormularID)));
                                pa.Add(new Parameter("Druckstatus", ausgedruckt));
                                break;
                            case QuickSaveEnumBeleg.BelegTyp:
                                pa.Add(new Parameter("BelegTyp", (int)belegTyp));
                                break;
                            case QuickSaveEnumBeleg.TypSchluessel:
                                pa.Add(new Parameter("eTypSchluessel", (int)TypSchlüssel));
                                break;
                            case QuickSaveEnumBeleg.Bezahlt:
                                pa.Add(new Parameter("bBezahlt", bezahlt));
                                break;
                            case QuickSaveEnumBeleg.Wechselgeld:
                                // Zero change and zero paid amounts are not written, so a zero in
                                // memory leaves the stored value unchanged.
                                if (wechselgeld != 0)
                                    pa.Add(new Parameter("fpRueckgeld", wechselgeld));
                                break;
                            case QuickSaveEnumBeleg.BereitsBezahlt:
                                if (bereitsBezahlt != 0)
                                    pa.Add(new Parameter("fpBezahlt", bereitsBezahlt));
                                break;
                            case QuickSaveEnumBeleg.dateFaellig:
                                pa.Add(new Parameter("dateBestFaellig", fälligkeitsDatumBestätigt));
                                pa.Add(new Parameter("dateFaellig", fälligkeitsDatum));
                                break;
                            case QuickSaveEnumBeleg.Bestätigt:
                                pa.Add(new Parameter("bBestaetigt", bestätigt));
                                break;
                            case QuickSaveEnumBeleg.IstFix:
                                pa.Add(new Parameter("bFix", istFix));
                                break;
                            case QuickSaveEnumBeleg.Preisliste:
                                pa.Add(new Parameter("Preisliste", preisliste));
                                break;
                            case QuickSaveEnumBeleg.StatusFlags:
                                pa.AddRange(new Parameter("bRechnungErhalten", rechnungErhalten),
                                            new Parameter("bVorgangAbgeschlossen", vorgangAbgeschlossen),
                                            new Parameter("bWareErhalten", wareErhalten));
                                break;
                            case QuickSaveEnumBeleg.LetzteZahlung:
                                pa.Add(new Parameter("dateLetzteZahlung", letzteZahlung));
                                break;
                            case QuickSaveEnumBeleg.MHD:
                                pa.Add(new Parameter("dateMHD", mhd));
                                break;
                            case QuickSaveEnumBeleg.Zahlungsstatus:
                                pa.AddRange(new Parameter("bBezahlt", bezahlt),
                                            new Parameter("fpBezahlt", bereitsBezahlt),
                                            new Parameter("dateLetzteZahlung", letzteZahlung),
                                            new Parameter("bVerbucht", verbucht));
                                break;
                        }
                        bitfield &= (uint.MaxValue ^ num);
                    }
                    if (bitfield == 0)
                        break;

                    num <<= 1;
                }

                // With no selected columns, no transaction is opened and the modified flag stays
                // as it is.
                if (pa.Count > 0)
                {
                    tmp = dbConn.BeginTransaction_OBSOLETE();
                    dbConn.UpdateValues("einkaufbeleg", string.Format("BelegID={0}", ID), pa.ToArray());
                    // The address is saved only when the document carries unsaved changes, inside
                    // the same transaction as the header update.
                    if (this.modified)
                        Anschrift.Save();

                    this.rowLocker.Modify();
                    History.Save();
                    tmp.Commit();
                    modified = false;
                }
            }
            catch
            {
                tmp.Rollback();
                throw;
            }
            finally
            {
                // Releasing the temporary edit mode must not hide the outcome of the save, so
                // errors from LeaveEditmode are swallowed.
                if (needQueryEditmode)
                {
                    try
                    {
                        LeaveEditmode(false, this);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Copies this document's billing partner, billing contact, payment type, bank account and
        /// contact designation onto every document whose ID is in IDListe, in one UPDATE inside a
        /// transaction.
        /// </summary>
        public void RechnungsadressenAktualisieren(List<int> IDListe)
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                var SQL = "";
                var IDs = "";

                // Builds the comma-separated list for the IN clause. For example, [3, 7, 9] yields
                // "3,7,9", with no comma after the last ID.
                if (IDListe.Count == 1)
                    IDs = IDListe[0].ToString();
                else
                {
                    var i = 0;
                    foreach (var item in IDListe)
                    {
                        i++;

                        IDs += item.ToString();

                        if (i != IDListe.Count)
                            IDs += ",";
                    }
                }

                // IDs that fail IsValidID are written as SQL NULL rather than as a number. The
                // contact designation goes through DbTools.ValueToDBValue.
                SQL = "UPDATE einkaufbeleg " +
                    "SET RechnungGeschaeftspartnerID=" + (this.rechnunggeschäftspartnerID.IsValidID() ? this.rechnunggeschäftspartnerID.ToString() : "NULL") +
                    ",RechnungAnsprechID=" + (this.rechnungansprID.IsValidID() ? this.rechnungansprID.ToString() : "NULL") +
                    $",eZahlungsart={(int)this.Zahlungsart}" +
                    ",BankVerbindungID=" + (this.bankverbindungID.IsValidID() ? this.bankverbindungID.ToString() : "NULL") +
                    ",aRechnungAnspBez=" + DbTools.ValueToDBValue(RechnungAnspBezeichnung) +
                    " WHERE BelegID IN (" + IDs + ")";

                dbConn.nonquery(SQL);

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Counts the distinct invoice-type documents linked to this document's order positions,
        /// matching this ID as BestellungID, so it is meaningful on a main document.
        /// </summary>
        public int RechnungsbelegeAusgeben()
        {
            var returnlist = dbConn.getSingleColumn_Int32($"SELECT COUNT(DISTINCT eb.belegid) FROM bestellungartikelpositionen bap" +
                $" JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID AND bap.BestellungID={ID}" +
                $" JOIN einkaufbeleg eb ON eb.BelegID=eap.BelegID" +
                $" WHERE eb.belegtyp IN({(int)BelegTyp.Ausgangsrechnung},{(int)BelegTyp.Eingangsrechnung},{(int)BelegTyp.ProformarechnungVK},{(int)BelegTyp.Ausgangsrechnung},{(int)BelegTyp.Teilrechnung},{(int)BelegTyp.Schlussrechnung})");
            // An empty or null result counts as 0.
            return returnlist?.Count > 0 ? Convert.ToInt32(returnlist[0]) : 0;
        }

        public void RegisterArtikelPosition(IArtikelPosition Pos)
            => ArtikelPositionen.Register(Pos);

        /// <summary>
        /// Reloads the header, positions and statistics from the database. Unsaved changes in
        /// memory are replaced.
        /// </summary>
        public void Reload()
        {
            LadeBelegkopf(true, false);
            LadePositionen();
            UpdateStats(false);
        }

        /// <summary>
        /// A disposed document is removed from its controller, and the field is cleared before that
        /// call. A live document is moved to a newly created weak controller instead.
        /// </summary>
        internal void RemoveBelegController3()
        {
            if (this.belegController == null)
                return;

            System.Diagnostics.Trace.WriteLine($"REMOVE {TRACE_Kennung()} aus {belegController.TRACE_Kennung()}", "><<°>");

            if(this.disposed)
            {
                var tmpCtrl = this.belegController;
                this.belegController = null;
                tmpCtrl.Remove_Beleg(this.belegID);
            }
            else
            {
                this.belegController.TransferBeleg_Q2Z(BelegController.CreateBelegControllerWeak(), this);
            }
        }

        /// <summary>
        /// Removes the ID from the controller's lock list when a controller exists. The return
        /// value only reports removal from this document's own gesperrteHauptBelege.
        /// </summary>
        public bool RemoveGesperrtenBeleg(int BelegID)
        {
            belegController?.RemoveGesperrtenBeleg(BelegID);
            return gesperrteHauptBelege.Remove(BelegID);
        }

        /// <summary>
        /// Discards the pending history entries and clears the modified flag. Field values in
        /// memory are left untouched.
        /// </summary>
        public void Discard()
        {
            if (this.modified)
            {
                History.Discard();
                this.modified = false;
            }
        }

        /// <summary>
        /// Clears both flags without touching the history or the row locker.
        /// </summary>
        public void ResetModified()
        {
            this.needStatsUpdate = false;
            this.modified = false;
        }

        public void ResetTempEditiermodus()
            => this.rowLocker.SetTempEditiermodus(false, -1);

        /// <summary>
        /// Passing a null token lets the new-document path below create its own token.
        /// </summary>
        public void Save() => this.Save(null);

        /// <summary>
        /// Fully persists the document in one transaction. A new document is inserted and then
        /// locked; an existing one has its texts saved, is validated and is updated. The running
        /// number counter is advanced afterwards when the number was kept.
        /// </summary>
        private void Save(Token Token)
        {
            if (!this.Editiermodus)
                throw new ApplicationException(Sprachtools.Translate("Der Beleg kann nicht gespeichert werden, da er nicht im Bearbeitungsmodus ist."));

            if (!User.Current.RollePermission(BelegTypen.IstEinkaufbeleg(this.belegTyp) ? Rolle.WaWi_Einkauf_Belege : Rolle.WaWi_Verkauf_Belege, RolleAccess.Update))
                return;

            var TRA = DummyTransaction.Instance;
            // GAEB mode is switched off for the duration of the save so the changes are actually
            // written. The finally block restores the previous value.
            bool GaebModusOld = GaebModus;
            bool warNeu = this.isnew;

            if (GaebModus)
                GaebModus = false; // im GAEB Modus werden Änderungen noch nicht auf Platte geschrieben!

            try
            {
                TRA = this.dbConn.BeginTransaction_OBSOLETE();
                // The document number is taken out of the number pool inside the transaction, so a
                // rollback returns it to the pool.
                dbConn.nonquery("DELETE FROM belegnummern_pool" +
                               $" WHERE BelegTyp={(int)this.belegTyp} AND Belegnummer={this.belegnummer}");
                if (this.isnew)
                {
                    this.isnew = false;
                    // isnew is cleared before the insert. If the save fails, the catch blocks
                    // restore it when the transaction is rolled back.
                    this.belegID = this.dbConn.InsertValues_ID("einkaufbeleg", GetParams());

                    // The new row needs a row locker bound to the ID just returned by the insert.
                    // The document is then locked together with its main documents.
                    this.rowLocker = this.CreateDataRowLocker();
                    if (Token == null)
                        Token = new Token();

                    this.QueryEditmode(true, Token);
                }
                else
                {
                    // Numbering of the positions starts at 1.
                    var l_BelPosSet = 1;    // Beim 1.ten Bearebitungssatz zählt man auch die Sätze für die Vorlaufenden Textpos usw. an

                    if (Positionen != null)
                    {
                        BelegPositionSetzen(l_BelPosSet);

                        // Dictionary.Add throws on a repeated BelegPosition among the non-super
                        // positions, which aborts and rolls back the whole save.
                        var l_PosAlle = new System.Collections.Generic.Dictionary<int, object>();
                        foreach (IPosition lPos in Positionen)
                        {
                            if (!(lPos.IstSuperPosition))
                                l_PosAlle.Add(lPos.BelegPosition, null);
                        }
                    }

                    if (ArtikelPositionen != null)
                    {
                        // Only BasisArtikelPosition and FolgeArtikelPosition save texts here;
                        // other IArtikelPosition types are passed over.
                        foreach (IArtikelPosition IPos in ArtikelPositionen)
                        {
                            var BaPos = IPos as BasisArtikelPosition;
                            if (BaPos != null)
                                BaPos.SaveTexte(true);
                            else
                            {
                                var FBaPos = IPos as FolgeArtikelPosition;
                                FBaPos?.SaveTexte(true);
                            }
                        }
                    }

                    if (this.modified)
                    {
                        this.UpdateStats(false);
                        this.geändert = new ZephirDate(dbConn.GetDateTime(false));

                        // wasChanged limits the version increment to once per object, however
                        // often a modified document is saved.
                        if (!this.wasChanged)
                        {
                            this.version++;
                            this.wasChanged = true;
                        }
                        if (this.Anschrift == null)
                            throw new Exception(Sprachtools.Translate("Die Anschrift ist leer."));
                        
                        this.Anschrift.Save();
                    }

                    this.KomplettPrüfung();

                    // Lieferfrist neu berechnen
                    this.NeueLieferfristBerechnen();

                    // A document without a due date gets its document date as the due date.
                    if (fälligkeitsDatum == null)
                        FälligkeitsDatum = BelegDatum;

                    // Return orders and take-back orders check their number for uniqueness first.
                    // ZephirDuplicateEntryException is handled by its own catch below.
                    if (BelegTypen.IstRückgabeauftrag(this.belegTyp) || BelegTypen.IstRücknahmeauftrag(this.belegTyp))
                    {
                        if (!this.ÜberprüfeBelegnummer())
                            throw new ZephirDuplicateEntryException();
                    }

                    // A constraint error is taken as a dangling contact. If anspID no longer
                    // exists in the database, the contact is cleared and the update is retried
                    // once. A second failure propagates to the outer catch.
                    try
                    {
                        this.dbConn.UpdateValues("einkaufbeleg", "BelegID=" + this.ID.ToString(), GetParams());
                    }
                    catch (ZephirConstraintException)
                    {
                        // es handelt sich (wohl) um einen FK Fehler auf den Ansprechpartner
                        // checken wir ihn durch
                        if (anspID != 0)
                        {
                            if (!Ansprechpartner.ConfirmInDB(anspID))
                            {
                                ansp = null;
                                anspID = 0;
                            }
                        }
                        this.dbConn.UpdateValues("einkaufbeleg", "BelegID=" + this.belegID.ToString(), GetParams());
                    }
                }

                //Achtung! Diese Code-Segmente dürfen nicht angerührt werden, es sei denn die Laufnummern-Tester laufen :)
                //Die folgenden Zeilen sind unglaublich wichtig, damit eine fortlaufende Nummerierung gewährleistet ist. 

                //Wenn die Nummer im frische geladene Beleg nicht mit der, mit der das Bearbeiten begonnen wurde, 
                //dann muss mit der neuen Nummer weitergezählt werden, weil der Bediener ggfls. durch Löschen der angezeigten Nummer 
                //selbst für wenig fortlaufende Nummern gesorgt hat. 

                if (this.belegnummer == this.orignummer && this.orignummer != 0)
                {
                    // If the number is still the one editing began with, the running counter moves
                    // past it; for example, 1005 sets the counter to "1006". Resetting orignummer
                    // keeps a later save from advancing it again. A number changed by the user
                    // leaves the counter as it is.
                    Laufendenummer.SetNummer((this.belegnummer + 1).ToString(), GetNummernBez());
                    this.orignummer = 0;
                }

                this.rowLocker?.Modify();
                this.History.Save();
                TRA.Commit();
                this.modified = false;
                // The supplier catalogue timestamps are updated after the commit, using the IDs
                // captured in QueryEditmode plus those of the current invoice positions.
                if (BelegTypen.IstRechnungsbeleg(belegTyp) && LfKatIDs != null)
                {
                    // Timestamps aktualisieren für Artikel aus RechnungsPositioen
                    LfKatIDs.TryAddRange(Lieferantenkatalog.PrepareEKVK_Timestamp(this, BsArtIDs));
                    Lieferantenkatalog.UpdateEKVK_Timestamp(dbConn, belegTyp, LfKatIDs, BsArtIDs);
                }
            }
            catch (ZephirDuplicateEntryException)
            {
                // Removes the pool entry for a positive number, then rolls back and restores
                // isnew. The caller gets a translated "number already taken" message.
                if (this.belegnummer > 0)
                    this.dbConn.nonquery($"DELETE FROM belegnummern_pool WHERE BelegTyp={(int)this.belegTyp} AND Belegnummer={this.belegnummer}");

                TRA.Rollback();
                this.isnew = warNeu;
                throw new ApplicationException(Sprachtools.Translate("Die Belegnummer ist bereits vergeben."));

            }
            catch (Exception)
            {
                TRA.Rollback();
                this.isnew = warNeu;
                throw;
            }
            finally
            {
                this.GaebModus = GaebModusOld;
            }
        }

        /// <summary>
        /// Does nothing when the print status already matches. In edit mode, only the print-related
        /// columns are written, without a transaction or history entry. Otherwise the write goes
        /// through QuickSave, and a failure is shown to the user as a warning instead of being
        /// thrown.
        /// </summary>
        public void SetGedruckt(bool Gedruckt)
        {
            if (ausgedruckt == Gedruckt)
                return;

            if (this.Editiermodus)
            {
                Ausgedruckt = Gedruckt;
                ParameterArray pa = new ParameterArray();
                // Same first-print confirmation rule as in QuickSave: an order printed as a
                // confirmation is marked confirmed with the server's time.
                if (belegTyp == BelegTyp.Auftrag && DruckAsAUBestätigung)
                {
                    if (ausgedruckt)
                    {
                        //beim ersten Druck wird die Auftragsbestätigung auch gleich bestätigt.
                        Bestätigt = true;
                        AUbestätigtAm = new ZephirDate(dbConn.GetDateTime(false));
                    }
                    pa.AddRange(new Parameter("bBestaetigt", bestätigt),
                                new Parameter("dateAUbestAm", aUBestätigtAm));
                }
                pa.Add(new Parameter("Druckstatus", ausgedruckt));
                pa.Add(new Parameter("FormularID", DbConnection.NullsafeInt(FormularID)));
                // rowLocker.Modify follows the direct update, as it does after the other writes in
                // this file.
                this.dbConn.UpdateValues("einkaufbeleg", "BelegID=" + ID.ToString(), pa);
                rowLocker.Modify();
            }
            else
            {
                // Edit mode may be held by another user here, so the error is reported through
                // VerweisManager and not passed to the caller.
                try
                {
                    QuickSave(QuickSaveEnumBeleg.Ausgedruckt);
                }
                catch (Exception ex)
                {
                    string s = belegTyp == BelegTyp.Auftrag && DruckAsAUBestätigung ? Sprachtools.Translate("'Ausgedruckt' und 'Bestätigt'") : Sprachtools.Translate("'Ausgedruckt'");
                    string t = Sprachtools.Translate("Der Status für {0} konnte nicht gesetzt werden, da der Beleg bereits durch einen anderen Nutzer bearbeitet wird bzw. gesperrt wurde.", s);
                    Daten.VerweisManager.SendMessage(t + "\n\n(" + Sprachtools.S_Ereignis + ":\n" + ex.Message + ")", Sprachtools.S_Achtung, MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// The statistics are flagged for recalculation every time, but rowLocker.Modify runs only
        /// on the first change since the last save or reset.
        /// </summary>
        public void SetModified()
        {
            this.needStatsUpdate = true;
            if (!this.modified)
            {
                this.modified = true;
                this.rowLocker.Modify();
            }
        }

        /// <summary>
        /// Unlike SetModified, this variant calls rowLocker.Modify every time, even when the
        /// document is already marked modified.
        /// </summary>
        public void SetModifiedExt()
        {
            this.needStatsUpdate = true;
            this.modified = true;
            this.rowLocker.Modify();
        }

        public void SetModifiedFinal()
            => this.rowLocker.Modify();

        /// <summary>
        /// Replaces the current token with Token, subject to the checks of the two-argument
        /// overload.
        /// </summary>
        public bool SetRowLockerToken(Token Token)
            => SetRowLockerToken(rowLocker.Token, Token);

        /// <summary>
        /// Swaps the row locker token only if TokenOld matches the current token. Outside edit
        /// mode, CheckEditmode must also return 0. The new token is always passed on to the
        /// controller, while the return value is what SetToken returned.
        /// </summary>
        public bool SetRowLockerToken(Token TokenOld, Token TokenNew)
        {
            if (!this.Editiermodus)
            {
                if (this.rowLocker.CheckEditmode(this.belegID) != 0)
                {
                    System.Diagnostics.Trace.WriteLine("SetRowLockerToken: CheckEditmode() FAIL!");
                    return false;
                }
            }

            // object.Equals also accepts two null tokens as a match.
            if (!object.Equals(this.rowLocker.Token, TokenOld))
            {
                System.Diagnostics.Trace.WriteLine("SetRowLockerToken: Token sind abweichend!");
                return false;
            }

            bool result = this.rowLocker.SetToken(TokenNew);

            this.belegController.SetRowLockerToken(this.belegID, TokenNew);

            return result;
        }

        /// <summary>
        /// Sets the token only when the row locker has none yet, and mirrors it into the
        /// controller. An existing token is never replaced.
        /// </summary>
        internal bool SetRowLockerToken_ISNULL(Token Token)
        {
            if (this.rowLocker.Token == null)
            {
                this.rowLocker.SetToken(Token);
                this.belegController.SetRowLockerToken(this.belegID, Token);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both one-argument overloads use the row locker version plus one as the target version.
        /// </summary>
        public void SetTempEditiermodus(IArtikelPosition ReferenzPosition)
            => SetTempEditiermodus(ReferenzPosition, rowLocker.Version + 1);

        public void SetTempEditiermodus(IBeleg Hauptbeleg)
            => SetTempEditiermodus(Hauptbeleg, rowLocker.Version + 1);

        /// <summary>
        /// A BasisArtikelPosition belongs to the main document itself. Any other position reaches
        /// its main document through BestellungsPosition.
        /// </summary>
        public void SetTempEditiermodus(IArtikelPosition ReferenzPosition, int Version)
        {
            var _position = ReferenzPosition is BasisArtikelPosition ? ((BasisArtikelPosition)ReferenzPosition).Beleg
                                                                     : ReferenzPosition.BestellungsPosition.Beleg;
            SetTempEditiermodus(_position, Version);
        }
        /// <summary>
        /// With NurFürKomplettPrüfung, only this document's own row locker enters temporary edit
        /// mode, at the document's Version property. Otherwise this delegates to the main-document
        /// overload, using the row locker version plus one.
        /// </summary>
        public void SetTempEditiermodus(IBeleg Hauptbeleg, bool NurFürKomplettPrüfung)
        {
            if (NurFürKomplettPrüfung)
            {
                rowLocker.SetTempEditiermodus(true, Version);
            }
            else
            {
                SetTempEditiermodus(Hauptbeleg, rowLocker.Version + 1);
            }
        }
    }

}
