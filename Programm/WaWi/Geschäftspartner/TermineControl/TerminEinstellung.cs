/*
 * Shared display settings for appointments, plus a fixed set of time ranges. TerminEinstellung
 * only holds static texts, colours and a font. Zeitraum is a typed enumeration whose nine
 * instances register themselves in a lookup table, so they can be found by value or listed.
 */
using System;
using System.Drawing;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner.TermineControl
{
    public abstract class TerminEinstellung
    {
        protected TerminEinstellung()
        {
        }

        public static readonly String OhneUhrzeitString = "*";
        /// <summary>
        /// Translated once, when the class is initialised; the stored text then stays as it was
        /// translated.
        /// </summary>
        public static readonly String PrivatString = Sprachtools.Translate("Privater Termin - Einsicht nicht möglich!");
        public static readonly Color OhneUhrzeitColor = Color.Gold;
        public static readonly Color PrivatColor = Color.LightBlue;
        public static readonly Color PublicColor = Color.PaleGreen;
        public static readonly Font ErledigtFont = new Font("Arial", 9, FontStyle.Strikeout);

    }

    public class Zeitraum : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// Declared before the instances because static initialisers run in text order. Placed
        /// below them, it would still be null when the constructor registers each instance.
        /// </summary>
        private static System.Collections.Hashtable table = new System.Collections.Hashtable();

        public static readonly Zeitraum Heute = new Zeitraum(1, Sprachtools.Translate("Heute"));
        public static readonly Zeitraum Gestern = new Zeitraum(2, Sprachtools.Translate("Gestern"));
        public static readonly Zeitraum DieseWoche = new Zeitraum(3, Sprachtools.Translate("diese Woche"));
        public static readonly Zeitraum LetzteWoche = new Zeitraum(4, Sprachtools.Translate("letzte Woche"));
        public static readonly Zeitraum DieserMonat = new Zeitraum(5, Sprachtools.Translate("dieser Monat"));
        public static readonly Zeitraum LetzterMonat = new Zeitraum(6, Sprachtools.Translate("letzter Monat"));
        public static readonly Zeitraum DiesesJahr = new Zeitraum(7, Sprachtools.Translate("dieses Jahr"));
        public static readonly Zeitraum LetztesJahr = new Zeitraum(8, Sprachtools.Translate("letztes Jahr"));
        public static readonly Zeitraum Alle = new Zeitraum(9, Sprachtools.Translate("Alle"));

        private Zeitraum(int val, String name)
            : base(val, name)
        {
            table[val] = this;
        }

        public static Zeitraum GetByID(int val)
        {
            // Returns null for a value that has no instance, because the Hashtable indexer yields
            // null for a missing key.
            return (Zeitraum)table[val];
        }

        public static Zeitraum[] GetValues()
        {
            // Hashtable order is unspecified, so the array is not necessarily sorted by value.
            return (Zeitraum[])(new System.Collections.ArrayList(table.Values)).ToArray(typeof(Zeitraum));
        }

    }
}
