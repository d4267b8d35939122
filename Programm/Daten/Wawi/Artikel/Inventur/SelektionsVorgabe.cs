/*
 * Stores and loads named inventory selection presets in the selektionsvorgaben table. Each preset
 * holds a selection kind, a from/to bound, a link mode, and either all stores or a list of store
 * assignments. Load reads one preset row by key. When not all stores are selected, it then reads
 * the preset's rows from zuordnunglagerselektionvorlage, and finally it rebuilds the display names
 * of the bounds. SaveVorgabe inserts a new preset row and gives its generated key to each store
 * assignment before inserting them. Static helpers delete presets by name and check whether a name
 * is still free.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WaWi.Artikel.Inventur;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.KategorienControls;

namespace Daten.Wawi.Artikel.Inventur
{
    public class SelektionsVorgabe
    {
        protected User user;
        protected DbConnection dbConn;
        public SeleketionsVerknüpfung vorgVerknuepfung;
        public ZuordnungLagerselektionsvorlage Lagerzuordnung;

        public bool AlleLager=false;// der eigentliche Selektionslager, welche Lager, Lagerorte, Bereiche und Plätze angezeigt werden
        public bool Vorgabeersetzen=false;//true = durch neue Vorgabe Vorhandene ersetzen; false= Daten in bestehende Selektionsvorgabe hinzufügen;

        /// <summary>
        /// VonID and BisID hold either record keys or numeric bounds, depending on vorgArt. For
        /// Lieferant and Warengruppe they are truncated to int and used as customer or category
        /// keys. For Mindestmenge, Mindestwert and Einlagerungszeitpunkt they are shown as plain
        /// numbers.
        /// </summary>
        public decimal BisID;//Obere Grenze
        public decimal VonID;//linke Grenze

        public int selektionsvorgabeID = 0; // eindeutiger Key zur Identifizierung
        /// <summary>
        /// Set by SaveVorgabe to the key generated for the new preset row, which is then written
        /// into each store assignment as its link.
        /// </summary>
        public int ZuordnungsID;

        public SelektionsArt vorgArt = SelektionsArt.Artikelnummer;
        public string lager;//Hauptlagername
        public string Name; //ausgewählter Vorgabenname
        public string NameBis;//lediglich zum Anzeigen für den User
        public string NameVon;//lediglich zum Anzeigen für den User

        /// <summary>
        /// Filled by ErmittleSelektVorgabe without clearing, so repeated calls append. Several
        /// presets sharing a name all add their keys.
        /// </summary>
        public List<int> SelektVorgabeList = new List<int>();
        public List<ZuordnungLagerselektionsvorlage> Lagerliste = new List<ZuordnungLagerselektionsvorlage>();

        public SelektionsVorgabe()
        { }

        public SelektionsVorgabe(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// Collects the keys of every preset whose aName equals Name. The name is passed through
        /// DbTools.ValueToDBValue before being concatenated into the query.
        /// </summary>
        public void ErmittleSelektVorgabe(string Name)
        {
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT SelektionsvorgabeID FROM selektionsvorgaben WHERE aName=" + DbTools.ValueToDBValue(Name)))
            {
                while (dr.Read())
                { SelektVorgabeList.Add(dr.GetInt32("SelektionsvorgabeID")); }
            }
        }

        /// <summary>
        /// Overwrites NameVon and NameBis for the listed kinds. For any other kind, the values read
        /// from aVon and aBis by Load stay as they are.
        /// </summary>
        protected void ErmittleNamenVonBis()
        {
            if (vorgArt == SelektionsArt.AlleArtikel)
            { NameVon = Sprachtools.Translate("alle"); NameBis = NameVon; }
            else if (vorgArt == SelektionsArt.Lieferant)
            {
                // Each bound is looked up separately, so a range from customer 12 to customer 40
                // shows the FirmBez1 of those two customers.
                WaWi.Geschäftspartner.Kunde kU = new Kunde((int)VonID);
                NameVon = kU.FirmBez1;
                kU = new Kunde((int)BisID);
                NameBis = kU.FirmBez1;
            }
            else if (vorgArt == SelektionsArt.Mindestmenge)
            { NameVon = VonID.ToString(); NameBis = BisID.ToString(); }
            else if (vorgArt == SelektionsArt.Mindestwert)
            { NameVon = VonID.ToString(); NameBis = BisID.ToString(); }
            else if (vorgArt == SelektionsArt.Warengruppe)
            {
                // Only VonID is used, as a single category, so NameBis is set to an empty string.
                Kategorie kat = new Kategorie((int)VonID);
                NameVon = kat.Bezeichnung;
                NameBis = "";
            }
            else if (vorgArt == SelektionsArt.Einlagerungszeitpunkt)
            { NameVon = VonID.ToString(); NameBis = BisID.ToString(); }
        }

        /// <summary>
        /// Also sets the user and connection, so it can be called on an instance made with the
        /// parameterless constructor. Lagerliste is appended to and never cleared here, so loading
        /// twice into one instance duplicates the assignments.
        /// </summary>
        public void Load(User User, int ID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;

            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM selektionsvorgaben WHERE SelektionsvorgabeID="
                    + ID.ToString()))
                {
                    // A missing row raises an exception, but the catch below replaces it with the
                    // general loading error message.
                    if (!dr.Read())
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Lesen der Daten aus Selectionsvorgaben aufgetreten."));

                    vorgArt = GenericEnumWrapper<SelektionsArt>.GetByID(dr.GetInt32("eArt"));
                    VonID = dr.GetDecimal("fpVon");
                    BisID = dr.GetDecimal("fpBis");
                    NameVon = dr.GetString("aVon");
                    NameBis = dr.GetString("aBis");
                    vorgVerknuepfung = (SeleketionsVerknüpfung)dr.GetInt32("eVerknuepfung");
                     AlleLager = dr.GetBoolean("bAlleLager");
                }
                // Store assignments exist only for restricted presets. When AlleLager is true,
                // Lagerliste is not touched.
                if (!AlleLager)
                {
                    using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zuordnunglagerselektionvorlage WHERE SelektionsvorlageID="
                   + ID.ToString()))
                    {
                        while (dr.Read())
                        {
                            // The Lagerzuordnung field is overwritten for every row and ends up
                            // holding the last assignment read.
                            Lagerzuordnung = new ZuordnungLagerselektionsvorlage(user, ZuordnungsID, dr.GetInt32("LagerSelektionsVorlageID"));
                            Lagerliste.Add(Lagerzuordnung);
                        }
                    }
                }
            }
            catch { throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Daten aus Selectionsvorgaben aufgetreten.")); }

            // Runs outside the try block, so failures in the customer or category lookups reach
            // the caller unwrapped.
            ErmittleNamenVonBis();
        }

        /// <summary>
        /// Always inserts a new preset row and never updates an existing one, so saving the same
        /// instance twice creates two presets.
        /// </summary>
        public void SaveVorgabe()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                this.ZuordnungsID = dbConn.InsertValues_ID("selektionsvorgaben", new Parameter[] 
                    { 
                        new Parameter("eArt",(int)vorgArt),
                        new Parameter("aName",Name),             //Name der Vorgabe
                        new Parameter("aVon",NameVon),           //lediglich zum Anzeigen für den User
                        new Parameter("fpVon",VonID),            //nummerische ID
                        new Parameter("aBis",NameBis),           //lediglich zum Anzeigen für den User
                        new Parameter("fpBis",BisID),            //nummerische ID
                        new Parameter("eVerknuepfung",(int)vorgVerknuepfung),//zum Anzeigen für den User
                        new Parameter("bAlleLager",AlleLager)     //ist 0 wenn ein eingeschränknkung der Lagerselektion vorliegt 
                    });

                dbConn.Commit_OBSOLETE();
                // Assignments are written only after the preset row exists, because each one needs
                // the new key. They are skipped entirely when AlleLager is set.
                if (Lagerliste != null && Lagerliste.Count > 0 && !AlleLager)
                {
                    foreach (ZuordnungLagerselektionsvorlage L in Lagerliste)
                    {
                        L.ZuordnungvorlageID = ZuordnungsID;
                        L.Insert();
                    }
                }
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }

        /// <summary>
        /// Deletes every preset with exactly this name in one transaction. On failure the
        /// transaction is rolled back and the exception rethrown.
        /// </summary>
        public static void LöschenVorgabe(User User,string Name)
        {
            DbConnection dbCon = User.Datenbankverbindung;
            try
            {
                dbCon.BeginTransaction_OBSOLETE();
                dbCon.nonquery("DELETE FROM selektionsvorgaben WHERE aName=" + DbTools.ValueToDBValue(Name));
                dbCon.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbCon.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Reads every stored name and compares each with Name using C# string equality, which is
        /// exact and case-sensitive. It returns false on the first match, and true if no row
        /// matches or the table is empty.
        /// </summary>
        public static bool NamePruefen(User User, string Name)
        {
            using (IDataReaderEx dr = User.Datenbankverbindung.getResultReaderEx("SELECT aName FROM selektionsvorgaben"))
            {
                while (dr.Read())
                {
                    if (dr.GetString("aName") == Name)
                        return false;
                }
            }
            return true;
        }
    }
}
