/*
 * Opens the basic license for a logged-in user and keeps it alive. OpenInitLizenz runs the static
 * one-time setup of the license layer. Init then registers one user and database connection with
 * Lizenzen and opens the license of type Undefined, trying up to three times. It reports blocked
 * or failed checks and, when needed, opens the Terminal license as BasisLizenz. Finally it starts
 * a timer that pings NullLizenz once a minute until Dispose stops it.
 */
using System;
using System.Threading;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using CallaTia.Benutzerverwaltung;
using CallaTia.Interfaces;
using CallaTia.Basis;
using Daten;

namespace CallaTia
{
    public class MainLizenz : IDisposable
    {
        /// <summary>
        /// Keep-alive timer created at the end of Init; it stays null until then, which Dispose
        /// allows for.
        /// </summary>
        private Timer alive;
        /// <summary>
        /// Counts timer ticks; the first three pings pass true, later ones false.
        /// </summary>
        private int alive_cnt;

        public Lizenz BasisLizenz { get; private set; }
        public Lizenz NullLizenz { get; private set; }

        public MainLizenz(User User)
        {
            user = User;
        }
        /// <summary>
        /// Set only after a successful run, so a failed setup is retried on the next call, while
        /// any call after a success returns at once.
        /// </summary>
        private static bool initLizenzOpened = false;
        public static void OpenInitLizenz()
        {
            OpenInitLizenzEx();
        }
        public static void OpenInitLizenzEx()
        {
            if (initLizenzOpened)
                return;
            try
            {
                // The steps must run in this order: Pre_Init's result is decrypted and the
                // decrypted data passed to Post_Init.
                object se = Lizenzen.Pre_Init();
                object soe = Lizenzen.DecryptLizenzDaten(se);
                Lizenzen.Post_Init(soe);
                // Opening the All license only proves the license layer is reachable; the license
                // is reset and closed right away.
                Lizenz li = Lizenzen.OpenLicense(LizenzTyp.All);
                if (li == null)
                {
                    LizenzStatus errnr = Lizenzen.HASP_LicenseStatus;
                    // The code reads ZP-, then the numeric status, then the helper's status code.
                    throw new ApplicationException("Fehler!\n\n" +
                    "Kein Zugriff auf Lizenzverwaltung möglich!" +
                    string.Format("{0}(Code: ZP-{1}-{2})", Environment.NewLine, (int)errnr, LicenseStatusHelper.GetStatusCode(errnr)));
                }
                li.ResetInit();
                Lizenzen.CloseLicense(li);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                throw;
            }
            initLizenzOpened = true;
        }

        public void Dispose()
        {
            alive?.Dispose();
        }

        readonly User user;

        public void Init(bool Demo, out bool CheckFailed)
        {
            CheckFailed = false;
            // Only for the default admin user: when Check_SecKeyTable_V4 fails, seckeytable_v4 is
            // created as a copy of seckeytable and made readable for the 'client' account.
            if (user.DefaultAdminUser)
            {
                if (!Lizenzen.Check_SecKeyTable_V4())
                {
                    DbConnection db = DbConnection.Current;
                    try
                    {
                        // Makes the statements throw so failures reach the catch block; finally
                        // switches this off again on every path.
                        db.EnableExceptionsPermanent = true;
                        db.nonquery("CREATE TABLE mandanten.seckeytable_v4 SELECT * FROM mandanten.seckeytable");
                        db.nonquery("GRANT SELECT ON mandanten.seckeytable_v4 TO 'client'@'%'");
                        db.nonquery("FLUSH PRIVILEGES");
                    }
                    catch (Exception ex)
                    {
                        VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, Daten.MessageOutput.SysLog);
                        // The failure is logged to the system log and the user is asked to sign in
                        // once as 'boss'; Init then continues.
                        VerweisManager.SendeNachricht(Sprachtools.Translate(
                        "{0}!\n\n" +
                        "Melden Sie sich bitte einmalig mit dem Benutzernamen 'boss' an,\n" +
                        "um den Zugriff auf Spezialberichte wieder freizuschalten.", Sprachtools.S_Achtung), Sprachtools.Translate("Spezialberichte"));
                    }
                    finally
                    {
                        db.EnableExceptionsPermanent = false;
                    }

                }
            }

