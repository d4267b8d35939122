/*
 * Lists the scopes a task search can run over.
 */
using WindowsControlLibrary.Base;

namespace ProjektModul.Aufgaben
{
    public enum AufgabenSuchmodus
    {
        Projekte,
        AufgabenOhneProjekte,
        AlleAufgaben,
        ProjektlosAufgabenAusserhalb,
    }
}
