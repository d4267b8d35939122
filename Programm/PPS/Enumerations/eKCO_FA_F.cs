/*
 * Enumerates functions and prints with None = -1; FunktionArchivieren is 1 and the members after
 * it run implicitly up to AuftragArchivieren = 10.
 */
namespace PPS.Enumerations
{
    public enum eKCO_FA_F
    {
        None = -1,
        FunktionArchivieren = 1,
        DruckMaterial,
        DruckDurchlauf,
        DruckLohn,
        Schnelldruck,
        Schnelldruck_Lohnschein,
        Schnelldruck_ProdDLSchein,
        Schnelldruck_EtikettenDruck,
        Schnelldruck_MaterialListe,
        AuftragArchivieren,
    }
}
