-- Mandantendatenbank, Teil 012_WaWi (Geschäftspartner): Provisionsgruppen und ihre Staffeleinträge, Verkaufsgebiete,
-- Kundenbewertung.
-- Spaltennamen aus Fenvito.Dal.Schema (ProvisionsgruppenTable, ProvisionsgruppeneintragTable) und dem SQL im Code.

CREATE TABLE IF NOT EXISTS `provisionsgruppen` (
  `ProvisionsgruppenID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `Nummer` BIGINT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProvisionsgruppenID`),
  UNIQUE KEY (`Nummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `provisionsgruppeneintrag` (
  `ProvisionsgruppenEintragID` INT NOT NULL AUTO_INCREMENT,
  `ProvisionsgruppenID` INT,
  `KundengruppenID` INT,
  `WarengruppeID` INT,
  `eProvisionBasis` INT NOT NULL DEFAULT 0,
  `fpProvisionSatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragvon` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragbis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eVerknuepfung` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProvisionsgruppenEintragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `verkaufsgebiete` (
  `verkaufsgebietID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` BIGINT,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `blobBild` LONGBLOB,
  PRIMARY KEY (`verkaufsgebietID`),
  UNIQUE KEY (`Nummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kategorien der Geschäftspartner und Ansprechpartner (KategorieListe: Zuordnungstabelle mit KategorienID);
-- Spalten aus Fenvito.Dal.Schema (Kunden-, AnsprechpartnerkategorienzuordnungTable).
CREATE TABLE IF NOT EXISTS `kundenkategorienzuordnung` (
  `KundenID` INT NOT NULL,
  `KategorienID` INT NOT NULL,
  PRIMARY KEY (`KundenID`, `KategorienID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ansprechpartnerkategorienzuordnung` (
  `AnspID` INT NOT NULL,
  `KategorienID` INT NOT NULL,
  PRIMARY KEY (`AnspID`, `KategorienID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kundenbewertung (Lieferantenbewertung über Bestellungen): Bewertungsintervalle, Merkmale und ihre Ausprägungen.
-- Spalten aus dem SQL in Daten/Wawi/Geschäftspartner/Kundenbewertung; die Merkmale und Ausprägungen (IDs 1 bis 10 sind
-- im Code festen Zählungen zugeordnet) sind Stammdaten, die der Code nicht zeigt: leer ausgeliefert.
CREATE TABLE IF NOT EXISTS `kundenbewertung` (
  `kundenbewertungID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `von` DECIMAL(20,6),
  `bis` DECIMAL(20,6),
  `bsichtbar` TINYINT(1) NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundenbewertungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kundenbewertungmerkmal` (
  `kundenbewertungmerkmalID` INT NOT NULL AUTO_INCREMENT,
  `aBez` TEXT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundenbewertungmerkmalID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kundenbewertungauspraegung` (
  `kundenbewertungauspraegungID` INT NOT NULL AUTO_INCREMENT,
  `kundenbewertungmerkmalID` INT,
  `aBez` TEXT,
  `punktzahl` DECIMAL(20,6),
  PRIMARY KEY (`kundenbewertungauspraegungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Verlauf der Fälligkeiten einer Bestellposition (BasisArtikelPosition, HistoryControl); die Kundenbewertung liest den ersten.
CREATE TABLE IF NOT EXISTS `datehistory` (
  `HistoryID` INT NOT NULL AUTO_INCREMENT,
  `dateZeit` DATETIME,
  `datefaellig` DATETIME,
  `PositionsID` INT,
  PRIMARY KEY (`HistoryID`),
  KEY (`PositionsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Preisanfragen zu Fremdleistungen (009 FremdleistungPreisanfrage); die Kundenbewertung verknüpft sie über BapID.
CREATE TABLE IF NOT EXISTS `fremdleistungpreisanfrage` (
  `FremdleistungPreisanfrageID` INT NOT NULL AUTO_INCREMENT,
  `BapID` INT,
  `TechPosID` INT,
  PRIMARY KEY (`FremdleistungPreisanfrageID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Der Code schreibt die Tabellen auch als "Provisionsgruppen"/"ProvisionsgruppenEintrag"/"Verkaufsgebiete"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Provisionsgruppen` AS SELECT * FROM `provisionsgruppen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ProvisionsgruppenEintrag` AS SELECT * FROM `provisionsgruppeneintrag`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `KundenKategorienzuordnung` AS SELECT * FROM `kundenkategorienzuordnung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Verkaufsgebiete` AS SELECT * FROM `verkaufsgebiete`', 'DO 0');
