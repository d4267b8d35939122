namespace DatabaseLibrary
{
    /// <summary>
    /// Explicit values skip 2 and 3. New members need their own explicit numbers.
    /// </summary>
    public enum GlobalGroup
    {
        None = 0,
        Measure = 1,
        // Paketstände, die die Paketverwaltung (PaketManager) selbst pflegt
        Intern = 2,
        Performance = 4,
        Diagnose = 5,
        Admin = 6,
        Services = 7,
        // Einstellungen ohne eigene Gruppe (Farbauswahl), der Basis (Freeze-Analyse) und das Protokoll des Datencaches
        Default = 8,
        Zephir_Basis = 9,
        DataCache = 10
    }
}
