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

-- Katalog des Berichtsgenerators: die Tabellen, die BenutzerlistenTabelle.AllowedTables anbietet und die Standardverknüpfungen
-- (StandardJoins, Kalkulation/Joins) über GetBenutzerlistenTabelle holen, je mit Anzeigenamen und Vorgabe-Alias; ihre Felder
-- (BenutzerlistenFeld.ListFields) sind die Spalten der Tabelle im Schema (diese Datei läuft als letzte), Anzeigename der
-- Spaltenname, Feldtyp (FeldTyp) aus dem Spaltentyp: 1 Text, 2 Zahl, 3 Datum, 4 Ja/Nein, 5 Ganzzahl.
INSERT IGNORE INTO `tabelle` (`TabelleID`, `aTabellenName`, `aBezeichnung`, `aAlias`) VALUES
  (1, 'angebotablehnungsgrund', 'Angebotsablehnungsgründe', 'aag'), (2, 'anrede', 'Anreden', 'anr'),
  (3, 'anschrift', 'Anschriften', 'a'), (4, 'ansprechpartner', 'Ansprechpartner', 'ap'),
  (5, 'ansprechpartnerkategorienzuordnung', 'Ansprechpartnerkategorien', 'apkz'), (6, 'artikelkategorienzuordnung', 'Artikelkategorien', 'akz'),
  (7, 'basisartikel', 'Basisartikel', 'ba'), (8, 'basisartikel_bilder', 'Artikelbilder', 'bab'),
  (9, 'bestellungartikelpositionen', 'Belegpositionen Verkauf', 'bap'), (10, 'bestellunglieferanschriften', 'Lieferanschriften', 'bla'),
  (11, 'buchung', 'Buchungen', 'b'), (12, 'buchungsperiode', 'Buchungsperioden', 'bp'), (13, 'buchungsvorgang', 'Buchungsvorgänge', 'bv'),
  (14, 'einkaufartikelpositionen', 'Belegpositionen', 'eap'), (15, 'einkaufbeleg', 'Belege', 'eb'),
  (16, 'einkauffaktor', 'Einkaufsfaktoren', 'ekf'), (17, 'kategorien', 'Kategorien', 'kat'), (18, 'kostenstelle', 'Kostenstellen', 'kst'),
  (19, 'kunden', 'Geschäftspartner', 'k'), (20, 'kundenkategorienzuordnung', 'Geschäftspartnerkategorien', 'agz'),
  (21, 'lagerbereich', 'Lagerbereiche', 'lb'), (22, 'lagereinrichtung', 'Lagereinrichtung', 'lagerein'),
  (23, 'lagereinzelobjekte', 'Lagereinzelobjekte', 'lageinobj'), (24, 'lagerort', 'Lagerorte', 'lo'),
  (25, 'lagerplanung', 'Lagerplanung', 'lagpl'), (26, 'lagerplatz', 'Lagerplätze', 'lpz'), (27, 'lagervariante', 'Lagerbestände', 'lv'),
  (28, 'land', 'Länder', 'l'), (29, 'lieferantenartikelkategorienzuordnung', 'Lieferantenartikelkategorien', 'lkz'),
  (30, 'lieferantenartikelstamm', 'Lieferantenartikel', 'las'), (31, 'personal', 'Personal', 'pers'),
  (32, 'ppseinheit', 'Einheiten', 'ppseinh'), (33, 'projekte', 'Projekte', 'proj'), (34, 'steuerschluessel', 'Steuerschlüssel', 'stschl'),
  (35, 'rabatte', 'Rabatte', 'rab'), (36, 'sprachtext', 'Texte', 'lt'), (37, 'technologie', 'Technologien', 't'),
  (38, 'techposition', 'Technologiepositionen', 'tp'), (39, 'techposmatzuordnung', 'Materialzuordnungen', 'tpmz'),
  (40, 'textzuordnung', 'Textzuordnungen', 'ltz'), (41, 'titel', 'Titel', 'atit'), (42, 'user', 'Benutzer', 'u'),
  (43, 'bereiche', 'Bereiche', 'ber'), (44, 'varianten', 'Artikel', 'var'), (45, 'vertreter', 'Vertreter', 'v'),
  (46, 'zahlungsbedingungen', 'Zahlungsbedingungen', 'zb');
