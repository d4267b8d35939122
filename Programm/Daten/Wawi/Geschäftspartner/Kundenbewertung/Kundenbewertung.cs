/*
 * Holds customer rating intervals and rating characteristics as rows of the kundenbewertung and
 * kundenbewertungmerkmal tables. Each type is loaded in full by a static method that reads every
 * row and fills private fields directly. Property setters do not mark an object as changed, so
 * callers must call SetModified: Save writes only while Modified is set, clears it afterwards, and
 * only updates existing rows by ID. Delete does nothing, and Discard clears the flag without
 * restoring values. A characteristic also owns a list of KundenbewertungsAusprägung objects, which
 * it loads, copies, saves and resets together with itself.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using System.Collections.Generic;
using System.Text;
using WaWi.Artikel.Auswertung.AbcAnalyse;
using WindowsControlLibrary.Benutzerverwaltung;
namespace Daten.Wawi.Geschäftspartner.Kundenbewertung
{
    public class Kundenbewertungsintervalle : IDatensatz, IDatabaseRow
    {
        #region Membervariablen

        private BewertungArt bewertungsart;
        /// <summary>
        /// Captured from DbConnection.Current when the object is created and used by Save. A later
        /// change of the current connection does not affect existing objects.
        /// </summary>
        private DbConnection dbConn = DbConnection.Current;
        private bool isNew = false;
        private bool modified = false;
        private bool sichtbar = false;
        private decimal bis = default;
        private decimal von = default;
        private int id = default;
        private string bezeichnung = default;

        #endregion Membervariablen

        #region Konstruktoren

        /// <summary>
        /// Only sets the name. ID stays 0, all other values keep their defaults, and the object is
        /// not marked as modified.
        /// </summary>
        public Kundenbewertungsintervalle(string Bezeichnung = "")
        {
            this.Bezeichnung = Bezeichnung;
        }

        #endregion Konstruktoren

        #region Eigenschaften

        public BewertungArt Bewertungsart { get => bewertungsart; set => bewertungsart = value; }
        public bool IsNew => isNew;
        public bool Modified => modified;
        public bool Sichtbar { get => sichtbar; set => sichtbar = value; }
        public decimal Bis { get => bis; set => bis = value; }
        public decimal Von { get => von; set => von = value; }
        public int ID => id;
        public string Bezeichnung { get => bezeichnung; set => bezeichnung = value; }

        #endregion Eigenschaften

        #region Methoden

        public void Delete()
        {
            return;
        }

        /// <summary>
        /// Clears only the flag; values already changed on the object stay changed.
        /// </summary>
        public void Discard()
        {
            modified = false;
        }

        /// <summary>
        /// Writes all five columns whenever Modified is true, so one changed value rewrites the
        /// whole row. If the update fails, the transaction is rolled back, the exception is
        /// rethrown, and the flag stays set.
        /// </summary>
        public void Save()
        {
            if (Modified)
            {
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();

                    Parameter[] parameters = new Parameter[] {
                        new Parameter("aBez", DbConnection.NullsafeString(Bezeichnung)),
                        new Parameter("von", Von),
                        new Parameter("bis", Bis),
                        new Parameter("bsichtbar", Sichtbar),
                        new Parameter("eTyp", Bewertungsart)
                    };

                    dbConn.UpdateValues("kundenbewertung", "kundenbewertungID=" + ID.ToString(), parameters);
                    dbConn.Commit_OBSOLETE();
                }
                catch (Exception ex)
                {
                    dbConn.Rollback_OBSOLETE();
                    throw ex;
                }
                modified = false;
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Reads every row of the table. Each object comes back with Modified false, because fields
        /// are set directly.
        /// </summary>
        public static List<Kundenbewertungsintervalle> KundenintervalleLaden()
        {
            List<Kundenbewertungsintervalle> intervalle = new List<Kundenbewertungsintervalle>();

            string sqlKundensegmente = "SELECT * FROM kundenbewertung";
            using (DataReaderEx drKundenBewertung = DbConnection.Current.getResultReaderEx(sqlKundensegmente))
            {
                while (drKundenBewertung.Read())
                {
                    Kundenbewertungsintervalle tempIntervall = new Kundenbewertungsintervalle("");
                    tempIntervall.id = drKundenBewertung.GetInt32("kundenbewertungID");
                    tempIntervall.bezeichnung = drKundenBewertung.GetNullsafeString("aBez");
                    tempIntervall.von = drKundenBewertung.GetNullsafeDecimal("von");
                    tempIntervall.bis = drKundenBewertung.GetNullsafeDecimal("bis");
                    tempIntervall.sichtbar = drKundenBewertung.GetBoolean("bsichtbar");
                    tempIntervall.bewertungsart = (BewertungArt)drKundenBewertung.GetInt32("eTyp");

                    intervalle.Add(tempIntervall);
                }

            }
            return intervalle;
        }

        #endregion Methoden
    }

    public class Kundenbewertungsmerkmal : IDatensatz, IDatabaseRow
    {
        #region Membervariablen

        private Merkmalart merkmalart;
        private ZJson jsonBezeichnung;
        private DbConnection dbConn = DbConnection.Current;
        private bool isNew = false;
        private bool modified = false;
        private decimal analyseGesamtAnzahl = default;
        private decimal analyseGesamtPunktzahl = default;
        private int id = default;
        private List<KundenbewertungsAusprägung> ausprägungen = new List<KundenbewertungsAusprägung>();
        /// <summary>
        /// Taken from User.Current at creation; the copy constructor replaces it with the source's
        /// user.
        /// </summary>
        private User user = User.Current;

        #endregion Membervariablen

        #region Konstruktoren

        public Kundenbewertungsmerkmal()
        {
        }
        /// <summary>
        /// Copies user, connection, kind and name, and builds each Ausprägung anew through its copy
        /// constructor, so the two lists hold separate objects. The analysis totals are not copied
        /// and start at 0. Because jsonBezeichnung is still null here, the Bezeichnung setter
        /// creates a new ZJson in the current user's language from the source's string.
        /// </summary>
        public Kundenbewertungsmerkmal(Kundenbewertungsmerkmal Merkmal)
        {
            user = Merkmal.User;
            this.DBConn = Merkmal.DBConn;
            this.Merkmalart = Merkmal.Merkmalart;
            this.Bezeichnung = Merkmal.Bezeichnung;
            this.isNew = false;
            this.modified = false;
            this.id = Merkmal.ID;
            foreach (KundenbewertungsAusprägung ausprägung in Merkmal.Ausprägungen)
            {
                KundenbewertungsAusprägung tempAusprägung = new KundenbewertungsAusprägung(ausprägung);
                ausprägungen.Add(tempAusprägung);
            }
        }

        #endregion Konstruktoren

        #region Eigenschaften

        public Merkmalart Merkmalart { get => merkmalart; set => merkmalart = value; }
        public List<KundenbewertungsAusprägung> Ausprägungen => ausprägungen;
        public bool IsNew => isNew;
        public bool Modified => modified;
        public int ID => id;
        public decimal AnalyseGesamtAnzahl { get => analyseGesamtAnzahl; set => analyseGesamtAnzahl = value; }
        /// <summary>
        /// Average points per counted item. It is 0 when nothing was counted, which avoids dividing
        /// by zero; for example, 45 points over 10 gives 4.5.
        /// </summary>
        public decimal AnalyseGesamtergebnis => AnalyseGesamtAnzahl == 0 ? 0 : AnalyseGesamtPunktzahl / AnalyseGesamtAnzahl;
        public decimal AnalyseGesamtPunktzahl { get => analyseGesamtPunktzahl; set => analyseGesamtPunktzahl = value; }
        public string Bezeichnung
        {
            // jsonBezeichnung must exist before reading, set through the setter or the loader. The
            // parameterless constructor leaves it null.
            get { return jsonBezeichnung.GetString(); }
            set
            {
                // The first assignment creates the JSON value in the current user's language;
                // later ones change it through SetString.
                if (jsonBezeichnung == null)
                {
                    jsonBezeichnung = new ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, value);
                }
                else
                {
                    jsonBezeichnung.SetString(value);
                }
            }
        }
        public DbConnection DBConn { get => dbConn; set => dbConn = value; }
        public User User => user;

        #endregion Eigenschaften

        #region Methoden

        /// <summary>
        /// Appends the rows for this ID to the list without clearing it, so a second call lists
        /// every Ausprägung twice. It reads through DbConnection.Current, not DBConn.
        /// </summary>
        public void AusprägungenLaden()
        {

            string sql = "SELECT * FROM kundenbewertungauspraegung WHERE kundenbewertungmerkmalID = " + this.ID.ToString();
            using (DataReaderEx drKundenbewertungsausprägung = DbConnection.Current.getResultReaderEx(sql))
            {
                while (drKundenbewertungsausprägung.Read())
                {
                    KundenbewertungsAusprägung tempKundenbewertung = new KundenbewertungsAusprägung();
                    tempKundenbewertung.Laden(drKundenbewertungsausprägung);
                    ausprägungen.Add(tempKundenbewertung);
                }
            }
        }
        public void Delete()
        {
            return;
        }

        public void Discard()
        {
            modified = false;
        }

        /// <summary>
        /// Updates name and kind, then saves every Ausprägung between the same begin and commit.
        /// Changes made only to Ausprägungen are written only if SetModified was called on the
        /// characteristic. A failure anywhere rolls back and rethrows.
        /// </summary>
        public void Save()
        {
            if (Modified)
            {
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();

                    Parameter[] parameters = new Parameter[] {
                        new Parameter("aBez", DbConnection.NullsafeString(jsonBezeichnung.JSON)),
                        new Parameter("eTyp", Merkmalart)
                    };

                    dbConn.UpdateValues("kundenbewertungmerkmal", "kundenbewertungmerkmalID=" + ID.ToString(), parameters);

                    foreach (KundenbewertungsAusprägung ausprägung in ausprägungen)
                    {
                        ausprägung.Save();
                    }
                    dbConn.Commit_OBSOLETE();
                }
                catch (Exception ex)
                {
                    dbConn.Rollback_OBSOLETE();
                    throw ex;
                }
                modified = false;
            }
        }

        public void SetModified()
        {
            modified = true;
        }
        /// <summary>
        /// Zeroes both totals, which makes AnalyseGesamtergebnis 0, and resets every Ausprägung.
        /// </summary>
        public void WerteZurückSetzen()
        {
            analyseGesamtAnzahl = default;
            analyseGesamtPunktzahl = default;
            foreach (KundenbewertungsAusprägung ausprägung in ausprägungen)
            {
                ausprägung.WerteZurückSetzen();
            }
        }
        /// <summary>
        /// Reads every characteristic and loads its Ausprägungen at once, so each row runs a second
        /// query while the outer reader is still open. The stored aBez text is passed to ZJson
        /// together with the current user's language code.
        /// </summary>
        public static List<Kundenbewertungsmerkmal> KundenbewertungsmerkmaleLaden()
        {
            List<Kundenbewertungsmerkmal> merkmale = new List<Kundenbewertungsmerkmal>();
            DbConnection dbConn = DbConnection.Current;
            string sqlKundensegmente = "SELECT * FROM kundenbewertungmerkmal";
            using (DataReaderEx drKundenBewertung = DbConnection.Current.getResultReaderEx(sqlKundensegmente))
            {
                while (drKundenBewertung.Read())
                {
                    Kundenbewertungsmerkmal tempMerkmal = new Kundenbewertungsmerkmal();
                    tempMerkmal.id = drKundenBewertung.GetInt32("kundenbewertungmerkmalID");
                    tempMerkmal.jsonBezeichnung = new ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, drKundenBewertung.GetNullsafeString("aBez"));
                    tempMerkmal.merkmalart = (Merkmalart)drKundenBewertung.GetInt32("eTyp");
                    tempMerkmal.AusprägungenLaden();
                    merkmale.Add(tempMerkmal);
                }

            }
            return merkmale;
        }
        #endregion Methoden
    }
}
