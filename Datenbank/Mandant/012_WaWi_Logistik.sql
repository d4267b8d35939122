-- Mandantendatenbank, Teil 012_WaWi (Logistik): Transportdienste und ihre Transportarten.
-- Spaltennamen aus Fenvito.Dal.Schema (TransportdiensteTable) und dem SQL im Code.

CREATE TABLE IF NOT EXISTS `transportdienste` (
  `glTransportdienstID` INT NOT NULL AUTO_INCREMENT,
  `glAnschriftID` INT,
  `TransportSoftwareID` INT,
  `aBezeichnung` VARCHAR(255),
  `aNotizen` TEXT,
  `aHomepage` VARCHAR(255),
  `aMatchcode` VARCHAR(255),
  `aVorw` VARCHAR(255),
  `aTel` VARCHAR(255),
  `aEmail` VARCHAR(255),
  `aFaxVorw` VARCHAR(255),
  `aFax` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `aPreTrack` VARCHAR(255),
  `aPostTrack` VARCHAR(255),
  PRIMARY KEY (`glTransportdienstID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `transportarten` (
  `glTransportartenID` INT NOT NULL AUTO_INCREMENT,
  `glTransportdienstID` INT,
  `aBezeichnung` VARCHAR(255),
  `TexteID` INT,
  PRIMARY KEY (`glTransportartenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fuhrpark: Fahrzeuge (Logistik.Fuhrpark.Fahrzeug, FahrzeugTable; KategorieID ist ein Strukturtyp, Vorgabe 12), ihre
-- Erinnerungen (Erinnerung: eArt 0 Datum, 1 km-Stand, 2 beides, 3 eines von beiden) und das Fahrtenbuch (Fahrtenbuch,
-- FahrtenbuchTable; Abfahrts- und Zielanschrift stehen in anschrift)
CREATE TABLE IF NOT EXISTS `fahrzeug` (
  `FahrzeugID` INT NOT NULL AUTO_INCREMENT,
  `FahrzeugNr` VARCHAR(255),
  `aMarke` VARCHAR(255),
  `aTyp` VARCHAR(255),
  `aKennzeichen` VARCHAR(255),
  `aHalterName` VARCHAR(255),
  `HalterAnschriftID` INT,
  `aVersicherungsnehmer` VARCHAR(255),
  `aKFZBriefnummer` VARCHAR(255),
  `aFahrgestellnummer` VARCHAR(255),
  `aMotornummer` VARCHAR(255),
  `aReifengroesse` VARCHAR(255),
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `eKraftstoff` INT NOT NULL DEFAULT 0,
  `StdNutzung` INT NOT NULL DEFAULT 0,
  `fpAnfangsKm` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAnschaffungspreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpListenpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `HubraumCcm` INT NOT NULL DEFAULT 0,
  `LeistungPs` INT NOT NULL DEFAULT 0,
  `blobBild` LONGBLOB,
  `aDocText` TEXT,
  `fpUST` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUSTVorabzug` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bIsLeasing` TINYINT(1) NOT NULL DEFAULT 0,
  `dateBeginnAfA` DATETIME,
  `DauerAfA` INT NOT NULL DEFAULT 0,
  `KundenID` INT,
  `VersichererID` INT,
  `AnlagegutID` INT,
  `PersID` INT,
  `LeihArbID` INT,
  `KategorieID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`FahrzeugID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fahrzeugerinnerung` (
  `FahrzeugErinnerungID` INT NOT NULL AUTO_INCREMENT,
  `FahrzeugID` INT NOT NULL DEFAULT 0,
  `aErinnerung` TEXT,
  `dateErinnerungsdatum` DATETIME,
  `fpKmStand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eAnzeigen` TINYINT(1) NOT NULL DEFAULT 0,
  `eArt` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`FahrzeugErinnerungID`),
  KEY (`FahrzeugID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fahrtenbuch` (
  `FahrtenbuchID` INT NOT NULL AUTO_INCREMENT,
  `FahrzeugID` INT NOT NULL DEFAULT 0,
  `NutzungsID` INT NOT NULL DEFAULT 0,
  `aNutzung` VARCHAR(255),
  `KategorieID` INT,
  `DatetimeAbfahrt` DATETIME,
  `DatetimeAnkunft` DATETIME,
  `fpKmStandAnfang` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpKmStandEnde` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEntfernung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `aVonOrt` VARCHAR(255),
  `aNachOrt` VARCHAR(255),
  `AnschriftVonID` INT NOT NULL DEFAULT 0,
  `AnschriftNachID` INT NOT NULL DEFAULT 0,
  `FahrzeugRouteID` INT,
  `aFahrerName` VARCHAR(255),
  `aFahrerVorname` VARCHAR(255),
  `aBemerkungen` TEXT,
  `PersID` INT,
  `LeihArbID` INT,
  `ReiseID` INT NOT NULL DEFAULT 0,
  `bStorniert` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`FahrtenbuchID`),
  KEY (`FahrzeugID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- die Fahrten einer Reise des Fahrtenbuchs (Logistik.Reisen.ReiseFahrt; Reihenfolge in Sequence)
CREATE TABLE IF NOT EXISTS `fahrtenbuchreisezuordnung` (
  `FahrtenbuchReiseZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `ReiseID` INT NOT NULL DEFAULT 0,
  `Sequence` INT NOT NULL DEFAULT 0,
  `NutzungsID` INT NOT NULL DEFAULT 0,
  `AnschriftVonID` INT NOT NULL DEFAULT 0,
  `AnschriftNachID` INT NOT NULL DEFAULT 0,
  `datetimeFahrtzeit` DATETIME,
  `fpEntfernung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `FahrzeugRouteID` INT,
  `aBemerkungen` TEXT,
  PRIMARY KEY (`FahrtenbuchReiseZuordnungID`),
  KEY (`ReiseID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Reisen des Fahrtenbuchs (Logistik.Reisen.Reise, FahrtenbuchreiseTable); ihre Fahrten stehen in fahrtenbuchreisezuordnung (ReiseID)
CREATE TABLE IF NOT EXISTS `fahrtenbuchreise` (
  `ReiseID` INT NOT NULL AUTO_INCREMENT,
  `aNummer` VARCHAR(255),
  `aReiseName` VARCHAR(255),
  `DatetimeAufschlag` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ReiseID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Einstellungen der Logistik (Logistik.LogistikEinrichtung, LogistikeinrichtungTable): Vorgaben neuer Sendungen und Pakete
CREATE TABLE IF NOT EXISTS `logistikeinrichtung` (
  `TransportDienstID` INT,
  `TransportArtID` INT,
  `WrTransportArtID` INT,
  `PackerID` INT,
  `aDatenbank` VARCHAR(255),
  `Direktversand` TINYINT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `aLieferabrufArchivPfad` VARCHAR(255)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- ihre eine Zeile (LogistikEinrichtung liest die erste; ohne Vorgaben, bis sie eingetragen werden)
INSERT INTO `logistikeinrichtung` (`VersionHash`) SELECT 0 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `logistikeinrichtung`);

-- Sendungen des Versands (WaWi.Pakete.Sendung); ihre Pakete stehen in pakete (SendungID)
CREATE TABLE IF NOT EXISTS `sendung` (
  `SendungID` INT NOT NULL AUTO_INCREMENT,
  `SendeNummer` INT,
  `TransportDienstID` INT,
  `BearbeiterID` INT,
  `aBemerkung` TEXT,
  `dateErstelltAm` DATETIME,
  `dateUebergebenAm` DATETIME,
  `bVersendet` TINYINT NOT NULL DEFAULT 0,
  `bImportiert` TINYINT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`SendungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Intrastat-Meldungen mit ihren Positionen und den Geschäftsarten (Logistik.Intrastat); Spalten aus Fenvito.Dal.Schema
-- (Intrastatmeldungen-, IntrastatgeschaftsartTable) und dem SQL der Positionen.
CREATE TABLE IF NOT EXISTS `intrastatmeldungen` (
  `IntraMeldungsID` INT NOT NULL AUTO_INCREMENT,
  `Datum` DATETIME,
  `aBemerkungen` VARCHAR(255),
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `dateMeldungVon` DATETIME,
  `dateMeldungBis` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`IntraMeldungsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `intrastatmeldungspositionen` (
  `MeldungsPositionenID` INT NOT NULL AUTO_INCREMENT,
  `IntraMeldungsID` INT,
  `aWarenNummer` VARCHAR(255),
  `aWarenBezeichnung` VARCHAR(255),
  `VersendungsBestimmungsLandID` INT,
  `BestimmungsUrsprungsRegionID` INT,
  `UrsprungsLandID` INT,
  `GeschaeftsArtID` INT,
  `Eigenmasse` INT NOT NULL DEFAULT 0,
  `Menge` INT NOT NULL DEFAULT 0,
  `RechnungsBetrag` INT NOT NULL DEFAULT 0,
  `StatistischerWarenwert` INT NOT NULL DEFAULT 0,
  `BelegTyp` INT NOT NULL DEFAULT 0,
  `VariantenID` INT,
  `EinkaufArtikelPositionenID` INT NOT NULL DEFAULT 0,
  `InventurLagerBuchungID` INT,
  `fpGewichtWE` INT,
  PRIMARY KEY (`MeldungsPositionenID`),
  KEY (`IntraMeldungsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `intrastatgeschaftsart` (
  `IntraGeschArtID` INT NOT NULL AUTO_INCREMENT,
  `GeschArtNr` INT NOT NULL DEFAULT 0,
  `aGeschArtBeschreibung` VARCHAR(255),
  PRIMARY KEY (`IntraGeschArtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- die Arten des Geschäfts der Intrastat-Meldung (zweistellig: IntraXML meldet die erste Ziffer als natureOfTransactionACode,
-- die zweite als B-Code; IntraMeldPos.Save sucht die ID zur Nummer). Die Umlagerungen zwischen eigenen Lagern meldet
-- Intrastat.GetMeldungsPositionen immer unter der ID 2: Warenbewegungen von oder nach einem Lager (31).
INSERT IGNORE INTO `intrastatgeschaftsart` (`IntraGeschArtID`, `GeschArtNr`, `aGeschArtBeschreibung`) VALUES
  (1, 11, 'Endgültiger Kauf/Verkauf, ausgenommen direkter Handel mit/durch private(n) Verbraucher(n)'),
  (2, 31, 'Warenbewegungen von oder nach einem Lager (ausgenommen Konsignations- und Abruflager)'),
  (3, 12, 'Direkter Handel mit/durch private(n) Verbraucher(n), einschließlich Fernverkauf'),
  (4, 21, 'Rücksendung von Waren'), (5, 22, 'Ersatz für zurückgesandte Waren'),
  (6, 23, 'Ersatz (z. B. wegen Garantie) für nicht zurückgesandte Waren'),
  (7, 32, 'Lieferung zur Ansicht oder auf Probe, einschließlich Konsignations- und Abruflager'),
  (8, 33, 'Finanzierungsleasing'), (9, 34, 'Geschäfte mit Eigentumsübergang ohne finanzielle Gegenleistung'),
  (10, 41, 'Lohnveredelung: Waren, deren Rückkehr in den ursprünglichen Versendungsmitgliedstaat vorgesehen ist'),
  (11, 42, 'Lohnveredelung: Waren, deren Rückkehr in den ursprünglichen Versendungsmitgliedstaat nicht vorgesehen ist'),
  (12, 51, 'Nach Lohnveredelung: Waren, die in den ursprünglichen Versendungsmitgliedstaat zurückkehren'),
  (13, 52, 'Nach Lohnveredelung: Waren, die nicht in den ursprünglichen Versendungsmitgliedstaat zurückkehren'),
  (14, 71, 'Überführung in den zollrechtlich freien Verkehr mit anschließender Versendung in einen anderen Mitgliedstaat'),
  (15, 72, 'Verbringung in einen anderen Mitgliedstaat zur Überführung in das Ausfuhrverfahren'),
  (16, 80, 'Lieferung von Baumaterial und technischer Ausrüstung im Rahmen eines Bau- oder Ingenieurbauvertrags'),
  (17, 91, 'Miete, Leihe und Operating-Leasing über mehr als 24 Monate'), (18, 99, 'Sonstige Geschäfte');

-- Packpläne (VDA) mit ihren Ebenen (Pakete.Packplan, PackplanPosition): elabel1 hält Pack- und Labelkennung als Ziffern,
-- elabel2 die Bits Packhilfsmittel (0x40), automatisches Label (0x20) und die Labelart.
CREATE TABLE IF NOT EXISTS `vdapackplan` (
  `vdapackplanid` INT NOT NULL AUTO_INCREMENT,
  `nummer` INT NOT NULL DEFAULT 0,
  `abez` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`vdapackplanid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vdapackplanposition` (
  `vdapackplanpositionid` INT NOT NULL AUTO_INCREMENT,
  `vdapackplanid` INT NOT NULL,
  `variantenid` INT NOT NULL DEFAULT 0,
  `fpmenge` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `elabel1` SMALLINT NOT NULL DEFAULT 0,
  `elabel2` SMALLINT NOT NULL DEFAULT 0,
  `position` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`vdapackplanpositionid`),
  KEY (`vdapackplanid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Protokoll des VDA-4905-Imports (Lieferabrufe): je geänderter oder neuer Abrufposition alte und neue Menge mit Einheit
-- (Spalten aus VDA4905ImportHistorie.DBinsert).
CREATE TABLE IF NOT EXISTS `vda4905importhistorie` (
  `ImportHistorieID` INT NOT NULL AUTO_INCREMENT,
  `KundenID` INT,
  `VariantenID` INT,
  `BestellungartikelPositionenID` INT,
  `aSachnummer` VARCHAR(255),
  `aBestNr` VARCHAR(255),
  `fpMengeAlt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMengeAltWE` INT,
  `fpMengeNeu` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMengeNeuWE` INT,
  `dateLiefer` DATETIME,
  `dateImport` DATETIME,
  `dateDFUe` DATE,
  `DFUeNr` INT NOT NULL DEFAULT 0,
  `eTyp` SMALLINT NOT NULL DEFAULT 0,
  `aWerk` VARCHAR(255),
  `aAblst` VARCHAR(255),
  PRIMARY KEY (`ImportHistorieID`),
  KEY (`KundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Pakete einer Sendung (Pakete.Pakete): Gewicht als Text mit Einheit ("12,500 kg"), Packer und Transportart.
CREATE TABLE IF NOT EXISTS `pakete` (
  `PaketID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `SendungID` INT NOT NULL DEFAULT 0,
  `BelegID` INT,
  `PersID` INT,
  `AnschriftID` INT,
  `PackerID` INT NOT NULL DEFAULT 0,
  `BearbeiterID` INT NOT NULL DEFAULT 0,
  `TransportartID` INT NOT NULL DEFAULT 0,
  `aGewicht` VARCHAR(50) NOT NULL DEFAULT '',
  `aPaketNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aStatus` VARCHAR(255),
  `aBemerkung` TEXT,
  `aTelefon` VARCHAR(255),
  `aName` VARCHAR(255),
  `aEmpfaenger` VARCHAR(255),
  `bVersendet` TINYINT(1) NOT NULL DEFAULT 0,
  `ODBCID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`PaketID`),
  KEY (`SendungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Verladungen (Pakete.Verladung) und die aus ihnen erzeugten VDA-4913-Übertragungen (Pakete.VDA4913, Inhalt als Text).
CREATE TABLE IF NOT EXISTS `verladung` (
  `verladungid` INT NOT NULL AUTO_INCREMENT,
  `kundeid` INT,
  `abeschreibung` TEXT,
  `nummer` BIGINT NOT NULL DEFAULT 0,
  `aempfnr` VARCHAR(50),
  `asendnr` VARCHAR(50),
  `afrachtfnr` VARCHAR(50),
  `bgeliefert` SMALLINT NOT NULL DEFAULT 0,
  `dtuebertragung` DATETIME,
  `uebertragungsnummer` INT NOT NULL DEFAULT 0,
  `eschluessel` SMALLINT NOT NULL DEFAULT 0,
  `transportdienstid` INT,
  `jahr` INT NOT NULL DEFAULT 0,
  `sendungsnummer` INT NOT NULL DEFAULT 0,
  `barchiv` SMALLINT NOT NULL DEFAULT 0,
  `bgedruckt` SMALLINT NOT NULL DEFAULT 0,
  `dtgeaendert` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`verladungid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vda4913datensatz` (
  `vda4913datensatzid` INT NOT NULL AUTO_INCREMENT,
  `kundeid` INT,
  `verladungid` INT,
  `akundenbez` VARCHAR(255),
  `uenum` INT NOT NULL DEFAULT 0,
  `dtuebertragung` DATETIME,
  `adaten` MEDIUMTEXT,
  PRIMARY KEY (`vda4913datensatzid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sendungen einer Verladung, ihre Lieferscheine, Positionen und Nummern (Fenvito.Dal.Schema.Sendung3*Table, Pakete/Sendung3*.cs)
CREATE TABLE IF NOT EXISTS `sendung3` (
  `sendung3id` INT NOT NULL AUTO_INCREMENT,
  `verladungid` INT NOT NULL DEFAULT 0,
  `slbnummerpostfix` INT NOT NULL DEFAULT 0,
  `abeschreibung` TEXT,
  `afrachtfnr` VARCHAR(255),
  `dtuebergabe` DATETIME,
  `efrankschl` SMALLINT NOT NULL DEFAULT 0,
  `bdfueschl` SMALLINT NOT NULL DEFAULT 0,
  `etranspmschl` SMALLINT NOT NULL DEFAULT 0,
  `dteintreffsoll` DATETIME,
  `dtgeaendert` DATETIME,
  `position` INT NOT NULL DEFAULT 0,
  `atransportmittel` VARCHAR(255),
  `barchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `kundeid` INT,
  `VersenderadresseID` INT,
  PRIMARY KEY (`sendung3id`), KEY (`verladungid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sendung3ls` (
  `sendung3lsid` INT NOT NULL AUTO_INCREMENT,
  `sendung3id` INT NOT NULL DEFAULT 0,
  `alsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `avdacode` VARCHAR(255) NOT NULL DEFAULT '',
  `alagerkunde` VARCHAR(255) NOT NULL DEFAULT '',
  `azeichenkunde` VARCHAR(255) NOT NULL DEFAULT '',
  `aLandname` VARCHAR(255) NOT NULL DEFAULT '',
  `aPostfach` VARCHAR(255) NOT NULL DEFAULT '',
  `aStrasse` VARCHAR(255) NOT NULL DEFAULT '',
  `aPLZ` VARCHAR(50) NOT NULL DEFAULT '',
  `aOrt` VARCHAR(255) NOT NULL DEFAULT '',
  `versandart` INT NOT NULL DEFAULT 0,
  `azusatz` VARCHAR(255) NOT NULL DEFAULT '',
  `egedruckt` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`sendung3lsid`), KEY (`sendung3id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sendung3position` (
  `sendung3positionid` INT NOT NULL AUTO_INCREMENT,
  `sendung3id` INT NOT NULL DEFAULT 0,
  `parentid` INT,
  `variantenid` INT,
  `sendung3lsid` INT,
  `einkaufartikelpositionenid` INT,
  `fpmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpmengeinsendung` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `vdaschl` INT NOT NULL DEFAULT 0,
  `etyp` SMALLINT NOT NULL DEFAULT 0,
  `position` INT NOT NULL DEFAULT 0,
  `avolleposition` VARCHAR(255) NOT NULL DEFAULT '',
  `aartikelnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aartikelnummer2` VARCHAR(255) NOT NULL DEFAULT '',
  `abez1` VARCHAR(255) NOT NULL DEFAULT '',
  `abez2` VARCHAR(255) NOT NULL DEFAULT '',
  `asachnummerbackup` VARCHAR(255) NOT NULL DEFAULT '',
  `aaenderung` VARCHAR(255) NOT NULL DEFAULT '',
  `psnVon` INT NOT NULL DEFAULT 0,
  `psnBis` INT NOT NULL DEFAULT 0,
  `barchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `lagerplatzid` INT,
  `elabelkennung` SMALLINT NOT NULL DEFAULT 0,
  `fpmasse` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `datehaltbar` DATETIME,
  `akommentar` TEXT,
  `aBestellnummer` VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (`sendung3positionid`), KEY (`sendung3id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sendung3position2nummer` (
  `sendung3positionid` INT NOT NULL DEFAULT 0,
  `azeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `achargennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aseriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `fpmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `aversionsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `dateMHD` DATETIME,
  KEY (`sendung3positionid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Packmittelentnahmen und -rückgaben einer Verladung (Pakete/PackmittelLagerverwaltung.cs)
CREATE TABLE IF NOT EXISTS `packmittellagerentnahme` (
  `PackmittellagerentnahmeID` INT NOT NULL AUTO_INCREMENT,
  `Sendung3PositionID` INT NOT NULL DEFAULT 0,
  `VerladungID` INT,
  `aZeichnungsnummer` VARCHAR(255),
  `fpEKPGesamt` DECIMAL(18,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`PackmittellagerentnahmeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- VDA-Kundengruppen: jeder Kunde (kundeid) mit dem Kunden, der die Gruppe führt (masterid) (Pakete/VDAhelper.cs)
CREATE TABLE IF NOT EXISTS `vdamasterkunde` (
  `kundeid` INT NOT NULL,
  `masterid` INT NOT NULL,
  PRIMARY KEY (`kundeid`), KEY (`masterid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sachnummern der Kunden zu den Artikeln (VDA 4905/4913; Variante.cs, Sendung3Position.cs)
CREATE TABLE IF NOT EXISTS `vda4905artikelzuordnung` (
  `variantenID` INT NOT NULL,
  `kundenID` INT NOT NULL,
  `letzterAbruf` INT NOT NULL DEFAULT 0,
  `dateLetzterAbruf` DATETIME,
  `aSachnummerKunde` VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (`variantenID`, `kundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `VDA4905artikelzuordnung` AS SELECT * FROM `vda4905artikelzuordnung`', 'DO 0');

-- VDA-Kunden- und Lieferantennummern, unter denen der führende Kunde einer VDA-Gruppe geführt wird (Pakete/VDAhelper.cs)
CREATE TABLE IF NOT EXISTS `vda4905gpzuordnung` (
  `kundeID` INT NOT NULL,
  `kundennr` VARCHAR(255) NOT NULL DEFAULT '',
  `lieferantennr` VARCHAR(255) NOT NULL DEFAULT '',
  KEY (`kundeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `VDA4905gpzuordnung` AS SELECT * FROM `vda4905gpzuordnung`', 'DO 0');

-- VDA-4905-Übertragungsnummer je führendem Kunden (Pakete/VDAhelper.cs)
CREATE TABLE IF NOT EXISTS `vda4905uenummer` (
  `kundeID` INT NOT NULL,
  `uenummer` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- VDA-4913-Sendungsnummer je führendem Kunden und Jahr (Pakete/VDAhelper.cs, Verladung.cs)
CREATE TABLE IF NOT EXISTS `vda4913snum` (
  `kundeID` INT NOT NULL,
  `jahr` INT NOT NULL,
  `sendung` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundeID`, `jahr`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- VDA-4913-Übertragungsnummer je führendem Kunden (Pakete/VDAhelper.cs)
CREATE TABLE IF NOT EXISTS `vda4913uenum` (
  `kundeID` INT NOT NULL,
  `uenum` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
