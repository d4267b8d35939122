/*
 * Maps the postbuecher table: the constructor creates six column objects on this instance and
 * makes PostbuchID the auto-increment key; the other columns are BereichID, Nummer, aBezeichnung,
 * VersionHash and the Y/N Soforteintrag.
 */
namespace Fenvito.Dal.Schema
{
    public sealed class PostbuecherTable : DatabaseLibrary.Dal.Table
    {
        /// <summary>
        /// PostbuchuserTable and PosteintraegeTable each declare a PostbuchID column of this same
        /// name and type.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn PostbuchID; // mysql bigint(20) unsigned, PK
        public readonly DatabaseLibrary.Dal.TableColumn BereichID; // mysql int(10) unsigned
        public readonly DatabaseLibrary.Dal.TableColumn Nummer; // bigint id posteingang ausgang usw 1 2 3
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung; // mysql char(40)
        public readonly DatabaseLibrary.Dal.TableColumn VersionHash; // mysql bigint(20)
        /// <summary>
        /// PosteintraegeTable declares a Soforteintrag column of this same enum('Y','N') type.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn Soforteintrag; // mysql enum('Y','N')

        public PostbuecherTable(string alias)
            : base("postbuecher", alias)
        {
            PostbuchID = new DatabaseLibrary.Dal.TableColumn(this, "PostbuchID");
            // Assigned right after PostbuchID is created so PrimaryKey never receives null.
            PrimaryKey = PostbuchID;
            AutoIncrement = true;
            BereichID = new DatabaseLibrary.Dal.TableColumn(this, "BereichID");
            Nummer = new DatabaseLibrary.Dal.TableColumn(this, "Nummer");
			aBezeichnung = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
            VersionHash = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
            Soforteintrag = new DatabaseLibrary.Dal.TableColumn(this, "Soforteintrag");
        }
    }	
}
