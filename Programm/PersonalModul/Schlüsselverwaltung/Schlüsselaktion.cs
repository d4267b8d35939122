namespace PersonalModul.Schlüsselverwaltung
{
    /// <summary>Aktion, die mit einem Schlüssel ausgeführt wird (nur als Feld des Schlüssels gehalten).</summary>
    public enum Schlüsselaktion
    {
    }
}
