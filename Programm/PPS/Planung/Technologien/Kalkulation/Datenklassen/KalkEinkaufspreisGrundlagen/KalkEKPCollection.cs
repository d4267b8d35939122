/*
 * A list of KalkEKP records with lookups by the ID of their linked assembly, material or
 * external-service basis. Each lookup returns the first matching entry or null. Searching with 0
 * matches entries that have no such link, because a missing link loads as 0.
 */
using System.Collections.Generic;
using System.Linq;

using DatabaseLibrary;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen
{
    public class KalkEKPCollection : List<KalkEKP>
    {
        public KalkEKPCollection() { }
        public KalkEKPCollection(IList<KalkEKP> kalkEkps) : base(kalkEkps) { }

        public KalkEKP FindEKByKalkBGGrundlagenID(int kalkBGGrundlagenID)
        {
            return this.FirstOrDefault(kEkp => kEkp.KalkBGGundlagenID == kalkBGGrundlagenID);
        }

        public KalkEKP FindEKByKalkMatGrundlagenID(int kalkMatGrundlagenID)
        {
            return this.FirstOrDefault(kEkp => kEkp.KalkMatGrundlagenID == kalkMatGrundlagenID);
        }

        public KalkEKP FindEKByKalkFLGrundlagenID(int kalkFLGrundlagenID)
        {
            return this.FirstOrDefault(kEkp => kEkp.KalkFLGrundlagenID == kalkFLGrundlagenID);
        }
    }
}
