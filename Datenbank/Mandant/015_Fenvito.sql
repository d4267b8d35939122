-- Mandantendatenbank, Teil 015_Fenvito: Tabellen der Datenbankschicht, der Anmeldung, der Benutzer,
-- des Mandanten und der Stammdaten von 015. Spaltennamen aus Fenvito.Dal.Schema und dem SQL im Code,
-- Typen nach den Namensvorsilben (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl).
-- Die Dateien unter Datenbank/Mandant/ werden nacheinander in der leeren Mandantendatenbank ausgeführt.

CREATE TABLE IF NOT EXISTS `user` (
  `UserID` INT NOT NULL AUTO_INCREMENT,
  `AnschriftID` INT,
  `BereicheID` INT,
  `PersID` INT,
  `aUserName` VARCHAR(255),
  `aUsernummer` VARCHAR(255),
  `aName` VARCHAR(255),
  `aVName` VARCHAR(255),
  `aFunktion` VARCHAR(255),
  `aAbteilung` VARCHAR(255),
  `aVorTel` VARCHAR(255),
  `aTel` VARCHAR(255),
  `aFax` VARCHAR(255),
  `aVorHandy` VARCHAR(255),
  `aHandy` VARCHAR(255),
  `aEmail` VARCHAR(255),
  `dateAngelegt` DATETIME,
  `dateLtzAenderung` DATETIME,
  `bGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `CurrentIP` VARCHAR(255),
  `CurrentPort` INT,
  `bEingeloggt` TINYINT(1) NOT NULL DEFAULT 0,
  `dateEingeloggt` DATETIME,
  `Rechte_UsrGrpMnd` INT NOT NULL DEFAULT 0,
  `MenuVersID` INT NOT NULL DEFAULT 0,
  `MenuBitArray` BLOB,
  `blobRollenRechte` LONGBLOB,
  `logins` INT NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 1,
  `aSMTP_User` VARCHAR(255),
  `blobSMTP_Password` LONGBLOB,
  `eEmailBilder` INT,
  PRIMARY KEY (`UserID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sprache` (
  `glSprachID` INT NOT NULL AUTO_INCREMENT,
  `aSprache` VARCHAR(255),
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `ISO639_2B` VARCHAR(255),
  `csvDefaultCultureNames` VARCHAR(255),
  PRIMARY KEY (`glSprachID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bereiche` (
  `BereicheID` INT NOT NULL AUTO_INCREMENT,
  `typID` INT,
  `aBez` VARCHAR(255),
  `aBemerkung` TEXT,
  `lft` VARCHAR(255),
  `rgt` VARCHAR(255),
  `root` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `LeiterID` INT,
  `WerkbereichID` INT,
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `AnschriftID` INT,
  `WaehrungID` INT,
  `fpEnergietarif` DECIMAL(20,6),
  `eNiederlassungstyp` INT,
  `bEigeneAnschrift` TINYINT(1) NOT NULL DEFAULT 0,
  `aEmail` VARCHAR(255),
  `aWeb` VARCHAR(255),
  PRIMARY KEY (`BereicheID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- pps: der Bereich des Standardwerkbereichs 1 (009_PPS.sql): Werkbereich lädt sich mit seinem Bereich
INSERT INTO `bereiche` (`aBez`, `aBemerkung`, `WerkbereichID`, `lft`, `rgt`, `root`, `typID`, `WaehrungID`, `fpEnergietarif`, `eNiederlassungstyp`)
  SELECT 'Fertigung', '', 1, 1, 2, 1, 0, 0, 0, 0 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `bereiche` WHERE `WerkbereichID` = 1);

