using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Gebindeverwaltung
{
	/// <summary>
	/// Das Bild eines Gebindes (Tabelle gebinde_bilder, eine Zeile je GebindeID).
	/// </summary>
	public class GebindeImage : ZephirImage
	{
		public GebindeImage(int ID) : base("gebinde_bilder", "GebindeID", "blobBild", ID)
		{
		}

		/// <summary>
		/// ID des Gebindes; 0 bei einem noch nicht gespeicherten Gebinde.
		/// </summary>
		public int ID
		{
			get { return ParentID; }
		}

		/// <summary>
		/// Legt die Bildzeile des Gebindes an, wenn es noch keine gibt, und speichert das Bild darin.
		/// </summary>
		public new void Save()
		{
			if (DbConnection.Current.getScalar("SELECT GebindebildID FROM gebinde_bilder WHERE GebindeID=@ID", new Parameter("ID", ID)) == null)
				DbConnection.Current.InsertValues_ID("gebinde_bilder", new Parameter("GebindeID", ID));
			base.Save();
		}
	}
}
