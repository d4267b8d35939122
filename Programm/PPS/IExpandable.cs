/*
 * Lets an object load and expose lists of referenced Ressource objects.
 */
using PPS.Ressourcen;
using System.Collections.Generic;




namespace PPS
{
    public interface IExpandable
    {
        List<Ressource> ReferenzierteObjekteLaden();
        List<Ressource> ReferenziertePositionen
        { get; }
    }
}
