/*
 * Stores extra abbreviations for a unit in the table ppseinheitzusatzeichen. Each row holds a unit
 * ID and a JSON text of symbols keyed by language code. A record is either created empty for the
 * current user's language or loaded by ID through Laden. It is edited through Einheitenzeichen or
 * the unit properties, and Save writes it back, inserting or updating depending on the new flag.
 * The static methods load all abbreviations of a unit and look up a unit by a symbol, first among
 * the units' own symbols and then among these extra abbreviations.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System.Collections.Generic;
using System.Linq;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Einheiten
{
    public class EinheitenZusatzKürzel : IDatensatz, IDatenbankZeile
    {
        #region Membervariablen
        private ZJson jsonEz;
        private Einheit einheit;
        /// <summary>
        /// Taken from the current user when the object is built; Save and Delete run on this
        /// connection, while Laden and the static loader query through DbConnection.Current.
        /// </summary>
        private DbConnection dbConn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;
        /// <summary>
        /// Set only by the parameterless constructor; it decides between insert and update in Save
        /// and is cleared after a successful commit.
        /// </summary>
        private bool isnew;
        private bool modified;

        private int id;
        private int einheitID;
        #endregion Membervariablen

        #region Konstruktoren
        public EinheitenZusatzKürzel()
        {
            IsoCode iso = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;
            jsonEz = new ZJson(iso);
            isnew = true; // da zusatzzeichen nach Projektstart neu angelegt werden, geht hier noch. Wenn Sie beim Start angelegt werden muss der wert false sein
        }

        /// <summary>
        /// Loads an existing row; isnew keeps its default false, so a later Save updates the row
        /// with this ID instead of inserting.
        /// </summary>
        public EinheitenZusatzKürzel(int ID)
        {
            id = ID;
            Laden();
        }
        #endregion Konstruktoren

        #region Properties
        public Einheit Einheit
        {
            get
            {
                // The unit is loaded on first access and then cached; an invalid ID leaves the
                // result null.
                if(einheit == null && DatensatzToolkit.IsValidID(einheitID))
                {
                    einheit = EinheitenTabelle.LadeEinheitDurchID(einheitID);
                }
                return einheit;
            }

            set
            {
                einheit = value;
                // Keeps the stored ID in step with the object, so Save writes the right foreign
                // key; null maps to 0.
                einheitID = einheit == null ? 0 : einheit.ID;
            }
        }

        public List<string> Einheitenzeichen_Liste => jsonEz.Values;

        public bool IsNew => isnew;
        public bool Modified => modified;

        public int EinheitenID
        {
            get => einheitID;
            set
            {
                einheitID = value;
                // Unlike the Einheit getter, this loads the unit at once, and an invalid ID clears
                // the cached object so both stay consistent.
                if(DatensatzToolkit.IsValidID(einheitID))
                {
                    einheit = EinheitenTabelle.LadeEinheitDurchID(einheitID);
                }
                else
                {
                    einheit = null;
                }
                
            }
        }

        public int ID
        {
            get => id;
            set => id = value;
        }

        public string Einheitenzeichen
        {
            get
            {
                // Returns an empty string when there is no JSON holder, for example after Laden
                // found no row for the ID.
                string s = "";
                if(jsonEz != null)
                {
                    // Reads and writes only the entry for the current user's language code.
                    s = jsonEz.GetString(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode);
                }
                return s;
            }
            set
            {
                if(jsonEz != null)
                {
                    jsonEz.SetString(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, value);
                }
            }
        }
        #endregion Properties

        #region Methoden

        public void Delete()
        {
            dbConn.DeleteRow("ppseinheitzusatzeichen", "ID=" + id.ToString());
        }

        public void Discard()
        {
            // es wird hier nichts zurückgesetzt, weil das garnicht sinnvoll gemacht werden kann.
            modified = false;
        }

        public void Laden()
        {
            IsoCode iso = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;

            using (IDataReaderEx dre = DbConnection.Current.getResultReaderEx("SELECT * FROM ppseinheitzusatzeichen WHERE ID =" + ID.ToString()))
            {
                // If several rows came back, the last one would win; if none come back, einheitID
                // and jsonEz keep their previous values (0 and null for a record built by ID).
                while(dre.Read())
                {
                    einheitID = dre.GetInt32("EinheitID");
                    string json= dre.GetString("aEinheitenzeichen");
                    // Wraps the stored JSON text together with the current user's language code.
                    jsonEz = new ZJson(iso, json);
                }
            }
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();

                // Insert and update write the same two columns; on insert, the new row ID comes
                // back from InsertValues_ID.
                ParameterArray parArray = new ParameterArray
                {
                    new Parameter("aEinheitenzeichen", jsonEz.JSON),
                    new Parameter("EinheitID", einheitID)
                };

                if(isnew)
                {
                    id = dbConn.InsertValues_ID("ppseinheitzusatzeichen", (Parameter[])parArray);
                }
                else
                {
                    dbConn.UpdateValues("ppseinheitzusatzeichen", "ID=" + id.ToString(), (Parameter[])parArray);
                }

                dbConn.Commit();
                // The flags are reset only after the commit, so a failed save leaves the record
                // still marked new or modified.
                isnew = false;
                modified = false;
            }
            catch(System.Exception ex)
            {
                // Undoes the partial write; the caller gets an ApplicationException that carries
                // only the original message.
                dbConn.Rollback();
                throw new System.ApplicationException(ex.Message);
            }
        }

        public void SetModified()
        {
            modified = true;
        }
        #endregion Methoden

        #region statische Methoden
        public static List<EinheitenZusatzKürzel> LadeEinheitenZusatzKürzel(int EinheitID)
        {
            var einzkList = new List<EinheitenZusatzKürzel>();
            // Reads only the IDs; each constructor call then runs its own query to fill its
            // record.
            using(IDataReaderEx dre = DbConnection.Current.getResultReaderEx("SELECT ID FROM ppseinheitzusatzeichen WHERE EinheitID =" + EinheitID.ToString()))
            {
                while(dre.Read())
                {
                    EinheitenZusatzKürzel einzk = new EinheitenZusatzKürzel(dre.GetInt32("ID"));
                    einzkList.Add(einzk);
                }
            }
            return einzkList;
        }

        public static Einheit SucheEinheitVonAbkürzung(string Abkürzung, bool Gaeb)
        {
            var einheitlist = EinheitenTabelle.LadeAlleEinheiten();
            // With Gaeb, the first stored symbol of a unit is compared case-insensitively,
            // whatever its language. Otherwise, the symbol in the current language is compared
            // after lowercasing both sides. For example, "M2" matches a unit whose first entry is
            // "m2".
            var elgefunden = Gaeb ? einheitlist.Where(einheit => einheit.Einheitenzeichen_Liste.Any()
                                                                 && string.Equals(einheit.Einheitenzeichen_Liste[0],
                                                                                  Abkürzung,
                                                                                  System.StringComparison.OrdinalIgnoreCase))
                                  : einheitlist.Where(einheit => einheit.Einheitenzeichen.ToLower() == Abkürzung.ToLower());

            if(elgefunden == null || !elgefunden.Any())
            {
                // The extra abbreviations of every unit are searched only when no unit's own
                // symbol matched, using the same two comparison modes.
                elgefunden = Gaeb ? einheitlist.Where(einheit => einheit.EinheitenZusatzKürzels.Any(ez => ez.Einheitenzeichen_Liste.Any()
                                                                                                       && string.Equals(ez.Einheitenzeichen_Liste[0],
                                                                                                                        Abkürzung,
                                                                                                                        System.StringComparison.OrdinalIgnoreCase)))
                                    : einheitlist.Where(einheit => einheit.EinheitenZusatzKürzels.Any(ez => ez.Einheitenzeichen.ToLower() == Abkürzung.ToLower()));
            }

            // The Where query runs lazily here: with several matches, the first unit in load order
            // is returned, and with none, null.
            return elgefunden.FirstOrDefault();
        }

        public static bool Validierung(string Einheitenzeichen, out Einheit Einheit)
        {
            Einheit = SucheEinheitVonAbkürzung(Einheitenzeichen, false);
            // Returns true when no unit was found for the symbol, in which case Einheit is null.
            return (Einheit == null);
        }
        #endregion statische Methoden
    }
}
