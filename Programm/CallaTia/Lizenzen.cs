using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Xml.Linq;
using Aladdin.HASP;
using CallaTia.Basis;
using CallaTia.Interfaces;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using Microsoft.Win32;
using WindowsControlLibrary.Mandanten;

namespace CallaTia
{
    /// <summary>
    /// Die Lizenzverwaltung über den Dongle. Jede Lizenz ist ein Feature des Dongles; eine geöffnete
    /// <see cref="Lizenz"/> ist eine Sitzung darauf und belegt einen Platz. Die Anzahl der Lizenzen je
    /// Feature liest <see cref="Pre_Init"/>/<see cref="DecryptLizenzDaten"/>/<see cref="Post_Init"/>
    /// einmal aus dem Dongle. Ohne Dongle gibt es keine Lizenz.
    /// </summary>
    public static class Lizenzen
    {
        /// <summary>Einstellung (HKCU\SOFTWARE\Valnefen\ZEPHIR) mit dem Hersteller-Code für die Anmeldung am Dongle.</summary>
        public const string RK_VENDORCODE = "DongleVendorCode";
        private const string RK_BASE = @"SOFTWARE\Valnefen\ZEPHIR";

        /// <summary>Features ab dieser Nummer sind die erweiterten Merkmale (<see cref="CheckExtendedFeature(int)"/>).</summary>
        private const uint ErweiterteMerkmale = 0xF000;

        /// <summary>Hersteller-ID der Demo-Dongles der Dongle-Schnittstelle.</summary>
        private const string DemoVendorID = "37515";

        /// <summary>Wie lange eine geschlossene Lizenz ihren Platz noch hält (Zeitsperre).</summary>
        private static readonly TimeSpan Zeitsperre = TimeSpan.FromMinutes(5);

        internal const string SitzungsFormat = "<haspformat root=\"hasp_info\"><hasp><attribute name=\"id\"/></hasp></haspformat>";
        private const string LizenzFormat = "<haspformat root=\"hasp_info\"><hasp><attribute name=\"id\"/><vendor><attribute name=\"id\"/></vendor>" +
                                            "<feature><attribute name=\"id\"/><attribute name=\"maxlogins\"/><attribute name=\"exp_date\"/></feature></hasp></haspformat>";

        private static readonly object sperre = new object();
        private static readonly List<Lizenz> offen = new List<Lizenz>();
        private static readonly List<(Lizenz Lizenz, DateTime Geschlossen)> gehalten = new List<(Lizenz, DateTime)>();

        /// <summary>Die Anzahl der Lizenzen je Feature-Nummer (null: noch nicht gelesen).</summary>
        private static Dictionary<uint, int> lizenzDaten;
        private static DateTime endDatum = DateTime.MinValue;
        private static string globalLastError = string.Empty;
        private static string lastError = string.Empty;
        private static bool? demoDongle;
        private static IUser user;
        private static string userCultureName;
        private static uint keyServerPort;
        private static DbConnectionRaw dbcMandanten_;

        /// <summary>Ein Benutzer, der gerade eine Lizenz hält.</summary>
        public class AktiverUser
        {
            public int UserID { get; set; }

            public string UserName { get; set; }

            /// <summary>Der Rechner, an dem der Benutzer angemeldet ist.</summary>
            public string Machine { get; set; }

            /// <summary>Das Windows-Konto auf diesem Rechner.</summary>
            public string WindowsUser { get; set; }
        }

        #region Status

        /// <summary>Das Ergebnis der letzten Anfrage an den Dongle.</summary>
        public static LizenzStatus HASP_LicenseStatus { get; private set; } = LizenzStatus.NotInitialized;

        /// <summary>Das Ergebnis des letzten <see cref="OpenLicense"/>.</summary>
        public static LizenzStatus LastError { get; private set; } = LizenzStatus.NotInitialized;

        /// <summary>Der Rechner mit dem Dongle (aus <see cref="InitConnection"/>).</summary>
        public static string KeyServer { get; private set; }

        /// <summary>Die Nummer des Dongles (nach <see cref="Get_LizenzNr"/>).</summary>
        public static string LizenzNr { get; private set; }

        /// <summary>Die Lizenzdaten wurden gelesen und sind ohne Fehler.</summary>
        internal static bool LizenzdatenGültig => lizenzDaten != null && string.IsNullOrEmpty(globalLastError);

