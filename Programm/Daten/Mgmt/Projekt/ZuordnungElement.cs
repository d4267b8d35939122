/*
 * Links a task element and a resource element as one data item on the project plan board, carrying
 * actual and target hours. It is built either from raw IDs, with no Projektressource behind it, or
 * from a Projektressource whose task and person are resolved through the context's element
 * lookups. Times, minimum length, border pen and italic style all come from the task element,
 * while labels and tooltips combine task and resource text. SetModified reloads the
 * Projektressource by ID when needed, and Save writes changed target hours back through it.
 */
using DatabaseLibrary;
using PersonalModul;
using PersonalModul.Projektstunden;
using ProjektModul.Aufgaben;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using Tools;

namespace Daten.Mgmt.Projekt
{
    public class ZuordnungElement : IDatenElement, IFokusElement
    {
        public ZuordnungElement(int ID, AufgabeElement AufgabeElement, RessourceElement RessourceElement, decimal IstStunden, IProjektplanKontext Kontext)
        {
            this.ID = ID;
            this.Kontext = Kontext;
            this.AufgabeElement = AufgabeElement;
            this.RessourceElement = RessourceElement;
            this.IstStunden = IstStunden;
        }
        public ZuordnungElement(PersonalModul.Projektstunden.Projektressource Projektressource, IProjektplanKontext Kontext)
        {
            ID = Projektressource.ID;
            this.Kontext = Kontext;
            this.Projektressource = Projektressource;

            // Resolves the elements and hours at once, so the context's lookups must already hold
            // this task and this person.
            ÜbernehmeVonProjektressource();
        }


        public int ID { get; }
        public decimal IstStunden { get; private set; }
        public decimal SollStunden { get; set; }

        public AufgabeElement AufgabeElement { get; private set; }
        public RessourceElement RessourceElement { get; private set; }
        public IProjektplanKontext Kontext { get; }
        public Projektressource Projektressource { get; private set; }


        public void SetModified()
        {
            // AufgabeElement.SetModified() runs first in every case. A reload follows when it
            // returns true or when no Projektressource is held yet.
            if (AufgabeElement.SetModified() || Projektressource == null) {
                // SingleOrDefault throws if more than one row matches the ID; if none matches,
                // Projektressource becomes null and the following call throws
                // InvalidOperationException.
                Projektressource = Projektressource.Load(null, null, null, ID).SingleOrDefault();
                ÜbernehmeVonProjektressource();
            }
        }
        public void ÜbernehmeVonProjektressource()
        {
            if (Projektressource == null) throw new InvalidOperationException("Projektressource not set.");

            // Looks up the task element by AufgabenID and the resource element by (PersonalTable,
            // PersonalID), replacing any elements set earlier.
            AufgabeElement = Kontext.AufgabenElemente[Projektressource.AufgabenID.Value];

            RessourceElement = Kontext.RessourcenElemente[(Projektressource.PersonalLight.Value.PersonalTable, Projektressource.PersonalLight.Value.PersonalID)];

            IstStunden = Projektressource.IstStunden;
            SollStunden = Projektressource.SollStunden;
        }
        public void Save()
        {
            // Elements built from raw IDs have no project resource, so nothing is saved for them.
            // Changed target hours are copied to the project resource and mark it modified.
            if (Projektressource != null && Projektressource.SollStunden != SollStunden) {
                Projektressource.SollStunden = SollStunden;
                Projektressource.SetModified();
            }
            // Saved on every call once a project resource exists, not only when the target hours
            // changed.
            Projektressource?.Save(true);
        }

        public DateTime? StartZeit => ((IDatenElement)AufgabeElement).StartZeit;
        public DateTime? EndeZeit => ((IDatenElement)AufgabeElement).EndeZeit;


        int? IDatenElement.MinMinuten => ((IDatenElement)AufgabeElement).MinMinuten;

        /// <summary>
        /// Divides actual by target hours as doubles: 6 and 8 give 0.75. A target of 0 gives
        /// infinity, or NaN when the actual hours are also 0.
        /// </summary>
        public double? Fortschritt => (double?)IstStunden / (double?)SollStunden;

        Pen IDatenElement.DrawInnenrand(PlantafelKontext Kontext)
        {
            return ((IDatenElement)AufgabeElement).DrawInnenrand(Kontext);
        }
        bool IDatenElement.DrawKursiv(PlantafelKontext Konfiguration)
        {
            return ((IDatenElement)AufgabeElement).DrawKursiv(Konfiguration);
        }

        bool IDatenElement.DatenElementIsAusgefiltert(PlantafelKontext Kontext)
        {
            // Assignment items are never filtered out at the data level.
            return false;
        }

        public IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            // IDs 11 and 12 return the task and resource elements, 10 returns the task's root
            // element, and any other dimension yields null.
            switch (PlantafelDimension.ID) {
                case 11: return AufgabeElement;
                case 10: return AufgabeElement.RootElement;
                case 12: return RessourceElement;
                default: return null;
            }
        }

        public List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext)
        {
            // The resource element is appended to the list that the task element returns, so it
            // comes last.
            List<IDimensionElement> ret = AufgabeElement.GetDimensionElemente(Kontext);
            ret.Add(RessourceElement);
            return ret;
        }

        bool IFokusElement.Deleted => false;
        IFokusElement IFokusElement.ParentOther => null ;
        public string GetBezeichnung(PlantafelKontext Kontext, bool Lang)
        {
            return AufgabeElement.GetBezeichnung(Kontext, Lang) + " • " + RessourceElement.GetBezeichnung(Kontext, Lang);
        }
        public string GetToolTip(PlantafelKontext Kontext)
        {
            // Starts from null; concatenating onto null yields the task tooltip, followed by
            // tab-aligned lines for resource, actual hours and target hours with two decimals.
            string Ret = null;
            Ret += AufgabeElement.GetToolTip(Kontext);
            Ret += "\n" + Sprachtools.Translate("Ressource") + ":  \t" + RessourceElement.GetBezeichnung(Kontext, true);
            Ret += "\n" + Sprachtools.Translate("Ist-Stunden") + ":  \t" + IstStunden.ToString("n2");
            Ret += "\n" + Sprachtools.Translate("Soll-Stunden") + ": \t" + SollStunden.ToString("n2");
            return Ret;
        }

        string IDatenElement.GetDatenBezeichnung(PlantafelKontext Kontext, bool Lang)
        {
            // Follows the same pattern as GetBezeichnung but uses the task's data label in place
            // of its row label.
            return ((IDatenElement)AufgabeElement).GetDatenBezeichnung(Kontext,Lang) + " • " + RessourceElement.GetBezeichnung(Kontext, Lang);
        }

    }
}
