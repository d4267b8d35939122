using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using WindowsControlLibrary.BaseControls; using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    /// <summary>
    /// Zephir-Suchfenster mit erweiterter Suche, Interaktion mit dem LV-Objekt, Kontextmenü
    /// </summary>
    public partial class SucheInListViewAdvanced : ZephirBaseDialog
    {
        #region Membervariables / Deklarationsteil

        // Hilfsmittel
        private BaseListView connectedListView;
        private customContextMenu cm;

        // untenstehende Membervariablen (und teilw. deren Property-Vertreter) werden überall genutzt, insbesondere in den Eventobjekten

        //Eigenschaften zur Suche/ Farbgebung
        Color extraColor = Color.LightSlateGray;
        Color noMatchColor = Color.MistyRose;
        Color ueberstimmungszeileColor = Color.LightCyan;
        Color bckgroundColor; // wird zwischenzeitlich überschrieben von connectedListView.RecoverBackgroundColor
        // zuweisung erfolgt nach der Erstinitialisierung innerhalb des Konstruktors, allerdings auch in "RecoverAllValues", da neue Instanz später zugewiesen wird

        bool changeDirection; // rückwärts
        bool fensterWasClosed; 
        bool reInit; // reinitialisiert die Suche -> Muss im Aufrufer möglich sein, daher auch mit Property zugänglich
        bool wortGefunden; // "ob etwas überhaupt gefunden wird", hatte massiv Einfluss auf die Colorierung des zeitlich versetzt wiedergefundenen Werts
        /// <summary>
        /// Slot order is direction, wortGefunden, reInit, bypass, fensterWasClosed;
        /// RecoverAllValues and the snapshot in buSuchenWeiter_Click depend on exactly this order.
        /// </summary>
        bool[] recoverConditions = new bool[5]; // Rück-/Vorwärtssuche werden initial ausgehend von einem Neustart immer ordnungsgemäß ausgeführt -> bypass = true
        bool bypass = true;

        /// <summary>
        /// Index 0 holds sIndex and index 1 holds pIndex, the same order RecoverAllValues reads
        /// them back; -1 in both marks that no search position was ever stored.
        /// </summary>
        int[] recoverIndexes = new int[2]  { -1, -1 };
        int sIndex; // aktueller Index
        /// <summary>
        /// -1 means no row is highlighted yet; deselectPreviousZeile treats any value of -1 or
        /// below as "no match" and only clears the colours instead of indexing into Items.
        /// </summary>
        int pIndex = -1; // vorigen Index speichern, initialisieren auf einen ungültigen Wert!!!
        /// <summary>
        /// Compared with the trimmed search text, so only a changed term clears the highlights and
        /// resets the position; repeating the same term keeps stepping through matches.
        /// </summary>
        string pText; // wichtig, damit gleicher Suchparameter "bckgroundColor" nicht überschreibt

        #endregion

        #region Eigenschaften

        /// <summary> [R/-] Bindungspartner des Zephir-Suchfenster. </summary>
        public BaseListView getConnectedListView
        {
            get { return connectedListView; }
        }
        /// <summary> [R/W] Suchrichtung einer möglichen Rückwärtssuche. </summary>
        public bool changeSuchRichtung
        {
            get { return changeDirection; }
            set
            {
                changeDirection = value;
            }
        }
        /// <summary> [R/W] Dialog wurde "zeitweise geschlossen und wieder geöffnet". </summary>
        public bool FensterWasClosed
        {
            get { return fensterWasClosed; }
            set
            {
                fensterWasClosed = value;
            }
        }
        /// <summary> [R/W] Suchneustart/rekonfiguration des Suchmoduls, z.B. bei Rechtschreib-/Suchrichtungsumschaltung. </summary>
        public bool restartSearch 
        {
            get { return reInit; }
            set
            {
                reInit = value;
            }
        }
        /// <summary> [R/W] kennzeichnet "ob irgenwas geschieht" und wird bei Bedarf über einen Updatevorgang neu belegt. </summary>
        public bool wortIsGefunden
        {
            get { return wortGefunden; }
            set
            {
                wortGefunden = value;
            }
        }
        /// <summary> [R/W] Zwischenspeicherung des bisher vorliegenden, aktuellen Suchchurors (Cursor muss zwischengespeichert werden bevor die nächste Zeile selektiert wird). </summary>
        public int previousIndex
        {
            get { return pIndex; }
            set
            {
                pIndex = value;
            }   
        }
        /// <summary> [R/W] Setzimpuls für den Sucherfolg bzw. Sucheifer. Bestimmt auch die Fokusierung + Selektion in der Liste. </summary>
        public int suchIndex
        {
            set
            {
                sIndex = value;
            }
            get
            {
                return sIndex;
            }
        }
        /// <summary> [R/-] Property für den vom Nutzer eingegebenen Suchbegriff. </summary>
        public string SuchText
        {
            get { return this.tbSuchtext.Text; }
        }

        #endregion

        #region Konstruktor/Dekonstruktor

        /// <summary> [Dummy]: Ausschluss intuitiver Instanziierung! </summary>
        public SucheInListViewAdvanced()
        {
            InitializeComponent();

            // Without a current user only the designer layout is built, so no key, text or mouse
            // handlers are attached.
            if (User.Current == null)
                return;
            this.buSuchenWeiter.ReturnKeyClick = true;
            this.buSuchenZurueck.ReturnKeyClick = true;
            this.buSchliessen.ReturnKeyClick = true;

            this.tbSuchtext.KeyDown += new KeyEventHandler(tbSuchtext_KeyDown);
            this.tbSuchtext.ContentChanged += new EventHandler(this.OnContentChanged);
            this.tbSuchtext.MouseDown += new MouseEventHandler(this.OnCustomizedContextMenu);            

            this.buSuchenWeiter.KeyDown += new KeyEventHandler(buSuchenWeiter_KeyDown);
            this.buSuchenZurueck.KeyDown += new KeyEventHandler(buSuchenZurueck_KeyDown);

            MouseDown += SucheInListViewAdvanced_MouseDown;
            buSuchenWeiter.NotifyDefault(true);

            // Dummy-Konstruktor -> Ausschließende KonstruktorLogik muss Zusatzkonstruktor überlassen werden!
        }

        /// <summary> [Aktiv]: Initialisiert Suchfenster und aktuellen Suchkontext. Ermittelt die Hintergrundfarbgebung. </summary>
        public SucheInListViewAdvanced(BaseListView Listview) : this()
        {
            connectedListView = Listview;
            // The loop below picks the first row whose colour is not the match colour as the
            // normal row background. With 3 rows all LightCyan it runs past the end and falls back
            // to extraColor, which ends the loop. With 0 rows bckgroundColor stays at its default.
            int items = connectedListView.Items.Count;

            if (items != 0)
            {
                int i = 0;

                do
                {
                    if (i < items)
                    {
                        bckgroundColor = connectedListView.Items[i].BackColor;
                        i++;
                    }
                    else
                        bckgroundColor = extraColor;
                } while (bckgroundColor == ueberstimmungszeileColor);
            }

            // erst ab hier kann auf den Kontextmenüupdate zugegriffen werden (verwenden des schon schreibgeschützen tbSuchtext,
            // welches bspw. durch eine vorrausgehende Initialisierung in InitializeComp. noch editierbar ist.Geht daher nicht vor Subscr.)
            this.tbSuchtext.isAdvSuche = true;
            // These must run after the handlers in the base constructor are attached; the context
            // menu can only be rebuilt once the text box is editable.
            this.tbSuchtext.Protected = false;
            this.tbSuchtext.ReloadContextMenu();
            this.tbSuchtext.ContextMenu.Popup += new EventHandler(tbSuchtext_ContextMenu_Popup);
        }

        #endregion

        #region Geerbt oder Private

        /// <summary> Setzen der Suchfarbe  </summary>
        public void beginSuchBckground()
        {
            this.tbSuchtext.BackColor = Color.Empty;
        }

        /// <summary> Reset des Or/Und-Farbwechsels </summary>
        public void clearBckground()
        {
            if (connectedListView.Items.Count == 0)
                return;

            for (int i = 0; i < connectedListView.Items.Count; i++)
            {
                ListViewItem item = connectedListView.Items[i];

                for (int j = 0; j < item.SubItems.Count; j++)
                {
                    item.SubItems[j].BackColor = bckgroundColor;
                }
                
                connectedListView.Items[i].Selected = false;
                connectedListView.Items[i].Focused = false;
            }
        }

        /// <summary> Rücksetzen des Fokus, Zurücksetzen der Hintergründe </summary>
        public void defocusDeselectItem(Int32 index)
        {
            if (connectedListView != null)
            {
                this.connectedListView.Items[index].Focused = false;
                this.connectedListView.Items[index].Selected = false;
            }
        }

        /// <summary> Hintergrundfarbe vorher selektierter Zeile zurücksetzen </summary>
        public void deselectPreviousZeile(int currentIndex)
        { 
            // Values below -1 are folded to -1 so all invalid previous indexes take the "no match"
            // path.
            if (pIndex < -1)
                pIndex = -1;  

            if (pIndex == -1)
            {
                noMatchFoundBckground();
                return;
            }

            // A restart is handled once: all colours are cleared and, if something was found,
            // sIndex gets the highlight. Going forward the position restarts at 0; going backward
            // it moves one row up and, after a match, remembers that row in pIndex.
            if (restartSearch) //reInit ist einmalig auf "true" gesetzt zwecks erstem Farbwechsels
            {
                clearBckground();

                if (wortIsGefunden == true)
                {
                    focusSelectItem(sIndex);
                    // This uses currentIndex, not sIndex, for the colouring, while focus and
                    // scrolling use sIndex; callers pass sIndex, so both are normally the same
                    // row.
                    ListViewItem item = connectedListView.Items[currentIndex]; // noch nicht ge-inc-cremented

                    for (int i = 0; i < item.SubItems.Count; i++)
                    {
                        item.SubItems[i].BackColor = ueberstimmungszeileColor;
                    }

                    connectedListView.EnsureVisible(sIndex);
                }

                if (changeSuchRichtung == false) //Lösung für "Hinzufindungsproblem" (Suchvorgang-Reset) Suchwortes aus Reinit heraus 
                    sIndex = 0;
                else
                {
                    if (wortGefunden)
                        pIndex = sIndex;

                    sIndex -= 1;
                }
            }
            else
            {
                // Normal step: reset the old row's focus and colour first, then highlight the new
                // row, so only one row is ever LightCyan outside a restart.
                defocusDeselectItem(pIndex);
                ListViewItem item = connectedListView.Items[pIndex]; // ohne refinement "currentIndex"

                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    item.SubItems[i].BackColor = bckgroundColor;
                }

                focusSelectItem(currentIndex);
                item = connectedListView.Items[currentIndex];

                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    item.SubItems[i].BackColor = ueberstimmungszeileColor;
                }

                connectedListView.EnsureVisible(currentIndex);

                // After the step pIndex points at the row just highlighted and sIndex has moved
                // one row in the search direction, ready for the next call.
                pIndex = currentIndex;

                if (changeSuchRichtung == false)
                    sIndex += 1;
                else
                    sIndex -= 1;
            }
        }

        /// <summary> Fokus und Selektierung neuer Zeile + Hervorhebung im LV-Objekt </summary>
        public void focusSelectItem(Int32 Index)
        {
            if (connectedListView != null)
            {
                this.connectedListView.Items[Index].Focused = true;
                this.connectedListView.Items[Index].Selected = true;
            }
        }

        /// <summary> Farbrücksetzung und Hinweisfarbgebung eines fehlerhaften Suchtextes </summary>
        public void noMatchFoundBckground()
        {
            clearBckground();
            this.tbSuchtext.BackColor = noMatchColor;

            // Resetting to -1/0 makes the next search start from the top with nothing highlighted.
            pIndex = -1;

            sIndex = 0;
        }

        /// <summary> Bei Open-Close: restoriere mem. Werte (auch unabh. von einer neu gegebenen Instanz) </summary>
        public void RecoverAllValues()
        {
            if (connectedListView != null)
            {
                this.recoverIndexes = this.connectedListView.RecoverIndexes;
                this.recoverConditions = this.connectedListView.RecoverConditions;
                this.pText = this.connectedListView.RecoverText;
                this.bckgroundColor = this.connectedListView.RecoverBackgroundColor;
            }

            // Without a connected list the arrays keep their field values, so a fresh instance
            // gets sIndex = pIndex = -1 and the initial conditions.
            this.sIndex = this.recoverIndexes[0]; 
            this.pIndex = this.recoverIndexes[1]; 

            this.changeDirection = this.recoverConditions[0]; // initial == false
            this.wortGefunden = this.recoverConditions[1];    // initial == false
            this.reInit = this.recoverConditions[2];          // initial == false
            this.bypass = this.recoverConditions[3];          // initial == true
            this.fensterWasClosed = this.recoverConditions[4];// initial == false
        }

        /// <summary> Look-ahead für die Sichtbarkeit des Suchfensters.
        /// Vermeidet falsche Festlegungen der Rücksetzungen maßgebender Suchparameter.
        /// (Reset selektierter Zeilen, minimiert ungewollter Indexsprünge in der Suche). </summary>
        public bool searchIfBackgroudIsHighlighted()
        {
            bool completeRowHighlight = false;

            if (connectedListView.Items.Count != 0)
            {
                for (int i = 0; i < connectedListView.Items.Count; i++)
                {
                    ListViewItem item = connectedListView.Items[i];

                    int ind = 0;

                    for (int j = 0; j < item.SubItems.Count; j++)
                    {
                        if (item.SubItems[j].BackColor == ueberstimmungszeileColor)
                            ind += 1;
                    }

                    // A row counts only when every subitem has the match colour; partly coloured
                    // rows are ignored. The first such row ends the scan.
                    if (ind == item.SubItems.Count)
                    {
                        completeRowHighlight = true;
                        return completeRowHighlight;
                    }
                }
            }

            return completeRowHighlight;
        }

        /// <summary> Aktualisiert die De-/Aktier.-und Sichtbarkeit des Menü-Inhalts (wird bei Menüs durch EventHandler verwendet). </summary>
        private void updateCustomCM()
        {
            if (cm != null)
            {
                foreach (MenuItem mi in cm)
                {
                    // Entries are matched by their translated caption, so the same Translate keys
                    // must be used where the menu is built.
                    if (mi.Text == "Kopieren".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                    else if (mi.Text == "Ausschneiden".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                    else if (mi.Text == "Löschen".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                    else if (mi.Text == "Einfügen".Translate()) mi.Enabled = ((Clipboard.ContainsText()) ? true : false);
                    else if (mi.Text == "Alle auswählen".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length == 0);
                    else if (mi.Text == "Rückgängig".Translate()) mi.Enabled = ((tbSuchtext.CanUndo) ? true : false);
                    else if (mi.Text == "Vorwärts".Translate()) mi.Enabled = (tbSuchtext.TextLength != 0);
                    else if (mi.Text == "Rückwärts".Translate()) mi.Enabled = (tbSuchtext.TextLength != 0);
                }
                // Reassigns the rebuilt menu each time so the enabled states set above are the
                // ones shown.
                this.tbSuchtext.ContextMenu = cm.CustomCM;
            }
        }

        #endregion

        #region Eventobjekte

        public event EventHandler AdvWeitersuchen;

        /// <summary> Closing. </summary>
        private void buSchliessen_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary> Suche nach [Vorwärts] (weitersuchen) -> eigener Aktivierungsbutton für weitersuchen im Zephir-Suchfenster </summary>
        private void buSuchenWeiter_Click(object sender, EventArgs e)
        {
            // Kurzchecks
            if (connectedListView.Items.Count == 0)
            {
                noMatchFoundBckground();
                return;
            }

            // Indexes past the current row count, for example after rows were removed since the
            // last search, restart the search at the top.
            if (sIndex > connectedListView.Items.Count || pIndex >= connectedListView.Items.Count)
            {
                pIndex = -1;
                sIndex = 0;
            }

            // restarten jeglicher Suchvorgängen und deren Hintergrundfarbbelegungen, letztere auch bei Themenwechsel des Zephir-Suchfensters
            this.connectedListView.Focus();
            beginSuchBckground();

            // Suchen
            if (tbSuchtext.Text.Trim() != String.Empty)
            {
                if (pText != tbSuchtext.Text.Trim())
                {
                    clearBckground();

                    pText = tbSuchtext.Text.Trim();

                    // On a new term with an existing position, the handler is raised once in
                    // advance on a snapshot of the state so the start row can be adjusted; the
                    // flags are then restored from condTemp.
                    if (sIndex != 0 && pIndex != -1)
                    {
                        int[] indTemp = new int[2] { pIndex, sIndex };

                        bool[] condTemp = new bool[5] { changeDirection, wortGefunden, reInit, bypass, fensterWasClosed };

                        if (AdvWeitersuchen != null)
                        {
                            AdvWeitersuchen(this, EventArgs.Empty);

                            if (wortGefunden == true)
                            {
                                wortGefunden = condTemp[1];
                                this.restartSearch = condTemp[2];
                                sIndex -= 1;
                                if (sIndex == -1)
                                    sIndex = 0;

                                // If the last hit was the final row, pIndex becomes -1 so the next
                                // step starts as a fresh search instead of indexing past the end.
                                if (pIndex == connectedListView.Items.Count - 1)
                                    pIndex = -1;
                                else
                                    pIndex -= 1;
                            }
                            else
                            {
                                wortGefunden = condTemp[1];
                                this.restartSearch = condTemp[2];
                                sIndex = indTemp[1];
                                pIndex = -1;

                                reInit = false;
                            }
                        }
                    }

                    // bypass = true skips the direction-change correction below for the first step
                    // with a new term.
                    bypass = true; // insofern in Look-Ahead in "textahead" "Veränderung detektiert" -> verwenden initialer Suchvorgangs -> bypass v, da keine vormalige Suche existiert in diesem 1. Dialogsuchvorgang
                }

                // Vorwärts "after rev-search" richtig weitergehen lassen
                if (changeSuchRichtung == true && bypass == false)
                {
                    sIndex = pIndex;
                    sIndex += 1;

                    if (sIndex == connectedListView.Items.Count)
                        sIndex = 0;
                    if (sIndex == -1)
                        sIndex = pIndex;
                }

                // gemeinsame Resets/Rotation für alle anderen Fälle -> sIndex haben wir asap einen Ausgangsindex
                bypass = false; 
                changeSuchRichtung = false;

                // The handler is expected to move sIndex to the next match and set wortGefunden;
                // this method only applies colour and focus afterwards.
                if (AdvWeitersuchen != null)
                {
                    AdvWeitersuchen(this, EventArgs.Empty);

                    if (restartSearch == true && pIndex != -1)
                    {
                        deselectPreviousZeile(sIndex);
                    }
                    else if (wortGefunden == true)
                    {
                        if (pIndex == (-1)) //überprüft ob pText auf wortGefunden prüft und pIndex == -1 -> setzt in diesem Fall auf Ausgangswert ohne Überprüfung
                        {
                            pIndex = sIndex;
                        }

                        if (sIndex < connectedListView.Items.Count)
                        {
                            deselectPreviousZeile(sIndex);

                            Form rootFrom = connectedListView.FindForm();

                            if (rootFrom != null)
                            {
                                //activate only if possible, no Prompt from grid (results in exception if possible not applicable) -> FocusContorl()
                                rootFrom.Focus();
                            }
                        }
                    }
                    else
                    {
                        deselectPreviousZeile(sIndex);
                    }
                    // RESET
                    wortGefunden = false;
                }
            }

            buSuchenWeiter.Focus();
            return;
        }

        /// <summary> Suchinitialisierung über die ENTER-Taste. </summary>
        private void buSuchenWeiter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                buSuchenWeiter.PerformClick();
            }

            if (!this.Focused)
            {
                this.Focus();
                this.buSuchenWeiter.Focus();
            }

            return;
        }

        /// <summary> Suche nach [Rückwärts] -> Button auf Suchmaske selbst </summary>
        private void buSuchenZurueck_Click(object sender, EventArgs e)
        {
            // Removes the default-button frame from Vorwärts so Enter does not look bound to the
            // forward search while searching backward.
            buSuchenWeiter.NotifyDefault(false);

            if (searchIfBackgroudIsHighlighted() == true && fensterWasClosed == true)
            {
                this.SuspendLayout();
                fensterWasClosed = false;
                this.ResumeLayout();
            }

            // Kurzchecks
            if (connectedListView.Items.Count == 0)
            {
                noMatchFoundBckground();
                return;
            }

            if (sIndex > connectedListView.Items.Count || pIndex >= connectedListView.Items.Count)
            {
                pIndex = -1;
                sIndex = 0;
            }

            // restarten jeglicher Suchvorgängen und deren Hintergrundfarbbelegungen, letztere auch bei Themenwechsel des Zephir-Suchennsters
            // das n. gd. Focusing erklärt mglw. einen wiederholten Focusfehler

            //funktioniert
            try
            {
                this.connectedListView.Focus();
            }
            catch (Exception ex)
            {
                VerweisManager.SendeNachricht(ex.Message);
            }

            beginSuchBckground();

            //hier ist es nötig
            if (tbSuchtext.Text.Trim() != String.Empty)
            {
                // A new term always restarts the backward search from the top with no previous
                // row, unlike the forward path, which adjusts from the old position.
                if (pText != tbSuchtext.Text.Trim())
                {
                    clearBckground();
                    pText = tbSuchtext.Text.Trim();

                    sIndex = 0;
                    pIndex = -1;

                    reInit = false;
                    bypass = true;
                }

                // The first backward step after a forward search begins one row above the last hit
                // and wraps from row 0 to the last row; for 5 rows and pIndex 0 sIndex becomes 4.
                if (changeSuchRichtung == false && bypass == false)
                {
                    changeSuchRichtung = true; // aktiviert "PreviousSearch (PPW)" im Aufrufer, abgeleitete Suchindizierung und -selektion

                    sIndex = pIndex;

                    sIndex -= 1; // +1 oberhalb wird alternativ zu vorlaufendem Wechsels sofort auf den (gleichen Index Ursprung gesetzt, daher genau dieser Index-1 abgerufen) um Index "0" zu akzeptieren (wird $&% auf -1 ohne -1 gesetzt)

                    if (sIndex == -1)
                        sIndex = connectedListView.Items.Count - 1;
                }
                bypass = false;

                if (AdvWeitersuchen != null)
                {
                    AdvWeitersuchen(this, EventArgs.Empty);

                    if (restartSearch == true && pIndex != -1)
                    {
                        deselectPreviousZeile(sIndex);
                    }
                    else
                    {
                        if (wortGefunden == true)
                        {
                            if (pIndex == (-1)) //überprüft ob pText auf wortGefunden prüft und pIndex == -1 -> setzt in diesem Fall auf Ausgangswert ohne Überprüfung
                            {
                                pIndex = sIndex;
                            }

                            if (sIndex < connectedListView.Items.Count)
                            {
                                deselectPreviousZeile(sIndex);

                                Form rootFrom = connectedListView.FindForm();

                                if (rootFrom != null)
                                {
                                    //activate only if possible, no Prompt from grid (results in exception if possible not applicable) -> FocusContorl()
                                    rootFrom.Focus();
                                }
                            }
                        }
                        else
                        {
                            // Without a match the colours only change during a restart; otherwise
                            // the last highlight stays.
                            if (reInit == true)
                            {
                                deselectPreviousZeile(sIndex);
                            }
                        }
                        // RESET
                        wortGefunden = false;
                    }
                }                
            }

            // Focus freiwerden lassen
            this.Focus();

            return;
        }


        /// <summary> Suchinitialisierung auf dem Suchfenster über [Strg+Enter]. (löst Suchfenster-Button [Rückwärts] aus) </summary>
        private void buSuchenZurueck_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.Enter))
            {
                buSuchenZurueck.PerformClick();
            }

            buSuchenWeiter.NotifyDefault(false);
            buSuchenZurueck.Focus();

            return;
        }

        /// <summary> Änderung der Richtung (vorwärts - rückwärts) </summary>
        private void cbRichtung_CheckedChanged(object sender, EventArgs e)
        {
            if (!changeSuchRichtung)
            {
                //rotiert um den letztgültigen Indizier-Fall; Dreh- und Angelpunkt der Suche
                changeSuchRichtung = true;
            }
            else
            {
                changeSuchRichtung = false;
            }
        }

        /// <summary> Event beim Schließen des Fenster </summary>
        protected override void OnClosed(EventArgs e) 
        {
            // Set before backupValues so the stored state says the window was closed; the list
            // keeps the state for the next instance, which reads it back in RecoverAllValues.
            fensterWasClosed = true;

            if (connectedListView != null)
                this.connectedListView.backupValues(sIndex, pIndex, changeDirection, wortGefunden, reInit, bypass, fensterWasClosed, pText, bckgroundColor);

            // The local fields are reset after the backup, so the backup holds the position at the
            // moment of closing.
            sIndex = 0;
            pIndex = -1;
            reInit = false;
            bypass = true;
            
            base.OnClosed(e);
        }

        /// <summary> Event bei Änderung des Suchtextes, aktualisiert das Kontextmenü </summary>
        protected void OnContentChanged(object sender, EventArgs e)
        {
            if (((Control)sender).Focused && (!this.tbSuchtext.Protected) && (this.tbSuchtext.ContextMenu != null) )
            {
                // doppeltes Popup für das gleiche Menü?!?
                updateCustomCM();
            }
        }

        /// <summary> [P] für die standardmäßige Kontextmenüfunktionen einer Textbox </summary>
        private void OnCustomizedContextMenu(object sender, MouseEventArgs e)
        {
            // Templategebundene Kontextmenüfunktionen, analog customContextMenu.cs im Modul "WINDOWSCONTROLS.":
            if (e.Button == MouseButtons.Right)
            {
                if (cm != null)
                {
                    updateCustomCM();

                    this.cm.CustomCM.Show(this.tbSuchtext, new Point(e.X, e.Y));
                }
            }

            return;
        }

        /// <summary> Abfangmechanismus für "Escape"-Event, Ausstieg aus Suche; Keyboardsuchfokusierung über Strg+Enter </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ESC-Event auf dem Suchfenster
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            // Wechsel zwischen Vorwärts-/Rückwärtssuch-Buttons
            // Tastenkombination Strg+Enter
            if (keyData == (Keys.Control | Keys.Enter))
            {
                // Ctrl+Enter only moves focus between the two buttons. The key is then passed on
                // to the base class, which can still start a search in the button's own KeyDown.
                if (buSuchenZurueck.Focused)
                {
                    this.buSuchenWeiter.Focus();
                }
                else
                {
                    this.buSuchenZurueck.Focus();
                    buSuchenWeiter.NotifyDefault(false);
                }
            }
            // Focusing über ENTER-Taste
            // auf Suchfensterebene
            if (keyData == Keys.Enter)
            {
                // Plain Enter runs the forward search whether the backward or the forward button
                // has focus.
                if (buSuchenZurueck.Focused)
                {
                    buSuchenWeiter.PerformClick();
                }
                else if (this.buSuchenWeiter.Focused)
                {
                    buSuchenWeiter.PerformClick();
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary> Menüeintrag "Rückwärts". </summary>
        private void rückwärtsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buSuchenZurueck.PerformClick();
        } 

        /// <summary> Menüeintrag "Schließen". </summary>
        private void schließenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary> Suchfenster-Kontextmenü, 
        /// &lt;Key/&gt;<see cref="rightClickMenuStrip"/> (Designer) </summary>
        private void SucheInListViewAdvanced_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                rightClickMenuStrip.Show(this, new Point(e.X + 1, e.Y + 1));
            }
        }

        /// <summary> Baut das Kontextmenü der Textbox neu auf, inkl. Einträgen zur Suche und zum Schließen des Zephir-eigenen Suchfensters. </summary>
        private void tbSuchtext_ContextMenu_Popup(object sender, EventArgs e)
        {
            // Built from the text box's current menu so the standard edit entries are kept, then
            // the search and close entries are added after them.
            cm = new customContextMenu(tbSuchtext.ContextMenu);

            List<MenuItem> miList = new List<MenuItem>();

            foreach (MenuItem mi in cm)
            {
                if (mi.Text == "Kopieren".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                else if (mi.Text == "Ausschneiden".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                else if (mi.Text == "Löschen".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length > 0);
                else if (mi.Text == "Einfügen".Translate()) mi.Enabled = ((Clipboard.ContainsText()) ? true : false);
                else if (mi.Text == "Alle auswählen".Translate()) mi.Enabled = (tbSuchtext.SelectedText.Length == 0);
                else if (mi.Text == "Rückgängig".Translate()) mi.Enabled = ((tbSuchtext.CanUndo) ? true : false);

                miList.Add(mi);
            }

            MenuItem miVorwaerts = new MenuItem("Vorwärts".Translate(), new EventHandler(buSuchenWeiter_Click));
            MenuItem miRueckwaerts = new MenuItem("Rückwärts".Translate(), new EventHandler(buSuchenZurueck_Click));
            MenuItem miSchliessen = new MenuItem("Schließen".Translate(), new EventHandler(buSchliessen_Click));

            // With an empty text box both search entries are disabled; both click handlers ignore
            // blank or whitespace-only text.
            if (tbSuchtext.TextLength == 0)
            {
                miVorwaerts.Enabled = false;
                miRueckwaerts.Enabled = false;
            }
            miList.Add(miVorwaerts);
            miList.Add(miRueckwaerts);
            miList.Add(miSchliessen);

            // Replaces cm; updateCustomCM and the right-click handler work on this menu from now
            // on.
            cm = new customContextMenu(new ContextMenu(miList.ToArray()));
            tbSuchtext.ContextMenu = cm.CustomCM;
        }

        /// <summary> Suchstartinit über die ENTER-Taste auf dem Suchfenster. (löst Suchfenster-Button [Vorwärts] aus)</summary>
        private void tbSuchtext_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                buSuchenWeiter.PerformClick();
            }
        }

        /// <summary> Menüeintrag "Vorwärts". </summary>
        private void vorwärtsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buSuchenWeiter.PerformClick();

            if (!this.Focused)
            {
                this.Focus();
                this.buSuchenWeiter.Focus();
            }

            return;
        }

        #endregion
    }
}