            IUser User = new User2(user.Datenbankverbindung, user.Username, user.ID, user.VerbindungsID, user.LoginTime,
                WindowsControlLibrary.Mandanten.Mandant.Current, user.IP, user.Host);
            Lizenzen.InitUser(User);
            // Up to three attempts to open the Undefined license, 500 ms apart. A BLOCKED status,
            // or an expired trial in demo mode, ends the loop at once. Three plain failures cost 3
            // × 500 = 1500 ms, since the pause follows every failed attempt including the last.
            for (int x = 0; x < 3; ++x)
            {
                DbConnection con = User.Datenbankverbindung;
                Lizenzen.InitConnection(con.Interface, con.Server, con.Port);
                NullLizenz = Lizenzen.OpenLicense(LizenzTyp.Undefined);
                if (NullLizenz != null)
                {
                    Lizenzen.Get_LizenzNr(NullLizenz);
                    // ConvertWaWi receives true when the Finanzbuchhaltung_WWI feature has a count
                    // of zero.
                    Lizenzen.ConvertWaWi(Lizenzen.Get_LicCount(NullLizenz, Lizenzen.GetFeatureID(LizenzTyp.Finanzbuchhaltung_WWI)) == 0);
                    break;
                }
                if (Lizenzen.HASP_LicenseStatus == LizenzStatus.BLOCKED || (Demo && Lizenzen.HASP_LicenseStatus == LizenzStatus.TRIALEXPIRED))
                    break;
                Thread.Sleep(500);
            }
            // Demo mode reports either an expired trial with its end date or a missing dongle.
            // Normal mode reports the status code and, for BLOCKED, that the tenant is in
            // maintenance mode.
            if (NullLizenz == null)
            {
                if (Demo)
                {
                    String msg;
                    if (Lizenzen.LastError == LizenzStatus.TRIALEXPIRED)
                        msg = Sprachtools.Translate("Die Testzeit ist am {0} abgelaufen.\r" +
                        "Bitte kontaktieren Sie ihren Händler.", Lizenzen.Get_EndDate().ToShortDateString()) + "\r\r" +
                        Sprachtools.Translate("Das Programm wird nun beendet.");
                    else
                        msg = Sprachtools.Translate("Kein Zugriff auf Lizenzverwaltung möglich!\r\r" +
                            "Bitte prüfen Sie, ob der lila Lizenzschutzschlüssel (Dongle)\r" +
                            "am USB-Anschluß steckt und ob der Schlüssel auch leuchtet.");
                    throw new Exception(msg);
                }
                else
                {
                    LizenzStatus errnr = Lizenzen.HASP_LicenseStatus;
                    throw new Exception(
                        Sprachtools.Translate("Kein Zugriff auf die Lizenzverwaltung möglich (Code: ZP-{0}-{1})!\r\r",
                        (int)errnr, LicenseStatusHelper.GetStatusCode(errnr)) + (errnr == LizenzStatus.BLOCKED
                        ? Sprachtools.Translate("Der Mandant befindet sich zur Zeit im Wartungsmodus.")
                        : Sprachtools.Translate("Vielleicht ist das Netzwerk oder der Server kurzzeitig überlastet\r" +
                        "bitte versuchen Sie es nach einer kurzen Pause noch einmal.")));
                }
            }
            // A failed check is shown as a warning and sets CheckFailed, but Init goes on to open
            // the base license.
            if (NullLizenz.CheckExtendedFeature(-1) == false)
            {
                String errmsgs, errtitle;
                String errmsg = NullLizenz.GetGlobalLastErrorString;
                // Tagged messages start with a tag such as "<5>". Remove(0, 4) drops the tag and
                // one following character, so "<5> Text" becomes "Text". Tag 1 means the versioned
                // license file, named from the major and minor version, was not found; tags 5 and
                // 9 mean an expired maintenance contract.
                if (errmsg.StartsWith("<"))
                {
                    String rmsg = errmsg.Remove(0, 4).Trim() + "\r";
                    if (errmsg.StartsWith("<1>"))
                    {
                        System.Version ver = Tools.CurrentAnwendung.Version;
                        errtitle = Sprachtools.Translate("Lizenzdatei nicht gefunden");
                        errmsgs = Sprachtools.Translate("Die Datei 'FENVITO-Avenue V{0}-{1}.xml' konnte nicht gefunden werden.", ver.Major, ver.Minor);
                    }
                    else if (errmsg.StartsWith("<5>") || errmsg.StartsWith("<9>"))
                    {
                        errtitle = Sprachtools.Translate("Wartungsvertrag abgelaufen");
                        errmsgs = Sprachtools.Translate("Achtung: Ihr Wartungsvertrag ist abgelaufen!\r\r") + rmsg;
                    }
                    else
                    {
                        System.Version ver = Tools.CurrentAnwendung.Version;
                        errtitle = Sprachtools.Translate("Fehler in 'FENVITO-Avenue V{0}-{1}.xml'.", ver.Major, ver.Minor);
                        errmsgs = rmsg;
                    }
                }
                else
                {
                    errtitle = Sprachtools.S_Fehler;
                    errmsgs = Sprachtools.Translate("Die Initialisierung der Lizenzen ist fehlgeschlagen.\r");
                }
                errmsgs += "\r\r" + Sprachtools.Translate("Sie können diese oder auch neuere FENVITO Avenue-Versionen\r" +
                    "vorerst nicht mehr nutzen, da die Lizenzen gesperrt sind.\r\rBitte wenden Sie sich an ihren Händler.");
                VerweisManager.SendeNachricht(errmsgs, errtitle, MessageType.Warning);
                CheckFailed = true;
            }
            // When NullLizenz has type Undefined, Lizenzen gets the user's CultureName, or the
            // profile language's ISO code if that is blank. NullLizenz is then closed and a
            // Terminal license opened as BasisLizenz.
            if (NullLizenz.Typ == LizenzTyp.Undefined)
            {
                string LangStr = WindowsControlLibrary.Benutzerverwaltung.User.Current.CultureName;
                Lizenzen.SetUserCultureName(string.IsNullOrWhiteSpace(LangStr) ? WindowsControlLibrary.Benutzerverwaltung.User.Current.Profile.Sprache.IsoCode.Code : LangStr);
                Lizenzen.CloseLicense(NullLizenz, false);
                BasisLizenz = Lizenzen.OpenLicense(LizenzTyp.Terminal);
            }
            else
                BasisLizenz = NullLizenz;
            // The message is built by KeineLizenz_MsgBox without showing it, using the global last
            // error as code.
            if (BasisLizenz == null)
                throw new Exception(LizenzMsgBox.KeineLizenz_MsgBox(LizenzTyp.Terminal, Lizenzen.Get_GlobalLastError(), false));
            string ks = BasisLizenz.KeyServer;
            // Due time 0 runs the first ping at once; the period is 60000 ms, one minute. The
            // callback runs on a thread-pool thread, which it names.
            alive = new Timer(x =>
            {
                Thread.CurrentThread.Name = "MainLizenz Alive-Timer";
                alive_cnt++;
                NullLizenz.Alive_Ping(alive_cnt < 4);
            }, null, 0, 60000);
        }
    }
}
