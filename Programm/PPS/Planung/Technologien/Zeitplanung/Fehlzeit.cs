namespace PPS.Planung.Technologien.Zeitplanung
{
  public partial class Fehlzeit
  {
    /// <summary>
    /// Kopie einer Fehlzeit (Zeitraum, Bezeichnung, Belegungsgrad) ohne ihre Reservierungen.
    /// </summary>
    public Fehlzeit(Fehlzeit Vorlage) : this(Vorlage.Von, Vorlage.Bis, Vorlage.Bezeichnung, null, Vorlage.Belegungsgrad)
    {
    }
  }
}
