-- Mandantendatenbank, Teil 009 PPS: Änderungsprotokoll und Spezialberichte. Spaltennamen aus dem Code
-- (History.SaveLogInfo, Spezialbericht, FaWerkbereichBericht) und Fenvito.Dal.Schema.LoggingtabelleTable.

CREATE TABLE IF NOT EXISTS `loggingtabelle` (
  `LogID` INT NOT NULL AUTO_INCREMENT,
  `aUserName` VARCHAR(255),
  `dateDatum` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `TabellenID` INT NOT NULL DEFAULT 0,
  `DatensatzID` INT NOT NULL DEFAULT 0,
  `aBemerkung` TEXT,
  PRIMARY KEY (`LogID`),
  KEY `Datensatz` (`TabellenID`, `DatensatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- die Abfragen des PPS schreiben den Namen gemischt (FROM LoggingTabelle); nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `LoggingTabelle` AS SELECT * FROM `loggingtabelle`', 'DO 0');

CREATE TABLE IF NOT EXISTS `spezialberichte` (
  `SpezialberichtID` INT NOT NULL AUTO_INCREMENT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`SpezialberichtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fertigungsauftragfortschrittberichte` (
  `BerichtID` INT NOT NULL,
  `FortschrittVon` INT NOT NULL DEFAULT 0,
  `FortschrittBis` INT NOT NULL DEFAULT 0,
  `dateLieferterminVon` DATETIME,
  `dateLieferterminBis` DATETIME,
  PRIMARY KEY (`BerichtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- die Filterlisten gehen mit dem Kopfsatz (FaWerkbereichBericht.DeleteReport löscht nur ihn)
CREATE TABLE IF NOT EXISTS `fertigungsauftragfortschrittberichtkunden` (
  `BerichtID` INT NOT NULL,
  `KundenID` INT NOT NULL,
  PRIMARY KEY (`BerichtID`, `KundenID`),
  FOREIGN KEY (`BerichtID`) REFERENCES `fertigungsauftragfortschrittberichte` (`BerichtID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fertigungsauftragfortschrittberichtartikel` (
  `BerichtID` INT NOT NULL,
  `ArtikelID` INT NOT NULL,
  PRIMARY KEY (`BerichtID`, `ArtikelID`),
  FOREIGN KEY (`BerichtID`) REFERENCES `fertigungsauftragfortschrittberichte` (`BerichtID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fertigungsauftragfortschrittberichtwerkbereiche` (
  `BerichtID` INT NOT NULL,
  `WerkbereichID` INT NOT NULL,
  PRIMARY KEY (`BerichtID`, `WerkbereichID`),
  FOREIGN KEY (`BerichtID`) REFERENCES `fertigungsauftragfortschrittberichte` (`BerichtID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ausschussgründe (Ausschussgrund.Save/Laden); der Code ist eindeutig (Doppelter Code -> ZephirDuplicateEntryException)
CREATE TABLE IF NOT EXISTS `ausschussgrund` (
  `AusschussgrundID` INT NOT NULL AUTO_INCREMENT,
  `aCode` VARCHAR(50),
  `aBez` VARCHAR(255),
  `aText` TEXT,
  `TexteID` INT,
  `spAGTexteID` INT,
  PRIMARY KEY (`AusschussgrundID`),
  UNIQUE KEY `aCode` (`aCode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Werkbereiche (Organisationseinheiten/Werkbereich); die Nummer ist eindeutig, die Bezeichnung kommt vom verknüpften Bereich (bereiche.WerkbereichID)
CREATE TABLE IF NOT EXISTS `werkbereich` (
  `WerkbereichID` INT NOT NULL AUTO_INCREMENT,
  `aWerkBereichNummer` VARCHAR(100),
  `aMatchCode` VARCHAR(255),
  `aBeschreibung` TEXT,
  `dateErstelltAm` DATETIME,
  `dateLetzteAenderung` DATETIME,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `bStandardwerkbereich` TINYINT(1) NOT NULL DEFAULT 0,
  `fpFlaechenKostenProQm` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`WerkbereichID`),
  UNIQUE KEY `aWerkBereichNummer` (`aWerkBereichNummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- der Standardwerkbereich (Werkbereich.GetStandardwerkbereich, neue Maschinen; eine neue Arbeitskraft ohne Werkbereich ihres
-- Bereichs bekommt Werkbereich 1); seine Bezeichnung trägt sein Bereich (015_Fenvito.sql, bereiche entsteht erst dort)
INSERT IGNORE INTO `werkbereich` (`WerkbereichID`, `aWerkBereichNummer`, `aMatchCode`, `bStandardwerkbereich`, `dateErstelltAm`, `dateLetzteAenderung`)
  VALUES (1, '1', 'Fertigung', 1, '2026-01-01', '2026-01-01');

-- Kopf aller Ressourcen (Arbeitskraft, Maschine, Werkzeug, Pool): TypID ist der FapTyp, RessourcenID die ID in der
-- Tabelle des Typs, eStatus der RessourcenStatus (3 = inaktiv); Arbeitskraft.Load, Maschine.Save, PersonalBase.CheckPpsArbeitskraft
CREATE TABLE IF NOT EXISTS `ressourcenheader` (
  `RessourcenHeaderID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenID` INT,
  `TypID` INT NOT NULL DEFAULT 0,
  `aNummer` VARCHAR(100),
  `aBezeichnung` TEXT,
  `aMatchCode` TEXT,
  `eStatus` INT NOT NULL DEFAULT 0,
  `WerkbereichID` INT,
  `dateAngelegtAm` DATETIME,
  `dateLetzteAenderung` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`RessourcenHeaderID`),
  KEY `Typ` (`TypID`, `RessourcenID`),
  KEY `aNummer` (`aNummer`),
  -- jeder Typ zählt seine Nummern selbst (LaufnummerAlpha mit TypID); eine vergebene Nummer weisen Maschine/Pool.Save
  -- erst am Fehler der Datenbank ab ("Die Maschinennummer ist bereits vergeben.")
  UNIQUE KEY `TypNummer` (`TypID`, `aNummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Maschinen- und Arbeitskraftpools (PoolBase: Kopf in ressourcenheader, RessourcenID = PoolID) und ihre Mitglieder
-- (poolZuo: Maschinenpool.FillPoolWithItsMembers, PoolBase.AnzahlMember); Spalten aus Fenvito.Dal.Schema.Poolressourcen/Poolzuo
CREATE TABLE IF NOT EXISTS `poolressourcen` (
  `PoolID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenHeaderID` INT,
  `eFakturierung` INT NOT NULL DEFAULT 0,
  `eVerwendung` INT NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `aBemerkung` TEXT,
  `eBerechnung` INT NOT NULL DEFAULT 0,
  `ePlanung` INT NOT NULL DEFAULT 1,
  `eResUntertyp` INT,
  PRIMARY KEY (`PoolID`),
  KEY (`RessourcenHeaderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `poolzuo` (
  `RessourcenHeaderID` INT NOT NULL,
  `PoolID` INT NOT NULL,
  PRIMARY KEY (`RessourcenHeaderID`, `PoolID`),
  KEY (`PoolID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kostendaten einer Ressource (Arbeitskraft/Maschine/Werkzeug.Save)
CREATE TABLE IF NOT EXISTS `ressourcendetaildatensatz` (
  `RessourcenDetailID` INT NOT NULL AUTO_INCREMENT,
  `eStatus` INT NOT NULL DEFAULT 0,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `fpKostenFix` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRuestkosten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStueckkosten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`RessourcenDetailID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Arbeitskraft des PPS zu einem Mitarbeiter (PersID), Leiharbeiter oder externen Lieferanten (Fenvito.Dal.Schema.ArbeitskraftTable)
CREATE TABLE IF NOT EXISTS `arbeitskraft` (
  `ArbeitskraftID` INT NOT NULL AUTO_INCREMENT,
  `PersID` INT,
  `LeiharbeiterID` INT,
  `LieferantID` INT,
  `UntertypID` INT,
  `TeamID` INT,
  `EinsatzortID` INT,
  `DetailID` INT,
  `RessourcenHeaderID` INT,
  `aBemerkung` TEXT,
  `aBemerkungHistory` TEXT,
  `fpVkfaktor` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLohnkosten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVkpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `KostentraegerID` INT,
  `KostenstelleID` INT,
  `EinheitLohnID` INT,
  PRIMARY KEY (`ArbeitskraftID`),
  KEY `PersID` (`PersID`),
  KEY `LeiharbeiterID` (`LeiharbeiterID`),
  KEY `RessourcenHeaderID` (`RessourcenHeaderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Arbeitskraftgruppe (Team/Gespann; Kopf in ressourcenheader, RessourcenID = ArbeitskraftGruppenID, Mitglieder über arbeitskraft.TeamID):
-- ArbeitskraftGruppe, RessourcenFactory.CreateRessource, Arbeitskraft.Team, FertigungsauftragPosition (Fenvito.Dal.Schema.ArbeitskraftgruppeTable)
CREATE TABLE IF NOT EXISTS `arbeitskraftgruppe` (
  `ArbeitskraftGruppenID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenHeaderID` INT,
  `fpProduktivitat` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSolloutput` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpIstoutput` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `OrganisationsebeneID` INT,
  `aBemerkung` TEXT,
  `aBemerkungHistory` TEXT,
  `eStatus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ArbeitskraftGruppenID`),
  KEY `RessourcenHeaderID` (`RessourcenHeaderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kalkulation (Vor-/Nachkalkulation einer Technologie) mit Mengenstaffeln; Spalten aus Fenvito.Dal.Schema.KalkulationTable,
-- KalkmengenstaffelTable und den Klassen Kalkulation, KalkMengenStaffel, KalkulationsEinstellungen.
CREATE TABLE IF NOT EXISTS `kalkulation` (
  `KalkulationsID` INT NOT NULL AUTO_INCREMENT,
  `TechnologieID` INT,
  `fpPersonalfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMaterialfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMaschinenfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpFremdfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `BearbeiterID` INT,
  `dateLetzteKalk` DATETIME,
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `bAktuell` TINYINT(1) NOT NULL DEFAULT 0,
  `dateZuletztInWawI` DATETIME,
  `losgroesse` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `losgroesseWE` INT,
  `xDruckoption` INT NOT NULL DEFAULT 0,
  `KostenOptionen` INT NOT NULL DEFAULT 0,
  `Staffelnummer` INT NOT NULL DEFAULT 0,
  `LangTextID` INT,
  `bMitTechnologiePreisenKalkulkuliert` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkulationsID`),
  KEY `Technologie` (`TechnologieID`, `bAktuell`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `technologiekalkeinstellung` (
  `TechnologieKalkEinstellungID` INT NOT NULL AUTO_INCREMENT,
  `TechnologieID` INT NOT NULL,
  PRIMARY KEY (`TechnologieKalkEinstellungID`),
  UNIQUE KEY `Technologie` (`TechnologieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkmengenstaffel` (
  `KalkMengenStaffelID` INT NOT NULL AUTO_INCREMENT,
  `KalkulationsID` INT,
  `TechnologieKalkEinstellungID` INT,
  `MengeAb` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeAbWE` INT,
  `fpVK` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSelbstkosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKalkVKFaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGesamtkostenMaterial` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGesamtkostenLohn` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGesamtkostenMaschine` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGesamtkostenFremdleistung` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGesamtDurchlaufzeit` BIGINT NOT NULL DEFAULT 0,
  `DurchlaufzeitNetto` BIGINT NOT NULL DEFAULT 0,
  `DurchlaufzeitNurFL` BIGINT NOT NULL DEFAULT 0,
  `fpFaktor` DECIMAL(18,6),
  PRIMARY KEY (`KalkMengenStaffelID`),
  KEY `Kalkulation` (`KalkulationsID`),
  KEY `Einstellung` (`TechnologieKalkEinstellungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- PPS-Einrichtung (eine Zeile; PPSEinrichtung.ReLoad/Save, gesperrt über EinrichtungID)
CREATE TABLE IF NOT EXISTS `ppseinrichtung` (
  `EinrichtungID` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `FarbeRes` INT NOT NULL DEFAULT 0, `FarbeMat` INT NOT NULL DEFAULT 0, `FarbeBG` INT NOT NULL DEFAULT 0,
  `FarbeTech` INT NOT NULL DEFAULT 0, `FarbeArb` INT NOT NULL DEFAULT 0, `FarbeEntMat` INT NOT NULL DEFAULT 0,
  `bautoEinlagern` TINYINT(1) NOT NULL DEFAULT 0, `bautoEinlagernBDE` TINYINT(1) NOT NULL DEFAULT 0, `bAutoAuslagern` TINYINT(1) NOT NULL DEFAULT 0,
  `greenHigh` TINYINT UNSIGNED NOT NULL DEFAULT 0, `greenMedium` TINYINT UNSIGNED NOT NULL DEFAULT 0, `redMedium` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `bTermDel` TINYINT(1) NOT NULL DEFAULT 0, `bDispoDel` TINYINT(1) NOT NULL DEFAULT 0,
  `ablaufAngebot` DECIMAL(18,6) NOT NULL DEFAULT 0, `ablaufAngebotWE` INT,
  `ablaufWunschende` DECIMAL(18,6) NOT NULL DEFAULT 0, `ablaufWunschendeWE` INT,
  `technologieStartStatus` INT NOT NULL DEFAULT 0, `produktionslistenAnzeigestart` INT NOT NULL DEFAULT 0,
  `xDruckOption` INT NOT NULL DEFAULT 0, `xTechDruckOption` INT NOT NULL DEFAULT 0, `xFADruckOption` INT NOT NULL DEFAULT 0,
  `fpMaterialZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0, `fpMaschineZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLohnZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0, `fpFremdleistungZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `bArchivToArtikelstamm` TINYINT(1) NOT NULL DEFAULT 0, `Staffelnummer` INT NOT NULL DEFAULT 0,
  `Optionen` INT NOT NULL DEFAULT 0, `Optionen2` INT NOT NULL DEFAULT 0, `MaxZeitEinheit` INT NOT NULL DEFAULT 0,
  `eTerminierungSchema` SMALLINT NOT NULL DEFAULT 0, `eDispositionSchema` SMALLINT NOT NULL DEFAULT 0,
  `eInventurSchema` SMALLINT NOT NULL DEFAULT 0, `eFaSchnellDruck` SMALLINT NOT NULL DEFAULT 0,
  `bTeilbestellungen` TINYINT(1) NOT NULL DEFAULT 0, `bGrobterminierung` TINYINT(1) NOT NULL DEFAULT 0,
  `eLagerhaltungsstrategie` INT NOT NULL DEFAULT 0, `bKwTerminierung` TINYINT(1) NOT NULL DEFAULT 0, `kwVorlauf` SMALLINT NOT NULL DEFAULT 0,
  `bLeitstandAnzeigen` TINYINT(1) NOT NULL DEFAULT 0, `eFlsPlanungModus` INT NOT NULL DEFAULT 0, `aFlsPrioritaeten` TEXT,
  `FlsPlanungAnzahlTage` INT NOT NULL DEFAULT 0, `FlsZustandAnzahlTage` INT NOT NULL DEFAULT 0,
  `FlsLimitPlanungsvarianten` INT NOT NULL DEFAULT 0, `FlsServiceIntervallMinuten` INT NOT NULL DEFAULT 0,
  `aFLnotiz` TEXT,
  PRIMARY KEY (`EinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `PPSEinrichtung` AS SELECT * FROM `ppseinrichtung`', 'DO 0');

-- Plantafeln der Feinplanung (FlsPlantafel: Historie, Vorlage und Planungsvarianten)
CREATE TABLE IF NOT EXISTS `flsplantafel` (
  `FlsPlantafelID` INT NOT NULL AUTO_INCREMENT,
  `ePlantafelTyp` INT NOT NULL DEFAULT 0,
  `aNummer` VARCHAR(50),
  `aBezeichnung` VARCHAR(255),
  `aKommentar` TEXT,
  `ErstellerUserID` INT,
  `BearbeiterUserID` INT,
  `dtErstellung` DATETIME,
  `dtBearbeitung` DATETIME,
  `dtEinchecken` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`FlsPlantafelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- die eine Historie-Plantafel hat die feste ID -1 (FlsPlantafel.GetPlantafelID); FlsHistorie sperrt und lädt sie
INSERT IGNORE INTO `flsplantafel` (`FlsPlantafelID`, `ePlantafelTyp`, `aNummer`, `aBezeichnung`, `dtErstellung`, `dtBearbeitung`)
  VALUES (-1, 0, 'Historie', 'Historie', NOW(), NOW());

-- Fertigungsaufträge: die Spalten, die Wartung, Reservierungskorrektur und der Plantafel-Lader (FlsLoader) lesen
CREATE TABLE IF NOT EXISTS `fertigungsauftrag` (
  `AuftragID` INT NOT NULL AUTO_INCREMENT,
  `aAuftragnummer` VARCHAR(50),
  `TechnologieID` INT,
  `eStatus` INT NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bFertigungsauftragTyp` INT NOT NULL DEFAULT 0,
  `eArt` INT NOT NULL DEFAULT 0,
  `dateWunschFertig` DATETIME,
  `dtLiefertermin` DATETIME,
  `fpSollmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollmengeWE` INT,
  `fpZusatzmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpZusatzmengeWE` INT,
  `WerkbereichID` INT,
  `aZeichnungsnummer` VARCHAR(255),
  `root` INT,
  `dateFaStart` DATETIME,
  `dateFaEnde` DATETIME,
  -- Spalten, die Fertigungsauftrag.Load liest und Fertigungsauftrag.Save schreibt
  `OriginalTechnologieID` INT,
  `dateAngelegt` DATETIME,
  `dateEinzusteuernBis` DATETIME,
  `dateEingesteuert` DATETIME,
  `dateMHD` DATETIME,
  `dateWunschStart` DATETIME,
  `dateFertiggestellt` DATETIME,
  `dateVersionVon` DATETIME,
  `bLohnschein` TINYINT(1) NOT NULL DEFAULT 0,
  `bMaterialschein` TINYINT(1) NOT NULL DEFAULT 0,
  `bKooperation` TINYINT(1) NOT NULL DEFAULT 0,
  `bDurchlauf` TINYINT(1) NOT NULL DEFAULT 0,
  `bPackanweisung` TINYINT(1) NOT NULL DEFAULT 0,
  `bMuster` TINYINT(1) NOT NULL DEFAULT 0,
  `bFix` TINYINT(1) NOT NULL DEFAULT 0,
  `bRestriktiveBDE` TINYINT(1) NOT NULL DEFAULT 0,
  `lft` INT NOT NULL DEFAULT 0,
  `rgt` INT NOT NULL DEFAULT 0,
  `VorkalkulationID` INT,
  `LangtextID` INT,
  `eAusschussStrategie` INT,
  `fpMinSollmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMinSollmengeWE` INT,
  `ParentFAPID` INT,
  `ParentFAP` INT,
  `aVersion` VARCHAR(255),
  `aBez2` VARCHAR(255),
  `Optionen` INT NOT NULL DEFAULT 0,
  `xDruckoption` INT NOT NULL DEFAULT 0,
  `fpAusschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAusschussWE` INT,
  `Bearbeiter` INT NOT NULL DEFAULT 0,
  `ErstelltVon` INT NOT NULL DEFAULT 0,
  `FAZeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MaschZeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `LohnZeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`AuftragID`),
  KEY (`root`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zuordnung der Fertigungsaufträge zu WaWi-Belegen (BelegZuordnung; Fenvito.Dal.Schema.FeauftragbelegzuordnungTable)
CREATE TABLE IF NOT EXISTS `feauftragbelegzuordnung` (
  `ZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `FeAuftragID` INT,
  `WaWiBelegID` INT,
  `KundenID` INT,
  `BestellungArtikelPositionenID` INT,
  `VariantenID` INT,
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  `fpMengeZusatz` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeZusatzWE` INT,
  PRIMARY KEY (`ZuordnungID`),
  KEY (`FeAuftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Positionen der Fertigungsaufträge (die Spalten der Teile 012 und der Reservierungskorrektur)
CREATE TABLE IF NOT EXISTS `fertigungsauftragsposition` (
  `PositionID` INT NOT NULL AUTO_INCREMENT,
  `AuftragID` INT,
  `KomponentenID` INT,
  `fapgeloeschtid` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `fpSollmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollmengeWE` INT,
  `fpIstmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpIstmengeWE` INT,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `aPositionsnummer` VARCHAR(100),
  `eStatus` INT NOT NULL DEFAULT 0,
  -- Spalten, die FertigungsauftragPosition.Save schreibt und GetPositionenHashtable liest
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `OberPositionID` INT,
  `TechPosID` INT,
  `TechPosMatID` INT NOT NULL DEFAULT 0,
  `LagerplatzID` INT,
  `LieferantenID` INT,
  `AusschussgrundID` INT,
  `dateBestellung` DATETIME,
  `bFremdleistungAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `fixeKosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeAGSoll` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollKosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpIstKosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpFortschritt` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollMengeOhneAusschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollMengeOhneAusschussWE` INT,
  `fpNacharbeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpNacharbeitWE` INT,
  `fpAusschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAusschussWE` INT,
  `fpMehrarbeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMehrarbeitWE` INT,
  `fpSollZeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollZeitWE` INT,
  `fpIstZeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpIstZeitWE` INT,
  `fpSollzeitMaschine` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSollzeitMaschineWE` INT,
  `fpIstzeitMaschine` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpIstzeitMaschineWE` INT,
  `fpRuestzeitIst` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpRuestzeitIstWE` INT,
  `fpRuestzeitSoll` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpRuestzeitSollWE` INT,
  `fpMengeEF` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeEFWE` INT,
  `fpMengeFF` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFFWE` INT,
  `fpMengeLager` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeLagerWE` INT,
  `fpEingelagert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpEingelagertWE` INT,
  `fpEntnahme` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpEntnahmeWE` INT,
  `fpSeriennrMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSeriennrMengeWE` INT,
  PRIMARY KEY (`PositionID`),
  KEY (`AuftragID`),
  -- die Positionen unter einer gelöschten Position gehen mit ihr (FertigungsauftragPosition.DeleteFromDB löscht nur die
  -- Zeile der Position selbst, Fertigungsauftrag.Delete nur die Hauptposition)
  FOREIGN KEY (`OberPositionID`) REFERENCES `fertigungsauftragsposition` (`PositionID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Daten gelöschter Auftragspositionen (GelöschteFAPDaten: Save/GetGelöschteFAPDatenFürAuftrag)
CREATE TABLE IF NOT EXISTS `fapgeloescht` (
  `PositionID` INT NOT NULL AUTO_INCREMENT,
  `AuftragID` INT NOT NULL,
  `ArbeitsgangID` INT,
  `ressourcenHeaderID` INT,
  `variantenID` INT,
  `technologieID` INT,
  `lieferantID` INT,
  `aNummer` VARCHAR(255),
  `aBezeichnung1` VARCHAR(255),
  `aBezeichnung2` VARCHAR(255),
  `EigenleistungTAinSekunden` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `EigenleistungTSBearbinSekunden` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `EigenleistungTSMaschinSekunden` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `tsmaschNettoRatioWerktag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioSamstag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioSonntag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioFeiertag` INT NOT NULL DEFAULT 0,
  `EigenleistungTWinSekunden` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `EigenleistungTTinSekunden` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `ResPoolFaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `ReseIstPersonal` TINYINT NOT NULL DEFAULT 0,
  `ReseIstEinrichter` TINYINT NOT NULL DEFAULT 0,
  `ReseIstBearbeiter` TINYINT NOT NULL DEFAULT 0,
  `eAttrib` SMALLINT NOT NULL DEFAULT 0,
  `MatEKPproPPSEinheit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MateIstBaugruppe` TINYINT NOT NULL DEFAULT 0,
  `ageIstEL` TINYINT NOT NULL DEFAULT 0,
  `fpKostenFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenVarBearb` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenVarRuest` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAusschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVarWE` INT,
  `fpMengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFixWE` INT,
  `fpAusschussFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAusschussFixWE` INT,
  `fpAG` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAGWE` INT,
  `fpLieferzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLieferzeitWE` INT,
  `MatBgBezug` INT,
  `fpMaterialfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `aKurztext` TEXT,
  `lagerplatzid` INT,
  PRIMARY KEY (`PositionID`),
  KEY (`AuftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Materialentnahmescheine eines Auftrags (Materialentnahmeschein: Nummer fortlaufend als Text, Sperre über VersionHash)
CREATE TABLE IF NOT EXISTS `materialentnahmeschein` (
  `MaterialentnahmescheinID` INT NOT NULL AUTO_INCREMENT,
  `AuftragID` INT,
  `aMaterialentnahmescheinnummer` VARCHAR(50),
  `dateAngelegt` DATETIME,
  `Bearbeiter` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`MaterialentnahmescheinID`),
  KEY (`AuftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Entnahmevorschläge der Disposition (Entnahmevorschlag): Position, Reservierung, Lagerobjekt
CREATE TABLE IF NOT EXISTS `entnahmevorschlag` (
  `EntnahmeVorschlagID` INT NOT NULL AUTO_INCREMENT,
  `FapID` INT,
  `ReservID` INT,
  `VarID` INT,
  `LagerplatzID` INT,
  `LagerEinzelobjektID` INT,
  `GebindeID` INT,
  `MatPosID` INT,
  `MaterialentnahmescheinID` INT,
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  `aChargennummer` VARCHAR(255),
  `aSeriennummer` VARCHAR(255),
  `dateMHD` DATETIME,
  `dateHerstellung` DATETIME,
  `bEntnahme` TINYINT(1) NOT NULL DEFAULT 0,
  `bDurchgefuehrt` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`EntnahmeVorschlagID`),
  KEY (`FapID`), KEY (`ReservID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- archivierte Entnahmevorschläge einer gelöschten Material-/Technologieposition (Entnahmevorschlag.InArchiviertenEintragUmwandeln
-- schreibt, EintragAusArchivWiederherstellen liest und löscht; FertigungsauftragPosition.LagerentnahmeArchivieren/-Wiederherstellen)
CREATE TABLE IF NOT EXISTS `entnahmevorschlagarchiv` (
  `EntnahmevorschlagArchivID` INT NOT NULL AUTO_INCREMENT,
  `EntnahmeVorschlagID` INT,
  `VarID` INT,
  `LagerplatzID` INT,
  `FapID` INT,
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  `aBezeichnung` VARCHAR(255),
  PRIMARY KEY (`EntnahmevorschlagArchivID`),
  KEY (`FapID`), KEY (`EntnahmeVorschlagID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Benutzereinstellungen je Modul (User.GetValue/SetValue; PPSEinrichtung liest und schreibt zwei davon) suchen das
-- Modul über programmmodul.aModul, das die Tabelle aus 015 nicht hat. Angelegt und ergänzt, so dass die Spalte in
-- jeder Reihenfolge der Schemadateien entsteht (015 sortiert nach dieser Datei).
CREATE TABLE IF NOT EXISTS `programmmodul` (
  `ProgrammmodulID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aModul` VARCHAR(255),
  PRIMARY KEY (`ProgrammmodulID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
ALTER TABLE `programmmodul` ADD COLUMN IF NOT EXISTS `aModul` VARCHAR(255);

-- Maschinen (Maschine: Zeile je Maschine zu Kopf, Detail, Wartungsdaten und Schichtplan-Set; Bild in maschine_bild)
CREATE TABLE IF NOT EXISTS `maschine` (
  `MaschinenID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenHeaderID` INT,
  `DetailID` INT,
  `WartungID` INT,
  `SchichtModellSetID` INT,
  `UnterTypID` INT,
  `KostenstelleID` INT,
  `LangtextID` INT,
  `aBemerkung` TEXT,
  `aBemerkungHistory` TEXT,
  `aSeriennummer` VARCHAR(255),
  `fpLaufzeitTageProJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpRuestenStundenProTag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpBearbeitenStundenProTag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpFlaechenBedarf` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpStromRuesten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpStromBearbeiten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenStundeRuesten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenStundeBearbeiten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpInstandhaltungKostenJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `anlagenGutID` INT,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `dateStillgelegt` DATETIME,
  `NutzungsdauerKalkulatorisch` INT NOT NULL DEFAULT 0,
  `NutzungsdauerBilanziell` INT NOT NULL DEFAULT 0,
  `Anschaffungsjahr` INT NOT NULL DEFAULT 0,
  `fpAnschaffungskosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpWiederbeschaffungskosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSchrottwert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpZinssatz` DECIMAL(18,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`MaschinenID`),
  KEY (`RessourcenHeaderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `maschine_bild` (
  `MaschineID` INT NOT NULL,
  `blobBild` LONGBLOB,
  PRIMARY KEY (`MaschineID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bild eines Werkzeugs (Werkzeug: ReadBlob/WriteBlob)
CREATE TABLE IF NOT EXISTS `werkzeug_bild` (
  `WerkzeugID` INT NOT NULL,
  `blobBild` LONGBLOB,
  PRIMARY KEY (`WerkzeugID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Wartungsdaten einer Maschine (Wartung): Inspektion, Prüflauf und Wartung mit Terminen und Intervallen
CREATE TABLE IF NOT EXISTS `wartungsdaten` (
  `WartungID` INT NOT NULL AUTO_INCREMENT,
  `datelastInspektion` DATETIME, `datelastInspektionBis` DATETIME, `dateNextInspektion` DATETIME,
  `datelastPrueflauf` DATETIME, `datelastPrueflaufBis` DATETIME, `dateNextPrueflauf` DATETIME,
  `datelastWartung` DATETIME, `datelastWartungBis` DATETIME, `dateNextWartung` DATETIME,
  `fpInspektNachMenge` DECIMAL(18,6) NOT NULL DEFAULT 0, `fpInspektNachWochen` INT NOT NULL DEFAULT 0,
  `fpPruefNachMenge` DECIMAL(18,6) NOT NULL DEFAULT 0, `fpPruefNachWochen` INT NOT NULL DEFAULT 0,
  `fpWartNachMenge` DECIMAL(18,6) NOT NULL DEFAULT 0, `fpWartNachWochen` INT NOT NULL DEFAULT 0,
  `aWartungText` TEXT,
  `ABEANSTANDUNGINSPEKTION` TEXT,
  `ABEANSTANDUNGPRUEFLAUF` TEXT,
  PRIMARY KEY (`WartungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Feinplanung: Aufträge einer Plantafel, ihre Belegungen je Arbeitsgang und die Zuordnungen der Ressourcen
-- (die Spalten, die FlsLoader.Query liest)
CREATE TABLE IF NOT EXISTS `flsauftrag` (
  `FlsAuftragID` INT NOT NULL AUTO_INCREMENT,
  `FlsPlantafelID` INT NOT NULL,
  `FaID` INT,
  `ePlanungModus` INT NOT NULL DEFAULT 0,
  `eMaterialplanungstyp` INT NOT NULL DEFAULT 0,
  `dtSynchronisation` DATETIME,
  `FlsPrioritaetId1` INT,
  `FlsPrioritaetId2` INT,
  `dtWunschStart` DATETIME,
  `dtWunschEnde` DATETIME,
  `Optionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`FlsAuftragID`),
  KEY (`FlsPlantafelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `flsbelegung` (
  `FlsBelegungID` INT NOT NULL AUTO_INCREMENT,
  `FlsAuftragID` INT NOT NULL,
  `FapAgID` INT,
  `TechPosID` INT,
  `eArbeitsschritt` INT NOT NULL DEFAULT 0,
  `eBelegungQuelle` INT NOT NULL DEFAULT 0,
  `ePlanungtyp` INT NOT NULL DEFAULT 0,
  `dtBruttoStart` DATETIME,
  `dtBruttoEnde` DATETIME,
  `fpNettoWert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpNettoWertWE` INT,
  `UnterauftragFaID` INT,
  PRIMARY KEY (`FlsBelegungID`),
  KEY (`FlsAuftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `flszuordnung` (
  `FlsZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `FlsBelegungID` INT NOT NULL,
  `FapRessourceID` INT,
  `ePlanungtyp` INT NOT NULL DEFAULT 0,
  `fpBelegungsgrad` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `ReserviertRessourcenheaderID` INT,
  `BeauftragtRessourcenheaderID` INT,
  PRIMARY KEY (`FlsZuordnungID`),
  KEY (`FlsBelegungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Technologien, ihre Positionen, Arbeitsgänge (alle Spalten von Arbeitsgang.Load/Save) und Eigenleistungen: die Spalten, die FlsLoader.Query liest
-- technologie: alle Spalten von Technologie.Load/Save/InitBase (eStatus, eAusschussStrategie ohne Vorgabe: gespeicherte
-- Enum-Werte nicht geraten; InitBase legt die Zeile nur mit Nummer und Zeiten an, Save schreibt den Rest)
CREATE TABLE IF NOT EXISTS `technologie` (
  `TechnologieID` INT NOT NULL AUTO_INCREMENT,
  `aTechnologieNummer` VARCHAR(100),
  `KopieNummer` INT NOT NULL DEFAULT 0,
  `aAddon` VARCHAR(50) NOT NULL DEFAULT '',
  `aSuchbegriff` VARCHAR(255) NOT NULL DEFAULT '',
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `aBeschreibung` TEXT,
  `fpLosgroesse` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLosgroesseWE` INT,
  `WerkbereichID` INT,
  `bRestriktiveBDE` TINYINT(1) NOT NULL DEFAULT 0,
  `Version` INT NOT NULL DEFAULT 0,
  `dateGueltigAb` DATETIME,
  `dateGueltigBis` DATETIME,
  `eStatus` INT,
  `bMengeTeilbar` TINYINT(1) NOT NULL DEFAULT 0,
  `Bearbeiter` INT,
  `KurztextID` INT,
  `LangtextID` INT,
  `xDruckOption` INT NOT NULL DEFAULT 0,
  `dateAngelegtAm` DATETIME,
  `dateVeraendertAm` DATETIME,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bGehoertZuFA` TINYINT(1) NOT NULL DEFAULT 0,
  `xUeberfuehrungsFlag` INT NOT NULL DEFAULT 0,
  `eAusschussStrategie` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`TechnologieID`),
  KEY (`aTechnologieNummer`, `KopieNummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- techposition: die Spalten, die TechnologiepositionCollection lädt und zurückschreibt (eOptional ohne Vorgabe)
CREATE TABLE IF NOT EXISTS `techposition` (
  `PositionID` INT NOT NULL AUTO_INCREMENT,
  `TechnologieID` INT,
  `PosNummer` INT,
  `KomponentID` INT,
  `fpMengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpBenoetigteMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `Bemerkung` TEXT,
  `bCanEigen` TINYINT(1) NOT NULL DEFAULT 0,
  `bCanFremd` TINYINT(1) NOT NULL DEFAULT 0,
  `bKalkSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `xUeberfuehrungsflag` INT NOT NULL DEFAULT 0,
  `eOptional` INT,
  PRIMARY KEY (`PositionID`),
  KEY (`TechnologieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `techpostext` (
  `TextID` INT NOT NULL AUTO_INCREMENT,
  `PositionID` INT,
  `aLangtext` TEXT,
  `aKurztext` TEXT,
  PRIMARY KEY (`TextID`),
  KEY (`PositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `arbeitsgang` (
  `ArbeitsgangID` INT NOT NULL AUTO_INCREMENT,
  `aArbeitsgangnummer` VARCHAR(100),
  `KopieNummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `aBeschreibung` TEXT,
  `WerkbereichID` INT,
  `UntertypID` INT,
  `ArbeitsganggruppeID` INT,
  `bStatus` TINYINT(1) NOT NULL DEFAULT 0,
  `bTeilbar` TINYINT(1) NOT NULL DEFAULT 0,
  `bEigenleistbar` TINYINT(1) NOT NULL DEFAULT 0,
  `bFremd` TINYINT(1) NOT NULL DEFAULT 0,
  `KategorieID` INT NOT NULL DEFAULT 0,
  `StrukturID` INT,
  `AGHash` VARCHAR(255),
  `xUeberfuehrungsflag` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `bRestriktiveBDE` TINYINT(1) NOT NULL DEFAULT 0,
  `aReferenzdaten` TEXT,
  `bWerteAusStamm` TINYINT(1) NOT NULL DEFAULT 0,
  `eFixVariabel` SMALLINT NOT NULL DEFAULT 0,
  `fpBearbeitungMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpBearbeitungMengeWE` INT,
  `LangtextID` INT,
  `FremdleistungArtikelID` INT,
  `fpFixeKosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `wert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `bBerechnen` SMALLINT NOT NULL DEFAULT 0,
  `fpDurchschnittDauer` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpDurchschnittDauerWE` INT,
  `eFertigungskonzept` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ArbeitsgangID`),
  KEY (`aArbeitsgangnummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `eigenleistung` (
  `EigenleistungID` INT NOT NULL AUTO_INCREMENT,
  `ArbeitsgangID` INT,
  `fpTransportzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpTransportzeitWE` INT,
  `fpLiegezeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLiegezeitWE` INT,
  `fpRuestzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpRuestzeitWE` INT,
  `fpDurchlaufzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpDurchlaufzeitWE` INT,
  `fpDurchlaufzeitMasch` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpDurchlaufzeitMaschWE` INT,
  `faktorLohnTS` INT NOT NULL DEFAULT 0,
  `bTsMaschNetto` SMALLINT NOT NULL DEFAULT 0,
  `fpAusschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpAusschussFaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `tsmaschNettoRatioWerktag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioSamstag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioSonntag` INT NOT NULL DEFAULT 0,
  `tsmaschNettoRatioFeiertag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`EigenleistungID`),
  KEY (`ArbeitsgangID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- User.SetBoolValue/SetIntValue/SetLongValue schreiben Zahlen in usereinstellungen.Value, GetBoolValue liest sie mit
-- Convert.ToBoolean zurück: das gelingt nur mit einer Zahlenspalte (Text "1" wirft). PPSEinrichtung schreibt beim
-- Speichern zwei solche Werte und liest sie beim Laden. Tabelle wie in 015, Value als Zahl, in jeder Reihenfolge.
CREATE TABLE IF NOT EXISTS `usereinstellungen` (
  `SettingsKeyID` INT NOT NULL,
  `ProgrammModulID` INT,
  `Value` BIGINT,
  `ProfileID` INT,
  PRIMARY KEY (`SettingsKeyID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
ALTER TABLE `usereinstellungen` MODIFY COLUMN `Value` BIGINT;

-- Laufende Zeiterfassung der BDE je Position, Arbeitskraft und Maschine (LfdZeiterfassung) und ihre Historie
-- (LfdZeiterfassungHistorie: ein Eintrag je begonnenem Arbeitsschritt, dtEnde beim Beenden)
CREATE TABLE IF NOT EXISTS `fertigungsauftragpositionzeiterfassung` (
  `FAPZID` INT NOT NULL AUTO_INCREMENT,
  `PositionID` INT NOT NULL,
  `Mitarbeiter` INT,
  `Maschine` INT,
  `datetimeStartTA` DATETIME,
  `datetimeStartTSLohn` DATETIME,
  `datetimeStartTSMaschine` DATETIME,
  `bTArunning` TINYINT(1) NOT NULL DEFAULT 0,
  `bTSLohnrunning` TINYINT(1) NOT NULL DEFAULT 0,
  `bTSMaschinerunning` TINYINT(1) NOT NULL DEFAULT 0,
  `TASec` INT NOT NULL DEFAULT 0,
  `TSLohnSec` INT NOT NULL DEFAULT 0,
  `TSMaschSec` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`FAPZID`),
  KEY (`PositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `laufendezeiterfassung` (
  `LaufendeZeiterfassungID` INT NOT NULL AUTO_INCREMENT,
  `FapAgID` INT,
  `MaschineID` INT,
  `ArbeitskraftID` INT,
  `eArbeitsschritt` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `dtStart` DATETIME,
  `dtEnde` DATETIME,
  PRIMARY KEY (`LaufendeZeiterfassungID`),
  KEY (`FapAgID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Beistellungen eines Arbeitsgangs in Fremdleistung (BeistellartikelObjekt; Fenvito.Dal.Schema.FremdleistungsbeistellungenTable)
CREATE TABLE IF NOT EXISTS `fremdleistungsbeistellungen` (
  `positionID` INT NOT NULL AUTO_INCREMENT,
  `arbeitsgangID` INT NOT NULL,
  `variantenID` INT,
  `artikelnummer2` VARCHAR(255),
  `bezeichnung` VARCHAR(255),
  `ziellagerplatzID` INT,
  `ausgangslagerplatzID` INT,
  `menge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `einheit` VARCHAR(50),
  `Bewertungsgrundlage` INT NOT NULL DEFAULT 0,
  `zuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `zuschlageinheit` SMALLINT NOT NULL DEFAULT 0,
  `etyp` SMALLINT NOT NULL DEFAULT 0,
  `emengefix` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`positionID`),
  KEY (`arbeitsgangID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zuordnungen einer Eigenleistung: Ressourcen (EigenleistungRessourcen), Betriebsmittel/Material (EigenleistungMaterial)
-- und Baugruppen (EigenleistungBaugruppe)
CREATE TABLE IF NOT EXISTS `eigenleistungresszuo` (
  `EigenLeistZuOID` INT NOT NULL AUTO_INCREMENT,
  `EigenleistungID` INT,
  `RessourcenheaderID` INT,
  `AnzahlRessourcen` INT NOT NULL DEFAULT 0,
  `bBearbeiter` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinrichter` TINYINT(1) NOT NULL DEFAULT 0,
  `eAttrib` INT NOT NULL DEFAULT 0,
  `eVerwendungsart` INT NOT NULL DEFAULT 0,
  `akurzText` VARCHAR(255),
  `fpKostenFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenTA` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenTSLohn` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenTSMasch` DECIMAL(18,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`EigenLeistZuOID`),
  KEY (`EigenleistungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `eigenleistungbmzuo` (
  `BetriebsmittelZuOID` INT NOT NULL AUTO_INCREMENT,
  `EigenleistungID` INT,
  `VariantenID` INT,
  `LieferantID` INT,
  `lagerplatzid` INT,
  `aArtikelbezeichnung` VARCHAR(255),
  `aBemerkung` TEXT,
  `bDirektArtikel` TINYINT(1) NOT NULL DEFAULT 0,
  `bIsOptional` TINYINT(1) NOT NULL DEFAULT 0,
  `bKundenbeistellung` TINYINT(1) NOT NULL DEFAULT 0,
  `eBezug` INT NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLieferzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLieferzeitWE` INT,
  `fpMaterialfaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFixWE` INT,
  `fpMengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVarWE` INT,
  PRIMARY KEY (`BetriebsmittelZuOID`),
  KEY (`EigenleistungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `eigenleistungbgzuo` (
  `BaugruppenZuOID` INT NOT NULL AUTO_INCREMENT,
  `eigenleistungID` INT,
  `technologieID` INT,
  `lagerplatzID` INT,
  `aBemerkung` TEXT,
  `bEigenfertigung` TINYINT(1) NOT NULL DEFAULT 0,
  `bIsOptional` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerentnahme` TINYINT(1) NOT NULL DEFAULT 0,
  `eBezug` INT NOT NULL DEFAULT 0,
  `fpMengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFixWE` INT,
  `fpMengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVarWE` INT,
  PRIMARY KEY (`BaugruppenZuOID`),
  KEY (`eigenleistungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material- und Baugruppenzuordnungen der Technologiepositionen: die Spalten, die TechinikbaumMaterialCollection und
-- TechinikbaumBaugruppenCollection laden und zurückschreiben und MatZuordnungBaseDaten.Load liest (bKundenbeistellung
-- liest es mit GetInt16: Zahl; eBezug und eOptionalSelected ohne Vorgabe: gespeicherte Enum-Werte nicht geraten)
CREATE TABLE IF NOT EXISTS `techposmatzuordnung` (
  `TechPosMatZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `OberTechnologieID` INT,
  `TechnologieID` INT,
  `VariantenID` INT,
  `TechPosID` INT,
  `posnum` INT,
  `fpMengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeVarWE` INT,
  `fpMengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeFixWE` INT,
  `bEigenfertigung` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerentnahme` TINYINT(1) NOT NULL DEFAULT 0,
  `eOptionalSelected` INT,
  `eBezug` INT,
  `aBemerkung` TEXT,
  `fpMaterialFaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `bDirektArtikel` TINYINT(1) NOT NULL DEFAULT 0,
  `aArtikelbezeichnung` VARCHAR(255),
  `LieferantID` INT,
  `fpLieferzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLieferzeitWE` INT,
  `fpEKP` DECIMAL(18,6),
  `fpEntnommen` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpEntnommenWE` INT NOT NULL DEFAULT 0,
  `LagerplatzID` INT,
  `bKundenbeistellung` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`TechPosMatZuordnungID`),
  KEY (`TechPosID`),
  KEY (`TechnologieID`),
  KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zeitbedingungen zwischen Technologiepositionen (BedingungCollection; eBedienungsTyp ohne Vorgabe)
CREATE TABLE IF NOT EXISTS `techpositionbedienung` (
  `TPBedienungID` INT NOT NULL AUTO_INCREMENT,
  `AktPositionID` INT,
  `PositionID` INT,
  `BedienungWert` DECIMAL(18,6),
  `BedienungWertWE` INT,
  `UebergabeMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `UebergabeMengeWE` INT,
  `MaxTransport` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MaxTransportWE` INT,
  `eBedienungsTyp` INT,
  PRIMARY KEY (`TPBedienungID`),
  KEY (`AktPositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- BDE-Historie der Auftragspositionen (BdeHistorie: Spalten wie Fenvito.Dal.Schema.Arbeitsgangstatus; bBDEEingabe
-- liest es mit GetInt16: Zahl; eStatus wird immer geschrieben, ohne Vorgabe)
CREATE TABLE IF NOT EXISTS `arbeitsgangstatus` (
  `ArbeitsgangstatusID` INT NOT NULL AUTO_INCREMENT,
  `PositionID` INT,
  `MaschinenID` INT,
  `ArbeitskraftID` INT,
  `eStatus` INT,
  `dateEintrag` DATETIME,
  `Positionen` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `PositionenWE` INT,
  `Sollmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `SollmengeWE` INT,
  `Istmenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `IstmengeWE` INT,
  `Ausschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `AusschussWE` INT,
  `Mehrarbeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MehrarbeitWE` INT,
  `Nacharbeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `NacharbeitWE` INT,
  `PoolSize` INT NOT NULL DEFAULT 0,
  `bBDEEingabe` SMALLINT NOT NULL DEFAULT 0,
  `AusschussgrundID` INT,
  PRIMARY KEY (`ArbeitsgangstatusID`),
  KEY (`PositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Gebinde (Spalten wie Fenvito.Dal.Schema.Gebinde; gelesen von Variante und EntnahmeEinlagerungZuo)
CREATE TABLE IF NOT EXISTS `gebinde` (
  `GebindeID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `LagerPlatzID` INT,
  `FapID` INT,
  `GebindedefinitionID` INT,
  -- Lagereinzelobjekt des Gebindes (WaWi Gebinde.Save/Laden)
  `LagerEinzelObjektID` INT,
  `aGebindenummer` VARCHAR(100),
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `fpLaenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLaengeWE` INT,
  `fpBreite` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpBreiteWE` INT,
  `fpHoehe` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpHoeheWE` INT,
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  PRIMARY KEY (`GebindeID`),
  KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- archivierte Entnahmen/Einlagerungen (Entnahmevorschlag schreibt, EntnahmeEinlagerungZuoArchiviert liest;
-- bDurchgefuehrt wird mit 0 und 3 verglichen: Zahl)
-- Nummernzuordnung der Entnahmen und Einlagerungen je Auftragsposition (EntnahmeEinlagerungZuo Load/Save; die
-- Verbrauchsdisposition in 012 liest PositionID und fpMenge)
CREATE TABLE IF NOT EXISTS `entnahmeeinlagerungzuo` (
  `ZuoID` INT NOT NULL AUTO_INCREMENT,
  `AuftragID` INT,
  `PositionID` INT,
  `MaterialentnahmescheinID` INT,
  `bEntnahme` TINYINT(1) NOT NULL DEFAULT 0,
  `bDurchgefuehrt` TINYINT NOT NULL DEFAULT 0,
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aChargennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  `dateEintrag` DATETIME,
  `dateHerstellung` DATETIME,
  `dateMHD` DATETIME,
  `entnahmeVorschlagID` INT,
  `LagerplatzID` INT NOT NULL DEFAULT 0,
  `aBearbeiter` VARCHAR(255) NOT NULL DEFAULT '',
  `LagerEinzelobjektID` INT,
  `GebindeID` INT,
  PRIMARY KEY (`ZuoID`),
  KEY (`PositionID`),
  KEY (`AuftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `entnahmeeinlagerungzuoarchiv` (
  `ZuoArchivID` INT NOT NULL AUTO_INCREMENT,
  `PositionID` INT,
  `MaterialentnahmescheinID` INT,
  `bEntnahme` TINYINT(1) NOT NULL DEFAULT 0,
  `bDurchgefuehrt` TINYINT NOT NULL DEFAULT 0,
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aChargennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `fpMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMengeWE` INT,
  `dateEintrag` DATETIME,
  `dateHerstellung` DATETIME,
  `dateMHD` DATETIME,
  `EntnahmeVorschlagArchivID` INT,
  `LagerplatzID` INT,
  `aBearbeiter` VARCHAR(255) NOT NULL DEFAULT '',
  `LagerEinzelobjektID` INT,
  `GebindeID` INT,
  PRIMARY KEY (`ZuoArchivID`),
  KEY (`PositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fremdleistungen der Auftragspositionen (Fremdleistung: Spalten wie Fenvito.Dal.Schema.Fremdleistung)
CREATE TABLE IF NOT EXISTS `fremdleistung` (
  `FLID` INT NOT NULL AUTO_INCREMENT,
  `FAPID` INT,
  `BestellBelegID` INT,
  `BAPID` INT,
  `EinkaufvorschlagID` INT,
  PRIMARY KEY (`FLID`),
  KEY (`FAPID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Quellensteuerschlüssel je Basisartikel (FiBuModul Steuerschlüssel.ArtikelzuordnungSpeichern/-Löschen,
-- QuellensteuerschlüsselLadenArtikel; der Artikel liest sie beim Laden, auch für die Technologie aus einer Variante)
CREATE TABLE IF NOT EXISTS `qstartikelzuordnung` (
  `QStID` INT NOT NULL,
  `BasisArtikelID` INT NOT NULL,
  PRIMARY KEY (`QStID`, `BasisArtikelID`),
  KEY (`BasisArtikelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Optionen der Artikel, die ein neuer Basisartikel (Produktionsartikel einer Technologie) beim Laden seiner
-- Varianten liest (ArtikelOption2.AlleArtikelOptionen, GlobaleOption.Load/Save)
CREATE TABLE IF NOT EXISTS `globaleoptionen` (
  `OptionenID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  `aBemerkung` TEXT,
  `WarengruppeID` INT,
  `HerstellerID` INT,
  `FolgeOptionenID` INT,
  `aNummer` VARCHAR(255),
  `Stellen` INT NOT NULL DEFAULT 0,
  `Position` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`OptionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Basisartikel.Delete löscht nur den Kopf: die Optionseinträge gehen mit ihm wie die Varianten (der Schlüssel ruht, solange
-- die Tabelle angelegt wird, da basisartikel erst in 012_WaWi.sql entsteht)
SET FOREIGN_KEY_CHECKS=0;
CREATE TABLE IF NOT EXISTS `artikeloption` (
  `ArtikelOptionID` INT NOT NULL AUTO_INCREMENT,
  `BasisArtikelID` INT NOT NULL,
  `OptionenID` INT NOT NULL,
  `Position` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  PRIMARY KEY (`ArtikelOptionID`),
  KEY (`BasisArtikelID`),
  FOREIGN KEY (`BasisArtikelID`) REFERENCES `basisartikel` (`BasisArtikelID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
SET FOREIGN_KEY_CHECKS=1;

CREATE TABLE IF NOT EXISTS `artikeloptionswerte` (
  `ArtikelOptionsWerteID` INT NOT NULL AUTO_INCREMENT,
  `ArtikelOptionID` INT NOT NULL,
  `WerteID` INT,
  `fpPL1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `AufschlagInProzent` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ArtikelOptionsWerteID`),
  KEY (`ArtikelOptionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `variantenoptionswerte` (
  `VariantenOptionsWerteID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT NOT NULL,
  `ArtikelOptionsWerteID` INT NOT NULL,
  PRIMARY KEY (`VariantenOptionsWerteID`),
  KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Folgeverarbeitung der Artikel (FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte: Rohstoffzuschläge,
-- Folge- und Alternativartikel, VDA-Packplanzuordnung), die die Kopie einer Variante liest
CREATE TABLE IF NOT EXISTS `rohstoffaufpreis` (
  `RohstoffaufpreisID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT NOT NULL,
  `RohstoffPreisID` INT,
  `fpGewichtsmerker` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewichtsanteil` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAnteilBasis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`RohstoffaufpreisID`),
  KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `folgeartikel` (
  `FolgeArtikel` INT NOT NULL AUTO_INCREMENT,
  `ArtikelID` INT NOT NULL,
  `FolgeArtikelID` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `eWaWiBereich` INT NOT NULL DEFAULT 0,
  `eVorschlagen` INT NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSchwelle` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSchwelleBis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bListenpreis` TINYINT(1) NOT NULL DEFAULT 0,
  `bSkontierbar` TINYINT(1) NOT NULL DEFAULT 0,
  `bMengeFixiert` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`FolgeArtikel`),
  KEY (`ArtikelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `vdapackplanzuordnung` (
  `VariantenID` INT NOT NULL,
  `VdaPackplanID` INT NOT NULL,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`VariantenID`, `VdaPackplanID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bilder der Basisartikel (BasisartikelImage; Spalten wie in Tests/Kern/FenvitoTests)
CREATE TABLE IF NOT EXISTS `basisartikel_bilder` (
  `BasisArtikelBildID` INT NOT NULL AUTO_INCREMENT,
  `BasisArtikelID` INT,
  `aName` VARCHAR(100),
  `aTyp` VARCHAR(20),
  `bStandard` INT,
  `RahmenID` INT NULL,
  `Position` INT DEFAULT 0,
  `BLOBBILD` LONGBLOB,
  PRIMARY KEY (`BasisArtikelBildID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kategorien je Basisartikel (Basisartikel.KategorienListe; ein neuer Artikel erbt die des Mustersatzes Artikel 1)
CREATE TABLE IF NOT EXISTS `artikelkategorienzuordnung` (
  `ArtikelKategorienZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `KategorienID` INT NOT NULL,
  `BasisArtikelID` INT,
  PRIMARY KEY (`ArtikelKategorienZuordnungID`),
  KEY (`BasisArtikelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Verantwortungsbereiche einer Technologie (VerantwortungsBereich Load/Save, VerantwortungsBereichCollection)
CREATE TABLE IF NOT EXISTS `verantwortungsbereich` (
  `VerantwortBereichID` INT NOT NULL AUTO_INCREMENT,
  `TechnologieID` INT,
  `BereicheID` INT,
  `BearbeiterID` INT,
  `eArt` INT NOT NULL DEFAULT 0,
  `aTaetigkeit` VARCHAR(255),
  `eStatus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`VerantwortBereichID`),
  KEY (`TechnologieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lagereinrichtung (WaWi LagerEinrichtung, ein Satz mit ID 1, den GetEinrichtung lädt; auch der Einzelpreis
-- einer Variante liest sie beim Speichern, so die Variante des Basisartikels einer Technologie)
CREATE TABLE IF NOT EXISTS `lagereinrichtung` (
  `LagerEinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `InventurLoeschen` INT NOT NULL DEFAULT 0,
  `bInvLoeschFlag` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerplatzPruefung` TINYINT(1) NOT NULL DEFAULT 0,
  `StandardlagerID` INT,
  `bMLFuehren` TINYINT(1) NOT NULL DEFAULT 0,
  `DefaultStuecklistenPreislistenID` INT NOT NULL DEFAULT 0,
  `ZweitWaehrungID` INT NOT NULL DEFAULT 0,
  `fpObergrenzeA` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUntergrenzeC` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eDispositionsTypA` INT NOT NULL DEFAULT 0,
  `eDispositionsTypB` INT NOT NULL DEFAULT 0,
  `eDispositionsTypC` INT NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcUntergrenzeA` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcUntergrenzeB` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcAuswertungsArt` INT NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcBerechnungsArt` INT NOT NULL DEFAULT 0,
  `fpGemeinkostenZuschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewinnUndRisikoZuschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLohnkostensatz` DECIMAL(20,6),
  `KalkulationsschemaVerkauf` INT,
  `KalkulationsschemaProduktion` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`LagerEinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO `lagereinrichtung` (`LagerEinrichtungID`) VALUES (1);

-- Namen der Preislisten (LagerEinrichtung.Load/Save; Zeilen ab PreislisteID 0)
CREATE TABLE IF NOT EXISTS `preisliste` (
  `PreislisteID` INT NOT NULL,
  `aBez` TEXT,
  PRIMARY KEY (`PreislisteID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fremdleistung einer Technologieposition (FremdleistungTechPos, Fenvito.Dal.Schema.Fremdleistungtechposzuo)
CREATE TABLE IF NOT EXISTS `fremdleistungtechposzuo` (
  `zuordnungID` INT NOT NULL AUTO_INCREMENT,
  `techPosID` INT NOT NULL DEFAULT 0,
  `aArtikelNummer` VARCHAR(255),
  `aArtikelBezeichnung` VARCHAR(255),
  `aArtikelBezeichnung2` VARCHAR(255),
  `aArtikelBemerkung` TEXT,
  `beistellwert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `bTechnologieRabatte` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`zuordnungID`),
  KEY (`techPosID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Preisanfragen (WaWi-Belegpositionen) zu einer fremd gefertigten Technologieposition (FremdleistungPreisanfrage)
CREATE TABLE IF NOT EXISTS `fremdleistungpreisanfrage` (
  `fremdleistungpreisanfrageid` INT NOT NULL AUTO_INCREMENT,
  `bapid` INT NOT NULL,
  `techposid` INT NOT NULL,
  PRIMARY KEY (`fremdleistungpreisanfrageid`),
  KEY (`techposid`),
  KEY (`bapid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Werkzeuge (Werkzeug: Anlage mit Kopf, Detail und Wartung, Save, Stilllegen; Fertigungsauftrag.RessourcenInaktiv
-- liest stillgelegte Werkzeuge der Auftragspositionen)
CREATE TABLE IF NOT EXISTS `werkzeug` (
  `WerkzeugID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenHeaderID` INT,
  `DetailID` INT,
  `WartungID` INT,
  `UnterTypID` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `LagerplatzID` INT,
  `AnlagegutID` INT,
  `aBemerkung` TEXT,
  `aBemerkungHistory` TEXT,
  `aSeriennummer` VARCHAR(255),
  `FachZahl` INT NOT NULL DEFAULT 0,
  `eStatus` INT NOT NULL DEFAULT 0,
  `eVerwendungsart` INT NOT NULL DEFAULT 0,
  `bStillgelegt` TINYINT(1) NOT NULL DEFAULT 0,
  `dateStillgelegt` DATETIME,
  `fpLaufzeitTageProJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpRuestenStundenProTag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpBearbeitenStundenProTag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpFlaechenBedarf` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpStromRuesten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpStromBearbeiten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenStundeRuesten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenStundeBearbeiten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSonstKostenJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpInstandhaltungKostenJahr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `NutzungsdauerKalkulatorisch` INT NOT NULL DEFAULT 0,
  `NutzungsdauerBilanziell` INT NOT NULL DEFAULT 0,
  `Anschaffungsjahr` INT NOT NULL DEFAULT 0,
  `fpAnschaffungskosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpWiederbeschaffungskosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpSchrottwert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpZinssatz` DECIMAL(18,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`WerkzeugID`),
  KEY (`RessourcenHeaderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Grundlagen einer Kalkulation je Arbeitsgang, Baugruppe, Fremdleistung, Material und Ressource sowie Einkaufspreise
-- (Kalk*Grundlagen, KalkEKP): Spalten aus Fenvito.Dal.Schema und dem, was die Klassen lesen und schreiben
CREATE TABLE IF NOT EXISTS `kalkaggrundlagen` (
  `KalkAGGrundlagenID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `Ta` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `TaWE` INT,
  `TsLohn` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `TsLohnWE` INT,
  `TsMasch` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `TsMaschWE` INT,
  `MengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `KalkulationID` INT,
  `KalkBgGrundlagenID` INT,
  `fpFixeKosten` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `Wartezeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `WartezeitWE` INT,
  `Transportzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `TransportzeitWE` INT,
  `Ausschuss` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `AusschussWE` INT,
  `AusschussQuote` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `TechPosID` INT,
  `Kalkulationssperre` TINYINT(1) NOT NULL DEFAULT 0,
  `MengeAGSoll` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `aPositionsnummer` VARCHAR(255),
  `fremdleistungArtikelID` INT,
  `kalkResGrundlagenID` INT,
  `kalkMatGrundlagenID` INT,
  `kalkFLGrundlagenID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkAGGrundlagenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkbggrundlagen` (
  `KalkBgGrundlagenID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `MengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeVarWE` INT,
  `MengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeFixWE` INT,
  `KalkAGGrundlagenID` INT,
  `eBezugsart` INT NOT NULL DEFAULT 0,
  `VariantenID` INT,
  `losgroesse` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `losgroesseWE` INT,
  `eBezug` INT NOT NULL DEFAULT 0,
  `LieferantID` INT,
  `TechPosMatZuordnungID` INT,
  `aZeichnungsnummer` VARCHAR(255),
  `RabattID` INT,
  `KatalogartikelID` INT,
  `PPSEinheitID` INT,
  `KatalogartikelMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `KatalogartikelEinheit` VARCHAR(255),
  `bFaktorVkZuEk` TINYINT(1) NOT NULL DEFAULT 0,
  `fpfaktorekzuvk` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkBgGrundlagenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkflgrundlagen` (
  `KalkFLGrundlagenID` INT NOT NULL AUTO_INCREMENT,
  `aArtikelnummer` VARCHAR(255),
  `aArtikelbezeichnung` VARCHAR(255),
  `KalkAGGrundlagenID` INT,
  `TechPosID` INT,
  `LieferantenID` INT,
  `RabattID` INT,
  `beistellwert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpFaktorZuPPSeinheit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `arbeitsgangid` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkFLGrundlagenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkmatgrundlagen` (
  `KalkMatGrundlagenID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `MengeVar` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeVarWE` INT,
  `MengeFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `MengeFixWE` INT,
  `KalkAGGrundlagenID` INT,
  `VariantenID` INT,
  `eBezug` INT NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMaterialFaktor` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `LieferantID` INT,
  `TechPosID` INT,
  `RabattID` INT,
  `KatalogartikelID` INT,
  `PPSEinheitID` INT,
  `KatalogartikelMenge` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `KatalogartikelEinheit` VARCHAR(255),
  `MatPositionID` INT,
  `bFaktorVkZuEk` TINYINT(1) NOT NULL DEFAULT 0,
  `fpfaktorekzuvk` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkMatGrundlagenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkresgrundlagen` (
  `KalkResGrundlagenID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aNummer` VARCHAR(255),
  `eTyp` INT NOT NULL DEFAULT 0,
  `bRuesten` TINYINT(1) NOT NULL DEFAULT 0,
  `bBearbeitung` TINYINT(1) NOT NULL DEFAULT 0,
  `fpKostenTaMin` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenTsMin` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKostenFix` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `KalkAGGrundlagenID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KalkResGrundlagenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kalkekp` (
  `kalkEKPID` INT NOT NULL AUTO_INCREMENT,
  `kalkMengenStaffelID` INT,
  `kalkBGGundlagenID` INT,
  `kalkFLGrundlagenID` INT,
  `kalkMatGrundlagenID` INT,
  `fpEK` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `aLieferant` VARCHAR(255),
  `Lieferzeit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `LieferzeitWE` INT,
  `KatalogartikelID` INT,
  `fpEKwaehr` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `waehrungid` INT,
  `fpkurs` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpMinBestellwert` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `rabattID` INT,
  `kundenid` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`kalkEKPID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;


-- Grob- und Kalenderwochenterminierung je Auftragsposition (GrobterminierungPosition, KwTerminierungPosition;
-- der PPS-VerweisManager fragt beide, um die Terminierungsart eines Auftrags zu finden)
CREATE TABLE IF NOT EXISTS `grobterminierungposition` (
  `gtPositionID` INT NOT NULL AUTO_INCREMENT,
  `auftragID` INT,
  `fapid` INT,
  `ArbeitsgangID` INT,
  `DateStart` DATETIME,
  `DateEnde` DATETIME,
  `fpDauer` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpDauerWE` INT,
  PRIMARY KEY (`gtPositionID`),
  KEY (`auftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kwterminierungposition` (
  `kwPositionID` INT NOT NULL AUTO_INCREMENT,
  `auftragID` INT,
  `fapid` INT,
  `kw` INT NOT NULL DEFAULT 0,
  `DateStart` DATETIME,
  `DateEnde` DATETIME,
  `bManuell` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`kwPositionID`),
  KEY (`auftragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Produktionsartikel in der Produktionsliste (Variante: bPPSArtikelInProduktionsliste; Produktionsvorschläge
-- lesen sie zu jedem Artikel)
CREATE TABLE IF NOT EXISTS `produktionsartikelzuordnung` (
  `VariantenID` INT NOT NULL,
  `bPPSArtikelInProduktionsliste` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Staffelpreise (Rabatt/RabattCollection; Fremdleistungs-Preisanfragen lesen die Staffeln einer Technologieposition):
-- dieselbe Tabelle wie 012_WaWi_Artikel.sql des Zweigs artikel, beim Zusammenführen eine der beiden Kopien streichen
-- Rabatte, Staffel- und Sonderpreise (Rabatt, RabattCollection; Spalten nach Fenvito.Dal.Schema.RabatteTable und Rabatt.Save)
CREATE TABLE IF NOT EXISTS `rabatte` (
  `RabattID` INT NOT NULL AUTO_INCREMENT,
  `TechPosID` INT,
  `VariantenID` INT,
  `ArtikelKategorieID` INT,
  `KundenID` INT,
  `KundenKategorieID` INT,
  `LieferantID` INT,
  `LieferantenartikelID` INT,
  `HerstellerID` INT,
  `ProjektID` INT,
  `MatEigenleistungID` INT,
  `WaehrungID` INT,
  `KalkulationsschemaID` INT NOT NULL DEFAULT 0,
  `fpAbMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMinBestellwert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateVon` DATETIME,
  `dateBis` DATETIME,
  `BelegNr` BIGINT,
  `BelegTyp` INT,
  `eWaWiBereich` INT NOT NULL DEFAULT 0,
  `eRabattTyp` INT NOT NULL DEFAULT 0,
  `aKundenArtikelnummer` VARCHAR(255),
  `aArtikelBez` VARCHAR(255),
  `aBemerkung` VARCHAR(255),
  `aAngebotnummer` VARCHAR(255),
  `Lieferzeit` DECIMAL(20,6),
  `LieferzeitWE` INT,
  `bKalkulationsSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bTechnologiespezifisch` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`RabattID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;