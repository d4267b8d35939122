/*
 * A base MDI form with a search list on one side and a detail panel behind a splitter on the
 * other. Selecting a list entry loads that record into datensatzEx through DatensatzLaden, and
 * TabLoader fills only the visible tab page. The toolbar actions Neu, Kopieren, Bearbeiten,
 * Verwerfen, Speichern and Löschen work on that record and keep aktItem in step with it.
 * UpdateButtons enables each toolbar button from the record's state and PermSet. Subclasses must
 * override the virtual hooks, because their base bodies throw NotImplementedException.
 */
using DatabaseLibrary.Base;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Daten;
using System.Drawing;
using ZephirFormSplitter;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Adds the list-and-detail workflow on top of MdiToolbarForm and hands its splitter controls
	/// to the splitter provider through ISplitterSupport.
	/// </summary>
	public class MdiSplitterForm : MdiToolbarForm, ISplitterSupport
	{
		protected TabPageLadeToolkit TabLoader { get; } = new TabPageLadeToolkit();

		/// <summary>
		/// The list entry that shows the current record. Neu, Kopieren and the selection handler
		/// set it, and Verwerfen and Speichern refresh or remove it.
		/// </summary>
		private ListViewItem aktItem;

		/// <summary>
		/// The current record, or null when nothing is selected; Datensatz returns this same
		/// object.
		/// </summary>
		protected LockableDatensatz datensatzEx;

		public MdiSplitterForm()
		{
			InitializeComponent();
		}

		/// <param name="LizenzTyp">Lizenzklasse ab der das Control angezeigt werden soll (0 = immer)</param>
		/// <param name="Rolle">Rolle die minimal benötigt wird, um das Control zu sehen</param>
		public MdiSplitterForm(CallaTia.Basis.LizenzTyp LizenzTyp, Rolle Rolle) : this(new[] { LizenzTyp }, Rolle) { }

		/// <param name="Lizenztypen">Lizenzklasse ab der das Control angezeigt werden soll (0 = immer)</param>
		/// <param name="Rolle">Rolle die minimal benötigt wird, um das Control zu sehen</param>
		public MdiSplitterForm(CallaTia.Basis.LizenzTyp[] Lizenztypen, Rolle Rolle) : this(User.Current, Lizenztypen, Rolle) { }

		/// <param name="LizenzTyp">Lizenzklasse ab der das Control angezeigt werden soll (0 = immer)</param>
		/// <param name="Rolle">Rolle die minimal benötigt wird, um das Control zu sehen</param>
		public MdiSplitterForm(User a, CallaTia.Basis.LizenzTyp LizenzTyp, Rolle Rolle) : this((User)null, new[] { LizenzTyp }, Rolle) { }

		/// <param name="Lizenztypen">Lizenzklasse ab der das Control angezeigt werden soll (0 = immer)</param>
		/// <param name="Rolle">Rolle die minimal benötigt wird, um das Control zu sehen</param>
		public MdiSplitterForm(User a, CallaTia.Basis.LizenzTyp[] Lizenztypen, Rolle Rolle) : base((User)null, Lizenztypen, Rolle)
		{
			InitializeComponent();
		}

		protected override IDatensatz Datensatz => datensatzEx;


		/// <summary>
		/// The cast holds because CreateProfilWindowProvider always creates a
		/// SplitterWindowProvider.
		/// </summary>
		protected SplitterWindowProvider ProfilWindowProvider => (SplitterWindowProvider)base.ProfilWindowProvider;

		#region implement ISplitterWindow
		/// <summary>
		/// These explicit members give the splitter provider the search panel, splitter, detail
		/// panel, toolbar, tooltip and window text without making them public.
		/// </summary>
		Control ISplitterSupport.SuchPanel => SuchPanel;

		Splitter ISplitterSupport.DetailSplitter => splitterDetails;

		Control ISplitterSupport.DetailPanel => panelDetails;

		ToolStrip ISplitterSupport.ToolStrip => toolStripBase;

		string ISplitterSupport.InstanzName => Text;

		ToolTip ISplitterSupport.FormToolTip => toolTip;
		#endregion

		#region Dies sind die überschreibbaren Methoden und Ereignisse
		protected virtual void AktionenBeiBearbeiten()
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und legen Sie aktionen fest die nach dem Bearbeiten stattfinden sollen"));
		}

		protected virtual void AktionenBeiNeu()
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und legen Sie aktionen fest die nach dem Neu-erstellen stattfinden sollen"));
		}

		/// <summary>
		/// A null Show toggles the panel. For example, if the status is Closed, Show becomes true
		/// and the previous status is restored, or Collapsed if that previous status was
		/// ClosedByForm. Hiding an open panel sets ClosedByForm. Nothing happens until the provider
		/// has loaded.
		/// </summary>
		public override void SwitchDetailPanel(bool? Show = null)
		{
			if (!ProfilWindowProvider.Loaded)
				return;

			bool closed = ProfilWindowProvider.ProfilWindow.CurrentParameter.SplitterStatus == SplitterStatus.Closed || ProfilWindowProvider.ProfilWindow.CurrentParameter.SplitterStatus == SplitterStatus.ClosedByForm;
			Show ??= closed;

			if (Show.Value && closed)
				ProfilWindowProvider.SetSplitterStatus(ProfilWindowProvider.ProfilWindow.CurrentParameter.PrevSplitterStatus == SplitterStatus.ClosedByForm ? SplitterStatus.Collapsed : ProfilWindowProvider.ProfilWindow.CurrentParameter.PrevSplitterStatus);

			else if (!Show.Value && !closed)
				ProfilWindowProvider.SetSplitterStatus(SplitterStatus.ClosedByForm);
		}

		/// <summary>
		/// Returns early when the button is disabled, so Neu and Kopieren must enable it before
		/// calling. If QueryEditmode returns true, the tab pages are marked unloaded and reloaded.
		/// Exceptions of any type are reported, not rethrown.
		/// </summary>
		protected override void Bearbeiten()
		{
			if (!tsBearbeiten.Enabled)
				return;

			try
			{
				if (datensatzEx != null)
					if (datensatzEx.QueryEditmode())
					{
						TabLoader.AlleTabpagesAufUngeladenZurücksetzen();
						MaskenLaden();
					}


				Editiermodus(true);

				AktionenBeiBearbeiten();
				UpdateButtons();
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}


		/// <summary>
		/// IsLoading stays true while the visible tab loads, so the selection handler ignores list
		/// events raised meanwhile; finally clears the flag even if loading throws.
		/// </summary>
		protected override void MaskenLaden()
		{
			if (Datensatz != null)
			{
				IsLoading = true;
				try
				{
					TabLoader.SichtbareTabpageAnzeigen();
				}
				finally
				{
					IsLoading = false;
				}
			}
		}




		#region CRUD-Actions


		protected virtual LockableDatensatz DatensatzKopieren()
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und liefern sie das kopierte objekt zurück"));
		}

		/// <summary>
		/// Speicherabfrage runs first and can cancel. The new entry is inserted and selected while
		/// IsLoading is true, so the selection handler does not load a record by that entry's Tag.
		/// Only ApplicationException is caught here.
		/// </summary>
		protected override void Neu()
		{
			if (!Speicherabfrage())
				return;

			if (!tsNeu.Enabled)
				return;

			try
			{
				BearbeitenVerlassen(true);

				datensatzEx = DatensatzErstellen();

				IsLoading = true;

				aktItem = SuchPanel.InsertNewItem(datensatzEx);
				UpdateListViewItemImpl(aktItem);

				// The virtual list view selects by index; a normal ListView item is focused,
				// selected and scrolled into view.
				if (AktivesListView is FenvitoVirtualListView_OBSOLETE)
					((FenvitoVirtualListView_OBSOLETE)AktivesListView).SelectItem(aktItem.Index);
				else
				{
					aktItem.Focused = true;
					aktItem.Selected = true;
					aktItem.EnsureVisible();
				}

				IsLoading = false;

				TabLoader.AlleTabpagesAufUngeladenZurücksetzen();
				MaskenLaden();

				// Enabled by force, because Bearbeiten returns at once while this button is
				// disabled.
				tsBearbeiten.Enabled = true;
				Bearbeiten();

				AktionenBeiNeu();
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}


		/// <summary>
		/// The ID is read before Delete and DatensatzAufNullSetzen, because datensatzEx is null
		/// afterwards. The list entry is then found by that ID in its Tag.
		/// </summary>
		protected override void Löschen()
		{
			if (!tsLöschen.Enabled)
				return;

			try
			{
				if (VerweisManager.SendeNachricht_OBSOLETE($"{Sprachtools.Translate("Sind Sie sicher, dass der {0}-Datensatz gelöscht werden soll?", datensatzEx.TableDefinition.DatensatzBezeichnung)}", Sprachtools.S_Achtung, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					int id = Datensatz.ID;
					Datensatz.Delete();
					DatensatzAufNullSetzen();
					AktivesListView.DeleteItemByTag(id);
				}
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}


		/// <summary>
		/// Save and discard are enabled only for a modified record. Edit is enabled only while the
		/// record is not already in edit mode.
		/// </summary>
		protected override void UpdateButtons()
		{
			if (Datensatz != null && Datensatz.Modified)
			{
				tsSpeichern.Enabled = true;
				tsVerwerfen.Enabled = true;
			}
			else
			{
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
			}

			tsLöschen.Enabled = Datensatz != null && PermSet.Delete;
			tsKopieren.Enabled = Datensatz != null && PermSet.Create;
			tsNeu.Enabled = PermSet.Create;
			tsBearbeiten.Enabled = Datensatz != null && !datensatzEx.Editiermodus && PermSet.Write;
			miDatensatzÄnderungen.Enabled = Datensatz != null && PermSet.Read;
		}


		/// <summary>
		/// Follows the same steps as Neu, but DatensatzKopieren may return null. In that case the
		/// method stops before the list is touched.
		/// </summary>
		protected override void Kopieren()
		{
			if (!Speicherabfrage())
				return;

			if (!tsKopieren.Enabled)
				return;

			if (VerweisManager.SendeNachricht_OBSOLETE($"{Sprachtools.Translate("{0} kopieren?", datensatzEx.TableDefinition.DatensatzBezeichnung)}", $"{Sprachtools.Translate("{0} Kopieren", datensatzEx.TableDefinition.DatensatzBezeichnung)}", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				try
				{
					BearbeitenVerlassen(true);

					datensatzEx = DatensatzKopieren();
					if (datensatzEx == null)
						return;

					IsLoading = true;
					aktItem = SuchPanel.InsertNewItem(datensatzEx);
					UpdateListViewItemImpl(aktItem);

					if (AktivesListView is FenvitoVirtualListView_OBSOLETE)
						((FenvitoVirtualListView_OBSOLETE)AktivesListView).SelectItem(aktItem.Index);
					else
					{
						aktItem.Focused = true;
						aktItem.Selected = true;
						aktItem.EnsureVisible();
					}

					IsLoading = false;

					TabLoader.AlleTabpagesAufUngeladenZurücksetzen();
					MaskenLaden();

					Bearbeiten();
				}
				catch (ApplicationException ex)
				{
					VerweisManager.SendeAusnahme(ex);
				}
		}


		/// <summary>
		/// After Discard, a record that reports Deleted loses its list entry; any other record has
		/// its entry redrawn from the restored data.
		/// </summary>
		protected override void Verwerfen()
		{
			if (!tsVerwerfen.Enabled)
				return;

			try
			{
				Datensatz.Discard();
				Editiermodus(false);
				if (datensatzEx.Deleted)
					AktivesListView.DeleteItem(aktItem);
				else
					UpdateListViewItemImpl(aktItem);

				TabLoader.AlleTabpagesAufUngeladenZurücksetzen();
				MaskenLaden();
				UpdateButtons();
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Returns true when there is nothing to save, so callers carry on. It returns false when
		/// validation or saving fails. All tab pages are loaded before DatenÜbernehmen, so every
		/// page's controls are filled when it reads them. Validation covers the TabControl, or the
		/// whole form if there is none.
		/// </summary>
		protected override bool Speichern()
		{
			if (!tsSpeichern.Enabled)
				return true;

			if (!ValidateAllControls((Control)TabControl ?? this))
				return false;

			try
			{
				TabLoader.AlleTabpagesLaden(true);

				DatenÜbernehmen();
				Datensatz.Save();
				UpdateListViewItemImpl(aktItem);

				UpdateButtons();
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex);
				return false;
			}

			return true;
		}


		protected virtual void UpdateListViewItem(ListViewItem LVI)
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und aktualisieren sie das angegebene ListViewItem"));
		}

		/// <summary>
		/// The ID is written to Tag after the subclass update. The selection handler reads it back
		/// as an int, and Löschen deletes by it.
		/// </summary>
		private void UpdateListViewItemImpl(ListViewItem Item)
		{
			UpdateListViewItem(Item);

			Item.Tag = Datensatz.ID;
		}


		/// <param name="ID">ID des Datensatzes</param>
		protected virtual LockableDatensatz DatensatzLaden(int ID)
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und laden Sie den Datensatz mit der angegebenen ID"));
		}

		protected virtual LockableDatensatz DatensatzErstellen()
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und erstellen Sie einen neuen Datensatz"));
		}

		protected virtual void DatenÜbernehmen()
		{
			throw new NotImplementedException(Sprachtools.Translate("überschreiben Sie diese methode und übernehmen Sie die felder aus der maske in den ausgewählten datensatz"));
		}
		#endregion

		#endregion

		#region interne Methoden
		/// <summary>
		/// Leaves any automatic edit mode before the record is replaced. When allowFlag is set, the
		/// newly loaded record asks for edit mode straight away.
		/// </summary>
		private void DatensatzAusgewählt(int ID)
		{
			try
			{
				OnAutoLeaveEditmode();

				datensatzEx = DatensatzLaden(ID);
				MaskenLaden();

				if (allowFlag)
					datensatzEx.QueryEditmode();
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}


		protected virtual void DatensatzAufNullSetzen()
		{
			datensatzEx = null;
		}


		/// <summary>
		/// The mask is cleared only when allowFlag is false.
		/// </summary>
		private void KeinDatensatzAusgewählt()
		{
			BearbeitenVerlassen(true);
			DatensatzAufNullSetzen();

			if (!allowFlag)
				LeereMaskeLaden(this);
		}


		/// <summary>
		/// The splitter layout depends on a search panel, so a null SuchPanel throws
		/// ArgumentException.
		/// </summary>
		protected override void InitForm(SuchPanel SuchPanel, TabControl TabControl, bool SuchDialogModus = false)
		{
			if (SuchPanel == null)
				throw new ArgumentException("MdiSplitterForm muss ein SuchPanel beinhalten. Ansonsten muss MdiToolbarForm verwendet werden.");

			base.InitForm(SuchPanel, TabControl, SuchDialogModus);
		}

		protected override ProfilWindowProvider CreateProfilWindowProvider()
		{
			return new SplitterWindowProvider(this, this);
		}
		#endregion



		#region Event-Handler
		/// <summary>
		/// Multi-selection and events raised while IsLoading is set are ignored, and
		/// Speicherabfrage can cancel the change. For example, an entry whose Tag is 42 leaves edit
		/// mode (unless allowFlag), becomes aktItem and loads record 42. A Tag that is not an int
		/// is treated as no selection.
		/// </summary>
		protected virtual void ActiveListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (AktivesListView.SelectedItems.Count > 1)
				return;

			if (IsLoading)
				return;


			if (!Speicherabfrage())
				return;

			TabLoader.AlleTabpagesAufUngeladenZurücksetzen();
			if (AktivesListView.SelectedItems.Count == 0)
				KeinDatensatzAusgewählt();
			else
			{
				var tag = AktivesListView.SelectedItems[0].Tag;
				if (tag is int id)
				{
					if (!allowFlag)
						Editiermodus(false);
					
					aktItem = AktivesListView.SelectedItems[0];
					DatensatzAusgewählt(id);
				}
				else
					KeinDatensatzAusgewählt();
			}

			UpdateButtons();
		}


		private void FenvitoBaseForm3_Shown(object sender, EventArgs e)
		{
			User u = User.Current;
		}
		#endregion


		#region part: Windows-Designer


		/// <summary>
		/// Disposes the designer components before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}


		private IContainer components;


		#region Windows Form Designer Generated Code
		protected Panel panelDetails;

		protected ZephirSplitter splitterDetails;


		/// <summary>
		/// The details panel and splitter are both docked right. SetChildIndex 0 sets their order
		/// in Controls, which decides where each docked control is placed.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelDetails = new System.Windows.Forms.Panel();
			this.splitterDetails = new WindowsControlLibrary.BaseControls.ZephirSplitter();
			this.buttonpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(259, 6);
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(177, 6);
			// 
			// buttonpanel
			// 
			this.buttonpanel.Location = new System.Drawing.Point(0, 346);
			this.buttonpanel.Size = new System.Drawing.Size(368, 37);
			// 
			// panelDetails
			// 
			this.panelDetails.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelDetails.Location = new System.Drawing.Point(389, 45);
			this.panelDetails.Name = "panelDetails";
			this.panelDetails.Size = new System.Drawing.Size(419, 338);
			this.panelDetails.TabIndex = 48;
			// 
			// splitterDetails
			// 
			this.splitterDetails.BackColor = System.Drawing.SystemColors.Control;
			this.splitterDetails.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitterDetails.Expansion = 21;
			this.splitterDetails.Location = new System.Drawing.Point(368, 45);
			this.splitterDetails.MinExtra = 400;
			this.splitterDetails.MinSize = 0;
			this.splitterDetails.Name = "splitterDetails";
			this.splitterDetails.Offset = -1;
			this.splitterDetails.RememberSplitPosition = false;
			this.splitterDetails.Size = new System.Drawing.Size(21, 338);
			this.splitterDetails.TabIndex = 51;
			this.splitterDetails.TabStop = false;
			this.splitterDetails.IsMainSplitter = true;
			// 
			// MdiSplitterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(808, 383);
			this.Controls.Add(this.splitterDetails);
			this.Controls.Add(this.panelDetails);
			this.Name = "FenvitoBaseForm3";
			this.Text = "FenvitoBaseForm3";
			this.Shown += new System.EventHandler(this.FenvitoBaseForm3_Shown);
			this.Controls.SetChildIndex(this.panelDetails, 0);
			this.Controls.SetChildIndex(this.splitterDetails, 0);
			this.Controls.SetChildIndex(this.buttonpanel, 0);
			this.buttonpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

	}
}
