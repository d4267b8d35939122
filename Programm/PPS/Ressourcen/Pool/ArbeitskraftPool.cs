/*
 * Pool of labour resources (Arbeitskraft) built on PoolBase. Members are loaded lazily from
 * poolZuo joined with ressourcenHeader and cached in one list. Adding or removing a member first
 * persists the assignment through the base class, then edits that cached list and sets
 * ZuordnMengeGeändert. The Kick methods only drop entries from the cached list and touch no
 * database row. The category is read lazily from kategorieID, and setter changes are written to
 * History unless both old and new are null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using static DatabaseLibrary.Tools.Measure;
using PPS.Konstanten;
using PPS.Planung;
using PPS.Planung.Technologien.Logging;
using PPS.Ressourcen.Mitarbeiter;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

namespace PPS.Ressourcen.Pool
{
    public class ArbeitskraftPool : PoolBase
    {
        #region members
        private readonly User user;
        public ArrayList ArbeitkraftIDListe;
        private readonly DbConnection dbConn;
        private List<Ressource> zugewieseneArbeitskräfte; 
        #endregion

        #region constructors
        public ArbeitskraftPool() : base(User.Current, PoolTyp.Arbeitskraftpool)
        {
            // This constructor takes DbConnection.Current and leaves user unset, unlike the other
            // two, which use the current user's connection.
            dbConn = DbConnection.Current;
        }

        public ArbeitskraftPool(int id) : base(id)
        { 
            this.user = User.Current;
            dbConn = user.Datenbankverbindung;
        }

        public ArbeitskraftPool(string nummer) : base(nummer, PoolTyp.Arbeitskraftpool) {
            this.user = User.Current;
            dbConn = user.Datenbankverbindung;
        }
        #endregion

        #region properties
        public override Kategorie Kategorie
        {
            get
            {
                // The category is cached after the first load; kategorieID 0 means no category and
                // yields null without constructing one.
                if (kategorie != null) {
                    return kategorie;
                }

                if(kategorieID == 0) {

                    return null;
                }else {

                    return kategorie = new Kategorie(kategorieID);
                }
            }
            set
            {
                // The old description comes from base.Kategorie. Setting null over null adds no
                // entry, while any change between two non-null categories adds one even if they
                // are alike.
                if (base.Kategorie == null && value != null) {
                    History.AddEntry(new HistoryCheckEntry("", value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
                } else if (base.Kategorie != null && value == null) {
                    History.AddEntry(new HistoryCheckEntry(base.Kategorie.Bezeichnung, "", Konstanten.Konstanten.UTYP_PROPNAME));
                } else if (base.Kategorie != null && value != null) {
                    History.AddEntry(new HistoryCheckEntry(base.Kategorie.Bezeichnung, value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
                }

                kategorie = value;
                // kategorieID follows the object, so after clearing to null the getter again
                // returns null through the 0 case.
                this.kategorieID = kategorie == null ? 0 : kategorie.ID;

            }
        }

        public override List<Ressource> MemberList { 
            get
            {
                // The member list is loaded once and then reused, so in-memory removals from the
                // Kick methods are kept.
                if (this.zugewieseneArbeitskräfte != null) {
                    return this.zugewieseneArbeitskräfte;
                }
                return this.zugewieseneArbeitskräfte = FillPoolWithItsMembers();
            }
        }
        #endregion

        #region methods
        public override void KickInaktiveMembers(DateTime zeitpunkt) {
            if(this.MemberList != null) {
                // Reading MemberList above fills the backing field. Walking backwards lets
                // RemoveAt run without skipping the element that moves into the freed slot.
                for (int i = this.zugewieseneArbeitskräfte.Count-1; i >= 0 ; i--) {

                    if (((Arbeitskraft)this.zugewieseneArbeitskräfte[i]).IsAktiv(zeitpunkt, true, true) == false) {
                        this.zugewieseneArbeitskräfte.RemoveAt(i);
                    }
                }
            }
        }

        public override void KickMembers(IEnumerable<int> ressourcenHeaderIDs) {
            if (this.MemberList == null) {
                return;
            }

            // Each header ID removes at most one entry, the last match, because of the break.
            // Example: headers [5, 7, 5] with IDs {5} leave [5, 7].
            foreach (var ressourcenHeaderID in ressourcenHeaderIDs) {
                for (int i = this.zugewieseneArbeitskräfte.Count-1; i >= 0; i--) {
                    if (((Arbeitskraft)this.zugewieseneArbeitskräfte[i]).RessourcenHeaderID == ressourcenHeaderID) {
                        this.zugewieseneArbeitskräfte.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private List<Ressource> FillPoolWithItsMembers() {

            // UsingSpan wraps the whole load in a measurement span named after this method.
            using (UsingSpan("ArbeitskraftPool.FillPoolWithItsMembers")) {
                var temp = new List<Ressource>();

                // Bringt Alle zugwesiesnen Arbeitskraft

                string SQL = "";
                SQL = SQL + "SELECT rh.RessourcenID ";
                SQL = SQL + "FROM poolZuo pz, ressourcenHeader rh ";
                SQL = SQL + "WHERE pz.ressourcenHeaderID = rh.ressourcenHeaderID ";
                // Each result row yields one Arbeitskraft via GetArbeitskraft. An empty pool
                // returns an empty list, not null, so MemberList keeps that list cached.
                SQL = SQL + "AND pz.poolID = " + this.ID;

                using (var reader = DbConnection.Current.getResultReaderEx(SQL, new Parameter[] {}))
                {
                    while (reader.Read()) {

                        temp.Add(Arbeitskraft.GetArbeitskraft(reader.GetInt32("ressourcenID")));
                    }
                }
        
                return temp;
            }
        }

        public static int GetAnzahlSubRessourcen(int LohnPoolID) {

            // Counts poolZuo rows for the pool directly in the database, so members kicked from a
            // cached list are still counted.
            using (var reader = DbConnection.Current.getResultReaderEx("Select count(ressourcenHeaderID) as cnt from poolZuo where poolID=" + LohnPoolID, new Parameter[] {})) 
            { 
                if(reader.Read()) 
                { 
                    return reader.GetInt32("cnt"); 
                } 
            }

            // Reached only if the reader returns no row.
            return 0;
        }

        public override void PoolMemberHinzufügen(Ressource iri) {
            
            // Null or non-Arbeitskraft arguments are ignored without an error.
            if (iri != null && (iri is Arbeitskraft)) {

                // prüft, ob die zugthart in der Liste noch nicht vorhanden is 

                foreach (Ressource i in this.MemberList) {
                    // Duplicates are detected by ID and reject the add with a translated message
                    // naming Nummer and Bezeichnung.
                    if (iri.ID == i.ID) {
                        throw new ApplicationException(Sprachtools.Translate("Die ausgewählte Ressource {0} ist bereits in der Liste vorhanden.", (i.Nummer + " - " + i.Bezeichnung)));
                    }
                }

                var zugthart = iri as Arbeitskraft;


                // Persisting comes first, so if saving throws, the cached list and the change flag
                // stay as they were.
                SavePoolMemberZuordnung(iri);
                this.MemberList.Add(zugthart);
                this.ZuordnMengeGeändert = true;
            }
        }

        public override void PoolMemberEntfernen(Ressource iri) {

            if (iri != null && (iri is Arbeitskraft)) {
                
                var i = iri as Arbeitskraft;
                // The assignment is removed in the database even if the object is not in the
                // cached list; List.Remove then just returns false.
                RemovePoolMemberZuordnung(iri);
                this.MemberList.Remove(i);
                this.ZuordnMengeGeändert = true;
            }

        }

        /// <summary>
        /// Liefert eine Liste der Arbeitskräfte, die nicht mehr aktiv sind.
        /// </summary>
        public List<Arbeitskraft> EnthaeltInaktiveArbeitskräfte() {

            var temp = new List<Arbeitskraft>();

            // Uses each member's NochAktiv flag, not the date-based IsAktiv check that
            // KickInaktiveMembers applies.
            foreach(Arbeitskraft ak in this.MemberList) {

                if (ak.NochAktiv == false) {
                    temp.Add(ak);
                }
            }

            return temp;
        }

        public override Kostenobjekt GetNeueKostenAusStamm()
        {
            // Returns the pool's existing Kostenobjekt rather than building a new one.
            return Kostenobjekt;
        } 

        public override List<Ressource> ReferenzierteObjekteLaden() {
            // Returns the cached list itself, so changes made by callers alter the pool's member
            // list.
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
