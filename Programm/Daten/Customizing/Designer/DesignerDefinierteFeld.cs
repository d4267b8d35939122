/*
 * A database record for one field placed on a designer mask, keyed by DefinierteFeldID and linked
 * to its mask through MaskenID. LoadFieldsRaw and GetSaveParameter map the properties to the same
 * columns, storing Width and Height as Breite and Hoehe. The static Definition supplies the table
 * name, key column and the factory used for loaded rows. LoadByMaskenID fetches all rows of one
 * mask, and CreateCopy yields a copy without an ID, which the mask uses when it rewrites its
 * fields.
 */
using System.Collections.Generic;
using System.Data;

namespace Daten.Customizing.Designer
{
    public class DesignerDefinierteFeld : DatabaseLibrary.Base.Datensatz
    {
        public string FieldId { get; set; } = string.Empty;
        public string LabelOverride { get; set; } = string.Empty;

        /// <summary>
        /// Builds a record without an ID, as used for new placements and by CreateCopy.
        /// </summary>
        public DesignerDefinierteFeld(string fieldId = "") : base(null)
        {
            FieldId = fieldId;
        }

        public DesignerDefinierteFeld(int ID, bool Load = true) : base(ID, Load, null)
        {
        }

        public int MaskenID { get; set; }
        public int XKoordinate { get; set; }
        public int YKoordinate { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool ReadOnlyOverride { get; set; }
        public TextAusrichtung TextAusrichtungOverride { get; set; }

        public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition => Definition;

        /// <summary>
        /// Copies every stored property except the ID, because it goes through the fieldId
        /// constructor; the mask's SavePost relies on this to store the fields afresh under its own
        /// ID.
        /// </summary>
        public DesignerDefinierteFeld CreateCopy()
        {
            return new DesignerDefinierteFeld(FieldId)
            {
                MaskenID = MaskenID,
                XKoordinate = XKoordinate,
                YKoordinate = YKoordinate,
                Width = Width,
                Height = Height,
                LabelOverride = LabelOverride,
                ReadOnlyOverride = ReadOnlyOverride,
                TextAusrichtungOverride = TextAusrichtungOverride
            };
        }

        public static List<DesignerDefinierteFeld> LoadByMaskenID(int maskenID)
        {
            // The int mask ID is formatted into the WHERE clause, and rows come back ordered by
            // the primary key column.
            return Definition.Load(string.Format("WHERE MaskenID = {0}", maskenID), "ORDER BY " + Definition.PrimaryColumnName);
        }

        protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx RD)
        {
            MaskenID = RD.GetInt32("MaskenID");
            FieldId = RD.GetString("aFieldId");
            XKoordinate = RD.GetInt32("xKoordinate");
            YKoordinate = RD.GetInt32("yKoordinate");
            Width = RD.GetInt32("Breite");
            Height = RD.GetInt32("Hoehe");
            // The nullable override columns fall back to defaults: an empty label, not read-only,
            // and alignment value 0.
            LabelOverride = RD.IsDBNull("aLabelOverride") ? string.Empty : RD.GetString("aLabelOverride");
            ReadOnlyOverride = !RD.IsDBNull("bReadOnlyOverride") && RD.GetBoolean("bReadOnlyOverride");
            TextAusrichtungOverride = (TextAusrichtung)(RD.IsDBNull("eTextAusrichtungOverride") ? 0 : RD.GetInt32("eTextAusrichtungOverride"));
        }
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            // Column names must match those read in LoadFieldsRaw; the alignment enum is stored as
            // its int value.
            return new[]
            {
    new DatabaseLibrary.Parameter("MaskenID", MaskenID),
    new DatabaseLibrary.Parameter("aFieldId", FieldId),
    new DatabaseLibrary.Parameter("xKoordinate", XKoordinate),
    new DatabaseLibrary.Parameter("yKoordinate", YKoordinate),
    new DatabaseLibrary.Parameter("Breite", Width),
    new DatabaseLibrary.Parameter("Hoehe", Height),
    new DatabaseLibrary.Parameter("aLabelOverride", LabelOverride),
    new DatabaseLibrary.Parameter("bReadOnlyOverride", ReadOnlyOverride),
    new DatabaseLibrary.Parameter("eTextAusrichtungOverride", (int)TextAusrichtungOverride)
};
        }

        public static WindowsControlLibrary.Base.Helper.TableDefinition<DesignerDefinierteFeld> Definition { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition<DesignerDefinierteFeld>("DesignerDefinierteFeld", "DefinierteFeldID", (id, load) => new DesignerDefinierteFeld(id, load), WindowsControlLibrary.Globalization.Sprachtools.Translate("Designer definiertes Feld"));
    }
}
