/*
 * Builds a settings dialog in which each document-type assignment gets a label and a drop-down of
 * document types. The constructor loads all assignments and splits them into those whose folder is
 * Belege and all others. It sorts each group and fills one scrolling panel per group. Each combo
 * box is bound to the document-type list, preselected with the assignment's current type, and
 * linked to its assignment through Tag. After loading, a change in a combo box marks that
 * assignment modified and stores the chosen type on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Basis.Dms
{
	/// <summary>
	/// Lets the user pick the DMS category for each document type and for each other folder.
	/// </summary>
	public class DmsEinstellungstafel : ZephirDialog
	{

		private static List<(BelegTyp belegtyp, ComboBox comboBox)> comboboxPaare;

		/// <summary>
		/// alle holds every loaded assignment. Belege and Sonst are built from filtered subsets of
		/// alle's list, and the rows are made from them.
		/// </summary>
		private EcoDMSDokumentArtZuordnungen dokArtZuordnungenalle;
		private EcoDMSDokumentArtZuordnungen dokArtZuordnungenBelege;
		private EcoDMSDokumentArtZuordnungen dokArtZuordnungenSonst;

		private System.ComponentModel.IContainer components;
		private GroupBox gbSonst;
		private GroupBox gbBelegtypen;
		public FlowLayoutPanel pBelegtypen;
		public FlowLayoutPanel pSonst;

		/// <summary>
		/// True while the constructor builds the rows. Setting DataSource and SelectedValue raises
		/// SelectedIndexChanged, and this flag keeps those events from marking every entry as
		/// modified.
		/// </summary>
		private bool laden = true;

		public DmsEinstellungstafel()
		{
			InitializeComponent();
			// Without a current user nothing is loaded and both panels stay empty.
			if(User.Current == null)
				return;

			dokArtZuordnungenalle = new EcoDMSDokumentArtZuordnungen();
			EcoDMSDokumentArtZuordnungen.DokumentArtenZuordnungenLaden();
			dokArtZuordnungenBelege = new EcoDMSDokumentArtZuordnungen(dokArtZuordnungenalle.DokuArtZuordnungsListe.Where(l => l.DmsOrdner == DmsOrdner.Belege).ToList());
			dokArtZuordnungenSonst = new EcoDMSDokumentArtZuordnungen(dokArtZuordnungenalle.DokuArtZuordnungsListe.Where(l => l.DmsOrdner != DmsOrdner.Belege).ToList());
			// string.Compare accepts null, so a null name sorts before any other name instead of
			// throwing.
			dokArtZuordnungenBelege.DokuArtZuordnungsListe.Sort((x, y) => string.Compare(x.Belegtypbez, y.Belegtypbez));
			// Entries without a folder compare as null and come first here. The loop below then
			// skips them.
			dokArtZuordnungenSonst.DokuArtZuordnungsListe.Sort((x, y) => string.Compare(x.DmsOrdner?.Bezeichnung, y.DmsOrdner?.Bezeichnung));

			foreach(var DokuZuordnung in dokArtZuordnungenBelege.DokuArtZuordnungsListe)
			{
				var label = new Label();
				label.AutoSize = false;
				label.Size = new System.Drawing.Size(146, 21);
				label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

				// For document types the label shows the type's ToString() text and not a folder
				// name.
				String comboBezeichnung = DokuZuordnung.Belegtyp.ToString();
				label.Text = comboBezeichnung;
				this.pBelegtypen.Controls.Add(label);


				var comboBox = new ComboBox();
				comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				comboBox.FormattingEnabled = true;
				comboBox.Size = new System.Drawing.Size(201, 21);
				this.pBelegtypen.Controls.Add(comboBox);

				InitComboBox(comboBox);
				// SelectedValue is matched against the ID value member, so the row opens showing
				// the assignment's current document type. The handler is attached only after this
				// preselection.
				comboBox.SelectedValue = DokuZuordnung.Dokumentart.ID;

				// The Tag holds the same assignment object that sits in the list, so a change in
				// the combo box edits the loaded entry.
				comboBox.Tag = DokuZuordnung;
				comboBox.SelectedIndexChanged += cob_SelectedIndexChanged;
			}

			foreach(var DokuZuordnung in dokArtZuordnungenSonst.DokuArtZuordnungsListe)
			{
				var label = new Label();
				label.AutoSize = false;
				label.Size = new System.Drawing.Size(108, 21);
				label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

				// Assignments without a folder get no label or combo box, so they cannot be edited
				// in this dialog.
				if(DokuZuordnung.DmsOrdner != null)
				{
					String comboBezeichnung = DokuZuordnung.DmsOrdner.Bezeichnung;
					// The prefix is removed only from the label text, so "PPS-Ressourcen-X" is
					// shown as "X".
					comboBezeichnung = comboBezeichnung.Replace("PPS-Ressourcen-", "");

					label.Text = comboBezeichnung;
					this.pSonst.Controls.Add(label);


					var comboBox = new ComboBox();
					comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					comboBox.FormattingEnabled = true;
					comboBox.Size = new System.Drawing.Size(201, 21);
					this.pSonst.Controls.Add(comboBox);

					InitComboBox(comboBox);
					comboBox.SelectedValue = DokuZuordnung.Dokumentart.ID;
					comboBox.Tag = DokuZuordnung;
					comboBox.SelectedIndexChanged += cob_SelectedIndexChanged;
				}
			}

			// Cleared only after all rows exist, so from here on only user changes mark an entry
			// modified.
			laden = false;

		}
		private void InitComboBox(ComboBox CB)
		{
			// Each combo box gets its own BindingSource. Combo boxes bound straight to the same
			// list would share one selection.
			CB.DataSource = new BindingSource(EcoDmsDokumentArten.DokumentArten, null);
			CB.DisplayMember = "Bezeichnung";
			CB.ValueMember = "ID";
		}

		/// <summary>
		/// Marks the entry modified and then stores the selected document type on it. SelectedItem
		/// is the bound list item, which is why it can be cast straight to EcoDmsDokumentArt.
		/// </summary>
		private void cob_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!laden)
			{
				// Every combo box created in the constructor carries its assignment in Tag. This
				// check skips any sender without one.
				if((sender as ComboBox).Tag !=null)
				{
					((EcoDMSDokumentArtZuordnung)(sender as ComboBox).Tag).SetModified();
					((EcoDMSDokumentArtZuordnung)(sender as ComboBox).Tag).Dokumentart = (EcoDmsDokumentArt)(sender as ComboBox).SelectedItem;	
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Belegtypen group is docked left at a fixed width of 741, and the Sonst group fills
		/// the remaining space. The SetChildIndex calls bring the button panel to the front, above
		/// both groups.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DmsEinstellungstafel));
			this.gbSonst = new GroupBox();
			this.pSonst = new FlowLayoutPanel();
			this.gbBelegtypen = new GroupBox();
			this.pBelegtypen = new FlowLayoutPanel();
			this.buttonPanel.SuspendLayout();
			this.gbSonst.SuspendLayout();
			this.gbBelegtypen.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(564, 9);
			this.buAbbrechen.Margin = new Padding(4, 3, 4, 3);
			this.buAbbrechen.Size = new System.Drawing.Size(93, 27);
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(463, 9);
			this.buOK.Margin = new Padding(4, 3, 4, 3);
			this.buOK.Size = new System.Drawing.Size(93, 27);
			// 
			// buttonPanel
			// 
			this.buttonPanel.Location = new System.Drawing.Point(741, 544);
			this.buttonPanel.Margin = new Padding(4, 3, 4, 3);
			this.buttonPanel.Size = new System.Drawing.Size(663, 46);
			// 
			// gbSonst
			// 
			this.gbSonst.Controls.Add(this.pSonst);
			this.gbSonst.Dock = DockStyle.Fill;
			this.gbSonst.Location = new System.Drawing.Point(741, 0);
			this.gbSonst.Margin = new Padding(4, 3, 4, 3);
			this.gbSonst.Name = "gbSonst";
			this.gbSonst.Padding = new Padding(4, 3, 4, 3);
			this.gbSonst.Size = new System.Drawing.Size(663, 590);
			this.gbSonst.TabIndex = 1;
			this.gbSonst.TabStop = false;
			this.gbSonst.Text = "Sonstiges";
			// 
			// pSonst
			// 
			this.pSonst.AutoScroll = true;
			this.pSonst.Dock = DockStyle.Fill;
			this.pSonst.Location = new System.Drawing.Point(4, 17);
			this.pSonst.Margin = new Padding(4, 3, 4, 3);
			this.pSonst.Name = "pSonst";
			this.pSonst.Size = new System.Drawing.Size(655, 570);
			this.pSonst.TabIndex = 0;
			// 
			// gbBelegtypen
			// 
			this.gbBelegtypen.Controls.Add(this.pBelegtypen);
			this.gbBelegtypen.Dock = DockStyle.Left;
			this.gbBelegtypen.Location = new System.Drawing.Point(0, 0);
			this.gbBelegtypen.Margin = new Padding(4, 3, 4, 3);
			this.gbBelegtypen.Name = "gbBelegtypen";
			this.gbBelegtypen.Padding = new Padding(4, 3, 4, 3);
			this.gbBelegtypen.Size = new System.Drawing.Size(741, 590);
			this.gbBelegtypen.TabIndex = 2;
			this.gbBelegtypen.TabStop = false;
			this.gbBelegtypen.Text = "Belegtypen";
			// 
			// pBelegtypen
			// 
			this.pBelegtypen.AutoScroll = true;
			this.pBelegtypen.Dock = DockStyle.Fill;
			this.pBelegtypen.Location = new System.Drawing.Point(4, 17);
			this.pBelegtypen.Margin = new Padding(4, 3, 4, 3);
			this.pBelegtypen.Name = "pBelegtypen";
			this.pBelegtypen.Size = new System.Drawing.Size(733, 570);
			this.pBelegtypen.TabIndex = 0;
			// 
			// DmsEinstellungstafel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1404, 590);
			this.Controls.Add(this.gbSonst);
			this.Controls.Add(this.gbBelegtypen);
			this.FormSize = new System.Drawing.Size(1420, 629);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.Margin = new Padding(4, 3, 4, 3);
			this.Name = "DmsEinstellungstafel";
			this.Text = "DMS-Einstellungstafel";
			this.Controls.SetChildIndex(this.gbBelegtypen, 0);
			this.Controls.SetChildIndex(this.gbSonst, 0);
			this.Controls.SetChildIndex(this.buttonPanel, 0);
			this.buttonPanel.ResumeLayout(false);
			this.gbSonst.ResumeLayout(false);
			this.gbBelegtypen.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
