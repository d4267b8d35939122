namespace WaWi.Belege.Base
{
    /// <summary>
    /// Art einer Belegüberführung (<see cref="Belegüberführung.ÜberführungStarten"/>).
    /// </summary>
    public enum ÜberführungsTyp
    {
        /// <summary>Alle Positionen mit ihrer ganzen noch offenen Menge.</summary>
        Komplettüberführung = 0
    }
}
