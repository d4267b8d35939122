using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using WaWi.Artikel.Auswertung.AbcAnalyse;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using AuswertungsArt = WaWi.Artikel.Auswertung.AbcAnalyse.AuswertungsArt;

namespace WaWi.Geschäftspartner.AbcAnalyse
{
    /// <summary>
    /// Holds the settings of an ABC analysis. The result lives in the temporary table
    /// kundenAbcZuordnung, which belongs to the current database connection and must exist before
    /// GetQuery or Übernehmen are used.
    /// </summary>
    public class GeschäftspartnerABCAnalyse : IDatensatz
    {
        
        #region Private Felder

        private AuswertungsArt auswertungsArt;
        private BerechnungsArt berechnungsArt;
        private ZephirDate datumBis;
        private ZephirDate datumVon;
        private Kategorie kategorie;
        private GeschäftspartnerTyp typ;
        private bool modified = false;
        private bool nurGeänderte;
        private decimal untergrenzeA;

        private decimal untergrenzeB;
        private int nummerBis;
        private int nummerVon;

        #endregion

        #region Öffentliche Property

        /// <summary>
        /// Gibt die Berechnungsart zurück oder legt sie fest
        /// </summary>
        public BerechnungsArt BerechnungsArt
        {
            get { return berechnungsArt; }
            set { berechnungsArt = value; }
        }

        /// <summary>
        /// Gibt den Typ vom Geschäftspartner ( Kunde oder Lieferant ) zurück oder legt ihn fest
        /// </summary>
        public GeschäftspartnerTyp GeschäftspartnerTyp
        {
            get { return typ; }
            set { typ = value; }
        }

        /// <summary>
        /// Gibt die zu berücksichtigende Kategorie zurück oder legt sie fest
        /// </summary>
        public Kategorie Kategorie
        {
            get { return kategorie; }
            set { kategorie = value; }
        }
        
        /// <summary>
        /// Gibt die Angabe der Auswertungs Art ( Umsatz, Rohertrag ) zurück oder legt sie fest
        /// </summary>
        public AuswertungsArt AuswertungsArt
        {
            get { return auswertungsArt; }
            set { auswertungsArt = value; }
        }
        
        /// <summary>
        /// Gibt den Betrachtungszeitraum (bis) zurück oder legt ihn fest
        /// </summary>
        public ZephirDate DatumBis
        {
            get { return datumBis; }
            set { datumBis = value; }
        }

        /// <summary>
        /// Gibt den Betrachtungszeitraum (von) zurück oder legt ihn fest
        /// </summary>
        public ZephirDate DatumVon
        {
            get { return datumVon; }
            set { datumVon = value; }
        }

        /// <summary>
        /// Gibt an, ob es sich um ein neu erstellten Datensatz handelt
        /// </summary>
        public bool IsNew
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt an, ob der Datensatz geändert wurde
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }

        /// <summary>
        /// Gibt den Wert zurück, ob nur die geänderten Geschäftspartner angegeben werden ( nur relevent bei der Auswertung )
        /// </summary>
        public bool NurGeänderte
        {
            get { return nurGeänderte; }
            set { nurGeänderte = value; }
        }

        /// <summary>
        /// Gibt den angegebenen Wert für die A-Untergrenze zurück oder legt ihn fest
        /// </summary>
        public decimal UntergrenzeA
        {
            get { return untergrenzeA; }
            set { untergrenzeA = value; }
        }

        /// <summary>
        /// Gibt den angegebenen Wert für die B-Untergrenze zurück oder legt ihn fest
        /// </summary>
        public decimal UntergrenzeB
        {
            get { return untergrenzeB; }
            set { untergrenzeB = value; }
        }

        #endregion

        /// <summary>
        /// Gibt immer 0 zurück
        /// </summary>
        public int ID { get { return 0; } }

