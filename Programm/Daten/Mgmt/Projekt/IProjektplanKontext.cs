/*
 * Gives project-plan code one access point to settings, assignments, tasks, resources and the
 * staffing list, plus a way to mark the plan changed.
 */
using System.Collections.Generic;
using Mgmt.EinsatzPlanung;
using PersonalModul;

namespace Daten.Mgmt.Projekt
{
    public interface IProjektplanKontext
    {
        ProjektplanEinstellungen ProjektplanEinstellungen { get; }
        List<ZuordnungElement> ZuordnungElemente { get; }
        Dictionary<int, AufgabeElement> AufgabenElemente { get; }
        /// <summary>
        /// Resource elements are keyed by the pair of personnel table and ID.
        /// </summary>
        Dictionary<(PersonalTable, int), RessourceElement> RessourcenElemente { get; }
        void SetModified();
        EinsatzplanungListe EinsatzplanungListe { get; }
    }
}
