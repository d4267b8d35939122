namespace PersonalModul.Schlüsselverwaltung
{
    /// <summary>Status eines Schlüssels (Spalte Status; fehlt er, gilt 0 = verfügbar).</summary>
    public enum Schlüsselstatus
    {
        Verfügbar = 0,
        Ausgeliehen = 1,
        Ausgebucht = 2
    }
}