        /// <summary>
        /// Ermöglicht die Auswahl von im Datensatz enthaltenen Kunden (bis)
        /// </summary>
        public int NummerBis
        {
            get { return nummerBis; }
            set { nummerBis = value; }
        }

        /// <summary>
        /// Ermöglicht die Auswahl von im Datensatz enthaltenen Kunden (von)
        /// </summary>
        public int NummerVon
        {
            get { return nummerVon; }
            set { nummerVon = value; }
        }

        /// <summary>
        /// Führt die ABC Analyse durch.
        /// </summary>
        public void AnalyseDurchführen()
        {
            #region Vorauswahl
            //Belegarten für Kunden bzw Belege für Lieferant 
            BelegTyp subtrahiendType;
            BelegTyp subtrahiendType2;
            BelegTyp minuendType;
            if (typ == GeschäftspartnerTyp.Kunde)
            {
                // Credit documents are subtracted from final invoices. Both credit types are
                // matched.
                subtrahiendType = BelegTyp.Gutschriftsanforderung_an_Kunde;
                subtrahiendType2 = BelegTyp.GutschriftRechnung_an_Kunde;
                minuendType = BelegTyp.Schlussrechnung_an_Kunde;
            }
            else
            {
                subtrahiendType = BelegTyp.GutschriftRechnung_von_Lieferant;
                subtrahiendType2 = BelegTyp.Gutschriftsanforderung_an_Lieferant;
                minuendType = BelegTyp.Schlussrechnung_von_Lieferant;
            }

            // Date bounds are added only when set. The upper bound runs to 23:59:59 so that
            // documents from the whole last day count.
            string whereBuilder = "b1.belegtyp=" + ((int) minuendType);
            if (DatumVon != null)
                whereBuilder += " AND b1.dateAusgang>='" + DatumVon + "'";
            if (DatumBis != null)
                whereBuilder += " AND b1.dateAusgang<='" + DatumBis + " 23:59:59'";

            string whereBuilder2 = "b2.belegtyp IN (" + ((int) subtrahiendType) + "," + ((int) subtrahiendType2) + ")";
            if (DatumVon != null)
                whereBuilder2 += " AND b2.dateAusgang>='" + DatumVon + "'";
            if (DatumBis != null)
                whereBuilder2 += " AND b2.dateAusgang<='" + DatumBis + " 23:59:59'";

            #endregion

            #region Gesamtwert holen

            string query;
            // Total over all partners: the sum of final invoices minus the sum of credits, with an
            // empty sum counted as 0. The summed column follows AuswertungsArt.
            query = "SELECT IFNULL((SELECT SUM("+SortCriteriaColumn()+") FROM einkaufbeleg b1 " + "WHERE " + whereBuilder + "),0) - " + "IFNULL((SELECT SUM(" + SortCriteriaColumn()+") FROM einkaufbeleg b2 " + "WHERE " + whereBuilder2 + "),0)";
            var sumAsString = DbConnection.Current.gettext(query);

            // A null result counts as 0. The text is parsed with the current culture.
            var sumAsDecimal = sumAsString == null ? 0 : Decimal.Parse(sumAsString);

            #endregion

            #region Verschiedene Berechnungsarten

            decimal summeA;
            decimal summeB;

            if (BerechnungsArt == BerechnungsArt.ProzentualGesamtumsatz)
            {
                //Summe in Prozent angeben ( zb 80% )
                //Errechnen des Prozentual angegebenen Wertes von Gesamt.
                //ZB: In der DB werden 200 Euro umsatz angegeben, diese mal 80 geteilt durch 100 ergibt 160 Kunde A .. Kunde B ist gleich, wenn man z.b. noch 180% haben will
                summeA = sumAsDecimal*UntergrenzeA/100;
                // summeB is added to summeA later, so the B limit is cumulative. For example, with
                // summeA 160 and summeB 30, B ends at 190.
                summeB = sumAsDecimal*UntergrenzeB/100;
            }
            else if (BerechnungsArt == BerechnungsArt.VomGesamtumsatz)
            {
                //Summe in Euro angeben ( zb 20.000,00 )
                summeA = UntergrenzeA;
                summeB = UntergrenzeB;
            }
            else if(BerechnungsArt == BerechnungsArt.EinfacherUmsatzvergleich)
            {
                //Ignoriere die Berechnung der summeA/summeB
                AnalyseDurchführenEinfachUmsatz();
                // The simple comparison builds its own table and uses the thresholds directly,
                // without the total computed above.
                return;
            }
            else
                throw new InvalidOperationException();
            #endregion

            #region ABC-Temp Tabelle erstellen
            // aktiviere Variable für den lfdn Summierer
            DbConnection.Current.nonquery("SET @summe=0");

            // Partners are sorted by the chosen value in descending order while @summe keeps a
            // running total. A partner is A while the total stays within summeA, B within
            // summeA+summeB, and C otherwise. For example, with summeA 160 and summeB 30, running
            // totals 100, 170 and 195 give A, B and C. This relies on the SET of @summe above
            // running first on the same connection.
            query = @"CREATE TEMPORARY TABLE kundenAbcZuordnung " +
                    " select *, @summe:=@summe+" + SortCriteria() + @" AS counter, " +
                    " IF (@summe<=" + DbTools.ValueToDBValue(summeA) + ", 'A', " +
                    " IF (@summe<=" + DbTools.ValueToDBValue(summeB + summeA) + ", 'B', 'C')) AS newAbc " +
                    " FROM( SELECT KundenID, Nummer, afirm1, " +
                    " IFNULL((SELECT SUM(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0) - " +
                    " IFNULL((SELECT SUM(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) as umsatz, " +
                    " IFNULL((SELECT SUM(fpRohgewinn) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0) - " +
                    " IFNULL((SELECT SUM(fpRohgewinn) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) as rohgewinn, " +
                    "IFNULL((SELECT COUNT(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0)+" +
                    " IFNULL((SELECT COUNT(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) AS anzahlBelege, " +
                    " aAbc AS oldAbc FROM kunden k";

            // Only partners with at least one document are kept. The LIMIT equals the largest
            // unsigned 64-bit number, so it drops no rows, but it keeps the ORDER BY in the
            // derived table so the running total sees the rows in sorted order.
            query += " HAVING anzahlBelege!=0 ORDER BY " + SortCriteria() + " DESC LIMIT 18446744073709551615) AS k_inner ";

            DbConnection.Current.nonquery(query);

            #endregion
        }

