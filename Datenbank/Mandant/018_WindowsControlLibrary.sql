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

-- Reihenfolge der Registerkarten eines Fensters je Profil (MdiToolbarForm/FenvitoTabControl; Profile kopiert sie).
-- Spalten aus Fenvito.Dal.Schema.TabcontrolorderTable
CREATE TABLE IF NOT EXISTS `tabcontrolorder` (
  `aTabControlGuid` VARCHAR(255) NOT NULL,
  `Tabindex` INT NOT NULL,
  `aTabPage` VARCHAR(255),
  `ProfileID` INT NOT NULL,
  PRIMARY KEY (`aTabControlGuid`, `Tabindex`, `ProfileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kreditkarten (KreditkartenEintragFormular/-SuchPanel, Fenvito Kreditkarten): eine Menge je Geschäftspartner oder
-- Mandant (kreditkarten), ihre Karten (kreditkarte) und die Kartenfirmen der Auswahlliste
CREATE TABLE IF NOT EXISTS `kreditkartenfirma` (
  `KredFirmID` INT NOT NULL AUTO_INCREMENT,
  `aKredName` VARCHAR(255),
  PRIMARY KEY (`KredFirmID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO `kreditkartenfirma` (`KredFirmID`, `aKredName`) VALUES
  (1, 'American Express'), (2, 'Diners Club'), (3, 'Mastercard'), (4, 'Visa');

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

-- Dokumentenpfade je Bereich (DocPfad, DokPfadFormular): eine Zeile mit den Stammordnern der Dateiablage
CREATE TABLE IF NOT EXISTS `dokumentenpfade` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Allgemein` VARCHAR(255), `Kunden` VARCHAR(255), `Lieferanten` VARCHAR(255), `Artikel` VARCHAR(255),
  `Mandanten` VARCHAR(255), `Personal` VARCHAR(255), `Leiharbeiter` VARCHAR(255), `Projekte` VARCHAR(255),
  `Planung` VARCHAR(255), `Postbuch` VARCHAR(255), `Briefe` VARCHAR(255), `Aktionen` VARCHAR(255),
  `PPS_Ressourcen` VARCHAR(255), `PPS_AG` VARCHAR(255), `PPS_Fertigung` VARCHAR(255), `Import` VARCHAR(255),
  `Vertraege_Einkauf` VARCHAR(255), `Vertraege_Verkauf` VARCHAR(255), `Anlagengut` VARCHAR(255),
  `Pruefauftraege` VARCHAR(255), `Pruefplaene` VARCHAR(255), `Rechnungswesen` VARCHAR(255),
  `belegeinrichtung` VARCHAR(255), `Technologie` VARCHAR(255),
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Baumstrukturen als verschachtelte Mengen (Struktur, StrukturTreeView); je StrukturTyp eine Wurzel, deren
-- StrukturTypID die Nummer des Typs ist (root der Knoten)
CREATE TABLE IF NOT EXISTS `strukturtyp` (
  `StrukturTypID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` TEXT,
  `lft` INT NOT NULL,
  `rgt` INT NOT NULL,
  `root` INT NOT NULL,
  PRIMARY KEY (`StrukturTypID`),
  KEY `root` (`root`, `lft`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 AUTO_INCREMENT=2000;

INSERT IGNORE INTO `strukturtyp` (`StrukturTypID`, `aBezeichnung`, `lft`, `rgt`, `root`) VALUES
  (1988, 'Fahrzeugnutzungsstruktur', 1, 2, 1988), (1989, 'Arbeitsgangstruktur', 1, 2, 1989), (1990, 'Materialstruktur', 1, 2, 1990),
  (1991, 'Schichtstruktur', 1, 2, 1991), (1994, 'Stücklistenstruktur', 1, 2, 1994);

-- Bezeichnung der Bundesländer eines Landes (Einzahl/Mehrzahl; Anschriftseingabe, Länder).
-- Spalten aus Fenvito.Dal.Schema.BundeslandbezeichnungTable
CREATE TABLE IF NOT EXISTS `bundeslandbezeichnung` (
  `BundeslandBezeichnungID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnungEinzahl` VARCHAR(255),
  `aBezeichnungMehrzahl` VARCHAR(255),
  PRIMARY KEY (`BundeslandBezeichnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zusätzliche Kürzel einer Einheit (EinheitenZusatzKürzel, Einheiten-Dialoge; Zeichen als Sprach-JSON)
CREATE TABLE IF NOT EXISTS `ppseinheitzusatzeichen` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `aEinheitenzeichen` TEXT,
  `EinheitID` INT,
  PRIMARY KEY (`ID`),
  KEY `EinheitID` (`EinheitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Menüliste 1: das Menü des Hauptfensters (Forms._Main.Hauptfenster) in der Kurzform von MenuVerwaltung.BuildMenuList;
-- auf sie beziehen sich die Menürechte (user.MenuBitArray), die MenuVerwaltung.Save mit MenuVersID 1 schreibt
INSERT IGNORE INTO `menuliste` (`MenuVersID`, `Liste`) VALUES (1, 'Datei>\nBeenden<\nStammdaten>\nBanken\nFinanzämter\nWährungen\nKategorien<\nDokumente>\nDokumentenverwaltung\nDokumentpfade<\nFormulare>\nSchnelldruck-Einrichtung\nSteuercodes<\nVerwaltung>\nBenutzerverwaltung\nMandant\nLizenzen\nEinstellungen exportieren<\n?>\necoDMS-Farbcodes<\nFenster>\nÜberlappend\nNebeneinander<');
