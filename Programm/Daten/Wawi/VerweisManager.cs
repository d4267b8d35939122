using Daten.Basis.Dms;
using System.Collections.Generic;
using System.Windows.Forms;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Währungen;

namespace Daten.Wawi
{
    /// <summary>
    /// Bietet einen allgemeinen Verweis auf das Hauptprogramm.
    /// </summary>
    public abstract class VerweisManager
    {
        #region Eigenschaften

        /// <summary>
        /// DIE GLOBALE Singleton-Instanz von VerweisManager.
        /// </summary>
        public static VerweisManager Instanz { get; set; }
        /// <summary>
        /// Kurzer Verweis auf die Variable für „öffne Kundenakte in Kundensuchpanel muss Anspracheansicht laden“.
        /// </summary>
        public abstract bool GeschäftspartnerSuchPanelAnsprArchivdrucken { get; }

        #endregion Eigenschaften

        #region Konstruktoren

        /// <summary>
        /// Standard-Konstruktor VerweisManager.
        /// </summary>
        protected VerweisManager() { }

        #endregion Konstruktoren

        #region Methoden

        /// <summary>
        /// Lädt oder Löscht Dokumente je nach Befehl im EcoDMS-Programm.
        /// </summary>
        /// <param name="Ordner">
        /// Der angesprochene Dokumentenordner.
        /// </param>
        /// <param name="DokID">
        /// Die Dokumenten-ID des relevanten Belegs
        /// </param>
        /// <param name="SynchroStruktur">
        /// Bestimmt, welche DMS-Ordner automatisch aktualisiert werden.
        /// </param>
        public abstract void EcoDmsLadeundLöscheDokumente(DmsOrdnerEnum Ordner, int DokID, Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur);

        /// <summary>
        /// Erstellt neue Interaktion mit gewählten EcoDMS-Programm
        /// </summary>
        public abstract Daten.Basis.Dms.IDokControlDms ErstelleDokControlDms();

        /// <summary>
        /// Erstellt neue Instanz der EcoDMS-Client-Klasse.
        /// </summary>
        public abstract IEcoDmsClient ErstelleEcoDmsClient();

        /// <summary>
        /// Versucht QR aus XML der Form UBL 2.1 zu lesen und an erste Position des Belegs einzufügen.
        /// </summary>
        public abstract QRKodierung GetQrVonUBLXMLExport(
            BelegBase Beleg,
            WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung WE);

        /// <summary>
        /// Trägt Beleg in temporäre Differenzenliste für Postbuchung in FiBu ein.
        /// </summary>
        public abstract void InsPostbuchEintragen(IBeleg Beleg, KeyValuePair<string, IEcoDmsDokument> BelegPDFPfad);

        /// <summary>
        /// Öffnet EinkaufBelegformular spezial für ZugFerd-Kunden.
        /// </summary>
        public abstract void OpenEinkaufsBelegEditFormular(BelegBase Beleg, Form Parent);

        /// <summary>
        /// Zeigt die Benutzerdefinierten Einstellungsmöglichkeiten für einen Ansprechpartner an
        /// </summary>
        /// <param name="bereitsVorhanden">
        /// Zeigt an, ob der Ansprechpartner bereits voher zum Standard Archivdruck gehörte.
        /// </param>
        /// <param name="GeschäftspartnerID">
        /// Die Geschäftspartner-ID des Partners dem der Ansprechpartner zugeordnet ist.
        /// </param>
        /// <returns>
        /// Null - Standard bleibt.
        /// </returns>
        public abstract (bool Item1, bool Item2, bool Item3, bool Item4)? ShowAnspÄnderungsDlg(
            bool bereitsVorhanden,
            int GeschäftspartnerID);

        /// <summary>
        /// Zeigt das Fenster zur Anzeige der Anteile bzw. Partner für die die Provision berechnet wird
        /// und zur Auswahl des Anteiles an der Provisionsgruppe.
        /// </summary>
        public abstract (DialogResult ReturnDialogResult, bool ShowErstellArt, decimal RemProzente, AnteilZuordnung ReturnAnteilZuordnung) ShowAnteilZuordnungsDlg(
            Anteil[] Anteil, decimal GesamtProzent, string Text, bool DialogAnzeigen,
            AnteilZuordnung AnteilZuordnung);

        /// <summary>
        /// Zeigt ein Inputfenster zur Artikelnummernauswahl an.
        /// </summary>
        /// <param name="Artikelnummer">Optionaler Eingabewert, von Wert.</param>
        /// <param name="Artikelnummer2">Optionaler Eingabewert, bis-Wert.</param>
        /// <param name="Wiederholung">Bei True ändert Fenstertitel/-funktion zu Eingab.neu</param>
        public abstract bool ShowArtikelnummerEingabeDialog(ref string Artikelnummer, ref string Artikelnummer2,
            bool Wiederholung);

