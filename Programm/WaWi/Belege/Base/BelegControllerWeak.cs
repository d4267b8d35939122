/*
 * Keeps loaded documents reachable by ID through WeakReference objects, so the garbage collector
 * may reclaim any document that nobody else references; that is why IsTemporary is true. Entries
 * can therefore point to collected documents. The indexer, ContainsBeleg and the UnderTaker helper
 * drop such dead entries, and most methods call UnderTaker before they iterate. Adding, loading
 * and transfer follow the same version rules, result codes and lock bookkeeping as the strong
 * controller. Clear disposes only live documents that are not in edit mode and leaves documents in
 * edit mode referenced.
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
    /// Weak variant of BelegController: dictWeakRefs maps document IDs to short weak references,
    /// created with trackResurrection false.
    /// </summary>
    [Serializable()]
    public class BelegControllerWeak: BelegController
        {
        // Access

        private ZDictionary<int, WeakReference> dictWeakRefs = new ZDictionary<int, WeakReference> ();


        // CTOR

        protected BelegControllerWeak (bool AllowEditModeTransfer, string Name): base (AllowEditModeTransfer, Name, true)
            {
            // Walks the call stack outward from this constructor and records each frame's method
            // until it reaches a frame whose source file name contains BelegEditFormularBase or
            // BelegeFormularBase. Frames without file information return a null file name and are
            // always recorded.
            StackTrace stackTrace = new StackTrace (true);
            List<string> methodList = new List<string>();
            foreach (StackFrame sf in stackTrace.GetFrames ())
                {
                string StatusInfo = sf.GetFileName ();
                if (StatusInfo != null && (sf.GetFileName().Contains ("BelegEditFormularBase") || sf.GetFileName().Contains ("BelegeFormularBase")))
                    break;

                methodList.Add (sf.GetMethod ().ToString ());
                }
            }


        /// <summary>
        /// Finalizer: drops all weak references and detaches the controller through Remove(),
        /// swallowing exceptions because the finalizer thread cannot handle them.
        /// </summary>
        ~BelegControllerWeak ()
            {
            Trace.WriteLine ("DTOR " + TRACE_Kennung () + ", Restbelege=" + dictWeakRefs.Count.ToString (), "><<°>");
            try
                {
                dictWeakRefs.Clear ();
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
            get 
                { 
                // Reading a document also cleans up: a reference whose target has been collected
                // is removed and null is returned, so callers cannot tell a dead entry from an ID
                // that was never held.
                WeakReference weakRef = dictWeakRefs [BelegID];
                if (weakRef != null)
                    {
                    if (weakRef.IsAlive)
                        return weakRef.Target as BelegBase;                     

                    // Nicht mehr aktive Referenz entfernen
                    dictWeakRefs.Remove (BelegID);
                    }

                return null;
                }
            }


        /// <summary>
        /// Returns a new, empty dictionary on every call; the documents held weakly are not exposed
        /// through this property.
        /// </summary>
        public override ZDictionary<int, BelegBase> Belege 
            { 
            get
                {
                // Zur Zeit wird Belege nur im Strong Modus benötigt
                ZDictionary<int, BelegBase> retDict = new ZDictionary<int, BelegBase> ();
                return retDict;
                }
            }


        /// <summary>
        /// Kennzeichnet einen temporären BelegController
        /// Temporäre BelegController halten Referenzen im Weak-Mode, dadurch kann ihr Inhalt vom
        /// Garbage Collector entfernt werden
        /// </summary>
        public override bool IsTemporary 
            { 
            get { return true; } 
            }


        /// <summary>
        /// Anzahl enthaltener Belege
        /// </summary>
        public override int Count 
            {
            // Counts entries, including dead references that have not been purged yet, so the
            // value can be larger than the number of live documents.
            get { return dictWeakRefs.Count; }
            }


        /// <summary>
        /// Nimmt die Referenz eines neuen oder geänderten Beleges auf und gibt Aufschluss
        /// darüber, ob gerade ein anderer, ungültiger Beleg ersetzt wurde
        /// </summary>
        public override int Add_or_Replace_Beleg (BelegBase Beleg, bool IgnoriereAlteBelege)
            {
            // Same result codes as the strong controller: -2 disposed, -1 null, 4 deleted, 1
            // added, 2 replaced, 3 newer version ignored, 0 existing copy kept.
            if (disposed)
                return -2;

            if (!(Beleg != null))
                return -1;

            if (Beleg.IsDeleted)
                return 4;
                          
            int BelegID = Beleg.ID;
            // The indexer removes a dead entry for this ID, so the Add below does not hit an
            // existing key when the old document was already collected.
            BelegBase tempBeleg = this [BelegID];

            if (tempBeleg == null)
                {
                // Datensatz ist noch nicht vorhanden => aufnehmen                
                dictWeakRefs.Add (BelegID, new WeakReference (Beleg, false));
                // A new document already in edit mode is registered as locked here, and its owner
                // is switched to this controller.
                if (Beleg.Editiermodus)
                    AddGesperrtenBeleg (BelegID);

                Beleg.ChangeBelegController (Beleg.Belegcontroller, this);
                return 1;
                }

            // Example: stored version 5 and incoming version 7 re-point the existing weak
            // reference and return 2, or return 3 with IgnoriereAlteBelege; incoming version 5
            // returns 0.
            if (tempBeleg.RowLockerVersion < Beleg.RowLockerVersion)
                {
                // Zeitversetze Verarbeitung - versionierung (neue Version hinzugekommen)
                if (IgnoriereAlteBelege)
                    return 3;

                // The existing WeakReference is reused, so the new instance is also held only
                // weakly; no lock entry or owner change is made for it.
                dictWeakRefs [BelegID].Target = Beleg;
                return 2;
                }

            // Datensatz unverändert
            return 0;
            }

                
        /// <summary>
        /// Disposes live documents that are not in edit mode. Documents in edit mode stay
        /// referenced here, and dead references are not removed by this method.
        /// </summary>
        public override void Clear ()
            {
            Trace.WriteLine ("CLEAR BELEGE (WEAK) " + TRACE_Kennung (), "><<°>");
            try
                {
                if (dictWeakRefs.Count == 0)
                    return;

                // Documents are queued first because Remove_Beleg changes dictWeakRefs, which must
                // not change while its values are being enumerated.
                Queue<BelegBase> lstBelege = new Queue<BelegBase> ();

                // Alte Belege, die nicht im Editierzustand sind, werden entfernt
                foreach (WeakReference r in dictWeakRefs.Values) 
                    {
                    if (r.IsAlive)
                        {
                        // The reference was alive at the IsAlive check just before, and the
                        // document obtained here stays reachable through the local variable from
                        // now on.
                        BelegBase b = r.Target as BelegBase;
                        if (!b.Editiermodus)
                            lstBelege.Enqueue (b);
                        }
                    }

                while (lstBelege.Count > 0)
                    {
                    // while-Schleife, weil bei .Dispose() die Belegeliste frisch aufgebaut wird.
                    BelegBase b = lstBelege.Dequeue ();
                    Remove_Beleg (b, true);
                    b.Dispose ();
                    }
                }
            catch {}
            }


        /// <summary>
        /// Reports only live documents; a dead entry for the ID is removed on the way and reported
        /// as absent.
        /// </summary>
        public override bool ContainsBeleg (int BelegID)
            {
            WeakReference r;
            if (dictWeakRefs.TryGetValue (BelegID, out r))
                {
                if (r.IsAlive)
                    return true;

                dictWeakRefs.Remove (BelegID);
                }
            return false;
            }
            

        /// <summary>
        /// While DisposeSperre is set, only a trace line is written and disposed stays false, so
        /// Dispose can be retried later; otherwise the documents are cleared, the controller is
        /// detached and marked disposed.
        /// </summary>
        public override void Dispose ()
            {
            if (!disposed)
                {
                try
                    {
                    if (DisposeSperre)
                        Trace.WriteLine ("TRY DISPOSE " + TRACE_Kennung () + ", Restbelege=" + dictWeakRefs.Count.ToString (), "><<°>");
                    else
                        {
                        Trace.WriteLine ("DISPOSE " + TRACE_Kennung () + ", Restbelege=" + dictWeakRefs.Count.ToString (), "><<°>");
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
        /// Keeps only the reference for AusnahmeBelegID, whether or not its target is still alive,
        /// and returns true if that ID was held. No controller links or lock entries are released
        /// for the dropped entries.
        /// </summary>
        public override bool Entferne_Belege (int AusnahmeBelegID)
            {
            WeakReference rTemp;
            dictWeakRefs.TryGetValue (AusnahmeBelegID, out rTemp);
            dictWeakRefs.Clear ();

            if (rTemp != null)
                {
                dictWeakRefs.Add (AusnahmeBelegID, rTemp);
                return true;
                }

            return false;
            }


        /// <summary>
        /// Purges dead entries, then searches live follow-up documents for the position ID. The
        /// first match is returned through an "as" cast, so a match of another type ends the search
        /// with null.
        /// </summary>
        protected override FolgeArtikelPosition FindeFolgebelegArtikelPosition (int ID)
            {
            // Der Bezug wird in einem Folgebeleg.Artikelposition vermutet
            IArtikelPosition artikelPosition = null;

            UnderTaker ();
            foreach (WeakReference r in dictWeakRefs.Values)
                {
                if (r.IsAlive)
                    {
                    BelegBase b = r.Target as BelegBase;
                    if (!BelegTypen.IstHauptbeleg (b.BelegTyp))
                        {
                        artikelPosition = b.ArtikelPositionen.GetByID (ID, false);
                        if (artikelPosition != null)
                            return artikelPosition as FolgeArtikelPosition;
                        }
                    }
                }
            return null;
            }


        /// <summary>
        /// Mirror of the follow-up search for live Hauptbeleg documents, calling GetByID with true
        /// instead of false.
        /// </summary>
        [Obsolete]
        private BasisArtikelPosition FindeHauptbelegArtikelPosition (int ID)
            {
            // Der Bezug wird in einem Hauptbeleg.Artikelposition vermutet
            IArtikelPosition artikelPosition = null;

            UnderTaker ();
            foreach (WeakReference r in dictWeakRefs.Values)
                {
                if (r.IsAlive)
                    {
                    BelegBase b = r.Target as BelegBase;
                    if (BelegTypen.IstHauptbeleg (b.BelegTyp))
                        {
                        artikelPosition = b.ArtikelPositionen.GetByID (ID, true);
                        if (artikelPosition != null)
                            return artikelPosition as BasisArtikelPosition;
                        }
                    }
                }
            return null;
            }

            
        /// <summary>
        /// Gibt Beleg <paramref name="BelegID"/> zurück 
        /// </summary>
        public override BelegBase Lade_Beleg (int BelegID, bool PrüfungGaebModus = false)
            {
            // Returns null once disposed. Lookup order: live local reference, then the parent
            // controller (when the entry is missing or dead), then a fresh load through
            // BelegLaden.
            if (disposed)
                return null;

            BelegBase retBeleg = null;
            UnderTaker ();
            WeakReference r;

            // Prüfung: vorliegender Beleg noch gültig?
            if (dictWeakRefs.TryGetValue(BelegID, out r) && r.IsAlive)
                retBeleg = r.Target as BelegBase;
            else if (this.Parent != null)
                retBeleg = this.Parent.TransferBeleg (this, BelegID, false, false);
            
            if (retBeleg == null)
                {
                Trace.WriteLine ("<KEIN TREFFER, NACHLADEN>", "><<°>");
                retBeleg = BelegLaden (BelegID, this, true, PrüfungGaebModus);
                }
            else if (!retBeleg.Editiermodus)
                {
                // Documents in edit mode skip the version check, so the instance being edited is
                // never replaced by a reload.
                if (BelegVersionChanged (BelegID, retBeleg.RowLockerVersion))
                    {
                    retBeleg = BelegLaden (BelegID, this, true, PrüfungGaebModus);
                    // The reloaded instance is stored only when the ID is still listed; no new
                    // entry is created here.
                    if (dictWeakRefs.ContainsKey (BelegID))
                        dictWeakRefs [BelegID].Target = retBeleg;
                    }
                }

            return retBeleg;
            }

                
        /// <summary>
        /// A null token does nothing. Otherwise every live document leaves edit mode with this
        /// token, and dead entries are skipped after the purge.
        /// </summary>
        public override void LeaveEditmode (Token Token)
            {
            if (Token != null)
                {
                UnderTaker ();
                foreach (WeakReference w in dictWeakRefs.Values)
                    {
                    if (w.IsAlive)
                        {
                        IBeleg b = w.Target as IBeleg;
                        b.LeaveEditmode (false, Token, b);
                        }
                    }
                }
            }


        /// <summary>
        /// Resets the temporary edit state of every live document.
        /// </summary>
        public override void LeaveTempEditmode ()
            {
            UnderTaker ();
            foreach (WeakReference w in dictWeakRefs.Values)
                {
                if (w.IsAlive)
                    (w.Target as BelegBase).ResetTempEditiermodus ();
                }
            }

            
        /// <summary>
        /// Null counts as removed. ContainsBeleg makes a dead entry disappear before this check, so
        /// removing a collected document returns false.
        /// </summary>
        public override bool Remove_Beleg (BelegBase Beleg, bool Notify)
            {
            if (Beleg == null)
                return true;
          
            bool retValue = false;
            int belegID = Beleg.ID;

            if (ContainsBeleg (belegID))
                {
                Trace.WriteLineIf (Notify, "REMOVE BELEG (WEAK) " + TRACE_Kennung () + " " + Beleg.TRACE_Kennung (), "><<°>");
                Beleg.ClearBelegController (Notify);
                RemoveGesperrtenBeleg (belegID);
                retValue = dictWeakRefs.Remove (belegID);
                }

            return retValue;
            }

            
        /// <summary>
        /// A null token clears the row lock token of every live document that has one; a given
        /// token clears only documents holding an equal token.
        /// </summary>
        public override void RemoveToken (Token Token)
            {
            UnderTaker ();
            if (Token == null)
                {
                foreach (WeakReference w in dictWeakRefs.Values)
                    {
                    if (w.IsAlive)
                        {
                        BelegBase b = w.Target as BelegBase;
                        if (b.RowLockerToken != null)
                            b.SetRowLockerToken (null);
                        }
                    }
                }
            else
                {
                foreach (WeakReference w in dictWeakRefs.Values)
                    {
                    if (w.IsAlive)
                        {
                        BelegBase b = w.Target as BelegBase;
                        if (Token.Equals(b.RowLockerToken))
                            b.SetRowLockerToken (null);
                        }
                    }
                }
            }


        /// <summary>
        /// Saves live documents that are both modified and in edit mode.
        /// </summary>
        public override void SaveModified ()
            {
            UnderTaker ();
            foreach (WeakReference w in dictWeakRefs.Values)
                {
                if (w.IsAlive)
                    {
                    BelegBase b = w.Target as BelegBase;
                    if (b.Modified && b.Editiermodus)
                        b.Save ();
                    }
                }
            }

                

        /// <summary>
        /// Writes only a trace line; TransferBeleg calls it after a target replaced an older copy
        /// (result 2).
        /// </summary>
        public override void SYNC ()
            {
            // Weak Belegcontroller müssen nicht syncronisiert werden
            Trace.WriteLine ("Debugger.Break", "><<°>");
            }

                

        /// <summary>
        /// Re-syncs the positions of live, non-deleted documents after a rollback: all of them when
        /// NurBelegeImEditiermodus is false, only those in edit mode when it is true.
        /// </summary>
        public override void SYNC_after_Rollback (bool NurBelegeImEditiermodus)
            {
            UnderTaker ();
            foreach (WeakReference w in dictWeakRefs.Values)
                {
                if (w.IsAlive)
                    {
                    BelegBase b = w.Target as BelegBase;
                    if (!b.IsDeleted)
                        {
                        if (!NurBelegeImEditiermodus || (NurBelegeImEditiermodus && b.Editiermodus))
                            b.Sync_Belegpositionen_Intern ();
                        }
                    }
                }
            }


        /// <summary>
        /// Moves every live document that passes the filters to ZielBelegController. It does
        /// nothing when disposed, when the target is null or this controller, or when no entries
        /// are held.
        /// </summary>
        public override void TransferAlleBelege (BelegController ZielBelegController, bool OhneGesperrteBelege, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege, Token ReferenzToken)
            {
            if (disposed)
                return;

            if (ZielBelegController != null && !this.Equals (ZielBelegController) && (dictWeakRefs.Count > 0))
                {
                UnderTaker ();
                // Dead entries are purged before the keys are copied into a queue, so the loop
                // works through a snapshot rather than the changing dictionary.
                Queue <int> transKeys = new Queue<int> (dictWeakRefs.Keys);

                // Bei der wachsenden Kapazität des Belegcontrollers wird jeder Beleg ins Ziel übernommen
                // und aus der Quelle entfernt
                while (transKeys.Count > 0)
                    {
                    int transKey = transKeys.Dequeue ();
                    WeakReference r = dictWeakRefs [transKey];
                    if (r != null)
                        {
                        if (r.IsAlive)
                            {
                            BelegBase transBeleg = r.Target as BelegBase;
                            if (transBeleg != null)
                                {
                                if (!transBeleg.IsDeleted)
                                    {
                                    // Filters as in the strong controller: skip deleted documents,
                                    // skip documents in edit mode when OhneGesperrteBelege is set,
                                    // and require an equal RowLockerToken when ReferenzToken is
                                    // given.
                                    if (!OhneGesperrteBelege || (OhneGesperrteBelege && !transBeleg.Editiermodus))
                                        {
                                        if ((ReferenzToken == null) ||
                                            (ReferenzToken != null && ReferenzToken.Equals (transBeleg.RowLockerToken)))
                                            {
                                            
                                            // The lock moves with the document; during
                                            // BelegImÜberführungsModus or ÜberführungsModus the
                                            // source keeps its lock entry too.
                                            if (transBeleg.Editiermodus)
                                                {
                                                if (!BelegImÜberführungsModus && !ÜberführungsModus)
                                                    RemoveGesperrtenBeleg (transKey);

                                                ZielBelegController.AddGesperrtenBeleg (transKey);
                                                }

                                            TransferBeleg_Q2Z (ZielBelegController, transBeleg, IgnoriereAlteBelege, TransferiereAuchHauptbelege);
                                            }                                            
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        
        /// <summary>
        /// Moves one live document to ZielBelegController. It returns null when disposed, when the
        /// ID is missing or when its target was collected. If the target is this controller, the
        /// document is returned and stays listed here.
        /// </summary>
        public override BelegBase TransferBeleg (BelegController ZielBelegController, int BelegID, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege)
            {
            if (disposed)
                return null;

            BelegBase transBeleg = null;

            UnderTaker ();

            WeakReference r;

            // Prüfung: referenzierter Beleg noch gültig?
            if (dictWeakRefs.TryGetValue (BelegID, out r) && r.IsAlive)
                {
                transBeleg = r.Target as BelegBase;
                // Selbst-Kopie verhindern
                if (!this.Equals (ZielBelegController))                                         // Transfer auf sich selbst
                    {
                    // Referenz in Liste entfernen                    
                    if (dictWeakRefs.Remove (BelegID))
                        {
                        // The target's Add_or_Replace_Beleg also makes the target the document's
                        // owner when it adds a new entry.
                        int retVal = ZielBelegController.Add_or_Replace_Beleg (transBeleg, IgnoriereAlteBelege);

                        // Veraltete Belegkopien werden im Ziel-BelegController ausgetauscht,
                        // SYNC() löst den Austausch der Belege aus
                        if (retVal == 2)
                            SYNC ();
                
                        // While BelegImÜberführungsModus or ÜberführungsModus is set, the source
                        // keeps its lock entry in addition to the target's.
                        if (transBeleg.Editiermodus)
                            {
                            if (!BelegImÜberführungsModus && !ÜberführungsModus)
                                RemoveGesperrtenBeleg (BelegID);
                            ZielBelegController.AddGesperrtenBeleg (BelegID);
                            }

                        Remove_Beleg (transBeleg, false);
                        }
                    }
                }
            else
                {
                // Kein Beleg von der eigenen Fa. angeliefert
                transBeleg = null;
                }
            return transBeleg;
            }

               
        /// <summary>
        /// Removes every entry whose target has been collected. Dead keys are collected in a first
        /// pass and removed in a second, because removing entries while enumerating Keys raises an
        /// error. Any exception is swallowed, leaving the remaining entries for a later run.
        /// </summary>
        private void UnderTaker ()
            {
            try
                {
                if (dictWeakRefs.Count > 0)
                    {
                    // Keys speichern, denn die KeyCollection liefert nach Remove einen Fehler
                    List <int> keyList = new List <int> ();

                    foreach (int i in dictWeakRefs.Keys)
                        {
                        if (!dictWeakRefs [i].IsAlive)
                            keyList.Add (i);
                        }
                    if (keyList.Count > 0)
                        {
                        Trace.WriteLine ("UNDERTAKER Keys=" + keyList.Count.ToString (), "><<°>");
                        foreach (int i in keyList)
                            dictWeakRefs.Remove (i);
                        }
                    }
                }
            catch
                {
                }
            }
            

        /// <summary>
        /// Erzeugt einen WeakBelegController.
        /// </summary>
        /// <param name="AllowEditModeTransfer">Gibt an, ob Editiermodus-Belege auch von anderen Modulen 
        /// über die Belegliste datenrelevant genutzt werden kann (z.B. von einem Mahnvorgang - nein!).</param>
        public static BelegController CreateBelegController (bool AllowEditModeTransfer = false)
            {
            // A generated name is used when none is given.
            return new BelegControllerWeak (AllowEditModeTransfer, GenName ());
            }


        public static BelegController CreateBelegController (bool AllowEditModeTransfer, string Name)
            {
            // Null, empty and whitespace-only names all fall back to a generated name.
            if (Name == null || Name == "" || Name.Trim () == "")
                Name = GenName ();

            return new BelegControllerWeak (AllowEditModeTransfer, Name);
            }
        }
    }
