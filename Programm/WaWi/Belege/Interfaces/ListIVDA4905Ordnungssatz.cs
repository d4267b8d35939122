using System.Collections.Generic;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Alle Ordnungsätze aus den leistungen. 
  /// </summary>
  public class ListIVDA4905Ordnungssatz : List<IVDA4905Ordnungssatz>
  {
    /// <summary>
    /// Customer of the shipment these records belong to.
    /// </summary>
    public int SendungKundenID;
  }
}