CREATE TABLE IF NOT EXISTS `benutzergruppen` (
  `GruppenID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  `aBeschreibung` TEXT,
  `blobRollenRechte` LONGBLOB,
  PRIMARY KEY (`GruppenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `benutzergruppenref` (
  `RootID` INT NOT NULL,
  `NodeID` INT,
  `blobRef` LONGBLOB,
  PRIMARY KEY (`RootID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `user_gruppen` (
  `UserID` INT NOT NULL,
  `GruppenID` INT NOT NULL,
  `blobRef` LONGBLOB,
  PRIMARY KEY (`UserID`, `GruppenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `menuliste` (
  `MenuVersID` INT NOT NULL AUTO_INCREMENT,
  `Liste` MEDIUMTEXT,
  PRIMARY KEY (`MenuVersID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `settingskey` (
  `SettingsKeyID` INT NOT NULL AUTO_INCREMENT,
  `aKey` VARCHAR(255),
  PRIMARY KEY (`SettingsKeyID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sequencers` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Name` VARCHAR(255),
  UNIQUE KEY `Name` (`Name`),
  `Value_I32` INT,
  `Value_I64` BIGINT,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `laufendenummern` (
  `aBez` VARCHAR(100) NOT NULL,
  `aBeschreibung` VARCHAR(255) NOT NULL DEFAULT '',
  `aWert` VARCHAR(100) NOT NULL DEFAULT '1',
  `bAlpha` TINYINT(1) NOT NULL DEFAULT 0,
  `bAllowAlpha` TINYINT(1) NOT NULL DEFAULT 0,
  `maxlen` INT NOT NULL DEFAULT 20,
  `eTyp` INT,
  `eKategorie` INT NOT NULL DEFAULT 0,
  `nummernindex` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`aBez`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `globalregistry` (
  `RegistryID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  `aValue` VARCHAR(255),
  `eGroup` INT,
  `UserID` INT,
  `DateTimeChanged` DATETIME,
  PRIMARY KEY (`RegistryID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lockedtables` (
  `LockedTableID` INT NOT NULL,
  `aTabelle` VARCHAR(255),
  `UserID` INT NOT NULL DEFAULT 0,
  `Version` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`LockedTableID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `history` (
  `HistoryID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `dateZeit` DATETIME,
  `eStatus` INT,
  `aFeld` VARCHAR(255),
  `aWert` TEXT,
  `eHistoryModul` INT NOT NULL DEFAULT 0,
  `DatensatzID` INT,
  PRIMARY KEY (`HistoryID`),
  KEY `Modul_Datensatz` (`eHistoryModul`, `DatensatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `anrede` (
  `AnredeID` INT NOT NULL AUTO_INCREMENT,
  `aAnrede` VARCHAR(255),
  `aBriefanrede` VARCHAR(255),
  `aTextAnrede` VARCHAR(255), -- Ansprechpartner.Reload
  `eGeschlecht` INT NOT NULL DEFAULT 4, -- fahrt1: Anrede.Laden/Save (Vorgabe Mehrzahl, wie die Klasse)
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0, -- fahrt1: Datensatzsperre der Anrede
  PRIMARY KEY (`AnredeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- wawischema: Anreden; die Standardansprechpartner der Partnervorlagen (012_WaWi.sql) tragen Anrede 1, und
-- Ansprechpartner.Reload liest einen Ansprechpartner nur mit seiner Anrede
INSERT IGNORE INTO `anrede` (`AnredeID`, `aAnrede`, `aBriefanrede`, `aTextAnrede`, `eGeschlecht`) VALUES
  (1, 'Firma', 'Sehr geehrte Damen und Herren', 'Firma', 4), (2, 'Frau', 'Sehr geehrte Frau', 'Frau', 1), (3, 'Herr', 'Sehr geehrter Herr', 'Herrn', 0);

CREATE TABLE IF NOT EXISTS `land` (
  `LandID` INT NOT NULL AUTO_INCREMENT,
  `SprachID` INT,
  `aLandname` VARCHAR(255) CHARACTER SET latin1 COLLATE latin1_german1_ci, -- Auswahllisten sortieren mit COLLATE latin1_german1_ci
  `aVorwahl` VARCHAR(255),
  `aKrzZeichen` VARCHAR(255),
  `WaehrungID` INT,
  `LandArtID` INT NOT NULL DEFAULT 0, -- Land.LoadFieldsRaw liest sie mit GetInt32; LandArt: 0 Inland, 1 EU, 2 EFTA, 3 Drittland
  `LandRegionID` INT NOT NULL DEFAULT 0,
  `BundeslandBezeichnungID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `blobFlagge` LONGBLOB,
  `aIntrastatKrzZeichen` VARCHAR(255),
  `Druckflags` TINYINT NOT NULL DEFAULT 0, -- Land.DruckFlags (sbyte, GetSByte): Bit 1 benutzerdefiniert
  `aLandnameENG` VARCHAR(255),
  `aLandnameSPA` VARCHAR(255),
  `aLandnameFRE` VARCHAR(255),
  `csvLangTags` VARCHAR(255),
  `aISO3166_A3` VARCHAR(255),
  `SwGuid` BINARY(16),
  `SwTimestamp` DATETIME(3),
  `SwJson` MEDIUMTEXT,
  PRIMARY KEY (`LandID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bundesland` (
  `BundID` INT NOT NULL AUTO_INCREMENT,
  `LandID` INT,
  `aBundname` VARCHAR(255) CHARACTER SET latin1 COLLATE latin1_german1_ci,
  `aIntrastatKuerzel` VARCHAR(255),
  `aBundnameENG` VARCHAR(255),
  `aBundnameSPA` VARCHAR(255),
  `aBundnameFRE` VARCHAR(255),
  `aISO3166` VARCHAR(255),
  `aERechnungKolumbienCode` VARCHAR(255),
  PRIMARY KEY (`BundID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ort` (
  `OrtID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `BundID` INT,
  `LandID` INT,
  `aOrt` VARCHAR(255),
  `aPLZ` VARCHAR(255),
  `aVorwahl` VARCHAR(255),
  `bBenutzerdefiniert` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bank` (
  `BankID` INT NOT NULL AUTO_INCREMENT,
  `aSWIFT` VARCHAR(255),
  `aBankname` VARCHAR(255),
  `aBLZ` VARCHAR(255),
  `AnschriftID` INT,
  `aVorwahl` VARCHAR(255),
  `aTelefon` VARCHAR(255),
  `aFax` VARCHAR(255),
  `aEMail` VARCHAR(255),
  `aWeb` VARCHAR(255),
  `aNotizen` TEXT,
  `aAnsprechpartner` VARCHAR(255),
  `BBID` INT,
  `BBFlag` VARCHAR(255),
  `Status` VARCHAR(255),
  `YearQrt` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `aNeueBLZ` VARCHAR(255),
  PRIMARY KEY (`BankID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kategorien` (
  `KategorienID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `lft` INT NOT NULL DEFAULT 0,
  `rgt` INT NOT NULL DEFAULT 0,
  `root` INT NOT NULL DEFAULT 0,
  `LieferantID` INT,
  `aFullSubPath` VARCHAR(255),
  `SwGuid` BINARY(16),
  `SwTimestamp` DATETIME(3),
  `SwJson` MEDIUMTEXT,
  PRIMARY KEY (`KategorienID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Je KategorieTyp die Wurzel des Baums (verschachtelte Menge): KategorienID und root sind die Nummer des Typs
-- (Kategorie.IsRoot, KategorieTreeView legt neue Gruppen unter der Wurzel des Typs an)
INSERT IGNORE INTO `kategorien` (`KategorienID`, `aBez`, `lft`, `rgt`, `root`) VALUES
  (1, 'Artikelkategorien', 1, 2, 1), (2, 'Kundenkategorien', 1, 2, 2), (3, 'Lieferantenkategorien', 1, 2, 3),
  (4, 'Herstellerkategorien', 1, 2, 4), (5, 'Interessentenkategorien', 1, 2, 5), (6, 'Eventkategorien', 1, 2, 6),
  (7, 'Formularkategorien', 1, 2, 7), (8, 'Tourkategorien', 1, 2, 8), (9, 'Personalkategorien', 1, 2, 9),
  (10, 'Stücklistenkategorien', 1, 2, 10), (1987, 'Artikeleingabemaskendesigner', 1, 2, 1987),
  (1988, 'Fahrzeugnutzungskategorien', 1, 2, 1988), (1989, 'Arbeitsgangkategorien', 1, 2, 1989),
  (1991, 'Schichtkategorien', 1, 2, 1991), (1992, 'Maschinenpooltypen', 1, 2, 1992), (1993, 'Arbeitskraftpooltypen', 1, 2, 1993),
  (1995, 'Arbeitskraftgruppentypen', 1, 2, 1995), (1996, 'Arbeitskrafttypen', 1, 2, 1996), (1997, 'Maschinentypen', 1, 2, 1997),
  (1998, 'Werkzeugtypen', 1, 2, 1998), (2000, 'Aufgabenkategorien', 1, 2, 2000);

CREATE TABLE IF NOT EXISTS `textmodul` (
  `GLTEXTMODULID` INT NOT NULL AUTO_INCREMENT,
  `ATEXTNR` VARCHAR(255),
  `ACODE` VARCHAR(255),
  `ABEZEICHNUNG` VARCHAR(255),
  `TexteID` INT,
  `AuthorID` INT, -- TextBaustein: der Anwender, der den Baustein anlegte
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`GLTEXTMODULID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Texte des Mandanten mit '' vorbelegt: Mandant liest sie mit GetString und arbeitet mit ihnen als Text (USt-IdNr., MandantXML)
CREATE TABLE IF NOT EXISTS `mandant` (
  `MandID` INT NOT NULL AUTO_INCREMENT,
  `aFirm1` VARCHAR(255) DEFAULT '',
  `aFirm2` VARCHAR(255) DEFAULT '',
  `aFirmenkurzbez` VARCHAR(255) DEFAULT '',
  `bFirmenKurzbezAnzeigen` TINYINT(1) NOT NULL DEFAULT 0,
  `AnschriftID` INT,
  `BankVerbindungenID` INT,
  `KredID` INT,
  `aVorwahl` VARCHAR(50) DEFAULT '',
  `aTelefon` VARCHAR(100) DEFAULT '',
  `aFax` VARCHAR(100) DEFAULT '',
  `aEMail` VARCHAR(255) DEFAULT '',
  `aWeb` VARCHAR(255) DEFAULT '',
  `aNotizen` TEXT DEFAULT '',
  `aVorstand1` VARCHAR(255) DEFAULT '',
  `aVorstand2` VARCHAR(255) DEFAULT '',
  `aSteuerNr` VARCHAR(100) DEFAULT '',
  `eSteuerNrArt` INT NOT NULL DEFAULT 0,
  `aUmstID` VARCHAR(100) DEFAULT '',
  `eUStIDArt` INT NOT NULL DEFAULT 0,
  `aWirtschaftsID` VARCHAR(100) DEFAULT '',
  `Wirtschaftstaetigkeit` INT,
  `aEORI` VARCHAR(100) DEFAULT '',
  `aGlaeubigerID` VARCHAR(100) DEFAULT '',
  `aHandelsregister` VARCHAR(255) DEFAULT '',
  `aTransportversicherung` VARCHAR(255) DEFAULT '',
  `eSteuerregelung` INT NOT NULL DEFAULT 0,
  `eSteuerzahlerTyp` INT NOT NULL DEFAULT 0,
  `bQStGewinnBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `bQStGwStBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `bQStMwStBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `aStrasse` VARCHAR(255) DEFAULT '',
  `aPLZ` VARCHAR(20) DEFAULT '',
  `aOrt` VARCHAR(255) DEFAULT '',
  `LandID` INT,
  `SprachID` INT,
  `WaehrungID` INT,
  `FinanzamtID` INT,
  `BUFA_Nr` INT NOT NULL DEFAULT -1,
  `KonfiguratorID` INT,
  `Einrichtungsstatus` INT NOT NULL DEFAULT 0,
  `aSMTP_Server` VARCHAR(255) DEFAULT '',
  `SMTP_Port` INT NOT NULL DEFAULT 0,
  `SMTP_Auth` INT NOT NULL DEFAULT 0,
  `aClientIDBasket` BLOB,
  `aEmailBasket` BLOB,
  `aGatekeeperIDBasket` BLOB,
  `aPasswortBasket` BLOB,
  `bShopwareAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `eShopwareVersion` INT NOT NULL DEFAULT 0,
  `aShopwareHost` VARCHAR(255),
  `ShopwarePort` INT,
  `aShopwareUri` VARCHAR(255),
  `aShopwareBenutzer` VARCHAR(255),
  `aShopwarePasswort` VARCHAR(255),
  `aShopwareAccessKey` VARCHAR(255),
  `aShopwareClientID` VARCHAR(255),
  `aShopwareClientSecret` VARCHAR(255),
  `fpShopwareImportIntervallMinuten` DECIMAL(15,4) NOT NULL DEFAULT 0,
  `fpShopwareZeitabweichungSekunden` DECIMAL(15,4) NOT NULL DEFAULT 0,
  `dateShopwareErstelldatumBestellung` DATETIME,
  `fpEnergieTarif` DECIMAL(15,4) NOT NULL DEFAULT 0,
  `timeOfflineBegin` DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
  `timeOfflineEnd` DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
  `blBild` MEDIUMBLOB,
  `bSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `aZephirVersion` VARCHAR(50),
  PRIMARY KEY (`MandID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mandantensprache` (
  `MandantenspracheID` INT NOT NULL AUTO_INCREMENT,
  `SprachID` INT,
  `aCultureName` VARCHAR(20),
  `ISO639_2B` VARCHAR(3),
  `aBezeichnung` TEXT,
  `Version` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`MandantenspracheID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `waehrung` (
  `WaehrungID` INT NOT NULL AUTO_INCREMENT,
  `aKuerzel` VARCHAR(10) CHARACTER SET latin1 COLLATE latin1_german1_ci,
  `aBezeichnung` VARCHAR(255),
  `fpKurs` DECIMAL(20,6),
  `bStandard` TINYINT(1) NOT NULL DEFAULT 0,
  `aWaehrung` VARCHAR(100) NOT NULL DEFAULT '',
  `Nachkommastellen` INT NOT NULL DEFAULT 2,
  `aWKZ` VARCHAR(10) NOT NULL DEFAULT '',
  `dateRefDatum` DATETIME,
  `dateAktDatum` DATETIME,
  PRIMARY KEY (`WaehrungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `profiles` (
  `ProfileID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `aName` VARCHAR(255),
  `aBezeichnung` TEXT,
  `aBeschreibung` TEXT,
  `bDefault` TINYINT(1),
  `bProtected` TINYINT(1) NOT NULL DEFAULT 0,
  `MandSprachID` INT,
  `HintergrundFarbe` INT NOT NULL DEFAULT 0,
  `BildID` INT,
  `LogoTransparenz` TINYINT UNSIGNED NOT NULL DEFAULT 70,
  `aAllgText` TEXT,
  `SearchDelay` INT NOT NULL DEFAULT 1000,
  `eTaskgroesse` INT NOT NULL DEFAULT 0,
  `ExportPfadERechnung` VARCHAR(255),
  `aEmailSignatur` TEXT,
  `bRechtschrKommunikation` TINYINT(1) NOT NULL DEFAULT 0,
  `bRechtschrBeschreibungen` TINYINT(1) NOT NULL DEFAULT 0,
  `bOFML` TINYINT(1) NOT NULL DEFAULT 0,
  `PConBasketEmail` BLOB,
  `PConBasketPasswort` BLOB,
  `PConBasketClientID` BLOB,
  `PConBasketGatekeeperID` BLOB,
  `PConBasketSessionID` VARCHAR(255),
  `PConBasketServiceURL` VARCHAR(255),
  `KonfiguratorID` INT,
  `bWebshop` TINYINT(1) NOT NULL DEFAULT 0,
  `aShopwareClientID` VARCHAR(255),
  `aShopwareClientSecret` VARCHAR(255),
  `aShopwareBenutzer` VARCHAR(255),
  `aShopwarePasswort` VARCHAR(255),
  `aPcIdHash` VARCHAR(255),
  `aTSP` VARCHAR(255),
  `aTapiExternModifizierer` VARCHAR(255),
  `bEnableTapiPopup` TINYINT(1) NOT NULL DEFAULT 1,
  `bAutoDocking` TINYINT(1) NOT NULL DEFAULT 0,
  `DockSeiteID` INT NOT NULL DEFAULT 3,
  `DockAbstand` INT NOT NULL DEFAULT 5,
  `bEmailanhangAutomatik` TINYINT(1) NOT NULL DEFAULT 0,
  `ScannerID` INT,
  `eNotificationLocation` INT,
  `bArAuswahlDialogErweitert` TINYINT(1) NOT NULL DEFAULT 0,
  `dateCreated` DATETIME,
  `dateModified` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProfileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dbverbindungen` (
  `ConnID` INT NOT NULL AUTO_INCREMENT,
  `aIP` VARCHAR(64),
  `UID` INT,
  `aHost` VARCHAR(255),
  `aComment` VARCHAR(255),
  `aUserName` VARCHAR(255),
  `dateLogin` DATETIME,
  `dateLogout` DATETIME,
  `MandantenspracheID` INT,
  `ThreadID` BIGINT,
  `Ticks` BIGINT,
  `UserID` INT,
  PRIMARY KEY (`ConnID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- SQL der Warenwirtschaft (ImportSperreHandler) nennt sie "dbVerbindungen"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `dbVerbindungen` AS SELECT * FROM `dbverbindungen`', 'DO 0');

-- Einstellungen je Anwender (Konfiguration: eine Zeile je UserID; fehlt sie, legt Konfiguration sie mit Vorgaben an und schreibt sie beim Speichern)
CREATE TABLE IF NOT EXISTS `userkonfig` (
  `UserID` INT NOT NULL,
  `DllLoader` TEXT,
  `aFaxdrucker` VARCHAR(255) NOT NULL DEFAULT '',
  `LetzteDokumentBewegung` INT NOT NULL DEFAULT 0,
  `LetztesFbFahrzeug` INT NOT NULL DEFAULT -1,
  `eNeuBelegTypVK` INT NOT NULL DEFAULT 0,
  `eNeuBelegTypEK` INT NOT NULL DEFAULT 0,
  `eNeuPositionsTyp` INT NOT NULL DEFAULT 0,
  `bImmerletztenBelegTypVK` TINYINT(1) NOT NULL DEFAULT 0,
  `bImmerletztenBelegTypEK` TINYINT(1) NOT NULL DEFAULT 0,
  `bImmerletztenPositionsTyp` TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (`UserID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lage, Größe und Teilerstand eines Fensters je Profil, Programmmodul (Fensterklasse) und Modus (ZephirFormSplitter.ProfilWindow)
CREATE TABLE IF NOT EXISTS `profilwindows` (
  `ProfilID` INT NOT NULL,
  `ProgrammModulID` INT NOT NULL,
  `eModus` INT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `NormalX` INT NOT NULL DEFAULT 0,
  `NormalY` INT NOT NULL DEFAULT 0,
  `NormalWidth` INT NOT NULL DEFAULT 0,
  `NormalHeight` INT NOT NULL DEFAULT 0,
  `NormalDetailWidth` INT NOT NULL DEFAULT 0,
  `eNormalSplitterStatus` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `MaximizedDetailWidth` INT NOT NULL DEFAULT 0,
  `eMaximizedSplitterStatus` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `eProfilWindowStatus` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProfilID`, `ProgrammModulID`, `eModus`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `belegnummern_pool` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `Nummer` BIGINT,
  `Belegnummer` VARCHAR(100),
  `Belegtyp` INT,
  `Jahr` INT,
  `DateAusgang` DATETIME,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `farbtabelle` (
  `FarbID` INT NOT NULL AUTO_INCREMENT,
  `ProfileID` INT,
  PRIMARY KEY (`FarbID`)
);

CREATE TABLE IF NOT EXISTS `tablechanged` (
  `TableName` VARCHAR(64) NOT NULL,
  `UserID` INT,
  `nVersion` INT NOT NULL DEFAULT 0,
  `datetimeChanged` DATETIME,
  PRIMARY KEY (`TableName`)
);

-- Textfelder mit '' vorbelegt: Anschrift, AnschriftXML und die Drucke lesen sie als Text und vergleichen mit ""
CREATE TABLE IF NOT EXISTS `anschrift` (
  `AnschriftID` INT NOT NULL AUTO_INCREMENT,
  `BundeslandID` INT,
  `LandID` INT,
  `aBundesland` VARCHAR(255) DEFAULT '',
  `aOrt` VARCHAR(255) DEFAULT '',
  `aPLZ` VARCHAR(255) DEFAULT '',
  `aPostfach` VARCHAR(255) DEFAULT '',
  `aStrasse` VARCHAR(255) DEFAULT '',
  `SwGuid` BINARY(16),
  `SwTimestamp` DATETIME(3),
  `SwJson` MEDIUMTEXT,
  PRIMARY KEY (`AnschriftID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- SQL der Warenwirtschaft (Partnersuche) nennt sie "Anschrift"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Anschrift` AS SELECT * FROM `anschrift`', 'DO 0');

-- Grunddaten eines leeren Mandanten: die eine Mandantenzeile mit ihrer Anschrift (Land Deutschland) und der Mandantensprache Deutsch, der Anwender admin.
-- Die LandIDs sind die Länderschlüssel, die der Code nennt: 4 Deutschland (Anschrift.Save, Intrastat, AnschriftControl),
-- 17 Belgien (AnschriftControl.Landgewechselt), 18 Luxemburg und 38 Österreich (Ortsauswahl ohne Auslandslizenz);
-- Vorwahl ohne "+" und "00" (ZephirTapi setzt "00" davor), Währung 1 (Euro).
INSERT IGNORE INTO `sprache` (`glSprachID`, `aSprache`, `ISO639_2B`) VALUES (1, 'Deutsch', 'ger');
INSERT IGNORE INTO `mandantensprache` (`MandantenspracheID`, `SprachID`, `aCultureName`, `ISO639_2B`) VALUES (1, 1, 'de-DE', 'ger');
INSERT IGNORE INTO `land` (`LandID`, `SprachID`, `aLandname`, `aLandnameENG`, `aLandnameSPA`, `aLandnameFRE`, `aVorwahl`, `aKrzZeichen`, `aIntrastatKrzZeichen`, `aISO3166_A3`, `WaehrungID`, `LandArtID`, `LandRegionID`, `Druckflags`) VALUES
  (4, 1, 'Deutschland', 'Germany', 'Alemania', 'Allemagne', '49', 'D', 'DE', 'DEU', 1, 0, 0, 0),
  (17, 1, 'Belgien', 'Belgium', 'Bélgica', 'Belgique', '32', 'B', 'BE', 'BEL', 1, 1, 0, 0),
  (18, 1, 'Luxemburg', 'Luxembourg', 'Luxemburgo', 'Luxembourg', '352', 'L', 'LU', 'LUX', 1, 1, 0, 0),
  (38, 1, 'Österreich', 'Austria', 'Austria', 'Autriche', '43', 'A', 'AT', 'AUT', 1, 1, 0, 0);
INSERT IGNORE INTO `anschrift` (`AnschriftID`, `LandID`) VALUES (1, 4);
INSERT IGNORE INTO `mandant` (`MandID`, `aFirm1`, `SprachID`, `AnschriftID`, `LandID`) VALUES (1, 'Mandant', 1, 1, 4);
-- der erste Anwender 'admin' (sein Datenbankkonto legt das Anlegen des Mandanten an, DatenbankManager.FügeRechteHinzu)
INSERT IGNORE INTO `anschrift` (`AnschriftID`, `LandID`) VALUES (2, 4);
-- seine Rollenrechte: jede Rolle mit RolleAccess.All, wie User.Read_User_Gruppen sie dem Standard-Administrator gibt,
-- geschrieben von Rolle.RollenToBlob (Version 1, unverschlüsselt; User.Save verschlüsselt sie beim ersten Speichern);
-- seine Benutzernummer 1, wie der Nummernkreis User sie dem ersten Anwender gibt (der App-Dienst meldet sie)
INSERT IGNORE INTO `user` (`UserID`, `aUserName`, `aUsernummer`, `eTyp`, `AnschriftID`, `blobRollenRechte`) VALUES (1, 'admin', '1', 1, 2,
  X'ACDC0100000F80030F8A030F8B030F8C030F8D030F8E030F8F030F80010F81010F82010F8A010F8B010F8C010F8D010F8E010F8F010F90010F91010F92010F93010F94010F9F010FA0010FA1010FA2010FA3010FA4010FA5010FA6010FB2010FB3010FB4010FB5010FB6010FB7010FB8010FB9010FBA010FC6010FC7010FC8010FC9010FCB010FCC010FCE010FCF010F00040F01040F0A040F17040F0B040F0C040F0D040F0E040F0F040F1A040F19040F10040F18040F11040F12040F13040F1B040F14040F15040F16040F80020F81020F8A020F8B020F8C020F9E020F9F020FA0020FB2020FB3020FB4020FB5020FB6020FB7020FB8020FC6020FC7020FC8020FC9020FCA020FCB020FCC020FCD020FD7020FD9020FDA020FDB020FDC020FDD020FDE020FDF020FE0020FEE020FEF020FF0020FF1020FF2020FF3020FF4020F03030F05030F04030F06030F07030F16030F17030F18030F1D030F19030F1A030F1B030F1C030F1E030F1F030F08030F01060F0B060F0C060F00020F01020F0A020F0B020F0C020F0D020F0E020F0F020F10020F11020F12020F0A030F0B030F0C030F0D030F12030FCA010F81050F0E030F10030F11030F81040F8A040F8B040F8B060F0A050F0B050F0C050F01010F0A010F0B010F0C010F0D010F0E010F0F010F10010F');
-- die Sperrzeilen der Benutzergruppen-Tabellen (LockedTable, Gruppe): frei (UserID 0), Version 0
INSERT IGNORE INTO `lockedtables` (`LockedTableID`, `aTabelle`, `UserID`, `Version`) VALUES
  (1, 'user_gruppen', 0, 0), (2, 'benutzergruppen', 0, 0), (3, 'benutzergruppenref', 0, 0);

-- Mehrsprachige Texte (MehrsprachenText, z.B. der Transportarten: Texte je Sprache unter einer TexteID aus textzuordnung)
CREATE TABLE IF NOT EXISTS `textzuordnung` (
  `TextzuordnungID` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`TextzuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sprachtext` (
  `TexteID` INT NOT NULL,
  `SprachID` INT NOT NULL,
  `aText` TEXT,
  `eMehrsprachentextmodus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`TexteID`, `SprachID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Schriftvoreinstellungen, die MehrsprachenText beim Anlegen liest (ohne Zeile gelten die eingebauten Vorgaben)
CREATE TABLE IF NOT EXISTS `schriftartvoreinstellungen` (
  `SchriftartVoreinstellungsTypID` INT NOT NULL,
  `FontSize` INT NOT NULL DEFAULT 11,
  `SchriftFarbe` INT NOT NULL DEFAULT 0,
  `aFontFamily` VARCHAR(255),
  `UserID` INT
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- fahrt1: Synapsen (Customizing): Erweiterungen je Modul/Formular/Methode, die PluginLader lädt (Telefonie)
CREATE TABLE IF NOT EXISTS `synapse` (
  `SynapseID` INT NOT NULL AUTO_INCREMENT,
  `aModul` VARCHAR(255),
  `aFormular` VARCHAR(255),
  `aMethode` VARCHAR(255),
  `aPfad` VARCHAR(255),
  `aKlasse` VARCHAR(255),
  `aBeschreibung` VARCHAR(255),
  `aNecessaryInterface` VARCHAR(255),
  `bEnabled` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`SynapseID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
