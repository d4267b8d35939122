/*
 * Describes one field offered in the designer: identifier, name, control and data type, required
 * and protected flags, default size, and the WinForms Binding that ties it to data. Feldname and
 * Anzeigename read and write the same backing field, while OriginalControlName keeps the name
 * given to the constructor. Binding and the two data-source objects are excluded from
 * Newtonsoft.Json serialization, so only plain descriptive values are written.
 */
using System.Windows.Forms;

namespace Daten.Customizing.Designer
{
    using System.Drawing;
    using WindowsControlLibrary.Base;

    public class DesignerFeld
    {
        private string id;
        private string feldname;
        private FeldControlType controlTyp;
        private Datentyp datenTyp;
        private bool pflichtfeld;
        private bool Protected;
        private Binding binding;
        private Size size;
        public DesignerFeld(string id, string feldname, FeldControlType controlTyp, Datentyp datenTyp, bool pflichtfeld, bool Protected, Binding binding, TextAusrichtung textAusrichtung, Size size)
        {
            this.id = id;
            this.feldname = feldname;
            this.controlTyp = controlTyp;
            this.datenTyp = datenTyp;
            this.pflichtfeld = pflichtfeld;
            this.Protected = Protected;
            this.binding = binding;
            this.size = size;
            // Set once at construction, so later renames through Feldname or Anzeigename leave it
            // unchanged.
            this.OriginalControlName = feldname;
        }

        public string Id
        {
            get => id;
            set => id = value;
        }

        public string Feldname
        {
            get => feldname;
            set => feldname = value;
        }

        /// <summary>
        /// Shares the field behind Feldname, so setting the display name renames the field too.
        /// </summary>
        public string Anzeigename
        {
            get => feldname;
            set => feldname = value;
        }

        public FeldControlType ControlTyp
        {
            get => controlTyp;
            set => controlTyp = value;
        }

        public Datentyp DatenTyp
        {
            get => datenTyp;
            set => datenTyp = value;
        }

        public bool Pflichtfeld
        {
            get => pflichtfeld;
            set => pflichtfeld = value;
        }

        public bool IstGeschützt
        {
            get => Protected;
            set => Protected = value;
        }

        /// <summary>
        /// Skipped by Newtonsoft.Json, so a deserialized instance has no Binding until one is
        /// assigned.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Binding Binding
        {
            get => binding;
            set => binding = value;
        }

        public Size Standardgröße
        {
            get => size;
            set => size = value;
        }

        public int StandardBreite
        {
            get { return size.Width; }
            // Size is a struct, so the width changes by building a new Size that keeps the current
            // height; StandardHöhe does the same for the height.
            set { size = new Size(value, size.Height); }
        }
        public int StandardHöhe
        {
            get { return size.Height; }
            set { size = new Size(size.Width, value); }
        }

        public bool IsEditable { get; set; }

        public string OriginalControlName { get; set; } = "";

        public string QuellKarteiName { get; set; } = "";

        public string HelpText { get; set; } = "";

        public string FormatString { get; set; } = "";

        public string BoundControlProperty { get; set; } = "";

        public string ValueDataMember { get; set; } = "";
        public string ListDisplayMember { get; set; } = "";
        public string ListValueMember { get; set; } = "";
        public int SortOrder { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public object ValueDataSource { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public object ListDataSource { get; set; }

        /// <summary>
        /// Returns the display name, so controls that show items through ToString list the field by
        /// that name.
        /// </summary>
        public override string ToString()
        {
            return Anzeigename;
        }
    }
}
