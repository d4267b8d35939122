/*
 * Maps the posteintraege table: the constructor creates 20 column objects on this instance, one
 * per field, and makes PosteintragID the auto-increment key. Several columns share name and type
 * with other tables here: PostbuchID, Soforteintrag and VersionHash with postbuecher, and
 * PostdokumenttypID with postdokumenttyp. ePosttyp and eAdresstyp take their values from the enum
 * lists in their declarations, while bBestaetigt, bArchiv, Soforteintrag and bSichtbar are Y/N
 * enums.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PosteintraegeTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PosteintragID; // mysql bigint(20) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn PostbuchID; // mysql bigint(20) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn bBestaetigt; // mysql enum('Y','N')
		/// <summary>
		/// In this value list eTermin starts with a lower-case e, while every other value starts
		/// with E; code that writes or compares these strings should use that exact spelling.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn ePosttyp; // mysql enum('ESendung','EVormerkung','eTermin','ETelefonat','EWiedervorlage')
        public readonly DatabaseLibrary.Dal.TableColumn dateDatum; // mysql date
		public readonly DatabaseLibrary.Dal.TableColumn aAnsprechpartner; // mysql char(100)
		public readonly DatabaseLibrary.Dal.TableColumn eAdresstyp; // mysql enum('EPerson','EFirma','EFinanzamt','ELandwirtschaftskammer','ESozialversicherung')
		public readonly DatabaseLibrary.Dal.TableColumn aFirma; // mysql char(110)
		public readonly DatabaseLibrary.Dal.TableColumn AnschriftID; // mysql int(10) unsigned
		/// <summary>
		/// Same name and bigint(20) unsigned type as the key of PostdokumenttypTable.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn PostdokumenttypID; // mysql bigint(20) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn aIhrZeichen; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn aUnserZeichen; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn aBetreff; // mysql char(80)
		/// <summary>
		/// aInhalt is the only text column in this table; the others are char, enum, date or
		/// numeric.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn aInhalt; // mysql text
		public readonly DatabaseLibrary.Dal.TableColumn bArchiv; // mysql enum('Y','N')
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash; // mysql bigint(20)
		public readonly DatabaseLibrary.Dal.TableColumn Soforteintrag; // mysql enum('Y','N')
		public readonly DatabaseLibrary.Dal.TableColumn bSichtbar; // mysql enum('Y','N')
        public readonly DatabaseLibrary.Dal.TableColumn aEmail; // email zeitschriften an betreiber
		public readonly DatabaseLibrary.Dal.TableColumn KontaktID; // webshop kontonehmain

		public PosteintraegeTable(string alias)
			: base("posteintraege", alias)
		{
			PosteintragID = new DatabaseLibrary.Dal.TableColumn(this, "PosteintragID");
			// Set right after PosteintragID is created so PrimaryKey never holds null, then
			// AutoIncrement follows.
			PrimaryKey = PosteintragID;
			AutoIncrement = true;
			PostbuchID = new DatabaseLibrary.Dal.TableColumn(this, "PostbuchID");
			bBestaetigt = new DatabaseLibrary.Dal.TableColumn(this, "bBestaetigt");
			ePosttyp = new DatabaseLibrary.Dal.TableColumn(this, "ePosttyp");
			dateDatum = new DatabaseLibrary.Dal.TableColumn(this, "dateDatum");
			aAnsprechpartner = new DatabaseLibrary.Dal.TableColumn(this, "aAnsprechpartner");
			eAdresstyp = new DatabaseLibrary.Dal.TableColumn(this, "eAdresstyp");
			aFirma = new DatabaseLibrary.Dal.TableColumn(this, "aFirma");
			AnschriftID = new DatabaseLibrary.Dal.TableColumn(this, "AnschriftID");
			PostdokumenttypID = new DatabaseLibrary.Dal.TableColumn(this, "PostdokumenttypID");
			aIhrZeichen = new DatabaseLibrary.Dal.TableColumn(this, "aIhrZeichen");
			aUnserZeichen = new DatabaseLibrary.Dal.TableColumn(this, "aUnserZeichen");
			aBetreff = new DatabaseLibrary.Dal.TableColumn(this, "aBetreff");
			aInhalt = new DatabaseLibrary.Dal.TableColumn(this, "aInhalt");
			bArchiv = new DatabaseLibrary.Dal.TableColumn(this, "bArchiv");
			VersionHash = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
			Soforteintrag = new DatabaseLibrary.Dal.TableColumn(this, "Soforteintrag");
			bSichtbar = new DatabaseLibrary.Dal.TableColumn(this, "bSichtbar");
            // aEmail and KontaktID are created last, after bSichtbar; their declaration comments
            // give no mysql type, so this class states none for them.
            aEmail = new DatabaseLibrary.Dal.TableColumn(this, "aEmail");
            KontaktID = new DatabaseLibrary.Dal.TableColumn(this, "KontaktID");
        }
	}	
}