        /// <summary>Ohne Lizenz für die Finanzbuchhaltung WWI werden die WaWi-Buchungen umgesetzt.</summary>
        internal static bool WaWiUmsetzen { get; private set; }

        /// <summary>Der Hersteller-Code aus der Einstellung (leer, wenn keiner hinterlegt ist).</summary>
        internal static string VendorCode
        {
            get
            {
                using (var k = Registry.CurrentUser.OpenSubKey(RK_BASE))
                    return k?.GetValue(RK_VENDORCODE) as string ?? string.Empty;
            }
        }

        /// <summary>Merkt das Ergebnis einer Anfrage an den Dongle.</summary>
        internal static LizenzStatus Merke(HaspStatus Status)
        {
            switch (Status)
            {
                case HaspStatus.StatusOk: HASP_LicenseStatus = LizenzStatus.OK; break;
                case HaspStatus.HaspNotFound:
                case HaspStatus.FeatureNotFound: HASP_LicenseStatus = LizenzStatus.NotFound; break;
                case HaspStatus.TooManyUsers: HASP_LicenseStatus = LizenzStatus.NoFreeLicense; break;
                case HaspStatus.FeatureExpired: HASP_LicenseStatus = LizenzStatus.TRIALEXPIRED; break;
                case HaspStatus.AccessDenied: HASP_LicenseStatus = LizenzStatus.BLOCKED; break;
                default: HASP_LicenseStatus = LizenzStatus.Error; break;
            }
            return HASP_LicenseStatus;
        }

        /// <summary>Der letzte Fehler der Lizenzdaten, als Code für Meldungen.</summary>
        public static string Get_GlobalLastError() => globalLastError;

        /// <summary>Der Fehler der letzten Anfrage der Lizenzprogrammierung ("ZP-&lt;n&gt;-&lt;Code&gt;"), leer ohne Fehler.</summary>
        public static string Get_LastError() => lastError;

        /// <summary>Merkt das Ergebnis einer Anfrage der Lizenzprogrammierung; true bei einem Fehler.</summary>
        private static bool Fehler(HaspStatus Status)
        {
            LizenzStatus s = Merke(Status);
            lastError = s == LizenzStatus.OK ? string.Empty : $"ZP-{(int)s}-{LicenseStatusHelper.GetStatusCode(s)}";
            return s != LizenzStatus.OK;
        }

        /// <summary>Das Ende der Testzeit bzw. der Lizenz (DateTime.MinValue ohne Ablaufdatum).</summary>
        public static DateTime Get_EndDate() => endDatum;

        #endregion

        #region Verbindung und Start

        /// <summary>
        /// Merkt die Verbindung des Benutzers; der Dongle wird am Server der Datenbank gesucht.
        /// </summary>
        public static void InitConnection(DB_INTERFACE Interface, string Server, uint Port)
        {
            if (KeyServer != Server || keyServerPort != Port)
                dbcMandanten_ = null;
            KeyServer = Server;
            keyServerPort = Port;
        }

        /// <summary>
        /// Die Verbindung zur zentralen Datenbank "mandanten" am Server aus <see cref="InitConnection"/>;
        /// dort stehen die belegten Lizenzen (aktive_lizenzen_v4).
        /// </summary>
        public static DbConnectionRaw dbcMandanten
        {
            get
            {
                if (dbcMandanten_ == null)
                {
                    (string benutzer, string kennwort) = ZugangsDaten.Reticulum();
                    dbcMandanten_ = new DbConnectionRaw("mandanten", KeyServer, keyServerPort, benutzer, kennwort);
                }
                return dbcMandanten_;
            }
        }

        /// <summary>
        /// SQL-Bedingung für die belegten Lizenzen, deren Sitzung noch lebt (das Alive-Signal kommt
        /// jede Minute; nach drei verpassten gilt die Lizenz als frei).
        /// </summary>
        public static string AliveCondition(DbConnectionRaw Verbindung) => "dateAlive > NOW() - INTERVAL 3 MINUTE";

