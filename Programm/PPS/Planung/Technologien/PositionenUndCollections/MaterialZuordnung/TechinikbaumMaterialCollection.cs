/*
 * Loads the material links of one work step, or a single link by its ID, into one ZephirDataTable,
 * and wraps each row as a MaterialPosition when it is read through the indexer or the enumerator.
 * Changes made through these positions go into the shared table, and Update writes a work step ID
 * into every row before saving the table in one call. The copy constructor fills the table from
 * another collection and saves it at once under the new step. TableNeuSortieren reorders the rows
 * in memory by posnum and does not save them.
 */
using System.Collections;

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

namespace PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung
{
    using System;
    using PPS.Planung.Technologien;

    /// <summary>
    /// Material links of one work step, meaning rows whose TechnologieID is null. This is the
    /// counterpart to TechPosBaugruppenCollection.
    /// </summary>
    public class TechPosMaterialCollection : IEnumerable
    {
        #region Felder
        /// <summary>
        /// The table holds every row of this collection, and each MaterialPosition handed out wraps
        /// one of its rows, so edits through a position land here and are saved only by Update or
        /// Remove.
        /// </summary>
        internal ZephirDataTable table;
        private TechnologiePosition aktTechPosition;
        private User user = User.Current;
        private DbConnection dbConn = DbConnection.Current;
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
        #endregion


        #region Öffentliche Methoden

