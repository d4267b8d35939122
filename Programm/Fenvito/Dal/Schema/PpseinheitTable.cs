/*
 * Maps the ppseinheit table: the constructor creates eleven column objects on this instance and
 * makes EinheitID the auto-increment key; besides KategorieID, the columns hold a decimal factor,
 * three Y/N flags, name and sign texts and two six-character code columns.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PpseinheitTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn EinheitID; // mysql int(10) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn KategorieID; // mysql int(10) unsigned
		/// <summary>
		/// decimal(10,5) leaves five digits on each side of the point, so the largest factor it
		/// holds is 99999.99999, and a factor such as 0.000001 is stored to five decimals, which
		/// gives 0.00000.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn fpFaktor; // mysql decimal(10,5)
		public readonly DatabaseLibrary.Dal.TableColumn bDefault; // mysql enum('Y','N')
		public readonly DatabaseLibrary.Dal.TableColumn bSystem; // mysql enum('Y','N')
		public readonly DatabaseLibrary.Dal.TableColumn aBez; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnungMZ; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn aEinheitenzeichen; // mysql char(10)
		/// <summary>
		/// The enum lists N before Y, the reverse order of bDefault and bSystem.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn bGesperrt; // mysql enum('N','Y')
		public readonly DatabaseLibrary.Dal.TableColumn aERechnungKolumbienCode; // mysql char(6)
		public readonly DatabaseLibrary.Dal.TableColumn aERechnungUNN20N21Code; // mysql char(6)

		public PpseinheitTable(string alias)
			: base("ppseinheit", alias)
		{
			EinheitID = new DatabaseLibrary.Dal.TableColumn(this, "EinheitID");
			// Assigned right after EinheitID is created so PrimaryKey never holds null.
			PrimaryKey = EinheitID;
			AutoIncrement = true;
			KategorieID = new DatabaseLibrary.Dal.TableColumn(this, "KategorieID");
			fpFaktor = new DatabaseLibrary.Dal.TableColumn(this, "fpFaktor");
			bDefault = new DatabaseLibrary.Dal.TableColumn(this, "bDefault");
			bSystem = new DatabaseLibrary.Dal.TableColumn(this, "bSystem");
			aBez = new DatabaseLibrary.Dal.TableColumn(this, "aBez");
			aBezeichnungMZ = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnungMZ");
			aEinheitenzeichen = new DatabaseLibrary.Dal.TableColumn(this, "aEinheitenzeichen");
			bGesperrt = new DatabaseLibrary.Dal.TableColumn(this, "bGesperrt");
			aERechnungKolumbienCode = new DatabaseLibrary.Dal.TableColumn(this, "aERechnungKolumbienCode");
			aERechnungUNN20N21Code = new DatabaseLibrary.Dal.TableColumn(this, "aERechnungUNN20N21Code");
		}
	}	
}
