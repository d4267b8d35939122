/*
 * Collects static query helpers for production orders. Most of them build a SQL string, run it on
 * DbConnection.Current and map each row into an object, a list, an ID or a status. They share no
 * state beyond that connection and the PPSEinrichtung settings. FindMatBgFapByMatPos searches an
 * in-memory position list instead of the database. FAAutoFertigstellen applies the configured
 * auto-completion strategy to a feedback on an order's last position and asks the user before
 * returning true.
 */
using DatabaseLibrary;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.Druckoptionen;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Tools;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Daten;
using WindowsControlLibrary.Misc;
using System.Windows.Forms;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Summary description for Fertigungsauftrag.
	/// </summary>
	public partial class Fertigungsauftrag: DatabaseLibrary.Base.ILockableDatensatz
	{
		// "Globale Einstellungen,welche auswählen welcher Code ausgeführt wird,beim drücken Strg + S"
		// Datensatz Speichern,gescheitert, nur Positionen zu Speichern
		public static int NICHT_SPEICHERN          = 0;
		// Datensatz Speichern, erfolgreich,Positionen und Rückmeldungen
		public static int POSITIONEN_UND_UA_SPEICHERN = 1;
		// Datensatz Speichern, gescheitert, Fehlermeldung anzeigen NUR bei Positionen zu Speichern
		public static int NUR_POSITIONEN_SPEICHERN = 2;

		#region Statische Methoden

		/// <summary>
		/// Sucht in Liste der zum MatZuordnungsBase-Objekt zugehörige 
		/// Variante
		/// </summary>
		/// <param name="Mp"></param>
		/// <param name="Positionen"></param>
		/// <returns></returns>
		public static FertigungsauftragPosition FindMatBgFapByMatPos(MatZuordnungBase Mp, List<FertigungsauftragPosition> Positionen)
		{
			// Returns the first position in list order that is a non-main material or technology
			// position, has a matching TechPosID and has a matching article variant ID.
			foreach (FertigungsauftragPosition fp in Positionen)
			{
				if ((fp.Typ == FapTyp.Material) ||
					(fp.Typ == FapTyp.Technologie))
				{
					if (fp.IstHauptPosition == false)
					{
						// A TechPosMatZuordnungID of 0 matches any assignment, so unassigned
						// positions can match as long as the TechPosID and variant also match.
						if ((fp.TechPosMatZuordnungID == Mp.MatZuOrdnungID) || (fp.TechPosMatZuordnungID == 0))
						{
							if ((fp.TechPosID == Mp.TechPosID) && (fp.WaWiArtikel.ID == Mp.VariantenID))
							{
								return fp;
							}
						}
					}
				}
			}

			// Throws instead of returning null when nothing matches, and also when the list is
			// empty.
			throw new ApplicationException(Sprachtools.Translate("Es wurde keine Fertigungsauftragposition zu dem übergebenen MatZuordnungsBase - Objekt gefunden!"));
		}

		/// <summary>
		/// Liefert alle bereits erstellten Fertigungsaufträge der angegebenen Original-Technologie als Array zurück.
		/// </summary>
		/// <param name="OriginalTechnologieID"></param>
		public static ArrayList GetErstellteFertigungsaufträge(int OriginalTechnologieID)
		{
			ArrayList RueckgabeArray = new ArrayList();
			DbConnection Conn = DbConnection.Current;
			string Sql = "";
			Sql += "SELECT f.AuftragID, f.fpSollmenge, f.fpSollmengeWE, f.fpZusatzMenge, f.fpZusatzmengeWE, f.aAuftragnummer, f.eArt as Art ";
			Sql += "FROM fertigungsauftrag f ";
			// Restricts the query to orders with status Erstellt that come from the given original
			// technology. Orders in any other status are left out.
			Sql += "WHERE f.eStatus = " + ((int)WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt).ToString() + " and f.OriginaltechnologieID = " + OriginalTechnologieID.ToString();
			using (var ReturnValue = Conn.getResultReaderEx(Sql))
			{
				while (ReturnValue.Read())
				{
					FeAuftragAnzeige Tmp = new FeAuftragAnzeige();
					int ArtID = ReturnValue.GetInt32("Art");
					Tmp.Art = WindowsControlLibrary.Interfaces.FertigungsauftragArt.GetByID(ArtID);
					Tmp.AuftragID = ReturnValue.GetInt32("AuftragID");
					Tmp.AuftragNr = ReturnValue.GetString("aAuftragnummer");
					Tmp.Sollmenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(ReturnValue, "fpSollmenge");
					Tmp.ZusatzMenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(ReturnValue, "fpZusatzmenge");
					// Adds one FeAuftragAnzeige per row, so the result is an empty ArrayList when
					// no order qualifies.
					RueckgabeArray.Add(Tmp);
				}
			}
			return RueckgabeArray;
		}
		/// <summary>
		/// Gibt die vollständige FA-Nr. aus der DB aus.
		/// </summary>
		/// <returns></returns>
		public static string GetFEAVolleNummer(int FaID)
		{
			string Rueckgabe = "";
			string Sql = "SELECT aAuftragNummer,eArt FROM fertigungsauftrag WHERE AuftragID=" + FaID.ToString();

			using (var ReturnValue = DbConnection.Current.getResultReaderEx(Sql))
			{
				if (ReturnValue.Read())
				{
					// Builds the full number as the order type's Kürzel, a space and the stored
					// order number. If no row exists for the ID, the empty string from above is
					// returned.
					Rueckgabe = WindowsControlLibrary.Interfaces.FertigungsauftragArt.GetByID(ReturnValue.GetInt32("eArt")).Kürzel + " " + ReturnValue.GetString("aAuftragNummer");
				}
			}
			return Rueckgabe;
		}
		/// <summary>
		/// Ermittelt aus einer Eingegebenen Fertigungsauftragsnummer die FA-ID
		/// </summary>
		/// <param name="FaNummer"></param>
		/// <returns></returns>
		public static int GetFertigungsauftragID(int FaNummer)
		{
			// Matches the order number column against the decimal text of FaNummer.
			string Sql = "SELECT AuftragID FROM fertigungsauftrag WHERE aAuftragnummer='" + FaNummer.ToString() + "'";

			using (var ReturnValue = DbConnection.Current.getResultReaderEx(Sql))
			{
				if (ReturnValue.Read())
				{
					return ReturnValue.GetInt32("AuftragID");
				}
			}
			// Returns 0 when no order has that number.
			return 0;

		}

		/// <summary>
		/// Gibt Eine Liste mit allen LagerplanungsObjekten zurück, welche zu dem Auftrag gehören
		/// </summary>
		/// <param name="Auftrag"></param>
		/// <param name="Artikel"></param>
		/// <returns></returns>
		public static List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> GetLagerPlanung(Fertigungsauftrag Auftrag, WaWi.Artikel.Artikelstamm.Variante Artikel)
		{
			try
			{
				List<Lagerplanung> PlanList = new List<Lagerplanung>();
				// If either argument is null, the result is an empty list rather than null.
				if (Auftrag != null && Artikel != null)
				{
					string Sql = @"SELECT LagerplanungID 
FROM lagerplanung 
WHERE FertigungsAuftragID = ?
	AND VariantenID = ?;";
					DbParamList Params = new DbParamList();
					Params.Add("FertigungsAuftragID", Auftrag.ID);
					Params.Add("VariantenID", Artikel.VariantenID);

					using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(Sql, Params.ToArray()))
					{
						while (r.Read())
						{
							// Each matching planning row is wrapped by ID in a new Lagerplanung
							// object.
							PlanList.Add(new Lagerplanung(r.GetInt32(0), true));
						}
					}
				}
				return PlanList;
			}
			catch
			{
				// Any exception during the query or object creation yields null, so callers can
				// tell failure (null) apart from no match (empty list).
				return null;
			}
		}
		/// <summary>
		/// Gibt Eine Liste mit allen LagerplanungsObjekten zurück, welche zu dem Artikel gehören
		/// </summary>
		/// <param name="Artikel"></param>
		/// <returns></returns>
		public static List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> GetLagerPlanung(WaWi.Artikel.Artikelstamm.Variante Artikel, LagerBereich Lb, bool NachStartDatumSortieren)
		{
			try
			{
				List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> PlanList = new List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung>();
				if (Artikel != null)
				{
					string Sql;
					if (NachStartDatumSortieren)
					{
						Sql = "SELECT lagerplanungID";
						// Computes a start date for each reservation: the order's start date, else
						// its release date, else its creation date, else the planning's own due
						// date. The LEFT JOIN keeps plannings without a production order, and
						// these fall back to lp.datetermin.
						Sql += " FROM (SELECT IF (fa.dateFaStart IS NULL, IF (fa.dateeingesteuert IS NULL, IF (fa.dateangelegt IS NULL, lp.datetermin, fa.dateangelegt), fa.dateeingesteuert), fa.dateFaStart) AS dateStart, lp.lagerplanungid FROM lagerplanung lp LEFT JOIN Fertigungsauftrag fa ON lp.FertigungsauftragID = fa.AuftragID";
						if (Lb != null)
						{
							// When a storage area is given, the inner join keeps only plannings
							// whose storage place lies in that area. Without it, every area is
							// included.
							Sql += " JOIN lagerplatz lplatz ON lplatz.lagerplatzid=lp.lagerplatzid AND lplatz.lagerbereichID=" + Lb.ID.ToString();
						}
						// Only reservations (LagerplanungsTyp.Reserviert) for the article variant
						// are returned.
						Sql += " WHERE lp.VariantenID=" + Artikel.VariantenID.ToString() + " AND lp.ePlanungstyp=" + LagerplanungsTyp.Reserviert.ID.ToString() + ") AS tabelle";
						// The planning ID breaks ties between equal start dates, so the order of
						// results stays stable.
						Sql += " ORDER BY dateStart ASC, lagerplanungID ASC";
					}
					else
					{
						Sql = "SELECT lp.LagerplanungID FROM Lagerplanung lp";
						if (Lb != null)
						{
							Sql += " JOIN lagerplatz lplatz ON lplatz.lagerplatzid=lp.lagerplatzid AND lplatz.lagerbereichID=" + Lb.ID.ToString();
						}
						// Without start-date sorting, reservations are ordered by their own due
						// date, with the ID as the tiebreaker.
						Sql += " WHERE lp.VariantenID=" + Artikel.VariantenID.ToString() + " AND lp.ePlanungstyp=" + LagerplanungsTyp.Reserviert.ID.ToString() + " ORDER BY lp.dateTermin ASC, lp.LagerplanungID ASC";
					}


					using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(Sql))
					{
						while (r.Read())
						{
							PlanList.Add(Lagerplanung.Load(r.GetInt32(0)));
						}
					}
				}
				return PlanList;
			}
			catch
			{
				// Errors return null, as in the overloads above.
				return null;
			}
		}

		/// <summary>
		/// Gibt Eine Liste mit allen LagerplanungsObjekten zurück, welche zu dem Artikel gehören und in diesem Lager liegen (kann auch null sein)
		/// </summary>
		/// <param name="Artikel"></param>
		/// <returns></returns>
		public static List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> GetLagerPlanung(WaWi.Artikel.Artikelstamm.Variante Artikel, Lager Lager, bool NachStartDatumSortieren)
		{
			try
			{
				List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> PlanList = new List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung>();
				if (Artikel != null)
				{
					string Sql;
					if (NachStartDatumSortieren)
					{
						Sql = "SELECT lagerplanungID";
						Sql += " FROM (SELECT IF (fa.dateFaStart IS NULL, IF (fa.dateeingesteuert IS NULL, IF (fa.dateangelegt IS NULL, lp.datetermin, fa.dateangelegt), fa.dateeingesteuert), fa.dateFaStart) AS dateStart, lp.lagerplanungid FROM lagerplanung lp LEFT JOIN Fertigungsauftrag fa ON lp.FertigungsauftragID = fa.AuftragID";
						if (Lager != null)
						{
							// Filters by warehouse through two joins: storage place → storage area
							// → lagerortid. With no warehouse given, all locations are included.
							Sql += " JOIN lagerplatz lplatz ON lplatz.lagerplatzid=lp.lagerplatzid JOIN lagerbereich lb ON lplatz.lagerbereichID=lb.lagerbereichid AND lb.lagerortid=" + Lager.ID.ToString();
						}
						Sql += " WHERE lp.VariantenID=" + Artikel.VariantenID.ToString() + " AND lp.ePlanungstyp=" + LagerplanungsTyp.Reserviert.ID.ToString() + ") AS tabelle";
						Sql += " ORDER BY dateStart ASC, lagerplanungID ASC";
					}
					else
					{
						Sql = "SELECT lp.LagerplanungID FROM Lagerplanung lp";
						if (Lager != null)
						{
							// Uses the same warehouse join as the sorted branch, so both orderings
							// filter identically.
							Sql += " JOIN lagerplatz lplatz ON lplatz.lagerplatzid=lp.lagerplatzid JOIN lagerbereich lb ON lplatz.lagerbereichID=lb.lagerbereichid AND lb.lagerortid=" + Lager.ID.ToString();
						}
						Sql += " WHERE lp.VariantenID=" + Artikel.VariantenID.ToString() + " AND lp.ePlanungstyp=" + LagerplanungsTyp.Reserviert.ID.ToString() + " ORDER BY lp.dateTermin ASC, lp.LagerplanungID ASC";
					}


					using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(Sql))
					{
						while (r.Read())
						{
							PlanList.Add(Lagerplanung.Load(r.GetInt32(0)));
						}
					}
				}
				return PlanList;
			}
			catch
			{
				// Any exception while building, reading or loading yields null.
				return null;
			}
		}

		/// <summary>
		/// Loads the target and reported quantities of a sub-order attached to a technology
		/// position; for any other position type it returns null.
		/// </summary>
		internal static FASollUndGutmenge GetUASollUndGutmengeDB(FertigungsauftragPosition Fap)
		{
			if (Fap.Typ != FapTyp.Technologie)
				return null;

			// Sub-orders are found through ParentFAPID equal to the position's material assignment
			// ID, or through ParentFAP equal to the position ID. Only their top-level position
			// (oberpositionid IS NULL) supplies the actual and extra-work quantities.
			string Sql = @"SELECT f.AuftragID, f.fpsollmenge, f.fpsollmengewe, fap.fpistmengewe, fap.fpistmenge, fap.fpmehrarbeitwe, fap.fpmehrarbeit from fertigungsauftrag f JOIN fertigungsauftragsposition fap ON fap.auftragid = f.auftragid WHERE fap.oberpositionid IS NULL AND (f.ParentFAPID=" + Fap.TechPosMatZuordnungID.ToString() + " OR f.ParentFAP= " + Fap.ID.ToString() + ")";
			using (var R = DatabaseLibrary.DbConnection.Current.getResultReaderEx(Sql))
			{
				while(R.Read())
				{
					var gM = WE.GetWertEinheit(R, "fpistmenge");
					var mA = WE.GetWertEinheit(R, "fpmehrarbeit");
					var sM = WE.GetWertEinheit(R, "fpsollmenge");
					// Only the first row is used, and Gutmenge is the actual quantity plus extra
					// work. For example, an actual 80 with extra work 5 gives 85. The AuftragID
					// defaults to 0 when it is null.
					return new FASollUndGutmenge() { Gutmenge = gM + mA, Sollmenge = sM, AuftragID = R.GetNullsafeInt("AuftragID", 0) };
				}
			}
			// Returns null when no sub-order row exists.
			return null;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="FaID"></param>
		/// <returns></returns>
		public static int LoadAbsoluteRootID(int FaID)
		{
			// Follows the root chain upward until an order has no different root. For example,
			// with 30→20 and 20→10, where 10's root is 10 itself, the auftragid<>root filter finds
			// no row for 10 and 10 is returned.
			while (FaID != 0)
			{
				string Sql = "SELECT root FROM fertigungsauftrag WHERE auftragid<>root AND auftragid=" + FaID.ToString();
				using (var r = DbConnection.Current.getResultReaderEx(Sql))
				{
					// A missing row, or a root of NULL or 0, ends the walk at the current ID; an
					// input of 0 returns 0 without querying.
					if (r.Read() && r.GetNullsafeInt("root", 0) != 0)
					{
						FaID = r.GetInt32("root");
						continue;
					}
					return FaID;
				}
			}
			return 0;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="AuftragID"></param>
		/// <returns></returns>
		public static WindowsControlLibrary.Interfaces.FertigungsauftragStatus Status_DB(int AuftragID)
		{
			DbConnection Conn = DbConnection.Current;
			string Sql = "SELECT eStatus FROM fertigungsauftrag WHERE AuftragID = " + AuftragID.ToString();
			Object o = Conn.getScalar(Sql);
			// If the scalar is null, as when no order has the ID, the status falls back to
			// Abgeschlossen.
			if (o != null)
				return WindowsControlLibrary.Interfaces.FertigungsauftragStatus.GetByID(Convert.ToInt32(o));

			return WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Abgeschlossen;
		}

		/// <summary>
		/// status des FA anhand der FA-ID aus DB ermitteln
		/// </summary>
		/// <param name="Faid"></param>
		/// <returns></returns>
		public static WindowsControlLibrary.Interfaces.FertigungsauftragStatus StatusAusDB(int Faid)
		{
			string Sql = "SELECT estatus FROM fertigungsauftrag WHERE auftragid = " + Faid.ToString();

			using (var ReturnValue = DbConnection.Current.getResultReaderEx(Sql))
			{
				if (ReturnValue.Read())
				{
					int Statusid = ReturnValue.GetInt32("eStatus");
					return FertigungsauftragStatus.GetByID(Statusid);
				}
			}
			// Unlike Status_DB, this variant returns null when the order does not exist.
			return null;
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="fap"></param>
		/// <returns></returns>
		public static bool FAAutoFertigstellen(FertigungsauftragPosition fap)
		{
			// Auto-completion is considered only for the order's last position and only when the
			// strategy is not NICHT; in every other case the result is false.
			if (fap == fap.Auftrag.LetztePosition && PPSEinrichtung.GetEinrichtung().PPSEinrichtungFertigstellenStrategie != AutoFertistellenStrategie.NICHT)
			{
				// GUTMENGE applies once the actual quantity reaches the target good quantity. If
				// the user confirms, the method falls through to return true.
				if (PPSEinrichtung.GetEinrichtung().PPSEinrichtungFertigstellenStrategie == AutoFertistellenStrategie.GUTMENGE && fap.IstMenge >= fap.SollGutmenge)
				{
					if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Durch diese Rückmeldung wird die Gutmenge des Fertigungsauftrags erreicht.\nMöchten Sie den Fertigungsauftrag abschließen?"),
																  Sprachtools.S_Frage,
																  MessageBoxButtons.YesNo,
																  MessageBoxIcon.Question)
						 != DialogResult.Yes)
					{
						return false;
					}

				}
				else if (PPSEinrichtung.GetEinrichtung().PPSEinrichtungFertigstellenStrategie == AutoFertistellenStrategie.GESAMT_GUTMENGE && fap.IstMenge >= fap.SollGutmenge && fap.IstMenge + fap.IstAusschuss >= fap.SollGesamtmenge)
				{
					// GESAMT_GUTMENGE also requires actual plus scrap to reach the total target.
					// For example, a good target of 100 and a total target of 110 with actual 100
					// and scrap 10 gives 110 ≥ 110, so the user is asked.
					if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Durch diese Rückmeldung wird der Fertigungsauftrag automatisch fertiggestellt.\nMöchten Sie den Fertigungsauftrag wirklich abschließen?"),
																  Sprachtools.S_Frage,
																  MessageBoxButtons.YesNo,
																  MessageBoxIcon.Question)
						 != DialogResult.Yes)
					{
						return false;
					}
				}
				else if (PPSEinrichtung.GetEinrichtung().PPSEinrichtungFertigstellenStrategie == AutoFertistellenStrategie.SOLLMENGE && (fap.IstMenge + fap.IstAusschuss >= fap.Auftrag.Sollmenge))
				{
					// SOLLMENGE compares actual plus scrap with the order's target quantity and
					// returns the user's answer directly. When the order has an extra quantity
					// above 0, the prompt also offers to continue up to it.
					return Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Durch diese Rückmeldung wird die Sollmenge des Fertigungsauftrags erreicht.\nMöchten Sie den Fertigungsauftrag abschließen {0}?", new object[] { (fap.Auftrag.Zusatzmenge.Wert > 0) ? Sprachtools.Translate("oder bis zur Zusatzmenge weiterführen") : "" }),
						   Sprachtools.S_Frage,
						   MessageBoxButtons.YesNo,
						   MessageBoxIcon.Question)
						  == DialogResult.Yes;
				}
				else
				{
					// Reached when the configured strategy's threshold is not met, so that
					// strategy does not complete the order.
					return false;
				}
			}
			else
			{
				return false;
			}
			// Reached only after a Yes under GUTMENGE or GESAMT_GUTMENGE.
			return true;
		}
		#endregion
	}
}
