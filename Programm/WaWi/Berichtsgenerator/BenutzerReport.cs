/*
 * Models a saved user report: its label and remark texts with language variants, the owning
 * module, a form ID, an access level packed with three option flags into one integer column, and
 * lazily loaded table joins and filter conditions. A report is either loaded by ID, created empty
 * for a module, or deep-copied from another report inside one transaction. Saving writes the
 * language variants first and then the report row. Reading splits the packed integer back into its
 * parts. Deletion clears the filter conditions first and the language variants last.
 */
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using Fenvito.Dal.Schema;

namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Report mit Filterbedingungen und notwendigen Joins
    /// </summary>
    public class BenutzerReport : LockableDatensatz
    {
        #region Properties

        /// <summary>
        /// Binds this record type to the Benutzerreport table, with a translated display name.
        /// </summary>
        public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Benutzerreport, Sprachtools.Translate("Benutzerreport"));

        /// <summary>
        /// Loads an existing report row; the second base argument is passed as true.
        /// </summary>
        public BenutzerReport(int ID) : base(ID, true)
        {
        }

        /// <summary>
        /// New, unsaved report for the given module, owned by the current user and marked PRIVAT.
        /// </summary>
        public BenutzerReport(Modul Modul)
        {
            modul = Modul;
            erstelltVon = User.Current;
            zugriffsrecht = PRIVAT;
        }

        /// <summary>
        /// Copies a report together with its table joins and filter conditions under a new ID. The
        /// original keeps its own rows. The new report's creator is the current user, not the
        /// original's creator.
        /// </summary>
        public BenutzerReport(BenutzerReport Original)
        {
            // Set only after the commit succeeds. If any step throws, the finally block sees false
            // and rolls back, and the exception still propagates to the caller.
            var ok = false;

            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();
                // Parameters
                modul = Original.Modul;
                Bezeichnung = Original.Bezeichnung;
                Bemerkungen = Original.Bemerkungen;
                formularID = Original.FormularID;
                erstelltVon = User.Current;
                zugriffsrecht = Original.zugriffsrecht;
                eindeutigeDatensätze = Original.eindeutigeDatensätze;
                datensätzeEinschränken = Original.datensätzeEinschränken;
                reportDefDrucken = Original.reportDefDrucken;

                // Sprachvarianten
                if (Original.bezeichnungID.IsValidID())
                {
                    //Anlegen neuer Moduleigenschaften für die Sprachvarianten um die Trennung der Datensätze zu sichern!
                    bezeichnungID = MehrsprachenText.Duplicate(DbConnection.Current, Original.bezeichnungID);
                    // The copy points at a duplicated text set, so later edits or a delete never
                    // touch the original's language variants.
                    bezeichnungSprachvarianten = new MehrsprachenText(User.Current, bezeichnungID, false);
                }
                if (Original.bemerkungID.IsValidID())
                {
                    //Anlegen neuer Moduleigenschaften für die Sprachvarianten um die Trennung der Datensätze zu sichern!
                    bemerkungID = MehrsprachenText.Duplicate(DbConnection.Current, Original.bemerkungID);
                    // Same separation for the remark texts.
                    bemerkungenSprachvarianten = new MehrsprachenText(User.Current, bemerkungID, false);
                }
                // Must come before the row copies, because Save assigns the new ID that the copied
                // join and condition rows reference.
                Save();

                // Tablejoins kopieren
                var tj = Tables.Tablejoin;
                // Copies every join row of the original report. BenutzerReportID is given the new
                // ID, and the other listed columns are passed with null. The copied JoinTableID
                // values still point at the original report's rows; the UPDATE below remaps them.
                DbConnection.Current.InsertSelect(tj.TableName, tj.TableName, (tj.BenutzerReportID == Original.ID).ExpressionString,
                    new[]
                    {
                        new DatabaseLibrary.Parameter(tj.BenutzerReportID.ColumnName, ID),
                        new DatabaseLibrary.Parameter(tj.aAlias.ColumnName, null),
                        new DatabaseLibrary.Parameter(tj.eJoinType.ColumnName, null),
                        new DatabaseLibrary.Parameter(tj.JoinColumnID.ColumnName, null),
                        new DatabaseLibrary.Parameter(tj.JoinTableID.ColumnName, null),
                        new DatabaseLibrary.Parameter(tj.TabelleID.ColumnName, null)
                    });

                // Conditions kopieren
                var fc = Tables.Filtercondition;
                // Copies every filter condition of the original in the same way. Their tableID
                // values still reference the original's join rows until they are remapped.
                DbConnection.Current.InsertSelect(fc.TableName, fc.TableName, (fc.BenutzerReportID == Original.ID).ExpressionString,
                    new[]
                    {
                        new DatabaseLibrary.Parameter(fc.BenutzerReportID.ColumnName, ID),
                        new DatabaseLibrary.Parameter(fc.aAnzeigeWert1.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.aAnzeigeWert2.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.aWert1.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.aWert2.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.eConditionType.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.FieldID.ColumnName, null),
                        new DatabaseLibrary.Parameter(fc.TableID.ColumnName, null)
                    });

                // Remaps the join references. For each new join row, it takes the old row it
                // points to (tj2), finds the new row with the same aAlias (tj3), and stores that
                // row's ID. This only works if aAlias is unique within one report and the copied
                // rows keep the original alias.
                DbConnection.Current.nonquery("UPDATE tablejoin tj JOIN tablejoin tj2 on tj2.TableJoinID=tj.JoinTableID " +
                    "JOIN tablejoin tj3 on tj3.aAlias=tj2.aAlias AND tj3.BenutzerReportID=" + ID +
                    " SET tj.JoinTableID=tj3.TableJoinID WHERE tj.BenutzerReportID=" + ID);
                // Same alias-based remapping for the copied conditions, so each condition refers
                // to a join row of the new report.
                DbConnection.Current.nonquery("UPDATE filtercondition cond JOIN tablejoin tj2 on tj2.TableJoinID=cond.tableID " +
                    "JOIN tablejoin tj3 on tj3.aAlias=tj2.aAlias AND tj3.BenutzerReportID=" + ID +
                    " SET cond.tableID=tj3.TableJoinID WHERE cond.BenutzerReportID=" + ID);

                DbConnection.Current.Commit_OBSOLETE();
                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    DbConnection.Current.Rollback_OBSOLETE();
                }
            }
        }

        #region abgeleitete Properties

        /// <summary>
        /// Loaded from the database on first access and cached afterwards. Nothing shown here
        /// resets the cache, so later changes in the database are not picked up by this instance.
        /// </summary>
        public TableJoinCollection TableJoins
        {
            get
            {
                return tableJoins ?? (tableJoins = new TableJoinCollection(TableJoin.GetJoinsFürBericht(this).ZuListe<TableJoin>()));
            }
        }

        public Modul Modul
        {
            get
            {
                return modul;
            }
            set
            {
                modul = value;
            }
        }

        /// <summary>
        /// Filter conditions, loaded once on first access and then cached. DeletePrä and Reset both
        /// work on this cached collection.
        /// </summary>
        public FilterConditionCollection Suchbedingungen
        {
            get
            {
                if(bedingungen == null)
                {
                    bedingungen = new FilterConditionCollection(FilterCondition.GetFilterConditions(this));
                }
                return bedingungen;
            }
        }

        public User ErstelltVon
        {
            get
            {
                return erstelltVon;
            }
            set
            {
                erstelltVon = value;
            }
        }

        /// <summary>
        /// Created on demand only when a text ID is set (non-zero). With ID 0 this returns null,
        /// and the translated getters fall back to the plain text.
        /// </summary>
        public MehrsprachenText BezeichnungSprachvarianten
        {
            get
            {
                if(bezeichnungSprachvarianten == null && bezeichnungID != 0)
                {
                    bezeichnungSprachvarianten = new MehrsprachenText(User.Current, bezeichnungID, false);
                }
                return bezeichnungSprachvarianten;
            }
            set
            {
                bezeichnungSprachvarianten = value;
            }
        }

        /// <summary>
        /// Same lazy creation as the label variants, keyed by bemerkungID.
        /// </summary>
        public MehrsprachenText BemerkungenSprachvarianten
        {
            get
            {
                if(bemerkungenSprachvarianten == null && bemerkungID != 0)
                {
                    bemerkungenSprachvarianten = new MehrsprachenText(User.Current, bemerkungID, false);
                }
                return bemerkungenSprachvarianten;
            }
            set
            {
                bemerkungenSprachvarianten = value;
            }
        }

        /// <summary>
        /// Einschränkung der Datensatsguppen auf den User
        /// </summary>
        public bool DatensätzeEinschränken
        {
            get
            {
                return datensätzeEinschränken;
            }
            set
            {
                datensätzeEinschränken = value;
            }
        }

        /// <summary>
        /// Distinct vorsetzen
        /// </summary>
        public bool EindeutigeDatensätze
        {
            get
            {
                return eindeutigeDatensätze;
            }
            set
            {
                eindeutigeDatensätze = value;
            }
        }

        /// <summary>
        /// Definition des Reports beim Drucken anzeigen.
        /// </summary>
        public bool ReportdefinitionDrucken
        {
            get
            {
                return reportDefDrucken;
            }
            set
            {
                reportDefDrucken = value;
            }
        }

        public int BemerkungID
        {
            get
            {
                return bemerkungID;
            }
            set
            {
                bemerkungID = value;
            }
        }

        public int BezeichnungID
        {
            get
            {
                return bezeichnungID;
            }
            set
            {
                bezeichnungID = value;
            }
        }

        public int FormularID
        {
            get
            {
                return formularID;
            }
            set
            {
                formularID = value;
            }
        }

        public int Zugriffsrecht
        {
            get
            {
                return zugriffsrecht;
            }
            set
            {
                zugriffsrecht = value;
            }
        }

        public string Bemerkungen
        {
            get
            {
                return bemerkungen;
            }
            set
            {
                bemerkungen = value;
            }
        }

        /// <summary>
        /// Picks the remark text in the current user's base language and converts it from RTF to
        /// plain text. Falls back to the plain Bemerkungen field when there are no variants, when
        /// no variant matches the language, or when the converted text is empty and Bemerkungen is
        /// not.
        /// </summary>
        public string BemerkungenÜbersetzt { get
            {
                var retValue = "";
                // Calls the lazy getter, which may create the variant object here.
                if(BemerkungenSprachvarianten != null)
                {
                    var found = false;
                    foreach(var t in BemerkungenSprachvarianten.Texte)
                    {
                        if(t.SprachID == User.Current.Sprache.BasisSprachID)
                        {
                            retValue = RichTextConverter.ConvertRtfToText(t.Rtf);
                            if(string.IsNullOrEmpty(retValue) && !string.IsNullOrEmpty(Bemerkungen))
                            {
                                retValue = Bemerkungen;
                            }
                            found = true;
                            // Only the first variant with a matching language ID is used.
                            break;
                        }
                    }
                    if(!found)
                    {
                        retValue = Bemerkungen;
                    }
                }
                else
                {
                    retValue = Bemerkungen;
                }
                return retValue;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
            set
            {
                bezeichnung = value;
            }
        }

        /// <summary>
        /// Same language selection and fallback as BemerkungenÜbersetzt, applied to the label.
        /// </summary>
        public string BezeichnungÜbersetzt { get
            {
                var retValue = "";
                if(BezeichnungSprachvarianten != null)
                {
                    var found = false;
                    foreach(var t in BezeichnungSprachvarianten.Texte)
                    {
                        if(t.SprachID == User.Current.Sprache.BasisSprachID)
                        {
                            retValue = RichTextConverter.ConvertRtfToText(t.Rtf);
                            if(string.IsNullOrEmpty(retValue) && !string.IsNullOrEmpty(Bezeichnung))
                            {
                                retValue = Bezeichnung;
                            }
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                    {
                        retValue = Bezeichnung;
                    }
                }
                else
                {
                    retValue = Bezeichnung;
                }
                return retValue;
            }
        }

        /// <summary>
        /// Overwrites the record ID directly, without loading or saving anything.
        /// </summary>
        public void SetID(int ID)
        {
            this.ID = ID;
        }
        #endregion
        #endregion

        #region Eigene Methoden
        /// <summary>
        /// Deletes each filter condition row and removes it from the cached collection until the
        /// collection is empty. Removing index 0 on every pass keeps the loop from skipping
        /// entries.
        /// </summary>
        protected override void DeletePrä()
        {
            while(Suchbedingungen.Count > 0)
            {
                Suchbedingungen[0].Delete();
                Suchbedingungen.Remove(Suchbedingungen[0]);
            }
        }
        /// <summary>
        /// Deletes the language variant texts, if any exist; a null variant object is skipped.
        /// </summary>
        protected override void DeletePost()
        {
            BezeichnungSprachvarianten?.Delete();
            BemerkungenSprachvarianten?.Delete();
        }
        #endregion
        #region Überschreiben Methoden
        /// <summary>
        /// Liefert die Parameter für die Speicheroperation
        /// </summary>
        /// <returns>Parameter</returns>
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            // Reports created or loaded without a known creator are saved with the current user as
            // creator.
            if(erstelltVon == null)
            {
                erstelltVon = User.Current;
            }

            // The variant texts are saved before the parameters are built, so their stored state
            // exists when they are passed as values for the SpracheID columns.
            BezeichnungSprachvarianten?.Save();
            BemerkungenSprachvarianten?.Save();

            var lst = new[]
            {
                new DatabaseLibrary.Parameter("aBezeichnung", bezeichnung),
                new DatabaseLibrary.Parameter("aBemerkungen", bemerkungen),
                new DatabaseLibrary.Parameter("aBezeichnungSpracheID", BezeichnungSprachvarianten),
                new DatabaseLibrary.Parameter("aBemerkungenSpracheID", BemerkungenSprachvarianten),
                new DatabaseLibrary.Parameter("ModulID", modul),
                new DatabaseLibrary.Parameter("FormularID", DbConnection.NullsafeInt(formularID)),
                new DatabaseLibrary.Parameter("UserID", DbConnection.NullsafeInt(erstelltVon.ID)),
                // Datensatz
                new DatabaseLibrary.Parameter("eZugriffsflag", zugriffsrecht +
                    (eindeutigeDatensätze ? 4 : 0) + (datensätzeEinschränken ? 8 : 0) + (reportDefDrucken ? 16 : 0))
            };
            return lst;
        }
        protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx RD)
        {
            bezeichnung = RD.GetString("aBezeichnung");
            bemerkungen = RD.GetString("aBemerkungen");
            modul = Modul.GetByID(RD.GetInt32("ModulID"));
            formularID = RD.GetNullsafeInt("FormularID", 0);
            bemerkungID = RD.GetNullsafeInt("aBemerkungenSpracheID", 0);
            bezeichnungID = RD.GetNullsafeInt("aBezeichnungSpracheID", 0);

            var tmpZugriff = RD.GetInt32("eZugriffsflag");
            // Reverses the packing in GetSaveParameter. For 21: 21 & 3 = 1 (PRIVAT), 21 & 4 = 4
            // (distinct on), 21 & 8 = 0 (restriction off), 21 & 16 = 16 (print definition on).
            zugriffsrecht = tmpZugriff & 0x03;
            eindeutigeDatensätze = (tmpZugriff & 0x04) == 4;
            datensätzeEinschränken = (tmpZugriff & 0x08) == 8;
            reportDefDrucken = (tmpZugriff & 0x10) == 0x10;

            var tmpID = RD.GetNullsafeInt("UserID", 0);
            // The current user's object is reused instead of loading a second instance for the
            // same ID.
            if(tmpID == User.Current.ID)
            {
                erstelltVon = User.Current;
            }
            else
            {
                if(tmpID != 0)
                {
                    try
                    {
                        // If loading the user throws, the error is ignored and erstelltVon keeps
                        // its previous value. A later save then substitutes the current user if
                        // the value is null.
                        erstelltVon = new User(RD.GetNullsafeInt("UserID", 0), false);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region Bindungen
        /// <summary>
        /// Access levels stored in the low two bits of eZugriffsflag. These are writable static
        /// fields, not constants.
        /// </summary>
        public static int PRIVAT = 1;
        public static int ÖFFENTLICH = 0;
        public static int ÖFFENTLICH_NUR_LESEN = 2;
        /// <summary>
        /// Cleared by Reset; nothing else in this class sets it.
        /// </summary>
        public bool Gedruckt;

        //Privat Members
        private Modul modul;
        private TableJoinCollection tableJoins;
        private FilterConditionCollection bedingungen;
        private User erstelltVon;
        private string bemerkungen = "";
        /// <summary>
        /// New reports start with a translated default label.
        /// </summary>
        private string bezeichnung = Sprachtools.Translate("Neuer Bericht");
        private MehrsprachenText bezeichnungSprachvarianten;
        private MehrsprachenText bemerkungenSprachvarianten;
        private bool eindeutigeDatensätze;
        private bool datensätzeEinschränken;
        private bool reportDefDrucken;
        private int bemerkungID;
        private int bezeichnungID;
        private int formularID;
        private int zugriffsrecht;
        #endregion

        /// <summary>
        /// Prepares the report for another run: marks it as not printed and sets every filter
        /// condition active again.
        /// </summary>
        public void Reset()
        {
            Gedruckt = false;
            foreach(FilterCondition bed in Suchbedingungen)
            {
                bed.Aktiv = true;
            }
        }
    }
}
