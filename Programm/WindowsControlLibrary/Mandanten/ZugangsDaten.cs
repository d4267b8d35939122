using DatabaseLibrary;
using Microsoft.Win32;

namespace WindowsControlLibrary.Mandanten
{
    /// <summary>
    /// Zugang zur Mandantendatenbank (Benutzer und Kennwort des Clients). Die Werte stehen in den
    /// Einstellungen (HKCU\SOFTWARE\Valnefen\ZEPHIR, Werte "User" und "Password"); ohne Eintrag gilt
    /// der Benutzer "client" (MandantenServerHelper.MANDANTEN_USER) mit leerem Kennwort.
    /// </summary>
    internal static class ZugangsDaten
    {
        private const string StandardUser = "client";

        public static (string User, string Pass) Reticulum()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(DbConnectionRaw.RK_BASE))
            {
                string user = rk?.GetValue(DbConnectionRaw.RK_USER)?.ToString();
                string pass = rk?.GetValue("Password")?.ToString();
                return (string.IsNullOrEmpty(user) ? StandardUser : user, pass ?? "");
            }
        }
    }
}
