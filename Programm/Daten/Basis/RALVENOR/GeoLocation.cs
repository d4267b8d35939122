using System.Threading;

using Daten.Basis.RALVENOR;

namespace Daten.Basis.RALVENOR
  {
  /// <summary>
  /// Geo-Standort für Referenz auf Ortskoordinaten
  /// </summary>
  public class GeoLocation
    {
    #region ==================================== Eigenschaften =======================
    /// <summary>
    /// Ist der Wert nicht ergiebig kann kein GeoSpot-Eintrag zum Event erfolgen
    /// </summary>
    public enum eStatus : byte
      {
      /// <summary>
      /// Geo-Daten wurden korrekt gelesen
      /// </summary>
      Valid = 0,

      /// <summary>
      /// Standorterkennung von Nutzer blockiert
      /// </summary>
      Blocked = 1,

      /// <summary>
      /// Es konnten keine Daten gelesen werden
      /// </summary>
      Empty = 2,

      /// <summary>
      /// Zeitbegrenzung für die Standorterfassung wurde überschritten
      /// </summary>
      Timeout = 3,
      }

    public double? Latitude { get; private set; }
    public double? Longitude { get; private set; }
    public eStatus Status { get; private set; }
    #endregion ==================================== Eigenschaften =======================

    public GeoLocation(eStatus status = eStatus.Empty, double? latitude = null, double? longitude = null)
      {
      this.Status = status;
      this.Latitude = latitude;
      this.Longitude = longitude;
      }
    public override string ToString()
      {
      // Coordinates are printed only when Status is Valid (0); for any other status the text shows
      // just the status.
      return $"[Status: {Status}" + (Status == 0 ? $"; Lat.: {Latitude}; Long.:{Longitude}" : null) + "]";
      }
    }
  }
