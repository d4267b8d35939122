/*
 * Defines fixed column references for the article search result, each bound to a table alias so
 * that a query builder can select and sort by them. Five private aliases cover variants, base
 * articles, customers (used twice) and customer article data. Every public column pairs one of
 * those aliases with a physical column name. Any query that uses these columns must join its
 * tables under exactly these alias names, or the column references will not resolve.
 */
using System;
using DatabaseLibrary.Dal;
using Fenvito.Dal.Schema;

namespace WaWi.Artikel.Artikelstamm.Artikelsuche
{
    /// <summary>
    /// Columns for use with the AF search
    /// </summary>
    public class ResultColumns
    {
        /// <summary>
        /// Static initializers run in textual order, so the alias fields must stay above the
        /// columns that use them. If they were moved below, the columns would be built with a null
        /// table.
        /// </summary>
        private static readonly Table defv = Tables.Varianten.CreateAlias("defv");
        private static readonly Table a = Tables.Basisartikel.CreateAlias("a");
        /// <summary>
        /// h and l are two aliases of the same customer table, so one query can join it once as
        /// manufacturer and once as supplier. Hersteller and Lieferant both read aFirm1, but from
        /// different joined rows.
        /// </summary>
        private static readonly Table h = Tables.Kunden.CreateAlias("h");
        private static readonly Table l = Tables.Kunden.CreateAlias("l");
        /// <summary>
        /// Customer-specific article table, used only as the source of Kundenartikelnummer.
        /// </summary>
        private static readonly Table kka = Tables.Kundenartikelstamm.CreateAlias("kka");

        public static readonly TableColumn Artikelnummer = new TableColumn(defv, "aArtikelnummer");
        public static readonly TableColumn Artikelnummer2 = new TableColumn(defv, "aArtikelnummer2");
        public static readonly TableColumn Herstellerartikelnummer = new TableColumn(defv, "aHerstellernummer");
        public static readonly TableColumn Kundenartikelnummer = new TableColumn(kka, "aNummer");
        public static readonly TableColumn Bezeichnung1 = new TableColumn(defv, "aBez");
        public static readonly TableColumn Bezeichnung2 = new TableColumn(defv, "aBeschr");
        public static readonly TableColumn Addon = new TableColumn(defv, "aAddon");
        public static readonly TableColumn Barcode = new TableColumn(defv, "aBarcode");
        public static readonly TableColumn WerkzeugID = new TableColumn(defv, "WerkzeugID");
        public static readonly TableColumn Bestand = new TableColumn(defv, "fpBestand");
        public static readonly TableColumn Bestellt = new TableColumn(defv, "fpBestellt");
        public static readonly TableColumn Verfügt = new TableColumn(defv, "fpVerfuegt");
        public static readonly TableColumn Hersteller = new TableColumn(h, "aFirm1");
        public static readonly TableColumn Lieferant = new TableColumn(l, "aFirm1");
        public static readonly TableColumn Selbstkostenpreis = new TableColumn(defv, "fpEP");
        /// <summary>
        /// The six price-list columns fpPL1 to fpPL6 all come from the variant alias defv, like
        /// stock and cost price.
        /// </summary>
        public static readonly TableColumn PL1 = new TableColumn(defv, "fpPL1");
        public static readonly TableColumn PL2 = new TableColumn(defv, "fpPL2");
        public static readonly TableColumn PL3 = new TableColumn(defv, "fpPL3");
        public static readonly TableColumn PL4 = new TableColumn(defv, "fpPL4");
        public static readonly TableColumn PL5 = new TableColumn(defv, "fpPL5");
        public static readonly TableColumn PL6 = new TableColumn(defv, "fpPL6");
        /// <summary>
        /// From here on the columns come from the base-article alias a rather than from the variant
        /// alias defv.
        /// </summary>
        public static readonly TableColumn Bauform = new TableColumn(a, "aBauform");
        public static readonly TableColumn Matchcode = new TableColumn(a, "aMatchcode");
        public static readonly TableColumn Zeichnungsnummer = new TableColumn(a, "aZeichnungsnummer");
        public static readonly TableColumn Version = new TableColumn(a, "aVersion");
        public static readonly TableColumn VKEinheit = new TableColumn(a, "aVKEinheit");
        public static readonly TableColumn ArtikelTyp = new TableColumn(a, "eArtikelTyp");
        public static readonly TableColumn DatumAngelegt = new TableColumn(a, "dateAngelegt");
        public static readonly TableColumn DatumGeändert = new TableColumn(a, "dateGeaendert");
        public static readonly TableColumn BasisArtikelID = new TableColumn(a, "BasisArtikelID");
        public static readonly TableColumn DateLtzEinkauf = new TableColumn(a, "dateLtzEinkauf");
        public static readonly TableColumn DateLtzVerkauf = new TableColumn(a, "dateLtzVerkauf");            
    }
}
