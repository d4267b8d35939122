/*
 * Immutable pair of a document ID and its closed flag, both fixed at construction and exposed
 * read-only.
 */
namespace WaWi.Belege.Base
{
    public class Belegobjekt
    {
        bool abgeschlossen;
        int belegID;

        public Belegobjekt(bool Abgeschlossen, int BelegID)
        {
            this.abgeschlossen = Abgeschlossen;
            this.belegID = BelegID;
        }

        public bool Abgeschlossen
        {
            get { return this.abgeschlossen; }
        }

        public int BelegID
        {
            get { return this.belegID; }
        }

    }
}
