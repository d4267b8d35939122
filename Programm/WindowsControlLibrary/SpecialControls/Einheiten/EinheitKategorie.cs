/*
 * Models units of measure stored in the ppseinheit table and writes them back in one database
 * transaction. Each Einheit keeps its symbol, singular name and plural name as per-language ZJson
 * values, plus optional MehrsprachenText translations. An Einheit is built empty for a new unit or
 * from a data record. Its setters log changes to a DatensatzHistory, which the record constructor
 * switches off while it fills fields. Save stores the translations first, then inserts or updates
 * the row, keeps a translation key named after the singular name in step, marks the table changed
 * and commits. EinheitXML copies unit rows to and from an in-memory DataSet, and WertParameter and
 * EinheitParameter split a WertEinheit into a value parameter and a unit parameter.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Änderungsverfolgung;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Tools;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    public class EinheitXML
    {
        /// <summary>
        /// Column and table names are upper-cased so the DataSet rows written by AddEinheit and
        /// read by the constructor use the same keys.
        /// </summary>
        public static readonly string ColName_aBez = Fenvito.Dal.Schema.Tables.Ppseinheit.aBez.ColumnName.ToUpper();
        public static readonly string ColName_aEinheitenzeichen = Fenvito.Dal.Schema.Tables.Ppseinheit.aEinheitenzeichen.ColumnName.ToUpper();
        public static readonly string ColName_EinheitID = Fenvito.Dal.Schema.Tables.Ppseinheit.EinheitID.ColumnName.ToUpper();
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.Ppseinheit.TableName.ToUpper();

        public int EinheitID;//DB
        public string aBez = "";//DB
        public string aEinheitenzeichen = "";//DB

        /// <summary>
        /// Reads the row at Index by the upper-cased column names; the direct casts throw if a cell
        /// holds DBNull or a value of another type.
        /// </summary>
        public EinheitXML(DataTable DT, int Index)
        {
            this.EinheitID = (int)(DT.Rows[Index][DT.Columns[ColName_EinheitID]]);
            this.aEinheitenzeichen = (string)DT.Rows[Index][DT.Columns[ColName_aEinheitenzeichen]];
            this.aBez = (string)DT.Rows[Index][DT.Columns[ColName_aBez]];
        }

        /// <summary>
        /// Appends one row for the unit, creating the table with its three columns first if the
        /// DataSet does not have it yet; calling it twice for the same unit adds two rows.
        /// </summary>
        public static void AddEinheit(DataSet DS, Einheit PPSEinheit)
        {
            DataTable DT;
            
            DataColumn EinheitIDCol;
            DataColumn EinheitenzeichenCol;
            DataColumn BezCol;

            if (DS.Tables.Contains(TableName))
            {
                DT = DS.Tables[TableName];
                EinheitIDCol = DT.Columns[ColName_EinheitID];
                EinheitenzeichenCol = DT.Columns[ColName_aEinheitenzeichen];
                BezCol = DT.Columns[ColName_aBez];
            }
            else
            {
                DT = new DataTable(TableName);
                EinheitIDCol = DT.Columns.Add(ColName_EinheitID, typeof(int));
                EinheitenzeichenCol = DT.Columns.Add(ColName_aEinheitenzeichen, typeof(string));
                BezCol = DT.Columns.Add(ColName_aBez, typeof(string));
                DS.Tables.Add(DT);
            }

            DataRow R = DT.NewRow();
            R[EinheitIDCol] = PPSEinheit.ID;
            R[EinheitenzeichenCol] = PPSEinheit.Einheitenzeichen;
            R[BezCol] = PPSEinheit.Bezeichnung;

            DT.Rows.Add(R);
        
        } 

    }

    public class WertParameter : Parameter
    {

        #region Additional Members

        /// <summary>
        /// A null WertEinheit becomes the value 0; otherwise the WertEinheit is first passed
        /// through ValidateWerteinheitForDB and its Wert is sent.
        /// </summary>
        public WertParameter(string Name, WertEinheit WE) : base(Name, WE == null ? 0m : WertEinheit.ValidateWerteinheitForDB(WE).Wert)
        {
        }

        #endregion
    }

    public class EinheitParameter : Parameter
    {

        #region Additional Members

        /// <summary>
        /// A null WertEinheit sends a null unit; otherwise the validated WertEinheit's AktEinheit
        /// is the value.
        /// </summary>
        public EinheitParameter(string Name, WertEinheit WE) : base(Name, WE == null ? null : WertEinheit.ValidateWerteinheitForDB(WE).AktEinheit)
        {
        }

        #endregion
    }
     
    public static class WertEinheitParameter
    {
        /// <summary>
        /// Returns the value and unit as a pair of parameters; for the name "Menge" they are named
        /// "Menge" and "MengeWE".
        /// </summary>
        public static Parameter[] ParameterArray(string werteinheitName, WertEinheit werteinheit)
        {
            return new Parameter[] { new WertParameter(werteinheitName, werteinheit), new EinheitParameter(werteinheitName + "WE", werteinheit) };
        }
    }

    public class Einheit : DatabaseLibrary.Base.IDatensatz, IDatenbankZeile
    {
        /// <summary>
        /// Bit flags read from and written back to the bSystem column; SystemMask covers both bits,
        /// so a stored value of 2 makes the unit SI and system-owned but still leaves its texts
        /// open to history logging.
        /// </summary>
        [Flags]
        private enum Flags
        {
            System = 1,
            SI_Einheit = 2,
            SystemMask = 3
        }

        /// <summary>
        /// Set once by the static constructor; when true, name and symbol changes of system units
        /// are logged to the history as well.
        /// </summary>
        internal static bool super = false;
        private EinheitenTabelle einheiten;
        private decimal faktor;
        private int id;
        private EinheitKategorie kategorie;
        private bool istGesperrt;
        private DatensatzHistory history;
        private bool isnew;
        private bool modified;
        private bool standardEinheit;
        private Flags flags;
        private ZJson jsonBez;
        private ZJson jsonBezMz;
        private ZJson jsonEz;
        private static ElektronischeRechnungArt art;
        /// <summary>
        /// Loaded lazily by EinheitenZusatzKürzels and then kept for the life of the instance.
        /// </summary>
        private List<Daten.Einheiten.EinheitenZusatzKürzel> einheitenZusatzKürzels;
        /// <summary>
        /// Text IDs of the MehrsprachenText translations; 0 means no translation record is linked.
        /// </summary>
        private int bezeichnungID;
        private int bezeichnungMehrzahlID;
        private int zeichenID;
        /// <summary>
        /// Path under which the singular name is kept as a translation key by Save and Delete.
        /// </summary>
        private static string Einheit_Path = @"datenbank\ppseinheit";
        private string codeKolumbien;
        private string codeZugferd;



        private MehrsprachenText bezeichnungSprachvarianten;
        private MehrsprachenText bezeichnungMehrzahlSprachvarianten;
        private MehrsprachenText zeichenSprachvarianten;

        static Einheit()
        {
            //wenn in der Registry der Eintrag Einheiten bearbeiten = 1 ist, 
            Einheit.super = false;
            // Edit rights for system units need all three: user ID 1, the extended feature check
            // and a registry value of exactly "1"; CreateSubKey opens the key or creates it if
            // missing, and a missing value reads as "0".
            if (User.Current.UserID == 1 && CallaTia.Lizenzen.CheckExtendedFeature(99999))
            {
                using (Microsoft.Win32.RegistryKey Rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
                {
                    string val = Rk.GetValue("Einheiten bearbeiten", "0").ToString();
                    Einheit.super = val == "1";
                }

            }

        }


        private string bezeichnung = "";
        private string bezeichnung_old = "";

        private string bezeichnungMZ = "";
        private string einheitenzeichen = "";

        /// <summary>
        /// A new unit has ID 0 and empty JSON texts keyed by the current user's language; history
        /// stays disabled until Save logs the creation.
        /// </summary>
        public Einheit(EinheitenTabelle Einheiten)
        {
            History.Enabled = false;
            this.einheiten = Einheiten;
            this.isnew = true;
            this.flags = 0;
            var curIsoCode = User.Current.IsoCode;
            jsonEz = new ZJson(curIsoCode);
            jsonBez = new ZJson(curIsoCode);
            jsonBezMz = new ZJson(curIsoCode);
        }

        /// <summary>
        /// History is off while the fields are filled, so Faktor and Kategorie, which go through
        /// their setters, are not logged as changes; the Faktor setter still throws if the stored
        /// factor is not positive.
        /// </summary>
        public Einheit(EinheitenTabelle Einheiten, IDataRecordEx RD)
        {
            var curIsoCode = User.Current.IsoCode;
            History.Enabled = false;
            this.einheiten = Einheiten;

            this.id = RD.GetInt32("EinheitID");
            this.Faktor = RD.GetDecimal("fpFaktor");
            this.flags = (Flags)RD.GetByte("bSystem");
            this.istGesperrt = RD.GetBoolean("bGesperrt");
            this.standardEinheit = RD.GetBoolean("bDefault");
            this.Kategorie = EinheitKategorie.GetByID(RD.GetInt32("KategorieID"));
            this.codeKolumbien = RD.GetNullsafeString("aERechnungKolumbienCode");
            this.codeZugferd = RD.GetNullsafeString("aERechnungUNN20N21Code");

            this.bezeichnungID = RD.GetNullsafeInt("BezeichnungID", 0);
            this.bezeichnungMehrzahlID = RD.GetNullsafeInt("BezeichnungMehrzahlID", 0);
            this.zeichenID = RD.GetNullsafeInt("EinheitZeichenID", 0);

            History.Enabled = true;



            //Jsons sollen koexistieren
            string S = RD.GetString("aEinheitenzeichen");
            // With no stored symbol, all three texts become empty German entries and the method
            // returns early, so aBez and aBezeichnungMZ are not read and bezeichnung stays "".
            if (S == "" || S == "{}")
            {
                curIsoCode = IsoCode.GER;
                this.jsonEz = new ZJson(curIsoCode);
                this.jsonBez = new ZJson(curIsoCode);
                this.jsonBezMz = new ZJson(curIsoCode);
                this.jsonBezMz.SetString(curIsoCode, "");
                this.jsonBez.SetString(curIsoCode, "");
                this.jsonEz.SetString(curIsoCode, "");

                return;
            }
            this.jsonEz = new ZJson(curIsoCode, S);
            // If the JSON yields no string, the raw column text is kept as the symbol.
            einheitenzeichen = jsonEz.GetString() ?? RD.GetString("aEinheitenzeichen");

            S = RD.GetString("aBez");
            this.jsonBez = new ZJson(curIsoCode, S ?? "");
            this.bezeichnung = jsonBez.GetString() ?? S;
            // The loaded name is remembered so Save can rename the translation key from the old
            // name to the new one.
            bezeichnung_old = bezeichnung;

            S = RD.GetString("aBezeichnungMZ");
            this.jsonBezMz = new ZJson(curIsoCode, S ?? "");
            this.bezeichnungMZ = jsonBezMz.GetString() ?? S;

        }


        /// <summary>
        /// Loaded on first access by the current ID, so reading it on an unsaved unit queries with
        /// ID 0 and keeps that result.
        /// </summary>
        public List<Daten.Einheiten.EinheitenZusatzKürzel> EinheitenZusatzKürzels
        {
            get
            {
                if (this.einheitenZusatzKürzels == null)
                {
                    this.einheitenZusatzKürzels = Daten.Einheiten.EinheitenZusatzKürzel.LadeEinheitenZusatzKürzel(this.ID);
                }
                return this.einheitenZusatzKürzels;
            }
        }

        /// <summary>
        /// These lists hold the texts of every stored language, which Entspricht uses for matching.
        /// </summary>
        public List<String> Bezeichnung_Liste
        {
            get
            {
                return jsonBez.Values;
            }
        }

        public List<String> Bezeichnung_Mehrzahl_Liste
        {
            get
            {
                return jsonBezMz.Values;
            }
        }

        public List<string> Einheitenzeichen_Liste
        {
            get
            {
                return jsonEz.Values;
            }
        }

        /// <summary>
        /// Stays null while no BezeichnungID is linked and nothing is set through the setter.
        /// </summary>
        public MehrsprachenText BezeichnungSprachvarianten
        {
            get
            {
                if (this.bezeichnungSprachvarianten == null && this.bezeichnungID != 0)
                {
                    bezeichnungSprachvarianten = new MehrsprachenText(User.Current, this.bezeichnungID); ;
                }
                return this.bezeichnungSprachvarianten;
            }
            set
            {
                bezeichnungSprachvarianten = value;
            }
        }

        /// <summary>
        /// Unlike the other two variants, this one is created even when BezeichnungMehrzahlID is 0,
        /// so the getter never returns null and Save always saves it.
        /// </summary>
        public MehrsprachenText BezeichnungMehrzahlSprachvarianten
        {

            get
            {
                if (this.bezeichnungMehrzahlSprachvarianten == null)
                {
                    bezeichnungMehrzahlSprachvarianten = new MehrsprachenText(User.Current, this.bezeichnungMehrzahlID); ;
                }
                return this.bezeichnungMehrzahlSprachvarianten;
            }
            set
            {
                bezeichnungMehrzahlSprachvarianten = value;
            }
        }

        public MehrsprachenText ZeichenSprachvarianten
        {
            get
            {
                if (this.zeichenSprachvarianten == null && this.zeichenID != 0)
                {
                    zeichenSprachvarianten = new MehrsprachenText(User.Current, this.zeichenID); ;
                }
                return this.zeichenSprachvarianten;
            }
            set
            {
                zeichenSprachvarianten = value;
            }
        }

        public EinheitKategorie Kategorie
        {
            get
            {
                return this.kategorie;
            }
            set
            {
                this.History.OnUpdateValue(Sprachtools.Translate("Kategorie"), this.kategorie, value);
                this.kategorie = value;
            }
        }

        public DatensatzHistory History
        {
            get
            {
                return this.history ?? (this.history = new DatensatzHistory(HistoryModul.Einheit, this));
            }
        }

        /// <summary>
        /// The invoice type is read once from wawieinrichtung and cached in a static field shared
        /// by all units for the rest of the process.
        /// </summary>
        public static ElektronischeRechnungArt ElektronischeRechnungArt
        {
            get
            {
                if (art == null)
                {
                    art = Belege.ElektronischeRechnungArt.GetByID(Convert.ToInt32(DbConnection.Current.getScalar("SELECT eElektronischeRechnungArt FROM wawieinrichtung")));
                }
                return art;
            }
        }




        public bool Gesperrt
        {
            get
            {
                return this.istGesperrt;
            }
            set
            {
                this.History.OnUpdateValue(Sprachtools.Translate("Ist Gesperrt"), this.istGesperrt, value);
                this.istGesperrt = value;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isnew;
            }
        }

        public bool Modified
        {
            get
            {
                return this.modified;
            }
        }

        public bool SI_Einheit
        {
            get
            {
                return (this.flags & Flags.SI_Einheit) != 0;
            }
        }

        public bool StandardEinheit
        {
            get
            {
                return this.standardEinheit;
            }
            set
            {
                this.History.OnUpdateValue(Sprachtools.Translate("Ist Standardeinheit"), this.standardEinheit, value);
                this.standardEinheit = value;
            }
        }

        /// <summary>
        /// True when either the System or the SI bit is set.
        /// </summary>
        public bool SystemEigen
        {
            get
            {
                return (this.flags & Flags.SystemMask) != 0;
            }
        }

        public decimal Faktor
        {
            get
            {
                return this.faktor;
            }
            set
            {
                // The limit is decimal 1 with scale 28, the smallest positive decimal
                // (0.0000000000000000000000000001), so zero and negative factors are rejected.
                if (value < new decimal(1, 0, 0, false, 28))
                {
                    throw new ArgumentOutOfRangeException(Sprachtools.Translate("Faktor zu klein"));
                }
                this.History.OnUpdateValue(Sprachtools.Translate("Faktor"), this.faktor, value);
                this.faktor = value;
            }
        }

        public int ID
        {
            get
            {
                return this.id;
            }
        }

        public string Bezeichnung
        {
            get
            {
                // Returns "" when no text exists for the current user's language.
                return jsonBez.GetString(User.Current.IsoCode) ?? "";
            }
            set
            {
                // For system units the history entry is skipped unless super is set, but the new
                // value is still written.
                if (super || (this.flags & Flags.System) == 0)
                {
                    this.History.OnUpdateValue(Sprachtools.Translate("Bezeichnung"), this.bezeichnung, value);
                }

                var curIsoCode = User.Current.IsoCode;
                // The input may be RTF; only its plain text is stored in the JSON and in the
                // bezeichnung field that Save and Delete use as translation key.
                var newValue = RichTextConverter.ConvertRtfToText(value);

                jsonBez.SetString(curIsoCode, newValue);
                this.bezeichnung = newValue;

                // The matching language entry of the translations gets the same text back as RTF,
                // so both stores agree for the current language.
                if (this.BezeichnungSprachvarianten != null)
                {
                    foreach (SprachText st in this.BezeichnungSprachvarianten.Texte)
                    {
                        if (Sprache.GetIsoCodeBySprachID(st.SprachID) == curIsoCode)
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(newValue);
                        }
                    }
                }

            }
        }

        public string BezeichnungÜbersetzt
        {
            get
            {
                string ret = "";
                // Looks for the translation in the user's base language; if that entry is empty or
                // missing, or no translations exist, the current-language name is returned.
                if (BezeichnungSprachvarianten != null)
                {
                    bool bGefunden = false;
                    foreach (SprachText st in this.BezeichnungSprachvarianten.Texte)
                    {
                        if (st.SprachID == User.Current.Sprache.BasisSprachID)
                        {
                            ret = RichTextConverter.ConvertRtfToText(st.Rtf);
                            if (string.IsNullOrEmpty(ret) && !string.IsNullOrEmpty(Bezeichnung))
                            {
                                ret = Bezeichnung;
                            }
                            bGefunden = true;
                            break;
                        }
                    }
                    if (!bGefunden) { ret = this.Bezeichnung; }
                }
                else
                {
                    ret = Bezeichnung;
                }

                return ret;
            }
        }

        public string Bezeichnung_ML(IsoCode Iso)
        {
            return jsonBez.GetString(Iso) ?? "";
        }

        /// <summary>
        /// The _Raw variants return null rather than "" when the current language has no text.
        /// </summary>
        public string Bezeichnung_Mehrzahl_Raw
        {
            get
            {
                return jsonBezMz.GetString(User.Current.IsoCode);
            }
        }

        public string Bezeichnung_Raw
        {
            get
            {
                return jsonBez.GetString(User.Current.IsoCode);
            }
        }

        public string Bezeichnung_Mehrzahl
        {
            get
            {
                return jsonBezMz.GetString(User.Current.IsoCode) ?? "";
            }
            set
            {
                // Unlike the singular setter, this one does not update the bezeichnungMZ field, so
                // later history entries compare against the value from load.
                if (super || (this.flags & Flags.System) == 0)
                {
                    this.History.OnUpdateValue(Sprachtools.Translate("Bezeichnung MZ"), this.bezeichnungMZ, value);
                }

                var curIsoCode = User.Current.IsoCode;
                var newValue = RichTextConverter.ConvertRtfToText(value);
                jsonBezMz.SetString(curIsoCode, newValue);
                if (this.BezeichnungMehrzahlSprachvarianten != null)
                {
                    foreach (SprachText st in this.BezeichnungMehrzahlSprachvarianten.Texte)
                    {
                        if (Sprache.GetIsoCodeBySprachID(st.SprachID) == curIsoCode)
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(newValue);
                        }
                    }
                }
            }
        }

        public string BezeichnungMehrZahlÜbersetzt
        {
            get
            {
                string ret = "";
                if (BezeichnungMehrzahlSprachvarianten != null)
                {
                    bool bGefunden = false;
                    foreach (SprachText st in this.BezeichnungMehrzahlSprachvarianten.Texte)
                    {
                        if (st.SprachID == User.Current.Sprache.BasisSprachID)
                        {
                            ret = RichTextConverter.ConvertRtfToText(st.Rtf);
                            if (string.IsNullOrEmpty(ret) && !string.IsNullOrEmpty(Bezeichnung_Mehrzahl))
                            {
                                ret = Bezeichnung_Mehrzahl;
                            }
                            bGefunden = true;
                            break;
                        }
                    }

                    if (!bGefunden) { ret = this.Bezeichnung_Mehrzahl; }
                }
                else
                {
                    ret = Bezeichnung_Mehrzahl;
                }

                return ret;
            }
        }

        public string EinheitenZeichenÜbersetzt
        {
            get
            {
                string ret = "";
                if (ZeichenSprachvarianten != null)
                {
                    bool bGefunden = false;
                    foreach (SprachText st in this.ZeichenSprachvarianten.Texte)
                    {
                        if (st.SprachID == User.Current.Sprache.BasisSprachID)
                        {
                            ret = RichTextConverter.ConvertRtfToText(st.Rtf);
                            if (string.IsNullOrEmpty(ret) && !string.IsNullOrEmpty(Einheitenzeichen))
                            {
                                ret = Einheitenzeichen;
                            }
                            bGefunden = true;
                            break;
                        }
                    }
                    if (!bGefunden) { ret = this.Einheitenzeichen; }
                }
                else
                {
                    ret = Einheitenzeichen;
                }

                return ret;
            }
        }

        public string Bezeichnung_Mehrzahl_ML(IsoCode Iso)
        {
            return jsonBezMz.GetString(Iso) ?? "";
        }

        public string CodeElektronischeRechnung
        {
            get
            {
                // The Colombian code is used only for UBL-XML invoices; every other invoice type
                // uses the ZUGFeRD code, and the setter writes to the same field the getter reads.
                if (Einheit.ElektronischeRechnungArt.ID != Belege.ElektronischeRechnungArt.UBLXML.ID)
                {
                    return this.CodeZugferd;
                }
                return this.CodeKolumbien;
            }
            set
            {
                if (Einheit.ElektronischeRechnungArt.ID == Belege.ElektronischeRechnungArt.UBLXML.ID)
                {
                    this.CodeKolumbien = value;
                    return;
                }
                this.CodeZugferd = value;
            }
        }

        public string CodeKolumbien
        {
            get
            {
                // An empty code is replaced by "ZZ" and kept, so Save writes "ZZ" rather than an
                // empty value.
                if (string.IsNullOrEmpty(this.codeKolumbien))
                {
                    this.codeKolumbien = "ZZ";
                }
                return this.codeKolumbien;
            }
            set
            {
                this.codeKolumbien = value;
            }
        }

        public string CodeZugferd
        {
            get
            {
                if (string.IsNullOrEmpty(this.codeZugferd))
                {
                    this.codeZugferd = "ZZ";
                }
                else
                {

                    // KGM is kept as it is, and PCE is rewritten to H87 on read. The
                    // rewrite is kept in the field and saved on the next SpeichereDatensatz.
                    if (this.codeZugferd == "KGM")
                    {
                        codeZugferd = "KGM";
                    }
                    else if (this.codeZugferd == "PCE")
                    {
                        codeZugferd = "H87";
                    }
                    
                }                
                return this.codeZugferd;
            }
            set
            {
                this.codeZugferd = value;
            }
        }

        public string Einheitenzeichen
        {
            get
            {
                return jsonEz.GetString(User.Current.IsoCode) ?? "";

            }
            set
            {
                // Like the plural setter, this does not update the einheitenzeichen field, so
                // history compares against the value from load.
                if (super || (this.flags & Flags.System) == 0)
                {
                    this.History.OnUpdateValue(Sprachtools.Translate("Einheitenzeichen"), this.einheitenzeichen, value);
                }
                var curIsoCode = User.Current.IsoCode;
                var newValue = RichTextConverter.ConvertRtfToText(value);

                jsonEz.SetString(curIsoCode, newValue);

                if (this.ZeichenSprachvarianten != null)
                {
                    foreach (SprachText st in this.ZeichenSprachvarianten.Texte)
                    {
                        if (Sprache.GetIsoCodeBySprachID(st.SprachID) == curIsoCode)
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(newValue);
                        }
                    }
                }


            }
        }

        public string Einheitenzeichen_ML(IsoCode Iso)
        {
            // Unlike Bezeichnung_ML, a missing language falls back through Einheitenzeichen_NE
            // instead of returning "".
            return jsonEz.GetString(Iso) ?? Einheitenzeichen_NE;
        }

        /// <summary>
        /// Falls back in order: current language (or the joker entry), then German, then the first
        /// stored value, then "". For example, with only {"en": "pcs"} stored and a German user,
        /// GetString for German is null, so "pcs" is returned.
        /// </summary>
        private string Einheitenzeichen_NE
        {
            get
            {
                string val = Einheitenzeichen_Raw;
                if (val == null)
                {
                    string tmp = jsonEz.GetString(IsoCode.GER); //nehme den Deutschen (wenn jetzt die aktive nicht drin ist)
                    if (string.IsNullOrEmpty(tmp))
                    {
                        var lst = jsonEz.Values;
                        return lst.Count > 0 ? lst[0] : ""; //nimm den ersten
                    }
                    return tmp;
                }
                else
                {
                    return val;
                }
            }
        }

        public string Einheitenzeichen_Raw
        {
            get
            {
                // Without a joker only the current language is tried; with one, its entry is the
                // fallback.
                if (!ZJson.HasJoker)
                {
                    return jsonEz.GetString(User.Current.IsoCode);
                }
                return jsonEz.GetString(User.Current.IsoCode) ?? jsonEz.GetString(ZJson.Joker);
            }
        }

        /// <summary>
        /// Collects symbol, singular and plural in that order, skipping exact duplicates: symbol
        /// "m", name "Meter" and plural "Meter" give ["m", "Meter"]. Contains compares
        /// case-sensitively.
        /// </summary>
        public string[] StringArray
        {
            get
            {
                List<string> ret = new List<string>();

                ret.Add(Einheitenzeichen);
                if (!ret.Contains(Bezeichnung))
                {
                    ret.Add(Bezeichnung);
                }
                if (!ret.Contains(Bezeichnung_Mehrzahl))
                {
                    ret.Add(Bezeichnung_Mehrzahl);
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// The row is deleted and the unit removed from its table before the translation key named
        /// after the current singular name is deleted; these steps run without a transaction.
        /// </summary>
        public void Delete()
        {
            DbConnection.Current.DeleteRow("ppseinheit", "einheitID=" + this.id);
            this.einheiten.RemoveEinheit(this);

            Sprachtools.DeleteTupel(this.bezeichnung, Einheit_Path, out _);


        }

        /// <summary>
        /// Null, blank or "*" never match; otherwise the text is compared case-insensitively
        /// against the symbol, singular and plural of every stored language, in that order.
        /// </summary>
        public bool Entspricht(string Bezeichnung)
        {
            if (Bezeichnung == null || Bezeichnung.Trim() == "" || Bezeichnung == "*") { return false; }
            string curBez= Bezeichnung.ToLower();

            foreach (string sg in Einheitenzeichen_Liste)
            {
                if (sg.ToLower() == curBez)
                {
                    return true;
                }
            }

            foreach (string sg in Bezeichnung_Liste)
            {
                if (sg.ToLower() == curBez)
                {
                    return true;
                }
            }

            foreach (string sg in Bezeichnung_Mehrzahl_Liste)
            {
                if (sg.ToLower() == curBez)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only clears the modified flag; the field values are not restored.
        /// </summary>
        public void Discard()
        {
            this.modified = false;
        }

        public void Save()
        {
            User CurUser = User.Current;
            var conn = CurUser.Datenbankverbindung;

            try
            {
                //*****************TRANSAKTION STARTEN*****************
                conn.BeginTransaction();

                // A missing German symbol is filled with the current-language symbol before
                // saving.
                if (this.jsonEz.GetString(IsoCode.GER) == null)
                {
                    this.jsonEz.SetString(IsoCode.GER,this.Einheitenzeichen);
                }

                ParameterArray PA = new ParameterArray();


                // The translations are saved before the row, inside the same transaction, and
                // their objects are then passed as the values for the three ID columns.
                var ez = this.ZeichenSprachvarianten;
                if (ez != null)
                {
                    ez.RtfModus = false;
                    ez.Save();
                }

                var bz = this.BezeichnungSprachvarianten;
                if (bz != null)
                {
                    bz.RtfModus = false;
                    bz.Save();

                }
                var bzz = this.BezeichnungMehrzahlSprachvarianten;
                if (bzz != null)
                {
                    bzz.RtfModus = false;
                    bzz.Save();
                }



                PA.AddRange(new Parameter[] {
                                new Parameter("aBez", jsonBez.JSON),
                                new Parameter("aEinheitenzeichen",jsonEz.JSON),
                                new Parameter("aBezeichnungMZ",jsonBezMz.JSON),
                                new Parameter("BezeichnungID",this.BezeichnungSprachvarianten),
                                new Parameter("BezeichnungMehrzahlID",this.BezeichnungMehrzahlSprachvarianten),
                                new Parameter("EinheitZeichenID",this.ZeichenSprachvarianten),
                                new Parameter("bDefault",this.standardEinheit),
                                new Parameter("KategorieID",this.kategorie),
                                new Parameter("bGesperrt",this.istGesperrt),
                                new Parameter("fpFaktor",this.faktor),
                                new Parameter("bSystem",this.flags),
                                new Parameter("aERechnungKolumbienCode",this.CodeKolumbien),
                                new Parameter("aERechnungUNN20N21Code",this.CodeZugferd)
                                });
                // For a new unit, history entries collected before saving are discarded and only
                // the creation is logged; the ID returned by the insert is needed before the unit
                // is added to its table.
                if (this.isnew)
                {
                    History.Discard();
                    History.Enabled = true;
                    History.LogDatensatzErstellt();
                    this.id = conn.InsertValues_ID("ppseinheit", PA);
                    this.einheiten.FügeHinzuEinheit(this);

                    // The singular name becomes a translation key under Einheit_Path, with a value
                    // for the user's language.
                    Sprachtools.Upsert_Key(bezeichnung, bezeichnung, Einheit_Path, out var keyid);
                    Sprachtools.Upsert_Value(conn, keyid, bezeichnung, bezeichnung, "", Einheit_Path, CurUser.Sprache.ID);
                }
                else
                {
                    conn.UpdateValues("ppseinheit", "EinheitID=" + this.id, PA);

                    // The key is renamed from the name at the last load or save to the current
                    // one.
                    Sprachtools.RenameTupel(bezeichnung, bezeichnung_old, Einheit_Path, out var _);
                    Sprachtools.Upsert_Value(conn, -1, bezeichnung, bezeichnung, bezeichnung_old, Einheit_Path, CurUser.Sprache.ID);

                }


                //Table changed setzen
                DbTools2.SetTableChanged(conn, CurUser.ID, "ppseinheit");

                // The flags are cleared only after a successful commit, so a failed save leaves
                // the unit new or modified; History.Save runs after the commit.
                conn.Commit();

                this.modified = false;
                this.isnew = false;

                History.Save();
                // The current name becomes the starting point for the next rename.
                bezeichnung_old = bezeichnung;
            }
            catch (DatabaseLibrary.ZephirDuplicateEntryException dex)
            {

                conn.Rollback();
                throw new ApplicationException(dex.Message);
            }            
            //*****************TRANSAKTION BEENDEN*****************
        }

        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// Shows the symbol in the current language, or "" if none exists.
        /// </summary>
        public override string ToString()
        {
            return Einheitenzeichen;
        }
    }
}
