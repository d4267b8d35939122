/*
 * Export formats numbered 0 (NoFormat) to 12 (EditableRTF). The explicit values fix each number,
 * so a stored integer keeps mapping to the same format.
 */
using CrystalDecisions.Shared;

namespace FormularModul.CRXI_R2
{
    public enum ExportFormatType2
    {
        NoFormat = 0,
        CrystalReport = 1,
        RichText = 2,
        WordForWindows = 3,
        Excel = 4,
        PortableDocFormat = 5,
        HTML32 = 6,
        HTML40 = 7,
        ExcelRecord = 8,
        Text = 9,
        CharacterSeparatedValues = 10,
        TabSeparatedText = 11,
        EditableRTF = 12
    }
}
