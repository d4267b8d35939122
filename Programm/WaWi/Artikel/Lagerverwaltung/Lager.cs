/*
 * Models one storage location (Lager) as an editable database record: it loads a lagerort row with
 * its address and default area, guards edits through a DataRowLocker, and writes changes back
 * inside a transaction. A caller normally calls QueryEditmode, which reloads the row once the lock
 * is granted, then changes fields, then calls Save or Discard, and finally LeaveEditmode. The copy
 * constructor inserts a new row at once and marks it new, so Discard on such an object deletes it
 * again. Static helpers build display and number strings for location, area and place, both as SQL
 * fragments and in memory, and look up well-known areas through LagerManager.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;

using System.Collections;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

using WindowsControlLibrary.LaufendeNummern;

using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Lagerverwaltung
{
    public class Lager : ILockableDatensatz
    {

        #region Eigenschaften

        /// <summary>
        /// The three location-type values are compared against eTyp by IstHauptlagerOrt,
        /// IstZusatzlagerOrt and IstHilfslagerOrt; Zusatzlager is the type every newly created copy
        /// gets.
        /// </summary>
        public static readonly int Hauptlager_LagerortTyp = 0;
        public static readonly int Zusatzlager_LagerortTyp = 1;
        public static readonly int Hilfslager_LagerortTyp = -1;
        /// <summary>
        /// Fixed record IDs that the static getters below pass to LagerManager to fetch specific
        /// places or areas.
        /// </summary>
        public static readonly int HilfslagerlagerortID = 1;
        public static readonly int KonsignationsLagerID = 200;
        public static readonly int ReparaturLagerBereichID = 100;
        public static readonly int WareneingangsLagerBereichID = 2;
        public static readonly int WarenausgangsLagerBereichID = 4;
        public static readonly int InventurLagerBereichID = 3;
        public static readonly int InventurLagerPlatzID = 3;
        
        /// <summary>
        /// Placed between location, area and place by GetLagerBezString, GetLagerNummerString and
        /// the two SQL builders, so text built in memory and text built in SQL look the same.
        /// </summary>
        public static readonly string Separator = " • ";
        public static readonly string Separator2 = "•• ";

        private bool modified;
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private DataRowLocker rowLocker;

        /// <summary>
        /// Shared with every LagerBereich built from this object and used for all instance queries;
        /// it is never reassigned after construction.
        /// </summary>
        [ZephirNonSerialisable] public readonly DatabaseLibrary.DbConnection dbConn;

        /// <summary>
        /// Location type read from and written to the eTyp column; see the *_LagerortTyp constants.
        /// </summary>
        private int eTyp;

        private string lagernummer;
        /// <summary>
        /// Set only by the copy constructor, so Save reserves a sequential number only for
        /// locations created here.
        /// </summary>
        private WindowsControlLibrary.LaufendeNummern.LaufnummerAlpha lfdnr;

        private int lagerID;

        /// <summary>
        /// True from the copy constructor until a successful Save; Discard deletes the row while it
        /// is still set.
        /// </summary>
        private bool isnew;
        public string bezeichnung;


        [ZephirNonSerialisable] public DatabaseLibrary.ZephirDate AngelegtAm;

        public int BearbeiterID;
        public bool Bedarfsliste = true;
        public string Email;
        public string Fax;
        public bool Lagersperre;
        public string Mobil;
        public string MobilVorw;
        public bool Archiviert;
        public string Notizen;
        public List<LagerBereich> LagerBereiche;
        public string Tel;
        public string Vorw;
        public int Durchlaufzeit;

        private WindowsControlLibrary.AnschriftControls.Anschrift anschrift;
        private LagerBereich defaultBereich;

        #endregion

        #region Konstruktoren etc.

        /// <summary>
        /// Creates a new location from the settings of location 1, without its areas (Kopieren is
        /// false, so one default area is created instead), then names it "Lager #" followed by the
        /// freshly reserved number.
        /// </summary>
        public Lager() : this(new Lager(1), false)
        {
            bezeichnung = Sprachtools.Translate("Lager #", new object[0]) + Nummer;
            eTyp = 1;
        }

        /// <summary>
        /// Loads an existing location by its ID; Load throws ApplicationException when no row
        /// exists.
        /// </summary>
        public Lager(int LagerID)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            lagerID = LagerID;
            Load(null);
        }

        /// <summary>
        /// Like the ID constructor, but if LB belongs to this location, that same LagerBereich
        /// object is reused instead of a new one being built for that area.
        /// </summary>
        public Lager(int LagerID, LagerBereich LB)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            lagerID = LagerID;
            Load(LB);
        }

        /// <summary>
        /// Creates a new location row from Lager right away, so the copy has an ID before its areas
        /// are created. Only the address, number, name and creation date are written in the insert;
        /// the other fields are copied in memory afterwards and reach the database with the next
        /// Save.
        /// </summary>
        public Lager(Lager Lager, bool Kopieren)
        {
            LagerBereiche = new List<LagerBereich>();
            dbConn = Lager.dbConn;
            user = Lager.user;
            try
            {
                // Address copy, number reservation and insert share one transaction, so a failure
                // leaves no half-created address or location row.
                dbConn.BeginTransaction_OBSOLETE();
                anschrift = new Anschrift(Lager.Anschrift, true);
                // Draws the next location number for the aNummer column of lagerort; SetAllowAlpha
                // is called with false for aLagerortNr.
                lfdnr = new LaufnummerAlpha(NummerTyp.Lagernummer, "lagerort", "anummer", null, true);
                lfdnr.SetAllowAlpha("aLagerortNr", false);
                lagernummer = lfdnr.Nummer;
                AngelegtAm = new DatabaseLibrary.ZephirDate(dbConn.GetDate());
                // BezeichnungOhneHilflager is used so the copy keeps the raw stored name rather
                // than the translated one that Bezeichnung returns for auxiliary locations.
                bezeichnung = Sprachtools.Translate("Kopie von ", new object[0]) + Lager.BezeichnungOhneHilflager;
                lagerID = dbConn.InsertValues_ID("lagerort",
                    new DatabaseLibrary.Parameter("eTyp", 1),
                    new DatabaseLibrary.Parameter("aNotizen", (Notizen == null) ? "" : Notizen),
                    new DatabaseLibrary.Parameter("AnschriftID", anschrift.ID),
                    new DatabaseLibrary.Parameter("aNummer", lagernummer),
                    new DatabaseLibrary.Parameter("aBez", bezeichnung),
                    new DatabaseLibrary.Parameter("AngelegtAm", AngelegtAm.Datum));
                dbConn.Commit_OBSOLETE();
                eTyp = Zusatzlager_LagerortTyp;
                // Marks the row as unsaved: Discard will delete it, and Save clears the flag.
                isnew = true;
                modified = true;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
            BearbeiterID = Lager.BearbeiterID;
            Durchlaufzeit = Lager.Durchlaufzeit;
            Email = Lager.Email;
            Fax = Lager.Fax;
            Bedarfsliste = Lager.Bedarfsliste;
            Lagersperre = Lager.Lagersperre;
            Mobil = Lager.Mobil;
            MobilVorw = Lager.MobilVorw;
            Tel = Lager.Tel;
            Vorw = Lager.Vorw;
            Notizen = Lager.Notizen;
            // Without copying, the new location gets a fresh default area; with copying, it gets a
            // copy of each area of the source instead.
            if (!Kopieren)
            {
                defaultBereich = new LagerBereich(this, true);
            }
            // Replaces the server date used in the insert with the local clock; the value is
            // stored by the next Save.
            AngelegtAm = new DatabaseLibrary.ZephirDate(DateTime.Now);
            if (Kopieren)
            {
                foreach (LagerBereich Bereich in Lager.LagerBereiche)
                {
                    LagerBereich bereichkopie = LagerBereich.kopieren(Bereich, this, true);
                    LagerBereiche.Add(bereichkopie);
                }
            }
            // Created last because the locker needs the ID assigned by the insert above.
            rowLocker = CreateRowVersionInfo();
        }

        #endregion

        #region Eigenschaften

        [ZephirNonSerialisable]
        public WindowsControlLibrary.Benutzerverwaltung.User User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }

        public WindowsControlLibrary.AnschriftControls.Anschrift Anschrift
        {
            get { return anschrift; }
        }

        public LagerBereich DefaultBereich
        {
            get { return defaultBereich; }
        }

        /// <summary>
        /// Queried anew from the database on each read; null when the location has no movements.
        /// </summary>
        public DatabaseLibrary.ZephirDate LetzteLagerBewegung
        {
            get { return GetLetzteLagerbewegung(); }
        }

        [ZephirNonSerialisable]
        public bool Editiermodus
        {
            // Reflects the lock held by rowLocker; Save refuses to run while this is false.
            get { return rowLocker.Editiermodus; }
        }

        [ZephirNonSerialisable]
        public bool IsNew
        {
            get { return isnew; }
        }

        public bool IstHauptlagerOrt
        {
            get { return eTyp == Hauptlager_LagerortTyp; }
        }

        public bool IstHilfslagerOrt
        {
            // A location counts as auxiliary either through its number "0" or through the
            // auxiliary type value, whichever matches first.
            get
            {
                if (lagernummer == "0") return true;
                return eTyp == Hilfslager_LagerortTyp;
            }
        }

        public bool IstZusatzlagerOrt
        {
            get { return eTyp == Zusatzlager_LagerortTyp; }
        }

        [ZephirNonSerialisable]
        public bool Modified
        {
            get { return modified; }
        }

        /// <summary>
        /// Recomputed by a database query on each read and rounded to two decimals; any query or
        /// parse failure yields 0.
        /// </summary>
        public decimal Lagerwert
        {
            get
            {
                return FMath.Round(GetAktLagerwert(lagerID), 2);
            }
        }

        public int ID
        {
            get{ return lagerID;}
        }

        public int LagerID
        {
            get
            {
                return lagerID;
            }
        }

        public string Nummer
        {
            get
            {
                return lagernummer;
            }
            set
            {
                lagernummer = value;
            }
        }

        /// <summary>
        /// For auxiliary locations the stored name is treated as a translation key and passed
        /// through TranslateVar; other names are returned unchanged.
        /// </summary>
        public string Bezeichnung
        {
            get
            {
                if (IstHilfslagerOrt)
                {
                    return Sprachtools.TranslateVar(bezeichnung, new object[0]);
                }
                return bezeichnung;
            }
            set
            {
                bezeichnung = value;
            }
        }

        /// <summary>
        /// Always the raw stored name, even for auxiliary locations.
        /// </summary>
        public string BezeichnungOhneHilflager
        {
            get { return bezeichnung; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Returns true when a different location already uses Nummer, i.e. true means the number
        /// is taken; this location's own row is excluded by its ID.
        /// </summary>
        public bool CheckNummer(string Nummer)
        {
            return (dbConn.getScalar(string.Format("SELECT LagerOrtID FROM lagerort WHERE LagerOrtID<>{0} AND aNummer={1}", lagerID, DatabaseLibrary.DbTools.ValueToDBValue(Nummer)), new DatabaseLibrary.Parameter[0]) != null);
        }

        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "lagerort", "LagerortID", lagerID);
        }

        /// <summary>
        /// Location 1 can never be deleted. The edit lock is requested first, then areas, the
        /// location row and its address are removed in one transaction.
        /// </summary>
        public void Delete()
        {
            if (LagerID == 1)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Das Standardlager darf nicht gelöscht werden.", new object[0]));
            }
            QueryEditmode();
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Always deletes index 0 until the list is empty instead of using foreach, because
                // the list is expected to change while its areas are deleted.
                while (LagerBereiche.Count > 0)
                {
                    LagerBereiche[0].Delete();
                }
                dbConn.nonquery("DELETE FROM lagerort WHERE LagerOrtID=" + lagerID.ToString(), new DatabaseLibrary.Parameter[0]);
                Anschrift.Delete();
                modified = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (DatabaseLibrary.ZephirConstraintException)
            {
                dbConn.Rollback_OBSOLETE();
                throw new System.ApplicationException(Sprachtools.Translate("Das Lager konnte nicht gelöscht werden, da es noch verwendet wird.", new object[0]));
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Collects every reason that would block deleting this location, one line each ending in
        /// "\r\n"; an empty string means no blocking use was found. DeleteConstraints can be called
        /// before Delete to show the user why a deletion would fail.
        /// </summary>
        public string DeleteConstraints()
        {
            string str = "";
            StringBuilder sb = new StringBuilder();

            // First check: some lagereinrichtung row uses a place of this location as its
            // StandardlagerID.
            sb.Append("SELECT e.StandardlagerID FROM lagereinrichtung e");
            sb.Append(" JOIN lagerplatz lp ON lp.LagerplatzID=e.StandardlagerID AND lp.LagerortID=").Append(ID);
            using (DatabaseLibrary.IDataReaderEx Reader = dbConn.getResultReaderEx(sb.ToString(), new DatabaseLibrary.Parameter[0]))
            {
                if (Reader.Read())
                {
                    str += Sprachtools.Translate("Lager ist Standardlager.", new object[0]) + "\r\n";
                }
            }

            sb.Clear();
            // Second check: articles with individual stock objects, stock entries or order objects
            // on any place of this location, each named once as "'number - name'" thanks to
            // DISTINCT and UNION.
            sb.Append("SELECT DISTINCT v.aartikelnummer,v.abez FROM varianten v JOIN lagereinzelobjekte leo ON leo.variantenid=v.variantenid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=leo.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" UNION SELECT DISTINCT v.aartikelnummer,v.abez FROM varianten v JOIN lagervariante lv ON lv.variantenid=v.variantenid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=lv.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" UNION SELECT DISTINCT v.aartikelnummer,v.abez FROM varianten v JOIN bestellungartikelobjekt o ON o.variantenid=v.variantenid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=o.lagerplatzid AND lp.lagerortid=").Append(ID);
            using (DatabaseLibrary.IDataReaderEx Reader = dbConn.getResultReaderEx(sb.ToString(), new DatabaseLibrary.Parameter[0]))
            {
                while (Reader.Read())
                {
                    str += Sprachtools.Translate("Artikel {0} hat noch Lagerbestand oder Lagerplanungen.", new object[] { "'" + Reader.GetString("aartikelnummer") + " - " + Reader.GetString("abez") + "'" }) + "\r\n";
                }
            }

            sb.Clear();
            // Third check: purchase documents whose order positions, order objects, purchase
            // positions, purchase objects or default place point into this location; each is shown
            // as type abbreviation plus document number.
            sb.Append("SELECT DISTINCT bl.belegnummer,bl.belegtyp FROM einkaufbeleg bl JOIN bestellungartikelpositionen p ON p.bestellungid=bl.belegid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=p.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" UNION SELECT DISTINCT bl.belegnummer,bl.belegtyp FROM bestellungartikelobjekt o");
            sb.Append(" JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=o.bestellungartikelpositionenid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=o.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" JOIN einkaufbeleg bl ON p.bestellungid=bl.belegid");
            sb.Append(" UNION SELECT DISTINCT bl.belegnummer,bl.belegtyp FROM einkaufbeleg bl JOIN einkaufartikelpositionen p ON p.belegid=bl.belegid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=p.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" UNION SELECT DISTINCT bl.belegnummer,bl.belegtyp FROM  einkaufartikelobjekt o");
            sb.Append(" JOIN einkaufartikelpositionen p ON p.einkaufartikelpositionenid=o.einkaufartikelpositionenid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=p.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" JOIN einkaufbeleg bl ON p.belegid=bl.belegid");
            sb.Append(" UNION SELECT DISTINCT bl.belegnummer,bl.belegtyp FROM einkaufbeleg bl JOIN einkaufbeleg b ON b.belegid=bl.belegid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=b.defaultlagerplatzid AND lp.lagerortid=").Append(ID);
            using (DatabaseLibrary.IDataReaderEx Reader = dbConn.getResultReaderEx(sb.ToString(), new DatabaseLibrary.Parameter[0]))
            {
                while (Reader.Read())
                {
                    str += Sprachtools.Translate("Beleg {0} verwendet das Lager.", new object[] { BelegeToolkit.BelegTypKurzzeichen((BelegTyp)Reader.GetInt32("BelegTyp")) + Reader.GetInt64("belegnummer").ToString() }) + "\r\n";
                }
            }
            sb.Clear();
            // Fourth check: production orders whose positions, picking proposals or
            // picking/storage assignments refer to places of this location, reported with order
            // number and position number.
            sb.Append("SELECT DISTINCT fap.apositionsnummer,f.aauftragnummer FROM fertigungsauftragsposition fap");
            sb.Append(" JOIN entnahmevorschlag e ON e.fapid=fap.positionid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=e.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" JOIN fertigungsauftrag f ON f.auftragid=fap.auftragid");
            sb.Append(" UNION SELECT DISTINCT fap.apositionsnummer,f.aauftragnummer FROM fertigungsauftragsposition fap");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=fap.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" JOIN fertigungsauftrag f ON f.auftragid=fap.auftragid");
            sb.Append(" UNION SELECT DISTINCT fap.apositionsnummer,f.aauftragnummer FROM fertigungsauftragsposition fap");
            sb.Append(" JOIN entnahmeeinlagerungzuo e ON e.positionid=fap.positionid");
            sb.Append(" JOIN lagerplatz lp ON lp.lagerplatzid=e.lagerplatzid AND lp.lagerortid=").Append(ID);
            sb.Append(" JOIN fertigungsauftrag f ON f.auftragid=fap.auftragid");
            using (DatabaseLibrary.IDataReaderEx Reader = dbConn.getResultReaderEx(sb.ToString(), new DatabaseLibrary.Parameter[0]))
            {
                while (Reader.Read())
                {
                    str += Sprachtools.Translate("Fertigungsauftrag {0} verwendet das Lager in Position {1}.", new object[] { Reader.GetString("aauftragnummer"), Reader.GetString("apositionsnummer") }) + "\r\n";
                }
            }
            return str;
        }

        /// <summary>
        /// Sums inventory value times quantity divided by sales quantity over all stock objects on
        /// the location's places, leaving out objects with a FapID. Example: fpInventurwert 10,
        /// fpMenge 6, fpVkMenge 3 gives 10*6/3 = 20. A null result (no stock) and any exception
        /// both give 0.
        /// </summary>
        private decimal GetAktLagerwert(int LagerID)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.Append(" SELECT SUM(v.fpInventurwert*leo.fpMenge/ba.fpVkMenge) as Lagerwert ");
                sbSQL.Append(" FROM Lagerort l");
                sbSQL.Append(" JOIN lagerplatz lp ON lp.LagerOrtID=l.LagerOrtID");
                sbSQL.Append(" JOIN lagereinzelobjekte leo ON leo.LagerplatzID=lp.LagerplatzID AND leo.FapID IS NULL");
                sbSQL.Append(" JOIN varianten v ON v.VariantenID=leo.VariantenID");
                sbSQL.Append(" JOIN basisartikel ba ON ba.basisartikelID=v.basisartikelID");
                sbSQL.Append(" WHERE l.LagerortID=" + LagerID.ToString());
                // Runs on DbConnection.Current, not on dbConn.
                string sWert = DatabaseLibrary.DbConnection.Current.gettext(sbSQL.ToString(), new DatabaseLibrary.Parameter[0]);
                return null == sWert
                    ? 0M
                    : decimal.Parse(sWert);
            }
            catch (Exception)
            {
                return 0M;
            }
        }

        /// <summary>
        /// Returns the newest movement date on any place of this location, or null when SQL MAX
        /// finds no rows; parse and query errors propagate to the caller.
        /// </summary>
        private DatabaseLibrary.ZephirDate GetLetzteLagerbewegung()
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.Append("SELECT MAX(bew.dateBewegDatum)");
                sbSQL.Append(" FROM lagerbewegung bew");
                // The WHERE on lao.LagerortID drops rows without a matching place or location, so
                // the LEFT JOINs effectively act as inner joins here.
                sbSQL.Append(" LEFT JOIN lagerplatz lp ON lp.LagerplatzID=bew.LagerplatzID");
                sbSQL.Append(" LEFT JOIN lagerort lao ON lao.LagerortID=lp.LagerortID");
                sbSQL.Append(" WHERE lao.LagerortID=" + lagerID.ToString());
                string wert = DatabaseLibrary.DbConnection.Current.gettext(sbSQL.ToString(), new DatabaseLibrary.Parameter[0]);
                return null == wert
                    ? null
                    : new DatabaseLibrary.ZephirDate(DateTime.Parse(wert));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Releases the edit lock taken by QueryEditmode.
        /// </summary>
        public void LeaveEditmode()
        {
            rowLocker.LeaveEditmode();
        }

        /// <summary>
        /// Reads all fields from the lagerort row, rebuilds the locker and address, and finds the
        /// default area. Any failure, including the not-found case, is wrapped into one
        /// ApplicationException whose message contains the inner message.
        /// </summary>
        private void Load(LagerBereich LB)
        {
            try
            {
                int anschriftID = 0;
                using (DatabaseLibrary.IDataReaderEx Reader = dbConn.getResultReaderEx("SELECT * FROM lagerort WHERE LagerOrtID=" + lagerID.ToString(), new DatabaseLibrary.Parameter[0]))
                {
                    if (!Reader.Read())
                    {
                        // Raised inside the try, so the caller sees this text appended to the
                        // general loading error below.
                        throw new System.ApplicationException(Sprachtools.Translate("Das Lager #{0}\" wurde nicht gefunden", new object[] { lagerID }));
                    }
                    eTyp = Reader.GetInt32("eTyp");
                    lagernummer = Reader.GetString("aNummer");
                    // A null clerk column becomes 0; Save turns 0 back into a database value
                    // through NullsafeInt.
                    BearbeiterID = Reader.GetNullsafeInt("PersIDSachbearbeiter", 0);
                    bezeichnung = Reader.GetString("aBez");
                    Durchlaufzeit = Reader.GetInt32("Durchlaufzeit");
                    Email = Reader.GetString("aEmail");
                    MobilVorw = Reader.GetString("aMobilVorw");
                    Mobil = Reader.GetString("aMobil");
                    Vorw = Reader.GetString("aVorw");
                    Tel = Reader.GetString("aTel");
                    Fax = Reader.GetString("aFax");
                    Notizen = Reader.GetString("aNotizen");
                    anschriftID = Reader.GetInt32("AnschriftID");
                    Lagersperre = Reader.GetBoolean("bLagersperre");
                    Bedarfsliste = Reader.GetBoolean("bBedarfsliste");
                    AngelegtAm = Reader.GetZephirDate("AngelegtAm");
                    Archiviert = Reader.GetBoolean("bArchiv");
                }
                // Rebuilt after each load, so a reload through QueryEditmode starts with a fresh
                // locker.
                rowLocker = CreateRowVersionInfo();
                anschrift = new Anschrift(anschriftID, null);
                // LagerBereiche is reset to an empty list here; the loop below only looks for the
                // default area among the stored areas.
                LagerBereiche = new List<LagerBereich>();
                foreach (object o in dbConn.getSingleColumn("SELECT LagerBereichID FROM lagerbereich WHERE LagerOrtID=" + lagerID.ToString(), new DatabaseLibrary.Parameter[0]))
                {
                    int bereichID = int.Parse(o.ToString());
                    LagerBereich ander = null;
                    // Reuses the caller's area object for a matching ID so the caller and this
                    // location refer to the same instance.
                    if (LB != null && LB.ID == bereichID)
                    {
                        ander = LB;
                    }
                    else
                    {
                        ander = new LagerBereich(this,bereichID);
                    }
                    // If several areas are flagged as default, the last one read wins; if none is,
                    // DefaultBereich stays at its previous value (null on a fresh object).
                    if (ander.IsDefault)
                    {
                        defaultBereich = ander;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Laden des Lagers #{0}\" aufgetreten", new object[] { lagerID }) + ":\n" + ex.Message);
            }
        }

        /// <summary>
        /// Requests the row lock; when it is granted the location is reloaded so edits start from
        /// the current database state. Returns false when the locker does not grant edit mode
        /// without throwing.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowLocker.QueryEditmode())
                {
                    Load(null);
                    return true;
                }
                return false;
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Das Lager kann nicht bearbeitet werden da es bereits von {0} bearbeitet wird", new object[] { ex.User.VollName }));
            }
        }

        /// <summary>
        /// Rejects pending changes of all areas and, for a location created by the copy constructor
        /// and never saved, deletes its row again.
        /// </summary>
        public void Discard()
        {
            // A copy of the list is iterated so that changes to LagerBereiche made during Reject
            // cannot break the enumeration.
            List<LagerBereich> bereiche = new List<LagerBereich>(LagerBereiche);
            foreach (LagerBereich bereich in bereiche)
            {
                bereich.Reject();
            }
          
            if (isnew)
            {
                // Delete needs the edit lock and fails for location 1 like any other delete.
                Delete();
            }
            modified = false;
        }

        /// <summary>
        /// Requires edit mode. Areas, address, lock version and the location row are written in one
        /// transaction, followed by the reserved number when this object came from the copy
        /// constructor; isnew and modified are cleared only after the commit.
        /// </summary>
        public void Save()
        {
            if (!rowLocker.Editiermodus)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Das Lager kann nicht gespeichert werden da es nicht im Bearbeitungsmodus ist.", new object[0]));
            }
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                foreach (LagerBereich bereich in LagerBereiche)
                {
                    bereich.Save();
                }
                Anschrift.Save();
                // Updates the lock's row version before the row is changed, inside the same
                // transaction.
                rowLocker.Modify();
                dbConn.UpdateValues("lagerort", "LagerOrtID=" + lagerID.ToString(),
                    new DatabaseLibrary.Parameter("eTyp", eTyp),
                    new DatabaseLibrary.Parameter("aNummer", lagernummer),
                    new DatabaseLibrary.Parameter("PersIDSachbearbeiter", DatabaseLibrary.DbConnection.NullsafeInt(BearbeiterID)),
                    new DatabaseLibrary.Parameter("abez", bezeichnung),
                    new DatabaseLibrary.Parameter("Durchlaufzeit", Durchlaufzeit),
                    new DatabaseLibrary.Parameter("aEmail", Email),
                    new DatabaseLibrary.Parameter("aFax", Fax),
                    new DatabaseLibrary.Parameter("Lagerwert", Lagerwert),
                    new DatabaseLibrary.Parameter("aMobilvorw", MobilVorw),
                    new DatabaseLibrary.Parameter("aMobil", Mobil),
                    new DatabaseLibrary.Parameter("aVorw", Vorw),
                    new DatabaseLibrary.Parameter("aTel", Tel),
                    new DatabaseLibrary.Parameter("AnschriftID", Anschrift.ID),
                    new DatabaseLibrary.Parameter("bLagersperre", Lagersperre),
                    new DatabaseLibrary.Parameter("bBedarfsliste", Bedarfsliste),
                    new DatabaseLibrary.Parameter("AngelegtAm", AngelegtAm),
                    new DatabaseLibrary.Parameter("aNotizen", Notizen),
                    new DatabaseLibrary.Parameter("bArchiv", Archiviert));
                // Only locations created by the copy constructor have a sequence object; loaded
                // locations keep their number as is.
                if (lfdnr != null)
                {
                    lfdnr.Save(lagernummer);
                }
                dbConn.Commit_OBSOLETE();
                isnew = false;
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Returns the display name, translated for auxiliary locations.
        /// </summary>
        public override string ToString()
        {
            return Bezeichnung;
        }

        #endregion

        #region Statics

        /// <summary>
        /// Unlike the other getters, this one returns a place (LagerPlatz), not an area.
        /// </summary>
        public static LagerPlatz GetInventurlager()
        {
            return LagerManager.GetLagerPlatz(InventurLagerPlatzID);
        }

        public static LagerBereich GetKonsignationsLager()
        {
            return LagerManager.GetLagerBereich(KonsignationsLagerID);
        }

        public static LagerBereich GetKundenbeistellLager()
        {
            return LagerManager.GetLagerBereich(LagerTyp.Kundenbeistelllager);
        }

        /// <summary>
        /// Builds a SQL select fragment that joins location, area and place names with Separator,
        /// using CONCAT_WS, which skips NULL arguments. A default area hides both area and place; a
        /// default place hides only the place; a place with an empty name shows its number; a
        /// missing location shows the separator followed by the translated "GELÖSCHT". With aliases
        /// lo, lb, lp and result Bez, a location "Halle" and area "Regal" with a place named "" and
        /// number "7" yields "Halle • Regal • 7" under column Bez.
        /// </summary>
        public static string GetLagerBezQuery(string AliasLO, string AliasLB, string AliasLP, string Bezeichnung)
        {
            string LORT = "CONCAT_WS('" + Separator + "',IFNULL(" + AliasLO + ".aBez,'" + Separator + Sprachtools.Translate("GELÖSCHT", new object[0]) + "')";
            string LBER = "IF(" + AliasLB + ".bDefault=1,NULL,CONCAT_WS('" + Separator + "'," + AliasLB + ".aBez";
            string LPLA = "IF(" + AliasLP + ".bDefault=1,NULL,IF(" + AliasLP + ".aBez=''," + AliasLP + ".nummer," + AliasLP + ".aBez)))";
            string all = LORT + "," + LBER + "," + LPLA + ")) AS " + Bezeichnung + " ";
            return all;
        }

        /// <summary>
        /// Builds the same display text in memory; each part is added only when every part before
        /// it is present. Example: ("Halle","Regal","7") gives "Halle • Regal • 7",
        /// ("Halle","","7") gives "Halle", and an empty Ort gives an empty string.
        /// </summary>
        public static string GetLagerBezString(string Ort, string Bereich, string Platz)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Ort))
            {
                sb.Append(Ort);
                if (!string.IsNullOrEmpty(Bereich))
                {
                    sb.Append(Separator).Append(Bereich);
                    if (!string.IsNullOrEmpty(Platz))
                    {
                        sb.Append(Separator).Append(Platz);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks up a location by exact stored name and returns the first ID found, or 0 when none
        /// matches or the result is null.
        /// </summary>
        public static int GetLagerID(string Bezeichnung)
        {
            IList IDs = DatabaseLibrary.DbConnection.Current.getSingleColumn_Raw("SELECT LagerOrtID FROM lagerort WHERE aBez=" + DatabaseLibrary.DbTools.ValueToDBValue(Bezeichnung), new DatabaseLibrary.Parameter[0]);
            return (IDs != null && IDs.Count > 0) ? Convert.ToInt32(IDs[0]) : 0;
        }

        /// <summary>
        /// Number variant of GetLagerBezQuery: the same CONCAT_WS and default-area/default-place
        /// rules, but using aNummer and Nummer, with no fallback to a name for empty place numbers.
        /// </summary>
        public static string GetLagerNummerQuery(string AliasLO, string AliasLB, string AliasLP, string Bezeichnung)
        {
            string LORT = "CONCAT_WS('" + Separator + "',IFNULL(" + AliasLO + ".aNummer,'" + Separator + Sprachtools.Translate("GELÖSCHT", new object[0]) + "')";
            string LBER = "IF(" + AliasLB + ".bDefault=1,NULL,CONCAT_WS('" + Separator + "'," + AliasLB + ".aNummer";
            string LPLA = "IF(" + AliasLP + ".bDefault=1,NULL," + AliasLP + ".Nummer))";
            string all = LORT + "," + LBER + "," + LPLA + ")) AS " + Bezeichnung + " ";
            return all;
        }

        /// <summary>
        /// Same rules as GetLagerBezString, applied to numbers; for example ("L1","B2","") gives
        /// "L1 • B2".
        /// </summary>
        public static string GetLagerNummerString(string Ortnummer, string Bereichnummer, string Platznummer)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(Ortnummer))
            {
                sb.Append(Ortnummer);
                if (!string.IsNullOrEmpty(Bereichnummer))
                {
                    sb.Append(Separator).Append(Bereichnummer);
                    if (!string.IsNullOrEmpty(Platznummer))
                    {
                        sb.Append(Separator).Append(Platznummer);
                    }
                }
            }
            return sb.ToString();
        }

        public static LagerBereich GetLieferantenbeistellLager()
        {
            return LagerManager.GetLagerBereich(LagerTyp.Lieferantenbeistelllager);
        }

        public static LagerBereich GetManuelleLagerwahlLager()
        {
            return LagerManager.GetLagerBereich(LagerTyp.ManuelleLagerwahl);
        }

        public static LagerBereich GetReparaturLager()
        {
            return LagerManager.GetLagerBereich(ReparaturLagerBereichID);
        }

        /// <summary>
        /// Returns null for a null place instead of throwing, otherwise the place's area.
        /// </summary>
        public static LagerBereich GetSafeLagerBereich(LagerPlatz Platz)
        {
            return (Platz == null ? null : Platz.LagerBereich);
        }

        public static LagerBereich GetWarenausgangsLager()
        {
            return LagerManager.GetLagerBereich(WarenausgangsLagerBereichID);
        }

        public static LagerBereich GetWareneingangsLager()
        {
            return LagerManager.GetLagerBereich(WareneingangsLagerBereichID);
        }

        /// <summary>
        /// True when at least one locked location also has at least one locked area; a location
        /// locked without a locked area does not count. A null count result gives false.
        /// </summary>
        public static bool SperrenExists()
        {
            object anzahl = DatabaseLibrary.DbConnection.Current.getScalar("SELECT COUNT(*) FROM lagerort lo JOIN lagerbereich lb ON lo.LagerortID=lb.LagerortID AND lb.bBereichSperre<>0 WHERE lo.bLagerSperre<>0", new DatabaseLibrary.Parameter[0]);
            return (anzahl != null && Convert.ToInt32(anzahl) > 0);
        }
        #endregion
    }
}
