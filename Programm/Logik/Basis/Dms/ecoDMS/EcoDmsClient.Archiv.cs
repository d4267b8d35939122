using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms.ecoDMS.DTOs;
using Daten.Basis.Dms.ecoDMS.Ordner;
using Daten.Dokumentenverwaltung;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Logik.Basis.Dms.ecoDMS
{
    /// <summary>
    /// Archivieren gedruckter, gemailter oder ausgewählter Dateien (Belegdruck, Buchung, Fertigung, Dokumentdialog):
    /// jede Datei wird hochgeladen, im ecoDMS-Ordner ihres Bereichs mit der zugeordneten Dokumentart und dem
    /// Standard-Status klassifiziert und als Dokument des Datensatzes in ecodmsdokumente vermerkt.
    /// </summary>
    public partial class EcoDmsClient : IEcoDmsClient
    {
        /// <summary>
        /// Archiviert die Dateien im Bereich Ordner für den Datensatz; Löschen entfernt die lokale Datei danach.
        /// SynchroStruktur nennt weitere Bereiche und Datensätze, mit denen jedes Dokument ebenfalls verknüpft wird.
        /// </summary>
        public void ArchiviereNeueDokumente(IProgressIncrement Progress, bool Anzeigen, bool Löschen, DmsOrdnerEnum Ordner,
            EcoDmsDokument Ecodok, List<Tuple<int, string>> DateienMitOrdnerID, IDmsFormularController Controller,
            IBeleg AktuellerBeleg, BelegTyp Belegtyp, int? DatensatzID, string DatensatzNummer,
            ObservableCollection<DokDokument> Dokumente, bool ERechnung, Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur)
        {
            if (DateienMitOrdnerID == null || DateienMitOrdnerID.Count == 0)
                return;

            var (zephirOrdner, ecoOrdner, dokumentTyp) = ArchivZiel(Ordner, Belegtyp);

            foreach (var datei in DateienMitOrdnerID)
            {
                ArchiviereDokument(datei, zephirOrdner, ecoOrdner, dokumentTyp, Ordner, DatensatzID, AktuellerBeleg, DatensatzNummer,
                    Dokumente, ERechnung, SynchroStruktur, false, Ecodok);
                Progress?.BeginIncrement(Path.GetFileName(datei.Item2));
                if (Löschen)
                    File.Delete(datei.Item2);
            }
        }

        /// <summary>
        /// Das Ziel der Archivierung im Bereich Ordner: sein lokaler und sein ecoDMS-Ordner (wie ErzeugeGgfDMSstruktur sie
        /// angelegt hat) und die dem Bereich (und Belegtyp) zugeordnete Dokumentart, sonst die Standard-Dokumentart.
        /// </summary>
        public (EcoDmsOrdner Zephirordner, EcoDmsOrdnerAPI Ecoordner, EcoDmsDokumentType Dokumenttyp) ArchivZiel(DmsOrdnerEnum Ordner, BelegTyp Belegtyp)
        {
            // der Bereichsordner, wie ErzeugeGgfDMSstruktur ihn angelegt hat
            EcoDmsOrdner zephirOrdner = Ordner.LadeDmsOrdnerDatenbank();
            if (zephirOrdner == null || string.IsNullOrEmpty(zephirOrdner.EcoOrdnerID))
                throw new Exception(Sprachtools.Translate("Der DMS-Ordner '{0}' ist nicht eingerichtet.", Ordner.DmsOrdnerName));
            var ordner = Warte(() => GetOrdnerAsync().AsTask()).FirstOrDefault(o => o.ID == zephirOrdner.EcoOrdnerID)
                ?? throw new Exception(Sprachtools.Translate("Der DMS-Ordner '{0}' fehlt in ecoDMS.", Ordner.DmsOrdnerName));
            var ecoOrdner = new EcoDmsOrdnerAPI
            {
                ID = ordner.ID, Name = ordner.Name, ExternerSchlüssel = ordner.ExternerSchlüssel, IstHauptOrdner = ordner.IstHauptOrdner,
                IstAktiv = ordner.IstAktiv, DatenString = ordner.DatenString, Schlagworte = ordner.Schlagworte
            };

            // die Dokumentart des Bereichs (und Belegtyps), sonst die Standard-Dokumentart
            var dokumentart = new EcoDMSDokumentArtZuordnungen().LadeZuordnung(Ordner, Belegtyp)?.Dokumentart ?? EcoDmsDokumentArten.StandarddokumentArt;
            var typ = GetDokumentTypen().FirstOrDefault(t => t.Name == dokumentart?.Bezeichnung)
                ?? throw new Exception(Sprachtools.Translate("Die Dokumentart '{0}' fehlt in ecoDMS.", dokumentart?.Bezeichnung));
            var dokumentTyp = new EcoDmsDokumentType { ID = typ.ID, Name = typ.Name, Ablauf = typ.Ablauf, DokArtIDZephir = dokumentart.ID };
            return (zephirOrdner, ecoOrdner, dokumentTyp);
        }

        /// <summary>
        /// Lädt eine Datei hoch, klassifiziert sie (Ordner, Dokumentart, Standard-Status, Bemerkung) und legt das lokale
        /// Dokument an; Item1 der Datei ist der Unterordner des Datensatzes (0: keiner).
        /// </summary>
        public DokDokument ArchiviereDokument(Tuple<int, string> DateiMitOrdnerID, EcoDmsOrdner DmsOrdnerZephir,
            EcoDmsOrdnerAPI EcodmsOrdner, EcoDmsDokumentType DokumentTypId, DmsOrdnerEnum DmsOrdner, int? DatensatzID,
            IBeleg AktuellerBeleg, string DatensatzNummer, ObservableCollection<DokDokument> Dokumente, bool ERechnung,
            Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur, bool HistorieEintrag = false, EcoDmsDokument Ecodok = null)
        {
            var dateiInfo = new FileInfo(DateiMitOrdnerID.Item2);
            int dokID = Warte(() => UploadDokumentAsync(dateiInfo.FullName)).ID;

            var status = EcoDmsStati.StandarddokumentStatusEcoDms ?? EcoDmsStati.StandarddokumentStatus;
            int statusID = GetDokumentStati().FirstOrDefault(s => s.Name == status?.Bezeichnung)?.ID ?? 1;
            string bemerkung = string.IsNullOrEmpty(Ecodok?.Beschreibung) ? dateiInfo.Name : Ecodok.Beschreibung;

            var info = GetDokumentInfo(dokID, 0);
            info.KlassifizierungsWerte["folder"] = EcodmsOrdner.ID;
            info.KlassifizierungsWerte["docart"] = DokumentTypId.ID.ToString();
            info.KlassifizierungsWerte["status"] = statusID.ToString();
            info.KlassifizierungsWerte["bemerkung"] = bemerkung;
            var hauptbeleg = GetDetailierteKlassifizierteAttribute().SingleOrDefault(k => k.Name == "ZA-Hauptbeleg");
            if (hauptbeleg != null && DatensatzNummer != null)
                info.KlassifizierungsWerte[hauptbeleg.ID] = DatensatzNummer;
            Warte(async () => { await KlassifiziereDokumentAsync(info); return true; });
            info = GetDokumentInfo(dokID, info.ClassifyDocID);

            EcoDmsDokument Speichern(DmsOrdnerEnum Bereich, int? ID, int KlassifizierungID) 
            {
                var dok = new EcoDmsDokument(dokID, KlassifizierungID, Bereich, ID, dateiInfo.Name, dateiInfo.Length, dateiInfo.Extension.TrimStart('.'),
                    dateiInfo.LastWriteTime, DateTime.Now, Environment.MachineName, Ecodok?.GültigAbDatum, Ecodok?.GültigBisDatum, Ecodok?.WiedervorlageDatum,
                    bemerkung, DokumentTypId.DokArtIDZephir, Ecodok?.BelegDatum, true, status?.ID ?? 0, Ecodok?.Belegnummer, Ecodok?.Firma,
                    Ecodok?.Kundennummer, Ecodok?.Ansprechpartnername, Ecodok?.Rechnungsnummer, info.KlassifizierungsWerte.TryGetValue("revision", out var r) ? r?.ToString() : null,
                    DatensatzNummer, DokumentTypId.Name, status?.Bezeichnung, DateiMitOrdnerID.Item1, DatensatzNummer, 0, ERechnung, AktuellerBeleg?.BelegTyp ?? default);
                dok.Speichern(true);
                return dok;
            }

            var ecodok = Speichern(DmsOrdner, DatensatzID, info.ClassifyDocID);
            var neu = new DokDokument(ecodok);
            Dokumente?.Add(neu);

            // weitere Datensätze (z. B. die Buchung eines verbuchten Belegs): je eine eigene Klassifizierung desselben Dokuments
            if (SynchroStruktur != null)
                foreach (var bereich in SynchroStruktur)
                    foreach (int id in bereich.Value)
                        Speichern(bereich.Key, id, Warte(() => KlassifiziereDokumentNeuAsync(info)).ClassifyDocID);

            return neu;
        }

        /// <summary>
        /// Verknüpft vorhandene DMS-Dokumente mit dem Datensatz ObjektID des Bereichs (über die englische Fassung).
        /// </summary>
        public List<DokDokument> VerknüpfeDoks(bool AnzeigeDialog, List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> Dokumente, int ObjektID,
            DmsOrdnerEnum Ordner, bool OrdnerÜbernahme, int HistorieID = 0)
        {
            // die deutsche Fassung (EcoDmsDokument) mit ihren Feldern: aus ihnen entsteht die Zeile des verknüpften Datensatzes
            var doks = Dokumente.Select(d => d as EcoDmsDocument ?? new EcoDmsDocument(d.DmsID, d.KlassifizierungsdokumentID, null, d.DatensatzID, d.Dateiname, d.Dateigröße,
                d.DateiTyp, d.Änderungsdatum, d.DatumArchiv, d.ComputerName, d.GültigAbDatum, d.GültigBisDatum, d.WiedervorlageDatum, d.Beschreibung, d.DokartID, d.BelegDatum,
                d.Original, d.DokstatusID, d.Belegnummer, d.Firma, d.Kundennummer, d.Ansprechpartnername, d.Rechnungsnummer, d.Revision, d.Hauptbelegnummer, d.Dokumentart, d.Dokumentstatus)).ToList();
            return Warte(() => VerknüpfeDoks(AnzeigeDialog, doks, ObjektID, (DmsOrdner)EnumWrapper.GetByID(typeof(DmsOrdner), Ordner.ID)));
        }
    }
}
