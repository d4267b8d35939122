/*
 * Holds one article row of a search result; the subclasses add the ID of whatever record the row
 * was found in. Article and unit data are loaded lazily from ArtikelID. Setting
 * Bestandlagereinheit converts the amount into the EK and PPS units using factors from that
 * article. ArtikelID must therefore be set before the stock amount, or no conversion happens. The
 * display properties join a formatted amount with a unit symbol that the unit setters keep cached.
 */
using WindowsControlLibrary.SpecialControls.Einheiten;
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Misc;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;

namespace WaWi.Artikel.Serials
{
	/// <summary>
	/// Summary description for SuchergebnisObjekt.
	/// </summary>
	abstract public class SuchergebnisObjekt
	{

		public string Artikelbez2 = string.Empty;
		public DatabaseLibrary.ZephirDate Datum;
		public DatabaseLibrary.ZephirDate MHD;
		public DatabaseLibrary.ZephirDate InventurAbschluss;

		/// <summary>
		/// Cached variant; stays null until the Artikel getter finds and loads it.
		/// </summary>
		Variante artikel;
		WaWiEinheit ekEinheit;
		WaWiEinheit vkEinheit;
		WindowsControlLibrary.SpecialControls.Einheiten.Einheit ppsEinheit;

		public Nullable<decimal> Bestellt;
		public decimal DurchnittPreis;
		public Nullable<decimal> InProduktion;
		public decimal Inventurwert;
		public decimal LetzterPreis;
		public decimal LetzterVKP;
		public decimal BestandEKEinheit;
		decimal bestandlagereinheit;
		public decimal BestandPPSEinheit;
		public Nullable<decimal> Reserviert;
		public Nullable<decimal> Verfügt;
		public decimal VkPreisPro;

		public decimal LagerWert
		{
			get
			{
				// Valued at the lower of the two prices, e.g. LetzterPreis 2.50, DurchnittPreis
				// 2.20 and a stock of 10 give 2.20 * 10 = 22.00.
				return NiederstWert * Bestandlagereinheit;
			}
		}

		public decimal NiederstWert
		{
			// A price still at zero pulls the result to zero.
			get { return Math.Min(LetzterPreis, DurchnittPreis); }
		}

		public DateTime? LetztesBewegdatum
		{
			get;
			set;
		}


		internal int ArtikelID;
		public string Artikelbez;
		public string Artikelnummer;


		public Variante Artikel
		{
			get
			{
				// Loads only when nothing is cached and an ID is set, so an ArtikelID of 0 always
				// yields null.
				if (artikel == null
					&& ArtikelID != 0)
				{
					// Returns null without caching when the variant has no joined base article, so
					// the query runs again on the next access.
					if (DbConnection.Current.getScalar("SELECT v.BasisArtikelID FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID WHERE v.VariantenID=" + ArtikelID) == null)
					{
						return null;
					}
					artikel = Variante.Load(ArtikelID);
				}

				if (artikel != null)
				{
					// On every access with a loaded article, the three units are reassigned from
					// the base article, which also refreshes their cached symbol strings.
					EkEinheit = artikel.BasisArtikel.EkEinheit;
					VkEinheit = artikel.BasisArtikel.VkEinheit;
					PPSEinheit = artikel.BasisArtikel.PPSEinheit;
				}
				return artikel;
			}
		}

		public WaWiEinheit EkEinheit
		{
			get
			{
				return ekEinheit;
			}
			set
			{
				ekEinheit = value;
				// Keeps the display symbol in step with the unit; a null unit leaves an empty
				// symbol rather than null.
				ekEinheitBez = (ekEinheit == null) ? "" : ekEinheit.Einheitenzeichen;
			}
		}

		public WaWiEinheit VkEinheit
		{
			get
			{
				return vkEinheit;
			}
			set
			{
				vkEinheit = value;
				vkEinheitBez = (vkEinheit == null) ? "" : vkEinheit.Einheitenzeichen;
			}
		}

