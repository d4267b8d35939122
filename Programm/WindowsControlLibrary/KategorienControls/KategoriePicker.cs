/*
 * Lets the user pick a category of one category type, either by typing its path or through a
 * search dialog opened by the button or a configured key. The text box's Tag is a bool flag:
 * TextChanged sets it to true, and the KategorieID setter and ValidateInput set it back to false.
 * When the picker is validated with the flag set, the typed path is parsed into an ID, and a parse
 * failure cancels validation. Every accepted change goes through the KategorieID setter, which
 * reloads the category, rewrites the full path and raises ContentChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;

namespace WindowsControlLibrary.KategorienControls
{
    /// <summary>
    /// Bündelt Textbox und DialogButton
    /// </summary>
    public class KategoriePicker : UserControl, IProtectableControl, IContentChangeableControl
    {

        #region Member

        /// <summary>
        /// Starts as KategorieTyp.None, so search and validation throw until a type is set through
        /// KategorienTyp or taken over from a loaded category.
        /// </summary>
        private KategorieTyp kategorieTyp = KategorieTyp.None;

        private Kategorie kategorie;

        private bool isProtected;

        private int kategorieID;

        private string text = "";

        private IContainer components;

        private Button buSuchen;

        public ZephirTextBox tbPath;

        #endregion

        #region Events

        public event EventHandler ContentChanged;

        /// <summary>
        ///     Event feuert, wenn die Suche beendet wurde
        /// </summary>
        public event EventHandler SucheBeendet;

        #endregion

        #region Parameter

        [DefaultValue(true)]
        public bool Protectable { get; set; } = true;

        #endregion

        #region Konstruktor

        public KategoriePicker()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // The KategorieID setter and the Validating handler cast this Tag to bool, so it must
            // hold a bool before either of them runs.
            tbPath.Tag = false;
        }

        #endregion

        #region Public Member

        /// <summary>
        /// Loaded lazily: an ID of 0 yields null; otherwise the cached object is reused, or created
        /// from kategorieID when none is cached.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Kategorie Kategorie
        {
            get
            {
                if (kategorieID == 0)
                    kategorie = null;
                else if (kategorie == null)
                    kategorie = new Kategorie(kategorieID);
                return kategorie;
            }
        }
        /// <summary>
        /// Kategorientyp
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public KategorieTyp KategorienTyp
        {
            get
            {
                return kategorieTyp;
            }
            set
            {
                // Passes kategorieTyp.GetNullSafeID() through the KategorieID setter. That setter
                // replaces the current selection when the ID differs or text was typed.
                kategorieTyp = value; KategorieID = kategorieTyp.GetNullSafeID();
            }
        }

        public bool KategorieIstAusgewählt
        {
            // False when nothing is loaded, or when the selected ID is the type's own ID.
            get { return (Kategorie != null) && !(KategorieID == KategorienTyp.ID); }
        }

        #endregion

        #region Properties

        [DefaultValue(false)]
        public bool Protected
        {
            get
            {
                return isProtected;
            }

            set
            {
                // With Protectable false, the setter only clears the flag and leaves the enabled
                // state of the button and text box as it is.
                if (Protectable)
                {
                    isProtected = value;
                    buSuchen.Enabled = !isProtected;
                    tbPath.Protected = isProtected;
                }
                else
                {
                    if (isProtected)
                        isProtected = false;
                }
            }
        }

        #endregion

        #region Versteckte Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int KategorieID
        {
            get { return kategorieID; }

            set
            {
                //User hat nichtsichtbaren Tab eine Zuordnung geändert
                if (User.Current == null)
                {
                    return;
                }
                // Also runs for an unchanged ID when text was typed, so the box is rewritten with
                // the full path of the parsed category.
                if (kategorieID != value || (bool)tbPath.Tag)
                {
                    kategorieID = value; kategorie = value == 0 ? null : new Kategorie(kategorieID);
                    // Takes the type from the loaded category; with ID 0 the previous type stays.
                    kategorieTyp = kategorie?.KategorieTyp ?? kategorieTyp;
                    text = KategorieTools.FullPath(kategorieID, kategorieTyp);
                    tbPath.Text = text;
                    // Assigning tbPath.Text above fires TextChanged, which sets the flag to true.
                    // The flag must be cleared after that assignment, or the text set here would
                    // count as user input.
                    tbPath.Tag = false;//Änderung von außerhalb
                    OnAuswahlGeändert();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int? LieferantID { get; set; }
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// Parses the unescaped text for the current type. If ParsePath throws, the rest is skipped
        /// and the flag stays true, so the next validation parses again.
        /// </summary>
        private void ValidateInput()
        {
            if (kategorieTyp == KategorieTyp.None)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte wählen Sie zuerst eine Kategoriengruppe."));

            KategorieID = KategorieTools.ParsePath(DbTools.Unescape(tbPath.Text), kategorieTyp, LieferantID);

            text = tbPath.Text;
            tbPath.Tag = false;//Änderung von hier
        }

        /// <summary>
        /// When the typed path does not parse, the selection falls back to the type's ID before the
        /// dialog opens. The dialog starts with the current text as its search string, and only an
        /// OK result changes the selection.
        /// </summary>
        private void buSuchen_Click(object sender, System.EventArgs e)
        {
            if (kategorieTyp == KategorieTyp.None)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte wählen Sie zuerst eine Kategoriengruppe."));

            try
            {
                ValidateInput();
            }
            catch (ArgumentException)
            {
                // Writes the field directly instead of using the setter, so the text box keeps its
                // content and no ContentChanged is raised.
                kategorieID = (int)kategorieTyp;
                if (kategorieID != 0)
                {
                    kategorie = new Kategorie(kategorieID);
                }
            }

            using (var dlg = new KategorieSuchDialog(kategorieTyp, LieferantID, tbPath.Text))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    KategorieID = dlg.SelectedKategorieID;

                    SucheBeendet?.Invoke(sender, e);
                }
            }
        }

        /// <summary>
        ///     Wenn der Control verlassen wird, soll getestet werden, ob die eigegebene Kategorie gültig ist, 
        ///     wenn die Prüfung eine Kategorie ergibt, soll die Kategorieneue zugewiesen werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KategorienPicker_Validating(object sender, CancelEventArgs e)
        {
            if (isProtected) return;
            try
            {
                //Änderung gab es nur, wenn der Wert hier gesetzt wurde, daher strenge Änderungsprüfung in ValidateInput
                //um zu verhindern, dass die Fehlermeldung zurückgesetzt wird: siehe PopulateValidierung in ZephirWindowController
                if ((bool)tbPath.Tag)
                {
                    // With the flag false, the ID set from code is left untouched.
                    ValidateInput();
                }

            }
            catch (ArgumentException aex)
            {
                // Reports the parse error and cancels validation, so focus stays in the picker
                // until the text parses.
                VerweisManager.SendeAusnahme(aex);
                e.Cancel = true;
            }
        }

        protected void OnAuswahlGeändert()
        {
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Verzweige))
            {
                buSuchen_Click(this, EventArgs.Empty);
                return false; // no need to process it further
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void tbPath_TextChanged(object sender, EventArgs e)
        {
            // Any text change, typed or set from code, marks the text as user input until the
            // setter or ValidateInput clears the flag.
            tbPath.Tag = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(KategoriePicker));
            buSuchen = new ZephirSuchButton();
            tbPath = new ZephirTextBox();
            SuspendLayout();
            // 
            // buSuchen
            // 
            buSuchen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buSuchen.CausesValidation = false;
            buSuchen.Location = new Point(271, 0);
            buSuchen.Name = "buSuchen";
            buSuchen.Size = new Size(19, 21);
            buSuchen.TabIndex = 0;
            buSuchen.TabStop = false;
            buSuchen.Click += new EventHandler(buSuchen_Click);
            // 
            // tbPath
            // 
            tbPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbPath.BackColor = SystemColors.Window;
            tbPath.ForeColor = SystemColors.ControlText;
            tbPath.Location = new Point(0, 0);
            tbPath.Name = "tbPath";
            tbPath.Size = new Size(271, 20);
            tbPath.TabIndex = 1;
            tbPath.TextChanged += new EventHandler(tbPath_TextChanged);
            // 
            // KategorienPicker
            // 
            Controls.Add(tbPath);
            Controls.Add(buSuchen);
            Name = "KategorienPicker";
            Size = new Size(290, 21);
            Validating += new CancelEventHandler(KategorienPicker_Validating);
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
