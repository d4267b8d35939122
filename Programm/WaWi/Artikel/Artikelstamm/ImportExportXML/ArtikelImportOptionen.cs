namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    /// Bit flags: 1 to 8 overwrite existing prices and 16 to 128 create new ones; for example EKP |
    /// NeuEKP = 17.
    /// </summary>
    public enum ArtikelPreiseImportOptionen
    {
        /// <summary>
        /// Einkaufspreise überschreiben
        /// </summary>
        EKP = 1,
        /// <summary>
        /// Verkaufspreise überschreiben
        /// </summary>
        VKP = 2,
        /// <summary>
        /// Verkaufspreisstaffeln überschreiben
        /// </summary>
        VKPstaffeln = 4,
        /// <summary>
        /// Aktionspreise überschreiben
        /// </summary>
        Aktionspreis = 8,
        /// <summary>
        /// Neue Einkaufspreise anlegen
        /// </summary>
        NeuEKP = 16,
        /// <summary>
        /// Neue Verkaufspreise anlegen
        /// </summary>
        NeuVKP = 32,
        /// <summary>
        /// Neue Verkaufspreisstaffeln anlegen
        /// </summary>
        NeuVKPstaffeln = 64,
        /// <summary>
        /// Neue Aktionspreise anlegen
        /// </summary>
        NeuAktionspreis = 128,
    }

    /// <summary>
    /// Every option is its own bit and can be combined; the values run up to 0x800000, bit 23, so
    /// they fit in an int.
    /// </summary>
    public enum ArtikelImportOptionen
    {
        /// <summary>
        /// Artikelbild überschreiben
        /// </summary>
        Bild = 1,
        /// <summary>
        /// Artikelbeschreibung (Langtext) überschreiben
        /// </summary>
        Langtext = 2,
        /// <summary>
        /// ArtikellTitel (Kurztext) überschreiben
        /// </summary>
        Kurztext = 4,
        /// <summary>
        /// Faktoren zwischen den einzeln Mengeneinheiten überschreiben
        /// </summary>
        FaktorLagerZuPPS = 8,
        /// <summary>
        /// Faktoren zwischen Einkauf und Lagereinheiten überschreiben
        /// </summary>
        FaktorEkZuLager = 16,
        /// <summary>
        /// PPS-Einheit überschreiben
        /// </summary>
        PPSE = 32,
        /// <summary>
        /// VK-Einheit überschreiben
        /// </summary>
        VKE = 64,
        /// <summary>
        /// EK-Einheit überschreiben.
        /// </summary>
        EKE = 128,
        /// <summary>
        /// Detailangaben zur Lagermengeneinheit überschreiben.
        /// </summary>
        OptLager = 256,
        /// <summary>
        /// Detailangaben zum Faktor zwischen Lager- und PPS-Einheit überschreiben.
        /// </summary>
        OptFak = 512,
        /// <summary>
        /// Weitere Artikelangaben überschreiben.
        /// </summary>
        Opt = 1024,
        /// <summary>
        /// HS-Code-Zusatz überschreiben.
        /// </summary>
        SCZN = 2048,
        /// <summary>
        /// Zeichnungsnummer und Zeichnungsversion überschreiben.
        /// </summary>
        ZnVer = 4096,
        /// <summary>
        /// Matchcode überschreiben.
        /// </summary>
        Matchcode = 8192,
        /// <summary>
        /// 3-D-Maße Breite, Länge und Höhe überschreiben
        /// </summary>
        Maße = 16384,
        /// <summary>
        /// Bezeichnung 2 überschreiben
        /// </summary>
        Bez2 = 32768,
        /// <summary>
        /// Bezeichnung 1 überschreiben
        /// </summary>
        Bez1 = 65536,
        /// <summary>
        /// Artikelnummer 2 überschreiben.
        /// </summary>
        ArtNr2 = 131072,
        /// <summary>
        /// Langtexte für Artikel übernehmen
        /// </summary>
        NeuGeändert = 262144,
        /// <summary>
        /// Neue Artikel anlegen
        /// </summary>
        NeuAngelegt = 524288,
        /// <summary>
        /// Bestehende Langtexte überschreiben
        /// </summary>
        NeuLangtext = 1048576,
        /// <summary>
        /// Bestehende Kurztexte überschreiben
        /// </summary>
        NeuKurztext = 0x200000,

        /// <summary>
        /// Alle Artikel, deren Freitextfelder oder Technologiefelder im Excel-Sheet eine Änderung aufweisen, überschreiben
        /// </summary>
        Geändert = 0x400000, 
        /// <summary>
        /// Alle Artikel, die in der gespeicherten Datei enthalten sind anlegen, bestehende Artikel keiner Änderung unterziehen
        /// </summary>
        Angelegt = 0x800000
    }
}
