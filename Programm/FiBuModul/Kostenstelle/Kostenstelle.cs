/*
 * Loads, creates, books into and saves one cost-center or cost-carrier row of table kostenstelle,
 * whose type is a KstKtrTyp. Constructors either read a row into the inherited base/delta figures
 * or insert a new row at once with a free number. UmsatzBuchen and UmsatzLöschen change the
 * figures by the booked amounts, pass the booking to a KstKontoZuordnung and call Save. Save
 * writes the master data plus the inherited column=column+delta clauses in one transaction and
 * then folds the deltas. Static members look up numbers and IDs, keep an optional per-ID instance
 * cache, and roll period and year figures forward for all rows at once.
 */
namespace FiBuModul.Kostenstelle;

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using static DatabaseLibrary.DbConnection;
using static DatabaseLibrary.DbTools;



public class Kostenstelle : KontoBase2, IDatensatz
{
	User user;
	DbConnection dbConn;

	FreieLaufendeNummer kstnummer;

	FiBuParameter fibuParam;
	KstKtrTyp typ;
	bool aktiv;


	/// <summary>
	/// Set only by the number-and-type constructor, and only when a row was found; the other
	/// constructors leave it false.
	/// </summary>
	public bool kostenstelleexistiert;
	/// <summary>
	/// Set by InsertNew; Discard deletes the row while it is true, and Save leaves it unchanged.
	/// </summary>
	bool isnew;
	bool modified;
	int kostenBereichID;
	int kostenstelleID;
	int nummer;

	string beschreibung = "";
	string bezeichnung = "";

	int version;
	/// <summary>
	/// Same base/delta pair as the inherited figures, but Save writes the combined value rather
	/// than an increment.
	/// </summary>
	decimal lohnkostenZuschlagsSatzBase;
	decimal lohnkostenZuschlagsSatzDiff;
	/// <summary>
	/// Null while caching is off; while it is on, GetKostenstelle returns one shared instance per
	/// KostenstelleID.
	/// </summary>
	static Dictionary<int, Kostenstelle> ht_cacheKostenstelle;


	/// <summary>
	/// Copies the master data of another instance into a new row. typ must be set before InsertNew
	/// because the number series and the inserted eTyp depend on it. The plan values become deltas
	/// over a zero base and reach the row only when Save runs.
	/// </summary>
	public Kostenstelle(Kostenstelle AktKostenstelle)
	{
		dbConn = AktKostenstelle.dbConn;
		this.Bezeichnung = AktKostenstelle.Bezeichnung;
		this.Beschreibung = AktKostenstelle.Beschreibung;
		this.PlanVorjahr = AktKostenstelle.PlanVorjahr;
		this.PlanAktJahr = AktKostenstelle.PlanAktJahr;
		this.PlanGesamt = AktKostenstelle.PlanGesamt;
		this.kostenBereichID = AktKostenstelle.KostenbereichID;
		aktiv = AktKostenstelle.Aktiv;
		typ = AktKostenstelle.typ;
		this.InsertNew();
	}

	/// <summary>
	/// Konstruktor für bestehende Kostenstelle Objekte
	/// </summary>
	public Kostenstelle(int Nummer, KstKtrTyp Typ)
	{
		// Uses the current user's connection. When no row has this number and type, no exception
		// is raised, the ID stays 0 and kostenstelleexistiert stays false.
		user = User.Current;
		dbConn = user.Datenbankverbindung;

		nummer = Nummer;
		try
		{
			using (IDataReaderEx rd = dbConn.getResultReaderEx("SELECT * FROM kostenstelle WHERE Nummer=" + nummer + " AND kostenstelle.eTyp = " + Typ.ID))
				if (rd.Read())
				{
					// Resolves to KontoBase2.Load, which also runs KontoBase1.Load, so every
					// inherited figure is read and all deltas are zero.
					base.Load(rd);
					kostenstelleID = rd.GetInt32("KostenstelleID");
					nummer = rd.GetInt32("Nummer");

					bezeichnung = rd.GetString("aName");
					beschreibung = rd.GetString("aBeschreibung");
					aktiv = rd.GetBoolean("bAktiv");
					kostenBereichID = rd.GetNullsafeInt("KostenbereichID");
					version = rd.GetInt32("VersionHash");
					typ = KstKtrTyp.GetByID(rd.GetInt32("eTyp"));
					lohnkostenZuschlagsSatzBase = rd.GetDecimal("fpLohnkostenZuschlagsSatz");
					lohnkostenZuschlagsSatzDiff = 0;
					kostenstelleexistiert = true;
				}
		}
		catch (Exception)
	{
		// Any failure inside the try, including one from reading a column, is replaced by this
		// message, so the original exception is not passed on.
		throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Kostenstelle aufgetreten"));
	}

	}


