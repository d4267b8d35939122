using System.Collections.Generic;
using Daten;
using Daten.Mgmt;
using Mgmt = Daten.Mgmt;
using DDL = DatabaseLibrary;
using DatabaseLibrary;
using PPS.Fertigungsaufträge;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung
{
  /// <summary>
  /// Klasse die die Fertigungsaufträge ohne Terminierung zurückgibt
  /// </summary>
  public class KeineTerminierung : FaTerminierung
  {
    #region Konstruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="Fertigungsauftrag"></param>
    public KeineTerminierung(Fertigungsauftrag Fertigungsauftrag) : base(Terminierungsart.Keine, Fertigungsauftrag)
    {
    }
    #endregion

    public override bool Terminieren(IProgressDialog ProgressLevel, bool Manuell)
    {
      // There is nothing to schedule, so false is returned to report that no scheduling took
      // place.
      return false;
    }

    /// <summary>
    /// Löcht die Terminierung
    /// </summary>
    /// <param name="ProgressLevel">zum Fortschritt melden bzw Cancel abfragen</param>
    /// <returns>erfolgreich</returns>
    public override bool TerminierungLöschen(IProgressDialog ProgressLevel)
    {
      // Deleting a missing schedule counts as success.
      return true;
    }

    protected override void LoadCache()
    {
      // An empty dictionary rather than null, so FaStart and FaEnde yield null and the cache is
      // not loaded again on every access.
      agTerminierungen = new Dictionary<int, AgTerminierung>();
    }
  }
}
