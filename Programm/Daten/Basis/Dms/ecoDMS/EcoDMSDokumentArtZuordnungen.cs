/*
 * Loads document type mappings from the database and finds the one for a folder and receipt type.
 * The list is loaded lazily on first access through DokuArtZuordnungsListe unless one is passed to
 * the constructor, and LadeZuordnung searches it in the load order.
 */
using System.Collections.Generic;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;

namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDMSDokumentArtZuordnungen
	{
		private List<EcoDMSDokumentArtZuordnung> dokuArtZuordnungsListe = null;

		public EcoDMSDokumentArtZuordnungen() { }

		public EcoDMSDokumentArtZuordnungen(List<EcoDMSDokumentArtZuordnung> Liste)
		{
			dokuArtZuordnungsListe = Liste;
		}

		public List<EcoDMSDokumentArtZuordnung> DokuArtZuordnungsListe
		{
			get
			{
				if (dokuArtZuordnungsListe == null)
				{
					dokuArtZuordnungsListe = new List<EcoDMSDokumentArtZuordnung>();
					dokuArtZuordnungsListe = DokumentArtenZuordnungenLaden();
				}
				return dokuArtZuordnungsListe;
			}
		}

		/// <summary>
		/// Joins each mapping with its document type and excludes the VertragVerkaufID folder; the
		/// dokArtID filter is added only when DatensatzToolkit.IsValidID accepts DokArtID. Each row
		/// gets its own new EcoDmsDokumentArt, separate from the instances cached in
		/// EcoDmsDokumentArten.
		/// </summary>
		public static List<EcoDMSDokumentArtZuordnung> DokumentArtenZuordnungenLaden(int DokArtID = -1)
		{
			List<EcoDMSDokumentArtZuordnung> dokuArten = new List<EcoDMSDokumentArtZuordnung>();
			#region SQL
			string sql = $@"SELECT * 
FROM ecodmsdokartenzuordnung zuo 
JOIN ecodmsdokumentarten art ON art.dokArtID = zuo.dokArtID 
WHERE zuo.DokPfadID <> {EcoDMSDokumentArtZuordnung.VertragVerkaufID}" + 
(DatensatzToolkit.IsValidID(DokArtID) ? " AND zuo.dokArtID = " + DokArtID : "") + @" 
ORDER BY aBelegtypBez, aBezeichnung";
			#endregion

			using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
			{
				while (rd.Read())
				{
					EcoDMSDokumentArtZuordnung ecoDMSDokArtZuordnung = new EcoDMSDokumentArtZuordnung();
					ecoDMSDokArtZuordnung.ID = rd.GetInt32("dokZuoID");
					EcoDmsDokumentArt dokuArt = new EcoDmsDokumentArt();
					dokuArt.ID = rd.GetInt32("dokArtID");
					dokuArt.Bezeichnung = rd.GetString("aBezeichnung");
					dokuArt.Standard = rd.GetBoolean("bStandard");
					ecoDMSDokArtZuordnung.Dokumentart = dokuArt;
					ecoDMSDokArtZuordnung.Belegtyp = (BelegTyp)rd.GetNullsafeInt("BelegTyp");
					ecoDMSDokArtZuordnung.Belegtypbez = rd.GetNullsafeString("aBelegTypBez");
					ecoDMSDokArtZuordnung.DokPfadID = rd.GetInt32("DokPfadID");
					dokuArten.Add(ecoDMSDokArtZuordnung);
				}
			}
			return dokuArten;
		}


		/// <summary>
		/// Returns the first mapping whose folder ID matches, or null. For the Belege folder the
		/// receipt type must match as well, so a Belege row of another type is skipped and the
		/// search goes on; asking for Belege with type X passes over a row of type Y and returns
		/// the next row with X.
		/// </summary>
		public EcoDMSDokumentArtZuordnung LadeZuordnung(DmsOrdnerEnum Order, BelegTyp Belegtyp)
		{
			EcoDMSDokumentArtZuordnung zuord = null;
			foreach (EcoDMSDokumentArtZuordnung za in DokuArtZuordnungsListe)
			{
				if (za.DokPfadID == Order.ID)
				{
					if (za.DokPfadID == DmsOrdnerEnum.Belege.ID)
					{
						if (za.Belegtyp == Belegtyp)
						{
							zuord = za;
						}
						else
						{
							continue;
						}
					}
					else
					{
						zuord = za;
					}
					break;
				}
			}
			return zuord;
		}
	}
}
