using System;

namespace WindowsControlLibrary.Journal
{
    /// <summary>
    /// Die Eigenschaft erscheint im Journal als Spalte mit der Bezeichnung, an der Stelle
    /// Reihenfolge und mit dem Control-Typ zur Anzeige.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class JournalfeldAttribute : Attribute
    {
        public JournalfeldAttribute(string Bezeichnung, int Reihenfolge, Type ControlTyp)
        {
            this.Bezeichnung = Bezeichnung;
            this.Reihenfolge = Reihenfolge;
            this.ControlTyp = ControlTyp;
        }

        public string Bezeichnung { get; }

        public int Reihenfolge { get; }

        public Type ControlTyp { get; }
    }
}
