/*
 * Holds, in public fields with no logic, a technology's number, descriptions and ID alongside one
 * position and its work step's number and descriptions.
 */
namespace PPS.Planung.Technologien
{
    public class TechnologiePfadEntry
    {

        public TechnologiePfadEntry()
        {

        }

        public string TechnologieNummer;

        public string TechnologieBezeichnung1;

        public string TechnologieBezeichnung2;

        public string Position; 

        public string AGNummer; 

        public string AGBezeichnung1; 

        public string AGBezeichnung2;

        public int TechnologieID; 
    }
}
