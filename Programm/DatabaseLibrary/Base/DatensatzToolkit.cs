namespace DatabaseLibrary.Base
{
    /// <summary>Hilfen für Datensatz-IDs: gültig ist eine ID größer 0 (0 = kein Verweis, -1 = neu, noch nicht gespeichert).</summary>
    public static class DatensatzToolkit
    {
        public static bool IsValidID(this int ID) => ID > 0;

        public static bool IsValidID(this int? ID) => ID.HasValue && ID.Value > 0;

        /// <summary>ID des Datensatzes, 0 wenn es keinen gibt.</summary>
        public static int GetNullSafeID(this object Datensatz) => Datensatz is IDatabaseRow r ? r.ID : 0;

        /// <summary>
        /// Gleich, wenn beide fehlen oder beide dieselbe Datenbankzeile (gleiche ID) sind; andere Objekte werden mit Equals verglichen.
        /// </summary>
        public static bool Vergleich(this object A, object B)
        {
            if (ReferenceEquals(A, B)) return true;
            if (A == null || B == null) return false;
            if (A is IDatabaseRow ra && B is IDatabaseRow rb) return ra.ID == rb.ID;
            return A.Equals(B);
        }
    }
}
