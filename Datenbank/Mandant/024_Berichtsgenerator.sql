-- Mandantendatenbank, Teil 024 (Fenvito.Berichtsgenerator.XMLExport): Benutzerberichte mit ihren Tabellen,
-- Verknüpfungen (tablejoin), Feldern und Suchbedingungen. Spalten aus Fenvito.Dal.Schema (Benutzerreport-,
-- Tabelle-, Tablejoin-, Datenbankfelder-, FilterconditionTable); versionhash wie die anderen Zeilen-Hashes (BIGINT).

CREATE TABLE IF NOT EXISTS `benutzerreport` (
  `BenutzerReportID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aBemerkungen` TEXT,
  `FormularID` INT,
  `ModulID` INT,
  `versionhash` BIGINT NOT NULL DEFAULT 0,
  `UserID` INT,
  `eZugriffsflag` INT NOT NULL DEFAULT 0,
  `aBezeichnungSpracheID` INT,
  `aBemerkungenSpracheID` INT,
  PRIMARY KEY (`BenutzerReportID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tabelle` (
  `TabelleID` INT NOT NULL AUTO_INCREMENT,
  `aTabellenName` VARCHAR(64),
  `aBezeichnung` VARCHAR(255),
  `aAlias` VARCHAR(64),
  PRIMARY KEY (`TabelleID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `datenbankfelder` (
  `DatenbankfeldID` INT NOT NULL AUTO_INCREMENT,
  `TabelleID` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `aFeld` VARCHAR(64),
  `aBezeichnung` VARCHAR(255),
  PRIMARY KEY (`DatenbankfeldID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tablejoin` (
  `TableJoinID` INT NOT NULL AUTO_INCREMENT,
  `BenutzerReportID` INT,
  `TabelleID` INT,
  `aAlias` VARCHAR(64),
  `eJoinType` TINYINT NOT NULL DEFAULT 0,
  `JoinTableID` INT,
  `JoinColumnID` INT,
  PRIMARY KEY (`TableJoinID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `filtercondition` (
  `FilterConditionID` INT NOT NULL AUTO_INCREMENT,
  `BenutzerReportID` INT,
  `TableID` INT,
  `FieldID` INT,
  `eConditionType` TINYINT NOT NULL DEFAULT 0,
  `aWert1` VARCHAR(255),
  `aAnzeigeWert1` VARCHAR(255),
  `aWert2` VARCHAR(255),
  `aAnzeigeWert2` VARCHAR(255),
  PRIMARY KEY (`FilterConditionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
