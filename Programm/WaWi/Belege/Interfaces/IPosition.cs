/*
 * Declares what every Position shares: numbering, print view, a link back to its IBeleg, a Gaeb
 * parent and a SuperPosition, transfer quantity, and Save, Delete and SetPosition. It extends
 * IDatabaseRow, and ITextPosition builds on it.
 */
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Interfaces
{
    public interface IPosition : IDatabaseRow
    {
        PositionsTyp PositionsTyp { get; set; }

        int BelegPosition { get; set; }

        string BelegPositionsNummerAlternativ { get; set; }

        string BelegPositionsNummerAlternativGaeb { get; set; }

        /// <summary>
        /// Only the displayed number is read-only; BelegPosition and both alternative numbers can
        /// be set.
        /// </summary>
        string BelegPositionsNummerAngezeigt { get; }

        ArtikelDruckAnsicht ArtikelDruckAnsicht { get; set; }

        //Verallgemeinerte Zuordnung der Verknüpfung zum Beleg.
        IBeleg Beleg { get; }

        /// <summary>
        /// Points to another IPosition and is settable together with the string GaebHauptPosNr.
        /// </summary>
        IPosition GaebHauptPos { get; set; }

        string GaebHauptPosNr { get; set; }

        bool IsTempKumuliert { get; set; }

        decimal OriginalMenge { get; set; }

        string QuellZeileABR { get; set; }

        SuperPosition GehörtZuSuperPosition { get; set; }

        SuperPosTagEnum SuperPosTag { get; set; }

        bool IstSuperPosition { get; }

        bool NichtEnthalten { get; set; }

        bool WirdGelöscht { get; }

        decimal TempÜberführungsMenge { get; set; }

        int VertragsPeriode { get; set; }

        void Delete();

        void Save();

        // SetPosition Version reduziert um BelegversionErhöhen
        void SetPosition();

        void SetPosition(bool BelegversionErhöhen);

        int ConstraintPreisanfrageFremdleistungID();

        int ConstraintFremdleistungID();
    }
}
