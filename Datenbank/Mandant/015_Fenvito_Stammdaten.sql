-- Mandantendatenbank, Teil 015_Fenvito: laufende Nummern, Währungen, Änderungsverlauf und Sprachtexte.
-- Läuft nach 015_Fenvito.sql (Anmeldung, Benutzer, Mandant, Stammdaten-Grundtabellen): legt nur Tabellen an, die dort
-- fehlen, und ergänzt dort angelegte Tabellen um die Spalten und Spaltentypen, mit denen 015 sie liest und schreibt
-- (Laufnummer, LaufendeNummer, Währung, DatensatzHistory/HistoryEntry, Belegnummern-Pool).
-- Spaltentypen nach den Namensvorsilben (a… Text, b… Schalter, fp… Dezimal, date… Datum/Zeit, e… Aufzählung, …ID Zahl).

-- Sprachtexte: Schlüssel, Texte je Mandantensprache, Quelldateien der Schlüssel
CREATE TABLE IF NOT EXISTS stringkey (
  StringKeyID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  aKey VARCHAR(255) NOT NULL,
  MaxPixelBreite INT NOT NULL DEFAULT 100000,
  Version INT NOT NULL DEFAULT 1,
  hCRC32 INT UNSIGNED NULL,
  ZpAv_Version VARCHAR(20) NULL,
  UNIQUE KEY (aKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_bin;

CREATE TABLE IF NOT EXISTS sprachstring (
  SprachStringID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  StringKeyID INT NOT NULL,
  MandantenspracheID INT NOT NULL,
  aText TEXT NULL,
  aTextupdate TEXT NULL,
  aComment VARCHAR(255) NULL,
  hCRC32 INT UNSIGNED NULL,
  UNIQUE KEY (StringKeyID, MandantenspracheID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS stringkeysourcefiles (
  FileID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Filepath VARCHAR(255) NOT NULL,
  UNIQUE KEY (Filepath)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sprachstringfile (
  StringKeyID INT NOT NULL,
  FileID INT NOT NULL,
  PRIMARY KEY (StringKeyID, FileID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
