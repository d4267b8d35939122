using System;

namespace DatabaseLibrary.Misc
{
    /// <summary>
    /// Deutscher Anzeigename einer Eigenschaft, der für die Oberfläche übersetzt wird (z.B. "ABC-Kennzahl").
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ZephirLocalizableAttribute : Attribute
    {
        public ZephirLocalizableAttribute(string Text)
        {
            this.Text = Text;
        }

        /// <summary>Der deutsche Text (Schlüssel der Übersetzung).</summary>
        public string Text { get; }
    }
}
