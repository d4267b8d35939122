/*
 * Describes one technology found while walking an assembly. It holds the technology's ID, the ID
 * of the last technology that embeds it, a path string, a change timestamp and a free tag. Two
 * lazily created comparers order such entries either by the embedding technology or by the
 * technology ID itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PPS.Planung.Technologien
{
    public class BaugruppenTechnologieEntry
    {
        #region Data Members

        /// <summary>
        /// Die Letzte einbettende Technologie
        /// </summary>
        public int LetzteEinbettendeTechnologie;

        /// <summary>
        /// Die Technologie möglicherweise einer eingebetteten Baugruppe.
        /// </summary>
        public int TechnologieID;

        /// <summary>
        /// Der Pfad zur Eigentlichen Technologie.
        /// </summary>
        public string Pfad;

        /// <summary>
        /// Wird zum speichern von Bewegungsrichtungen Menschliche Betätigungen, ...
        /// </summary>
        public object Tag;

        /// <summary>
        /// Das Eigentliche Änderungsdatum.
        /// </summary>
        public DateTime GeändertAm;

        /// <summary>
        /// Sortiert die BaugruppenTechnologieEntries nach letzter einbettender Technologie
        /// </summary>
        public static IComparer<BaugruppenTechnologieEntry> ComparerEinbettendeTechnologie
        {
            get
            {
                // The comparer is built on first access, and later calls return the same instance;
                // it holds no state, so one instance serves every sort.
                if (comparerGeneric == null)
                {
                    comparerGeneric = new SortierenNachLetzterEinbettenderTechnologie();
                }
                return comparerGeneric;
            }
        }

        private static IComparer<BaugruppenTechnologieEntry> comparerGeneric;

        public static IComparer<BaugruppenTechnologieEntry> Comparer
        {
            get
            {
                if (comparerG == null)
                {
                    comparerG = new SortierenNachTechnologie();
                }
                return comparerG;
            }
        }

        private static IComparer<BaugruppenTechnologieEntry> comparerG;

        #endregion

        /// <summary>
        /// Konstruktor, der alle Felder initialisiert.
        /// </summary>
        /// <param name="technologieID"></param>
        /// <param name="geändertAm"></param>
        public BaugruppenTechnologieEntry(int technologieID, DateTime geändertAm)
        {
            TechnologieID = technologieID;
            // The entry starts as its own embedding technology, so an entry whose embedding ID is
            // never changed sorts by its own ID under ComparerEinbettendeTechnologie.
            LetzteEinbettendeTechnologie = technologieID;
            GeändertAm = geändertAm;
            // Pfad starts empty rather than null, so reading or comparing it needs no null check.
            Pfad = string.Empty;
        }

        #region Comparer

        private class SortierenNachLetzterEinbettenderTechnologie : IComparer<BaugruppenTechnologieEntry>
        {
            #region IComparer<BaugruppenTechnologieEntry> Members

            int IComparer<BaugruppenTechnologieEntry>.Compare(BaugruppenTechnologieEntry a, BaugruppenTechnologieEntry b)
            {
                BaugruppenTechnologieEntry x = a;
                BaugruppenTechnologieEntry y = b;

                // Uses explicit comparisons instead of subtracting the two IDs, so no difference
                // is computed that could overflow; for example, 5 against 9 gives -1.
                if (x.LetzteEinbettendeTechnologie > y.LetzteEinbettendeTechnologie)
                {
                    return 1;
                }
                else if (x.LetzteEinbettendeTechnologie < y.LetzteEinbettendeTechnologie)
                {
                    return -1;
                }
                // Equal embedding IDs give 0, so a sort that is not stable, such as List<T>.Sort,
                // may reorder entries that share an embedding technology.
                return 0;
            }

            #endregion
        }

        private class SortierenNachTechnologie :IComparer<BaugruppenTechnologieEntry>
        {
            #region IComparer<BaugruppenTechnologieEntry> Members

            int IComparer<BaugruppenTechnologieEntry>.Compare(BaugruppenTechnologieEntry a, BaugruppenTechnologieEntry b)
            {
                // Both arguments must be non-null; the order is ascending by TechnologieID, so 3
                // sorts before 7 and two entries with ID 7 compare as 0.
                if (a.TechnologieID > b.TechnologieID)
                {
                    return 1;
                }
                else if (a.TechnologieID < b.TechnologieID)
                {
                    return -1;
                }
                return 0;
            }

            #endregion
        }

        #endregion
    }
}
