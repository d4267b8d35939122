/*
 * Models a set of bank accounts that belong to one owner. Each account is a row of the
 * bankverbindung table, and the group is a row of bankverbindungen. Bankverbindungen loads every
 * account row that carries its group ID into one ZephirDataTable. Bankverbindung reads and writes
 * the columns of a single row in that table, so changes stay in memory until Bankverbindungen.Save
 * writes the group row, stamps the group ID on every account row and flushes the table in one
 * transaction. Enumerating the group creates a fresh Bankverbindung over each row, and KontoTyp
 * supplies the account kinds stored in eKontotyp.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary.Misc;
using System.Diagnostics;
using CallaTia.Basis;
using DatabaseLibrary;
using static WindowsControlLibrary.Globalization.Sprachtools;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BankenControls.KontenControls
{
    /// <summary>
    /// Each property reads or writes the underlying row directly, so several Bankverbindung objects
    /// built over the same row see each other's changes, while the deleted, isnew and modified
    /// flags belong to each object.
    /// </summary>
    public class Bankverbindung
    {

        private Bankverbindungen bankverbindungen;
        private ZephirDataRow dataRow;

        private bool deleted = false;
        private bool isnew = false;
        private bool modified = false;

        /// <summary>
        /// Adds a new row to the group's table and fills it with empty defaults. Nothing reaches
        /// the database until the group is saved.
        /// </summary>
        public Bankverbindung(Bankverbindungen Bankverbindungen)
        {
            bankverbindungen = Bankverbindungen;
            dataRow = bankverbindungen.DataTable.AddDataRow();
            // The group ID copied here may still be invalid for a new group; Save stamps the final
            // ID onto every row.
            dataRow["BankverbindungenID"] = bankverbindungen.BankverbindungenID;
            Kontonummer = "";
            IBAN = "";
            SWIFT = "";
            Bemerkung = "";
            Kontotyp = (int)KontoTyp.Giro;
            // The new row is already counted, so it becomes the standard account only when it is
            // the first row in the table.
            Standard = (bankverbindungen.DataTable.RowCount == 1);
            IBANverifiziertOP = false;   
            IBANgeprueft = true;

            isnew = true;
        }

        /// <summary>
        /// Loads the whole group that contains this account, then picks this account's row out of
        /// that group's table.
        /// </summary>
        public Bankverbindung(int BankverbindungID)
        {
            bankverbindungen = new Bankverbindungen(BankverbindungID);

            foreach (ZephirDataRow row in bankverbindungen.DataTable)
            {
                if (row.GetInt32("BankverbindungID") == BankverbindungID)
                {
                    dataRow = row;
                    break;
                }
            }

            // The Bankverbindungen constructor never returns null, so in practice only a missing
            // row triggers the exception.
            if (dataRow == null || bankverbindungen == null)
                throw new ApplicationException(Translate("Die Bankverbindung wurde nicht gefunden!"));
        }


        /// <summary>
        /// Used by the enumerator: it wraps an existing row and leaves isnew and modified at false.
        /// </summary>
        public Bankverbindung(Bankverbindungen Bankverbindungen, ZephirDataRow DataRow)
        {
            bankverbindungen = Bankverbindungen;
            dataRow = DataRow;
        }

        public Bankverbindungen Bankverbindungen
        {
            get { return bankverbindungen; }
        }

        /// <summary>
        /// The getter builds a new Bank from BankID on every access and returns null when the
        /// column is null or DBNull.
        /// </summary>
        public Bank Bank
        {
            get
            {
                if (dataRow["BankID"] != null && !(dataRow["BankID"] is DBNull))
                {
                    return new Bank(dataRow.GetInt32("BankID"));
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    dataRow["BankID"] = null;
                    return;
                }
                dataRow["BankID"] = value.ID;
            }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public bool IBANgeprueft
        {
            get { return dataRow.GetBoolean("bIBANgeprueft"); }
            set { dataRow["bIBANgeprueft"] = value; }
        }
        public bool IBANverifiziertOP
        {
            get { return dataRow.GetBoolean("bIBANverifiziertOP"); }
            set { dataRow["bIBANverifiziertOP"] = value; }
        }

        public bool IsNew
        {
            get { return isnew; }
            set { isnew = value; }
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
        public int BankverbindungID
        {
            get { return dataRow.GetInt32("BankverbindungID"); }

        }
        /// <summary>
        /// The column is read as a 16-bit value and widened, so only values that fit in Int16
        /// round-trip; KontoTyp uses 1 and 2.
        /// </summary>
        public int Kontotyp
        {
            get { return dataRow.GetInt16("eKontotyp"); }
            set
            {
                dataRow["eKontotyp"] = value;
            }
        }
        public string Bemerkung
        {
            get { return dataRow.GetString("aBemerkung"); }
            set
            {
                dataRow["aBemerkung"] = value;
            }
        }
        /// <summary>
        /// New values are stored encrypted in blobIBAN, while rows that only have a plain aIBAN
        /// value are still readable.
        /// </summary>
        public string IBAN
        {
            get
            {
                // An empty or missing blob, or a failed decryption, falls through to the plain
                // aIBAN column.
                byte[] ibanByte = dataRow.GetArray("blobIBAN");
                if (ibanByte != null && ibanByte.Length > 0)
                {
                    try
                    {
                        return CallaTia.Basis.PublicCryptoClass.DecryptString(ibanByte);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message, "Decrypting IBAN");  // nur ein Versuch
                    }
                }

                return dataRow.GetString("aIBAN");  // noch nicht verschlüsselte IBAN übergeben (Kompatibilität abwärts)
            }
            set
            {
                // An empty or null value clears both columns, so the getter then returns the empty
                // aIBAN.
                if (string.IsNullOrEmpty(value))
                {
                    dataRow["aIBAN"] = "";
                    dataRow["blobIBAN"] = null;
                }
                else
                {
                    try
                    {
                        // The plain column is blanked first, and the catch block refills it only
                        // when encryption throws.
                        dataRow["aIBAN"] = "";  // egal
                        dataRow["blobIBAN"] = CallaTia.Basis.PublicCryptoClass.EncryptString(value);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message, "Encrypting IBAN");  // nur ein Versuch
                        dataRow["aIBAN"] = value;
                    }
                }
            }
        }
        public string Kontonummer
        {
            get { return dataRow.GetString("aKontonummer"); }
            set
            {
                dataRow["aKontonummer"] = value;
            }
        }
        public string SWIFT
        {
            get { return dataRow.GetString("aSWIFT"); }
            set
            {
                dataRow["aSWIFT"] = value;
            }
        }

        /// <summary>
        /// Deletes the row and immediately updates its table, unlike property edits, which wait for
        /// Bankverbindungen.Save.
        /// </summary>
        public void Delete()
        {
            dataRow.Delete();
            dataRow.Table.Update();

            deleted = true;
        }
        /// <summary>
        /// Only a new row is removed. An existing row keeps its edited column values, and only the
        /// modified flag is cleared.
        /// </summary>
        public void Reject()
        {
            if(isnew)
                Delete();

            modified = false;
        }
        /// <summary>
        /// Runs directly against the database and clears bStandard on every other account of the
        /// same group. The in-memory table is not changed.
        /// </summary>
        public void ResetStandard()
        {
            DbConnection.Current.nonquery("UPDATE Bankverbindung SET bStandard=0 WHERE BankverbindungID<>" + BankverbindungID + " AND BankverbindungenID=" + this.Bankverbindungen.BankverbindungenID);
        }
    }

    /// <summary>
    /// Holds the group's ID and owner name and the table of its account rows; ID and
    /// BankverbindungenID return the same value.
    /// </summary>
    public class Bankverbindungen : System.Collections.IEnumerable, IDatenbankZeile
    {
        private ZephirDataTable table;

        /// <summary>
        /// Stays 0 when the lookup constructor finds no account, and Save sets it to -1 when the
        /// group has no rows left.
        /// </summary>
        internal int bankVerbindungenID;

        [ZephirNonSerialisable]
        public readonly WindowsControlLibrary.Benutzerverwaltung.User user;

        [ZephirNonSerialisable]
        private DbConnection dbConn { get { return this.user.Datenbankverbindung; } }

        /// <summary>
        /// Takes the ID of a single account, not of a group, and resolves its group ID and owner
        /// through a join on the group table.
        /// </summary>
        public Bankverbindungen(int BankVerbindungID)
        {

            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

            IList r =
                    dbConn
                    .getSingleRow("SELECT bvn.BankVerbindungenID,bvn.aKontoinhaber " +
                    "FROM bankverbindung bv " +
                    "JOIN  bankverbindungen bvn ON bv.BankverbindungenID = bvn.BankverbindungenID WHERE BankVerbindungID=" + BankVerbindungID + " LIMIT 1");

            if (r != null && r.Count > 0)
            {
                this.bankVerbindungenID = Convert.ToInt32(r[0]);
                this.KontoInhaber = Convert.ToString(r[1]);
            }

            // If the join returned nothing, the group ID is still 0 and the table is queried for
            // group 0.
            table = new ZephirDataTable(user.Datenbankverbindung, "bankverbindung", "SELECT * FROM bankverbindung WHERE BankVerbindungenID=" + this.bankVerbindungenID, null, new string[] { "BankVerbindungID" });
        }

        /// <summary>
        /// Used when the group ID and owner are already known; the user supplies the connection for
        /// the table.
        /// </summary>
        public Bankverbindungen(WindowsControlLibrary.Benutzerverwaltung.User User, int BankVerbindungenID, string Kontoinhaber)
        {
            user = User;
            this.bankVerbindungenID = BankVerbindungenID;
            this.KontoInhaber = Kontoinhaber;
            table = new ZephirDataTable(user.Datenbankverbindung, "bankverbindung", "SELECT * FROM bankverbindung WHERE BankVerbindungenID=" + this.bankVerbindungenID, null, new string[] { "BankVerbindungID" });
        }

        /// <summary>
        /// Returns the first account flagged Standard, otherwise the first account in table order,
        /// and null for an empty group.
        /// </summary>
        public Bankverbindung DefaultKonto
        {
            get 
            {
                // Alle Konten nach dem Standardkonten durchsehen
                foreach (Bankverbindung konto in this)
                {
                    if (konto.Standard)
                        return konto;
                }
                // Ich kenne kein Standardkonto, dann das erste Konto nehmen
                foreach (Bankverbindung konto in this)
                    return konto;

                return null;

            }
            
        }

    #region IDatenbankZeile Member

        public ZephirDataTable DataTable { get { return this.table; } }

        public int BankverbindungenID
        {
            get { return this.bankVerbindungenID; }

        }


        public int ID
        {
            get { return BankverbindungenID; }

        }

        public string KontoInhaber
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Removes every account row and the group row in the database, then calls Save.
        /// </summary>
        public void Delete()
        {
            this.dbConn.DeleteMultipleRows("bankverbindung", "BankverbindungenID=" + ID);
            this.dbConn.DeleteRow("bankverbindungen", "BankverbindungenID=" + ID);
            Save();
        }

        public IEnumerator GetEnumerator()
        {
            return new BankverbindungenEnumerator(this);
        }
        /// <summary>
        /// The group row is written first so that its ID is known before the account rows are
        /// stamped with it.
        /// </summary>
        public void Save()
        {

            IDbTransaction transaktion = null;
            try
            {
                transaktion = dbConn.BeginTransaction();
                Parameter[] param = new Parameter[]
                { new Parameter("aKontoinhaber", this.KontoInhaber) };

                // A group with rows but no valid ID is inserted and takes the generated ID; in
                // every other case the existing group row is updated with the owner name.
                if (table.RowCount > 0 && !DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.BankverbindungenID))
                {
                    this.bankVerbindungenID = dbConn.InsertValues_ID("bankverbindungen", param);
                }
                else
                {
                    dbConn.UpdateValues("bankverbindungen", "BankverbindungenID=" + this.BankverbindungenID, param);
                }
                // A group without rows ends up with ID -1.
                if (table.RowCount == 0)
                {
                    this.bankVerbindungenID = -1;
                }
                // Every row gets the current group ID, which links rows added under an unsaved
                // group to the newly inserted one.
                foreach (ZephirDataRow row in this.DataTable)
                    row["BankverbindungenID"] = this.BankverbindungenID;

                table.Update();
                transaktion.Commit();

            }
            catch (Exception)
            {
                if (transaktion != null)
                    transaktion.Rollback();

                throw;
            }
        }
    }
    /// <summary>
    /// Wraps the table's row enumerator, and Current builds a new Bankverbindung on every access.
    /// </summary>
    class BankverbindungenEnumerator : IEnumerator
    {
        Bankverbindungen bankverbindungen;
        ZDT_Enumerator enumerator;
        public BankverbindungenEnumerator(Bankverbindungen Bankverbindungen)
        {
            enumerator = new ZDT_Enumerator(Bankverbindungen.DataTable);
            this.bankverbindungen = Bankverbindungen;
            this.Reset();
        }
        #region IEnumerator Member

        public object Current
        {
            get
            {
                return new Bankverbindung(this.bankverbindungen, (ZephirDataRow)enumerator.Current);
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



    /// <summary>
    /// Account kinds as EnumWrapper instances: Giro has ID 1 and Spar has ID 2, matching the values
    /// stored in eKontotyp.
    /// </summary>
    public class KontoTyp : EnumWrapper
    {
        private KontoTyp(int ID, string Bezeichnung) : base(ID, Bezeichnung, null)
        { }

        public static readonly KontoTyp Giro = new KontoTyp(1, Translate("Girokonto"));
        public static readonly KontoTyp Spar = new KontoTyp(2, Translate("Sparkonto"));

        public static KontoTyp GetByID(int ID)
        {
            return (KontoTyp)EnumWrapper.GetByID(typeof(KontoTyp), ID);
        }

        public static KontoTyp[] GetValues()
        {
            return (KontoTyp[])EnumWrapper.GetValues(typeof(KontoTyp));
        }

    }
}
