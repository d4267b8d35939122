using System.IO;
using System.Text;

namespace WindowsControlLibrary.Misc;

	/// <summary>
	/// Statische Klasse mit Hilfsfunktionen für Dateioperationen.
  /// </summary>
public static class FileSupport
{
    /// <summary>
    /// Wandelt einen String, der einen Dateipfad repräsentiert so um, dass er einen gültigen Dateipfad repräsentiert.
    /// Ungültige Zeichen werden durch Replacement ersetzt (_).
    /// 
	/// Entfernt führende und hintere Leerzeichen vom Dateinamen (z.B. zwischen Ordner und Dateinamen,
	/// nach dem Punkt der Endung ("*.pdf   ".Trim()).
    /// </summary>
    /// <param name="Filepath"></param>
    /// <param name="Replacement"></param>
    /// <returns></returns>
    public static string GetValidFilename(
        string Filepath,
        char Replacement)
    {
        // Slash ist im Dateinamen unzulässig und wird durch '_' ersetzt.
        Filepath = Filepath.Replace('/', '_');
        // Only the file name part is cleaned, and characters in the directory part are kept.
        // Slashes were already turned into '_', so they never split the path here.
        var inputpath = Path.GetDirectoryName(Filepath);
        // Cuts the directory off, then drops the separator and surrounding spaces: "C:\Temp\
        // report.pdf " gives "report.pdf".
        var FN = new StringBuilder(
            Filepath.Substring(inputpath.Length).
            TrimStart('\\').
            Trim());

        foreach (var c in Path.GetInvalidFileNameChars())
        {
            FN.Replace(c, Replacement);
        }

        if (inputpath.Length > 0)
        {
            // Both inserts go to index 0, so the separator and then the directory end up in front:
            // directory + '\' + name.
            FN.Insert(0, '\\').Insert(0, inputpath);
        }

        return FN.ToString();
    }

    /// <summary>
    /// Wandelt einen StringBuilder, der einen Dateinamen (beachtet den Slash, incl. Pfad) repräsentiert in einen gültigen Dateipfad.
    /// Ungültige Zeichen werden durch Replacement ersetzt (z.B. _).
    /// Entfernt führende und hintere Leerzeichen.
    /// </summary>
    /// <param name="SbFilename"></param>
    /// <param name="Replacement"></param>
    public static void GetValidFilename(
        ref StringBuilder SbFilename,
        char Replacement)
    {
        // Slash ist im Dateinamen unzulässig und wird durch '_' ersetzt.
        var filepath_ = SbFilename.ToString().Replace('/', '_');

        // Appending '\\' turns an empty or null directory into "\", which is why the check below
        // needs more than one character.
        var directory = Path.GetDirectoryName(filepath_) + '\\';
        var file = Path.GetFileName(filepath_);
        // The caller's builder is cleared and refilled in place and stays the same instance.
        SbFilename.Length = 0;
        SbFilename.Append(file.Trim());

        foreach (var c in Path.GetInvalidFileNameChars())
        {
            SbFilename.Replace(c, Replacement);
        }

        if (directory.Length > 1)
        {
            SbFilename.Insert(0, directory);
        }
    }
}
