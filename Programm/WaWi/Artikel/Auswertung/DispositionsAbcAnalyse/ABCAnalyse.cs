/*
 * Builds the SQL for an ABC analysis of purchase positions on documents of the types
 * Eingangsrechnung and GutschriftEK, and keeps the A and C thresholds last used in the
 * LagerEinrichtung row with ID 1. The constructor loads those thresholds. Callers then set the
 * procedure, category, article number range and period through the properties and call
 * GetQueryString, which reads all of them and leaves its result in Query. Save writes the current
 * thresholds back. The two EnumWrapper types supply the selectable procedures and disposition
 * kinds.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

namespace WaWi.Artikel.Auswertung.DispositionsAbcAnalyse
{
    /// <summary>
    /// Beschreibung für ABCAnalyse.
    /// </summary>
    public class ABCAnalyse
    {
        #region Membervariablen

        /// <summary>
        /// The user and its connection are taken once in the constructor, and every read and write
        /// of this class goes through that connection.
        /// </summary>
        private User user;
        private DbConnection dbConn;
        private Kategorie artikelGruppe;
        private VerfahrenAuswahl verfAuswahl;
        private ZephirDate zeitraumanfang;
        private ZephirDate zeitraumende;
        /// <summary>
        /// kzahlA is the inclusive lower bound of class A and kzahlC the inclusive upper bound of
        /// class C, and values strictly between them fall into class B.
        /// </summary>
        private decimal kzahlA;
        /// <summary>
        /// The KzahlB1 and KzahlB2 properties do not read these two fields; they derive their
        /// values from kzahlA and kzahlC.
        /// </summary>
        private decimal kzahlB1;
        private decimal kzahlB2;
        private decimal kzahlC;
        private string artikelbis;
        private string artikelvon;
        private string query;
        /// <summary>
        /// Holds the HAVING clause built by the last GetQueryString call, or an empty string when
        /// no class filter applies.
        /// </summary>
        public string queryString;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Requires User.Current to carry a database connection, and Load throws if the settings
        /// row is missing.
        /// </summary>
        public ABCAnalyse()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            Load();
        }

        #endregion

        #region Eigenschaften

        public Kategorie ArtikelGruppe
        {
            get { return artikelGruppe; }
            set { artikelGruppe = value; }
        }
        public VerfahrenAuswahl VerfAuswahl
        {
            get { return verfAuswahl;}
            set { verfAuswahl = value;}
        }
        public ZephirDate Zeitraumanfang
        {
            get { return zeitraumanfang;}
            set { zeitraumanfang = value;}
        }
        public ZephirDate Zeitraumende
        {   
            get { return zeitraumende;}
            set { zeitraumende = value;}
        }
        public decimal KzahlA
        {
            get { return kzahlA; }
            set { kzahlA = value; }
        }
        public decimal KzahlB1
        {
            // Returns the largest B value one currency step below A: with two currency decimals
            // and kzahlA = 100, 1/10^2 = 0.01 gives 99.99.
            get { return kzahlA - (decimal)(1d / Math.Pow(10d, ZephirEinrichtung.GetEinrichtung().WährungsangabenNKS));}
        }
        public decimal KzahlB2
        {
            // Returns the smallest B value one currency step above C: with two currency decimals
            // and kzahlC = 10 this gives 10.01.
            get { return kzahlC + (decimal)(1d / Math.Pow(10d, ZephirEinrichtung.GetEinrichtung().WährungsangabenNKS));}
        }
        public decimal KzahlC
        {
            get { return kzahlC; }
            set { kzahlC = value; }
        }
        public int ID
        {
            // Fixed key of the settings row that Load reads and Save updates.
            get { return 1;}
        }
        public string Artikelbis
        {
            get { return artikelbis; }
            set { artikelbis = value; }
        }
        public string Artikelvon
        {
            get { return artikelvon; }
            set { artikelvon = value; }
        }
        /// <summary>
        /// Returns the last statement built by GetQueryString; GetTabellenGroesse also overwrites
        /// this field.
        /// </summary>
        public string Query
        {
            get { return query; }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Builds the filter for one ABC class first, then the SELECT, and appends the filter as
        /// HAVING after the GROUP BY; it stores the result in Query and queryString as well as
        /// returning it.
        /// </summary>
        public string GetQueryString(ABCKennzahlen ABC, bool Variantenid)
        {
            // Any procedure other than EinzelPreis, GesamtWert included, classifies by the signed
            // total Gesamtsumme instead.
            if(verfAuswahl == VerfahrenAuswahl.EinzelPreis) 
            {
                switch(ABC)
                {
                    case ABCKennzahlen.A:
                        // With kzahlA = 100 and kzahlC = 10, an average of 100 is A, 50 is B and
                        // 10 is C; the boundaries match the abcWert expression below.
                        queryString = " HAVING durchschnittlicherPreis >= " + DbConnection.DecimalToDBDecimal(kzahlA);
                        break;
                    case ABCKennzahlen.B:
                        queryString = " HAVING (durchschnittlicherPreis > " + DbConnection.DecimalToDBDecimal(kzahlC)
                            + " AND durchschnittlicherPreis <" + DbConnection.DecimalToDBDecimal(kzahlA) +")";
                        break;
                    case ABCKennzahlen.C:
                        queryString = " HAVING durchschnittlicherPreis <= " + DbConnection.DecimalToDBDecimal(kzahlC);
                        break;
                    case ABCKennzahlen.ND:
                        // ND adds no HAVING, so every grouped article is returned.
                        queryString = "";
                        break;
                }
            }
            else 
            {
                switch(ABC)
                {
                    case ABCKennzahlen.A:
                        queryString = " HAVING Gesamtsumme >= " + DbConnection.DecimalToDBDecimal(kzahlA);
                        break;
                    case ABCKennzahlen.B:
                        queryString = " HAVING (Gesamtsumme > " + DbConnection.DecimalToDBDecimal(kzahlC)
                            + " AND Gesamtsumme <" + DbConnection.DecimalToDBDecimal(kzahlA) +")";
                        break;
                    case ABCKennzahlen.C:
                        queryString = " HAVING Gesamtsumme <= " + DbConnection.DecimalToDBDecimal(kzahlC);
                        break;
                    default:
                        queryString = "";
                        break;

                }
            }



            query = "SELECT ";
            // With Variantenid set, only the aggregate and VariantenID are selected, but the
            // aggregate must still be selected because the HAVING clause refers to its alias.
            if(!Variantenid)
            {
                // Amounts from Eingangsrechnung count positive and all others negative; since the
                // WHERE clause admits only Eingangsrechnung and GutschriftEK, credit notes reduce
                // the sums. Prices are divided by the purchase factor quantity fpEKMenge.
                query = query + "var.aArtikelNummer, var.aBez, SUM(IF(b.belegtyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + ",eap.fpMenge, -eap.fpMenge)) AS Mengensumme,IFNULL(ELT(bap.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEkEinheit,MIN(eap.fpEinzelPreis/ekf.fpEKMenge) AS minimalerEinzelpreis,Max(eap.fpEinzelPreis/ekf.fpEKMenge) AS maximalerEinzelpreis,AVG(eap.fpeinzelpreis/ekf.fpEKMenge) AS durchschnittlicherPreis,SUM(IF(b.belegtyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + ",eap.fpGesamtPreis,-eap.fpGesamtPreis)) AS Gesamtsumme,";
                if(verfAuswahl == VerfahrenAuswahl.EinzelPreis)
                {
                    // Marks each article A, B or C with the same thresholds and comparisons as the
                    // HAVING clause, so the column agrees with the class filter.
                    query = query + "IF(AVG(eap.fpeinzelpreis/ekf.fpEKMenge)>=" + DbConnection.DecimalToDBDecimal(kzahlA) + ",\"A\",IF(AVG(eap.fpeinzelpreis/ekf.fpEKMenge)>" 
                        + DbConnection.DecimalToDBDecimal(kzahlC) + ",\"B\",\"C\")) AS abcWert,";
                }
                else
                {
                    // This classification uses the same signed sum as the Gesamtsumme column and its
                    // HAVING filter.
                    query = query + "IF(SUM(IF(b.belegtyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + ",eap.fpGesamtPreis,-eap.fpGesamtPreis))>=" + DbConnection.DecimalToDBDecimal(kzahlA) + ",\"A\",IF(SUM(IF(b.belegtyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + ",eap.fpGesamtPreis,-eap.fpGesamtPreis))>" 
                        + DbConnection.DecimalToDBDecimal(kzahlC) + ",\"B\",\"C\")) AS abcWert,";
                }
                query = query + "var.VariantenID ";
            }
            else
            {
                if(verfAuswahl == VerfahrenAuswahl.EinzelPreis)
                {
                    query = query + "AVG(eap.fpeinzelpreis/ekf.fpEKMenge) AS durchschnittlicherPreis,var.VariantenID ";
                }
                else
                {
                    query = query + "SUM(IF(b.belegtyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + ",eap.fpGesamtPreis,-eap.fpGesamtPreis)) AS Gesamtsumme,var.VariantenID ";
                }
            }

            // Each purchase position is linked through its order position to the variant and its
            // base article, and grouping is later done on the order position's ArtikelID.
            query = query + "FROM EinkaufBeleg b JOIN EinkaufArtikelPositionen eap ON b.BelegID = eap.BelegID " +
                "JOIN BestellungArtikelPositionen bap ON bap.BestellungArtikelPositionenID = eap.BestellungArtikelPositionenID " +
                "JOIN Varianten var ON var.VariantenID = bap.ArtikelID JOIN Basisartikel ba ON var.BasisArtikelID = ba.BasisArtikelID ";
            // The inner join keeps only articles assigned to the chosen category; with no category
            // set, all articles are included.
            if(artikelGruppe != null)
            {
                query = query + " JOIN ArtikelKategorienzuordnung akz ON var.BasisArtikelID=akz.BasisArtikelID JOIN Kategorien k ON akz.KategorienID=k.KategorienID " +
                    "AND k.KategorienID=" + artikelGruppe.ID.ToString();
            }
            // Alternative positions and positions of the type Lieferantenbeistellung are excluded.
            query = query + " LEFT JOIN Einkauffaktor ekf ON bap.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID WHERE (b.BelegTyp = " + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + " OR b.BelegTyp = " + (int)WindowsControlLibrary.Belege.BelegTyp.GutschriftEK +
                ") AND bap.eAlternativPosition = 0 AND bap.ePositionsTyp<>" + (int)WindowsControlLibrary.Belege.PositionsTyp.Lieferantenbeistellung + "";
            if(!String.IsNullOrEmpty(artikelvon))
            {
                // The range compares article numbers as text, so "100" sorts before "20".
                query = query + " AND var.aArtikelNummer>='" + SqlTextEscape(artikelvon) + "'";
            }
            if(!String.IsNullOrEmpty(artikelbis))
            {
                query = query + " AND var.aArtikelNummer<='" + SqlTextEscape(artikelbis) + "'";
            }
            if(zeitraumanfang != null)
            {
                query = query + " AND b.dateAusgang>='" + zeitraumanfang + "'";
            }
            if(zeitraumende != null)
            {
                // Appending 23:59:59 makes the end date inclusive for documents dated later that
                // day.
                query = query + " AND b.dateAusgang<='" + zeitraumende + " 23:59:59'";
            }
            // GROUP BY must precede the HAVING clause built above.
            query = query + " GROUP BY bap.ArtikelID" + queryString;

            return query;
        }

        /// <summary>
        /// Backslashes are doubled and single quotes doubled so the value stays inside its quoted
        /// SQL literal.
        /// </summary>
        private static string SqlTextEscape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// wird als Hilfsmethode verwendet beim anlegen von temporären Tabellen.
        /// liefert die Anzahl der Artikelstämme aus der Artikelstammtabelle
        /// </summary>
        private int GetTabellenGroesse()
        {
            query = "SELECT COUNT (VariantenID)FROM Varianten";
            // int.Parse throws if the returned text is not a whole number.
            return int.Parse(dbConn.gettext(query));
        }

        private void HeapTabelle_Erzeugen()
        {
            string heaptabelle = "CREATE TABLE heap_abc TYPE = HEAP" + GetTabellenGroesse().ToString();

            if (dbConn != null)
                dbConn.nonquery(heaptabelle);
        }

        private void HeapTabelle_Loeschen()
        {
            string heaptabelle = "DROP TABLE heap_abc" + GetTabellenGroesse().ToString();

            if (dbConn != null)
                dbConn.nonquery(heaptabelle);
        }

        private void Load()
        {
            // The reader is disposed by the using block even when the missing-row exception is
            // thrown.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM LagerEinrichtung WHERE LagerEinrichtungID=" + ID.ToString()))
            {
                if (!reader.Read())
                {
                    throw (new ApplicationException(Sprachtools.Translate("Der Datensatz der Einkaufeinrichtung konnte nicht gefunden werden!")));
                }
                kzahlA = reader.GetDecimal("fpObergrenzeA_zuletztVerw");
                // B1 starts from the A threshold and B2 from the C threshold, the same values Save
                // assigns.
                kzahlB1 = reader.GetDecimal("fpObergrenzeA_zuletztVerw");
                kzahlB2 = reader.GetDecimal("fpUntergrenzeC_zuletztVerw");
                kzahlC = reader.GetDecimal("fpUntergrenzeC_zuletztVerw");
            }
        }

        /// <summary>
        /// Persists kzahlA and kzahlC as the last used thresholds inside one transaction.
        /// </summary>
        public void Save()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                this.dbConn.UpdateValues("LagerEinrichtung", "LagerEinrichtungID=" + ID.ToString(), new Parameter("fpObergrenzeA_zuletztVerw", kzahlA), new Parameter("fpUntergrenzeC_zuletztVerw", kzahlC));
                // The B fields are synchronised only after the update succeeded.
                kzahlB1 = kzahlA;
                kzahlB2 = kzahlC;
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                // Any failure rolls the transaction back and rethrows, so the stored thresholds
                // stay unchanged.
                this.dbConn.Rollback_OBSOLETE();
                throw (ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// Selects whether GetQueryString classifies by the average unit price or by the signed total
    /// value.
    /// </summary>
    public class VerfahrenAuswahl : EnumWrapper
    {
        private VerfahrenAuswahl(int id, string bez)
            : base(id, bez)
        { }
        public static VerfahrenAuswahl GetByID(int val)
        { return (VerfahrenAuswahl)EnumWrapper.GetByID(typeof(VerfahrenAuswahl), val); }
        public static VerfahrenAuswahl[] GetValues()
        { return (VerfahrenAuswahl[])EnumWrapper.GetValues(typeof(VerfahrenAuswahl)); }
        /// <summary>
        /// IDs 0 and 1 are what GetByID resolves; the display names are translated when the type is
        /// initialised.
        /// </summary>
        public static readonly VerfahrenAuswahl EinzelPreis = new VerfahrenAuswahl(0, Sprachtools.Translate("nach durchschnittlichen Einzelpreis"));
        public static readonly VerfahrenAuswahl GesamtWert = new VerfahrenAuswahl(1, Sprachtools.Translate("nach Gesamtwert"));
    }

    /// <summary>
    /// Enumeration of disposition kinds with IDs 0 to 2, resolved through the EnumWrapper lookups.
    /// </summary>
    public class Dispositionsart : EnumWrapper
    {
        private Dispositionsart(int id, string bez)
            : base(id, bez)
        { }

        public static Dispositionsart GetByID(int val)
        {
            return (Dispositionsart)EnumWrapper.GetByID(typeof(Dispositionsart), val);
        }

        public static Dispositionsart[] GetValues()
        {
            return (Dispositionsart[])GetValues(typeof(Dispositionsart));
        }

        /// <summary>
        /// The undefined kind has an empty display name.
        /// </summary>
        public static readonly Dispositionsart NichtDefiniert = new Dispositionsart(0, "");
        public static readonly Dispositionsart Programmgesteuert = new Dispositionsart(1, Sprachtools.Translate("programmgesteuert"));
        public static readonly Dispositionsart Verbrauchsgesteuert = new Dispositionsart(2, Sprachtools.Translate("verbrauchsgesteuert"));
    }
}
