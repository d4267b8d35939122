using System.Collections.Generic;

namespace Daten.Basis.IPC
{
    /// <summary>Liste der IPC-Attribute, nach denen eine Seite eingehende Kommandos und Status auflöst.</summary>
    public interface IIpcAttributesList
    {
        List<IPCAttribute> TheIpcAttributesList { get; set; }
    }
}
