/*
 * Declares a marker attribute with no data. It is sealed, serializable and COM-visible.
 */
using System;
using System.Runtime.InteropServices;

namespace Shopware_6.Json
{
    [ComVisible(true)]
    [Serializable]
    public sealed class NotExportableAttribute : Attribute
    {
        public NotExportableAttribute()
        {
        }
    }
}
