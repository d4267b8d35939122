using System;

namespace DatabaseLibrary.Misc
{
    /// <summary>
    /// Das Feld oder die Eigenschaft wird beim Serialisieren (und Vergleichen) eines Objekts übergangen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ZephirNonSerialisableAttribute : Attribute
    {
    }
}
