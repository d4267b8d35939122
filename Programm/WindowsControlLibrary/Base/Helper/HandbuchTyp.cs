/*
 * Handbook kinds; ZEPHIR_Avenue has value 0 and is the default.
 */
namespace WindowsControlLibrary.Base.Helper
{
    public enum HandBuchTyp { ZEPHIR_Avenue, WaWi, PPS, FiBu, Admin, ZephirGlobal, Avenue, Venue, Revenue, ZephirStandard, AllgemeinInformationen, Änderungsübersicht, Stammdatenverwaltung_Kategorie }
}
