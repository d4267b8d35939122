/*
 * Rough scheduling of a production order: the helper plans the work steps backwards from the end
 * date in memory. All scheduled positions are then saved in one transaction. The cache is filled
 * per work step from the stored positions.
 */
using System;
using System.Collections.Generic;
using Daten;
using DatabaseLibrary;
using PPS.Fertigungsaufträge;
using PPS.Planung.Terminierung.Grobterminierung;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung
{
  /// <summary>
  /// Grobterminierung eines Fertigungsauftrags: die Arbeitsgänge werden vom Endtermin (Wunschtermin, sonst Liefertermin)
  /// rückwärts mit ihrer Dauer eingeplant (<see cref="GrobterminierungHelper"/>), gespeichert in grobterminierungposition.
  /// </summary>
  public class GrobTerminierung : FaTerminierung
  {
    public GrobTerminierung(Fertigungsauftrag Fertigungsauftrag) : base(Terminierungsart.Grob, Fertigungsauftrag)
    {
    }

    /// <summary>
    /// Endtermin, auf den rückwärts terminiert wird: Wunschtermin, sonst Liefertermin des Auftrags.
    /// </summary>
    internal static DateTime Endtermin(Fertigungsauftrag Fertigungsauftrag)
    {
      // The wish date wins; the delivery deadline is used only when WunschEnde is null.
      var ende = Fertigungsauftrag.WunschEnde ?? Fertigungsauftrag.LieferFrist;
      if (ende == null)
        throw new ApplicationException(Sprachtools.Translate("Der Fertigungsauftrag {0} hat weder Wunsch- noch Liefertermin.", Fertigungsauftrag.VolleNummer));
      return ende.Datum;
    }

    public override bool Terminieren(IProgressDialog ProgressLevel, bool Manuell)
    {
      // Planning runs fully before the transaction opens, and Endtermin throws first when the
      // order has no date, so nothing is written in that case.
      var helper = new GrobterminierungHelper(Fertigungsauftrag);
      helper.Terminieren(Endtermin(Fertigungsauftrag));
      using (var transaction = Transaction.Wrap(DBConnection))
        try
        {
          foreach (var position in helper.TerminiertePositionen)
            position.Save();
        }
        catch
        {
          // If any Save fails, the transaction is rolled back and the exception rethrown, so
          // ResetCache and the return are skipped.
          transaction.Rollback();
          throw;
        }
      ResetCache();
      // Returns true only when the helper scheduled at least one position.
      return helper.TerminiertePositionen.Count > 0;
    }

    public override bool TerminierungLöschen(IProgressDialog ProgressLevel)
    {
      GrobterminierungPosition.TerminierungLöschen(Fertigungsauftrag, DBConnection);
      ResetCache();
      return true;
    }

    protected override void LoadCache()
    {
      agTerminierungen = new Dictionary<int, AgTerminierung>();
      // Keyed by FapAgID; if two positions share one, the one read later replaces the earlier.
      foreach (var position in GrobterminierungPosition.LadePositionen(Fertigungsauftrag.ID))
        agTerminierungen[position.FapAgID] = new AgTerminierung(this, position.FapAgID, position.TechPosID) { AgStart = position.DateStart, AgEnde = position.DateEnde };
    }
  }
}
