/*
 * Manages application user accounts in an MDI split form: a search panel on the left lists users,
 * and tabs on the right show the selected user's master and contact data, login, passwords, SMTP
 * credentials, global rights, group memberships, group tree, roles and effective roles. A list
 * selection goes through UserLaden into MaskenLaden, which copies selUser into the controls.
 * Bearbeiten and Editiermodus unlock fields according to the logged-in user's rights, and
 * Speichern validates the input, writes the fields back, saves the record and then writes rights,
 * group membership and the picture. The handlers share state through selUser, aktBenutzertyp,
 * benutzerID, the password-mask flags and the per-group Flag column in zdt_grp. The constructor
 * with a logged-in user must build zdt_grp before any mask or group method runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using PersonalModul.Unternehmensstruktur;
using Tools;
using Daten;
using Daten.Einrichtung;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SmtpMail;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.ZephirEinrichtung;
using CallaTia.Basis;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class BenutzerverwaltungsFormular : MdiSplitterForm, IBenutzerauswahl
    {
        /// <summary>
        /// Holds every group plus an extra int column "Flag". Each row stays the Tag of one
        /// ListViewItem in the member list or the available list, so moving an item between the
        /// lists changes that row's Flag directly. Speichern reads these flags to decide which
        /// membership rows to insert or delete.
        /// </summary>
        private ZephirDataTable zdt_grp;
        /// <summary>
        /// Membership rows (UserID, GruppenID) of the selected user only. GruppenLaden rebuilds
        /// this table for each loaded user, and Speichern adds or deletes rows in it and writes
        /// them back with Update.
        /// </summary>
        private ZephirDataTable zdt_member;

        /// <summary>
        /// Created anew for each loaded user in UserLaden and null until then. The Menüs tab only
        /// builds its tree when this is set, and Speichern writes menu rights through it.
        /// </summary>
        private MenuVerwaltung menuVerwaltung;
        /// <summary>
        /// Loaded at runtime from the personnel module and put in the place of tbAbteilung.
        /// Speichern reads its BereichsID into the user record, and the manual load paths write the
        /// stored BereichsID into it.
        /// </summary>
        private IBereichPicker bereichsPicker;

        /// <summary>
        /// The user type currently chosen. It decides which picker interface ucBenutzer is cast to,
        /// which fields stay read-only, and whether PersonID is saved. KeinUserAusgewählt resets it
        /// to Manuell.
        /// </summary>
        private Benutzertyp aktBenutzertyp;
        /// <summary>
        /// The picker control for the current linked type, loaded anew whenever the type combo
        /// changes. Depending on aktBenutzertyp it is cast to IPersonalPicker, ILeiharbeiterPicker
        /// or ILieferantenPicker.
        /// </summary>
        private BasePicker ucBenutzer;


        /// <summary>
        /// The record shown in the mask, or null when no user is selected. Datensatz returns it, so
        /// the base form's modified and discard logic acts on this object.
        /// </summary>
        private User selUser;

        /// <summary>
        /// True once the menu tree has been built for the current user. MaskenLaden clears it, and
        /// Speichern saves menu rights only when it is set.
        /// </summary>
        private bool bMenüsInit;

        /// <summary>
        /// True while the password field still shows the mask rather than typed text. Speichern
        /// skips the match check and keeps the stored password while it is true, unless the user is
        /// new.
        /// </summary>
        private bool bPWneu = true;
        private bool bPW2neu = true;
        /// <summary>
        /// Same role for the SMTP password: Speichern copies tbSMTP_Password into the record only
        /// after tbSMTP_Password_Enter has cleared this flag.
        /// </summary>
        private bool bSMTP_PWneu = true;
        /// <summary>
        /// Set by Neu and cleared by Speichern once the default profile copy has been created for
        /// the new user.
        /// </summary>
        private bool benutzerneu = false;

        /// <summary>
        /// Marks the effective roles list as needing a rebuild. Group moves, role changes and a new
        /// list selection set it, and Update_EffRollenRechte_Tab clears it.
        /// </summary>
        private bool effRoRe_Changed = true;
        /// <summary>
        /// Marks the group tree as needing a rebuild when its tab is next shown. Refresh_GrpTree
        /// clears it.
        /// </summary>
        private bool refreshGrpTree = true;
        /// <summary>
        /// Copy of selUser.gb1 taken in Refresh_GrpTree. Each row is a [parent group, child group]
        /// pair that NextLeaf walks.
        /// </summary>
        private int[,] gb1;

        /// <summary>
        /// ID of the person chosen in the picker (employee, temporary staff or supplier). Speichern
        /// stores it as PersonID only for types with a person link, and a type change resets it to
        /// 0.
        /// </summary>
        private int benutzerID;
        /// <summary>
        /// Ordinal of the "Flag" column in zdt_grp, cached once so the many flag reads and writes
        /// do not look it up by name.
        /// </summary>
        private int iFlag;
        /// <summary>
        /// User number of the current record, kept so that a type change, which may clear the
        /// master data group, can put it back into tbUsernummer.
        /// </summary>
        private string userNummer;

        private IContainer components;
        private TabPage tpAllgemein;
        private GroupBox gbBenutzer;
        private ZephirLabel laBenutzertyp;
        private GroupBox gbKontaktdaten;
        private ZephirLabel laBenutzer;
        private TabPage tpVertraulich;
        private FenvitoTabControl tcBenutzer;
        private ZephirComboBox cobBenutzertyp;
        private EditableComboBox cobVorwHandy;
        private ZephirTextBox tbHandyNr;
        private ZephirTextBox tbFaxNr;
        private ZephirLabel label5;
        private ZephirTextBox tbTelefonNr;
        private ZephirTextBox tbVorwTelefon;
        private ZephirLabel label15;
        private ZephirLabel label11;
        private ZephirLabel label10;
        /// <summary>
        /// Placeholder that only marks the position and size for the real picker;
        /// ObjectSupport.SwapControls puts the loaded picker in its place.
        /// </summary>
        private BasePicker ucBenutzerDummy;
        private UserSuchPanel ucSuchPanel;
        private GroupBox groupBox2;
        private ZephirCheckBox cbGesperrt;
        private Label lbIndicator;
        private ZephirLabel label2;
        private ZephirDatePicker_OBSOLETE dtpÄnderung;
        private ZephirDatePicker_OBSOLETE dtpAngelegt;
        private ZephirTextBox tbPW2;
        private ZephirTextBox tbUser;
        private Label lbValid;
        private ZephirLabel label12;
        private ZephirLabel label9;
        private ZephirLabel label1;
        private ZephirTextBox tbPW;
        private ZephirLabel laUser;
        private ZephirLabel laPW;
        private TabPage tpMenüs;
        private TabPage tpGruppen;
        private TabPage tpBaumansicht;
        private RollenRechteControl rollenRechte1;
        private ZephirLabel label21;
        private ZephirLabel label22;
        private TabPage tpRollenRechte;
        private TabPage tpEffRollenRechte;
        private ColumnHeader chRollen;
        private ColumnHeader chRechte;
        private GroupBox groupBox6;
        private ZephirLabel label26;
        private ZephirLabel label25;
        private ZephirLabel label24;
        private ZephirLabel label23;
        private ZephirLabel label27;
        private ZephirTextBox tbUsernummer;
        private ZephirLabel labelNr;
        private ZephirLabel laVorname;
        private ZephirLabel laNachname;
        private ZephirTextBox tbVorname;
        private ZephirTextBox tbNachname;
        private ZephirLabel label3;
        private ZephirLabel label4;
        private ZephirTextBox tbFunktion;
        private BaseListView zlvEffRollenRechte;
        private PictureHolder pictureHolder1;
        private GroupBox groupBox7;
        private Button button2;
        private Button button1;
        /// <summary>
        /// Menu tree with check boxes. Each node's Tag indexes menuVerwaltung.ba, which holds the
        /// per-menu permission bits.
        /// </summary>
        private ZephirTreeView treeView1;
        private ZephirLabel label18;
        private ZephirCheckBox cbGrpDelete;
        private ZephirCheckBox cbGrpLock;
        private ZephirCheckBox cbGrpRename;
        private ZephirCheckBox cbGrpCreate;
        private ZephirCheckBox cbGrpWrite;
        private ZephirCheckBox cbGrpRead;
        private GroupBox gbMnd1;
        private ZephirCheckBox cbMnd1Write;
        private ZephirCheckBox cbMnd1Read;
        private GroupBox gbUsr;
        private ZephirCheckBox cbUsrDelete;
        private ZephirCheckBox cbUsrLock;
        private ZephirCheckBox cbUsrRename;
        private ZephirCheckBox cbUsrCreate;
        private ZephirCheckBox cbUsrChgPass;
        private ZephirCheckBox cbUsrWrite;
        private ZephirCheckBox cbUsrRead;
        private GroupBox gbUsr1;
        private ZephirCheckBox cbUsr1Write;
        private ZephirCheckBox cbUsr1Read;
        private GroupBox gbGlobaleRechte;
        private ZephirButton buKeineGruppen;
        private ZephirButton buAlleGruppen;
        private ZephirButton zephirButton2;
        private ZephirButton zephirButton1;
        private ZephirLabel label20;
        private ZephirLabel label19;
        /// <summary>
        /// The groups the user is not a member of. Double-clicking a row here runs
        /// buPlusGruppen_Click.
        /// </summary>
        private BaseListView zephirListView2;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        /// <summary>
        /// The groups the user is a member of. Double-clicking a row here runs
        /// buMinusGruppen_Click.
        /// </summary>
        private BaseListView zephirListView1;
        private ColumnHeader chGruppe1;
        private ColumnHeader chBeschreibung1;
        /// <summary>
        /// Read-only tree: the user at the root, direct groups below it, nested groups under those.
        /// </summary>
        private ZephirTreeView treeView2;
        private ZephirLabel label14;
        private ZephirLabel label29;

        private GroupBox gbGrp;

        private GroupBox gbGruppen;
        private GroupBox gbGrpBaum;
        private GroupBox gbRoRe;
        private GroupBox gbEffRoRe;

        private GroupBox gbStammdaten;
        private GroupBox gbSMTP;
        private ZephirTextBox tbSMTP_User;
        private ZephirTextBox tbSMTP_Password;
        private ZephirLabel zephirLabel1;
        private ZephirLabel zephirLabel2;
        private ZephirCheckBox cbUsr1ChgPass;
        private EMailTextBox tbEMail;
        private Panel panel1;
        private TabPage tpProfile;
        private GroupBox groupBox1;
        private Button buProfilHinzufügen;
        private ZephirTextBox tbUsersprache;
        private ZephirLabel zephirLabel3;
        private AnschriftControl anschriftsFeld1;
        private ZephirTextBox tbAbteilung;
        private Forms.Einrichtung.ProfilAuswahlListView lvProfilAuswahl;

        #region Konstruktoren
        /// <summary>
        /// Builds only the designer controls. zdt_grp, the pickers and the search hooks stay unset,
        /// so the mask and group methods need the other constructor.
        /// </summary>
        public BenutzerverwaltungsFormular()
            : base(LizenzTyp.Professional, Rolle.Null)
        {
            InitializeComponent();
        }

        /// <summary>
        /// When no user is logged in, the constructor stops after the basic form setup, and the
        /// lists, pickers and search remain unset.
        /// </summary>
        public BenutzerverwaltungsFormular(User Bearbeiter, bool Suche = false)
            : base(LizenzTyp.Professional, Rolle.System_Benutzer_Admin)
        {
            InitializeComponent();
            // InitForm runs before the login check, so the search panel and tab control are wired
            // into the base form even when the constructor stops early.
            InitForm(ucSuchPanel, tcBenutzer, Suche);

            if (User.Current == null) return;

            tsKopieren.Visible = true;
            // With tpMenüs removed, its tab cannot be selected, so the menu tree is built and
            // bMenüsInit set only if that page is added back.
            tcBenutzer.Controls.Remove(tpMenüs);
            tcBenutzer.SelectedIndex = tcBenutzer.TabPages.IndexOf(tpAllgemein);

            // The search list drives the form: activating a row runs Bearbeiten, and a selection
            // change loads the user or offers to save the current one.
            ucSuchPanel.User = this.User;
            ucSuchPanel.UserListView.ItemActivate += lvBenutzer_ItemActivate;
            ucSuchPanel.UserListView.SelectedIndexChanged += lvBenutzer_SelectedIndexChanged;

            // Only a user with full rights over all users gets the extra search mode for locked
            // users.
            if (this.User.Rechte.HasPermission(RechteAccess.AllUser_Full))
            {
                ucSuchPanel.cobSuchArt.Items.Add(Sprachtools.Translate("Gesperrte Benutzer"));
            }

            // In standalone mode only the employee, temporary staff, service and manual types are
            // offered.
            cobBenutzertyp.Items.AddRange(Benutzertyp.GetValues().Where(w =>
                    !Tools.CurrentAnwendung.RalvenorStandloneModus ||
                    w == Benutzertyp.Mitarbeiter ||
                    w == Benutzertyp.Leiharbeiter ||
                    w == Benutzertyp.Service ||
                    w == Benutzertyp.Manuell).ToArray());
            // Each type change swaps the picker control and reapplies the edit rules (see
            // cobBenutzertyp_SelectedIndexChanged).
            cobBenutzertyp.SelectedIndexChanged += cobBenutzertyp_SelectedIndexChanged;

            // Fills the mobile prefix combo from the "handy" table, with HandyID as key and
            // aVorwahl as the shown text.
            cobVorwHandy.SetzeInhalt("Handyvorwahlen", DbConn, "handy", "HandyID", "aVorwahl");
            ucBenutzerDummy.Visible = false;

            // Mode 0: no user selected, so only New is offered, and only with the create right.
            SwitchButtons(0);

            rollenRechte1.PanelSizeChanged += RollenRechte1_PanelSizeChanged;

            // Describes the extra column added to the group table on top of the columns in the
            // query.
            var desc = new[]
            {
                new DatabaseLibrary.ColumnDescriptor("Flag", "int")
            };
            // The extra int column "Flag" holds each group's pending membership state for the
            // selected user (see Speichern).
            zdt_grp = new ZephirDataTable(this.DbConn, "benutzergruppen", "SELECT * FROM benutzergruppen", desc,
                    new[] { "GruppenID" });
            // The Flag column exists only in memory through the descriptor. Its ordinal is read
            // once here and reused by every flag access.
            iFlag = zdt_grp.GetOrdinal("Flag");

            // The Tag holds the next action for the "activate all" toggle in button1_Click.
            button1.Tag = true;

            // The number and date fields start empty until a user is loaded or created.
            tbUsernummer.Text = "";
            dtpAngelegt.Text = "";
            dtpÄnderung.Text = "";

            // The profile tab is removed, so its controls are never shown in this form.
            tcBenutzer.TabPages.Remove(tpProfile);

            // The department picker replaces the text box at the same position. It is made one
            // pixel higher, presumably to match the surrounding controls.
            bereichsPicker = (IBereichPicker)ObjectSupport.ObjectLoader(Dlls.Forms_Mgmt_Personal, "PersonalModul.Unternehmensstruktur.BereichPicker");
            ObjectSupport.SwapControls(tbAbteilung, (Control)bereichsPicker);
            Size ttmp = ((Control)bereichsPicker).Size;
            ttmp.Height += 1;
            ((Control)bereichsPicker).Size = ttmp;

            // Must come after zdt_grp is created: with no user, MaskenLaden walks zdt_grp to reset
            // every flag to 0.
            KeinUserAusgewählt();
            // Pre-fills the search with the editing user's number. A null Bearbeiter leaves the
            // search text null.
            ucSuchPanel.tbSuche.Text = Bearbeiter?.UserNummer.ToString();
            ucSuchPanel.SuchfeldFokussieren();

            pictureHolder1.BackColor = SystemColors.ControlDark;

            // Both group lists allow several rows to be selected, so the plus and minus buttons
            // move all selected groups in one step.
            zephirListView1.MultiSelect = true;
            zephirListView2.MultiSelect = true;

            this.ChangedHandlerInstallieren(this);
            // Single selection is the default. SelectedUserIds throws until a caller switches
            // multi-select on with SucheBeginnen(true).
            this.SucheBeginnen(false);

            this.rollenRechte1.SetGbRollenrechte_AText = Sprachtools.Translate("Individuelle Rechte erteilt");
            this.rollenRechte1.SetGbRollenrechte_DText = Sprachtools.Translate("Gruppenrechte entzogen");

            // Ten seconds of display time, so the three-line tooltip stays readable.
            this.toolTip.AutoPopDelay = 10000;
            var scText = Sprachtools.Translate("Schwaches Passwort: weniger als 6 Zeichen, nur Groß- und Kleinbuchstaben oder Zahlen") + "\r\n" +
                Sprachtools.Translate("Mittleres Passwort: mehr als 6 Zeichen, Groß- und Kleinbuchstaben, Sonderzeichen") + "\r\n" +
                Sprachtools.Translate("Starkes Passwort  : mehr als 12 Zeichen, Groß- und Kleinbuchstaben, Sonderzeichen und Zahlen");

            this.toolTip.SetToolTip(this.label2, scText);
            this.toolTip.SetToolTip(this.lbIndicator, scText);

            // Sets the gap between labels and text boxes in the address control to 4, the same
            // value the designer assigns.
            anschriftsFeld1.MarginLabelsTextboxen = 4;
        }

        private void RollenRechte1_PanelSizeChanged(object sender, EventArgs e)
        {
            // Keeps the "available roles" caption aligned 8 pixels right of the role control's
            // second list whenever that control resizes its panels.
            this.label22.Location = new Point(rollenRechte1.ZlvRollen2Left + 8, this.label22.Top);
        }

        public void SucheBeginnen(bool AllowMultiSelect)
        {
            // Passes the multi-select setting to the search panel. SelectedUserIds checks this
            // same property before it reads the selection.
            this.ucSuchPanel.AllowMultiSelect = AllowMultiSelect;
        }

        #endregion Konstruktoren

        #region Properties

        public User AusgewählterUser
        {
            get { return this.selUser; }
            set { this.selUser = value; }
        }

        public Benutzertyp Benutzertyp
        {
            get { return this.aktBenutzertyp; }
            set { this.aktBenutzertyp = value; }
        }

        /// <summary>
        /// The base form's Modified, SetModified and Discard calls go through this to selUser, so
        /// they act on null when no user is loaded.
        /// </summary>
        protected override IDatensatz Datensatz => selUser;

        /// <summary>
        /// Only valid after SucheBeginnen(true). The ID of each selected row comes from its Tag,
        /// which holds an int user ID.
        /// </summary>
        public int[] SelectedUserIds
        {
            get
            {
                if (!this.ucSuchPanel.AllowMultiSelect)
                {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte erst SucheBeginnen(true) aufrufen"));
                }

                // The array is sized from SelectedIndices, then filled from SelectedItems in the
                // same order. A Tag that is not an int makes the cast throw.
                var ids = new int[this.ucSuchPanel.lvBenutzer.SelectedIndices.Count];
                for (var i = 0; i < this.ucSuchPanel.lvBenutzer.SelectedIndices.Count; i++)
                {
                    ids[i] = (int)this.ucSuchPanel.lvBenutzer.SelectedItems[i].Tag;
                }
                return ids;
            }
        }
        #endregion Properties

        #region Eventhandler

        protected override void Bearbeiten()
        {
            // Runs only when the edit button is enabled and the form's permission set allows
            // writing. Otherwise the request is silently ignored.
            if (this.tsBearbeiten.Enabled && this.PermSet.Write)
            {
                // The role permission is checked through RollePermissionEx first. After that the
                // user-level write right decides, with a message when it is missing.
                User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.Read_Write);
                if (!this.User.Rechte.HasPermission(RechteAccess.CurrentUser_Write))
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie haben nicht die erforderlichen Benutzerrechte!"),
                            Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // Without a selected row there is nothing to edit, so edit mode is not entered.
                if (ucSuchPanel.UserListView.SelectedItems.Count == 0) return;

                // Editiermodus locks fields according to rights first, then mode 3 enables the
                // toolbar for editing an existing user.
                Editiermodus(true);
                this.SwitchButtons(3);
            }
        }

        private void BenutzerdatenLaden()
        {
            // den Benutzer laden, wenn auch Mitarbeiter gewählt wurde
            bool loading = true;
            if (this.aktBenutzertyp == Benutzertyp.Mitarbeiter)
            {
                // A non-zero person ID means a person is chosen in the employee picker; 0 means
                // none, and the mask then falls through to the empty or stored values below.
                if ((this.ucBenutzer as IPersonalPicker)?.PersID != 0)
                {
                    var PP = this.ucBenutzer as IPersonalPicker;
                    tbNachname.Text = PP.Nachname;
                    tbVorname.Text = PP.Vorname;
                    tbFunktion.Text = PP.Funktion;
                    WindowsControlLibrary.AnschriftControls.Anschrift anschrift = null;
                    // A department that is a branch supplies the address. For example, BereichID
                    // 12 marked IstNiederlassung gives that branch's address, while BereichID 0 or
                    // a non-branch leaves anschrift null and the person's own address is used.
                    if (PP.BereichID != 0)
                    {
                        PersonalModul.Unternehmensstruktur.Bereich bereich = new PersonalModul.Unternehmensstruktur.Bereich(PP.BereichID);
                        if (bereich.IstNiederlassung)
                        {
                            anschrift = bereich.Anschrift;
                        }
                    }
                    anschriftsFeld1.Anschrift = anschrift ?? PP.Anschrift;
                    tbVorwTelefon.Text = PP.Vorw;
                    tbTelefonNr.Text = PP.Tel;
                    tbFaxNr.Text = PP.Fax;
                    cobVorwHandy.Text = PP.HandyVorw;
                    tbHandyNr.Text = PP.Handy;
                    tbEMail.Text = PP.Email;
                    pictureHolder1.ImageData = PP.Image;
                    loading = false;
                }
            }
            // den Benutzer laden, wenn auch Fremdpersonal gewählt wurde
            else if (this.aktBenutzertyp == Benutzertyp.Leiharbeiter)
            {
                // Temporary staff follow the same path as employees, but the picker also supplies
                // the department text and the picture is set before the address.
                if ((this.ucBenutzer as ILeiharbeiterPicker)?.LeihArbID != 0)
                {
                    var LAP = this.ucBenutzer as ILeiharbeiterPicker;
                    tbNachname.Text = LAP.Nachname;
                    tbVorname.Text = LAP.Vorname;
                    tbFunktion.Text = LAP.Funktion;
                    tbAbteilung.Text = LAP.Abteilung;
                    WindowsControlLibrary.AnschriftControls.Anschrift anschrift = null;
                    if (LAP.BereichID != 0)
                    {
                        PersonalModul.Unternehmensstruktur.Bereich bereich = new PersonalModul.Unternehmensstruktur.Bereich(LAP.BereichID);
                        if (bereich.IstNiederlassung)
                        {
                            anschrift = bereich.Anschrift;
                        }
                    }
                    pictureHolder1.ImageData = LAP.Image;
                    anschriftsFeld1.Anschrift = anschrift ?? LAP.Anschrift;
                    tbVorwTelefon.Text = LAP.Vorw;
                    tbTelefonNr.Text = LAP.Tel;
                    tbFaxNr.Text = LAP.Fax;
                    cobVorwHandy.Text = LAP.HandyVorw;
                    tbHandyNr.Text = LAP.Handy;
                    tbEMail.Text = LAP.Email;
                    loading = false;
                }
            }
            else if (this.aktBenutzertyp == Benutzertyp.Lieferant)
            {
                // For suppliers, -1 means "none selected", while employees and temporary staff use
                // 0.
                if ((this.ucBenutzer as ILieferantenPicker)?.LieferantID != -1)
                {
                    // The supplier picker provides a contact person. Its contact data fill the
                    // mask and the department is always cleared.
                    var KP = this.ucBenutzer as ILieferantenPicker;
                    var ap = KP.LadeAnsprechpartner();
                    if (ap != null)
                    {
                        tbUsernummer.Text = selUser.UserID.ToString();
                        tbNachname.Text = ap.Kontaktdaten.Nachname;
                        tbVorname.Text = ap.Kontaktdaten.Vorname;
                        tbFunktion.Text = ap.Kontaktdaten.Funktion;
                        tbAbteilung.Text = "";
                        anschriftsFeld1.Anschrift = ap.Kontaktdaten.Anschrift;
                        tbVorwTelefon.Text = ap.Kontaktdaten.TelefonVorw;
                        tbTelefonNr.Text = ap.Kontaktdaten.Telefon;
                        // Fax prefix and number are joined into one field, e.g. "0221" and "12345"
                        // become "0221/12345".
                        tbFaxNr.Text = Sprachtools.Translate("{0}/{1}", ap.Kontaktdaten.FaxVorw, ap.Kontaktdaten.Fax);
                        cobVorwHandy.Text = ap.Kontaktdaten.MobilVorw;
                        tbHandyNr.Text = ap.Kontaktdaten.Mobil;
                        tbEMail.Text = ap.Kontaktdaten.Email;
                        pictureHolder1.ImageData = KP.Image;
                        loading = false;
                    }
                    else if (ap == null)
                    {
                        // No contact person: when the picker reports a changed selection, the mask
                        // is emptied except for the user number. Otherwise loading stays true and
                        // the stored values below are used.
                        if (KP.auswahlGeändert().Equals(true))
                        {
                            this.LeereMaskeLaden(this.gbStammdaten);
                            this.LeereMaskeLaden(this.gbKontaktdaten);
                            tbUsernummer.Text = selUser.UserID.ToString();
                            loading = false;
                        }
                    }
                    if (loading)
                    {
                        // Falls back to the values stored on the user record. The picture is
                        // cleared because suppliers keep no user picture here.
                        tbUsernummer.Text = selUser.UserID.ToString();
                        tbNachname.Text = selUser.Nachname;
                        tbVorname.Text = selUser.Vorname;
                        tbFunktion.Text = selUser.Funktion;
                        tbAbteilung.Text = selUser.Abteilung;
                        anschriftsFeld1.Anschrift = selUser.Anschrift;
                        tbVorwTelefon.Text = selUser.VorwahlFestnetz;
                        tbTelefonNr.Text = selUser.Telefon;
                        tbFaxNr.Text = selUser.Fax;
                        cobVorwHandy.Text = selUser.VorwahlMobil;
                        tbHandyNr.Text = selUser.Mobil;
                        tbEMail.Text = selUser.EMail;
                        this.bereichsPicker.BereichsID = selUser.BereichsID;
                        pictureHolder1.ImageData = null;
                        loading = false;
                    }
                }
            }
            // loading stays true when the picker gave no data. Manual types then show the stored
            // values, and linked types show an empty mask.
            if (loading)
            {
                // Wenn der User nach Manuell geht, alles was vorher war anzeigen
                if (!this.aktBenutzertyp.HasPersonID)
                {
                    // A manual user shows its stored values. The picture is cleared here, and
                    // MaskenLaden reloads it from UserBild afterwards.
                    if (selUser != null)
                    {
                        tbNachname.Text = selUser.Nachname;
                        tbVorname.Text = selUser.Vorname;
                        tbFunktion.Text = selUser.Funktion;
                        tbAbteilung.Text = selUser.Abteilung;
                        anschriftsFeld1.Anschrift = selUser.Anschrift;
                        tbVorwTelefon.Text = selUser.VorwahlFestnetz;
                        tbTelefonNr.Text = selUser.Telefon;
                        tbFaxNr.Text = selUser.Fax;
                        cobVorwHandy.Text = selUser.VorwahlMobil;
                        tbHandyNr.Text = selUser.Mobil;
                        tbEMail.Text = selUser.EMail;
                        this.bereichsPicker.BereichsID = selUser.BereichsID;
                        pictureHolder1.ImageData = null;
                    }
                    else
                    {
                        LeereMaskeLaden(this.gbStammdaten);
                        LeereMaskeLaden(this.gbKontaktdaten);
                    }
                }

                else
                {
                    // A linked type with nothing chosen in the picker shows empty master and
                    // contact groups.
                    this.LeereMaskeLaden(this.gbStammdaten);
                    this.LeereMaskeLaden(this.gbKontaktdaten);
                }
            }

            // In edit mode, any reload from the picker counts as a change, so Save and Discard
            // become available.
            if (Datensatz != null && this.IsEditiermodus)
            {
                this.Datensatz.SetModified();
            }

            UpdateButtons();

        }

        /// <summary>
        /// Returns true when the demo limit is reached, in which case the caller must abort. Only
        /// users that are not locked count: at 5 or more, no more can be created.
        /// </summary>
        public static bool CheckDemoConstraints()
        {
            // The limit applies only with a demo dongle. Otherwise the method returns false and
            // creation goes ahead.
            if (CallaTia.Lizenzen.IsDemoDongle)
            {
                string tableName = "Benutzer";

                // Counts only unlocked users. With 5 unlocked users the count is 5 >= 5, so a
                // sixth is refused, while locked users do not use up the limit.
                object cnt = DbConnection.Current.getScalar("SELECT COUNT(*) FROM `user` WHERE bGesperrt=0");
                Trace.WriteLine(cnt, "Neu: " + tableName);

                if (Convert.ToInt32(cnt) >= 5)
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", 5, tableName), Sprachtools.Translate("ZEPHIR Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
            }
            return false;
        }

        protected override void Editiermodus(bool Editable)
        {
            if (Editable)
            {
                // Edit mode is requested but granted only with the write right, so every later
                // check uses the effective value.
                Editable = this.User.Rechte.HasPermission(RechteAccess.CurrentUser_Write);
            }

            // The base form applies the general protection first. The rules below only lock more
            // fields on top of it.
            base.Editiermodus(Editable);

            // Roles, menu and group controls need edit mode and also the insert/update/delete role
            // permission, so a user with only write rights sees them locked.
            bool editAllowed = Editable & this.User.RollePermission(Rolle.System_Benutzer_Admin, RolleAccess.Insert_Update_Delete);
            this.rollenRechte1.Editiermodus = editAllowed;

            // The menu buttons follow the same combined permission as the role editor.
            this.button1.Enabled = editAllowed;
            this.button2.Enabled = editAllowed;

            // Protected on the group lists also blocks the four move handlers, which check it
            // before they move any rows.
            this.zephirListView1.Protected = !editAllowed;
            this.zephirListView2.Protected = !editAllowed;
            this.buAlleGruppen.Protected = !editAllowed;
            this.buKeineGruppen.Protected = !editAllowed;

            if (Editable)
            {
                bool editPwdfieldsAllowed;

                // Protected = true locks a field, so editPwdfieldsAllowed actually holds "locked".
                // The password of 'boss' can be changed only by 'boss'. Own and foreign passwords
                // depend on separate rights.
                if (this.selUser.Username == "boss")
                {
                    // For 'boss' the fields are locked for everyone but 'boss' itself. For
                    // example, 'admin' editing 'boss' gets true, which locks them.
                    editPwdfieldsAllowed = this.User.Username != "boss";
                }
                else if (this.selUser.Username == this.User.Username)
                {
                    editPwdfieldsAllowed = !this.User.Rechte.HasPermission(RechteAccess.CurrentUser_ChangePassword); // Eigen KW ändern
                }
                else
                {
                    editPwdfieldsAllowed = !this.User.Rechte.HasPermission(RechteAccess.AllUser_ChangePassword); // Fremde KW ändern 
                }

                // Both password fields share one lock state, so the confirmation can never be
                // typed without the password.
                this.tbPW.Protected = editPwdfieldsAllowed;
                this.tbPW2.Protected = editPwdfieldsAllowed;

                // When no SMTP authentication is set for the client, the SMTP login fields stay
                // locked.
                bool boSMTP_AuthDefined = Mandant.Current.SMTP_Auth == AuthenticationType.Empty;
                // The SMTP fields are locked when the password fields are locked, and also when
                // the client has no SMTP authentication type.
                this.tbSMTP_User.Protected = editPwdfieldsAllowed | boSMTP_AuthDefined;
                this.tbSMTP_Password.Protected = editPwdfieldsAllowed | boSMTP_AuthDefined;

                // Renaming any user needs the rename right. The branches below may lock the field
                // further, but they never unlock it.
                this.tbUser.Protected = !this.User.Rechte.HasPermission(RechteAccess.AllUser_Rename);

                // Without this right the dates, the lock flag and all global rights are read-only.
                // 'admin' and 'boss' can never be renamed, locked or have their global rights
                // changed.
                if (!this.User.Rechte.HasPermission(RechteAccess.AllUser_Full))
                {
                    // Creation and change dates, the lock flag and every global right become
                    // read-only for users without full rights.
                    this.dtpAngelegt.Protected = true;
                    this.dtpÄnderung.Protected = true;
                    this.cbGesperrt.Protected = true;
                    ZephirDialogHelper.SetEditable(this.gbGlobaleRechte, false);
                }
                else if (this.selUser.Username == "admin" || this.selUser.Username == "boss")
                {
                    // Benutzername 'admin' kann nicht umbenannt werden.
                    // Benutzername 'boss' kann nicht umbenannt werden.
                    this.tbUser.Protected = true;
                    // Benutzername 'admin' kann nicht gesperrt werden.
                    // Benutzername 'boss' kann nicht gesperrt werden.
                    this.cbGesperrt.Protected = true;
                    // Even with full rights, the built-in accounts keep their login name, lock
                    // state and global rights.
                    ZephirDialogHelper.SetEditable(this.gbGlobaleRechte, false);
                }
                else
                {
                    if (!this.User.Rechte.HasPermission(RechteAccess.Groups_Full))
                    {
                        // Group rights stay editable only with full group rights, and client
                        // rights only with full client rights.
                        ZephirDialogHelper.SetEditable(this.gbGrp, false);
                    }
                    if (!this.User.Rechte.HasPermission(RechteAccess.CurrentMandant_Full))
                    {
                        ZephirDialogHelper.SetEditable(this.gbMnd1, false);
                    }
                }
            }
            if (Editable)
            {
                // Runs after the rights block, so these locks win over anything set above.
                if (this.User.Username == selUser.Username)
                {
                    // Benutzername des eigenen Benutzers kann nicht umbenannt werden.
                    this.tbUser.Protected = true;
                }
                else if (!this.User.Rechte.HasPermission(RechteAccess.AllUser_Write))
                {
                    // Without the write right for all users, every data group except the passwords
                    // and SMTP fields is locked.
                    this.tbUsernummer.Protected = true;
                    ZephirDialogHelper.SetEditable(this.gbBenutzer, false);
                    ZephirDialogHelper.SetEditable(this.gbStammdaten, false);
                    ZephirDialogHelper.SetEditable(this.gbKontaktdaten, false);
                    ZephirDialogHelper.SetEditable(this.gbGruppen, false);
                    ZephirDialogHelper.SetEditable(this.gbGrpBaum, false);
                    ZephirDialogHelper.SetEditable(this.gbRoRe, false);
                    ZephirDialogHelper.SetEditable(this.gbEffRoRe, false);
                }
                // For linked user types the master and contact data come from the picker and are
                // read-only. An empty type is treated the same way.
                if (this.cobBenutzertyp.Text == "" || this.aktBenutzertyp == Benutzertyp.Mitarbeiter ||
                        this.aktBenutzertyp == Benutzertyp.Lieferant || this.aktBenutzertyp == Benutzertyp.Leiharbeiter)
                {
                    // Bei Mitarbeiter, Leiharbeiter und Lieferant Stammdaten und Kontaktdaten sperren
                    this.tbUsernummer.Protected = false;
                    // The master and contact groups are locked, while the user number is unlocked
                    // just above and stays editable.
                    ZephirDialogHelper.SetEditable(this.gbStammdaten, false);
                    ZephirDialogHelper.SetEditable(this.gbKontaktdaten, false);
                }
            }
        }

        private void GruppenLaden()
        {
            // Loads only this user's membership rows. The key (UserID, GruppenID) is what Locate
            // and DeleteRow work on.
            zdt_member = new ZephirDataTable(DbConn, "user_gruppen",
                    $"SELECT * FROM user_gruppen WHERE UserID={selUser.UserID}", null, new[] { "UserID", "GruppenID" });

            // BeginUpdate on both lists stops them redrawing for every added row.
            zephirListView1.BeginUpdate();
            zephirListView2.BeginUpdate();

            zephirListView1.Items.Clear();
            zephirListView2.Items.Clear();

            // Every group is placed in either the member list or the available list. The flag
            // column is reset to 0 or 1 so that the pending changes in Speichern start from the
            // loaded state.
            zdt_grp.First();
            // One pass over all groups: column 1 is the name, column 2 the description, column 0
            // the ID looked up in the membership rows.
            while (!zdt_grp.EOF)
            {
                ListViewItem LVI = new ListViewItem(zdt_grp.GetString(1));
                LVI.SubItems.Add(zdt_grp.GetString(2));
                // The Tag keeps the group's data row, so the move handlers change its Flag without
                // searching for it.
                LVI.Tag = zdt_grp.CurrentDataRow;
                // GruppenID (column 0) is looked up as a string in the membership rows of this
                // user.
                if (zdt_member.Locate("GruppenID", zdt_grp.GetString(0)))
                {
                    // Members go to the left list with Flag 1, non-members to the right list with
                    // Flag 0.
                    zephirListView1.Items.Add(LVI);
                    zdt_grp[iFlag] = 1;
                }
                else
                {
                    zephirListView2.Items.Add(LVI);
                    zdt_grp[iFlag] = 0;
                }
                zdt_grp.Next();
            }

            zephirListView1.EndUpdate();
            zephirListView2.EndUpdate();
            // The tree is rebuilt at once with the freshly loaded membership, so refreshGrpTree
            // ends up cleared.
            this.Refresh_GrpTree();
        }

        private void KeinUserAusgewählt()
        {
            // Resets the record, the type and the linked person ID together, so a later save or
            // type change does not reuse the previous user's values.
            this.selUser = null;
            this.aktBenutzertyp = Benutzertyp.Manuell;
            this.benutzerID = 0;
            tsLöschen.Enabled = false;
            tsVerwerfen.Enabled = false;
            // Leaves edit mode before the mask is cleared, so the cleared fields end up read-only.
            Editiermodus(false);
            this.pictureHolder1.BackColor = SystemColors.ControlDark;
            this.MaskenLaden();
        }

        protected override void Kopieren()
        {
            // Copying needs both the create right for all users and the form's create permission.
            // Without either, it returns without a message.
            if (!this.User.Rechte.HasPermission(RechteAccess.AllUser_Create) || !this.PermSet.Create)
            {
                return;
            }

            User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.Inser_Update_Delete_Lock);

            // 'boss' is refused with a warning before anything is checked in the list.
            if (this.selUser.Username == "boss")
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Der Benutzer 'boss' darf nicht kopiert werden."), "",
                        MessageType.Warning, MessageOptions.Ok, null, MessageOutput.MessageBox);
                return;
            }

            var LV = this.ucSuchPanel.lvBenutzer;
            // Copies exactly one user. No selection or several selected rows do nothing.
            if (LV.SelectedItems == null || LV.SelectedItems.Count != 1) return;

            // Proposed login of the copy. For 'meier' it starts as "Kopie von meier", and
            // KopiereBenutzer may change it through ref.
            string newLogin = Sprachtools.Translate("Kopie von ") + selUser.Username;
            int newID = 0;
            string newPwd;

            try
            {
                // KopiereBenutzer returns the new ID and gives back the login and a second string
                // through ref and out. A ZephirException is reported as missing rights, any other
                // exception as a general error, and nothing further happens.
                newID = this.selUser.KopiereBenutzer(ref newLogin, out newPwd);
                VerweisManager.SendeNachricht(Sprachtools.Translate("Dem neuen Benutzer {0} wurde ein leeres Kennwort hinterlegt!", newPwd), null, Daten.MessageType.Warning, null, null, MessageOutput.MessageBox);
            }
            catch (ZephirException ex)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie haben nicht die erforderlichen Benutzerrechte!") + "\r\n\r\n" + ex.Message,
                        Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            catch (Exception ex)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es ist ein Fehler aufgetreten:") + "\r\n\r\n" + ex.Message,
                        Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A new ID of 0 means no user was created, so no profile and no list row are added.
            if (newID != 0)
            {
                // Standardprofil erzeugen
                var pr = this.selUser.Profile.Kopiere();
                // The copied profile is renamed after the new login, marked as default and given
                // the new ID before it is saved.
                pr.QueryEditmode();
                pr.Bezeichnung = newLogin;
                pr.Standard = true;
                pr.UserID = newID;
                pr.Save();
                pr.LeaveEditmode();

                // den neuen User im Suchgitter anzeigen
                ListViewItem item = new ListViewItem(newPwd);
                item.SubItems.Add(this.selUser.Nachname);
                item.SubItems.Add(this.selUser.Vorname);
                item.SubItems.Add(newLogin);
                // The row's Tag is the new ID, so selecting the row loads the copy through
                // UserLaden.
                item.Tag = newID;
                this.ucSuchPanel.lvBenutzer.Items.Add(item);
            }
        }

        protected override void Löschen()
        {
            // RollePermissionEx runs before any check in this method.
            User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.Insert_Update_Delete);
            var DeleteProfiles = false;

            // Deleting requires the delete right. A user holding all rights can only be deleted by
            // another user who also holds all rights.
            if (!this.User.Rechte.HasPermission(RechteAccess.AllUser_Delete) ||
                    (this.selUser.Rechte.HasPermission(RechteAccess.AllRechte)
                &&
                !this.User.Rechte.HasPermission(RechteAccess.AllRechte)))
            {
                // One message covers both refusals: no delete right, or a target holding AllRechte
                // when the current user does not.
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie haben nicht die erforderlichen Benutzerrechte!"), Sprachtools.S_Fehler,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return;
            }

            // The built-in accounts are refused by name, whatever rights the caller has.
            if (this.selUser.Username == "admin" || this.selUser.Username == "boss")
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Benutzer '{0}' darf nicht gelöscht werden.",
                        this.selUser.Username), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return;
            }

            // A user cannot delete the account they are logged in with.
            if (this.selUser.ID == this.User.ID)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie können diesen Benutzer nicht löschen,\nda Sie unter diesem Namen eingeloggt sind!"),
                    Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return;
            }

            // A user who is logged in elsewhere is refused too.
            if (this.selUser.Eingeloggt)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie können diesen Benutzer nicht löschen,\nda dieser noch eingeloggt ist!"),
                        Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return;
            }

            if (this.UserHaveLinkedProfiles())
            {
                // With linked profiles only Yes continues. No and Cancel, the default button, both
                // stop without deleting anything.
                if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Dem Benutzer {0} ist mindestens ein Profil zugeordnet." +
                        "\nSollen alle zugehörigen Profile gelöscht werden?", this.selUser.VollName),
                        Sprachtools.S_Achtung, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3)
                    == DialogResult.Yes)
                {
                    DeleteProfiles = true;
                }
                else
                {
                    return;
                }
            }

            // The empty check keeps the action from running when no user is loaded in the mask.
            if (this.tbUsernummer.Text != "" && VerweisManager.SendeNachricht_OBSOLETE(
                    Sprachtools.Translate("Möchten Sie den Benutzer {0} wirklich löschen?", this.selUser.Username),
                    Sprachtools.Translate("Benutzer löschen."),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // LV is the same list the selection handlers use. Its index is read before the row
                // disappears.
                var LV = this.ucSuchPanel.lvBenutzer;
                int prevNr;
                // The previous list index lets the selection move to the same position, or to the
                // new last item, once the row is gone.
                try
                {
                    // An empty selection throws on [0], and the catch falls back to index 0.
                    prevNr = LV.SelectedIndices[0];
                }
                catch
                {
                    prevNr = 0;
                }

                try
                {
                    // The profiles are deleted before the user. A profile that may not be deleted
                    // stops the process before the user row is touched.
                    if (DeleteProfiles)
                    {
                        var profile = this.selUser.Profile;
                        if (!this.ProfileCanBeDeleted(profile))
                        {
                            return;
                        }
                        profile.Delete();
                    }
                    this.selUser.Delete();
                }
                catch (Exception ex)
                {
                    // A SecurityException is passed on unchanged. Every other failure is treated
                    // as remaining linked data.
                    if (ex is SecurityException)
                    {
                        throw;
                    }
                    // Instead of deleting, a user that is not yet locked is locked and saved, so a
                    // failed delete still takes the account out of use.
                    string errMsg = Sprachtools.Translate("Sie können diesen Benutzer nicht löschen, da noch Datensätze (Kontakte, Briefe, etc.) für ihn existieren.");
                    if (!selUser.Gesperrt)
                    {
                        errMsg += Sprachtools.Translate("\r\rDer Benutzerstatus wird stattdessen auf 'Gesperrt' gesetzt.");
                    }
                    VerweisManager.SendeNachricht_OBSOLETE(errMsg, Sprachtools.Translate("Benutzer löschen..."), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (!this.selUser.Gesperrt)
                    {
                        // Locking runs through the normal save path: edit mode on, flag and box
                        // set, Speichern, then edit mode off.
                        Editiermodus(true);
                        this.selUser.Gesperrt = true;
                        this.cbGesperrt.Checked = true;
                        Speichern();
                        Editiermodus(false);
                    }
                    return;
                }
                // After a successful delete the linked person ID is cleared and focus goes back to
                // the search field.
                this.benutzerID = 0;
                this.ucSuchPanel.SuchfeldFokussieren();
                if (this.ucSuchPanel.lvBenutzer.Items.Count == 0)
                {
                    LeereMaskeLaden(this);
                }
                else
                {
                    // When the deleted row was the last one, the previous item is selected
                    // instead.
                    if (this.ucSuchPanel.lvBenutzer.Items.Count == prevNr)
                    {
                        // Example: the fifth of five rows is deleted, so prevNr is 4 and 4 rows
                        // remain; Count equals prevNr, so index 3, the new last row, is selected.
                        prevNr--;
                    }
                    LV.Items[prevNr].Selected = true;
                    LV.Items[prevNr].Focused = true;
                }
                // The next user, selected above, is shown read-only.
                Editiermodus(false);
            }
        }

        private bool UserHaveLinkedProfiles()
        {
            // True as soon as one row in profiles names this user's ID.
            return Convert.ToInt32(DbConnection.Current.getScalar(String.Format(
                    "SELECT COUNT(*) FROM profiles pro WHERE pro.UserID={0}", this.selUser.UserID))) > 0;
        }

        private bool ProfileCanBeDeleted(Profile P)
        {
            // The checks run in order: the default profile, a protected profile, then a public
            // profile (no UserID), which only the default admin user may delete. Each refusal
            // shows its own hint and returns false.
            if (P.Standard)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Ein aktives Profil kann nicht gelöscht werden!"), Sprachtools.S_Hinweis, null, null, null, MessageOutput.MessageBox);
                return false;
            }
            if (P.Protected)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Ein geschütztes Profil kann nicht gelöscht werden!"), Sprachtools.S_Hinweis, null, null, null, MessageOutput.MessageBox);
                return false;
            }
            if (P.UserID == null && !User.Current.DefaultAdminUser)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Ein öffentliches Profil kann nur von 'boss' oder 'admin' gelöscht werden!"), Sprachtools.S_Hinweis, null, null, null, MessageOutput.MessageBox);
                return false;
            }
            return true;
        }

        protected override void MaskenLaden()
        {
            // With no user or no read permission the mask is cleared and every group flag is reset
            // to 0, so that no membership state is carried over.
            if (this.selUser == null || !this.PermSet.Read)
            {
                // Clears every control of the form, not just the detail groups.
                LeereMaskeLaden(this);
                zdt_grp.First();
                while (!zdt_grp.EOF)
                {
                    zdt_grp[iFlag] = 0;
                    zdt_grp.Next();
                }
                return;
            }

            // IsLoading is set while the controls are filled and cleared at the end.
            this.IsLoading = true;
            this.tcBenutzer.Enabled = true;
            if (this.aktBenutzertyp != null)
            {
                // The combo shows the type's name. The picker itself is swapped by the combo's
                // change handler.
                this.cobBenutzertyp.Text = this.aktBenutzertyp.Bezeichnung;
            }

            if (this.aktBenutzertyp == Benutzertyp.Mitarbeiter)
            {
                // The stored PersonID goes into the matching picker. 0 means none for employees
                // and temporary staff, and -1 for suppliers, the values the validation checks.
                if (this.selUser.PersonID != 0)
                {
                    ((IPersonalPicker)this.ucBenutzer).PersID = this.selUser.PersonID;
                }
                else
                {
                    ((IPersonalPicker)this.ucBenutzer).PersID = 0;
                }
            }
            else if (this.aktBenutzertyp == Benutzertyp.Leiharbeiter)
            {
                if (this.selUser.PersonID != 0)
                {
                    ((ILeiharbeiterPicker)this.ucBenutzer).LeihArbID = this.selUser.PersonID;
                }
                else
                {
                    ((ILeiharbeiterPicker)this.ucBenutzer).LeihArbID = 0;
                }
            }
            else if (this.aktBenutzertyp == Benutzertyp.Lieferant)
            {
                if (this.selUser.PersonID != 0)
                {
                    ((ILieferantenPicker)this.ucBenutzer).LieferantID = this.selUser.PersonID;
                }
                else
                {
                    ((ILieferantenPicker)this.ucBenutzer).LieferantID = -1;
                }
            }
            else if (!this.aktBenutzertyp.HasPersonID)
            {
                // Types without a person link fill master and contact data from the record through
                // BenutzerdatenLaden.
                this.BenutzerdatenLaden();
            }
            else
            {
                // Any other linked type that has no picker here shows empty master and contact
                // groups.
                this.LeereMaskeLaden(this.gbStammdaten);
                this.LeereMaskeLaden(this.gbKontaktdaten);
            }

            tbUsernummer.Text = selUser.UserNummer;
            tbUser.Text = selUser.Username;
            // The 16-asterisk mask that stands for an existing password. The fields never show the
            // stored value.
            var s = "****************";

            // The mask is shown for existing users. For a new user it is shown only when something
            // has already been typed, so that a new record starts with empty fields.
            if (!this.selUser.IsNew || (this.tbPW.Text != "") || (this.tbPW2.Text != ""))
            {

                // The same mask is written into both fields, so the mismatch label stays hidden.
                tbPW.Text = s;
                tbPW2.Text = s;
            }
            // The flags are true after loading, so Speichern keeps the stored password unless the
            // fields are entered.
            bPWneu = true;
            bPW2neu = true;

            // SMTP-Bereich, wenn der eigene Benutzer ein E-Mail-Profil nutzt
            if (selUser.ID == this.User.ID && User.ExternerEMailClient == EmailClients.EmailProfile)
            {
                // For the logged-in user with an e-mail profile client, the SMTP user field holds
                // a profile name, and the captions change to match.
                gbSMTP.Text = Sprachtools.Translate("E-Mail-Profil");
                zephirLabel1.Text = Sprachtools.Translate("Profilname");
            }
            else
            {
                gbSMTP.Text = Sprachtools.Translate("Postausgangsserver (SMTP)");
                zephirLabel1.Text = Sprachtools.Translate("Benutzername");
            }

            tbSMTP_User.Text = selUser.SMTP_Username;
            // An empty stored SMTP password stays empty. Any other value is shown only as the
            // mask.
            tbSMTP_Password.Text = selUser.SMTP_Password == "" ? "" : s;
            bSMTP_PWneu = true;

            lbIndicator.Text = "";
            lbIndicator.BackColor = SystemColors.Control;

            // Dates, lock state and each global right box are set from the stored record and its
            // rights, one box per right.
            dtpAngelegt.SelectedValue_OBSOLETE = selUser.AngelegtAm;
            dtpÄnderung.SelectedValue_OBSOLETE = selUser.GeändertAm;
            cbGesperrt.Checked = selUser.Gesperrt;
            cbUsr1Read.Checked = selUser.Rechte.HasPermission(RechteAccess.CurrentUser_Read);
            cbUsr1Write.Checked = selUser.Rechte.HasPermission(RechteAccess.CurrentUser_Write);
            cbUsr1ChgPass.Checked = selUser.Rechte.HasPermission(RechteAccess.CurrentUser_ChangePassword);
            cbUsrRead.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Read);
            cbUsrWrite.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Write);
            cbUsrCreate.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Create);
            cbUsrDelete.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Delete);
            cbUsrRename.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Rename);
            cbUsrChgPass.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_ChangePassword);
            cbUsrLock.Checked = selUser.Rechte.HasPermission(RechteAccess.AllUser_Lock);
            cbGrpRead.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Read);
            cbGrpWrite.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Write);
            cbGrpCreate.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Create);
            cbGrpDelete.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Delete);
            cbGrpRename.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Rename);
            cbGrpLock.Checked = selUser.Rechte.HasPermission(RechteAccess.Groups_Lock);
            cbMnd1Read.Checked = selUser.Rechte.HasPermission(RechteAccess.CurrentMandant_Read);
            cbMnd1Write.Checked = selUser.Rechte.HasPermission(RechteAccess.CurrentMandant_Write);

            // Shows the language of the user's profile in the read-only language field.
            tbUsersprache.Text = this.selUser.Profile.Sprache.Bezeichnung;

            this.bMenüsInit = false;
            // The menu tree is built lazily when its tab is shown. Clearing bMenüsInit makes it
            // rebuild for this user.
            if (this.tcBenutzer.SelectedTab.Text == Sprachtools.Translate("Menüs"))
            {
                // Calls the tab handler directly so that an already open Menüs tab is rebuilt for
                // the new user.
                this.tcBenutzer_SelectedIndexChanged(null, null);
            }

            // Membership lists first, then the user's own group data, which the role control and
            // the effective roles read next.
            this.GruppenLaden();
            this.selUser.Read_User_Gruppen();

            // The role editor gets the same combined permission that Editiermodus uses.
            this.rollenRechte1.Editiermodus = this.IsEditiermodus & this.User.RollePermission(Rolle.System_Benutzer_Admin, RolleAccess.Insert_Update_Delete);
            this.rollenRechte1.dictRollenRechte = this.selUser.dictRollenRechteUser;
            this.rollenRechte1.MaskenLaden();

            // Rebuilds the effective roles list only if effRoRe_Changed is set.
            this.Update_EffRollenRechte_Tab();

            // Users that are not linked to a person keep their own picture in UserBild. Loading it
            // sets BildTag to 4 (stored) or 0 (none) as the start point for the next save.
            if (!this.aktBenutzertyp.HasPersonID)
            {
                // Reads the single picture row for this user. A missing row gives null.
                IList AL = DbConn.getSingleRow_Raw(
                        "SELECT blobBild FROM UserBild WHERE UserID=" + selUser.UserID);
                if (AL != null)
                {
                    pictureHolder1.ImageData = (byte[])(AL[0]);
                    selUser.BildTag = 4;
                }
                else
                {
                    pictureHolder1.ImageData = null;
                    selUser.BildTag = 0;
                }
            }

            // The built-in accounts 'boss' and 'admin' cannot change their groups, roles, user
            // type or global rights here.
            bool b = (this.selUser.Username != "boss") && (this.selUser.Username != "admin");
            // 'boss' and 'admin' get these tabs and controls disabled, whatever the current user's
            // rights are.
            this.tpGruppen.Enabled = b;
            this.tpRollenRechte.Enabled = b;
            this.cobBenutzertyp.Enabled = b;
            this.gbGlobaleRechte.Enabled = b;

            this.IsLoading = false;
        }

        protected override void Neu()
        {
            // RollePermissionEx runs first, before the rights checks below.
            User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.Inser_Update_Delete_Lock);

            // Refuses a new user while unsaved changes are pending, and also when the demo limit
            // is reached.
            if (!this.User.Rechte.HasPermission(RechteAccess.AllUser_Create) ||
                    !this.PermSet.Create ||
                    (this.IsEditiermodus && this.Datensatz.Modified) ||
                    CheckDemoConstraints())
            {
                // Any failed condition leaves the current state unchanged, and the demo check
                // shows its own message.
                return;
            }
            // Remembered until Speichern, which creates the default profile for the new user after
            // the first save.
            this.benutzerneu = true;

            var LV = this.ucSuchPanel.lvBenutzer;
            if (LV.SelectedItems != null && LV.SelectedItems.Count > 0)
            {
                // Clears the current selection through the sbyte overload, which offers to save
                // and closes the current user before the new one is created.
                LV.SelectedItems[0].Selected = false;
                // The sbyte overload runs the save offer and either loads the now unselected user
                // or clears the mask, before the new record replaces selUser.
                this.lvBenutzer_SelectedIndexChanged(null, null, 0);
            }
            this.selUser = new User();
            // Kept so a later type change can put this number back into tbUsernummer.
            this.userNummer = this.selUser.UserNummer;

            this.tbUsernummer.Text = this.selUser.UserNummer;
            var nn = DateTime.Now;
            // Creation and change dates both start at the current time, in the date pickers and on
            // the record.
            this.dtpAngelegt.SelectedValue_OBSOLETE = (ZephirDate)nn;
            this.dtpÄnderung.SelectedValue_OBSOLETE = (ZephirDate)nn;
            var d = new ZephirDate(nn);
            this.selUser.AngelegtAm = d;
            this.selUser.GeändertAm = d;

            // With both flags false, Speichern treats the fields as typed input: it compares them
            // and stores their text as the password.
            this.bPWneu = false;
            this.bPW2neu = false;

            // Anlegen des Benutzers
            this.cbUsr1Read.Checked = true;
            // New users start with read and write on their own record and read access to the
            // client.
            this.cbUsr1Write.Checked = true;
            this.cbMnd1Read.Checked = true;
            this.tcBenutzer.SelectedIndex = this.tcBenutzer.TabPages.IndexOf(this.tpAllgemein);
            this.cobBenutzertyp.Focus();

            // A placeholder row is added to the search list with the new user's ID as tag, so that
            // the selection logic can find it and Verwerfen can remove it again.
            ListViewItem item = new ListViewItem();
            // The placeholder row's Tag holds the user ID that Verwerfen and the selection handler
            // look up. Its login column starts with the record's Username.
            item.Tag = this.selUser.UserID;
            item.Text = "0";
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add(this.selUser.Username);
            this.ucSuchPanel.lvBenutzer.Items.Add(item);
            item.Focused = true;
            item.Selected = true;

            this.Editiermodus(true);
            // The record is always marked as modified, so Save is available even when no field has
            // been touched.
            this.Datensatz.SetModified(); // Wir setzen uns immer modifiziert, da beim Laden schon der Standard-Benutzer angelegt wird

            // Mode 2: only Save, Discard and Delete are offered while the new record is open.
            this.SwitchButtons(2);
        }

        /// <summary>
        /// Adds the child groups of group IDX under TN, recursing depth-first. Level is incremented
        /// and decremented around each call so that it tracks the current depth.
        /// </summary>
        private void NextLeaf(TreeNode TN, int IDX, ref int Level)
        {
            // Level caps the recursion at 32 so that a cycle in the group-in-group table cannot
            // recurse without end.
            if (this.gb1 == null || Level > 32)
            {
                // No pair table means no nesting to show.
                return;
            }

            bool t = false;
            // gb1 rows are [parent group, child group] pairs. The early return after the first
            // non-matching row that follows a match assumes that all children of one parent are
            // stored next to each other.
            for (var i = 0; i < this.gb1.GetLength(0); i++)
            {
                // Example: gb1 = [1,2],[1,3],[2,4],[5,6] and IDX = 1 adds 2 (its call then adds
                // 4), then 3, and stops at [2,4]. For IDX = 2 it skips the first two rows, adds 4,
                // and stops at [5,6].
                if (this.gb1[i, 0] != IDX)
                {
                    if (t)
                    {
                        return;
                    }
                    continue;
                }

                t = true;

                var idx = this.gb1[i, 1];
                // Locate moves the zdt_grp cursor, which is why GetString(1) then reads the
                // child's name. A child ID missing from zdt_grp is skipped together with its whole
                // subtree.
                if (this.zdt_grp.Locate("GruppenID", idx.ToString()))
                {
                    TN.Nodes.Add(this.zdt_grp.GetString(1));
                    Level++;
                    this.NextLeaf(TN.Nodes[TN.Nodes.Count - 1], this.gb1[i, 1], ref Level);
                    Level--;
                }
            }
        }

        /// <summary>
        /// Rebuilds the group tree: the user is the root, the directly assigned groups are the
        /// first level, and nested groups are expanded through gb1. This clears refreshGrpTree so
        /// the tab does not rebuild it again until the membership changes.
        /// </summary>
        private void Refresh_GrpTree()
        {
            // Cleared before the rebuild, so the tab handler does not run it again for the same
            // membership.
            this.refreshGrpTree = false;
            this.gb1 = this.selUser.gb1;

            this.treeView2.BeginUpdate();
            this.treeView2.Nodes.Clear();
            this.treeView2.Sorted = false;
            // The user's login is the single root node. Every direct group hangs below it.
            this.treeView2.Nodes.Add(this.selUser.Username);

            int idx;
            // Column 1 of the user's group reference table is the group ID. It includes rows added
            // or removed by the move buttons before saving, so the tree shows pending changes.
            ZephirDataTable zdt = this.selUser.zdtUsrGrpRef;
            zdt.First();
            while (!zdt.EOF)
            {
                if (this.zdt_grp.Locate("GruppenID", zdt.GetString(1)))
                {
                    idx = zdt.GetInt32(1);
                    int j = this.zdt_grp.GetInt32(0);

                    TreeNode N = this.treeView2.Nodes[0];
                    N.Nodes.Add(this.zdt_grp.GetString(1));
                    // Each top-level group starts its depth count at 0, so the cap of 32 applies
                    // to every branch on its own.
                    int level = 0;
                    this.NextLeaf(N.Nodes[N.Nodes.Count - 1], idx, ref level);
                }
                zdt.Next();
            }

            // A throwaway node is added before Sorted is turned on and removed afterwards.
            // Switching Sorted with this extra node present makes the existing nodes re-sort. The
            // node itself never stays in the tree.
            TreeNode t = this.treeView2.Nodes.Add("Z@Z@Z@Z@Z@Z");
            // Sorting is switched on only after the tree is filled, with the throwaway node
            // present while it happens.
            this.treeView2.Sorted = true;
            this.treeView2.Nodes.Remove(t);

            // Only the top-level node is expanded here, which shows the user's direct groups.
            foreach (TreeNode N in this.treeView2.Nodes)
            {
                N.Expand();
            }

            this.treeView2.EndUpdate();
        }

        private void ResetPassword()
        {
            // Switches to the tab with the password fields, so the user sees which input failed.
            this.tcBenutzer.SelectedIndex = this.tcBenutzer.TabPages.IndexOf(this.tpVertraulich);

            this.lbIndicator.Text = "";
            this.lbIndicator.BackColor = SystemColors.Control;
            // Both fields are emptied and the flags set to true. Focus then runs tbPW_Enter, which
            // finds the fields still protected or clears the flags, so the next save compares what
            // is typed.
            this.tbPW.Text = "";
            this.tbPW2.Text = "";
            this.bPWneu = true;
            this.bPW2neu = true;

            this.tbPW.Focus();
        }

        protected override bool Speichern()
        {
            if (!this.User.Rechte.HasPermission(RechteAccess.CurrentUser_Write) ||
                    !this.PermSet.Write)
            {
                // Returning true without saving lets callers such as UserSchließen go on as if the
                // save had succeeded.
                return true;
            }

            // Checks the role permission for reading and writing before the validation runs.
            User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.Read_Write);

            #region Validierung

            try
            {
                // A linked type with no person chosen stops the save with the picker's own
                // message.
                ValidateUCBenutzer();
            }
            catch (ApplicationException ex)
            {
                VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                return false;
            }
            // A name that changes when converted to ANSI contained characters that cannot be
            // stored. bPWneu is set to true only while the text is reassigned, so that
            // tbUser_TextChanged does not clear the password fields. The save is then rejected so
            // the user can review the replaced characters.
            string UserNeu = PublicCryptoClass.Unicode2Ansi_String(tbUser.Text);
            // Example: a login with characters outside ANSI comes back from Unicode2Ansi_String
            // with '?' in their place, so the strings differ and the save stops.
            if (tbUser.Text != UserNeu)
            {
                var b = bPWneu;
                bPWneu = false;
                tbUser.Text = UserNeu;
                bPWneu = b;
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Benutzername enthielt unzulässige Zeichen die durch '?' ersetzt wurden.\nBitte überprüfen Sie die Änderungen."), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // An empty login is refused, and the password fields are reset as well.
            if (tbUser.Text == "")
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Geben Sie bitte einen Benutzernamen ein."),
                        Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.ResetPassword();
                return false;
            }
            // bPWneu is true while the fields still show the mask, so the masked pair counts as
            // unchanged and is not compared.
            if (!bPWneu && !(tbPW.Text == tbPW2.Text))
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die eingegebenen Kennwörter stimmen nicht überein."),
                        Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.ResetPassword();
                return false;
            }
            // While the mask is still shown the text is 16 characters long, so an unchanged
            // password never triggers the empty or short warnings. Only Yes continues past the
            // empty warning.
            if (tbPW.Text == "")
            {
                if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das eingegebene Kennwort ist leer." +
                        "\nMöchten Sie das Kennwort trotzdem speichern?"),
                        Sprachtools.Translate("Achtung: Leeres Kennwort!"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    this.ResetPassword();
                    return false;
                }
            }
            else
            {
                // Example: "abcd" has 4 characters, so the warning appears. Answering Yes keeps
                // it, while "abcde" passes without a question.
                if (tbPW.Text.Length < 5 &&
                        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das eingegebene Kennwort ist zu kurz (weniger als 5 Zeichen)." +
                                "\nMöchten Sie das Kennwort trotzdem speichern?"),
                                Sprachtools.Translate("Achtung: Unsicheres Kennwort!"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    this.ResetPassword();
                    return false;
                }
            }

            #endregion Validierung

            // The address control commits its edits before they are copied into the record below.
            anschriftsFeld1.ValidateAndAcceptChanges();

            if (!this.selUser.IsNew && this.selUser.Username != this.tbUser.Text)
            {
                // Umbenennen des Users
                if (this.User.Rechte.HasPermission(RechteAccess.AllUser_Rename))
                {
                    // An existing user with a changed login is renamed through RenameUser, which
                    // gets the new name and the password field's text. A false result stops the
                    // save, and on success the field shows the name the record now holds.
                    if (!this.selUser.RenameUser(this.tbUser.Text, this.tbPW.Text))
                    {
                        return false;
                    }
                    else
                    {
                        tbUser.Text = selUser.Username;
                    }
                }
            }

            else
            {
                // New users and unchanged logins write the login into EncryptedLogin directly.
                this.selUser.EncryptedLogin = this.tbUser.Text;
            }
            this.selUser.Username = this.tbUser.Text;
            // Every master and contact field is copied from the controls, whether or not it
            // changed.
            this.selUser.UserNummer = this.tbUsernummer.Text;
            this.selUser.Vorname = this.tbVorname.Text;
            this.selUser.Nachname = this.tbNachname.Text;
            this.selUser.Funktion = this.tbFunktion.Text;
            this.selUser.BereichsID = bereichsPicker.BereichsID;
            this.selUser.VorwahlFestnetz = this.tbVorwTelefon.Text;
            this.selUser.Telefon = this.tbTelefonNr.Text;
            this.selUser.Fax = this.tbFaxNr.Text;
            this.selUser.VorwahlMobil = this.cobVorwHandy.Text;
            this.selUser.Mobil = this.tbHandyNr.Text;
            // Only the first address is kept when several are separated by ';' or a space. The
            // semicolon check comes first, so "a@x; b@y" becomes "a@x".
            if (tbEMail.Text.Contains(';'))
            {
                // The ?. chain also covers Split results, and the text is trimmed of the spaces
                // around the first address.
                tbEMail.Text = tbEMail.Text.Split(';')?.FirstOrDefault()?.Trim();
            }
            else if (tbEMail.Text.Contains(' '))
            {
                tbEMail.Text = tbEMail.Text.Split(' ')?.FirstOrDefault()?.Trim();
            }
            this.selUser.EMail = tbEMail.Text;
            this.selUser.Username = this.tbUser.Text;
            // The change date is set at every save attempt, before the record is written.
            this.selUser.GeändertAm = new ZephirDate(DateTime.Now);
            this.selUser.Benutzertyp = this.aktBenutzertyp;
            // Only user types that are linked to a person keep the picker's ID. For manual types
            // the ID is always stored as 0.
            this.selUser.PersonID = this.aktBenutzertyp.HasPersonID ? this.benutzerID : 0;

            // The address values are copied into the record's existing address object.
            this.selUser.Anschrift.Übernehmen(anschriftsFeld1.Anschrift);

            // The SMTP user name is always copied. The password only after the field was entered.
            this.selUser.SMTP_Username = tbSMTP_User.Text;
            if (!bSMTP_PWneu)
            {
                selUser.SMTP_Password = tbSMTP_Password.Text;
            }

            // Keeps the in-memory session user consistent when users edit their own record.
            if (selUser.UserID == User.Current.UserID)
            {
                // Name and e-mail of the session user are updated before the save, so the running
                // session shows the new values even if Save reports a failure.
                User.Current.Vorname = tbVorname.Text;
                User.Current.Nachname = tbNachname.Text;
                User.Current.EMail = tbEMail.Text;
            }

            try
            {
                // This is captured before bPWneu is reset below. It decides later whether the
                // connection description has to be rewritten with the new credentials.
                bool doChgPass = !bPWneu;
                // A new user always stores the field text, even when it is untouched, so that a
                // password value is always written.
                if (this.bPWneu == false || this.selUser.IsNew)
                {
                    // For one's own account, the session user's password is updated as well.
                    selUser.EncryptedPassword = tbPW.Text;
                    if (selUser.Username == this.User.Username)
                    {
                        this.User.EncryptedPassword = tbPW.Text;
                    }
                }
                // The fields are reset to the mask before Save so that the plain text does not
                // stay on screen. The same happens when the save fails.
                const string s = "****************";
                tbPW.Text = s;
                tbPW2.Text = s;
                string err = "";
                lbIndicator.Text = err;
                lbIndicator.BackColor = SystemColors.Control;
                bPWneu = true;
                bPW2neu = true;
                this.bSMTP_PWneu = true;

                #region Rolleneditor speichern
                // The role editor's dictionary is serialized into the record before Save, so role
                // changes are stored together with the user.
                selUser.blobRollenRechte = Rolle.RollenToBlob(this.rollenRechte1.dictRollenRechte);
                #endregion

                if (selUser.Save())
                {
                    // Standardprofil überprüfen/aktualisieren
                    var p = selUser.Profile;
                    // Profile problems are only reported. They do not make the user save fail, and
                    // LeaveEditmode runs in every case.
                    try
                    {
                        // The default profile is linked to the user the first time it is saved
                        // without an owner. It is named after the full name, or after the login
                        // when the full name is empty.
                        if (p.QueryEditmode())
                        {
                            // Only a profile without an owner is changed. A profile that already
                            // has an owner is just saved again.
                            if (!p.UserID.HasValue)
                            {
                                var vn = selUser.VollName;
                                p.UserID = selUser.ID;
                                p.Bezeichnung = String.IsNullOrEmpty(vn) ? selUser.Username : vn;
                                p.Standard = true;    // Laut Rechtekonzept nicht protected
                            }
                            p.Save();

                        }
                    }
                    catch (Exception ex)
                    {
                        VerweisManager.SendeNachricht(ex.Message, null, null, null, null, MessageOutput.MessageBox);
                    }
                    finally
                    {
                        p.LeaveEditmode();
                    }
                    // Menürechte des Reiters Menüs, wenn er aufgebaut wurde (sonst gibt es keine Bits)
                    if (this.bMenüsInit)
                        this.menuVerwaltung.Save(this.selUser);
                }

                // Ist der Datensatz nach dem Speichern noch modifiziert, ist das Speichern fehlgeschlagen
                if (selUser.Modified)
                {
                    // Focus goes to the login field and false is returned, so the caller keeps the
                    // record open.
                    this.tbUser.Focus();
                    return false;
                }
                else if (doChgPass)
                {
                    // Verbindungsbeschreibung updaten
                    selUser.Datenbankverbindung?.Datenbankverbindung.SetEncryptedData(selUser.EncryptedLogin,
                            selUser.EncryptedPassword);
                    // When the user changes their own password, the session's connection
                    // description is updated too.
                    if (selUser.ID == this.User.ID)
                    {
                        this.User.Datenbankverbindung.Datenbankverbindung.SetEncryptedData(this.User.EncryptedLogin,
                                this.User.EncryptedPassword);
                    }
                }

            }
            catch (ApplicationException ex)
            {
                // Only ApplicationException is caught here. Other exceptions leave the method
                // without the message.
                VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                return false;
            }
            // Save and Discard are disabled once the record is stored.
            this.tsSpeichern.Enabled = false;
            this.tsVerwerfen.Enabled = false;
            this.dtpÄnderung.Focus();

            // Global rights are rebuilt from the check boxes and replace the stored set in full.
            // 'boss' is skipped, and 'admin' always receives AllRechte in addition.
            if (this.selUser.Username != "boss" && this.User.Rechte.HasPermission(RechteAccess.AllUser_Full))
            {
                // Example: only Read and Write under Benutzer checked gives CurrentUser_Read |
                // CurrentUser_Write. Every box not checked is dropped from the stored rights.
                var ra = RechteAccess.NoPermission;
                if (this.cbUsr1Read.Checked)
                {
                    ra = ra | RechteAccess.CurrentUser_Read;
                }

                if (this.cbUsr1Write.Checked)
                {
                    ra = ra | RechteAccess.CurrentUser_Write;
                }

                if (this.cbUsr1ChgPass.Checked)
                {
                    ra = ra | RechteAccess.CurrentUser_ChangePassword;
                }

                if (this.cbUsrRead.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Read;
                }

                if (this.cbUsrWrite.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Write;
                }

                if (this.cbUsrCreate.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Create;
                }

                if (this.cbUsrDelete.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Delete;
                }

                if (this.cbUsrRename.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Rename;
                }

                if (this.cbUsrChgPass.Checked)
                {
                    ra = ra | RechteAccess.AllUser_ChangePassword;
                }

                if (this.cbUsrLock.Checked)
                {
                    ra = ra | RechteAccess.AllUser_Lock;
                }

                if (this.cbGrpRead.Checked)
                {
                    ra = ra | RechteAccess.Groups_Read;
                }

                if (this.cbGrpWrite.Checked)
                {
                    ra = ra | RechteAccess.Groups_Write;
                }

                if (this.cbGrpCreate.Checked)
                {
                    ra = ra | RechteAccess.Groups_Create;
                }

                if (this.cbGrpDelete.Checked)
                {
                    ra = ra | RechteAccess.Groups_Delete;
                }

                if (this.cbGrpRename.Checked)
                {
                    ra = ra | RechteAccess.Groups_Rename;
                }

                if (this.cbGrpLock.Checked)
                {
                    ra = ra | RechteAccess.Groups_Lock;
                }

                if (this.cbMnd1Read.Checked)
                {
                    ra = ra | RechteAccess.CurrentMandant_Read;
                }

                if (this.cbMnd1Write.Checked)
                {
                    ra = ra | RechteAccess.CurrentMandant_Write;
                }

                if (this.selUser.Username == "admin")
                {
                    ra = ra | RechteAccess.AllRechte;
                }
                // The whole set is written at once and replaces the previous rights.
                this.selUser.Rechte.SavePermission(ra);
            }

            this.zdt_grp.First();
            while (!zdt_grp.EOF)
            {
                // Group flag protocol: 0 = not a member, 1 = member, 2 = added since load (insert
                // into zdt_member), -1 = removed since load (delete from zdt_member). After this
                // loop every row is back at 0 or 1, so a second save does not repeat the inserts
                // or deletes.
                int fl = zdt_grp.GetInt32(iFlag);
                // Flags 0 and 1 need no action. A row with -1 whose membership row is no longer
                // found keeps its -1.
                switch (fl)
                {
                    case -1:
                        // User nur in zdt_member löschen, falls vorhanden
                        if (zdt_member.Locate("GruppenID", zdt_grp.GetString(0)))
                        {
                            // The located membership row is removed and the group counts as not a
                            // member again.
                            zdt_member.DeleteRow();
                            zdt_grp[iFlag] = 0;
                        }
                        break;
                    case 2:
                        // User in zdt_member eintragen
                        zdt_member.AddRow();
                        // Column 0 is the user ID and column 1 the group ID, taken as a string
                        // from zdt_grp column 0.
                        zdt_member[0] = selUser.UserID;
                        zdt_member[1] = zdt_grp.GetString(0);
                        zdt_grp[iFlag] = 1;
                        break;
                }
                zdt_grp.Next();
            }
            // Inserts and deletes reach the database only here, in one Update call after the loop.
            zdt_member.Update();

            // BildTag comes from the picture handler. 1 inserts a new row, 2 updates the existing
            // one and 3 deletes it; afterwards it is 4 for stored or 0 for none. Example: no
            // picture (0), add one (1, insert, then 4), replace it (2, update, then 4).
            switch (this.selUser.BildTag)
            {
                case 1:
                    DbConn.InsertValues("userbild", new Parameter("UserID", this.selUser.UserID),
                            new Parameter("blobBild", this.pictureHolder1.ImageData, OdbcType.Image));
                    this.selUser.BildTag = 4;
                    break;
                case 2:
                    DbConn.UpdateValues("userbild", "UserID=" + this.selUser.UserID.ToString(),
                            new Parameter("blobBild", this.pictureHolder1.ImageData, OdbcType.Image));
                    this.selUser.BildTag = 4;

                    break;
                case 3:
                    DbConn.nonquery("DELETE FROM userbild WHERE UserID=" + this.selUser.UserID.ToString());
                    this.selUser.BildTag = 0;
                    break;
            }

            // Refreshes the effective roles after the groups are written, if effRoRe_Changed is
            // set.
            this.Update_EffRollenRechte_Tab();

            this.ucSuchPanel.SuchfeldFokussieren();

            // Selects the saved user again in the search list by matching the login column, which
            // is sub-item 3.
            foreach (ListViewItem item in this.ucSuchPanel.UserListView.Items)
            {
                if (item.SubItems[3].Text == this.tbUser.Text)
                {
                    this.ucSuchPanel.UserListView.FindByTag(item.Tag).Selected = true;
                }
            }

            // Standardprofil prüfen
            if (selUser.ID != 0 && benutzerneu)
            {
                // For a new user a copy of the profile becomes the default profile, named after
                // the login and owned by the new ID.
                var p = this.selUser.Profile.Kopiere();
                p.QueryEditmode();
                p.Bezeichnung = this.selUser.Username;
                p.Standard = true;    // Laut Rechtekonzept nicht protected
                p.UserID = selUser.ID;
                p.Save();
                p.LeaveEditmode();
                // Cleared so later saves of the same user do not create more profile copies.
                benutzerneu = false;
            }

            if (selUser.ID == User.Current.ID)
            {
                // Reloads the session user when one's own record was saved.
                User.Current.Refresh();
            }
            return true;
        }

        private void SwitchButtons(int I)
        {
            Rechte rechte = this.User.Rechte;
            // Modes: 0 no user, 1 user shown read-only, 2 new user being created, 3 existing user
            // being edited. Each enabled button also depends on its matching right.
            switch (I)
            {
                case 0:
                    this.tsNeu.Enabled = rechte.HasPermission(RechteAccess.AllUser_Create);
                    this.tsBearbeiten.Enabled = false;
                    this.tsKopieren.Enabled = false;
                    this.tsSpeichern.Enabled = false;
                    this.tsVerwerfen.Enabled = false;
                    this.tsLöschen.Enabled = false;
                    this.tsDrucken.Enabled = false;
                    this.IsEditiermodus = false;
                    break;
                case 1:
                    this.tsNeu.Enabled = rechte.HasPermission(RechteAccess.AllUser_Create);
                    this.tsBearbeiten.Enabled = rechte.HasPermission(RechteAccess.CurrentUser_Write);
                    this.tsKopieren.Enabled = rechte.HasPermission(RechteAccess.AllUser_Create);
                    this.tsSpeichern.Enabled = false;
                    this.tsVerwerfen.Enabled = false;
                    this.tsLöschen.Enabled = rechte.HasPermission(RechteAccess.AllUser_Delete);
                    this.tsDrucken.Enabled = rechte.HasPermission(RechteAccess.CurrentUser_Read);
                    this.IsEditiermodus = false;
                    break;
                case 2:
                    this.tsNeu.Enabled = false;
                    this.tsBearbeiten.Enabled = false;
                    this.tsKopieren.Enabled = false;
                    this.tsSpeichern.Enabled = rechte.HasPermission(RechteAccess.AllUser_Write);
                    this.tsVerwerfen.Enabled = rechte.HasPermission(RechteAccess.AllUser_Delete);
                    this.tsLöschen.Enabled = rechte.HasPermission(RechteAccess.AllUser_Delete);
                    this.tsDrucken.Enabled = false;
                    // In mode 2 edit mode is granted only with the create right.
                    this.IsEditiermodus = this.User.Rechte.HasPermission(RechteAccess.AllUser_Create);
                    break;
                case 3:
                    this.tsNeu.Enabled = rechte.HasPermission(RechteAccess.AllUser_Create);
                    this.tsBearbeiten.Enabled = false;
                    this.tsKopieren.Enabled = rechte.HasPermission(RechteAccess.AllUser_Create);
                    this.tsSpeichern.Enabled = false;
                    this.tsVerwerfen.Enabled = false;
                    this.tsLöschen.Enabled = rechte.HasPermission(RechteAccess.AllUser_Delete);
                    this.tsDrucken.Enabled = rechte.HasPermission(RechteAccess.CurrentUser_Read);
                    this.IsEditiermodus = rechte.HasPermission(RechteAccess.CurrentUser_Write);
                    break;
            }
            // Runs once after the mode is applied, so the toolbar shows the final states.
            this.PrepareButtons();
        }

        private void Update_EffRollenRechte_Tab()
        {
            // The list is rebuilt only when marked as changed. The flag is cleared in every case.
            if (this.effRoRe_Changed == true)
            {
                this.zlvEffRollenRechte.BeginUpdate();
                this.zlvEffRollenRechte.Items.Clear();

                // Re-reads the user's groups first, so the effective roles reflect the current
                // membership.
                this.selUser.Read_User_Gruppen();
                foreach (Rolle Role in this.selUser.dictRollenRechteEff.Keys)
                {
                    // Roles whose Value is 0 are left out of the list.
                    if (Role.Value != 0)
                    {
                        ListViewItem LVI = new ListViewItem();
                        LVI.Text = Role.Name;
                        LVI.SubItems.Add(RolleHelper.Format(this.selUser.dictRollenRechteEff[Role]));
                        this.zlvEffRollenRechte.Items.Add(LVI);
                    }
                }
                // The rows are sorted by role name (column 0).
                this.zlvEffRollenRechte.SortBy(0, true);
                this.zlvEffRollenRechte.EndUpdate();
            }
            this.effRoRe_Changed = false;
        }

        protected override void UpdateButtons()
        {
            if (this.IsEditiermodus)
            {
                // In edit mode, Save and Discard follow the record's Modified state.
                this.tsSpeichern.Enabled = Datensatz.Modified;
                this.tsVerwerfen.Enabled = Datensatz.Modified;
            }

            else
            {
                // Outside edit mode the buttons are reset to mode 1 when a row is selected, or
                // mode 0 when none is.
                SwitchButtons(ucSuchPanel.UserListView.SelectedItems.Count != 0 ? 1 : 0);
            }
            this.PrepareButtons();
        }

        private void UserLaden(int UserID)
        {
            // The type and person ID are copied from the loaded record before MaskenLaden, which
            // reads both.
            this.selUser = new User(UserID, true);
            aktBenutzertyp = selUser.Benutzertyp;
            benutzerID = selUser.PersonID;
            // Each loaded user gets its own menu manager, so the menu tree never shows another
            // user's bits.
            this.menuVerwaltung = new MenuVerwaltung(this.selUser);
            this.MaskenLaden();
        }

        /// <summary>
        /// Offers to save unsaved changes. It returns false only when saving was chosen and failed.
        /// The user reference is cleared in every case.
        /// </summary>
        private bool UserSchließen()
        {
            // The question comes only when a user is loaded and the record has unsaved changes.
            if (selUser != null && this.Datensatz.Modified &&
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie die vorgenommenen Änderungen speichern?"),
                    Sprachtools.S_Speichern, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (!this.Speichern())
                {
                    // Even after a failed save the reference is cleared. The false return tells
                    // the caller not to load the next user.
                    this.selUser = null;
                    return false;
                }
            }
            this.selUser = null;
            return true;
        }

        /// <summary>
        /// Throws when a linked user type has no person selected. Speichern turns the exception
        /// into a message and aborts.
        /// </summary>
        private bool ValidateUCBenutzer()
        {
            if (this.aktBenutzertyp == Benutzertyp.Mitarbeiter)
            {
                if (((IPersonalPicker)this.ucBenutzer).PersID == 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Es wurde kein Personal ausgewählt!"));
                }
            }
            else if (this.aktBenutzertyp == Benutzertyp.Lieferant)
            {
                if (((ILieferantenPicker)this.ucBenutzer).LieferantID == -1)
                {
                    throw new ApplicationException(Sprachtools.Translate("Es wurde kein Lieferant ausgewählt!"));
                }
            }
            else if (this.aktBenutzertyp == Benutzertyp.Leiharbeiter && ((ILeiharbeiterPicker)this.ucBenutzer).LeihArbID == 0)
            {
                throw new ApplicationException(Sprachtools.Translate("Es wurde kein Fremdpersonal ausgewählt!"));
            }
            // Manual types and linked types with a chosen person pass.
            return true;
        }

        protected override void Verwerfen()
        {
            // Returns without a message when the checked rights are missing.
            if (!this.User.Rechte.HasPermission(RechteAccess.CurrentUser_Read) || !this.PermSet.Write)
            {
                return;
            }

            if (this.selUser != null)
            {
                // Edit mode is left before the discard, so the fields are read-only again first.
                this.Editiermodus(false);
                this.Datensatz.Discard();
                // An unsaved new user is deleted outright and its placeholder row is removed from
                // the list.
                if (this.selUser.IsNew)
                {
                    // An unsaved new record is deleted, and the row that Neu added is found by its
                    // Tag and removed.
                    this.selUser.Delete();
                    benutzerID = 0;
                    this.ucSuchPanel.UserListView.DeleteItemByTag(this.selUser.UserID, true);
                }
                else
                {
                    // An existing record is re-read and shown, dropping all unsaved edits.
                    this.selUser.Refresh();
                    this.MaskenLaden();
                }
            }
        }

        private void buAlleGruppen_Click(object sender, EventArgs e)
        {
            // Does nothing while the lists are protected or when no groups are available.
            if (!this.zephirListView2.Protected && this.zephirListView2.Items.Count > 0)
            {
                this.zephirListView1.BeginUpdate();
                this.zephirListView2.BeginUpdate();
                this.zephirListView1.MultiSelect = false;

                foreach (ListViewItem lvi in this.zephirListView2.Items)
                {
                    // The same ListViewItem object is moved, so its Tag and data row stay
                    // attached.
                    this.zephirListView2.DeleteItem(lvi, true);
                    this.zephirListView1.Items.Add(lvi);

                    var flag = ((ZephirDataRow)lvi.Tag).GetInt32(this.iFlag);
                    if (flag == 0)
                    {
                        flag = -2;
                    }
                    var DR = (ZephirDataRow)lvi.Tag;
                    // Negating the flag toggles membership: 1 becomes -1 (pending removal) and -1
                    // becomes 1 (removal undone). 0 is first mapped to -2, so it turns into 2
                    // (pending insert).
                    DR[this.iFlag] = flag * (-1);
                    // A reference row is added for each moved group, so the group tree shows the
                    // new membership before saving.
                    this.selUser.zdtUsrGrpRef.AddRow();
                    this.selUser.zdtUsrGrpRef[0] = this.selUser.UserID;
                    this.selUser.zdtUsrGrpRef[1] = DR.GetInt32(0);
                }
                if (this.zephirListView1.SelectedItems.Count > 0)
                {
                    this.zephirListView1.SelectedItems[0].Selected = false;
                }
                this.zephirListView1.MultiSelect = true;
                this.zephirListView1.EndUpdate();
                this.zephirListView2.EndUpdate();
                // The moves count as a change and set both refresh flags, so the tree and
                // effective roles are rebuilt.
                this.Datensatz.SetModified();
                this.UpdateButtons();

                this.refreshGrpTree = true;
                this.effRoRe_Changed = true;
            }
        }

        private void buKeineGruppen_Click(object sender, EventArgs e)
        {
            // The mirror of buAlleGruppen_Click: every member group goes back to the available
            // list.
            if (!this.zephirListView1.Protected && this.zephirListView1.Items.Count > 0)
            {
                this.zephirListView1.BeginUpdate();
                this.zephirListView2.BeginUpdate();
                this.zephirListView2.MultiSelect = false;

                foreach (ListViewItem lvi in this.zephirListView1.Items)
                {
                    this.zephirListView1.DeleteItem(lvi, true);
                    this.zephirListView2.Items.Add(lvi);

                    ZephirDataRow DR = (ZephirDataRow)lvi.Tag;
                    int flag = DR.GetInt32(this.iFlag);
                    // Negating here mirrors the add path: 1 becomes -1 (pending delete) and 2
                    // becomes -2. A group added and removed again before saving therefore matches
                    // neither case in the save loop and is left alone.
                    DR[this.iFlag] = flag * (-1);

                    // The group's reference row is removed, so the tree drops it before saving.
                    bool b = this.selUser.zdtUsrGrpRef.Locate("GruppenID", DR.GetString(0));
                    if (b) selUser.zdtUsrGrpRef.DeleteRow();
                }
                if (this.zephirListView2.SelectedItems.Count > 0)
                {
                    this.zephirListView2.SelectedItems[0].Selected = false;
                }
                this.zephirListView2.MultiSelect = true;
                this.zephirListView1.EndUpdate();
                this.zephirListView2.EndUpdate();
                this.Datensatz.SetModified();
                this.UpdateButtons();

                this.refreshGrpTree = true;
                this.effRoRe_Changed = true;
            }
        }

        private void buMinusGruppen_Click(object sender, EventArgs e)
        {
            // Moves only the selected member groups. It is wired to the minus button and to a
            // double-click in the member list.
            if (!this.zephirListView1.Protected && this.zephirListView1.SelectedItems.Count > 0)
            {
                foreach (ListViewItem lvi in this.zephirListView1.SelectedItems)
                {
                    this.zephirListView1.DeleteItem(lvi, true);
                    this.zephirListView2.Items.Add(lvi);

                    ZephirDataRow DR = (ZephirDataRow)lvi.Tag;
                    int flag = DR.GetInt32(this.iFlag);
                    // Same negation as buKeineGruppen_Click: 1 becomes -1 and 2 becomes -2.
                    DR[this.iFlag] = flag * (-1);

                    bool b = this.selUser.zdtUsrGrpRef.Locate("GruppenID", DR.GetString(0));
                    if (b) selUser.zdtUsrGrpRef.DeleteRow();
                }
                if (this.zephirListView1.SelectedItems.Count > 0)
                {
                    this.zephirListView1.SelectedItems[0].Selected = false;
                }
                this.Datensatz.SetModified();
                this.UpdateButtons();
                this.refreshGrpTree = true;
                this.effRoRe_Changed = true;
            }
        }

        private void buPlusGruppen_Click(object sender, EventArgs e)
        {
            // Moves only the selected available groups. It is wired to the plus button and to a
            // double-click in the available list.
            if (!this.zephirListView2.Protected && this.zephirListView2.SelectedItems.Count > 0)
            {
                foreach (ListViewItem lvi in this.zephirListView2.SelectedItems)
                {
                    this.zephirListView2.DeleteItem(lvi, true);
                    this.zephirListView1.Items.Add(lvi);

                    var flag = ((ZephirDataRow)lvi.Tag).GetInt32(this.iFlag);
                    if (flag == 0)
                    {
                        flag = -2;
                    }
                    var DR = (ZephirDataRow)lvi.Tag;
                    // Same mapping as buAlleGruppen_Click: 0 becomes 2, -1 becomes 1, and -2
                    // becomes 2 again.
                    DR[this.iFlag] = flag * (-1);
                    this.selUser.zdtUsrGrpRef.AddRow();
                    this.selUser.zdtUsrGrpRef[0] = this.selUser.UserID;
                    this.selUser.zdtUsrGrpRef[1] = DR.GetInt32(0);
                }
                if (this.zephirListView2.SelectedItems.Count > 0)
                {
                    this.zephirListView2.SelectedItems[0].Selected = false;
                }

                this.Datensatz.SetModified();
                this.UpdateButtons();
                this.refreshGrpTree = true;
                this.effRoRe_Changed = true;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The Tag holds the next action. Example: Tag true sets every node, then the caption
            // reads "Alles deaktivieren" and the Tag becomes false for the next click.
            bool ba = (bool)this.button1.Tag;
            this.menuVerwaltung.SetTree(this.treeView1, ba);
            this.button1.Text = ba ? Sprachtools.Translate("Alles deaktivieren") : Sprachtools.Translate("Alles aktivieren");
            this.button1.Tag = !ba;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Rebuilds the session user's menu list from the parent form's main menu items.
            this.User.MenuVerwaltung.BuildMenuList(this.ParentForm.Menu.MenuItems, true);
        }

        /// <summary>
        /// 'admin' and 'boss' can never be locked. The box is unchecked before the flag is copied.
        /// </summary>
        private void cbGesperrt_Click(object sender, EventArgs e)
        {
            if (this.selUser.Username == "admin" || this.selUser.Username == "boss")
            {
                this.cbGesperrt.Checked = false;
            }
            // The lock state on the record follows the box at once, not only at save time.
            this.selUser.Gesperrt = this.cbGesperrt.Checked;
        }

        /// <summary>
        /// Rights imply each other: delete implies create, rename and lock. Any of these implies
        /// write, and write implies read.
        /// </summary>
        private void cbGrp_Click(object sender, EventArgs e)
        {
            if (this.cbGrpDelete.Checked)
            {
                this.cbGrpCreate.Checked = true;
                this.cbGrpRename.Checked = true;
                this.cbGrpLock.Checked = true;
            }
            // Because the chain runs on every click, a box that another checked box implies cannot
            // be unchecked. Example: clicking Delete alone leaves all six group boxes checked.
            if (this.cbGrpCreate.Checked | this.cbGrpRename.Checked | this.cbGrpLock.Checked)
            {
                this.cbGrpWrite.Checked = true;
            }
            if (this.cbGrpWrite.Checked)
            {
                this.cbGrpRead.Checked = true;
            }
        }

        private void cbMnd_Click(object sender, EventArgs e)
        {
            // Read cannot be unchecked while Write is checked, because it is set again on every
            // click.
            if (this.cbMnd1Write.Checked)
            {
                this.cbMnd1Read.Checked = true;
            }
        }

        /// <summary>
        /// The same chain for user rights: delete leads to create, rename and lock. Create or
        /// rename leads to both password rights. Password change or lock leads to write, write
        /// leads to read and to own write, and read leads to own read.
        /// </summary>
        private void cbUsr_Click(object sender, EventArgs e)
        {
            // Example: clicking Create checks both password boxes, then Write through the password
            // right, then Read and own Write, and finally own Read.
            if (this.cbUsrDelete.Checked)
            {
                this.cbUsrCreate.Checked = true;
                this.cbUsrRename.Checked = true;
                this.cbUsrLock.Checked = true;
            }
            if (this.cbUsrCreate.Checked | this.cbUsrRename.Checked)
            {
                this.cbUsrChgPass.Checked = true;
                this.cbUsr1ChgPass.Checked = true;
            }
            if (this.cbUsrChgPass.Checked | this.cbUsrLock.Checked)
            {
                this.cbUsrWrite.Checked = true;
            }
            if (this.cbUsrWrite.Checked)
            {
                this.cbUsrRead.Checked = true;
                this.cbUsr1Write.Checked = true;
            }
            if (this.cbUsrRead.Checked)
            {
                this.cbUsr1Read.Checked = true;
            }
            if (this.cbUsr1Write.Checked)
            {
                this.cbUsr1Read.Checked = true;
            }
            if (this.cbUsr1ChgPass.Checked)
            {
                this.cbUsr1ChgPass.Checked = true;
            }
        }

        private void cobBenutzertyp_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // ucBenutzer auswechseln
                if (this.gbBenutzer.Controls.GetChildIndex(this.ucBenutzerDummy, false) == -1)
                {
                    // The placeholder must be in the group box again, because SwapControls uses it
                    // to position the new picker.
                    this.gbBenutzer.Controls.Add(this.ucBenutzerDummy);
                }
                if (this.gbBenutzer.Controls.GetChildIndex(this.ucBenutzer, false) != -1)
                {
                    // The previous picker is taken out, so only one picker is ever shown.
                    this.gbBenutzer.Controls.Remove(this.ucBenutzer);
                }
                this.laBenutzer.Visible = true;
                // The mask is cleared only when switching between two types that are both
                // unlinked.
                if (!this.aktBenutzertyp.HasPersonID)
                {
                    // Cleared only between two unlinked types. A change to or from a linked type
                    // keeps the fields until the picker or MaskenLaden fills them.
                    Benutzertyp bt = this.cobBenutzertyp.SelectedItem as Benutzertyp;
                    if (bt != null && !bt.HasPersonID)
                    {
                        this.LeereMaskeLaden(this.gbStammdaten);
                        this.LeereMaskeLaden(this.gbKontaktdaten);
                    }
                }
                // The as-cast gives null when the selected item is not a Benutzertyp. The finally
                // block checks for null before using it.
                this.aktBenutzertyp = this.cobBenutzertyp.SelectedItem as Benutzertyp;
                if (this.aktBenutzertyp == Benutzertyp.Mitarbeiter)
                {
                    // Each linked type loads its picker by type name from another module. A
                    // missing picker becomes an exception reported in the catch.
                    this.ucBenutzer = (BasePicker)ObjectSupport.ObjectLoader(Dlls.Forms_Mgmt_Personal, "PersonalModul.MitarbeiterPicker");
                    if (this.ucBenutzer == null)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der Personalpicker konnte nicht geladen werden."));
                    }
                    ObjectSupport.SwapControls(this.ucBenutzerDummy, this.ucBenutzer);
                    this.ucBenutzer.BringToFront();
                }
                else if (this.aktBenutzertyp == Benutzertyp.Leiharbeiter)
                {
                    this.ucBenutzer = (BasePicker)ObjectSupport.ObjectLoader(Dlls.Forms_Mgmt_Personal, "PersonalModul.Leiharbeiter.LeiharbeiterPicker");
                    if (this.ucBenutzer == null)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der Fremdpersonalpicker konnte nicht geladen werden."));
                    }
                    ObjectSupport.SwapControls(this.ucBenutzerDummy, this.ucBenutzer);
                    this.ucBenutzer.BringToFront();
                }
                else if (this.aktBenutzertyp == Benutzertyp.Lieferant)
                {
                    this.ucBenutzer = (BasePicker)ObjectSupport.ObjectLoader(Dlls.Forms_Wawi, "WaWi.Geschäftspartner.LieferantenPicker");
                    if (this.ucBenutzer == null)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der Lieferantenpicker konnte nicht geladen werden."));
                    }
                    ObjectSupport.SwapControls(this.ucBenutzerDummy, this.ucBenutzer);
                    this.ucBenutzer.BringToFront();

                }
                else
                {
                    // Unlinked types hide any previous picker and its caption.
                    if (this.ucBenutzer != null)
                    {
                        this.ucBenutzer.Visible = false;
                    }
                    this.laBenutzer.Visible = false;
                }
                // Puts back the number that may have been cleared with the master data group.
                this.tbUsernummer.Text = this.userNummer;
            }
            catch (Exception ex)
            {
                // Errors are shown and not rethrown, so the form stays usable with the previous or
                // no picker.
                VerweisManager.SendeAusnahme(ex, null, Sprachtools.S_Achtung, null, null, null, false, MessageOutput.MessageBox);
            }
            finally
            {
                // The handler is attached in finally so that it is set up even when loading a
                // picker fails.
                if (this.ucBenutzer != null)
                {
                    // Subscribes the picker's selection event, which copies the chosen person into
                    // the mask.
                    this.ucBenutzer.AuswahlGeändert += this.ucBenutzer_AuswahlGeändert;
                }

                if (this.aktBenutzertyp != null)
                {
                    this.laBenutzer.Text = this.aktBenutzertyp.Bezeichnung;
                }
                // Reapplies the edit rules, because the locked groups depend on the new type.
                this.Editiermodus(this.IsEditiermodus);
                // The linked person ID is reset whenever the type changes. It is set again only
                // once the picker reports a selection.
                this.benutzerID = 0;
            }
        }

        public void lvBenutzer_ItemActivate(object sender, EventArgs e)
        {
            this.Bearbeiten();
        }

        public void lvBenutzer_SelectedIndexChanged(object sender, EventArgs e)
        {
            var LV = this.ucSuchPanel.lvBenutzer;

            // Leaving edit mode asks whether to save first. The switch is aborted when the user
            // cancels.
            if (this.IsEditiermodus)
            {
                // In edit mode an unfocused change is ignored, and a cancelled save question keeps
                // the current user.
                if (LV.FocusedItem == null) return;
                if(!Speicherabfrage()) return;
            }

            if (LV.SelectedIndices.Count > 1)
            {
                // Several selected rows are left to SelectedUserIds. No user is loaded.
                return;
            }

            if (LV.SelectedItems != null && LV.SelectedItems.Count > 0)
            {
                if (this.IsEditiermodus)
                {
                    // Selecting the row of the user already being edited leaves edit mode as it
                    // is.
                    if (LV.SelectedItems[0].SubItems[3].Text == this.tbUser.Text)
                    {
                        // The current edit is kept without reloading the record.
                        return;
                    }
                    this.Editiermodus(false);
                    // Edit mode is left on the form and on the session user before another user is
                    // loaded.
                    this.User.LeaveEditmode();
                }
                this.SwitchButtons(1);
                // Both tabs must be rebuilt for the user about to be shown.
                this.effRoRe_Changed = true;
                this.refreshGrpTree = true;
                if (this.ucSuchPanel.UserListView.SelectedItems != null && this.ucSuchPanel.UserListView.SelectedItems.Count > 0)
                {
                    if (selUser != null && selUser.IsNew)
                    {
                        // A new unsaved record stays in memory and its mask is refilled from it,
                        // rather than loading it by ID.
                        this.aktBenutzertyp = this.selUser.Benutzertyp;
                        this.benutzerID = this.selUser.PersonID;
                        this.MaskenLaden();
                    }
                    else
                    {
                        // Any other row is loaded from the database by the int ID in its Tag.
                        this.UserLaden((int)this.ucSuchPanel.UserListView.SelectedItems[0].Tag);
                    }
                }
                if (selUser != null)
                {
                    // The number is kept for the type combo's change handler.
                    this.userNummer = this.selUser.UserNummer;
                }
            }
            else
            {
                if (this.IsEditiermodus)
                {
                    this.Editiermodus(false);
                    this.User.LeaveEditmode();
                }
                if (LV.FocusedItem != null) // wenn der letzte Datensatz geloescht wird
                {
                    // The last row was removed, so the toolbar drops to mode 0 and the mask is
                    // cleared.
                    this.SwitchButtons(0);
                    this.KeinUserAusgewählt();
                }
            }
        }


        /// <summary>
        /// An overload that takes an sbyte, used when the selection changes from code. It loads the
        /// selected user or clears the mask, after offering to save.
        /// </summary>
        public void lvBenutzer_SelectedIndexChanged(object sender, EventArgs e, sbyte sb)
        {


            if (this.selUser != null)
            {
                // A new record is simply reloaded into the mask, and the method stops.
                if (this.selUser.IsNew)
                {
                    this.aktBenutzertyp = this.selUser.Benutzertyp;
                    this.benutzerID = this.selUser.PersonID;
                    this.MaskenLaden();
                    return;
                }
                if (this.IsEditiermodus)
                {
                    // The answer is not checked here. Edit mode is left in any case.
                    this.Speicherabfrage();
                    this.Editiermodus(false);
                }
            }
            if (this.ucSuchPanel.UserListView.SelectedItems.Count > 0)
            {
                this.SwitchButtons(1);
            }
            else
            {
                this.SwitchButtons(0);
            }
            // UserSchließen may offer to save again. Only when it succeeds is the next user loaded
            // or the mask cleared.
            if (this.UserSchließen())
            {
                this.effRoRe_Changed = true;
                this.refreshGrpTree = true;
                if (this.ucSuchPanel.UserListView.SelectedItems != null && this.ucSuchPanel.UserListView.SelectedItems.Count > 0)
                {
                    this.UserLaden((int)this.ucSuchPanel.UserListView.SelectedItems[0].Tag);
                }
                else
                {
                    this.KeinUserAusgewählt();
                }
            }
        }

        private void pictureHolder1_ContentChanged(object sender, EventArgs e)
        {
            // Any change to the picture marks the record as modified and updates the buttons.
            this.selUser.SetModified();
            UpdateButtons();

            if (this.pictureHolder1.ImageData == null)
            {
                // Removing the picture marks it for deletion (3), even if no row exists yet.
                this.selUser.BildTag = 3;
            }
            else {
                // Example: with no stored picture (0) a new image means insert (1). After a load
                // (4) or a removal (3) it means update (2). 1 and 2 are kept as they are.
                if (this.selUser.BildTag == 0)
                {
                    this.selUser.BildTag = 1;
                }
                else if (this.selUser.BildTag >= 3)
                {
                    this.selUser.BildTag = 2;
                }
            }
        }

        private void rollenRechte1_RoleChanged(object sender, EventArgs e)
        {
            // Role changes are written into the blob at once, and the effective list is marked for
            // rebuild.
            this.effRoRe_Changed = true;

            this.selUser.blobRollenRechte = Rolle.RollenToBlob(this.rollenRechte1.dictRollenRechte);
            this.selUser.SetModified();
            this.UpdateButtons();
        }

        /// <summary>
        /// The first focus on either password field replaces the mask with an empty field. The
        /// flags record that real input is now expected.
        /// </summary>
        private void tbPW_Enter(object sender, EventArgs e)
        {
            // Wired to both password fields. Entering either one clears both masks together.
            if (!this.tbPW.Protected)
            {
                if (this.bPWneu)
                {
                    this.bPWneu = false;
                    this.tbPW.Text = "";
                }
                if (this.bPW2neu)
                {
                    this.bPW2neu = false;
                    this.tbPW2.Text = "";
                }
                // Entering the field alone marks the record as modified, even if nothing is typed.
                this.Datensatz.SetModified();
            }
        }

        private void tbPW_TextChanged(object sender, EventArgs e) // kw Stärke
        {
            // Wired to both fields, but the score always comes from tbPW.
            var kw = this.tbPW.Text;
            var s = "";
            var i = 0;

            Color c = SystemColors.Control;
            // An empty string scores -1 so that the last branch clears the indicator instead of
            // showing "schwach".
            if (String.IsNullOrEmpty(kw))
                --i;
            // Each class present adds 1, and the length steps at 6 and 12 add 1 each, so the score
            // ranges from -1 to 6.
            if (kw.Any(o => Char.IsDigit(o)))
                ++i;
            if (kw.Any(o => Char.IsUpper(o)))
                ++i;
            if (kw.Any(o => Char.IsLower(o)))
                ++i;
            if (kw.Any(o => !Char.IsLetterOrDigit(o)))
                ++i;
            if (kw.Length >= 6) ++i;
            if (kw.Length >= 12) ++i;

            // Score example: "Abc123!xyzQW" has a digit, upper case, lower case, a symbol and
            // length >= 6 and >= 12, so i = 6 and it shows "stark". "abc" has only lower case, so
            // i = 1 and it shows "schwach". An empty string gives -1, which falls through to "-".
            if (i <= 6)
            { s = "stark"; c = Color.LightGreen; }
            // The thresholds are applied top down, so the lowest matching one wins: 5–6 stark, 3–4
            // mittel, 0–2 schwach.
            if (i <= 4)
            { s = "mittel"; c = Color.Yellow; }
            if (i <= 2)
            { s = "schwach"; c = Color.FromArgb(255, 255, 123, 123); }
            if (i < 0)
            { s = "-"; c = SystemColors.Control; }

            lbIndicator.Text = s;
            lbIndicator.BackColor = c;
            // The mismatch label is checked on every keystroke in either field.
            if (tbPW.Text != tbPW2.Text)
            {
                lbValid.Visible = true;
            }
            else
            {
                lbValid.Visible = false;
            }
        }

        private void tbSMTP_Password_Enter(object sender, EventArgs e)
        {
            // Entering clears the mask once, and the flag then lets Speichern copy the typed SMTP
            // password.
            if (!this.tbSMTP_Password.Protected)
            {
                if (this.bSMTP_PWneu)
                {
                    this.bSMTP_PWneu = false;
                    this.tbSMTP_Password.Text = "";
                }
                this.Datensatz.SetModified();
                this.UpdateButtons();
            }
        }

        /// <summary>
        /// While both fields still show the mask, a changed login clears them, so the old mask is
        /// not kept for the new name.
        /// </summary>
        private void tbUser_TextChanged(object sender, EventArgs e)
        {
            // Only while both fields still show the mask; once a password is typed, renaming keeps
            // it.
            if (this.bPWneu && this.bPW2neu)
            {
                this.tbPW.Text = "";
                this.tbPW2.Text = "";
            }
        }

        /// <summary>
        /// Plain numeric user numbers are enforced unless the number range allows alphanumeric
        /// values.
        /// </summary>
        private void tbUsernummer_Validating(object sender, CancelEventArgs e)
        {
            // Verhindern, dass bei manueller Nummernvergabe alphanummerische Nummern eingegeben werden können
            var LNA = new LaufnummerAlpha(NummerTyp.User, this.User.table, "aUsernummer", null, true);
            // Checked only for an editable field when the number range does not allow alphanumeric
            // values.
            if (!this.tbUsernummer.Protected && !LNA.IsAlpha)
            {
                try
                {
                    // Example: "A12" or an empty field throws FormatException, so validation is
                    // cancelled and focus stays in the field, while "42" passes.
                    Int32.Parse(this.tbUsernummer.Text);
                }
                catch (FormatException)
                {
                    VerweisManager.SendeNachricht(Sprachtools.Translate("Alphanumerische Eingaben der Benutzernummern sind nicht möglich.\n" +
                            "Ändern Sie dafür die Einstellung in Nummernkreise."), null, null, null, null, MessageOutput.MessageBox);
                    e.Cancel = true;
                }
            }
        }

        private void tcBenutzer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Aktualisieren der effektiven Rollen, des Gruppenbaums und der Menüs
            if (this.tcBenutzer.SelectedTab.Tag != null && this.selUser != null)
            {
                // The tab Tags "Eff_RoRe", "GrpTree" and "Menüs" are set in the designer, and tabs
                // without a Tag skip this block.
                switch (this.tcBenutzer.SelectedTab.Tag.ToString())
                {
                    case "Eff_RoRe":
                        // The effective list is only rebuilt when the user's effective dictionary
                        // exists.
                        if (this.selUser.dictRollenRechteEff != null)
                            Update_EffRollenRechte_Tab();
                        break;
                    case "GrpTree":
                        if (this.refreshGrpTree)
                            Refresh_GrpTree();
                        break;
                    case "Menüs":
                        if (this.menuVerwaltung != null && !this.bMenüsInit)
                        {
                            this.treeView1.BeginUpdate();
                            this.treeView1.Nodes.Clear();
                            // The menu list is built once per menu manager. 'admin' and 'boss' get
                            // the flag that InitMenuList receives.
                            if (this.menuVerwaltung.menu_list == null)
                                this.menuVerwaltung.InitMenuList(this.ParentForm.Menu.MenuItems,
                                    selUser.Username == "admin" || selUser.Username == "boss");
                            this.menuVerwaltung.BuildTree(this.ParentForm.Menu.MenuItems, this.treeView1);
                            this.treeView1.EndUpdate();

                            // Marks the tree as built, so Speichern saves the menu bits and the
                            // tree is not rebuilt until the next user.
                            this.bMenüsInit = true;
                        }
                        break;

                }

            }
            else
            {
                // Tabs without a Tag, or no user, only restore the number field from the record or
                // the kept number.
                tbUsernummer.Text = this.selUser != null ? selUser.UserNummer : this.userNummer;
            }
            //Virtuelle Tabs für eine eventuelle Aktualisierung
            if (this.tcBenutzer.SelectedTab == this.tpGruppen || this.tcBenutzer.SelectedTab == this.tpBaumansicht
                   || this.tcBenutzer.SelectedTab == this.tpAllgemein || this.tcBenutzer.SelectedTab == this.tpVertraulich
                   || this.tcBenutzer.SelectedTab == this.tpRollenRechte || this.tcBenutzer.SelectedTab == this.tpEffRollenRechte
                   || this.tcBenutzer.SelectedTab == this.tpProfile)
            {
                // The selected tab is recorded for the base form, using the tab page's ToString
                // text.
                SelektierteVirtueleTab = this.tcBenutzer.SelectedTab.ToString();
            }
        }

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Menu nodes with a negative tag have no entry in the permission array.
            if ((int)e.Node.Tag > -1)
            {
                // Nodes with a non-negative Tag update their bit in the permission array, and
                // every check change marks the record as modified.
                this.menuVerwaltung.ba[(int)e.Node.Tag] = e.Node.Checked;
            }
            this.selUser.SetModified();
            this.UpdateButtons();
        }

        private void ucBenutzer_AuswahlGeändert(object sender, EventArgs e)
        {
            try
            {
                int xid;
                BasePicker bp = this.ucBenutzer;
                // The ID is read from whichever picker interface the control implements. Any other
                // control gives 0.
                if (bp is IPersonalPicker)
                {
                    xid = ((IPersonalPicker)this.ucBenutzer).PersID;
                }
                else if (bp is ILieferantenPicker)
                {
                    xid = ((ILieferantenPicker)this.ucBenutzer).LieferantID;
                }
                else if (bp is ILeiharbeiterPicker)
                {
                    xid = ((ILeiharbeiterPicker)this.ucBenutzer).LeihArbID;
                }
                else
                {
                    xid = 0;
                }

                this.benutzerID = xid;
                // The ID is stored first, then the mask is refilled from the picker.
                this.BenutzerdatenLaden();
            }
            catch (Exception ex)
            {
                // On any failure the link is reset to no person, and the error is shown.
                this.benutzerID = 0;
                VerweisManager.SendeAusnahme(ex, null, Sprachtools.S_Achtung, null, null, null, false, MessageOutput.MessageBox);
            }
            finally
            {
                // A picker ID of -1 ("no supplier") is stored as 0 so that it matches the other
                // types.
                if (this.benutzerID == -1)
                {
                    // A supplier picker's -1 for "none" is stored as 0, the value that Speichern
                    // and the other pickers use for none.
                    this.benutzerID = 0;
                }
            }
        }

        private void buProfilHinzufügen_Click(object sender, EventArgs e)
        {
            this.lvProfilAuswahl.AddProfilAuswahlItem(new SimpleProfilAuswahlItem("Test1","Testbeschreibung1", null));
        }
        #endregion Eventhandler
        #region restlicher Code


        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when it exists, then the base form.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the layout, this wires the handlers: the arrow buttons and double-clicks move
        /// groups, the password fields get the Enter and TextChanged handlers, and the Tag strings
        /// of tpMenüs, tpBaumansicht and tpEffRollenRechte are the keys
        /// tcBenutzer_SelectedIndexChanged switches on. The password and SMTP fields start with the
        /// 16-character mask.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BenutzerverwaltungsFormular));
            this.tcBenutzer = new FenvitoTabControl();
            this.tpAllgemein = new TabPage();
            this.gbBenutzer = new GroupBox();
            this.ucBenutzerDummy = new WindowsControlLibrary.Base.BasePicker();
            this.cobBenutzertyp = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.laBenutzer = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laBenutzertyp = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.gbKontaktdaten = new GroupBox();
            this.tbEMail = new EMailTextBox();
            this.cobVorwHandy = new EditableComboBox();
            this.tbHandyNr = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbFaxNr = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbTelefonNr = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbVorwTelefon = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label15 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label11 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label10 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tpVertraulich = new TabPage();
            this.groupBox2 = new GroupBox();
            this.lbIndicator = new Label();
            this.lbValid = new Label();
            this.gbSMTP = new GroupBox();
            this.tbSMTP_User = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbSMTP_Password = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.dtpÄnderung = new ZephirDatePicker_OBSOLETE();
            this.tbPW2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.gbGlobaleRechte = new GroupBox();
            this.gbGrp = new GroupBox();
            this.cbGrpDelete = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbGrpLock = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbGrpRename = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbGrpCreate = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbGrpWrite = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbGrpRead = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.gbMnd1 = new GroupBox();
            this.cbMnd1Write = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbMnd1Read = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.gbUsr = new GroupBox();
            this.cbUsrDelete = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrLock = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrRename = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrCreate = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrChgPass = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrWrite = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsrRead = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.gbUsr1 = new GroupBox();
            this.cbUsr1ChgPass = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsr1Write = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbUsr1Read = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.label18 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cbGesperrt = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.dtpAngelegt = new ZephirDatePicker_OBSOLETE();
            this.tbUser = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label12 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbPW = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laUser = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laPW = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tpMenüs = new TabPage();
            this.groupBox7 = new GroupBox();
            this.label29 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.button2 = new Button();
            this.button1 = new Button();
            this.treeView1 = new WindowsControlLibrary.BaseControls.ZephirTreeView();
            this.tpGruppen = new TabPage();
            this.gbGruppen = new GroupBox();
            this.buKeineGruppen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buAlleGruppen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zephirButton2 = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zephirButton1 = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.label20 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label19 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirListView2 = new BaseListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.zephirListView1 = new BaseListView();
            this.chGruppe1 = new ColumnHeader();
            this.chBeschreibung1 = new ColumnHeader();
            this.tpBaumansicht = new TabPage();
            this.gbGrpBaum = new GroupBox();
            this.label14 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.treeView2 = new WindowsControlLibrary.BaseControls.ZephirTreeView();
            this.tpRollenRechte = new TabPage();
            this.gbRoRe = new GroupBox();
            this.rollenRechte1 = new RollenRechteControl();
            this.panel1 = new Panel();
            this.label21 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label22 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tpEffRollenRechte = new TabPage();
            this.gbEffRoRe = new GroupBox();
            this.label27 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.groupBox6 = new GroupBox();
            this.label26 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label25 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label24 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label23 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zlvEffRollenRechte = new BaseListView();
            this.chRollen = new ColumnHeader();
            this.chRechte = new ColumnHeader();
            this.tpProfile = new TabPage();
            this.groupBox1 = new GroupBox();
            this.lvProfilAuswahl = new Forms.Einrichtung.ProfilAuswahlListView();
            this.buProfilHinzufügen = new Button();
            this.ucSuchPanel = new UserSuchPanel();
            this.tbUsernummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.labelNr = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laVorname = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laNachname = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbVorname = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbNachname = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbFunktion = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.pictureHolder1 = new PictureHolder();
            this.tbAbteilung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.anschriftsFeld1 = new AnschriftControl();
            this.gbStammdaten = new GroupBox();
            this.tbUsersprache = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.zephirLabel3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.panelDetails.SuspendLayout();
            this.buttonpanel.SuspendLayout();
            this.tcBenutzer.SuspendLayout();
            this.tpAllgemein.SuspendLayout();
            this.gbBenutzer.SuspendLayout();
            this.gbKontaktdaten.SuspendLayout();
            this.tpVertraulich.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.gbSMTP.SuspendLayout();
            this.gbGlobaleRechte.SuspendLayout();
            this.gbGrp.SuspendLayout();
            this.gbMnd1.SuspendLayout();
            this.gbUsr.SuspendLayout();
            this.gbUsr1.SuspendLayout();
            this.tpMenüs.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tpGruppen.SuspendLayout();
            this.gbGruppen.SuspendLayout();
            this.tpBaumansicht.SuspendLayout();
            this.gbGrpBaum.SuspendLayout();
            this.tpRollenRechte.SuspendLayout();
            this.gbRoRe.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tpEffRollenRechte.SuspendLayout();
            this.gbEffRoRe.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tpProfile.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbStammdaten.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDetails
            // 
            this.panelDetails.Controls.Add(this.tcBenutzer);
            this.panelDetails.Location = new Point(409, 45);
            this.panelDetails.Size = new Size(599, 684);
            // 
            // splitterDetails
            // 
            this.splitterDetails.Location = new Point(388, 45);
            this.splitterDetails.MinExtra = 388;
            this.splitterDetails.MinSize = 599;
            this.splitterDetails.Size = new Size(21, 684);
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new Point(328, 7);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            this.imageList.Images.SetKeyName(13, "");
            this.imageList.Images.SetKeyName(14, "");
            this.imageList.Images.SetKeyName(15, "");
            this.imageList.Images.SetKeyName(16, "");
            this.imageList.Images.SetKeyName(17, "");
            this.imageList.Images.SetKeyName(18, "");
            this.imageList.Images.SetKeyName(19, "");
            this.imageList.Images.SetKeyName(20, "");
            // 
            // buOK
            // 
            this.buOK.Location = new Point(250, 7);
            // 
            // buttonpanel
            // 
            this.buttonpanel.Location = new Point(0, 692);
            this.buttonpanel.Size = new Size(388, 37);
            // 
            // tcBenutzer
            // 
            this.tcBenutzer.ControlGuid = new Guid("387bac56-aec0-4c0c-bfe6-6db3180aa01b");
            this.tcBenutzer.Controls.Add(this.tpAllgemein);
            this.tcBenutzer.Controls.Add(this.tpVertraulich);
            this.tcBenutzer.Controls.Add(this.tpMenüs);
            this.tcBenutzer.Controls.Add(this.tpGruppen);
            this.tcBenutzer.Controls.Add(this.tpBaumansicht);
            this.tcBenutzer.Controls.Add(this.tpRollenRechte);
            this.tcBenutzer.Controls.Add(this.tpEffRollenRechte);
            this.tcBenutzer.Controls.Add(this.tpProfile);
            this.tcBenutzer.Dock = DockStyle.Fill;
            this.tcBenutzer.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tcBenutzer.Location = new Point(0, 0);
            this.tcBenutzer.Name = "tcBenutzer";
            this.tcBenutzer.SelectedIndex = 0;
            this.tcBenutzer.Size = new Size(599, 684);
            this.tcBenutzer.TabIndex = 3;
            this.tcBenutzer.SelectedIndexChanged += new EventHandler(this.tcBenutzer_SelectedIndexChanged);
            // 
            // tpAllgemein
            // 
            this.tpAllgemein.Controls.Add(this.gbBenutzer);
            this.tpAllgemein.Controls.Add(this.gbKontaktdaten);
            this.tpAllgemein.Controls.Add(this.gbStammdaten);
            this.tpAllgemein.Location = new Point(4, 24);
            this.tpAllgemein.Name = "tpAllgemein";
            this.tpAllgemein.Size = new Size(591, 656);
            this.tpAllgemein.TabIndex = 0;
            this.tpAllgemein.Text = "Allgemein";
            // 
            // gbBenutzer
            // 
            this.gbBenutzer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbBenutzer.Controls.Add(this.ucBenutzerDummy);
            this.gbBenutzer.Controls.Add(this.cobBenutzertyp);
            this.gbBenutzer.Controls.Add(this.laBenutzer);
            this.gbBenutzer.Controls.Add(this.laBenutzertyp);
            this.gbBenutzer.Location = new Point(0, 0);
            this.gbBenutzer.Name = "gbBenutzer";
            this.gbBenutzer.Size = new Size(571, 88);
            this.gbBenutzer.TabIndex = 51;
            this.gbBenutzer.TabStop = false;
            // 
            // ucBenutzerDummy
            // 
            this.ucBenutzerDummy.Location = new Point(104, 56);
            this.ucBenutzerDummy.Name = "ucBenutzerDummy";
            this.ucBenutzerDummy.Size = new Size(312, 21);
            this.ucBenutzerDummy.TabIndex = 3;
            // 
            // cobBenutzertyp
            // 
            this.cobBenutzertyp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cobBenutzertyp.Location = new Point(104, 24);
            this.cobBenutzertyp.Name = "cobBenutzertyp";
            this.cobBenutzertyp.SelectedID = 0;
            this.cobBenutzertyp.Size = new Size(240, 23);
            this.cobBenutzertyp.Sorted = true;
            this.cobBenutzertyp.Tabelle = null;
            this.cobBenutzertyp.TabIndex = 2;
            // 
            // laBenutzer
            // 
            this.laBenutzer.Location = new Point(16, 56);
            this.laBenutzer.Name = "laBenutzer";
            this.laBenutzer.Size = new Size(82, 21);
            this.laBenutzer.TabIndex = 1;
            this.laBenutzer.Text = "Benutzer";
            this.laBenutzer.TextAlign = ContentAlignment.MiddleLeft;
            this.laBenutzer.Visible = false;
            // 
            // laBenutzertyp
            // 
            this.laBenutzertyp.Location = new Point(16, 24);
            this.laBenutzertyp.Name = "laBenutzertyp";
            this.laBenutzertyp.Size = new Size(82, 21);
            this.laBenutzertyp.TabIndex = 0;
            this.laBenutzertyp.Text = "Benutzertyp";
            this.laBenutzertyp.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gbKontaktdaten
            // 
            this.gbKontaktdaten.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbKontaktdaten.Controls.Add(this.tbEMail);
            this.gbKontaktdaten.Controls.Add(this.cobVorwHandy);
            this.gbKontaktdaten.Controls.Add(this.tbHandyNr);
            this.gbKontaktdaten.Controls.Add(this.tbFaxNr);
            this.gbKontaktdaten.Controls.Add(this.label5);
            this.gbKontaktdaten.Controls.Add(this.tbTelefonNr);
            this.gbKontaktdaten.Controls.Add(this.tbVorwTelefon);
            this.gbKontaktdaten.Controls.Add(this.label15);
            this.gbKontaktdaten.Controls.Add(this.label11);
            this.gbKontaktdaten.Controls.Add(this.label10);
            this.gbKontaktdaten.Location = new Point(3, 449);
            this.gbKontaktdaten.Name = "gbKontaktdaten";
            this.gbKontaktdaten.Size = new Size(568, 99);
            this.gbKontaktdaten.TabIndex = 50;
            this.gbKontaktdaten.TabStop = false;
            this.gbKontaktdaten.Text = " Kontaktdaten";
            // 
            // tbEMail
            // 
            this.tbEMail.Location = new Point(360, 56);
            this.tbEMail.MaxLength = 32767;
            this.tbEMail.Name = "tbEMail";
            this.tbEMail.Size = new Size(202, 21);
            this.tbEMail.TabIndex = 78;
            // 
            // cobVorwHandy
            // 
            this.cobVorwHandy.Location = new Point(104, 56);
            this.cobVorwHandy.Name = "cobVorwHandy";
            this.cobVorwHandy.SelectedID = 0;
            this.cobVorwHandy.Size = new Size(56, 23);
            this.cobVorwHandy.Sorted = true;
            this.cobVorwHandy.Tabelle = null;
            this.cobVorwHandy.TabIndex = 76;
            // 
            // tbHandyNr
            // 
            this.tbHandyNr.BackColor = SystemColors.Window;
            this.tbHandyNr.ForeColor = SystemColors.ControlText;
            this.tbHandyNr.Location = new Point(160, 56);
            this.tbHandyNr.MaxLength = 32767;
            this.tbHandyNr.Name = "tbHandyNr";
            this.tbHandyNr.Size = new Size(144, 21);
            this.tbHandyNr.TabIndex = 77;
            // 
            // tbFaxNr
            // 
            this.tbFaxNr.BackColor = SystemColors.Window;
            this.tbFaxNr.ForeColor = SystemColors.ControlText;
            this.tbFaxNr.Location = new Point(360, 24);
            this.tbFaxNr.MaxLength = 32767;
            this.tbFaxNr.Name = "tbFaxNr";
            this.tbFaxNr.Size = new Size(202, 21);
            this.tbFaxNr.TabIndex = 75;
            // 
            // label5
            // 
            this.label5.Location = new Point(312, 24);
            this.label5.Name = "label5";
            this.label5.Size = new Size(45, 21);
            this.label5.TabIndex = 74;
            this.label5.Text = "Fax";
            this.label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // tbTelefonNr
            // 
            this.tbTelefonNr.BackColor = SystemColors.Window;
            this.tbTelefonNr.ForeColor = SystemColors.ControlText;
            this.tbTelefonNr.Location = new Point(160, 24);
            this.tbTelefonNr.MaxLength = 32767;
            this.tbTelefonNr.Name = "tbTelefonNr";
            this.tbTelefonNr.Size = new Size(144, 21);
            this.tbTelefonNr.TabIndex = 73;
            // 
            // tbVorwTelefon
            // 
            this.tbVorwTelefon.BackColor = SystemColors.Window;
            this.tbVorwTelefon.ForeColor = SystemColors.ControlText;
            this.tbVorwTelefon.Location = new Point(104, 24);
            this.tbVorwTelefon.MaxLength = 32767;
            this.tbVorwTelefon.Name = "tbVorwTelefon";
            this.tbVorwTelefon.Size = new Size(56, 21);
            this.tbVorwTelefon.TabIndex = 72;
            this.tbVorwTelefon.Tag = "";
            // 
            // label15
            // 
            this.label15.Location = new Point(312, 56);
            this.label15.Name = "label15";
            this.label15.Size = new Size(45, 21);
            this.label15.TabIndex = 71;
            this.label15.Text = "E-Mail";
            this.label15.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.Location = new Point(16, 56);
            this.label11.Name = "label11";
            this.label11.Size = new Size(82, 21);
            this.label11.TabIndex = 69;
            this.label11.Text = "Mobil";
            this.label11.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Location = new Point(16, 24);
            this.label10.Name = "label10";
            this.label10.Size = new Size(82, 21);
            this.label10.TabIndex = 68;
            this.label10.Text = "Telefon";
            this.label10.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tpVertraulich
            // 
            this.tpVertraulich.Controls.Add(this.groupBox2);
            this.tpVertraulich.Location = new Point(4, 24);
            this.tpVertraulich.Name = "tpVertraulich";
            this.tpVertraulich.Size = new Size(591, 310);
            this.tpVertraulich.TabIndex = 1;
            this.tpVertraulich.Text = "Vertraulich";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.lbIndicator);
            this.groupBox2.Controls.Add(this.lbValid);
            this.groupBox2.Controls.Add(this.gbSMTP);
            this.groupBox2.Controls.Add(this.dtpÄnderung);
            this.groupBox2.Controls.Add(this.tbPW2);
            this.groupBox2.Controls.Add(this.gbGlobaleRechte);
            this.groupBox2.Controls.Add(this.label18);
            this.groupBox2.Controls.Add(this.cbGesperrt);
            this.groupBox2.Controls.Add(this.dtpAngelegt);
            this.groupBox2.Controls.Add(this.tbUser);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.tbPW);
            this.groupBox2.Controls.Add(this.laUser);
            this.groupBox2.Controls.Add(this.laPW);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(588, 8824);
            this.groupBox2.TabIndex = 34;
            this.groupBox2.TabStop = false;
            // 
            // lbIndicator
            // 
            this.lbIndicator.BorderStyle = BorderStyle.Fixed3D;
            this.lbIndicator.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lbIndicator.Location = new Point(188, 95);
            this.lbIndicator.Name = "lbIndicator";
            this.lbIndicator.Size = new Size(73, 21);
            this.lbIndicator.TabIndex = 45;
            this.lbIndicator.Text = "schwach";
            this.lbIndicator.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lbValid
            // 
            this.lbValid.BackColor = SystemColors.Control;
            this.lbValid.BorderStyle = BorderStyle.Fixed3D;
            this.lbValid.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lbValid.ForeColor = Color.Red;
            this.lbValid.Location = new Point(264, 95);
            this.lbValid.Name = "lbValid";
            this.lbValid.Size = new Size(273, 21);
            this.lbValid.TabIndex = 44;
            this.lbValid.Text = "Die Kennwörter stimmen nicht überein!";
            this.lbValid.TextAlign = ContentAlignment.MiddleCenter;
            this.lbValid.Visible = false;
            // 
            // gbSMTP
            // 
            this.gbSMTP.Controls.Add(this.tbSMTP_User);
            this.gbSMTP.Controls.Add(this.tbSMTP_Password);
            this.gbSMTP.Controls.Add(this.zephirLabel1);
            this.gbSMTP.Controls.Add(this.zephirLabel2);
            this.gbSMTP.Location = new Point(5, 232);
            this.gbSMTP.Name = "gbSMTP";
            this.gbSMTP.Size = new Size(542, 85);
            this.gbSMTP.TabIndex = 52;
            this.gbSMTP.TabStop = false;
            this.gbSMTP.Text = "Postausgangsserver (SMTP)";
            // 
            // tbSMTP_User
            // 
            this.tbSMTP_User.BackColor = SystemColors.Window;
            this.tbSMTP_User.ForeColor = SystemColors.ControlText;
            this.tbSMTP_User.Location = new Point(130, 20);
            this.tbSMTP_User.MaxLength = 32767;
            this.tbSMTP_User.Name = "tbSMTP_User";
            this.tbSMTP_User.Size = new Size(402, 21);
            this.tbSMTP_User.TabIndex = 39;
            // 
            // tbSMTP_Password
            // 
            this.tbSMTP_Password.BackColor = SystemColors.Window;
            this.tbSMTP_Password.ForeColor = SystemColors.ControlText;
            this.tbSMTP_Password.Location = new Point(130, 47);
            this.tbSMTP_Password.MaxLength = 32767;
            this.tbSMTP_Password.Name = "tbSMTP_Password";
            this.tbSMTP_Password.PasswordChar = '*';
            this.tbSMTP_Password.Size = new Size(402, 21);
            this.tbSMTP_Password.TabIndex = 41;
            this.tbSMTP_Password.Text = "****************";
            this.tbSMTP_Password.Enter += this.tbSMTP_Password_Enter;
            // 
            // zephirLabel1
            // 
            this.zephirLabel1.Location = new Point(10, 20);
            this.zephirLabel1.Name = "zephirLabel1";
            this.zephirLabel1.Size = new Size(94, 21);
            this.zephirLabel1.TabIndex = 40;
            this.zephirLabel1.Text = "Benutzername";
            this.zephirLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // zephirLabel2
            // 
            this.zephirLabel2.Location = new Point(10, 47);
            this.zephirLabel2.Name = "zephirLabel2";
            this.zephirLabel2.Size = new Size(64, 21);
            this.zephirLabel2.TabIndex = 38;
            this.zephirLabel2.Text = "Kennwort";
            this.zephirLabel2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dtpÄnderung
            // 
            this.dtpÄnderung.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((Byte)(0)));
            this.dtpÄnderung.ForeColor = SystemColors.ControlText;
            this.dtpÄnderung.Location = new Point(354, 160);
            this.dtpÄnderung.MaxDate = new DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dtpÄnderung.MinDate = new DateTime(1800, 1, 1, 0, 0, 0, 0);
            this.dtpÄnderung.Name = "dtpÄnderung";
            this.dtpÄnderung.Protected = true;
            this.dtpÄnderung.ProtectedSperre = true;
            this.dtpÄnderung.Size = new Size(88, 21);
            this.dtpÄnderung.TabIndex = 43;
            this.dtpÄnderung.TabStop = false;
            this.dtpÄnderung.TextAlign = HorizontalAlignment.Left;
            // 
            // tbPW2
            // 
            this.tbPW2.BackColor = SystemColors.Window;
            this.tbPW2.ForeColor = SystemColors.ControlText;
            this.tbPW2.Location = new Point(136, 120);
            this.tbPW2.MaxLength = 32767;
            this.tbPW2.Name = "tbPW2";
            this.tbPW2.PasswordChar = '*';
            this.tbPW2.Size = new Size(401, 21);
            this.tbPW2.TabIndex = 38;
            this.tbPW2.Text = "****************";
            this.tbPW2.TextChanged += this.tbPW_TextChanged;
            this.tbPW2.Enter += this.tbPW_Enter;
            // 
            // gbGlobaleRechte
            // 
            this.gbGlobaleRechte.Controls.Add(this.gbGrp);
            this.gbGlobaleRechte.Controls.Add(this.gbMnd1);
            this.gbGlobaleRechte.Controls.Add(this.gbUsr);
            this.gbGlobaleRechte.Controls.Add(this.gbUsr1);
            this.gbGlobaleRechte.Location = new Point(5, 323);
            this.gbGlobaleRechte.Name = "gbGlobaleRechte";
            this.gbGlobaleRechte.Size = new Size(542, 203);
            this.gbGlobaleRechte.TabIndex = 51;
            this.gbGlobaleRechte.TabStop = false;
            this.gbGlobaleRechte.Text = " Globale Rechte";
            // 
            // gbGrp
            // 
            this.gbGrp.Controls.Add(this.cbGrpDelete);
            this.gbGrp.Controls.Add(this.cbGrpLock);
            this.gbGrp.Controls.Add(this.cbGrpRename);
            this.gbGrp.Controls.Add(this.cbGrpCreate);
            this.gbGrp.Controls.Add(this.cbGrpWrite);
            this.gbGrp.Controls.Add(this.cbGrpRead);
            this.gbGrp.Location = new Point(264, 16);
            this.gbGrp.Name = "gbGrp";
            this.gbGrp.Size = new Size(130, 181);
            this.gbGrp.TabIndex = 12;
            this.gbGrp.TabStop = false;
            this.gbGrp.Text = " Gruppen";
            // 
            // cbGrpDelete
            // 
            this.cbGrpDelete.Location = new Point(6, 144);
            this.cbGrpDelete.Name = "cbGrpDelete";
            this.cbGrpDelete.ProtectedHelperMessage = null;
            this.cbGrpDelete.Size = new Size(83, 21);
            this.cbGrpDelete.TabIndex = 4;
            this.cbGrpDelete.Text = "Löschen";
            this.cbGrpDelete.Click += this.cbGrp_Click;
            // 
            // cbGrpLock
            // 
            this.cbGrpLock.Location = new Point(6, 124);
            this.cbGrpLock.Name = "cbGrpLock";
            this.cbGrpLock.ProtectedHelperMessage = null;
            this.cbGrpLock.Size = new Size(71, 21);
            this.cbGrpLock.TabIndex = 7;
            this.cbGrpLock.Text = "Sperren";
            this.cbGrpLock.Click += this.cbGrp_Click;
            // 
            // cbGrpRename
            // 
            this.cbGrpRename.Location = new Point(6, 104);
            this.cbGrpRename.Name = "cbGrpRename";
            this.cbGrpRename.ProtectedHelperMessage = null;
            this.cbGrpRename.Size = new Size(120, 21);
            this.cbGrpRename.TabIndex = 5;
            this.cbGrpRename.Text = "Umbenennen";
            this.cbGrpRename.Click += this.cbGrp_Click;
            // 
            // cbGrpCreate
            // 
            this.cbGrpCreate.Location = new Point(6, 84);
            this.cbGrpCreate.Name = "cbGrpCreate";
            this.cbGrpCreate.ProtectedHelperMessage = null;
            this.cbGrpCreate.Size = new Size(83, 21);
            this.cbGrpCreate.TabIndex = 3;
            this.cbGrpCreate.Text = "Erstellen";
            this.cbGrpCreate.Click += this.cbGrp_Click;
            // 
            // cbGrpWrite
            // 
            this.cbGrpWrite.Location = new Point(6, 44);
            this.cbGrpWrite.Name = "cbGrpWrite";
            this.cbGrpWrite.ProtectedHelperMessage = null;
            this.cbGrpWrite.Size = new Size(83, 21);
            this.cbGrpWrite.TabIndex = 2;
            this.cbGrpWrite.Text = "Schreiben";
            this.cbGrpWrite.Click += this.cbGrp_Click;
            // 
            // cbGrpRead
            // 
            this.cbGrpRead.Location = new Point(6, 24);
            this.cbGrpRead.Name = "cbGrpRead";
            this.cbGrpRead.ProtectedHelperMessage = null;
            this.cbGrpRead.Size = new Size(68, 21);
            this.cbGrpRead.TabIndex = 1;
            this.cbGrpRead.Text = "Lesen";
            this.cbGrpRead.Click += this.cbGrp_Click;
            // 
            // gbMnd1
            // 
            this.gbMnd1.Controls.Add(this.cbMnd1Write);
            this.gbMnd1.Controls.Add(this.cbMnd1Read);
            this.gbMnd1.Location = new Point(4, 115);
            this.gbMnd1.Name = "gbMnd1";
            this.gbMnd1.Size = new Size(115, 82);
            this.gbMnd1.TabIndex = 10;
            this.gbMnd1.TabStop = false;
            this.gbMnd1.Text = " Mandant";
            // 
            // cbMnd1Write
            // 
            this.cbMnd1Write.Location = new Point(6, 44);
            this.cbMnd1Write.Name = "cbMnd1Write";
            this.cbMnd1Write.ProtectedHelperMessage = null;
            this.cbMnd1Write.Size = new Size(83, 21);
            this.cbMnd1Write.TabIndex = 2;
            this.cbMnd1Write.Text = "Schreiben";
            this.cbMnd1Write.Click += this.cbMnd_Click;
            // 
            // cbMnd1Read
            // 
            this.cbMnd1Read.Location = new Point(6, 24);
            this.cbMnd1Read.Name = "cbMnd1Read";
            this.cbMnd1Read.ProtectedHelperMessage = null;
            this.cbMnd1Read.Size = new Size(70, 21);
            this.cbMnd1Read.TabIndex = 1;
            this.cbMnd1Read.Text = "Lesen";
            this.cbMnd1Read.Click += this.cbMnd_Click;
            // 
            // gbUsr
            // 
            this.gbUsr.Controls.Add(this.cbUsrDelete);
            this.gbUsr.Controls.Add(this.cbUsrLock);
            this.gbUsr.Controls.Add(this.cbUsrRename);
            this.gbUsr.Controls.Add(this.cbUsrCreate);
            this.gbUsr.Controls.Add(this.cbUsrChgPass);
            this.gbUsr.Controls.Add(this.cbUsrWrite);
            this.gbUsr.Controls.Add(this.cbUsrRead);
            this.gbUsr.Location = new Point(124, 16);
            this.gbUsr.Name = "gbUsr";
            this.gbUsr.Size = new Size(135, 181);
            this.gbUsr.TabIndex = 9;
            this.gbUsr.TabStop = false;
            this.gbUsr.Text = " Alle Benutzer";
            // 
            // cbUsrDelete
            // 
            this.cbUsrDelete.Location = new Point(6, 144);
            this.cbUsrDelete.Name = "cbUsrDelete";
            this.cbUsrDelete.ProtectedHelperMessage = null;
            this.cbUsrDelete.Size = new Size(82, 21);
            this.cbUsrDelete.TabIndex = 4;
            this.cbUsrDelete.Text = "Löschen";
            this.cbUsrDelete.Click += this.cbUsr_Click;
            // 
            // cbUsrLock
            // 
            this.cbUsrLock.Location = new Point(6, 124);
            this.cbUsrLock.Name = "cbUsrLock";
            this.cbUsrLock.ProtectedHelperMessage = null;
            this.cbUsrLock.Size = new Size(82, 21);
            this.cbUsrLock.TabIndex = 7;
            this.cbUsrLock.Text = "Sperren";
            this.cbUsrLock.Click += this.cbUsr_Click;
            // 
            // cbUsrRename
            // 
            this.cbUsrRename.Location = new Point(6, 104);
            this.cbUsrRename.Name = "cbUsrRename";
            this.cbUsrRename.ProtectedHelperMessage = null;
            this.cbUsrRename.Size = new Size(122, 21);
            this.cbUsrRename.TabIndex = 5;
            this.cbUsrRename.Text = "Umbenennen";
            this.cbUsrRename.Click += this.cbUsr_Click;
            // 
            // cbUsrCreate
            // 
            this.cbUsrCreate.Location = new Point(6, 84);
            this.cbUsrCreate.Name = "cbUsrCreate";
            this.cbUsrCreate.ProtectedHelperMessage = null;
            this.cbUsrCreate.Size = new Size(82, 21);
            this.cbUsrCreate.TabIndex = 3;
            this.cbUsrCreate.Text = "Erstellen";
            this.cbUsrCreate.Click += this.cbUsr_Click;
            // 
            // cbUsrChgPass
            // 
            this.cbUsrChgPass.Location = new Point(6, 64);
            this.cbUsrChgPass.Name = "cbUsrChgPass";
            this.cbUsrChgPass.ProtectedHelperMessage = null;
            this.cbUsrChgPass.Size = new Size(107, 21);
            this.cbUsrChgPass.TabIndex = 6;
            this.cbUsrChgPass.Text = "KW ändern";
            this.toolTip.SetToolTip(this.cbUsrChgPass, "Kennwort ändern");
            this.cbUsrChgPass.Click += this.cbUsr_Click;
            // 
            // cbUsrWrite
            // 
            this.cbUsrWrite.Location = new Point(6, 44);
            this.cbUsrWrite.Name = "cbUsrWrite";
            this.cbUsrWrite.ProtectedHelperMessage = null;
            this.cbUsrWrite.Size = new Size(82, 21);
            this.cbUsrWrite.TabIndex = 2;
            this.cbUsrWrite.Text = "Schreiben";
            this.cbUsrWrite.Click += this.cbUsr_Click;
            // 
            // cbUsrRead
            // 
            this.cbUsrRead.Location = new Point(6, 24);
            this.cbUsrRead.Name = "cbUsrRead";
            this.cbUsrRead.ProtectedHelperMessage = null;
            this.cbUsrRead.Size = new Size(68, 21);
            this.cbUsrRead.TabIndex = 1;
            this.cbUsrRead.Text = "Lesen";
            this.cbUsrRead.Click += this.cbUsr_Click;
            // 
            // gbUsr1
            // 
            this.gbUsr1.Controls.Add(this.cbUsr1ChgPass);
            this.gbUsr1.Controls.Add(this.cbUsr1Write);
            this.gbUsr1.Controls.Add(this.cbUsr1Read);
            this.gbUsr1.Location = new Point(4, 16);
            this.gbUsr1.Name = "gbUsr1";
            this.gbUsr1.Size = new Size(115, 97);
            this.gbUsr1.TabIndex = 8;
            this.gbUsr1.TabStop = false;
            this.gbUsr1.Text = " Benutzer";
            // 
            // cbUsr1ChgPass
            // 
            this.cbUsr1ChgPass.Location = new Point(6, 64);
            this.cbUsr1ChgPass.Name = "cbUsr1ChgPass";
            this.cbUsr1ChgPass.ProtectedHelperMessage = null;
            this.cbUsr1ChgPass.Size = new Size(101, 21);
            this.cbUsr1ChgPass.TabIndex = 7;
            this.cbUsr1ChgPass.Text = "KW ändern";
            this.toolTip.SetToolTip(this.cbUsr1ChgPass, "Kennwort ändern");
            this.cbUsr1ChgPass.Click += this.cbUsr_Click;
            // 
            // cbUsr1Write
            // 
            this.cbUsr1Write.Location = new Point(6, 44);
            this.cbUsr1Write.Name = "cbUsr1Write";
            this.cbUsr1Write.ProtectedHelperMessage = null;
            this.cbUsr1Write.Size = new Size(82, 21);
            this.cbUsr1Write.TabIndex = 2;
            this.cbUsr1Write.Text = "Schreiben";
            this.cbUsr1Write.Click += this.cbUsr_Click;
            // 
            // cbUsr1Read
            // 
            this.cbUsr1Read.Location = new Point(6, 24);
            this.cbUsr1Read.Name = "cbUsr1Read";
            this.cbUsr1Read.ProtectedHelperMessage = null;
            this.cbUsr1Read.Size = new Size(65, 21);
            this.cbUsr1Read.TabIndex = 1;
            this.cbUsr1Read.Text = "Lesen";
            this.cbUsr1Read.Click += this.cbUsr_Click;
            // 
            // label18
            // 
            this.label18.Location = new Point(16, 192);
            this.label18.Name = "label18";
            this.label18.Size = new Size(115, 21);
            this.label18.TabIndex = 50;
            this.label18.Text = "Gesperrt";
            this.label18.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cbGesperrt
            // 
            this.cbGesperrt.Location = new Point(136, 192);
            this.cbGesperrt.Name = "cbGesperrt";
            this.cbGesperrt.ProtectedHelperMessage = null;
            this.cbGesperrt.Size = new Size(21, 21);
            this.cbGesperrt.TabIndex = 49;
            this.cbGesperrt.Click += this.cbGesperrt_Click;
            // 
            // dtpAngelegt
            // 
            this.dtpAngelegt.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((Byte)(0)));
            this.dtpAngelegt.ForeColor = SystemColors.ControlText;
            this.dtpAngelegt.Location = new Point(136, 160);
            this.dtpAngelegt.MaxDate = new DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dtpAngelegt.MinDate = new DateTime(1800, 1, 1, 0, 0, 0, 0);
            this.dtpAngelegt.Name = "dtpAngelegt";
            this.dtpAngelegt.Protected = true;
            this.dtpAngelegt.ProtectedSperre = true;
            this.dtpAngelegt.Size = new Size(88, 21);
            this.dtpAngelegt.TabIndex = 42;
            this.dtpAngelegt.TabStop = false;
            this.dtpAngelegt.TextAlign = HorizontalAlignment.Left;
            // 
            // tbUser
            // 
            this.tbUser.BackColor = SystemColors.Window;
            this.tbUser.ForeColor = SystemColors.ControlText;
            this.tbUser.Location = new Point(136, 32);
            this.tbUser.MaxLength = 32767;
            this.tbUser.Name = "tbUser";
            this.tbUser.Size = new Size(401, 21);
            this.tbUser.TabIndex = 35;
            this.tbUser.TextChanged += this.tbUser_TextChanged;
            // 
            // label12
            // 
            this.label12.Location = new Point(261, 160);
            this.label12.Name = "label12";
            this.label12.Size = new Size(99, 21);
            this.label12.TabIndex = 41;
            this.label12.Text = "letzte Änderung";
            this.label12.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Location = new Point(16, 160);
            this.label9.Name = "label9";
            this.label9.Size = new Size(86, 21);
            this.label9.TabIndex = 40;
            this.label9.Text = "angelegt am";
            this.label9.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new Point(16, 120);
            this.label1.Name = "label1";
            this.label1.Size = new Size(121, 21);
            this.label1.TabIndex = 39;
            this.label1.Text = "Kennwort bestätigen";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbPW
            // 
            this.tbPW.BackColor = SystemColors.Window;
            this.tbPW.ForeColor = SystemColors.ControlText;
            this.tbPW.Location = new Point(136, 72);
            this.tbPW.MaxLength = 32767;
            this.tbPW.Name = "tbPW";
            this.tbPW.PasswordChar = '*';
            this.tbPW.Size = new Size(401, 21);
            this.tbPW.TabIndex = 37;
            this.tbPW.Text = "****************";
            this.tbPW.TextChanged += this.tbPW_TextChanged;
            this.tbPW.Enter += this.tbPW_Enter;
            // 
            // laUser
            // 
            this.laUser.Location = new Point(16, 32);
            this.laUser.Name = "laUser";
            this.laUser.Size = new Size(94, 21);
            this.laUser.TabIndex = 36;
            this.laUser.Text = "Benutzername";
            this.laUser.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // laPW
            // 
            this.laPW.Location = new Point(16, 72);
            this.laPW.Name = "laPW";
            this.laPW.Size = new Size(64, 21);
            this.laPW.TabIndex = 34;
            this.laPW.Text = "Kennwort";
            this.laPW.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new Point(94, 96);
            this.label2.Name = "label2";
            this.label2.Size = new Size(88, 21);
            this.label2.TabIndex = 46;
            this.label2.Text = "Qualität";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // tpMenüs
            // 
            this.tpMenüs.Controls.Add(this.groupBox7);
            this.tpMenüs.Location = new Point(4, 24);
            this.tpMenüs.Name = "tpMenüs";
            this.tpMenüs.Size = new Size(591, 310);
            this.tpMenüs.TabIndex = 3;
            this.tpMenüs.Tag = "Menüs";
            this.tpMenüs.Text = "Menüs";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label29);
            this.groupBox7.Controls.Add(this.button2);
            this.groupBox7.Controls.Add(this.button1);
            this.groupBox7.Controls.Add(this.treeView1);
            this.groupBox7.Dock = DockStyle.Fill;
            this.groupBox7.Location = new Point(0, 0);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new Size(591, 310);
            this.groupBox7.TabIndex = 5;
            this.groupBox7.TabStop = false;
            // 
            // label29
            // 
            this.label29.Location = new Point(8, 16);
            this.label29.Name = "label29";
            this.label29.Size = new Size(88, 21);
            this.label29.TabIndex = 61;
            this.label29.Text = "Menü-Struktur";
            this.label29.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // button2
            // 
            this.button2.Location = new Point(460, 72);
            this.button2.Name = "button2";
            this.button2.Size = new Size(104, 40);
            this.button2.TabIndex = 7;
            this.button2.Tag = "";
            this.button2.Text = "Menüliste neu bauen";
            this.button2.Visible = false;
            // 
            // button1
            // 
            this.button1.Location = new Point(460, 40);
            this.button1.Name = "button1";
            this.button1.Size = new Size(104, 23);
            this.button1.TabIndex = 6;
            this.button1.Tag = "";
            this.button1.Text = "Alles aktivieren";
            // 
            // treeView1
            // 
            this.treeView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeView1.BackColor = SystemColors.Window;
            this.treeView1.CheckBoxes = true;
            this.treeView1.Enabled = false;
            this.treeView1.ForeColor = SystemColors.ControlText;
            this.treeView1.Location = new Point(8, 40);
            this.treeView1.Name = "treeView1";
            this.treeView1.Protected = false;
            this.treeView1.Size = new Size(435, 262);
            this.treeView1.TabIndex = 5;
            // 
            // tpGruppen
            // 
            this.tpGruppen.Controls.Add(this.gbGruppen);
            this.tpGruppen.Location = new Point(4, 24);
            this.tpGruppen.Name = "tpGruppen";
            this.tpGruppen.Size = new Size(591, 310);
            this.tpGruppen.TabIndex = 4;
            this.tpGruppen.Text = "Gruppen";
            // 
            // gbGruppen
            // 
            this.gbGruppen.Controls.Add(this.buKeineGruppen);
            this.gbGruppen.Controls.Add(this.buAlleGruppen);
            this.gbGruppen.Controls.Add(this.zephirButton2);
            this.gbGruppen.Controls.Add(this.zephirButton1);
            this.gbGruppen.Controls.Add(this.label20);
            this.gbGruppen.Controls.Add(this.label19);
            this.gbGruppen.Controls.Add(this.zephirListView2);
            this.gbGruppen.Controls.Add(this.zephirListView1);
            this.gbGruppen.Dock = DockStyle.Fill;
            this.gbGruppen.Location = new Point(0, 0);
            this.gbGruppen.Name = "gbGruppen";
            this.gbGruppen.Size = new Size(591, 310);
            this.gbGruppen.TabIndex = 8;
            this.gbGruppen.TabStop = false;
            // 
            // buKeineGruppen
            // 
            this.buKeineGruppen.Image = ((Image)(resources.GetObject("buKeineGruppen.Image")));
            this.buKeineGruppen.Location = new Point(257, 304);
            this.buKeineGruppen.Name = "buKeineGruppen";
            this.buKeineGruppen.Size = new Size(28, 56);
            this.buKeineGruppen.TabIndex = 15;
            this.buKeineGruppen.Click += new EventHandler(this.buKeineGruppen_Click);
            // 
            // buAlleGruppen
            // 
            this.buAlleGruppen.Image = ((Image)(resources.GetObject("buAlleGruppen.Image")));
            this.buAlleGruppen.Location = new Point(257, 96);
            this.buAlleGruppen.Name = "buAlleGruppen";
            this.buAlleGruppen.Size = new Size(28, 64);
            this.buAlleGruppen.TabIndex = 14;
            this.buAlleGruppen.Click += new EventHandler(this.buAlleGruppen_Click);
            // 
            // zephirButton2
            // 
            this.zephirButton2.Image = ((Image)(resources.GetObject("zephirButton2.Image")));
            this.zephirButton2.Location = new Point(257, 240);
            this.zephirButton2.Name = "zephirButton2";
            this.zephirButton2.Size = new Size(28, 56);
            this.zephirButton2.TabIndex = 13;
            this.zephirButton2.Click += new EventHandler(this.buMinusGruppen_Click);
            // 
            // zephirButton1
            // 
            this.zephirButton1.Image = ((Image)(resources.GetObject("zephirButton1.Image")));
            this.zephirButton1.Location = new Point(257, 168);
            this.zephirButton1.Name = "zephirButton1";
            this.zephirButton1.Size = new Size(28, 64);
            this.zephirButton1.TabIndex = 12;
            this.zephirButton1.Click += new EventHandler(this.buPlusGruppen_Click);
            // 
            // label20
            // 
            this.label20.Location = new Point(293, 16);
            this.label20.Name = "label20";
            this.label20.Size = new Size(119, 21);
            this.label20.TabIndex = 11;
            this.label20.Text = "verfügbare Gruppen";
            this.label20.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label19
            // 
            this.label19.Location = new Point(6, 16);
            this.label19.Name = "label19";
            this.label19.Size = new Size(109, 21);
            this.label19.TabIndex = 10;
            this.label19.Text = "Mitglied in Gruppe";
            this.label19.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // zephirListView2
            // 
            this.zephirListView2.AllowColumnReorder = true;
            this.zephirListView2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.zephirListView2.BackColor = SystemColors.Window;
            this.zephirListView2.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.zephirListView2.ForeColor = SystemColors.ControlText;
            this.zephirListView2.FullRowSelect = true;
            this.zephirListView2.GridLines = true;
            this.zephirListView2.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.zephirListView2.HideSelection = false;
            this.zephirListView2.Location = new Point(291, 40);
            this.zephirListView2.MultiSelect = true;
            this.zephirListView2.Name = "zephirListView2";
            this.zephirListView2.Size = new Size(257, 174);
            this.zephirListView2.SpalteAnpassen = true;
            this.zephirListView2.TabIndex = 9;
            this.zephirListView2.UseCompatibleStateImageBehavior = false;
            this.zephirListView2.View = View.Details;
            this.zephirListView2.ItemActivate += new EventHandler(this.buPlusGruppen_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Gruppe";
            this.columnHeader1.Width = 73;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Beschreibung";
            this.columnHeader2.Width = 180;
            // 
            // zephirListView1
            // 
            this.zephirListView1.AllowColumnReorder = true;
            this.zephirListView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.zephirListView1.BackColor = SystemColors.Window;
            this.zephirListView1.Columns.AddRange(new ColumnHeader[] { this.chGruppe1, this.chBeschreibung1 });
            this.zephirListView1.ForeColor = SystemColors.ControlText;
            this.zephirListView1.FullRowSelect = true;
            this.zephirListView1.GridLines = true;
            this.zephirListView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.zephirListView1.HideSelection = false;
            this.zephirListView1.Location = new Point(9, 40);
            this.zephirListView1.MultiSelect = true;
            this.zephirListView1.Name = "zephirListView1";
            this.zephirListView1.Size = new Size(242, 174);
            this.zephirListView1.SpalteAnpassen = true;
            this.zephirListView1.TabIndex = 8;
            this.zephirListView1.UseCompatibleStateImageBehavior = false;
            this.zephirListView1.View = View.Details;
            this.zephirListView1.ItemActivate += new EventHandler(this.buMinusGruppen_Click);
            // 
            // chGruppe1
            // 
            this.chGruppe1.Text = "Gruppe";
            this.chGruppe1.Width = 75;
            // 
            // chBeschreibung1
            // 
            this.chBeschreibung1.Text = "Beschreibung";
            this.chBeschreibung1.Width = 162;
            // 
            // tpBaumansicht
            // 
            this.tpBaumansicht.Controls.Add(this.gbGrpBaum);
            this.tpBaumansicht.Location = new Point(4, 24);
            this.tpBaumansicht.Name = "tpBaumansicht";
            this.tpBaumansicht.Size = new Size(591, 310);
            this.tpBaumansicht.TabIndex = 5;
            this.tpBaumansicht.Tag = "GrpTree";
            this.tpBaumansicht.Text = "Grp.Baumansicht";
            // 
            // gbGrpBaum
            // 
            this.gbGrpBaum.Controls.Add(this.label14);
            this.gbGrpBaum.Controls.Add(this.treeView2);
            this.gbGrpBaum.Dock = DockStyle.Fill;
            this.gbGrpBaum.Location = new Point(0, 0);
            this.gbGrpBaum.Name = "gbGrpBaum";
            this.gbGrpBaum.Size = new Size(591, 310);
            this.gbGrpBaum.TabIndex = 2;
            this.gbGrpBaum.TabStop = false;
            // 
            // label14
            // 
            this.label14.Location = new Point(8, 16);
            this.label14.Name = "label14";
            this.label14.Size = new Size(105, 21);
            this.label14.TabIndex = 60;
            this.label14.Text = "Gruppenstruktur";
            this.label14.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // treeView2
            // 
            this.treeView2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeView2.BackColor = SystemColors.Window;
            this.treeView2.ForeColor = SystemColors.ControlText;
            this.treeView2.Location = new Point(8, 40);
            this.treeView2.Name = "treeView2";
            this.treeView2.Protected = false;
            this.treeView2.Size = new Size(539, 174);
            this.treeView2.TabIndex = 2;
            // 
            // tpRollenRechte
            // 
            this.tpRollenRechte.Controls.Add(this.gbRoRe);
            this.tpRollenRechte.Location = new Point(4, 24);
            this.tpRollenRechte.Name = "tpRollenRechte";
            this.tpRollenRechte.Size = new Size(591, 310);
            this.tpRollenRechte.TabIndex = 6;
            this.tpRollenRechte.Text = "Rollen/Rechte";
            // 
            // gbRoRe
            // 
            this.gbRoRe.Controls.Add(this.rollenRechte1);
            this.gbRoRe.Controls.Add(this.panel1);
            this.gbRoRe.Dock = DockStyle.Fill;
            this.gbRoRe.Location = new Point(0, 0);
            this.gbRoRe.Name = "gbRoRe";
            this.gbRoRe.Padding = new Padding(3, 0, 3, 3);
            this.gbRoRe.Size = new Size(591, 310);
            this.gbRoRe.TabIndex = 0;
            this.gbRoRe.TabStop = false;
            // 
            // rollenRechte1
            // 
            this.rollenRechte1.Dock = DockStyle.Fill;
            this.rollenRechte1.Location = new Point(3, 44);
            this.rollenRechte1.Name = "rollenRechte1";
            this.rollenRechte1.Padding = new Padding(8);
            this.rollenRechte1.Size = new Size(585, 263);
            this.rollenRechte1.TabIndex = 0;
            this.rollenRechte1.RoleChanged += new EventHandler(this.rollenRechte1_RoleChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label21);
            this.panel1.Controls.Add(this.label22);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(3, 14);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(585, 30);
            this.panel1.TabIndex = 61;
            // 
            // label21
            // 
            this.label21.Location = new Point(8, 6);
            this.label21.Name = "label21";
            this.label21.Size = new Size(90, 21);
            this.label21.TabIndex = 59;
            this.label21.Text = "Benutzerrollen";
            this.label21.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label22
            // 
            this.label22.Location = new Point(315, 6);
            this.label22.Name = "label22";
            this.label22.Size = new Size(106, 21);
            this.label22.TabIndex = 60;
            this.label22.Text = "verfügbare Rollen";
            this.label22.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tpEffRollenRechte
            // 
            this.tpEffRollenRechte.Controls.Add(this.gbEffRoRe);
            this.tpEffRollenRechte.Location = new Point(4, 24);
            this.tpEffRollenRechte.Name = "tpEffRollenRechte";
            this.tpEffRollenRechte.Padding = new Padding(2);
            this.tpEffRollenRechte.Size = new Size(591, 310);
            this.tpEffRollenRechte.TabIndex = 7;
            this.tpEffRollenRechte.Tag = "Eff_RoRe";
            this.tpEffRollenRechte.Text = "eff. Rollen/Rechte";
            // 
            // gbEffRoRe
            // 
            this.gbEffRoRe.Controls.Add(this.label27);
            this.gbEffRoRe.Controls.Add(this.groupBox6);
            this.gbEffRoRe.Controls.Add(this.zlvEffRollenRechte);
            this.gbEffRoRe.Dock = DockStyle.Fill;
            this.gbEffRoRe.Location = new Point(2, 2);
            this.gbEffRoRe.Name = "gbEffRoRe";
            this.gbEffRoRe.Size = new Size(587, 306);
            this.gbEffRoRe.TabIndex = 5;
            this.gbEffRoRe.TabStop = false;
            // 
            // label27
            // 
            this.label27.Location = new Point(8, 16);
            this.label27.Name = "label27";
            this.label27.Size = new Size(402, 21);
            this.label27.TabIndex = 60;
            this.label27.Text = "Effektive Benutzerrollen / Rechte";
            this.label27.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label26);
            this.groupBox6.Controls.Add(this.label25);
            this.groupBox6.Controls.Add(this.label24);
            this.groupBox6.Controls.Add(this.label23);
            this.groupBox6.Location = new Point(379, 37);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new Size(163, 128);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = " Rechte erteilt";
            // 
            // label26
            // 
            this.label26.Location = new Point(8, 96);
            this.label26.Name = "label26";
            this.label26.Size = new Size(81, 21);
            this.label26.TabIndex = 13;
            this.label26.Text = "Löschen (X)";
            this.label26.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label25
            // 
            this.label25.Location = new Point(8, 72);
            this.label25.Name = "label25";
            this.label25.Size = new Size(81, 21);
            this.label25.TabIndex = 12;
            this.label25.Text = "Erstellen (E)";
            this.label25.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label24
            // 
            this.label24.Location = new Point(8, 48);
            this.label24.Name = "label24";
            this.label24.Size = new Size(90, 21);
            this.label24.TabIndex = 11;
            this.label24.Text = "Schreiben (S)";
            this.label24.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label23
            // 
            this.label23.Location = new Point(8, 24);
            this.label23.Name = "label23";
            this.label23.Size = new Size(63, 21);
            this.label23.TabIndex = 10;
            this.label23.Text = "Lesen (L)";
            this.label23.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // zlvEffRollenRechte
            // 
            this.zlvEffRollenRechte.AllowColumnReorder = true;
            this.zlvEffRollenRechte.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.zlvEffRollenRechte.BackColor = SystemColors.Window;
            this.zlvEffRollenRechte.Columns.AddRange(new ColumnHeader[] { this.chRollen, this.chRechte });
            this.zlvEffRollenRechte.ForeColor = SystemColors.ControlText;
            this.zlvEffRollenRechte.FullRowSelect = true;
            this.zlvEffRollenRechte.GridLines = true;
            this.zlvEffRollenRechte.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.zlvEffRollenRechte.HideSelection = false;
            this.zlvEffRollenRechte.Location = new Point(6, 40);
            this.zlvEffRollenRechte.MultiSelect = true;
            this.zlvEffRollenRechte.Name = "zlvEffRollenRechte";
            this.zlvEffRollenRechte.Size = new Size(367, 260);
            this.zlvEffRollenRechte.SpalteAnpassen = true;
            this.zlvEffRollenRechte.TabIndex = 5;
            this.zlvEffRollenRechte.UseCompatibleStateImageBehavior = false;
            this.zlvEffRollenRechte.View = View.Details;
            // 
            // chRollen
            // 
            this.chRollen.Text = "Rollen";
            this.chRollen.Width = 277;
            // 
            // chRechte
            // 
            this.chRechte.Text = "Rechte";
            this.chRechte.Width = 104;
            // 
            // tpProfile
            // 
            this.tpProfile.Controls.Add(this.groupBox1);
            this.tpProfile.Location = new Point(4, 24);
            this.tpProfile.Name = "tpProfile";
            this.tpProfile.Size = new Size(591, 310);
            this.tpProfile.TabIndex = 8;
            this.tpProfile.Text = "Profile";
            this.tpProfile.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = SystemColors.Control;
            this.groupBox1.Controls.Add(this.lvProfilAuswahl);
            this.groupBox1.Controls.Add(this.buProfilHinzufügen);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(591, 310);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // lvProfilAuswahl
            // 
            this.lvProfilAuswahl.Location = new Point(6, 90);
            this.lvProfilAuswahl.Name = "lvProfilAuswahl";
            this.lvProfilAuswahl.Size = new Size(556, 364);
            this.lvProfilAuswahl.TabIndex = 1;
            // 
            // buProfilHinzufügen
            // 
            this.buProfilHinzufügen.Font = new Font("Arial", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.buProfilHinzufügen.ForeColor = Color.FromArgb(0, 192, 0);
            this.buProfilHinzufügen.Location = new Point(553, 16);
            this.buProfilHinzufügen.Name = "buProfilHinzufügen";
            this.buProfilHinzufügen.Size = new Size(30, 30);
            this.buProfilHinzufügen.TabIndex = 0;
            this.buProfilHinzufügen.Text = "+";
            this.buProfilHinzufügen.UseVisualStyleBackColor = true;
            this.buProfilHinzufügen.Click += new EventHandler(this.buProfilHinzufügen_Click);
            // 
            // ucSuchPanel
            // 
            this.ucSuchPanel.AllowMultiSelect = false;
            this.ucSuchPanel.AutomatischeSuche = true;
            this.ucSuchPanel.Dock = DockStyle.Fill;
            this.ucSuchPanel.Location = new Point(0, 45);
            this.ucSuchPanel.Name = "ucSuchPanel";
            this.ucSuchPanel.ProtectedSperre = true;
            this.ucSuchPanel.Size = new Size(388, 647);
            this.ucSuchPanel.SucheBeimStart = true;
            this.ucSuchPanel.TabIndex = 0;
            // 
            // tbUsernummer
            // 
            this.tbUsernummer.BackColor = SystemColors.Window;
            this.tbUsernummer.ForeColor = SystemColors.ControlText;
            this.tbUsernummer.Location = new Point(104, 24);
            this.tbUsernummer.MaxLength = 32767;
            this.tbUsernummer.Name = "tbUsernummer";
            this.tbUsernummer.Size = new Size(88, 21);
            this.tbUsernummer.TabIndex = 50;
            this.tbUsernummer.Validating += new CancelEventHandler(this.tbUsernummer_Validating);
            // 
            // labelNr
            // 
            this.labelNr.Location = new Point(16, 24);
            this.labelNr.Name = "labelNr";
            this.labelNr.Size = new Size(84, 21);
            this.labelNr.TabIndex = 49;
            this.labelNr.Text = "Nummer";
            this.labelNr.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // laVorname
            // 
            this.laVorname.Location = new Point(16, 56);
            this.laVorname.Name = "laVorname";
            this.laVorname.Size = new Size(84, 21);
            this.laVorname.TabIndex = 51;
            this.laVorname.Text = "Vorname";
            this.laVorname.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // laNachname
            // 
            this.laNachname.Location = new Point(16, 88);
            this.laNachname.Name = "laNachname";
            this.laNachname.Size = new Size(84, 21);
            this.laNachname.TabIndex = 53;
            this.laNachname.Text = "Nachname";
            this.laNachname.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbVorname
            // 
            this.tbVorname.BackColor = SystemColors.Window;
            this.tbVorname.ForeColor = SystemColors.ControlText;
            this.tbVorname.Location = new Point(104, 56);
            this.tbVorname.MaxLength = 32767;
            this.tbVorname.Name = "tbVorname";
            this.tbVorname.Size = new Size(284, 21);
            this.tbVorname.TabIndex = 51;
            // 
            // tbNachname
            // 
            this.tbNachname.BackColor = SystemColors.Window;
            this.tbNachname.ForeColor = SystemColors.ControlText;
            this.tbNachname.Location = new Point(104, 88);
            this.tbNachname.MaxLength = 32767;
            this.tbNachname.Name = "tbNachname";
            this.tbNachname.Size = new Size(284, 21);
            this.tbNachname.TabIndex = 52;
            // 
            // label3
            // 
            this.label3.Location = new Point(16, 120);
            this.label3.Name = "label3";
            this.label3.Size = new Size(84, 21);
            this.label3.TabIndex = 65;
            this.label3.Text = "Funktion";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new Point(16, 152);
            this.label4.Name = "label4";
            this.label4.Size = new Size(84, 21);
            this.label4.TabIndex = 66;
            this.label4.Text = "Abteilung";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbFunktion
            // 
            this.tbFunktion.BackColor = SystemColors.Window;
            this.tbFunktion.ForeColor = SystemColors.ControlText;
            this.tbFunktion.Location = new Point(104, 120);
            this.tbFunktion.MaxLength = 32767;
            this.tbFunktion.Name = "tbFunktion";
            this.tbFunktion.Size = new Size(284, 21);
            this.tbFunktion.TabIndex = 54;
            // 
            // pictureHolder1
            // 
            this.pictureHolder1.ArtikelID = 0;
            this.pictureHolder1.BackColor = SystemColors.Window;
            this.pictureHolder1.Context = PictureHolder.PictureContext.None;
            this.pictureHolder1.Cursor = Cursors.Hand;
            this.pictureHolder1.ForeColor = SystemColors.ControlText;
            this.pictureHolder1.Größeändern = true;
            this.pictureHolder1.GrößeAnpassen = false;
            this.pictureHolder1.ImageData = null;
            this.pictureHolder1.Location = new Point(398, 24);
            this.pictureHolder1.Maxbreite = 128;
            this.pictureHolder1.Maxhöhe = 152;
            this.pictureHolder1.Name = "pictureHolder1";
            this.pictureHolder1.Protected = false;
            this.pictureHolder1.RahmenID = null;
            this.pictureHolder1.Size = new Size(167, 215);
            this.pictureHolder1.TabIndex = 73;
            this.pictureHolder1.TabStop = false;
            this.pictureHolder1.Title = "Bild";
            this.pictureHolder1.Zentrieren = true;
            this.pictureHolder1.ContentChanged += new EventHandler(this.pictureHolder1_ContentChanged);
            // 
            // tbAbteilung
            // 
            this.tbAbteilung.BackColor = SystemColors.Window;
            this.tbAbteilung.ForeColor = SystemColors.ControlText;
            this.tbAbteilung.Location = new Point(104, 152);
            this.tbAbteilung.MaxLength = 32767;
            this.tbAbteilung.Name = "tbAbteilung";
            this.tbAbteilung.Size = new Size(284, 21);
            this.tbAbteilung.TabIndex = 55;
            // 
            // anschriftsFeld1
            // 
            this.anschriftsFeld1.Location = new Point(16, 245);
            this.anschriftsFeld1.MarginLabelsTextboxen = 4;
            this.anschriftsFeld1.Name = "anschriftsFeld1";
            this.anschriftsFeld1.Size = new Size(549, 88);
            this.anschriftsFeld1.TabIndex = 83;
            // 
            // gbStammdaten
            // 
            this.gbStammdaten.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbStammdaten.Controls.Add(this.tbUsersprache);
            this.gbStammdaten.Controls.Add(this.zephirLabel3);
            this.gbStammdaten.Controls.Add(this.anschriftsFeld1);
            this.gbStammdaten.Controls.Add(this.tbAbteilung);
            this.gbStammdaten.Controls.Add(this.pictureHolder1);
            this.gbStammdaten.Controls.Add(this.tbFunktion);
            this.gbStammdaten.Controls.Add(this.label4);
            this.gbStammdaten.Controls.Add(this.label3);
            this.gbStammdaten.Controls.Add(this.tbNachname);
            this.gbStammdaten.Controls.Add(this.tbVorname);
            this.gbStammdaten.Controls.Add(this.laNachname);
            this.gbStammdaten.Controls.Add(this.laVorname);
            this.gbStammdaten.Controls.Add(this.labelNr);
            this.gbStammdaten.Controls.Add(this.tbUsernummer);
            this.gbStammdaten.Location = new Point(0, 88);
            this.gbStammdaten.Name = "gbStammdaten";
            this.gbStammdaten.Size = new Size(571, 355);
            this.gbStammdaten.TabIndex = 49;
            this.gbStammdaten.TabStop = false;
            this.gbStammdaten.Text = " Stammdaten";
            // 
            // tbUsersprache
            // 
            this.tbUsersprache.ForeColor = SystemColors.ControlText;
            this.tbUsersprache.Location = new Point(104, 184);
            this.tbUsersprache.MaxLength = 32767;
            this.tbUsersprache.Name = "tbUsersprache";
            this.tbUsersprache.Protected = true;
            this.tbUsersprache.ProtectedSperre = true;
            this.tbUsersprache.ReadOnly = true;
            this.tbUsersprache.Size = new Size(281, 21);
            this.tbUsersprache.TabIndex = 87;
            this.tbUsersprache.TabStop = false;
            // 
            // zephirLabel3
            // 
            this.zephirLabel3.Location = new Point(16, 184);
            this.zephirLabel3.Name = "zephirLabel3";
            this.zephirLabel3.Size = new Size(79, 21);
            this.zephirLabel3.TabIndex = 86;
            this.zephirLabel3.Text = "Sprache";
            this.zephirLabel3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // BenutzerverwaltungsFormular
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.ClientSize = new Size(1008, 729);
            this.Controls.Add(this.ucSuchPanel);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(988, 684);
            this.Name = "BenutzerverwaltungsFormular";
            this.Text = "Benutzerverwaltung";
            this.Controls.SetChildIndex(this.toolStripBase, 0);
            this.Controls.SetChildIndex(this.panelDetails, 0);
            this.Controls.SetChildIndex(this.splitterDetails, 0);
            this.Controls.SetChildIndex(this.buttonpanel, 0);
            this.Controls.SetChildIndex(this.ucSuchPanel, 0);
            this.panelDetails.ResumeLayout(false);
            this.buttonpanel.ResumeLayout(false);
            this.tcBenutzer.ResumeLayout(false);
            this.tpAllgemein.ResumeLayout(false);
            this.gbBenutzer.ResumeLayout(false);
            this.gbKontaktdaten.ResumeLayout(false);
            this.gbKontaktdaten.PerformLayout();
            this.tpVertraulich.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.gbSMTP.ResumeLayout(false);
            this.gbSMTP.PerformLayout();
            this.gbGlobaleRechte.ResumeLayout(false);
            this.gbGrp.ResumeLayout(false);
            this.gbMnd1.ResumeLayout(false);
            this.gbUsr.ResumeLayout(false);
            this.gbUsr1.ResumeLayout(false);
            this.tpMenüs.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.tpGruppen.ResumeLayout(false);
            this.gbGruppen.ResumeLayout(false);
            this.tpBaumansicht.ResumeLayout(false);
            this.gbGrpBaum.ResumeLayout(false);
            this.tpRollenRechte.ResumeLayout(false);
            this.gbRoRe.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tpEffRollenRechte.ResumeLayout(false);
            this.gbEffRoRe.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.tpProfile.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.gbStammdaten.ResumeLayout(false);
            this.gbStammdaten.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
