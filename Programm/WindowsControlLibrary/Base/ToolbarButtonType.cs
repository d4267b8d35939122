using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using Tools;
using DatabaseLibrary;

namespace WindowsControlLibrary.Base
{
    /// <summary>Die Enumeration der einzelnen ToolbarButtons, bei denen auch die Reihenfolge wiaderspiegelt wid. Verglichen werden nur die Werte der Buttons der
    /// Toolbar mit den enumeratorwerten links neben den dazugehörigen Item-Texten im Designer</summary>
    public enum ToolbarButtonType
    {
        tsNeu = 1,
        tsSpeichern = 2,
        tsBearbeiten = 3,
        tsLöschen = 4,
        tsVerwerfen = 5,
        tsKopieren = 6,
        tsRefresh = 7,
        tsÄnderungen = 8,
        tsHilfe = 9,
        tsDrucken = 10,
        tsBeenden = 11,
        /// <summary>
        /// None = -1 lies outside the button range 1 to 11, so it matches no designer item value.
        /// </summary>
        None = -1
    }
}
