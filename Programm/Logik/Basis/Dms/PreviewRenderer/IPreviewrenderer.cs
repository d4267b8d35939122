/*
 * Declares how a file path or stream becomes a preview bitmap.
 */
using System.Drawing;
using System.IO;

namespace Logik.Basis.Dms.PreviewRenderer
{
    public interface IPreviewRenderer
    {
        Bitmap RenderPreview(string DateiPfad);

        Bitmap RenderPreview(Stream Stream);
    }
}
