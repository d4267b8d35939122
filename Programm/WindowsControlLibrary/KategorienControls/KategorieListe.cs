/*
 * Keeps the categories linked to one or more records in memory and mirrors each add and remove
 * into a link table, whose table name and record-ID column come from the caller, next to a fixed
 * KategorienID column. The constructors can load the starting set. Add and Remove then change
 * Items and the link rows of each record together. A change that reaches the database is logged at
 * once in that record's history when one is given. CopyToID writes the current categories as links
 * for another record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Globalization;


namespace WindowsControlLibrary.KategorienControls
{

    public class KategorieListe
    {
        /// <summary>
        /// Wraps the single record and its optional history into a one-element list and passes it
        /// to the main constructor.
        /// </summary>
        public KategorieListe(int DatensatzID, string ZuordnungsTable, string ZuordnungsIdColumn, KategorieTyp StandardKategorieTyp, DatensatzHistory History = null, bool AddItems = true) : this(new List<(int DatensatzID, DatensatzHistory History)>() { (DatensatzID, History) }, ZuordnungsTable, ZuordnungsIdColumn, StandardKategorieTyp, AddItems)
        {

        }

        /// <summary>
        /// Records with ID 0 get NewID and keep their history, while all others stay unchanged; for
        /// example [(0,h),(7,h2)] with NewID 12 becomes [(12,h),(7,h2)].
        /// </summary>
        public void SetID(int NewID)
        {
            datensätze = this.datensätze.Select(s => s.Item1 == 0 ? (NewID, s.History) : s).ToList();
        }

        public List<Kategorie> Items { get; } = new List<Kategorie>();
        public KategorieListe(List<(int DatensatzID, DatensatzHistory History)> datensätze, string ZuordnungsTable, string ZuordnungsIdColumn, KategorieTyp StandardKategorieTyp, bool AddItems = true)
        {
            this.datensätze = datensätze;
            this.StandardKategorieTyp = StandardKategorieTyp;
            zuordnungsIdColumn = ZuordnungsIdColumn;
            zuordnungsTable = ZuordnungsTable;
          

            if (AddItems)
            {
                // Only categories whose ID occurs as many times as there are records are kept, one
                // instance each; with records 5 and 7, a category loaded once for each record
                // stays and one loaded only for 5 is dropped.
                foreach (Kategorie kategorie in Kategorie.LoadListe(datensätze.Select(s => s.DatensatzID), ZuordnungsTable, zuordnungsIdColumn)
                    .GroupBy(g => g.ID).Where(w => w.Count() == datensätze.Count).Select(s => s.First()))
                {
                    Items.Add(kategorie);
                }
            }
        }

        public KategorieTyp StandardKategorieTyp { get;  }
        /// <summary>
        /// Not readonly because SetID replaces the whole list.
        /// </summary>
        private List<(int DatensatzID, DatensatzHistory History)> datensätze;
        private readonly string zuordnungsIdColumn;
        private readonly string zuordnungsTable;

        /// <summary>
        /// The category is added to Items only once, but the insert is tried for every record, so a
        /// category already in Items still gets any missing link rows.
        /// </summary>
        private void Add(Kategorie Kategorie)
        {

            if (!Contains(Kategorie.ID))
            {
                Items.Add(Kategorie);
            }
            foreach ((int DatensatzID, DatensatzHistory History) in datensätze)
            {


                // A ZephirDuplicateEntryException leaves that record's existing link in place and
                // also skips its history entry, because logging follows the insert.
                try
                {
                    DbConnection.Current.EnableExceptions();

                    DbConnection.Current.nonquery("INSERT INTO " + zuordnungsTable + "(" + zuordnungsIdColumn + ",KategorienID)" +
                        "VALUES(" + DatensatzID + "," + Kategorie.ID + ")");
                    History?.LogPositionHinzugefügt(nameof(Kategorie), Kategorie.SubPath, true);
                }

                catch (ZephirDuplicateEntryException) { }
            }

        }

        /// <summary>
        /// Returns null when the ID is already present or when building the category or inserting
        /// it throws; otherwise it returns the new category.
        /// </summary>
        public Kategorie Add(int KategorieID)
        {
            if (Contains(KategorieID))
            {
                return null;
            }
            try
            {
                Kategorie k = new Kategorie(KategorieID);
                Add(k);
                return k;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The new list is created without loading, so it starts empty, and each copied ID is
        /// inserted as a link row for NewID and logged in History.
        /// </summary>
        public KategorieListe CopyToID(int NewID, DatensatzHistory History = null)
        {
            KategorieListe l = new KategorieListe(NewID, zuordnungsTable, zuordnungsIdColumn, StandardKategorieTyp, History, false);
            foreach (Kategorie item in Items)
            {
                l.Add(item.ID);
            }
            return l;
        }

        /// <summary>
        /// History is logged only for records where the delete removed at least one row.
        /// </summary>
        public void Remove(Kategorie K)
        {
            Items.Remove(K);
            foreach ((int DatensatzID, DatensatzHistory History) in datensätze)
            {
                if (DbConnection.Current.nonquery("DELETE FROM " + zuordnungsTable + " WHERE " + zuordnungsIdColumn + "=" + DatensatzID + " AND KategorienID=" + K.ID) > 0)
                {
                    History?.LogPositionGelöscht(nameof(Kategorie), K.SubPath, true);
                }
            }
        }

        /// <summary>
        /// Finds the first entry with the ID by a linear scan of Items.
        /// </summary>
        public bool TryGetValue(int id, out Kategorie kategorie)
        {
            kategorie = Items.FirstOrDefault(k => k.ID == id);
            return kategorie != null;
        }

        /// <summary>
        /// Compares IDs only, so a different Kategorie instance with the same ID counts as present.
        /// </summary>
        public bool Contains(int kategorieId)
        {
            return Items.Select(s=>s.ID).Contains(kategorieId);
        }
    }
}
