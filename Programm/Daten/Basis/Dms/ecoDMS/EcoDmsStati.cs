/*
 * Keeps a static, lazily loaded cache of the ecoDMS status rows, sorted by name. The cache also
 * provides two cached default statuses: one picked by the Standard flag and one picked by the name
 * "zu bearbeiten". Creating a status inserts it, may reassign every document to it, and adds it to
 * the cache when the cache is already filled.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDmsStati
	{
		public static EcoDmsStatus standarddokumentStatus;

		public static EcoDmsStatus standarddokumentStatusEcoDms;

		public static List<EcoDmsStatus> dokumentStati = new List<EcoDmsStatus>();

		/// <summary>
		/// Reloads from the database whenever the list is empty, so an empty status table triggers
		/// a query on every access.
		/// </summary>
		public static List<EcoDmsStatus> DokumentStati
		{
			get
			{
				if (EcoDmsStati.dokumentStati.Count == 0)
				{
					EcoDmsStati.dokumentStati = EcoDmsStati.DokumentStatiLaden();
				}
				return EcoDmsStati.dokumentStati;
			}
		}

		/// <summary>
		/// Takes the first status with the Standard flag in name order and caches it. If none is
		/// flagged, the field stays null and the search repeats on each access.
		/// </summary>
		public static EcoDmsStatus StandarddokumentStatus
		{
			get
			{
				if (EcoDmsStati.standarddokumentStatus == null)
				{
					foreach (EcoDmsStatus dokumentStati in EcoDmsStati.DokumentStati)
					{
						if (dokumentStati == null || !dokumentStati.Standard)
						{
							continue;
						}
						EcoDmsStati.standarddokumentStatus = dokumentStati;
						break;
					}
				}
				return EcoDmsStati.standarddokumentStatus;
			}
		}

		public static EcoDmsStatus StandarddokumentStatusEcoDms
		{
			get
			{
				if (EcoDmsStati.standarddokumentStatusEcoDms == null)
				{
					foreach (EcoDmsStatus dokumentStati in EcoDmsStati.DokumentStati)
					{
						// The match ignores case and surrounding spaces, so " Zu Bearbeiten " also
						// matches.
						if (dokumentStati == null || !(dokumentStati.Bezeichnung.ToLower().Trim() == "zu bearbeiten"))
						{
							continue;
						}
						EcoDmsStati.standarddokumentStatusEcoDms = dokumentStati;
						break;
					}
				}
				return EcoDmsStati.standarddokumentStatusEcoDms;
			}
		}

		public EcoDmsStati()
		{
		}

		public static void DokumentStatusAnlegen(string Bezeichnung, int EcoID)
		{
			try
			{
				User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
				EcoDmsStatus ecoDmsStatus = new EcoDmsStatus();
				ecoDmsStatus.ID = EcoID;
				ecoDmsStatus.Bezeichnung = Bezeichnung;
				// Only this exact, case-sensitive name marks the new status as standard.
				ecoDmsStatus.Standard = Bezeichnung == "Zephir";
				ecoDmsStatus.Save();
				User.Current.Datenbankverbindung.Commit_OBSOLETE();
				if (ecoDmsStatus.Standard)
				{
					// Runs after the commit, outside the transaction, and sets every document row
					// to the new standard status.
					User.Current.Datenbankverbindung.nonquery(string.Format("UPDATE ecodmsdokumente SET dokStatusID = {0}", ecoDmsStatus.ID), new Parameter[0]);
				}
				// Added only to the static list. The cached default status fields are not
				// refreshed. If the list was empty and not yet loaded, it stays empty so the next
				// read loads it from the database.
				if (EcoDmsStati.dokumentStati.Count > 0)
				{
					EcoDmsStati.dokumentStati.Add(ecoDmsStatus);
				}
			}
			catch (Exception exception)
			{
				User.Current.Datenbankverbindung.Rollback_OBSOLETE();
				// Wraps the cause in a general exception with a German message, so callers must
				// read InnerException to find the original error.
				throw new Exception("Fehler beim Anlegen des Dokumentstatuses", exception);
			}
		}

		/// <summary>
		/// Searches the cached list linearly and returns null when no status has that ID. The first
		/// call may trigger the lazy load.
		/// </summary>
		public static EcoDmsStatus DokumentStatusLaden(int ID)
		{
			EcoDmsStatus status = null;
			foreach (EcoDmsStatus dokumentStati in EcoDmsStati.DokumentStati)
			{
				if (dokumentStati.ID != ID)
				{
					continue;
				}
				status = dokumentStati;
				break;
			}
			return status;
		}

		public static List<EcoDmsStatus> DokumentStatiLaden()
		{
            List<EcoDmsStatus> ecoDmsStatuses = new List<EcoDmsStatus>();
            // Reads through DbConnection.Current rather than the user's connection. The ORDER BY
            // sets the list order that the default-status properties rely on when they pick the
            // first match.
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT * FROM ecodmsStati ORDER BY aBezeichnung", new Parameter[0]))
			{
				while (dataReaderEx.Read())
				{
					EcoDmsStatus item = new EcoDmsStatus();
					item.ID = dataReaderEx.GetInt32("dokStatusID");
					item.Bezeichnung = dataReaderEx.GetString("aBezeichnung");
					item.Standard = dataReaderEx.GetBoolean("bStandard");
					ecoDmsStatuses.Add(item);
				}
			}
			return ecoDmsStatuses;
		}
	}
}
