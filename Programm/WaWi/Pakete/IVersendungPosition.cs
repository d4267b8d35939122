namespace WaWi.Pakete
{
    /// <summary>
    /// Ebene einer Sendung: die Sendung selbst oder eine ihrer Packstück- und Artikelpositionen.
    /// </summary>
    public interface IVersendungPosition
    {
        int ID { get; }

        Sendung3 Sendung { get; }

        IVersendungPosition Parent { get; }

        /// <summary>Tiefe in der Sendung (die Sendung selbst 0, jede Unterposition eins mehr).</summary>
        int Level { get; }

        /// <summary>Menge je Sendung: das Produkt der Einzelmengen bis hierher.</summary>
        decimal FaktorUnterposition { get; }

        /// <summary>Positionsnummer mit denen aller Ebenen darüber (z.B. 1-2-1).</summary>
        string VollePositionsnummer { get; }

        Verladung Verladung { get; }

        Sendung3Position ErzeugePosition(Sendung3PositionTyp Typ);

        void PositionsnummernNeuVergeben();

        void VerschiebePositionIndex(int IndexAlt, int IndexNeu);
    }
}
