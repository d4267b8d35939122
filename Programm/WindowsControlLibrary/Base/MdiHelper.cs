/*
 * Opens forms either inside the main window's MDI area or as modal dialogs. Callers use AddChild
 * with a finished form, or BeginAddChild with a type before building the form and then EndAddChild
 * with it. BeginAddChild starts the GuiTools wait state, and EndAddChild always ends it in its
 * finally block. The static currentFormType is set when opening starts and cleared once a form is
 * shown. Profile window data decides whether a child is attached as an MDI child or detached as an
 * owned top-level window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daten;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.Base
{
	public class MdiHelper
	{
		/// <summary>
		/// Set by AddChild and BeginAddChild. Cleared only when EndAddChild receives a non-null
		/// form.
		/// </summary>
		private static Type currentFormType;

		/// <summary>
		/// Raised with a null sender and the child form as argument, and only when the child is
		/// attached to the main window.
		/// </summary>
		public static event EventHandler<Form> MdiChildAdded;
		public static List<MdiBaseForm> DetachedForms = new List<MdiBaseForm>();

		public static void AddChild(INativeForm F, Form Parent = null)
		{
			AddChild((MdiBaseForm)(F.NativeForm), Parent);
		}
		public static void AddChild(MdiBaseForm Form, Form Parent = null)
		{
			try
			{
				GuiTools.BeginWait();

				currentFormType = Form.GetType();

				EndAddChild(Form, Parent);
			}
			catch (Exception)
			{
				// Passing null skips showing any form, but EndAddChild's finally still calls
				// EndWait to balance BeginWait before the exception is rethrown.
				EndAddChild(null, null);
				throw;
			}
		}
		public static bool BeginAddChild(Type FormType, bool SingleInstance = false, string Text = null)
		{
			currentFormType = FormType;

			// Returns false when a matching form is already open, and the caller should not create
			// a new one. If the user declines to reuse it, CheckFormularInstance returns null, and
			// this method returns true so a new form opens.
			if (CheckFormularInstance(FormType, SingleInstance, Text, true, true) != null)
				return false;

			GuiTools.BeginWait();

			return true;
		}
		public static void EndAddChild(MdiBaseForm Form, Form Parent = null)
		{
			try
			{
				if (Form != null)
				{
					currentFormType = null;

					// With no parent, or a parent that is itself an MDI child, the form opens
					// non-modally in the MDI flow. Any other parent gets a modal dialog.
					if (Parent == null || Parent.IsMdiChild)
					{
						Form.ProfilWindowProvider.Modus = ZephirFormSplitter.ProfilWindowModus.SINGLEWINDOW;
						Form.ProfilWindowProvider.LoadProfilWindow(true);

						// A missing profile window counts as attached.
						if (Form.ProfilWindowProvider.ProfilWindow?.MdiAbgehängt ?? false)
							MdiChildAbhängen(Form);
						else
							MdiChildAnhängen(Form);

						Form.Show();
						Form.Select();
					}
					else
					{
						Form.ProfilWindowProvider.Modus = ZephirFormSplitter.ProfilWindowModus.MANUELL;
						Form.ShowDialog(Parent);
					}
				}
			}
			catch (Exception E)
			{
				// Errors are reported through VerweisManager rather than thrown, so the caller's
				// catch in AddChild does not see them.
				VerweisManager.SendeAusnahme(E);
			}
			finally
			{
				GuiTools.EndWait();
			}
		}
		internal static void MdiChildAnhängen(MdiBaseForm MdiChild)
		{
			MdiChild.ShowInTaskbar = false;

			// The MDI parent is set, and the event raised, only when running on the main window's
			// UI thread.
			if (!Forms.MainWindowHelper.MainWindow.InvokeRequired)
			{
				MdiChild.MdiParent = Forms.MainWindowHelper.MainWindow;
				MdiChildAdded?.Invoke(null, MdiChild);
			}
		}
		internal static void MdiChildAbhängen(MdiBaseForm MdiChild)
		{
			MdiChild.ShowInTaskbar = true;
			MdiChild.MdiParent = null;
			// Owned by the main window, the detached form shows in the taskbar but stays tied to
			// its owner.
			MdiChild.Owner = Forms.MainWindowHelper.MainWindow;
		}
		public static Form CheckFormularInstance(Type FormType, bool SingleInstance = false, string Text = null,
			bool Activate = true, bool ShowMessage = false)
		{
			// These two form types are exempt from the search, so any number of them can be open
			// at once.
			if (FormType.ToString() == "WaWi.Berichtsgenerator.BerichtsgeneratorForm")
				return null;

			if (FormType.ToString() == "WaWi.Belege.Einkauf.BestellübersichtFormular")
				return null;

			foreach (Form Form in Forms.MainWindowHelper.GetOpenForms(true))
			{
				if (Form.GetType() == FormType)
				{
					// An empty Text matches any open form of the type; otherwise the caption must
					// equal Text exactly.
					if (String.IsNullOrEmpty(Text) || Form.Text == Text)
					{
						// With SingleInstance the existing form is reused without asking.
						// Otherwise, if ShowMessage is set and the form is not an IPConBasketForm,
						// any answer other than Yes ends the search and returns null.
						if (!SingleInstance)
						{
							if (ShowMessage && !(Form is IPConBasketForm) &&
									VerweisManager.SendeNachricht(Sprachtools.Translate(
										"Das Formular '{0}' ist bereits geöffnet. " +
										 "Möchten Sie das alte Fenster wiederverwenden?", Form.Text),
											Sprachtools.Translate("Offenes Fenster wiederverwenden?"),
											Daten.MessageType.Question, Daten.MessageOptions.YesNo) != Daten.MessageOption.Yes)
								break;
						}

						// Activation also restores a minimized form to normal size.
						if (Activate)
						{
							Form.Activate();

							if (Form.WindowState == FormWindowState.Minimized)
								Form.WindowState = FormWindowState.Normal;
						}

						return Form;
					}
				}
			}

			return null;
		}
	}
}
