/*
 * Abstract base for rows of a Plantafel dimension, each keyed by a TKey value and bound to a
 * project plan context. Subclasses supply the dimension, the labels, the descriptions and the
 * dimension lookups. The base stores the key and the context, creates per-element display settings
 * lazily, and holds sort and filter state that callers write through the public setters. Its
 * virtual members return neutral defaults: no parent row, no start or end time, not filtered, and
 * no meta objects. A subclass overrides only the members whose behaviour it changes.
 */
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using PersonalModul;
using PersonalModul.Projektstunden;
using ProjektModul.Aufgaben;
using System;
using System.Collections.Generic;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;
using WindowsControlLibrary.KategorienControls;
using Tools;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;

namespace Daten.Mgmt.Projekt
{
    public abstract class DimensionElement<TKey>  : IDimensionElement, IFokusElement {
        public abstract PlantafelDimension PlantafelDimension { get; }

        public abstract IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext);

        public abstract List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext);

        public abstract string GetBezeichnung(PlantafelKontext Kontext, bool Lang);
        public abstract object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object,string> Formatter);

        public DimensionElement(TKey Key, IProjektplanKontext Kontext)
        {
            this.Key = Key;
            this.Kontext = Kontext;
        }


        /// <summary>
        /// Backing field for Einstellungen; it stays null until the getter first runs or a value is
        /// assigned.
        /// </summary>
        private PlantafelElementEinstellungen einstellungen = null;


        public TKey Key { get; protected set; }
        public IProjektplanKontext Kontext { get; }
        public PlantafelElementEinstellungen Einstellungen { 
            // Created on first read from the dimension and Key.ToString(), with a callback that
            // calls Kontext.SetModified().
            get => einstellungen ?? (einstellungen = new PlantafelElementEinstellungen(PlantafelDimension, Key.ToString(), () => Kontext.SetModified()));
            set => einstellungen = value;
        }
        /// <summary>
        /// Reads the field directly, so checking it never triggers the lazy creation in the
        /// Einstellungen getter.
        /// </summary>
        public bool EinstellungenLoaded => einstellungen != null;
        bool IDimensionElement.EinstellungenGeladen => EinstellungenLoaded;

        public override string ToString()
        {
            return "/Dimension " + PlantafelDimension.BezeichnungSingular + " /Key " + Key;
        }

        IFokusElement IFokusElement.ParentOther => null;

        public virtual IDimensionElement ParentZeile => null;

        public virtual DateTime? StartZeitRekursiv => null;

        public virtual DateTime? EndeZeitRekursiv => null;

        bool IFokusElement.Deleted => false;

        public int SortIndex { get; set; }
        public int ZeilenSortIndex { get; set; }
        public int LevelSortIndex { get; set; }

        public bool DimensionElementIsAusgefiltert { get; set; }
        bool IDimensionElement.ZeileIsAusgefiltert { get; set; }
        /// <summary>
        /// Default for rows with no earlier filter state; subclasses override it to report one.
        /// </summary>
        public virtual bool ZeileIsAusgefiltertPrev(PlantafelKontext Kontext)
        {
            return false;
        }

        /// <summary>
        /// Returns a fresh empty list on each call, so callers may add to it without touching
        /// shared state.
        /// </summary>
        public virtual List<MetaObjekt> GetMetaObjekte(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            return new List<MetaObjekt>();
        }
    }
}
