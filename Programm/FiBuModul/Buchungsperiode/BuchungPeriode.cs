/*
 * Models one accounting period, a month of a fiscal year, as a row of the buchungsperiode table
 * and drives the monthly and year-end changes between period rows. Each instance holds a user and
 * that user's database connection; a constructor fills the fields through Load, and Save writes
 * them back by PeriodeID. Closing a current period demotes the old previous period to Kein, turns
 * the current one into Vorperiode (LtzMonVorjahr at year end), promotes the follow-up period to
 * current and inserts a new follow-up row through SetFolgePeriode. Two static fields cache the
 * current and follow-up periods and are set to null after each of these changes, so the next
 * reader reloads them from the database. Count properties query receipts, cash sheets and sessions
 * of the period that are not yet posted or closed.
 */
namespace FiBuModul.Buchungsperiode
{
    using System;
    using System.Collections;
    using System.Data;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using DatabaseLibrary;
    using DatabaseLibrary.Base;
    using FiBuModul.Base;
    using FiBuModul.FiBuEinrichtung;
    using FiBuModul.Kostenstelle;
    using FiBuModul.Sachkonto;
    using BelegMonat = WindowsControlLibrary.Belege.Monat;

    /// <summary>
    /// The status, lock and closing data are plain fields filled by Load, so an instance keeps the
    /// values it had when loaded until it is loaded again or a field is assigned.
    /// </summary>
    public class BuchungPeriode:DatabaseLibrary.Base.IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Cache behind GetAktBuchungsPeriode; being static it is shared by every caller in the
        /// process, built with User.Current, and set to null by ErstePeriode, PeriodeAbschliessen
        /// and VorlJahresAbschluss.
        /// </summary>
        private static BuchungPeriode staticAktPeriode;
        /// <summary>
        /// Cache behind GetFolgeBuchungsPeriode, reset at the same points as staticAktPeriode.
        /// </summary>
        private static BuchungPeriode staticFolgePeriode;
        private DbConnection dbConn;
        /// <summary>
        /// -1 marks a period with no closing user, for which EndeUser returns null; Load replaces
        /// it with the stored column value.
        /// </summary>
        int endeBearbeiterID = -1;
        private User user;

        #region Properties
        public GeschaeftsJahr Geschäftsjahr
        {
            get
            {
                // The year object is built lazily and rebuilt whenever JahrID no longer matches
                // its ID; with an invalid JahrID the previously cached object is returned, which
                // is null if none was ever built.
                if (DatensatzToolkit.IsValidID(JahrID))
                {
                    if (geschäftsjahr == null || (geschäftsjahr != null && JahrID != geschäftsjahr.ID))
                    {
                        geschäftsjahr = new GeschaeftsJahr(user, JahrID);
                    }
                }
                return geschäftsjahr;
            }
        }

        public User EndeUser
        {
            get
            {
                if (endeBearbeiterID != -1)
                {
                    // A new User object is created on every read, so two reads return different
                    // instances.
                    return new User(endeBearbeiterID, false);
                }
                return null;
            }
        }

        public IList EntsperrtePerioden
        {
            get
            {
                IList perioden = new ArrayList();
                // Collects the IDs of unlocked periods whose eStatus is neither 1 nor 2, the two
                // values the bool constructor selects; each ID arrives as text and is parsed with
                // int.Parse.
                foreach (string i in dbConn.getSingleColumn("select periodeID from buchungsperiode where bGesperrt = 0 and eStatus <> 1 and eStatus <> 2"))
                {
                    perioden.Add(int.Parse(i));
                }
                return perioden;
            }
        }

        /// <summary>
        /// Gibt die aktuell erlaubte BuchungsArt zurück.
        /// </summary>
        public BuchungsArt BuchungsArt
        {
            get
            {
                // The value is recomputed on every read. Only for Aktuell or Folgeperiode does the
                // lock matter: locked gives JahresabschlussErforderlich, unlocked gives
                // alleBuchungen. For any other status both branches agree: Endgültig gives
                // keineBuchung, Vorläufig gives nurUmbuchung, anything else gives alleBuchungen.
                if (Gesperrt == true)
                {
                    if (PeriodeStatus == BPStatus.Aktuell || PeriodeStatus == BPStatus.Folgeperiode)
                    {
                        buchungsArt = BuchungsArt.JahresabschlussErforderlich;
                    }
                    else if (Jahresabschluss == Jahresabschluss.Endgültig)
                    {
                        buchungsArt = BuchungsArt.keineBuchung;
                    }
                    else if (Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        buchungsArt = BuchungsArt.nurUmbuchung;
                    }
                    else
                    {
                        buchungsArt = BuchungsArt.alleBuchungen;
                    }
                }
                else //Gesperrt != true
                {
                    if (PeriodeStatus == BPStatus.Aktuell || PeriodeStatus == BPStatus.Folgeperiode)  //Wenn die Periode Aktuell ist immer buchen.
                    {
                        buchungsArt = BuchungsArt.alleBuchungen;
                    }
                    else if (Jahresabschluss == Jahresabschluss.Endgültig)
                    {
                        buchungsArt = BuchungsArt.keineBuchung;
                    }
                    else if (Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        buchungsArt = BuchungsArt.nurUmbuchung;
                    }
                    else
                    {
                        buchungsArt = BuchungsArt.alleBuchungen;
                    }
                }
                return buchungsArt;
            }
            set
            {
                // The next read of the getter overwrites this stored value, so a value set here
                // does not change what the property returns.
                buchungsArt = value;
            }
        }

