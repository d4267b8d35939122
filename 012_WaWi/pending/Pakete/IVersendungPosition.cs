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

        /// <summary>Verladung, zu der die Sendung gehört.</summary>
        Verladung Verladung { get; }

        /// <summary>Tiefe in der Sendung (die Sendung selbst ist die oberste Ebene).</summary>
        int Level { get; }

        /// <summary>Positionsnummer mit denen aller übergeordneten Ebenen.</summary>
        string VollePositionsnummer { get; }

        /// <summary>Menge einer Unterposition je Einheit dieser Ebene.</summary>
        decimal FaktorUnterposition { get; }

        /// <summary>Neue Unterposition dieser Ebene.</summary>
        Sendung3Position ErzeugePosition(Sendung3PositionTyp Typ);

        void PositionsnummernNeuVergeben();

        void VerschiebePositionIndex(int IndexAlt, int IndexNeu);
    }
}
