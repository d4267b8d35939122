/*
 * Static helpers for the vehicle logbook (fahrtenbuch), vehicle reminders and journeys, all
 * working through one shared DbConnection with SQL built by concatenation. UpdateAllEntries chains
 * the odometer readings so each non-cancelled trip starts where the previous one ended. Buchen
 * runs that chain before it marks a month's trips as posted. The reminder checks compare dates and
 * mileage with the reading from GetAktuellenKmStand. The sequence methods reorder trips within a
 * Reise by swapping the Sequence values of neighbouring assignments.
 */
using System;
using System.Collections.Generic;

using DatabaseLibrary;
using FiBuModul;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using Logistik.Fahrtenbücher;

using Fenvito.Dal.Schema;

using Daten;

namespace Logistik.Tools
{
    /// <summary>
    /// Declared abstract, so it is only used through its static members.
    /// </summary>
    public abstract class FBToolkit
    {
        #region verwendete Objekte
        /// <summary>
        /// Captured once when the type is initialised, so every method keeps using this connection
        /// even if DbConnection.Current changes later.
        /// </summary>
        private static DbConnection dbConn = DbConnection.Current;

        /// <summary>
        /// The tax rate of the sales tax key from the FiBu parameters, read once at type
        /// initialisation.
        /// </summary>
        public static readonly decimal StdUST = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SteuerschlüsselVerkauf.Steuersatz;

        #endregion

        public static int AnzahlDerFahrten(int FahrzeugID)
        {
            // Counts all logbook rows of the vehicle, cancelled ones included.
            return Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM fahrtenbuch WHERE FahrzeugID= " + FahrzeugID));
        }

