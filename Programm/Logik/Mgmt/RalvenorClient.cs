using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using Daten.Basis.IPC;
using Daten.Basis.RALVENOR;
using Daten.Basis.ZeitClient;

namespace Logik.Mgmt
{
    /// <summary>
    /// Verbindung der Dienste zum Zeiterfassungs-Server über den ZeitClient: Zeitbuchungen je Person lesen,
    /// die Ereignisliste laden und eine Buchung melden. Server und Mandant stehen in der Personal-Einrichtung
    /// (RalvenorServer, leer = dieser Rechner; RalvenorMandantGuid), der Pipe-Name in der Ralvenor-Konfiguration.
    /// </summary>
    public class RalvenorClient : IDisposable
    {
        private ZeitClient zeitClient;
        private EventContext? geladenerKontext;

        /// <summary>Die zuletzt mit LoadEvents geladenen Ereignisse.</summary>
        public List<Protocol_LST1> RalvenorEvents { get; private set; } = new List<Protocol_LST1>();

        /// <summary>Verbindet und meldet sich mit dem Mandanten der Personal-Einrichtung an; Fehler werfen eine Ausnahme.</summary>
        public void Connect()
        {
            Dispose();
            string server = null;
            Guid? mandant = null;
            using (var reader = DbConnection.Current.getResultReaderEx("SELECT RalvenorServer, RalvenorMandantGuid FROM personaleinrichtung LIMIT 1"))
                if (reader.Read())
                {
                    server = reader.IsDBNull("RalvenorServer") ? null : reader.GetString("RalvenorServer");
                    mandant = !reader.IsDBNull("RalvenorMandantGuid") && Guid.TryParse(reader.GetString("RalvenorMandantGuid"), out Guid g) ? g : null;
                }
            if (mandant == null)
                throw new InvalidOperationException("In der Personal-Einrichtung ist kein Ralvenor-Mandant eingetragen.");

            var client = ZeitClient.Create(string.IsNullOrWhiteSpace(server) ? "." : server.Trim(), RegistryKonfiguration.Instance.Pipename);
            if (client.Status != NamedPipe_KVP.Status.OK)
                throw new InvalidOperationException($"Keine Verbindung zum Zeiterfassungs-Server '{server}': {client.Status} {client.StatusMessage}");
            if (!client.LogonProcess(mandant))
            {
                client.Disconnect(false);
                throw new InvalidOperationException($"Anmeldung am Zeiterfassungs-Server fehlgeschlagen: {client.Status}");
            }
            zeitClient = client;
        }

        private ZeitClient Verbunden()
        {
            if (zeitClient == null || !zeitClient.Ping())
                Connect();
            return zeitClient;
        }

        /// <summary>Die Buchungen der Person ab der laufenden Nummer AbLfdNr, nach laufender Nummer geordnet.</summary>
        public List<RalvenorZeitbuchung> GetDaten(Guid PersonGuid, int AbLfdNr)
        {
            var status = Verbunden().Do_GetTimeRecordsEx(PersonGuid, out List<Protocol_TR01> records, LfdNr: AbLfdNr);
            if (status != NamedPipe_KVP.Status.OK || records == null)
                throw new InvalidOperationException($"Zeitbuchungen von {PersonGuid} nicht lesbar: {status}");
            return records.OrderBy(r => r.LfdNr).Select(r => new RalvenorZeitbuchung
            {
                LfdNr = r.LfdNr,
                ZeitstempelRs = r.Zeitstempel,
                EreignissGuid = r.EreignisGuid,
                EreignissText = r.EreignisText,
                Typ = r.Typ,
            }).ToList();
        }

        /// <summary>Lädt die Ereignisliste des Kontexts nach RalvenorEvents; ohne NeuLaden nur, wenn ein anderer Kontext geladen ist.</summary>
        public void LoadEvents(EventContext Kontext, bool NeuLaden)
        {
            if (!NeuLaden && geladenerKontext == Kontext)
                return;
            var status = Verbunden().Do_GetEventListeEx(Kontext, out List<Protocol_LST1> records);
            if (status != NamedPipe_KVP.Status.OK || records == null)
                throw new InvalidOperationException($"Ereignisliste nicht lesbar: {status}");
            RalvenorEvents = records.OrderBy(r => r.Position).ToList();
            geladenerKontext = Kontext;
        }

        /// <summary>Meldet ein Ereignis (z. B. Kommen aus der App) für die Person an den Server.</summary>
        public void SendEvent(Guid PersonGuid, Guid EventGuid, ZeitRecordTyp Typ)
        {
            var zc = Verbunden();
            var buchung = new Protocol_TR01 { Zeitstempel = DateTime.Now, MandantGuid = zc.MandantGuid, PersonGuid = PersonGuid, EreignisGuid = EventGuid, Typ = Typ, Eingabequelle = Eingabequelle.Remote };
            if (!zc.Do_SetTimeRecordEx(buchung, out KVP status))
                throw new InvalidOperationException($"Ereignis für {PersonGuid} nicht gemeldet: {status}");
        }

        public void Dispose()
        {
            zeitClient?.Disconnect(true);
            zeitClient = null;
        }
    }
}
