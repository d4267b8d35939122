/*
 * Holds the costing basis of one work step: its times with units, variable and fixed quantities,
 * scrap values, fixed costs and the links to a costing or subassembly record. The Datensatz base
 * fills the fields through LoadFieldsRaw and saves them with the parameters built in
 * GetSaveParameter. Child resource, material, subassembly and outside-service records are read by
 * this record's ID on first access and then cached in the fields. Ausbringmenge and FLartikelLaden
 * look up the work step that the stored technology position points to.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;
using WaWi.Artikel.Artikelstamm;
using Fenvito.Dal;
using DatabaseLibrary.Base;
using Schema = Fenvito.Dal.Schema;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen
{
    public class KalkAGGrundlagen : Datensatz, IKalkAGGrundlagen
    {
        private int techPosID;
        private string bezeichnung = "";
        private string nummer = "";
        private WertEinheit ta;
        private WertEinheit tsLohn;
        private WertEinheit tsMaschine;
        private WertEinheit wartezeit;
        private WertEinheit transportzeit;
        private WertEinheit ausschuss;
        private decimal ausschussquote;
        private decimal mengeVar;
        private decimal mengeFix;
        private int kalkulationID;
        private int kalkulationBgGrundlagenID;
        private bool kalkulationssperre;
        /// <summary>
        /// Each of these child caches stays null until its property is first read, and from then on
        /// it is never reloaded.
        /// </summary>
        private List<KalkResGrundlagen> kalkRessourcen;
        private List<KalkBgGrundlagen> kalkBaugruppen;
        private List<KalkMatGrundlagen> kalkMaterialien;
        private KalkFLGrundlagen kalkFremdleistung;
        private decimal kosten;
        /// <summary>
        /// Set by callers and read by Ausbringmenge and ToString, but neither saved nor loaded by
        /// this class.
        /// </summary>
        private decimal mengeAGSoll;
        private decimal fixeKosten;
        /// <summary>
        /// Persisted as aPositionsnummer; an empty value makes Position return an empty string.
        /// </summary>
        public string AGPositionsnummer = "";
        public bool Nachkalkuliert;
        public decimal Ausbringmenge
        {
            // The factor B is the work step's processing quantity, found by joining the work step
            // to this record's technology position. If the query fails or returns something that
            // does not convert, B falls back to 1. Example: B = 2, MengeAGSoll = 110, MengeFix =
            // 10, MengeVar = 5 gives F = (110 - 10) / 5 = 20, so the result is 40.
            get
            {
                // Ausbringmenge = Bearbeitungsmenge* [gewünschte Liefermenge (bzw zusätzlicher Ausschuss)- fixe (Rüsten)] / variable

                string sql = "";
                sql += "SELECT fpBearbeitungmenge ";
                sql += "FROM arbeitsgang a JOIN techposition t ON a.arbeitsgangid=t.komponentid WHERE t.positionid=" + techPosID.ToString();



                decimal B;

                // The bare catch also hides database errors, so a broken query silently gives B =
                // 1.
                try
                {
                    B = Convert.ToDecimal(DbConnection.Current.gettext(sql));
                }
                catch
                {
                    B = 1;
                }

                decimal F;
                F = 0;
                // Guards the division; with MengeVar 0 the whole result is 0, whatever B is.
                if (mengeVar != 0)
                {
                    F = (this.mengeAGSoll - this.mengeFix) / this.mengeVar;
                }

                return (B * F);
            }

        }
        /// <summary>
        /// Reads the outside-service article ID of the work step behind this technology position
        /// and loads that article as a Variante.
        /// </summary>
        public Variante FLartikelLaden()
        {
            string sql = "";
            sql += "SELECT a.fremdleistungArtikelID FROM arbeitsgang a JOIN techposition t ON a.arbeitsgangid=t.komponentid WHERE t.positionid=" + techPosID.ToString();

            int FLartikelID = 0;

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                if (rd.Read())
                {
                    // A null column and a missing row both leave the ID at 0.
                    FLartikelID = rd.GetNullsafeInt("fremdleistungArtikelID", 0);
                }
            }
            // Any ID below 2 returns null instead of calling Variante.Load, which includes the 0
            // case.
            if (FLartikelID < 2)
            {
                return null;
            }
            return Variante.Load(FLartikelID);

        }
        public decimal FixeKosten
        {
            get { return fixeKosten; }
            set { fixeKosten = value; }
        }
        public decimal MengeAGSoll
        {
            get { return mengeAGSoll; }
            set { mengeAGSoll = value; }
        }
        public decimal Kosten
        {
            get { return kosten; }
            set { kosten = value; }
        }

        public string Position
        {
            get
            {
                // With no position number the text is empty, so callers can append it without
                // checking.
                if (this.AGPositionsnummer == "")
                {
                    return "";
                }

                // Ends with CRLF, so several of these texts can be joined into a multi-line
                // message.
                return Sprachtools.Translate("Position {0}: Arbeitsgang '{1} - {2}'\r\n", this.AGPositionsnummer, this.Nummer, this.Bezeichnung);

            }

        }
        /// <summary>
        /// Built from kalkResGrundlagen rows whose kalkAGGrundlagenID equals this ID, in ascending
        /// key order. Each row is handed to the child constructor together with this instance as
        /// parent.
        /// </summary>
        public List<KalkResGrundlagen> KalkRessourcen
        {
            get
            {
                if (this.kalkRessourcen == null)
                {
                    this.kalkRessourcen = new List<KalkResGrundlagen>();
                    string strSQL = "SELECT * FROM kalkResGrundlagen WHERE kalkAGGrundlagenID = " + this.ID.ToString() + " ORDER BY kalkResGrundlagenID ASC";
                    using (var rd = DbConnection.Current.getResultReaderEx(strSQL))
                    {
                        while (rd.Read())
                        {
                            this.kalkRessourcen.Add(new KalkResGrundlagen(this, rd.GetInt32("kalkResGrundlagenID"), rd));
                        }
                    }
                }
                return this.kalkRessourcen;
            }
        }

        /// <summary>
        /// Same lazy pattern as KalkRessourcen, reading kalkMatGrundlagen in ascending key order.
        /// </summary>
        public List<KalkMatGrundlagen> KalkMaterialien
        {
            get
            {
                if (this.kalkMaterialien == null)
                {
                    this.kalkMaterialien = new List<KalkMatGrundlagen>();
                    string strSQL = "SELECT * FROM kalkMatGrundlagen WHERE kalkAGGrundlagenID = " + this.ID.ToString() + " ORDER BY kalkMatGrundlagenID ASC";
                    using (var rd = DbConnection.Current.getResultReaderEx(strSQL))
                    {
                        while (rd.Read())
                        {
                            this.kalkMaterialien.Add(new KalkMatGrundlagen(this, rd.GetInt32("kalkMatGrundlagenID"), rd));
                        }
                    }
                }
                return this.kalkMaterialien;
            }
        }

        /// <summary>
        /// Same lazy pattern, reading kalkBGGrundlagen in ascending key order.
        /// </summary>
        public List<KalkBgGrundlagen> KalkBaugruppen
        {
            get
            {
                if (this.kalkBaugruppen == null)
                {
                    this.kalkBaugruppen = new List<KalkBgGrundlagen>();
                    string strSQL = "SELECT * FROM kalkBGGrundlagen WHERE kalkAGGrundlagenID = " + this.ID.ToString() + " ORDER BY kalkBGGrundlagenID ASC";
                    using (var rd = DbConnection.Current.getResultReaderEx(strSQL))
                    {
                        while (rd.Read())
                        {
                            this.kalkBaugruppen.Add(new KalkBgGrundlagen(this, rd.GetInt32("kalkBGGrundlagenID"), rd));
                        }
                    }
                }
                return this.kalkBaugruppen;
            }
        }

        /// <summary>
        /// Takes only the first matching kalkFLGrundlagen row. If there is none, the field stays
        /// null and every later access queries again.
        /// </summary>
        public KalkFLGrundlagen KalkFremdleistung
        {
            get
            {
                if (this.kalkFremdleistung == null)
                {
                    string strSQL = "SELECT * FROM kalkFLGrundlagen WHERE kalkAGGrundlagenID = " + this.ID.ToString() ;
                    using (var rd = DbConnection.Current.getResultReaderEx(strSQL))
                    {
                        if (rd.Read())
                        {
                            this.kalkFremdleistung = new KalkFLGrundlagen(this, rd.GetInt32("kalkFLGrundlagenID"), rd);
                        }
                    }
                }
                return this.kalkFremdleistung;
            }
        }
        #region DBDatenWrapper
        public int TechnologiePositionID
        {
            get { return techPosID; }
            set { techPosID = value; }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        public string Nummer
        {
            get { return nummer; }
            set { nummer = value; }
        }
        /// <summary>
        /// The setter accepts null or a value whose unit is in the time category and throws
        /// otherwise. LoadFieldsRaw goes through this setter, so a stored non-time unit makes
        /// loading fail.
        /// </summary>
        public WertEinheit TA
        {
            get { return ta; }
            set
            {
                if ((value != null) && (value.AktEinheit.Kategorie != EinheitKategorie.Zeit))
                    throw new ApplicationException(Sprachtools.Translate("Für Rüstzeiten können nur Werteinheiten mit Zeitbezug zugewiesen werden!"));
                ta = value;
            }
        }
        /// <summary>
        /// Same time-unit check as TA, for labour processing time.
        /// </summary>
        public WertEinheit TSLohn
        {
            get { return tsLohn; }
            set
            {
                if ((value != null) && (value.AktEinheit.Kategorie != EinheitKategorie.Zeit))
                    throw new ApplicationException(Sprachtools.Translate("Für Bearbeitungzeiten(Lohn) können nur Werteinheiten mit Zeitbezug zugewiesen werden!"));
                tsLohn = value;
            }
        }
        /// <summary>
        /// Same time-unit check as TA, for machine processing time.
        /// </summary>
        public WertEinheit TSMaschine
        {
            get { return tsMaschine; }
            set
            {
                if ((value != null) && (value.AktEinheit.Kategorie != EinheitKategorie.Zeit))
                    throw new ApplicationException(Sprachtools.Translate("Für Bearbeitungzeiten(Maschine) können nur Werteinheiten mit Zeitbezug zugewiesen werden!"));
                tsMaschine = value;
            }
        }

        /// <summary>
        /// Same time-unit check as TA.
        /// </summary>
        public WertEinheit Wartezeit
        {
            get { return wartezeit; }
            set
            {
                if ((value != null) && (value.AktEinheit.Kategorie != EinheitKategorie.Zeit))
                    throw new ApplicationException(Sprachtools.Translate("Für Wartezeiten können nur Werteinheiten mit Zeitbezug zugewiesen werden!"));
                wartezeit = value;
            }
        }
        /// <summary>
        /// Same time-unit check as TA; the message calls this value a transition time.
        /// </summary>
        public WertEinheit Transportzeit
        {
            get { return transportzeit; }
            set
            {
                if ((value != null) && (value.AktEinheit.Kategorie != EinheitKategorie.Zeit))
                    throw new ApplicationException(Sprachtools.Translate("Für Übergangszeiten können nur Werteinheiten mit Zeitbezug zugewiesen werden!"));
                transportzeit = value;
            }
        }
        /// <summary>
        /// Unlike the time properties, accepts any unit without a check.
        /// </summary>
        public WertEinheit Ausschuss
        {
            get { return ausschuss; }
            set { ausschuss = value; }
        }
        public decimal AusschussQuote
        {
            get { return ausschussquote; }
            set { ausschussquote = value; }
        }
        public bool Kalkulationssperre
        {
            get { return kalkulationssperre; }
            set { kalkulationssperre = value; }
        }
        public decimal MengeVar
        {
            get { return mengeVar; }
            set { mengeVar = value; }
        }
        public decimal MengeFix
        {
            get { return mengeFix; }
            set { mengeFix = value; }
        }
        public int KalkulationID
        {
            get { return kalkulationID; }
            set { kalkulationID = value; }
        }
        /// <summary>
        /// Stored as kalkBgGrundlagenID. A database null loads as 0.
        /// </summary>
        public int KalkulationBgGrundlagenID
        {
            get { return kalkulationBgGrundlagenID; }
            set { kalkulationBgGrundlagenID = value; }
        }
        #endregion


        /// <summary>
        /// Created once per instance and names the table together with its translated display name.
        /// </summary>
        public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition(Schema.Tables.Kalkaggrundlagen, Sprachtools.Translate("Arbeitsgangkalkulationgrundlage"));

        /// <summary>
        /// The Kalkulation and KalkBgGrundlagen constructors mirror each other. Only the ID
        /// variants pass an existing record ID, plus a flag, to the base.
        /// </summary>
        public KalkAGGrundlagen(Kalkulation parent)
            : base(parent)
        { }

        public KalkAGGrundlagen(Kalkulation parent, int ID)
            : base(ID, true, parent)
        { }

        public KalkAGGrundlagen(KalkBgGrundlagen parent)
            : base(parent)
        { }

        public KalkAGGrundlagen(KalkBgGrundlagen parent, int ID)
            : base(ID, true, parent)
        { }


        /// <summary>
        /// Each WertEinheit is split into a value parameter and a unit parameter with the suffix
        /// WE. The names must match the columns read in LoadFieldsRaw, so a rename has to change
        /// both places. MengeAGSoll and Kosten are not part of the list.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            Parameter[] prms = new Parameter[]
            {
                new Parameter("TechPosID", techPosID),
                new Parameter("aBezeichnung", bezeichnung),
                new Parameter("aNummer", nummer),
                new WertParameter("ta", ta),
                new EinheitParameter("taWE" ,ta),
                new WertParameter("tsLohn", tsLohn),
                new EinheitParameter("tsLohnWE", tsLohn),
                new WertParameter("tsMasch", tsMaschine),
                new EinheitParameter("tsMaschWE", tsMaschine),
                new WertParameter("wartezeit", wartezeit),
                new EinheitParameter("wartezeitWE", wartezeit),
                new WertParameter("transportzeit", transportzeit),
                new EinheitParameter("transportzeitWE", transportzeit),
                new Parameter("mengeVar", mengeVar),
                new Parameter("mengeFix",mengeFix),
                new WertParameter("ausschuss", ausschuss),
                new EinheitParameter("ausschussWE", ausschuss),
                new Parameter("ausschussquote",ausschussquote),
                new Parameter("kalkulationID", DbConnection.NullsafeInt(kalkulationID)),
                new Parameter("kalkBgGrundlagenID", DbConnection.NullsafeInt(kalkulationBgGrundlagenID)),
                new Parameter("fpFixeKosten",FixeKosten),
                new Parameter("Kalkulationssperre",kalkulationssperre),
                new Parameter("aPositionsnummer",AGPositionsnummer)
             };

            return prms;
        }

        /// <summary>
        /// Assigns through the public properties, so the time setters check each loaded unit. The
        /// resulting order matters: an exception at one property leaves the properties after it
        /// unset.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            this.TechnologiePositionID = rd.GetInt32("TechPosID");
            this.Bezeichnung = rd.GetString("aBezeichnung");
            this.Nummer = rd.GetString("aNummer");
            this.TA = WE.GetWertEinheit(rd, "ta");
            this.TSLohn = WE.GetWertEinheit(rd, "tsLohn");
            this.TSMaschine = WE.GetWertEinheit(rd, "tsMasch");
            this.Wartezeit = WE.GetWertEinheit(rd, "wartezeit");
            this.Transportzeit = WE.GetWertEinheit(rd, "transportzeit");
            this.MengeVar = rd.GetDecimal("mengeVar");
            this.MengeFix = rd.GetDecimal("mengeFix");
            this.Ausschuss = WE.GetWertEinheit(rd, "ausschuss");
            this.AusschussQuote = rd.GetDecimal("ausschussquote");
            this.KalkulationID = rd.GetNullsafeInt("kalkulationID", 0);
            this.KalkulationBgGrundlagenID = rd.GetNullsafeInt("kalkBgGrundlagenID", 0);
            this.FixeKosten = rd.GetDecimal("fpFixeKosten");
            this.Kalkulationssperre = rd.GetBoolean("Kalkulationssperre");
            this.AGPositionsnummer = rd.GetString("aPositionsnummer");
        }

        /// <summary>
        /// The number of decimals comes from the PPS quantity setting; with a setting of 2 the
        /// format string is "n2", for example "1,234.50 Durchläufe", depending on culture.
        /// </summary>
        public override string ToString()
        {
            return this.MengeAGSoll.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS) + " " + Sprachtools.Translate("Durchläufe");
        }
    }
}
