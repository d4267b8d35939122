/*
 * Loads, holds and saves one cached settings record of the personnel module, and runs bulk delete
 * and reset jobs on the time-tracking tables. GetPersonalEinrichtung creates the instance lazily
 * and keeps it until ResetCache drops it. LoadFieldsRaw and GetSaveParameter map the properties to
 * and from columns of the personaleinrichtung table, packing two flags into one small integer and
 * colors into ARGB integers. BereinigeZeitwirtschaft uses the stored retention years to delete old
 * rows, and the two static reset methods clear data either completely or before a given date. Each
 * of those three runs its SQL inside a transaction wrapper that rolls back and rethrows on any
 * exception.
 */
using System;
using System.Data;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using System.Drawing;

namespace PersonalModul.PersonalEinrichtung
{
    /// <summary>
    /// Deletion is blocked, and instances come only from GetPersonalEinrichtung. Callers therefore
    /// share one object until ResetCache forces the next call to build a fresh one.
    /// </summary>
    public class PersonalEinrichtung : LockableDatensatz
    {
        /// <summary>
        /// Cached instance handed out by GetPersonalEinrichtung. It is null before the first call
        /// and after ResetCache.
        /// </summary>
        private static PersonalEinrichtung personaleinrichtung;

        /// <summary>
        /// Private, so no code outside the class can create a second instance.
        /// </summary>
        private PersonalEinrichtung() : base(1, true) { }

        /// <summary>
        /// Shared by all instances through the TableDefinition override, with EinrichtungID as the
        /// key column and a translated display name.
        /// </summary>
        public static TableDefinition Table { get; } = new TableDefinition("personaleinrichtung", "EinrichtungID", WindowsControlLibrary.Globalization.Sprachtools.Translate("Personal-Einrichtung"));

        /// <summary>
        /// Stored inverted in the second bit of bAutoloeschen: a set bit means false.
        /// </summary>
        public bool AutoPersonalEntlassen { get; set; }
        /// <summary>
        /// Stored in the first bit of bAutoloeschen.
        /// </summary>
        public bool AutoBereinigungZeitwirtschaft { get; set; }
        public DateTime? RestansprücheVerfallsdatum { get; set; }
        /// <summary>
        /// Read as a 16-bit value. BereinigeZeitwirtschaft treats negative values as 0.
        /// </summary>
        public int BereinigungZeitwirtschaftJahre { get; set; }
        public int RalvenorPause1Ab { get; set; }
        public int RalvenorPause2Ab { get; set; }
        public int RalvenorPause1 { get; set; }
        public int RalvenorPause2 { get; set; }
        /// <summary>
        /// All the color properties are saved as Color.ToArgb integers and rebuilt with
        /// Color.FromArgb, so alpha survives the round trip but a named color comes back as a plain
        /// ARGB color.
        /// </summary>
        public Color FeiertagColor { get; set; }
        public Color FreierTagColor { get; set; }
        public Color KrankmeldungColor { get; set; }
        public Color FehlzeitEntschuldigtColor { get; set; }
        public Color FehlzeitStundenabbauColor { get; set; }
        public Color UrlaubColor { get; set; }
        public Color AnwesenheitBegonnenColor { get; set; }
        /// <summary>
        /// Persisted in the column UnterbrechungBegonnenColor, not in a column named after this
        /// property.
        /// </summary>
        public Color UnterbrechungPrivatColor { get; set; }
        public Color UnterbrechungDienstlichColor { get; set; }
        public Color AnwesenheitBeendetColor { get; set; }
        public Color AnwesenheitErwartetColor { get; set; }

        public string RalvenorServer { get; set; }
        /// <summary>
        /// Stored as text. On load, a null value or one that does not parse as a Guid gives null.
        /// </summary>
        public Guid? RalvenorMandantGuid { get; set; }
        public byte[] RalvenorMandantKey { get; set; }
        /// <summary>
        /// Persisted in the column RalvenorServiceIntervallMinuten.
        /// </summary>
        public int RalvenorImportIntervallMinuten { get; set; }
        public int MeldungenIntervallMinuten { get; set; }
        public string LohnprogrammExportPfad { get; set; }
        public int Lohnabrechnungsmonate { get; set; }
        public override TableDefinition TableDefinition { get { return Table; } }

