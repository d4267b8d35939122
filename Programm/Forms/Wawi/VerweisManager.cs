/*
 * Supplies the Warenwirtschaft's user-interface callbacks in two ways. Where a window is absent,
 * an override returns a fixed answer. Otherwise it builds a small modal dialog on the spot from
 * the private helpers at the end of the class. Dialog wraps content with a button bar. Auswahl,
 * Eingabe and MengenBearbeiten use it and return a row index or -1, an array of strings or null,
 * or an array of decimals or null. The overrides then write those values back into the objects
 * they were given and, in some cases, persist them through Save, Delete, BestandAnpassen2 or the
 * Postbuch entry. Most dialogs are built and shown inside InvokeHelper.InvokeIfRequired, owned by
 * MainWindowHelper.MainWindow, and the ecoDMS calls go through DmsManager.Instanz.GetClient.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis.Dms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using WaWi.Artikel.Rabatte;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using Lieferanschrift = WaWi.Belege.Allgemein.Lieferanschrift;
using Steuerschlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel;

namespace Forms.Wawi
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen der Warenwirtschaft; das Programm setzt sie beim Start als Instanz.
    /// Die eigenen Fenster der Warenwirtschaft (Suchpanel, Belegformulare, Dokumentensteuerelement, UBL-Export) enthält
    /// der Baum nicht; ihre Abfragen laufen über die allgemeinen Dialoge, und was nur ein fehlendes Fenster zeigen könnte,
    /// bleibt aus, ohne die Arbeit des Aufrufers rückgängig zu machen.
    /// </summary>
    public class VerweisManager : Daten.Wawi.VerweisManager
    {
        /// <summary>
        /// Die Auswahl „Archivierte Ansprechpartner drucken“ gehört zum Geschäftspartner-Suchpanel, das der Baum nicht
        /// enthält; ohne das Panel bleibt sie aus, wie dessen Kontrollkästchen beim Öffnen.
        /// </summary>
        public override bool GeschäftspartnerSuchPanelAnsprArchivdrucken => false;

        /// <summary>
        /// Löscht die DMS-Dokumente des Datensatzes und die der mitsynchronisierten Datensätze (z. B. der Buchung eines
        /// verbuchten Belegs); ohne ecoDMS-Client gibt es nichts zu löschen.
        /// </summary>
        public override void EcoDmsLadeundLöscheDokumente(DmsOrdnerEnum Ordner, int DokID, Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur)
        {
            // A missing client skips everything, including the synchronized records, and the
            // method returns without an error.
            EcoDmsClient client = DmsManager.Instanz.GetClient<EcoDmsClient>();
            if (client == null)
                return;

            // The record's own documents go first, then every ID of every synchronized folder; for
            // example, {Buchung: [7, 9]} adds calls for (Buchung, 7) and (Buchung, 9). Each folder
            // enum is translated through ZuDmsOrdner.
            client.LadeundLöscheDokumente(ZuDmsOrdner(Ordner), DokID);
            // A null structure means only the record's own documents are removed.
            if (SynchroStruktur != null)
                foreach (var bereich in SynchroStruktur)
                    foreach (int id in bereich.Value)
                        client.LadeundLöscheDokumente(ZuDmsOrdner(bereich.Key), id);
        }

        /// <summary>
        /// Ein Dokumentensteuerelement (DokControl der Warenwirtschaft) enthält der Baum nicht: null.
        /// </summary>
        public override IDokControlDms ErstelleDokControlDms()
        {
            return null;
        }

        /// <summary>
        /// Der ecoDMS-Client der aktuellen Einstellungen; null, wenn ecoDMS nicht eingestellt oder nicht erreichbar ist.
        /// </summary>
        public override IEcoDmsClient ErstelleEcoDmsClient()
        {
            return DmsManager.Instanz.GetClient<EcoDmsClient>();
        }

        /// <summary>
        /// Den UBL-2.1-XML-Export der Rechnungen enthält der Baum nicht: kein QR-Code (null), der Beleg wird ohne ihn gedruckt.
        /// </summary>
        public override QRKodierung GetQrVonUBLXMLExport(BelegBase Beleg, WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung WE)
        {
            return null;
        }

        /// <summary>
        /// Trägt den gedruckten Beleg mit seinem PDF als Postausgang an seinen Geschäftspartner ins Postbuch ein.
        /// </summary>
        public override void InsPostbuchEintragen(IBeleg Beleg, KeyValuePair<string, IEcoDmsDokument> BelegPDFPfad)
        {
            // Adresstyp becomes LieferantHersteller only when the partner is a Lieferant; any
            // other partner, or none, gives KundeInteressent. Firma holds the partner ID as text,
            // or an empty string when there is no partner. Betreff joins the type name and number,
            // e.g. "Rechnung" and "1001" give "Rechnung 1001".
            var eintrag = new WaWi.Postbuch.Postbucheintrag
            {
                Posttyp = Posttyp.Postausgang,
                Bestätigt = true,
                Adresstyp = Beleg.Geschäftspartner is WaWi.Geschäftspartner.Lieferant ? PostAdresstyp.LieferantHersteller : PostAdresstyp.KundeInteressent,
                Firma = Beleg.Geschäftspartner?.ID.ToString() ?? "",
                Email = Beleg.Geschäftspartner?.Email ?? "",
                Betreff = BelegTypenEnum.GetByID(Beleg.BelegTyp).Bezeichnung + " " + Beleg.BelegNummer,
                Anschrift = Beleg.Anschrift?.Clone(true),
            };
            // The PDF is attached as a recipient entry only when it has a non-empty key; otherwise
            // the entry is saved without an attachment.
            if (!string.IsNullOrEmpty(BelegPDFPfad.Key))
                eintrag.HinzufügenZumEmpfänger(BelegPDFPfad, false);
            // The save runs between entering and leaving edit mode on the new entry; this order is
            // kept as it stands.
            eintrag.AktiviereEditiermodus();
            eintrag.SpeichereDatensatz();
            eintrag.VerlasseEditiermodus();
        }

        /// <summary>
        /// Das Bearbeitungsformular der Einkaufsbelege enthält der Baum nicht: der gespeicherte Beleg wird gemeldet und
        /// sein Bearbeitungsmodus beendet, wie beim Schließen des Formulars.
        /// </summary>
        public override void OpenEinkaufsBelegEditFormular(BelegBase Beleg, Form Parent)
        {
            // The message is built from the type name and the number, and it is sent immediately
            // rather than queued (MessageOutput.SofortVersenden).
            Daten.VerweisManager.SendMessage(Sprachtools.Translate("{0} {1} wurde gespeichert.", BelegTypenEnum.GetByID(Beleg.BelegTyp).Bezeichnung, Beleg.BelegNummer),
                BelegTypenEnum.GetByID(Beleg.BelegTyp).Bezeichnung, output: MessageOutput.SofortVersenden);
            // Ends the edit mode that the caller left open for the form that does not exist here.
            Beleg.LeaveEditmode();
        }

        /// <summary>
        /// Item1: als Standard-Lieferanschrift setzen, Item2: alle Artikelpositionen übernehmen, Item3: vorhandene
        /// Lieferanschriften ersetzen, Item4: als neue Lieferanschrift hinzufügen; Abbrechen lässt alles, wie es ist (null).
        /// </summary>
        public override (bool Item1, bool Item2, bool Item3, bool Item4)? ShowAnspÄnderungsDlg(bool bereitsVorhanden, int GeschäftspartnerID)
        {
            // The result tuple is built from controls that are read after the dialog closes, so it
            // must be created inside this block.
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // Both check boxes start unticked, so pressing OK without changes gives Item1 and
                // Item2 as false.
                var standard = new CheckBox { Text = Sprachtools.Translate("Als Standard-Lieferanschrift setzen"), AutoSize = true };
                var positionen = new CheckBox { Text = Sprachtools.Translate("Für alle Artikelpositionen übernehmen"), AutoSize = true };
                // "Replace" is preselected, which means Item3 is true by default whenever the
                // radio buttons are shown.
                var ersetzen = new RadioButton { Text = Sprachtools.Translate("Vorhandene Lieferanschriften ersetzen"), AutoSize = true, Checked = true };
                var hinzufügen = new RadioButton { Text = Sprachtools.Translate("Als weitere Lieferanschrift hinzufügen"), AutoSize = true };
                var felder = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
                felder.Controls.Add(new Label { Text = Sprachtools.Translate("Der Ansprechpartner wurde geändert. Wie soll mit der Lieferanschrift verfahren werden?"), AutoSize = true });
                // The replace/add choice is offered only when no delivery address exists yet
                // (bereitsVorhanden false).
                if (!bereitsVorhanden)
                    felder.Controls.AddRange(new Control[] { ersetzen, hinzufügen });
                felder.Controls.AddRange(new Control[] { standard, positionen });

                using (var dlg = Dialog(Sprachtools.Translate("Lieferanschrift"), felder, new Size(460, 220)))
                {
                    // On cancel, null is cast to the nullable tuple so that the lambda's return
                    // type matches the method's nullable result.
                    if (dlg.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK)
                        return ((bool, bool, bool, bool)?)null;
                    // The !bereitsVorhanden guard keeps the hidden, preselected radio button from
                    // leaking into the result. With bereitsVorhanden false, the default selection
                    // and only "standard" ticked, the result is (true, false, true, false); with
                    // bereitsVorhanden true it is (true, false, false, false).
                    return (standard.Checked, positionen.Checked, !bereitsVorhanden && ersetzen.Checked, !bereitsVorhanden && hinzufügen.Checked);
                }
            });
        }

        /// <summary>
        /// Zeigt die Vertreter mit ihren Anteilen; von Hand geänderte Anteile stehen danach in Anteil.
        /// </summary>
        public override (DialogResult ReturnDialogResult, bool ShowErstellArt, decimal RemProzente, AnteilZuordnung ReturnAnteilZuordnung) ShowAnteilZuordnungsDlg(
            Anteil[] Anteil, decimal GesamtProzent, string Text, bool DialogAnzeigen, AnteilZuordnung AnteilZuordnung)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // Row i of this grid stands for Anteil[i]; the write-back further down depends on
                // that index match.
                var tabelle = new DataGridView { AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                tabelle.Columns.Add("Vertreter", Sprachtools.Translate("Vertreter"));
                tabelle.Columns.Add("Verknüpfung", Sprachtools.Translate("Verknüpfung"));
                tabelle.Columns.Add("Anteil", Sprachtools.Translate("Anteil %"));
                tabelle.Columns[0].ReadOnly = tabelle.Columns[1].ReadOnly = true;
                // A Vertreter is constructed for each share only to show its Name; the link type
                // may be null, which leaves an empty cell.
                foreach (Anteil a in Anteil)
                    tabelle.Rows.Add(new Vertreter(User.Current, a.vertreterID).Name, a.VerknüpfungsTyp?.Bezeichnung, a.anteil);

                // The NumericUpDown accepts 0 to 1000 with two decimals, so GesamtProzent has to
                // lie in that range when it is assigned here.
                var gesamt = new NumericUpDown { Maximum = 1000, DecimalPlaces = 2, Value = GesamtProzent };
                // The box reflects the incoming mode: it is ticked only for ManuellZuordnen, and
                // any other value is treated as automatic.
                var manuell = new CheckBox { Text = Sprachtools.Translate("Anteile manuell zuordnen"), AutoSize = true, Checked = AnteilZuordnung == AnteilZuordnung.ManuellZuordnen };
                var anzeigen = new CheckBox { Text = Sprachtools.Translate("Dialog weiterhin anzeigen"), AutoSize = true, Checked = DialogAnzeigen };
                var unten = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
                unten.Controls.AddRange(new Control[] { new Label { Text = Sprachtools.Translate("Gesamtprozent"), AutoSize = true }, gesamt, manuell, anzeigen });
                var inhalt = new Panel();
                tabelle.Dock = DockStyle.Fill;
                inhalt.Controls.Add(tabelle);
                // The grid (Fill) is added before the bottom bar (Bottom), so the bar keeps its 34
                // px and the grid takes the remaining space.
                inhalt.Controls.Add(unten);

                using (var dlg = Dialog(Text, inhalt, new Size(620, 340)))
                {
                    DialogResult dr = dlg.ShowDialog(MainWindowHelper.MainWindow);
                    // On any non-OK result, the incoming values are handed back unchanged and the
                    // Anteil array is left untouched.
                    if (dr != DialogResult.OK)
                        return (dr, DialogAnzeigen, GesamtProzent, AnteilZuordnung);
                    AnteilZuordnung zuordnung = manuell.Checked ? AnteilZuordnung.ManuellZuordnen : AnteilZuordnung.Automatisch;
                    // Only manual mode copies the edited cells back; in automatic mode the shares
                    // stay as they came in, even if the user edited them.
                    if (zuordnung == AnteilZuordnung.ManuellZuordnen)
                        for (int i = 0; i < Anteil.Length; i++)
                            Anteil[i].anteil = Convert.ToInt32(tabelle.Rows[i].Cells[2].Value);
                    // Returns the ticked state of "keep showing", the possibly edited total, and
                    // the chosen mode.
                    return (dr, anzeigen.Checked, gesamt.Value, zuordnung);
                }
            });
        }

        /// <summary>
        /// Two editable fields prefilled with the current numbers. On OK both ref values are
        /// overwritten and true is returned; on cancel they stay as they were and false is
        /// returned.
        /// </summary>
        public override bool ShowArtikelnummerEingabeDialog(ref string Artikelnummer, ref string Artikelnummer2, bool Wiederholung)
        {
            // The title depends on Wiederholung.
            string titel = Wiederholung ? Sprachtools.Translate("Artikelnummer eingeben") : Sprachtools.Translate("Artikelnummer neu eingeben");
            string[] werte = Eingabe(titel, (Sprachtools.Translate("Artikelnummer"), Artikelnummer, false), (Sprachtools.Translate("Artikelnummer 2"), Artikelnummer2, false));
            if (werte == null)
                return false;
            Artikelnummer = werte[0];
            Artikelnummer2 = werte[1];
            return true;
        }

        /// <summary>
        /// Lagervarianten mit ihrer Menge; eine geänderte Menge wird als Korrektur gebucht (ohne Basisartikel).
        /// Liefert true, wenn abgebrochen wurde.
        /// </summary>
        public override bool ShowAuswahlPopup(List<LagerVariantenAnzeigeObjekt> Al, string WindowCaption, string StringCaption, string SollCaption, string LabelText)
        {
            // No delete array is passed, so the dialog shows only quantities and the caption, one
            // row per variant in list order.
            decimal[] mengen = MengenBearbeiten(WindowCaption, StringCaption, SollCaption, LabelText,
                Al.Select(lv => (lv.Lagerplatzbez, lv.Menge)).ToList(), null);
            // A null result means cancel; the return value is inverted here, with true meaning
            // "cancelled".
            if (mengen == null)
                return true;
            // Only changed rows are booked, and the difference is booked rather than the new
            // total. For example, Menge 10 entered as 12 books BestandAnpassen2(2, false) and then
            // sets the display object to 12.
            for (int i = 0; i < Al.Count; i++)
                if (mengen[i] != Al[i].Menge)
                {
                    new LagerVariante(User.Current, Al[i].ID).BestandAnpassen2(mengen[i] - Al[i].Menge, false);
                    Al[i].Menge = mengen[i];
                }
            return false;
        }

        /// <summary>
        /// Lagerobjekte mit ihrer Menge; geänderte Mengen werden gespeichert, angehakte Objekte gelöscht.
        /// Liefert true, wenn abgebrochen wurde.
        /// </summary>
        public override bool ShowAuswahlPopup(LEOList Al, string WindowCaption, string StringCaption, string SollCaption, string LabelText)
        {
            // MengenBearbeiten fills this array in place after OK, so it must have one slot per
            // row.
            var löschen = new bool[Al.Count];
            decimal[] mengen = MengenBearbeiten(WindowCaption, StringCaption, SollCaption, LabelText,
                Al.Select(leo => (string.Join(" ", new[] { leo.Lagerplatz?.ToString(), leo.Serial, leo.Charge, leo.Bezeichnung }.Where(s => !string.IsNullOrEmpty(s))), leo.Menge)).ToList(), löschen);
            if (mengen == null)
                return true;
            for (int i = 0; i < Al.Count; i++)
            {
                // Deletion takes priority: a ticked row is deleted even if its quantity was also
                // edited, and nothing is saved for it.
                if (löschen[i])
                    Al[i].Delete();
                else if (mengen[i] != Al[i].Menge)
                {
                    // Unchanged rows are not saved at all.
                    Al[i].Menge = mengen[i];
                    Al[i].Save();
                }
            }
            return false;
        }

        public override (DialogResult ReturnDialogResult, LagerPlatz ReturnLagerPlatz) ShowLagerauswahlDialog(WaWi.Artikel.Artikelstamm.Variante Artikel)
        {
            // Every storage place ID is read in ascending order and resolved through LagerManager,
            // and unresolved ones are dropped. The filtered list is also the source of the rows,
            // so the returned index points straight into plätze.
            var plätze = DbConnection.Current.getSingleColumn_Int32("SELECT LagerPlatzID FROM lagerplatz ORDER BY LagerPlatzID")
                .Select(id => LagerManager.GetLagerPlatz(id)).Where(lp => lp != null).ToList();
            // The article is used only in the title; a null article leaves the number empty.
            int wahl = Auswahl(Sprachtools.Translate("Lagerauswahl") + " - " + Artikel?.Artikelnummer, new[] { Sprachtools.Translate("Lagerplatz") },
                plätze.Select(lp => new[] { lp.ToString() }));
            // -1 from Auswahl, whether from cancel or no selection, becomes (Cancel, null).
            return wahl < 0 ? (DialogResult.Cancel, null) : (DialogResult.OK, plätze[wahl]);
        }

        /// <summary>
        /// Zeigt die vorhandenen Belege des Lieferanten: Yes ergänzt den gewählten Beleg, No legt einen neuen an,
        /// Cancel überspringt den Lieferanten.
        /// </summary>
        public override (DialogResult, BelegBase) ShowBestellungsListeDlg(WaWi.Geschäftspartner.Lieferant Lieferant, BelegTyp BelegTyp, string SQL)
        {
            // The query runs and is loaded into a DataTable outside the InvokeIfRequired block, so
            // the grid only binds to the finished table. The SQL must yield a BelegID column,
            // which is read further down.
            var belege = new DataTable();
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(SQL))
                belege.Load(reader);

            return InvokeHelper.InvokeIfRequired(() =>
            {
                var tabelle = new DataGridView { DataSource = belege, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };
                // Three buttons map to Yes, No and Cancel; Dialog makes Yes the Enter key and
                // Cancel the Escape key.
                using (var dlg = Dialog(Sprachtools.Translate("Vorhandene Belege von {0}", Lieferant?.Firmenname), tabelle, new Size(720, 380),
                    (Sprachtools.Translate("Zum Beleg hinzufügen"), DialogResult.Yes), (Sprachtools.Translate("Neuer Beleg"), DialogResult.No), (Sprachtools.Translate("Überspringen"), DialogResult.Cancel)))
                {
                    DialogResult dr = dlg.ShowDialog(MainWindowHelper.MainWindow);
                    if (dr == DialogResult.Yes)
                    {
                        // Pressing "add to document" with no current row falls back to No, which
                        // means a new document.
                        if (tabelle.CurrentRow == null)
                            return (DialogResult.No, (BelegBase)null);
                        // The selected row's BelegID is converted to int and loaded through
                        // BelegController.
                        int belegID = Convert.ToInt32(((DataRowView)tabelle.CurrentRow.DataBoundItem)["BelegID"]);
                        return (dr, BelegController.BelegLaden(belegID));
                    }
                    // No, Cancel, or closing the window (which in WinForms gives Cancel) all
                    // return no document.
                    return (dr, null);
                }
            });
        }

        public override Einheit ShowEinheitenAuswahlDialog()
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // Returns the chosen unit only on OK, otherwise null.
                using (var dlg = new EinheitenSuchDialog(User.Current))
                    return dlg.ShowDialog(MainWindowHelper.MainWindow) == DialogResult.OK ? dlg.GewählteEinheit : null;
            });
        }

        /// <summary>
        /// Fragt, ob die bisherige oder die aktuelle Lieferanschrift des Partners gelten soll; Abbrechen liefert null.
        /// </summary>
        public override Lieferanschrift ShowLieferanschriftAuswahlDialog(Lieferanschrift Anschriftalt, Lieferanschrift Anschriftneu)
        {
            // Row 0 is the old address and row 1 the new one. Both must be non-null because
            // Bezeichnung is read directly. The second column reads as "Straße, Plz Ort", with the
            // Anschrift parts allowed to be missing.
            int wahl = Auswahl(Sprachtools.Translate("Lieferanschrift auswählen"), new[] { Sprachtools.Translate("Lieferanschrift"), Sprachtools.Translate("Anschrift") },
                new[] { Anschriftalt, Anschriftneu }.Select(l => new[] { l.Bezeichnung + " " + l.AnsprechpartnerName, l.Anschrift?.Straße + ", " + l.Anschrift?.Plz + " " + l.Anschrift?.Ort }));
            // The index maps back to the two parameters: 0 gives the old address and 1 gives the
            // new one.
            return wahl < 0 ? null : (wahl == 0 ? Anschriftalt : Anschriftneu);
        }

        /// <summary>
        /// Die Lieferantenartikel der Varianten: Item1 die angehakten, die ohne Stammartikel erhalten bleiben, Item2 die übrigen,
        /// die mit ihm gehen (ihre Fremdleistungsrabatte werden vorher gesichert). Ohne Lieferantenartikel wird nicht gefragt.
        /// </summary>
        public override (List<int>, List<int>)? ShowLieferantenartikelMitStammartikelLöschenDlg(WaWi.Artikel.Artikelstamm.VariantenCollection Varianten, bool Stammartikel)
        {
            // Gathers every supplier article of the given variants with a single IN query built by
            // DbTools.Tuple2String; a null or empty variant collection skips the query.
            var artikel = new List<(int ID, string Bestellnummer, string Bezeichnung)>();
            if (Varianten != null && Varianten.Count > 0)
                using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT LieferantenArtikelstammID, aBestellnummer, aBezeichnung1 FROM lieferantenartikelstamm WHERE VariantenID IN"
                    + DbTools.Tuple2String(Varianten.Select(v => v.VariantenID))))
                    while (r.Read())
                        artikel.Add((r.GetInt32("LieferantenArtikelstammID"), r.GetString("aBestellnummer"), r.GetString("aBezeichnung1")));
            // With no supplier articles, two empty lists are returned rather than null, so the
            // caller carries on as if confirmed without asking; null is reserved for cancel.
            if (artikel.Count == 0)
                return (new List<int>(), new List<int>());

            return InvokeHelper.InvokeIfRequired(() =>
            {
                var liste = new CheckedListBox { CheckOnClick = true };
                foreach (var a in artikel)
                    liste.Items.Add(a.Bestellnummer + " " + a.Bezeichnung, true);
                var inhalt = new Panel();
                liste.Dock = DockStyle.Fill;
                inhalt.Controls.Add(liste);
                // The explanation text changes only in wording between deleting a master article
                // and deleting a plain article.
                inhalt.Controls.Add(new Label { Dock = DockStyle.Top, Height = 36, Text = Sprachtools.Translate(Stammartikel
                    ? "Angehakte Lieferantenartikel bleiben ohne Stammartikel erhalten, die übrigen werden mit dem Stammartikel gelöscht."
                    : "Angehakte Lieferantenartikel bleiben ohne Artikel erhalten, die übrigen werden mit dem Artikel gelöscht.") });
                using (var dlg = Dialog(Sprachtools.Translate("Lieferantenartikel"), inhalt, new Size(520, 320)))
                {
                    if (dlg.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK)
                        return ((List<int>, List<int>)?)null;
                    // CheckedIndices line up with artikel because the items were added in the same
                    // order. For example, IDs [5, 8, 9] with 8 unticked give ([5, 9], [8]).
                    var behalten = liste.CheckedIndices.Cast<int>().Select(i => artikel[i].ID).ToList();
                    return (behalten, artikel.Select(a => a.ID).Except(behalten).ToList());
                }
            });
        }

        public override bool ShowRohstoffpreiseEingabeDlg(Stammdaten.Rohstoffpreise.Rohstoffpreis RohstoffPreis, bool StammdatenSperre, bool DatumSperre)
        {
            // Formatting and parsing use the same current culture, so values such as "12,50" under
            // a German culture survive the round trip.
            var kultur = CultureInfo.CurrentCulture;
            // Locked master fields and a locked date are shown read-only but are still returned in
            // the array.
            string[] werte = Eingabe(Sprachtools.Translate("Rohstoffpreis"),
                (Sprachtools.Translate("Bezeichnung"), RohstoffPreis.Bezeichnung, StammdatenSperre),
                (Sprachtools.Translate("Pro Kilogramm"), RohstoffPreis.ProKilogramm.ToString(kultur), StammdatenSperre),
                (Sprachtools.Translate("Wert"), RohstoffPreis.Wert.ToString(kultur), false),
                (Sprachtools.Translate("Aufschlag"), RohstoffPreis.Aufschlag.ToString(kultur), false),
                (Sprachtools.Translate("Letzte Änderung"), RohstoffPreis.LetzteÄnderung?.Datum.ToString("d", kultur), DatumSperre));
            if (werte == null)
                return false;
            // The values are written back by position in the field order above; decimal.Parse
            // expects text that the current culture can read.
            RohstoffPreis.Bezeichnung = werte[0];
            RohstoffPreis.ProKilogramm = decimal.Parse(werte[1], kultur);
            RohstoffPreis.Wert = decimal.Parse(werte[2], kultur);
            RohstoffPreis.Aufschlag = decimal.Parse(werte[3], kultur);
            // The date is changed only when it is not locked and not blank; a blank field keeps
            // the previous LetzteÄnderung.
            if (!DatumSperre && !string.IsNullOrWhiteSpace(werte[4]))
                RohstoffPreis.LetzteÄnderung = new ZephirDate(DateTime.Parse(werte[4], kultur));
            return true;
        }

        /// <summary>
        /// Der Steuerschlüssel des Artikels fehlt im Beleg: Auswahl unter den Steuerschlüsseln des Belegs; Abbrechen liefert null.
        /// </summary>
        public override Steuerschlüssel ShowSteuerschlüsselAuswahlDialog(Steuerschlüssel SteuerschlüsselOrg, Steuerschlüssel Steuerschlüssel1, Steuerschlüssel Steuerschlüssel2, Steuerschlüssel Steuerschlüssel3)
        {
            // Null keys are dropped first, so the index refers to the filtered list. For example,
            // with only keys 1 and 3 present, choosing row 1 returns Steuerschlüssel3.
            var schlüssel = new[] { Steuerschlüssel1, Steuerschlüssel2, Steuerschlüssel3 }.Where(s => s != null).ToList();
            // The title shows the missing key's number and Bezeichnung; a null original leaves
            // that part blank.
            int wahl = Auswahl(Sprachtools.Translate("Steuerschlüssel {0} ist im Beleg nicht vorhanden", SteuerschlüsselOrg?.ToString() + " " + SteuerschlüsselOrg?.Bezeichnung),
                new[] { Sprachtools.Translate("Nummer"), Sprachtools.Translate("Bezeichnung") }, schlüssel.Select(s => new[] { s.ToString(), s.Bezeichnung }));
            return wahl < 0 ? null : schlüssel[wahl];
        }

        /// <summary>
        /// Shows the log with OK and Cancel; the method returns true only for OK.
        /// </summary>
        public override bool ShowÜberführungLogDlg(string S, string Logdaten)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                using (var dlg = new ProtokollDialog(Logdaten, S, MessageBoxButtons.OKCancel))
                    return dlg.ShowDialog(MainWindowHelper.MainWindow) == DialogResult.OK;
            });
        }

        /// <summary>
        /// Fragt den Namen der abgeschlossenen Provisionsperiode ab und speichert ihn.
        /// </summary>
        public override bool ShowPeriodenNameDialog(ProvisionBerechnungPeriode pbp)
        {
            // Without a stored name, the suggestion is built from the period with two-digit
            // months, e.g. months 1 and 12 give "01/JahrAnfang - 12/JahrEnde" with the years
            // filled in. The entered text is read from dlg.Verzeichnis.
            string name = InvokeHelper.InvokeIfRequired(() =>
            {
                using (var dlg = new ZephirTextEingabeDialog(Sprachtools.Translate("Name der Periode"), Sprachtools.Translate("Provisionsperiode"),
                    pbp.Name ?? $"{pbp.MonatAnfang:00}/{pbp.JahrAnfang} - {pbp.MonatEnde:00}/{pbp.JahrEnde}"))
                    return dlg.ShowDialog(MainWindowHelper.MainWindow) == DialogResult.OK ? dlg.Verzeichnis : null;
            });
            // On cancel the period is neither renamed nor saved.
            if (name == null)
                return false;
            pbp.Name = name;
            // The new name is persisted right away through Save.
            pbp.Save();
            return true;
        }

        /// <summary>
        /// Die Lagerobjekte der Position mit der Menge, die in den Zielbeleg übernommen wird (ÜberführungsMenge);
        /// false bei Abbruch.
        /// </summary>
        public override bool ShowObjektÜberführungsDialog(IArtikelPosition Pos, IBeleg ZielBeleg)
        {
            // Takes a fixed snapshot of the single objects so that the returned quantities line up
            // by index.
            var objekte = Pos.EinzelObjekte.ToList();
            // The position's quantity, formatted with two decimals, is shown as the target
            // ("Soll") in the column header, and each row starts at its current ÜberführungsMenge.
            decimal[] mengen = MengenBearbeiten("Lagerobjekte überführen", ZielBeleg?.VolleNummer, Pos.Menge.ToString("n2"), Pos.ArtikelNummer + " " + Pos.Bezeichnung1,
                objekte.Select(o => (string.Join(" ", new[] { o.Serial, o.Charge, o.Bezeichnung }.Where(s => !string.IsNullOrEmpty(s))), o.ÜberführungsMenge)).ToList(), null);
            if (mengen == null)
                return false;
            // Every object receives its value, changed or not; nothing is saved here.
            for (int i = 0; i < objekte.Count; i++)
                objekte[i].ÜberführungsMenge = mengen[i];
            return true;
        }

        /// <summary>
        /// Zeigt die gefundenen Preise und Rabatte; der Benutzer wählt eine Zeile und trägt Preis und Rabatt (Betrag) ein.
        /// Die Währung ist die der gewählten Zeile, sonst die des Belegs.
        /// </summary>
        public override (DialogResult ReturnDialogResult, ListView PreisListView, Währung FindWährung, WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog BestProdukt, decimal Preis, decimal Rabatt)
            ShowPreisfindungsDialog(RabattCollection RC, IArtikelPosition Pos, decimal Menge, bool IstVerkaufsbelegeAufrufer, Währung Belegwährung, bool Folgeartikel, bool AlleRabatte, Einkaufsvorschlag Vorschlag)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // One row per discount of the collection; the Rabatt itself sits in Tag so that
                // the selection leads back to it.
                var liste = Liste(Sprachtools.Translate("Art"), Sprachtools.Translate("Menge"), Sprachtools.Translate("Wert"), Sprachtools.Translate("Quelle"));
                foreach (Rabatt r in RC.Rabatte)
                    liste.Items.Add(new ListViewItem(new[] { r.RabattTyp?.Bezeichnung, r.Menge.ToString("n2"), r.Wert.ToString("n4"), r.PreisQuelle.ToString() }) { Tag = r });
                // The price starts at the position's unit price and must lie within
                // ±1,000,000,000; the discount starts at 0 with four decimals.
                var preis = new NumericUpDown { Minimum = -1000000000, Maximum = 1000000000, DecimalPlaces = 4, Value = Pos.EinzelPreis, Width = 140 };
                var rabatt = new NumericUpDown { Minimum = -1000000000, Maximum = 1000000000, DecimalPlaces = 4, Width = 140 };
                var unten = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
                unten.Controls.AddRange(new Control[] { new Label { Text = Sprachtools.Translate("Preis"), AutoSize = true }, preis, new Label { Text = Sprachtools.Translate("Rabatt"), AutoSize = true }, rabatt });
                var inhalt = new Panel();
                liste.Dock = DockStyle.Fill;
                inhalt.Controls.Add(liste);
                inhalt.Controls.Add(unten);
                using (var dlg = Dialog(Sprachtools.Translate("Preisfindung") + " - " + Pos.Artikel?.Artikelnummer + " (" + Menge.ToString("n2") + ")", inhalt, new Size(640, 360)))
                {
                    DialogResult dr = dlg.ShowDialog(MainWindowHelper.MainWindow);
                    // der Aufrufer liest die Auswahl der Liste nach dem Schließen: sie geht nicht mit dem Dialog weg
                    inhalt.Controls.Remove(liste);
                    // Liste disallows multi-select, so at most one item is selected; with none
                    // selected, no discount is chosen.
                    Rabatt gewählt = liste.SelectedItems.Count > 0 ? (Rabatt)liste.SelectedItems[0].Tag : null;
                    // The currency comes from the chosen discount only when its WährungID is
                    // valid; otherwise, or with nothing chosen, the document currency is used.
                    Währung währung = gewählt != null && DatensatzToolkit.IsValidID(gewählt.WährungID) ? Währung.GetByID(gewählt.WährungID) : Belegwährung;
                    // The values are returned whatever the dialog result was, so callers have to
                    // check ReturnDialogResult before using the price and discount.
                    return (dr, liste, währung, gewählt?.Katalogartikel, preis.Value, rabatt.Value);
                }
            });
        }

        #region Hilfen

        /// <summary>
        /// Both enum wrappers share IDs, so the DMS folder is looked up by the ID of the given
        /// DmsOrdnerEnum.
        /// </summary>
        private static DmsOrdner ZuDmsOrdner(DmsOrdnerEnum Ordner) => (DmsOrdner)EnumWrapper.GetByID(typeof(DmsOrdner), Ordner.ID);

        /// <summary>
        /// Ein einfacher Dialog um Inhalt mit den Schaltflächen (ohne Angabe: OK und Abbrechen).
        /// </summary>
        private static ZephirBaseDialog Dialog(string Titel, Control Inhalt, Size Größe, params (string Text, DialogResult Ergebnis)[] Schaltflächen)
        {
            // Without explicit buttons, OK and Abbrechen are used, which matches the OK checks in
            // the callers.
            if (Schaltflächen.Length == 0)
                Schaltflächen = new[] { (Sprachtools.Translate("OK"), DialogResult.OK), (Sprachtools.Translate("Abbrechen"), DialogResult.Cancel) };
            var dlg = new ZephirBaseDialog { Text = Titel, ClientSize = Größe, MinimizeBox = false, MaximizeBox = false };
            var leiste = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            // The bar flows right to left and the list is walked in reverse, so the buttons appear
            // in the given order. For example, (Yes, No, Cancel) is added as Cancel, No, Yes and
            // shown left to right as Yes, No, Cancel.
            foreach (var (text, ergebnis) in Enumerable.Reverse(Schaltflächen))
            {
                var knopf = new Button { Text = text, DialogResult = ergebnis, AutoSize = true };
                leiste.Controls.Add(knopf);
                // Enter triggers OK or Yes and Escape triggers Cancel; other results, such as No,
                // get no key.
                if (ergebnis == DialogResult.OK || ergebnis == DialogResult.Yes)
                    dlg.AcceptButton = knopf;
                if (ergebnis == DialogResult.Cancel)
                    dlg.CancelButton = knopf;
            }
            // The content is added before the bottom bar so that the bar claims its 40 px and the
            // filled content takes the rest.
            Inhalt.Dock = DockStyle.Fill;
            dlg.Controls.Add(Inhalt);
            dlg.Controls.Add(leiste);
            return dlg;
        }

        private static ListView Liste(params string[] Spalten)
        {
            // Details view with full-row, single selection; HideSelection false keeps the
            // selection visible while the buttons have focus.
            var liste = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            foreach (string spalte in Spalten)
                liste.Columns.Add(spalte, 150);
            return liste;
        }

        /// <summary>
        /// Auswahl einer Zeile; liefert ihren Index oder -1 bei Abbruch (oder ohne Auswahl).
        /// </summary>
        private static int Auswahl(string Titel, string[] Spalten, IEnumerable<string[]> Zeilen)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                ListView liste = Liste(Spalten);
                foreach (string[] zeile in Zeilen)
                    liste.Items.Add(new ListViewItem(zeile));
                // The first row is preselected so that OK without clicking returns 0; an empty
                // list has nothing to select and yields -1.
                if (liste.Items.Count > 0)
                    liste.Items[0].Selected = true;
                using (var dlg = Dialog(Titel, liste, new Size(520, 300)))
                {
                    // Activating an item, by double-click or Enter, sets the modal dialog's
                    // DialogResult to OK, which closes it as if OK had been pressed.
                    liste.ItemActivate += (s, e) => dlg.DialogResult = DialogResult.OK;
                    if (dlg.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK || liste.SelectedIndices.Count == 0)
                        return -1;
                    return liste.SelectedIndices[0];
                }
            });
        }

        /// <summary>
        /// Eingabe beschrifteter Textfelder; liefert die Werte oder null bei Abbruch.
        /// </summary>
        private static string[] Eingabe(string Titel, params (string Beschriftung, string Wert, bool NurLesen)[] Felder)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // Label in the first column and text box in the second, one pair per field, in
                // parameter order.
                var tabelle = new TableLayoutPanel { ColumnCount = 2, Padding = new Padding(10) };
                var textfelder = new List<TextBox>();
                foreach (var (beschriftung, wert, nurLesen) in Felder)
                {
                    // Null values show as empty text; read-only fields cannot be edited but stay
                    // in the result.
                    var feld = new TextBox { Text = wert ?? "", ReadOnly = nurLesen, Width = 260 };
                    tabelle.Controls.Add(new Label { Text = beschriftung, AutoSize = true, Anchor = AnchorStyles.Left });
                    tabelle.Controls.Add(feld);
                    textfelder.Add(feld);
                }
                // The height grows by 32 px per field, e.g. 5 fields give 60 + 160 = 220.
                using (var dlg = Dialog(Titel, tabelle, new Size(440, 60 + 32 * Felder.Length)))
                    return dlg.ShowDialog(MainWindowHelper.MainWindow) == DialogResult.OK ? textfelder.Select(t => t.Text).ToArray() : null;
            });
        }

        /// <summary>
        /// Mengen je Zeile bearbeiten (mit Löschen-Spalte, wenn Löschen angegeben ist); liefert die Mengen oder null bei Abbruch.
        /// </summary>
        private static decimal[] MengenBearbeiten(string Titel, string Hinweis, string Soll, string Beschriftung, List<(string Text, decimal Menge)> Zeilen, bool[] Löschen)
        {
            return InvokeHelper.InvokeIfRequired(() =>
            {
                // Column 0 is the read-only text, column 1 the quantity, and column 2 the optional
                // delete box; the indexes further down rely on this layout.
                var tabelle = new DataGridView { AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                tabelle.Columns.Add("Objekt", Sprachtools.Translate("Lager"));
                // The header shows the target quantity, e.g. "Menge (Soll 5,00)", and the column
                // is typed as decimal.
                tabelle.Columns.Add(new DataGridViewTextBoxColumn { Name = "Menge", HeaderText = Sprachtools.Translate("Menge") + " (" + Sprachtools.Translate("Soll") + " " + Soll + ")", ValueType = typeof(decimal) });
                tabelle.Columns[0].ReadOnly = true;
                if (Löschen != null)
                    tabelle.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Löschen", HeaderText = Sprachtools.Translate("Löschen") });
                foreach (var (text, menge) in Zeilen)
                    tabelle.Rows.Add(Löschen != null ? new object[] { text, menge, false } : new object[] { text, menge });
                var inhalt = new Panel();
                tabelle.Dock = DockStyle.Fill;
                inhalt.Controls.Add(tabelle);
                // The hint text is passed through the translator and shown on top, and the caption
                // is shown at the bottom.
                inhalt.Controls.Add(new Label { Dock = DockStyle.Top, Height = 40, Text = Sprachtools.Translate(Hinweis) });
                inhalt.Controls.Add(new Label { Dock = DockStyle.Bottom, Height = 20, Text = Beschriftung });
                using (var dlg = Dialog(Sprachtools.Translate(Titel), inhalt, new Size(600, 340)))
                {
                    if (dlg.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK)
                        return null;
                    // Commits a cell that is still being edited, so the last typed value is
                    // included in the result.
                    tabelle.EndEdit();
                    // The caller's array is filled in place; it needs at least one slot per row.
                    for (int i = 0; Löschen != null && i < Löschen.Length; i++)
                        Löschen[i] = Convert.ToBoolean(tabelle.Rows[i].Cells[2].Value);
                    // Each quantity cell goes through Convert.ToDecimal, which turns an empty
                    // (null) cell into 0.
                    return tabelle.Rows.Cast<DataGridViewRow>().Select(z => Convert.ToDecimal(z.Cells[1].Value)).ToArray();
                }
            });
        }

        #endregion Hilfen
    }
}
