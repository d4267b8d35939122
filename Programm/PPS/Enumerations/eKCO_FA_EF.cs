/*
 * Enumerates functions, prints and keys from FunktionDisponieren = 1 up to Listenwechsel = 18,
 * with None = -1.
 */
namespace PPS.Enumerations
{
    public enum eKCO_FA_EF
    {
        None =-1,
        /// <summary>
        /// Later members take implicit consecutive values, so inserting one shifts every value
        /// after it.
        /// </summary>
        FunktionDisponieren=1,
        FunktionEinsteuern,
        FunktionFertigstellen,
        FunktionAussteuern,
        DruckMaterial,
        DruckDurchlauf,
        DruckLohn,
        Schnelldruck,
        Schnelldruck_LohnSchein,
        Schnelldruck_ProdDLSchein,
        Schnelldruck_EtikettenDruck,
        Schnelldruck_MaterialListe,
        Funktionen,
        SucheBeginnen,
        Löschen_1,
        Löschen_2,
        Escape,
        Listenwechsel,
    }
}
