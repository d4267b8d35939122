/*
 * Builds a SQL text that totals consumed quantities per item variant and per 31-day period. The
 * quantities come from documents of type Ausgangsrechnung and from material withdrawals for
 * production order positions. The constructors take the current user, its connection and the
 * database time, and the properties set the filters: category, article number range and single
 * variant. Those properties must be set before GetQueryString, which reads them, sets the window
 * start from the chosen forecast method, and stores the result in Query. Both halves apply the
 * same filters and are joined with UNION ALL.
 */
using System;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using Daten.Wawi;
using Daten.Wawi.ImportExport.IReport;

using WindowsControlLibrary.KategorienControls;
using System.Data;
using System.Windows.Forms;

namespace Disposition.Verbrauchsgesteuert
{
    public class VerbrauchDispo
    {
        private User user;
        private DbConnection dbConn;
        private PrognoseVerfahrenAuswahl progVerf;
        private Kategorie artikelGruppe;

        private DateTime aktDatum;
        /// <summary>
        /// Months back used for the window start when the forecast method matches none of the
        /// branches in GetQueryString.
        /// </summary>
        private int anzPeriode;
        /// <summary>
        /// Window lengths in months for exponential smoothing, moving average and weighted moving
        /// average.
        /// </summary>
        private int anzPExp;
        private int anzPGleit;
        private int anzPGewog;
        /// <summary>
        /// Restricts both halves to one variant, but only when DatensatzToolkit.IsValidID accepts
        /// the value.
        /// </summary>
        private int artikelIdent;
        /// <summary>
        /// An empty string means no bound, so with both bounds empty every article number
        /// qualifies.
        /// </summary>
        private string artikelvon = "";
        private string artikelbis = "";
        /// <summary>
        /// Query returns null until GetQueryString has run.
        /// </summary>
        private string query;

        /// <summary>
        /// Leaves the method and the month counts at their defaults. Callers then rely on
        /// AnzPeriode and the filter properties.
        /// </summary>
        public VerbrauchDispo()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            aktDatum = dbConn.GetDateTime();
        }
        public VerbrauchDispo(PrognoseVerfahrenAuswahl ProgVerf, int AnzPGleit, int AnzPGewog, int AnzPExp)
        {
            progVerf = ProgVerf;
            anzPGleit = AnzPGleit;
            anzPGewog = AnzPGewog;
            anzPExp = AnzPExp;

            user = User.Current;
            dbConn = user.Datenbankverbindung;
            aktDatum = dbConn.GetDateTime();
        }
        /// <summary> 
        //Artikelgruppe
        /// </summary>
        public Kategorie ArtikelGruppe
        {
            get
            {
                return artikelGruppe;
            }
            set
            {
                artikelGruppe = value;
            }
        }

        /// <summary> 
        //Anzahl Perioden/Monate, die ausgewertet werden
        /// </summary>
        public int AnzPeriode
        {
            get
            {
                return anzPeriode;
            }
            set
            {
                anzPeriode = value;
            }
        }
  
        /// <summary> 
        //für den einzelnen Artiken wenn angegeben
        /// </summary>
        public int ArtikelIdent
        {
            get
            {
                return artikelIdent;
            }
            set
            {
                artikelIdent = value;
            }
        }

        public string Artikelbis
        {
            get
            {
                return artikelbis;
            }
            set
            {
                artikelbis = value;
            }
        }

        public string Artikelvon
        {
            get
            {
                return artikelvon;
            }
            set
            {
                artikelvon = value;
            }
        }

