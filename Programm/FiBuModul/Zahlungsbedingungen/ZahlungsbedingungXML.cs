/*
 * Carries payment-term data between a Zahlungsbedingung object and a row of an upper-cased
 * Zahlungsbedingungen table in a DataSet. The constructor reads one row of such a table into
 * public fields, and AddZahlungsbedingung appends a row for a Zahlungsbedingung, first creating
 * the table with its full column set when the DataSet lacks it. Both directions share the ColName
 * constants, so a table written by AddZahlungsbedingung can be read back by the constructor; the
 * hidden flag travels as an int while the other flags are bools.
 */
using DatabaseLibrary.Dal;
using System;
using System.Data;
using System.Linq;
using Fenvito.Dal.Schema;

namespace FiBuModul.Zahlungsbedingungen
{
    public class ZahlungsbedingungXML
    {
        #region ColNames

        /// <summary>
        /// Column names come from the schema definition and are upper-cased, so the table built
        /// here and the one read back use the same spelling.
        /// </summary>
        public static readonly string ColName_aBeschreibung = Tables.Zahlungsbedingungen.aBeschreibung.ColumnName.ToUpper();

        public static readonly string ColName_aBezeichnung = Tables.Zahlungsbedingungen.aBezeichnung.ColumnName.ToUpper();

        public static readonly string ColName_aMatchcode = Tables.Zahlungsbedingungen.aMatchcode.ColumnName.ToUpper();

        /// <summary>
        /// A literal rather than a schema lookup, so renaming the schema column does not change
        /// this name.
        /// </summary>
        public static readonly string ColName_bDatevsperre = "BDATEVSPERRE";

        public static readonly string ColName_bFixeTermine = Tables.Zahlungsbedingungen.bFixTermine.ColumnName.ToUpper();

        public static readonly string ColName_bFolgemonat = Tables.Zahlungsbedingungen.bFolgemonat.ColumnName.ToUpper();

        public static readonly string ColName_bHidden = Tables.Zahlungsbedingungen.bHidden.ColumnName.ToUpper();

        public static readonly string ColName_fpSkonto = Tables.Zahlungsbedingungen.fpSkonto.ColumnName.ToUpper();

        public static readonly string ColName_fpSkonto2 = Tables.Zahlungsbedingungen.fpSkonto2.ColumnName.ToUpper();

        public static readonly string ColName_NettoTage = Tables.Zahlungsbedingungen.NettoTage.ColumnName.ToUpper();

        public static readonly string ColName_SkontoTage = Tables.Zahlungsbedingungen.SkontoTage.ColumnName.ToUpper();

        public static readonly string ColName_SkontoTage2 = Tables.Zahlungsbedingungen.SkontoTage2.ColumnName.ToUpper();

        public static readonly string ColName_ZBedID = Tables.Zahlungsbedingungen.ZBedID.ColumnName.ToUpper();

        public static readonly string TableName = Tables.Zahlungsbedingungen.TableName.ToUpper();

        #endregion ColNames

        #region Feldvariablen

        /// <summary>
        /// Public fields mirroring the columns, all assigned by the only constructor from one table
        /// row.
        /// </summary>
        public string aBeschreibung = "";

        public string aBezeichnung = "";

        public string aMatchcode = "";

        public bool bDatevsperre;

        public bool bFixTermine;

        public bool bFolgemonat;

        public bool bHidden;

        public decimal fpSkonto;

        public decimal fpSkonto2;

        public int NettoTage;

        public int SkontoTage;

        public int SkontoTage2;

        public int ZBedID;

        #endregion Feldvariablen

