using System;
using System.Collections.Generic;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using WindowsControlLibrary;

namespace WaWi.Artikel.Inventur
{
	/// <summary>
	/// Groups the counted positions of one item variant into a single row. The first
	/// InventurVariante passed to the constructor defines every descriptive property, so listIV is
	/// never empty.
	/// </summary>
	public class ZähllistenPositionsTag
	{
		/// <summary>
		/// Eine Liste der den InventurVariantenen[sic!] der Zählpositionen
		/// </summary>
		private List<InventurVariante> listIV = new List<InventurVariante>();

		/// <summary>
		/// Der aktuelle User
		/// </summary>
		private User user;

		/// <summary>
		/// Die Datenbankverbindung des aktuellen Users (this.user.Datenbankverbindung) für eine bessere Performace
		/// </summary>
		private DbConnection db_Conn;

		private bool cnVerw;

		private bool snVerw;

		private bool znVerw;

		private decimal istmenge;

		private decimal istwert;
		
		private decimal preisPro;
		
		private decimal sollmenge;
		
		private decimal sollwert;

		private string vkeinheit = String.Empty;

		public ZähllistenPositionsTag(InventurVariante IV)
		{
			// The user and connection come from the first variant only. Every variant added later
			// is assumed to belong to the same database.
			this.user = IV.user;
			this.db_Conn = this.user.Datenbankverbindung;
			this.listIV.Add(IV);
			
			// These are the starting totals taken from the first variant. Only AddIV adds to
			// istmenge and sollmenge later, and istwert and sollwert are never summed.
			this.istwert = IV.IstWert;
			this.istmenge = IV.IstMenge;
			this.sollwert = IV.SollWert;
			this.sollmenge = IV.SollMenge;
			this.vkeinheit = IV.VKEinheit;
			this.snVerw = IV.SeriennrVerw;
			this.cnVerw = IV.ChargennrVerw;
			this.znVerw = IV.ZeichnungsnrVerw;
			// These calls go through the property setters, which write the first variant's own
			// values back onto it.
			this.Seriennummer = IV.Seriennummer;
			this.Chargennummer = IV.Chargennummer;
			this.Zeichnungsnummer = IV.Zeichnungsnummer;
			this.preisPro = IV.PreisPro;
		}

		/// <summary>
		/// Gibt eine Liste der InventurVarianten dieser Position zurück.
		/// </summary>
		public List<InventurVariante> IVs
		{
			get{ return this.listIV; }
		}

		/// <summary>
		/// Gibt den Lagerpatz zurück.
		/// </summary>
		public WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz
		{
			// Runs a lookup on every read, because the result is not cached.
			get{ return LagerManager.GetLagerPlatz(this.LagerplatzID); }
		}

		/// <summary>
		/// Gibt zurück ob Chargennummern verwaltet werden (im Zusammenhang mit der Variante)
		/// </summary>
		public bool ChargenNrVerw
		{
			get
			{
				return this.cnVerw;
			}
		}

		/// <summary>
		/// Gibt zurück ob die zugrundeliegende(n) Variante(n) einen Lagerplatz haben.
		/// </summary>
		public bool Lagerplatzverwaltung
		{
			get
			{
				
				// Queries the database on every read. The variant ID comes from the first variant
				// and is an int, so concatenating it into the SQL cannot inject text.
				string val = this.db_Conn.gettext("SELECT bLagerplatzfuehrung FROM basisartikel b JOIN varianten v "+
					"ON v.BasisArtikelID=b.BasisArtikelID WHERE v.VariantenID="+this.VariantenID.ToString());

				// A missing row or an empty column both count as no storage-place management. Only
				// the text "1" counts as true.
				if(val == null || val == String.Empty)
					return false;
				else
					return val == "1";
			}
		}

		/// <summary>
		/// Gibt zurück ob Seriennummern verwaltet werden (im Zusammenhang mit der Variante)
		/// </summary>
		public bool SerienNrVerw
		{
			get
			{
				return this.snVerw;
			}
		}

