/*
 * Turns role and permission values into display text. The static constructor fills a sorted list
 * that maps readable names, derived from the field names of Role_OBSOLETE, to their byte values
 * and skips zero values. Format, Format_Granted and FormatEx all write into one static
 * StringBuilder, clear it at the start, and return its content as a new string.
 */
using System;
using System.Collections;
using System.Text;

using Daten;
using WindowsControlLibrary.Globalization;




namespace WindowsControlLibrary.Benutzerverwaltung
{
    public static class RolleHelper
    {
        /// <summary>
        /// Keys are display names and values are role bytes; SortedList keeps them ordered by name
        /// and rejects duplicate names.
        /// </summary>
        public static readonly System.Collections.SortedList list;
        static RolleHelper()
        {
            // This is the static field that the Format methods use; the loop below declares its
            // own local StringBuilder with the same name.
            sb = new System.Text.StringBuilder(12);
            System.Reflection.FieldInfo[] fi = typeof(Role_OBSOLETE).GetFields();
            list = new SortedList(fi.Length);
            byte i; string empty = "";
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (System.Reflection.FieldInfo f in fi)
                {
                    // Each field's value is read as a string and parsed as hexadecimal. A non-hex
                    // string throws FormatException, and a value above 0xFF throws
                    // OverflowException, which is not caught below.
                    i = Convert.ToByte((string)f.GetValue(0), 16);
                    if (i == 0) continue;
                    sb.Length = 0;
                    // Builds the display name: a few specific underscore pairs become a space or a
                    // hyphen first, then every remaining underscore becomes " / ", so A_B becomes
                    // "A / B".
                    sb.Append(f.Name).Replace("se_si", "se si").Replace("te_La", "te La").Replace("OP_Bu", "OP-Bu").Replace("ägeGe", "äge ge").Replace("_", " / ");
                    // A duplicate display name makes Add throw ArgumentException, which is
                    // reported as a duplicate-value error below.
                    list.Add(sb.ToString(), i);
                }
            }
            catch (ArgumentException) { throw new Exception(Sprachtools.Translate("Der Wert der Rolle '{0}' ist doppelt vorhanden!", empty)); }
            catch (FormatException) { throw new Exception(Sprachtools.Translate("Der Wert der Rolle '{0}' hat ein falsches Format!", empty)); }
        }
        static StringBuilder sb;
        /// <summary>
        /// Appends one symbol: the middle dot becomes " . ", a lowercase letter is padded with
        /// spaces on both sides, and anything else is appended as is.
        /// </summary>
        private static void AddChar(char C)
        {
            // Punkt
            if (C == '·') { sb.Append(" . "); return; }
            // Kleinbuchstabe
            if (Char.IsLower(C)) { sb.Append(string.Format(" {0} ", C)); return; }
            sb.Append(C);
        }
        /// <summary>
        /// Emits four positions in the order L, S, E, X using the translated letters. A letter is
        /// uppercase when the direct flag is set, lowercase when only the _Granted flag is set, and
        /// a dot otherwise. PadRight(1) turns an empty translation into a space, so indexing [0]
        /// still works.
        /// </summary>
        public static string Format(RolleAccess Rechte)
        {
            sb.Length = 0;
            //
            // L
            if ((Rechte & RolleAccess.Read) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "L").PadRight(1).ToUpper()[0]);
            else if ((Rechte & RolleAccess.Read_Granted) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "L").PadRight(1).ToLower()[0]);
            else AddChar('·');
            //
            // S
            if ((Rechte & RolleAccess.Write) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "S").PadRight(1).ToUpper()[0]);
            else if ((Rechte & RolleAccess.Write_Granted) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "S").PadRight(1).ToLower()[0]);
            else AddChar('·');
            //
            // E
            if ((Rechte & RolleAccess.Create) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "E").PadRight(1).ToUpper()[0]);
            else if ((Rechte & RolleAccess.Create_Granted) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "E").PadRight(1).ToLower()[0]);
            else AddChar('·');
            //
            // X
            if ((Rechte & RolleAccess.Delete) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "X").PadRight(1).ToUpper()[0]);
            else if ((Rechte & RolleAccess.Delete_Granted) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "X").PadRight(1).ToLower()[0]);
            else AddChar('·');
            // Collapses the padding added by AddChar and trims the ends. For example, Read plus
            // Write_Granted, with the letters L and S, builds "L s  .  . ", which becomes "L s .
            // .".
            return sb.ToString().Replace("  ", " ").Replace("  ", " ").Trim();
        }
        /// <summary>
        /// Shows only the directly set flags as uppercase letters, with no placeholder for missing
        /// rights and no space cleanup.
        /// </summary>
        public static string Format_Granted(RolleAccess Rechte)
        {
            sb.Length = 0;
            // L
            if ((Rechte & RolleAccess.Read) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "L").ToUpper()[0]);
            // S
            if ((Rechte & RolleAccess.Write) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "S").ToUpper()[0]);
            // E
            if ((Rechte & RolleAccess.Create) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "E").ToUpper()[0]);
            // X
            if ((Rechte & RolleAccess.Delete) != 0)
                AddChar(Sprachtools.TranslateDom(Domain.Rechte, "X").ToUpper()[0]);
            return sb.ToString();
        }
        /// <summary>
        /// Lists the translated names of the directly set flags, separated by commas; for example,
        /// Read plus Delete gives "Lesen, Löschen" before translation. _Granted flags are ignored,
        /// and a value with no direct flags returns the translated "Keine Rechte".
        /// </summary>
        public static string FormatEx(RolleAccess Rechte)
        {
            sb.Length = 0;
            // L
            if ((Rechte & RolleAccess.Read) != 0)
                sb.Append(Sprachtools.Translate("Lesen"));
            // S
            if ((Rechte & RolleAccess.Write) != 0)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(Sprachtools.Translate("Schreiben"));
            }
            // E
            if ((Rechte & RolleAccess.Create) != 0)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(Sprachtools.Translate("Erstellen"));
            }
            // X
            if ((Rechte & RolleAccess.Delete) != 0)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(Sprachtools.Translate("Löschen"));
            }
            if (sb.Length == 0)
                return Sprachtools.Translate("Keine Rechte");
            return sb.ToString();
        }
    }
}