        /// <summary>
        /// Führt die ABC Analyse mit Hilfe der Methode 'einfacher Umsatzvergleich' durch
        /// </summary>
        private void AnalyseDurchführenEinfachUmsatz()
        {
            // Allgemeine Überprüfungen
            if (NummerBis != 0 && NummerVon > NummerBis) // Nummer bis <> NULL
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Nummer Von darf nicht größer als Nummer Bis sein"));
            
            // The date order is checked only when both dates are set. The number range is checked
            // only when NummerBis is not 0.
            if (DatumVon != null && DatumBis != null && DatumVon > DatumBis)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Datum Von darf nicht größer als Datum Bis sein"));
            
            // Here A is the higher bound: a value below B gives C, a value below A gives B, and
            // anything else gives A.
            if (UntergrenzeB > UntergrenzeA)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Untergrenze B darf nicht größer als Untergrenze A sein"));

            // warenausgang für kunden, wareneingang für lieferanten
            BelegTyp subtrahiendType;
            BelegTyp subtrahiendType2;
            BelegTyp minuendType;
            if (typ == GeschäftspartnerTyp.Kunde)
            {
                subtrahiendType = BelegTyp.Gutschriftsanforderung_an_Kunde;
                subtrahiendType2 = BelegTyp.GutschriftRechnung_an_Kunde;
                minuendType = BelegTyp.Schlussrechnung_an_Kunde;
            }
            else
            {
                subtrahiendType = BelegTyp.GutschriftRechnung_von_Lieferant;
                subtrahiendType2 = BelegTyp.Gutschriftsanforderung_an_Lieferant;
                minuendType = BelegTyp.Schlussrechnung_von_Lieferant;
            }


            // Subqueries, die die minuend-Summe und subtrahiend-Summen berechnen.
            string whereBuilder = "b1.belegtyp=" + ((int)minuendType);
            if (DatumVon != null)
                whereBuilder += " AND b1.dateAusgang>='" + DatumVon + "'";
            if (DatumBis != null)
                whereBuilder += " AND b1.dateAusgang<='" + DatumBis + " 23:59:59'";

            string whereBuilder2 = "b2.belegtyp IN (" + ((int)subtrahiendType) + "," + ((int)subtrahiendType2) + ")";
            if (DatumVon != null)
                whereBuilder2 += " AND b2.dateAusgang>='" + DatumVon + "'";
            if (DatumBis != null)
                whereBuilder2 += " AND b2.dateAusgang<='" + DatumBis + " 23:59:59'";

            #region Anwendung Analyse-Create Anhand von Untergrenze

                #region ABC-Temp Tabelle erstellen
                // Each partner is classed on its own value. For example, with UntergrenzeA 10000
                // and UntergrenzeB 2000, a revenue of 1500 gives C, 5000 gives B, and 10000 gives
                // A, because reaching a bound exactly counts as the higher class.
                var query = "CREATE TEMPORARY TABLE kundenAbcZuordnung " +
                            "SELECT *, " +
                            "IF (" + SortCriteria() + "<" + DbTools.ValueToDBValue(UntergrenzeB) + ", 'C', " +
                            "IF (" + SortCriteria() + "<" + DbTools.ValueToDBValue(UntergrenzeA) + ", 'B', 'A')) AS newABC " +
                            "FROM( SELECT k.Nummer, k.aFirm1, k.aABC as oldAbc, k.KundenID, " +
                            "IFNULL((SELECT SUM(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0) - " +
                            "IFNULL((SELECT SUM(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) AS umsatz, " +
                            "IFNULL((SELECT SUM(fpRohgewinn) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0) - " +
                            "IFNULL((SELECT SUM(fpRohgewinn) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) AS rohgewinn, " +
                            "IFNULL((SELECT COUNT(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b1 WHERE b1.GeschaeftspartnerID=k.kundenID AND " + whereBuilder + "),0)+" +
                            "IFNULL((SELECT COUNT(IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert)) FROM einkaufbeleg b2 WHERE b2.GeschaeftspartnerID=k.kundenID AND " + whereBuilder2 + "),0) AS anzahlBelege";
                    
                query += " FROM kunden k ";
                // The category join keeps only partners assigned to that category.
                if (Kategorie != null)
                    query += "JOIN KundenKategorienzuordnung akz ON k.KundenID=akz.KundenID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID; 

                query += " WHERE 1=1 ";
                // A number bound is applied only when it is a valid ID.
                if (DatensatzToolkit.IsValidID(NummerVon))
                    query += " AND k.nummer>="+NummerVon;
                if (DatensatzToolkit.IsValidID(NummerBis))
                    query += " AND k.nummer<="+NummerBis;
                // The inner HAVING drops partners without documents. With nurGeänderte, the outer
                // HAVING keeps only partners whose class would change.
                query += " HAVING anzahlBelege!=0)AS kk";
                if (nurGeänderte)
                    query += " HAVING newABC!=oldAbc ";
                #endregion ABC-Temp Tabelle erstellen
            
                //ausführen
                DbConnection.Current.nonquery(query);

            #endregion Anwendung Analyse-Create Anhand von Untergrenze

        }

