/*
 * Contracts for elements drawn on a planning board. IFokusElement is the common base.
 * IDatenElement adds times, progress and drawing hints. IDimensionElement adds row hierarchy,
 * filtering flags, sort indexes and settings. Most queries take a PlantafelKontext, so answers may
 * differ per board context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    /// <summary>
    /// None is value 0 and so the default drag mode.
    /// </summary>
    public enum DragMode
    {
        None,
        NettoStart,
        NettoEnde,
        BruttoStart,
        BruttoEnde,
        Brutto,
        ShowWarning
    }

    /// <summary>
    /// Pair of X positions; as a struct it is copied on assignment, so changing a copy leaves the
    /// original untouched.
    /// </summary>
    public struct KoordinatenFreieTage
    {
        public int StartX;
        public int EndeX;
    }

    public interface IFokusElement
    {
        IFokusElement ParentOther { get; }

        bool Deleted { get; }

        string GetBezeichnung(PlantafelKontext Kontext, bool Lang);

        List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext);

        IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext);
    }

    public interface IDatenElement : IFokusElement
    {
        bool DatenElementIsAusgefiltert(PlantafelKontext Kontext);

        string GetDatenBezeichnung(PlantafelKontext Kontext, bool Lang);

        Pen DrawInnenrand(PlantafelKontext Kontext);

        bool DrawKursiv(PlantafelKontext Kontext);

        string GetToolTip(PlantafelKontext Kontext);

        DateTime? EndeZeit { get; }

        DateTime? StartZeit { get; }

        double? Fortschritt { get; }

        int? MinMinuten { get; }
    }

    public interface IDimensionElement : IFokusElement
    {
        IDimensionElement ParentZeile { get; }

        DateTime? EndeZeitRekursiv { get; }

        DateTime? StartZeitRekursiv { get; }

        /// <summary>
        /// Returns the raw value together with a Formatter that turns such a value into text.
        /// </summary>
        Object GetBeschreibung(PlantafelKontext Kontext, PlantafelDimensionEinstellungen.IDimensionBeschreibung ElementBeschreibung, out Func<Object, String> Formatter);

        bool DimensionElementIsAusgefiltert { get; set; }

        bool ZeileIsAusgefiltert { get; set; }

        bool ZeileIsAusgefiltertPrev(PlantafelKontext Kontext);

        int ZeilenSortIndex { get; set; }

        int LevelSortIndex { get; set; }

        PlantafelElementEinstellungen Einstellungen { get; }

        bool EinstellungenGeladen { get; }

        List<MetaObjekt> GetMetaObjekte(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext);
    }
}
