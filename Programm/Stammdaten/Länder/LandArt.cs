/*
 * Provides a closed set of country types as singleton instances, each pairing a numeric ID with a
 * caption translated once, when the class is first initialized; callers use the static fields or
 * look values up through the base-class helpers.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace Stammdaten.Länder
{
    /// <summary>
    /// Fixed country types with IDs 0 to 3; the ID is what gets stored as LandArtID.
    /// </summary>
    public class LandArt : EnumWrapper
    {
        public static readonly LandArt Inland = new LandArt(0, Sprachtools.Translate("Inland"));
        public static readonly LandArt MitgliedEU = new LandArt(1, Sprachtools.Translate("Mitgliedsland der EU"));
        public static readonly LandArt MitgliedEFTA = new LandArt(2, Sprachtools.Translate("Mitgliedsland der EFTA"));
        public static readonly LandArt Drittland = new LandArt(3, Sprachtools.Translate("Drittland"));

        /// <summary>
        /// Private, so the four static fields are the only instances and ID lookups can return just
        /// these.
        /// </summary>
        private LandArt(int val, string bez) : base(val, bez, null)
        {
        }

        public static LandArt[] GetValues()
        {
            return (LandArt[])EnumWrapper.GetValues(typeof(LandArt));
        }

        public static LandArt GetByID(int val)
        {
            return (LandArt)EnumWrapper.GetByID(typeof(LandArt), val);
        }
    }
}
