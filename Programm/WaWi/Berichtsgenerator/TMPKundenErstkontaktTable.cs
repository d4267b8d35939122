/*
 * Builds a temporary table holding one date per customer, taken from six sources: documents of
 * customers with eTyp 1, contacts, mail entries, letters, and mail entries and letters addressed
 * to contact persons resolved through ansprechpartner. The union is sorted by date and then
 * grouped by KundenID. The caller's filter is applied to the grouped result under the alias "c".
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
    public sealed class TMPKundenErstkontaktTable : WaWi.Berichtsgenerator.TmpTable
    {
        public readonly TableColumn KundenID;
        public readonly TableColumn dateDatum;
        public TMPKundenErstkontaktTable(string Alias) : base("tmp_kundenerstkontakt", Alias) {
            this.KundenID = new TableColumn(this, "KundenID");
            this.dateDatum = new TableColumn(this, "dateDatum");
            this.PrimaryKey = this.KundenID;
            // The INSERT names its derived table with this alias, so filters must refer to
            // c.KundenID or c.dateDatum.
            this.internalAlias = "c";
        }

        protected override bool Create(DbConnection DbConn, string @Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = (new List<RestLimit>());
            try
            {
                // A blank filter becomes TRUE, so the appended WHERE clause is always valid.
                if (Where == null || Where.Trim() == "")
                    @Where = "TRUE";
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                string str = "CREATE TEMPORARY TABLE " + this.internalName + " (\r\n  KundenID INT(11) NOT NULL AUTO_INCREMENT,\r\n  dateDatum DATE DEFAULT NULL,\r\n  KEY AK_Key_KundenID (KundenID)\r\n) ENGINE=INNODB DEFAULT CHARSET=latin1";
                DbConn.nonquery(str);
                // UNION drops duplicate (KundenID, date) pairs across sources. aFirma+0 turns the
                // stored text into a number, used directly as a customer ID when eAdresstyp is 0
                // and as an AnspID when it is 5. The union is sorted by dateDatum ascending before
                // GROUP BY KundenID reduces it to one row per customer.
                StringBuilder stringBuilder = new StringBuilder(" INSERT INTO " + this.internalName + " SELECT * FROM ( SELECT * FROM ( SELECT * FROM ( SELECT b.GeschaeftspartnerID AS KundenID,b.dateErstellung AS dateDatum FROM einkaufbeleg b JOIN kunden k ON k.KundenID=b.GeschaeftspartnerID AND k.eTyp=1\r\n UNION SELECT TeilnehmerID AS KundenID,dateDatum FROM kontakte WHERE TeilnehmerID IS NOT NULL AND eTeilnehmertyp=1\r\n UNION SELECT aFirma+0 AS KundenID,dateDatum FROM posteintraege WHERE aFirma>'' AND eAdresstyp=0\r\n UNION SELECT k.KundenID,e.dateDatum FROM posteintraege e JOIN ansprechpartner p ON p.AnspID=(e.aFirma+0) JOIN kunden k ON k.KundenID=p.KundenID WHERE e.eAdresstyp=5 AND k.eTyp=1\r\n UNION SELECT EmpfaengerID AS KundenID,dateErstellt AS dateDatum FROM briefdokumente WHERE eAdresstyp=0\r\n UNION SELECT p.KundenID,b.dateErstellt AS dateDatum FROM briefdokumente b JOIN ansprechpartner p ON b.EmpfaengerID=p.AnspID JOIN kunden k ON k.KundenID=p.KundenID WHERE b.eAdresstyp=5 AND k.eTyp=1) a ORDER BY dateDatum ASC LIMIT 18446744073709551615) b GROUP BY KundenID) " + this.internalAlias);
                // This check follows the TRUE default, so the WHERE clause is always appended.
                if (!string.IsNullOrEmpty(@Where))
                    stringBuilder.Append(" WHERE ").Append(@Where);

                DbConn.nonquery(stringBuilder.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // Failures are only traced, and false is returned. Any table built before the
                // failing statement remains.
                Trace.WriteLine(ex.Message, "Query_KundenErstkontakt");
                return false;
            }
        }

    }
}
