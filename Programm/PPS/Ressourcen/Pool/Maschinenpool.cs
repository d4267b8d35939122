/*
 * Pool of machines built on PoolBase that works like the labour pool. Members come lazily from
 * poolZuo joined with ressourcenHeader and are cached in one list. Additions and removals persist
 * the assignment through the base class before changing that list and setting ZuordnMengeGeändert,
 * while KickMembers only trims the cached list. On top of this it can list shut-down machines
 * (MaschineStillgelegt), tell whether any exist, or remove them all through PoolMemberEntfernen,
 * which also deletes their assignments in the database. The category is read lazily from
 * kategorieID, and changes to it are logged to History.
 */
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using static DatabaseLibrary.Tools.Measure;
using PPS.Konstanten;
using PPS.Ressourcen.Maschinen;
using PPS.Planung.Technologien.Logging;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using System;
using System.Collections;

namespace PPS.Ressourcen.Pool
{
    public class Maschinenpool : PoolBase
    {
        #region members
        private readonly User user;
        private readonly DbConnection dbConn;
        private List<Ressource> zugewieseneMaschinen;
        #endregion

        #region constructors
        /// <summary>
        /// The parameterless and id constructors use DbConnection.Current; the number-based one
        /// takes the current user's connection.
        /// </summary>
        public Maschinenpool() : base(User.Current, PoolTyp.Maschinenpool) {
            this.dbConn = DbConnection.Current;
            this.user = User.Current;
        }

        public Maschinenpool(int id) : base (id) {
            this.dbConn = DbConnection.Current;
            this.user = User.Current;
        }

        public Maschinenpool(string nummer) : base(nummer, PoolTyp.Maschinenpool) {
            this.user = User.Current;
            this.dbConn = user.Datenbankverbindung;
        } 
        #endregion

