/*
 * Stores and reads named settings in the globalregistry table, keyed by name, group and an
 * optional user id, with each value kept as an invariant-culture string. GetWhere builds the
 * filter that GetRow uses to fetch the first matching row, and that SetValue uses through Exists
 * to choose between update and insert. GetValueOrSet reads and converts a value and writes the
 * default back when no row exists, while GetValue throws instead.
 */
using System;
using System.Collections;
using System.Globalization;
using DatabaseLibrary;
using System.Windows.Forms;

namespace WindowsControlLibrary.RegistryHelper
{
    public static class GlobalRegistryHelper
    {
        // UserID is null when global value is wanted. Otherwise pass a Mitarbeiter
        public static bool Exists(string Name, int? UserID, GlobalGroup Group)
        => GetRow(Name, UserID, Group) != null;

        /// <summary>
        /// Returns the first row matching GetWhere, or null when none match; index 1 of the row
        /// holds aValue.
        /// </summary>
        private static IList GetRow(string Name, int? UserID, GlobalGroup Group)
        {
            IList table = DbConnection.Current.getmore(
                $"SELECT aName, aValue, eGroup, UserID, DateTimeChanged "
              +  "FROM globalregistry "
              + $"WHERE {GetWhere(Name, UserID, Group)}");

            if (table.Count > 0)
                    return (IList)table[0];

            return null;
        }

        public static T GetValueOrSet<T>(string Name, int? UserID, GlobalGroup Group, T DefaultValue)
        {
            IList Row = GetRow(Name, UserID, Group);

            if (Row != null)
            {
                try
                {
                    // For a nullable T such as int?, conversion targets int, because
                    // Convert.ChangeType cannot convert to Nullable<T>.
                    Type underlyingType = Nullable.GetUnderlyingType(typeof(T));

                    if (underlyingType is object)
                    {
                        // A stored null becomes null for a nullable T.
                        if (Row[1] == null)
                            return (T)Row[1];

                        return (T)Convert.ChangeType((string)Row[1], underlyingType, CultureInfo.InvariantCulture);
                    }

                    return (T)Convert.ChangeType((string)Row[1], typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception Excep)
                {
                    // A failed conversion is reported and the default is returned, and the stored
                    // value is left unchanged.
                    Daten.VerweisManager.SendeAusnahme(Excep, "Konvertierungsfehler beim Laden eines Wertes aus der GlobalRegistry-Tabelle");
                    return DefaultValue;
                }
            }

            // When no row exists, the default is stored so that later reads find it.
            SetValue(Name, UserID, Group, DefaultValue);
            return DefaultValue;
        }

        /// <summary>
        /// A missing entry throws InvalidOperationException rather than falling back to a default.
        /// </summary>
        public static T GetValue<T>(string Name, int? UserID, GlobalGroup Group)
        => (T)Convert.ChangeType(
            (string)(GetRow(Name, UserID, Group)
           ?? throw new InvalidOperationException($"Entry '{(Name, UserID, Group)}' not exists in globalregistry."))
            [1], typeof(T), CultureInfo.InvariantCulture);

        /// <summary>
        /// Single quotes in Name are doubled for the SQL literal, so O'Neil becomes 'O''Neil'. A
        /// null UserID uses IS NULL, because = NULL matches no row, and Group is written as its
        /// integer value.
        /// </summary>
        private static string GetWhere(string Name, int? UserID, GlobalGroup Group)
        => $"aName = '{Name?.Replace("'", "''")}' AND eGroup = {(int)Group}" + (
            UserID == null
          ? " AND UserID IS NULL"
          : $" AND UserID = {UserID.Value}" );

        /// <summary>
        /// Updates aValue and DateTimeChanged on the existing row, or inserts a full row. The value
        /// is stored as its invariant-culture string, so 1.5 is stored as "1.5".
        /// </summary>
        public static void SetValue<T>(string Name, int? UserID, GlobalGroup Group, T Value)
        {
            if (Exists(Name, UserID, Group))
                DbConnection.Current.UpdateValues("globalregistry", GetWhere(Name, UserID, Group),
                    new Parameter("aValue", Convert.ChangeType(Value, typeof(string), CultureInfo.InvariantCulture)),
                    new Parameter("DateTimeChanged", DateTime.Now)
                );
            else
                DbConnection.Current.InsertValues("globalregistry",
                    new Parameter("aName", Name),
                    new Parameter("aValue", Convert.ChangeType(Value, typeof(string), CultureInfo.InvariantCulture)),
                    new Parameter("eGroup", (int)Group),
                    new Parameter("UserID", UserID),
                    new Parameter("DateTimeChanged", DateTime.Now)
                );
        }
    }
}
