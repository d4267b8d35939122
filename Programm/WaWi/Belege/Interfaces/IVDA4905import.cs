/*
 * IVDAreader.CreateImport returns this; its single method takes the parent Form and returns a
 * string.
 */
using System.Windows.Forms;

namespace WaWi.Belege.Interfaces
{
    public interface IVDA4905import
    {
        string LieferabrufImport(Form parent);
    }
}
