/*
 * Country master record on top of LockableDatensatz. The base class drives loading and saving,
 * while this class supplies the column values (GetSaveParameter), reads them (LoadFieldsRaw),
 * validates before a save (SavePrä) and keeps the translation entries under datenbank\land in step
 * after a save or delete. The base name lives in aLandname, and the English, Spanish and French
 * names have their own columns; which of them is written depends on the current user's language
 * ISO code. Federal states and the flag image are loaded lazily. Static helpers find a LandID from
 * a Shopware GUID or from a short code or ISO alpha-3 code.
 */
using Daten.WebShop;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace Stammdaten.Länder
{
    public class Land : LockableDatensatz, Daten._Interfaces.Wawi.IShopware
    {
        /// <summary>
        /// Translation path used by DeletePost; SavePost uses the same path as a literal.
        /// </summary>
        private static readonly string db_path = "datenbank\\land";

        /// <summary>
        /// Shared by all instances and built once on first access to TableDefinition.
        /// </summary>
        private static TableDefinition tabellenDefinition;

        public int ArtID;

        private Bundesland[] bundesländer;

        public int BundeslandBezeichnungID;

        private LandTable t = Tables.Land;

        private bool imageLoaded;

        private byte[] image;

        public string IntrastatKurzZeichen;

        public string KurzZeichen;

        /// <summary>
        /// Raw base name; ländername_old holds the value from the last load or save, which SavePost
        /// uses to rename the translation key.
        /// </summary>
        private string ländername;

        private string ländername_old;

        public string Name_DE;

        public string Name_EN;

        public string Name_ES;

        public string Name_FR;

        public int RegionID;

        private string sprachkürzelcsv;

        private string sprachkürzeliso;

        public int SpracheID;

        /// <summary>
        /// Put into the SELECT of the static TableDefinition, so the value of the instance that
        /// builds it first applies to all instances.
        /// </summary>
        public string SqlCache = "SQL_CACHE ";

        public string Vorwahl;

        public int WährungID;

        public sbyte DruckFlags;

        public Bundesland[] Bundesländer
        {
            get
            {
                // Read once per instance and then cached; later changes to the bundesland table
                // are not seen by this object.
                if (bundesländer == null)
                {
                    List<Bundesland> list = new List<Bundesland>();
                    foreach (int item in dbConn.getSingleColumn_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " BundID FROM bundesland WHERE LandID=" + base.ID))
                    {
                        list.Add(new Bundesland(this, item));
                    }
                    bundesländer = list.ToArray();
                }
                return bundesländer;
            }
        }

        public System.Guid? ShopwareId { get; set; }

        public string ShopwareJson { get; set; }

        public System.DateTime? ShopwareTsUTC { get; set; }

        /// <summary>
        /// Bit 1 of DruckFlags, the same bit as Druckflags.Benutzerdef; new countries start with
        /// DruckFlags 1, so Userdef is true.
        /// </summary>
        public bool Userdef => (DruckFlags & 1) != 0;

        public byte[] ImageData
        {
            get
            {
                // The blob is read at most once, and never for ID 0. GetSaveParameter reads this
                // property, so a save loads the blob if it has not been read yet.
                if (!imageLoaded && ID != 0)
                {
                    image = DbConnection.Current.ReadBlob(t.TableName, t.BlobFlagge.ColumnName, t.LandID.ColumnName, ID);
                    imageLoaded = true;
                }
                return image;
            }
            set
            {
                // Marking it loaded keeps the getter from replacing the assigned image with the
                // stored one.
                image = value;
                imageLoaded = true;
            }
        }

        public string Ländername
        {
            get
            {
                // Reading gives the translated text, while the field and every save path use the
                // raw value.
                return Sprachtools.TranslateVar(ländername);
            }
            set
            {
                ländername = value;
            }
        }

        public string Sprachkürzelcsv
        {
            get
            {
                // When empty, this falls back to the current user's language CSV code and caches
                // it in the field.
                if (string.IsNullOrEmpty(sprachkürzelcsv))
                {
                    sprachkürzelcsv = WindowsControlLibrary.Benutzerverwaltung.User.Current.Sprache.CSVkürzel;
                }
                return sprachkürzelcsv;
            }
            set
            {
                sprachkürzelcsv = value;
            }
        }

        public string Sprachkürzeliso
        {
            get
            {
                return sprachkürzeliso;
            }
            set
            {
                sprachkürzeliso = value;
            }
        }

        public override TableDefinition TableDefinition
        {
            get
            {
                if (tabellenDefinition == null)
                {
                    // The join with sprache supplies csvDefaultCultureNames and ISO639_2B, which
                    // LoadFieldsRaw reads.
                    tabellenDefinition = new TableDefinition(Tables.Land, WindowsControlLibrary.Globalization.Sprachtools.Translate("Land"), null, "SELECT " + SqlCache + "* FROM " + Tables.Land.TableName + " LEFT JOIN sprache ON sprache.glSprachID=land.SprachID");
                }
                return tabellenDefinition;
            }
        }

        [Flags]
        public enum Druckflags : sbyte
        {
            Benutzerdef = 1
        }

        public Land()
            : base()
        {
            // Both handlers keep ländername_old equal to ländername after each save, so the next
            // rename starts from the saved name.
            OnSaved += delegate
            {
                ländername_old = ländername;
            };
            OnSaved += delegate
            {
                ländername_old = ländername;
            };
            // A new country starts modified and flagged as user-defined.
            Modified = true;
            DruckFlags = 1;
        }

        public Land(int LandID)
            : base(LandID, true)
        {
            OnSaved += delegate
            {
                ländername_old = ländername;
            };
        }

        public static Land LandLaden(System.Guid id)
        {
            // Returns null when no row carries the GUID.
            System.Nullable<int> num = LandIdLaden(id);
            if (num.HasValue)
            {
                return new Land(num.Value);
            }
            return null;
        }

        public static System.Nullable<int> LandIdLaden(System.Guid id)
        {
            // The GUID is compared as a 0x hex literal. An int result of 0 or less counts as not
            // found; any other non-null result is converted.
            object scalar = DbConnection.Current.getScalar("SELECT LandID FROM land WHERE SwGuid=0x" + Shopware_6.Base.GuidHelper.ToHexString(id));
            if (scalar != null && (!(scalar is int) || (int)scalar > 0))
            {
                return Convert.ToInt32(scalar);
            }
            return null;
        }

        public static System.Nullable<int> LandIdLaden(string krzZchnOrIsoCode)
        {
            if (krzZchnOrIsoCode == null)
            {
                return null;
            }
            string str = DbTools.ValueToDBValue(krzZchnOrIsoCode);
            // The same value is compared against both the short code and the ISO alpha-3 column.
            object scalar = DbConnection.Current.getScalar("SELECT LandID FROM land WHERE aKrzZeichen=" + str + " OR aISO3166_A3=" + str);
            if (scalar != null && (!(scalar is int) || (int)scalar > 0))
            {
                return Convert.ToInt32(scalar);
            }
            return null;
        }

        protected override void DeletePost()
        {
            // Removes the translation entry for the current name; the returned flag is not used.
            Sprachtools.DeleteTupel(ländername, db_path, out FlagX flag);
        }

        protected override Parameter[] GetSaveParameter()
        {
            ParameterArray parameterArray = new ParameterArray();
            // These columns are written on every save, independent of language.
            parameterArray.Add(new Parameter(t.SprachID, SpracheID));
            parameterArray.Add(new Parameter(t.aVorwahl, Vorwahl));
            parameterArray.Add(new Parameter(t.aKrzZeichen, KurzZeichen));
            parameterArray.Add(new Parameter(t.aIntrastatKrzZeichen, IntrastatKurzZeichen));
            parameterArray.Add(new Parameter(t.WaehrungID, WährungID));
            parameterArray.Add(new Parameter(t.LandArtID, ArtID));
            parameterArray.Add(new Parameter(t.LandRegionID, RegionID));
            // Goes through NullsafeInt, the counterpart of GetNullsafeInt with default 0 in
            // LoadFieldsRaw.
            parameterArray.Add(new Parameter(t.BundeslandBezeichnungID, DbConnection.NullsafeInt(BundeslandBezeichnungID)));
            parameterArray.Add(new Parameter(t.BlobFlagge, ImageData));
            parameterArray.Add(new Parameter(t.Druckflags, DruckFlags));
            ParameterArray parameterArray2 = parameterArray;
            string code = User.Current.Sprache.IsoCode.Code;
            bool flag = true;
            // Example: a new country saved by an "eng" user writes aLandname here, so the flag is
            // cleared, and then aLandnameENG in the switch. An existing country saved by an "eng"
            // user writes only aLandnameENG.
            if (base.IsNew && code != "ger")
            {
                parameterArray2.Add(new Parameter(t.aLandname, ländername));
                flag = false;
            }
            switch (code)
            {
                case "eng":
                    parameterArray2.Add(new Parameter(t.aLandnameENG, Name_EN));
                    break;
                case "spa":
                    parameterArray2.Add(new Parameter(t.aLandnameSPA, Name_ES));
                    break;
                case "fre":
                    parameterArray2.Add(new Parameter(t.aLandnameFRE, Name_FR));
                    break;
                default:
                    // A "ger" user, or a language without its own column, writes aLandname here
                    // unless the new-record branch above already added it, so it is never added
                    // twice.
                    if (flag)
                    {
                        parameterArray2.Add(new Parameter(t.aLandname, ländername));
                    }
                    break;
            }
            // Shopware fields are appended to the same array only while the Shopware 6 module is
            // active.
            if (Daten.WebShop.ShopwareHelper.ShopwareV6_Modul_aktiv)
            {
                Daten.WebShop.ShopwareHelper.AppendFields4Shopware(this, ref parameterArray2, false);
            }
            return parameterArray2.ToArray();
        }

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            // These two columns come from the joined sprache table, not from land.
            Sprachkürzelcsv = RD.GetNullsafeString("csvDefaultCultureNames");
            Sprachkürzeliso = RD.GetNullsafeString("ISO639_2B");
            SpracheID = RD.GetInt32(t.SprachID.ColumnName);
            ländername = RD.GetString(t.aLandname.ColumnName);
            ländername_old = ländername;
            // There is no separate German column; Name_DE mirrors aLandname.
            Name_DE = ländername;
            Name_EN = RD.GetString(t.aLandnameENG.ColumnName);
            Name_ES = RD.GetString(t.aLandnameSPA.ColumnName);
            Name_FR = RD.GetString(t.aLandnameFRE.ColumnName);
            Vorwahl = RD.GetString(t.aVorwahl.ColumnName);
            KurzZeichen = RD.GetString(t.aKrzZeichen.ColumnName);
            IntrastatKurzZeichen = RD.GetString(t.aIntrastatKrzZeichen.ColumnName);
            WährungID = RD.GetInt32(t.WaehrungID.ColumnName);
            ArtID = RD.GetInt32(t.LandArtID.ColumnName);
            RegionID = RD.GetInt32(t.LandRegionID.ColumnName);
            BundeslandBezeichnungID = RD.GetNullsafeInt(t.BundeslandBezeichnungID.ColumnName, 0);
            DruckFlags = RD.GetSByte(t.Druckflags.ColumnName);
            if (Daten.WebShop.ShopwareHelper.ShopwareV6_Modul_aktiv)
            {
                Daten.WebShop.ShopwareHelper.LoadShopwareFields(this, RD, false);
            }
        }

        protected override void SavePost(bool OnlyIfModified)
        {
            // A new country creates its translation key and a value for the current user's
            // language, both from ländername.
            if (IsNew)
            {
                Sprachtools.Upsert_Key(ländername, ländername, "datenbank\\land", out int keyId);
                Sprachtools.Upsert_Value(dbConn, keyId, ländername, ländername, "", "datenbank\\land", User.Current.Sprache.ID);
            }
            else
            {
                string iso = User.Current.Sprache.IsoCode.Code;
                // A German user, or a language whose IsoCode is not ready, renames the translation
                // entry from the old name to the new one and takes the base name as the value.
                if (iso == "ger" || !User.Current.Sprache.IsoCode_Ready)
                {
                    Sprachtools.RenameTupel(ländername, ländername_old, "datenbank\\land", out FlagX kd);
                    Name_DE = ländername;
                    iso = Name_DE;
                }
                else
                {
                    switch (iso)
                    {
                        case "eng":
                            iso = Name_EN;
                            break;
                        // Both "esp" and "spa" select the Spanish name here, while
                        // GetSaveParameter only handles "spa".
                        case "esp":
                        case "spa":
                            iso = Name_ES;
                            break;
                        case "fre":
                            iso = Name_FR;
                            break;
                        default:
                            iso = ländername;
                            break;
                    }
                }
                // The value chosen above is upserted under the German name, passing the old name
                // and -1 as the key ID.
                Sprachtools.Upsert_Value(dbConn, -1, Name_DE, iso, ländername_old, "datenbank\\land", User.Current.Sprache.ID);
            }
        }

        protected override void SavePrä(bool OnlyIfModified)
        {
            // Checked in this order: language, then currency, then name; the first failure throws.
            // A RegionID of 6 does not require a currency.
            if (!DatensatzToolkit.IsValidID(SpracheID))
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Sprache muß ausgewählt werden."));
            }
            if (RegionID != 6 && !DatensatzToolkit.IsValidID(WährungID))
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Währung muß ausgewählt werden."));
            }
            if (string.IsNullOrEmpty(ländername))
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Eine Länderbezeichnung muss vergeben werden."));
            }
        }
    }
}
