namespace FiBuModul.Base
{
    /// <summary>
    /// Belegarten der Einkaufsbelege (Spalte BelegTyp der Tabelle einkaufbeleg), die die Buchungsperiode
    /// als noch zu verbuchen zählt. Lieferschein hat denselben Wert wie WindowsControlLibrary.Belege.BelegTyp.Lieferschein.
    /// </summary>
    public enum BelegTyps
    {
        lieferschein = 4,
        /// <summary>Dauerbelastung (wiederkehrende Lastschrift eines Lieferanten)</summary>
        dauerbelastung = 20,
        /// <summary>Dauergutschrift eines Lieferanten</summary>
        dauergutschrift = 21,
        /// <summary>Beleg, der sofort (kurzfristig) verbucht werden kann</summary>
        kurzzeitverbuchung = 22
    }
}
