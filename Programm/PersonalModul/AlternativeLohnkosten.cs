/*
 * Loads, copies and saves an employee's alternative wage-cost rows held in the
 * alternativeLohnkosten table. GetAlternativeLohnkosten builds the typed table for one employee,
 * and CopyAlternativeLohnkosten uses it to clone the rows of the employee with ID 1 onto another
 * employee and store them immediately. Instances wrap an already loaded table and write it back in
 * a transaction on the current user's connection.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace PersonalModul
{
    public class AlternativeLohnkosten
    {
        DatabaseLibrary.ZephirDataTable lohnkostenTabelle = null;
        User user;
        DbConnection dbConn;
        /// <summary>
        /// Leaves lohnkostenTabelle null, so Save on such an instance has no table to update.
        /// </summary>
        public AlternativeLohnkosten()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
        }

        public AlternativeLohnkosten(DatabaseLibrary.ZephirDataTable LohnkostenTabelle)
        {
            lohnkostenTabelle = LohnkostenTabelle;
            user = User.Current;
            dbConn = user.Datenbankverbindung;
        }

        public DatabaseLibrary.ZephirDataTable LohnkostenTabelle
        {
            get
            {
                return lohnkostenTabelle;
            }
        }
        /// <summary>
        /// Speichert die Lohnkostentabelle in der Datenbank
        /// </summary>
        public void Save()
        {
            try
            {
                // The transaction groups all row changes of one Update call; a duplicate key rolls
                // back the whole batch.
                dbConn.BeginTransaction_OBSOLETE();
                lohnkostenTabelle.Update(true);
                dbConn.Commit_OBSOLETE();
            }
            catch (DatabaseLibrary.ZephirDuplicateEntryException e)
            {
                dbConn.Rollback_OBSOLETE();
                // Only the duplicate-entry case is caught; it is rethrown as an
                // ApplicationException carrying the original message, and other exceptions pass
                // through unchanged.
                throw new ApplicationException(e.Message);
            }
        }
        public static DatabaseLibrary.ZephirDataTable CopyAlternativeLohnkosten(Mitarbeiter Mitarbeiter)
        {
            // The template rows are those stored for the employee with ID 1.
            DatabaseLibrary.ZephirDataTable ctTable = GetAlternativeLohnkosten(new Mitarbeiter(1, false, true));
            // Every template row becomes a new row with its own aLohnkostenID; the template rows
            // themselves stay with their employee.
            foreach (DatabaseLibrary.ZephirDataRow dr in ctTable)
            {
                ctTable.Reset_IsNew(dr.Cursor);
                // Setting the key to 0 together with Reset_IsNew marks the row for insertion, so
                // Update creates a new record instead of changing the template row.
                dr["aLohnkostenID"] = 0;
                dr["PersID"] = Mitarbeiter.ID;
                dr["fpLohnkosten"] = dr.GetDecimal("fpLohnkosten");
                dr["fpVKFaktor"] = dr.GetDecimal("fpVKFaktor");
                dr["fpVKPreis"] = dr.GetDecimal("fpVKPreis");
                dr["eTyp"] = dr.GetDecimal("eTyp");
                dr["aBezeichnung"] = dr.GetString("aBezeichnung");
            }
            // Persists all copied rows at once, so the returned table already reflects the stored
            // copies.
            ctTable.Update();
            return ctTable;
        }
        public static DatabaseLibrary.ZephirDataTable GetAlternativeLohnkosten(Mitarbeiter Personal)
        {
            DatabaseLibrary.ColumnDescriptor[] colDescriptors = new DatabaseLibrary.ColumnDescriptor[8];
            colDescriptors[0] = new DatabaseLibrary.ColumnDescriptor("aLohnkostenID", "int");
            colDescriptors[1] = new DatabaseLibrary.ColumnDescriptor("fpLohnkosten", "decimal");
            colDescriptors[2] = new DatabaseLibrary.ColumnDescriptor("fpVKFaktor", "decimal");
            colDescriptors[3] = new DatabaseLibrary.ColumnDescriptor("fpVKPreis", "decimal");
            colDescriptors[4] = new DatabaseLibrary.ColumnDescriptor("Typ", "int");
            colDescriptors[5] = new DatabaseLibrary.ColumnDescriptor("PersID", "int");
            colDescriptors[6] = new DatabaseLibrary.ColumnDescriptor("aBezeichnung", "string");
            colDescriptors[7] = new DatabaseLibrary.ColumnDescriptor("ArbeitskraftID", "int");

            if (Personal != null)
            {
                // The query keeps only rows whose PersID equals the employee's ID, for example
                // "where PersID=42" for ID 42.
                string query = "select * from alternativeLohnkosten where PersID=" + Personal.ID.ToString();
                DatabaseLibrary.ZephirDataTable dt = new DatabaseLibrary.ZephirDataTable(DatabaseLibrary.DbConnection.Current, "alternativeLohnkosten", query, colDescriptors, "ALohnkostenID");

                return dt;
            }
            else
            {
                // Callers get null, not an empty table, when no employee is given.
                return null;
            }
        }
    }
}
