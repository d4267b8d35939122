using WindowsControlLibrary.Belege;

namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Belegarten, die zwischen Mandanten ausgetauscht werden. Beim Import in die Gegenrichtung
    /// (ek2vk) wird jede Art auf ihr Gegenstück abgebildet: Bestellung - Auftrag,
    /// Eingangslieferschein - Versandlieferschein, Eingangsrechnung - Ausgangsrechnung.
    /// </summary>
    public static class Belegtyp
    {
        public const BelegTyp Bestellung = BelegTyp.Bestellung;
        public const BelegTyp Auftrag = BelegTyp.Auftrag;
        public const BelegTyp Eingangslieferschein = BelegTyp.Wareneingang;
        public const BelegTyp Versandlieferschein = BelegTyp.Lieferschein;
        public const BelegTyp Eingangsrechnung = BelegTyp.Eingangsrechnung;
        public const BelegTyp Ausgangsrechnung = BelegTyp.Ausgangsrechnung;
    }
}
