using System.Runtime.CompilerServices;

namespace Valnefen.Support
{
    /// <summary>Liefert den Namen der aufrufenden Methode (für Sperr- und Ablaufmeldungen).</summary>
    public static class CallerHelper
    {
        public static string CallerMemberName(this object Aufrufer, [CallerMemberName] string Name = "") => Name;
    }
}
