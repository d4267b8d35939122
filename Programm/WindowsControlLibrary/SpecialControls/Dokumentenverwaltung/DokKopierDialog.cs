/*
 * Asks whether documents are copied as folders only or as folders with files. The two check boxes
 * work as mutually exclusive options that may also both stay unchecked. Callers read the choice
 * through the two read-only properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Klasse DocKopierDialog
	/// </summary>
	public partial class DokKopierDialog : ZephirDialog
  {
    /// <summary>
    /// Cleared while one handler unchecks the other box, so the CheckedChanged event raised by that
    /// change does nothing.
    /// </summary>
    private bool aktualisieren = true;

    #region Komponenten-Designer-generierter Code
    private WindowsControlLibrary.BaseControls.ZephirLabel label1;
    private WindowsControlLibrary.BaseControls.ZephirCheckBox cbVerzeichnisse;
    private WindowsControlLibrary.BaseControls.ZephirCheckBox cbVerzeichnisseDateien;
    #endregion

    #region Konstruktor
    public DokKopierDialog()
		{
			InitializeComponent();
			var _ = Benutzerverwaltung.User.Current;
		}
    #endregion

    #region Eigenschaften
    public bool DateienVerzeichnisseKopieren
    {
      get { return cbVerzeichnisseDateien.Checked; }
    }

    public bool VerzeichnisseKopieren
    {
      get { return cbVerzeichnisse.Checked; }
    }
    #endregion

    #region Eventhandler
    /// <summary>
    /// Checking this box unchecks the other one. Unchecking it leaves the other alone, so both can
    /// end up unchecked.
    /// </summary>
    private void cbVerzeichnisse_CheckedChanged(object sender, EventArgs e)
    {
      if (aktualisieren)
      {
        if (cbVerzeichnisse.Checked)
        {
          aktualisieren = false;
          cbVerzeichnisseDateien.Checked = !cbVerzeichnisse.Checked;
          aktualisieren = true;
        }
      }
    }

    private void cbVerzeichnisseDateien_CheckedChanged(object sender, EventArgs e)
    {
      if (aktualisieren)
      {
        if (cbVerzeichnisseDateien.Checked)
        {
          aktualisieren = false;
          cbVerzeichnisse.Checked = !cbVerzeichnisseDateien.Checked;
          aktualisieren = true;
        }
      }
    }
    #endregion
  }
}