        /// <summary>
        /// Blocks deletion of this record through the base class: every call throws.
        /// </summary>
        public override void Delete()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Parameter names must match the column names that LoadFieldsRaw reads. bAutoloeschen
        /// packs two flags into 0 to 3. For example, cleanup on and dismissal on gives 1+0=1, while
        /// cleanup off and dismissal off gives 0+2=2. eOptionen is always written as 0.
        /// </summary>
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            return new DatabaseLibrary.Parameter[]
            {
                new DatabaseLibrary.Parameter("dateVerfall", RestansprücheVerfallsdatum),
                new DatabaseLibrary.Parameter("bAutoloeschen", (short)((AutoBereinigungZeitwirtschaft?1:0)+(AutoPersonalEntlassen?0:2))),
                new DatabaseLibrary.Parameter("alterDaten", BereinigungZeitwirtschaftJahre),
                new DatabaseLibrary.Parameter("RalvenorPause1Ab", RalvenorPause1Ab),
                new DatabaseLibrary.Parameter("RalvenorPause2Ab", RalvenorPause2Ab),
                new DatabaseLibrary.Parameter("RalvenorPause1", RalvenorPause1),
                new DatabaseLibrary.Parameter("RalvenorPause2", RalvenorPause2),
                new DatabaseLibrary.Parameter("FeiertagColor", FeiertagColor.ToArgb()),
                new DatabaseLibrary.Parameter("FreierTagColor", FreierTagColor.ToArgb()),
                new DatabaseLibrary.Parameter("KrankmeldungColor", KrankmeldungColor.ToArgb()),
                new DatabaseLibrary.Parameter("FehlzeitEntschuldigtColor", FehlzeitEntschuldigtColor.ToArgb()),
                new DatabaseLibrary.Parameter("FehlzeitStundenabbauColor", FehlzeitStundenabbauColor.ToArgb()),
                new DatabaseLibrary.Parameter("UrlaubColor", UrlaubColor.ToArgb()),
                new DatabaseLibrary.Parameter("AnwesenheitBegonnenColor", AnwesenheitBegonnenColor.ToArgb()),
                new DatabaseLibrary.Parameter("UnterbrechungBegonnenColor", UnterbrechungPrivatColor.ToArgb()),
                new DatabaseLibrary.Parameter("UnterbrechungDienstlichColor", UnterbrechungDienstlichColor.ToArgb()),
                new DatabaseLibrary.Parameter("AnwesenheitBeendetColor", AnwesenheitBeendetColor.ToArgb()),
                new DatabaseLibrary.Parameter("AnwesenheitErwartetColor", AnwesenheitErwartetColor.ToArgb()),

                new DatabaseLibrary.Parameter("RalvenorMandantGuid", RalvenorMandantGuid?.ToString()),
                new DatabaseLibrary.Parameter("RalvenorMandantKey", RalvenorMandantKey),
                new DatabaseLibrary.Parameter("RalvenorServer", RalvenorServer),
                new DatabaseLibrary.Parameter("RalvenorServiceIntervallMinuten", RalvenorImportIntervallMinuten),
                new DatabaseLibrary.Parameter("MeldungenIntervallMinuten", MeldungenIntervallMinuten),
                new DatabaseLibrary.Parameter("LohnprogrammExportPfad", LohnprogrammExportPfad),
                new DatabaseLibrary.Parameter("eLohnabrechnungsmonate", Lohnabrechnungsmonate),

                new DatabaseLibrary.Parameter("eOptionen", 0),
            };
        }


