/*
 * Presents a Technologie as an assembly, passing its Bezeichnung and Nummer through; the ID
 * constructor loads the Technologie itself.
 */
using PPS.Planung.Technologien;

namespace PPS.Betriebsmittel;

public class Baugruppe : IBaugruppenInterface
{
    private Technologie technologie;

    public Technologie Technologie => technologie;

    public string Bezeichnung => technologie.Bezeichnung;

    public string Nummer => technologie.Nummer;

    public Baugruppe(Technologie Technologie)
    {
        technologie = Technologie;
    }

    public Baugruppe(int TechnologieID)
    {
        technologie = new Technologie(TechnologieID);
    }
}
