/*
 * Declares the reader that holds parsed VDA 4905 records, keyed by string both in original order
 * and sorted by Werk and Auftrag, together with old, new and database-stored transmission numbers
 * and dates. Records sit in Daten, contact persons in AnsprechpartnerListe, and CreateImport hands
 * out an IVDA4905import.
 */
using System;
using System.Collections.Generic;
using WaWi.Geschäftspartner.Ansprechpartner;

namespace WaWi.Belege.Interfaces
{
    public interface IVDAreader
    {
        List<IVDA4905Ordnungssatz> Daten { get; }
        SortedList<string, AnsprechpartnerContainer> AnsprechpartnerListe { get; }
        SortedList<string, List<IVDA4905Ordnungssatz>> DatenOriginalReihenfolge { get; }
        SortedList<string, ListIVDA4905Ordnungssatz> DatenSortiertNachWerkUndAuftrag { get; }
        DateTime ÜbertragungsdatumAltLautDB { get; }
        DateTime ÜbertragungsdatumNeu { get; }
        bool IsOK { get; }
        int MasterKundenID { get; }
        int ÜbertragungsnummerAlt { get; }
        int ÜbertragungsnummerAltLautDB { get; }
        int ÜbertragungsnummerNeu { get; }
        string FileName { get; }
        string Importmeldungen { get; set; }
        string Kundennummer { get; }
        string Lieferantennummer { get; }
        void ArtikelDatenLaden(int masterKundenid);
        IVDA4905import CreateImport();
        int FindeMasterGPbyNummer();
        void InitAnsprechpartnerListe();
        string LoadFile(string filename);
        /// <summary>
        /// messages is passed by ref, so the method can replace the caller's string as well as
        /// report a bool.
        /// </summary>
        bool Meldungen(ref string messages);
        void SendungKundenIDsZuweisen();
        /// <summary>
        /// Takes a VDAsortierung value, a direction flag and the previous ordering as a list;
        /// Unsortiert returns the same element type without them.
        /// </summary>
        List<IVDAabrufdatum> SortiertNach(VDAsortierung sortierung, bool aufsteigend, List<IVDAabrufdatum> alteSortierung);
        void SpeichereDFÜnummer();
        List<IVDAabrufdatum> Unsortiert();
    }
}
