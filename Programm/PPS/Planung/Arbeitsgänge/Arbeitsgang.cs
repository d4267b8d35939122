/*
 * Loads, edits, checks, copies and saves rows of the arbeitsgang table, together with their
 * Eigenleistung, Beistellungen and multilingual long text. The parameterless constructor inserts a
 * placeholder row right away to get an ID and takes the row lock. The id and number constructors
 * load a row and then set the change-history baselines, and QueryEditmode must succeed before such
 * a record can be saved. Setters update fields, mark the record modified and feed
 * PropertyHistoryEntry objects, which SystemHistoryString joins into a change text. Save writes
 * everything in one transaction. Costs are summed lazily from the Eigenleistung resources through
 * the Kostenobjekt getter.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;

using Kostenobjekt = PPS.Planung.Kostenobjekt;

namespace PPS.Planung.Arbeitsgänge
{
    /// <summary>
    /// Zusammenfassung für Arbeitsgang.
    /// </summary>
    [Serializable()]
    public class Arbeitsgang : ILockableDatensatz, ITechnologiePositionInterface, IPPSKostenobjekt
    {
        #region Constants

        #region Misc Constants

        /// <summary>
        /// Display words for the boolean properties. The setters and
        /// InitializeFilledPropertyHistory pass these strings to the history entries, so a change
        /// is reported as "freigeschaltet" or "gesperrt" and not as true or false.
        /// </summary>
        [NonSerialized]
        public const string STATUS_TRUE         = "freigeschaltet";
        [NonSerialized]
        public const string STATUS_FALSE        = "gesperrt";
        [NonSerialized]
        public const string FIXIERT_TRUE        = "ja";
        [NonSerialized]
        public const string FIXIERT_FALSE       = "nein";
        [NonSerialized]
        public const string CAN_TRUE            = "möglich";
        [NonSerialized]
        public const string CAN_FALSE           = "nicht möglich";
        /// <summary>
        /// Property labels that each PropertyHistoryEntry is created with; they name the changed
        /// property in the lines SystemHistoryString builds.
        /// </summary>
        [NonSerialized]
        public const string PROPERTYNAME_STATUS = "Freigeschaltet";
        [NonSerialized]
        public const string PROPERTYNAME_CANEIGEN       = "Eigenleistung möglich";
        [NonSerialized]
        public const string PROPERTYNAME_CANFREMD       = "Fremdleistung möglich";
        [NonSerialized]
        public const string PROPERTYNAME_CANSPLIT       = "Arbeitsgang teilbar";
        [NonSerialized]
        public const string PROPERTYNAME_BEZEICHNUNG    = "Bezeichnung";
        [NonSerialized]
        public const string PROPERTYNAME_BESCHREIBUNG   = "Beschreibung";
        [NonSerialized]
        public const string PROPERTYNAME_NUMMER = "Nummer";
        [NonSerialized]
        public const string PROPERTYNAME_ARBEITSGANGGRUPPE  = "Arbeitsganggruppe";
        [NonSerialized]
        public const string PROPERTYNAME_FOLGEARBEITSGANG   = "Folgearbeitsgang";
        [NonSerialized]
        public const string PROPERTYNAME_FOLGEARBEITSGANGFIX    = "Folgearbeitsgangmenge fixiert";
        [NonSerialized]
        public const string PROPERTYNAME_FOLGEARBEITSGANGMENGE  = "Folgearbeitsgangmenge";
        [NonSerialized]
        public const string PROPERTYNAME_EINHEITKATEGORIE   = "Kategorie";
        [NonSerialized]
        public const string PROPERTYNAME_UNTERTYP   = "Untertyp";
        /// <summary>
        /// SystemHistoryString returns this on its own, in place of per-property changes, while the
        /// record is still new.
        /// </summary>
        [NonSerialized]
        public const string ANGELEGT_MESSAGE    = "Arbeitsgang angelegt";
        [NonSerialized]
        public const string GEÄNDERT_MESSAGE    = "Arbeitsgang geändert";
        #endregion

        #region DB Constants

        /// <summary>
        /// Column names used by Load, Save and Delete. Several other columns, such as KopieNummer,
        /// fpFixeKosten or wert, appear only as literals in those methods.
        /// </summary>
        [NonSerialized]
        public const string TABLENAME   = "arbeitsgang";
        [NonSerialized]
        public const string EIGENLEISTUNGID = "EIGENLEISTUNGID";
        [NonSerialized]
        public const string ARBEITSGANGID    = "ARBEITSGANGID";
        [NonSerialized]
        public const string WERKBEREICHID    = "WERKBEREICHID";
        [NonSerialized]
        public const string UNTERTYPID       = "UNTERTYPID";
        [NonSerialized]
        public const string BEZEICHNUNG      = "ABEZEICHNUNG";
        [NonSerialized]
        public const string BESCHREIBUNG     = "ABESCHREIBUNG";
        [NonSerialized]
        public const string STATUS           = "BSTATUS";
        [NonSerialized]
        public const string TEILBAR          = "BTEILBAR";
        [NonSerialized]
        public const string EIGENLEISTBAR    = "BEIGENLEISTBAR";
        [NonSerialized]
        public const string FREMDLEISTBAR    = "BFREMD";
        /// <summary>
        /// Load reads this column as agversionhash and hands it to the DataRowLocker as the row's
        /// version value.
        /// </summary>
        [NonSerialized]
        public const string VERSIONHASH      = "VERSIONHASH";
        [NonSerialized]
        public const string ARBEITSGANGNUMMER = "AARBEITSGANGNUMMER";
        [NonSerialized]
        public const string ARBEITSGANGGRUPPEID = "ARBEITSGANGGRUPPEID";
        [NonSerialized]
        public const string EINHEITKATEGORIE    = "KATEGORIEID";
        [NonSerialized]
        public const string AGHASH              = "AGHASH";
        [NonSerialized]
        public const string EXT_HISTORY_TABLENAME   = "arbeitsganghistory";
        [NonSerialized]
        public const string EXT_HISTORY_REFID       = "ARBEITSGANGID";
        [NonSerialized]
        public const string ÜBERFÜHRUNGSFLAG     = "xUeberfuehrungsflag";
        /// <summary>
        /// This one column packs two flags: value 1 holds lbsBerechnen and value 2 holds
        /// lbsInPreisanfrage. Save writes the pair this way and Load splits it again.
        /// </summary>
        [NonSerialized]
        public const string LBSBERECHNEN         = "bberechnen";
        [NonSerialized]
        public const string RESTRIKTIVEBDE       = "bRestriktiveBDE";
        [NonSerialized]
        public const string REFERENZDATEN        = "aReferenzdaten";
        [NonSerialized]
        public const string FERTIGUNGSKONZEPT    = "eFertigungskonzept";
        #endregion

        #endregion

        #region Variabeln
        /// <summary>
        /// Fields marked [NonSerialized] are left out of the BinaryFormatter stream, so
        /// GetHashCodeAG fingerprints only the unmarked fields. The history entries below are
        /// created by InitializeEmptyPropertyHistory or InitializeFilledPropertyHistory and updated
        /// by the setters through ChangeProperty.
        /// </summary>
        [NonSerialized]
        private PropertyHistoryEntry statusHistory;
        [NonSerialized]
        private PropertyHistoryEntry canFremdHistory;
        [NonSerialized]
        private PropertyHistoryEntry canEigenHistory;
        [NonSerialized]
        private PropertyHistoryEntry canSplitHistory;
        [NonSerialized]
        private PropertyHistoryEntry fertigungskonzeptHistory;
        [NonSerialized]
        private PropertyHistoryEntry bezeichnungHistory;
        [NonSerialized]
        private PropertyHistoryEntry nummerHistory;
        [NonSerialized]
        private PropertyHistoryEntry beschreibungHistory;
        [NonSerialized]
        private PropertyHistoryEntry nachfolgerHistory;
        [NonSerialized]
        private PropertyHistoryEntry mengeHistory;
        [NonSerialized]
        private PropertyHistoryEntry mengeFixHistory;
        [NonSerialized]
        private PropertyHistoryEntry arbeitsganggruppeHistory;
        [NonSerialized]
        private PropertyHistoryEntry einheitKategorieHistory;
        [NonSerialized]
        private PropertyHistoryEntry kategorieHistory;
        /// <summary>
        /// isNew is true from the parameterless constructor until the first successful Save, and
        /// Load refuses to run while it is set. modified tracks this object's own fields only; the
        /// Modified property also folds in the Eigenleistung.
        /// </summary>
        [NonSerialized]
        private bool isNew;
        [NonSerialized]
        private bool modified;
        private int arbeitsgangId;
        private string bezeichnung;
        [NonSerialized]
        private string beschreibungRTF;
        [NonSerialized]
        private string agnummer;
        /// <summary>
        /// Taken from DbConnection.Current when the object is built; every transaction this
        /// instance opens runs on it.
        /// </summary>
        [NonSerialized]
        private DbConnection dbconn;
        /// <summary>
        /// initBase sets -1 to mean "not chosen", and Save rejects that value. The constructor and
        /// Load replace it with a real category id.
        /// </summary>
        [NonSerialized]
        private int einheitKategorie;
        private Eigenleistung eigen;
        /// <summary>
        /// 0 means there is no external-service article. The FremdleistungArtikel property keeps
        /// this id and the cached object in step, and Save writes 0 as a database null.
        /// </summary>
        private int fremdleistungArtikelID;
        [NonSerialized]
        private int werkbereichID;
        [NonSerialized]
        private int kategorieID;
        /// <summary>
        /// werkbereich, kategorie and fremdleistungArtikel are caches that the matching getters
        /// fill lazily from their ids.
        /// </summary>
        [NonSerialized]
        private PPS.Organisationseinheiten.Werkbereich werkbereich;
        [NonSerialized]
        private Kategorie kategorie;
        [NonSerialized]
        private WaWi.Artikel.Artikelstamm.Variante fremdleistungArtikel;
        [NonSerialized]
        private bool status;
        [NonSerialized]
        private bool restriktiveBDE;
        [NonSerialized]
        private string referenzDaten;

        private bool canFremd;
        private bool canEigen;
        private bool canSplit;
        /// <summary>
        /// Chooses the cost source in Kostenberechnung. It also decides whether the parameterless
        /// UpdateKostenEigenleistungRessourcen refreshes each resource's costs.
        /// </summary>
        private bool werteAusStamm;
        private WertEinheit bearbeitungsmenge;
        /// <summary>
        /// Holds the edit lock on this row. The constructor creates it for a new record and the
        /// first Load creates it otherwise, so it stays null when no row could be loaded.
        /// </summary>
        [NonSerialized]
        private DataRowLocker rowLocker;
        [NonSerialized]
        private Kostenobjekt kostenobjekt;
        /// <summary>
        /// Running-number generator created in initBase. Its number becomes agnummer, and Save
        /// consumes it only for a new master record.
        /// </summary>
        [NonSerialized]
        private LaufnummerAlpha lfdnr;
        /// <summary>
        /// 0 marks the master record of a number. Copies made by CopyForAuftrag share that number
        /// and take the next higher value from GetNextKopieNummer.
        /// </summary>
        [NonSerialized]
        private int kopieNummer;
        [NonSerialized]
        private string agHash;
        [NonSerialized]
        private MehrsprachenText langtext;
        [NonSerialized]
        private int langtextID;
        private decimal fixeKosten;
        private int überführungsFlag;
        /// <summary>
        /// Starts at Beliebig for new records; Load overwrites it from column eFixVariabel.
        /// </summary>
        [NonSerialized]
        private DurchführungenArt durchführungenArt = DurchführungenArt.Beliebig;
        /// <summary>
        /// null means the list has not been loaded or assigned yet. The Beistellungen getter then
        /// reads from the database, and BeistellungenSpeichern makes the list resident.
        /// </summary>
        private List<WaWi.Artikel.Artikelstamm.BeistellartikelObjekt> beistellartikel;
        /// <summary>
        /// Entries queued here are deleted by BeistellungenSpeichern during the next Save, after
        /// the remaining list has been saved.
        /// </summary>
        private List<WaWi.Artikel.Artikelstamm.BeistellartikelObjekt> zulöschendeBeistellungen;
        private decimal beistellwert;
        private bool lbsBerechnen;
        private bool lbsInPreisanfrage;
        [NonSerialized]
        private Enumerations.Fertigungskonzept fertigungskonzept = Enumerations.Fertigungskonzept.Restriktiv;

        public decimal FixeKosten
        {
            get { return fixeKosten; }
            set { fixeKosten = value; }
        }

        /// <summary>
        /// Recomputed by WertBeistellungenInitialize and stored by Save in column wert.
        /// </summary>
        public decimal Beistellwert
        {
            get { return beistellwert; }
            set { beistellwert = value; }
        }

        /// <summary>
        /// Saved in one column together with LBSinPreisanfrage, using the LBSBERECHNEN encoding.
        /// </summary>
        public bool LBSBerechnen
        {
            get { return lbsBerechnen; }
            set { lbsBerechnen = value; }
        }

        public bool LBSinPreisanfrage
        {
            get { return lbsInPreisanfrage; }
            set { lbsInPreisanfrage = value; }
        }

        /// <summary>
        /// Callers put removed Beistellungen here so that the next Save deletes them.
        /// </summary>
        public List<WaWi.Artikel.Artikelstamm.BeistellartikelObjekt> zuLöschendeBeistellungen
        {
            get { return zulöschendeBeistellungen; }
            set { zulöschendeBeistellungen = value; }
        }

        /// <summary>
        /// Separate bit values that are combined in ArbeitsgangNotValidException.Flags.
        /// ValidateArbeitsgang sets the KEINE... bits, and Save(bool) adds GESPEICHERT by
        /// incrementing Flags once it has saved.
        /// </summary>
        public const Int32 GESPEICHERT = 1;
        public const Int32 KEINETA = 2;
        public const Int32 KEINETS = 4;
        public const Int32 KEINETSMASCHINE = 8;
        public const Int32 KEINETAARBEITSKRAFT = 16;
        public const Int32 KEINETSARBEITSKRAFT = 32;
        public const Int32 KEINERESSOURCEN = 64;
        public const Int32 KEINEZEITEN = 128;
        /// <summary>
        /// Serialized, so it takes part in GetHashCodeAG. initBase and Load default it to zero in a
        /// fixed unit when no value is stored.
        /// </summary>
        private WertEinheit durchschnittDauer;

        public int Kopienummer
        {
            get { return kopieNummer; }
        }

        public WaWi.Artikel.Artikelstamm.Variante FremdleistungArtikel
        {
            // Loads the article once, on first access, when an id is set, and keeps it; with id 0
            // it returns null every time.
            get
            {
                if (fremdleistungArtikel == null && fremdleistungArtikelID != 0)
                {
                    fremdleistungArtikel = WaWi.Artikel.Artikelstamm.Variante.Load(this.fremdleistungArtikelID);
                }
                return fremdleistungArtikel;
            }
            // Keeps fremdleistungArtikelID in step, so assigning null sets the id to 0, which Save
            // writes as a database null.
            set
            {
                fremdleistungArtikel = value;
                this.fremdleistungArtikelID = fremdleistungArtikel == null ? 0 : fremdleistungArtikel.ID;
            }
        }

        public int WerkbereichID
        {
            get { return this.werkbereichID; }
            set { this.werkbereichID = value; }
        }

        public PPS.Organisationseinheiten.Werkbereich Werkbereich
        {
            // Returns null for id 0; otherwise it loads the Werkbereich once and caches it. The
            // setter replaces only the cached object and leaves werkbereichID, which is the value
            // Save writes, unchanged.
            get
            {
                if (this.werkbereichID == 0)
                {
                    return null;
                }
                return werkbereich ?? (werkbereich = PPS.Organisationseinheiten.Werkbereich.GetWerkbereich(this.werkbereichID));
            }
            set { this.werkbereich = value; }
        }

        public Kategorie Kategorie
        {
            // Prefers the cached object and otherwise builds one from kategorieID. With neither
            // set it returns null.
            get
            {
                if (kategorie != null)
                {
                    return kategorie;
                }
                if (kategorieID != 0)
                {
                    kategorie = new Kategorie(this.kategorieID);
                    return kategorie;
                }
                return null;
            }
            // Marks the record modified even when the same category is assigned again. A category
            // whose ID equals the Arbeitsgänge category type counts as no sub-type, just like
            // null: kategorieID becomes 0 and the history records an empty name.
            set
            {
                this.kategorie = value;
                modified = true;
                if (this.kategorie != null && this.kategorie.ID != (int) KategorieTyp.Arbeitsgänge)
                {
                    this.kategorieID = this.kategorie.ID;
                    this.kategorieHistory.ChangeProperty(this.kategorie.Bezeichnung);
                }
                else
                {
                    this.kategorieID = 0;
                    this.kategorieHistory.ChangeProperty("");
                }
            }
        }

        public bool RestriktiveBDE
        {
            get { return restriktiveBDE; }
            set { restriktiveBDE = value; }
        }

        /// <summary>
        /// Never returns null. It loads by langtextID when one is set, otherwise it creates a new
        /// text object and keeps it, so the next Save saves and links that object.
        /// </summary>
        public MehrsprachenText Langtext
        {
            get
            {
                if (langtext == null && langtextID != 0)
                {
                    langtext = new MehrsprachenText(langtextID);
                }
                if (langtext == null)
                {
                    langtext = new MehrsprachenText(true);
                }

                return langtext;
            }
        }

        /// <summary>
        /// Maps null to an empty string, so Save always writes a non-null value.
        /// </summary>
        public string Referenzdaten
        {
            get
            {
                return referenzDaten == null ? string.Empty : referenzDaten;
            }
            set
            {
                referenzDaten = value;
            }
        }

        /// <summary>
        /// Bearbeitungsmenge
        /// </summary>
        public WertEinheit Bearbeitungsmenge
        {
            get
            {
                return bearbeitungsmenge;
            }
            // Also moves the unit of the Eigenleistung's fixed scrap quantity to the new unit.
            // Reading Eigenleistung creates it if needed, and value.AktEinheit is read only when a
            // fixed scrap quantity exists. This setter does not mark the record modified.
            set
            {
                bearbeitungsmenge = value;
                if (this.Eigenleistung.AusschussObjekt != null)
                {
                    if (this.Eigenleistung.AusschussObjekt.AusschussFix != null)
                    {
                        this.Eigenleistung.AusschussObjekt.AusschussFix.AktEinheit = value.AktEinheit;
                    }
                }
            }
        }

        /// <summary>
        /// Kosten in Bezug auf verwendete Ressourcen anhand des Stammsatzes berechnen
        /// </summary>
        public bool WerteAusStamm
        {
            get
            {
                return werteAusStamm;
            }
            set { werteAusStamm = value; }
        }

        public string AGHash
        {
            get { return agHash; }
            set { agHash = value; }
        }

        /// <summary>
        /// Gibt das Kostenobjekt des AG zurück. Sie werden nur neu gebildet und berechnet wenn das kostenobjekt == null ist
        /// </summary>
        public Kostenobjekt Kostenobjekt
        {
            // Computes costs lazily. A missing object is created and filled by Kostenberechnung,
            // and an object flagged Modified, as Load and the cost-update methods leave it, is
            // recalculated before it is returned. In both cases the flag is cleared, so later
            // reads reuse the totals.
            get
            {
                if (kostenobjekt == null)
                {
                    kostenobjekt = new Kostenobjekt();
                    Kostenberechnung();
                    kostenobjekt.Modified = false;
                }
                else if (kostenobjekt.Modified)
                {
                    // falls eine Ressource nachträglich zum Stamm-AG hinzugefüht wurde m.A.n. nicht effektiv!
                    Kostenberechnung();
                    kostenobjekt.Modified = false;
                }
                return kostenobjekt;
            }
            set { kostenobjekt = value; }
        }

        public int EinheitKategorie
        {
            get { return einheitKategorie; }
            // Checks the id with EinheitKategorie.GetByID before comparing, so an unknown id
            // throws even when it matches the current value. A real change marks the record
            // modified and records the category's name.
            set
            {
                EinheitKategorie k = WindowsControlLibrary.SpecialControls.Einheiten.EinheitKategorie.GetByID(value);
                if (k == null)
                {
                    throw new ApplicationException(Sprachtools.Translate("Diese Einheitkategorie existiert nicht."));
                }
                if (value != this.einheitKategorie)
                {
                    this.einheitKategorie = value;
                    modified = true;
                    this.einheitKategorieHistory.ChangeProperty(k.Bezeichnung);
                }
            }
        }

        public WertEinheit DurchschnittDauer
        {
            get { return durchschnittDauer; }
            set
            {
                durchschnittDauer = value;
            }
        }

        /*
		 *  Im SystemHistoryString wird alles was nicht normal geändert werden kann festgehalten.
		 * ALle Veränderungen (die im property grid) müssen über die PropertyHistoryEntries landen
		 * */

        public string SystemHistoryString
        {
            // A new record yields only the creation message. Otherwise, while Modified is true,
            // each entry with a message adds one line, in fixed order from number to
            // Fertigungskonzept, and the description is shortened; changing Bezeichnung and Status
            // gives two lines joined by "\n". Some entries are null on a loaded record, hence the
            // checks. Save rebuilds the entries and clears modified, so read this before saving.
            get
            {
                if (isNew)
                {
                    return ANGELEGT_MESSAGE;
                }
                if (Modified)
                {
                    // hier alle manuell eingetragenen Eigenschaftsveränderungen erfassen. die anderen wurden per
                    // Funktionsaufruf (SetModified...)
                    List<string> changes = new List<string>();
                    if (nummerHistory != null && nummerHistory.HasMessage)
                    {
                        changes.Add(nummerHistory.ToString());
                    }
                    if (bezeichnungHistory != null && bezeichnungHistory.HasMessage)
                    {
                        changes.Add(bezeichnungHistory.ToString());
                    }
                    if (beschreibungHistory != null && beschreibungHistory.HasMessage)
                    {
                        changes.Add(beschreibungHistory.ToShortString());
                    }
                    if (statusHistory != null && statusHistory.HasMessage)
                    {
                        changes.Add(statusHistory.ToString());
                    }
                    if (canEigenHistory != null && canEigenHistory.HasMessage)
                    {
                        changes.Add(canEigenHistory.ToString());
                    }
                    if (canFremdHistory != null && canFremdHistory.HasMessage)
                    {
                        changes.Add(canFremdHistory.ToString());
                    }
                    if (canSplitHistory != null && canSplitHistory.HasMessage)
                    {
                        changes.Add(canSplitHistory.ToString());
                    }
                    if (arbeitsganggruppeHistory != null && arbeitsganggruppeHistory.HasMessage)
                    {
                        changes.Add(arbeitsganggruppeHistory.ToString());
                    }
                    if (einheitKategorieHistory != null && einheitKategorieHistory.HasMessage)
                    {
                        changes.Add(einheitKategorieHistory.ToString());
                    }
                    if (kategorieHistory != null && kategorieHistory.HasMessage)
                    {
                        changes.Add(kategorieHistory.ToString());
                    }
                    if (fertigungskonzeptHistory != null && fertigungskonzeptHistory.HasMessage)
                    {
                        changes.Add(fertigungskonzeptHistory.ToString());
                    }
                    return string.Join("\n", changes.ToArray());
                }
                return ("");
            }
        }

        public string ArbeitsgangNummer
        {
            get { return this.agnummer; }
            // value must not be null, because its Length is read first. Numbers longer than 100
            // characters throw. An equal value changes nothing; any other value marks the record
            // modified and is recorded in the history, unlike the Nummer setter.
            set
            {
                if (value.Length > 100)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Arbeitsgangnummer ist zu lang. Sie darf maximal 100 Zeichen enthalten."));
                }
                if (!value.Equals(this.agnummer))
                {
                    this.agnummer = value;
                    modified = true;
                    this.nummerHistory.ChangeProperty(value);
                }
            }
        }



        public bool CanSplit
        {
            get { return canSplit; }
            // Like the other flag setters, only a real change marks the record modified and
            // records "möglich" or "nicht möglich".
            set
            {
                if (value != this.canSplit)
                {
                    modified = true;
                    canSplit = value;
                    canSplitHistory.ChangeProperty(value ? CAN_TRUE : CAN_FALSE);
                }
            }
        }

        public bool CanFremd
        {
            get { return canFremd; }
            set
            {
                if (value != this.canFremd)
                {
                    modified = true;
                    this.canFremd = value;
                    this.canFremdHistory.ChangeProperty(value ? CAN_TRUE : CAN_FALSE);
                }
            }

        }

        public Enumerations.Fertigungskonzept Fertigungskonzept
        {
            get
            {
                return this.fertigungskonzept;
            }
            // A real change is recorded with the enum's ToString text.
            set
            {
                if (value != this.fertigungskonzept)
                {
                    this.modified = true;
                    this.fertigungskonzept = value;
                    this.fertigungskonzeptHistory.ChangeProperty(this.fertigungskonzept.ToString());
                }
            }
        }

        public Ressourcen.Werkzeug.Verwendungsart Verwendungsart
        {
            // Walks the Eigenleistung resources in order and returns the usage of the first tool
            // whose usage is not Ohne; with no such tool it returns Ohne. Reading this creates the
            // Eigenleistung if needed.
            get
            {
                foreach(EigenleistungRessourcen elr in this.Eigenleistung.Ressourcen)
                {
                    if(elr.Ressource != null && elr.Ressource is Ressourcen.Werkzeug.Werkzeug)
                    {
                        if(elr.Verwendungsart != Ressourcen.Werkzeug.Verwendungsart.Ohne)
                        {
                            return elr.Verwendungsart;
                        }
                    }
                }

                return Ressourcen.Werkzeug.Verwendungsart.Ohne;
            }
        }



        public bool CanEigen
        {
            get { return canEigen; }
            set
            {
                if (value != this.canEigen)
                {
                    modified = true;
                    this.canEigen = value;
                    this.canEigenHistory.ChangeProperty(value ? CAN_TRUE : CAN_FALSE);
                }
            }
        }

        /// <summary>
        /// Legt fest ob der AG freigeschaltet ist oder nicht.
        /// </summary>
        public bool Status
        {
            get { return status; }
            set
            {
                if (value != status)
                {
                    modified = true;
                    status = value;
                    statusHistory.ChangeProperty(value ? STATUS_TRUE : STATUS_FALSE);
                }
            }
        }

        public int ArbeitsgangId
        {
            get { return arbeitsgangId; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set
            {
                if (value.Length > 100)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Bezeichnung ist zu lang. Sie darf maximal 100 Zeichen enthalten."));
                }
                if (!value.Equals(bezeichnung))
                {
                    bezeichnung = value;
                    modified = true;
                    bezeichnungHistory.ChangeProperty(value);
                }
            }
        }
        /// <summary>
        /// Die Beschreibung des Arbeitsgangs als RTF
        /// </summary>
        public string BeschreibungRTF
        {
            // The stored text may be plain text, so it is converted to RTF when read.
            get { return RichTextConverter.ConvertToRtfIfNot(beschreibungRTF); }
            // The 65535-character limit counts the RTF markup too. The history gets the plain-text
            // form of the new value, so it shows readable text.
            set
            {
                if (value.Length > 65535)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Beschreibung ist zu lang. Sie darf maximal 65535 Zeichen enthalten."));
                }
                if (!value.Equals(beschreibungRTF))
                {
                    beschreibungRTF = value;
                    modified = true;
                    beschreibungHistory.ChangeProperty(RichTextConverter.ConvertToTextIfNot(value));
                }
            }
        }
        /// <summary>
        /// Überführungsflag gibt an ob der Arbeitsgang in der Werkstattansicht angezeigt werden soll.
        /// </summary>
        public int ÜberführungsFlag
        {
            get { return überführungsFlag; }
            set { überführungsFlag = value; }
        }

        public List<WaWi.Artikel.Artikelstamm.BeistellartikelObjekt> Beistellungen
        {
            // When no list has been assigned, each read fetches a fresh list from the database by
            // ID and does not keep it. Only BeistellungenSpeichern and an explicit assignment make
            // a list resident.
            get
            {
                if (beistellartikel == null)
                {

                    return WaWi.Artikel.Artikelstamm.BeistellartikelObjekt.GetBeistellartikelZuArbeitsgang(this.ID);
                }
                return beistellartikel;
            }
            set { this.beistellartikel = value; }
        }

        public bool IsLohnbearbeitung
        {
            // True only when external service is allowed and at least one Beistellung exists.
            // Reading Beistellungen may query the database.
            get
            {
                if(!this.CanFremd || this.Beistellungen == null || this.Beistellungen.Count == 0)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Creates a new record. initBase clears isNew, which is why isNew is set afterwards. A
        /// placeholder row holding only the unit category and the number is inserted in its own
        /// transaction to get arbeitsgangId, so the row exists before Save, and Discard deletes it
        /// again. On failure the transaction is rolled back and only the message is rethrown.
        /// </summary>
        public Arbeitsgang()
        {
            InitDBConnection();
            initBase();

            isNew = true;
            kostenobjekt = new Kostenobjekt();
            modified = false;
            InitializeEmptyPropertyHistory();

            try
            {
                dbconn.BeginTransaction_OBSOLETE();
                this.langtext = new MehrsprachenText(true);
                this.werteAusStamm = true;
                // Replaces initBase's -1 with the Menge category, so a new record can be saved
                // without choosing one.
                this.einheitKategorie = WindowsControlLibrary.SpecialControls.Einheiten.EinheitKategorie.Menge.ID;
                arbeitsgangId = dbconn.InsertValues_ID("Arbeitsgang", new Parameter(Arbeitsgang.EINHEITKATEGORIE, einheitKategorie),
                    new Parameter("aArbeitsgangnummer", agnummer));
                dbconn.Commit_OBSOLETE();

                // The lock is requested on the row locker directly, because QueryEditmode calls
                // Load, and Load throws while isNew is true; the order of these steps
                // matters.
                rowLocker = CreateDataRowLocker(); rowLocker.QueryEditmode();

            }
            catch (Exception exc)
            {
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(exc.Message);
            }
        }

        #region Cache
        /// <summary>
        /// null means caching is off. When it is on, it maps IDs to instances shared by every
        /// caller of GetArbeitsgangCached.
        /// </summary>
        private static Dictionary<int, Arbeitsgang> dictCacheArbeitsgänge = null;

        public static bool CacheDataFromDB_Arbeitsgänge
        {
            get { return dictCacheArbeitsgänge != null; }
            // Turning caching on keeps any existing dictionary. Turning it off clears and drops
            // it, so later lookups load fresh objects.
            set
            {
                if (value)
                {
                    if (dictCacheArbeitsgänge == null)
                    {
                        dictCacheArbeitsgänge = new Dictionary<int, Arbeitsgang>();
                    }
                }
                else
                {
                    if (dictCacheArbeitsgänge != null)
                    {
                        dictCacheArbeitsgänge.Clear();
                        dictCacheArbeitsgänge = null;
                    }
                }
            }
        }

        /// <summary>
        /// With caching on, the first call loads and stores the instance and later calls return
        /// that same object, so edits through one caller are seen by all. With caching off, every
        /// call loads a new instance.
        /// </summary>
        public static Arbeitsgang GetArbeitsgangCached(int arbeitsgangID)
        {
            if (dictCacheArbeitsgänge != null && dictCacheArbeitsgänge.ContainsKey(arbeitsgangID))
            {
                return dictCacheArbeitsgänge[arbeitsgangID];
            }
            else
            {
                Arbeitsgang result = new Arbeitsgang(arbeitsgangID);
                if (dictCacheArbeitsgänge != null)
                {
                    dictCacheArbeitsgänge.Add(arbeitsgangID, result);
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Loads the row, then takes the current values as the history baseline, so only later
        /// setter calls count as changes. The record is not locked; call QueryEditmode before
        /// editing.
        /// </summary>
        public Arbeitsgang(int id)
        {
            InitDBConnection();
            Load(id);
            InitializeFilledPropertyHistory();
        }

        /// <summary>
        /// Looks up the master record (KopieNummer 0) with this number. If the lookup does not
        /// yield an integer, the object stays unloaded: ID is 0, there is no row locker and
        /// Editiermodus is false.
        /// </summary>
        public Arbeitsgang(string nummer)
        {
            InitDBConnection();
            Load(nummer, 0);
            InitializeFilledPropertyHistory();
        }

        #endregion

        /// <summary>
        /// Locker that carries the version hash read by Load; it is used for records loaded from
        /// the database.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo(ulong hash)
        {
            return new DataRowLocker(User.Current, "Arbeitsgang", "ArbeitsgangID", ID, hash);
        }

        /// <summary>
        /// Locker without a version value, used by the constructor for the freshly inserted row.
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "Arbeitsgang", "ArbeitsgangID", ID);
        }

        /// <summary>
        /// Requests the lock. When it is granted, the row is reloaded so editing starts from the
        /// stored state, and true is returned. A refusal without an exception gives false. A lock
        /// held by another user becomes an ApplicationException that names that user.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowLocker.QueryEditmode())
                {
                    Load(this.arbeitsgangId);
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Arbeitsgang kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", ex.User.VollName));
            }
        }

        /// <summary>
        /// Gibt an, ob der Datensatz bearbeitet werden kann.
        /// </summary>
        public bool Editiermodus
        {
            // A new record is always editable, because the constructor already requested its lock.
            // An object without a locker, meaning nothing was loaded, never is.
            get
            {
                if (this.IsNew)
                {
                    return true;
                }

                if (rowLocker == null)
                    return false;

                return rowLocker.Editiermodus;
            }
        }

        /// <summary>
        /// Does nothing for a new record; for a saved record it releases the lock.
        /// </summary>
        public void LeaveEditmode()
        {
            if (!IsNew)
            {
                rowLocker.LeaveEditmode();
            }
        }

        public DurchführungenArt DurchführungenArt
        {
            get { return durchführungenArt; }
            set
            {
                // Marks the record modified on a change but records no history entry, so this
                // change does not appear in SystemHistoryString.
                if (durchführungenArt == value)
                {
                    return;
                }

                durchführungenArt = value;
                modified = true;
            }
        }

        /// <summary>
        /// Gibt an, ob es sich um einen neuen Datensatz handelt
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }
        public bool Modified
        {
            // The Eigenleistung's flag counts only once it has been created through the
            // Eigenleistung getter.
            get
            {
                if (eigen != null)
                {
                    return modified || eigen.Modified;
                }
                return modified;
            }
        }
        /// <summary>
        /// Copy uses this because it sets fields directly; without the flag, Save would skip the
        /// row update.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }
        public void SetFalseModified()
        {
            modified = false;
        }
        /// <summary>
        /// For a new record, the placeholder row inserted by the constructor is deleted and the
        /// locker is dropped. For a saved record, the lock is released and the own modified flag
        /// cleared, but fields changed in memory are not reloaded.
        /// </summary>
        public void Discard()
        {
            if (isNew)
            {
                Delete();
                rowLocker = null;
            }
            else
            {
                LeaveEditmode();
                modified = false;
            }
        }

        /// <summary>
        /// QueryEditmode is called first. If another user holds the lock, its exception stops the
        /// delete, and if the lock is granted the row is reloaded. Only the arbeitsgang row is
        /// deleted here, and a failure is rolled back and reported with the original message.
        /// </summary>
        public void Delete()
        {
            // Zuerst auf den Editiermode dürfen versuchen
            QueryEditmode();
            try
            {
                dbconn.BeginTransaction_OBSOLETE();
                dbconn.DeleteRow(TABLENAME, ARBEITSGANGID + "=" + this.arbeitsgangId.ToString());
                dbconn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Datensatz konnte nicht gelöscht werden ({0})", exc.Message));
            }
        }

        /// <summary>
        /// Returns null when CanEigen is false or nothing is found. An Einrichter that is not a
        /// machine, pool or tool and has no setup time TS, or a Bearbeiter of that kind without
        /// TWP, ends the check at once with Abbruch. Otherwise the resources are counted, and the
        /// summary checks below add text, flag bits and Hinweis or Abbruch.
        /// </summary>
        private ArbeitsgangNotValidException ValidateArbeitsgang()
        {
            if (this.Eigenleistung != null)
            {
                if (canEigen)
                {
                    // ressCountMasMasPool counts machines, machine pools and tools. The other two
                    // counters count the remaining resources that act as Bearbeiter or Einrichter,
                    // and one resource can count in both.
                    int ressCountMasMasPool = 0;
                    int maschanschlussbedarfe = 0;
                    int einrichterAnz = 0;
                    bool exceptionNeeded = false;
                    // One exception object collects every finding. Text, Flags and
                    // Abbruchbedingung are combined with += and |=, so several findings add up.
                    ArbeitsgangNotValidException ex = new ArbeitsgangNotValidException("");
                    foreach (EigenleistungRessourcen elr in this.Eigenleistung.Ressourcen)
                    {
                        if (elr.Ressource != null)
                        {
                            // These two early checks run per resource, before counting, and return
                            // on the first hit, so later resources are not examined.
                            if (this.Eigenleistung.Zeitobjekt.TS == null)
                            {
                                if (elr.Einrichter)
                                {
                                    if (!(elr.Ressource is PPS.Ressourcen.Maschinen.Maschine) &&
                                        !(elr.Ressource is PPS.Ressourcen.Pool.Maschinenpool) &&
                                        !(elr.Ressource is PPS.Ressourcen.Werkzeug.Werkzeug))
                                    {
                                        ex.ExceptionText =
                                            Sprachtools.Translate("Dem Arbeitsgang wurde ein Einrichter(Rüster) zugewiesen aber keine Rüstzeit hinterlegt.\nRessource: ")
                                                + elr.Ressource.Bezeichnung;
                                        // Flags is combined with |=, so bits that are already
                                        // set are kept.
                                        ex.Flags |= KEINETA;
                                        ex.Abbruchbedingung = ArbeitsgangNotValidException.AGExceptionMöglichkeit.Abbruch;
                                        return ex;
                                    }
                                }
                            }
                            if (this.Eigenleistung.Zeitobjekt.TWP == null)
                            {
                                if (elr.Bearbeiter)
                                {
                                    if (!(elr.Ressource is PPS.Ressourcen.Maschinen.Maschine) &&
                                        !(elr.Ressource is PPS.Ressourcen.Pool.Maschinenpool) &&
                                        !(elr.Ressource is PPS.Ressourcen.Werkzeug.Werkzeug))
                                    {
                                        ex.ExceptionText =
                                            Sprachtools.Translate("Dem Arbeitsgang wurde eine bearbeitende Ressource zugewiesen aber keine Bearbeitungszeit(Lohnleistung) hinterlegt.\nRessource: ")
                                                + elr.Ressource.Bezeichnung;
                                        ex.Flags |= KEINETS;
                                        ex.Abbruchbedingung = ArbeitsgangNotValidException.AGExceptionMöglichkeit.Abbruch;
                                        return ex;
                                    }
                                }
                            }
                            // Machines, pools and tools are counted only as machine resources, so
                            // their Bearbeiter or Einrichter roles do not count toward the worker
                            // checks.
                            if (elr.Ressource is PPS.Ressourcen.Maschinen.Maschine ||
                                        elr.Ressource is PPS.Ressourcen.Pool.Maschinenpool ||
                                        elr.Ressource is PPS.Ressourcen.Werkzeug.Werkzeug)
                            {
                                //Maschine, MaschPool
                                ressCountMasMasPool++;
                            }
                            else
                            {
                                if (elr.Bearbeiter)
                                {
                                    maschanschlussbedarfe++;
                                }
                                if (elr.Einrichter)
                                {
                                    einrichterAnz++;
                                }
                            }
                        }
                    }
                    // For example, two machines with TMP unset add KEINETSMASCHINE (8) and a
                    // Hinweis, which still allows Save(bool) to save.
                    if (ressCountMasMasPool > 0 && this.Eigenleistung.Zeitobjekt.TMP == null)
                    {
                        ex.ExceptionText += Sprachtools.Translate("Es wurden Maschinen als Ressourcen hinterlegt, welchen keine Bearbeitungszeiten zugewiesen wurde.\n");
                        ex.Flags |= KEINETSMASCHINE;
                        ex.Abbruchbedingung |= ArbeitsgangNotValidException.AGExceptionMöglichkeit.Hinweis;
                        exceptionNeeded = true;
                    }
                    if (maschanschlussbedarfe > 0 && this.Eigenleistung.Zeitobjekt.TWP == null)
                    {
                        ex.ExceptionText += Sprachtools.Translate("Es wurden bearbeitende Ressourcen (Arbeitskräfte etc.) hinterlegt, welchen keine Bearbeitungszeiten zugewiesen wurde.\n");
                        ex.Flags |= KEINETSARBEITSKRAFT;
                        ex.Abbruchbedingung |= ArbeitsgangNotValidException.AGExceptionMöglichkeit.Hinweis;
                        exceptionNeeded = true;
                    }
                    if (einrichterAnz > 0 && this.Eigenleistung.Zeitobjekt.TS == null)
                    {
                        ex.ExceptionText += Sprachtools.Translate("Es wurden bearbeitende Einrichter hinterlegt, welchen keine Rüstzeiten zugewiesen wurde.\n");
                        ex.Flags |= KEINETAARBEITSKRAFT;
                        ex.Abbruchbedingung |= ArbeitsgangNotValidException.AGExceptionMöglichkeit.Hinweis;
                        exceptionNeeded = true;
                    }
                    // Times without any resource add only a Hinweis with KEINERESSOURCEN.
                    if (this.Eigenleistung.Ressourcen.Count == 0)
                    {
                        if (this.Eigenleistung.Zeitobjekt.TMP != null ||
                            this.Eigenleistung.Zeitobjekt.TWP != null ||
                            this.Eigenleistung.Zeitobjekt.TS != null)
                        {
                            ex.ExceptionText += Sprachtools.Translate("Dem Arbeitsgang wurden Zeiten hinterlegt aber keine Ressourcen.\n");
                            ex.Abbruchbedingung |= ArbeitsgangNotValidException.AGExceptionMöglichkeit.Hinweis;
                            ex.Flags |= KEINERESSOURCEN;
                            exceptionNeeded = true;
                        }
                    }
                    // Resources without any time set Abbruch, which stops Save(bool) from saving.
                    // For example, one machine and no times add both 8 and KEINEZEITEN (128).
                    if (this.Eigenleistung.Ressourcen.Count > 0)
                    {
                        if (this.Eigenleistung.Zeitobjekt.TWP == null &&
                            this.Eigenleistung.Zeitobjekt.TMP == null &&
                            this.Eigenleistung.Zeitobjekt.TS == null)
                        {
                            ex.ExceptionText += Sprachtools.Translate("Dem Arbeitsgang wurden Ressourcen hinterlegt aber keine Zeiten.\n");
                            ex.Abbruchbedingung |= ArbeitsgangNotValidException.AGExceptionMöglichkeit.Abbruch;
                            ex.Flags |= KEINEZEITEN;
                            exceptionNeeded = true;
                        }
                    }
                    if (exceptionNeeded)
                    {
                        return ex;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs ValidateArbeitsgang first; with no findings it saves and returns null. With
        /// findings the text is cleared. If the Abbruch bit is not set, so there are only hints,
        /// the record is saved and Flags is incremented by GESPEICHERT's value 1. Findings with
        /// Abbruch are returned without saving.
        /// </summary>
        public ArbeitsgangNotValidException Save(bool withCheck)
        {
            ArbeitsgangNotValidException ex = ValidateArbeitsgang();
            if (ex != null)
            {
                ex.ExceptionText = "";
                if ((ex.Abbruchbedingung & ArbeitsgangNotValidException.AGExceptionMöglichkeit.Abbruch) != ArbeitsgangNotValidException.AGExceptionMöglichkeit.Abbruch)
                {
                    this.Save();
                    this.modified = false;
                    ex.Flags++;
                }
                return ex;
            }
            else
            {
                this.Save();
                return null;
            }
        }

        /// <summary>
        /// Requires edit mode, a chosen unit category and a Bearbeitungsmenge. In one transaction
        /// it saves the Eigenleistung when CanEigen is set, the long text, the Beistellungen and
        /// then the row. Any failure is rolled back and surfaces as an ApplicationException.
        /// </summary>
        public void Save()
        {
            if (!Editiermodus)
            {
                throw new InvalidOperationException(Sprachtools.Translate("Sie können diesen Datensatz nicht speichern da sie sich nicht im Editiermodus befinden."));
            }
            if (einheitKategorie < 0)
            {
                throw new ApplicationException(Sprachtools.Translate("Sie müssen eine Kategorie definieren bevor sie einen Arbeitsgang speichern können."));
            }
            if(this.bearbeitungsmenge == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Eigenleistung kann nicht gespeichert werden da keine Ausbringmenge definiert wurde."));
            }
            try
            {
                dbconn.BeginTransaction_OBSOLETE();
                // An Eigenleistung that is still new and unchanged is refused. That
                // ApplicationException is caught below and rewrapped with the "could not be saved"
                // prefix.
                if (CanEigen)
                {
                    if (this.Eigenleistung.IsNew && !this.Eigenleistung.Modified)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Für diesen Arbeitsgang ist eine Eigenleistung möglich es wurden jedoch keine Eigenleistungsdaten eingegeben. Bitte geben Sie im Reiter Eigenleistung die entsprechenden Daten ein."));
                    }

                    eigen.Save();
                }
                if (langtext != null)
                {
                    langtext.Save();
                }

                // Parameters for the UPDATE of the row that the constructor inserted or Load read.
                // The Bearbeitungsmenge is written as a value column plus a unit column.
                ParameterArray pa = new ParameterArray();
                pa.Add(new Parameter(WERKBEREICHID, DbConnection.NullsafeInt(werkbereichID)));
                pa.Add(new Parameter(UNTERTYPID, DbConnection.NullsafeInt(kategorieID)));
                pa.Add(new Parameter(ARBEITSGANGNUMMER, this.agnummer));
                pa.Add(new Parameter(BEZEICHNUNG, this.bezeichnung));
                pa.Add(new Parameter(BESCHREIBUNG, this.beschreibungRTF));
                pa.Add(new Parameter(TEILBAR, this.canSplit));
                pa.Add(new Parameter(EIGENLEISTBAR, this.canEigen));
                pa.Add(new Parameter(FREMDLEISTBAR, this.canFremd));
                pa.Add(new Parameter(STATUS, this.status));
                pa.Add(new Parameter(EINHEITKATEGORIE, einheitKategorie));
                pa.Add(new Parameter(RESTRIKTIVEBDE, this.RestriktiveBDE));
                pa.Add(new Parameter(REFERENZDATEN, this.Referenzdaten));
                pa.Add(new Parameter("bWerteAusStamm", this.WerteAusStamm));
                pa.Add(new Parameter("KopieNummer", this.kopieNummer));
                pa.Add(new Parameter("AGHash", this.agHash));
                pa.Add(new WertParameter("fpBearbeitungMenge", this.Bearbeitungsmenge));
                pa.Add(new EinheitParameter("fpBearbeitungMengeWE", this.Bearbeitungsmenge));
                pa.Add(new Parameter("fpFixeKosten", this.fixeKosten));
                pa.Add(new Parameter("xUeberfuehrungsFlag", this.überführungsFlag));
                pa.Add(new Parameter("eFixVariabel", this.durchführungenArt.ID));
                // The average duration is written only when it is set; otherwise the stored
                // columns keep their values.
                if (this.durchschnittDauer != null)
                {
                    pa.Add(new Parameter("fpDurchschnittDauer", this.durchschnittDauer.Wert));
                    pa.Add(new Parameter("fpDurchschnittDauerWE", this.durchschnittDauer.AktEinheit.ID));
                }
                // 0 stands for no article and is written as a database null.
                if (fremdleistungArtikelID == 0)
                {
                    pa.Add(new Parameter("FremdleistungArtikelID", null));
                }
                else
                {
                    pa.Add(new Parameter("FremdleistungArtikelID", this.fremdleistungArtikelID));
                }
                // The long text was saved above, so its ID is current. It is also kept in
                // langtextID for the next lazy load.
                if (langtext != null)
                {
                    pa.Add(new Parameter("langtextID", langtext.ID));
                    this.langtextID = langtext.ID;
                }
                pa.Add(new Parameter("wert", beistellwert));
                // Packs the two LBS flags into one value: lbsBerechnen alone gives 1,
                // lbsInPreisanfrage alone gives 2, and both give 3.
                pa.Add(new Parameter(LBSBERECHNEN, (lbsBerechnen ? 0x01 : 0x00) + (lbsInPreisanfrage ? 0x02 : 0x00)));
                pa.Add(new Parameter(FERTIGUNGSKONZEPT, fertigungskonzept.ID));
                // Beistellungen are saved before the row update, with the current isNew value,
                // even when nothing on the row itself changed.
                BeistellungenSpeichern();
                // The row is updated only when this object's own fields changed, because
                // Eigenleistung changes were saved above. For a new record, the transaction is
                // committed and a new one opened before the update.
                if (modified)
                {
                    if (isNew)
                    {
                        dbconn.Commit_OBSOLETE();
                        dbconn.BeginTransaction_OBSOLETE();
                    }
                    dbconn.UpdateValues(TABLENAME, ARBEITSGANGID + "=" + arbeitsgangId.ToString(), pa.ToArray());
                }
                // Only a new master record consumes the running number. Copies made by
                // CopyForAuftrag reuse the master's number and take their kopieNummer from
                // GetNextKopieNummer.
                if (this.isNew)
                {
                    if (this.kopieNummer == 0)
                    {
                        lfdnr.Save(this.agnummer);
                    }
                }
                // History baselines are reset to the saved values before the commit, and then
                // isNew and modified are cleared, so the next edit is measured against this state.
                InitializeFilledPropertyHistory();
                dbconn.Commit_OBSOLETE();
                isNew = false;
                modified = false;

                this.Eigenleistung.SetReady();
            }
            catch (ZephirDuplicateEntryException)
            {
                // A duplicate number is reported in its own terms; other errors are wrapped with
                // their message.
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Ein Datensatz mit der gleichen Nummer existiert bereits. Bitte prüfen Sie Ihre Eingabe"));
            }
            catch (ApplicationException x)
            {
                // This also catches the ApplicationExceptions thrown inside the try, such as the
                // empty-Eigenleistung case, and prefixes them.
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Datensatz konnte nicht gespeichert werden! ({0})", x.Message));
            }
            catch (Exception exx)
            {
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Es ist ein Fehler aufgetreten.\n{0}", exx.Message));
            }
        }

        /// <summary>
        /// Fingerprints an Arbeitsgang: it serializes the object with BinaryFormatter, takes the
        /// MD5 of the bytes and returns it as Base64, 24 characters for the 16-byte digest. Only
        /// fields without [NonSerialized] take part, including arbeitsgangId, so records with equal
        /// content but different IDs hash differently. Objects reachable from those fields, such as
        /// the Eigenleistung and the Beistellungen lists, go into the stream as well.
        /// </summary>
        public static string GetHashCodeAG(Arbeitsgang ag)
        {
            string filestring;

            using (MemoryStream fs = new MemoryStream())
            {
                BinaryFormatter binfm = new BinaryFormatter();
                binfm.Serialize(fs, ag);
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                {
                    filestring = Convert.ToBase64String((md5.ComputeHash(fs.ToArray())));
                }
                fs.Close();
            }

            return filestring;
        }
        #region Properties

        public int ID
        {
            get { return arbeitsgangId; }
        }

        #endregion

        #region private Methoden

        private void InitDBConnection()
        {
            dbconn = DbConnection.Current;
        }

        /// <summary>
        /// Looks up the id for a number and copy number through an escaped literal query and then
        /// loads that id. New records are rejected. The cost object is replaced first in every
        /// case.
        /// </summary>
        private void Load(string nummer, int KopieNummer)
        {
            kostenobjekt = new Kostenobjekt();
            if (this.IsNew)
            {
                throw new ApplicationException(Sprachtools.Translate("Ein noch nicht gespeicherter Datensatz kann nicht aus der Datenbank geladen werden."));
            }
            if (dbconn != null)
            {
                // If the returned text is not an integer, the FormatException is swallowed and the
                // object keeps its unloaded defaults.
                string basic = dbconn.gettext("SELECT ARBEITSGANGID FROM arbeitsgang WHERE AARBEITSGANGNUMMER='" + DbTools.Escape(nummer) + "' AND KopieNummer=" + KopieNummer.ToString());
                try
                {
                    Load(Int32.Parse(basic));
                }
                catch (FormatException)
                {
                }
            }
        }

        /// <summary>
        /// Replaces each persisted field with the row's values and clears modified. eigen is reset
        /// so the Eigenleistung is rebuilt on next access. A missing row throws
        /// ZephirRecordNotFoundException, which the catch wraps like any other error.
        /// </summary>
        private void Load(int id)
        {
            kostenobjekt = new Kostenobjekt();
            if (this.IsNew)
            {
                throw new ApplicationException(Sprachtools.Translate("Ein noch nicht gespeicherter Datensatz kann nicht aus der Datenbank geladen werden."));
            }
            isNew = false;
            modified = false;
            eigen = null;
            ulong versionHash = 0;
            StringBuilder sqlCommand = new StringBuilder();

            sqlCommand.Append("SELECT " + WERKBEREICHID + ", " + UNTERTYPID + ", ")
                .Append(ARBEITSGANGID + ", " + ARBEITSGANGNUMMER + ", " + BESCHREIBUNG + ", " + BEZEICHNUNG + ", " + TEILBAR + ", " + EIGENLEISTBAR + ", " + FREMDLEISTBAR + ", " + STATUS + ", ")
                .Append(EINHEITKATEGORIE + ", " + AGHASH + ", " + ÜBERFÜHRUNGSFLAG + ", " + VERSIONHASH + " AS agversionhash, " + RESTRIKTIVEBDE + ", " + REFERENZDATEN + ", ")
                .Append("kopieNummer, eFixVariabel, bWerteAusStamm, fpBearbeitungMenge, fpBearbeitungMengeWE, " + "LangtextID, fremdleistungArtikelID, fpFixeKosten, wert, " + LBSBERECHNEN + ", fpDurchschnittDauer, fpDurchschnittDauerWE, " + FERTIGUNGSKONZEPT + " ")
                .Append("FROM " + TABLENAME + " ")
                .Append("WHERE " + ARBEITSGANGID + " = " + id);
            try
            {
                using (IDataReaderEx dr = dbconn.getResultReaderEx(sqlCommand.ToString()))
                {
                    if (!dr.Read())
                    {
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Arbeitsgang-ID {0} wurde nicht gefunden.", id));
                    }
                    werkbereichID = dr.GetNullsafeInt(WERKBEREICHID, 0);
                    kategorieID = dr.GetNullsafeInt(UNTERTYPID, 0);
                    arbeitsgangId = dr.GetInt32(ARBEITSGANGID);
                    agnummer = dr.GetString(ARBEITSGANGNUMMER);
                    this.kopieNummer = dr.GetInt32("kopieNummer");
                    beschreibungRTF = dr.GetString(BESCHREIBUNG);
                    bezeichnung = dr.GetString(BEZEICHNUNG);
                    canSplit = dr.GetBoolean(TEILBAR);
                    canEigen = dr.GetBoolean(EIGENLEISTBAR);
                    canFremd = dr.GetBoolean(FREMDLEISTBAR);
                    status = dr.GetBoolean(STATUS);
                    werteAusStamm = dr.GetBoolean("bWerteAusStamm");
                    einheitKategorie = dr.GetInt32(EINHEITKATEGORIE);
                    agHash = dr.GetString(AGHASH);
                    restriktiveBDE = dr.GetBoolean(RESTRIKTIVEBDE);
                    referenzDaten = dr.GetNullsafeString(REFERENZDATEN);
                    bearbeitungsmenge = WE.GetWertEinheit(dr, "fpBearbeitungMenge");
                    if (bearbeitungsmenge == null)
                    {
                        // A row without a Bearbeitungsmenge gets 1 in the same default unit
                        // initBase uses, so Save's null check passes later.
                        bearbeitungsmenge = new WertEinheit(Decimal.One, EinheitenTabelle.GetEinheitByID(Arbeitsgang.KEINETSARBEITSKRAFT));
                    }
                    langtextID = dr.GetNullsafeInt("LangtextID", 0);
                    fixeKosten = dr.GetDecimal("fpFixeKosten");
                    fremdleistungArtikelID = dr.GetNullsafeInt("fremdleistungArtikelID", 0);
                    überführungsFlag = dr.GetInt32(ÜBERFÜHRUNGSFLAG);
                    beistellwert = dr.GetDecimal("wert");
                    // Clamps the stored value to 0..3 before splitting it. Odd values set
                    // lbsBerechnen, and 2 or 3 set lbsInPreisanfrage: 2 gives false/true, 3 gives
                    // true/true, and a stray 7 is treated as 3.
                    Int16 LBSFlag = Math.Max((Int16)0, Math.Min((Int16)3, dr.GetInt16(LBSBERECHNEN)));
                    lbsBerechnen = (LBSFlag % 2 == 1);
                    lbsInPreisanfrage = LBSFlag > 1;
                    durchführungenArt = DurchführungenArt.GetByID(dr.GetInt16("eFixVariabel"));
                    // A missing average duration becomes zero in the same unit initBase uses.
                    durchschnittDauer = WE.GetWertEinheit(dr, "fpDurchschnittDauer") == null ? new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(14)) : WE.GetWertEinheit(dr, "fpDurchschnittDauer");
                    this.fertigungskonzept = Enumerations.Fertigungskonzept.GetByID(dr.GetInt16(FERTIGUNGSKONZEPT));
                    // The signed 64-bit column is cast to ulong, which the DataRowLocker takes as
                    // the version value.
                    versionHash = (ulong)dr.GetInt64("agversionhash");
                }
                // The lock object is created on the first load only, so a reload after
                // QueryEditmode keeps the locker that holds the lock.
                if (rowLocker == null)
                    rowLocker = CreateRowVersionInfo(versionHash);
                // Flags the new cost object so that the Kostenobjekt getter recalculates from the
                // loaded resources on its next read.
                if (kostenobjekt != null)
                {
                    kostenobjekt.Modified = true;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Arbeitsgang konnte nicht geladen werden.") + " " + e.Message, e);
            }
        }

        /// <summary>
        /// Defaults for a new record: the standard Werkbereich, the number proposed by a new
        /// running-number generator, an empty RTF description, CanEigen on and every other flag
        /// off. isNew is left false here, and the constructor sets it afterwards.
        /// </summary>
        private void initBase()
        {
            isNew = false;
            modified = false;
            werkbereichID = PPS.Organisationseinheiten.Werkbereich.GetStandardwerkbereichID();
            kategorieID = 0;
            fremdleistungArtikelID = 0;
            eigen = null;
            lfdnr = new LaufnummerAlpha(NummerTyp.Arbeitsgang, "Arbeitsgang", "aArbeitsgangNummer", null, true);
            agnummer = lfdnr.Nummer;
            langtext = null;
            bezeichnung = "";
            beschreibungRTF = RichTextConverter.EmptyRtf;
            canSplit = false;
            canEigen = true;
            canFremd = false;
            status = false;
            einheitKategorie = -1;
            bearbeitungsmenge = new WertEinheit(1.0m, EinheitenTabelle.GetEinheitByID(Arbeitsgang.KEINETSARBEITSKRAFT));
            überführungsFlag = 0;
            restriktiveBDE = false;
            referenzDaten = string.Empty;
            durchschnittDauer = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
        }

        #endregion

        #region public Methoden

        public Arbeitsgang Copy()
        {
            return Copy(true);
        }

        /// <summary>
        /// Only saved records can be copied. The new Arbeitsgang's constructor already inserts a
        /// placeholder row and holds its lock. Fields are assigned directly, bypassing setters, so
        /// nothing is recorded in its history and kopieNummer stays 0. The Eigenleistung is copied
        /// through Eigenleistung.Copy, and SetModified makes the copy's Save write its row.
        /// </summary>
        public Arbeitsgang Copy(bool copyRessMatBm)
        {
            if (this.IsNew)
            {
                throw new ApplicationException(Sprachtools.Translate("Ein noch nicht gespeicherter Arbeitsgang kann nicht kopiert werden."));
            }
            Arbeitsgang newAg = new Arbeitsgang();
            newAg.werkbereichID = this.werkbereichID;
            newAg.kategorieID = this.kategorieID;
            newAg.bezeichnung = this.bezeichnung;
            newAg.beschreibungRTF = this.beschreibungRTF;
            // The copy gets its own new running number; CopyForAuftrag overwrites it with the
            // master's number.
            newAg.agnummer = new LaufnummerAlpha(NummerTyp.Arbeitsgang, "Arbeitsgang", "aArbeitsgangNummer", null, true).Nummer;
            newAg.status = this.status;
            newAg.canSplit = this.canSplit;
            newAg.canEigen = this.canEigen;
            newAg.canFremd = this.canFremd;
            newAg.einheitKategorie = this.einheitKategorie;
            newAg.WerteAusStamm = this.werteAusStamm;
            newAg.bearbeitungsmenge = this.bearbeitungsmenge;
            newAg.langtext = new MehrsprachenText(this.Langtext);
            newAg.fremdleistungArtikelID = this.fremdleistungArtikelID;
            newAg.eigen = this.Eigenleistung.Copy(newAg, copyRessMatBm);
            newAg.agHash = this.agHash;
            newAg.fixeKosten = this.fixeKosten;
            newAg.überführungsFlag = this.überführungsFlag;
            newAg.beistellwert = this.beistellwert;
            newAg.lbsBerechnen = this.lbsBerechnen;
            newAg.lbsInPreisanfrage = this.lbsInPreisanfrage;
            newAg.DurchführungenArt = this.DurchführungenArt;
            newAg.restriktiveBDE = this.restriktiveBDE;
            newAg.referenzDaten = this.referenzDaten;
            newAg.durchschnittDauer = this.DurchschnittDauer;
            newAg.fertigungskonzept = this.Fertigungskonzept;
            // Beistellungen are cloned from the in-memory list when one is loaded, otherwise from
            // the database.
            newAg.beistellartikel = new List<WaWi.Artikel.Artikelstamm.BeistellartikelObjekt>();
            if (this.beistellartikel == null)
            {
                foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt currBeistellung in WaWi.Artikel.Artikelstamm.BeistellartikelObjekt.GetBeistellartikelZuArbeitsgang(this.ID))
                {
                    newAg.beistellartikel.Add(WaWi.Artikel.Artikelstamm.BeistellartikelObjekt.Clone(currBeistellung));
                }
            }
            else
            {
                foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt currBeistellung in this.beistellartikel)
                {
                    newAg.beistellartikel.Add(WaWi.Artikel.Artikelstamm.BeistellartikelObjekt.Clone(currBeistellung));
                }
            }
            newAg.SetModified();
            return newAg;
        }

        public Arbeitsgang CopyForAuftrag()
        {
            return CopyForAuftrag(true);
        }

        /// <summary>
        /// Inside one transaction, it saves a copy that keeps this record's number and takes the
        /// next copy number, then releases the copy's lock. The copy's Eigenleistung is flagged
        /// modified so that Save does not refuse it as empty. Any failure rolls back and is
        /// rethrown with the copy error text.
        /// </summary>
        public Arbeitsgang CopyForAuftrag(bool copyRessMatBm)
        {
            try
            {
                dbconn.BeginTransaction_OBSOLETE();
                Arbeitsgang copy = this.Copy(copyRessMatBm);
                copy.Nummer = this.Nummer;
                copy.kopieNummer = GetNextKopieNummer();
                copy.Eigenleistung.Modified = true;//stellt sicher das die Kopien AG gespeichert werden
                copy.Save();
                copy.LeaveEditmode();

                dbconn.Commit_OBSOLETE();
                return copy;
            }
            catch (Exception exc)
            {
                dbconn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Kopieren des Arbeitsgangs!{0}", exc.Message));
            }
        }

        /// <summary>
        /// Returns the highest stored copy number for this number plus one; copies 0, 1 and 2 give
        /// 3. COALESCE yields 0 when no row has the number.
        /// </summary>
        private int GetNextKopieNummer()
        {
            object naechsteNummer = dbconn.getScalar("SELECT COALESCE(MAX(KopieNummer) + 1, 0) FROM arbeitsgang WHERE aArbeitsgangnummer=" + DbTools.ValueToDBValue(this.agnummer));
            if (naechsteNummer != null)
            {
                return Convert.ToInt32(naechsteNummer);
            }
            return 0;
        }

        /// <summary>
        /// Gibt den Stammarbeitsgang zur übergebenen ID zurück
        /// </summary>
        public static int GetStammArbeitsgangID(int agID)
        {
            // Self-join that finds the row with the same number and Kopienummer 0 for the given
            // ID; for a master record that is its own ID. Returns 0 when nothing matches, for
            // example for an unknown ID.
            object stammID = DbConnection.Current.getScalar("SELECT stamm.ArbeitsgangID FROM arbeitsgang stamm " +
                "JOIN arbeitsgang ag ON ag.aArbeitsgangNummer=stamm.aArbeitsgangNummer AND stamm.Kopienummer=0 AND ag.ArbeitsgangID=" + agID.ToString());
            if (stammID != null)
            {
                return Convert.ToInt32(stammID);
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Entries without a starting value, used for a new record, so every property that later
        /// changes gets reported.
        /// </summary>
        private void InitializeEmptyPropertyHistory()
        {

            statusHistory = new PropertyHistoryEntry(PROPERTYNAME_STATUS);
            canEigenHistory = new PropertyHistoryEntry(PROPERTYNAME_CANEIGEN);
            canFremdHistory = new PropertyHistoryEntry(PROPERTYNAME_CANFREMD);
            canSplitHistory = new PropertyHistoryEntry(PROPERTYNAME_CANSPLIT);
            bezeichnungHistory = new PropertyHistoryEntry(PROPERTYNAME_BEZEICHNUNG);
            beschreibungHistory = new PropertyHistoryEntry(PROPERTYNAME_BESCHREIBUNG);
            nummerHistory = new PropertyHistoryEntry(PROPERTYNAME_NUMMER);
            arbeitsganggruppeHistory = new PropertyHistoryEntry(PROPERTYNAME_ARBEITSGANGGRUPPE);
            nachfolgerHistory = new PropertyHistoryEntry(PROPERTYNAME_FOLGEARBEITSGANG);
            mengeHistory = new PropertyHistoryEntry(PROPERTYNAME_FOLGEARBEITSGANGMENGE);
            mengeFixHistory = new PropertyHistoryEntry(PROPERTYNAME_FOLGEARBEITSGANGFIX);
            einheitKategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_EINHEITKATEGORIE);
            kategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_UNTERTYP);
            fertigungskonzeptHistory = new PropertyHistoryEntry(Arbeitsgang.FERTIGUNGSKONZEPT);
        }//InitializeEmptyPropertyHistory

        /// <summary>
        /// Uses the current values as each entry's starting point after Load or Save. The
        /// Arbeitsganggruppe, successor and quantity entries are not rebuilt here and stay as they
        /// were, which is null on a loaded record.
        /// </summary>
        private void InitializeFilledPropertyHistory()
        {
            statusHistory = new PropertyHistoryEntry(PROPERTYNAME_STATUS, status ? STATUS_TRUE : STATUS_FALSE);
            canEigenHistory = new PropertyHistoryEntry(PROPERTYNAME_CANEIGEN, canEigen ? CAN_TRUE : CAN_FALSE);
            canFremdHistory = new PropertyHistoryEntry(PROPERTYNAME_CANFREMD, canFremd ? CAN_TRUE : CAN_FALSE);
            canSplitHistory = new PropertyHistoryEntry(PROPERTYNAME_CANSPLIT, canSplit ? CAN_TRUE : CAN_FALSE);
            // The Fertigungskonzept entry starts without a value even here.
            fertigungskonzeptHistory = new PropertyHistoryEntry(Arbeitsgang.FERTIGUNGSKONZEPT);
            EinheitKategorie k = WindowsControlLibrary.SpecialControls.Einheiten.EinheitKategorie.GetByID(einheitKategorie);
            if (k != null)
            {
                einheitKategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_EINHEITKATEGORIE, k.Bezeichnung);
            }
            else
            {
                einheitKategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_EINHEITKATEGORIE);
            }

            if (bezeichnung == null)
            {
                bezeichnungHistory = new PropertyHistoryEntry(PROPERTYNAME_BEZEICHNUNG);
            }
            else
            {
                bezeichnungHistory = new PropertyHistoryEntry(PROPERTYNAME_BEZEICHNUNG, bezeichnung);
            }

            if (beschreibungRTF == null)
            {
                beschreibungHistory = new PropertyHistoryEntry(PROPERTYNAME_BESCHREIBUNG);
            }
            else
            {
                beschreibungHistory = new PropertyHistoryEntry(PROPERTYNAME_BESCHREIBUNG, RichTextConverter.ConvertToTextIfNot(beschreibungRTF));
            }

            if (agnummer == null)
            {
                nummerHistory = new PropertyHistoryEntry(PROPERTYNAME_NUMMER);
            }
            else
            {
                nummerHistory = new PropertyHistoryEntry(PROPERTYNAME_NUMMER, agnummer);
            }
            // Uses the cached kategorie object, which Load does not fill, so the starting value is
            // empty unless the Kategorie property was used before.
            if (kategorie == null)
            {
                kategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_UNTERTYP);
            }
            else
            {
                kategorieHistory = new PropertyHistoryEntry(PROPERTYNAME_UNTERTYP, kategorie.Bezeichnung);
            }
        }//InitializeFilledPropertyHistory

        /// <summary>
        /// Makes the list resident, loading it from the database when it is unset. It then saves
        /// each entry against this ID, passing isNew, and deletes the entries queued in
        /// zuLöschendeBeistellungen.
        /// </summary>
        private void BeistellungenSpeichern()
        {
            if (this.beistellartikel == null)
            {
                this.beistellartikel = this.Beistellungen;
            }
            foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt currBst in this.beistellartikel)
            {
                currBst.Save(this.ID, this.isNew);
            }
            if (this.zulöschendeBeistellungen != null)
            {
                foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt currBst in this.zulöschendeBeistellungen)
                {
                    currBst.Delete();
                }
            }
        }

        /// <summary>
        /// Rebuilds beistellwert from zero over the LBS-type Beistellungen only. ZuschlagEinheit 0
        /// adds a fixed surcharge per unit: EP 10, Zuschlag 2 and Menge 3 give (10+2)*3 = 36. Unit
        /// 1 treats Zuschlag as a percentage: Zuschlag 20 gives 10*1.2*3 = 36. Any other unit adds
        /// nothing.
        /// </summary>
        public void WertBeistellungenInitialize()
        {
            if (this.Beistellungen == null) { return; }
            decimal wert = 0m;
            foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt currBst in this.Beistellungen)
            {
                if (currBst.Typ == WaWi.Artikel.Artikelstamm.BeistellartikelObjektTyp.LBS)
                {
                    // Each pass may read Beistellungen from the database again when no list is
                    // resident.
                    if (currBst.ZuschlagEinheit == 0)
                    {
                        wert += (currBst.Artikel.EP + currBst.Zuschlag) * currBst.Menge;
                    }
                    else if (currBst.ZuschlagEinheit == 1)
                    {
                        wert += (currBst.Artikel.EP * (1.0m + currBst.Zuschlag / 100)) * currBst.Menge;
                    }
                }
            }
            this.beistellwert = wert;
        }

        /// <summary>
        /// Sets agnummer directly, without the length check, modified flag or history that
        /// ArbeitsgangNummer applies; CopyForAuftrag uses it to give a copy the master's number.
        /// </summary>
        public string Nummer
        {
            get
            {
                return agnummer;
            }
            set
            {
                this.agnummer = value;
            }
        }

        /// <summary>
        /// Collects, without removing them, the Arbeitskraft resources that are inactive by date or
        /// no longer active. Each resource's costs are refreshed only when WerteAusStamm is set,
        /// and the cost object is always flagged for recalculation.
        /// </summary>
        public List<EigenleistungRessourcen> UpdateKostenEigenleistungRessourcen()
        {
            List<EigenleistungRessourcen> zuLöschendeElRs = new List<EigenleistungRessourcen>();
            foreach (EigenleistungRessourcen elr in this.Eigenleistung.Ressourcen)
            {
                if (this.WerteAusStamm)
                {
                    elr.UpdateKosten();
                }
                this.Kostenobjekt.Modified = true;
                if (elr.Ressource is PPS.Ressourcen.Mitarbeiter.Arbeitskraft)
                {
                    if (!((PPS.Ressourcen.Mitarbeiter.Arbeitskraft)elr.Ressource).AktivLautDatum ||
                        !((PPS.Ressourcen.Mitarbeiter.Arbeitskraft)elr.Ressource).NochAktiv)
                    {
                        zuLöschendeElRs.Add(elr);
                    }
                }
            }
            return zuLöschendeElRs;
        }

        /// <summary>
        /// Walks the resources from last to first, so RemoveEigenleistungRessource does not shift
        /// entries not yet visited. With nichtMehrAktiveLöschen, inactive workers and machine pools
        /// that contain idle machines are removed and reported in messages. Every resource that is
        /// kept gets its costs refreshed, whatever WerteAusStamm is.
        /// </summary>
        public void UpdateKostenEigenleistungRessourcen(bool nichtMehrAktiveLöschen, ref string messages)
        {
            bool zeile = false;
            for (int i = this.Eigenleistung.Ressourcen.Count - 1; i >= 0; i--)
            {
                EigenleistungRessourcen elr = this.Eigenleistung.Ressourcen[i];
                if (nichtMehrAktiveLöschen)
                {
                    if (elr.Ressource is PPS.Ressourcen.Mitarbeiter.Arbeitskraft)
                    {
                        if (!((PPS.Ressourcen.Mitarbeiter.Arbeitskraft)elr.Ressource).AktivLautDatum ||
                            !((PPS.Ressourcen.Mitarbeiter.Arbeitskraft)elr.Ressource).NochAktiv)
                        {
                            if (!zeile)
                            {
                                messages += Sprachtools.Translate("Arbeitsgang: {0} - {1}", Nummer, Bezeichnung) + "\r\n";
                                zeile = true;
                            }
                            messages += "\t" + Sprachtools.Translate("{0}; {1} ({2})", elr.Ressource.Nummer, elr.Ressource.Bezeichnung, Sprachtools.TranslateVar(elr.Ressource.FapTyp.ToString())) + "\r\n";
                            this.Eigenleistung.RemoveEigenleistungRessource(elr);
                            continue;
                        }
                    }
                    // For a pool, one message line is added per removal; it does not print the
                    // Arbeitsgang header that worker removals use.
                    if (elr.Ressource is PPS.Ressourcen.Pool.Maschinenpool)
                    {
                        if (((PPS.Ressourcen.Pool.Maschinenpool)elr.Ressource).EnthaeltStillglMaschinen().Count > 0)
                        {
                            messages += Sprachtools.Translate("Maschinenpool: {0} - {1}", ((PPS.Ressourcen.Pool.Maschinenpool)elr.Ressource).Nummer, ((PPS.Ressourcen.Pool.Maschinenpool)elr.Ressource).Bezeichnung + "\r\n");
                            this.Eigenleistung.RemoveEigenleistungRessource(elr);
                            continue;
                        }
                    }


                }
                elr.UpdateKosten();
                this.Kostenobjekt.Modified = true;
            }
        }

        /// <summary>
        /// Resets the four totals and then adds up over the resources that are set. Without
        /// WerteAusStamm, each resource's own cost object is added field by field. With it, the
        /// assignment values are used: KostenTSminLohn goes to TWP, KostenTSminMasch to TMP and
        /// KostenTAmin to TS. Two assignments with KostenTSminLohn 10 and 5 give KostenTWP 15.
        /// </summary>
        private void Kostenberechnung()
        {
            kostenobjekt.KostenTWP = 0;
            kostenobjekt.KostenTMP = 0;
            kostenobjekt.KostenTS = 0;
            kostenobjekt.KostenFix = 0;
            foreach (EigenleistungRessourcen elr in Eigenleistung.Ressourcen)
            {
                if (elr.Ressource != null)
                {
                    // The flag is read inside the loop, so all resources use the same source
                    // within one call.
                    if (!werteAusStamm)
                    {
                        kostenobjekt.KostenTMP += elr.Ressource.Kostenobjekt.KostenTMP;
                        kostenobjekt.KostenTWP += elr.Ressource.Kostenobjekt.KostenTWP;
                        kostenobjekt.KostenTS += elr.Ressource.Kostenobjekt.KostenTS;
                        kostenobjekt.KostenFix += elr.Ressource.Kostenobjekt.KostenFix;
                    }
                    else
                    {
                        kostenobjekt.KostenTWP += elr.KostenTSminLohn;
                        kostenobjekt.KostenTMP += elr.KostenTSminMasch;
                        kostenobjekt.KostenTS += elr.KostenTAmin;
                        kostenobjekt.KostenFix += elr.KostenFix;
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access with this record's IsNew state and then kept; Load resets the
        /// field so the next access rebuilds it. Never returns null.
        /// </summary>
        public Eigenleistung Eigenleistung
        {
            get { return eigen ?? (eigen = new Eigenleistung(this, IsNew)); }
        }

        /// <summary>
        /// Gibt zurück ob das hinzufügen/verändern einer Ressource des Arbeitsgangs möglich ist.
        /// Wenn sie möglich ist wird ausserdem das ArbeitsgangObjekt entprechend verändert
        /// </summary>
        public bool ArbeitsgangValidateRessource(EigenleistungRessourcen elr, bool hinzufügen)
        {
            // Delegates to Eigenleistung.ValidateRessourcen, which can also change the object. A
            // resource-exists exception is rethrown as an ApplicationException with the same
            // message.
            try
            {
                if (this.Eigenleistung.ValidateRessourcen(elr, hinzufügen))
                {
                    return true;
                }
                return false;
            }
            catch (ArbeitsgangRessourceExistException ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Delegates to the Eigenleistung; its ApplicationExceptions are rethrown as plain
        /// ApplicationExceptions with the same message.
        /// </summary>
        public void AddEigenleistungRessource(EigenleistungRessourcen elr)
        {
            if (this.Eigenleistung == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Es existiert keine Eigenleistung!"));
            }
            try
            {
                this.Eigenleistung.AddEigenleistungRessource(elr);
            }
            catch (ApplicationException ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// Gibt die Technologieeinträge zurück, in denen der AG ein Komponenteneintrag ist (inkl. erzeugten Fertigungsaufträgen!)
        /// </summary>
        internal List<VerwendetInTechnologieEntry> VerwendetInTechnologieEntries()
        {
            // Unsaved or unnumbered records get an empty list without a query.
            if (this.ID == 0 || this.isNew || this.Nummer == "")
            {
                return new List<VerwendetInTechnologieEntry>();
            }

            List<VerwendetInTechnologieEntry> result = new List<VerwendetInTechnologieEntry>();

            // The match is by number, so technologies that use any copy of this Arbeitsgang are
            // found. The LEFT JOIN exposes technologies that have a Fertigungsauftrag.
            string comm = "SELECT DISTINCT t.technologieid, t.atechnologienummer, t.abezeichnung AS tbezeichnung, f.auftragid, tp.posnummer " +
                "FROM technologie t JOIN techposition tp ON tp.technologieid = t.technologieid JOIN arbeitsgang ag ON ag.arbeitsgangid = tp.komponentid " +
                "LEFT JOIN Fertigungsauftrag f ON f.technologieid = t.technologieid WHERE ag.aarbeitsgangnummer = '" + DbTools.Escape(this.agnummer) + "' ORDER BY t.technologieid";
            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(comm))
            {
                while (dr.Read())
                {
                    // Rows with an order and technologies whose number is a GUID are skipped. Each
                    // remaining row becomes one entry, with LetzteOberTechnologieID starting at
                    // the technology itself.
                    if (dr.IsDBNull("auftragid") && !PPS.Planung.Technologien.Technologie.IsGUID(dr.GetString("atechnologienummer")))
                    {
                        VerwendetInTechnologieEntry vite = new VerwendetInTechnologieEntry();
                        vite.TechnologieID = dr.GetInt32("technologieid");
                        vite.LetzteOberTechnologieID = vite.TechnologieID;
                        vite.TechnologieNummer = dr.GetString("atechnologienummer");
                        vite.TechnologieBezeichnung = dr.GetString("tbezeichnung");
                        vite.Position = dr.GetString("posnummer");
                        result.Add(vite);
                    }
                }
            }
            return result;
        }
    }
}
