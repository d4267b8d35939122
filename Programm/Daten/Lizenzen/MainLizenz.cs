/*
 * Opens and checks the main license for a logged-in user and keeps it alive. OpenInitLizenz must
 * succeed once per process: it decrypts and applies the license data, then opens and resets the
 * init license, and throws with a status code if that fails. Init then prepares the seckeytable_v4
 * copy for the default admin, registers the user with the license layer, and tries up to three
 * times to open the null license. It then checks the license's extended features, opens the basis
 * license and starts a one-minute ping timer, which Dispose stops.
 */
using CallaTia;
using Daten.VerweisOeffis;
using System.Threading;
using System;
using Daten.Basis.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using System.Diagnostics;
using DatabaseLibrary;
using Daten;

namespace Daten.Lizenzen
{
  using Lizenzen = CallaTia.Lizenzen;

  /// <summary>
  /// führt einmalig Initialisierungen der MainLizenz durch
  /// und lizensiert den Hauptserver
  /// </summary>
  public class MainLizenz : IDisposable
  {
    /// <summary>
    /// When the opened null license turns out to be of another type, this is the same object as
    /// NullLizenz.
    /// </summary>
    public Lizenz BasisLizenz { get; private set; }
    public Lizenz NullLizenz { get; private set; }
    private Timer alive = null;
    /// <summary>
    /// Counts timer ticks; Alive_Ping receives true only on the first three ticks.
    /// </summary>
    private int alive_cnt = 0;
    private readonly User user;

