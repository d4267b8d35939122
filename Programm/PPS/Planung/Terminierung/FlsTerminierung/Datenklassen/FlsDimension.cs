/*
 * Keeps the elements of one planning-board dimension in a dictionary keyed by TKey and creates
 * missing ones through a supplied factory. A board that is not the history board requires a
 * history dimension. For such a board, Init creates one element per valid history element and
 * passes that history element so each new element links to it. Elemente exposes only valid
 * elements, while the dictionary also keeps invalid ones so their keys stay reserved and can be
 * validated again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen {
	public class FlsDimension<TDimensionElement, TKey, TWrappedElement> : IFlsDimension<TDimensionElement, TKey, TWrappedElement>
	where TDimensionElement : FlsDimensionElement<TKey, TWrappedElement>
	where TWrappedElement : class {
		/// <summary>
		/// Factory taking the key, the wrapped object (may be null) and the history element (may be
		/// null), returning the new element.
		/// </summary>
		private readonly Func<TKey, TWrappedElement, TDimensionElement, TDimensionElement> elementCreator;

		#region Propertys
		public FlsPlantafel Parent { get; }
		public PlantafelDimension PlantafelDimension { get; }
		public IFlsDimension<TDimensionElement, TKey, TWrappedElement> Historie { get; }
		public IEnumerable<TDimensionElement> Elemente => dimensionElemente.Values.Where(w => w.IsValid);

		private readonly Dictionary<TKey, TDimensionElement> dimensionElemente = [];
		#endregion Propertys

		public void Init() {
			// Call only once: Dictionary.Add throws on a key already present. The wrapped object
			// is passed only if already loaded, so Init does not force loading.
			if (!Parent.IsHistorie)
				foreach (var e in Historie.Elemente) dimensionElemente.Add(e.Key, elementCreator(e.Key, e.WrappedElementLoaded ? e.WrappedElement : null, e));
		}

		/// <summary>
		/// Lookup-or-create. With NurValidNotCreate false, a missing key is created with no history
		/// element given. With true, nothing is created and an existing but invalid element is
		/// returned as null.
		/// </summary>
		public TDimensionElement GetDimensionElement(TKey Key, TWrappedElement WrappedElement = null, bool NurValidNotCreate = false) {
			if (!dimensionElemente.TryGetValue(Key, out var e)) {
				if (!NurValidNotCreate) dimensionElemente.Add(Key, e = elementCreator(Key, WrappedElement, null));
			} else {
				// Clearing makes the next read reload the object. Assigning a non-null wrapped
				// object to an invalid element triggers SetVonWrappedElement.
				if (!e.IsValid) e.WrappedElement = null;
				if (WrappedElement != null) e.WrappedElement = WrappedElement;
			}
			return (e != null && (!NurValidNotCreate || e.IsValid)) ? e : null;
		}

		public FlsDimension(FlsPlantafel Parent, IFlsDimension<TDimensionElement, TKey, TWrappedElement> Historie, PlantafelDimension PlantafelDimension,
			Func<TKey, TWrappedElement, TDimensionElement, TDimensionElement> ElementCreator) {
			this.Parent = Parent ?? throw new ArgumentNullException(nameof(Parent));
			elementCreator = ElementCreator ?? throw new ArgumentNullException(nameof(ElementCreator));
			this.PlantafelDimension = PlantafelDimension;
			// On the history board itself Historie stays null.
			if (!this.Parent.IsHistorie) this.Historie = Historie ?? throw new ArgumentNullException(nameof(Historie));
		}

		#region Überschriebene Methoden
		public override string ToString() => Parent + " | FlsDimension - PlantafelDimension: " + PlantafelDimension;
		#endregion Überschriebene Methoden
	}
}
