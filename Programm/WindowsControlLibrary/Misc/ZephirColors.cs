/*
 * Supplies colours for controls. Some properties follow system colours live, while the rest come
 * from the current user's colour set through GetColor, which caches each looked-up value in a
 * static dictionary. Cached values stay until ResetCache clears them, so a change of user or
 * colour set shows only after that call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.Misc
{
    public class ZephirColors
    {
        #region Attribute

        // Es werden auch Systemfarben zur Verfügung gestellt, die sich bei einem Wechsel der
        // Farbeinstellung des Systems automatisch mit ändern
        public static System.Drawing.Color DefaultBackColor => SystemColors.Window;
        public static System.Drawing.Color DefaultBackText => SystemColors.Control;
        public static System.Drawing.Color DefaultFontColor => SystemColors.ControlText;

        /// <summary>
        /// The background comes from the user profile, while the matching font colour follows the
        /// system.
        /// </summary>
        public static System.Drawing.Color ProtectedBackColor => GetColor(WindowsControlLibrary.ZephirEinrichtung.eZephirColors.ProtectedBackColor);
        public static System.Drawing.Color ProtectedFontColor => SystemColors.ControlText;

        // Die Attribute, die aus dem User-Pofil geholt werden
        public static System.Drawing.Color Scrollfarbe => GetColor(WindowsControlLibrary.ZephirEinrichtung.eZephirColors.Scrollfarbe);

        public static System.Drawing.Color SelectionColor_A => GetColor(WindowsControlLibrary.ZephirEinrichtung.eZephirColors.GridColor_PD1);

        public static System.Drawing.Color ZephirBackColor => GetColor(WindowsControlLibrary.ZephirEinrichtung.eZephirColors.TextBackgroundColor);

        private static ZDictionary<eZephirColors, Color> cache = new ZDictionary<eZephirColors, Color>();

        #endregion

        public static Color GetColor(eZephirColors E)
        {
            try
            {
                // Default Color, returned as-is when no user is logged in; it is not cached.
                Color c = new Color();

                if (User.Current == null)
                {
                    return c;
                }

                // The first request for a value reads the user's set and stores it; later requests
                // skip the user entirely.
                if (!cache.TryGetValue(E, out c))
                {
                    c = User.Current.ZephirColorSet[E];
                    cache.Add(E, c);
                }

                return c;
            }
            catch
            {
                // If the lookup throws, the default set's value is returned without caching, so
                // the next call tries the user set again.
                return WindowsControlLibrary.ZephirEinrichtung.ZephirColorSet.GetValue(E);
            }
        }

        public static void ResetCache()
        {
            // Empties the cache so the next GetColor calls reread the current user's colours.
            cache.Clear();
        }
    }
}
