/*
 * Abstract base for a document-management entry that holds its file name, an optional preview
 * image, document and object IDs, and flags for deleted and changed.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Daten.Basis.Dms
{
    public abstract class DmsDocument
    {
        public string Dateiname { get; set; } = string.Empty;
        public Image? Vorschau { get; set; } = null;

        public int DokID { get; set; }

        public int ObjektID { get; set; }

        public bool Gelöscht { get; set; } = false;

        public bool IstGeändert { get; set; }

        public DmsDocument(string Dateiname)
        {
            this.Dateiname = Dateiname;
        }
    }
}
