/*
 * Orders values by case-insensitive ordinal text, so a sorted collection using it treats "Abc" and
 * "abc" as the same key.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace UpdateLibrary
{
    [Serializable]
    public class StringIComparer<T> : IComparer<T>
    {
        public int Compare(T Obj1, T Obj2)
        {
            // Null sorts before any non-null value and equals another null; the text is compared
            // only when both are non-null.
            if (Obj2 == null)
                if (Obj1 == null)
                    return 0;
                else
                    return 1;
            else
                if (Obj1 == null)
                    return -1;

            Type Tx = typeof(string);

            // Strings compare ordinally ignoring case; any other T is compared by its ToString text.
            if (Tx.Equals(typeof(T)))
                return string.Compare(Obj1 as string, Obj2 as string, StringComparison.OrdinalIgnoreCase);
            else
                return string.Compare(Obj1.ToString(), Obj2.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
