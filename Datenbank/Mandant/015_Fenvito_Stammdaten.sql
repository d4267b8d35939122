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
-- Die Einheiten, die der Code über ihre ID (EinheitenTabelle-Konstanten) oder als Standard ihrer Kategorie
-- (EinheitenTabelle.GetStandardEinheit) verlangt: Tag (14, Rabatt, Lieferzeiten; Standard der Zeit), Kilogramm (19,
-- Standard des Gewichts), Meter (6, Standard der Länge, Lagerplatzmaße) und die leere Systemeinheit (90,
-- EinheitenTabelle.LeereEinheit, EinkaufsFaktor.Leer_EinkaufsFaktor; eine Menge ohne Einheit). Faktoren zur SI-Grundeinheit der Kategorie.
INSERT IGNORE INTO `ppseinheit` (`EinheitID`, `aEinheitenzeichen`, `aBez`, `aBezeichnungMZ`, `KategorieID`, `fpFaktor`, `bDefault`, `bSystem`) VALUES
  (6, 'm', 'Meter', 'Meter', 1, 1, 1, 0),
  (14, 'd', 'Tag', 'Tage', 2, 86400, 1, 0),
  (19, 'kg', 'Kilogramm', 'Kilogramm', 3, 1, 1, 0),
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

