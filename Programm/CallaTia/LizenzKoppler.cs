/*
 * Pairs user types with license types and, for the current user, narrows a requested set of
 * license types down to those that user's type may use. FindIt first calls Prepare, which builds
 * the static table on its first call only. Each constructor call in Prepare registers the pair,
 * but only when at least one license of that type exists. FindIt then keeps requested types paired
 * with the current user's type, skipping duplicates. When none match, it falls back to the first
 * requested type.
 */
using CallaTia;
using CallaTia.Basis;
using WindowsControlLibrary.Benutzerverwaltung;
using System;
using System.Collections.Generic;

namespace CallaTia
{
    /// <summary>
    /// Zuordnung von <see cref="CallaTia.Basis.LizenzTyp" /> und <see cref="Benutzertyp" />.<br />
    /// Dadurch wird sicher gestellt, dass <see cref="MainLizenz" /> dem Anwender die richtige Lizenz zuordnen kann.
    /// </summary>
    public class LizenzKoppler
    {
        #region Member

        private readonly LizenzTyp lizenzTyp;
        private readonly Benutzertyp benutzerTyp;
        private static List<LizenzKoppler> lBenutzerTypLizenzTyp;

        #endregion

        /// <summary>
        /// Needs the static list to exist, which Prepare creates before its own calls. Pairs whose
        /// license count is zero are never registered.
        /// </summary>
        public LizenzKoppler(Benutzertyp Bt, LizenzTyp Lt)
        {
            if (Lizenzen.GetLicenseCount(Lt) > 0)
            {
                lizenzTyp = Lt;
                benutzerTyp = Bt;
                lBenutzerTypLizenzTyp.Add(this);
            }
        }

        /// <summary>
        /// The result follows table order, not request order. A Kasse_POS user holding both
        /// licenses who asks for {Finanzbuchhaltung_WWI, POS_Kasse} gets [POS_Kasse,
        /// Finanzbuchhaltung_WWI].
        /// </summary>
        public static List<LizenzTyp> FindIt(LizenzTyp[] LizenzTypen)
        {
            Prepare();
            List<LizenzTyp> li = new List<LizenzTyp>();
            List<LizenzTyp> RequestedTypes = new List<LizenzTyp>();
            RequestedTypes.AddRange(LizenzTypen);
            WindowsControlLibrary.Benutzerverwaltung.Benutzertyp Current = WindowsControlLibrary.Benutzerverwaltung.User.Current.Benutzertyp;
            foreach (LizenzKoppler Lk in lBenutzerTypLizenzTyp)
            {
                if (!li.Contains(Lk.lizenzTyp) && Lk.benutzerTyp == Current && RequestedTypes.Contains(Lk.lizenzTyp))
                    li.Add(Lk.lizenzTyp);
            }
            // The array must hold at least one element, since its first entry is the fallback.
            if (li.Count == 0)
                li.Add(LizenzTypen[0]);
            return li;
        }


        #region Private Methoden

        /// <summary>
        /// License counts are read only on the first call; later calls find the list already built
        /// and change nothing.
        /// </summary>
        private static void Prepare()
        {
            if (lBenutzerTypLizenzTyp == null)
            {
                lBenutzerTypLizenzTyp = new List<LizenzKoppler>();
                new LizenzKoppler(Benutzertyp.Terminal_PPS, LizenzTyp.POS_Erweitert);    //Lizenz 67634152
                new LizenzKoppler(Benutzertyp.Terminal_PPS, LizenzTyp.POS);              //Lizenz 50856136
                new LizenzKoppler(Benutzertyp.Terminal_WaWi, LizenzTyp.POS_Erweitert);   //Lizenz 67634152
                new LizenzKoppler(Benutzertyp.Terminal_WaWi, LizenzTyp.Finanzbuchhaltung_WWI);  //Lizenz 17301515
                new LizenzKoppler(Benutzertyp.Kasse_POS, LizenzTyp.POS_Kasse);     //Lizenz 67634162
                new LizenzKoppler(Benutzertyp.Kasse_POS, LizenzTyp.Finanzbuchhaltung_WWI);  //Lizenz 17301515
                new LizenzKoppler(Benutzertyp.Mitarbeiter, LizenzTyp.Finanzbuchhaltung); //Lizenz 16807236
                new LizenzKoppler(Benutzertyp.Mitarbeiter, LizenzTyp.POS_Lite);                 //Lizenz 17003824
            }
        }
        #endregion
    }
}
