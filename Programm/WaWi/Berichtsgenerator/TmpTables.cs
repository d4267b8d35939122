/*
 * Holds one shared schema instance per report temporary table and defines two of them,
 * customer-level sums built from einkaufbeleg. The static field names matter because
 * TableJoin.LoadFieldsRaw finds them by the stored table name with underscores removed and case
 * ignored. Each table class declares its public columns, sets KundenID as primary key and "saa" as
 * internal alias. It then builds a map that rewrites "saa.<column>" in the incoming WHERE text to
 * the raw einkaufbeleg column. Its Create drops and rebuilds the temporary table by summing two
 * document types per customer through a UNION.
 */
using WindowsControlLibrary.Belege;

namespace WaWi.Berichtsgenerator
{
    using System;
    using System.Collections.Generic;
    using DatabaseLibrary;
    using DatabaseLibrary.Dal;
    using System.Diagnostics;
    using WaWi.Geschäftspartner;

    /// <summary>
    /// Helper class for temp table defintion
    /// </summary>
    public sealed class TmpTables
    {
        /// <summary>
        /// Private constructor: the type is used only through its static fields.
        /// </summary>
        private TmpTables()
        {
        }

        /// <summary>
        /// Built with a null alias when the type is initialised, so each field is one shared
        /// instance whose unique internal name is fixed at that moment.
        /// </summary>
        public static readonly TMPSummenREGUTable TMPSummenReGu = new TMPSummenREGUTable(null);
        public static readonly TMPSummenANAUTable TMPSummenAnAu = new TMPSummenANAUTable(null);
        public static readonly TMPBonitaetOPsTable TMPBonitaetOPs = new TMPBonitaetOPsTable(null);
        public static readonly TMPVertrKundenTable TMPVertrKunden = new TMPVertrKundenTable(null);

        public static readonly TMPBelege_AN2AUTable TMPBelegeAnAu = new TMPBelege_AN2AUTable(null);
        public static readonly TMPKundenErstkontaktTable TMPKundenErstkontakt = new TMPKundenErstkontaktTable(null);
        public static readonly TMPKundenLetzterBelegTable TMPKundenLetzterBeleg = new TMPKundenLetzterBelegTable(null);
        public static readonly TMPKundenLetzterKontaktTable TMPKundenLetzterKontakt = new TMPKundenLetzterKontaktTable(null);
        public static readonly TMPKundenLetzterBelegTable_ANAURE TMPKundenLetzterBelegAnAuRe = new TMPKundenLetzterBelegTable_ANAURE(null);
    }

    /// <summary>
    /// Ein temporärer Tabellenentwurf für Reports gehört hierhin
    /// </summary>
    public sealed class TMPSummenANAUTable : TmpTable
    {
        /// <summary>
        /// Every public TableColumn field is found by reflection in the constructor and added to
        /// aliasFields, so a new column field is mapped automatically.
        /// </summary>
        public readonly TableColumn AnzAN;
        public readonly TableColumn AnzAU;
        public readonly TableColumn BelegID;
        public readonly TableColumn KundenID;
        public readonly TableColumn GesamtwertAN;
        public readonly TableColumn GesamtwertAU;
        public readonly TableColumn dateErstellung;

        /// <summary>
        /// Maps prefixed names to einkaufbeleg columns. For example, "saa.KundenID" maps to
        /// "GeschaeftspartnerID" and "saa.AnzAN" to "AnzAN".
        /// </summary>
        private Dictionary<string, string> aliasFields = new Dictionary<string, string>();

