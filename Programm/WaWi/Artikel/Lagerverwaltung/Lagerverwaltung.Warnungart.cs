namespace WaWi.Artikel.Lagerverwaltung
{
    public sealed partial class Lagerverwaltung
    {
        /// <summary>
        /// Werte von <see cref="LetzteWarnung"/> (ein int, den die Auslagerung setzt: 0 keine Warnung, 1 Mindestbestand
        /// unterschritten, 2 Warnung negativer Bestand, 4 auf Bestand 0 gekappt). Die Teilentnahme setzt die Auslagerung
        /// ebenfalls als 1; ein Wert für sie allein kommt nirgends vor (8: nächster freier).
        /// </summary>
        public static class Warnungart
        {
            public const int Mindestbestand = 1;
            public const int NegativerLagerbestand = 2;
            public const int LagerbestandNull = 4;
            public const int LagerbestandTeilentnahme = 8;
        }
    }
}
