/*
 * Builds a temporary table pairing customers with VertreterID from vertreterkonditionen through
 * three kinds of match: customer number range (eArt 0), sales area (eArt 4) and category subtree
 * (eArt 1). Conditions with eVerknuepfung 1 are collected the same way into nicht_kunden, and
 * every customer found there is deleted from the result. The caller's filter is spliced into each
 * branch of both queries.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WaWi.Geschäftspartner;

namespace WaWi.Berichtsgenerator
{
    public sealed class TMPVertrKundenTable : WaWi.Berichtsgenerator.TmpTable
    {
        public readonly TableColumn KundenID;
        public readonly TableColumn VertreterID;
        public TMPVertrKundenTable(string Alias) : base("tmp_vertr_kunden", Alias) {
            this.KundenID = new TableColumn(this, "KundenID");
            this.VertreterID = new TableColumn(this, "VertreterID");
            this.PrimaryKey = this.KundenID;
            // The alias matches the vertreterkonditionen alias used in the queries, so filters on
            // "vk." apply to the conditions. In the category branch only vk and kt are in scope.
            this.internalAlias = "vk";
        }

        protected override bool Create(DbConnection DbConn, string @Where, string Where2, out List<RestLimit> Restlimits)
        {
            Restlimits = (new List<RestLimit>());
            try
            {
                // The filter is always followed by " AND …", so a blank one becomes TRUE to keep
                // every branch valid.
                if (Where == null || Where.Trim() == "")
                    @Where = "TRUE";
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                // Rows are (KundenID, eVerknuepfung, VertreterID) combinations, so one customer
                // can appear once per matching representative. In the category branch, a condition
                // on a category covers every category nested inside it; for example, a condition
                // category with lft 10 and rgt 20 covers a category with lft 12 and rgt 13.
                DbConn.nonquery("CREATE TEMPORARY TABLE " + this.internalName + "\r\n SELECT k.KundenID,vk.eVerknuepfung,vk.VertreterID\r\n FROM vertreter vt\r\n JOIN vertreterkonditionen vk ON vk.VertreterID=vt.VertreterID\r\n JOIN kunden k ON k.Nummer BETWEEN aObjektVon AND aObjektBis\r\n WHERE " + @Where + " AND eArt=0 AND vk.eVerknuepfung<>1\r\nUNION\r\n SELECT k.KundenID,vk.eVerknuepfung,vk.VertreterID\r\n FROM kunden k\r\n JOIN verkaufsgebiete g ON g.VerkaufsgebietID=k.VerkaufsgebietID\r\n JOIN vertreterkonditionen vk ON vk.ObjektVonID=g.VerkaufsgebietID\r\n JOIN vertreter vt ON vt.VertreterID=vk.VertreterID\r\n WHERE " + @Where + " AND vk.eArt=4 AND vk.eVerknuepfung<>1\r\nUNION\r\n SELECT z.KundenID,a.eVerknuepfung,a.VertreterID\r\n FROM kundenkategorienzuordnung z,\r\n  (SELECT kt.lft AS KL, kt.rgt AS KR,vk.eVerknuepfung,vk.VertreterID\r\n   FROM vertreterkonditionen vk\r\n   JOIN kategorien kt ON kt.KategorienID=vk.ObjektVonID\r\n   WHERE " + @Where + " AND vk.eArt=1 AND vk.eVerknuepfung<>1) a\r\n JOIN kategorien k ON k.lft>=a.KL AND k.rgt<=a.KR\r\n WHERE k.KategorienID=z.KategorienID\r\n ORDER BY 1");
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS nicht_kunden");
                // Same three branches as above, but only for eVerknuepfung=1 and without
                // VertreterID.
                DbConn.nonquery("CREATE TEMPORARY TABLE nicht_kunden\r\n SELECT k.KundenID,vk.eVerknuepfung\r\n FROM vertreter vt\r\n JOIN vertreterkonditionen vk ON vk.VertreterID=vt.VertreterID\r\n JOIN kunden k ON k.Nummer BETWEEN aObjektVon AND aObjektBis\r\n WHERE " + @Where + " AND eArt=0 AND vk.eVerknuepfung=1\r\nUNION\r\n SELECT k.KundenID,vk.eVerknuepfung\r\n FROM kunden k\r\n JOIN verkaufsgebiete g ON g.VerkaufsgebietID=k.VerkaufsgebietID\r\n JOIN vertreterkonditionen vk ON vk.ObjektVonID=g.VerkaufsgebietID\r\n JOIN vertreter vt ON vt.VertreterID=vk.VertreterID\r\n WHERE " + @Where + " AND vk.eArt=4 AND vk.eVerknuepfung=1\r\nUNION SELECT z.KundenID,a.eVerknuepfung\r\n FROM kundenkategorienzuordnung z,\r\n  (SELECT kt.lft AS KL, kt.rgt AS KR,vk.eVerknuepfung\r\n   FROM vertreterkonditionen vk\r\n   JOIN kategorien kt ON kt.KategorienID=vk.ObjektVonID\r\n   WHERE " + @Where + " AND vk.eArt=1 AND vk.eVerknuepfung=1) a\r\n JOIN kategorien k ON k.lft>=a.KL AND k.rgt<=a.KR\r\n WHERE k.KategorienID=z.KategorienID\r\n ORDER BY 1");
                // A customer found in nicht_kunden is removed from every representative's rows,
                // not just from the representative whose condition listed them.
                DbConn.nonquery("DELETE FROM " + this.internalName + " WHERE KundenID IN (SELECT KundenID FROM nicht_kunden)");
                return true;
            }
            catch (Exception ex)
            {
                // The error is only traced, and false is returned. The finally block still drops
                // nicht_kunden.
                Trace.WriteLine(ex.Message, "Query_Kunden");
                return false;
            }
            finally
            {
                // Swallowing the drop error keeps the return value or the original exception
                // intact.
                try
                {
                    DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS nicht_kunden");
                }
                catch
                {
                }
            }
        }

    }
}
