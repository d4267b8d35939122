namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Rückgängig marks a booking that is being reversed.
    /// </summary>
    public enum Option
    {
        Normal,
        Rückgängig,
        None,

        /// <summary>Die gewöhnliche Buchung (Lagerplanung legt fehlende Einträge an).</summary>
        Default = Normal,

        /// <summary>Objekte werden der Buchung hinzugefügt (ihre Daten gehen an die gebuchte Charge zurück).</summary>
        Hinzufügen = 3,

        /// <summary>Abgleich einer Buchung (Einkauf und Produktion übernehmen die vollen Objektdaten).</summary>
        Abgleich = 4,

        /// <summary>Buchung der in der Produktion vorhandenen Menge (PPS); die Lagerverwaltung bucht sie wie eine
        /// gewöhnliche Buchung (sie fragt nur Rückgängig, Hinzufügen und Abgleich ab).</summary>
        Präsenzbuchung = 5
    }
}
