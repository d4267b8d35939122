using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Daten;
using DatabaseLibrary;
using Microsoft.Data.SqlClient;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.WaWiEinrichtung;

namespace WaWi.ImportExport.Kardex
{
	/// <summary>
	/// Bestandsabgleich mit dem Kardex-Lagersystem: liest den Bestand je Artikelnummer aus der Kardex-Datenbank (MS SQL,
	/// Verbindung aus der MsSQLEinrichtung) und bucht den Unterschied zum Bestand des Mandanten auf dem Kardex-Lagerplatz
	/// der Einrichtung ein bzw. aus. Jeder Lauf steht mit Start, Ende, Anzahl, Status und Meldung in mydatabestandsabgleichlog.
	/// Der Abgleich läuft im Konstruktor; Fehler stehen in MeldungenAbgleich und werden nicht weitergeworfen.
	/// </summary>
	public class KardexAbgleich
	{
		private const int STATUS_LÄUFT = 0, STATUS_BEENDET = 1, STATUS_ABGEBROCHEN = 2;

		private readonly StringBuilder meldungenAbgleich = new StringBuilder();

		/// <summary>
		/// Die Meldungen des Abgleichs (je Zeile eine)
		/// </summary>
		public StringBuilder MeldungenAbgleich
		{
			get { return meldungenAbgleich; }
		}

		/// <summary>
		/// Führt den Abgleich aus.
		/// </summary>
		/// <param name="ErsterDurchlauf">Erster Abgleich nach dem Start: Läufe, die noch offen im Protokoll stehen, wurden unterbrochen und werden als abgebrochen vermerkt.</param>
		public KardexAbgleich(IProgressDialog Fortschritt, User User, KardexAbgleichsart Abgleichsart, bool ErsterDurchlauf)
		{
			DatabaseLibrary.DbConnection dbConn = User.Datenbankverbindung;
			MsSQLEinrichtung einrichtung = new MsSQLEinrichtung(User);
			if (!einrichtung.Vollständig)
			{
				meldungenAbgleich.AppendLine(Sprachtools.Translate("Die Kardex-Einrichtung ist nicht vollständig."));
				return;
			}

			if (ErsterDurchlauf)
				dbConn.nonquery("UPDATE mydatabestandsabgleichlog SET ZeitpunktEnde=ZeitpunktStart, eStatus=? WHERE UserID=? AND ZeitpunktEnde IS NULL",
					new Parameter("s", STATUS_ABGEBROCHEN), new Parameter("u", User.ID));

			int loggingID = dbConn.InsertValues_ID("mydatabestandsabgleichlog",
				new Parameter("ZeitpunktStart", DateTime.Now),
				new Parameter("UserID", User.ID),
				new Parameter("etyp", (int)Abgleichsart),
				new Parameter("AnzahlDatensaetze", 0),
				new Parameter("eStatus", STATUS_LÄUFT));

			int anzahl = 0;
			int status = STATUS_BEENDET;
			try
			{
				LagerPlatz lagerplatz = einrichtung.Lagerplatz;
				Dictionary<string, decimal> kardexBestand = KardexBestandLaden(einrichtung, Fortschritt);

				// Artikel, die der Mandant auf dem Kardex-Platz führt und die Kardex nicht mehr meldet, haben dort keinen Bestand.
				using (IDataReaderEx erg = dbConn.getResultReaderEx("SELECT DISTINCT v.aArtikelNummer FROM lagervariante lv JOIN varianten v ON v.VariantenID=lv.VariantenID" +
					" WHERE lv.LagerplatzID=? AND lv.fpBestand<>0", new Parameter("lp", lagerplatz.ID)))
					while (erg.Read())
						if (!kardexBestand.ContainsKey(erg.GetString(0)))
							kardexBestand.Add(erg.GetString(0), 0);

				Bewegungsobjekt bewegung = new Bewegungsobjekt(Lagerverwaltung.ZielbelegtypKardex, loggingID.ToString(), loggingID, 0, Bewegungsbereich.Import);
				Lagerhaltungsstrategien lhs = WaWiEinrichtung.GetEinrichtung().Lagerhaltungsstrategie;
				using IProgressIncrement schritt = Fortschritt.UseIncrement(kardexBestand.Count, Sprachtools.Translate("Artikel"), Sprachtools.Translate("Bestandsabgleich Kardex"));
				foreach (KeyValuePair<string, decimal> artikel in kardexBestand)
				{
					if (Fortschritt.HasAborted)
					{
						status = STATUS_ABGEBROCHEN;
						meldungenAbgleich.AppendLine(Sprachtools.Translate("Der Abgleich wurde abgebrochen."));
						break;
					}
					schritt.SetIncrementValue(anzahl, artikel.Key);
					Variante variante = Variante.TryLoad(artikel.Key);
					if (variante == null)
					{
						meldungenAbgleich.AppendLine(Sprachtools.Translate("Der Artikel '{0}' aus Kardex existiert nicht.", artikel.Key));
						continue;
					}
					decimal differenz = artikel.Value - Lagerverwaltung.Bestand(variante, lagerplatz);
					if (differenz > 0)
						Lagerverwaltung.Ein_lagern(variante, lagerplatz, null, PositionsTyp.Unbekannt, null, bewegung, differenz, null,
							Option.Normal, LEOTyp.Bestand, false, false, null, lhs);
					else if (differenz < 0)
						Lagerverwaltung.Auslagern_Inv2(variante, lagerplatz, lhs, -differenz, bewegung);
					else
						continue;
					anzahl++;
					meldungenAbgleich.AppendLine(Sprachtools.Translate("{0}: Bestand um {1} auf {2} geändert.", artikel.Key, differenz, artikel.Value));
				}
				meldungenAbgleich.AppendLine(Sprachtools.Translate("Kardex-Abgleich: {0} Artikel gebucht.", anzahl));
			}
			catch (Exception ex)
			{
				status = STATUS_ABGEBROCHEN;
				meldungenAbgleich.AppendLine(Sprachtools.Translate("Fehler beim Kardex-Abgleich: {0}", ex.Message));
			}

			dbConn.nonquery("UPDATE mydatabestandsabgleichlog SET ZeitpunktEnde=?, AnzahlDatensaetze=?, eStatus=?, AMeldung=? WHERE LoggingID=?",
				new Parameter("e", DateTime.Now), new Parameter("a", anzahl), new Parameter("s", status),
				new Parameter("m", meldungenAbgleich.ToString()), new Parameter("id", loggingID));
		}

