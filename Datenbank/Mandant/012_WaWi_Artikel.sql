-- Mandantendatenbank, Teil 012_WaWi (Artikel): Optionen und Varianten, Stücklisten, Preise und Rabatte, Kataloge,
-- Gebinde und Folgeverarbeitung. Spalten aus dem SQL der Artikelklassen, Typen nach den Namensvorsilben
-- (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl) und den Lesern.

CREATE TABLE IF NOT EXISTS `globalewerte` (
  `WerteID` INT NOT NULL AUTO_INCREMENT,
  `OptionenID` INT,
  `OptionsWertIconID` INT,
  `FolgeOptionenID` INT,
  `aWert` VARCHAR(255),
  `aBeschreibung` VARCHAR(255),
  `aKuerzel` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `fpPL1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `AufschlagInProzent` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`WerteID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `optionswerticon` (
  `OptionsWertIconID` INT NOT NULL,
  `blobIcon` LONGBLOB,
  PRIMARY KEY (`OptionsWertIconID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- PPS-Objekte je Optionswert (VariantenFertigungZuordnung)
CREATE TABLE IF NOT EXISTS `variantenppszuordnung` (
  `VariantenPPSZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `ArtikelOptionsWerteID` INT,
  `PPSObjektID` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`VariantenPPSZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `folgeartikelbelegzuordnung` (
  `BestellPosID` INT NOT NULL,
  `FolgeartikelPosID` INT NOT NULL,
  `FolgeartikelID` INT,
  `eParam` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`BestellPosID`, `FolgeartikelPosID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `rohstoffpreise` (
  `RohstoffpreisID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `fpWert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProKilogramm` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAufschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateLetzteAenderung` DATETIME,
  PRIMARY KEY (`RohstoffpreisID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- je Artikel ein Zuschlag je Rohstoff (rohstoffaufpreis aus 009_PPS.sql): RohstoffZuschlag.Save meldet den zweiten erst am
-- doppelten Schlüssel ("Es existiert bereits ein Rohstoffzuschlag ...")
ALTER TABLE `rohstoffaufpreis` ADD UNIQUE KEY IF NOT EXISTS `VariantenRohstoff` (`VariantenID`, `RohstoffPreisID`);

INSERT IGNORE INTO `lagereinrichtung` (`LagerEinrichtungID`) VALUES (1);

-- Kalkulationsschemata (Kalkulationsschema: Kalkulationsart und ein Wert je Preisliste)
CREATE TABLE IF NOT EXISTS `kalkulationsschema` (
  `KalkulationsschemaID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `KalkulationsArtID` INT NOT NULL DEFAULT 0,
  `fpPL1Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6Wert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkulationsschemaID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stücklisten: Kopf, Positionen und Einzelobjekte der Positionen (Stückliste, StücklistenPosition, SingleObject;
-- Spalten nach Fenvito.Dal.Schema und den Spaltenindizes der Stückliste). Stückliste.Load liest auch die alte
-- Einheitentabelle "einheit" (ohne weitere Verwendung).
CREATE TABLE IF NOT EXISTS `stuecklisten` (
  `StuecklistenID` INT NOT NULL AUTO_INCREMENT,
  `aNummer` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `aBemerkung` TEXT,
  `aSeriennummer` VARCHAR(255),
  `aKundenartikelnummer` VARCHAR(255),
  `dateDatum` DATETIME,
  `bNeu` TINYINT(1) NOT NULL DEFAULT 0,
  `KostentraegerID` INT,
  `KostenstelleID` INT,
  `ProjektID` INT,
  `StSchl_VK` INT,
  `PreislisteID` INT NOT NULL DEFAULT 0,
  `fpEKpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpNetto` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLohnkostensatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `deziLohnminutenSumme` INT NOT NULL DEFAULT 0,
  `fpGesamtlohnkosten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `BaseStklstID` INT NOT NULL DEFAULT 0,
  `ImportOptionen` INT NOT NULL DEFAULT 0,
  `ImportObjekte` INT NOT NULL DEFAULT 0,
  `TexteID` INT NOT NULL DEFAULT 0,
  `GruppeID` INT,
  `ChargenAddon` INT NOT NULL DEFAULT 0,
  `SerialAddon` INT NOT NULL DEFAULT 0,
  `ZeichnungAddon` INT NOT NULL DEFAULT 0,
  `eChargenVorgabe` INT NOT NULL DEFAULT 0,
  `eSerialVorgabe` INT NOT NULL DEFAULT 0,
  `eZeichnungVorgabe` INT NOT NULL DEFAULT 0,
  `aZeichnungsNummer` VARCHAR(255),
  `aZeichnungsVersion` VARCHAR(255),
  `dateZeichnungsDatum` DATETIME,
  `VersionsNummer` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`StuecklistenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kategorien je Stückliste (Stückliste.KategorienListe; Kategorie.Delete zählt ihre Verwendung; beide Spalten bilden den Schlüssel)
CREATE TABLE IF NOT EXISTS `stuecklistenkategorienzuordnung` (
  `KategorienID` INT NOT NULL,
  `StuecklistenID` INT NOT NULL,
  PRIMARY KEY (`KategorienID`, `StuecklistenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `stklst_positionen` (
  `Stklst_PosID` INT NOT NULL AUTO_INCREMENT,
  `StuecklistenID` INT,
  `Position` INT NOT NULL DEFAULT 0,
  `ArtikelID` INT,
  `aArtikelnummer` VARCHAR(255),
  `Art` TINYINT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `aBeschreibung2` TEXT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEPMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEK` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelpreisRabattiert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `deziLohnminuten` INT NOT NULL DEFAULT 0,
  `tRichText` TEXT,
  `KostentraegerID` INT,
  `KostenstelleID` INT,
  `StSchl_VK` INT,
  `LagerplatzID` INT,
  `SerialChargenType` INT NOT NULL DEFAULT 0,
  `DSZ` INT NOT NULL DEFAULT 0,
  `aZeichnungsNummer` VARCHAR(255),
  `aZeichnungsVersion` VARCHAR(255),
  `dateZeichnungsDatum` DATETIME,
  `EKFaktorID` INT,
  `EinheitID` INT,
  `eEinheitModus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Stklst_PosID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `stklst_posobj` (
  `ObjID` INT NOT NULL AUTO_INCREMENT,
  `StklstPosID` INT,
  `StuecklistenID` INT,
  `aSerial` VARCHAR(255),
  `aCharge` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aVersion` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `LagerplatzID` INT,
  `HerstellerID` INT,
  `LieferantID` INT,
  `EKFaktorID` INT,
  `EtikettenProCharge` INT NOT NULL DEFAULT 0,
  `dateEinkauf` DATETIME,
  `dateHerstellung` DATETIME,
  `dateVerfall` DATETIME,
  PRIMARY KEY (`ObjID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `einheit` (
  `EinheitID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  PRIMARY KEY (`EinheitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Benutzerdefinierte Satzbeschreibungen für Lieferanten-Preisdateien (BenutzerdefinierteDaten): Dateiformat,
-- Sätze (Feldfolge mit &Kürzeln), Satztypen und Verweise
CREATE TABLE IF NOT EXISTS `benutzerdefiniertenorm_dateiname` (
  `DateinameID` INT NOT NULL AUTO_INCREMENT,
  `aDateiname` VARCHAR(255),
  `aTrennzeichen` CHAR(1) NOT NULL DEFAULT ';',
  `bPreisformat` TINYINT(1) NOT NULL DEFAULT 0,
  `bRabattformat` TINYINT(1) NOT NULL DEFAULT 0,
  `bSatztypen` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`DateinameID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `benutzerdefiniertenorm_saetze` (
  `SatzID` INT NOT NULL AUTO_INCREMENT,
  `DateinameID` INT,
  `aSatz` TEXT,
  `bVorkommen` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`SatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `benutzerdefiniertenorm_satztypen` (
  `SatztypID` INT NOT NULL AUTO_INCREMENT,
  `DateinameID` INT,
  `aSatztyp` VARCHAR(255),
  `aInformation` VARCHAR(255),
  PRIMARY KEY (`SatztypID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `benutzerdefiniertenorm_verweise` (
  `VerweisID` INT NOT NULL AUTO_INCREMENT,
  `DateinameID` INT,
  `aVerweisAuf` VARCHAR(255),
  PRIMARY KEY (`VerweisID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kundenkatalog: Artikelnummern und Bezeichnungen eines Kunden für einen Artikel (Kundenkatalog, ArtikelSuche "kka")
CREATE TABLE IF NOT EXISTS `kundenartikelstamm` (
  `KundenartikelStammID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT NOT NULL,
  `KundenID` INT NOT NULL,
  `aNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aBez1` VARCHAR(255),
  `aBez2` VARCHAR(255),
  `bVorschlagen` TINYINT(1) NOT NULL DEFAULT 1,
  `bVerkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KundenartikelStammID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Gebindedefinitionen (Gebindedefinition: Gebindeträger als Folgeartikel, Kapazität, Maße) und Bilder der Gebinde
CREATE TABLE IF NOT EXISTS `gebindedefinition` (
  `GebindedefinitionID` INT NOT NULL,
  `FolgeArtikel` INT,
  `VariantenID` INT,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `fpMengeEK` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `fpMengeVK` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `GebindeTraegerEinheitID` INT,
  `eGebindeTraegerEinheitModus` INT NOT NULL DEFAULT 0,
  `fpKapazitaet` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bUebermenge` TINYINT(1) NOT NULL DEFAULT 0,
  `fpLaenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLaengeWE` INT,
  `fpBreite` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreiteWE` INT,
  `fpHoehe` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpHoeheWE` INT,
  PRIMARY KEY (`GebindedefinitionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ein Gebinde (gebinde aus 009_PPS.sql) verweist auf seine Definition: Gebindedefinition.Löschen verweigert eine
-- zugeordnete erst am Fehler dieses Schlüssels
ALTER TABLE `gebinde` ADD FOREIGN KEY IF NOT EXISTS `GebindeDefinition` (`GebindedefinitionID`) REFERENCES `gebindedefinition` (`GebindedefinitionID`);

CREATE TABLE IF NOT EXISTS `gebinde_bilder` (
  `GebindebildID` INT NOT NULL AUTO_INCREMENT,
  `GebindeID` INT,
  `blobBild` LONGBLOB,
  PRIMARY KEY (`GebindebildID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Verteilung der Artikelobjekte einer Belegposition auf die Gebindeobjekte ihrer Gebindeträgerposition (beides
-- bestellungartikelobjekt; GebindeBestellungArtikelObjektZuordnung aus BasisArtikelPosition.SetzeGebindeObjektVerteilungVorschlag
-- und FolgeArtikelPosition.ÜberführeGebindePositionsObjekte)
CREATE TABLE IF NOT EXISTS `gebindebestellungartikelobjektzuordnung` (
  `GebindeBestellungArtikelObjektZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `BestellungGebindeObjektID` INT,
  `BestellungArtikelObjektID` INT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`GebindeBestellungArtikelObjektZuordnungID`),
  KEY (`BestellungGebindeObjektID`),
  KEY (`BestellungArtikelObjektID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Staffeldefinitionen: benannte Mengenstaffeln mit je sechs VK-Preisen (Staffeldefinition, StaffeldefinitionenEintrag)
CREATE TABLE IF NOT EXISTS `staffeldefinition` (
  `StaffeldefinitionID` INT NOT NULL AUTO_INCREMENT,
  `aNummer` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`StaffeldefinitionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `staffeldefinitioneneintrag` (
  `StaffeldefinitionenEintragID` INT NOT NULL AUTO_INCREMENT,
  `StaffeldefinitionID` INT,
  `fpAbMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVK6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`StaffeldefinitionenEintragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `staffeldefinitionkategorienzuordnung` (
  `StaffeldefinitionKategorienZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `KategorienID` INT NOT NULL,
  `StaffeldefinitionID` INT,
  PRIMARY KEY (`StaffeldefinitionKategorienZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