        /// <summary>
        /// Reverses GetSaveParameter. For bAutoloeschen, value % 2 gives the cleanup flag and value
        /// / 2 == 0 gives the dismissal flag. A stored 3 therefore loads as cleanup true and
        /// dismissal false.
        /// </summary>
        protected override void LoadFieldsRaw(DatabaseLibrary.IDataReaderEx reader)
        {
            RestansprücheVerfallsdatum = reader.GetNullableDateTime("dateVerfall");
            AutoBereinigungZeitwirtschaft = reader.GetInt16("bAutoloeschen") % 2 == 1;
            AutoPersonalEntlassen = reader.GetInt16("bAutoloeschen") / 2 == 0;
            BereinigungZeitwirtschaftJahre = reader.GetInt16("alterDaten");
            RalvenorPause1 = reader.GetInt16("RalvenorPause1");
            RalvenorPause2 = reader.GetInt16("RalvenorPause2");
            RalvenorPause1Ab = reader.GetInt16("RalvenorPause1Ab");
            RalvenorPause2Ab = reader.GetInt16("RalvenorPause2Ab");
            FeiertagColor = Color.FromArgb(reader.GetInt32("FeiertagColor"));
            FreierTagColor = Color.FromArgb(reader.GetInt32("FreierTagColor"));
            KrankmeldungColor = Color.FromArgb(reader.GetInt32("KrankmeldungColor"));
            FehlzeitEntschuldigtColor = Color.FromArgb(reader.GetInt32("FehlzeitEntschuldigtColor"));
            FehlzeitStundenabbauColor = Color.FromArgb(reader.GetInt32("FehlzeitStundenabbauColor"));
            UrlaubColor = Color.FromArgb(reader.GetInt32("UrlaubColor"));
            AnwesenheitBegonnenColor = Color.FromArgb(reader.GetInt32("AnwesenheitBegonnenColor"));
            UnterbrechungPrivatColor = Color.FromArgb(reader.GetInt32("UnterbrechungBegonnenColor"));
            UnterbrechungDienstlichColor = Color.FromArgb(reader.GetInt32("UnterbrechungDienstlichColor"));
            AnwesenheitBeendetColor = Color.FromArgb(reader.GetInt32("AnwesenheitBeendetColor"));
            AnwesenheitErwartetColor = Color.FromArgb(reader.GetInt32("AnwesenheitErwartetColor"));

            // Both checks are needed: a null column yields null without parsing, and a non-null
            // text that TryParse rejects also yields null instead of throwing.
            RalvenorMandantGuid = reader.IsDBNull("RalvenorMandantGuid") ? null : (Guid.TryParse(reader.GetString("RalvenorMandantGuid"), out Guid g) ? g : null);
            RalvenorMandantKey = reader.IsDBNull("RalvenorMandantKey") ? null : reader.GetBlob("RalvenorMandantKey");
            RalvenorServer = reader.GetString("RalvenorServer");
            RalvenorImportIntervallMinuten = reader.GetInt32("RalvenorServiceIntervallMinuten");
            MeldungenIntervallMinuten = reader.GetInt32("MeldungenIntervallMinuten");
            LohnprogrammExportPfad = reader.GetString("LohnprogrammExportPfad");
            Lohnabrechnungsmonate = reader.GetInt32("eLohnabrechnungsmonate");
            reader.GetInt32("eOptionen");
        }

