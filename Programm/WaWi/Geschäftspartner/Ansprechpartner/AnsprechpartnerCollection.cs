using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
    /// <summary>
    /// Verwaltet eine Liste aus Ansprechpartnern
    /// </summary>
    public class AnsprechpartnerCollection : IList<Ansprechpartner>
    {
        /// <summary>
        /// Referenz auf den Geschäftspartner, zu dem die ApsrechpartnerCollection gehört
        /// </summary>
        private readonly Geschäftspartner _gp;

        /// <summary>
        /// Liste von int-Werten, die ApsrechpartnerIDs des Geschäftspartners:_gp enthält
        /// </summary>
        private int[] _ansprechpartnerIds;

        /// <summary>
        /// Liste von Ansprechpartner-Objekten, die dem Geschäftspartner zugewiesenen sind
        /// </summary>
        private Ansprechpartner[] _ansprechpartner;

        /// <summary>
        /// Konstruktor, der das Array-Objekt von ApsrechpartnerIDs und Ansprechpartner mit der leere Liste initialisiert
        /// </summary>
        /// <param name="gp">Zugehöriger Geschäftspartner</param>
        public AnsprechpartnerCollection(Geschäftspartner gp)
        {
            _gp = gp;
            _ansprechpartnerIds = Array.Empty<int>();
            _ansprechpartner = Array.Empty<Ansprechpartner>();
        }

        /// <summary>
        /// Konstruktor, der das Array-Objekt von ApsrechpartnerIDs und Ansprechpartner an Hand der Liste:ansprechpartnerIds initialisiert
        /// </summary>
        /// <param name="gp">Zugehöriger Geschäftspartner</param>
        /// <param name="ansprechpartnerIds">Liste von int-Werten</param>
        public AnsprechpartnerCollection(Geschäftspartner gp, IList<int> ansprechpartnerIds)
        {
            _gp = gp;
            // The two arrays run in parallel: slot i of the object array belongs to ID i, and a
            // null slot means that contact has not been loaded yet. Count is taken from the ID
            // array.
            _ansprechpartnerIds = ansprechpartnerIds.ToArray();
            _ansprechpartner = new Ansprechpartner[ansprechpartnerIds.Count];
        }

        public int Count
        {
            get { return _ansprechpartnerIds.Count(); }
        }

        public bool IsReadOnly
        {
            // An array's IsReadOnly is always false, so the collection always reports itself as
            // writable.
            get { return _ansprechpartnerIds.IsReadOnly; }
        }

        public Ansprechpartner this[int index]
        {
            // A null slot is filled on first read by loading the contact for the stored ID. The
            // setter replaces the object and the ID in that slot together.
            get { return _ansprechpartner[index] ??= new Ansprechpartner(_gp, _ansprechpartnerIds[index]); }
            set { _ansprechpartnerIds[index] = value.ID; _ansprechpartner[index] = value; }
        }

        /// <summary>
        /// Liefert den Index des angegebenen Ansprechpartner aus dem Ansprechpartner-Array
        /// </summary>
        /// <param name="item">Ansprechpartner, dessen Index man sucht</param>
        /// <returns>Index des angegebenen Ansprechpartner im Ansprechpartner-Array</returns>
        public int IndexOf(Ansprechpartner item)
        {
            for (var i = 0; i < _ansprechpartnerIds.Length; ++i)
            {
                // Matching is by ID, not by reference, so a different object with the same ID is
                // found. With duplicate IDs the first index wins.
                if (_ansprechpartnerIds[i] == item.ID)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Fügt an der angegebenen Stelle des Ansprechpartner-Arrays, den angebenen Ansprechpartner
        /// in das Ansprechpartner-Array ein
        /// </summary>
        /// <param name="index">Index an dem der übergebenen Ansprechpartner eingefügt wird</param>
        /// <param name="item">Ansprechpartner, der im Ansprechpartner-Array einzufügen ist</param>
        public void Insert(int index, Ansprechpartner item)
        {
            if (index < 0 || index > _ansprechpartnerIds.Length)
                throw new ArgumentOutOfRangeException("index");

            // An index equal to Count appends. For example, with 3 entries Insert(3, x) behaves
            // like Add(x).
            if (index == _ansprechpartnerIds.Length)
            {
                Add(item);
                return;
            }

            // Both arrays are rebuilt one element larger so IDs and objects stay aligned. Entries
            // from index onward shift up by one.
            var newAnsprechpartnerIds = new int[_ansprechpartnerIds.Length + 1];
            var newAnsprechpartner = new Ansprechpartner[_ansprechpartner.Length + 1];

            for (var i = 0; i < index; i++)
            {
                newAnsprechpartnerIds[i] = _ansprechpartnerIds[i];
                newAnsprechpartner[i] = _ansprechpartner[i];
            }

            newAnsprechpartnerIds[index] = item.ID;
            newAnsprechpartner[index] = item;

            for (int i = index; i < _ansprechpartnerIds.Length; i++)
            {
                newAnsprechpartnerIds[i + 1] = _ansprechpartnerIds[i];
                newAnsprechpartner[i + 1] = _ansprechpartner[i];
            }

            _ansprechpartner = newAnsprechpartner;
            _ansprechpartnerIds = newAnsprechpartnerIds;
        }

        /// <summary>
        /// Entfernt das Element an der angegebenen Stelle des Ansprechpartner-Arrays
        /// </summary>
        /// <param name="index">Element, das entfernt werden soll</param>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _ansprechpartnerIds.Length)
                throw new ArgumentOutOfRangeException("index");

            // Both arrays shrink by one, and entries after index shift down by one. For example,
            // removing index 1 of [a, b, c] gives [a, c].
            var newAnsprechpartnerIds = new int[_ansprechpartnerIds.Length - 1];
            var newAnsprechpartner = new Ansprechpartner[_ansprechpartner.Length - 1];

            for (var i = 0; i < index; i++)
            {
                newAnsprechpartnerIds[i] = _ansprechpartnerIds[i];
                newAnsprechpartner[i] = _ansprechpartner[i];
            }

            for (var i = index + 1; i < _ansprechpartnerIds.Length; i++)
            {
                newAnsprechpartnerIds[i - 1] = _ansprechpartnerIds[i];
                newAnsprechpartner[i - 1] = _ansprechpartner[i];
            }

            _ansprechpartner = newAnsprechpartner;
            _ansprechpartnerIds = newAnsprechpartnerIds;
        }

        /// <summary>
        /// Fügt die angegebenen Ansprechpartner an das Ansprechpartner-Array an
        /// </summary>
        /// <param name="item">Ansprechpartner, der im Ansprechpartner-Array einzufügen ist</param>
        public void Add(Ansprechpartner item)
        {
            // Each append copies the whole array, so Add costs time in proportion to Count. There
            // is no duplicate check, so the same ID can appear twice.
            _ansprechpartnerIds = _ansprechpartnerIds.Append(item.ID).ToArray();
            _ansprechpartner = _ansprechpartner.Append(item).ToArray();
        }

        /// <summary>
        /// Leert die Ansprechpartner- und ApsrechpartnerIDs-Arrays, d.h. die Arrays bestehen
        /// aus keinen Elementen
        /// </summary>
        public void Clear()
        {
            _ansprechpartnerIds = Array.Empty<int>();
            _ansprechpartner = Array.Empty<Ansprechpartner>();
        }

        /// <summary>
        /// Prüft ob der angegebene Ansprechpartner im Ansprechpartner-Array enthalten ist
        /// </summary>
        /// <param name="item">Der zu suchende Ansprechpartner</param>
        /// <returns>Ist der Ansprechpartner im Array enthalten, gibt es einen True-Wert zurück</returns>
        public bool Contains(Ansprechpartner item)
        {
            // Compares by ID only, the same way IndexOf does.
            return _ansprechpartnerIds.Contains(item.ID);
        }

        /// <summary>
        /// Kopiert die Ansprechpartner aus dem Ansprechpartner-Array in das angegebenen Array
        /// </summary>
        /// <param name="array">Array in das die Ansprechpartner kopiert werden</param>
        /// <param name="arrayIndex">Angabe ab welcher Index die Kopie erfolgen soll</param>
        public void CopyTo(Ansprechpartner[] array, int arrayIndex)
        {
            if (array == null)
                throw new System.ArgumentNullException("array");

            // Throws if fewer than Count slots remain from arrayIndex. For example, array length
            // 5, arrayIndex 3 and Count 3 fails.
            if (array.Length - arrayIndex < Count)
                throw new System.ArgumentOutOfRangeException("arrayIndex");

            for (int i = 0; i < _ansprechpartnerIds.Length; ++i)
            {
                // Copying loads any contacts not yet loaded and keeps them cached in the
                // collection.
                array[i + arrayIndex] = _ansprechpartner[i] ??= new Ansprechpartner(_gp, _ansprechpartnerIds[i]);
            }
        }

        /// <summary>
        /// Entfernt den angegebenen Ansprechpartner aus dem Ansprechpartner-Array
        /// </summary>
        /// <param name="item">Der zu entfernende Ansprechpartner</param>
        /// <returns>Ist der angeben Ansprechpartner im Ansprechpartner-Array vorhanden, gibt es einen True-Wert zurück</returns>
        public bool Remove(Ansprechpartner item)
        {
            // Only the first entry with a matching ID is removed.
            int index = IndexOf(item);

            if (index == -1)
                return false;

            RemoveAt(index);

            return true;
        }

        /// <summary>
        /// lädt die verwendeten Elemente des Ansprechpartner-Arrays in das bereits vorhandene Ansprechpartner-Array
        /// </summary>
        private void LoadAll()
        {
            for (var i = 0; i < _ansprechpartner.Length; ++i)
            {
                // Reading through the indexer fills every null slot, so enumeration never yields a
                // null entry.
                _ = this[i];
            }
        }

        public IEnumerator<Ansprechpartner> GetEnumerator()
        {
            // All contacts are loaded before enumeration starts. The enumerator walks the array
            // current at that moment; Insert, Remove and Add replace the array and do not affect a
            // running enumeration.
            LoadAll();
            return ((IEnumerable<Ansprechpartner>)_ansprechpartner).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            LoadAll();
            return _ansprechpartner.GetEnumerator();
        }
    }
}
