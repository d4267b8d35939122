/*
 * Models the credit cards that belong to one card group. Kreditkarten loads every Kreditkarte row
 * with its group ID into a ZephirDataTable. Kreditkarte reads and writes the columns of one of
 * those rows and reports the validity dates as whole months. Edits stay in memory until
 * Kreditkarten.Save creates the group row if needed, stamps the group ID on all rows and flushes
 * the table inside a connection-level transaction. Enumerating the group creates a fresh
 * Kreditkarte over each row.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary.Misc;
using WindowsControlLibrary;
using DatabaseLibrary;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.BankenControls.KreditkartenControls
{
    public class Kreditkarte
    {
        [ZephirNonSerialisable]
        public DbConnection dbConn;

        [ZephirNonSerialisable]
        public WindowsControlLibrary.Benutzerverwaltung.User user;
        private Kreditkarten kreditkarten;
        private ZephirDataRow dataRow;

        private bool isnew = false;
        private bool deleted = false;
        private bool modified = false;


        /// <summary>
        /// Adds a new row to the group's table and fills it with defaults. Both validity dates
        /// start at the value returned by dbConn.GetDateTime(false), and the card is marked new and
        /// modified.
        /// </summary>
        public Kreditkarte(Kreditkarten Kreditkarten)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = user.Datenbankverbindung;

            kreditkarten = Kreditkarten;
            dataRow = kreditkarten.DataTable.AddDataRow();
            dataRow["kreditkartenID"] = kreditkarten.KreditkartenID;
            // The freshly added row is already counted, so only the first card of the group
            // becomes the standard card.
            Standard = kreditkarten.DataTable.RowCount == 1;
            GültigVon = dbConn.GetDateTime(false);
            GültigBis = dbConn.GetDateTime(false);
            InhaberVName = ""; InhaberName = "";
            KredfirmID = 0;
            Kartennummer = ""; CVV2 = "";

            modified = true; isnew = true;
        }
        /// <summary>
        /// Scans the whole table without stopping early, so if several rows carried the same KredID
        /// the last one would win.
        /// </summary>
        public Kreditkarte(Kreditkarten Kreditkarten, int KreditkarteID)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = DbConnection.Current;

            isnew = false;  kreditkarten = Kreditkarten;

            foreach (ZephirDataRow row in kreditkarten.DataTable)
            {
                if (row.GetInt32("kredID") == KreditkarteID)
                {
                    dataRow = row;
                }
            }

            if (dataRow == null || kreditkarten == null)
                throw new ApplicationException(Translate("Die Kreditkarte wurde nicht gefunden!"));
        }
        /// <summary>
        /// Used by the enumerator. It wraps an existing row, leaves the flags at false and does not
        /// set user or dbConn.
        /// </summary>
        public Kreditkarte(Kreditkarten Kreditkarten, ZephirDataRow DataRow)
        {
            kreditkarten = Kreditkarten;
            dataRow = DataRow;
        }

        /// <summary>
        /// Returns the last day of the stored month, whatever day was saved: a stored 14th of March
        /// becomes the 1st of March, then the 1st of April, then the 31st of March.
        /// </summary>
        public DateTime GültigBis
        {
            get
            {
                DateTime dt = dataRow.GetDateTime("dateGueltigBis");
                DateTime myDt = new DateTime(dt.Year, dt.Month, 1);
                myDt = myDt.AddMonths(1);
                return myDt.AddDays(-1);
            }
            set { dataRow["dateGueltigBis"] = value; }
        }

        /// <summary>
        /// Moves any later day back to the first of the month. A value already on the 1st is
        /// returned exactly as stored.
        /// </summary>
        public DateTime GültigVon
        {
            get
            {
                DateTime dt = dataRow.GetDateTime("dateGueltigVon");
                if (dt.Day > 1)
                    return new DateTime(dt.Year, dt.Month, 1);
                return dt;
            }
            set { dataRow["dateGueltigVon"] = value; }
        }

        public Kreditkarten Kreditkarten
        {
            get { return kreditkarten; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public bool IsNew
        {
            get { return isnew; }
        }

        public bool Modified
        {
            get { return modified; }
            set
            {
                modified = value;
            }
        }
        public bool Standard
        {
            get { return dataRow.GetBoolean("bStandard"); }
            set
            {
                dataRow["bStandard"] = value;
            }

        }
        public int KredfirmID
        {
            get { return dataRow.GetInt32("KredfirmID"); }
            set
            {
                dataRow["KredfirmID"] = value;
            }
        }
        public int KreditkarteID
        {
            get { return dataRow.GetInt32("KredID"); }
        }

        public string CVV2
        {
            get { return dataRow.GetString("CVV2"); }
            set
            {
                dataRow["CVV2"] = value;
            }
        }
        public string InhaberName
        {
            get { return dataRow.GetString("aInhaberName"); }
            set
            {
                dataRow["aInhaberName"] = value;
            }
        }
        public string InhaberVName
        {
            get { return dataRow.GetString("aInhaberVName"); }
            set
            {
                dataRow["aInhaberVName"] = value;
            }
        }

        /// <summary>
        /// Looks up the card company's name in the database on every access and returns an empty
        /// string when no name comes back.
        /// </summary>
        public string Kartenname
        {
            get
            {
                string name = DbConnection.Current.gettext("select aKredName from kreditkartenfirma where KredFirmID=" + KredfirmID);
                return (name ?? "");
            }

            
        }

        public string Kartennummer
        {
            get { return dataRow.GetString("aNummer"); }
            set
            {
                dataRow["aNummer"] = value;
            }
        }

        

        /// <summary>
        /// Deletes the row and updates its table at once, without waiting for Kreditkarten.Save.
        /// </summary>
        public void Delete()
        {
            dataRow.Delete();
            dataRow.Table.Update();

            deleted = true;
        }
        /// <summary>
        /// Only a new card is removed. An existing card keeps its edited column values, and only
        /// the modified flag is cleared.
        /// </summary>
        public void Reject()
        {
            if(isnew)
                Delete();
            modified = false;
        }

        public void ResetStandard()
        {
            /* Muss auch bei nicht existenter KreditkartenID ausgeführt werden, da auch der
              Fall auftreten kann, dass alle Kreditkarten für einen Kunden gelöscht wurden */

            DbConnection.Current.nonquery("UPDATE Kreditkarte SET  bStandard=0  WHERE KredID<>" + this.KreditkarteID + " AND KreditkartenID=" + this.Kreditkarten.KreditkartenID);
        }
    }

    /// <summary>
    /// Unlike Bankverbindungen, the group has no columns of its own, and all database work uses
    /// DbConnection.Current.
    /// </summary>
    public class Kreditkarten
    {
        private ZephirDataTable table;
        private int kreditkartenID;


        [ZephirNonSerialisable]
        private DbConnection dbConn { get { return DbConnection.Current; } }

        public Kreditkarten(int KreditkartenID)
        {
            
            kreditkartenID = KreditkartenID;
            table = new ZephirDataTable(dbConn, "Kreditkarte", "select * from Kreditkarte where kreditkartenID=" + this.kreditkartenID, null, new string[] { "KredID" });
        }

        /// <summary>
        /// Returns only a card flagged Standard and, unlike the bank-account group, falls back to
        /// nothing: without a flagged card the result is null.
        /// </summary>
        public Kreditkarte DefaultKreditkarte
        {
            get
            {
                // Alle Kreditkarten nach der Standardkreditkarte durchsehen
                foreach (Kreditkarte kreditkarte in this)
                {
                    if (kreditkarte.Standard)
                        return kreditkarte;
                }
                return null;

            }
            
        }

        #region IDatenbankZeile Member
        internal ZephirDataTable DataTable { get { return this.table; } }


        public int KreditkartenID
        {
            get { return this.kreditkartenID; }

        }


        /// <summary>
        /// Removes the card rows and the group row directly in the database, without calling Save.
        /// </summary>
        public void Delete()
        {
            this.dbConn.DeleteMultipleRows("Kreditkarte", "KreditkartenID=" + KreditkartenID);
            this.dbConn.DeleteRow("Kreditkarten", "KreditkartenID=" + KreditkartenID);
        }
        #endregion


        public IEnumerator GetEnumerator()
        {
            return new KreditkartenEnumerator(this);
        }
        /// <summary>
        /// The transaction is opened, committed and rolled back on the connection itself, so every
        /// step in between runs on that connection.
        /// </summary>
        public void Save()
        {

            try
            {

                dbConn.BeginTransaction();
                // A group with rows but no valid ID gets a new Kreditkarten row, and its generated
                // ID replaces the old one.
                if (table.RowCount > 0 && !DatabaseLibrary.Base.DatensatzToolkit.IsValidID(KreditkartenID))
                {
                    kreditkartenID = dbConn.InsertValues_ID("Kreditkarten");
                }
                // A group without rows ends up with ID -1.
                if (table.RowCount == 0)
                {
                    kreditkartenID = -1;
                }
                // Every row gets the current group ID, which also links cards added before the
                // group row existed.
                foreach (ZephirDataRow row in table)
                    row["KreditkartenID"] = KreditkartenID;

                table.Update();
                dbConn.Commit();

            }
            catch (Exception)
            {
                dbConn.Rollback();
                throw;
            }

        }

    }
    /// <summary>
    /// Wraps the table's row enumerator, and Current creates a new Kreditkarte over the current row
    /// on every access.
    /// </summary>
    class KreditkartenEnumerator : IEnumerator
    {
        Kreditkarten kreditkarten;
        ZDT_Enumerator enumerator;
        public KreditkartenEnumerator(Kreditkarten Kreditkarten)
        {
            enumerator = new ZDT_Enumerator(Kreditkarten.DataTable);
            this.kreditkarten = Kreditkarten;
            Reset();
        }
        #region IEnumerator Member

        public object Current
        {
            get
            {
                return new Kreditkarte(this.kreditkarten, (ZephirDataRow)enumerator.Current);
            }
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        #endregion
    }
}
