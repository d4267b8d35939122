/*
 * Lists users in a list view, filtered by a search text, a search column chosen in a combo box and
 * a three-state blocked filter. Every change to the text, the combo selection or the checkbox, and
 * both search overrides, reload the list through ladenListViewUser. That method builds one SQL
 * query whose shape depends on the current user's rights, fills one row per user with the UserID
 * as tag, and shows the row count. VorauswahlSetzen runs a number search and then selects one
 * given user among the results.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Base;
using Logik;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class UserSuchPanel : SuchPanel
    {
        #region Strings

        /// <summary>
        /// These translated strings fill cobSuchArt and are also matched against its Text when the
        /// query is built.
        /// </summary>
        private string strAlleFelder = Sprachtools.Translate("Alle Felder"),
            strBenutzername = Sprachtools.Translate("Benutzername"),
            strNachname = Sprachtools.Translate("Nachname"),
            strNr = Sprachtools.Translate("Nr"),
            strVorname = Sprachtools.Translate("Vorname");

        #endregion
        private System.ComponentModel.IContainer components = null;

        #region Properties

        /// <summary>
        /// Both properties return the same list view; the override is the one the base panel works
        /// with.
        /// </summary>
        public override BaseListView AktivesListView => lvBenutzer;

        public BaseListView UserListView => lvBenutzer;

        public bool AllowMultiSelect
        {
            get => lvBenutzer.MultiSelect;
            set
            {
                lvBenutzer.MultiSelect = value;

                if (lvBenutzer.MultiSelect)
                {
                    // With multi-select on, the group box grows to show the hint line plus a 4
                    // pixel margin; without it the box is cut off above the hint.
                    gbSuche.Height = laMultiselect.Bottom + 4;
                }
                else
                {
                    gbSuche.Height = laMultiselect.Top;
                }
            }
        }

        public BaseListView lvBenutzer;
        public ColumnHeader chNr;
        public TextBox laMultiselect;
        public ColumnHeader chName;
        public ColumnHeader chVorname;
        public TextBox tbSearchResult;
        public GroupBox gbSuche;
        public ZephirComboBox cobSuchArt;
        public ZephirTextBox tbSuche;
        public ZephirLabel laSuche;
        private ColumnHeader chUsername;
        private GroupBox groupBox1;
        private ColumnHeader chBenutzertyp;
        private ColumnHeader chSperre;
        private ZephirCheckBox cbGesperrte;

        #endregion


        /// <summary>
        /// InitializeComponent wires the handlers first, so setting the text and the combo index
        /// below each trigger a load.
        /// </summary>
        public UserSuchPanel()
        {
            InitializeComponent();

            // Without a current user the search defaults and the search-type list stay unset.
            if (Benutzerverwaltung.User.Current == null) return;
            // With the combo still empty this first load takes the all-fields branch: "*" becomes
            // "%%", which matches every user.
            tbSuche.Text = "*";
            // The number column is marked as string-typed for the list view.
            lvBenutzer.SetzeSpaltenTypen((chNr.Index, ZephirColumnTypes.STRING));
            cobSuchArt.Items.Clear();
            // Index 0 is "Alle Felder", so the panel starts by searching all columns.
            cobSuchArt.Items.AddRange(new object[] { strAlleFelder, strNr, strVorname, strNachname, strBenutzername });
            cobSuchArt.SelectedIndex = 0;
        }

        #region Methoden

        /// <summary>
        /// Doubles backslashes and single quotes so the text can sit inside a quoted SQL literal;
        /// null stays null.
        /// </summary>
        private static string SqlText(string Text) => Text?.Replace("\\", "\\\\").Replace("'", "''");

        private void ladenListViewUser(string Eingabe, string Art)
        {
            // Without a connection the list is left as it was, not even cleared.
            if (dbConn == null) return;

            // The list is cleared before the rights check, so a user who is neither admin nor
            // viewer gets an empty list, and the result count is not updated.
            lvBenutzer.Items.Clear();
            string query;

            // The checkbox is three-state; 2 (Indeterminate) applies no blocked filter.
            int gesperrt = (int)cbGesperrte.CheckState; // Checkbox: 0 = nur nicht gesperrte, 1 = nur gesperrte, 2 = alle
            query = "SELECT UserID,aName,aVName,aUsername,aUsernummer, bGesperrt, eTyp FROM " + user.table + " WHERE ";

            // Admin is checked first, so a user holding both rights always gets the full search.
            if (user.Rechte.HasPermission(RechteAccess.Admin))
            {
                Eingabe = Eingabe.Trim();
                // Wildcards are translated to SQL LIKE form and a leading and trailing % added, so
                // "ab*c?" becomes "%ab%c_%".
                Eingabe = "%" + Eingabe;
                Eingabe = Eingabe.Replace("*", "%");
                Eingabe = Eingabe.Replace("?", "_");

                if (!Eingabe.EndsWith("%")) Eingabe += "%";

                // Escaping runs after the wildcard conversion so % and _ survive as LIKE
                // wildcards.
                Eingabe = SqlText(Eingabe);

                // Art is compared with the translated combo texts, so the list in the constructor
                // and these branches must use the same strings.
                if (Art == strNr)
                {
                    query = query + "aUsernummer LIKE '" + Eingabe + "'";
                }
                else if (Art == strVorname)
                {
                    query = query + "aVName LIKE '" + Eingabe + "'";
                }
                else if (Art == strNachname)
                {
                    query = query + "aName LIKE '" + Eingabe + "'";
                }
                else if (Art == strBenutzername)
                {
                    query = query + "aUsername LIKE '" + Eingabe + "'";
                }
                else
                {
                    // Any other text, including "Alle Felder", searches all four columns.
                    query = query + "(aUsernummer LIKE '" + Eingabe + "' OR aName LIKE '" + Eingabe + "'OR aVName LIKE '" + Eingabe + "'OR aUsername LIKE '" + Eingabe + "')";
                }
                // With 0 only active users are listed, with 1 only blocked ones, for example " AND
                // bGesperrt=0" when the box is unchecked.
                if (gesperrt < 2) query = query + " AND bGesperrt=" + gesperrt.ToString();
            }
            else if (user.Rechte.HasPermission(RechteAccess.Viewer))
            {
                // Viewers only ever see their own account; the blocked filter is applied only when
                // the box is fully checked.
                query = query + "aUserName='" + SqlText(user.Username) + (cbGesperrte.CheckState != CheckState.Checked ? "'" : "' AND bGesperrt=1");
            }
            else return;

            using (var READER = dbConn.getResultReaderEx(query))
            {
                while (READER.Read())
                {
                    // One empty subitem per column is created up front, so the column Index
                    // lookups below find a slot whatever order the columns are in.
                    ListViewItem LVIBenutzer = new(new string[lvBenutzer.Columns.Count]);

                    LVIBenutzer.SubItems[chNr.Index].Text = READER.GetString("aUsernummer");
                    LVIBenutzer.SubItems[chName.Index].Text = READER.GetString("aName");
                    LVIBenutzer.SubItems[chVorname.Index].Text = READER.GetString("aVName");
                    LVIBenutzer.SubItems[this.chUsername.Index].Text = READER.GetString("aUsername");
                    LVIBenutzer.SubItems[chSperre.Index].Text = READER.GetBoolean("bGesperrt") ? Globalization.Sprachtools.S_Ja : "";
                    // The numeric eTyp is shown as the display name of its Benutzertyp.
                    LVIBenutzer.SubItems[chBenutzertyp.Index].Text = EnumWrapper.GetByID<Benutzertyp>(READER.GetInt32("eTyp")).Bezeichnung;

                    // The tag holds the UserID, which VorauswahlSetzen later looks up with
                    // FindByTag.
                    LVIBenutzer.Tag = READER[0];
                    lvBenutzer.Items.Add(LVIBenutzer);
                }
            }
            // Rows are sorted on column 0, the number column, after all rows are added.
            lvBenutzer.SortBy(0, true);

            // The number of loaded rows is written to the read-only text box under the search box.
            DisplayResultStatus(tbSearchResult, lvBenutzer.Items.Count);
        }

        #endregion

        #region Events

        /// <summary>
        /// Both overrides reload with the current search text and combo text.
        /// </summary>
        public override void SucheBeginnen() => ladenListViewUser(tbSuche.Text, cobSuchArt.Text);

        public override void SuchfeldFokussieren() => ladenListViewUser(tbSuche.Text, cobSuchArt.Text);

        /// <summary>
        /// The base focus step runs only when tbSuche already has focus, and that focus state is
        /// returned.
        /// </summary>
        public override bool tbSuchTextFokussieren()
        {
            if (tbSuche.Focused) base.tbSuchTextFokussieren();
            return tbSuche.Focused;
        }

        public void VorauswahlSetzen(string Nummer, int Userid)
        {
            // A null number is rejected before the search text or the list changes.
            if (Nummer == null) throw new ArgumentNullException(Sprachtools.Translate("nummer"));

            // isLoading is set while the text changes; the list is then loaded explicitly with the
            // given number.
            isLoading = true;
            tbSuche.Text = Nummer;
            isLoading = false;
            // The number goes through the same wildcard handling, so "12" becomes "%12%" and also
            // lists numbers such as "112" or "120".
            ladenListViewUser(Nummer, strNr);
            // Assumes the user is among the results; FindByTag returning nothing would make this
            // line throw.
            lvBenutzer.FindByTag(Userid).Selected = true;
        }

        /// <summary>
        /// Changing the search column reruns the query with the unchanged text.
        /// </summary>
        private void cobSuchArt_SelectedIndexChanged(object sender, EventArgs e) => ladenListViewUser(tbSuche.Text, cobSuchArt.Text);

        /// <summary>
        /// Every change to the text, including each keystroke, runs a new database query.
        /// </summary>
        private void tbSuche_TextChanged(object sender, EventArgs e) => ladenListViewUser(tbSuche.Text, cobSuchArt.Text);

        #endregion

        #region Vom WindowsFormsDesigner generierter Code

        /// <summary> 
        /// Bereinigung aller verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls are left to the
            // base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            lvBenutzer = new BaseListView();
            chNr = new ColumnHeader();
            chName = new ColumnHeader();
            chVorname = new ColumnHeader();
            chUsername = new ColumnHeader();
            chSperre = new ColumnHeader();
            chBenutzertyp = new ColumnHeader();
            tbSearchResult = new TextBox();
            gbSuche = new GroupBox();
            cbGesperrte = new ZephirCheckBox();
            tbSuche = new ZephirTextBox();
            cobSuchArt = new ZephirComboBox();
            laSuche = new ZephirLabel();
            laMultiselect = new TextBox();
            groupBox1 = new GroupBox();
            gbSuche.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // lvBenutzer
            // 
            lvBenutzer.AllowColumnReorder = true;
            lvBenutzer.BackColor = SystemColors.Window;
            lvBenutzer.Columns.AddRange(new ColumnHeader[] { chNr, chName, chVorname, chUsername, chSperre, chBenutzertyp });
            lvBenutzer.Dock = DockStyle.Fill;
            lvBenutzer.ForeColor = SystemColors.ControlText;
            lvBenutzer.FullRowSelect = true;
            lvBenutzer.GridLines = true;
            lvBenutzer.HideSelection = false;
            lvBenutzer.Location = new Point(3, 17);
            lvBenutzer.MultiSelect = true;
            lvBenutzer.Name = "lvBenutzer";
            lvBenutzer.Size = new Size(374, 244);
            lvBenutzer.SpalteAnpassen = true;
            lvBenutzer.TabIndex = 1;
            lvBenutzer.UseCompatibleStateImageBehavior = false;
            lvBenutzer.View = View.Details;
            // 
            // chNr
            // 
            chNr.Text = "Nr";
            chNr.Width = 50;
            // 
            // chName
            // 
            chName.Text = "Nachname";
            chName.Width = 110;
            // 
            // chVorname
            // 
            chVorname.Text = "Vorname";
            chVorname.Width = 100;
            // 
            // chUsername
            // 
            chUsername.Text = "Username";
            chUsername.Width = 90;
            // 
            // chSperre
            // 
            chSperre.Text = "Gesperrt";
            // 
            // chBenutzertyp
            // 
            chBenutzertyp.Text = "Benutzertyp";
            chBenutzertyp.Width = 100;
            // 
            // tbSearchResult
            // 
            tbSearchResult.BackColor = SystemColors.Control;
            tbSearchResult.BorderStyle = BorderStyle.None;
            tbSearchResult.Location = new Point(8, 56);
            tbSearchResult.Name = "tbSearchResult";
            tbSearchResult.ReadOnly = true;
            tbSearchResult.Size = new Size(230, 14);
            tbSearchResult.TabIndex = 1;
            tbSearchResult.TabStop = false;
            // 
            // gbSuche
            // 
            gbSuche.Controls.Add(cbGesperrte);
            gbSuche.Controls.Add(tbSuche);
            gbSuche.Controls.Add(cobSuchArt);
            gbSuche.Controls.Add(laSuche);
            gbSuche.Controls.Add(laMultiselect);
            gbSuche.Dock = DockStyle.Top;
            gbSuche.Location = new Point(0, 0);
            gbSuche.Name = "gbSuche";
            gbSuche.Size = new Size(380, 104);
            gbSuche.TabIndex = 0;
            gbSuche.TabStop = false;
            gbSuche.Text = " Suche";
            // 
            // cbGesperrte
            // 
            cbGesperrte.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            cbGesperrte.Location = new Point(244, 56);
            cbGesperrte.Name = "cbGesperrte";
            cbGesperrte.ProtectedHelperMessage = null;
            cbGesperrte.Size = new Size(129, 24);
            cbGesperrte.TabIndex = 25;
            cbGesperrte.Text = "Gesperrte anzeigen";
            cbGesperrte.ThreeState = true;
            cbGesperrte.CheckStateChanged += cbGesperrte_CheckStateChanged;
            // 
            // tbSuche
            // 
            tbSuche.BackColor = SystemColors.Window;
            tbSuche.ContextMenuReadOnly = false;
            tbSuche.EnableProcessCmdKey = true;
            tbSuche.FireDirtyOn = true;
            tbSuche.ForeColor = SystemColors.ControlText;
            tbSuche.Location = new Point(39, 24);
            tbSuche.MaxLength = 32767;
            tbSuche.Name = "tbSuche";
            tbSuche.Size = new Size(206, 21);
            tbSuche.TabIndex = 0;
            tbSuche.TextChanged += tbSuche_TextChanged;
            // 
            // cobSuchArt
            // 
            cobSuchArt.DropDownStyle = ComboBoxStyle.DropDownList;
            cobSuchArt.Location = new Point(245, 24);
            cobSuchArt.Name = "cobSuchArt";
            cobSuchArt.SelectedID = 0;
            cobSuchArt.Size = new Size(120, 23);
            cobSuchArt.Tabelle = null;
            cobSuchArt.TabIndex = 1;
            cobSuchArt.SelectedIndexChanged += cobSuchArt_SelectedIndexChanged;
            // 
            // laSuche
            // 
            laSuche.Image = global::Forms.Properties.Resources.Lupe;
            laSuche.Location = new Point(8, 24);
            laSuche.Name = "laSuche";
            laSuche.Size = new Size(24, 21);
            laSuche.TabIndex = 0;
            laSuche.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // laMultiselect
            // 
            laMultiselect.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            laMultiselect.BackColor = SystemColors.Control;
            laMultiselect.BorderStyle = BorderStyle.None;
            laMultiselect.Location = new Point(8, 80);
            laMultiselect.Name = "laMultiselect";
            laMultiselect.ReadOnly = true;
            laMultiselect.Size = new Size(366, 14);
            laMultiselect.TabIndex = 1;
            laMultiselect.TabStop = false;
            laMultiselect.Text = "Bitte einen oder mehrere Benutzer auswählen.";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(lvBenutzer);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Location = new Point(0, 104);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(380, 264);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = " Benutzer";
            // 
            // UserSuchPanel
            // 
            Controls.Add(groupBox1);
            Controls.Add(tbSearchResult);
            Controls.Add(gbSuche);
            Name = "UserSuchPanel";
            Size = new Size(380, 368);
            gbSuche.ResumeLayout(false);
            gbSuche.PerformLayout();
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private void cbGesperrte_CheckStateChanged(object sender, EventArgs e)
        {
            // The three labels match the values used in the query: Indeterminate (2) is "Alle",
            // Checked (1) is "Nur Gesperrte" and Unchecked (0) is "Nur Aktive".
            cbGesperrte.Text = cbGesperrte.CheckState == CheckState.Indeterminate ? Globalization.Sprachtools.Translate("Alle") : (cbGesperrte.Checked ? Globalization.Sprachtools.Translate("Nur Gesperrte") : Globalization.Sprachtools.Translate("Nur Aktive"));
            // Relabels the box for its new state and reloads so the list matches the filter.
            ladenListViewUser(tbSuche.Text, cobSuchArt.Text);
        }
    }
}
