/*
 * Holds one row of eigenleistungresszuo, which links a resource to an Eigenleistung and stores its
 * cost rates, Einrichter/Bearbeiter flags, attribute bits, Verwendungsart and required count. It
 * reads and writes that row through DbConnection.Current. A new row comes from the two-argument
 * constructor with isnew set. An existing row comes from the ID constructor or
 * LadeNachArbeitsgang, which both fill fields through Load. Copy builds a new row and saves it at
 * once. Save inserts while isnew is true and otherwise updates by zuordnungID. Delete and
 * UpdateKosten also address the row by zuordnungID, so they only act on a row that was loaded or
 * saved.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.ZephirEinrichtung;
using PPS.Einrichtung;
using PPS.Ressourcen;
using PPS.Ressourcen.Werkzeug;

namespace PPS.Planung.Arbeitsgänge
{
    /// <summary>
    /// Ressource, the connection, ArbeitskraftRolle and aktArbeitsgang are excluded from
    /// serialization, so after deserialization dbConn is not restored. Ressource is rebuilt from
    /// RessourcenHeaderID on its next read.
    /// </summary>
    [Serializable]
public class EigenleistungRessourcen 
{
       	/// <summary>
       	/// Cache filled lazily by the Ressource getter and replaced by its setter.
       	/// </summary>
       	[NonSerialized]
        PPS.Ressourcen.Ressource _ressource;
		/// <summary>
		/// Key of the row (column EigenLeistZuoID). It stays 0 for a new instance until Save stores
		/// the key returned by the insert.
		/// </summary>
		private int zuordnungID;
		private int eigenleistungID;
        [NonSerialized]
        DbConnection dbConn;
        /// <summary>
        /// Bit field persisted as eAttrib; bit 1 (NICHT_TERMINIEREN) is read and written through
        /// BeimTerminierenBerücksichtigen.
        /// </summary>
        public short eattrib;    

        const int NICHT_TERMINIEREN = 1;
        string kurztext = "";


        /// <summary>
        /// Load writes this field directly, so stored values bypass the checks in the setter.
        /// </summary>
        int anzahlRessourcen = 1;
        public int AnzahlRessourcen
        {
            get { return anzahlRessourcen; }
            // The check depends on Ressource.FapTyp, so Ressource must resolve to an object before
            // this setter runs. For a pool with 3 members, 3 is accepted while 0 or 4 throw. For
            // Werkzeug, any positive value is accepted. For every other type, the value passed in
            // is ignored and the count becomes 1.
            set { 
                if (Ressource.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftpool ||
                    Ressource.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Maschinenpool)
                {
                    if (value > 0)
                    {
                        // The pool types are cast to PoolBase to reach their member count.
                        if (value <= ((PPS.Ressourcen.Pool.PoolBase)Ressource).AnzahlMember)
                        {
                            anzahlRessourcen = value;
                        }
                        else
                            throw new ApplicationException(Sprachtools.Translate("Die Anzahl der benötigten Ressourcen des Pools übersteigt die Menge seiner Mitglieder."));

                    }
                    else
                        throw new ApplicationException(Sprachtools.Translate("Mindestens eine Ressource des Pools muss verwendet werden."));

                }
                else if (Ressource.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Werkzeug)
                {
                    if ( value > 0)
                    {
                        anzahlRessourcen = value;
                    }
                    else
                        throw new ApplicationException(Sprachtools.Translate("Die Fachzahl darf nicht kleiner oder gleich 0 sein."));

                }
                else
                    anzahlRessourcen = 1; }
        }

        /// <summary>
        /// Starts an unsaved row for the given Eigenleistung; the first Save inserts it.
        /// </summary>
        public EigenleistungRessourcen(Arbeitsgang aktArbeitsgang, int eigenleistungID)
        {
            dbConn = DbConnection.Current;
            this.eigenleistungID = eigenleistungID;
            this.isnew = true;
            this.aktArbeitsgang = aktArbeitsgang;
        }

        /// <summary>
        /// Passes itself to Load so the first matching row fills this instance; if no row matches,
        /// Load throws.
        /// </summary>
        public EigenleistungRessourcen(int eigenleisungsZuoID, Arbeitsgang aktArbeitsgang)
        {
            dbConn = DbConnection.Current;
            Load("SELECT * FROM eigenleistungresszuo WHERE EigenLeistZuOID=" + eigenleisungsZuoID.ToString(), aktArbeitsgang, this);
        }

        /// <summary>
        /// Used by Load to create one instance per row when no target is given.
        /// </summary>
        EigenleistungRessourcen()
        {
            dbConn = DbConnection.Current;
        }

        /// <summary>
        /// With ctor null, each result row becomes a new instance and an empty result gives an
        /// empty list. With ctor given, the first row fills that object and the method returns at
        /// once; no row throws "Zuordnung nicht gefunden!".
        /// </summary>
        private static System.Collections.Generic.List<EigenleistungRessourcen> Load(string query, Arbeitsgang ag, EigenleistungRessourcen ctor)
        {
            System.Collections.Generic.List<EigenleistungRessourcen> ret = new System.Collections.Generic.List<EigenleistungRessourcen>();
            
            
            using (IDataReaderEx res = DbConnection.Current.getResultReaderEx(query))
            {
                while (res.Read())
                {


                    var retVal = ctor == null ? new EigenleistungRessourcen() : ctor;
                    ret.Add(retVal);
                    retVal.eigenleistungID = res.GetInt32("eigenleistungID");
                    retVal.zuordnungID = res.GetInt32("EigenLeistZuoID");
                    retVal.kurztext = res.GetString("akurzText");
                    retVal.RessourcenHeaderID = res.GetInt32("RessourcenHeaderID");
                    retVal.kostenTSminLohn = res.GetDecimal("fpKostenTSLohn");
                    retVal.kostenTSminMasch = res.GetDecimal("fpKostenTSMasch");
                    retVal.kostenTAmin = res.GetDecimal("fpKostenTA");
                    retVal.kostenFix = res.GetDecimal("fpKostenFix");
                    retVal.einrichter = res.GetBoolean("bEinrichter");
                    retVal.bearbeiter = res.GetBoolean("bBearbeiter");
                    retVal.eattrib = res.GetInt16("eAttrib");
                    // Verwendungsart is stored as a short ID and turned back into an object here;
                    // Save writes the object as the parameter.
                    retVal.verwendungsart = Verwendungsart.GetByID(res.GetInt16("eVerwendungsart"));
                    retVal.anzahlRessourcen = res.GetInt32("AnzahlRessourcen");
                    // ag is attached as given and is not part of the query.
                    retVal.aktArbeitsgang = ag;
                    retVal.isnew = false;

                    // A single-object load stops after the first row, so further matching rows are
                    // ignored.
                    if (ctor != null)
                        return ret;
                }

                if (ctor != null)
                    throw new ApplicationException(Sprachtools.Translate("Zuordnung nicht gefunden!"));
            }
            return ret;
        }

        /// <summary>
        /// Returns every assignment of the given eigenleistungID in reader order; ag is only
        /// attached to each result.
        /// </summary>
        public static System.Collections.Generic.List<EigenleistungRessourcen> LadeNachArbeitsgang(Arbeitsgang ag, int eigenleistungID)
        {
            return Load("SELECT * FROM eigenleistungresszuo WHERE eigenleistungID=" + eigenleistungID.ToString(), ag, null);
        }
		
		/// <summary>
		/// Deletes the row by zuordnungID in its own transaction. Only an ApplicationException is
		/// caught; it is rolled back and rethrown with its message appended to the translated text.
		/// </summary>
		public void Delete()
        {
			if (dbConn == null)
                throw new ApplicationException(Sprachtools.Translate("Keine DB_Verbindung!"));

			try 
            {
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("delete from EigenLeistungRessZuO where EigenLeistZuoID =" + zuordnungID.ToString());
				dbConn.Commit_OBSOLETE();
			} 
            catch (ApplicationException aex) 
            {
				dbConn.Rollback_OBSOLETE();
                	
				throw new ApplicationException(Sprachtools.Translate("Die Zuordnung konnte nicht gelöscht werden!{0}", new object[]{aex.Message}));
            }
        }

        /// <summary>
        /// Sends twelve parameters, either as an insert or as an update keyed by zuordnungID. A
        /// duplicate-entry error and any other exception are both rolled back and turned into
        /// ApplicationExceptions with different texts. FaktorVKP is not among the parameters.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                System.Collections.ArrayList collection = new System.Collections.ArrayList();
                
                collection.Add(new Parameter("EigenleistungID", eigenleistungID));
                collection.Add(new Parameter("RessourcenheaderID", RessourcenHeaderID));
                collection.Add(new Parameter("fpKostenTSLohn", kostenTSminLohn));
                collection.Add(new Parameter("fpKostenTSMasch", kostenTSminMasch));
                collection.Add(new Parameter("fpKostenTA", kostenTAmin));
                collection.Add(new Parameter("fpKostenFix", kostenFix));
                collection.Add(new Parameter("bEinrichter", Einrichter));
                collection.Add(new Parameter("bBearbeiter", Bearbeiter));
                collection.Add(new Parameter("AnzahlRessourcen", anzahlRessourcen));
                collection.Add(new Parameter("aKurztext", kurztext));
                collection.Add(new Parameter("eAttrib", eattrib));
                collection.Add(new Parameter("eVerwendungsart", verwendungsart));
                // The ArrayList is copied into the typed array that the insert and update calls
                // receive.
                Parameter[] myParams = new Parameter[collection.Count];
                collection.CopyTo(myParams);

                // The key returned by the insert is kept so that later Save, Delete and
                // UpdateKosten calls address this row.
                if (isnew)
                    zuordnungID = dbConn.InsertValues_ID("EigenleistungRessZUO", myParams);
                else
                    dbConn.UpdateValues("EigenleistungRessZUO", "EigenleistZuoID = " + zuordnungID.ToString(), myParams);

                dbConn.Commit_OBSOLETE();
                // isnew is cleared only after the commit, so a failed insert is tried as an insert
                // again on the next Save.
                isnew= false;
            }
            catch (DatabaseLibrary.ZephirDuplicateEntryException)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Die Ressource konnte nicht hinzugefügt werden sie existiert bereits!"));
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Die Ressource konnte nicht hinzugefügt werden!"));
            }
        }
		/// <summary>
		/// True while the row does not yet exist in the database; Load and a successful Save set it
		/// to false.
		/// </summary>
		public bool isnew;

		/// <summary>
		/// Reads only oldValue, never this instance. It builds a new row under the given
		/// eigenleistungID and saves it before returning, so the returned object already has its
		/// own zuordnungID.
		/// </summary>
		public EigenleistungRessourcen Copy(EigenleistungRessourcen oldValue, int eigenleistungID)
		{
			EigenleistungRessourcen retVal = new EigenleistungRessourcen(oldValue.aktArbeitsgang, eigenleistungID);
			retVal.kostenTSminMasch = oldValue.kostenTSminMasch;
			retVal.kostenTSminLohn = oldValue.kostenTSminLohn;
			retVal.kostenTAmin = oldValue.kostenTAmin;
			retVal.kostenFix = oldValue.kostenFix;
			// FaktorVKP is carried over in memory only, because Save does not write it.
			retVal.FaktorVKP = oldValue.FaktorVKP;

			retVal.KurzText = oldValue.KurzText;
			retVal.RessourcenHeaderID = oldValue.RessourcenHeaderID;
			// The copy shares the same resource object instead of creating a new one.
			retVal._ressource = oldValue._ressource;
            retVal.bearbeiter = oldValue.bearbeiter;
            retVal.einrichter = oldValue.einrichter;
            retVal.anzahlRessourcen = oldValue.anzahlRessourcen;
            retVal.eattrib = oldValue.eattrib;
            retVal.verwendungsart = oldValue.Verwendungsart;
			retVal.isnew = true;

			retVal.Save();
			return retVal;
		}

        /// <summary>
        /// Refreshes the resource's costs from master data, then copies them into the four fields
        /// and writes them to the row. KostenTWP goes to Lohn, KostenTMP to Masch, KostenTS to TA
        /// and KostenFix to Fix. All of this runs in one transaction, and any exception rolls back
        /// and is rethrown with its message only.
        /// </summary>
        public void UpdateKosten()
        {
			 try 
            {
				dbConn.BeginTransaction_OBSOLETE();

				// Must run before Kostenobjekt is read, or the old rates would be copied.
				Ressource.GetNeueKostenAusStamm();
				kostenTSminLohn = Ressource.Kostenobjekt.KostenTWP;
				kostenTSminMasch = Ressource.Kostenobjekt.KostenTMP;
				kostenTAmin = Ressource.Kostenobjekt.KostenTS;
				kostenFix = Ressource.Kostenobjekt.KostenFix;
				
				   // Decimals go through DecimalToDBDecimal so they are written as literals the
				   // database accepts inside the SQL text.
				   string query = "update EigenleistungressZuo set " +
					   "fpKostenTSLohn =" + DbConnection.DecimalToDBDecimal(kostenTSminLohn) +",fpKostenTSMasch=" + DbConnection.DecimalToDBDecimal(kostenTSminMasch) 
					   +",fpKostenTA=" + DbConnection.DecimalToDBDecimal(Ressource.Kostenobjekt.KostenTS) + ",fpKostenFix=" + DbConnection.DecimalToDBDecimal(Ressource.Kostenobjekt.KostenFix) 
					   +  " where EigenLeistZuOID =" + zuordnungID.ToString();

				   dbConn.nonquery(query);
				   dbConn.Commit_OBSOLETE();
			} 
            catch (Exception ex) 
            {
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
        }

        /// <summary>
        /// Builds an optional role line (none if neither flag is set), followed by three cost
        /// parts. The decimals use the PPS unit-price precision: with EinzelpreiseNKS_PPS = 2, the
        /// format becomes "n2" and 1.5 prints as 1.50 with culture-specific separators.
        /// </summary>
        public override string ToString()
        {
            String retVal = "";

            if (Einrichter && Bearbeiter)
            {
                retVal += Sprachtools.Translate("Einrichter & Bearbeiter") + "\n";
            }
            else if (Einrichter && !Bearbeiter)
            {
                retVal += Sprachtools.Translate("Einrichter") + "\n";
            }
            else if (!Einrichter && Bearbeiter)
            {
                retVal += Sprachtools.TranslateDom(Domain.PPS,"Bearbeiter") + "\n";
            }

            var wkz = Mandant.Current.Währung.WKZ;

            // The "Kosten TS" label shows kostenTAmin.
            retVal += Sprachtools.Translate("Kosten TS: ") + kostenTAmin.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS)
                + " " + wkz + " / min; ";

            // PPSEinrichtung.IsLohnTS(Ressource) chooses whether the labour rate or the machine
            // rate is shown as TP.
            retVal += Sprachtools.Translate("Kosten TP: ") + (PPSEinrichtung.IsLohnTS(Ressource) ? kostenTSminLohn.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS) : kostenTSminMasch.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS)) 
                + " " + wkz + " / min; ";
            retVal += Sprachtools.Translate("fixe Kosten: ") + kostenFix.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS)
                + " " + wkz + " / min";

            return retVal;
        }
        
        [NonSerialized]
        public RessourcenRolle ArbeitskraftRolle;
        public bool IsTeam;

        [NonSerialized]
        Arbeitsgang aktArbeitsgang;

        /// <summary>
        /// The four rates map to the columns fpKostenTSLohn, fpKostenTSMasch, fpKostenTA and
        /// fpKostenFix.
        /// </summary>
        decimal kostenTSminLohn;
        decimal kostenTSminMasch;
        decimal kostenTAmin;
        decimal kostenFix;
        public decimal FaktorVKP;

        public decimal KostenTSminLohn
        {
            get { return kostenTSminLohn; }
            set { kostenTSminLohn = value; }
        }

        public decimal KostenTSminMasch
        {
            get { return kostenTSminMasch; }
            set { kostenTSminMasch = value; }
        }

        public decimal KostenTAmin
        {
            get { return kostenTAmin; }
            set { kostenTAmin = value; }
        }

        public decimal KostenFix
        {
            get { return kostenFix; }
            set { kostenFix = value; }
        }

        /// <summary>
        /// Creates the resource through RessourcenFactory only when the cache is empty and
        /// RessourcenHeaderID is non-zero; otherwise it returns the cache, which may be null.
        /// </summary>
        public PPS.Ressourcen.Ressource Ressource {
            get 
            {
                if (_ressource == null && RessourcenHeaderID != 0)
                {
                    _ressource = PPS.Ressourcen.RessourcenFactory.CreateRessource(RessourcenHeaderID);
                }
                return _ressource; 
            }
            set 
            {
                // Setting null clears the ID to 0, so the getter then keeps returning null.
                this._ressource = value;
                RessourcenHeaderID = value == null ? 0 : value.RessourcenHeaderID;
            }
        }

        public string KurzText
        {
            get { return kurztext; }
            set { kurztext = value; }
        }

        bool einrichter;
        public bool Einrichter
        {
            get { return einrichter; }
            set { einrichter = value; }
        }

        bool bearbeiter;
        public bool Bearbeiter
        {
            get { return bearbeiter; }
            set { bearbeiter = value; }
        }		

        /// <summary>
        /// Setting this directly does not clear _ressource, so a resource that is already cached is
        /// still returned until Ressource is set.
        /// </summary>
        public int RessourcenHeaderID {
            get ; set ; }

        /// <summary>
        /// True while bit 1 of eattrib is clear. For example, eattrib 5 gives false, and setting
        /// the property to true turns 5 into 4 while leaving the other bits unchanged.
        /// </summary>
        public bool BeimTerminierenBerücksichtigen
        {
            get
            {
                return (this.eattrib & NICHT_TERMINIEREN) != NICHT_TERMINIEREN;
            }
            set
            {
                if (!value)
                {
                    this.eattrib |= NICHT_TERMINIEREN;
                }
                else
                {
                    this.eattrib &= (~NICHT_TERMINIEREN);
                }
            }
        }

        public int EigenleistungID
        {
            get { return eigenleistungID; }
            set { eigenleistungID = value; }
        }

        public Verwendungsart Verwendungsart
        {
            get { return verwendungsart; }
            set { verwendungsart = value; }
        }

        /// <summary>
        /// Verwendungsart.Ohne applies until Load or the setter changes it.
        /// </summary>
        Verwendungsart verwendungsart = Verwendungsart.Ohne;
}
	/// <summary>
	/// Repräsentiert die eingegebene Kostenstruktur einer Ressource
	/// quasi (===struct ) für Kosten
	/// </summary>
	public class EigenleistungSubRessourcen
	{
		/// <summary>
		/// The same four rates as the fields of EigenleistungRessourcen, held as public fields with
		/// no database access.
		/// </summary>
		public decimal KostenTSminLohn;
		public decimal KostenTSminMasch;
		public decimal KostenTAmin;
		public decimal KostenFix;
	}
}
