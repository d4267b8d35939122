-- Mandantendatenbank, Teil 012_WaWi: Tabellen der Warenwirtschaft, soweit das Programm sie liest und schreibt.
-- Spaltennamen aus Fenvito.Dal.Schema und dem SQL im Code, Typen nach den Namensvorsilben
-- (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl).

CREATE TABLE IF NOT EXISTS `ppseinheit` (
  `EinheitID` INT NOT NULL AUTO_INCREMENT,
  `aEinheitenzeichen` VARCHAR(255),
  `aBez` VARCHAR(255),
  `aBezeichnungMZ` VARCHAR(255),
  `KategorieID` INT NOT NULL DEFAULT 0,
  `fpFaktor` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `BezeichnungID` INT NOT NULL DEFAULT 0,
  `BezeichnungMehrzahlID` INT NOT NULL DEFAULT 0,
  `EinheitZeichenID` INT NOT NULL DEFAULT 0,
  `aERechnungKolumbienCode` VARCHAR(255),
  `aERechnungUNN20N21Code` VARCHAR(255),
  `bDefault` TINYINT(1) NOT NULL DEFAULT 0,
  `bGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `bSystem` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinheitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `basisartikel` (
  `BasisArtikelID` INT NOT NULL AUTO_INCREMENT,
  `DefaultLieferantID` INT,
  `DefaultHerstellerID` INT,
  `StSchlVkID` INT,
  `StSchlEkID` INT,
  `kostenkontoID` INT,
  `erloeskontoID` INT,
  `kostenstelleID` INT,
  `kostentraegerID` INT,
  `kurzBeschrID` INT,
  `langbeschrID` INT,
  `aMatchCode` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `dateVersionVon` DATETIME,
  `fpVKMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpFaktorVKzuPPS` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `PPSEinheitID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `eSerienNrVerw` INT NOT NULL DEFAULT 0,
  `eChargenNrVerw` INT NOT NULL DEFAULT 0,
  `eZeichnungsNrVerw` INT NOT NULL DEFAULT 0,
  `eEKPSchema` INT NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bLoeschsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bAendersperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bLoeschmarke` TINYINT(1) NOT NULL DEFAULT 0,
  `bNegativbestandWarnung` TINYINT(1) NOT NULL DEFAULT 0,
  `bNegativbestandZulassen` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerfuegtbestandueberschreitenZulassen` TINYINT(1) NOT NULL DEFAULT 0,
  `bBestandfuehrung` TINYINT(1) NOT NULL DEFAULT 0,
  `bMHD` TINYINT(1) NOT NULL DEFAULT 0,
  `bKondition` TINYINT(1) NOT NULL DEFAULT 0,
  `bDruckUnterdruecken` TINYINT(1) NOT NULL DEFAULT 0,
  `bKeinePreiseSpeichernVK` TINYINT(1) NOT NULL DEFAULT 0,
  `bMLFuehrung` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerplatzfuehrung` TINYINT(1) NOT NULL DEFAULT 0,
  `eBruttoNetto` INT NOT NULL DEFAULT 0,
  `dateAngelegt` DATETIME,
  `dateGeaendert` DATETIME,
  `bArtikelsperreEK` TINYINT(1) NOT NULL DEFAULT 0,
  `bArtikelsperreVK` TINYINT(1) NOT NULL DEFAULT 0,
  `bProvision` TINYINT(1) NOT NULL DEFAULT 0,
  `bPositionsrabatt` TINYINT(1) NOT NULL DEFAULT 0,
  `bSkonto` TINYINT(1) NOT NULL DEFAULT 0,
  `bBoni` TINYINT(1) NOT NULL DEFAULT 0,
  `aFakturahinweis` VARCHAR(255) NOT NULL DEFAULT '',
  `GarantieEK` INT NOT NULL DEFAULT 0,
  `GarantieVK` INT NOT NULL DEFAULT 0,
  `IntraLandID` INT,
  `IntraRegionID` INT,
  `aWarenNr` VARCHAR(255) NOT NULL DEFAULT '',
  `eArtikelTyp` INT NOT NULL DEFAULT 0,
  `aBauform` VARCHAR(255) NOT NULL DEFAULT '',
  `aLetztesKalkulationsschema` VARCHAR(255) NOT NULL DEFAULT '',
  `aLetztesKalkulationsschemaHerstellkosten` VARCHAR(255) NOT NULL DEFAULT '',
  `aLetztesKalkulationsschemaEinkaufsstaffeln` VARCHAR(255) NOT NULL DEFAULT '',
  `bKalksperre` TINYINT(1) NOT NULL DEFAULT 0,
  `deziLohnminuten` INT NOT NULL DEFAULT 0,
  `EKFaktorID` INT,
  `bWebshop` TINYINT(1) NOT NULL DEFAULT 0,
  `aInfofeld` VARCHAR(255) NOT NULL DEFAULT '',
  `bLebenslauf` TINYINT(1) NOT NULL DEFAULT 0,
  `bFaktorPPSzuVK` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `dateLtzEinkauf` DATETIME,
  `dateLtzVerkauf` DATETIME,
  `QStGewinnJurPersID` INT,
  `QStGewinnNatPersID` INT,
  `SammelkontoEK` INT,
  `SammelkontoVK` INT,
  `eEkEinheitModus` INT NOT NULL DEFAULT 0,
  `VkEinheitID` INT,
  `eVkEinheitModus` INT NOT NULL DEFAULT 0,
  `bROHS` TINYINT(1) NOT NULL DEFAULT 0,
  `aBez` VARCHAR(255),
  -- Flags, die Basisartikel.Load/Save lesen und schreiben
  PRIMARY KEY (`BasisArtikelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Einkaufsfaktoren (EinkaufsFaktor: Einkaufsmenge und -einheit, Faktor Einkauf zu Verkauf); Artikel und Positionen zeigen mit EKFaktorID darauf
CREATE TABLE IF NOT EXISTS `einkauffaktor` (
  `EKFaktorID` INT NOT NULL AUTO_INCREMENT,
  `fpEKMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpFaktorEkZuVk` DECIMAL(20,6) NOT NULL DEFAULT 1,
  `bFaktorVkZuEk` TINYINT(1) NOT NULL DEFAULT 0,
  `EkEinheitID` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`EKFaktorID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `varianten` (
  `VariantenID` INT NOT NULL AUTO_INCREMENT,
  `BasisArtikelID` INT,
  `TechnologieID` INT,
  `aAddon` VARCHAR(255),
  `aArtikelNummer` VARCHAR(255),
  `aArtikelNummer2` VARCHAR(255) NOT NULL DEFAULT '',
  `aBarcode` VARCHAR(255),
  `aBeschr` VARCHAR(255) NOT NULL DEFAULT '',
  `aBez` VARCHAR(255) NOT NULL DEFAULT '',
  `bGebinde` TINYINT(1) NOT NULL DEFAULT 0,
  `bLoeschsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `dateAPGueltigBis` DATETIME,
  `dateAPGueltigVon` DATETIME,
  `fpAktionspreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBestand` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreite` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBreiteWE` INT,
  `fpEKPManuell` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewichtWE` INT,
  `fpHoehe` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpHoeheWE` INT,
  `fpLaenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLaengeWE` INT,
  `fpLetzterEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpLetzterEKPHauptlief` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL4` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL5` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpPL6` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eDispositionsTyp` INT NOT NULL DEFAULT 0,
  `ArtikelbezeichnungID` INT,
  `Artikelbezeichnung2ID` INT,
  -- Variante.Insert legt die Zeile ohne Texte an; Load liest sie als Text, und die Belegposition übernimmt sie in
  -- ihre Spalten (aArtikelNummer2, aBez1, aBez2, aLieferantennummer: NOT NULL)
  `aHerstellernummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aBasisartikelArtikelnummer` VARCHAR(255),
  `DefaultLagerplatzID` INT,
  `WerkzeugID` INT,
  `PruefplanID` INT,
  `fpZuschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateLetzterEKP` DATETIME,
  `dateSchema` DATETIME,
  `fpInventurWert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateInventurAbschluss` DATETIME,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  `fpOffsetBestell` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpOffsetBestellWE` INT,
  `eABCTyp` VARCHAR(255),
  `aABC` VARCHAR(255),
  `fpVerfuegt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBestellt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProduziert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRetoureEK` DECIMAL(20,6),
  `fpRetoureVK` DECIMAL(20,6),
  `fpReserviert` DECIMAL(20,6),
  `fpTendenz` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateTendenz` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  -- Spalten, die Variante.Load/Save lesen und schreiben
  `fpEP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`VariantenID`),
  -- Basisartikel.Delete löscht nur den Kopf: die Varianten gehen mit ihm (Lagereinzelobjekte mit Bestand verhindern
  -- das, siehe 012_WaWi_Lager.sql)
  FOREIGN KEY (`BasisArtikelID`) REFERENCES `basisartikel` (`BasisArtikelID`) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `einkaufbeleg` (
  `BelegID` INT NOT NULL AUTO_INCREMENT,
  `AngebotAblehnungsgrundID` INT,
  `AnschriftID` INT,
  `BearbeiterID` INT,
  `BelegNummer` INT,
  -- zweite Belegnummer als Text (die des Lieferanten; BelegBase liest sie mit GetString)
  `BelegNummer2` VARCHAR(255) NOT NULL DEFAULT '',
  `BelegTyp` INT,
  `GeschaeftspartnerID` INT,
  `dateAusgang` DATETIME,
  `dateFaellig` DATETIME,
  `fpGesamtwert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateErstellung` DATETIME,
  `eTypSchluessel` INT NOT NULL DEFAULT 0,
  `StandardlieferanschriftID` INT,
  `eBruttoNetto` INT NOT NULL DEFAULT 0,
  `BankVerbindungID` INT,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `aFakturahinweis` VARCHAR(255),
  `BetreuerID` INT,
  `Kundennummer` INT NOT NULL DEFAULT 0,
  `dateLetzteAenderung` DATETIME,
  `dateFaellig2` DATETIME,
  `dateBestFaellig` DATETIME,
  `dateMHD` DATETIME,
  `aNotizen` VARCHAR(255),
  `aLieferantenBez` VARCHAR(255),
  `aLieferantenBez2` VARCHAR(255),
  `aLieferantenBez3` VARCHAR(255),
  `aLieferantenAnsp` VARCHAR(255),
  `Version` INT NOT NULL DEFAULT 0,
  `ZahlungsBedID` INT,
  `fpGesamtwertSchlussrechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohgewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSteuerBetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSteuerBetragSchlussrechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEnergieZuschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpProformarechnungsBetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBezahlt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRueckgeld` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateLetzteZahlung` DATETIME,
  `bDatevAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `eUBLXMLExportstatus` INT NOT NULL DEFAULT 0,
  `bGebucht` TINYINT(1) NOT NULL DEFAULT 0,
  `bGeschuetzt` TINYINT(1) NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `bBestaetigt` TINYINT(1) NOT NULL DEFAULT 0,
  `bBezahlt` TINYINT(1) NOT NULL DEFAULT 0,
  `dateAUbestAm` DATETIME,
  `fpStSchlWert1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlWert2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlWert3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlSteuerBetrag1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlSteuerBetrag2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlSteuerBetrag3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragQStGewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragQStMwSt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragQStGwSt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `OrtID` INT,
  `xDefaultArtikelDruckAnsicht` INT NOT NULL DEFAULT 0,
  `xDefaultArtikelDruckAnsichtVorbeleg` INT NOT NULL DEFAULT 0,
  `xBelegDruckeinstellungen` INT NOT NULL DEFAULT 0,
  `DefaultLagerplatzID` INT,
  `kontoID` INT,
  `defaultKostenstelleID` INT,
  `defaultKostentraegerID` INT,
  `DefaultProjektID` INT,
  `eChargenVorgabe` INT NOT NULL DEFAULT 0,
  `eSerialVorgabe` INT NOT NULL DEFAULT 0,
  `eZeichnungsnummerVorgabe` INT NOT NULL DEFAULT 0,
  `bKomplettLieferung` TINYINT(1) NOT NULL DEFAULT 0,
  `bKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bDirektLieferung` TINYINT(1) NOT NULL DEFAULT 0,
  `aObjektBez` VARCHAR(255),
  `anspID` INT,
  `VertragID` INT,
  `fpKurs` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateKursVom` DATETIME,
  `waehrungID` INT,
  `bIsFremdwaehrung` TINYINT(1) NOT NULL DEFAULT 0,
  `bFix` TINYINT(1) NOT NULL DEFAULT 0,
  `FixeLieferanschriftID` INT,
  `RechnungGeschaeftspartnerID` INT,
  `RechnungAnsprechID` INT,
  `aRechnungAnspBez` VARCHAR(255),
  `aGaebFormat` VARCHAR(255),
  `FormularID` INT,
  `Preisliste` INT NOT NULL DEFAULT 0,
  -- NULL ist ein freier Steuerschlüsselplatz (BelegBase liest ihn mit DBToInt als -1, Save schreibt null)
  `StSchlID1` INT,
  `StSchlID2` INT,
  `StSchlID3` INT,
  `DefaultVertreterID1` INT,
  `DefaultVertreterID2` INT,
  `ProzentFuerVertreter2` INT NOT NULL DEFAULT 0,
  `defaultKostenstelleID2` INT,
  `defaultKostentraegerID2` INT,
  `defaultKostenstelleID3` INT,
  `defaultKostentraegerID3` INT,
  `chargenAddon` INT NOT NULL DEFAULT 0,
  `serialAddon` INT NOT NULL DEFAULT 0,
  `zeichnungsAddon` INT NOT NULL DEFAULT 0,
  `positionsnummernSchrittweite` INT NOT NULL DEFAULT 0,
  `Positionen` INT NOT NULL DEFAULT 0,
  `Chance` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  -- Belegstatus, den BelegBase.Load und Beleg_aus_DB lesen
  `bRechnungErhalten` TINYINT(1) NOT NULL DEFAULT 0,
  `bWareErhalten` TINYINT(1) NOT NULL DEFAULT 0,
  `bVorgangAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `Druckstatus` TINYINT(1) NOT NULL DEFAULT 0,
  `bVertreterAbgerechnet` TINYINT(1) NOT NULL DEFAULT 0,
  -- Gesamtgewicht als Wert und Einheit (WE.GetWertEinheit: ohne Einheit kein Gewicht)
  `fpGesamtgewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtgewichtWE` INT,
  PRIMARY KEY (`BelegID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bestellungartikelpositionen` (
  `BestellungArtikelPositionenID` INT NOT NULL AUTO_INCREMENT,
  `ArtikelID` INT,
  `AusgangslagerplatzID` INT,
  `BelegPosition` INT NOT NULL DEFAULT 0,
  `BestellungID` INT NOT NULL DEFAULT 0,
  `KostenkontoID` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `LagerbelegeErzeugen` INT NOT NULL DEFAULT 0,
  `LagerplatzID` INT,
  `LieferanschriftID` INT,
  `LieferantenArtikelstammID` INT,
  `ProjektID` INT,
  `StuecklisteID` INT,
  `VertreterID1` INT,
  `VertreterID2` INT,
  `VorgaengerArtikelPositionenID` INT,
  `ZugeordneterGeschaeftspartnerID` INT,
  `aArtikelNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aArtikelNummer2` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegPositionsNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegPositionsNummerAlternativ` VARCHAR(255) NOT NULL DEFAULT '',
  `aBez1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBez2` VARCHAR(255) NOT NULL DEFAULT '',
  `aKundenpositionsnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aKurzText` VARCHAR(255) NOT NULL DEFAULT '',
  `aLangText` VARCHAR(255) NOT NULL DEFAULT '',
  `aLieferantennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aNotizen` VARCHAR(255) NOT NULL DEFAULT '',
  `aVersion` VARCHAR(255) NOT NULL DEFAULT '',
  `aZeichnungsnummer` VARCHAR(255) NOT NULL DEFAULT '',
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
  `xTeilsumme` INT NOT NULL DEFAULT 0,
  -- was Beleg_aus_DB je Position liest (Quellensteuer, Ort, Konsignation, Einkaufsfaktor, Einheitenmodus)
  `QStGewinnStID` INT,
  `QStMwStID` INT,
  `QStGwStID` INT,
  `OrtID` INT,
  `bEinkauf` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `EKFaktorID` INT NOT NULL DEFAULT 0,
  `eEinheitModus` INT NOT NULL DEFAULT 0,
  -- was BasisArtikelPosition.Load außerdem liest
  `bBeistellEigentum` TINYINT(1) NOT NULL DEFAULT 0,
  `bFix` TINYINT(1) NOT NULL DEFAULT 0,
  `bKonditionsartikel` TINYINT(1) NOT NULL DEFAULT 0,
  `bRechnungsrestGeandert` TINYINT(1) NOT NULL DEFAULT 0,
  `bRetourePos` TINYINT(1) NOT NULL DEFAULT 0,
  `fpAbschlagswert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelGewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtgewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtpreisSchlussrechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVKPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUeberlieferungMenge` DECIMAL(20,6),
  `FolgeverarbeitungsParentID` INT,
  `KundenArtikelstammID` INT,
  `ParentPosID` INT,
  `SammelkontoEK` INT,
  `SammelkontoVK` INT,
  `VertragsPeriode` INT,
  `VorgaengerFolgeVerarbeitungsID` INT,
  `eFolgeverarbeitungsTyp` INT,
  `aArtikelbezeichnungSprache` VARCHAR(255) NOT NULL DEFAULT '',
  `aArtikelbezeichnung2Sprache` VARCHAR(255) NOT NULL DEFAULT '',
  `aFlNotiz` VARCHAR(255) NOT NULL DEFAULT '',
  `aKundenartikelnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `dateMHD` DATETIME,
  `SteuerschluesselID` INT NOT NULL DEFAULT 0,
  `ProzentFuerVertreter2` INT NOT NULL DEFAULT 0,
  `fpEinzelGewichtWE` INT NOT NULL DEFAULT 0,
  `xArtikelDruckAnsicht` INT NOT NULL DEFAULT 0,
  `xStuecklistenImportObjekte` INT NOT NULL DEFAULT 0,
  `xStuecklistenImportType` INT NOT NULL DEFAULT 0,
  -- lieferbare Menge einer offenen Bestellposition (Lagerverwaltung.UpdateBelegeLieferbarkeit: Bestand bzw. ganze Sätze)
  `Lieferfertig` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`BestellungArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Positionen gehören zu ihrem Beleg (BelegBase.Delete löscht sie vor dem Kopf): Geschäftspartner.Delete löscht die Angebote
-- und Proformarechnungen eines Partners mit ihren Positionen; die Positionen jedes anderen Belegs verweigern es über diesen
-- Schlüssel. Die Prüfung ruht beim Anlegen, damit ältere Mandanten mit Positionen gelöschter Belege das Skript durchlaufen
SET FOREIGN_KEY_CHECKS=0;
ALTER TABLE `bestellungartikelpositionen` ADD CONSTRAINT `bestellungartikelpositionen_Beleg` FOREIGN KEY IF NOT EXISTS (`BestellungID`) REFERENCES `einkaufbeleg` (`BelegID`);
SET FOREIGN_KEY_CHECKS=1;

CREATE TABLE IF NOT EXISTS `einkaufartikelpositionen` (
  `EinkaufArtikelPositionenID` INT NOT NULL AUTO_INCREMENT,
  `BestellungArtikelPositionenID` INT,
  `BelegID` INT NOT NULL DEFAULT 0,
  -- was Beleg_aus_DB (Positionen eines Belegs zum Verbuchen) und die offenen Lieferscheinwerte der Partner lesen
  `VorgaengerPositionID` INT,
  `aBelegPositionsNummer` VARCHAR(255) NOT NULL DEFAULT '',
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpInRechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAbschlagMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVKPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGesamtpreisSchlussrechnung` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAbschlagswert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bRetourePos` TINYINT(1) NOT NULL DEFAULT 0,
  `KostenkontoID` INT,
  `SteuerschluesselID` INT NOT NULL DEFAULT 0,
  `SammelkontoEK` INT,
  `SammelkontoVK` INT,
  -- was FolgeArtikelPosition.Load außerdem liest
  `BelegPosition` INT NOT NULL DEFAULT 0,
  `fpAbgerufeneMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpueberlieferungmenge` DECIMAL(20,6),
  `fpRetoureMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bRechnungsrestGeandert` TINYINT(1) NOT NULL DEFAULT 0,
  `fpMaxMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAb2ReMenge` DECIMAL(20,6),
  `fpEKRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRohertrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `vertreterID1` INT,
  `vertreterID2` INT,
  `prozentfuervertreter2` INT NOT NULL DEFAULT 0,
  `bLagerbebucht` TINYINT(1) NOT NULL DEFAULT 0,
  `xArtikelDruckAnsicht` INT NOT NULL DEFAULT 0,
  `dateMHD` DATETIME,
  `aKurzText` VARCHAR(255) NOT NULL DEFAULT '',
  `aLangText` VARCHAR(255) NOT NULL DEFAULT '',
  `aFlNotiz` VARCHAR(255) NOT NULL DEFAULT '',
  `aArtikelbezeichnungSprache` VARCHAR(255) NOT NULL DEFAULT '',
  `aArtikelbezeichnung2Sprache` VARCHAR(255) NOT NULL DEFAULT '',
  `AusgangslagerplatzID` INT,
  `LagerPlatzID` INT,
  `fpEinzelGewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelGewichtWE` INT NOT NULL DEFAULT 0,
  `fpGesamtgewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateFaellig1` DATETIME,
  `dateFaellig2` DATETIME,
  `VerknuepfteEinkaufArtikelPositionID` INT,
  -- schon in einer Intrastat-Meldung (Intrastat liest nur 0 und setzt 1 beim Abschließen der Meldung)
  `bIntraGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinkaufArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- lagerplanung.WaWiBelegPosID führt die IDs beider Positionstabellen (FolgeArtikelPosition liest ihre Planung über die
-- Hauptposition, ihre eigene und die Vorgängerposition): die Folgepositionen zählen ab 1000000000, damit keine ID einer
-- Hauptposition gleicht (sonst gab ein Rüstschein die Verfügung einer fremden Auftragsposition frei)
ALTER TABLE `einkaufartikelpositionen` AUTO_INCREMENT=1000000000;

-- Textpositionen der Hauptbelege (BestellungTextPosition) und der Folgebelege (BelegTextPosition; ohne eigenen Text der des Hauptbelegs)
CREATE TABLE IF NOT EXISTS `bestellungtextpositionen` (
  `BestellungTextPositionenID` INT NOT NULL AUTO_INCREMENT,
  `BestellungID` INT,
  `BelegPosition` INT NOT NULL DEFAULT 0,
  `ParentPosID` INT,
  `ParentPosNr` VARCHAR(255),
  `QuellBelegID` INT,
  `TextBausteinID` INT,
  `VertragsPeriode` INT,
  `aBezeichnung` VARCHAR(255),
  `aPositionsnummer` VARCHAR(255),
  `aText` MEDIUMTEXT,
  `eFormatPositionsTyp` INT NOT NULL DEFAULT 0,
  `eFormatLiniePositionsTyp` INT,
  `eVertragsstatus` INT NOT NULL DEFAULT 0,
  `xDruckansicht` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`BestellungTextPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `einkauftextpositionen` (
  `EinkaufTextPositionenID` INT NOT NULL AUTO_INCREMENT,
  `BelegID` INT,
  `BestellungTextPositionenID` INT,
  `BelegPosition` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `aText` MEDIUMTEXT,
  `eFormatPositionsTyp` INT NOT NULL DEFAULT 0,
  `eFormatLiniePositionsTyp` INT,
  `xDruckansicht` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinkaufTextPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lieferanschriften eines Belegs (Lieferanschrift)
CREATE TABLE IF NOT EXISTS `bestellunglieferanschriften` (
  `BestellungLieferanschriftenID` INT NOT NULL AUTO_INCREMENT,
  `BelegID` INT,
  `KundenID` INT,
  `AnschriftID` INT NOT NULL DEFAULT 0,
  `AnsprechpartnerID` INT,
  `LieferbedingungID` INT,
  `TransportartID` INT,
  `aAnsprechpartner` VARCHAR(255),
  `aBez` VARCHAR(255),
  `aBez2` VARCHAR(255),
  `aBez3` VARCHAR(255),
  `aPaketnummer` VARCHAR(255),
  `aTelefon` VARCHAR(255),
  `aTransportversicherung` VARCHAR(255),
  `aVDAcode` VARCHAR(255),
  `aVersandInfo` TEXT,
  PRIMARY KEY (`BestellungLieferanschriftenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `titel` (
  `TitelID` INT NOT NULL AUTO_INCREMENT,
  `aTitel` VARCHAR(255),
  `bAnzeigen` TINYINT(1) NOT NULL DEFAULT 0, -- Ansprechpartner.Reload: Titel im Namen zeigen
  PRIMARY KEY (`TitelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kunden` (
  `KundenID` INT NOT NULL AUTO_INCREMENT,
  `AnschriftID` INT,
  `Nummer` INT NOT NULL DEFAULT 0,
  -- Geschäftspartner.Load liest die Firmenzeilen mit (string)dr[...]: NULL ginge nicht
  `aFirm1` VARCHAR(255) NOT NULL DEFAULT '',
  `eTyp` INT NOT NULL DEFAULT 0,
  `aFirm2` VARCHAR(255) NOT NULL DEFAULT '',
  `aMatchCode` VARCHAR(255) DEFAULT '',
  `eStatus` INT NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `blobBild` LONGBLOB,
  -- Personenkonto der Finanzbuchhaltung und was PersonKonto.Load/PersonKontoLaden dazu liest
  `KontoID` INT,
  `UST` VARCHAR(255) NOT NULL DEFAULT '',
  -- GetInt32; 0 ist ungültig, Load nimmt dann die Mandantenwährung
  `WaehrungID` INT NOT NULL DEFAULT 0,
  `ZBedID` INT,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `eSteuerregelung` INT NOT NULL DEFAULT 0,
  `eSteuerzahlerTyp` INT NOT NULL DEFAULT 0,
  `bQStGewinnBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `bQStMwStBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `bQStGwStBefreit` TINYINT(1) NOT NULL DEFAULT 0,
  `BankverbindungenID` INT,
  -- was Geschäftspartner.Load liest und Save schreibt (Kunde und Lieferant lesen nichts weiter)
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  `aFirm3` VARCHAR(255) NOT NULL DEFAULT '',
  `eLieferantenTyp` INT NOT NULL DEFAULT 0,
  `StSchlID` INT,
  `kundenzuschussID` INT,
  `DatevNr` INT NOT NULL DEFAULT 0,
  -- fahrt1: Web, Telefon, Fax und Mobil liest Geschäftspartner.Load mit GetString, ein neuer Partner übernimmt sie aus seiner
  -- Vorlage und jeder Beleg formatiert die Telefonnummer des Partners (Lieferanschrift.SetGeschäftspartner)
  `aWeb` VARCHAR(255) DEFAULT '',
  `aTelefon` VARCHAR(255) DEFAULT '',
  `aTelefonVorw` VARCHAR(255) DEFAULT '',
  `aFax` VARCHAR(255) DEFAULT '',
  `aFaxVorw` VARCHAR(255) DEFAULT '',
  `aMobil` VARCHAR(255) DEFAULT '',
  `aMobilVorw` VARCHAR(255) DEFAULT '',
  `aEmail` VARCHAR(255),
  -- Matchcode, ABC-Klasse, Notizen, eigene Nummer, Versandinfo und Versicherung liest Geschäftspartner.Load mit GetString,
  -- ein neuer Geschäftspartner schreibt sie leer
  `aAbc` VARCHAR(255) DEFAULT '',
  `aNotizen` TEXT DEFAULT '',
  `aEigeneNummer` VARCHAR(255) DEFAULT '',
  `TransportartID` INT,
  `BetreuerID` INT,
  `VerkaufsgebietID` INT,
  `Preisliste` INT NOT NULL DEFAULT 0,
  `LieferbedingungID` INT,
  `TourID` INT,
  `eUStIDArt` INT NOT NULL DEFAULT 0,
  `eSteuerNrArt` INT NOT NULL DEFAULT 0,
  `eRechnungsSchnelldruck` INT NOT NULL DEFAULT 0,
  -- TagIDs in tage; -1 ist die ungesetzte Frist (Load kennt sie ohne Abfrage als "0")
  `Lieferzeit` INT NOT NULL DEFAULT -1,
  `Angebotsfrist` INT NOT NULL DEFAULT -1,
  `Auftragsbestaetigungsfrist` INT NOT NULL DEFAULT -1,
  `aVDADateiPrefix` VARCHAR(255),
  `aVDATransferOrdner` VARCHAR(255),
  `KreditkartenID` INT,
  `aWirtschaftsID` VARCHAR(255),
  `eMehrwertsteuerBerechnungsart` INT NOT NULL DEFAULT 0,
  `aSteuerNr` VARCHAR(255) NOT NULL DEFAULT '',
  `KstStID` INT,
  `KstTraeID` INT,
  `BoniID` INT,
  `MahnStufeID` INT,
  `LieferMahnSt` INT,
  `dateLtzMahnung` DATETIME,
  `Kulanztage1` INT NOT NULL DEFAULT 0,
  `Kulanztage2` INT NOT NULL DEFAULT 0,
  `Kulanztage3` INT NOT NULL DEFAULT 0,
  `MahnRhythmus` INT NOT NULL DEFAULT 0,
  `bAuftragssperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bLiefersperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bLiefersperreLimit` TINYINT(1) NOT NULL DEFAULT 0,
  `bMahnsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `aFakturaNotizen` TEXT NOT NULL DEFAULT '',
  `bNurKomplettLieferung` TINYINT(1) NOT NULL DEFAULT 0,
  `bDirektLieferung` TINYINT(1) NOT NULL DEFAULT 0,
  `aVersandinfo` TEXT DEFAULT '',
  `aVersicherung` TEXT DEFAULT '',
  `LieferungAnID` INT,
  `ZahlungAnID` INT,
  `RechnungGeschaeftspartnerID` INT,
  -- Bitfeld (Bit 0 keine Preise speichern, Bit 1 Leistungsempfänger drucken), daher kein TINYINT(1)
  `bKeinePreiseSpeichern` INT NOT NULL DEFAULT 0,
  `bVDA4913Einstellung` TINYINT(1) NOT NULL DEFAULT 0,
  `bVDAGemischt` TINYINT(1) NOT NULL DEFAULT 0,
  `bRabattiertePreise` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Die Partnersuche nennt die Tabellen "Kunden" und "Ansprechpartner"; nur ohne lower_case_table_names=1
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Kunden` AS SELECT * FROM `kunden`', 'DO 0');
-- Belege verweisen auf ihren Geschäftspartner (Kunde oder Lieferant, beide in kunden; ohne Partner schreibt BelegBase NULL):
-- Geschäftspartner.Delete erwartet den Fehler dieses Schlüssels ("... konnte nicht gelöscht werden, da er noch verwendet
-- wird"); die Prüfung ruht beim Anlegen, damit ältere Mandanten mit Belegen gelöschter Partner das Skript durchlaufen
SET FOREIGN_KEY_CHECKS=0;
ALTER TABLE `einkaufbeleg` ADD CONSTRAINT `einkaufbeleg_Geschaeftspartner` FOREIGN KEY IF NOT EXISTS (`GeschaeftspartnerID`) REFERENCES `kunden` (`KundenID`);
SET FOREIGN_KEY_CHECKS=1;

CREATE TABLE IF NOT EXISTS `ansprechpartner` (
  `AnspID` INT NOT NULL AUTO_INCREMENT,
  `AnredeID` INT,
  `AnschriftID` INT,
  `KundenID` INT,
  `TitelID` INT,
  `PersID` INT, -- Ansprechpartner: Betreuer
  -- Ansprechpartner.Reload liest die Textspalten mit (String)Reader[...]: NULL ginge nicht
  `Nummer` INT,
  `aVName` VARCHAR(255) NOT NULL DEFAULT '',
  `aName` VARCHAR(255) NOT NULL DEFAULT '',
  `aFirmBez1` VARCHAR(255) NOT NULL DEFAULT '',
  `aFirmBez2` VARCHAR(255) NOT NULL DEFAULT '',
  `aFirmBez3` VARCHAR(255) NOT NULL DEFAULT '',
  `bEigeneAnschrift` TINYINT(1) NOT NULL DEFAULT 0,
  `aEmail` VARCHAR(255) NOT NULL DEFAULT '',
  `aVorw` VARCHAR(255) NOT NULL DEFAULT '',
  `aTelefon` VARCHAR(255) NOT NULL DEFAULT '',
  `aHandyVorw` VARCHAR(255) NOT NULL DEFAULT '',
  `aHandy` VARCHAR(255) NOT NULL DEFAULT '',
  `aFaxVorw` VARCHAR(255) NOT NULL DEFAULT '',
  `aFax` VARCHAR(255) NOT NULL DEFAULT '',
  `SprachID` INT,
  `bArchiviert` TINYINT(1) NOT NULL DEFAULT 0,
  `dateGeburtstag` DATETIME,
  `aFunktion` VARCHAR(255) NOT NULL DEFAULT '',
  `aNotizen` VARCHAR(255) NOT NULL DEFAULT '',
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
  `aVDAcode` VARCHAR(255) NOT NULL DEFAULT '',
  `aFrachtPLZ` VARCHAR(255),
  `aFrachtFPZ` VARCHAR(255),
  `aFrachtStrasse` VARCHAR(255),
  `aFrachtHausNr` VARCHAR(255),
  `aVDAzusatzdaten` VARCHAR(255) NOT NULL DEFAULT '',
  `blobBild` LONGBLOB,
  PRIMARY KEY (`AnspID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Ansprechpartner` AS SELECT * FROM `ansprechpartner`', 'DO 0');

-- Fristen der Geschäftspartner (Lieferzeit, Angebots- und Auftragsbestätigungsfrist) als Text und Tage; TagID ohne AUTO_INCREMENT (TageTable)
CREATE TABLE IF NOT EXISTS `tage` (
  `TagID` INT NOT NULL,
  `Tag` INT NOT NULL DEFAULT 0,
  `aTagValue` VARCHAR(255),
  PRIMARY KEY (`TagID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- fahrt1: die Fristtexte, die Geschäftspartner.Save über ihren Text sucht (sie legt keinen an) und Load über die TagID
-- zurückliest: Tage 0 bis 999, Wochen 0W bis 156W, Monate 0M bis 36M, wie IntCharToDays sie annimmt (Tag = ihre Tage);
-- ein neuer Partner trägt "0"
INSERT IGNORE INTO `tage` (`TagID`, `Tag`, `aTagValue`) SELECT `seq`, `seq`, `seq` FROM `seq_0_to_999`;
INSERT IGNORE INTO `tage` (`TagID`, `Tag`, `aTagValue`) SELECT 1000 + `seq`, 7 * `seq`, CONCAT(`seq`, 'W') FROM `seq_0_to_156`;
INSERT IGNORE INTO `tage` (`TagID`, `Tag`, `aTagValue`) SELECT 2000 + `seq`, FLOOR(30.5 * `seq`), CONCAT(`seq`, 'M') FROM `seq_0_to_36`;

-- SEPA-Mandat eines Kunden (SepaMandate: Laden beim Laden des Kunden, Speichern/überschreiben/Löschen)
CREATE TABLE IF NOT EXISTS `sepamandate` (
  `MandatID` INT NOT NULL AUTO_INCREMENT,
  `KundenID` INT,
  `dateUnterschrift` DATETIME,
  `aBemerkungen` VARCHAR(255),
  PRIMARY KEY (`MandatID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lieferantenkatalog (Lieferantenkatalog Load/Save, LieferantenartikelstammTable; Basisartikel.Delete(true) löscht darüber)
CREATE TABLE IF NOT EXISTS `lieferantenartikelstamm` (
  `LieferantenArtikelstammID` INT NOT NULL AUTO_INCREMENT,
  `LieferantID` INT,
  `VariantenID` INT,
  `WarengruppenID` INT,
  `dateGueltig` DATETIME,
  `dateVon` DATETIME,
  `bSpezifischerPreis` TINYINT(1) NOT NULL DEFAULT 0,
  `fpLieferzeit` DECIMAL(20,6) NOT NULL DEFAULT 0,
  -- Einheit der Lieferzeit (GetInt32, eine EinheitID)
  `fpLieferzeitWE` INT NOT NULL DEFAULT 0,
  `aBezeichnung1` VARCHAR(255),
  `aBezeichnung2` VARCHAR(255),
  `aLiefMatchcode` VARCHAR(255),
  `WaehrungID` INT,
  `aBestellnummer` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aBarcode` VARCHAR(255),
  `aHerstellernummer` VARCHAR(255),
  `aHersteller` VARCHAR(255),
  `fpPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEVP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGebinde` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGewicht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpKupferpreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpKupferzahl` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eKupfermerker` INT NOT NULL DEFAULT 0,
  `GarantieEK` INT NOT NULL DEFAULT 0,
  `aBemerkung` TEXT,
  `aURL` VARCHAR(255),
  `fpMinBestellmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `DeziLohnminuten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  `RohstoffID` INT,
  `EKFaktorID` INT,
  `aVersion` VARCHAR(255),
  `bVerkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinkaufKonsignation` TINYINT(1) NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `dateGeaendert` DATETIME,
  `dateLtzEinkauf` DATETIME,
  `dateLtzVerkauf` DATETIME,
  `eEkEinheitModus` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`LieferantenArtikelstammID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `LieferantenArtikelstamm` AS SELECT * FROM `lieferantenartikelstamm`', 'DO 0');

-- Kategorien je Katalogartikel (Lieferantenkatalog.KategorienListe; Kategorie.Delete zählt ihre Verwendung; beide Spalten bilden den Schlüssel)
CREATE TABLE IF NOT EXISTS `lieferantenartikelkategorienzuordnung` (
  `KategorienID` INT NOT NULL,
  `LieferantenArtikelstammID` INT NOT NULL,
  PRIMARY KEY (`KategorienID`, `LieferantenArtikelstammID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `LieferantenartikelKategorienZuordnung` AS SELECT * FROM `lieferantenartikelkategorienzuordnung`', 'DO 0');

-- wawieinrichtung (WaWiEinrichtung.Load); 013_Dienst.sql creates the same table with bAutomaticImport only
CREATE TABLE IF NOT EXISTS `wawieinrichtung` (
  `WaWiEinrichtungID` INT NOT NULL,
  `bAutomaticImport` TINYINT(1) NOT NULL DEFAULT 0,
  `BasisartikelID` INT NOT NULL DEFAULT 0,
  `Belegfuss` VARCHAR(255),
  `aAbsenderName` VARCHAR(255),
  `aAbsenderEMail` VARCHAR(255),
  `BelegfussTextID` INT NOT NULL DEFAULT 0,
  `BelegBezTextID` INT NOT NULL DEFAULT 0,
  `ArtikelDruckAnsicht` INT NOT NULL DEFAULT 0,
  `ArtikelDruckAnsichtVorbeleg` INT NOT NULL DEFAULT 0,
  `DruckParameter` INT NOT NULL DEFAULT 0,
  `Belegdruckbezeichnung` VARCHAR(255),
  `DruckAnsichtsOptionenID` INT NOT NULL DEFAULT 0,
  `BelegTyp` INT NOT NULL DEFAULT 0,
  `bLagerbewegungBeimAbschliessen` TINYINT(1) NOT NULL DEFAULT 0,
  `bGeschaeftspartneranschriftVergleich` TINYINT(1) NOT NULL DEFAULT 0,
  `bBestellungenAutomatischArchivieren` TINYINT(1) NOT NULL DEFAULT 0,
  `bChargenNrVorschlag` TINYINT(1) NOT NULL DEFAULT 0,
  `eLagerhaltungsstrategie` INT NOT NULL DEFAULT 0,
  `bRuestscheinErzeugen` TINYINT(1) NOT NULL DEFAULT 0,
  `bEinlagerungErzeugen` TINYINT(1) NOT NULL DEFAULT 0,
  `bChaotischesLager` TINYINT(1) NOT NULL DEFAULT 0,
  `DefaultStuecklistenImportOptionen` INT NOT NULL DEFAULT 0,
  `DefaultStuecklistenImportObjekte` INT NOT NULL DEFAULT 0,
  `bZahlungBedAbgleich` TINYINT(1) NOT NULL DEFAULT 0,
  `BestellBestaetigungsFrist` INT NOT NULL DEFAULT 0,
  `LiefererinnerungVorFrist` INT NOT NULL DEFAULT 0,
  `LiefererinnerungVorFristEinkauf` INT NOT NULL DEFAULT 0,
  `Einlagerungsfrist` INT NOT NULL DEFAULT 0,
  `PreisanfrageBestaetigungsFrist` INT NOT NULL DEFAULT 0,
  `Auftragsbestaetigungsfrist` INT NOT NULL DEFAULT 0,
  `Liefervorlaufzeit` INT NOT NULL DEFAULT 0,
  `Lieferpufferzeit` INT NOT NULL DEFAULT 0,
  `bProduktReservieren` TINYINT(1) NOT NULL DEFAULT 0,
  `defaultKSTIDEK` INT NOT NULL DEFAULT 0,
  `defaultKSTIDVK` INT NOT NULL DEFAULT 0,
  `defaultKTRIDEK` INT NOT NULL DEFAULT 0,
  `defaultKTRIDVK` INT NOT NULL DEFAULT 0,
  `Angebotsfrist` INT NOT NULL DEFAULT 0,
  `Lieferfrist` INT NOT NULL DEFAULT 0,
  `EKLieferfrist` INT NOT NULL DEFAULT 0,
  `Angebotswiedervorlagefrist` INT NOT NULL DEFAULT 0,
  `PreisanfrageWiedervorlageFrist` INT NOT NULL DEFAULT 0,
  `eEKZahlungsart` INT NOT NULL DEFAULT 0,
  `EKZahlungsbedingungID` INT NOT NULL DEFAULT 0,
  `eVKZahlungsart` INT NOT NULL DEFAULT 0,
  `VKZahlungsbedingungID` INT NOT NULL DEFAULT 0,
  `bBezahlteBelegeImportieren` TINYINT(1) NOT NULL DEFAULT 0,
  `eAbrechnungsablauf` INT NOT NULL DEFAULT 0,
  `AktPeriodeID` INT NOT NULL DEFAULT 0,
  `WaWiAuswertungsPeriodeID` INT NOT NULL DEFAULT 0,
  `BelegeArchivierenAb` INT NOT NULL DEFAULT 0,
  `AngebotePreisanfragenArchivierenAb` INT NOT NULL DEFAULT 0,
  `PositionsnummernSchrittweite` INT NOT NULL DEFAULT 0,
  `LieferantenUntergrenzeA` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `LieferantenUntergrenzeB` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEnergieZuschlag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `aEnergieZuschlagAlternativ` VARCHAR(255),
  `KundenUntergrenzeA` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `KundenUntergrenzeB` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `KundenAuswertungsArt` INT NOT NULL DEFAULT 0,
  `LieferantenAuswertungsArt` INT NOT NULL DEFAULT 0,
  `KundenBerechnungsArt` INT NOT NULL DEFAULT 0,
  `LieferantenBerechnungsArt` INT NOT NULL DEFAULT 0,
  `bKeinePreiseSpeichernEK` TINYINT(1) NOT NULL DEFAULT 0,
  `bKeinePreiseSpeichernVK` TINYINT(1) NOT NULL DEFAULT 0,
  `eRohstoffAufschlaegeAusweisen` INT NOT NULL DEFAULT 0,
  `eNummernvergabe` INT NOT NULL DEFAULT 0,
  `bNurAbgeschlosseneBelegeUeberfuehrbar` TINYINT(1) NOT NULL DEFAULT 0,
  `bSKPStaffel` TINYINT(1) NOT NULL DEFAULT 0,
  `GewichtsEinheitID` INT NOT NULL DEFAULT 0,
  `bReparaturlager` TINYINT(1) NOT NULL DEFAULT 0,
  `bBeistellEigentum` TINYINT(1) NOT NULL DEFAULT 0,
  `bKundenpreiseOhneAblaufdatumSpeichern` TINYINT(1) NOT NULL DEFAULT 0,
  `bDirektArtikelImmerLieferbar` TINYINT(1) NOT NULL DEFAULT 0,
  `eElektronischeRechnungArt` INT NOT NULL DEFAULT 0,
  `UBLXMLeVersandart` INT NOT NULL DEFAULT 0,
  `aDokPfadERechnungExport` VARCHAR(255),
  `UBLXMLaLieferantNummer` VARCHAR(255),
  `UBLXMLaLieferantNummerAutho` VARCHAR(255),
  `UBLXMLPraefixRNr` VARCHAR(255),
  `UBLXMLaSoftwareNummer` VARCHAR(255),
  `UBLXMLaSoftwarePin` VARCHAR(255),
  `UBLXMLBenutzerName` VARCHAR(255),
  `UBLXMLBenutzerPW` VARCHAR(255),
  `UBLXMLCITec` VARCHAR(255),
  `ERechnungFormularID` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`WaWiEinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Druckeinstellungen je Belegtyp (WaWiEinrichtung, Daten457_Tables.BelegdruckeinstellungenTable)
CREATE TABLE IF NOT EXISTS `belegdruckeinstellungen` (
  `DruckAnsichtsOptionenID` INT NOT NULL AUTO_INCREMENT,
  `BelegTyp` INT NOT NULL DEFAULT 0,
  `DruckParameter` INT NOT NULL DEFAULT 0,
  `Belegfuss` TEXT,
  `ArtikelDruckAnsicht` INT NOT NULL DEFAULT 0,
  `ArtikelDruckAnsichtVorbeleg` INT NOT NULL DEFAULT 0,
  `Belegdruckbezeichnung` VARCHAR(255),
  `aAbsenderName` VARCHAR(255),
  `aAbsenderEMail` VARCHAR(255),
  `BelegfussTextID` INT NOT NULL DEFAULT 0,
  `BelegBezTextID` INT NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`DruckAnsichtsOptionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Die eine Zeile der WaWi-Einrichtung (WaWiEinrichtung lädt ID 1 und wirft ohne sie; jeder Beleg liest sie);
-- Gewichtseinheit kg (EinheitenTabelle.KILOGRAMM, die Vorgabe von WaWiEinrichtung.gewichtseinheitID)
INSERT IGNORE INTO `wawieinrichtung` (`WaWiEinrichtungID`, `GewichtsEinheitID`) VALUES (1, 19);

INSERT IGNORE INTO `lagereinrichtung` (`LagerEinrichtungID`) VALUES (1);

-- Einzelobjekte (Serien-, Chargen-, Zeichnungsnummern) der Hauptbelegpositionen (PositionsEinzelObjekt, Spalten aus
-- BestellungartikelobjektTable) und der Folgebelegpositionen (FolgePositionsObjekt); das Speichern jeder Position liest sie
CREATE TABLE IF NOT EXISTS `bestellungartikelobjekt` (
  `BestellungArtikelObjektID` INT NOT NULL AUTO_INCREMENT,
  `BestellungArtikelPositionenID` INT,
  `VariantenID` INT,
  `LieferantID` INT,
  `HerstellerID` INT,
  `aSerial` VARCHAR(255),
  `aCharge` VARCHAR(255),
  `aZeichnungsnummer` VARCHAR(255),
  `aVersion` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `aBemerkungen` TEXT,
  `dateHerstellung` DATETIME,
  `dateVerfall` DATETIME,
  `dateEinkauf` DATETIME,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `LagerplatzID` INT,
  `EKFaktorID` INT,
  `EtikettenProCharge` INT NOT NULL DEFAULT 0,
  `bRetoureObjekt` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BestellungArtikelObjektID`),
  KEY (`BestellungArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `einkaufartikelobjekt` (
  `EinkaufArtikelObjektID` INT NOT NULL AUTO_INCREMENT,
  `EinkaufArtikelPositionenID` INT,
  `BestellungArtikelObjektID` INT,
  `VorgaengerArtikelObjektID` INT,
  `LagerplatzID` INT,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateMHD` DATETIME,
  PRIMARY KEY (`EinkaufArtikelObjektID`),
  KEY (`EinkaufArtikelPositionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- verknüpfte Hauptbelegposition, die BasisArtikelPosition.Save schreibt und .3 lädt
ALTER TABLE `bestellungartikelpositionen` ADD COLUMN IF NOT EXISTS `VerknuepfteBestellungArtikelPositionID` INT;

-- Verträge (Vertrag.Load/Save; die Belegsuche verbindet sie über HauptbelegID und einkaufbeleg.VertragID)
CREATE TABLE IF NOT EXISTS `vertraege` (
  `VertragID` INT NOT NULL AUTO_INCREMENT,
  `aNummer` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `aInfoText` TEXT,
  `aZusatzText` TEXT,
  `aBemerkungen` TEXT,
  `VorlageBelegID` INT NOT NULL DEFAULT 0,
  `HauptBelegID` INT,
  `ZielbelegTyp` INT NOT NULL DEFAULT 0,
  `eWaWiBereich` INT NOT NULL DEFAULT 0,
  `dateStart` DATETIME,
  `dateEnde` DATETIME,
  `dateKuendbarAb` DATETIME,
  `AnzTageVorherErinnern` INT NOT NULL DEFAULT 0,
  `PeriodenDauer` INT NOT NULL DEFAULT 0,
  `ePeriodenTyp` INT NOT NULL DEFAULT 0,
  `AktPeriode` INT NOT NULL DEFAULT 0,
  `BearbeiterID` INT NOT NULL DEFAULT 0,
  `bNurOffenePostenErstellen` TINYINT(1) NOT NULL DEFAULT 0,
  `bBelegeAmPeriodenanfangErstellen` TINYINT(1) NOT NULL DEFAULT 0,
  `bAktivierungAusstehend` TINYINT(1) NOT NULL DEFAULT 0,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `dateNaechsterTermin` DATETIME,
  `dateLetzterTermin` DATETIME,
  `dateNaechsteErinnerung` DATETIME,
  `SpracheID` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`VertragID`),
  KEY (`HauptBelegID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ablehnungsgründe von Angeboten (einkaufbeleg.AngebotAblehnungsgrundID; die Belegsuche zeigt aBez)
CREATE TABLE IF NOT EXISTS `angebotablehnungsgrund` (
  `AngebotAblehnungsgrundID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  PRIMARY KEY (`AngebotAblehnungsgrundID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lieferfertig-Kennzeichen des Belegs (Lagerverwaltung setzt bLieferfertig; die Belegsuche liest beide)
ALTER TABLE `einkaufbeleg` ADD COLUMN IF NOT EXISTS `bLieferfertig` TINYINT(1) NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `bLieferfertigIndirekt` TINYINT(1) NOT NULL DEFAULT 0;

-- WaWiEinrichtung.Save schreibt für nicht gesetzte Kostenstellen, Perioden, Zahlungsbedingungen und das E-Rechnungsformular
-- NULL; Load liest diese Spalten null-sicher
ALTER TABLE `wawieinrichtung` MODIFY `defaultKSTIDEK` INT NULL, MODIFY `defaultKSTIDVK` INT NULL, MODIFY `defaultKTRIDEK` INT NULL,
  MODIFY `defaultKTRIDVK` INT NULL, MODIFY `AktPeriodeID` INT NULL, MODIFY `WaWiAuswertungsPeriodeID` INT NULL,
  MODIFY `EKZahlungsbedingungID` INT NULL, MODIFY `VKZahlungsbedingungID` INT NULL, MODIFY `ERechnungFormularID` INT NULL;

-- Bedarfsliste: dauerhafte Einkaufsvorschläge (Einkaufsvorschlag.Load/Save, Bestellvorschläge)
CREATE TABLE IF NOT EXISTS `bedarfsliste` (
  `BedarfsListeID` INT NOT NULL,
  `VariantenID` INT,
  `LieferantenArtikelstammID` INT,
  `LieferantID` INT,
  `KundenID` INT,
  `LagerplatzID` INT,
  `FremdleistungFapID` INT,
  `aArtikelnummer` VARCHAR(255),
  `aBemerkungen` TEXT,
  -- Bezeichnungen der Position (Einkaufsvorschlag.Save/Load, ProduktionsvorschlagPPS.Save; die Bestellvorschläge suchen in aBez1)
  `aBez1` VARCHAR(255),
  `aBez2` VARCHAR(255),
  `aEinheit` VARCHAR(255),
  `bKonditionsartikel` TINYINT(1) NOT NULL DEFAULT 0,
  `bPreisanfrageErstellt` TINYINT(1) NOT NULL DEFAULT 0,
  `dateLieferfrist` DATETIME,
  `fpMenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEKRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRabatt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpEinzelPreisRabattiert` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BedarfsListeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kopplung von Auftrags- und Bestellpositionen (EkVkKoppler; Status = EkVkKoppler.Zuo_Status; ON DUPLICATE KEY je Paar)
CREATE TABLE IF NOT EXISTS `bedarfsliste_zuo` (
  `AU_BAP` INT NOT NULL,
  `BE_BAP` INT NOT NULL,
  `AU_BID` INT,
  `BE_BID` INT,
  `Status` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`AU_BAP`, `BE_BAP`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Druckzeilen eines Belegdrucks je Sitzung (Belegdruck.TempDruckBelegErstellen kopiert nur die Spalten, die die Tabelle hat;
-- Belegdruck.Formularparameter liest die Liefertexte zurück) und der Belegkopf (DataSetAusBelegstammErweitern); gelöscht nach dem Druck
CREATE TABLE IF NOT EXISTS `druckbeleg` (
  `DruckBelegID` INT NOT NULL AUTO_INCREMENT,
  `DruckBelegSessionID` INT NOT NULL,
  `UserID` INT,
  `aQuellzeile` TEXT,
  `aLieferanschrift` TEXT,
  `aLieferbedingung` TEXT,
  `aTransportdienst` TEXT,
  `aTransportart` TEXT,
  `aVersandinfo` TEXT,
  `aPaketnummer` TEXT,
  `BelegNr2` TEXT,
  PRIMARY KEY (`DruckBelegID`),
  KEY (`DruckBelegSessionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `druckbelegstamm` (
  `DruckBelegSessionID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  PRIMARY KEY (`DruckBelegSessionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Artikel-Voreinstellungen: Basisartikel 1 mit seiner Standardvariante ist die Vorlage jedes neuen Artikels
-- (new Basisartikel(User) lädt Satz 1, Basisartikel.Delete verweigert ihn, die Artikelsuche zeigt ihn als
-- "Artikel Voreinstellungen"); Einheit Stück (EinheitenTabelle.STÜCK = 32) für Verkauf, Einkauf und PPS.
INSERT IGNORE INTO `ppseinheit` (`EinheitID`, `aEinheitenzeichen`, `aBez`, `KategorieID`, `bDefault`) VALUES (32, 'Stk', 'Stück', 6, 1);
INSERT IGNORE INTO `einkauffaktor` (`EKFaktorID`, `fpEKMenge`, `fpFaktorEkZuVk`, `EkEinheitID`) VALUES (1, 1, 1, 32);
INSERT IGNORE INTO `basisartikel` (`BasisArtikelID`, `EKFaktorID`, `VkEinheitID`, `PPSEinheitID`, `eVkEinheitModus`, `fpVKMenge`) VALUES (1, 1, 32, 32, 1, 1);
INSERT IGNORE INTO `varianten` (`VariantenID`, `BasisArtikelID`, `aAddon`, `aArtikelNummer2`, `aBeschr`, `aBarcode`) VALUES (1, 1, '', '', '', '');
-- Vorlagen neuer Geschäftspartner: der Standardkunde 1 und der Standardlieferant 2 (Geschäftspartner lädt sie als Vorlage
-- jedes neuen Kunden bzw. Lieferanten, die Partnersuche lässt sie aus) mit je ihrem Standardansprechpartner (Vorlage jedes
-- neuen Ansprechpartners des Partnertyps; Ansprechpartner.Reload braucht Anrede und Titel: Anrede 1 aus 015_Fenvito.sql,
-- Titel 1 ist der leere Titel)
INSERT IGNORE INTO `kunden` (`KundenID`, `Nummer`, `eTyp`) VALUES (1, 0, 1), (2, 0, 2);
INSERT IGNORE INTO `ansprechpartner` (`AnspID`, `KundenID`, `Nummer`, `AnredeID`, `TitelID`) VALUES (1, 1, 1, 1, 1), (2, 2, 1, 1, 1);
INSERT IGNORE INTO `titel` (`TitelID`, `aTitel`) VALUES (1, '');
-- Einstellungssatz der WaWi (WaWiEinrichtung.ID ist immer 1; Load bricht ohne ihn ab)
INSERT IGNORE INTO `wawieinrichtung` (`WaWiEinrichtungID`) VALUES (1);

-- wawifehler: Postbücher (Fenvito.Dal.Schema.PostbuecherTable). Register 1 ist das Postbuch, in das die E-Mail
-- (EMailFormular) und der Belegdruck eintragen; beide lesen seine Einstellung Soforteintrag als Zahl
-- (PostbuchKontaktOption: 0 fragen, 1 immer, 2 nie). Ausgeliefert mit 1 ('Y' der enum('Y','N') des Schemas als Zahl):
-- jede gesendete E-Mail wird eingetragen. Die Einträge (posteintraege) und ihre Dateien (postbuchdokumente) legen
-- 012_WaWi_Partner.sql und 001_DatenBasis.sql an.
CREATE TABLE IF NOT EXISTS `postbuecher` (
  `PostbuchID` INT NOT NULL AUTO_INCREMENT,
  `BereichID` INT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(40),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `Soforteintrag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`PostbuchID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT IGNORE INTO `postbuecher` (`PostbuchID`, `Nummer`, `aBezeichnung`, `Soforteintrag`) VALUES (1, 1, 'Postbuch', 1);

-- Mehrwertsteuerumstellung (mwstumstellung aus 010_ReWe.sql): je Kontenrahmen der FiBu (eSKR 3, 4) eine Zeile für den
-- vollen und eine für den ermäßigten Satz, die Mehrwertsteuerumstellung lädt (ohne sie wirft Laden) und nur ändert; die
-- neuen Steuerschlüssel als Nummer, die neuen Konten als Kontonummer (die übrigen Konten trägt die Maske ein);
-- fahrt1: die neuen Schlüssel des vollen Satzes sind die 19-%-Schlüssel der FiBu-Einrichtung (Nummer 19 und 519, wie
-- FiBuParameter sie sucht und 010_ReWe.sql sie ausliefert)
INSERT IGNORE INTO `mwstumstellung` (`MwStID`, `bErmaesigt`, `eSKR`, `fpSteuersatzAlt`, `fpSteuersatzNeu`, `StSchlVerkaufNeu`, `StSchlEinkaufNeu`,
  `KontoNeuErloes`, `KontoNeuKosten`, `KontoNeuMwSt`, `KontoNeuVSt`) VALUES
  (1, 0, 3, 16, 19, 19, 519, 8400, 3400, 1776, 1576), (2, 1, 3, 5, 7, 2, 8, 8300, 3300, 1771, 1571),
  (3, 0, 4, 16, 19, 19, 519, 4400, 5400, 3806, 1406), (4, 1, 4, 5, 7, 2, 8, 4300, 5300, 3801, 1401);

-- fahrt2: die Fristen der Geschäftspartner (Lieferzeit, Angebots- und Auftragsbestätigungsfrist). Geschäftspartner.Save
-- sucht die TagID des eingegebenen Textes in tage und legt keine Zeile an (ohne sie speichert er 0, und der geladene
-- Partner hat keinen Text: Geschäftspartner.IntCharToDays wirft bei jedem neuen Beleg an ihn); Tag sind die Tage, wie
-- IntCharToDays sie rechnet: Zahlen 0 bis 999 als Tage, mit T Tage bis 999, mit W Wochen bis 156, mit M Monate bis 36 (je ab 0).
INSERT IGNORE INTO `tage` (`TagID`, `Tag`, `aTagValue`)
  WITH RECURSIVE n (i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 999)
  SELECT 1000 + i, i, CAST(i AS CHAR) FROM n
  UNION ALL SELECT 2000 + i, i, CONCAT(i, 'T') FROM n
  UNION ALL SELECT 3000 + i, 7 * i, CONCAT(i, 'W') FROM n WHERE i <= 156
  UNION ALL SELECT 4000 + i, FLOOR(30.5 * i), CONCAT(i, 'M') FROM n WHERE i <= 36;
