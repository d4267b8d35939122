-- Mandantendatenbank, Teil 012_WaWi (Geschäftspartner): Provisionsgruppen und ihre Staffeleinträge, Verkaufsgebiete,
-- Kundenbewertung, Vertreter und ihre Provisionen, Marketing-Kontakte, Auswertungsperioden der Rechnungsbücher.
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

-- Vertreter und ihre Provisionen (ProvisionsgruppenModul): Konditionen, zugeordnete Belege, berechnete Provisionen,
-- Berechnungsperioden. Spalten aus dem SQL und den Lese-/Speichermethoden im Code; was GetDecimal/GetInt32 liest, ist
-- NOT NULL.
CREATE TABLE IF NOT EXISTS `vertreter` (
  `VertreterID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` VARCHAR(20),
  `aName` VARCHAR(255) NOT NULL DEFAULT '',
  `eVertreterTyp` INT NOT NULL DEFAULT 0,
  `eMargenbasis` INT NOT NULL DEFAULT 0,
  `fremdID` INT,
  `afremdnummer` VARCHAR(255),
  `anschriftID` INT,
  `aNotiz` TEXT,
  `kostenstelleID` INT,
  `kostentraegerID` INT,
  `Direkt_ProvGrID` INT,
  `fpMindestUmsatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `dateEintritt` DATETIME,
  `dateAustritt` DATETIME,
  `dateBerechnenBis` DATETIME,
  `fpGesamtprovision` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGebuchteprovision` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProvisionAufMarge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProvisionAufRohgewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProvisionAufUmsatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMargeDirekt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtumsatz_Direkt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohgewinn_Direkt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`VertreterID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vertreterkonditionen` (
  `VertreterkonditionID` INT NOT NULL AUTO_INCREMENT,
  `VertreterID` INT,
  `eArt` INT NOT NULL DEFAULT 0,
  `ObjektVonID` INT,
  `ObjektBisID` INT,
  `aObjektVon` VARCHAR(255),
  `aObjektBis` VARCHAR(255),
  `eVerknuepfung` INT NOT NULL DEFAULT 0,
  `ProvisionsgruppenID` INT,
  `fpGesamtumsatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohgewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMarge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `BetreuerID1` INT,
  `BetreuerID2` INT,
  `UserID1` INT,
  `UserID2` INT,
  PRIMARY KEY (`VertreterkonditionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vertreterbelege` (
  `BelegeID` INT NOT NULL AUTO_INCREMENT,
  `VertreterID` INT NOT NULL DEFAULT 0,
  `VertreterKonditionID` INT,
  `Belegnummer` INT NOT NULL DEFAULT 0,
  `kundennummer` INT NOT NULL DEFAULT 0,
  `kundenname` VARCHAR(255),
  `Positionsnummer` INT NOT NULL DEFAULT 0,
  `ePositionTyp` INT NOT NULL DEFAULT 0,
  `eHerkunft` INT NOT NULL DEFAULT 0,
  `fpUmsatz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohgewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMarge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateBuchung` DATETIME,
  `datezahlung` DATETIME,
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `aObjekt` VARCHAR(255),
  `Anteil` INT NOT NULL DEFAULT 0,
  `FremdID` INT,
  `UrsprBelegID` INT,
  PRIMARY KEY (`BelegeID`),
  KEY (`VertreterID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vertreterprovision` (
  `VertreterprovisionID` INT NOT NULL AUTO_INCREMENT,
  `VertreterID` INT,
  `aProGruppe` VARCHAR(255),
  `aProvisionArt` VARCHAR(255),
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `eProvisionBasis` INT NOT NULL DEFAULT 0,
  `ProvisionberechnungperiodeID` INT,
  `fpProvision` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBerechnungsbetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProvProz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragvon` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragbis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateBuchung` DATETIME,
  PRIMARY KEY (`VertreterprovisionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vertreterprovisionberechnungperiode` (
  `ProvisionberechnungperiodeID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `monatAnfang` INT NOT NULL DEFAULT 0,
  `monatEnde` INT NOT NULL DEFAULT 0,
  `jahrAnfang` INT NOT NULL DEFAULT 0,
  `jahrEnde` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProvisionberechnungperiodeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Marketing: Kontakte mit Geschäftspartnern (MarketingModul.Kontakt), ihre Kontaktarten (aKontaktart als ZJson-Text) und die Einträge des Postbuchs, auf die ein Kontakt verweist (Spalten aus
-- Fenvito.Dal.Schema.PosteintraegeTable, Typen nach den Namensvorsilben). Uhrzeit und Dauer schreibt der Code als Text "hh:mm".
CREATE TABLE IF NOT EXISTS `kontaktart` (
  `KontaktartID` INT NOT NULL AUTO_INCREMENT,
  `aKontaktart` TEXT,
  PRIMARY KEY (`KontaktartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Kontaktart 1 erhält jeder neue Kontakt (und ein Brief ohne eigene Art), "E-Mail" jeder Kontakt aus dem Mailversand
-- (EMailFormular); Telefonat und Besuch zum Erfassen
INSERT IGNORE INTO `kontaktart` (`KontaktartID`, `aKontaktart`) VALUES (1, 'Brief'), (2, 'E-Mail'), (3, 'Telefonat'), (4, 'Besuch');

-- Einstellungssatz Marketing/Projekte (marketingeinrichtung aus 006_Personal.sql: MarketingEinrichtung lädt Satz 1, der
-- Mailversand liest BelegeInKontakteArchivieren aus ihm)
INSERT IGNORE INTO `marketingeinrichtung` (`MarketingeinrichtungID`, `TicketAdresse`) VALUES (1, '');

CREATE TABLE IF NOT EXISTS `kontakte` (
  `KontaktID` INT NOT NULL AUTO_INCREMENT,
  `KontaktartID` INT NOT NULL DEFAULT 1,
  `BearbeiterID` INT,
  `TeilnehmerID` INT,
  `eTeilnehmerTyp` INT NOT NULL DEFAULT 0,
  `AnsprechID` INT,
  `ProjektID` INT,
  `aBeleg` VARCHAR(255),
  `aBetreff` VARCHAR(255),
  `aBemerkungen` TEXT,
  `dateDatum` DATETIME,
  `DateUhrzeit` TIME,
  `timeDauer` TIME,
  `aFirma` VARCHAR(255),
  `aAnsprechpartner` VARCHAR(255),
  `aAnhang` TEXT,
  `bGesendet` TINYINT(1) NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KontaktID`),
  KEY (`TeilnehmerID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `posteintraege` (
  `PosteintragID` BIGINT UNSIGNED NOT NULL AUTO_INCREMENT,
  `PostbuchID` BIGINT UNSIGNED,
  `bBestaetigt` TINYINT(1) NOT NULL DEFAULT 0,
  `ePosttyp` INT NOT NULL DEFAULT 0,
  `dateDatum` DATE,
  `aAnsprechpartner` VARCHAR(100),
  `eAdresstyp` INT NOT NULL DEFAULT 0,
  `aFirma` VARCHAR(110),
  `AnschriftID` INT,
  `PostdokumenttypID` BIGINT UNSIGNED,
  `aIhrZeichen` VARCHAR(40),
  `aUnserZeichen` VARCHAR(40),
  `aBetreff` VARCHAR(80),
  `aInhalt` TEXT,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `Soforteintrag` TINYINT(1) NOT NULL DEFAULT 0,
  `bSichtbar` TINYINT(1) NOT NULL DEFAULT 0,
  `aEmail` VARCHAR(255),
  `KontaktID` INT,
  PRIMARY KEY (`PosteintragID`),
  KEY (`KontaktID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kategorien der Geschäftspartner und Ansprechpartner (KategorieListe: Zuordnungstabelle mit KategorienID);
-- Spalten aus Fenvito.Dal.Schema (Kunden-, AnsprechpartnerkategorienzuordnungTable).
CREATE TABLE IF NOT EXISTS `kundenkategorienzuordnung` (
  `KundenID` INT NOT NULL,
  `KategorienID` INT NOT NULL,
  PRIMARY KEY (`KundenID`, `KategorienID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ansprechpartnerkategorienzuordnung` (
  `AnspID` INT NOT NULL,
  `KategorienID` INT NOT NULL,
  PRIMARY KEY (`AnspID`, `KategorienID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kundenbewertung (Lieferantenbewertung über Bestellungen): Bewertungsintervalle, Merkmale und ihre Ausprägungen.
-- Spalten aus dem SQL in Daten/Wawi/Geschäftspartner/Kundenbewertung.
CREATE TABLE IF NOT EXISTS `kundenbewertung` (
  `kundenbewertungID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `von` DECIMAL(20,6),
  `bis` DECIMAL(20,6),
  `bsichtbar` TINYINT(1) NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundenbewertungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kundenbewertungmerkmal` (
  `kundenbewertungmerkmalID` INT NOT NULL AUTO_INCREMENT,
  `aBez` TEXT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`kundenbewertungmerkmalID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kundenbewertungauspraegung` (
  `kundenbewertungauspraegungID` INT NOT NULL AUTO_INCREMENT,
  `kundenbewertungmerkmalID` INT,
  `aBez` TEXT,
  `punktzahl` DECIMAL(20,6),
  PRIMARY KEY (`kundenbewertungauspraegungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Die Maske ändert Intervalle, Merkmale und Ausprägungen nur (Save schreibt UPDATE je ID). Die Merkmale (eTyp: Merkmalart
-- 0 Werktreue, 1 Termintreue, 2 Mengentreue) und die Ausprägungen 1 bis 10, denen Kundenbewertungsdatensatz je eine
-- Zählung zuordnet (1-3 Werktreue, 4-6 Termintreue, 7-10 Mengentreue); das Ergebnis eines Lieferanten ist die Summe der
-- mittleren Punktzahl je Merkmal (0 bis 300), das Intervall seine ABC-Klasse.
INSERT IGNORE INTO `kundenbewertungmerkmal` (`kundenbewertungmerkmalID`, `aBez`, `eTyp`) VALUES
  (1, 'Werktreue', 0), (2, 'Termintreue', 1), (3, 'Mengentreue', 2);
INSERT IGNORE INTO `kundenbewertungauspraegung` (`kundenbewertungauspraegungID`, `kundenbewertungmerkmalID`, `aBez`, `punktzahl`) VALUES
  (1, 1, 'werktreu', 100), (2, 1, 'mit Retoure', 0), (3, 1, 'mit Gutschrift', 0),
  (4, 2, 'pünktlich', 100), (5, 2, 'bis 5 Arbeitstage Abweichung', 50), (6, 2, 'mehr als 5 Arbeitstage verspätet', 0),
  (7, 3, 'Menge vollständig', 100), (8, 3, 'Überlieferung', 50), (9, 3, 'Unterlieferung', 50), (10, 3, 'Fehlmenge, mehr als 5 Arbeitstage verspätet', 0);
INSERT IGNORE INTO `kundenbewertung` (`kundenbewertungID`, `aBez`, `von`, `bis`, `bsichtbar`, `eTyp`) VALUES
  (1, 'A', 250, 300, 1, 0), (2, 'B', 150, 249.99, 1, 0), (3, 'C', 0, 149.99, 1, 0);

-- Verlauf der Fälligkeiten einer Bestellposition (BasisArtikelPosition, HistoryControl); die Kundenbewertung liest den ersten.
CREATE TABLE IF NOT EXISTS `datehistory` (
  `HistoryID` INT NOT NULL AUTO_INCREMENT,
  `dateZeit` DATETIME,
  `datefaellig` DATETIME,
  `PositionsID` INT,
  PRIMARY KEY (`HistoryID`),
  KEY (`PositionsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Rechnungsbücher: Auswertungsperioden, in denen die Rechnungen verbucht werden (WaWiAuswertungsPeriode).
CREATE TABLE IF NOT EXISTS `wawiauswertungsperiode` (
  `WaWiAuswertungsPeriodeID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `monatAnfang` INT NOT NULL DEFAULT 0,
  `monatEnde` INT NOT NULL DEFAULT 0,
  `jahrAnfang` INT NOT NULL DEFAULT 0,
  `jahrEnde` INT NOT NULL DEFAULT 0,
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`WaWiAuswertungsPeriodeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Der Code schreibt die Tabellen auch als "Provisionsgruppen"/"ProvisionsgruppenEintrag"/"Verkaufsgebiete"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Provisionsgruppen` AS SELECT * FROM `provisionsgruppen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ProvisionsgruppenEintrag` AS SELECT * FROM `provisionsgruppeneintrag`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `KundenKategorienzuordnung` AS SELECT * FROM `kundenkategorienzuordnung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Vertreter` AS SELECT * FROM `vertreter`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Vertreterprovisionberechnungperiode` AS SELECT * FROM `vertreterprovisionberechnungperiode`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `WaWiAuswertungsPeriode` AS SELECT * FROM `wawiauswertungsperiode`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Verkaufsgebiete` AS SELECT * FROM `verkaufsgebiete`', 'DO 0');

-- Kontakt.Delete löst die Briefe vom Kontakt (KontaktID leer, bKontakte=0)
ALTER TABLE `briefdokumente` ADD COLUMN IF NOT EXISTS `KontaktID` INT, ADD COLUMN IF NOT EXISTS `bKontakte` TINYINT(1) NOT NULL DEFAULT 0;
