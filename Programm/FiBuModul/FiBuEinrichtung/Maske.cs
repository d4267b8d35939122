namespace FiBuModul.FiBuEinrichtung
{
    /// <summary>
    /// Eingabemaske der Buchungserfassung, wie sie in den FiBu-Parametern steht (Spalte eMaske der
    /// Tabelle fibuparameter); der Wert wird gelesen und unverändert zurückgeschrieben.
    /// </summary>
    public enum Maske
    {
        Standard = 0
    }
}
