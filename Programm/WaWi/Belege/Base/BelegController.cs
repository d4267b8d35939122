/*
 * Abstract base for a controller that holds loaded documents by ID. It also tracks the
 * main-document IDs it has locked, the highest row-locker token number per document, and a cache
 * of ledger accounts. Each instance takes a unique number from a static counter and registers
 * itself through a WeakReference in one of two static registries, temporary or permanent. Remove
 * takes it out of its registry, and CleanUp releases locks and disposes all live controllers.
 * Static helpers read a document's type from einkaufbeleg, construct an EinkaufsBeleg or
 * VerkaufsBeleg, and can then load its positions. Transfers move a document from a source
 * controller to a target controller, with TransferBeleg_Q2Z handing the work to the target's
 * TransferBeleg_Z2Q.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WaWi.Belege.Einkauf;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verkauf;
using DatabaseLibrary;
using FiBuModul.Sachkonto;

namespace WaWi.Belege.Base
{
    public abstract class BelegController : IDisposable
    {
        /// <summary>
        /// Captured from DbConnection.Current in the constructor and used by all instance queries,
        /// while the static BelegKopfLaden queries DbConnection.Current directly.
        /// </summary>
        protected DbConnection dbConn;
        public bool AllowEditModeTransfer;
        public bool BelegImÜberführungsModus;
        protected bool disposed;
        /// <summary>
        /// Cleared by Remove, and by DoCleanUp just before it calls Dispose.
        /// </summary>
        public bool DisposeSperre;
        private bool versionLock;
        public bool ÜberführungsModus;
        /// <summary>
        /// Key of this controller in the static registries; it is assigned under the lock, so two
        /// instances never get the same number.
        /// </summary>
        public readonly int Nummer;
        /// <summary>
        /// Trace category passed to every Trace.WriteLine in this class.
        /// </summary>
        private const string tagFish = "><<°>";

        public abstract BelegBase this[int Index] { get; }

        /// <summary>
        /// Filled on first request in SachkontoLaden, so repeated lookups of one ID on this
        /// controller return the same SachKonto instance.
        /// </summary>
        private readonly Dictionary<int, FiBuModul.Sachkonto.SachKonto> sachkonten = new Dictionary<int, FiBuModul.Sachkonto.SachKonto>();
        public abstract ZDictionary<int, BelegBase> Belege { get; }

        /// <summary>
        /// The Temporary argument picks the registry here, while Remove and ToString use the
        /// abstract IsTemporary, so a derived class must keep the two consistent or Remove looks in
        /// the wrong dictionary.
        /// </summary>
        protected BelegController(bool AllowEditModeTransfer, string Name, bool Temporary)
        {
            lock (locker)
            {
                // Pre-increment inside the lock: the first controller gets 1, the next 2, and so
                // on.
                Nummer = ++counter;
            }
            // An empty or null name falls back to GenName, which is the name of the calling method
            // found on the stack.
            this.Name = string.IsNullOrEmpty(Name) ? GenName() : Name;
            dbConn = DbConnection.Current;
            this.AllowEditModeTransfer = AllowEditModeTransfer;
            if (Temporary)
            {
                // For example, Name "Import" with Nummer 7 becomes "Import [TMP #7]".
                this.Name += string.Format(" [TMP #{0}]", Nummer);
                // Registration is weak, so the registry alone does not keep the controller from
                // being collected; Dictionary.Add would throw on a repeated key, which the unique
                // Nummer avoids.
                lock (locker) dictTempBelegController.Add(Nummer, new WeakReference(this));
            }
            else
            {
                lock (locker) dictBelegController.Add(Nummer, new WeakReference(this));
            }
            Trace.WriteLine("ctor " + TRACE_Kennung(), tagFish);
        }

        public abstract bool IsTemporary { get; }

        public abstract int Count { get; }

        public abstract int Add_or_Replace_Beleg(BelegBase Beleg, bool IgnoriereAlteBelege);

        public abstract void Clear();

        public abstract bool ContainsBeleg(int BelegID);

        public abstract void Dispose();

        public abstract bool Entferne_Belege(int AusnahmeBelegID);

        public ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List => gesperrteBelegIDs.AsReadOnly();

        protected abstract FolgeArtikelPosition FindeFolgebelegArtikelPosition(int ID);

        /// <summary>
        /// The parent is held weakly, so a child does not keep its parent alive; Parent returns
        /// null once the parent has been collected.
        /// </summary>
        protected WeakReference parentWR = new WeakReference(null);
        /// <summary>
        /// Main-document IDs this controller has locked; released by AlleGesperrtenBelegFreigeben
        /// or RemoveGesperrtenBeleg.
        /// </summary>
        private readonly ZSortedList<int> gesperrteBelegIDs = new ZSortedList<int>();
        /// <summary>
        /// Document IDs already version-checked while VersionLock is on.
        /// </summary>
        private readonly ZSortedList<int> versionLockList = new ZSortedList<int>();
        /// <summary>
        /// Maps a document ID to the highest token number passed to SetRowLockerToken for it.
        /// </summary>
        private readonly ZDictionary<int, int> tok_tok = new ZDictionary<int, int>();
        public BelegController Parent
        {
            get { return parentWR.IsAlive ? parentWR.Target as BelegController : null; }
            set
            {
                // Assigning the controller itself, or the parent it already has, does nothing and
                // writes no trace.
                if (!Equals(value) && !Equals(Parent, value))
                {
                    var eigeneKennung = this == null ? "[NULL]" : TRACE_Kennung();
                    var parentKennung = value == null ? "[NULL]" : value.TRACE_Kennung();
                    Trace.WriteLine("SET PARENT " + eigeneKennung + " für " + parentKennung, tagFish);
                    this.parentWR.Target = value;
                }
            }
        }

        public bool IsDisposed => disposed;

        public abstract BelegBase Lade_Beleg(int BelegID, bool PrüfungGaebModus = false);

        public abstract void LeaveEditmode(Token Token);

        public abstract void LeaveTempEditmode();

        public readonly string Name = "";

        public bool VersionLock
        {
            get { return versionLock; }
            // Switching the lock off empties the checked list, so the next lock period checks
            // every document again.
            set
            {
                if (!value) versionLockList.Clear();
                versionLock = value;
            }
        }

        public bool AddGesperrtenBeleg(int BelegID) => gesperrteBelegIDs.Add(BelegID);

        public void AlleGesperrtenBelegFreigeben() => AlleGesperrtenBelegFreigeben(0);

        /// <summary>
        /// Works on a queue snapshot of the locked IDs because entries are removed from
        /// gesperrteBelegIDs inside the loop. The excepted ID stays locked; the parameterless
        /// overload passes 0. IDs this controller does not hold are only dropped from the list.
        /// </summary>
        public void AlleGesperrtenBelegFreigeben(int AusnahmeBelegID)
        {
            var queue = new Queue<int>(gesperrteBelegIDs);
            while (queue.Count > 0)
            {
                var belegID = queue.Dequeue();
                if (belegID != AusnahmeBelegID)
                {
                    if (ContainsBeleg(belegID))
                    {
                        var beleg = Lade_Beleg(belegID);
                        // A temporary edit mode is reset in preference; otherwise a document in
                        // edit mode leaves it using its own RowLockerToken.
                        if (beleg.TempEditiermodus)
                            beleg.ResetTempEditiermodus();
                        else if (beleg.Editiermodus)
                            beleg.LeaveEditmode(false, false, beleg.RowLockerToken, beleg, true);
                    }
                    gesperrteBelegIDs.Remove(belegID);
                }
            }
        }

        /// <summary>
        /// While VersionLock is on, the database is queried at most once per document. For example,
        /// the first check of ID 5 records 5 and compares the stored version, and a second check of
        /// 5 returns false at once. With the lock off, every call queries.
        /// </summary>
        protected bool BelegVersionChanged(int BelegID, int Version)
        {
            if (versionLock && versionLockList.ContainsKey(BelegID)) return false;
            if (versionLock) versionLockList.Add(BelegID);
            var sql = string.Format("SELECT (VersionHash{0} FROM einkaufbeleg WHERE BelegID={1}", DataRowLocker.Term1, BelegID);
            // Any difference between the given Version and the stored value counts as a change.
            return Version != Convert.ToInt32(dbConn.getScalar(sql));
        }

        /// <summary>
        /// Purchase documents ignore Token and Typschlüssel. A type that is neither purchase nor
        /// sales throws an ApplicationException with a translated message.
        /// </summary>
        public BelegBase Erzeuge_Beleg(BelegTyp Belegtyp, Token Token = null, TypSchlüssel Typschlüssel = default(TypSchlüssel))
        {
            BelegBase beleg = null;
            if (BelegTypen.IstEinkaufbeleg(Belegtyp))
                beleg = new EinkaufsBeleg(Belegtyp, this);
            else if (BelegTypen.IstVerkaufbeleg(Belegtyp))
                beleg = new VerkaufsBeleg(Belegtyp, this, Token, Typschlüssel);
            if (beleg == null)
                throw new ApplicationException(Sprachtools.Translate("Unbekannter Belegtyp"));
            return beleg;
        }

        public bool HatGesperrtenBeleg(int BelegID) => HatGesperrtenBeleg(BelegID, true);

        public bool HatGesperrtenBeleg(int BelegID, bool AuchParentNutzen)
        {
            // The parent is asked with AuchParentNutzen false, so only one level up is searched
            // and grandparents are not.
            return gesperrteBelegIDs.ContainsKey(BelegID) || Parent != null && AuchParentNutzen && Parent.HatGesperrtenBeleg(BelegID, false);
        }

        /// <summary>
        /// Asks the derived class first. If that finds nothing, it reads the owning BelegID from
        /// einkaufartikelpositionen, loads that document and looks up the position there. It
        /// returns null when no row exists.
        /// </summary>
        public FolgeArtikelPosition Lade_FolgebelegArtikelPosition(int BelegPositionID)
        {
            var position = FindeFolgebelegArtikelPosition(BelegPositionID);
            if (position != null)
                return position;
            var sql = string.Format("SELECT BelegID FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID={0}", BelegPositionID);
            var obj = dbConn.getScalar(sql);
            if (obj != null)
            {
                var belegID = Convert.ToInt32(obj);
                return Lade_FolgebelegArtikelPosition(Lade_Beleg(belegID), BelegPositionID);
            }
            return null;
        }

        public FolgeArtikelPosition Lade_FolgebelegArtikelPosition(int BelegID, int BelegPositionID)
        {
            var beleg = Lade_Beleg(BelegID);
            return beleg != null ? Lade_FolgebelegArtikelPosition(beleg, BelegPositionID) : null;
        }

        public FolgeArtikelPosition Lade_FolgebelegArtikelPosition(IBeleg Beleg, int BelegPositionID)
        {
            // Returns null for a null document, for a main document (IstHauptbeleg), or when the
            // position found is not a FolgeArtikelPosition.
            return Beleg != null && !BelegTypen.IstHauptbeleg(Beleg.BelegTyp)
                ? Beleg.ArtikelPositionen.GetByID(BelegPositionID, false) as FolgeArtikelPosition
                : null;
        }

        public BasisArtikelPosition Lade_HauptbelegArtikelPosition(int BelegPositionID)
        {
            // The owning document ID comes from bestellungartikelpositionen; no row gives null.
            var sql = string.Format("SELECT BestellungID FROM bestellungartikelpositionen WHERE BestellungArtikelPositionenID={0}", BelegPositionID);
            var obj = dbConn.getScalar(sql);
            return obj != null ? Lade_HauptbelegArtikelPosition(Lade_Beleg(Convert.ToInt32(obj)), BelegPositionID) : null;
        }

        public BasisArtikelPosition Lade_HauptbelegArtikelPosition(int BelegID, int BelegPositionID)
        {
            var beleg = Lade_Beleg(BelegID);
            return beleg != null ? Lade_HauptbelegArtikelPosition(beleg, BelegPositionID) : null;
        }

        public BasisArtikelPosition Lade_HauptbelegArtikelPosition(IBeleg Beleg, int BelegPositionID)
        {
            // The null-conditional returns null when Lade_Beleg found no document.
            return Beleg?.ArtikelPositionen.GetByID(BelegPositionID, true) as BasisArtikelPosition;
        }

        /// <summary>
        /// Takes the controller out of the registry matching IsTemporary, under the shared lock;
        /// the trace is written only if an entry was actually removed.
        /// </summary>
        protected void Remove()
        {
            lock (locker)
            {
                DisposeSperre = false;
                if (IsTemporary)
                {
                    if (dictTempBelegController.Remove(Nummer))
                        Trace.WriteLine("REMOVE BC (WEAK) " + TRACE_Kennung(), tagFish);
                }
                else
                {
                    if (dictBelegController.Remove(Nummer))
                        Trace.WriteLine("REMOVE BC (STRONG) " + TRACE_Kennung(), tagFish);
                }
            }
        }

        public bool RemoveGesperrtenBeleg(int BelegID) => gesperrteBelegIDs.Remove(BelegID);

        public abstract bool Remove_Beleg(BelegBase beleg, bool Notify);

        public bool Remove_Beleg(int BelegID, bool Notify = true)
        {
            var beleg = this[BelegID];
            // Returns false without calling the abstract overload when the indexer yields no
            // document for the ID.
            return beleg != null && Remove_Beleg(beleg, Notify);
        }
        public FiBuModul.Sachkonto.SachKonto SachkontoLaden(int ID)
        {
            if (!sachkonten.TryGetValue(ID, out var kto))
            {
                kto = new FiBuModul.Sachkonto.SachKonto(ID);
                sachkonten.Add(ID, kto);
            }
            return kto;
        }

        /// <summary>
        /// A null token forgets the entry; otherwise only a higher number replaces the stored one.
        /// For example, tokens 3, 5 and 4 in that order leave 5.
        /// </summary>
        public void SetRowLockerToken(int BelegID, Token Token)
        {
            if (Token == null)
            {
                tok_tok.Remove(BelegID);
                return;
            }
            if (tok_tok.ContainsKey(BelegID))
            {
                if (tok_tok[BelegID] < Token.Nr)
                {
                    tok_tok[BelegID] = Token.Nr;
                }
            }
            else
            {
                tok_tok.Add(BelegID, Token.Nr);
            }
        }

        /// <summary>
        /// For example, "Import #7 (WEAK)" for a temporary controller.
        /// </summary>
        public override string ToString() => $"{Name} #{Nummer} ({(IsTemporary ? "WEAK" : "STRONG")})";

        public abstract void RemoveToken(Token Token);

        public abstract void SaveModified();

        public abstract void SYNC();

        public string TRACE_Kennung()
        {
            return $"BelegController Nr. {Nummer} ({Name} / {(IsTemporary ? "WEAK" : "STRONG")})";
        }

        public abstract void SYNC_after_Rollback(bool NurBelegeImEditiermodus);

        public abstract BelegBase TransferBeleg(BelegController ZielBelegController, int BelegID, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege);

        public abstract void TransferAlleBelege(BelegController ZielBelegController, bool OhneGesperrteBelege, bool IgnoriereAlteBelege, bool InklHauptbelege, Token ReferenzToken);

        /// <summary>
        /// Called on the source, with the target as the argument; the target runs TransferBeleg_Z2Q
        /// with this controller as the source.
        /// </summary>
        public void TransferBeleg_Q2Z(BelegController ZielBelegController, BelegBase Beleg, bool IgnoriereAlteBelege = false, bool TransferiereAuchHauptbelege = false)
        {
            ZielBelegController.TransferBeleg_Z2Q(this, Beleg, IgnoriereAlteBelege, TransferiereAuchHauptbelege);
        }

        private void TransferBeleg_Z2Q(BelegController QuellBelegController, BelegBase Beleg, bool IgnoriereAlteBelege, bool TransferiereAuchHauptbelege)
        {
            // Nothing happens for a null or deleted document, a null source, or a source equal to
            // this target.
            if (Beleg != null && QuellBelegController != null && !Beleg.IsDeleted && !Equals(QuellBelegController))
            {
                try
                {
                    // A result of 2 from Add_or_Replace_Beleg triggers a SYNC of this controller.
                    // Any exception from adding or from removing at the source is passed on to the
                    // caller, and the main-document step below does not run.
                    if (Add_or_Replace_Beleg(Beleg, IgnoriereAlteBelege) == 2) SYNC();
                    // The document is removed from the source with Notify false after it has been
                    // added here.
                    QuellBelegController.Remove_Beleg(Beleg, false);
                }
                catch { throw; }
                // Each main document the source still holds and this controller lacks is
                // transferred by the source, with TransferiereAuchHauptbelege true, so its own
                // main documents follow as well.
                if (TransferiereAuchHauptbelege)
                {
                    foreach (var hauptbelegID in Beleg.HauptbelegeIDs_Komplett)
                    {
                        if (!ContainsBeleg(hauptbelegID) && QuellBelegController.ContainsBeleg(hauptbelegID))
                            QuellBelegController.TransferBeleg(this, hauptbelegID, IgnoriereAlteBelege, true);
                    }
                }
            }
        }

        #region STATIC METHODS

        /// <summary>
        /// Registries keyed by Nummer; they hold weak references so registration does not keep
        /// controllers alive.
        /// </summary>
        private static readonly Dictionary<int, WeakReference> dictBelegController = new Dictionary<int, WeakReference>();
        private static readonly Dictionary<int, WeakReference> dictTempBelegController = new Dictionary<int, WeakReference>();

        private static int counter = 0;
        private static readonly object locker = new object();

        /// <summary>
        /// Each call creates a new weak controller to own the new document.
        /// </summary>
        public static BelegBase BelegErzeugen(BelegTyp Belegtyp, Token Token) => CreateBelegControllerWeak().Erzeuge_Beleg(Belegtyp, Token);
        public static BelegBase BelegKopfLaden(int BelegID) => BelegKopfLaden(BelegID, null);
        /// <summary>
        /// ID 0 returns null without a query. Any failure is wrapped in an ApplicationException
        /// that carries the translated not-found text followed by the inner message, and this
        /// includes an unknown type.
        /// </summary>
        public static BelegBase BelegKopfLaden(int BelegID, BelegController Belegcontroller, bool PrüfungGaebModus = false)
        {
            if (BelegID == 0) return null;
            try
            {
                if (Belegcontroller == null) Belegcontroller = CreateBelegControllerWeak();
                var sql = string.Format("SELECT Belegtyp FROM einkaufbeleg WHERE BelegID={0}", BelegID);
                var obj = DbConnection.Current.getScalar(sql);
                // A missing row gives a null scalar, which Convert.ToInt32 turns into 0 before the
                // type checks.
                var belegtyp = (BelegTyp)Convert.ToInt32(obj);
                BelegBase beleg = null;
                if (BelegTypen.IstEinkaufbeleg(belegtyp))
                    beleg = new EinkaufsBeleg(BelegID, Belegcontroller, PrüfungGaebModus);
                else if (BelegTypen.IstVerkaufbeleg(belegtyp))
                    beleg = new VerkaufsBeleg(BelegID, Belegcontroller, PrüfungGaebModus);
                if (beleg == null)
                    throw new ApplicationException(Sprachtools.Translate("Unbekannter Belegtyp"));
                Trace.WriteLine("BELEG LADEN " + Belegcontroller.TRACE_Kennung() + " " + beleg.TRACE_Kennung(), tagFish);
                return beleg;
            }
            catch (Exception e)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Der gewünschte Beleg (ID={0}) konnte nicht gefunden werden.", BelegID) + "\r\n\r\n"
                    + e.Message);
            }
        }
        public static BelegBase BelegLaden(int BelegID, bool PrüfungGaebModus = false) => BelegLaden(BelegID, null, true, PrüfungGaebModus);
        /// <summary>
        /// Loads the header and, if asked, the positions. For invoice types, it then loads the
        /// delivery address of each follow-up position.
        /// </summary>
        public static BelegBase BelegLaden(int BelegID, BelegController Belegcontroller, bool PositionenLaden, bool PrüfungGaebModus = false)
        {
            BelegBase beleg;
            beleg = BelegKopfLaden(BelegID, Belegcontroller, PrüfungGaebModus);
            if (beleg != null & PositionenLaden) beleg.LadePositionen();
            if (beleg?.ArtikelPositionen != null && BelegTypen.IstRechnungsbeleg(beleg.BelegTyp))
            {
                foreach (IArtikelPosition position in beleg.ArtikelPositionen)
                {
                    var folgeArtikelPosition = position as FolgeArtikelPosition;
                    if (folgeArtikelPosition != null)
                    {
                        var superPosition = position as SuperPosition;
                        if (superPosition != null)
                        {
                            // For a SuperPosition, only its first sub-position loads the address,
                            // and an empty one is skipped.
                            if (superPosition.Count > 0)
                                (superPosition.GetPositionsCollection()[0] as FolgeArtikelPosition)?.Lieferanschriftladen();
                        }
                        else
                            folgeArtikelPosition.Lieferanschriftladen();
                    }
                }
            }
            return beleg;
        }

        public static void CleanUp()
        {
            // Permanent controllers are cleaned up first, then temporary ones.
            DoCleanUp(dictBelegController);
            DoCleanUp(dictTempBelegController);
        }

        /// <summary>
        /// Overloads without AllowEditModeTransfer pass false or use the factory's default.
        /// </summary>
        public static BelegController CreateBelegControllerStrong() => BelegControllerStrong.CreateBelegController();
        public static BelegController CreateBelegControllerStrong(bool AllowEditModeTransfer) => BelegControllerStrong.CreateBelegController(AllowEditModeTransfer);
        public static BelegController CreateBelegControllerStrong(string Name) => BelegControllerStrong.CreateBelegController(false, Name);
        public static BelegController CreateBelegControllerStrong(bool AllowEditModeTransfer, string Name) => BelegControllerStrong.CreateBelegController(AllowEditModeTransfer, Name);
        public static BelegController CreateBelegControllerWeak() => BelegControllerWeak.CreateBelegController();
        public static BelegController CreateBelegControllerWeak(bool AllowEditModeTransfer) => BelegControllerWeak.CreateBelegController(AllowEditModeTransfer);

        /// <summary>
        /// Copies the references into an array so the loop does not enumerate the dictionary while
        /// controllers are being disposed. Errors from releasing locks or from Dispose are
        /// swallowed, so one controller cannot stop the rest, and the dictionary is cleared
        /// afterwards, dead references included.
        /// </summary>
        private static void DoCleanUp(Dictionary<int, WeakReference> dict)
        {
            if (dict == null || dict.Count == 0) return;
            var referenzen = new WeakReference[dict.Count];
            dict.Values.CopyTo(referenzen, 0);
            for (int i = referenzen.Length - 1; i >= 0; i--)
            {
                var wr = referenzen[i];
                try
                {
                    var bc = wr.Target as BelegController;
                    if (bc != null)
                    {
                        try
                        {
                            bc.AlleGesperrtenBelegFreigeben();
                        }
                        catch { }
                        // DisposeSperre is cleared before Dispose is called.
                        bc.DisposeSperre = false;
                        bc.Dispose();
                    }
                }
                catch { }
            }
            dict.Clear();
        }

        /// <summary>
        /// Walks the stack from frame 0, which is GenName itself, and skips constructors, GenName
        /// and CreateBelegController* frames. It returns the first other method name, usually the
        /// caller of a factory. If every frame is skipped, the last name examined is returned.
        /// </summary>
        public static string GenName()
        {
            var s = new StackTrace();
            var i = 0;
            string n;
            do
            {
                n = s.GetFrame(i++).GetMethod().Name;
                if (n.StartsWith(".ctor") || n.StartsWith(nameof(GenName)) || n.StartsWith("CreateBelegController")) continue;
                break;
            } while (i < s.FrameCount);
            return n;
        }
        #endregion
    }
}
