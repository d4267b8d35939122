/*
 * Holds the single set of personnel settings (automatic cleanup flags, retention years, calendar
 * colours and Ralvenor connection data) and the bulk operations that delete or reset time-tracking
 * rows. GetPersonalEinrichtung lazily creates one shared instance, and ResetCache drops it so the
 * next call builds a fresh one. The overrides LoadFieldsRaw and GetSaveParameter map the fields to
 * and from columns, and they must keep column names and bit layouts in step.
 * BereinigeZeitwirtschaft, ResetZeitwirtschaft and ResetZeitwirtschaftTeilweise each run their
 * statements inside one transaction on DbConnection.Current, rolling back and rethrowing on any
 * exception.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PersonalModul.PersonalEinrichtung
{
    public class PersonalEinrichtung : LockableDatensatz
    {
        /// <summary>
        /// Shared instance returned by GetPersonalEinrichtung; it is null until the first call and
        /// null again after ResetCache.
        /// </summary>
        private static PersonalEinrichtung personaleinrichtung;
        /// <summary>
        /// Private, so instances come only from GetPersonalEinrichtung; the base constructor always
        /// receives 1 and true.
        /// </summary>
        private PersonalEinrichtung() : base(1, true) { }

        /// <summary>
        /// Table name, key column and translated display name; the instance property
        /// TableDefinition returns this same object.
        /// </summary>
        public static WindowsControlLibrary.Base.Helper.TableDefinition Table { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition("personaleinrichtung", "EinrichtungID", Sprachtools.Translate("Personal-Einrichtung"));

        public bool AutoPersonalEntlassen { get; set; }
        public bool AutoBereinigungZeitwirtschaft { get; set; }
        /// <summary>
        /// Resturlaubsansprüche der Vorjahre verfallen am angegebenen Tag
        /// </summary>
        public DateTime? RestansprücheVerfallsdatum { get; set; }

        /// <summary>
        /// Alle Zeitwirtschaftsdaten, welche älter als dieses Jahr  sind, werden gelöscht.
        /// </summary>
        public int BereinigungZeitwirtschaftJahre { get; set; }

        /// <summary>
        /// Calendar colours are stored as 32-bit ARGB integers by GetSaveParameter and rebuilt with
        /// Color.FromArgb on load, so the alpha channel survives the round trip.
        /// </summary>
        public System.Drawing.Color FeiertagColor { get; set; }
        public System.Drawing.Color FreierTagColor { get; set; }
        public System.Drawing.Color KrankmeldungColor { get; set; }
        public System.Drawing.Color FehlzeitEntschuldigtColor { get; set; }
        public System.Drawing.Color FehlzeitStundenabbauColor { get; set; }
        public System.Drawing.Color UrlaubColor { get; set; }
        public System.Drawing.Color AnwesenheitBegonnenColor { get; set; }
        /// <summary>
        /// Saved to and read from the column UnterbrechungBegonnenColor, not a column named after
        /// this property.
        /// </summary>
        public System.Drawing.Color UnterbrechungPrivatColor { get; set; }
        public System.Drawing.Color UnterbrechungDienstlichColor { get; set; }
        public System.Drawing.Color AnwesenheitBeendetColor { get; set; }
        public System.Drawing.Color AnwesenheitErwartetColor { get; set; }

        public string RalvenorServer { get; set; }
        /// <summary>
        /// Stored as its string form; a database null or a value that fails Guid.TryParse loads as
        /// null.
        /// </summary>
        public Guid? RalvenorMandantGuid { get; set; }
        /// <summary>
        /// Binary column; a database null loads as null.
        /// </summary>
        public byte[] RalvenorMandantKey { get; set; }
        public int RalvenorImportIntervallMinuten { get; set; }
        public int MeldungenIntervallMinuten { get; set; }

        public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get => Table; }

        /// <summary>
        /// Always throws InvalidOperationException, so the settings row can't be removed through
        /// this object.
        /// </summary>
        public override void Delete()
        {
            throw new InvalidOperationException();
        }

        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            // Encodes bAutoloeschen as two bits: bit 0 (value 1) is set when
            // AutoBereinigungZeitwirtschaft is true, and bit 1 (value 2) is set when
            // AutoPersonalEntlassen is false. Example: cleanup on and dismissal off gives 1 + 2 =
            // 3, while both on gives 1. The Guid is saved as text or null, colours as ARGB ints,
            // and eOptionen always as 0.
            return new DatabaseLibrary.Parameter[]
            {
                new DatabaseLibrary.Parameter("dateVerfall",RestansprücheVerfallsdatum),
                new DatabaseLibrary.Parameter("bAutoloeschen",(short)((AutoBereinigungZeitwirtschaft ? 0b1 : 0 )  +  (AutoPersonalEntlassen ? 0b00 : 0b10 ))),
                new DatabaseLibrary.Parameter("alterDaten",BereinigungZeitwirtschaftJahre),
                new DatabaseLibrary.Parameter("FeiertagColor",FeiertagColor.ToArgb()),
                new DatabaseLibrary.Parameter("FreierTagColor",FreierTagColor.ToArgb()),
                new DatabaseLibrary.Parameter("KrankmeldungColor",KrankmeldungColor.ToArgb()),
                new DatabaseLibrary.Parameter("FehlzeitEntschuldigtColor",FehlzeitEntschuldigtColor.ToArgb()),
                new DatabaseLibrary.Parameter("FehlzeitStundenabbauColor",FehlzeitStundenabbauColor.ToArgb()),
                new DatabaseLibrary.Parameter("UrlaubColor",UrlaubColor.ToArgb()),

                new DatabaseLibrary.Parameter("AnwesenheitBegonnenColor",AnwesenheitBegonnenColor.ToArgb()),
                new DatabaseLibrary.Parameter("UnterbrechungBegonnenColor",UnterbrechungPrivatColor.ToArgb()),
                new DatabaseLibrary.Parameter("UnterbrechungDienstlichColor",UnterbrechungDienstlichColor.ToArgb()),
                new DatabaseLibrary.Parameter("AnwesenheitBeendetColor",AnwesenheitBeendetColor.ToArgb()),
                new DatabaseLibrary.Parameter("AnwesenheitErwartetColor",AnwesenheitErwartetColor.ToArgb()),

                new DatabaseLibrary.Parameter("RalvenorMandantGuid",RalvenorMandantGuid?.ToString()),
                new DatabaseLibrary.Parameter("RalvenorMandantKey",RalvenorMandantKey),
                new DatabaseLibrary.Parameter("RalvenorServer",RalvenorServer),
                new DatabaseLibrary.Parameter("RalvenorServiceIntervallMinuten",RalvenorImportIntervallMinuten),
                new DatabaseLibrary.Parameter("MeldungenIntervallMinuten",MeldungenIntervallMinuten),

                new DatabaseLibrary.Parameter("eOptionen",0),
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx reader)
        {
            //update data
            RestansprücheVerfallsdatum = reader.GetNullableDateTime("dateVerfall");

            // Reverses the bit encoding: the remainder after dividing by 2 is bit 0, so a stored 3
            // gives true and a stored 2 gives false.
            AutoBereinigungZeitwirtschaft = ((reader.GetInt16("bAutoloeschen") % 2) == 1);
            // Integer division by 2 yields bit 1, and dismissal is on only when that bit is clear;
            // for example 3 / 2 = 1 gives false and 1 / 2 = 0 gives true.
            AutoPersonalEntlassen = ((reader.GetInt16("bAutoloeschen") / 2) == 0);

            // Read as a 16-bit value although GetSaveParameter writes it from an int.
            BereinigungZeitwirtschaftJahre = reader.GetInt16("alterDaten");

            FeiertagColor = System.Drawing.Color.FromArgb(reader.GetInt32("FeiertagColor"));
            FreierTagColor = System.Drawing.Color.FromArgb(reader.GetInt32("FreierTagColor"));
            KrankmeldungColor = System.Drawing.Color.FromArgb(reader.GetInt32("KrankmeldungColor"));
            FehlzeitEntschuldigtColor = System.Drawing.Color.FromArgb(reader.GetInt32("FehlzeitEntschuldigtColor"));
            FehlzeitStundenabbauColor = System.Drawing.Color.FromArgb(reader.GetInt32("FehlzeitStundenabbauColor"));
            UrlaubColor = System.Drawing.Color.FromArgb(reader.GetInt32("UrlaubColor"));
            AnwesenheitBegonnenColor = System.Drawing.Color.FromArgb(reader.GetInt32("AnwesenheitBegonnenColor"));
            UnterbrechungPrivatColor = System.Drawing.Color.FromArgb(reader.GetInt32("UnterbrechungBegonnenColor"));
            UnterbrechungDienstlichColor = System.Drawing.Color.FromArgb(reader.GetInt32("UnterbrechungDienstlichColor"));
            AnwesenheitBeendetColor = System.Drawing.Color.FromArgb(reader.GetInt32("AnwesenheitBeendetColor"));
            AnwesenheitErwartetColor = System.Drawing.Color.FromArgb(reader.GetInt32("AnwesenheitErwartetColor"));

            RalvenorMandantGuid = reader.IsDBNull("RalvenorMandantGuid") ? null : Guid.TryParse(reader.GetString("RalvenorMandantGuid"), out Guid guid) ? (Guid?)guid : (Guid?)null;
            RalvenorMandantKey = reader.IsDBNull("RalvenorMandantKey") ? null : reader.GetBlob("RalvenorMandantKey");
            RalvenorServer = reader.GetString("RalvenorServer");
            RalvenorImportIntervallMinuten = reader.GetInt32("RalvenorServiceIntervallMinuten");
            MeldungenIntervallMinuten = reader.GetInt32("MeldungenIntervallMinuten");

            int Optionen = reader.GetInt32("eOptionen");
        }

        /// <summary>
        /// Löscht Zeitwirtschaftsdaten, welche älter als die eingestellte Anzahl Jahre sind
        /// </summary>
        public bool BereinigeZeitwirtschaft()
        {
            // All deletes below share this transaction; the catch block rolls it back before
            // rethrowing.
            using var eg = Transaction.Wrap(DbConnection.Current);
            try
            {

                // Oldest and newest year in pjahresabschluss are fetched as text; if either result
                // isn't an integer string, int.Parse throws and the transaction is rolled back.
                int min = int.Parse(DbConnection.Current.gettext("select min(jahr) from pjahresabschluss"));
                int max = int.Parse(DbConnection.Current.gettext("select max(jahr) from pjahresabschluss"));

                //es dürfen nur jahre gelöscht werden bis zum vorjahr
                int ToDelete = Math.Min(DbConnection.Current.GetDate().Year, max) - 1;

                //bestimmen welche jahre gelöscht werden dürfen
                int DeleteFromYear = ToDelete - Math.Max(0, BereinigungZeitwirtschaftJahre);

                // Worked example: with server year Y, newest closed year Y-1 and
                // BereinigungZeitwirtschaftJahre 2, ToDelete is Y-2 and DeleteFromYear is Y-4.
                // Deletion then runs only if the oldest closed year is Y-4 or earlier. A negative
                // retention count is treated as 0.
                if (DeleteFromYear >= min)
                {
                    // The cutoff is the last day of DeleteFromYear; every delete below uses <=, so
                    // rows dated on that day are removed too.
                    DateTime DeleteTo = new DateTime(DeleteFromYear, 12, 31);
                    // Rows are matched on their end or shift date, so an absence that ends after
                    // the cutoff stays even if it began before it.
                    DbConnection.Current.nonquery("delete from zefAnwesenheit where dateSchichttag<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");
                    DbConnection.Current.nonquery("delete from fehlzeit where dateBis<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");
                    DbConnection.Current.nonquery("delete from urlaub where dateBis<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");
                    DbConnection.Current.nonquery("delete from krankmeldungen where dateBis<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");

                    // Shift days and shift assignments are removed by the end of their validity.
                    DbConnection.Current.nonquery("delete from schichttag where dateGueltigBis<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");
                    DbConnection.Current.nonquery("delete from schichtzuordnung where dateGueltigBis<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");

                    DbConnection.Current.nonquery("delete from zeitwirtschaftmeldung where dateSchichttag<='" + DbConnection.DateTimeToDBString(DeleteTo) + "'");
                    // Returns true once the deletes have run; false means no closed year is old
                    // enough and nothing was touched.
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                // Undo the partial deletes, then rethrow the original exception to the caller.
                eg.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Ermöglicht das zurücksetzen der gesamten ZW-Daten
        /// </summary>
        public static bool ResetZeitwirtschaft(bool NurMonatskonten)
        {
            // One connection reference is shared by all statements so they run in the same
            // transaction.
            DbConnection conn = DbConnection.Current;
            using (var eg = Transaction.Wrap(conn))
            {
                try
                {
                    // With NurMonatskonten set, only the monthly account rows are removed and all
                    // other time data stays.
                    if (NurMonatskonten)
                    {
                        conn.nonquery("delete from pmonatskonto");
                    }
                    else
                    {
                        // Clears the closing references and carried-over balances on employees and
                        // temporary workers, so they point at the closing rows with ID 0 that are
                        // kept below.
                        conn.nonquery("update personal     set pJahresabschlussID=0, pmonatsabschlussid=0, fpStundenvortrag=0, krankVortrag=0, fpRestVJ=0, fpVerfallenerUrl=0");
                        conn.nonquery("update leiharbeiter set pJahresabschlussID=0, pmonatsabschlussid=0, fpStundenvortrag=0");

                        // Removes all attendance and absence records without any date filter.
                        conn.nonquery("delete from zefAnwesenheit");
                        conn.nonquery("delete from krankmeldungen");
                        conn.nonquery("delete from urlaub");
                        conn.nonquery("delete from fehlzeit");
                        // Keeps only the closing row with ID 0 and blanks its year and flag; the
                        // monthly closings get the same treatment below.
                        conn.nonquery("delete from pjahresabschluss where pJahresabschlussID != 0");
                        conn.nonquery("update pjahresabschluss set Jahr=0, bverfallen=0");
                        conn.nonquery("delete from pmonatsabschluss where pmonatsabschlussid != 0");
                        conn.nonquery("update pmonatsabschluss set eMonat=0, Jahr=0");
                        //Daten Stundemachnzeigen am aktuellen Monatskonto des Personals löschen
                        conn.nonquery("delete from pmonatskonto");
                        // Corrections and time-tracking messages are emptied as well.
                        conn.nonquery("delete from pkorrektur");
                        conn.nonquery("delete from zeitwirtschaftmeldung");
                    }

                    // Reached only when every statement succeeded; failures leave through the
                    // rethrow.
                    return true;
                }
                catch
                {
                    eg.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Ermöglicht das zurücksetzen der ZW-Daten vor dem angegebenen Datum
        /// </summary>
        public static bool ResetZeitwirtschaftTeilweise(DateTime Von, Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int PersonalID, bool AllePersonal)
        {
            DbConnection conn = DbConnection.Current;
            using (var eg = Transaction.Wrap(conn))
            {
                try
                {
                    // An empty filter means every person; otherwise it is an AND clause appended
                    // to the statements that use SQL_P.
                    string SQL_P = string.Empty;
                    //Mensch bestimmen
                    if(AllePersonal == false)
                    {
                        // Temporary workers are matched by LeiharbeiterID and every other type by
                        // PersonalID. Example: a Leiharbeiter with ID 7 gives " AND
                        // LeiharbeiterID = 7".
                        SQL_P = " AND " + ((RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter) ? " LeiharbeiterID = " : " PersonalID = ") + PersonalID;
                    }

                    //Anwesenheit löschen 
                    conn.nonquery("delete from zefAnwesenheit WHERE  dateschichttag < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + SQL_P);

                    //Zeitwirtschaft Personaleinrichtung löschen
                    if (AllePersonal == false && RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter)
                    {
                        // For one employee, sick notes, vacations and absences ending before Von
                        // are removed for that person only; for one person of any other type these
                        // three tables are not touched.
                        conn.nonquery("delete from krankmeldungen WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + SQL_P);
                        conn.nonquery("delete from urlaub WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + SQL_P);
                        conn.nonquery("delete from fehlzeit WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + SQL_P);
                    }
                    else if (AllePersonal)
                    {
                        // For everyone, the same three deletes run without a person filter.
                        conn.nonquery("delete from krankmeldungen WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                        conn.nonquery("delete from urlaub WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                        conn.nonquery("delete from fehlzeit WHERE  dateBis < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                    }

                    // SQL's AND binds before OR, so this removes every earlier year plus the
                    // months before Von's month in Von's year; for example, Von in month 3 removes
                    // months 1 and 2 of that year. The person filter here uses the persid column
                    // with PersonalID, whatever the RessourceTyp.
                    conn.nonquery("delete from pmonatskonto WHERE  (eMonat < " + Von.Month +" AND Jahr = " + Von.Year +" OR Jahr < " + Von.Year + ")" + (AllePersonal ? "" : " AND persid = " + PersonalID));
                    // Same month rule, but filtered with SQL_P, so a temporary worker is matched
                    // by LeiharbeiterID here.
                    conn.nonquery("delete from pkorrektur WHERE  (eMonat < " + Von.Month + " AND Jahr = " + Von.Year + " OR Jahr < " + Von.Year + ")" + SQL_P);
                    // Only messages dated strictly before Von are deleted, so the day Von itself
                    // is kept, as for attendance above.
                    conn.nonquery("delete from zeitwirtschaftmeldung WHERE  dateschichttag < " + DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + SQL_P);

                    return true;
                }
                catch
                {
                    eg.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the shared instance on first use and returns the same object until ResetCache
        /// runs.
        /// </summary>
        public static PersonalEinrichtung GetPersonalEinrichtung()
        {
            if (personaleinrichtung == null)
                personaleinrichtung = new PersonalEinrichtung();
            return personaleinrichtung;
        }

        /// <summary>
        /// Drops the shared instance so the next GetPersonalEinrichtung call builds a new one.
        /// </summary>
        public static void ResetCache()
        {
            personaleinrichtung = null;
        }
    }
}
