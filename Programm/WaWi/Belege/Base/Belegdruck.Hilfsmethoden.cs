/*
 * Helper methods for printing business documents, split into four groups. The first group formats
 * values for the printout: dates or calendar weeks, phone numbers, delivery-address text and
 * deadline labels. The second looks up related order, invoice and offer numbers, either through
 * the positions or by querying purchase, discount and production tables on dbConn. The third
 * copies the DruckBeleg table of a DataSet into the druckbeleg table under a fresh session ID;
 * those rows are deleted again when the preview form closes, which also records whether printing
 * succeeded and raises Closed. Static entry points print a document or list, render a form to a
 * PDF stream, save it or export it as ZUGFeRD, and two regex helpers read and replace
 * comma-decimal numbers in text.
 */
using Daten;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportAppServer;
using CrystalDecisions.Shared;
using Daten.Basis.Dms;
using Daten.Mgmt.Projekt;
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using FiBuModul.Base;
using FormularModul;
using FormularModul.CRXI_R2;
using Stammdaten;
using Stammdaten.Länder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WaWi.Artikel;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Rabatte;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Zugferd;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.PDFA;

namespace WaWi.Belege.Base
{
    public partial class Belegdruck
	{
		/// <summary>
		/// Returns an empty string for a missing date. With InKW set, the week number uses the
		/// first-four-day rule with Monday as first day. The year part is always Datum.Value.Year,
		/// so a date whose week belongs to the neighbouring year still prints its own calendar
		/// year. Otherwise the date is printed in the current culture's short date format.
		/// </summary>
		public string GetDatumsString(DateTime? Datum, bool InKW)
		{
			if (!Datum.HasValue) return "";
			if (InKW)
			{
				int Woche = cal.GetWeekOfYear(Datum.Value, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
				return String.Format("{0} {1}/{2}", KwString, Woche, Datum.Value.Year);
			}
			else
			{
				return Datum.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Liefert die ID der Vorgängerposition.
		/// </summary>
		public int GetHauptBelegID(IArtikelPosition Apos)
		{
			// Only the first out value is used. Callers such as GetHauptBelegBelegnummer2 treat 0
			// as "no predecessor position".
			Apos.GetVorgängerPositionID(out int VorgID, out int _);
			return VorgID;
		}

		/// <summary>
		/// Collects the distinct numbers of the orders (BelegTyp.Bestellung) that the positions are
		/// linked to. The HashSet removes repeats, so positions from orders 100, 100 and 101 yield
		/// {100, 101}. Linked documents of other types are skipped, and the result is empty when
		/// nothing matches.
		/// </summary>
		public ICollection<long> GetBelegAuftragsnummern(IBeleg Beleg)
		{
			ISet<long> aufanr = new HashSet<long>();
			// Positions without an order position, or whose order position has no document, are
			// left out.
			IEnumerable<IArtikelPosition> apos_mit_ab = Beleg.ArtikelPositionen.Where(pos => pos.BestellungsPosition?.Beleg != null);
			foreach (IArtikelPosition pos in apos_mit_ab)
			{
				IBeleg beleg = pos.BestellungsPosition.Beleg;
				if (beleg.BelegTyp == BelegTyp.Bestellung)
				{
					aufanr.Add(beleg.BelegNummer);
				}
			}
			return aufanr;
		}

		public ICollection<long> GetBelegRechnungsnummern(IBeleg Beleg)
		{
			ISet<long> belegNrs = new HashSet<long>();
			// For outgoing invoices the empty set is returned without examining any positions.
			if (Beleg.BelegTyp == BelegTyp.Ausgangsrechnung) return belegNrs;

			foreach (IArtikelPosition APos in Beleg.ArtikelPositionen)
			{
				// Two lookups are chained per position: first the purchase position for the order
				// position, then the supplier invoice that follows it. A -1 at either step means
				// that position contributes nothing.
				long eapId = GetEinkaufArtikelPositionID(APos);
				if (eapId != -1)
				{
					long belegNr = GetRechnungsnummerFromEAPID(eapId, APos);
					if (belegNr != -1)
					{
						// Rechnung des Lieferanten gefunden
						belegNrs.Add(belegNr);
					}
				}
			}
			return belegNrs;
		}

		public string GetHauptBelegBelegnummer2(IArtikelPosition Apos)
		{
			object SR = null;
			int HBID = GetHauptBelegID(Apos);
			if (HBID != 0)
			{
				// Reads belegnummer2 from the purchase document of type Vertrag, Angebot or
				// Preisanfrage that holds the predecessor position. No query runs when the
				// position ID is 0.
				SR = dbConn.getScalar("SELECT b.belegnummer2 " +
									 "FROM einkaufbeleg b " +
									 "JOIN bestellungartikelpositionen p ON p.BestellungID=b.BelegID " +
									 "AND p.BestellungartikelpositionenID=" + HBID.ToString() + " " +
									 "WHERE b.BelegTyp IN(" + ((int)BelegTyp.Vertrag).ToString() + "," +
									 ((int)BelegTyp.Angebot).ToString() + "," +
									 ((int)BelegTyp.Preisanfrage).ToString() + ")");
			}
			// No row and an all-blank value both give null; any other value is returned trimmed.
			if (SR == null) return null;
			string R = SR.ToString().Trim();
			return R == "" ? null : R;
		}

		/// <summary>
		/// Gibt die ID der dazugehörigen Einkaufartikelposition zurück oder -1 wenn diese nicht gefunden wurde.
		/// </summary>
		public long GetEinkaufArtikelPositionID(IArtikelPosition APos)
		{
			int APosID = APos.BestellungsPositionID;
			// A BestellungsPositionID of 0 means there is no order position, so -1 is returned
			// without querying.
			if (APosID == 0) return -1;
			object res = dbConn.getScalar("SELECT bap.EinkaufArtikelPositionenID " +
				"FROM einkaufartikelpositionen bap " +
				"JOIN einkaufbeleg eb ON bap.BelegID=eb.BelegID " +
				$"WHERE bap.BestellungartikelPositionenID={APosID} " +
				$"AND eb.BelegTyp={(int)BelegTyp.Bestellung}");

			// A missing row or a NULL column maps to -1. Any other value is parsed through its
			// string form, so the database numeric type does not matter.
			if (res is not null and not DBNull)
			{
				return Int64.Parse(res.ToString());
			}
			return -1;
		}

		public ICollection<int> GetEinkaufArtikelPositionIDs(IEnumerable<IArtikelPosition> APositionen)
		{
			// This is the batch form of GetEinkaufArtikelPositionID and needs only one query. The
			// HashSet removes repeated IDs before they are joined into the IN list.
			ISet<int> apos_ids = new HashSet<int>(APositionen.Select(aPos => aPos.BestellungsPositionID));
			// An empty input returns an empty list without sending a query with an empty IN
			// clause.
			if (apos_ids.Count() <= 0)
			{
				return new List<int>();
			}
			List<int> eapIDs = dbConn.getSingleColumn_Int32("SELECT bap.EinkaufArtikelPositionenID " +
					"FROM einkaufartikelpositionen bap " +
					"JOIN einkaufbeleg eb ON bap.BelegID=eb.BelegID " +
					"WHERE bap.BestellungartikelPositionenID IN (" +
					string.Join(",", apos_ids) + ") " +
					$"AND eb.BelegTyp={(int)BelegTyp.Bestellung}");
			// A null result from getSingleColumn_Int32 is turned into an empty list, so callers
			// never receive null.
			if (eapIDs == null)
			{
				return new List<int>();
			}
			return eapIDs;
		}

		/// <summary>
		/// Gibt die Angebotsnummer eines Materialeinkaufs bzw. Freundmaterialeinkaufs zurücück
		/// </summary>
		private string GetKAAngebotNummer(IArtikelPosition apos)
		{
			// Only supplier-article positions that carry a Lieferantenartikel can have a material
			// offer number; every other position gets null.
			if (apos.PositionsTyp != PositionsTyp.Lieferantenartikel || apos.Lieferantenartikel == null)
			{
				return null;
			}
			try
			{
				string AngebNr = null;
				string sql = "SELECT r.fpAbMenge, r.aAngebotNummer FROM varianten v " +
					"LEFT JOIN rabatte r ON r.VariantenID=v.VariantenID " +
					$"WHERE v.VariantenID={apos.Lieferantenartikel.VariantenID}";
				if (apos.Lieferantenartikel != null)
				{

					sql += $" AND r.LieferantID={apos.Lieferantenartikel.LieferantenID}";
				}
				else if (apos.Kundenartikel != null)
				{
					sql += $" AND r.KundenID={apos.Kundenartikel.KundenID}";
				}
				// Discount rows tied to a MatEigenleistung are excluded.
				sql += " AND r.MatEigenleistungID IS NULL";
				IList[] rows = dbConn.getmore(sql);
				// Every row is visited, and the last row in the returned order whose minimum
				// quantity fpAbMenge is at most the position quantity wins. Example: tiers 1, 10
				// and 50 with Menge 20 returned in that order give the offer number of the tier
				// for 10.
				foreach (IList row in rows)
				{
					if ((decimal)row[0] <= apos.Menge)
					{
						AngebNr = row[1].ToString();
					}
				}
				if (AngebNr != null)
					return AngebNr;
				else
					return null;
			}
			catch
			{
				// Any exception during the query or the row conversion yields null rather than
				// stopping the print.
				return null;
			}
		}

		private string GetFAAngebotNummer(IArtikelPosition apos)
		{
			try
			{
				Rabatt Rab = new Rabatt();
				// The path runs from the external-service ID through the production order position
				// to its technology position, then to that position's supplier price tiers. A
				// non-positive ID returns null at once.
				int flid = apos.ConstraintFremdleistungID();
				if (flid <= 0) return null;
				int techPosID = DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT fp.TechPosID FROM fremdleistung f " +
					"LEFT JOIN fertigungsauftragsposition fp ON fp.PositionID=f.FAPID WHERE f.FLID={0}", flid)), 0);
				if (techPosID > 0)
				{
					// Picks the first tier that has an offer number, a quantity no higher than the
					// position quantity, and a supplier number equal to this document's
					// Lieferantennummer.
					RabattCollection rabcol = RabattCollection.EinkaufArtikelStaffelpreiseNachTechpos(techPosID, apos.Menge, MengenBezug.PPS, true);
					foreach (Rabatt TempRab in rabcol.Rabatte)
					{
						if (!String.IsNullOrEmpty(TempRab.AngebotNr) && TempRab.Menge <= apos.Menge && TempRab.Lieferant.Nummer == beleg.Lieferantennummer)
						{
							Rab = TempRab;
							break;
						}
					}
				}
				if (Rab != null)
					return Rab.AngebotNr;
				else
					return null;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Gibt die Rechnungsnummer zurück oder -1 wenn diese nicht gefunden wurde.
		/// </summary>
		public long GetRechnungsnummerFromEAPID(long eapID, IArtikelPosition aPos)
		{
			int APosID = aPos.BestellungsPositionID;
			// Both a missing order position and the -1 "not found" value from
			// GetEinkaufArtikelPositionID short-circuit to -1.
			if (APosID == 0 || eapID == -1) return -1;
			// Looks for an incoming-invoice position that refers to the same order position and
			// names eapID as its predecessor; its document number is the supplier's invoice
			// number.
			object res = dbConn.getScalar("SELECT eb.BelegNummer FROM einkaufartikelpositionen eap " +
									"JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID " +
									$"WHERE eap.BestellungartikelPositionenID={APosID} " +
									$"AND eap.VorgaengerPositionID={eapID} " +
									$"AND eb.BelegTyp={(int)BelegTyp.Eingangsrechnung}");

			if (res is not null and not DBNull)
			{
				return Int64.Parse(res.ToString());
			}
			return -1;
		}

		/// <summary>
		/// Gibt die formatierte Telefonnummer zurück.
		/// Format: +Landesvorwahl Vorwahl / Nummer
		/// </summary>
		private string GetTelefonnummer(WindowsControlLibrary.AnschriftControls.Anschrift Anschrift, string Vorwahl, string Nummer)
		{
			// A null or blank number yields an empty string regardless of the area code.
			if (Nummer != null) Nummer = Nummer.Trim();
			if (String.IsNullOrEmpty(Nummer))
				return "";

			// Separators become spaces, and '-' is replaced only in the area code. Example:
			// Vorwahl "0711/", Nummer "12.34" and a country code "49" give "+49 711 / 12 34".
			Vorwahl = (Vorwahl ?? "").Replace('/', ' ').Replace('-', ' ').Replace('.', ' ').Trim();
			Nummer = Nummer.Replace('/', ' ').Replace('.', ' ').Trim();
			if (Vorwahl == "")
			{
				return Nummer;
			}

			// An area code that already starts with "+" or "00" is treated as international and
			// kept unchanged.
			if (Vorwahl.StartsWith("+") || Vorwahl.StartsWith("00"))
			{
				return Vorwahl + " / " + Nummer;
			}
			else
			{
				Land Land = new Land(Anschrift.LandID);
				// The country code comes from the address's country. Leading zeros are stripped
				// from both the country code and the area code before they are joined.
				return "+" + Land.Vorwahl.TrimStart('0') + " " + Vorwahl.TrimStart('0') + " / " + Nummer;
			}
		}

		/// <summary>
		/// Liefert die Anschrift einer Lieferanschrift.
		/// </summary>
		private string LieferanschriftString(Lieferanschrift La)
		{
			// When separaterAnsprechpartner is set, an empty contact name is passed, so the
			// contact does not appear inside the address block.
			return La.Anschrift.Formatierte_Komplettanschrift(
				La.Bezeichnung,
				La.Bezeichnung2,
				La.Bezeichnung3,
				separaterAnsprechpartner ? "" : La.AnsprechpartnerName);
		}


		/// <summary>
		/// Prüft ob in den ArtikelPositionen unterschiedliche Lieferanschriften enthalten sind und
		/// setzt ggf. lieferanschriftbelegkopf, lieferanschriftdrucken, mehrerelieferanschriftenvorhanden
		/// </summary>
		private void LieferanschriftenVergleichen()
		{
			// Auf unterschiedliche Lieferanschriften prüfen (für <Anschrift_alt.Anschriftdetails>)
			lieferanschriftbelegkopf = null;
			// The first non-null delivery address becomes lieferanschriftbelegkopf. Any later
			// address for which IstGleich returns false sets mehrereLieferanschriftenvorhanden.
			// This method only ever sets the two flags to true and never clears them.
			foreach (IArtikelPosition Apos in beleg.ArtikelPositionen)
			{
				if ((!lieferanschriftdrucken) && (Apos.ArtikelDruckAnsicht & ArtikelDruckAnsicht.Lieferanschrift) != 0)
					lieferanschriftdrucken = true;
				// Auf unterschiedliche Lieferanschriften prüfen (für <Anschrift_alt.Anschriftdetails>)
				if (lieferanschriftbelegkopf == null && Apos.Lieferanschrift != null)
				{
					lieferanschriftbelegkopf = Apos.Lieferanschrift;
				}
				else if (lieferanschriftbelegkopf != null && Apos.Lieferanschrift != null && !Apos.Lieferanschrift.IstGleich(lieferanschriftbelegkopf))
				{
					mehrereLieferanschriftenvorhanden = true;
				}
			}


		}


		/// <summary>
		/// Liefert "Liefertermin:" bzw. "Leistungsdatum:" abhängig von
		/// beleg.EinlagerungErzeugen bzw. Apos.PositionsTyp
		/// bzw. BelegTyp zurück
		/// </summary>
		private string LieferfristLabel(BelegTyp BelegTyp, IArtikelPosition Apos = null)
		{
			// Stock-in and stock-out positions get their own labels. Any other position skips the
			// "Fällig:" block and goes straight to the document-type switch. Example: an
			// Ausgangsrechnung without a position gives "Fällig: ", while with an ordinary
			// position it gives "Leistungsdatum: ".
			if (Apos != null)
			{
				if (Apos.Positionstyp == PositionsTyp.Einlagern)
					return Sprachtools.Translate("Anliefertermin: ");
				else if (Apos.Positionstyp == PositionsTyp.Auslagern)
					return Sprachtools.Translate("Erwarteter Eingang: ");
			}
			else
			{
				switch (BelegTyp)
				{
					case BelegTyp.Ausgangsrechnung:
					case BelegTyp.Eingangsrechnung:
					case BelegTyp.Versand_oder_AV_AF:
					case BelegTyp.Abschlagsrechnung:
					case BelegTyp.Schlussrechnung:
					case BelegTyp.KorrekturRechnung:
						return Sprachtools.Translate("Fällig: ");
				}
			}
			switch (BelegTyp)
			{
				case BelegTyp.Angebot:
					return Sprachtools.Translate("Angebot gültig bis: ");
				case BelegTyp.Bestellung:
					return Sprachtools.Translate("Voraussichtlicher Liefertermin: ");
				case BelegTyp.Ausgangsrechnung:
				case BelegTyp.Eingangsrechnung:
				case BelegTyp.Versand_oder_AV_AF:
				case BelegTyp.Abschlagsrechnung:
				case BelegTyp.Schlussrechnung:
				case BelegTyp.KorrekturRechnung:
					return Sprachtools.Translate("Leistungsdatum: ");
				case BelegTyp.Preisanfrage:
					return Sprachtools.Translate("Gewünschter Liefertermin: ");
				case BelegTyp.Vertrag:
					return Sprachtools.Translate("Preise gültig bis: ");
				case BelegTyp.Einlagerung:
					return Sprachtools.Translate("Anliefertermin: ");
				case BelegTyp.Einkauf:
					// This label depends on the beleg field, not on the BelegTyp parameter.
					return beleg.EinlagerungErzeugen ? Sprachtools.Translate("Einlagern bis: ") : Sprachtools.Translate("Liefertermin: ");
				default:
					return Sprachtools.Translate("Liefertermin: ");
			}
		}

		/// <summary>
		/// PRoc zum Erstellen und füllen einer neuen Datatable (druckbeleg)
		/// </summary>
		/// <param name="Ds">DatasetReference</param>
		/// <returns>Session ID</returns>
		private int TempDruckBelegErstellen(DataSet Ds, IBeleg Beleg)
		{

			bool lok = false;
			try
			{
				// Every call draws a new session ID from the sequencer. Each inserted row is
				// tagged with it, and previewForm_FormClosed later deletes druckbeleg rows by
				// DruckBelegSessionID.
				int sessionID = Sequencer.GetNextValue_Int32(dbConn, Sequencer.S_WaWi_DruckBelegSessionID);
				// The WHERE FALSE query returns no rows and is used only to learn which columns
				// druckbeleg has. DataSet columns without a matching field are skipped.
				ZephirDataTable zt = new ZephirDataTable(dbConn, "SELECT * FROM druckbeleg WHERE FALSE");
				DataTable Instable = Ds.Tables["DruckBeleg"];
				DataColumnCollection cc = Instable.Columns;
				ParameterArray p = new ParameterArray();
				p.Add(new Parameter("DruckBelegSessionID", sessionID));
				p.Add(new Parameter("UserID", User.Current.UserID));
				ParameterArray p_Static = p;
				ParameterArray p1 = new ParameterArray();
				foreach (DataRow row in Instable.Rows)
				{
					for (int i = 0; i < cc.Count; i++)
					{
						if (zt.HasField(cc[i].ColumnName))
						{
							if (cc[i].ColumnName == "DruckBelegSessionID")
							{
								// The DruckBelegSessionID column is written into the in-memory row
								// instead of being passed as a parameter, so the session value is
								// not added twice.
								row[cc[i]] = sessionID;
							}
							else if (zt.HasField(cc[i].ColumnName))
							{
								p1.Add(new Parameter(cc[i].ColumnName, row[cc[i]]));
							}
						}
					}
					// Session ID and user ID are appended to each row's parameters. Clearing p1
					// after each insert keeps values from piling up across rows.
					p1.AddRange(p_Static);
					dbConn.InsertValues("druckbeleg", p1.ToArray());
					p1.Clear();
				}
				return sessionID;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (lok)
				{
					dbConn.UnlockTables();
				}
			}
		}

		private bool LieferfristCheck()
		{
			// Returns true when one common deadline can stand for all positions. Comparing
			// neighbours is enough because equality carries over: dates A, A, B fail at the second
			// pair. With fewer than two positions the result is true.
			if (beleg.ArtikelPositionen.Count > 1)
			{
				for (int i = 0; i < beleg.ArtikelPositionen.Count - 1; i++)
				{
					if ((beleg.ArtikelPositionen[i].FälligkeitsDatum != beleg.ArtikelPositionen[i + 1].FälligkeitsDatum &&
						(beleg.BelegTyp == BelegTyp.Angebot || beleg.BelegTyp == BelegTyp.Vertrag)) ||
						(beleg.ArtikelPositionen[i].FälligkeitsDatumBestätigt != beleg.ArtikelPositionen[i + 1].FälligkeitsDatumBestätigt &&
						beleg.FälligkeitsDatumBestätigt != null && (beleg.BelegTyp == BelegTyp.Bestellung || beleg.BelegTyp == BelegTyp.Preisanfrage) &&
						beleg.DefaultArtikelDruckAnsicht.IsFlagSet(ArtikelDruckAnsicht.Fälligkeitsdatum2)))
					{
						return false;
					}
				}
			}
			return true;
		}



		private void SpracheZurückSetzen(string Alt)
		{
			// Clears the language set in Sprachtools and restores the culture from the saved name
			// Alt.
			Sprachtools.Setze_Sprache(null);
			DbTools.Update_CurrentCulture(Alt);
		}

		private void OnReportDocumentErzeugt(object sender, ReportDocumentErzeugtEventArgs e)
		{
		}

		private void previewForm_FormClosed(object sender, EventArgs e)
		{
			try
			{
				IPreviewForm form = (IPreviewForm)sender;
				// Keeps the form chosen in the preview, then removes this print session's
				// temporary rows from both tables.
				FormularID = form.FormularID;
				dbConn.DeleteMultipleRows("druckbeleg", "DruckBelegSessionID=" + druckBelegID.ToString());
				dbConn.DeleteMultipleRows("druckbelegstamm", "DruckBelegSessionID=" + druckBelegStammID.ToString());
				if (!form.IsEmail)
				{
					// The Postbuch option of PostBuchID 1 decides the follow-up. Convert.ToInt32
					// turns a missing row (null) into 0.
					PostbuchKontaktOption EintragOption = (PostbuchKontaktOption)Convert.ToInt32(
						DbConnection.Current.getScalar("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " Soforteintrag " +
						"FROM postbuecher " +
						"WHERE PostBuchID=1")
					);

					if (EintragOption == PostbuchKontaktOption.Pfad || EintragOption == PostbuchKontaktOption.OptionenWerden)
					{
						// For Pfad and OptionenWerden, the user confirms the printout. Only Pfad
						// also saves the PDF and records it in the Postbuch.
						if (form.Ausgedruckt)
						{
							if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Ist der Ausdruck in Ordnung?"),
								Sprachtools.Translate("Druck OK?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
							{
								Ausgedruckt = true;
								if (EintragOption == PostbuchKontaktOption.Pfad)
								{
									belegPDFPfad = form.ToolbarBase.SpeicherePDF();
									// In Postbuch nur wenn gewünscht
									Daten.Wawi.VerweisManager.Instanz.InsPostbuchEintragen(beleg, belegPDFPfad);
								}
							}
						}
					}
					else if (form.Ausgedruckt && EintragOption == PostbuchKontaktOption.Soforteintragen)
					{
						// For Soforteintragen, one dialog both confirms the print and, through its
						// checkbox value, decides whether to save the PDF and record it in the
						// Postbuch.
						MessageResult<bool> res = Daten.VerweisManager.Instanz.ShowNichtMehrAnzeigenDialog(Sprachtools.Translate("Ist der Ausdruck in Ordnung?"),
							   Sprachtools.Translate("Druck OK?"), Sprachtools.Translate("Eintrag in Postbuch?"), MessageOptions.YesNo, true, false, new Point(71, 71));
						if (res.Option == MessageOption.Yes)
						{
							Ausgedruckt = true;
							if (res.Value)
							{
								belegPDFPfad = form.ToolbarBase.SpeicherePDF();
								Daten.Wawi.VerweisManager.Instanz.InsPostbuchEintragen(beleg, belegPDFPfad);
							}
						}
					}
				}
				else
				{
					// An emailed document always counts as printed. It is marked printed on the
					// document only while it is in edit mode.
					if (beleg.Editiermodus)
						beleg.SetGedruckt(true);
					Ausgedruckt = true;
				}
				if (!form.TempdateienLöschen)
					form.ToolbarBase.LöscheTempDateien();
			}
			catch (Exception ex)
			{
				// After any failure, the result is reset to not printed and no form before the
				// exception is reported. Closed still fires below with that result.
				Ausgedruckt = false;
				FormularID = 0;
				Daten.VerweisManager.SendException(ex);
			}
			Closed?.Invoke(this, Ausgedruckt);
		}

		private void ReportDocument_RefreshReport(object sender, EventArgs e)
		{
			// Only warehouse prints are re-sorted, by storage area and then by place, both
			// ascending. The report must define at least one sort field; the second one is
			// replaced only if it exists.
			if (lagerDruck)
			{
				ReportDocument doc = sender as ReportDocument;
				SortField sf = doc.DataDefinition.SortFields[0];
				sf.SortDirection = SortDirection.AscendingOrder;
				sf.Field = doc.Database.Tables[0].Fields["aLagerbereich"];
				if (doc.DataDefinition.SortFields.Count > 1)
				{
					SortField sfPlatz = doc.DataDefinition.SortFields[1];
					sfPlatz.SortDirection = SortDirection.AscendingOrder;

					sfPlatz.Field = doc.Database.Tables[0].Fields["aLagerPlatz"];
				}
			}
		}

		/*******************************************************************************/
		#region public statische Methoden für Fremdzugriff **************

		/// <summary>
		/// Proc zum Peeviewen aller Belege
		/// </summary>
		public static Belegdruck Belegdrucken(ZugferdXMLExport Zugferd, IBeleg Beleg, IEcoDmsClient EcoDmsClient, IProgressDialog ProgressDialog = null)
		{
			// Builds a fresh instance and sets its flags: ElekRechnung only when a ZUGFeRD export
			// is given, DruckohneFormular always, and Kassenbondruck for cash and card receipts.
			// It then prints at once. Beleg must be a BelegBase or the cast throws. The returned
			// instance holds the state of that print run.
			Belegdruck brdruck = new Belegdruck();

			brdruck.Zugferd = Zugferd;

			if (Zugferd != null)
			{
				brdruck.ElekRechnung = true;
			}

			brdruck.DruckohneFormular = true;

			if (Beleg.TypSchlüssel == TypSchlüssel.EinnzBar || Beleg.TypSchlüssel == TypSchlüssel.EinnzKarte)
			{
				brdruck.Kassenbondruck = true;
			}
			brdruck.Drucken((BelegBase)Beleg, false, EcoDmsClient, 0m, null, ProgressDialog);
			return brdruck;
		}


		/// <summary>
		/// Statische Proc um eine Beleg-, Kunden- bzw.- Lieferantenliste auszugeben
		/// </summary>
		public static void BeleglisteDrucken(string Titel, string Cond, WaWiBereich Bereich)
		{
			string geschaeftspartnerTyp;
			if (Bereich == WaWiBereich.Einkauf)
			{
				// The partner label follows the area: supplier for purchasing, customer for sales,
				// and a generic term otherwise. It is passed to the list form as
				// GeschäftspartnerBez together with title and condition.
				geschaeftspartnerTyp = GeschäftspartnerTyp.Lieferant.Bezeichnung;
			}
			else if (Bereich == WaWiBereich.Verkauf)
			{
				geschaeftspartnerTyp = GeschäftspartnerTyp.Kunde.Bezeichnung;
			}
			else
			{
				geschaeftspartnerTyp = Sprachtools.Translate("Geschäftspartner");
			}
			ArrayList pars = new ArrayList(3);
			pars.Add(new FormParam("Titel", Titel));
			pars.Add(new FormParam("Bedingung", Cond));
			pars.Add(new FormParam("GeschäftspartnerBez", geschaeftspartnerTyp));
			using (PreviewForm p = new PreviewForm(User.Current, ModulNummer.WaWiBelegeModul, Formularmasken.Maske.Vorstufe,
						Formularmasken.SubMaske.WaWi_BeleglisteGesamt, 0, null, -1, 0, false, true, pars))
			{
				p.ShowDialog();
			}
		}

		/// <summary>
		/// Liefert die Arbeitsbemerkungstabelle eines FA
		/// </summary>
		public static ZephirDataTable Get_FA_Bemerkung(int WaWiBelegID, int OrgTechID)
		{
			// Both IDs must be non-zero, otherwise null is returned. The rows hold the long texts
			// of the production orders linked to the document for that original technology,
			// ordered by position ID.
			if (WaWiBelegID != 0 && OrgTechID != 0)
			{
				return new ZephirDataTable(DbConnection.Current,
					"SELECT t.aText FROM feauftragbelegzuordnung fabz " +
					"JOIN fertigungsauftrag fa ON fabz.FeAuftragID=fa.AuftragID " +
					"JOIN sprachtext t ON fa.LangtextID=t.TexteID" +
					" WHERE fabz.WaWiBelegID=" + WaWiBelegID.ToString() +
					" AND fa.OriginalTechnologieID=" + OrgTechID.ToString() +
					" ORDER BY fabz.BestellungArtikelPositionenID");
			}
			return null;
		}

		public static int[] GetHautbelegIDs(IBeleg Beleg)
		{
			List<int> hautbelegIDs = new List<int>();
			// Directly available main documents take precedence; the locked-ID list is consulted
			// only when they yield none.
			if (Beleg != null && Beleg.HauptBelege != null && Beleg.HauptBelege.Count > 0)
			{
				// Hauptbelege direkt verfügbar
				hautbelegIDs.AddRange(Beleg.HauptBelege.BelegIDs);
			}
			if (hautbelegIDs.Count == 0 && Beleg != null && Beleg.GesperrteHauptBelegeIDs_List != null)
			{
				// im Editiermodus müssen diese erst aus der Gesperrtliste geholt werden
				hautbelegIDs = Beleg.GesperrteHauptBelegeIDs_List.ToList();
			}
			// Returns null rather than an empty array when no main document is found.
			if (hautbelegIDs.Count == 0) return null;
			return hautbelegIDs.ToArray();

		}

		/// <summary>
		/// Proc zum exportieren des Zugferd XML
		/// </summary>
		public static void ExportZugferdOhneGUI(string Dateipfad, string XML, int FormularID, string Parameter, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet DS, SubreportDataSource[] SubReportDataSources, ArrayList DokParameter)
		{
			// Renders the form to a PDF in memory, then hands it with the XML to ZugferdExporter,
			// which writes to Dateipfad.
			Stream pdf = PDFStreamErzeugen(FormularID, Parameter, ReportDocumentErzeugt, DS, SubReportDataSources, DokParameter);
			ZugferdExporter exporter = new ZugferdExporter(Dateipfad, XML, pdf);
			exporter.Exportieren();
		}

		public static void PDFSpeichern(Stream Stream, string Dateiname)
		{
			if (Stream != null)
			{
				// Reads Stream.Length bytes from the current position into one buffer.
				// FileMode.Create overwrites an existing file, and a null stream writes nothing.
				Byte[] PDFPuffer = new Byte[Stream.Length];
				Stream.Read(PDFPuffer, 0, PDFPuffer.Length);

				using (FileStream outstream = new FileStream(Dateiname, FileMode.Create))
				{
					outstream.Write(PDFPuffer, 0, PDFPuffer.Length);
				}
			}
		}

		public static Stream PDFStreamErzeugen(int FormularID, string Parameter, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet DS, SubreportDataSource[] SubReportDataSources, ArrayList DokParameter)
		{
			IKernel kernel = KernelBase.CreateKernel();
			FormZ2 fZ2 = new FormZ2(FormularID);

			// The report is loaded and prepared in preview mode with the given data and subreports
			// only when the form has no ready report document yet.
			if (fZ2.RDH == null || fZ2.RDH.ReportDoc == null)
			{
				ReportDocumentHolder rdh = kernel.LoadFormular(fZ2.id, fZ2.timestamp, fZ2.version);
				{
					rdh.aFilialdateiXML = fZ2.RDH.aFilialdateiXML;

					rdh.ParamName = Parameter;
					string labelname = null;

					kernel.PreviewMode = true;

					kernel.PrepareReport(rdh, true, false, ReportDocumentErzeugt, DS, SubReportDataSources, DokParameter, labelname);

					fZ2.RDH = rdh;
				}
			}

			// Throws when no report document is available. Otherwise the PDF is exported to a
			// stream, and the holder and document are released before the stream is returned.
			using (ReportDocument rd = kernel.GetReportDocument(fZ2.RDH))
			{
				if (rd == null)
				{
					throw new Exception(Sprachtools.Translate("Das Reportdokument wurde nicht gefunden."));
				}
				Stream pdf = rd.ExportToStream(ExportFormatType.PortableDocFormat);
				fZ2.RDH.Dispose();
				rd.Close();

				return pdf;
			}
		}
		#endregion

		public List<decimal> ExtractDecimalsFromString(string input)
		{
			List<decimal> decimalValues = new List<decimal>();
			// Matches an optional minus sign, digits, a comma and digits. Parsing uses the current
			// culture, so under German settings "Rabatt -2,5 % von 10,00" gives [-2.5, 10.00].
			Regex regex = new Regex(@"-?\d+,\d+");
			foreach (var match in regex.Matches(input))
			{
				if (decimal.TryParse(match.ToString(), out decimal decimalValue))
				{
					decimalValues.Add(decimalValue);
				}
			}
			return decimalValues;
		}

		public string ReplaceDecimalInString(string input, int indexToReplace, decimal newValue)
		{
			// indexToReplace counts matches of the same pattern from zero, and an index past the
			// last match throws. Example under German culture: "a 1,5 b 2,25" with index 1 and
			// 3.75m becomes "a 1,5 b 3,75".
			Regex regex = new Regex(@"-?\d+,\d+");
			var matches = regex.Matches(input);
			string substringToReplace = matches[indexToReplace].Value;
			string replacementString = newValue.ToString(CultureInfo.CurrentCulture);
			int position = matches[indexToReplace].Index;
			return input.Substring(0, position) + replacementString + input.Substring(position + substringToReplace.Length);
		}

	}
}
