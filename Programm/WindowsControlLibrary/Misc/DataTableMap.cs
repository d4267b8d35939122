using DatabaseLibrary;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Zuordnung zwischen ID und Bezeichnung in einer Stammdatentabelle (z.B. sprache: glSprachID/aSprache).
	/// </summary>
	public class DataTableMap
	{
		private readonly string tabelle;
		private readonly string idSpalte;
		private readonly string nameSpalte;

		public DataTableMap(string Tabelle, string IDSpalte, string NameSpalte)
		{
			tabelle = Tabelle;
			idSpalte = IDSpalte;
			nameSpalte = NameSpalte;
		}

		/// <summary>Die Bezeichnung zur ID; null, wenn es die Zeile nicht gibt.</summary>
		public string GetName(int ID)
		{
			object wert = DbConnection.Current.getScalar("SELECT " + DbConnection.Quote(nameSpalte) + " FROM " + DbConnection.Quote(tabelle) +
				" WHERE " + DbConnection.Quote(idSpalte) + " = @ID", new Parameter("@ID", ID));
			return wert == null || wert is System.DBNull ? null : wert.ToString();
		}

		/// <summary>Die ID zur Bezeichnung; 0, wenn es keine Zeile mit dieser Bezeichnung gibt.</summary>
		public int GetID(string Name)
		{
			object wert = DbConnection.Current.getScalar("SELECT " + DbConnection.Quote(idSpalte) + " FROM " + DbConnection.Quote(tabelle) +
				" WHERE " + DbConnection.Quote(nameSpalte) + " = @Name", new Parameter("@Name", Name ?? ""));
			return wert == null || wert is System.DBNull ? 0 : System.Convert.ToInt32(wert);
		}
	}
}
