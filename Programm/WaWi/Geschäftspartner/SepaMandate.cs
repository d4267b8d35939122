/*
 * Holds the SEPA mandate of one business partner in table sepamandate. The constructor loads that
 * partner's row; if there is none, the fields keep their default values. Speichern inserts a row,
 * überschreiben updates it by ID and Löschen deletes it by ID, and the caller chooses which one to
 * call. The public field datenbankoperation starts as Nichts and is not read anywhere in this
 * class.
 */
using System.Linq;
using System.Text;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using FiBuModul.Base;

namespace WaWi.Geschäftspartner
{
    public class SepaMandate
    {
        public Geschäftspartner kunde;
        public User user;
        private DbConnection dbConn;
        public Datenbankoperation datenbankoperation;
        
        private ZephirDate datumUnterschrift;
        private int sepaID;

        private string bemerkungen;

        public SepaMandate(Geschäftspartner Kunde, User User)
        {
            kunde = Kunde;
            user = User;
            dbConn = user.Datenbankverbindung;
            datenbankoperation = Datenbankoperation.Nichts;
            Laden();
        }
        public ZephirDate DatumUnterschrift
        {
            get
            {
                return datumUnterschrift;
            }
            set
            {
                datumUnterschrift = value;
            }
        }
        public int ID
        {
            get
            {
                return sepaID;
            }
            set
            {
                sepaID = value;
            }
        }
        public string Bemerkungen
        {
            get
            {
                return bemerkungen;
            }
            set
            {
                bemerkungen = value;
            }
        }
        public enum Datenbankoperation
        {
            Nichts,
            Einfügen,
            Überschreiben,
            Löschen
        }
        private void Laden()
        {
            // Limit 1 means the loop runs at most once. With no row, sepaID stays 0.
            using(IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM sepamandate WHERE KundenID=" + kunde.ID.ToString() + " Limit 1"))
            {
                while (reader.Read())
                {

                    sepaID = reader.GetInt32("MandatID");
                    datumUnterschrift = reader.GetZephirDate("dateUnterschrift");
                    bemerkungen = reader.GetString("aBemerkungen");
                }
            }
        }
        public void  Löschen()
        {
 	        dbConn.nonquery("delete from sepamandate where MandatID=" + sepaID.ToString());
        }
        public void Speichern()
        {
            // Every call inserts a new row, even when one was loaded, and replaces sepaID with the
            // new ID.
            sepaID = dbConn.InsertValues_ID("sepamandate", new Parameter("KundenID", kunde.ID), new Parameter("dateUnterschrift", datumUnterschrift), new Parameter("aBemerkungen", bemerkungen));
        }
        public void überschreiben()
        {
            // Only the date and remarks are updated; KundenID is left as stored.
            dbConn.UpdateValues("sepamandate", "MandatID=" + sepaID.ToString(), new Parameter("dateUnterschrift", datumUnterschrift), new Parameter("aBemerkungen", bemerkungen));
        }
    }

}
