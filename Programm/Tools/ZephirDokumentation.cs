namespace Tools {
    using WindowsControlLibrary.Base;

    /// <summary>
    /// Die Dokumentationen (Handbücher, Neuigkeiten), die im Paket <see cref="ZephirPaket.Dokumentation"/>
    /// je Sprache als PDF auf dem Update-Server liegen, z. B. "Handbuch-Avenue_GER_4.2.pdf" im Ordner "Handbuch".
    /// </summary>
    public class ZephirDokumentation : EnumWrapper {

        public static readonly ZephirDokumentation Avenue = new ZephirDokumentation(1, "Handbuch", "Handbuch-Avenue", "Handbuch", true);
        public static readonly ZephirDokumentation AvenueRalvenor = new ZephirDokumentation(2, "Handbuch Ralvenor", "Handbuch-Ralvenor", "Handbuch", true);
        public static readonly ZephirDokumentation News = new ZephirDokumentation(3, "Neuigkeiten", "News-Avenue", "News", false);
        public static readonly ZephirDokumentation NewsRalvenor = new ZephirDokumentation(4, "Neuigkeiten Ralvenor", "News-Ralvenor", "News", false);
        public static readonly ZephirDokumentation ecoDMS = new ZephirDokumentation(5, "ecoDMS-Handbuch", "ecoDMS", "ecoDMS", false);

        private ZephirDokumentation(int ID, string Bezeichnung, string UniqueKey, string UpdFolder, bool HasHauptversion)
            : base(ID, Bezeichnung) {
            this.UniqueKey = UniqueKey;
            this.UpdFolder = UpdFolder;
            this.HasHauptversion = HasHauptversion;
        }

        /// <summary>Anfang der Dateinamen ("UniqueKey_"), auf dem Server wie im lokalen Ordner.</summary>
        public string UniqueKey { get; }

        /// <summary>Unterordner im Paket-Ordner des Update-Servers.</summary>
        public string UpdFolder { get; }

        /// <summary>Die Dokumente gehören je zu einer Hauptversion des Programms (sonst: die Version zählt nur zur Reihenfolge).</summary>
        public bool HasHauptversion { get; }

        /// <summary>Muster der Dateinamen mit den Gruppen "lng" (ISO 639-2/B, groß) und "version".</summary>
        public string GetFilePattern() => "^" + System.Text.RegularExpressions.Regex.Escape(UniqueKey) + @"_(?<lng>[A-Z]{3})_(?<version>\d+(\.\d+){1,3})\.pdf$";
    }
}
