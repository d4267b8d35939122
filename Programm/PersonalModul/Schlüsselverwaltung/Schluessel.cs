/*
 * Models one key record of the schluessel table that belongs to an Ausstattung and holds its
 * serial and batch numbers, status flags, locking group (Schließung), supplier and storage-place
 * IDs. The constructors either insert a new row at once with a placeholder serial, or fill an
 * existing row through Load. Property setters pass changes to a lazily created DatensatzHistory
 * and set the modified flag unless a load is in progress. Save writes every field back in one
 * UpdateValues call, then saves the Schließung and the history; Delete removes the row and logs
 * the removal on the key and its Ausstattung. Many read-only properties query the database on each
 * access, including the default lending places found by storage-area name, so they reflect the
 * current database state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Mgmt.Personal.Gebäudemanagement;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.Schlüsselverwaltung
{
    /// <summary>
    /// The modified, isnew and deleted flags drive Save, Discard and Delete, and isLoading keeps
    /// Load from marking the object as changed; the object adds itself to its Ausstattung's
    /// Schlüssel list in every constructor that has an Ausstattung.
    /// </summary>
    public class Schlüssel : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// These static strings are translated once, when the type is initialised, so they keep the
        /// language that was active at that moment.
        /// </summary>
        public static String AktivString = Sprachtools.Translate("Aktiv");
        public static Color AkitvColor = Color.LightGreen;
        public static String DefektString = Sprachtools.Translate("Defekt");
        public static String VerlorenString = Sprachtools.Translate("Verloren");
        public static String GeneralschlüsselString = Sprachtools.Translate("Generalschlüssel");
        public static String FreierZugangString = Sprachtools.Translate("Freier Zugang");
        /// <summary>
        /// No connection is stored; each access returns DbConnection.Current, and the static
        /// members below use DbConnection.Current directly.
        /// </summary>
        protected DbConnection dbConn { get { return DbConnection.Current; } }


        #region Members
        /// <summary>
        /// Set only by the loading and copy constructors; Load passes it on when it has to build
        /// the Ausstattung itself.
        /// </summary>
        User user;
        Ausstattung.Ausstattung ausstattung;
        /// <summary>
        /// Checked by Load before it constructs the owning Ausstattung; the ID-only constructor
        /// sets it to false.
        /// </summary>
        bool loadAusstattungIfNull = true;
        protected DatensatzHistory history = null;
        /// <summary>
        /// Created on first use; Save sets the field back to null, so changes after a save are
        /// collected in a fresh history.
        /// </summary>
        public DatensatzHistory History
        {
            get
            {
                if (history == null)
                    history = new DatensatzHistory(HistoryModul.Schlüssel, this);
                return history;
            }
        }

        /// <summary>
        /// Holds 0 when the ID given to the private ID setter is not valid, and the ID getter
        /// returns 0 for any invalid value.
        /// </summary>
        int schlüsselID;//Datenbankfeld SchluesselID
        int ausstattungsID;
        int ausleiheID;
        int variantenID;
        int lagervarianteID;
        int lagerobjektID;
        int lieferantID;
        int quellLagerplatzID;
        int lagerplatzID;

        object variante;
        Schließung schließung;

        /// <summary>
        /// modified is set through SetModified and cleared by Save, Discard and Delete; isnew is
        /// true only between the inserting constructor and the first successful Save.
        /// </summary>
        bool modified;
        bool deleted;
        bool isnew;

        bool isAktiv;
        bool isDefekt;
        bool isVerloren;

        /// <summary>
        /// True only while the loading constructors run Load, so the setters Load calls do not set
        /// the modified flag.
        /// </summary>
        bool isLoading;

        string seriennummer;
        string charge;
        string bezeichnung;
        int typID;
        string bemerkungen;
        decimal einkaufspreis;
        ZephirDate kaufdatum;
        Schlüsselstatus status;
        Schlüsselaktion aktion;
        #endregion
        #region Properties
        public Ausstattung.Ausstattung Ausstattung
        {
            get { return ausstattung; }
        }

        /// <summary>
        /// Returns 0 for any value DatensatzToolkit.IsValidID rejects; the private setter is
        /// reached through SetID.
        /// </summary>
        public int ID
        {
            get
            {
                if (DatensatzToolkit.IsValidID(schlüsselID))
                    return schlüsselID;
                return 0;
            }
            private set
            {
                if (DatensatzToolkit.IsValidID(value))
                    schlüsselID = value;
                else
                    schlüsselID = 0;
            }
        }
        public int AusstattungsID
        {//Datenbankfeld AusstattungID
            get { return ausstattungsID; }
            set { ausstattungsID = value; }
        }
        /// <summary>
        /// Like most setters below, it logs to the history only when the value differs, but calls
        /// SetModified even for an equal value.
        /// </summary>
        public int AusleiheID
        {
            get { return ausleiheID; }
            set
            {
                if (value != ausleiheID)
                    UpdateHistory("Ausleihe", ausleiheID, value);
                SetModified();
                ausleiheID = value;
            }
        }
        /// <summary>
        /// A new Ausleihe object is built on each access from the current Ausstattung and ID; no
        /// lending ID gives null.
        /// </summary>
        public Ausstattung.Ausleihe Ausleihe
        {
            get
            {
                if (ausleiheID <= 0)
                    return null;
                return new Ausstattung.Ausleihe(ausstattung, ausleiheID);
            }
        }
        /// <summary>
        /// Runs three scalar queries on the lending row. A company name wins; otherwise first and
        /// last name are joined with a space, so first "A" and last "B" give "A B". With no valid
        /// lending ID, or all three empty, the result is an empty string.
        /// </summary>
        public string Besitzer
        {
            get
            {
                if (DatensatzToolkit.IsValidID(AusleiheID))
                {
                    string firma = DbTools.ToNullsafeString(dbConn.getScalar(string.Format("SELECT aFirm FROM ausleihe WHERE AusleiheID={0}", AusleiheID)), "");
                    string vname = DbTools.ToNullsafeString(dbConn.getScalar(string.Format("SELECT aVorname FROM ausleihe WHERE AusleiheID={0}", AusleiheID)), "");
                    string nname = DbTools.ToNullsafeString(dbConn.getScalar(string.Format("SELECT aNachname FROM ausleihe WHERE AusleiheID={0}", AusleiheID)), "");
                    if (!string.IsNullOrEmpty(firma))
                        return firma;
                    else if (!string.IsNullOrEmpty(vname) || !string.IsNullOrEmpty(nname))
                        return vname + " " + nname;
                }
                return "";
            }
        }
        public int VariantenID
        {//FK
            get { return variantenID; }
            set { variantenID = value; }
        }
        public int LagervarianteID
        {//FK
            get { return lagervarianteID; }
            set { lagervarianteID = value; }
        }
        public int LagerObjektID
        {//FK
            get { return lagerobjektID; }
            set { lagerobjektID = value; }
        }

        /// <summary>
        /// Assigning the locking group sets no modified flag and writes no history entry; Save
        /// persists its ID as BerechtigungsgruppenID.
        /// </summary>
        public Schließung Schließung
        {
            get
            {
                return schließung;
            }

            set
            {
                if (value == null)
                {
                    schließung = null;
                    return;
                }
                schließung = value;
            }
        }
        /// <summary>
        /// The history field name passed to UpdateHistory is the label under which the change is
        /// recorded.
        /// </summary>
        public string Seriennummer
        {//Datenbankfeld aSeriennummer
            get { return seriennummer; }
            set
            {
                if (value != seriennummer)
                    UpdateHistory("Seriennummer", seriennummer, value);
                SetModified();
                seriennummer = value;
            }
        }
        public string Charge
        {//Datenbankfeld aCharge
            get { return charge; }
            set
            {
                if (value != charge)
                    UpdateHistory("Chargennummer", charge, value);
                SetModified();
                charge = value;
            }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set
            {
                if (value != bezeichnung)
                    UpdateHistory("Bezeichnung", bezeichnung, value);
                SetModified();
                bezeichnung = value;
            }
        }
        public Schlüsselstatus Status
        {
            get { return status; }
            set
            {
                if (value != status)
                    UpdateHistory("Schlüsselstatus", status, value);
                SetModified();
                status = value;
            }
        }
        /// <summary>
        /// Not written by Save, not read by Load and not copied by the copy constructor; it only
        /// lives in memory.
        /// </summary>
        public Schlüsselaktion Aktion
        {
            get { return aktion; }
            set { aktion = value; }
        }
        /// <summary>
        /// Only non-empty strings count. Serial "123" with empty batch gives Serial, empty serial
        /// with batch "C1" gives Charge, both set give SerialCharge, neither gives Keine.
        /// </summary>
        public ObjektnummerArt ObjektnummerArt
        {
            get
            {
                if (!String.IsNullOrEmpty(Seriennummer) && String.IsNullOrEmpty(Charge))
                    return ObjektnummerArt.Serial;
                if (String.IsNullOrEmpty(Seriennummer) && !String.IsNullOrEmpty(Charge))
                    return ObjektnummerArt.Charge;
                if (!String.IsNullOrEmpty(Seriennummer) && !String.IsNullOrEmpty(Charge))
                    return ObjektnummerArt.SerialCharge;
                return ObjektnummerArt.Keine;
            }
        }

        public string Bemerkungen
        {
            get { return bemerkungen; }
            set
            {
                if (value != bemerkungen)
                    UpdateHistory("Bemerkungen", bemerkungen, value);
                SetModified();
                bemerkungen = value;
            }
        }
        public ZephirDate Kaufdatum
        {
            get { return kaufdatum; }
            set
            {
                if (value != kaufdatum)
                    UpdateHistory("Einkaufsdatum", kaufdatum, value);
                SetModified();
                kaufdatum = value;
            }
        }
        public decimal Einkaufspreis
        {
            get { return einkaufspreis; }
            set
            {
                if (value != einkaufspreis)
                    UpdateHistory("Einkaufspreis", einkaufspreis, value);
                SetModified();
                einkaufspreis = value;
            }
        }
        /// <summary>
        /// Null when no Schließung is attached. Each permission gives "Kennzeichen - Bezeichnung",
        /// or the Kennzeichen alone when the description is empty, in the order of the permission
        /// collection.
        /// </summary>
        public List<string> Schließanlagen
        {
            get
            {
                if (schließung == null)
                    return null;
                List<string> ausgabe = new List<string>();
                foreach (Schließberechtigung sa in schließung.Schließberechtigungen)
                {
                    string kz = Gebäudemanagement.GetObjectKennzeichen(sa.Schließanlage);
                    string bez = Gebäudemanagement.GetObjectBezeichnung(sa.Schließanlage);
                    ausgabe.Add(!string.IsNullOrEmpty(bez) ? kz + " - " + bez : kz);
                }
                return ausgabe;
            }
        }

        /// <summary>
        /// Unlike Schließanlagen, the raw locking-system objects are returned sorted by
        /// SchließanlagenTyp.
        /// </summary>
        public List<object> SchließanlagenObjekte
        {
            get
            {
                if (schließung == null)
                    return null;
                List<object> ausgabe = new List<object>();
                foreach (Schließberechtigung sa in schließung.Schließberechtigungen.OrderBy(s => s.SchließanlagenTyp))
                {
                    ausgabe.Add(sa.Schließanlage);
                }
                return ausgabe;
            }
        }
        /// <summary>
        /// Returns a translated message when there is no Schließung or no permission; otherwise the
        /// area string of the first permission in collection order, not in the sorted order used by
        /// SchließanlagenObjekte.
        /// </summary>
        public string FirstAnlage
        {
            get
            {
                if (schließung == null)
                    return Sprachtools.Translate("Keine Schließung gefunden.");
                if (SchließanlagenZähler == 0)
                    return Sprachtools.Translate("Keine Schließanlage gefunden.");
                if (schließung.Schließberechtigungen.FirstOrDefault() != null)
                    return Gebäudemanagement.GetObjectBereichString(schließung.Schließberechtigungen.First().Schließanlage);
                return Sprachtools.Translate("Keine Schließanlage gefunden.");
            }
        }
        public int SchließanlagenZähler
        {
            get
            {
                if (schließung == null)
                    return 0;
                return schließung.Schließberechtigungen.Count;
            }
        }

        public object Variante
        {
            get { return variante; }
            set { variante = value; }
        }

        /// <summary>
        /// Reads the image blob of the base article on each access; BasisartikelID is 0 when the
        /// variant is not valid, and an empty or missing blob gives null.
        /// </summary>
        public Image ArtikelBild
        {
            get
            {
                byte[] imgData = dbConn.ReadBlob("basisartikel_bilder", "BLOBBILD", "BasisArtikelID", BasisartikelID);
                if (imgData == null || imgData.Length == 0)
                    return null;
                return Image.FromStream(new MemoryStream(imgData));
            }
        }

        /// <summary>
        /// Looked up from the varianten table on each access; an invalid variant ID or a missing
        /// row gives 0.
        /// </summary>
        public int BasisartikelID
        {
            get
            {
                if (DatensatzToolkit.IsValidID(VariantenID))
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT BasisArtikelID FROM varianten WHERE VariantenID={0}", VariantenID)), 0);
                else
                    return 0;
            }
        }

        /// <summary>
        /// History is logged only for a different value that is also positive, so clearing the
        /// supplier leaves no history entry. Null is stored as 0, so the getter never returns null.
        /// </summary>
        public int? LieferantID
        {
            get { return lieferantID; }
            set
            {
                if (value != lieferantID && value > 0)
                    UpdateHistory("Lieferant", lieferantID, value);
                SetModified();
                if (value == null) { lieferantID = 0; return; }
                lieferantID = (int)value;
            }
        }

        /// <summary>
        /// Null is stored as 0; this setter neither marks the record modified nor writes history.
        /// </summary>
        public int? QuellLagerplatzID
        {
            get { return quellLagerplatzID; }
            set
            {
                if (value == null) { quellLagerplatzID = 0; return; }
                quellLagerplatzID = (int)value;
            }
        }

        /// <summary>
        /// Needs a variant and a non-empty batch. The place is LagerplatzID, which already falls
        /// back to the equipment default place. The serial is compared as given, so an empty serial
        /// matches only rows whose aSeriennummer is empty.
        /// </summary>
        public int AusstattungsLagerobjektID
        {
            get
            {
                if (VariantenID > 0 && !string.IsNullOrEmpty(Charge))
                {
                    int idLagerplatz = LagerplatzID > 0 ? (int)LagerplatzID : AusstattungDefaultLeihlagerplatzID;
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerObjektID FROM lagereinzelobjekte WHERE VariantenID={0} AND LagerplatzID={1} AND aSeriennummer='{2}' AND aChargenNummer='{3}'", VariantenID, idLagerplatz, SqlEscape(Seriennummer), SqlEscape(Charge))), 0);
                }
                return 0;
            }
        }

        /// <summary>
        /// Matches only the variant on the lending default place and ignores serial and batch, so
        /// the first matching storage object is returned.
        /// </summary>
        public int AusleiheLagerobjektID
        {
            get
            {
                if (VariantenID > 0)
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerObjektID FROM lagereinzelobjekte WHERE VariantenID={0} AND LagerplatzID={1}", VariantenID, AusleiheDefaultLeihlagerplatzID)), 0);
                return 0;
            }
        }

        /// <summary>
        /// With a source place the query adds serial and batch filters only for non-empty values;
        /// variant 5, place 7, serial "S1", empty batch gives WHERE VariantenID=5 AND
        /// LagerplatzID=7 AND aSeriennummer='S1'. Without a source place, any place other than the
        /// two default places is accepted.
        /// </summary>
        public int QuellLagerobjektID
        {
            get
            {
                if (VariantenID > 0 && QuellLagerplatzID > 0)
                {
                    string sql = "SELECT LagerObjektID FROM lagereinzelobjekte WHERE ";
                    string where = string.Format(" VariantenID={0} ", VariantenID);
                    where += string.Format("AND LagerplatzID={0} ", QuellLagerplatzID);
                    if (!string.IsNullOrEmpty(Seriennummer))
                        where += "AND aSeriennummer='" + SqlEscape(Seriennummer) + "' ";
                    if (!string.IsNullOrEmpty(Charge))
                        where += "AND aChargenNummer='" + SqlEscape(Charge) + "'";
                    return DbTools.ToNullsafeInt(dbConn.getScalar(sql + where), 0);
                }
                else if (VariantenID > 0)
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerObjektID FROM lagereinzelobjekte WHERE VariantenID={0} AND LagerplatzID<>{1} AND LagerplatzID<>{2}", VariantenID, AusstattungDefaultLeihlagerplatzID, AusleiheDefaultLeihlagerplatzID)), 0);
                return 0;
            }
        }

        /// <summary>
        /// The getter returns the equipment default place whenever the stored ID is invalid, so it
        /// never returns null and Save writes that default when no place was set.
        /// </summary>
        public int? LagerplatzID
        {
            get { return DatensatzToolkit.IsValidID(lagerplatzID) ? lagerplatzID : AusstattungDefaultLeihlagerplatzID; }
            set
            {
                if (value == null) { lagerplatzID = 0; return; }
                lagerplatzID = (int)value;
            }
        }

        /// <summary>
        /// Works on the raw field, not on the falling-back property. A field equal to the equipment
        /// default is looked up directly; otherwise a variant must exist and the place must belong
        /// to the equipment storage area, and then the variant on that place or on the default
        /// place is returned. Every other case gives 0.
        /// </summary>
        public int AusstattungslvID
        {
            get
            {
                if (lagerplatzID == AusstattungDefaultLeihlagerplatzID)
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerVarianteID FROM lagervariante WHERE LagerplatzID={0} AND VariantenID={1}", lagerplatzID, VariantenID)), 0);
                else
                {
                    if (LagervarianteExistiert && lagerplatzID > 0)
                        foreach (System.Collections.IList zeile in dbConn.getmore(string.Format("SELECT LagerplatzID FROM lagerplatz WHERE LagerbereichID={0}", AusstattungLagerbereichID)))
                            if (lagerplatzID == (int)zeile[0])
                                return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerVarianteID FROM lagervariante WHERE (LagerplatzID={0} OR LagerplatzID={1}) AND VariantenID={2}", lagerplatzID, AusstattungDefaultLeihlagerplatzID, VariantenID)), 0);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Mirrors AusstattungslvID for the lending area, but the loop also accepts any row when
        /// the property LagerplatzID equals the lending default place.
        /// </summary>
        public int AusleihelvID
        {
            get
            {
                if (lagerplatzID == AusleiheDefaultLeihlagerplatzID)
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerVarianteID FROM lagervariante WHERE LagerplatzID={0} AND VariantenID={1}", lagerplatzID, VariantenID)), 0);
                else
                {
                    if (LagervarianteExistiert && lagerplatzID > 0)
                    {
                        foreach (System.Collections.IList zeile in dbConn.getmore(string.Format("SELECT LagerplatzID FROM lagerplatz WHERE LagerbereichID={0}", AusleiheLagerbereichID)))
                            if (lagerplatzID == (int)zeile[0] || LagerplatzID == AusleiheDefaultLeihlagerplatzID)
                                return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagerVarianteID FROM lagervariante WHERE (LagerplatzID={0} OR LagerplatzID={1}) AND VariantenID={2}", lagerplatzID, AusleiheDefaultLeihlagerplatzID, VariantenID)), 0);
                    }
                    else
                        return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// The ID is always included because "0" is not empty; ID 12, empty serial and description
        /// "Tür" give "12 - Tür".
        /// </summary>
        public string DataString
        {
            get
            {
                return String.Join(" - ", new String[] { ID.ToString(), Seriennummer, Bezeichnung }.Where(s => !String.IsNullOrEmpty(s)));
            }
        }
        /// <summary>
        /// Serial "A1", batch "C2" and description "X" give "A1 • C2 - X"; with neither number and
        /// description "X" the result is " - X", and with nothing set it is an empty string.
        /// </summary>
        public string DataStringOhneID
        {
            get
            {
                string s;
                switch (ObjektnummerArt)
                {
                    case ObjektnummerArt.Serial:
                        s = Seriennummer;
                        break;
                    case ObjektnummerArt.Charge:
                        s = Charge;
                        break;
                    case ObjektnummerArt.SerialCharge:
                        s = Seriennummer + " • " + Charge;
                        break;
                    default:
                        s = "";
                        break;
                }
                if (!string.IsNullOrEmpty(Bezeichnung))
                    s += " - " + Bezeichnung;
                return s;
            }
        }

        public bool Modified
        {
            get { return modified; }
        }
        public bool IsNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// Marks the record modified but writes no history entry, unlike the defect and lost flags.
        /// </summary>
        public bool IsAktiv
        {
            get { return isAktiv; }
            set
            {
                SetModified();
                isAktiv = value;
            }
        }

        public bool IsDefekt
        {
            get { return isDefekt; }
            set
            {
                if (value != IsDefekt)
                    UpdateHistory("Defekt", IsDefekt, value);
                SetModified();
                isDefekt = value;
            }
        }

        public bool IsVerloren
        {
            get { return isVerloren; }
            set
            {
                if (value != isVerloren)
                    UpdateHistory("Verloren", isVerloren, value);
                SetModified();
                isVerloren = value;
            }
        }
        public bool Deleted
        {
            get { return deleted; }
        }

        /// <summary>
        /// Null is stored as 0; this setter does not mark the record modified.
        /// </summary>
        public int? TypID
        {
            get { return typID; }
            set
            {
                if (value == null) { typID = 0; return; }
                typID = (int)value;
            }
        }

        /// <summary>
        /// The setter looks up the type by its exact description and stores 0 when no row matches;
        /// it does not mark the record modified.
        /// </summary>
        public string Typ
        {
            get
            {
                return GetTypByID(typID, dbConn);
            }
            set
            {
                typID = DbTools.ToNullsafeInt(dbConn.getScalar("SELECT SchluesseltypID FROM schluesseltypen WHERE aBez='" + SqlEscape(value) + "'"), 0);
            }
        }

        /// <summary>
        /// A booked-out key shows only that status. Otherwise lent, defect and lost are joined with
        /// " | ", for example "Ausgeliehen | Defekt". "Verfügbar" is added only when no flag
        /// applies and the status is Verfügbar; any other case gives an empty string.
        /// </summary>
        public String KompletterStatusString
        {
            get
            {
                var statuse = new List<string>();
                if (Status == Schlüsselstatus.Ausgebucht)
                    statuse.Add(GetSchlüsselstatusString(Schlüsselstatus.Ausgebucht));
                else
                {
                    if (isAktiv)
                        statuse.Add(GetSchlüsselstatusString(Schlüsselstatus.Ausgeliehen));
                    if (isDefekt)
                        statuse.Add(DefektString);
                    if (isVerloren)
                        statuse.Add(VerlorenString);
                }
                if (statuse.Count == 0 && Status == Schlüsselstatus.Verfügbar)
                    statuse.Add(GetSchlüsselstatusString(Schlüsselstatus.Verfügbar));
                return String.Join(" | ", statuse);
            }
        }

        /// <summary>
        /// Booked-out wins over all flags; then lent and defect choose the branch and lost picks
        /// the lighter or darker shade. Only an available key with no flags is light green; any
        /// other status without flags is white.
        /// </summary>
        public Color KompletterStatusFarbe
        {
            get
            {
                if (Status == Schlüsselstatus.Ausgebucht)
                    return Color.LightGray;
                if (isAktiv)
                {
                    if (isDefekt)
                    {
                        if (isVerloren)
                            return Color.LightCoral;
                        return Color.IndianRed;
                    }
                    else
                    {
                        if (isVerloren)
                            return Color.LightSalmon;
                        return Color.Gold;
                    }
                }
                else
                {
                    if (isDefekt)
                    {
                        if (isVerloren)
                            return Color.Tomato;
                        return Color.Firebrick;
                    }
                    else
                    {
                        if (isVerloren)
                            return Color.DarkOrange;
                        if (Status != Schlüsselstatus.Verfügbar)
                            return Color.White;
                        return Color.LightGreen;
                    }
                }
            }
        }
        public string Schlüsseltyp
        {
            get { return GetTypByID(typID, dbConn); }
        }

        /// <summary>
        /// Queried on each access: the place in the area described as Ausstattung, whose area
        /// number is not 'S', at the storage location numbered '0'. The other three static
        /// properties use the same pattern for the lending area and for the area IDs.
        /// </summary>
        public static int AusstattungDefaultLeihlagerplatzID
        {
            get
            {
                return DbTools.ToNullsafeInt(DbConnection.Current.getScalar("SELECT lp.LagerplatzID FROM lagerplatz lp JOIN lagerbereich lb ON lp.LagerbereichID=lb.LagerbereichID JOIN lagerort lo ON lb.LagerOrtID=lo.LagerOrtID WHERE lo.aNummer='0' AND lb.aNummer<>'S' AND lb.aBez LIKE('Ausstattung')"));
            }
        }

        public static int AusleiheDefaultLeihlagerplatzID
        {
            get
            {
                return DbTools.ToNullsafeInt(DbConnection.Current.getScalar("SELECT lp.LagerplatzID FROM lagerplatz lp JOIN lagerbereich lb ON lp.LagerbereichID=lb.LagerbereichID JOIN lagerort lo ON lb.LagerOrtID=lo.LagerOrtID WHERE lo.aNummer='0' AND lb.aNummer<>'S' AND lb.aBez LIKE('Ausleihe')"));
            }
        }

        public static int AusstattungLagerbereichID
        {
            get
            {
                return DbTools.ToNullsafeInt(DbConnection.Current.getScalar("SELECT lb.LagerbereichID FROM lagerbereich lb JOIN lagerort lo ON lb.LagerOrtID=lo.LagerOrtID WHERE lo.aNummer='0' AND lb.aNummer<>'S' AND lb.aBez LIKE('Ausstattung')"));
            }
        }

        public static int AusleiheLagerbereichID
        {
            get
            {
                return DbTools.ToNullsafeInt(DbConnection.Current.getScalar("SELECT lb.LagerbereichID FROM lagerbereich lb JOIN lagerort lo ON lb.LagerOrtID=lo.LagerOrtID WHERE lo.aNummer='0' AND lb.aNummer<>'S' AND lb.aBez LIKE('Ausleihe')"));
            }
        }
        /// <summary>
        /// True only for a positive raw variant ID with at least one lagervariante row on either
        /// default place or on the current place from LagerplatzID.
        /// </summary>
        public bool LagervarianteExistiert
        {
            get
            {
                return (variantenID > 0 && DbTools.ToNullsafeDecimal(dbConn.getScalar(string.Format("SELECT COUNT(*) FROM lagervariante WHERE VariantenID={0} AND (LagerplatzID={1} OR LagerplatzID={2} OR LagerplatzID={3})", variantenID, AusstattungDefaultLeihlagerplatzID, AusleiheDefaultLeihlagerplatzID, LagerplatzID))) > 0);
            }
        }

        /// <summary>
        /// Counts other keys, this ID excluded, that point to the variant's equipment default or
        /// lending default storage variant, and adds both counts. The guard tests the stored
        /// LagervarianteID, while the counts use the two looked-up IDs.
        /// </summary>
        public int LagervariantenAnzahl
        {
            get
            {
                if (LagervarianteID > 0)
                    return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT COUNT(*) FROM schluessel WHERE LagerVarianteID={0} AND SchluesselID<>{1}", GetAusstattungLeihlagerVarianteID(this, dbConn), ID)), 0) + DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT COUNT(*) FROM schluessel WHERE LagerVarianteID={0} AND SchluesselID<>{1}", GetAusleiheLeihlagerVarianteID(this, dbConn), ID)), 0);
                else
                    return 0;
            }
        }

        /// <summary>
        /// False without a variant, or when either query finds positive stock for the variant on
        /// the current place or a default place; each scalar query takes only the first matching
        /// row.
        /// </summary>
        public bool LagervarianteCanDelete
        {
            get
            {
                if (VariantenID > 0)
                {
                    if ((DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT fpBestand FROM lagervariante WHERE VariantenID={0} AND (LagerplatzID={1} OR LagerplatzID={2})", VariantenID, LagerplatzID, AusstattungDefaultLeihlagerplatzID)), 0) > 0) || (DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT fpBestand FROM lagervariante WHERE VariantenID={0} AND (LagerplatzID={1} OR LagerplatzID={2})", VariantenID, LagerplatzID, AusleiheDefaultLeihlagerplatzID)), 0) > 0))
                        return false;
                    return true;
                }
                return false;
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Inserts the row at once with the next free ID, status Verfügbar and no locking group, so
        /// the later Save can use an UPDATE. Since isLoading is false, the Status setter here marks
        /// the object modified. The key joins the Ausstattung's list before its ID is assigned.
        /// </summary>
        public Schlüssel(Ausstattung.Ausstattung Ausstattung)
        {
            ausstattung = Ausstattung;
            SetModified();
            isnew = true;
            Status = Schlüsselstatus.Verfügbar;
            typID = 0;
            ausstattungsID = Ausstattung.AusstattungsID;
            ausstattung.Schlüssel.Add(this);
            schlüsselID = dbConn.NextAvailableID("schluessel", "SchluesselID");
            string sql = "INSERT INTO schluessel(SchluesselID,AusstattungID,Status,aSeriennummer,BerechtigungsgruppenID)";
            // The placeholder serial is the current local time with spaces, dots and colons
            // stripped, so its digits follow the culture's date format; for example "24.12.2023
            // 14:05:09" becomes 2412202314059 with the leading zero of the minute kept. It is
            // written as a quoted string, so the database receives it as text.
            sql += string.Format("VALUES({0},{1},{2},'{3}',NULL)", ID, ausstattungsID, (int)Status, SqlEscape(System.DateTime.Now.ToString().Replace(" ", "").Replace(".", "").Replace(":", "")));
            // The creation is logged only after the INSERT has run, so a failing insert leaves no
            // creation entry.
            dbConn.nonquery(sql);
            History.LogDatensatzErstellt();
        }

        /// <summary>
        /// While isLoading is true only SetModified is muted; the setters Load calls still pass
        /// their changes to the history.
        /// </summary>
        public Schlüssel(User User, Ausstattung.Ausstattung ausstattung, int SchlüsselID)
        {
            isLoading = true;
            this.ausstattung = ausstattung;
            user = User;
            this.ausstattung.Schlüssel.Add(this);
            schlüsselID = SchlüsselID;
            loadAusstattungIfNull = true;
            Load();
            isLoading = false;
        }

        /// <summary>
        /// Leaves Ausstattung null because Load is told not to build one; Delete later reads the
        /// owning ID from the row when it needs it.
        /// </summary>
        public Schlüssel(int SchlüsselID)
        {
            isLoading = true;
            schlüsselID = SchlüsselID;
            loadAusstattungIfNull = false;//Sonst bekommts Stackoverflow.
            Load();
            isLoading = false;
        }

        /// <summary>
        /// Copies the ID too, so both objects refer to the same row, and isnew stays false, so Save
        /// updates that row. The Ausstattung and Schließung references are shared, not copied. The
        /// copy joins the Ausstattung's list, and the fields set through properties mark it
        /// modified and pass through the history.
        /// </summary>
        public Schlüssel(Schlüssel kopie)
        {
            ausstattung = kopie.ausstattung;
            user = kopie.user;
            ausstattung.Schlüssel.Add(this);
            schlüsselID = kopie.schlüsselID;
            ausstattungsID = kopie.ausstattungsID;
            variantenID = kopie.variantenID;
            lagervarianteID = kopie.lagervarianteID;
            lagerobjektID = kopie.lagerobjektID;
            ausleiheID = kopie.ausleiheID;
            quellLagerplatzID = kopie.quellLagerplatzID;
            lagerplatzID = kopie.lagerplatzID;
            Bezeichnung = kopie.Bezeichnung;
            Seriennummer = kopie.Seriennummer;
            Charge = kopie.Charge;
            Status = kopie.Status;
            Bemerkungen = kopie.Bemerkungen;
            Kaufdatum = kopie.Kaufdatum;
            Einkaufspreis = kopie.Einkaufspreis;
            LieferantID = kopie.lieferantID;
            schließung = kopie.schließung;
            isAktiv = kopie.isAktiv;
            isDefekt = kopie.isDefekt;
            isVerloren = kopie.isVerloren;
            typID = kopie.typID;
            History.LogDatensatzKopiert(kopie);
        }

        /// <summary>
        /// Leaves every field at its default, so ID is 0 and no Ausstattung is attached.
        /// </summary>
        public Schlüssel()
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Every failure, including the missing-row exception thrown inside the try, is replaced by
        /// one exception naming the key ID; the caught exception is not attached.
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx(string.Format("SELECT * FROM schluessel WHERE SchluesselID={0}", ID)))
                {
                    if (!reader.Read())
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));

                    // AusstattungID is read as a full integer value; a missing value gives 0.
                    ausstattungsID = reader.GetNullsafeInt("AusstattungID", 0);
                    Seriennummer = reader.GetString("aSeriennummer");
                    Charge = reader.GetString("aCharge");
                    Bezeichnung = reader.GetString("aBez");
                    Status = (Schlüsselstatus)reader.GetNullsafeInt("Status", 0);
                    Bemerkungen = reader.GetString("aBemerkungen"); ;
                    Kaufdatum = reader.GetZephirDate("dateGekauft");
                    Einkaufspreis = reader.GetDecimal("fpEKP");
                    // Nullable ID columns are stored as 0, the value Save turns back into NULL.
                    VariantenID = reader.GetNullableInt("VariantenID") ?? 0;
                    LagervarianteID = reader.GetNullableInt("LagervarianteID") ?? 0;
                    LagerObjektID = reader.GetNullableInt("LagerObjektID") ?? 0;
                    IsAktiv = reader.GetBoolean("bAktiv");
                    IsDefekt = reader.GetBoolean("bDefekt");
                    IsVerloren = reader.GetBoolean("bVerloren");
                    // A Schließung is built only for a valid group ID; otherwise the property
                    // keeps whatever it already holds.
                    if (DatensatzToolkit.IsValidID(reader.GetNullsafeInt("BerechtigungsgruppenID", 0)))
                        Schließung = new Schließung(reader.GetNullsafeInt("BerechtigungsgruppenID", 0));
                    AusleiheID = reader.GetNullableInt("AusleiheID") ?? 0;
                    LieferantID = reader.GetNullableInt("LieferantID");
                    TypID = reader.GetNullableInt("TypID");
                    QuellLagerplatzID = reader.GetNullableInt("QuelllagerplatzID");
                    LagerplatzID = reader.GetNullableInt("LagerplatzID");
                    // Builds the owning Ausstattung only when none was given, the row names one
                    // and the caller allowed it.
                    if (ausstattung == null && ausstattungsID > 0 && loadAusstattungIfNull)
                        ausstattung = new Ausstattung.Ausstattung(user, ausstattungsID, false, false);
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Schlüssels #{0} aufgetreten.", ID));
            }
        }

        /// <summary>
        /// A new record already exists in the table since its constructor inserted it, so Discard
        /// deletes that row and removes the key from its Ausstattung before the locking group
        /// discards its changes.
        /// </summary>
        public void Discard()
        {
            modified = false;
            if (isnew)
                Delete();
            if (schließung != null)
                schließung.Discard();
        }

        /// <summary>
        /// Writes all columns in one UPDATE. Non-positive IDs become NULL, empty strings replace
        /// null text, and the storage-variant and storage-object links are cleared when the key is
        /// booked out or has no variant. LagerplatzID goes through the property, so the default
        /// place is written when none is set.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.UpdateValues("schluessel", string.Format("SchluesselID={0}", ID),
                                    new Parameter("aSeriennummer", (Seriennummer != null) ? Seriennummer : ""),
                                    new Parameter("aCharge", (Charge != null) ? Charge : ""),
                                    new Parameter("aBez", Bezeichnung),
                                    new Parameter("TypID", (TypID <= 0) ? null : TypID),
                                    new Parameter("AusleiheID", (AusleiheID > 0) ? AusleiheID : null),
                                    new Parameter("LieferantID", (LieferantID <= 0) ? null : LieferantID),
                                    new Parameter("VariantenID", (VariantenID > 0) ? VariantenID : null),
                                    new Parameter("LagervarianteID", (Status == Schlüsselstatus.Ausgebucht || LagervarianteID <= 0 || VariantenID <= 0) ? null : LagervarianteID),
                                    new Parameter("LagerObjektID", (Status == Schlüsselstatus.Ausgebucht || lagerobjektID <= 0 || variantenID <= 0) ? null : lagerobjektID),
                                    new Parameter("Status", Status),
                                    new Parameter("aBemerkungen", (Bemerkungen != null) ? Bemerkungen : ""),
                                    new Parameter("dateGekauft", Kaufdatum),
                                    new Parameter("fpEKP", Einkaufspreis),
                                    new Parameter("bAktiv", isAktiv),
                                    new Parameter("bDefekt", isDefekt),
                                    new Parameter("bVerloren", isVerloren),
                                    new Parameter("BerechtigungsgruppenID", (schließung == null) ? null : schließung.ID),
                                    new Parameter("QuelllagerplatzID", DatensatzToolkit.IsValidID(QuellLagerplatzID) ? QuellLagerplatzID : null),
                                    new Parameter("LagerplatzID", DatensatzToolkit.IsValidID(LagerplatzID) ? LagerplatzID : null));
                // The locking group and the history are saved only after the key row has been
                // committed.
                dbConn.Commit_OBSOLETE();
                if (Schließung != null)
                    schließung.Save();

                History.Save();
                history = null;
                // The addition is logged on the Ausstattung only on the first save of a new key,
                // using the ID-less data string when it is not empty.
                if (isnew)
                    ausstattung.History.LogSchlüsselHinzugefügt(Schlüsseltyp, String.IsNullOrEmpty(DataStringOhneID) ? DataString : DataStringOhneID);
                isnew = false;
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // Any failure is rolled back and wrapped with the serial number in the message,
                // keeping the cause as the inner exception.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Schlüssels {0} aufgetreten.", seriennummer), ex);
            }
        }

        public void SetModified()
        {
            if (isLoading) //Triggert sonst das Speichern im neuen Satz wobei das ganze Zeitgleich noch ein neuer Satz mit gleichen ID's angelegt wird
                return;
            modified = true;
        }

        /// <summary>
        /// A plain cast, so any integer is accepted, including values that no Schlüsselstatus
        /// member has.
        /// </summary>
        public static Schlüsselstatus GetStatusByID(int ID)
        {
            return (Schlüsselstatus)ID;
        }

        /// <summary>
        /// Invalid IDs and unknown types both give an empty string.
        /// </summary>
        public static string GetTypByID(int ID, DbConnection dbConn)
        {
            if (!DatensatzToolkit.IsValidID(ID))
                return "";
            return DbTools.ToNullsafeString(dbConn.getScalar(string.Format("SELECT aBez FROM schluesseltypen WHERE SchluesseltypID={0}", ID)), "");
        }

        /// <summary>
        /// Values outside the three handled statuses give the translated text for an unknown
        /// status.
        /// </summary>
        public static String GetSchlüsselstatusString(Schlüsselstatus status)
        {
            if (status == Schlüsselstatus.Verfügbar)
                return Sprachtools.Translate("Verfügbar");
            if (status == Schlüsselstatus.Ausgeliehen)
                return Sprachtools.Translate("Ausgeliehen");
            if (status == Schlüsselstatus.Ausgebucht)
                return Sprachtools.Translate("Ausgebucht");
            return Sprachtools.Translate("Unbekannter Schlüsselstatus");
        }

        /// <summary>
        /// Reads the first company name column of the customer row; supplier IDs point into the
        /// kunden table.
        /// </summary>
        public String GetLieferantByID(int ID)
        {
            return DbTools.ToNullsafeString(dbConn.getScalar(string.Format("SELECT aFirm1 FROM kunden WHERE KundenID={0}", ID)));
        }

        /// <summary>
        /// SerialCharge combines both translated words with a slash; any unlisted value gives the
        /// translation of "Keine".
        /// </summary>
        public static string GetObjektnummerArtString(ObjektnummerArt art)
        {
            if (art == ObjektnummerArt.Serial)
                return Sprachtools.Translate("Serial");
            else if (art == ObjektnummerArt.Charge)
                return Sprachtools.Translate("Charge");
            else if (art == ObjektnummerArt.SerialCharge)
                return Sprachtools.Translate("Serial") + "/" + Sprachtools.Translate("Charge");
            return Sprachtools.Translate("Keine");
        }

        /// <summary>
        /// The locking group is deleted only when no key row references its ID; this count runs
        /// before this key's own row is deleted.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (schließung != null && DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT COUNT(*) FROM schluessel WHERE BerechtigungsgruppenID={0}", Schließung.ID))) == 0)
                    schließung.Delete();


                // When no Ausstattung is attached, the owning ID is read from the row and an
                // Ausstattung is built for the current user, so the removal can be logged there.
                if (ausstattung == null)
                {
                    int ausstId = DbTools.ToNullsafeInt(dbConn.getScalar(String.Format("SELECT AusstattungID FROM schluessel WHERE SchluesselID={0}", ID)), 0);
                    if (ausstattungsID > 0)
                        ausstattung = new Ausstattung.Ausstattung(User.Current, ausstId);
                }
                if (ausstattung != null && ausstattung.Schlüssel.Contains(this))
                    ausstattung.Schlüssel.Remove(this);

                // The flags are set before the DELETE runs; if a later step throws, the object
                // stays marked deleted and is no longer modified.
                modified = false;
                deleted = true;
                dbConn.nonquery(string.Format("DELETE FROM schluessel WHERE SchluesselID={0}", ID));
                // The fields are still in memory after the DELETE, so the data strings used in
                // both history entries remain available.
                History.LogDatensatzGelöscht(String.IsNullOrEmpty(DataStringOhneID) ? DataString : DataStringOhneID);
                if (ausstattung != null)
                    ausstattung.History.LogSchlüsselEntfernt(Schlüsseltyp, String.IsNullOrEmpty(DataStringOhneID) ? DataString : DataStringOhneID);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Schlüssels {0} aufgetreten.", seriennummer), ex);
            }
        }
        /// <summary>
        /// Only forwards to History, so the first change creates the history object.
        /// </summary>
        void UpdateHistory(string Feld, object OldValue, object NewValue)
        {
            History.OnUpdateValue(Feld, OldValue, NewValue);
        }

        /// <summary>
        /// Doubles single quotes so values can sit inside quoted SQL literals; O'Neil becomes
        /// O''Neil, and null becomes an empty string.
        /// </summary>
        static string SqlEscape(string wert)
        {
            if (wert == null)
                return "";
            return wert.Replace("'", "''");
        }

        /// <summary>
        /// Invalid IDs are ignored and the current ID is kept, whereas the private setter would
        /// store 0.
        /// </summary>
        public void SetID(int ID)
        {
            if (DatensatzToolkit.IsValidID(ID))
                this.ID = ID;
        }

        /// <summary>
        /// Looks up the storage variant of the key's variant on the equipment default place; a
        /// missing row gives 0. The lending counterpart below works the same way.
        /// </summary>
        public static int GetAusstattungLeihlagerVarianteID(Schlüssel sl, DbConnection dbConn)
        {
            return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagervarianteID FROM lagervariante WHERE VariantenID={0} AND LagerplatzID={1}", sl.VariantenID, Schlüssel.AusstattungDefaultLeihlagerplatzID)), 0);
        }
        public static int GetAusleiheLeihlagerVarianteID(Schlüssel sl, DbConnection dbConn)
        {
            return DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT LagervarianteID FROM lagervariante WHERE VariantenID={0} AND LagerplatzID={1}", sl.VariantenID, Schlüssel.AusleiheDefaultLeihlagerplatzID)), 0);
        }

        /// <summary>
        /// Prefers the ID-less data string and falls back to the string with the ID when it is
        /// empty.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DataStringOhneID))
                return DataStringOhneID;
            return DataString;
        }
        /// <summary>
        /// Compares the stored content of two keys. ID, AusstattungsID, Schließung and Aktion are
        /// left out, so a copy or a reloaded key with the same values matches. The strings are
        /// compared with ==, so null and an empty string differ.
        /// </summary>
        public bool CompareKey(Schlüssel sl) //Nicht vorinitialisierte Schlüssel
        {
            if (this.Seriennummer == sl.Seriennummer &&
                this.Charge == sl.Charge &&
                this.Bezeichnung == sl.Bezeichnung &&
                this.TypID == sl.TypID &&
                this.Status == sl.Status &&
                this.Bemerkungen == sl.Bemerkungen &&
                this.Kaufdatum == sl.Kaufdatum &&
                this.Einkaufspreis == sl.Einkaufspreis &&
                this.VariantenID == sl.VariantenID &&
                this.LagervarianteID == sl.LagervarianteID &&
                this.LagerObjektID == sl.LagerObjektID &&
                this.IsAktiv == sl.IsAktiv &&
                this.IsDefekt == sl.IsDefekt &&
                this.IsVerloren == sl.IsVerloren &&
                this.LieferantID == sl.LieferantID &&
                this.AusleiheID == sl.AusleiheID &&
                this.QuellLagerplatzID == sl.QuellLagerplatzID &&
                this.LagerplatzID == sl.LagerplatzID)
                return true;
            return false;
        }

        #endregion
        #region statics
        /// <summary>
        /// Returns every ObjektnummerArt member in the order Enum.GetValues yields them, which is
        /// suited for filling selection lists.
        /// </summary>
        public static ObjektnummerArt[] GetObjektnummerArtValues()
        {
            return (ObjektnummerArt[])Enum.GetValues(typeof(ObjektnummerArt));
        }

        #endregion
    }
}
