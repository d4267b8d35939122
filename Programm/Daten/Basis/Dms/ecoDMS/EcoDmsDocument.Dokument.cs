using System;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;

namespace Daten.Basis.Dms.ecoDMS
{
    /// <summary>
    /// Die englische Fassung des DMS-Dokuments unter den Namen der deutschen Schnittstelle (<see cref="IEcoDmsDokument"/>):
    /// DmsID ist die DokID, DatensatzID die ObjektID, der Hauptordner der Ordner des Dokuments.
    /// </summary>
    public partial class EcoDmsDocument
    {
        int IEcoDmsDokument.DmsID { get => DokID; set => DokID = value; }
        int IEcoDmsDokument.DatensatzID { get => ObjektID; set => ObjektID = value; }
        DateTime IEcoDmsDokument.Änderungsdatum { get => DatumGeändert; set => DatumGeändert = value; }
        int IEcoDmsDokument.HauptordnerID => Ordner?.ID ?? 0;
        private int unterordnerID, folgeDmsID;
        private string datensatzNummer;
        private bool eRechnung;
        private BelegTyp belegtyp;
        int IEcoDmsDokument.UnterordnerID { get => unterordnerID; set => unterordnerID = value; }
        int IEcoDmsDokument.FolgeDmsID { get => folgeDmsID; set => folgeDmsID = value; }
        string IEcoDmsDokument.DatensatzNummer { get => datensatzNummer; set => datensatzNummer = value; }
        bool IEcoDmsDokument.ERechnung { get => eRechnung; set => eRechnung = value; }
        BelegTyp IEcoDmsDokument.Belegtyp { get => belegtyp; set => belegtyp = value; }
    }
}
