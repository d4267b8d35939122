namespace Tools {
    using System;
    using WindowsControlLibrary.Base;

    /// <summary>
    /// Die Programmpakete (Anwendungen und Daten-Pakete), wie sie ausgeliefert und aktualisiert
    /// werden. Die ID wird als eZephirAnwendung gespeichert; Dienste stehen dort negativ als
    /// <see cref="ZephirServiceTyp"/>.
    /// </summary>
    public class ZephirPaket : EnumWrapper {

        /// <summary>Der Hersteller-Ordner, unter dem die Pakete lokal abgelegt werden.</summary>
        public static readonly ZephirPaket Fenvito = new ZephirPaket(0, "Fenvito", "Valnefen", "Fenvito");
        public static readonly ZephirPaket Avenue = new ZephirPaket(1, "ZEPHIR Avenue", "ZEPHIR-Avenue", "Avenue", true, ExeDatei: "Programm.exe");
        public static readonly ZephirPaket Admin = new ZephirPaket(2, "ZEPHIR Admin", "ZEPHIR-Admin", "Admin", true, ExeDatei: "Programm.exe");
        public static readonly ZephirPaket AdminConsole = new ZephirPaket(3, "ZEPHIR Admin-Konsole", "ZEPHIR-AdminConsole", "AdminConsole", true, ExeDatei: "Programm.exe");
        public static readonly ZephirPaket Services = new ZephirPaket(4, "ZEPHIR Services", "ZEPHIR-Services", "Services", true, ExeDatei: "Dienst.exe");
        public static readonly ZephirPaket Datenbank = new ZephirPaket(5, "ZEPHIR Datenbank", "ZEPHIR-Datenbank", "Datenbank");
        public static readonly ZephirPaket Sprache = new ZephirPaket(6, "ZEPHIR Sprachpaket", "ZEPHIR-Sprache", "Sprache");
        public static readonly ZephirPaket Formular = new ZephirPaket(7, "ZEPHIR Formulare", "ZEPHIR-Formular", "Formular");
        public static readonly ZephirPaket Dokumentation = new ZephirPaket(8, "ZEPHIR Dokumentation", "ZEPHIR-Dokumentation", "Dokumentation");

        [Flags]
        public enum PaketFlags {
            None = 0,
            /// <summary>Das Paket wird als Patch eines anderen Pakets (<see cref="Patch"/>) je Patch-Kanal geladen.</summary>
            IstPatch = 1,
        }

        private ZephirPaket(int ID, string Bezeichnung, string UniqueKey, string PaketKey, bool HatRevision = false, PaketFlags Flags = PaketFlags.None, ZephirPaket Patch = null, string ExeDatei = null)
            : base(ID, Bezeichnung) {
            this.UniqueKey = UniqueKey;
            this.PaketKey = PaketKey;
            this.HatRevision = HatRevision;
            this.Flags = Flags;
            this.Patch = Patch;
            this.ExeDatei = ExeDatei;
        }

        /// <summary>Schlüssel für Ordner, Registry und Einzelinstanz-Sperre.</summary>
        public string UniqueKey { get; }

        /// <summary>Name des Pakets auf dem Update-Server und Anfang der Paket-Ordner.</summary>
        public string PaketKey { get; }

        /// <summary>Die Versionen des Pakets haben vier Stellen (mit Revision).</summary>
        public bool HatRevision { get; }

        public PaketFlags Flags { get; }

        /// <summary>Das Paket, dessen Patches dieses Paket liefert (nur mit <see cref="PaketFlags.IstPatch"/>).</summary>
        public ZephirPaket Patch { get; }

        /// <summary>Die ausführbare Datei des Pakets im Paketordner (alle Programme liegen in Programm.exe, der Dienst in Dienst.exe); null ohne eigene.</summary>
        public string ExeDatei { get; }

        /// <summary>Ordnername einer Version, z. B. "Avenue 4.2.1.0".</summary>
        public string LadePaketName(Version Version) => PaketKey + " " + VersionHelper.Format(Version, HatRevision);

        /// <summary>Suchmuster (Regex) für die Ordner aller Versionen, die Version in der Gruppe "version".</summary>
        public string LadePaketMuster() => "^" + System.Text.RegularExpressions.Regex.Escape(PaketKey) + @" (?<version>\d+(\.\d+){1,3})$";

        public string LadeBezeichnungMitVersion(Version Version) => Bezeichnung + " " + VersionHelper.Format(Version, HatRevision);
    }
}
