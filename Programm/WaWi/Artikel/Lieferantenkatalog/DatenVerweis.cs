using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lieferantenkatalog
{
  /// <summary>
  /// Beschreibt eine Verweisoption auf einen weiteren Feldeintrag, innerhalb eines Satztyps, der bei Abgleich der Dateiformate verwendet wird.
  /// </summary>
  public class DatenVerweis
  {
    #region Fields

    public string VerweisAuf;
    public int ID;
        
    #endregion Fields

    #region Constructors

    public DatenVerweis(String VerweisAuf, int ID)
    {
      this.VerweisAuf = VerweisAuf;
      this.ID = ID;
    }

    #endregion Constructors
  }
}
