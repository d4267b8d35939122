using System;
using Daten.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using Logik.Web.REST;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Logik.Basis.Dms
{
    /// <summary>
    /// Hält die DMS-Einstellungen des angemeldeten Profils und den Client des eingestellten DMS-Systems.
    /// Ohne aktivierte Schnittstelle oder mit dem Dateisystem als DMS gibt es keinen Client.
    /// </summary>
    public class DmsManager
    {
        private static DmsManager instanz;
        private DmsConfig dmsKonfig;

        public static DmsManager Instanz => instanz ??= new DmsManager();

        /// <summary>Die Einstellungen des aktuellen Profils; beim ersten Zugriff geladen.</summary>
        public DmsConfig DmsKonfig
        {
            get
            {
                if (dmsKonfig == null)
                {
                    var konfig = new DmsConfig(User.Current?.ProfileID ?? 0);
                    konfig.Laden();
                    dmsKonfig = konfig;
                }
                return dmsKonfig;
            }
        }

        public DmsBaseClient DmsClient { get; private set; }

        public bool HatClient => DmsClient != null;

        public T GetClient<T>() where T : DmsBaseClient => DmsClient as T;

        /// <summary>ecoDMS ist eingestellt und eingeschaltet.</summary>
        public static bool EcoDMSEingestellt => Instanz.DmsKonfig.IstDMSAktiviert && Instanz.DmsKonfig.DmsSystem == DmsSystem.EcoDMS;

        /// <summary>Es gibt einen ecoDMS-Client.</summary>
        public static bool EcoDmsClientAktiv => Instanz.GetClient<EcoDmsClient>() != null;

        /// <summary>ecoDMS ist eingestellt, aber ohne Client (Verbindung fehlgeschlagen).</summary>
        public static bool EcoDmsClientNichtVerfügbar => EcoDMSEingestellt && !EcoDmsClientAktiv;

        /// <summary>Lädt die Einstellungen neu und erzeugt den Client.</summary>
        public void Init()
        {
            dmsKonfig = null;
            InitClient();
        }

        /// <summary>
        /// Erzeugt den Client nach den aktuellen Einstellungen: der Profil-Benutzer hat Vorrang vor dem zentralen.
        /// </summary>
        public void InitClient()
        {
            DmsClient = null;
            var k = DmsKonfig;
            if (!k.IstDMSAktiviert || k.DmsSystem != DmsSystem.EcoDMS)
                return;
            bool profil = !string.IsNullOrWhiteSpace(k.ProfilUsername);
            var client = new EcoDmsClient(HttpClientProvider.GetNamedClient("ecoDms", $"http://{k.Server}:{k.Port}/api/"),
                profil ? k.ProfilUsername : k.Username, profil ? k.ProfilPasswort : k.Passwort);
            DmsClient = client;
        }
    }
}
