/*
 * Writes maintenance events into the dbwartung table through the current user's database
 * connection, and defines Benutzertyp, a fixed set of user types. Log needs User.Current and
 * otherwise does nothing; every failure inside it is swallowed, so logging never interrupts the
 * caller. Each Benutzertyp registers itself in a shared dictionary from its constructor, and
 * GetByID, GetValues and TranslateAgain read that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Tools;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public static class DBWartung
    {
        public const Int32 EinrichtungsKey = 268435456;

        public static void Log(WartungTyp WartungsTyp, String Bemerkung, Boolean LogFingerPrint)
        {
            // Es darf nicht immer TryGetUser aufgerufen werden, da sonst eine Deadlock verursacht wird
            // beim Erstellen des ersten Admin-Users bei der DB-Erstellung (UserDB ist nicht 100% geladen)
            User user = User.Current;
            // With no current user the method returns without writing anything.
            if (user == null) return;  

            try
            {
                DbConnection dbcom = user.Datenbankverbindung;
                String bemerkung = Bemerkung;

                if (LogFingerPrint)
                {
                    String userName = "";
                    String machineName = "";

                    // If the environment cannot be read, both names stay empty and the entry is
                    // still written.
                    try
                    {
                        userName = System.Environment.UserName;
                        machineName = System.Environment.MachineName;
                    }
                    catch { }

                    // Example: remark Backup becomes Backup / Benutzer: u1 / User: admin /
                    // Station: PC1 / VerbID: 7.
                    bemerkung += String.Format(" / Benutzer: {0} / User: {1} / Station: {2} / VerbID: {3}", userName, user.Username, machineName, user.VerbindungsID);
                }

                // Stores the time from the connection's GetDateTime(false), the type as its
                // integer value and the current Mandant's version; any exception here is caught
                // below and dropped.
                dbcom.InsertValues("dbwartung",
                    new Parameter("Zeitpunkt", dbcom.GetDateTime(false)),
                    new Parameter("eTyp", (Int32)WartungsTyp),
                    new Parameter("aVersion", Mandanten.Mandant.Current.ZephirVersion),
                    new Parameter("aBemerkung", bemerkung));
            }
            catch { }
        }
    }

    #region Benutzertyp
    /// <summary>
    /// Enum representing user types
    /// </summary>
    public sealed class Benutzertyp : EnumWrapper
    {
        /// <summary>
        /// Creates a new Benutzertyp object
        /// </summary>
        private Benutzertyp(int Val, String Name)
            : base(Val, Name)
        {
            // Registers by value; a second instance with the same value would silently replace the
            // first in the table.
            table[Val] = this;
        }

        #region Eigenschaften

        /// <summary>
        /// Gets a value indicating whether the user is a terminal user.
        /// </summary>
        public Boolean IsTerminalUser
        {
            // Only the two terminal types return true.
            get { return this == Terminal_PPS || this == Terminal_WaWi; }
        }

        public Boolean HasPersonID
        {
            get { return this == Mitarbeiter || this == Lieferant || this == Leiharbeiter; }
        }

        #endregion Eigenschaften




        #region Methoden
        /// <summary>
        /// Throws KeyNotFoundException for values without an instance, e.g. 7 or 0, since the
        /// registered values are 1 to 6, 8 and 9.
        /// </summary>
        public static Benutzertyp GetByID(int Val)
        {
            return table[Val];
        }

        /// <summary>
        /// Returns a new array of all registered types; no sorting by value is applied.
        /// </summary>
        public static Benutzertyp[] GetValues()
        {
            return table.Values.ToArray();
        }

        /// <summary>
        /// Replaces each shared instance's Bezeichnung in place via TranslateVar on its
        /// GenericName, so every holder of these instances sees the new text.
        /// </summary>
        public static void TranslateAgain()
        {
            foreach (int key in table.Keys)
                table[key].Bezeichnung = Sprachtools.TranslateVar(table[key].GenericName);
        }
        #endregion Methoden





        /// <summary>
        /// Must stay above the instance fields: static initializers run in text order, and the
        /// constructors write into this dictionary, which would otherwise still be null.
        /// </summary>
        private static Dictionary<int, Benutzertyp> table = new Dictionary<int, Benutzertyp>();
        /// <summary>
        /// Benutzertyp manuell
        /// </summary>
        public static Benutzertyp Manuell = new Benutzertyp(1, Sprachtools.Translate("Manuell"));
        /// <summary>
        /// Benutzertyp Mitarbeiter
        /// </summary>
        public static Benutzertyp Mitarbeiter = new Benutzertyp(2, Sprachtools.Translate("Mitarbeiter"));
        /// <summary>
        /// Benutzertyp Lieferant
        /// </summary>
        public static Benutzertyp Lieferant = new Benutzertyp(4, Sprachtools.Translate("Lieferant"));
        /// <summary>
        /// Benutzertyp Leiharbeiter
        /// </summary>
        public static Benutzertyp Leiharbeiter = new Benutzertyp(3, Sprachtools.Translate("Fremdpersonal"));
        /// <summary>
        /// Benutzertyp Terminal_PPS
        /// </summary>
        public static Benutzertyp Terminal_PPS = new Benutzertyp(5, Sprachtools.Translate("Terminal - PPS"));
        /// <summary>
        /// Benutzertyp Terminal_WaWi
        /// </summary>
        public static Benutzertyp Terminal_WaWi = new Benutzertyp(6, Sprachtools.Translate("Terminal - WaWi"));
        /// <summary>
        /// Benutzertyp Kasse_POS
        /// </summary>
        public static Benutzertyp Kasse_POS = new Benutzertyp(8, Sprachtools.Translate("Kasse / POS"));
        /// <summary>
        /// Benutzertyp Service / Dienstkonto
        /// </summary>
        public static Benutzertyp Service = new Benutzertyp(9, Sprachtools.Translate("ZEPHIR Service"));  
    }

    #endregion Benutzertyp
}
