/*
 * Loads and saves database, pipe and terminal-list settings in the Windows registry. It uses the
 * current user's hive when the process runs interactively, and otherwise the local machine hive
 * under a service subkey. Instance creates one object on first access and calls Load. Load fills
 * the properties with registry values or defaults and swallows any exception, keeping whatever it
 * had read before the failure. Save writes the key back and stores the password behind a
 * one-letter marker that Load uses to decide how to recover it.
 */
using Microsoft.Win32;

using CallaTia.Basis;

using System;

using Daten.Basis.IPC;

namespace Daten.Basis.RALVENOR
  {
  /// <summary>
  /// Enthält die aus der Registry gelesenen Datenbank- und Kommunikations-Parameter
  /// </summary>
  public class RegistryKonfiguration
    {
    #region ---------------------------- verwendete Listen ------------------------------
    public enum eListType : int
      {
      Blacklist = 0,
      Whitelist = 1
      }
    #endregion ---------------------------- verwendete Listen ------------------------------

    public const string ValnefenKey = @"SOFTWARE\Valnefen\";
    public const string ServiceKey = @"ZEPHIR\Services\";
    private const string ralvenorKey = "Zeitmanagement";
    private static RegistryKonfiguration instance;
    public const string DummyPassword = "þþþþþþþþ";

    public string[] Blacklist_Terminals { get; set; } = new string[] { };

    public string Database { get; set; } = "";
    public string DbPassword { get; set; } = "";
    public string DbUser { get; set; } = "";
    public string LicenseDbServer { get; set; } = "";
    public ushort LicenseDbPort { get; set; }
    public ushort Port { get; set; }
    public string Pipename { get; set; } = "";
    public string Server { get; set; } = "";

    public string[] Whitelist_Terminals { get; set; } = new string[] { };

    public string ZephirAvenueServer { get; set; } = "";

    /// <summary>
    /// Load swallows its own exceptions, so Instance returns an object even when the registry
    /// cannot be read.
    /// </summary>
    public static RegistryKonfiguration Instance
      {
      get
        {
        if (instance == null)
          {
          instance = new RegistryKonfiguration ();
          instance.Load ();
          }

        return instance;
        }
      }

    /// <summary>
    /// Liest die Konfiguration aus der Registry
    /// </summary>
    public void Load ()
      {
      RegistryKey baseKey = null;
      try
        {
        #region ---------------- HKLM bzw. HKCU resp. HKEY_USERS ist abhängig ob es im Dienst- oder Control-Mode ist o. es der User ist ----------------
        // CreateSubKey opens the key or creates it when it is absent, so on a machine with no
        // settings Load yields the defaults.
        baseKey = Environment.UserInteractive
          ? Registry.CurrentUser.CreateSubKey(ValnefenKey + ralvenorKey)
          : Registry.LocalMachine.CreateSubKey(ValnefenKey + ServiceKey + ralvenorKey);

        Server = baseKey.GetValue("Server", "127.0.0.1").ToString();
        DbUser = baseKey.GetValue("DbUser", "root").ToString();
        Database = baseKey.GetValue("Database", "zeiterfassung").ToString();
        ushort tmp;
        // Calling ToString and then TryParse accepts both a DWord, as Save stores it, and a
        // string. Anything that does not parse as 0 to 65535 falls back to 3306.
        Port = ushort.TryParse(baseKey.GetValue("Port", "3306").ToString(), out tmp) ? tmp : (ushort)3306;

        string h = baseKey.GetValue("DbPassword", "DB_PASSWORD_PLACEHOLDER").ToString();
        try
          {
          // Password-Fragemnt
          if (h.Length > 1)
            {
            // The first character is a marker that decides how the rest becomes the password. A
            // value of one character or less skips this and is used exactly as read.
            char e = h[0];
            h = h.Substring(1, h.Length - 1);
            // For example, "X:" followed by random Base64, as Save writes for an empty password,
            // has the marker X and yields "".
            switch (e)
              {
              case 'H': // Passwort ist "gehasht"
              h = PublicCryptoClass.DecryptStringBase64(h, null, 1);
              break;

              case 'X': // Kein Passwort für den Datenbank-Zugriff
              h = "";
              break;

              // Z also decrypts the rest, which is the form Save writes for a non-empty password.
              // Any other marker gives the default text.
              default:
              if (e == 'Z')
                h = PublicCryptoClass.DecryptStringBase64(h, null, 1);
              else
                h = "DB_PASSWORD_PLACEHOLDER";
              break;
              }

            }         
          }
        catch{h = "DB_PASSWORD_PLACEHOLDER";}

        // A null result from decryption also falls back to the default text.
        DbPassword = h ?? "DB_PASSWORD_PLACEHOLDER";
        Pipename = baseKey.GetValue("Pipename", "T€mpus_Fugit").ToString();

        // A missing value uses the default "", which converter turns into a one-element array
        // holding an empty string.
        Blacklist_Terminals = converter(baseKey.GetValue("Blacklist Terminals", ""));
        Whitelist_Terminals = converter(baseKey.GetValue("Whitelist Terminals", ""));
        // Closed here because baseKey is reassigned below; the finally block closes only the key
        // that baseKey holds last.
        baseKey.Close();
        #endregion ---------------- HKLM bzw. HKCU resp. HKEY_USERS ist abhängig ob es im Dienst- oder Control-Mode ist ----------------

        #region ---------------- HKCU für Avenue-Lizensierungsdaten ----------------
        // HKCU für Avenue-Lizensierungsdaten 
        baseKey = Registry.CurrentUser.CreateSubKey(ValnefenKey + @"\ZEPHIR");

        LicenseDbServer = baseKey.GetValue("LicenseServer", "127.0.0.1").ToString();
        LicenseDbPort = ushort.TryParse(baseKey.GetValue("LicensePort", "3306").ToString(), out tmp) ? tmp : (ushort)3306;
        ZephirAvenueServer = baseKey.GetValue("LicenseServer", "127.0.0.1").ToString();
        #endregion ---------------- HKCU für Avenue-Lizensierungsdaten ----------------
        NamedPipeSupport.Notify_Method($"Srv={Server}; Port={Port}; Pipe={Pipename}; Database={Database}");
        }
      catch { }
      finally
        {
        baseKey?.Close();
        }
      }

    /// <summary>
    /// Die Parameter der Listen für Terminals sind inkonsistent - hier wird für die Abwärtskompaktibilität eine bereiningung vorgenommen
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    string[] converter(object o)
      {
      // A single string, including "", becomes a one-element array. A string[] is returned as is,
      // and any other type, such as a DWord, gives an empty array.
      if (o is string s)
        return new string[] { s };
      if (o is string[] sa)
        return sa;
      return new string[] { };
      }
    /// <summary>
    /// Speichert die Konfiguration in die Registry
    /// </summary>
    public void Save ()
      {
      RegistryKey baseKey = null;
      try
        {
        #region ---------------- HKLM bzw. HKCU resp. HKEY_USERS ist abhängig ob es im Dienst- oder Control-Mode ist ----------------
        baseKey = Environment.UserInteractive
          ? Registry.CurrentUser.CreateSubKey (ValnefenKey + ralvenorKey)
          : Registry.LocalMachine.CreateSubKey (ValnefenKey + ServiceKey + ralvenorKey);

        baseKey.SetValue ("Port", Port, RegistryValueKind.DWord);
        baseKey.SetValue ("Server", Server, RegistryValueKind.String);
        baseKey.SetValue ("Database", Database, RegistryValueKind.String);
        baseKey.SetValue ("Pipename", Pipename, RegistryValueKind.String);
        baseKey.SetValue ("LicenseDbPort", LicenseDbPort, RegistryValueKind.DWord);
        baseKey.SetValue ("DbUser", DbUser, RegistryValueKind.String);

        string pwd = "";
        // con starts as 'Z' and becomes 'X' only when DbPassword is empty. A non-empty password is
        // therefore stored as "Z" plus encrypted Base64, which Load decrypts.
        char con = 'Z';
        if (con != 'H' && DbPassword == "")
          con = 'X';

        if (con == 'Z')
          pwd = "Z" + PublicCryptoClass.EncryptStringBase64(DbPassword, null, 1);
        else if (con == 'H')
          pwd = "H:" + PublicCryptoClass.EncryptStringBase64(DbPassword, null, 1);
        else if (con == 'X')
          {
          // For an empty password, random bytes follow "X:". Load looks only at the X marker and
          // ignores the rest.
          byte[] bin = new byte[8];
          Random rnd = new Random();
          rnd.NextBytes(bin);
          pwd = "X:" + Convert.ToBase64String(bin);
          }

        baseKey.SetValue ("DbPassword", pwd, RegistryValueKind.String);
        baseKey.SetValue ("Database", Database, RegistryValueKind.String);

        // Stored as MultiString, so the next Load gets a string[] back and converter returns it
        // unchanged.
        baseKey.SetValue("Blacklist Terminals", Blacklist_Terminals, RegistryValueKind.MultiString);
        baseKey.SetValue("Whitelist Terminals", Whitelist_Terminals, RegistryValueKind.MultiString);
        #endregion ---------------- HKLM bzw. HKCU resp. HKEY_USERS ist abhängig ob es im Dienst- oder Control-Mode ist ----------------
        }
      catch { }
      finally
        {
        baseKey?.Close();
        }
      }
    }
  }
