namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Gibt an, welche Seite MirroredDictionary.Add zuerst prüft: den Schlüssel (KeyValue) oder den Wert (ValueKey).
    /// </summary>
    public enum MirroredDictionaryAddOrder
    {
        KeyValue,
        ValueKey
    }
}
