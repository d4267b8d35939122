using System;
using System.Collections;
using DatabaseLibrary;
using PPS.Planung.Technologien.Verantwortungsbereich;
using WindowsControlLibrary.Globalization;
using System.Collections.Generic;

namespace PPS.Planung.Technologien.Verantwortungsbereich
{
    #region VerantwortBereicheCollection

    /// <summary>
    /// VerantwortungsBereichCollection vis.
    /// </summary>
    public class VerantwortungsBereichCollection
    {
        /// <summary>
        /// Liste für VerantwortungsBereich.
        /// </summary>
        private ArrayList arr;

        /// <summary>
        /// Eigenschaft für die Anzahl der Verantwortungsbereiche.
        /// </summary>
        public int Count { get { return this.arr.Count; } }

        /// <summary>
        /// Konstruktor für VerantwortungsBereichCollection.
        /// </summary>
        public VerantwortungsBereichCollection()
        {
            this.arr = new ArrayList();
        }

        /// <summary>
        /// Der Verantwortungsbereich wird zur Kollektion hinzugefügt.
        /// </summary>
        /// <param name="vb">Der Verantwortungsbereich.</param>
        public void Add(VerantwortungsBereich vb)
        {
            this.arr.Add(vb);
        }

        /// <summary>
        /// Der Verantwortungsbereich wird aus der Kollektion entfernt.
        /// </summary>
        /// <param name="vb">Der vom Verantwortungsbereich.</param>
        public void Remove(VerantwortungsBereich vb)
        {
            // Removing an item that is not contained throws instead of being ignored.
            if (this.arr != null && this.arr.Contains(vb))
            {
                this.arr.Remove(vb);
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Dieser Verantwortungsbereich ist nicht in der Liste enthalten."));
            }
        }

		/// <summary>
		/// Liefert ein Objekt, mit dem über die gesamte Collection
		/// iteriert werden kann.
		/// </summary>
		/// <returns>
		/// An object that can be used to enumerate over the entire Collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
            return this.arr.GetEnumerator();
		}


		/// <summary>
		/// Der Verantwortungsbereich am angegebenen Index.
		/// </summary>
		public VerantwortungsBereich this[int index]
		{
			get
			{
				// Rejects indexes outside 0 to Count-1; an empty collection rejects every index.
				if (index < 0 || index > this.Count - 1 )
				{
                    throw new IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));
				}
                return (VerantwortungsBereich)arr[index];				
			}
        }


		/// <summary>
        /// Die Methode löscht vorgemerkte Verantwortungsbereiche und schreibt
		/// neue oder geänderte in die Datenbank.
		/// </summary>
		public void UpdateDB(int technologieID)
		{
            // Deleted items are collected first and removed afterwards because changing the list
            // while it is enumerated throws.
            ArrayList dellist = new ArrayList();
            foreach (VerantwortungsBereich vb in this)
            {
                if (vb.NotedDelete)
                {
                    // Deletes run before any saves, so a marked item never reaches Save.
                    vb.Delete();
                    dellist.Add(vb);
                }
            }
            foreach (VerantwortungsBereich vb in dellist)
            {
                this.Remove(vb);
            }
            foreach (VerantwortungsBereich vb in this)
            {
                if (vb.IsNew || vb.Modified)
                {
                    // Every new or changed item is moved to the given routing before saving,
                    // overwriting any other routing id it had.
                    vb.TechnologieID = technologieID;
                    vb.Save();
                }
            }
		}

		/// <summary>
        /// Lädt die Verantwortungsbereiche einer Technologie.
		/// </summary>
        public static VerantwortungsBereichCollection getVerantwortungsbereiche(int technologieID)
		{
            try
            {
                VerantwortungsBereichCollection vbColl = new VerantwortungsBereichCollection();

                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT * FROM verantwortungsbereich v where v.TechnologieID=" + technologieID.ToString()))
                {
                    while (reader.Read())
                    {
                        // Each entry reloads its own row by id, costing one query per assignment
                        // on top of this list query.
                        VerantwortungsBereich vb = new VerantwortungsBereich(reader.GetInt32("VerantwortBereichID"));
                        vbColl.Add(vb);
                    }
                }
                return vbColl;
            }
            catch
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Verantwortungsbereiche."));
            }
		}
	}
	#endregion
}