		/// <summary>
		/// Gibt zurück ob Zeichnungsnummern verwaltet werden (im Zusammenhang mit der Variante)
		/// </summary>
		public bool ZeichnungsNrVerw
		{
			get
			{
				return this.znVerw;
			}
		}

		/// <summary>
		/// Gibt die aktuelle Istmenge zurück oder setzt diese.
		/// </summary>
		public decimal IstMenge
		{
			get
			{
				decimal menge = 0;
				
				// Summed fresh from all grouped variants on each read, so the istmenge field does
				// not affect this result. For example, two variants counted at 3 and 4 give 7.
				foreach(InventurVariante IV in this.listIV)
				{
					menge += IV.IstMenge;
				}

				return menge;
			}
			set
			{
				// The first variant takes whatever is not already counted on the other variants,
				// so the getter above returns the assigned total.
				decimal rest = 0;
				for (int i = 1; i < this.listIV.Count; i++)
					rest += this.listIV[i].IstMenge;
				this.listIV[0].IstMenge = value - rest;
				this.istmenge = value;
			}
		}

		/// <summary>
		/// Gibt den anteiligen Istwert frei zurück oder setzt diesen auf den angegebenen Wert.
		/// </summary>
		public decimal IstWert
		{
			get
			{
				return this.istwert;
			}
			set
			{
				// The same value is written to every variant rather than split between them.
				foreach(InventurVariante iv in this.listIV)
					iv.IstWert = value;
				
				this.istwert = value;
			}
		}
		
		/// <summary>
		/// Gibt die zugrundliegende Varianten-Menge frei zurück.
		/// </summary>
		public decimal Menge
		{
			// Starts with the first variant's target quantity and grows with each variant added
			// through AddIV.
			get{ return this.sollmenge; }
		}

		/// <summary>
		/// Gibt den Preis pro Einheit zurück.
		/// </summary>
		public decimal PreisPro
		{
			get
			{
				return this.preisPro;
			}
		}

		/// <summary>
		/// Gibt den anteiligen Sollwert frei zurück.
		/// </summary>
		public decimal SollWert
		{
			get{ return this.sollwert; }
		}

		/// <summary>
		/// Gibt die Anzahl der Inventurvarianten zurück.
		/// </summary>
		public int IVCount
		{
			get{ return this.listIV.Count; }
		}

		/// <summary>
		/// Gibt die KundendID der zugrundeliegenden Varianten frei zurück.
		/// </summary>
		public int KundenID
		{
			// All identifying properties read from listIV[0]. This relies on every grouped variant
			// sharing the same key data.
			get{ return listIV[0].KundenID; }
		}

		/// <summary>
		/// Gibt die LagerbereichID der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public int LagerbereichID
		{
			get{ return listIV[0].LagerBereichID;}
		}

		/// <summary>
		/// Gibt die LagerID der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public int LagerplatzID
		{
			get{ return listIV[0].LagerplatzID;}
		}

		/// <summary>
		/// Gibt die Lagerplatznummer der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public int LagerplatzNummer
		{
			get{ return listIV[0].LagerplatzNummer; }
		}

		/// <summary>
		/// Gibt die VarianteID der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public int VariantenID
		{
			get{return listIV[0].VariantenID;}
		}

		/// <summary>
		/// Gibt die Chargennummer der zugrundeliegenden Varianten frei zurück oder setzt
		/// diese auf den angegebenen Wert.
		/// </summary>
		public string Chargennummer
		{
			get{return listIV[0].Chargennummer;}
			set
			{
				// Written to all grouped variants, unlike Seriennummer and Zeichnungsnummer, which
				// change only the first one.
				foreach(InventurVariante iv in this.listIV)
					iv.Chargennummer = value;
				
			}
		}

		/// <summary>
		/// Gibt die Herstellernummer der zugrundeliegenden Varianten frei zurück.
		/// </summary>
		public string Herstellernummer
		{
			get{ return listIV[0].Herstellernummer; }
		}

		/// <summary>
		/// Gibt die KundenBezeichnung der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string KundenBezeichnung
		{
			get{ return listIV[0].KundenBezeichnung; }
		}

