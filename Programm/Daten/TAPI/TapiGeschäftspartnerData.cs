/*
 * Holds a business partner's and contact person's names, firm and phone numbers as settable
 * properties, and renders them as one display line through a translated pattern.
 */
using FiBuModul.Base;
using WindowsControlLibrary.Globalization;

namespace Daten.TAPI
{
    public class TapiGeschäftspartnerData
    {
        public GeschäftspartnerTyp GeschäftspartnerTyp { get; set; }
        public int AnsprechpartnerID { get; set; }
        public int GeschäftspartnerID { get; set; }
        public string Anrede { get; set; }
        public string FirmenBezeichnung { get; set; }
        public string FullName { get; set; }
        public string HandyNummerFull { get; set; }
        public string Nummer { get; set; }
        public string TelefonNummerFull { get; set; }
        public string Titel { get; set; }

        public override string ToString()
        {
            // Empty fields leave doubled spaces, e.g. Titel "" gives "Herr  Max von X"; trimming
            // and two replace passes shrink these to "Herr Max von X".
            return Sprachtools.Translate("{0} {1} {2} von {3}", Anrede, Titel, FullName, FirmenBezeichnung)
                .Trim().Replace("  ", " ").Replace("  ", " ");
        }
    }
}
