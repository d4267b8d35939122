/*
 * Each instance is one withdrawal or storage record for a production order position and maps to
 * one row of the EntnahmeEinlagerungZuo table; it also serves as an ILagerObjekt. Property setters
 * raise an internal dirty flag only when a value really changes. SaveLazy combines that flag with
 * IstNeu to insert, update or skip the row, and Save always writes. Instances come either from the
 * public constructors, which insert on first save, or from the static loaders, which fill fields
 * through the private constructor and clear the dirty flag last. Create derives a further executed
 * withdrawal for one stock object, Bündeln merges records with equal identifying attributes, and
 * GetEntnommeneMenge sums the executed withdrawals of a material position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseLibrary;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Serials;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using LagerPlatz = WaWi.Artikel.Lagerverwaltung.LagerPlatz;

namespace PPS.Fertigungsaufträge.Lagerverwaltung
{
    public class EntnahmeEinlagerungZuo : ILagerObjekt, IEntnahmeEinlagerungZuo
    {
        #region private Felder

        #region DB

        /// <summary>
        /// Backing list for EntnahmeEinzelobjekte; the setter expects every element to be a
        /// LagerEinzelobjekt because it casts each one to read its MHD.
        /// </summary>
        private ArrayList entnahmeEinzelobjekte = new ArrayList();
        private string aChargennummer = "";
        private string aSeriennummer = "";
        private string aVersion = "";
        private string aZeichnungsNummer = "";
        /// <summary>
        /// The user and connection are captured once at construction from User.Current; dbConn
        /// stays null when no user is current, and Delete, SaveLazy and Create all call through it.
        /// </summary>
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private DatabaseLibrary.DbConnection dbConn;
        private string bearbeiter;
        private string bezeichnung;
        private bool bDurchgeführt, bEntnahme;
        private WertEinheit fpMenge;
        private ZephirDate dateEintrag;
        private ZephirDate dateHerstellung;
        private ZephirDate dateMHD;
        /// <summary>
        /// Deletion is only a flag until SaveLazy runs; then the row is removed instead of written.
        /// </summary>
        private bool deleted;
        private decimal ekp;
        private Materialentnahmeschein materialschein;
        /// <summary>
        /// Plain decimal quantity behind the explicit ILagerObjekt.Menge, kept apart from fpMenge;
        /// SaveLazy writes fpMenge, not this value.
        /// </summary>
        private decimal menge;
        private string positionsnummer;
        private bool towerausgelagert;
        private FertigungsauftragPosition fap;
        private LagerPlatz lagerPlatz;
        private Kunde verkaufskonsignationskunde;
        /// <summary>
        /// Dirty flag read by SaveLazy to decide whether an existing row needs an UPDATE; most
        /// setters raise it only on a real change.
        /// </summary>
        private bool isModified;
        /// <summary>
        /// Chooses INSERT over UPDATE in SaveLazy; it stays false for loaded rows because the
        /// private constructor never sets it.
        /// </summary>
        private bool neu;
        private int auftragID;
        private int entnahmeVorschlagID;
        /// <summary>
        /// Public field that also backs the EtikettenProCharge property; writing the field directly
        /// skips the dirty flag.
        /// </summary>
        public int etikettenProCharge;
        private int gebindeID;
        private int lagerPlatzID;
        private int leoID;
        private int materialentnahmescheinID;
        private int positionID;
        private int verkaufskonsignationskundeID;
        private int zuoID;
        /// <summary>
        /// Filled only by the loaders from the joined gebinde table and never written back by
        /// SaveLazy.
        /// </summary>
        public string GebindeNummer = "";

        #endregion
        
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Used only by the static loaders through object initializers, so neu stays false and a
        /// later save updates the existing row.
        /// </summary>
        private EntnahmeEinlagerungZuo()
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            if (user != null)
            {
                dbConn = user.Datenbankverbindung;
                bearbeiter = user.ToString();
            }
        }

        /// <summary>
        /// Runs the four-argument constructor first, which resets materialentnahmescheinID to 0,
        /// and only then stores the given slip ID.
        /// </summary>
        public EntnahmeEinlagerungZuo(FertigungsauftragPosition Fap, int AuftragID,
            int LagerPlatzID, WertEinheit Menge, int MaterialscheinID)
            : this(Fap, AuftragID, LagerPlatzID, Menge)
        {
            materialentnahmescheinID = MaterialscheinID;
        }

        /// <summary>
        /// Creates a record that is not yet in the database; the first SaveLazy call inserts it and
        /// stores the new ZuoID.
        /// </summary>
        public EntnahmeEinlagerungZuo(FertigungsauftragPosition Fap, int AuftragID,
            int LagerPlatzID, WertEinheit Menge)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            if (user != null)
            {
                dbConn = user.Datenbankverbindung;
                bearbeiter = user.ToString();
            }

            neu = true;
            auftragID = AuftragID;
            // Guarded because the Auftragsposition setter reads value.ID and would throw on null;
            // with a null Fap, positionID stays 0.
            if (Fap != null)
                this.Auftragsposition = Fap;
            lagerPlatzID = LagerPlatzID;
            // Goes through the Menge setter, so the quantity counts as a change just like every
            // other assignment here.
            this.Menge = Menge;
            materialentnahmescheinID = 0;
            aSeriennummer = "";
            aChargennummer = "";
            aZeichnungsNummer = "";
            gebindeID = 0;
            aVersion = "";
            // Set last so the record counts as modified even if no setter above changed a value.
            isModified = true;
        }

        /// <summary>
        /// Always returns null for this record type.
        /// </summary>
        public LagerPlatz LagerplatzVgPos
        {
            get { return null; }
        }

        #endregion

        #region Properties

        public Kunde Verkaufskonsignationskunde
        {
            get { return verkaufskonsignationskunde; }
            set { verkaufskonsignationskunde = value; }
        }

        public Geschäftspartner Geschäftspartner
        {
            get { return null; }
            set { }
        }

        public Lieferant Hersteller { get; set; }

        public Lieferant Lieferant { get; set; }

        /// <summary>
        /// Resolves the storage place lazily from lagerPlatzID and caches the object.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get
            {
                // Reloads when nothing is cached or when LagerplatzID was changed after the cached
                // place was fetched, so the cache follows the ID.
                if (lagerPlatz == null || lagerPlatz.ID != lagerPlatzID)
                    lagerPlatz = LagerManager.GetLagerPlatz(lagerPlatzID);

                return lagerPlatz;
            }
        }

        public WertEinheit Menge
        {
            get { return this.fpMenge; }
            set
            {
                if (fpMenge == value) return;

                isModified = true;
                fpMenge = value;
            }
        }

        /// <summary>
        /// Same-day assignments are ignored: a new ZephirDate with the same Datum leaves the value
        /// and the dirty flag unchanged.
        /// </summary>
        public ZephirDate Eintrag
        {
            get { return dateEintrag; }
            set
            {
                if (dateEintrag == value) return;
                // Only skips when both old and new values are non-null; assigning null over an
                // existing date, or a date over null, is stored and marks the record dirty.
                if (dateEintrag != null && (value != null && value.Datum == dateEintrag.Datum)) return;

                isModified = true;
                dateEintrag = value;
            }
        }

        /// <summary>
        /// Compares by position ID, not by reference, so assigning another object for the same
        /// position replaces fap without marking the record dirty.
        /// </summary>
        public FertigungsauftragPosition Auftragsposition
        {
            get { return fap; }
            set
            {
                if (positionID != value.ID)
                    isModified = true;

                fap = value;
                positionID = value.ID;
            }
        }

        public Materialentnahmeschein Materialschein
        {
            // Loads the slip from materialentnahmescheinID on first access when no object was
            // assigned; with ID 0 it returns null or whatever object was assigned.
            get { if (materialschein == null && materialentnahmescheinID != 0) materialschein = new Materialentnahmeschein(materialentnahmescheinID); return materialschein; }
            set
            {
                if (this.materialschein == value) return;

                isModified = true;
                materialschein = value;
            }
        }

        /// <summary>
        /// Explicit interface quantity stored in its own decimal field; it does not change the
        /// WertEinheit quantity behind Menge.
        /// </summary>
        decimal WaWi.Artikel.Serials.ILagerObjekt.Menge
        {
            get { return menge; }
            set
            {
                if (menge == value) return;

                isModified = true;
                menge = value;
            }
        }

        public ZephirDate EinkaufsDatum
        {
            get { return null; }
            set { }
        }

        public ZephirDate HerstellungsDatum
        {
            get { return dateHerstellung; }
            set
            {
                if (dateHerstellung == value) return;
                if (dateHerstellung != null && (value != null &&
                                                dateHerstellung.Datum == value.Datum)) return;

                isModified = true;
                dateHerstellung = value;
            }
        }

        public ZephirDate MHD
        {
            get { return dateMHD; }
            set
            {
                if (dateMHD == value) return;
                if (dateMHD != null && (value != null && dateMHD.Datum == value.Datum)) return;

                isModified = true;
                dateMHD = value;
            }
        }

        public ZephirDate VerfallsDatum
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Reading returns a read-only wrapper, so callers cannot add or remove items without going
        /// through the setter.
        /// </summary>
        public ArrayList EntnahmeEinzelobjekte
        {
            get { return ArrayList.ReadOnly(entnahmeEinzelobjekte); }
            // Replacing the list also derives MHD from it: the earliest MHD among the items wins;
            // an empty list sets MHD to null, and a null list leaves MHD untouched.
            set
            {
                entnahmeEinzelobjekte = value;
                if (entnahmeEinzelobjekte != null)
                {
                    ZephirDate AktuellesMHD = null;
                    foreach (object o in this.entnahmeEinzelobjekte)
                    {
                        // Example: items with MHD 10 March, 2 March and 20 March leave
                        // AktuellesMHD at 2 March after the loop.
                        if (AktuellesMHD == null || ((LagerEinzelobjekt) o).MHD < AktuellesMHD)
                            AktuellesMHD = ((LagerEinzelobjekt) o).MHD;
                    }
                    // Goes through the MHD setter, so a same-day result does not mark the record
                    // dirty.
                    this.MHD = AktuellesMHD;
                }
            }
        }

        public bool IstDeleted
        {
            get { return deleted; }
            set
            {
                if (deleted == value) return;

                isModified = true;
                deleted = value;
            }
        }

        public bool IstEntnahme
        {
            get { return bEntnahme; }
            set
            {
                if (bEntnahme == value) return;

                this.isModified = true;
                bEntnahme = value;
            }
        }

        public bool IstNeu
        {
            get { return neu; }
            set
            {
                if (neu == value) return;
                isModified = true;
                neu = value;
            }
        }

        /// <summary>
        /// Unlike most setters, this one does not touch the dirty flag.
        /// </summary>
        public bool Towerausgelagert
        {
            get { return towerausgelagert; }
            set { towerausgelagert = value; }
        }

        public bool WurdeDurchgeführt
        {
            get { return bDurchgeführt; }
            set
            {
                if (bDurchgeführt == value) return;

                isModified = true;
                bDurchgeführt = value;
            }
        }

        /// <summary>
        /// Unlike most setters, this one does not touch the dirty flag, and SaveLazy does not write
        /// EKP.
        /// </summary>
        public decimal EKP
        {
            get { return ekp; }
            set { ekp = value; }
        }

        public decimal VKP
        {
            get { return 0; }
            set { }
        }

        public int AuftragID
        {
            get { return auftragID; }
        }

        /// <summary>
        /// Database key; 0 until the first insert in SaveLazy, or the loaded ZuoID.
        /// </summary>
        public int ID
        {
            get { return zuoID; }
        }

        public int EntnahmeVorschlagID
        {
            get { return entnahmeVorschlagID; }
            set
            {
                if (entnahmeVorschlagID == value) return;

                isModified = true;
                entnahmeVorschlagID = value;
            }
        }

        public int EtikettenProCharge
        {
            get { return etikettenProCharge; }
            set
            {
                if (etikettenProCharge == value) return;

                isModified = true;
                etikettenProCharge = value;
            }
        }

        public int HerstellerID { get { return 0; } set { } }

        public int GebindeID
        {
            get { return gebindeID; }
            set
            {
                if (gebindeID == value) return;

                isModified = true;
                gebindeID = value;
            }
        }

        public int LagerEinzelobjektID
        {
            get { return leoID; }
            set
            {
                if (leoID == value) return;

                isModified = true;
                leoID = value;
            }
        }

        public int LagerplatzID
        {
            get { return lagerPlatzID; }
            set
            {
                if (lagerPlatzID == value) return;

                isModified = true;
                lagerPlatzID = value;
            }
        }

        public int LieferantID { get { return 0; } set { } }

        /// <summary>
        /// Only changed through Auftragsposition or the loaders; the setter of that property keeps
        /// positionID and fap in step.
        /// </summary>
        public int PositionID { get { return positionID; } }

        public int VerkaufskonsignationskundeID
        {
            get { return verkaufskonsignationskundeID; }
            set { verkaufskonsignationskundeID = value; }
        }

        public string Bearbeiter
        {
            get { return bearbeiter; }
            set
            {
                if (bearbeiter == value) return;

                isModified = true;
                bearbeiter = value;
            }
        }

        public string Bemerkungen
        {
            get { return ""; }
            set
            {
            }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set
            {
                if (bezeichnung == value) return;

                isModified = true;
                bezeichnung = value;
            }
        }

        public string Charge
        {
            get { return aChargennummer; }
            set
            {
                if (aChargennummer == value) return;

                isModified = true;
                aChargennummer = value;
            }
        }

        /// <summary>
        /// Goes through the lazy Lagerplatz getter, which may query the storage manager; an
        /// unresolved place yields an empty string.
        /// </summary>
        public string LagerPlatzBezeichnungKomplett
        {
            get { return Lagerplatz != null ? Lagerplatz.FullName : ""; }
        }

        public string LagerPlatzNummerKomplett
        {
            get { return Lagerplatz != null ? Lagerplatz.FullNumber : ""; }
        }

        public string MengeEinkaufseinheitAnzeige
        {
            get { return ""; }
        }

        /// <summary>
        /// Formats only the number of the WertEinheit quantity.
        /// </summary>
        public string MengeLagereinheitAnzeige
        {
            get { return Format.NKSMinAnzeige(this.Menge); }
        }

        public string MengePPSeinheitAnzeige
        {
            get { return ""; }
        }
        
        public string Positionsnummer
        {
            get { return positionsnummer; }
            set
            {
                if (positionsnummer == value) return;

                isModified = true;
                positionsnummer = value;
            }
        }

        public string Serial
        {
            get { return aSeriennummer; }
            set
            {
                if (aSeriennummer == value) return;

                isModified = true;
                aSeriennummer = value;
            }
        }

        public string Version
        {
            get { return aVersion; }
            set
            {
                if (aVersion == value) return;

                isModified = true;
                aVersion = value;
            }
        }

        public string Zeichnungsnummer
        {
            get { return aZeichnungsNummer; }
            set
            {
                if (aZeichnungsNummer == value) return;

                isModified = true;
                aZeichnungsNummer = value;
            }
        }

        #endregion

        #region public Methoden

        /// <summary>
        /// Writes a separate, already executed withdrawal record for the single stock object LeoID,
        /// copying position, order, storage place and descriptive data from this record; this
        /// record itself is not changed or saved.
        /// </summary>
        public void Create(int LeoID, decimal Menge)
        {
            // The stock object's variant supplies the base article used to convert the given
            // quantity from the sales unit into the PPS unit.
            var variante = Variante.Load(new LagerEinzelobjekt(LeoID).VariantenID);
            // The public constructor is used so the copy is new and the following Save inserts it
            // rather than updating this record's row.
            var newNummernzuordnung = new EntnahmeEinlagerungZuo(this.fap, this.auftragID, this.lagerPlatzID,
                new WertEinheit(variante.BasisArtikel.VkEinheitZuPpsEinheit(Menge), variante.BasisArtikel.PPSEinheit))
            {
                LagerEinzelobjektID = LeoID,
                positionID = this.positionID,
                Bearbeiter = Bearbeiter,
                Bemerkungen = Bemerkungen,
                Bezeichnung = Bezeichnung,
                Charge = Charge,
                EinkaufsDatum = EinkaufsDatum, Eintrag = new ZephirDate(dbConn.GetDateTime(false)),
            };

            // When this record has a withdrawal proposal, the copy gets a proposal of its own with
            // the same variant, place, position and material position but a zero quantity in the
            // copy's unit.
            if (EntnahmeVorschlagID != 0)
            {
                var ev = new Entnahmevorschlag(entnahmeVorschlagID);

                newNummernzuordnung.EntnahmeVorschlagID =
                    new Entnahmevorschlag(ev.VarID, ev.LagerPlatzID, ev.FapID,
                        new WertEinheit(0, newNummernzuordnung.Menge.AktEinheit), ev.MatPosID).ID;
            }

            // The copy is always marked as a withdrawal and as executed, whatever this record's
            // flags are.
            newNummernzuordnung.IstEntnahme = true;
            newNummernzuordnung.Lieferant = Lieferant;
            // Reading Materialschein may load the slip by ID; SaveLazy then takes the copy's slip
            // ID from this object.
            newNummernzuordnung.Materialschein = Materialschein;
            newNummernzuordnung.Positionsnummer = Positionsnummer;
            newNummernzuordnung.Serial = Serial;
            newNummernzuordnung.GebindeID = GebindeID;
            newNummernzuordnung.VerfallsDatum = VerfallsDatum;
            newNummernzuordnung.MHD = MHD;
            newNummernzuordnung.Version = Version;
            newNummernzuordnung.VKP = VKP;
            newNummernzuordnung.WurdeDurchgeführt = true;
            newNummernzuordnung.Zeichnungsnummer = Zeichnungsnummer;

            // Save forces the dirty flag before SaveLazy, so the copy is inserted with a fresh
            // ZuoID.
            newNummernzuordnung.Save();
        }

        /// <summary>
        /// Removes the row immediately by ZuoID; for a record never saved, ID is 0.
        /// </summary>
        public void Delete()
        {
            dbConn.DeleteRow("EntnahmeEinlagerungZuo", "ZuoID=" + ID);
        }

        /// <summary>
        ///     Speichert die geändert Nummenzuordnung in die Datenbank
        /// </summary>
        public void Save()
        {
            // Forcing the flag makes an existing row always receive an UPDATE, even when no setter
            // registered a change.
            isModified = true;
            SaveLazy();
        }

        /// <summary>
        /// Writes the record only when needed: a deleted flag removes the row, a new record is
        /// inserted, and an existing one is updated only when dirty. Any failure is rethrown as an
        /// ApplicationException that carries only the translated message of the cause.
        /// </summary>
        public void SaveLazy()
        {
            // Deletion wins over every other state and skips building the parameters.
            if (deleted)
            {
                Delete();
                return;
            }

            try
            {
                // A slip ID of 0 is filled from an assigned Materialschein object; since the
                // getter cannot load by ID 0, only an explicitly assigned slip supplies it here.
                if (materialentnahmescheinID == 0)
                    materialentnahmescheinID = this.Materialschein == null ? 0 : this.Materialschein.ID;

                // Zero IDs for slip, container and stock object go through NullsafeInt; the
                // quantity is stored as value and unit in two columns.
                var p = new ParameterArray(new[]
                {
                    new Parameter("PositionID", PositionID),
                    new Parameter("AuftragID", AuftragID),
                    new Parameter("MaterialentnahmescheinID", DbConnection.NullsafeInt(materialentnahmescheinID)),
                    new Parameter("bEntnahme", IstEntnahme),
                    new Parameter("bDurchgefuehrt", bDurchgeführt),
                    new Parameter("aSeriennummer", Serial),
                    new Parameter("aChargennummer", Charge),
                    new Parameter("aZeichnungsnummer", Zeichnungsnummer),
                    new Parameter("aVersion", Version),
                    new Parameter("GebindeID", DbConnection.NullsafeInt(GebindeID)),
                    new Parameter("fpMenge", Menge.Wert),
                    new Parameter("fpMengeWE", Menge.AktEinheit),
                    new Parameter("dateEintrag", Eintrag),
                    new Parameter("LagerplatzID", lagerPlatzID),
                    new Parameter("aBearbeiter", bearbeiter),
                    new Parameter("LagerEinzelobjektID", DbConnection.NullsafeInt(LagerEinzelobjektID))
                });

                // Withdrawals store the proposal ID, storage records the production date; the
                // other column is not part of the written values.
                if (IstEntnahme)
                    p.Add(new Parameter("entnahmeVorschlagID", DbConnection.NullsafeInt(entnahmeVorschlagID)));
                else
                    p.Add(new Parameter("dateHerstellung", dateHerstellung));

                // MHD is written for both withdrawals and storage records.
                p.Add(new Parameter("dateMHD", dateMHD));

                // After the insert, resetting IstNeu raises the dirty flag again, which the later
                // reset to false clears.
                if (IstNeu)
                {
                    zuoID = dbConn.InsertValues_ID("EntnahmeEinlagerungZuo", p.ToArray());
                    IstNeu = false;
                }
                else if (isModified)
                {
                    dbConn.UpdateValues("EntnahmeEinlagerungZuo", "ZuoID=" + ID, p.ToArray());
                }

                // Reached after insert, update or an unchanged record, so a later SaveLazy does
                // nothing until a setter marks a change.
                isModified = false;
            }
            catch (Exception ex)
            {
                // The original exception is not kept as inner exception; only its message is
                // passed into the translated text.
                throw new ApplicationException(
                    Sprachtools.Translate("Fehler beim Speichern der Nummernzuordnung:\n{0}", new object[] { ex.Message }));
            }
        }

        /// <summary>
        /// Merges records into a new list: a record whose Serial, Charge, Zeichnungsnummer, storage
        /// place ID and Version all match an earlier kept record is added to that record's Menge
        /// instead of being listed. Kept records are the input objects themselves, so their
        /// quantities change in place.
        /// </summary>
        public static List<EntnahmeEinlagerungZuo> Bündeln(List<EntnahmeEinlagerungZuo> List)
        {
            var liste = new List<EntnahmeEinlagerungZuo>();

            // Example: A(5, Charge X), B(3, Charge X), C(2, Charge Y) with equal other keys give
            // [A with 8, C]; B is dropped from the result.
            foreach (var entnahmeEinlagerungZuo in List)
            {
                bool istmerged = false;

                // Only the first matching kept record receives the quantity; the break stops the
                // search after a successful addition.
                foreach (var nz in liste)
                {
                    if (entnahmeEinlagerungZuo.Serial == nz.Serial && entnahmeEinlagerungZuo.Charge == nz.Charge &&
                        entnahmeEinlagerungZuo.Zeichnungsnummer == nz.Zeichnungsnummer && entnahmeEinlagerungZuo.lagerPlatzID == nz.lagerPlatzID &&
                        entnahmeEinlagerungZuo.Version == nz.Version)
                    {
                        // If adding the quantities throws, the exception is swallowed and the
                        // search continues with the next kept record; when no addition succeeds,
                        // the record is kept on its own.
                        try
                        {
                            nz.Menge += entnahmeEinlagerungZuo.Menge;
                            istmerged = true;
                            break;
                        }
                        catch
                        {
                        }
                    }
                }

                if (!istmerged)
                    liste.Add(entnahmeEinlagerungZuo);
            }

            return liste;
        }

        /// <summary>
        /// Shorthand for the overload without a storage place filter.
        /// </summary>
        public static WertEinheit GetEntnommeneMenge(Fertigungsauftrag Auftrag, MatZuordnungBase MatPos)
        {
            return GetEntnommeneMenge(Auftrag, MatPos, null);
        }

        /// <summary>
        /// Sums the quantities of the executed withdrawals returned by GetEntnommenesMaterial; the
        /// total starts from the first row's quantity.
        /// </summary>
        public static WertEinheit GetEntnommeneMenge(Fertigungsauftrag Auftrag, MatZuordnungBase MatPos, int? LagerplatzID)
        {
            List<EntnahmeEinlagerungZuo> lszLst = GetEntnommenesMaterial(Auftrag, MatPos, LagerplatzID);
            // Stays null when no row matches, so callers receive null rather than a zero quantity.
            WertEinheit nge = null;

            foreach (EntnahmeEinlagerungZuo enz in lszLst)
            {
                if (enz.WurdeDurchgeführt)
                {
                    if (nge == null)
                        nge = enz.Menge;
                    else
                        nge += enz.Menge;
                }
            }

            // Example: executed rows of 2 and 3 in the same unit yield a total of 5.
            return nge;
        }

        /// <summary>
        /// Shorthand for the overload without a storage place filter.
        /// </summary>
        public static List<EntnahmeEinlagerungZuo> GetEntnommenesMaterial(Fertigungsauftrag Auftrag, MatZuordnungBase MatPos)
        {
            return GetEntnommenesMaterial(Auftrag, MatPos,null);
        }

        /// <summary>
        /// Returns the executed withdrawal records whose proposal belongs to the given material
        /// position and whose slip belongs to the given order, optionally limited to one storage
        /// place.
        /// </summary>
        public static List<EntnahmeEinlagerungZuo> GetEntnommenesMaterial(Fertigungsauftrag Auftrag, MatZuordnungBase MatPos, int? LagerplatzID)
        {
            var entnahmeeinlagerungen = new List<EntnahmeEinlagerungZuo>();

            // A null order or material position yields an empty list without touching the
            // database.
            if (Auftrag != null && MatPos != null)
            {
                try
                {
                    // The inner joins drop rows without a matching proposal or slip; the LEFT JOIN
                    // keeps rows without a container, whose container number then comes back
                    // through GetNullsafeString.
                    string sql = "SELECT e.*,g.aGebindenummer FROM entnahmeeinlagerungzuo e" +
                                 " LEFT JOIN gebinde g ON g.GebindeID = e.GebindeID" +
                                 " JOIN entnahmevorschlag ev ON e.EntnahmevorschlagID=ev.EntnahmevorschlagID AND ev.MatPosID=" + MatPos.MatZuOrdnungID +
                                 " JOIN Materialentnahmeschein m ON e.MaterialentnahmescheinID=m.MaterialentnahmescheinID" +
                                 " AND m.AuftragID=" + Auftrag.ID +
                                 " WHERE e.bDurchgefuehrt=1 AND e.bEntnahme=1";

                    // A null LagerplatzID means every storage place.
                    if (LagerplatzID != null)
                        sql += " AND e.LagerplatzID=" + LagerplatzID;

                    // Uses the static current connection, not the instance connection captured
                    // from the user.
                    using (IDataReaderEx dbReader = DbConnection.Current.getResultReaderEx(sql))
                    {
                        while (dbReader.Read())
                        {
                            // Property setters in the initializer raise the dirty flag, so
                            // isModified = false comes last to mark the loaded record as
                            // unchanged. Position number, stock object ID and position object are
                            // not filled by this query.
                            var newNummernzuordnung = new EntnahmeEinlagerungZuo
                            {
                                auftragID = dbReader.GetInt32("AuftragID"),
                                zuoID = dbReader.GetInt32("ZuoID"),
                                bDurchgeführt = dbReader.GetBoolean("bDurchgefuehrt"),
                                materialentnahmescheinID = dbReader.GetNullsafeInt("MaterialentnahmescheinID", 0),
                                positionID = dbReader.GetInt32("PositionID"),
                                lagerPlatzID = dbReader.GetInt32("LagerplatzID"),
                                IstEntnahme = dbReader.GetBoolean("bEntnahme"),
                                Serial = dbReader.GetString("aSeriennummer"),
                                Charge = dbReader.GetString("aChargennummer"),
                                Zeichnungsnummer = dbReader.GetString("aZeichnungsnummer"),
                                Version = dbReader.GetString("aVersion"),
                                GebindeID = dbReader.GetNullsafeInt("GebindeID", 0),
                                GebindeNummer = dbReader.GetNullsafeString("aGebindenummer"),
                                Menge = WE.GetWertEinheit(dbReader, "fpMenge"),
                                Eintrag = dbReader.GetZephirDate("dateEintrag"),
                                dateHerstellung = dbReader.GetZephirDate("dateHerstellung"),
                                dateMHD = dbReader.GetZephirDate("dateMHD"),
                                entnahmeVorschlagID = dbReader.GetNullsafeInt("entnahmeVorschlagID", 0),
                                Bearbeiter = dbReader.GetString("aBearbeiter"),
                                isModified = false
                            };

                            entnahmeeinlagerungen.Add(newNummernzuordnung);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(
                        Sprachtools.Translate("Fehler beim Laden des entnommenen Materials:\n{0}",
                            new object[] { ex.Message }));
                }
            }
            // Empty when the query matched nothing.
            return entnahmeeinlagerungen;
        }

        /// <summary>
        /// Loads every record of one production order position except those whose bDurchgefuehrt
        /// equals 3; Fap must not be null, since Fap.ID is read before the try block and a failure
        /// there is not wrapped.
        /// </summary>
        public static List<EntnahmeEinlagerungZuo> Load(FertigungsauftragPosition Fap)
        {
            var entnahmeeinlagerungen = new List<EntnahmeEinlagerungZuo>();
            // The join with the position table supplies aPositionsNummer, which is copied into
            // positionsnummer.
            string sql = "SELECT num.*,fap.aPositionsNummer,g.aGebindenummer FROM entnahmeeinlagerungzuo num" +
                         " LEFT JOIN gebinde g ON g.GebindeID = num.GebindeID" +
                         " JOIN fertigungsauftragsposition fap ON num.PositionID=fap.PositionID" +
                         " AND fap.PositionID=" + Fap.ID + " WHERE num.bDurchgefuehrt<>3";

            try
            {
                using (IDataReaderEx dbReader = DbConnection.Current.getResultReaderEx(sql))
                {
                    while (dbReader.Read())
                    {
                        // fap is set to the given position object, so Auftragsposition does not
                        // need another lookup; isModified is reset last after the setters above.
                        var newNummernzuordnung = new EntnahmeEinlagerungZuo
                        {
                            auftragID = dbReader.GetInt32("AuftragID"),
                            zuoID = dbReader.GetInt32("ZuoID"),
                            bDurchgeführt = dbReader.GetBoolean("bDurchgefuehrt"),
                            materialentnahmescheinID = dbReader.GetNullsafeInt("MaterialentnahmescheinID", 0),
                            positionID = dbReader.GetInt32("PositionID"),
                            lagerPlatzID = dbReader.GetInt32("LagerplatzID"),
                            IstEntnahme = dbReader.GetBoolean("bEntnahme"),
                            Serial = dbReader.GetString("aSeriennummer"),
                            Charge = dbReader.GetString("aChargennummer"),
                            Zeichnungsnummer = dbReader.GetString("aZeichnungsnummer"),
                            Version = dbReader.GetString("aVersion"),
                            GebindeID = dbReader.GetNullsafeInt("GebindeID", 0),
                            GebindeNummer = dbReader.GetNullsafeString("aGebindenummer"),
                            Menge = WE.GetWertEinheit(dbReader, "fpMenge"),
                            Eintrag = dbReader.GetZephirDate("dateEintrag"),
                            positionsnummer = dbReader.GetString("aPositionsNummer"),
                            dateHerstellung = dbReader.GetZephirDate("dateHerstellung"),
                            dateMHD = dbReader.GetZephirDate("dateMHD"),
                            entnahmeVorschlagID = dbReader.GetNullsafeInt("entnahmeVorschlagID", 0),
                            Bearbeiter = dbReader.GetString("aBearbeiter"),
                            LagerEinzelobjektID = dbReader.GetNullsafeInt("LagerEinzelobjektID", 0),
                            fap = Fap,
                            isModified = false,
                        };

                        entnahmeeinlagerungen.Add(newNummernzuordnung);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Fehler beim Laden der Nummernzuordnung:\n{0}",
                        new object[] { ex.Message }));
            }
            return entnahmeeinlagerungen;
        }

        /// <summary>
        /// Loads records either by order or by slip; NurNichtDurchgeführt limits the result to rows
        /// with bDurchgefuehrt 0, otherwise only rows with 3 are left out.
        /// </summary>
        public static List<EntnahmeEinlagerungZuo> Load(int AuftragID, int MaterialentnahmescheinID, bool NurNichtDurchgeführt)
        {
            var entnahmeeinlagerungen = new List<EntnahmeEinlagerungZuo>();
            var sb = new StringBuilder()
                .Append("SELECT num.*,fap.aPositionsNummer,g.aGebindenummer")
                .Append(" FROM entnahmeeinlagerungzuo num")
                .Append(" LEFT JOIN gebinde g ON g.GebindeID = num.GebindeID")
                .Append(" JOIN fertigungsauftragsposition fap ON num.PositionID=fap.PositionID")
                .Append(" WHERE bDurchgefuehrt").Append(NurNichtDurchgeführt ? "=0" : "<>3");

            // AuftragID takes precedence: when both IDs are given, the slip ID is ignored, and
            // when both are 0 no order or slip filter is added. Example: Load(0, 17, true) returns
            // the rows of slip 17 that are not yet executed.
            if (AuftragID != 0)
                sb.Append(" AND num.AuftragID=").Append(AuftragID);
            else if (MaterialentnahmescheinID != 0)
                sb.Append(" AND num.MaterialentnahmescheinID=").Append(MaterialentnahmescheinID);

            try
            {
                using (IDataReaderEx dbReader = DbConnection.Current.getResultReaderEx(sb.ToString()))
                {
                    while (dbReader.Read())
                    {
                        // fap is left null here, so Auftragsposition returns null for these
                        // records even though positionID is set.
                        var newNummernzuordnung = new EntnahmeEinlagerungZuo
                        {
                            auftragID = dbReader.GetInt32("AuftragID"),
                            zuoID = dbReader.GetInt32("ZuoID"),
                            bDurchgeführt = dbReader.GetBoolean("bDurchgefuehrt"),
                            materialentnahmescheinID = dbReader.GetNullsafeInt("MaterialentnahmescheinID", 0),
                            positionID = dbReader.GetInt32("PositionID"),
                            lagerPlatzID = dbReader.GetInt32("LagerplatzID"),
                            IstEntnahme = dbReader.GetBoolean("bEntnahme"),
                            Serial = dbReader.GetString("aSeriennummer"),
                            Charge = dbReader.GetString("aChargennummer"),
                            Zeichnungsnummer = dbReader.GetString("aZeichnungsnummer"),
                            Version = dbReader.GetString("aVersion"),
                            GebindeID = dbReader.GetNullsafeInt("GebindeID", 0),
                            GebindeNummer = dbReader.GetNullsafeString("aGebindenummer"),
                            Menge = WE.GetWertEinheit(dbReader, "fpMenge"),
                            Eintrag = dbReader.GetZephirDate("dateEintrag"),
                            positionsnummer = dbReader.GetString("aPositionsNummer"),
                            dateHerstellung = dbReader.GetZephirDate("dateHerstellung"),
                            dateMHD = dbReader.GetZephirDate("dateMHD"),
                            entnahmeVorschlagID = dbReader.GetNullsafeInt("entnahmeVorschlagID", 0),
                            Bearbeiter = dbReader.GetString("aBearbeiter"),
                            LagerEinzelobjektID = dbReader.GetNullsafeInt("LagerEinzelobjektID", 0),
                            isModified = false,
                        };

                        entnahmeeinlagerungen.Add(newNummernzuordnung);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Fehler beim Laden der Nummernzuordnung:\n{0}",
                        new object[] { ex.Message }));
            }
            // Empty when the query matched nothing.
            return entnahmeeinlagerungen;
        }

        #endregion
    }
}
