/*
 * Keeps the ELSTER transmission settings row with ID 1: server and local addresses and ports,
 * e-mail, send options, certificate path and PIN. One instance is cached in a static field.
 * GetEinrichtung loads it on first use, Save stores it and makes it the cached instance, and
 * Discard drops it so the next call reloads. Editing goes through a DataRowLocker on that row, and
 * static helpers give the ELSTER file folder and the current client's tax office.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Permissions;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using CallaTia.Basis;

namespace PeriodenAbschluss.Elster
{
  /// <summary>
  /// Beschreibungsansicht der ElsterEinrichtung.
  /// </summary>
  public class ElsterEinrichtung : IDatensatz, IDatabaseRow, ILockableDatensatz
  {
    #region ### Instanzvariablen ###

    /// <summary>
    /// Shared cache for GetEinrichtung. It is null until first requested, and again after Discard
    /// on the cached instance.
    /// </summary>
    static ElsterEinrichtung einrichtung = null;
    DbConnection dbConn = null;
    User user;
    DataRowLocker rowVersionInfo;
    public string ElsterIP1;
    public string ElsterIP2;
    public string ElsterIP3;
    public string ElsterIP4;
    public string ElsterIP5;
    public string MyIP1;
    public string Email;
    public int ElsterPort1;
    public int ElsterPort2;
    public int ElsterPort3;
    public int ElsterPort4;
    public int ElsterPort5;
    public int MyPort1;
    public int MyPort2;
    public int MyPort3;
    public int MyPort4;
    public int MyPort5;
    public string ZertifikatsPfad;
    /// <summary>
    /// Kept as plain text in memory, but stored TripleDES-encrypted in the blZertifikatsPin blob.
    /// </summary>
    public string ZertifikatsPin;

    public bool ZeitraumMelden;
    public bool IsTestsendung;
    public bool BescheidAbholen;
    public bool SchlüsselErzeugen;
    bool modified;
    #endregion

    #region ### Constructors ###

    private ElsterEinrichtung(User User) 
    {
      this.user = User;
      this.dbConn = user.Datenbankverbindung;
      this.Load();
    }
    #endregion

    #region ### Eigenschaften ###
    static string elsterPath = "";
    [DatabaseLibrary.Misc.ZephirNonSerialisable()]
    public static string ElsterPath
    {
      get
      {
        // Computed once per process. Later calls return the cached path, which already ends with a
        // backslash.
        if(elsterPath != "" && elsterPath != null)
          return elsterPath;
        
        try
        {
          // Uses an ELSTER folder under User.AppDataPath and creates it when it is missing.
          elsterPath = (User.AppDataPath + @"ELSTER");
          new FileIOPermission(FileIOPermissionAccess.Write | FileIOPermissionAccess.Read, elsterPath);
          if (!Directory.Exists(elsterPath))
            Directory.CreateDirectory(elsterPath);
        }
        catch (Exception ex)
        {
          // Any failure here is only traced, and the program's startup folder is used instead.
          System.Diagnostics.Trace.WriteLine(ex.Message, "AppDataPath");
          elsterPath = Application.StartupPath;
        }

        // Added for both branches so callers can append a file name directly.
        elsterPath += @"\";
        return elsterPath;
      }
    }
    #endregion

    #region ### Interne Funktionen ###

    private DataRowLocker CreateRowVersionInfo() {
      return new DataRowLocker(this.user, "ElsterEinrichtung", "ElsterEinrichtungID", this.ID);
    }
    #endregion
    #region ### Datensatzfunktionen ###

    public void Delete() {
      throw new ZephirIllegalOperationException();
    }
    #endregion
    #region ### Editmode ###

    public bool Deleted { get { return false; } }
    public bool Editiermodus { get { return this.rowVersionInfo.Editiermodus; } }
    public void LeaveEditmode() {
      this.rowVersionInfo.LeaveEditmode();
    }

    public bool IsNew { get { return false; } }
    public bool Modified { get { return modified; } }

    /// <summary>
    /// Reloads every field from row 1; the first load builds the row locker, so it must run
    /// before Editiermodus or LeaveEditmode are used.
    /// </summary>
    private void Load() 
    {
      using(IDataReaderEx myReader = dbConn.getResultReaderEx("SELECT * FROM elstereinrichtung WHERE ElsterEinrichtungID="+this.ID)) 
      {
        if(!myReader.Read())
          throw new ApplicationException(Sprachtools.Translate("Der Datensatz der ElsterEinrichtung konnte nicht gefunden werden."));

        ElsterIP1 = myReader.GetString("aElsterIP1");
        ElsterIP2 = myReader.GetString("aElsterIP2");
        ElsterIP3 = myReader.GetString("aElsterIP3");
        ElsterIP4 = myReader.GetString("aElsterIP4");
        ElsterIP5 = myReader.GetString("aElsterIP5");
        MyIP1 = myReader.GetString("aMyIP1");
        ElsterPort1 = myReader.GetInt32("ElsterPort1");
        ElsterPort2 = myReader.GetInt32("ElsterPort2");
        ElsterPort3 = myReader.GetInt32("ElsterPort3");
        ElsterPort4 = myReader.GetInt32("ElsterPort4");
        ElsterPort5 = myReader.GetInt32("ElsterPort5");
        MyPort1 = myReader.GetInt32("MyPort1");
        MyPort2 = myReader.GetInt32("MyPort2");
        MyPort3 = myReader.GetInt32("MyPort3");
        MyPort4 = myReader.GetInt32("MyPort4");
        MyPort5 = myReader.GetInt32("MyPort5");
        // Not read from the row: every load sets it to true, and Save writes the current value to
        // bZeitraumMelden.
        ZeitraumMelden = true;
        IsTestsendung = myReader.GetBoolean("bIsTestsendung");
        BescheidAbholen = myReader.GetBoolean("bBescheidAbholen");
        SchlüsselErzeugen = myReader.GetBoolean("bSchluesselErzeugen");
        Email = myReader.GetString("aEmail");
        
        ZertifikatsPfad = myReader.GetNullsafeString("aZertifikatspfad");
        byte[] bytePin = myReader.GetBlob("blZertifikatsPin");
        
        // With a null blob the PIN field keeps its previous value, so a reload does not clear a
        // PIN already in memory.
        if(bytePin != null)
          ZertifikatsPin = PublicCryptoClass.DecryptString(bytePin, null, PublicCryptoClass.CryptMode.TripleDES);
        
      }
      if(rowVersionInfo == null)
        rowVersionInfo = CreateRowVersionInfo();
    }



    public bool QueryEditmode() 
    {
      try 
      {
        // The fields are reloaded only when the lock is granted, so edits start from the latest
        // stored values rather than those read when the instance was cached.
        bool edit = rowVersionInfo.QueryEditmode();
        if(edit) 
        {
          Load(); // Neueste Daten aus der Datenbank holen
        }
        return edit;
      } 
      catch (EditmodeFailedException exc) 
      {
        // The message names the user who currently holds the row.
        throw new ApplicationException(Sprachtools.Translate("Die ElsterEinrichtung kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", exc.User.VollName));
      }
    }

    public void Discard() 
    {
      modified = false;
      // Clearing the cache makes the next GetEinrichtung build a fresh instance from the database.
      // An uncached instance leaves the cache as it is.
      if (einrichtung == this)
        einrichtung = null;
    }
    #endregion
    #region ### Speicherfunktionen ###

    public void Save()
    {
      try 
      {
        // All columns are written in one update on row 1. An empty or null PIN is stored as a null
        // blob; any other PIN is encrypted first.
        dbConn.UpdateValues("elstereinrichtung", "ElsterEinrichtungID="+this.ID,
          new Parameter("aElsterIP1", ElsterIP1),
          new Parameter("aElsterIP2", ElsterIP2),
          new Parameter("aElsterIP3", ElsterIP3),
          new Parameter("aElsterIP4", ElsterIP4),
          new Parameter("aElsterIP5", ElsterIP5),
          new Parameter("aMyIP1", MyIP1),
          new Parameter("ElsterPort1", ElsterPort1),
          new Parameter("ElsterPort2", ElsterPort2),
          new Parameter("ElsterPort3", ElsterPort3),
          new Parameter("ElsterPort4", ElsterPort4),
          new Parameter("ElsterPort5", ElsterPort5),
          new Parameter("MyPort1", MyPort1),
          new Parameter("MyPort2", MyPort2),
          new Parameter("MyPort3", MyPort3),
          new Parameter("MyPort4", MyPort4),
          new Parameter("MyPort5", MyPort5),
          new Parameter("bZeitraumMelden", ZeitraumMelden),
          new Parameter("bIsTestsendung", IsTestsendung),
          new Parameter("bBescheidAbholen", BescheidAbholen),
          new Parameter("bSchluesselErzeugen", SchlüsselErzeugen),
          new Parameter("aEmail", Email),
          new Parameter("aZertifikatspfad", DbConnection.NullsafeString(ZertifikatsPfad)),
          new Parameter("blZertifikatsPin", String.IsNullOrEmpty(ZertifikatsPin)?null:PublicCryptoClass.EncryptString(ZertifikatsPin, null, PublicCryptoClass.CryptMode.TripleDES)));
        

        modified = false;
        // The saved instance becomes the cached one, so later GetEinrichtung calls return these
        // values.
        einrichtung = this;

      } 
      catch (Exception exc) {
        dbConn.Rollback_OBSOLETE();

          throw exc;
      }

    }

    public void SetModified() {
      modified = true;
    }
    #endregion

    #region ### Statische Methoden ###

    /// <summary>
    /// Holt die BeschreibungsEinrichtung für den aktuell angemeldeten Benutzer.
    /// </summary>
    public static ElsterEinrichtung GetEinrichtung() {
      return GetEinrichtung(User.Current);
    }

    private static ElsterEinrichtung GetEinrichtung(User User)
    {
      // The user is used only when the cache is empty. Once an instance exists it is returned for
      // any user.
      if (einrichtung == null)
        einrichtung = new ElsterEinrichtung(User);

      return einrichtung;
    }

    public static string Finanzamt()
    {
      // Looks up the tax office by the current client's BUFA number and returns an empty string
      // when no row matches. The two address helpers below work the same way.
      return DbConnection.Current.gettext("SELECT Finanzamtsname FROM finanzaemter WHERE BUFA_Nr=" + Mandant.Current.BUFA_Nr) ?? "";
    }

    public static string FinanzamtAdresse1()
    {
      return DbConnection.Current.gettext("SELECT Strasse FROM finanzaemter WHERE BUFA_Nr=" + Mandant.Current.BUFA_Nr) ?? "";
    }

    public static string FinanzamtAdresse2()
    {
      // Builds the second address line in the query as postal code, a space and town.
      return DbConnection.Current.gettext("SELECT CONCAT(PLZ ,' ',Ort) FROM finanzaemter WHERE BUFA_Nr=" + Mandant.Current.BUFA_Nr) ?? "";
    }
    #endregion

    #region IDatensatz Member

    public int ID
    {
      // Fixed at 1, the row used by Load, Save and the row locker.
      get { return 1; }
    }

    #endregion
  }
}
