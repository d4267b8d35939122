/*
 * Serves as the abstract base for plannable resources. Subclasses supply the type, history log,
 * cost object and persistence, while this class holds the keys, the status, the plant area and the
 * planning-board settings. The plant area is stored as an ID and resolved only when it is read,
 * and every assignment through its setter is recorded in the subclass's history log. Display text
 * combines the name, the type's short code and the number.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using PPS.Enumerations;
using PPS.Konstanten;
using Mgmt.EinsatzPlanung;
using PPS.Organisationseinheiten;
using PPS.Planung;
using PPS.Planung.Technologien.Logging;
using PPS.Ressourcen.Maschinen;
using PPS.Betriebsmittel;
using PPS.Ressourcen.Meldungen;
using System;
using System.Collections.Generic;

namespace PPS.Ressourcen;
#pragma warning disable

/// <summary>
/// 
/// Basisklasse für Ressourcen
/// 
/// </summary>
public abstract class Ressource : AbstractDetaildatensatz, IDatensatz, IDatabaseRow, IMeldung
{
	/// <summary>
	/// Ressourcenstatus
	/// </summary>
	protected RessourcenStatus ressourcenStatus = RessourcenStatus.Frei;

	protected Ressource()
	{
	}

	public abstract FapTyp FapTyp
	{
		get;
	}

	public abstract HistoryLogHelper History
	{
		get;
	}

	public abstract Kostenobjekt GetNeueKostenAusStamm();

	private Organisationseinheiten.Werkbereich _werkbereich;

	public int ID
	{
		get;
		protected set;
	}

	/// <summary>
	/// RessourcenHeaderID
	/// </summary>
	/// <remarks>
	/// reiner tecnischer Schlüssel, niemals anzeigen
	/// </remarks>
	public int RessourcenHeaderID
	{
		get;
		protected set;
	}

	/// <remarks>
	/// reiner tecnischer Schlüssel, niemals anzeigen
	/// </remarks>
	public int WerkbereichID
	{
		get;
		protected set;
	}

	public Werkbereich Werkbereich
	{
		get
		{
			// An invalid ID drops the cached area, so the getter returns null.
			if (!WerkbereichID.IsValidID())
			{
				_werkbereich = null;
			}
			else if (_werkbereich?.ID != WerkbereichID)
			{
				// Reloads only when the cached area belongs to another ID. If the record is
				// missing, the ID is reset to 0, so later reads take the invalid-ID branch.
				try
				{
					_werkbereich = Werkbereich.GetWerkbereich(WerkbereichID);
				}
				catch (ZephirRecordNotFoundException)
				{
					WerkbereichID = 0;
				}
			}

			return _werkbereich;
		}
		set
		{
			// A null assignment is ignored, so the area can't be cleared through this setter.
			if (value == null)
			{
				return;
			}

			// The old area must be read before the ID is overwritten. Otherwise the history entry
			// would show the new area on both sides.
			var oldBereich = Werkbereich;

			WerkbereichID = value.GetNullSafeID();
			_werkbereich = value;
			History.AddEntry(new HistoryCheckEntry(oldBereich?.Bereich.Bezeichnung ?? string.Empty,
				   Werkbereich.Bereich.Bezeichnung, Konstanten.Konstanten.WERKBEREICH_PROPNAME));
		}
	}

	public virtual Wartung Wartung { get; set; }

	/// <summary>
	/// Liefert den Status der Ressource zurück
	/// </summary>
	public virtual RessourcenStatus RessourcenStatus
	{
		get
		{
			return ressourcenStatus;
		}
		set
		{
			ressourcenStatus = value;
		}
	}

	#region Plantafel

	public bool IsHumanRessource
	{
		get
		{
			return FapTyp.IsHumanRessource;
		}
	}

	public PlantafelElementEinstellungen PlantafelElementEinstellungen
	{
		get
		{
			// The settings are created once and keyed by the header ID current at that moment. A
			// later change of RessourcenHeaderID doesn't rebuild them.
			return _plantafelElementEinstellungen ??= new PlantafelElementEinstellungen(
					 PlantafelDimension.FlsRessourceBeauftragt, RessourcenHeaderID.ToString());
		}
	}

	private WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelElementEinstellungen _plantafelElementEinstellungen;

	/// <summary>
	/// Lets callers test whether the settings exist without triggering their creation.
	/// </summary>
	public bool PlantafelElementEinstellungenLoaded => _plantafelElementEinstellungen != null;

	#endregion

	#region IDatensatz Members

	public bool IsNew
	{
		get;
		protected set;
	}

	public bool Modified
	{
		get;
		protected set;
	}

	/// <summary>
	/// Löscht den Datensatz aus der Datenbank
	/// </summary>
	public abstract void Delete();

	/// <summary>
	/// Verwirft alle Änderungen des Datensatzes bzw. eliminiert einen neuen Datensatz
	/// </summary>
	public abstract void Discard();

	/// <summary>
	/// Speichert die Änderungen des Datensatzes
	/// </summary>
	public abstract void Save();

	/// <summary>
	/// Setzt den Datensatz als modifiziert
	/// </summary>
	public void SetModified()
	{
		Modified = true;
	}

	#endregion

	#region IMeldung

	/// <summary>
	/// SchichtplanSetID
	/// </summary>
	public virtual int SchichtplanSetID
	{
		// Subclasses that take part in shift planning must override this, because the base getter
		// throws.
		get
		{
			throw new NotImplementedException(Sprachtools.Translate("Diese Eigenschaft wird nicht implementiert!"));
		}
	}

	public virtual List<Abwesenheit> Abwesenheiten
	{
		get
		{
			throw new NotImplementedException(Sprachtools.Translate("Diese Methode wird nicht implementiert!"));
		}
	}

	/// <summary>
	/// For Bezeichnung "Presse", short code "M" and number "17" this gives "Presse (M-17)". With
	/// ZeigeKürzel false the null part adds nothing, giving "Presse (17)".
	/// </summary>
	public string GetBezeichnung(bool ZeigeKürzel = true) => Bezeichnung + " (" + (ZeigeKürzel ? FapTyp.Kürzel + "-" : null) + Nummer + ")";
	#endregion
}
#pragma warning restore
