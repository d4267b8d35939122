using System;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Interfaces;

namespace Daten.Pps.Berichte;

/// <summary>
/// Filter fürs FA-Bericht
/// </summary>
public record FaBerichtFilter(
    Dictionary<FertigungsauftragStatus, bool> FaStatusFilter,
    bool UseEingesteuertAb,
    DateTime? EingesteuertAb,
    bool UseMaterial,
    Variante Material);
