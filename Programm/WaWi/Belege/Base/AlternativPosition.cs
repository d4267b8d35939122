/*
 * Defines a closed set of three position kinds, Normal, Alternativ and Optional, on top of
 * EnumWrapper. Each kind has a numeric ID and a translated display name. Überschrift maps a kind
 * to a translated heading label. GetByID and GetValues narrow the base-class lookups to this type.
 */
using System.Windows.Forms;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    public class AlternativPosition : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// Private, so the three static instances below remain the only values.
        /// </summary>
        private AlternativPosition(int id, string bez)
            : base(id, bez)
        { }

        public string Überschrift
        {
            get
            {
                // Comparison is by reference against the static instances; Normal and any other
                // value get an empty heading.
                if (this == AlternativPosition.Normal) return "";
                if (this == AlternativPosition.Alternativ) return WindowsControlLibrary.Globalization.Sprachtools.Translate("alternativ:");
                if (this == AlternativPosition.Optional) return WindowsControlLibrary.Globalization.Sprachtools.Translate("optional:");
                return "";
            }
        }

        public readonly static AlternativPosition Normal = new AlternativPosition(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Normal"));
        public readonly static AlternativPosition Alternativ = new AlternativPosition(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Alternativ"));
        public readonly static AlternativPosition Optional = new AlternativPosition(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Optional"));

        public new static AlternativPosition GetByID(int val)
        {
            return (AlternativPosition)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(AlternativPosition), val);
        }

        public new static AlternativPosition[] GetValues()
        {
            return (AlternativPosition[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(AlternativPosition));
        }
    }
}
