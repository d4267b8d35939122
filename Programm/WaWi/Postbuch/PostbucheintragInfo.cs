using System;
using WindowsControlLibrary.Interfaces;

namespace WaWi.Postbuch
{
	/// <summary>
	/// Read-only summary of a post log entry; only assembly-internal code creates it.
	/// </summary>
	public class PostbucheintragInfo
	{
		#region -> Properties

		/// <summary>
		/// Datum des Postbucheintrags
		/// </summary>
		public DateTime Datum
		{
			get;
			set;
		}

		/// <summary>
		/// Typ des Postbucheintrags (Eingang, Ausgang, Aus-/Eingangsrechnung)
		/// </summary>
		public PostAdresstyp Adresstyp
		{
			get;
			set;
		}

		/// <summary>
		/// Postbucheintrag-ID
		/// </summary>
		public int ID
		{
			get;
			set;
		}

		/// <summary>
		/// Ansprechpartner des Postbucheintrags
		/// </summary>
		public string AnsprechpartnerName
		{
			get;
			set;
		}

		/// <summary>
		/// Betreff des Postbucheintrags
		/// </summary>
		public string Betreff
		{
			get;
			set;
		}

		/// <summary>
		/// Firma des Postbucheintrags
		/// </summary>
		public string FirmaName
		{
			get;
			set;
		}

		/// <summary>
		/// K2-Nummer des Kontakts am Postbucheintrag
		/// </summary>
		public int KONTAKTID
		{
			get;
			set;
		}

		#endregion

		/// <summary>
		/// Stores the values as given, with no checks; Kontaktid goes into KONTAKTID.
		/// </summary>
		internal PostbucheintragInfo(int ID, string Betreff, DateTime Datum, PostAdresstyp Adresstyp, string FirmaName, string AnsprechpartnerName, int Kontaktid)
		{
			this.ID = ID;
			this.Betreff = Betreff;
			this.Datum = Datum;
			this.Adresstyp = Adresstyp;
			this.FirmaName = FirmaName;
			this.AnsprechpartnerName = AnsprechpartnerName;
			this.KONTAKTID = Kontaktid;
		}

	}
}
