/*
 * Base for planning-board dimension elements: each has a key, a validity flag, a lazily loaded
 * wrapped object, and a lazily resolved work area and settings. On a board that is not the history
 * board, each element is paired with the element of the same key in the history dimension. The
 * constructor registers this pair in the history element's HistorieToPlanung map and copies data
 * from whichever side is already valid. SetVonVorlage and SetValid keep the two sides in step, and
 * GetDimensionElement maps a history element back to the planning element of the context's board.
 */
using System;
using System.Collections.Generic;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen {
	public abstract class FlsDimensionElement<TKey, TWrappedElement> : IDimensionElement, IFokusElement where TWrappedElement : class {
		#region Properties

		#region Überschriebene Properties
		public override string ToString() {
			return Parent + " | FlsDimensionElement - Key: " + Key;
		}
		#endregion Überschriebene Properties

		public IFlsDimension<FlsDimensionElement<TKey, TWrappedElement>, TKey, TWrappedElement> Parent { get; }
		public TKey Key { get; }
		public bool IsValid { get; set; }
		public FlsDimensionElement<TKey, TWrappedElement> Historie { get; }
		/// <summary>
		/// Maps each planning board to its element that refers to this history element; each
		/// planning element's constructor adds its entry.
		/// </summary>
		public Dictionary<FlsPlantafel, FlsDimensionElement<TKey, TWrappedElement>> HistorieToPlanung { get; } = [];
		public abstract int? WerkbereichID { get; }

		private TWrappedElement _wrappedElement;
		public TWrappedElement WrappedElement {
			get {
				// Load order: first the history element's wrapped object, else
				// CreateWrappedElement, which returns null in this base class. An exception leaves
				// the value null, so every read retries while it stays null.
				if (_wrappedElement == null) {
					try {
						WrappedElement = Historie?.WrappedElement ?? CreateWrappedElement();
					} catch {
						WrappedElement = null;
					}
				}
				return _wrappedElement;
			}
			set {
				_wrappedElement = value;
				// Only an invalid element takes its data from a newly assigned wrapped object; a
				// valid element keeps its cached values.
				if (!IsValid && _wrappedElement != null) SetVonWrappedElement();
			}
		}

		/// <summary>
		/// True if this element, or recursively its history element, already holds a wrapped
		/// object.
		/// </summary>
		public bool WrappedElementLoaded => _wrappedElement != null || Historie?.WrappedElementLoaded == true;

		private PPS.Organisationseinheiten.Werkbereich _werkbereich;
		public PPS.Organisationseinheiten.Werkbereich Werkbereich {
			get {
				// Resolves again when the cached work area's ID differs from WerkbereichID, for
				// example cached 3 and current 5. An unknown ID caches and returns null, and a
				// null WerkbereichID always yields null.
				if (WerkbereichID != null && (_werkbereich?.ID != WerkbereichID)) {
					return _werkbereich = Parent.Parent.Parent.Werkbereiche.TryGetValue((int)WerkbereichID, out var t) ? t : null;
				}
				return WerkbereichID != null ? _werkbereich : null;
			}
		}

		private PlantafelElementEinstellungen _einstellungen;
		public PlantafelElementEinstellungen Einstellungen {
			// Created on first read for this dimension and key text; the callback marks the owning
			// board modified when settings change.
			get => _einstellungen ??= new PlantafelElementEinstellungen(Parent.PlantafelDimension, Key.ToString(), () => Parent.Parent.SetModifiedRekursiv());
			set => _einstellungen = value;
		}
		public bool EinstellungenLoaded => _einstellungen != null;
		bool IDimensionElement.EinstellungenGeladen => EinstellungenLoaded;
		#endregion Properties

		#region abstrakte Methoden
		public abstract string GetBezeichnung(PlantafelKontext Kontext, bool Lang);
		public abstract object GetBeschreibung(PlantafelKontext Kontext, PlantafelDimensionEinstellungen.IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter);
		#endregion abstrakte Methoden

		public FlsDimensionElement(IFlsDimension<FlsDimensionElement<TKey, TWrappedElement>, TKey, TWrappedElement> Parent, TKey Key, FlsDimensionElement<TKey, TWrappedElement> Historie) {
			this.Parent = Parent ?? throw new ArgumentNullException(nameof(Parent));
			this.Key = Key;
			if (!this.Parent.Parent.IsHistorie) {
				// Without a given history element, one with the same key is fetched or created in
				// the history dimension. Add throws if this board is already registered there, so
				// each board gets at most one element per history element.
				this.Historie = Historie ?? this.Parent.Historie.GetDimensionElement(Key, NurValidNotCreate: false);
				this.Historie.HistorieToPlanung.Add(this.Parent.Parent, this);

				//Minimaler Abgleich wenn sich in der Historie bereits wirksame Änderungen befinden, dann auf die valide parent übernehmen
				if (this.Historie.IsValid && !IsValid) SetVonVorlage(this.Historie);

				//Analog umgekehrt
				if (IsValid && !this.Historie.IsValid) this.Historie.SetVonVorlage(this);
			}
		}

		public void SetValid() {
			IsValid = true;
			// Pushes this element's data into an invalid history element. The recursion stops
			// there because SetVonVorlage on the history element calls SetValid, and that element
			// has no Historie.
			if (Historie?.IsValid == false) Historie.SetVonVorlage(this);
		}

		/// <summary>Setzt dieses Element anhand der angegebenen Vorlage</summary>
		public virtual void SetVonVorlage(FlsDimensionElement<TKey, TWrappedElement> Vorlage) {
			// Invalid templates are rejected so that only valid data spreads; subclasses copy
			// their own fields after this call.
			if (Vorlage == null) throw new ArgumentNullException(nameof(Vorlage));
			if (!Vorlage.IsValid) throw new InvalidOperationException("Vorlage '" + Vorlage + "' ist nicht valid. This: " + ToString());
			if (Vorlage.WrappedElementLoaded) WrappedElement = Vorlage.WrappedElement;
		}

		/// <summary>Schreibt benötigte Informationen von dem gegebenen Wrapped-Element in die Datenklasse</summary>
		protected virtual void SetVonWrappedElement() { }

		/// <summary>Erstellt bei Bedarf ein entsprechendes datenklassen</summary>
		protected virtual TWrappedElement CreateWrappedElement() => null;

		/// <summary>Gibt das Element zurück, das das aktuelle Element ansteuert falls dieses mit der gegebenen Dimension übereinstimmt, ansonsten null.</summary>
		public virtual IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext) =>
			PlantafelDimension == Parent.PlantafelDimension ? (!Parent.Parent.IsHistorie ? this : HistorieToPlanung[(Kontext as IFlsKontext).FlsPlantafel]) : (IDimensionElement)null;

		/// <summary>Gibt alle Elemente, die das aktuelle Element ansteuert, zurück.</summary>
		public virtual List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext) => new() { GetDimensionElement(Parent.PlantafelDimension, Kontext) };

		#region Implementierung von IDimensionControlElement
		public virtual IDimensionElement ParentZeile { get; }
		public int SortIndex { get; set; }
		public int ZeilenSortIndex { get; set; }
		public int LevelSortIndex { get; set; }
		public virtual DateTime? StartZeitRekursiv { get; }
		public virtual DateTime? EndeZeitRekursiv { get; }
		IFokusElement IFokusElement.ParentOther => null;
		/// <summary>
		/// Invalid elements count as deleted for focus handling.
		/// </summary>
		bool IFokusElement.Deleted => !IsValid;
		public bool DimensionElementIsAusgefiltert { get; set; }
		bool IDimensionElement.ZeileIsAusgefiltert { get; set; }
		/// <summary>
		/// Filtered only while a row work-area filter is set and differs from this element's work
		/// area. For example, filter 5 hides elements with work area 3 or with none.
		/// </summary>
		public virtual bool ZeileIsAusgefiltertPrev(PlantafelKontext Kontext) => (Kontext as IFlsKontext).FlsEinstellungen.ZeilenWerkbereichID != null && (Kontext as IFlsKontext).FlsEinstellungen.ZeilenWerkbereichID != WerkbereichID;
		public virtual List<MetaObjekt> GetMetaObjekte(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext) => [];
		#endregion Implementierung von IDimensionControlElement
	}
}
