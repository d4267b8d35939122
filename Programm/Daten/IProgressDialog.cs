namespace Daten
{
    /// <summary>
    /// Fortschrittsanzeige einer länger laufenden Arbeit. Jede Stufe wird mit using geöffnet und
    /// beim Dispose wieder geschlossen.
    /// </summary>
    public interface IProgressDialog
    {
        /// <summary>Der Benutzer hat abgebrochen.</summary>
        bool HasAborted { get; }

        /// <summary>Eine Stufe ohne bekannte Länge (Laufband) mit dem Text.</summary>
        IProgressIncrement UseIndefinit(string Text);

        /// <summary>Eine Stufe mit Anzahl Schritten, z. B. "120 Artikel werden importiert".</summary>
        IProgressIncrement UseIncrement(int Anzahl, string Einheit, string Text, int Start = 0);
    }
}
