using System;

namespace WaWi.Artikel.Lieferantenkatalog
{
  /// <summary>
  /// Beschreibt einen Feldeintrag eines Satztyps, der bei Abgleich der Dateiformate verwendet wird.
  /// </summary>
  public class DatenSatz
  {
    #region Fields

    /// <summary>
    /// Plain data holder for one record definition of a catalog format; the fields can be changed
    /// after construction.
    /// </summary>
    public bool Vorkommen;
    public int ID;
    public String Satzdefinition;
    
    #endregion Fields

    #region Constructors

    public DatenSatz(string Satzdefinition, bool Vorkommen, int ID)
    {
      this.Satzdefinition = Satzdefinition;
      this.Vorkommen = Vorkommen;
      this.ID = ID;
    }

    #endregion Constructors
  }
}
