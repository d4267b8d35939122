/*
 * A borderless form, hidden from the taskbar, that hosts a single-date month calendar as a
 * drop-down picker. Show preselects a date, displays the form once for its owner, sizes it to the
 * calendar and moves it into place. Picking a date or pressing Return hides the form and raises
 * SelectedValueChanged. Escape only hides it.
 */
using System;
using System.Windows.Forms;
using Daten;

namespace Forms._BaseControls.Picker;

    /// <summary>
    /// Kann Bennutzereingaben aufnehmen
    /// </summary>
    public class KalenderForm : Form
    {
        #region Felder

        private System.ComponentModel.IContainer components;

        private WindowsControlLibrary.BaseControls.ZephirMonthCalendar fenvitoMonthCalendar;

        #endregion

        #region Constructors

        public KalenderForm()
        {
            InitializeComponent();
            var user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        #endregion

        #region Property

        /// <summary>
        /// Because MaxSelectionCount is 1, SelectionStart is the single chosen date.
        /// </summary>
        public System.DateTime SelectedValue => fenvitoMonthCalendar.SelectionStart;
        public WindowsControlLibrary.BaseControls.ZephirMonthCalendar FenvitoMonthCalendar => fenvitoMonthCalendar;

        #endregion

        #region Methoden

        public void Show(IWin32Window Owner, DateTime? SelectedValue, System.Drawing.Point Location)
        {
            try
            {
                // Start and end are set to the same date, so exactly one day is selected. Null
                // selects today.
                fenvitoMonthCalendar.SelectionStart = SelectedValue ?? DateTime.Today;
                fenvitoMonthCalendar.SelectionEnd = SelectedValue ?? DateTime.Today;
                // Only a hidden form is shown and sized. An already visible form is just refocused
                // and moved.
                if (!Visible)
                {
                    Show(Owner);
                    Size = fenvitoMonthCalendar.Size;
                }

                Focus();
                this.Location = Location;
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
        }

        public event EventHandler SelectedValueChanged;

        private void fenvitoMonthCalendar_DateSelected(object sender, DateRangeEventArgs e)
        {
            // The form is hidden before the event is raised.
            Hide();
            SelectedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void fenvitoMonthCalendar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                // The date-selected handler ignores its arguments, so Return can reuse it with
                // nulls.
                fenvitoMonthCalendar_DateSelected(null, null);
            }
            else if (e.KeyData == Keys.Escape)
            {
                // Escape closes without raising SelectedValueChanged.
                Hide();
            }
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not when called from the
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            fenvitoMonthCalendar = new WindowsControlLibrary.BaseControls.ZephirMonthCalendar();
            SuspendLayout();
            // 
            // fenvitoMonthCalendar
            // 
            fenvitoMonthCalendar.Location = new System.Drawing.Point(0, 0);
            fenvitoMonthCalendar.MaxSelectionCount = 1;
            fenvitoMonthCalendar.Name = "fenvitoMonthCalendar";
            fenvitoMonthCalendar.ShowWeekNumbers = true;
            fenvitoMonthCalendar.TabIndex = 0;
            fenvitoMonthCalendar.DateSelected += fenvitoMonthCalendar_DateSelected;
            fenvitoMonthCalendar.KeyDown += fenvitoMonthCalendar_KeyDown;
            // 
            // KalenderForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(200, 162);
            Controls.Add(fenvitoMonthCalendar);
            FormBorderStyle = FormBorderStyle.None;
            Name = "KalenderForm";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        #endregion
    }
