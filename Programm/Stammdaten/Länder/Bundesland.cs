/*
 * Holds one state or province of a country, saved through the Datensatz base with a German name
 * column plus English, Spanish and French columns, and mirrored into a translation store under
 * db_path. GetSaveParameter picks which name column to write from the current user's language
 * code. LoadFieldsRaw fills all names and snapshots the German name into bundeslandname_old.
 * SavePost uses that snapshot to rename or update the translation entry, and the OnSaved handler
 * moves the snapshot to the new name afterwards. SavePrä rejects an empty name before anything is
 * written.
 */
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace Stammdaten.Länder
{
    public class Bundesland : Datensatz
    {
        /// <summary>
        /// Path under which the names are kept in the translation store; DeletePost and SavePost
        /// both pass it to Sprachtools.
        /// </summary>
        private static readonly string db_path = "datenbank\\bundesland";
        private int landID;
        private string bundeslandname;
        /// <summary>
        /// Name as last loaded or saved. SavePost passes it as the old key, so it must still hold
        /// the previous value when SavePost runs; only LoadFieldsRaw and the OnSaved handler change
        /// it.
        /// </summary>
        private string bundeslandname_old;
        /// <summary>
        /// Per-language names filled by LoadFieldsRaw; GetSaveParameter writes at most the one that
        /// matches the user's language.
        /// </summary>
        public string Name_DE;
        public string Name_EN;
        public string Name_ES;
        public string Name_FR;
        private BundeslandTable t = Tables.Bundesland;

        public override TableDefinition TableDefinition
        {
            get;
        } = new TableDefinition(Tables.Bundesland, Sprachtools.Translate("Bundesland"), null, null);

        public Bundesland(Land Land) : base(Land)
        {
            this.landID = Land.ID;

            // Once the base raises OnSaved, the snapshot follows the saved name, so the next
            // rename starts from the stored value.
            OnSaved += (sender, e) => bundeslandname_old = bundeslandname;
        }

        public Bundesland(Land Land, int BundID) : base(BundID, true, Land)
        {
            this.landID = Land.ID;

            OnSaved += (sender, e) => bundeslandname_old = bundeslandname;
        }

        public int LandID
        {
            get
            {
                return this.landID;
            }
        }

        public string Name
        {
            get
            {
                // The getter returns the translated form, while the setter stores the raw text, so
                // reading Name back can differ from what was assigned.
                return this.bundeslandname.TranslateVar();
            }
            set
            {
                this.bundeslandname = value;
            }
        }

        protected override void DeletePost()
        {
            // Removes the translation entry keyed by the current raw name.
            Sprachtools.DeleteTupel(bundeslandname, db_path, out FlagX _);
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Always writes LandID, plus name columns chosen by language. Examples: new record,
            // "eng" writes aBundname and aBundnameENG; existing record, "eng" writes only
            // aBundnameENG; "ger" writes only aBundname; new record, "ita" writes aBundname once.
            ParameterArray param = new ParameterArray(new Parameter(t.LandID, LandID));

            var LangIso = User.Current.Sprache.IsoCode.Code;

            bool WriteDE = true;

            // On insert under a non-German language, the entered name also goes into the German
            // column.
            if (IsNew && LangIso != "ger")
            {
                param.Add(new Parameter(t.aBundname, bundeslandname));
                WriteDE = false;
            }

            switch (LangIso)
            {
                case "eng":
                    param.Add(new Parameter(t.aBundnameENG, Name_EN));
                    break;
                case "esp":
                case "spa":
                    param.Add(new Parameter(t.aBundnameSPA, Name_ES));
                    break;
                case "fre":
                    param.Add(new Parameter(t.aBundnameFRE, Name_FR));
                    break;
                default:
                    // WriteDE stops aBundname being added a second time for a new record under an
                    // unlisted language.
                    if (WriteDE)
                    {
                        param.Add(new Parameter(t.aBundname, bundeslandname));
                    }
                    break;
            }

            return param.ToArray();
        }

        protected override void Hinzufügen()
        {
            // Inserts the row and takes the generated key as the record's ID.
            ID = dbConn.InsertValues_ID(t.TableName, GetSaveParameter());
        }

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            bundeslandname = RD.GetString(t.aBundname.ColumnName);

            // The German column seeds both Name_DE and the rename snapshot.
            Name_DE = bundeslandname;
            bundeslandname_old = bundeslandname;
            Name_EN = RD.GetString(t.aBundnameENG.ColumnName);
            Name_ES = RD.GetString(t.aBundnameSPA.ColumnName);
            Name_FR = RD.GetString(t.aBundnameFRE.ColumnName);
        }

        protected override void SavePost(bool OnlyIfModified)
        {
            // A new record creates a translation key and value from its name for the user's
            // language ID.
            if (IsNew)
            {
                Sprachtools.Upsert_Key(bundeslandname, bundeslandname, db_path, out int keyID);
                Sprachtools.Upsert_Value(dbConn, keyID, bundeslandname, bundeslandname, "", db_path, User.Current.Sprache.ID);
            }
            else
            {
                string bez;

                var ln = User.Current.Sprache.IsoCode.Code;

                // German users, or a language whose IsoCode is not ready, rename the entry from
                // the old to the new name and refresh Name_DE. Other languages send their own
                // column's text, for example Name_FR for "fre".
                if (ln == "ger" || !User.Current.Sprache.IsoCode_Ready)
                {
                    Sprachtools.RenameTupel(bundeslandname, bundeslandname_old, db_path, out FlagX _);
                    bez = Name_DE = bundeslandname;
                }
                else
                {
                    switch (ln)
                    {
                        case "eng":
                            bez = Name_EN;
                            break;
                        case "esp":
                        case "spa":
                            bez = Name_ES;
                            break;
                        case "fre":
                            bez = Name_FR;
                            break;
                        default:
                            bez = bundeslandname;
                            break;
                    }
                }

                // Unlike the new-record branch, this passes -1 rather than a key ID from
                // Upsert_Key, together with the old name.
                Sprachtools.Upsert_Value(dbConn, -1, Name_DE, bez, bundeslandname_old, db_path, User.Current.Sprache.ID);
            }
        }

        protected override void SavePrä(bool OnlyIfModified)
        {
            // Null or empty names stop the save with a translated error.
            if (string.IsNullOrEmpty(bundeslandname))
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Eine Bundeslandbezeichnung muss vergeben werden."));
            }
        }
    }
}
