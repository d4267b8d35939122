-- Mandantendatenbank, Teil 001/026 DMS (ecoDMS): Einstellungen (eine zentrale Zeile, eine Zeile je Profil),
-- die Ordner-, Dokumentart- und Status-Listen und die mit Datensätzen verknüpften DMS-Dokumente.
-- Spalten aus dem SQL und den Parametern in DmsConfig, DmsOrdnerListe/DmsOrdnerDatenbank, EcoDmsStati/EcoDmsStatus,
-- EcoDmsDokumentArt(en), EcoDMSDokumentArtZuordnung(en) und EcoDmsDocument; Anmeldedaten verschlüsselt (PublicCryptoClass).

CREATE TABLE IF NOT EXISTS `dmszentraldaten` (
  `DmsSystemID` INT NOT NULL DEFAULT 1,
  `ZentralUsername` BLOB,
  `ZentralPasswort` BLOB,
  `Server` VARCHAR(255),
  `Port` INT NOT NULL DEFAULT 0,
  `aDmsMandantOrdnerKey` VARCHAR(255)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dmsuserdaten` (
  `ProfileID` INT NOT NULL,
  `bActivated` TINYINT(1) NOT NULL DEFAULT 0,
  `bAutoCadVorschau` TINYINT(1) NOT NULL DEFAULT 0,
  `bDoppelklickSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `Username` BLOB,
  `Passwort` BLOB,
  PRIMARY KEY (`ProfileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ecodmsordner` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `ezephirordnerID` INT,
  `aSchluessel` VARCHAR(255),
  `ecoordnerID` VARCHAR(255),
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- EcoDmsStati schreibt 'ecodmsStati', die Dokumentabfragen verbinden 'ecodmsstati': auf einem Server mit
-- unterscheidender Groß-/Kleinschreibung ist der zweite Name eine Sicht auf die Tabelle.
CREATE TABLE IF NOT EXISTS `ecodmsStati` (
  `dokStatusID` INT NOT NULL,
  `aBezeichnung` VARCHAR(255),
  `bStandard` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`dokStatusID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ecodmsstati` AS SELECT * FROM `ecodmsStati`', 'DO 0');

CREATE TABLE IF NOT EXISTS `ecodmsdokumentarten` (
  `dokArtID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `bStandard` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`dokArtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Die Standard-Dokumentart (EcoDmsDokumentArten.StandarddokumentArt): ErzeugeGgfDMSstruktur ordnet sie jedem Ordner ohne
-- eigene Dokumentart zu, die Archivierung nimmt sie ohne Zuordnung. Die lokalen Arten folgen den Namen der Arten im
-- ecoDMS-Archiv (fehlende werden angelegt, überzählige gelöscht); diese trägt den Namen der allgemeinen Art "Dokument".
INSERT IGNORE INTO `ecodmsdokumentarten` (`dokArtID`, `aBezeichnung`, `bStandard`) VALUES (1, 'Dokument', 1);

CREATE TABLE IF NOT EXISTS `ecodmsdokartenzuordnung` (
  `dokZuoID` INT NOT NULL AUTO_INCREMENT,
  `dokArtID` INT,
  `dokPfadID` INT,
  `BelegTyp` INT,
  `aBelegTypBez` VARCHAR(255),
  PRIMARY KEY (`dokZuoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ecodmsdokumente` (
  `DmsID` INT NOT NULL,
  `clDocID` INT NOT NULL DEFAULT 0,
  `eTabellenname` INT,
  `DatensatzID` INT,
  `aDateiname` VARCHAR(255),
  `DateigroesseBytes` BIGINT,
  `aDateityp` VARCHAR(50),
  `dateGeaendert` DATETIME,
  `dateArchiviert` DATETIME,
  `aComputername` VARCHAR(255),
  `dateGueltigAb` DATETIME,
  `dateGueltigBis` DATETIME,
  `dateWiedervorlage` DATETIME,
  `aBeschreibung` TEXT,
  `dokArtID` INT,
  `datebelegdatum` DATETIME,
  `bOriginal` TINYINT(1) NOT NULL DEFAULT 0,
  `dokStatusID` INT,
  `aBelegnummer` VARCHAR(255),
  `aFirma` VARCHAR(255),
  `aKundenNr` VARCHAR(255),
  `aName` VARCHAR(255),
  `aRechnungsNr` VARCHAR(255),
  `aRevision` VARCHAR(50),
  `HauptbelegNr` VARCHAR(255),
  PRIMARY KEY (`DmsID`, `clDocID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Die ältere Fassung der Klassen (EcoDmsDokument, EcoDmsOrdner/EcoDmsOrdnerStruktur) führt das Dokument und den
-- Ordner eines Datensatzes mit DatensatzID, Unterordner, Datensatznummer und Folgedokument; Ordner mit Oberordner und Position.
ALTER TABLE `ecodmsordner` ADD COLUMN IF NOT EXISTS `DatensatzID` INT, ADD COLUMN IF NOT EXISTS `OberordnerID` INT,
  ADD COLUMN IF NOT EXISTS `Position` INT NOT NULL DEFAULT 0;
ALTER TABLE `ecodmsdokumente` ADD COLUMN IF NOT EXISTS `bERechnung` TINYINT(1) NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `UnterordnerID` INT, ADD COLUMN IF NOT EXISTS `aDatensatzNummer` VARCHAR(255), ADD COLUMN IF NOT EXISTS `FolgeDmsID` INT;

-- Lokale Dokumentenverwaltung (DocPfad.DocTabellenZuordnung, Dokumente/DokControl): je Bereich eine Tabelle gleicher
-- Form; die Migration zum DMS (EcoDmsMigrator) liest sie. dokumentenid: der Datensatz, aZielVerzeichnis: "<ID>/<Unterordner>".
CREATE TABLE IF NOT EXISTS `kundendokumente` (
  `ID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `dokumentenid` INT,
  `aZielVerzeichnis` VARCHAR(1024),
  `aPfad` VARCHAR(1024),
  `aDateiName` VARCHAR(255),
  `aVerzeichnis` VARCHAR(1024),
  `aTyp` VARCHAR(50),
  `DateErstellt` DATETIME,
  `DateGeaendert` DATETIME,
  `fpGroesse` DECIMAL(20,0),
  `bMove` TINYINT(1) NOT NULL DEFAULT 0,
  `aQuelle` VARCHAR(1024),
  `aBeschreibung` TEXT,
  `dateRunAt` DATETIME,
  `dateRunTo` DATETIME,
  `aPcName` VARCHAR(255),
  `aUser` VARCHAR(50)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `aktionsdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `anlagengutdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `artikeldokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `briefdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `fahrzeugdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `importdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `leiharbeiterdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `mandantendokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `personaldokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `postbuchdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `arbeitsgangdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `fertigungsdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `ppsressourcendokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `projektdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `pruefauftragdokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `pruefplandokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `rechnungswesendokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `technologiedokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `vertraege_einkauf_dokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `vertraege_verkauf_dokumente` LIKE `kundendokumente`;
CREATE TABLE IF NOT EXISTS `belegdruckeinstellungendokumente` LIKE `kundendokumente`;

-- Gelesen von der Mandanteneinrichtung (MandantEinrichtungFormular, Auswahl der Transportversicherung).
CREATE TABLE IF NOT EXISTS `transportversicherung` (
  `TransportversicherungID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `aTransportversicherung` TEXT
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
