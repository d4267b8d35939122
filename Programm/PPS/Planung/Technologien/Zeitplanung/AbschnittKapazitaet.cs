using System;
using System.Collections.Generic;
using System.Linq;

using Daten;

using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Base;
using System.Windows.Forms;
using PPS.Planung.Terminierung.FlsTerminierung;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Technologien.Zeitplanung
{
  /// <summary>
  /// Klasse für die Kapazität eines Abschnittes eines Fertigungsplanes (über mehrere Fertigungspläne verteilt)
  /// </summary>
  public class AbschnittKapazität : Mgmt.EinsatzPlanung.Kapazität
  {
    /// <summary>
    /// Länge des einzelnen Abschnittes in Tagen
    /// </summary>
    public const int AbschnittLängeInTagen = 5;

    #region Attribute

    /// <summary>
    /// Fehlzeiten dieser Kapazität
    /// </summary>
    public List<Fehlzeit> Fehlzeiten { get; set; } = new List<Fehlzeit>();

    #endregion

    #region Konstruktoren

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="StartDatum">Start-Datum der Zeitspanne</param>
    public AbschnittKapazität(DateTime StartDatum) : base(StartDatum, StartDatum.AddDays(AbschnittLängeInTagen - 1)) { }

    #endregion
  }

  /// <summary>
  /// Ein anderer Zeitraum als der Normale für einen Abschnitt (Feiertage, Arbeitszeiten, ...)
  /// </summary>
  public partial class Fehlzeit: Mgmt.EinsatzPlanung.Zeitspanne
  {
    #region Attribute
    /// <summary>
    /// Zuordnungen die dieser Fehlzeit überlappen.
    /// </summary>
    public List<FlsZuordnung> Reservierungen { get; } = new List<FlsZuordnung>();
    #endregion
    #region Konstruktor
    /// <summary>
    /// Instanziert einen neuen zeitraum der nicht verfügbar ist
    /// </summary>
    /// <param name="Von"></param>
    /// <param name="Bis"></param>
    /// <param name="Bezeichnung"></param>
    /// <param name="Reservierung"></param>
    /// <param name="Belegungsgrad"></param>
    public Fehlzeit(DateTime Von, DateTime Bis, string Bezeichnung = null, FlsZuordnung Reservierung = null, decimal Belegungsgrad = 1M  ) : base(Von, Bis, Bezeichnung)
    {
      // A degree of 1 means fully occupied; when periods are merged the degrees are meant to add
      // up, as the property comment requires.
      this.Belegungsgrad = Belegungsgrad;
      if (Reservierung != null)
        Reservierungen.Add(Reservierung);
    }
    #endregion

    /// <summary>
    /// Wie stark ist diese Kapazität belegt.<br></br>
    /// Dieser Wert muss beim Mergen addiert werden um die richtige Kapazität anzuzeigen.
    /// </summary>
    public decimal Belegungsgrad { get; set; }

    /// <summary>
    /// Ob die Fehlzeit Reservierungen beinhaltet
    /// </summary>
    public bool ContainsReservierungen => Reservierungen.Count > 0;

    /// <summary>
    /// Fügt angegrenzende Fehlzeiten zusammen. Außer es besteht eine gültige Kollision dazwischen.
    /// </summary>
    /// <param name="Zeitspannen"></param>
    /// <param name="Meldungen"></param>
    /// <returns></returns>
    public static List<Fehlzeit> Merge(IEnumerable<Fehlzeit> Zeitspannen, List<Meldung> Meldungen = null)
    {
      // Sorting by start is what lets one pass compare only neighbours; the input order is not
      // kept and the same instances are changed in place.
      var sorted = Zeitspannen.OrderBy(o => o.Von).ToList();

      for (int i = 1; i < sorted.Count; i++)
      {
        var vorne = sorted[i - 1];
        var hinten = sorted[i];

        //Die beiden Fehlzeiten liegen mindestens aneinander
        if (vorne.Bis >= hinten.Von)
        {
          // Only a true overlap can be a double booking; periods that merely touch (Bis == Von)
          // are joined but never reported.
          bool use = vorne.Bis > hinten.Von;
          // The front period absorbs the back one, for example 8–12 and 10–11 become 8–12, so the
          // end may not simply be taken from the back period.
          vorne.Bis = vorne.Bis.Max(hinten.Bis);
          vorne.Belegungsgrad += hinten.Belegungsgrad;
          sorted.RemoveAt(i);
          // Step back so the widened front period is compared with the next one, which allows
          // chains of three or more periods to merge into one.
          i--;

          try
          {
            // Reporting needs reservations on both sides and a message list; with Meldungen null
            // the periods are still merged.
            if (use && hinten.ContainsReservierungen && vorne.ContainsReservierungen && Meldungen != null)
            {
              FlsZuordnung meldungFokus = null;
              // Open assignments are skipped, so only fixed bookings count as double bookings.
              foreach (var restReservierung in hinten.Reservierungen.Where(w => !w.IsOffen))
              {
                foreach (var overlap in vorne.Reservierungen.Where(w => !w.IsOffen))
                {
                  // Strict half-open overlap test on the gross times of the parents: bookings that
                  // end exactly where another starts do not collide.
                  if (restReservierung.Parent.BruttoStart < overlap.Parent.BruttoEnde && overlap.Parent.BruttoStart < restReservierung.Parent.BruttoEnde)
                  {
                    //Es gibt einen Überlappung die Fehlzeiten reservieren gemeinsame Zeit auf einer Ressource
                    meldungFokus = restReservierung;
                    break;
                  }
                }

                if (meldungFokus != null)
                  break;
              }

              // At most one collision message per focus assignment, so repeated merges do not
              // duplicate it.
              if (meldungFokus != null && Meldungen.Where(w => w.Typ == (int)MeldungTyp.Kollisionen && w.BetroffenesFokusElement == meldungFokus).Count() == 0)
                Meldungen.Add(new Meldung(MeldungPriorität.Kritisch, (int)MeldungTyp.Kollisionen, meldungFokus.RessourceReserviert, meldungFokus, Sprachtools.Translate("Mehrfachbelegung von {0}", meldungFokus.RessourceReserviert.WrappedElement?.GetBezeichnung(true) ?? string.Empty), false));
            }
          }
          catch (Exception ex)
          {
            // A failure during collision detection is reported but does not stop the merge.
            VerweisManager.SendException(ex, "Fehler beim Ermitteln von Mehrfachbelegungen. " + hinten.Von + "/" + hinten.Bis + "/" + hinten.Bezeichnung);
          }
          
          // Moved outside the try so the reservations are carried over even if detection failed,
          // which keeps later comparisons complete.
          vorne.Reservierungen.AddRange(hinten.Reservierungen);
        }
      }
      return sorted;
    }

    /// <summary>
    /// Kopiert die Fehlzeiten in neue Instanzen ohne Reservierungen
    /// </summary>
    /// <param name="Zeitspannen"></param>
    /// <returns></returns>
    public static IEnumerable<Fehlzeit> Copy(IEnumerable<Fehlzeit> Zeitspannen)
    {
      // Copies carry no reservations, so merging the copies reports no double bookings and leaves
      // the originals untouched.
      return Zeitspannen.Select(s => new Fehlzeit(s));
    }
  }
}
