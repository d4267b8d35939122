/*
 * Keeps a static cache of the document types in ecodmsdokumentarten, sorted by name, along with
 * the first one flagged as standard. DokumentArtAnlegen saves a new type inside a transaction and
 * appends it to the cached list.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;


namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDmsDokumentArten
	{

		public static EcoDmsDokumentArt standarddokumentArt = null;
		public static List<EcoDmsDokumentArt> dokumentArten = new List<EcoDmsDokumentArt>();

		/// <summary>
		/// The cache counts as unloaded while it is empty, so with no rows in the table every read
		/// queries the database again.
		/// </summary>
		public static List<EcoDmsDokumentArt> DokumentArten
		{
			get
			{
				if (dokumentArten.Count == 0)
				{
					dokumentArten = DokumentArtenLaden();
				}
				return dokumentArten;
			}
		}

		/// <summary>
		/// Picks the first standard type in name order and caches it; if none is flagged it stays
		/// null and the search repeats on each read.
		/// </summary>
		public static EcoDmsDokumentArt StandarddokumentArt
		{
			get
			{
				if (standarddokumentArt == null)
				{
					foreach (EcoDmsDokumentArt d in DokumentArten)
					{
						if (d != null && d.Standard)
						{
							standarddokumentArt = d;
							break;
						}
					}
				}
				return standarddokumentArt;
			}
		}


		public static void DokumentArtAnlegen(string Bezeichnung)
		{
			try
			{
				WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
				List<EcoDmsDokumentArt> arten = DokumentArten;
				EcoDmsDokumentArt neureArt = new EcoDmsDokumentArt();
				neureArt.Bezeichnung = Bezeichnung;
				neureArt.Save();
				// Fills the cache before saving, then adds the new type to the loaded list.
				arten.Add(neureArt);
				WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.Rollback_OBSOLETE();
				// The underlying error is kept as the inner exception.
				throw new Exception("Fehler beim Anlegen der Dokumentart", ex);
			}
		}

		public static List<EcoDmsDokumentArt> DokumentArtenLaden()
		{

			List<EcoDmsDokumentArt> dokuArten = new List<EcoDmsDokumentArt>();
			using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT * FROM ecodmsdokumentarten ORDER BY aBezeichnung"))
			{
				while (rd.Read())
				{
					EcoDmsDokumentArt dokuArt = new EcoDmsDokumentArt();
					dokuArt.ID = rd.GetInt32("dokArtID");
					dokuArt.Bezeichnung = rd.GetString("aBezeichnung");
					dokuArt.Standard = rd.GetBoolean("bStandard");
					dokuArten.Add(dokuArt);
				}
			}
			return dokuArten;
		}
	}
}
