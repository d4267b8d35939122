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

-- Lagervarianten und Lagereinzelobjekte verweisen auf ihre Variante (varianten aus 012_WaWi.sql; die Prüfung der
-- Schlüssel ruht, solange diese Tabellen angelegt werden, damit die Reihenfolge der Dateien nicht zählt): die
-- Lagervarianten gehen mit der Variante, Lagereinzelobjekte verhindern ihr Löschen (Basisartikel.Delete löscht sie nur
-- ohne Bestand und erwartet sonst den Fehler des Schlüssels: "Der Artikel kann nicht gelöscht werden ...")
SET FOREIGN_KEY_CHECKS=0;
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
  KEY (`VariantenID`, `LagerplatzID`),
  FOREIGN KEY (`VariantenID`) REFERENCES `varianten` (`VariantenID`) ON DELETE CASCADE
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
  KEY (`VariantenID`, `LagerplatzID`),
  FOREIGN KEY (`VariantenID`) REFERENCES `varianten` (`VariantenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
SET FOREIGN_KEY_CHECKS=1;

-- Verbrauchsobjekte der Konsignation: Kopien der aus dem Lieferantenkonsignationslager entnommenen Lagereinzelobjekte
-- (Verbrauchsobjekte.speichern aus Lagerverwaltung und Materialentnahmeschein; VerbrauchsobjektListe liest sie je Einkaufs-
-- bzw. Verkaufsposition für Verbrauchsmeldung und Konsignationsliste)
CREATE TABLE IF NOT EXISTS `verbrauchsobjekte` (
  `ObjektID` INT NOT NULL AUTO_INCREMENT,
  `VariantenID` INT,
  `VerkaufsBelegID` INT,
  `VerkaufArtikelPositionenID` INT,
  `EinkaufsBelegID` INT,
  `EinkaufArtikelPositionenID` INT,
  `FapID` INT,
  `EKFaktorID` INT,
  `LieferantID` INT,
  `HerstellerID` INT,
  `bLoschbar` TINYINT(1) NOT NULL DEFAULT 0,
  `bMeldungerstellt` TINYINT(1) NOT NULL DEFAULT 0,
  `xNullMengeFlag` TINYINT(1) NOT NULL DEFAULT 0,
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aChargenNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `aBezeichnung` VARCHAR(255),
  `aBemerkungen` TEXT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateLagerbewegung` DATETIME,
  `dateEinkauf` DATETIME,
  `dateHerstellung` DATETIME,
  `dateMHD` DATETIME,
  `dateVerfall` DATETIME,
  PRIMARY KEY (`ObjektID`),
  KEY (`EinkaufArtikelPositionenID`),
  KEY (`VerkaufArtikelPositionenID`)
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
  -- Markierung der Lagerkonsistenzprüfung (Lagerkonsistenz.GetBestelltVerfügtAbweichnungen, Make_Tmp*, korrektur_FirstMatch)
  `CheckTag` INT NOT NULL DEFAULT 0,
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

-- Artikelvarianten einer Inventur (InventurVariante: Soll/Ist je Lagerplatz bzw. Lagereinzelobjekt, mit den Texten von
-- Artikel und Lager zum Zeitpunkt der Aufnahme); die Zählliste wird erst nach der Aufnahme zugeordnet, VariantenID
-- nullt Basisartikel.Delete
CREATE TABLE IF NOT EXISTS `inventurvariante` (
  `InventurVarianteID` INT NOT NULL AUTO_INCREMENT,
  `InventurID` INT NOT NULL DEFAULT 0,
  `ZaehllisteID` INT,
  `VariantenID` INT,
  `GeschaeftspartnerID` INT,
  `aGeschaefstpartnerBezeichnung` VARCHAR(255),
  `fpSollWert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSollMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpIstMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpIstWert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `aVariantenBezeichnung` VARCHAR(255),
  `aVariantenBezeichnung2` VARCHAR(255),
  `aVariantenNummer` VARCHAR(255),
  `aHerstellernummer` VARCHAR(255),
  `LagerOrtID` INT NOT NULL DEFAULT 0,
  `aLagerortBezeichnung` VARCHAR(255),
  `aLagerortNummer` VARCHAR(255),
  `LagerBereichID` INT NOT NULL DEFAULT 0,
  `aLagerbereich` VARCHAR(255),
  `aLagerbereichNummer` VARCHAR(255),
  `LagerplatzID` INT NOT NULL DEFAULT 0,
  `LagerplatzNummer` INT NOT NULL DEFAULT 0,
  `aLagerplatzBezeichnung` VARCHAR(255),
  `aSeriennummer` VARCHAR(255),
  `aChargennummer` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aZeichnungsnummerStamm` VARCHAR(255),
  `aKommentar` TEXT,
  `LagerObjektID` INT,
  PRIMARY KEY (`InventurVarianteID`),
  KEY (`InventurID`),
  KEY (`VariantenID`),
  KEY (`ZaehllisteID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zähllisten einer Inventur (Zählliste; Auswahlart = Aufzählungsart << 4 | Auswahlart, Einschränkung auf Artikel oder
-- Lager bleibt NULL)
CREATE TABLE IF NOT EXISTS `zaehlliste` (
  `ZaehllisteID` INT NOT NULL AUTO_INCREMENT,
  `InventurID` INT NOT NULL DEFAULT 0,
  `aNummer` VARCHAR(255),
  `ZaehlerID` INT NOT NULL DEFAULT 0,
  `Auswahlart` INT NOT NULL DEFAULT 0,
  `ArtikelID` INT,
  `LagerID` INT,
  `LagerbereichID` INT,
  `LagerplatzID` INT,
  `Positionen` INT NOT NULL DEFAULT 0,
  `dateDatum` DATETIME,
  PRIMARY KEY (`ZaehllisteID`),
  KEY (`InventurID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Umlagerungen einer Inventur (InventurLagerbuchung; die Umlagerungsliste fasst sie zusammen, Intrastat meldet die
-- grenzüberschreitenden und setzt bIntraGemeldet)
CREATE TABLE IF NOT EXISTS `inventurlagerbuchung` (
  `InventurLagerbuchungID` INT NOT NULL AUTO_INCREMENT,
  `InventurID` INT NOT NULL DEFAULT 0,
  `VariantenID` INT NOT NULL DEFAULT 0,
  `AusgangsLagerOrtID` INT NOT NULL DEFAULT 0,
  `AusgangsLOBereichID` INT NOT NULL DEFAULT 0,
  `AusgangsLOPlatzID` INT NOT NULL DEFAULT 0,
  `ZielLagerOrtID` INT NOT NULL DEFAULT 0,
  `ZielLOBereichID` INT NOT NULL DEFAULT 0,
  `ZielLOPlatzID` INT NOT NULL DEFAULT 0,
  `aVariantenBezeichnung` VARCHAR(255),
  `aVariantenBezeichnung2` VARCHAR(255),
  `aVariantenNummer` VARCHAR(255),
  `aHerstellernummer` VARCHAR(255),
  `aKommentar` TEXT,
  `aAusgangsLagerBezeichnung` VARCHAR(255),
  `aZielLagerBezeichnung` VARCHAR(255),
  `aSeriennummer` VARCHAR(255),
  `aChargennummer` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aZeichnungsnummerStamm` VARCHAR(255),
  `fpMengeAusgangslager` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMengeZiellager` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmlagerungsmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateAusgang` DATETIME,
  `dateEingang` DATETIME,
  `LeoID` INT,
  `bGebucht` TINYINT(1) NOT NULL DEFAULT 0,
  `bIntraGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`InventurLagerbuchungID`),
  KEY (`InventurID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zuordnung der Gebinde zu den Lagereinzelobjekten (die Suche der Lagereinzelobjekte verbindet sie immer)
CREATE TABLE IF NOT EXISTS `gebindelagereinzelobjektzuordnungen` (
  `GebindeID` INT NOT NULL,
  `LagerEinzelObjektID` INT NOT NULL,
  PRIMARY KEY (`GebindeID`, `LagerEinzelObjektID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Das Standardlager (Lagerort Typ 1 mit Standardbereich und -platz: LagerManager.GetStandardLagerDefaultPlatz_DB, die
-- Vorgabe der Lagereinrichtung) und darin die Systembereiche mit ihrem Standardplatz, die LagerManager.Get_LagerDefaultPlatz
-- je Lagertyp sucht (eTyp: 1 Wareneingang, 2 Inventur, 3 Warenausgang, 4 Reparatur, 6 Kundenbeistellung,
-- 7 Lieferantenbeistellung, 8 Lieferantenkonsignation). Kundenkonsignation (5) und Manuelle Lagerwahl (9) legt der Code
-- beim ersten Gebrauch selbst an (Bereich 200 bzw. 99). Wie ein im Programm angelegtes Lager (Lager.Bedarfsliste) zählt
-- es für die Bestellvorschläge (bBedarfsliste).
INSERT IGNORE INTO `lagerort` (`LagerortID`, `AnschriftID`, `aBez`, `aNummer`, `aNotizen`, `aTel`, `aVorw`, `aFax`, `aMobil`, `aMobilVorw`, `aEmail`, `eTyp`, `bBedarfsliste`)
  VALUES (1, 0, 'Hauptlager', '1', '', '', '', '', '', '', '', 1, 1);
INSERT IGNORE INTO `lagerbereich` (`LagerBereichID`, `LagerOrtID`, `aBez`, `aNummer`, `aBemerkung`, `bDefault`, `eTyp`) VALUES
  (1, 1, 'Lager', '1', '', 1, 0), (2, 1, 'Wareneingangslager', '2', '', 0, 1), (3, 1, 'Inventurlager', '3', '', 0, 2),
  (4, 1, 'Warenausgangslager', '4', '', 0, 3), (5, 1, 'Reparaturlager', '5', '', 0, 4), (6, 1, 'Kundenbeistelllager', '6', '', 0, 6),
  (7, 1, 'Lieferantenbeistelllager', '7', '', 0, 7), (8, 1, 'Lieferantenkonsignationslager', '8', '', 0, 8);
INSERT IGNORE INTO `lagerplatz` (`LagerplatzID`, `LagerbereichID`, `LagerortID`, `Nummer`, `aBez`, `bDefault`)
  SELECT `LagerBereichID`, `LagerBereichID`, 1, `aNummer`, `aBez`, 1 FROM `lagerbereich` WHERE `LagerBereichID` BETWEEN 1 AND 8;
UPDATE `lagereinrichtung` SET `StandardlagerID` = 1 WHERE `LagerEinrichtungID` = 1 AND `StandardlagerID` IS NULL;
