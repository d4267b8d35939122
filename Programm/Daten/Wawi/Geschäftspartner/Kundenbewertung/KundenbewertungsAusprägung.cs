using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using System.Text;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Daten.Wawi.Geschäftspartner.Kundenbewertung
{
    /// <summary>Datenklasse für die Ausprägung der Kundenbewertung.</summary>
    /// <seealso cref="DatabaseLibrary.Base.IDatensatz" />
    public class KundenbewertungsAusprägung : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Datenbankverbindung.
        /// </summary>
        private DbConnection dbConn = DbConnection.Current;

        /// <summary>
        /// Gibt an, ob der Datensatz neu ist.
        /// </summary>
        private bool isNew;
        /// <summary>
        /// Gibt an, ob der Datensatz geaendert wurde.
        /// </summary>
        private bool modified;

        /// <summary>Object für Json-Bezeichnung.</summary>
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);

        /// <summary>
        /// User info
        /// </summary>
        private User user = User.Current;

        /// <summary>
        /// No Argument Constructor.
        /// </summary>
        public KundenbewertungsAusprägung()
        { }

        /// <summary>
        /// Erstellt eine Kopie der übergebenen Ausprägung.
        /// </summary>
        /// <param name="Ausprägung"></param>
        public KundenbewertungsAusprägung(KundenbewertungsAusprägung Ausprägung)
        {
            // The copy takes the source's user. jsonBezeichnung is still created in the field
            // initializer from User.Current's ISO code, and the name is set into it.
            this.user = Ausprägung.User;
            this.Bezeichnung = Ausprägung.Bezeichnung;

            // The copy starts unmodified and not new, so Save writes nothing until SetModified is
            // called.
            isNew = false;
            modified = false;

            id = Ausprägung.ID;
            kundenbewertungsmerkmalID = Ausprägung.KundenbewertungsmerkmalID;
            punktzahl = Ausprägung.Punktzahl;
        }

        /// <summary>Liefert das Benutzerobjekt für die Lokalisierung der Ausgabe.</summary>
        public User User { get { return this.user; } }

        /// <summary>Bezeichnung des Datensatzes in Json-Format.</summary>
        public string Bezeichnung
        {
            get { return this.jsonBezeichnung.GetString(); }
            set
            {
                // Only reassigned in Laden and the initializer. The null branch rebuilds it with
                // the current user's ISO code.
                if (this.jsonBezeichnung != null)
                {
                    this.jsonBezeichnung.SetString(value);
                }
                else
                {
                    this.jsonBezeichnung = new ZJson(User.Current.IsoCode, value);
                }
            }
        }

        /// <summary>Gibt an ob der Datensatz geadded wurde (z.B. bei einfachem Einfügen eines neuen Datensatzes).</summary>
        public bool IsNew { get { return this.isNew; } }
        /// <summary>Gibt an, dass der Datensatz modifziert wuerde.</summary>
        public bool Modified { get { return this.modified; } }

        private decimal analyseAnzahl;
        public decimal AnalyseAnzahl
        {
            get { return analyseAnzahl; }
            set { analyseAnzahl = value; }
        }

        private decimal analysePunktzahl;
        public decimal AnalysePunktzahl
        {
            get { return analysePunktzahl; }
            set { analysePunktzahl = value; }
        }

        private decimal punktzahl;
        public decimal Punktzahl
        {
            get { return punktzahl; }
            set { punktzahl = value; }
        }

        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private int kundenbewertungsmerkmalID;
        public int KundenbewertungsmerkmalID
        {
            get { return kundenbewertungsmerkmalID; }
            set { kundenbewertungsmerkmalID = value; }
        }
        public void Delete()
        {
        }

        /// <summary>Verwirft die implementierte Änderung des Datensatzes, ohne Aktualisierung der Datenbank.</summary>
        public void Discard()
        {
            // Only clears the flag. Field values already changed in memory are not restored.
            this.modified = false;
        }

        /// <summary>
        /// Lädt das übergebene DataReader-Objekt.
        /// </summary>
        /// <param name="DR">DataReader-Objekt.</param>
        public void Laden(DataReaderEx DR)
        {
            this.ID = DR.GetInt32("kundenbewertungauspraegungID");
            // Replaces the JSON object on load, using this record's user language. Laden leaves
            // modified untouched.
            this.jsonBezeichnung = new ZJson(this.user.IsoCode, DR.GetNullsafeString("aBez"));
            this.Punktzahl = DR.GetNullsafeDecimal("punktzahl");
            this.KundenbewertungsmerkmalID = DR.GetNullsafeInt("kundenbewertungmerkmalID");
        }

        /// <summary>Aktualisiert den geänderten Datensatz in der Datenbank.</summary>
        public void Save()
        {
            // Without a prior SetModified, Save is a no-op. Property setters never set the flag
            // themselves.
            if (this.Modified)
            {
                try
                {
                    this.dbConn.BeginTransaction_OBSOLETE();

                    Parameter Param0 = new Parameter("aBez", DbConnection.NullsafeString(this.jsonBezeichnung.JSON));
                    Parameter Param1 = new Parameter("punktzahl", this.Punktzahl);

                    // Writes only name and score, by ID. The merkmal ID and analysis values are
                    // never persisted here.
                    this.dbConn.UpdateValues("kundenbewertungauspraegung", "kundenbewertungauspraegungID=" + this.ID.ToString(), Param0, Param1);
                    this.dbConn.Commit_OBSOLETE();
                }
                catch (Exception ex)
                {
                    // The transaction is rolled back before rethrowing. modified stays true after
                    // a failure, so a later Save retries.
                    this.dbConn.Rollback_OBSOLETE();
                    throw ex;
                }

                this.modified = false;
            }
        }

        /// <summary>Markiert den implementierten Datensatz zum Speichern.</summary>
        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// Resets only the analysis counters. Punktzahl and the saved state are unaffected.
        /// </summary>
        public void WerteZurückSetzen()
        {
            this.analyseAnzahl = 0;
            this.analysePunktzahl = 0;
        }
    }
}
