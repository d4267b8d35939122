using System.Collections;
using DatabaseLibrary;

namespace PersonalModul
{
    /// <summary>
    /// Liste der Angehörige des Personals.
    /// </summary>
    public class AngehörigenListe
    {
        /// <summary>
        /// Das Personalobjekt dessen Angehörigen in der Liste enthalten sind.
        /// </summary>
        public readonly Mitarbeiter personal;
        /// <summary>
        /// Holds Angehöriger objects. Each one is loaded eagerly, and every load runs its own
        /// query.
        /// </summary>
        public readonly System.Collections.IList AngehörigeListe = new ArrayList();

        /// <summary>
        /// Lade die Angehörigenliste anhand eines Personalobjekts
        /// </summary>
        public AngehörigenListe(Mitarbeiter Personal)
        {
            personal = Personal;

            string selCommand = "select AngehoerID from Angehoerige where PersID=" + personal.ID.ToString();
            // One query per relative follows this one. A single failing record aborts the whole
            // list.
            foreach (string AngeoerID in DbConnection.Current.getSingleColumn(selCommand))
            {
                Angehöriger Angehöriger = new Angehöriger(personal, int.Parse(AngeoerID));
                AngehörigeListe.Add(Angehöriger);
            }
        }
        /// <summary>
        /// Löscht die Angehörigen des Personals
        /// </summary>
        public void Delete()
        {
            // Deletes the rows in the database but leaves AngehörigeListe untouched. Saving those
            // entries afterwards updates rows that no longer exist.
            DbConnection.Current.nonquery("delete from angehoerige where PersID=" + personal.ID.ToString());
        }

        public void Save()
        {
            foreach (Angehöriger Angehöriger in AngehörigeListe)
            {
                Angehöriger.Save();
            }
        }

        public static void Delete(int PersonalID)
        {
            DbConnection.Current.nonquery("delete from angehoerige where PersID=" + PersonalID.ToString());
        }
    }
}
