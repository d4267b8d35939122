/*
 * Wraps a masked text box and a reveal button as one control. Most properties forward to the inner
 * text box, so callers configure it through this control. Pressing the button clears the mask and
 * shows the open-eye icon at index 0, and releasing it restores the mask and the icon at index 1.
 * The button is enabled only while the entry has text.
 */
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;

namespace Forms._BaseControls.TextBox;

/// <summary>
/// Composite control: a text box masked with '*' and a button that reveals the entry only while it
/// is held down.
/// </summary>
public class FenvitoPasswortTextbox : ZephirUserControl
    {
        #region Felder

        /// <summary>
        /// Backing flag for Protected. Only its setter writes it.
        /// </summary>
        private bool protected4;

        /// <summary>
        /// Internal, so code in the same assembly can reach the inner text box directly.
        /// </summary>
        internal ZephirTextBox tbText;

        internal ZephirButton buShow;

        private ImageList iconList;

        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructors

        public FenvitoPasswortTextbox()
        {
            InitializeComponent();
            // Index 1 is the closed-eye icon, which matches the masked start state. It replaces
            // the image set by the designer.
            buShow.Image = iconList.Images[1];
        }

        #endregion

        #region Property

        /// <summary>
        /// Reads the inner box's text, so the value comes back unmasked whatever PasswordChar is.
        /// </summary>
        public override string Text
        {
            get => tbText.Text;

            set => tbText.Text = value;
        }

        public bool ContextMenuReadOnly
        {
            get => tbText.ContextMenuReadOnly;

            set => tbText.ContextMenuReadOnly = value;
        }

        public bool EnableProcessCmdKey
        {
            get => tbText.EnableProcessCmdKey;

            set => tbText.EnableProcessCmdKey = value;
        }

        public bool FireDirtyOn
        {
            get => tbText.FireDirtyOn;

            set => tbText.FireDirtyOn = value;
        }

        public bool Protected
        {
            get => protected4;

            set
            {
                protected4 = value;
                // Protected also makes the whole control read-only through the helper. The getter
                // only returns the stored flag.
                ZephirDialogHelper.SetEditable(this, !value);
            }
        }

        public char PasswordChar
        {
            get => tbText.PasswordChar;

            set => tbText.PasswordChar = value;
        }

        public int MaxLength
        {
            get => tbText.MaxLength;

            set => tbText.MaxLength = value;
        }

        #endregion

        #region Ereignisse

        private void buShow_MouseDown(object sender, MouseEventArgs e)
        {
            // A '\0' PasswordChar turns masking off, so the entry shows in plain text until the
            // button is released.
            tbText.PasswordChar = '\0';
            buShow.Image = iconList.Images[0];
        }

        /// <summary>
        /// Releasing always masks with '*', whatever PasswordChar was set to.
        /// </summary>
        private void buShow_MouseUp(object sender, MouseEventArgs e)
        {
            tbText.PasswordChar = '*';
            buShow.Image = iconList.Images[1];
        }

        private void tbText_TextChanged(object sender, EventArgs e)
        {
            // Revealing is disabled while the entry is empty.
            buShow.Enabled = !string.IsNullOrEmpty(tbText.Text);
        }

        #endregion

        #region Designer

        /// <summary>
        /// The button docks right at 26 pixels wide, and the text box, anchored on all sides, fills
        /// the other 258 of 284. MaximumSize pins the height at 24, and its zero width leaves the
        /// width unlimited.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FenvitoPasswortTextbox));
            tbText = new ZephirTextBox();
            buShow = new ZephirButton();
            iconList = new ImageList(components);
            SuspendLayout();
            // 
            // tbText
            // 
            tbText.AcceptsReturn = true;
            tbText.AcceptsTab = true;
            tbText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbText.BackColor = System.Drawing.SystemColors.Window;
            tbText.ContextMenuReadOnly = false;
            tbText.EnableProcessCmdKey = true;
            tbText.FireDirtyOn = true;
            tbText.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tbText.Location = new System.Drawing.Point(0, 2);
            tbText.MaxLength = 32767;
            tbText.Name = "tbText";
            tbText.PasswordChar = '*';
            tbText.ScrollBars = ScrollBars.Both;
            tbText.Size = new System.Drawing.Size(258, 21);
            tbText.TabForwardHandling = false;
            tbText.TabIndex = 1;
            tbText.TextChanged += tbText_TextChanged;
            // 
            // buShow
            // 
            buShow.Cursor = Cursors.Hand;
            buShow.Dock = DockStyle.Right;
            buShow.Image = Forms.Properties.Resources.Lupe;
            buShow.Location = new System.Drawing.Point(258, 0);
            buShow.Name = "buShow";
            buShow.Size = new System.Drawing.Size(26, 24);
            buShow.TabIndex = 0;
            buShow.UseVisualStyleBackColor = true;
            buShow.MouseDown += buShow_MouseDown;
            buShow.MouseUp += buShow_MouseUp;
            // 
            // iconList
            // 
            iconList.ImageStream = (ImageListStreamer)resources.GetObject("iconList.ImageStream");
            iconList.TransparentColor = System.Drawing.Color.Transparent;
            iconList.Images.SetKeyName(0, "EyeOpen.png");
            iconList.Images.SetKeyName(1, "EyeClosed.png");
            // 
            // FenvitoPasswortTextbox
            // 
            Controls.Add(tbText);
            Controls.Add(buShow);
            MaximumSize = new System.Drawing.Size(0, 24);
            Name = "FenvitoPasswortTextbox";
            Size = new System.Drawing.Size(284, 24);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
