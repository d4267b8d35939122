/*
 * Holds the program-wide settings for number formatting and related options as one cached instance
 * per process, which GetEinrichtung creates for the current user and fills through Load. Load
 * reads the currency's decimal places first, then zephireinrichtung rows 1, 2 and 3, creating rows
 * 2 and 3 from row 1's values when they are missing. It then reads per-user and global registry
 * values and the automatic-import flag. Editing goes through a DataRowLocker: QueryEditmode locks
 * and reloads, Save writes all rows in one transaction, and LeaveEditmode releases the lock.
 * Several properties write to the registry as soon as they change rather than through Save.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using Microsoft.Win32;


using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.ZephirEinrichtung.ImportExport;

namespace WindowsControlLibrary.ZephirEinrichtung
{
    /// <summary>
    /// Zusammenfassung für die ZephirEinrichtung
    /// </summary>
    public partial class ZephirEinrichtung : IDatensatz, IDatenbankZeile, ILockableDatensatz
    {
        /// <summary>Die Anzahl von Nachkommastellen für Währungsbeträge</summary>
        public const int DbWEMaxNachommastellen = 6;

        /// <summary>Die maximale Anzahl von Vorkommastellen für Währungsbeträge</summary>
        public static readonly decimal DbWEMaxVorkommastellenWert = 99999999999m;

        /// <summary>Der minimale Wert der Vorkommastellen für Währungsbeträge</summary>
        public static readonly decimal DbWEMinVorkommastellenWert = -9999999999m;

        /// <summary>Die Zephir2003 Id einer Einrichtung für Verkaufskassen</summary>
        private const int EINR_ID_VK = 2;

        /// <summary>Die Zephir2003 Id einer Einrichtung für PPS</summary>
        private const int EINR_ID_PPS = 3;

        /// <summary>So viele Nachkommastellen werden für Einzelpreise verwendet</summary>
        public const int MAX_NACHKOMMASTELLEN_EP = 4;

        /// <summary>Der maximale Einzelpreis</summary>
        public static readonly decimal EinzelpreiseMaxDBWert = 9999999.9999m;

        /// <summary>Der minimale Einzelpreis</summary>
        public static readonly decimal EinzelpreiseMinDBWert = -9999999.9999m;

        /// <summary>Der maximale Wert für Mengenangaben</summary>
        public static readonly decimal MengenangabenMaxDBWert = 9999999999.9999m;

        /// <summary>Der minimale Wert für Mengenangaben</summary>
        public static readonly decimal MengenangabenMinDBWert = -9999999999.9999m;

        /// <summary>
        /// Upper bound checked by TestWährungsangaben; currency amounts above 9,999,999.99 are
        /// rejected before they reach the database.
        /// </summary>
        public static readonly decimal WährungsangabenMaxDBWert = 9999999.99m;

        /// <summary>
        /// Lower bound paired with WährungsangabenMaxDBWert, so the accepted range is symmetric
        /// around zero.
        /// </summary>
        public static readonly decimal WährungsangabenMinDBWert = -9999999.99m;

        /// <summary>
        /// Process-wide cache that GetEinrichtung fills and ResetCache clears; every caller of
        /// GetEinrichtung shares this one instance until it is reset.
        /// </summary>
        private static ZephirEinrichtung einrichtung = null;
        /// <summary>
        /// Initial value only; Load replaces it with the per-user registry value, whose default is
        /// today plus 14 days.
        /// </summary>
        private System.DateTime performanceLogExpiration = System.DateTime.Now;
        /// <summary>
        /// Lock and version tracker for row 1. It stays null when the constructor got no user, so
        /// Editiermodus and LeaveEditmode need an instance built with a user.
        /// </summary>
        private DataRowLocker rowVersionInfo = null;
        /// <summary>
        /// Connection of the user passed to the constructor; every query in Load and Save runs on
        /// it.
        /// </summary>
        private DbConnection dbConn = null;
        private User user = null;

        /// <summary>
        /// Base unit-price decimals from row 1; the _PPS and _VK fields below hold the same setting
        /// for rows 3 and 2.
        /// </summary>
        private int einzelpreiseNKS;
        private int einzelPreiseNKS_PPS;
        private int einzelPreiseNKS_VK;
        /// <summary>
        /// Default label-printer resolution, used until Load reads EtikettenDruckerDPI from row 1.
        /// </summary>
        private int etikettenDruckerDPI = 203;
        private int mengenAngabenNKS;
        private int mengenAngabenNKS_PPS;
        private int mengenAngabenNKS_VK;
        private int mengenAnzeigenMinNKS;
        private int mengenAnzeigenMinNKS_PPS;
        private int mengenAnzeigenMinNKS_VK;
        /// <summary>
        /// Currency decimal places from the waehrung table. The unit-price setters use this as
        /// their lower bound, so Load must set it before them.
        /// </summary>
        private int währungsangabenNKS;

        private Globalization.Sprache alternativsprache;

        /// <summary>
        /// Dirty flag set only by SetModified and cleared by Save and Discard; the property setters
        /// never touch it.
        /// </summary>
        private bool modified = false;
        private string appServicePrefix;
        private string fernsteuerungsExecutable;
        private string tobitServer;
        /// <summary>
        /// Raw language ID, which is 0 after Load when the column is null. Save writes it through
        /// NullsafeInt to all three rows.
        /// </summary>
        private int alternativSprachID;

        /// <summary>
        /// 3 GiB, that is 3 * 1024^3 = 3,221,225,472 bytes; the long suffix on 3L keeps the product
        /// from overflowing Int32.
        /// </summary>
        public const long MAX_TOTAL_LOG_BYTES = 3L * 1024 * 1024 * 1024;
        /// <summary>
        /// Row-count ceiling for the performance log table; Load switches MeasureLog off once that
        /// table holds 3,000,000 rows or more.
        /// </summary>
        public const long MAX_TOTAL_LOG_COUNT = 3 * 1000 * 1000;

        #region Konstruktor

        /// <summary>
        /// Private, so instances come only from GetEinrichtung. A null user leaves the connection
        /// and locker unset, and such an instance cannot Load or enter edit mode.
        /// </summary>
        private ZephirEinrichtung(User User)
        {
            if (User == null)
            {
                return;
            }

            this.user = User;
            this.dbConn = user.Datenbankverbindung;
            // Runs after user is assigned because CreateRowVersionInfo passes this.user to the
            // locker.
            this.rowVersionInfo = this.CreateRowVersionInfo();
        }

        #endregion Konstruktor

        #region Properties

        public System.DateTime PerformanceLogExpiration
        {
            get {return performanceLogExpiration;}
            set 
            {
                // Writes to the registry only when the value actually changes; the setting is
                // stored per user ID with no group.
                if (performanceLogExpiration != value)
                {
                    performanceLogExpiration = value;
                    // Registry failures are swallowed, so the in-memory value can differ from the
                    // stored one until a later write succeeds.
                    try
                    {
                        RegistryHelper.GlobalRegistryHelper.SetValue("PerformanceLogExpiration", User.Current.UserID, GlobalGroup.None, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }


        public System.Collections.Generic.List<ImportExportPfad> ExportPfade
        {
            get
            {
                // Each read calls LadePfade again, so callers get freshly loaded paths rather than
                // a value cached here.
                ImportExportPfadHandler helper = ImportExportPfadHandler.Instance;
                return helper.LadePfade().ExportPfade;
            }
        }

        public Sprache Alternativsprache
        {
            get
            {
                // Builds the Sprache object on the first read when the ID is valid; with an
                // invalid ID the getter keeps returning null.
                if (this.alternativsprache == null && DatensatzToolkit.IsValidID(this.AlternativSprachID))
                {
                    this.alternativsprache = new Sprache(this.AlternativSprachID);
                }
                return this.alternativsprache;
            }

            set
            {
                // A null assignment is ignored and the previous language and ID stay in place;
                // clearing goes through AlternativSprachID instead.
                if (value != null)
                {
                    this.alternativsprache = value;
                    this.alternativSprachID = value.ID;
                }
            }
        }

        public Boolean AutomaticImport
        {
            get;
            set;
        }

        public Boolean Deleted
        {
            // The settings record cannot be deleted, so this is fixed at false; Delete throws.
            get {return false;}
        }

        public Boolean Editiermodus
        {
            get {return this.rowVersionInfo.Editiermodus;}
        }

        public Boolean VersionChanged
        {
            // The null-conditional access returns false when the instance was built without a user
            // and therefore has no locker.
            get {return this.rowVersionInfo?.VersionChanged ?? false;}
        }

        public String AppServicePrefix
        {
            get {return appServicePrefix;}
            set 
            {
                // Global setting (no user ID) in the Services group; it is written only on change,
                // and registry errors are ignored.
                if (appServicePrefix != value)
                {
                    appServicePrefix = value;

                    try
                    {
                        RegistryHelper.GlobalRegistryHelper.SetValue("AppDienstPrefix", null, GlobalGroup.Services, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public String TobitServer
        {
            get { return this.tobitServer; }
            set { this.tobitServer = value; }
        }

        public Boolean HtmlDeaktiviert{ get; set; }

        /// <summary>Geschlossene Fenster versteckt aufheben und wiederverwenden (FormCache); je Benutzer, Vorgabe: aus</summary>
        public Boolean FormCache { get; private set; }

        public Boolean IsNew
        {
            // Row 1 must exist or Load fails, so the record never counts as new.
            get {return false;}
        }

        public Boolean Modified
        {
            get {return this.modified;}
        }

        public bool MeasureLog
        {
            // Backed by the static MeasureLog.LogIsEnabled, so the state belongs to the whole
            // process, not to this instance.
            get { return WindowsControlLibrary.ZephirEinrichtung.MeasureLog.LogIsEnabled; }
            set
            {
                if (WindowsControlLibrary.ZephirEinrichtung.MeasureLog.LogIsEnabled != value)
                {
                    WindowsControlLibrary.ZephirEinrichtung.MeasureLog.LogIsEnabled = value;
                    try
                    {
                        // Persisted per user in the Measure group. Load also uses this setter to
                        // switch logging off, which writes false back to the registry.
                        RegistryHelper.GlobalRegistryHelper.SetValue("MeasureLog", User.Current.UserID, GlobalGroup.Measure, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>Die Datenbank ID des Alternativasprache
        /// </summary>
        public Int32 AlternativSprachID
        {
            get {return this.alternativSprachID;}
            set
            {
                this.alternativSprachID = value;
                // Unlike the Alternativsprache setter, this builds the language object at once and
                // sets it to null for an invalid ID, keeping the ID and the object in step.
                this.alternativsprache = (DatensatzToolkit.IsValidID(this.alternativSprachID))
                    ? new Sprache(this.alternativSprachID)
                    : null;
            }
        }

        public Int32 EinzelpreiseNKS
        {
            get {return this.einzelpreiseNKS;}
            // Caps the value at MAX_NACHKOMMASTELLEN_EP, then raises it to at least the currency
            // decimals, so the lower bound is applied last. With 2 currency decimals, 6 becomes
            // min(6,4)=4 and then max(4,2)=4, while 1 becomes max(1,2)=2.
            set {this.einzelpreiseNKS = Math.Max(Math.Min(value, ZephirEinrichtung.MAX_NACHKOMMASTELLEN_EP), this.währungsangabenNKS);}
        }

        public Int32 EinzelpreiseNKS_PPS
        {
            get {return this.einzelPreiseNKS_PPS;}
            // Only the lower bound applies here: with 2 currency decimals, 6 stays 6 and 0 becomes
            // 2.
            set {this.einzelPreiseNKS_PPS = Math.Max(value, this.währungsangabenNKS);}
        }

        public Int32 EinzelpreiseNKS_VK
        {
            get {return this.einzelPreiseNKS_VK;}
            // Same clamp as EinzelpreiseNKS, applied to the row-2 value.
            set {this.einzelPreiseNKS_VK = Math.Max(Math.Min(value, ZephirEinrichtung.MAX_NACHKOMMASTELLEN_EP), this.währungsangabenNKS);}
        }

        public Int32 EtikettenDruckerDPI
        {
            get {return this.etikettenDruckerDPI;}
            set {this.etikettenDruckerDPI = value;}
        }

        public Int32 HC_ForceGCProzent
        {
            // Reads the static HC_Support value, which the whole process shares.
            get {return HC_Support.ForceGCProzent;}
            set
            {
                if (HC_Support.ForceGCProzent != value)
                {
                    HC_Support.ForceGCProzent = value;
                    try
                    {
                        // Stored globally in the Performance group; Load's default is 70.
                        RegistryHelper.GlobalRegistryHelper.SetValue("HC_ForceGCProzent", null, GlobalGroup.Performance, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public Int32 HC_WarningProzent
        {
            get {return HC_Support.WarningProzent;}
            set
            {
                if (HC_Support.WarningProzent != value)
                {
                    HC_Support.WarningProzent = value;
                    try
                    {
                        // Stored globally in the Performance group; Load's default is 90.
                        RegistryHelper.GlobalRegistryHelper.SetValue("HC_WarningProzent", null, GlobalGroup.Performance, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        public Int32 ID
        {
            // Fixed key of the main row; Save and the locker address row 1 through it.
            get {return 1;}
        }

        public Int32 MengenAngabenMaxNKS
        {
            get
            {
                // Returns the larger of the base and PPS quantity decimals and ignores the VK
                // value. For example, base 2 and PPS 3 give 3.
                return Math.Max(this.mengenAngabenNKS_PPS, this.mengenAngabenNKS);
            }
        }

        public Int32 MengenangabenNKS
        {
            get {return this.mengenAngabenNKS;}
            set {this.mengenAngabenNKS = value;}
        }

        public Int32 MengenAngabenNKS_PPS
        {
            get {return this.mengenAngabenNKS_PPS;}
            set {this.mengenAngabenNKS_PPS = value;}
        }

        public Int32 MengenAngabenNKS_VK
        {
            get {return this.mengenAngabenNKS_VK;}
            set {this.mengenAngabenNKS_VK = value;}
        }

        public Int32 MengenAnzeigenMinNKS
        {
            get {return this.mengenAnzeigenMinNKS;}
            set {this.mengenAnzeigenMinNKS = value;}
        }

        [Obsolete("Nicht mehr im Einsatz (kann vom Benutzer nicht verändert werden)")]
        public Int32 MengenAnzeigenMinNKS_PPS
        {
            get {return this.mengenAnzeigenMinNKS_PPS;}
            // Clamped like EinzelpreiseNKS; Save still writes this value to row 3.
            set {this.mengenAnzeigenMinNKS_PPS = Math.Max(Math.Min(value, ZephirEinrichtung.MAX_NACHKOMMASTELLEN_EP), this.währungsangabenNKS);}
        }

        [Obsolete("Nicht mehr im Einsatz (kann vom Benutzer nicht verändert werden)")]
        public Int32 MengenAnzeigenMinNKS_VK
        {
            get {return this.mengenAnzeigenMinNKS_VK;}
            set {this.mengenAnzeigenMinNKS_VK = value;}
        }

        public Int32 WährungsangabenNKS
        {
            get {return this.währungsangabenNKS;}
            set {this.währungsangabenNKS = value;}
        }

        /// <summary>Die Anzahl von Nachkommastellen für Zeitangaben</summary>
        public Int32 ZeitangabenNKS
        {
            // Fixed at 4; the setter discards its argument.
            get {return 4;}
            set {}
        }

        /// <summary>Das anzuwendende Format für Einzelpreise</summary>
        public String EinzelpreiseFormat
        {
            // Builds a .NET custom format whose mandatory decimals follow einzelpreiseNKS and
            // whose optional decimals run up to four. With 2 it gives
            // "###,###,###,###,###,##0.00##", so 1234.5 shows as 1,234.50 and 1.2345 as 1.2345,
            // with separators taken from the culture.
            get {return "###,###,###,###,###,##0."
                        + new String('0', this.einzelpreiseNKS)
                        + new String('#', MAX_NACHKOMMASTELLEN_EP - this.EinzelpreiseNKS);}
        }

        /// <summary>Das anzuwendende Format für Verkaufspreise</summary>
        public String EinzelpreiseFormatVK
        {
            // Same pattern, driven by the VK unit-price decimals.
            get {return "###,###,###,###,###,##0."
                        + new String('0', this.einzelPreiseNKS_VK)
                        + new String('#', MAX_NACHKOMMASTELLEN_EP - this.EinzelpreiseNKS_VK);}
        }

        /// <summary>Enthält den Dateipfad zu der fernsteuerungs EXE Datei</summary>
        public String FernsteuerungsExecutable
        {
            get {return this.fernsteuerungsExecutable;}
            set {this.fernsteuerungsExecutable = value;}
        }

        public String ImportPfad
        {
            // Loaded anew on every read, like ExportPfade.
            get {return ImportExportPfadHandler.Instance.LadePfade().ImportPfad;}
        }

        /// <summary>Das anzuwendende Format für Mengenangaben</summary>
        public String MengenangabenFormat
        {
            // No grouping here. With 3 decimals the result is "0.000#", so 2.5 shows as 2.500 and
            // 2.12345 rounds to 2.1235.
            get {return "0."
                        + new String('0', this.mengenAngabenNKS)
                        + new String('#', MAX_NACHKOMMASTELLEN_EP - this.mengenAngabenNKS);}
        }

        /// <summary>Das anzuwendende Format für Umrechnungsfaktoren</summary>
        public String UmrechnungsfaktorFormat
        {
            // Standard numeric format: group separators and exactly four decimals.
            get { return "n4";}
        }
        /// <summary>Das anzuwendende Format für Währungsbeträge</summary>
        public String WährungsangabenFormat
        {
            // Optional digits also run up to MAX_NACHKOMMASTELLEN_EP, so with 2 currency decimals
            // the pattern ends in ".00##".
            get {return "###,###,###,###,###,##0."
                        + new String('0', this.währungsangabenNKS)
                        + new String('#', MAX_NACHKOMMASTELLEN_EP - this.währungsangabenNKS);}
        }

        #endregion Properties

        #region Methoden

        public void Delete()
        {
            // The record cannot be removed, so calling Delete always throws.
            throw new ZephirIllegalOperationException();
        }

        /// <summary>Setzt den Änderungsstatus des Datensatzes zurück</summary>
        public void Discard()
        {
            // Clears only the flag; property values changed in memory stay until Load runs again.
            this.modified = false;
        }

        public void LeaveEditmode()
        {
            // Releases the lock taken by QueryEditmode.
            this.rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Lädt die Einstellungen der Einrichtung aus der Datenbank und der Registry
        /// </summary>
        public void Load()
        {
            // Currency decimals are read first because the unit-price setters below clamp against
            // währungsangabenNKS. int.Parse throws if the query does not return an integer.
            String text = this.dbConn.gettext("SELECT Nachkommastellen FROM waehrung WHERE WaehrungID=" + Mandant.Current.WährungID);
            this.WährungsangabenNKS = int.Parse(text);
            // Row 1 is mandatory; if it is missing, Load stops with an exception.
            using (IDataReaderEx dataReaderEx = this.dbConn.getResultReaderEx("SELECT * FROM zephireinrichtung WHERE ZephirEinrichtungID=" + 1, new Parameter[0]))
            {
                if (!dataReaderEx.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz der Einkaufeinrichtung konnte nicht gefunden werden"));
                }
                // Where a setter exists, the value goes through it, and EinzelpreiseNKS depends on
                // WährungsangabenNKS already being set.
                this.MengenangabenNKS = dataReaderEx.GetInt32("MengenangabenNKS");
                this.MengenAnzeigenMinNKS = dataReaderEx.GetInt32("MengenAnzeigeMinNKS");
                this.EinzelpreiseNKS = dataReaderEx.GetInt32("EinzelpreiseNKS");
                this.etikettenDruckerDPI = dataReaderEx.GetInt32("EtikettenDruckerDPI");
                this.fernsteuerungsExecutable = dataReaderEx.GetString("aFernsteuerungsExecutable");
                // A null column becomes 0. Rows 2 and 3 overwrite this field below if they exist,
                // so the last row read wins.
                this.alternativSprachID = dataReaderEx.GetNullsafeInt("AlternativSprachID", 0);
                this.TobitServer = dataReaderEx.GetString("aTobitServer");
            }
            // Row 2 (VK). A missing row is inserted here so that Save's update later finds it.
            using (IDataReaderEx dataReaderEx = this.dbConn.getResultReaderEx("SELECT * FROM zephireinrichtung WHERE ZephirEinrichtungID=" + ZephirEinrichtung.EINR_ID_VK, new Parameter[0]))
            {
                if (!dataReaderEx.Read())
                {
                    // The new VK row gets row 1's decimals, and the in-memory VK values are copied
                    // from row 1 as well.
                    this.dbConn.InsertValues("ZephirEinrichtung", new Parameter("ZephirEinrichtungID", ZephirEinrichtung.EINR_ID_VK), new Parameter("einzelPreiseNKS", this.einzelpreiseNKS), new Parameter("mengenAngabenNKS", this.mengenAngabenNKS), new Parameter("mengenAnzeigeMinNKS", this.mengenAnzeigenMinNKS));
                    this.EinzelpreiseNKS_VK = this.einzelpreiseNKS;
                    this.MengenAngabenNKS_VK = this.mengenAngabenNKS;
                }
                else
                {
                    this.EinzelpreiseNKS_VK = dataReaderEx.GetInt32("EinzelpreiseNKS");
                    // The VK quantity settings come from row 1 rather than from row 2's columns;
                    // only EinzelpreiseNKS and AlternativSprachID are read from row 2.
                    this.mengenAngabenNKS_VK = this.mengenAngabenNKS;
                    this.mengenAnzeigenMinNKS_VK = this.mengenAnzeigenMinNKS;
                    this.alternativSprachID = dataReaderEx.GetNullsafeInt("AlternativSprachID", 0);
                }
            }
            // Row 3 (PPS), handled like row 2, except that it reads its own quantity columns when
            // the row exists.
            using (IDataReaderEx dataReaderEx = this.dbConn.getResultReaderEx("SELECT * FROM zephireinrichtung WHERE ZephirEinrichtungID=" + ZephirEinrichtung.EINR_ID_PPS, new Parameter[0]))
            {
                if (!dataReaderEx.Read())
                {
                    this.dbConn.InsertValues("ZephirEinrichtung", new Parameter("ZephirEinrichtungID", ZephirEinrichtung.EINR_ID_PPS), new Parameter("mengenAngabenNKS", this.mengenAngabenNKS), new Parameter("mengenAnzeigeMinNKS", this.mengenAnzeigenMinNKS), new Parameter("einzelpreiseNKS", this.einzelpreiseNKS));
                    this.EinzelpreiseNKS_PPS = this.einzelpreiseNKS;
                    this.mengenAngabenNKS_PPS = this.mengenAngabenNKS;
                }
                else
                {
                    this.EinzelpreiseNKS_PPS = dataReaderEx.GetInt32("EinzelpreiseNKS");
                    this.mengenAngabenNKS_PPS = dataReaderEx.GetInt32("MengenAngabenNKS");
                    this.mengenAnzeigenMinNKS_PPS = dataReaderEx.GetInt32("MengenAnzeigeMinNKS");
                    this.alternativSprachID = dataReaderEx.GetNullsafeInt("AlternativSprachID", 0);
                }
            }

            // The registry and log-count steps share one try block. The first failure silently
            // skips every later step in the block and leaves those values unchanged.
            try
            {
                // GetValueOrSet returns the stored value, or writes and returns the default: 14
                // days from today for the expiry, and false for MeasureLog and FormCache.
                this.performanceLogExpiration = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<System.DateTime>("PerformanceLogExpiration", User.Current.UserID, GlobalGroup.None, System.DateTime.Today.AddDays(14));
                WindowsControlLibrary.ZephirEinrichtung.MeasureLog.LogIsEnabled = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<bool>("MeasureLog", User.Current.UserID, GlobalGroup.Measure, false);
                this.FormCache = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<bool>("FormCache", User.Current.UserID, GlobalGroup.Performance, false);

                // Global thresholds, not per-user ones, loaded into static HC_Support fields.
                HC_Support.ForceGCProzent = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<int>("HC_ForceGCProzent", null, GlobalGroup.Performance, 70);
                HC_Support.WarningProzent = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<int>("HC_WarningProzent", null, GlobalGroup.Performance, 90);

                this.appServicePrefix = RegistryHelper.GlobalRegistryHelper.GetValueOrSet<string>("AppDienstPrefix", null, GlobalGroup.Services, "");

                // Measurement logging is forced off for terminal, POS and service user types,
                // whatever the stored setting says.
                if (MeasureLog)
                {
                    if (User.Current.Benutzertyp.IsTerminalUser
                    || User.Current.Benutzertyp == Benutzertyp.Kasse_POS
                    || User.Current.Benutzertyp == Benutzertyp.Service
                      )
                    {
                        MeasureLog = false;
                    }
                }

                if (MeasureLog)
                {
                    // Logging also goes off once the expiry date is today or earlier, or once the
                    // perflog table has reached MAX_TOTAL_LOG_COUNT rows. Because ||
                    // short-circuits, the count query runs only when the date check passes.
                    if ((this.PerformanceLogExpiration <= System.DateTime.Today)
                     || (MAX_TOTAL_LOG_COUNT <= System.Convert.ToInt64(DatabaseLibrary.DbConnection.Current.getScalar("select count(*) from " + Fenvito.Dal.Schema.Tables.Perflog.TableName)))
                       )
                    {
                        MeasureLog = false;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Read outside the try block, so a failure here reaches the caller; a null scalar
            // converts to false.
            Object bAutomaticImport = this.dbConn.getScalar("SELECT bAutomaticImport FROM wawieinrichtung");
            this.AutomaticImport = Convert.ToBoolean(bAutomaticImport);
        }

        /// <summary>Die Methode versucht die Einrichtung in den Editiermodus
        /// zu versetzen. Dies sollte vor einer Bearbeitung der
        /// Werkzeugeeinstellungen erfolgen und am Ende in jedem Fall
        /// mit der Methode VerlasseEditiermodus wieder verlassen werden.
        /// </summary>
        /// <exception cref="ApplicationException">Der Editiermodus ist durch jemand anderen belegt</exception>
        public Boolean QueryEditmode()
        {
            try
            {
                // When the lock succeeds, Load runs again so editing starts from the current
                // database state rather than the cached values.
                if (this.rowVersionInfo.QueryEditmode())
                {
                    this.Load();
                    SchriftartVoreinstellungen.Reload();
                    return true;
                }
                // Font presets are reloaded whether or not the lock was obtained.
                SchriftartVoreinstellungen.Reload();
                return false;
            }
            catch (EditmodeFailedException e)
            {
                // The locker reports who holds the lock, and that user's full name goes into the
                // translated message.
                throw new ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", e.User.VollName));
            }
        }

        public void Save()
        {
            try
            {
                // The three row updates, the wawieinrichtung update, the version bump and the
                // commit form one transaction.
                this.dbConn.BeginTransaction();
                // Row 1 is addressed through ID, which is always 1.
                this.dbConn.UpdateValues("zephireinrichtung", "ZephirEinrichtungID=" + this.ID,
                    new Parameter("MengenangabenNKS", this.MengenangabenNKS),
                    new Parameter("mengenAnzeigeMinNKS", this.MengenAnzeigenMinNKS),
                    new Parameter("EinzelpreiseNKS", this.EinzelpreiseNKS),
                    new Parameter("EtikettenDruckerDPI", this.etikettenDruckerDPI),
                    new Parameter("aFernsteuerungsExecutable", this.fernsteuerungsExecutable),
                    new Parameter("AlternativSprachID", DbConnection.NullsafeInt(this.alternativSprachID)),
                    new Parameter("aTobitServer", this.TobitServer));
                this.dbConn.UpdateValues("zephireinrichtung", "ZephirEinrichtungID=" + ZephirEinrichtung.EINR_ID_VK,
                    new Parameter("EinzelpreiseNKS", this.einzelPreiseNKS_VK),
                    new Parameter("MengenangabenNKS", this.MengenAngabenNKS_VK),
                    new Parameter("mengenAnzeigeMinNKS", this.MengenAnzeigenMinNKS_VK),
                    new Parameter("AlternativSprachID", DbConnection.NullsafeInt(this.alternativSprachID)));
                this.dbConn.UpdateValues("zephireinrichtung", "ZephirEinrichtungID=" + ZephirEinrichtung.EINR_ID_PPS,
                    new Parameter("MengenAngabenNKS", this.mengenAngabenNKS_PPS),
                    new Parameter("EinzelpreiseNKS", this.einzelPreiseNKS_PPS),
                    new Parameter("mengenAnzeigeMinNKS", this.MengenAnzeigenMinNKS_PPS),
                    new Parameter("AlternativSprachID", DbConnection.NullsafeInt(this.alternativSprachID)));

                // There is no WHERE clause, so every row of wawieinrichtung receives the flag.
                this.dbConn.nonquery("UPDATE wawieinrichtung SET bAutomaticImport=" + (this.AutomaticImport ? 1 : 0));

                // Runs before Commit, so a failure here also rolls back the row updates.
                this.rowVersionInfo.Modifiziere();
                this.dbConn.Commit();
                this.modified = false;
            }
            catch (Exception ex)
            {
                // After the rollback the exception is thrown again, and modified stays true.
                this.dbConn.Rollback();
                throw ex;
            }
        }

        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>Prüft einen Einzelpreis auf seine Wertbreite in der Datenbank.
        /// Sollte der Wert nicht passen wird eine Fehlerausnahme erzeugt.
        /// </summary>
        /// <param name="Val">Der Einzelpreis</param>
        public void TestEinzelpreisangabe(Decimal Val)
        {
            // The bounds are inclusive, so exactly ±9,999,999.9999 passes.
            if ((Val < ZephirEinrichtung.EinzelpreiseMinDBWert) || (Val > ZephirEinrichtung.EinzelpreiseMaxDBWert))
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Betrag war zu groß oder zu klein und hat einen Überlauf verursacht."));
            }
        }

        /// <summary>Prüft eine Menge auf ihre Wertbreite in der Datenbank
        /// Sollte der Wert nicht passen wird eine Fehlerausnahme erzeugt
        /// </summary>
        /// <param name="Val">Die Menge</param>
        public void TestMengenangabe(Decimal Val)
        {
            if ((Val < ZephirEinrichtung.MengenangabenMinDBWert) || (Val > ZephirEinrichtung.MengenangabenMaxDBWert))
            {
                // The message includes the rejected value and both bounds.
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Lagerplanung kann mit einer Menge von {0} nicht mehr rechnen." + "\n Es sind nur Werte von {1} bis {2} möglich.", Val, ZephirEinrichtung.MengenangabenMinDBWert, ZephirEinrichtung.MengenangabenMaxDBWert));
            }
        }

        /// <summary>Prüft einen Währung auf ihre Wertbreite in der Datenbank.
        /// Sollte der Wert nicht passen wird eine Fehlerausnahme erzeugt.
        /// </summary>
        /// <param name="Val">Die Währungsangabe</param>
        public void TestWährungsangaben(Decimal Val)
        {
            // Same check for currency amounts, with bounds of ±9,999,999.99.
            if ((Val < ZephirEinrichtung.WährungsangabenMinDBWert) || (Val > ZephirEinrichtung.WährungsangabenMaxDBWert))
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Betrag war zu groß oder zu klein und hat einen Überlauf verursacht."));
            }
        }

        /// <summary>
        /// Returns true only if the CrystalRuntime.Application registration exists, its current
        /// version is CrystalRuntime.Application.11, its InprocServer32 entry points to a .dll, and
        /// four interop assemblies sit next to the executable. Any failed check or exception
        /// returns false.
        /// </summary>
        public static Boolean CheckAxCrystal()
        {
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey("CrystalRuntime.Application\\CLSID");
                if (key == null)
                {
                    return false;
                }
                // The default value of this key holds the CLSID that later locates the
                // InprocServer32 entry.
                String clsID = key.GetValue("").ToString();
                if (clsID == null || clsID == "")
                {
                    return false;
                }
                key.Close();
                key = Registry.ClassesRoot.OpenSubKey("CrystalRuntime.Application\\CurVer");
                if (key == null)
                {
                    return false;
                }
                String curVer = "" + key.GetValue("");
                // Only this exact version string is accepted; any other registered version returns
                // false.
                if (curVer == null || curVer == "" || curVer != "CrystalRuntime.Application.11")
                {
                    return false;
                }
                key.Close();
                // If this key is absent, the GetValue call below throws and the catch leads to a
                // false result.
                key = Registry.ClassesRoot.OpenSubKey("CLSID\\" + clsID + "\\InprocServer32");
                String ptlDll = "" + key.GetValue("");
                if (ptlDll == null | ptlDll == "" || !ptlDll.EndsWith(".dll"))
                {
                    return false;
                }
                String dir = Path.GetDirectoryName(Application.ExecutablePath) + "\\";
                // The non-short-circuit & runs every File.Exists call; the result is true only if
                // all four files exist.
                return File.Exists(dir + "Interop.ADODB.dll")
                     & File.Exists(dir + "Interop.CRAXDRT.dll")
                     & File.Exists(dir + "Interop.CrystalActiveXReportViewerLib11_5.dll")
                     & File.Exists(dir + "AxInterop.CrystalActiveXReportViewerLib11_5.dll");
            }
            catch (Exception ex)
            {
                // Errors are only traced, and control falls through to return false.
                Trace.WriteLine(ex.Message, "CheckAxCrystal");
            }
            finally
            {
                // Closes the key still open when the method leaves, including after the early
                // returns between the OpenSubKey calls.
                if (key != null)
                {
                    key.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Erzeugt die Sperrinformation für den Datensatz der Einrichtung
        /// </summary>
        private DataRowLocker CreateRowVersionInfo()
        {
           // The lock is keyed by the class name, the ID column and row 1.
           return new DataRowLocker(
                this.user,
                nameof(WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung),
                "ZephirEinrichtungID",
                this.ID);
        }

        public static ZephirEinrichtung GetEinrichtung()
        {
            // Without a current user no instance is built and null is returned, so callers must
            // handle null.
            if (User.Current == null)
            {
                return null;
            }

            // The first call creates and loads the instance. Later calls return the cached one,
            // even if User.Current has changed, until ResetCache runs.
            if (einrichtung == null)
            {
                einrichtung = new ZephirEinrichtung(User.Current);
                einrichtung.Load();
            }

            return einrichtung;
        }


        private static Decimal Pow10(Decimal Val, Int32 Exp)
        {
            // Multiplies by 10^Exp; an Exp of zero or less leaves the value unchanged. For
            // example, Pow10(1.25m, 2) builds a factor of 100 and returns 125.
            Int32 factor = 1;
            for (Int32 i = 0; i < Exp; i++)
            {
                factor *= 10;
            }

            return Val * factor;
        }

        public static void ResetCache()
        {
            // The next GetEinrichtung builds and loads a fresh instance for the then-current user.
            einrichtung = null;
        }

        #endregion Methoden
    }
}
