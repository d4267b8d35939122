/*
 * Maintains per-form quick-print printer settings stored in the DruckerParam table: a search panel
 * lists the saved entries, and a detail panel edits the selected one. Selecting a list item runs
 * MaskenLaden, which loads the row into the single-row table zdtDruckerparameter and copies its
 * columns into the controls. Neu adds a default row plus a placeholder list item tagged -1, and
 * Speichern writes the controls back and retags that item with the new ID. SwitchButtons,
 * ProtectControls and the IsEditiermodus flag decide which toolbar buttons and fields are usable.
 * The static InitPrinter turns a stored row into PrinterSettings for printing.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{

/// <summary>
/// Schnelldruckeinrichtung
/// </summary>
public partial class SchnelldruckEinrichtung : WindowsControlLibrary.Base.MdiSplitterForm
{
	/// <summary>
	/// Holds at most the one DruckerParam row being shown or edited; it is re-queried on every
	/// selection and reset on Neu, so its cursor always refers to the current record.
	/// </summary>
	private DatabaseLibrary.ZephirDataTable zdtDruckerparameter;
	private FormularDatensatz datensatz;

	/// <summary>
	/// Settings of the printer chosen in the mask; Speichern rejects any printer other than the
	/// e-mail entry while these are not valid.
	/// </summary>
	private PrinterSettings currPS;

	/// <summary>
	/// Keyed by printer name with null values, so it works as a name set; it receives the same
	/// names as cbPrinters.
	/// </summary>
	private SortedList sl_printers;

	/// <summary>
	/// Set once in the constructor from the System_Formulare_Admin role; only admins may pick
	/// another user or edit entries without a user.
	/// </summary>
	private bool bAdmin;

	/// <summary>
	/// Pseudo-printer name offered next to the installed printers; several methods compare
	/// cbPrinters.Text against it to switch paper, copy and duplex options off for mail delivery.
	/// </summary>
	public string EmailPrinter = Sprachtools.Translate("ZEPHIR Avenue E-Mail-Versand");

	#region Constructors

	/// <summary>
	/// Without a current user the constructor stops right after InitializeComponent, so no lists,
	/// handlers or data table are set up.
	/// </summary>
	public SchnelldruckEinrichtung(User Usr)
		: base(Usr, (CallaTia.Basis.LizenzTyp)0, Rolle.Null)
	{
		InitializeComponent();
		if(User.Current == null)
		{
			return;
		}
		base.ActiveControl = ucSchnellDruck;
		InitForm(ucSchnellDruck, null, false);
		ucSchnellDruck.Init(base.User);
		datensatz = new FormularDatensatz();
		cbFormTyp.DropDownStyle = ComboBoxStyle.DropDownList;
		// Double-clicking or activating an entry starts editing, and changing the selection
		// reloads the mask.
		ucSchnellDruck.lvSchnelldruck.ItemActivate += ucSchnellDruck_ItemActivate;
		ucSchnellDruck.lvSchnelldruck.SelectedIndexChanged += lvSchnelldruck_SelectedIndexChanged;
		currPS = new PrinterSettings();
		cbPrinters.BeginUpdate();
		sl_printers = new SortedList(PrinterSettings.InstalledPrinters.Count);
		foreach(string strPrt in PrinterSettings.InstalledPrinters)
		{
			cbPrinters.Items.Add(strPrt);
			((IDictionary)sl_printers).Add(strPrt, null);
		}
		// The list is sorted (Sorted = true), so the e-mail entry appears in alphabetical order
		// rather than at the end.
		cbPrinters.Items.Add(EmailPrinter);
		((IDictionary)sl_printers).Add(EmailPrinter, null);
		cbPrinters.SelectedIndex = -1;
		cbPrinters.EndUpdate();
		zcbDuplex.BeginUpdate();
		// The items are added in enum order Simplex, Vertical, Horizontal (values 1, 2, 3), so
		// SelectedIndex + 1 equals the stored eDuplex value, e.g. index 2 gives 3 = Horizontal.
		zcbDuplex.Items.Add(Duplex.Simplex);
		zcbDuplex.Items.Add(Duplex.Vertical);
		zcbDuplex.Items.Add(Duplex.Horizontal);
		zcbDuplex.EndUpdate();
		LeereMaskeLaden(true);
		SwitchButtons(0);
		base.ChangedHandlerInstallieren(gbMain);

		// Nur für Administratoren
		bAdmin = User.Current.IsInRolle(Rolle.System_Formulare_Admin);
		// The query returns no rows on purpose: it only supplies the column layout and the
		// DruckerParamID key, and rows are loaded later by Resync.
		zdtDruckerparameter = new DatabaseLibrary.ZephirDataTable(
			base.DbConn, "DruckerParam", "SELECT * FROM DruckerParam WHERE FALSE", null, false, new[] { "DruckerParamID" });
	}
	#endregion

	#region Properties
	protected override DatabaseLibrary.Base.IDatensatz Datensatz => datensatz;
	#endregion

	#region Methods

	/// <summary>
	/// Runs only if an entry is selected and the edit button is enabled; the record's Verwerfen
	/// call resets its state before editing starts.
	/// </summary>
	protected override void Bearbeiten()
	{
		if(ucSchnellDruck.lvSchnelldruck.SelectedItems != null && ucSchnellDruck.lvSchnelldruck.SelectedItems.Count > 0 && tsBearbeiten.Enabled)
		{
			SwitchButtons(3); ProtectControls(false);
			InitMask(true);
			datensatz.Verwerfen();
			UpdateButtons();
		}
	}

	/// <summary>
	/// A new, unsaved record uses id -1, which is the tag Neu gives its placeholder list item, so
	/// that item is found and removed here as well.
	/// </summary>
	private void Delete()
	{
		int id = datensatz.IsNew ? -1 : zdtDruckerparameter.GetInt32("DruckerParamID");
		System.Diagnostics.Trace.WriteLine(id.ToString() + " / " + zdtDruckerparameter.Cursor.ToString() + " / " + zdtDruckerparameter.RowCount.ToString(), "DEL");
		zdtDruckerparameter.DeleteRow();
		zdtDruckerparameter.Update();
		datensatz.Löschen();

		WindowsControlLibrary.BaseControls.ListViewControl.BaseListView lv = ucSchnellDruck.lvSchnelldruck;
		System.Windows.Forms.ListViewItem lvi = lv.FindByTag(id);
		if(lvi != null)
		{
			int oldItemIndex = lvi.Index;
			lv.Items.Remove(lvi);
			if(lv.Items.Count > 0)
			{
				// After removing the last of three items (index 2), Count becomes 2 and equals the
				// old index, so selection moves up to index 1; otherwise the item that slid into
				// the old position is selected.
				if(lv.Items.Count == oldItemIndex)
				{
					// wenn letztes Element, dann Cursor/Focus eine hoch setzen
					oldItemIndex--;
				}
				lv.Items[oldItemIndex].Focused = true;
				lv.Items[oldItemIndex].Selected = true;
			}
			else
			{
				// An empty list leaves nothing to show, so every field including the pickers is
				// cleared.
				LeereMaskeLaden(true);
			}
		}
	}

	/// <summary>
	/// Warning false is used by Neu and reloads the form parameter list first; Warning true is used
	/// by Bearbeiten and reports a stored printer that is no longer installed.
	/// </summary>
	private void InitMask(bool Warning)
	{
		if(!Warning)
		{
			LoadFormularParam(-1);
		}
		cbPrinters.DropDownStyle = ComboBoxStyle.DropDownList;
		string prnName = (zdtDruckerparameter.RowCount < 1) ? "" : zdtDruckerparameter.GetString("aDruckerName");
		// Asks the kernel for the terminal-session printer name that belongs to the stored name;
		// the combo text is only replaced when that name is non-empty and differs.
		string prnDef = FormularModul.CRXI_R2.KernelBase.PrinterNameTerminal(FormularModul.CRXI_R2.KernelBase.GetSessionID(), prnName);
		if(prnDef != prnName && !string.IsNullOrEmpty(prnDef))
		{
			cbPrinters.Text = prnDef;
		}
		bool isMail = cbPrinters.Text == EmailPrinter;

		// When the settings are valid, the method fills the paper lists and returns at once, so
		// the e-mail disabling and the warning below only run when the printer is unavailable.
		currPS = Printers.GetPrinterSettings(prnDef);
		if(currPS.IsValid)
		{
			Printers.Fill_PaperSize(currPS, comboPaperSize);
			Printers.Fill_PaperSource(currPS, comboPaperSource);
			zcbDuplex.DropDownStyle = ComboBoxStyle.DropDownList;
			zcbDuplex.Protected = !currPS.CanDuplex;
			return;
		}
		else
		{
			string strError = Sprachtools.Translate("Nicht verfügbar");
			comboPaperSize.DropDownStyle = ComboBoxStyle.Simple;
			comboPaperSize.Text = strError;
			comboPaperSource.DropDownStyle = ComboBoxStyle.Simple;
			comboPaperSource.Text = strError;
		}
		ckbSortieren.Enabled = !isMail;
		cbCustomFormat.Enabled = !isMail;
		itbKopien.Enabled = !isMail;
		zcbDuplex.Enabled = !isMail;
		comboPaperSize.Enabled = !isMail;
		comboPaperSource.Enabled = !isMail;

		if(Warning && !isMail)
		{
			Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der ausgewählte Drucker '{0}' ist auf ihrem System nicht (mehr) verfügbar.", zdtDruckerparameter.GetString("aDruckerName")), Sprachtools.Translate("Schnelldruck Einrichtung"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	/// <summary>
	/// Leert die Felder im Panel Schnelldruck-Setup
	/// </summary>
	/// <param name="Alles">True -> Picker werden geleert, False -> nur Droplisten u.a. das Panel protected</param>
	private void LeereMaskeLaden(bool Alles)
	{
		// Alles true also clears the form, type, user and printer selection and makes the whole
		// panel read-only; false only protects the printer fields.
		if(Alles)
		{
			formularPicker.FormularID = 0;
			cbFormTyp.Clear();
			userPicker.UserID = 0;
			cbPrinters.SelectedIndex = -1;
			ZephirDialogHelper.SetEditable(gbMain, false);
		}
		else
		{
			ProtectControls(true);
		}
		errorProvider1.SetError(userPicker, "");
		errorProvider1.SetError(formularPicker, "");
		errorProvider1.SetError(cbPrinters, "");
		comboPaperSize.SelectedIndex = -1;
		comboPaperSource.SelectedIndex = -1;
		cbCustomFormat.Checked = false;
		rbHochfmt.Checked = false;
		rbQuerfmt.Checked = false;
		zcbDuplex.SelectedIndex = -1;
		itbKopien.Text = "";
		ckbSortieren.Checked = false;

		dtbOben.Text = "";
		dtbUnten.Text = "";
		dtbLinks.Text = "";
		dtbRechts.Text = "";
	}

	protected override void Löschen()
	{
		// Only a No answer cancels; any other result continues with the deletion.
		if(Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten sie diesen Datensatz wirklich löschen?"), Sprachtools.Translate(" Löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
		{
			return;
		}
		Delete();
	}

	private void LoadFormularParam(int Index)
	{
		cbFormTyp.BeginUpdate();

		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<object, string>> schnelldruckParams =
			new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<object, string>>();
		// Lists the parameter names defined for the chosen form, using the same FormularID mask as
		// the duplicate check in Speichern.
		using(DatabaseLibrary.DataReaderEx dtrEx = base.DbConn.getResultReaderEx(
			"SELECT aParamName FROM formularparam WHERE FormMainID=" + (formularPicker.FormularID & 2147482624).ToString()))
		{
			while(dtrEx.Read())
			{
				string strKey = dtrEx.GetString(0);
				// The raw name is kept as the key, because it is what gets stored in aParamName,
				// while the translated text is what the user sees.
				schnelldruckParams.Add(
					new System.Collections.Generic.KeyValuePair<object, string>(strKey, Sprachtools.TranslateVar(strKey)));
			}
		}


		cbFormTyp.InitItems(schnelldruckParams, false);
		// With no parameters the type box is locked and nothing is selected; otherwise Index -1
		// selects the first entry.
		cbFormTyp.Protected = cbFormTyp.Items.Count == 0;
		if(!cbFormTyp.Protected)
		{
			if(Index < 0)
			{
				cbFormTyp.SelectedIndex = 0;
			}
			else
			{
				cbFormTyp.SelectedIndex = Index;
			}
		}
		cbFormTyp.EndUpdate();
	}

	protected override void MaskenLaden()
	{
		errorProvider1.SetError(userPicker, "");
		errorProvider1.SetError(formularPicker, "");
		errorProvider1.SetError(cbPrinters, "");
		// The selected item's Tag holds the DruckerParamID; -1 marks the unsaved placeholder,
		// whose row is already in the table and must not be replaced.
		int DruckerParamID = (int)ucSchnellDruck.lvSchnelldruck.SelectedItems[0].Tag;
		if(DruckerParamID != -1)
		{
			zdtDruckerparameter.Resync("SELECT * FROM druckerparam WHERE DruckerParamID=" + DruckerParamID.ToString());
		}
		formularPicker.FormularID = zdtDruckerparameter.GetInt32("FormularID");
		LoadFormularParam(-1);
		if(cbFormTyp.Items.Count > 0)
		{
			// Finds the position of the stored parameter name: i stops at a match and never goes
			// past the last index; when nothing matches the first entry is chosen.
			int i = 0;
			bool bFound = false;
			string strParam = zdtDruckerparameter.GetString("aParamName");
			foreach(System.Collections.Generic.KeyValuePair<object, string> lvi in cbFormTyp.Items)
			{
				if(lvi.Key.ToString() == strParam)
				{
					bFound = true;
					break;
				}
				if(i <= cbFormTyp.Items.Count - 2)
				{
					i++;
				}
			}
			cbFormTyp.SelectedIndex = bFound ? i : 0;
		}
		userPicker.UserID = zdtDruckerparameter.GetNullsafeInt("UserID", 0);
		// Simple style lets the stored names appear as plain text even if the installed printer,
		// paper or tray is not in the list.
		cbPrinters.DropDownStyle = ComboBoxStyle.Simple;
		cbPrinters.Text = zdtDruckerparameter.GetString("aDruckerName");
		comboPaperSize.DropDownStyle = ComboBoxStyle.Simple;
		comboPaperSize.Text = zdtDruckerparameter.GetString("aPapierName");
		comboPaperSource.DropDownStyle = ComboBoxStyle.Simple;
		comboPaperSource.Text = zdtDruckerparameter.GetString("aPapierQuelle");
		cbCustomFormat.Checked = zdtDruckerparameter.GetBoolean("bCustomFormat");
		rbQuerfmt.Checked = zdtDruckerparameter.GetBoolean("bQuerformat");
		rbHochfmt.Checked = !rbQuerfmt.Checked;
		int iDupleks = zdtDruckerparameter.GetInt32("eDuplex");
		// A stored 0 or negative value is shown as 1 (Simplex).
		zcbDuplex.SelectedItem = (Duplex)((iDupleks > 0) ? iDupleks : 1);
		itbKopien.Value = zdtDruckerparameter.GetInt32("Kopien");
		ckbSortieren.Checked = zdtDruckerparameter.GetBoolean("bSortierung");
		// Margins are stored as integer tenths of a millimetre: RandOben 125 is shown as 12.5.
		decimal div = new decimal(10);
		dtbOben.Value = zdtDruckerparameter.GetInt32("RandOben") / div;
		dtbUnten.Value = zdtDruckerparameter.GetInt32("RandUnten") / div;
		dtbLinks.Value = zdtDruckerparameter.GetInt32("RandLinks") / div;
		dtbRechts.Value = zdtDruckerparameter.GetInt32("RandRechts") / div;
	}

	protected override void Neu()
	{
		if(!tsNeu.Enabled)
		{
			return;
		}

		// Speicherabfrage handles unsaved changes first; a false result cancels creating the new
		// entry.
		if(Speicherabfrage())
		{
			try
			{
				BearbeitenVerlassen(true);
				LeereMaskeLaden(true);

				datensatz = new FormularDatensatz();
				datensatz.New();
				zdtDruckerparameter.Resync("SELECT * FROM druckerparam WHERE FALSE");
				zdtDruckerparameter.AddRow();
				// DruckerParamID 0 marks the row as not yet saved; Speichern maps it back to the
				// placeholder item tag -1.
				zdtDruckerparameter["DruckerParamID"] = 0;
				zdtDruckerparameter["FormularID"] = 0;
				zdtDruckerparameter["UserID"] = DBNull.Value;
				zdtDruckerparameter["aParamName"] = DBNull.Value;
				zdtDruckerparameter["aDruckerName"] = "";
				zdtDruckerparameter["aPapierName"] = "A4";
				zdtDruckerparameter["aPapierQuelle"] = "";
				zdtDruckerparameter["bCustomFormat"] = false;
				zdtDruckerparameter["bQuerformat"] = false;
				zdtDruckerparameter["eDuplex"] = 1;
				zdtDruckerparameter["Kopien"] = 1;
				zdtDruckerparameter["bSortierung"] = true;
				// 100 tenths means each margin starts at 10.0 mm.
				zdtDruckerparameter["RandOben"] = 100;
				zdtDruckerparameter["RandUnten"] = 100;
				zdtDruckerparameter["RandLinks"] = 100;
				zdtDruckerparameter["RandRechts"] = 100;

				// Placeholder row with one empty cell per column and Tag -1, shown until Speichern
				// fills in the text and the real ID.
				ListViewItem item = new ListViewItem(new string[ucSchnellDruck.AktivesListView.Columns.Count]) { Tag = -1 };
				ucSchnellDruck.lvSchnelldruck.SelectedItems.Clear();
				ucSchnellDruck.lvSchnelldruck.Items.Add(item);
				item.Focused = true;
				item.Selected = true;
				ucSchnellDruck.lvSchnelldruck.EnsureVisible(item.Index);
				SwitchButtons(3);
				ProtectControls(false);
				InitMask(Warning: false);

				ckbSortieren.Checked = true;
				if(!bAdmin)
				{
					// Users without admin rights can only create entries for themselves, so their
					// own user is set and the picker is locked.
					userPicker.UserID = User.UserID;
					userPicker.Protected = true;
				}
				itbKopien.Value = 1;
				SetModified();
			}
			catch(ApplicationException ex)
			{
				Daten.VerweisManager.SendeAusnahme(ex, null);
			}
		}
	}
	/// <summary>
	/// Margins and orientation stay locked even when unprotecting, unless the custom format box is
	/// checked.
	/// </summary>
	private void ProtectControls(bool On)
	{
		cbPrinters.Protected = On;
		zcbDuplex.Protected = On;
		itbKopien.Protected = On;
		ckbSortieren.Protected = On;
		comboPaperSize.Protected = On;
		comboPaperSource.Protected = On;
		cbCustomFormat.Protected = On;
		if(!On && !cbCustomFormat.Checked)
		{
			On = true;
		}
		rbHochfmt.Enabled = !On;
		rbQuerfmt.Enabled = !On;
		dtbOben.Protected = On;
		dtbUnten.Protected = On;
		dtbLinks.Protected = On;
		dtbRechts.Protected = On;
	}

	private void SetModified()
	{
		datensatz.SetModified();
		tsSpeichern.Enabled = true;
		tsVerwerfen.Enabled = true;
	}

	/// <summary>
	/// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null.
	/// </summary>
	private static string SqlText(string value)
	{
		return value?.Replace("'", "''");
	}

	protected override bool Speichern()
	{
		if(formularPicker.FormularID == 0)
		{
			errorProvider1.SetError(formularPicker, Sprachtools.Translate("Kein Formular ausgewählt."));
			return false;
		}
		errorProvider1.SetError(formularPicker, "");
		// An empty printer always fails; a printer whose settings are invalid fails unless it is
		// the e-mail entry.
		if((cbPrinters.Text == "") || (!currPS.IsValid && cbPrinters.Text != EmailPrinter))
		{
			errorProvider1.SetError(cbPrinters, Sprachtools.Translate("Kein (verfügbarer) Drucker ausgewählt."));
			return false;
		}
		errorProvider1.SetError(cbPrinters, "");
		// Looks for another quick-print entry for the same masked form ID and the same user, or
		// for no user when the picker is 0 or -1.
		string strSel = "SELECT d.DruckerParamID,d.FormularID FROM druckerparam d \n" +
			"LEFT JOIN formulare f ON d.FormularID = f.FormularID \n" +
			" WHERE (d.FormularID & " + 2147482624.ToString() + ")=" + (formularPicker.FormularID & 2147482624).ToString() + " AND d.bQuick=1 AND d.UserID";
		int usr = userPicker.UserID;
		if(usr != -1 && usr != 0)
		{
			strSel = strSel + "=" + usr.ToString();
		}
		else
		{
			strSel += " IS NULL";
		}
		// Parameter name and form language are part of the match only when a type is shown.
		if(cbFormTyp.Text != "")
		{
			strSel = strSel + " AND d.aParamName='" + SqlText(cbFormTyp.SelectedValue?.ToString()) + "'";
			strSel = strSel + " AND f.SpracheID" + (!formularPicker.Formular.SpracheID.HasValue ? " IS NULL " : "=" + formularPicker.Formular.SpracheID.ToString());
		}
		// E-mail entries and printer entries are checked separately, so one of each can exist for
		// the same form and user.
		if(cbPrinters.SelectedItem.ToString() == EmailPrinter)
		{
			strSel = strSel + " AND d.aDruckerName='" + SqlText(EmailPrinter) + "'";
		}
		else
		{
			strSel = strSel + " AND d.aDruckerName<>'" + SqlText(EmailPrinter) + "'";
		}
		string strVorhandeneID = null;
		string strFormID = "0";
		using(DatabaseLibrary.DataReaderEx dtr = base.DbConn.getResultReaderEx(strSel))
		{
			// If several rows match, only the ID and form of the last one read are kept.
			while(dtr.Read())
			{
				strVorhandeneID = dtr.GetString(0);
				if(strVorhandeneID != null)
				{
					strFormID = dtr.GetString(1);
				}
			}
		}
		// A match that is the record being edited is not a conflict; another match is removed only
		// if the user answers Yes.
		if(strVorhandeneID != null && strVorhandeneID != "" && strVorhandeneID != zdtDruckerparameter.GetString("DruckerParamID"))
		{
			string formName = base.DbConn.gettext("SELECT aName FROM formulare WHERE FormularID=" + strFormID);
			if(Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Formular '{0}' ist bereits für den Schnelldruck registriert.", formName) + "\n" +
				Sprachtools.Translate("Möchten sie nun dieses Formular für den Schnelldruck verwenden?"), Sprachtools.Translate(" Speichern"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				base.DbConn.DeleteMultipleRows("DruckerParam", "DruckerParamID=" + strVorhandeneID);
				ucSchnellDruck.lvSchnelldruck.DeleteItemByTag(Convert.ToInt32(strVorhandeneID), true);
			}
			else
			{
				errorProvider1.SetError(userPicker, Sprachtools.Translate("Diese Formular/Benutzer-Kombination existiert schon."));
				return false;
			}
		}
		else
		{
			errorProvider1.SetError(userPicker, "");
		}
		datensatz.Save();
		zdtDruckerparameter["FormularID"] = formularPicker.FormularID;
		// User 0 or -1 is stored as NULL, i.e. as an entry for all users.
		zdtDruckerparameter["UserID"] = ((usr != -1) && (usr != 0)) ? usr : DBNull.Value;
		// A protected type box means the form has no parameters, so NULL is stored.
		zdtDruckerparameter["aParamName"] = cbFormTyp.Protected ? DBNull.Value : cbFormTyp.SelectedValue;

		zdtDruckerparameter["aDruckerName"] = cbPrinters.Text;
		zdtDruckerparameter["aPapierName"] = comboPaperSize.Text;
		zdtDruckerparameter["aPapierQuelle"] = comboPaperSource.Text;
		zdtDruckerparameter["bCustomFormat"] = cbCustomFormat.Checked;
		zdtDruckerparameter["bQuerformat"] = rbQuerfmt.Checked;
		// Converts the combo index back to the Duplex value, e.g. index 0 becomes 1 (Simplex).
		zdtDruckerparameter["eDuplex"] = zcbDuplex.SelectedIndex + 1;
		// An empty or zero copy count is saved as 1.
		if(itbKopien.Value < 1 || itbKopien.Text == "")
		{
			itbKopien.Value = 1;
		}
		zdtDruckerparameter["Kopien"] = itbKopien.Value;
		zdtDruckerparameter["bSortierung"] = ckbSortieren.Checked;
		zdtDruckerparameter["bQuick"] = 1;
		// Converts millimetres back to tenths: 12.5 is stored as 125.
		zdtDruckerparameter["RandOben"] = Convert.ToInt32(dtbOben.Value * new decimal(10));
		zdtDruckerparameter["RandUnten"] = Convert.ToInt32(dtbUnten.Value * new decimal(10));
		zdtDruckerparameter["RandLinks"] = Convert.ToInt32(dtbLinks.Value * new decimal(10));
		zdtDruckerparameter["RandRechts"] = Convert.ToInt32(dtbRechts.Value * new decimal(10));
		// The ID is read before Update because a new row still holds 0 here, and that value is
		// needed to find its placeholder item.
		int dpid = zdtDruckerparameter.GetInt32("DruckerParamID");
		zdtDruckerparameter.Update();
		datensatz.ModifiedRückgängig();
		if(dpid == 0)
		{
			dpid = -1;
		}
		System.Windows.Forms.ListViewItem lvi = ucSchnellDruck.lvSchnelldruck.FindByTag(dpid);
		if(lvi != null)
		{
			// Columns 0 to 3 of the list show form, type, printer and user name.
			lvi.SubItems[0].Text = this.formularPicker.Bezeichnung;
			lvi.SubItems[1].Text = cbFormTyp.Text;
			lvi.SubItems[2].Text = cbPrinters.Text;
			lvi.SubItems[3].Text = ((userPicker.UserID == -1) ? "" : userPicker.Benutzer.Username);
			if(dpid == -1)
			{
				// After Update the row carries its database ID, which replaces the placeholder tag
				// -1 so later lookups find the item.
				lvi.Tag = zdtDruckerparameter.GetInt32("DruckerParamID");
			}
		}
		return true;
	}

	/// <summary>
	/// Mode 0: nothing selected; 1: entry shown read-only; 2: editing with save and discard; 3:
	/// editing just started. Edit mode in 2 and 3 unlocks the orientation buttons, the form picker,
	/// the user picker for admins, and the type box if it has items.
	/// </summary>
	private void SwitchButtons(int I)
	{
		bool bHasRights;
		switch(I)
		{
			case 0:
				tsNeu.Enabled = true;
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				tsLöschen.Enabled = false;
				tsDrucken.Enabled = false;
				base.IsEditiermodus = false;
				break;
			case 1:
				// Editing and deleting an entry that belongs to no user needs admin rights.
				bHasRights = (userPicker.UserID != -1 && userPicker.UserID != 0) || bAdmin;
				tsNeu.Enabled = true;
				tsBearbeiten.Enabled = bHasRights;
				tsKopieren.Enabled = true;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				tsLöschen.Enabled = bHasRights;
				tsDrucken.Enabled = true;
				base.IsEditiermodus = false;
				break;
			case 2:
				tsNeu.Enabled = false;
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsSpeichern.Enabled = true;
				tsVerwerfen.Enabled = true;
				tsLöschen.Enabled = false;
				tsDrucken.Enabled = false;
				base.IsEditiermodus = true;
				break;
			case 3:
				tsNeu.Enabled = true;
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				tsLöschen.Enabled = true;
				tsDrucken.Enabled = true;
				base.IsEditiermodus = true;
				break;
		}
		bHasRights = base.IsEditiermodus;
		rbHochfmt.Enabled = bHasRights;
		rbQuerfmt.Enabled = bHasRights;

		bHasRights = !bHasRights;
		formularPicker.Protected = bHasRights;
		userPicker.Protected = bHasRights || !bAdmin;
		cbFormTyp.Protected = bHasRights || cbFormTyp.Items.Count == 0;
	}

	/// <summary>
	/// In edit mode, save and discard follow the record's modified flag; outside it, the mode
	/// depends on whether a list item is selected.
	/// </summary>
	protected override void UpdateButtons()
	{
		if(base.IsEditiermodus)
		{
			tsSpeichern.Enabled = datensatz.Modified;
			tsVerwerfen.Enabled = datensatz.Modified;
			formularPicker.Protected = false;
			userPicker.Protected = !bAdmin;
			cbFormTyp.Protected = cbFormTyp.Items.Count == 0;
		}
		else
		{
			if(ucSchnellDruck.lvSchnelldruck.SelectedItems != null && ucSchnellDruck.lvSchnelldruck.SelectedItems.Count > 0)
			{
				SwitchButtons(1);
			}
			else
			{
				SwitchButtons(0);
			}
		}
	}

	/// <summary>
	/// A new record is removed entirely, together with its placeholder item; an existing one only
	/// has its changes reset.
	/// </summary>
	protected override void Verwerfen()
	{
		SwitchButtons(1); ProtectControls(true);
		if(datensatz.IsNew)
		{
			Delete();
			datensatz.Löschen();
		}
		else
		{
			datensatz.Verwerfen();
		}
	}

	protected override void Verwerfenabfrage()
	{
		if(Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie Ihre Änderungen wirklich verwerfen?"), Sprachtools.Translate(" Verwerfen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
		{
			Verwerfen();
		}
	}

	/// <summary>
	/// Outside edit mode orientation is always locked; inside, it is unlocked only while custom
	/// format is checked, and each toggle marks the record as changed.
	/// </summary>
	private void cbCustomFormat_CheckedChanged(object sender, EventArgs e)
	{
		bool bHasRights;
		if(base.IsEditiermodus)
		{
			ZephirDialogHelper.SetEditable(gbCustomFormat, true);
			bHasRights = cbCustomFormat.Checked;
			SetModified();
		}
		else
		{
			bHasRights = false;
		}
		// kein custom format -> keine Drehung
		rbHochfmt.Enabled = bHasRights;
		rbQuerfmt.Enabled = bHasRights;
	}

	private void cbFormTyp_SelectedIndexChanged(object sender, EventArgs e)
	{
		if(base.IsEditiermodus)
		{
			SetModified();
		}
	}
	/// <summary>
	/// Index -1 only clears the dependent fields; outside edit mode nothing else happens, which
	/// keeps MaskenLaden from rebuilding paper lists while it sets text.
	/// </summary>
	private void cbPrinters_SelectedIndexChanged(object sender, EventArgs e)
	{
		if(cbPrinters.SelectedIndex == -1)
		{
			LeereMaskeLaden(false);
		}
		else if(base.IsEditiermodus)
		{
			string strPrt = cbPrinters.Text;
			PrinterSettings ps = null;
			ps = Printers.GetPrinterSettings(strPrt);
			if(ps.IsValid)
			{
				currPS = ps;
				if(cbCustomFormat.Protected)
				{
					// A protected custom format box means the fields were locked earlier, e.g. by
					// an unavailable printer, so they are unlocked again.
					ProtectControls(false);
				}
				Printers.Fill_PaperSize(currPS, comboPaperSize);
				Printers.Fill_PaperSource(currPS, comboPaperSource);
				zcbDuplex.DropDownStyle = ComboBoxStyle.DropDownList;
				zcbDuplex.Protected = !currPS.CanDuplex;
				System.Diagnostics.Trace.WriteLine(strPrt, "Prt is valid");
			}
			else
			{
				string strError = Sprachtools.Translate("Nicht verfügbar");
				LeereMaskeLaden(false);
				comboPaperSize.Text = strError;
				comboPaperSource.Text = strError;
				comboPaperSize.DropDownStyle = ComboBoxStyle.Simple;
				comboPaperSource.DropDownStyle = ComboBoxStyle.Simple;
				cbPrinters.Protected = false;
				currPS.PrinterName = strPrt;
				System.Diagnostics.Trace.WriteLine(strPrt, "Prt NOT VALID");
				return;
			}
			bool isMail = cbPrinters.Text == EmailPrinter;
			ckbSortieren.Enabled = !isMail;
			cbCustomFormat.Enabled = !isMail;
			itbKopien.Enabled = !isMail;
			zcbDuplex.Enabled = !isMail;
			comboPaperSize.Enabled = !isMail;
			comboPaperSource.Enabled = !isMail;
			SetModified();
		}
	}

	/// <summary>
	/// Changing the form changes which parameters exist, so the type list is rebuilt and the first
	/// entry is selected.
	/// </summary>
	private void formularPicker_ContentChanged(object sender, EventArgs e)
	{
		if(base.IsEditiermodus)
		{
			SetModified();
			LoadFormularParam(-1);
		}
	}

	private void lvSchnelldruck_SelectedIndexChanged(object sender, EventArgs e)
	{
		System.Windows.Forms.ListView lv = ucSchnellDruck.lvSchnelldruck;
		if(base.IsEditiermodus)
		{
			// In edit mode, the change is ignored if no item has focus or if the user cancels the
			// save prompt.
			if(lv.FocusedItem == null || (datensatz != null && !Speicherabfrage()))
			{
				return;
			}
			ProtectControls(true);
		}
		if(lv.SelectedItems != null && lv.SelectedItems.Count > 0)
		{
			MaskenLaden();
			SwitchButtons(1);
		}
		else
		{
			LeereMaskeLaden(true);
			// An empty selection leaves edit mode and drops the modified flag before the buttons
			// are reset.
			Editiermodus(false);
			datensatz?.ModifiedRückgängig();
			SwitchButtons(0);
		}
	}

	private void rbHochfmt_CheckedChanged(object sender, EventArgs e)
	{
		if(base.IsEditiermodus)
		{
			SetModified();
		}
	}

	private void ucSchnellDruck_ItemActivate(object sender, EventArgs e)
	{
		Bearbeiten();
	}

	private void userPicker_ContentChanged(object sender, EventArgs e)
	{
		if(base.IsEditiermodus)
		{
			SetModified();
		}
	}

	#endregion
	#region Update -> 3.8.9142
	/// <summary>Schnelldruck Eigenschaften flexibel vorinitialisieren
	/// Hilfsmethode 'InitPrinter'
	/// Statisch, also nicht vom instantiierten Objekt abhängig.
	/// </summary>
	[Obsolete]
	public static PrinterSettings InitPrinter(int FormID, Kernel Kernel)
	{
		// Stays null when no matching row exists; if the stored printer is not installed, settings
		// with that name are returned without any other value applied.
		PrinterSettings ps = null;       // Druckereinstellungen laden

		DatabaseLibrary.DbConnection cnn = DatabaseLibrary.DbConnection.Current;
		// Matches rows for this form belonging to the current user or to no user, sorted by UserID
		// descending, and takes only the first.
		string strSQL = string.Format("SELECT * FROM druckerparam WHERE FormularID={0} AND (UserID={1} OR UserID IS NULL)", FormID, WindowsControlLibrary.Benutzerverwaltung.User.Current.UserID) + " ORDER BY UserID DESC LIMIT 1";
		using(var dtr = cnn.getResultReaderEx(strSQL))
		{
			if(dtr.Read())
			{
				ps = new PrinterSettings() { PrinterName = dtr.GetString("aDruckerName") };
				if(ps.IsValid)
				{
					System.Diagnostics.Trace.WriteLine("Printer (" + ps.PrinterName + ") is valid!");
					string strPapierformat = dtr.GetString("aPapierName");
					// Paper size and source are applied only when a name matches exactly;
					// otherwise the printer's defaults remain.
					foreach(PaperSize pgs in ps.PaperSizes)
					{
						if(pgs.PaperName == strPapierformat)
						{
							ps.DefaultPageSettings.PaperSize = pgs;
							break;
						}
					}
					strPapierformat = dtr.GetString("aPapierQuelle");
					foreach(PaperSource pscr in ps.PaperSources)
					{
						if(pscr.SourceName == strPapierformat)
						{
							ps.DefaultPageSettings.PaperSource = pscr;
							break;
						}
					}
					ps.DefaultPageSettings.Margins = new Margins(dtr.GetInt32("RandLinks"), dtr.GetInt32("RandRechts"),
						dtr.GetInt32("RandOben"), dtr.GetInt32("RandUnten"));
					ps.Copies = dtr.GetByte("Kopien");
					ps.Collate = dtr.GetBoolean("bSortierung");
					ps.DefaultPageSettings.Landscape = dtr.GetBoolean("bQuerformat");
					ps.PrintToFile = false;
					// As in MaskenLaden, a stored 0 or less becomes 1 (Simplex).
					int dup = dtr.GetInt32("eDuplex"); ps.Duplex = (Duplex)((dup > 0) ? dup : 1);
				}
			}
		}
		return ps;
	}
	#endregion
}
}
