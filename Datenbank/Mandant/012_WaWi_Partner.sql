-- Mandantendatenbank, Teil 012_WaWi (Geschäftspartner): Provisionsgruppen und ihre Staffeleinträge, Verkaufsgebiete.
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

-- Der Code schreibt die Tabellen auch als "Provisionsgruppen"/"ProvisionsgruppenEintrag"/"Verkaufsgebiete"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Provisionsgruppen` AS SELECT * FROM `provisionsgruppen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ProvisionsgruppenEintrag` AS SELECT * FROM `provisionsgruppeneintrag`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Verkaufsgebiete` AS SELECT * FROM `verkaufsgebiete`', 'DO 0');
