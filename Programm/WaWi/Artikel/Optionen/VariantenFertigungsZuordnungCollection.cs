using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Optionen
{
    /// <summary>
    /// Listenstruktur fuer die Procuktionsplaner Variantenzuordnung
    /// </summary>
    public class VariantenFertigungsZuordnungCollection
    {
        /// <summary>
        /// Liste der Zuordnungen
        /// </summary>
        ArrayList list;

        /// <summary>
        /// Liste der Zuordnungen
        /// </summary>
        public VariantenFertigungsZuordnungCollection()
        {
            list = new ArrayList();
        }

        /// <summary>
        /// Liste der Zuordnungen. Da die Collection intern eine ArrayListe verwendet, die schon über alle gewünschten Methoden verfügt, kann man über Liste direkt auf die Methoden der ArrayListe zugreifen.
        /// </summary>
        public ArrayList Liste
        {
            get { return list; }
        }

        /// <summary>
        /// Zugriff auf einzelne Eintraege
        /// </summary>
        public VariantenFertigungZuordnung this[int Index]
        {
            get
            {
                // Valid indices run from 0 to Count - 1; on an empty list every index throws.
                if (Index < 0 || Index > Count - 1)
                    throw new System.IndexOutOfRangeException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));
                else
                    return (VariantenFertigungZuordnung)list[Index];
            }
        }

        /// <summary>
        /// Anzahl der Eintraege
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Fuegt der Liste eine Variantenzuordnung hinzu.
        /// </summary>
        /// <param name="ZUO">Variatenzuordnung zu einer Option</param>
        public void Add(VariantenFertigungZuordnung ZUO)
        {
            list.Add(ZUO);
        }

        /// <summary>
        /// Gibt einen IEnumerator der Liste zurueck.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Entfernt die angegebene Variantenzuordnung von der Liste.
        /// </summary>
        /// <param name="ZUO">Zu entfernende Variantenzuordnung.</param>
        public void Remove(VariantenFertigungZuordnung ZUO)
        {
            // Contains and Remove use VariantenFertigungZuordnung.Equals, which compares
            // assignment IDs, so another instance with the same ID removes this entry.
            if (this.list != null && this.list.Contains(ZUO))
            {
                this.list.Remove(ZUO);
            }
            else
            {
                throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Diese Zuordnung ist nicht in der Liste enthalten."));
            }
        }

        /// <summary>
        /// Speichert die Liste
        /// </summary>
        public void Save()
        {
            if (Count > 0)
            {
                // Each entry either inserts or updates according to its own IsNew flag.
                for (int i = 0; i < Count; i++)
                {
                    this[i].Save();
                }
            }
        }


        /// <summary>
        /// Laeden der Zuordnung des OptionswertesTyp2
        /// </summary>
        /// <param name="AOW">Optionswert</param>
        public static VariantenFertigungsZuordnungCollection VariantenFertigungsZuordnungCollectionLoad(ArtikelOptionsWert2 AOW)
        {
          // Every failure, including a bad reader or a failing child constructor, is rethrown as
          // one generic exception and the original exception is not kept.
          try
          {
            VariantenFertigungsZuordnungCollection VFCollection = new VariantenFertigungsZuordnungCollection();
            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT * FROM variantenppszuordnung WHERE ArtikelOptionsWerteID=" + AOW.ID.ToString()))
            {
              while (dr.Read())
              {
                // Each row is read a second time by this constructor, which looks the assignment
                // up again from the value and the PPS object ID.
                VariantenFertigungZuordnung VFZ = new VariantenFertigungZuordnung(AOW, dr.GetInt32("PPSObjektID"));
                VFCollection.Add(VFZ);
              }
            }

            return VFCollection;
          }
          catch
          {
            throw new Exception(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der PPS-Zuordungen."));
          }
        }


        /// <summary>
        /// Prueft ob der Wert noch in einem PPSAttribut vorkommt
        /// </summary>
        /// <param name="PPSObjekt">Attribut des Ppsobjektes</param>
        /// <param name="TypID">OptionWertzuordnungID</param>
        /// <returns>Artikelattributwert</returns>
        public static ArtikelOptionsWert2 VariantenFertigungZuordnungVorhanden(int PPSObjekt, int TypID)
        {
          ArtikelOptionsWert2 AOW = null;

          // Only the first matching row is used; when there are several, which value is returned
          // depends on the row order of the database.
          string sql = "SELECT * FROM variantenppszuordnung WHERE PPSObjektID=" + PPSObjekt.ToString() + " AND eTyp=" + TypID.ToString();
          using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(sql))
          {
            if (dr.Read())
            {
              // Returns null when no assignment exists for the object and type.
              AOW = new ArtikelOptionsWert2(User.Current, dr.GetInt32("ArtikelOptionsWerteID"));
            }
          }

          return AOW;
        }
    }
}
