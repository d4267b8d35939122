/*
 * Keeps one assignment row in table EigenLeistungBgZuO that links an Eigenleistung to a Baugruppe,
 * given by its technology ID. Each row holds variable and fixed quantities, a reference kind, an
 * optional flag, a remark, flags for own production and for taking from stock, and an optional
 * storage place. The constructor that takes a Baugruppe inserts a bare row at once, and the
 * constructor that takes an ID reads an existing row. Property changes reach the database only
 * through Save, and Delete removes the row. Both reading paths share the static Load, which fills
 * either a given instance or new ones.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

using DatabaseLibrary;

using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;


using PPS.Betriebsmittel;
using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge.Interface;

namespace PPS.Planung.Arbeitsgänge
{
    [Serializable]
    public class EigenleistungBaugruppe : IFolgeartikelZuordnung
    {
        [NonSerialized]
        const string tableName = "EigenLeistungBgZuO";

        /// <summary>
        /// Only the three IDs, the reference kind, the optional flag and technid are serialized.
        /// The Baugruppe, both quantities, the remark and both flags come back with default values
        /// after deserialization.
        /// </summary>
        int zuordnungID;
        int eigenleistungID;
        int lagerplatzID;
        [NonSerialized]
        Baugruppe baugruppe;
        [NonSerialized]
        WertEinheit mengeVar;
        [NonSerialized]
        WertEinheit mengeFix;
        [NonSerialized]
        string bemerkung;
        [NonSerialized]
        bool canEigen;
        [NonSerialized]
        bool canLager;
        MatBgBezug baugruppenBezug;
        bool isOptional;
        /// <summary>
        /// Holds the technology ID separately from baugruppe, so TechnologieID still has a value
        /// after deserialization drops baugruppe.
        /// </summary>
        int technid;

        /// <summary>
        /// Inserts a row with only eigenleistungID and technologieID and keeps the generated key.
        /// The other columns get whatever the database gives them until Save runs.
        /// baugruppe.Technologie must not be null.
        /// </summary>
        public EigenleistungBaugruppe(Baugruppe baugruppe, int eigenleistungID)
        {
            this.baugruppe = baugruppe;
            this.eigenleistungID = eigenleistungID;

            this.zuordnungID = DbConnection.Current.InsertValues_ID(tableName, new Parameter("eigenleistungID", this.eigenleistungID), new Parameter("technologieID", this.baugruppe.Technologie.ID));
            technid = this.baugruppe.Technologie.ID;
        }

        /// <summary>
        /// Throws ApplicationException when no row has this key.
        /// </summary>
        public EigenleistungBaugruppe(int zuordnungID)
        {
            this.zuordnungID = zuordnungID;
            Load();
        }

        /// <summary>
        /// Lets the static Load create one empty instance per row read.
        /// </summary>
        private EigenleistungBaugruppe()
        {
        }

        /// <summary>
        /// Returns one new instance per matching row. The list is empty when the Eigenleistung has
        /// no Baugruppe assignments.
        /// </summary>
        public static List<EigenleistungBaugruppe> LadeNachEigenleistungID(int eigenleistungID)
        {
            return Load("SELECT * FROM " + tableName + " WHERE eigenleistungID = " + eigenleistungID, null);
        }

        private void Load()
        {
            Load("SELECT * FROM " + tableName + " WHERE BaugruppenZuOID = " + zuordnungID, this);
        }

        /// <summary>
        /// When ctor is given, Load fills that instance from the first row and returns at once.
        /// Otherwise it builds a new instance for every row.
        /// </summary>
        static List<EigenleistungBaugruppe> Load(string query, EigenleistungBaugruppe ctor)
        {
            List<EigenleistungBaugruppe> list = new List<EigenleistungBaugruppe>();
            try
            {
                using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(query))
                {
                    while (rd.Read())
                    {
                        EigenleistungBaugruppe toReturn = ctor == null ? new EigenleistungBaugruppe() : ctor;
                        list.Add(toReturn);
                        toReturn.zuordnungID = rd.GetInt32("BaugruppenZuOID");
                        // Rebuilds the Baugruppe from the stored technology ID. The same ID is
                        // also copied into technid.
                        toReturn.baugruppe = new Baugruppe(rd.GetInt32("technologieID"));
                        toReturn.technid = rd.GetInt32("technologieID");
                        toReturn.mengeVar = WE.GetWertEinheit(rd, "fpMengeVar");
                        toReturn.mengeFix = WE.GetWertEinheit(rd, "fpMengeFix");
                        toReturn.eigenleistungID = rd.GetInt32("eigenleistungID");
                        toReturn.baugruppenBezug = MatBgBezug.GetByID(rd.GetInt32("eBezug"));
                        toReturn.isOptional = rd.GetBoolean("bIsOptional");
                        toReturn.bemerkung = rd.GetString("aBemerkung");
                        toReturn.canEigen = rd.GetBoolean("bEigenfertigung");
                        toReturn.canLager = rd.GetBoolean("bLagerentnahme");
                        // A NULL storage place is read as 0. Save turns 0 back into NULL.
                        toReturn.lagerplatzID = rd.GetNullsafeInt("lagerplatzID", 0);

                        if (ctor != null)
                            return list;
                    }
                    // Reached only when ctor is set and the query returned no row. This exception
                    // is caught below and wrapped in the loading error, with this text as the
                    // inner message.
                    if (ctor != null)
                        throw new ApplicationException(Sprachtools.Translate("Die Eigenleistung 'Baugruppe' konnte nicht gefunden werden!"));
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure in one translated message, whether it comes from the reader,
                // a column read, Baugruppe or MatBgBezug lookups, or the not-found case above.
                throw new ApplicationException(Sprachtools.Translate("Es ist ein Fehler beim Laden der Eigenleistung 'Baugruppe' aufgetreten!\n{0}", ex.Message));
            }
            return list;
        }

        #region Properties

        public string Bemerkung
        {
            get { return bemerkung; }
            set { bemerkung = value; }
        }

        public MatBgBezug MaterialBaugruppenBezug
        {
            get { return baugruppenBezug; }
            set { baugruppenBezug = value; }
        }

        public bool IsOptional
        {
            get { return isOptional; }
            set { isOptional = value; }
        }
        /// <summary>
        /// Die Nummer der Baugruppe
        /// </summary>
        public string Nummer
        {
            get { return baugruppe.Nummer; }
        }
        public string Bezeichnung
        {
            get { return baugruppe.Bezeichnung; }
        }
        public Baugruppe Baugruppe
        {
            get { return baugruppe; }
            set { baugruppe = value; }
        }
        public WertEinheit MengeVar
        {
            get { return mengeVar; }
            set { mengeVar = value; }
        }
        public WertEinheit MengeFix
        {
            get { return mengeFix; }
            set { mengeFix = value; }
        }
        public int EigenleistungID
        {
            get { return eigenleistungID; }
            set { eigenleistungID = value; }
        }
        public int LagerplatzID
        {
            get { return lagerplatzID; }
            set { lagerplatzID = value; }
        }
        public bool CanEigen
        {
            get { return canEigen; }
            set { canEigen = value; }
        }
        public bool CanLager
        {
            get { return canLager; }
            set { canLager = value; }
        }
        public int TechnologieID
        {
            get { return technid; }
        }
        public WaWi.Artikel.Artikelstamm.Variante Artikel
        {
            get
            {
                // Walks the chain from Baugruppe through Technologie to BasisArtikel. It returns
                // null, rather than throwing, if any link in the chain is missing.
                if (Baugruppe != null && Baugruppe.Technologie != null && Baugruppe.Technologie.BasisArtikel != null && Baugruppe.Technologie.BasisArtikel.DefaultVariante != null)
                    return Baugruppe.Technologie.BasisArtikel.DefaultVariante;
                else
                    return null;
            }
        }
        #endregion

        #region Methods

        public void Save()
        {
            // 0 means no storage place, so it is written as NULL. For example, lagerplatzID 0
            // gives lagerplatzid = NULL, and 17 gives 17.
            Parameter lagerplatzidParam = lagerplatzID == 0
                                          ? new Parameter("lagerplatzid", null)
                                          : new Parameter("lagerplatzid", lagerplatzID);

            try
            {
                // The technology ID is taken from the current baugruppe, but the technid field is
                // not changed here. eigenleistungID is not among the columns written, so a new
                // value set through EigenleistungID is not stored by Save.
                DbConnection.Current.UpdateValues(tableName, "baugruppenZuOID = " + zuordnungID,
                                          new Parameter("technologieID", baugruppe.Technologie.ID),
                                          new WertParameter("fpMengeVar", mengeVar),
                                          new EinheitParameter("fpMengeVarWE", mengeVar),
                                          new WertParameter("fpMengeFix", mengeFix),
                                          new EinheitParameter("fpMengeFixWE", mengeFix),
                                          new Parameter("bIsOptional", isOptional),
                                          new Parameter("aBemerkung", bemerkung),
                                          new Parameter("eBezug", baugruppenBezug),
                                          new Parameter("bEigenfertigung", canEigen),
                                          lagerplatzidParam,
                                          new Parameter("bLagerentnahme", canLager));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Es ist ein Fehler beim Speichern der Eigenleistung 'Baugruppe' aufgetreten! \n{0}", ex.Message));
            }
        }


        /// <summary>
        /// Does not use this instance. It builds a new Baugruppe from elb's technology and creates
        /// a new row under the given eigenleistungID through the inserting constructor. It then
        /// copies the editable fields and saves, so the copy costs one insert and one update.
        /// </summary>
        public EigenleistungBaugruppe Copy(EigenleistungBaugruppe elb, int eigenleistungID)
        {
            EigenleistungBaugruppe copyElb = new EigenleistungBaugruppe(new Baugruppe(elb.Baugruppe.Technologie), eigenleistungID);
            copyElb.MengeVar = elb.MengeVar;
            copyElb.MengeFix = elb.MengeFix;
            copyElb.MaterialBaugruppenBezug = elb.MaterialBaugruppenBezug;
            copyElb.IsOptional = elb.IsOptional;
            copyElb.Bemerkung = elb.Bemerkung;
            copyElb.CanEigen = elb.CanEigen;
            copyElb.CanLager = elb.CanLager;
            // Assigns the field directly because the copy's storage place needs no conversion
            // before Save.
            copyElb.lagerplatzID = elb.lagerplatzID;

            copyElb.Save();

            return copyElb;
        }

        /// <summary>
        /// Deletes only the row with this instance's key. The object keeps its field values
        /// afterward.
        /// </summary>
        public void Delete()
        {
            try
            {
                string Query = "DELETE FROM " + tableName + " WHERE baugruppenZuOID = " + zuordnungID;

                DbConnection.Current.nonquery(Query);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Es ist ein Fehler beim Löschen der Eigenleistung 'Baugruppe' aufgetreten! \n{0}", ex.Message));
            }
        }




        #endregion
    }
}
