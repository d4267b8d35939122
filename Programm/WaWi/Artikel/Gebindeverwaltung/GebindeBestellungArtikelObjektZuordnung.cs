/*
 * Holds one assignment row that links an ordered container object to an ordered article object
 * with a quantity, stored in table GebindeBestellungArtikelObjektZuordnung. An instance is either
 * created new through the public constructor or loaded through Load, which sets the ID and calls
 * Refresh. Save then inserts or updates depending on isNew, and Discard deletes a new row or
 * reloads a stored one. Static helpers sum the quantities booked on a container object and find
 * the assignments of a container object or an article object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Gebindeverwaltung
{
    public class GebindeBestellungArtikelObjektZuordnung : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Used only by Load. It sets the ID after the public constructor has marked the instance
        /// as new; Refresh then clears that flag.
        /// </summary>
        private GebindeBestellungArtikelObjektZuordnung(int ID, DbConnection DBConn) : this(DBConn)
        {
            this.ID = ID;
        }

        /// <summary>
        /// All IDs and Menge start at 0, and isNew makes the first Save insert.
        /// </summary>
        public GebindeBestellungArtikelObjektZuordnung(DbConnection DBConn)
        {
            isNew = true;
            dbConn = DBConn;
            ID = 0;
            BestellungGebindeObjektID = 0;
            BestellungArtikelObjektID = 0;
            Menge = 0;
        }

        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        /// <summary>
        /// The property setters do not change this flag; callers must call SetModified to raise it.
        /// </summary>
        public bool Modified
        {
            get
            {
                return isModified;
            }
        }

        public decimal Menge { get; set; }

        public int ID { get; set; }

        private readonly DbConnection dbConn;

        public int BestellungArtikelObjektID { get; set; }

        private bool isModified;

        private bool isNew;

        public int BestellungGebindeObjektID { get; set; }

        /// <summary>
        /// Deletes by ID inside a wrapped transaction. On failure it rolls back and throws an
        /// ApplicationException that carries the full text of the original exception.
        /// </summary>
        public void Delete()
        {
            using Transaction trans = Transaction.Wrap(dbConn);
            try
            {
                dbConn.DeleteRow("GebindeBestellungArtikelObjektZuordnung", "GebindeBestellungArtikelObjektZuordnungID = " + ID);
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw new ApplicationException(ex.ToString());
            }
        }

        /// <summary>
        /// For an unsaved instance this calls Delete with the current ID, which is still 0 unless
        /// it was set by hand. For a stored instance it reloads the values from the database.
        /// Either way the modified flag is cleared afterwards.
        /// </summary>
        public void Discard()
        {
            if (isNew)
            {
                Delete();
            }
            else
            {
                Refresh();
            }

            isModified = false;
        }

        /// <summary>
        /// The ID is not among the parameters; it only selects the row to update.
        /// </summary>
        private Parameter[] ParameterFestlegen()
        {
            return new Parameter[] 
                {
                new Parameter("BestellungGebindeObjektID", BestellungGebindeObjektID),
                new Parameter("BestellungArtikelObjektID", BestellungArtikelObjektID),
                new Parameter("fpMenge", Menge)
                };
        }

        /// <summary>
        /// A missing row raises an ApplicationException, and any exception is rethrown as an
        /// ApplicationException with only its message. On success both flags are cleared, so a
        /// loaded instance counts as stored.
        /// </summary>
        public void Refresh()
        {
            try
            {
                string selectStringSQL = @"SELECT * 
FROM GebindeBestellungArtikelObjektZuordnung 
WHERE GebindeBestellungArtikelObjektZuordnungID = ?;";

                using IDataReaderEx dr = dbConn.getResultReaderEx(selectStringSQL, new Parameter("GebindeBestellungArtikelObjektZuordnungID", ID));
                if (!dr.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Gebindezuordnung konnte nicht gefunden werden."));
                }

                ID = dr.GetInt32("GebindeBestellungArtikelObjektZuordnungID");
                BestellungGebindeObjektID = dr.GetInt32("BestellungGebindeObjektID");
                BestellungArtikelObjektID = dr.GetInt32("BestellungArtikelObjektID");
                Menge = dr.GetDecimal("fpMenge");

                isNew = false;
                isModified = false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Inserts when new and keeps the generated key in ID; otherwise updates the row with this
        /// ID. On failure the transaction is rolled back and the exception is thrown again.
        /// </summary>
        public void Save()
        {
            using Transaction trans = Transaction.Wrap(dbConn);
            try
            {
                Parameter[] parameter = ParameterFestlegen();
                if (isNew)
                {
                    ID = dbConn.InsertValues_ID("GebindeBestellungArtikelObjektZuordnung", parameter);
                }
                else
                {
                    dbConn.UpdateValues("GebindeBestellungArtikelObjektZuordnung", "GebindeBestellungArtikelObjektZuordnungID = " + ID, parameter);
                }

                isNew = false;
                isModified = false;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        public void SetModified()
        {
            isModified = true;
        }

        /// <summary>
        /// Sums fpMenge over all rows of the container object through the current connection; for
        /// example, rows of 2.5 and 4 give 6.5. With no rows the result is 0.
        /// </summary>
        public static decimal GetGebindeObjektBelegteMenge(int BestellunggebindeobjektID)
        {
            decimal ergebnismenge = 0;

            using IDataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT fpMenge FROM GebindeBestellungArtikelObjektZuordnung WHERE BestellungGebindeObjektID = " + BestellunggebindeobjektID.ToString());
            while (dr.Read())
            {
                decimal menge = dr.GetDecimal("fpMenge");
                ergebnismenge += menge;
            }
            return ergebnismenge;
        }

        //From BestellungGebindeObjektID get all zuordnungids
        public static List<GebindeBestellungArtikelObjektZuordnung> GetZugeordneteArtikelZuordnungen(int BestellunggebindeobjektID, DbConnection DBConn)
        {
            List<GebindeBestellungArtikelObjektZuordnung> ergebnisliste = new List<GebindeBestellungArtikelObjektZuordnung>();

            // The IDs are collected and the reader is disposed before loading, because each Load
            // runs its own query through the same connection.
            List<int> zuordnungIdListe = new List<int>();
            string selectStringSQL = @"SELECT GebindeBestellungArtikelObjektZuordnungID 
FROM GebindeBestellungArtikelObjektZuordnung 
WHERE BestellungGebindeObjektID = ?;";

            using (DataReaderEx dr = DBConn.getResultReaderEx(selectStringSQL, new Parameter("BestellungGebindeObjektID", BestellunggebindeobjektID)))
            {
                while (dr.Read())
                {
                    int zuordnungsid = dr.GetInt32("GebindeBestellungArtikelObjektZuordnungID");
                    zuordnungIdListe.Add(zuordnungsid);
                }
            }

            foreach (int zuordnungsid in zuordnungIdListe)
            {
                GebindeBestellungArtikelObjektZuordnung gbaoz = Load(zuordnungsid, DBConn);
                ergebnisliste.Add(gbaoz);
            }

            return ergebnisliste;
        }

        /// <summary>
        /// Returns only the first assignment found for the article object, or null when there is
        /// none.
        /// </summary>
        public static GebindeBestellungArtikelObjektZuordnung GetZugeordneteGebindeZuordnungen(int BestellungartikelobjektID, DbConnection DBConn)
        {
            string selectStringSQL = @"SELECT GebindeBestellungArtikelObjektZuordnungID 
FROM GebindeBestellungArtikelObjektZuordnung 
WHERE BestellungArtikelObjektID = ?;";

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(selectStringSQL,
                                                                             new Parameter("BestellungArtikelObjektID", BestellungartikelobjektID)))
            {
                while (dr.Read())
                {
                    int zuordnungsid = dr.GetInt32("GebindeBestellungArtikelObjektZuordnungID");
                    return Load(zuordnungsid, DBConn);
                }

                return null;
            }
        }

        /// <summary>
        /// Through Refresh, this throws an ApplicationException when the row does not exist.
        /// </summary>
        public static GebindeBestellungArtikelObjektZuordnung Load(int ID, DbConnection DBConn)
        {
            GebindeBestellungArtikelObjektZuordnung ergebnis = new GebindeBestellungArtikelObjektZuordnung(ID, DBConn);
            ergebnis.Refresh();

            return ergebnis;
        }
    }
}
