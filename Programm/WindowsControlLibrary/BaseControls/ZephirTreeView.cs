using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Baumansicht der Zephir-Bibliothek. Ein geschützter Baum (Protected) bleibt zum Blättern bedienbar,
	/// lässt aber weder Häkchen noch Umbenennen zu; jede Änderung eines Häkchens meldet ContentChanged.
	/// </summary>
	public class ZephirTreeView : TreeView, IZephirControl, IProtectableControl, IProtectableSperre, IContentChangeableControl
	{
		private bool isProtected;

		public event EventHandler ContentChanged;

		[DefaultValue(false)]
		public bool Protected
		{
			get { return isProtected; }
			set { isProtected = value; }
		}

		[DefaultValue(false)]
		public bool ProtectedSperre { get; set; }

		protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
		{
			// Nur Änderungen durch den Benutzer werden gesperrt; der Code darf Häkchen auch bei Schutz setzen.
			if (isProtected && e.Action != TreeViewAction.Unknown)
				e.Cancel = true;
			base.OnBeforeCheck(e);
		}

		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			base.OnAfterCheck(e);
			if (e.Action != TreeViewAction.Unknown)
				ContentChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			if (isProtected)
				e.CancelEdit = true;
			base.OnBeforeLabelEdit(e);
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
			if (!e.CancelEdit && e.Label != null)
				ContentChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
