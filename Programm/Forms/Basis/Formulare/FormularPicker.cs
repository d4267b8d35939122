/*
 * Provides a picker control for choosing one form record by its numeric ID. Setting FormularID
 * looks up that record's match code and localized name in the formulare table, fills the two text
 * boxes and raises the selection-changed notification. Suchen opens the form management dialog and
 * passes the chosen ID back through the same setter. The Formular property builds a Formular
 * object from the stored ID on first read and reuses it until the ID changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using FormularModul;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Basis.Formulare
{
    public class FormularPicker : WindowsControlLibrary.Base.BasePicker
    {
        /// <summary>
        /// Passed to the management dialog in Suchen to control whether variants are loaded there.
        /// </summary>
        public Boolean       VariantenLaden;
        private Formular    formular = null;
        private Int32       formularFilter;
        private Int32       formularID;
        private IContainer  components = null;

        public FormularPicker() : base(true)
        {
            InitializeComponent();

            // Without a current user the constructor stops here, so OhneNummerneingabe keeps its
            // base default.
            if (User.Current == null) return; // Designer - kein User.
            OhneNummerneingabe = true;
        }

        public Formular Formular { get
        {
            // Caching example: if formular was built for ID 5 and FormularID is now 7, the next
            // read builds a new Formular(7). With an unchanged valid ID the cached object is
            // returned, and an invalid ID clears it to null.
            if (formularID.IsValidID() && (formular == null || (formular != null && formularID != formular.ID))) formular = new Formular(FormularID);
            else if (!formularID.IsValidID())                                                                     formular = null;
            return formular;
        }}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Int32 FormularFilter
        {
            get { return formularFilter; }
            set { formularFilter = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Int32 FormularID
        {
            get { return formularID; }
            set
            {
                if (value.IsValidID())
                {
                    // The name is stored as ZJson and read for the current user's IsoCode. If no
                    // row matches, both text boxes keep their previous text while formularID still
                    // takes the new value.
                    using (IDataReaderEx reader = User.Datenbankverbindung.getResultReaderEx($"SELECT aMatchcode,aName FROM formulare WHERE FormularID={value}"))
                    {
                        if (reader.Read())
                        {
                            tbNummer.Text      = reader.GetString("aMatchcode");
                            tbBezeichnung.Text = new ZJson(User.Current.IsoCode, reader.GetString("aName")).GetString();
                        }
                    }
                }
                else
                {
                    tbNummer.Text      = "";
                    tbBezeichnung.Text = "";
                }
                formularID = value;
                OnAuswahlGeändert();
            }
        }

        protected override void PickerValidating()
        {
            return;
        }

        protected override bool Suchen()
        {
            using (FormularVerwaltung Form = new FormularVerwaltung(User, true, formularFilter, VariantenLaden))
            {
                if (Form.ShowDialog(this) == DialogResult.OK)
                {
                    // The second clause re-applies an unchanged ID whose name box is empty, so the
                    // setter reloads the texts and OnContentChanged still fires.
                    if (FormularID != Form.ReportFormularID || (FormularID == Form.ReportFormularID && tbBezeichnung.Text == ""))
                    {
                        FormularID = Form.ReportFormularID;
                        OnContentChanged(this, EventArgs.Empty);
                    }
                    return true;
                }
                else
                    return false;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private void InitializeComponent()
        {
            ((ISupportInitialize)(error)).BeginInit();
            SuspendLayout();

            // FormularPicker
            Name = "FormularPicker";

            ((ISupportInitialize)(error)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
