/*
 * Represents a planned shift-plan assignment that adds itself to the given resource's list on
 * construction and copies the shift plan's ID, number and label.
 */
using Mgmt.Kalender;
using System;

namespace Mgmt.EinsatzPlanung
{
    public class SollSchichtplanZuordnung : SchichtplanZuordnung
    {
        public SollSchichtplanZuordnung(EinsatzplanungRessource Parent, int ID, Schichtplan Schichtplan) : base(ID, false)
        {
            // Index is read before Add, so the first assignment gets 0.
            Index = Parent.SchichtplanZuordnungen.Count;
            Parent.SchichtplanZuordnungen.Add(this);
            this.Schichtplan = Schichtplan;
            SchichtplanID = Schichtplan.ID;
            SchichtplanNummer = Schichtplan.Nummer;
            SchichtplanBezeichnung = Schichtplan.Bezeichnung;
        }
        public int Index { get; }
        public Schichtplan Schichtplan { get; }
    }
}
