using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Schaltfläche der Zephir-Bibliothek. Ein geschützter Button (Protected) ist gesperrt und verlässt die
	/// Tab-Reihenfolge; solange ProtectedSperre gesetzt ist, lässt ZephirDialogHelper.SetEditable ihn unberührt.
	/// </summary>
	public class ZephirButton : Button, IZephirControl, IProtectableControl, IProtectableSperre, IProtectedHelperMessageEnabled
	{
		private bool isProtected;
		private bool enabledVorSchutz = true;

		public ZephirButton()
		{
			UseVisualStyleBackColor = true;
		}

		[DefaultValue(false)]
		public bool Protected
		{
			get { return isProtected; }
			set
			{
				if (isProtected == value)
					return;
				// Beim Schützen wird der bisherige Enabled-Zustand gemerkt und beim Aufheben wiederhergestellt.
				if (value)
					enabledVorSchutz = Enabled;
				isProtected = value;
				base.Enabled = value ? false : enabledVorSchutz;
				TabStop = !value;
			}
		}

		[DefaultValue(false)]
		public bool ProtectedSperre { get; set; }

		[DefaultValue("")]
		public string ProtectedHelperMessage { get; set; } = "";

		/// <summary>
		/// Enabled, wie der Aufrufer es setzt; während der Schutz besteht, wird der Wert nur gemerkt.
		/// </summary>
		public new bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				if (isProtected)
					enabledVorSchutz = value;
				else
					base.Enabled = value;
			}
		}

		/// <summary>
		/// Löst den Button auch mit der Eingabetaste aus, wenn er den Fokus hat.
		/// </summary>
		[DefaultValue(false)]
		public bool ReturnKeyClick { get; set; }

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (ReturnKeyClick && keyData == Keys.Return && !isProtected)
			{
				PerformClick();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnClick(EventArgs e)
		{
			if (isProtected)
				return;
			base.OnClick(e);
		}
	}
}
