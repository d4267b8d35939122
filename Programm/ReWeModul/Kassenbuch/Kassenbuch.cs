/*
 * Wraps one row of the kassenbuch table, together with the kassenblatt and kassenbeleg rows that
 * hang off it through KassenbuchID and KassenblattID. One constructor inserts a new row at once
 * with the next running number; the other loads an existing row and hides it from non-admin users
 * who are not assigned to it. Changes are guarded by a DataRowLocker: QueryEditmode takes the lock
 * and reloads the row, and the writing methods call Modify after their update. Several bool and
 * count properties run a fresh COUNT query on every read. The linked accounts and the template
 * document are built lazily from stored IDs, and static helpers close, reopen, look up and list
 * books.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using FiBuModul.Base;
using WaWi.Belege.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using Fenvito.Dal.Schema;

namespace ReWeModul.Kassenbuch
{
	public class Kassenbuch : ILockableDatensatz, IDatensatz, IDatabaseRow
	{
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private DatabaseLibrary.DbConnection dbConn;
		/// <summary>
		/// Created in both constructors only after kassenbuchID is known, because the locker is
		/// keyed on that ID; Editiermodus reads through it.
		/// </summary>
		public DataRowLocker rowVersionInfo;

		private LaufendeNummer nummer;

		private ZephirDate dateAbgeschlossen;

		private ZephirDate dateEroeffnet;

		/// <summary>
		/// Cache for Kassenblätter, which replaces it on every call.
		/// </summary>
		private List<Kassenblatt> einträge = new List<Kassenblatt>();

		private IKontoInterface gegenkonto;

		private IKontoInterface sachkonto;

		private KontoArt gegenkontoArt;

		private EinnahmeAusgabeTyp einnahmeAusgabeTyp;

		private BelegBase vorlageBeleg;

		private bool abgeschlossen;

		private bool deleted;

		private bool isNew;

		private bool modified;

		private decimal anfangsbestand;

		private decimal ausgabenBetrag;

		private decimal einnahmenBetrag;

		private decimal endbestand;

		private decimal maxbestand;

		private decimal minbestand;

		/// <summary>
		/// Holds the opening balance as it was at the last Load or successful Save.
		/// </summary>
		private decimal old_anfangsbestand;

		private int abgeschlossenUserID;

		private int gegenkontoID;

		private int geoeffnetUserID;

		private int jahrID;

		private int kassenbuchID;

		private int kontoID;

		private int vorlageBelegID;

		private string bezeichnung;

		private string kontoNr;

		public WindowsControlLibrary.Benutzerverwaltung.User GeoeffnetBearbeiter
		{
			get
			{
				// Builds a new User object on each read, or returns null when no valid opener ID
				// is stored.
				if (!DatensatzToolkit.IsValidID(geoeffnetUserID))
				{
					return null;
				}
				return new WindowsControlLibrary.Benutzerverwaltung.User(geoeffnetUserID, false);
			}
		}

		public IKontoInterface GegenKonto
		{
			get
			{
				// Built on first read only when both a valid ID and an account type are known;
				// after that the cached object is returned.
				if (gegenkonto == null && DatensatzToolkit.IsValidID(gegenkontoID) && gegenkontoArt != null)
				{
					gegenkonto = KontoFactory.CreateKonto(gegenkontoID, gegenkontoArt);
				}
				return gegenkonto;
			}
			set
			{
				// Keeps ID and type in step with the object so Save writes matching columns; null
				// clears both, and Save then writes KontoArt.Kein as the type.
				gegenkonto = value;
				if (gegenkonto != null)
				{
					gegenkontoID = gegenkonto.ID;
					gegenkontoArt = gegenkonto.KontoArt;
				}
				else
				{
					gegenkontoID = 0;
					gegenkontoArt = null;
				}
			}
		}

		public FiBuModul.Base.IKontoInterface Sachkonto
		{
			get
			{
				if (sachkonto == null && DatensatzToolkit.IsValidID(kontoID))
				{
					// Loading the account also refreshes kontoNr, the translated "S " prefix
					// followed by the account number.
					sachkonto = new FiBuModul.Sachkonto.SachKonto(kontoID);
					kontoNr = WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.Fibu, "S ") + sachkonto.KontoNr;
				}
				return sachkonto;
			}
			set
			{
				sachkonto = value;
				if (sachkonto == null)
				{
					kontoID = 0;
					kontoNr = "";
				}
				else
				{
					kontoID = sachkonto.ID;
					kontoNr = WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.Fibu, "S ") + sachkonto.KontoNr;
				}
			}
		}

		public WindowsControlLibrary.Benutzerverwaltung.User AbgeschlossenBearbeiter
		{
			get
			{
				if (!DatensatzToolkit.IsValidID(abgeschlossenUserID))
				{
					return null;
				}
				return new WindowsControlLibrary.Benutzerverwaltung.User(abgeschlossenUserID, false);
			}
		}

		public ZephirDate DateAbgeschlossen => dateAbgeschlossen;

		public ZephirDate DateEroeffnet => dateEroeffnet;

		public EinnahmeAusgabeTyp EinnahmeAusgabeTyp
		{
			get
			{
				return einnahmeAusgabeTyp;
			}
			set
			{
				einnahmeAusgabeTyp = value;
			}
		}

		public BelegBase VorlageBeleg
		{
			get
			{
				// A disposed or missing template is reloaded when an ID is stored, otherwise a new
				// one is created, which also sets vorlageBelegID.
				if (vorlageBeleg == null || vorlageBeleg.IsDisposed)
				{
					if (DatensatzToolkit.IsValidID(vorlageBelegID))
					{
						VorlageWaWiBelegLaden();
					}
					else
					{
						VorlageWaWiBelegErstellen();
					}
				}
				// The flag is set on every read, including when the cached document is returned.
				vorlageBeleg.IstKassenbeleg = true;
				return vorlageBeleg;
			}
		}

		public bool Abgeschlossen
		{
			get
			{
				return abgeschlossen;
			}
			set
			{
				abgeschlossen = value;
			}
		}

		public bool AbgeschlosseneBelege
		{
			get
			{
				// True when at least one kassenbeleg under any kassenblatt of this book has
				// bAbgeschlossen=1; Delete refuses in that case.
				return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg k LEFT JOIN kassenblatt kb ON kb.KassenblattID=k.KassenblattID WHERE bAbgeschlossen=1 AND KassenbuchID=" + ID)) > 0;
			}
		}

		public bool AlleBelegeVerbucht
		{
			get
			{
				// True when no document of this book is unposted, so a book without documents also
				// counts as fully posted.
				return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg bl JOIN kassenblatt kb ON kb.KassenblattID=bl.KassenblattID WHERE bl.bVerbucht=0 AND kb.KassenbuchID=" + kassenbuchID)) == 0;
			}
		}

		public bool Deleted => deleted;

		public bool Editiermodus => rowVersionInfo.Editiermodus;

		public bool IsNew => isNew;

		public bool KassenblätterAbgeschlossen
		{
			get
			{
				// True only when every kassenblatt of this book has both bVerbucht and
				// bAbgeschlossen set; a book without sheets yields true.
				return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenblatt  WHERE (bVerbucht=0 OR bAbgeschlossen=0) AND KassenbuchID=" + kassenbuchID)) == 0;
			}
		}

		public bool Modified => modified;

		public bool SitzungenAbgeschlossen
		{
			get
			{
				// Follows sitzung to buchung to kassenbeleg to kassenblatt and is true when none
				// of the sessions reached this way has eStapelKennzeichen=0.
				return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM sitzung s LEFT JOIN buchung b ON s.SitzungID=b.SitzungID LEFT JOIN Kassenbeleg k ON b.KassenbelegID=k.KassenbelegID JOIN Kassenblatt kb ON kb.KassenblattID=k.KassenblattID WHERE eStapelKennzeichen=0 AND kb.KassenbuchID=" + kassenbuchID)) == 0;
			}
		}

		public bool VorlageBelegErzeugt => DatensatzToolkit.IsValidID(vorlageBelegID);

		public decimal Anfangsbestand
		{
			get
			{
				return anfangsbestand;
			}
			set
			{
				anfangsbestand = value;
			}
		}

		public decimal AusgabenBetrag => ausgabenBetrag;

		public decimal EinnahmenBetrag => einnahmenBetrag;

		public decimal Endbestand
		{
			get
			{
				return endbestand;
			}
			set
			{
				endbestand = value;
			}
		}

		public decimal MaxBestand
		{
			get
			{
				return maxbestand;
			}
			set
			{
				maxbestand = value;
			}
		}

		public decimal MinBestand
		{
			get
			{
				return minbestand;
			}
			set
			{
				minbestand = value;
			}
		}

		public int AnzahlBelege
		{
			get
			{
				return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg bl JOIN kassenblatt kb ON kb.KassenblattID=bl.KassenblattID WHERE kb.KassenbuchID=" + kassenbuchID));
			}
		}

		public int ID => kassenbuchID;

		public int JahrID
		{
			get
			{
				return jahrID;
			}
			set
			{
				jahrID = value;
			}
		}

		public int Nummer
		{
			get
			{
				// The running number is stored as a string; int.Parse throws FormatException if it
				// is not numeric.
				return int.Parse(nummer.Nummer);
			}
			set
			{
				nummer.Nummer = value.ToString();
			}
		}

		public string AnfangsbestandSoll
		{
			get
			{
				// Takes the end balance of the book on the same account with the next lower ID.
				// Example: anfangsbestand 100 and a previous end balance of 120 give the message,
				// while no previous book or equal values give "".
				object scalar = dbConn.getScalar("SELECT fpEndbestand FROM kassenbuch WHERE KassenbuchID<" + kassenbuchID + " AND KontoID=" + kontoID + " ORDER BY KassenbuchID DESC LIMIT 1");
				if (scalar == null)
				{
					return "";
				}
				decimal vorherigerEndbestand = Convert.ToDecimal(scalar);
				if (vorherigerEndbestand == anfangsbestand)
				{
					return "";
				}
				// The message ends in a newline so callers can join several such texts.
				return Sprachtools.Translate("Der Anfangsbestand ({0}) stimmt nicht mit dem Endbestand des vorherigen Kassenbuches ({1}) überein!\n", anfangsbestand, vorherigerEndbestand);
			}
		}

		public string Bezeichnung
		{
			get
			{
				return bezeichnung;
			}
			set
			{
				bezeichnung = value;
			}
		}

		public Kassenbuch(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			user = User;
			isNew = true;
			dbConn = user.Datenbankverbindung;
			geoeffnetUserID = user.UserID;
			abgeschlossenUserID = 0;
			FiBuModul.Buchungsperiode.BuchungPeriode aktBuchungsPeriode = FiBuModul.Buchungsperiode.BuchungPeriode.GetAktBuchungsPeriode();
			// The opening date comes from the database connection's clock, not the local machine.
			dateEroeffnet = new ZephirDate(dbConn.GetDateTime(false));
			einnahmeAusgabeTyp = EinnahmeAusgabeTyp.Einnahme;
			abgeschlossen = false;
			jahrID = aktBuchungsPeriode.JahrID;
			// The running number is taken over all kassenbuch rows, as the filter " 1=1" restricts
			// nothing.
			nummer = new LaufendeNummer(dbConn, false, "kassenbuch", "Nummer", " 1=1", false);
			// The row is inserted before any Save, so an unsaved new book already exists in the
			// table; Discard removes it again. The returned ID must be set before
			// CreateDataRowLocker runs.
			kassenbuchID = dbConn.InsertValues_ID("Kassenbuch", new Parameter("GeoeffnetUserID", user), new Parameter("dateEroeffnet", dateEroeffnet), new Parameter("bAbgeschlossen", abgeschlossen), new Parameter("JahrID", jahrID), new Parameter("Nummer", nummer));
			rowVersionInfo = CreateDataRowLocker();
		}

		public Kassenbuch(WindowsControlLibrary.Benutzerverwaltung.User User, int KassenbuchID)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			kassenbuchID = KassenbuchID;
			// Load throws when the row does not exist or the user may not see it, so no locker is
			// created for such an object.
			Load();
			rowVersionInfo = CreateDataRowLocker();
		}

		public int AnzahlKassenblätter()
		{
			return Convert.ToInt32(user.Datenbankverbindung.getScalar("SELECT COUNT(*) FROM kassenblatt WHERE KassenbuchID=" + ID));
		}

		public decimal Ausrechnen_Kassenbuch()
		{
			// Edit mode is entered only if not already held and left only if entered here, so a
			// caller's lock survives. Entering it runs Load, which replaces unsaved field values
			// with the stored ones.
			bool editiermodusBetreten = false;
			try
			{
				if (!Editiermodus)
				{
					QueryEditmode();
					editiermodusBetreten = true;
				}
				using (IDataReaderEx dataReaderEx = dbConn.getResultReaderEx("SELECT SUM(bg.fpEinnahmen) AS Einnahmen,SUM(bg.fpAusgaben) AS Ausgaben FROM kassenbuch bu JOIN kassenblatt bl ON bu.KassenbuchID=bl.KassenbuchID JOIN kassenbeleg bg ON bl.KassenblattID=bg.KassenblattID WHERE bu.KassenbuchID=" + kassenbuchID + " GROUP BY bu.KassenbuchID"))
				{
					// With inner joins and GROUP BY, a book without documents returns no row, and
					// both totals become zero.
					if (dataReaderEx.Read())
					{
						einnahmenBetrag = dataReaderEx.GetDecimal("Einnahmen");
						ausgabenBetrag = dataReaderEx.GetDecimal("Ausgaben");
					}
					else
					{
						einnahmenBetrag = 0m;
						ausgabenBetrag = 0m;
					}
				}
				// Example: opening balance 500, income 200, expenses 150 give an end balance of
				// 550.
				endbestand = anfangsbestand + einnahmenBetrag - ausgabenBetrag;
				// Only the three derived columns are written; other pending field changes stay in
				// memory.
				dbConn.UpdateValues("kassenbuch", "KassenbuchID=" + kassenbuchID, new Parameter("fpEinnahme_Betrag", einnahmenBetrag), new Parameter("fpAusgabe_Betrag", ausgabenBetrag), new Parameter("fpEndbestand", endbestand));
				rowVersionInfo.Modify();
				if (editiermodusBetreten)
				{
					LeaveEditmode();
				}
			}
			catch (ApplicationException ex)
			{
				throw ex;
			}
			return endbestand;
		}

		public bool BeständePrüfen()
		{
			// Checks that the running balance never drops below zero. For each i from 1 to the
			// document count, it sums income minus expenses over documents with Nummer up to i.
			// Example: opening 50 and document 1 with expenses of 80 gives -30 and returns false.
			// It issues one query per document.
			int belegAnzahl = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM Kassenbeleg k LEFT JOIN kassenblatt kb ON kb.KassenblattID=k.KassenblattID WHERE KassenbuchID=" + kassenbuchID));
			for (int i = 1; i <= belegAnzahl; i++)
			{
				if (anfangsbestand + Convert.ToDecimal(dbConn.getScalar("SELECT SUM(fpEinnahmen)-SUM(fpAusgaben) FROM kassenbeleg bl LEFT JOIN kassenblatt kb on bl.KassenblattID=kb.KassenblattID WHERE kb.KassenbuchID=" + kassenbuchID + " AND bl.Nummer<=" + i)) < 0m)
				{
					return false;
				}
			}
			return true;
		}

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(user, "kassenbuch", "KassenbuchID", ID);
		}

		public void Delete()
		{
			try
			{
				// The checks run in order: already deleted, book closed, then closed documents
				// inside it.
				if (Deleted)
				{
					throw new ApplicationException(Sprachtools.Translate("Das Kassenbuch ist bereits gelöscht!"));
				}
				if (abgeschlossen)
				{
					throw new ApplicationException(Sprachtools.Translate("Das Kassenbuch ist bereits geschlossen. Buchungen sind bereits abgeschlossen\nund können nicht mehr gelöscht werden!"));
				}
				if (AbgeschlosseneBelege)
				{
					throw new ApplicationException(Sprachtools.Translate("Das Kassenbuch enthält bereits abgeschlossene Kassenbelege\nund kann nicht mehr gelöscht werden!"));
				}
				QueryEditmode();
				// User assignments in kassenbuchuser are removed before the book row itself.
				foreach (Kassenbuchuser kBUser in GetKBUser())
				{
					kBUser.Delete();
				}
				int nummer = Nummer;
				// Renumbering assumes book numbers run 1..count. Example: with 5 books, deleting
				// number 2 moves numbers 3, 4 and 5 down to 2, 3 and 4. Deleting the last number,
				// or the only book, skips the loop.
				int buchAnzahl = int.Parse(dbConn.gettext("SELECT COUNT(*) FROM kassenbuch"));
				if (nummer != buchAnzahl && buchAnzahl > 1)
				{
					dbConn.nonquery("DELETE FROM kassenbuch WHERE KassenbuchID=" + kassenbuchID);
					for (int i = nummer + 1; i <= buchAnzahl; i++)
					{
						dbConn.UpdateValues("kassenbuch", "Nummer=" + i, new Parameter("Nummer", i - 1));
					}
				}
				else
				{
					dbConn.nonquery("DELETE FROM kassenbuch WHERE KassenbuchID=" + kassenbuchID);
				}
				deleted = true;
			}
			catch (ApplicationException ex)
			{
				// A constraint violation is reported as the book still holding documents.
				if (ex is ZephirConstraintException)
				{
					throw new ApplicationException(Sprachtools.Translate("Das Kassenbuch kann nicht gelöscht werden, da Kassenbelege vorhanden sind."));
				}
				throw ex;
			}
		}

		private int EinträgeCount()
		{
			// COUNT over KassenbelegID skips the nulls produced by the left join, so sheets
			// without documents add nothing.
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(KassenbelegID) FROM kassenbuch k LEFT JOIN kassenblatt kb ON k.KassenbuchID=kb.KassenbuchID LEFT JOIN kassenbeleg e ON kb.KassenblattID=e.KassenblattID WHERE kb.KassenbuchID=" + ID));
		}

		public Kassenblatt GetAktuelleSitzung()
		{
			// Returns the newest sheet of this book that the current user opened and that has no
			// posting date, which is stored as "0001-01-01". It uses the global current user and
			// connection, not this object's user; null when there is none.
			KassenblattTable kassenblatt = Tables.Kassenblatt;
			SelectQuery selectQuery = new SelectQuery();
			selectQuery.Select(kassenblatt.KassenblattID).From(kassenblatt).Where(kassenblatt.dateVerbucht == "0001-01-01" & kassenblatt.GeoeffnetBearbeiterID == WindowsControlLibrary.Benutzerverwaltung.User.Current.ID & kassenblatt.KassenbuchID == ID)
				.OrderBy(kassenblatt.KassenblattID, DatabaseLibrary.Dal.SortOrder.Descending);
			object scalar = DatabaseLibrary.DbConnection.Current.getScalar(selectQuery.QueryString);
			if (scalar != null)
			{
				return new Kassenblatt(WindowsControlLibrary.Benutzerverwaltung.User.Current, Convert.ToInt32(scalar));
			}
			return null;
		}

		public Kassenblatt GetKassenblatt(int PeriodenID)
		{
			// An ID of 0 means no matching open sheet was found.
			int kassenblattID = GetKassenblattID(PeriodenID);
			if (kassenblattID != 0)
			{
				return new Kassenblatt(user, kassenblattID);
			}
			return null;
		}

		public int GetKassenblattID(int PeriodenID)
		{
			KassenblattTable kassenblatt = Tables.Kassenblatt;
			SelectQuery selectQuery = new SelectQuery();
			selectQuery.Select(kassenblatt.KassenblattID).From(kassenblatt).Where(kassenblatt.dateVerbucht == "0001-01-01" & kassenblatt.GeoeffnetBearbeiterID == WindowsControlLibrary.Benutzerverwaltung.User.Current.ID & kassenblatt.KassenbuchID == ID & kassenblatt.PeriodeID == PeriodenID)
				.OrderBy(kassenblatt.KassenblattID, DatabaseLibrary.Dal.SortOrder.Descending);
			// Convert.ToInt32 turns a null scalar into 0, which GetKassenblatt treats as "none".
			return Convert.ToInt32(user.Datenbankverbindung.getScalar(selectQuery.QueryString));
		}

		public List<Kassenbuchuser> GetKBUser()
		{
			List<Kassenbuchuser> list = new List<Kassenbuchuser>();
			// One Kassenbuchuser object is built per assignment row, each loading itself.
			foreach (int kassenbuchuserID in dbConn.getSingleColumn_Int32("SELECT KassenbuchuserID FROM kassenbuchuser WHERE KassenbuchID=" + kassenbuchID))
			{
				list.Add(new Kassenbuchuser(user, kassenbuchuserID));
			}
			return list;
		}

		public bool IsKBUser(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			if (User == null)
			{
				return false;
			}
			// Role checks on the two roles come first; only if they all fail are the assigned
			// users compared by ID.
			if (Rechte2String(Rolle.Fibu_Kassenbuch_Admin, User) != "" || User.RollePermission(Rolle.Fibu_Kassenbuch_Admin, RolleAccess.NoAccess) || Rechte2String(Rolle.Fibu_Kassenbuch, User) != "" || User.RollePermission(Rolle.Fibu_Kassenbuch, RolleAccess.NoAccess))
			{
				return true;
			}
			foreach (Kassenbuchuser kBUser in GetKBUser())
			{
				if (kBUser.KBUser.ID == User.ID)
				{
					return true;
				}
			}
			return false;
		}

		public List<Kassenblatt> Kassenblätter()
		{
			// Each call rebuilds the list from the database, ordered by sheet number.
			einträge = new List<Kassenblatt>();
			foreach (int kassenblattID in user.Datenbankverbindung.getSingleColumn_Int32("SELECT KassenblattID FROM kassenblatt WHERE KassenbuchID=" + ID + " ORDER BY NUMMER"))
			{
				einträge.Add(new Kassenblatt(user, kassenblattID));
			}
			return einträge;
		}

		public void LeaveEditmode()
		{
			if (rowVersionInfo != null)
			{
				rowVersionInfo.LeaveEditmode();
			}
		}

		private void Load()
		{
			string sqlSelect = "SELECT kb.* FROM kassenbuch kb";
			string sqlWhere = " WHERE kb.KassenbuchID=" + kassenbuchID;
			int userID = user.UserID;
			// Users with ID above 2 who lack the listed admin permissions see the book only
			// through a kassenbuchuser row for themselves; otherwise the read finds nothing and
			// throws not-found. GROUP BY folds duplicate rows produced by the join.
			if (userID > 2 && !user.RollePermission(Rolle.Fibu_Kassenbuch_Admin, RolleAccess.AdmWrite | RolleAccess.NoAccess | RolleAccess.WriteRead))
			{
				sqlSelect += " JOIN kassenbuchuser kbu ON kb.KassenbuchID=kbu.KassenbuchID";
				sqlWhere = sqlWhere + " AND kbu.UserID=" + userID;
			}
			using (IDataReaderEx dataReaderEx = dbConn.getResultReaderEx(sqlSelect + sqlWhere + " GROUP BY kb.KassenbuchID"))
			{
				if (!dataReaderEx.Read())
				{
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Kein Kassenbuch gefunden!"));
				}
				nummer = new LaufendeNummer(dataReaderEx["Nummer"].ToString());
				bezeichnung = dataReaderEx.GetString("aBezeichnung");
				anfangsbestand = dataReaderEx.GetDecimal("fpAnfangsbestand");
				einnahmenBetrag = dataReaderEx.GetDecimal("fpEinnahme_Betrag");
				ausgabenBetrag = dataReaderEx.GetDecimal("fpAusgabe_Betrag");
				endbestand = dataReaderEx.GetDecimal("fpEndbestand");
				minbestand = dataReaderEx.GetDecimal("fpMinbestand");
				maxbestand = dataReaderEx.GetDecimal("fpMaxbestand");
				geoeffnetUserID = dataReaderEx.GetNullsafeInt("GeoeffnetUserID", 0);
				abgeschlossenUserID = dataReaderEx.GetNullsafeInt("AbgeschlossenUserID", 0);
				abgeschlossen = dataReaderEx.GetBoolean("bAbgeschlossen");
				dateEroeffnet = dataReaderEx.GetZephirDate("dateEroeffnet");
				dateAbgeschlossen = dataReaderEx.GetZephirDate("dateAbgeschlossen");
				kontoID = dataReaderEx.GetNullsafeInt("KontoID", 0);
				gegenkontoID = dataReaderEx.GetNullsafeInt("gegenkontoID", 0);
				// The stored integer codes are mapped back to their type objects with GetByID.
				gegenkontoArt = KontoArt.GetByID(dataReaderEx.GetInt32("eGegenkontoTyp"));
				einnahmeAusgabeTyp = EinnahmeAusgabeTyp.GetByID(dataReaderEx.GetInt32("eEinnahmeAusgabeTyp"));
				jahrID = dataReaderEx.GetNullsafeInt("JahrID", 0);
				vorlageBelegID = dataReaderEx.GetNullsafeInt("VorlageBelegID", 0);
				old_anfangsbestand = anfangsbestand;
			}
		}

		public bool QueryEditmode()
		{
			try
			{
				// When the lock is granted the row is reloaded, so edits start from the stored
				// state; false means the locker declined without throwing.
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex)
			{
				// A lock held by another user becomes an ApplicationException naming that user.
				throw new ApplicationException(Sprachtools.Translate("Das Kassenbuch kann nicht bearbeitet werden, da es bereits von {0} bearbeitet wird.", ex.User.VollName));
			}
		}

		public void Discard()
		{
			// A new book was already inserted by the constructor, so discarding it runs Delete,
			// with its checks and locking.
			if (isNew)
			{
				modified = false;
				Delete();
			}
			modified = false;
		}

		/// <summary>
		/// Calls made through the IDatensatz interface land here; the bool-returning Save below is
		/// the one that writes the row.
		/// </summary>
		void IDatensatz.Save()
		{
		}

		public bool Save()
		{
			// Only one open book may use a given account. An existing book excludes its own row
			// from the count; a new row was inserted without KontoID, so it cannot match itself.
			if (kontoID != 0)
			{
				string sql = "SELECT COUNT(*) FROM kassenbuch WHERE bAbgeschlossen=0 AND KontoID=" + kontoID;
				if (!isNew)
				{
					sql = sql + " AND KassenbuchID<>" + kassenbuchID;
				}
				if (Convert.ToInt32(dbConn.getScalar(sql)) > 0)
				{
					// On a conflict a message is shown and nothing is written.
					Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es existiert bereits offenes Kassenbuch mit diesem Sachkonto.\nWählen Sie bitte ein anderes Sachkonto."), WindowsControlLibrary.Globalization.Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}
			try
			{
				// Reading VorlageBeleg here loads the template, or creates one on the first save,
				// so every saved book gets a template document ID.
				dbConn.UpdateValues("kassenbuch", "KassenbuchID=" + kassenbuchID, new Parameter("aBezeichnung", bezeichnung), new Parameter("Nummer", Nummer), new Parameter("fpAnfangsbestand", anfangsbestand), new Parameter("fpEinnahme_Betrag", einnahmenBetrag), new Parameter("fpAusgabe_Betrag", ausgabenBetrag), new Parameter("fpEndbestand", endbestand), new Parameter("fpMinbestand", minbestand), new Parameter("fpMaxbestand", maxbestand), new Parameter("JahrID", DatabaseLibrary.DbConnection.NullsafeInt(jahrID)), new Parameter("KontoID", DatabaseLibrary.DbConnection.NullsafeInt(kontoID)), new Parameter("GegenkontoID", DatabaseLibrary.DbConnection.NullsafeInt(gegenkontoID)), new Parameter("eGegenkontoTyp", gegenkontoArt ?? KontoArt.Kein), new Parameter("eEinnahmeAusgabeTyp", einnahmeAusgabeTyp), new Parameter("GeoeffnetUserID", GeoeffnetBearbeiter), new Parameter("VorlageBelegID", VorlageBeleg));
				rowVersionInfo.Modify();
				isNew = false;
				modified = false;
				old_anfangsbestand = anfangsbestand;
				return true;
			}
			catch (ZephirDuplicateEntryException)
			{
				// A duplicate key on update is reported as a failure to save the number.
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten."));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void SetModified()
		{
			modified = true;
		}

		private void VorlageWaWiBelegErstellen()
		{
			// Starting with the dummy transaction lets the catch call Rollback even when
			// BeginTransaction itself throws.
			IDbTransaction iDbTransaction = DatabaseLibrary.DummyTransaction.Instance;
			try
			{
				iDbTransaction = dbConn.BeginTransaction_OBSOLETE();
				vorlageBeleg = WaWi.Belege.Base.Belege.BelegErzeugen(BelegTyp.Kasseneinnahme);
				vorlageBeleg.Save();
				vorlageBeleg.LeaveEditmode();
				// The new ID is held only in memory until Save writes the VorlageBelegID column.
				vorlageBelegID = DatabaseLibrary.Base.DatensatzToolkit.GetNullSafeID(vorlageBeleg);
				iDbTransaction.Commit();
			}
			catch
			{
				iDbTransaction.Rollback();
				throw;
			}
		}

		private void VorlageWaWiBelegLaden()
		{
			vorlageBeleg = BelegController.BelegLaden(vorlageBelegID, false);
		}

		public bool WiederÖffnen()
		{
			try
			{
				// The lock is requested only when not already held, and the row is reloaded when
				// it is granted.
				if (!rowVersionInfo.Editiermodus && rowVersionInfo.QueryEditmode())
				{
					Load();
				}
				abgeschlossen = false;
				dateAbgeschlossen = null;
				abgeschlossenUserID = 0;
				// Reopening writes NULL to the closing user and date columns.
				user.Datenbankverbindung.UpdateValues("kassenbuch", "KassenbuchID=" + kassenbuchID, new Parameter("AbgeschlossenUserID", null), new Parameter("dateAbgeschlossen", null), new Parameter("bAbgeschlossen", abgeschlossen));
				rowVersionInfo.Modify();
				modified = false;
				return true;
			}
			catch (EditmodeFailedException)
			{
				// A lock held by someone else makes the method return false instead of throwing.
				return false;
			}
		}

		public static void Abschließen(WindowsControlLibrary.Benutzerverwaltung.User User, Kassenbuch AktKassenbuch)
		{
			try
			{
				// As a static member of the class, the method sets the private fields of the given
				// book directly so the object matches what is written. The closing time comes from
				// the database clock.
				AktKassenbuch.abgeschlossen = true;
				AktKassenbuch.abgeschlossenUserID = User.UserID;
				AktKassenbuch.dateAbgeschlossen = new ZephirDate(User.Datenbankverbindung.GetDateTime(false));
				User.Datenbankverbindung.UpdateValues("kassenbuch", "KassenbuchID=" + AktKassenbuch.ID, new Parameter("bAbgeschlossen", AktKassenbuch.abgeschlossen), new Parameter("AbgeschlossenUserID", User.UserID), new Parameter("dateAbgeschlossen", AktKassenbuch.dateAbgeschlossen));
			}
			catch (ApplicationException)
			{
				// On failure the connection-level transaction is rolled back; application errors
				// are replaced by a generic translated message.
				User.Datenbankverbindung.Rollback_OBSOLETE();
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Schließen aufgetreten."));
			}
			catch (Exception ex)
			{
				User.Datenbankverbindung.Rollback_OBSOLETE();
				throw ex;
			}
		}

		public static List<int> AlleOffenenKassenbuchenIDs(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			// Lists the books that are not closed and were opened by the given user.
			return User.Datenbankverbindung.getSingleColumn_Int32("SELECT KassenbuchID FROM kassenbuch WHERE bAbgeschlossen=0 AND GeoeffnetUserID = " + User.UserID);
		}

		public static void Entsperren(WindowsControlLibrary.Benutzerverwaltung.User User, Kassenbuch AktKassenbuch)
		{
			try
			{
				AktKassenbuch.abgeschlossen = false;
				AktKassenbuch.abgeschlossenUserID = 0;
				// Unlike WiederÖffnen, the date is written as DateTime(1,1,1) rather than NULL,
				// and the user ID 0 goes through NullsafeInt. Nothing is locked or reloaded first.
				AktKassenbuch.dateAbgeschlossen = new ZephirDate(new DateTime(1, 1, 1));
				User.Datenbankverbindung.UpdateValues("kassenbuch", "KassenbuchID=" + AktKassenbuch.ID, new Parameter("bAbgeschlossen", AktKassenbuch.abgeschlossen), new Parameter("AbgeschlossenUserID", DatabaseLibrary.DbConnection.NullsafeInt(AktKassenbuch.abgeschlossenUserID)), new Parameter("dateAbgeschlossen", AktKassenbuch.dateAbgeschlossen));
			}
			catch (ApplicationException)
			{
				User.Datenbankverbindung.Rollback_OBSOLETE();
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Schließen aufgetreten."));
			}
			catch (Exception ex)
			{
				User.Datenbankverbindung.Rollback_OBSOLETE();
				throw ex;
			}
		}

		public static Kassenbuch KassenbuchLaden(WindowsControlLibrary.Benutzerverwaltung.User User, int Nummer)
		{
			// Looks up the book by running number, not by ID.
			object scalar = User.Datenbankverbindung.getScalar("SELECT KassenbuchID FROM kassenbuch WHERE Nummer=" + Nummer);
			if (scalar != null)
			{
				return new Kassenbuch(User, Convert.ToInt32(scalar));
			}
			// No match passes -1 to the loading constructor, which throws when Load finds no such
			// row.
			return new Kassenbuch(User, -1);
		}

		public static string Rechte2String(Rolle Rolle, WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			if (Rolle != null && User != null)
			{
				// Formats the granted rights byte of the role; returns "" when the role or user is
				// null, and IsKBUser treats "" as no rights.
				return RolleHelper.Format_Granted(User.RolleByte(Rolle));
			}
			return "";
		}
	}
}
