/*
 * Picker control that selects a user by record ID and shows the user's full name in tbBezeichnung
 * and user number in tbCode. Benutzer, User_ID and the DatensatzID setter all pass through the
 * UserID setter, which stores datensatzID, rebuilds the cached User, fills both text boxes and
 * raises OnAuswahlGeändert. If the loaded User does not carry the requested ID, the setter reads
 * the user table directly and, with PersonalKompatibilität set, falls back to the personal table.
 * PickerValidating resolves a typed code to an ID, and Suchen assigns the user chosen in a dialog
 * through Benutzer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class UserPicker : BasePicker2
    {
        /// <summary>
        /// Cached User for the current ID; the UserID setter replaces it on every assignment.
        /// </summary>
        public Benutzerverwaltung.User user;

        private System.ComponentModel.IContainer components = null;

        public UserPicker(): base(false)
        {
            InitializeComponent();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Benutzerverwaltung.User Benutzer
        {
            get
            {
                if (!DatabaseLibrary.Base.DatensatzToolkit.IsValidID(datensatzID)) return null;
                // Returns the cached object as is, so it stays in step with datensatzID only
                // because the UserID setter rebuilds it.
                return user ??= new Benutzerverwaltung.User(datensatzID, false);
            }
            set
            {
                user = value;
                // UserID rebuilds user from the ID, so the object assigned above is replaced; null
                // is passed on as ID 0.
                UserID = (value == null) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// sorgt dafür, dass alle Benutzer in der Kompatibilitätstabelle personal mit aufgenommen werden; Funktioniert für GET und SET und holt erforderliche Benutzer auch automatisch
        /// obwohl sie nicht in der Hauptbenutzertabelle vorliegen
        /// </summary>
        public bool PersonalKompatibilität { get; set; } = false;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override int DatensatzID { set => UserID = value; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int UserID
        {
            get
            {
                // Invalid IDs are reported as -1, not as the stored value.
                if (!DatabaseLibrary.Base.DatensatzToolkit.IsValidID(datensatzID)) return -1;

                return datensatzID;
            }
            set
            {
                // Captured before overwriting so the direct table lookup is skipped when the same
                // ID is set again.
                bool IDGeändert = (datensatzID != value);

                datensatzID = value;

                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(datensatzID)) user = new Benutzerverwaltung.User(datensatzID, false);
                else user = null;

                // E.g. value 5 loads a User with ID 5, which fills the boxes from VollName and
                // UserNummer without any query.
                if (user != null && user.ID == value)
                {
                    tbBezeichnung.Text = user.VollName;
                    tbCode.Text = user.UserNummer;

                    OnAuswahlGeändert();
                    return;
                }

                // Same ID without a matching User leaves the display unchanged and raises no
                // event.
                if (!IDGeändert) return;

                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(value))
                {
                    DatabaseLibrary.DbConnection dbConn = User.Datenbankverbindung;
                    // Row columns: [0] trimmed full name, [1] type ID, [2] linked record ID, [3]
                    // user number.
                    System.Collections.IList list = dbConn.getSingleRow_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " TRIM(CONCAT(aVName,' ',aName)),eTyp,PersID,aUsernummer FROM " + User.table + $" WHERE UserID={value}");

                    if (PersonalKompatibilität)
                    {
                        // Treats value as a PersID and supplies the constant type '2' and the
                        // personnel Nummer as code.
                        if (list == null || list.Count == 0) list = dbConn.getSingleRow_Raw("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " TRIM(CONCAT(aVName,' ',aName)),'2',PersID,Nummer FROM personal" + $" WHERE PersID={value}");
                    }

                    if (list != null && list.Count > 0)
                    {
                        string? NameFehlt = null;
                        Benutzertyp Typ = Benutzertyp.GetByID(Convert.ToInt32(list[1]));

                        // For these three types the name is reread from the linked table; e.g.
                        // type Lieferant with list[2] = 7 takes aFirm1 and aFirm2 from the kunden
                        // row with KundenID 7.
                        if (Typ == Benutzertyp.Mitarbeiter) NameFehlt = $"aVName,' ',aName)) FROM personal WHERE PersID={list[2]}";
                        else if (Typ == Benutzertyp.Lieferant) NameFehlt = $"aFirm1,' ',aFirm2)) FROM kunden WHERE KundenID={list[2]}";
                        else if (Typ == Benutzertyp.Leiharbeiter) NameFehlt = $"aVName,' ',aName)) FROM leiharbeiter WHERE LeihArbID={list[2]}";

                        if (NameFehlt != null) list[0] = dbConn.getScalar("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " TRIM(CONCAT(" + NameFehlt);

                        tbBezeichnung.Text = (list[0] == null) ? "" : list[0].ToString();
                        tbCode.Text = Convert.ToString(list[3]);

                        OnAuswahlGeändert();
                        return;
                    }
                }

                // Reached for invalid IDs or when no row was found; the change event is still
                // raised.
                Empty();

                OnAuswahlGeändert();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int? User_ID
        {
            get
            {
                if (!DatabaseLibrary.Base.DatensatzToolkit.IsValidID(datensatzID)) return null;

                return datensatzID;
            }
            // Null or invalid values become 0.
            set { UserID = DatabaseLibrary.Base.DatensatzToolkit.IsValidID(value) ? value.Value : 0; }
        }



        #region Events

        protected override void PickerValidating()
        {
            // An empty code is only cleared when AllowEmpty is set; otherwise the code is resolved
            // through User.Exists, whose result becomes the ID.
            if (tbCode.Text != "" || !AllowEmpty)
            {
                UserID = Benutzerverwaltung.User.Exists(tbCode.Text);
                return;
            }

            Benutzer = null;
        }

        /// <summary>
        /// Users with Admin rights and the Deaktivieren permission on System_Benutzer_Admin get the
        /// management form; all others get the plain selection dialog. Returns true only on OK.
        /// </summary>
        protected override bool Suchen()
        {
            using IBenutzerauswahl frm = (!Benutzerverwaltung.User.Current.Rechte.HasPermission(RechteAccess.Admin) || !WindowsControlLibrary.Benutzerverwaltung.User.Current.RollePermission(Rolle.System_Benutzer_Admin, RolleAccess.Deaktivieren))
                    ? new BenutzerauswahlDialog(user, false)
                    : new BenutzerverwaltungsFormular(user, true);


            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                Benutzer = frm.AusgewählterUser;
                return true;
            }
            return false;
        }

        #endregion

        #region Vom WindowsFormsDesigner generierter Code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
            this.SuspendLayout();
            // 
            // buSuchen
            // 
            this.buSuchen.Size = new System.Drawing.Size(19, 20);
            // 
            // tbBezeichnung
            // 
            this.tbBezeichnung.Size = new System.Drawing.Size(161, 21);
            // 
            // UserPicker
            // 
            this.Name = "UserPicker";
            this.Size = new System.Drawing.Size(280, 20);
            ((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region required code to override basecontrol

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
