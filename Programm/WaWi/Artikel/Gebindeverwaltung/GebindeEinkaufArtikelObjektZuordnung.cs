/*
 * Maps one row of table GebindeEinkaufArtikelObjektZuordnung, which links a purchase package
 * object to a purchase article object with a quantity. New instances start with isNew set and zero
 * values; Save inserts them and takes back the generated ID. Load builds an instance for a known
 * ID and fills it through Refresh. GetZugeordneteArtikelZuordnungen first collects every ID for
 * one package object and then loads each row separately. The Modified flag is raised only by
 * SetModified and cleared by Save, Refresh and Discard; the property setters leave it alone.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Globalization;
using Wg = WaWi.Artikel.Gebindeverwaltung;

namespace WaWi.Artikel.Gebindeverwaltung
{
    public class GebindeEinkaufArtikelObjektZuordnung : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Connection used by Delete, Refresh and Save; the public constructor takes
        /// DbConnection.Current, while Load passes in its own.
        /// </summary>
        private DbConnection dbConn;
        private bool isModified;
        private bool isNew;

        /// <summary>
        /// Starts a record that Save will insert; the ambient connection is captured here, at
        /// construction time.
        /// </summary>
        public GebindeEinkaufArtikelObjektZuordnung()
        {
            isNew = true;
            ID = 0;
            EinkaufGebindeObjektID = 0;
            EinkaufArtikelObjektID = 0;
            Menge = decimal.Zero;
            dbConn = DbConnection.Current;
        }

        /// <summary>
        /// Used only by Load. It leaves isNew false and the data fields at their defaults until
        /// Refresh replaces them from the row with this ID.
        /// </summary>
        private GebindeEinkaufArtikelObjektZuordnung(int ID, DbConnection DBConnection)
        {
            this.ID = ID;
            dbConn = DBConnection;
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Modified
        {
            get { return isModified; }
        }

        public decimal Menge { get; set; }

        public int EinkaufArtikelObjektID { get; set; }

        public int EinkaufGebindeObjektID { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// Removes the row whose key equals ID. On failure the transaction is rolled back, and the
        /// full exception text, including the stack trace, becomes the message of a new
        /// ApplicationException.
        /// </summary>
        public void Delete()
        {
            using (Transaction transaction = Transaction.Wrap(dbConn))
            {
                try
                {
                    dbConn.DeleteRow("GebindeEinkaufArtikelObjektZuordnung", "GebindeEinkaufArtikelObjektZuordnungID = " + ID.ToString());
                }
                catch (Exception e)
                {
                    transaction.Rollback();
                    throw new ApplicationException(e.ToString());
                }
            }
        }

        /// <summary>
        /// A new record is deleted by its current ID, and a stored one is reloaded from the
        /// database. The flag is cleared only afterwards, so it stays set if Delete or Refresh
        /// throws.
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
        /// Holds the column values shared by insert and update; the key column is left out because
        /// Save addresses the row by ID separately.
        /// </summary>
        private Parameter[] ParameterFestlegen()
        {
            Parameter[] parameter =
            {
                new Parameter("EinkaufGebindeObjektID", EinkaufGebindeObjektID),
                new Parameter("EinkaufArtikelObjektID", EinkaufArtikelObjektID),
                new Parameter("fpMenge", Menge)
            };
            return parameter;
        }

        /// <summary>
        /// Reloads every column for the current ID with a parameterized query. A missing row raises
        /// a translated error; that error and any other failure are rethrown as an
        /// ApplicationException carrying only the original message. Success marks the object as
        /// stored and unmodified.
        /// </summary>
        public void Refresh()
        {   
            string query =
@"SELECT * 
FROM GebindeEinkaufArtikelObjektZuordnung 
WHERE GebindeEinkaufArtikelObjektZuordnungID = ?;";
            try
            {
                using (DataReaderEx reader = dbConn.getResultReaderEx(query, new Parameter[] {new Parameter("GebindeEinkaufArtikelObjektZuordnungID", ID)}))
                {
                    if (reader.Read() == false)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Die Gebindezuordnung konnte nicht gefunden werden.", Array.Empty<object>()));
                    }
                    ID = reader.GetInt32("GebindeEinkaufArtikelObjektZuordnungID");
                    EinkaufGebindeObjektID = reader.GetInt32("EinkaufGebindeObjektID");
                    EinkaufArtikelObjektID = reader.GetInt32("EinkaufArtikelObjektID");
                    Menge = reader.GetDecimal("fpMenge");
                    isNew = false;
                    isModified = false;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        public void Save()
        {
            using (Transaction transaction = Transaction.Wrap(dbConn))
            {
                try
                {
                    var parameter = ParameterFestlegen();
                    if (isNew)
                    {
                        // InsertValues_ID returns the key the database assigned, which later
                        // updates, deletes and reloads rely on.
                        ID = dbConn.InsertValues_ID("GebindeEinkaufArtikelObjektZuordnung", parameter);
                    }
                    else
                    {
                        dbConn.UpdateValues("GebindeEinkaufArtikelObjektZuordnung", "GebindeEinkaufArtikelObjektZuordnungID = " + ID.ToString(), parameter);
                    }
                    // Reached only when the insert or update did not throw; otherwise the
                    // transaction is rolled back and the original exception is rethrown unchanged.
                    isNew = false;
                    isModified = false;
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        public void SetModified()
        {
            isModified = true;
        }

        /// <summary>
        /// Works in two passes, so the ID reader is closed before any Load call opens its own
        /// reader through Refresh. The ID query runs on DbConnection.Current, while each row is
        /// loaded through DbConn. An unknown package ID yields an empty list.
        /// </summary>
        public static List<GebindeEinkaufArtikelObjektZuordnung> GetZugeordneteArtikelZuordnungen(int EinkaufgebindeobjektID, DbConnection DbConn)
        {
            var gebindeEinkaufArtikelZuordnungen = new List<GebindeEinkaufArtikelObjektZuordnung>();
            var gebindeEinkaufArtikelZuordnungsnummern = new List<int>();
            string query =
@"SELECT GebindeEinkaufArtikelObjektZuordnungID
FROM GebindeEinkaufArtikelObjektZuordnung
WHERE EinkaufGebindeObjektID = ?;";
            using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(query, new Parameter[] { new Parameter("EinkaufGebindeObjektID", EinkaufgebindeobjektID) }))
            {
                while (reader.Read())
                {
                    int gebindeEinkaufArtikelZuordnungNummer = reader.GetInt32("GebindeEinkaufArtikelObjektZuordnungID");
                    gebindeEinkaufArtikelZuordnungsnummern.Add(gebindeEinkaufArtikelZuordnungNummer);
                }
            }
            foreach (int i in gebindeEinkaufArtikelZuordnungsnummern)
            {
                var artikelZuordnung = Load(i, DbConn);
                gebindeEinkaufArtikelZuordnungen.Add(artikelZuordnung);
            }
            return gebindeEinkaufArtikelZuordnungen;
        }
        
        /// <summary>
        /// A missing ID makes Refresh throw, so a returned instance always holds database values.
        /// </summary>
        public static GebindeEinkaufArtikelObjektZuordnung Load(int ID, DbConnection DBConn)
        {
            var artikelZuordnung = new GebindeEinkaufArtikelObjektZuordnung(ID, DBConn);
            artikelZuordnung.Refresh();
            return artikelZuordnung;
        }
    }
}