		/// <summary>
		/// Gibt die LagerbereichBezeichnung der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string LagerbereichBezeichnung
		{
			get{return listIV[0].LagerBereichBezeichnung;}
		}

		/// <summary>
		/// Gibt die LagerbereichNummer der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string LagerbereichNummer
		{
			get{return listIV[0].LagerBereichNummer;}
		}

		/// <summary>
		/// Gibt die Lagerbezeichnung der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string LagerBezeichnung
		{
			get{return listIV[0].LagerOrtBezeichnung;}
		}

		/// <summary>
		/// Gibt die Lagernummer der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string LagerNummer
		{
			get{return listIV[0].LagerOrtNummer;}
		}

		/// <summary>
		/// Gibt die LagerPlatzbezeichnung der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string LagerPlatzBezeichnung
		{
			get{return listIV[0].LagerPlatzBezeichnung;}
		}

		/// <summary>
		/// Gibt die Seriennummer der zugrundeliegenden Varianten frei
		/// zurück oder setzt diese auf den angegebenen Wert.
		/// </summary>
		public string Seriennummer
		{
			get{return listIV[0].Seriennummer;}
			set{listIV[0].Seriennummer = value;}
		}

		/// <summary>
		/// Gibt die VarianteBezeichnung der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string VarBezeichnung
		{
			get{return listIV[0].VarBezeichnung;}
		}

		/// <summary>
		/// Gibt die VarianteBezeichnung2 der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string VarBezeichnung2
		{
			get{return listIV[0].VarBezeichnung2;}
		}

		/// <summary>
		/// Gibt die AbasNummer (VariantenNummer) der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string VariantenNummer
		{
			get{return listIV[0].VariantenNummer;}
		}

		/// <summary>
		/// Gibt die Verkaufseinheit der zugrundliegenden Varianten frei zurück.
		/// </summary>
		public string VKEinheit
		{
			get { return this.vkeinheit ?? ""; }
		}

		/// <summary>
		/// Gibt die Zeichnungsnummer der zugrundeliegenden Varianten frei
		/// zurück oder setzt diese auf den angegebenen Wert.
		/// </summary>
		public string Zeichnungsnummer
		{
			get{return listIV[0].Zeichnungsnummer;}
			set{listIV[0].Zeichnungsnummer = value;}
		}

		/// <summary>
		/// Gibt die Zeichnungsnummer des Artikels der zugrundeliegenden Varianten frei
		/// zurück oder setzt diese auf den angegebenen Wert.
		/// </summary>
		public string ZeichnungsnummerArtikel
		{
			get{return listIV[0].ZeichnungsnummerArtikel;}
			set{listIV[0].ZeichnungsnummerArtikel = value;}
		}

		/// <summary>
		/// Fügt eine neue InventurVariante der Position hinzu
		/// </summary>
		/// <param name="IV">Die Variante</param>
		public void AddIV(InventurVariante IV)
		{
			// Variants marked as deleted are skipped. They neither join the group nor change the
			// totals.
			if (!IV.gelöscht)
			{
				this.listIV.Add(IV);
				this.istmenge += IV.IstMenge;
				this.sollmenge += IV.SollMenge;
			}
		}

		#region Überschreibungen aus object
		/// <summary>
		/// Gibt true zurück wenn die beiden Objekte gleich sind.
		/// </summary>
		/// <param name="Obj">Das zu vergleichende Objekt.</param>
		/// <returns>Gibt true zurück wenn die beiden Objekte gleich sind, ansonsten false.</returns>
		public override bool Equals(object Obj)
		{
			ZähllistenPositionsTag obj = Obj as ZähllistenPositionsTag;
			if(obj == null)
				return base.Equals(Obj);

			// Two rows are equal when their first variants share the same uid.
			return this.IVs[0].uid == obj.IVs[0].uid;
		}

		/// <summary>
		/// Berechnet den HashCode.
		/// </summary>
		/// <returns>Gibt den berechneten HashCode zurück.</returns>
		public override int GetHashCode()
		{
			// This hash is identity-based and does not follow Equals, so equal instances can still
			// land in different hash buckets.
			return base.GetHashCode ();
		}
		#endregion //Überschreibungen aus object
	}
}