		public WindowsControlLibrary.SpecialControls.Einheiten.Einheit PPSEinheit
		{
			get
			{
				return ppsEinheit;
			}
			set
			{
				ppsEinheit = value;
				ppsEinheitBez = (ppsEinheit == null) ? "" : ppsEinheit.Einheitenzeichen;
			}
		}

		public LagerPlatz LagerPlatz { get; set; }

		public decimal Bestandlagereinheit
		{
			get
			{
				return bestandlagereinheit;
			}
			set
			{
				bestandlagereinheit = value;

				// Reading Artikel may load the article and set the units here, so the conversions
				// and symbols below come from the same base article.
				if (Artikel != null)
				{
					BestandEKEinheit = WaWiEinheit.MengeUmrechnenMitFaktor(bestandlagereinheit, artikel.BasisArtikel.FaktorEkZuLagerZurAnzeige);
					// The PPS amount uses the reciprocal of FaktorLagerZuPPS, e.g. a factor of 4
					// passes 0.25.
					BestandPPSEinheit = WaWiEinheit.MengeUmrechnenMitFaktor(bestandlagereinheit, 1 / artikel.BasisArtikel.FaktorLagerZuPPS);
				}
			}
		}

		string ekEinheitBez = "";
		public string Einheit;


		public string BestandEinkaufseinheitAnzeige
		{
			get
			{
				return Format.NKSMinAnzeige(BestandEKEinheit) + " " + ekEinheitBez;
			}
		}

		public string BestandLagereinheitAnzeige
		{
			get
			{
				return Format.NKSMinAnzeige(Bestandlagereinheit) + " " + vkEinheitBez;
			}
		}

		string ppsEinheitBez = "";

		public string BestandPPSeinheitAnzeige
		{
			get
			{
				return Format.NKSMinAnzeige(BestandPPSEinheit) + " " + ppsEinheitBez;
			}
		}

		string vkEinheitBez = "";
		string fundOrtBez;

		public string Charge
		{
			get;
			set;
		}

		public string FundOrtBez
		{
			get
			{
				// An explicitly set text wins; otherwise the storage area of LagerPlatz is shown,
				// or an empty string when there is no storage place.
				if (string.IsNullOrEmpty(fundOrtBez))
				{
					return (LagerPlatz == null) ? "" : LagerPlatz.LagerBereich.ToString();
				}
				else
				{
					return fundOrtBez;
				}
			}
			set
			{
				fundOrtBez = value;
			}
		}
		string fundPositionBez;

		public string FundPositionBez
		{
			get
			{
				if (string.IsNullOrEmpty(fundPositionBez))
				{
					// A default storage place counts as having no position to show.
					return (LagerPlatz == null || LagerPlatz.IsDefault) ? "" : LagerPlatz.ToString();
				}
				else
				{
					return fundPositionBez;
				}
			}
			set
			{
				fundPositionBez = value;
			}
		}
		public string Serial
		{
			get;
			set;
		}

		public string Version
		{
			get;
			set;
		}

		public string Zeichnungsnummer
		{
			get;
			set;
		}

		public SerialSuchOrt SerialSuchOrt { get; set; }
	}


	/// <summary>
	/// Result found in a document, identified by BelegID.
	/// </summary>
	public class HauptBelegObjekt : SuchergebnisObjekt
	{
		public int BelegID
		{
			get;
			set;
		}
	}

	public class InventurObjekt : SuchergebnisObjekt
	{
		public int InventurID
		{
			get;
			set;
		}

		public string KundenBezeichnung { get; set; } = "";
	}

	public class StücklistenObjekt : SuchergebnisObjekt
	{
		public int StücklistenID
		{
			get;
			set;
		}
		public int StücklistenObjektID
		{
			get;
			set;
		}
	}

	public class FertigungsObjekt : SuchergebnisObjekt
	{
		public int FEAuftragID;
	}

	/// <summary>
	/// Result taken from a single stock object, which it carries as Leo.
	/// </summary>
	public class LagerObjekt : SuchergebnisObjekt
	{
		public LagerEinzelobjekt Leo { get; set; }
	}
}
