/*
 * Moves one client record between a DataSet table and a plain field object, so the record can be
 * written out and read back by column name. AddMandant finds or creates the table named TableName,
 * creating its 21 columns on first use. It then appends one row filled from a Mandant, a
 * caller-supplied own number and SKR number, and the connection's current time. The constructor
 * reads a chosen row of such a table back into the public fields, using the same column-name
 * constants, so writer and reader must agree on them.
 */
using System;
using System.Data;
using System.Linq;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Mandanten
	{
	public class MandantXML
		{
		/// <summary>
		/// Every name is upper-cased here, and both AddMandant and the constructor look columns up
		/// only through these constants.
		/// </summary>
		public static readonly string TableName = Fenvito.Dal.Schema.Tables.Mandant.TableName.ToUpper();
		public static readonly string ColName_EigeneNummer = "_EIGENENUMMER";
		public static readonly string ColName_MandID = Fenvito.Dal.Schema.Tables.Mandant.MandID.ColumnName.ToUpper();
		public static readonly string ColName_aFirm1 = Fenvito.Dal.Schema.Tables.Mandant.aFirm1.ColumnName.ToUpper();
		public static readonly string ColName_aFirm2 = Fenvito.Dal.Schema.Tables.Mandant.aFirm2.ColumnName.ToUpper();
		public static readonly string ColName_AnschriftID = Fenvito.Dal.Schema.Tables.Mandant.AnschriftID.ColumnName.ToUpper();
		public static readonly string ColName_SprachID = Fenvito.Dal.Schema.Tables.Mandant.SprachID.ColumnName.ToUpper();
		public static readonly string ColName_aVorwahl = Fenvito.Dal.Schema.Tables.Mandant.aVorwahl.ColumnName.ToUpper();
		public static readonly string ColName_aTelefon = Fenvito.Dal.Schema.Tables.Mandant.aTelefon.ColumnName.ToUpper();
		public static readonly string ColName_aFax = Fenvito.Dal.Schema.Tables.Mandant.aFax.ColumnName.ToUpper();
		public static readonly string ColName_aEmail = Fenvito.Dal.Schema.Tables.Mandant.aEmail.ColumnName.ToUpper();
		public static readonly string ColName_aWeb = Fenvito.Dal.Schema.Tables.Mandant.aWeb.ColumnName.ToUpper();
		public static readonly string ColName_aFirmenkurzbez = Fenvito.Dal.Schema.Tables.Mandant.aFirmenkurzbez.ColumnName.ToUpper();
		public static readonly string ColName_aUmstID = Fenvito.Dal.Schema.Tables.Mandant.aUmstID.ColumnName.ToUpper();
		/// <summary>
		/// These two names and the two underscore-prefixed ones are fixed literals rather than
		/// schema lookups.
		/// </summary>
		public static readonly string ColName_aWirtschaftsID = "AWIRTSCHAFTSID";
		public static readonly string ColName_aEORI = "AEORI";
		public static readonly string ColName_aSteuerNr = Fenvito.Dal.Schema.Tables.Mandant.aSteuerNr.ColumnName.ToUpper();
		public static readonly string ColName_aHandelsregister = Fenvito.Dal.Schema.Tables.Mandant.aHandelsregister.ColumnName.ToUpper();
		public static readonly string ColName_WaehrungID = Fenvito.Dal.Schema.Tables.Mandant.WaehrungID.ColumnName.ToUpper();
		/// <summary>
		/// The SKR column name comes from the Fibuparameter schema, but it is stored in the same
		/// table as the Mandant columns.
		/// </summary>
		public static readonly string ColName_SKRNummer = Fenvito.Dal.Schema.Tables.Fibuparameter.eSKR.ColumnName.ToUpper();
		public static readonly string ColName_aZephirVersion = Fenvito.Dal.Schema.Tables.Mandant.aZephirVersion.ColumnName.ToUpper();
		public static readonly string ColName_TimeStamp = "_TIMESTAMP";


		public int MandID;
		public string aFirm1 = "";
		public string aFirm2 = "";
		public int AnschriftID;
		public int SprachID;
		public string aVorwahl = "";
		public string aTelefon = "";
		public string aFax = "";
		public string aEmail = "";
		public string aWeb = "";
		public string aFirmenkurzbez = "";
		public string aUmstID = "";
		public string aWirtschaftsID = "";
		public string aEORI = "";
		public string aSteuerNr = "";
		public string aHandelsregister = "";
		public int WaehrungID;
		/// <summary>
		/// Set to 3 by the constructor when the SKR cell cannot be read as an int.
		/// </summary>
		public int SKRNummer;
		public string aZephirVersion = "";
		/// <summary>
		/// Keeps MinValue, and EigeneNummer stays "", when the constructor's last try block fails.
		/// </summary>
		public DateTime TimeStamp = DateTime.MinValue;
		public string EigeneNummer = "";

		/// <summary>
		/// The required cells are cast directly, so a DBNull value, a wrong type, a column absent
		/// from DT or an index outside DT.Rows throws here. Only the SKR number, timestamp and own
		/// number have fallbacks.
		/// </summary>
		public MandantXML(DataTable DT, int index)
			{
			this.MandID = (int) DT.Rows[index][DT.Columns[ColName_MandID]];
			this.aFirm1 = (string) DT.Rows[index][DT.Columns[ColName_aFirm1]];
			this.aFirm2 = (string) DT.Rows[index][DT.Columns[ColName_aFirm2]];
			this.AnschriftID = (int) DT.Rows[index][DT.Columns[ColName_AnschriftID]];
			this.SprachID = (int) DT.Rows[index][DT.Columns[ColName_SprachID]];
			this.aVorwahl = (string) DT.Rows[index][DT.Columns[ColName_aVorwahl]];
			this.aTelefon = (string) DT.Rows[index][DT.Columns[ColName_aTelefon]];
			this.aFax = (string) DT.Rows[index][DT.Columns[ColName_aFax]];
			this.aEmail = (string) DT.Rows[index][DT.Columns[ColName_aEmail]];
			this.aWeb = (string) DT.Rows[index][DT.Columns[ColName_aWeb]];
			this.aFirmenkurzbez = (string) DT.Rows[index][DT.Columns[ColName_aFirmenkurzbez]];
			this.aUmstID = (string) DT.Rows[index][DT.Columns[ColName_aUmstID]];
			this.aWirtschaftsID = (string) DT.Rows[index][DT.Columns[ColName_aWirtschaftsID]];
			this.aEORI = (string) DT.Rows[index][DT.Columns[ColName_aEORI]];
			this.aSteuerNr = (string) DT.Rows[index][DT.Columns[ColName_aSteuerNr]];
			this.aHandelsregister = (string) DT.Rows[index][DT.Columns[ColName_aHandelsregister]];
			this.WaehrungID = (int) DT.Rows[index][DT.Columns[ColName_WaehrungID]];
			this.aZephirVersion = (string) DT.Rows[index][DT.Columns[ColName_aZephirVersion]];
			try
				{
				// A missing column or a non-int value lands in the catch, which substitutes 3.
				this.SKRNummer = (int) DT.Rows[index][DT.Columns[ColName_SKRNummer]];
				}
			catch { this.SKRNummer = 3; }
			try
				{
				// The timestamp was stored as a string, so it is parsed back with
				// Convert.ToDateTime. If parsing fails, the next lines are skipped and
				// EigeneNummer keeps "".
				this.TimeStamp = Convert.ToDateTime((string)DT.Rows[index][DT.Columns[ColName_TimeStamp]]);
				this.EigeneNummer = DT.Rows[index][DT.Columns[ColName_EigeneNummer]].ToString();
				int test;
				// Only empty or integer text is kept; for example "0042" stays, while "A12" is
				// reset to "".
				if (this.EigeneNummer != "" && !Int32.TryParse(this.EigeneNummer, out test))
					this.EigeneNummer = "";
				}
			catch { }
			}

		/// <summary>
		/// When DS already holds the table, it must contain all 21 columns, because each one is
		/// fetched by name and then written. The row is appended without checking for an existing
		/// MandID, so two calls for one client give two rows.
		/// </summary>
		public static void AddMandant(DataSet DS, Mandant Mandant, string EigeneNummer, int SKRNummer)
			{
			DataTable DT;

			DataColumn col_MandID;
			DataColumn col_aFirm1;
			DataColumn col_aFirm2;
			DataColumn col_AnschriftID;
			DataColumn col_SprachID;
			DataColumn col_aVorwahl;
			DataColumn col_aTelefon;
			DataColumn col_aFax;
			DataColumn col_aEmail;
			DataColumn col_aWeb;
			DataColumn col_aFirmenkurzbez;
			DataColumn col_aUmstID;
			DataColumn col_aWirtschaftsID;
			DataColumn col_aEORI;
			DataColumn col_aSteuerNr;
			DataColumn col_aHandelsregister;
			DataColumn col_WaehrungID;
			DataColumn col_SKRNummer;
			DataColumn col_aZephirVersion;
			DataColumn col_TimeStamp;
			DataColumn col_EigeneNummer;

			// Reusing an existing table lets repeated calls collect several clients in one table.
			if (DS.Tables.Contains(TableName))
				{
				DT = DS.Tables[TableName];

				col_MandID = DT.Columns[ColName_MandID];
				col_aFirm1 = DT.Columns[ColName_aFirm1];
				col_aFirm2 = DT.Columns[ColName_aFirm2];
				col_AnschriftID = DT.Columns[ColName_AnschriftID];
				col_SprachID = DT.Columns[ColName_SprachID];
				col_aVorwahl = DT.Columns[ColName_aVorwahl];
				col_aTelefon = DT.Columns[ColName_aTelefon];
				col_aFax = DT.Columns[ColName_aFax];
				col_aEmail = DT.Columns[ColName_aEmail];
				col_aWeb = DT.Columns[ColName_aWeb];
				col_aFirmenkurzbez = DT.Columns[ColName_aFirmenkurzbez];
				col_aUmstID = DT.Columns[ColName_aUmstID];
				col_aSteuerNr = DT.Columns[ColName_aSteuerNr];
				col_aHandelsregister = DT.Columns[ColName_aHandelsregister];
				col_WaehrungID = DT.Columns[ColName_WaehrungID];
				col_SKRNummer = DT.Columns[ColName_SKRNummer];
				col_aZephirVersion = DT.Columns[ColName_aZephirVersion];
				col_TimeStamp = DT.Columns[ColName_TimeStamp];
				col_EigeneNummer = DT.Columns[ColName_EigeneNummer];
				col_aWirtschaftsID = DT.Columns[ColName_aWirtschaftsID];
				col_aEORI = DT.Columns[ColName_aEORI];
				}
			else
				{
				// The column types match the constructor's casts: Int32 for IDs, the currency and
				// the SKR number, and string for everything else, including the timestamp.
				DT = new DataTable(TableName);

				col_MandID = DT.Columns.Add(ColName_MandID, typeof(Int32));
				col_aFirm1 = DT.Columns.Add(ColName_aFirm1, typeof(string));
				col_aFirm2 = DT.Columns.Add(ColName_aFirm2, typeof(string));
				col_AnschriftID = DT.Columns.Add(ColName_AnschriftID, typeof(Int32));
				col_SprachID = DT.Columns.Add(ColName_SprachID, typeof(Int32));
				col_aVorwahl = DT.Columns.Add(ColName_aVorwahl, typeof(string));
				col_aTelefon = DT.Columns.Add(ColName_aTelefon, typeof(string));
				col_aFax = DT.Columns.Add(ColName_aFax, typeof(string));
				col_aEmail = DT.Columns.Add(ColName_aEmail, typeof(string));
				col_aWeb = DT.Columns.Add(ColName_aWeb, typeof(string));
				col_aFirmenkurzbez = DT.Columns.Add(ColName_aFirmenkurzbez, typeof(string));
				col_aUmstID = DT.Columns.Add(ColName_aUmstID, typeof(string));
				col_aSteuerNr = DT.Columns.Add(ColName_aSteuerNr, typeof(string));
				col_aHandelsregister = DT.Columns.Add(ColName_aHandelsregister, typeof(string));
				col_WaehrungID = DT.Columns.Add(ColName_WaehrungID, typeof(Int32));
				col_SKRNummer = DT.Columns.Add(ColName_SKRNummer, typeof(Int32));
				col_aZephirVersion = DT.Columns.Add(ColName_aZephirVersion, typeof(string));
				col_TimeStamp = DT.Columns.Add(ColName_TimeStamp, typeof(string));
				col_EigeneNummer = DT.Columns.Add(ColName_EigeneNummer, typeof(string));
				col_aWirtschaftsID = DT.Columns.Add(ColName_aWirtschaftsID, typeof(string));
				col_aEORI = DT.Columns.Add(ColName_aEORI, typeof(string));
				// The table is registered only after its columns exist, so every later call takes
				// the reuse branch.
				DS.Tables.Add(DT);
				}

			DataRow DR = DT.NewRow();

			DR[col_MandID] = Mandant.ID;
			DR[col_aFirm1] = Mandant.Firma1;
			DR[col_aFirm2] = Mandant.Firma2;
			DR[col_AnschriftID] = Mandant.AnschriftID;
			DR[col_SprachID] = Mandant.SprachID;
			DR[col_aVorwahl] = Mandant.Vorwahl;
			DR[col_aTelefon] = Mandant.Telefon;
			DR[col_aFax] = Mandant.Fax;
			DR[col_aEmail] = Mandant.Email;
			DR[col_aWeb] = Mandant.Homepage;
			DR[col_aFirmenkurzbez] = Mandant.Firmenkurzbez;
			DR[col_aUmstID] = Mandant.UST_ID;
			DR[col_aWirtschaftsID] = Mandant.Wirtschafts_ID;
			DR[col_aSteuerNr] = Mandant.SteuerNr;
			DR[col_aHandelsregister] = Mandant.Handelsregister;
			DR[col_WaehrungID] = Mandant.WährungID;
			DR[col_aEORI] = Mandant.EORI;
			// The SKR number and the own number come from the parameters, not from the Mandant
			// object.
			DR[col_SKRNummer] = SKRNummer;
			DR[col_aZephirVersion] = Mandant.ZephirVersion;
			// The time comes from the database connection, not the local clock. It is converted by
			// DbTools.DateTimeToDBValue into the string column that the constructor later parses.
			DR[col_TimeStamp] = DbTools.DateTimeToDBValue(DbConnection.Current.GetDateTime(false));
			DR[col_EigeneNummer] = EigeneNummer;
			// Adding the row commits it to DT; until this point the filled DataRow is detached.
			DT.Rows.Add(DR);
			}
		}
	}
