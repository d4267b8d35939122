/*
 * One delivery date entry of a VDA 4905 record: a date range, quantity and key, the owning record
 * via Satz, and a settable IArtikelPosition link and VDAabrufdatumTyp.
 */
using System;

namespace WaWi.Belege.Interfaces
{
    public interface IVDAabrufdatum
    {
        VDAdatumSchlüssel DatumSchlüssel { get; }
        DateTime LieferBis { get; }
        DateTime LieferVon { get; }
        IVDA4905Ordnungssatz Satz { get; }
        IArtikelPosition BelegPos { get; set; }
        VDAabrufdatumTyp Typ { get; set; }
        int Menge { get; }
        string Meldung { get; set; }
    }
}
