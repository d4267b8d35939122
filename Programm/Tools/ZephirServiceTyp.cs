/*
 * Catalogs the background services as EnumWrapper instances. Each has an ID, a display name, a
 * UniqueKey, the minimum service version it supports, an optional required license type and a
 * description. Values are created by the static field initializers through the private
 * constructor. Only the Ralvenor-Core entry computes its minimum version, and it does so once,
 * when the type is initialized.
 */
namespace Tools {
    using System;
    using CallaTia.Basis;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    public class ZephirServiceTyp : EnumWrapper {

        /// <summary>
        /// Chooses the minimum version by machine name. The upper-cased name is checked with
        /// Contains, so a host named devhost01-b also matches and gets 4.22.1, while every other
        /// machine gets 9.1.1.
        /// </summary>
        private static System.Version MinServiceVersion_RalvenorCore() {
            if (Environment.MachineName.ToUpper().Contains("DEVHOST01")) {
                return new Version(4, 22, 1);
                    
            } else {
                return new Version(9, 1, 1);
            }
        }


        public static ZephirServiceTyp FlsService = new ZephirServiceTyp(20, "ZEPHIR FLEX-Service", "ZEPHIR-Dienst-Fls", new Version(4, 2, 1), LizenzTyp.FLSServiceParameter, "Regelmäßige Aktualisierung des FLEX-Leitstands\r\nEinrichtung s. Produktion > Einrichtung > Terminierung / Leitstand");
        public static ZephirServiceTyp KardexService = new ZephirServiceTyp(21, "ZEPHIR Kardex-Service", "ZEPHIR-Dienst-Kardex", new Version(4, 2, 3), LizenzTyp.KardexDienst, "Datenabgleich mit dem Kardex Lagersystem\r\nEinrichtung s. Lager > Bestandsabgleich Kardex > Einrichtung");
        public static ZephirServiceTyp RalvenorService = new ZephirServiceTyp(22, "ZEPHIR Ralvenor-Service", "ZEPHIR-Dienst-Ralvenor", new Version(4, 2, 4), LizenzTyp.RalvenorService, "Datenabgleich mit dem Ralvenor-Server zur Personalzeiterfassung\r\nEinrichtung s. Personal > Einrichtung > Ralvenor");
        /// <summary>
        /// A null RequiredLizenzTyp marks a service that needs no license, as this entry's
        /// description states; RalvenorCoreService also passes null.
        /// </summary>
        public static ZephirServiceTyp WartungsService = new ZephirServiceTyp(23, "ZEPHIR Wartungs-Service", "ZEPHIR-Dienst-Wartung", new Version(4, 2, 4), null, "Tägliche Ausführung von Wartungsarbeiten an der Datenbank, z. B. Bereinigung von Log-Daten.\r\nDieser Dienst erfordert keine spezielle Lizenz und sollte für jeden Produktiv-Mandanten installiert werden.");
        public static ZephirServiceTyp AppService = new ZephirServiceTyp(24, "ZEPHIR App-Service", "ZEPHIR-Dienst-App", new Version(4, 2, 5), LizenzTyp.AppServiceParameter, "Backend für die ZEPHIR Mobile App");
        public static ZephirServiceTyp RalvenorCoreService = new ZephirServiceTyp(25, "ZEPHIR Ralvenor-Core-Service", "ZEPHIR-Dienst-RalvenorCore", MinServiceVersion_RalvenorCore(), null, "ZEPHIR Ralvenor-Core-Service");
        public static ZephirServiceTyp ShopwareService = new ZephirServiceTyp(26, "ZEPHIR Shopware-Service", "ZEPHIR-Dienst-Shopware", new Version(4, 4, 1), LizenzTyp.ShopwareService, "ZEPHIR Shopware-Service");

        private ZephirServiceTyp(int ID, string Bezeichnung,string UniqueKey, Version SupportedMinVersion, LizenzTyp? RequiredLizenzTyp,string Beschreibung) : base(ID, Bezeichnung) {
            this.UniqueKey = UniqueKey;
            this.SupportedMinVersion = SupportedMinVersion;
            this.RequiredLizenzTyp = RequiredLizenzTyp;
            this.Beschreibung = Beschreibung;
        }

        public Version SupportedMinVersion { get; }
        public LizenzTyp? RequiredLizenzTyp { get; }
        public string Beschreibung { get; }

        /// <summary>
        /// UniqueKey is the second constructor string, for example ZEPHIR-Dienst-Fls for
        /// FlsService, and is kept apart from the display name held by the base class.
        /// </summary>
        public string UniqueKey { get; }
    }
}
