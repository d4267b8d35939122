using System.Collections.Generic;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Ergebnis eines eingelesenen GAEB-Dokuments: liest die Positionen (.83) bzw. die Preise (.84) einer Datei
    /// und überträgt sie in den Beleg (GAEBImportBeleg).
    /// </summary>
    public interface IGAEBImport
    {
        /// <summary>Der Beleg, in den die Positionen kommen (bei den XML-Formaten nach dem Deserialisieren gesetzt).</summary>
        IBeleg Beleg { get; set; }

        /// <summary>Liest die Positionen des Leistungsverzeichnisses aus der Datei.</summary>
        void ImportArtikelVonDatei(string Datei, int Codepage);

        /// <summary>Erzeugt die Artikel- und Textpositionen im Beleg; gibt die Anzahl der erzeugten Positionen zurück.</summary>
        int ErzeugePositionen(IBeleg Beleg);

        /// <summary>Liest die Einheitspreise einer Angebotsdatei, je Positionsnummer (OZ).</summary>
        Dictionary<string, decimal> ImportPreiseVonDatei(string Datei);

        /// <summary>Setzt die Preise in die Artikelpositionen des Belegs mit der gleichen alternativen Positionsnummer.</summary>
        void MatchPreiseInBeleg(IBeleg Beleg, Dictionary<string, decimal> Preise);
    }
}
