using System.Text;

namespace WindowsControlLibrary.Misc;
	/// <summary>
	/// Hilfsklasse für Stringbuilder-Funktionen.
  /// </summary>
public class StringbuilderFunktionen
{
  /// <summary>
	/// Löscht SB (setzt Länge + Capacity auf 0).
  /// </summary>
  /// <param name="SB">Stringbuilder</param>
  /// <returns>SB</returns>
  public static StringBuilder Clear(
    StringBuilder SB)
  {
    if (SB != null)
    {
      // Length must drop first, because setting Capacity below Length throws
      // ArgumentOutOfRangeException. Null is returned unchanged.
      SB.Length = 0;
      SB.Capacity = 0;
    }
    return SB;
  }
}
