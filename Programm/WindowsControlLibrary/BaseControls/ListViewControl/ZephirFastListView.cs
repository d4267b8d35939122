/*
 * Shows records in a virtual-mode ListView and builds each row's ListViewItem only when it is
 * needed. Data comes in as a list of records, each wrapped in a VirtualItem. Rows are built from
 * the ColumnDescriptors in column order and cached inside their item. Three counters decide when a
 * cached row is stale: version changes with the data, lviGeneration with each
 * SynchronisiereZustand call, and statusVersion with the columns. When a new-entry row is shown it
 * takes ListView index 0, so every record sits one list index below its position in
 * VirtuelleItems, and the index helpers convert between the two.
 */
using Forms.Notifications;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using WindowsControlLibrary.SpecialControls;
using LV = System.Windows.Forms.ListViewItem;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    /// <summary>
    /// Listview ohne Reflection mit Virtual Mode und Caching
    /// 1. Spalten setzen durch "Init" (Columns)
    /// 2. Datensätze setzen durch "Init" (DataModels)
    /// 
    /// Alternativ via List
    /// </summary>
    [ToolboxItem(true)]
    public class ZephirFastListView : BaseEditableListView
    {
        /// <summary>
        /// Optional projection for a row's Tag; when null, BaueLvi stores the item's DatensatzID as
        /// the Tag.
        /// </summary>
        internal Func<IVirtualItem, Object> lviTagPfad;
        /// <summary>
        /// Fallback tooltip source used by the hover tooltip when no column descriptor supplies
        /// text for the hovered cell.
        /// </summary>
        internal Func<IVirtualItem, String> tooltipLader;
        /// <summary>
        /// Runs after the column descriptors have filled a row, so it can override cell values or
        /// styling.
        /// </summary>
        internal Action<IVirtualItem> lviAktion = null;
        /// <summary>
        /// Shared placeholder row, created lazily with one empty string per column at that moment;
        /// it is returned whenever a real row must not or cannot be built.
        /// </summary>
        protected LV leer;

        /// <summary>
        /// Created together with spaltenkopfFenster and disposed again in DisposeExtraRessourcen.
        /// </summary>
        private ToolTip spaltenToolTip = null;
        /// <summary>
        /// Snapshot of the selected records taken when the parent form becomes hidden; while it is
        /// non-null, SelectedDatensätze and SelektierterDatensatz return it instead of reading
        /// SelectedIndices.
        /// </summary>
        private List<Object> ausgewählteDatensätzeOnClosing = null;
        private SpaltenkopfFenster spaltenkopfFenster = null;
        /// <summary>
        /// Column descriptors sorted by header index; rebuilt by LadeSpaltenCache only when
        /// statusVersion has moved past letzteSpaltenCacheVersion.
        /// </summary>
        private ColumnDescriptor[] columnDescriptorCacheSortiert;
        protected bool erzwingeNächstesLaden = false;
        private bool mutex_VirtualItemsAuswahlVerändert;
        /// <summary>
        /// Makes InitSpalte set up the header tooltips only on its first call.
        /// </summary>
        private bool spaltenkopftooltipintialisiert;
        /// <summary>
        /// Ensures the parent form's VisibleChanged handler is attached at most once.
        /// </summary>
        private bool visibleChangedInitiert = false;
        /// <summary>
        /// Maps a DatensatzID, boxed as an object, to its position in VirtuelleItems; this is not a
        /// ListView index. AktualisiereIndexTabelle rebuilds it.
        /// </summary>
        public Dictionary<Object, Int32> IndexTabelle = new Dictionary<Object, Int32>();

        public event EventHandler<int?> AnzahlVerändert;

        /// <summary>
        /// Number of rows past the first visible row that this_RetrieveVirtualItem will build on
        /// demand.
        /// </summary>
        public const Int32 CACHE_SIZE = 50;
        /// <summary>
        /// Keyed by ColumnHeader.Index; a second InitSpalte for the same header replaces the
        /// earlier descriptor.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Dictionary<Int32, ColumnDescriptor> ColumnDescriptors { get; } = new Dictionary<Int32, ColumnDescriptor>();
        /// <summary>
        /// Records in display order; SortBy replaces the whole list, so keep no reference to it
        /// across a sort.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<IVirtualItem> VirtuelleItems { get; protected set; } = new List<IVirtualItem>();

        /// <summary>
        /// Incremented by every SynchronisiereZustand call; a cached row built under an older
        /// generation is rebuilt on its next LadeLvi.
        /// </summary>
        private Int32 lviGeneration = 0;
        /// <summary>
        /// The statusVersion for which columnDescriptorCacheSortiert was built.
        /// </summary>
        private int letzteSpaltenCacheVersion;

        /// <summary>
        /// Da es verschiedene Arten / Konstruktoren gibt, um eine VirtualItem zu machen,
        /// hier die Abstraktion, um den Tag immer korrekt buildn zu können
        /// </summary>
        protected internal class VirtualItem<TDatensatz> : IVirtualItem<TDatensatz>, IVirtualItem
        {
            /// <summary>
            /// Per-column tooltip overrides keyed by column index; the hover tooltip reads them
            /// first, and Entladen clears them.
            /// </summary>
            public Dictionary<int, string> TooltipTexte { get; } = new Dictionary<int, string>();

            public ZephirFastListView elter;
            LV lvi = null;


            #region IVirtualItem

            /// <summary>
            /// A static field in a generic class is separate for each closed type, so each
            /// TDatensatz has its own counter; Interlocked keeps increments atomic.
            /// </summary>
            static int idGenerator = 0;

            /// <summary>
            /// The elter.version value at the last build; -1 marks the item as unloaded.
            /// </summary>
            int letzteVersion = -1;
            int lviVersion = -1;

            /// <summary>
            /// Picks the ID in this order: the explicit ID, then the ID of an IDatenbankZeile
            /// record, then a generated number. Items of a ZephirSqlListView skip the generated
            /// number and keep a null ID.
            /// </summary>
            public VirtualItem(ZephirFastListView Elter, TDatensatz Datensatz, int? ID = null)
            {
                elter = Elter;
                this.Datensatz = Datensatz;

                if (ID != null)
                    DatensatzID = ID;
                else if (Datensatz is IDatenbankZeile datenbankZeile)
                    DatensatzID = datenbankZeile.ID;
                else if (Elter is not ZephirSqlListView)
                    DatensatzID = Interlocked.Increment(ref idGenerator);
            }

            public LV Lvi
            {
                get => lvi;
                set => lvi = value;
            }

            public TDatensatz Datensatz { get; set; }

            object IVirtualItem.Datensatz => Datensatz;

            public DataReaderEx DR { get; set; }

            public bool LviGeladen => Lvi != null;
            public int? DatensatzID { get; set; }

            public int Index { get; set; }
            public object AngepassterTag { get; set; }

            #endregion

            #region Interne Funktionen

            /// <summary>
            /// Fills the row's subitems through each column descriptor in header order, sets the
            /// Tag, runs lviAktion, and then records the counters it was built against.
            /// </summary>
            private LV BaueLvi()
            {
                // LadeLvi calls Entladen first, so a rebuild reached from there always starts with
                // a new ListViewItem.
                if (this.lvi == null)
                    this.lvi = new();
                LV lvi = this.lvi;

                // Realigns the subitem count with the current columns so that descriptors can
                // address each subitem by column index.
                if (lvi.SubItems.Count != elter.Columns.Count)
                {
                    lvi.SubItems.Clear();
                    for (Int32 k = 0; k < elter.Columns.Count; k++)
                        lvi.SubItems.Add(String.Empty);
                }

                // Each descriptor writes its own subitem; with MaxSpaltenLänge unset, the text
                // limit is Int32.MaxValue, which means no truncation.
                ColumnDescriptor[] controlStatus = elter.LadeSpaltenCache();
                Int32 maxTextLength = elter.MaxSpaltenLänge ?? Int32.MaxValue;

                for (int l = 0; l < controlStatus.Length; l++)
                    controlStatus[l].HandleLvi(this, maxTextLength);

                // The default Tag is the DatensatzID; FindByTag and IndexTabelle look items up by
                // that same value.
                lvi.Tag = elter.lviTagPfad == null
                    ? DatensatzID
                    : elter.lviTagPfad.Invoke(this);

                // Werte setzen
                elter.lviAktion?.Invoke(this);

                // Storing both counters lets LadeLvi return this row until either the data or the
                // view generation changes.
                lviVersion = elter.lviGeneration;
                letzteVersion = elter.version;
                return lvi;
            }

            #endregion

            #region Funktionen

            /// <summary>
            /// Drops the cached row and its tooltips and resets both counters to -1, so LviGeladen
            /// becomes false and the next LadeLvi rebuilds the row.
            /// </summary>
            public virtual void Entladen()
            {
                lvi = null;
                TooltipTexte.Clear();
                lviVersion = -1;
                letzteVersion = -1;
            }

            /// <summary>
            /// Returns the cached row only when it exists and both counters still match the parent;
            /// for example, after a sort bumps version, the first call rebuilds the row.
            /// </summary>
            public virtual LV LadeLvi()
            {
                if (lvi != null &&
                    lviVersion == elter.lviGeneration &&
                    letzteVersion == elter.version)
                    return lvi;

                Entladen();
                lvi = BaueLvi();
                return lvi;
            }

            /// <summary>
            /// Kann verwendet werden, um diese VirtualItem zu selektieren
            /// </summary>
            /// <param name="Sicherbarkeit"></param>
            public void Selektieren(Boolean Sicherbarkeit = true)
            {
                // Looks the item up through IndexTabelle by its ID; when the ID is missing,
                // invalid or not in the table, it falls back to Index - 1.
                ZephirFastListView LV = elter;

                Int32 virtuellerIndex = -1;

                //
                // 1) Schnellster Weg: Suche ueber IndexTabelle
                //
                if (DatensatzID.HasValue && DatensatzToolkit.IsValidID(DatensatzID) &&
                    !LV.IndexTabelle.TryGetValue(DatensatzID, out virtuellerIndex))
                    virtuellerIndex = -1;

                //
                // 2) Fallback: ueber Index
                //
                if (virtuellerIndex < 0)
                {
                    // The fallback treats Index as one-based. A result outside VirtuelleItems ends
                    // the call without changing the selection.
                    virtuellerIndex = Index - 1;
                }

                //
                // 3) Sicherheit
                //
                if (virtuellerIndex < 0 ||
                    virtuellerIndex >= LV.VirtuelleItems.Count)
                    return;

                //
                // 4) Selektion
                //
                LV.BeginUpdate();

                try
                {
                    // Clears any earlier selection; the record's row is then built so that it
                    // exists before it is selected.
                    LV.UnselectAll();

                    //
                    // Datensatz erzwingen
                    //
                    if (LadeLvi() == null)
                        return;

                    //
                    // NeuItem beachten
                    //
                    if (LV.HatNeuItem)
                        virtuellerIndex++;

                    // At this point virtuellerIndex has been shifted by one if a new-entry row
                    // exists. For example, record 4 becomes ListView index 5 when index 0 holds
                    // that row.
                    LV.SelectedIndices.Clear();
                    LV.SelectedIndices.Add(virtuellerIndex);

                    if (Sicherbarkeit)
                        LV.EnsureVisible(virtuellerIndex);
                }
                finally
                {
                    LV.EndUpdate();
                }
            }

            #endregion
        }

        #region Konstruktoren
        /// <summary>
        /// Hooks up hover tooltips, the snapshot of the selection when the form is hidden, and
        /// cleanup on Dispose; in design mode only InitializeComponent runs.
        /// </summary>
        public ZephirFastListView()
        {
            InitializeComponent();
            if (this.DesignMode)
                return;

            // Resolves the text for the hovered row and cell. Any exception, including Single
            // finding no matching row or more than one, yields null, so no tooltip is shown.
            new ToolTipHelper().Init(
                this,
                point =>
                {
                    try
                    {
                        LV lvi = GetItemAt(point.X, point.Y);
                        if (lvi != null)
                        {
                            // Only rows that are currently built carry a Lvi, so hovering an
                            // unbuilt or placeholder row matches nothing.
                            IVirtualItem item = VirtuelleItems
                                .Where(w => w.Lvi == lvi)
                                .Single();

                            // With a positive MaxSpaltenLänge, a column tooltip shows the stored
                            // override or else the descriptor's formatted text, which can show
                            // text that was cut short in the cell.
                            if (MaxSpaltenLänge > 0 &&
                                ColumnDescriptors.TryGetValue(GetColumnHeaderIndexAt(point),
                                out ColumnDescriptor columnDescriptor))
                            {
                                return item.TooltipTexte.TryGetValue(columnDescriptor.ColumnHeader.Index, out String wert)
                                ? wert
                                : columnDescriptor.GetFormattedText(item);
                            }

                            if (tooltipLader != null)
                            {
                                return tooltipLader(item);
                            }
                        }

                        return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                });

            // The parent form is looked up on the first selection change because FindForm can
            // return null while the control is being built; the handler is retried until a form is
            // found.
            this.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
                if(!visibleChangedInitiert)
                {
                    Form parentForm = this.FindForm();
                    if (parentForm != null) 
                    {
                        parentForm.VisibleChanged += (a, b) =>
                        {
                            // When the form hides, the selection is captured, while the rows can
                            // still be read, so callers can read it after closing; showing the
                            // form again clears the snapshot.
                            ausgewählteDatensätzeOnClosing = parentForm.Visible
                            ? null
                            : SelectedDatensätze;
                        };

                        visibleChangedInitiert = true;
                    }
                }
            };

            // WICHTIG, da z.B. der SpaltenkopfFenster sonst Handles offen lässt!
            Disposed += ((s, e) =>
            {
                // Frees the header window handle and the header ToolTip when the control is
                // disposed.
                DisposeExtraRessourcen();
            });
        }

        /// <summary>
        /// Both fields are reset to null so that a second call does nothing and
        /// InitSpaltenKopfTooltips could create them again.
        /// </summary>
        private void DisposeExtraRessourcen()
        {
            spaltenkopfFenster?.ReleaseHandle();
            spaltenkopfFenster = null;

            spaltenToolTip?.Dispose();
            spaltenToolTip = null;
        }
        #endregion
        #region Eigenschaften
        /// <summary>
        /// Lazily wraps VirtuelleItems; every place that replaces or resizes the list sets items to
        /// null so that the next access wraps the current list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ListViewItemsBase Items => items ?? (items = new ListViewItemsBase(VirtuelleItems));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override SelectedItemsBase SelectedItems
        {
            get
            {
                // Contains the new-entry row when it is selected, plus only those selected records
                // whose row is currently built; unbuilt selected records are left out.
                List<LV> zurückzugeben = new List<LV>();

                foreach (Int32 i in SelectedIndices)
                {
                    if (IndexAuflösen(i, out Int32 virtuellerIndex, out Boolean istNeuItem))
                    {
                        if (istNeuItem)
                        {
                            zurückzugeben.Add(NeuItem!);
                        }
                        else
                        {
                            IVirtualItem item = VirtuelleItems[virtuellerIndex];
                            if (item.LviGeladen)
                                zurückzugeben.Add(item.Lvi!);
                        }
                    }
                }

                return new SelectedItemsBase(zurückzugeben);
            }
        }

        /// <summary>
        /// Returns the snapshot while the form is hidden; otherwise it returns the records at the
        /// selected indices, skipping the new-entry row and null records.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Object> SelectedDatensätze
        {
            get
            {
                if (ausgewählteDatensätzeOnClosing != null)
                    return ausgewählteDatensätzeOnClosing;

                List<Object> zurückzugeben = new List<Object>();

                foreach (Int32 i in SelectedIndices)
                {
                    IVirtualItem item = LadeVirtuellItem(i);
                    if (item != null && item.Datensatz != null)
                        zurückzugeben.Add(item.Datensatz);
                }

                return zurückzugeben;
            }
        }

        /// <summary>
        /// The new-entry row exists only when new rows are allowed, an add handler is set and the
        /// control is not protected.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool HatNeuItem => AllowNew && itemHinzufügen != null && !Protected;

        /// <summary>
        /// True between BeginUpdate and EndUpdate; while it is set, invalidation is skipped and
        /// this_RetrieveVirtualItem returns placeholder rows.
        /// </summary>
        public bool IstAktualisieren { get; private set; }

        /// <summary>
        /// Maximum text length per cell; null means no limit.
        /// </summary>
        [DefaultValue(null)]
        public int? MaxSpaltenLänge
        {
            get => maxSpaltenLänge;
            set
            {
                // Only a real change invalidates, because the resync bumps lviGeneration and so
                // every row is rebuilt with the new limit.
                if (maxSpaltenLänge == value)
                    return;
                maxSpaltenLänge = value;
                SynchronisiereZustand(Invalidieren: true);
            }
        }


        /// <summary>
        /// Returns the first selected record, or the first record of the hidden-form snapshot.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SelektierterDatensatz
        {
            get
            {
                if (ausgewählteDatensätzeOnClosing != null)
                    return ausgewählteDatensätzeOnClosing.FirstOrDefault();

                if (SelectedIndices.Count == 0)
                    return null;

                return LadeVirtuellItem(SelectedIndices[0])?.Datensatz;
            }
            set
            {
                UnselectAll();

                // Object == compares references here, so only the same record instance is found;
                // when none matches, the selection simply stays cleared.
                IVirtualItem item = VirtuelleItems.Where(w => w.Datensatz == value).FirstOrDefault();
                if (item != null)
                    item.Selektieren();
            }
        }
        #endregion
        #region Funktionen
        /// <summary>
        /// Rebuilds the ID-to-position map from scratch. Items without an ID are left out, and for
        /// duplicate IDs the later position wins.
        /// </summary>
        protected void AktualisiereIndexTabelle()
        {
            IndexTabelle.Clear();

            for (int i = 0; i < VirtuelleItems.Count; i++)
            {
                IVirtualItem item = VirtuelleItems[i];
                if (item.DatensatzID != null)
                    IndexTabelle[item.DatensatzID] = i;
            }
        }

        /// <summary>
        /// Raises AnzahlVerändert with the new count; subscribers get null if a caller passes null.
        /// </summary>
        protected void AuslösenAnzahlVerändert(int? Anzahl) => AnzahlVerändert?.Invoke(this, Anzahl);

        /// <summary>
        /// Sets the flag before base.BeginUpdate so that any redraw requested during the update is
        /// suppressed.
        /// </summary>
        public void BeginUpdate()
        {
            IstAktualisieren = true;
            base.BeginUpdate();
        }

        /// <summary>
        /// Record count plus one extra row whenever the Neu command can run; for example, 10
        /// records with Neu allowed give a size of 11.
        /// </summary>
        private Int32 BerechneVirtualListSize() => VirtuelleItems.Count + (CanExecuteCommand(ControlCommand.Neu) ? 1 : 0);

        /// <summary>
        /// Die Anzahl der Zeilen wurde verändert
        /// </summary>
        protected void DatenVerändert() => SynchronisiereZustand(true);

        /// <summary>
        /// LviIndex is a ListView index; the new-entry row and out-of-range indices resolve to no
        /// item, and nothing is deleted.
        /// </summary>
        public override void DeleteItem(int LviIndex, bool Selektieren = true)
        {
            UnselectAll();

            IVirtualItem? item = LadeVirtuellItem(LviIndex);
            if (item == null)
                return;

            // The row is unloaded before removal; the version bump and resync then resize the list
            // and rebuild IndexTabelle, because positions after the deleted one have moved.
            item.Entladen();
            VirtuelleItems.Remove(item);
            version++;
            SynchronisiereZustand(true);

            AuslösenAnzahlVerändert(VirtuelleItems.Count);

            // Afterwards the last record is selected, if any records remain.
            if (Selektieren)
                VirtuelleItems.LastOrDefault()?.Selektieren();
        }


        /// <summary>
        /// Replaces the list rather than clearing it, so a list that was handed out earlier keeps
        /// its contents.
        /// </summary>
        public override void Empty()
        {
            BeginUpdate();

            UnselectAll();
            VirtuelleItems = new List<IVirtualItem>();
            version++;
            SynchronisiereZustand(true);

            // Resizes the list for the new-entry row if the resync left the size different.
            InitialisiereNeuItem();

            EndUpdate();
        }

        /// <summary>
        /// The flag is cleared before InvalidateAuslösen, which returns early while
        /// IstAktualisieren is still set.
        /// </summary>
        public void EndUpdate()
        {
            base.EndUpdate();
            // From here on this_RetrieveVirtualItem builds real rows again.
            IstAktualisieren = false;
            InvalidateAuslösen();
        }

        /// <summary>
        /// Unloads the first item whose record Equals the given one; the version bump then makes
        /// every cached row fail its check on the next LadeLvi.
        /// </summary>
        public void ErzwingeNeuladen(Object Datensatz)
        {
            foreach (IVirtualItem item in VirtuelleItems)
            {
                if (item.Datensatz != null && item.Datensatz.Equals(Datensatz))
                {
                    item.Entladen();
                    break;
                }
            }
            version++;
            InvalidateAuslösen();
        }

        /// <summary>
        /// Findet das Item, dessen DatensatzID dem angegebenen Tag entspricht.
        /// </summary>
        /// <param name="Tag"></param>
        /// <param name="LadenWennNötig">Wird das Item nicht über die IndexTabelle gefunden, werden alle Items durchsucht</param>
        /// <returns></returns>
        public virtual IVirtualItem FindByTag(Object Tag, Boolean LadenWennNötig = false)
        {
            // A null tag finds nothing.
            if (Tag == null)
                return null;

            // 🚀 1) O(1): Tag → virtueller Index
            if (IndexTabelle.TryGetValue(Tag, out Int32 virtuellerIndex) &&
                virtuellerIndex >= 0 &&
                virtuellerIndex < VirtuelleItems.Count)
            {
                // The table entry is accepted only if that item's ID still equals the tag, which
                // guards against a table left over from before a reorder.
                IVirtualItem item = VirtuelleItems[virtuellerIndex];

                if (item.DatensatzID.HasValue &&
                    item.DatensatzID.Value.Equals(Tag))
                {
                    return item;
                }
            }

            // 🔎 2) Fallback (falls Tag == DatensatzID)
            if (LadenWennNötig)
            {
                // The linear search runs only when the caller asks for it and compares each ID
                // with Equals against the tag.
                return VirtuelleItems
                    .FirstOrDefault(w =>
                        w.DatensatzID.HasValue &&
                        w.DatensatzID.Value.Equals(Tag));
            }

            return null;
        }

        /// <summary>
        /// Converts a ListView index to a VirtuelleItems position. With a new-entry row, index 0 is
        /// that row and index 3 maps to position 2; without one, index 3 maps to position 3.
        /// Indices out of range return false.
        /// </summary>
        private Boolean IndexAuflösen(int LviIndex, out int VirtuelllerIndex, out Boolean IstNeuItem)
        {
            IstNeuItem = false;
            VirtuelllerIndex = -1;

            if (HatNeuItem)
            {
                if (LviIndex == 0)
                {
                    IstNeuItem = true;
                    return true;
                }

                Int32 tempIndex = LviIndex - 1;

                if (tempIndex < 0 || tempIndex >= VirtuelleItems.Count)
                    return false;

                VirtuelllerIndex = tempIndex;
                return true;
            }

            if (LviIndex < 0 || LviIndex >= VirtuelleItems.Count)
                return false;

            VirtuelllerIndex = LviIndex;
            return true;
        }

        /// <summary>
        /// Wraps the typed callback in a cast; an item whose type is not
        /// IVirtualItem&lt;TDatensatz&gt; makes the cast throw when a row is built.
        /// </summary>
        public virtual void InitAktion<TDatensatz>(Action<IVirtualItem<TDatensatz>> LviAktion)
        {
            lviAktion = (item) => LviAktion.Invoke((IVirtualItem<TDatensatz>)item);
        }

        /// <summary>
        /// Loads a new set of records. Every row is built immediately, the custom sort column is
        /// loaded, records are sorted when there are at least two, the new-entry row is sized, and
        /// the index table is rebuilt, all inside one update.
        /// </summary>
        public virtual void InitDatensätze<TDatensatz>(IEnumerable<TDatensatz> Datensätze)
        {
            BeginUpdate();

            try
            {
                // Clears the old records, the list size and the selection before the new items are
                // built.
                Empty();

                List<IVirtualItem> items = new List<IVirtualItem>();

                foreach (TDatensatz datensatz in Datensätze)
                {
                    // An IDatenbankZeile record gets its ID assigned again here, after the
                    // constructor has already picked an ID.
                    VirtualItem<TDatensatz> item = new VirtualItem<TDatensatz>(this, datensatz);
                    if (datensatz is IDatenbankZeile datenbankZeile)
                        item.DatensatzID = datenbankZeile.ID;

                    // Builds each row up front, so the first painting does not have to build rows.
                    item.LadeLvi();

                    items.Add(item);
                }

                // Publishing the list bumps version and drops the Items wrapper.
                VirtuelleItems = items;
                version++;
                this.items = null;

                // Loads the custom sort column from the database connection before SortBy runs.
                Laden_CustomSortierSpalte(dbConn);

                if (VirtuelleItems.Count > 1)
                {
                    try
                    {
                        // Any sort failure is swallowed, and the records stay in input order.
                        SortBy();
                    }
                    catch
                    { }
                }

                // Sets the list size for the new-entry row before SynchronisiereZustand validates
                // it.
                InitialisiereNeuItem();
                // The index table is rebuilt here, since InitialisiereNeuItem has already set the
                // list size.
                SynchronisiereZustand(false);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Adds one row for the new-entry row when the Neu command can run. Only a size change
        /// clears the selection, because old selected indices would point at shifted rows.
        /// </summary>
        protected override void InitialisiereNeuItem()
        {
            Int32 size = VirtuelleItems.Count + (CanExecuteCommand(ControlCommand.Neu) ? 1 : 0);
            if (VirtualListSize == size)
                return;

            SelectedIndices.Clear();
            VirtualListSize = size;
        }

        /// <summary>
        /// Eine neue Spalte hinzufügen
        /// </summary>
        /// <param name="ColumnDescriptor"></param>
        protected void InitSpalte(ColumnDescriptor ColumnDescriptor)
        {
            // Header tooltips are created with the first column, when the header exists.
            if (!spaltenkopftooltipintialisiert)
            {
                spaltenkopftooltipintialisiert = true;
                InitSpaltenKopfTooltips();
            }

            // Registered under the header's index; LadeSpaltenCache later orders descriptors by
            // this key.
            ColumnDescriptors[ColumnDescriptor.ColumnHeader.Index] = ColumnDescriptor;
            // The new statusVersion makes LadeSpaltenCache rebuild its sorted array on the next
            // row build.
            statusVersion++;
            // No redraw and no index rebuild are requested, although ValidiereGröße can still
            // trigger an index rebuild if the list size changed.
            SynchronisiereZustand(false, false);
        }

        /// <summary>
        /// Adds a typed column whose value comes from the record; the SQL index defaults to the
        /// header's index.
        /// </summary>
        public virtual void InitSpalte<TDatensatz, TValue>(ColumnHeader Spaltenkopf, ColumnType<TValue> SpaltenTyp, Func<TDatensatz, TValue> WertPfad, Action<IVirtualItem<TDatensatz>, ListViewItem.ListViewSubItem, TValue> LvsiAktion = null, int? SqlSelektierterIndex = null) =>
            InitSpalte(new ColumnDescriptor<TDatensatz, TValue>(Spaltenkopf, SpaltenTyp, item => WertPfad(item.Datensatz), LvsiAktion, SqlSelektierterIndex ?? Spaltenkopf.Index));

        /// <summary>
        /// Adds a string column that shows AnzeigePfad and compares by VergleichsPfad; the
        /// descriptor's value is the whole record.
        /// </summary>
        public virtual void InitSpalteDurchPfad<TDatensatz>(ColumnHeader Spaltenkopf, Func<TDatensatz, String> AnzeigePfad, Func<TDatensatz, Object> VergleichsPfad, Action<IVirtualItem<TDatensatz>, ListViewItem.ListViewSubItem, TDatensatz> LvsiAktion = null, Int32? SqlSelektierterIndex = null) =>
            InitSpalte(new ColumnDescriptor<TDatensatz, TDatensatz>(
                    Spaltenkopf,
                    new ColumnType<TDatensatz>(AnzeigePfad, ZephirColumnTypes.STRING, null, VergleichsPfad),
                    item => item.Datensatz,
                    LvsiAktion,
                    SqlSelektierterIndex ?? Spaltenkopf.Index));

        /// <summary>
        /// Asks the list control for its header window through LVM_GETHEADER and attaches the
        /// tooltip to that handle; reading Handle creates the control's window if it does not exist
        /// yet.
        /// </summary>
        public void InitSpaltenKopfTooltips()
        {
            if (spaltenkopfFenster != null)
                return;

            spaltenToolTip = new ToolTip();

            // A zero handle leaves spaltenkopfFenster null, so a later call tries again, creating
            // a new ToolTip on that attempt.
            IntPtr handle = SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            if (handle != IntPtr.Zero)
                spaltenkopfFenster = new SpaltenkopfFenster(handle, this, spaltenToolTip);
        }

        /// <summary>
        /// Stores a typed Tag projection; the cast fails at build time for items of a different
        /// record type.
        /// </summary>
        public virtual void InitTag<TDatensatz>(Func<IVirtualItem<TDatensatz>, Object> LviTagPfad)
        {
            lviTagPfad = (item) => LviTagPfad.Invoke((IVirtualItem<TDatensatz>)item);
        }

        /// <summary>
        /// Stores a typed tooltip loader that is used when no column tooltip applies.
        /// </summary>
        public virtual void InitTooltip<TDatensatz>(Func<IVirtualItem<TDatensatz>, String> TooltipLader)
        {
            tooltipLader = (item) => TooltipLader.Invoke((IVirtualItem<TDatensatz>)item);
        }

        /// <summary>
        /// Rows come only from records, so the untyped insert is rejected.
        /// </summary>
        public override ListViewItem InsertNewItem(Object Tag, bool Selektiert = true)
        {
            throw new NotSupportedException("Bitte die generische Methode verwenden");
        }

        /// <summary>
        /// Repaints only outside an update and only when a window exists.
        /// </summary>
        public void InvalidateAuslösen()
        {
            if (IstAktualisieren)
                return;

            if (IsHandleCreated)
                Invalidate();
        }

        /// <summary>
        /// Returns the first selected ListView index, which counts the new-entry row, or -1 when
        /// nothing valid is selected.
        /// </summary>
        private Int32 LadeAktuellenVirtuellenIndex()
        {
            if (SelectedIndices.Count == 0)
                return -1;

            // The selected list index is returned as a list index, including the new-entry row.
            Int32 index = SelectedIndices[0];
            if (index < 0 || index >= VirtuelleItems.Count + (HatNeuItem ? 1 : 0))
                return -1;

            return index;
        }

        /// <summary>
        /// Returns the same array until a column is added, so rows are built without re-sorting the
        /// descriptors each time.
        /// </summary>
        public ColumnDescriptor[] LadeSpaltenCache()
        {
            if (columnDescriptorCacheSortiert != null &&
                letzteSpaltenCacheVersion == statusVersion)
                return columnDescriptorCacheSortiert;

            // Sorting by header index makes descriptors run in display column order.
            columnDescriptorCacheSortiert = ColumnDescriptors
                .OrderBy(kv => kv.Key)
                .Select(kv => kv.Value)
                .ToArray();

            letzteSpaltenCacheVersion = statusVersion;
            return columnDescriptorCacheSortiert;
        }

        /// <summary>
        /// Returns null for the new-entry row and for out-of-range indices.
        /// </summary>
        public IVirtualItem LadeVirtuellItem(int LviIndex)
        {
            if (!IndexAuflösen(LviIndex, out Int32 virtuellerIndex, out Boolean istNeuItem))
                return null;

            if (istNeuItem)
                return null;

            return VirtuelleItems[virtuellerIndex];
        }

        /// <summary>
        /// Selects every ListView index, including the new-entry row; with MultiSelect off it does
        /// nothing.
        /// </summary>
        public override void SelectAll()
        {
            if (MultiSelect)
            {
                UnselectAll();
                for (int i = 0; i < VirtualListSize; i++)
                    SelectedIndices.Add(i);
            }
        }

        /// <summary>
        /// Resolves the index and selects it, scrolling it into view. Exklusiv clears the earlier
        /// selection first.
        /// </summary>
        public Boolean SelektionItem(Int32 LviIndex, Boolean Exklusiv = true)
        {
            if (!IndexAuflösen(LviIndex, out Int32 virtuellerIndex, out Boolean istNeuItem))
                return false;

            // ListView-Index nach oben schieben 
            Int32 lviIndex = (istNeuItem ? 0 : virtuellerIndex + (HatNeuItem ? 1 : 0));

            // At this point lviIndex has been mapped back to a ListView index. With a new-entry
            // row, index 3 resolves to position 2 and back to 3, so the net index is unchanged.
            if (Exklusiv)
                SelectedIndices.Clear();

            SelectedIndices.Add(lviIndex);
            EnsureVisible(lviIndex);

            return true;
        }

        /// <summary>
        /// Richtung 1 sorts ascending, any other value above -1 sorts descending, and -1 keeps the
        /// current order. Spalte -1 only updates the header image and clears the selection.
        /// </summary>
        public override void SortBy(Int32 Spalte = -1, SByte Richtung = 1, Boolean Neuladen = false)
        {
            // Out-of-range columns are ignored before any state changes.
            if (Spalte < -1 || Spalte >= Columns.Count)
                return;

            // Selected records are remembered by value, so they can be selected again after the
            // rows move.
            HashSet<Object> selektiert = SelectedDatensätze.ToHashSet();

            UnselectAll();

            SetSortedColumnImage(Spalte, Richtung, true);

            // Without a column there is nothing to sort, and the selection cleared above is not
            // restored.
            if (Spalte == -1)
                return;

            SortierSpalte = Spalte;
            akt_sortierRichtung = Richtung;

            // A column without a descriptor records the sort state but keeps the order.
            if (Richtung > -1 && ColumnDescriptors.TryGetValue(Spalte, out var cd))
            {
                bool asc = Richtung == 1;

                // If a sort key throws, the call returns early, with the old order, no resync and
                // the selection left cleared.
                try
                {
                    VirtuelleItems = asc
                        ? VirtuelleItems.OrderBy(o => cd.GetSortValue(o)).ToList()
                        : VirtuelleItems.OrderByDescending(o => cd.GetSortValue(o)).ToList();
                    this.items = null;
                }
                catch
                {
                    return;
                }
            }

            // Bumps the counters so that every row is rebuilt for its new position.
            version++;
            SynchronisiereZustand(false);

            // Reselektieren
            SelectedIndices.Clear();
            // Re-selects each remembered record at its new ListView index, shifting by one when a
            // new-entry row exists.
            for (int i = 0; i < VirtuelleItems.Count; i++)
                if (selektiert.Contains(VirtuelleItems[i].Datensatz))
                    SelectedIndices.Add(i + (HatNeuItem ? 1 : 0));

            if (SelectedIndices.Count > 0)
                EnsureVisible(SelectedIndices[0]);
        }

        /// <summary>
        /// Resizes the list and, when the size changed or the caller asks for it, drops the Items
        /// wrapper and rebuilds IndexTabelle. It always bumps lviGeneration. A redraw follows only
        /// when requested, outside an update, and with a live window.
        /// </summary>
        protected void SynchronisiereZustand(
            bool Invalidieren = true,
            bool AktualisiereIndexTabelle = true)
        {
            // ValidiereGröße runs first and always applies the new size, so the resize happens
            // even when the table rebuild is not requested.
            if (ValidiereGröße() || AktualisiereIndexTabelle)
            {
                items = null;
                this.AktualisiereIndexTabelle();
            }

            // Every call invalidates all cached rows.
            TickLviGeneration();

            if (!Invalidieren)
                return;

            // A redraw is skipped during an update or when no usable window exists.
            if (IstAktualisieren || !IsHandleCreated || IsDisposed)
                return;

            InvalidateAuslösen();
        }

        private void TickLviGeneration()
        {
            lviGeneration++;
        }

        /// <summary>
        /// Wrapping the clear in an update suppresses repainting for each deselected row.
        /// </summary>
        public override void UnselectAll()
        {
            BeginUpdate();
            SelectedIndices.Clear();
            EndUpdate();
        }

        /// <summary>
        /// Writes the computed size back and reports whether it changed; for example, 10 records
        /// with Neu allowed and a current size of 10 set 11 and return true.
        /// </summary>
        protected Boolean ValidiereGröße()
        {
            Int32 neueGröße = BerechneVirtualListSize();
            var result = neueGröße != VirtualListSize;
            VirtualListSize = neueGröße;
            return result;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Passes straight through to the base implementation.
        /// </summary>
        protected override void OnInvalidated(System.Windows.Forms.InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
        }

        // Tastatursteuerung
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // With no records, arrow keys keep the default behaviour.
            if (VirtuelleItems.Count == 0)
                return base.ProcessCmdKey(ref msg, keyData);

            switch (keyData)
            {
                case Keys.Down:
                case Keys.Up:
                    // Up and Down work on ListView indices; with no selection, the start is taken
                    // as 0, so Down goes to index 1.
                    Int32 aktuell = LadeAktuellenVirtuellenIndex();
                    if (aktuell < 0)
                        aktuell = 0;

                    // Index im virtuellen Modus korrigieren!
                    Int32 virtuellerZielIndex =
                        (keyData == Keys.Up)
                        ? aktuell - 1
                        : aktuell + 1;

                    // Wenn NeuItem existiert, liegt es bei ListView-Index 0
                    if (HatNeuItem)
                    {
                        // nicht unter NeuItem gehen
                        if (virtuellerZielIndex < 0)
                            virtuellerZielIndex = 0;

                        // wenn wir im NeuItem sind → kein Datensatz auswählen
                        if (virtuellerZielIndex == 0)
                        {
                            SelektionItem(0, Exklusiv: true);
                            return true;
                        }
                    }

                    // Nicht darüber hinausgehen
                    Int32 maxIndex = HatNeuItem
                        ? VirtuelleItems.Count + 1    // ListView + NeuItem
                        : VirtuelleItems.Count;

                    // maxIndex is the ListView row count, including any new-entry row. A target
                    // beyond either end is swallowed, so the selection stays where it is. For
                    // example, 5 records with a new-entry row give a maxIndex of 6, so pressing
                    // Down on index 5 does nothing.
                    if (virtuellerZielIndex < 0 || virtuellerZielIndex >= maxIndex)
                        return true;

                    // korrektes Selektieren inkl. passendem ListView-Index
                    SelektionItem(virtuellerZielIndex, Exklusiv: true);
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        // falls Refresh nochmal woanders gecallt wird
        public override void Refresh()
        {
            // Unloads every row before the version bump and resync, so the base Refresh paints
            // rows rebuilt from current data.
            foreach (IVirtualItem item in VirtuelleItems)
            {
                item.Entladen();
            }
            version++;
            SynchronisiereZustand(true);
            base.Refresh();
        }
        #endregion
        #region EventHandler

        /// <summary>
        /// Übergibt das ValueObject zur jeweiligen Zeile für schnellste Ansicht
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            try
            {
                // During an update every request gets the placeholder, so no rows are built
                // halfway through a change.
                if (IstAktualisieren)
                {
                    e.Item = leer ?? (leer = new LV(new string[Columns.Count]));
                    return;
                }

                List<IVirtualItem> items = VirtuelleItems;

                // Converts the ListView index to a VirtuelleItems position; index 0 with a
                // new-entry row is handled just below.
                Int32 virtuellerIndex = HatNeuItem
                    ? e.ItemIndex - 1
                    : e.ItemIndex;

                // Wenn der ListView-Index die NeuItem-Zeile meint → spezielles Item zurückgeben
                if (HatNeuItem && e.ItemIndex == 0)
                {
                    e.Item = NeuItem;
                    return;
                }

                // Wenn es außerhalb der Datensatzliste liegt → Leereitem
                if (virtuellerIndex < 0 || virtuellerIndex >= items.Count)
                {
                    e.Item = leer ?? (leer = new LV(new string[Columns.Count]));
                    return;
                }

                // Ab hier: normales Datensatz-Item
                IVirtualItem zeile = items[virtuellerIndex];

                // A row that is already built is returned without checking its counters; only
                // LadeLvi checks them.
                if (zeile.LviGeladen)
                {
                    e.Item = zeile.Lvi;
                    return;
                }

                // Unbuilt rows are built only from the first visible row up to CACHE_SIZE rows
                // past it. For example, with an offset of 100, indices 100 to 150 are built and
                // index 160 gets the placeholder.
                Int32 offsetY = ScrollBarOffsetY();
                if (e.ItemIndex < offsetY || e.ItemIndex > offsetY + CACHE_SIZE)
                {
                    e.Item = leer ?? (leer = new LV(new String[Columns.Count]));
                    return;
                }

                // Builds the row and caches it in the item.
                e.Item = zeile.LadeLvi();
            }
            catch (Exception ex)
            {
                // A failure is logged and the placeholder shown, so one bad record does not break
                // painting.
                VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Log);
                e.Item = leer ?? (leer = new LV(new String[Columns.Count]));
            }
        }

        /// <summary>
        /// When a range is selected, the selection is rebuilt from SelectedIndices; the flag blocks
        /// the re-entry that this rebuild itself causes.
        /// </summary>
        private void this_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            // Set only while the selection is being rebuilt below.
            if (mutex_VirtualItemsAuswahlVerändert)
                return;

            if (e.IsSelected)
            {
                try
                {
                    mutex_VirtualItemsAuswahlVerändert = true;

                    // Die Auswahl nochmal bauen, da das RangeChanged den SelectedIndices add überschreibt 
                    List<Int32> indices = SelectedIndices.Cast<Int32>().ToList();

                    // The indices were copied before this clear, then each is added back one by
                    // one.
                    UnselectAll();

                    // und zurücksetzen
                    foreach (Int32 item in indices)
                        SelectedIndices.Add(item);
                }
                finally
                {
                    mutex_VirtualItemsAuswahlVerändert = false;
                }
            }
        }
        #endregion

        #region Madatseigene Events

        /// <summary>
        /// Passes all messages straight through to the base.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        /// <summary>
        /// Used only to send LVM_GETHEADER to the list control.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components; the header window and tooltip are freed by the
            // Disposed handler.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// ListView message that returns the handle of the header control.
        /// </summary>
        private const int LVM_GETHEADER = 0x101F;
        private int? maxSpaltenLänge;
        /// <summary>
        /// Incremented whenever a column is added; LadeSpaltenCache compares it with
        /// letzteSpaltenCacheVersion.
        /// </summary>
        private int statusVersion = 0;
        /// <summary>
        /// Incremented whenever the records or their order change; each row stores the value it was
        /// built with.
        /// </summary>
        protected Int32 version = 0;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Wird überschrieben
        /// <summary>
        /// Turns on virtual mode and connects the row supply and range-selection handlers; the
        /// constructor calls it before the design-mode check, so these handlers are connected even
        /// in the designer.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.VirtualMode = true;
            this.RetrieveVirtualItem += this_RetrieveVirtualItem;
            this.VirtualItemsSelectionRangeChanged += this_VirtualItemsSelectionRangeChanged;

            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
