/*
 * Holds one sub-position as a plain mutable record: a PosTyp plus designation, number and position
 * number. Each field is read and written through a property with no checks.
 */
namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Struktur der Zwischenpositionen
    /// </summary>
    public class Unterpositionen
    {
        PosTyp typ;
        string bezeichnung;
        string nummer;
        string posnr;

        /// <summary> 
        /// Standardkonstruktor
        /// </summary> 
        public Unterpositionen() 
        {
            // The three strings start empty rather than null, so readers can use them without a
            // null check. typ is not set here and stays null until the Typ setter is called.
            nummer = "";
            bezeichnung = "";
            posnr = "";
        }

        /// <summary> 
        /// Positiontyp
        /// </summary>
        public PosTyp Typ
        {
            get { return typ; }
            set { typ = value; }
        }
        /// <summary> 
        /// Bezeichnung
        /// </summary>
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        /// <summary> 
        /// Nummer
        /// </summary>
        public string Nummer
        {
            get { return nummer; }
            set { nummer = value; }
        }
        /// <summary> 
        /// Positionsnummer
        /// </summary>
        public string PosNr
        {
            get { return posnr; }
            set { posnr = value; }
        }
    }
}
