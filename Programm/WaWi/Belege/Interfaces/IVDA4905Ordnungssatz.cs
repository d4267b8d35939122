/*
 * Describes one VDA 4905 record as held in IVDAreader.Daten, with old, new and database-stored
 * Abruf numbers and dates, customer site fields and its Liefertermine. Each IVDAabrufdatum in that
 * list points back to its record through Satz. Only Artikel, Importieren and Meldung are settable,
 * so those are the parts callers write.
 */
using System;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Interfaces
{
    public interface IVDA4905Ordnungssatz
    {
        DateTime AbrufdatumAlt { get; }
        DateTime AbrufdatumNeu { get; }
        DateTime AbrufdatumAltLautDB { get; }
        List<IVDAabrufdatum> Liefertermine { get; }
        Variante Artikel { get; set; }
        VDAverwendungsschlüssel Verwendungsschlüssel { get; }
        VDAanlieferungsIntervall AnlieferungsIntervall { get; }
        Einheit Einheit { get; }
        bool Importieren { get; set; }
        int AbrufnummerAlt { get; }
        int AbrufnummerAltLautDB { get; }
        int AbrufnummerNeu { get; }
        int SendungKundenID { get; }
        string Abladestelle { get; }
        string LagerKunde { get; }
        string MatNr { get; }
        string Meldung { get; set; }
        string Text { get; }
        string WerkAbSt { get; }
        string WerkKunde { get; }
        string ZeichenKunde { get; }
        ulong AuftrNr { get; }
    }
}
