/*
 * Declares building a withdrawal or storage assignment for a storage place, order and position,
 * chosen by IstEntnahme, plus withdrawal and return.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
    public interface IMaterialentnahmescheinWCL
    {
        void GenerateEntnahmeEinlagerungZuordnung(int Lagerplatzid, int AuftragID, int FapID, decimal Menge, bool IstEntnahme);
        void Entnahme(bool AutoEntnahme);
        void Rückgabe();
    }
}
