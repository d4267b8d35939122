/*
 * Keeps one user's settings in three places: one row of the userkonfig table, the user's Profile,
 * and two static PDF printer values in the current user's registry. The constructor calls Laden1,
 * which loads the row for the user's ID and creates it with defaults when it is missing. Property
 * setters only change the in-memory table or the Profile. Modified reports pending edits until
 * Save writes the row back with Update, and Discard reloads it. Delete always throws and IsNew is
 * always false, so the record can only be edited and saved.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;

using Microsoft.Win32;

namespace WindowsControlLibrary.Benutzerverwaltung {
    /// <summary>
    /// Zusammenfassende Beschreibung für Konfiguration.
    /// </summary>
    public class Konfiguration : IDatensatz, IDatenbankZeile {
        /// <summary>
        /// Table wrapper holding this user's configuration row; Laden1 replaces it on every call,
        /// so the table-backed properties read from the most recent load.
        /// </summary>
        private ZephirDataTable zdt;

        private User user;
        /// <summary>
        /// Set by SetModified for changes the table does not track itself; Modified ORs it with the
        /// table's own state.
        /// </summary>
        private bool modified = false;

        /// <summary>
        /// Static, so every instance shares these two values; the static constructor reads them
        /// once and the static setters write them back.
        /// </summary>
        private static bool usePdfDrucker;
        private static string pdfDrucker = "";


        /// <summary>
        /// CreateSubKey opens the key, or creates it if missing. Each value is read in its own try,
        /// so a bad value falls back to its default without affecting the other. The outer catch
        /// ignores registry failures, leaving false and "".
        /// </summary>
        static Konfiguration() {
            try {
                using (RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR")) {
                    if (userKey != null) {
                        try {
                            // The setter stores a bool, which the registry keeps as the text
                            // "True" or "False"; Convert.ToBoolean parses that text back, and text
                            // it cannot parse throws and falls back to false.
                            usePdfDrucker = Convert.ToBoolean(userKey.GetValue("Ext. PDF-Konverter", false));
                        } catch {
                            usePdfDrucker = false;
                        }
                        try {
                            pdfDrucker = userKey.GetValue("PDF Drucker", "").ToString();
                        } catch {
                            pdfDrucker = "";
                        }
                    }
                }
            } catch {
            }
        }




        #region Optionen

        /// <summary>
        /// Used by SuchIntervall when the user has no Profile.
        /// </summary>
        const int DefaultSuchIntervalverzögerung = 1000;

        /// <summary>
        /// Column ordinals cached by Laden1 for each load; Faxdrucker reads and writes through
        /// iFaxdrucker instead of the column name.
        /// </summary>
        int iDllLoader;
        int iFaxdrucker;
        int iLetzteDokumentbewegung;
        int iLetztesFbFahrzeug;

        /// <summary>
        /// Only Laden1 runs here; Laden2 is called only from Discard.
        /// </summary>
        public Konfiguration(User User) {
            user = User;
            Laden1();
        }
        #endregion

        #region NeuerBeleg


        /// <summary>
        /// The stored ID is mapped back through GetByID. An unknown ID (null) or AlleBelege gives
        /// Bestellung, so the getter always returns a concrete type. The setter stores only the ID.
        /// </summary>
        public BelegTypenEnum NeuBelegTypEK {
            get {
                BelegTypenEnum retval = BelegTypenEnum.GetByID(zdt.GetInt32("eNeuBelegTypEK"));

                if (retval == null || retval == BelegTypenEnum.AlleBelege) {
                    return BelegTypenEnum.Bestellung;
                }
                return retval;
            }
            set {
                zdt["eNeuBelegTypEK"] = value.ID;
            }
        }

        /// <summary>
        /// Same mapping as NeuBelegTypEK, with Auftrag as the fallback for a null result or
        /// AlleBelege.
        /// </summary>
        public BelegTypenEnum NeuBelegTypVK {
            get {
                BelegTypenEnum retval = BelegTypenEnum.GetByID(zdt.GetInt32("eNeuBelegTypVK"));

                if (retval == null || retval == BelegTypenEnum.AlleBelege) {
                    return BelegTypenEnum.Auftrag;
                }
                return retval;
            }
            set {
                zdt["eNeuBelegTypVK"] = value.ID;
            }
        }

        /// <summary>
        /// Only a null result from GetByID falls back to Artikel; every other stored ID is returned
        /// as it is.
        /// </summary>
        public NeuPositionsTyp NeuPositionsTyp {
            get {
                NeuPositionsTyp retval = NeuPositionsTyp.GetByID(zdt.GetInt32("eNeuPositionsTyp"));

                if (retval == null) {
                    return WindowsControlLibrary.Belege.NeuPositionsTyp.Artikel;
                }
                return retval;
            }
            set {
                zdt["eNeuPositionsTyp"] = value.ID;
            }
        }

        /// <summary>
        /// Laden1 writes false for this flag and for the VK flag into a newly created row, and true
        /// for ImmerletztenPositionsTyp.
        /// </summary>
        public bool ImmerletztenBelegTypEK {
            get {
                return zdt.GetBoolean("bImmerletztenBelegTypEK");
            }
            set {
                zdt["bImmerletztenBelegTypEK"] = value;
            }
        }
        public bool ImmerletztenBelegTypVK {
            get {
                return zdt.GetBoolean("bImmerletztenBelegTypVK");
            }
            set {
                zdt["bImmerletztenBelegTypVK"] = value;
            }
        }
        public bool ImmerletztenPositionsTyp {
            get {
                return zdt.GetBoolean("bImmerletztenPositionsTyp");
            }
            set {
                zdt["bImmerletztenPositionsTyp"] = value;
            }
        }


        #endregion
        #region IDatensatz Implementation
        public void Delete() {
            throw new ZephirIllegalOperationException();
        }

        public bool IsNew {
            get {
                return false;
            }
        }


        public bool Modified {
            get {
                return modified || zdt.IsTableModified();
            }
        }


        /// <summary>
        /// Laden1 builds a new table object, which drops all uncommitted edits in zdt; the flag is
        /// cleared only after the reload.
        /// </summary>
        public void Discard() {
            Laden1();
            Laden2();
            modified = false;
        }

        /// <summary>
        /// An explicit interface implementation, so callers using the IDatensatz interface reach
        /// this empty method; only the public bool Save below writes the row.
        /// </summary>
        void IDatensatz.Save() {
        }


        #endregion
        #region Datenbank

        /// <summary>
        /// The query filters by the user's ID, and UserID is given as the key column. AutoInc is
        /// off because the new row gets UserID assigned explicitly instead of a generated value.
        /// </summary>
        void Laden1() {
            try {
                user.Datenbankverbindung.EnableExceptions();

                // UserID setzen
                zdt = new ZephirDataTable(user.Datenbankverbindung,
                                          "userkonfig",
                                          String.Format("SELECT * FROM userkonfig WHERE UserID={0}", user.ID),
                                          null,
                                          new string[] { "UserID" });
                zdt.AutoInc = false;

                // Indices auf die Felder setzen

                iDllLoader = zdt.GetOrdinal("DllLoader");
                iFaxdrucker = zdt.GetOrdinal("aFaxdrucker");
                iLetztesFbFahrzeug = zdt.GetOrdinal("LetztesFbFahrzeug");
                iLetzteDokumentbewegung = zdt.GetOrdinal("LetzteDokumentBewegung");

                // A missing row is created and filled through the property setters, so the
                // defaults land in the new row. AllgText and EmailSignatur go to the Profile, not
                // the table, and LetztesFbFahrzeug starts at -1.
                if (zdt.RowCount == 0) { // gibt es den aktuellen Benutzers am System?
                    zdt.AddRow();

                    zdt["UserID"] = user.ID;
                    AllgText = "";
                    Faxdrucker = "";
                    EmailSignatur = "";
                    ImmerletztenPositionsTyp = true;
                    ImmerletztenBelegTypEK = false;
                    ImmerletztenBelegTypVK = false;
                    LetzteDokumentBewegung = 0;
                    LetztesFbFahrzeug = -1;
                    this.NeuBelegTypVK = WindowsControlLibrary.Belege.BelegTypenEnum.Auftrag;
                    this.NeuBelegTypEK = WindowsControlLibrary.Belege.BelegTypenEnum.Bestellung;
                    this.NeuPositionsTyp = WindowsControlLibrary.Belege.NeuPositionsTyp.Artikel;
                }
            } catch { }
        }

        internal void Laden2() {
        }
        #endregion

        public void SetModified() {
            modified = true;
        }


        /// <summary>
        /// A constant 1, whichever user this configuration belongs to.
        /// </summary>
        public int ID {
            get {
                return 1;
            }
        }

        #region Properties

        public int LetzteDokumentBewegung {
            get {
                return zdt.GetInt32("LetzteDokumentBewegung");
            }
            set {
                zdt["LetzteDokumentBewegung"] = value;
            }
        }

        public int LetztesFbFahrzeug {
            get {
                return zdt.GetInt32("LetztesFbFahrzeug");
            }
            set {
                zdt["LetztesFbFahrzeug"] = value;
            }
        }

        /// <summary>
        /// The Profile value is raised to at least 100. For example, 50 gives 100 and 300 gives
        /// 300, and a missing Profile gives 1000.
        /// </summary>
        public int SuchIntervall {
            get {
                // --> zentrale Konfiguration
                if (user.Profile != null) {
                    if (user.Profile.Suchverzögerung < 100)
                        return 100;        // falls jemand seine Suchverzögerung auf 0 stellt
                    else
                        return user.Profile.Suchverzögerung;
                }
                else {
                    return DefaultSuchIntervalverzögerung;
                }
            }
        }

        public string[] DllLader {
            get {
                return null;
            }
        }

        /// <summary>
        /// Forwarded to the user's Profile; without a Profile, reads give an empty string and
        /// writes are dropped. EmailSignatur follows the same rule.
        /// </summary>
        public string AllgText {
            get {
                if (user.Profile != null) {
                    return user.Profile.AllgText;
                }
                return String.Empty;
            }
            set {
                if (user.Profile != null) {
                    user.Profile.AllgText = value;
                }
            }
        }
        public string EmailSignatur {
            get {
                if (user.Profile != null) {
                    return user.Profile.EmailSignatur;
                }
                return String.Empty;
            }
            set {
                if (user.Profile != null) {
                    user.Profile.EmailSignatur = value;
                }
            }
        }


        /// <summary>
        /// Reads and writes the aFaxdrucker column through the ordinal that Laden1 cached.
        /// </summary>
        public string Faxdrucker {
            get {
                return zdt.GetString(iFaxdrucker);
            }
            set {
                zdt[iFaxdrucker] = value;
            }
        }

        /// <summary>
        /// The static field changes first and the registry write follows; registry errors are
        /// ignored, so the in-memory value can differ from the stored one.
        /// </summary>
        public static bool UsePdfDrucker {
            get {
                return usePdfDrucker;
            }
            set {
                try {
                    usePdfDrucker = value;
                    using (RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR")) {
                        if (userKey != null) {
                            userKey.SetValue("Ext. PDF-Konverter", usePdfDrucker);
                        }
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Null is stored as "", so the getter never returns null.
        /// </summary>
        public static string PdfDrucker {
            get {
                return pdfDrucker;
            }
            set {
                try {
                    pdfDrucker = value ?? "";
                    using (RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR")) {
                        if (userKey != null) {
                            userKey.SetValue("PDF Drucker", pdfDrucker);
                        }
                    }
                } catch { }
            }
        }

        #endregion
        /// <summary>
        /// The modified flag is cleared before Update, so afterwards Modified reflects only the
        /// table's own state.
        /// </summary>
        public bool Save() {
            modified = false;
            // If the loading query ended in "=0", the table was loaded for user ID 0, so UserID is
            // set to the current user's ID before the write. The result of Update(true) is
            // returned as it is.
            if (zdt.Query.EndsWith("=0")) {
                zdt["UserID"] = user.ID;
            }

            return zdt.Update(true);
        }
    }
}
