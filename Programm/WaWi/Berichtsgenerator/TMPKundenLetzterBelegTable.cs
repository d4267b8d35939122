/*
 * Builds a temporary table with one row per customer that has documents in einkaufbeleg. Each row
 * holds the latest dateErstellung and the BelegTyp of the newest document. The caller's filter
 * restricts which documents are considered before grouping.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using WaWi.Geschäftspartner;

namespace WaWi.Berichtsgenerator
{
    public sealed class TMPKundenLetzterBelegTable : WaWi.Berichtsgenerator.TmpTable
    {
        public readonly TableColumn BelegTyp;
        public readonly TableColumn KundenID;
        public readonly TableColumn dateErstellung;
        public TMPKundenLetzterBelegTable(string Alias) : base("tmp_kundenletzterbeleg", Alias) {
            this.KundenID = new TableColumn(this, "KundenID");
            this.dateErstellung = new TableColumn(this, "dateErstellung");
            this.BelegTyp = new TableColumn(this, "BelegTyp");
            this.PrimaryKey = this.KundenID;
            // The alias matches the einkaufbeleg alias in the query, so filters written against
            // "e." apply to the source documents.
            this.internalAlias = "e";
        }

        protected override bool Create(DbConnection DbConn, string @Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = (new List<RestLimit>());
            try
            {
                if (Where == null || Where.Trim() == "")
                    @Where = "TRUE";
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                // GROUP_CONCAT lists each customer's BelegTyp values newest first, with the lower
                // BelegID first on equal dates. SUBSTRING_INDEX keeps the first entry. For
                // example, types 3 (older) and 5 (newer) give "5,3" and then "5", stored as text.
                StringBuilder stringBuilder = new StringBuilder("CREATE TEMPORARY TABLE " + this.internalName + " SELECT e.GeschaeftspartnerID AS KundenID,MAX(e.dateErstellung) AS dateErstellung,SUBSTRING_INDEX(GROUP_CONCAT(e.BelegTyp ORDER BY e.dateErstellung DESC,e.BelegID ASC SEPARATOR ','),',',1) AS BelegTyp FROM kunden k JOIN einkaufbeleg e ON e.GeschaeftspartnerID=k.KundenID");
                // After the TRUE default this is always appended. The filter sits before GROUP BY,
                // so it selects documents rather than customers.
                if (!string.IsNullOrEmpty(@Where))
                    stringBuilder.Append(" WHERE ").Append(@Where);
                stringBuilder.Append(" GROUP BY e.GeschaeftspartnerID");
                stringBuilder.Append(" ORDER BY dateErstellung DESC,e.BelegID ASC");
                DbConn.nonquery(stringBuilder.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // The error is only traced, and false is returned.
                Trace.WriteLine(ex.Message, "Query_KundenLetzterBeleg");
                return false;
            }
        }

    }
}
