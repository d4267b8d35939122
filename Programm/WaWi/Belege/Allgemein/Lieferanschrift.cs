/*
 * Represents one delivery address of a document (Beleg) as a row in bestellunglieferanschriften.
 * The row links the document to an Anschrift record, an optional business partner and contact
 * person, a transport type, delivery terms, and shipping info and transport insurance texts held
 * as ZJson. Constructors either load a row by ID, insert a minimal row at once in a transaction,
 * or build an unsaved object from partner and contact IDs that insert() writes later; Save() then
 * writes all columns through UpdateValues. Each write runs in a transaction on the current user's
 * connection and records the change in BelegHistorie. The comparison methods check address, names
 * and shipping fields, and ToLongString and ToString format the address for display.
 */
#region Imports

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Logistik.Lieferbedingungen;
using Logistik.Transportdienste;
using Stammdaten.Länder;
using System;
using System.Text;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using Daten;
using DataReader = DatabaseLibrary.DataReaderEx;
#endregion Imports

namespace WaWi.Belege.Allgemein
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;

    /// <summary>
    /// Instances are identified by id, the BestellungLieferanschriftenID primary key; the dummy
    /// constructor and the partner/contact constructor leave it 0, and insert() sets it for the
    /// latter.
    /// </summary>
    public class Lieferanschrift : IDatabaseRow
    {
        #region Variablen

        /// <summary>
        /// Taken from User.Current in every constructor except the dummy one, which leaves user and
        /// dbConn null, so a dummy instance has no connection to load, save or delete with.
        /// </summary>
        private User user;
        private DbConnection dbConn;

        /// <summary>
        /// Referenz auf den dazugehörigen Beleg
        /// </summary>
        public readonly IBeleg Beleg;

        /// <summary>
        /// Null when the row has no transport type; the equality checks compare it with the ==
        /// operator.
        /// </summary>
        public Transportart Transportart;

        /// <summary>
        /// Referenz auf die originäre Lieferanschrift aus der die jetztige geklont wurde.
        /// </summary>
        public Lieferanschrift QuellLieferanschrift;

        /// <summary>
        /// ansp and anspID form a lazy pair: anspID is read from the row or set by the
        /// Ansprechpartner setter, and ansp is created from it on the first read of the property.
        /// </summary>
        private Ansprechpartner ansp;
        private Anschrift anschrift;
        public Lieferbedingung Lieferbedingung;
        /// <summary>
        /// Loaded lazily from geschäftspartnerID by the Geschäftspartner property; Save resets both
        /// to null and 0 when ConfirmInDB no longer finds the partner.
        /// </summary>
        private Geschäftspartner geschäftspartner;
        /// <summary>
        /// Both holders are created with the current user's IsoCode. VersandInfo and
        /// Transportversicherung return their text for that language, while the ...Json properties
        /// return the JSON stored in the table.
        /// </summary>
        private ZJson jsonversandinfo;
        private ZJson jsontransportversicherung;
        /// <summary>
        /// Set only by the parameterless constructor, which also leaves Beleg and both JSON holders
        /// null.
        /// </summary>
        public bool Dummy;

        private int anspID;
        private int geschäftspartnerID;
        private int id;

        public string PaketNummer = "";
        /// <summary>
        /// vdaWerk holds at most 3 and vdaAbladestelle at most 5 characters when set through VDAwk,
        /// VDAas or the vdaCode setter; vdaCode joins them for the aVDAcode column.
        /// </summary>
        private string vdaAbladestelle = "";
        private string vdaWerk = "";

        public string AnsprechpartnerName = "";
        public string Bezeichnung = "";
        public string Bezeichnung2 = "";
        public string Bezeichnung3 = "";
        public string Telefon = "";

        #endregion Variablen

        #region Besonderheiten

        /// <summary>Erzeugt einen Dummy</summary>
        public Lieferanschrift()
        {
            Dummy = true;
        }

        #endregion Besonderheiten

        #region Constructor

        /// <summary>
        /// Lädt die Lieferanschriften aus der Datenbank
        /// </summary>
        public Lieferanschrift(int ID)
        {
            // Beleg stays null here, so IsDefault, Nummer and Delete, which read Beleg, are only
            // usable on instances built with a document.
            id = ID;

            user = User.Current;
            dbConn = user.Datenbankverbindung;

            int anscID = -1;
            int lbID = -1;
            int trID = -1;

            // Reads the single row by primary key; a missing row raises
            // ZephirRecordNotFoundException with a translated message.
            using (DataReader dr = dbConn.getResultReaderEx("SELECT * FROM bestellunglieferanschriften WHERE BestellungLieferanschriftenID=" + ID, new Parameter[] { }))
            {
                if (!dr.Read())
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Lieferanschrift konnte nicht gefunden werden."));
                }

                // A null KundenID or AnsprechpartnerID becomes 0, which the lazy getters check
                // with IsValidID before loading anything.
                geschäftspartnerID = dr.GetNullsafeInt("KundenID", 0);
                anscID = dr.GetInt32("anschriftID");
                trID = DbConnection.DBToInt(dr["transportartID"]);
                Bezeichnung = dr.GetString("aBez");
                Bezeichnung2 = dr.GetString("aBez2");
                Bezeichnung3 = dr.GetString("aBez3");
                PaketNummer = dr.GetString("aPaketNummer");
                // Assigning the private vdaCode property splits the stored code into vdaWerk
                // (first 3 characters) and vdaAbladestelle (next 5).
                vdaCode = dr.GetString("aVDAcode");
                lbID = DbConnection.DBToInt(dr["LieferbedingungID"]);
                Telefon = dr.GetString("aTelefon");
                AnsprechpartnerName = dr.GetString("aAnsprechpartner");
                anspID = dr.GetNullsafeInt("AnsprechpartnerID", 0);
                jsontransportversicherung = new ZJson(User.Current.IsoCode, dr.GetString("aTransportversicherung"));
                jsonversandinfo = new ZJson(User.Current.IsoCode, dr.GetString("aVersandinfo"));
            }
            // Runs after the using block, so the reader is already disposed when the Anschrift,
            // Transportart and Lieferbedingung objects are created.
            anschrift = new Anschrift(anscID);

            // -1 marks "no transport type"; only another converted value is looked up, otherwise
            // Transportart stays null. The delivery terms below follow the same rule.
            if (trID != -1)
            {
                Transportart = Transportart.GetByID(trID);
            }
            if (lbID != -1)
            {
                Lieferbedingung = new Lieferbedingung(user, lbID);
            }
        }

        /// <summary>
        /// Erstellt eine neue Lieferanschrift in der Datenbank
        /// </summary>
        /// <remarks>
        /// Im Aufruf wird die Lieferanschrift im Beleg verankert.
        /// </remarks>
        public Lieferanschrift(IBeleg Beleg)
            : this(Beleg, null)
        {
        }

        /// <summary>
        /// Inserts a minimal row holding only ID, BelegID and AnschriftID; all other columns are
        /// written later by Save, as Clone does.
        /// </summary>
        public Lieferanschrift(IBeleg Beleg, Anschrift Anschrift)
        {
            try
            {
                user = User.Current;
                dbConn = user.Datenbankverbindung;

                this.Beleg = Beleg;

                // wird hier gesetzt, sodass ein reines "Neu" nicht den Json null hat
                jsontransportversicherung = new ZJson(User.Current.IsoCode, Mandant.Current.TransportversicherungJson);
                jsonversandinfo = new ZJson(User.Current.IsoCode);

                // The transaction covers the ID reservation and the INSERT; any exception is
                // rolled back and rethrown by the catch.
                dbConn.BeginTransaction_OBSOLETE();

                // The ID is reserved before the INSERT, so it is known both for the statement and
                // while the object is registered in the document's list.
                id = dbConn.NextAvailableID("BestellungLieferanschriften", "BestellungLieferanschriftenID");
                // Without a given Anschrift one is created with Anschrift(true), and its ID goes
                // into the AnschriftID column.
                anschrift = Anschrift is null ? new Anschrift(true) : Anschrift;

                // Lieferanschrift muss verknüpft werden, bevor der Beleg in die Historie geschrieben wird
                // Wird sonst blockiert, siehe: BelegHistorie.ItemHinzugefügt()

                if (!Beleg.Lieferanschriften.Contains(this))
                {
                    Beleg.Lieferanschriften.Add(this);
                }

                dbConn.nonquery("INSERT INTO bestellunglieferanschriften " +
                    "(BestellungLieferanschriftenID,BelegID,AnschriftID) VALUES (" +
                    id + "," + Beleg.ID + "," + anschrift.ID + ")");
                dbConn.Commit_OBSOLETE();

                // The history entry is written after the commit, when the object is already in
                // Beleg.Lieferanschriften.
                BelegHistorie.ItemHinzugefügt(Beleg, this, false);
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Loads like the ID-only constructor, but with the document attached; afterwards the
        /// object is registered in the document's Lieferanschriften list.
        /// </summary>
        public Lieferanschrift(IBeleg Beleg, int ID)
        {
            id = ID;

            this.Beleg = Beleg;

            user = User.Current;
            dbConn = user.Datenbankverbindung;

            int anscID = -1;
            int lbID = -1;
            int trID = -1;

            using (DataReader dr = dbConn.getResultReaderEx("SELECT * FROM bestellunglieferanschriften WHERE BestellungLieferanschriftenID=" + ID, new Parameter[] { }))
            {
                if (!dr.Read())
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Lieferanschrift konnte nicht gefunden werden."));
                }

                geschäftspartnerID = dr.GetNullsafeInt("KundenID", 0);
                anscID = dr.GetInt32("anschriftID");
                trID = DbConnection.DBToInt(dr["transportartID"]);
                Bezeichnung = dr.GetString("aBez");
                Bezeichnung2 = dr.GetString("aBez2");
                Bezeichnung3 = dr.GetString("aBez3");
                PaketNummer = dr.GetString("aPaketNummer");
                jsonversandinfo = new ZJson(User.Current.IsoCode, dr.GetString("aVersandinfo"));
                jsontransportversicherung = new ZJson(User.Current.IsoCode, dr.GetString("aTransportversicherung"));
                vdaCode = dr.GetString("aVDAcode");
                lbID = DbConnection.DBToInt(dr["LieferbedingungID"]);
                Telefon = dr.GetString("aTelefon");
                AnsprechpartnerName = dr.GetString("aAnsprechpartner");
                anspID = dr.GetNullsafeInt("AnsprechpartnerID", 0);
            }

            anschrift = new Anschrift(anscID);

            if (trID != -1)
            {
                Transportart = Transportart.GetByID(trID);
            }
            if (lbID != -1)
            {
                Lieferbedingung = new Lieferbedingung(user, lbID);
            }

            if (!this.Beleg.Lieferanschriften.Contains(this))
            {
                // For a Bestellung the loaded address is added only while the list is still empty;
                // other document types always add it. For example, a Bestellung that already lists
                // one address gets none appended, and Nummer then returns 0 for this object.
                if (this.Beleg.BelegTyp != BelegTyp.Bestellung || this.Beleg.Lieferanschriften.Count == 0)
                {
                    this.Beleg.Lieferanschriften.Add(this);
                }
            }
        }

        /// <summary>
        /// Builds an object with no row yet (id 0) from partner and contact IDs; insert() writes
        /// it.
        /// </summary>
        public Lieferanschrift(IBeleg Beleg, int GeschäftspartnerID, int AnsprechpartnerID)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;

            this.Beleg = Beleg;
            geschäftspartnerID = GeschäftspartnerID;
            anspID = AnsprechpartnerID;

            // wird hier gesetzt, sodass ein reines "Neu" nicht den Json null hat
            jsontransportversicherung = new ZJson(User.Current.IsoCode, Mandant.Current.TransportversicherungJson);
            jsonversandinfo = new ZJson(User.Current.IsoCode);

            // The Geschäftspartner getter loads the partner from geschäftspartnerID. Passing false
            // leaves contact and address alone, while names, phone, delivery terms, transport type
            // and both JSON texts are copied from the partner.
            SetGeschäftspartner(Geschäftspartner, false);
            // Self-assignment on purpose: the getter loads the contact from anspID, which needs
            // the partner loaded above. The setter then overwrites names, phone and VDA fields
            // with the contact's data, and a null contact only clears AnsprechpartnerName.
            Ansprechpartner = Ansprechpartner;
            anschrift = new Anschrift(false);
            // Copies the contact's address when a contact exists and the partner's address
            // otherwise, so at least one of the two must be present.
            anschrift.Übernehmen(Ansprechpartner == null ? geschäftspartner.Anschrift : ansp.Anschrift);
        }

        #endregion Constructor

        #region Properties

        public Anschrift Anschrift
        {
            get
            {
                return anschrift;
            }
        }

        public Geschäftspartner Geschäftspartner
        {
            get
            {
                // While the field is null and the ID is valid, every read calls
                // GeschäftspartnerLaden again.
                if (geschäftspartner == null && geschäftspartnerID.IsValidID())
                {
                    geschäftspartner = Geschäftspartner.GeschäftspartnerLaden(geschäftspartnerID);
                }
                return geschäftspartner;
            }
        }

        public Ansprechpartner Ansprechpartner
        {
            get
            {
                // The contact is built from the Geschäftspartner and anspID, so reading it may
                // first load the partner.
                if (anspID.IsValidID() && ansp == null)
                {
                    ansp = new Ansprechpartner(Geschäftspartner, anspID);
                }

                return ansp;
            }

            // A contact copies its display data into this address. The VDA values are assigned to
            // the fields directly, without the length limits of VDAwk and VDAas. Null keeps
            // Bezeichnung, Telefon and the VDA fields and only clears AnsprechpartnerName.
            set
            {
                ansp = value;
                anspID = DatensatzToolkit.GetNullSafeID(value);

                if (ansp != null)
                {
                    AnsprechpartnerName = ansp.VollName;
                    Bezeichnung = ansp.FirmBez1;
                    Bezeichnung2 = ansp.FirmBez2;
                    Bezeichnung3 = ansp.FirmBez3;
                    Telefon = Format.Telefonnummer(ansp.Vorw, ansp.Telefon);
                    vdaWerk = ansp.VDAwk;
                    vdaAbladestelle = ansp.VDAas;
                }
                else
                {
                    AnsprechpartnerName = "";
                }
            }
        }

        /// <summary>
        /// The default is stored on the document by ID. Setting false clears it only when this
        /// address is the default: with DefaultLieferanschriftID 7, id 7 set to false gives 0,
        /// while id 9 set to false leaves 7.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return id == Beleg.DefaultLieferanschriftID;
            }
            set
            {
                if (value)
                {
                    Beleg.DefaultLieferanschriftID = id;
                }
                else
                {
                    if (IsDefault)
                    {
                        Beleg.DefaultLieferanschriftID = 0;
                    }
                }
            }
        }

        /// <summary>ID des Ansprechpartners, der der Lieferanschrift fest zugeordnet ist.</summary>
        public int AnsprechpartnerID { get { return anspID; } }

        public int GeschäftspartnerID { get { return geschäftspartnerID; } }

        public int ID { get { return id; } }

        public int Nummer
        {
            get
            {
                // The number is the 1-based position in the document's list; an object not in the
                // list gives 0, because IndexOf returns -1.
                return Beleg.Lieferanschriften.IndexOf(this) + 1;
            }
        }

        public string LangBezeichnung
        {
            get
            {
                // Each part is trimmed, the parts are joined with single spaces and the result is
                // trimmed again, so an empty middle part leaves a double space: "A", "" and "C"
                // give "A  C", while "A", "" and "" give "A".
                return (Bezeichnung.Trim() + " " + Bezeichnung2.Trim() + " " + Bezeichnung3.Trim()).Trim();
            }
        }

        public string Transportversicherung
        {
            get { return jsontransportversicherung.GetString(); }
            // Writing replaces the whole ZJson with one built from the given string; Clone passes
            // the full JSON here.
            set { jsontransportversicherung = new ZJson(User.Current.IsoCode, value); }
        }

        public string TransportversicherungJson
        {
            get { return jsontransportversicherung.JSON; }
        }

        public string VDAas
        {
            get
            {
                return vdaAbladestelle;
            }
            set
            {
                // Removes line breaks and tabs, trims and cuts to 5 characters, e.g. " 12\t3456 "
                // becomes "123456" and then "12345"; null becomes "".
                if (value == null)
                    vdaAbladestelle = "";
                else
                    vdaAbladestelle = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
                if (vdaAbladestelle.Length > 5)
                    vdaAbladestelle = vdaAbladestelle.Substring(0, 5);
            }
        }

        /// <summary>Ermittelt die VDA-Werk-/Abladestelle aus den Feldern "vdaWerk" und "vdaAbladestelle" bzw. weist das übergebene Feld den Angaben in "vdaWerk" und "vdaAbladestelle" aufgeteilt zu</summary>
        private string vdaCode
        {
            get
            {
                // The getter trims both fields in place as a side effect before building the code.
                vdaWerk = vdaWerk.Trim();
                vdaAbladestelle = vdaAbladestelle.Trim();

                string ret = "";
                // The combined VDA code is a fixed 3-character plant part padded with spaces,
                // followed by up to 5 characters of unloading point; e.g. plant "AB" and point
                // "12345" give "AB 12345", while an empty plant and point "12" give "   12", whose
                // leading padding is kept; only trailing spaces are trimmed.
                for (int i = 0; i < 3; i++)
                    ret += (i < vdaWerk.Length ? vdaWerk[i] : ' ');
                for (int i = 0; i < 5 && i < vdaAbladestelle.Length; i++)
                    ret += vdaAbladestelle[i];
                return ret.TrimEnd();
            }
            set
            {
                // Characters 0–2 go to vdaWerk and 3–7 to vdaAbladestelle; anything from index 8
                // on is dropped and both parts are trimmed. E.g. "AB 12345XY" gives "AB" and
                // "12345", and null clears both.
                vdaWerk = vdaAbladestelle = "";
                if (value != null)
                {
                    for (int i = 0; i < 8 && i < value.Length; i++)
                    {
                        if (i < 3)
                            vdaWerk += value[i];
                        else
                            vdaAbladestelle += value[i];
                    }
                }

                vdaWerk = vdaWerk.Trim();
                vdaAbladestelle = vdaAbladestelle.Trim();
            }
        }

        public string VDAwk
        {
            get
            {
                return vdaWerk;
            }
            set
            {
                // Same cleaning as VDAas, but cut to 3 characters.
                if (value == null)
                    vdaWerk = "";
                else
                    vdaWerk = value.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
                if (vdaWerk.Length > 3)
                    vdaWerk = vdaWerk.Substring(0, 3);
            }
        }

        public string VersandInfo
        {
            // Same pattern as Transportversicherung; LieferanschriftenGleich compares this
            // current-language text, not the JSON.
            get { return jsonversandinfo.GetString(); }
            set { jsonversandinfo = new ZJson(User.Current.IsoCode, value); }
        }

        public string VersandInfoJson
        {
            get { return jsonversandinfo.JSON; }
        }

        #endregion Properties

        #region Methoden

        /// <summary>
        /// Erstellt ein Clone der Lieferanschrift
        /// </summary>
        public Lieferanschrift Clone(IBeleg Beleg)
        {
            // With a null Anschrift, the (IBeleg, Anschrift) constructor inserts a new row with a
            // fresh Anschrift into the target document and lists it there. The initializer then
            // copies the partner and contact fields directly, without the setters' side effects.
            Lieferanschrift n = new Lieferanschrift(Beleg, null)
            {
                user = user,
                dbConn = dbConn,
                geschäftspartnerID = geschäftspartnerID,
                geschäftspartner = geschäftspartner,
                anspID = anspID,
                ansp = ansp,
                AnsprechpartnerName = AnsprechpartnerName,
            };
            // Copies the address data into the clone's own Anschrift instead of sharing the
            // source's record.
            n.Anschrift.Übernehmen(Anschrift);
            // Read against the source's document and written to the target's: a source that is its
            // document's default makes the clone the default of the target document.
            n.IsDefault = IsDefault;
            n.Transportart = Transportart;
            n.Bezeichnung = Bezeichnung;
            n.Bezeichnung2 = Bezeichnung2;
            n.Bezeichnung3 = Bezeichnung3;
            n.vdaAbladestelle = vdaAbladestelle;
            n.vdaWerk = vdaWerk;
            n.PaketNummer = PaketNummer;
            // The JSON string is passed, the same form the loading constructors read from the
            // table.
            n.VersandInfo = VersandInfoJson;
            n.Lieferbedingung = Lieferbedingung;
            n.Telefon = Telefon;
            n.Transportversicherung = TransportversicherungJson;
            // Save writes every copied column, because the constructor inserted only ID, BelegID
            // and AnschriftID.
            n.Save();

            return n;
        }

        /// <summary>
        /// Löscht die Lieferanschrift
        /// </summary>
        public void Delete()
        {
            try
            {
                // The document's default pointer is cleared first, before the transaction begins.
                if (Beleg.DefaultLieferanschriftID == ID)
                {
                    Beleg.DefaultLieferanschriftID = 0;
                }

                dbConn.BeginTransaction_OBSOLETE();
                // The row, its Anschrift and the history entry are handled inside one transaction.
                dbConn.nonquery("DELETE FROM bestellunglieferanschriften WHERE BestellungLieferanschriftenID=" + ID);

                Anschrift.Delete();
                BelegHistorie.ItemGelöscht(Beleg, this);

                dbConn.Commit_OBSOLETE();

                // The object leaves Beleg.Lieferanschriften only after a successful commit, so on
                // failure it stays listed.
                Beleg.Lieferanschriften.Remove(this);
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Writes an object that has no row yet, such as one from the partner/contact constructor,
        /// and takes id from InsertValues_ID.
        /// </summary>
        public void insert()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // The Anschrift is saved first so that its ID exists for the AnschriftID column.
                Anschrift.Save();

                // Lieferanschrift muss verknüpft werden, bevor der Beleg in die Historie geschrieben wird
                // Wird sonst blockiert, siehe: BelegHistorie.ItemHinzugefügt()

                if (!Beleg.Lieferanschriften.Contains(this))
                {
                    Beleg.Lieferanschriften.Add(this);
                }

                // Same columns as UpdateValues plus BelegID; Geschäftspartner, Transportart and
                // Lieferbedingung are passed to Parameter as objects.
                id = dbConn.InsertValues_ID("bestellunglieferanschriften",
                    new Parameter("KundenID", Geschäftspartner),
                    new Parameter("BelegID", Beleg.ID),
                    new Parameter("aBez", Bezeichnung),
                    new Parameter("aBez2", Bezeichnung2),
                    new Parameter("aBez3", Bezeichnung3),
                    new Parameter("TransportartID", Transportart),
                    new Parameter("AnschriftID", Anschrift.ID),
                    new Parameter("aVersandInfo", jsonversandinfo.JSON),
                    new Parameter("aTransportversicherung", jsontransportversicherung.JSON),
                    new Parameter("aPaketnummer", PaketNummer),
                    new Parameter("aTelefon", Telefon),
                    new Parameter("aAnsprechpartner", AnsprechpartnerName),
                    new Parameter("AnsprechpartnerID", DbConnection.NullsafeInt(anspID)),
                    new Parameter("LieferbedingungID", Lieferbedingung),
                    new Parameter("aVDAcode", vdaCode)
                    );
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }

            // The history entry is written after the commit, outside the try block.
            BelegHistorie.ItemHinzugefügt(Beleg, this, false);
        }

        public bool IstGleich(Lieferanschrift LA)
        {
            return LieferanschriftenGleich(LA);
        }

        public bool IstGleich(Anschrift AN, Ansprechpartner Ansp,
            string Lieferantenbez1_A, string Lieferantenbez1_B,
            string Lieferantenbez2_A, string Lieferantenbez2_B,
            string Lieferantenbez3_A, string Lieferantenbez3_B)
        {
            // The name pairs are compared with each other (A against B), not with this object's
            // Bezeichnung fields. Each side is trimmed and compared case-insensitively, so " Firma
            // " equals "FIRMA". Address and contact are compared against this object's Anschrift
            // and Ansprechpartner.
            return Anschrift.IstGleich(AN) &&
                DatensatzToolkit.Vergleich(Ansprechpartner, Ansp) &&
                String.Compare(Lieferantenbez1_A.Trim(), Lieferantenbez1_B.Trim(), true) == 0 &&
                String.Compare(Lieferantenbez2_A.Trim(), Lieferantenbez2_B.Trim(), true) == 0 &&
                String.Compare(Lieferantenbez3_A.Trim(), Lieferantenbez3_B.Trim(), true) == 0;
        }

        /// <summary>
        /// Prüft ob die übergebene Lieferanschrift identisch ist.
        /// </summary>
        public bool LieferanschriftenGleich(Lieferanschrift ZuvergleichendeLieferanschrift)
        {
            // Compares exact, case-sensitive strings; VersandInfo is the current-language text and
            // Transportart uses ==. Telefon, the VDA codes, Lieferbedingung and the transport
            // insurance are not compared.
            return this.Anschrift.Straße == ZuvergleichendeLieferanschrift.Anschrift.Straße &&
                this.Anschrift.Plz == ZuvergleichendeLieferanschrift.Anschrift.Plz &&
                this.Anschrift.Ort == ZuvergleichendeLieferanschrift.Anschrift.Ort &&
                this.Anschrift.LandID == ZuvergleichendeLieferanschrift.Anschrift.LandID &&
                this.Anschrift.BundeslandID == ZuvergleichendeLieferanschrift.Anschrift.BundeslandID &&
                this.VersandInfo == ZuvergleichendeLieferanschrift.VersandInfo &&
                this.Transportart == ZuvergleichendeLieferanschrift.Transportart &&
                this.PaketNummer == ZuvergleichendeLieferanschrift.PaketNummer &&
                this.LangBezeichnung == ZuvergleichendeLieferanschrift.LangBezeichnung &&
                this.AnsprechpartnerName == ZuvergleichendeLieferanschrift.AnsprechpartnerName;
        }

        /// <summary>
        /// Prüft ob die übergebene Lieferanschrift identisch ist.
        /// </summary>
        public bool LieferanschriftenGleich(Lieferanschrift ZuvergleichendeLieferanschrift, out string Fehlerliste)
        {
            // Checks the same fields as the overload without an out parameter and returns true
            // only when no difference was written.
            string pre = "  • ";
            StringBuilder str = new StringBuilder();

            if (this.Anschrift.Straße != ZuvergleichendeLieferanschrift.Anschrift.Straße)
            {
                // Each difference adds a blank line, a translated heading and two bullet lines,
                // this object's value first. E.g. PLZ 12345 against 54321 gives "Abweichende
                // PLZ:", then "  • 12345" and "  • 54321".
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende Straße:"))
                    .Append(pre).AppendLine(this.Anschrift.Straße)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Anschrift.Straße);
            }
            if (this.Anschrift.Plz != ZuvergleichendeLieferanschrift.Anschrift.Plz)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende PLZ:"))
                    .Append(pre).AppendLine(this.Anschrift.Plz)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Anschrift.Plz);
            }
            if (this.Anschrift.Ort != ZuvergleichendeLieferanschrift.Anschrift.Ort)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichender Ort:"))
                    .Append(pre).AppendLine(this.Anschrift.Ort)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Anschrift.Ort);
            }
            if (this.Anschrift.LandID != ZuvergleichendeLieferanschrift.Anschrift.LandID)
            {
                // Country and federal state differ by ID but are reported with their readable
                // names.
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichendes Land:"))
                    .Append(pre).AppendLine(this.Anschrift.Landname)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Anschrift.Landname);
            }
            if (this.Anschrift.BundeslandID != ZuvergleichendeLieferanschrift.Anschrift.BundeslandID)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichendes Bundesland:"))
                    .Append(pre).AppendLine(this.Anschrift.Bundesland)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Anschrift.Bundesland);
            }
            if (this.LangBezeichnung != ZuvergleichendeLieferanschrift.LangBezeichnung)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende Firmenbezeichnung:"))
                    .Append(pre).AppendLine(this.LangBezeichnung)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.LangBezeichnung);
            }
            if (this.AnsprechpartnerName != ZuvergleichendeLieferanschrift.AnsprechpartnerName)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende(r) Ansprechpartner(in):"))
                    .Append(pre).AppendLine(this.AnsprechpartnerName)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.AnsprechpartnerName);
            }
            if (this.VersandInfo != ZuvergleichendeLieferanschrift.VersandInfo)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende VersandInfo:"))
                    .Append(pre).AppendLine(this.VersandInfo)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.VersandInfo);
            }
            if (this.Transportart != ZuvergleichendeLieferanschrift.Transportart)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende Transportart:"))
                    .Append(pre).AppendLine(this.Transportart == null ? "---" : this.Transportart.Bezeichnung)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.Transportart == null ? "---" : ZuvergleichendeLieferanschrift.Transportart.Bezeichnung);
            }
            if (this.PaketNummer != ZuvergleichendeLieferanschrift.PaketNummer)
            {
                str.AppendLine()
                    .AppendLine(Sprachtools.Translate("Abweichende PaketNummer:"))
                    .Append(pre).AppendLine(this.PaketNummer)
                    .Append(pre).AppendLine(ZuvergleichendeLieferanschrift.PaketNummer);
            }

            Fehlerliste = str.ToString();
            // Any entry makes the length positive, so true means nothing differed.
            return str.Length == 0;
        }

        /// <summary>Stellt fest, ob die Lieferanschrift bereits von einer Artikelposition verwendet wird</summary>
        /// <returns>true, wenn ein Datensatz gefunden wurde; ansonsten false</returns>
        public bool LieferanschriftenSchonVerwendet()
        {
            // True when at least one row of bestellungartikelpositionen refers to this address
            // through LieferanschriftID; LIMIT 1 stops at the first match, and a null scalar means
            // none.
            return dbConn.getScalar("SELECT la.BestellungLieferanschriftenID FROM bestellunglieferanschriften la JOIN bestellungartikelpositionen ap ON ap.LieferanschriftID=la.BestellungLieferanschriftenID WHERE la.BestellungLieferanschriftenID=" + ID + " LIMIT 1") != null;
        }

        /// <summary>
        /// Speichert die Lieferanschrift
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // The current Mandant's own Anschrift is never saved through this address, even
                // when the address refers to it.
                if (anschrift.ID != Mandant.Current.Anschrift.ID)
                    anschrift.Save();

                try
                {
                    // A ZephirConstraintException on the first update starts a cleanup: each
                    // referenced record that ConfirmInDB no longer finds is dropped from this
                    // object, and the update is tried once more.
                    UpdateValues();
                }
                catch (ZephirConstraintException)
                {
                    if (Transportart != null && !Transportart.ConfirmInDB(Transportart.ID))
                    {
                        Transportart = null;
                    }
                    if (Lieferbedingung != null && !Lieferbedingung.ConfirmInDB(Lieferbedingung.ID))
                    {
                        Lieferbedingung = null;
                    }
                    if (this.Geschäftspartner != null && !Geschäftspartner.ConfirmInDB(this.Geschäftspartner.ID))
                    {
                        geschäftspartner = null;
                        geschäftspartnerID = 0;
                    }
                    if (anspID != 0 && !Ansprechpartner.ConfirmInDB(anspID))
                    {
                        ansp = null;
                        anspID = 0;
                    }
                    // A second constraint failure reaches the outer catch, which rolls back and
                    // wraps it in an ApplicationException with a translated message.
                    UpdateValues();
                }

                // The history entry is written inside the transaction, so a failure there also
                // rolls back the update.
                BelegHistorie.ItemGeändert(Beleg, this);
                dbConn.Commit_OBSOLETE();
            }
            catch (ZephirConstraintException ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Die Lieferanschrift konnte nicht gespeichert werden, da ein referenzierter Datensatz (z.B. Beleg oder Anschrift) nicht mehr existiert."), ex);
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Copies partner data into this address. Delivery terms, transport type and both JSON
        /// texts come from the partner whatever the flag is.
        /// </summary>
        public void SetGeschäftspartner(Geschäftspartner GP, bool AnsprechpartnerUndAnschriftÜberschreiben)
        {
            geschäftspartner = GP;
            geschäftspartnerID = GP.GetNullSafeID();

            if (geschäftspartner != null)
            {
                Bezeichnung = geschäftspartner.FirmBez1;
                Bezeichnung2 = geschäftspartner.FirmBez2;
                Bezeichnung3 = geschäftspartner.FirmBez3;
                Telefon = Format.Telefonnummer(geschäftspartner.TelefonVorw, geschäftspartner.Telefon);

                if (AnsprechpartnerUndAnschriftÜberschreiben)
                {
                    // The Bestellung preselection replaces the contact, and its setter overwrites
                    // the names and phone just copied from the partner. If it returns null, the
                    // contact is cleared and the address and VDA codes stay as they were.
                    Ansprechpartner = Base.Belege.AnspVorauswahl(BelegTyp.Bestellung, geschäftspartner, true);
                    if (Ansprechpartner != null)
                    {
                        Anschrift.Übernehmen(Ansprechpartner.Anschrift);
                        // Going through VDAas and VDAwk applies the 5- and 3-character limits.
                        VDAas = Ansprechpartner.VDAas;
                        VDAwk = Ansprechpartner.VDAwk;
                    }
                }

                Lieferbedingung = geschäftspartner.Lieferbedingung;
                Transportart = geschäftspartner.Transportart;
                VersandInfo = geschäftspartner.VersandInfoJson;
                Transportversicherung = geschäftspartner.VersicherungJson;
            }
            else
            {
                // A null partner clears names and phone but keeps the contact, address, delivery
                // terms and transport type.
                Bezeichnung = "";
                Bezeichnung2 = "";
                Bezeichnung3 = "";
                Telefon = "";
            }
        }

        public string ToLongString()
        {
            // Builds the name lines, a blank line, then country code, postal code, town and
            // street, and finally the contact with phone.
            string s = this.Bezeichnung + "\r\n";
            if (this.Bezeichnung2 != "")
            {
                s += this.Bezeichnung2 + "\r\n";
            }
            if (this.Bezeichnung3 != "")
            {
                s += this.Bezeichnung3 + "\r\n";
            }

            string landAkrString = "";
            // The country's KurzZeichen and a hyphen prefix the postal code, e.g. "DE-12345".
            landAkrString = new Land(this.anschrift.LandID).KurzZeichen + "-";
            s = $"{s}\r\n{landAkrString}{this.Anschrift.Plz.Trim()} {this.Anschrift.Ort.Trim()} {this.Anschrift.Straße.Trim()}";

            if (AnsprechpartnerName != "")
            {
                s += "\r\n" + AnsprechpartnerName;
            }
            if (Telefon != "")
            {
                s += " (Tel. " + Telefon + ")";
            }

            // Trim drops leading breaks left by an empty Bezeichnung, and the Replace collapses
            // the blank line before the address, e.g. "Firma A\r\n\r\nDE-12345 Stadt Weg
            // 1\r\nEinkauf (Tel. 0123)" becomes "Firma A\r\nDE-12345 Stadt Weg 1\r\nEinkauf (Tel.
            // 0123)".
            return s.Trim().Replace("\r\n\r\n", "\r\n");
        }

        public override string ToString()
        {
            // Position and first name line, plus the contact when set, e.g. "2 Firma A - Einkauf";
            // an address not in the list shows as "0 Firma A".
            string result = Nummer + " " + Bezeichnung;
            if (!string.IsNullOrEmpty(AnsprechpartnerName))
            {
                result += " - " + AnsprechpartnerName;
            }
            return result;
        }

        public string TransportversicherungBeleg(IsoCode Iso)
        {
            try
            {
                // Returns the text for the requested language, or "" when it is null or empty. If
                // reading throws, the exception goes to VerweisManager.SendException and the
                // current-language text is returned instead.
                string value = jsontransportversicherung.GetString(IsoCode: Iso);
                return string.IsNullOrEmpty(value) ? "" : value;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                return Transportversicherung;
            }
        }

        private void UpdateValues()
        {
            // Writes all columns except BelegID to the row with this id; Save calls it, and calls
            // it again after the constraint cleanup.
            dbConn.UpdateValues("bestellunglieferanschriften", "BestellungLieferanschriftenID=" + ID,
                new Parameter("KundenID", Geschäftspartner),
                new Parameter("aBez", Bezeichnung),
                new Parameter("aBez2", Bezeichnung2),
                new Parameter("aBez3", Bezeichnung3),
                new Parameter("TransportartID", Transportart),
                new Parameter("AnschriftID", Anschrift.ID),
                new Parameter("aVersandInfo", jsonversandinfo.JSON),
                new Parameter("aTransportversicherung", jsontransportversicherung.JSON),
                new Parameter("aPaketnummer", PaketNummer),
                new Parameter("aTelefon", Telefon),
                new Parameter("aAnsprechpartner", AnsprechpartnerName),
                new Parameter("AnsprechpartnerID", DbConnection.NullsafeInt(anspID)),
                new Parameter("LieferbedingungID", Lieferbedingung),
                new Parameter("aVDAcode", vdaCode)
                );
        }

        public string VersandInfoBeleg(IsoCode Iso)
        {
            try
            {
                string value = jsonversandinfo.GetString(IsoCode: Iso);
                // Unlike TransportversicherungBeleg, an empty or whitespace-only text for the
                // requested language falls back to the current user's language text.
                return string.IsNullOrWhiteSpace(value) ? VersandInfo : value;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                return VersandInfo;
            }
        }
        #endregion Methoden
    }
}
