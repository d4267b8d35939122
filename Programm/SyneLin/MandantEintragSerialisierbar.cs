
/*
 * Holds one client entry as plain serializable fields and compares it with a MandantenEintrag.
 */
namespace SyneLin
{
    /// <summary>
    /// EIntrag eines Mandanten.
    /// </summary>
    [System.Serializable]
    public class MandantEintragSerialisierbar
    {
        #region FELDER

        public bool AutoBackup;
        public bool IsUpdateGesperrt;
        public bool VerifiziereBeiProgrammstart;
        public int Interface;
        public string Database;
        public string Host;
        public string Password;
        public string RemoteHost;
        public string Username;
        public uint Port;

        #endregion

        #region METHODEN

        /// <summary>
        /// Prüft, ob ein Mandant-Eintrag gleich dem aktuellen MandantEintrag ist.
        /// </summary>
        /// <param name="ME">Mandant-Eintrag.</param>
        /// <returns>Wahrheitswert.</returns>
        public bool IstGleich(MandantenEintrag ME)
        {
            // Database and host match when they are equal after trimming and ignoring case, with
            // null read as empty. Port and interface must match exactly. User name, password,
            // remote host and the flags are not compared.
            return string.Compare(ME.Datenbank?.Trim() ?? string.Empty, this.Database?.Trim() ?? string.Empty, true) == 0 && string.Compare(ME.Host?.Trim() ?? string.Empty, this.Host?.Trim() ?? string.Empty, true) == 0
                && ME.Port == this.Port && (int)ME.Schnittstelle == this.Interface;
        }
        #endregion
    }
}
