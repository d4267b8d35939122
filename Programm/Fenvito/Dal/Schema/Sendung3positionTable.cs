/*
 * Maps the sendung3position table, the widest here with twenty-seven columns, for the
 * DatabaseLibrary data layer. The constructor passes the table name and alias to the base Table,
 * creates sendung3positionid and registers it as the auto-increment primary key, then creates the
 * other twenty-six columns in declaration order. Every column object is built with this instance,
 * so each belongs only to the table object created for that alias.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class Sendung3positionTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3positionid;
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3id;
		public readonly DatabaseLibrary.Dal.TableColumn Parentid;
		public readonly DatabaseLibrary.Dal.TableColumn Variantenid;
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3lsid;
		public readonly DatabaseLibrary.Dal.TableColumn Einkaufartikelpositionenid;
		public readonly DatabaseLibrary.Dal.TableColumn Fpmenge;
		public readonly DatabaseLibrary.Dal.TableColumn Fpmengeinsendung;
		public readonly DatabaseLibrary.Dal.TableColumn Vdaschl;
		public readonly DatabaseLibrary.Dal.TableColumn Etyp;
		public readonly DatabaseLibrary.Dal.TableColumn Position;
		public readonly DatabaseLibrary.Dal.TableColumn Avolleposition;
		public readonly DatabaseLibrary.Dal.TableColumn Aartikelnummer;
		public readonly DatabaseLibrary.Dal.TableColumn Aartikelnummer2;
		public readonly DatabaseLibrary.Dal.TableColumn Abez1;
		public readonly DatabaseLibrary.Dal.TableColumn Abez2;
		public readonly DatabaseLibrary.Dal.TableColumn Asachnummerbackup;
		public readonly DatabaseLibrary.Dal.TableColumn Aaenderung;
		public readonly DatabaseLibrary.Dal.TableColumn PsnVon;
		public readonly DatabaseLibrary.Dal.TableColumn PsnBis;
		public readonly DatabaseLibrary.Dal.TableColumn Barchiv;
		public readonly DatabaseLibrary.Dal.TableColumn Lagerplatzid;
		public readonly DatabaseLibrary.Dal.TableColumn Elabelkennung;
		public readonly DatabaseLibrary.Dal.TableColumn Fpmasse;
		public readonly DatabaseLibrary.Dal.TableColumn Datehaltbar;
		public readonly DatabaseLibrary.Dal.TableColumn Akommentar;
		public readonly DatabaseLibrary.Dal.TableColumn aBestellnummer;

		public Sendung3positionTable(string alias)
			: base("sendung3position", alias)
		{
			// Building the key column first matters because the next line hands it to PrimaryKey;
			// swapping the two lines would pass the null the readonly field holds before
			// assignment.
			this.Sendung3positionid         = new DatabaseLibrary.Dal.TableColumn(this, "sendung3positionid");
			base.PrimaryKey                 = this.Sendung3positionid;
			base.AutoIncrement              = true;
			// sendung3id, parentid, variantenid, sendung3lsid, einkaufartikelpositionenid and,
			// further down, lagerplatzid are id-style columns, but this class declares no link
			// between any of them and another table.
			this.Sendung3id                 = new DatabaseLibrary.Dal.TableColumn(this, "sendung3id");
			this.Parentid                   = new DatabaseLibrary.Dal.TableColumn(this, "parentid");
			this.Variantenid                = new DatabaseLibrary.Dal.TableColumn(this, "variantenid");
			this.Sendung3lsid               = new DatabaseLibrary.Dal.TableColumn(this, "sendung3lsid");
			this.Einkaufartikelpositionenid = new DatabaseLibrary.Dal.TableColumn(this, "einkaufartikelpositionenid");
			// fpmenge and fpmengeinsendung are two distinct columns whose strings differ only by a
			// suffix, so editing one string must not be mistaken for editing the other.
			this.Fpmenge                    = new DatabaseLibrary.Dal.TableColumn(this, "fpmenge");
			this.Fpmengeinsendung           = new DatabaseLibrary.Dal.TableColumn(this, "fpmengeinsendung");
			this.Vdaschl                    = new DatabaseLibrary.Dal.TableColumn(this, "vdaschl");
			this.Etyp                       = new DatabaseLibrary.Dal.TableColumn(this, "etyp");
			this.Position                   = new DatabaseLibrary.Dal.TableColumn(this, "position");
			this.Avolleposition             = new DatabaseLibrary.Dal.TableColumn(this, "avolleposition");
			this.Aartikelnummer             = new DatabaseLibrary.Dal.TableColumn(this, "aartikelnummer");
			this.Aartikelnummer2            = new DatabaseLibrary.Dal.TableColumn(this, "aartikelnummer2");
			this.Abez1                      = new DatabaseLibrary.Dal.TableColumn(this, "abez1");
			this.Abez2                      = new DatabaseLibrary.Dal.TableColumn(this, "abez2");
			this.Asachnummerbackup          = new DatabaseLibrary.Dal.TableColumn(this, "asachnummerbackup");
			this.Aaenderung                 = new DatabaseLibrary.Dal.TableColumn(this, "aaenderung");
			// The fields PsnVon and PsnBis start upper case while their strings psnVon and psnBis
			// start lower case, keeping an inner capital.
			this.PsnVon                     = new DatabaseLibrary.Dal.TableColumn(this, "psnVon");
			this.PsnBis                     = new DatabaseLibrary.Dal.TableColumn(this, "psnBis");
			this.Barchiv                    = new DatabaseLibrary.Dal.TableColumn(this, "barchiv");
			this.Lagerplatzid               = new DatabaseLibrary.Dal.TableColumn(this, "lagerplatzid");
			this.Elabelkennung              = new DatabaseLibrary.Dal.TableColumn(this, "elabelkennung");
			this.Fpmasse                    = new DatabaseLibrary.Dal.TableColumn(this, "fpmasse");
			this.Datehaltbar                = new DatabaseLibrary.Dal.TableColumn(this, "datehaltbar");
			this.Akommentar                 = new DatabaseLibrary.Dal.TableColumn(this, "akommentar");
			// aBestellnummer is the last column created and the only one in this class whose field
			// name matches its string exactly.
			this.aBestellnummer             = new DatabaseLibrary.Dal.TableColumn(this, "aBestellnummer");
		}
	}
}
