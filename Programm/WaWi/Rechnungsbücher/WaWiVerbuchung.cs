/*
 * Marks Belege of a reporting period as closed (abgeschlossen), reverses that, and books payments
 * onto single Belege. AlleVerbuchen and ResetAlleVerbucht build one query with
 * VerbuchungsBelegeSuchen, count its distinct Belege, and open a reader on it. They then run
 * AlleVerbuchenStarten under a progress dialog, which walks that reader and calls Verbuchen or
 * ResetVerbucht for each row. That hand-over goes through the fields rd, count, verbuchen and
 * errorCount, so they must be set in this order before the progress run starts, and errorCount is
 * read once it returns. Every change to a single Beleg runs inside its own transaction and edit
 * lock, and that lock is always released in a finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Daten;

namespace WaWi.Rechnungsbücher
{
	public class VerbuchungsTyp : EnumWrapper
	{
		#region Variables & Properties
		/// <summary>
		/// Declared before the instances because static fields are initialised in textual order,
		/// and each constructor writes itself into this table.
		/// </summary>
		private static readonly Hashtable table = new Hashtable();

		public static readonly VerbuchungsTyp REEingang = new VerbuchungsTyp(1, Sprachtools.Translate("Rechnungseingänge"));

		public static readonly VerbuchungsTyp REAusgang = new VerbuchungsTyp(2, Sprachtools.Translate("Rechnungsausgänge"));

		public static readonly VerbuchungsTyp VKAuftrag = new VerbuchungsTyp(3, Sprachtools.Translate("Aufträge"));
		#endregion

		private VerbuchungsTyp(int val, string bez) : base(val, bez, null)
		{
			table[val] = this;
		}

		/// <summary>
		/// The Hashtable indexer returns null for an unknown value, so callers get null rather than
		/// an exception.
		/// </summary>
		public static VerbuchungsTyp GetByID(int val)
		{
			return (VerbuchungsTyp)table[val];
		}

		public static VerbuchungsTyp[] GetValues()
		{
			// The order of the returned array follows the Hashtable and is not the declaration
			// order.
			return table.Values.Cast<VerbuchungsTyp>().ToArray();
		}
	}

	/*
	Stellt die Funktionalität zur Verbuchung bereit. Die einzelnen Funktionen verlangen
	leider die Übergabe des Belegtyps, da der variiert.
	*/
	public class WaWiVerbuchung
	{
		private User user;
		private DbConnection dbConn;
		private Token token;

		/// <summary>
		/// Reader shared with AlleVerbuchenStarten; it is only valid inside the using blocks of
		/// AlleVerbuchen and ResetAlleVerbucht.
		/// </summary>
		private IDataReaderEx rd;
		public WaWiAuswertungsPeriode Periode;

		/// <summary>
		/// Chooses between Verbuchen (true) and ResetVerbucht (false) for each row in
		/// AlleVerbuchenStarten.
		/// </summary>
		private bool verbuchen;

		private int count,
		            errorCount;

		public WaWiVerbuchung(User User, WaWiAuswertungsPeriode Periode, Token Token)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			this.Periode = Periode;
			token = Token;
		}

		public void AlleVerbuchen(VerbuchungsTyp Typ)
		{
			// Covers both a missing period and one whose dates fail PeriodeOK.
			if(Periode?.PeriodeOK() != true)
				throw new ApplicationException(Sprachtools.Translate("Es wurde keine oder eine falsche Periode zum Buchen ausgewählt."));

			try
			{
				ZephirDate von = new ZephirDate(new DateTime(Periode.JahrAnfang, Periode.MonatAnfang, 1));
				// Bis is the last day of the end month, so the whole of that month is included.
				ZephirDate bis = new ZephirDate(new DateTime(Periode.JahrEnde, Periode.MonatEnde, DateTime.DaysInMonth(Periode.JahrEnde, Periode.MonatEnde)));

				// NurNichtVerbucht is true, so only rows with bGebucht=0 are selected.
				string merker = VerbuchungsBelegeSuchen(Typ, von, bis, true);

				// The count sets the range of the progress gauge and stops the run early when
				// there is nothing to do.
				count = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT c.belegID) FROM (" + merker + ") AS c"));

				if(count == 0)
					throw new ApplicationException(Sprachtools.Translate("Es existieren keine zu buchenden {0} im Auswertungszeitraum {1}.", Typ.Bezeichnung,
					                                                     Periode.Bezeichnung));

				verbuchen = true;
				errorCount = 0;

				// jetzt weichenstellen. rd ist jetzt in der Klasse definiert
				using(rd = dbConn.getResultReaderEx(merker))
				{
					// AlleVerbuchenStarten reads rd, so the reader is assigned to the field before
					// the progress run. Failures on single Belege only increase errorCount and are
					// reported together afterwards.
					VerweisManager.Instanz.StarteProgressManager(AlleVerbuchenStarten, ProgressDialogTyp.GaugeOnly);

					if(errorCount != 0)
						throw new ApplicationException(Sprachtools.Translate(
							"{0} Beleg(e) konnte(n) nicht abgeschlossen werden.\n\n" +
							"Bitte wiederholen Sie diesen Vorgang und stellen Sie dabei sicher dass die zu abschließenden " + "Belege nicht bearbeitet werden.",
							errorCount));
				}
			}
			catch
			{
				throw;
			}
		}

		/*
		Macht ein schnelles Check, ob für den aktuell ausgewählten Zeitraum (Von-Bis) alle Belege abgeschlossen wurden.
		True, wenn alle gebucht sind, False, sonst.
		*/

		public bool AlleVerbucht(VerbuchungsTyp Typ)
		{
			// With no period there is nothing to check, so it counts as fully closed; the same
			// goes for dates that cannot form a DateTime.
			if(Periode == null)
				return true;

			ZephirDate von, bis;
			try
			{
				von = new ZephirDate(new DateTime(Periode.JahrAnfang, Periode.MonatAnfang, 1));

				bis = new ZephirDate(new DateTime(Periode.JahrEnde, Periode.MonatEnde, DateTime.DaysInMonth(Periode.JahrEnde, Periode.MonatEnde)));
			}
			catch(Exception)
			{
				return true;
			}

			string merker = VerbuchungsBelegeSuchen(Typ, von, bis, true);

			var count = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT c.belegID) FROM (" + merker + ") AS c"));

			return count == 0;
		}

		public void AlsBezahltVerbuchen(IBeleg Beleg, decimal Betrag, decimal ProformaBetrag, decimal Skontobetrag, DateTime LetzteZahlung,
		                                bool RückgängigBezahlen)
		{
			// Folgende Belegtypen kommen für Zahlungsvorgänge in Frage: Rechnung, Proformarechnung, Gutschrift, Schlussrechnung, Stornorechnung

			if(!BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp) &&
			   !BelegTypen.IstGutschriftbeleg(Beleg.BelegTyp))
				return;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// The finally block releases this lock even when locking or saving fails.
				Beleg.QueryEditmode(true, token);

				if(RückgängigBezahlen)
				{
					Beleg.BereitsBezahlt = 0.00m;
					Beleg.LetzteZahlung = null;
					Beleg.Bezahlt = false;
				}
				else
				{
					Beleg.BereitsBezahlt += Betrag;
					Beleg.LetzteZahlung = LetzteZahlung;

					// Example for a normal invoice: Gesamtwert 100, SteuerBetrag 19,
					// ProformaBetrag 50, QSt 0, Skonto 2 gives a threshold of 67, so 67 paid in
					// total sets Bezahlt. A proforma invoice instead compares against its own
					// ProformarechnungBetrag less QSt.
					Beleg.Bezahlt = BelegTypen.IstProformarechnung(Beleg.BelegTyp) ?
					                Beleg.BereitsBezahlt >= Beleg.ProformarechnungBetrag - Beleg.QStGesamtBetrag :
					                Beleg.BereitsBezahlt >= Beleg.Gesamtwert + Beleg.SteuerBetrag - ProformaBetrag - Beleg.QStGesamtBetrag - Skontobetrag;
				}

				Beleg.Save();
				dbConn.Commit_OBSOLETE();
			}
			catch(Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
			finally
			{
				Beleg.LeaveEditmode();
			}
		}

		public void ResetAlleVerbucht(VerbuchungsTyp Typ)
		{
			if(Periode?.PeriodeOK() != true)
				throw new ApplicationException(Sprachtools.Translate("Es wurde keine oder eine falsche Periode zum Abschließen ausgewählt."));

			try
			{
				ZephirDate von = new ZephirDate(new DateTime(Periode.JahrAnfang, Periode.MonatAnfang, 1));
				ZephirDate bis = new ZephirDate(new DateTime(Periode.JahrEnde, Periode.MonatEnde, DateTime.DaysInMonth(Periode.JahrEnde, Periode.MonatEnde)));

				// Unlike AlleVerbuchen, no bGebucht filter is set, so all Belege in the period are
				// counted and passed on.
				string merker = VerbuchungsBelegeSuchen(Typ, von, bis, false);

				count = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT c.belegID) FROM (" + merker + ") AS c"));

				if(count == 0)
					throw new ApplicationException(Sprachtools.Translate("Es existieren keine {0} im Auswertungszeitraum {1}.", Typ.Bezeichnung,
					                                                     Periode.Bezeichnung));

				verbuchen = false;
				errorCount = 0;

				// jetzt weichenstellen. rd ist jetzt in der Klasse definiert
				using(rd = dbConn.getResultReaderEx(merker))
				{
					VerweisManager.Instanz.StarteProgressManager(AlleVerbuchenStarten, ProgressDialogTyp.GaugeOnly);

					if(errorCount != 0)
						throw new ApplicationException(Sprachtools.Translate(
							"Das Abschließen von {0} Belege(n) konnte nicht aufgehoben werden.\n\n" +
							"Bitte wiederholen Sie diesen Vorgang und stellen Sie dabei sicher dass die zu abschießenden Belege nicht bearbeitet werden.",
							errorCount));
				}
			}
			catch
			{
				throw;
			}
		}

		/*
		Hebt die Verbuchung für den gewünschten Beleg wieder auf.
		*/

		public void ResetVerbucht(IBeleg Beleg)
		{
			// Starting with the dummy means the Rollback in catch has a transaction to call even
			// if BeginTransaction itself throws.
			IDbTransaction tran = DummyTransaction.Instance;
			try
			{
				tran = dbConn.BeginTransaction_OBSOLETE();

				Beleg.QueryEditmode(true, token);

				// Only a closed Beleg whose Verbucht flag is not set is reopened; any other Beleg
				// is committed unchanged.
				if(Beleg.Abgeschlossen && !Beleg.Verbucht)
				{
					Beleg.Abgeschlossen = false;
					Beleg.Save();
				}

				tran.Commit();
			}
			catch
			{
				tran.Rollback();
				throw;
			}
			finally
			{
				Beleg.LeaveEditmode();
			}
		}

		/*
		Verbucht die gesuchte Rechnung.
		*/

		public void Verbuchen(IBeleg Beleg)
		{
			// Checked before any transaction or lock is opened; inside AlleVerbuchenStarten this
			// exception counts as one error.
			if(Beleg.Abgeschlossen)
				throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} wurde bereits abgeschlossen.", Beleg.BelegNummer));

			IDbTransaction tran = DummyTransaction.Instance;
			try
			{
				tran = dbConn.BeginTransaction_OBSOLETE();

				Beleg.QueryEditmode(true, token);

				Beleg.Abgeschlossen = true;
				Beleg.Save();

				tran.Commit();
			}
			catch(Exception)
			{
				tran.Rollback();
				throw;
			}
			finally
			{
				Beleg.LeaveEditmode();
			}
		}

		private void AlleVerbuchenStarten(IProgressDialog ProgressManager)
		{
			BelegController controller = BelegController.CreateBelegControllerStrong("Belegeverbuchen");
			using(IProgressIncrement prog =
				ProgressManager.UseIncrement(count, Sprachtools.Translate("Belege"), Sprachtools.Translate("werden verbucht")))
				try
				{
					// Timers stay off for the whole loop and are switched back on in finally, even
					// when the run is aborted.
					TimerThreadManager.DisableTimer();

					while(rd.Read())
					{
						prog.BeginIncrement();

						// Outside the per-Beleg try, so an abort leaves the loop instead of being
						// counted as an error.
						if(ProgressManager.HasAborted)
							throw new ApplicationException(Sprachtools.Translate("Das Abschließen wurde vom Benutzer abgebrochen."));

						try
						{
							if(verbuchen)
								Verbuchen(controller.Lade_Beleg(rd.GetInt32("BelegID"), BelegTypen.PrüfungGaebModus));
							else
								ResetVerbucht(controller.Lade_Beleg(rd.GetInt32("BelegID"), BelegTypen.PrüfungGaebModus));
						}
						catch(Exception)
						{
							// A failure on one Beleg does not stop the run; the caller reports the
							// total afterwards.
							errorCount++;
						}
					}
				}
				catch
				{
					throw;
				}
				finally
				{
					// Runs even after an abort or an exception.
					controller.LeaveEditmode(token);
					TimerThreadManager.EnableTimer();
				}
		}

		public static string VerbuchungsBelegeSuchen(VerbuchungsTyp Typ)
		{
			// No date, bGebucht or payment filter, so every Beleg of the given types is included.
			return VerbuchungsBelegeSuchen(Typ, null, null, false);
		}

		public static string VerbuchungsBelegeSuchen(VerbuchungsTyp Typ, ZephirDate Von, ZephirDate Bis, bool NurNichtVerbucht, bool? NurBezahlte = null)
		{
			string result = "SELECT e.belegNummer,e.belegTyp,e.dateAusgang,e.kundenNummer, e.fpGesamtwert,(e.fpGesamtwert + e.fpSteuerBetrag) AS BetragBrutto, " +
			                "k.aFirm1, e.fpBezahlt,e.bGebucht AS VorgangAbgeschlossen,e.bBezahlt,e.dateLetzteZahlung,e.eZahlungsart," +
			                "(e.fpGesamtwertSchlussrechnung + e.fpSteuerBetragSchlussrechnung) AS BetragBruttoSchlussrechnung," +
			                "e.fpGesamtwertSchlussrechnung,e.bGebucht, e.fpSteuerBetrag,e.belegID,e.bWareErhalten,e.bRechnungErhalten, e.eTypSchluessel, " +
			                "e.fpSteuerBetragSchlussrechnung " +
			                "FROM einkaufbeleg e " +
			                "JOIN kunden k ON k.KundenID = e.GeschaeftspartnerID " +
			                "WHERE ";

			// The constructor is private, so the three instances and null are the only values Typ
			// can take; null selects all seven Beleg types.
			if(Typ == VerbuchungsTyp.REEingang)
				result += "(BelegTyp=" + (int)BelegTyp.Eingangsrechnung + " OR BelegTyp=" + (int)BelegTyp.ProformarechnungEK + " " +
				          "OR BelegTyp=" + (int)BelegTyp.GutschriftEK + ")";
			else if(Typ == VerbuchungsTyp.REAusgang)
				result += "(BelegTyp=" + (int)BelegTyp.Ausgangsrechnung + " OR BelegTyp=" + (int)BelegTyp.ProformarechnungVK + " " +
				          "OR BelegTyp=" + (int)BelegTyp.GutschriftVK + ")";
			else if(Typ == VerbuchungsTyp.VKAuftrag)
				result += "BelegTyp=" + (int)BelegTyp.Auftrag;
			else if(Typ == null)
				result += "(BelegTyp=" + (int)BelegTyp.Eingangsrechnung + " OR BelegTyp=" + (int)BelegTyp.Ausgangsrechnung + " " +
				          "OR BelegTyp=" + (int)BelegTyp.ProformarechnungEK + " OR BelegTyp=" + (int)BelegTyp.ProformarechnungVK + " " +
				          "OR BelegTyp=" + (int)BelegTyp.GutschriftEK + " OR BelegTyp=" + (int)BelegTyp.GutschriftVK + " " +
				          "OR BelegTyp=" + (int)BelegTyp.Auftrag + ")";

			if(Von != null)
				result += " AND e.dateAusgang >= '" + DbConnection.DateToDBString(Von.Datum) + "'";
			if(Bis != null)
				result += " AND e.dateAusgang <= '" + DbConnection.DateTimeToDBString(Bis.Datum) + " 23:59:59'";
			if(NurNichtVerbucht)
				result += " AND e.bGebucht=0";
			// Only false adds a filter, keeping unpaid Belege; null and true add no payment
			// filter.
			if(NurBezahlte == false)
				result += " AND e.bBezahlt=0";

			return result;
		}
	}
}