        /// <summary>
        /// Reads row Index of DT with direct casts, so a DBNull or a value of another type in any
        /// column throws InvalidCastException, and an Index outside the row range throws as well.
        /// </summary>
        public ZahlungsbedingungXML(DataTable DT, int Index)
        {
            ZBedID = (int)DT.Rows[Index][DT.Columns[ColName_ZBedID]];
            // The hidden flag is stored as int and only exactly 1 counts as hidden, so 0 or 2 both
            // give false.
            bHidden = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bHidden]];
            // Only the matchcode is trimmed; description and designation keep their whitespace.
            aMatchcode = ((string)DT.Rows[Index][DT.Columns[ColName_aMatchcode]]).Trim();
            NettoTage = (int)DT.Rows[Index][DT.Columns[ColName_NettoTage]];
            SkontoTage = (int)DT.Rows[Index][DT.Columns[ColName_SkontoTage]];
            fpSkonto = (decimal)DT.Rows[Index][DT.Columns[ColName_fpSkonto]];
            fpSkonto2 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpSkonto2]];
            SkontoTage2 = (int)DT.Rows[Index][DT.Columns[ColName_SkontoTage2]];
            aBeschreibung = (string)DT.Rows[Index][DT.Columns[ColName_aBeschreibung]];
            aBezeichnung = (string)DT.Rows[Index][DT.Columns[ColName_aBezeichnung]];
            bFixTermine = (bool)DT.Rows[Index][DT.Columns[ColName_bFixeTermine]];
            bFolgemonat = (bool)DT.Rows[Index][DT.Columns[ColName_bFolgemonat]];
            bDatevsperre = (bool)DT.Rows[Index][ColName_bDatevsperre];
        }

        /// <summary>
        /// Appends one row for Zahlungsbedingung to the payment-terms table of DS, reusing that
        /// table if present and otherwise creating it and adding it to DS, so repeated calls
        /// collect all terms in one table.
        /// </summary>
        public static void AddZahlungsbedingung(DataSet DS, Zahlungsbedingung Zahlungsbedingung)
        {
            DataTable DT;
            DataColumn ColZBedID, ColbHidden, ColaMatchcode, ColNetto, ColSkonto, ColfpSkonto, ColfpSkonto2, ColSkonto2, ColaBeschreibung, ColaBezeichnung, ColFixTermin, ColFolgemonat, ColDatevsperre;

            // A table already in DS is reused and its thirteen columns are fetched by name, so the
            // row assignments below serve both branches.
            if (DS.Tables.Contains(TableName))
            {
                DT = DS.Tables[TableName];

                ColZBedID = DT.Columns[ColName_ZBedID];
                ColbHidden = DT.Columns[ColName_bHidden];
                ColaMatchcode = DT.Columns[ColName_aMatchcode];
                ColNetto = DT.Columns[ColName_NettoTage];
                ColSkonto = DT.Columns[ColName_SkontoTage];
                ColfpSkonto = DT.Columns[ColName_fpSkonto];
                ColfpSkonto2 = DT.Columns[ColName_fpSkonto2];
                ColSkonto2 = DT.Columns[ColName_SkontoTage2];
                ColaBeschreibung = DT.Columns[ColName_aBeschreibung];
                ColaBezeichnung = DT.Columns[ColName_aBezeichnung];
                ColFixTermin = DT.Columns[ColName_bFixeTermine];
                ColFolgemonat = DT.Columns[ColName_bFolgemonat];
                ColDatevsperre = DT.Columns[ColName_bDatevsperre];
            }
            else
            {
                DT = new DataTable(TableName);

                ColZBedID = DT.Columns.Add(ColName_ZBedID, typeof(int));
                // Hidden is an int column, not bool, matching the 1 == check in the constructor.
                ColbHidden = DT.Columns.Add(ColName_bHidden, typeof(int));
                ColaMatchcode = DT.Columns.Add(ColName_aMatchcode, typeof(string));
                ColNetto = DT.Columns.Add(ColName_NettoTage, typeof(int));
                ColSkonto = DT.Columns.Add(ColName_SkontoTage, typeof(int));
                ColfpSkonto = DT.Columns.Add(ColName_fpSkonto, typeof(decimal));
                ColfpSkonto2 = DT.Columns.Add(ColName_fpSkonto2, typeof(decimal));
                ColSkonto2 = DT.Columns.Add(ColName_SkontoTage2, typeof(int));
                ColaBeschreibung = DT.Columns.Add(ColName_aBeschreibung, typeof(string));
                ColaBezeichnung = DT.Columns.Add(ColName_aBezeichnung, typeof(string));
                ColFixTermin = DT.Columns.Add(ColName_bFixeTermine, typeof(bool));
                ColFolgemonat = DT.Columns.Add(ColName_bFolgemonat, typeof(bool));
                ColDatevsperre = DT.Columns.Add(ColName_bDatevsperre, typeof(bool));

                // Added to DS only after all columns exist, so a later call finds the complete
                // table through Contains.
                DS.Tables.Add(DT);
            }

            DataRow DR = DT.NewRow();

            DR[ColZBedID] = Zahlungsbedingung.ID;
            // Example: Hidden true is stored as 1, and the constructor reads that 1 back as true.
            DR[ColbHidden] = Zahlungsbedingung.Hidden ? 1 : 0;
            // Trimmed here as well as on read, so padded matchcodes round-trip without surrounding
            // spaces.
            DR[ColaMatchcode] = Zahlungsbedingung.Matchcode.Trim();
            DR[ColNetto] = Zahlungsbedingung.NettoTage;
            DR[ColSkonto] = Zahlungsbedingung.SkontoTage;
            // SkontoSatz and SkontoSatz2 land in the fp columns that the constructor reads into
            // fpSkonto and fpSkonto2.
            DR[ColfpSkonto] = Zahlungsbedingung.SkontoSatz;
            DR[ColfpSkonto2] = Zahlungsbedingung.SkontoSatz2;
            DR[ColSkonto2] = Zahlungsbedingung.SkontoTage2;
            DR[ColaBeschreibung] = Zahlungsbedingung.Beschreibung;
            DR[ColaBezeichnung] = Zahlungsbedingung.Bezeichnung;
            DR[ColFixTermin] = Zahlungsbedingung.FixeTermine;
            DR[ColFolgemonat] = Zahlungsbedingung.Folgemonat;
            DR[ColDatevsperre] = Zahlungsbedingung.Datevsperre;

            // NewRow alone leaves the row detached; it becomes part of the table only once added
            // here.
            DT.Rows.Add(DR);
        }
    }
}
