/*
 * Describes an archived document entry. It holds the document type, archive and change dates,
 * optional document, validity and resubmission dates, the e-invoice and original flags, record,
 * DMS, folder and classification IDs, file size and name, and business reference texts, plus
 * delete and save.
 */
using System;
using WindowsControlLibrary.Belege;

namespace WindowsControlLibrary.Interfaces
{
	public interface IEcoDmsDokument
	{        
		BelegTyp Belegtyp { get; set; }
		
		DateTime DatumArchiv { get; set; }
		DateTime Änderungsdatum { get; set; }		
	
		/// <summary>
		/// These four dates are nullable, unlike DatumArchiv and Änderungsdatum, so they can hold
		/// no value while the two dates above always hold one.
		/// </summary>
		DateTime? BelegDatum { get; set; }
		DateTime? GültigAbDatum { get; set; }
		DateTime? GültigBisDatum { get; set; }
		DateTime? WiedervorlageDatum { get; set; }

		bool ERechnung { get; set; }
		bool Original { get; set; }

		int DatensatzID { get; set; }
		int DmsID { get; set; }
		int DokartID { get; set; }
		int DokstatusID { get; set; }
		int FolgeDmsID { get; set; }
		int KlassifizierungsdokumentID { get; set; }
		/// <summary>
		/// HauptordnerID is the only ID here without a setter, so callers can read the main folder
		/// but can only set UnterordnerID.
		/// </summary>
		int HauptordnerID { get; }
		int UnterordnerID { get; set; }
		
		/// <summary>
		/// The file size is a long, so sizes above the int maximum of 2,147,483,647 bytes still
		/// fit.
		/// </summary>
		long Dateigröße { get; set; }
        
		string Ansprechpartnername { get; set; }
		string Belegnummer { get; set; }
		string Beschreibung { get; set; }
		string ComputerName { get; set; }
		string Dateiname { get; set; }		
		string DateiTyp { get; set; }
		string DatensatzNummer { get; set; }
		string Dokumentart { get; set; }
		string Dokumentstatus { get; set; }
		string Firma { get; set; }
		string Hauptbelegnummer { get; set; }
		string Kundennummer { get; set; }
		string Rechnungsnummer { get; set; }
		string Revision { get; set; }

		void Löschen();
		void Speichern(bool Neu);		
	}
}
