/*
 * A search button that a companion control can trigger from the keyboard. SetCompanion hooks
 * KeyDown on the companion and its child controls, and a key equal to the search key from
 * ZephirTastenBelegung performs a click unless the button is protected. With a current user the
 * button shows SuchImage at 19 by 21 pixels.
 */
namespace WindowsControlLibrary.SpecialControls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WindowsControlLibrary.BaseControls;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Misc;

    [DesignerCategory("Component")]
    public class ZephirSuchButton : ZephirButton
    {
        private Control companion;
        private IContainer components;

        public ZephirSuchButton()
        {
            this.InitializeComponent();
            if (User.Current != null)
            {
                base.Image = SuchImage;
                this.Size = new Size(0x13, 0x15);
            }
        }

        /// <summary>
        /// Recurses over the children that exist at the time of the call; children added later get
        /// no handler.
        /// </summary>
        private void AddHandler(Control C)
        {
            C.KeyDown += new KeyEventHandler(this.value_KeyDown);
            foreach (Control control in C.Controls)
            {
                this.AddHandler(control);
            }
        }

        public void SetCompanion(Control Value)
        {
            // Only one companion can be set: a second call throws once a companion is stored,
            // while a null companion leaves the slot free for a later call.
            if (this.companion != null)
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("mehrere companions noch nicht zulässig. bitte implementieren"));
            }
            if (Value != null)
            {
                this.AddHandler(Value);
            }
            this.companion = Value;
        }

        private void value_KeyDown(object sender, KeyEventArgs e)
        {
            // Protected is checked on each key press, so protecting the button later stops the
            // shortcut without removing the handlers.
            if (!this.Protected && (e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Suche)))
            {
                this.PerformClick();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.ImageAlign = ContentAlignment.MiddleRight;
            this.Size = new Size(0x13, 0x15);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Image, ImageAlign and Text are hidden from the property grid and not serialized, so
        /// designer code does not set them.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image Image
        {
            get => 
                base.Image;
            set
            {
                base.Image = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContentAlignment ImageAlign
        {
            get => 
                base.ImageAlign;
            set
            {
                base.ImageAlign = value;
            }
        }

        /// <summary>
        /// Picks one of two search images by VisualStyle.UseVisualStyles, which is read on every
        /// access.
        /// </summary>
        public static Image SuchImage =>
            !VisualStyle.UseVisualStyles ? Forms.Properties.Resources.Search3 : Forms.Properties.Resources.Search2;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get => 
                base.Text;
            set
            {
                base.Text = value;
            }
        }
    }
}