        /// <summary>
        /// Returns false and deletes nothing when the cutoff year falls before the oldest year in
        /// pjahresabschluss. Otherwise it deletes rows dated on or before 31 December of the cutoff
        /// year from seven tables and returns true. Any failure, including int.Parse on an empty
        /// min or max result, rolls back and rethrows.
        /// </summary>
        public bool BereinigeZeitwirtschaft()
        {
            using (DatabaseLibrary.Transaction tr = DatabaseLibrary.Transaction.Wrap(DatabaseLibrary.DbConnection.Current))
            {
                try
                {
                    var minJahr = int.Parse(DatabaseLibrary.DbConnection.Current.gettext("select min(jahr) from pjahresabschluss"));
                    var maxJahr = int.Parse(DatabaseLibrary.DbConnection.Current.gettext("select max(jahr) from pjahresabschluss"));
                    // The cutoff is one year before the lower of the server's year and the newest
                    // closed year, minus the years to keep. For example, with server year N,
                    // max(jahr) at least N and 2 years kept, lastJahr is N-3.
                    var lastJahr = Math.Min(DatabaseLibrary.DbConnection.Current.GetDate().Year, maxJahr) - 1 - Math.Max(0, BereinigungZeitwirtschaftJahre);

                    if (lastJahr >= minJahr)
                    {
                        var date = new DateTime(lastJahr, 12, 31);
                        // The comparison is <=, so rows dated exactly on the cutoff day are
                        // deleted as well.
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from zefAnwesenheit where dateSchichttag<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from fehlzeit where dateBis<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from urlaub where dateBis<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from krankmeldungen where dateBis<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from schichttag where dateGueltigBis<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from schichtzuordnung where dateGueltigBis<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        DatabaseLibrary.DbConnection.Current.nonquery("delete from zeitwirtschaftmeldung where dateSchichttag<='" + DatabaseLibrary.DbConnection.DateTimeToDBString(date) + "'");
                        return true;
                    }
                    else return false;
                }
                catch
                {
                    tr.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// With NurMonatskonten set, only pmonatskonto is emptied. Otherwise staff balances are
        /// zeroed and all time-tracking history is deleted. Returns true unless a statement throws,
        /// in which case it rolls back and rethrows.
        /// </summary>
        public static bool ResetZeitwirtschaft(bool NurMonatskonten)
        {
            var dbConn = DatabaseLibrary.DbConnection.Current;
            using (DatabaseLibrary.Transaction tr = DatabaseLibrary.Transaction.Wrap(dbConn))
            {
                try
                {
                    if (NurMonatskonten)
                    {
                        dbConn.nonquery("delete from pmonatskonto");
                    }
                    else
                    {
                        // The link columns are set to 0 so that they point at the rows with ID 0,
                        // which the deletes further down keep and reset instead of removing.
                        dbConn.nonquery("update personal     set pJahresabschlussID=0, pmonatsabschlussid=0, fpStundenvortrag=0, krankVortrag=0, fpRestVJ=0, fpVerfallenerUrl=0");
                        dbConn.nonquery("update leiharbeiter set pJahresabschlussID=0, pmonatsabschlussid=0, fpStundenvortrag=0");
                        dbConn.nonquery("delete from zefAnwesenheit");
                        dbConn.nonquery("delete from krankmeldungen");
                        dbConn.nonquery("delete from urlaub");
                        dbConn.nonquery("delete from fehlzeit");
                        // Removing every other row first leaves only ID 0, so the following update
                        // resets just that row.
                        dbConn.nonquery("delete from pjahresabschluss where pJahresabschlussID != 0");
                        dbConn.nonquery("update pjahresabschluss set Jahr=0, bverfallen=0");
                        dbConn.nonquery("delete from pmonatsabschluss where pmonatsabschlussid != 0");
                        dbConn.nonquery("update pmonatsabschluss set eMonat=0, Jahr=0");
                        dbConn.nonquery("delete from pmonatskonto");
                        dbConn.nonquery("delete from pkorrektur");
                        dbConn.nonquery("delete from zeitwirtschaftmeldung");
                    }
                    return true;
                }
                catch
                {
                    tr.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a person's or everyone's time-tracking data dated strictly before Von. Personal
        /// is dereferenced only when AllePersonal is false, so it may be null when AllePersonal is
        /// true.
        /// </summary>
        public static bool ResetZeitwirtschaftTeilweise(DateTime Von, PersonalBase Personal, bool AllePersonal)
        {
            var currentDB = DatabaseLibrary.DbConnection.Current;
            using (DatabaseLibrary.Transaction tr = DatabaseLibrary.Transaction.Wrap(currentDB))
            {
                try
                {
                    var where = String.Empty;
                    // Chooses LeiharbeiterID or PersonalID as the filter column by resource type.
                    // The clause is reused for attendance, corrections and messages.
                    if (!AllePersonal)
                        where = " AND " + (Personal.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter ? " LeiharbeiterID = " : " PersonalID = ") + Personal.ID;

                    currentDB.nonquery("delete from zefAnwesenheit WHERE  dateschichttag < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + where);
                    // Only staff of type Mitarbeiter get the person filter on sickness, leave and
                    // absence. These three tables are cleared before Von for all staff only when
                    // AllePersonal is true.
                    if (!AllePersonal && Personal.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter)
                    {
                        currentDB.nonquery("delete from krankmeldungen WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + where);
                        currentDB.nonquery("delete from urlaub WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + where);
                        currentDB.nonquery("delete from fehlzeit WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + where);
                    }
                    else if (AllePersonal)
                    {
                        currentDB.nonquery("delete from krankmeldungen WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                        currentDB.nonquery("delete from urlaub WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                        currentDB.nonquery("delete from fehlzeit WHERE  dateBis < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date));
                    }
                    // Always filters on persid rather than the type-based clause. It deletes
                    // months before Von's month: for Von in month 3 of year Y, months 1 and 2 of Y
                    // and all earlier years go, and month 3 stays.
                    currentDB.nonquery("delete from pmonatskonto WHERE  (eMonat < " + Von.Month + " AND Jahr = " + Von.Year + " OR Jahr < " + Von.Year + ")" + (AllePersonal ? "" : " AND persid = " + Personal.ID));
                    // Uses the same month and year rule as pmonatskonto, but with the type-based
                    // person clause.
                    currentDB.nonquery("delete from pkorrektur WHERE  (eMonat < " + Von.Month + " AND Jahr = " + Von.Year + " OR Jahr < " + Von.Year + ")" + where);
                    currentDB.nonquery("delete from zeitwirtschaftmeldung WHERE  dateschichttag < " + DatabaseLibrary.DbTools.ValueToDBValue(Von, System.Data.Odbc.OdbcType.Date) + where);
                    return true;
                }
                catch
                {
                    tr.Rollback();
                    throw;
                }
            }
        }


        /// <summary>
        /// Builds the instance on the first call or after ResetCache, and otherwise returns the
        /// cached one.
        /// </summary>
        public static PersonalEinrichtung GetPersonalEinrichtung()
        {
            if (personaleinrichtung == null)
                personaleinrichtung = new PersonalEinrichtung();
            return personaleinrichtung;
        }

        /// <summary>
        /// Discards the cached instance, so the next GetPersonalEinrichtung call returns a new
        /// object.
        /// </summary>
        public static void ResetCache()
        {
            personaleinrichtung = null;
        }
    }
}
