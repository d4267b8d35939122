/*
 * Defines three join kinds as EnumWrapper instances with IDs 0 to 2 and translated labels. GetByID
 * and GetValues delegate to the base class's lookup by type and cast the results.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
    public class JoinType : EnumWrapper
    {
        /// <summary>
        /// Nicht verknüpft
        /// </summary>
        public static readonly JoinType Disjoint = new JoinType(0, Sprachtools.Translate("Nicht verknüpft"));
        /// <summary>
        /// Innere Verknüpfung
        /// </summary>
        public static readonly JoinType InnerJoin = new JoinType(1, Sprachtools.Translate("Innere Verknüpfung"));
        /// <summary>
        /// Linksseitige Verknüpfung
        /// </summary>
        public static readonly JoinType LeftJoin = new JoinType(2, Sprachtools.Translate("Linksseitige Verknüpfung"));

        private JoinType(int id, string bez)
            : base(id, bez, null)
        {
        }

        public static JoinType GetByID(int val)
        {
            return (JoinType)EnumWrapper.GetByID(typeof(JoinType), val);
        }

        public static JoinType[] GetValues()
        {
            return (JoinType[])EnumWrapper.GetValues(typeof(JoinType));
        }

        /// <summary>
        /// Works on the raw ID rather than a JoinType. InnerJoin gives a centred dot, LeftJoin a
        /// left arrow, and Disjoint or any unknown ID gives three spaces.
        /// </summary>
        public static string Picto(int val)
        {
            if (val == JoinType.InnerJoin.ID)
                return " ● ";
            if (val == JoinType.LeftJoin.ID)
                return "◄ ";
            return "   ";
        }
    }
}
