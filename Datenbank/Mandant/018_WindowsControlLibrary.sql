-- Mandantendatenbank, Teil 018 WindowsControlLibrary: gespeicherte Listenansichten je Profil (BaseListView:
-- Spaltenreihenfolge, -breite und Sichtbarkeit, Sortierspalte; Profile kopiert sie). Spalten aus
-- Fenvito.Dal.Schema.ListviewsTable/ListviewcolumnindicesTable/ListviewcolumnsortTable.

CREATE TABLE IF NOT EXISTS `listviews` (
  `ListViewID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  PRIMARY KEY (`ListViewID`),
  KEY `aName` (`aName`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `listviewcolumnindices` (
  `ListViewID` INT NOT NULL,
  `PhysicalIndex` INT NOT NULL,
  `Virtualindex` INT,
  `Width` INT,
  `bVisible` TINYINT(1) NOT NULL DEFAULT 1,
  `aName` VARCHAR(255),
  `ProfileID` INT NOT NULL,
  PRIMARY KEY (`ListViewID`, `PhysicalIndex`, `ProfileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `listviewcolumnsort` (
  `ListViewID` INT NOT NULL,
  `SortColumnIdx` INT NOT NULL,
  `bAsc` TINYINT(1) NOT NULL DEFAULT 1,
  `ProfileID` INT NOT NULL,
  PRIMARY KEY (`ListViewID`, `SortColumnIdx`, `ProfileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kreditkarten (KreditkartenEintragFormular/-SuchPanel, Fenvito Kreditkarten): eine Menge je Geschäftspartner oder
-- Mandant (kreditkarten), ihre Karten (kreditkarte) und die Kartenfirmen der Auswahlliste
CREATE TABLE IF NOT EXISTS `kreditkartenfirma` (
  `KredFirmID` INT NOT NULL AUTO_INCREMENT,
  `aKredName` VARCHAR(255),
  PRIMARY KEY (`KredFirmID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kreditkarten` (
  `KreditkartenID` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`KreditkartenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kreditkarte` (
  `KredID` INT NOT NULL AUTO_INCREMENT,
  `KreditkartenID` INT,
  `KredfirmID` INT,
  `aNummer` VARCHAR(255),
  `CVV2` VARCHAR(10),
  `aInhaberName` VARCHAR(255),
  `aInhaberVName` VARCHAR(255),
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  `bStandard` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KredID`),
  KEY `KreditkartenID` (`KreditkartenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