        /// <summary> 
        //Abfrage 
        /// </summary>
        public string Query
        {
            get
            {
                return query;
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value stays one string literal inside the
        /// quoted SQL, for example A'1\x becomes A''1\\x. A null argument throws, so callers check
        /// for empty input first.
        /// </summary>
        private static string SqlText(string Wert)
        {
            return Wert.Replace("\\", "\\\\").Replace("'", "''");
        }

        public string GetQueryString()
        {
            string von = "";
            string bis = "";
            //Erstelung Query
            DateTime myDate;
            myDate = dbConn.GetDateTime();
            // Going back N months and then forward one day covers exactly N months up to today.
            // From the 15th with AnzPeriode 3, the window starts on the 16th three months earlier.
            myDate = myDate.AddMonths(-anzPeriode);
            von = DbConnection.DateToDBString(myDate.AddDays(1)); ;
           
            bis = DbConnection.DateToDBString(dbConn.GetDateTime());

            // The chosen forecast method replaces the default window start with its own month
            // count.
            if (progVerf == PrognoseVerfahrenAuswahl.GleitMittelwert)
            {
                myDate = dbConn.GetDateTime();
                myDate = myDate.AddMonths(-anzPGleit);
                von = DbConnection.DateToDBString(myDate.AddDays(1));
            }
            else if (progVerf == PrognoseVerfahrenAuswahl.GewogGleitMittelwert)
            {
                myDate = dbConn.GetDateTime();
                myDate = myDate.AddMonths(-anzPGewog);
                von = DbConnection.DateToDBString(myDate.AddDays(1));
            }
            else if (progVerf == PrognoseVerfahrenAuswahl.ExpGlaetErstOrdnung || progVerf == PrognoseVerfahrenAuswahl.ExpGlaetZweitOrdnung)
            {
                myDate = dbConn.GetDateTime();
                // Exponential smoothing goes back one month more than its setting, so AnzPExp 6
                // looks at 7 months.
                myDate = myDate.AddMonths(-(anzPExp + 1));
                von = DbConnection.DateToDBString(myDate.AddDays(1));
            }

            // Periode is the number of whole days since the window start divided by 31. Days 0 to
            // 30 fall in period 0, and day 40 falls in period 1. ELT picks the unit symbol, name
            // or plural name for modes 1 to 3, and IFNULL falls back to the symbol when ELT gives
            // NULL.
            query = @"SELECT var.VariantenID,var.aArtikelNummer,var.aBez,IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,
SUM(bap.fpMenge) AS MengePeriode,DATEDIFF(b.dateAusgang,'" + von + @"') DIV 31 AS Periode 
FROM einkaufbeleg b 
JOIN einkaufartikelpositionen eap ON b.BelegID=eap.BelegID 
JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID
JOIN varianten var ON var.VariantenID=bap.ArtikelID 
JOIN basisartikel ba ON var.BasisArtikelID=ba.BasisArtikelID 
JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID";
            if (artikelGruppe != null)
            {
                // An inner join, so only variants of the chosen category remain.
                query += " JOIN ArtikelKategorienzuordnung akz ON var.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien k ON akz.KategorienID=k.KategorienID AND k.KategorienID=" + artikelGruppe.ID;
            }
            // Alternative positions are excluded, and only variants with disposition type 2 are
            // counted.
            query += " WHERE b.BelegTyp = " + (int)WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung + @" AND bap.eAlternativPosition = 0 AND var.eDispositionsTyp = 2";
            if (von != null)
            {
                query += " AND b.dateAusgang>='" + von.ToString() + "'";
            }
            if (bis != null)
            {
                query += " AND b.dateAusgang<='" + bis.ToString() + " 23:59:59'";
            }

            if (!string.IsNullOrEmpty(artikelvon))
            {
                // The range is compared as text under the column's collation, so "A10" sorts
                // before "A9".
                query += " AND var.aArtikelNummer>='" + SqlText(artikelvon) + "'";
            }

            if (!string.IsNullOrEmpty(artikelbis))
            {
                query += " AND var.aArtikelNummer<='" + SqlText(artikelbis) + "'";
            }

            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.artikelIdent))
            {
                query += " AND var.VariantenID = " + artikelIdent.ToString();
            }

            // UNION ALL keeps rows identical in every column. Each half groups by item
            // and period, so each half yields one sum per pair.
            query += @"
GROUP BY bap.ArtikelID, Periode
UNION ALL
SELECT fap.KomponentenID, var.aArtikelNummer, var.aBez, IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit, SUM(eez.fpMenge)
AS MengePeriode, DATEDIFF(eez.dateEintrag, """ + von + @""") DIV 31 AS Periode
FROM fertigungsauftragsposition fap
JOIN entnahmeeinlagerungzuo eez ON fap.PositionID=eez.PositionID AND fap.fapgeloeschtid IS NULL 
LEFT JOIN varianten var ON fap.KomponentenID=var.VariantenID 
JOIN basisartikel ba ON var.BasisArtikelID=ba.BasisArtikelID 
JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID";
            if (artikelGruppe != null)
            {
                query += " JOIN ArtikelKategorienzuordnung akz ON var.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien k ON akz.KategorienID=k.KategorienID AND k.KategorienID=" + artikelGruppe.ID;
            }
            // A condition that is always true lets each following filter start with AND.
            query += " WHERE 1=1 ";
            if (von != null)
            {
                query += " AND eez.dateEintrag>='" + von.ToString() + "'";
            }
            if (bis != null)
            {
                query += " AND eez.dateEintrag<='" + bis.ToString() + " 23:59:59'";
            }

            // Only production order positions of type Material count as consumption. Deleted
            // positions are already excluded by the fapgeloeschtid condition in the join.
            query += " AND var.eDispositionsTyp = 2 AND (fap.eTyp = " + (int)WindowsControlLibrary.Interfaces.FapTyp.Material + ")";

            if (!string.IsNullOrEmpty(artikelvon))
            {
                query += " AND var.aArtikelNummer>='" + SqlText(artikelvon) + "'";
            }

            if (!string.IsNullOrEmpty(artikelbis))
            {
                query += " AND var.aArtikelNummer<='" + SqlText(artikelbis) + "'";
            }

            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.artikelIdent))
            {
                // In this half the single-variant filter is applied to KomponentenID, the variant
                // consumed as a component.
                query += " AND fap.KomponentenID = " + artikelIdent.ToString();
            }

            query += @"
GROUP BY fap.KomponentenID, Periode";

            // The same text is stored in the query field, so Query returns it afterwards.
            return query;

        }

    }
}
