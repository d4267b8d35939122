/*
 * Shows a dialog for choosing one or more users who are not locked (bGesperrt=0) from the current
 * user table. The constructor lists every such user with a wildcard search, marks the preselected
 * user, and sets the column types. Suchen builds a LIKE query from the search text and refills the
 * list view. The selection handler keeps selUser and selUsers up to date, and callers read them
 * through the properties once the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Interaktion mit Benutzern
	/// </summary>
	public class BenutzerauswahlDialog : ZephirBaseDialog, IBenutzerauswahl
	{
		User selUser;
		List<User> selUsers;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbSuche;
		private System.Windows.Forms.Button buAktualisieren;
		private System.Windows.Forms.GroupBox gbBenutzer;
		private BaseListView lvBenutzer;
		private ZephirButton buOK;
		private ZephirButton buAbbrechen;
		private System.Windows.Forms.TextBox tbSuche;
		private System.Windows.Forms.ColumnHeader chNr;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chVorname;
		private ZephirLabel laErgebnisse;
		private ZephirLabel laGefDS;

		/// <summary>
		/// Bitte konstruieren Sie mit der überladenen Version.
		/// </summary>
		private BenutzerauswahlDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Konstruiert den Benutzerauswahldialog
		/// </summary>
    /// <param name="Vorauswahl">User, der vorausgewählt sein soll</param>
		/// <param name="MehrFachAuswahl">Wird Mehrfachauswahl erlaubt? Sichtbar ist das aber erst nach dem Schließen des Fensters</param>
		public BenutzerauswahlDialog(User Vorauswahl, bool MehrFachAuswahl = false)
		{
			InitializeComponent();

			// Suchen needs User.Current for the table name, so without it the list stays empty and
			// both selection fields stay null.
			if (User.Current == null)
			{
				return;
			}

			selUser = Vorauswahl;
			selUsers = new List<User>();
			// The list holds the preselection if there is one, so a caller that reads
			// AusgewählterUsers without any selection change gets that single entry.
			if (Vorauswahl != null)
			{
				selUsers.Add(Vorauswahl);
			}

			// Suchen turns "*" into "%", skips all filter terms and so lists every user who is not
			// locked.
			tbSuche.Text = "*";
			Suchen();

			if (selUser != null)
			{
				// ausgewählten Benutzer selektieren
				for (int i = 0; i < lvBenutzer.Items.Count; i++)
				{
					// Tag holds the UserID that Suchen stored, so the first row with the
					// preselected ID is selected and scrolled into view.
					if (selUser.ID == (int)lvBenutzer.Items[i].Tag)
					{
						lvBenutzer.Items[i].Selected = true;
						lvBenutzer.Items[i].EnsureVisible();
	
						break;
					}
				}
			}

			// The array is indexed by each header's Index, so the number column gets INT and both
			// name columns get STRING whatever their declared order.
			ZephirColumnTypes[] newType = new ZephirColumnTypes[lvBenutzer.Columns.Count];

			newType[chNr.Index] = ZephirColumnTypes.INT;
			newType[chName.Index] = ZephirColumnTypes.STRING;
			newType[chVorname.Index] = ZephirColumnTypes.STRING;

			lvBenutzer.SetColumnTypes(newType);
			// The selection handler reads MultiSelect to decide whether to rebuild selUsers.
			lvBenutzer.MultiSelect = MehrFachAuswahl;
		}

		/// <summary>
		/// Der ausgewählte Benutzer
		/// </summary>
		public User AusgewählterUser
		{
			get { return selUser; }
			set { selUser = value; }
		}

		/// <summary>
		/// Die ausgewählten Benutzer
		/// </summary>
		public List<User> AusgewählterUsers
		{
			get { return selUsers; }
			set { selUsers = value; }
		}

		/// <summary>
		/// Sucht nach Benutzern
		/// </summary>
		void Suchen()
		{
			string where = "SELECT UserID,aName,aVName,aUsernummer " +
			 "FROM " + User.Current.table + " WHERE bGesperrt=0 ";

			// The user's wildcards become SQL ones, so "*" maps to "%" and "?" maps to "_".
			string suche = tbSuche.Text.Trim().Replace("*", "%").Replace("?", "_");

			if (suche != "%")
			{
				// Each space-separated term adds its own AND group, so a row must match every term
				// in its number, last name or first name. For example, "Mü an" requires "Mü%" and
				// "an%" to match. Empty pieces from repeated spaces are skipped.
				string[] sucheArr = suche.Split(' ');

				foreach (string i in sucheArr)
				{
					string wert = i.Trim();

					if (wert.Length == 0)
					{
						continue;
					}

					// A term without a trailing "%" becomes a prefix match, so "Mei" turns into
					// "Mei%".
					if (!i.EndsWith("%"))
					{
						wert += '%';
					}

					// Single quotes are doubled so the value stays inside the SQL string literal,
					// so "O'Neil" becomes "O''Neil%".
					wert = wert.Replace("'", "''");

					where += "AND (";
					where += "aUsernummer LIKE '" + wert + "' OR ";
					where += "aName LIKE '" + wert + "' OR ";
					where += "aVName LIKE '" + wert + "'";
					where += ")";
				}
			}

			lvBenutzer.Items.Clear();

			using(DataReaderEx reader = DbConnection.Current.getResultReaderEx(where))
			{
				while (reader.Read())
				{
					// The item starts with one empty subitem per column, so each field can be
					// written at its column's Index.
					ListViewItem lvi = new ListViewItem(new string[lvBenutzer.Columns.Count]);
					lvi.SubItems[chNr.Index].Text = reader.GetString("aUsernummer");
					lvi.SubItems[chVorname.Index].Text = reader.GetString("aVName");
					lvi.SubItems[chName.Index].Text = reader.GetString("aName");
					lvi.Tag = reader.GetInt32("UserID");

					// Rows are collected with AddOptimiert and shown together by
					// ShowAddedListViewItems after the loop.
					lvBenutzer.Items.AddOptimiert(lvi);
				}

				lvBenutzer.Items.ShowAddedListViewItems();

				lvBenutzer.SortBy();
			}

			laErgebnisse.Text = lvBenutzer.Items.Count.ToString();
		}

		#region Events

		private void buAktualisieren_Click(object sender, EventArgs e)
		{
			Suchen();
		}

		private void lvBenutzer_SelectedIndexChanged(object sender, EventArgs e)
		{
			// selUser is the first selected row, or null when nothing is selected.
			selUser = lvBenutzer.SelectedItems.Count < 1 ? null : new User((int)lvBenutzer.SelectedItems[0].Tag, false);

			if (lvBenutzer.MultiSelect)
			{
				// In multi-select mode the list is rebuilt from all selected rows and set to null
				// when none are selected. In single-select mode selUsers keeps its earlier value.
				selUsers = new List<User>();

				foreach (ListViewItem lvi in lvBenutzer.SelectedItems)
				{
					selUsers.Add(new User((int)lvi.Tag, false));
				}

				if (selUsers.IstNullOderEmpty())
				{
					selUsers = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Verarbeitet Tastatur-Eingaben im Dialog
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="keyData">Tastatureingabe</param>
		/// <returns>true, wenn Tastatureingabe verarbeitet wurde</returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// && binds before ||, so the search key always searches, while Enter searches only
			// when the search box or the search button has focus.
			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Suchen) ||
			    keyData == Keys.Enter && (buAktualisieren.Focused || tbSuche.Focused))
			{
				Suchen();
				return true;
			}
			// The dropdown key switches focus between the list and the search box.
			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Dropdown))
			{
				if (lvBenutzer.Focused)
				{
					tbSuche.Focus();
				}
				else
					lvBenutzer.Focus();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Gibt die verwendeten Ressourcen frei
		/// </summary>
		/// <param name="disposing">true, wenn verwaltete Ressourcen freigegeben werden sollen</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenutzerauswahlDialog));
			this.gbSuche = new System.Windows.Forms.GroupBox();
			this.laErgebnisse = new ZephirLabel();
			this.laGefDS = new ZephirLabel();
			this.tbSuche = new System.Windows.Forms.TextBox();
			this.buAktualisieren = new System.Windows.Forms.Button();
			this.gbBenutzer = new System.Windows.Forms.GroupBox();
			this.lvBenutzer = new BaseListView();
			this.chNr = new System.Windows.Forms.ColumnHeader();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chVorname = new System.Windows.Forms.ColumnHeader();
			this.buOK = new ZephirButton();
			this.buAbbrechen = new ZephirButton();
			this.gbSuche.SuspendLayout();
			this.gbBenutzer.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbSuche
			// 
			this.gbSuche.Controls.Add(this.laErgebnisse);
			this.gbSuche.Controls.Add(this.laGefDS);
			this.gbSuche.Controls.Add(this.tbSuche);
			this.gbSuche.Controls.Add(this.buAktualisieren);
			this.gbSuche.Location = new System.Drawing.Point(0, 0);
			this.gbSuche.Name = "gbSuche";
			this.gbSuche.Size = new System.Drawing.Size(360, 64);
			this.gbSuche.TabIndex = 0;
			this.gbSuche.TabStop = false;
			this.gbSuche.Text = "Suche";
			// 
			// laErgebnisse
			// 
			this.laErgebnisse.AutoSize = true;
			this.laErgebnisse.Location = new System.Drawing.Point(168, 40);
			this.laErgebnisse.Name = "laErgebnisse";
			this.laErgebnisse.Size = new System.Drawing.Size(14, 15);
			this.laErgebnisse.TabIndex = 4;
			this.laErgebnisse.Text = "0";
			this.laErgebnisse.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// laGefDS
			// 
			this.laGefDS.AutoSize = true;
			this.laGefDS.Location = new System.Drawing.Point(8, 40);
			this.laGefDS.Name = "laGefDS";
			this.laGefDS.Size = new System.Drawing.Size(141, 15);
			this.laGefDS.TabIndex = 3;
			this.laGefDS.Text = "gefundenen Datensätze:";
			this.laGefDS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbSuche
			// 
			this.tbSuche.Location = new System.Drawing.Point(8, 16);
			this.tbSuche.Name = "tbSuche";
			this.tbSuche.Size = new System.Drawing.Size(256, 21);
			this.tbSuche.TabIndex = 1;
			// 
			// buAktualisieren
			// 
			this.buAktualisieren.Location = new System.Drawing.Point(272, 16);
			this.buAktualisieren.Name = "buAktualisieren";
			this.buAktualisieren.Size = new System.Drawing.Size(78, 21);
			this.buAktualisieren.TabIndex = 2;
			this.buAktualisieren.Text = "Suchen";
			this.buAktualisieren.UseVisualStyleBackColor = true;
			this.buAktualisieren.Click += new System.EventHandler(this.buAktualisieren_Click);
			// 
			// gbBenutzer
			// 
			this.gbBenutzer.Controls.Add(this.lvBenutzer);
			this.gbBenutzer.Location = new System.Drawing.Point(0, 64);
			this.gbBenutzer.Name = "gbBenutzer";
			this.gbBenutzer.Size = new System.Drawing.Size(360, 384);
			this.gbBenutzer.TabIndex = 1;
			this.gbBenutzer.TabStop = false;
			this.gbBenutzer.Text = "Benutzer";
			// 
			// lvBenutzer
			// 
			this.lvBenutzer.AllowColumnReorder = true;
			this.lvBenutzer.BackColor = System.Drawing.SystemColors.Window;
			this.lvBenutzer.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.chNr,
			this.chName,
			this.chVorname});
			this.lvBenutzer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lvBenutzer.FullRowSelect = true;
			this.lvBenutzer.GridLines = true;
			this.lvBenutzer.HideSelection = false;
			this.lvBenutzer.Location = new System.Drawing.Point(8, 16);
			this.lvBenutzer.Name = "lvBenutzer";
			this.lvBenutzer.Size = new System.Drawing.Size(344, 360);
			this.lvBenutzer.SpalteAnpassen = true;
			this.lvBenutzer.TabIndex = 4;
			this.lvBenutzer.UseCompatibleStateImageBehavior = false;
			this.lvBenutzer.View = System.Windows.Forms.View.Details;
			this.lvBenutzer.SelectedIndexChanged += new System.EventHandler(this.lvBenutzer_SelectedIndexChanged);
			// 
			// chNr
			// 
			this.chNr.Text = "Nr.";
			// 
			// chName
			// 
			this.chName.Text = "Nachname";
			this.chName.Width = 143;
			// 
			// chVorname
			// 
			this.chVorname.Text = "Vorname";
			this.chVorname.Width = 137;
			// 
			// buOK
			// 
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buOK.Location = new System.Drawing.Point(204, 456);
			this.buOK.Name = "buOK";
			this.buOK.Size = new System.Drawing.Size(75, 23);
			this.buOK.TabIndex = 5;
			this.buOK.Text = "OK";
			this.buOK.UseVisualStyleBackColor = true;
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buAbbrechen.Location = new System.Drawing.Point(284, 456);
			this.buAbbrechen.Name = "buAbbrechen";
			this.buAbbrechen.Size = new System.Drawing.Size(75, 23);
			this.buAbbrechen.TabIndex = 8;
			this.buAbbrechen.Text = "Abbrechen";
			this.buAbbrechen.UseVisualStyleBackColor = true;
			// 
			// BenutzerauswahlDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(363, 484);
			this.Controls.Add(this.buAbbrechen);
			this.Controls.Add(this.buOK);
			this.Controls.Add(this.gbBenutzer);
			this.Controls.Add(this.gbSuche);
			this.FormSize = new System.Drawing.Size(379, 523);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "BenutzerauswahlDialog";
			this.Text = "Benutzerauswahl";
			this.gbSuche.ResumeLayout(false);
			this.gbSuche.PerformLayout();
			this.gbBenutzer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
