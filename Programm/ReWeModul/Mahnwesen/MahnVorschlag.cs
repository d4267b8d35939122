/*
 * Keeps one dunning proposal per business partner in table mahnvorschlag and recomputes it from a
 * caller-supplied aggregate query over open items. One constructor loads the stored row and
 * refreshes it. The other computes fresh values and inserts a new row whose ID equals the partner
 * ID. MahnungDaten turns the query's count, highest level, interest, balance and currency into the
 * next dunning level and fee, then MahnTextSetzen picks the language-specific texts. When a
 * refresh changes anything, it takes the DataRowLocker edit lock, saves and releases it. Static
 * UpdateOP walks all open items of a partner type in one transaction and writes each item's
 * dunning, deferral and interest flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Base;
using ReWeModul.Buchung.Data;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Mandanten;
using WaWi.Belege.Base;
using WindowsControlLibrary.Globalization;
using WaWi;
using WindowsControlLibrary.ZephirEinrichtung;
using System.Linq;
using Fenvito.Dal.Schema;
using Daten;

using WaWi;
using System.Text;
using System.Collections.Generic;
using WindowsControlLibrary;

namespace ReWeModul.Mahnwesen
{
    /// <summary>
    /// Edit locking for the ILockableDatensatz contract goes through rowVersionInfo, which is keyed
    /// on KundenID equal to the partner ID.
    /// </summary>
    public class MahnVorschlag : ILockableDatensatz
    {
        DbConnection dbConn;
        private User user;

        private DataRowLocker rowVersionInfo;

        public int SprachID;
        /// <summary>
        /// -1 means not yet known. The Ansprechpartner property loads a contact only when
        /// DatensatzToolkit.IsValidID accepts the value, and MahnAnsp yields 0 when no contact is
        /// flagged.
        /// </summary>
        private int AnspID = -1;
        public int AnzahlOPs;
        /// <summary>
        /// Stored level is one below the number of aktMahnStufe: MahnStufeNr 3 is stored as 2, and
        /// 0 stays 0.
        /// </summary>
        public int MahnStufe;
        public int AnschriftID;
        private int WährungID;
        /// <summary>
        /// Highest dunning level among the open items, taken from the query's "Stufe" column.
        /// </summary>
        public int MaxMahnStufeOPs;
        public bool Seitenumbruch;

        public DateTime DatumAktMahn;
        public DateTime DatumZahlungsziel;
        /// <summary>
        /// Stays null until it is set or first read; the DatumLtzBuch getter then fills it.
        /// </summary>
        ZephirDate datumLtzBuch;

        private Ansprechpartner ansp;
        private Geschäftspartner firma;

        public decimal BetragOPs;
        public decimal ZinsenOPs;
        private decimal gebühr;

        private MahnStufe aktMahnStufe;

        public string Sprachkürzelcsv;
        public string Firmenname;
        private string mahnStufenText;
        private string mahnText;

        /// <summary>
        /// Equals the partner ID for rows inserted by this class, so Delete, Save and the lock all
        /// address the same row.
        /// </summary>
        private int mahnVorschlagID;

        private ZephirEinrichtung zeinrichtung;
        private bool isNew;

        public bool Mahnstatus;
        private bool modified;
        /// <summary>
        /// Set during a refresh when any computed value or the text differs from the stored one;
        /// MahnungDaten then saves.
        /// </summary>
        private bool update;

        /// <summary>
        /// Throws ApplicationException through Load if the partner has no stored proposal. A
        /// non-empty query triggers a refresh with Aktualisierung true, which may lock and save the
        /// row.
        /// </summary>
        public MahnVorschlag(User User, Geschäftspartner Firma, string List)
        {
            user = User;
            this.dbConn = user.Datenbankverbindung;
            firma = Firma;

            Load();

            if (!string.IsNullOrEmpty(List))
            {
                this.MahnungDaten(List, true);
            }
        }

        /// <summary>
        /// Inserting a new row uses the current state of the partner's open items. Example: with
        /// Tage 14 and database date D, the payment target becomes D plus 14 days.
        /// </summary>
        public MahnVorschlag(User User, Geschäftspartner Firma, string List, int Tage)
        {
            user = User;
            this.dbConn = user.Datenbankverbindung;
            firma = Firma;
            AnspID = MahnAnsp(firma);

            // The database server's date is used, not the local clock.
            DateTime jetzt = user.Datenbankverbindung.GetDate();
            // The flagged dunning contact takes precedence over the partner for both the name and
            // the address.
            Firmenname = Ansprechpartner == null ? firma.Firmenname : Ansprechpartner.Firmenname;
            AnschriftID = Ansprechpartner == null ? firma.Anschrift.ID : Ansprechpartner.Anschrift.ID;

            // Aktualisierung false leaves update unset, so no lock or save is attempted before the
            // row exists.
            this.MahnungDaten(List, false);

            // The partner ID doubles as the proposal ID.
            mahnVorschlagID = firma.ID;
            this.DatumAktMahn = jetzt;
            this.DatumZahlungsziel = jetzt.AddDays(Tage);
            this.dbConn.InsertValues("mahnvorschlag",
                new Parameter("MVorschlagID", mahnVorschlagID),
                new Parameter("KundenID", firma.ID),
                new Parameter("dateAktMahn", DatumAktMahn),
                new Parameter("dateZahlungsziel", DatumZahlungsziel),
                new Parameter("AnspID", Ansprechpartner),
                new Parameter("AnschriftID", AnschriftID),
                new Parameter("Mahnstufe", MaxMahnStufeOPs),
                new Parameter("aFirma", Firmenname),
                new Parameter("fpBetrag", BetragOPs),
                new Parameter("fpZinsen", ZinsenOPs),
                new Parameter("AnzahlOP", AnzahlOPs),
                new Parameter("dateLtzBuch", DatumLtzBuch),
                new Parameter("fpGebuehr", Gebühr),
                new Parameter("bMahnstatus", Mahnstatus),
                new Parameter("aText", mahnText));
            // The lock object is created only after the row is inserted.
            rowVersionInfo = CreateRowVersionInfo();
        }

        public ZephirEinrichtung Zeinrichtung
        {
            get
            {
                if (zeinrichtung == null)
                {
                    // The setup object is fetched once and then cached for later calls.
                    zeinrichtung = ZephirEinrichtung.GetEinrichtung();
                }
                return zeinrichtung;
            }
        }

        public MahnStufe AktMahnStufe { get { return aktMahnStufe; } set { aktMahnStufe = value; } }
        /// <summary>
        /// The contact is created lazily on first access and reused afterwards.
        /// </summary>
        public Ansprechpartner Ansprechpartner { get { if (ansp == null && DatensatzToolkit.IsValidID(AnspID)) ansp = new Ansprechpartner(user, AnspID); return ansp; } set { ansp = value; } }

        /// <summary>
        /// Load sets this from the stored column, so the query below runs only when no value has
        /// been set, as in the inserting constructor.
        /// </summary>
        public DateTime DatumLtzBuch
        {
            get
            {
                if (datumLtzBuch == null)
                {
                    // Takes the latest document date of bookings with eFunktion=3, joining ledger
                    // accounts on either the debit or the credit side.
                    string value = dbConn.gettext("SELECT MAX(dateBelegDatum) " +
                        "FROM buchung b " +
                        "LEFT JOIN sachkonto sk ON b.eKontoArtSoll=" + KontoArt.Sachkonto.ID.ToString() + " and (sk.SachkontoID=b.KontoSollID OR sk.SachkontoID=b.KontoHabenID) " +
                        "WHERE eFunktion=3");
                    if (value != null)
                    {
                        datumLtzBuch = new ZephirDate(DbConnection.DBStringToDate(value));
                    }
                    else
                    {
                        // With no matching booking, the database's current date is used instead.
                        datumLtzBuch = new ZephirDate(user.Datenbankverbindung.GetDate());
                    }
                }
                return datumLtzBuch.Datum;
            }
            set { datumLtzBuch = new ZephirDate(value); }
        }
        public Geschäftspartner Firma { get { return firma; } }
        /// <summary>
        /// A new Anschrift is built from AnschriftID on every access.
        /// </summary>
        public Anschrift Anschrift { get { return new Anschrift(AnschriftID); } }
        public bool Editiermodus { get { return rowVersionInfo.Editiermodus; } }

        public bool IsNew { get { return isNew; } set { isNew = value; } }
        public bool Modified { get { return modified; } }

        public decimal Gebühr { get { return gebühr; } set { gebühr = value; } }
        public int ID { get { return mahnVorschlagID; } }

        public string MahnStufenText
        {
            get
            {
                // Stored RTF is returned as plain text; other values pass through unchanged.
                if (RichTextConverter.IsRichText(mahnStufenText))
                {
                    return RichTextConverter.ConvertRtfToText(mahnStufenText);
                }
                return mahnStufenText;
            }
            set { mahnStufenText = value; }
        }
        public string MahnText { get { return mahnText; } set { mahnText = value; } }

        private DataRowLocker CreateRowVersionInfo()
        {
            // Locks on the same KundenID that Load reads by.
            return new DataRowLocker(user, "MahnVorschlag", "KundenID", firma.ID);
        }

        public void Delete()
        {
            dbConn.nonquery("DELETE FROM mahnvorschlag WHERE MVorschlagID=" + ID);
        }

        public void LeaveEditmode()
        {
            rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Reads the first row for the partner and overwrites every in-memory field with it; if no
        /// row is found it throws.
        /// </summary>
        private void Load()
        {

            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM mahnvorschlag " +
                "WHERE KundenID=" + firma.ID))
            {
                if (dr.Read() == false)
                {
                    throw new ApplicationException(Sprachtools.Translate("Der MahnVorschlag konnte nicht gefunden werden."));
                }

                this.mahnVorschlagID = dr.GetInt32("MVorschlagID");
                this.DatumLtzBuch = dr.GetDateTime("dateLtzBuch");
                this.DatumAktMahn = dr.GetDateTime("dateAktMahn");
                this.DatumZahlungsziel = dr.GetDateTime("dateZahlungsziel");
                this.BetragOPs = dr.GetDecimal("fpBetrag");
                this.ZinsenOPs = dr.GetDecimal("fpZinsen");
                this.Gebühr = dr.GetDecimal("fpGebuehr");
                // DBToInt is used for the two ID columns; the other columns are read with typed
                // getters.
                this.AnspID = DbConnection.DBToInt(dr["AnspID"]);
                this.AnschriftID = DbConnection.DBToInt(dr["AnschriftID"]);
                this.MahnStufe = dr.GetInt32("Mahnstufe");
                this.AnzahlOPs = dr.GetInt32("AnzahlOP");
                this.Firmenname = dr.GetString("aFirma");
                this.Mahnstatus = dr.GetBoolean("BMahnstatus");
                this.mahnText = dr.GetString("aText");
                this.Seitenumbruch = dr.GetBoolean("bSeitenumbruch");
            }
            // The lock object is created only once, so a reload from QueryEditmode keeps the
            // existing lock.
            if (rowVersionInfo == null)
                rowVersionInfo = CreateRowVersionInfo();
        }

        /// <summary>
        /// The query uses the firma field, not the parameter, so the field must already be
        /// assigned, as the constructor does. Only the first contact flagged bMahnung is taken.
        /// </summary>
        private int MahnAnsp(Geschäftspartner Firma)
        {
            object value = dbConn.getScalar("SELECT AnspID FROM ansprechpartner WHERE bMahnung>0 AND KundenID=" + firma.ID + " LIMIT 1");

            if (value != null)
            {
                return Convert.ToInt32(value);
            }
            else
            {
                return 0;
            }
        }



        /// <summary>
        /// Language is resolved from the address country plus the passed contact's language. Both
        /// texts are then fetched for that language, and SprachTextHolen reports through
        /// VerwendeStandard whether it fell back to a standard text.
        /// </summary>
        public void MahnTextSetzen(MahnStufe Aktstufe, bool Aktualisierung, bool VeralteteMahnstufe, Ansprechpartner Ansprechpartner)
        {
            string altMahnText = mahnText;
            string altMahnStufenText = mahnStufenText;
            // SprachID and both texts are cleared before the lookup; the old texts were kept above
            // so they can be restored.
            SprachID = 0;
            mahnStufenText = "";
            mahnText = "";
            SprachID = Sprache.SpracheSuchen(Anschrift.LandID, Ansprechpartner != null ? Ansprechpartner.SprachID : 0, Ansprechpartner != null ? Ansprechpartner.Sprachkürzeliso : String.Empty, null);

            bool VerwendeStandard = false;

            String tempSprachkürzelIso;

            // Texte holen (Vorhaltend oder Standard)
            mahnStufenText = Belege.SprachTextHolen(Aktstufe.MahnstufenText, SprachID, this.Ansprechpartner != null ? this.Ansprechpartner.Sprachkürzeliso : String.Empty, this.Ansprechpartner != null ? this.Ansprechpartner.Sprachkürzelcsv : String.Empty, out VerwendeStandard);
            mahnText = Belege.SprachTextHolen(Aktstufe.MahnText, SprachID, this.Ansprechpartner != null ? this.Ansprechpartner.Sprachkürzeliso : String.Empty, this.Ansprechpartner != null ? this.Ansprechpartner.Sprachkürzelcsv : String.Empty, out VerwendeStandard);

            // Sprachkuerzeliso holen
            tempSprachkürzelIso = dbConn.gettext("SELECT ISO639_2B FROM sprache WHERE glSprachID =" + SprachID);
            // Uses the ISO 639-2B code of the chosen language, or the current user's CSV code when
            // the language has none.
            if (!String.IsNullOrEmpty(tempSprachkürzelIso))
                Sprachkürzelcsv = tempSprachkürzelIso;
            else
                Sprachkürzelcsv = User.Current.Sprache.CSVkürzel;


            // Only a change in the main text counts here; a changed level text alone does not
            // trigger anything. An outdated level updates without asking, otherwise the user is
            // asked, and answering No restores both old texts.
            if (Aktualisierung && altMahnText != mahnText)
            {
                if (VeralteteMahnstufe)
                {
                    update = true;
                }
                else if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde ein Mahnvorschlag gefunden mit veraltetem Mahntext.\r\nMöchten Sie den Mahnvorschlag aktualisieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    update = true;
                }
                else
                {
                    mahnText = altMahnText;
                    mahnStufenText = altMahnStufenText;
                }
            }
        }

        /// <summary>
        /// List must be SQL returning the columns Anzahl, Stufe, Zinsen, Restbetrag and WaehrungID,
        /// and only its first row is read. With no row, the count and amounts become 0, the
        /// currency falls back to the client's, and MaxMahnStufeOPs keeps its previous value.
        /// </summary>
        public void MahnungDaten(string List, bool Aktualisierung)
        {
            try
            {
                update = false;
                int aAnzahl = 0;
                decimal zinsen;
                zinsen = 0;
                decimal restbetrag;
                restbetrag = 0;
                int mahnstufe = MahnStufe;
                bool mahnstatus;
                decimal gebuehr;
                int waehrungid = Mandant.Current.WährungID;
                using (IDataReaderEx dr = dbConn.getResultReaderEx(List))
                {
                    if (dr.Read())
                    {
                        aAnzahl = dr.GetInt32("Anzahl");
                        MaxMahnStufeOPs = dr.GetInt32("Stufe");
                        zinsen = FMath.Round(dr.GetDecimal("Zinsen"));
                        restbetrag = FMath.Round(dr.GetDecimal("Restbetrag"));
                        waehrungid = dr.GetInt32("WaehrungID");
                    }
                }
                // With Aktualisierung set, each difference from the stored values marks the
                // proposal for saving.
                if (Aktualisierung)
                {
                    if (AnzahlOPs != aAnzahl || ZinsenOPs != zinsen || BetragOPs != restbetrag)
                    {
                        update = true;
                    }
                }
                AnzahlOPs = aAnzahl;
                ZinsenOPs = zinsen;
                BetragOPs = restbetrag;
                WährungID = waehrungid;
                String listMVS = new OffenePostenTable().bMahnVorschlag.ColumnName;
                // If the query filters with the open-item proposal flag column C written as "C =
                // 0", the substring of C's length plus 4 characters reads "C=0" once spaces are
                // removed. In that case the level is not raised; otherwise the step is 1.
                int mvspos = List.IndexOf(listMVS, StringComparison.OrdinalIgnoreCase);
                int mvsMahnstep = 1;
                if (mvspos > -1 && List.Substring(mvspos, Math.Min(listMVS.Length + 4, List.Length - mvspos)).Replace(" ", "").StartsWith(listMVS + "=0", StringComparison.OrdinalIgnoreCase))
                {
                    mvsMahnstep = 0;
                }
                mahnstatus = AnzahlOPs > 0;
                if (Aktualisierung && mahnstatus != Mahnstatus)
                { update = true; }
                Mahnstatus = mahnstatus;

                // Example: highest item level 2 with step 1 creates MahnStufe 3; with no open
                // items, level 0 is used.
                mahnstufe = AnzahlOPs > 0 ? MaxMahnStufeOPs + mvsMahnstep : 0;
                aktMahnStufe = new MahnStufe(user, mahnstufe);
                if (WährungID != Mandant.Current.WährungID)
                {
                    Währung währung = Währung.GetByID(WährungID);
                    // A foreign currency fee is the level fee times the exchange rate, rounded to
                    // 2 places: a fee of 5.00 at rate 1.1 gives 5.50. With no open items the fee
                    // is 0.
                    gebuehr = AnzahlOPs > 0 ? FMath.Round(aktMahnStufe.Gebühr * währung.FremdwährungsKurs, 2) : 0;
                }
                else
                    gebuehr = AnzahlOPs > 0 ? aktMahnStufe.Gebühr : 0;

                if (Aktualisierung && gebuehr != Gebühr)
                { update = true; }
                Gebühr = gebuehr;

                // Example: MahnStufeNr 3 is stored as 2, and Nr 0 stays 0.
                mahnstufe = aktMahnStufe.MahnStufeNr == 0 ? 0 : aktMahnStufe.MahnStufeNr - 1;
                if (Aktualisierung && mahnstufe != MahnStufe)
                { update = true; }
                MahnStufe = mahnstufe;

                bool VeralteteMahnstufe = (Aktualisierung && (aktMahnStufe.MahnStufeNr == 0 ? aktMahnStufe.MahnStufeNr + 1 : aktMahnStufe.MahnStufeNr) != this.MahnStufe);
                this.MahnTextSetzen(aktMahnStufe, Aktualisierung, VeralteteMahnstufe, this.Ansprechpartner);
                // Saving needs the edit lock; the lock is taken without reloading the row, so the
                // refreshed values are kept.
                if (update)
                {
                    try
                    {
                        rowVersionInfo.QueryEditmode();
                    }
                    catch (EditmodeFailedException fe)
                    {
                        // A lock held by another user becomes an ApplicationException that names
                        // that user.
                        throw new ApplicationException(Sprachtools.Translate("Der Vorschlag kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird.", fe.User.VollName));
                    }
                    Save();
                    // The lock is released right after saving, so a refresh leaves no edit mode
                    // behind.
                    LeaveEditmode();
                }
                // Reset so a later refresh starts from a clean flag.
                update = false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Versetzt Mahnvorschlag in den Editiermodus und führt gegebenenfalls ein Reload durch.
        /// </summary>
        /// <returns>Editmode wurde von diesem Datensatz gesetzt.</returns>
        public bool QueryEditmode()
        {
            try
            {
                // The row is reloaded only when this call set the lock, so in-memory values then
                // match the stored row.
                if (rowVersionInfo.QueryEditmode())
                {
                    Load();
                    return true;
                }
            }
            catch (EditmodeFailedException fe)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Vorschlag kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird.", fe.User.VollName));
            }
            return false;
        }

        public void Discard() // rewind all changes
        {
            // A new proposal is deleted from the database. Otherwise only the modified flag is
            // cleared, and the in-memory field values are not restored.
            if (this.isNew)
            {
                this.modified = false;
                this.Delete();
            }
            modified = false;
        }

        // save to db
        public void Save()
        {
            // Writes every field back by MVorschlagId. Reading DatumLtzBuch here may run its
            // booking query if the value was never set.
            this.dbConn.UpdateValues("mahnvorschlag", "MVorschlagId=" + mahnVorschlagID,
                new Parameter("dateAktMahn", DatumAktMahn),
                new Parameter("dateZahlungsziel", DatumZahlungsziel),
                new Parameter("AnspID", ansp),
                new Parameter("AnschriftID", AnschriftID),
                new Parameter("aFirma", Firmenname),
                new Parameter("dateLtzBuch", DatumLtzBuch),
                new Parameter("Mahnstufe", MahnStufe),
                new Parameter("fpBetrag", BetragOPs),
                new Parameter("fpZinsen", ZinsenOPs),
                new Parameter("AnzahlOP", AnzahlOPs),
                new Parameter("fpGebuehr", Gebühr),
                new Parameter("BMahnstatus", Mahnstatus),
                new Parameter("aText", mahnText),
                new Parameter("bSeitenumbruch", Seitenumbruch));
            // Called only after the update statement has run.
            this.rowVersionInfo.Modify();
            modified = false;
        }

        public void SetModified()
        {
            modified = true;
        }

        public static void DeleteAll(DbConnection DBConn)
        {
            // Removes the proposals of all partners, not just one.
            DBConn.nonquery("TRUNCATE mahnvorschlag");
        }

        /// <summary>
        /// Any exception rolls back the whole transaction and is rethrown, so either all open items
        /// are updated or none.
        /// </summary>
        public static void UpdateOP(User User, GeschäftspartnerTyp Typ)
        {
            try
            {
                FiBuParameter fiBuPara = FiBuParameter.GetFibuParameter(User);
                DateTime jetzt = User.Datenbankverbindung.GetDate();
                bool mahnen = true;
                bool mahnVorschlag = true;
                bool stunden = false;
                decimal zinsen = 0;
                // Limits the query to open items of partners with the given type, eStatus other
                // than 0, and bZVSammel = 0.
                string sql =
                    "SELECT OPID,op.MahnStufe,bMahnstatus,bMahnVorschlag,fpRestbetragHaben,fpRestbetragSoll,dateFaelligOhneSK,bStunden,fpZinsen,bMahnsperre,op.dateLtzMahn,dateNeuFaellig,MahnRhythmus,Kulanztage1,Kulanztage2,Kulanztage3,eTyp,eOPTyp,op.eZahlungsart FROM offene_posten op JOIN kunden k ON k.KundenID=op.KundenID WHERE k.eTyp=" + Typ.ID +
                    " AND op.eStatus<>" + 0 +
                    " AND bZVSammel=0";
                int tageUeberfaellig = 0;
                User.Datenbankverbindung.BeginTransaction_OBSOLETE();

                ZephirDataTable dt = new ZephirDataTable(User.Datenbankverbindung, sql);


                dt.First();
                while (!dt.EOF)
                {
                    // Every flag is reset per item so values don't carry over from the previous
                    // row.
                    zinsen = 0;
                    mahnen = true;
                    stunden = false;
                    mahnVorschlag = true;
                    DateTime promFällig = dt.GetDateTime("dateFaelligOhneSK").Date;
                    DateTime schuldnerverzug = promFällig.AddDays(1);
                    // Default starts the day after the due date before discount. Example: due date
                    // D and now D+10 at midday gives default D+1 and 9 days, since Days truncates
                    // the time part.
                    tageUeberfaellig = jetzt.Subtract(schuldnerverzug).Days;
                    // A deferral applies only while a new due date exists, is not past, and
                    // bStunden is set. Such items are not dunned.
                    if (dt.GetZephirDate("dateNeuFaellig") != null && dt.GetZephirDate("dateNeuFaellig") >= jetzt && dt.GetBoolean("bStunden"))
                    {
                        mahnen = false;
                        stunden = true;
                    }
                    else
                    {
                        stunden = false;
                    }

                    // Blocked items, and customers paying by direct debit, are not dunned, yet
                    // their level is still computed below.
                    if (dt.GetBoolean("bMahnsperre") || (GeschäftspartnerTyp.GetByID(dt.GetInt32("eTyp")) == GeschäftspartnerTyp.Kunde && ZahlungsArt.GetByID(dt.GetInt32("eZahlungsart")) == ZahlungsArt.Lastschrift))
                    {
                        mahnen = false;
                    }

                    MahnStufe mahnStufe = null;
                    ZephirDate ltzMahn = dt.GetZephirDate("dateLtzMahn");
                    // Item grace days override the FiBu parameter for the level; a value of 0
                    // means using the parameter.
                    int kulanztage = dt.GetInt32("Kulanztage1") == 0 ? fiBuPara.MahnStufe1.Kulanztage : dt.GetInt32("Kulanztage1");
                    {
                        DateTime DatumAufSchuldnerVerzug = schuldnerverzug.AddDays(kulanztage);
                        // Example: due date D with 7 grace days makes the item eligible from D+8;
                        // before that no proposal is made and level 0 is used.
                        if (jetzt >= DatumAufSchuldnerVerzug)
                        {
                            switch (dt.GetInt32("MahnStufe"))
                            {
                                case 0:
                                    // At level 0, an item without a previous dunning date gets no
                                    // proposal.
                                    if (ltzMahn == null)
                                    {
                                        mahnVorschlag = false;
                                    }
                                    break;
                                case 1:
                                    kulanztage = dt.GetInt32("Kulanztage2") == 0 ? fiBuPara.MahnStufe2.Kulanztage : dt.GetInt32("Kulanztage2");
                                    if (ltzMahn == null)
                                    {
                                        ltzMahn = new ZephirDate(schuldnerverzug);
                                    }
                                    // Example: last dunning on day L with 10 grace days proposes
                                    // the next level from L+11. Without a previous dunning, the
                                    // default start stands in for L.
                                    mahnVorschlag = (jetzt >= ltzMahn.Datum.AddDays(kulanztage + 1));
                                    break;
                                case 2:
                                    kulanztage = dt.GetInt32("Kulanztage3") == 0 ? fiBuPara.MahnStufe3.Kulanztage : dt.GetInt32("Kulanztage3");
                                    if (ltzMahn == null)
                                    {
                                        ltzMahn = new ZephirDate(schuldnerverzug);
                                    }
                                    mahnVorschlag = (jetzt >= ltzMahn.Datum.AddDays(kulanztage + 1));
                                    break;
                                // From level 3 on, the dunning interval takes the place of the
                                // grace days.
                                default:
                                    kulanztage = dt.GetInt32("MahnRhythmus") == 0 ? fiBuPara.MahnRhythmus : dt.GetInt32("MahnRhythmus");
                                    if (ltzMahn == null)
                                    {
                                        ltzMahn = new ZephirDate(schuldnerverzug);
                                    }
                                    mahnVorschlag = (jetzt >= ltzMahn.Datum.AddDays(kulanztage + 1));
                                    break;
                            }
                            // A proposed item moves to the next level; otherwise it keeps its
                            // current level for the interest rate.
                            mahnStufe = new MahnStufe(User, dt.GetInt32("MahnStufe") + (mahnVorschlag ? 1 : 0));
                        }
                        else
                        {
                            mahnVorschlag = false;
                            mahnStufe = new MahnStufe(User, 0);
                        }
                    }

                    if (mahnen && mahnStufe.Zinssatz != 0)
                    {
                        // Interest uses a 360-day year: a balance of 1000 at 5 percent and 36 days
                        // overdue gives 1000 × 5 / 100 / 360 × 36 = 5.00.
                        zinsen = FMath.Round((dt.GetDecimal("fpRestbetragSoll") - dt.GetDecimal("fpRestbetragHaben")) * mahnStufe.Zinssatz / 100 / 360 * tageUeberfaellig);
                    }

                    // Each item is locked, written, saved and released on its own. Any exception
                    // for an item is swallowed, that item keeps its old values, and the loop
                    // continues.
                    OffenePosten op = new OffenePosten(User, dt.GetInt32("OPID"));
                    try
                    {
                        op.QueryEditmode();
                        op.MahnVorschlag = mahnVorschlag;
                        op.Stunden = stunden;
                        op.Mahnen = mahnen;
                        op.Zinsen = zinsen;
                        op.Save();
                        op.LeaveEditmode();
                    }
                    catch
                    {
                    }
                    dt.Next();
                }
                // All item updates are committed together only after the loop finishes.
                User.Datenbankverbindung.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                User.Datenbankverbindung.Rollback_OBSOLETE();
                throw e;
            }
        }
    }
}
