/*
 * Gives an object a settable Kostenobjekt; IKostenRessource extends this interface.
 */
namespace PPS.Planung
{
    public interface IPPSKostenobjekt
    {
        
            Kostenobjekt Kostenobjekt
        { get; set; }
    }
}
