using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Base;

/// <summary>
///     Basisklasse für alle UserControls.
///     Die Benutzereinstellungen werden beim Zerstören des Handles gesichert.
/// </summary>
public class ZephirUserControl : UserControl, IProtectableSperre
{
	#region Variables
	private bool protectableSperre;

	/// <summary>
	///     Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	///     Controlspezifischer Tooltip
	/// </summary>
	protected ToolTip toolTip;

	#endregion Variables

	#region Constructors/Destructors

	public ZephirUserControl() => InitializeComponent();

	#endregion Constructors/Destructors

	#region Properties

	/// <summary>
	///     Versteckt die Font-Property für den Designer und überschreibt die Get- und Set-Methode.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public override System.Drawing.Font Font
	{
		get => base.Font;
		set => base.Font = value;
	}

	[DefaultValue(false)]
	public bool ProtectedSperre
	{
		get => protectableSperre;
		set => protectableSperre = value;
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Override this to persist settings. It is called from OnHandleDestroyed, which may run more
	/// than once over the control's lifetime, for example when the handle is recreated.
	/// </summary>
	public virtual void BenutzereinstellungenSpeichern() { }

	#endregion Methods

	#region Overridens

	/// <summary>
	///     Es wird beim Bereinigen die Methode aufgerufen, um die Benutzereinstellungen zu sichern.
	///     Dies ist ein weiterer Ansatz, um auch ungewolltes verschwinden von GUI-Komponenten abzufangen und die Einstellungen zu sichern.
	/// </summary>
	/// <param name="e">Das EventArgument wird von OnHandleDestroyed weitergereicht.</param>
	protected override void OnHandleDestroyed(EventArgs e)
	{
		// The base handler runs first, and the settings are saved afterwards only while a user is
		// logged in.
		base.OnHandleDestroyed(e);

		if (User.Current != null)
		{
			BenutzereinstellungenSpeichern();
		}
	}

	/// <summary>
	/// Bereinigen
	/// </summary>
	/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#endregion Overrides

	#region Designer generated code

	/// <summary>
	///     Required method for Designer support - do not modify
	///     the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		toolTip = new System.Windows.Forms.ToolTip(components);
		SuspendLayout();
		//
		// toolTip
		//
		toolTip.AutoPopDelay = 0;
		toolTip.InitialDelay = 500;
		toolTip.ReshowDelay = 100;
		// 
		// ZephirUserControl
		// 
		Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
		Name = "ZephirUserControl";
		Size = new System.Drawing.Size(176, 176);
		ResumeLayout(false);
	}
	#endregion Designer generated code
}
