/*
 * Base class for one plan-board row, held in a tree through Parent, Children and Index inside a
 * ZeilenObjektCollection. Vertical layout is a chain: setting Height or LocationY positions the
 * depth-first successor, which cascades until the last row sets the collection height. Hidden rows
 * contribute no height. Height and expanded state are cached per CacheKey in the collection, which
 * lets ResetView restore them. InitView initializes ancestors first and stripes visible children
 * alternately through IsGerade.
 */
using DatabaseLibrary.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
    public class ZeilenObjekt {
        public ZeilenObjekt(ZeilenObjektCollection Parent, string Bezeichnung, string BeschreibungA, string BeschreibungB) {
            ZeilenObjekte = Parent;
            KopfObjekt = new KopfObjekt(this, Bezeichnung, BeschreibungA, BeschreibungB);
        }

        public ZeilenObjektCollection ZeilenObjekte { get; }
        public ZeilenObjekt Parent { get; internal set; }
        public List<ZeilenObjekt> Children { get; } = new List<ZeilenObjekt>();
        public int Index { get; internal set; }

        private bool isAufgeklappt = true;
        public virtual bool IsAufgeklappt {
            get => isAufgeklappt;
            set {
                // The update starts at the successor, which is the first child when there are
                // children. Expanding or collapsing changes whether the descendants count with
                // their height.
                if(isAufgeklappt != value) {
                    isAufgeklappt = value;
                    Nachfolger?.RefreshLocationVonNachfolger();
                    UpdateCache();
                }
            }
        }
        public bool IsGerade { get; set; } = false;
        public bool ViewInitialized { get; set; } = false;

        private int height = 0;
        public virtual int Height {
            get => height;

            // Every height change shifts all following rows and refreshes the cache.
            protected set {
                height = value;
                RefreshLocationVonNachfolger();
                UpdateCache();
            }
        }

        private int locationY = 0;
        public int LocationY {
            get => locationY;

            protected set {
                locationY = value;
                RefreshLocationVonNachfolger();
            }
        }

        public object? Tag { get; set; } = null;
        public virtual Brush BackgroundKopf { get; }
        public virtual Brush BackgroundTafel { get; }
        public KopfObjekt KopfObjekt { get; }
        /// <summary>
        /// Returns the next row in depth-first pre-order: the first child, else the next sibling,
        /// else the next sibling of the nearest ancestor that has one, else null. Visibility is
        /// ignored. Index must match the row's position in Parent.Children.
        /// </summary>
        public ZeilenObjekt? Nachfolger {
            get {
                if(Children.Count>0) return Children[0];
                if(Parent != null) {
                    if(Index + 1 < Parent.Children.Count) return Parent.Children[Index + 1];
                    for(ZeilenObjekt ? z = Parent; z?.Parent != null; z = z.Parent) {
                        if(z.Index + 1 < z.Parent.Children.Count) return z.Parent.Children[z.Index + 1];
                    }
                }
                return null;
            }
        }
        public bool HasVisibleDatenElementeRekursiv {
            get {
                var thiszelem = this as ZeilenDimensionObjekt;
                // A dimension row with data elements counts by itself; otherwise the answer comes
                // from any descendant.
                if(this is ZeilenDimensionObjekt && thiszelem.DatenElemente.Count() > 0) return true;
                return Children.Any(a => a.HasVisibleDatenElementeRekursiv);
            }
        }
        public IEnumerable<ZeilenObjekt> AllRekursiv {
            get {
                return new[] { this }.Concat(Children.SelectMany(s => s.AllRekursiv));
            }
        }
        public IEnumerable<ZeilenObjekt> ChildrenRekursiv() => Children.SelectMany(s => s.AllRekursiv);
        /// <summary>
        /// A row is visible when every ancestor is visible and expanded, and it either shows empty
        /// rows or has data in its subtree.
        /// </summary>
        public bool IsVisible => (Parent == null || (Parent.IsVisible && Parent.IsAufgeklappt)) && (ZeilenObjekte.Kontext.PlantafelDimensionEinstellungen.ShowLeereZeilen || HasVisibleDatenElementeRekursiv);
        public int Ordnung {
            get {
                // Counts only ZeilenDimensionObjekt ancestors in an unbroken chain. Example: a
                // dimension row under a group gets 0 (the null plus one falls back to 0), and its
                // dimension child gets 1.
                return (Parent as ZeilenDimensionObjekt)?.Ordnung + 1 ?? 0;
            }
        }
        /// <summary>
        /// Non-dimension rows fall back to Bezeichnung1 for the last key part.
        /// </summary>
        public string CacheKey { get { return GetType().Name + "_" + ZeilenObjekte.Kontext.ZeilenDimension.Bezeichnung + "_" + ((this as ZeilenDimensionObjekt)?.ZeilenElement.Einstellungen.Key ?? KopfObjekt.Bezeichnung1); } }

        public virtual bool InitView() {
            if(!IsVisible || ViewInitialized) return false;
            Parent?.InitView();
            bool gerade = true;
            // Only children that would be visible alternate, starting with true, so hidden rows do
            // not break the striping.
            foreach(var item in Children.Where(w => ZeilenObjekte.Kontext.PlantafelDimensionEinstellungen.ShowLeereZeilen || w.HasVisibleDatenElementeRekursiv)) {
                item.IsGerade = gerade;
                gerade = !gerade;
            }
            ViewInitialized = true;
            return true;
        }
        public virtual void ResetView() {
            // With no cached entry, groups get 32, dimension rows get two margins plus one data
            // lane, and other rows get 0; all start expanded. Clearing ViewInitialized lets the
            // next InitView recompute.
            if(ZeilenObjekte.cache.TryGetValue(CacheKey, out var k)) {
                Height = k.Item1;
                IsAufgeklappt = k.Item2;
            } else {
                if(this is ZeilenGruppenObjekt) {
                    Height = 32;
                    IsAufgeklappt = true;
                } else if(this is ZeilenDimensionObjekt) {
                    Height = 2 * ZeilenObjekte.Kontext.RandHöhe + ZeilenObjekte.Kontext.DatenObjektHöhe;
                    IsAufgeklappt = true;
                } else {
                    Height = 0;
                    IsAufgeklappt = true;
                }
            }
            ViewInitialized = false;
        }

        public virtual bool DrawBackground(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset) {
            // The width ends at the timeline's right end (MaxOffset.X minus scroll, plus 1) or at
            // the surface width, whichever is smaller.
            Rectangle rHintergrund = new Rectangle(0, LocationY - ScrollOffset.Y, Math.Min(GraphicsSize.Width, MaxOffset.X - ScrollOffset.X + 1), Height);
            if(rHintergrund.Height == 0 || rHintergrund.Bottom < 0 || rHintergrund.Top > GraphicsSize.Height) return false; // Der Bereich ist (vollständig) außerhalb des sichtbaren Bereiches.

            Graphics.FillRectangle(BackgroundTafel, rHintergrund);
            return true;
        }
        public virtual void DrawObjekte(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset) {
            Rectangle rHintergrund = new Rectangle(0, LocationY - ScrollOffset.Y, Math.Min(GraphicsSize.Width, MaxOffset.X - ScrollOffset.X + 1), Height);
            // Separator line along the bottom of the row.
            Graphics.DrawLine(PlantafelTools.PenDarkGray, 0, rHintergrund.Bottom, rHintergrund.Width, rHintergrund.Bottom);
        }

        #region Interne Methoden
        public void RefreshLocationVonNachfolger() {
            var nachfolger = Nachfolger;
            // The successor is placed directly below this row. The last row sets the total
            // collection height instead.
            if(nachfolger != null) nachfolger.LocationY = LocationY + (IsVisible ? Height : 0);
            else ZeilenObjekte.Height = LocationY + (IsVisible ? Height : 0);
        }
        #endregion
        private void UpdateCache() {
            if(ZeilenObjekte.cache.ContainsKey(CacheKey)) {
                ZeilenObjekte.cache[CacheKey] = (Height, IsAufgeklappt);
            } else {
                ZeilenObjekte.cache.Add(CacheKey, (Height, IsAufgeklappt));
            }
        }
    }
}
