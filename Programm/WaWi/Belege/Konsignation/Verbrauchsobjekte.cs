/*
 * Stores and updates rows of the verbrauchsobjekte table, each describing one stock item for
 * consignment consumption reporting: its serial, batch and drawing number, its dates and price,
 * and the purchase and sales documents it belongs to. An object is filled in one of three ways:
 * from a stock single object plus a movement (leokopieren, then speichern inserts a new row at
 * once), from the database by purchase document and position (laden), or with only a stock
 * object's identifying numbers. Later changes go straight to the database. aktualisieren reassigns
 * the sales document, aktualisierenMenge and aktualisierenVerbrauchsmeldung update by ObjektID,
 * and löschen or löschenVerkauf delete rows. verkaufsdatenbestimmen derives the sales document by
 * walking back through the predecessor positions of the movement's article position.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WaWi.Artikel.Serials;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Base;

namespace WaWi.Belege.Konsignation
{
    /// <summary>
    ///     Verbrauchsobjekt eines Artikels
    /// </summary>
    public class Verbrauchsobjekte
    {
        #region Felder

        /// <summary>
        /// Dates are copied from the stock object or read from the row, and speichern writes them
        /// unchanged.
        /// </summary>
        private ZephirDate dateEinkauf;
        private ZephirDate dateHerstellung;
        private ZephirDate dateMHD;
        private ZephirDate dateVerfall;
        /// <summary>
        /// When the object is built from a stock object, this is set from dbConn.GetDate() rather
        /// than from the stock object.
        /// </summary>
        private ZephirDate datumLagerbewegung;
        /// <summary>
        /// Source objects: leo and bo are read only in leokopieren and verkaufsdatenbestimmen, and
        /// lo only in Nummernladen.
        /// </summary>
        private LagerEinzelobjekt leo;
        public Bewegungsobjekt bo;
        private ILagerObjekt lo;
        /// <summary>
        /// Stored as bLoschbar; the constructor that takes flags sets it from its
        /// Lagerobjektvorhanden argument.
        /// </summary>
        private bool löschbar;
        /// <summary>
        /// Inverse of the stored xNullMengeFlag column. laden sets it to the negation of that flag,
        /// and speichern writes 1 only when it is false, the quantity is 0 and there is no
        /// production order position.
        /// </summary>
        public bool nullmengenSperrflag;
        private bool verbrauchsmeldungerstellt;
        /// <summary>
        /// Defaults to the current connection; the load-by-purchase constructor replaces it with
        /// the current user's connection.
        /// </summary>
        private DbConnection dbConn = DbConnection.Current;
        private decimal ekp;

        /// <summary>
        /// Document and position IDs use 0 for none. speichern passes them through NullsafeInt, and
        /// laden reads a database null back as 0.
        /// </summary>
        private decimal menge;
        private int einkaufpositionID;
        private int einkaufsBelegID;
        private int ekfaktorID = 0;
        /// <summary>
        /// Held only in memory: neither laden nor speichern reads or writes it.
        /// </summary>
        private int etikettenProCharge = 0;
        private int fapID;
        private int herstellerID = 0;
        /// <summary>
        /// ObjektID of the stored row. It is 0 until speichern or laden sets it, and löschen,
        /// aktualisierenMenge and aktualisierenVerbrauchsmeldung all target this value.
        /// </summary>
        private int id;
        private int lieferantId;
        private int variantenID;
        private int verkaufpositionID;
        private int verkaufsBelegID;
        private string bemerkungen;
        private string bezeichnung;
        private string chargennummer;
        private string seriennummer;
        private string version;
        private string zeichnungsnummer;
        private WindowsControlLibrary.Benutzerverwaltung.User user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Creates an object with every ID 0 and no row in the database; nothing is loaded or
        /// saved.
        /// </summary>
        public Verbrauchsobjekte()
        {
        }

        /// <summary>
        ///     Kopierkonstruktor
        /// </summary>
        public Verbrauchsobjekte(Verbrauchsobjekte Kopierobjekt)
        {
            // Copies the stored values but not id, lieferantId, etikettenProCharge or the source
            // objects. The copy therefore keeps ObjektID 0 and refers to no row until speichern
            // inserts one.
            bemerkungen = Kopierobjekt.bemerkungen;
            bezeichnung = Kopierobjekt.bezeichnung;
            chargennummer = Kopierobjekt.chargennummer;
            dateEinkauf = Kopierobjekt.dateEinkauf;
            dateHerstellung = Kopierobjekt.dateHerstellung;
            dateMHD = Kopierobjekt.dateMHD;
            dateVerfall = Kopierobjekt.dateVerfall;
            datumLagerbewegung = Kopierobjekt.datumLagerbewegung;
            einkaufpositionID = Kopierobjekt.einkaufpositionID;
            einkaufsBelegID = Kopierobjekt.einkaufsBelegID;
            ekfaktorID = Kopierobjekt.ekfaktorID;
            ekp = Kopierobjekt.ekp;
            herstellerID = Kopierobjekt.herstellerID;
            löschbar = Kopierobjekt.löschbar;
            menge = Kopierobjekt.menge;
            nullmengenSperrflag = Kopierobjekt.nullmengenSperrflag;
            seriennummer = Kopierobjekt.seriennummer;
            variantenID = Kopierobjekt.variantenID;
            verbrauchsmeldungerstellt = Kopierobjekt.verbrauchsmeldungerstellt;
            version = Kopierobjekt.version;
            zeichnungsnummer = Kopierobjekt.zeichnungsnummer;
            fapID = Kopierobjekt.fapID;
            verkaufpositionID = Kopierobjekt.verkaufpositionID;
            verkaufsBelegID = Kopierobjekt.verkaufsBelegID;
        }

        /// <summary>
        ///     Lagerobjektkonstruktor
        /// </summary>
        public Verbrauchsobjekte(ILagerObjekt Lagerobjekt)
        {
            // Only the identifying numbers are taken; when Lagerobjekt is null, every field keeps
            // its default.
            lo = Lagerobjekt;
            if (lo != null)
            {
                Nummernladen();
            }
        }

        /// <summary>
        ///     Lädt das Verbrauchsobjekt zu Einkaufsbeleg und Einkaufsposition
        /// </summary>
        public Verbrauchsobjekte(int EinkaufdbelegID, int EinkaufpositionenID)
        {
            // Switches to the current user's connection before laden runs its query.
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = user.Datenbankverbindung;
            einkaufsBelegID = EinkaufdbelegID;
            einkaufpositionID = EinkaufpositionenID;
            // laden fills the fields from the matching row. If no row matches, they stay at their
            // defaults and ID remains 0.
            laden();
        }

        /// <summary>
        ///     Verbrauchsobjekt einer Lagerbewegung ins Konsignationslager: noch nicht gemeldet und nicht löschbar (beim
        ///     Zurücknehmen einer Verbrauchsmeldung wird nur ihr Meldungskennzeichen zurückgesetzt; gelöscht werden nur die
        ///     Einträge, die die Meldung selbst angelegt hat).
        /// </summary>
        public Verbrauchsobjekte(LagerEinzelobjekt Leo, Bewegungsobjekt Bo)
            : this(Leo, Bo, false, false)
        {
        }

        /// <summary>
        ///     Verbrauchsobjekt für MEldung erstellen
        /// </summary>
        public Verbrauchsobjekte(LagerEinzelobjekt Leo, Bewegungsobjekt Bo, bool Verbrauchsmeldungerstellt, bool Lagerobjektvorhanden)
        {
            // The flags and source objects must be set before leokopieren reads them. speichern
            // then inserts the row immediately, so every object built this way already has its
            // ObjektID.
            leo = Leo;
            bo = Bo;
            verbrauchsmeldungerstellt = Verbrauchsmeldungerstellt;
            löschbar = Lagerobjektvorhanden;
            leokopieren();
            speichern();
        }

        #endregion

        #region Attribute

        public ZephirDate DatumLagerbewegung
        {
            get { return datumLagerbewegung; }
            set { datumLagerbewegung = value; }
        }

        public ZephirDate EinkaufsDatum
        {
            get { return dateEinkauf; }
            set { dateEinkauf = value; }
        }

        public ZephirDate HerstellungsDatum
        {
            get { return dateHerstellung; }
            set { dateHerstellung = value; }
        }

        public ZephirDate MHD
        {
            get { return dateMHD; }
            set { dateMHD = value; }
        }

        public ZephirDate VerfallsDatum
        {
            get { return dateVerfall; }
            set { dateVerfall = value; }
        }

        public bool Löschbar
        {
            get { return löschbar; }
            set { löschbar = value; }
        }

        /// <summary>
        /// The setter changes memory only; aktualisierenVerbrauchsmeldung also writes the value to
        /// the row.
        /// </summary>
        public bool Verbrauchsmeldungerstellt
        {
            get { return verbrauchsmeldungerstellt; }
            set { verbrauchsmeldungerstellt = value; }
        }

        public decimal Ekp
        {
            get { return ekp; }
            set { ekp = value; }
        }

        /// <summary>
        /// The setter changes memory only; aktualisierenMenge writes a quantity to the row.
        /// </summary>
        public decimal Menge
        {
            get { return menge; }
            set { menge = value; }
        }


        public int EinkaufpositionID
        {
            get { return einkaufpositionID; }
            set { einkaufpositionID = value; }
        }

        public int EinkaufsBelegID
        {
            get { return einkaufsBelegID; }
            set { einkaufsBelegID = value; }
        }

        public int EKFaktorID
        {
            get { return ekfaktorID; }
            set { ekfaktorID = value; }
        }

        public int EtikettenProCharge
        {
            get { return etikettenProCharge; }
            set { etikettenProCharge = value; }
        }

        public int FapID
        {
            get { return fapID; }
            set { fapID = value; }
        }

        public int HerstellerID
        {
            get { return herstellerID; }
            set { herstellerID = value; }
        }

        /// <summary>
        /// Settable, which points löschen and the update methods at another row.
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public int LieferantId
        {
            get { return lieferantId; }
            set { lieferantId = value; }
        }

        public int VariantenID
        {
            get { return variantenID; }
            set { variantenID = value; }
        }

        public int VerkaufpositionID
        {
            get { return verkaufpositionID; }
            set { verkaufpositionID = value; }
        }

        public int VerkaufsBelegID
        {
            get { return verkaufsBelegID; }
            set { verkaufsBelegID = value; }
        }

        public string Bemerkungen
        {
            get { return bemerkungen; }
            set { bemerkungen = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public string Chargennummer
        {
            get { return chargennummer; }
            set { chargennummer = value; }
        }

        public string Seriennummer
        {
            get { return seriennummer; }
            set { seriennummer = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Zeichnungsnummer
        {
            get { return zeichnungsnummer; }
            set { zeichnungsnummer = value; }
        }

        #endregion

        #region Methoden

        /// <summary>
        ///     ändert id und ersetzt diese durch eine neuer BelegpositionID
        /// </summary>
        public void aktualisieren(int VerkaufsbelegIDneu, int VerkaufpositionIDneu)
        {
            // Moves every row matching the current sales document and position to the new pair.
            // Non-empty serial, batch and drawing numbers narrow the match; e.g. IDs 12 and 40
            // with serial A'1 give VerkaufsBelegID=12 AND VerkaufArtikelPositionenID=40 AND
            // aSeriennummer = 'A''1'. A null number is not skipped: it concatenates as an empty
            // literal and matches ''. The fields keep their old IDs, so a second call still
            // searches the old pair.
            dbConn.UpdateValues("verbrauchsobjekte", "VerkaufsBelegID=" + verkaufsBelegID.ToString() + " AND  VerkaufArtikelPositionenID=" + verkaufpositionID.ToString() +
                (Seriennummer == "" ? "" : " AND aSeriennummer = '" + SqlText(Seriennummer) + "'") +
                (Chargennummer == "" ? "" : " AND aChargenNummer = '" + SqlText(Chargennummer) + "'") +
                (Zeichnungsnummer == "" ? "" : " AND aZeichnungsnummer = '" + SqlText(Zeichnungsnummer) + "'")
                 , new Parameter("VerkaufsBelegID", VerkaufsbelegIDneu),
                                             new Parameter("VerkaufArtikelPositionenID", VerkaufpositionIDneu));
        }

        /// <summary>
        ///     ändert die Menge des Verbrauchsobjekts
        /// </summary>
        public void aktualisierenMenge(decimal Menge)
        {
            // Writes the given quantity to the row with this ObjektID without changing the menge
            // field, so Menge still returns the old value afterwards.
            dbConn.UpdateValues("verbrauchsobjekte", "ObjektID=" + id.ToString(),
                                             new Parameter("fpMenge", Menge));
        }


        /// <summary>
        ///     setzt, ob die Verbrauchsmeldung erstellt wurde
        /// </summary>
        public void aktualisierenVerbrauchsmeldung(bool Meldungersterstellt)
        {
            // Keeps the field and the bMeldungerstellt column in step.
            verbrauchsmeldungerstellt = Meldungersterstellt;
            dbConn.UpdateValues("verbrauchsobjekte", "ObjektID=" + id.ToString(),
                                             new Parameter("bMeldungerstellt", verbrauchsmeldungerstellt));
        }

        private void laden()
        {
            // Selects by purchase document and position. If several rows match, each one
            // overwrites the fields and the last one read wins.
            using (DatabaseLibrary.IDataReaderEx Sqlresult = dbConn.getResultReaderEx(
                "SELECT * FROM verbrauchsobjekte WHERE EinkaufsBelegID =" + einkaufsBelegID.ToString() + " AND EinkaufArtikelPositionenID=" + einkaufpositionID.ToString()))
            {
                while (Sqlresult.Read())
                {
                    ID = Sqlresult.GetInt32(Sqlresult.GetOrdinal("ObjektID"));
                    VariantenID = Sqlresult.GetInt32(Sqlresult.GetOrdinal("VariantenID"));
                    // Nullable ID columns come back as 0 when null, matching the 0-for-none
                    // convention used by speichern.
                    VerkaufsBelegID = Sqlresult.GetNullsafeInt("VerkaufsBelegID", 0);
                    VerkaufpositionID = Sqlresult.GetNullsafeInt("VerkaufArtikelPositionenID", 0);
                    FapID = Sqlresult.GetNullsafeInt("FapID", 0);
                    Verbrauchsmeldungerstellt = Sqlresult.GetBoolean(Sqlresult.GetOrdinal("bMeldungerstellt"));
                    Löschbar = Sqlresult.GetBoolean(Sqlresult.GetOrdinal("bLoschbar"));
                    // A stored flag of 1 means the zero quantity is not locked, so the value is
                    // inverted here. E.g. a row saved with Menge 0, no FapID and the lock false
                    // has xNullMengeFlag 1, and it loads with nullmengenSperrflag false.
                    nullmengenSperrflag = !Sqlresult.GetBoolean(Sqlresult.GetOrdinal("xNullMengeFlag"));
                    Seriennummer = Sqlresult.GetString(Sqlresult.GetOrdinal("aSeriennummer"));
                    Chargennummer = Sqlresult.GetString(Sqlresult.GetOrdinal("aChargenNummer"));
                    Zeichnungsnummer = Sqlresult.GetString(Sqlresult.GetOrdinal("aZeichnungsnummer"));
                    Version = Sqlresult.GetString(Sqlresult.GetOrdinal("aVersion"));
                    Menge = Sqlresult.GetDecimal(Sqlresult.GetOrdinal("fpMenge"));
                    // Dates are read with GetZephirDate, the counterpart of the ZephirDate
                    // parameters that speichern writes.
                    DatumLagerbewegung = Sqlresult.GetZephirDate("dateLagerbewegung");
                    EinkaufsDatum = Sqlresult.GetZephirDate("dateEinkauf");
                    HerstellungsDatum = Sqlresult.GetZephirDate("dateHerstellung");
                    MHD = Sqlresult.GetZephirDate("dateMHD");
                    VerfallsDatum = Sqlresult.GetZephirDate("dateVerfall");
                    Ekp = Sqlresult.GetDecimal(Sqlresult.GetOrdinal("fpEKP"));
                    EKFaktorID = Sqlresult.GetNullsafeInt("EKFaktorID", 0);
                    Bezeichnung = Sqlresult.GetString(Sqlresult.GetOrdinal("aBezeichnung"));
                    Bemerkungen = Sqlresult.GetNullsafeString("aBemerkungen");
                    LieferantId = Sqlresult.GetNullsafeInt("LieferantID", 0);
                    HerstellerID = Sqlresult.GetNullsafeInt("herstellerID", 0);
                }
            }
        }

        private void leokopieren()
        {
            variantenID = leo.VariantenID;

            // Sales document and position are derived only for a movement outside the production
            // area; otherwise they keep their current values, which are 0 for a new object.
            if (bo != null && bo.Bewegungsbereich != Bewegungsbereich.Produktion)
            {
                verkaufsdatenbestimmen();
            }
            // Purchase document and position always come from the stock object, which links the
            // saved row to its purchase side.
            einkaufsBelegID = leo.EinkaufsBelegID;
            einkaufpositionID = leo.EinkaufpositionID;
            if (leo != null)
            {
                // Prefers the stock object's production order position. If that is 0, it falls
                // back to the movement's LBDatensatz2ID, or to 0 without a movement; e.g.
                // FertigungsauftragpositionID 0 and LBDatensatz2ID 77 give fapID 77.
                fapID = leo.FertigungsauftragpositionID != 0 ? leo.FertigungsauftragpositionID : bo != null ? bo.LBDatensatz2ID : 0;
            }
            nullmengenSperrflag = leo.nullMengeSperrFlag;
            seriennummer = leo.Serial;
            chargennummer = leo.Charge;
            zeichnungsnummer = leo.Zeichnungsnummer;
            version = leo.Version;
            menge = leo.Menge;
            // The movement date is the connection's current date, not a date taken from the stock
            // object.
            datumLagerbewegung = new ZephirDate(dbConn.GetDate());
            dateHerstellung = leo.HerstellungsDatum;
            dateMHD = leo.MHD;
            dateEinkauf = leo.EinkaufsDatum;
            dateVerfall = leo.VerfallsDatum;
            ekp = leo.EKP;
            ekfaktorID = leo.EKFaktorID;
            bezeichnung = leo.Bezeichnung;
            bemerkungen = leo.Bemerkungen;
            lieferantId = leo.LieferantID;
            herstellerID = leo.HerstellerID;
        }

        /// <summary>
        ///     löschen nach id
        /// </summary>
        public void löschen()
        {
            // Removes only the row with this ObjektID; for an object never saved or loaded, that
            // is ObjektID 0.
            dbConn.nonquery("DELETE FROM verbrauchsobjekte WHERE ObjektID = " + id.ToString());
        }

        /// <summary>
        ///     löschen nach Verkaufsbeleg und Verkaufsposition
        /// </summary>
        public void löschenVerkauf()
        {
            // Uses the same match as aktualisieren: all rows of the sales document and position,
            // narrowed by the non-empty serial, batch and drawing numbers. It does not use id.
            dbConn.nonquery("DELETE FROM verbrauchsobjekte WHERE VerkaufArtikelPositionenID = " + verkaufpositionID.ToString() + " AND VerkaufsBelegID = " + verkaufsBelegID.ToString() +
                (Seriennummer == "" ? "" : " AND aSeriennummer = '" + SqlText(Seriennummer) + "'") +
                (Chargennummer == "" ? "" : " AND aChargenNummer = '" + SqlText(Chargennummer) + "'") +
                (Zeichnungsnummer == "" ? "" : " AND aZeichnungsnummer = '" + SqlText(Zeichnungsnummer) + "'") 
            );
        }

        private static string SqlText(string wert)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. A'B
            // becomes A''B. Null stays null and then concatenates as nothing.
            return wert == null ? null : wert.Replace("'", "''");
        }

        private void Nummernladen()
        {
            // Copies only the serial, batch and drawing number, the three values that
            // aktualisieren and löschenVerkauf use to narrow their match.
            seriennummer = lo.Serial;
            chargennummer = lo.Charge;
            zeichnungsnummer = lo.Zeichnungsnummer;
        }

        public void speichern()
        {
            // Inserts a new row on every call and replaces id with the returned ObjektID; it never
            // updates an existing row, so two calls leave two rows. xNullMengeFlag gets 1 only
            // when the quantity is 0, NullsafeInt yields null for fapID and nullmengenSperrflag is
            // false. E.g. Menge 0, fapID 0 and lock false give 1, while Menge 2 gives 0.
            id = dbConn.InsertValues_ID("verbrauchsobjekte", new Parameter("VariantenID", variantenID),
                                        new Parameter("VerkaufsBelegID", DbConnection.NullsafeInt(verkaufsBelegID)),
                                        new Parameter("VerkaufArtikelPositionenID",
                                                      DbConnection.NullsafeInt(verkaufpositionID)),
                                        new Parameter("EinkaufsBelegID", DbConnection.NullsafeInt(einkaufsBelegID)),
                                        new Parameter("EinkaufArtikelPositionenID",
                                                      DbConnection.NullsafeInt(einkaufpositionID)),
                                        new Parameter("FapID", DbConnection.NullsafeInt(fapID)),
                                        new Parameter("bLoschbar", löschbar),
                                        new Parameter("bMeldungerstellt", verbrauchsmeldungerstellt),
                                        new Parameter("xNullMengeFlag", (Menge == 0 &&
                                                                         DbConnection.NullsafeInt(fapID) == null &&
                                                                         nullmengenSperrflag == false)
                                                                            ? 1
                                                                            : 0),
                                        new Parameter("aSeriennummer", seriennummer),
                                        new Parameter("aChargenNummer", chargennummer),
                                        new Parameter("aZeichnungsnummer", zeichnungsnummer),
                                        new Parameter("aVersion", version),
                                        new Parameter("fpMenge", menge),
                                        new Parameter("dateLagerbewegung", datumLagerbewegung),
                                        new Parameter("dateEinkauf", dateEinkauf),
                                        new Parameter("dateHerstellung", dateHerstellung),
                                        new Parameter("dateMHD", dateMHD),
                                        new Parameter("dateVerfall", dateVerfall),
                                        new Parameter("fpEKP", ekp),
                                        new Parameter("EKFaktorID", DbConnection.NullsafeInt(ekfaktorID)),
                                        new Parameter("aBezeichnung", bezeichnung),
                                        new Parameter("aBemerkungen", DbConnection.NullsafeString(bemerkungen)),
                                        new Parameter("LieferantID", DbConnection.NullsafeInt(lieferantId)),
                                        new Parameter("HerstellerID", DbConnection.NullsafeInt(herstellerID))
                                       );
        }

        /// <summary>
        /// Sets verkaufsBelegID and verkaufpositionID from the movement's target and origin
        /// document types; when no case matches, both keep their previous values.
        /// </summary>
        private void verkaufsdatenbestimmen()
        {
            // A delivery note or outgoing invoice made from an order, assembly order or delivery
            // note takes the movement's LBDatensatzID and its article position's ID directly, then
            // stops.
            if ((bo.ZielBelegTypOriginal == BelegTyp.Ausgangsrechnung &&
                (bo.UrsprungsbelegTyp == BelegTyp.Auftrag ||
                    bo.UrsprungsbelegTyp == BelegTyp.Montageauftrag ||
                    bo.UrsprungsbelegTyp == BelegTyp.Lieferschein)) ||
                 (bo.ZielBelegTypOriginal == BelegTyp.Lieferschein &&
                 (bo.UrsprungsbelegTyp == BelegTyp.Auftrag ||
                    bo.UrsprungsbelegTyp == BelegTyp.Montageauftrag ||
                    bo.UrsprungsbelegTyp == BelegTyp.Lieferschein)))
            {
                verkaufsBelegID = bo.LBDatensatzID;
                verkaufpositionID = bo.ArtPos.ID;
                return;
            }
            // Walks back through predecessor positions to the position that supplies the sales
            // data. The number of steps depends on the consignation flags, on the document type
            // three steps back and on the Einlagerung and Rüstschein flags.
            if (bo.ZielBelegTypOriginal == BelegTyp.Lieferschein && bo.UrsprungsbelegTyp == BelegTyp.Montageauftrag)
            {
                // With consignation on both the purchase and the sales side, the walk goes further
                // back than the one-step fallback below.
                if (bo.ArtPos.EinkaufKonsignation == true && bo.ArtPos.VerkaufKonsignation == true)
                {
                    // A Warenrücknahme as the third predecessor's document adds one more step to
                    // the walk.
                    if (bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Warenrücknahme)
                    {
                        // When both Einlagerung and Rüstschein are generated, one further step
                        // back is taken, and the predecessor IDs stored on that position are used.
                        if (bo.ArtPos.EinlagerungErzeugen == true && bo.ArtPos.RüstscheinErzeugen == true)
                        {
                            verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                            verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                        }
                        else
                        {
                            verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                            verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                        }
                    }
                    else
                    {
                        // The same choice one step shorter, because no Warenrücknahme sits at that
                        // point in the chain.
                        if (bo.ArtPos.EinlagerungErzeugen == true && bo.ArtPos.RüstscheinErzeugen == true)
                        {
                            verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                            verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                        }
                        else
                        {
                            verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                            verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                        }
                    }
                }
                else
                {
                    // Without consignation on both sides, the direct predecessor position supplies
                    // the document and position.
                    verkaufsBelegID = bo.ArtPos.VorgängerPosition.BelegID;
                    verkaufpositionID = bo.ArtPos.VorgängerPosition.ID;
                }
                return;
            }
            // For an assembly order created from a return order, the walk depends on whether a
            // Rüstschein is generated and whether the second predecessor's document is a
            // Warenrücknahme. E.g. with a Rüstschein and no Warenrücknahme, the predecessor IDs
            // stored on the second predecessor are used.
            if (bo.ZielBelegTypOriginal == BelegTyp.Montageauftrag &&
                BelegTypen.IstRücknahmeauftrag(bo.UrsprungsbelegTyp))
            {
                if (bo.ArtPos.RüstscheinErzeugen == true)
                {
                    // A Warenrücknahme two steps back adds one more step, reading the IDs stored
                    // on the third predecessor.
                    if (bo.ArtPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Warenrücknahme)
                    {
                        verkaufsBelegID =
                            bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                        verkaufpositionID =
                            bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                    }
                    else
                    {
                        verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                        verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                    }
                }
                else
                {
                    if (bo.ArtPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Warenrücknahme)
                    {
                        // Without a Rüstschein, the position's own BelegID and ID are taken
                        // instead of its stored predecessor IDs.
                        verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.BelegID;
                        verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.ID;
                    }
                    else
                    {
                        verkaufsBelegID = bo.ArtPos.VorgängerPosition.VorgängerPosition.BelegID;
                        verkaufpositionID = bo.ArtPos.VorgängerPosition.VorgängerPosition.ID;
                    }
                }
            }
        }

        #endregion
    }
}
