using System.Text;
using DatabaseLibrary;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Für den Angebots-PDF-Drucker werden einige Abfragen auf Fertigungsaufträge benötigt
    /// </summary>
    public class LightweightArbeitsgang
    {
        string agBezeichung, agNummer, fapNummer, faNummer;
        WindowsControlLibrary.Interfaces.FertigungsauftragArt faArt;
        int faID, agID;
        private LightweightArbeitsgang() { }

        /// <summary>
        /// Die Bezeichnung des Arbeitsganges
        /// </summary>
        public string AGBezeichung
        {
            get { return agBezeichung; }
        }
        /// <summary>
        /// Die Nummer des Arbeitsganges
        /// </summary>
        public string AGNummer
        {
            get { return agNummer; }
        }
        /// <summary>
        /// Die Fertigungsauftragspositions-Nummer des Arbeitsganges
        /// </summary>
        public string FAPNummer
        {
            get { return fapNummer; }
        }
        /// <summary>
        /// Der zugehörige Fertigungsauftrag
        /// </summary>
        public string FANummer
        {
            get { return faNummer; }
        }
        /// <summary>
        /// Die Art des FA
        /// </summary>
        public WindowsControlLibrary.Interfaces.FertigungsauftragArt FAArt
        {
            get { return faArt; }
        }
        /// <summary>
        /// Die ID des FA
        /// </summary>
        public int FAID
        {
            get { return faID; }
        }
        /// <summary>
        /// Die ID des AGs
        /// </summary>
        public int AGID
        {
            get { return agID; }
        }

        /// <summary>
        /// Die informationen über den Fertigungsauftrag, der im AGDialog geöffnet ist
        /// </summary>
        /// <param name="fapid">Die ID der Fertigungsauftragsposition</param>
        /// <returns>Information über das FA</returns>
        public static LightweightArbeitsgang GetByFAP(int fapid)
        {
            // Only positions with etyp 1 join a work step, so other position types give no row and
            // the method returns null.
            string query = "SELECT fap.apositionsnummer,fa.aauftragnummer,fa.eart,a.aarbeitsgangnummer,a.abezeichnung,a.arbeitsgangid,fa.auftragid "
                + "FROM fertigungsauftragsposition fap JOIN fertigungsauftrag fa on fa.auftragid=fap.auftragid and fap.positionid=" + fapid.ToString()
                + " JOIN arbeitsgang a on a.arbeitsgangid=fap.komponentenid and fap.etyp=1";
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(query))
            {
                if (rd.Read())
                    return new LightweightArbeitsgang
                    {
                        agBezeichung = rd.GetString("abezeichnung"),
                        agNummer = rd.GetString("aarbeitsgangnummer"),
                        fapNummer = rd.GetString("apositionsnummer"),
                        faNummer = rd.GetString("aauftragnummer"),
                        faArt = WindowsControlLibrary.Interfaces.FertigungsauftragArt.GetByID(rd.GetInt32("eart")),
                        faID = rd.GetInt32("auftragid"),
                        agID = rd.GetInt32("arbeitsgangid")
                    };
            }
            return null;
        }
    }
}
