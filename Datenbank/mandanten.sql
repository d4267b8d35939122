-- Zentrale Datenbank `mandanten`: die Liste der Mandanten (Mandantendatenbanken) und die Lizenztabellen.
-- Spalten nach MandantenServerHelper/MandantenEintrag und CallaTia.MainLizenz.

CREATE TABLE IF NOT EXISTS `mandanten` (
  `MandID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  `aDbName` VARCHAR(64) NOT NULL,
  `aHostname_IP` VARCHAR(255),
  `Port` INT NOT NULL DEFAULT 3306,
  `aBeschreibung` VARCHAR(255),
  `eInterface` VARCHAR(20) NOT NULL DEFAULT 'MySql',
  `bSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `aZephirVersion` VARCHAR(50),
  `aClientVersion` VARCHAR(50),
  `aUpdatePfad` VARCHAR(255),
  `bUpdates` TINYINT(1) NOT NULL DEFAULT 0,
  `ePatchStadium` INT NOT NULL DEFAULT 0,
  `aWartungsname` VARCHAR(255),
  PRIMARY KEY (`MandID`),
  UNIQUE KEY `aDbName` (`aDbName`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ältere Stände der Tabelle: Beschreibung ergänzen; die Schnittstelle steht als Name (MandantenEintrag liest sie mit Enum.TryParse)
ALTER TABLE `mandanten` ADD COLUMN IF NOT EXISTS `aBeschreibung` VARCHAR(255) AFTER `Port`;
ALTER TABLE `mandanten` MODIFY `eInterface` VARCHAR(20) NOT NULL DEFAULT 'MySql';
UPDATE `mandanten` SET `eInterface`='MySql' WHERE `eInterface`='1';

CREATE TABLE IF NOT EXISTS `seckeytable_v4` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `blobKey` LONGBLOB,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `aktive_lizenzen_v4` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `aStation` VARCHAR(255),
  `aBenutzer` VARCHAR(255),
  `aRechner` VARCHAR(255),
  `aWindowsUser` VARCHAR(255),
  `UserID` INT,
  `ConnID` INT,
  `aDatenbank` VARCHAR(255),
  `LizenzCode` INT,
  `aSprache` VARCHAR(16),
  `dateAngemeldet` DATETIME,
  `dateAlive` DATETIME,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ältere Stände der Tabelle um die später hinzugekommenen Spalten ergänzen
ALTER TABLE `aktive_lizenzen_v4` ADD COLUMN IF NOT EXISTS `aRechner` VARCHAR(255) AFTER `aBenutzer`,
  ADD COLUMN IF NOT EXISTS `aWindowsUser` VARCHAR(255) AFTER `aRechner`,
  ADD COLUMN IF NOT EXISTS `UserID` INT, ADD COLUMN IF NOT EXISTS `ConnID` INT, ADD COLUMN IF NOT EXISTS `aDatenbank` VARCHAR(255),
  ADD COLUMN IF NOT EXISTS `LizenzCode` INT, ADD COLUMN IF NOT EXISTS `aSprache` VARCHAR(16), ADD COLUMN IF NOT EXISTS `dateAlive` DATETIME;
