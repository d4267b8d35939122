/*
 * Wraps a resource for the planning board data and lazily builds and caches one capacity object
 * per section, then answers the board's requests for labels, descriptions, child dimension
 * elements and meta objects. On the historical side, GetAbschnittKapazität computes a capacity
 * from the deployment planning list, adding shift absences and reservation assignments as
 * downtimes when those planning modes are on. On the other side it copies start date and downtimes
 * from the matching Historie capacity, so that counterpart must exist. ResetCache drops the cache
 * and, on the historical side, reloads the resource in the deployment planning list.
 * GetMetaObjekte also reads capacities through Historie.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Contracts;
using System.Linq;
using Mgmt.EinsatzPlanung;
using PPS.Ressourcen;
using PPS.Planung.Technologien.Zeitplanung;
using System.Data.Common;
using PPS.Enumerations;
using PPS.Organisationseinheiten;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    /// <summary>
    /// Kapselt eine Ressource eines Plantafeldaten-Objektes
    /// </summary>
    public class FlsRessource : FlsDimensionElement<int, Ressource>
    {
        #region Felder

        /// <summary>
        /// Kapazitäten je Abschnitt
        /// </summary>
        private AbschnittKapazität[] abschnittKapazitäten;

        /// <summary>
        /// Status der Ressource
        /// </summary>
        private RessourcenStatus ressourcenStatus;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Erzeugt ein neues Plantafeldaten-Ressourcen-Objekt
        /// </summary>
        /// <param name="Parent">Plantafeldaten-Objekt</param>
        /// <param name="RessourcenHeaderID">ID der Ressource</param>
        /// <param name="Historie">Referenz auf das historische Duplikat</param>
        /// <param name="Ressource">Ressource-Objekt</param>
        public FlsRessource(IFlsDimension<FlsRessource,int,Ressource> Parent, int RessourcenHeaderID, FlsRessource Historie = null, Ressource Ressource = null)
            : base(Parent, RessourcenHeaderID, Historie)
        {
            WrappedElement = Ressource;
            // One slot per section of the top-level planning data; every slot stays null until
            // GetAbschnittKapazität fills it on first request.
            abschnittKapazitäten = new AbschnittKapazität[Parent.Parent.Parent.AbschnittCount];
            SetValid();
        }
        #endregion

        #region Öffentliche Eigenschaften

        /// <summary>
        /// ID der Ressource
        /// </summary>
        public int RessourcenHeaderID
        {
            get { return Key; }
        }

        /// <summary>
        /// Historische Version des Objektes
        /// </summary>
        public FlsRessource Historie
        {
            get { return base.Historie as FlsRessource; }
        }

        /// <summary>
        /// ID des Werkbereichs
        /// </summary>
        public override int? WerkbereichID
        {
            // Only elementary resource types report a work area; other types, or a missing wrapped
            // element, give null.
            get { return WrappedElement?.FapTyp.IsElementarRessource == true ? WrappedElement.WerkbereichID : null; }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Überschreibt die Erstellung des <see cref="Ressource"/>-Objektes
        /// </summary>
        protected override Ressource CreateWrappedElement()
        {
            return RessourcenFactory.CreateRessource(RessourcenHeaderID);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Liefert die Kapazität für einen Abschnitt. Ermittelt die Werte bei Anfrage und speichert sie im Cache.
        /// </summary>
        /// <param name="AbschnittID">ID des Abschnittes</param>
        public AbschnittKapazität GetAbschnittKapazität(int AbschnittID)
        {
            // Out-of-range IDs, a missing wrapped element and any type other than worker or
            // machine yield null and are never cached; with AbschnittCount 5, ID 5 returns null.
            if (AbschnittID < 0 || AbschnittID >= Parent.Parent.Parent.AbschnittCount || WrappedElement == null || (WrappedElement.FapTyp != FapTyp.Arbeitskraft && WrappedElement.FapTyp != FapTyp.Maschine))
                return null;

            var v = abschnittKapazitäten[AbschnittID]; // Prüfen ob schon vorhanden
            if (v == null)
            {
                // The historical instance computes from source data; the current instance derives
                // its values from the historical one below.
                if (Parent.Parent.IsHistorie)
                {
                    v = new AbschnittKapazität(Parent.Parent.Parent.GetAbschnittStartDatum(AbschnittID));

                    // Anwesenheiten / Abwesenheiten ermitteln
                    var oRessourceZz = Parent.Parent.Parent.EinsatzplanungListe.GetRessource(WrappedElement.FapTyp == FapTyp.Arbeitskraft ? RessourceTyp.Arbeitskraft : RessourceTyp.Maschine, RessourcenHeaderID, false);
                    // The target-capacity window ends at the earlier of the section end and the
                    // planning list end; if the section ends on the 31st and the list on the 20th,
                    // only the 20th is queried.
                    if (oRessourceZz != null)
                        v.SetAnAbwesenheiten(oRessourceZz.GetSollKapazität(v.StartDatum, Util.Min(v.EndeDatum, oRessourceZz.Parent.EndeDatum)));

                    // With shift planning, the merged absences replace whatever downtimes the new
                    // capacity started with.
                    if (Parent.Parent.Parent.PlanungMitSchichten)
                        // Vereinigte Abwesenheiten als Fehlzeiten übernehmen
                        v.Fehlzeiten = v.GetAbwesenheitenVereinigt().Select(s => new Fehlzeit(s.Von, s.Bis, s.Bezeichnung)).ToList();

                    // Only non-open assignments whose gross interval overlaps the section from
                    // StartDatum to EndeZeitpunkt are added, and the merge folds overlapping
                    // downtimes together.
                    if (Parent.Parent.Parent.PlanungMitReservierung && Parent.Parent.Parent.HistorieZuordnungen.TryGetValue(RessourcenHeaderID, out var oListe))
                        // Zuordnungen hinzufügen als Fehlzeit
                        v.Fehlzeiten = Fehlzeit.Merge(v.Fehlzeiten.Concat(oListe.Where(w => !w.IsOffen && (w.Parent.BruttoEnde >= v.StartDatum && w.Parent.BruttoStart <= v.EndeZeitpunkt)).Select(s => new Fehlzeit(s.Parent.BruttoStart.Value, s.Parent.BruttoEnde.Value, null, s))));
                }
                else
                {
                    // KOPIEREN
                    var v1 = Historie.GetAbschnittKapazität(AbschnittID);
                    // The copy keeps only start date and downtimes, so presence and absence data
                    // stay on the historical capacity; the historical call must not return null
                    // for this ID, or v1 is null.
                    v = new AbschnittKapazität(v1.StartDatum);
                    // Downtimes are copied rather than shared, so later changes to this capacity
                    // do not alter the historical one.
                    v.Fehlzeiten = Fehlzeit.Copy(v1.Fehlzeiten).ToList();
                }

                // Caching makes repeated calls return the same instance until ResetCache replaces
                // the array.
                abschnittKapazitäten[AbschnittID] = v;
            }

            return v;
        }

        /// <summary>
        /// Ermittelt alle Kapazitäten
        /// </summary>
        public IEnumerable<AbschnittKapazität> GetAllAbschnittKapazitäten()
        {
            // Each call fills a slot that is still empty, so the returned array is the live cache;
            // slots stay null for resource types the guard rejects.
            for (int i = 0; i < Parent.Parent.Parent.AbschnittCount; i++)
                GetAbschnittKapazität(i);
            // Callers get the cache array itself, not a copy.
            return abschnittKapazitäten;
        }

        /// <summary>
        /// Setzt den Cache der vorhandenen zusätzlichen Eigenschaften zurück
        /// </summary>
        public void ResetCache()
        {
            if (Parent.Parent.IsHistorie)
            {
                // The resource is reloaded in the planning list only if removal succeeded, so a
                // resource that was never loaded is not fetched here; WrappedElement must not be
                // null at this point.
                if (Parent.Parent.Parent.EinsatzplanungListe.RemoveRessource(WrappedElement.FapTyp == FapTyp.Arbeitskraft ? RessourceTyp.Arbeitskraft : RessourceTyp.Maschine, RessourcenHeaderID))
                    Parent.Parent.Parent.EinsatzplanungListe.GetRessource(WrappedElement.FapTyp == FapTyp.Arbeitskraft ? RessourceTyp.Arbeitskraft : RessourceTyp.Maschine, RessourcenHeaderID, true);
            }
            // A fresh array forces every section to be recomputed on next access and also follows
            // a changed section count.
            abschnittKapazitäten = new AbschnittKapazität[Parent.Parent.Parent.AbschnittCount];
        }

        /// <summary>
        /// Liefert das Dimensionselement für die angegebene Dimension
        /// </summary>
        /// <param name="PlantafelDimension">Angefragte Dimension.</param>
        /// <param name="Kontext">Kontext.</param>
        public override IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            // Dimension IDs 3 and 4 both map to the commissioned-resource dimension; every other
            // ID yields no child element.
            switch (PlantafelDimension.ID)
            {
                case 3:
                case 4:
                    return base.GetDimensionElement(PlantafelDimension.FlsRessourceBeauftragt, Kontext);
            }
            return null;
        }

        /// <summary>
        /// Liefert die Bezeichnung (lang/kurz)
        /// </summary>
        public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang)
        {
            // The context must implement IFlsKontext; without a wrapped element the label is an
            // empty string.
            return WrappedElement?.GetBezeichnung(((IFlsKontext)Kontext).FlsEinstellungen.ZeigeRessourceKürzel) ?? string.Empty;
        }

        /// <summary>
        /// Ermittelt die Beschreibung des Elements
        /// </summary>
        /// <param name="Kontext">Kontext</param>
        public override object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter)
        {
            // No formatter is ever supplied, so every result is used as returned.
            Formatter = null;
            if (WrappedElement == null)
                return string.Empty; // Invalid

            // Checks run in order and the first matching description wins.
            if (ElementBeschreibung == DimensionBeschreibung.Nr)
                return WrappedElement.Nummer;
            if (ElementBeschreibung == DimensionBeschreibung.Bez)
                return WrappedElement.Bezeichnung;
            if (ElementBeschreibung == DimensionBeschreibung.BezNr)
                return WrappedElement.GetBezeichnung(((FlsEinstellungen)Kontext.PlantafelEinstellungen).ZeigeRessourceKürzel);
            // A number is returned only when the resource has a work area and that ID exists in
            // the work area dictionary; otherwise null.
            if (ElementBeschreibung == DimensionBeschreibung.WerkbereichNr)
                return WerkbereichID.HasValue && Parent.Parent.Parent.Werkbereiche.TryGetValue(WerkbereichID.Value, out var oWB) ? oWB.Nummer : null;
            if (ElementBeschreibung == DimensionBeschreibung.WerkbereichBez)
                return WerkbereichID.HasValue && Parent.Parent.Parent.Werkbereiche.TryGetValue(WerkbereichID.Value, out var oWB2) ? oWB2.Bezeichnung : null;
            if (ElementBeschreibung == DimensionBeschreibung.RessourceTyp)
                return WrappedElement.FapTyp.Bezeichnung;
            if (ElementBeschreibung == DimensionBeschreibung.RessourceTypKürzel)
                return WrappedElement.FapTyp.Kürzel;
            // The prefix depends on the context's row dimension, for example the translated
            // "Reserv." plus a space plus the plural type name for the reserved view.
            if (ElementBeschreibung == DimensionBeschreibung.RessourceTypGruppe)
                return ((Kontext.ZeilenDimension == PlantafelDimension.FlsRessourceReserviert ? Sprachtools.Translate("Reserv.") : Sprachtools.Translate("Beauft.")) + @" " + WrappedElement.FapTyp.BezeichnungPlural);
            // An unknown description kind yields null, while a missing wrapped element yields an
            // empty string.
            return null;
        }

        /// <summary>
        /// Ermittelt Metaobjekte
        /// </summary>
        public override List<MetaObjekt> GetMetaObjekte(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            var lKontext = (IFlsKontext)Kontext;
            var v = new List<MetaObjekt>();
            // Only the reserved-resource dimension produces meta objects; every other dimension
            // gets an empty list.
            if (PlantafelDimension == PlantafelDimension.FlsRessourceReserviert)
            {
                // Capacities come from the historical counterpart for each section ID in the
                // context; IDs the guard rejects drop out as null.
                var oKapazitäten = lKontext.AbschnittKapazitätIDs.Select(s => Historie.GetAbschnittKapazität(s)).Where(w => w != null).ToList();
                // Presence intervals are drawn in orange and absences in dark grey, each only when
                // its filter bit is set.
                if (Util.HasFlag(lKontext.FlsEinstellungen.AnsichtFilterung, AnsichtFilterung.Anwesenheiten.Bit))
                    v.AddRange(oKapazitäten.SelectMany(s => s.Anwesenheiten).Select(s => new MetaObjekt(Kontext, PlantafelTools.PenOrange, s.Bezeichnung, s.Von, s.Bis)));
                if (Util.HasFlag(lKontext.FlsEinstellungen.AnsichtFilterung, AnsichtFilterung.Abwesenheiten.Bit))
                    v.AddRange(oKapazitäten.SelectMany(s => s.Abwesenheiten).Select(s => new MetaObjekt(Kontext, PlantafelTools.PenDunkelGrau, s.Bezeichnung, s.Von, s.Bis)));
            }
            return v;
        }
        #endregion
    }
}
