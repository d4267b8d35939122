using System;

namespace WindowsControlLibrary.Journal
{
    /// <summary>
    /// Die Klasse erscheint im Journal als eigener Typ mit Schlüssel, Bezeichnung, Modul (<see cref="Module"/>)
    /// und Optionen (<see cref="JournaltypOptions"/>); ihre Spalten tragen <see cref="JournalfeldAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class JournaltypAttribute : Attribute
    {
        public JournaltypAttribute(string Schlüssel, string Bezeichnung, int Modul, int Optionen)
        {
            this.Schlüssel = Schlüssel;
            this.Bezeichnung = Bezeichnung;
            this.Modul = Modul;
            this.Optionen = (JournaltypOptions)Optionen;
        }

        public string Schlüssel { get; }

        public string Bezeichnung { get; }

        public int Modul { get; }

        public JournaltypOptions Optionen { get; }
    }
}
