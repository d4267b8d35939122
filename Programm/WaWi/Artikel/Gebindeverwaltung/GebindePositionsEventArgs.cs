/*
 * Event data carrying the position single objects and movement quantity objects affected by a
 * package change. Both lists are set once in the constructor and stored as given, so later changes
 * made through the same list references show through.
 */
using System;
using System.Collections.Generic;
using WaWi.Belege.Serials;
using Wg = Daten.Wawi.Artikel.Gebindeverwaltung;

namespace WaWi.Artikel.Gebindeverwaltung
{
    public class GebindePositionsEventArgs : EventArgs
    {
        public GebindePositionsEventArgs(List<IPositionsEinzelObjekt> IPosEinzelobjekte, 
            List<Wg.BewegungsMengeObjekt> BewegungsmengeObjekte)
        {
            BetroffeneIPositionsEinzelObjekte = IPosEinzelobjekte;
            BetroffeneBewegungsMengeObjekte = BewegungsmengeObjekte;
        }

        public List<IPositionsEinzelObjekt> BetroffeneIPositionsEinzelObjekte { get; private set; }

        public List<Wg.BewegungsMengeObjekt> BetroffeneBewegungsMengeObjekte { get; private set; }
    }
}
