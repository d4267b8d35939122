/*
 * Represents one currency row of table waehrung, holding its rate relative to the client's own
 * currency (Mandant.Current.Währung), its decimal places, code and dates. Property setters report
 * each old and new value to a lazily created DatensatzHistory before assigning. Save and Delete
 * then write the row and that history inside one transaction on the owning user's connection. A
 * new currency only reserves an ID when constructed and is inserted on its first Save. Static
 * members load currencies by ID, short code or name, optionally through a shared Hashtable cache
 * switched by CacheDataFromDB_Währung, and convert amounts by dividing by the source rate and
 * multiplying by the target rate.
 */
using System;
using System.Collections;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Währungen
{
    public class Währung : IDatensatz
    {
        #region Member
        private DatensatzHistory history;
        private DateTime referenzdatum;
        private ZephirDate aktualisierungsdatum;
        private bool isnew;
        private bool deleted;
        private bool modified;
        private int währungID;
        private int nachkommastellen;
        private User user;
        /// <summary>
        /// Shared cache keyed by the requested ID, where null means caching is off. Cached
        /// instances are handed to every caller, so a change made through one is seen by all.
        /// </summary>
        private static Hashtable ht_cache = null;

        public static readonly int KursNKS = 6;
        public decimal Tag;
        /// <summary>
        /// Units of this currency per one unit of the client currency, since the conversions below
        /// divide by it. KursmandantenWährung reads a stored 0 back as 1.
        /// </summary>
        private decimal kursmandantenWährung;
        private string bezeichnung = "";
        private string kurzbez = "";
        private string wKZ = "";

        #endregion Member

        #region Konstruktoren

        /// <summary>
        /// Creates a new currency. The next free WaehrungID is reserved now, but Save inserts the
        /// row later, and the creation is logged to the history. User must not be null, because the
        /// connection comes from it.
        /// </summary>
        public Währung(User User)
        {
            try
            {
                user = User;
                isnew = true;
                währungID = dbConn.NextAvailableID("waehrung", "WaehrungID");
                History.LogDatensatzErstellt();
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Loads an existing currency, and an ID of 0 loads the client's currency. History is
        /// disabled while loading and re-enabled in finally, even when loading fails. Every
        /// exception, including a missing row, reaches the caller as an ApplicationException that
        /// carries only the original message.
        /// </summary>
        private Währung(User User, int WährungsID)
        {
            try
            {
                user = User;
                History.Enabled = false;
                if (WährungsID == 0)
                    währungID = Mandant.Current.WährungID;
                else
                    währungID = WährungsID;

                using (IDataReaderEx temp = dbConn.getResultReaderEx("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " * FROM waehrung WHERE WaehrungID=" + währungID.ToString()))
                {
                    if (!temp.Read())
                        throw new Exception(Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", währungID/*ID*/));

                    bezeichnung = temp.GetString("aWaehrung");
                    kurzbez = temp.GetString("aKuerzel");
                    kursmandantenWährung = temp.GetDecimal("fpKurs");

                    nachkommastellen = temp.GetInt32("Nachkommastellen");
                    wKZ = temp.GetString("aWKZ");
                    referenzdatum = temp.GetDateTime("dateRefDatum");
                    aktualisierungsdatum = temp.GetDateTime("dateAktDatum");
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                History.Enabled = true;
            }
        }

        #endregion Konstruktoren

        #region Properties

        /// <summary>
        /// The connection depends on the current user, so assigning User changes which database
        /// later calls use.
        /// </summary>
        private DbConnection dbConn => user.Datenbankverbindung;

        public DatensatzHistory History
        {
            get
            {
                if (history == null)
                    history = new DatensatzHistory(HistoryModul.Währung, this);

                return history;
            }
        }

        public ZephirDate Aktualisierungsdatum
        {
            get
            {
                return aktualisierungsdatum;
            }
            set
            {
                // The old value must be passed before it is overwritten, and every history-tracked
                // setter below follows this order. These setters do not raise the Modified flag;
                // only SetModified does.
                this.History.OnUpdateValue(Translate("Aktualisierungsdatum"), aktualisierungsdatum, value);
                aktualisierungsdatum = value;
            }
        }

        public DateTime Referenzdatum
        {
            get
            {
                return referenzdatum;
            }
            set
            {
                this.History.OnUpdateValue(Translate("Referenzdatum"), referenzdatum, value);
                referenzdatum = value;
            }
        }

        public string Bezeichnung
        {
            get
            {
                // Returns the translated text, whereas Save writes the raw stored value.
                return bezeichnung.TranslateVar();
            }
            set
            {
                this.History.OnUpdateValue(Translate("Bezeichnung"), bezeichnung, value);
                bezeichnung = value;
            }
        }

        public string Kurzbez
        {
            get
            {
                return kurzbez.TranslateVar();
            }
            set
            {
                History.OnUpdateValue(Translate("Kurzbezeichnung"), kurzbez, value);
                kurzbez = value;
            }
        }

        public decimal KursmandantenWährung
        {
            get
            {
                // A stored 0 is read as 1, which keeps the divisions below away from zero. Since
                // Save writes this property, a 0 is persisted as 1.
                if (kursmandantenWährung == 0)
                    return 1;

                return kursmandantenWährung;
            }
            set
            {
                this.History.OnUpdateValue(Translate("Kurs Mandantenwährung"), kursmandantenWährung, value);
                kursmandantenWährung = value;
            }
        }

        /// <summary>
        /// Kurs der Fremdwährung in Mandantenwährung
        /// </summary>
        public decimal FremdwährungsKurs
        {
            // The reciprocal of the rate: with KursmandantenWährung 1.25, one unit of this
            // currency is worth 0.8 client units. Setting 0 throws DivideByZeroException.
            get => 1 / KursmandantenWährung;
            set => KursmandantenWährung = 1 / value;
        }

        public string WKZ
        {
            get
            {
                // Falls back to Kurzbez when no code is stored. Save writes the raw field, so the
                // fallback is never persisted.
                if (String.IsNullOrEmpty(wKZ))
                    return Kurzbez;

                return wKZ;
            }
            set
            {
                this.History.OnUpdateValue(Globalization.Sprachtools.TranslateDom(Globalization.Domain.Fibu, "Kennzeichen"), wKZ, value);
                wKZ = value;
            }
        }

        public int ID => währungID;

        public int Nachkommastellen
        {
            get
            {
                return nachkommastellen;
            }
            set
            {
                this.History.OnUpdateValue(Translate("Nachkommastellen"), nachkommastellen, value);
                nachkommastellen = value;
            }
        }

        public bool IsNew => isnew;
        public bool Deleted => deleted;
        public bool Modified => modified;
        public User User { get => user; set => user = value; }

        #endregion Properties

        #region öffentliche Methoden

        /// <summary>
        /// Removes the row and its history in one transaction. Deleted becomes true only after
        /// Commit, and ID keeps its value.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction();
                dbConn.nonquery("DELETE FROM waehrung WHERE WaehrungID=" + währungID.ToString());

                this.History.Delete();

                dbConn.Commit();
                deleted = true;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        public void Discard()
        {
            // A new currency is removed through Delete even if Save never inserted its row, in
            // which case the DELETE affects no row.
            if (isnew)
                Delete();

            modified = false;
            this.History.Discard();
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();

                if (this.isnew)
                {
                    // A new currency first gets a bare row with its reserved ID, so the UPDATE
                    // that follows can fill all columns for new and existing records alike.
                    this.dbConn.nonquery("INSERT INTO waehrung (WaehrungID) VALUES (" + währungID.ToString() + ")");
                }

                // The rate, decimal places and dates are written through their properties, so a
                // zero rate is stored as 1. Name, short code and code are written untranslated
                // from the fields.
                this.dbConn.UpdateValues("waehrung", "WaehrungID=" + this.währungID.ToString(),
                                    new Parameter("aWaehrung", this.bezeichnung),
                                    new Parameter("aKuerzel", this.kurzbez),
                                    new Parameter("fpKurs", this.KursmandantenWährung),
                                     new Parameter("NachkommaStellen", this.Nachkommastellen),
                                     new Parameter("aWKZ", this.wKZ),
                                     new Parameter("dateAktDatum", this.Aktualisierungsdatum),
                                     new Parameter("dateRefDatum", this.Referenzdatum));

                // The history is saved inside the same transaction, so a failure rolls back both
                // the row and its log.
                this.History.Save();

                dbConn.Commit();
                modified = false;
                isnew = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        public override string ToString()
        {
            return this.Kurzbez;
        }
        #endregion öffentliche Methoden

        #region Statische Methoden
        public static bool CacheDataFromDB_Währung
        {
            set
            {
                // Turning caching off drops all cached currencies, while turning it on when it is
                // already on keeps the existing entries.
                if (!value && ht_cache != null)
                {
                    //Hashtable leeren
                    ht_cache = null;
                }
                else if (value && ht_cache == null)
                {
                    //Neue Hashtable anlegen
                    ht_cache = new Hashtable();
                }
            }
            get
            {
                return (ht_cache != null);
            }
        }

        public static ArrayList GetAlleWährungen()
        {
            ArrayList ret = new ArrayList();

            // ID 0 is excluded, and each remaining row is loaded again by its own query, bypassing
            // the cache.
            using (IDataReaderEx temp = DbConnection.Current.getResultReaderEx("SELECT WaehrungID FROM waehrung WHERE WaehrungID <>0"))
            {
                while (temp.Read())
                {
                    Währung toadd = new Währung(User.Current, temp.GetInt32("WaehrungID"));
                    ret.Add(toadd);
                }
            }

            return ret;
        }

        /// <summary>
        /// Without a cache, every call builds a new instance. With a cache, an instance is loaded
        /// once per requested ID and then shared. ID 0 and the client currency's real ID become
        /// separate entries even though they load the same row.
        /// </summary>
        public static Währung GetByID(int währungID)
        {
            if (ht_cache == null)
            {
                return new Währung(User.Current, währungID);
            }
            else
            {
                if (ht_cache.ContainsKey(währungID))
                {
                    return (Währung)ht_cache[währungID];
                }
                else
                {
                    Währung neu = new Währung(User.Current, währungID);

                    if (ht_cache != null && !ht_cache.ContainsKey(währungID))
                    {
                        ht_cache.Add(währungID, neu);
                    }

                    return neu;
                }
            }
        }

        /// <summary>
        /// Any load failure yields the client currency instead of an exception. With caching on,
        /// that fallback is stored under the requested ID, so later calls return it without
        /// querying again.
        /// </summary>
        public static Währung GetByIDnullSafe(int währungID)
        {
            if (ht_cache == null)
            {
                try
                {
                    return new Währung(User.Current, währungID);
                }
                catch
                {
                    return Mandant.Current.Währung;
                }
            }
            else
            {
                if (ht_cache.ContainsKey(währungID))
                {
                    return (Währung)ht_cache[währungID];
                }
                else
                {
                    Währung neu;
                    try
                    {
                        neu = new Währung(User.Current, währungID);
                    }
                    catch
                    {
                        neu = Mandant.Current.Währung;
                    }

                    if (ht_cache != null && !ht_cache.ContainsKey(währungID))
                    {
                        ht_cache.Add(währungID, neu);
                    }

                    return neu;
                }
            }
        }

        public static Währung GetByTag(string kurzBez)
        {
            var dbConnFibu = DbConnection.Current;
            var like = dbConnFibu.Functions.Like_CI.ExpressionString;
            // Matches the short code or the full name case-insensitively through the database's
            // Like function with bound parameters, and takes the first ID returned. Returns null
            // if nothing matches.
            object o = dbConnFibu.getScalar($"SELECT {dbConnFibu.Functions.SQL_Cache.ExpressionString} WaehrungID FROM waehrung WHERE aKuerzel {like} ? OR aWaehrung {like} ?",
                new Parameter("aKuerzel", kurzBez),
                new Parameter("aWaehrung", kurzBez));

            if (o != null)
                return new Währung(User.Current, Convert.ToInt32(o));

            return null;
        }

        /// <summary>
        /// Lädt die Währung aus der Datenbank
        /// </summary>
        public static Währung LoadByKurzbez(string wkz, bool nullSafe)
        {
            // Requires an exact match on aKuerzel. With nullSafe set, an empty code or no match
            // returns the client currency; otherwise the result is null.
            if (!String.IsNullOrEmpty(wkz))
            {
                using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT WaehrungID FROM waehrung WHERE aKuerzel=?", new Parameter("aKuerzel", wkz)))
                {
                    if (rd.Read())
                        return new Währung(User.Current, rd.GetInt32(0));
                }
            }

            if (nullSafe)
                return Mandant.Current.Währung;
            else
                return null;
        }

        /// <summary>
        /// Berechnet den Kurs der Fremdwährung in Mandantenwährung
        /// </summary>
        public static decimal Mandantenwährungskursausgabe(string Kurzbez, decimal EuroKurs, decimal KursmandantenwährungEuro)
        {
            // There are three cases: a zero Euro rate gives 1, the code "EUR" gives 1 / EuroKurs,
            // and any other code gives EuroKurs / KursmandantenwährungEuro, for example 1.10 /
            // 0.90 ≈ 1.2222.
            decimal FremdwährungsKurs;

            if (EuroKurs == decimal.Zero)
            {
                FremdwährungsKurs = 1;
            }
            else if (Kurzbez == "EUR")
            {
                FremdwährungsKurs = 1 / EuroKurs;
            }
            else
            {
                FremdwährungsKurs = EuroKurs / KursmandantenwährungEuro;
            }

            return FremdwährungsKurs;
        }

        /// <summary>
        /// Gibt einen Wert in der Mandantwährung zurück
        /// </summary>
        public static decimal InMandantenWährungUmrechnen(Währung währung, decimal preis)
        {
            // Identity is checked by reference, not by ID, so a separately loaded object for the
            // client currency is divided by its own stored rate. For example, price 110 with rate
            // 1.1 gives 100 in client currency.
            if (!ReferenceEquals(währung, Mandant.Current.Währung))
            {
                return preis / währung.KursmandantenWährung;
            }
            else
            {
                return preis;
            }
        }

        /// <summary>
        /// Rechnet einen Betrag von der Quellwährung in die Zielwährung um
        /// </summary>
        /// <param name="Quelle">Ausgangswährung</param>
        /// <param name="Ziel">Zielwährung</param>
        /// <param name="Wert">Zu berechnen-der Betrag (in Ausgangswährung)</param>
        public static decimal QuellWährung_in_ZielWährung_umrechnen(Währung Quelle, Währung Ziel, Decimal Wert)
        {
            // Conversion goes through the client currency: divide by the source rate, then
            // multiply by the target rate. For example, 110 in a currency with rate 1.1 is 100
            // client units, which become 85 at a target rate of 0.85. Currencies are compared by
            // ID here.
            Währung Mandantwährung = Mandant.Current.Währung;

            //wenn Ausgangswährung gleich Zielwährung dann gebe Wert ungeändert zurück
            if (Quelle.ID == Ziel.ID)
                return Wert;

            //Wenn Ausgangswährung gleich Mandantwährung, dann Wert * Zielwährungskurs
            if (Quelle.ID == Mandantwährung.ID)
                return Wert * Ziel.KursmandantenWährung;

            //Schauen ob Ziel gleich Mandantenwährung
            if (Ziel.ID != Mandantwährung.ID)
            {
                return (Wert / Quelle.KursmandantenWährung) * Ziel.KursmandantenWährung;
            }
            else
            {
                return Wert / Quelle.KursmandantenWährung;
            }
        }

        #endregion Statische Methoden
    }
}