        /// <summary>
        /// wird nicht benutzt
        /// </summary>
        public void Delete()
        {
            throw new InvalidOperationException();
        }

        public void DeleteTempTable()
        {
            // IF EXISTS lets this run before any analysis or more than once without an error.
            DbConnection.Current.nonquery("DROP TEMPORARY TABLE IF EXISTS kundenAbcZuordnung");
        }

        public string GetQuery(Char Abc)
        {
            // Joins back to kunden to apply the category and number filters again. The percentage
            // path builds the table without these filters.
            string query = "SELECT kaz.nummer, kaz.aFirm1, kaz.anzahlBelege, kaz.umsatz, kaz.rohgewinn, kaz.oldAbc, kaz.kundenID FROM kunden k " +
                           "JOIN kundenAbcZuordnung kaz ON k.kundenID=kaz.kundenID ";
            if (Kategorie != null)
                query += "JOIN KundenKategorienzuordnung akz ON k.KundenID=akz.KundenID JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID=" + Kategorie.ID;
                     
            // The class letter is placed inside a string literal.
            query += " WHERE newabc='"+Abc+"'";
            if (DatensatzToolkit.IsValidID(NummerVon))
                query += " AND k.nummer>=" + NummerVon;
            if (DatensatzToolkit.IsValidID(NummerBis))
                query += " AND k.nummer<=" + NummerBis;
            if (nurGeänderte)
                query += " AND oldABC!=newAbc";

            return query;

        }
        /// <summary>
        /// Prüft, ob das übergebene Objekt leer ist. ( == null, == "", = 0 )
        /// </summary>
        /// <param name="Obj">Übergebenes Objekt</param>
        /// <returns>Gibt einen boolean Wert zurück und zeigt das ob der übergebene Wert null, "" oder 0 ist</returns>
        bool IsNullOrEmpty(object Obj)
        {
            // Obj.Equals(0) matches only a boxed int 0, not a zero of another numeric type such as
            // 0m.
            return (Obj == null || Obj.Equals("") || Obj.Equals(0));
        }

