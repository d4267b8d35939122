/*
 * Maps input-source values to fixed four-character codes, returning "----" for None and for any
 * value that matches no listed source.
 */
namespace Daten.Basis.RALVENOR
  {
  public static class EQ
    {
    const string
      aux6 = "AUX6",
      aux7 = "AUX7",
      aux8 = "AUX8",
      brco = "BRCO",
      fngp = "FNGP",
      keyb = "KEYB",
      loca = "LOCA",
      lore = "LORE",
      remo = "REMO",
      trpo = "TRPO",
      none = "----";

    /// <summary>
    /// Liefert die 4-stellige Kurzform der Eingabequelle
    /// </summary>
    /// <param name="eq"></param>
    /// <returns></returns>
    public static string Short4(Eingabequelle eq)
      {
      // Goes through the byte overload, so both entry points share one mapping.
      return Short4((byte)eq);
      }
    /// <summary>
    /// Liefert die 4-stellige Kurzform der Eingabequelle
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string Short4(byte id)
      {
      // A byte that matches no Eingabequelle member reaches the discard arm and returns "----",
      // the same as None.
      return (Eingabequelle)id switch
        {
        Eingabequelle.None => none,
        Eingabequelle.Remote => remo,
        Eingabequelle.Barcode => brco,
        Eingabequelle.Fingerprint => fngp,
        Eingabequelle.Transponder => trpo,
        Eingabequelle.Tastatur => keyb,
        Eingabequelle.Aux_6 => aux6,
        Eingabequelle.Aux_7 => aux7,
        Eingabequelle.Aux_8 => aux8,
        Eingabequelle.Lokal => loca,
        Eingabequelle.LoRe => lore,
        _ => none,
        };
      }
    }
  }
