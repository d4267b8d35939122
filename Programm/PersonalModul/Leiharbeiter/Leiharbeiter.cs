/*
 * Models temporary workers stored in the leiharbeiter table on top of PersonalBase: it creates,
 * loads and saves them, converts the cost-rate unit on save, runs list queries and keeps an
 * optional static instance cache. The parameterless constructor reserves a free number, copies
 * defaults from the row with LeihArbID 1, saves at once and marks the object new, all inside one
 * transaction. LoadFieldsRaw keeps the loaded rate and unit so GetSaveParameter can tell an edited
 * rate from a mere unit switch. LeiharbeiterKontaktdaten exposes the worker's contact fields
 * through the shared Kontaktdaten type, reading and writing the worker itself.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Änderungsverfolgung;
using DatabaseLibrary.JSON;

namespace PersonalModul.Leiharbeiter
{
    public class Leiharbeiter : PersonalBase
    {
        public override string ArbeitskraftColumnIdBezeichnung { get; } = "LeiharbeiterID";

        public override string NummerKürzel { get; } = "L";

        public Kostensatzeinheit KostenPro { get; set; } = Kostensatzeinheit.Stunde;

        public Leiharbeiter()
        {
            //Absofort NR generieren für Personal, Fremdfirma, Fremdunternehmen
            using (Transaction tr = Transaction.Wrap(dbConn))
            {
                try
                {
                    // Reserves the next free value of the Nummer column in leiharbeiter under the
                    // counter name given, and the new worker takes it as its number.
                    laufnummer = new FreieLaufendeNummer("Fremdpersonalnummer", "leiharbeiter", "Nummer");
                    Nummer = (int)laufnummer.Nummer;

                    // The row with LeihArbID 1 serves as the template for defaults. If it is
                    // missing, the exception thrown below is caught by the handler further down
                    // and rethrown wrapped in the generic creation error.
                    using (IDataReaderEx rd = dbConn.getResultReaderEx("select * from leiharbeiter where LeihArbID=" + (1).ToString()))
                    {
                        if (!rd.Read())
                            throw new ApplicationException(Sprachtools.Translate("Die Fremdpersonal ID war ungültig."));

                        // eOptionen is a bit mask. The two Ralvenor flags below are read from it,
                        // and other bits are not carried over here.
                        int flags = rd.GetInt32("eOptionen");
                        Dokart = DokArt.GetByID(rd.GetInt32("eDokArt"));
                        DokumentNR = rd.GetString("DokNr");
                        Kostensatz = (decimal)rd["fpKostensatz"];
                        maxÜberstunden = rd.GetNullableDecimal("fpMaxUeberstunden");
                        maxMinusstunden = rd.GetNullableDecimal("fpMaxMinusstunden");
                        LieferantID = rd.GetNullsafeInt("LieferantID");
                        RalvenorPerApp = Util.HasFlag(flags, (int)PersonFlags.ZETAperApp);
                        RalvenorPerAvenue = Util.HasFlag(flags, (int)PersonFlags.ZETAperAvenue);
                    }

                    // The three names are fetched by joining the template row to its lookup table.
                    // ZJson with the user's ISO code picks the text from the stored value.
                    Abteilung = new ZJson(user.IsoCode, dbConn.gettext("select a.aAbtName from leiharbeiter l,Abteilung a where a.AbtID=l.AbtID and l.LeihArbID=" + (1).ToString())).GetString();
                    Funktion = new ZJson(user.IsoCode, dbConn.gettext("select f.aFunktion from leiharbeiter l,Funktion f where f.FunkID=l.FunkID and l.LeihArbID=" + (1).ToString())).GetString();
                    Personengruppe = new ZJson(user.IsoCode, dbConn.gettext("select g.aPersGrup from leiharbeiter l,Personengruppe g where g.PersGrupID=l.PersGrupID and l.LeihArbID=" + (1).ToString())).GetString();

                    // Save runs before the object is flagged new and modified, so the record is
                    // written with its reserved number first.
                    Save();

                    SetModified();
                    IsNew = true;

                    CopyKategorienListe();
                }
                catch (Exception ex)
                {
                    // Rolls back the reservation and the saved row before the error reaches the
                    // caller, with the original exception as the inner exception.
                    tr.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Anlegen des Datensatzes aufgetreten"), ex);
                }
            }
        }

        public Leiharbeiter(int ID, bool Load = true) : base(ID, Load)
        {
        }

        /// <summary>
        /// Table name, key column, translated display name, the "pers" value and the join-based
        /// select used for lists of this type.
        /// </summary>
        public static TableDefinition Definition { get; } = new TableDefinition(
            "leiharbeiter",
            "LeiharbID",
            Sprachtools.Translate("Fremdpersonal"),
            "pers",
            GetSelectFromJoin("leiharbeiter"));

        public override TeilnehmerTyp TeilnehmerTyp { get { return TeilnehmerTyp.Leiharbeiter; } }

        public override Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp => Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter;

        public override PersonalArt PersonalArt => PersonalArt.Leiharbeiter;

        public override PersonalTable PersonalTable => PersonalTable.Leiharbeiter;

        public decimal Kostensatz { get; set; }
        /// <summary>
        /// Snapshot of fpKostensatz taken at load. GetSaveParameter compares against it to decide
        /// whether the rate was edited.
        /// </summary>
        public decimal KostensatzVal { get; set; }
        /// <summary>
        /// ID of the unit that was active at load, used to detect a unit switch on save.
        /// </summary>
        private int KostenProIDVal;
        public int LieferantID { get; set; }
        public int LieferantPersNr { get; set; }

        /// <summary>
        /// Null means caching is off. Once created, entries stay until CacheDataFromDB is set to
        /// false, which drops the whole dictionary.
        /// </summary>
        private static Dictionary<int, Leiharbeiter> ht_cache = null;

        /// <summary>
        /// Created on first access and then reused for this instance.
        /// </summary>
        public override WindowsControlLibrary.Interfaces.Personen.Kontaktdaten Kontaktdaten => kontaktdaten ?? (kontaktdaten = new LeiharbeiterKontaktdaten(this));
        WindowsControlLibrary.Interfaces.Personen.Kontaktdaten kontaktdaten;

        public static bool CacheDataFromDB
        {
            get { return ht_cache != null; }
            set
            {
                // Uses the same lock as LoadCached, so the dictionary is never replaced while a
                // lookup is adding to it. Setting the current value again leaves the existing
                // cache untouched.
                lock (typeof(Leiharbeiter))
                {
                    if (!value && ht_cache != null)
                    {
                        ht_cache = null;
                    }
                    else if (value && ht_cache == null)
                    {
                        ht_cache = new Dictionary<int, Leiharbeiter>();
                    }
                }
            }
        }

        public string LieferantName
        {
            get
            {
                // A LieferantID of 0 means no supplier and gives an empty string without a query.
                // Otherwise both firm-name fields from kunden are joined with a space.
                if (LieferantID != 0)
                {
                    return dbConn.gettext("SELECT CONCAT(aFirm1,' ',aFirm2) FROM kunden WHERE KundenID=" + LieferantID);
                }
                return "";
            }
        }

        public string Text
        {
            get
            {
                // Each read queries the database for the stored aText of this ID.
                return dbConn.gettext("SELECT aText FROM leiharbeiter WHERE LeihArbID=" + this.ID);
            }
            set
            {
                // A null value is stored as an empty string.
                text = value ?? "";
            }
        }

        public override TableDefinition TableDefinition => Definition;

        public override DatensatzHistory History => base.History ?? (base.History = new DatensatzHistory(HistoryModul.Leiharbeiter, this));
        /// <summary>
        /// Converts the rate between hour and minute units before saving. If Kostensatz changed
        /// since load, it is stored as entered. If it did not change and the unit differs from the
        /// loaded one, it is rescaled to the selected unit, e.g. 30 per hour with Minute selected becomes 0.5.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            // Only KostenPro IDs 1 and 60 set a unit code, 0 and 1. Any other ID leaves 0.
            int KSatzEinheitID = 0;
            // An edited rate is saved unchanged, and only the unit code follows the current
            // selection.
            if (Kostensatz != KostensatzVal)
            {
                if (KostenPro.ID == 1)
                {
                    KSatzEinheitID = 0;
                }
                else if (KostenPro.ID == 60)
                {
                    KSatzEinheitID = 1;
                }
            }
            else if (KostenPro.ID == 1 && Kostensatz == KostensatzVal)
            {
                KSatzEinheitID = 0;
                // KostenPro.ID == 1 stores with KSatzEinheitID 0 and divides by 60, e.g. 60
                // becomes 1, but only when the loaded unit was a different one. This changes
                // Kostensatz in memory.
                if (KostenProIDVal != KostenPro.ID)
                    Kostensatz /= 60;
            }
            else if (KostenPro.ID == 60 && Kostensatz == KostensatzVal)
            {
                KSatzEinheitID = 1;
                // Multiplies by 60, e.g. 0.5 becomes 30, but only when the unit was switched since
                // load. This also changes Kostensatz in memory.
                if (KostenProIDVal != KostenPro.ID)
                    Kostensatz *= KostenPro.ID;
            }
            // Appends these columns to the parameters of the base class, so the base columns are
            // written as well.
            return base.GetSaveParameter().Concat(new Parameter[] {
                new Parameter("KSatzEinheitID", KSatzEinheitID),
                new Parameter("fpKostensatz",Kostensatz),
                new Parameter("bNochaktiv",NochAktiv),
                new Parameter("aLieferantNummer",LieferantPersNr),
                new Parameter("LieferantID",LieferantID)
            }).ToArray();
        }
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            base.LoadFieldsRaw(rd);
            NochAktiv = rd.GetBoolean("bNochaktiv");
            KostenPro = Kostensatzeinheit.GetByID(rd.GetInt32("KSatzEinheitID")) == null ? Kostensatzeinheit.Minute : Kostensatzeinheit.Stunde;
            // Kept together with KostensatzVal below as the load-time state that GetSaveParameter
            // compares against.
            KostenProIDVal = KostenPro.ID;
            Kostensatz = rd.GetDecimal("fpKostensatz");
            KostensatzVal = rd.GetDecimal("fpKostensatz");
            LieferantPersNr = rd.GetInt32("aLieferantNummer");
            LieferantID = rd.GetNullsafeInt("LieferantID");
        }
        public static List<Leiharbeiter> AusgeschiedenenListe(DbConnection DBConn)
        {
            // Selects workers still flagged active whose exit date is already before the
            // database's current date. One full load follows per ID.
            var ColIds = DBConn.getSingleColumn_Raw("SELECT LeihArbID FROM leiharbeiter WHERE bNochaktiv=1 AND dateAustritt IS NOT NULL AND dateAustritt<?", new Parameter("dateAustritt", DBConn.GetDate()));
            List<Leiharbeiter> Gps = new List<Leiharbeiter>();
            foreach (int ID in ColIds)
            {
                Leiharbeiter s = new Leiharbeiter(ID);
                Gps.Add(s);
            }
            return Gps;
        }

        /// <summary>
        /// Returns only workers whose RalvenorUserGuid has at least 36 characters, enough for a full
        /// GUID string. Optionally it keeps only those with the ZETAperAvenue flag. The label shows
        /// the number padded to three digits, followed by the ID, e.g. "L007 42".
        /// </summary>
        public static List<KeyValuePair<Guid, string>> Ralvenor_Leiharbeiter_Liste(DbConnection dbConn, Boolean RalvenorPerAvenue = false)
        {
            List<KeyValuePair<Guid, String>> Liste = new List<KeyValuePair<Guid, string>>();
            // With RalvenorPerAvenue false, the appended null adds nothing to the SQL. With true,
            // the bitwise test requires the ZETAperAvenue bit to be set.
            using (DataReaderEx rd = dbConn.getResultReaderEx("SELECT RalvenorUserGuid,Nummer,LeihArbID FROM leiharbeiter WHERE LENGTH(RalvenorUserGuid)>=36" + (RalvenorPerAvenue ? " AND (eOptionen & " + (int)PersonFlags.ZETAperAvenue + " = " + (int)PersonFlags.ZETAperAvenue + ")" : null)))
            {
                while (rd.Read())
                {
                    // Column 0 is read as the GUID key. The label is built from Nummer and
                    // LeihArbID.
                    KeyValuePair<Guid, String> kp = new KeyValuePair<Guid, string>(rd.GetGuid(0), String.Format("L{0:D3} {1}", rd.GetInt32(1), rd.GetInt32(2)));
                    Liste.Add(kp);
                }

                return Liste;
            }
        }

        // Personal laden
        public static Leiharbeiter LeiharbeiterLaden(Int32 Nummer)
        {
            // Looks the worker up by Nummer, not by LeihArbID. A null result means no row matched.
            String ID = DatabaseLibrary.DbConnection.Current.gettext(String.Format("SELECT LeihArbID FROM leiharbeiter WHERE Nummer={0}", Nummer));

            if (ID == null)
            {
                // With no match, an object is built with ID -1 rather than null being returned.
                return new Leiharbeiter(-1);
            }
            else
            {
                // Int32.Parse throws if the returned text is not an integer.
                return new Leiharbeiter(Int32.Parse(ID));
            }
        }

        public static Leiharbeiter LoadCached(int LeihArbID)
        {
            lock (typeof(Leiharbeiter))
            {
                if (CacheDataFromDB)
                {
                    // With caching on, repeated calls for the same ID return the same shared
                    // instance, so changes made through one caller are seen by all.
                    if (!ht_cache.TryGetValue(LeihArbID, out Leiharbeiter Gp))
                    {
                        Gp = new Leiharbeiter(LeihArbID);
                        ht_cache.Add(LeihArbID, Gp);
                    }
                    return Gp;
                }
                else
                {
                    // With caching off, every call loads a fresh instance from the database.
                    return new Leiharbeiter(LeihArbID);
                }
            }
        }
    }

    /// <summary>
    /// Wraps a Leiharbeiter and forwards every contact property to it. Setters write straight into
    /// the worker, so changes are saved with the worker.
    /// </summary>
    public class LeiharbeiterKontaktdaten : WindowsControlLibrary.Interfaces.Personen.Kontaktdaten
    {
        Leiharbeiter gp;
        public LeiharbeiterKontaktdaten(Leiharbeiter GP)
        {
            gp = GP;
        }
        public override WindowsControlLibrary.AnschriftControls.Anschrift Anschrift => gp.Anschrift;

        public override string Email { get => gp.Email; set => gp.Email = value; }
        public override string Fax { get => gp.Fax; set => gp.Fax = value; }
        public override string FaxVorw { get => gp.FaxVorw; set => gp.FaxVorw = value; }
        /// <summary>
        /// Mobile maps to the worker's Handy fields.
        /// </summary>
        public override string Mobil { get => gp.Handy; set => gp.Handy = value; }
        public override string MobilVorw { get => gp.HandyVorw; set => gp.HandyVorw = value; }
        /// <summary>
        /// The surname comes from the worker's Name property.
        /// </summary>
        public override string Nachname => gp.Name;
        public override string Nummer => gp.Nummer.ToString();
        public override string Telefon { get => gp.Tel; set => gp.Tel = value; }
        public override string TelefonVorw { get => gp.Vorw; set => gp.Vorw = value; }
        public override string VollName => gp.VollName;
        public override string Vorname => gp.Vorname;
    }
}
