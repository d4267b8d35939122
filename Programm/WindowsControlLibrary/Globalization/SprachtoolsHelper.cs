/*
 * Translates the visible texts of a Windows Forms control tree, its menus, tool strips and
 * tooltips into a chosen language, and separately enforces a demo-licence cap on language rows.
 * The control overloads all lead to the overload that takes the dictionary by ref plus a Sprache.
 * That overload handles one control by its type, then its context menus and named tooltip fields,
 * then recurses into every child. Menus go through MenuÜbersetzen, which walks MenuItem trees and
 * can key each item by a hidden menu ID read by reflection. Tooltips are also reached by
 * reflection, through a named ToolTip field and the ToolTip's private tool table. Control and menu
 * entry points return without changes when there is no user or the language ID is 1, unless a menu
 * call passes Override, and most reflection or translation failures are swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using DatabaseLibrary;
using Daten;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Globalization
{
    public static class SprachtoolsHelper
    {
        #region meName "Static Propertys"

        #region privat

        /// <summary>
        /// Cached accessor for MenuItem's non-public MenuID property; it stays null when the lookup
        /// fails, and menu translation then keys each item by its current text only.
        /// </summary>
        private static PropertyInfo piMenuID;

        #endregion privat

        #endregion meName "Static Propertys"

        /// <summary>
        /// Runs once before first use, so the reflection lookup is done only once; an exception
        /// leaves piMenuID null instead of failing type initialisation.
        /// </summary>
        static SprachtoolsHelper()
        {
            try
            {
                piMenuID = typeof(MenuItem).GetProperty("MenuID", BindingFlags.Instance | BindingFlags.NonPublic);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns true when the caller must stop because a demo licence already has the maximum
        /// number of language rows, and false for other licences or below the limit. Example:
        /// COUNT(*) of 4 gives 4 &gt;= 4, so the message is shown and true is returned; a count of
        /// 3 returns false.
        /// </summary>
        public static bool CheckDemoConstraints()
        {
            if (CallaTia.Lizenzen.IsFenvitoDemoDongle)
            {
                Int32 DemoMaximum = 4;

                String Translated = Sprachtools.Translate("Sprachen");
                Object Result = DbConnection.Current.getScalar("SELECT COUNT(*) FROM mandantensprache");
                System.Diagnostics.Trace.WriteLine(Result, "Neu: " + Translated);
                if (Convert.ToInt32(Result) >= DemoMaximum)
                {
                    // The limit and the translated word fill the two placeholders of the
                    // translated message.
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", DemoMaximum, Translated),
                                                        Sprachtools.Translate("FENVITO Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return true;
                }
            }

            return false;
        }

        #region  ÜbersetzeControl

        #region PublicMembers

        /// <summary>
        /// Uses the current user's language; with no user, null is passed on and the chained
        /// overload changes nothing.
        /// </summary>
        public static void ControlÜbersetzen(Control Ctrl)
        {
            ControlÜbersetzen(Ctrl, User.Current?.Sprache);
        }

        /// <summary>
        /// A fresh dictionary collects original tab texts only for this call and is then cleared,
        /// so callers that never restore originals need not supply one.
        /// </summary>
        public static void ControlÜbersetzen(Control Ctrl, Sprache Sprache)
        {
            var DictCtrlText = new ZDictionary<object, string>();

            ControlÜbersetzen(Ctrl, Sprache, DictCtrlText);

            DictCtrlText.Clear();
        }

        public static void ControlÜbersetzen(Control Ctrl, ZDictionary<object, string> dictCtrlText)
        {
            ControlÜbersetzen(Ctrl, User.Current?.Sprache, dictCtrlText);
        }

        /// <summary>
        /// Repeats the worker's guard so a null language or ID 1 returns before the by-ref call.
        /// </summary>
        public static void ControlÜbersetzen(Control Ctrl, Sprache Sprache, ZDictionary<object, string> dictCtrlText)
        {
            if ((User.Current != null) && (Sprache != null) && (Sprache.ID != 1))
            {
                ControlÜbersetzen(Ctrl, ref dictCtrlText, Sprache);
            }
        }

        /// <summary>
        /// Uses the current user's language and passes the caller's dictionary through by ref, so
        /// recorded tab texts stay available to the caller.
        /// </summary>
        public static void ControlÜbersetzen(Control Ctrl, ref ZDictionary<object, string> DictCtrlText)
        {
            if ((User.Current != null) && (User.Current.Sprache.ID != 1))
            {
                ControlÜbersetzen(Ctrl, ref DictCtrlText, User.Current.Sprache);
            }
        }
        /// <summary>
        /// Only the first matching type branch runs for a control. Context menus and tooltip fields
        /// are handled afterwards for every control, and then each child is visited with the same
        /// dictionary and language, so one call on a form covers its whole tree.
        /// </summary>
        public static void ControlÜbersetzen(Control Ctrl, ref ZDictionary<object, string> DictCtrlText, Sprache Sprache)
        {
            if ((User.Current == null) || (Sprache == null) || (Sprache.ID == 1))
            {
                return;
            }

            var SpracheBezeichnung = Sprache.Bezeichnung;

            // Only these controls pass the language's Bezeichnung as a second argument to
            // GetSprachString.
            if (Ctrl is Form || Ctrl is Button || Ctrl is CheckBox || Ctrl is GroupBox || Ctrl is Label || Ctrl is RadioButton)
            {
                Ctrl.Text = Sprache.GetSprachString(Ctrl.Text, SpracheBezeichnung);
            }
            else if (Ctrl is ITextBox t)
            {
                // ITextBox controls are translated only when ForceTranslate is true; otherwise
                // their text is left as is.
                if (t.ForceTranslate)
                {
                    Ctrl.Text = Sprache.GetSprachString(Ctrl.Text);
                }
            }
            else if (Ctrl is ListView lstView)
            {
                foreach (ColumnHeader headerCol in lstView.Columns)
                {
                    // A header that starts with ▲ or ▼ keeps its first two characters, and only
                    // the rest is translated: "▲ Name" keeps "▲ " and looks up "Name". The Length
                    // > 2 test ensures some text follows that prefix.
                    if (headerCol.Text.Length > 2 && (headerCol.Text[0] == /* ▲ */ 0x25B2 || headerCol.Text[0] == /* ▼ */ 0x25BC))
                    {
                        headerCol.Text = headerCol.Text.Substring(0, 2) + Sprache.GetSprachString(headerCol.Text.Substring(2));
                    }
                    else
                    {
                        headerCol.Text = Sprache.GetSprachString(headerCol.Text);
                    }
                }
            }
            else if (Ctrl is DataGridView dataGrid)
            {
                foreach (DataGridViewColumn headerCol in dataGrid.Columns)
                {
                    if (headerCol.HeaderText.Length > 2 && (headerCol.HeaderText[0] == /* ▲ */ 0x25B2 || headerCol.HeaderText[0] == /* ▼ */ 0x25BC))
                    {
                        // DataGridView headers go through Sprachtools.TranslateVar rather than
                        // Sprache.GetSprachString, with the same two-character prefix rule.
                        headerCol.HeaderText = headerCol.HeaderText.Substring(0, 2) + Sprachtools.TranslateVar(headerCol.HeaderText.Substring(2));
                    }
                    else
                    {
                        headerCol.HeaderText = Sprachtools.TranslateVar(headerCol.HeaderText);
                    }
                }
            }
            else if (Ctrl is Interfaces.IGlobalization)
            {
                ((Interfaces.IGlobalization)Ctrl).InitializeTranslate();
            }
            else if (Ctrl is TabControl)
            {
                foreach (var abTabPage in ((TabControl)Ctrl).TabPages)
                {
                    // Only the first text seen for a tab page is stored, so a later call on an
                    // already translated tab does not replace the recorded original.
                    if (!DictCtrlText.ContainsKey(abTabPage))
                    {
                        DictCtrlText.Add_Update(abTabPage, ((TabPage)abTabPage).Text);
                    }

                    ((TabPage)abTabPage).Text = Sprache.GetSprachString(((TabPage)abTabPage).Text);
                }
            }
            else if (Ctrl is TabPage abTabPage)
            {
                if (!DictCtrlText.ContainsKey(abTabPage))
                {
                    DictCtrlText.Add_Update(abTabPage, abTabPage.Text);
                }
                abTabPage.Text = Sprache.GetSprachString(abTabPage.Text);
            }
            else if (Ctrl is ToolBar)
            {
                // Each button's text and tooltip are translated, and any classic drop-down menu is
                // handed to MenuÜbersetzen without a key dictionary.
                foreach (ToolBarButton tbtn in ((ToolBar)Ctrl).Buttons)
                {
                    tbtn.Text = Sprache.GetSprachString(tbtn.Text);
                    tbtn.ToolTipText = Sprache.GetSprachString(tbtn.ToolTipText);

                    if (tbtn.DropDownMenu != null)
                    {
                        MenuÜbersetzen(tbtn.DropDownMenu);
                    }
                }
            }
            else if (Ctrl is ToolStrip)
            {
                foreach (ToolStripItem tsi in ((ToolStrip)Ctrl).Items)
                {
                    // An exception on one item is swallowed, so the remaining items are still
                    // processed.
                    try
                    {
                        tsi.Text = Sprache.GetSprachString(tsi.Text);
                        tsi.ToolTipText = Sprache.GetSprachString(tsi.ToolTipText);

                        ToolStripItemCollection tsiCol = null;

                        if (tsi is ToolStripDropDownButton tsiDDBtn)
                        {
                            tsiCol = tsiDDBtn.DropDownItems;
                        }
                        else if (tsi is ToolStripSplitButton tsiSplitBtn)
                        {
                            tsiCol = tsiSplitBtn.DropDownItems;
                        }
                        else
                        {
                            // Items without a drop-down need nothing beyond their own text, so the
                            // loop moves to the next item.
                            continue;
                        }

                        // Translation reaches two levels below a top strip item: the drop-down
                        // entries, and the sub-items of any menu items among them; levels deeper
                        // than that are not visited.
                        foreach (ToolStripItem tsiItem in tsiCol)
                        {
                            tsiItem.Text = Sprache.GetSprachString(tsiItem.Text);
                            tsiItem.ToolTipText = Sprache.GetSprachString(tsiItem.ToolTipText);

                            var tsiMenuItem = tsiItem as ToolStripMenuItem;
                            if (tsiMenuItem != null)
                            {
                                var tsiMenuItemCol = tsiMenuItem.DropDownItems;
                                if (tsiMenuItemCol != null && tsiMenuItemCol.Count > 0)
                                {
                                    foreach (ToolStripItem tsiItemSub in tsiMenuItemCol)
                                    {
                                        tsiItemSub.Text = Sprache.GetSprachString(tsiItemSub.Text);
                                        tsiItemSub.ToolTipText = Sprache.GetSprachString(tsiItemSub.ToolTipText);
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }

            if (Ctrl.ContextMenu != null)
            {
                MenuÜbersetzen(Ctrl.ContextMenu);
            }

            if (Ctrl.ContextMenuStrip != null)
            {
                // Only the top-level items of a context-menu strip are translated.
                foreach (ToolStripItem tsi in Ctrl.ContextMenuStrip.Items)
                {
                    tsi.Text = Sprache.GetSprachString(tsi.Text);
                    tsi.ToolTipText = Sprache.GetSprachString(tsi.ToolTipText);
                }
            }

            // Tooltip components are looked up in fields named "toolTip" and "toolTip1"; each one
            // found is translated.
            ToolTip tt = ToolTip_suchen(Ctrl, "toolTip");
            if (tt != null)
            {
                ToolTips_übersetzten(tt);
            }

            tt = ToolTip_suchen(Ctrl, "toolTip1");
            if (tt != null)
            {
                ToolTips_übersetzten(tt);
            }

            foreach (var abControl in Ctrl.Controls)
            {
                ControlÜbersetzen((Control)abControl, ref DictCtrlText, Sprache);
            }
        }
        #endregion PublicMembers

        #endregion  ÜbersetzeControl

        #region Menü übersetzen

        /// <summary>
        /// Translates without a key dictionary and without Override, so the user and language
        /// checks apply.
        /// </summary>
        public static void MenuÜbersetzen(Menu menu)
        {
            MenuÜbersetzen(menu, null, false);
        }

        /// <summary>
        /// With Override true, the user and ID-1 checks are skipped. When DictMenu is given, each
        /// item's first seen text is stored under its MenuID and reused as the lookup key, so
        /// translating an already translated menu starts again from the original text.
        /// </summary>
        public static void MenuÜbersetzen(Menu Menu, Dictionary<int, string> DictMenu, Boolean Override)
        {
            if (!Override)
            {
                if ((User.Current == null) || (User.Current.Sprache.ID == 1))
                {
                    return;
                }
            }

            if (Menu is MenuItem)
            {
                MenuItem miCurrent = Menu as MenuItem;
                // Separator items with the text "-" keep their text, but their sub-items are still
                // walked below.
                if (miCurrent?.Text != "-")
                {
                    string Key = null;
                    if ((piMenuID != null) && (DictMenu != null))
                    {
                        // A failure while reading MenuID or updating the dictionary is swallowed;
                        // a key that is still null falls back to the item's current text.
                        try
                        {
                            int MenuID = (int)piMenuID.GetValue(miCurrent, null);
                            if (!DictMenu.TryGetValue(MenuID, out Key))
                            {
                                Key = miCurrent.Text;
                                DictMenu.Add(MenuID, Key);
                            }
                        }
                        catch { }
                    }

                    if (Key == null)
                    {
                        Key = miCurrent.Text;
                    }

                    // The item's Tag selects the lookup Domain when it holds one; otherwise
                    // Domain.Frei is used.
                    var Neu = User.Current.Sprache.GetSprachString(Key, (miCurrent.Tag as Domain) ?? Domain.Frei);

                    if (miCurrent.Text != Neu)
                    {
                        miCurrent.Text = Neu;
                    }
                }
            }

            // A root menu that is not a MenuItem has no text of its own, so only its items are
            // translated here, recursively.
            foreach (var miSubMenue in Menu.MenuItems)
            {
                MenuÜbersetzen((MenuItem)miSubMenue, DictMenu, Override);
            }
        }
        #endregion Menü übersetzen

        #region Reflektion suchen

        /// <summary>
        /// Returns the ToolTip held in the control's instance field of the given name, or null if
        /// there is no such field, the field holds no ToolTip, or reflection throws.
        /// </summary>
        private static ToolTip ToolTip_suchen(Control Ctrl, string Name)
        {
            try
            {
                FieldInfo tt = Ctrl.GetType().GetField(Name, BindingFlags.Instance);
                if (tt == null)
                {
                    // The second lookup includes non-public fields, since designer-generated
                    // component fields are private by default.
                    tt = Ctrl.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic);
                }

                if (tt != null)
                {
                    return tt.GetValue(Ctrl) as ToolTip;
                }
            }
            catch { }

            return null;
        }
        #endregion Reflektion suchen

        #region   ToolTips_übersetzten

        /// <summary>
        /// Reads the ToolTip's private "tools" Hashtable to find each control that has a tooltip
        /// and replaces every non-blank tooltip text with its translation; any failure ends the
        /// method silently.
        /// </summary>
        public static void ToolTips_übersetzten(ToolTip ToolTip)
        {
            try
            {
                Hashtable hashtable = (Hashtable)ToolTip.GetType().GetField("tools", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ToolTip);
                // The keys are copied into an array first because SetToolTip writes to the same
                // Hashtable, and changing a Hashtable while enumerating its keys throws.
                object[] keys = new object[hashtable.Keys.Count];
                hashtable.Keys.CopyTo(keys, 0);
                foreach (object key in keys)
                {
                    if (key is Control ctrl)
                    {
                        string Text = ToolTip.GetToolTip(ctrl);
                        if (!String.IsNullOrWhiteSpace(Text))
                        {
                            Sprache s;
                            // The language comes from the user's profile; if that chain throws,
                            // null is passed to TranslateVar instead.
                            try
                            {
                                s = User.Current.Profile.Sprache;
                            }
                            catch
                            {
                                s = null;
                            }
                            ToolTip.SetToolTip(ctrl, Sprachtools.TranslateVar(s, Text));
                        }
                    }
                }
            }
            catch { }
        }
        #endregion   ToolTips_übersetzten
    }
}
