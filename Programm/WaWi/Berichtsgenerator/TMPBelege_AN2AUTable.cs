/*
 * Builds a per-customer temporary table that compares documents of one BelegTyp (AN) with the
 * successor documents (AU) whose positions point back to theirs. Create first copies the AN
 * positions into tmp_angebot. It then gathers the linked AU positions into tmp_auftrag and
 * aggregates both into the result table named by the base class. Both filters arrive in
 * result-column terms under alias "b" and are rewritten to source columns before use. The static
 * constructor and the instance constructor register column names in static lists on TmpTable that
 * all subclasses share.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using WaWi.Geschäftspartner;

namespace WaWi.Berichtsgenerator
{
    public sealed class TMPBelege_AN2AUTable : WaWi.Berichtsgenerator.TmpTable
    {
        /// <summary>
        /// Every TableColumn field here is found by reflection in the constructor, so adding a
        /// field also adds its name to TmpTable.fields. fpBelegPreisAN/AU and dateErstellungAU
        /// appear only in filter text that Create rewrites to einkaufbeleg columns; the built table
        /// has no columns with those names.
        /// </summary>
        public readonly TableColumn CountAN;
        public readonly TableColumn CountAU;
        public readonly TableColumn KundenID;
        public readonly TableColumn CountAUall;
        public readonly TableColumn dateErstellungAN;
        public readonly TableColumn dateErstellungAU;
        public readonly TableColumn fpBelegPreisAN;
        public readonly TableColumn fpBelegPreisAU;
        public readonly TableColumn fpGesamtPreisAN;
        public readonly TableColumn fpGesamtPreisAU;
        public readonly TableColumn fpRohertragAN;
        public readonly TableColumn fpRohertragAU;
        public readonly TableColumn fpRatio;

        /// <summary>
        /// Runs once per type, not per instance, and adds names to the static lists l1, l2 and
        /// lExclude on TmpTable, where they stay for every TmpTable subclass.
        /// </summary>
        static TMPBelege_AN2AUTable() {
            WaWi.Berichtsgenerator.TmpTable.l1.Add("fpBelegPreisAU");
            WaWi.Berichtsgenerator.TmpTable.l1.Add("fpBelegPreisAN");
            WaWi.Berichtsgenerator.TmpTable.l2.Add("dateErstellungAU");
            WaWi.Berichtsgenerator.TmpTable.l2.Add("dateErstellungAN");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("fpRatio");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("CountAN");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("CountAU");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("CountAUall");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("fpGesamtPreisAN");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("fpGesamtPreisAU");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("fpRohertragAN");
            WaWi.Berichtsgenerator.TmpTable.lExclude.Add("fpRohertragAU");
        }

        /// <summary>
        /// The base receives the internal table name and the caller's alias. PrimaryKey and
        /// internalAlias are set after the columns exist.
        /// </summary>
        public TMPBelege_AN2AUTable(string Alias) : base("tmp_belege_an_au", Alias) {
            this.CountAN = new TableColumn(this, "CountAN");
            this.CountAU = new TableColumn(this, "CountAU");
            this.CountAUall = new TableColumn(this, "CountAUall");
            this.fpRatio = new TableColumn(this, "fpRatio");
            this.KundenID = new TableColumn(this, "KundenID");
            this.fpRohertragAN = new TableColumn(this, "fpRohertragAN");
            this.fpRohertragAU = new TableColumn(this, "fpRohertragAU");
            this.fpBelegPreisAN = new TableColumn(this, "fpBelegPreisAN");
            this.fpBelegPreisAU = new TableColumn(this, "fpBelegPreisAU");
            this.fpGesamtPreisAN = new TableColumn(this, "fpGesamtPreisAN");
            this.fpGesamtPreisAU = new TableColumn(this, "fpGesamtPreisAU");
            this.dateErstellungAN = new TableColumn(this, "dateErstellungAN");
            this.dateErstellungAU = new TableColumn(this, "dateErstellungAU");
            // GetFields() without binding flags returns public fields, which includes all 13
            // public readonly columns. Their names are appended again on every construction.
            foreach (FieldInfo field in this.GetType().GetFields()) {
                if (field.FieldType == typeof(TableColumn))
                    WaWi.Berichtsgenerator.TmpTable.fields.Add(field.Name);
            }
            // KundenID is the key because the final INSERT groups tmp_angebot by KundenID, so each
            // customer gets exactly one row.
            this.PrimaryKey = this.KundenID;
            // Incoming filters address columns as "b.X", and Create rewrites exactly those "b."
            // names.
            this.internalAlias = "b";
        }

        /// <summary>
        /// Where filters the AN documents and Where2 filters the AU documents. RestLimits is always
        /// returned empty.
        /// </summary>
        protected override bool Create(DbConnection DbConn, string @Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = (new List<RestLimit>());
            // In the first INSERT, b is einkaufbeleg, so result-column names are mapped to its
            // columns; for example "b.KundenID=5" becomes "b.GeschaeftspartnerID=5". A null Where
            // gives an empty builder.
            StringBuilder angebotBedingung = new StringBuilder(@Where);
            angebotBedingung.Replace("b.KundenID", "b.GeschaeftspartnerID");
            angebotBedingung.Replace("b.fpBelegPreisAN", "b.fpGesamtwert");
            angebotBedingung.Replace("b.dateErstellungAN", "b.dateErstellung");
            // In the second INSERT, b is tmp_angebot and the AU document is b2, so AU names are
            // mapped onto b2. For example, "b.dateErstellungAU>'x'" becomes
            // "b2.dateErstellung>'x'".
            StringBuilder auftragBedingung = new StringBuilder(Where2);
            auftragBedingung.Replace("b.fpBelegPreisAU", "b2.fpGesamtwert");
            auftragBedingung.Replace("b.dateErstellungAU", "b2.dateErstellung");
            // The trailing AND is added only to a non-empty filter, so the fixed BelegTyp
            // condition can follow either way. An empty filter leaves just "WHERE  b.BelegTyp=…".
            if (angebotBedingung.ToString().Trim() != "")
                angebotBedingung.Append(" AND");
            if (auftragBedingung.ToString().Trim() != "")
                auftragBedingung.Append(" AND");
            try
            {
                // Dropping first lets a helper table left on this connection by an earlier run be
                // replaced, where CREATE would otherwise fail.
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_angebot");
                DbConn.nonquery("CREATE TEMPORARY TABLE tmp_angebot ( KundenID INT NOT NULL DEFAULT 0, BestellungID INT NOT NULL DEFAULT 0, BestellungArtikelPositionenID INT NOT NULL DEFAULT 0, fpMenge DECIMAL(12,4) NOT NULL DEFAULT 0, ANNr INT NOT NULL DEFAULT 0, AUNr INT NOT NULL DEFAULT 0, fpGesamtPreis DECIMAL(15,4) NOT NULL DEFAULT 0, fpRohertrag DECIMAL(15,4) NOT NULL DEFAULT 0, KEY(KundenID),KEY(BestellungID))");
                // One row per AN position, with AUNr fixed at 0. tmp_auftrag later links to these
                // rows through BestellungArtikelPositionenID.
                DbConn.nonquery("INSERT INTO tmp_angebot SELECT b.GeschaeftspartnerID AS KundenID,p.BestellungID,p.BestellungArtikelPositionenID,fpMenge,b.BelegNummer AS ANNr,0 AS AUNr,p.fpGesamtPreis,p.fpRohertrag FROM bestellungartikelpositionen p JOIN einkaufbeleg b ON b.BelegID=p.BestellungID WHERE " + angebotBedingung.ToString() + " b.BelegTyp=-2147483647");
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_auftrag");
                // LIKE copies the column layout and both keys of tmp_angebot.
                DbConn.nonquery("CREATE TEMPORARY TABLE tmp_auftrag LIKE tmp_angebot");
                // An AU position counts only if its VorgaengerArtikelPositionenID names an AN
                // position of the same customer. Rows are grouped per document and article, so two
                // positions of article 7 in document 40 with quantities 2 and 3 become one row
                // with fpMenge 5.
                DbConn.nonquery("INSERT INTO tmp_auftrag SELECT b2.GeschaeftspartnerID AS KundenID,p2.BestellungID,p2.BestellungArtikelPositionenID,SUM(p2.fpMenge) AS fpMenge,b.ANNr,b2.BelegNummer AS AUNr,SUM(p2.fpGesamtPreis) AS fpGesamtPreis,SUM(p2.fpRohertrag) AS fpRohertrag FROM bestellungartikelpositionen p2 JOIN einkaufbeleg b2 ON b2.BelegID=p2.BestellungID JOIN tmp_angebot b ON b.BestellungArtikelPositionenID=p2.VorgaengerArtikelPositionenID WHERE " + auftragBedingung.ToString() + " b2.GeschaeftspartnerID=b.KundenID AND b2.BelegTyp=-2147483646 GROUP BY p2.BestellungID,p2.ArtikelID");
                DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                DbConn.nonquery("CREATE TEMPORARY TABLE " + this.internalName + " ( KundenID INT NOT NULL DEFAULT 0, CountAN INT NOT NULL DEFAULT 0, CountAU INT NOT NULL DEFAULT 0, CountAUall INT NOT NULL DEFAULT 0, fpRatio DECIMAL(10,2) NOT NULL DEFAULT 0, fpGesamtPreisAN DECIMAL(15,4) NOT NULL DEFAULT 0, fpRohertragAN DECIMAL(15,4) NOT NULL DEFAULT 0, fpGesamtPreisAU DECIMAL(15,4) NOT NULL DEFAULT 0, fpRohertragAU DECIMAL(15,4) NOT NULL DEFAULT 0, dateErstellungAN DATE NOT NULL, KEY (KundenID))");
                // Per customer, AN is the number of distinct AN documents, and AU is the number of
                // distinct AU documents whose summed quantity is positive. CountAUall counts every
                // document of the AU BelegTyp for that customer, ignoring links and Where2.
                // fpRatio is AU*100/AN rounded to two places; for example, 4 AN and 3 AU give
                // 75.00, and 1E-20 keeps the divisor non-zero. Only customers present in
                // tmp_angebot get rows. A missing AU side becomes 0, and a missing date becomes
                // '0001-01-01'.
                DbConn.nonquery("INSERT INTO " + this.internalName + " SELECT b.KundenID, b.AN,IFNULL(a.AU,0), IFNULL(z.CountAUall,0), ROUND((IFNULL(a.AU,0)*100 / (b.AN+1E-20)),2), b.GP, b.RE, IFNULL(a.GP,0), IFNULL(a.RE,0), IFNULL(z.dateErstellung,'0001-01-01') FROM (SELECT COUNT(DISTINCT BestellungID) AS AN,KundenID,SUM(fpGesamtPreis) AS GP,SUM(fpRohertrag) AS RE FROM tmp_angebot GROUP BY KundenID) b LEFT JOIN (SELECT IFNULL(COUNT(e.BelegID),0) AS CountAUall, e.GeschaeftspartnerID, e.dateErstellung FROM einkaufbeleg e WHERE e.BelegTyp=-2147483646 GROUP BY GeschaeftspartnerID) z ON z.GeschaeftspartnerID=b.KundenID LEFT JOIN (SELECT COUNT(DISTINCT BestellungID) AS AU,KundenID,SUM(fpGesamtPreis) AS GP,SUM(fpRohertrag) AS RE FROM tmp_auftrag WHERE fpMenge>0 GROUP BY KundenID) a ON a.KundenID=b.KundenID");
                return true;
            }
            catch (Exception ex)
            {
                // The exception is only traced and turned into false. The finally block still
                // drops the helper tables.
                Trace.WriteLine(ex.Message, "Query_Beleg_AN_AU");
                return false;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the return value or the
                // original exception. The result table is left in place.
                try
                {
                    DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_angebot");
                    DbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_auftrag");
                }
                catch
                {
                }
            }
        }
    }
}
