/*
 * Maps the schriftarten table with its auto-increment key FontID and the single aFontname column,
 * each column bound to the instance built for the given alias.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SchriftartenTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn FontID;
		public readonly DatabaseLibrary.Dal.TableColumn aFontname;

		public SchriftartenTable(string alias)
			: base("schriftarten", alias)
		{
			this.FontID = new DatabaseLibrary.Dal.TableColumn(this, "FontID");
			base.PrimaryKey = this.FontID;
			base.AutoIncrement = true;
			this.aFontname = new DatabaseLibrary.Dal.TableColumn(this, "aFontname");
		}
	}
}
