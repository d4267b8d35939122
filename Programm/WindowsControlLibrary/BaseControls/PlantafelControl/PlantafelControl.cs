/*
 * Shows a planning board made of three double-buffered panels: a row header, a time header and the
 * board itself. Each panel copies a bitmap that the owned Plantafel renders. Buttons, scroll bars,
 * keys and the mouse wheel change Plantafel's scroll offsets or the Kontext scale, then call
 * Refresh. Refresh paints the table layout first, which re-renders the bitmaps, and then the
 * panels copy them. Init binds a PlantafelKontext and leaves the control unloaded; LoadData swaps
 * the "not loaded" label for the table, and UnloadData swaps it back. Mouse handlers on all four
 * areas feed AktuellePosition and PlantafelFokus for selection, drag and drop and context menus,
 * while three timers remove the jump line, remove the goto arrow and auto-scroll during drags.
 */
using Daten;
using Forms.Notifications;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public partial class PlantafelControl : UserControl, IEmptyableControl
    {
        /// <summary>
        /// Supplies everything the panels draw: the three bitmaps, the board Graphics, the scroll
        /// offsets and their limits, and the row objects. This control only turns input into offset
        /// changes and copies the finished bitmaps.
        /// </summary>
        protected Plantafel Plantafel { get; }
            = new Plantafel();

        /// <summary>
        /// Chooses what Zoom changes. Vertikal steps the row height by 1 within 4 to 50. Horizontal
        /// multiplies or divides the pixels per day by 1.3. LevelVersatz steps the level offset by
        /// 1 within 0 to 20.
        /// </summary>
        public enum ZoomDirection { Vertikal, Horizontal, LevelVersatz }
        /// <summary>
        /// Optional list passed to Init. SetDatenElemente re-initialises it on the UI thread and
        /// UnloadData resets it. Every use goes through ?., so a null list is allowed.
        /// </summary>
        private MeldungenListView meldungenListView;
        /// <summary>
        /// Shared mouse state. The mouse handlers write it; PaintObjekte reads it for the position
        /// line, Zoom for its anchor point, and the auto-scroll timer for the edge distance.
        /// </summary>
        public AktuellePosition AktuellePosition { get; }
            = new AktuellePosition();

        /// <summary>
        /// One helper per panel, each built with a callback that turns a panel point into tip text.
        /// MouseUp hides all three before it opens a context menu.
        /// </summary>
        private ToolTipHelper toolTipHelperKopf;
        private ToolTipHelper toolTipHelperTafel;
        private ToolTipHelper toolTipHelperZeit;

        /// <summary>
        /// While true, the table's paint handler, the three panel paint handlers and the resize
        /// handler return at once, so neither the bitmaps nor the screen are updated.
        /// </summary>
        protected bool lockGuiEvents;

        /// <summary>
        /// Time marked on the board by a thick blue line. It is set by SetGezeigteZeit when asked
        /// to, and timerSprungzeitpunkt clears it 3.5 s after the last paint that drew it.
        /// </summary>
        protected DateTime? Sprungzeitpunkt { get; private set; }
        /// <summary>
        /// Neighbour arrows drawn on the board while no drag is running. They are not assigned in
        /// this class; InitNachbarPfeile, which runs on focus and view changes, is the virtual hook
        /// for them.
        /// </summary>
        protected LangPfeilObjekt pfeilNachbarLinks;
        protected LangPfeilObjekt pfeilNachbarRechts;
        /// <summary>
        /// Arrow drawn on top of the board while it is non-null. Each paint restarts timerPfeil, so
        /// the arrow disappears 3 s after the last repaint; ResetSize also clears it.
        /// </summary>
        protected PfeilObjekt GotoPfeilObjekt { get; private set; }

        /// <summary>
        /// Only forwards Plantafel.Kontext. DatenGeladen treats a null Kontext as "not loaded", and
        /// most handlers check DatenGeladen before they touch the Kontext.
        /// </summary>
        public PlantafelKontext Kontext
        {
            get
            {
                return Plantafel.Kontext;
            }
        }
        /// <summary>
        /// Guard used by the input handlers, tool tips, navigation and zoom. It is false both when
        /// no Kontext is bound and when the Kontext reports no loaded data.
        /// </summary>
        public bool DatenGeladen { get { return Kontext?.DatenGeladen ?? false; } }

        /// <summary>
        /// The layout is always built. Without a current user the constructor stops right after it,
        /// so no mouse, scroll, button, paint or tool-tip handlers are attached.
        /// </summary>
        public PlantafelControl()
        {
            InitializeComponent();

            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }

            #region Events

            #region Mouse

            #region Mouse Tafelbereich

            // All four areas share the same down, up and move handlers. These read the position
            // through GetCurrentOffset in board coordinates, so for down and move it does not
            // matter which panel raised the event.
            this.panelEcke.MouseDown += Plantafel_MouseDown;
            this.panelZeit.MouseDown += Plantafel_MouseDown;
            this.panelKopf.MouseDown += Plantafel_MouseDown;
            this.panelTafel.MouseDown += Plantafel_MouseDown;

            this.panelEcke.MouseUp += Plantafel_MouseUp;
            this.panelZeit.MouseUp += Plantafel_MouseUp;
            this.panelKopf.MouseUp += Plantafel_MouseUp;
            this.panelTafel.MouseUp += Plantafel_MouseUp;

            this.panelEcke.MouseMove += Plantafel_MouseMove;
            this.panelZeit.MouseMove += Plantafel_MouseMove;
            this.panelKopf.MouseMove += Plantafel_MouseMove;
            this.panelTafel.MouseMove += Plantafel_MouseMove;

            #endregion

            this.MouseWheel += this_MouseWheel;

            #endregion

            // Writes the new scroll bar value into Plantafel and does a full Refresh only when the
            // value actually changed.
            this.vScrollBar.Scroll += (sender, e) =>
            {
                if (Plantafel.ScrollOffsetY != e.NewValue)
                {
                    Plantafel.ScrollOffsetY = e.NewValue;
                    this.Refresh();
                }
            };

            this.hScrollBar.Scroll += (sender, e) =>
            {
                if (Plantafel.ScrollOffsetX != e.NewValue)
                {
                    Plantafel.ScrollOffsetX = e.NewValue;
                    this.Refresh();
                }
            };

            // Plantafel reports offset changes, and this copies them back into the scroll bars on
            // the UI thread. Maximum is set before Value so that the new Value lies inside the
            // range; a ScrollBar rejects a Value outside Minimum to Maximum.
            this.Plantafel.OffsetChanged += (sender, e) =>
            {
                InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
                {
                    this.hScrollBar.Maximum = Plantafel.MaxOffsetX;
                    this.hScrollBar.Value = Plantafel.ScrollOffsetX;
                    this.vScrollBar.Maximum = Plantafel.MaxOffsetY;
                    this.vScrollBar.Value = Plantafel.ScrollOffsetY;
                });
            };

            // Cycles through the row dimensions that allow a view mode, in PlantafelDimensionen
            // order. With the list [A, B, C] and C current, a left click skips to [C], Skip(1)
            // leaves nothing, and it wraps to First (A). A right click with A current walks the
            // reversed list [C, B, A], also finds nothing after A, and wraps to Last (C). If the
            // current dimension is not in the list, SkipWhile consumes everything, so the cycle
            // also starts at the first (or last) entry.
            this.buAnsichtModusWechseln.MouseDown += (sender, e) =>
            {
                try
                {
                    var zeilenDimensionen = Kontext.PlantafelDimensionen
                        .Select(s => Kontext.PlantafelDimensionEinstellungenDictionary[s])
                        .Where(w => w.AnsichtmodusVerfügbar)
                        .Select(s => s.ZeilenDimension).ToList();

                    if (zeilenDimensionen.Count > 0)
                    {
                        if (e.Button == MouseButtons.Right)
                        {
                            Kontext.ZeilenDimension = zeilenDimensionen.AsEnumerable().Reverse()
                                .SkipWhile(s => s != Kontext.ZeilenDimension)
                                .Skip(1).FirstOrDefault() ?? zeilenDimensionen.Last();
                        }
                        else
                        {
                            Kontext.ZeilenDimension = zeilenDimensionen
                                .SkipWhile(s => s != Kontext.ZeilenDimension)
                                .Skip(1).FirstOrDefault() ?? zeilenDimensionen.First();
                        }

                        // Rebuilds the rows and data for the new dimension. It then scrolls back
                        // to the focused element without reloading the range, so the selection
                        // stays visible.
                        this.SetDimensionElemente();
                        this.GotoFokusElement(Kontext.PlantafelFokus.FokusElement, false, false);
                        this.Refresh();
                    }
                }
                catch (ApplicationException ex)
                {
                    ex.SendeAusnahme();
                }
            };

            // Modal dialog that receives the Kontext and this control; the using block disposes it
            // once it is closed.
            this.buDimensionEinstellungen.Click += (sender, e) =>
            {
                using (var f = new DimensionEinstellungenDialog(this.Kontext, this))
                {
                    f.ShowDialog();
                }
            };

            // Jumps to the left edge (offset 0). buEnde below jumps to MaxOffsetX, the right limit
            // reported by Plantafel.
            this.buAnfang.MouseDown += (sender, e) =>
            {
                this.Plantafel.ScrollOffsetX = 0;
                this.Refresh();
            };

            // Scrolls by one step of the current time display mode; the step width in pixels comes
            // from the pixels per day. buVor uses the same step to the right.
            this.buZurück.MouseDown += (sender, e) =>
            {
                this.Plantafel.ScrollOffsetX -= Kontext.Zeitanzeigemodus.SchrittweiteWidth(this.Kontext.BreitePixelPerDay);
                this.Refresh();
            };

            this.buVor.MouseDown += (sender, e) =>
            {
                this.Plantafel.ScrollOffsetX += Kontext.Zeitanzeigemodus.SchrittweiteWidth(this.Kontext.BreitePixelPerDay);
                this.Refresh();
            };

            this.buEnde.MouseDown += (sender, e) =>
            {
                this.Plantafel.ScrollOffsetX = this.Plantafel.MaxOffsetX;
                this.Refresh();
            };

            // Jumps to the data-state time. It allows the range to be extended and sets the jump
            // line, and any message GotoTime returns, such as a failed range extension, is sent
            // through VerweisManager.
            this.buJetzt.MouseDown += (sender, e) =>
            {
                if (Kontext.ZeitDatenstand != null)
                {
                    try
                    {
                        var message = GotoTime(Kontext.ZeitDatenstand.Value, out var _, true, true);
                        this.Refresh();
                        if (message != null) Daten.VerweisManager.SendeNachricht(message);
                    }
                    catch (ApplicationException ex)
                    {
                        ex.SendeAusnahme();
                    }
                }
            };

            // Passes SyncMaus false so the zoom anchors on the centre of the visible board, not on
            // the pointer, which is resting on the button.
            this.buKleiner.MouseDown += (sender, e) =>
            {
                this.Zoom(ZoomDirection.Horizontal, false, false);
            };

            this.buGrößer.MouseDown += (sender, e) =>
            {
                this.Zoom(ZoomDirection.Horizontal, true, false);
            };

            // A container paints before its child panels, so the bitmaps are rendered here first.
            // Each panel's own Paint handler then copies the finished image. Exceptions thrown
            // while painting are swallowed here.
            this.tableLayoutPanelMain.Paint += (sender, e) =>
            {
                try
                {
                    if (lockGuiEvents) { return; }

                    PaintObjekte();
                }
                catch { };
            };

            // Resizes the bitmaps to the new panel sizes.
            this.Resize += (sender, e) =>
            {
                try
                {
                    if (lockGuiEvents) { return; }

                    ResizePlantafel();
                }
                catch { };
            };

            // Copies the bitmap unscaled at 0,0. The bitmap is already rendered for the current
            // scroll offset, so no translation is needed here.
            panelTafel.Paint += (sender, e) =>
            {
                try
                {
                    if (lockGuiEvents) { return; }

                    if (Plantafel.ImageTafel != null)
                    {
                        e.Graphics.DrawImageUnscaled(Plantafel.ImageTafel, 0, 0);
                    }
                }
                catch { };
            };

            panelZeit.Paint += (sender, e) =>
            {
                try
                {
                    if (lockGuiEvents) { return; }

                    if (Plantafel.ImageZeit != null)
                    {
                        e.Graphics.DrawImageUnscaled(Plantafel.ImageZeit, 0, 0);
                    }
                }
                catch { };
            };

            panelKopf.Paint += (sender, e) =>
            {
                try
                {
                    if (lockGuiEvents) { return; }

                    if (Plantafel.ImageKopf != null)
                    {
                        e.Graphics.DrawImageUnscaled(Plantafel.ImageKopf, 0, 0);
                    }
                }
                catch { };
            };

            #endregion

            // Board tool tip. It returns null when no data is loaded or nothing lies under the
            // pointer. It finds the row from the Y offset, asks that row for a meta object first
            // and only then for a data object; during a drag the dragged object is handed to that
            // lookup.
            toolTipHelperTafel = new ToolTipHelper();
            toolTipHelperTafel.Init(panelTafel, (Point) =>
            {
                if (!DatenGeladen) {return null;}

                var offset = GetOffset(panelTafel, Point);
                var zeilenDimensionObjekt = Plantafel.ZeilenObjekte.GetZeilenObjekt(offset.Y) as ZeilenDimensionObjekt;
                
                if (zeilenDimensionObjekt != null)
                {
                    var rechteckObjekt = (RechteckObjekt)zeilenDimensionObjekt.GetMetaObjekt(offset);
                    rechteckObjekt = rechteckObjekt ?? zeilenDimensionObjekt.GetDatenObjekt(offset, this.Kontext.PlantafelFokus.IsDragging ? Kontext.PlantafelFokus.DragDropObjekt as DatenObjekt : null);
                    
                    if (rechteckObjekt == null) { return null; }
                    var toolTip = rechteckObjekt.GetToolTip();
                    
                    return toolTip?.Trim();
                }

                return null;
            }, vScrollBar, hScrollBar);

            // Header tool tip. It shows the three descriptions of the row under the pointer, one
            // per line, and returns null below the last row.
            toolTipHelperKopf = new ToolTipHelper();
            toolTipHelperKopf.Init(panelKopf, (Point) =>
            {
                var offset = GetOffset(panelKopf, Point);
                var zeilenObjekt = Plantafel.ZeilenObjekte.GetZeilenObjekt(offset.Y);

                return zeilenObjekt != null ? zeilenObjekt.KopfObjekt.Bezeichnung1 + "\n" + zeilenObjekt.KopfObjekt.Bezeichnung2 + "\n" + zeilenObjekt.KopfObjekt.Bezeichnung3 : null;
            }, vScrollBar, hScrollBar);

            // Time header tool tip. It converts the X offset under the pointer to a time and
            // formats it as day, month, year, hour and minute.
            toolTipHelperZeit = new ToolTipHelper();
            toolTipHelperZeit.Init(panelZeit, (Point) =>
            {
                var offset = GetOffset(panelZeit, Point);
                return Kontext.Offset2Zeit(offset.X).ToString("dd.MM.yyyy HH:mm");
            }, vScrollBar, hScrollBar);
        }

        #region Notwendig bis zur Umstellung

        /// <summary>
        /// IEmptyableControl member; emptying means unloading the board data.
        /// </summary>
        public void Empty()
        {
            this.UnloadData();
        }

        #endregion

        /// <summary>
        /// Binds the Kontext and subscribes to focus and view changes so the neighbour arrows are
        /// rebuilt. It ends in the unloaded state, so data only appears after LoadData.
        /// </summary>
        protected virtual void Init(PlantafelKontext Kontext, MeldungenListView MeldungenListView = null)
        {
            this.Plantafel.Init(Kontext);
            this.meldungenListView = MeldungenListView;
            this.SetÜberschrift(Sprachtools.Translate("Plantafel"));
            this.Kontext.PlantafelFokus.FokusChanged += (sender, e) =>
            {
                this.InitNachbarPfeile();
                this.Refresh();
            };
            this.Plantafel.ZeilenObjekte.ViewChanged += (sender, e) =>
            {
                this.InitNachbarPfeile();
            };
            this.UnloadData();
        }

        /// <summary>
        /// Empty hook called after focus, view and data changes.
        /// </summary>
        public virtual void InitNachbarPfeile()
        {
        }

        public virtual void InitZeitDimension()
        {
            Plantafel.InitZeitDimension();
        }

        /// <summary>
        /// Plantafel.LoadData receives the progress dialog. The switch from the label to the table,
        /// and the resize, are marshalled to the UI thread. The resize then sizes the bitmaps to
        /// the panels that are now shown.
        /// </summary>
        protected virtual void LoadData(IProgressDialog ProgressManager)
        {
            Plantafel.LoadData(ProgressManager);

            InvokeHelper.InvokeIfRequired(() =>
            {
                this.laUnloaded.Visible = false;
                this.tableLayoutPanelMain.Visible = true;
                this.ResizePlantafel();
            });
        }

        /// <summary>
        /// Reads the centre time before the sizes change. When the time axis was resized, for
        /// example after a horizontal zoom, it puts that time back in the centre; the goto arrow is
        /// always dropped.
        /// </summary>
        public virtual void ResetSize(bool ZeitObjekte, bool ZeilenObjekte)
        {
            var zeitpunkt = GetGezeigteZeit();

            Plantafel.ResetSize(ZeitObjekte, ZeilenObjekte);

            if (ZeitObjekte)
            {
                SetGezeigteZeit(zeitpunkt);
            }

            GotoPfeilObjekt = null;
        }

        /// <summary>
        /// Rebuilds the data elements and resets the mouse state, since the objects under the
        /// pointer may have changed. It then refreshes the message list and the neighbour arrows.
        /// </summary>
        public virtual void SetDatenElemente()
        {
            Plantafel.SetDatenElemente();

            AktuellePosition.Reset();
            InvokeHelper.InvokeIfRequired(() =>
            {
                this.meldungenListView?.InitData();
            });
            this.InitNachbarPfeile();
        }

        /// <summary>
        /// Rebuilds the rows for the current row dimension and shows its name in the heading as
        /// "Plantafel - &lt;name&gt;". Pass false to skip the following data rebuild.
        /// </summary>
        public virtual void SetDimensionElemente(bool SetDatenElemente = true)
        {
            Plantafel.SetDimensionElemente();
            InvokeHelper.InvokeIfRequired(() =>
            {
                this.SetÜberschrift(Sprachtools.Translate("Plantafel") + " - " + Kontext.ZeilenDimension.Bezeichnung);
            });

            if (SetDatenElemente) { this.SetDatenElemente(); }
        }

        /// <summary>
        /// Reverses LoadData: the label is shown and the table hidden. A custom text is written
        /// only when it is non-null, so a text set earlier stays for later unloads that pass no
        /// text.
        /// </summary>
        public virtual void UnloadData(string UnloadedText = null)
        {
            this.Plantafel.UnloadData();
            this.laUnloaded.Visible = true;
            this.tableLayoutPanelMain.Visible = false;
            if (UnloadedText != null) { this.laUnloaded.Text = UnloadedText; }
            this.AktuellePosition.Reset();
            this.meldungenListView?.Reset();
        }

        /// <summary>
        /// Looks up the data object for an element in the current rows; with IncludeParents the
        /// lookup may also match parent elements.
        /// </summary>
        public DatenObjekt GetDatenObjekt(IFokusElement PlantafelElement, bool IncludeParents = false)
        {
            return Plantafel.ZeilenObjekte.GetDatenObjekt(PlantafelElement, IncludeParents);
        }

        /// <returns>true wenn das Bitmap aktualisiert wurde</returns>
        protected virtual bool PaintObjekte()
        {
            // Syncs both scroll bars from Plantafel on every paint, so changes that bypassed
            // OffsetChanged also show up.
            this.vScrollBar.Value = Plantafel.ScrollOffsetY;
            this.vScrollBar.Minimum = Plantafel.MinOffsetY;
            this.vScrollBar.Maximum = Plantafel.MaxOffsetY;
            this.hScrollBar.Value = Plantafel.ScrollOffsetX;
            this.hScrollBar.Minimum = Plantafel.MinOffsetX;
            this.hScrollBar.Maximum = Plantafel.MaxOffsetX;

            // Overlays are drawn only when Plantafel re-rendered the bitmap. Their positions are
            // in board offsets, and subtracting ScrollOffsetX gives the bitmap X: a line at offset
            // 1500 with ScrollOffsetX 1200 lands at x = 300.
            if (Plantafel.PaintObjekte())
            {
                // The dragged object is drawn last among the board contents, so it sits on top of
                // the rows.
                if (Kontext.PlantafelFokus.IsDragging)
                {
                    Kontext.PlantafelFokus.DragDropObjekt.Draw(Plantafel.GraphicsTafel, Plantafel.ImageTafel.Size, Plantafel.ScrollOffset);
                }

                {
                    // Vertical guides at the left and right edges of the dragged object, drawn
                    // only when PlantafelFokus returns a position for them.
                    var drawLinePositionX = Kontext.PlantafelFokus.GetDraglineOffsetLeft();
                    if (drawLinePositionX != null)
                    {
                        var positionX = drawLinePositionX.Value;
                        Plantafel.GraphicsTafel.DrawLine(PlantafelTools.PenLightGray, positionX - Plantafel.ScrollOffsetX, 0, positionX - Plantafel.ScrollOffsetX, Plantafel.ImageTafel.Height);
                    }
                }

                {
                    var drawLinePositionX = Kontext.PlantafelFokus.GetDraglineOffsetRight();
                    if (drawLinePositionX != null)
                    {
                        var positionX = drawLinePositionX.Value;
                        Plantafel.GraphicsTafel.DrawLine(PlantafelTools.PenLightGray, positionX - Plantafel.ScrollOffsetX, 0, positionX - Plantafel.ScrollOffsetX, Plantafel.ImageTafel.Height);
                    }
                }

                // Pointer position line, drawn only while no drag is possible and AktuellePosition
                // asks for it.
                if (!Kontext.PlantafelFokus.CanDragging && AktuellePosition.DrawPosition)
                {
                    Plantafel.GraphicsTafel.DrawLine(PlantafelTools.PenLightGray, AktuellePosition.MausOffset.X - Plantafel.ScrollOffsetX, 0, AktuellePosition.MausOffset.X - Plantafel.ScrollOffsetX, Plantafel.ImageTafel.Height);
                }

                // The jump line is drawn only when its time lies in the loaded range, from
                // StartDatum inclusive to EndeZeitpunkt exclusive. Setting Enabled to false and
                // then true restarts the 3.5 s interval, so the line lasts 3.5 s after the last
                // paint that shows it.
                if (Sprungzeitpunkt != null && Kontext.StartDatum <= this.Sprungzeitpunkt.GetValueOrDefault() && Kontext.EndeZeitpunkt > this.Sprungzeitpunkt.GetValueOrDefault())
                {
                    timerSprungzeitpunkt.Enabled = false;
                    timerSprungzeitpunkt.Enabled = true;

                    var offsetX = Kontext.Zeit2Offset(Sprungzeitpunkt.Value);
                    Plantafel.GraphicsTafel.DrawLine(PlantafelTools.PenBlueThick, offsetX - Plantafel.ScrollOffsetX, 0, offsetX - Plantafel.ScrollOffsetX, Plantafel.ImageTafel.Height);
                }

                // Same restart trick as above with the 3 s arrow timer.
                if (GotoPfeilObjekt != null)
                {
                    timerPfeil.Enabled = false;
                    timerPfeil.Enabled = true;

                    GotoPfeilObjekt.Draw(Plantafel.GraphicsTafel, Plantafel.ScrollOffset);
                }

                // Neighbour arrows are left out during a drag.
                if (!Kontext.PlantafelFokus.IsDragging)
                {
                    pfeilNachbarLinks?.Draw(Plantafel.GraphicsTafel, Plantafel.ScrollOffset, Kontext);
                    pfeilNachbarRechts?.Draw(Plantafel.GraphicsTafel, Plantafel.ScrollOffset, Kontext);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Plantafel sizes its bitmaps from the header panel sizes. One small scroll step is a
        /// twentieth of the visible board and one large step a full page: a 654 px wide board gives
        /// 32 and 654. Invalidate(true) also repaints the child panels.
        /// </summary>
        public void ResizePlantafel()
        {
            Plantafel.ResizePlantafel(this.panelKopf.Size, this.panelZeit.Size);

            this.vScrollBar.SmallChange = Plantafel.ImageTafel.Height / 20;
            this.vScrollBar.LargeChange = Plantafel.ImageTafel.Height;
            this.hScrollBar.SmallChange = Plantafel.ImageTafel.Width / 20;
            this.hScrollBar.LargeChange = Plantafel.ImageTafel.Width;

            this.Invalidate(true);
        }

        /// <summary>
        /// Returns null on success, or a translated message. When the time is outside the loaded
        /// range and reloading is allowed, it asks SetZeit to extend the range to one day past the
        /// target. It then retries exactly once with AllowNeuladen false, which ends the recursion.
        /// The base SetZeit returns false, so here an out-of-range time always ends in the failure
        /// message.
        /// </summary>
        public virtual string GotoTime(DateTime Zeitpunkt, out bool NeuGeladen, bool AllowNeuladen = true, bool SetSprungzeitpunkt = false)
        {
            NeuGeladen = false;
            if (!DatenGeladen) { return null; }

            if (SetGezeigteZeit(Zeitpunkt, SetSprungzeitpunkt))
            {
                this.Refresh();
                return null;
            }
            else if (AllowNeuladen)
            {
                // NeuGeladen reports that an extension was attempted; it is true even when SetZeit
                // then fails.
                NeuGeladen = true;
                // For a target at 10:00 on day D before StartDatum, the new start is D minus one
                // day at 00:00. A target after EndeZeitpunkt asks for an end at D plus one day at
                // 00:00.
                if (Zeitpunkt < Kontext.StartDatum)
                {
                    if (SetZeit(Zeitpunkt.AddDays(-1).Date, null))
                    {
                        return GotoTime(Zeitpunkt, out var _, false, SetSprungzeitpunkt);
                    }
                }
                if (Zeitpunkt > Kontext.EndeZeitpunkt)
                {
                    if (SetZeit(null, Zeitpunkt.AddDays(1).Date))
                    {
                        return GotoTime(Zeitpunkt, out var _, false, SetSprungzeitpunkt);
                    }
                }

                return Sprachtools.Translate("Bereich erweitern fehlgeschlagen.");
            }
            else
            {
                return Sprachtools.Translate("Der gewünschte Zeitpunkt liegt außerhalb des Bereichs."); ;
            }
        }

        /// <summary>
        /// Virtual hook for changing the loaded range. Callers pass null for the bound they leave
        /// alone, and the result tells GotoTime whether a retry makes sense.
        /// </summary>
        public virtual bool SetZeit(DateTime? StartDatum, DateTime? EndeDatum) { return false; }

        /// <summary>
        /// There are two cases. If the element is itself a row of the current row dimension, it
        /// scrolls to that row, or reports that the row is filtered out. Otherwise it takes a data
        /// element that is the element or has it as a parent, has start and end times, is not
        /// filtered and belongs to a row. It scrolls to that row and then to its start or end time.
        /// </summary>
        public virtual string GotoFokusElement(IFokusElement FokusElement, bool Ende = false, bool AllowNeuladen = true)
        {
            if (!DatenGeladen || FokusElement == null) { return null; }

            var dimensionElement = FokusElement as IDimensionElement;
            if (dimensionElement != null && dimensionElement.GetDimensionElement(Kontext.ZeilenDimension, Kontext) == dimensionElement)
            {
                var objekt = Plantafel.ZeilenObjekte.GetZeilenObjekt(dimensionElement);
                return objekt != null ? Plantafel.GotoZeilenObjekt(objekt) : Sprachtools.Translate("Die Zeile '{0}' ist ausgefiltert.", dimensionElement.GetBezeichnung(Kontext, false));
            }
            else
            {
                // OrderByDescending on a bool puts the true entries first, so an element lying
                // completely inside the loaded range is preferred. OrderBy is stable, so among
                // equal entries the load order decides.
                var objekt = this.Plantafel.Kontext.LadeDatenElemente()
                    .Where(w => w == FokusElement || PlantafelTools.HasParentAny(w, Kontext, FokusElement))
                    .Where(w => w.StartZeit != null && w.EndeZeit != null)
                    .Where(w => !PlantafelTools.FokusElementIsAusgefiltert(w, this.Plantafel.Kontext))
                    .Where(w => w.GetDimensionElement(Kontext.ZeilenDimension, Kontext) != null)
                    .OrderByDescending(o => o.StartZeit >= Kontext.StartDatum && o.EndeZeit <= Kontext.EndeZeitpunkt).FirstOrDefault();

                if (objekt == null)
                {
                    return Sprachtools.Translate("Das Element wird auf der Plantafel nicht angezeigt. Möglicherweise wurde es ausgefiltert oder keinem Zeitbereich zugeordnet.");
                }
                else
                {
                    // Recursive call that takes the row branch above, so the vertical position is
                    // set before the time.
                    var message = GotoFokusElement(objekt.GetDimensionElement(Kontext.ZeilenDimension, Kontext));
                    if (message != null) { return message; }

                    var zeitpunkt = Ende ? objekt.EndeZeit.Value : objekt.StartZeit.Value;
                    // An element that overlaps a range edge is targeted at that edge. One that
                    // starts before StartDatum but ends after it jumps to StartDatum, which is
                    // visible without any reload.
                    if (zeitpunkt < this.Kontext.StartDatum && objekt.EndeZeit.Value > Kontext.StartDatum)
                    {
                        zeitpunkt = Kontext.StartDatum;
                    }
                    else if (zeitpunkt > this.Kontext.EndeZeitpunkt && objekt.StartZeit.Value < Kontext.EndeZeitpunkt)
                    {
                        zeitpunkt = Kontext.EndeZeitpunkt;
                    }

                    message = GotoTime(zeitpunkt, out var _, AllowNeuladen);
                    if (message != null) { return message; }
                }
            }

            return null;
        }

        /// <summary>
        /// Anchors on the pointer when SyncMaus is set and the pointer lies over the board or the
        /// time header above it; otherwise it anchors on the centre of the visible board. It
        /// remembers the row and time at the anchor, changes the scale, and puts that time back at
        /// the same screen X. With an old scroll of 1000 and a pointer at 1300 (300 px in), a new
        /// offset of 1690 for that time gives a scroll of 1390.
        /// </summary>
        public void Zoom(ZoomDirection ZoomDirection, bool Vergrößern, bool SyncMaus = true)
        {
            if (!DatenGeladen) { return; }

            try
            {
                var gezeigteRecheckPosition = Plantafel.ScrollOffset;
                var mausPosition = Point.Empty;

                if (SyncMaus)
                {
                    var rect = Plantafel.ScrollRectangle;
                    rect.Y -= panelZeit.Height;
                    rect.Height += panelZeit.Height;

                    mausPosition = rect.Contains(AktuellePosition.MausOffset) ? AktuellePosition.MausOffset : Point.Empty;
                }
                // Point.Empty doubles as "no anchor", so an anchor at offset (0,0) is also
                // replaced by the centre, and the cursor is not moved afterwards.
                if (mausPosition == Point.Empty)
                {
                    mausPosition = new Point(Plantafel.ScrollOffsetX + Plantafel.ScrollRectangle.Width / 2, Plantafel.ScrollOffsetY + Plantafel.ScrollRectangle.Height / 2);
                    SyncMaus = false;
                }

                var zeilenObjekt = Plantafel.ZeilenObjekte.GetZeilenObjekt(mausPosition.Y);
                var zeitpunkt = Kontext.Offset2Zeit(mausPosition.X);

                switch (ZoomDirection)
                {
                    case ZoomDirection.LevelVersatz:
                        // At a limit the method returns before ResetSize, so nothing is rebuilt or
                        // redrawn.
                        if (Vergrößern && Kontext.LevelVersatz < 20)
                        {
                            Kontext.LevelVersatz += 1;
                        }
                        else if (!Vergrößern && Kontext.LevelVersatz > 0)
                        {
                            Kontext.LevelVersatz -= 1;
                        }
                        else { return; }
                        break;
                    case ZoomDirection.Vertikal:
                        if (Vergrößern && Kontext.ZeilenHöhe < 50)
                        {
                            Kontext.ZeilenHöhe += 1;
                        }
                        else if (!Vergrößern && Kontext.ZeilenHöhe > 4)
                        {
                            Kontext.ZeilenHöhe -= 1;
                        }
                        else { return; }
                        break;
                    case ZoomDirection.Horizontal:
                        if (Vergrößern)
                        {
                            // Multiplies or divides by 1.3 and rounds: 100 px per day becomes 130,
                            // and 130 becomes 100 again.
                            Kontext.BreitePixelPerDay = (int)Math.Round(Kontext.BreitePixelPerDay * 1.3);
                        }
                        else
                        {
                            Kontext.BreitePixelPerDay = (int)Math.Round(Kontext.BreitePixelPerDay / 1.3);
                        }
                        break;
                }

                // The sizes must be rebuilt before Zeit2Offset is asked for the anchor time, so
                // that the offset uses the new scale.
                this.ResetSize(true, true);

                this.Plantafel.ScrollOffsetX = Kontext.Zeit2Offset(zeitpunkt) - (mausPosition.X - gezeigteRecheckPosition.X);
                this.SetGezeigteZeit(zeitpunkt);

                if (zeilenObjekt != null)
                {
                    this.Plantafel.GotoZeilenObjekt(zeilenObjekt);
                }
                this.Refresh();

                // Moves the mouse cursor onto the anchor time and row. The Y is clamped to 10 px
                // inside the visible rectangle, and a synthetic MouseMove then updates the
                // position state and the drag.
                if (SyncMaus)
                {
                    var rect = this.Plantafel.ScrollRectangle;
                    Cursor.Position = panelTafel.PointToScreen(new Point(0, 0))
                        .Add(new Point(Kontext.Zeit2Offset(zeitpunkt), Math.Min(rect.Bottom - 10, Math.Max(rect.Top + 10, zeilenObjekt == null ? this.AktuellePosition.MausOffset.Y : zeilenObjekt.LocationY + zeilenObjekt.Height / 2))))
                        .Subtract(Plantafel.ScrollOffset);
                    Plantafel_MouseMove(this, new EventArgs());
                }
            }
            catch (ApplicationException ex)
            {
                ex.SendeAusnahme();
            }
        }

        /// <summary>
        /// Time at the horizontal centre of the board bitmap, clamped into StartDatum to
        /// EndeZeitpunkt.
        /// </summary>
        public DateTime GetGezeigteZeit()
        {
            var zeitpunkt = Kontext.Offset2Zeit(Plantafel.ScrollOffsetX + Plantafel.ImageTafel.Width / 2);

            if (zeitpunkt < Kontext.StartDatum)
            {
                return Kontext.StartDatum;
            }
            else if (zeitpunkt > Kontext.EndeZeitpunkt)
            {
                return Kontext.EndeZeitpunkt;
            }
            else
            {
                return zeitpunkt;
            }
        }

        /// <summary>
        /// Returns false when no data is loaded or the time is outside the range. Otherwise it
        /// records the jump time if asked and scrolls only when the time is not more than 20 px
        /// inside both edges. Example: width 654 and scroll 1000 show 1000 to 1654; a target at
        /// 1640 is past 1634, so the scroll becomes 1640 - 327 = 1313, which centres it.
        /// </summary>
        public bool SetGezeigteZeit(DateTime Zeitpunkt, bool SetSprungzeitpunkt = false)
        {
            if (!DatenGeladen) { return false; }
            if (Zeitpunkt < Kontext.StartDatum || Zeitpunkt > Kontext.EndeZeitpunkt)
            {
                return false;
            }

            int recheckPosition = Kontext.Zeit2Offset(Zeitpunkt);

            Sprungzeitpunkt = SetSprungzeitpunkt ? Zeitpunkt : Sprungzeitpunkt;
            if (recheckPosition > Plantafel.ScrollOffsetX + 20                // linker Rand
                && recheckPosition < Plantafel.ScrollOffsetX + Plantafel.ImageTafel.Width - 20)   // rechter Rand
            {
                return true;
            }

            Plantafel.ScrollOffsetX = Kontext.Zeit2Offset(Zeitpunkt) - Plantafel.ImageTafel.Width / 2;
            return true;
        }

        /// <summary>
        /// Prints the control as it looks on screen on a single page, through a print or preview
        /// dialog. Landscape is chosen when the control is wider than tall, and the paper size is
        /// built from the control's pixel size, which PaperSize reads as hundredths of an inch.
        /// Only an OK result starts Print.
        /// </summary>
        public void Print(bool Preview)
        {
            try
            {
                var printDocument = new PrintDocument();

                printDocument.PrintPage += (sender, e) =>
                {
                    var bitmap = GetPrintBitmap();
                    e.Graphics.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                    e.HasMorePages = false;
                };

                printDocument.DocumentName = Sprachtools.Translate("Fertigungsleitstand");
                printDocument.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
                printDocument.DefaultPageSettings.Landscape = this.Width > this.Height;
                printDocument.DefaultPageSettings.PaperSize = new PaperSize("A3", this.Height, this.Width);

                DialogResult dialogResult;
                if (Preview)
                {
                    using (var dialog = new PrintPreviewDialog { Document = printDocument, })
                    {
                        dialogResult = dialog.ShowDialog(this);
                    }
                }
                else
                {
                    using (var dialog = new PrintDialog { Document = printDocument })
                    {
                        dialogResult = dialog.ShowDialog(this);
                    }
                }
                if (dialogResult == DialogResult.OK)
                {
                    try
                    {
                        printDocument.Print();
                    }
                    catch
                    {
                        System.Diagnostics.Trace.WriteLine("Exception");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.SendeAusnahme();
            }
        }

        /// <summary>
        /// Captures the whole control, headers and overlays included, as it is drawn now. The
        /// caller owns the returned bitmap.
        /// </summary>
        private Bitmap GetPrintBitmap()
        {
            var bitmap = new Bitmap(this.Width, this.Height);
            this.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }

        /// <summary>
        /// Last time the pointer was outside the auto-scroll band. Scrolling starts only after the
        /// pointer has stayed in the band for more than 0.5 s.
        /// </summary>
        private DateTime autoScrollTime;

        /// <summary>
        /// Gives the pointer's position between the inner and outer border as a percentage and
        /// returns true only strictly between them. Negated arguments let the same formula serve
        /// the top and left edges. Example: inner 500, outer 570, pointer 535 gives 0.5 and Speed
        /// 50.
        /// </summary>
        private bool ScrollSpeed(int MausPosition, int GrenzPositionInnen, int GrenzPositionAußen, out int Speed)
        {
            var speed = (MausPosition - GrenzPositionInnen) / (double)(GrenzPositionAußen - GrenzPositionInnen);
            Speed = (int)(speed * 100);
            return speed > 0 && speed < 1;
        }

        /// <summary>
        /// Runs every 50 ms while a drag is active and stops itself once the drag ends. The band
        /// runs from 20 px inside to 50 px outside the visible board, so it is 70 px wide; the
        /// further out the pointer sits, the more pixels each tick scrolls.
        /// </summary>
        private void timerAutoScroll_Tick(object sender, EventArgs e)
        {
            if (!Kontext.PlantafelFokus.IsDragging)
            {
                timerAutoScroll.Stop();
                return;
            }

            var rect10 = Plantafel.ScrollRectangle;
            rect10.Inflate(-20, -20);

            var rect50 = Plantafel.ScrollRectangle;
            rect50.Inflate(50, 50);

            if (rect50.Contains(this.AktuellePosition.MausOffset) && !rect10.Contains(this.AktuellePosition.MausOffset))
            {
                if ((DateTime.Now - autoScrollTime).TotalSeconds > 0.5)
                {
                    // Only one direction is scrolled per tick, checked in the order bottom, top,
                    // right, left.
                    if (ScrollSpeed(this.AktuellePosition.MausOffset.Y, rect10.Bottom, rect50.Bottom, out var speed))
                    {
                        Plantafel.ScrollOffsetY += speed;
                    }
                    else if (ScrollSpeed(-this.AktuellePosition.MausOffset.Y, -rect10.Top, -rect50.Top, out speed))
                    {
                        Plantafel.ScrollOffsetY -= speed;
                    }
                    else if (ScrollSpeed(this.AktuellePosition.MausOffset.X, rect10.Right, rect50.Right, out speed))
                    {
                        Plantafel.ScrollOffsetX += speed;
                    }
                    else if (ScrollSpeed(-this.AktuellePosition.MausOffset.X, -rect10.Left, -rect50.Left, out speed))
                    {
                        Plantafel.ScrollOffsetX -= speed;
                    }

                    // Synthetic move so the drag follows the new scroll offset and the board is
                    // redrawn.
                    Plantafel_MouseMove(this, new EventArgs());
                }
            }
            else
            {
                autoScrollTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Removes the jump line and stops the timer until the next paint that draws it restarts
        /// it.
        /// </summary>
        private void timerSprungzeitpunkt_Tick(object sender, EventArgs e)
        {
            Sprungzeitpunkt = null;
            timerSprungzeitpunkt.Enabled = false;
            this.Refresh();
        }

        /// <summary>
        /// Removes the goto arrow and stops its timer.
        /// </summary>
        private void timerPfeil_Tick(object sender, EventArgs e)
        {
            GotoPfeilObjekt = null;
            timerPfeil.Enabled = false;
            this.Refresh();
        }

        /// <summary>
        /// Base menu with print, print preview and copy to clipboard. Overrides may return null,
        /// and MouseUp then shows nothing.
        /// </summary>
        protected virtual ContextMenu GetContextMenu()
        {
            var contextMenu = new ContextMenu();
            contextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Drucken"), (sender, e) => { this.Print(false); }));
            contextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Druckvorschau"), (sender, e) => { this.Print(true); }));
            contextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Bild in Zwischenablage kopieren"), (sender, e) =>
            {
                try
                {
                    var bitmap = GetPrintBitmap();
                    Graphics.FromImage(bitmap).DrawImage(bitmap, 0, 0);
                    Clipboard.SetDataObject(bitmap);
                }
                catch (Exception ex)
                {
                    ex.SendeAusnahme();
                }
            }));
            return contextMenu;
        }

        /// <summary>
        /// Offers a colour picker for the focused element's entry in the colour dimension, or
        /// returns null when there is no such entry so the caller can leave the item out.
        /// SetModified is called before the colour is written.
        /// </summary>
        protected MenuItem GetFarbeAuswählenMenuItem()
        {
            var colorElement = Kontext.PlantafelFokus.FokusElement?.GetDimensionElement(Kontext.FarbDimension, Kontext);
            if (colorElement != null)
            {
                var menuItem = new MenuItem(Sprachtools.Translate("Farbe auswählen"), (sender, e) =>
                {
                    try
                    {
                        var backColor = global::Forms.Picker.ZephirColorDialog.Show(colorElement.Einstellungen.BackgroundColor);
                        if (backColor != null)
                        {
                            colorElement.Einstellungen.SetModified();
                            colorElement.Einstellungen.BackgroundColor = backColor.Value;
                            this.Refresh();
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.SendeAusnahme();
                    }
                });
                return menuItem;
            }

            return null;
        }

        /// <summary>
        /// Toggles hatching for the same colour dimension entry. The caption reflects the state at
        /// the time the menu was built.
        /// </summary>
        protected MenuItem GetSchraffierungMenuItem()
        {
            var colorElement = Kontext.PlantafelFokus.FokusElement?.GetDimensionElement(Kontext.FarbDimension, Kontext);
            if (colorElement != null)
            {
                var menuItem = new MenuItem(colorElement.Einstellungen.IsSchraffiert ? Sprachtools.Translate("Schraffierung aufheben") : Sprachtools.Translate("Schraffieren"), (sender, e) =>
                {
                    try
                    {
                        colorElement.Einstellungen.SetModified();
                        colorElement.Einstellungen.IsSchraffiert = !colorElement.Einstellungen.IsSchraffiert;
                        this.Refresh();
                    }
                    catch (Exception ex)
                    {
                        ex.SendeAusnahme();
                    }
                });
                return menuItem;
            }

            return null;
        }

        /// <summary>
        /// By default it acts only when a drag is possible; false forces the cleanup after a drop.
        /// Row sizes are rebuilt because a drag can change them.
        /// </summary>
        private void ClearDragDrop(bool nurWennCanDragging = true)
        {
            if (!nurWennCanDragging || Kontext.PlantafelFokus.CanDragging)
            {
                Kontext.PlantafelFokus.ClearDragDrop();
                ResetSize(false, true);
                Refresh();
            }
        }

        /// <summary>
        /// Takes focus first, so keys reach ProcessCmdKey even when no data is loaded. It then
        /// clears any leftover drag, records the pressed position and starts a new focus with the
        /// element under the pointer, the button used and whether a data object was hit.
        /// </summary>
        private void Plantafel_MouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();
            if (!DatenGeladen) { return; }

            ClearDragDrop();

            this.AktuellePosition.Set(this.Plantafel, true, GetCurrentOffset(), e.Button == MouseButtons.Right);
            Kontext.PlantafelFokus.Init(AktuellePosition.FokusElement, AktuellePosition.MausOffset, e.Button, AktuellePosition.DatenObjekt != null, true, true);
            Refresh();
        }

        /// <summary>
        /// Public and typed with EventArgs so that Zoom and the auto-scroll timer can call it. The
        /// position comes from Control.MousePosition, not from the arguments. With no button held,
        /// any leftover drag is cleared.
        /// </summary>
        public void Plantafel_MouseMove(object sender, EventArgs e)
        {
            if (!DatenGeladen) { return; }
            if (Control.MouseButtons == MouseButtons.None) { ClearDragDrop(); }

            var isDown = this.AktuellePosition.IsDown;
            this.AktuellePosition.MouseMove(GetCurrentOffset());

            // A successful Drag step enables the auto-scroll timer, which stops itself once the
            // drag is over.
            if (Kontext.PlantafelFokus.CanDragging && Kontext.PlantafelFokus.Drag(AktuellePosition.MausOffset))
            {
                timerAutoScroll.Enabled = true;
            }

            // Repaints only while dragging, while the position line is shown, or when the pressed
            // state changed, not on every plain move.
            if (Kontext.PlantafelFokus.IsDragging || AktuellePosition.DrawPosition || isDown != AktuellePosition.IsDown)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// A running drag is dropped at the screen point and then cleared by force, and the view
        /// follows the focused element without reloading. Otherwise only the focus drag state is
        /// cleared.
        /// </summary>
        public void Plantafel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!DatenGeladen) { return; }

            this.AktuellePosition.Set(this.Plantafel, false, GetCurrentOffset(), e.Button == MouseButtons.Right);

            if (Kontext.PlantafelFokus.IsDragging)
            {
                Kontext.PlantafelFokus.Drop((sender as Control).PointToScreen(e.Location));
                ClearDragDrop(false);
                GotoFokusElement(Kontext.PlantafelFokus.FokusElement, false, false);
            }
            else
            {
                Kontext.PlantafelFokus.ClearDragDrop();
            }

            // The context menu opens on a right release only when PlantafelFokus allows it and the
            // sender is not a ListView. The tool tips are hidden first.
            if (!(sender is ListView) && Kontext.PlantafelFokus.ShowContextMenu && e.Button == MouseButtons.Right)
            {
                toolTipHelperTafel.VersteckeToolTip();
                toolTipHelperKopf.VersteckeToolTip();
                toolTipHelperZeit.VersteckeToolTip();
                var contextMenu = GetContextMenu();
                contextMenu?.Show(sender as Control, e.Location);
            }

            this.Refresh();
        }

        /// <summary>
        /// Modifiers must match exactly: Ctrl+Shift zooms rows, Ctrl+Alt changes the level offset,
        /// and Ctrl alone zooms time. Otherwise the wheel scrolls horizontally when the board is at
        /// the top and all rows fit, or when Shift is held, and vertically in all other cases. One
        /// notch with Delta 120 moves 60 px.
        /// </summary>
        private void this_MouseWheel(object sender, MouseEventArgs e)
        {
            if (ModifierKeys == (Keys.Control | Keys.Shift))
            {
                // Vertikaler Zoom
                if (e.Delta > 0)
                {
                    Zoom(ZoomDirection.Vertikal, true);
                }
                else
                {
                    Zoom(ZoomDirection.Vertikal, false);
                }
            }
            else if (ModifierKeys == (Keys.Control | Keys.Alt))
            {
                // LevelVersatz
                if (e.Delta > 0)
                {
                    Zoom(ZoomDirection.LevelVersatz, true);
                }
                else
                {
                    Zoom(ZoomDirection.LevelVersatz, false);
                }
            }
            else if (ModifierKeys == (Keys.Control))
            {
                // Horizontaler Zoom
                if (e.Delta > 0)
                {
                    Zoom(ZoomDirection.Horizontal, true);
                }
                else
                {
                    Zoom(ZoomDirection.Horizontal, false);
                }
            }
            else if (Plantafel.ScrollOffsetY == 0 && Plantafel.MaxOffsetY <= Plantafel.ScrollRectangle.Height || ModifierKeys == Keys.Shift)
            {
                Plantafel.ScrollOffsetX -= e.Delta / 2;
                Refresh();
            }
            else
            {
                Plantafel.ScrollOffsetY -= e.Delta / 2;
                Refresh();
            }
        }

        /// <summary>
        /// Gives the board's key handling the first chance; the base class only sees keys the board
        /// did not handle.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return PublicProcessCmdKey(ref msg, keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Public so a host can forward keys. Escape is handled only when a drag is possible; any
        /// other Escape falls through and returns false. Up and Down move a fixed 39 px, PageUp and
        /// PageDown one board height, and Home and End one board width, not to the range ends.
        /// </summary>
        public virtual bool PublicProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                if (Kontext.PlantafelFokus.CanDragging)
                {
                    ClearDragDrop();
                    return true;
                }
            }

            if (keyData == Keys.Left)
            {
                Plantafel.ScrollOffsetX -= Kontext.Zeitanzeigemodus.SchrittweiteWidth(this.Kontext.BreitePixelPerDay);
                Refresh();
                return true;
            }
            else if (keyData == Keys.Right)
            {
                Plantafel.ScrollOffsetX += Kontext.Zeitanzeigemodus.SchrittweiteWidth(this.Kontext.BreitePixelPerDay);
                Refresh();
                return true;
            }
            else if (keyData == Keys.Up)
            {
                Plantafel.ScrollOffsetY -= 39;
                Refresh();
                return true;
            }
            else if (keyData == Keys.Down)
            {
                Plantafel.ScrollOffsetY += 39;
                Refresh();
                return true;
            }
            else if (keyData == Keys.PageUp)
            {
                Plantafel.ScrollOffsetY -= Plantafel.ImageTafel.Height;
                Refresh();
                return true;
            }
            else if (keyData == Keys.PageDown)
            {
                Plantafel.ScrollOffsetY += Plantafel.ImageTafel.Height;
                Refresh();
                return true;
            }
            else if (keyData == Keys.Home)
            {
                Plantafel.ScrollOffsetX -= Plantafel.ImageTafel.Width;
                Refresh();
                return true;
            }
            else if (keyData == Keys.End)
            {
                Plantafel.ScrollOffsetX += Plantafel.ImageTafel.Width;
                Refresh();
                return true;
            }
            else if (keyData == (Keys.Shift | Keys.Control | Keys.Add))
            {
                Zoom(ZoomDirection.Vertikal, true);
                return true;
            }
            else if (keyData == (Keys.Shift | Keys.Control | Keys.Subtract))
            {
                Zoom(ZoomDirection.Vertikal, false);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Alt | Keys.Add))
            {
                Zoom(ZoomDirection.LevelVersatz, true);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Alt | Keys.Subtract))
            {
                Zoom(ZoomDirection.LevelVersatz, false);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Add))
            {
                Zoom(ZoomDirection.Horizontal, true);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Subtract))
            {
                Zoom(ZoomDirection.Horizontal, false);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Every argument is optional, and null leaves that part of the heading unchanged.
        /// </summary>
        public void SetÜberschrift(string Überschrift = null, Image Image = null, bool? ShowImage = null, bool? ShowÜberschrift = null)
        {
            if (ShowÜberschrift != null) { this.flowLayoutPanelÜberschrift.Visible = ShowÜberschrift.Value; }
            if (Überschrift != null) { this.labelÜberschrift.Text = Überschrift; }

            if (ShowImage != null) { this.pictureBoxÜberschrift.Visible = ShowImage.Value; }
            if (Image != null) { this.pictureBoxÜberschrift.Image = Image; }
        }

        /// <summary>
        /// Converts a point in one of the panels into board coordinates. Points in other controls
        /// go through screen coordinates into the board's client space, so header points share the
        /// board's system. A header point at x = 100 becomes -130, because the 230 px header ends
        /// where the board begins.
        /// </summary>
        public Point GetOffset(Control Control, Point LocationInControl)
        {
            if (Control == this.panelTafel)
            {
                return Plantafel.ScrollOffset.Add(LocationInControl);
            }
            else
            {
                return Plantafel.ScrollOffset.Add(panelTafel.PointToClient(Control.PointToScreen(LocationInControl)));
            }
        }

        /// <summary>
        /// Current pointer position in board coordinates, valid wherever the pointer is.
        /// </summary>
        public Point GetCurrentOffset()
        {
            return Plantafel.ScrollOffset.Add(panelTafel.PointToClient(Control.MousePosition));
        }
    }
}
