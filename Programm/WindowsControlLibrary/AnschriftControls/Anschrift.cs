/*
 * Holds one postal address row of the anschrift table together with cached country and
 * federal-state data taken from the land, sprache and bundesland tables. The address is loaded by
 * ID through one joined query, or built from a copy, a Shopware address or the current Mandant's
 * default country. The LandID, Landname, BundeslandID and Bundesland setters query the database
 * and refresh the cached names and codes, so later reads and Save use consistent values. Save
 * inserts when the ID is 0 and otherwise updates, and logs a before/after text to the change
 * history passed to the ID constructor. Every query runs on the connection of the user captured at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Fenvito.Dal;
using Daten._Interfaces.Wawi;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten.WebShop;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace WindowsControlLibrary.AnschriftControls
{
    public class Anschrift : IDatenbankZeile, IShopware
    {
        //Felder der Datenbank
        public string LändercodeIntrastat;
        /// <summary>
        /// Filled from land.aISO3166_A3; set to an empty string by the LandID and Landname setters
        /// when that column is null.
        /// </summary>
        public string LändercodeDPD;
        /// <summary>
        /// -1 means the city ID has not been looked up yet; OrtID replaces it on first read and
        /// keeps that result.
        /// </summary>
        private int ortID = -1;
        private string bundesland = "";
        /// <summary>
        /// A value below 1 means no country yet; Save replaces it before writing.
        /// </summary>
        private int landID;
        private string landname = "";



        public string Ländercode = "";

        public string SprachCodeISO639_1;

        /// <summary>
        /// Null means no federal state; the BundeslandID setter turns 0 into null.
        /// </summary>
        private int? bundeslandID;


        public string Ort = "";
        public string Plz = "";
        public string Postfach = "";
        public string Straße = "";

        /// <summary>
        /// Read from land.aERechnungKolumbienCode by the ID constructor, 0 when that column is
        /// null.
        /// </summary>
        public int BundeslandCodeKolumbien = 0;

        /// <summary>
        /// Loaded by ShopwareHelper.LoadShopwareFields and written back by AppendFields4Shopware,
        /// only while the Shopware 6 module is active.
        /// </summary>
        public Guid? ShopwareId { get; set; }

        public DateTime? ShopwareTsUTC { get; set; }

        public string ShopwareJson { get; set; }

        /// <summary>
        /// Lädt eine Anschrift auf Basis einer Shopware-Kundenadresse
        /// </summary>
        /// <param name="SwAdresse"></param>
        public Anschrift(
            Shopware_6.Data.Singular.ShopwareKundenadresse SwAdresse
        ) {
            // Only postcode, city and street are taken over; ID and landID stay 0 and isnew stays
            // false, so Save inserts a new row after resolving the country, and Reject does
            // nothing.
            user = User.Current;
            Plz = SwAdresse.PLZ;
            Ort = SwAdresse.Stadt;
            Straße = SwAdresse.Strasse;

        }

        public Anschrift(Anschrift Anschrift, bool Save = true)
        {
            user = User.Current;
            // isnew lets Reject remove this copy as long as Save has not completed.
            isnew = true;

            // Copies through the property setters, so the country and state names are queried
            // again rather than copied; ID stays 0, so Save inserts a new row.
            Übernehmen(Anschrift);

            if (Save) this.Save();
        }

        public Anschrift(bool Save = true)
        {
            user = User.Current;

            isnew = true;

            // Applies the current Mandant's default country; with Save set, the blank address is
            // inserted at once.
            CreateNew();

            if (Save) this.Save();
        }

        public Anschrift(int AnschriftID, WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory History = null)
        {
            user = User.Current;

            ID = AnschriftID;

            // ID 0 gives a blank, unsaved address with default country; unlike the other
            // constructors, isnew is not set here.
            if (ID != 0)
            {
                AnschriftTable tableAnschrift = Tables.Anschrift;
                LandTable tableLand = Tables.Land;
                // LEFT JOINs keep the address readable when its country, language or state row is
                // absent; the country columns are then null.
                string c = "" +
                    "SELECT anschrift.*,land.aLandname,land.aKrzZeichen,land.aIntrastatKrzZeichen,"
                    + "\naISO3166_A3,aERechnungKolumbienCode, sprache.csvDefaultCultureNames " +
                    " \nFROM anschrift"
                    + " \nLEFT JOIN land ON land.LandID=anschrift.LandID"
                    + " \nLEFT JOIN sprache ON land.SprachID=sprache.glSprachID"
                    + " \nLEFT JOIN bundesland ON bundesland.BundID=anschrift.BundeslandID"
                    + " \nWHERE anschrift.AnschriftID=" + ID.ToString();


                using (IDataReaderEx dr = dbConn.getResultReaderEx(c))
                {
                    // If no row matches, all fields keep their initial values while ID keeps the
                    // requested value.
                    if (dr.Read())
                    {
                        bundeslandID = dr.GetNullableInt(tableAnschrift.BundeslandID.ColumnName);
                        landID = dr.GetInt32(tableAnschrift.LandID.ColumnName);

                        Postfach = dr.GetString(tableAnschrift.aPostfach.ColumnName);
                        Straße = dr.GetString(tableAnschrift.aStrasse.ColumnName);
                        Plz = dr.GetString(tableAnschrift.aPLZ.ColumnName);
                        Ort = dr.GetString(tableAnschrift.aOrt.ColumnName);
                        bundesland = dr.GetString(tableAnschrift.aBundesland.ColumnName);
                        landname = dr.GetString(tableLand.aLandname.ColumnName);
                        Ländercode = dr.GetString(tableLand.aKrzZeichen.ColumnName);
                        LändercodeIntrastat = dr.GetString(tableLand.aIntrastatKrzZeichen.ColumnName);
                        LändercodeDPD = dr.GetNullsafeString("aISO3166_A3");
                        BundeslandCodeKolumbien = dr.GetNullsafeInt("aERechnungKolumbienCode", 0);

                        // csvDefaultCultureNames comes from the language row linked to the
                        // country.
                        SprachCodeISO639_1 = dr.GetNullsafeString("csvDefaultCultureNames");

                        if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                        {
                            ShopwareHelper.LoadShopwareFields(this, dr, false);
                        }
                    }
                }

                // The old text is taken after loading, so Save can log the address as it was
                // before any changes.
                if (History != null)
                {
                    this.history = History;
                    this.oldAnschriftString = this.GetAsString();
                }
            }
            else
            {
                CreateNew();
            }
        }


        public int AnschriftID
        {
            get { return ID; }
        }

        public int? BundeslandID
        {
            get { return bundeslandID; }
            set
            {
                // Example: setting 0 while the current ID is 5 stores null and empties the cached
                // state name.
                if (value == 0) value = null;

                // The state name is queried only when the ID really changes; an unknown ID leaves
                // the name empty but still stores the ID.
                if (value != bundeslandID)
                {
                    object bid = value == null ? null : dbConn.getScalar("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aBundName FROM bundesland WHERE BundID=" + value.ToString());
                    bundesland = bid == null ? String.Empty : bid.ToString();
                }

                bundeslandID = value;
            }
        }

        public int ID { get; private set; }

        public int LandID
        {
            get { return landID; }
            set
            {
                // An ID that fails IsValidID, or equals the current one, is stored without
                // refreshing names and codes.
                if (DatensatzToolkit.IsValidID(value) && value != landID)
                {
                    IList landdaten = dbConn.getSingleRow_Raw("" +
                        "SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aLandname,aIntrastatKrzZeichen,aKrzZeichen, aISO3166_A3"
                        + " FROM land WHERE LandID=" + value.ToString());

                    // Throws before landID is assigned, so a failed lookup leaves the previous
                    // country intact.
                    if (landdaten == null || landdaten.Count == 0) throw new Exception(Sprachtools.Translate("Das Land [{0}] konnte nicht gefunden werden!", value));

                    landname = Convert.ToString(landdaten[0]);
                    LändercodeIntrastat = Convert.ToString(landdaten[1]);
                    Ländercode = Convert.ToString(landdaten[2]);
                    if (landdaten[3] != null)
                        LändercodeDPD = landdaten[3].ToString();
                    else
                        LändercodeDPD = "";
                }

                landID = value;
            }
        }

        public int OrtID
        {
            get
            {
                // The cache is filled once; later changes to Ort, LandID or BundeslandID do not
                // refresh it.
                if (ortID == -1)
                {
                    // An empty city gives 0 without querying.
                    if (String.IsNullOrEmpty(Ort))
                    {
                        ortID = 0;
                    }
                    else
                    {
                        // A missing state is sent as int.MinValue, so the BundID comparison still
                        // has a number to compare against.
                        IList ob = dbConn.getSingleColumn_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString
                            + " OrtID FROM ort WHERE LandID=" + LandID.ToString() + " AND BundID ="
                            + BundeslandID.GetValueOrDefault(int.MinValue).ToString() + " AND aOrt = '" + DbTools.Escape(Ort) + "' LIMIT 1");
                        if (ob == null || ob.Count == 0)
                        {
                            ortID = 0;
                        }
                        else
                        {
                            try
                            {
                                ortID = Convert.ToInt32(ob[0]);
                            }
                            catch (Exception)
                            {
                                // A value that cannot be converted to an integer is treated like
                                // no match, giving 0.
                                ortID = 0;
                            }
                        }
                    }
                }

                return ortID;
            }
        }

        public string Bundesland
        {
            get
            {
                // The stored name is translated on every read; the raw value stays in the
                // bundesland field.
                return Sprachtools.TranslateVar(bundesland);
            }
            set
            {
                // Looks up the state by its exact name; an unknown name clears both the ID and the
                // cached name.
                object bid = dbConn.getScalar("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString
                    + " BundID FROM bundesland WHERE " +
                    "aBundName=" + DatabaseLibrary.DbTools.ValueToDBValue(value));
                bundeslandID = bid == null ? null : new int?(Convert.ToInt32(bid));
                bundesland = bid == null ? String.Empty : value;

            }
        }

        public string Landname
        {
            get
            {

                return Sprachtools.TranslateVar(landname);
            }
            set
            {
                // The given name may match any of four name columns of the land table.
                IList landdaten = dbConn
                    .getSingleRow_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString
                    + " LandID,aIntrastatKrzZeichen,aKrzZeichen,aISO3166_A3"
                    + " FROM land WHERE aLandname=" + DbTools.ValueToDBValue(value) + " OR aLandnameENG=" + DbTools.ValueToDBValue(value)
                    + " OR aLandnameSPA=" + DbTools.ValueToDBValue(value) + " OR aLandnameFRE=" + DbTools.ValueToDBValue(value));

                if (landdaten == null || landdaten.Count == 0)
                    throw new System.Exception(Sprachtools.Translate("Das Land [{0}] konnte nicht gefunden werden!", value));

                // Stores the name exactly as given, not the spelling from the matched column.
                this.landname = value;
                this.landID = Convert.ToInt32(landdaten[0]);
                this.LändercodeIntrastat = Convert.ToString(landdaten[1]);
                this.Ländercode = Convert.ToString(landdaten[2]);
                if (landdaten[3] != null)
                    LändercodeDPD = landdaten[3].ToString();
                else
                    LändercodeDPD = "";

            }
        }


        public string LandnameSpanisch
        {
            // Translates the country name into the Mandant language whose ISO 639-2/B code is
            // 'spa'.
            get { return Sprachtools.TranslateVar(new Sprache(Convert.ToInt32(dbConn.getScalar("SELECT" +
                    " msp.MandantenspracheID FROM mandantensprache msp JOIN sprache sp ON msp.SprachID=sp.glSprachID WHERE sp.ISO639_2B='spa'"))), landname); }
        }

        public string PLZ5Stellig
        {
            get
            {
                // Example: "123456" gives "12345", while "1234" or "12345" are returned unchanged.
                if (Plz.Length < 6) return Plz; else return Plz.Substring(0, 5);
            }
        }

        public void addHausNummer(string HausNummer)
        {
            // Joins with one space, e.g. "Main St" and "12" give "Main St 12"; an empty street
            // leaves a leading space.
            this.Straße = Straße + " " + HausNummer;
        }

        public Anschrift Clone(bool Save = true)
        {
            // Goes through the copy constructor, so by default a new row is inserted rather than
            // sharing this ID.
            return new Anschrift(this, Save);
        }

        private void CreateNew()
        {
            // Without a current Mandant, the empty name goes through the Landname setter and
            // throws if no land row has that name.
            if (Mandanten.Mandant.Current != null)
                LandID = Mandanten.Mandant.Current.DefaultLandID;
            else
                this.Landname = "";

            Plz = "";
            Ort = "";
            bundesland = "";
            Straße = "";
            Postfach = "";
            Ländercode = "";
            LändercodeIntrastat = "";
        }

        public void Delete()
        {
            // die im Datensatz des aktuellen Mandanten benutzte Anschrift nicht löschen.
            if (Mandanten.Mandant.Current.AnschriftID != ID)
            {
                string query = "DELETE FROM anschrift WHERE AnschriftID=" + ID.ToString();

                dbConn.nonquery(query);
            }
        }

        /// <summary>
        /// Builds a multi-line label: non-empty company and contact lines, then street and post
        /// box, then postcode and city, then the country.
        /// </summary>
        public string Formatierte_Komplettanschrift(string Firma1, string Firma2, string Firma3, string Ansprechpartner)
        {
            StringBuilder sbrAnschrift = new StringBuilder();

            if (!String.IsNullOrEmpty(Firma1)) sbrAnschrift.AppendLine(Firma1);
            if (!String.IsNullOrEmpty(Firma2)) sbrAnschrift.AppendLine(Firma2);
            if (!String.IsNullOrEmpty(Firma3)) sbrAnschrift.AppendLine(Firma3);
            if (!String.IsNullOrEmpty(Ansprechpartner)) sbrAnschrift.AppendLine(Ansprechpartner);


            if (!String.IsNullOrEmpty(this.Straße)) sbrAnschrift.Append(this.Straße);
            // A post box made only of whitespace is skipped; with a street present it follows on
            // the same line after a space.
            if (!String.IsNullOrEmpty(this.Postfach) && !String.IsNullOrEmpty(this.Postfach.Trim())) sbrAnschrift.Append((!String.IsNullOrEmpty(this.Straße) ? " " : "") + Sprachtools.Translate("Postfach ") + this.Postfach);
            sbrAnschrift.AppendLine();

            string firmenland = Mandanten.Mandant.Current.Anschrift.Ländercode;

            if (!String.IsNullOrEmpty(this.Plz)) sbrAnschrift.AppendFormat("{0} ", this.Plz);
            // When the Mandant's country code is "D" or "A" and the address has the same code, the
            // country line is left out, e.g. "Street\n12345 City" with no third line.
            if ((firmenland == "D" || firmenland == "A") && this.Ländercode == firmenland)
            {
                if (!String.IsNullOrEmpty(this.Ort)) sbrAnschrift.Append(this.Ort);
                return sbrAnschrift.ToString();
            }
            if (!String.IsNullOrEmpty(this.Ort)) sbrAnschrift.Append(this.Ort);
            sbrAnschrift.AppendLine();
            if (!String.IsNullOrEmpty(this.Landname)) sbrAnschrift.Append(Sprachtools.TranslateVar(this.Landname));

            return sbrAnschrift.ToString();
        }

        private string GetAsString()
        {
            // Produces e.g. "Main St PF 7, 12345 City, State Country"; the PF part appears only
            // for a non-empty post box. Used as the before/after text in the history.
            return String.Format("{0}{1}, {2} {3}, {4} {5}", Straße, Postfach == "" ? "" : " PF " + Postfach, Plz, Ort, Sprachtools.TranslateVar(Bundesland), Sprachtools.TranslateVar(Landname));
        }

        public bool IstGleich(Anschrift LA)
        {

            // A country ID of 0 on either side matches any country; the other fields are compared
            // trimmed and case-insensitively, and the federal state is not compared.
            return LA != null
                && (landID == 0 || LA.landID == 0 || landID == LA.landID)
                && String.Compare(this.Ort.Trim(), LA.Ort.Trim(), true) == 0
                && String.Compare(this.Plz.Trim(), LA.Plz.Trim(), true) == 0
                && String.Compare(this.Straße.Trim(), LA.Straße.Trim(), true) == 0
                && String.Compare(this.Postfach.Trim(), LA.Postfach.Trim(), true) == 0;
        }

        public void Reject()
        {
            // Deletes only while isnew is set, i.e. for a copy or new address whose Save has not
            // completed.
            if (isnew) this.Delete();
        }


        DbConnection dbConn { get { return user.Datenbankverbindung; } }

        public void Save()
        {
            // Falls back to the Mandant's country; if reading it throws, the fixed ID 4 is used.
            if (landID < 1)
            {
                try { LandID = Mandanten.Mandant.Current.Anschrift.LandID; }
                catch { LandID = 4; }
            }

            // Only reached if landID is still 0 after the fallback; then the country is resolved
            // by its stored name, throwing if no row matches.
            if (landID == 0)
            {
                IList landdaten = dbConn
                    .getSingleRow_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString
                        + " LandID,aIntrastatKrzZeichen,aKrzZeichen FROM land WHERE aLandname='" + DbTools.Escape(landname) + "'");

                if (landdaten == null || landdaten.Count == 0)
                    throw new System.Exception(Sprachtools.Translate("Das Land [{0}] konnte nicht gefunden werden!", landname));

                this.landID = Convert.ToInt32(landdaten[0]);
                this.LändercodeIntrastat = Convert.ToString(landdaten[1]);
                this.Ländercode = Convert.ToString(landdaten[2]);
            }

            ParameterArray pa = new ParameterArray();
            pa.Add(new Parameter("LandID", this.landID));
            pa.Add(new Parameter("BundeslandID", this.bundeslandID));
            pa.Add(new Parameter("aBundesland", this.bundesland));
            pa.Add(new Parameter("aOrt", this.Ort));
            pa.Add(new Parameter("aPLZ", this.Plz));
            pa.Add(new Parameter("aStrasse", this.Straße));
            pa.Add(new Parameter("aPostfach", this.Postfach));

            // Shopware columns are added only while the module is active, matching what the ID
            // constructor loads.
            if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                ShopwareHelper.AppendFields4Shopware(this, ref pa, false);

            // An insert stores the new key in ID, so a second Save updates the same row.
            if (this.AnschriftID == 0)
                ID = dbConn.InsertValues_ID("Anschrift", pa);
            else
                dbConn.UpdateValues("Anschrift", String.Format("AnschriftID={0}", this.AnschriftID), pa);


            // history is set only by the ID constructor, so addresses created any other way are
            // never logged.
            if (history != null)
                history.OnUpdateValue(Sprachtools.Translate("Anschrift"), oldAnschriftString, this.GetAsString());

            this.isnew = false;
        }

        public void Übernehmen(Anschrift Anschrift)
        {
            // LandID goes first because its setter overwrites the codes, which are then copied
            // explicitly from the source.
            this.LandID = Anschrift.LandID;
            this.Ländercode = Anschrift.Ländercode;
            this.LändercodeIntrastat = Anschrift.LändercodeIntrastat;
            this.BundeslandID = Anschrift.BundeslandID;
            this.Plz = Anschrift.Plz;
            this.Ort = Anschrift.Ort;
            this.Straße = Anschrift.Straße;
            this.Postfach = Anschrift.Postfach;
        }


        /// <summary>
        /// Uses the global connection rather than a user's, skips the current-Mandant check of
        /// Delete, and ignores any exception.
        /// </summary>
        public static void AnschriftLöschen(int ID)
        {
            try
            {
                DbConnection.Current.nonquery("DELETE FROM anschrift WHERE AnschriftID=" + ID.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Set by every constructor; dbConn reads the connection from it.
        /// </summary>
        internal User user;
        /// <summary>
        /// readonly, so only the ID constructor can set it.
        /// </summary>
        readonly Änderungsverfolgung.DatensatzHistory history;
        bool isnew;
        readonly string oldAnschriftString;


        public static Anschrift[] GetAnschriftenFromDB(string APostfach, string AStrasse, string APLZ, string AOrt, int? BundID)
        {
            Anschrift[] AnschriftenArray = null;

            string pfach, str, plz, ort;

            // Null arguments are treated as empty strings, so they match empty columns rather than
            // NULL.
            pfach = APostfach ?? "";
            str = AStrasse ?? "";
            plz = APLZ ?? "";
            ort = AOrt ?? "";

            string c = "Select * from Anschrift where ";
            c += "aPostfach=\"" + DbTools.Escape(pfach) + "\" and ";
            c += "aStrasse=\"" + DbTools.Escape(str) + "\" and ";
            c += "aPLZ=\"" + DbTools.Escape(plz) + "\" and ";
            c += "aOrt=\"" + DbTools.Escape(ort) + "\" and ";
            // A null state ID matches rows with BundeslandID IS NULL, otherwise only that exact
            // ID.
            c += "BundeslandID" + (BundID != null ? $"={BundID}" : " IS NULL");

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(c))
            {
                // The array is sized from the reader's row count; with no matching rows an empty
                // array is returned.
                AnschriftenArray = new Anschrift[dr.Rows];
                int i = 0;
                while (dr.Read())
                {
                    // Each match is reloaded by ID through the joined query, adding one query per
                    // row.
                    AnschriftenArray[i] = new Anschrift(dr.GetNullsafeInt("AnschriftID", 0));
                    i++;
                }
            }

            return AnschriftenArray;
        }
    }
}
