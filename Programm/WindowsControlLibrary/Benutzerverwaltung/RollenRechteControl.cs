/*
 * Lets the user move roles between two list views and set granted and denied rights for each
 * assigned role. zlvRollen1 lists the roles whose entries are in dictRollenRechte, with their
 * formatted rights in a second column; zlvRollen2 lists all other roles with an empty second
 * column. The move buttons, double-clicks on the list items and the rights checkboxes all update
 * that dictionary and raise RoleChanged. MaskenLaden rebuilds both lists from the dictionary, so
 * callers fill the dictionary through AddRole or ModifyRole first. The checkboxes show the rights
 * of the first selected assigned role and stay protected when no role in zlvRollen1 is selected.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public partial class RollenRechteControl : ZephirUserControl
    {
        #region Klassenvariablen

        /// <summary>
        /// Left edge of zlvRollen2 after the last panel resize; panel1_Resize updates it just
        /// before it raises PanelSizeChanged.
        /// </summary>
        public int ZlvRollen2Left;
        /// <summary>
        /// Rights per assigned role; a role is assigned only while it is a key here, and the items
        /// of zlvRollen1 are kept in step with the keys.
        /// </summary>
        internal Dictionary<Rolle, RolleAccess> dictRollenRechte = new Dictionary<Rolle, RolleAccess>();
        /// <summary>
        /// Backing value of Editiermodus; zlvRollen1_SelectedIndexChanged reads it to decide
        /// whether the checkboxes may be unprotected.
        /// </summary>
        private bool editierModus = false;

        #endregion Klassenvariablen

        #region Konstruktor

        public RollenRechteControl()
        {
            InitializeComponent();

            // Multi-selection is turned on only when a current user exists; without one both lists
            // keep the designer setting.
            if (User.Current != null)
            {
                this.zlvRollen1.MultiSelect = true;
                this.zlvRollen2.MultiSelect = true;
            }
        }

        #endregion Konstruktor

        #region Eigenschaften

        /// <summary>
        /// Hidden from the designer and from serialization so that only runtime code sets it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Editiermodus
        {
            get { return this.editierModus; }
            set
            {
                // Without a current user the value is ignored and the getter keeps returning the
                // old state.
                if (User.Current == null) return;

                this.editierModus = value;
                // Protected is the opposite of edit mode, so the value is inverted once and reused
                // for every control below.
                value = !value;
                zlvRollen1.Protected = value;
                zlvRollen2.Protected = value;
                zbAlleRollen.Protected = value;
                zbKeineRollen.Protected = value;
                zbMinusRolle.Protected = value;
                zbPlusRolle.Protected = value;

                // Only ZephirCheckBox children are protected; the "Alles" buttons are plain
                // Buttons and instead check zlvRollen1.Protected themselves.
                foreach (var c in gbRollenRechte_A.Controls)
                {
                    if (c is ZephirCheckBox)
                    {
                        ((ZephirCheckBox)c).Protected = value;
                    }
                }

                foreach (var c in gbRollenRechte_D.Controls)
                {
                    if (c is ZephirCheckBox)
                    {
                        ((ZephirCheckBox)c).Protected = value;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only caption for the granted-rights group box.
        /// </summary>
        public string SetGbRollenrechte_AText
        {
            set
            {
                this.gbRollenRechte_A.Text = value;
            }
        }

        /// <summary>
        /// Write-only caption for the denied-rights group box.
        /// </summary>
        public string SetGbRollenrechte_DText
        {
            set
            {
                this.gbRollenRechte_D.Text = value;
            }
        }

        #endregion Eigenschaften

        #region Methoden

        /// <summary>
        /// Inserts the role or overwrites its rights, then raises RoleChanged; it never fails and
        /// always returns true, and it does not touch the list views.
        /// </summary>
        public bool AddRole(Rolle Rolle, RolleAccess Rechte)
        {
            if (this.dictRollenRechte.ContainsKey(Rolle))
            {
                // Rolle existiert - Rechte aktualisieren
                this.dictRollenRechte[Rolle] = Rechte;
            }
            else
            {
                //Rolle nicht in Liste vorhanden - hinzufügen
                this.dictRollenRechte.Add(Rolle, Rechte);
            }
            this.OnRoleChanged();
            return true;
        }

        /// <summary>
        /// Returns false and raises no event when the role is not assigned; the list views are not
        /// updated here.
        /// </summary>
        public bool DeleteRole(Rolle Rolle)
        {
            if (this.dictRollenRechte.ContainsKey(Rolle))
            {
                this.dictRollenRechte.Remove(Rolle);
                this.OnRoleChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds both lists from dictRollenRechte between BeginUpdate and EndUpdate so that the
        /// views are not redrawn item by item.
        /// </summary>
        internal void MaskenLaden()
        {
            zlvRollen1.BeginUpdate();
            zlvRollen2.BeginUpdate();
            zlvRollen1.Items.Clear();
            zlvRollen2.Items.Clear();

            foreach (Rolle Rolle in Rolle.Null)
            {
                // The Null role is skipped, so it never appears in either list.
                if (Rolle != Rolle.Null)
                {
                    _ = Rolle.Value;

                    ListViewItem li = new ListViewItem(Rolle.Name);

                    // Assigned roles get their formatted rights in the second column; unassigned
                    // roles get an empty second column, so every item has a sub-item at index 1,
                    // which the move and rights handlers write to.
                    if (dictRollenRechte.TryGetValue(Rolle, out RolleAccess access))
                    {
                        li.SubItems.Add(RolleHelper.Format(access));
                        zlvRollen1.Items.Add(li);
                    }
                    else
                    {
                        li.SubItems.Add("");
                        zlvRollen2.Items.Add(li);
                    }

                    // The Rolle in Tag is how all handlers map a list item back to its dictionary
                    // key.
                    li.Tag = Rolle;
                }
            }
            // Only the first selected item is cleared in each list.
            if (zlvRollen2.SelectedItems.Count > 0)
            {
                zlvRollen2.SelectedItems[0].Selected = false;
            }
            if (zlvRollen1.SelectedItems.Count > 0)
            {
                zlvRollen1.SelectedItems[0].Selected = false;
            }

            // After a reload no role is selected, so every rights checkbox is cleared and
            // protected until a selection in zlvRollen1 unprotects them.
            foreach (var c in gbRollenRechte_A.Controls)
            {
                if (c is ZephirCheckBox check)
                {
                    check.Protected = true;
                    check.Checked = false;
                }
            }

            foreach (var c in gbRollenRechte_D.Controls)
            {
                if (c is ZephirCheckBox check)
                {
                    check.Protected = true;
                    check.Checked = false;
                }
            }

            zlvRollen1.EndUpdate();
            zlvRollen2.EndUpdate();
        }

        /// <summary>
        /// Same upsert as AddRole: overwrites or adds, raises RoleChanged, and always returns true.
        /// </summary>
        public bool ModifyRole(Rolle Rolle, RolleAccess Rechte)
        {
            if (dictRollenRechte.ContainsKey(Rolle))
            {
                // Rolle existiert - Rechte aktualisieren
                dictRollenRechte[Rolle] = Rechte;
            }
            else
            {
                //Rolle nicht in Liste vorhanden - hinzufügen
                dictRollenRechte.Add(Rolle, Rechte);
            }
            OnRoleChanged();
            return true;
        }

        private void OnRoleChanged()
        {
            RoleChanged?.Invoke(this, new EventArgs());
        }

        public void ProtectCheckBoxes()
        {
            // Only protects; when a role is selected it leaves the checkboxes as they are.
            if (zlvRollen1.SelectedItems == null || zlvRollen1.SelectedItems.Count == 0)
            {
                foreach (var c in gbRollenRechte_A.Controls)
                {
                    if (c is ZephirCheckBox)
                    {
                        ((ZephirCheckBox)c).Protected = true;
                    }
                }

                foreach (var c in gbRollenRechte_D.Controls)
                {
                    if (c is ZephirCheckBox)
                    {
                        ((ZephirCheckBox)c).Protected = true;
                    }
                }
            }
        }

        #endregion Methoden

        #region Ereignisse

        /// <summary>
        /// Raised once for every single add, change or delete, so one bulk action over n roles
        /// raises it n times, except zbKeineRollen_Click, which raises it once.
        /// </summary>
        public event EventHandler RoleChanged;
        /// <summary>
        /// Raised at the end of every panel resize, after ZlvRollen2Left has been updated.
        /// </summary>
        public event EventHandler PanelSizeChanged;

        #endregion Ereignisse

        #region Steuerelementereignisse

        /// <summary>
        /// "Alles" in the denied group: sets all four denied flags on every selected assigned role,
        /// replacing any granted flags it had.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (!zlvRollen1.Protected)
            {
                if (zlvRollen1.SelectedItems.Count > 0)
                {
                    RolleAccess Rechte = RolleAccess.Lesen_Erlaubt_Gelehnt | RolleAccess.Schreiben_Erlaubt_Gelehnt | RolleAccess.Erstellen_Erlaubt_Gelehnt | RolleAccess.Löschen_Erlaubt_Gelehnt;

                    // Each ModifyRole call raises RoleChanged, once per selected role.
                    foreach (var li in zlvRollen1.SelectedItems.Cast<ListViewItem>())
                    {

                        li.SubItems[1].Text = RolleHelper.Format(Rechte);
                        ModifyRole(li.Tag as Rolle, Rechte);
                    }

                    // The checkboxes are set by hand to match the new value, since it replaces all
                    // rights at once.
                    cbRoleRead_D.Checked = true;
                    cbRoleWrite_D.Checked = true;
                    cbRoleCreate_D.Checked = true;
                    cbRoleDelete_D.Checked = true;

                    cbRoleRead_A.Checked = false;
                    cbRoleWrite_A.Checked = false;
                    cbRoleCreate_A.Checked = false;
                    cbRoleDelete_A.Checked = false;
                }
            }
        }

        /// <summary>
        /// "Alles" in the granted group: mirror of button1_Click that sets all four granted flags
        /// and clears every denied flag.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (!zlvRollen1.Protected)
            {
                if (zlvRollen1.SelectedItems.Count > 0)
                {
                    RolleAccess AllesErlaubt = RolleAccess.Lesen_Erlaubt | RolleAccess.Schreiben_Erlaubt | RolleAccess.Erstellen_Erlaubt | RolleAccess.Löschen_Erlaubt;

                    foreach (var li in zlvRollen1.SelectedItems.Cast<ListViewItem>())
                    {
                        li.SubItems[1].Text = RolleHelper.Format(AllesErlaubt);
                        ModifyRole(li.Tag as Rolle, AllesErlaubt);
                    }

                    cbRoleRead_D.Checked = false;
                    cbRoleWrite_D.Checked = false;
                    cbRoleCreate_D.Checked = false;
                    cbRoleDelete_D.Checked = false;

                    cbRoleRead_A.Checked = true;
                    cbRoleWrite_A.Checked = true;
                    cbRoleCreate_A.Checked = true;
                    cbRoleDelete_A.Checked = true;
                }
            }

        }

        /// <summary>
        /// Shared by all eight rights checkboxes; the Tag holds the bit to change, 1, 2, 4 or 8 for
        /// granted and 16, 32, 64 or 128 for denied.
        /// </summary>
        private void cbRole_Click(object sender, EventArgs e)
        {
            if (!zlvRollen1.Protected)
            {
                if (zlvRollen1.SelectedItems.Count > 0)
                {
                    ZephirCheckBox checkBox = sender as ZephirCheckBox;
                    byte Bitmaske = Convert.ToByte(checkBox.Tag);

                    foreach (var li in zlvRollen1.SelectedItems.Cast<ListViewItem>())
                    {
                        Rolle Rolle = li.Tag as Rolle;
                        // A role without an entry starts from the enum default of zero.
                        dictRollenRechte.TryGetValue(Rolle, out RolleAccess Rechte);

                        if (checkBox.Checked)
                        {
                            Rechte = (RolleAccess)((byte)Rechte | Bitmaske); //setzt das entsprechende Bit in Rechte (entweder erlaubt/verboten)
                            // Clears the paired bit four places away. Example: Tag 2 gives
                            // (2<<4)|(2>>4) = 32, so granting write clears denied write; Tag 32
                            // gives 512|2, and only the 2 falls inside the byte, so denying write
                            // clears granted write.
                            Rechte = (RolleAccess)((byte)Rechte & ~((Bitmaske << 4) | (Bitmaske >> 4))); //löscht das entgegengesetzte Bit im Bitfield (wenn erlaubt ---> Bittausch um 4 Stellen, Zielbit ist verboten)
                                                                                                          //löscht das entsprechende Bit auf der anderen Seite (z.B. wenn etwas erlaubt ist, wird es nicht mehr verboten)

                            if (Bitmaske == 0x1) //hier müssen die anderen Rechte ausgestellt werden. (ersteres ist hier immer Erlaubt)
                                cbRoleRead_D.Checked = false;
                            else if (Bitmaske == 0x2)
                                cbRoleWrite_D.Checked = false;
                            else if (Bitmaske == 0x4)
                                cbRoleCreate_D.Checked = false;
                            else if (Bitmaske == 0x8)
                                cbRoleDelete_D.Checked = false;
                            else if (Bitmaske == 0x10) //hier müssen die anderen Rechte ausgestellt werden. (ersteres ist hier immer Verboten)
                                cbRoleRead_A.Checked = false;
                            else if (Bitmaske == 0x20)
                                cbRoleWrite_A.Checked = false;
                            else if (Bitmaske == 0x40)
                                cbRoleCreate_A.Checked = false;
                            else if (Bitmaske == 0x80)
                                cbRoleDelete_A.Checked = false;
                        }
                        else
                        {
                            // Unchecking clears only its own bit; the paired bit in the other
                            // group stays as it was.
                            Rechte = (RolleAccess)((byte)Rechte & ~Bitmaske); //löscht das entsprechende Bit in Rechte (entweder erlaubt/verboten)
                        }

                        // The list text and the dictionary are updated for each selected role, so
                        // a multi-selection gets the same change.
                        li.SubItems[1].Text = RolleHelper.Format(Rechte);
                        ModifyRole(Rolle, Rechte);
                    }
                }
            }
        }

        /// <summary>
        /// Moves every unassigned role into zlvRollen1, keeping any rights already stored for it.
        /// </summary>
        private void zbAlleRollen_Click(object sender, EventArgs e)
        {
            if (!zlvRollen2.Protected)
            {
                if (zlvRollen2.Items.Count > 0)
                {
                    zlvRollen1.BeginUpdate();
                    zlvRollen2.BeginUpdate();

                    zlvRollen1.MultiSelect = false;

                    foreach (ListViewItem li in zlvRollen2.Items)
                    {
                        // A dotted placeholder fills the empty rights column so the moved item
                        // shows as assigned without rights.
                        if (li.SubItems.Count == 2 && li.SubItems[1].Text == "")
                        {
                            li.SubItems[1].Text = " .  .  .  .";
                        }

                        zlvRollen2.DeleteItem(li, true);
                        zlvRollen1.Items.Add(li);

                        Rolle Rolle = li.Tag as Rolle;

                        // TryGetValue gives the stored rights or zero, so a newly assigned role
                        // starts with no rights.
                        dictRollenRechte.TryGetValue(Rolle, out RolleAccess Rechte);

                        AddRole(Rolle, Rechte);
                    }

                    if (zlvRollen1.SelectedItems.Count > 0)
                    {
                        zlvRollen1.SelectedItems[0].Selected = false;
                    }

                    zlvRollen1.MultiSelect = true;

                    zlvRollen1.EndUpdate();
                    zlvRollen2.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Moves every assigned role back to zlvRollen2 and empties the dictionary with one
        /// RoleChanged at the end.
        /// </summary>
        private void zbKeineRollen_Click(object sender, EventArgs e)
        {
            if (!zlvRollen1.Protected)
            {
                if (zlvRollen1.Items.Count > 0)
                {
                    zlvRollen1.BeginUpdate();
                    zlvRollen2.BeginUpdate();

                    zlvRollen2.MultiSelect = false;

                    if (zlvRollen1.SelectedItems != null && zlvRollen1.SelectedItems.Count > 0)
                    {
                        zlvRollen1.SelectedItems[0].Selected = false;
                    }

                    // The selection handler is detached while items leave zlvRollen1 and attached
                    // again after EndUpdate, so it does not run during the bulk move.
                    EventHandler tmp = zlvRollen1_SelectedIndexChanged;
                    zlvRollen1.SelectedIndexChanged -= tmp;

                    foreach (ListViewItem li in zlvRollen1.Items)
                    {
                        li.SubItems[1].Text = "";
                        zlvRollen1.DeleteItem(li, true);
                        zlvRollen2.Items.Add(li);
                    }


                    if (zlvRollen2.SelectedItems.Count > 0)
                    {
                        zlvRollen2.SelectedItems[0].Selected = false;
                    }

                    // Clearing the dictionary directly instead of calling DeleteRole per role is
                    // why RoleChanged is raised only once here.
                    this.dictRollenRechte.Clear();
                    this.OnRoleChanged();

                    zlvRollen2.MultiSelect = true;
                    zlvRollen1.EndUpdate();
                    zlvRollen2.EndUpdate();
                    zlvRollen1.SelectedIndexChanged += tmp;
                }
            }
        }

        /// <summary>
        /// Also runs on item activation in zlvRollen1; moves the selected assigned roles to
        /// zlvRollen2 and deletes their rights.
        /// </summary>
        private void zbMinusRolle_Click(object sender, EventArgs e)
        {
            if (!zlvRollen1.Protected)
            {
                if (zlvRollen1.SelectedItems.Count > 0)
                {
                    zlvRollen1.BeginUpdate();
                    zlvRollen2.BeginUpdate();

                    // Earlier selections in zlvRollen2 are cleared so that afterwards only the
                    // moved items are selected there.
                    foreach (ListViewItem li2 in zlvRollen2.SelectedItems)
                    {
                        li2.Selected = false;
                    }

                    // The selection is copied into a list first because moving items changes
                    // SelectedItems while the loop runs; items without a Rolle Tag are left where
                    // they are.
                    var pairs = zlvRollen1.SelectedItems
                    .Cast<ListViewItem>()
                    .Where(lvi => lvi.Tag is Rolle)
                    .Select(lvi => new { ListViewItem = lvi, Rolle = lvi.Tag as Rolle })
                    .ToList();

                    foreach (var pair in pairs)
                    {
                        // DeleteRole raises RoleChanged for each moved role.
                        DeleteRole(pair.Rolle);

                        ListViewItem li = pair.ListViewItem;
                        li.SubItems[1].Text = "";
                        zlvRollen1.DeleteItem(li, true);
                        zlvRollen2.Items.Add(li);
                        li.Selected = true;
                    }

                    if (zlvRollen1.SelectedItems.Count > 0)
                    {
                        zlvRollen1.SelectedItems[0].Selected = false;
                    }

                    zlvRollen1.EndUpdate();
                    zlvRollen2.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Also runs on item activation in zlvRollen2; moves the selected unassigned roles to
        /// zlvRollen1, where they stay selected.
        /// </summary>
        private void zbPlusRolle_Click(object sender, EventArgs e)
        {
            
            if (!zlvRollen2.Protected)
            {
                if (zlvRollen2.SelectedItems.Count > 0)
                {
                    zlvRollen1.BeginUpdate();
                    zlvRollen2.BeginUpdate();

                    foreach (ListViewItem li2 in zlvRollen1.SelectedItems)
                    {
                        li2.Selected = false;
                    }

                    // Copied into a list for the same reason as in zbMinusRolle_Click, since
                    // moving items changes the selection collection.
                    var pairs = zlvRollen2.SelectedItems
                   .Cast<ListViewItem>()
                   .Where(lvi => lvi.Tag is Rolle)
                   .Select(lvi => new { ListViewItem = lvi, Rolle = lvi.Tag as Rolle })
                   .ToList();
                    foreach (var pair in pairs)
                    {
                        ListViewItem li = pair.ListViewItem;

                        if (li.SubItems.Count == 2 && li.SubItems[1].Text == "")
                        {
                            li.SubItems[1].Text = ".  .  .  .";
                        }

                        zlvRollen2.DeleteItem(li, true);
                        zlvRollen1.Items.Add(li);
                        li.Selected = true;

                        Rolle Rolle = pair.Rolle;
                        // A role from zlvRollen2 normally has no entry, so it is added with zero
                        // rights; an existing entry would be kept.
                        dictRollenRechte.TryGetValue(Rolle, out RolleAccess Rechte);

                        AddRole(Rolle, Rechte);
                    }

                    if (zlvRollen2.SelectedItems.Count > 0)
                    {
                        zlvRollen2.SelectedItems[0].Selected = false;
                    }
                    zlvRollen1.EndUpdate();
                    zlvRollen2.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Shows the rights of the first selected assigned role in both checkbox groups.
        /// </summary>
        private void zlvRollen1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Direct cast: the control must sit in an MdiToolbarForm, otherwise this handler
            // throws.
            MdiToolbarForm parent = (MdiToolbarForm)this.ParentForm;
            bool bCtrlState = parent.IsLoading;
            // IsLoading is set while checkboxes are changed from code and then set back to its
            // earlier value rather than to false, so an outer load already in progress stays
            // marked.
            parent.IsLoading = true;

            if (zlvRollen1.SelectedItems != null && zlvRollen1.SelectedItems.Count > 0)
            {
                Rolle Rolle = zlvRollen1.SelectedItems[0].Tag as Rolle;
                // A role with no entry shows zero, which leaves every checkbox unchecked.
                dictRollenRechte.TryGetValue(Rolle, out RolleAccess Rechte);

                cbRoleRead_A.Checked = (Rechte & RolleAccess.Lesen_Erlaubt) == RolleAccess.Lesen_Erlaubt;
                cbRoleWrite_A.Checked = (Rechte & RolleAccess.Schreiben_Erlaubt) == RolleAccess.Schreiben_Erlaubt;
                cbRoleCreate_A.Checked = (Rechte & RolleAccess.Erstellen_Erlaubt) == RolleAccess.Erstellen_Erlaubt;
                cbRoleDelete_A.Checked = (Rechte & RolleAccess.Löschen_Erlaubt) == RolleAccess.Löschen_Erlaubt;

                cbRoleRead_D.Checked = (Rechte & RolleAccess.Lesen_Erlaubt_Gelehnt) == RolleAccess.Lesen_Erlaubt_Gelehnt;
                cbRoleWrite_D.Checked = (Rechte & RolleAccess.Schreiben_Erlaubt_Gelehnt) == RolleAccess.Schreiben_Erlaubt_Gelehnt;
                cbRoleCreate_D.Checked = (Rechte & RolleAccess.Erstellen_Erlaubt_Gelehnt) == RolleAccess.Erstellen_Erlaubt_Gelehnt;
                cbRoleDelete_D.Checked = (Rechte & RolleAccess.Löschen_Erlaubt_Gelehnt) == RolleAccess.Löschen_Erlaubt_Gelehnt;

                // The checkboxes are unprotected only in edit mode and only when they are still
                // protected.
                if (Editiermodus && this.cbRoleRead_A.Protected)
                {
                    foreach (var c in gbRollenRechte_A.Controls)
                    {
                        if (c is ZephirCheckBox)
                        {
                            ((ZephirCheckBox)c).Protected = false;
                        }
                    }

                    foreach (var c in gbRollenRechte_D.Controls)
                    {
                        if (c is ZephirCheckBox)
                        {
                            ((ZephirCheckBox)c).Protected = false;
                        }
                    }
                }
            }
            else if (zlvRollen1.FocusedItem != null && !cbRoleRead_A.Protected)
            {
                // Runs when the selection is empty but a focused item is left and the checkboxes
                // are still editable; they are cleared and protected again.
                foreach (var c in gbRollenRechte_A.Controls)
                {
                    if (c is ZephirCheckBox check)
                    {
                        check.Checked = false;
                        check.Protected = true;
                    }
                }

                foreach (var c in gbRollenRechte_D.Controls)
                {
                    if (c is ZephirCheckBox check)
                    {
                        check.Checked = false;
                        check.Protected = true;
                    }
                }
            }
            parent.IsLoading = bCtrlState;
        }

        private void panel1_Resize(object sender, EventArgs e)
        {
            // Splits the panel width between the two lists after taking off the button column and
            // a 20-pixel gap. Example: a width of 485 with 28-pixel buttons gives (485 - 28 - 20)
            // / 2 = 218 after integer division.
            int w = (panel1.Width - zbAlleRollen.Width - 20) / 2;
            zlvRollen1.Size = new System.Drawing.Size(w, zlvRollen1.Height);
            zlvRollen2.Size = new System.Drawing.Size(w, zlvRollen2.Height);
            // zlvRollen2 is docked right, so a new width moves its left edge; in the example it
            // ends at 485 - 218 = 267.
            ZlvRollen2Left = zlvRollen2.Left;
            PanelSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Steuerelementereignisse
    }
}
