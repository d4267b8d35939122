using System;

// ReSharper disable once CheckNamespace
namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Holds the character positions of a left and a right bracket.
    /// </summary>
    public class GKlammer
    {
        /// <summary>
        /// Index des Zeichen der linken Klammer.
        /// </summary>
        public int LeftIndex { get; set; }

        /// <summary>
        /// Index des Zeichen der rechten Klammer.
        /// </summary>
        public int RightIndex { get; set; }

        public GKlammer()
        {
        }

        /// <summary>
        /// Erstellt Klammer.
        /// </summary>
        /// <param name="Lindex">Das 1. Zeichen</param>
        /// <param name="Rindex">Das 2. Zeichen</param>
        public GKlammer(int Lindex, int Rindex)
        {
            // Equal indices are allowed.
            if (Lindex > Rindex) { throw new ArgumentException("Wrong Index Parameter"); }

            LeftIndex = Lindex;
            RightIndex = Rindex;
        }

        public GKlammer(int Lindex)
        {
            LeftIndex = Lindex;
            // Only the left bracket is known, so RightIndex is set to -1.
            RightIndex = -1;
        }

    }
}
