/*
 * Links one cost centre to one ledger account and keeps that pair's turnover totals, which it
 * inherits from KontoBase2, in a row of kstkontozuordnung. The constructor finds the row for the
 * pair or inserts it. UmsatzBuchen and UmsatzLöschen add or subtract an amount in the period and
 * year buckets chosen by the booking period, then call Save. Save sends only the columns that the
 * base class reports through PreSave. The static period-close and provisional year-close methods
 * shift the buckets of every row in a single UPDATE.
 */
namespace FiBuModul.Kostenstelle
{
	using System.Data;
	using System.Data.OleDb;

	using System.Text;

	using DatabaseLibrary;
	using DatabaseLibrary.Base;
	using FiBuModul.Base;
	using FiBuModul.Buchungsperiode;
	using FiBuModul.FiBuEinrichtung;
	using WindowsControlLibrary.Globalization;
	using WindowsControlLibrary.Benutzerverwaltung;
	using FiBuModul.Sachkonto;
	
	public class KstKontoZuordnung : KontoBase2, IDatensatz
	{
		private DbConnection dbConn;
		private User user;
		private bool isnew;
		private bool modified;
		private SachKonto sachkonto;
	
		/// <summary>
		/// Loaded on first use by FibuParam and then kept.
		/// </summary>
		private FiBuParameter fibuParam;
		private int kontoID;
		private int kostenstelleID;

		/// <summary>
		/// Primary key of the row, KostenstelleKontoID. Delete and Save use it.
		/// </summary>
		private int kstKontoID;
		
		public KstKontoZuordnung(User User, Kostenstelle KST, SachKonto KTO)
		{
			user = User;
			dbConn = user.Datenbankverbindung;
			kostenstelleID = KST.ID;
			this.sachkonto = KTO;
			kontoID = sachkonto.ID;
					
			// An existing link for the pair is reused. Otherwise a new row is inserted and marked
			// as new.
			if (!this.Load(this.kostenstelleID, this.kontoID))
			{
				try
				{
					// Called before the insert. A duplicate-entry exception from the insert means
					// the pair already exists, and it is handled by loading that row.
					dbConn.EnableExceptions();
					kstKontoID = dbConn.InsertValues_ID("kstkontozuordnung",
					   			new Parameter("KostenstelleID", this.kostenstelleID),
								new Parameter("SachkontoID", kontoID));
					isnew = true;
				}
				catch (ZephirDuplicateEntryException)
				{
					this.Load(this.kostenstelleID, this.kontoID);
				}
			}
		}

		public FiBuParameter FibuParam
		{
			get
			{
				if (fibuParam == null)
				{
					fibuParam = FiBuParameter.GetFibuParameter();
				}
				return fibuParam;
			}
		}

		public bool IsNew
		{
			get 
			{
				return this.isnew;
			}
			set
			{
				this.isnew = value;
			}
		}

		public bool Modified 
		{
			get 
			{
				return this.modified;
			}
			set
			{
				this.modified = value;
			}
		}
		
		public int ID
		{
			get { return kstKontoID; }
		}

		public void Delete()
		{
			// Deletes the row at once, with no transaction and no lock.
			dbConn.nonquery("DELETE FROM kstkontozuordnung WHERE KostenstelleKontoID=" + this.ID.ToString());
		}

		private bool Load(int KostenstelleID, int KontoID)
		{
			using(IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT * FROM kstkontozuordnung WHERE KostenstelleID=" + KostenstelleID.ToString() + 
				" AND SachkontoID=" + KontoID.ToString())) 
			{
				if (!rdr.Read()) return false;

				// The base class reads its own columns, such as the turnover totals, from the same
				// reader.
				base.Load(rdr);

				this.kstKontoID = rdr.GetInt32("KostenstelleKontoID");
				return true;
			}
		}
			
		public void Discard()
		{			
			if (isnew) 
			{
				// Removes the row that the constructor inserted for a link that is still marked
				// new.
				this.Delete();		
			}
			this.Modified = false;
		}

