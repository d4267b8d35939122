/*
 * Pairs a text box with a list popup. InputHelperCombo forwards every key press and, while the
 * popup is visible, navigation keys to InputHelperPopup. The popup confirms an entry by its list
 * index. Subclasses fill in ConfirmSelection, NotifyChange and ShowPopup. Closing the popup only
 * hides it, so one instance is reused, and the box throws on keyboard input until its popup field
 * is assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using CallaTia;
using CallaTia.Basis;

namespace WindowsControlLibrary.AnschriftControls
{
	public class InputHelperCombo : ZephirTextBox
	{
		/// <summary>
		/// Must be assigned before the box receives keys.
		/// </summary>
		public InputHelperPopup popup;
		/// <summary>
		/// When false, the selection-list key shows the license message instead of the popup.
		/// </summary>
		public bool suchvariable = true;
		private const string NoPopup = "Popup-Objekt kann nicht benachrichtigt werden, da diese ComboBox keine Referenz auf ein Popup-Objekt besitzt. Weisen Sie dem entsprechenden Feld in dem Popup diese Objekt zu um das Problem zu beheben.";
		private IContainer components;

		public InputHelperCombo()
		{
			InitializeComponent();
			User current = User.Current;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (popup == null)
				throw new InvalidOperationException("Popup-Objekt kann nicht benachrichtigt werden, da diese ComboBox keine Referenz auf ein Popup-Objekt besitzt. Weisen Sie dem entsprechenden Feld in dem Popup diese Objekt zu um das Problem zu beheben.");
			popup.NotifyChange(this);
			base.OnKeyPress(e);
		}

		/// <summary>
		/// The configured selection-list key is consumed whether it opens the popup or shows the
		/// message, and it is ignored while Protected. Other keys go to NotifyKeys only while the
		/// popup is visible, and keys it does not handle fall through to the base class.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (popup == null)
				throw new InvalidOperationException(NoPopup);
			if (!Protected && keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.ShowDefaultSelectionList))
			{
				if (suchvariable)
				{
					popup.ShowPopup(this);
					return true;
				}
				LizenzMsgBox.KeineLizenz_MsgBox(LizenzTyp.OrtsauswahlInternational, null, true);
				return true;
			}
			return popup.Visible && popup.NotifyKeys(ref msg, keyData) || base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
		}
	}

	public class InputHelperPopup : Form
	{
		protected DbConnection dbConn;
		protected Control refPos;
		protected int dx;
		protected int dy;
		protected object lastMessageFrom;
		private IContainer components;
		protected FenvitoVirtualListView_OBSOLETE lvList;

		public InputHelperPopup()
		{
			InitializeComponent();
			User current = User.Current;
		}

		/// <summary>
		/// Without a current user, the list handlers are not attached and dbConn stays null.
		/// </summary>
		public InputHelperPopup(DbConnection DBConn)
		{
			InitializeComponent();
			if (User.Current == null)
				return;
			SprachtoolsHelper.ControlÜbersetzen(this);
			dbConn = DBConn;
			lvList.KeyDown += KeyWasPressed;
			lvList.ItemActivate += ItemWasActivated;
		}

		/// <summary>
		/// Empty hooks that subclasses override to act on a chosen index, a field change and a show
		/// request.
		/// </summary>
		protected virtual void ConfirmSelection(int IDX)
		{
		}

		public virtual void NotifyChange(object Komponente)
		{
		}

		/// <summary>
		/// Stores the reference control and offsets for subclasses; this class does not read them.
		/// </summary>
		public void SetPos(Control RefPos, int DX, int DY)
		{
			refPos = RefPos;
			dx = DX;
			dy = DY;
		}

		public virtual void ShowPopup(Control Komponente)
		{
		}

		private void ItemWasActivated(object sender, EventArgs e)
		{
			if (lvList.FocusedItem.Index == -1)
				return;
			int idx = lvList.FocusedItem.Index;
			ConfirmSelection(idx);
		}

		/// <summary>
		/// Escape in the list hides the popup, just as it does through NotifyKeys.
		/// </summary>
		protected void KeyWasPressed(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Escape)
				return;
			Hide();
		}

		/// <summary>
		/// Returns true for handled keys, including Return with nothing selected, which is consumed
		/// without action. Any other key returns false so the text box processes it normally.
		/// </summary>
		public bool NotifyKeys(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Up:
					lvList.SelectPrevItem();
					break;
				case Keys.Down:
					lvList.SelectNextItem();
					break;
				case Keys.PageUp:
					lvList.PageUp();
					break;
				case Keys.PageDown:
					lvList.PageDown();
					break;
				case Keys.Return:
					if (lvList.SelectedIndices.Count != 0)
					{
						ConfirmSelection(lvList.SelectedIndices[0]);
						break;
					}
					break;
				case Keys.Escape:
					Hide();
					break;
				default:
					return false;
			}
			return true;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Cancelling the close keeps the form alive for reuse, so it is only hidden.
			e.Cancel = true;
			Hide();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lvList = new FenvitoVirtualListView_OBSOLETE();
			this.SuspendLayout();

			this.lvList.AllowColumnReorder = true;
			this.lvList.Dock = DockStyle.Fill;
			this.lvList.FullRowSelect = true;
			this.lvList.GridLines = true;
			this.lvList.HideSelection = false;
			this.lvList.Location = new Point(0, 0);
			this.lvList.Name = "lvList";
			this.lvList.Protected = false;
			this.lvList.SekundärSortierung = null;
			this.lvList.Size = new Size(370, 130);
			this.lvList.Sorting = SortOrder.Ascending;
			this.lvList.TabIndex = 0;
			this.lvList.UseCompatibleStateImageBehavior = false;
			this.lvList.View = View.Details;

			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(370, 130);
			this.Controls.Add(this.lvList);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputHelperPopup";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
	}
}
