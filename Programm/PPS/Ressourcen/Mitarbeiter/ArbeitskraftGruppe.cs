/*
 * Keeps a group of workers (a team or a gang) as a row in arbeitskraftgruppe plus a row in
 * ressourcenheader, which point at each other through RessourcenHeaderID and RessourcenID. The
 * parameterless constructor inserts both rows and takes the edit lock in one transaction; the
 * other constructors find an existing group and read it with Load. Property setters record history
 * entries, and Save writes both rows, marks the lock row as modified, commits, and only then saves
 * the history. The member list is read lazily from arbeitskraft rows whose TeamID is this group's
 * ID. CheckZuordnung checks a new member's shift plan against the first member's, and the
 * Kostenobjekt getter sums or averages the members' costs depending on SpezifikationStatus, the
 * enum wrapper at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;

using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Tools;
using PPS.Konstanten;
using Mgmt.EinsatzPlanung;
using PPS.Planung.Technologien.Logging;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Globalization;


namespace PPS.Ressourcen.Mitarbeiter {
	/// <summary>
	/// Eine Gruppe von Arbeitskräften (Team oder Gespann).
	/// </summary>
	public class ArbeitskraftGruppe : Ressource , ILockableDatensatz, IExpandable, ITechnologiePositionInterface{

		/// <summary>
		/// Both come from User.Current at construction; every instance query uses dbConn, while the
		/// static GetAnzahlSubRessourcen uses DbConnection.Current instead.
		/// </summary>
		User user;
		DatabaseLibrary.DbConnection dbConn;
		/// <summary>
		/// Locker on this group's RessourcenHeader row, created in the constructor or in Load;
		/// Save, QueryEditmode, LeaveEditmode and Editiermodus all dereference it.
		/// </summary>
		private DataRowLocker rowLocker;
		/// <summary>
		/// True only while GetNeueKostenAusStamm runs, so that KostenBerechnung refreshes each
		/// member's costs from master data first.
		/// </summary>
		bool neueKostenLesen=false;
		bool deleted = false;
	    /// <summary>
	    /// Null means not loaded yet; the ArbeitskraftListe getter fills it on first access.
	    /// </summary>
	    private List<Arbeitskraft> arbeitskraftListe;


		/// <summary>
		/// Stays null for a new group until SpStatus is set; the SpStatus setter tests for null to
		/// log an entry without an old value.
		/// </summary>
		private SpezifikationStatus spezifikationStatus;

        /// <summary>
        /// Cached result of the Kostenobjekt getter, rebuilt whenever it is null or the group is
        /// Modified.
        /// </summary>
        PPS.Planung.Kostenobjekt k;
        /// <summary>
        /// Fortlaufender Nummernkreis
        /// </summary>
        private LaufnummerAlpha lfdnr;

        /// <summary>
        /// Der Loghelfer für die Technologiehistorie
        /// </summary>
        private HistoryLogHelper histLogHelper;

		/// <summary>
		/// The header is inserted first to get its ID; the group row references that header, and
		/// the header gets RessourcenID only after the group's ID exists. Any failure rolls back
		/// all three writes and rethrows with only the message.
		/// </summary>
		public ArbeitskraftGruppe()
		{
			this.user=User.Current;
			this.dbConn=user.Datenbankverbindung;
			IsNew = true;
			Modified= true;

			IsoCode iso =User.Current.IsoCode;
            zjBezeichnung = new ZJson(iso);
            zjMatchCode=new ZJson(iso);
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                AngelegtAm = dbConn.GetDateTime(false);
                // The next number is drawn for aNummer in ressourcenheader, considering only rows
                // with this type's TypID.
                lfdnr = new LaufnummerAlpha(NummerTyp.Arbeitskraftgruppe, "ressourcenheader", "aNummer", "TypID=" + FapTyp.ID.ToString(),true);
                nummer = lfdnr.Nummer;
                RessourcenHeaderID = dbConn.InsertValues_ID("ressourcenheader",
                    new Parameter("dateAngelegtAm", AngelegtAm),
                    new Parameter("aNummer", nummer),
                    new Parameter("TypID", FapTyp));
                ID = dbConn.InsertValues_ID("arbeitskraftgruppe",
                    new Parameter("ArbeitskraftGruppenID", ID),
                    new Parameter("RessourcenHeaderID", RessourcenHeaderID));

                dbConn.UpdateValues("ressourcenheader",
                                    "RessourcenHeaderID=" + RessourcenHeaderID.ToString(),
                                    new Parameter("RessourcenID", ID));

                // Must follow the header insert, because the locker is keyed on
                // RessourcenHeaderID.
                rowLocker = CreateDataRowLocker();
                // On success QueryEditmode calls Load, which keeps this locker because rowLocker
                // is already set and replaces the in-memory values with the stored ones.
                QueryEditmode();
                dbConn.Commit_OBSOLETE();
			}
			catch(Exception e )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message);
			}
		}


		/// <summary>
		/// Load throws ZephirRecordNotFoundException if no group row with a header of this type
		/// exists for the id.
		/// </summary>
		public ArbeitskraftGruppe(int id ){
			
			this.user=User.Current;
			this.dbConn=user.Datenbankverbindung;
			ID=id;
			Load(id);
		}


		/// <summary>
		/// Searches by aNummer without a type filter and takes the first match; Load then also
		/// requires the header to carry this type's TypID.
		/// </summary>
		public ArbeitskraftGruppe(string gruppenNummer){
			user= User.Current;
			dbConn=user.Datenbankverbindung;
		    using (IDataReaderEx rd = dbConn.getResultReaderEx("SELECT ArbeitskraftGruppenID FROM arbeitskraftgruppe a LEFT JOIN ressourcenheader h ON h.RessourcenHeaderID=a.ressourcenheaderId WHERE aNummer=" +
		                                                       DbTools.ValueToDBValue(gruppenNummer)))
		    {
		        if (!rd.Read())
                    
		            throw new ZephirRecordNotFoundException("Der Arbeitsplatz wurde nicht gefunden!".Translate());
		        ID = rd.GetInt32("ArbeitskraftGruppenID");
		    }
		    Load(ID);
		}


		public override FapTyp FapTyp
		{
		    get { return FapTyp.Arbeitskraftgruppe; }
		}

        /// <summary>
        /// The aliases HeaderID, HStatus and AGStatus are needed because both tables have
        /// RessourcenHeaderID and eStatus columns.
        /// </summary>
        private void Load(int id)
        {
            IsoCode iso = User.Current.IsoCode;
            zjBezeichnung = new ZJson(iso);
            zjMatchCode = new ZJson(iso);
            using (
                IDataReaderEx rd =
                    dbConn.getResultReaderEx("SELECT a.*,h.*,h.RessourcenHeaderID as HeaderID, h.eStatus as HStatus, a.eStatus as AGStatus  FROM arbeitskraftgruppe a,ressourcenheader h WHERE a.ArbeitskraftGruppenID=" + id.ToString()
                        + " AND h.ressourcenHeaderID=a.RessourcenHeaderID AND h.TypID="
                        + FapTyp.Arbeitskraftgruppe.ID.ToString()))
            {

                if (!rd.Read())
                    throw new ZephirRecordNotFoundException("Das Team wurde nicht gefunden!".Translate());

                // Name and match code go straight into the ZJson objects, bypassing the logging
                // setters.
                zjBezeichnung.JSON = rd.GetString("aBezeichnung");
                zjMatchCode.JSON = rd.GetString("aMatchCode");
                // Disabled so that the setters of Nummer and BeschreibungRTF do not log the loaded
                // values as changes.
                History.Enabled = false;

                Nummer = rd.GetString("aNummer");
                AngelegtAm = rd.GetDateTime("dateAngelegtAm");
                LetzteÄnderung = rd.GetZephirDate("dateletzteAenderung");
                RessourcenHeaderID = rd.GetInt32("HeaderID");
                BeschreibungRTF = rd.GetString("aBemerkung");
                ressourcenStatus = PPS.Enumerations.RessourcenStatus.GetByID(rd.GetInt32("HStatus"));
                // GetByID is documented to return null for an unknown ID, so an unexpected eStatus
                // leaves spezifikationStatus null.
                spezifikationStatus = SpezifikationStatus.GetByID(rd.GetInt32("AGStatus"));
                History.Enabled = true;
			

            }

            // Loading creates the row locker only when none exists, so a reload after QueryEditmode
            // keeps the locker that holds the lock on the header row.
            if (rowLocker == null)
                rowLocker = CreateRowVersionInfo();
		}

        /// <summary>
        /// Lädt die Arbeitskrafte für die Gruppe
        /// </summary>
        private void ArbeitskraftListeLoad() {
            // Builds a fresh list, one Arbeitskraft per arbeitskraft row whose TeamID equals this
            // ID; with no such rows the list is empty, not null.
            using (Measure.UsingSpan("ArbeitskraftGruppe.ArbeitskraftListeLoad"))
            {
                arbeitskraftListe = new List<Arbeitskraft>();

                using (
                    IDataReaderEx rd = dbConn.getResultReaderEx("SELECT * FROM arbeitskraft a WHERE a.TeamID=" + ID.ToString()))
                    while (rd.Read()) {
                        Arbeitskraft ak = new Arbeitskraft(rd.GetInt32("ArbeitskraftID"));
                        arbeitskraftListe.Add(ak);
                    }
            }
        }

        /// <summary>
        /// Lädt die Id´s der Werkbereiche, in denen diese Arbeitskraftgruppe zugeordnet ist.
        /// </summary>
        /// <returns>Liste der Werkbereichs-Ids</returns>
        public List<int> LoadWerkbereichIDs()
        {
            // Returns the distinct werkbereichIDs of the members' headers; the team condition in
            // the inner join's ON clause filters like a WHERE, and the list is empty for a group
            // without members.
            var result = new List<int>();

            using (IDataReaderEx rd =
                dbConn.getResultReaderEx("SELECT DISTINCT h.werkbereichID " +
                                         "FROM arbeitskraft a " +
                                         "JOIN ressourcenHeader h " +
                                         "ON h.ressourcenHeaderID=a.ressourcenHeaderID " +
                                         "AND a.teamid=" + ID.ToString()))
                while (rd.Read())
                    result.Add(rd.GetInt32("werkbereichid"));

            return result;
        }

		public static int GetAnzahlSubRessourcen(int ArbeitskraftGruppenID){

			// Counts the members of any group by ID without loading the group; 0 is returned if
			// the reader yields no row.
			using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("Select count(Arbeitskraftid) as cnt from arbeitskraft where TeamID=" + ArbeitskraftGruppenID.ToString()))
				if(rd.Read())
					return rd.GetInt32("cnt");
			return 0;
		}


		public int PoolID
		{
			get
			{
				// Constant 0 for every group.
				return 0;
			}
		}

		public override void Save()
		{
			try
			{
				// Both rows are updated in one transaction; rowLocker.Modify runs before the
				// commit, and History.Save runs after it, so history is written only for a
				// committed save.
				dbConn.BeginTransaction_OBSOLETE();

				dbConn.UpdateValues("ArbeitskraftGruppe",
									"ArbeitskraftGruppenID = " + ID.ToString(),
									new Parameter("aBemerkung", BeschreibungRTF),
									new Parameter("eStatus", spezifikationStatus),
									new Parameter("aBemerkungHistory", BeschreibungHistoryRTF));



				dbConn.UpdateValues("RessourcenHeader",
									"RessourcenHeaderID = " + RessourcenHeaderID.ToString(),
									new Parameter("RessourcenID", ID),
						 			new Parameter("aBezeichnung", Bezeichnung),
                                    new Parameter("amatchCode", MatchCode),
					 			   	new Parameter("aNummer", Nummer),
					 				new Parameter("eStatus", ressourcenStatus));

				rowLocker.Modify();
				dbConn.Commit_OBSOLETE();
				History.Save();

				IsNew = false;
				Modified = false;
			}
			catch(ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException("Die Teamnummer ist bereits vergeben!\nBitte wählen Sie eine andere aus!".Translate());
			}
            catch (ZephirIllegalOperationException e)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(e.Message);
            }
		}

		/// <summary>
		/// Erstellt oder löscht den Zusammenhang Arbeitskraftgruppe-Arbeitskraft
		/// </summary>
		/// <param name="ak">betroffene Arbeitskraft</param>
		public void SaveArbeitskraftZuordnung(Arbeitskraft ak){
			try
			{
				// The assignment is written through the worker first; the list is then loaded if
				// needed and the worker appended. This method does not call CheckZuordnung itself.
				ak.SaveTeamZuordnung(ID);
				ArbeitskraftListe.Add(ak);
			}
			catch(ZephirIllegalOperationException e)
			{
				throw new ApplicationException(e.Message);
			}

		}
		/// <summary>
		/// Matches by ID, not by reference, and loads the member list if it is not loaded yet.
		/// </summary>
		private bool CheckContains(Arbeitskraft ak)
		{
			foreach(Arbeitskraft ak1 in ArbeitskraftListe)
				if(ak.ID== ak1.ID)
					return true;
			return false;
		}

		public void CheckZuordnung(Arbeitskraft NeuesMitglied)
		{

	
				
			// The duplicate check comes first and also forces the list to load, which the
			// following test of the arbeitskraftListe field relies on.
			if (CheckContains(NeuesMitglied))
				throw new ApplicationException("Diese Arbeitkraft ist bereits zugeordnet!\nWählen Sie bitte eine andere.".Translate());

			// Without existing members, or with specification Keines, any worker is accepted
			// without comparing shifts.
			if(arbeitskraftListe == null || arbeitskraftListe.Count==0 || spezifikationStatus==SpezifikationStatus.Keines)
				return;

		    DateTime dt = dbConn.GetDate();

            // Only the first existing member is compared, using both workers' planning day for the
            // database's current date.
            Mgmt.EinsatzPlanung.EinsatzplanungTag tagVorhanden = Mgmt.EinsatzPlanung.EinsatzplanungTag.Get(Mgmt.EinsatzPlanung.RessourceTyp.Arbeitskraft, arbeitskraftListe[0].RessourcenHeaderID, dt, null);
            Mgmt.EinsatzPlanung.EinsatzplanungTag tagHinzu = Mgmt.EinsatzPlanung.EinsatzplanungTag.Get(Mgmt.EinsatzPlanung.RessourceTyp.Arbeitskraft, NeuesMitglied.RessourcenHeaderID, dt, null);
		
			// With null-conditionals, two workers without a shift plan assignment compare as null
			// == null and count as having the same plan.
			bool gleicherSchichtplan = tagVorhanden.Soll.SchichtplanZuordnung?.Schichtplan.ID == tagHinzu.Soll.SchichtplanZuordnung?.Schichtplan.ID;
			bool gleicherSchichttag = tagVorhanden.Soll.SchichtZuordnung?.Wochennummer == tagHinzu.Soll.SchichtZuordnung?.Wochennummer 
							     && tagVorhanden.Soll.SchichtZuordnung?.Wochentag == tagHinzu.Soll.SchichtZuordnung?.Wochentag;

			
			// Example: an existing member on week 1, Monday of plan 7 and a new one on week 1,
			// Monday of plan 7 pass for Team but are rejected for a gang, which needs the same
			// plan on a different shift day.
			if (spezifikationStatus==SpezifikationStatus.Team)
			{
				if (gleicherSchichtplan && gleicherSchichttag)
					return;
				else
				{ 
					throw new ApplicationException("Für die Arbeitskraftgruppe mit der Spezifikation 'TEAM' können nur Arbeitskräfte mit dem gleichen Schichtplan sowie dem gleichen Schichttag innerhalb dem Schichtplan zugeordnet werden.".Translate());
				}

			}
			else
			{
				if (gleicherSchichtplan && !gleicherSchichttag)
					return;
				else
				{ 
					throw new ApplicationException("Für die Arbeitskraftgruppe mit der Spezifikation 'GESPANN' können nur Arbeitskräfte mit dem gleichen Schichtplan, aber unterschiedlichem Schichttag innerhalb dem Schichtplan zugeordnet werden.".Translate());
				}
			}


		}

		public override void Delete()
		{
            // Taking the lock sits outside the try, so a lock conflict surfaces with its own
            // message.
            QueryEditmode();
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				//zugeordnete Mitglieder freigeben
				dbConn.UpdateValues("Arbeitskraft",
									"TeamID = " + ID.ToString(),
									new Parameter("TeamID",null));

				dbConn.DeleteRow("ArbeitskraftGruppe", "ArbeitskraftGruppenID=" + ID.ToString());
				dbConn.DeleteRow("RessourcenHeader", "RessourcenHeaderID=" + RessourcenHeaderID.ToString());

				dbConn.Commit_OBSOLETE();
				// History is marked as deleted only after the commit.
				History.Delete();
				deleted = true;
				IsNew = false;
				Modified = false;
			}
			catch(ZephirConstraintException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException("Die Arbeitskraftgruppe kann nicht gelöscht werden da sie noch verwendet wird!".Translate());
			}
			catch(Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message);
			}
		}
		/// <summary>
		/// die Liste der zugeordneten Arbeitskrfte
		/// </summary>
		public  List<Arbeitskraft> ArbeitskraftListe
		{
            // The first read triggers ArbeitskraftListeLoad; assigning through the setter replaces
            // the list without touching the database.
            get { if (arbeitskraftListe == null) ArbeitskraftListeLoad();
                  return arbeitskraftListe; }
			set{arbeitskraftListe=value;}
		}

		public ArrayList EnthaeltInaktiveArbeitskräfte(){
			ArrayList tmp = new ArrayList();
			// Collects members whose NochAktiv is false; the ArrayList is empty when all are
			// active.
			foreach (Arbeitskraft ak in ArbeitskraftListe){
				if (ak.NochAktiv==false)
					tmp.Add(ak);
			}

			return tmp;
		}

		public void LöscheArbeitskraftZuordnung(Arbeitskraft a) {
			try
			{
				// Any ApplicationException from removing the assignment is reported as the record
				// being edited by someone else.
				a.LöscheTeamZuordnung();
				arbeitskraftListe.Remove(a);
			}
			catch(ApplicationException){
				throw new ApplicationException("Der Datensatz wird gerade bearbeitet und kann daher nicht entfernt werden!".Translate());
			}
		}
		
		/// <summary>
		/// Berechnet die Kosten aus den zugeordneten Arbeitskräften
		/// </summary>
		public override PPS.Planung.Kostenobjekt Kostenobjekt
		{
			get
			{
				// The cache is kept only while the group is unmodified; while Modified is true,
				// each read recalculates.
				if(k==null || Modified == true)
				{
                    // k must be assigned before KostenBerechnung, because the calculation adds
                    // into it through this getter.
                    k = new PPS.Planung.Kostenobjekt();
					KostenBerechnung();
				}
				return k;
			}
		}

		private void KostenBerechnung()
		{
			// Modified is cleared during the calculation so that the getter reads inside the loop
			// return the current k instead of building a new one and recursing; the saved value is
			// restored at the end.
			bool modified = Modified;
			Modified = false;
			if(ArbeitskraftListe != null && ArbeitskraftListe.Count>0)
			{
				foreach(Arbeitskraft ak in ArbeitskraftListe)
				{
					if(neueKostenLesen == true)
						ak.GetNeueKostenAusStamm();
                    // Member costs are added up first; for a gang or Keines the sums are then
                    // divided by the member count. Example: members with KostenTWP 30 and 50 give
                    // 80 for a Team and 40 for a gang.
                    Kostenobjekt.KostenTWP +=ak.Kostenobjekt.KostenTWP;
                    Kostenobjekt.KostenTS += ak.Kostenobjekt.KostenTS;
                    Kostenobjekt.KostenFix += ak.Kostenobjekt.KostenFix;
				}
                // A Team, and also a null status, keeps the plain sums; without members, k keeps
                // the values of a freshly created Kostenobjekt.
                if (SpStatus == SpezifikationStatus.Gespann || SpStatus==SpezifikationStatus.Keines)
                {
                    Kostenobjekt.KostenTWP = Kostenobjekt.KostenTWP / ArbeitskraftListe.Count;
                    Kostenobjekt.KostenTS = Kostenobjekt.KostenTS / ArbeitskraftListe.Count;
                    Kostenobjekt.KostenFix = Kostenobjekt.KostenFix / ArbeitskraftListe.Count;
                }
			}
			Modified = modified;
		}
		public override PPS.Planung.Kostenobjekt GetNeueKostenAusStamm()
		{
			// The flag makes KostenBerechnung refresh each member's costs from master data; k is
			// cleared so that the getter recalculates.
			neueKostenLesen = true;
			k = null;
            // Reading the getter runs KostenBerechnung while the flag is set; resetting it
            // afterwards keeps later reads from reloading master data.
            PPS.Planung.Kostenobjekt newCosts = Kostenobjekt;
			neueKostenLesen = false;
			return newCosts;
		}
		
		

		
		/// <summary>
		/// gibt an ob die Aktion Arbeitsplatz löschen ausgeführt wurde
		/// </summary>
		public bool Deleted
		{
			get {return deleted;}
		}

		/// <summary>
		/// der Status der Arbeitskraftgruppe: Team oder Gespann
		/// </summary>
		public SpezifikationStatus SpStatus
		{
			get{return spezifikationStatus;}
			set
			{
                // A first assignment logs with an empty old value and false as the extra argument;
                // later changes log old and new Bezeichnung. A null value throws at
                // value.Bezeichnung.
                if (spezifikationStatus == null)
                {
                    History.AddEntry(new HistoryCheckEntry("", value.Bezeichnung, ArbeitskraftGruppeKonstanten.SPEZIFIKATION_PROPNAME), false);
                }
                else
                {
                    History.AddEntry(new HistoryCheckEntry(SpStatus.Bezeichnung, value.Bezeichnung, ArbeitskraftGruppeKonstanten.SPEZIFIKATION_PROPNAME));
                }
                spezifikationStatus = value;
			}
		}
        public void SetModified(bool val)
        {
            // Lets callers set or clear Modified directly, which also controls whether
            // Kostenobjekt recalculates.
            Modified = val;
        }

		#region Historie

		/// <summary>
		/// Bezeichnung 
		/// </summary>
		public override string Bezeichnung
		{
			get{ return base.Bezeichnung; }
			set
			{
				// The entry is added before assigning, so base.Bezeichnung still holds the old
				// value; the same order is used by the other logging setters here.
				History.AddEntry(new HistoryCheckEntry(base.Bezeichnung, value, Konstanten.Konstanten.BEZ_PROPNAME));
				base.Bezeichnung=value;
			}
		}
	
		/// <summary>
		/// Match code
		/// </summary>
		public override string MatchCode
		{
			get {return base.MatchCode;}
			set
			{
				History.AddEntry(new HistoryCheckEntry(base.MatchCode, value, Konstanten.Konstanten.MATCHCODE_PROPNAME));
				base.MatchCode=value;
			}
		}
	
		/// <summary>
		/// Bemerkung
		/// </summary>
		public override string BeschreibungRTF
		{
			get {return base.BeschreibungRTF;}
			set
			{
				History.AddEntry(new HistoryCheckEntry(base.BeschreibungRTF, value, Konstanten.Konstanten.BEMERK_PROPNAME));
				base.BeschreibungRTF=value;
			}
		}

		/// <summary>
		/// Nummer 
		/// </summary>
		public override string Nummer
		{
			get {return base.Nummer;} 
			set
			{
				// Number changes go through AendereNummer rather than a generic history entry.
				History.AendereNummer(base.Nummer, value);
				base.Nummer=value; 
			}
		}

        /// <summary>
        /// Der Loghelfer für die Technologiehistorie.
        /// </summary>
        public override HistoryLogHelper History
        {
            get
            {
                // Created on first use; Load switches it on and off, so the first load already
                // creates it.
                if (histLogHelper == null)
                    histLogHelper = new HistoryLogHelper(this, HistoryTables.ArbeitskraftGruppe);
                return histLogHelper;
            }
        }

		#endregion

		#region Locking

		/// <summary>
		/// den RowLocker für den Ressourcenheader erzeugen
		/// </summary>
		private	DataRowLocker CreateRowVersionInfo()
		{
			// Builds the same locker as CreateDataRowLocker; both depend on RessourcenHeaderID
			// being set already.
			return new DataRowLocker(User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID);
		}

        /// <summary>
        /// den RowLocker für den Ressourcenheader erzeugen
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID);
        }

		/// <summary>
		/// In den Editiermodus umschalten (lädt bei Erfolg den Datensatz)
		/// </summary>
		/// <returns>true wenn der Editiermodus ferteig ist</returns>
		public	 bool QueryEditmode() 
		{
			try
			{
				// Returns false without reloading if the locker refuses without throwing; on
				// success the record is reloaded so edits start from the stored state.
				if (rowLocker.QueryEditmode()) 
				{
					Load(ID);
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException e)
			{
				// A lock held by another user is reported with that user's full name.
				throw new ApplicationException("Das Team kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird".Translate(e.User.VollName));
			}
		}

		/// <summary>
		/// den Editiermodus beenden (freigeben)
		/// </summary>
		public	 void LeaveEditmode() 
		{
			// Releases the lock on the header row taken by QueryEditmode.
			rowLocker.LeaveEditmode();
		}

		/// <summary>
		/// Gibt an ob sich der Datensatz im editiermodus befindet
		/// </summary>
		public	 bool Editiermodus 
		{
			get {return rowLocker.Editiermodus;}
		}
		/// <summary>
		/// Löschen wenn der Datensatz noch nicht gespeichert wurde, ansonsten ein Freigeben
		/// </summary>
		public override void Discard()
		{
			// A new group already has rows inserted by its constructor, so discarding it deletes
			// them; otherwise only the lock is released. Pending history entries are rejected in
			// both cases.
			if (IsNew)
				Delete();
			else
			{
				LeaveEditmode();
				Modified=false;
			}
			History.Reject();
		}
		#endregion


	    public List<Ressource> ReferenzierteObjekteLaden()
	    {
	        // A new list is built on each call, so changes to the result do not affect the member
	        // list.
	        return ArbeitskraftListe.Cast<Ressource>().ToList();
	    }

	    public List<Ressource> ReferenziertePositionen
	    {
            // Loads the members on each read via ReferenzierteObjekteLaden.
            get { return ReferenzierteObjekteLaden(); }
		}
	}

	
	/// <summary>
	/// Klasse für die Verwaltung der einzelnen Spezifikationen für die Arbeitskraftgruppe
	/// der Spezifikation entweder Team oder Gespann
	/// </summary>
	public class SpezifikationStatus : EnumWrapper
	{
		/// <summary>
		/// The private constructor limits the values to the three instances below; their IDs 0, 1
		/// and 2 are what Save writes to the group's eStatus and Load reads back.
		/// </summary>
		private SpezifikationStatus(int val, string bez):base(val, bez)	{}
		/// <summary>
		/// Gespann
		/// </summary>
		public static readonly SpezifikationStatus Gespann = new SpezifikationStatus(0,"Gespann".Translate());
		/// <summary>
		/// Team
		/// </summary>
		public static readonly SpezifikationStatus Team= new SpezifikationStatus(1,"Team".Translate());
        /// <summary>
        ///  keines
        /// </summary>
        public static readonly SpezifikationStatus Keines = new SpezifikationStatus(2, "keines".Translate());

		
		/// <summary>
		/// gibt alle Spezifikationstyen  zurück
		/// </summary>
		public new static SpezifikationStatus[] GetValues()
		{
			// Casts the base result to this type's array so callers get typed values.
			return (SpezifikationStatus[])EnumWrapper.GetValues(typeof(SpezifikationStatus));
		}

		/// <summary>
		/// gibt den Spezifikationstyp mit der angegebenen ID zurück oder Null
		/// </summary>
		public static new SpezifikationStatus GetByID(int val)
		{
			// Casts the base lookup; Load depends on this to turn the stored eStatus into an
			// instance.
			return (SpezifikationStatus)EnumWrapper.GetByID(typeof(SpezifikationStatus),val);
		}
	}
}
