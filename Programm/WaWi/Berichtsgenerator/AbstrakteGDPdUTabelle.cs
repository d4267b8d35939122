/*
 * Holds fixed header, format, label and description strings for a table that supplies no list
 * items and no row text. The constructor also fills the inherited URL and Datenträgernummer
 * fields.
 */
using System.Collections;

namespace WaWi.Berichtsgenerator
{
	public class AbstrakteGDPdUTabelle: GDPdUTabelle
	{
		private string beschreibung;
		private string bezeichnung;
		private string header;
		private string format;
		public AbstrakteGDPdUTabelle(string Header, string Format, string Url, string Datenträgernummer, string Bezeichnung, string Beschreibung)
		{
			header = Header;
			format = Format;
			url = Url;
			datenträgernummer = Datenträgernummer;
			bezeichnung = Bezeichnung;
			beschreibung = Beschreibung;
		}

		public override System.Collections.ICollection ListViewItems{
			get{
				return null;
			}
			set{}
		}
		public override string Beschreibung
		{
			get
			{
				return beschreibung;
			}
		}
		public override string Bezeichnung
		{
			get
			{
				return bezeichnung;
			}
		}
		public override string Format
		{
			get
			{
				return format;
			}
		}
		public override string Header
		{
			get
			{
				return header;
			}
		}
		/// <summary>
		/// Row and ListViewItems both return null, so callers get only this table's header and
		/// format, never data rows.
		/// </summary>
		public override string Row
		{
			get
			{
				return null;
			}
		}
		public override void ResetValues()
		{}
	}
}
