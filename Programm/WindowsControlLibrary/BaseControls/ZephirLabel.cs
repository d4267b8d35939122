/*
 * Label that widens itself to fit its text and restores the clipboard after a double-click. The
 * Text and Font setters, and the first time the label becomes visible, call UpdateSize. UpdateSize
 * only grows the width and does nothing when Benutzerverwaltung.User.Current is null, FixedSize is
 * set or the label is already tall. When the left-button double-click message arrives, WndProc
 * snapshots the clipboard's text, Unicode text and RTF before the base handling. OnDoubleClick
 * later puts that snapshot back and clears it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Microsoft.Win32;

namespace WindowsControlLibrary.BaseControls
{
	[ToolboxItem(typeof(ZephirLabelToolboxItem))]
	public class ZephirLabel : System.Windows.Forms.Label
	{
		DataObject daobj = null;
		/// <summary>
		/// Shared 12-pixel Arial fonts, used only for measuring text when the label's font is 8.25
		/// points.
		/// </summary>
		private static System.Drawing.Font zephirStdFont = new System.Drawing.Font("Arial", 12F, System.Drawing.GraphicsUnit.Pixel);
		private static System.Drawing.Font zephirStdFontB = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
		private bool fixedSize = false;

		/// <summary>
		/// Heights at or above this stop automatic sizing; with a border TotalBorderHeight is added
		/// to the limit.
		/// </summary>
		private const int MaxAutoSizeHeight = 24;
		private const int TotalBorderHeight = 4;

		#region WIN32

		private static readonly int WM_LBUTTONDBLCLK = 0x0203;

		#endregion

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ZephirLabel()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			if (Benutzerverwaltung.User.Current == null)
			{
				return; 
			}
		}

		/// <summary>
		/// Read-only here and hidden from the designer and property grid, so it is never
		/// serialized.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Windows.Forms.RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
		}

		public override System.Drawing.Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// Only an actual change triggers resizing.
				if (base.Font != value)
				{
					base.Font = value;
					UpdateSize();
				}
			}
		}

		/// <summary>
		/// Makes OnVisibleChanged run UpdateSize only the first time the label becomes visible.
		/// </summary>
		private bool firsttime = true;



		[DefaultValue( false )]
		public bool FixedSize
		{
			get
			{
				return fixedSize;
			}
			set
			{
				fixedSize = value;
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;

			}
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					UpdateSize();
				}
			}
		}


		private void UpdateSize()
		{
			if (Benutzerverwaltung.User.Current == null)
			{
				return;
			}
			if (fixedSize)
			{
				return;
			}
			// Example: with no border a label 24 or more pixels high is left alone; with a border
			// the limit is 28.
			if ((BorderStyle == System.Windows.Forms.BorderStyle.None) && (Size.Height >= ZephirLabel.MaxAutoSizeHeight))
			{
				return;
			}
			if ((BorderStyle != System.Windows.Forms.BorderStyle.None) && (Size.Height >= (ZephirLabel.MaxAutoSizeHeight+TotalBorderHeight)))
			{
				return;
			}
			using (Graphics g = CreateGraphics())
			{
				Size SizeMax;
				// A font of 8.25 points is measured as the 12-pixel Arial, bold if the font is
				// bold, instead of the real font.
				if (Font.SizeInPoints == 8.25f)
				{
					SizeMax = g.MeasureString(Text, Font.Style == System.Drawing.FontStyle.Bold ? zephirStdFontB : zephirStdFont).ToSize();
				}
				else
				{
					SizeMax = g.MeasureString(Text, Font).ToSize();
				}
				// The height is fixed to 21 whatever the measured text; a border adds 8 to the
				// width and 4 to the height, giving 25.
				SizeMax.Height = 21;
				SizeMax.Width += 3;

				if (BorderStyle != System.Windows.Forms.BorderStyle.None)
				{
					SizeMax += new Size(8, TotalBorderHeight);
				}

				// Grows only: text measuring 100 wide with a border gives 111x25, applied to an
				// 80-wide label but not to a 250-wide one; when applied, the height is replaced as
				// well.
				if (SizeMax.Width > Size.Width)
				{
					Size = SizeMax;
				}
			}
		}

		protected override void OnDoubleClick(System.EventArgs e)
		{
			// The snapshot taken in WndProc is written back once, then dropped.
			if (daobj != null)
			{
				Clipboard.SetDataObject(daobj);
				daobj = null;
			}
			base.OnDoubleClick(e);
		}


		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (this.Visible && firsttime)
			{
				UpdateSize();
				firsttime = false;
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDBLCLK)
			{
				// The snapshot is taken before base.WndProc, so it holds the clipboard as it was
				// before the double-click is processed; if none of the three formats is present
				// daobj stays null and nothing is restored.
				IDataObject ido = Clipboard.GetDataObject();
				daobj = null;
				string ss;
				if (ido != null && ido.GetDataPresent(DataFormats.Text, true) == true)
				{
					if (daobj == null)
					{
						daobj = new DataObject();
					}
					ss = (string)ido.GetData(DataFormats.Text);
					if (ss != null)
					{
						if (ss.Length > 0)
						{
							daobj.SetText(ss, TextDataFormat.Text);
						}
					}
				}
				if (ido != null && ido.GetDataPresent(DataFormats.UnicodeText, true) == true)
				{
					if (daobj == null)
					{
						daobj = new DataObject();
					}
					ss = (string)ido.GetData(DataFormats.UnicodeText);
					if (ss != null)
					{
						if (ss.Length > 0)
						{
							daobj.SetText(ss, TextDataFormat.UnicodeText);
						}
					}
				}
				if (ido != null && ido.GetDataPresent(DataFormats.Rtf, true) == true)
				{
					if (daobj == null)
					{
						daobj = new DataObject();
					}
					ss = (string)ido.GetData(DataFormats.Rtf, true);
					if (ss != null)
					{
						if (ss.Length > 0)
						{
							daobj.SetText(ss, TextDataFormat.Rtf);
						}
					}
				}
			}
			base.WndProc(ref m);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ZephirLabel
			// 
			this.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
