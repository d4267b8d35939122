/*
 * Holds one material line of a work-step costing basis and turns it into quantities, display text
 * and purchase factors. LoadFieldsRaw fills a record from a data reader, and GetSaveParameter
 * writes the same columns back. GetMengeVar derives the variable material need from the reference
 * mode in MaterialBezug, MaterialFaktor and mengeVar, and ToString combines it with MengeFix and
 * EK for display. GetMaterialFaktorMitEinheit resolves the unit of MaterialFaktor.
 * SaveKatalogartikelMengeUndEinheit uses that unit to store a per-unit catalog-article quantity,
 * which GetKatalogartikelMengeNachMengenstaffel later scales by a total. GetEKLzuVK reads a
 * purchase factor from the database through this record's ID.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

using System.Xml.XPath;
using Table = DatabaseLibrary.Dal.Table;
using TableDefinition = WindowsControlLibrary.Base.Helper.TableDefinition;
using Fenvito.Dal;
using PPS.Enumerations;
using PPS.PPSUtils;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using Schema = Fenvito.Dal.Schema;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen
{
    /// <summary>
    /// Material costing basis row whose parent is the KalkAGGrundlagen passed to every constructor.
    /// </summary>
    public class KalkMatGrundlagen : Datensatz
    {
        #region Fields





        private string bezeichnung = "";
        private string nummer = "";







        /// <summary>
        /// Variable quantity with its unit. GetMengeVar scales it, or, with a nonzero material
        /// factor, uses its value only to derive a divisor and its unit for the result. It is saved
        /// as separate value and unit parameters.
        /// </summary>
        private WertEinheit mengeVar;
        private WertEinheit mengeFix;
        private decimal ek;
        private int kalkAGGrundlagenID;
        /// <summary>
        /// Kosten, like lieferant below, is neither loaded nor saved by this class, so it only
        /// holds what a caller sets.
        /// </summary>
        private decimal kosten;
        private int variantenID;
        private string lieferant;
        private int lieferantID;
        private int rabattID;
        private int katalogartikelID;
        /// <summary>
        /// Selects the branch in GetMengeVar; any value other than the three handled there makes
        /// that method throw.
        /// </summary>
        private MatBgBezug materialBezug;
        /// <summary>
        /// When nonzero, GetMengeVar switches from proportional scaling to rounding up to whole
        /// units. Its unit comes from PPSEinheitID or the variant, as resolved in
        /// GetMaterialFaktorMitEinheit.
        /// </summary>
        private decimal materialfaktor;
        private int techPosID;
        /// <summary>
        /// 0 makes GetMaterialFaktorMitEinheit look the unit up by VariantenID; a resulting -1
        /// yields a zero factor there.
        /// </summary>
        private int ppsEinheitID;
        /// <summary>
        /// Catalog-article quantity for one PPS unit of material; it is set by
        /// SaveKatalogartikelMengeUndEinheit and multiplied by a total in
        /// GetKatalogartikelMengeNachMengenstaffel.
        /// </summary>
        private decimal katalogartikelMenge;
        private string katalogartikelEinheit;
        private int matPosID;
        #endregion Fields



        #region Properties

        /// <summary>
        /// Purchase price data attached by callers; it is not among the saved or loaded columns.
        /// </summary>
        public PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen.KalkEKP EKP;

        public MatBgBezug MaterialBezug
        {
            get { return materialBezug; }
            set { materialBezug = value; }
        }

        public string Lieferant
        {
            get { return lieferant; }
            set { lieferant = value; }
        }

        public int LieferantID
        {
            get { return lieferantID; }
            set { lieferantID = value; }
        }

        public int KatalogartikelID
        {
            get { return katalogartikelID; }
            set { katalogartikelID = value; }
        }


        public int RabattID
        {
            get { return rabattID; }
            set { rabattID = value; }
        }


        public int VariantenID
        {
            get { return variantenID; }
            set { variantenID = value; }
        }

        public int TechPosID
        {
            get { return techPosID; }
            set { techPosID = value; }
        }

        public decimal Kosten
        {
            get { return kosten; }
            set { kosten = value; }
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


        public decimal MaterialFaktor
        {
            get { return materialfaktor; }
            set { materialfaktor = value; }
        }

        private WindowsControlLibrary.Benutzerverwaltung.User user;

        /// <summary>
        /// losgroesse and oberMenge are used only in the run-based mode, and mengeAGSoll only in
        /// the output and lot-size modes. Without a material factor, the count is multiplied by
        /// mengeVar. With one, zahl is the truncated ratio MaterialFaktor / mengeVar.Wert, and the
        /// count divided by zahl is rounded up to a whole number in mengeVar's unit. On that path
        /// mengeVar.Wert must be nonzero, because decimal division by zero throws.
        /// </summary>
        public WertEinheit GetMengeVar(WertEinheit losgroesse, WertEinheit oberMenge, decimal mengeAGSoll)
        {
            DbConnection cn = DbConnection.Current;
            if (MaterialBezug == MatBgBezug.BezugAufDurchführungen)
            {
                // oberMenge is first converted into the lot size's unit so that both values are in
                // the same unit; e.g. oberMenge 100 and lot size 25 give 4 per run.
                decimal mengeProDurchführung = WertEinheit.Dividieren(oberMenge.Convert(losgroesse.AktEinheit), losgroesse, false, false);
                if (MaterialFaktor != 0.0m)
                {
                    WertEinheit result = new WertEinheit(this.mengeVar.AktEinheit);
                    // The cast truncates toward zero: factor 10 and mengeVar 3 give zahl 3, while
                    // factor 2 and mengeVar 3 give 0.
                    int zahl = (int)(materialfaktor / this.mengeVar.Wert);

                    result.Wert = zahl == 0 ? 0.1m : mengeProDurchführung / zahl;
                    decimal restberechnung1 = result.Wert;

                    // Floor plus the check below act as a ceiling with a 0.000001 tolerance. 7 / 3
                    // = 2.333 floors to 2, and the remainder 0.333 exceeds the tolerance, so 3 is
                    // returned; 6 / 3 = 2 stays 2. The fallback 0.1 floors to 0 and then becomes
                    // 1.
                    result.Wert = Convert.ToDecimal(Math.Floor(Convert.ToDouble(result.Wert)));
                    decimal restberechnung2 = (int)restberechnung1;

                    if ((restberechnung1 - restberechnung2) > 0.000001m)
                    {
                        result.Wert = result.Wert + 1;
                    }
                    return result;
                }
                else
                {
                    // Proportional case: e.g. 4 per run times a mengeVar of 2.5 gives 10.
                    return mengeProDurchführung * this.mengeVar;
                }

            }
            else if ((MaterialBezug == MatBgBezug.BezugAufAusbringgröße) || (MaterialBezug == MatBgBezug.BezugAufLosgröße))
            {
                if (MaterialFaktor != 0.0m)
                {
                    WertEinheit result = new WertEinheit(this.mengeVar.AktEinheit);
                    // As in the run-based branch, a ratio that truncates to 0 fixes the result at
                    // 0.1 before rounding, so the method returns 1 instead of dividing by zero.
                    int zahl = (int)(this.MaterialFaktor / this.mengeVar.Wert);
                    result.Wert = zahl == 0 ? 0.1m : mengeAGSoll / zahl;
                    Decimal restberechnung1 = result.Wert;
                    result.Wert = (Decimal)Math.Floor(Convert.ToDouble(result.Wert));
                    Decimal restberechnung2 = (int)restberechnung1;
                    if (restberechnung1 - restberechnung2 > 0.000001M)
                        result.Wert = result.Wert + 1;
                    return result;

                }
                else
                {
                    // Proportional case for the output and lot-size modes: the step's target
                    // quantity scales mengeVar directly.
                    return mengeAGSoll * this.mengeVar;
                }
            }
            else
            {
                // Reached for any reference mode other than the three above; ToString passes this
                // exception on, because it calls this method.
                throw new ApplicationException(Sprachtools.Translate("Unbekannter Material- bzw. Baugruppenbezug"));
            }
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

        public decimal EK
        {
            get { return ek; }
            set { ek = value; }
        }

        public int PPSEinheitID
        {
            get { return ppsEinheitID; }
            set { ppsEinheitID = value; }
        }

        public decimal KatalogartikelMenge
        {
            get { return katalogartikelMenge; }
            set { katalogartikelMenge = value; }
        }

        public string KatalogartikelEinheit
        {
            get { return katalogartikelEinheit; }
            set { katalogartikelEinheit = value; }
        }

        public int KalkAGGrundlagenID
        {
            get { return kalkAGGrundlagenID; }
            set { kalkAGGrundlagenID = value; }
        }

        public int MatPositionID
        {
            get { return matPosID; }
            set { matPosID = value; }
        }
        #endregion Properties

        public bool Nachkalkuliert = false;

        #region Overrides

        /// <summary>
        /// Binds the record to the Kalkmatgrundlagen table with a translated display name.
        /// </summary>
        public override TableDefinition TableDefinition { get; } = new TableDefinition(Schema.Tables.Kalkmatgrundlagen, Sprachtools.Translate("Materialkalkulationgrundlage"), null, null);

        #endregion


        #region Contructors
        /// <summary>
        /// Each constructor keeps the current user when one is logged in; otherwise user stays
        /// null.
        /// </summary>
        public KalkMatGrundlagen(KalkAGGrundlagen parent) : base(parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        public KalkMatGrundlagen(KalkAGGrundlagen parent, int id) : base(id, true, parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        public KalkMatGrundlagen(KalkAGGrundlagen parent, int id, IDataReaderEx rd) : base(rd, id, parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        #endregion

        #region Database Interaction

        /// <summary>
        /// Parameter names are the column names that LoadFieldsRaw reads back, and mengeVar and
        /// mengeFix each yield a value and a unit parameter. Lieferant, Kosten, EKP and
        /// Nachkalkuliert are not included. materialBezug must be set, since its ID is read here.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new List<Parameter>
                       {
                            new Parameter("aBezeichnung", bezeichnung),
                            new Parameter("aNummer", nummer),
                            new WertParameter("mengeVar", mengeVar),
                            new EinheitParameter("mengeVarWE", mengeVar),
                            new WertParameter("mengeFix", mengeFix),
                            new EinheitParameter("mengeFixWE", mengeFix),
                            new Parameter("kalkAGGrundlagenID", kalkAGGrundlagenID),
                            new Parameter("variantenID", variantenID),
                            new Parameter("eBezug", materialBezug.ID),
                            new Parameter("fpEKP", ek),
                            new Parameter("fpMaterialFaktor", materialfaktor),
                            new Parameter("LieferantID", lieferantID),
                            new Parameter("RabattID", rabattID),
                            new Parameter("TechPosID", techPosID),
                            new Parameter("KatalogartikelID", katalogartikelID),
                            new Parameter("PPSEinheitID", ppsEinheitID),
                            new Parameter("KatalogartikelMenge", katalogartikelMenge),
                            new Parameter("KatalogartikelEinheit", katalogartikelEinheit),
                            new Parameter("MatPositionID", matPosID)
                       }.ToArray();
        }

        /// <summary>
        /// Mirrors GetSaveParameter: eBezug is turned back into a MatBgBezug, and MaterialFaktor is
        /// set through its property.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            bezeichnung = rd.GetString("aBezeichnung");
            nummer = rd.GetString("aNummer");
            mengeVar = WindowsControlLibrary.Misc.WE.GetWertEinheit(rd, "mengeVar");
            mengeFix = WindowsControlLibrary.Misc.WE.GetWertEinheit(rd, "mengeFix");

            kalkAGGrundlagenID = rd.GetInt32("kalkAGGrundlagenID");
            variantenID = rd.GetInt32("variantenID");
            materialBezug = MatBgBezug.GetByID(rd.GetInt32("eBezug"));
            ek = rd.GetDecimal("fpEKP");
            MaterialFaktor = rd.GetDecimal("fpMaterialFaktor");
            lieferantID = rd.GetInt32("LieferantID");
            rabattID = rd.GetInt32("RabattID");
            techPosID = rd.GetInt32("TechPosID");
            katalogartikelID = rd.GetInt32("KatalogartikelID");
            ppsEinheitID = rd.GetInt32("PPSEinheitID");
            katalogartikelMenge = rd.GetDecimal("KatalogartikelMenge");
            katalogartikelEinheit = rd.GetString("KatalogartikelEinheit");
            matPosID = rd.GetInt32("MatPositionID");
        }
        #endregion Database Interaction


        /// <summary>
        /// Builds "Lieferant: name - quantity * price currency". The quantity is GetMengeVar plus
        /// MengeFix, and the decimal places for quantity and price come from the installation's PPS
        /// settings. The currency shows WKZ, or Kurzbez when WKZ is empty.
        /// </summary>
        public string ToString(WertEinheit losgröße, WertEinheit oberMenge, decimal mengeAGSoll)
        {
            string str = "Lieferant: " + this.Lieferant
+ " - "
+ (this.GetMengeVar(losgröße, oberMenge, mengeAGSoll) + this.MengeFix).
ToString("n" + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().
MengenAngabenNKS_PPS.ToString())
+ " * "
+ this.EK.ToString("n" + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung
().EinzelpreiseNKS_PPS.ToString())
+ " "
+ (WindowsControlLibrary.Mandanten.Mandant.Current.Währung.WKZ != "" ? WindowsControlLibrary.Mandanten.Mandant.Current.Währung.WKZ : WindowsControlLibrary.Mandanten.Mandant.Current.Währung.Kurzbez);
            return str;
        }


        /// <summary>
        /// Reads the purchase factor of the catalog article linked to this record through kalkekp,
        /// using only the first row. With no row it returns 1 and sets found to false. A factor of
        /// zero or below counts as 1, and when bFaktorVkZuEk is true the reciprocal is returned,
        /// e.g. 1.25 becomes 0.8.
        /// </summary>
        public decimal GetEKLzuVK(out bool found)
        {
            found = false;
            decimal ekFaktorEKzuVk = 1.0m;
            string query =
                @"SELECT ekf.fpfaktorekzuvk, ekf.bFaktorVkZuEk FROM kalkekp k
                JOIN lieferantenartikelstamm las ON las.lieferantenartikelstammid=k.katalogartikelid
                AND k.kalkMatGrundlagenID=" + ID.ToString() + @"
                JOIN einkauffaktor ekf ON ekf.ekfaktorid=las.ekfaktorid";
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(query))
            {
                if (rd.Read())
                {
                    bool fpfaktortoinvermittlerek = false;
                    // A NULL flag is treated as false.
                    if (!rd.IsDBNull("bFaktorVkZuEk"))
                        fpfaktortoinvermittlerek = rd.GetBoolean("bFaktorVkZuEk");
                    ekFaktorEKzuVk = rd.GetNullsafeDecimal("fpfaktorekzuvk");
                    if (ekFaktorEKzuVk <= 0)
                        ekFaktorEKzuVk = 1;
                    if (fpfaktortoinvermittlerek)
                        ekFaktorEKzuVk = 1 / ekFaktorEKzuVk;

                    found = true;
                }
            }
            return ekFaktorEKzuVk;
        }

        /// <summary>
        /// Returns MaterialFaktor in its PPS unit. A stored PPSEinheitID of 0 is replaced by the
        /// variant's unit, and if that gives -1 the result is 0 in mengeVar's unit. The lookup goes
        /// into a local variable, so the stored PPSEinheitID is left unchanged.
        /// </summary>
        public WertEinheit GetMaterialFaktorMitEinheit()
        {
            WertEinheit result = new WertEinheit(0.0m, this.MengeVar.AktEinheit);
            int ppsEinheitID = this.PPSEinheitID;
            if (ppsEinheitID == 0)
            {
                ppsEinheitID = KalkulationMatrix.GetPPSEinheitID(this.VariantenID);
            }
            if (ppsEinheitID != -1)
            {
                result = new WertEinheit(this.MaterialFaktor, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(ppsEinheitID));
            }
            return result;
        }

        /// <summary>
        /// Acts only when VariantenID is above 1. It converts one PPS unit of material into the
        /// catalog article's unit, keeps that quantity and the unit name, and saves them. Setting
        /// the factor to 1 makes katalogartikelMenge a per-unit value that
        /// GetKatalogartikelMengeNachMengenstaffel can scale.
        /// </summary>
        public void SaveKatalogartikelMengeUndEinheit(Kalkulation kalkulation)
        {
            if (this.VariantenID > 1)
            {
                bool restoreMode = false;
                WertEinheit matfaktor = GetMaterialFaktorMitEinheit();
                matfaktor.Wert = 1.0m;
                WaWi.Artikel.Artikelstamm.Variante variante = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
                this.katalogartikelMenge = Kalkulator.PPS2EKEinheitKatalogartikel(variante, matfaktor, this.LieferantID, this.KatalogartikelID, true);
                this.katalogartikelEinheit = Kalkulator.GetEinheitKatalogartikel(variante, this.LieferantID, this.KatalogartikelID, true);
                try
                {
                    // Save runs in edit mode. If the calculation was not editing, edit mode is
                    // switched on for the save and off again afterwards, so the caller's mode is
                    // restored.
                    if (kalkulation.Editiermodus == false)
                    {
                        kalkulation.QueryEditmode();
                        restoreMode = true;
                    }
                    Save();
                    if (restoreMode)
                    {
                        kalkulation.LeaveEditmode();
                    }
                }
                catch (ApplicationException)
                {
                    // After an ApplicationException, edit mode is left only when this method
                    // entered it. An error of the save is passed on; when the calculation cannot
                    // be put into edit mode, the values set above stay only in memory.
                    if (restoreMode)
                    {
                        kalkulation.LeaveEditmode();
                    }
                    if (restoreMode || kalkulation.Editiermodus)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Gibt die Materialmenge eines Artikels für ein gewünschte
        /// Gesamtmenge zurück. Die gewünschte Gesamtmenge wird aufgrund der 
        /// möglicherweise vorher ausgewählten Mengenstaffel des Artikellieferanten
        /// unterschiedlich ausfallen als der gestellte Bedarf.
        /// </summary>
        /// <returns>Gesamtmenge</returns>
        public decimal GetKatalogartikelMengeNachMengenstaffel(WertEinheit gesamtMenge)
        {
            // ConvertTo is called on gesamtMenge itself, and its Wert is read afterwards, so the
            // total is used in the material factor's unit; e.g. katalogartikelMenge 0.5 and a
            // total of 20 give 10.
            var matFaktor = GetMaterialFaktorMitEinheit();
            gesamtMenge.ConvertTo(matFaktor.AktEinheit);
            decimal result = this.katalogartikelMenge * gesamtMenge.Wert;
            return result;
        }


    }
}