	/// <summary>
	/// Sets only the user and connection and neither reads nor inserts a row; LadenOderErstellen
	/// uses this instance to hold the ID it finds.
	/// </summary>
	Kostenstelle(User User, string Name)
	{
		user = User;
		dbConn = user.Datenbankverbindung;

	}

	/// <summary>
	/// Inserts a new active row of the given type with no cost area. Bezeichnung and Beschreibung
	/// are empty in the insert, so they must be set and Save called to store them.
	/// </summary>
	public Kostenstelle(User User, KstKtrTyp Typ)
	{
		user = User;
		dbConn = user.Datenbankverbindung;

		typ = Typ;

		this.aktiv = true;
		this.kostenBereichID = 0;
		this.InsertNew();
	}

	/// <summary>
	/// Looks the row up by primary key. If none is found, the ApplicationException thrown inside is
	/// caught below and replaced by the general loading error.
	/// </summary>
	public Kostenstelle(User User, int ID)
	{
		user = User;
		dbConn = user.Datenbankverbindung;

		kostenstelleID = ID;
		try
		{
			using (IDataReaderEx rd = dbConn.getResultReaderEx(string.Format("SELECT * FROM kostenstelle WHERE KostenstelleID={0}", ID)))
				if (rd.Read())
				{
					base.Load(rd);
					aktiv = rd.GetBoolean("bAktiv");
					nummer = rd.GetInt32("Nummer");
					bezeichnung = rd.GetString("aName");
					beschreibung = rd.GetString("aBeschreibung");
					kostenBereichID = rd.GetNullsafeInt("KostenbereichID");
					typ = KstKtrTyp.GetByID(rd.GetInt32("eTyp"));
					version = rd.GetInt32("VersionHash");
					lohnkostenZuschlagsSatzBase = rd.GetDecimal("fpLohnkostenZuschlagsSatz");
					lohnkostenZuschlagsSatzDiff = 0;
				}
				else
				{
					throw new ApplicationException(Sprachtools.Translate("{0} wurde nicht gefunden", typ));
				}
		}
		catch (Exception)
	{
		throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden aufgetreten"));
	}
	}

	/// <summary>
	/// gibt Typ der Kostenstelle zurück
	/// </summary>
	public KstKtrTyp Typ => typ;

	/// <summary>
	/// Read from FiBuParameter on first access and then kept for the life of this instance.
	/// </summary>
	public FiBuParameter FibuParam => fibuParam ?? (fibuParam = FiBuParameter.GetFibuParameter());


	/// <summary>
	/// Gibt zurück oder setzt ob Kostenstelle aktiv ist
	/// </summary>
	public bool Aktiv
	{
		get { return aktiv; }
		set { aktiv = value; }
	}

	/// <summary>
	/// CacheFähige Datensätze werden beim erstellen/laden aus dem cache gezogen
	/// oder in den Cache geschrieben
	/// </summary>
	public static bool CacheDataFromDB_Kostenstelle
	{
		// Caching is on exactly while the dictionary exists. Turning it on again keeps existing
		// entries, and turning it off drops all of them.
		get => ht_cacheKostenstelle != null;
		set
		{
			if (value)
			{
				ht_cacheKostenstelle ??= new Dictionary<int, Kostenstelle>();
			}
			else if (ht_cacheKostenstelle != null)
			{
				ht_cacheKostenstelle.Clear();
				ht_cacheKostenstelle = null;
			}
		}
	}

	/// <summary>
	/// Gibt zurück ob datensatz neu erstellt
	/// Wird nur ein Datensatz neu erstellt, wird in die Datenbank geschrieben.
	/// </summary>
	public bool IsNew
	{
		set { isnew = value; }
		get { return isnew; }
	}

