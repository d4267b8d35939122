-- Mandantendatenbank, Teil 013_Dienst: Tabellen des ZEPHIR-Dienstes (Dienstprofile, Sitzungen der App)
-- und die Einrichtungszeilen, die der Dienst beim Start liest (ZephirEinrichtung.Load).

CREATE TABLE IF NOT EXISTS `zephirservice` (
  `ZephirServiceID` INT NOT NULL AUTO_INCREMENT,
  `eZephirAnwendung` INT NOT NULL,
  `aServiceName` VARCHAR(255),
  `aDisplayName` VARCHAR(255),
  `aPcIdentifier` VARCHAR(255),
  `aServicePath` VARCHAR(1024),
  `aPcName` VARCHAR(255),
  `aVersion` VARCHAR(50),
  `dtAliveSuccess` DATETIME,
  PRIMARY KEY (`ZephirServiceID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `appsessions` (
  `AppSessionID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT NOT NULL,
  `aSessionKey` VARCHAR(255) NOT NULL,
  `dateExpiration` DATE,
  PRIMARY KEY (`AppSessionID`),
  KEY (`UserID`, `aSessionKey`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zephireinrichtung` (
  `ZephirEinrichtungID` INT NOT NULL,
  `MengenangabenNKS` INT NOT NULL DEFAULT 2,
  `MengenAnzeigeMinNKS` INT NOT NULL DEFAULT 0,
  `EinzelpreiseNKS` INT NOT NULL DEFAULT 2,
  `EtikettenDruckerDPI` INT NOT NULL DEFAULT 203,
  `aFernsteuerungsExecutable` VARCHAR(1024),
  `AlternativSprachID` INT,
  `aTobitServer` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ZephirEinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO `zephireinrichtung` (`ZephirEinrichtungID`) VALUES (1);
-- pps: das SQL im Code nennt die Tabelle auch ZephirEinrichtung; nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ZephirEinrichtung` AS SELECT * FROM `zephireinrichtung`', 'DO 0');

CREATE TABLE IF NOT EXISTS `messagelog` (
  `MessageLogID` INT NOT NULL AUTO_INCREMENT,
  `eZephirAnwendung` INT,
  `eMessageType` INT,
  `eMessageOptions` INT,
  `aDisplayMessage` TEXT,
  `aDisplayCaption` VARCHAR(255),
  `aLogMessage` MEDIUMTEXT,
  `aLogException` MEDIUMTEXT,
  `UserID` INT,
  `dtLogzeit` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`MessageLogID`),
  KEY (`dtLogzeit`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Wartungsmarken: einmalige Korrekturen des Wartungsdienstes (WartungsServiceTask.KorrigiereDB,
-- Materialentnahmeschein.KorrigiereReservierungen) tragen hier ihre Version ein.
CREATE TABLE IF NOT EXISTS `dbwartung` (
  `WartungID` INT NOT NULL AUTO_INCREMENT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `Zeitpunkt` DATETIME,
  `aVersion` VARCHAR(50),
  `aBemerkung` VARCHAR(255),
  PRIMARY KEY (`WartungID`),
  KEY (`aVersion`, `eTyp`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Spalten, die der Wartungsdienst in Tabellen anderer Teile liest: die Preistendenz der Varianten
-- (ArtikeltendenzEKPaktualisieren) und die Zeilennummer des Leistungsprotokolls (CleanDatabaseLogs: pidx).
ALTER TABLE `varianten` ADD COLUMN IF NOT EXISTS `fpTendenz` DECIMAL(18,6) NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `dateTendenz` DATETIME, ADD COLUMN IF NOT EXISTS `fpEP` DECIMAL(18,6) NOT NULL DEFAULT 0;
-- perflog gehört zu 015_Fenvito.sql (Datei sortiert danach): hier gleich angelegt, damit die Spalte in jeder Reihenfolge entsteht.
CREATE TABLE IF NOT EXISTS `perflog` (
  `PerflogID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `eGroup` VARCHAR(255),
  `dateZeitstempel` DATETIME,
  `Milliseconds` INT,
  `aText` TEXT,
  `aSpare1` VARCHAR(255),
  `aSpare2` VARCHAR(255),
  PRIMARY KEY (`PerflogID`)
);
-- pidx liest nur die Wartung (Kürzen auf die letzten 500000 Einträge); eine berechnete Spalte kann
-- der Strukturvergleich des Updates (FieldDef) nicht lesen, daher eine einfache Spalte.
ALTER TABLE `perflog` ADD COLUMN IF NOT EXISTS `pidx` INT;

-- Kardex-Abgleich (WaWi.ImportExport.Kardex): die Einrichtung (MsSQLEinrichtung, Zeile 2) und das Protokoll der Läufe.
CREATE TABLE IF NOT EXISTS `postgresqlverbindung` (
  `PostgresqlverbindungID` BIGINT UNSIGNED NOT NULL AUTO_INCREMENT,
  `aServerIP` CHAR(30),
  `aDatenbank` CHAR(30),
  `aUser` CHAR(30),
  `aPasswort` CHAR(30),
  `Port` BIGINT UNSIGNED,
  `aNetzwerkpfad` CHAR(150),
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  `ZeitZephirImport` TIME,
  `ZeitZephirExport` TIME,
  `bZephirImportAutomatisch` CHAR(1),
  `bZephirExportAutomatisch` CHAR(1),
  `LagerplatzID` INT,
  PRIMARY KEY (`PostgresqlverbindungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mydatabestandsabgleichlog` (
  `LoggingID` INT NOT NULL AUTO_INCREMENT,
  `ZeitpunktStart` DATETIME,
  `ZeitpunktEnde` DATETIME,
  `UserID` INT,
  `etyp` INT,
  `AnzahlDatensaetze` INT,
  `eStatus` INT,
  `AMeldung` TEXT,
  PRIMARY KEY (`LoggingID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
