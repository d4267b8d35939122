/*
 * A WinForms TabControl that lets each user profile rearrange, add, rename and delete tab pages,
 * and keeps the page order in the tabcontrolorder table under the control's GUID and the profile
 * ID. Customizing starts in the hiding ResumeLayout. When a user is logged in and Customizable is
 * set, it captures the form, profile and connection, loads custom pages, applies any stored order
 * and attaches a right-click menu. The menu handlers act on the page saved in helppage by the last
 * mouse-up and pass page creation, renaming and deletion to a KarteiManagement built for each
 * call. The customTcOrder flag decides whether those changes also adjust the stored order rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;

using System.Xml.Serialization;
using System.Xml.Schema;



using DatabaseLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Interfaces;
using Daten;
using CustomizingModul.Controls;
using System.IO.Pipes;
using System.Security.AccessControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.SpecialControls;


namespace WindowsControlLibrary.BaseControls
{
    using Benutzerverwaltung;

    public partial class FenvitoTabControl : TabControl
    {
        public FenvitoTabControl()
        {
            // The designer half sets the control font to 12-pixel Arial inside a suspended layout.
            InitializeComponent();
            User sys_eig = User.Current;
        }

        /// <summary>
        /// Starts as a random GUID so that access without a user, as in the designer, still works.
        /// The setter replaces it with the assigned value, which then keys every order row this
        /// class reads or writes.
        /// </summary>
        private System.Guid controlGuid = System.Guid.NewGuid();

        [System.ComponentModel.Browsable(false)]
        public System.Guid ControlGuid {
            get {
                // With a user logged in, reading throws until the setter has run, so order rows
                // are never read or written under the random key. Without a user, the random field
                // is returned.
                if (Benutzerverwaltung.User.Current != null && !guidGenerated) { throw new Exception(Sprachtools.Translate("Die FenvitoTabControl-ControlGuid wurde noch nicht über den Designer zugewiesen!")); }
                return this.controlGuid; 
            }
            set { guidGenerated = true; controlGuid = value; }
        }
        private ContextMenu tabPageContextMenu;
        private DbConnection dbConn;
        private ICustomizingForm baseForm;
        /// <summary>
        /// Page under the cursor at the last mouse-up that hit a tab header. The rename and delete
        /// handlers act on it.
        /// </summary>
        private TabPage helppage;
        private bool customizable = false;
        /// <summary>
        /// Set once a stored order has been loaded or saved. While it is true, deleting or adding a
        /// page also adjusts the order rows.
        /// </summary>
        private bool customTcOrder = false;
        private bool guidGenerated = false;
        /// <summary>
        /// Only TabControl_Anpassen sets this, and SaveTabControlOrder does nothing while it is
        /// false.
        /// </summary>
        private bool tcOrderWasChanged = false;
        /// <summary>
        /// profileID and dbConn are filled in ResumeLayout, so the order methods depend on that
        /// customizing path having run first.
        /// </summary>
        private int profileID;

        public event EventHandler OnTabChangedWhenTabHaveAnError;

        /// <summary>
        /// With DefaultValue false, the designer does not serialize the property while it is off.
        /// The value takes effect when ResumeLayout runs.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Aktiviert das Customizing für dieses TabControl.")]
        public bool Customizable
        {
            get { return customizable; }
            set { customizable = value; }
        }

        public new TabPage SelectedTab {
            get { return base.SelectedTab; }
            set { base.SelectedTab = value; }
        }

        protected virtual void ContextMenuHinzufügen()
        {
            if (this != null)
            {
                this.tabPageContextMenu = new ContextMenu();

                // Because the mouse-up handler rebuilds the menu, this single item is all the menu
                // holds only until the first mouse-up lands on a tab header.
                this.MouseUp += new MouseEventHandler(this.TabControl_MouseUp);

                this.tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarten anordnen"), new EventHandler(this.TabControl_Anpassen));
            }

        }

        protected virtual void DeleteTabControlOrder()
        {
            try
            {
                // Removes every row of this control for the current profile, so the next load
                // falls back to the designer order. A failure is reported and the connection
                // rolled back.
                dbConn.DeleteMultipleRows("tabcontrolorder", "ProfileID=" + profileID.ToString() + " AND aTabControlGuid='" + ControlGuid + "'");
            }
            catch (Exception exc)
            {
                VerweisManager.SendeAusnahme(exc);
                dbConn.Rollback();
            }
        }

        protected virtual void LoadTabControlOrder()
        {
            // Gives distinct page names ordered by their lowest stored index. For example, rows
            // (B,0), (A,1), (C,2) give B, A, C.
            IList _iL = DbConnection.Current.getSingleColumn_Raw("SELECT aTabPage FROM tabcontrolorder WHERE aTabControlGuid='" + this.ControlGuid + "' AND ProfileID=" + profileID + " GROUP BY aTabPage ORDER BY MIN(TabIndex)");


            //Wenn in der DB nichts vorhanden, return
            if (_iL.Count == 0)
            { return; }

            //Wenn die Anzahl unterschiedlich ist, lösche die Einträge in der DB, da dies nur bedeutet, dass eine Karteikarte gelöscht wurde
            if (_iL.Count != TabCount)
            {
                DeleteTabControlOrder();
                return;
            }

            this.customTcOrder = true;

            //Gehe alle Seiten durch und prüfe ob alle TCs in der anderen TC Liste exisiteren.
            int i, matches;
            i = 0;
            matches = 0;
            // For each current page, counts how many stored names equal its Name. Grouping makes
            // stored names distinct, so each page adds at most one. Example: pages A, B, C with
            // stored C, A, D give 2 matches, fewer than 3, so the order is discarded.
            for (i = 0; i < _iL.Count; i++)
            {
                foreach (string sLbl in _iL)
                {
                    if (this.TabPages[i].Name == sLbl)
                    {
                        matches++;
                    }
                }
            }

            if (matches < _iL.Count)
            {
                DeleteTabControlOrder();
                return;
            }

            // Here TabCount equals the stored count, so each name fills exactly one slot in stored
            // order.
            string[] tmpList = new string[TabCount];
            i = 0;
            foreach (string tpName in _iL)
            {
                tmpList[i] = tpName;
                i++;
            }

            //Falls geprüfte Seiten exisiteren, setze die Reihenfolge
            SetTabPageOrder(tmpList);

        }

        /// <summary>
        /// Because this hides rather than overrides, it runs only when called through a reference
        /// typed as FenvitoTabControl. Calls through Control or TabControl skip the customizing.
        /// </summary>
        new public void ResumeLayout(bool PerformLayout)
        {
            base.ResumeLayout(PerformLayout);
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            if (null != customizable && true == customizable)
            {
                // baseform setzen
                this.baseForm = (ICustomizingForm)this.FindForm();
                this.profileID = Benutzerverwaltung.User.Current.Profile.ID;
                this.dbConn = DbConnection.Current;

                // Custom pages are loaded before the order is read, because LoadTabControlOrder
                // compares the stored count with a TabCount that includes those pages.
                this.KarteikartenLaden();
                this.LoadTabControlOrder();
                this.ContextMenuHinzufügen();
            }
        }

        protected virtual void SaveTabControlOrder()
        {
            if (false == tcOrderWasChanged)
            {
                return;
            }
            this.customTcOrder = true;

            //Wenn noch keine Tab Order in der DB vorhanden ist, speichere diese
            if (Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM tabcontrolorder t, user u WHERE t.aTabControlGuid='" + ControlGuid + "' AND t.ProfileID=" + profileID)) == 0)
            {
                // On the first save for this control and profile, one row is written per page with
                // its current position as index. For example, pages B, A, C give rows (0,B),
                // (1,A), (2,C).
                for (int i = 0; i < TabCount; i++)
                {
                    this.dbConn.InsertValues("tabcontrolorder", new Parameter[] {
                    new Parameter("aTabControlGuid",ControlGuid.ToString()),
                    new Parameter("ProfileID",profileID),
                    new Parameter("Tabindex",i),
                    new Parameter("aTabPage",TabPages[i].Name)
                    });
                }
                return;
            }

            //Falls schon welche vorhanden sind, update diese
            for (int i = 0; i < TabCount; i++)
            {
                // Existing rows are rewritten by index, so only positions that already have a row
                // receive the new name.
                this.dbConn.UpdateValues("tabcontrolorder", "ProfileID=" + profileID + " AND aTabControlGuid='" + ControlGuid + "' AND TabIndex=" + i,
                    new Parameter[] { new Parameter("aTabPage", this.TabPages[i].Name) });
            }
        }

        protected virtual void SetTabPageOrder(string[] Orderarray)
        {
            // Kept so the current page can be selected again after the pages are reassigned below.
            TabPage selected = this.SelectedTab;

            //Erstelle einen TabPage-Array
            TabPage[] tabarr = new TabPage[this.TabCount];

            //Initialisiere die TabPage-Elemente im Array
            for (int i = 0; i < Orderarray.Length; i++)
            {
                // A name with no matching page leaves a new empty page, titled with that name, in
                // its slot. Orderarray must hold exactly TabCount names: a longer array overruns
                // tabarr, and a shorter one is overrun by the next loop.
                tabarr[i] = new TabPage(Orderarray[i]);
            }

            //Lese die Karteikarten in das Array ein
            for (int i = 0; i < TabCount; i++)
            {
                // Slots are matched on Name, not on the visible Text. If two pages share a name,
                // the later one takes the slot.
                foreach (TabPage tp in this.TabPages)
                {
                    if (tp.Name == Orderarray[i])
                    {
                        tabarr[i] = tp;
                    }
                }
            }

            //Lösche alle Karteikartentitel im TabControl und ersetze sie mit den Sortierten
            for (int i = 0; i < this.TabCount; i++)
            {
                this.TabPages[i] = tabarr[i];
            }

            this.SelectedTab = selected;

        }

        protected virtual void KarteikartenLaden()
        {
            // Uses the controlGuid field rather than ControlGuid, so the getter's assignment check
            // does not apply. baseForm must already have been set by ResumeLayout.
            var ZTCManager = new KarteiManagement(this, this.controlGuid.ToString(), baseForm.Customizing.DynamsicheFelder);

            ZTCManager.KarteikartenLaden();
        }
        
        protected virtual void Karteikarte_delete(object sender, EventArgs e)
        {
            if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie die Karteikarte \"{0}\" wirklich löschen?", this.helppage.Text), Sprachtools.Translate("Karteikarte löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)//Frage den Anwender ob die Karteikarte wirklich gelöscht werden soll
            {
                return;
            }
            if (this.customTcOrder == true)
            {
                // Removes the page's row and shifts every later index down by one, using the
                // page's position before KarteiManagement removes it. Example: with A, B, C, D,
                // deleting B at index 1 moves C to 1 and D to 2. Apostrophes in the name are
                // doubled to fit the quoted literal.
                DbConnection.Current.nonquery("DELETE FROM tabcontrolorder WHERE aTabControlGuid='" + this.ControlGuid + "' AND ProfileID=" + this.profileID + " AND aTabPage='" + (this.helppage.Name ?? string.Empty).Replace("'", "''") + "'");
                DbConnection.Current.nonquery("UPDATE tabcontrolorder SET Tabindex=Tabindex-1 WHERE aTabControlGuid='" + this.ControlGuid + "' AND ProfileID=" + this.profileID + " AND Tabindex>" + this.TabPages.IndexOf(this.helppage));
            }
            var ZTCManager = new KarteiManagement(this, this.controlGuid.ToString(), baseForm.Customizing.DynamsicheFelder);

            ZTCManager.Karteikarte_delete(this.helppage);

        }
        protected virtual void Karteikarte_Umbenennen(object sender, EventArgs e)
        {
            try
            {
                var ZTCManager = new KarteiManagement(this, this.controlGuid.ToString(), baseForm.Customizing.DynamsicheFelder);
                // The dialog is pre-filled with the page's current text. Any exception in the
                // lookup, the dialog or the rename ends in the same duplicate-name message.
                using (Form Dialog = new ControlDialog(ZTCManager.Karteikarte_GetText(this.helppage)))
                {
                    if (Dialog.ShowDialog(this) == DialogResult.OK)
                    {

                        ZTCManager.Karteikarte_Umbenennen(this.helppage, (Dialog as IControlDialog).getTextBox());
                    }
                }
            }
            catch
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Kartei konnte nicht umbenannt werden. Bitte prüfen sie auf bereits existierende Karteinamen."));
            }
        }

        protected virtual void TabControl_Anpassen(object sender, EventArgs e)
        {
            using (TabControlEditor tabeditor = new TabControlEditor(this))
            {
                if (tabeditor.ShowDialog(this) == DialogResult.OK)
                {
                    // PageOrderArray must hold one page Name per page, in the new order.
                    this.SetTabPageOrder(tabeditor.PageOrderArray);
                    // Must be set before saving, since SaveTabControlOrder returns at once while
                    // it is false.
                    this.tcOrderWasChanged = true;
                    this.SaveTabControlOrder();
                }
            }

        }

        protected virtual void TabControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            var ZTCManager = new KarteiManagement(this, this.controlGuid.ToString(), baseForm.Customizing.DynamsicheFelder);
            // Finds which tab header, if any, lies under the mouse position.
            TabPage tempTabPage = ZTCManager.LadeTabPage(new System.Drawing.Point(e.X, e.Y));

            if (tempTabPage != null)
            {
                this.helppage = tempTabPage;

                // Rebuilt on each mouse-up over a tab header. A mouse-up elsewhere leaves both the
                // previous items and the previous helppage in place.
                tabPageContextMenu.MenuItems.Clear();

                // Arranging needs at least two pages, so with a single page the item is shown
                // disabled.
                if (this.TabPages.Count > 1)
                {
                    tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarten anordnen"), new EventHandler(this.TabControl_Anpassen));
                }
                else
                {
                    tabPageContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Karteikarten anordnen"))
                    {
                        Enabled = false
                    });
                }

                if (this.customizable == true)
                {
                    tabPageContextMenu.MenuItems.Add(new MenuItem("-"));


                    // Only pages whose Tag is the string kundenspezifisch can be renamed or
                    // deleted. Equals on the literal is false for a null or non-string Tag.
                    if ("kundenspezifisch".Equals(tempTabPage.Tag))
                    {
                        tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarte umbenennen"), new EventHandler(this.Karteikarte_Umbenennen));
                        tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarte löschen"), new EventHandler(this.Karteikarte_delete));
                    }

                    else
                    {
                        tabPageContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Karteikarte umbenennen"))
                        {
                            Enabled = false
                        });
                        tabPageContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Karteikarte löschen"))
                        {
                            Enabled = false
                        });
                    }

                    tabPageContextMenu.MenuItems.Add(new MenuItem("-"));

                    tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Neue Karteikarte anlegen"), new EventHandler(this.TabControl_newTab));
                }
            }
            //Prüfe ob die rechte Maustaste gedrück wurde
            if (e.Button == MouseButtons.Right)
            {
                //contextMene anzeigen
                this.tabPageContextMenu.Show(this, new System.Drawing.Point(e.X, e.Y));
            }
        }

        protected virtual void TabControl_newTab(object sender, EventArgs e)
        {
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            var ZTCManager = new KarteiManagement(this, this.controlGuid.ToString(), baseForm.Customizing.DynamsicheFelder);

            // A null result means no page was created; it only matters when an order is stored.
            TabPage NewTabPage = ZTCManager.neueKartei();
            //Falls man eine neue Karteikarte angelegt hat, schreibe die Änderung in die DB, damit der User seine angepasste Reihenfolge behällt.
            if (this.customTcOrder == true)
            {
                if (NewTabPage == null)
                {
                    return;
                }
                // Adding this row makes the stored count match TabCount again, so the next
                // LoadTabControlOrder keeps the order instead of deleting it.
                this.dbConn.InsertValues("tabcontrolorder", new Parameter[] {
                    new Parameter("aTabControlGuid", ControlGuid.ToString()),
                    new Parameter("ProfileID", profileID),
                    new Parameter("Tabindex", TabPages.IndexOf(NewTabPage)),
                    new Parameter("aTabPage", NewTabPage.Name)
                    });
            }
        }

        public void CallOnTabChangedWhenTabHaveAnError()
        {
            // With no handler attached, nothing is raised.
            if (this.OnTabChangedWhenTabHaveAnError != null)
            {
                OnTabChangedWhenTabHaveAnError(this, new EventArgs());
            }
        }

    }
}
