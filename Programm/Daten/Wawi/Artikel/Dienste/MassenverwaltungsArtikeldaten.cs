using WaWi.Artikel.Artikelstamm;

namespace Daten.Wawi.Artikel.Dienste;

/// <summary>
/// Die dienstlichen Daten der in der Massenverwaltung angezeigten Artikel.
/// </summary>
public record MassenverwaltungsArtikeldaten(
	int ID,
	ArtikelTyp Artikeltyp,
	string Artikelnummer1,
	string Artikelnummer2,
	string Artikelbezeichnung,
	string Herstellerbezeichnung,
	decimal Bestand,
	int Schema,
	string Lieferantbezeichnung);
