using System;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Base
{
    /// <summary>
    /// Wird ein Datensatz bereits von einem anderen Benutzer bearbeitet und ist somit gesperrt wird bei einem Bearbeitungsversuch
    /// diese Exception ausgeworfen
    /// </summary>
    public class EditmodeFailedException : ApplicationException
    {
        public readonly WindowsControlLibrary.Benutzerverwaltung.User User;
        public EditmodeFailedException(WindowsControlLibrary.Benutzerverwaltung.User User) : base(Globalization.Sprachtools.Translate("Der Datensatz wird bereits von Benutzer {0} ({1}) bearbeitet und ist somit gesperrt.", User.Username , User.VollName)) { this.User = User; }
        public EditmodeFailedException(String UserName, String VollName) : base(Globalization.Sprachtools.Translate("Der Datensatz wird bereits von Benutzer {0} ({1}) bearbeitet und ist somit gesperrt.", UserName, VollName)) { User = null; }
    }
}