        /// <summary>
        /// Macht die Änderungen am Datensatz rückgängig.
        /// </summary>
        public void Discard()
        {
            // Only the flag is reset; nothing is reloaded or stored.
            modified = false;
        }

        /// <summary>
        /// Ändert den Modified-Status auf false
        /// </summary>
        public void Save()
        {
            modified = false;
        }

        /// <summary>
        /// Ändert den Modified-Status auf true
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Sortierungskriterium 'rohertrag' oder 'umsatz' in Temp-Tabelle
        /// </summary>
        public string SortCriteria()
        {
            // The trailing space lets the result be joined straight into the SQL text.
            if (AuswertungsArt == AuswertungsArt.Rohertrag)
                return "rohgewinn ";
            else
                return "umsatz ";
        }

        /// <summary>
        /// Sortierungskriterium 'rohertrag' oder 'umsatz' in Rechnungen
        /// </summary>
        public string SortCriteriaColumn()
        {
             // Uses the final invoice amount when it is not 0, otherwise the total value. This is
             // the same expression used in the table columns.
             if (AuswertungsArt == AuswertungsArt.Rohertrag)
                   return "fpRohgewinn ";
             else
                  return "IF(fpGesamtwertSchlussrechnung <>0, fpGesamtwertSchlussrechnung, fpGesamtwert) ";
        }

        /// <summary>
        /// übernimmt die Änderungen in das Geschäftspartner-Stammdatenbeleg 
        /// </summary>
        public void Übernehmen()
        {
            // Writes the new class to every partner present in the temporary table. With
            // nurGeänderte, only partners whose class differs are written.
            var query = "UPDATE kunden k, kundenAbcZuordnung kaz " +
                        " SET k.aABC = kaz.newABC " +
                        " WHERE kaz.kundenID=k.kundenID ";
            if (nurGeänderte)
                query += " AND kaz.oldABC!=kaz.newAbc";

            DbConnection.Current.nonquery(query);
        }
    }
}