        /// <summary>Die Benutzer, die in der Mandanten-Datenbank gerade eine Lizenz halten.</summary>
        public static List<AktiverUser> GetAktiveUsers(string Datenbank, DbConnectionRaw Verbindung = null)
        {
            var liste = new List<AktiverUser>();
            using (DataReaderEx r = (Verbindung ?? dbcMandanten).getResultReaderEx(
                "SELECT DISTINCT UserID, aBenutzer, aRechner, aWindowsUser FROM mandanten.aktive_lizenzen_v4 WHERE aDatenbank = @db AND " + AliveCondition(Verbindung),
                new Parameter("db", Datenbank)))
            {
                while (r.Read())
                    liste.Add(new AktiverUser { UserID = r.GetInt32("UserID"), UserName = r.GetString("aBenutzer"), Machine = r.GetString("aRechner"), WindowsUser = r.GetString("aWindowsUser") });
            }
            return liste;
        }

        /// <summary>Das letzte Alive-Signal der Verbindung des Benutzers (null ohne belegte Lizenz).</summary>
        public static DateTime? GetConnAliveTS(int ConnID, int UserID)
            => AliveZeit("ConnID = @wert", ConnID, UserID);

        /// <summary>Das letzte Alive-Signal des Benutzers in der Mandanten-Datenbank.</summary>
        public static DateTime? GetConnAliveTS(string Datenbank, int UserID)
            => AliveZeit("aDatenbank = @wert", Datenbank, UserID);

        private static DateTime? AliveZeit(string Bedingung, object Wert, int UserID)
        {
            object t = dbcMandanten.getScalar("SELECT MAX(dateAlive) FROM mandanten.aktive_lizenzen_v4 WHERE " + Bedingung + " AND UserID = @user",
                new Parameter("wert", Wert), new Parameter("user", UserID));
            return t == null || t is DBNull ? (DateTime?)null : Convert.ToDateTime(t);
        }

        /// <summary>Trägt die geöffnete Lizenz als belegt ein (mit Benutzer, Verbindung und Sprache).</summary>
        private static int Belege(LizenzTyp Typ)
        {
            if (user == null)
                return 0;
            return new DbConnection(dbcMandanten).InsertValues_ID("mandanten.aktive_lizenzen_v4",
                new Parameter("aStation", StationKey), new Parameter("aBenutzer", user.Username),
                new Parameter("aRechner", Environment.MachineName), new Parameter("aWindowsUser", Environment.UserName),
                new Parameter("UserID", user.ID), new Parameter("ConnID", user.VerbindungsID),
                new Parameter("aDatenbank", user.Datenbankverbindung?.Database), new Parameter("LizenzCode", (int)GetFeatureID(Typ)),
                new Parameter("aSprache", userCultureName ?? string.Empty),
                new Parameter("dateAngemeldet", DateTime.Now), new Parameter("dateAlive", DateTime.Now));
        }

        /// <summary>Meldet, dass die belegte Lizenz noch lebt.</summary>
        internal static void Lebt(Lizenz Lizenz)
        {
            if (Lizenz.BelegungsID != 0)
                dbcMandanten.nonquery("UPDATE mandanten.aktive_lizenzen_v4 SET dateAlive = NOW() WHERE ID = @id", new Parameter("id", Lizenz.BelegungsID));
        }

        private static void Freigeben(Lizenz Lizenz)
        {
            Merke(Lizenz.Sitzung.Logout());
            if (Lizenz.BelegungsID != 0)
                dbcMandanten.nonquery("DELETE FROM mandanten.aktive_lizenzen_v4 WHERE ID = @id", new Parameter("id", Lizenz.BelegungsID));
        }

        /// <summary>Der angemeldete Benutzer, für den Lizenzen geöffnet werden.</summary>
        public static void InitUser(IUser User)
        {
            user = User;
        }

        /// <summary>Die Sprache der Meldungen der Lizenzverwaltung.</summary>
        public static void SetUserCultureName(string CultureName)
        {
            userCultureName = CultureName;
        }

