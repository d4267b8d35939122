/*
 * Keeps a record of which import files have already been processed, in the table
 * importiertedateien. Both methods reduce the path to its file name, so files with the same name
 * in different folders count as the same file. Saving goes through the current user's connection,
 * while checking uses DbConnection.Current.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.ImportExport;

public class ImportHelper
{
    private static ImportHelper sInstance;

    private const string DBCN_DATEINAME = "aDateiname";
    private const string DBCN_ID = "ImportierteDateienID";

    private const string TABELLEN_NAME = "importiertedateien";

    #region Singleton

    private ImportHelper()
    {
    }

    /// <summary>
    /// Creates the single instance on first access.
    /// </summary>
    public static ImportHelper Instance
    {
        get
        {
            if (sInstance == null)
                sInstance = new ImportHelper();
            return sInstance;
        }
    }

    #endregion

    /// <summary>
    /// speichert alle Dateinamen die schon einmal importiert wurden
    /// </summary>
    /// <param name="DateiName">der Pfad zu der zu importierenden Datei</param>
    public void DateinameSpeichern(string DateiName)
    {
        DateiName = System.IO.Path.GetFileName(DateiName);

        List<Parameter> pList = new();

        pList.Add(new Parameter(DBCN_DATEINAME, DateiName));

        var pArray = new Parameter[pList.Count];
        pList.CopyTo(pArray);

        User.Current.Datenbankverbindung.InsertValues_ID(TABELLEN_NAME, pArray);
    }

    /// <summary>
    /// prüft, ob der Dateiname schon in der Datenbank steht
    /// </summary>
    /// <param name="DateiName">der Dateiname ohne Pfad</param>
    /// <returns></returns>
    public bool PrüfeObDateiSchonImportiert(string DateiName)
    {
        string dbAbfrage = string.Empty;

        DateiName = System.IO.Path.GetFileName(DateiName);

        // Doubling single quotes keeps a name such as a'b.csv inside the SQL literal. Any matching
        // row counts as already imported.
        dbAbfrage = $"SELECT * FROM importiertedateien WHERE aDateiname='{DateiName.Replace("'", "''")}'";

        using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(dbAbfrage))
        {
            if (reader.Read())
            {
                return true;
            }
        }

        return false;
    }
}
