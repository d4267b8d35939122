/*
 * Provides static comparison functions for sorting positions. Compare orders by the numeric
 * BelegPosition. CompareGaeb orders by the alternative position number, split into segments and
 * compared segment by segment. When a position has no alternative number, CompareGaeb builds a
 * sort key from its main position. CompareGaeb2 applies the same segment comparison to two raw
 * strings.
 */
using System;
using System.Collections.Generic;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    public static class IPositionsSorter
    {
        public static int Compare(IPosition A, IPosition B)
        {
            return Math.Sign(A.BelegPosition - B.BelegPosition);
        }

        /// <summary>
        /// Splits both strings into segments and pads the shorter list with "-2". Each padded value
        /// compares below any non-negative number, so a number sorts before its own sub-numbers.
        /// Example: "1.2" against "1.2.3" becomes [1,2,-2] against [1,2,3], and -2 &lt; 3 gives -1.
        /// </summary>
        private static int compareGaeb_Sub(string NA, string NB)
        {
            if (NA == NB) return 0;

            List<string> L1 = new List<string>(splitter(NA));
            List<string> L2 = new List<string>(splitter(NB));

            int I1 = L1.Count;
            int I2 = L2.Count;

            if (I1 < I2)
            {
                for (int i = 0; i < I2 - I1; i++)
                {
                    L1.Add("-2");
                }

                I1 = I2;
            }
            else if (I1 > I2)
            {
                for (int i = 0; i < I1 - I2; i++)
                {
                    L2.Add("-2");
                }
            }

            for (int i = 0; i < I1; i++)
            {
                int iTempA, iTempB;

                // Segments are compared numerically only when both parse as int and neither starts
                // with "0". Example: "10" against "9" gives 1. "09" against "10" falls back to
                // ordinal comparison, where '0' < '1' gives -1.
                if (int.TryParse(L1[i], out iTempA) && int.TryParse(L2[i], out iTempB)
                    && !L1[i].StartsWith("0") && !L2[i].StartsWith("0"))
                {
                    if (iTempA < iTempB) return -1;
                    if (iTempA > iTempB) return 1;
                }
                else
                {
                    int iTemp = string.CompareOrdinal(L1[i], L2[i]);

                    if (iTemp != 0)
                    {
                        if (iTemp > 0) return 1;
                        return -1;
                    }
                }
            }

            return 0;
        }

        public static int CompareGaeb(IPosition A, IPosition B)
        {
            // Replacing '-' by '±' makes hyphens act as separators in splitter. This happens
            // before ".-1." is appended below, so that inserted -1 stays a single negative
            // segment.
            string sA = A.BelegPositionsNummerAlternativ.Replace('-', '±');
            string sB = B.BelegPositionsNummerAlternativ.Replace('-', '±');

            switch (sA)
            {
                case "":
                    {
                        ITextPosition pTextPos = A as ITextPosition;

                        if (pTextPos != null)
                        {
                            // Example: a text position with main number "1.2" and BelegPosition 5
                            // becomes [1,2,-1,5]. It sorts after "1.2" (padded -2 < -1) and before
                            // "1.2.3" (-1 < 3).
                            sA = (pTextPos.GaebHauptPosNr ?? "").Replace('-', '±') + ".-1." + A.BelegPosition.ToString();
                        }
                        else
                        {
                            // A position with no main position uses its own number, which here is
                            // empty, and its own BelegPosition.
                            IPosition pHauptPos = A.GaebHauptPos ?? A;
                            sA = pHauptPos.BelegPositionsNummerAlternativ.Replace('-', '±') + ".-1." + pHauptPos.BelegPosition.ToString();
                        }
                        break;
                    }
            }

            switch (sB)
            {
                case "":
                    {
                        ITextPosition pTextPos = B as ITextPosition;

                        if (pTextPos != null)
                        {
                            sB = (pTextPos.GaebHauptPosNr ?? "").Replace('-', '±') + ".-1." + B.BelegPosition.ToString();
                        }
                        else
                        {
                            IPosition pHauptPos = B.GaebHauptPos ?? B;
                            sB = pHauptPos.BelegPositionsNummerAlternativ.Replace('-', '±') + ".-1." + pHauptPos.BelegPosition.ToString();
                        }
                        break;
                    }
            }

            int iTemp = compareGaeb_Sub(sA, sB);

            if (iTemp != 0) return iTemp;

            // Ties on the segment comparison are broken by ordinal comparison of the unmodified
            // numbers, then by BelegPosition, then by ID.
            iTemp = string.CompareOrdinal(A.BelegPositionsNummerAlternativ, B.BelegPositionsNummerAlternativ);

            if (iTemp != 0) return iTemp;

            iTemp = Math.Sign(A.BelegPosition - B.BelegPosition);

            if (iTemp != 0) return iTemp;

            return Math.Sign(A.ID - B.ID);
        }

        internal static int CompareGaeb2(string A, string B)
        {
            // A is compared against B in that order, after the same hyphen replacement used by
            // CompareGaeb.
            string sB = A.Replace('-', '±');
            string sA = B.Replace('-', '±');

            return compareGaeb_Sub(sB, sA);
        }

        private static string[] splitter(string Value)
        {
            // A null value is treated as empty and yields no segments. Repeated separators yield
            // no empty segments.
            return (Value ?? "").Split(".± ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
