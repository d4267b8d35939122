namespace WaWi.Belege.Base
{
    /// <summary>
    /// Spalten einer Artikelposition, die QuickSave einzeln schreibt; dummy schreibt nichts.
    /// </summary>
    public enum QuickSaveEnumPos
    {
        dummy = 0,
        fpAbgerufeneMenge,
        fpInRechnung,
        fpRetoureMenge,
        fpAbschlagsMenge,
        fpAbschlagswert,
        fpÜberlieferungsmenge,
        fpGesamtPreisGaeb,
        fpRohertrag,
        fpAb2ReMenge,
        MHD,
    }
}
