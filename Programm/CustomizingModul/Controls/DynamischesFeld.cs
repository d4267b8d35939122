// Stand-in for the field control of the customizing module: that module (CustomizingModul.Controls) is a
// separate plug-in that is not in the tree. This control fills a customer-specific tab page and holds
// no fields of its own, so there is nothing to load or save.
using System.Windows.Forms;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Interfaces;

namespace CustomizingModul.Controls
{
    /// <summary>
    /// Inhalt einer dynamischen Karteikarte (KarteiManagement): leere Fläche ohne eigene Felder.
    /// </summary>
    public class DynamischesFeld : UserControl, IDynamischesFeld, IDynamicField
    {
        private bool initialisiert;

        public bool isInitialized => initialisiert;

        public void InitializeDynamicField() => initialisiert = true;

        public void InitializeDynamicField(string Typ) => initialisiert = true;

        public void InitializeDynamicField(TabControl TabControl) => initialisiert = true;

        public void setAktuellesObjekt(object Aktobj) { }

        public void MaskenLaden(int ID) { }

        public bool SpeichereDatensatz() => true;

        public void DatensatzGeändert(object Datensatz) { }
    }
}
