/*
 * Maps the settingskey table with its auto-increment key SettingsKeyID and one aKey column, each
 * bound to the instance created for the given alias.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SettingskeyTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn SettingsKeyID;
		public readonly DatabaseLibrary.Dal.TableColumn aKey;

		public SettingskeyTable(string alias)
			: base("settingskey", alias)
		{
			this.SettingsKeyID = new DatabaseLibrary.Dal.TableColumn(this, "SettingsKeyID");
			base.PrimaryKey = this.SettingsKeyID;
			base.AutoIncrement = true;
			this.aKey = new DatabaseLibrary.Dal.TableColumn(this, "aKey");
		}
	}
}
