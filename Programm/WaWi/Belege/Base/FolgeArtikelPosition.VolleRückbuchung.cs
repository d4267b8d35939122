using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Tools;

using DatabaseLibrary;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;

namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
    {
        #region LagerUpdatenRückgängig
        ///<summary>
        ///	LagerUpdatenRückgängig - macht die Lagerbuchungen der Position rückgängig
        ///
        /// Syntax:
        ///	bool LagerUpdatenRückgängig()
        ///	retour: Ergebnis von LagerUpdatenRückgängig(true, true)
        ///</summary>
        private bool LagerUpdatenRückgängig()
        {
            // Both options are always passed as true, so callers of this parameterless form get
            // the full reversal and cannot switch either option off. The result of the overload is
            // returned unchanged, so success or failure is decided there alone.
            return LagerUpdatenRückgängig(true, true);
        }
        #endregion
    }
}