        public TMPSummenANAUTable(string Alias) : base("tmp_summen_an_au", Alias)
        {
            this.BelegID = new TableColumn(this, "BelegID");
            this.KundenID = new TableColumn(this, "KundenID");
            this.dateErstellung = new TableColumn(this, "dateErstellung");
            this.AnzAN = new TableColumn(this, "AnzAN");
            this.AnzAU = new TableColumn(this, "AnzAU");
            this.GesamtwertAN = new TableColumn(this, "GesamtwertAN");
            this.GesamtwertAU = new TableColumn(this, "GesamtwertAU");

            // The final GROUP BY KundenID yields one row per customer, which the key matches.
            PrimaryKey = KundenID;

            // The prefix WhereBuilder emits while this table is in Create mode; aliasFields strips
            // it again.
            internalAlias = "saa";

            // GetFields lists public fields only, so just the public column fields end up in the
            // map.
            System.Reflection.FieldInfo[] fa = GetType().GetFields();
            foreach (System.Reflection.FieldInfo fi in fa)
            {
                if (fi.FieldType == typeof(TableColumn))
                    aliasFields.Add(internalAlias + "." + fi.Name, fi.Name == "KundenID" ? "GeschaeftspartnerID" : fi.Name);
            }
        }

        protected override bool Create(DbConnection DbConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            try
            {
                // An empty filter becomes TRUE, so the "WHERE ... AND BelegTyp=" pieces of the SQL
                // stay valid.
                if (Where == null || Where.Trim() == "") Where = "TRUE";
                else
                {
                    var sb = new System.Text.StringBuilder(Where);
                    foreach (string key in aliasFields.Keys)
                    {
                        // Plain text replacement. For example, "saa.KundenID = 5" becomes
                        // "GeschaeftspartnerID = 5", which is valid inside the einkaufbeleg
                        // subqueries.
                        sb.Replace(key, aliasFields[key]);
                    }
                    Where = sb.ToString();
                }
                // Dropping first lets a repeated Create replace this instance's table.
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                // Each half filters by Where and one document type, Angebot or Auftrag, and counts
                // and sums fpGesamtwert per customer. The outer query adds the halves per
                // customer, and IFNULL picks whichever half supplied a BelegID. For example, two
                // offers worth 300 in total and one order worth 100 give AnzAN 2, AnzAU 1,
                // GesamtwertAN 300 and GesamtwertAU 100.
                DbConn.nonquery("CREATE TEMPORARY TABLE " + this.internalName + @"
SELECT KundenID,IFNULL(BID1,BID2) AS BelegID,dateErstellung,SUM(CntAN) AS AnzAN,SUM(CntAU) AS AnzAU,SUM(GesamtwertAN) AS GesamtwertAN,SUM(GesamtwertAU) AS GesamtwertAU
FROM (SELECT GeschaeftspartnerID AS KundenID,BelegID AS BID1,NULL AS BID2,dateErstellung,COUNT(*) AS CntAN,0 AS CntAU,SUM(fpGesamtwert) AS GesamtwertAN,0 AS GesamtwertAU
  FROM einkaufbeleg
  WHERE " + Where + @" AND BelegTyp=" + (int)BelegTyp.Angebot + @"
  GROUP BY GeschaeftspartnerID, BelegTyp
 UNION
  SELECT GeschaeftspartnerID AS KundenID,NULL AS BID1,BelegID AS BID2,dateErstellung,0 AS CntAN,COUNT(*) AS CntAU,0 AS GesamtwertAN,SUM(fpGesamtwert) AS GesamtwertAU
  FROM einkaufbeleg
  WHERE " + Where + @" AND BelegTyp=" + (int)BelegTyp.Auftrag + @"
  GROUP BY GeschaeftspartnerID, BelegTyp) a
GROUP BY KundenID ORDER BY 1");
                // True only after both statements ran without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Failure is traced and reported as false, so TmpTable.Create leaves created
                // unset.
                Trace.WriteLine(ex.Message, "Query_ANAU");
                return false;
            }
        }
    }

    /// <summary>
    /// Ein temporärer Tabellenentwurf für Reports gehört hierhin
    /// </summary>
    public sealed class TMPSummenREGUTable : TmpTable
    {
        public readonly TableColumn AnzGU;
        public readonly TableColumn AnzRE;
        public readonly TableColumn BelegID;
        public readonly TableColumn KundenID;
        public readonly TableColumn dateErstellung;
        public readonly TableColumn fpGesamtUmsatz;
        public readonly TableColumn fpGesamtwertGU;
        public readonly TableColumn fpGesamtwertRE;

