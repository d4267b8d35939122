using Aladdin.HASP;
using CallaTia.Basis;

namespace CallaTia
{
    /// <summary>
    /// Eine geöffnete Lizenz: eine Sitzung auf dem Feature des Dongles, die bis
    /// <see cref="Lizenzen.CloseLicense"/> einen Platz der Lizenz belegt.
    /// </summary>
    public class Lizenz
    {
        internal Lizenz(LizenzTyp Typ, Hasp Sitzung, string KeyServer)
        {
            this.Typ = Typ;
            this.Sitzung = Sitzung;
            this.KeyServer = KeyServer;
            Init = true;
        }

        public LizenzTyp Typ { get; }

        /// <summary>Der Rechner, an dem der Dongle steckt.</summary>
        public string KeyServer { get; }

        internal Hasp Sitzung { get; }

        /// <summary>Die Zeile in mandanten.aktive_lizenzen_v4, die den Platz als belegt führt (0: keine).</summary>
        internal int BelegungsID { get; set; }

        /// <summary>Die Sitzung auf dem Dongle besteht noch (das letzte Alive-Signal kam an).</summary>
        public bool bValid => gültig && Sitzung.IsLoggedIn();

        private bool gültig = true;

        /// <summary>Die Lizenz wurde nur für die Prüfung beim Start geöffnet.</summary>
        internal bool Init { get; private set; }

        /// <summary>Die Lizenz gilt nicht mehr als Start-Prüfung (sie wird danach geschlossen oder weiter benutzt).</summary>
        public void ResetInit() => Init = false;

        /// <summary>
        /// Prüft ein erweitertes Merkmal der Lizenz; -1 prüft, ob die Lizenzdaten selbst gültig sind.
        /// </summary>
        public bool CheckExtendedFeature(int Nr)
        {
            if (Nr < 0)
                return Lizenzen.LizenzdatenGültig;
            return Lizenzen.CheckExtendedFeature(Nr);
        }

        /// <summary>Der letzte Fehler der Lizenzdaten ("&lt;n&gt; Text"), leer ohne Fehler.</summary>
        public string GetGlobalLastErrorString => Lizenzen.Get_GlobalLastError();

        /// <summary>
        /// Hält die Sitzung auf dem Dongle am Leben und prüft, ob sie noch besteht; eine verlorene
        /// Sitzung wird (in den ersten Aufrufen sofort) neu angemeldet.
        /// </summary>
        public void Alive_Ping(bool Erste)
        {
            string info = null;
            HaspStatus status = Sitzung.GetSessionInfo(Lizenzen.SitzungsFormat, ref info);
            if (status != HaspStatus.StatusOk)
            {
                if (Erste || !Sitzung.IsLoggedIn())
                    status = Sitzung.Login(Lizenzen.VendorCode);
            }
            gültig = Lizenzen.Merke(status) == LizenzStatus.OK;
            if (gültig)
                Lizenzen.Lebt(this);
        }
    }
}
