/*
 * Maps the clipboard table. The constructor hands the name and alias to Table, then creates eight
 * TableColumns bound to this instance, with ClipboardID as the auto-increment primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class ClipboardTable: Table
	{
		public readonly TableColumn ClipboardID;
		public readonly TableColumn Nummer;
		public readonly TableColumn dateDatum;
		public readonly TableColumn BearbeiterID;
		public readonly TableColumn aBetreff;
		public readonly TableColumn aNotiz;
		public readonly TableColumn bPrivat;
		public readonly TableColumn VersionHash;

		public ClipboardTable(string alias)
			: base("clipboard", alias)
		{
			// PrimaryKey is set right after ClipboardID is assigned, because before that the field
			// is still null.
			ClipboardID = new TableColumn (this, "ClipboardID");PrimaryKey = ClipboardID;AutoIncrement = true; 
			Nummer = new TableColumn (this, "Nummer"); 
			dateDatum = new TableColumn (this, "dateDatum"); 
			BearbeiterID = new TableColumn (this, "BearbeiterID"); 
			aBetreff = new TableColumn (this, "aBetreff"); 
			aNotiz = new TableColumn (this, "aNotiz"); 
			bPrivat = new TableColumn (this, "bPrivat"); 
			VersionHash = new TableColumn (this, "VersionHash"); 
		}
	}
}
