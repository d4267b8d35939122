/*
 * A small fixed-size info button that shows an image from its resources, aligned middle right at
 * 24 by 23 pixels. With a current user it sets ProtectedSperre to true.
 */
namespace WindowsControlLibrary.SpecialControls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using WindowsControlLibrary.BaseControls;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Misc;

    [DesignerCategory("Form")]
    public class ZephirInfoButton : ZephirButton
    {
        private IContainer components;

        public ZephirInfoButton()
        {
            this.InitializeComponent();
            if (User.Current != null)
            {
                base.ProtectedSperre = true;
            }
        }

        /// <summary>
        /// Image, ImageAlign and Text are hidden from the property grid and not serialized, so the
        /// resource image and alignment set here are not replaced by designer code.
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
        /// DefaultValue(true) matches what the constructor sets when a user exists; without a user
        /// the base value stays.
        /// </summary>
        [DefaultValue(true)]
        public bool ProtectedSperre
        {
            get => 
                base.ProtectedSperre;
            set
            {
                base.ProtectedSperre = value;
            }
        }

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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the image stored under "$this.Image" for this type through
        /// ComponentResourceManager.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(ZephirInfoButton));
            base.SuspendLayout();
            this.Image = (Image) manager.GetObject("$this.Image");
            this.ImageAlign = ContentAlignment.MiddleRight;
            this.Size = new Size(0x18, 0x17);
            base.ResumeLayout(false);
        }
    }
}
