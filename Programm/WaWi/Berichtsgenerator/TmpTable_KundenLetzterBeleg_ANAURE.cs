/*
 * Builds MySQL temporary tables for customer reports. One table holds the latest inquiry, order
 * and asset invoice per business partner, with net values and the latest contact. A second holds
 * the most recent contact of any kind per customer. A third compares open items and open document
 * amounts with each customer's credit limit. Each class names its columns in its constructor. Its
 * Create override drops and rebuilds its table on the given connection, and on any exception it
 * traces the message and returns false. Only the credit class fills RestLimits.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;

namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Tabellenklasse für temporäre Tabelle Letzter Beleg bei Kunden slectet nach LetzterBeleg ANAURE
    /// </summary>
    public sealed class TMPKundenLetzterBelegTable_ANAURE : TmpTable
    {
        public readonly TableColumn NrAN, NrAU, NrRE;
        public readonly TableColumn DateAN, DateAU, DateRE;
        public readonly TableColumn BelegTyp;
        public readonly TableColumn KundenID;
        public readonly TableColumn aKontaktart;
        public readonly TableColumn dateKontakt;
        public readonly TableColumn dateErstellung, dateErstellungAN, dateErstellungAU, dateErstellungRE;
        public readonly TableColumn NettoAN, NettoAU, NettoRE;

        /// <summary>
        /// Runs once, before this class is first used, and adds the three per-type creation date
        /// column names to the inherited lExclude list.
        /// </summary>
        static TMPKundenLetzterBelegTable_ANAURE()
        {
            lExclude.Add("dateErstellungAN");
            lExclude.Add("dateErstellungAU");
            lExclude.Add("dateErstellungRE");
        }

        public TMPKundenLetzterBelegTable_ANAURE(string Alias)
            : base("tmp_kundenletzterbeleg_anaure", Alias)
        {
            NrAN = new TableColumn(this, "NrAN");
            NrAU = new TableColumn(this, "NrAU");
            NrRE = new TableColumn(this, "NrRE");
            DateAN = new TableColumn(this, "DateAN");
            DateAU = new TableColumn(this, "DateAU");
            DateRE = new TableColumn(this, "DateRE");
            KundenID = new TableColumn(this, "KundenID");
            aKontaktart = new TableColumn(this, "aKontaktArt");
            dateKontakt = new TableColumn(this, "dateKontakt");

            dateErstellung = new TableColumn(this, "dateErstellung");
            dateErstellungAN = new TableColumn(this, "dateErstellungAN");
            dateErstellungAU = new TableColumn(this, "dateErstellungAU");
            dateErstellungRE = new TableColumn(this, "dateErstellungRE");
            NettoAN = new TableColumn(this, "NettoAN");
            NettoAU = new TableColumn(this, "NettoAU");
            NettoRE = new TableColumn(this, "NettoRE");
            // The derived-table alias "aar" is also the alias of einkaufbeleg in the inner
            // queries, so Where2 conditions written as aar.column apply to those documents.
            PrimaryKey = KundenID;
            internalAlias = "aar";
        }

        protected override bool Create(DatabaseLibrary.DbConnection DbConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            try
            {
                // A blank filter becomes TRUE so the SQL built below stays valid. Where2 in
                // particular is always spliced after an AND.
                if ((Where == null) || (Where.Trim() == ""))
                {
                    Where = "TRUE";
                }
                if ((Where2 == null) || (Where2.Trim() == ""))
                {
                    Where2 = "TRUE";
                }

                // Dropping first lets Create run repeatedly on the same connection without a
                // "table exists" error.
                DbConn.nonquery($"DROP TEMPORARY TABLE IF EXISTS {internalName}");

                // KundenID is declared AUTO_INCREMENT, but the INSERT below always supplies
                // explicit partner ids. The net value columns default to 0 instead of NULL.
                string anaure = $@"CREATE TEMPORARY TABLE {internalName} (
  KundenID INT(11) NOT NULL AUTO_INCREMENT,
  DateAN DATE DEFAULT NULL,
  NrAN BIGINT(20) DEFAULT NULL,
  DateAU DATE DEFAULT NULL,
NrAU BIGINT(20) DEFAULT NULL,
DateRE DATE DEFAULT NULL,
NrRE BIGINT(20) DEFAULT NULL,
DateKontakt DATE DEFAULT NULL,
aKontaktart VARCHAR(255) DEFAULT NULL,
NettoAN DECIMAL(15,2) NOT NULL DEFAULT 0.00,
NettoAU DECIMAL(15,2) NOT NULL DEFAULT 0.00,
NettoRE DECIMAL(15,2) NOT NULL DEFAULT 0.00,
NettoK DECIMAL(15,2) NOT NULL DEFAULT 0.00,  
KEY AK_Key_KundenID (KundenID)
) ENGINE=INNODB DEFAULT CHARSET=latin1";
                DbConn.nonquery(anaure);

                // Four UNION ALL branches each yield one row per partner and fill only their own
                // columns, leaving NULL or 0 elsewhere. The outer MAX per partner merges them into
                // one row. Example: inquiry NrAN 120 with net 50 and asset invoice NrRE 300 with
                // net 80 give NrAN 120, NrRE 300, NettoAN 50, NettoRE 80, NrAU NULL and NettoAU 0.
                // Each inner ORDER BY sorts a partner's documents newest first, by date then
                // number. The LIMIT (the maximum unsigned 64-bit value) keeps MySQL from
                // discarding that order in the derived table.
                StringBuilder sSQL = new StringBuilder(" INSERT INTO " + internalName + $@"
 SELECT GeschaeftspartnerID AS KundenID,
 MAX(DateAN) AS DateAN,MAX(NrAN) AS NrAN,
 MAX(DateAU) AS DateAU,MAX(NrAU) AS NrAU,
 MAX(DateRE) AS DateRE,MAX(NrRE) AS NrRE,
 MAX(DateKontakt) AS DateKontakt,MAX(aKontaktArt) AS aKontaktArt,
 MAX(NettowertAN) AS NettoAN, MAX(NettowertAU) AS NettoAU, MAX(NettowertRE) AS NettoRE, MAX(NettowertK) AS NettoK
 FROM (
 (SELECT GeschaeftspartnerID,
 dateErstellung AS DateAN,BelegNummer AS NrAN,
 NULL AS DateAU,NULL AS NrAU,
 NULL AS DateRE,NULL AS NrRE,
 NULL AS DateKontakt,NULL AS aKontaktArt, NettowertAN, NettowertAU, NettowertRE, NettowertK FROM
 (SELECT GeschaeftspartnerID,dateErstellung,BelegNummer, fpGesamtwert AS NettowertAN,0 AS NettowertAU, 0 AS NettowertRE , 0 AS NettowertK 
 FROM einkaufbeleg aar
 WHERE GeschaeftspartnerID IS NOT NULL && BelegTyp={(int)WindowsControlLibrary.Belege.BelegTyp.Anfrage} AND {Where2}
 ORDER BY 2 DESC,3 DESC LIMIT 18446744073709551615) a
 GROUP BY GeschaeftspartnerID)
 UNION ALL
 (SELECT GeschaeftspartnerID,
 NULL AS DateAN,NULL AS NrAN,
 dateErstellung AS DateAU,BelegNummer AS NrAU,
 NULL AS DateRE,NULL AS NrRE,
 NULL AS DateKontakt,NULL AS aKontaktArt, NettowertAN, NettowertAU, NettowertRE, NettowertK FROM
 (SELECT GeschaeftspartnerID,dateErstellung,BelegNummer, 0 AS NettowertAN,fpGesamtwert AS NettowertAU, 0 AS NettowertRE , 0 AS NettowertK 
 FROM einkaufbeleg aar
 WHERE GeschaeftspartnerID IS NOT NULL && BelegTyp={(int)WindowsControlLibrary.Belege.BelegTyp.Auftrag} AND {Where2}
 ORDER BY 2 DESC,3 DESC LIMIT 18446744073709551615) a
 GROUP BY GeschaeftspartnerID)
 UNION ALL
 (SELECT GeschaeftspartnerID,
 NULL AS DateAN,NULL AS NrAN,
 NULL AS DateAU,NULL AS NrAU,
 dateErstellung AS DateRE,BelegNummer AS NrRE,
 NULL AS DateKontakt,NULL AS aKontaktArt, NettowertAN, NettowertAU, NettowertRE, NettowertK FROM
 (SELECT GeschaeftspartnerID,dateErstellung,BelegNummer, 0 AS NettowertAN,0 AS NettowertAU, fpGesamtwert AS NettowertRE , 0 AS NettowertK 
 FROM einkaufbeleg aar
 WHERE GeschaeftspartnerID IS NOT NULL && BelegTyp={(int)WindowsControlLibrary.Belege.BelegTyp.Anlagenrechnung} AND {Where2}
 ORDER BY 2 DESC,3 DESC LIMIT 18446744073709551615) a
 GROUP BY GeschaeftspartnerID)
 UNION ALL
 (SELECT GeschaeftspartnerID,
 NULL AS DateAN,NULL AS NrAN,
 NULL AS DateAU,NULL AS NrAU,
 NULL AS DateRE,NULL AS NrRE,
 MAX(DateDatum) AS DateKontakt,aKontaktArt, NettowertAN, NettowertAU, NettowertRE, NettowertK FROM
 (SELECT k.TeilnehmerID AS GeschaeftspartnerID,k.DateDatum,ka.aKontaktArt,0 AS NettowertAN,0 AS NettowertAU, 0 AS NettowertRE , 0 AS NettowertK 
 FROM kontakte k
 JOIN kontaktart ka ON k.KontaktartID=ka.KontaktartID
 WHERE k.eTeilnehmertyp=1 AND {Where2.Replace("aar.dateErstellung", "k.DateDatum")}
 ORDER BY k.DateDatum DESC LIMIT 18446744073709551615) a
 GROUP BY GeschaeftspartnerID)
 ) e");
                // Where filters the union rows before the final grouping, so it can use
                // GeschaeftspartnerID or the per-branch columns. ORDER BY 1 sorts the result by
                // KundenID.
                if (!String.IsNullOrEmpty(Where))
                {
                    sSQL.Append(" WHERE ").Append(Where);
                }
                sSQL.Append(" GROUP BY e.GeschaeftspartnerID");
                sSQL.Append(" ORDER BY 1");

                DbConn.nonquery(sSQL.ToString());

                return true;
            }
            catch (Exception ex)
            {
                // A failure after the CREATE leaves the temporary table in place, possibly empty,
                // while the caller receives false.
                Trace.WriteLine(ex.Message, "Query_KundenLetzterBeleg_ANAURE");
                return false;
            }
        }
    }

    /// <summary>
    /// Tabellenklasse für temporäre Tabelle Letzter Kontakt bei Kunden
    /// </summary>
    public sealed class TMPKundenLetzterKontaktTable : TmpTable
    {
        public readonly TableColumn BelegTyp;
        public readonly TableColumn KundenID;
        public readonly TableColumn dateDatum;
        public readonly TableColumn Kontaktart;

        /// <summary>
        /// The derived table gets the alias "l", so Where conditions refer to l.KundenID,
        /// l.dateDatum and the other columns.
        /// </summary>
        public TMPKundenLetzterKontaktTable(string Alias)
            : base("tmp_kundenletzterkontakt", Alias)
        {
            KundenID = new TableColumn(this, "KundenID");
            BelegTyp = new TableColumn(this, "BelegTyp");
            dateDatum = new TableColumn(this, "dateDatum");
            Kontaktart = new TableColumn(this, "Kontaktart");

            PrimaryKey = KundenID;
            internalAlias = "l";
        }

        protected override bool Create(DatabaseLibrary.DbConnection DbConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            try
            {
                // This class takes only Where and ignores Where2.
                if ((Where == null) || (Where.Trim() == ""))
                {
                    Where = "TRUE";
                }
                // Dropping first lets Create run repeatedly on the same connection without a
                // "table exists" error.
                DbConn.nonquery($"DROP TEMPORARY TABLE IF EXISTS {internalName}");

                // Six sources are unioned. They are documents of customers with eTyp 1, contacts
                // with participant type 1, mail entries addressed to a firm, mail entries
                // addressed to a contact person and mapped to that person's customer, letters to a
                // firm, and letters to a contact person. Every source except documents uses
                // BelegTyp -1 and a negative BelegID (-1 to -5) that marks where the row came
                // from. Sorting by date and then BelegID descending puts a real document first on
                // a tied date, then contacts (-1) before letters (-4) and so on. GROUP BY KundenID
                // then keeps the first row of each customer. The aFirma+0 expression turns the
                // text field into a number for the join.
                StringBuilder sSQL = new StringBuilder("CREATE TEMPORARY TABLE " + internalName +
@" SELECT * FROM 
( SELECT * FROM
    ( SELECT * FROM
        ( SELECT b.GeschaeftspartnerID AS KundenID,b.dateErstellung AS dateDatum,b.BelegTyp,b.BelegID,'Beleg' AS Kontaktart FROM einkaufbeleg b JOIN kunden k ON k.KundenID=b.GeschaeftspartnerID AND k.eTyp=1
            UNION SELECT TeilnehmerID AS KundenID,dateDatum,-1 AS BelegTyp,-1 AS BelegID,a.aKontaktart AS Kontaktart FROM kontakte k LEFT JOIN kontaktart a ON a.KontaktartID=k.KontaktartID WHERE TeilnehmerID IS NOT NULL AND eTeilnehmertyp=1
            UNION SELECT aFirma+0 AS KundenID,dateDatum,-1 AS BelegTyp,-2 AS BelegID,t.aBezeichnung AS Kontaktart FROM posteintraege e LEFT JOIN postdokumenttyp t ON t.PostdokumenttypID=e.PostdokumenttypID WHERE aFirma>'' AND eAdresstyp=0
            UNION SELECT k.KundenID,e.dateDatum,-1 AS BelegTyp,-3 AS BelegID,t.aBezeichnung AS Kontaktart FROM posteintraege e LEFT JOIN postdokumenttyp t ON t.PostdokumenttypID=e.PostdokumenttypID JOIN ansprechpartner p ON p.AnspID=(e.aFirma+0) JOIN kunden k ON k.KundenID=p.KundenID WHERE e.eAdresstyp=5 AND k.eTyp=1
            UNION SELECT b.EmpfaengerID AS KundenID,b.dateErstellt AS dateDatum,-1 AS BelegTyp,-4 AS BelegID,IFNULL(aKontaktArt,'') AS Kontaktart FROM briefdokumente b LEFT JOIN kontaktart t ON b.BrieftypID=t.KontaktartID WHERE eAdresstyp=0
            UNION SELECT p.KundenID,b.dateErstellt AS dateDatum,-1 AS BelegTyp,-5 AS BelegID,IFNULL(aKontaktArt,'') AS Kontaktart FROM briefdokumente b LEFT JOIN kontaktart t ON b.BrieftypID=t.KontaktartID JOIN ansprechpartner p ON b.EmpfaengerID=p.AnspID JOIN kunden k ON k.KundenID=p.KundenID WHERE b.eAdresstyp=5 AND k.eTyp=1
        ) a
        ORDER BY dateDatum DESC,BelegID DESC LIMIT 18446744073709551615
    ) b
    GROUP BY KundenID
) " + internalAlias);

                // Where filters the already grouped rows, one per customer, through the alias "l".
                if (!String.IsNullOrEmpty(Where))
                {
                    sSQL.Append(" WHERE ").Append(Where);
                }

                DbConn.nonquery(sSQL.ToString());

                return true;
            }
            catch (Exception ex)
            {
                // A failure after the DROP can leave no table at all, while the caller receives
                // false.
                Trace.WriteLine(ex.Message, "Query_KundenLetzterKontakt");
                return false;
            }
        }
    }

    /// <summary>
    /// Tabellenklasse für temporäre Tabelle BonitaetsOPs bei Kunden
    /// </summary>
    public sealed class TMPBonitaetOPsTable : TmpTable
    {
        public readonly TableColumn GpNummer, KundenID, OPbetrag, Restbetrag, KreditLimit, RestGesamtpreis;

        public TMPBonitaetOPsTable(string Alias)
            : base("tmp_bonitaetops", Alias)
        {
            GpNummer = new TableColumn(this, "GpNummer");
            KundenID = new TableColumn(this, "KundenID");
            OPbetrag = new TableColumn(this, "OPbetrag");
            Restbetrag = new TableColumn(this, "Restbetrag");
            KreditLimit = new TableColumn(this, "KreditLimit");
            RestGesamtpreis = new TableColumn(this, "RestGesamtpreis");

            PrimaryKey = KundenID;
            internalAlias = "bop";
        }

        /// <summary>
        /// Public entry point that passes both filters through. It builds anything only in
        /// OpMode.Query. In any other mode it returns false with an empty RestLimits list and runs
        /// no SQL.
        /// </summary>
        public bool Create_W2(DatabaseLibrary.DbConnection DbConn, string Where1, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            if (opmode != OpMode.Query)
            {
                return false;
            }
            return (Create(DbConn, Where1, Where2, out RestLimits));
        }

        protected override bool Create(DatabaseLibrary.DbConnection DbConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();

            // Where2 is appended directly after existing conditions with no AND in between. A
            // non-empty value must therefore start with " AND ".
            if (Where2 == null)
            {
                Where2 = "";
            }
            try
            {
                // These TmpTable instances only supply table names. The first table gathers signed
                // open amounts per document: amounts the customer owes are negative, and credit
                // notes are positive.
                TmpTable tmp_dummy = new TmpTable("tmp_dummy1", "d1");
                tmp_dummy.opmode = OpMode.Query;
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + tmp_dummy.TableName);
                DbConn.nonquery($"CREATE TEMPORARY TABLE {tmp_dummy.TableName} (GeschaeftspartnerID INT NOT NULL,fpRestGesamtpreis DECIMAL(15,2),BelegNummer INT,BelegTyp INT,dateAusgang DATE,KEY `GPID` (GeschaeftspartnerID))");
                // Open order value per position: the uninvoiced fraction of the position total,
                // less the document discount, plus the energy surcharge, plus tax when the
                // document is gross and the rate is not zero, rounded to 2 places. Example:
                // quantity 10, invoiced 4, total 200, discount 5, surcharge 0, gross 19% gives
                // 0.6·200·0.95·1.19 = 135.66, stored as -135.66. The fpMenge<>0 test avoids
                // division by zero, and return positions are skipped.
                DbConn.nonquery($@"INSERT INTO {tmp_dummy.TableName} SELECT eb.GeschaeftspartnerID,-ROUND((eap.fpMenge-eap.fpInRechnung)/eap.fpMenge*eap.fpGesamtpreis*(1-0.01*eb.fpRabatt)*(1+0.01*eb.fpEnergieZuschlag)*IF(eb.eBruttoNetto=1 AND s.fpsteuersatz<>0,1+0.01*s.fpSteuersatz,1),2) AS fpRestGesamtpreis,eb.BelegNummer ,eb.BelegTyp ,eb.dateAusgang FROM einkaufartikelpositionen eap JOIN bestellungartikelpositionen bap ON eap.BestellungartikelpositionenID=bap.BestellungartikelpositionenID JOIN einkaufbeleg eb ON eb.BelegTyp={(int)BelegTyp.Auftrag} AND eap.BelegID=eb.BelegID JOIN steuerschluessel s ON bap.SteuerschluesselID=s.SteuerschluesselID WHERE eap.bRetourePos=0 AND eap.fpMenge<>0 AND eap.fpMenge<>eap.fpInRechnung{Where2} HAVING fpRestGesamtpreis<>0");
                // Unposted, unpaid asset invoices count with their gross value minus the amount
                // already paid.
                DbConn.nonquery($"INSERT INTO {tmp_dummy.TableName} (GeschaeftspartnerID, fpRestGesamtpreis,BelegNummer,BelegTyp,dateAusgang)  SELECT GeschaeftspartnerID,-(fpGesamtwert+fpSteuerBetrag-IFNULL(fpBezahlt,0)) AS fpRestGesamtpreis, eb.BelegNummer ,eb.BelegTyp,eb.dateAusgang FROM einkaufbeleg eb WHERE bVerbucht=0 AND bBezahlt=0 AND BelegTyp={((int)BelegTyp.Anlagenrechnung)}{Where2} HAVING fpRestGesamtpreis<>0");
                // Unposted sales credit notes go in positive, so they reduce the customer's total
                // after the negated sum below.
                DbConn.nonquery($"INSERT INTO {tmp_dummy.TableName} (GeschaeftspartnerID, fpRestGesamtpreis,BelegNummer,BelegTyp,dateAusgang)  SELECT GeschaeftspartnerID,(fpGesamtwert+fpSteuerBetrag) AS fpRestGesamtpreis, eb.BelegNummer ,eb.BelegTyp,eb.dateAusgang  FROM einkaufbeleg eb WHERE bVerbucht=0 AND bBezahlt=0 AND BelegTyp={((int)BelegTyp.GutschriftVK)}{Where2} HAVING fpRestGesamtpreis<>0");
                // Open proforma invoices count only while the amount paid does not exceed the
                // proforma amount.
                DbConn.nonquery($"INSERT INTO {tmp_dummy.TableName} (GeschaeftspartnerID, fpRestGesamtpreis,BelegNummer,BelegTyp,dateAusgang)  SELECT GeschaeftspartnerID,-(fpProformarechnungsbetrag-IFNULL(fpBezahlt,0)) AS fpRestGesamtpreis,eb.BelegNummer ,eb.BelegTyp,eb.dateAusgang  FROM einkaufbeleg eb WHERE bVorgangAbgeschlossen=0{Where2} AND BelegTyp={((int)BelegTyp.ProformarechnungVK)} AND fpProformarechnungsbetrag>=IFNULL(fpBezahlt,0) HAVING fpRestGesamtpreis<>0");
                // Every document row becomes a RestLimit, including rows the Where filter later
                // excludes. A NULL partner id becomes 0, and the date uses the current culture's
                // short date format.
                IDataReaderEx rd = DbConn.getResultReaderEx($"SELECT *  FROM {tmp_dummy.TableName}");
                while (rd.Read())
                {
                    RestLimit restLimit = new RestLimit
                    {
                        GeschaeftspartnerID = rd["GeschaeftspartnerID"] != DBNull.Value ? Convert.ToInt32(rd["GeschaeftspartnerID"]) : 0,
                        BelegNummer = Convert.ToString(rd["Belegnummer"]),
                        BelegTyp = (BelegTyp)Convert.ToInt32(rd["BelegTyp"]),
                        GesamtPreis = Convert.ToDecimal(rd["fpRestGesamtpreis"]),
                        BelegDatum = (rd.GetDateTime("dateAusgang").ToShortDateString())
                    };
                    RestLimits.Add(restLimit);
                }

                // The per-partner sum is negated, so amounts owed become positive. Example: an
                // order remainder of -100 and a credit note of +30 sum to -70, stored as 70.
                TmpTable tmp_dummy2 = new TmpTable("tmp_dummy2", "d2");
                tmp_dummy2.opmode = OpMode.Query;
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + tmp_dummy2.TableName);
                DbConn.nonquery($"CREATE TEMPORARY TABLE {tmp_dummy2.TableName} (GeschaeftspartnerID INT NOT NULL,fpRestGesamtpreis DECIMAL(15,2),KEY `GPID` (GeschaeftspartnerID))");
                DbConn.nonquery($"INSERT INTO {tmp_dummy2.TableName} SELECT GeschaeftspartnerID,-SUM(fpRestGesamtpreis) AS fpRestGesamtpreis FROM {tmp_dummy.TableName} GROUP BY GeschaeftspartnerID");
                DbConn.nonquery($"DROP TEMPORARY TABLE IF EXISTS {tmp_dummy.TableName}");

                //-------------- Selectv der tmp_bonitaetsopsv Tabelle ---------------------------------

                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + internalName);

                // One row per customer of type Kunde. LEFT JOINs keep customers without a credit
                // record, open items or open documents, and IFNULL turns their missing sums into
                // 0. Only open items with eStatus not 0 count, and their Haben-minus-Soll sums are
                // negated. Where filters the result through the alias "bop".
                StringBuilder sSQL = new StringBuilder("CREATE TEMPORARY TABLE " + this.internalName + " SELECT * FROM (SELECT k.KundenID,k.Nummer AS GpNummer,bn.fpKreditLimit AS KreditLimit,-SUM(IFNULL(op.fpUmsatzHaben-op.fpUmsatzSoll,0)) AS OPbetrag,-SUM(IFNULL(op.fpRestbetragHaben-op.fpRestbetragSoll,0)) AS Restbetrag,IFNULL(t2.fpRestGesamtpreis,0) AS RestGesamtpreis" +
              " FROM kunden k" +
              " LEFT JOIN bonitaet bn ON k.BoniID=bn.BoniID" +
              " LEFT JOIN offene_Posten op ON k.KundenID=op.KundenID AND op.eStatus<>0" +
              " LEFT JOIN " + tmp_dummy2.TableName + " t2" +
              " ON k.KundenID=t2.GeschaeftspartnerID WHERE k.eTyp=" + ((int)FiBuModul.Base.GeschäftspartnerTyp.Kunde).ToString() + " GROUP BY KundenID ORDER BY Nummer) " + this.internalAlias);
                if (!String.IsNullOrEmpty(Where))
                {
                    sSQL.Append(" WHERE ").Append(Where);
                }
                DbConn.nonquery(sSQL.ToString());

                // Customers with neither open items nor open document amounts are removed. A
                // nonzero Restbetrag alone does not keep a row.
                DbConn.nonquery($"DELETE FROM {this.internalName} WHERE OPbetrag=0 AND RestGesamtpreis=0");
                DbConn.nonquery($"DROP TEMPORARY TABLE IF EXISTS {tmp_dummy2.TableName}");
                return true;
            }
            catch (Exception ex)
            {
                // A failure after the reading loop returns false, yet RestLimits still holds the
                // rows read so far.
                Trace.WriteLine(ex.Message, "Query_BonitaetOPs");
                return false;
            }
        }
    }
}
