using System;
using DatabaseLibrary;
using Logistik.Transportdienste;

namespace Logistik
{
    /// <summary>
    /// Einstellungen der Logistik (Tabelle logistikeinrichtung, eine Zeile): die Vorgaben, mit denen neue Sendungen
    /// und Pakete angelegt werden. Ohne Zeile oder ohne eingetragene ID gibt es keine Vorgabe (null).
    /// </summary>
    public static class LogistikEinrichtung
    {
        /// <summary>Der Transportdienst, den eine neue Sendung bekommt.</summary>
        public static Transportdienst StandardTransportDienst()
        {
            int id = Einstellung("TransportDienstID");
            return id > 0 ? new Transportdienst(id) : null;
        }

        /// <summary>Die Transportart, die ein neues Paket bekommt.</summary>
        public static Transportart StandardTransportArt()
        {
            int id = Einstellung("TransportArtID");
            return id > 0 ? Transportart.GetByID(id) : null;
        }

        /// <summary>Der Mitarbeiter, der als Packer eines neuen Pakets eingetragen wird.</summary>
        public static PersonalModul.Mitarbeiter StandardPacker()
        {
            int id = Einstellung("PackerID");
            return id > 0 ? new PersonalModul.Mitarbeiter(id, false, true) : null;
        }

        private static int Einstellung(string Spalte)
        {
            object wert = DbConnection.Current.getScalar("SELECT " + Spalte + " FROM logistikeinrichtung LIMIT 1");
            return wert == null || wert is DBNull ? 0 : Convert.ToInt32(wert);
        }
    }
}
