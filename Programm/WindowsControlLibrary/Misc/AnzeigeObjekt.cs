/*
 * Holds an article number and article designation for display, next to an arbitrary object in
 * RealObjekt. GetArtikelData fills both strings from the Varianten row with the given variant ID,
 * reading aArtikelnummer and aBez.
 */
using System.Windows.Forms;
using WindowsControlLibrary;
using DatabaseLibrary;

namespace WindowsControlLibrary.Misc
{
    public class AnzeigeObjekt
    {
        private object o;
        private string ArtikelBezeichnung = "";
        private string ArtikelNummer = "";

        public AnzeigeObjekt() { }

        public string ArtikelBez { get { return ArtikelBezeichnung; } set { ArtikelBezeichnung = value; } }
        public string ArtikelNr { get { return ArtikelNummer; } set { ArtikelNummer = value; } }
        public object RealObjekt { get { return o; } set { o = value; } }

        public void GetArtikelData(int VariantenID)
        {
            DataReaderEx Drx = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT aArtikelnummer, aBez FROM Varianten WHERE VariantenID =" + VariantenID);
            // Without a matching row both strings keep their previous values, which start as empty
            // strings; with several rows the last one read wins.
            while (Drx.Read())
            {
                ArtikelNummer = Drx.GetNullsafeString("aArtikelnummer");
                ArtikelBezeichnung = Drx.GetNullsafeString("aBez");
            }
        }
    }
}
