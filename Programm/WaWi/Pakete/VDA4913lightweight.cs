using System;
using System.Collections.Generic;
using System.Data;

using DatabaseLibrary;

namespace WaWi.Pakete
{
    /// <summary>
    /// Stellt einen gespeicherten VDA4913 Datensatz dar
    /// </summary>
    public class VDA4913lightweight
    {
        DateTime übertragung;
        int id;
        int übertragungsNr;
        /// <summary>
        /// Initialised to an empty string so that Kunde is never null on an instance created
        /// without reading a row.
        /// </summary>
        string kunde = "";

        VDA4913lightweight() { }

        /// <summary>
        /// Das Datum, an dem die Datenübermittlung geschah
        /// </summary>
        public DateTime Übertragung { get { return this.übertragung; } }

        /// <summary>
        /// Die Kennung des Datensatzes
        /// </summary>
        public int ID { get { return this.id; } }

        /// <summary>
        /// Die Zahl, welche aus der Kundenartikelnummer der Datenübermittlung bezogen wurde
        /// </summary>
        public int ÜbertragungsNr { get { return this.übertragungsNr; } }

        /// <summary>
        /// Die Beschreibung des Kunden, an den die Daten gesendet wurden
        /// </summary>
        public string Kunde { get { return this.kunde; } }

        /// <summary>
        /// Gibt eine Liste der übertragenen VDA4913 Einträge einer Verladung zurück
        /// </summary>
        /// <param name="Verladungid">Die Kennung der Verladung</param>
        public static List<VDA4913lightweight> GetByVerladung(int Verladungid)
        {
            List<VDA4913lightweight> res = new List<VDA4913lightweight>();

            // Without an ORDER BY, the rows come back in the order the database returns them.
            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT vda4913datensatzid,akundenbez,dtuebertragung,uenum FROM vda4913datensatz WHERE verladungid=" + Verladungid.ToString()))
                while (dr.Read())
                {
                    VDA4913lightweight res2 = new VDA4913lightweight();
                    res2.id = dr.GetInt32("vda4913datensatzid");
                    // dtuebertragung and uenum are read with non-nullsafe getters, so a row where
                    // either is NULL cannot be loaded this way.
                    res2.übertragung = dr.GetDateTime("dtuebertragung");
                    res2.übertragungsNr = dr.GetInt32("uenum");
                    res2.kunde = dr.GetString("akundenbez");
                    res.Add(res2);
                }

            return res;
        }
    }
}