        /// <summary>
        /// Same ordering as in TechPosBaugruppenCollection: a stable insertion by posnum, restarted
        /// after every move.
        /// </summary>
        public void TableNeuSortieren()
        {
            bool weiterBubbeln = true;
            do
            {
                weiterBubbeln = false;
                // Each pass scans from the end for the first neighbouring pair whose posnum is out
                // of order. A missing posnum counts as 0.
                for (int i = table.RowCount - 1; i > 0; i--)
                {
                    if (table.GetDataRow(i).GetNullsafeInt("posnum", 0)
                        < table.GetDataRow(i - 1).GetNullsafeInt("posnum", 0))
                    {
                        weiterBubbeln = true;
                        ZephirDataRow a = table.GetDataRow(i);
                        bool nichtUmsortieren = false;
                        // Searches backwards from i-2 for the nearest row whose posnum is not
                        // greater than a's, and moves a just behind it, so rows with equal posnum
                        // keep their relative order.
                        for (int j = i - 2; j >= 0; j--)
                        {
                            if (a.GetNullsafeInt("posnum", 0) >= table.GetDataRow(j).GetNullsafeInt("posnum", 0))
                            {
                                table.MoveRow(i, j + 1);
                                nichtUmsortieren = true;
                                break;
                            }
                        }

                        // No earlier row has a posnum at or below a's, so a moves to the front.
                        if (!nichtUmsortieren)
                            table.MoveRow(i, 0);

                        // weiterBubbeln is always true at this point, so after one move the scan
                        // restarts from the end. Example: posnums 1,3,2 move row 2 to index 1,
                        // giving 1,2,3, and the next pass finds nothing to move.
                        if (weiterBubbeln)
                            break;
                    }
                }
            } while (weiterBubbeln);
        }
        #endregion
        #region Konstruktoren

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TechPosMaterialCollection(TechnologiePosition aktTechPosition)
        {
            this.aktTechPosition = aktTechPosition;

            // The ORDER BY makes a freshly loaded table sorted already, so TableNeuSortieren is
            // needed only after posnum values change in memory.
            string sql =
                "SELECT TechPosMatZuordnungID,OberTechnologieID,TechnologieID,VariantenID,TechPosID," +
                "fpMengeVar,fpMengeVarWE,fpMengeFix,fpMengeFixWE,bEigenfertigung,bLagerentnahme,eOptionalSelected," +
                "eBezug,aBemerkung,fpMaterialFaktor,bDirektArtikel,aArtikelbezeichnung,LieferantID," +
                "fpLieferzeit,fpLieferzeitWE,fpEKP,fpEntnommen,fpEntnommenWE,LagerplatzID,bKundenbeistellung,posnum" +
                " FROM techPosMatZuordnung WHERE TechPosID=" +
                aktTechPosition.PosID +
                " AND TechnologieID IS NULL " +
                "ORDER BY PosNum";

            // Besides the selected columns, the table gets two additional columns, object and
            // vonAG.
            ColumnDescriptor[] cd = new ColumnDescriptor[]
                {new ColumnDescriptor("object"), new ColumnDescriptor("vonAG")};

            table = new ZephirDataTable(DbConnection.Current, "techPosMatZuordnung", sql, cd,
                 new string[] { "TechPosMatzuordnungID" });

            table.AutoInc = true;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TechPosMaterialCollection(TechnologiePosition newPos, TechPosMaterialCollection alteMatColl)
            : this(newPos)
        {
            // Each constructor call adds a copy row to this table, and Update then saves all of
            // them under the new work step.
            foreach (MaterialPosition mp in alteMatColl)
                new MaterialPosition(newPos, newPos.ParentTechnologieID, mp);

            // Saving here means the copied rows are persisted before the constructor returns, each
            // with newPos.PosID as its TechPosID.
            Update(newPos.PosID);
        }

        /// <summary>
        /// Loads a single link by its ID. It does not select posnum, and aktTechPosition stays
        /// null.
        /// </summary>
        public TechPosMaterialCollection(int TechPosMatID)
        {
            string sql =
                "SELECT TechPosMatZuordnungID,OberTechnologieID,TechnologieID,VariantenID,TechPosID," +
                "fpMengeVar,fpMengeVarWE,fpMengeFix,fpMengeFixWE,bEigenfertigung,bLagerentnahme,eOptionalSelected," +
                "eBezug,aBemerkung,fpMaterialFaktor,bDirektArtikel,aArtikelbezeichnung,LieferantID," +
                "fpLieferzeit,fpLieferzeitWE,fpEKP,fpEntnommen,fpEntnommenWE,LagerplatzID,bKundenbeistellung" +
                " FROM techPosMatZuordnung WHERE TechPosMatZuordnungID=" +
                TechPosMatID;

            ColumnDescriptor[] cd = new ColumnDescriptor[]
                {new ColumnDescriptor("object"), new ColumnDescriptor("vonAG")};

            table = new ZephirDataTable(DbConnection.Current, "techPosMatZuordnung", sql, cd,
                new string[] { "TechPosMatzuordnungID" });

            table.AutoInc = true;
        }


        #endregion

        #region Public Methoden
        public IEnumerator GetEnumerator()
        {
            // The enumerator creates a new MaterialPosition for every row it yields, so no state
            // set on a position outlives that object.
            return new TechMatEnumerator(this.table);
        }

        public MaterialPosition this[int index]
        {
            get
            {
                // The valid range is 0 to Count-1, so an empty collection rejects every index.
                if (index < 0 || index > (this.Count - 1))
                    throw new System.IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs", null));
                else
                {
                    // Moving to the index changes the table's current row, which other code
                    // reading CurrentDataRow will then see.
                    table.MoveTo(index);

                    return new MaterialPosition(table.CurrentDataRow);
                }
            }
        }
        /// <summary>
        /// Assigns techPosID to every row, then saves. Any failure is rethrown with only its
        /// message.
        /// </summary>
        public bool Update(int techPosID)
        {
            try
            {
                if (this.table != null)
                {
                    // The IDs are set before saving, so rows that were just added, such as copies,
                    // are stored under the given step.
                    SetTechPosIDForElements(techPosID);
                    table.Update(true);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                throw new ApplicationException(exc.Message);
            }
        }
        public void SetTechPosIDForElements(int techPosID)
        {
            // Each MaterialPosition wraps its row, so setting TechPosID writes straight into the
            // table that is saved afterwards.
            foreach (MaterialPosition mp in this)
                mp.TechPosID = techPosID;
        }
        /// <summary>
        /// Without removeDirect the deletion is only marked on the table and is persisted on the
        /// next Update.
        /// </summary>
        public bool Remove(MaterialPosition matPos, bool removeDirect)
        {
            try
            {
                // The row's Cursor is used as its position in this table, so matPos must come from
                // this collection.
                this.table.DeleteRow(matPos.Row.Cursor);
                if (removeDirect)
                    this.Table.Update();

                return true;
            }
            catch (Exception exc)
            {
                throw new ApplicationException(exc.Message);
            }
        }
        #endregion
    }

    public class TechMatEnumerator : ZDT_Enumerator
    {
        public TechMatEnumerator(ZephirDataTable zdt) : base(zdt) { }

        /// <summary>
        /// Each read of Current builds a fresh MaterialPosition around the current row, so two
        /// reads give two objects over the same row.
        /// </summary>
        public override object Current
        {
            get { return new MaterialPosition((ZephirDataRow)base.Current); }
        }
    }
}
