/*
 * Controls which items of a WinForms menu each user may see. The menu structure is stored as text
 * in menuliste, one line per item, where a trailing ">" opens a submenu and each "<" closes one
 * level. ExpandMenuList turns these lines into full paths such as "A\B"; the index of a path in
 * menu_list is its bit index in ba. The constructor loads the version ID and bit array from the
 * user table, PrepareMenu applies the bits to Visible, BuildTree mirrors them into a checked
 * TreeView, and Save writes the bits back. curr_path is shared by the recursive helpers as the
 * current parent path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using System.Collections;

namespace WindowsControlLibrary.Benutzerverwaltung {


    public class MenuVerwaltung {
        User user;
        DbConnection dbConn;
        /// <summary>
        /// After expansion each entry is a full backslash path; its position is the index of its
        /// bit in ba.
        /// </summary>
        internal List<String> menu_list;
        internal BitArray ba;
        /// <summary>
        /// Set whenever a menu item has no entry in menu_list, and never cleared, so it stays true
        /// for the rest of the instance's life.
        /// </summary>
        private bool bNeedRebuild = false;
        /// <summary>
        /// Used as the tree node Tag for items that have no stored bit.
        /// </summary>
        private int counter = -1;
        internal byte[] byteArray;
        private int versID;
        private String curr_path;


        /// <summary>
        /// GetBytes with a null buffer returns the column's length, which sizes byteArray. Without
        /// a row or with an empty array, menu_list and ba stay null, and InitMenuList must create
        /// them before the other methods are used.
        /// </summary>
        public MenuVerwaltung(User User) {
            user = User;
            dbConn = user.Datenbankverbindung;
            DataReaderEx dre;
            using (dre = dbConn.getResultReaderEx("SELECT MenuVersID,MenuBitArray FROM " + user.table + " WHERE UserID=" + user.UserID.ToString())) {
                int arrlen = 0;
                if (dre != null && dre.Read()) {
                    versID = dre.GetInt32(0);
                    arrlen = Convert.ToInt32(dre.GetBytes(1, 0, null, 0, 0));
                    byteArray = new byte[arrlen];
                    dre.GetBytes(1, 0, byteArray, 0, arrlen);
                    // BitArray takes bits from each byte starting at the lowest bit, so bit i is
                    // bit i%8 of byte i/8, giving 8 bits per stored byte.
                    ba = new BitArray(byteArray);
                }

                if (arrlen > 0) {
                    menu_list = new List<String>(arrlen);
                    Load_ExpandMenuList(versID);
                }
            }
        }


        public List<String> MenüListe {
            get {
                return this.menu_list;
            }
        }

        public int ID {
            get {
                return versID;
            }
            set {
                versID = value;
            }
        }

        #region MenüStrukturVerwaltung

        /// <summary>
        /// Without BSave the method returns 0. With BSave, the lines are joined with "\n" and
        /// inserted into Menuliste, and the value from InsertValues_ID is returned.
        /// </summary>
        public int BuildMenuList(Menu.MenuItemCollection MIC, bool BSave) {
            menu_list.Clear();
            foreach (MenuItem MI1 in MIC) {
                menu_list.Add(MI1.Text);
                if (MI1.MenuItems.Count > 0)
                    BuildMenuList_1(MI1.MenuItems);
            }
            if (BSave) {
                String s = "";
                foreach (String ss in menu_list)
                    s += ss + "\n";
                s = s.TrimEnd(new char[] { '\n' });
                return dbConn.InsertValues_ID("Menuliste", new Parameter("Liste", s));
            }
            return 0;
        }

        /// <summary>
        /// Appends "&gt;" to the parent's line, adds the children (skipping "-" separators), then
        /// appends "&lt;" to the last line added. A menu A with children B and C, where C has child
        /// D, gives "A&gt;", "B", "C&gt;", "D&lt;&lt;".
        /// </summary>
        private void BuildMenuList_1(Menu.MenuItemCollection MIC) {
            menu_list[menu_list.Count - 1] += ">";
            foreach (MenuItem MI1 in MIC) {
                if (MI1.Text == "-") continue;
                menu_list.Add(MI1.Text);
                if (MI1.MenuItems.Count > 0) {
                    curr_path += "\\" + MI1.Text;
                    BuildMenuList_1(MI1.MenuItems);
                }
            }
            menu_list[menu_list.Count - 1] += "<";
        }

        /// <summary>
        /// Each item's bit sets the node's Checked state and its index goes into Tag; an item
        /// missing from menu_list gets Tag -1 and marks a rebuild. curr_path is reset for each
        /// top-level item.
        /// </summary>
        public void BuildTree(Menu.MenuItemCollection MIC, TreeView TreeView) {
            int pos;
            foreach (MenuItem MI1 in MIC) {
                curr_path = MI1.Text;
                TreeNode TN1;
                TN1 = new TreeNode(MI1.Text);
                pos = menu_list.IndexOf(curr_path);
                if (pos > -1) {
                    TN1.Checked = ba[pos];
                    TN1.Tag = pos;
                }
                else {
                    TN1.Tag = counter;
                    this.bNeedRebuild = true;
                }
                TreeView.Nodes.Add(TN1);
                if (MI1.MenuItems.Count > 0)
                    BuildTree_1(MI1.MenuItems, TreeView.Nodes[TreeView.Nodes.Count - 1]);
            }
        }

        /// <summary>
        /// After the children are handled, the last segment is cut from curr_path so the caller
        /// sees its own parent path again; a path without a backslash becomes "".
        /// </summary>
        void BuildTree_1(Menu.MenuItemCollection MIC, TreeNode TN) {
            int pos;
            int ppos;
            foreach (MenuItem MI1 in MIC) {
                if (MI1.Text == "-") continue;
                TreeNode TN1;
                TN1 = new TreeNode(MI1.Text);
                pos = menu_list.IndexOf(curr_path + "\\" + MI1.Text);
                if (pos > -1) {
                    TN1.Tag = pos;
                    TN1.Checked = ba[pos];
                }
                else {
                    TN1.Tag = counter;
                    this.bNeedRebuild = true;
                }
                TN.Nodes.Add(TN1);
                if (MI1.MenuItems.Count > 0) {
                    curr_path += "\\" + MI1.Text;
                    BuildTree_1(MI1.MenuItems, TN.Nodes[TN.Nodes.Count - 1]);
                }
            }
            ppos = curr_path.LastIndexOf('\\');
            if (ppos == -1) {
                curr_path = "";
                return;
            }
            else curr_path = curr_path.Remove(ppos, curr_path.Length - ppos);
        }

        /// <summary>
        /// Rebuilds menu_list from the live menu and expands it to paths; ba is left unchanged, so
        /// its bits now map to the new order.
        /// </summary>
        public void ConvertMenuList(Menu.MenuItemCollection MIC) {
            List<String> SL = new List<String>(menu_list);
            BuildMenuList(MIC, false);
            String[] sa = new String[menu_list.Count];
            int z = 0;
            foreach (String S in menu_list) {
                sa[z] = S;
                z++;
            }
            ExpandMenuList(sa);
            z = 0;
        }

        /// <summary>
        /// Traces the lines "A&gt;", "B", "C&gt;", "D&lt;&lt;" into "A", "A\B", "A\C", "A\C\D". The
        /// two "&lt;" on the last line each strip one segment from s2, which ends as "".
        /// </summary>
        private bool ExpandMenuList(String[] SL) {
            menu_list.Clear();
            String s1 = "";
            String s2 = "";
            int pos;
            foreach (String S in SL) {
                s1 = S.TrimEnd(new char[] { '>', '<' });
                if (s2 == "")
                    menu_list.Add(s1);
                else menu_list.Add(s2 + "\\" + s1);
                // A ">" at a position greater than 0 means children follow. The entry itself
                // becomes the new parent path, and a "<" on the same line then closes levels.
                if (S.LastIndexOf('>') > 0) {
                    if (s2 == "")
                        s2 = s1;
                    else s2 += "\\" + s1;
                }
                if (S.LastIndexOf('<') > 0) {
                    s1 = S;
                    while (s1.LastIndexOf('<') > 0) {
                        s1 = s1.Remove(s1.Length - 1, 1);
                        pos = s2.LastIndexOf('\\');
                        if (pos == -1)
                            s2 = "";
                        else s2 = s2.Remove(pos, s2.Length - pos);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Sizes byteArray so each entry has one bit, rounding up: 10 entries need (10+7)/8 = 2
        /// bytes. The list is copied into an array first because ExpandMenuList clears menu_list
        /// before reading its input.
        /// </summary>
        public void InitMenuList(Menu.MenuItemCollection MIC, bool BChecked) {
            menu_list = new List<String>(128);
            BuildMenuList(MIC, false);
            byteArray = new byte[(menu_list.Count + 7) / 8];
            String[] s = new String[menu_list.Count];
            menu_list.CopyTo(s);
            ExpandMenuList(s);
            ba = new BitArray(menu_list.Count, BChecked);
        }

        /// <summary>
        /// Lädt die gespeicherte Menüliste und expandiert sie zu vollständigen Pfaden.
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool Load_ExpandMenuList(int ID) {
            menu_list.Clear();
            String strSQL = "SELECT Liste FROM menuliste WHERE MenuVersID=" + ID.ToString();
            String s = dbConn.gettext(strSQL);
            if (s == null) return false;

            String[] sa = s.Split(new char[] { '\n' });
            ExpandMenuList(sa);

            return true;

        }
        #endregion

        #region MenüKonfigurationsMethoden
        /// <summary>
        /// Items without a stored bit get BDefault as their visibility; the return value tells the
        /// caller that the stored list no longer matches the menu.
        /// </summary>
        public bool PrepareMenu(Menu.MenuItemCollection MIC, bool BDefault) {
            int pos;
            foreach (MenuItem MI1 in MIC) {
                curr_path = MI1.Text;
                pos = menu_list.IndexOf(curr_path);
                if (pos > -1)
                    MI1.Visible = ba[pos];
                else {
                    MI1.Visible = BDefault;
                    this.bNeedRebuild = true;
                }
                if (MI1.MenuItems.Count > 0)
                    PrepareMenu_1(MI1.MenuItems, BDefault);
            }
            return this.bNeedRebuild;
        }

        private void PrepareMenu_1(Menu.MenuItemCollection MIC, bool BDefault) {
            int pos;
            int ppos;
            // b stays true until a visible item appears since the start or since the last
            // separator; a separator met while b is true is hidden. For "-", hidden X, "-",
            // visible Y, "-", the first two separators are hidden and the last is left as it was.
            bool b = true;
            foreach (MenuItem MI1 in MIC) {
                if (MI1.Text == "-") {
                    if (b) MI1.Visible = false;
                    else b = true;
                    continue;
                }
                pos = menu_list.IndexOf(curr_path + "\\" + MI1.Text);
                if (pos > -1)
                    MI1.Visible = ba[pos];
                else {
                    MI1.Visible = BDefault;
                    this.bNeedRebuild = true;
                }
                if (MI1.Visible) b = false;
                if (MI1.MenuItems.Count > 0) {
                    curr_path += "\\" + MI1.Text;
                    PrepareMenu_1(MI1.MenuItems, BDefault);
                }
            }
            ppos = curr_path.LastIndexOf('\\');
            if (ppos == -1) {
                curr_path = "";
                return;
            }
            else curr_path = curr_path.Remove(ppos, curr_path.Length - ppos);
        }

        /// <summary>
        /// byteArray must be large enough to hold every bit of ba for CopyTo to succeed. MenuVersID
        /// is written as 1 together with the bytes, and any failure rolls back the transaction and
        /// rethrows.
        /// </summary>
        public void Save(User SelUser) {
            this.ba.CopyTo(byteArray, 0);
            try {
                dbConn.BeginTransaction();
                if (byteArray == null)
                    dbConn.UpdateValues("User", "UserID=" + SelUser.UserID.ToString(), new Parameter("MenuVersID", 1));
                else dbConn.UpdateValues("User", "UserID=" + SelUser.UserID.ToString(), new Parameter("MenuVersID", 1), new Parameter("MenuBitArray", this.byteArray));
                dbConn.Commit();
            } catch (Exception e) {
                dbConn.Rollback();
                throw e;
            }

        }

        /// <summary>
        /// Sets every node at every depth to the same checked state, through the recursive
        /// SetTree_1.
        /// </summary>
        public void SetTree(TreeView TV, bool BChecked) {
            foreach (TreeNode TN1 in TV.Nodes) {
                TN1.Checked = BChecked;
                if (TN1.Nodes.Count > 0)
                    SetTree_1(TN1, BChecked);
            }
        }

        private void SetTree_1(TreeNode TN1, bool BChecked) {
            foreach (TreeNode TN2 in TN1.Nodes) {
                TN2.Checked = BChecked;
                if (TN2.Nodes.Count > 0)
                    SetTree_1(TN2, BChecked);
            }
        }

        #endregion
    }
}
