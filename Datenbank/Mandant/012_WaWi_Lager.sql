-- Mandantendatenbank, Teil 012_WaWi (Lager): Lagerorte, -bereiche, -plätze, Lagervarianten, Lagereinzelobjekte,
-- Lagerbewegungen, Lagerplanung, Inventuren. Spaltennamen aus Fenvito.Dal.Schema (LagereinzelobjekteTable) und dem
-- SQL und den Lesern in Artikel/Lagerverwaltung und Artikel/Inventur.

CREATE TABLE IF NOT EXISTS `lagerort` (
  `LagerortID` INT NOT NULL AUTO_INCREMENT,
  `AnschriftID` INT NOT NULL DEFAULT 0,
  `Durchlaufzeit` INT NOT NULL DEFAULT 0,
  `PersIDSachbearbeiter` INT,
  `Lagerwert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `aBez` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `aNotizen` TEXT,
  `aTel` VARCHAR(255),
  `aVorw` VARCHAR(255),
  `aFax` VARCHAR(255),
  `aMobil` VARCHAR(255),
  `aMobilVorw` VARCHAR(255),
  `aEmail` VARCHAR(255),
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bBedarfsliste` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagersperre` TINYINT(1) NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `AngelegtAm` DATETIME,
  PRIMARY KEY (`LagerortID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagerbereich` (
  `LagerBereichID` INT NOT NULL AUTO_INCREMENT,
  `LagerOrtID` INT,
  `BereichsleiterID` INT,
  `aBez` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `aBemerkung` TEXT,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bBereichSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `fpBreite` DECIMAL(20,6) NOT NULL DEFAULT 0, `BreiteWE` INT,
  `fpHoehe` DECIMAL(20,6) NOT NULL DEFAULT 0, `HoeheWE` INT,
  `fpLaenge` DECIMAL(20,6) NOT NULL DEFAULT 0, `LaengeWE` INT,
  `tragkraft` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`LagerBereichID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagerplatz` (
  `LagerplatzID` INT NOT NULL AUTO_INCREMENT,
  `LagerbereichID` INT,
  -- Lagerort des Platzes (LagerManager.GetStandardLagerDefaultPlatz_DB, Lager: lp.LagerortID)
  `LagerortID` INT,
  `VariantenID` INT,
  `Nummer` VARCHAR(255),
  `aBez` VARCHAR(255),
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerplatzSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `Kapazitaet` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreite` DECIMAL(20,6), `fpBreiteWE` INT,
  `fpHoehe` DECIMAL(20,6), `fpHoeheWE` INT,
  `fpLaenge` DECIMAL(20,6), `fpLaengeWE` INT,
  `fpTragkraft` DECIMAL(20,6), `fpTragkraftWE` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`LagerplatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagervariante` (
  `LagerVarianteID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `LagerplatzID` INT,
  `Addon` VARCHAR(255),
  `aBemerkung` TEXT,
  `bGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `bInventur` TINYINT(1) NOT NULL DEFAULT 0,
  `fpBestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBestellt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVerfuegt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpReserviert` DECIMAL(20,6),
  `fpInProduktion` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRetoureEK` DECIMAL(20,6),
  `fpRetoureVK` DECIMAL(20,6),
  `fpMinbestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMaxbestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpNormbestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpFaktorVKzuPPS` DECIMAL(20,6) NOT NULL DEFAULT 1,
  PRIMARY KEY (`LagerVarianteID`),
  KEY (`VariantenID`, `LagerplatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagereinzelobjekte` (
  `LagerObjektID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `LagerplatzID` INT,
  `FapID` INT,
  `KundenID` INT,
  `LieferantID` INT,
  `HerstellerID` INT,
  `EKFaktorID` INT,
  `EinkaufsBelegID` INT,
  `EinkaufArtikelPositionenID` INT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `aBemerkungen` TEXT,
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aChargennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `bTowerAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `xNullMengeFlag` TINYINT(1) NOT NULL DEFAULT 0,
  `KBS` TINYINT(1) NOT NULL DEFAULT 0,
  `dateEinkauf` DATETIME,
  `dateHerstellung` DATETIME,
  `dateVerfall` DATETIME,
  `dateMHD` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`LagerObjektID`),
  KEY (`VariantenID`, `LagerplatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagerbewegung` (
  `LagerbewegungID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `LagerplatzID` INT,
  `BelegID` INT,
  `InventurID` INT,
  `FEAuftragID` INT,
  `FAPID` INT,
  `PackmittelID` INT,
  `bBewegungTyp` TINYINT(1) NOT NULL DEFAULT 0,
  `eBewegungsBereich` INT NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMengeBefore` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `aArtikelNummer` VARCHAR(255),
  `aBelegNr` VARCHAR(255),
  `aBelegTyp` VARCHAR(255),
  `aLagerBez` VARCHAR(255),
  `aSerienNummer` VARCHAR(255),
  `aChargennummer` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aVersion` VARCHAR(255),
  `aGebindenummer` VARCHAR(255),
  `aText` VARCHAR(255),
  `aUserName` VARCHAR(255),
  `dateBewegDatum` DATETIME,
  `dateMHD` DATETIME,
  PRIMARY KEY (`LagerbewegungID`),
  KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lagerplanung` (
  `LagerplanungID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `LagerplatzID` INT,
  `WaWiBelegID` INT,
  `WaWiBelegPosID` INT,
  `FertigungsauftragID` INT,
  `MatPosID` INT,
  `StklstPosID` INT,
  `BelegPosition` INT,
  `ePlanungsTyp` INT NOT NULL DEFAULT 0,
  `ePrioritaet` INT NOT NULL DEFAULT 0,
  `CheckTag2` INT NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `MengePPSEinheit` DECIMAL(20,6),
  `aBelegnummer` VARCHAR(255),
  `aGeschaeftspartner` VARCHAR(255),
  `dateErstellt` DATETIME,
  `dateTermin` DATETIME,
  PRIMARY KEY (`LagerplanungID`),
  KEY (`VariantenID`),
  KEY (`WaWiBelegPosID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `inventur` (
  `InventurID` INT NOT NULL AUTO_INCREMENT,
  `BearbeiterID` INT,
  `StandardLagerplatzID` INT,
  `aNummer` INT,
  `aBezeichnung` VARCHAR(255),
  `aInfo` TEXT,
  `eArt` INT NOT NULL DEFAULT 0,
  `eStatus` INT NOT NULL DEFAULT 0,
  `eWertbasis` INT NOT NULL DEFAULT 0,
  `eFehlmengenwert` INT NOT NULL DEFAULT 0,
  `bSollvorgabe` TINYINT(1) NOT NULL DEFAULT 0,
  `bInventurBeiNull` TINYINT(1) NOT NULL DEFAULT 0,
  `bSeriennummer` TINYINT(1) NOT NULL DEFAULT 0,
  `bChargennummer` TINYINT(1) NOT NULL DEFAULT 0,
  `bZeichnungsnummer` TINYINT(1) NOT NULL DEFAULT 0,
  `dateStart` DATETIME,
  `dateAbschluss` DATETIME,
  PRIMARY KEY (`InventurID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zuordnung der Gebinde zu den Lagereinzelobjekten (die Suche der Lagereinzelobjekte verbindet sie immer)
CREATE TABLE IF NOT EXISTS `gebindelagereinzelobjektzuordnungen` (
  `GebindeID` INT NOT NULL,
  `LagerEinzelObjektID` INT NOT NULL,
  PRIMARY KEY (`GebindeID`, `LagerEinzelObjektID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
