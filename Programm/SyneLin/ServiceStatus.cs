/*
 * Defines a fixed set of service states as EnumWrapper instances with IDs 0 to 6 and display
 * names. The constructor is private, so these seven objects are the only values. Each name passes
 * through Sprachtools.Translate when the static fields are initialized, so it uses the language
 * active at that moment.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace SyneLin
{
    public class ServiceStatus : EnumWrapper
    {
        private ServiceStatus(int ID, string Bez) : base(ID, Bez) { }

        public readonly static ServiceStatus NichtInstalliert = new ServiceStatus(0, Sprachtools.Translate("Nicht installiert"));
        public readonly static ServiceStatus Running = new ServiceStatus(1, Sprachtools.Translate("Gestartet"));
        public readonly static ServiceStatus Stopped = new ServiceStatus(2, Sprachtools.Translate("Beendet"));
        public readonly static ServiceStatus Paused = new ServiceStatus(3, Sprachtools.Translate("Pausiert"));
        public readonly static ServiceStatus Pending = new ServiceStatus(4, Sprachtools.Translate("In Aktion"));
        public readonly static ServiceStatus NotFound = new ServiceStatus(5, Sprachtools.Translate("Nicht gefunden"));
        public readonly static ServiceStatus InstalledOtherPC = new ServiceStatus(6, Sprachtools.Translate("Auf anderem PC installiert"));
    }
}