    public MainLizenz(User User)
    {
      user = User;
    }
    /// <summary>
    /// Set only after a successful run, so a call that threw is retried on the next call.
    /// </summary>
    private static bool initLizenzOpened = false;
    public static void OpenInitLizenz()
    {
      if (initLizenzOpened) return;
      try
      {
        // The Pre_Init data is decrypted and handed to Post_Init before any license is opened.
        Lizenzen.Post_Init(Lizenzen.DecryptLizenzDaten(Lizenzen.Pre_Init()));
        var iniLiz = Lizenzen.OpenLicense(LizenzTyp.IniLizenz);
        if (iniLiz == null)
        {
          var id = Lizenzen.HASP_LicenseStatus;
          throw new ApplicationException("Fehler!\n\nKein Zugriff auf Lizenzverwaltung möglich!" +
              String.Format("{0}(Code: ZP-{1}-{2})", Environment.NewLine, (int)id, id.GetStatusCode()));
        }
        else
        {
          iniLiz.ResetInit();
          Lizenzen.CloseLicense(iniLiz);
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
        throw;
      }
      initLizenzOpened = true;
    }

    /// <summary>
    /// CheckFailed becomes true only when the extended feature check fails, and Init then carries
    /// on. Missing null or basis licenses throw instead.
    /// </summary>
    public void Init(bool Demo, out bool CheckFailed)
    {
      CheckFailed = false;
      if (user.DefaultAdminUser) //DatAmt
      {
        // Copies seckeytable into seckeytable_v4 and grants read access to 'client'. Exceptions
        // are switched on so that failures reach the catch, and the finally block switches them
        // off again.
        if (!Lizenzen.Check_SecKeyTable_V4())
        {
          var db = User.Current.Datenbankverbindung;
          try
          {
            db.EnableExceptionsPermanent = true;
            db.nonquery("CREATE TABLE mandanten.seckeytable_v4 SELECT * FROM mandanten.seckeytable");
            db.nonquery("GRANT SELECT ON mandanten.seckeytable_v4 TO 'client'@'%'");
            db.nonquery("FLUSH PRIVILEGES");
          }
          catch (Exception ex)
          {
            VerweisManager.SendException(ex);
            VerweisManager.SendMessage(Sprachtools.Translate("{0}!\n\nMelden Sie sich bitte einmalig mit dem Benutzernamen 'boss' an,\num den Zugriff auf Spezialberichte wieder freizuschalten.", Sprachtools.S_Achtung),
              Sprachtools.Translate("Spezialberichte"));
          }
          finally
          {
            db.EnableExceptionsPermanent = false;
          }
        }
      }
      var dUser = new CallaTia.Benutzerverwaltung.User2(
        user.Datenbankverbindung
        , user.Username
        , user.ID
        , user.VerbindungsID
        , user.LoginTime
        , Mandant.Current
        , user.IP
        , user.Host);
      Lizenzen.InitUser(dUser);
      // Makes up to three attempts, 500 ms apart, including a wait after the last failed one. The
      // loop stops early in maintenance mode, or in demo mode when continuing is refused.
      for (int i = 0; i < 3; i++)
      {
        DbConnection db = dUser.Datenbankverbindung;
        Lizenzen.InitConnection(db.Interface, db.Server, db.Port);
        NullLizenz = Lizenzen.OpenLicense(LizenzTyp.NullLizenz);
        if (NullLizenz != null)
        {
          Lizenzen.Get_LizenzNr(NullLizenz);
          // ConvertWaWi receives true when the null license reports zero WAWI_PPS licenses.
          Lizenzen.ConvertWaWi(Lizenzen.Get_LicCount(NullLizenz, Lizenzen.GetFeatureID(LizenzTyp.WAWI_PPS)) == 0);
          break;
        }
        else
        {
          if (Lizenzen.HASP_LicenseStatus == LizenzStatus.Wartungs_Modus
            || (Demo && Lizenzen.HASP_LicenseStatus == LizenzStatus.Fortfahren_Verweigert))
            break;
        }
        Thread.Sleep(500);
      }
      if (NullLizenz == null)
      {
        // In demo mode, an expired trial shows its end date and any other failure points to the
        // dongle. Otherwise the message carries the status code and a maintenance or overload
        // hint.
        if (Demo)
        {
          string s;
          if (Lizenzen.LastError == LizenzStatus.Fortfahren_Verweigert)
          {
            s = Sprachtools.Translate("Die Testzeit ist am {0} abgelaufen.\rBitte kontaktieren Sie ihren Händler.", Lizenzen.Get_EndDate().ToShortDateString())
              + "\r\r" + Sprachtools.Translate("Das Programm wird nun beendet.");
          }
          else
          {
            s = Sprachtools.Translate("Kein Zugriff auf Lizenzverwaltung möglich!\r\r"
            + "Bitte prüfen Sie, ob der lila Lizenzschutzschlüssel (Dongle)\ram USB-Anschluß steckt und ob der Schlüssel auch leuchtet.");
          }
          throw new Exception(s);
        }
        else
        {
          LizenzStatus licStatus = Lizenzen.HASP_LicenseStatus;
          throw new Exception(Sprachtools.Translate("Kein Zugriff auf die Lizenzverwaltung möglich (Code: ZP-{0}-{1})!\r\r", (int)licStatus, licStatus.GetStatusCode())
            + (licStatus == LizenzStatus.Wartungs_Modus ?
            Sprachtools.Translate("Der Mandant befindet sich zur Zeit im Wartungsmodus.") : Sprachtools.Translate("Vielleicht ist das Netzwerk oder der Server kurzzeitig überlastet\rbitte versuchen Sie es nach einer kurzen Pause noch einmal.")));
        }
      }
      if (NullLizenz.CheckExtendedFeature(-1) == false)
      {
        string sTitel, sMeldung;
        string sFehler = NullLizenz.GetGlobalLastErrorString;
        // Tagged errors look like "<5> text", and removing four characters leaves "text" as sRest.
        // Tag 1 means the license file is missing, and tags 5 and 9 mean the maintenance contract
        // has expired. Any other tag names the versioned license file in the title, and untagged
        // errors get a generic message.
        if (sFehler.StartsWith("<"))
        {
          string sP = sFehler.Substring(1, 2);
          string sRest = sFehler.Remove(0, 4).Trim() + "\r";
          if (sFehler.StartsWith("<1>"))
          {
            Version ass = FenvitoAssemblyInfo.Version;
            sTitel = Sprachtools.Translate("Lizenzdatei nicht gefunden");
            sFehler = Sprachtools.Translate("Die Datei 'FENVITO-Avenue V{0}-{1}.xml' konnte nicht gefunden werden.", ass.Major, ass.Minor);
          }
          else if (sFehler.StartsWith("<5>") || sFehler.StartsWith("<9>"))
          {
            sTitel = Sprachtools.Translate("Wartungsvertrag abgelaufen");
            sFehler = Sprachtools.Translate("Achtung: Ihr Wartungsvertrag ist abgelaufen!\r\r") + sRest;
          }
          else
          {
            Version ass = FenvitoAssemblyInfo.Version;
            sTitel = Sprachtools.Translate("Fehler in 'FENVITO-Avenue V{0}-{1}.xml'.", ass.Major, ass.Minor);
            sFehler = sRest;
          }
        }
        else
        {
          sTitel = Sprachtools.S_Fehler;
          sFehler = Sprachtools.Translate("Die Initialisierung der Lizenzen ist fehlgeschlagen.\r");
        }
        sMeldung = sFehler
          + "\r\r" + Sprachtools.Translate("Sie können diese oder auch neuere FENVITO Avenue-Versionen\rvorerst nicht mehr nutzen, da die Lizenzen gesperrt sind.\r\r"
          + "Bitte wenden Sie sich an ihren Händler.");
        // Only warns; Init continues with the license opened so far.
        VerweisManager.SendMessage(sMeldung, sTitel, MessageType.Warning);
        CheckFailed = true;
      }
      if (NullLizenz.Typ == LizenzTyp.NullLizenz)
      {
        string cultirName = User.Current.CultureName;
        // A blank culture name falls back to the profile language's ISO 639-2/B code.
        Lizenzen.SetUserCultureName(string.IsNullOrWhiteSpace(cultirName) ? User.Current.Profile.Sprache.ISO639_2B : cultirName);
        Lizenzen.CloseLicense(NullLizenz, false);
        BasisLizenz = Lizenzen.OpenLicense(LizenzTyp.BasisLizenz);
      }
      else
      {
        BasisLizenz = NullLizenz;
      }
      if (BasisLizenz == null)
      {
        // The message is built without showing a box and becomes the exception text, with the
        // global last error as its code.
        throw new Exception(LizenzMsgBox.KeineLizenz_MsgBox(LizenzTyp.BasisLizenz, Lizenzen.Get_GlobalLastError(), false));
      }
      else
      {
        string s = BasisLizenz.KeyServer;
      }
      // Fires at once and then every 60 seconds, naming the pool thread on each tick. Ticks 1 to 3
      // ping with true, and every later tick pings with false.
      alive = new Timer ((_) => 
      {
        Thread.CurrentThread.Name = "MainLizenz Alive-Timer"; 
        alive_cnt++; NullLizenz.Alive_Ping (alive_cnt < 4); 
      }, null, 0, 60000);
    }
    /// <summary>
    /// Only stops the timer; no license is closed here.
    /// </summary>
    public void Dispose()
    {
        alive?.Dispose();
    }
  }
}
