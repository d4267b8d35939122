/*
 * Represents one fiscal year row in the geschaeftsjahr table. The constructors either insert a new
 * year, whose end is derived from its start, or load an existing one by ID or by closing status.
 * The counting properties query bookkeeping items still open in the year, such as unposted
 * purchase documents, cash sheets and active sessions. The Usr/User variants count only items
 * belonging to other users. JahresAbschluss turns a provisionally closed year into a finally
 * closed one, saving the row and closing the booking periods in one transaction. Static helpers
 * look up the current or previous year's ID, a year's status and the highest booking ID.
 */
using System;
using DatabaseLibrary;
using FiBuModul.Buchungsperiode;
using FiBuModul.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.FiBuEinrichtung
{
	public class GeschaeftsJahr
	{
		/// <summary>
		/// Taken from the user's Datenbankverbindung in every constructor and used by all instance
		/// queries.
		/// </summary>
		private DbConnection dbConn;
		private User user;

		public System.DateTime DateBeginn;
		public System.DateTime DateEnde;
		public ZephirDate DateAbschluss;
		/// <summary>
		/// Both IDs start at -1 for a newly inserted year, but the loading constructors turn a NULL
		/// column into 0 instead.
		/// </summary>
		public int AbschlussBearbeiterID=-1;
		public int LtzBuchungID=-1;

		public Jahresabschluss Jahresabschluss;
		public JahrTyp JahrTyp;
		
		public bool RumpfJahr;
		
		/// <summary>
		/// Set either from the insert's returned key or from the loaded row, and exposed read-only
		/// through ID.
		/// </summary>
		private int jahrID;

		/// <summary>
		/// The end date is one year after the start minus one day, so a year starting on the first
		/// of a month ends on the last day of the preceding month a year later.
		/// </summary>
		public GeschaeftsJahr(User User, System.DateTime DateBeginn)
		{
			this.user=User;
			this.dbConn=user.Datenbankverbindung;

			RumpfJahr=false;
			Jahresabschluss=Jahresabschluss.Kein;
			JahrTyp=JahrTyp.Aktuell;
			this.DateBeginn=DateBeginn;
			DateEnde=DateBeginn.AddYears(1).AddDays(-1);
			// Only these five columns are written here, so DateAbschluss stays unset and the two
			// bearer IDs keep -1 in memory.
			jahrID=dbConn.InsertValues_ID("GeschaeftsJahr",new DatabaseLibrary.Parameter("bRumpfJahr",RumpfJahr),new DatabaseLibrary.Parameter("dateBeginn",DateBeginn),new DatabaseLibrary.Parameter("eJahrTyp",JahrTyp),new DatabaseLibrary.Parameter("eJahresabschluss",Jahresabschluss),new DatabaseLibrary.Parameter("dateEnde",DateEnde));
		}

		/// <summary>
		/// Throws a translated request to set up the accounting module when no row has this ID.
		/// </summary>
		public GeschaeftsJahr(User User, int ID)
		{
			this.user=User;
			this.dbConn=user.Datenbankverbindung;
			this.jahrID=ID;

			using(IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM geschaeftsjahr WHERE JahrID=" + ID,null))
			{
				if(!dr.Read()) {throw new ApplicationException(Sprachtools.Translate("Richten Sie bitte die Finanzbuchhaltung ein!"));}
			
				this.RumpfJahr=dr.GetBoolean("bRumpfJahr");
				this.DateBeginn=dr.GetDateTime("dateBeginn");
				this.DateEnde=dr.GetDateTime("dateEnde");
				this.Jahresabschluss=Jahresabschluss.GetByID(dr.GetInt32("eJahresabschluss"));
				this.DateAbschluss=dr.GetZephirDate("dateAbschluss");
				this.LtzBuchungID=dr.GetNullsafeInt("LtzBuchungID",0);
				this.AbschlussBearbeiterID=dr.GetNullsafeInt("AbschlussBearbeiterID",0);
                this.JahrTyp=JahrTyp.GetByID(dr.GetInt32("eJahrTyp"));
			}
		}

		/// <summary>
		/// Loads the first row having the given closing status and throws an ApplicationException
		/// with an empty message when none exists.
		/// </summary>
		public GeschaeftsJahr(User User, Jahresabschluss Endgültig)
		{
			this.user=User;
			this.dbConn=user.Datenbankverbindung;

			string sSQL="SELECT * FROM geschaeftsjahr WHERE eJahresabschluss="+Endgültig.ID;
			
			using(IDataReaderEx dr=dbConn.getResultReaderEx(sSQL,null))
			{
				if(!dr.Read())
					throw new ApplicationException("");
			
				this.jahrID=dr.GetInt32("JahrID");
				this.RumpfJahr=dr.GetBoolean("bRumpfJahr");
				this.DateBeginn=dr.GetDateTime("dateBeginn");
				this.DateEnde=dr.GetDateTime("dateEnde");
				this.Jahresabschluss=Jahresabschluss.GetByID(dr.GetInt32("eJahresabschluss"));
				this.JahrTyp=JahrTyp.GetByID(dr.GetInt32("eJahrTyp"));
				this.DateAbschluss=dr.GetZephirDate("dateAbschluss");
				this.LtzBuchungID=dr.GetNullsafeInt("LtzBuchungID",0);
				this.AbschlussBearbeiterID=dr.GetNullsafeInt("AbschlussBearbeiterID",0);
			}


		}

		/// <summary>
		/// Counts purchase documents that are gebucht but not yet verbucht, of four BelegTyp
		/// values, dated within the year; the end bound is extended to 23:59:59 of DateEnde so
		/// documents of the last day are included.
		/// </summary>
		public int BelegeAll
		{
			get
			{
				int iRetValue=0;

				string belegabfrage="select count(*) from einkaufbeleg "+
					" where bVerbucht=0 and bGebucht=1 "+
					" and (BelegTyp="+1610612741+
					" or BelegTyp="+1073741831+
					" or BelegTyp="+536870917+
					" or BelegTyp="+7+")"+
					" and dateAusgang >='"+DbConnection.DateTimeToDBString(this.DateBeginn)+
					"' and dateAusgang <= '"+DbConnection.DateTimeToDBString(this.DateEnde.Date)+" 23:59:59'";
                // When the parameter NullBelegeVerbuchen is off, documents whose total plus tax is
                // zero are left out of the count.
                if (!FiBuParameter.GetFibuParameter().NullBelegeVerbuchen)
                    belegabfrage += " and fpGesamtwert+fpSteuerBetrag <> 0";
                if(dbConn!=null)
					iRetValue=int.Parse(dbConn.gettext(belegabfrage,null)); 

				return iRetValue;

			}
		}

		/// <summary>
		/// Same count as BelegeAll but only for documents whose BearbeiterID differs from the
		/// current user's PersonID.
		/// </summary>
		public int BelegeUsr
		{
			get
			{

				string belegabfrage="SELECT COUNT(*) FROM einkaufbeleg  "+
					"WHERE bVerbucht=0 AND bGebucht=1 "+
					"AND BearbeiterID<>"+user.PersonID+" "+
					"AND (BelegTyp="+1610612741+
					" OR BelegTyp="+1073741831+
					" OR BelegTyp="+536870917+
					" OR BelegTyp="+7+") "+
					" AND dateAusgang BETWEEN '"+DbConnection.DateTimeToDBString(DateBeginn.Date)+" 00:00:00'"+
					" AND '"+DbConnection.DateTimeToDBString(DateEnde.Date)+" 23:59:59'";
                if (!FiBuParameter.GetFibuParameter().NullBelegeVerbuchen)
                    belegabfrage += " AND fpGesamtwert+fpSteuerBetrag<>0";
                if (this.dbConn != null)
					return int.Parse(dbConn.gettext(belegabfrage,null)); 	
				
				return 0;
			}
		}

		/// <summary>
		/// Returns the lowest PeriodeID among this year's booking periods, or -1 when the scalar
		/// comes back null.
		/// </summary>
		public int ErstePeriodeID
		{
			get
			{
				object returnValue= dbConn.getScalar("SELECT MIN(PeriodeID) FROM buchungsperiode WHERE JahrID="+ID,null);

				if(returnValue != null)
				  return Convert.ToInt32(returnValue);
				else
					return -1;
			}
		}

		public int ID
		{
			get{return jahrID;}
		}

		/// <summary>
		/// Counts distinct cash books having at least one unposted cash sheet in a period of this
		/// year.
		/// </summary>
		public int Kassenblätter
		{
			get
			{
				if(dbConn!=null)
					return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT(KassenbuchID)) FROM kassenblatt kb JOIN buchungsperiode bu ON kb.periodeID=bu.periodeID WHERE bVerbucht=0 AND bu.JahrID="+jahrID,null));
				return 0;
			}
		}

		/// <summary>
		/// Restricted to sheets opened by someone other than the current user's ID.
		/// </summary>
		public int KassenblätterUser
		{
			get
			{
				if(dbConn!=null)
					return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT(KassenbuchID)) FROM kassenblatt kb JOIN buchungsperiode bu ON kb.periodeID=bu.periodeID WHERE bVerbucht=0 AND bu.JahrID="+jahrID+" AND GeoeffnetBearbeiterID<>"+user.ID+" ",null));
				return 0;
			}
		}

		public int LetztePeriodeID
		{
			get
			{
				object returnValue= dbConn.getScalar("SELECT MAX(PeriodeID) FROM buchungsperiode WHERE JahrID="+ID,null);
				if(returnValue != null)
					return Convert.ToInt32(returnValue);
				else
					return -1;
			}
		}
		/// <summary>
		/// The WHERE on bp.JahrID drops sessions without a matching period, so only active sessions
		/// in this year's periods are counted.
		/// </summary>
		public int SitzungenAll
		{
			get
			{
				if(dbConn!=null)
					return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(si.SitzungID) FROM sitzung si "+
						"LEFT JOIN buchungsperiode bp ON si.PeriodeID=bp.PeriodeID "+
						"WHERE bAktiv=1 AND bp.JahrID="+jahrID,null));
				return 0;
			}
		}

		public int SitzungenUsr
		{
			get
			{
				if(dbConn!=null)
					return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(si.SitzungID) FROM sitzung si "+
						"LEFT JOIN buchungsperiode bp ON si.PeriodeID=bp.PeriodeID "+
						"WHERE bAktiv=1 AND bp.JahrID="+jahrID+" AND AnfangbearbeiterID<>"+user.ID,null));
				return 0;
			}
		}

		/// <summary>
		/// Counts every payment with bVerbucht=0, with no date or year condition.
		/// </summary>
		public int ZahlungenAll
		{
			get
			{
				if(dbConn!=null)
					return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(ZahlungID) FROM zahlung WHERE bVerbucht=0",null));
				return 0;
			}
		}

		/// <summary>
		/// A ZephirConstraintException from the delete is rethrown as an ApplicationException with
		/// a translated message, keeping the original as inner exception.
		/// </summary>
		public void Delete()
		{
            try
            {
                dbConn.nonquery("DELETE FROM geschaeftsjahr WHERE JahrID=" + this.jahrID,
                        null);
            }
            catch (DatabaseLibrary.ZephirConstraintException ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel kann nicht gelöscht werden, da er bereits verwendet wird."), ex);
            }
        }

		/// <summary>
		/// Allowed only when the year is provisionally closed; otherwise a
		/// ZephirIllegalOperationException is thrown before anything changes.
		/// </summary>
		public bool JahresAbschluss()
		{
			if(this.Jahresabschluss!=Jahresabschluss.Vorläufig)
				throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Sie haben noch keinen vorläufigen Jahreswechsel durchgeführt!"));
			
			JahrTyp=JahrTyp.Vorjahr;
			Jahresabschluss=Jahresabschluss.Endgültig;
			DateAbschluss=new ZephirDate(user.Datenbankverbindung.GetDate());
			AbschlussBearbeiterID=user.UserID;
			// Records the highest BuchungID existing at closing time, or -1 when there are no
			// bookings.
			LtzBuchungID= MaxBuchungID(user);
			
			try
			{
				// Saving the year and closing its periods share one transaction, so a failure in
				// either rolls both back before the exception is rethrown.
				dbConn.BeginTransaction_OBSOLETE();
				this.Save();
				BuchungPeriode.JahresAbschluss(dbConn, this);
				dbConn.Commit_OBSOLETE();

				return true;
			}
			catch(Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		/// <summary>
		/// Overwrites every column of this year's row; the two bearer IDs go through
		/// DbConnection.NullsafeInt.
		/// </summary>
		public void Save()
		{
			dbConn.UpdateValues("geschaeftsjahr","JahrID="+jahrID,
				new DatabaseLibrary.Parameter("bRumpfJahr", this.RumpfJahr),
				new DatabaseLibrary.Parameter("dateBeginn",this.DateBeginn),
				new DatabaseLibrary.Parameter("dateEnde",this.DateEnde),
				new DatabaseLibrary.Parameter("AbschlussBearbeiterID",DbConnection.NullsafeInt(AbschlussBearbeiterID)),
				new DatabaseLibrary.Parameter("LtzBuchungID",DbConnection.NullsafeInt(LtzBuchungID)),
				new DatabaseLibrary.Parameter("eJahresabschluss",Jahresabschluss),
				new DatabaseLibrary.Parameter("eJahrTyp",JahrTyp),
				new DatabaseLibrary.Parameter("dateAbschluss",DateAbschluss)
				);
		}

		/// <summary>
		/// Returns the JahrID of the year marked Aktuell, or -1 when no such row exists.
		/// </summary>
		public static int AktGeschaeftsJahrID(User User)
		{
			object JahrIDraw= User.Datenbankverbindung.getScalar("SELECT JahrID FROM geschaeftsjahr WHERE eJahrTyp="+JahrTyp.Aktuell.ID,null);
			if (JahrIDraw != null)
				return Convert.ToInt32(JahrIDraw);
			else
				return -1;
		}

		/// <summary>
		/// Uses DbConnection.Current instead of a user's connection.
		/// </summary>
		public static Jahresabschluss GetJahrStatus(int ID)
		{
			return Jahresabschluss.GetByID(Convert.ToInt32(DbConnection.Current.getScalar("SELECT eJahresabschluss FROM geschaeftsjahr WHERE jahrID="+ID, null)));
		}

		/// <summary>
		/// Subtracts the second year's start year from the first's; a JahrAnfang starting two
		/// calendar years after JahrEnde yields 2, the reverse order yields -2.
		/// </summary>
		public static int DifferenzZwischenZweiJahren(GeschaeftsJahr JahrAnfang, GeschaeftsJahr JahrEnde)
		{
			return JahrAnfang.DateBeginn.Year-JahrEnde.DateBeginn.Year;
		}

		/// <summary>
		/// Looks at all bookings in the table, not only those of one fiscal year.
		/// </summary>
		public static int MaxBuchungID(User User)
		{
			 object BuchungIDraw= User.Datenbankverbindung.getScalar("SELECT MAX(BuchungID) FROM buchung",null);
			// MAX ohne Buchungen liefert NULL (DBNull): dann -1 wie ohne Ergebnis
			if (BuchungIDraw != null && BuchungIDraw != DBNull.Value)
				return Convert.ToInt32(BuchungIDraw);
			else
				return -1;
		}
		/// <summary>
		/// Same lookup as AktGeschaeftsJahrID but for the year marked Vorjahr.
		/// </summary>
		public static int VorGeschaeftsJahrID(User User)
		{
			object JahrIDraw= User.Datenbankverbindung.getScalar("SELECT JahrID FROM geschaeftsjahr WHERE eJahrTyp="+JahrTyp.Vorjahr.ID,null);
			if (JahrIDraw != null)
				return Convert.ToInt32(JahrIDraw);
			else
				return -1;
		}
	}
}
