/*
 * Collects the data elements of one dimension row that share the same level-dimension element.
 * Each element is wrapped as a DatenObjekt, ready for lane assignment in
 * ZeilenDimensionObjekt.InitView.
 */
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
    public class LevelDimensionObjekt {
        public LevelDimensionObjekt(ZeilenDimensionObjekt Parent, IDimensionElement ? LevelElement, IEnumerable<IDatenElement> DatenElemente) {
            this.Parent = Parent;
            this.LevelElement = LevelElement;
            // Sorting by start time is what the first-fit lane packing in InitView relies on.
            // ToList creates the objects once, so the same instances are sized, drawn and
            // hit-tested.
            DatenObjekte = DatenElemente.Select(s => new DatenObjekt(Parent.ZeilenObjekte.Kontext, s)).OrderBy(o => o.StartZeit).ToList();

            // Level meta objects are fetched only for a non-null level element and when the level
            // dimension differs from the row dimension; otherwise the list is empty.
            MetaObjekte = LevelElement != null && Parent.ZeilenObjekte.Kontext.ZeilenDimension != Parent.ZeilenObjekte.Kontext.LevelDimension ? LevelElement.GetMetaObjekte(Parent.ZeilenObjekte.Kontext.LevelDimension, Parent.ZeilenObjekte.Kontext) : new List<MetaObjekt>();
        }

        public ZeilenDimensionObjekt Parent { get; }
        public IDimensionElement ? LevelElement { get; }
        public List<MetaObjekt> MetaObjekte { get; }
        public IEnumerable<DatenObjekt> DatenObjekte { get; }
    }
}
