/*
 * Holds one tenant entry: how to reach its database (interface, host, port, database, credentials)
 * plus its stored versions, patch channel, lock and backup settings. Entries are loaded from the
 * tenant server's table: LadeBeiVerbindung finds the matching row and Laden copies its columns.
 * LadeSpeicherParameter produces the parameters used to write them back. VerifiziereDatenbank
 * opens a connection with the entry's credentials and temporarily installs it as the main
 * connection. It reads the database version, package states, services and remote values, retrying
 * through an error dialog until it succeeds or the user gives up. IstGleich compares entries by
 * connection identity only, and Kopiere clones the settings but not the verification results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using Daten;
using Daten.Services;

namespace SyneLin
{
    public class MandantenEintrag
    {
        private string beschreibung;
        private string wartungsname;
        /// <summary>
        /// These defaults (MySQL, port 3306, user root, stable channel, auto backup on) survive
        /// only with the parameterless constructor. The nine-argument constructor overwrites
        /// interface, port, user and password, even with null.
        /// </summary>
        public DB_INTERFACE Schnittstelle { get; set; } = DB_INTERFACE.MySQL;
        public Tools.PatchKanal PatchKanal { get; set; } = Tools.PatchKanal.Stabil;
        public bool AutoSicherung { get; set; } = true;
        public string AvenueUpdatePfad { get; set; } = string.Empty;
        public string Bezeichnung { get; set; } = string.Empty;
        public string Datenbank { get; set; } = string.Empty;
        public string Host { get; set; } = string.Empty;
        public string LetzteSicherungsDatei { get; set; } = "";
        public string Passwort { get; set; } = string.Empty;
        public string Username { get; set; } = "root";
        public uint Port { get; set; } = 3306;

        public MandantenEintrag()
        {
        }

        /// <summary>
        /// Takes server, port, interface and database from Dbc and passes null for name and
        /// credentials. It then connects to the tenant server and loads the stored row. Username
        /// and Passwort stay null, because Laden does not set them.
        /// </summary>
        public MandantenEintrag(DbConnection Dbc, bool ZeigeFehlerDialog)
            : this(Dbc.Server, Dbc.Port, Dbc.Interface, Dbc.Database, null, null, null, false, "")
        {
            var cs = MandantenServerHelper.Verbinde(ZeigeFehlerDialog);
            if (cs != null)
            {
                this.LadeBeiVerbindung(cs);
            }
            else
            { 
                // A null result from MandantenServerHelper.Verbinde is turned into an exception,
                // so the constructor never returns a half-loaded entry.
                throw new Exception(Sprachtools.Translate("Verbindung zum Mandanten-Server fehlgeschlagen."));
            }
        }

        /// <summary>
        /// Sets only the connection identity, credentials, name, lock flag and maintenance name.
        /// All other properties keep their initializers, so ID stays null and nothing counts as
        /// verified.
        /// </summary>
        public MandantenEintrag(string Host, uint Port, DB_INTERFACE Schnittstelle, 
            string Datenbank, string Bezeichnung, string Username, string Passwort, bool AvenueSperre, string Wartungsname)
        {
            this.Port = Port; this.Datenbank = Datenbank; this.Host = Host; this.Schnittstelle = Schnittstelle;
            this.Username = Username; this.Passwort = Passwort; this.Bezeichnung = Bezeichnung;
            this.Wartungsname = Wartungsname;
            this.AvenueSperre = AvenueSperre;
        }

        public Version AvenueMinVersion { get; set; }
        public Version AvenueZielVersion { get; set; }
        public Version DatenbankVersion { get; set; }
        /// <summary>
        /// Becomes true only once VerifiziereDatenbank has set DatenbankVersion. Its failure path
        /// sets the version back to null.
        /// </summary>
        public bool DatenbankVerifiziert => this.DatenbankVersion != null;
        public Dictionary<Tools.ZephirServiceTyp, ZephirService> ZephirServices { get; set; }
        public PaketStand? SpracheStand { get; set; }
        public PaketStand? FormularStand { get; set; }
        /// <summary>
        /// Filled by VerifiziereDatenbank from mandanten.mandanten when the host is remote. It is
        /// null when the host is not remote, when no row matches, or when reading failed.
        /// </summary>
        public (Version AvenueZielVersion, Version AvenueMinVersion, Tools.PatchKanal PatchKanal)? RemoteWerte { get; set; }
        public DateTime? LetzteSicherungZeit { get; set; }
        public bool AdminSperre { get; set; }
        public bool AvenueSperre { get; set; }

        /// <summary>
        /// Host is compared case-sensitively here, unlike IstGleich. If LetzteInstanz is null, the
        /// lifted port comparison (null != Port) alone makes this true.
        /// </summary>
        public bool IstRemoteHost => 
            AdminEinstellungen.LetzteInstanz?.Server != this.Host || AdminEinstellungen.LetzteInstanz?.Port != this.Port;

        public bool IstSelektiert { get; set; }
        /// <summary>
        /// Laden resets this to false. VerifiziereDatenbank sets it to true only when the error
        /// dialog changed the credentials.
        /// </summary>
        public bool Modifiziert { get; set; } = false;
        public bool VerifiziereBeiProgrammstart { get; set; }
        public int? ID { get; set; } = null;

        public string Beschreibung { get => this.beschreibung; set => this.beschreibung = value; }
        public string RemoteHost { get; set; }
        public string Wartungsname { get => this.wartungsname; set => this.wartungsname = value; }

        /// <summary>
        /// Datenbank and Host are trimmed, compared case-insensitively and treated as empty when
        /// null; Port and Schnittstelle must match exactly. For example, " DB1" on "Host" equals
        /// "db1" on "host " with the same port and interface. Name, credentials and versions are
        /// ignored.
        /// </summary>
        public bool IstGleich(MandantenEintrag ME2)
        {
            if (string.Compare(ME2.Datenbank?.Trim() ?? string.Empty, this.Datenbank?.Trim() ?? string.Empty, true) == 0 &&
              string.Compare(ME2.Host?.Trim() ?? string.Empty, this.Host?.Trim() ?? string.Empty, true) == 0 &&
              ME2.Port == this.Port &&
              ME2.Schnittstelle == this.Schnittstelle)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ID, DatenbankVersion, ZephirServices, SpracheStand, FormularStand, RemoteWerte,
        /// RemoteHost, Modifiziert and VerifiziereBeiProgrammstart are not copied. The copy
        /// therefore has no ID and reports DatenbankVerifiziert as false.
        /// </summary>
        public MandantenEintrag Kopiere()
        {
            return new MandantenEintrag(this.Host, this.Port, this.Schnittstelle, this.Datenbank, this.Bezeichnung, this.Username, this.Passwort, this.AvenueSperre, this.Wartungsname)
            {
                AvenueZielVersion = this.AvenueZielVersion,
                AvenueMinVersion = this.AvenueMinVersion,
                AvenueUpdatePfad = this.AvenueUpdatePfad,
                LetzteSicherungZeit = this.LetzteSicherungZeit,
                LetzteSicherungsDatei = this.LetzteSicherungsDatei,
                PatchKanal = this.PatchKanal,
                Beschreibung = this.Beschreibung,
                AutoSicherung = this.AutoSicherung,
                IstSelektiert = this.IstSelektiert,
                AdminSperre = this.AdminSperre,
                Wartungsname = this.Wartungsname
            };
        }

        public void LadeBeiVerbindung(DbConnectionRaw DbcMandanten)
        {
            // The host is resolved so that the row is found whether it stores the name or the
            // address at index 0 of the resolver.
            var resolver = new DatabaseLibrary.Resolver(this.Host);
            var v4 = resolver.DottetAddress(0);
            // Every value is escaped and lowercased and compared against lowercased columns, so
            // the lookup ignores case. Port is inserted as a quoted number.
            var dtMandant = MandantenServerHelper.Erstelle(DbcMandanten, 
                $"LOWER(aDbName) = '{DbTools.Escape(this.Datenbank?.ToLower())}' AND LOWER(aHostname_IP) IN ('{DbTools.Escape(this.Host?.ToLower())}', '{DbTools.Escape(v4?.ToLower())}')" +
                $" AND Port = '{this.Port}' AND LOWER(eInterface) = '{DbTools.Escape(this.Schnittstelle.ToString().ToLower())}'", true, 1, true);
            // When no row matches, the error names the entry in its single-line form
            // database@host:port. When several match, First() makes only the first one count.
            if (dtMandant.RowCount == 0) throw new Exception(Sprachtools.Translate("Mandant '{}' in Mandanten-Tabelle nicht gefunden.", this.ToStringVerbindung(false)));
            dtMandant.First();
            this.Laden(dtMandant);
        }

        /// <summary>
        /// Overwrites the identity fields from the row as well, so Host and Datenbank take the
        /// stored spelling. Credentials are never touched here.
        /// </summary>
        public void Laden(IDataRecordEx DR)
        {
            this.Modifiziert = false;
            this.ID = DR.GetInt32("MandID");
            this.Bezeichnung = DR.GetString("aName");
            this.Beschreibung = DR.GetString("aBeschreibung");

            // Trim is applied only when the column yields a non-null string; a null path stays
            // null.
            this.AvenueUpdatePfad = DR.GetString("aUpdatePfad")?.Trim();

            this.AvenueZielVersion = Tools.VersionHelper.TryParse(DR.GetString("aZephirVersion"), true);
            this.AvenueMinVersion = Tools.VersionHelper.TryParse(DR.GetString("aClientVersion"), true);
            this.PatchKanal = EnumWrapper.GetByID<Tools.PatchKanal>(DR.GetInt32("ePatchStadium"));
            this.Wartungsname = DR.GetString("aWartungsname");
            this.AvenueSperre = DR.GetBoolean("bSperre");
            this.Datenbank = DR.GetString("aDbName");
            this.Host = DR.GetString("aHostname_IP");
            this.Port = (uint)DR.GetInt32("Port");
            // The interface text is parsed case-insensitively. Unknown text becomes
            // DB_INTERFACE.Unbekannt instead of throwing.
            this.Schnittstelle = Enum.TryParse(DR.GetString("eInterface"), true, out DB_INTERFACE return_value) ? return_value : DB_INTERFACE.Unbekannt;

            // Normalizes the minimum against the target using VersionHelper.Convert(…, 0). The
            // minimum is dropped when it equals the target's converted form, or when the two
            // converted forms differ. Otherwise a minimum above the target is capped to the
            // target.
            if (this.AvenueMinVersion != null)
            {
                if (this.AvenueMinVersion == Tools.VersionHelper.Convert(this.AvenueZielVersion, 0) || Tools.VersionHelper.Convert(this.AvenueMinVersion, 0) != Tools.VersionHelper.Convert(this.AvenueZielVersion, 0))
                {
                    this.AvenueMinVersion = null;

                }
                else if (this.AvenueMinVersion > this.AvenueZielVersion)
                {
                    this.AvenueMinVersion = this.AvenueZielVersion;
                }
            }
        }

        /// <summary>
        /// The parameter names match the columns Laden reads, so saved values load back the same
        /// way; MandID and credentials are not written. Null texts become empty strings, and a null
        /// patch channel falls back to Stabil.
        /// </summary>
        public Parameter[] LadeSpeicherParameter() => new Parameter[]
            {
                new Parameter("aName", this.Bezeichnung ?? string.Empty),
                new Parameter("aDbName", this.Datenbank ?? string.Empty),
                new Parameter("aHostname_IP", this.Host ?? string.Empty),
                new Parameter("Port", this.Port),
                new Parameter("aBeschreibung", this.Beschreibung ?? string.Empty),
                new Parameter("eInterface", this.Schnittstelle.ToString()),
                new Parameter("aZephirVersion", Tools.VersionHelper.Format(this.AvenueZielVersion, true)),
                new Parameter("aClientVersion", Tools.VersionHelper.Format(this.AvenueMinVersion, true)),
                new Parameter("aUpdatePfad", this.AvenueUpdatePfad ?? string.Empty),
                new Parameter("bSperre", this.AvenueSperre),
                new Parameter("ePatchStadium", this.PatchKanal ?? Tools.PatchKanal.Stabil),
                new Parameter("aWartungsname", this.Wartungsname ?? string.Empty)
            };

        /// <summary>
        /// Builds a tab-aligned multi-line text. The minimum line appears only when there is a
        /// minimum (stored, or derived from the target via Convert(…, 0)) and it differs from the
        /// converted current version. The target is shown as "nicht gestempelt" when it is null or
        /// its Revision is 0.
        /// </summary>
        public string LadeVersionsÜbersicht(Version AktuelleAvenueVersion)
        {
            var verMsg = Sprachtools.Translate("Patch-Kanal") + $": \t{this.PatchKanal.Bezeichnung}";

            var avMinVer = this.AvenueMinVersion ?? (this.AvenueZielVersion != null ? Tools.VersionHelper.Convert(this.AvenueZielVersion, 0) : null);
             if (avMinVer != null && avMinVer != Tools.VersionHelper.Convert(AktuelleAvenueVersion, 0))
                verMsg += $"{Environment.NewLine}{Sprachtools.Translate("Minimale Version")}: \t{Tools.VersionHelper.Format(avMinVer, true)}";

            verMsg += $"{Environment.NewLine}{Sprachtools.Translate("Aktuelle Version")}: \t{  Tools.VersionHelper.Format(AktuelleAvenueVersion, true)}";
            verMsg += $"{Environment.NewLine}{Sprachtools.Translate("Ziel-Version")}: \t{  (this.AvenueZielVersion == null || this.AvenueZielVersion.Revision == 0 ? Sprachtools.Translate("nicht gestempelt") : Tools.VersionHelper.Format(this.AvenueZielVersion, true))}";
            return verMsg;
        }

        /// <summary>
        /// The multi-line form starts with "\r" and separates lines with "\r". The single-line form
        /// database@host:port is used in messages and trace output.
        /// </summary>
        public string ToStringVerbindung(bool MultiZeile = false)
        {
            if (MultiZeile)
            {
                return $"\r" +
                    $"\tServer\t\t: {this.Host}\r" +
                    $"\tPort\t\t: {this.Port}\r" +
                    $"\tInterface\t\t: {this.Schnittstelle.ToString()}\r" +
                    $"\tDatenbank\t: {this.Datenbank}";
            }
            return $"{this.Datenbank}@{this.Host}:{this.Port}";
        }

        public bool VerifiziereDatenbank(out DbConnectionRaw DbConn, bool SchließeVerbindung = true, bool ZeigeVerbindungfehlerdialog = true)
        {
            // Credentials are copied into locals because the error dialog changes them by ref. The
            // entry's own values are replaced only after an attempt succeeds.
            var Username = this.Username;
            var Passwort = this.Passwort;

            // The first failure goes straight to the dialog. Only later failures are also sent to
            // the console.
            var ersterFehler = true;
            while (true)
            {
                // Cleared at the start of every attempt so the out parameter never keeps an
                // earlier attempt's connection while a new one is being opened.
                DbConn = null;
                try
                {
                    DbConn = new DbConnectionRaw(this.Schnittstelle, this.Datenbank, this.Host, this.Port, Username, Passwort)
                    {
                        EnableExceptionsPermanent = true
                    };

                    // These system databases are not queried; their version is set to NullVersion,
                    // which still counts as verified. Package states, services and remote values
                    // keep their previous values.
                    if (this.Datenbank == "mandanten" ||
                        this.Datenbank == "mysql" ||
                        this.Datenbank == "performance_schema")
                    {
                        this.DatenbankVersion = Tools.VersionHelper.NullVersion;
                    }
                    else
                    {
                        //die bestehende Verbindung auslagern
                        var dbcTemp = DbConnection.Current.ReplaceMainConnection(DbConn);

                        //Version auslesen
                        try
                        {
                            // A missing or unparsable version becomes NullVersion. The query runs
                            // on DbConn, because it is now the main connection.
                            this.DatenbankVersion = Tools.VersionHelper.TryParse(
                                DbConnection.Current.gettext("SELECT aZephirVersion FROM mandant"), false) ?? Tools.VersionHelper.NullVersion;

                            // Above 4.2.2, package states come from global Admin registry values,
                            // which GetValueOrSet creates with defaults if absent. Older databases
                            // get fixed states with DateTime.MaxValue: language at NullVersion,
                            // forms at the database version.
                            if (this.DatenbankVersion > new Version(4, 2, 2))
                            {
                                this.SpracheStand = new PaketStand(Tools.VersionHelper.NullVersion,
                                    WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.GetValueOrSet<DateTime?>("SpracheStand", null, GlobalGroup.Admin, DateTime.MinValue) ?? DateTime.MinValue);
                                this.FormularStand = new PaketStand(
                                    Tools.VersionHelper.TryParse(WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.GetValueOrSet<string>("FormularVersion", null, GlobalGroup.Admin, Tools.VersionHelper.Format(Tools.VersionHelper.NullVersion, false)), false) ?? Tools.VersionHelper.NullVersion,
                                    WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.GetValueOrSet<DateTime?>("FormularStand", null, GlobalGroup.Admin, DateTime.MinValue) ?? DateTime.MinValue);
                            }
                            else
                            {
                                this.SpracheStand = new PaketStand(Tools.VersionHelper.NullVersion, DateTime.MaxValue);
                                this.FormularStand = new PaketStand(this.DatenbankVersion, DateTime.MaxValue);
                            }

                            // Services are loaded only from 4.2.1 upward. Older databases get an
                            // empty dictionary, so the property is not null after a successful
                            // query.
                            if (this.DatenbankVersion >= new Version(4, 2, 1))
                                this.ZephirServices = Daten.Services.ZephirService.Laden(null);
                            else
                                this.ZephirServices = new Dictionary<Tools.ZephirServiceTyp, ZephirService>();


                            //remote-daten auslesen
                            try
                            {
                                // Uses RemoteHost when it is set, else Host. Any failure in this
                                // block, or no matching row, leaves RemoteWerte null without
                                // failing the verification.
                                if (this.IstRemoteHost)
                                {
                                    var server = !string.IsNullOrEmpty(this.RemoteHost) ? this.RemoteHost : this.Host;
                                    using var dtr = DbConnection.Current.getResultReaderEx(
                                         $" SELECT * FROM mandanten.mandanten WHERE STRCMP(LOWER(TRIM(aDbName)),      '{DbTools.Escape(this.Datenbank?.Trim().ToLower())}'           ) = 0 " +
                                        $" AND   STRCMP(LOWER(TRIM(aHostname_IP)), '{DbTools.Escape(server?.Trim().ToLower())}'            ) = 0 " +
                                        $" AND   STRCMP(LOWER(TRIM(eInterface)),   '{DbTools.Escape(this.Schnittstelle.ToString().Trim().ToLower())}') = 0" +
                                        $" AND   Port = {this.Port}");
                                    this.RemoteWerte = dtr.Read()
                                        ? (Tools.VersionHelper.TryParse(dtr.GetString("aZephirVersion"), true), Tools.VersionHelper.TryParse(dtr.GetString("aClientVersion"), true), EnumWrapper.GetByID<Tools.PatchKanal>(dtr.GetInt32("ePatchStadium")) ?? Tools.PatchKanal.Stabil)
                                        : default((Version, Version, Tools.PatchKanal)?);
                                }
                                else
                                {
                                    this.RemoteWerte = default;
                                }
                            }
                            catch
                            {
                                this.RemoteWerte = default;
                            }

                        }
                        catch (Exception ex1)
                        {
                            // Every other read failure is wrapped with the message and reaches the
                            // outer catch, which closes the connection and shows the dialog. The
                            // finally block still restores the previous main connection.
                            throw new Exception("Auslesen von Daten aus der Datenbank fehlgeschlagen da invalide Datenstruktur. " + ex1.Message, ex1);
                        }
                        finally
                        {
                            //verbindung wiederherstellen
                            DbConnection.Current.ReplaceMainConnection(dbcTemp);
                        }
                    }

                    // Credentials changed in the dialog are adopted here and the entry is marked
                    // modified so the caller knows to save it.
                    if (Username != this.Username || Passwort != this.Passwort)
                    {
                        this.Modifiziert = true;
                        this.Username = Username;
                        this.Passwort = Passwort;
                    }
#pragma warning disable CA1303 // Literale als lokalisierte Parameter übergeben
                    System.Diagnostics.Trace.WriteLine("Verifizierung erfolgreich: " + this.ToStringVerbindung(false) + " -> " + this.DatenbankVersion + " / " + (this.AvenueZielVersion != null ? Tools.VersionHelper.Format(this.AvenueZielVersion, true) : null));
#pragma warning restore CA1303 // Literale als lokalisierte Parameter übergeben
                    // When SchließeVerbindung is false the caller receives the open connection and
                    // must close it. Errors while closing are ignored.
                    if (SchließeVerbindung)
                        try
                        {
                            DbConn?.Close();
                        }
                        catch { }

                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        DbConn?.Close();
                    }
                    catch { }

                    // All verification results are cleared, so DatenbankVerifiziert turns false
                    // and no stale data from an earlier success remains.
                    this.DatenbankVersion = null;
                    this.ZephirServices = null;
                    this.FormularStand = null;
                    this.SpracheStand = null;
                    this.RemoteWerte = null;
                    if (!ersterFehler)
                        VerweisManager.SendeNachricht("Verbindung fehlgeschlagen\n\n" + ex.Message, null, null, null, null, Daten.MessageOutput.Konsole);
                    ersterFehler = false;
                    var datenbank = this.Datenbank;
                    var host = this.Host;
                    var port = this.Port;
                    // Returns false when the dialog is disabled or dismissed. Otherwise the loop
                    // retries with the credentials the dialog may have changed.
                    if (!ZeigeVerbindungfehlerdialog || !VerweisManager.Instanz.ShowVerbindungsFehlerDialog(ex, "", ref host, ref port, ref Username, ref Passwort, ref datenbank, false, false, true))
                    {
                        return false;
                    }
                }
            }
        }

    


        /// <summary>
        /// Pairs a package version with a timestamp; the operators order by version first, then by
        /// time.
        /// </summary>
        public struct PaketStand
        {
            public PaketStand(Version Version, DateTime Zeitpunkt)
            {
                this.Version = Version;
                this.Zeitpunkt = Zeitpunkt;
            }

            public Version Version { get; set; }
            public DateTime Zeitpunkt { get; set; }

            /// <summary>
            /// With NullVersion only the date is printed, otherwise "version/date"; both use the
            /// invariant yyyy-MM-dd format.
            /// </summary>
            public override string ToString()
            {
                return this.Version == Tools.VersionHelper.NullVersion
                    ? this.Zeitpunkt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                    : $"{Tools.VersionHelper.Format(this.Version, false)}/{this.Zeitpunkt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}";
            }

            /// <summary>
            /// Version 2.0 is greater than 1.9 whatever the dates; for equal versions the later
            /// Zeitpunkt wins. The same logic with reversed comparisons defines "&lt;".
            /// </summary>
            public static bool operator >(PaketStand A, PaketStand B) => A.Version > B.Version || (A.Version == B.Version && A.Zeitpunkt > B.Zeitpunkt);
            public static bool operator <(PaketStand A, PaketStand B) => A.Version < B.Version || (A.Version == B.Version && A.Zeitpunkt < B.Zeitpunkt);
            /// <summary>
            /// Null entries count as (NullVersion, DateTime.MinValue) before the values are sorted
            /// by version, then time, and the first is returned. An empty sequence yields
            /// default(PaketStand).
            /// </summary>
            public static PaketStand Min(IEnumerable<PaketStand?> Werte) => Werte.Select(s => s ?? new PaketStand(Tools.VersionHelper.NullVersion, DateTime.MinValue)).OrderBy(o => o.Version).ThenBy(o => o.Zeitpunkt).FirstOrDefault();
        }
    }
}
