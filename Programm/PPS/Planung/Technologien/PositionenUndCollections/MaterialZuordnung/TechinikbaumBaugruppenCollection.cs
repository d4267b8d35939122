/*
 * Manages the assembly entries of one technology position, meaning the assignment rows with no
 * variant that point to a sub-technology. The constructor first repoints any entry that still uses
 * an uncopied technology to its own copy, and then loads the entries ordered by PosNum.
 * Enumeration and indexing wrap table rows into BaugruppenPosition objects. Update stamps the
 * position ID, copies the technologies of new or uncopied entries, saves the table, and only then
 * deletes the technologies that Remove has queued.
 */
using System;
using System.Collections;
using System.Data;

using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi;

using PPS.Enumerations;

namespace PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung
{
    using PPS.Planung.Technologien;

    public class TechPosBaugruppenCollection : IEnumerable
    {
        #region Felder
        /// <summary>
        /// The table is created once in the constructor; the indexer and the enumerators all walk
        /// it.
        /// </summary>
        private ZephirDataTable table;
        protected static DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }
        #endregion

        #region Eigenschaften
        public int Count
        {
            get { return table.RowCount; }
        }
        public ZephirDataTable Table
        {
            get { return table; }
        }
        /// <summary>
        /// IDs of sub-technologies whose saved entries were removed. They are deleted from the
        /// technology tree only after a successful table save.
        /// </summary>
        private System.Collections.Generic.List<int> DeletedTechnologies = new System.Collections.Generic.List<int>();
        #endregion

        #region Öffentliche Methoden
        /// <summary>
        /// For each assembly entry of the position whose technology has copy number 0, it makes a
        /// copy and points the entry at it. Each entry runs in its own transaction, and a failure
        /// rolls back only that entry and is swallowed, so the loop goes on with the next one.
        /// </summary>
        public static void KorrigiereZuordnung(TechnologiePosition aktTechPosition)
        {
            string sql =
                "SELECT m.TechPosMatZuordnungID, m.OberTechnologieID, m.TechnologieID, m.TechPosID " +
                "FROM techPosMatZuordnung m " +
                "JOIN technologie t ON t.technologieid = m.TechnologieID AND t.kopienummer = 0 " +
                "WHERE techPosID = " + aktTechPosition.PosID + " AND VariantenID IS NULL";

            using (IDataReaderEx x = dbConn.getResultReaderEx(sql))
            {
                while (x.Read())
                {
                    Technologie mischerTech = new Technologie(x.GetInt32("TechnologieID"));
                    dbConn.BeginTransaction_OBSOLETE();

                    try
                    {
                        Technologie neueTech = mischerTech.CopyForTechnologie(false);
                        neueTech.LeaveEditmode();
                        // An ID of 0 means the copy was not stored, and the throw sends control to
                        // the rollback in the catch block.
                        if (neueTech.ID == 0)
                            throw new ApplicationException("goto catch-Block und rolle zurück");

                        dbConn.nonquery("UPDATE techposmatzuordnung SET technologieid = " + neueTech.ID +
                            " WHERE techposmatzuordnungid = " + x.GetInt32("techposmatzuordnungid"));

                        dbConn.Commit_OBSOLETE();
                    }
                    catch
                    {
                        dbConn.Rollback_OBSOLETE();
                    }
                }
            }


        }

        /// <summary>
        /// Sorts rows by PosNum in ascending order, with null treated as 0. At the first
        /// out-of-order pair found from the end, the later row moves to just after the nearest
        /// earlier row with a PosNum not greater than its own, or to the front, and then the scan
        /// restarts. For example, [1,3,2] becomes [1,2,3] after one move, and equal numbers keep
        /// their order because the comparison is strict.
        /// </summary>
        public void TableNeuSortieren()
        {
            bool weiterBubbeln = true;
            do
            {
                weiterBubbeln = false;
                for (int i = table.RowCount - 1; i > 0; i--)
                {
                    if (table.GetDataRow(i).GetNullsafeInt("PosNum", 0) <
                        table.GetDataRow(i - 1).GetNullsafeInt("PosNum", 0))
                    {
                        weiterBubbeln = true;
                        ZephirDataRow a = table.GetDataRow(i);
                        bool nichtUmsortieren = false;
                        for (int j = i - 2; j >= 0; j--)
                        {
                            if (a.GetNullsafeInt("PosNum", 0) >= table.GetDataRow(j).GetNullsafeInt("PosNum", 0))
                            {
                                table.MoveRow(i, j + 1);
                                nichtUmsortieren = true;
                                break;
                            }
                        }

                        if (!nichtUmsortieren)
                            table.MoveRow(i, 0);

                        // The flag is always true at this point, so each move ends the pass and a
                        // new scan starts from the end.
                        if (weiterBubbeln)
                            break;
                    }
                }
            } while (weiterBubbeln);
        }
        #endregion
        #region Konstruktoren
        /// <summary>
        /// The correction runs before loading, so the loaded rows already point to copied
        /// technologies.
        /// </summary>
        public TechPosBaugruppenCollection(TechnologiePosition aktTechPosition)
        {
            KorrigiereZuordnung(aktTechPosition);

            string sql =
                "SELECT TechPosMatZuordnungID,OberTechnologieID,TechnologieID,VariantenID,TechPosID," +
                "fpMengeVar,fpMengeVarWE,lagerplatzid,fpMengeFix,fpMengeFixWE,bEigenfertigung,bLagerentnahme,eOptionalSelected,eBezug,fpMaterialFaktor," +
                "aBemerkung,fpEntnommen,fpEntnommenWE,bKundenbeistellung,posnum" +
                " FROM techPosMatZuordnung " +
                "WHERE techPosID=" + aktTechPosition.PosID +
                " AND VariantenID IS NULL " +
                "ORDER BY PosNum";

            ColumnDescriptor cd = new ColumnDescriptor("object");

            table = new ZephirDataTable(dbConn, "techPosMatZuordnung",
                sql, new ColumnDescriptor[] { cd },
                new string[] { "TechPosMatzuordnungID" });
            table.AutoInc = true;
        }


