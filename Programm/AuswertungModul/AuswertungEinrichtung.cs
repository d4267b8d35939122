/*
 * Holds the evaluation print settings as a single row, key 1, of the AuswertungEinrichtung table,
 * shared through one static instance that GetEinrichtung creates on first use. The constructor
 * loads that row and inserts and saves defaults when it is missing. Callers change the public
 * flags and the two enum fields, call SetModified, and then either Save or Discard. Editing is
 * guarded by a DataRowLocker: QueryEditmode takes the lock and reloads the stored values before
 * returning true, and LeaveEditmode releases it.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using System;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace AuswertungModul
{
    public class AuswertungEinrichtung : IDatensatz, ILockableDatensatz
    {
        #region Felder

        /// <summary>
        /// Single cached instance, set by the first GetEinrichtung call and returned by every later
        /// one.
        /// </summary>
        private static AuswertungEinrichtung einrichtung;
        /// <summary>
        /// Taken from the user passed to the constructor; every read and write of the settings row
        /// goes through this connection.
        /// </summary>
        private DbConnection dbConn;

        private User user;
        /// <summary>
        /// Lock handle for edit mode; it stays null until the first Load finishes, so Editiermodus,
        /// QueryEditmode and LeaveEditmode need construction to have completed.
        /// </summary>
        private DataRowLocker rowVersionInfo;
        /// <summary>
        /// Both enum fields are stored as integer IDs and mapped back to objects with GetByID when
        /// loading.
        /// </summary>
        public AuswertungsArt AuswertungsArt;
        public AuswertungsBereich AuswertungsBereich;

        /// <summary> Drucke Bilanz </summary>
        public bool Bilanz;

        /// <summary> Drucke Buchungsjournal </summary>
        public bool Buchungsjournal;

        /// <summary> Drucke BWA </summary>
        public bool BWA;

        /// <summary> Verwende Deckblatt </summary>
        public bool Deckblatt;

        /// <summary> Drucke Druckdatum </summary>
        public bool Druckdatum;

        /// <summary> Drucke Druckzeit </summary>
        public bool Druckzeit;

        /// <summary> Fortlaufende Seitennummern verwenden </summary>
        public bool FortlaufendeNummern;

        /// <summary> GuV verwenden </summary>
        public bool GuV;

        /// <summary> Nachweis der Konten verwenden </summary>
        public bool Kontennachweis;

        /// <summary> Kostenstellen-/Kostenträger verwenden </summary>
        public bool KstKtr;

        /// <summary> Durchgängige Salden der Konten zusammenfassen </summary>
        public bool Kumuliert;

        /// <summary>
        /// Set only by SetModified; cleared by a successful Save and by Discard.
        /// </summary>
        private bool modified;

        /// <summary> Konten ohne Saldo drucken </summary>
        public bool NullKonten;

        /// <summary> Leerzeichen bei der Nummernsortierung nicht beachten </summary>
        public bool NullUnterdrücken;

        /// <summary> Drucke OPListe </summary>
        public bool OPListe;

        /// <summary> Drucke Personenkonten </summary>
        public bool Personenkonten;

        /// <summary> Raum für Schlußbemerkung verwenden </summary>
        public bool Schlussbemerkung;

        /// <summary> Neue Seite für jede Firma verwenden </summary>
        public bool SeiteJeFirma;

        /// <summary> Neue Seite nach jedem Konto </summary>
        public bool SeiteJeKonto;

        /// <summary> sortieren nach Belegdatum (Journal)</summary>
        public bool SortiertBelegdatumK;

        /// <summary> sortieren nach Belegdatum (OP-Liste)</summary>
        public bool SortiertBelegdatumOP;

        /// <summary> sortieren nach Kontenbezeichnung (Journal)</summary>
        public bool SortiertKontenBezK;

        /// <summary> sortieren nach Kontenbezeichnung (OP-Liste)</summary>
        public bool SortiertKontenBezOP;

        /// <summary> sortieren nach Kontonummer (Journal)</summary>
        public bool SortiertKontenNrK;

        /// <summary> sortieren nach Kontonummer (OP-Liste)</summary>
        public bool SortiertKontenNrOP;

        /// <summary> Drucke Summen- und Saldenliste</summary>
        public bool SummenSaldenListe;

        /// <summary> Drucke UStVA </summary>
        public bool UStVA;

        /// <summary>
        /// Receives the key returned when a missing row is inserted; ID and all queries use the
        /// constant 1 instead.
        /// </summary>
        private int id = 0;

        #endregion Felder

        #region Konstruktoren

        /// <summary>
        /// Private, so instances come only from GetEinrichtung; values are loaded at once, before
        /// the lock handle exists.
        /// </summary>
        private AuswertungEinrichtung(User User)
        {
            this.user = User;
            this.dbConn = user.Datenbankverbindung;

            Load();
        }

        #endregion Konstruktoren

        #region Eigenschaften

        /// <summary>
        /// The settings row is never new or deleted and always reports key 1, the same key Load and
        /// Save use.
        /// </summary>
        public bool Deleted { get { return false; } }
        public bool Editiermodus { get { return rowVersionInfo.Editiermodus; } }
        public bool IsNew { get { return false; } }
        public bool Modified { get { return modified; } }
        public int ID { get { return 1; } }

        #endregion Eigenschaften

        #region Funktionen

        /// <summary>
        /// Creates the row lock for the current user on the row whose key is ID, that is 1, in the
        /// named table.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "WaWiEinrichtung", "WaWiEinrichtungID", ID);
        }

        /// <summary>
        /// The settings row cannot be deleted; calling this always throws.
        /// </summary>
        public void Delete()
        {
            throw new ZephirIllegalOperationException();
        }

        /// <summary>
        /// Releases the edit lock taken by QueryEditmode.
        /// </summary>
        public void LeaveEditmode()
        {
            rowVersionInfo.LeaveEditmode();
        }

        private void Load()
        {
            // Reads the fixed settings row with key 1; the using block disposes the reader.
            IDataReaderEx dbReader = dbConn.getResultReaderEx("select * from AuswertungEinrichtung where AuswertungEinrichtungID=" + 1.ToString());
            using (dbReader)
            {
                if (dbReader.Read())
                {
                    // Each flag comes from a boolean column named after it with a b prefix; Save
                    // writes the same columns.
                    Druckdatum = dbReader.GetBoolean("bDruckdatum");
                    Druckzeit = dbReader.GetBoolean("bDruckzeit");
                    NullUnterdrücken = dbReader.GetBoolean("bNullUnterdruecken");
                    FortlaufendeNummern = dbReader.GetBoolean("bFortlaufendeNummern");
                    Buchungsjournal = dbReader.GetBoolean("bBuchungsjournal");
                    SummenSaldenListe = dbReader.GetBoolean("bSummenSaldenListe");
                    OPListe = dbReader.GetBoolean("bOPListe");
                    BWA = dbReader.GetBoolean("bBWA");
                    UStVA = dbReader.GetBoolean("bUStVA");
                    Deckblatt = dbReader.GetBoolean("bDeckblatt");
                    Schlussbemerkung = dbReader.GetBoolean("bSchlussbemerkung");
                    Personenkonten = dbReader.GetBoolean("bPersonenkonten");
                    Kontennachweis = dbReader.GetBoolean("bKontennachweis");
                    Bilanz = dbReader.GetBoolean("bBilanz");
                    GuV = dbReader.GetBoolean("bGuV");
                    KstKtr = dbReader.GetBoolean("bKstKtr");
                    Kumuliert = dbReader.GetBoolean("bKumuliert");
                    NullKonten = dbReader.GetBoolean("bNullKonten");
                    SeiteJeKonto = dbReader.GetBoolean("bSeiteJeKonto");
                    SortiertBelegdatumK = dbReader.GetBoolean("bSortiertBelegdatumK");
                    SortiertKontenNrK = dbReader.GetBoolean("bSortiertKontenNrK");
                    SortiertKontenBezK = dbReader.GetBoolean("bSortiertKontenBezK");
                    SeiteJeFirma = dbReader.GetBoolean("bSeiteJeFirma");
                    SortiertBelegdatumOP = dbReader.GetBoolean("bSortiertBelegdatumOP");
                    SortiertKontenNrOP = dbReader.GetBoolean("bSortiertKontenNrOP");
                    SortiertKontenBezOP = dbReader.GetBoolean("bSortiertKontenBezOP");
                    // Integer columns are turned back into enum objects by their ID.
                    AuswertungsArt = AuswertungsArt.GetByID(dbReader.GetInt32("eAuswertungsArt"));
                    AuswertungsBereich = AuswertungsBereich.GetByID(dbReader.GetInt32("eAuswertungsBereich"));
                }
                else
                {
                    // With no settings row, a row is inserted into AuswertungEinrichtung, the enums
                    // default to ID 0 and Save writes the values with an update on
                    // AuswertungEinrichtung ID 1.
                    id = dbConn.InsertValues_ID("AuswertungEinrichtung");
                    AuswertungsArt = AuswertungsArt.GetByID(0);
                    AuswertungsBereich = AuswertungsBereich.GetByID(0);
                    Save();
                }
            }
            // Created on the first load only, so the locker used by QueryEditmode is kept.
            if (rowVersionInfo == null)
                rowVersionInfo = CreateRowVersionInfo();
        }

        /// <summary>
        /// Returns true only when the lock is granted; the values are then reloaded so editing
        /// starts from what is stored, overwriting any unsaved field changes. A refused lock that
        /// raises no exception returns false.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowVersionInfo.QueryEditmode())
                {
                    Load();
                    return true;
                }
                else return false;
            }
            catch (EditmodeFailedException e)
            {
                // When another user holds the row, the failure is rethrown as an
                // ApplicationException whose translated message contains that user's full name.
                throw new ApplicationException(Sprachtools.Translate("Die Einkauf-Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", e.User.VollName));
            }
        }

        /// <summary>
        /// Reloads the stored values and clears the flag.
        /// </summary>
        public void Discard()
        {
            // Load does not touch the flag when the row exists, so it must be cleared here
            // afterwards.
            Load();
            modified = false;
        }

        /// <summary>
        /// Writes every public setting to the row with key 1 in a single update.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.UpdateValues("AuswertungEinrichtung", "AuswertungEinrichtungID=" + 1.ToString(),
                    new Parameter("bDruckdatum", Druckdatum),
                    new Parameter("bDruckzeit", Druckzeit),
                    new Parameter("bNullUnterdruecken", NullUnterdrücken),
                    new Parameter("bFortlaufendeNummern", FortlaufendeNummern),
                    new Parameter("bBuchungsjournal", Buchungsjournal),
                    new Parameter("bSummenSaldenListe", SummenSaldenListe),
                    new Parameter("bOPListe", OPListe),
                    new Parameter("bBWA", BWA),
                    new Parameter("bUStVA", UStVA),
                    new Parameter("bDeckblatt", Deckblatt),
                    new Parameter("bSchlussbemerkung", Schlussbemerkung),
                    new Parameter("bPersonenkonten", Personenkonten),
                    new Parameter("bKontennachweis", Kontennachweis),
                    new Parameter("bBilanz", Bilanz),
                    new Parameter("bGuV", GuV),
                    new Parameter("bKstKtr", KstKtr),
                    new Parameter("bKumuliert", Kumuliert),
                    new Parameter("bNullKonten", NullKonten),
                    new Parameter("bSeiteJeKonto", SeiteJeKonto),
                    new Parameter("bSortiertBelegdatumK", SortiertBelegdatumK),
                    new Parameter("bSortiertKontenNrK", SortiertKontenNrK),
                    new Parameter("bSortiertKontenBezK", SortiertKontenBezK),
                    new Parameter("bSeiteJeFirma", SeiteJeFirma),
                    new Parameter("bSortiertBelegdatumOP", SortiertBelegdatumOP),
                    new Parameter("bSortiertKontenNrOP", SortiertKontenNrOP),
                    new Parameter("bSortiertKontenBezOP", SortiertKontenBezOP),
                    new Parameter("eAuswertungsArt", AuswertungsArt),
                    new Parameter("eAuswertungsBereich", AuswertungsBereich)
                    );

                // Reached only after the update succeeded, so a failed write leaves the modified
                // flag set.
                modified = false;
            }
            catch (Exception e)
            {
                // Any failure from the update is passed on to the caller.
                throw e;
            }
        }

        /// <summary>
        /// Callers set this after changing a field; nothing else in the class sets the flag.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        #endregion Funktionen

        /// <summary>
        /// The User is used only on the first call; later calls return the existing instance
        /// whatever user is passed.
        /// </summary>
        public static AuswertungEinrichtung GetEinrichtung(User User)
        {
            if (einrichtung == null)
                einrichtung = new AuswertungEinrichtung(User);

            return einrichtung;
        }
    }
}
