/*
 * Pairs user types with license types that can serve them, and picks the requested license types
 * that fit the current user. Prepare builds the static pairing list on first use, and each
 * constructor adds itself only when licenses of its type exist, so the list holds only licensed
 * pairings. FindIt keeps the requested types whose pairing matches the current user's type,
 * without duplicates.
 */
using System;
using System.Collections.Generic;
using WindowsControlLibrary.Benutzerverwaltung;

namespace CallaTia
{
  public class LizenzKoppler
  {
    private readonly LizenzTyp lizenzTyp;
    private readonly Benutzertyp benutzerTyp;
    private static List<LizenzKoppler> lBenutzerTypLizenzTyp = null;
    private static void Prepare()
    {
      if (lBenutzerTypLizenzTyp == null)
      {
        lBenutzerTypLizenzTyp = new List<LizenzKoppler>();
        new LizenzKoppler(Benutzertyp.Terminal_PPS, LizenzTyp.TerminalLiteBasic); //PPS-Econ-Terminal or WAWI-PPS-Terminal
        new LizenzKoppler(Benutzertyp.Terminal_PPS, LizenzTyp.PPS_Terminal);
        new LizenzKoppler(Benutzertyp.Terminal_WaWi, LizenzTyp.TerminalLiteBasic); //PPS-Econ-Terminal or WAWI-PPS-Terminal
        new LizenzKoppler(Benutzertyp.Terminal_WaWi, LizenzTyp.WAWI_PPS);
        new LizenzKoppler(Benutzertyp.Kasse_POS, LizenzTyp.KasseLiteBasic);
        new LizenzKoppler(Benutzertyp.Kasse_POS, LizenzTyp.WAWI_PPS);
      }
    }
    public LizenzKoppler(Benutzertyp Bt, LizenzTyp Lt)
    {
      // When no licenses of this type exist, the object is still built but never added, and its
      // fields stay at their defaults.
      if (Lizenzen.GetLicenseCount(Lt) > 0)
      {
        lizenzTyp = Lt;
        benutzerTyp = Bt;
        lBenutzerTypLizenzTyp.Add(this);
      }
    }
    public static List<LizenzTyp> FindIt(LizenzTyp[] LizenzTypen)
    {
      Prepare();
      List<LizenzTyp> lReturn = new List<LizenzTyp>();
      List<LizenzTyp> lTypen = new List<LizenzTyp>();
      lTypen.AddRange(LizenzTypen);
      Benutzertyp benutzerTyp = User.Current.Benutzertyp;
      foreach (LizenzKoppler lk in lBenutzerTypLizenzTyp)
      {
        if (!lReturn.Contains(lk.lizenzTyp) && lk.benutzerTyp == benutzerTyp && lTypen.Contains(lk.lizenzTyp))
        {
          lReturn.Add(lk.lizenzTyp);
        }
      }
      // If nothing matches, the first requested type is returned, so the result is never empty.
      // For example, a Kasse_POS user asking for [PPS_Terminal] gets [PPS_Terminal]. An empty
      // input array fails here on index 0.
      if (lReturn.Count == 0)
      {
        lReturn.Add(LizenzTypen[0]);
      }
      return lReturn;
    }
  }
}
