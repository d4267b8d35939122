/*
 * Provides a checked list of key/value pairs, read and written as sets of keys or as OR-ed
 * EnumWrapper bit fields. The framework raises ItemCheck before CheckedItems reflects the change,
 * so the last ItemCheck arguments are kept and applied on top of CheckedItems when reading.
 * Selection highlighting is cleared on every change, and Protected is the inverse of Enabled.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using Forms.Notifications;
using WindowsControlLibrary.Misc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	public class ZephirCheckedListBox : CheckedListBox, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectableSperre
	{
		private ItemCheckEventArgs lastItemCheckEventArgs;

		private IContainer components;

		public bool Protected
		{
			get
			{
				return !base.Enabled;
			}
			set
			{
				base.Enabled = !value;
				SelectedIndex = -1;
			}
		}

		public bool ProtectedSperre { get; set; }

		public override int ItemHeight { get; set; }

		public event EventHandler ContentChanged;

		public ZephirCheckedListBox()
			: this(Tooltip: true)
		{
		}

		public ZephirCheckedListBox(bool Tooltip = true)
		{
			InitializeComponent();
			if (User.Current != null)
			{
				// Clicks still toggle checks through CheckOnClick, but no item stays highlighted.
				SelectedIndexChanged += delegate
				{
					ClearSelected();
				};
				if (Tooltip)
				{
					// The tooltip shows the EnumWrapper's ToolTip text for the pair under the
					// pointer, and nothing for other item types.
					new ToolTipHelper().Init(this, delegate(Point Point)
					{
						int index = IndexFromPoint(Point);
						if (index != -1)
						{
							object obj = Items[index];
							if (obj is KeyValuePair<EnumWrapper, string>)
							{
								KeyValuePair<EnumWrapper, string> kvp = (KeyValuePair<EnumWrapper, string>)obj;
								return kvp.Key.ToolTip;
							}
						}
						return null;
					});
				}
			}
		}

		private void OnContentChanged()
		{
			if (this.ContentChanged != null)
			{
				this.ContentChanged(this, new EventArgs());
			}
		}

		public void InitItems<T>(List<KeyValuePair<T, string>> Items)
		{
			// Cleared because a stored index would point into the old item list.
			lastItemCheckEventArgs = null;
			base.DataSource = Items;
			base.ValueMember = "Key";
			base.DisplayMember = "Value";
		}

		public void InitItems(IEnumerable<EnumWrapper> Items)
		{
			InitItems(Items.Select((EnumWrapper s) => new KeyValuePair<EnumWrapper, string>(s, s.Bezeichnung)).ToList());
		}

		public int GetCheckedItemsBitfeld()
		{
			int bitfeld = 0;
			// Example: checked items with Bit 1 and Bit 4 give 5.
			foreach (EnumWrapper selectedItem in this.GetCheckedItems<EnumWrapper>())
			{
				bitfeld |= selectedItem.Bit;
			}
			return bitfeld;
		}

		public HashSet<T> GetCheckedItems<T>()
		{
			HashSet<T> hashSet = new HashSet<T>();
			foreach (KeyValuePair<T, string> item in this.CheckedItems)
			{
				hashSet.Add(item.Key);
			}
			if (this.lastItemCheckEventArgs != null)
			{
				// Example: A is checked and the user checks B; inside the ItemCheck handlers
				// CheckedItems still holds only A, and the pending Checked value for B's index
				// adds it. Afterwards B is already in CheckedItems and the HashSet ignores the
				// repeat.
				if (this.lastItemCheckEventArgs?.NewValue == CheckState.Checked)
				{
					hashSet.Add(((KeyValuePair<T, string>)base.Items[this.lastItemCheckEventArgs.Index]).Key);
				}
				else
				{
					hashSet.Remove(((KeyValuePair<T, string>)base.Items[this.lastItemCheckEventArgs.Index]).Key);
				}
			}
			return hashSet;
		}

		public void SetCheckedItemsBitfeld(int Bitfeld)
		{
			for (int i = 0; i < base.Items.Count; i++)
			{
				int bitfeld = ((KeyValuePair<EnumWrapper, string>)base.Items[i]).Key.Bit;
				// An item is checked only if all its bits are set: with Bitfeld 5, Bit 4 is
				// checked, Bit 2 is not, and an item with Bit 0 is checked for any input.
				SetItemChecked(i, (Bitfeld & bitfeld) == bitfeld);
			}
		}

		public void SetCheckedItems<T>(IEnumerable<T> CheckedKeys)
		{
			for (int i = 0; i < base.Items.Count; i++)
			{
				T key = ((KeyValuePair<T, string>)base.Items[i]).Key;
				SetItemChecked(i, CheckedKeys.Contains(key));
			}
		}

		public void ClearCheckedItems()
		{
			for (int i = 0; i < base.Items.Count; i++)
			{
				SetItemChecked(i, value: false);
			}
		}

		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			// Stored before the handlers run so GetCheckedItems called from them sees the pending
			// change; SetItemChecked calls from the methods above also pass through here and raise
			// ContentChanged.
			lastItemCheckEventArgs = ice;
			base.OnItemCheck(ice);
			OnContentChanged();
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Clear))
			{
				// Clear and Apply keys move focus to the previous and next control, and the key is
				// still passed to the base.
				GuiTools.Prev(this);
			}
			else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Apply))
			{
				GuiTools.Next(this);
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		public bool ValidateAndAcceptChanges()
		{
			CancelEventArgs cancelEventArgs = new CancelEventArgs();
			OnValidating(cancelEventArgs);
			return !cancelEventArgs.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			base.CheckOnClick = true;
			Size = new System.Drawing.Size(120, 94);
			ResumeLayout(performLayout: false);
		}
	}
}