	/// <summary>
	/// Gibt zurück, ob der Datensatz geändert wurde.
	/// Wird nur ein Datensatz geändert, wird in die Datenbank zurückgeschrieben
	/// </summary>
	public bool Modified
	{
		get { return modified; }
		set { modified = value; }
	}

	/// <summary>
	/// A delta over the loaded base like the inherited figures; Save folds the delta into the base
	/// after the commit.
	/// </summary>
	public decimal LohnkostenZuschlagsSatz
	{
		get { return lohnkostenZuschlagsSatzBase + lohnkostenZuschlagsSatzDiff; }
		set { lohnkostenZuschlagsSatzDiff = value - lohnkostenZuschlagsSatzBase; }
	}
	public int ID => kostenstelleID;

	public int KostenbereichID
	{
		get { return kostenBereichID; }
		set { kostenBereichID = value; }
	}

	/// <summary>
	/// Kostenstellen Nummer
	/// </summary>
	public int Nummer
	{
		get { return nummer; }
		set { nummer = value; }
	}

	public int Version => version;

	#region IDatensatz Members

	/// <summary>
	/// Beschreibung der Kostenstelle
	/// </summary>
	public string Beschreibung
	{
		get => beschreibung; set => beschreibung = value;
	}

	/// <summary>
	/// Bezeichnung der Kostenstelle
	/// </summary>
	public string Bezeichnung
	{
		get => bezeichnung; set => bezeichnung = value;
	}

	/// <summary>
	/// Deletes the row immediately, outside any transaction. A constraint exception, raised while
	/// the row is still referenced, is turned into a message worded for the record's type.
	/// </summary>
	public void Delete()
	{
		try
		{
			dbConn.nonquery(string.Format("DELETE FROM kostenstelle WHERE KostenstelleID={0}", this.ID));
		}
		catch (ZephirConstraintException err)
		{
			throw new ApplicationException(
				this.Typ == KstKtrTyp.Kostenstelle
				? Sprachtools.Translate("Die Kostenstelle kann nicht gelöscht werden, da sie bereits verwendet wird.")
				: Sprachtools.Translate("Der Kostenträger kann nicht gelöscht werden, da er bereits verwendet wird."), err);
		}
	}

	/// <summary>
	/// Takes the next free number within the record's type (filter eTyp) and inserts the row at
	/// once, so the object has a real KostenstelleID before Save; kostenBereichID goes through
	/// NullsafeInt. kstnummer.Save is called only at the end of a successful Save.
	/// </summary>
	public void InsertNew()
	{
		kstnummer = new FreieLaufendeNummer(typ.GenericName, "kostenstelle", "Nummer", "eTyp=" + typ.ID);
		nummer = (int)kstnummer.Nummer;
		kostenstelleID = dbConn.InsertValues_ID(
			"kostenstelle",
			new Parameter("aName", bezeichnung),
			new Parameter("aBeschreibung", beschreibung),
			new Parameter("eTyp", typ),
			new Parameter("bAktiv", aktiv),
			new Parameter("Nummer", nummer),
			new Parameter("KostenbereichID", NullsafeInt(kostenBereichID))
		);

		this.modified = true;
		this.isnew = true;
	}

	/// <summary>
	/// überprüft ob Nummer bereits im Typ vorhanden ist
	/// </summary>
	public bool NummerExist(int NR)
	{
		// Any row with this number in the same type counts, including this instance's own row.
		return dbConn.getScalar(string.Format("SELECT KostenstelleID FROM kostenstelle WHERE Nummer={0} AND eTyp ={1}", NR, Typ.ID)) != null;
	}

	/// <summary>
	/// Setzt die Aenderungen wieder zurueck.
	/// </summary>
	public void Discard()
	{
		// Only a row created by InsertNew is deleted; a loaded record keeps its row and only loses
		// the modified flag. In-memory deltas are not reset here.
		if (isnew)
		{
			this.Delete();
		}
		Modified = false;
	}

