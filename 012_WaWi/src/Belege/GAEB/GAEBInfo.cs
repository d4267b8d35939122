using System;

namespace WaWi.Belege.GAEB
{
	/// <summary>
	/// GAEB-Format eines Belegs. Gleichlautend mit der Klasse in GAEBImport.cs, die ohne die GAEB-Leser
	/// (GAEB90Data, GAEB2000Data, GAEBXMLData*) nicht gebaut werden kann; BelegBase, Beleg_aus_DB und IBeleg brauchen sie.
	/// </summary>
	public static class GAEBInfo
    {
        /// <summary>
        /// Stored as a byte; GAEB_Manuell and NO_GAEB use fixed values 9 and 255 apart from the
        /// sequential format values.
        /// </summary>
        public enum GAEBversion : byte
        {
            GAEB90 = 0,
            GAEB2000,
            GAEBXML,
            GAEB_Manuell = 9,
            NO_GAEB = 255
        }

        public static GAEBversion GetVersion(String Format)
        {
            // Null is treated as empty and matching ignores case and surrounding spaces; any
            // unmatched text maps to NO_GAEB.
            var Ziel = (Format ?? "").ToLower().Trim() switch
            {
                "90" => GAEBversion.GAEB90,
                "2000" => GAEBversion.GAEB2000,
                "xml" => GAEBversion.GAEBXML,
                "manuell" => GAEBversion.GAEB_Manuell,
                _ => GAEBversion.NO_GAEB,
            };
            return Ziel;
        }

        public static bool GaebLock(GAEBversion GV)
        {
            // Only imported formats lock the document; manual entry and non-GAEB documents stay
            // editable.
            return (GV != GAEBversion.NO_GAEB && GV != GAEBversion.GAEB_Manuell);
        }

        public static String ShortName(GAEBversion GV)
        {
            // Derived from the enum name, e.g. GAEB2000 gives "2000" and GAEB_Manuell gives
            // "manuell", the same strings GetVersion accepts back.
            return GV == GAEBversion.NO_GAEB ? null : ShortName(GV.ToString());
        }

        public static String ShortName(String GVStr)
        {
            String r = GVStr;
            return r.ToLower().Replace("gaeb", "").Replace("_", "").Trim();

        }

    }
}
