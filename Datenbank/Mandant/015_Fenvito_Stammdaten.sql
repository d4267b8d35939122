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

-- stamm: Einheiten (Tabelle ppseinheit aus 012_WaWi.sql). Einheit.Save schreibt ohne Sprachvarianten NULL in die
-- Verweise auf die Texte; das Laden der Einheit liest sie NULL-sicher als 0.
ALTER TABLE `ppseinheit` MODIFY COLUMN `BezeichnungID` INT NULL, MODIFY COLUMN `BezeichnungMehrzahlID` INT NULL,
  MODIFY COLUMN `EinheitZeichenID` INT NULL;
-- Die Einheiten, die der Code über ihre ID verlangt (EinheitenTabelle-Konstanten 1-33; "müssen den Schlüsseln in ppseinheit
-- entsprechen"), mit dem Standard je Kategorie (EinheitenTabelle.GetStandardEinheit: Meter, Tag – Lieferzeiten –, Kilogramm,
-- Quadratmeter, Liter; Stück liefert 012_WaWi.sql) und die leere Systemeinheit (90, EinheitenTabelle.LeereEinheit,
-- EinkaufsFaktor.Leer_EinkaufsFaktor; eine Menge ohne Einheit). Faktoren zur Grundeinheit der Kategorie (m, s, kg, m², l, Stück).
ALTER TABLE `ppseinheit` MODIFY COLUMN `fpFaktor` DECIMAL(30,12) NOT NULL DEFAULT 1;
INSERT IGNORE INTO `ppseinheit` (`EinheitID`, `aEinheitenzeichen`, `aBez`, `aBezeichnungMZ`, `KategorieID`, `fpFaktor`, `bDefault`, `bSystem`) VALUES
  (1, 'nm', 'Nanometer', 'Nanometer', 1, 0.000000001, 0, 0), (2, 'µm', 'Mikrometer', 'Mikrometer', 1, 0.000001, 0, 0),
  (3, 'mm', 'Millimeter', 'Millimeter', 1, 0.001, 0, 0), (4, 'cm', 'Zentimeter', 'Zentimeter', 1, 0.01, 0, 0),
  (5, 'dm', 'Dezimeter', 'Dezimeter', 1, 0.1, 0, 0), (6, 'm', 'Meter', 'Meter', 1, 1, 1, 0), (7, 'km', 'Kilometer', 'Kilometer', 1, 1000, 0, 0),
  (8, 'ns', 'Nanosekunde', 'Nanosekunden', 2, 0.000000001, 0, 0), (9, 'µs', 'Mikrosekunde', 'Mikrosekunden', 2, 0.000001, 0, 0),
  (10, 'ms', 'Millisekunde', 'Millisekunden', 2, 0.001, 0, 0), (11, 's', 'Sekunde', 'Sekunden', 2, 1, 0, 0),
  (12, 'min', 'Minute', 'Minuten', 2, 60, 0, 0), (13, 'h', 'Stunde', 'Stunden', 2, 3600, 0, 0), (14, 'd', 'Tag', 'Tage', 2, 86400, 1, 0),
  (15, 'a', 'Jahr', 'Jahre', 2, 31536000, 0, 0),
  (16, 'µg', 'Mikrogramm', 'Mikrogramm', 3, 0.000000001, 0, 0), (17, 'mg', 'Milligramm', 'Milligramm', 3, 0.000001, 0, 0),
  (18, 'g', 'Gramm', 'Gramm', 3, 0.001, 0, 0), (19, 'kg', 'Kilogramm', 'Kilogramm', 3, 1, 1, 0), (20, 't', 'Tonne', 'Tonnen', 3, 1000, 0, 0),
  (21, 'mm²', 'Quadratmillimeter', 'Quadratmillimeter', 4, 0.000001, 0, 0), (22, 'cm²', 'Quadratzentimeter', 'Quadratzentimeter', 4, 0.0001, 0, 0),
  (23, 'm²', 'Quadratmeter', 'Quadratmeter', 4, 1, 1, 0), (24, 'ha', 'Hektar', 'Hektar', 4, 10000, 0, 0),
  (25, 'km²', 'Quadratkilometer', 'Quadratkilometer', 4, 1000000, 0, 0),
  (26, 'nl', 'Nanoliter', 'Nanoliter', 5, 0.000000001, 0, 0), (27, 'µl', 'Mikroliter', 'Mikroliter', 5, 0.000001, 0, 0),
  (28, 'ml', 'Milliliter', 'Milliliter', 5, 0.001, 0, 0), (29, 'l', 'Liter', 'Liter', 5, 1, 1, 0), (30, 'hl', 'Hektoliter', 'Hektoliter', 5, 100, 0, 0),
  (31, 'Ml', 'Megaliter', 'Megaliter', 5, 1000000, 0, 0), (33, 'Dtz', 'Dutzend', 'Dutzend', 6, 12, 0, 0),
  (90, '', '', '', 6, 1, 0, 1);

-- stamm: Kontaktdaten der Geschäftspartner (Tabelle kunden aus 012_WaWi.sql) mit '' vorbelegt: Geschäftspartner liest sie
-- mit GetString, die Adressdrucke formatieren sie (Format.Telefonnummer) und DatensatzKopierer kopiert sie in die
-- Textspalten (NOT NULL) des Ansprechpartners.
ALTER TABLE `kunden` MODIFY COLUMN `aWeb` VARCHAR(255) DEFAULT '', MODIFY COLUMN `aTelefon` VARCHAR(255) DEFAULT '',
  MODIFY COLUMN `aTelefonVorw` VARCHAR(255) DEFAULT '', MODIFY COLUMN `aFax` VARCHAR(255) DEFAULT '',
  MODIFY COLUMN `aFaxVorw` VARCHAR(255) DEFAULT '', MODIFY COLUMN `aMobil` VARCHAR(255) DEFAULT '',
  MODIFY COLUMN `aMobilVorw` VARCHAR(255) DEFAULT '', MODIFY COLUMN `aEmail` VARCHAR(255) DEFAULT '';

-- rewe: die Mandantenwährung Euro (Standardwährung, Kurs 1 zur Mandantenwährung, Referenz- und Aktualisierungsdatum, die
-- Währung(User, 0) liest) und ihre Zuordnung zum Mandanten (mandant.WaehrungID; die Zeile des Mandanten steht in 015_Fenvito.sql)
INSERT IGNORE INTO `waehrung` (`WaehrungID`, `aKuerzel`, `aBezeichnung`, `fpKurs`, `bStandard`, `aWaehrung`, `Nachkommastellen`, `aWKZ`, `dateRefDatum`, `dateAktDatum`)
  VALUES (1, 'EUR', 'Euro', 1, 1, 'Euro', 2, 'EUR', '1999-01-01', '1999-01-01');
UPDATE `mandant` SET `WaehrungID` = 1 WHERE `WaehrungID` IS NULL;

