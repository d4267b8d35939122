/*
 * Holds a list of withdrawal proposals and loads them by material assignment IDs. The static Load
 * methods build a WHERE fragment from the assignment IDs and pass it to the reader methods of
 * Entnahmevorschlag. Add ignores entries the list already contains, and Remove and the indexer
 * throw translated exceptions for missing entries or bad indexes.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.Globalization;

namespace PPS.Fertigungsaufträge.Disposition.Programmgesteuert
{
    public class EntnahmevorschlagCollection
    {
        private ArrayList liste;

        public EntnahmevorschlagCollection()
        {
            liste = new ArrayList();
        }

        public EntnahmevorschlagCollection(
            TechnologiePosition techPos)
        {
            liste = new ArrayList();

            // Loads into a temporary collection and copies through Add, so entries the list
            // already contains are skipped.
            EntnahmevorschlagCollection temp =
                Load(techPos);

            for (int i = 0; i < temp.Count; i++)
                Add(temp[i]);
        }

        public int Count
        {
            get { return liste.Count; }
        }

        private ArrayList VorschlagListe
        {
            get { return this.liste; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.liste.GetEnumerator();
        }

        /// <summary>
        /// ArrayList.Contains decides what counts as already present, so a second Add of the same
        /// entry has no effect.
        /// </summary>
        public void Add(Entnahmevorschlag ev)
        {
            if (liste != null)
            {
                if (!liste.Contains(ev))
                    liste.Add(ev);
            }
        }

        /// <summary>
        /// Throws ApplicationException when the entry is not in the list, so callers cannot
        /// silently remove something absent.
        /// </summary>
        public void Remove(Entnahmevorschlag ev)
        {
            if (liste != null && liste.Contains(ev))
            {
                liste.Remove(ev);
                return;
            }

            throw new ApplicationException(
                Sprachtools.Translate("Der Entnahmevorschlag konnte in der Zuordnungsliste nicht gefunden werden."));
        }

        public Entnahmevorschlag this[int index]
        {
            get
            {
                // Valid indexes run from 0 to Count - 1; an empty collection rejects every index.
                if (index < 0 || index > Count - 1)
                    throw new IndexOutOfRangeException(
                        Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));

                return (Entnahmevorschlag)liste[index];
            }
        }

        /// <summary>
        /// Collects proposals with non-zero quantity for every material and assembly position of
        /// techPos in a single query.
        /// </summary>
        public static EntnahmevorschlagCollection Load(
            TechnologiePosition techPos)
        {
            EntnahmevorschlagCollection retCol =
                new EntnahmevorschlagCollection();

            // Without any position no query is run, since the condition would be empty.
            if (techPos.MaterialCollection.Count + techPos.BaugruppenCollection.Count == 0)
                return retCol;

            // For material IDs 5 and 7 and assembly ID 9, the condition becomes "MatPosID IN (5,7)
            // OR MatPosID IN (9)".
            string whereCondition = "";

            if (techPos.MaterialCollection.Count > 0)
            {
                whereCondition +=
                    "MatPosID IN (" + techPos.MaterialCollection[0].MatZuOrdnungID.ToString();

                for (int i = 1; i < techPos.MaterialCollection.Count; i++)
                {
                    whereCondition +=
                        "," + techPos.MaterialCollection[i].MatZuOrdnungID;
                }

                whereCondition += ")";
            }

            if (techPos.BaugruppenCollection.Count > 0)
            {
                // OR is inserted only when a material condition already exists, so a position with
                // assemblies alone yields just the second IN list.
                if (whereCondition != "")
                    whereCondition += " OR ";

                whereCondition +=
                    "MatPosID IN (" + techPos.BaugruppenCollection[0].MatZuOrdnungID.ToString();

                for (int i = 1; i < techPos.BaugruppenCollection.Count; i++)
                {
                    whereCondition +=
                        "," + techPos.BaugruppenCollection[i].MatZuOrdnungID;
                }

                whereCondition += ")";
            }

            // The parentheses keep the OR together once the reader joins the condition to
            // fpMenge<>0 with AND.
            retCol.liste.AddRange(
                Entnahmevorschlag.GetEntnahmevorschläge(
                    " (" + whereCondition + ")"));

            return retCol;
        }

        /// <summary>
        /// Loads the proposals with non-zero quantity for a single material or assembly position.
        /// </summary>
        public static EntnahmevorschlagCollection Load(
            MatZuordnungBase matBgPos)
        {
            EntnahmevorschlagCollection retCol =
                new EntnahmevorschlagCollection();

            retCol.liste.AddRange(
                Entnahmevorschlag.GetEntnahmevorschläge(
                    " MatPosID=" + matBgPos.MatZuOrdnungID.ToString()));

            return retCol;
        }

        /// <summary>
        /// Prefers proposals with a non-zero quantity and falls back to zero-quantity rows only
        /// when none exist.
        /// </summary>
        public static EntnahmevorschlagCollection LoadAuchNullmenge(
            MatZuordnungBase matBgPos)
        {
            EntnahmevorschlagCollection retCol =
                new EntnahmevorschlagCollection();

            retCol.liste.AddRange(
                Entnahmevorschlag.GetEntnahmevorschläge(
                    " MatPosID=" + matBgPos.MatZuOrdnungID.ToString()));
            // In the fallback, GetEntnahmevorschlägeAuchNull returns every row with a non-NULL
            // quantity for the assignment; no non-zero row exists at that point, so in practice
            // these are the zero-quantity rows.
            if (retCol.Count == 0) //Nur nehmen, wenn wirklich kein Eintrag vorhanden ist.
                retCol.liste.AddRange(
                    Entnahmevorschlag.GetEntnahmevorschlägeAuchNull(
                        " MatPosID=" + matBgPos.MatZuOrdnungID.ToString()));

            return retCol;
        }
    }
}
