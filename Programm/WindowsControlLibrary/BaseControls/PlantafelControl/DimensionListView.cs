/*
 * A WinForms user control that shows, in a tree list view, the element of one dimension that
 * belongs to the current plan-board focus, and keeps that list in step with the focus. Init
 * connects the control to a PlantafelControl's context. Mouse events set the focus and are passed
 * on to the board, activating the focused row navigates to it, and an optional comment box writes
 * edits back to the element's settings. Sync reloads the list through the virtual InitData only
 * when a different element is needed, then selects the focus row. InitPlantafelSync runs Sync on
 * every focus change, so Init must be called first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.TreeListView;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
	public class DimensionListView : ZephirUserControl
	{
		private TextBox tbKommentar;
		private System.ComponentModel.IContainer components;

		public DimensionListView()
		{
			InitializeComponent();

			// Without a current user the constructor returns early, so the list-view name suffix
			// and ProtectedSperre are left unset.
			if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
				return;

			this.tlvDimension.ListViewNameSuffix = this.GetType().Name;

			this.ProtectedSperre = true;
		}

		public WindowsControlLibrary.SpecialControls.TreeListView.TreeListView tlvDimension;
		public PictureBox pictureBoxÜberschrift;
		public WindowsControlLibrary.BaseControls.ZephirLabel labelÜberschrift;
		public FlowLayoutPanel flowLayoutPanelÜberschrift;
		public PlantafelDimension PlantafelDimension { get; set; }
		protected PlantafelKontext Kontext { get; set; }

		/// <summary>
		/// This must run before InitPlantafelSync or Sync, because both read Kontext. Reset keeps
		/// the list hidden until data arrives.
		/// </summary>
		protected void Init(PlantafelDimension PlantafelDimension, PlantafelControl PlantafelControl, TextBox TbKommentar = null)
		{
			this.PlantafelDimension = PlantafelDimension;
			tbKommentar = TbKommentar;
			this.Kontext = PlantafelControl.Kontext; 

			this.Reset();

			this.tlvDimension.MouseDown += (sender, e) =>
			{
				if (sender is TreeListView view)
				{
					var item = view.GetItemAt(e.Location);
					// Only rows whose Tag is an IFokusElement change the focus. Clicks on empty
					// space or on rows with other tags do nothing.
					if (item?.Tag is IFokusElement element)
						Kontext.PlantafelFokus.Init(element, PlantafelControl.GetCurrentOffset(), e.Button, true, false, true);
				}
			};

			this.tlvDimension.MouseUp += PlantafelControl.Plantafel_MouseUp;
			this.tlvDimension.MouseMove += PlantafelControl.Plantafel_MouseMove;

			tlvDimension.ItemActivate += (sender, e) =>
			{
				try
				{
					// Navigation happens only when data is loaded, exactly one row is selected,
					// and that row's tag is already the focus element, which the MouseDown handler
					// normally sets first.
					if (Kontext.DatenGeladen && tlvDimension.SelectedItems.Count == 1)
						if (Kontext.PlantafelFokus.FokusElement == (tlvDimension.SelectedItems[0]?.Tag as IFokusElement))
						{
							var parentForm = PlantafelControl.GotoFokusElement(Kontext.PlantafelFokus.FokusElement, false, true);
							if (parentForm != null)
								Daten.VerweisManager.SendeNachricht(parentForm);

							PlantafelControl.Refresh();
						}
				}
				catch (Exception ex) { Daten.VerweisManager.SendeAusnahme(ex); }
			};

			if (tbKommentar != null)
				tbKommentar.TextChanged += (sender, e) =>
				{
					try
					{
						// Text changes outside edit mode are not stored. The text comparison also
						// stops Sync's own assignment of an unchanged comment from marking the
						// settings as modified.
						if (Kontext.Editiermodus)
						{
							if (Kontext.PlantafelFokus.FokusElement?.GetDimensionElement(this.PlantafelDimension, Kontext) is IDimensionElement element
								&& element.Einstellungen.Kommentar != tbKommentar.Text)
							{
								element.Einstellungen.SetModified();
								element.Einstellungen.Kommentar = tbKommentar.Text;
							}
						}
					}
					catch (Exception ex) { Daten.VerweisManager.SendeAusnahme(ex); }
				};
		}

		public virtual void InitData(IDimensionElement DimensionElement)
		{
			Reset();
			tlvDimension.Visible = true;
		}

		public void InitPlantafelSync() => Kontext.PlantafelFokus.FokusChanged += (sender, e) => Sync(out _);

		/// <summary>
		/// Each argument left null leaves its part of the heading unchanged.
		/// </summary>
		public void SetÜberschrift(string Überschrift = null, Image Image = null, bool? ShowImage = null, bool? ShowÜberschrift = null)
		{
			if (ShowÜberschrift != null)
				this.flowLayoutPanelÜberschrift.Visible = ShowÜberschrift.Value;

			if (Überschrift != null)
				this.labelÜberschrift.Text = Überschrift;

			if (ShowImage != null)
				this.pictureBoxÜberschrift.Visible = ShowImage.Value;

			if (Image != null)
				this.pictureBoxÜberschrift.Image = Image;
		}

		public void Select(IFokusElement Tag)
		{
			// If the tag is already the single selection, the row is only scrolled into view.
			// Otherwise the first matching item in the whole tree is selected, and if nothing
			// matches the selection stays empty.
			if (tlvDimension.SelectedItems.Count == 1 && tlvDimension.SelectedItems[0].Tag == Tag)
				tlvDimension.SelectedItems[0].EnsureVisible();
			else
			{
				tlvDimension.SelectedItems.Clear();

				foreach (TreeListViewItem item in tlvDimension.ItemsRekursiv)
					if (item.Tag == Tag)
					{
						item.Selected = true;
						item.EnsureVisible();

						break;
					}
			}
		}

		// Hier muss auch der Kommentar synchronisiert werden, deshalb müssen wir ein TextBox-Feld als Parameter übergeben und dieses auch überschreiben, sonst werden
		// veränderte Kommentare verloren gehen.

		public virtual IDimensionElement Sync(out bool Inited)
		{
			Inited = false;

			if (Kontext.PlantafelFokus.FokusElement?.GetDimensionElement(PlantafelDimension, Kontext) is IDimensionElement element)
			{
				// The list is reloaded unless it holds exactly one top item tagged with this
				// element. For example, an empty list or a different element calls InitData and
				// sets Inited to true.
				if (tlvDimension.Items.Count != 1 || tlvDimension.Items[0].Tag as IDimensionElement != element)
				{
					InitData(element);
					Inited = true;
				}

				Select(Kontext.PlantafelFokus.FokusElement);

				if (tbKommentar != null)
					tbKommentar.Text = element.Einstellungen.Kommentar;

				return element;
			}
			else
			{
				Reset();
				return null;
			}
		}

		/// <summary>
		/// Called when there is no element for the focus, and by InitData before it refills the
		/// list.
		/// </summary>
		public void Reset()
		{
			tlvDimension.Empty();
			tlvDimension.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.flowLayoutPanelÜberschrift = new System.Windows.Forms.FlowLayoutPanel();
			this.pictureBoxÜberschrift = new System.Windows.Forms.PictureBox();
			this.labelÜberschrift = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tlvDimension = new WindowsControlLibrary.SpecialControls.TreeListView.TreeListView();
			this.flowLayoutPanelÜberschrift.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).BeginInit();
			this.SuspendLayout();
			// 
			// flowLayoutPanelÜberschrift
			// 
			this.flowLayoutPanelÜberschrift.Controls.Add(this.pictureBoxÜberschrift);
			this.flowLayoutPanelÜberschrift.Controls.Add(this.labelÜberschrift);
			this.flowLayoutPanelÜberschrift.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanelÜberschrift.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanelÜberschrift.Name = "flowLayoutPanelÜberschrift";
			this.flowLayoutPanelÜberschrift.Size = new System.Drawing.Size(237, 23);
			this.flowLayoutPanelÜberschrift.TabIndex = 1;
			// 
			// pictureBoxÜberschrift
			// 
			this.pictureBoxÜberschrift.Image = global::Forms.Properties.Resources.gruenerpfeil;
			this.pictureBoxÜberschrift.Location = new System.Drawing.Point(3, 3);
			this.pictureBoxÜberschrift.Name = "pictureBoxÜberschrift";
			this.pictureBoxÜberschrift.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxÜberschrift.TabIndex = 41;
			this.pictureBoxÜberschrift.TabStop = false;
			this.pictureBoxÜberschrift.Visible = false;
			// 
			// labelÜberschrift
			// 
			this.labelÜberschrift.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.labelÜberschrift.Location = new System.Drawing.Point(25, 0);
			this.labelÜberschrift.Name = "labelÜberschrift";
			this.labelÜberschrift.Size = new System.Drawing.Size(100, 23);
			this.labelÜberschrift.TabIndex = 42;
			this.labelÜberschrift.Text = "Liste";
			this.labelÜberschrift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlvDimension
			// 
			this.tlvDimension.AllowColumnReorder = true;
			this.tlvDimension.BackColor = System.Drawing.SystemColors.Window;
			this.tlvDimension.CollapseOnDblClick = false;
			this.tlvDimension.Comparer = null;
			this.tlvDimension.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlvDimension.ExpandMethod = WindowsControlLibrary.SpecialControls.TreeListView.TreeListViewExpandMethod.None;
			this.tlvDimension.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tlvDimension.FullRowSelect = true;
			this.tlvDimension.GridLines = true;
			this.tlvDimension.HasMarquee = false;
			this.tlvDimension.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.tlvDimension.HideSelection = false;
			this.tlvDimension.InEdit = false;
			this.tlvDimension.Location = new System.Drawing.Point(0, 23);
			this.tlvDimension.MultiSelect = false;
			this.tlvDimension.Name = "tlvDimension";
			this.tlvDimension.Size = new System.Drawing.Size(237, 137);
			this.tlvDimension.SpalteAnpassen = true;
			this.tlvDimension.TabIndex = 0;
			this.tlvDimension.Updating = false;
			this.tlvDimension.UseCompatibleStateImageBehavior = false;
			this.tlvDimension.View = System.Windows.Forms.View.Details;
			// 
			// DimensionListView
			// 
			this.Controls.Add(this.tlvDimension);
			this.Controls.Add(this.flowLayoutPanelÜberschrift);
			this.Name = "DimensionListView";
			this.Size = new System.Drawing.Size(237, 160);
			this.flowLayoutPanelÜberschrift.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
