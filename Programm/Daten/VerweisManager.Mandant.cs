using DatabaseLibrary;
using SyneLin;
using WindowsControlLibrary.Globalization;

namespace Daten
{
    public abstract partial class VerweisManager
    {
        // Die Dialoge mit Typen, die noch nicht übersetzt werden (Mandanten-Eintrag, Sprache).

        /// <summary>Lässt eine Sprache aus der Tabelle wählen; der Wert ist ihre ID.</summary>
        public abstract MessageResult<int?> ShowSprachwahlDialog(string Nachricht, ZephirDataTable ZdtSprache, Sprache Sprache, IsoCode IsoCode);

        /// <summary>Fragt die Daten eines neuen Mandanten ab (nach der Vorlage).</summary>
        public abstract bool ShowNeuerMandantDialog(string Titel, MandantenEintrag MeVorlage, out MandantenEintrag MeNeu,
            out string ZephirPasswort, bool ErlaubeDefinitionZumImport, bool NurLesen = false);
    }
}
