/*
 * Links the follow-up articles generated for one document position to the positions they produced
 * in the same document. GetFolgeartikelPositionen reads the assignment rows for a position, keyed
 * by follow-up position id, then walks the document's positions to attach each matching position
 * object. LoadVariantenIDinFolgeArtikel only fetches the follow-up variant id. Instances are
 * created only inside this class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WaWi.Artikel.Artikelstamm;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Base;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
	/// <summary>
	/// Zuordnung eines FolgeArtikels zu einer Beleg-Position.
	/// Dient zur Verwaltung der hinter einer Positon "liegenden" FolgeArtikel
	/// </summary>
	public class FolgeartikelBelegzuordnung
	{
		private FolgeartikelBelegzuordnung()
		{
		}


		private BasisArtikelPosition belegposition;
		public BasisArtikelPosition Belegposition
		{
			get
			{
				return this.belegposition;
			}
		}

		private bool fix;
		public bool Fix
		{
			get
			{
				return this.fix;
			}
		}

		private bool listenpreis;
		public bool Listenpreis
		{
			get
			{
				return this.listenpreis;
			}
		}

		private decimal menge;
		public decimal Menge
		{
			get
			{
				return this.menge;
			}
		}

		private int artikelID;
		public int ArtikelID
		{
			get
			{
				return this.artikelID;
			}
		}

		private int belegpositionID;

		/// <summary>
		/// Lädt die ArtikelZuordnungsliste((FolgeArtikelBelegzuordnung)) für die als Param übergebenen Bestellposition
		/// </summary>
		/// <param name="NurAktive">true gibt nur Aktive</param>
		public static List<FolgeartikelBelegzuordnung> GetFolgeartikelPositionen(BasisArtikelPosition Basisartikelposition, bool NurAktive)
		{
			SortedList<int, FolgeartikelBelegzuordnung> sl = new SortedList<int, FolgeartikelBelegzuordnung>();
			List<FolgeartikelBelegzuordnung> fßAll = new List<FolgeartikelBelegzuordnung>();
			FolgeartikelBelegzuordnung zuordnung;

			// With NurAktive, only assignments with eParam=1 are read. Each row carries the
			// follow-up position id plus the quantity, fixed-quantity flag and list-price flag of
			// the rule it came from.
			using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT DISTINCT z.FolgeartikelPosID,f.Folgeartikel,f.FolgeartikelID,f.fpMenge,f.bMengeFixiert,f.bListenpreis FROM folgeartikelbelegzuordnung z JOIN folgeartikel f ON f.Folgeartikel=z.FolgeartikelID WHERE z.BestellposID=" + Basisartikelposition.ID + (NurAktive ? " AND z.eParam=1" : "") + " ORDER BY f.folgeartikel"))
			{
				while (RD.Read())
				{
					zuordnung = new FolgeartikelBelegzuordnung();
					zuordnung.belegpositionID = RD.GetInt32("FolgeartikelposID");
					zuordnung.artikelID = RD.GetInt32("FolgeartikelID");
					zuordnung.menge = RD.GetDecimal("fpMenge");
					zuordnung.fix = RD.GetInt16("bMengeFixiert") == 1;
					zuordnung.listenpreis = RD.GetBoolean("bListenpreis");

					// SortedList.Add throws an ArgumentException if the same follow-up position id
					// comes back in two rows.
					sl.Add(RD.GetInt32("FolgeartikelPosID"), zuordnung);
				}
			}
			// Only rows whose position exists in the document as a BasisArtikelPosition reach the
			// result. The result follows the document's position order, not the query order.
			foreach (var SKP in Basisartikelposition.Beleg.ArtikelPositionen)
			{
				if (SKP is BasisArtikelPosition)
				{
					if (sl.TryGetValue(SKP.ID, out zuordnung))
					{
						zuordnung.belegposition = SKP as BasisArtikelPosition;
						fßAll.Add(zuordnung);
					}
				}
			}
			return fßAll;
		}

		/// <summary>
		/// Lädt die ID der Folgevariante der angegebenen Position
		/// </summary>
		/// <param name="Pos">Die Bestellposition</param>
		/// <returns>ID der Folgevariante, 0 wenn keine existiert</returns>
		public static int LoadVariantenIDinFolgeArtikel(BasisArtikelPosition Pos)
		{
			using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT DISTINCT f.FolgeartikelID FROM folgeartikelbelegzuordnung z JOIN folgeartikel f ON f.Folgeartikel=z.FolgeartikelID WHERE z.BestellposID=" + Pos.ID))
			{
				// Only the first row is read. Without ORDER BY, the database decides which
				// follow-up variant is returned when several match.
				if (RD.Read())
				{
					return RD.GetInt32("FolgeartikelID");
				}
			}
			return 0;
		}
	}
}
