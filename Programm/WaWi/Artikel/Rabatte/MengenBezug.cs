namespace WaWi.Artikel.Rabatte
{
    /// <summary>
    /// Sets which unit the quantity of a discount refers to.
    /// </summary>
    public enum MengenBezug
    {
        Automatisch,
        EKstamm,
        Lager,
        PPS,
        /// <summary>Menge in Verkaufseinheiten (RabattCollection rechnet die Staffelgrenze mit den Faktoren aus Lieferantenkatalog und Einkaufsvorlage um).</summary>
        VK,
        /// <summary>Menge einer Technologieposition (Kalkulator).</summary>
        Technologiemenge
    }
}
