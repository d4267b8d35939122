namespace Forms.Dokumentenverwaltung.Dms
{
    using System;
    using System.Windows.Forms;
    using WindowsControlLibrary.Benutzerverwaltung;

    /// <summary>
    /// Hier sieht der Benutzer einige Lizenz und Serverinformationen
    /// </summary>
    public partial class EcoDmsLizenzDialog : WindowsControlLibrary.Base.ZephirDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EcoDmsLizenzDialog" /> class.
        /// </summary>
        public EcoDmsLizenzDialog(string[] LizenzDetails, Daten.Basis.Dms.ecoDms.DTOs.EcoDmsVersion EcoDmsVersion)
        {
            this.InitializeComponent();
            // Without a current user only the designer layout is built and the controls stay
            // unfilled, so the form can open in the designer.
            if (User.Current == null)
            {
                //wird im Designer aufgerufen
                return;
            }

            this.ZeigeLizenzinformationen(LizenzDetails, EcoDmsVersion);
        }

        private void ZeigeLizenzinformationen(string[] Lizenzinformationen, Daten.Basis.Dms.ecoDms.DTOs.EcoDmsVersion Ecoversion)
        {
            lblVersion.Text = $"ecoDMS Serverversion: {Ecoversion}";

            // Items are appended in array order; an empty array leaves the list empty.
            foreach (var lizenzinfo in Lizenzinformationen)
            {
                lbLizenzinformationen.Items.Add(lizenzinfo);
            }

        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }

}
