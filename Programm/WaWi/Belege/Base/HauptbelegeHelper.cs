/*
 * Keeps a sorted list of main-document IDs for one document and loads those documents on demand
 * through that document's BelegController. The class stores only the IDs, so each indexer or
 * Belege access triggers a new load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base;

public class HauptbelegeHelper : IDisposable
{
    private readonly IBeleg beleg;

    private readonly ZSortedList<int> hauptbelege;

    public BelegController Belegcontroller => beleg.Belegcontroller;

    public IList<int> BelegIDs => new ReadOnlyCollection<int>(hauptbelege.Keys);

    /// <summary>
    /// Returns null for IDs that are not in the list, without trying to load them.
    /// </summary>
    public IBeleg this[int ID]
    {
        get
        {
            if (!ContainsKey(ID))
            {
                return null;
            }

            IBeleg iBeleg = Belegcontroller.Lade_Beleg(ID, false);
            if (iBeleg == null)
            {
                return null;
            }

            return iBeleg;
        }
    }

    /// <summary>
    /// Loads every listed document in list order. Results are added as returned, with no null check
    /// unlike the indexer.
    /// </summary>
    public List<IBeleg> Belege
    {
        get
        {
            List<IBeleg> list = new List<IBeleg>();
            foreach (int hauptbeleg in hauptbelege)
            {
                list.Add(Belegcontroller.Lade_Beleg(hauptbeleg, false));
            }

            return list;
        }
    }

    public int Count => hauptbelege.Count;

    public HauptbelegeHelper(IBeleg Beleg)
    {
        beleg = Beleg;
        hauptbelege = new ZSortedList<int>();
    }

    /// <summary>
    /// A null collection leaves the helper empty instead of throwing.
    /// </summary>
    public HauptbelegeHelper(ReadOnlyCollection<int> BelegIDCollection, IBeleg Beleg)
        : this(Beleg)
    {
        if (BelegIDCollection == null)
        {
            return;
        }

        foreach (int item in BelegIDCollection)
        {
            Add(item);
        }
    }

    public void Add(int ID)
    {
        hauptbelege.Add(ID);
    }

    public void AddRange(IList<int> IDs)
    {
        hauptbelege.AddRange(IDs);
    }

    public void Clear()
    {
        hauptbelege.Clear();
    }

    public bool ContainsKey(int ID)
    {
        return hauptbelege.ContainsKey(ID);
    }

    /// <summary>
    /// Disposing only clears the ID list; the helper holds nothing else to release.
    /// </summary>
    public void Dispose()
    {
        hauptbelege.Clear();
    }

    public IEnumerator<int> GetEnumerator()
    {
        return hauptbelege.GetEnumerator();
    }

    public void Remove(int ID)
    {
        hauptbelege.Remove(ID);
    }
}
