/*
 * Contract for a production-order detail view. FAID reads the order key, and FillMaske fills the
 * view from a FertigungsObjekt.
 */
using System.Data.SqlClient;

using WindowsControlLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Belege;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Serials;
using WaWi.Belege.Interfaces;

namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// Diese Schnittstelle dient zur AUswahl einer Komponenten-LE
    /// </summary>
    public interface IFertigungsauftragDetailWawi
    {
        int FAID { get; }
        void FillMaske(FertigungsObjekt lo);
    }
}
