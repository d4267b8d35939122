-- Datenbank des Kardex-Lagersystems (Stand-in, siehe SqlClient.cs): der Bestand je Artikelnummer, den der
-- Kardex-Abgleich liest. Angelegt in einer eigenen Datenbank, auf die die Kardex-Einrichtung zeigt.
CREATE TABLE IF NOT EXISTS Artikelbestand (
  Artikelnummer VARCHAR(50) NOT NULL,
  Menge DECIMAL(18,4) NOT NULL,
  PRIMARY KEY (Artikelnummer)
);
