/*
 * Maps the plantafelkomponente table, whose key spans two columns, an enum and an unsigned int.
 * The constructor creates seven column objects on this instance and hands both key columns to
 * PrimaryKey one after the other, with no AutoIncrement flag, so neither key part is marked as
 * generated.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PlantafelkomponenteTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn eKomponenteDimension; // mysql enum('ETagplanrecht','ETagplanpflicht','ETagplanremanenzrecht','ETagplanremanenzpflicht','EStundenplanrecht','EStundenplanpflicht','EStundenplanremanenzrecht','EStundenplanremanenzpflicht','EEdpLeistungen','EEdpSummenEinnahmen','EEdpSummenAufwand','EEdpUeberschuss','ELeistungenTop3','EVorkalkulation','EMesnSuMehrleistung','EMesnVorkalkMehrleistung','ESuAuftraggeber','ESuObjektbetreuer','ESuMitarbeiter','ESuFahrzeuge','ESuZeitenless10','ESuZeitenless100','ESuZeitenmore100','ESuArbeitslogedit','ESydQualifikationen'), PK
		public readonly DatabaseLibrary.Dal.TableColumn KomponentenID; // mysql int(10) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn BackgroundColor; // mysql char(6)
		public readonly DatabaseLibrary.Dal.TableColumn bIsAusgeblendet; // mysql enum('+','-')
		public readonly DatabaseLibrary.Dal.TableColumn Sortierposition; // mysql smallint(5) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn aKommentar; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn StyleOptionen; // text

		public PlantafelkomponenteTable(string alias)
			: base("plantafelkomponente", alias)
		{
			eKomponenteDimension = new DatabaseLibrary.Dal.TableColumn(this, "eKomponenteDimension");
			// Each key column goes to PrimaryKey right after it is created, so PrimaryKey never
			// receives null; the order, eKomponenteDimension then KomponentenID, follows the two
			// PK markers in the declarations.
			PrimaryKey = eKomponenteDimension;
			KomponentenID = new DatabaseLibrary.Dal.TableColumn(this, "KomponentenID");
			// The second key part; PoolzuoTable assigns its two key columns in the same
			// one-after-the-other way.
			PrimaryKey = KomponentenID;
			// The remaining five columns are plain attributes; none of them takes part in the key.
			BackgroundColor = new DatabaseLibrary.Dal.TableColumn(this, "BackgroundColor");
			bIsAusgeblendet = new DatabaseLibrary.Dal.TableColumn(this, "bIsAusgeblendet");
			Sortierposition = new DatabaseLibrary.Dal.TableColumn(this, "Sortierposition");
			aKommentar = new DatabaseLibrary.Dal.TableColumn(this, "aKommentar");
			StyleOptionen = new DatabaseLibrary.Dal.TableColumn(this, "StyleOptionen");
		}
	}	
}
