/*
 * Holds one immutable message about the planning board: its priority, an integer type, a
 * description, the dimension element it belongs to, one focus element and a set of affected data
 * elements. A flag, FokusEnde, is also stored.
 */
using System.Collections.Generic;
using System.Linq;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;
using Tools;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
    public class Meldung {

        #region Constructors

        /// <summary>
        /// Builds a message about a single data element. That element becomes the focus element and
        /// is also the only member of the affected set.
        /// </summary>
        public Meldung(MeldungPriorität Priorität, int Typ, IDimensionElement DimensionElement, IDatenElement BetroffenesDatenElement, string Beschreibung, bool FokusEnde = false) :
            this(Priorität, Typ, DimensionElement, BetroffenesDatenElement, new[] { BetroffenesDatenElement }, Beschreibung, FokusEnde) {
        }

        public Meldung(MeldungPriorität Priorität, int Typ, IDimensionElement DimensionElement, IFokusElement BetroffenesFokusElement, IEnumerable<IDatenElement> BetroffeneDatenElemente, string Beschreibung, bool FokusEnde = false) {
            this.Typ = Typ;
            this.Priorität = Priorität;
            this.Beschreibung = Beschreibung;
            this.DimensionElement = DimensionElement;
            this.BetroffenesFokusElement = BetroffenesFokusElement;
            // Copies the sequence into a HashSet. An element passed more than once appears only
            // once in BetroffeneDatenElemente.
            this.BetroffeneDatenElemente = BetroffeneDatenElemente.ToHashSet();
            this.FokusEnde = FokusEnde;
        }
        #endregion

        public MeldungPriorität Priorität { get; }
        public int Typ { get; }
        public string Beschreibung { get; }
        public IDimensionElement DimensionElement { get; }
        public IFokusElement BetroffenesFokusElement { get; }
        public HashSet<IDatenElement> BetroffeneDatenElemente { get; }
        public bool FokusEnde { get; }
    }
}
