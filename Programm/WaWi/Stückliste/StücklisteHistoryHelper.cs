/*
 * Turns bill-of-materials positions into log text and history entries for a Stückliste.
 * FormatLogString gives a short label per position. The three Item methods record a changed,
 * deleted or added position in Stklst.History under a kind name, with the position number, an
 * empty string or the sub-list number.
 */
using System;
using WaWi.Artikel;
using WindowsControlLibrary.Belege;

namespace WaWi.Stückliste {
    public class StücklisteHistoryHelper {
        /// <summary>
        /// Private constructor, so no instance can be created from outside; only the static members
        /// are usable.
        /// </summary>
        private StücklisteHistoryHelper() { }

        /// <summary>
        /// Articles format as "number [name]", with "*" in place of the number when ArtikelID is
        /// -1; sub-lists as "SL_Nummer [SL_Bezeichnung]"; any other kind gives "". Only a null
        /// position reaches the throw.
        /// </summary>
        public static string FormatLogString(StücklistenPosition Pos) {
            if (Pos != null)
                switch (Pos.Art) {
                    case PositionsTyp.Artikel:
                        return string.Format("{0} [{1}]", Pos.ArtikelID == -1 ? "*" : Pos.Artikelnummer,
                            Pos.Bezeichnung);
                    case PositionsTyp.Stückliste:
                        return string.Format("{0} [{1}]", Pos.Stückliste.SL_Nummer, Pos.Stückliste.SL_Bezeichnung);
                    default:
                        return ""; // Dummy for TextPos
                }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Obj must be a StücklistenPosition of kind article, text or sub-list; null, any other
        /// object type or any other Art throws NotImplementedException.
        /// </summary>
        public static void ItemGeändert(Stückliste Stklst, object Obj) {
            StücklistenPosition pos = Obj as StücklistenPosition;
            if (pos != null) {
                if (pos.Art == PositionsTyp.Artikel) {
                    Stklst.History.LogPositionGeändert("Artikelposition", pos.Position.ToString(), false);
                    return;
                }
                if (pos.Art == PositionsTyp.Text) {
                    Stklst.History.LogPositionGeändert("Textposition", "", false);
                    return;
                }
                if (pos.Art == PositionsTyp.Stückliste) {
                    Stklst.History.LogPositionGeändert("Stückliste", pos.Stückliste.SL_Nummer, false);
                    return;
                }
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same dispatch and throw rules as ItemGeändert, but records a deletion.
        /// </summary>
        public static void ItemGelöscht(Stückliste Stklst, object Obj) {
            StücklistenPosition pos = Obj as StücklistenPosition;
            if (pos != null) {
                if (pos.Art == PositionsTyp.Artikel) {
                    Stklst.History.LogPositionGelöscht("Artikelposition", pos.Position.ToString(), false);
                    return;
                }
                if (pos.Art == PositionsTyp.Text) {
                    Stklst.History.LogPositionGelöscht("Textposition", "", false);
                    return;
                }
                if (pos.Art == PositionsTyp.Stückliste) {
                    Stklst.History.LogPositionGelöscht("Stückliste", pos.Stückliste.SL_Nummer, false);
                    return;
                }
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same dispatch and throw rules as ItemGeändert, but records an addition.
        /// </summary>
        public static void ItemHinzugefügt(Stückliste Stklst, object Obj) {
            StücklistenPosition pos = Obj as StücklistenPosition;
            if (pos != null) {
                if (pos.Art == PositionsTyp.Artikel) {
                    Stklst.History.LogPositionHinzugefügt("Artikelposition", pos.Position.ToString(), false);
                    return;
                }
                if (pos.Art == PositionsTyp.Text) {
                    Stklst.History.LogPositionHinzugefügt("Textposition", "", false);
                    return;
                }
                if (pos.Art == PositionsTyp.Stückliste) {
                    Stklst.History.LogPositionHinzugefügt("Stückliste", pos.Stückliste.SL_Nummer, false);
                    return;
                }
            }
            throw new NotImplementedException();
        }
    }
}
