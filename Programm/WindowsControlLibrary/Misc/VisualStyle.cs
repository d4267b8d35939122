/*
 * Reports whether the application draws with visual styles. It works the answer out on first
 * access and keeps it in the static field enabled.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Misc;

/// <summary>
/// Hilfsklasse für Funktion bzgl. VisualStyles.
/// </summary>
public class VisualStyle
{
    /// <summary>
    /// -1 means not yet computed; 1 and 0 hold the cached true and false.
    /// </summary>
    static int enabled = -1;
    public static bool UseVisualStyles
    { 
        get
        {
            if (enabled==-1)
            {
                try
                {
                    // With no managed entry assembly, styles are assumed to be on, and only
                    // RenderWithVisualStyles decides.
                    if (System.Reflection.Assembly.GetEntryAssembly() == null)
                    {
                        enabled = 1;
                    }
                    else
                    {
                        // Reads the non-public static Application.UseVisualStyles through
                        // reflection; any exception caches 0.
                        enabled = (bool)System.Reflection.Assembly.GetAssembly(typeof(Application))
                        .GetType("System.Windows.Forms.Application")
                        .GetProperty("UseVisualStyles", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                        .GetValue(null, null) == true ? 1 : 0;
                    }
                }
                catch
                {
                    enabled = 0;
                }
                // The cached result is true only if the flag and RenderWithVisualStyles both hold.
                enabled = enabled == 1 && Application.RenderWithVisualStyles ? 1 : 0;
            }
            return enabled == 1;
        }
    }
}