	/// <summary>
	/// Writes the master data as absolute values and the figures as increments in one UPDATE inside
	/// a transaction. PostSave runs only after the commit, so if the statement fails, the rollback
	/// leaves the deltas pending and a retry sends them again. A duplicate-entry exception becomes
	/// a number error message; any other exception is rethrown after the rollback.
	/// </summary>
	public void Save()
	{
		try
		{
			dbConn.BeginTransaction_OBSOLETE();

			StringBuilder sbUpdate = new StringBuilder("UPDATE kostenstelle SET");
			const string c_UpdParam = "\r\n {0}={1},";

			sbUpdate.AppendFormat(c_UpdParam, "Nummer", nummer);
			sbUpdate.AppendFormat(c_UpdParam, "aName", ValueToDBValue(bezeichnung));
			sbUpdate.AppendFormat(c_UpdParam, "aBeschreibung", ValueToDBValue(beschreibung));
			sbUpdate.AppendFormat(c_UpdParam, "bAktiv", ValueToDBValue(aktiv));
			sbUpdate.AppendFormat(c_UpdParam, "KostenbereichID", ValueToDBValue(NullsafeInt(kostenBereichID)));
			// Resolves to KontoBase2.PreSave, which also adds the KontoBase1 clauses.
			base.PreSave(ref sbUpdate);
			if (lohnkostenZuschlagsSatzDiff != 0)
			{
				// Written as the full value, not as column+delta like the inherited figures.
				sbUpdate.AppendFormat(c_UpdParam, "fpLohnkostenZuschlagsSatz", ValueToDBValue(LohnkostenZuschlagsSatz));
			}
			// VersionHash is always appended last, so the builder always ends in a comma.
			sbUpdate.AppendFormat(c_UpdParam, "VersionHash", 1);
			// Drops the trailing comma of the last clause before WHERE is added.
			sbUpdate.Length--;
			dbConn.nonquery(sbUpdate.Append("\r\n WHERE KostenstelleID=" + kostenstelleID).ToString());
			dbConn.Commit_OBSOLETE();

			// Runs only after the commit and folds the inherited deltas and the surcharge delta
			// into their bases.
			base.PostSave();
			lohnkostenZuschlagsSatzBase += lohnkostenZuschlagsSatzDiff;
			lohnkostenZuschlagsSatzDiff = 0;
			// kstnummer is set only by InsertNew, so for a loaded record this call does nothing.
			kstnummer?.Save();
		}
		catch (ZephirDuplicateEntryException)
		{
			dbConn.Rollback_OBSOLETE();
			throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten"));
		}
		catch (Exception e)
		{
			dbConn.Rollback_OBSOLETE();
			throw e;
		}
	}

	public void SetModified()
	{
		modified = true;
	}

	#endregion

	public override string ToString()
	{
		return this.nummer.ToString();
	}

	/// <summary>
	/// Bucht in der Kostenstelle/Kostenträger und im Konto spezifischen Kst-Kt-Zuordnungsobjekt
	/// </summary>
	public void UmsatzBuchen(SachKonto Konto, decimal UmsatzSoll, decimal UmsatzHaben, BuchungPeriode BuchPeriode)
	{
		
		// MeldungUmsätzeAusgeben always throws, so a locked period stops here with nothing
		// changed, and the !Gesperrt check below only sees open periods.
		if (BuchPeriode.Gesperrt)
		{
			MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.)", BuchPeriode.Monat, BuchPeriode.Jahr));
		}

