using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Daten;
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
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Logik.Pps
{
	/// <summary>
	/// Verweise der PPS-Datenschicht ohne Oberfläche (Dienst, Tests): Kalkulationen werden angelegt und gerechnet,
	/// Einsteuern läuft automatisch; Dialoge, die eine Eingabe verlangen, gelten als abgebrochen bzw. ändern nichts.
	/// Terminiert wird grob oder nach Kalenderwochen (GrobTerminierung, KalenderwochenTerminierung); die Feinterminierung braucht die Plantafel.
	/// </summary>
	public class VerweisManager : Daten.Pps.VerweisManager
	{
		/// <summary>
		/// Terminierung in der Art, in der der Auftrag gespeichert terminiert ist (grob, nach KW, sonst keine).
		/// </summary>
		public override FaTerminierung GetTerminierung(Fertigungsauftrag Fertigungsauftrag)
		{
			var db = DatabaseLibrary.DbConnection.Current;
			if (PPS.Planung.Terminierung.Grobterminierung.GrobterminierungPosition.IsGrobTerminiert(Fertigungsauftrag, db))
				return new GrobTerminierung(Fertigungsauftrag);
			if (PPS.Planung.Terminierung.KwTerminierung.KwTerminierungPosition.IsKwTerminiert(Fertigungsauftrag, db))
				return new KalenderwochenTerminierung(Fertigungsauftrag);
			return new KeineTerminierung(Fertigungsauftrag);
		}

		/// <summary>
		/// Neue Terminierung der Art; die Feinterminierung (Plantafel) gibt es nur mit ihrer Oberfläche.
		/// </summary>
		public override FaTerminierung GetTerminierung(Fertigungsauftrag Fertigungsauftrag, Terminierungsart Art)
		{
			if (Art == Terminierungsart.Grob)
				return new GrobTerminierung(Fertigungsauftrag);
			if (Art == Terminierungsart.Kw)
				return new KalenderwochenTerminierung(Fertigungsauftrag);
			if (Art == Terminierungsart.Keine)
				return new KeineTerminierung(Fertigungsauftrag);
			throw new ApplicationException(Sprachtools.Translate("Die Terminierungsart '{0}' steht hier nicht zur Verfügung.", Art.Bezeichnung));
		}

		/// <summary>
		/// Neue Kalkulation der Technologie mit einer Mengenstaffel ab Menge: Grundlagen aus den Positionen der Technologie,
		/// gerechnet und gespeichert. Hinweise des Kalkulators gehen in Meldungen; null, wenn nicht gerechnet werden konnte.
		/// </summary>
		public override Kalkulation CreateKalkulation(Fertigungsauftrag Auftrag, WertEinheit Menge, Technologie Technologie, bool AusschussNachProduktionsmenge, StringBuilder Meldungen)
		{
			var kalkulation = new Kalkulation(Technologie, WindowsControlLibrary.Benutzerverwaltung.User.Current)
			{
				AusschussNachProduktionsmenge = AusschussNachProduktionsmenge,
			};
			if (kalkulation.Losgröße == null)
				kalkulation.Losgröße = Menge;
			kalkulation.CheckPositionZumKalkulieren();
			var staffel = kalkulation.KalkulationCollection.Add();
			staffel.MengeAb = Menge;
			// der Kalkulator rechnet die gespeicherten Grundlagen mit den Zeilen darunter
			kalkulation.Save();
			if (!Kalkulator.KalkulierenOptional(staffel, kalkulation, true, null, Meldungen ?? new StringBuilder(), false))
			{
				kalkulation.Delete();
				return null;
			}
			kalkulation.SaveDateLastKalk();
			kalkulation.Save();
			return kalkulation;
		}

		public override Kalkulation ShowKalkulationForm(Technologie Technologie, WertEinheit Menge, KalkFormModus Modus, KalkFormAutoNeu AutoNeu)
			=> CreateKalkulation(null, Menge, Technologie, Technologie.AusschussNachProduktionsmenge, null);

		public override decimal? ShowNachKalkulationDialog(Fertigungsauftrag Auftrag, bool Inventurwert) => null;

		public override decimal ShowInventurWertDialog(FertigungsauftragPosition Position) => Position.WaWiArtikel.Inventurwert;

		public override MessageOption ShowMaterialEntnahmeDialog(Fertigungsauftrag Auftrag, FertigungsauftragPosition Position, MatZuordnungBase Material, Entnahmevorschlag Vorschlag, WertEinheit Menge, bool Rückgabe)
			=> MessageOption.Cancel;

		public override MessageOption ShowMaterialEntnahmeDialog(FertigungsauftragPosition Position, WertEinheit Menge) => MessageOption.Cancel;

		public override List<NummernvergabeMenge> ShowNummernvergabeDialog(FertigungsauftragPosition Position) => null;

		public override ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie) => new OhneAuswahl(Technologie);

		public override ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie, bool NeueTechnologie) => new OhneAuswahl(Technologie);

		public override ITechnologieChoozerDialog GetTechnologieChoozerDialog(Technologie Technologie, Technologie NeueTechnologie) => new OhneAuswahl(NeueTechnologie ?? Technologie);

		public override MessageResult<(TechnologiePosition technologiePosition, WindowsControlLibrary.Customizing.Base databaseRecord, bool techGeändert, Hashtable matZuoLöschenHT)> ShowTechArbeitsgangAddDlg(
			Technologie Technologie, TechnologiePosition Position, bool Bearbeiten, CancelEventHandler Closing, ref int MainTab, ref int SubTab, bool SetProtected)
			=> new MessageResult<(TechnologiePosition, WindowsControlLibrary.Customizing.Base, bool, Hashtable)>(MessageOption.Cancel, default);

		public override MessageResult<(WindowsControlLibrary.Customizing.Base databaseRecord, bool techGeändert)> ShowTechArbeitsgangAddDlg(
			TechnologiePosition Position, Technologie Technologie, int Tab, bool Neu, int PositionsNummer, CancelEventHandler Closing, bool SetProtected)
			=> new MessageResult<(WindowsControlLibrary.Customizing.Base, bool)>(MessageOption.Cancel, default);

		public override (bool techGeändert, TechnologiePosition technologiePosition)? ExtraktTechArbeitsgangAddDlg(object Sender) => null;

		public override WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel ShowPPSAlternativArtikelDlg(WaWi.Artikel.Artikelstamm.Variante Artikel) => null;

		/// <summary>
		/// Einsteuern ohne Rückfrage: Terminierung und Disposition automatisch, Unteraufträge mit.
		/// </summary>
		public override MessageResult<(EinsteuernVoreinstellung Terminierung, EinsteuernVoreinstellung Disposition, bool UnterAufträge)> ShowEinsteuernDialog(Fertigungsauftrag Auftrag)
			=> new MessageResult<(EinsteuernVoreinstellung, EinsteuernVoreinstellung, bool)>(MessageOption.OK, (EinsteuernVoreinstellung.Automatisch, EinsteuernVoreinstellung.Automatisch, true));

		/// <summary>
		/// Fertigstellen ohne Rückfrage: Unteraufträge mit, Abgleich auf die Sollmenge mit den gemeldeten Istmengen,
		/// nicht automatisch einlagern, nicht archivieren.
		/// </summary>
		public override MessageResult<(bool UnterAufträgeAbschließen, bool FertigstellenOhneIstUndSollmengenAbgleich, bool SollIstAChgl, WertEinheit AbgleichMenge, bool AutomatischEinlagern, bool Archivieren, Hashtable IstMengenÜbersicht)> ShowFertigstellenDialog(bool Automatisch, Fertigungsauftrag Auftrag)
			=> new MessageResult<(bool, bool, bool, WertEinheit, bool, bool, Hashtable)>(MessageOption.OK, (true, false, false, Auftrag.Sollmenge, false, false, new Hashtable()));

		public override void ShowEinlagerungsDialog(Fertigungsauftrag Auftrag, WertEinheit Menge)
		{
		}

		public override void ShowDispoControlFormular(Fertigungsauftrag Auftrag)
		{
		}

		public override void HandleFaFormular_ReturnForm(int AuftragID, bool FaListAktualisieren)
		{
		}

		public override bool ShowFertigungsauftragSynchronisierenDlg(Fertigungsauftrag Auftrag, Technologie NeueTechnologie) => false;

		public override decimal? ShowPruefBestandDlg(WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz, string Meldung, decimal Menge, FertigungsauftragPosition Position) => null;

		public override FlsFertigungsauftrag GetFlsFaWennTerminiert(int AuftragID) => null;

		/// <summary>
		/// Technologieauswahl ohne Dialog: die übergebene Technologie gilt als gewählt.
		/// </summary>
		private sealed class OhneAuswahl : ITechnologieChoozerDialog
		{
			public OhneAuswahl(Technologie Technologie) => this.Technologie = Technologie;

			public Technologie Technologie { get; private set; }
			public bool MustShow => false;
			public bool MustShowMessages() => false;
			public void ShowMessages() { }
			public DialogResult ShowDialog() => DialogResult.OK;
			// ohne Auswahl im Kalkulationsbaum: der Auftrag bekommt eine Auftragskopie der ganzen Technologie
			public void CreateTechnologieForFertigungsauftragFromKalkulationTreeView() => Technologie = Technologie.CopyForAuftrag(Technologie.Variante);
			public void Dispose() { }
		}
	}
}
