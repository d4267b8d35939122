/*
 * Represents one tenant entry: a database connection plus version, patch-channel, backup and
 * package-state data, filled from a row of the mandanten table by Load, either directly or through
 * ReloadByConnection, which finds that row by database name, host, port and interface.
 * VerifyDatabase opens a probe connection to the tenant database and temporarily makes it the main
 * connection, because DbConnection.Current serves all its queries. It reads the database version,
 * package states, services and, for remote hosts, the server's own tenant row; on failure it
 * clears these and may retry through the connection-error dialog. DatabaseVerified depends only on
 * DatenbankVersion, which VerifyDatabase sets or clears. GetSaveParameter turns the entry back
 * into row parameters without credentials, and MandantEntrySerializable holds the connection
 * fields in flat, serializable form.
 */
using DatabaseLibrary;
using Daten;
using Daten.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.RegistryHelper;

namespace SyneLin
{
    /// <summary>
    /// Flat copy of the connection settings, with Interface stored as an int so it can be compared
    /// with the DB_INTERFACE enum of a MandantEntry by casting.
    /// </summary>
    [Serializable]
    public class MandantEntrySerializable
    {
        public string Host;
        public uint Port;
        public int Interface;
        public string Database;
        public string Username;
        public string Password;
        public bool IsUpdateGesperrt;
        public bool AutoBackup;
        public string RemoteHost;
        public bool VerifiziereBeiProgrammstart;

        /// <summary>
        /// Checks the steps in order: database name first, then host together with port, and the
        /// interface decides last. Names are trimmed, compared case-insensitively, and null counts
        /// as empty, so " KUNDE " on "Localhost" matches "kunde" on "localhost" when port and
        /// interface are equal.
        /// </summary>
        public bool EqualsConnection(MandantEntry me2)
        {
            if (string.Compare(me2.Datenbank?.Trim() ?? string.Empty, this.Database?.Trim() ?? string.Empty, true) == 0)
                if ((string.Compare(me2.Host?.Trim() ?? string.Empty, this.Host?.Trim() ?? string.Empty, true) == 0 && (int)me2.Port == (int)this.Port))
                    return (int)me2.Interface == this.Interface;

            return false;
        }
    }

    /// <summary>
    /// Eintrag aus der Mandanten-Datenbank
    /// </summary>
    public class MandantEntry
    {
        #region Inline Struct
        /// <summary>
        /// Struktur zum speicher des Zeitpunktes + der Version, verantwortlichen Paket-Updates
        /// </summary>
        public struct PaketStand
        {
            /// <summary>
            /// Version vom letzen Update der Pakets [Formulare/Sprach-DLL]
            /// </summary>
            public Version Version { get; set; }

            /// <summary>
            /// Zeitpunkt vom letzen Update der Pakets [Formulare/Sprach-DLL]
            /// </summary>
            public DateTime Zeitpunkt { get; set; }

            /// <summary>
            /// Parameter names shadow the properties, so both assignments go through this.
            /// </summary>
            public PaketStand(Version Version, DateTime Zeitpunkt)
            {
                this.Version = Version;
                this.Zeitpunkt = Zeitpunkt;
            }

            #region ==[ OPERATOR ] ==========================================================
            // Version = Versionssteuerung, Zeitpunkt = Hotfix/Aktualisierungen

            public static bool operator >(PaketStand a, PaketStand b)
                => (a.Version > b.Version || (a.Version == b.Version && a.Zeitpunkt > b.Zeitpunkt));

            /// <summary>
            /// The Version decides first, and Zeitpunkt only breaks ties between equal versions:
            /// (4.2.3, early date) &gt; (4.2.2, later date). When both parts are equal, neither
            /// &gt; nor &lt; is true.
            /// </summary>
            public static bool operator <(PaketStand a, PaketStand b)
                => (a.Version < b.Version || (a.Version == b.Version && a.Zeitpunkt < b.Zeitpunkt));

            #endregion

