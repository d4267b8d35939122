/*
 * Keeps loaded documents in an in-memory dictionary keyed by document ID, holding strong
 * references so that nothing is collected while the controller lives. Documents enter through
 * Add_or_Replace_Beleg, which uses RowLockerVersion to decide whether to add, replace or ignore a
 * copy. Lade_Beleg asks the parent controller first and falls back to loading from storage.
 * TransferBeleg and TransferAlleBelege move documents to another controller and carry the lock
 * bookkeeping (AddGesperrtenBeleg, RemoveGesperrtenBeleg) with them. Clear and Dispose move
 * documents in edit mode to a new weak controller instead of disposing them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;

using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
    {
    /// <summary>
    /// Strong variant of BelegController: dictBelege holds every document directly, so IsTemporary
    /// is false and SYNC has nothing to do.
    /// </summary>
    [Serializable()]
    public class BelegControllerStrong : BelegController
        {
        // Access

        private ZDictionary<int, BelegBase> dictBelege = new ZDictionary<int, BelegBase>();

        // CTOR

        private BelegControllerStrong (bool AllowEditModeTransfer, string Name): base (AllowEditModeTransfer, Name, false)
            {
            }                        

        /// <summary>
        /// Finalizer: empties the dictionary and detaches the controller through Remove();
        /// exceptions are swallowed because nothing on the finalizer thread can handle them.
        /// </summary>
        ~BelegControllerStrong ()
            {
            Trace.WriteLine ("DTOR " + TRACE_Kennung () + ", Restbelege=" + dictBelege.Count.ToString (), "><<°>");
            try
                {
                dictBelege.Clear ();
                Remove ();
                }
            catch
                {
                }
            }

        // Interface

        /// <summary>
        /// Gibt Beleg <paramref name="BelegID"/> zurück 
        /// </summary>
        public override BelegBase this [int BelegID] 
            {
            get { return dictBelege [BelegID]; }
            }

        /// <summary>
        /// Returns the internal dictionary itself rather than a copy, so callers who add or remove
        /// entries change the controller's contents without going through the lock bookkeeping.
        /// </summary>
        public override WindowsControlLibrary.Misc.ZDictionary<int, BelegBase> Belege 
            {
            get { return dictBelege; }
            }

        /// <summary>
        /// Kennzeichnet einen temporären BelegController
        /// Temporäre BelegController halten Referenzen im Weak-Mode, dadurch kann ihr Inhalt vom
        /// Garbage Collector entfernt werden
        /// </summary>
        public override bool IsTemporary 
            { 
            get { return false; }
            }

        /// <summary>
        /// Anzahl enthaltener Belege
        /// </summary>
        public override int Count 
            {
            get { return dictBelege.Count; }
            }

        /// <summary>
        /// Nimmt die Referenz eines neuen oder geänderten Beleges auf und gibt Aufschluss
        /// darüber, ob gerade ein anderer, ungültiger Beleg ersetzt wurde
        /// </summary>
        public override int Add_or_Replace_Beleg (BelegBase Beleg, bool IgnoriereAlteBelege)
            {
            // Result codes: -2 disposed, -1 null, 4 deleted, 1 newly added, 2 replaced by a newer
            // version, 3 newer version ignored, 0 existing copy kept. Example: stored version 5,
            // incoming version 7 gives 2, or 3 with IgnoriereAlteBelege; incoming version 5 or 4
            // gives 0.
            if (disposed)
                return -2;

            if (!(Beleg != null))
                return -1;

            if (Beleg.IsDeleted)
                return 4;

            int BelegID = Beleg.ID;
            if (dictBelege.ContainsKey (BelegID))
                {
                // Only a strictly higher RowLockerVersion counts as newer; an equal or lower
                // version keeps the stored instance.
                if (dictBelege [BelegID].RowLockerVersion < Beleg.RowLockerVersion)
                    {
                    if (IgnoriereAlteBelege)
                        return 3;

                    // Replacing a document reuses the existing key and calls neither
                    // AddGesperrtenBeleg nor ChangeBelegController for the new instance.
                    dictBelege [BelegID] = Beleg;
                    return 2;
                    }

                return 0;
                }

            dictBelege.Add (BelegID, Beleg);
            // A document that is already in edit mode is registered as locked by this controller
            // as it is added.
            if (Beleg.Editiermodus)
                AddGesperrtenBeleg (BelegID);

            // Tells the document that its owner changes from its previous controller to this one.
            Beleg.ChangeBelegController (Beleg.Belegcontroller, this);
            return 1;
            }

                
        /// <summary>
        /// Disposes documents that are not in edit mode. Documents in edit mode survive: each one
        /// is handed to a new weak controller of its own, so its pending edits are not lost.
        /// </summary>
        public override void Clear ()
            {
            Trace.WriteLine ("CLEAR BELEGE (STRONG) " + TRACE_Kennung (), "><<°>");
            try
                {
                if (dictBelege.Count == 0)
                    return;

                // Documents are collected first and removed afterwards, because Remove_Beleg
                // changes dictBelege and the foreach over its values must not run while entries
                // are being removed.
                Queue<BelegBase> lstBelege = new Queue<BelegBase> (dictBelege.Count);

                // Alte Belege, die nicht im Editierzustand sind, werden entfernt
                foreach (BelegBase b in dictBelege.Values) 
                    {
                    if (!b.Editiermodus)
                        lstBelege.Enqueue (b);
                    else
                        {
                        // Der Beleg wird von dem eigenen Belegcontroller "losgelöst".
                        // Der eigene Belegcontroller bleibt auf Null gesetzt. 
                        // Mit einem der nächsten Aufrufe von RemoveBelegController(), die von SaveContent() - LeaveEditmode() ausgelöst werden,
                        // wird der temporäre Belegcontroller entfernt.
                        BelegController tempBC = CreateBelegControllerWeak ();
                        // The document leaves this controller, but it is not removed from
                        // dictBelege here.
                        b.ChangeBelegController (this, tempBC);
                        }
                    }

                while (lstBelege.Count > 0) 
                    {
                    // while-Schleife, weil bei .Dispose() die Belegeliste frisch aufgebaut wird.
                    BelegBase b = lstBelege.Dequeue ();
                    // Remove_Beleg with Notify true releases the document's controller link and
                    // its lock entry before the document itself is disposed.
                    Remove_Beleg (b, true);
                    b.Dispose ();
                    } 
                }
            catch {}
            }
                
        public override bool ContainsBeleg (int BelegID)
            {
            return dictBelege.ContainsKey (BelegID);
            }

            
        /// <summary>
        /// While DisposeSperre is set, the call only writes a trace line and leaves disposed false,
        /// so a later Dispose can still complete. Otherwise it clears the documents, detaches the
        /// controller and marks it disposed, which makes Add_or_Replace_Beleg, Lade_Beleg and the
        /// transfer methods refuse further work.
        /// </summary>
        public override void Dispose ()
            {
            if (!disposed)
                {
                try
                    {
                    if (DisposeSperre)
                        Trace.WriteLine ("TRY DISPOSE " + TRACE_Kennung () + ", Restbelege=" + dictBelege.Count.ToString (), "><<°>");
                    else
                        {
                        Trace.WriteLine ("DISPOSE " + TRACE_Kennung () + ", Restbelege=" + dictBelege.Count.ToString (), "><<°>");
                        Clear ();
                        Remove ();
                        disposed = true;
                        }
                    }
                catch
                    {
                    }
                }
            }

            
        /// <summary>
        /// Keeps only the document with AusnahmeBelegID and drops all others. Example: IDs {3, 7,
        /// 9} with exception 7 leaves {7} and returns true; exception 5 leaves an empty dictionary
        /// and returns false. Entries are dropped directly, without ClearBelegController or
        /// RemoveGesperrtenBeleg.
        /// </summary>
        public override bool Entferne_Belege (int AusnahmeBelegID)
            {
            BelegBase tempBeleg;
            dictBelege.TryGetValue (AusnahmeBelegID, out tempBeleg);
            dictBelege.Clear ();
            if (tempBeleg != null)
                {
                dictBelege.Add (AusnahmeBelegID, tempBeleg);
                return true;
                }
            return false;
            }


        /// <summary>
        /// Searches only follow-up documents (not Hauptbeleg types) for a position with this ID.
        /// The first position found is returned through an "as" cast, so a match of another type
        /// yields null at once and no further documents are searched.
        /// </summary>
        protected override FolgeArtikelPosition FindeFolgebelegArtikelPosition (int ID)
            {
            // Der Bezug wird in einem Folgebeleg.Artikelposition vermutet
            IArtikelPosition artikelPosition = null;

            foreach (BelegBase b in dictBelege.Values)
                {
                if (!BelegTypen.IstHauptbeleg (b.BelegTyp))
                    {
                    artikelPosition = b.ArtikelPositionen.GetByID (ID, false);
                    if (artikelPosition != null)
                        return artikelPosition as FolgeArtikelPosition;
                    }
                }
            return null;
            }


        /// <summary>
        /// Mirror of the follow-up search for Hauptbeleg documents; it passes true instead of false
        /// to GetByID.
        /// </summary>
        [Obsolete]
        private BasisArtikelPosition FindeHauptbelegArtikelPosition (int ID)
            {
            // Der Bezug wird in einem Hauptbeleg.Artikelposition vermutet
            IArtikelPosition artikelPosition = null;

            foreach (BelegBase b in dictBelege.Values)
                {
                if (BelegTypen.IstHauptbeleg (b.BelegTyp))
                    {
                    artikelPosition = b.ArtikelPositionen.GetByID (ID, true);
                    if (artikelPosition != null)
                        return artikelPosition as BasisArtikelPosition;
                    }
                }
            return null;
            }

            
        /// <summary>
        /// Gibt Beleg <paramref name="BelegID"/> zurück 
        /// </summary>
        public override BelegBase Lade_Beleg (int BelegID, bool PrüfungGaebModus = false)
            {
            // Returns null once disposed. Lookup order: local dictionary, then the parent
            // controller, which moves the document into this controller, then a fresh load through
            // BelegLaden.
            if (disposed)
                return null;
                       
            // Prüfen, ob der gewünschte Beleg schon im Beleg-Controller verfügbar ist
            BelegBase retBeleg;
            if (!dictBelege.TryGetValue (BelegID, out retBeleg))
              {
                // TransferBeleg on the parent passes this controller as the target, so a hit there
                // ends up registered here through Add_or_Replace_Beleg.
                if (this.Parent != null)
                    retBeleg = this.Parent.TransferBeleg (this, BelegID, false, false);
              }
            if (retBeleg == null)
                {
                Trace.WriteLine ("<KEIN TREFFER, NACHLADEN>", "><<°>");
                retBeleg = BelegLaden (BelegID, this, true, PrüfungGaebModus);
                }
            else if (!retBeleg.Editiermodus)
                {
                // The stored version check applies only outside edit mode. A document being edited
                // is never reloaded here, so its unsaved changes stay in place even if the stored
                // version has moved on.
                if (BelegVersionChanged (BelegID, retBeleg.RowLockerVersion))
                    {
                    retBeleg = BelegLaden (BelegID, this, true, PrüfungGaebModus);
                    // The freshly loaded instance replaces the stale one under the same key.
                    dictBelege [BelegID] = retBeleg;
                    }
                }

            return retBeleg;
            }

            
        /// <summary>
        /// A null token does nothing; otherwise every held document is asked to leave edit mode
        /// with this token and is passed as its own third argument.
        /// </summary>
        public override void LeaveEditmode (Token Token)
            {
            if (Token != null)
                {
                foreach (BelegBase b in dictBelege.Values)
                    b.LeaveEditmode (false, Token, b);
                }
            }


        /// <summary>
        /// Resets the temporary edit state of every held document, whether or not it is in edit
        /// mode.
        /// </summary>
        public override void LeaveTempEditmode ()
            {
            foreach (BelegBase b in dictBelege.Values)
                b.ResetTempEditiermodus ();
            }

            
        /// <summary>
        /// A null document counts as successfully removed. Otherwise the result is true only if the
        /// ID was held here and the entry was actually removed.
        /// </summary>
        public override bool Remove_Beleg (BelegBase Beleg, bool Notify)
            {
            if (Beleg == null)
                return true;
          
            bool retValue = false;
            int belegID = Beleg.ID;

            if (dictBelege.ContainsKey (belegID))
                {
                Trace.WriteLineIf (Notify, "REMOVE BELEG (STRONG) " + TRACE_Kennung () + " " + Beleg.TRACE_Kennung (), "><<°>");
                // The document's controller link and its lock entry are released before the
                // dictionary entry is removed; Notify also controls whether the trace line above
                // is written.
                Beleg.ClearBelegController (Notify);
                RemoveGesperrtenBeleg (belegID);
                retValue = dictBelege.Remove (belegID);
                }

            return retValue;
            }


        /// <summary>
        /// A null token releases the row lock token of every document that has one; a given token
        /// releases only the documents holding an equal token. Calling Equals on Token keeps
        /// documents without a token from raising an error.
        /// </summary>
        public override void RemoveToken (Token Token)
            {
            if (Token == null)
                {
                foreach (BelegBase b in dictBelege.Values)
                    {
                    if (b.RowLockerToken != null)
                        b.SetRowLockerToken (null);
                    }
                }
            else
                {
                foreach (BelegBase b in dictBelege.Values)
                    {
                    if (Token.Equals(b.RowLockerToken))
                        b.SetRowLockerToken (null);
                    }
                }
            }


        /// <summary>
        /// Saves only documents that are both modified and in edit mode; modified documents outside
        /// edit mode are left alone.
        /// </summary>
        public override void SaveModified ()
            {
            foreach (BelegBase b in dictBelege.Values)
                {
                if (b.Modified && b.Editiermodus)
                    b.Save ();
                }
            }

            
        public override void SYNC ()
            {
            // Strong Belegcontroller müssen nicht syncronisiert werden
            }
                

        /// <summary>
        /// Re-syncs the positions of non-deleted documents after a rollback. With
        /// NurBelegeImEditiermodus false all of them are synced; with true only those in edit mode.
        /// </summary>
        public override void SYNC_after_Rollback (bool NurBelegeImEditiermodus)
            {
            foreach (BelegBase b in dictBelege.Values)
                {
                if (!b.IsDeleted)
                    {
                    if (!NurBelegeImEditiermodus || (NurBelegeImEditiermodus && b.Editiermodus))
                        b.Sync_Belegpositionen_Intern ();
                    }
                }
            }


        /// <summary>
        /// Moves one document to ZielBelegController and returns it. It returns null if the
        /// controller is disposed or the ID is not held. If the target is this controller, the
        /// document is returned without any change.
        /// </summary>
        public override BelegBase TransferBeleg (BelegController ZielBelegController, int BelegID, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege)
            {
            if (disposed)
                return null;

            BelegBase transBeleg;
            if (dictBelege.TryGetValue (BelegID, out transBeleg))
                {
                // Selbst-Kopie verhindern
                if (this.Equals (ZielBelegController))                                      // Transfer auf sich selbst
                    return transBeleg;                                                      // KEINE Ausnahmebehandlung

                // The entry is removed here before the target adds it, so the document is never
                // listed in both controllers at once.
                if (dictBelege.Remove (BelegID))
                    {
                    // The target's Add_or_Replace_Beleg also switches the document's owner to the
                    // target when it adds a new entry.
                    int retVal = ZielBelegController.Add_or_Replace_Beleg (transBeleg, IgnoriereAlteBelege);

                    // Veraltete Belegkopien werden im Ziel-BelegController ausgetauscht,
                    // SYNC() löst den Tausch der Belege aus
                    if (retVal == 2)
                        SYNC ();
              
                    // The lock entry moves with the document. While BelegImÜberführungsModus or
                    // ÜberführungsModus is set, the source keeps its entry as well, so both
                    // controllers list the lock.
                    if (transBeleg.Editiermodus)
                        {
                        if (!BelegImÜberführungsModus && !ÜberführungsModus)
                            RemoveGesperrtenBeleg (BelegID);
                        ZielBelegController.AddGesperrtenBeleg (BelegID);
                        }

                    Remove_Beleg (transBeleg, false);
                    }
                }
            
            return transBeleg;
            }


        /// <summary>
        /// Moves every matching document to ZielBelegController. Nothing happens if the controller
        /// is disposed, the target is null or this controller, or nothing is held.
        /// </summary>
        public override void TransferAlleBelege (BelegController ZielBelegController, bool OhneGesperrteBelege, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege, Token ReferenzToken)
            {
            if (disposed)
                return;

            if (ZielBelegController != null && !this.Equals (ZielBelegController) && dictBelege.Count > 0)
                {
                // The loop works through a snapshot of the keys, so it does not enumerate
                // dictBelege itself while transfers change its entries.
                Queue <int> transKeys = new Queue<int> (dictBelege.Keys);

                // Bei wachsender Kapazität des Belegcontrollers wird jeder Beleg ins Ziel übernommen
                // und aus der Quelle entfernt
                while (transKeys.Count > 0)
                    {
                
                    int transKey = transKeys.Dequeue ();
                    BelegBase transBeleg = dictBelege [transKey];
                    if (transBeleg != null)
                        {
                        if (!transBeleg.IsDeleted)
                            {
                            // Filters: deleted documents are skipped; OhneGesperrteBelege true
                            // skips documents in edit mode; a non-null ReferenzToken keeps only
                            // documents whose RowLockerToken equals it. Example: with token T, a
                            // document locked by T moves and one locked by another token stays.
                            if (!OhneGesperrteBelege || (OhneGesperrteBelege && !transBeleg.Editiermodus))
                                {
                                if ((ReferenzToken == null) || 
                                    (ReferenzToken != null && ReferenzToken.Equals(transBeleg.RowLockerToken)))
                                    {
                                    if (transBeleg.Editiermodus)
                                        {
                                        if (!BelegImÜberführungsModus && !ÜberführungsModus)
                                            RemoveGesperrtenBeleg (transKey);
                                        ZielBelegController.AddGesperrtenBeleg (transKey);
                                        }
                                    // The actual move is done by TransferBeleg_Q2Z in the base
                                    // class, after the lock entry has been passed on.
                                    TransferBeleg_Q2Z (ZielBelegController, transBeleg, IgnoriereAlteBelege, TransferiereAuchHauptbelege);
                                    }
                                }
                            }
                        }
                    } 
                }
            }


        /// <summary>
        /// Erzeugt einen StrongBelegController.
        /// </summary>
        /// <param name="AllowEditModeTransfer">Gibt an, ob Editiermodus-Belege auch von anderen Modulen 
        /// über die Belegliste datenrelevant genutzt werden kann (z.B. von einem Mahnvorgang - nein!).</param>
        public static BelegController CreateBelegController (bool AllowEditModeTransfer = false)
            {
            // A generated name is used whenever no usable name is given.
            return new BelegControllerStrong (AllowEditModeTransfer, GenName ());
            }


        public static BelegController CreateBelegController (bool AllowEditModeTransfer, string Name)
            {
            // Null, empty and whitespace-only names all fall back to a generated name.
            if (Name == null || Name == "" || Name.Trim () == "")
                Name = GenName ();

            return new BelegControllerStrong (AllowEditModeTransfer, Name);
            }
        }
    }
