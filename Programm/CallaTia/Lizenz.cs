using System;
using System.Text;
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

        // Der Festwertspeicher des Dongles: Zähler der Programmierungen (2 Byte), Bauart (4 Zeichen),
        // ab Byte 16 der Lizenznehmer (64 Zeichen, mit NUL aufgefüllt).
        private const int AdresseZähler = 0, AdresseBauart = 2, LängeBauart = 4, AdresseInhaber = 16, LängeInhaber = 64;

        /// <summary>Die Bauart des Dongles aus seinem Speicher ("PRO": Dongle eines Produktions-PCs); leer, wenn er nicht lesbar ist.</summary>
        public string KeyType => Encoding.ASCII.GetString(Lies(AdresseBauart, LängeBauart)).TrimEnd('\0');

        /// <summary>Der Lizenznehmer aus dem Speicher des Dongles (mit NUL aufgefüllt); leer, wenn er nicht lesbar ist.</summary>
        public string Owner
        {
            get
            {
                byte[] b = Lies(AdresseInhaber, LängeInhaber);
                return Array.TrueForAll(b, x => x == 0) ? string.Empty : Encoding.UTF8.GetString(b);
            }
        }

        /// <summary>
        /// Der Zähler der Programmierungen des Dongles: eine Lizenzdatei muss einen höheren Zähler tragen
        /// (0, wenn der Speicher nicht lesbar ist; die Programmierung prüft der Dongle dann selbst).
        /// </summary>
        public ushort MasterCounter => BitConverter.ToUInt16(Lies(AdresseZähler, 2), 0);

        /// <summary>Liest Bytes aus dem Festwertspeicher des Dongles; ohne Sitzung bleiben sie 0.</summary>
        private byte[] Lies(int Adresse, int Länge)
        {
            byte[] b = new byte[Länge];
            HaspFile datei = Sitzung.GetFile(HaspFiles.ReadOnly);
            datei.FilePos = Adresse;
            if (Lizenzen.Merke(datei.Read(b, 0, Länge)) != LizenzStatus.OK)
                Array.Clear(b, 0, Länge);
            return b;
        }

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
