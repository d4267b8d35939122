/*
 * Builds fixed column references for a business-partner search query over aliased customer,
 * address, contact-person, credit and country tables. The aliases and the named columns are static
 * fields created once, while the Land property returns a new country-name column on every read,
 * chosen by the current user's language code.
 */
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Benutzerverwaltung;
using Fenvito.Dal;

namespace WaWi.Geschäftspartner.Geschäftspartnersuche
{
    public class ResultColumns
    {
        public ResultColumns()
        {

        }
        /// <summary>
        /// Static field initializers run in textual order, so these alias fields must stay above
        /// the columns that pass them in; moved below, the columns would be built with null tables.
        /// </summary>
        private static Table k = Fenvito.Dal.Schema.Tables.Kunden.CreateAlias("k");
        private static Table a = Fenvito.Dal.Schema.Tables.Anschrift.CreateAlias("a");
        private static Table ap = Fenvito.Dal.Schema.Tables.Ansprechpartner.CreateAlias("ap");
        private static Table aa = Fenvito.Dal.Schema.Tables.Anschrift.CreateAlias("aa");
        private static Table bo = Fenvito.Dal.Schema.Tables.Bonitaet.CreateAlias("bo");
        private static Table l = Fenvito.Dal.Schema.Tables.Land.CreateAlias("l");

        public static readonly TableColumn Nummer = new TableColumn(k, "Nummer");
        public static readonly TableColumn Status = new TableColumn(k, "eStatus");
        public static readonly TableColumn Firma1 = new TableColumn(k, "aFirm1");
        public static readonly TableColumn Firma2 = new TableColumn(k, "aFirm2");
        public static readonly TableColumn Telefon = new TableColumn(k, "aTelefon");
        public static readonly TableColumn Vorwahl = new TableColumn(k, "aTelefonVorw");
        public static readonly TableColumn Mobil = new TableColumn(k, "aMobil");
        public static readonly TableColumn MobilVorw = new TableColumn(k, "aMobilVorw");
        public static readonly TableColumn Email = new TableColumn(k, "aEmail");
        public static readonly TableColumn GeschäftspartnerID = new TableColumn(k, "KundenID");
        public static readonly TableColumn DateLetzteRechnung = new TableColumn(k, "dateLtzRechnung");
        public static readonly TableColumn PLZ = new TableColumn(a, "aPLZ");
        public static readonly TableColumn Ort = new TableColumn(a, "aOrt");
        public static readonly TableColumn Strasse = new TableColumn(a, "aStrasse");
        public static readonly TableColumn Bundesland = new TableColumn(a, "aBundesland");
        /// <summary>
        /// Kreditlimit is the one column read from the bo alias, and IDNummer maps to the UST
        /// column of the customer table.
        /// </summary>
        public static readonly TableColumn Kreditlimit = new TableColumn(bo, "fpKreditLimit");
        public static readonly TableColumn IDNummer = new TableColumn(k, "UST");
        public static readonly TableColumn Steuernummer = new TableColumn(k, "aSteuernr");

        public static TableColumn Land
        {
            get
            {
                try
                {
                    // Any exception here, for instance when User.Current is null, falls to the
                    // catch, which returns the same German default column.
                    switch (User.Current.IsoCode.ToString())
                    {
                        case "spa":
                            return new TableColumn(l, "aLandnameSPA");
                        case "eng":
                            return new TableColumn(l, "aLandnameENG");
                        case "fre":
                            return new TableColumn(l, "aLandnameFRE");
                        case "ger":
                        // ger and every code not listed share the default aLandname column, so a
                        // user with code ita gets it as well.
                        default:
                            return new TableColumn(l, "aLandname");
                    }
                }
                catch
                {
                    return new TableColumn(l, "aLandname");
                }
            }
        }
    }
}
