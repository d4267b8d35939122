-- Mandantendatenbank, Teil 012_WaWi: Tabellen der Warenwirtschaft, soweit ihre Jobs sie lesen und schreiben.
-- Spaltennamen aus Fenvito.Dal.Schema und dem SQL im Code, Typen nach den Namensvorsilben
-- (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl).

CREATE TABLE IF NOT EXISTS `ppseinheit` (
  `EinheitID` INT NOT NULL AUTO_INCREMENT,
  `aEinheitenzeichen` VARCHAR(255),
  `aBez` VARCHAR(255),
  `aBezeichnungMZ` VARCHAR(255),
  PRIMARY KEY (`EinheitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `basisartikel` (
  `BasisArtikelID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `VkEinheitID` INT,
  `eVkEinheitModus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`BasisArtikelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `varianten` (
  `VariantenID` INT NOT NULL AUTO_INCREMENT,
  `BasisArtikelID` INT,
  `TechnologieID` INT,
  `aAddon` VARCHAR(255),
  `aArtikelNummer` VARCHAR(255),
  `aArtikelNummer2` VARCHAR(255),
  `aBarcode` VARCHAR(255),
  `aBeschr` VARCHAR(255),
  `aBez` VARCHAR(255),
  `bGebinde` TINYINT(1) NOT NULL DEFAULT 0,
  `bLoeschsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `dateAPGueltigBis` DATETIME,
  `dateAPGueltigVon` DATETIME,
  `fpAktionspreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreite` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreiteWE` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKPManuell` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewichtWE` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpHoehe` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpHoeheWE` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLaenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLaengeWE` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLetzterEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLetzterEKPHauptlief` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eDispositionsTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `einkaufbeleg` (
  `BelegID` INT NOT NULL AUTO_INCREMENT,
  `AngebotAblehnungsgrundID` INT,
  `AnschriftID` INT,
  `BearbeiterID` INT,
  `BelegNummer` INT,
  `BelegNummer2` INT,
  `BelegTyp` INT,
  `GeschaeftspartnerID` INT,
  `dateAusgang` DATETIME,
  `dateFaellig` DATETIME,
  `fpGesamtwert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BelegID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bestellungartikelpositionen` (
  `BestellungArtikelPositionenID` INT NOT NULL AUTO_INCREMENT,
  `ArtikelID` INT,
  `AusgangslagerplatzID` INT,
  `BelegPosition` INT,
  `BestellungID` INT,
  `KostenkontoID` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `LagerbelegeErzeugen` INT,
  `LagerplatzID` INT,
  `LieferanschriftID` INT,
  `LieferantenArtikelstammID` INT,
  `StuecklisteID` INT,
  `VertreterID1` INT,
  `VertreterID2` INT,
  `VorgaengerArtikelPositionenID` INT,
  `ZugeordneterGeschaeftspartnerID` INT,
  `aArtikelNummer` VARCHAR(255),
  `aArtikelNummer2` VARCHAR(255),
  `aBelegPositionsNummer` VARCHAR(255),
  `aBelegPositionsNummerAlternativ` VARCHAR(255),
  `aBez1` VARCHAR(255),
  `aBez2` VARCHAR(255),
  `aKundenpositionsnummer` VARCHAR(255),
  `aKurzText` VARCHAR(255),
  `aLangText` VARCHAR(255),
  `aLieferantennummer` VARCHAR(255),
  `aNotizen` VARCHAR(255),
  `aVersion` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `bDirektlieferung` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerbebucht` TINYINT(1) NOT NULL DEFAULT 0,
  `bPositionReservieren` TINYINT(1) NOT NULL DEFAULT 0,
  `bProvision` TINYINT(1) NOT NULL DEFAULT 0,
  `bSkonto` TINYINT(1) NOT NULL DEFAULT 0,
  `dateFaellig2` DATETIME,
  `dateLieferfrist` DATETIME,
  `eAlternativPosition` INT NOT NULL DEFAULT 0,
  `eChargenNrVerw` INT NOT NULL DEFAULT 0,
  `ePositionsTyp` INT NOT NULL DEFAULT 0,
  `eSerienNrVerw` INT NOT NULL DEFAULT 0,
  `fpAbgerufeneMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAbschlagMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpInRechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRetoureMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohertrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpÜberlieferungsmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `xTeilsumme` INT,
  PRIMARY KEY (`BestellungArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `einkaufartikelpositionen` (
  `EinkaufArtikelPositionenID` INT NOT NULL AUTO_INCREMENT,
  `BestellungArtikelPositionenID` INT,
  `BelegID` INT,
  PRIMARY KEY (`EinkaufArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fertigungsauftragsposition` (
  `PositionID` INT NOT NULL AUTO_INCREMENT,
  `KomponentenID` INT,
  `fapgeloeschtid` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`PositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `entnahmeeinlagerungzuo` (
  `EntnahmeEinlagerungZuoID` INT NOT NULL AUTO_INCREMENT,
  `PositionID` INT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateEintrag` DATETIME,
  PRIMARY KEY (`EntnahmeEinlagerungZuoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `titel` (
  `TitelID` INT NOT NULL AUTO_INCREMENT,
  `aTitel` VARCHAR(255),
  PRIMARY KEY (`TitelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kunden` (
  `KundenID` INT NOT NULL AUTO_INCREMENT,
  `AnschriftID` INT,
  `Nummer` INT,
  `aFirm1` VARCHAR(255),
  `eTyp` INT NOT NULL DEFAULT 0,
  `aFirm2` VARCHAR(255),
  `aMatchCode` VARCHAR(255),
  PRIMARY KEY (`KundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ansprechpartner` (
  `AnspID` INT NOT NULL AUTO_INCREMENT,
  `AnredeID` INT,
  `AnschriftID` INT,
  `KundenID` INT,
  `TitelID` INT,
  `Nummer` INT,
  `aVName` VARCHAR(255),
  `aName` VARCHAR(255),
  `aFirmBez1` VARCHAR(255),
  `aFirmBez2` VARCHAR(255),
  `aFirmBez3` VARCHAR(255),
  `bEigeneAnschrift` TINYINT(1) NOT NULL DEFAULT 0,
  `aEmail` VARCHAR(255),
  `aVorw` VARCHAR(255),
  `aTelefon` VARCHAR(255),
  `aHandyVorw` VARCHAR(255),
  `aHandy` VARCHAR(255),
  `aFaxVorw` VARCHAR(255),
  `aFax` VARCHAR(255),
  `SprachID` INT,
  `bArchiviert` TINYINT(1) NOT NULL DEFAULT 0,
  `dateGeburtstag` DATETIME,
  `aFunktion` VARCHAR(255),
  `aNotizen` VARCHAR(255),
  `bGutschrift` TINYINT(1) NOT NULL DEFAULT 0,
  `bLieferschein` TINYINT(1) NOT NULL DEFAULT 0,
  `bRueckgabe` TINYINT(1) NOT NULL DEFAULT 0,
  `bRechnung` TINYINT(1) NOT NULL DEFAULT 0,
  `bAngebot` TINYINT(1) NOT NULL DEFAULT 0,
  `bAuftrag` TINYINT(1) NOT NULL DEFAULT 0,
  `bPostSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bMailSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bFaxSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bVersandInfo` TINYINT(1) NOT NULL DEFAULT 0,
  `bPerFax` TINYINT(1) NOT NULL DEFAULT 0,
  `bPerEmail` TINYINT(1) NOT NULL DEFAULT 0,
  `bMahnung` TINYINT(1) NOT NULL DEFAULT 0,
  `bPost` TINYINT(1) NOT NULL DEFAULT 0,
  `bBeistellung` TINYINT(1) NOT NULL DEFAULT 0,
  `aVDAcode` VARCHAR(255),
  `aFrachtPLZ` VARCHAR(255),
  `aFrachtFPZ` VARCHAR(255),
  `aFrachtStrasse` VARCHAR(255),
  `aFrachtHausNr` VARCHAR(255),
  `aVDAzusatzdaten` VARCHAR(255),
  PRIMARY KEY (`AnspID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
