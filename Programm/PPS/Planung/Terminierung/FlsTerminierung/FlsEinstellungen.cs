/*
 * Holds one user's planning-board settings and persists them as a single row of the
 * flseinstellungen table, keyed by UserID. The constructor first sets defaults, then Load
 * overwrites them from that row or, when no row exists, inserts the defaults as the user's row.
 * GetSaveParameter packs the booleans into three integer bitmask columns, and Load unpacks them
 * with the same masks, so both must change together. Get hands out instances through a static
 * per-user cache, Save writes the row back and raises the static Saved event, and Reset empties
 * the cache.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Benutzerverwaltung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public class FlsEinstellungen : IPlantafelEinstellungen
    {
        /// <summary>
        /// Keyed by User.ID. Entries are replaced by every Get without UseCache and dropped only by
        /// Reset. A cached instance is shared, so a change made through one caller is seen by every
        /// other holder.
        /// </summary>
        private readonly static Dictionary<int, FlsEinstellungen> cache = new Dictionary<int, FlsEinstellungen>();
        /// <summary>
        /// Static, so subscribers receive saves of every user's settings; sender and argument are
        /// both the saved instance.
        /// </summary>
        public static event EventHandler<FlsEinstellungen> Saved;

        /// <summary>
        /// Private, so instances come from Get. Defaults must be in place before Load, because Load
        /// inserts the current values when the user has no row yet.
        /// </summary>
        private FlsEinstellungen(User User)
        {
            this.User = User;
            ZeilenDimension = PlantafelDimension.FlsRessourceReserviert;

            // Each filter starts from EnumWrapper.GetBitfeld for its type. These starting values
            // remain only for a null user or for a user without a stored row.
            AnsichtFilterung = EnumWrapper.GetBitfeld<AnsichtFilterung>();
            PlanungModusFilterung = EnumWrapper.GetBitfeld<PlanungModus>();
            BelegungQuelleFilterung = EnumWrapper.GetBitfeld<BelegungQuelle>();
            ArbeitsschrittFilterung = EnumWrapper.GetBitfeld<Arbeitsschritt>();
            RessourceFapTypFilterung = EnumWrapper.GetBitfeld<WindowsControlLibrary.Interfaces.FapTyp>();
            FaArtFilterung = EnumWrapper.GetBitfeld<WindowsControlLibrary.Interfaces.FertigungsauftragArt>();
            FaTypFilterung = EnumWrapper.GetBitfeld<WindowsControlLibrary.Interfaces.FertigungsauftragTyp>();
            FaStatusFilterung = EnumWrapper.GetBitfeld<WindowsControlLibrary.Interfaces.FertigungsauftragStatus>();
            MeldungTypFilterung = EnumWrapper.GetBitfeld<MeldungTyp>();
            MeldungPrioritätFilterung = EnumWrapper.GetBitfeld<MeldungPriorität>();
            Load();
        }

        public User User { get; }
        public PlantafelDimension ZeilenDimension { get; set; }
        public string ZeilenTextFilter { get; set; }
        /// <summary>
        /// The default width is the minimum pixels per day of the small day display mode.
        /// </summary>
        public int BreitePixelPerDay { get; set; } = Zeitanzeigemodus.Tag_klein.MinPixelPerDay;
        /// <summary>
        /// Field initializers run before the constructor body, so these defaults are also in effect
        /// when Load inserts a new row.
        /// </summary>
        public int TageZurück = 30;
        public int TageVor = 100;
        public int AnsichtFilterung;
        public int BelegungQuelleFilterung;
        public int ArbeitsschrittFilterung;
        public int PlanungModusFilterung;
        public int FaArtFilterung;
        public int FaTypFilterung;
        public int FaStatusFilterung;
        public int RessourceFapTypFilterung;
        public int MeldungPrioritätFilterung { get; set; }
        public int MeldungTypFilterung { get; set; }
        public int? ZeilenWerkbereichID;

        public bool TimerAktiv = false;
        public bool SucheBeimStart = true;
        public int TimerIntervalMinuten = 10;
        public bool ZeigeTechnologie = true;
        public bool ZeigeArbeitsgang = true;
        public bool ZeigeRessourceKürzel = true;
        public bool ZeigeArbeitsgangKürzel = true;
        public bool ZeigeTechnologieKürzel = true;

        public RessourcenSyncModus RessourcenSyncModus = RessourcenSyncModus.Arbeitsgang;
        public bool ZeitFixierungBeibehalten = true;
        public bool ZeitFixierungAufheben = true;
        public bool CacheAktualisieren = true;
        public int CacheAktualisierenMinuten = 30;

        private Parameter[] GetSaveParameter()
        {
            // Bit 2 is SucheBeimStart, 4 is TimerAktiv and 16 is CacheAktualisieren. For example,
            // search on start and cache refresh on with the timer off gives 2 | 16 = 18.
            int DatenOptionen = 0;
            DatenOptionen |= SucheBeimStart ? 2 : 0;
            DatenOptionen |= TimerAktiv ? 4 : 0;
            DatenOptionen |= CacheAktualisieren ? 16 : 0;

            // Bits 64, 128 and 256 show technology, operation and resource abbreviation, and bits
            // 1 and 2 show technology and operation abbreviations. The defaults, all true, give 64
            // + 128 + 256 + 1 + 2 = 451.
            int AnsichtOptionen = 0;
            AnsichtOptionen |= ZeigeTechnologie ? 64 : 0;
            AnsichtOptionen |= ZeigeArbeitsgang ? 128 : 0;
            AnsichtOptionen |= ZeigeRessourceKürzel ? 256 : 0;
            AnsichtOptionen |= ZeigeTechnologieKürzel ? 1 : 0;
            AnsichtOptionen |= ZeigeArbeitsgangKürzel ? 2 : 0;

            // Bit 1 keeps the time fixing and bit 2 lifts it; with both defaults true the value is
            // 3.
            int WeitereOptionen = 0;
            WeitereOptionen |= ZeitFixierungBeibehalten ? 1 : 0;
            WeitereOptionen |= ZeitFixierungAufheben ? 2 : 0;

            // Parameter names are the flseinstellungen column names. The same list serves Load's
            // insert and Save's update, and ZeilenWerkbereichID may be passed as null.
            return new Parameter[] {
                new Parameter("UserID", User.ID),
                new Parameter("DatenOptionen", DatenOptionen),
                new Parameter("TageVor", TageVor),
                new Parameter("TageZurueck", TageZurück),
                new Parameter("TimerIntervalMinuten", TimerIntervalMinuten),
                new Parameter("CacheAktualisierenMinuten", CacheAktualisierenMinuten),

                new Parameter("AnsichtOptionen", AnsichtOptionen),
                new Parameter("eZeilenDimension", ZeilenDimension),
                new Parameter("AnsichtBreite", BreitePixelPerDay),

                new Parameter("WerkbereichID", ZeilenWerkbereichID),
                new Parameter("eAnsichtFilterung", AnsichtFilterung),
                new Parameter("eBelegungQuelleFilterung", BelegungQuelleFilterung),
                new Parameter("eArbeitsschrittFilterung", ArbeitsschrittFilterung),
                new Parameter("ePlanungModusFilterung", PlanungModusFilterung),
                new Parameter("eFaArtFilterung", FaArtFilterung),
                new Parameter("eFaTypFilterung", FaTypFilterung),
                new Parameter("eFaStatusFilterung", FaStatusFilterung),
                new Parameter("eRessourceStrukturTypFilterung", RessourceFapTypFilterung),
                new Parameter("eMeldungPrioritaetFilterung", MeldungPrioritätFilterung),
                new Parameter("eMeldungTypFilterung", MeldungTypFilterung),

                new Parameter("WeitereOptionen", WeitereOptionen),
                new Parameter("eRessourcenSyncModus", (int)RessourcenSyncModus)
            };
        }

        /// <summary>
        /// Reads only the first row returned for the user. A null user leaves the defaults
        /// unchanged and makes no database call.
        /// </summary>
        public void Load()
        {
            if (User == null) return;
            using (var db = DbConnection.Current.getResultReaderEx($"SELECT * FROM flseinstellungen WHERE UserID = {User.ID}"))
            {
                // With no row, the current values are inserted, which are the constructor defaults
                // when called from there, so later Save calls have a row to update.
                if (db.Read())
                {
                    //Optionen
                    int DatenOptionen = db.GetInt32("DatenOptionen");
                    TageVor = db.GetInt32("TageVor");
                    TageZurück = db.GetInt32("TageZurueck");
                    TimerIntervalMinuten = db.GetInt32("TimerIntervalMinuten");
                    TimerAktiv = (DatenOptionen & 4) == 4;
                    SucheBeimStart = (DatenOptionen & 2) == 2;
                    CacheAktualisieren = (DatenOptionen & 16) == 16;
                    CacheAktualisierenMinuten = db.GetInt32("CacheAktualisierenMinuten");

                    //Ansicht
                    int AnsichtOptionen = db.GetInt32("AnsichtOptionen");
                    // Read as a byte and mapped back to the instance through EnumWrapper.GetByID.
                    ZeilenDimension = EnumWrapper.GetByID<PlantafelDimension>(db.GetByte("eZeilenDimension"));
                    BreitePixelPerDay = db.GetInt32("AnsichtBreite");

                    //Filterung
                    ZeilenWerkbereichID = db.IsDBNull("WerkbereichID") ? null : db.GetNullsafeInt("WerkbereichID", 0);
                    AnsichtFilterung = db.GetInt32("eAnsichtFilterung");
                    BelegungQuelleFilterung = db.GetInt32("eBelegungQuelleFilterung");
                    ArbeitsschrittFilterung = db.GetInt32("eArbeitsschrittFilterung");
                    PlanungModusFilterung = db.GetInt32("ePlanungModusFilterung");
                    FaArtFilterung = db.GetInt32("eFaArtFilterung");
                    FaTypFilterung = db.GetInt32("eFaTypFilterung");
                    FaStatusFilterung = db.GetInt32("eFaStatusFilterung");
                    RessourceFapTypFilterung = db.GetInt32("eRessourceStrukturTypFilterung");

                    ZeigeTechnologie = (AnsichtOptionen & 64) == 64;
                    ZeigeArbeitsgang = (AnsichtOptionen & 128) == 128;
                    ZeigeRessourceKürzel = (AnsichtOptionen & 256) == 256;
                    ZeigeTechnologieKürzel = (AnsichtOptionen & 1) == 1;
                    ZeigeArbeitsgangKürzel = (AnsichtOptionen & 2) == 2;

                    MeldungPrioritätFilterung = db.GetInt32("eMeldungPrioritaetFilterung");
                    MeldungTypFilterung = db.GetInt32("eMeldungTypFilterung");

                    //AdvancedOptions
                    int WeitereOptionen = db.GetInt32("WeitereOptionen");
                    // Plain cast of the stored int, mirroring the (int) cast in GetSaveParameter.
                    RessourcenSyncModus = (RessourcenSyncModus)db.GetInt32("eRessourcenSyncModus");
                    ZeitFixierungBeibehalten = (WeitereOptionen & 1) == 1;
                    ZeitFixierungAufheben = (WeitereOptionen & 2) == 2;
                }
                else
                    DbConnection.Current.InsertValues("flseinstellungen", GetSaveParameter());
            }
        }

        /// <summary>
        /// Updates the row matched by UserID, which Load inserts when it is missing. A null user
        /// returns without writing and without raising Saved.
        /// </summary>
        public void Save()
        {
            if (User == null) return;
            DbConnection.Current.UpdateValues("flseinstellungen", $"UserID = {User.ID}", GetSaveParameter());
            Saved?.Invoke(this, this);
        }

        /// <summary>
        /// A null user gets a fresh, uncached instance with defaults. Without UseCache, a new
        /// instance is always loaded from the database and replaces any cached one. With UseCache,
        /// the cached instance is returned if present; otherwise one is loaded and cached.
        /// </summary>
        public static FlsEinstellungen Get(User User, bool UseCache = false)
        {
            if (User == null) return new FlsEinstellungen(null);

            if (!UseCache || !cache.TryGetValue(User.ID, out FlsEinstellungen cachedItem))
            {
                cachedItem = new FlsEinstellungen(User);
                // Remove followed by Add acts as an overwrite, because Add alone would throw on an
                // existing key.
                if (cache.ContainsKey(User.ID)) 
                    cache.Remove(User.ID);
                cache.Add(User.ID, cachedItem);
            }
            return cachedItem;
        }

        /// <summary>
        /// Empties the cache so the next Get reloads from the database; instances already handed
        /// out keep their values.
        /// </summary>
        public static void Reset()
        {
            cache.Clear();
        }
    }
}
