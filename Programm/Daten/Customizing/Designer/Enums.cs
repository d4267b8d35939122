/*
 * Enumerations for designer fields: data types, nine text alignments listed row by row from top
 * left, and control kinds whose numbers are fixed explicitly.
 */
using System;


namespace Daten.Customizing.Designer
{
    public enum Datentyp { String, Integer, Decimal, DateTime, Boolean }
    public enum TextAusrichtung { Obenlinks, Obenmitte, Obenrechts, Mittenlinks, Mitte, Mittenrechts, Untenlinks, Untenmitte, Untenrechts }
    public enum FeldControlType
    {
        TextBox = 0, ComboBox = 1, CheckBox = 2, DatePicker = 3, NumericBox = 4, Label = 5, MultilineTextBox = 6, ListView = 7, UserControl = 8, GroupBox = 9,  
        MehrsprachenTextTab = 10
    }
}
