/*
 * Bundles read-only access to a FlsPlantafel, FlsEinstellungen and a list of int
 * AbschnittKapazitätIDs; the list itself stays mutable.
 */
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using System.Collections.Generic;






namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public interface IFlsKontext
    {
        FlsPlantafel FlsPlantafel { get; }
        FlsEinstellungen FlsEinstellungen { get; }
        List<int> AbschnittKapazitätIDs { get; }
    }
}
