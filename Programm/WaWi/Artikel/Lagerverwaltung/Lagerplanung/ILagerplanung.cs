/*
 * Contract for objects that hold stock plannings and can add new ones through Lagerplanen.
 */
using System;
using FiBuModul.Base;
using WaWi.Belege.Base;
using WaWi.Belege;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using System.Collections.ObjectModel;

namespace WaWi.Artikel.Lagerverwaltung.Lagerplanung
{
    public interface ILagerplanung
    {
        /// <summary>
        /// Exposed as a ReadOnlyCollection, so callers cannot add or remove plannings through this
        /// property.
        /// </summary>
        ReadOnlyCollection<global::WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> Lagerplanungen
        {
            get;
        }
        WindowsControlLibrary.Belege.PositionsTyp Positionstyp
        {
            get;
        }
        /// <summary>
        /// Plans a quantity of an article for a date against a document and position ID. It takes
        /// an optional target location, an Option mode, a reservation flag and a negation flag.
        /// </summary>
        void Lagerplanen(LagerplanungsTyp Typ, decimal Menge, DateTime Datum, IBeleg Beleg,
            int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Ziellager, Option Option,
            bool Reservieren, bool Negiert);
    }

}
