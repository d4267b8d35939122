/*
 * Holds display data for one production order: target and extra quantities with units, delivery
 * deadline, order type, order ID and numbers, and customer. It has public fields only and no
 * logic.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    public class FeAuftragAnzeige
    {
        public WertEinheit Sollmenge;
        public WertEinheit ZusatzMenge;

        public ZephirDate Lieferfrist;
        public FertigungsauftragArt Art;

        public int AuftragID;
        public string AuftragNr;
        public string BelegNr;
        public string Kunde;

        public FeAuftragAnzeige()
        {

        }
    }
}
