/*
 * Shows a popup of email address suggestions for a host input control. On first use it reads every
 * non-blank email column from many database tables and splits semicolon lists. It caches the
 * addresses in a case-insensitive, de-duplicated, sorted list. EmpfehlenEmailAdresse filters that
 * cache by the last semicolon-separated segment of the typed text and sizes the popup. A click,
 * Enter, F2 or Tab then calls vervollständigen, which writes the selected address into the host
 * when the host is an ItemTextBox and hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;



namespace Forms._BaseControls.VervollständigüngsListBox
{
    public class VervollständigüngsListBox : ZephirUserControl

    {
        /// <summary>
        /// Host control that receives completions; Tab is only intercepted when it is set, and text
        /// is only inserted when it is an ItemTextBox.
        /// </summary>
        public Control Control;
        public ListBox.ObjectCollection Items
        {
            get { return lbEmails.Items; }
        }
        public bool LBFocused
        {
            get { return lbEmails.Focused; }
        }
        public int ItemHeight
        {
            get { return lbEmails.ItemHeight; }
        }
        public object SelectedItem
        {
            get { return lbEmails.SelectedItem; }
        }
        /// <summary>
        /// Cache of loaded addresses; an empty list counts as not loaded, so a query that yields
        /// nothing is repeated on every suggestion call.
        /// </summary>
        private List<string> emailAdressenList = new List<string>();
        private bool erstesMal = true;
        public string email = string.Empty;

        public VervollständigüngsListBox()
        {
            InitializeComponent();
            // With no current user the constructor returns before wiring any handler, so clicks,
            // keys and focus loss then have no effect.
            if (User.Current == null)
            {
                return;
            }
            // ListBox-Ereignisse festlegen
            lbEmails.Click += zlbEmails_Click;
            lbEmails.KeyDown += zlbEmails_KeyDown;
            // Closes the popup as soon as the list loses focus, for example when the user clicks
            // elsewhere.
            lbEmails.LostFocus += (s, e) => { this.Visible = false; };
            lbEmails.TabStattEnter = false;

        }
        public void EmpfehlenEmailAdresse(string emailAusFormular)
        {
            if (emailAdressenList.Count == 0)
                LadeEmailAdressenAusDatenbank();

            string eingegebeneEmail = emailAusFormular.Trim();
            if (eingegebeneEmail != null && eingegebeneEmail.Contains(";"))
            {
                eingegebeneEmail = eingegebeneEmail.Substring(eingegebeneEmail.LastIndexOf(';') + 1).Trim();
            }

            if (string.IsNullOrEmpty(eingegebeneEmail))
            {
                this.Visible = false;
                return;
            }

            List<string> gefiltert = emailAdressenList
                .Where(email => email.Contains(eingegebeneEmail))
                .Take(20)
                .ToList();

            lbEmails.Items.Clear();
            lbEmails.Items.AddRange(gefiltert.ToArray());

            // The popup is hidden when nothing matches.
            this.Visible = lbEmails.Items.Count > 0;
            const int maxVisibleItems = 5;
            lbEmails.ItemHeight = 15;
            // Example: 12 matches gives min(12, 5) = 5 rows and a height of 5 * 15 + 2 = 77
            // pixels. Further matches are reached by scrolling.
            int visibleItems = Math.Min(gefiltert.Count, maxVisibleItems);
            this.Height = visibleItems * lbEmails.ItemHeight + 2;
            lbEmails.BorderStyle = BorderStyle.FixedSingle;
        }



        public void FocusListBox()
        {
            lbEmails.Focus();

            // Preselects the first entry so that Enter completes at once after focus moves into
            // the list.
            if (lbEmails.Items.Count > 0)
            {
                lbEmails.SelectedIndex = 0;
            }
        }



        public List<string> LadeEmailAdressenAusDatenbank()
        {
            // Returns the cached list instance itself once it holds any entries.
            if (emailAdressenList.Count > 0)
            {
                return emailAdressenList; // schon geladen
            }

            HashSet<string> emailSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Unions the email columns of several tables and excludes NULL, blank and '0' values;
            // UNION ALL keeps duplicates, which the set then removes.
            string sql = @"
        Select aEmail AS Email FROM angehoerige WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEMail AS Email FROM ansprechpartner WHERE aEMail IS NOT NULL AND TRIM(aEMail) <> '' AND aEMail <> '0' UNION ALL
        Select bPerEmail AS Email FROM ansprechpartner WHERE bPerEmail IS NOT NULL AND TRIM(bPerEmail) <> '' AND bPerEmail <> '0' UNION ALL
        Select aEMail AS Email FROM bank WHERE aEMail IS NOT NULL AND TRIM(aEMail) <> '' AND aEMail <> '0' UNION ALL
        Select aEmail AS Email FROM bereiche WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEmail AS Email FROM elstereinrichtung WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select EMAIL_Adresse AS Email FROM finanzaemter WHERE EMAIL_Adresse IS NOT NULL AND TRIM(EMAIL_Adresse) <> '' AND EMAIL_Adresse <> '0' UNION ALL
        Select EMAIL_Adresse_neuerDS AS Email FROM finanzaemter WHERE EMAIL_Adresse_neuerDS IS NOT NULL AND TRIM(EMAIL_Adresse_neuerDS) <> '' AND EMAIL_Adresse_neuerDS <> '0' UNION ALL
        Select aEmail AS Email FROM kontaktadressen WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEmail AS Email FROM kunden WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEmail AS Email FROM lagerort WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEMail AS Email FROM leiharbeiter WHERE aEMail IS NOT NULL AND TRIM(aEMail) <> '' AND aEMail <> '0' UNION ALL
        Select aPrivEMail AS Email FROM leiharbeiter WHERE aPrivEMail IS NOT NULL AND TRIM(aPrivEMail) <> '' AND aPrivEMail <> '0' UNION ALL
        Select aEmail AS Email FROM mandant WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEMail AS Email FROM personal WHERE aEMail IS NOT NULL AND TRIM(aEMail) <> '' AND aEMail <> '0' UNION ALL
        Select aPrivEMail AS Email FROM personal WHERE aPrivEMail IS NOT NULL AND TRIM(aPrivEMail) <> '' AND aPrivEMail <> '0' UNION ALL
        Select aEmail AS Email FROM posteintraege WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEmail AS Email FROM transportdienste WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0' UNION ALL
        Select aEmail AS Email FROM USER WHERE aEmail IS NOT NULL AND TRIM(aEmail) <> '' AND aEmail <> '0'
    ";

            using (var reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    string entireField = reader.GetString(0);
                    if (!string.IsNullOrWhiteSpace(entireField))
                    {
                        // One field may hold several addresses separated by semicolons; each one
                        // is trimmed and added separately, and empty pieces are skipped.
                        var individualEmails = entireField.Split(';');
                        foreach (var email in individualEmails)
                        {
                            var trimmedEmail = email.Trim();
                            if (!string.IsNullOrEmpty(trimmedEmail))
                            {
                                emailSet.Add(trimmedEmail);
                            }
                        }
                    }
                }
            }

            // Sortierung
            emailAdressenList = emailSet.OrderBy(e => e, StringComparer.OrdinalIgnoreCase).ToList();
            return emailAdressenList;
        }

        public void vervollständigen()
        {
            // Without a selection there is nothing to insert, and the popup stays as it is.
            if (lbEmails.SelectedItem == null)
            {
                return;
            }

            // 1. Casten auf ItemTextBox
            Forms._BaseControls.TextBox.ItemTextBox itb = this.Control as Forms._BaseControls.TextBox.ItemTextBox;

            // 2. Text eintragen (keine Speicherung!)
            if (itb != null)
            {
                // The host is cleared before the chosen address is added through its item
                // interface.
                itb.ClearTextBox();
                itb.AddItem(lbEmails.SelectedItem.ToString());

                // 3. Vorschlagsliste schließen
                this.Visible = false;

                // 4. Fokus zurücksetzen → Benutzer kann direkt weitereingeben
                itb.Focus();
            }
            else
            {
                // For any other host type the popup just closes without inserting text.
                this.Visible = false;
            }
        }



        private void zlbEmails_Click(object sender, EventArgs e)
        {
            vervollständigen();
        }

        private void zlbEmails_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and F2 both accept the highlighted suggestion.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.F2)
            {
                vervollständigen();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Tab completes only when a host is set; returning true consumes the key, so focus
            // does not move on to the next control.
            if (keyData == Keys.Tab && this.Control != null)
            {
                vervollständigen();
                return true; // verhindert Standardverhalten
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }



        /// <summary>
        /// Releases the designer component container along with the base control's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Builds the list that fills the whole control at 300 by 30 pixels; the item height of 15
        /// matches the value that EmpfehlenEmailAdresse uses to compute the height.
        /// </summary>
        private void InitializeComponent()
        {
            lbEmails = new WindowsControlLibrary.BaseControls.ZephirListBox();
            SuspendLayout();
            // 
            // lbEmails
            // 
            lbEmails.Dock = DockStyle.Fill;
            lbEmails.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            lbEmails.FormattingEnabled = true;
            lbEmails.ItemHeight = 15;
            lbEmails.Location = new System.Drawing.Point(0, 0);
            lbEmails.Margin = new Padding(4, 3, 4, 3);
            lbEmails.Name = "lbEmails";
            lbEmails.Protected = false;
            lbEmails.Size = new System.Drawing.Size(300, 30);
            lbEmails.TabIndex = 1;

            // 
            // VervollständigüngsListBox
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lbEmails);
            Margin = new Padding(4, 3, 4, 3);
            Name = "VervollständigüngsListBox";
            Size = new System.Drawing.Size(300, 30);

            ResumeLayout(false);

        }

        private WindowsControlLibrary.BaseControls.ZephirListBox lbEmails;
    }
}
