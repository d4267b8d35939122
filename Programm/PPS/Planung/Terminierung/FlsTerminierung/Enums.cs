/*
 * Defines enum-like value sets for the planning board, each a class of static EnumWrapper
 * instances built through a private constructor, so no other values can be created. Every instance
 * carries an ID passed to EnumWrapper and a label, and sometimes a tooltip, translated through
 * Sprachtools once, when the type is first initialized. AnsichtFilterung lists view layers that
 * can be switched on, and BelegungQuelle lists where an allocation comes from, with its own
 * display order. DimensionBeschreibung lists label variants for board rows, and Zuordnungen maps
 * each row dimension to the variants it offers.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using System;
using System.Collections.Generic;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    //Plantafel
    public class AnsichtFilterung : EnumWrapper
    {
        /// <summary>
        /// IDs 0 to 2 are the values behind the view filter, which FlsEinstellungen keeps as its
        /// integer AnsichtFilterung field. The label is translated in the PPS domain, while the
        /// tooltip is translated without a domain.
        /// </summary>
        public readonly static AnsichtFilterung Anwesenheiten = new AnsichtFilterung(0, Sprachtools.TranslateDom(Domain.PPS, "Schichten"), Sprachtools.Translate("Anwesenheiten (Schichten abzgl. Pausen, Arbeit an Feiertagen, Schicht-Abweichungen etc.)"));
        public readonly static AnsichtFilterung Abwesenheiten = new AnsichtFilterung(1, Sprachtools.TranslateDom(Domain.PPS, "Abwesenheiten"), Sprachtools.Translate("Abwesenheiten (Feiertage, Krankheit, Urlaub, Fehlzeiten, Inaktivität von Arbeitskräften, Schicht-Abweichungen, Maschinen-Meldungen etc.)"));
        public readonly static AnsichtFilterung NachbarPfeile = new AnsichtFilterung(2, Sprachtools.TranslateDom(Domain.PPS, "Nachbar-Pfeile"), Sprachtools.Translate("Pfeile zum vorherigen und nächsten Arbeitsschritt innerhalb des Arbeitsgangs einblenden, sofern diese nicht direkt angrenzen"));

        /// <summary>
        /// Private, so the three static instances above are the only values of this type.
        /// </summary>
        private AnsichtFilterung(int ID, string Bezeichnung, string ToolTip) : base(ID, Bezeichnung, ToolTip) { }
    }

    public class BelegungQuelle : EnumWrapper
    {
        /// <summary>
        /// The first number is the ID handed to EnumWrapper and the second is the SortIndex, and
        /// the two differ. For example, Unterauftrag has ID 20 but SortIndex 1, so a list ordered
        /// by SortIndex shows it right after None.
        /// </summary>
        public readonly static BelegungQuelle None = new BelegungQuelle(0, 0, Sprachtools.Translate("Keine"));
        public readonly static BelegungQuelle Unterauftrag = new BelegungQuelle(20, 1, Sprachtools.Translate("Unterauftrag"));
        /// <summary>
        /// Both BDE sources share the second tooltip sentence, which is translated separately and
        /// joined with a space.
        /// </summary>
        public readonly static BelegungQuelle BdeMenge = new BelegungQuelle(1, 2, Sprachtools.Translate("BDE Menge"), Sprachtools.Translate("Betriebsdatenerfassung bzgl. gemeldeter Mengen.") + " " + Sprachtools.Translate("Die Einplanung erfolgt rückwärts, endend mit dem Meldezeitpunkt."));
        public readonly static BelegungQuelle BdeZeit = new BelegungQuelle(2, 3, Sprachtools.Translate("BDE Zeit"), Sprachtools.Translate("Betriebsdatenerfassung bzgl. gemeldeter Zeiten.") + " " + Sprachtools.Translate("Die Einplanung erfolgt rückwärts, endend mit dem Meldezeitpunkt."));
        public readonly static BelegungQuelle Einkauf = new BelegungQuelle(7, 4, Sprachtools.Translate("Einkauf"), Sprachtools.Translate("Einkaufsbelege (z. B. Bestellungen, Wareneingänge etc.)"));
        public readonly static BelegungQuelle LfdZeiterfassung = new BelegungQuelle(4, 5, Sprachtools.Translate("Lfd. Zeiterf."), Sprachtools.Translate("Laufende Zeiterfassung"));
        public readonly static BelegungQuelle Aktiv = new BelegungQuelle(10, 6, Sprachtools.Translate("In Bearbeitung"), Sprachtools.Translate("derzeit in Bearbeitung/Produktion (d. h. begonnene, noch nicht beendete Arbeitsgänge)"));
        public readonly static BelegungQuelle Planung = new BelegungQuelle(15, 7, Sprachtools.Translate("Planung"), Sprachtools.Translate("Planung noch nicht begonnener Arbeitsgänge"));

        /// <summary>
        /// Display position from 0 to 7, independent of the stored ID, which runs 0, 1, 2, 4, 7,
        /// 10, 15, 20 with gaps.
        /// </summary>
        public int SortIndex { get; }
        /// <summary>
        /// True for the five recorded sources BdeMenge, BdeZeit, Einkauf, LfdZeiterfassung and
        /// Aktiv, and false for Planung, None and Unterauftrag. A new instance added above counts
        /// as history unless it is excluded here.
        /// </summary>
        public bool IsHistorie => !IsPlanung && this != None && this != Unterauftrag;
        public bool IsPlanung => this == Planung;

        /// <summary>
        /// ToolTip defaults to null, which None and Unterauftrag rely on.
        /// </summary>
        private BelegungQuelle(int ID, int SortIndex, string Bezeichnung, string ToolTip = null) : base(ID, Bezeichnung, ToolTip)
        {
            this.SortIndex = SortIndex;
        }
    }

    /// <summary>
    /// Also implements the board library's IDimensionBeschreibung, so these instances can be handed
    /// to the board's dimension settings.
    /// </summary>
    public class DimensionBeschreibung : EnumWrapper, WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen.IDimensionBeschreibung
    {
        /// <summary>
        /// IDs are grouped by range: 0 to 2 are generic, the 10s are the work area, the 20s the
        /// resource type, and the 30s and 40s production-order fields.
        /// </summary>
        public readonly static DimensionBeschreibung Nr = new DimensionBeschreibung(0, Sprachtools.TranslateDom(Domain.PPS, "Nummer"));
        public readonly static DimensionBeschreibung Bez = new DimensionBeschreibung(1, Sprachtools.TranslateDom(Domain.PPS, "Bezeichnung"));
        public readonly static DimensionBeschreibung BezNr = new DimensionBeschreibung(2, Sprachtools.TranslateDom(Domain.PPS, "Bez. (Nr.)"));

        public readonly static DimensionBeschreibung WerkbereichNr = new DimensionBeschreibung(10, Sprachtools.Translate("Werkbereich") + "-" + Sprachtools.TranslateDom(Domain.PPS, "Nr."));
        public readonly static DimensionBeschreibung WerkbereichBez = new DimensionBeschreibung(11, Sprachtools.Translate("Werkbereich") + "-" + Sprachtools.TranslateDom(Domain.PPS, "Bez."));

        public readonly static DimensionBeschreibung RessourceTyp = new DimensionBeschreibung(20, Sprachtools.TranslateDom(Domain.PPS, "Ressourcen-Typ"));
        public readonly static DimensionBeschreibung RessourceTypKürzel = new DimensionBeschreibung(21, Sprachtools.TranslateDom(Domain.PPS, "Ressourcen-Typ (Kürzel)"));
        public readonly static DimensionBeschreibung RessourceTypGruppe = new DimensionBeschreibung(22, Sprachtools.TranslateDom(Domain.PPS, "Ressourcen-Typ (Gruppe)"));
        /// <summary>
        /// Any reference to these two compiles with a warning because of the Obsolete attribute.
        /// </summary>
        [Obsolete] public readonly static DimensionBeschreibung RessourceStatus_OBSOLETE = new DimensionBeschreibung(23, Sprachtools.TranslateDom(Domain.PPS, "Ressourcen-Status"));
        [Obsolete] public readonly static DimensionBeschreibung RessourceStatusNichtFrei_OBSOLETE = new DimensionBeschreibung(24, Sprachtools.TranslateDom(Domain.PPS, "Ressourcen-Status (wenn nicht frei)"));

        public readonly static DimensionBeschreibung FaTyp = new DimensionBeschreibung(30, Sprachtools.TranslateDom(Domain.PPS, "FA-Typ"));
        public readonly static DimensionBeschreibung FaArt = new DimensionBeschreibung(31, Sprachtools.TranslateDom(Domain.PPS, "FA-Art"));
        public readonly static DimensionBeschreibung FaStatus = new DimensionBeschreibung(32, Sprachtools.TranslateDom(Domain.PPS, "FA-Status"));
        public readonly static DimensionBeschreibung BelegzuordnungKundeNr = new DimensionBeschreibung(33, Sprachtools.TranslateDom(Domain.PPS, "Kunden-Nr."));
        public readonly static DimensionBeschreibung BelegzuordnungKundeBez = new DimensionBeschreibung(34, Sprachtools.TranslateDom(Domain.PPS, "Kunden-Bez."));
        public readonly static DimensionBeschreibung BelegzuordnungKundeNrBez = new DimensionBeschreibung(35, Sprachtools.TranslateDom(Domain.PPS, "Kunden-Nr./-Bez."));
        public readonly static DimensionBeschreibung BelegzuordnungVerkaufsbeleg = new DimensionBeschreibung(36, Sprachtools.TranslateDom(Domain.PPS, "Verkaufsbeleg"));
        public readonly static DimensionBeschreibung Liefertermin = new DimensionBeschreibung(37, Sprachtools.TranslateDom(Domain.PPS, "Lieferdatum"));
        public readonly static DimensionBeschreibung Zeichnungsnummer = new DimensionBeschreibung(38, Sprachtools.TranslateDom(Domain.PPS, "Zeichnungsnummer"));
        public readonly static DimensionBeschreibung PlanungModus = new DimensionBeschreibung(40, Sprachtools.TranslateDom(Domain.PPS, "Planungsmodus"));
        public readonly static DimensionBeschreibung PrioritätsLevel1 = new DimensionBeschreibung(41, Sprachtools.TranslateDom(Domain.PPS, "Prioritäts-Level 1"));
        public readonly static DimensionBeschreibung PrioritätsLevel2 = new DimensionBeschreibung(42, Sprachtools.TranslateDom(Domain.PPS, "Prioritäts-Level 2"));
        public readonly static DimensionBeschreibung PrioritätsLevel3 = new DimensionBeschreibung(43, Sprachtools.TranslateDom(Domain.PPS, "Prioritäts-Level 3"));
        public readonly static DimensionBeschreibung ArtikelNr = new DimensionBeschreibung(44, Sprachtools.TranslateDom(Domain.PPS, "Artikel-Nr."));
        public readonly static DimensionBeschreibung ArtikelBez = new DimensionBeschreibung(45, Sprachtools.TranslateDom(Domain.PPS, "Artikel-Bez."));
        public readonly static DimensionBeschreibung ArtikelBezNr = new DimensionBeschreibung(46, Sprachtools.TranslateDom(Domain.PPS, "Artikel-Bez./-Nr."));

        /// <summary>
        /// Explicit implementation: the interface's Bezeichnung returns the EnumWrapper label and
        /// is reachable only when the instance is used through the interface.
        /// </summary>
        string WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen.IDimensionBeschreibung.Bezeichnung => base.Bezeichnung;

        /// <summary>
        /// Dimension descriptions never get a tooltip.
        /// </summary>
        private DimensionBeschreibung(int val, string bez) : base(val, bez, null) { }

        /// <summary>
        /// Must stay below the static instances, because static initializers run in textual order;
        /// moving it up would fill the lists with nulls. Both resource dimensions offer the same
        /// eight entries, Arbeitsgang and Technologie the five number, name and work-area entries,
        /// and Fertigungsauftrag 21. A dimension without a key here has no options, and indexing it
        /// throws KeyNotFoundException. The field is public and not readonly, so callers can
        /// replace or change it.
        /// </summary>
        public static Dictionary<WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension, List<DimensionBeschreibung>> Zuordnungen = new Dictionary<WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension, List<DimensionBeschreibung>>()
        {
            { WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.FlsRessourceBeauftragt, new List<DimensionBeschreibung>() { Nr, Bez, BezNr, WerkbereichNr, WerkbereichBez, RessourceTyp, RessourceTypKürzel, RessourceTypGruppe } },
            { WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.FlsRessourceReserviert, new List<DimensionBeschreibung>() { Nr, Bez, BezNr, WerkbereichNr, WerkbereichBez, RessourceTyp, RessourceTypKürzel, RessourceTypGruppe } },
            { WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.FlsArbeitsgang, new List<DimensionBeschreibung>() { Nr, Bez, BezNr, WerkbereichNr, WerkbereichBez } },
            { WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.FlsTechnologie, new List<DimensionBeschreibung>() { Nr, Bez, BezNr, WerkbereichNr, WerkbereichBez } },
            { WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.FlsFertigungsauftrag, new List<DimensionBeschreibung>() { Nr, Bez, BezNr, WerkbereichNr, WerkbereichBez, FaTyp, FaArt, FaStatus, BelegzuordnungKundeNr, BelegzuordnungKundeBez, BelegzuordnungKundeNrBez, BelegzuordnungVerkaufsbeleg, Liefertermin, Zeichnungsnummer, PlanungModus, PrioritätsLevel1, PrioritätsLevel2, PrioritätsLevel3, ArtikelNr, ArtikelBez, ArtikelBezNr } }
        };
    }
}
