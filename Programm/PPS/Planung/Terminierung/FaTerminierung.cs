using System;
using System.Collections.Generic;
using Mgmt = Daten.Mgmt;
using PPS.Fertigungsaufträge;
using WindowsControlLibrary.Globalization;
using PPS.Planung.Terminierung;
using DatabaseLibrary;
using Daten;
using System.Linq;

namespace PPS.Planung.Terminierung
{
  /// <summary>
  /// Abstrakte Klasse für die Terninierung von Fertigungsaufträgen
  /// </summary>
  public abstract class FaTerminierung
  {
    #region Member

    /// <summary>
    /// Fertigungsauftrag
    /// </summary>
    protected Fertigungsauftrag Fertigungsauftrag { get; }

    /// <summary>
    /// DBConnection
    /// </summary>
    protected DbConnection DBConnection { get; }

    /// <summary>
    /// Art der Terminierung
    /// </summary>
    public Terminierungsart Art { get; }

    /// <summary>
    /// Dictionary der Arbeitsgänge
    /// </summary>
    protected Dictionary<int, AgTerminierung> agTerminierungen;

    /// <summary>
    /// Gibt die Arbeitsgangterminierungen dieses Plans aus
    /// </summary>
    public Dictionary<int, AgTerminierung> AgTerminierungen
    {
      // Loaded lazily on first access; after ResetCache the next access loads the cache again.
      get
      {
        if (agTerminierungen == null)
          LoadCache();
        return agTerminierungen;
      }
    }

    /// <summary>
    /// Ermittelt das Minimum der AgTerminierungen (Null falls noch ohne Belegung)
    /// </summary>
    public virtual DateTime? FaStart => AgTerminierungen.Values.Min(m => m.AgStart);

    /// <summary>
    /// Ermittelt das Maximum der AgTerminierungen (Null falls noch ohne Belegung)
    /// </summary>
    public virtual DateTime? FaEnde => AgTerminierungen.Values.Max(m => m.AgEnde);
    #endregion

    #region Konstruktoren

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="Art"></param>
    /// <param name="Fertigungsauftrag"></param>
    public FaTerminierung(Terminierungsart Art, Fertigungsauftrag Fertigungsauftrag)
    {
      this.Art = Art;
      this.Fertigungsauftrag = Fertigungsauftrag;
      // The connection current at construction is kept, so later changes of the current connection
      // do not affect this instance.
      DBConnection = DbConnection.Current;
    }
    #endregion

    /// <summary>
    /// Löcht die Terminierung
    /// </summary>
    /// <param name="ProgressLevel">zum Fortschritt melden bzw Cancel abfragen</param>
    /// <returns>erfolgreich</returns>
    public abstract bool TerminierungLöschen(IProgressDialog ProgressLevel);

    public virtual void TerminierungLöschenFinished(IProgressDialog ProgressLevel)
    {

    }

    public virtual void ResetCache()
    {
      // Clearing only drops the cache; it is rebuilt on the next read of AgTerminierungen.
      agTerminierungen = null;
    }

    /// <summary>
    /// Terminieren der einzelnen Arbeitsgänge eines Fertigungsplanes
    /// </summary>
    /// <param name="ProgressLevel">Level wo Fortschritt und Cancelled gemeldet werden können</param>
    /// <param name="Manuell">Manuell</param>
    public abstract bool Terminieren(Daten.IProgressDialog ProgressLevel, bool Manuell);

    /// <summary>
    /// Füllt das Cachedictionary
    /// </summary>
    protected abstract void LoadCache();
  }
}
