/*
 * Represents one contact person, a row of table ansprechpartner that belongs to a business
 * partner. The record is loaded with one joined query, edited in memory, and written back in a
 * transaction together with its address and image. Creating one for a partner inserts the row at
 * once, copies the partner's company names, and copies default settings from the contact of the
 * standard customer or supplier partner. The VDA code is kept split into plant and unloading point
 * and is recombined on every save. Before that save, the same code is cleared on other contacts in
 * the partner's master group, and the partner's history logs each addition, change and deletion.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using FiBuModul.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
    /// <summary>
    /// Implements the record, database-row and person interfaces. The isnew, deleted and modified
    /// flags track the record's state, and only the methods of this class change them.
    /// </summary>
    public class Ansprechpartner: IDatensatz, IDatabaseRow, IPerson
    {
        #region #### private #####

        #region Felder

        /// <summary>
        /// Running number scoped to the owning partner. The partner constructor creates a new one,
        /// and Reload rebuilds it from the stored string.
        /// </summary>
        public LaufendeNummer Nummer;
        public ZephirDate Geburtstag;

        /// <summary>
        /// Taken from the current user in every constructor. All instance queries use it, while the
        /// static methods use DbConnection.Current instead.
        /// </summary>
        private readonly DbConnection dbConn;
        private User user;
        /// <summary>
        /// True only after the partner constructor has inserted a fresh row. Save clears it, and
        /// Delete and Discard test it.
        /// </summary>
        private bool isnew;
        private bool deleted;
        /// <summary>
        /// Set only through SetModified. Save, Delete and Discard reset it.
        /// </summary>
        private bool modified;
        private string fax = "";
        private string handy = "";
        /// <summary>
        /// Bit field stored in column bGutschrift: 0x1 holds Gutschrift and 0x2 holds Beistellung.
        /// Clearing masks out one bit only, so other bits are kept. For example, 3 &amp; 0xFE gives
        /// 2.
        /// </summary>
        private byte anschriftzuordnung;
        private int anschriftID;
        private int anspid;
        /// <summary>
        /// IDs of the two standard partners, compared in IsDefaultGeschäftspartner. The same
        /// numbers 1 and 2 pick the template contact in the partner constructor.
        /// </summary>
        private const int DefaultKundenID = 1;
        private const int DefaultLieferantID = 2;
        private int kundenid;
        /// <summary>
        /// Both 0 and -1 are read back as 0 through SprachID.
        /// </summary>
        private int sprachid;
        /// <summary>
        /// Empty means the user's language is used. The getter of Sprachkürzelcsv stores that
        /// fallback here on first read.
        /// </summary>
        private string sprachkürzelcsv = "";
        private string telefon = "";

        /// <summary>
        /// Salutation bound to the user's IsoCode. Anrede reads and writes only through this
        /// object, so it must be assigned in every constructor path that reads Anrede.
        /// </summary>
        private ZJson jsonAnrede;

        /// <summary>
        /// Plant (at most 3 chars) and unloading point (at most 5 chars) form the 8-char VDA code.
        /// The public setters and the private vdaCode setter both maintain these limits.
        /// </summary>
        private string vdaAbladestelle = "";
        private string vdaWerk = "";
        private string vdaZusatzdaten = "";

        #endregion

        private Kontaktdaten kontaktdaten;

        private Geschäftspartner firma;
        /// <summary>
        /// Not created by the parameterless constructor. Save guards it with ?. for that reason.
        /// </summary>
        private AnsprechpartnerImage image;

        private KategorieListe kategorienListe;

        private Anschrift anschrift;

        #region VDA

        /// <summary>
        /// The combined VDA code is the plant code padded to exactly 3 characters, followed by at
        /// most 5 characters of the unloading point. For example, plant "AB" with unloading point
        /// "12345" gives "AB 12345". Both parts empty give an empty string after the final TrimEnd,
        /// which keeps the leading padding of an empty plant code ("   12").
        /// </summary>
        private string vdaCode
        {
            // Trims both stored parts as a side effect before building the code.
            get
            {
                vdaWerk = vdaWerk.Trim();
                vdaAbladestelle = vdaAbladestelle.Trim();
                string CodeX = "";
                // The plant is padded with spaces to exactly three positions, so the unloading
                // point always starts at index 3.
                for (int i = 0; i < 3; i++)
                {
                    CodeX += (vdaWerk.Length > i ? vdaWerk[i] : ' ').ToString();
                }
                for (int i = 0; i < 5 && i < vdaAbladestelle.Length; i++)
                {
                    CodeX += vdaAbladestelle[i].ToString();
                }
                return CodeX.TrimEnd();
            }
            // Splits a stored code: indexes 0–2 go to the plant, 3–7 go to the unloading point,
            // and anything after that is dropped. For example, "AB 12345X" gives plant "AB" and
            // unloading point "12345". Null leaves both parts empty.
            set
            {
                vdaAbladestelle = "";
                vdaWerk = "";
                if (value != null)
                {
                    for (int i = 0; i < 3 && i < value.Length; i++)
                        vdaWerk += value[i];
                    for (int i = 3; i < 8 && i < value.Length; i++)
                        vdaAbladestelle += value[i];
                }
                vdaWerk = vdaWerk.Trim();
                vdaAbladestelle = vdaAbladestelle.Trim();
            }
        }
        /// <summary>
        /// Clears this code on every other contact whose partner shares a master group with this
        /// partner in vdamasterkunde. This contact is excluded by anspID. If the partner belongs to
        /// no master group, the subquery is empty and nothing is cleared.
        /// </summary>
        private string vdaCodesLöschen => "UPDATE ansprechpartner SET aVDAcode='' WHERE aVDAcode='" + DbTools.Escape(vdaCode) + "' AND (NOT anspID=" + ID + ") AND kundenid IN (" + "SELECT k.kundeid FROM vdamasterkunde k JOIN vdamasterkunde m ON m.masterid IN (" +
                                                  "SELECT masterid FROM vdamasterkunde WHERE kundeid=" + kundenid + ") AND m.kundeid=k.kundeid)";

        #endregion

        #endregion

        #region #### constructors / destructors #### 

        #region Ctors

        /// <summary>
        /// Inserts a row immediately. anspid is still 0 when passed, and the call's result becomes
        /// the ID. No partner is set, kundenid stays 0 and isnew stays false.
        /// </summary>
        public Ansprechpartner()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;

            //CurrentID ermitteln und setzen
            anspid = dbConn.InsertValues_ID("ansprechpartner",
                                            new Parameter("AnspID", anspid));

            jsonAnrede = new ZJson(user.IsoCode);
        }

        /// <summary>
        /// The standard-partner check runs before any database work, so a refused request leaves no
        /// row behind. After that, the row is inserted and the contact is added to the partner's
        /// list before the defaults are copied.
        /// </summary>
        public Ansprechpartner(Geschäftspartner Firma)
        {
            firma = Firma;
            if (IsDefaultGeschäftspartner())
            {
                throw new ApplicationException(Sprachtools.Translate("Für die {0} kann kein zusätzlicher Ansprechpartner angelegt werden.", firma.Typ.Standardbezeichnung));
            }

            user = User.Current;
            dbConn = user.Datenbankverbindung;
            isnew = true;

            //CurrentID ermitteln und setzen
            anspid = dbConn.NextAvailableID("ansprechpartner", "AnspID");

            // Starts with a copy of the partner's address, so the new contact initially shares
            // that address data.
            anschrift = new Anschrift(firma.Anschrift, true);

            // Die Firmenbezeichnung wird vom Geschäftspartner in den Ansprechpartner übertragen.
            FirmBez1 = firma.FirmBez1;
            FirmBez2 = firma.FirmBez2;
            FirmBez3 = firma.FirmBez3;

            kundenid = firma.ID;
            firma.Ansprechpartner.Add(this);

            // Numbering is filtered by KundenID, so each partner counts its own contacts.
            Nummer = new LaufendeNummer(dbConn, true, "Ansprechpartner", "nummer",
                "KundenID=" + firma.ID, false);

            // Only the key columns, number, notes and address ID are written here. Everything
            // assigned below stays in memory until Save, or is removed by Discard.
            dbConn.InsertValues("Ansprechpartner",
                new Parameter("Nummer", Nummer),
                new Parameter("aNotizen", Notizen),
                new Parameter("AnspID", anspid),
                new Parameter("KundenID", DbConnection.IntToDB(kundenid)),
                new Parameter("AnschriftID", Anschrift.ID));

            image = new AnsprechpartnerImage(ID);

            // Da die Firma noch nicht fertig geladen ist, kann nicht die Firma selbst abgefragt werden.
            // Stattdessen wird mit der ID der Firma direkt auf der Datenbank abgefragt.
            int isLieferant = firma.Typ == GeschäftspartnerTyp.Kunde ? 1 : 2;

            // Für das Anlegen des neuen Ansprechpartners werden die Standardwerte der Standardansprechpartners der Firma verwendet.
            var anspResult = dbConn.getScalar("SELECT AnspID FROM ansprechpartner WHERE KundenID=" + isLieferant, new Parameter[0]);
            int DefaultAnspID = Convert.ToInt32(anspResult);
            // Loaded without a partner. Its Firma resolves lazily from its own kundenid if needed.
            var Ansp = new Ansprechpartner(User.Current, DefaultAnspID);

            // Sprache
            SprachID = Ansp.SprachID;
            Sprache = Ansp.Sprache;
            Sprachkürzelcsv = Ansp.Sprachkürzelcsv;
            Sprachkürzeliso = Ansp.Sprachkürzeliso;

            // Anrede
            jsonAnrede = new ZJson(Ansp.Anrede, user.IsoCode);
            Briefanrede = Ansp.Briefanrede;
            Textanrede = Ansp.Textanrede;

            // Belegtyp
            Rechnung = Ansp.Rechnung;
            Auftrag = Ansp.Auftrag;
            Angebot = Ansp.Angebot;

            // Betreuer
            BetreuerID = Ansp.BetreuerID;

            FaxSperre = Ansp.FaxSperre;
            Funktion = Ansp.Funktion;
            Gutschrift = Ansp.Gutschrift;
            Beistellung = Ansp.Beistellung;
            Lieferschein = Ansp.Lieferschein;
            Mahnung = Ansp.Mahnung;
            MailSperre = Ansp.MailSperre;
            PerEmail = Ansp.PerEmail;
            PerFax = Ansp.PerFax;
            PostSperre = Ansp.PostSperre;
            Rueckgabe = Ansp.Rueckgabe;
            VersandInfo = Ansp.VersandInfo;
            // A new contact is never archived, whatever the template says.
            Archiviert = false;

            // Kategorien
            foreach (Kategorie item in Ansp.KategorienListe.Items)
            {
                KategorienListe.Add(item.ID);
            }

            Firma.History.LogPositionHinzugefügt("Ansprechpartner", VollName, true);
        }

        /// <summary>
        /// Loads an existing row. Firma may be null here, but Reload fills kundenid so the Firma
        /// getter can load the partner later.
        /// </summary>
        public Ansprechpartner(Geschäftspartner Firma, int LAnspID)
        {
            firma = Firma;
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            this.anspid = LAnspID;
            Reload();
        }

        /// <summary>
        /// The User argument is not used; construction is delegated with no partner.
        /// </summary>
        public Ansprechpartner(User User, int LAnspID) : this((Geschäftspartner)null, LAnspID) { }
        #endregion

        #endregion

        #region #### public #### 

        #region Properties

        public string Briefanrede { get; set; } = "";

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public Kontaktdaten Kontaktdaten => kontaktdaten ?? (kontaktdaten = new AnsprechpartnerKontaktdaten(this));
        /// <summary>
        /// Created on first access, keyed by this contact's ID in the assignment table
        /// ansprechpartnerkategorienzuordnung.
        /// </summary>
        public KategorieListe KategorienListe => kategorienListe ?? (kategorienListe = new KategorieListe(ID,
            "ansprechpartnerkategorienzuordnung",
            "AnspID", KategorieTyp.Kunden, null, true));

        public string EMail { get; set; } = "";

        public string FaxVorw { get; set; } = "";

        public string FirmBez1 { get; set; } = "";

        public string FirmBez2 { get; set; } = "";

        public string FirmBez3 { get; set; } = "";

        public string FrachtFPZ { get; set; } = "";

        public string FrachtHausNR { get; set; } = "";

        public string FrachtPLZ { get; set; } = "";

        public string FrachtStraße { get; set; } = "";

        public string Funktion { get; set; } = "";

        public string HandyVorw { get; set; } = "";
        /// <summary>
        /// Der Nachname des Ansprechpartners.
        /// </summary>
        public string Nachname { get; set; } = "";

        public string Notizen { get; set; } = "";

        public string Sprache { get; set; } = "";

        public string Sprachkürzeliso { get; set; } = "";

        public string Textanrede { get; set; } = "";

        public string Titel { get; set; } = "";

        public string Vorname { get; set; } = "";

        public string Vorw { get; set; } = "";

        public Anschrift Anschrift
        {
            // Loads the stored address when anschriftID is valid, otherwise creates a new one. The
            // setter does not change anschriftID; Save refreshes that ID after saving the address.
            get => anschrift ?? (anschrift = anschriftID.IsValidID() ? new Anschrift(anschriftID, null) : new Anschrift(true));
            set => anschrift = value;
        }

        public Geschäftspartner Firma
        {
            get
            {
                // Loads the partner on first access from kundenid. It stays null if kundenid is
                // not a valid ID.
                if (firma == null && kundenid.IsValidID())
                {
                    firma = Geschäftspartner.CreateGeschäftspartner(kundenid);
                }
                return firma;
            }
            set => firma = value;
        }

        public bool Angebot { get; set; }
        public bool Archiviert { get; set; }
        public bool Auftrag { get; set; }
        /// <summary>
        /// Soll der Ansprechpartner für die Zuordnung in der Kategorie Beistellung ausgewählt werden?
        /// </summary>
        public bool Beistellung
        {
            // Bit 0x2 of anschriftzuordnung, so it is stored in column bGutschrift together with
            // Gutschrift.
            get => (anschriftzuordnung & 0x2) > 0;
            set
            {
                if (value)
                    //set 
                    anschriftzuordnung |= 0x2;
                else
                    //clear
                    anschriftzuordnung &= 0xFD;
            }
        }

        /// <summary>
        /// Gibt an, ob der Datensatz gelöscht wurde
        /// </summary>
        public bool Deleted
        {
            get => deleted;
        }

        public bool EigeneAnschrift { get; set; }
        public bool FaxSperre { get; set; }
        /// <summary>
        /// Soll der Ansprechpartner für die Zuordnung in der Kategorie Gutschrift ausgewählt werden?
        /// </summary>
        public bool Gutschrift
        {
            // Bit 0x1 of anschriftzuordnung.
            get => (anschriftzuordnung & 0x1) > 0;
            set
            {
                if (value)
                    //set 
                    anschriftzuordnung |= 0x1;
                else
                    //clear
                    anschriftzuordnung &= 0xFE;
            }
        }

        /// <summary>
        /// Gibt an, ob der Datensatz noch nicht in der Datenbank gespeichert wurde
        /// </summary>
        public bool IsNew
        {
            get => isnew;
        }
        public bool Lieferschein { get; set; }
        public bool Mahnung { get; set; }
        public bool MailSperre { get; set; }

        /// <summary>
        /// Wird das Objekt verändert und nicht in die Datenbank zurückgeschrieben,
        /// wird diese Property auf true gesetzt.
        /// </summary>
        public bool Modified
        {
            get => modified;
        }

        public bool PerEmail { get; set; }
        public bool PerFax { get; set; }

        public bool Post { get; set; }
        public bool PostSperre { get; set; }
        public bool Rechnung { get; set; }
        public bool Rueckgabe { get; set; }
        public bool TitelAnzeigen { get; set; }
        public bool VersandInfo { get; set; }
        public byte[] ImageData
        {
            get => image.ImageData;
            set => image.ImageData = value;
        }

        public int AnredeID { get; set; }

        public int AnschriftID
        {
            get { return anschriftID; }
        }

        public int BetreuerID { get; set; }

        /// <summary>
        /// Die ID des Ansprechpartners.
        /// </summary>
        public int ID
        {
            get { return anspid; }
        }

        /// <summary>
        /// Die Datenbank-ID des Kunden bzw. Lieferanten.
        /// </summary>
        public int KundenID => kundenid;

        /// <summary>
        /// Die Sprach-ID der Sprache, die dieser Ansprechpartner spricht.
        /// Schreibweise in Datenbank: SprachID. Entspricht zurzeit immer glSprachID.
        /// </summary>
        public int SprachID
        {
            // Maps both 0 and -1 to 0, and returns other values unchanged.
            get => sprachid != -1 && sprachid != 0 ? sprachid : 0;
            set => sprachid = value;
        }

        public int TitelID { get; set; }

        public string Anrede
        {
            get { return jsonAnrede.GetString(); }
            set { jsonAnrede.SetString(value); }
        }

        public string Fax
        {
            get { return fax; }
            // Null becomes "". Leading spaces, dashes and slashes are stripped, then the value is
            // trimmed, so " -/0123 " becomes "0123". Handy and Telefon follow the same rule.
            set { fax = (value == null) ? "" : value.TrimStart(' ', '-', '/').Trim(); }
        }

        public string Firmenname
        {
            // Joins the non-empty company lines with single spaces. For example, "A", "" and "C"
            // give "A C".
            get { return (FirmBez1 + (String.IsNullOrEmpty(FirmBez2) ? "" : " " + FirmBez2) + (String.IsNullOrEmpty(FirmBez3) ? "" : " " + FirmBez3)).Trim(); }
        }

        public string Formatierte_Komplettanschrift => Anschrift.Formatierte_Komplettanschrift(FirmBez1, FirmBez2, FirmBez3, VollName);

        public string Handy
        {
            get { return handy; }
            set { handy = (value == null) ? "" : value.TrimStart(' ', '-', '/').Trim(); }
        }

        /// <summary>
        /// Die durch Kommata getrennten Sprachkürzel der Sprachen, die dieser Ansprechpartner spricht.
        /// Schreibweise in Datenbank: aSpracheCode
        /// </summary>
        public string Sprachkürzelcsv
        {
            // An empty value is replaced by the user's language CSV, and that replacement is
            // stored as a lasting side effect of reading.
            get => String.IsNullOrEmpty(sprachkürzelcsv) ? (sprachkürzelcsv = user.Sprache.CSVkürzel) : sprachkürzelcsv;
            set => sprachkürzelcsv = value;
        }

        public string Telefon
        {
            get { return telefon; }
            set { telefon = (value == null) ? "" : value.TrimStart(' ', '-', '/').Trim(); }
        }

        #region VDA

        public string VDAas
        {
            get { return vdaAbladestelle; }
            set
            {
                if (value == null)
                {
                    vdaAbladestelle = "";
                    return;
                }
                // Line breaks and tabs are removed, the value is trimmed, and it is cut to 5
                // characters. For example, "12345678" becomes "12345".
                vdaAbladestelle = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
                if (vdaAbladestelle.Length > 5)
                {
                    vdaAbladestelle = vdaAbladestelle.Substring(0, 5);
                }
            }
        }

        public string VDAwk
        {
            get { return vdaWerk; }
            set
            {
                if (value == null)
                {
                    vdaWerk = "";
                    return;
                }
                // Same cleaning as VDAas, cut to 3 characters.
                vdaWerk = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
                if (vdaWerk.Length > 3)
                {
                    vdaWerk = vdaWerk.Substring(0, 3);
                }
            }
        }

        public string VDAzusatzdaten
        {
            get => vdaZusatzdaten ?? "";
            set => vdaZusatzdaten = value ?? "";
        }

        #endregion

        /// <summary>
        /// Built on every read from the current salutation, names and title flag.
        /// </summary>
        public string VollName => GetVollName(Anrede, Vorname, Nachname, Titel, TitelAnzeigen);

        #endregion

        #region Methoden

        /// <summary>
        /// Prüft, ob für den Ansprechpartner aktuell noch Aufträge offen sind.
        /// </summary>
        /// <returns>Anzahl der Aufträge</returns>
        public int AnzahlOffenerAufträgePrüfen()
        {
            // This counts customer orders of this partner that have no invoice received and whose
            // RechnungAnsprechID is this contact person.
            var result = dbConn.getSingleColumn_Int32(String.Format("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegTyp={0}",
                (int)BelegTyp.Auftrag) +
                String.Format(" AND bRechnungerhalten=0 AND RechnungAnsprechID={0} AND GeschaeftspartnerID={1}",
                this.ID, this.Firma.ID));

            if (result == null || result.Count <= 0)
                return 0;
            return Convert.ToInt32(result[0]);
        }

        /// <summary>
        /// Löscht einen Ansprechpartner aus der Datenbank.
        /// </summary>
        public void Delete()
        {
            // Does nothing unless the partner is in edit mode or the record is new. Calling the
            // Firma getter here also loads firma before IsDefaultGeschäftspartner reads the field.
            if (!Firma.Editiermodus && !isnew)
                return;
            if (IsDefaultGeschäftspartner())
            {
                throw new ApplicationException(Sprachtools.Translate("Der Ansprechpartner der {0} darf nicht gelöscht werden.", firma.Typ.Standardbezeichnung));
            }
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM ansprechpartner WHERE AnspID=" + ID);
                try
                {
                    // A constraint error while deleting the address is swallowed, so the contact
                    // row is still deleted even when its address cannot be.
                    Anschrift.Delete();
                }
                catch (ZephirConstraintException) { }
                // The contact is removed from the partner's list and the deletion is logged before
                // commit. deleted is then set and modified cleared.
                firma.Ansprechpartner.Remove(this);
                Firma.History.LogPositionGelöscht("Ansprechpartner", VollName, true);
                deleted = true;
                modified = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (ZephirConstraintException)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Der Ansprechpartner konnte nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// Prüft, ob der Geschäftspartner ein Standard-Geschäftspartner ist, also eine der zwei Standard-Firmen.
        /// </summary>
        /// <returns>Standard-Partner</returns>
        private bool IsDefaultGeschäftspartner()
        {
            // Reads the field directly, so firma must already be set by the caller's path.
            return firma.ID == DefaultKundenID || firma.ID == DefaultLieferantID;
        }

        public void Discard()
        {
            //Wenn der Ansprechpartner neu erstellt wurde, muss er gelöscht werden
            if (isnew)
                Delete();

            modified = false;
        }

        /// <summary>
        /// Der Ansprechpartner wird aus der Datenbank geladen.
        /// </summary>
        public void Reload()
        {
            // The salutation and title tables are inner-joined, so a contact whose AnredeID or
            // TitelID has no matching row is reported as missing. The language table is
            // left-joined, which is why its columns are read null-safely.
            string LNummer;

            using (IDataReaderEx Reader =
                dbConn.getResultReaderEx("SELECT a.*, ti.bAnzeigen AS TIbAnzeigen, ti.aTitel AS TIaTitel, sp.aSprache AS SPaSprache, sp.csvDefaultCultureNames,sp.ISO639_2B," +
                "an.aAnrede AS ANaAnrede, an.aTextAnrede AS ANaTextAnrede, an.aBriefAnrede AS ANaBriefAnrede " +
                "FROM ansprechpartner a JOIN anrede an ON an.AnredeID=a.AnredeID AND a.AnspID=" + anspid + " " +
                "JOIN titel ti ON ti.TitelID=a.TitelID " +
                "LEFT JOIN sprache sp ON sp.glSprachID=a.SprachID"))
            {
                if (!Reader.Read())
                    throw new ApplicationException(Sprachtools.Translate("Ansprechpartner nicht in Datenbank vorhanden"));

                TitelAnzeigen = Reader.GetString("TIbAnzeigen") == "1";
                Titel = Reader.GetString("TIaTitel");
                Sprache = Reader.GetNullsafeString("SPaSprache");
                Sprachkürzelcsv = Reader.GetNullsafeString("csvDefaultCultureNames");
                Sprachkürzeliso = Reader.GetNullsafeString("ISO639_2B");

                // Anrede
                jsonAnrede = new ZJson(user.IsoCode, Reader.GetString("ANaAnrede"));
                Textanrede = Reader.GetString("ANaTextAnrede");
                Briefanrede = Reader.GetString("ANaBriefAnrede");

                Vorname = (String)Reader["aVName"];
                Nachname = (String)Reader["aName"];
                Geburtstag = Reader.GetZephirDate("dateGeburtstag");
                // Assigned through the public setters, so phone and fax values are normalized on
                // load as well.
                Handy = (String)Reader["aHandy"];
                HandyVorw = (String)Reader["aHandyVorw"];
                Vorw = (String)Reader["aVorw"];
                Telefon = (String)Reader["aTelefon"];
                FaxVorw = (String)Reader["aFaxVorw"];
                Fax = (String)Reader["aFax"];
                EMail = (String)Reader["aEmail"];
                Funktion = (String)Reader["aFunktion"];
                Notizen = (String)Reader["aNotizen"];
                FirmBez1 = (String)Reader["aFirmBez1"];
                FirmBez2 = (String)Reader["aFirmBez2"];
                FirmBez3 = (String)Reader["aFirmBez3"];
                // Goes through the private setter, which splits the stored code into plant and
                // unloading point.
                vdaCode = (String)Reader["aVDAcode"];
                VDAzusatzdaten = (String)Reader["aVDAzusatzdaten"];
                FrachtPLZ = Reader.GetString("aFrachtPLZ");
                FrachtFPZ = Reader.GetString("aFrachtFPZ");
                FrachtStraße = Reader.GetString("aFrachtStrasse");
                FrachtHausNR = Reader.GetString("aFrachtHausNr");
                SprachID = Reader.GetNullsafeInt("SprachID", 0);
                AnredeID = int.Parse(Reader["AnredeID"].ToString());
                TitelID = int.Parse(Reader["TitelID"].ToString());
                BetreuerID = Reader.GetNullsafeInt("PersID", 0);
                anschriftID = Reader.GetNullsafeInt("AnschriftID", 0);
                kundenid = Reader.GetNullsafeInt("kundenID", 0);
                LNummer = Reader.GetString("nummer");

                PostSperre = Reader.GetBoolean("bPostSperre");
                MailSperre = Reader.GetBoolean("bMailSperre");
                FaxSperre = Reader.GetBoolean("bFaxSperre");
                Angebot = Reader.GetBoolean("bAngebot");
                Auftrag = Reader.GetBoolean("bAuftrag");
                Rechnung = Reader.GetBoolean("bRechnung");
                Rueckgabe = Reader.GetBoolean("bRueckgabe");
                Lieferschein = Reader.GetBoolean("bLieferschein");
                // Read as a byte so both bits, Gutschrift and Beistellung, are loaded together.
                anschriftzuordnung = Reader.GetByte("bGutschrift");
                Post = Reader.GetBoolean("bPost");
                VersandInfo = Reader.GetBoolean("bVersandInfo");
                Mahnung = Reader.GetBoolean("bMahnung");
                PerFax = Reader.GetBoolean("bPerFax");
                PerEmail = Reader.GetBoolean("bPerEmail");
                Archiviert = Reader.GetBoolean("bArchiviert");
                EigeneAnschrift = Reader.GetBoolean("bEigeneAnschrift");
            }
            // Built after the reader is disposed, from the number string saved above.
            Nummer = new LaufendeNummer(LNummer);
            image = new AnsprechpartnerImage(ID);
        }

        /// <summary>
        /// Saves with a history entry in the partner's log.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="FirmaHistory">In die Geschäftspartnerhistory speichern.</param>
        private void Save(bool FirmaHistory)
        {
            // Because & does not short-circuit, the Firma getter runs, and may load the partner,
            // even when FirmaHistory is false. The history entry is written before the transaction
            // starts.
            if ((Firma != null) & FirmaHistory)
                Firma.History.LogPositionGeändert("Ansprechpartner", VollName, true);
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Other contacts' copies of this code are cleared before the row is updated, so
                // the code stays unique within the master group.
                if (vdaCode != "")
                    dbConn.nonquery(vdaCodesLöschen);

                dbConn.UpdateValues("ansprechpartner",
                            "AnspID=" + ID,
                            new Parameter("AnschriftID", Anschrift.ID),
                            new Parameter("AnredeID", DbConnection.IntToDB(AnredeID) == "NULL" ? 0 : DbConnection.IntToDB(AnredeID)),
                            new Parameter("TitelID", TitelID < 0 ? 0 : TitelID),
                            new Parameter("PersID", DbConnection.NullsafeInt(BetreuerID)),
                            new Parameter("aVName", Vorname),
                            new Parameter("aName", Nachname),
                            new Parameter("dateGeburtstag", Geburtstag),
                            new Parameter("aHandy", Handy),
                            new Parameter("aHandyVorw", HandyVorw),
                            new Parameter("aVorw", Vorw),
                            new Parameter("aTelefon", Telefon),
                            new Parameter("aFaxVorw", FaxVorw),
                            new Parameter("aFax", Fax),
                            new Parameter("aEmail", EMail),
                            new Parameter("aFunktion", Funktion),
                            new Parameter("aNotizen", Notizen),
                            new Parameter("aFirmBez1", FirmBez1),
                            new Parameter("aFirmBez2", FirmBez2),
                            new Parameter("aFirmBez3", FirmBez3),
                            new Parameter("SprachID", DbConnection.NullsafeInt(SprachID)),
                            new Parameter("bPostSperre", PostSperre),
                            new Parameter("bMailSperre", MailSperre),
                            new Parameter("bFaxSperre", FaxSperre),
                            new Parameter("bAngebot", Angebot),
                            new Parameter("bAuftrag", Auftrag),
                            new Parameter("bRechnung", Rechnung),
                            new Parameter("bRueckgabe", Rueckgabe),
                            new Parameter("bLieferschein", Lieferschein),
                            new Parameter("bGutschrift", anschriftzuordnung),
                            new Parameter("bVersandInfo", VersandInfo),
                            new Parameter("bMahnung", Mahnung),
                            new Parameter("bPerFax", PerFax),
                            new Parameter("bPerEmail", PerEmail),
                            new Parameter("bArchiviert", Archiviert),
                            new Parameter("nummer", Nummer),
                            new Parameter("bPost", Post),
                            new Parameter("bEigeneAnschrift", EigeneAnschrift),
                            new Parameter("aVDAcode", vdaCode),
                            new Parameter("aVDAzusatzdaten", VDAzusatzdaten));

                // The address is saved after the contact row, and anschriftID then takes the
                // address's current ID.
                Anschrift.Save();
                anschriftID = Anschrift.ID;

                image?.Save();

                modified = false;
                isnew = false;
                dbConn.Commit_OBSOLETE();

                // Runs after Commit, in its own transaction.
                SaveFrachtpostCodierung();
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Der Ansprechpartner konnte nicht gespeichert werden: {0}", e.Message), e);
            }
        }

        /// <summary>
        /// Writes only the code column. An empty code neither clears other contacts nor writes
        /// anything. Cutting to 8 characters goes through the setter, which re-splits the code.
        /// </summary>
        public void SaveCode()
        {
            if (vdaCode == null)
                vdaCode = "";
            else if (vdaCode.Length > 8)
                vdaCode = vdaCode.Substring(0, 8);

            if (vdaCode != "")
                dbConn.nonquery(vdaCodesLöschen);
            // Schreiben
            if (vdaCode != "")
            {
                dbConn.nonquery("UPDATE ansprechpartner SET aVDAcode='" +
                    DatabaseLibrary.DbTools.Escape(vdaCode) +
                         "' WHERE (anspID=" + ID + ")");
            }
        }

        /// <summary>
        /// Sets the code through the splitting setter, cut to 8 characters, then performs a full
        /// Save without a history entry.
        /// </summary>
        public void SaveCode(string VDACode)
        {
            if (VDACode == null)
                vdaCode = "";
            else
                if (VDACode.Length > 8)
                vdaCode = VDACode.Substring(0, 8);
            else
                vdaCode = VDACode;

            Save(false);
        }

        /// <summary>
        /// Null freight fields are stored as empty strings.
        /// </summary>
        public void SaveFrachtpostCodierung()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.UpdateValues("ansprechpartner",
                            "AnspID=" + ID,
                            new Parameter("aFrachtPLZ", FrachtPLZ ?? ""),
                            new Parameter("aFrachtFPZ", FrachtFPZ ?? ""),
                            new Parameter("aFrachtStrasse", FrachtStraße ?? ""),
                            new Parameter("aFrachtHausNr", FrachtHausNR ?? ""));
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Die Daten für die Frachtpostcodierung konnten nicht gespeichert werden: {0}", e.Message), e);
            }
        }

        /// <summary>
        /// Several document types share one flag. For example, Bestellung and AB_Fertigungsauftrag
        /// use Auftrag, and both invoice kinds plus Rechnungskorrektur use Rechnung. Unknown maps
        /// to Rueckgabe, and any type not listed returns false.
        /// </summary>
        public bool IsAnsprechpartnerFürBelegtyp(BelegTyp belegTyp)
        {
            switch (belegTyp)
            {
                case BelegTyp.Angebot:
                    return Angebot;

                case BelegTyp.Auftrag:
                    return Auftrag;

                case BelegTyp.AB_Fertigungsauftrag:
                    return Auftrag;

                case BelegTyp.Bestellung:
                    return Auftrag;

                case BelegTyp.Lieferschein:
                    return Lieferschein;

                case BelegTyp.Ausgangsrechnung:
                    return Rechnung;

                case BelegTyp.Eingangsrechnung:
                    return Rechnung;

                case BelegTyp.Rechnungskorrektur:
                    return Rechnung;

                case BelegTyp.Warenrücknahme:
                    return Rueckgabe;

                case BelegTyp.Beistelllieferschein:
                    return Beistellung;

                case BelegTyp.GutschriftVK:
                    return Gutschrift;

                case BelegTyp.Unknown:
                    return Rueckgabe;
            }
            return false;
        }

        /// <summary>
        /// Speichert die VDA-Zusatzdaten.
        /// </summary>
        public void SaveVDAzusatzdaten()
        {
            // Writes only this column, outside any transaction.
            dbConn.nonquery("UPDATE ansprechpartner SET aVDAzusatzdaten=" + DbTools.ValueToDBValue(VDAzusatzdaten) + " WHERE AnspID=" + ID);
        }

        public void SetModified()
        {
            modified = true;
        }

        public override string ToString()
        {
            return VollName;
        }

        #endregion

        #endregion

        #region #### public static #### 

        #region Methoden

        /// <summary>
        /// True when a row with this AnspID exists.
        /// </summary>
        public static bool ConfirmInDB(int ID)
        {
            using (DataReaderEx Reader = DbConnection.Current.getResultReaderEx("SELECT AnspID FROM ansprechpartner WHERE AnspID=" + ID))
            {
                return Reader.Read();
            }
        }

        /// <summary>
        /// Matches salutation, partner, title, first name and last name exactly. It returns the
        /// first hit loaded for the given partner, or null when nothing matches.
        /// </summary>
        public static Ansprechpartner Finde(string Vorname, string Nachname, Geschäftspartner Firma, int AnredeID, int TitelID)
        {
            string Query = "SELECT AnspID FROM ansprechpartner" +
                " WHERE AnredeID=" + AnredeID + " AND KundenID=" + Firma.ID + " AND TitelID=" + TitelID +
                " AND aVName=" + DbTools.ValueToDBValue(Vorname) + " AND aName=" + DbTools.ValueToDBValue(Nachname);

            using (IDataReaderEx Reader = DbConnection.Current.getResultReaderEx(Query))
            {
                if (Reader.Read())
                    return new Ansprechpartner(Firma, Reader.GetInt32("AnspID"));
            }
            return null;
        }

        /// <summary>
        /// Order is salutation, title (only when BAnzeigen is set), first name, then last name. For
        /// example, ("Herr", "Max", "Muster", "Dr.", true) gives "Herr Dr. Max Muster". Empty parts
        /// are skipped, and a trailing space is trimmed.
        /// </summary>
        public static string GetVollName(string Anrede, string Vorname, string Nachname, string Titel, bool BAnzeigen)
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder();
            if (!String.IsNullOrEmpty(Anrede))
                Builder.Append(Anrede).Append(' ');

            if (BAnzeigen && !String.IsNullOrEmpty(Titel))
                Builder.Append(Titel).Append(' ');

            if (!String.IsNullOrEmpty(Vorname))
                Builder.Append(Vorname).Append(' ');

            if (!String.IsNullOrEmpty(Nachname))
                Builder.Append(Nachname);

            return Builder.ToString().TrimEnd();
        }

        #endregion

        #endregion
    }
}
