/*
 * Orders BdeHistorie records for sorting in two forms with the same key chain: a non-generic
 * IComparer for non-generic sorts and an IComparer<BdeHistorie> for List<T>. Keys run from FapID
 * and entry date through a status rank to the personnel and machine flags and finally Istmenge.
 * Each later key is consulted only when all earlier ones tie. Every key ascends, and flagged
 * entries come before unflagged ones.
 */
using System.Collections;
using System.Collections.Generic;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Vergleicher für ein Objekt vom Typ Fertigungsauftraghistorie.
    /// </summary>
    public class FertigungsauftragHistoryComparerMitAG : IComparer
    {
        #region IComparer Member

        /// <summary>
        /// Returns -1, 0 or 1. For example, FapID 5 against FapID 7 gives -1 whatever the dates or
        /// other fields.
        /// </summary>
        public int Compare(object X, object Y)
        {
            BdeHistorie
                fah1 = null,
                fah2 = null;

            // The as casts turn any argument that is not a BdeHistorie into null, so such objects
            // are caught by the check below.
            fah1 = X as BdeHistorie;
            fah2 = Y as BdeHistorie;

            #region Plausikontrolle 

            // A null or non-BdeHistorie argument compares as equal to the other, so its place in a
            // sort is left open.
            if (fah1 == null || fah2 == null)
            {
                return 0;
            }
            #endregion

            if (fah1.FapID < fah2.FapID)
            {
                return -1;
            }
            else if (fah1.FapID > fah2.FapID)
            {
                return 1;
            }

            // Only reached when FapID ties; the earlier entry date sorts first.
            if (fah1.EingetragenAm.Datum < fah2.EingetragenAm.Datum)
            {
                return -1;
            }
            else if (fah1.EingetragenAm.Datum > fah2.EingetragenAm.Datum)
            {
                return 1;
            }

            // The status rank decides only when the two Art IDs differ. With equal Art IDs,
            // StatusSortiernummer is skipped even if it differs, and the personnel flag decides
            // next.
            if (fah1.Art.ID != fah2.Art.ID)
            {
                // Unterschiedliche Status: Nach Status sortieren
                if (fah1.StatusSortiernummer < fah2.StatusSortiernummer)
                {
                    return -1;
                }
                else if (fah1.StatusSortiernummer > fah2.StatusSortiernummer)
                {
                    return 1;
                }
            }


            // Personnel entries precede non-personnel entries; two alike fall through to the
            // machine flag.
            if (fah1.IstPersonaleintrag && !fah2.IstPersonaleintrag)
            {
                return -1;
            }
            else if (!fah1.IstPersonaleintrag && fah2.IstPersonaleintrag)
            {
                return 1;
            }


            if (fah1.IstMaschineneintrag && !fah2.IstMaschineneintrag)
            {
                return -1;
            }
            else if (!fah1.IstMaschineneintrag && fah2.IstMaschineneintrag)
            {
                return 1;
            }

            // Last tie-breaker: the smaller actual quantity sorts first. Records tying here as
            // well return 0.
            if (fah1.Istmenge < fah2.Istmenge)
            {
                return -1;
            }
            else if (fah1.Istmenge > fah2.Istmenge)
            {
                return 1;
            }


            // In allen anderen Fällen unsortiert
            return 0;
        }

        #endregion
    }


    /// <summary>
    /// Vergleicher für ein List[T] Objekt vom Typ Fertigungsauftragshistorie
    /// </summary>
    public class FertigungsauftragHistoryComparerMitAGGeneric : IComparer<BdeHistorie>
    {
        #region IComparer<Fertigungsauftraghistorie> Member

        /// <summary>
        /// Same key chain as the non-generic comparer, typed for List&lt;BdeHistorie&gt;.Sort; both
        /// must be changed together to keep the orderings identical.
        /// </summary>
        public int Compare(BdeHistorie fah1, BdeHistorie fah2)
        {
            #region Plausikontrolle 

            // A null record compares as equal to any other record.
            if (fah1 == null || fah2 == null)
            {
                return 0;
            }
            #endregion

            if (fah1.FapID < fah2.FapID)
            {
                return -1;
            }
            else if (fah1.FapID > fah2.FapID)
            {
                return 1;
            }

            if (fah1.EingetragenAm.Datum < fah2.EingetragenAm.Datum)
            {
                return -1;
            }
            else if (fah1.EingetragenAm.Datum > fah2.EingetragenAm.Datum)
            {
                return 1;
            }

            // As above, StatusSortiernummer counts only when the Art IDs differ.
            if (fah1.Art.ID != fah2.Art.ID)
            {
                // Unterschiedliche Status: Nach Status sortieren
                if (fah1.StatusSortiernummer < fah2.StatusSortiernummer)
                {
                    return -1;
                }
                else if (fah1.StatusSortiernummer > fah2.StatusSortiernummer)
                {
                    return 1;
                }
            }


            if (fah1.IstPersonaleintrag && !fah2.IstPersonaleintrag)
            {
                return -1;
            }
            else if (!fah1.IstPersonaleintrag && fah2.IstPersonaleintrag)
            {
                return 1;
            }


            if (fah1.IstMaschineneintrag && !fah2.IstMaschineneintrag)
            {
                return -1;
            }
            else if (!fah1.IstMaschineneintrag && fah2.IstMaschineneintrag)
            {
                return 1;
            }

            if (fah1.Istmenge < fah2.Istmenge)
            {
                return -1;
            }
            else if (fah1.Istmenge > fah2.Istmenge)
            {
                return 1;
            }


            // In allen anderen Fällen unsortiert
            return 0;
        }
        #endregion
    }
}
