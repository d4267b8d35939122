/*
 * Holds one file name entry of a supplier catalog file format together with its field separator,
 * its ID and three format flags; the constructor only localizes part of the name and copies the
 * arguments into public fields.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lieferantenkatalog
{
  /// <summary>
  /// Beschreibt einen Dateinamen eines Lieferantenkatalogdateiformats.
  /// </summary>
  public class Dateiname
  {
    #region Fields

    public string Name;
    public char Trennzeichen;
    public bool Preisformat;
    public bool Rabattformat;
    public bool Satztypen;
    public int ID;
      
    #endregion Fields

    #region Constructors

    public Dateiname(string Name, int ID, char Trennzeichen, bool Preisformat, bool Rabattformat, bool Satztypen)
    {
      string helper = Name;

      // Only the literal phrase "ohne Satztypen" is replaced by its translation and the rest of
      // the name is kept. A name without that phrase is stored unchanged, and a null Name throws
      // here.
      if (helper.Contains("ohne Satztypen"))
      {
        helper = helper.Replace("ohne Satztypen",Sprachtools.Translate("ohne Satztypen"));
      }
            
      this.Name = helper;
      this.ID = ID;
      this.Trennzeichen = Trennzeichen;
      this.Preisformat = Preisformat;
      this.Rabattformat = Rabattformat;
      this.Satztypen = Satztypen;
    }

    #endregion Constructors
  }
}
