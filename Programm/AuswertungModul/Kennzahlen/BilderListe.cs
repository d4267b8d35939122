using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace AuswertungModul.Kennzahlen
{
	/// <summary>
	/// Die Bilder einer Kennzahl (ein Bild je Sprache), die gemeinsam in einer Zeile der Tabelle
	/// kennzahlen_bilder stehen.
	/// </summary>
	public class BilderListe
	{
		private readonly int kzID;
		private int bildID;
		private readonly User user;

		/// <summary>Die Bilder der Kennzahl.</summary>
		public List<ZephirImage> Bildersammlung = new List<ZephirImage>();

		/// <param name="KZID">ID der Kennzahl.</param>
		/// <param name="BildID">ID der Zeile in kennzahlen_bilder, 0 wenn es noch keine gibt.</param>
		/// <param name="User">Benutzer, über dessen Verbindung gespeichert wird.</param>
		public BilderListe(int KZID, int BildID, User User)
		{
			this.kzID = KZID;
			this.bildID = BildID;
			this.user = User;
		}

		/// <summary>
		/// Schreibt alle Bilder in die Zeile der Kennzahl; fehlt die Zeile noch, wird sie zuerst angelegt.
		/// Die Bilder werden über <c>Bildsetzen</c> gesetzt (ohne Änderungsmarke), daher wird jedes Bild geschrieben.
		/// </summary>
		public void Save()
		{
			if (!DatensatzToolkit.IsValidID(this.bildID))
			{
				this.bildID = this.user.Datenbankverbindung.InsertValues_ID("kennzahlen_bilder", new Parameter("KZID", this.kzID));
			}
			foreach (ZephirImage image in this.Bildersammlung)
			{
				image.SetID(this.bildID);
				image.MarkAsModified();
				image.Save();
			}
		}
	}
}