INSERT INTO `datenbankfelder` (`TabelleID`, `eTyp`, `aFeld`, `aBezeichnung`)
  SELECT t.`TabelleID`,
    CASE WHEN c.`COLUMN_TYPE` = 'tinyint(1)' THEN 4
         WHEN c.`DATA_TYPE` IN ('tinyint', 'smallint', 'mediumint', 'int', 'bigint') THEN 5
         WHEN c.`DATA_TYPE` IN ('decimal', 'float', 'double') THEN 2
         WHEN c.`DATA_TYPE` IN ('date', 'datetime', 'timestamp', 'time') THEN 3
         ELSE 1 END,
    c.`COLUMN_NAME`, c.`COLUMN_NAME`
  FROM `tabelle` t JOIN information_schema.`COLUMNS` c ON c.`TABLE_SCHEMA` = DATABASE() AND c.`TABLE_NAME` = t.`aTabellenName`
  WHERE c.`DATA_TYPE` IN ('tinyint', 'smallint', 'mediumint', 'int', 'bigint', 'decimal', 'float', 'double', 'date', 'datetime',
    'timestamp', 'time', 'char', 'varchar', 'tinytext', 'text', 'mediumtext', 'longtext', 'enum')
    AND NOT EXISTS (SELECT 1 FROM `datenbankfelder` d WHERE d.`TabelleID` = t.`TabelleID` AND d.`aFeld` = c.`COLUMN_NAME`)
  ORDER BY t.`TabelleID`, c.`ORDINAL_POSITION`;
-- Aufzählungsfelder mit dem FeldTyp, über den der Querygenerator (FeldTypConverter) ihren Wert als Namen liefert; die
-- Mehrfachkalkulation liest so das EKP-Schema des Artikels
UPDATE `datenbankfelder` d JOIN `tabelle` t ON t.`TabelleID` = d.`TabelleID` JOIN (
    SELECT 'basisartikel' AS tab, 'eArtikelTyp' AS feld, 1009 AS typ UNION ALL SELECT 'basisartikel', 'eSerienNrVerw', 1007
    UNION ALL SELECT 'basisartikel', 'eChargenNrVerw', 1008 UNION ALL SELECT 'basisartikel', 'eEKPSchema', 1012
    UNION ALL SELECT 'basisartikel', 'eBruttoNetto', 1006 UNION ALL SELECT 'bestellungartikelpositionen', 'eSerienNrVerw', 1007
    UNION ALL SELECT 'bestellungartikelpositionen', 'eChargenNrVerw', 1008 UNION ALL SELECT 'bereiche', 'eNiederlassungstyp', 1013
    UNION ALL SELECT 'buchungsperiode', 'eStatus', 1010 UNION ALL SELECT 'einkaufbeleg', 'eBruttoNetto', 1006
    UNION ALL SELECT 'einkaufbeleg', 'eZahlungsart', 1003 UNION ALL SELECT 'kunden', 'eTyp', 1000 UNION ALL SELECT 'kunden', 'eStatus', 1001
    UNION ALL SELECT 'kunden', 'eLieferantenTyp', 1002 UNION ALL SELECT 'kunden', 'eZahlungsart', 1003
    UNION ALL SELECT 'kunden', 'eMehrwertsteuerBerechnungsart', 1004) f ON f.tab = t.`aTabellenName` AND f.feld = d.`aFeld`
  SET d.`eTyp` = f.typ;
-- Felder, deren Anzeigenamen der Querygenerator erkennt: "Belegtyp" (Bedingung auf den Belegtyp, FeldTyp 1005) und die
-- beiden Vertreter einer Belegposition (Verkauf und Einkauf), deren Bedingungen er mit ODER verknüpft (FeldTyp 104 Vertreter)
UPDATE `datenbankfelder` d JOIN `tabelle` t ON t.`TabelleID` = d.`TabelleID`
  SET d.`aBezeichnung` = 'Belegtyp', d.`eTyp` = 1005 WHERE t.`aTabellenName` = 'einkaufbeleg' AND d.`aFeld` = 'BelegTyp';
UPDATE `datenbankfelder` d JOIN `tabelle` t ON t.`TabelleID` = d.`TabelleID`
  SET d.`aBezeichnung` = CONCAT('Vertreter ', RIGHT(d.`aFeld`, 1)), d.`eTyp` = 104
  WHERE t.`aTabellenName` IN ('bestellungartikelpositionen', 'einkaufartikelpositionen') AND d.`aFeld` IN ('VertreterID1', 'VertreterID2');
