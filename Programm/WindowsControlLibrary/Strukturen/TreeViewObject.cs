/*
 * Holds one structure record's name, left, right and root values, record ID, structure type and
 * structure ID as plain settable properties with no logic.
 */
namespace WindowsControlLibrary.Strukturen
{
    /// <summary>
    /// Platzhalterobjekt für die Datenbankstruktur
    /// </summary>
    public class TreeViewObject
    {
        public string Bezeichnung { get; set; }
        public int RightValue { get; set;}
	    public int LeftValue { get; set;}
        public int RootValue { get; set;}
	    public int DatensatzID { get; set;}
        public StrukturTyp StrukturTyp { get; set; }
        public int StrukturID { get; set; }
    }
}