		try
		{
			if (!BuchPeriode.Gesperrt)
			{
				// The first matching branch wins, and the period status is checked before the
				// year-end state and the year type. Example: Soll 100 in the current period adds
				// 100 to UmsatzSollAktPeriode and UmsatzSollJahr as deltas, then 100 to
				// UmsatzSollGesamt below; Save then adds 100 to each of those three columns.
				if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
				{
					UmsatzHabenAktPeriode += UmsatzHaben;
					UmsatzSollAktPeriode += UmsatzSoll;
					UmsatzHabenJahr += UmsatzHaben;
					UmsatzSollJahr += UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
				{
					UmsatzHabenFolgePeriode += UmsatzHaben;
					UmsatzSollFolgePeriode += UmsatzSoll;
					UmsatzHabenJahr += UmsatzHaben;
					UmsatzSollJahr += UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
				{
					UmsatzHabenVorPeriode += UmsatzHaben;
					UmsatzSollVorPeriode += UmsatzSoll;
					UmsatzHabenJahr += UmsatzHaben;
					UmsatzSollJahr += UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
				{
					// The last month of the previous year counts in both the last-month and the
					// previous-year totals, not in the current year.
					UmsatzHabenLMVorJahr += UmsatzHaben;
					UmsatzSollLMVorJahr += UmsatzSoll;
					UmsatzHabenVorJahr += UmsatzHaben;
					UmsatzSollVorJahr += UmsatzSoll;
				}
				else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
				{
					// For a provisional year end, a period not matched above goes to the
					// previous-year totals, and December also goes to the last-month totals.
					UmsatzHabenVorJahr += UmsatzHaben;
					UmsatzSollVorJahr += UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						UmsatzHabenLMVorJahr += UmsatzHaben;
						UmsatzSollLMVorJahr += UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
				{
					UmsatzHabenVorJahr += UmsatzHaben;
					UmsatzSollVorJahr += UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						UmsatzHabenLMVorJahr += UmsatzHaben;
						UmsatzSollLMVorJahr += UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
				{
					// A current-year period that matched no status above only changes the year
					// totals.
					UmsatzHabenJahr += UmsatzHaben;
					UmsatzSollJahr += UmsatzSoll;
				}

				// Overall totals change for every booking that gets this far; if no branch above
				// matched, only these change.
				UmsatzHabenGesamt += UmsatzHaben;
				UmsatzSollGesamt += UmsatzSoll;
				// The account-specific assignment is booked before this record is saved; an
				// exception from it leaves this record's deltas unsaved in memory.
				KstKontoZuordnung zuordnung = new KstKontoZuordnung(user, this, Konto);
				zuordnung.UmsatzBuchen(UmsatzSoll, UmsatzHaben, BuchPeriode);
				this.Save();
			}
		}
		catch (ApplicationException exc)
		{
			throw exc;
		}
	}

	/// <summary>
	/// Löscht in der Kostenstelle/Kostenträger und im Konto spezifischen Kst-Kt-Zuordnungsobjekt
	/// </summary>
	public void UmsatzLöschen(SachKonto Konto, decimal UmsatzSoll, decimal UmsatzHaben, BuchungPeriode BuchPeriode)
	{
		// Mirrors UmsatzBuchen with subtraction, but the account assignment is reversed first,
		// before any total of this record changes.
		if (BuchPeriode.Gesperrt)
		{
			MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.)", BuchPeriode.Monat, BuchPeriode.Jahr));
		}

		KstKontoZuordnung zuordnung = new KstKontoZuordnung(user, this, Konto);
		zuordnung.UmsatzLöschen(UmsatzSoll, UmsatzHaben, BuchPeriode);

		if (!BuchPeriode.Gesperrt)
		{
			if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
			{
				UmsatzHabenAktPeriode -= UmsatzHaben;
				UmsatzSollAktPeriode -= UmsatzSoll;
				UmsatzHabenJahr -= UmsatzHaben;
				UmsatzSollJahr -= UmsatzSoll;
			}
			else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
			{
				UmsatzHabenFolgePeriode -= UmsatzHaben;
				UmsatzSollFolgePeriode -= UmsatzSoll;
				UmsatzHabenJahr -= UmsatzHaben;
				UmsatzSollJahr -= UmsatzSoll;
			}
			else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
			{
				UmsatzHabenVorPeriode -= UmsatzHaben;
				UmsatzSollVorPeriode -= UmsatzSoll;
				UmsatzHabenJahr -= UmsatzHaben;
				UmsatzSollJahr -= UmsatzSoll;
			}
			else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
			{
				UmsatzHabenLMVorJahr -= UmsatzHaben;
				UmsatzSollLMVorJahr -= UmsatzSoll;
				UmsatzHabenVorJahr -= UmsatzHaben;
				UmsatzSollVorJahr -= UmsatzSoll;
			}
			else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
			{
				UmsatzHabenVorJahr -= UmsatzHaben;
				UmsatzSollVorJahr -= UmsatzSoll;
				if (BuchPeriode.Monat == 12)
				{
					UmsatzHabenLMVorJahr -= UmsatzHaben;
					UmsatzSollLMVorJahr -= UmsatzSoll;
				}
			}
			else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
			{
				UmsatzHabenVorJahr -= UmsatzHaben;
				UmsatzSollVorJahr -= UmsatzSoll;
				if (BuchPeriode.Monat == 12)
				{
					UmsatzHabenLMVorJahr -= UmsatzHaben;
					UmsatzSollLMVorJahr -= UmsatzSoll;
				}
			}
			else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
			{
				UmsatzHabenJahr -= UmsatzHaben;
				UmsatzSollJahr -= UmsatzSoll;
			}

			UmsatzHabenGesamt -= UmsatzHaben;
			UmsatzSollGesamt -= UmsatzSoll;
			this.Save();
		}
	}

	/// <summary>
	/// Gibt die kleinste verwendete Nummer für Kst oder Kt zurück
	/// </summary>
	public static int ErsteNummer(KstKtrTyp Typ)
	{
		// MIN over an empty set is NULL, which getScalar returns as null and Convert.ToInt32 as 0.
		return Convert.ToInt32(DbConnection.Current.getScalar(string.Format("SELECT MIN(Nummer) FROM kostenstelle WHERE eTyp={0}", Typ.ID)));
	}

	/// <summary>
	/// Without a cache, every call loads a fresh instance. With a cache, the first load per ID is
	/// stored and later calls return that same object, including any unsaved changes made to it; a
	/// failed load throws and stores nothing.
	/// </summary>
	public static Kostenstelle GetKostenstelle(User User, int KostenstelleID)
	{
		return ht_cacheKostenstelle == null
			? new Kostenstelle(User, KostenstelleID)
			: ht_cacheKostenstelle.ContainsKey(KostenstelleID)
			? ht_cacheKostenstelle[KostenstelleID]
			: (ht_cacheKostenstelle[KostenstelleID] = new Kostenstelle(User, KostenstelleID));
	}

	public static Kostenstelle KostenstelleLaden(User User, int Nummer, KstKtrTyp Typ)
	{
		// When no row has this number and type, -1 is passed as the ID, and the ID constructor
		// then throws unless a row with that ID exists.
		object ValObj = User.Datenbankverbindung.getScalar(string.Format("SELECT KostenstelleID FROM kostenstelle WHERE Nummer={0} AND eTyp={1}", Nummer, Typ.ID));
		return ValObj == null
			? new Kostenstelle(User, -1)
			: new Kostenstelle(User, Convert.ToInt32(ValObj));
	}

	/// <summary>
	/// Returns the ID of a row whose name equals Name, of either type because eTyp is not filtered;
	/// otherwise it creates a new cost center with that name. Any exception from the lookup is
	/// swallowed, so a failing query also leads to creation.
	/// </summary>
	public static int LadenOderErstellen(User User, string Name)
	{
		Kostenstelle kst = new Kostenstelle(User, Name);

		try
		{
			using (IDataReaderEx rd = kst.dbConn.getResultReaderEx("SELECT KostenstelleID FROM kostenstelle WHERE aName=@aName LIMIT 1", new Parameter("@aName", Name)))
			{
				if (rd.Read())
				{
					kst.kostenstelleID = rd.GetInt32(0);
					return kst.ID;
				}
			}

		}
		catch
		{
		}
		// The constructor inserts the row with an empty name, and Save then writes the name.
		kst = new Kostenstelle(User, KstKtrTyp.Kostenstelle) { Bezeichnung = Name };
		kst.Save();
		return kst.ID;
	}

	/// <summary>
	/// Gibt die größte verwendete Nummer für Kst oder Kt zurück
	/// </summary>
	public static int LetzteNummer(KstKtrTyp Typ)
	{
		object ValObj = DbConnection.Current.getScalar(string.Format("SELECT MAX(Nummer) FROM kostenstelle WHERE eTyp={0}", Typ.ID));
		// MAX over an empty set gives DBNull; like a null result it gives 0.
		return ValObj == null || ValObj == DBNull.Value ? 0 : Convert.ToInt32(ValObj);
	}

	/// <summary>
	/// Always throws, so callers stop at this point.
	/// </summary>
	public static void MeldungUmsätzeAusgeben(string Text)
	{
		throw new ApplicationException(Text);
	}

	/// <summary>
	/// Moves every row's period figures one step forward: current becomes previous, following
	/// becomes current, and following becomes 0; for example, Soll previous 30, current 50,
	/// following 20 becomes 50, 20, 0. Each column is read before it is overwritten, so the result
	/// does not depend on assignment order. Instances already in memory keep their old bases.
	/// </summary>
	public static void PeriodenAbschluss(DbConnection DBConn)
	{
		DBConn.nonquery("UPDATE kostenstelle SET fpUmsatzHabenVorPeriode=fpUmsatzHabenAktPeriode, fpUmsatzSollVorPeriode=fpUmsatzSollAktPeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenFolgePeriode=0, fpUmsatzSollFolgePeriode=0, VersionHash=VersionHash+1");
		KstKontoZuordnung.PeriodenAbschluss(DBConn);
	}

	/// <summary>
	/// Provisional year end for all rows. Previous-year totals become this year's totals minus the
	/// following period, Saldo2VorJahr becomes the old previous-year Haben minus Soll, the current
	/// period becomes the last month of the previous year, and the following period becomes
	/// current. Example: SollJahr 1000, SollFolge 100, SollAkt 80 give SollVorJahr 900, SollJahr
	/// 100, SollLMVorjahr 80, SollAkt 100, SollFolge 0.
	/// </summary>
	public static void VorlJahresAbschluss(DbConnection DBConn)
	{
		DBConn.nonquery("UPDATE kostenstelle SET fpSaldo2VorJahr=fpUmsatzHabenVorJahr-fpUmsatzSollVorJahr, fpUmsatzSollVorJahr=fpUmsatzSollJahr-fpUmsatzSollFolgePeriode, fpUmsatzHabenVorJahr=fpUmsatzHabenJahr-fpUmsatzHabenFolgePeriode, fpUmsatzSollJahr=fpUmsatzSollFolgePeriode, fpUmsatzHabenJahr=fpUmsatzHabenFolgePeriode, fpUmsatzSollVorPeriode=0, fpUmsatzHabenVorPeriode=0, fpUmsatzSollLMVorjahr=fpUmsatzSollAktPeriode, fpUmsatzHabenLMVorjahr=fpUmsatzHabenAktPeriode, fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, fpUmsatzSollFolgePeriode=0, fpUmsatzHabenFolgePeriode=0, VersionHash=VersionHash+1");
		KstKontoZuordnung.VorlJahresAbschluss(DBConn);
	}

	/// <summary>
	/// Counts recurring bookings that carry a cost center or cost carrier, and returns false
	/// without a query when neither flag is set.
	/// </summary>
	public static bool WirdVerwendet(int SachkontoID = 0, bool KSTPrüfen = false, bool KTRPrüfen = false)
	{
		if (!KSTPrüfen && !KTRPrüfen)
		{
			return false;
		}

		bool ret = false;
		string sql = "SELECT COUNT(*) FROM wiederkehrendebuchung b WHERE (1=1)";

		// With an account ID, the flags only decide whether the query runs: any cost center or
		// carrier on the side where the account is booked counts.
		if (SachkontoID > 0)
		{
			sql += " AND ((KontoSollID = " + SachkontoID + " AND  (KostenstelleSollID > 0 OR KostentraegerSollID > 0)) OR (KontoHabenID = " + SachkontoID + " AND (KostenstelleHabenID > 0 OR KostentraegerHabenID > 0)))";
		}
		else
		{
			// Without an account, the selected kinds are OR-ed; for example, only KSTPrüfen gives
			// AND ( (KostenstelleSollID > 0 OR KostenstelleHabenID > 0)).
			sql += "AND (" + (KSTPrüfen ? " (KostenstelleSollID > 0 OR KostenstelleHabenID > 0)" : "");

			if (KSTPrüfen & KTRPrüfen)
			{
				sql += " OR ";
			}

			if (KTRPrüfen)
			{
				sql += "(KostentraegerSollID > 0 OR KostentraegerHabenID > 0)";
			}

			sql += ")";
		}
		// COUNT(*) returns one row, read as the first list element; a null or empty list gives
		// false.
		IList<int> l = DbConnection.Current.getSingleColumn_Int32(sql);
		if ((l != null) && (l.Count > 0))
		{
			ret = (l[0] > 0);
		}

		return ret;
	}

}
