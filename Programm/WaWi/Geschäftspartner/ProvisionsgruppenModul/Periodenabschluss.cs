/*
 * Closes a commission period for one or more representatives. Start stores the period, then
 * Abschluss goes through the ID list and loads each Vertreter. For each one it marks every
 * provision and document as booked and closed, stamps the provisions with the period's ID, and
 * saves the representative's totals. The period must be given to Start first, because every
 * provision reads pbp.ID. Once all IDs are processed, a dialog for the period name is shown.
 */
using System;
using System.Collections;
using Daten.Wawi;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	public class Periodenabschluss
	{
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private DatabaseLibrary.DbConnection dbConn;
		private Vertreter vertreter;
		private ProvisionBerechnungPeriode pbp;

		/// <summary>
		/// Entries are enumerated as strings and parsed with int.Parse in Abschluss, so each one
		/// must be a numeric string.
		/// </summary>
		private IList IDs;
		private int vertreterID;

		public Periodenabschluss(WindowsControlLibrary.Benutzerverwaltung.User User, int VertreterID)
		{
			this.user = User;
			this.dbConn = User.Datenbankverbindung;
			this.vertreterID = VertreterID;
			this.vertreter = new Vertreter(User, vertreterID);
			// Wraps the single ID in a one-element string list so both constructors feed the same
			// loop in Abschluss.
			this.IDs = new ArrayList(new string[] { VertreterID.ToString() });
		}
		public Periodenabschluss(WindowsControlLibrary.Benutzerverwaltung.User User, IList IDs)
		{
			this.user = User;
			this.dbConn = User.Datenbankverbindung;
			this.IDs = IDs;
		}
		private void Abschluss()
		{
			try
			{
				foreach(string ID in IDs)
				{
					vertreter = new Vertreter(this.user, int.Parse(ID));
					foreach(VertreterProvision eines in this.vertreter.Vertreterprovisionen)
					{
						// The three per-basis values are reset to zero, and each provision amount
						// is added to both booked and total provision; provisions of 10 and 15
						// raise both totals by 25.
						vertreter.ProvisionAufUmsatz=0;
						vertreter.ProvisionAufRohgewinn=0;
						vertreter.ProvisionAufMarge=0;
						vertreter.Gebuchteprovision += eines.Provision;
						vertreter.Gesamtprovision += eines.Provision;
						eines.Verbucht = true;
						eines.Save_verbucht();
						eines.Abgeschlossen = true;
						eines.ProvisionberechnungperiodeID = this.pbp.ID;
						eines.Save_Abschluss();
					}

					foreach(VertreterBelege eines in this.vertreter.Vertreterbelege)
					{
						eines.Verbucht = true;
						eines.Save_Verbucht();
						eines.Abgeschlossen = true;
						eines.Save_Abschluss();
						// Also flags the originating purchase document, found by UrsprBelegID, as
						// settled for the representative.
						Belege_als_zugeordnet_setzen(eines.UrsprBelegID);
					}
					this.vertreter.Save_Provision();
				}
				VerweisManager.Instanz.ShowPeriodenNameDialog(pbp);
			}
			catch(ApplicationException err)
			{
				throw err;
			}
		}
		public void Belege_als_zugeordnet_setzen(int BelegID)
		{
			try
			{
				// Only the bVertreterAbgerechnet column of the Einkaufbeleg row with this BelegID
				// is changed.
				this.dbConn.UpdateValues("Einkaufbeleg", "BelegID="+BelegID.ToString(),
					new DatabaseLibrary.Parameter("bVertreterAbgerechnet", true));
			}
			catch(Exception err)
			{
				throw err;
			}
		}
		/// <summary>
		/// Methode die den Abschluss ausführt
		/// </summary>
		public void Start(ProvisionBerechnungPeriode PBB)
		{
			try
			{
				// pbp must be set before Abschluss runs, since Abschluss reads its ID for every
				// provision.
				this.pbp = PBB;
				this.Abschluss();
			}
			catch(ApplicationException err)
			{
				throw err;
			}
		}
	}
}
