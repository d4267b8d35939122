/*
 * Holds a place record (place name, postal code, dialling code) linked to a country and optionally
 * a state, and saves it through LockableDatensatz. Its select joins the country and state names.
 * Setting LandID loads the country and its name. Setting BundeslandID loads the state name through
 * that loaded country, so LandID has to be set first, and LoadFieldsRaw does it in that order.
 * SavePrä validates before saving, ValidierungVorLöschen checks for references before deletion,
 * and IDAusgeben finds an ID from a place name.
 */
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace Stammdaten.Orte
{
    public class Ort : LockableDatensatz
    {
		private OrtTable table = Tables.Ort;
		/// <summary>
		/// Country loaded by the LandID setter; BundeslandID needs it to build the Bundesland.
		/// </summary>
		private Länder.Land land;
		private string bundesland = "";
		private string landname = "";
		private int bundeslandID;
		private int landID;
		private string ort = "";
		private string plz = "";
		private string vorwahl = "";

		public override TableDefinition TableDefinition
		{
			get;
		} = new TableDefinition(Tables.Ort,
			Sprachtools.Translate("Ort"),
            "o",
            "SELECT b.aBundName,l.aLandname,o.*  FROM ort o  LEFT JOIN land l ON o.LandID=l.LandID  LEFT JOIN bundesland b ON o.BundID=b.BundID ");

		public Ort()
        {
        }

        public Ort(int ID) : base(ID, true)
        {
        }
		public int BundeslandID
		{
			get
			{
				return bundeslandID;
			}
			set
			{
				// Reloads the name only when the ID changes to a valid one, using the land field,
				// which is set only after a valid LandID was assigned.
				if (value != bundeslandID && value.IsValidID())
				{
					bundesland = new Länder.Bundesland(land, value).Name;
				}

				// The ID is stored even when it is not valid, and the previous name then stays
				// unchanged.
				bundeslandID = value;
			}
		}

		public int LandID
		{
			get
			{
				return landID;
			}
			set
			{
				// Loads the country and its name only on a change to a valid ID; otherwise land
				// and landname keep their old values.
				if (value != landID && value.IsValidID())
				{
					land = new Länder.Land(value);
					landname = land.Ländername;
				}

				landID = value;
			}
		}

		public string Bundesland
		{
			get
			{
				return bundesland.TranslateVar();
			}
		}

		public string Landname
		{
			get
			{
				return landname.TranslateVar();
			}
		}

		public string Ortsname
		{
			get
			{
				return ort;
			}
			set
			{
				ort = value;
			}
		}

		public string PLZ
		{
			get
			{
				return plz;
			}
			set
			{
				plz = value;
			}
		}

		public string PLZ5Stellig
		{
			get
			{
				// Values of six or more characters are cut to their first five, so "123456"
				// becomes "12345"; shorter values come back unchanged.
				if (PLZ.Length >= 6)
				{
					return plz.Substring(0, 5);
				}
				
				return plz;
			}
		}

		public string Vorwahl
		{
			get
			{
				return vorwahl;
			}
			set
			{
				vorwahl = value;
			}
		}

		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[]
			{
				new Parameter(table.aOrt, ort),
				new Parameter(table.aPLZ, plz),
				new Parameter(table.aVorwahl,vorwahl),
				new Parameter(table.BundID, bundeslandID),
				new Parameter(table.LandID, landID),
				new Parameter(table.bBenutzerdefiniert, 1)
			};
		}

		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			ort = RD.GetString(table.aOrt.ColumnName);
			plz = RD.GetString(table.aPLZ.ColumnName);
			vorwahl = RD.GetString(table.aVorwahl.ColumnName);
			// LandID must come before BundeslandID so that the state is built with the right
			// country.
			LandID = RD.GetInt32(table.LandID.ColumnName);
			// A NULL state column becomes 0.
			BundeslandID = RD.GetNullsafeInt(table.BundID.ColumnName, 0);
		}

		protected override void SavePrä(bool OnlyIfModified)
		{
			// Both missing gives the combined message. For example, LandID 0 with ort "" fails
			// here, and LandID 5 with ort "" fails at the third check.
			if (LandID == -1 || (LandID == 0 && ort == ""))
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Land und einen Ort eingeben."));
			}

			if (LandID == -1 || LandID == 0)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen mindestens ein Land auswählen."));
			}

			if (ort == "")
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen mindestens einen Ort eingeben."));
			}
		}

		public bool ValidierungVorLöschen()
		{
			// Finds a row if this place is referenced in quellenkategorien, qstmeldung,
			// steuerschluessel or qstpositionen. The method returns false when getScalar yields a
			// value and true when it yields null.
			string select =
			"SELECT o.OrtID " +
			" FROM ort o " +
			"JOIN quellenkategorien qk ON qk.OrtID = o.OrtID AND qk.OrtID =" + ID.ToString() +
			" UNION SELECT o.OrtID FROM ort o " +
			"JOIN qstmeldung qm ON qm.OrtID = o.OrtID AND qm.OrtID =" + ID.ToString() +
			" UNION SELECT o.OrtID FROM ort o " +
			"JOIN steuerschluessel s ON s.OrtID = o.OrtID AND s.OrtID =" + ID.ToString() +
			" UNION SELECT o.OrtID FROM ort o " +
			"JOIN qstpositionen qp ON qp.OrtID = o.OrtID AND qp.OrtID =" + ID.ToString() + " LIMIT 1";

			if (dbConn.getScalar(select) != null)
			{
				return false;
			}

			return true;
		}

		public static int IDAusgeben(string Name)
		{
			int ortId = 0;

			// Matches the exact name and uses only the first hit; the method returns 0 when
			// nothing is found.
			var id = DbConnection.Current.getSingleColumn_Int32("SELECT OrtID FROM ort WHERE aOrt = " + DbTools.ValueToDBValue(Name) + " LIMIT 1");

			if (id?.Count > 0)
			{
				ortId = id[0];
			}

			return ortId;
		}
	}
}