        /// <summary>
        /// Updatet die Kilometerdaten
        /// </summary>
        public static void UpdateAllEntries(int FahrzeugID)
        {
            if (FahrzeugID == 0)
                throw new ArgumentException(Sprachtools.Translate("FahrzeugID nicht gesetzt."));

            // Column 0 is the start reading, column 1 the distance and column 2 the end reading.
            // FahrtenbuchID is the key that lets Update write rows back. Cancelled trips are left
            // out, so the chain runs past them.
            ZephirDataTable dt = new ZephirDataTable(dbConn, "fahrtenbuch", "SELECT fpKmStandAnfang, fpEntfernung, fpKmStandEnde, FahrtenbuchID FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID + " AND bStorniert = 0 ORDER BY datetimeAnkunft ASC", null, false, new string[] { "FahrtenbuchID" });

            for (int i = 0; i < dt.RowCount; i++)
            {
                if (i == 0)
                {
                    // The earliest trip by arrival always starts at the vehicle's fpAnfangsKm.
                    if (Convert.ToDecimal(dbConn.gettext("SELECT fpAnfangsKm FROM fahrzeug WHERE FahrzeugID = " + FahrzeugID)) != (decimal)dt[0, 0])
                        dt[0, 0] = Convert.ToDecimal(dbConn.gettext("SELECT fpAnfangsKm FROM fahrzeug WHERE FahrzeugID = " + FahrzeugID));
                }
                else
                {
                    // Every later trip starts at the end reading of the trip before it.
                    if (dt[i, 0] != dt[i - 1, 2])
                        dt[i, 0] = dt[i - 1, 2];
                }
                // End equals start plus distance. For example, start km 1000 with distances 50 and
                // 30 gives 1000→1050, then 1050→1080.
                if ((decimal)dt[i, 0] + (decimal)dt[i, 1] != (decimal)dt[i, 2])
                    dt[i, 2] = (decimal)dt[i, 0] + (decimal)dt[i, 1];
            }
            // Writes the corrected readings back to fahrtenbuch.
            dt.Update();
        }

        /// <summary>
        /// Beim verbuchen das Feld bVerbucht des Fahrtenbuchs auf "1" setzen.
        /// </summary>
        public static void Buchen(int FahrzeugID, DateTime Zeit)
        {
            string Ende = "";
            string Anfang = MakeDBDateString(new DateTime(Zeit.Year, Zeit.Month, 1));

            // In December the end bound rolls to month 1 of the next year, because Month + 1 would
            // be 13 and the DateTime constructor would throw.
            if (Zeit.Month == 12)
            {
                Ende = MakeDBDateString(new DateTime(Zeit.Year + 1, 1, 1));
            }
            else
            {
                Ende = MakeDBDateString(new DateTime(Zeit.Year, Zeit.Month + 1, 1));
            }

            // Takes every unposted, uncancelled trip arriving before the first day of the
            // following month, so leftovers from earlier months are posted as well. The IDs are
            // read before the recalculation below.
            System.Collections.IList Fahrten = dbConn.getSingleColumn("SELECT FahrtenbuchID FROM fahrtenbuch WHERE bVerbucht = 0 AND bStorniert = 0 AND FahrzeugID = " + FahrzeugID + " AND datetimeAnkunft < '" + Ende + "'");

            // The km chain is corrected before the trips are marked as posted.
            UpdateAllEntries(FahrzeugID);

            dbConn.BeginTransaction_OBSOLETE();
            // One UPDATE per trip, all inside the transaction opened above.
            for (int i = 0; i < Fahrten.Count; i++)
            {
                dbConn.nonquery("UPDATE fahrtenbuch SET bVerbucht = 1 WHERE FahrtenbuchID = " + Fahrten[i]);
            }
            dbConn.Commit_OBSOLETE();
        }

        /// <summary>
        /// Überprüft ob eine Erinnerung für ein bestimmtes Fahrzeug angezeigt werden soll.
        /// </summary>
        /// <returns>Liste mit FehlzeugErinnerungsID</returns>
        public static List<int> CheckErinnerung(int FahrzeugID)
        {
            // eArt 0 is due by date, 1 by mileage, 2 by date and mileage, 3 by date or mileage.
            // Only reminders with eAnzeigen = 1 are considered, and the current reading is fetched
            // once for all four queries.
            decimal akmStand = GetAktuellenKmStand(FahrzeugID);
            System.Collections.IList tExp = dbConn.getSingleColumn("SELECT FahrzeugErinnerungID FROM fahrzeugerinnerung WHERE eAnzeigen = 1 AND eArt = 0 AND FahrzeugID = " + FahrzeugID + " AND dateErinnerungsdatum <= '" + MakeDBDateString(dbConn.GetDateTime()) + "'");
            System.Collections.IList kmExp = dbConn.getSingleColumn("SELECT FahrzeugErinnerungID FROM fahrzeugerinnerung WHERE eAnzeigen = 1 AND eArt = 1 AND FahrzeugID = " + FahrzeugID + " AND fpKmStand <= '" + akmStand + "'");
            System.Collections.IList kmDatumExp = dbConn.getSingleColumn("SELECT FahrzeugErinnerungID FROM fahrzeugerinnerung WHERE eAnzeigen = 1 AND eArt = 2 AND FahrzeugID = " + FahrzeugID + " AND (dateErinnerungsdatum <= '" + MakeDBDateString(dbConn.GetDateTime()) + "' AND fpKmStand <= '" + akmStand + "')");
            System.Collections.IList kmOderDatumExp = dbConn.getSingleColumn("SELECT FahrzeugErinnerungID FROM fahrzeugerinnerung WHERE eAnzeigen = 1 AND eArt = 3 AND FahrzeugID = " + FahrzeugID + " AND (dateErinnerungsdatum <= '" + MakeDBDateString(dbConn.GetDateTime()) + "' OR fpKmStand <= '" + akmStand + "')");
            // The IDs are appended in eArt order 0 to 3.
            List<int> Liste = new List<int>();
            foreach (string s in tExp)
            {
                Liste.Add(Convert.ToInt32(s));
            }
            foreach (string s in kmExp)
            {
                Liste.Add(Convert.ToInt32(s));
            }
            foreach (string s in kmDatumExp)
            {
                Liste.Add(Convert.ToInt32(s));
            }
            foreach (string s in kmOderDatumExp)
            {
                Liste.Add(Convert.ToInt32(s));
            }
            return Liste;
        }


        /// <summary>
        /// Holt die Fahrernamen aller Fahrzeuge.
        /// </summary>
        public static List<Fahrerdaten> GetFahrernamen()
        {
            // FahrzeugID 0 means no vehicle filter.
            return GetFahrernamen(0);
        }

        /// <summary>
        /// Holt die Fahrernamen des gewählten Fahrzeugs.
        /// </summary>
        public static List<Fahrerdaten> GetFahrernamen(int FahrzeugID)
        {
            List<Fahrerdaten> Fahrerliste = new List<Fahrerdaten>();

            System.Collections.IList ListePersonalIDs;
            System.Collections.IList ListeLeiharbeiterIDs;
            // With a vehicle ID, only drivers who appear in that vehicle's trips are collected.
            if (FahrzeugID != 0)
            {
                ListePersonalIDs = dbConn.getSingleColumn("SELECT DISTINCT PersID FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID);
                ListeLeiharbeiterIDs = dbConn.getSingleColumn("SELECT DISTINCT LeihArbID FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID);
            }
            else
            {
                ListePersonalIDs = dbConn.getSingleColumn("SELECT DISTINCT PersID FROM fahrtenbuch");
                ListeLeiharbeiterIDs = dbConn.getSingleColumn("SELECT DISTINCT LeihArbID FROM fahrtenbuch");
            }

            for (int i = 0; i < ListePersonalIDs.Count; i++)
            {
                // DISTINCT can return a null entry for rows without this kind of driver; that
                // entry is skipped.
                if (ListePersonalIDs[i] != null)
                {
                    Fahrerdaten Fahrer = new Fahrerdaten();
                    // The name is built as first name, a space, then surname.
                    Fahrer.Name = dbConn.gettext("SELECT CONCAT(aVName,' ', aName) FROM personal WHERE PersID = " + ListePersonalIDs[i]);
                    // IsPersonal tells which table the ID refers to, since staff and temporary
                    // workers come from separate tables.
                    Fahrer.IsPersonal = true;
                    Fahrer.ID = Convert.ToInt32(ListePersonalIDs[i]);
                    Fahrerliste.Add(Fahrer);
                }
            }

            // Temporary workers are appended after all staff entries.
            for (int i = 0; i < ListeLeiharbeiterIDs.Count; i++)
            {
                if (ListeLeiharbeiterIDs[i] != null)
                {
                    Fahrerdaten Fahrer = new Fahrerdaten();
                    Fahrer.Name = dbConn.gettext("SELECT CONCAT(aVName,' ', aName) FROM leiharbeiter WHERE LeihArbID = " + ListeLeiharbeiterIDs[i]);
                    Fahrer.IsPersonal = false;
                    Fahrer.ID = Convert.ToInt32(ListeLeiharbeiterIDs[i]);
                    Fahrerliste.Add(Fahrer);
                }
            }

            return Fahrerliste;
        }

        /// <summary>
        /// Holt die Ankunftszeit eines Fahrtenbucheintrags.
        /// </summary>
        public static DateTime GetAnkunftszeit(int FahrtenbuchID)
        {
            // Reads the arrival time of one entry and converts it to a DateTime.
            return Convert.ToDateTime(dbConn.gettext("SELECT datetimeAnkunft FROM fahrtenbuch WHERE FahrtenbuchID = " + FahrtenbuchID));
        }

        /// <summary>
        /// Holt den aktuellen Kilometerstand eines Fahrzeugs.
        /// </summary>
        public static decimal GetAktuellenKmStand(int FahrzeugID)
        {
            // If the vehicle has any non-cancelled trip, the highest end reading counts. Otherwise
            // the vehicle's starting km is used, e.g. 12000 for a vehicle with no trips yet.
            if (dbConn.gettext("SELECT COUNT(*) FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID + " AND bStorniert = 0") != "0")
            {
                return Convert.ToDecimal(dbConn.gettext("SELECT MAX(fpKmStandEnde) FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID + " AND bStorniert = 0"));
            }
            else
            {
                return Convert.ToDecimal(dbConn.gettext("SELECT fpAnfangsKm FROM fahrzeug WHERE FahrzeugID = " + FahrzeugID));
            }
        }

        /// <summary>
        /// Löscht erledigte Erinnerungen und deaktiviert die Anzeige der übrigen gewählten Erinnerungen.
        /// </summary>
        public static void ErinnerungenUpdaten(List<int> Erledigt, List<int> DontShow)
        {
            // Deleting and hiding happen in one transaction.
            dbConn.BeginTransaction_OBSOLETE();
            if (Erledigt.Count > 0)
            {
                foreach (int i in Erledigt)
                {
                    // Finished reminders are removed entirely.
                    dbConn.nonquery("DELETE FROM fahrzeugerinnerung WHERE FahrzeugErinnerungID = " + i);
                }
            }
            if (DontShow.Count > 0)
            {
                foreach (int i in DontShow)
                {
                    // Hidden reminders stay stored with eAnzeigen = 0, so CheckErinnerung no
                    // longer returns them, and their linked termine rows are deleted.
                    dbConn.nonquery("UPDATE fahrzeugerinnerung SET eAnzeigen = 0 WHERE FahrzeugErinnerungID = " + i);
                    dbConn.nonquery("DELETE FROM termine WHERE FahrzeugErinnerungID =" + i);
                }
            }
            dbConn.Commit_OBSOLETE();
        }

        /// <summary>
        /// Erstellt eine Datenbankkompatible Date-String
        /// </summary>
        public static string MakeDBDateString(DateTime Zeit)
        {
            // Joins the parts with hyphens and no zero padding, so month 3 appears as "3" and not
            // "03".
            return Zeit.Year + "-" + Zeit.Month + "-" + Zeit.Day + "-" + Zeit.Hour + "-" + Zeit.Minute + "-" + Zeit.Second;
        }

        /// <summary>
        /// Holt die Aktuelle Währung.
        /// </summary>
        public static string GetWährung()
        {
            // Currency code of the current client (Mandant).
            return Mandant.Current.Währung.WKZ;
        }

        /// <summary>
        /// Holt Routen. Suchkriterium ist ein Teil eines Ortes.
        /// </summary>
        public static Route[] GetRouten(string VonOrt, string NachOrt)
        {
            // Matches substrings of origin and destination and sorts by distance, shortest route
            // first. DISTINCT runs over the five selected columns.
            ZephirDataTable dt = new ZephirDataTable(dbConn, "SELECT DISTINCT aRoute, fpEntfernung, aNachPLZ, aNachOrt ,aNachStrasse FROM fahrzeugroute WHERE aVonOrt LIKE '%" + EscapeSqlText(VonOrt) + "%' AND aNachOrt LIKE '%" + EscapeSqlText(NachOrt) + "%' ORDER BY fpEntfernung ASC");
            Route[] Result = new Route[dt.RowCount];
            int ix = 0;
            for (int i = 0; i < dt.RowCount; i++)
            {
                // Each Route is created for the current user and filled from the columns in select
                // order.
                Result[ix] = new Route(User.Current);
                Result[ix].Entfernung = (decimal)dt[i, 1];
                Result[ix].aRoute = dt[i, 0].ToString();
                Result[ix].NachPLZ = dt[i, 2].ToString();
                Result[ix].NachOrt = dt[i, 3].ToString();
                Result[ix].NachStrasse = dt[i, 4].ToString();
                ix++;
            }
            return Result;
        }

        /// <summary>
        /// Maskiert einen Text für die Verwendung in einem SQL-String.
        /// </summary>
        private static string EscapeSqlText(string Text)
        {
            // A null search text becomes empty, so the pattern is just '%%'.
            if (Text == null)
                return "";
            // Backslashes are doubled and single quotes doubled, so O'Hara becomes O''Hara.
            return Text.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Macht die Stornierung eines Fahrtenbucheintrags rückgängig.
        /// </summary>
        public static void StornoRückgängig(int ID)
        {
            dbConn.BeginTransaction_OBSOLETE();
            // Clearing bStorniert makes the trip count again in every query that filters on
            // bStorniert = 0, such as UpdateAllEntries.
            dbConn.nonquery("UPDATE fahrtenbuch SET bStorniert = 0 WHERE FahrtenbuchID = " + ID);
            dbConn.Commit_OBSOLETE();
        }

        /// <summary>
        /// Prüft ob Fahrt Zeiten sich mit den Bereich einer anderen Fahrt überschneiden.
        /// </summary>
        public static bool CheckFahrtzeit(int FahrzeugID, DateTime Anfang, DateTime Ende, int FahrtenbuchID = 0)
        {
            if (FahrzeugID == 0)
                throw new ArgumentException(Sprachtools.Translate("FahrzeugID nicht gesetzt."));

            DateTime FahrtenbuchAnfang = new DateTime(); DateTime FahrtenbuchEnde = new DateTime();

            // Only unposted, uncancelled trips of the vehicle are checked against.
            ZephirDataTable dt = new ZephirDataTable(DbConnection.Current, "SELECT datetimeAbfahrt, datetimeAnkunft, FahrtenbuchID FROM fahrtenbuch WHERE bStorniert = 0 AND bVerbucht = 0 AND FahrzeugID = " + FahrzeugID);

            // Darf nicht Anfangen, Vorhanden Fahrten aufzugreifen.
            for (int i = 0; i < dt.RowCount; i++)
            {
                FahrtenbuchAnfang = Convert.ToDateTime(dt[i, 0]);
                FahrtenbuchEnde = Convert.ToDateTime(dt[i, 1]);
                // This is a strict interval overlap test. The row with the given FahrtenbuchID is
                // skipped, so an edited trip is not compared with itself. With an existing trip
                // from 8:00 to 10:00, a new one from 10:00 to 11:00 does not overlap, while one
                // from 9:00 to 11:00 does.
                if (Anfang < FahrtenbuchEnde &&
                    Ende > FahrtenbuchAnfang && Convert.ToInt32(dt[i, 2]) != FahrtenbuchID)
                {
                    // Dürfen sich aber andocken
                    if (Anfang != FahrtenbuchEnde && Ende != FahrtenbuchAnfang)
                    {
                        // The method returns at the first conflicting trip.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Kopiert alle Felder der Quelle in die Ziel
        /// </summary>
        public static void CopyFields(Fahrtenbuch Quelle, Fahrtenbuch Ziel)
        {
            // Copies field by field. Ziel's own objects keep their identity.
            Ziel.Abfahrt = Quelle.Abfahrt;
            Ziel.Ankunft = Quelle.Ankunft;
            Ziel.Bemerkungen = Quelle.Bemerkungen;
            Ziel.Entfernung = Quelle.Entfernung;
            Ziel.Fahrername = Quelle.Fahrername;
            Ziel.Fahrervorname = Quelle.Fahrervorname;
            Ziel.Fahrzeugid = Quelle.Fahrzeugid;
            Ziel.Fremdid = Quelle.Fremdid;
            Ziel.KmStandAnfang = Quelle.KmStandAnfang;
            Ziel.KmStandEnde = Quelle.KmStandEnde;
            Ziel.NachOrt = Quelle.NachOrt;
            // Addresses are taken over into Ziel's existing address objects instead of sharing
            // Quelle's references.
            Ziel.AnschriftVon.Übernehmen( Quelle.AnschriftVon );
            Ziel.AnschriftNach.Übernehmen( Quelle.AnschriftNach );
            Ziel.Nutzung = Quelle.Nutzung;
            Ziel.Nutzungsid = Quelle.Nutzungsid;
            Ziel.Personalid = Quelle.Personalid;
            Ziel.RoutenID = Quelle.RoutenID;
            Ziel.Storniert = Quelle.Storniert;
            Ziel.VonOrt = Quelle.VonOrt;
            Ziel.Verbucht = Quelle.Verbucht;
        }

        /// <summary>
        /// Holt die Fahrtzeit.
        /// </summary>
        public static TimeSpan GetFahrtzeit(int ReiseID)
        {
            TimeSpan Fahrtzeit = new TimeSpan(0);
            // time() reduces each assignment's datetimeFahrtzeit to its time of day.
            using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT time(datetimeFahrtzeit) AS zeit FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + ReiseID))
            {
                while (RD.Read())
                {
                    // Hours, minutes and seconds are added up, e.g. 1:30:00 plus 0:45:00 gives
                    // 2:15:00. With no rows the result is zero.
                    Fahrtzeit = Fahrtzeit.Add(new TimeSpan(RD.GetZephirDate("zeit").Datum.Hour, RD.GetZephirDate("zeit").Datum.Minute, RD.GetZephirDate("zeit").Datum.Second));
                }
            }
            return Fahrtzeit;
        }

        /// <summary>
        /// Holt die ID des nächsten noch nicht verbuchten Fahrtenbucheintrag, beginnend mit dem ältesten.
        /// </summary>
        public static int GetNextBuchungsID(int FahrzeugID)
        {
            // Returns the unposted, uncancelled trip with the earliest arrival.
            return Convert.ToInt32(dbConn.gettext("SELECT FahrtenbuchID FROM fahrtenbuch WHERE FahrzeugID = " + FahrzeugID + " AND bVerbucht = 0 AND bStorniert = 0 ORDER BY datetimeAnkunft ASC LIMIT 1"));
        }

        /// <summary>
        /// Holt die nächste freie Stelle des Sequencefeldes abhängig von der ReiseID
        /// </summary>
        public static int GetNextSequence(int ReiseID)
        {
            // One more than the highest Sequence of the journey, e.g. 1, 2, 3 gives 4.
            return Convert.ToInt32(dbConn.gettext("SELECT MAX(Sequence) FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + ReiseID)) + 1;
        }

        /// <summary>
        /// Bewegt die gewählte Fahrt um 1 auf.
        /// </summary>
        public static void MoveSequenceUp(Reisen.Reise Rei, int ReiseFahrtID)
        {
            Logistik.Reisen.ReiseFahrt Founder = new Logistik.Reisen.ReiseFahrt(Rei, ReiseFahrtID);
            // The lowest Sequence of the journey marks the first trip, which cannot move up.
            int MIN = Convert.ToInt32(dbConn.gettext("SELECT MIN(Sequence) FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + Rei.ID));
            if (Founder.Sequence > MIN)
            {
                // Descending order with LIMIT 1 picks the direct predecessor, even when sequence
                // numbers have gaps.
                int PreviousID = Convert.ToInt32(dbConn.gettext("SELECT FahrtenbuchReiseZuordnungID FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + Rei.ID + " AND Sequence < " + Founder.Sequence + " GROUP BY Sequence DESC LIMIT 1"));
                Logistik.Reisen.ReiseFahrt Afterer = new Logistik.Reisen.ReiseFahrt(Rei, PreviousID);
                // The two Sequence values are swapped through a temporary variable. With sequences
                // 1, 3, 7, moving 7 up gives it 3 and the other trip 7.
                int Herhoch = Founder.Sequence;
                Founder.Sequence = Afterer.Sequence;
                Afterer.Sequence = Herhoch;
                // Both assignments are saved separately, one after the other.
                Founder.Save();
                Afterer.Save();
            }
            else
            {
                // At the boundary, a warning message is shown instead of an exception being
                // thrown.
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Diese Fahrt ist bereits die Erste der Reise."), Sprachtools.S_Fehler, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Bewegt die gewählte Fahrt um 1 ab.
        /// </summary>
        public static void MoveSequenceDown(Reisen.Reise Rei, int ReiseFahrtID)
        {
            Logistik.Reisen.ReiseFahrt Founder = new Logistik.Reisen.ReiseFahrt(Rei, ReiseFahrtID);
            // The highest Sequence marks the last trip, which cannot move down.
            int MAX = Convert.ToInt32(dbConn.gettext("SELECT MAX(Sequence) FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + Rei.ID));
            if (Founder.Sequence < MAX)
            {
                // Ascending order with LIMIT 1 picks the direct successor.
                int NextID = Convert.ToInt32(dbConn.gettext("SELECT FahrtenbuchReiseZuordnungID FROM fahrtenbuchreisezuordnung WHERE ReiseID = " + Rei.ID + " AND Sequence > " + Founder.Sequence + " GROUP BY Sequence ASC LIMIT 1"));
                Logistik.Reisen.ReiseFahrt Afterer = new Logistik.Reisen.ReiseFahrt(Rei, NextID);
                // Same swap as in MoveSequenceUp, mirrored toward the end of the journey.
                int Herhoch = Founder.Sequence;
                Founder.Sequence = Afterer.Sequence;
                Afterer.Sequence = Herhoch;
                Founder.Save();
                Afterer.Save();
            }
            else
            {
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Diese Fahrt ist bereits die Letzte der Reise."), Sprachtools.S_Fehler, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
