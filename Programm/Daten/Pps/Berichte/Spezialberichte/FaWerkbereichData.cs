/*
 * Holds one report row as an immutable positional record. It carries IDs and texts, several
 * quantities as WertEinheit values, nullable dates, decimal amounts, calendar-week numbers and an
 * int-keyed dictionary of decimals.
 */
using System;
using System.Collections.Generic;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Pps.Berichte.Spezialberichte;

/// <summary>
/// Record equality compares the WerkbereichsFortschritte dictionary by reference, so rows with
/// equal entries in separate dictionaries are unequal; its contents stay mutable despite init-only
/// properties.
/// </summary>
public record FaWerkbereichData(int AuftragID,
                                WindowsControlLibrary.Interfaces.FertigungsauftragArt FaArt,
                                int FaNummer,
                                string Artikelbezeichnung,
                                string Artikelnummer,
                                string Artikelnummer2,
                                decimal FortschrittAnarbeitung,
                                WertEinheit Sollmenge,
                                WertEinheit Zusatzmenge,
                                WertEinheit Istmenge,
                                WertEinheit Mehrmenge,
                                WertEinheit Gutmenge,
                                decimal GelieferteMenge,
                                DateTime? EingesteuertAm,
                                DateTime? Lieferfrist,
                                string Kundenbezeichnung,
                                decimal FertigZu,
                                decimal GesamtBelegpreis,
                                Dictionary<int, decimal> WerkbereichsFortschritte,
                                int KWEingesteuert,
                                int KWLiefertermin,
                                int ArtiklenummerZahl);