        #region properties
        public override Kategorie Kategorie {
            get {
                // The category is cached after the first load; kategorieID 0 means none and
                // returns null.
                if (this.kategorie != null) {
                    return this.kategorie;
                }

                if (this.kategorieID == 0) {
                    return null;
                } else {
                    return this.kategorie = new Kategorie(this.kategorieID);
                }
            }
            set {
                // The old description comes from base.Kategorie. Null over null logs nothing, and
                // any other assignment logs the old and new descriptions.
                if(base.Kategorie == null && value != null) {
                    this.History.AddEntry(new HistoryCheckEntry("", value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
                }else if(base.Kategorie != null && value == null) {
                    this.History.AddEntry(new HistoryCheckEntry(base.Kategorie.Bezeichnung, "", Konstanten.Konstanten.UTYP_PROPNAME));
                } else if(base.Kategorie != null && value != null) {
                    this.History.AddEntry(new HistoryCheckEntry(base.Kategorie.Bezeichnung, value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
                }

                this.kategorie = value;
                // Null maps to kategorieID 0, which matches the getter's case for no category.
                this.kategorieID = value == null ? 0 : value.ID;
            }
        }

        #endregion

        #region methods
        public override void KickMembers(IEnumerable<int> ressourcenHeaderIDs) {
            // Reading MemberList triggers the lazy load, so zugewieseneMaschinen is filled before
            // the loop.
            if (this.MemberList == null) {
                return;
            }

            foreach (var ressourcenHeaderID in ressourcenHeaderIDs) {
                // The backward search with break removes only the last matching entry per header
                // ID; passing an ID twice removes two entries.
                for (int i = this.zugewieseneMaschinen.Count-1; i >= 0 ; i--) {
                    if (((Maschine)this.zugewieseneMaschinen[i]).RessourcenHeaderID == ressourcenHeaderID) {
                        this.zugewieseneMaschinen.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public override void PoolMemberHinzufügen(Ressource iri) {

            // Other resource types and null are ignored silently.
            if (iri != null && (iri is Maschine)) {

                // prüft, ob die zugthart in der Liste noch nicht vorhanden is 

                foreach (Ressource i in this.MemberList) {

                    // Matching is by ID; an existing member rejects the call with a translated
                    // message.
                    if (iri.ID == i.ID) {

                        throw new ApplicationException(Sprachtools.Translate("Die ausgewählte Ressource {0} ist bereits in der Liste  vorhanden.", (i.Nummer + " - " + i.Bezeichnung)));
                    }
                }

                var iZug = iri as Maschine;
                // The assignment is saved first, so a failing save leaves the cached list and the
                // flag untouched.
                SavePoolMemberZuordnung(iri);
                this.MemberList.Add(iZug);
                this.ZuordnMengeGeändert = true;
            }
        }

        public override void PoolMemberEntfernen(Ressource iri) {

            if (iri != null && (iri is Maschine)) {
                
                var i = iri as Maschine;
                // The database assignment is removed even if the object is not found in the cached
                // list.
                RemovePoolMemberZuordnung(iri);
                this.MemberList.Remove(i);
                this.ZuordnMengeGeändert = true;
            }

        }

        public ArrayList EnthaeltStillglMaschinen() {

            var temp = new ArrayList();

            // Collects the shut-down machines without changing the pool.
            foreach(Maschine m in this.MemberList) {

                if(m.MaschineStillgelegt) {
                    temp.Add(m);
                }
                
            }

            return temp;
        }

        /// <summary>
        /// Returns true as soon as one member is shut down; an empty pool gives false.
        /// </summary>
        public bool EsM() {
            bool stillgelegt = false;

            foreach (Ressource i in this.MemberList) {
                stillgelegt = ((Maschine)i).MaschineStillgelegt;

                if (stillgelegt == true) {break;}
            }

            return stillgelegt;
        }

        public void StllglLöschen() {
            bool stillgelegt = false;

            // Count is re-read on each pass because removals shrink the list, and i-- re-checks
            // the slot the next machine moved into. Example: for [A shut down, B], A is removed at
            // i = 0, i becomes -1, and the loop then checks B at i = 0.
            for (int i = 0; i < this.MemberList.Count; i++) {
                stillgelegt = ((Maschine)this.MemberList[i]).MaschineStillgelegt;

                if (stillgelegt) {
                    PoolMemberEntfernen((Maschine)this.MemberList[i]);
                    i--;
                }
            }

        }

        private List<Ressource> FillPoolWithItsMembers() {

            using (UsingSpan("MaschinenPool.FillPoolWithItsMembers")) {
                var temp = new List<Ressource>();

                string SQL = "";

                SQL = SQL + "SELECT rh.RessourcenID ";
                SQL = SQL + "FROM poolZuo pz, ressourcenHeader rh ";
                SQL = SQL + "WHERE pz.ressourcenHeaderID = rh.ressourcenHeaderID ";
                // Each result row becomes a Maschine through GetMaschine; an empty pool gives an
                // empty list, which is then cached.
                SQL = SQL + "AND pz.poolID = " + this.ID;

                using (var reader = DbConnection.Current.getResultReaderEx(SQL, new Parameter[] { }))
                {
                    while (reader.Read()) {
                        temp.Add(Maschine.GetMaschine(reader.GetInt32("ressourcenID")));
                    }
                }
        
                return temp;
            }
        }

        public static int GetAnzahlSubRessourcen(int MaschinenPoolID) { // zeigt die Anzahl der Ressourcen im MaschinenPool an

            // Counts assignments in the database, independent of the cached list and any kicks
            // applied to it.
            using (var reader = DbConnection.Current.getResultReaderEx("Select count(ressourcenHeaderID) as cnt from poolZuo where poolID=" + MaschinenPoolID, new Parameter[] { })) 
            { 
                if(reader.Read()) 
                { 
                    return reader.GetInt32("cnt"); 
                } 
            }

            // Fallback for when the reader yields no row.
            return 0;
        }

        public override List<Ressource> MemberList {
            get
            {
                // The member list is loaded once and then reused, so in-memory removals from the
                // Kick methods are kept.
                if (this.zugewieseneMaschinen != null) {
                    return zugewieseneMaschinen;
                }
                return this.zugewieseneMaschinen = FillPoolWithItsMembers();
            }
        }

        public override List<Ressource> ReferenzierteObjekteLaden() {
            // Returns the cached list itself, so callers share it with the pool.
            return this.MemberList;
        }

        public override List<Ressource> ReferenziertePositionen {
            get { 
                return this.ReferenzierteObjekteLaden();
            }
        }
        #endregion
    }
}
