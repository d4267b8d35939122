/*
 * NumericUpDown that reports every text change through ContentChanged, maps Protected to a
 * disabled state, and offers clamped setting and reset to Minimum. When
 * Benutzerverwaltung.User.Current is null, the constructor returns before hooking TextChanged and
 * calling SystemEventsMemoryLeak.Workaround, so ContentChanged is then never raised.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirNumericUpDown.
	/// </summary>
	public class ZephirNumericUpDown : System.Windows.Forms.NumericUpDown, IZephirControl,IProtectableControl,IContentChangeableControl,IValidatableControl,IProtectedHelperMessageEnabled,IEmptyableControl
	{
		private System.ComponentModel.IContainer components;
		public event EventHandler ContentChanged;
		string protectedHelperMessage="";
		public ZephirNumericUpDown()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			if (Benutzerverwaltung.User.Current == null)
			{
				return; 
			}
			this.TextChanged+=new EventHandler(ZephirNumericUpDown_TextChanged);
			SystemEventsMemoryLeak.Workaround(this);
		}


		[DefaultValue(false)]
		public bool Protected
		{
			get
			{
				return (!this.Enabled);
			}
			set
			{
				this.Enabled = !value;
			}
		}


		[DefaultValue("")]
		public string ProtectedHelperMessage
		{
			get
			{
				return protectedHelperMessage;
			}
			set
			{
				protectedHelperMessage=value;
			}
		}
		public void Empty()
		{
			// Empty means Minimum, not zero; with Minimum 5 the control shows 5.
			this.Value=this.Minimum;
		}
		private void OnContentChanged()
		{
			if (ContentChanged != null)
			{
				ContentChanged(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Runs the Validating handlers with a fresh CancelEventArgs and returns false if any
		/// handler set Cancel.
		/// </summary>
		public bool ValidateAndAcceptChanges()
		{
			System.ComponentModel.CancelEventArgs ce=new System.ComponentModel.CancelEventArgs();
			this.OnValidating(ce);
			return !ce.Cancel;
		}

		public void SetValueSafe(decimal Value)
		{
			// Clamps before assigning, since Value throws ArgumentOutOfRangeException outside
			// Minimum to Maximum; with a range of 0 to 100, 150 becomes 100 and -5 becomes 0.
			this.Value = Math.Min(Math.Max(Value, Minimum), Maximum);
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);
			// Runs after the base enter handling, so the Enter event has already been raised.
			ZephirDialogHelper.ProtectedHelperMessage(this);
		}

		private void ZephirNumericUpDown_TextChanged(object sender, EventArgs e)
		{
			OnContentChanged();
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
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// ZephirNumericUpDown
			// 
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
