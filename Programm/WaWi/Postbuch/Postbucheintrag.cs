using System.Collections.Generic;
using System.IO;
using DatabaseLibrary;
using Daten;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;

namespace WaWi.Postbuch
{
	/// <summary>
	/// Ein Eintrag im Postbuch (Tabelle posteintraege, Register 1). Die Zeile entsteht beim Anlegen, damit die ID
	/// sofort gilt (die E-Mail ordnet sie vor dem Speichern ihren Empfängern zu); angehängte Dateien liegen in der
	/// Dateiablage des Postbuchs, im Ordner des Eintrags (postbuchdokumente).
	/// </summary>
	public class Postbucheintrag : IPostbuchEintrag
	{
		#region -> Fields

		private readonly DbConnection dbConn;
		private Anschrift anschrift;

		#endregion

		#region -> Constructors

		public Postbucheintrag()
		{
			dbConn = DbConnection.Current;
			Datum = new ZephirDate(dbConn.GetDateTime(false));
			ID = dbConn.InsertValues_ID("posteintraege", new Parameter("PostbuchID", 1), new Parameter("dateDatum", Datum));
		}

		#endregion

		#region -> Properties

		public int ID { get; }

		public Posttyp Posttyp { get; set; } = Posttyp.Posteingang;

		public ZephirDate Datum { get; set; }

		public PostAdresstyp Adresstyp { get; set; } = PostAdresstyp.Sonstige;

		/// <summary>
		/// Die Anschrift des Eintrags; gesetzt übernimmt sie ihre ID als AnschriftID.
		/// </summary>
		public Anschrift Anschrift
		{
			get
			{
				if (anschrift == null && AnschriftID > 0)
					anschrift = new Anschrift(AnschriftID, null);
				return anschrift;
			}
			set
			{
				anschrift = value;
				AnschriftID = value?.ID ?? 0;
			}
		}

		public bool Bestätigt { get; set; }

		public bool Sichtbar { get; set; } = true;

		public int AnschriftID { get; set; }

		public int Dokumenttyp { get; set; }

		public int KontaktID { get; set; }

		public string Ansprechpartner { get; set; } = "";

		public string Betreff { get; set; } = "";

		public string Email { get; set; } = "";

		public string Firma { get; set; } = "";

		public string IhrZeichen { get; set; } = "";

		public string Inhalt { get; set; } = "";

		public string UnserZeichen { get; set; } = "";

		#endregion

		#region -> Methods

		/// <summary>
		/// Legt die Datei im Ordner des Eintrags in der Dateiablage des Postbuchs ab (eine Kopie; die Datei bleibt).
		/// </summary>
		public void HinzufügenZumEmpfänger(KeyValuePair<string, IEcoDmsDokument> Datei, bool ERechnung, IProgressDialog ProgressDialog = null)
		{
			var dokument = new Dokumente(DocTables.Postbuch, ID) { Pfad = Datei.Key, ZielVerzeichnis = ID.ToString() };
			dokument.SetzeDateiInformation();
			dokument.Größe = new FileInfo(Datei.Key).Length;
			if (dokument.Kopieren(new DocPfad(User.Current).Postbuch))
				dokument.Hinzufügen(dokument.SetzeDatenTabelle(dokument.ZielVerzeichnis));
		}

		/// <summary>
		/// Ein Eintrag wird von keinem anderen gesperrt; er ist immer bearbeitbar.
		/// </summary>
		public bool AktiviereEditiermodus() => true;

		public void SpeichereDatensatz()
		{
			dbConn.UpdateValues("posteintraege", "PosteintragID=" + ID.ToString(),
				new Parameter("bBestaetigt", Bestätigt),
				new Parameter("ePosttyp", Posttyp.ID),
				new Parameter("dateDatum", Datum),
				new Parameter("aAnsprechpartner", Ansprechpartner),
				new Parameter("eAdresstyp", Adresstyp.ID),
				new Parameter("aFirma", Firma),
				new Parameter("AnschriftID", DbConnection.NullsafeInt(AnschriftID)),
				new Parameter("PostdokumenttypID", DbConnection.NullsafeInt(Dokumenttyp)),
				new Parameter("aIhrZeichen", IhrZeichen),
				new Parameter("aUnserZeichen", UnserZeichen),
				new Parameter("aBetreff", Betreff),
				new Parameter("aInhalt", Inhalt),
				new Parameter("bSichtbar", Sichtbar),
				new Parameter("aEmail", Email),
				new Parameter("KontaktID", DbConnection.NullsafeInt(KontaktID)));
		}

		public void VerlasseEditiermodus()
		{
		}

		/// <summary>
		/// Löscht den Eintrag mit seinen Dateien.
		/// </summary>
		public void Löschen()
		{
			Dokumente.KillDid(ID, DocTables.Postbuch, new DocPfad(User.Current).Postbuch + ID.ToString(), false);
			dbConn.DeleteRow("posteintraege", "PosteintragID=" + ID.ToString());
		}

		#endregion
	}
}
