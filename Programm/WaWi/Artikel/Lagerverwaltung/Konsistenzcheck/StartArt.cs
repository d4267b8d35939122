/*
 * Start kind of the consistency check, with the values Leo = 0 and Lv = 1.
 */
using DatabaseLibrary.Base;
using Tools;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using DatabaseLibrary;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public enum StartArt
    {
        Leo,
        Lv
    }
}
