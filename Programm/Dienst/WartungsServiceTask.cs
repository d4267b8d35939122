/*
 * Runs a fixed list of database cleanup and correction jobs at most once per calendar day, outside
 * the client's offline window. SetIntervallMinuten refreshes that window and sets a 10-minute
 * interval. Each Run call first checks the date of the last run and then the window, and returns
 * LetzteAusführungErfolgreich if either one blocks the run. Otherwise Run records the current time
 * and passes every job, in list order, through RunTask. RunTask catches and reports each failure,
 * so one failing job does not stop the others. The result is true only if no job threw.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Daten;
using DatabaseLibrary;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Terminierung;
using PersonalModul;
using PersonalModul.PersonalEinrichtung;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace Dienst
{
    public class WartungsServiceTask : ServiceTask
    {
        /// <summary>
        /// This is a property, so it reads DbConnection.Current again on every access instead of
        /// holding one connection.
        /// </summary>
        private DbConnection dbConn => DbConnection.Current;

        /// <summary>
        /// Wartungen laufen nur, wenn es für den Tag noch keine Ausführung gab.
        /// </summary>
        private DateTime letzteTatsächlicheAusführung = DateTime.MinValue;

        public WartungsServiceTask()
            : base(ZephirServiceTyp.WartungsService)
        {
        }

        protected override void SetIntervallMinuten()
        {
            Mandant.Current.Refresh_Offline_Timespan();
            // The interval is fixed at 10 minutes, so Run checks the daily stamp and the offline
            // window about that often.
            IntervallMinuten = 10;
        }

        /// <summary>
        ///  Prüft ob Jobs ausgeführt werden sollen
        /// </summary>
        protected override bool Run()
        {
            // Only the date parts are compared, so once a run has started on a given day, every
            // later call that day returns the stored result without doing any work.
            if (letzteTatsächlicheAusführung.Date == DateTime.Now.Date)
            {
                return LetzteAusführungErfolgreich;
            }

            var offlineStart = Mandant.Current.Offline_BeginTime.TimeOfDay;
            var offlineEnd = Mandant.Current.Offline_EndTime.TimeOfDay;
            // A start time after the end time means the window crosses midnight, for example 22:00
            // to 06:00.
            bool overnightTime = offlineStart > offlineEnd;

            // With a 22:00 to 06:00 window, 23:30 and 05:00 are skipped and 12:00 runs. With a
            // 01:00 to 05:00 window, 03:00 is skipped. Both bounds are exclusive, so a call at
            // exactly the start or end time runs.
            if ((!overnightTime && (DateTime.Now.TimeOfDay > offlineStart && DateTime.Now.TimeOfDay < offlineEnd)) ||
                (overnightTime && (DateTime.Now.TimeOfDay > offlineStart || DateTime.Now.TimeOfDay < offlineEnd)))
            {
                return LetzteAusführungErfolgreich;
            }

            // The stamp is set before any job runs, so a day with failed jobs is not retried until
            // the next day.
            letzteTatsächlicheAusführung = DateTime.Now;

            var success = true;

            // This local function writes to the captured success flag, which lets the loop keep
            // going after an exception while the overall result is still false.
            void RunTask(string taskName, Action task)
            {
                try
                {
                    task.Invoke();
                }
                catch (Exception ex)
                {
                    success = false;
                    VerweisManager.SendException(ex, $"Wartungs-Task '{taskName}' fehlgeschlagen.");
                }
            }

            List<(string, System.Action)> tasks = new List<(string, Action)>
            {
                ("CleanDatabaseLogs", CleanDatabaseLogs),
                ("CleanLeitstand", CleanLeitstand),
                ("CleanZeitwirtschaft", CleanZeitwirtschaft),
                ("CleanAppService", CleanAppService),
                ("KorrigiereDB", KorrigiereDB),
                ("KorrigiereReservierungen", Materialentnahmeschein.KorrigiereReservierungen),
                ("AusgeschiedeneMitarbeiterAlsEntlassenKennzeichnen", Mitarbeiter.AusgeschiedeneMitarbeiterAlsEntlassenKennzeichnen),
                ("ArtikeltendenzEKPaktualisieren", ArtikeltendenzEKPaktualisieren),
                ("BereinigePostbücher", BereinigePostbücher),
            };

            foreach (var (name, task) in tasks)
            {
                RunTask(name, task);
            }

            if (success)
            {
                // This message is sent only on full success, because each failure was already
                // reported through SendException.
                VerweisManager.SendMessage("Alle Wartungs-Tasks erfolgreich ausgeführt.");
            }

            return success;
        }

        #region Wartungs-Tasks

        /// <summary>
        /// Wartung für Messagelog
        /// </summary>
        public void CleanDatabaseLogs()
        {
            // Error entries are never removed here. All other message types are deleted once they
            // are older than six months.
            dbConn.nonquery($@"DELETE
FROM messageLog
WHERE eMessageType != {MessageType.Error.ID}
AND dtLogzeit < DATE_SUB(CURRENT_DATE(), INTERVAL 6 MONTH)");

            // Perflog: nur die letzten 500000 Einträge zurückbehalten, den Rest löschen:
            dbConn.nonquery(@"DELETE
FROM perfLog
WHERE pidx IN
  (SELECT pidx FROM
  (SELECT pidx
   FROM perfLog
   ORDER BY dateZeitstempel DESC
   LIMIT 999999999 OFFSET 500000) x)");
        }

        /// <summary>
        /// Wartung für AppServices
        /// </summary>
        public void CleanAppService()
        {
            // Deletes sessions whose expiration date is today or earlier.
            dbConn.nonquery(@"DELETE FROM appsessions WHERE dateExpiration <= CURRENT_DATE()");
        }

        /// <summary>
        /// Wartung für Leitstandplantafel 
        /// </summary>
        public void CleanLeitstand()
        {
            // Keeps the newest FlsLimitPlanungsvarianten planning-variant boards, ranked by the
            // latest of their creation, edit and check-in times. The huge LIMIT with OFFSET
            // selects everything after those newest rows, and the wrapping derived table x lets
            // MySQL delete from the same table it selects from.
            dbConn.nonquery($@"DELETE
FROM flsplantafel
WHERE FlsPlantafelID IN
  (SELECT FlsPlantafelID FROM
  (SELECT FlsPlantafelID
   FROM flsplantafel
   WHERE ePlantafelTyp = {PPS.Planung.Terminierung.FlsTerminierung.PlantafelTyp.PlanungVariante.ID}
   ORDER BY GREATEST(dtErstellung, dtBearbeitung, IFNULL(dtEinchecken, 1111-12-31)) DESC
   LIMIT 999999999 OFFSET {PPSEinrichtung.GetEinrichtung().FlsLimitPlanungsvarianten}) x)");
        }


        /// <summary>
        /// Wartung für Zeitwirtschaft 
        /// </summary>
        public void CleanZeitwirtschaft()
        {
            // Zeitwirtschaft Bereinigung laufen lassen
            var perZ = PersonalEinrichtung.GetPersonalEinrichtung();
            // Time-tracking cleanup runs only if it is switched on in the personnel setup. The
            // shift cleanup below runs every time.
            if (perZ.AutoBereinigungZeitwirtschaft)
            {
                perZ.BereinigeZeitwirtschaft();
            }

            //Schichtmüll löschen
            DbConnection.Current.nonquery("delete from schichttag where dateGueltigBis < dateGueltigVon");
            // Removes shift assignments whose validity ends before it begins, just as the line
            // above does for shift days.
            DbConnection.Current.nonquery("delete from schichtzuordnung where dateGueltigBis < dateGueltigVon");
        }

        /// <summary>
        /// Korrektur Belegtypen-Bezeichner wird hier einmalig ausgeführt
        /// </summary>
        public void KorrigiereDB()
        {
            // A dbwartung row with version 2.2.12 and type 2 marks the correction as done. If that
            // row exists, nothing happens.
            using (var dbr = dbConn.getResultReaderEx("SELECT WartungID,aBemerkung FROM dbwartung WHERE aVersion='2.2.12' AND eTyp=2"))
            {
                if (!dbr.Read())
                {
                    Parameter[] db = new Parameter[] {
                    new Parameter("eTyp",2),
                    new Parameter("Zeitpunkt",dbConn.GetDateTime(false)),
                    new Parameter("aVersion","2.2.12"),
                    new Parameter("aBemerkung","Korrektur Belegtypen-Bezeichner"),
                };

                    dbConn.InsertValues_ID("dbwartung", db);
                    // The UPDATE statements rename rows that already exist, and the INSERT IGNORE
                    // statements add the same entries where none exist, skipping any that conflict
                    // with an existing key.
                    dbConn.nonquery("UPDATE laufendenummern SET aBez='RüstscheinLB',aBeschreibung='Rüstschein LB' WHERE eKategorie=0 AND Nummernindex=14");
                    dbConn.nonquery("UPDATE laufendenummern SET aBez='EinlagerungKB',aBeschreibung='Einlagerung KB' WHERE eKategorie=6 AND Nummernindex=14");
                    dbConn.nonquery("INSERT IGNORE INTO laufendenummern SET aBez='RüstscheinLB',aBeschreibung='Rüstschein LB',aWert='1',eKategorie=0,Nummernindex=14");
                    dbConn.nonquery("INSERT IGNORE INTO laufendenummern SET aBez='EinlagerungKB',aBeschreibung='Einlagerung KB',aWert='1',eKategorie=6,Nummernindex=14");
                }
            }
        }

        /// <summary>
        /// WZZ997 - Artikelpreise abgleich
        /// </summary>
        private void ArtikeltendenzEKPaktualisieren()
        {
            // Uses the database server's date rather than the local clock.
            DateTime dt = dbConn.GetDate();
            // Copies the tendency price into both fpEKPManuell and fpEP for every variant whose
            // tendency date is today or earlier.
            var query = "UPDATE varianten SET fpEKPManuell = fpTendenz, fpEP = fpTendenz WHERE dateTendenz <= " + DbTools.DateTimeToDBValueApostr(dt);
            DbConnection.Current.nonquery(query);
        }
        #endregion Wartungs-Tasks

        #region Buchungs-Tasks
        /// <summary>
        /// Deletes every post book except ID 1 that has any entry older than the configured number
        /// of years. Dependent rows go first: documents, then access rights, then entries, and
        /// finally the book itself.
        /// </summary>
        private void BereinigePostbücher()
        {
            // Both settings are stored per user and keyed by this type. Deletion is off by
            // default.
            if (User.Current.GetBoolValue(GetType(), "PostbuecherAutomatischLoeschen", false))
            {
                // With the default of 10, a book is deleted if it has an entry dated before today
                // minus 10 years.
                int x = User.Current.GetIntValue(GetType(), "PostbuecherLoeschenAelterAls", 10);

                // Alle Postbücher außer PostbuchID 1 mit Einträgen älter als x Jahre löschen
                foreach (var o in dbConn.getmore("SELECT DISTINCT PostbuchID from posteintraege WHERE PostbuchID<>1 && dateDatum<" + DbTools.DateTimeToDBValueApostr(DateTime.Today.AddYears(-1 * x))))
                {
                    // Dokumente löschen
                    DbConnection.Current.getSingleColumn_Int32("SELECT PosteintragID FROM posteintraege WHERE PostbuchID=" + 
                        ((int)o[0]).ToString()).ForEach(ID => 
                    {
                        // Documents are matched by DOKUMENTENID against each entry ID of the book.
                        dbConn.DeleteMultipleRows("postbuchdokumente", "DOKUMENTENID=" + ID.ToString());
                    });
                    // Zugriff löschen
                    dbConn.DeleteMultipleRows("postbuchuser", "PostbuchID=" + ((int)o[0]).ToString());
                    // Einträge löschen
                    dbConn.DeleteMultipleRows("posteintraege", "PostbuchID=" + ((int)o[0]).ToString());
                    // Postbuch löschen
                    dbConn.DeleteRow("postbuecher", "PostbuchID=" + ((int)o[0]).ToString());
                }
            }
        }



        #endregion Buchungs-Tasks

    }
}
