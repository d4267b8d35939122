/*
 * Describes stringkeysourcefiles with two columns: FileID, made PrimaryKey with AutoIncrement on,
 * and Filepath.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Stringkeysourcefiles.
    /// </summary>
    public sealed class StringkeysourcefilesTable : DatabaseLibrary.Dal.Table
    {
        public StringkeysourcefilesTable(string alias) : base("stringkeysourcefiles", alias)
        {
            FileID = new TableColumn(caller: this, aName: "FileID");
            // FileID is created on the line before, so PrimaryKey never receives null.
            PrimaryKey = FileID;
            AutoIncrement = true;
            Filepath = new TableColumn(caller: this, aName: "Filepath");
        }

        public readonly DatabaseLibrary.Dal.TableColumn FileID;
        public readonly DatabaseLibrary.Dal.TableColumn Filepath;
    }
}
