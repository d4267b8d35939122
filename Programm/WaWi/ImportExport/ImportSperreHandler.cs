using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Globalization;

namespace WaWi.ImportExport;

public class ImportSperreHandler
{
    #region Singleton

    private ImportSperreHandler()
    {
    }

    /// <summary>
    /// Lazy singleton without locking; sInstance is declared further below.
    /// </summary>
    public static ImportSperreHandler Instance
    {
        get
        {
            if (sInstance == null)
                sInstance = new ImportSperreHandler();
            return sInstance;
        }
    }

    #endregion

    #region Felder

    public const string DBCN_DATEIPFAD = "aDateiPfad";
    public const string DBCN_ID = "ImportSperreID";
    public const string DBCN_MAND_CONN_ID = "MandConnID";

    public const string TABELLEN_NAME = "ImportSperre";

    private static ImportSperreHandler sInstance;

    #endregion

    #region Methoden

    /// <summary>
    /// Bereinigt die Importsperren-Tabelle wenn die Sperre noch bei einem ausgeloggtem User in der Tabelle steht
    /// </summary>
    private void BereinigeVerwaisteSperren()
    {
        // If the license list shows no active users, this user's own open connection is taken as
        // stale and its locks are deleted. The read assumes such a row exists; without one,
        // GetInt32 reads from an empty result.
        if (CallaTia.Lizenzen.GetAktiveUsers(Mandant.Current.Datenbank).Count == 0)
        {
            int userID;
            String dbAbfrage;

            userID = User.Current.ID;

            dbAbfrage = "SELECT ConnID FROM dbverbindungen WHERE UserID = " + userID + " AND dateLogout IS NULL";

            DataReaderEx reader = DbConnection.Current.getResultReaderEx(dbAbfrage);
            reader.Read();

            int ConnID = reader.GetInt32("ConnID");

            DbConnection.Current.nonquery("DELETE ImportSperre FROM ImportSperre WHERE ImportSperre.MandConnID = " + ConnID);
        }

        // Always removes locks whose connection has logged out.
        DbConnection.Current.nonquery("DELETE ImportSperre " +
                                    "FROM ImportSperre " +
                                      "INNER JOIN dbVerbindungen ON ImportSperre.MandConnID=dbVerbindungen.ConnID " +
                                     "WHERE dbVerbindungen.dateLogout IS NOT NULL");
    }

    /// <summary>
    /// Gibt Auskunft ob der Datensatz bereits gesperrt ist
    /// </summary>
    /// <param name="Dateipfad">Name der zu importierenden Datei</param>
    /// <param name="UserName">Name des Users der die Sperre gesetzt hat</param>
    /// <returns>Aussage ob die Sperre bereits gesetzt ist</returns>
    private bool CheckSperreAktiv(string Dateipfad, out string UserName)
    {
        // Keeps the last backslash plus the file name. A path without a backslash gives -1 and
        // Substring throws.
        string inSoftware = Dateipfad.Substring(Dateipfad.LastIndexOf("\\")).Replace("'", "''");

        string dbAbfrage = @"SELECT * FROM ImportSperre WHERE aDateiPfad LIKE '%" + inSoftware + "'";
        // Second query with doubled backslashes for databases where backslash escapes in LIKE;
        // either match counts as locked.
        string for_Jet4 = @"SELECT * FROM ImportSperre WHERE aDateiPfad LIKE '%" + inSoftware.Replace("\\", "\\\\") + "'";

        UserName = string.Empty;

        // Stale locks are removed before the check, so a crashed session does not block the file
        // forever.
        BereinigeVerwaisteSperren();

        using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(dbAbfrage))
        {
            if (reader.Read())
            {
                UserName = ErmittelUserName(reader.GetInt32(DBCN_MAND_CONN_ID));
                return true;
            }
        }


        using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(for_Jet4))
        {
            if (reader.Read())
            {
                UserName = ErmittelUserName(reader.GetInt32(DBCN_MAND_CONN_ID));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// holt aus der Datenbank den User der die Importsperre gesetzt hat.
    /// </summary>
    /// <param name="ConnID">ID der Verbindung</param>
    /// <returns></returns>
    private string ErmittelUserName(int ConnID)
    {
        string dbAbfrage;

        dbAbfrage = "SELECT user.aUserName FROM user INNER JOIN dbVerbindungen " +
            "ON dbVerbindungen.UserID=user.UserID WHERE dbVerbindungen.ConnID=" + ConnID;

        String UserName = String.Empty;

        using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(dbAbfrage))
        {
            if (reader.Read())
            {
                UserName = reader.GetString("aUserName");
            }
        }
        return UserName;
    }

    /// <summary>
    /// Gibt bescheid ob die Sperre gesetzt ist
    /// </summary>
    /// <param name="DateiPfad">komplette Pfad zur Importdatei</param>
    /// <param name="UserName">Name des Users der die Sperre bereits gesetzt hat</param>
    /// <returns></returns>
    public bool IstSperreAktiv(string DateiPfad, out string UserName)
    {
        return CheckSperreAktiv(DateiPfad, out UserName);
    }

    public void LöscheSperre(int ID)
    {
        string sqlBed = "ImportSperreID=" + ID;

        // ID 0 means no lock was set, so nothing is deleted.
        if (ID != 0)
        {
            DbConnection.Current.DeleteRow(TABELLEN_NAME, sqlBed);
        }
    }

    /// <summary>
    /// Setzt die Sperre für einen Import
    /// </summary>
    /// <param name="Dateipfad"></param>
    /// <returns>Id des Datensatzes</returns>
    public int SetzteSperre(String Dateipfad)
    {
        List<Parameter> pList = new();
        Parameter[] pArray = null;
        string userName = string.Empty;

        // File name only, used in the message; the lock itself stores the full escaped path.
        string fileName = Dateipfad.Substring(Dateipfad.LastIndexOf("\\") + 1);

        //Prüfen ob die zu importierende Datei bereits durch einen Import gesperrt ist
        if (CheckSperreAktiv(Dateipfad, out userName))
        {
            throw new ApplicationException(Sprachtools.Translate("Die Datei {0} wird bereits von '{1}' bearbeitet!", fileName, userName));
        }

        pList.Add(new Parameter(DBCN_DATEIPFAD, DbTools.Escape(Dateipfad)));
        pList.Add(new Parameter(DBCN_MAND_CONN_ID, User.Current.VerbindungsID));

        pArray = new Parameter[pList.Count];

        pList.CopyTo(pArray);

        // Returns the new lock ID, which the caller later passes to LöscheSperre.
        return DbConnection.Current.InsertValues_ID(TABELLEN_NAME, pArray);
    }

    #endregion
}
