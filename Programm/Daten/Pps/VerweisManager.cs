using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Fertigungsaufträge.Steuerung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Terminierung;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Pps
{
	/// <summary>
	/// Verweise der PPS-Datenschicht auf Dialoge und Oberflächenlogik. Die Anwendung (bzw. der Dienst) setzt
	/// beim Start <see cref="Instanz"/> auf ihre Implementierung.
	/// </summary>
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }

		/// <summary>Terminierung des Auftrags in der Art, mit der er terminiert ist.</summary>
		public abstract FaTerminierung GetTerminierung(Fertigungsauftrag Fertigungsauftrag);

		/// <summary>Neue Terminierung der Art für den Auftrag.</summary>
		public abstract FaTerminierung GetTerminierung(Fertigungsauftrag Fertigungsauftrag, Terminierungsart Art);

		/// <summary>Legt eine Kalkulation der Technologie für die Menge an und rechnet sie; Hinweise gehen in Meldungen.</summary>
		public abstract Kalkulation CreateKalkulation(Fertigungsauftrag Auftrag, WertEinheit Menge, Technologie Technologie, bool AusschussNachProduktionsmenge, StringBuilder Meldungen);

		public abstract Kalkulation ShowKalkulationForm(Technologie Technologie, WertEinheit Menge, KalkFormModus Modus, KalkFormAutoNeu AutoNeu);

		/// <summary>Nachkalkulation des Auftrags; mit Inventurwert der Stückwert für die Inventur (null: abgebrochen).</summary>
		public abstract decimal? ShowNachKalkulationDialog(Fertigungsauftrag Auftrag, bool Inventurwert);

		public abstract decimal ShowInventurWertDialog(FertigungsauftragPosition Position);

		public abstract MessageOption ShowMaterialEntnahmeDialog(Fertigungsauftrag Auftrag, FertigungsauftragPosition Position, MatZuordnungBase Material, Entnahmevorschlag Vorschlag, WertEinheit Menge, bool Rückgabe);

		public abstract MessageOption ShowMaterialEntnahmeDialog(FertigungsauftragPosition Position, WertEinheit Menge);

		public abstract List<NummernvergabeMenge> ShowNummernvergabeDialog(FertigungsauftragPosition Position);

		public abstract ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie);

		public abstract ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie, bool NeueTechnologie);

		public abstract ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie, Technologie NeueTechnologie);

		public abstract MessageResult<(TechnologiePosition technologiePosition, WindowsControlLibrary.Customizing.Base databaseRecord, bool techGeändert, Hashtable matZuoLöschenHT)> ShowTechArbeitsgangAddDlg(
			Technologie Technologie, TechnologiePosition Position, bool Bearbeiten, CancelEventHandler Closing, ref int MainTab, ref int SubTab, bool SetProtected);

		public abstract MessageResult<(WindowsControlLibrary.Customizing.Base databaseRecord, bool techGeändert)> ShowTechArbeitsgangAddDlg(
			TechnologiePosition Position, Technologie Technologie, int Tab, bool Neu, int PositionsNummer, CancelEventHandler Closing, bool SetProtected);

		/// <summary>Aus dem Arbeitsgang-Dialog (sender des Closing-Ereignisses): ob die Technologie geändert wurde, und die Position.</summary>
		public abstract (bool techGeändert, TechnologiePosition technologiePosition)? ExtraktTechArbeitsgangAddDlg(object Sender);

		public abstract WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel ShowPPSAlternativArtikelDlg(WaWi.Artikel.Artikelstamm.Variante Artikel);

		/// <summary>Einsteuern: Terminierung und Disposition (je automatisch, manuell oder überspringen) und ob Unteraufträge mit eingesteuert werden.</summary>
		public abstract MessageResult<(EinsteuernVoreinstellung Terminierung, EinsteuernVoreinstellung Disposition, bool UnterAufträge)> ShowEinsteuernDialog(Fertigungsauftrag Auftrag);

		public abstract MessageResult<(bool UnterAufträgeAbschließen, bool FertigstellenOhneIstUndSollmengenAbgleich, bool SollIstAChgl, WertEinheit AbgleichMenge, bool AutomatischEinlagern, bool Archivieren, Hashtable IstMengenÜbersicht)> ShowFertigstellenDialog(bool Automatisch, Fertigungsauftrag Auftrag);

		public abstract void ShowEinlagerungsDialog(Fertigungsauftrag Auftrag, WertEinheit Menge);

		public abstract void ShowDispoControlFormular(Fertigungsauftrag Auftrag);

		public abstract void HandleFaFormular_ReturnForm(int AuftragID, bool FaListAktualisieren);

		public abstract bool ShowFertigungsauftragSynchronisierenDlg(Fertigungsauftrag Auftrag, Technologie NeueTechnologie);

		/// <summary>Bestand reicht nicht: zu produzierende Menge bestätigen oder ändern (null: nicht produzieren).</summary>
		public abstract decimal? ShowPruefBestandDlg(WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz, string Meldung, decimal Menge, FertigungsauftragPosition Position);

		/// <summary>Auftrag in der Feinplanung, wenn er dort terminiert ist, sonst null.</summary>
		public abstract FlsFertigungsauftrag GetFlsFaWennTerminiert(int AuftragID);
	}
}
