using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Basis aller modalen Dialoge (ZephirDialog, ZephirCustomButtonDlg, Such- und Fortschrittsdialoge).
	/// Stellt den ToolTip kp, die im Designer gespeicherte Lage und Größe (FormLocation/FormSize) und den
	/// Einstiegspunkt BenutzereinstellungenLaden bereit, der beim Laden des Dialogs aufgerufen wird.
	/// </summary>
	public partial class ZephirBaseDialog : Form
	{
		private IContainer components;

		/// <summary>
		/// ToolTip des Dialogs, z.B. für die Tastenkürzel der Schaltflächen.
		/// </summary>
		protected ToolTip kp;

		public ZephirBaseDialog()
		{
			components = new Container();
			kp = new ToolTip(components);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Lage des Dialogs, wie der Designer sie speichert.
		/// </summary>
		[Browsable(true)]
		public Point FormLocation
		{
			get { return Location; }
			set { Location = value; }
		}

		/// <summary>
		/// Äußere Größe des Dialogs, wie der Designer sie speichert.
		/// </summary>
		[Browsable(true)]
		public Size FormSize
		{
			get { return Size; }
			set { Size = value; }
		}

		/// <summary>
		/// Vom Designer der Flächen-/Volumendialoge gesetzt; andocken kann nur ZephirBaseDockDialog, hier bleibt es beim Wert.
		/// </summary>
		[Browsable(true)]
		public bool EnableDocking { get; set; }

		/// <summary>
		/// Gibt an, ob der Dialog mit OK bestätigt werden darf (ZephirDialog: der OK-Button ist sichtbar,
		/// aktiv und nicht geschützt).
		/// </summary>
		protected virtual bool DialogResultOKAllowed => true;

		/// <summary>
		/// Wird beim Laden des Dialogs aufgerufen, um die letztgewählten Werte und die Anordnung wiederherzustellen.
		/// Die Basisklasse enthält noch keine Implementierung.
		/// </summary>
		protected virtual void BenutzereinstellungenLaden()
		{
		}

		/// <summary>
		/// Schaltet die Eingabefelder des Dialogs frei (Editmode) oder schützt sie: jedes schützbare Feld
		/// (IProtectableControl) bekommt Protected = !Editmode; Felder mit gesetzter ProtectedSperre bleiben, wie sie sind.
		/// </summary>
		protected virtual void Editiermodus(bool Editmode)
		{
			Schützen(this, !Editmode);
		}

		private static void Schützen(Control Container, bool Geschützt)
		{
			foreach (Control C in Container.Controls)
			{
				if (C is BaseControls.IProtectableSperre PS && PS.ProtectedSperre)
					continue;
				if (C is BaseControls.IProtectableControl PC)
					PC.Protected = Geschützt;
				else
					Schützen(C, Geschützt);
			}
		}

		/// <summary>
		/// Handbuch, das die Hilfe zu diesem Dialog zeigt (wie MdiBaseForm.HandBuchTyp).
		/// </summary>
		public Helper.HandBuchTyp HandBuchTyp { get; set; } = Helper.HandBuchTyp.ZephirGlobal;

		protected override void OnLoad(EventArgs e)
		{
			// Im Designer gibt es keine Benutzereinstellungen.
			if (!DesignMode)
				BenutzereinstellungenLaden();
			base.OnLoad(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
