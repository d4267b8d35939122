using PPS.Einrichtung;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;

namespace Dienst
{
    /// <summary>
    /// FLEX-Service: lädt im eingestellten Abstand (PPS-Einrichtung, FlsServiceIntervallMinuten) die Historie der
    /// Feinplanung (Historie-Plantafel mit ihren Zuordnungen, Einsatzplanung der Maschinen und Arbeitskräfte) neu.
    /// Nur dieser Dienst darf die Historie-Plantafel schreibend öffnen (FlsPlantafel.QueryEditmode).
    /// </summary>
    public class FlsServiceTask : ServiceTask
    {
        public FlsServiceTask() : base(Tools.ZephirServiceTyp.FlsService)
        {
        }

        /// <summary>
        /// Die zuletzt geladene Historie.
        /// </summary>
        public FlsHistorie Historie { get; private set; }

        protected override bool Run()
        {
            Historie = new FlsHistorie(true);
            return true;
        }

        protected override void SetIntervallMinuten()
        {
            IntervallMinuten = PPSEinrichtung.GetEinrichtung().FlsServiceIntervallMinuten;
        }
    }
}
