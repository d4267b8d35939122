/*
 * Carries the data for one fax job as plain strings. The constructor fills the client's fax number
 * and the user's full name only when a current user exists. Otherwise every field starts null.
 */
using WindowsControlLibrary.Mandanten;

namespace FormularModul.CRXI_R2
{
    public class StructFAX
    {
        public string Betreff;
        public string MandFax;
        public string TmpFile;
        public string Filename;
        public string Username;
        public string ZielNummer;
        public string Druckername;
        public string FormatLayout;
        
        public StructFAX()
        {
            var VorgangsUser = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            if (VorgangsUser != null)
            {
                MandFax = Mandant.Current.Fax;
                Username = VorgangsUser.VollName;
            }
        }
    } // StructFAX
}