        /// <summary>
        /// Kennung dieses Arbeitsplatzes (Rechner und Domäne), mit der die Verbindungen eines Rechners
        /// wiedererkannt werden.
        /// </summary>
        public static string StationKey
        {
            get
            {
                using (var sha = SHA256.Create())
                {
                    // Als positive Zahl, wie sie in dbverbindungen.UID steht.
                    byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserDomainName + "\\" + Environment.MachineName));
                    return (BitConverter.ToInt32(h, 0) & int.MaxValue).ToString();
                }
            }
        }

        /// <summary>Der Bereich, in dem der Dongle gesucht wird (der Rechner aus <see cref="InitConnection"/>).</summary>
        private static string Bereich => string.IsNullOrEmpty(KeyServer) ? null
            : $"<haspscope><license_manager hostname=\"{SecurityElement.Escape(KeyServer)}\"/></haspscope>";

        /// <summary>
        /// Erster Schritt beim Start: meldet sich am Grund-Feature des Dongles an. Liefert die Sitzung,
        /// ohne Dongle null.
        /// </summary>
        public static object Pre_Init()
        {
            Hasp sitzung = new Hasp(HaspFeature.FromFeature(0));
            if (Merke(sitzung.Login(VendorCode, Bereich)) != LizenzStatus.OK)
                return null;
            return sitzung;
        }

        /// <summary>
        /// Zweiter Schritt: lässt den Dongle die Lizenzdaten der Sitzung liefern (er entschlüsselt sie
        /// selbst); ohne Sitzung null.
        /// </summary>
        public static object DecryptLizenzDaten(object Sitzung)
        {
            if (!(Sitzung is Hasp hasp))
                return null;

            string info = null;
            HaspStatus status = hasp.GetSessionInfo(LizenzFormat, ref info);
            hasp.Logout();
            return Merke(status) == LizenzStatus.OK ? info : null;
        }

        /// <summary>
        /// Dritter Schritt: übernimmt die Lizenzdaten (Anzahl je Feature, Ablaufdatum). Ohne Daten
        /// gibt es keine Lizenz und <see cref="Get_GlobalLastError"/> nennt den Grund.
        /// </summary>
        public static void Post_Init(object LizenzDaten)
        {
            lock (sperre)
            {
                var daten = new Dictionary<uint, int>();
                endDatum = DateTime.MinValue;
                globalLastError = string.Empty;

                if (!(LizenzDaten is string xml))
                {
                    LizenzStatus s = HASP_LicenseStatus == LizenzStatus.OK ? LizenzStatus.Error : HASP_LicenseStatus;
                    globalLastError = $"ZP-{(int)s}-{LicenseStatusHelper.GetStatusCode(s)}";
                }
                else
                {
                    try
                    {
                        foreach (XElement f in XDocument.Parse(xml).Descendants("feature"))
                        {
                            uint id = (uint)f.Attribute("id");
                            string max = (string)f.Attribute("maxlogins");
                            daten[id] = max == "unlimited" ? int.MaxValue : int.TryParse(max, out int n) ? n : 0;

                            if (id == 0 && long.TryParse((string)f.Attribute("exp_date"), out long sek) && sek > 0)
                                endDatum = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(sek).ToLocalTime();
                        }
                    }
                    catch (Exception ex)
                    {
                        daten.Clear();
                        globalLastError = "<2> " + ex.Message;
                    }
                }
                lizenzDaten = daten;
            }
        }

        /// <summary>Liest die Lizenzdaten, falls noch nicht geschehen.</summary>
        private static Dictionary<uint, int> Daten
        {
            get
            {
                if (lizenzDaten == null)
                    Post_Init(DecryptLizenzDaten(Pre_Init()));
                return lizenzDaten;
            }
        }

        /// <summary>Die Tabelle mandanten.seckeytable_v4 ist vorhanden.</summary>
        public static bool Check_SecKeyTable_V4()
        {
            object n = DbConnection.Current.getScalar(
                "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @tabelle",
                new Parameter("schema", "mandanten"), new Parameter("tabelle", "seckeytable_v4"));
            return Convert.ToInt32(n) > 0;
        }

        /// <summary>Ohne Lizenz für die Finanzbuchhaltung WWI (true) werden die WaWi-Buchungen umgesetzt.</summary>
        public static void ConvertWaWi(bool Umsetzen)
        {
            WaWiUmsetzen = Umsetzen;
        }

        #endregion

        #region Lizenzen zählen

        /// <summary>
        /// Die Feature-Nummer des Lizenztyps auf dem Dongle: die unteren 16 Bit des Werts (0 ist das
        /// Grund-Feature).
        /// </summary>
        public static uint GetFeatureID(LizenzTyp Typ)
        {
            switch (Typ)
            {
                case LizenzTyp.Undefined:
                case LizenzTyp.All:
                case LizenzTyp.NullLizenz:
                    return 0;
                default:
                    return (uint)Typ & 0xFFFF;
            }
        }

        /// <summary>Wie viele Lizenzen des Typs der Dongle hält (0 ohne Dongle).</summary>
        public static int GetLicenseCount(LizenzTyp Typ) => Anzahl(GetFeatureID(Typ));

        /// <summary>Wie viele Lizenzen des Features der Dongle der geöffneten Lizenz hält.</summary>
        public static int Get_LicCount(Lizenz Lizenz, uint FeatureID) => Lizenz == null ? 0 : Anzahl(FeatureID);

        private static int Anzahl(uint FeatureID)
        {
            lock (sperre)
                return Daten.TryGetValue(FeatureID, out int n) ? n : 0;
        }

        /// <summary>Das erweiterte Merkmal Nr ist lizenziert.</summary>
        public static bool CheckExtendedFeature(int Nr) => Nr >= 0 && Nr < 0x0FC0 && Anzahl(ErweiterteMerkmale + (uint)Nr) > 0;

        public static bool CheckExtendedFeature(Lizenzmodul Modul) => CheckExtendedFeature((int)Modul);

        /// <summary>Der Name des Lizenztyps in der Sprache des Benutzers.</summary>
        public static string Lizenzbezeichnung_übersetzen(LizenzTyp Typ) => Sprachtools2.Translate(FeatureNames.GetFriendlyName(Typ));

        /// <summary>Der Dongle ist ein Demo-Dongle (Hersteller-ID der Demo-Schlüssel).</summary>
        public static bool IsDemoDongle
        {
            get
            {
                if (demoDongle == null)
                {
                    string info = null;
                    if (Merke(Hasp.GetInfo(Bereich ?? "<haspscope/>", LizenzFormat, VendorCode, ref info)) != LizenzStatus.OK)
                        return false;
                    demoDongle = XDocument.Parse(info).Descendants("vendor").Any(v => (string)v.Attribute("id") == DemoVendorID);
                }
                return demoDongle.Value;
            }
        }

        /// <summary>Andere Schreibweise von <see cref="IsDemoDongle"/>.</summary>
        public static bool IsZephirDemoDongle => IsDemoDongle;

        /// <summary>Andere Schreibweise von <see cref="IsDemoDongle"/>.</summary>
        public static bool IsFenvitoDemoDongle => IsDemoDongle;

        /// <summary>Liest die Nummer des Dongles der geöffneten Lizenz (auch in <see cref="LizenzNr"/>).</summary>
        public static string Get_LizenzNr(Lizenz Lizenz)
        {
            string info = null;
            if (Lizenz != null && Merke(Lizenz.Sitzung.GetSessionInfo(SitzungsFormat, ref info)) == LizenzStatus.OK)
                LizenzNr = (string)XDocument.Parse(info).Descendants("hasp").FirstOrDefault()?.Attribute("id");
            return LizenzNr;
        }

        #endregion

        #region Lizenzprogrammierung

        private const string UpdateFormat = "<haspformat format=\"updateinfo\"/>";

        /// <summary>
        /// Die Lizenzanforderung (C2V) des Dongles, die an den Lieferanten geht: über die Sitzung der Lizenz,
        /// ohne Lizenz vom Dongle am Lizenzserver. Ohne Dongle null; den Grund nennt <see cref="Get_LastError"/>.
        /// </summary>
        public static string Get_C2V(Lizenz Lizenz)
        {
            string c2v = null;
            HaspStatus status = Lizenz != null ? Lizenz.Sitzung.GetSessionInfo(UpdateFormat, ref c2v)
                : Hasp.GetInfo(Bereich ?? "<haspscope/>", UpdateFormat, VendorCode, ref c2v);
            return Fehler(status) ? null : c2v;
        }

        /// <summary>
        /// Programmiert eine Lizenzdatei (*.lizenz.xml, die Antwort des Lieferanten auf die Anforderung) in
        /// den Dongle; der Dongle prüft sie selbst. Danach werden die Lizenzdaten neu gelesen. Ohne Erfolg
        /// false; den Grund nennt <see cref="Get_LastError"/>.
        /// </summary>
        public static bool ProgramLicenseFile(Lizenz Lizenz, string Datei)
        {
            string quittung = null;
            if (Fehler(Hasp.Update(File.ReadAllText(Datei), ref quittung)))
                return false;

            lock (sperre)
                lizenzDaten = null;
            demoDongle = null;
            if (Lizenz != null)
                Get_LizenzNr(Lizenz);
            return true;
        }

        /// <summary>
        /// Schreibt die vom Dongle gemeldeten Lizenzen (Feature-Wert → Anzahl) in die Datenbank
        /// (mandanten.seckeytable_v4), vom Dongle verschlüsselt. Ohne Dongle eine Ausnahme mit dem Grund.
        /// </summary>
        public static void UpdateLicenseDB(SortedList Lizenzliste)
        {
            var xml = new XElement("lizenzen");
            foreach (DictionaryEntry e in Lizenzliste)
                xml.Add(new XElement("feature", new XAttribute("id", e.Key), new XAttribute("anzahl", e.Value)));
            byte[] daten = Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting));

            Hasp sitzung = new Hasp(HaspFeature.FromFeature(0));
            bool fehler = Fehler(sitzung.Login(VendorCode, Bereich)) || Fehler(sitzung.Encrypt(daten));
            sitzung.Logout();
            if (fehler)
                throw new ApplicationException(lastError);

            dbcMandanten.nonquery("DELETE FROM mandanten.seckeytable_v4");
            new DbConnection(dbcMandanten).InsertValues_ID("mandanten.seckeytable_v4", new Parameter("blobKey", daten));
        }

        #endregion

        #region Öffnen und Schließen

        /// <summary>
        /// Öffnet eine Lizenz des Typs (belegt einen Platz). Ohne Dongle oder freie Lizenz null;
        /// der Grund steht in <see cref="LastError"/>.
        /// </summary>
        public static Lizenz OpenLicense(LizenzTyp Typ)
        {
            lock (sperre)
            {
                Aufräumen(false);

                // Eine gerade geschlossene Lizenz des Typs hält ihren Platz noch.
                int i = gehalten.FindIndex(g => g.Lizenz.Typ == Typ);
                if (i >= 0)
                {
                    Lizenz wieder = gehalten[i].Lizenz;
                    gehalten.RemoveAt(i);
                    offen.Add(wieder);
                    LastError = LizenzStatus.OK;
                    return wieder;
                }

                Hasp sitzung = new Hasp(HaspFeature.FromFeature((int)GetFeatureID(Typ)));
                LastError = Merke(sitzung.Login(VendorCode, Bereich));
                if (LastError != LizenzStatus.OK)
                    return null;

                Lizenz lizenz = new Lizenz(Typ, sitzung, KeyServer) { BelegungsID = Belege(Typ) };
                offen.Add(lizenz);
                Trace.WriteLine($"Lizenz {Typ} geöffnet ({user?.Username})");
                return lizenz;
            }
        }

        /// <summary>
        /// Schließt die Lizenz; mit Zeitsperre hält sie ihren Platz noch einige Minuten, damit ein
        /// erneutes Öffnen ihn nicht verliert.
        /// </summary>
        public static void CloseLicense(Lizenz Lizenz, bool MitZeitsperre = true)
        {
            if (Lizenz == null)
                return;

            lock (sperre)
            {
                offen.Remove(Lizenz);
                if (MitZeitsperre)
                    gehalten.Add((Lizenz, DateTime.Now));
                else
                    Freigeben(Lizenz);
                Aufräumen(false);
            }
        }

        /// <summary>Gibt die gehaltenen Plätze des Typs sofort frei.</summary>
        public static void RemoveTimeLock(LizenzTyp Typ)
        {
            lock (sperre)
            {
                foreach (var g in gehalten.Where(g => g.Lizenz.Typ == Typ).ToList())
                {
                    gehalten.Remove(g);
                    Freigeben(g.Lizenz);
                }
            }
        }

        /// <summary>
        /// Gibt alle Lizenzen frei (beim Beenden); mit CloseConnection vergisst sie auch Verbindung,
        /// Benutzer und Lizenzdaten.
        /// </summary>
        public static void Free(bool CloseConnection)
        {
            lock (sperre)
            {
                Aufräumen(true);
                foreach (Lizenz l in offen)
                    Freigeben(l);
                offen.Clear();

                if (CloseConnection)
                {
                    KeyServer = null;
                    user = null;
                    dbcMandanten_ = null;
                    lizenzDaten = null;
                    demoDongle = null;
                }
            }
        }

        /// <summary>Meldet gehaltene Lizenzen ab, deren Zeitsperre abgelaufen ist (mit Alle: alle).</summary>
        private static void Aufräumen(bool Alle)
        {
            foreach (var g in gehalten.Where(g => Alle || DateTime.Now - g.Geschlossen > Zeitsperre).ToList())
            {
                gehalten.Remove(g);
                Freigeben(g.Lizenz);
            }
        }

        #endregion
    }
}
