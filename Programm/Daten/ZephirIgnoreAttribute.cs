using System;

namespace Daten
{
    /// <summary>
    /// Das Feld wird beim XML-Export und -Import übergangen (z. B. IDs, die im Zielmandanten neu vergeben werden).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ZephirIgnoreAttribute : Attribute
    {
    }
}
