using Newtonsoft.Json;
using System;

namespace Shopware_6.Data.Singular
{
  /// <summary>
  /// Class Shoppware Prozente Hilfsklasse, weil´s wieder so schön Abstrackt ist.
  /// </summary>
  public class ShopwareProzente_Hilfsklasse
  {
    /// <summary>
    /// Preis in Brutto.
    /// </summary>
    [JsonProperty("gross")]
    public decimal Brutto; // in Brutto...

    /// <summary>
    /// Preis in Netto.
    /// </summary>
    [JsonProperty("net")]
    public decimal Netto; // In Netto...

    /// <summary>
    /// Setze Brutto & Netto mit Steuern...
    /// </summary>
    /// <param name="Brutto">Preis in Brutto</param>
    /// <param name="Tax">Steuern</param>
    /// <param name="Decimals">Kommerstellen.</param>
    public void SetBrutto_Netto(decimal Brutto, decimal Tax = 1.19M, int Decimals = 2)
    {
      // Gross is stored exactly as given. Only the net value is derived and rounded.
      this.Brutto = Brutto;
      // Tax is a factor, not a percent, for example 1.19. Brutto 119 gives 119 / 1.19 = 100.00,
      // and Brutto 10 gives 8.403… rounded to 8.40. A Tax of 0 throws DivideByZeroException.
      this.Netto = Math.Round(Brutto / Tax, Decimals);
    }

    /// <summary>
    /// Setze Netto & Brutto incl. Steuern...
    /// </summary>
    /// <param name="Netto">Preis in Netto</param>
    /// <param name="Tax">Steuern</param>
    /// <param name="Decimals">Kommerstellen.</param>
    public void SetNetto_Brutto(decimal Netto, decimal Tax = 1.19M, int Decimals = 2)
    {
      // Net is stored exactly as given. Only the gross value is derived and rounded.
      this.Netto = Netto;
      // Example: Netto 100 with 1.19 gives 119.00, and Netto 8.40 gives 9.996, rounded to 10.00.
      // Because both steps round, going gross to net and back need not return the starting value.
      this.Brutto = Math.Round(Netto * Tax, Decimals);
    }
  }
}