        public BPStatus PeriodeStatus
        {
            get { return periodeStatus; }
        }

        public Jahresabschluss Jahresabschluss
        {
            get { return jahresabschluss; }
        }

        /// <summary>
        /// Gibt das Datum des Jahresabschluss der Periode zurück
        /// Ist das Datum -1 so wurde die Periode noch nicht abgeschlossen.
        /// </summary>
        public ZephirDate DatumPeriodenAbschluss
        {
            get
            {
                return datumPeriodenAbschluss;
            }
        }

        /// <summary>
        /// Gibt an, ob die Periode bereits gesperrt (abgeschlossen) ist.
        /// </summary>
        public bool Gesperrt
        {
            get
            {
                return gesperrt;
            }
            set
            {
                gesperrt = value;
            }
        }

        /// <summary>
        /// TransactionControl Status
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
                isNew = value;
            }
        }

        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }

        }

        /// <summary>
        /// Gibt zurück, ob in der aktuellen Periode schon gebucht wurde.
        /// </summary>
        public bool PeriodeBebucht
        {
            get
            {
                // getScalar returns the first matching BuchungID or null, so only the existence of
                // a booking in any session of this period is checked.
                return dbConn.getScalar("SELECT BuchungID FROM buchung bu, sitzung si WHERE si.SitzungID=bu.SitzungID AND si.PeriodeID=" + periodeID) != null;
            }
        }

        /// <summary>
        /// Wieviele Belege sind zu verbuchen (alle Benutzer)
        /// </summary>
        public int BelegeAll
        {
            get
            {
                // Without a connection the count is 0 instead of a query.
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    //nur Lasten,Gutschriften,kurzverbuchbar, nicht verbucht, abgeschlossen
                    string abfrage = "SELECT COUNT(*) FROM einkaufbeleg WHERE bVerbucht=0 AND bGebucht=1 AND BelegTyp IN(" + ((int)BelegTyps.lieferschein) + "," + ((int)BelegTyps.dauerbelastung) + "," + ((int)BelegTyps.dauergutschrift) + "," + ((int)BelegTyps.kurzzeitverbuchung) + ") AND MONTH(dateAusgang)=" + Monat + " AND YEAR(dateAusgang)=" + Jahr;
                    // Receipts are tied to the period by the month and year of dateAusgang, not by
                    // PeriodeID; bGebucht=1 with bVerbucht=0 selects finished but unposted
                    // receipts of the four listed types. When NullBelegeVerbuchen is off, receipts
                    // whose total plus tax is zero are left out. The parameter is read for
                    // User.Current, not for the instance's user.
                    if (!FiBuParameter.GetFibuParameter(User.Current).NullBelegeVerbuchen)
                    {
                        abfrage += " AND fpGesamtwert+fpSteuerBetrag<>0";
                    }
                    return Convert.ToInt32(dbConn.getScalar(abfrage));
                }
            }
        }

        /// <summary>
        /// Wieviele Belege sind zu verbuchen (eigene)
        /// </summary>
        public int BelegeUsr
        {
            get
            {
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    //nur Lasten,Gutschriften,kurzverbuchbar, nicht verbucht, abgeschlossen
                    string abfrage = "SELECT COUNT(*) FROM einkaufbeleg WHERE bVerbucht=0 AND bGebucht=1 AND BearbeiterID<>" + user.PersonID + " AND BelegTyp IN(" + ((int)BelegTyps.lieferschein) + "," + ((int)BelegTyps.dauerbelastung) + "," + ((int)BelegTyps.dauergutschrift) + "," + ((int)BelegTyps.kurzzeitverbuchung) + ") AND MONTH(dateAusgang)=" + Monat + " AND YEAR(dateAusgang)=" + Jahr;
                    // Same filter as BelegeAll, plus BearbeiterID must differ from the instance
                    // user's PersonID, so receipts with that user as editor are not counted.
                    if (FiBuParameter.GetFibuParameter(User.Current).NullBelegeVerbuchen == false)
                    {
                        abfrage += " AND fpGesamtwert+fpSteuerBetrag<>0";
                    }
                    return Convert.ToInt32(dbConn.getScalar(abfrage));
                }
            }
        }

        public int EndeBearbeiterID
        {
            get
            {
                return endeBearbeiterID;
            }
        }

        public int ID
        {
            get
            {
                return periodeID;
            }
        }

        public int Jahr
        {
            get
            {
                return jahr;
            }
        }

        public int JahrID
        {
            get { return jahrID; }
        }

        /// <summary>
        /// Wieviele Kassenblätter sind zu verbuchen (alle Bearbeiter)
        /// </summary>
        public int Kassenblätter
        {
            get
            {
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    // A sheet is counted once (DISTINCT) when any of its receipts is unposted or
                    // the sheet itself is not closed; because of the inner JOIN a sheet without
                    // receipts is never counted.
                    return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT(kb.KassenblattID)) FROM kassenblatt kb JOIN kassenbeleg e ON kb.KassenblattID=e.KassenblattID WHERE (e.bVerbucht=0 OR kb.bAbgeschlossen=0) AND PeriodeID=" + periodeID));
                }
            }
        }

        /// <summary>
        /// Wieviele Kassenblätter sind zu verbuchen (nur eigene)
        /// </summary>
        public int KassenblätterUser
        {
            get
            {
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    // Also drops sheets whose GeoeffnetBearbeiterID equals user.ID; note this
                    // compares user.ID, while BelegeUsr compares user.PersonID.
                    return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT(kb.KassenblattID)) FROM kassenblatt kb JOIN kassenbeleg e ON kb.KassenblattID=e.KassenblattID WHERE (e.bVerbucht=0 OR kb.bAbgeschlossen=0) AND PeriodeID=" + periodeID + " AND GeoeffnetBearbeiterID<>" + user.ID));
                }
            }
        }

        public int LtzBuchungID
        {
            get
            {
                return ltzBuchungID;
            }
        }

        /// <summary>
        /// Used when a period is closed to stamp LtzBuchungID; it queries with this instance's
        /// periodeID, not with the ID of the instance being stamped.
        /// </summary>
        private int MaxBuchungID
        {
            get
            {
                // MAX returns one row holding NULL (DBNull from getScalar) when there are no bookings;
                // both give -1.
                object maxBuchungID = dbConn.getScalar("SELECT MAX(BuchungID) FROM buchung bu, sitzung si WHERE si.SitzungID=bu.SitzungID AND si.PeriodeID=" + periodeID);
                if (maxBuchungID != null && maxBuchungID != DBNull.Value)
                {
                    return Convert.ToInt32(maxBuchungID);
                }
                return -1;
            }
        }

        /// <summary>
        /// Gibt Die Zahl des Monats zurück
        /// </summary>
        public int Monat
        {
            get
            {
                return monat;
            }
        }

        /// <summary>
        /// wenn mehr als eine Periode je Monat / Jahr dann unterscheidbar
        /// wird nur intern benutzt im moment  1 oder 2 für die zweite
        /// </summary>
        public int PeriodeNr
        {
            set
            {
                periodeNr = value;
            }
            get
            {
                return periodeNr;
            }
        }

        /// <summary>
        /// Gibt die Zahl des Quartals zurück.
        /// </summary>
        public int Quartal
        {
            get
            {
                // Months outside 1..12 raise. Otherwise integer division groups months in threes:
                // month 5 gives (4/3)+1 = 2, month 12 gives (11/3)+1 = 4. The result also replaces
                // the quartal field loaded by Load, and Save and ErstePeriode store this computed
                // value.
                if (monat < 1 || monat > 12)
                {
                    throw new ArgumentOutOfRangeException(Sprachtools.Translate("Der Monat zur Quartalsberechnung ist ungültig: {0}.", monat));
                }
                quartal = ((monat - 1) / 3) + 1;
                return quartal;
            }
        }

        public int SitzungenAll
        {
            get
            {
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    // gettext returns the count as text, which Convert.ToInt32 parses; only
                    // sessions with bAktiv=1 are counted.
                    return Convert.ToInt32(dbConn.gettext("SELECT COUNT(SitzungID) FROM sitzung WHERE bAktiv=1 AND PeriodeID=" + periodeID));
                }
            }

        }

        public int SitzungenUsr
        {
            get
            {
                if (dbConn == null)
                {
                    return 0;
                }
                else
                {
                    // Same count without sessions whose AnfangbearbeiterID equals the instance
                    // user's ID.
                    return Convert.ToInt32(dbConn.gettext("SELECT COUNT(SitzungID) FROM sitzung WHERE bAktiv=1 AND PeriodeID=" + periodeID + " AND AnfangbearbeiterID<>" + user.ID));
                }
            }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        #endregion Properties

        #region private und interne Variables
        private int jahr;
        private int jahrID;
        private int monat;
        private int periodeID;
        private int periodeNr;
        private int quartal;
        private string bezeichnung;
        private BuchungsArt buchungsArt;
        private BPStatus periodeStatus; // Aktuell, laufend, abgeschlossen, Folgeperiode
        private ZephirDate datumPeriodenAbschluss;

        private GeschaeftsJahr geschäftsjahr;
        /// <summary>
        /// Stays -1 until Load reads a value or a closing step stamps MaxBuchungID.
        /// </summary>
        int ltzBuchungID = -1;

        private bool gesperrt;
        private Jahresabschluss jahresabschluss;

        private bool isNew = false;
        private bool modified = false;
        #endregion private und interne Variables

        #region Konstruktoren
        /// <summary>
        /// Dient zum Zugriff auf Bezeichnung, Quartal, Nr,Geschaeftsjahr.., PeriodenId
        /// </summary>
        public BuchungPeriode(User User, BPStatus Status)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            // Load throws an ApplicationException when no row has this status; if several rows
            // match, only the first one read is used.
            Load("SELECT * FROM buchungsperiode WHERE eStatus=" + Status.ID);
        }

        /// <summary>
        /// Dient zum Zugriff auf Bezeichnung, Quartal, Nr,Geschaeftsjahr.., PeriodenId
        /// </summary>
        public BuchungPeriode(User User, bool Aktuell)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            // A char appended to a string adds its character, so the query selects eStatus=1 for
            // true and eStatus=2 for false.
            Load("SELECT * FROM buchungsperiode WHERE eStatus=" + (Aktuell == true ? '1' : '2'));
        }

        /// <summary>
        /// Dient zum Zugriff auf Bezeichnung, Quartal, Nr,Geschaeftsjahr.., PeriodenId
        /// </summary>
        public BuchungPeriode(User User, int PeriodeID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            Load("SELECT * FROM buchungsperiode WHERE PeriodeID=" + PeriodeID);
        }

        /// <summary>
        /// Dient zum Zugriff auf Bezeichnung, Quartal, Nr,Geschaeftsjahr.., PeriodenId
        /// </summary>
        public BuchungPeriode(User User, int Monat, int Jahr)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            // When a month has more than one period (different Nummer), only the first row
            // returned is loaded.
            Load("SELECT * FROM buchungsperiode WHERE Monat=" + Monat + " AND Jahr=" + Jahr);
        }

        #region neue Buchungsperiode
        /// <summary>
        /// Erzeuge eine neue Buchungsperiode: Nur die erste Buchpungsperiode
        /// das Jahr kann im Regelfall von Parameter.CurYear entnommen werden.
        /// </summary>
        public BuchungPeriode(User User, int Jahr1, int Monat1, int JahrID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            // ErstePeriode sets monat, jahr and the number again; isNew is left false, so Discard
            // does not delete the row inserted here.
            periodeNr = 1;
            jahr = Jahr1;
            monat = Monat1;
            ErstePeriode(Jahr1, Monat1, JahrID);
        }
        #endregion neue Buchungsperiode
        #endregion Konstruktoren

        #region öffentliche Methoden

        /// <summary>
        /// Loescht die Buchungsperiode.
        /// </summary>
        public void Delete()
        {
            try
            {
                // The row is deleted by ID; a constraint violation from rows still referring to
                // the period is turned into an ApplicationException with the original as inner
                // exception.
                dbConn.nonquery("DELETE FROM buchungsperiode WHERE PeriodeID=" + periodeID);
            }
            catch (ZephirConstraintException e)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Buchungsperiode kann nicht gelöscht werden, da sie bereits verwendet wird."), e);
            }
        }

        #region Neue Buchungsperiode
        /// <summary>
        /// Bereitet das Erzeugen einer neuen Buchungsperiode vor, falls noch keine Buchungsperiode vorhanden ist.
        /// </summary>
        private void ErstePeriode(int Jahr1, int Monat1, int JahrID)
        {
            // The label pads the month to two digits, so month 3 of year J becomes "03/J".
            monat = Monat1;
            jahr = Jahr1;
            bezeichnung = string.Format("{0:D2}/{1}", monat, jahr);
            periodeStatus = BPStatus.Aktuell;
            PeriodeNr = 1;

            // Quartal is computed from monat at this point, so a month outside 1..12 throws before
            // the insert; the new row's ID is kept in periodeID for later Save calls.
            periodeID = dbConn.InsertValues_ID("buchungsperiode",
                                                new Parameter("JahrID", JahrID),
                                                 new Parameter("Nummer", PeriodeNr),
                                                   new Parameter("Jahr", jahr),
                                                  new Parameter("Monat", monat),
                                           new Parameter("Quartal", Quartal),
                                            new Parameter("aBezeichnung", Bezeichnung),
                                                new Parameter("eStatus", PeriodeStatus),
                                        new Parameter("bGesperrt", false));
            // Since the status was just set to Aktuell, SetFolgePeriode inserts the follow-up
            // month; the caches are cleared afterwards so readers load the new rows.
            SetFolgePeriode();
            staticAktPeriode = null;
            staticFolgePeriode = null;
        }
        #endregion Neue Buchungsperiode

        #region Betriebsfunktionen

        /// <summary>
        /// Läd die Periode aus der Datenbank
        /// Query mit Bedingungen zur Selektion die dann eine einzige Periode findet .
        /// </summary>
        public void Load(string Query)
        {

            using (IDataReaderEx DBresult = dbConn.getResultReaderEx(Query))
            {
                // An empty result throws an ApplicationException; the closing methods catch
                // exactly this when no previous period exists.
                if (DBresult.Read() == false)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Buchungsperiode wurde nicht gefunden!"));
                }

                // All columns are copied into fields without touching isNew or modified.
                // Jahresabschluss and datumPeriodenAbschluss get their values only here; Save
                // writes dateAbschluss back but never eJahresabschluss.
                jahr = DBresult.GetInt32("Jahr");
                monat = DBresult.GetInt32("Monat");
                quartal = DBresult.GetInt32("Quartal");
                periodeNr = DBresult.GetInt32("Nummer");
                periodeID = DBresult.GetInt32("PeriodeID");
                Bezeichnung = DBresult.GetString("aBezeichnung");
                periodeStatus = BPStatus.GetByID(DBresult.GetInt32("eStatus"));
                jahresabschluss = Jahresabschluss.GetByID(DBresult.GetInt32("eJahresabschluss"));
                datumPeriodenAbschluss = DBresult.GetZephirDate("dateAbschluss");

                // The nullable columns are read with GetNullsafeInt, passing 0 as its second
                // argument.
                endeBearbeiterID = DBresult.GetNullsafeInt("EndeBearbeiterID", 0);
                ltzBuchungID = DBresult.GetNullsafeInt("LtzBuchungID", 0);
                gesperrt = DBresult.GetBoolean("bGesperrt");
                jahrID = DBresult.GetNullsafeInt("JahrID", 0);
            }
        }

        /// <summary>
        /// Führt den Monatsabschluss durch. Gibt alle Belege frei, die periodenverschoben und vorher gesperrt waren.
        /// Damit die Belege auch erst in der Folgeperiode dann auch gebucht werden.
        /// Eine neue Buchungsperiode wird erzeugt und die alte abgeschlossene Periode archiviert.
        ///
        /// Diese Methode wird direkt nach der Buchung aufgerufen.
        /// </summary>
        public void PeriodeAbschliessen()
        {
            try
            {
                // All steps up to the commit run in one transaction, and both catch blocks roll
                // back before rethrowing, so a failure leaves no partial status change behind.
                dbConn.BeginTransaction_OBSOLETE();

                // Totals are loaded before the status check, so this also runs for a period that
                // is not current.
                SachKonto.SummenSaldenLaden();

                // Only the current period triggers the full month change; any other period is
                // merely locked and stamped in the else branch.
                if (PeriodeStatus == BPStatus.Aktuell)
                {
                    // Abschließen der Buchungsperiode
                    SachKonto.PeriodenAbschluss(user, this);
                    PersonKonto.PeriodenAbschluss(user.Datenbankverbindung);
                    FiBuModul.Kostenstelle.Kostenstelle.PeriodenAbschluss(user.Datenbankverbindung);

                    // Vorperiode löschen
                    try
                    {
                        // Order matters because the status constructors load the first row with a
                        // status: the old previous period is demoted to Kein before the current
                        // one becomes Vorperiode, so one Vorperiode row remains. When none exists
                        // the constructor throws and the empty catch continues.
                        BuchungPeriode vbp = new BuchungPeriode(User.Current, BPStatus.Vorperiode);
                        vbp.periodeStatus = BPStatus.Kein;      //ist der aktuelle Monat 1 so ist diese Periode immer null
                        vbp.Save();
                    }
                    catch { }       //ist Normal gibt es immer eine Vorperiode.

                    // The current row is loaded afresh instead of using this, so Save writes the
                    // stored values plus only the lock, status and stamps set below.
                    BuchungPeriode abgeschlossenePeriode = new BuchungPeriode(User.Current, BPStatus.Aktuell);

                    /* 
                     *  Vorsicht:
                     *  Es darf hier sonst nichts zusätzlich modifiziert werden und gespeichert werden !!!!!
                     */
                    abgeschlossenePeriode.gesperrt = true;
                    abgeschlossenePeriode.periodeStatus = BPStatus.Vorperiode;
                    abgeschlossenePeriode.datumPeriodenAbschluss = new ZephirDate(user.Datenbankverbindung.GetDate());
                    abgeschlossenePeriode.endeBearbeiterID = user.UserID;
                    // Example: if the highest booking in this period's sessions has ID 812,
                    // LtzBuchungID becomes 812; with no bookings it becomes -1.
                    abgeschlossenePeriode.ltzBuchungID = MaxBuchungID;
                    abgeschlossenePeriode.Save();

                    // Promotion happens only after the old current row became Vorperiode, so a
                    // later Aktuell lookup finds just the new row.
                    BuchungPeriode neuePeriode = new BuchungPeriode(User.Current, BPStatus.Folgeperiode);
                    neuePeriode.periodeStatus = BPStatus.Aktuell;
                    neuePeriode.Save();
                    // neuePeriode now has status Aktuell, so SetFolgePeriode inserts a new
                    // follow-up row for the month after it.
                    neuePeriode.SetFolgePeriode();
                }
                else
                {
                    /* 
                     *   Der Minischritt zurück  z.B. eine Buchung in der Vorperiode darf
                     *   hier keine weiteren Auswirkungen haben => die Periode wird nur gesperrt !!!!!
                     */
                    gesperrt = true;
                    // The status stays unchanged here; only the lock, the closing date, the
                    // closing user and the last booking ID are stored.
                    datumPeriodenAbschluss = new ZephirDate(user.Datenbankverbindung.GetDate());
                    endeBearbeiterID = user.UserID;
                    ltzBuchungID = MaxBuchungID;
                    Save();
                }

                // Both caches are cleared before the commit, so the next GetAkt/GetFolge call
                // reloads the changed rows.
                staticAktPeriode = null;
                staticFolgePeriode = null;

                dbConn.Commit_OBSOLETE();
            }
            catch (ApplicationException)
            {
                // Application errors are rethrown unchanged after the rollback; other exceptions
                // are rolled back and rethrown in the next block.
                dbConn.Rollback_OBSOLETE();
                throw;
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Entsperrt die Buchungsperiode. Damit werden auch Belege entsperrt.
        /// </summary>
        public void PeriodeEntsperren()
        {
            // Unlocking needs a locked period and either the global BuchenEgalWannMöglich flag or
            // a BuchungsArt that is neither JahresabschlussErforderlich nor the default value. A
            // locked Aktuell or Folgeperiode always yields JahresabschlussErforderlich, so those
            // unlock only through the flag; otherwise the call does nothing.
            if (Gesperrt && (FiBuParameter.BuchenEgalWannMöglich || (BuchungsArt != BuchungsArt.JahresabschlussErforderlich && BuchungsArt != default(BuchungsArt))))
            { 
                gesperrt = false;
                Save();
            }
        }
        public void Discard()
        {
            // Only a period marked new is deleted; Modified is cleared before Delete, so it is
            // already false if Delete throws.
            if (isNew == true)
            {
                Modified = false;
                Delete();
            }
            Modified = false;
        }
        public void Save()
        {
            // Writes every field by periodeID; Quartal is recomputed from monat, so a month
            // outside 1..12 throws before anything is written. Both IDs pass through NullsafeInt,
            // and eJahresabschluss is not part of this update.
            dbConn.UpdateValues("Buchungsperiode", "periodeID=" + periodeID,
                                                new Parameter("aBezeichnung", Bezeichnung),
                                                 new Parameter("Nummer", periodeNr),
                                                   new Parameter("Jahr", jahr),
                                                   new Parameter("JahrID", JahrID),
                                                  new Parameter("Monat", monat),
                                           new Parameter("Quartal", Quartal),
                                            new Parameter("eStatus", PeriodeStatus),
                                             new Parameter("bGesperrt", Gesperrt),
                                              new Parameter("EndeBearbeiterID", DbConnection.NullsafeInt(EndeBearbeiterID)),
                                               new Parameter("LtzBuchungID", DbConnection.NullsafeInt(LtzBuchungID)),
                                                new Parameter("dateAbschluss", DatumPeriodenAbschluss));
        }

        /// <summary>
        /// Neue Folgemonatsperiode wird annonciert und beim Jahreswechsel wird der
        /// Jahresabschluss durchgeführt und die neue Periode festgelegt .
        /// </summary>
        public void SetFolgePeriode()
        {
            // Only a current period gets a follow-up row; for any other status nothing is
            // inserted, and the inserted ID is not kept.
            if (PeriodeStatus == BPStatus.Aktuell)
            {
                int folgeNr;
                bool folgeGesperrt;
                int folgeMonat;
                int folgeJahr;
                int folgequartal;

                FiBuParameter fp = FiBuParameter.GetFibuParameter(user);

                // December wraps to January of the next year: month 12 of J gives month 1 of J+1,
                // month 7 of J gives month 8 of J.
                folgeMonat = monat == 12 ? 1 : monat + 1;
                folgeJahr = monat == 12 ? jahr + 1 : jahr;

                // die Nummer zählt wenn mehrere Perioden je Monat
                folgeNr = fp.DateEndeJahr < new DateTime(folgeJahr, folgeMonat, 1) && gesperrt == false ? 1 : periodeNr + 1;
                // Both values compare the first day of the follow-up month with the fiscal year
                // end. Example with a year ending in month 12, current month 12 unlocked, Nummer
                // 5: month 1 of J+1 lies after the end, so the new row is locked and folgeNr is 1;
                // for month 7 within the year, folgeNr is 5+1 = 6 and the row is unlocked.
                folgeGesperrt = fp.DateEndeJahr < new DateTime(folgeJahr, folgeMonat, 1);     //wird mit monatsabschluss gleich gesetzt

                if (folgeMonat < 1 || folgeMonat > 12)
                {
                    throw new ArgumentOutOfRangeException(Sprachtools.Translate("Der Folgemonat zur Quartalsberechnung ist ungültig: {0}.", folgeMonat));
                }

                // Same quarter formula as the Quartal property, applied to the follow-up month.
                folgequartal = ((folgeMonat - 1) / 3) + 1;
                // JahrID comes from the FiBu parameters, not from this row, and eStatus is passed
                // as the Folgeperiode ID; the label uses the same "MM/yyyy" form as ErstePeriode.
                dbConn.InsertValues_ID("buchungsperiode",
                                    new Parameter("JahrID", fp.JahrID),
                                     new Parameter("Nummer", folgeNr),
                                       new Parameter("Jahr", folgeJahr),
                                      new Parameter("Monat", folgeMonat),
                               new Parameter("Quartal", folgequartal),
                                new Parameter("aBezeichnung", string.Format("{0:D2}/{1}", folgeMonat, folgeJahr)),
                                    new Parameter("eStatus", BPStatus.Folgeperiode.ID),
                            new Parameter("bGesperrt", folgeGesperrt));
            }

        }

        public void SetModified()
        {
            // Only sets the flag; nothing is written to the database.
            modified = true;
        }

        /// <summary>
        /// Wird aufgerufen, wenn die Buchungsperiode am Jahresende ist.
        /// 
        /// Ablauf
        ///   - PeriodenAbschluß (vorläufiges Summensaldo anlegen)  sk.PeriodenAbschluß
        ///     Alte Vorperiode löschen.
        ///     Alte Aktuelle Periode auf Vorperiode stellen.
        ///     diese dann sperren.
        /// </summary>
        public void VorlJahresAbschluss(FiBuParameter FibuParameter)
        {
            try
            {
                // Only a current period is closed for the year; for any other status the call
                // returns without changes.
                if (PeriodeStatus == BPStatus.Aktuell)
                {

                    // These steps run without the BeginTransaction/Commit pair used in
                    // PeriodeAbschliessen, so each update is written when it executes.
                    SachKonto.VorlJahresAbschluss(user);
                    PersonKonto.VorlJahresAbschluss(user.Datenbankverbindung);
                    FiBuModul.Kostenstelle.Kostenstelle.VorlJahresAbschluss(user.Datenbankverbindung);

                    // Vorperiode löschen
                    BuchungPeriode vbp;
                    try
                    {
                        // Same demotion of the old previous period as in the monthly closing; only
                        // the ApplicationException thrown when no such row exists is swallowed.
                        vbp = new BuchungPeriode(User.Current, BPStatus.Vorperiode);
                        vbp.periodeStatus = BPStatus.Kein;      //ist der aktuelle Monat 1 so ist diese Periode immer null
                        vbp.Save();
                    }
                    catch (ApplicationException)
                    {
                    }       //ist Normal gibt es immer eine Vorperiode.

                    BuchungPeriode alteperiode = new BuchungPeriode(User.Current, BPStatus.Aktuell);

                    // Jahresbuchungsperiode abschließen
                    alteperiode.gesperrt = true;
                    // The last month of the old year gets LtzMonVorjahr instead of Vorperiode.
                    alteperiode.periodeStatus = BPStatus.LtzMonVorjahr;
                    alteperiode.datumPeriodenAbschluss = new ZephirDate(user.Datenbankverbindung.GetDate());
                    alteperiode.endeBearbeiterID = user.UserID;
                    alteperiode.ltzBuchungID = MaxBuchungID;

                    alteperiode.Save();

                    //neue Folgeperiode im neuen Jahr eintragen
                    BuchungPeriode neuePeriode = new BuchungPeriode(User.Current, BPStatus.Folgeperiode);
                    // The lock is cleared because SetFolgePeriode inserts a follow-up that starts
                    // after the year end as locked.
                    neuePeriode.gesperrt = false;
                    neuePeriode.periodeStatus = BPStatus.Aktuell;
                    neuePeriode.Save();

                    //für die Periode des abgelaufenen Monats muss auch Jahresabschluss erfolgen
                    dbConn.UpdateValues("Buchungsperiode", " (Jahr * 100 + Monat) BETWEEN " + (FibuParameter.DateBeginnJahr.Year * 100 + FibuParameter.DateBeginnJahr.Month)
                                                    + " AND " + (FibuParameter.DateEndeJahr.Year * 100 + FibuParameter.DateEndeJahr.Month),
                                                new Parameter("eStatus", BPStatus.Kein.ID),
                                                 new Parameter("bGesperrt", true),
                                                  new Parameter("eJahresabschluss", Jahresabschluss.Vorläufig));

                    // The parameters move to the day after the old year end; JahrID is then read
                    // back and stored into the promoted period.
                    FiBuParameter.VorlJahresAbschluss(user, FibuParameter.DateEndeJahr.AddDays(1));
                    neuePeriode.jahrID = FiBuParameter.GetFibuParameter(user).JahrID;
                    neuePeriode.Save();
                    // SetFolgePeriode reads the parameters itself, so it is called only after they
                    // were advanced.
                    neuePeriode.SetFolgePeriode();

                    staticAktPeriode = null;
                    staticFolgePeriode = null;
                }
            }
            catch (ApplicationException ae)
            {
                // Application errors are rethrown; nothing is undone here.
                throw ae;
            }
        }

        #endregion Betriebsfunktionen
        #endregion

        #region Static Methoden

        /// <summary>
        /// Gibt die Buchungsperiode zurück die dem Gesch
        /// </summary>
        public static BuchungPeriode BuchungsperiodeGeschäftsjahr(GeschaeftsJahr Jahr)
        {
            // Nummer=1 picks the first period of the given year; with several matches only the
            // first ID is used, and with none the method returns null.
            string cQuery = "SELECT PeriodeID FROM buchungsperiode WHERE JahrID=" + Jahr.ID + " AND Nummer=1";

            IList perioden = DbConnection.Current.getSingleColumn_Int32(cQuery);
            BuchungPeriode periode = null;

            if (perioden != null && perioden.Count > 0)
            {
                periode = new BuchungPeriode(User.Current, (int)perioden[0]);
            }

            return periode;
        }

        public static BuchungPeriode GetAktBuchungsPeriode()
        {
            // Built on first use and kept until one of the closing methods or ErstePeriode sets it
            // to null.
            if (staticAktPeriode == null)
            {
                staticAktPeriode = new BuchungPeriode(User.Current, BPStatus.Aktuell);
            }
            return staticAktPeriode;
        }

        public static BuchungPeriode GetFolgeBuchungsPeriode()
        {
            if (staticFolgePeriode == null)
            {
                // Same lazy caching as the current period, but loaded by the Folgeperiode status.
                staticFolgePeriode = new BuchungPeriode(User.Current, BPStatus.Folgeperiode);
            }
            return staticFolgePeriode;
        }

        /// <summary>
        /// Wird aufgerufen wenn der Jahresabschluss endültig ist.
        /// </summary>
        public static void JahresAbschluss(DbConnection DBConn, GeschaeftsJahr Jahr)
        {
            // Final closing locks every month of the fiscal year, the same year and month range
            // as in the preliminary closing.
            DBConn.UpdateValues("buchungsperiode", " (Jahr * 100 + Monat) BETWEEN " + (Jahr.DateBeginn.Year * 100 + Jahr.DateBeginn.Month)
                                                    + " AND " + (Jahr.DateEnde.Year * 100 + Jahr.DateEnde.Month),
                                                      new Parameter("eJahresabschluss", Jahresabschluss.Endgültig),
                                                      new Parameter("bGesperrt", true));
        }

        /// <summary>
        /// Gibt für den Chart den Monatsnamen bzw. die Zeitspanne zurück
        /// </summary>
        public static string Monatsintervallausgabe(Abrechnungsintervall Intervall, int Index)
        {
            // An unknown interval or an index outside its cases returns this empty string.
            string ausgabe = "";

            // Monthly: index 1..12 maps to the short name of that month.
            if (Intervall.ID == Abrechnungsintervall.Monatliche.ID)
            {
                switch (Index)
                {
                    case 1: ausgabe = BelegMonat.Januar.BezeichnungKurz; break;
                    case 2: ausgabe = BelegMonat.Februar.BezeichnungKurz; break;
                    case 3: ausgabe = BelegMonat.März.BezeichnungKurz; break;
                    case 4: ausgabe = BelegMonat.April.BezeichnungKurz; break;
                    case 5: ausgabe = BelegMonat.Mai.BezeichnungKurz; break;
                    case 6: ausgabe = BelegMonat.Juni.BezeichnungKurz; break;
                    case 7: ausgabe = BelegMonat.Juli.BezeichnungKurz; break;
                    case 8: ausgabe = BelegMonat.August.BezeichnungKurz; break;
                    case 9: ausgabe = BelegMonat.September.BezeichnungKurz; break;
                    case 10: ausgabe = BelegMonat.Oktober.BezeichnungKurz; break;
                    case 11: ausgabe = BelegMonat.November.BezeichnungKurz; break;
                    case 12: ausgabe = BelegMonat.Dezember.BezeichnungKurz; break;
                }
            }
            else if (Intervall.ID == Abrechnungsintervall.Zweimonatlich.ID)
            {
                // Two-month blocks: index n covers months 2n-1 and 2n, so index 3 gives May and
                // June joined with "-".
                switch (Index)
                {
                    case 1: ausgabe = BelegMonat.Januar.BezeichnungKurz + "-" + BelegMonat.Februar.BezeichnungKurz; break;
                    case 2: ausgabe = BelegMonat.März.BezeichnungKurz + "-" + BelegMonat.April.BezeichnungKurz; break;
                    case 3: ausgabe = BelegMonat.Mai.BezeichnungKurz + "-" + BelegMonat.Juni.BezeichnungKurz; break;
                    case 4: ausgabe = BelegMonat.Juli.BezeichnungKurz + "-" + BelegMonat.August.BezeichnungKurz; break;
                    case 5: ausgabe = BelegMonat.September.BezeichnungKurz + "-" + BelegMonat.Oktober.BezeichnungKurz; break;
                    case 6: ausgabe = BelegMonat.November.BezeichnungKurz + "-" + BelegMonat.Dezember.BezeichnungKurz; break;
                }
            }
            else if (Intervall.ID == Abrechnungsintervall.Viermonatlich.ID)
            {
                // Four-month blocks: index 1..3 covers January–April, May–August and
                // September–December.
                switch (Index)
                {
                    case 1: ausgabe = BelegMonat.Januar.BezeichnungKurz + "-" + BelegMonat.April.BezeichnungKurz; break;
                    case 2: ausgabe = BelegMonat.Mai.BezeichnungKurz + "-" + BelegMonat.August.BezeichnungKurz; break;
                    case 3: ausgabe = BelegMonat.September.BezeichnungKurz + "-" + BelegMonat.Dezember.BezeichnungKurz; break;

                }
            }
            else if (Intervall.ID == Abrechnungsintervall.Vierteljährliche.ID)
            {
                // Quarters: index 1..4 maps to the first and last month of that quarter.
                switch (Index)
                {
                    case 1: ausgabe = BelegMonat.Januar.BezeichnungKurz + "-" + BelegMonat.März.BezeichnungKurz; break;
                    case 2: ausgabe = BelegMonat.April.BezeichnungKurz + "-" + BelegMonat.Juni.BezeichnungKurz; break;
                    case 3: ausgabe = BelegMonat.Juli.BezeichnungKurz + "-" + BelegMonat.September.BezeichnungKurz; break;
                    case 4: ausgabe = BelegMonat.Oktober.BezeichnungKurz + "-" + BelegMonat.Dezember.BezeichnungKurz; break;
                }
            }
            else if (Intervall.ID == Abrechnungsintervall.Jährliche.ID)
            {
                // The passed index is overwritten, so a yearly interval always gives the
                // January–December range.
                Index = 1;
                if (Index == 1)
                {
                    ausgabe = BelegMonat.Januar.BezeichnungKurz + "-" + BelegMonat.Dezember.BezeichnungKurz;
                }
            }

            return ausgabe;
        }
        #endregion Static Methoden
    }
}
