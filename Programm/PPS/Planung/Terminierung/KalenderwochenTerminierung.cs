/*
 * Calendar-week scheduling of a production order: the existing positions are loaded, and the
 * helper reschedules them backwards from the same end date that rough scheduling uses. All
 * positions are then saved in one transaction.
 */
using System.Collections.Generic;
using Daten;
using DatabaseLibrary;
using PPS.Fertigungsaufträge;
using PPS.Planung.Terminierung.KwTerminierung;

namespace PPS.Planung.Terminierung
{
  /// <summary>
  /// Terminierung nach Kalenderwochen: die Arbeitsgänge werden vom Endtermin (Wunschtermin, sonst Liefertermin) rückwärts
  /// wochenweise eingeplant (<see cref="KwTerminierungHelper"/>; von Hand gesetzte Wochen bleiben), gespeichert in kwterminierungposition.
  /// </summary>
  public class KalenderwochenTerminierung : FaTerminierung
  {
    public KalenderwochenTerminierung(Fertigungsauftrag Fertigungsauftrag) : base(Terminierungsart.Kw, Fertigungsauftrag)
    {
    }

    public override bool Terminieren(IProgressDialog ProgressLevel, bool Manuell)
    {
      // Same end-date rule as GrobTerminierung, including the exception when the order has neither
      // date.
      var ende = GrobTerminierung.Endtermin(Fertigungsauftrag);
      var helper = new KwTerminierungHelper(Fertigungsauftrag);
      helper.LadePositionen(ende);
      // A copy of the loaded positions is passed, so the helper can change TerminiertePositionen
      // while it works through its input.
      helper.Terminieren(new List<KwTerminierungPosition>(helper.TerminiertePositionen), ende);
      using (var transaction = Transaction.Wrap(DBConnection))
        try
        {
          foreach (var position in helper.TerminiertePositionen)
          {
            // Every position is marked modified before Save, including those the helper left as
            // loaded.
            position.SetModified();
            position.Save();
          }
        }
        catch
        {
          // On any failure the transaction is rolled back and the exception rethrown before
          // ResetCache runs.
          transaction.Rollback();
          throw;
        }
      ResetCache();
      return helper.TerminiertePositionen.Count > 0;
    }

    public override bool TerminierungLöschen(IProgressDialog ProgressLevel)
    {
      KwTerminierungPosition.TerminierungLöschen(Fertigungsauftrag, DBConnection);
      ResetCache();
      return true;
    }

    protected override void LoadCache()
    {
      agTerminierungen = new Dictionary<int, AgTerminierung>();
      foreach (var position in KwTerminierungPosition.LadePositionen(Fertigungsauftrag.ID))
        agTerminierungen[position.FapAgID] = new AgTerminierung(this, position.FapAgID, position.TechPosID) { AgStart = position.DateStart, AgEnde = position.DateEnde };
    }
  }
}
