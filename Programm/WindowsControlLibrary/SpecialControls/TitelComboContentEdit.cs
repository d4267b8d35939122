/*
 * A dialog for editing the rows behind an EditableTitelComboBox. The constructor loads each row's
 * text and ID from the combo's table into a checkbox list, and each handler then writes its change
 * straight to the database. A new item starts with an empty label and a null Tag. It gets its ID
 * only after AfterLabelEdit has inserted the row and read the ID back, so every handler treats a
 * null Tag as "not stored yet". The checkboxes mirror the bAnzeigen column. BeforeLabelEdit and
 * AfterLabelEdit bracket each edit session: while one is open, the key shortcuts and the
 * Enter-to-close button are switched off.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using global::WindowsControlLibrary.Benutzerverwaltung;
using global::WindowsControlLibrary.BaseControls.ListViewControl;
using global::DatabaseLibrary.Base;
using global::Daten;
using global::WindowsControlLibrary.BaseControls;
using global::WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using Tools;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Description of TitelComboContentEdit.
	/// </summary>
	public class TitelComboContentEdit : Form
	{
		/// <summary>
		/// This is the combo whose table, ID column, text column and Where clause drive every query
		/// here. It is set only by the public constructor once a user is logged in; otherwise it
		/// stays null.
		/// </summary>
		protected EditableTitelComboBox ecob;
		int i;
		/// <summary>
		/// This is true between BeforeLabelEdit and AfterLabelEdit. ProcessCmdKey reads it so that
		/// Delete, Escape and F2 reach the edit box instead of running the dialog's commands.
		/// </summary>
		private bool labelEditAktiv;
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.Button buNeu;
		protected System.Windows.Forms.Button buLöschen;
		protected System.Windows.Forms.Button buOK;
		protected System.Windows.Forms.Button buBearbeiten;
		protected BaseListView listView;
		protected ColumnHeader cHTitel;
		protected ZephirCheckBox zephirCheckBox1;
		protected System.Windows.Forms.ImageList imageList1;
		protected TitelComboContentEdit()
		{
			InitializeComponent();
			if( User.Current == null  )
			{
				return;
			}
		}

		public TitelComboContentEdit(EditableTitelComboBox Ecob)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Without a current user, the dialog returns here with ecob still null and an empty
			// list.
			if( User.Current == null  )
			{
				return;
			}
			ecob = Ecob;

			SprachtoolsHelper.ControlÜbersetzen(this);
			IList ausgabe = DbConnection.Current.getmore("select " + ecob.Abfragespalte + "," + ecob.AbfrageID + " from " + ecob.Tabelle + " " + ecob.Where);
			listView.Items.Clear();
			listView.CheckBoxes = true;
			listView.ShowItemToolTips = true;
			foreach (IList eintrag in ausgabe)
			{
				ListViewItem li = new ListViewItem(eintrag[0].ToString());
				// The Tag holds the row ID parsed as an int. The delete, rename and check handlers
				// cast it back with (int).
				li.Tag = int.Parse(eintrag[1].ToString());
				i = int.Parse(eintrag[1].ToString());
				listView.Items.Add(li);
				li.ToolTipText = Sprachtools.Translate("Aktivieren Sie die Auswahlbox um den Titel in der Briefanrede zu verwenden.");
				// The check state is read with one extra query per row. That query always targets
				// the titel table, whatever ecob.Tabelle names.
				if (DbConnection.Current.gettext("select bAnzeigen from titel where TitelId=" + eintrag[1]) == "1")
				{
					li.Checked = true;
				}
				else
				{
					li.Checked = false;
				}
				// Preselects the row whose text equals the combo's current text, so the dialog
				// opens on the value being used.
				if (li.Text==ecob.Text)
				{
					li.Selected=true;
				}
			}
			this.Controls.Add(listView);
			this.Text = Sprachtools.Translate("{0} bearbeiten", ecob.beschreibung);
			CenterToScreen();
		}
		/// <summary>
		/// Starts an in-place edit of the focused item. AfterLabelEdit then stores the result.
		/// </summary>
		protected void buBearbeiten_Click(object sender, EventArgs e)
		{
			if (listView.FocusedItem != null)
			{
				listView.Focus();
				listView.FocusedItem.BeginEdit();
			}
		}

		/// <summary>
		/// Moves the focused item one place up. It removes the item and reinserts it at index i -
		/// 1, so an item at index 2 ends up at index 1. Then it moves selection and focus to the
		/// new position. Only the list order changes; no database call is made.
		/// </summary>
		protected void buHoch_Click(object sender, EventArgs e)
		{
			if (listView.FocusedItem == null)
				return;

			int i = listView.FocusedItem.Index;
			if (i == 0)
				return;

			//Tauschen
			ListViewItem lvi = listView.FocusedItem;
			listView.Items.Remove(lvi);
			listView.Items.Insert(i - 1, lvi);
			foreach (ListViewItem lvi2 in listView.SelectedItems)
				lvi2.Selected = false;
			listView.Items[i - 1].Focused = true;
			listView.Items[i - 1].Selected = true;
		}

		/// <summary>
		/// Asks once for confirmation, then deletes every selected row by its ID. A row whose Tag
		/// is null was never stored, so it is only removed from the list. If the database rejects a
		/// delete with ZephirConstraintException, a message is shown and that item stays in the
		/// list.
		/// </summary>
		protected virtual void buLöschen_Click(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count == 0)
				return;

			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Eintrag wirklich löschen?"), Sprachtools.Translate("Bestätigen"), System.Windows.Forms.MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				foreach (ListViewItem lvi in listView.SelectedItems)
				{
					try
					{
						if (lvi.Tag != null)
						{
							int id = (int)lvi.Tag;
							DbConnection.Current.nonquery("delete from " + ecob.Tabelle + " where " + ecob.AbfrageID + "=" + id.ToString());
						}
						//Grundeintrag löschen
						listView.Items.Remove(lvi);
					}
					catch (ZephirConstraintException)
					{
						VerweisManager.SendeNachricht(Sprachtools.Translate("Der Eintrag kann nicht gelöscht werden da er bereits verwendet wird."));
					}
				}
			}
		}

		/// <summary>
		/// Adds a blank item with a null Tag and opens its label editor. AfterLabelEdit then
		/// decides whether the row is inserted or the item is dropped.
		/// </summary>
		protected void buNeu_Click(object sender, EventArgs e)
		{
			ListViewItem lvi = new ListViewItem();
			listView.Items.Add(lvi);
			lvi.BeginEdit();
		}

		protected void buRunter_Click(object sender, EventArgs e)
		{
			if (listView.FocusedItem == null)
				return;

			int i = listView.FocusedItem.Index;
			if (i == listView.Items.Count - 1)
				return;

			//Tauschen
			ListViewItem lvi = listView.FocusedItem;
			listView.Items.Remove(lvi);
			listView.Items.Insert(i + 1, lvi);
			foreach (ListViewItem lvi2 in listView.SelectedItems)
				lvi2.Selected = false;
			listView.Items[i + 1].Focused = true;
			listView.Items[i + 1].Selected = true;
		}

		/// <summary>
		/// Commits an edit session. An empty label, or a null label when the edit was abandoned,
		/// cancels the edit. For a new item, a failed insert removes the item entirely. Otherwise a
		/// new item gets its ID by looking up the inserted text, and an existing item is renamed by
		/// ID.
		/// </summary>
		protected void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			labelEditAktiv = false;
			if (e.Label == "" || e.Label == null)
			{
				e.CancelEdit = true;
				return;
			}

			// Doubles single quotes so that the text fits inside the SQL string literal: O'Brien
			// becomes O''Brien. The unescaped e.Label is what goes to FügehinzuText.
			string label = e.Label.Replace("'", "''");
			if (listView.Items[e.Item].Tag == null)
			{
				//neuer Eintrag
				if(!ecob.FügehinzuText(e.Label))
				{
                    e.CancelEdit = true;
                    listView.Items.Remove(listView.Items[e.Item]);
                    return;
				}
				listView.Items[e.Item].Tag = Convert.ToInt32(DbConnection.Current.gettext("select " + ecob.AbfrageID + " from " + ecob.Tabelle + " where " + ecob.Abfragespalte + "='" + label + "'"));
			}
			else
			{
				//vorhandener Eintrag
				int id = (int)listView.Items[e.Item].Tag;
				DbConnection.Current.nonquery("update " + ecob.Tabelle + " set " + ecob.Abfragespalte + "='" + label + "' where " + ecob.AbfrageID + "=" + id.ToString());
			}
			// Restores the Enter-to-close button that BeforeLabelEdit removed.
			AcceptButton = buOK;

		}

		protected void listView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
		{
			labelEditAktiv = true;
			// Without this, Enter would click buOK, whose DialogResult closes the form, instead of
			// committing the label.
			AcceptButton = null;
		}

		protected void listView_ItemActivate(object sender, EventArgs e)
		{
			this.buBearbeiten_Click(this, new EventArgs());
		}

		/// <summary>
		/// Writes the new check state as bAnzeigen=True or bAnzeigen=False. Nothing is written
		/// while no item has focus, and nothing for items that have no ID yet.
		/// </summary>
		protected void listView_ItemCheck(object sender, ItemCheckEventArgs ice)
		{
			if(listView.FocusedItem == null)
				return;
			if (listView.Items[ice.Index].Tag == null)
			{
				return;
			}
			int id = (int)listView.Items[ice.Index].Tag;
			bool anzeigen = ice.NewValue == CheckState.Checked;
			DbConnection.Current.nonquery("update " + ecob.Tabelle + " set bAnzeigen=" + anzeigen.ToString() + " where " + ecob.AbfrageID + "=" + id.ToString());
		}
		protected void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool aktiv = (listView.SelectedItems.Count != 0);
			buLöschen.Enabled = aktiv;
			buBearbeiten.Enabled = aktiv;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Widens the only column to the list width minus a scroll bar. When the list grows to
			// 400 pixels, the column becomes 400 minus the scroll bar width, so no horizontal
			// scroll bar appears.
			cHTitel.Width = listView.Width - SystemInformation.VerticalScrollBarWidth;
			base.OnSizeChanged(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (labelEditAktiv)
			{
				// During a label edit, every key goes unchanged to the edit box.
				return base.ProcessCmdKey(ref msg, keyData);
			}
			if (keyData == Keys.Delete)
			{
				buLöschen_Click(this, new EventArgs());
			}
			else if (keyData == Keys.Escape)
			{
				Close();
			}
			else if ((keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.New)) || (keyData == Keys.Insert))
			{
				buNeu_Click(null, null);
			}
			else if ((keyData == Keys.F2) || (keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Edit)))
			{
				buBearbeiten_Click(this, new EventArgs());
			}

			// The key is still passed to the base class after any command has run.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Sets every checkbox, which fires ItemCheck for each item. It then updates the whole
		/// table in one statement, so rows that are not listed change too.
		/// </summary>
		protected void zephirCheckBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			if (zephirCheckBox1.Checked)
			{
				try{
				for( int i = 0; i<listView.Items.Count;i++)
				{
					listView.Items[i].Checked = true;

				}
			    }
				catch (System.ArgumentOutOfRangeException)
				{
					VerweisManager.SendeNachricht(Sprachtools.Translate("Es ist ein Fehler beim Auswählen aller Auswahlboxen aufgetreten!"));
				}
				DbConnection.Current.nonquery("update "+ecob.Tabelle+" set bAnzeigen= 1 where bAnzeigen=0");
			}
			else
			{
				try{
			for( int i = 0; i<listView.Items.Count;i++)
			{
				listView.Items[i].Checked = false;
			}
			}catch (System.ArgumentOutOfRangeException)
			{
				VerweisManager.SendeNachricht(Sprachtools.Translate("Es ist ein Fehler beim Auswählen aller Auswahlboxen aufgetreten!"));
			}
				DbConnection.Current.nonquery("update "+ecob.Tabelle+" set bAnzeigen= 0 where bAnzeigen=1");

			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		// <summary>
		//		Required method for Designer support - do not modify
		//		the contents of this method with the code editor.
		// </summary>
		#region Component Designer generated code
		protected void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitelComboContentEdit));
			this.buNeu = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buLöschen = new System.Windows.Forms.Button();
			this.buOK = new System.Windows.Forms.Button();
			this.buBearbeiten = new System.Windows.Forms.Button();
			this.listView = new BaseControls.ListViewControl.BaseListView();
			this.cHTitel = new System.Windows.Forms.ColumnHeader();
			this.zephirCheckBox1 = new BaseControls.ZephirCheckBox();
			this.SuspendLayout();
			// 
			// buNeu
			// 
			this.buNeu.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.buNeu.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buNeu.ImageIndex = 0;
			this.buNeu.ImageList = this.imageList1;
			this.buNeu.Location = new System.Drawing.Point(8, 3);
			this.buNeu.Name = "buNeu";
			this.buNeu.Size = new System.Drawing.Size(109, 24);
			this.buNeu.TabIndex = 1;
			this.buNeu.Text = "Neu";
			this.buNeu.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buNeu.Click += new System.EventHandler(this.buNeu_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			// 
			// buLöschen
			// 
			this.buLöschen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.buLöschen.Image = ((System.Drawing.Image)(resources.GetObject("buLöschen.Image")));
			this.buLöschen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buLöschen.Location = new System.Drawing.Point(238, 3);
			this.buLöschen.Name = "buLöschen";
			this.buLöschen.Size = new System.Drawing.Size(109, 24);
			this.buLöschen.TabIndex = 5;
			this.buLöschen.Text = "Löschen";
			this.buLöschen.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buLöschen.Click += new System.EventHandler(this.buLöschen_Click);
			// 
			// buOK
			// 
			this.buOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buOK.Location = new System.Drawing.Point(247, 248);
			this.buOK.Name = "buOK";
			this.buOK.Size = new System.Drawing.Size(82, 24);
			this.buOK.TabIndex = 7;
			this.buOK.Text = "Schließen";
			// 
			// buBearbeiten
			// 
			this.buBearbeiten.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.buBearbeiten.Image = ((System.Drawing.Image)(resources.GetObject("buBearbeiten.Image")));
			this.buBearbeiten.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buBearbeiten.Location = new System.Drawing.Point(123, 3);
			this.buBearbeiten.Name = "buBearbeiten";
			this.buBearbeiten.Size = new System.Drawing.Size(109, 24);
			this.buBearbeiten.TabIndex = 9;
			this.buBearbeiten.Text = "Bearbeiten";
			this.buBearbeiten.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buBearbeiten.Click += new System.EventHandler(this.buBearbeiten_Click);
			// 
			// listView
			// 
			this.listView.AllowColumnReorder = true;
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listView.BackColor = System.Drawing.SystemColors.Window;
			this.listView.CheckBoxes = true;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cHTitel});
			this.listView.ForeColor = System.Drawing.SystemColors.ControlText;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.HideSelection = false;
			this.listView.LabelEdit = true;
			this.listView.Location = new System.Drawing.Point(0, 56);
			this.listView.MultiSelect = true;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(327, 184);
			this.listView.SpalteAnpassen = true;
			this.listView.TabIndex = 10;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView_AfterLabelEdit);
			this.listView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView_BeforeLabelEdit);
			this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
			this.listView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView_ItemCheck);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// cHTitel
			// 
			this.cHTitel.Text = "Titel";
			this.cHTitel.Width = 300;
			// 
			// zephirCheckBox1
			// 
			this.zephirCheckBox1.AutoSize = true;
			this.zephirCheckBox1.Location = new System.Drawing.Point(8, 31);
			this.zephirCheckBox1.Name = "zephirCheckBox1";
			this.zephirCheckBox1.ProtectedHelperMessage = null;
			this.zephirCheckBox1.Size = new System.Drawing.Size(110, 19);
			this.zephirCheckBox1.TabIndex = 11;
			this.zephirCheckBox1.Text = "Alle auswählen";
			this.zephirCheckBox1.UseVisualStyleBackColor = true;
			this.zephirCheckBox1.CheckedChanged += new System.EventHandler(this.zephirCheckBox1_CheckedChanged);
			// 
			// TitelComboContentEdit
			// 
			this.AcceptButton = this.buOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(364, 280);
			this.Controls.Add(this.zephirCheckBox1);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.buOK);
			this.Controls.Add(this.buBearbeiten);
			this.Controls.Add(this.buLöschen);
			this.Controls.Add(this.buNeu);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimumSize = new System.Drawing.Size(380, 175);
			this.Name = "TitelComboContentEdit";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
