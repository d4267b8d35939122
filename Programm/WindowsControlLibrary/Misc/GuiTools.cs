using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.Misc;

/// <summary>
/// Hilfsklasse für Bedienoberflächen-Aktionen.
/// </summary>
public static class GuiTools
{
    #region Attributes

    /// <summary>
    /// Nesting depth of BeginWait calls. It is static, so every form of the process shares it.
    /// </summary>
    private static int waitLevel;

    #endregion //Attributes

    #region Methoden

    public static void BeginWait()
    {
        // Cursor.Current holds only until Windows sets the cursor again while processing messages,
        // so it suits work that blocks the UI thread.
        Cursor.Current = Cursors.WaitCursor;
        waitLevel++;
    }

    public static void EndWait()
    {
        // Only the outermost EndWait restores the cursor; an unmatched EndWait leaves the level at
        // 0 rather than negative.
        waitLevel--;

        if (waitLevel <= 0)
        {
            waitLevel = 0;
            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// Holt die DPI über die Graphics-Instanz des Controls (Standard 96).
    /// </summary>
    /// <param name="C">Instanz des Comps</param>
    /// <returns>DPI</returns>
    public static float GetDesktopDPI(Control C)
    {
        // 96 is returned when the control's Graphics can't be created; any exception there is
        // swallowed.
        float dpi = 96;

        try
        {
            var g = C.CreateGraphics();
            dpi = g.DpiX;
            g.Dispose();
        }
        catch
        {
        }

        return dpi;
    }

    /// <summary>
    /// Wechselt den Focus zur nächsten Instanz, die den Focus haben und TabStop auf true haben darf.
    /// 1.0.55
    /// </summary>
    /// <param name="C"></param>
    public static void Next(Control C)
    {
        // Sends Tab to the active window, so focus moves on from whatever control holds it.
        SendKeys.Send("{tab}");
    }

    /// <summary>
    /// Wechselt den Focus zur vorherigen Instanz, die den Focus haben und TabStop auf true haben darf.
    /// 1.0.55
    /// </summary>
    /// <param name="C"></param>
    public static void Prev(Control C)
    {
        SendKeys.Send("+{tab}");
    }

    /// <summary>
    /// Gibt die Anzahl der noch nicht mit EndWait beendeten BeginWait-Aufrufe zurück.
    /// </summary>
    /// <returns>Aktuelle Wartetiefe</returns>
    public static int WaitLevel()
    {
        return waitLevel;
    }

    /// <summary>
    /// Top-row and keypad digits map to 0 to 9. Any other key, including a digit combined with a
    /// modifier flag such as Shift, gives null.
    /// </summary>
    public static Byte? GetZiffer(this Keys Keys)
    {
        switch (Keys)
        {
            case Keys.D0:
            case Keys.NumPad0:
                return 0;

            case Keys.D1:
            case Keys.NumPad1:
                return 1;

            case Keys.D2:
            case Keys.NumPad2:
                return 2;

            case Keys.D3:
            case Keys.NumPad3:
                return 3;

            case Keys.D4:
            case Keys.NumPad4:
                return 4;

            case Keys.D5:
            case Keys.NumPad5:
                return 5;

            case Keys.D6:
            case Keys.NumPad6:
                return 6;

            case Keys.D7:
            case Keys.NumPad7:
                return 7;

            case Keys.D8:
            case Keys.NumPad8:
                return 8;

            case Keys.D9:
            case Keys.NumPad9:
                return 9;

            default:
                return null;
        }
    }

      /// <summary>
      /// Created on first use and kept, so successive calls draw from one sequence.
      /// </summary>
      static Random random;
      public static Color GetRandomLightColor()
      {
        if (random == null)
        {
          random = new Random();
        }
        // The upper bound of Random.Next is exclusive, so each channel lies in 100 to 254 and
        // colours stay light. Alpha is always 255.
        return Color.FromArgb(random.Next(100, 255), random.Next(100, 255), random.Next(100, 255));
      }
    #endregion //Methoden
}
