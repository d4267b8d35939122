namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Belegarten (einkaufbeleg.BelegTyp), deren Zeilen Retouren planen: EK Rückgabe (lagerplanung.ePlanungsTyp 7), VK
    /// Rücknahme (6). Werte des <see cref="WindowsControlLibrary.Belege.BelegTyp"/>: genau die Belege, für die
    /// <see cref="Lagerplanung.LagerplanungsTyp"/>.GetPlanungstyp
    /// Rückgabe bzw. Rücknahme plant (Ware: die Retoure, Rechnung: die Gutschrift).
    /// </summary>
    public enum eTextTypes
    {
        EinkaufWareEK = WindowsControlLibrary.Belege.BelegTyp.ProdEKRetoure,
        EinkaufRechnungEK = WindowsControlLibrary.Belege.BelegTyp.GutschriftEK,
        EinkaufWareVK = WindowsControlLibrary.Belege.BelegTyp.ProdVKRetoure,
        EinkaufRechnungVK = WindowsControlLibrary.Belege.BelegTyp.GutschriftVK
    }
}