        /// <summary>
        /// Kopiert alle BgPositionen einer anderen Tech-Pos
        /// </summary>
        public TechPosBaugruppenCollection(TechnologiePosition newPos, TechPosBaugruppenCollection alteBGColl)
            : this(newPos)
        {
            // Creates a position under newPos for each entry of the old collection, then saves
            // everything with fürAuftrag set to false.
            foreach (BaugruppenPosition bg in alteBGColl)
                new BaugruppenPosition(newPos, newPos.ParentTechnologieID, bg);

            Update(newPos.PosID, false);
        }

        #endregion
        public IEnumerator GetEnumerator()
        {
            return new TechBaugruppeEnumerator(this.table);
        }

        public BaugruppenPosition this[int index]
        {
            get
            {
                if (index < 0 || index > (this.Count - 1))
                    throw new IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs", null));
                else
                {
                    // Indexing moves the table's current row, and the returned wrapper uses that
                    // row.
                    table.MoveTo(index);

                    return new BaugruppenPosition(table.CurrentDataRow);
                }
            }
        }
        /// <summary>
        /// Changes only the rows in memory; they are written by the next table save.
        /// </summary>
        public void SetTechPosIDForElements(int techPosID)
        {
            foreach (BaugruppenPosition bg in this)
                bg.TechPosID = techPosID;
        }


        /// <summary>
        /// Update
        /// </summary>
        /// <returns>true wenn OK, sonst false</returns>
        public bool Update(int techPosID, bool fürAuftrag)
        {
            try
            {
                if (this.table != null)
                {
                    // The order matters: the position ID and the technology copies must be in the
                    // rows before the table is saved, and queued technologies are deleted only
                    // after the save.
                    SetTechPosIDForElements(techPosID);
                    EnsureTechnologienKopiert(fürAuftrag);
                    table.Update(true);
                    if (DeletedTechnologies != null && DeletedTechnologies.Count > 0)
                    {
                        Technologie.DeleteFromTechnologiebaum(DeletedTechnologies);
                        // If an earlier step throws, the queue is not cleared and is kept for the
                        // next Update.
                        DeletedTechnologies.Clear();
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                // Only the message is carried over, and the original exception is not attached as
                // the inner exception.
                throw new ApplicationException(exc.Message);
            }
        }
        /// <summary>
        /// Gives each new entry, and each entry still pointing to a technology with copy number 0,
        /// its own copy of that technology.
        /// </summary>
        private void EnsureTechnologienKopiert(bool fürAuftrag)
        {
            foreach (BaugruppenPosition bgp in this)
            {   // die Technolgien für die Baugruppen müssen kopiert werden
                if (bgp.IsNew || bgp.Technologie.KopieNummer == 0)
                {
                    bgp.Technologie = bgp.Technologie.CopyForTechnologie(fürAuftrag);
                    bgp.Technologie.LeaveEditmode();
                }
            }
            table.Fehlerdiagnose_SpeichernErlauben = true;

        }

        /// <summary>
        /// Always returns true or throws. Only entries that are already saved queue their
        /// technology for deletion. With removeDirect, the table is saved and the queue is purged
        /// at once, with fürAuftrag false and without re-stamping TechPosID.
        /// </summary>
        public bool Remove(BaugruppenPosition bgPos, bool removeDirect)
        {
            try
            {
                if (DeletedTechnologies == null)
                    DeletedTechnologies = new System.Collections.Generic.List<int>();

                if (bgPos.IsNew == false)
                    this.DeletedTechnologies.Add(bgPos.Technologie.ID);
                this.table.DeleteRow(bgPos.Row.Cursor);

                if (removeDirect)
                {
                    EnsureTechnologienKopiert(false);
                    this.table.Update();

                    if (DeletedTechnologies != null && DeletedTechnologies.Count > 0)
                    {
                        Technologie.DeleteFromTechnologiebaum(DeletedTechnologies);
                        DeletedTechnologies.Clear();
                    }

                }

                return true;
            }
            catch (Exception exc)
            {
                throw new ApplicationException(exc.Message);
            }
        }
    }

    public class TechBaugruppeEnumerator : ZDT_Enumerator
    {
        public TechBaugruppeEnumerator(ZephirDataTable zdt) : base(zdt) { }
        public override object Current
        {
            // Each access to Current creates a new wrapper around the underlying row.
            get { return new BaugruppenPosition((ZephirDataRow)base.Current); }
        }
    }
}
