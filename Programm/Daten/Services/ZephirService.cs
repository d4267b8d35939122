/*
 * Maps one row of the zephirService table, keyed by service type, and checks whether the
 * registered services still report in. Instances come either from Laden, which returns one object
 * per row in a dictionary keyed by type, or from the constructor. Save then inserts or updates the
 * row using LadeSpeicherParameter. SetzeAliveErfolg stamps dtAliveSuccess with the database time
 * or clears it. InitAliveTimer keeps a single static timer. On each tick it reloads all rows and
 * sends a message for every service whose last report is too old. Outside the test patch channel
 * it also reports a missing, licensed WartungsService.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Newtonsoft.Json.Linq;
using Tools;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using SyneLin;
using CallaTia;
using CallaTia.Basis;
using WindowsControlLibrary.Globalization;
using System.Text;

namespace Daten.Services
{
    public class ZephirService : IDatensatz, IDatenbankZeile
    {
        public ZephirService(ZephirServiceTyp ZephirServiceTyp, bool IsNew)
        {
            this.ZephirServiceTyp = ZephirServiceTyp;
            // Instance methods use the connection captured here. The static methods and
            // WirdAusgeführt read DbConnection.Current again each time.
            dbConn = DbConnection.Current;
            this.IsNew = IsNew;
        }

        public Version Version { get; set; }
        public DateTime? ZeitLetzteAusführung { get; set; }

        public ZephirServiceTyp ZephirServiceTyp { get; private set; }
        protected DbConnection dbConn;
        /// <summary>
        /// The row ID is the service type's ID. Save, Delete and LadeErneutLetzteAusführung all
        /// address rows by type alone.
        /// </summary>
        int IDatabaseRow.ID { get { return ZephirServiceTyp.ID; } }
        public bool IsNew { get; private set; }
        /// <summary>
        /// True when PcIdentifier equals one of this computer's MAC addresses.
        /// </summary>
        public bool IstInstallerPc { get { return UniqueComputerInfo.GetAllMacAddresses().Contains(PcIdentifier); } }
        public bool Modified { get; private set; }
        /// <summary>
        /// Allows SERVICE_INTERVALL_MINUTEN plus ten minutes, i.e. 11, against the database clock.
        /// For example, a last report at 12:00 counts as running until 12:11 and not at 12:12. A
        /// null time becomes DateTime.MinValue and therefore counts as not running.
        /// </summary>
        public bool WirdAusgeführt { get { return (ZeitLetzteAusführung?? DateTime.MinValue).AddMinutes(SERVICE_INTERVALL_MINUTEN + 10) >= DbConnection.Current.GetDateTime(); } }

        public string AnzeigeName { get; set; }
        public string PcIdentifier { get; set; }
        public string PcName { get; set; }
        public string ServiceName { get; set; }
        public string ServicePfad { get; set; }

        private Parameter[] LadeSpeicherParameter()
        {
            // The parameter names are the column names that Laden reads back. The version is
            // written with VersionHelper.Format(…, true) and read back with TryParse(…, true).
            return new Parameter[]
            {
                new Parameter("eZephirAnwendung", ZephirServiceTyp),
                new Parameter("aServiceName", ServiceName),
                new Parameter("aDisplayName", AnzeigeName),
                new Parameter("aPcIdentifier", PcIdentifier),
                new Parameter("aServicePath", ServicePfad),
                new Parameter("aPcName", PcName),
                new Parameter("aVersion", VersionHelper.Format(Version, true)),
                new Parameter("dtAliveSuccess", ZeitLetzteAusführung)
            };
        }

        public void Save()
        {
            // A new row is inserted whether or not it was modified, and the object then counts as
            // existing. An existing row is written only after SetzeModifiziert, matched by service
            // type alone.
            if (IsNew)
            {
                dbConn.InsertValues("zephirService", LadeSpeicherParameter());
                IsNew = false;
            }
            else if (Modified)
                dbConn.UpdateValues("zephirService", string.Format("eZephirAnwendung = {0}", ZephirServiceTyp.ID), LadeSpeicherParameter());
            // Cleared on both paths so that a second Save without SetModified writes nothing.
            Modified = false;
        }

        public void LadeErneutLetzteAusführung()
        {
            var result = dbConn.getScalar("SELECT dtAliveSuccess FROM zephirService WHERE eZephirAnwendung = " + ZephirServiceTyp.ID.ToString());
            // A null scalar, for example when there is no row for this type, leaves the time null.
            ZeitLetzteAusführung = (result == null) ? null : Convert.ToDateTime(result);
        }

        public void Delete()
        {
            // Removes the row by type only; IsNew stays as it is.
            dbConn.DeleteRow("zephirService", string.Format("eZephirAnwendung = {0}", ZephirServiceTyp.ID));
        }

        void IDatensatz.Discard()
        {
            // Discarding is not supported; calling it through IDatensatz always throws.
            throw new NotSupportedException();
        }

        public void SetModified()
        {
            Modified = true;
        }

        /// <summary>
        /// Where is appended after a space, so the caller passes a full clause including the WHERE
        /// keyword; null loads every row. Two rows with the same type make Add throw.
        /// </summary>
        public static Dictionary<ZephirServiceTyp, ZephirService> Laden(string Where = null)
        {
            var result = new Dictionary<ZephirServiceTyp, ZephirService>();

            using (var reader = DbConnection.Current.getResultReaderEx("SELECT * FROM zephirservice" + (Where == null ? null : " " + Where)))
            {
                while (reader.Read())
                {
                    // Converts the stored integer back into its ZephirServiceTyp by ID.
                    var typ = reader.GetInt32("eZephirAnwendung").GetByID<ZephirServiceTyp>();
                    var service = new ZephirService(typ, false)
                    {
                        ServiceName = reader.GetString("aServiceName"),
                        AnzeigeName = reader.GetString("aDisplayName"),
                        PcIdentifier = reader.GetString("aPcIdentifier"),
                        ServicePfad = reader.GetString("aServicePath"),
                        PcName = reader.GetString("aPcName"),
                        Version = VersionHelper.TryParse(reader.GetString("aVersion"), true),
                        ZeitLetzteAusführung = (reader.IsDBNull("dtAliveSuccess")) ? null : reader.GetDateTime("dtAliveSuccess"),
                    };
                    result.Add(service.ZephirServiceTyp, service);
                }
            }
            return result;
        }

        public static void SetzeAliveErfolg(ZephirServiceTyp ZephirServiceTyp, string ServiceName, bool Beenden = false)
        {
            // Beenden writes NULL, which makes WirdAusgeführt false. Otherwise the server's
            // CURRENT_TIMESTAMP is written, the same clock that GetDateTime reads. Single quotes
            // in the name are doubled. Only the row matching both type and service name is
            // touched.
            DbConnection.Current.nonquery("UPDATE zephirservice SET `dtAliveSuccess`= " + ((Beenden) ? "NULL " : "CURRENT_TIMESTAMP ") + string.Format("WHERE eZephirAnwendung = {0} AND aServiceName = '{1}'", ZephirServiceTyp.ID, ServiceName?.Replace("'", "''")));
        }

        private static Timer pingTimer;

        public const double SERVICE_INTERVALL_MINUTEN = 1;

        /// <summary>
        /// Disposes any earlier timer first, so at most one timer runs. The first tick comes after
        /// five minutes and later ticks every IntervallMinuten; for example, 15 gives a period of
        /// 900000 ms.
        /// </summary>
        public static void InitAliveTimer(Int32 IntervallMinuten)
        {
            if (pingTimer != null)
            {
                pingTimer.Dispose();
                pingTimer = null;
            }

            var dueTime = 5 * 60 * 1000;    //5 Min. (Nach Start)
            pingTimer = new Timer(
                state =>
                {
                    // Pool threads are reused, and a thread's name can only be set once, so it is
                    // named only if it has no name yet.
                    if (Thread.CurrentThread.Name == null)
                        Thread.CurrentThread.Name = "Timer ZephirService";
                    Trace.WriteLine("ZephirService Timer ausgelöst");
                    try
                    {
                        // One database timestamp is used for all hour calculations in this tick.
                        var jetzt = DbConnection.Current.GetDateTime();
                        var alleServer = ZephirService.Laden();
                        // Hours since the last report are rounded to one decimal place. For
                        // example, 10:00 to 13:15 gives 3.25, which becomes 3.3 with AwayFromZero.
                        // A service that never reported is measured from DateTime.MinValue.
                        foreach (var server in alleServer.Values)
                            if (!server.WirdAusgeführt)
                                VerweisManager.SendeNachricht(
                                    Sprachtools.Translate("Der Dienst '{0}' hat seit {1} Stunden keine positive Rückmeldung erbracht. Bitte informieren Sie Ihren Systemadministrator.",
                                        server.AnzeigeName, Math.Round((jetzt - (server.ZeitLetzteAusführung ?? DateTime.MinValue)).TotalHours, 1, MidpointRounding.AwayFromZero)), server.ZephirServiceTyp.Bezeichnung);
                        var mEintrag = new MandantenEintrag(DbConnection.Current, true);
                        // On the test patch channel the missing-service check is skipped.
                        // "Missing" means types supported by the current application version minus
                        // the types that have rows.
                        if (mEintrag.PatchKanal != Tools.PatchKanal.Test)
                            foreach (var fehlt in EnumWrapper.GetValues<ZephirServiceTyp>().Where(w => CurrentAnwendung.Version >= w.SupportedMinVersion).Except(alleServer.Keys))
                            {
                                // Only a missing WartungsService produces a message. If a licence
                                // type is required and none is licensed, it is skipped.
                                if (fehlt == ZephirServiceTyp.WartungsService)
                                {
                                    if (fehlt.RequiredLizenzTyp != null)
                                        if (CallaTia.Lizenzen.GetLicenseCount((LizenzTyp)fehlt.RequiredLizenzTyp) <= 0)
                                            continue;
                                    VerweisManager.SendeNachricht(Sprachtools.Translate("Der Dienst '{0}' sollte installiert werden. Bitte informieren Sie Ihren Systemadministrator.", fehlt.Bezeichnung), fehlt.Bezeichnung);
                                }
                            }
                    }
                    catch (Exception ex)
                    {
                       // The exception is reported and swallowed. An unhandled exception in a
                       // timer callback would end the process and stop further ticks.
                       VerweisManager.SendeAusnahme(ex, null, null, null, null, "Timer ZephirService");
                    }
                }
            , null, dueTime, IntervallMinuten * 60 * 1000);
        }
    }
}
