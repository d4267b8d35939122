/*
 * Defines three status values (open, active and closed) and a rule that derives one of them from a
 * start date and a closing date.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Änderungsverfolgung
{
  public class StatusTyp : EnumWrapper
  {
    public static readonly StatusTyp offen = new StatusTyp(1, Globalization.Sprachtools.Translate("Offen"));
    public static readonly StatusTyp aktiv = new StatusTyp(2, Globalization.Sprachtools.Translate("Aktiv"));
    public static readonly StatusTyp abgeschlossen = new StatusTyp(3, Globalization.Sprachtools.Translate("Abgeschlossen"));

    private StatusTyp(int val, string name)
      : base(val, name)
    {

    }

    public static StatusTyp GetByID(int val)
    {
      return (StatusTyp)GetByID(typeof(StatusTyp), val);
    }
    public static StatusTyp[] GetValues()
    {
      return (StatusTyp[])GetValues(typeof(StatusTyp));
    }

    /// <summary>
    /// Only the calendar date of Current is compared. If either date is null, the result stays
    /// offen (ID 1). The checks run in sequence, so a later match overrides an earlier one. For
    /// example, with Start on the 1st, Abschluss on the 10th and Current on the 5th, only the
    /// middle check matches and the result is aktiv.
    /// </summary>
    public static StatusTyp GetStatus(ZephirDate Start, ZephirDate Abschluss, DateTime Current)
    {
      int status = 1;
      if (Start != null && Abschluss != null)
      {
        if (Abschluss.Datum < Current.Date)
        {
          status = StatusTyp.abgeschlossen.ID;
        }
        if (Start.Datum <= Current.Date && Current.Date <= Abschluss.Datum)
        {
          status = StatusTyp.aktiv.ID;
        }
        if (Current.Date < Start.Datum)
        {
          status = StatusTyp.offen.ID;
        }
      }
      return GetByID(status);
    }
  }
}
