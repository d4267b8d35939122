using System;

namespace CallaTia.Basis
{
    /// <summary>
    /// Lesbare Namen der Lizenz-Features.
    /// </summary>
    public static class FeatureNames
    {
        /// <summary>Der Name des Lizenztyps ("Finanzbuchhaltung WWI"); mit Nummer in Klammern dahinter.</summary>
        public static string GetFriendlyName(LizenzTyp Typ, bool MitNummer = false)
        {
            string name = Enum.IsDefined(typeof(LizenzTyp), Typ) ? Typ.ToString().Replace('_', ' ').Trim() : "Feature";
            return MitNummer ? $"{name} ({(uint)Typ})" : name;
        }

        /// <summary>Der Name zur Feature-Nummer des Dongles.</summary>
        public static string GetFriendlyName(uint Feature, bool MitNummer = false)
            => GetFriendlyName((LizenzTyp)Feature, MitNummer);
    }
}
