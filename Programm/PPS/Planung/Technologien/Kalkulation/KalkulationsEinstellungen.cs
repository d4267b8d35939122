using System;
using DatabaseLibrary;

namespace PPS.Planung.Technologien.Kalkulation
{
	/// <summary>
	/// Kalkulationseinstellungen einer Technologie (Tabelle technologiekalkeinstellung): die Mengenstaffeln, mit denen
	/// neue Kalkulationen der Technologie angelegt werden (kalkmengenstaffel.TechnologieKalkEinstellungID).
	/// ID 0: für die Technologie sind noch keine Einstellungen gespeichert.
	/// </summary>
	public class KalkulationsEinstellungen
	{
		private KalkulationCollection mengenstaffeln;
		private Technologie technologie;

		public int ID { get; private set; }
		public int TechnologieID { get; private set; }

		/// <summary>
		/// Lädt die Einstellungen der Technologie (ID 0, wenn keine gespeichert sind).
		/// </summary>
		public KalkulationsEinstellungen(int TechnologieID)
		{
			this.TechnologieID = TechnologieID;
			object id = DbConnection.Current.getScalar("SELECT TechnologieKalkEinstellungID FROM technologiekalkeinstellung WHERE TechnologieID = ?",
				new Parameter("TechnologieID", TechnologieID));
			ID = id == null || id is DBNull ? 0 : Convert.ToInt32(id);
		}

		public Technologie Technologie => technologie ?? (technologie = new Technologie(TechnologieID));

		/// <summary>
		/// Mengenstaffeln der Einstellungen.
		/// </summary>
		public KalkulationCollection Mengenstaffeln => mengenstaffeln ?? (mengenstaffeln = new KalkulationCollection(this));

		/// <summary>
		/// Speichert die Einstellungen mit ihren Mengenstaffeln.
		/// </summary>
		public void Speichern()
		{
			var staffeln = Mengenstaffeln;
			if (ID == 0)
				ID = DbConnection.Current.InsertValues_ID("technologiekalkeinstellung", new[] { new Parameter("TechnologieID", TechnologieID) });
			foreach (KalkMengenStaffel staffel in staffeln)
				staffel.Save();
		}

		/// <summary>
		/// Löscht die Einstellungen mit ihren Mengenstaffeln.
		/// </summary>
		public void Löschen()
		{
			if (ID == 0)
				return;
			DbConnection.Current.nonquery("DELETE FROM kalkmengenstaffel WHERE TechnologieKalkEinstellungID = ?", new Parameter("TechnologieKalkEinstellungID", ID));
			DbConnection.Current.nonquery("DELETE FROM technologiekalkeinstellung WHERE TechnologieKalkEinstellungID = ?", new Parameter("TechnologieKalkEinstellungID", ID));
			ID = 0;
			mengenstaffeln = null;
		}

		/// <summary>
		/// Übernimmt die Einstellungen mit ihren Mengenstaffeln für die Kopie einer Technologie.
		/// </summary>
		public void Copy(Technologie NeueTechnologie)
		{
			var kopie = new KalkulationsEinstellungen(NeueTechnologie.ID);
			kopie.technologie = NeueTechnologie;
			kopie.ID = DbConnection.Current.InsertValues_ID("technologiekalkeinstellung", new[] { new Parameter("TechnologieID", NeueTechnologie.ID) });
			foreach (KalkMengenStaffel staffel in Mengenstaffeln)
			{
				var neu = kopie.Mengenstaffeln.Add();
				neu.MengeAb = staffel.MengeAb;
				neu.Faktor = staffel.Faktor;
				neu.FaktorVK = staffel.FaktorVK;
				neu.Save();
			}
			NeueTechnologie.KalkulationsEinstellungen = kopie;
		}
	}
}