            /// <summary>
            /// Prints only the date as yyyy-MM-dd when Version is NullVersion. Otherwise it prints
            /// the formatted version, a slash and then the date, using the invariant culture so the
            /// text does not depend on the user's locale.
            /// </summary>
            public override string ToString()
            {
                if (this.Version == VersionHelper.NullVersion)
                    return this.Zeitpunkt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                else
                    return Version.Format(false, '.') + "/" + this.Zeitpunkt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// A null entry becomes (NullVersion, DateTime.MinValue), so a missing package still
            /// takes part in the ordering. The lowest entry by Version, then by Zeitpunkt, is
            /// returned; an empty sequence yields the default struct with a null Version.
            /// </summary>
            public static PaketStand Min(IEnumerable<PaketStand?> Values)
                => Values.Select(s => s ?? new(VersionHelper.NullVersion, DateTime.MinValue)).OrderBy(o => o.Version).ThenBy(o => o.Zeitpunkt).FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// Bezeichnung / Angezeigter Name |aName
        /// </summary>
        public string Bezeichnung { get; set; } = string.Empty;

        /// <summary>
        /// Beschreibung des Mandanten |aBeschreibung
        /// </summary>
        public string Beschreibung { get; set; } = string.Empty;

        /// <summary>
        /// Datenbank-Server-Adresse, in der Regel localhost |aHostname_IP
        /// </summary>
        public string Host { get; set; } = string.Empty;

        /// <summary>
        /// Datenbank-Server-Port |Port
        /// </summary>
        public uint Port { get; set; } = 3306;

        /// <summary>
        /// Schnittstellenart zur Datenbank |eInterface
        /// </summary>
        public DB_INTERFACE Interface { get; set; } = DB_INTERFACE.MariaDB;

        /// <summary>
        /// Datenbank für die der Eintrag verantwortlich ist |aDbName
        /// </summary>
        public string Datenbank { get; set; } = string.Empty;

        /// <summary>
        /// Update-Pfad bei dem die Versionsinformationen abgelegt sind |aUpdatePfad
        /// </summary>
        public string AvenueUpdatePfad { get; set; } = string.Empty;

        /// <summary>
        /// Aktuelle Ziel-Version des Servers |aZephirVersion
        /// </summary>
        public Version? AvenueZielVersion { get; set; }

        /// <summary>
        /// Aktuelle Mindest-Version |aClientVersion
        /// </summary>
        public Version? AvenueMinVersion { get; set; }

        /// <summary>
        /// Pachstudium |ePatchStadium
        /// </summary>
        public PatchKanal PatchKanal { get; set; } = PatchKanal.Stabil;

        /// <summary>
        /// Aktuelle Version der Datenbank |aZephirVersion - muss zusätzlich gesetzt werden
        /// </summary>
        public Version? DatenbankVersion { get; set; }

        /// <summary>
        /// Instalierte Zephir-Services |alle bis auf FTP über ZephirDatabase.[aServiceTabelle]
        /// </summary>
        public Dictionary<ZephirServiceTyp, ZephirService>? ZephirServices { get; set; }

        /// <summary>
        /// Benutzername des MySQL-Benutzers |aUser
        /// </summary>
        public string Username { get; set; } = "root";

        /// <summary>
        /// Passwort zum MySQL-Benutzer |aPasswort
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Information zum stand der installierten Sprache
        /// </summary>
        public PaketStand? SpracheStand { get; set; }

        /// <summary>
        /// Information zum stand der installierten Formulare
        /// </summary>
        public PaketStand? FormularStand { get; set; }

        /// <summary>
        /// Host name used by VerifyDatabase to look up this tenant's row on the server; when it is
        /// null or empty, Host is used instead.
        /// </summary>
        public string? RemoteHost { get; set; }

        /// <summary>
        /// True when the last admin instance's server or port differs from this entry. If
        /// LetzteInstanz is null, Server is compared as null against Host, so the result is true
        /// unless Host itself is null.
        /// </summary>
        public bool IsRemoteHost => AdminEinstellungen.LetzteInstanz?.Server != this.Host || AdminEinstellungen.LetzteInstanz?.Port != this.Port;

        public bool VerifiziereBeiProgrammstart { get; set; }

        /// <summary>
        /// Version, minimum version and patch channel as stored on the server for this tenant.
        /// VerifyDatabase sets these only for a remote host with a matching row, and leaves them
        /// null otherwise or on any failure.
        /// </summary>
        public (Version? RemoteVersion, Version? RemoteMinVersion, PatchKanal RemotePatchKanal)? RemoteWerte { get; set; }

        /// <summary>
        /// Gibt an ob dieser Mandant-Eintrag aktiviert ist
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Legt fest ob seitens Admin gesperrt wurde |bSperre
        /// </summary>
        public bool AdminSperre { get; set; }

        /// <summary>
        /// Zeit des letzten durchgeführten Backups in diese Mandant-Datenbank
        /// </summary>
        public DateTime? LastBackupTime { get; set; }

        /// <summary>
        /// Gibt um beschrieben ob Backups von dieser Mandant-Datenbank automatisch durchgeführt werden
        /// </summary>
        public bool AutoBackup { get; set; } = true;

        /// <summary>
        /// Name der letzen gesicherten Datenbankdumpdatei mitsamt absoluten Pfad
        /// </summary>
        public string LastBackupFile { get; set; } = "";

        /// <summary>
        /// Zeigt an ob Änderungen in (MandantEntry) vorgenommen worden ist.
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Gibt um ob die VerifyDatabase() bereits durchgeführt wurde (indirekt: DatenbankVersion != null)
        /// </summary>
        public bool DatabaseVerified => DatenbankVersion != null;

        /// <summary>
        /// Leaves all defaults: port 3306, MariaDB, user root, AutoBackup on and empty strings.
        /// </summary>
        public MandantEntry()
        {
        }

        /// <summary>
        /// Sets only the connection data, name, credentials and AvenueSperre; version data, IDs and
        /// backup data keep their defaults.
        /// </summary>
        public MandantEntry(string Host, uint Port, DatabaseLibrary.DB_INTERFACE Interface, string Database, string Bezeichnung, string Username, string Password, bool AvenueSperre)
        {
            this.Port = Port;
            this.Datenbank = Database;
            this.Host = Host;
            this.Interface = Interface;
            this.Username = Username;
            this.Password = Password;
            this.Bezeichnung = Bezeichnung;
            this.AvenueSperre = AvenueSperre;
        }


        /// <summary>
        /// Passes null for name, user and password, then lets ReloadByConnection fill the entry
        /// from the table row. Load does not touch Username and Password, so they stay null. Throws
        /// if the tenant server cannot be reached, and ReloadByConnection throws if no row matches.
        /// </summary>
        public MandantEntry(DatabaseLibrary.DbConnection Dbc, bool ZeigeFehlerDialog) : this(Dbc.Server, Dbc.Port, Dbc.Interface, Dbc.Database, null, null, null, false)
        {
            DatabaseLibrary.DbConnectionRaw? DbcMandanten = MandantenServerHelper.Verbinde(ZeigeFehlerDialog);

            if (DbcMandanten != null)
                this.ReloadByConnection(DbcMandanten);
            else
                throw new Exception("Verbindung zum Mandanten-Server fehlgeschlagen.".Translate());
        }

        /// <summary>
        /// Eintrags-Index |MandID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// Gibt an ob dieser Mandant gerade in die serverseitige Wartung geht
        /// </summary>
        public bool AvenueSperre { get; set; }

        /// <summary>
        /// Klont die essentiellen Variablen in das übergebene Objekt
        /// </summary>
        /// <returns></returns>
        public MandantEntry Clone() => new(this.Host, this.Port, this.Interface, this.Datenbank, this.Bezeichnung, this.Username, this.Password, this.AvenueSperre)
        {
            AvenueZielVersion = this.AvenueZielVersion,
            AvenueMinVersion = this.AvenueMinVersion,
            AvenueUpdatePfad = this.AvenueUpdatePfad,

            LastBackupTime = this.LastBackupTime,
            LastBackupFile = this.LastBackupFile,

            PatchKanal = this.PatchKanal,
            Beschreibung = this.Beschreibung,
            AutoBackup = this.AutoBackup,

            IsChecked = this.IsChecked,
            AdminSperre = this.AdminSperre
        };


        /// <summary>
        /// Same matching rules as in MandantEntrySerializable, but the interface is compared as an
        /// enum directly.
        /// </summary>
        public bool EqualsConnection(MandantEntry me2)
        {
            if (string.Compare(me2.Datenbank?.Trim() ?? string.Empty, this.Datenbank?.Trim() ?? string.Empty, true) == 0)
                if ((string.Compare(me2.Host?.Trim() ?? string.Empty, this.Host?.Trim() ?? string.Empty, true) == 0 && (int)me2.Port == (int)this.Port))
                    return me2.Interface == this.Interface;

            return false;
        }


        /// <summary>
        /// Verifiziert ob die Datenbank zur Mandantendatenbank gehört
        /// </summary>
        /// <param name="DbConn"></param>
        /// <returns></returns>
        public bool VerifyDatabase(out DatabaseLibrary.DbConnectionRaw DbConn, bool CloseConnection = true, bool ShowConnectionErrorDialog = true)
        {
            // Local copies that the error dialog may change through ref; each retry connects with
            // them, and only a successful pass writes them back into the entry.
            var OriginalUsername = Username;
            var OriginalPassword = Password;

            // After the first failure the dialog opens without an extra message; from the second
            // failure on, the error text is also sent before the dialog.
            var OfferAuthRepeat = true;
            // Ends only through a return; a continue starts a new attempt after the dialog was
            // confirmed.
            while (true)
            {
                // Reset so that a failing constructor cannot leave the previous attempt's
                // connection in the out parameter.
                DbConn = null;
                try // Probe Verbindung - asl benutzte Datenbank
                {
                    // erstmal Anmdeldung mit den Anmeldedaten im Mandanten-Eintrag (für reload)
                    DbConn = new DatabaseLibrary.DbConnectionRaw(this.Interface, this.Datenbank, this.Host, this.Port, OriginalUsername, OriginalPassword);
                    DbConn.EnableExceptionsPermanent = true;

                    // For these system databases no version is read; setting NullVersion still
                    // makes DatabaseVerified true. Package states, services and remote values are
                    // left as they were.
                    if (Datenbank == "mandanten" || Datenbank == "mysql" || Datenbank == "performance_schema") // bei diesen Datenbanken ist eine verifizierung nicht sinnvoll
                    {
                        DatenbankVersion = VersionHelper.NullVersion;
                    }
                    else
                    {
                        // Versionsnummer abrufen und validieren
                        DatabaseLibrary.DbConnectionRaw? DbOldMain = DbConnection.Current.ReplaceMainConnection(DbConn);
                        // Every query below uses DbConnection.Current, so it runs against the
                        // probe connection; the finally block puts the previous main connection
                        // back even when reading fails.
                        try
                        {
                            // A missing or unparsable version becomes NullVersion instead of null,
                            // so the check counts as passed.
                            DatenbankVersion = DatabaseLibrary.DbConnection.Current.gettext("SELECT aZephirVersion FROM mandant").TryParse(false) ?? VersionHelper.NullVersion;

                            // Above 4.2.2, the package dates come from the admin group of the
                            // global registry with DateTime.MinValue as the default. The language
                            // version is always NullVersion, and the form version is parsed from
                            // the registry text and falls back to NullVersion.
                            if (DatenbankVersion > new Version(4, 2, 2))
                            {
                                Version SpracheVersion = VersionHelper.NullVersion;
                                DateTime? SpracheZeit = GlobalRegistryHelper.GetValueOrSet<DateTime?>("SpracheStand", null, GlobalGroup.Admin, DateTime.MinValue);

                                SpracheStand = new(SpracheVersion, SpracheZeit ?? DateTime.MinValue);

                                Version? FormularVersion = GlobalRegistryHelper.GetValueOrSet("FormularVersion", null, GlobalGroup.Admin, VersionHelper.Format(VersionHelper.NullVersion)).TryParse(false);
                                DateTime? FormularZeit = GlobalRegistryHelper.GetValueOrSet<DateTime?>("FormularStand", null, GlobalGroup.Admin, DateTime.MinValue);

                                FormularStand = new(FormularVersion ?? VersionHelper.NullVersion, FormularZeit ?? DateTime.MinValue);
                            }
                            else // nur nicht null
                            {
                                // At 4.2.2 and below, both states are set only so they are not
                                // null. DateTime.MaxValue makes each one rank highest among states
                                // with the same Version, and the form state takes the database
                                // version.
                                SpracheStand = new(VersionHelper.NullVersion, DateTime.MaxValue);
                                FormularStand = new(DatenbankVersion, DateTime.MaxValue);
                            }


                            // From 4.2.1 on, services are loaded; older databases get an empty
                            // dictionary, so ZephirServices is not null after this branch.
                            if (DatenbankVersion >= new Version(4, 2, 1))
                                ZephirServices = ZephirService.Load();
                            else
                                ZephirServices = new();


                            // A failure in the remote lookup only clears RemoteWerte and does not
                            // fail the verification.
                            try
                            {
                                if (this.IsRemoteHost) // versuche mandanten-Eintrag vom Server abzurufen
                                {
                                    // The local deliberately shadows the property: the stored
                                    // RemoteHost is used when set, and Host otherwise.
                                    var RemoteHost = !string.IsNullOrEmpty(this.RemoteHost) ? this.RemoteHost : this.Host;
                                    using DatabaseLibrary.DataReaderEx? Dre = DatabaseLibrary.DbConnection.Current.getResultReaderEx(" SELECT * FROM mandanten.mandanten WHERE" +
                                                                                                                                      " STRCMP(LOWER(TRIM(aDbName)),      '" + DatabaseLibrary.DbTools.Escape(this.Datenbank?.Trim().ToLower()) + "'           ) = 0 AND  " +
                                                                                                                                      " STRCMP(LOWER(TRIM(aHostname_IP)), '" + DatabaseLibrary.DbTools.Escape(RemoteHost?.Trim().ToLower()) + "'            ) = 0 AND  " +
                                                                                                                                      " STRCMP(LOWER(TRIM(eInterface)),   '" + DatabaseLibrary.DbTools.Escape(this.Interface.ToString().Trim().ToLower()) + "') = 0" +
                                                                                                                                      $" AND   Port = {this.Port}");
                                    // Only the first matching row is read. The query matches
                                    // trimmed, lower-case database name, host and interface name
                                    // plus the exact port, and an unknown ePatchStadium id falls
                                    // back to Stabil.
                                    if (Dre.Read())
                                        this.RemoteWerte = (Dre.GetString("aZephirVersion").TryParse(true), Dre.GetString("aClientVersion").TryParse(true), Dre.GetInt32("ePatchStadium").GetByID<PatchKanal>() ?? PatchKanal.Stabil);
                                    else
                                        this.RemoteWerte = null;
                                }
                                else // andernfall auf aod. setzen
                                    this.RemoteWerte = null;
                            }
                            catch
                            {
                                this.RemoteWerte = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other read failure is wrapped with the original message and
                            // caught below, which clears the state and offers a retry.
                            throw new Exception("Auslesen von Daten aus der Datenbank fehlgeschlagen da invalide Datenstruktur. " + ex.Message, ex);
                        }
                        finally
                        {
                            // Runs on success and failure alike, so the global main connection
                            // never stays pointed at the probe connection.
                            DatabaseLibrary.DbConnection.Current.ReplaceMainConnection(DbOldMain);
                        }
                    }

                    // Credentials changed through the dialog in an earlier pass are stored back,
                    // and Modified tells the caller that the entry needs saving.
                    if (Username != OriginalUsername || Password != OriginalPassword)
                    {
                        Modified = true;
                        Username = OriginalUsername;
                        Password = OriginalPassword;
                    }

                    Trace.WriteLine("Verifizierung erfolgreich: " + this.ToStringConnection(false) + " -> " + DatenbankVersion?.ToString() + " / " + this.AvenueZielVersion?.Format(true, '.'));

                    // With CloseConnection false, the caller receives an open connection in DbConn
                    // and owns it from then on.
                    if (CloseConnection)
                    {
                        try { DbConn?.Close(); } catch { }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Close errors are ignored so that the cleanup and the dialog still run.
                    try { DbConn?.Close(); } catch { }

                    // Clearing DatenbankVersion makes DatabaseVerified false again; the derived
                    // values are cleared with it so no stale data from a previous verification
                    // remains.
                    DatenbankVersion = null;
                    ZephirServices = null;
                    this.FormularStand = null;
                    this.SpracheStand = null;

                    this.RemoteWerte = null;

                    if (!OfferAuthRepeat)
                        VerweisManager.SendMessage("Verbindung fehlgeschlagen\n\n" + ex.Message);

                    OfferAuthRepeat = false;

                    // The dialog can edit these copies through ref, but only the credentials are
                    // used for the next attempt.
                    string MandantenDatabase = this.Datenbank;
                    string Host = this.Host;
                    uint Port = this.Port;
                    // A retry happens only when dialogs are allowed and the user confirms.
                    // Otherwise false is returned, and DbConn holds the closed connection, or null
                    // if constructing it failed.
                    if (ShowConnectionErrorDialog && VerweisManager.Instanz.ShowConnectionErrorDialog(ex, "", ref Host, ref Port, ref OriginalUsername, ref OriginalPassword, ref MandantenDatabase, false, false, true))
                        continue;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// The single-line form reads like "kunde@localhost:3306"; the multi-line form puts one
        /// field per line using \r and tabs.
        /// </summary>
        public string ToStringConnection(bool MultiLine = false)
        {
            if (MultiLine)
                return $"\r\tServer\t\t: {this.Host}\r\tPort\t\t: {this.Port}\r\tInterface\t\t: {this.Interface.ToString()}\r\tDatenbank\t: {this.Datenbank}";
            else
                return $"{this.Datenbank}@{this.Host}:{this.Port}";
        }

        /// <summary>
        /// Lädt sämtliche Informationen aus dem Datenbank-Satz | ohne Kennwörter und ohne Objekt (singel)
        /// </summary>
        /// <param name="dr"></param>
        public void Load(IDataRecordEx dr)
        {
            // Cleared because the values now mirror the stored row.
            this.Modified = false;

            // Basis
            this.ID = dr.GetInt32("MandID"); //Eintrags-Index
            this.Bezeichnung = dr.GetString("aName"); // Mandantenname / Bezeichnung
            this.Beschreibung = dr.GetString("aBeschreibung"); // Beschreibung

            // Versionierung
            this.AvenueUpdatePfad = dr.GetString("aUpdatePfad")?.Trim(); // Update Pfad
            this.AvenueZielVersion = dr.GetString("aZephirVersion").TryParse(true); // Aktuelle Version des nachfolgenden Datenbankaufbaus
            this.AvenueMinVersion = dr.GetString("aClientVersion").TryParse(true); // Aktuelle Mindestversion

            // Stadium
            this.PatchKanal = dr.GetInt32("ePatchStadium").GetByID<PatchKanal>();
            this.AvenueSperre = dr.GetBoolean("bSperre"); // Serverseitige Wartungsmodus

            // Verbindung
            this.Datenbank = dr.GetString("aDbName"); // aktuelle Database - diese (query) wird in der RuntimeDB ausgeführt
            this.Host = dr.GetString("aHostname_IP"); // IPv4-Host / Server
            // The column is read as int and cast to uint, so a negative stored value would wrap
            // around.
            this.Port = (uint)dr.GetInt32("Port");
            // Parsed case-insensitively; an unknown or empty name gives DB_INTERFACE.Undefined
            // instead of an exception.
            this.Interface = Enum.TryParse(dr.GetString("eInterface"), true, out DB_INTERFACE Inter) ? Inter : DB_INTERFACE.Undefined;

            // Verfizierungsprobleme
            if (this.AvenueMinVersion != null)
            {
                // The minimum version is dropped when it equals Convert(AvenueZielVersion, 0), or
                // when the Convert(…, 0) forms of the two versions differ. Otherwise it is capped
                // at AvenueZielVersion, so it can never exceed the target.
                if (this.AvenueMinVersion == VersionHelper.Convert(this.AvenueZielVersion, 0) || VersionHelper.Convert(this.AvenueMinVersion, 0) != VersionHelper.Convert(this.AvenueZielVersion, 0))
                    this.AvenueMinVersion = null;
                else if (this.AvenueMinVersion > this.AvenueZielVersion)
                    this.AvenueMinVersion = this.AvenueZielVersion;
            }
        }

        /// <summary>
        /// Lädt den Mandant-Eintrag anhand des MandantenDatensatzes neu, kann überschieben werden, muss aber nicht
        /// </summary>
        /// <param name="DbcMandanten"></param>
        public void ReloadByConnection(DbConnectionRaw DbcMandanten)
        {
            // The host's dotted address is also matched, so a row stored either under the name or
            // under the address is found. Unlike the lookup in VerifyDatabase, the values here are
            // lower-cased but not trimmed.
            var ResolverIps = new Resolver(this.Host).DottetAddress();
            var r = MandantenServerHelper.Erstelle(DbcMandanten, $"LOWER(aDbName) = '{DbTools.Escape(this.Datenbank?.ToLower())}' AND LOWER(aHostname_IP) IN ('{DbTools.Escape(this.Host?.ToLower())}', '{DbTools.Escape(ResolverIps?.ToLower())}')" + $" AND Port = '{this.Port}'" + $" AND LOWER(eInterface) = '{DbTools.Escape(this.Interface.ToString().ToLower())}'");
            // No matching row is an error, and the message includes the connection in the form
            // database@host:port.
            if (r.RowCount == 0)
                throw new Exception("Mandant '{}' in Mandanten-Tabelle nicht gefunden.".Translate(this.ToStringConnection(false)));

            // When several rows match, the first one wins.
            r.First();
            this.Load(r);
        }

        /// <summary>
        /// Builds tab-aligned lines separated by Environment.NewLine. The minimum line falls back
        /// to Convert(AvenueZielVersion, 0) and is shown only when it is not null and differs from
        /// Convert(CurrentAvenueVersion, 0). The target shows "nicht gestempelt" when it is null or
        /// its Revision is 0.
        /// </summary>
        public string GetVersionOverview(Version? CurrentAvenueVersion)
        {
            var Overview = $"{"Patch-Kanal".Translate()}: \t{this.PatchKanal.Bezeichnung}";
            var MinVersion = this.AvenueMinVersion ?? this.AvenueZielVersion?.Convert(0);
            if (MinVersion != null && MinVersion != CurrentAvenueVersion.Convert(0))
                Overview += $"{Environment.NewLine}{"Minimale Version".Translate()}: \t{MinVersion.Format(true, '.')}";

            Overview += $"{Environment.NewLine}{"Aktuelle Version".Translate()}: \t{CurrentAvenueVersion.Format(true, '.')}";
            Overview += $"{Environment.NewLine}{"Ziel-Version".Translate()}: \t{(this.AvenueZielVersion == null || this.AvenueZielVersion.Revision == 0 ? "nicht gestempelt".Translate() : this.AvenueZielVersion.Format(true, '.'))}";

            return Overview;
        }

        /// <summary>
        /// Username and Password are left out, null strings become empty, and a null PatchKanal is
        /// saved as Stabil. The names match the columns read by Load, so saving and loading
        /// round-trip the same fields.
        /// </summary>
        public Parameter[] GetSaveParameter() // ohne Authentifizierungs-Informationen
            =>
            [
                new Parameter("aName", this.Bezeichnung?? string.Empty),
                new Parameter("aDbName", this.Datenbank?? string.Empty),
                new Parameter("aHostname_IP", this.Host?? string.Empty),
                new Parameter("Port", this.Port),
                new Parameter("aBeschreibung", this.Beschreibung ?? string.Empty),
                new Parameter("eInterface", this.Interface.ToString()),

                new Parameter("aZephirVersion", this.AvenueZielVersion.Format(true, '.')),  
                new Parameter("aClientVersion", this.AvenueMinVersion.Format(true, '.')),
                new Parameter("aUpdatePfad", this.AvenueUpdatePfad ?? string.Empty),
                new Parameter("bSperre", this.AvenueSperre),
                new Parameter("ePatchStadium", this.PatchKanal ?? PatchKanal.Stabil)
            ];
    }
}
