/*
 * Non-generic comparer that orders positions ascending by BelegPosition. Both arguments are cast
 * to IPosition, so other types throw InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    public class PositionsSorter:IComparer
    {
        public int Compare(object X, object Y)
        {
            IPosition posB = (IPosition)X;
            IPosition posA = (IPosition)Y;
            return Math.Sign(posB.BelegPosition - posA.BelegPosition);
        }
    }
}
