/*
 * Static helpers that walk a control tree recursively to attach or detach change handlers, clear
 * input fields, set protection, validate, and find or select tab pages. SuchPanel subtrees are
 * skipped by the handler and clearing routines. Controls that implement the interface a routine
 * targets usually act as leaves, and their children are left alone.
 */
using System;
using System.Windows.Forms;

using Daten;
using Daten.Basis.Dms;
using Daten.Mgmt.Personal;

using Logik.Basis.Dms;

using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;


using Tools.Basis;

namespace WindowsControlLibrary.Base
{
	public static class ZephirDialogHelper
	{
		/// <summary>
		/// Unlike the install routine, this descends even into controls that implement the
		/// interface, so every handler that install could have attached is reached.
		/// </summary>
		public static void ChangedHandlerDeinstallieren(Control Container, EventHandler Handler)
		{
			if (Container is SuchPanel)
				return;

			var C = Container as IContentChangeableControl;

			if (C != null)
				C.ContentChanged -= Handler;

			foreach (Control C2 in Container.Controls)
				ChangedHandlerDeinstallieren(C2, Handler);
		}
		public static void ChangedHandlerInstallieren(Control Container, EventHandler Handler)
		{
			if (Container is SuchPanel)
				return;

			var C = Container as IContentChangeableControl;

			// Children of an implementing control are not subscribed.
			if (C != null)
				C.ContentChanged += Handler;
			else
			{
				foreach (Control C2 in Container.Controls)
					ChangedHandlerInstallieren(C2, Handler);
			}
		}
		public static void DoActionOnAllControls(Control Parent, Action<Control> Action)
		{
			// Pre-order: the parent is handled before its children.
			Action.Invoke(Parent);

			foreach (Control C in Parent.Controls)
				DoActionOnAllControls(C, Action);
		}
		public static void LeereMaskeLaden(Control Container, string Ausnahme = null)
		{
			try
			{
				// A container whose name equals Ausnahme is left untouched with its whole subtree.
				// Ausnahme is passed on, so matching nested containers are skipped too.
				if (Ausnahme == null || Container.Name != Ausnahme)
					foreach (Control C in Container.Controls)
					{
						var ESC = C as IEmptyableControl;

						if (ESC != null)
							ESC.Empty();
						else if (C is ComboBox || C is TextBox || C is RichTextBox || C is MaskedTextBox)
						{
							C.Text = "";

							ComboBox CB = C as ComboBox;

							// For DropDownList combos the selection is also removed by setting
							// index -1.
							if (CB != null && CB.DropDownStyle == ComboBoxStyle.DropDownList)
								CB.SelectedIndex = -1;
						}
						else
						{
							ZephirCheckBox ZCB = C as ZephirCheckBox;

							if (ZCB != null)
							{
								// A ZephirCheckBox keeps its state unless ResetBeiMaskenLaden is
								// set.
								if (ZCB.ResetBeiMaskenLaden)
									ZCB.Checked = false;
							}
							else
							{
								CheckBox CB = C as CheckBox;

								if (CB != null)
									CB.Checked = false;
								else
								{
									TreeView TV = C as TreeView;

									if (TV != null)
										TV.Nodes.Clear();
									else
									{
										IDokControlDms DCDms = C as IDokControlDms;

										if (DCDms != null)
										{
											DCDms.DatensatzID = 0;
											DCDms.DatensatzNummer = "";
										}
										else if (C is BankverbindungPicker1)
										{
											(C as BankverbindungPicker1).Bankverbindung = null;
											(C as BankverbindungPicker1).Bankverbindungen = null;
										}
										else if (C is BankverbindungIBANPicker)
										{
											(C as BankverbindungIBANPicker).Bankverbindung = null;
											(C as BankverbindungIBANPicker).Bankverbindungen = null;
										}
									}
								}
							}
						}

						// DataGrid, SuchPanel and IEmptyableControl controls are not descended
						// into; the last already cleared themselves through Empty.
						if ((!(C is DataGrid)) && (!(C is SuchPanel)) && !(C is IEmptyableControl))
							LeereMaskeLaden(C, Ausnahme);
					}
			}
			catch (Exception E)
			{
				throw E;
			}
		}
		public static void SelectTabPage(Form Form, int Tabpage)
		{
			// An MdiToolbarForm with more than one tab uses its own TabControl. Otherwise the
			// TabControl is found from the focused control, and an index at or past TabCount is
			// ignored.
			if ((Form is MdiToolbarForm MTForm) && MTForm.TabControl != null && MTForm.TabControl.TabCount > 1)
			{
				if (Tabpage < MTForm.TabControl.TabCount)
					MTForm.TabControl.SelectedIndex = Tabpage;
			}
			else if (Form.ActiveControl != null)
			{
				Control C = Form.ActiveControl;

				// Descends through nested ContainerControls to the innermost focused control.
				while (C != null && (C is ContainerControl) && (((ContainerControl)C).ActiveControl != null))
					C = (C as ContainerControl).ActiveControl;

				// Climbs ancestors until a TabControl or the top control. If none is found,
				// nothing is selected.
				while (C != null && !(C is TabControl) && C.Parent != null)
					C = C.Parent;

				if (C is TabControl TC)
				{
					if (Tabpage < TC.TabCount)
						TC.SelectedIndex = Tabpage;
				}
			}
		}
		public static void SetEditable(Control Control, bool Editable)
		{
			foreach (Control C in Control.Controls)
			{
				var PS = C as IProtectableSperre;

				// A control with ProtectedSperre set is skipped along with its subtree.
				// Protectable controls get Protected = !Editable and are not descended into.
				if (PS == null || (!PS.ProtectedSperre))
				{
					var PC = C as IProtectableControl;

					if (PC != null)
						PC.Protected = !Editable;
					else
						SetEditable(C, Editable);
				}
			}
		}
		public static void SetEditable(Control Control, bool Editable, ToolTip ToolTip, string ProtectedHelperMessage)
		{
			foreach (Control C in Control.Controls)
			{
				var PS = C as IProtectableSperre;

				// Unlike the first overload, this overload changes the lock itself: Editable true
				// clears ProtectedSperre, so locked controls become editable too.
				if (PS != null && PS.ProtectedSperre)
					PS.ProtectedSperre = !Editable;

				if (C is GroupBox)
					ToolTip.SetToolTip(C, ProtectedHelperMessage);

				var PHME = C as IProtectedHelperMessageEnabled;

				if (PHME != null)
					PHME.ProtectedHelperMessage = ProtectedHelperMessage;

				var PC = C as IProtectableControl;

				if (PC != null)
					PC.Protected = !Editable;
				else
					SetEditable(C, Editable, ToolTip, ProtectedHelperMessage);
			}
		}
		/// <summary>
		/// Uses the same focus search as SelectTabPage and returns the selected tab, or null.
		/// </summary>
		public static TabPage TabPageFinden(Form Form)
		{
			if (Form.ActiveControl != null)
			{
				Control C = Form.ActiveControl;

				while (C != null && (C is ContainerControl) && (((ContainerControl)C).ActiveControl != null))
					C = (C as ContainerControl).ActiveControl;

				while (C != null && !(C is TabControl) && C.Parent != null)
					C = C.Parent;

				if (C is TabControl TC)
					return TC.SelectedTab;
			}

			return null;
		}
		/// <summary>
		/// Depth-first, stopping at the first enabled, visible validatable control that fails. A
		/// hidden or disabled validatable control is not validated itself, but its children still
		/// are.
		/// </summary>
		public static bool ValidateAllControls(Control C)
		{
			foreach (Control CNew in C.Controls)
			{
				if ((CNew is IValidatableControl IVC) && CNew.Enabled && CNew.Visible)
				{
					if (!IVC.ValidateAndAcceptChanges())
					{
						Control Parent = CNew.Parent;

						while (Parent != null && !(Parent is TabPage))
							Parent = Parent.Parent;

						// Only the nearest enclosing TabPage is brought forward. Its parent is
						// treated as its TabControl.
						if (Parent is TabPage TabPage)
							((TabControl)Parent.Parent).SelectedTab = TabPage;

						CNew.Focus();

						return false;
					}
				}

				if (!ValidateAllControls(CNew))
					return false;
			}

			return true;
		}
		public static void ProtectedHelperMessage(IProtectableControl PC)
		{
			var _C = PC as Control;
			var P = _C.Parent;

			// Only the outermost protected control shows the message; a protectable ancestor
			// suppresses it.
			while (P != null)
			{
				if (P is IProtectableControl)
					return;
				else
					P = P.Parent;
			}

			var MdiForm = _C.FindForm() as MdiToolbarForm;

			if (PC.Protected)
			{
				// The message needs a protected control, a non-empty message, and either no
				// MdiToolbarForm or one in edit mode.
				if ((MdiForm == null || MdiForm.IsEditiermodus))
				{
					var PHME = _C as IProtectedHelperMessageEnabled;

					if (!String.IsNullOrEmpty(PHME.ProtectedHelperMessage))
					{
						if (MdiForm == null)
							_ = Forms.MainWindowHelper.MainWindow;

						Daten.VerweisManager.SendeNachricht(PHME.ProtectedHelperMessage,
							Sprachtools.Translate("Das Feld ist geschützt."));
					}
				}
			}
		}
	}
}
