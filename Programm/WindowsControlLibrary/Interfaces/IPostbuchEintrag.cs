/*
 * Describes a post book entry with post and address type, date, address, confirmation and
 * visibility flags, IDs and reference texts, plus delete, save and an edit cycle whose entry
 * method returns a bool.
 */
using System.Collections.Generic;
using WindowsControlLibrary.AnschriftControls;
using DatabaseLibrary;
using Daten;

namespace WindowsControlLibrary.Interfaces
{
	public interface IPostbuchEintrag
	{
		Posttyp Posttyp { get; set; }
		ZephirDate Datum { get; set; }
		PostAdresstyp Adresstyp { get; set; }
		Anschrift Anschrift { get; set; }
		bool Bestätigt { get; set; }
		bool Sichtbar { get; set; }
		int AnschriftID { get; set; }
		int Dokumenttyp { get; set; }
		int ID { get; }
		int KontaktID { get; set; }
		string Ansprechpartner { get; set; }
		string Betreff { get; set; }
		string Email { get; set; }
		string Firma { get; set; }
		string IhrZeichen { get; set; }
		string Inhalt { get; set; }
		string UnserZeichen { get; set; }

		void Löschen();
		/// <summary>
		/// Takes one file as a string-keyed IEcoDmsDokument pair. The progress dialog parameter
		/// defaults to null, so callers may leave it out.
		/// </summary>
		void HinzufügenZumEmpfänger(KeyValuePair<string, IEcoDmsDokument> Datei, bool ERechnung, IProgressDialog ProgressDialog = null);
        void VerlasseEditiermodus();
        bool AktiviereEditiermodus();
        void SpeichereDatensatz();
	}
}