		public void Save()
		{			
			// The SET clause is built up by the base class. Its length before PreSave shows
			// whether anything was appended.
			StringBuilder statement = new StringBuilder("UPDATE kstkontozuordnung SET");
			int statementlen = statement.Length;

			base.PreSave(ref statement);

			// If PreSave adds nothing, no SQL is run. PostSave is still called.
			if (statement.Length > statementlen)
			{				
				// Removes the trailing comma after the last assignment, for example "SET a=1,"
				// becomes "SET a=1", so the WHERE clause can follow.
				if (statement[statement.Length - 1] == ',') 
					--statement.Length;

				dbConn.nonquery(statement.Append("\r\n WHERE KostenstelleKontoID=" + kstKontoID.ToString()).ToString());
			}

			base.PostSave();			
		}

		public void SetModified()
		{
			this.Modified = true;
		}

		public void UmsatzBuchen(decimal UmsatzSoll, decimal UmsatzHaben, BuchungPeriode BuchPeriode)
		{
			// A locked period only produces a message. The next check is the exact opposite, so
			// nothing is booked or saved.
			if (BuchPeriode.Gesperrt)
			{
				Kostenstelle.MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.)", BuchPeriode.Monat, BuchPeriode.Jahr));
			}
			if (!BuchPeriode.Gesperrt)
			{
				// The first matching branch is the only one applied. For example, Soll 100 in a
				// period with status Aktuell adds 100 to the current-period and year Soll totals,
				// and the grand total below adds another 100.
				if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
				{
					this.UmsatzHabenAktPeriode = this.UmsatzHabenAktPeriode + UmsatzHaben;
					this.UmsatzSollAktPeriode = this.UmsatzSollAktPeriode + UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr + UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr + UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
				{
					this.UmsatzHabenFolgePeriode = this.UmsatzHabenFolgePeriode + UmsatzHaben;
					this.UmsatzSollFolgePeriode = this.UmsatzSollFolgePeriode + UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr + UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr + UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
				{
					this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr + UmsatzHaben;
					this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr + UmsatzSoll;	
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr + UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr + UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
				{
					this.UmsatzHabenVorPeriode = this.UmsatzHabenVorPeriode + UmsatzHaben;
					this.UmsatzSollVorPeriode = this.UmsatzSollVorPeriode + UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr + UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr + UmsatzSoll;
				}
				else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
				{
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr + UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr + UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr + UmsatzHaben;
						this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr + UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
				{
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr + UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr + UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr + UmsatzHaben;
						this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr + UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
				{
					this.UmsatzHabenJahr = this.UmsatzHabenJahr + UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr + UmsatzSoll;
				}				
				// The grand totals change on every booking that is not locked, whatever branch ran
				// above.
				this.UmsatzHabenGesamt = this.UmsatzHabenGesamt + UmsatzHaben;
				this.UmsatzSollGesamt = this.UmsatzSollGesamt + UmsatzSoll;
				// Each booking is written to the database at once.
				this.Save();
			}
		}

		public void UmsatzLöschen(decimal UmsatzSoll, decimal UmsatzHaben, BuchungPeriode BuchPeriode)
		{
			if (BuchPeriode.Gesperrt)
			{
				Kostenstelle.MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.)", BuchPeriode.Monat, BuchPeriode.Jahr));
			}
			// Chooses the same branches as UmsatzBuchen, but subtracts, so it undoes a booking of
			// the same amounts in the same period.
			if (!BuchPeriode.Gesperrt)
			{
				if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
				{
					this.UmsatzHabenAktPeriode = this.UmsatzHabenAktPeriode - UmsatzHaben;
					this.UmsatzSollAktPeriode = this.UmsatzSollAktPeriode - UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr - UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr - UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
				{
					this.UmsatzHabenFolgePeriode = this.UmsatzHabenFolgePeriode - UmsatzHaben;
					this.UmsatzSollFolgePeriode = this.UmsatzSollFolgePeriode - UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr - UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr - UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
				{
					this.UmsatzHabenVorPeriode = this.UmsatzHabenVorPeriode - UmsatzHaben;
					this.UmsatzSollVorPeriode = this.UmsatzSollVorPeriode - UmsatzSoll;
					this.UmsatzHabenJahr = this.UmsatzHabenJahr - UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr - UmsatzSoll;
				}
				else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
				{
					this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr - UmsatzHaben;
					this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr - UmsatzSoll;	
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr - UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr - UmsatzSoll;
				}
				else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
				{
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr - UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr - UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr - UmsatzHaben;
						this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr - UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
				{
					this.UmsatzHabenVorJahr = this.UmsatzHabenVorJahr - UmsatzHaben;
					this.UmsatzSollVorJahr = this.UmsatzSollVorJahr - UmsatzSoll;
					if (BuchPeriode.Monat == 12)
					{
						this.UmsatzHabenLMVorJahr = this.UmsatzHabenLMVorJahr - UmsatzHaben;
						this.UmsatzSollLMVorJahr = this.UmsatzSollLMVorJahr - UmsatzSoll;
					}
				}
				else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
				{
					this.UmsatzHabenJahr = this.UmsatzHabenJahr - UmsatzHaben;
					this.UmsatzSollJahr = this.UmsatzSollJahr - UmsatzSoll;
				}				
				this.UmsatzHabenGesamt = this.UmsatzHabenGesamt - UmsatzHaben;
				this.UmsatzSollGesamt = this.UmsatzSollGesamt - UmsatzSoll;
				this.Save();
			}
		}

		public static void PeriodenAbschluss(DbConnection DBConn)
		{
			// Has no WHERE clause, so it applies to every link row. Each column is read before it
			// is overwritten, so the result is the same whether SET uses old values or evaluates
			// left to right. For example, Akt 50 and Folge 20 become Vor 50, Akt 20 and Folge 0.
			DBConn.nonquery("UPDATE kstkontozuordnung SET " +
				" fpUmsatzSollVorPeriode=fpUmsatzSollAktPeriode, fpUmsatzHabenVorPeriode=fpUmsatzHabenAktPeriode, " +
				" fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, " +
				" fpUmsatzSollFolgePeriode=0, fpUmsatzHabenFolgePeriode=0");
		}

		public static void VorlJahresAbschluss(DbConnection DBConn)
		{		
			// Applies to every row, and each column is used before it is reassigned. For example,
			// SollJahr 1000, SollFolge 100 and SollAkt 300 become SollVorJahr 900, SollJahr 100,
			// LMVorjahr 300, Akt 100 and Folge 0. Saldo2VorJahr keeps the old prior-year balance,
			// Haben minus Soll.
			DBConn.nonquery("UPDATE kstkontozuordnung SET " +
				" fpSaldo2VorJahr=fpUmsatzHabenVorJahr-fpUmsatzSollVorJahr, "+
				" fpUmsatzSollVorJahr=fpUmsatzSollJahr-fpUmsatzSollFolgePeriode, " +
				" fpUmsatzHabenVorJahr=fpUmsatzHabenJahr-fpUmsatzHabenFolgePeriode, " +
				" fpUmsatzSollJahr=fpUmsatzSollFolgePeriode, " +
				" fpUmsatzHabenJahr=fpUmsatzHabenFolgePeriode, " +
				" fpUmsatzSollVorPeriode=0, fpUmsatzHabenVorPeriode=0, " +
				" fpUmsatzSollLMVorjahr=fpUmsatzSollAktPeriode, fpUmsatzHabenLMVorjahr=fpUmsatzHabenAktPeriode, " +
				" fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, " +
				" fpUmsatzSollFolgePeriode=0, fpUmsatzHabenFolgePeriode=0");
		}
	}
}