        private Dictionary<string, string> aliasFields = new Dictionary<string, string>();

        /// <summary>
        /// Same layout as TMPSummenANAUTable, but for Ausgangsrechnung and GutschriftVK, with an
        /// extra net column.
        /// </summary>
        public TMPSummenREGUTable(string Alias) : base("tmp_summen_re_gu", Alias)
        {
            this.BelegID = new TableColumn(this, "BelegID");
            this.KundenID = new TableColumn(this, "KundenID");
            this.dateErstellung = new TableColumn(this, "dateErstellung");
            this.AnzRE = new TableColumn(this, "AnzRE");
            this.AnzGU = new TableColumn(this, "AnzGU");
            this.fpGesamtwertRE = new TableColumn(this, "fpGesamtwertRE");
            this.fpGesamtwertGU = new TableColumn(this, "fpGesamtwertGU");
            this.fpGesamtUmsatz = new TableColumn(this, "fpGesamtUmsatz");

            PrimaryKey = KundenID;

            // Same "saa" prefix as the AN/AU table, so the same WHERE text is rewritten the same
            // way for both.
            internalAlias = "saa";

            System.Reflection.FieldInfo[] fa = GetType().GetFields();
            foreach (System.Reflection.FieldInfo fi in fa)
            {
                if (fi.FieldType == typeof(TableColumn))
                    aliasFields.Add(internalAlias + "." + fi.Name, fi.Name == "KundenID" ? "GeschaeftspartnerID" : fi.Name);
            }
        }

        protected override bool Create(DbConnection DbConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            try
            {
                if (Where == null || Where.Trim() == "") Where = "TRUE";
                else
                {
                    var sb = new System.Text.StringBuilder(Where);
                    foreach (string key in aliasFields.Keys)
                    {
                        sb.Replace(key, aliasFields[key]);
                    }
                    Where = sb.ToString();
                }
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                // The halves count and total invoices (RE) and sales credit notes (GU) per
                // customer, and fpGesamtUmsatz is the invoice total minus the credit total. For
                // example, invoices of 500 and credit notes of 50 give fpGesamtUmsatz 450.
                DbConn.nonquery("CREATE TEMPORARY TABLE " + this.internalName + @"
SELECT KundenID,IFNULL(BID1,BID2) AS BelegID,dateErstellung,SUM(CntRE) AS AnzRE,SUM(CntGU) AS AnzGU,SUM(GesamtwertRE) AS fpGesamtwertRE,SUM(GesamtwertGU) AS fpGesamtwertGU,SUM(GesamtwertRE)-SUM(GesamtwertGU) AS fpGesamtUmsatz
FROM (SELECT GeschaeftspartnerID AS KundenID,BelegID AS BID1,NULL AS BID2,dateErstellung,COUNT(*) AS CntRE,0 AS CntGU,SUM(fpGesamtwert) AS GesamtwertRE,0 AS GesamtwertGU
  FROM einkaufbeleg
  WHERE " + Where + @" AND BelegTyp=" + (int)BelegTyp.Ausgangsrechnung + @"
  GROUP BY GeschaeftspartnerID, BelegTyp
 UNION
  SELECT GeschaeftspartnerID AS KundenID,NULL AS BID1,BelegID AS BID2,dateErstellung,0 AS CntRE,COUNT(*) AS CntGU,0 AS GesamtwertRE,SUM(fpGesamtwert) AS GesamtwertGU
  FROM einkaufbeleg
  WHERE " + Where + @" AND BelegTyp=" + (int)BelegTyp.GutschriftVK + @"
  GROUP BY GeschaeftspartnerID, BelegTyp) a
GROUP BY KundenID ORDER BY 1");
                return true;
            }
            catch (Exception ex)
            {
                // Failure is traced under its own category and reported as false, leaving created
                // unset in TmpTable.Create.
                Trace.WriteLine(ex.Message, "Query_REGU");
                return false;
            }
        }
    }
}
