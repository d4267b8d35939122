/*
 * Thin extension methods that pass their arguments unchanged to the matching Sprachtools methods,
 * so a translation can be called on the key string itself.
 */
using System;

namespace WindowsControlLibrary.Globalization
{
    /// <summary>
    /// Schreibweise als Erweiterungsmethode: "Text {0}".Translate(x) übersetzt wie Sprachtools.Translate("Text {0}", x).
    /// </summary>
    public static class SprachtoolsExtensions
    {
        public static String Translate(this String Key, params object[] Variablen)
        {
            return Sprachtools.Translate(Key, Variablen);
        }

        public static String TranslateVar(this String Key, params object[] Variablen)
        {
            return Sprachtools.TranslateVar(Key, Variablen);
        }

        /// <summary>
        /// This one extends Domain rather than the key; the key is its second argument.
        /// </summary>
        public static String TranslateDom(this Domain Domain, String Key, params object[] Variablen)
        {
            return Sprachtools.TranslateDom(Domain, Key, Variablen);
        }
    }
}
