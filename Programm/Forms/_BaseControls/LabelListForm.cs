/*
 * Borderless form that shows each string of an observable collection as a read-only text box in a
 * top-down panel. A context menu deletes, edits or copies an entry. The collection instance is
 * shared with the caller, so deletions and edits made here change the caller's collection.
 * UpdateItems rebuilds every box from the collection and hides the form once the collection is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Forms._BaseControls;

public class LabelListForm : Form
{
	private ContextMenu contextMenu;

	private IContainer components = null;

	private FlowLayoutPanel itemPanel;

	public MenuItem miKopieren = new MenuItem(Sprachtools.Translate("Kopieren"));

	public MenuItem miLöschen = new MenuItem(Sprachtools.Translate("Löschen"));

	public MenuItem miBearbeiten = new MenuItem(Sprachtools.Translate("Bearbeiten"));

	public ObservableCollection<string> ItemTexte { get; set; } = new ObservableCollection<string>();

	/// <summary>
	/// When User.Current is null, the form keeps its own empty collection and no menu or boxes are
	/// built.
	/// </summary>
	public LabelListForm(ref ObservableCollection<string> ItemTexte)
	{
		InitializeComponent();
		if (User.Current != null)
		{
			this.ItemTexte = ItemTexte;
			InitializeContextMenu();
			UpdateItems();
		}
	}

	private void ClearItems()
	{
		// The boxes are copied to a list first, because removing controls while enumerating
		// Controls would change the collection being iterated.
		foreach (System.Windows.Forms.TextBox item in new List<System.Windows.Forms.TextBox>(itemPanel.Controls.OfType<System.Windows.Forms.TextBox>()))
		{
			itemPanel.Controls.Remove(item);
		}
	}

	private void InitializeContextMenu()
	{
		contextMenu = new ContextMenu();
		contextMenu.MenuItems.Add(miLöschen);
		contextMenu.MenuItems.Add(miBearbeiten);
		contextMenu.MenuItems.Add(miKopieren);
		miKopieren.Click += miKopieren_Click;
		miLöschen.Click += miLöschen_Click;
		miBearbeiten.Click += miBearbeiten_Click;
		miKopieren.Shortcut = Shortcut.ShiftF5;
		miLöschen.Shortcut = Shortcut.Del;
		miBearbeiten.Shortcut = Shortcut.F4;
	}

	private System.Windows.Forms.TextBox CreateItem(string text)
	{
		System.Windows.Forms.TextBox tb = new System.Windows.Forms.TextBox();
		tb.Text = text;
		tb.ReadOnly = true;
		tb.BorderStyle = BorderStyle.FixedSingle;
		tb.AutoSize = false;
		tb.Margin = new Padding(2);
		tb.Size = new Size(250, 23);
		tb.TextAlign = HorizontalAlignment.Left;
		tb.ContextMenu = contextMenu;
		// A right click opens the shared menu at the click point, and that box becomes the menu's
		// SourceControl for the handlers below.
		tb.MouseDown += delegate(object s, MouseEventArgs e)
		{
			if (MouseButtons.Right == e.Button)
			{
				tb.ContextMenu.Show(tb, e.Location);
			}
		};
		tb.MouseClick += delegate(object s, MouseEventArgs e)
		{
			// A left click resets the colors of all boxes and then highlights this one, so only
			// one box appears selected at a time.
			if (!(this == null) && !(itemPanel == null) && e.Button == MouseButtons.Left)
			{
				foreach (System.Windows.Forms.TextBox item in itemPanel.Controls.OfType<System.Windows.Forms.TextBox>())
				{
					item.BackColor = SystemColors.Window;
					item.ForeColor = SystemColors.ControlText;
				}
				tb.ForeColor = SystemColors.HighlightText;
				tb.BackColor = SystemColors.Highlight;
			}
		};
		return tb;
	}

	public void UpdateItems()
	{
		// The scroll offset is saved before the boxes are rebuilt. It is restored afterwards,
		// clamped to the new Maximum, so a shorter list never gets an out-of-range value.
		int scrollPosition = itemPanel.VerticalScroll.Value;
		itemPanel.SuspendLayout();
		ClearItems();
		// Layout is resumed before hiding, so the suspend and resume calls stay paired on this
		// early return.
		if (ItemTexte.Count == 0)
		{
			itemPanel.ResumeLayout();
			Hide();
			return;
		}
		foreach (string itemTexte in ItemTexte)
		{
			itemPanel.Controls.Add(CreateItem(itemTexte));
		}
		itemPanel.VerticalScroll.Value = Math.Min(scrollPosition, itemPanel.VerticalScroll.Maximum);
		itemPanel.PerformLayout();
		itemPanel.ResumeLayout();
	}

	/// <summary>
	/// Makes the clicked box editable. Each text change restarts a 500 ms timer, so editing ends
	/// half a second after the last keystroke, and then the new text is written back into the
	/// collection.
	/// </summary>
	private void miBearbeiten_Click(object sender, EventArgs e)
	{
		Control sourceControl = contextMenu.SourceControl;
		if (sourceControl is System.Windows.Forms.TextBox tb)
		{
			string originalText = tb.Text;
			// IndexOf finds the first equal string, so with duplicate texts the first occurrence
			// is the one updated. A result of -1 means nothing is written back.
			int index = ItemTexte.IndexOf(originalText);
			tb.ReadOnly = false;
			tb.Focus();
			Timer timer = new Timer();
			timer.Interval = 500;
			EventHandler onTextChanged = null;
			onTextChanged = delegate
			{
				if (!tb.IsDisposed)
				{
					timer.Stop();
					timer.Start();
				}
			};
			timer.Tick += delegate
			{
				if (!tb.IsDisposed)
				{
					timer.Stop();
					// The timer and the TextChanged handler are detached here, so every edit
					// session cleans up after itself.
					timer.Dispose();
					tb.TextChanged -= onTextChanged;
					tb.ReadOnly = true;
					if (index >= 0 && tb.Text != originalText)
					{
						ItemTexte[index] = tb.Text;
					}
				}
			};
			tb.TextChanged += onTextChanged;
		}
	}

	private void miLöschen_Click(object sender, EventArgs e)
	{
		Control sourceControl = contextMenu.SourceControl;
		if (sourceControl is System.Windows.Forms.TextBox textBox)
		{
			// Remove deletes the first string equal to the box text, which for duplicates may
			// belong to a different box. The list is then rebuilt.
			ItemTexte.Remove(textBox.Text);
			UpdateItems();
		}
	}

	private void miKopieren_Click(object sender, EventArgs e)
	{
		Control sourceControl = contextMenu.SourceControl;
		if (sourceControl is System.Windows.Forms.TextBox textBox)
		{
			Clipboard.SetText(textBox.Text);
		}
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
		this.itemPanel = new System.Windows.Forms.FlowLayoutPanel();
		this.SuspendLayout();
		// itemPanel
		this.itemPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.itemPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.itemPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
		this.itemPanel.Location = new System.Drawing.Point(0, 0);
		this.itemPanel.Margin = new System.Windows.Forms.Padding(0);
		this.itemPanel.Name = "itemPanel";
		this.itemPanel.Size = new System.Drawing.Size(249, 330);
		this.itemPanel.TabIndex = 0;
		// LabelListForm
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(249, 330);
		this.Controls.Add(this.itemPanel);
		this.DoubleBuffered = true;
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.Name = "LabelListForm";
		this.ResumeLayout(false);

	}
}
