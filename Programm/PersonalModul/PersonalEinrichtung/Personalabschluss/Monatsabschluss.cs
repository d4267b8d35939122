/*
 * Manages the monthly staff closing. Each row of pmonatsabschluss names a year and month, and the
 * latest such row fixes the running month that GetLfdMonat reports. ErstabschlussFestlegen seeds
 * that state through the rows with ID 0. ShowMonatsabschlussDialog works out which month may be
 * closed next, using every active person's last closed month from Personalabschluss.
 * PersonAbschließen then closes one person inside a transaction: it computes and saves their
 * Monatskonto and moves their own closing pointer forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daten.Basis;
using Daten.Mgmt.Personal;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PersonalModul.PersonalEinrichtung.Personalabschluss;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PersonalModul.PersonalEinrichtung.Personalabschluss
{
    /// <summary>Ein Monatsabschluss bezieht sich auf den Monat, in dem man abschließt.
    /// Abgeschlossen wird für den jeweils folgenden Monat.</summary>
    public class Monatsabschluss : Datensatz
    {
        public int Jahr { get; private set; }
        public Monat Monat { get; private set; }
        /// <summary>
        /// The row with ID 0 is the seed row written by ErstabschlussFestlegen, and it also serves
        /// as the first closing.
        /// </summary>
        public bool IsErstabschluss => ID == 0;

        public static TableDefinition Table { get; } = new TableDefinition("pmonatsabschluss", "PMonatsabschlussID", Translate("Monatsabschluss"));
        public override TableDefinition TableDefinition => Table;

        /// <summary>
        /// This is the first day of the closing month. The same value is compared against a
        /// person's Abschlussmonat.
        /// </summary>
        public DateTime JahrMonat => new DateTime(Jahr, Monat.ID, 1);

        /// <summary>Abschlussmonat ist der Monat, für der abgeschlossen wird.</summary>
        public Monatsabschluss(int Jahr, Monat Monat) : base(null)
        {
            this.Jahr = Jahr;
            this.Monat = Monat ?? throw new ArgumentNullException(nameof(Monat));
            // This looks up an existing row for this year and month. If none exists, ID keeps its
            // default and the object counts as new until it is saved.
            var id = dbConn.getScalar("select PMonatsabschlussID from PMonatsabschluss where Jahr=" + Jahr + " and eMonat=" + Monat.ID);
            if (id != null) ID = Convert.ToInt32(id);
        }

        /// <summary>
        /// The row is loaded from the database only if the year or the month is missing. Load
        /// passes both, so reading a list needs no extra query per row.
        /// </summary>
        public Monatsabschluss(int ID, int? Jahr, Monat Monat) : base(ID, Jahr == null || Monat == null, null)
        {
            this.ID = ID;
            if (Jahr != null && Monat != null)
            {
                this.Jahr = Jahr.Value;
                this.Monat = Monat;
            }
        }

        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
                       {
                             new Parameter("Jahr", Jahr),
                             new Parameter("eMonat", Monat),
                       };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            Jahr = rd.GetInt32("Jahr");
            Monat = EnumWrapper.GetByID<Monat>(rd.GetInt32("eMonat"));
        }

        public void PersonAbschließen(PersonalBase PersonalBase)
        {
            // The ID must exist before a person can point at this closing through
            // MonatsabschlussID.
            if (IsNew)
                throw new ArgumentException("Der Monatsabschluss muss zuerst gespeichert werden.");
            if (PersonalBase.Abschlussmonat == null)
                throw new Exception("Der Erstabschluss wurde noch nicht festgelegt.".Translate());
            // Only months after the person's last closed month are accepted. If the person has
            // closed up to month M, closing M itself or any earlier month fails, and the message
            // names M+1 as that person's running month.
            if (PersonalBase.Abschlussmonat >= new DateTime(Jahr, Monat.ID, 1))
                throw new Exception("Der lfd. Monat für {0} ist {1}. Der Monatsabschluss {2} ist nicht möglich.".Translate(PersonalBase.VollName,
                    PersonalBase.Abschlussmonat.Value.AddMonths(1).ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                    new DateTime(Jahr, Monat.ID, 1).ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
            using (Transaction tx = Transaction.Wrap(DatabaseLibrary.DbConnection.Current))
            {
                try
                {
                    Monatskonto mk = new Monatskonto(PersonalBase.RessourceTyp, PersonalBase.ID, Jahr, Monat);
                    // The work time account is computed and saved before the person's pointer is
                    // moved. Both writes belong to the same transaction.
                    mk.ZeitkontoBerechnen();
                    mk.Save();
                    // The person must be in edit mode to be saved. The finally block leaves edit
                    // mode even when Save throws.
                    PersonalBase.QueryEditmode();
                    try
                    {
                        PersonalBase.MonatsabschlussID = ID;
                        PersonalBase.Abschlussmonat = new DateTime(Jahr, Monat.ID, 1);
                        PersonalBase.Save();
                    }
                    finally
                    {
                        PersonalBase.LeaveEditmode();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure rolls back both the account and the pointer change. The
                    // exception is then rethrown with the person's name and the original message.
                    tx.Rollback();
                    throw new Exception("Fehler beim Monatsabschluss von {0}: {1}".Translate(PersonalBase.VollName, ex.Message), ex);
                }
            }
        }

        /// <summary>Prüft, ob der Ersteinrichtungsmonat für die Personalabschlüsse bereits definiert ist.</summary>
        public static bool ErstabschlussFestgelegt()
        {
            // This is true as soon as any closing row has a year above zero.
            return GetLfdMonat() != null;
        }

        /// <summary>Setzt den Ersteinrichtungsmonat für die Personalabschlüsse und definiert somit den laufenden Monat.</summary>
        public static void ErstabschlussFestlegen(DateTime LfdMonat)
        {
            // The running month is LfdMonat, so the seed row receives the month before it. For a
            // LfdMonat in January of year Y, this stores year Y-1 and month 12. The yearly seed
            // row receives the previous year.
            DatabaseLibrary.DbConnection.Current.UpdateValues("pmonatsabschluss", "PMonatsabschlussID=0",
                new Parameter("jahr", LfdMonat.AddMonths(-1).Year),
                new Parameter("eMonat", LfdMonat.AddMonths(-1).Month));
            DatabaseLibrary.DbConnection.Current.UpdateValues("pjahresabschluss", "pJahresabschlussID=0",
                new Parameter("jahr", LfdMonat.AddYears(-1).Year));
        }

        /// <summary>Ruft alle vorhandenen Monatsabschlüsse mit jeweils <see cref="Jahr"/>&gt;=<paramref name="JahrVon"/> und &lt;=<paramref name="JahrBis"/> ab.</summary>
        /// <param name="Limit">Wenn ungleich null, dann wird die Anzahl der Ergebnisse auf diesen Wert gelimitiert.</param>
        public static List<Monatsabschluss> Load(int JahrVon = 1, int JahrBis = 9999, int? Limit = null)
        {
            List<Monatsabschluss> ma = new List<Monatsabschluss>();
            DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;
            // Rows come sorted by year and then month. When Limit is null, null is concatenated,
            // which appends nothing, so no LIMIT clause is added.
            DatabaseLibrary.IDataReaderEx rdr = dbConn.getResultReaderEx(" SELECT * FROM PMonatsabschluss WHERE jahr >=" + JahrVon.ToString() + " AND jahr <=" + JahrBis.ToString()
                                                            + " ORDER BY jahr, eMonat"
                                                            + (Limit == null ? null : " LIMIT " + Limit.ToString()));
            using (rdr)
                while (rdr.Read())
                    ma.Add(new PersonalModul.PersonalEinrichtung.Personalabschluss.Monatsabschluss(rdr.GetInt32("PMonatsabschlussID"), rdr.GetInt32("jahr"), EnumWrapper.GetByID<Monat>(rdr.GetInt32("eMonat"))));
            return ma;
        }

        public static Monatsabschluss GetLetzterMonatsabschluss()
        {
            var lfdMonat = GetLfdMonat();
            // The last closing is the month before the running month. The two-argument constructor
            // finds that month's row ID.
            if (lfdMonat != null)
                return new Monatsabschluss((lfdMonat.Value.AddMonths(-1)).Year, (lfdMonat.Value.AddMonths(-1)).Monat());
            return null;
        }

        /// <summary>Holt den Monat, für den der nächste noch nicht bei allen Mitarbeitern gemachte Monatsabschluss durchzuführen ist
        /// und markiert somit den "letzten Monatsabschluss" für alle.</summary>
        public static DateTime? GetLfdMonat()
        {
            // MAKEDATE(Jahr, 1) gives January 1, and adding eMonat-1 months gives the first of the
            // closing month. If the latest row is year Y, month 11, the result is November 1 of Y
            // plus one month, which is December 1 of Y. With no row above year zero the result is
            // null.
            return DbConnection.Current.getScalar(" SELECT MAX(DATE_ADD(MAKEDATE(Jahr, 1), INTERVAL eMonat-1 MONTH)) FROM PMonatsabschluss WHERE jahr > 0").ToNullableDateTime()?.AddMonths(+1);
        }

        public static void ShowMonatsabschlussDialog(PersonalBase SelectedPerson = null, List<Mgmt.Kalender.ZeitwirtschaftMeldung> LfdMeldungen = null)
        {
            try
            {
                // This is the selected person's next open month, or null when no person or no
                // closing is given.
                DateTime? letzterAbschlussMonat = SelectedPerson?.Abschlussmonat?.AddMonths(+1);
                var persAbschlüsse = Personalabschluss.GetPersonalabschlüsse();
                var lfdMonat = GetLfdMonat();
                // The `??` binds before `?:`. If any active person's last closing lies two months
                // before the running month, that person still lags one month behind, so the
                // running month minus one becomes the target. Otherwise the target is the running
                // month itself.
                DateTime? gewünschterAbschlussMonat = persAbschlüsse.Where(w => w.Abschlussmonat == (lfdMonat?.AddMonths(-2)))?.Any() ?? false ? lfdMonat?.AddMonths(-1) : lfdMonat;
                if (lfdMonat == null || gewünschterAbschlussMonat == null)
                    throw new Exception("Der Erstabschluss wurde noch nicht festgelegt.".Translate());
                if (letzterAbschlussMonat != null)
                {
                    // A selected person may only work on the target month or the running month.
                    if (letzterAbschlussMonat != gewünschterAbschlussMonat && letzterAbschlussMonat != lfdMonat)
                        throw new Exception("Der Monat {0} kann nicht abgeschlossen werden.".Translate(letzterAbschlussMonat.Value.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                }
                if (gewünschterAbschlussMonat != lfdMonat)
                {
                    // In catch-up mode the user is asked to confirm, unless the selected person is
                    // already at the target month. Any answer other than Yes ends without opening
                    // the dialog.
                    if (letzterAbschlussMonat != gewünschterAbschlussMonat)
                    {
                        if (Daten.VerweisManager.SendMessage("Für den Buchungsmonat {0} wurde noch nicht für alle Mitarbeiter ein Monatsabschluss durchgeführt.\nMöchten Sie das nun nachholen?".Translate(gewünschterAbschlussMonat.Value.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                            S_Achtung, Daten.MessageType.Question, Daten.MessageOptions.YesNo) != Daten.MessageOption.Yes)
                            return;
                    }
                    VerweisManager.Instanz.ShowPersonalabschlussDialog(new Monatsabschluss(gewünschterAbschlussMonat.Value.Year, gewünschterAbschlussMonat.Value.Monat()), persAbschlüsse, SelectedPerson, LfdMeldungen);
                }
                else
                {
                    // A month can only be closed once it is over, measured against the database
                    // server's current date.
                    if (gewünschterAbschlussMonat >= WindowsControlLibrary.Misc.Util.FirstDayInMonth(DatabaseLibrary.DbConnection.Current.GetDate()))
                        throw new Exception("Der lfd. Monat {0} ist noch nicht zu Ende.".Translate(gewünschterAbschlussMonat.Value.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));

                    var lfdJahr = Jahresabschluss.GetLfdJahr();
                    // December of a year beyond the running booking year can only be closed after
                    // that booking year has been closed.
                    if (gewünschterAbschlussMonat.Value.Year >= lfdJahr + 1 && gewünschterAbschlussMonat.Value.Month >= 12)
                        throw new Exception("Sie können für den Monat {0} noch keinen Abschluss durchführen.\nBitte schließen Sie zuerst das laufende Buchungsjahr {1} ab.".Translate(
                            gewünschterAbschlussMonat.Value.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture), lfdJahr));

                    VerweisManager.Instanz.ShowPersonalabschlussDialog(new Monatsabschluss(gewünschterAbschlussMonat.Value.Year, gewünschterAbschlussMonat.Value.Monat()), persAbschlüsse, SelectedPerson, LfdMeldungen);
                }
            }
            catch (Exception ex)
            {
                // Every error in this method, including the rule checks above, is shown to the
                // user rather than thrown to the caller.
                Daten.VerweisManager.SendException(ex);
            }
        }
    }

}