		/// <summary>
		/// Liest den Bestand je Artikelnummer aus der Kardex-Datenbank.
		/// </summary>
		private static Dictionary<string, decimal> KardexBestandLaden(MsSQLEinrichtung Einrichtung, IProgressDialog Fortschritt)
		{
			DbConnectionStringBuilder verbindung = new DbConnectionStringBuilder();
			verbindung["Data Source"] = Einrichtung.ServerIP;
			verbindung["Initial Catalog"] = Einrichtung.Datenbank;
			if (Einrichtung.WindowsAnmeldung)
				verbindung["Integrated Security"] = true;
			else
			{
				verbindung["User ID"] = Einrichtung.Benutzer;
				verbindung["Password"] = Einrichtung.Passwort;
			}

			Dictionary<string, decimal> bestand = new Dictionary<string, decimal>();
			using (Fortschritt.UseIndefinit(Sprachtools.Translate("Bestand aus Kardex lesen")))
			using (SqlConnection kardex = new SqlConnection(verbindung.ConnectionString))
			{
				kardex.Open();
				using (SqlCommand befehl = new SqlCommand("SELECT Artikelnummer, SUM(Menge) AS Menge FROM Artikelbestand GROUP BY Artikelnummer", kardex))
				using (DbDataReader erg = befehl.ExecuteReader())
					while (erg.Read())
						bestand.Add(erg.GetString(0), erg.GetDecimal(1));
			}
			return bestand;
		}
	}
}
