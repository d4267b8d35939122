namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Decides how already existing entries are treated when saving.
    /// </summary>
    public enum EnumSpeichertyp
    {
        /// <summary>
        /// Vorhandene Eintragungen löschen.
        /// </summary>
        AlteLöschen,
        /// <summary>
        /// Einzelwertung aller Datensätze werden überschrieben.
        /// </summary>
        Überschreiben,
        /// <summary>
        /// Vorhandene Datensätze bleiben unverändert
        /// </summary>
        Anfügen
    }

    /// <summary>
    /// Each size has an L and an R variant at two print resolutions; Unknown is the default value
    /// 0.
    /// </summary>
    public enum LabelSize
    {
        Unknown,
        L_54x30_600dpi,
        R_54x30_600dpi,
        L_54x30_203dpi,
        R_54x30_203dpi,
        // Größen, die die Etikettendrucke je nach Drucker wählen (203 dpi: die erste, sonst die zweite);
        // nur Übergabewerte an BarcodeHelper.Barcode2Grafik, nirgends gespeichert.
        Grösse_100_70,
        Grösse_50_35,
        Label100X150,
        LabelA4,
        Large,
        Medium
    }

    public enum BeistellartikelObjektTyp
    {
        LBS,
        HalbzeugZurück
    }
}
