using DatabaseLibrary;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Zuordnung ID ↔ Name einer Nachschlagetabelle (z.B. Abteilung: AbtID ↔ aAbtname).
    /// </summary>
    public class DataTableMap
    {
        private readonly string tabelle, idSpalte, nameSpalte;

        public DataTableMap(string Tabelle, string IdSpalte, string NameSpalte)
        {
            tabelle = Tabelle;
            idSpalte = IdSpalte;
            nameSpalte = NameSpalte;
        }

        /// <summary>ID zum Namen; 0, wenn der Name leer ist oder nicht vorkommt.</summary>
        public int GetID(string Name)
        {
            if (string.IsNullOrEmpty(Name))
                return 0;
            return DbConnection.Current.getScalar("SELECT " + idSpalte + " FROM " + tabelle + " WHERE " + nameSpalte + "=? LIMIT 1", new Parameter("name", Name)).ToNullsafeInt(0);
        }

        /// <summary>Name zur ID; <see langword="null"/>, wenn die ID nicht vorkommt.</summary>
        public string GetName(int ID)
        {
            return DbConnection.Current.getScalar("SELECT " + nameSpalte + " FROM " + tabelle + " WHERE " + idSpalte + "=?", new Parameter("id", ID)) as string;
        }
    }
}
