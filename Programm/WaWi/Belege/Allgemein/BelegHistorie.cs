/*
 * Records changes to a document's items as entries in its History, through LogPositionGeändert,
 * LogPositionGelöscht and LogPositionHinzugefügt. Each static method tests the object's type in a
 * fixed order (article position, then text position, then delivery address) and throws
 * NotImplementedException for anything else. Article positions are described as their position
 * number, followed by ": " and the article number when an article is set. On adding a follow-up
 * article, a missing position number is derived from the existing positions before the entry is
 * logged.
 */
using System;

using Tools;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using WaWi.Belege.Base;

namespace WaWi.Belege.Allgemein
{
    /// <summary>
    /// Beleghistorie
    /// </summary>
    public class BelegHistorie
    {
        public BelegHistorie()
        { }

        
        public bool Neu;
        public string Bezeichnung;
        public string Wert;

        /// <summary>
        /// ItemGeändert
        /// </summary>
        /// <param name="Obj">neues Item</param>
        public static void ItemGeändert(IBeleg Beleg, object Obj)
        {

            // ArtikelPosition
            IArtikelPosition p = Obj as IArtikelPosition;
            if (p != null)
            {
                // A BasisArtikelPosition with this flag set is described by
                // BelegPositionsNummerHistorie instead of BelegPositionsNummer.
                if (p is BasisArtikelPosition && ((BasisArtikelPosition)p).belegpositonsnummerhistorieverwenden)
                {
                    Beleg.History.LogPositionGeändert(
                        Sprachtools.Translate("Artikelposition"),
                        (p == null ? "" : ((BasisArtikelPosition)p).BelegPositionsNummerHistorie + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer)), false);
                    return;
                }
                // Detail text example: position "20" with article number "4711" gives "20: 4711";
                // without an article, just "20".
                Beleg.History.LogPositionGeändert(
                    Sprachtools.Translate("Artikelposition"), p == null ? "" : p.BelegPositionsNummer + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer), false);
                return;
            }
            // TextPosition
            ITextPosition t = Obj as ITextPosition;
            if (t != null)
            {
                // Text positions log only the translated label, with an empty detail.
                Beleg.History.LogPositionGeändert(Sprachtools.Translate("Textposition"), "", false);
                return;
            }
            // Lieferanschrift
            Lieferanschrift l = Obj as Lieferanschrift;
            if (l != null)
            {
                // The delivery address is described by its own ToString result.
                Beleg.History.LogPositionGeändert(Sprachtools.Translate ("Lieferanschrift"), l.ToString(), false);
                return;
            }
            // Any object other than the three handled kinds ends here, so callers may pass only
            // those kinds.
            throw new NotImplementedException();
        }


        /// <summary>
        /// ItemGelöscht
        /// </summary>
        /// <param name="Obj">gelöschtes Item</param>
        public static void ItemGelöscht(IBeleg Beleg, object Obj)
        {

            // ArtikelPosition
            IArtikelPosition p = Obj as IArtikelPosition;
            if (p != null)
            {
                // Same choice of position number as in ItemGeändert, logged as a deletion.
                if (p is BasisArtikelPosition && ((BasisArtikelPosition)p).belegpositonsnummerhistorieverwenden)
                {
                    Beleg.History.LogPositionGelöscht(
                        Sprachtools.Translate("Artikelposition"), 
                        (p == null ? "" : ((BasisArtikelPosition)p).BelegPositionsNummerHistorie + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer)), false);
                    return;
                }
                Beleg.History.LogPositionGelöscht(Sprachtools.Translate(
                    "Artikelposition"), p == null ? "" : p.BelegPositionsNummer + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer), false);
                return;
            }
            // TextPosition
            ITextPosition t = Obj as ITextPosition;
            if (t != null)
            {
                // Deleted text positions carry no detail text.
                Beleg.History.LogPositionGelöscht(Sprachtools.Translate("Textposition"), "", false);
                return;
            }
            // Lieferanschrift
            Lieferanschrift l = Obj as Lieferanschrift;
            if (l != null)
            {
                Beleg.History.LogPositionGelöscht(Sprachtools.Translate("Lieferanschrift"), l.ToString(), false);
                return;
            }
            // Unhandled item types throw just as in ItemGeändert.
            throw new NotImplementedException();
        }


        /// <summary>
        /// ItemHinzugefügt
        /// </summary>
        /// <param name="Obj">neues Item</param>
        public static void ItemHinzugefügt(IBeleg Beleg, object Obj, bool Folgeartikel = false)
        {
            // ArtikelPosition
            IArtikelPosition p = Obj as IArtikelPosition;
            if (p != null)
            {
                // This branch returns before the numbering step below, so positions using the
                // history number never get a number assigned here.
                if (p is BasisArtikelPosition && ((BasisArtikelPosition)p).belegpositonsnummerhistorieverwenden)
                {
                    Beleg.History.LogPositionHinzugefügt(
                        Sprachtools.Translate("Artikelposition"), 
                        (p == null ? "" : ((BasisArtikelPosition)p).BelegPositionsNummerHistorie + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer)), false);
                    return;
                }
                // Positionsnummer vergeben bei Folgeartikeln falls diese noch leer ist
                if (string.IsNullOrEmpty(p.BelegPositionsNummer) && Folgeartikel)
                {
                    int z = 0;
                    WaWi.Belege.Base.ArtikelPositionsCollection mArtikelPositionen = Beleg.ArtikelPositionen;
                    // With no article positions in the document, the number stays empty and the
                    // entry is logged without one.
                    if (mArtikelPositionen.Count > 0)
                    {
                        // Letzte Position suchen die eine Nummer hat und um 10 oder 1 erhöhen
                        for (int i = mArtikelPositionen.Count - 1; i >= 0; i--)
                        {
                            // The scan runs from the last position backwards and skips empty or
                            // non-integer numbers, so the first parsable number found from the end
                            // is used.
                            if (!string.IsNullOrEmpty(mArtikelPositionen[i].BelegPositionsNummer) && int.TryParse(mArtikelPositionen[i].BelegPositionsNummer, out z))
                            {
                                // A multiple of ten advances to the next ten, anything else by
                                // one: 30 becomes 40, 31 becomes 32.
                                z += (z % 10 == 0) ? 10 : 1;
                                p.BelegPositionsNummer = z.ToString();
                                // Only the last numbered position counts; if none parses, the loop
                                // ends without assigning anything.
                                break;
                            }
                        }
                    }
                }

                // Logged after numbering, so the entry shows any number just assigned.
                Beleg.History.LogPositionHinzugefügt(
                    Sprachtools.Translate("Artikelposition"),
                    p == null ? "" : p.BelegPositionsNummer + (p.Artikel == null ? "" : ": " + p.Artikel.Artikelnummer),false);
                return;
            }
            // TextPosition
            ITextPosition t = Obj as ITextPosition;
            if (t != null)
            {
                // Added text positions are logged with an empty detail.
                Beleg.History.LogPositionHinzugefügt(Sprachtools.Translate("Textposition"), "", false);
                return;
            }
            // Lieferanschrift
            Lieferanschrift l = Obj as Lieferanschrift;
            if (l != null)
            {
                Beleg.History.LogPositionHinzugefügt(
                    Sprachtools.Translate("Lieferanschrift"), l.ToString(), false);
                return;
            }
            // Unhandled item types throw here as well, after no history entry has been written.
            throw new NotImplementedException();
        }

    }
}
