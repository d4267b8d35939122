using System.Linq;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Globalization
{
    /// <summary>
    /// Sprache nach ISO 639-2/B (dreibuchstabig, wie sprache.ISO639_2B); Schlüssel der
    /// mehrsprachigen Texte (<see cref="DatabaseLibrary.JSON.ZJson"/>).
    /// </summary>
    public class IsoCode : EnumWrapper
    {
        public static readonly IsoCode Invalid = new IsoCode(-1, "", "ungültig");
        /// <summary>Text für alle Sprachen.</summary>
        public static readonly IsoCode ALL = new IsoCode(0, "all", "alle Sprachen");
        public static readonly IsoCode GER = new IsoCode(1, "ger", "Deutsch");
        public static readonly IsoCode ENG = new IsoCode(2, "eng", "Englisch");
        public static readonly IsoCode FRE = new IsoCode(3, "fre", "Französisch");
        public static readonly IsoCode SPA = new IsoCode(4, "spa", "Spanisch");

        private IsoCode(int ID, string Code, string Bezeichnung) : base(ID, Bezeichnung)
        {
            this.Code = Code;
        }

        /// <summary>Der Code in Kleinbuchstaben, z. B. "ger".</summary>
        public string Code { get; }

        public string CodeUpper => Code.ToUpperInvariant();

        public override string ToString() => Code;

        /// <summary>
        /// Der IsoCode zum Code (Groß-/Kleinschreibung egal); sonst <see cref="Invalid"/>, oder
        /// mit InvalidErlaubt = false eine Ausnahme.
        /// </summary>
        public static IsoCode GetByCode(string Code, bool InvalidErlaubt = true)
        {
            var erg = GetValues<IsoCode>().FirstOrDefault(w => w != Invalid && string.Equals(w.Code, Code?.Trim(), System.StringComparison.OrdinalIgnoreCase));
            if (erg == null && !InvalidErlaubt)
                throw new System.ArgumentException($"Unbekannter ISO-Code '{Code}'.");
            return erg ?? Invalid;
        }

        /// <summary>Regex-Gruppe "iso" für einen der Codes (in Dateinamen).</summary>
        public static string GetPattern()
            => "(?<iso>" + string.Join("|", GetValues<IsoCode>().Where(w => w != Invalid).Select(s => s.Code)) + ")";
    }
}
