/*
 * Holds the document management settings for one profile and moves them between memory and two
 * database tables. One table, dmszentraldaten, has a single shared record with the system type,
 * central credentials, server, port and folder key; the other, dmsuserdaten, has one record per
 * profile with activation and option flags and profile credentials. Laden fills the properties
 * from both tables; when a record is missing, it inserts one and writes the current in-memory
 * values into it through Speichern. Speichern writes the properties back, encrypting credentials
 * with PublicCryptoClass and storing empty ones as null. Call Laden before relying on the
 * properties; until then they hold type defaults and DmsSystem.Dateisystem.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using CallaTia.Basis;

namespace Daten.Basis.Dms;

public class DmsConfig
{
    private bool autoCadVorschauAktiv;
    private bool istDMSAktiviert;
    private bool istDoppelklickSperreAktiv;
    private int port;
    private string passwort;
    private string profilPasswort;
    private string profilUsername;
    private string server;
    private string username;
    /// <summary>
    /// Read on every access, so each query goes to whatever DbConnection.Current is at call time,
    /// not to a connection captured when the object was built.
    /// </summary>
    protected DatabaseLibrary.DbConnection dbConn => DbConnection.Current;


    #region constructor

    public DmsConfig(int ProfileId)
    {
        // Fixed here and read-only afterwards; it selects the dmsuserdaten row in both Laden and
        // Speichern.
        ProfileID = ProfileId;
    }

    #endregion

    /// <summary>
    /// Stays Dateisystem until Laden reads DmsSystemID, and is also the value a newly created
    /// central record receives.
    /// </summary>
    private DmsSystem dmsSystem = DmsSystem.Dateisystem;

    public DmsSystem DmsSystem
    {
        get => dmsSystem;
        set => dmsSystem = value;
    }

    public bool AutoCadVorschauAktiv
    {
        get => autoCadVorschauAktiv;
        set => autoCadVorschauAktiv = value;
    }

    public bool IstDMSAktiviert
    {
        get => istDMSAktiviert;
        set => istDMSAktiviert = value;
    }

    public bool IstDoppelklickSperreAktiv
    {
        get => istDoppelklickSperreAktiv;
        set => istDoppelklickSperreAktiv = value;
    }

    public int Port
    {
        get => port;
        set => port = value;
    }

    public int ProfileID { get; }

    /// <summary>
    /// Persisted in column aDmsMandantOrdnerKey of the central record.
    /// </summary>
    public string DmsMandantOrdnerKey { get; set; }

    /// <summary>
    /// Central credentials, stored once in dmszentraldaten; ProfilUsername and ProfilPasswort are
    /// the per-profile pair in dmsuserdaten.
    /// </summary>
    public string Passwort
    {
        get => passwort;
        set => passwort = value;
    }

    public string ProfilPasswort
    {
        get => profilPasswort;
        set => profilPasswort = value;
    }

    public string ProfilUsername
    {
        get => profilUsername;
        set => profilUsername = value;
    }

    public string Server
    {
        get => server;
        set => server = value;
    }

    public string Username
    {
        get => username;
        set => username = value;
    }

    /// <summary>
    /// Lädt DMS-Einstellungen. 
    /// </summary>
    public void Laden()
    {
        // Only the first row is read, so the table is treated as holding one central record.
        using (var reader = dbConn.getResultReaderEx("SELECT * FROM dmszentraldaten"))
        {
            if (reader.Read())
            {
                DmsSystem = EnumWrapper.GetByID<DmsSystem>(reader.GetInt32("DmsSystemID"));

                var usernameBlob = reader.GetBlob("ZentralUsername");
                var pwBlob = reader.GetBlob("ZentralPasswort");

                // A null blob leaves the property untouched; because Speichern stores empty
                // credentials as null, a saved empty string comes back as null on a fresh object.
                if (usernameBlob != null)
                {
                    Username = CallaTia.Basis.PublicCryptoClass.DecryptString(reader.GetBlob("ZentralUsername"));
                }
                if (pwBlob != null)
                {
                    Passwort = CallaTia.Basis.PublicCryptoClass.DecryptString(reader.GetBlob("ZentralPasswort"));
                }

                Server = (reader.GetString("Server"));
                Port = (reader.GetInt32("Port"));

                DmsMandantOrdnerKey = (reader.GetString("aDmsMandantOrdnerKey"));
            }
            else
            {
                // No central record yet: an empty row is inserted, then Speichern(true, false)
                // fills it with the current values, which on a fresh object are Dateisystem, port
                // 0 and no credentials.
                dbConn.InsertValues("dmszentraldaten");
                Speichern(true, false);
            }
        }

        // The profile row is looked up with a bound parameter for ProfileID.
        using (var reader = dbConn.getResultReaderEx(@" SELECT * FROM dmsuserdaten WHERE ProfileID = ?",
                                                   new Parameter("ProfileID", ProfileID)))
        {
            if (reader.Read())
            {
                var usernameBlob = reader.GetBlob("Username");
                var pwBlob = reader.GetBlob("Passwort");

                IstDMSAktiviert = reader.GetBoolean("bActivated");
                AutoCadVorschauAktiv = reader.GetBoolean("bAutoCadVorschau");
                IstDoppelklickSperreAktiv = reader.GetBoolean("bDoppelklickSperre");

                if (usernameBlob != null)
                {
                    ProfilUsername = CallaTia.Basis.PublicCryptoClass.DecryptString(usernameBlob);
                }

                if (pwBlob != null)
                {
                    ProfilPasswort = CallaTia.Basis.PublicCryptoClass.DecryptString(pwBlob);
                }
            }
            else
            {
                //prüfen, ob mindestens ein user die DMS-Funktion aktiv hat
                var res = dbConn.getSingleColumn("SELECT COUNT(*) FROM dmsuserdaten WHERE bActivated >0");
                // Any activated profile makes a new profile start activated: a count of 2 sets
                // IstDMSAktiviert to true, while a count of 0, a null result or an empty result
                // leaves it false.
                if (res != null && res.Count > 0 && Convert.ToInt32(res[0]) > 0)
                {
                    //mindestens ein User hat bereits eine zentrale Konfiguration durchgeführt
                    //die DMS-Funktion ist daher für alle User aktiv -> weitere User erhalten den gleichen Status
                    IstDMSAktiviert = true;
                }

                // The row must exist first because Speichern only updates; Speichern(false) skips
                // the central record and, with Userdaten defaulting to true, writes this profile's
                // row including the activation just decided.
                dbConn.InsertValues("dmsuserdaten", new Parameter("ProfileID", ProfileID));
                Speichern(false);
            }
        }
    }

    /// <summary>
    /// Speichert DMS-Einstellungen
    /// </summary>
    public void Speichern(bool Zentraldaten = true, bool Userdaten = true, bool AlleUserAktualisieren = false)
    {
        if (Zentraldaten)
        {
            // The condition 1=1 updates every row of dmszentraldaten, matching Laden's
            // single-record reading.
            dbConn.UpdateValues("dmszentraldaten", "1=1", new Parameter("DmsSystemID", DmsSystem),
                                                     new Parameter("ZentralUsername", string.IsNullOrEmpty(Username) ? null : CallaTia.Basis.PublicCryptoClass.EncryptString(Username)),
                                                     new Parameter("ZentralPasswort", string.IsNullOrEmpty(Passwort) ? null : CallaTia.Basis.PublicCryptoClass.EncryptString(Passwort)),
                                                     new Parameter("Server", Server),
                                                     new Parameter("Port", Port),
                                                     new Parameter("aDmsMandantOrdnerKey", DmsMandantOrdnerKey));
        }

        if (Userdaten)
        {
            // Profile credentials follow the same rule as the central ones: empty or null is
            // stored as null, anything else encrypted.
            dbConn.UpdateValues("dmsuserdaten", $"ProfileID = {ProfileID}", new Parameter("bActivated", IstDMSAktiviert),
                                                                        new Parameter("bDoppelklickSperre", IstDoppelklickSperreAktiv),
                                                                        new Parameter("bAutoCadVorschau", AutoCadVorschauAktiv),
                                                                        new Parameter("Username", string.IsNullOrEmpty(ProfilUsername) ? null : CallaTia.Basis.PublicCryptoClass.EncryptString(ProfilUsername)),
                                                                        new Parameter("Passwort", string.IsNullOrEmpty(ProfilPasswort) ? null : CallaTia.Basis.PublicCryptoClass.EncryptString(ProfilPasswort)));
        }

        if (AlleUserAktualisieren)
        {
            // Copies this profile's activation flag to every profile row; it runs after the
            // per-profile update and changes no other column.
            dbConn.nonquery($"UPDATE dmsuserdaten SET bActivated = {IstDMSAktiviert}");
        }
    }
}
