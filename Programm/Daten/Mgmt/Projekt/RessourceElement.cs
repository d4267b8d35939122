/*
 * Represents one person, identified by (PersonalTable, personal ID), as a row of the project
 * plan's resource dimension. The element reports itself as its only dimension element and builds
 * its labels and description columns from its number and name. When the view filter asks for them,
 * it also supplies meta objects for the person's presence and absence periods, taken from the
 * resource planning list.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using PersonalModul;
using ProjektModul.Aufgaben;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using Tools;
using Util = WindowsControlLibrary.Misc.Util;
using WindowsControlLibrary.Base;

namespace Daten.Mgmt.Projekt
{
    public class RessourceElement : DimensionElement<(PersonalTable TableID, int PersonalID)>
    {
        public override PlantafelDimension PlantafelDimension => WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.ProjektplanRessource;

        public RessourceElement((PersonalTable TableID, int PersonalID) Key, string Nummer, string Bezeichnung, IProjektplanKontext Kontext) : base(Key, Kontext)
        {
            this.Nummer = Nummer;
            this.Bezeichnung = Bezeichnung;
        }

        public string Nummer { get; }
        public string Bezeichnung { get; }

        public override IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            // Only dimension ID 12 resolves to this element, the same ID for which
            // ZuordnungElement returns its RessourceElement; every other dimension yields null.
            switch (PlantafelDimension.ID) {
                case 12: return this;
                default: return null;
            }
        }

        public override List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext)
        {
            return new List<IDimensionElement> { this };
        }

        public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang)
        {
            // The long form puts the number first: Nummer "R17" and Bezeichnung "Kran" give "R17 -
            // Kran", while the short form gives just "Kran".
            return (Lang ? (Nummer + " - ") : "") + Bezeichnung;
        }

        

        public override object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object,string> Formatter)
        {
            // No formatter is supplied here; each value returned is a string or null.
            Formatter = null;

            if (ElementBeschreibung == Daten.Mgmt.Projekt.DimensionBeschreibung.Nr) return Nummer;
            if (ElementBeschreibung == Daten.Mgmt.Projekt.DimensionBeschreibung.Bez) return Bezeichnung;
            // BezNr puts the number in brackets after the name, for example "Kran (R17)".
            if (ElementBeschreibung == Daten.Mgmt.Projekt.DimensionBeschreibung.BezNr) return Bezeichnung + " (" + Nummer + ")";
            if (ElementBeschreibung == Daten.Mgmt.Projekt.DimensionBeschreibung.RessourceTyp) return Key.TableID.Bezeichnung;

            // Any description not matched above yields null.
            return null;
        }

        public override List<MetaObjekt> GetMetaObjekte(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            // Direct cast: a Kontext that is not an IProjektplanKontext throws
            // InvalidCastException.
            IProjektplanKontext ProjektplanKontext = (IProjektplanKontext)Kontext;

            List<MetaObjekt> Elemente = new List<MetaObjekt>();

            // The resource lookup happens only when at least one of the two view bits is set;
            // otherwise the list stays empty.
            if (Util.HasFlag(ProjektplanKontext.ProjektplanEinstellungen.AnsichtFilterung, AnsichtFilterung.Anwesenheiten.Bit) || Util.HasFlag(ProjektplanKontext.ProjektplanEinstellungen.AnsichtFilterung, AnsichtFilterung.Abwesenheiten.Bit)) {

                // The personal table is mapped to the matching RessourceTyp. Because of the
                // null-conditional, a person who is not in the planning list leaves Ressource
                // null, and the list comes back empty.
                Kapazität Ressource = ProjektplanKontext.EinsatzplanungListe.GetRessource((Key.TableID == PersonalTable.Mitarbeiter) ? RessourceTyp.Mitarbeiter : RessourceTyp.Leiharbeiter, Key.PersonalID, true)?.GetSollKapazität(null, null);

                if (Ressource != null && Util.HasFlag(ProjektplanKontext.ProjektplanEinstellungen.AnsichtFilterung, AnsichtFilterung.Anwesenheiten.Bit)) {
                    // Each presence period becomes a meta object from Von to Bis, drawn with an
                    // orange pen and labelled with its Bezeichnung; absences below use dark grey.
                    Elemente.AddRange(Ressource.Anwesenheiten.Select(s => new MetaObjekt(Kontext, PlantafelTools.PenOrange, s.Bezeichnung, s.Von, s.Bis)));
                }

                if (Ressource != null && Util.HasFlag(ProjektplanKontext.ProjektplanEinstellungen.AnsichtFilterung, AnsichtFilterung.Abwesenheiten.Bit)) {
                    Elemente.AddRange(Ressource.Abwesenheiten.Select(s => new MetaObjekt(Kontext, PlantafelTools.PenDunkelGrau, s.Bezeichnung, s.Von, s.Bis)));
                }
            }

            return Elemente;
        }
    }
}
