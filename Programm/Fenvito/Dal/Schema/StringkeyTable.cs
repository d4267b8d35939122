/*
 * Describes the stringkey table: StringKeyID is built first and made PrimaryKey with AutoIncrement
 * on, followed by five more columns held in readonly fields.
 */
using DatabaseLibrary.Dal;
using System;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle stringkey.
    /// </summary>
    public sealed class StringkeyTable : DatabaseLibrary.Dal.Table
    {
        public StringkeyTable(string alias) : base("stringkey", alias)
        {
            StringKeyID = new TableColumn(caller: this, aName: "StringKeyID");
            PrimaryKey = StringKeyID;
            AutoIncrement = true;
            aKey = new TableColumn(caller: this, aName: "aKey");
            MaxPixelBreite = new TableColumn(caller: this, aName: "MaxPixelBreite");
            Version = new TableColumn(caller: this, aName: "Version");
            // The field HCRC32 is built with aName hCRC32 and ZpAvVersion with ZpAv_Version; the
            // aName string, not the field name, is what the column is built with.
            HCRC32 = new TableColumn(caller: this, aName: "hCRC32");
            ZpAvVersion = new TableColumn(caller: this, aName: "ZpAv_Version");
        }

        /// <summary>
        /// Readonly, so only the constructor sets these fields.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn StringKeyID;
        public readonly DatabaseLibrary.Dal.TableColumn aKey;
        public readonly DatabaseLibrary.Dal.TableColumn MaxPixelBreite;
        public readonly DatabaseLibrary.Dal.TableColumn Version;
        public readonly DatabaseLibrary.Dal.TableColumn HCRC32;
        public readonly DatabaseLibrary.Dal.TableColumn ZpAvVersion;
    }
}