        /// <summary>
        /// Zeigt eine Liste von Artikelpositionen in einer Listbox an, und bietet die Möglichkeit mehrere Artikel anzuwählen.
        /// </summary>
        /// <param name="Al">Liste der Artikelpositionen der Anzeige.</param>
        /// <param name="WindowCaption">Name des Dialogfensters.</param>
        /// <param name="StringCaption">Obere linke Muster-Spaltenbezeichnung.</param>
        /// <param name="SollCaption">Obere rechte Muster-Spaltenbezeichnung.</param>
        /// <param name="LabelText">Text in Textlabel unter der Auswahl links.</param>
        public abstract bool ShowAuswahlPopup(List<LagerVariantenAnzeigeObjekt> Al, string WindowCaption, string StringCaption, string SollCaption, string LabelText);

        /// <summary>
        /// Zeigt eine Liste von Artikelpositionen in einer Listbox an, und bietet die Möglichkeit mehrere Artikel anzuwählen.
        /// </summary>
        public abstract bool ShowAuswahlPopup(LEOList Al, string WindowCaption, string StringCaption, string SollCaption,
            string LabelText);

        /// <summary>
        /// Lagerauswahldialog für WaWi nach spezielle Einlagerungsmatrix.
        /// </summary>
        public abstract (DialogResult ReturnDialogResult, LagerPlatz ReturnLagerPlatz) ShowLagerauswahlDialog(
            WaWi.Artikel.Artikelstamm.Variante Artikel);

        /// <summary>
        /// Zeigt eine Auswahlfenster von Belegen ein, aus dem der gewünschte Bedarfsplaner-Beleg gewählt werden kann.
        /// </summary>
        public abstract (DialogResult, BelegBase) ShowBestellungsListeDlg(WaWi.Geschäftspartner.Lieferant Lieferant,
            BelegTyp BelegTyp, string SQL);

        /// <summary>
        /// Zeigt einen Einheitenauswahldialog an.
        /// </summary>
        /// <returns>Die gewählte Einheit.</returns>
        public abstract WindowsControlLibrary.SpecialControls.Einheiten.Einheit ShowEinheitenAuswahlDialog();

        /// <summary>
        /// Zeigt ein Fenster Lieferanschriftauswahl
        /// </summary>
        /// <param name="Anschriftalt">die alte Anschrift</param>
        /// <param name="Anschriftneu">die neue Anschrift</param>
        public abstract WaWi.Belege.Allgemein.Lieferanschrift ShowLieferanschriftAuswahlDialog(
            WaWi.Belege.Allgemein.Lieferanschrift Anschriftalt, WaWi.Belege.Allgemein.Lieferanschrift Anschriftneu);

        /// <summary>
        /// Anzeigen Auswahlfenster Löschung Lieferantenartikel
        /// </summary>
        public abstract (List<int>, List<int>)? ShowLieferantenartikelMitStammartikelLöschenDlg(
            WaWi.Artikel.Artikelstamm.VariantenCollection Varianten, bool Stammartikel);

        /// <summary>
        /// Zeigt ein Fenster mit den beiden zur Zeit aktuellen Rohstoffpreisen an
        /// </summary>
        /// <param name="DatumSperre">ob die Datumseinstellungen gesperrt werden sollen</param>
        public abstract bool ShowRohstoffpreiseEingabeDlg(Stammdaten.Rohstoffpreise.Rohstoffpreis RohstoffPreis,
            bool StammdatenSperre, bool DatumSperre);

        /// <summary>
        /// Zeigt einen Steuerschlüsselauswahldialog an.
        /// </summary>
        public abstract FiBuModul.Steuerschlüssel.Steuerschlüssel ShowSteuerschlüsselAuswahlDialog(
            FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselOrg,
            FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel1,
            FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel2,
            FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel3);

        /// <summary>
        /// Zeigt das Protokoll einer Überführung an.
        /// </summary>
        /// <param name="S">Fenstertitel.</param>
        /// <param name="Logdaten">Die anzuzeigenden Protokolldaten.</param>
        public abstract bool ShowÜberführungLogDlg(string S, string Logdaten);

        /// <summary>
        /// Zeigt den Peridonedialog für Provision an
        /// </summary>
        /// <param name="pbp">Die Berechnungsperiode.</param>
        public abstract bool ShowPeriodenNameDialog(ProvisionBerechnungPeriode pbp);

        /// <summary>
        /// Zeigt ein Fenster zur Auswahl des durchzuführenden Tasks an
        /// </summary>
        public abstract bool ShowObjektÜberführungsDialog(IArtikelPosition Pos, IBeleg ZielBeleg);

        /// <summary>
        /// Zeigt den Dialog für die Preisfindung an
        /// </summary>
        public abstract (DialogResult ReturnDialogResult, ListView PreisListView, Währung FindWährung, WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog BestProdukt, decimal Preis, decimal Rabatt)
            ShowPreisfindungsDialog(
            WaWi.Artikel.Rabatte.RabattCollection RC, IArtikelPosition Pos, decimal Menge,
            bool IstVerkaufsbelegeAufrufer, Währung Belegwährung, bool Folgeartikel, bool AlleRabatte,
            Einkaufsvorschlag Vorschlag);

        #endregion Methoden
    }
}
