-- Mandantendatenbank, Teile 010_ReWeModul und 011_FiBuModul: Tabellen der Finanzbuchhaltung
-- (Parameter, Geschäftsjahre, Buchungsperioden, Sachkonten, Kostenstellen, Steuerschlüssel, Zahlungsbedingungen).
-- Spaltennamen aus Fenvito.Dal.Schema und dem SQL im Code, Typen nach den Namensvorsilben
-- (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl).

CREATE TABLE IF NOT EXISTS `fibuparameter` (
  `FiBuParameterID` INT NOT NULL AUTO_INCREMENT,
  `bKSTRechnung` TINYINT(1) NOT NULL DEFAULT 0,
  `bKTRRechnung` TINYINT(1) NOT NULL DEFAULT 0,
  `eDatevSchnittstelle` INT NOT NULL DEFAULT 0,
  `eMaske` INT NOT NULL DEFAULT 0,
  `eAufteilung` INT NOT NULL DEFAULT 0,
  `Nachkomma` INT NOT NULL DEFAULT 0,
  `eUSTVoranmeldung` INT NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `KontoErloese` INT NOT NULL DEFAULT 0,
  `KontoForderungen` INT NOT NULL DEFAULT 0,
  `KontoHauptkasse` INT NOT NULL DEFAULT 0,
  `KontoKasse` INT NOT NULL DEFAULT 0,
  `KontoKosten` INT NOT NULL DEFAULT 0,
  `KontoKuSkonti` INT NOT NULL DEFAULT 0,
  `KontoLiSkonti` INT NOT NULL DEFAULT 0,
  `KontoMwSt` INT NOT NULL DEFAULT 0,
  `KontoPosten` INT NOT NULL DEFAULT 0,
  `KontoVerbindlichkeiten` INT NOT NULL DEFAULT 0,
  `KontoVorsteuer` INT NOT NULL DEFAULT 0,
  `KontoSaldenvortragKu` INT NOT NULL DEFAULT 0,
  `KontoSaldenvortragLi` INT NOT NULL DEFAULT 0,
  `KontoSaldenvortragSK` INT NOT NULL DEFAULT 0,
  `KontoErtraegeKursdiff` INT NOT NULL DEFAULT 0,
  `KontoAufwendungenKursdiff` INT NOT NULL DEFAULT 0,
  `dateFristSetzung` DATETIME,
  `fpMinBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `MaxMahnStufe` INT NOT NULL DEFAULT 0,
  `ZinsenMahnStufe` INT NOT NULL DEFAULT 0,
  `MahnRhythmus` INT NOT NULL DEFAULT 0,
  `Zahlungsfrist` INT NOT NULL DEFAULT 0,
  `bSollbesteuerung` TINYINT(1) NOT NULL DEFAULT 0,
  `eBuchungPeriodik` INT NOT NULL DEFAULT 0,
  `bBelegeEinzeln` TINYINT(1) NOT NULL DEFAULT 0,
  `StSchlVerkaufID` INT,
  `StSchlEinkaufID` INT,
  `GeschaeftsJahrID` INT,
  `eKennzeichen` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `bNullBelegeVerbuchen` TINYINT(1) NOT NULL DEFAULT 0,
  `eKontonummern` INT NOT NULL DEFAULT 0,
  `bEingerichtet` TINYINT(1) NOT NULL DEFAULT 0,
  `KreditlimitJahre` INT NOT NULL DEFAULT 0,
  `dateStartFiBu` DATETIME,
  `ZMOption` INT NOT NULL DEFAULT 0,
  `KontoKuSkontiService` INT NOT NULL DEFAULT 0,
  `KontoMwStService` INT NOT NULL DEFAULT 0,
  `KontoVorsteuerService` INT NOT NULL DEFAULT 0,
  `KontoQStGwStVerkauf` INT NOT NULL DEFAULT 0,
  `KontoQStGewinnVerkauf` INT NOT NULL DEFAULT 0,
  `KontoQStGewinnEinkauf` INT NOT NULL DEFAULT 0,
  `KontoQStMwStVerkauf` INT NOT NULL DEFAULT 0,
  `KontoQStMwStEinkauf` INT NOT NULL DEFAULT 0,
  `KontoQStGwStEinkauf` INT NOT NULL DEFAULT 0,
  `QStSchlMwStID` INT,
  `QStSchlGewinnID` INT,
  `QStSchlGwStID` INT,
  `ePeriodenintervallQSt` INT NOT NULL DEFAULT 0,
  `KontoTransitKasse` INT NOT NULL DEFAULT 0,
  `bVorsteuervortrag` TINYINT(1) NOT NULL DEFAULT 0,
  `fpVorsteuervortragBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `KontoPostenKasse` INT NOT NULL DEFAULT 0,
  `bAnhaenge` TINYINT(1) NOT NULL DEFAULT 0,
  `bAutomatikVortragVorJahre` TINYINT(1) NOT NULL DEFAULT 0,
  `bLoeschsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bNeuNummerierung` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`FiBuParameterID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `geschaeftsjahr` (
  `JahrID` INT NOT NULL AUTO_INCREMENT,
  `dateBeginn` DATETIME,
  `dateEnde` DATETIME,
  `bRumpfJahr` TINYINT(1) NOT NULL DEFAULT 0,
  `eJahresabschluss` INT NOT NULL DEFAULT 0,
  `dateAbschluss` DATETIME,
  `AbschlussBearbeiterID` INT,
  `LtzBuchungID` INT,
  `eJahrTyp` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `ErstePeriodeID` INT,
  `LetztePeriodeID` INT,
  PRIMARY KEY (`JahrID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `buchungsperiode` (
  `PeriodeID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `Nummer` INT NOT NULL DEFAULT 0,
  `Monat` INT NOT NULL DEFAULT 0,
  `Jahr` INT NOT NULL DEFAULT 0,
  `eStatus` INT NOT NULL DEFAULT 0,
  `eJahresabschluss` INT NOT NULL DEFAULT 0,
  `bGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `dateAbschluss` DATETIME,
  `Quartal` INT NOT NULL DEFAULT 0,
  `EndeBearbeiterID` INT,
  `LtzBuchungID` INT,
  `JahrID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`PeriodeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `sachkonto` (
  `SachKontoID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` VARCHAR(20) NOT NULL DEFAULT '',
  `Jahr` INT NOT NULL DEFAULT 0,
  `SKRNummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `KontoKlasse` INT NOT NULL DEFAULT 0,
  `eFunktion` INT NOT NULL DEFAULT 0,
  `KategorieID` INT,
  `StSchl` INT,
  `UStID` INT,
  `SubSachKontoID` INT,
  `FolgeMwStSachKontoID` INT,
  `FolgeVStSachKontoID` INT,
  `BWA` INT,
  `GuV` INT,
  `Bilanz1` INT,
  `Bilanz2` INT,
  `Bilanz3` INT,
  `Bilanz4` INT,
  `bDatevsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bFolgebuchung` TINYINT(1) NOT NULL DEFAULT 0,
  `bKST` TINYINT(1) NOT NULL DEFAULT 0,
  `bKassekonto` TINYINT(1) NOT NULL DEFAULT 0,
  `bOPKonto` TINYINT(1) NOT NULL DEFAULT 0,
  `bSaldouebernahme` TINYINT(1) NOT NULL DEFAULT 0,
  `bSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bDatevAutomatikkonto` TINYINT(1) NOT NULL DEFAULT 0,
  `bUStVA` TINYINT(1) NOT NULL DEFAULT 0,
  `fpVortrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVortragVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVortrag2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanMonat` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollFakt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFakt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `fpUmsatzSollJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSoll2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHaben2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEroeffnungsWert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanAktJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanVorjahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSaldo2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`SachKontoID`),
  UNIQUE KEY (`Nummer`,`SKRNummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kostenstelle` (
  `KostenstelleID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `aName` VARCHAR(255),
  `aBeschreibung` TEXT,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `KostenbereichID` INT,
  `fpLohnkostenZuschlagsSatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `fpUmsatzSollJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSoll2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHaben2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEroeffnungsWert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanAktJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanVorjahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSaldo2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`KostenstelleID`),
  UNIQUE KEY (`Nummer`,`eTyp`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `kstkontozuordnung` (
  `KostenstelleKontoID` INT NOT NULL AUTO_INCREMENT,
  `KostenstelleID` INT,
  `SachkontoID` INT,
  `fpUmsatzSollJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSollGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSoll2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenLMVorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenAktPeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFolgePeriode` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHabenGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHaben2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEroeffnungsWert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanAktJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanGesamt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPlanVorjahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSaldo2VorJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KostenstelleKontoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- die Konten, DATEV und NummerOriginal ohne Vorgabe: ein neuer Schlüssel (InsertNew) und Save schreiben NULL für
-- "kein Konto"/"kein Originalschlüssel", gelesen wird NULL als 0 bzw. als leere Nummer
CREATE TABLE IF NOT EXISTS `steuerschluessel` (
  `SteuerschluesselID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `ErloesKonto` INT,
  `KostenKonto` INT,
  `MwStKonto` INT,
  `VstKonto` INT,
  `MwStNFKonto` INT,
  `SkontoKonto` INT,
  `eKontenrahmenart` INT NOT NULL DEFAULT 0,
  `eSchluesselart` INT NOT NULL DEFAULT 0,
  `DATEV` INT,
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `NummerOriginal` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `SKRNummer` INT NOT NULL DEFAULT 0,
  `SteuerVerkaufskonto` INT,
  `SteuerEinkaufskonto` INT,
  `eBerechnungsbasis` INT NOT NULL DEFAULT 0,
  `fpMaxBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMinBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMinBetragsFaktor` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aBeschreibung` TEXT,
  `OrtID` INT,
  `Befreiungskonto` INT,
  `QStID` INT,
  `fpSteuersatz2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`SteuerschluesselID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zahlungsbedingungen` (
  `ZBedID` INT NOT NULL AUTO_INCREMENT,
  `bHidden` TINYINT(1) NOT NULL DEFAULT 0,
  `aMatchcode` VARCHAR(255),
  `NettoTage` INT NOT NULL DEFAULT 0,
  `SkontoTage` INT NOT NULL DEFAULT 0,
  `fpSkonto` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSkonto2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `SkontoTage2` INT NOT NULL DEFAULT 0,
  `aBeschreibung` TEXT,
  `TextID` INT,
  `aBezeichnung` VARCHAR(255),
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `bFixTermine` TINYINT(1) NOT NULL DEFAULT 0,
  `bFolgemonat` TINYINT(1) NOT NULL DEFAULT 0,
  `bDatevsperre` TINYINT(1) NOT NULL DEFAULT 0,
  `bDatevAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ZBedID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `datevstammdaten` (
  `DatevStammdatenID` INT NOT NULL AUTO_INCREMENT,
  `Kennzeichen` BIGINT NOT NULL DEFAULT 0,
  `KontoID` INT,
  `aKennzeichenBezeichnung` VARCHAR(255),
  `aWert` VARCHAR(255),
  `bAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `eDatenTyp` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`DatevStammdatenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Mahnwesen-Einstellungen: die Schreibhelfer geben Tabellennamen klein weiter, gelesen wird sie als
-- "MahnwesenEinrichtung"; auf einem Server mit Groß-/Kleinschreibung der Tabellennamen zeigt die Sicht
-- unter diesem Namen auf die Tabelle.
CREATE TABLE IF NOT EXISTS `mahnweseneinrichtung` (
  `EinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `ArchivierenAb` INT NOT NULL DEFAULT 10,
  `bAutomatischArchivieren` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `MahnwesenEinrichtung` AS SELECT * FROM `mahnweseneinrichtung`', 'DO 0');
-- Sperrwarteschlange für Personen- und Sachkonten (MRL_Person_Sachkonto; bis zu 9 Zeilen je Eintrag)
CREATE TABLE IF NOT EXISTS `mrl_pskontos` (
  `PIdx` INT NOT NULL AUTO_INCREMENT,
  `ID1` INT, `ID2` INT, `ID3` INT, `ID4` INT, `ID5` INT, `ID6` INT, `ID7` INT, `ID8` INT, `ID9` INT,
  `State` INT NOT NULL DEFAULT 0,
  `UserID` INT,
  `ConnectionID` INT,
  `TsCreated` DATETIME,
  `TsLocked` DATETIME,
  PRIMARY KEY (`PIdx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Zuordnungen der Sachkonten zu Bilanz-, BWA- und GuV-Positionen (beim Laden eines Sachkontos gelesen)
CREATE TABLE IF NOT EXISTS `bilanzaufbau` (
  `BilanzpositionID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` VARCHAR(20),
  `aBezeichnung` VARCHAR(255),
  `SKRNummer` INT NOT NULL DEFAULT 0,
  `GruppeID0` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`BilanzpositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `bwaaufbau` (
  `BWApositionID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` VARCHAR(20),
  `aBezeichnung` VARCHAR(255),
  PRIMARY KEY (`BWApositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `guvpositionen` (
  `GuVPositionID` INT NOT NULL AUTO_INCREMENT,
  `GuVPosition` VARCHAR(20),
  `aBezeichnung` VARCHAR(255),
  `aGuVZeile` VARCHAR(255),
  `GruppeID1` INT NOT NULL DEFAULT 0,
  `GruppeID2` INT NOT NULL DEFAULT 0,
  `GruppeID3` INT NOT NULL DEFAULT 0,
  `GruppeID4` INT NOT NULL DEFAULT 0,
  `GruppeID5` INT NOT NULL DEFAULT 0,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpWert1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpWert2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`GuVPositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Kennzahlen mit Texten je Sprache und ihren Bildern (AuswertungModul.Kennzahlen)
CREATE TABLE IF NOT EXISTS `kennzahlen` (
  `KZID` INT NOT NULL,
  `KZNr` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `aDetailliert` VARCHAR(255) NOT NULL DEFAULT '',
  `aText` TEXT,
  `aOperand1` VARCHAR(255),
  `aOperand2` VARCHAR(255),
  `aOperand3` VARCHAR(255),
  `aOperand4` VARCHAR(255),
  `aTextENG` TEXT,
  `aTextSPA` TEXT,
  `aTextFRE` TEXT,
  `eBearbeitungsstatus` TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`KZID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `kennzahlen_bilder` (
  `KennzahlenBildID` INT NOT NULL AUTO_INCREMENT,
  `KZID` INT NOT NULL,
  `blobBild` LONGBLOB,
  `blobBildENG` LONGBLOB,
  `blobBildSPA` LONGBLOB,
  `blobBildFRE` LONGBLOB,
  PRIMARY KEY (`KennzahlenBildID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Einstellungen des Zahlungsverkehrs (eine Zeile; Zahlungsverkehr.Einrichtung.ZahlParameter)
CREATE TABLE IF NOT EXISTS `zahlverkehreinrichtung` (
  `ZVEinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `eZahlvorschlag` INT NOT NULL DEFAULT 0,
  `bSkontoAbzug` TINYINT(1) NOT NULL DEFAULT 0,
  `Zahlrhythmus` INT NOT NULL DEFAULT 0,
  `VorlaufTage` INT NOT NULL DEFAULT 0,
  `bOPzusammenfassen` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZwKundenNr` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZweckAutomatisch` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZwBelegNr` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZwBelegDatum` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZwBetrag` TINYINT(1) NOT NULL DEFAULT 0,
  `bVZwSkonto` TINYINT(1) NOT NULL DEFAULT 0,
  `bAWVMeldung` TINYINT(1) NOT NULL DEFAULT 0,
  `fpAWVMeldegrenze` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `WaehrungID` INT NOT NULL DEFAULT 0,
  `Bundeslandnummer` INT NOT NULL DEFAULT 0,
  `Firmennummer` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ZVEinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Offene Posten der Kunden und Lieferanten (ReWeModul.Buchung.Data.OffenePosten, Zahlungsvorschlag)
CREATE TABLE IF NOT EXISTS `offene_posten` (
  `OPID` INT NOT NULL AUTO_INCREMENT,
  `BuchungID` INT,
  `KundenID` INT,
  `SachKontoID` INT,
  `aBelegNr1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegNr2` VARCHAR(255) NOT NULL DEFAULT '',
  `dateErzeugt` DATE,
  `dateAusgleich` DATE,
  `dateFaelligMitSK1` DATE,
  `dateFaelligMitSK2` DATE,
  `dateFaelligOhneSK` DATE,
  `dateNeuFaellig` DATE,
  `dateLtzMahn` DATE,
  `dateBelegDatum` DATE,
  `eKontoArt` INT NOT NULL DEFAULT 0,
  `MahnStufe` INT NOT NULL DEFAULT 0,
  `eOPTyp` INT NOT NULL DEFAULT 0,
  `eStatus` INT NOT NULL DEFAULT 0,
  `SkontoSteuerschluessel` INT,
  `fpSkontoBetrag1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSkontoBetrag2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzHaben` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpUmsatzSoll` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpRestbetragHaben` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpRestbetragSoll` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpZinsen` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bMahnStatus` TINYINT(1) NOT NULL DEFAULT 0,
  `bMahnVorschlag` TINYINT(1) NOT NULL DEFAULT 0,
  `bStunden` TINYINT(1) NOT NULL DEFAULT 0,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `bZusammenfassen` TINYINT(1) NOT NULL DEFAULT 0,
  `bZahlungGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `bZahlungAusgeblendet` TINYINT(1) NOT NULL DEFAULT 0,
  `bZVEinzel` TINYINT(1) NOT NULL DEFAULT 0,
  `bZVSammel` TINYINT(1) NOT NULL DEFAULT 0,
  `fpSkontoAbzug` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpZahlungsBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `BankverbindungID` INT,
  `aVerwZweck1` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck2` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck3` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck4` VARCHAR(255) NOT NULL DEFAULT '',
  `fpKurs` DECIMAL(18,6) NOT NULL DEFAULT 1,
  `fpZahlungsKurs` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `WaehrungID` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`OPID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Zahlungen mit ihren Positionen und deren Zuordnung zu offenen Posten (ReWeModul.Buchung.Data)
CREATE TABLE IF NOT EXISTS `zahlung` (
  `ZahlungID` INT NOT NULL AUTO_INCREMENT,
  `LfdNummer` VARCHAR(50) NOT NULL DEFAULT '',
  `BuchungID` INT,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `eHerkunft` TINYINT NOT NULL DEFAULT 0,
  `fpGesamtbetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `AnzahlDatensaetze` INT NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `dateErstellt` DATE,
  `dateFaellig` DATE,
  `WaehrungID` INT NOT NULL DEFAULT 0,
  `fpKurs` DECIMAL(18,6) NOT NULL DEFAULT 1,
  `aIBAN` VARCHAR(50),
  `aSWIFT` VARCHAR(20),
  `bAWVMeldung` TINYINT(1) NOT NULL DEFAULT 0,
  `Kontonummer` BIGINT NOT NULL DEFAULT 0,
  `BLZ` BIGINT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`ZahlungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `zahlungsposition` (
  `ZahlungspositionID` INT NOT NULL AUTO_INCREMENT,
  -- Texte ohne Vorgabe: eine Zahlung ohne Bankverbindung (Ausgleich eines Postens) schreibt IBAN und SWIFT als NULL;
  -- Verwendungszweck und Kontoinhaber liest Zahlungsposition(User, int) als Text
  `ZahlungID` INT,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpOPBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSkonto` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aVerwZweck1` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck2` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck3` VARCHAR(255) NOT NULL DEFAULT '',
  `aVerwZweck4` VARCHAR(255) NOT NULL DEFAULT '',
  `Kontonummer` BIGINT NOT NULL DEFAULT 0,
  `BLZ` BIGINT NOT NULL DEFAULT 0,
  `aKontoinhaber` VARCHAR(255) NOT NULL DEFAULT '',
  `aFirmenname` VARCHAR(255),
  `aFirmenname2` VARCHAR(255),
  `aFirmenname3` VARCHAR(255),
  `aKundenNummer` VARCHAR(50),
  `aOrt` VARCHAR(255),
  `aIBAN` VARCHAR(50),
  `aSWIFT` VARCHAR(20),
  PRIMARY KEY (`ZahlungspositionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `opzahlungzuordnung` (
  `OPZahlungID` INT NOT NULL AUTO_INCREMENT,
  `OPID` INT,
  `ZahlungspositionID` INT,
  `fpZahlungsBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSkontoabzug` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`OPZahlungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Personenkonten (Kunden und Lieferanten) mit ihren Umsätzen je Periode und Jahr (FiBuModul.Base.PersonKonto)
CREATE TABLE IF NOT EXISTS `personenkonto` (
  `PersonenKontoID` INT UNSIGNED NOT NULL AUTO_INCREMENT,
  `fpUmsatzSollAktPeriode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenAktPeriode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollJahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenJahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHaben2Vorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSoll2Vorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVortrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVortragVorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVortrag2VorJahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollVorperiode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenVorperiode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSaldo2Vorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollFolgeperiode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFolgeperiode` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollLMVorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenLMVorjahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollGesamt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenGesamt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`PersonenKontoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Buchungssitzungen je Benutzer und Periode (ReWeModul.Sitzung.Sitzung)
CREATE TABLE IF NOT EXISTS `sitzung` (
  `SitzungID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `dateAnfang` DATETIME,
  `dateEnde` DATETIME,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `AnfangBearbeiterID` INT,
  `EndeBearbeiterID` INT,
  `PeriodeID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`SitzungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Buchungssätze (ReWeModul.Buchung.Data.Standardbuchung)
CREATE TABLE IF NOT EXISTS `buchung` (
  `BuchungID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `SitzungID` INT,
  `PeriodeID` INT,
  `BearbeiterID` INT,
  `KontoSoll` INT,
  `KontoSollID` INT,
  `eKontoArtSoll` INT NOT NULL DEFAULT 0,
  `KontoHaben` INT,
  `KontoHabenID` INT,
  `eKontoArtHaben` INT NOT NULL DEFAULT 0,
  `SammelkontoEK` INT,
  `SammelkontoVK` INT,
  `fpBetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpKurs` DECIMAL(18,6) NOT NULL DEFAULT 1,
  `WaehrungID` INT,
  `fpSkonto` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `SteuerschluesselID1` INT,
  `SteuerschluesselID2` INT,
  `SteuerschluesselID3` INT,
  `fpSteuersatz1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz3` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSteuerBetrag2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpSteuerBetrag3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlWert1` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlWert2` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpStSchlWert3` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `QStGewinnID` INT,
  `QStMwStID` INT,
  `QStGwStID` INT,
  `fpBetragQStGewinn` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragQStMwSt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragQStGwSt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `Kostenstelle` VARCHAR(255) NOT NULL DEFAULT '',
  `Kostentraeger` VARCHAR(255) NOT NULL DEFAULT '',
  `KostenstelleSollID` INT,
  `KostenstelleHabenID` INT,
  `KostentraegerSollID` INT,
  `KostentraegerHabenID` INT,
  `aBelegnr1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegnr2` VARCHAR(255),
  `aUrsprungsBelegnr1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBuchungText` VARCHAR(255) NOT NULL DEFAULT '',
  `aFakturaNotizen` TEXT,
  `dateBelegdatum` DATE,
  `dateLeistungsDatum` DATE,
  `dateAktDatum` DATE,
  `dateStornierung` DATE,
  `bStorniert` TINYINT(1) NOT NULL DEFAULT 0,
  `StornierungsUrBuchungID` INT,
  `bAufgeteilt` TINYINT(1) NOT NULL DEFAULT 0,
  `bPeriodischVerbuchen` TINYINT(1) NOT NULL DEFAULT 0,
  `bSollbesteuerung` TINYINT(1) NOT NULL DEFAULT 0,
  `bGedruckt` TINYINT(1) NOT NULL DEFAULT 0,
  `eStapelKennzeichen` INT NOT NULL DEFAULT 0,
  `eHerkunft` TINYINT NOT NULL DEFAULT 0,
  `eAnzahlungsArt` INT NOT NULL DEFAULT 0,
  `UrBelegID` INT,
  `KassenbelegID` INT,
  `OPBuchungID` INT,
  `ZahlungID` INT,
  `EUBuchungID` INT,
  `WiederkehrendeBuchungID` INT,
  `bDatevAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `DatevSteuerSchluessel` INT NOT NULL DEFAULT 0,
  `DatevNummer` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`BuchungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Summen und Salden je Sachkonto und Periode zum Monatsabschluss
CREATE TABLE IF NOT EXISTS `monatsabschluss` (
  `MonatsabschlussID` INT NOT NULL AUTO_INCREMENT,
  `SachKontoID` INT,
  `PeriodeID` INT,
  `dateLtzBuchung` DATE,
  `fpUmsatzHabenPlan` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollPlan` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenFakt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollFakt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHabenJahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzSollJahr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`MonatsabschlussID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Buchungsvorgänge: die Soll- und Habenzeilen einer Buchung je Konto (ReWeModul.Buchung.Data.Buchungsvorgang)
CREATE TABLE IF NOT EXISTS `buchungsvorgang` (
  `BuchungVorgangID` INT NOT NULL AUTO_INCREMENT,
  `BuchungID` INT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `Konto` INT,
  `KontoID` INT,
  `eKontoArtKonto` INT NOT NULL DEFAULT 0,
  `GegenKonto` INT,
  `GegenKontoID` INT,
  `eKontoArtGegenKonto` INT NOT NULL DEFAULT 0,
  `fpUmsatzSoll` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpUmsatzHaben` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `SteuerschluesselID` INT,
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `QStGewinnID` INT,
  `QStMwStID` INT,
  `QStGwStID` INT,
  `OrtID` INT,
  `aBelegNr1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegNr2` VARCHAR(255),
  `aBuchungsText` VARCHAR(255) NOT NULL DEFAULT '',
  `bDatevAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BuchungVorgangID`),
  KEY `BuchungID` (`BuchungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- DATEV-Steuerschlüssel (FiBuModul.Datevschlüssel); die Buchung liest ihren über DatevSteuerschluessel
CREATE TABLE IF NOT EXISTS `datevsteuerschluessel` (
  `DatevStSchlID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bBerichtigung` SMALLINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`DatevStSchlID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- aufgeteilte Konten einer Buchung (Standardbuchung.AufgeteilteKontenSpeichern) und einer wiederkehrenden Buchung
CREATE TABLE IF NOT EXISTS `buchungsplitkonto` (
  `BuchungSplitkontoID` INT NOT NULL AUTO_INCREMENT,
  `BuchungID` INT,
  `ekontoseite` INT NOT NULL DEFAULT 0,
  `KontoID` INT,
  `eKontoArt` INT NOT NULL DEFAULT 0,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `SteuerschluesselID` INT,
  `aBuchungText` VARCHAR(255) NOT NULL DEFAULT '',
  `eBruttoNetto` INT NOT NULL DEFAULT 0,
  `dateLeistungsDatum` DATETIME,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpStSchlWert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BuchungSplitkontoID`),
  KEY `BuchungID` (`BuchungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wksplitkonto` (
  `WKSplitkontoID` INT NOT NULL AUTO_INCREMENT,
  `WKBuchungID` INT,
  `ekontoseite` INT NOT NULL DEFAULT 0,
  `KontoID` INT,
  `eKontoArt` INT NOT NULL DEFAULT 0,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `SteuerschluesselID` INT,
  `aBuchungText` VARCHAR(255) NOT NULL DEFAULT '',
  `eBruttoNetto` INT NOT NULL DEFAULT 0,
  `dateLeistungsDatum` DATETIME,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpStSchlWert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`WKSplitkontoID`),
  KEY `WKBuchungID` (`WKBuchungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- vorgemerkte Buchungsnummern je Geschäftsjahr, solange eine Buchung läuft (Laufnummer.GetBuchungsnummer,
-- MRL_Base.BuchungsNummernPoolZurücksetzen); eine schon vorgemerkte Nummer lässt sich nicht ein zweites Mal eintragen
CREATE TABLE IF NOT EXISTS `buchungsnummern_pool` (
  `Buchungsnummer` INT NOT NULL,
  `Jahr` INT NOT NULL,
  PRIMARY KEY (`Buchungsnummer`, `Jahr`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- DATEV-Bewegungsdaten der Zahlungsbedingungen bis zur Auslagerung (Datev.DatevZahlungsbedingungen)
CREATE TABLE IF NOT EXISTS `datevzahlungsbedingungen` (
  `DatevZahlungsbedingungenID` INT NOT NULL AUTO_INCREMENT,
  `ZBedID` INT,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `NettoTage` INT NOT NULL DEFAULT 0,
  `SkontoTage` INT NOT NULL DEFAULT 0,
  `fpSkonto` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `SkontoTage2` INT NOT NULL DEFAULT 0,
  `fpSkonto2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bFixTermine` TINYINT(1) NOT NULL DEFAULT 0,
  `bFolgemonat` TINYINT(1) NOT NULL DEFAULT 0,
  `bAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`DatevZahlungsbedingungenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Kennzahlen, DatevEinrichtung und ZahlParameter lesen diese Tabellen unter gemischt geschriebenen Namen:
-- Sichten nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Kennzahlen` AS SELECT * FROM `kennzahlen`', 'DO 0');
-- DATEV-Bewegungsdaten (Datev.DatevBewegungsdaten: Spalten aus Save/Load; die Datumsspalten dateDatum, dateFaellig,
-- dateLeistungsDatum und dateSteuerPeriodeDatum hält die Klasse als Zahl JJJJMMTT, 0 für kein Datum)
CREATE TABLE IF NOT EXISTS `datevbewegungsdaten` (
  `DatevBewegungsdatenID` INT NOT NULL AUTO_INCREMENT,
  `aUmsatzKennzeichen` VARCHAR(1) NOT NULL DEFAULT '',
  `fpUmsatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Buchungsschluessel` INT NOT NULL DEFAULT 0,
  `Gegenkonto` BIGINT NOT NULL DEFAULT 0,
  `GegenkontoID` INT,
  `aBelegfeld1` VARCHAR(255) NOT NULL DEFAULT '',
  `aBelegfeld2` VARCHAR(255) NOT NULL DEFAULT '',
  `aBeleglink` VARCHAR(255),
  `dateDatum` INT NOT NULL DEFAULT 0,
  `dateFaellig` INT NOT NULL DEFAULT 0,
  `dateLeistungsDatum` INT NOT NULL DEFAULT 0,
  `dateSteuerPeriodeDatum` INT NOT NULL DEFAULT 0,
  `PeriodeID` INT,
  `Konto` BIGINT NOT NULL DEFAULT 0,
  `KontoID` INT,
  `KOST1` VARCHAR(255) NOT NULL DEFAULT '',
  `KOST2` VARCHAR(255) NOT NULL DEFAULT '',
  `fpKOSTMenge` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSkonto` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aBuchungstext` VARCHAR(255) NOT NULL DEFAULT '',
  `aUStIdentifikationsNr` VARCHAR(50) NOT NULL DEFAULT '',
  `fpEUSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aWaehrungsKZUmsatz` VARCHAR(10) NOT NULL DEFAULT '',
  `fpBasiswaehrungsbetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aWaehrungsKZBasiswaehrung` VARCHAR(10) NOT NULL DEFAULT '',
  `fpWaehrungskurs` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `eDatenTyp` INT NOT NULL DEFAULT 0,
  `bAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `SollHabenKennzeichen` VARCHAR(1) NOT NULL DEFAULT '',
  `BelegID` INT NOT NULL DEFAULT 0,
  `BuchungID` INT NOT NULL DEFAULT 0,
  `BuchungVorgangID` INT NOT NULL DEFAULT 0,
  `eStapelKennzeichen` INT NOT NULL DEFAULT 0,
  `eSplitbuchung` INT NOT NULL DEFAULT 0,
  `bFestschreibekennzeichen` TINYINT(1) NOT NULL DEFAULT 0,
  `dateExport` DATETIME,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`DatevBewegungsdatenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Datevbewegungsdaten` AS SELECT * FROM `datevbewegungsdaten`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Datevstammdaten` AS SELECT * FROM `datevstammdaten`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ZahlVerkehrEinrichtung` AS SELECT * FROM `zahlverkehreinrichtung`', 'DO 0');
-- Kassenbuch (ReWeModul.Kassenbuch): Kassenbücher je Sachkonto, ihre Kassenblätter je Buchungsperiode, die Kassenbelege
-- eines Blatts und die Benutzer eines Kassenbuchs; Spalten aus Load/Save und den Konstruktoren der Klassen
CREATE TABLE IF NOT EXISTS `kassenbuch` (
  `KassenbuchID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT,
  `aBezeichnung` VARCHAR(255),
  `fpAnfangsbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEinnahme_Betrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpAusgabe_Betrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEndbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMinbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMaxbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `GeoeffnetUserID` INT,
  `AbgeschlossenUserID` INT,
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `dateEroeffnet` DATETIME,
  `dateAbgeschlossen` DATETIME,
  `KontoID` INT,
  `GegenkontoID` INT,
  `eGegenkontoTyp` INT NOT NULL DEFAULT 0,
  `eEinnahmeAusgabeTyp` INT NOT NULL DEFAULT 0,
  `JahrID` INT,
  `VorlageBelegID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KassenbuchID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `kassenblatt` (
  `KassenblattID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` INT,
  `KassenbuchID` INT,
  `PeriodeID` INT,
  `aBezeichnung` VARCHAR(255),
  `aKommentar` TEXT,
  `KontoID` INT,
  `aKontoNr` VARCHAR(50),
  `fpAnfangsbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEinnahme_Betrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpAusgabe_Betrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpEndbestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `GeoeffnetBearbeiterID` INT,
  `VerbuchtBearbeiterID` INT,
  `dateEroeffnet` DATETIME,
  `dateVerbucht` DATETIME,
  `bAbgeschlossen` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KassenblattID`),
  KEY `KassenbuchID` (`KassenbuchID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `kassenbeleg` (
  `KassenbelegID` INT NOT NULL AUTO_INCREMENT,
  `KassenblattID` INT,
  `Nummer` INT,
  `dateBelegDatum` DATETIME,
  `dateLeistungsDatum` DATETIME,
  `fpEinnahmen` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpAusgaben` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpBestand` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `aBuchungstext` VARCHAR(255),
  `aBelegNr1` VARCHAR(255),
  `aBelegNr2` VARCHAR(255),
  `GegenkontoID` INT,
  `aGegenkontoNr` VARCHAR(50),
  `eGegenkontoTyp` INT NOT NULL DEFAULT 0,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `SteuerschluesselID` INT,
  `fpSteuerSatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bDatevAusgelagert` TINYINT(1) NOT NULL DEFAULT 0,
  `DatevSteuerschluessel` INT NOT NULL DEFAULT 0,
  `BearbeiterID` INT,
  `bVerbucht` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KassenbelegID`),
  KEY `KassenblattID` (`KassenblattID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `kassenbuchuser` (
  `KassenbuchuserID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `KassenbuchID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`KassenbuchuserID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- der Code schreibt die Kassentabellen in SQL-Text teils groß
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Kassenbeleg` AS SELECT * FROM `kassenbeleg`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Kassenblatt` AS SELECT * FROM `kassenblatt`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Kassenbuchuser` AS SELECT * FROM `kassenbuchuser`', 'DO 0');
-- Anlagenbuchhaltung: Ab- und Zuschreibungen eines Anlageguts (AbZuschreibung) und seine Teile/AK-Veränderungen
-- (AnlageTeil); der Code schreibt die Namen in SQL-Text gemischt; VersionHash für den Zeilensperrer (DataRowLocker) beider
-- Klassen beim Laden und Bearbeiten (Anlagengut.AbZuschreibungen/Veränderungen im Abschreibungsplan, AnlageTeil.Save)
CREATE TABLE IF NOT EXISTS `abzuschreibung` (
  `AbZuschreibungID` INT NOT NULL AUTO_INCREMENT,
  `AnlagegutID` INT,
  `AbZuschrArtID` INT NOT NULL DEFAULT 0,
  `aAbZuschrGrund` VARCHAR(255),
  `dateAbZuschreibung` DATETIME,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpProzentsatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`AbZuschreibungID`),
  KEY `AnlagegutID` (`AnlagegutID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `anlageteile` (
  `AnlageTeileID` INT NOT NULL AUTO_INCREMENT,
  `AnlagegutID` INT,
  `ArtAkVeraenderungID` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `BelegNr` VARCHAR(255),
  `LieferantID` INT,
  `dateBaubeginn` DATETIME,
  `dateBauende` DATETIME,
  `dateKaufdatum` DATETIME,
  `dateVerkaufdatum` DATETIME,
  `fpEinkaufspreis` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpANK` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPreisnachlass` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVerkaufspreis` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`AnlageTeileID`),
  KEY `AnlagegutID` (`AnlagegutID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `AbZuschreibung` AS SELECT * FROM `abzuschreibung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `abZuschreibung` AS SELECT * FROM `abzuschreibung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `AnlageTeile` AS SELECT * FROM `anlageteile`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `anlageTeile` AS SELECT * FROM `anlageteile`', 'DO 0');
-- Mahnstufen (FiBuModul.FiBuEinrichtung.MahnStufe) mit ihren mehrsprachigen Texten (textzuordnung)
CREATE TABLE IF NOT EXISTS `mahnstufe` (
  `MahnStufeID` INT NOT NULL,
  `Nummer` INT NOT NULL DEFAULT 0,
  `fpGebuehr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpZinssatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Kulanztage` INT NOT NULL DEFAULT 0,
  `bMaxMahnStufe` TINYINT(1) NOT NULL DEFAULT 0,
  `MahnstufentextID` INT,
  `MahnTextID` INT,
  PRIMARY KEY (`MahnStufeID`),
  UNIQUE KEY `Nummer` (`Nummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Mahnstufe` AS SELECT * FROM `mahnstufe`', 'DO 0');
-- Mahnvorschläge (ReWeModul.Mahnwesen.MahnVorschlag): eine Zeile je Kunde, die MVorschlagID ist die KundenID; Spalten aus Load, Save und dem Anlegen
CREATE TABLE IF NOT EXISTS `mahnvorschlag` (
  `MVorschlagID` INT NOT NULL,
  `KundenID` INT,
  `dateAktMahn` DATETIME,
  `dateZahlungsziel` DATETIME,
  `dateLtzBuch` DATETIME,
  `AnspID` INT,
  `AnschriftID` INT,
  `Mahnstufe` INT NOT NULL DEFAULT 0,
  `aFirma` VARCHAR(255),
  `fpBetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpZinsen` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGebuehr` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `AnzahlOP` INT NOT NULL DEFAULT 0,
  `bMahnstatus` TINYINT(1) NOT NULL DEFAULT 0,
  `aText` TEXT,
  `bSeitenumbruch` TINYINT(1) NOT NULL DEFAULT 0,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`MVorschlagID`),
  KEY `KundenID` (`KundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `MahnVorschlag` AS SELECT * FROM `mahnvorschlag`', 'DO 0');
-- wiederkehrende Buchungen (ReWeModul.Buchung.Data.WiederkehrendeBuchung): die Vorlage einer Standardbuchung mit
-- Periodentyp, Dauer und Terminen; Spalten aus Save und Load
CREATE TABLE IF NOT EXISTS `wiederkehrendebuchung` (
  `WiederkehrendeBuchungID` INT NOT NULL AUTO_INCREMENT,
  `Nummer` VARCHAR(50),
  `aBezeichnung` VARCHAR(255),
  `PeriodeID` INT,
  `SitzungID` INT,
  `KontoSoll` INT NOT NULL DEFAULT 0,
  `KontoSollID` INT,
  `KontoHaben` INT NOT NULL DEFAULT 0,
  `KontoHabenID` INT,
  `SammelkontoEK` INT,
  `SammelkontoVK` INT,
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `SteuerschluesselID1` INT,
  `SteuerschluesselID2` INT,
  `SteuerschluesselID3` INT,
  `fpSteuersatz1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatz3` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuerBetrag3` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpStSchlWert1` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpStSchlWert2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpStSchlWert3` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `dateAktDatum` DATETIME,
  `dateBelegdatum` DATETIME,
  `dateLeistungsDatum` DATETIME,
  `aBuchungText` VARCHAR(255),
  `aFakturaNotizen` TEXT,
  `eAnzahlungsArt` INT NOT NULL DEFAULT 0,
  `eHerkunft` INT NOT NULL DEFAULT 0,
  `aBelegnr1` VARCHAR(255),
  `aUrsprungsBelegnr1` VARCHAR(255),
  `aBelegnr2` VARCHAR(255),
  `eKontoArtSoll` INT NOT NULL DEFAULT 0,
  `eKontoArtHaben` INT NOT NULL DEFAULT 0,
  `eStapelKennzeichen` INT NOT NULL DEFAULT 0,
  `KostenstelleSollID` INT,
  `KostenstelleHabenID` INT,
  `KostentraegerSollID` INT,
  `KostentraegerHabenID` INT,
  `DatevSteuerSchluessel` INT NOT NULL DEFAULT 0,
  `fpSkonto` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bDatevAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bSollbesteuerung` TINYINT(1) NOT NULL DEFAULT 0,
  `fpKurs` DECIMAL(18,6) NOT NULL DEFAULT 1,
  `WaehrungID` INT NOT NULL DEFAULT 0,
  `bAufgeteilt` TINYINT(1) NOT NULL DEFAULT 0,
  `ZahlungsbedingungID` INT,
  `dateFaelligMitSK1` DATETIME,
  `dateFaelligMitSK2` DATETIME,
  `dateFaelligOhneSK` DATETIME,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `dateStart` DATETIME,
  `dateEnde` DATETIME,
  `AnzTageVorherErinnern` INT NOT NULL DEFAULT 0,
  `PeriodenDauer` INT NOT NULL DEFAULT 0,
  `ePeriodenTyp` INT NOT NULL DEFAULT 0,
  `AktPeriode` INT NOT NULL DEFAULT 0,
  `dateNaechsterTermin` DATETIME,
  `dateLetzterTermin` DATETIME,
  `dateNaechsteErinnerung` DATETIME,
  `bBuchungenAmPeriodenanfangErstellen` TINYINT(1) NOT NULL DEFAULT 0,
  `bDatumAktualisieren` TINYINT(1) NOT NULL DEFAULT 0,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bAktivierungAusstehend` TINYINT(1) NOT NULL DEFAULT 0,
  `BearbeiterID` INT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`WiederkehrendeBuchungID`),
  UNIQUE KEY `Nummer` (`Nummer`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `WiederkehrendeBuchung` AS SELECT * FROM `wiederkehrendebuchung`', 'DO 0');
-- wer eine wiederkehrende Buchung (oder einen Vertrag) sieht (Daten.Benutzer.UserSichtbarkeiten)
CREATE TABLE IF NOT EXISTS `usersichtbarkeiten` (
  `usersichtbarkeitenID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `VertragID` INT,
  `WiederkehrendeBuchungID` INT,
  PRIMARY KEY (`usersichtbarkeitenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Bonität eines Geschäftspartners (kunden.BoniID; FiBuModul.Base.Bonitaet, Kreditlimit für Geschäftspartner.KreditAusreichend)
CREATE TABLE IF NOT EXISTS `bonitaet` (
  `BoniID` INT NOT NULL AUTO_INCREMENT,
  `fpKapital` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKreditlimit` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpKreditAuskunft` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `aBoniInfo` TEXT,
  `aBoniIndex` VARCHAR(255) NOT NULL DEFAULT '',
  `aUmsatzJahr` VARCHAR(255) NOT NULL DEFAULT '',
  `aHandelsRegNr` VARCHAR(255) NOT NULL DEFAULT '',
  `dateAnfragedatum` DATETIME,
  `MitarbID` INT,
  `ZErfID` INT,
  `LiefererfahrungID` INT,
  PRIMARY KEY (`BoniID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Auswahllisten der Bonität (Bezeichnungen als mehrsprachiger Text)
CREATE TABLE IF NOT EXISTS `zahlungserfahrung` (
  `ZahlungserfahrungID` INT NOT NULL AUTO_INCREMENT,
  `aBez` TEXT,
  PRIMARY KEY (`ZahlungserfahrungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `liefererfahrung` (
  `LiefererfahrungID` INT NOT NULL AUTO_INCREMENT,
  `aBez` TEXT,
  PRIMARY KEY (`LiefererfahrungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mitarbeiterzahl` (
  `MitarbeiterzahlID` INT NOT NULL,
  `aAnzahl` TEXT,
  PRIMARY KEY (`MitarbeiterzahlID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Anlagegüter (AnlagenBuchhaltung.AnlagenGüter.Anlagengut: Spalten aus Save/Load), ihr Bild und ihre Kategorien (AnlagenKategorie)
CREATE TABLE IF NOT EXISTS `anlagegut` (
  `AnlagegutID` INT NOT NULL AUTO_INCREMENT,
  `KategorieID` INT,
  `aInventarNr` VARCHAR(255) NOT NULL DEFAULT '',
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aRaum` VARCHAR(255) NOT NULL DEFAULT '',
  `StandortID` INT,
  `ArbeitsplatzID` INT,
  `aNutzer` VARCHAR(255) NOT NULL DEFAULT '',
  `NutzerID` INT,
  `NutzerTypID` INT,
  `aBemerkung` TEXT,
  `fpEinkaufspreis` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpANK` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpPreisnachlass` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpAnschaffungskosten` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVerkaufspreis` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `lieferantID` INT,
  `dateKaufdatum` DATETIME,
  `dateVerkaufsdatum` DATETIME,
  `Nutzungsdauer` INT NOT NULL DEFAULT 0,
  `dateBaubeginn` DATETIME,
  `dateBauende` DATETIME,
  `bErinnerungswert` TINYINT(1) NOT NULL DEFAULT 0,
  `BelegNr` VARCHAR(255) NOT NULL DEFAULT '',
  `dateAbschreibung` DATETIME,
  `fpAfaSatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `AbschreibungsMethodeID` INT,
  `fpRestwert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpGesamtleistung` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpLeistungImJahr` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bDirekteAbschr` TINYINT(1) NOT NULL DEFAULT 0,
  `wechseljahrDegNachLin` INT NOT NULL DEFAULT 0,
  `bKalkulatorisch` TINYINT(1) NOT NULL DEFAULT 0,
  `fpWiederbeschaffungswert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSchrottwert` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `NutzungsdauerKalkulatorisch` INT NOT NULL DEFAULT 0,
  `dateEndeAbschreibung` DATETIME,
  `aNotizen` TEXT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  PRIMARY KEY (`AnlagegutID`),
  UNIQUE KEY `aInventarNr` (`aInventarNr`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Anlagegut` AS SELECT * FROM `anlagegut`', 'DO 0');
CREATE TABLE IF NOT EXISTS `anlagegutbild` (
  `AnlagegutID` INT NOT NULL,
  `blobAnlagegutBild` LONGBLOB,
  PRIMARY KEY (`AnlagegutID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `anlagenkategorien` (
  `KategorieID` INT NOT NULL AUTO_INCREMENT,
  `ParentID` INT,
  `KategorieNr` INT,
  `aKategorieName` VARCHAR(255),
  `AnlageKontoID` INT,
  PRIMARY KEY (`KategorieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Umsatzsteuer-Voranmeldung (PeriodenAbschluss.Umsatzsteuer.UStVoranmeldung): Meldungen, ihre gespeicherten Positionen, die
-- Formularzeilen je Jahr/Kontenrahmen (am Ende dieser Datei die des laufenden Formulars) und die Zuordnung der Sachkonten zu den Zeilen
CREATE TABLE IF NOT EXISTS `ustva` (
  `UStVAID` INT NOT NULL AUTO_INCREMENT,
  `dateDatum` DATETIME,
  `dateGesendet` DATETIME,
  `datekleinunternehmerwechsel` DATETIME,
  `Periode` INT NOT NULL DEFAULT 0,
  `Jahr` INT NOT NULL DEFAULT 0,
  `eSteuerart` INT NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `fpUStZahllast` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpAnrechnung` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVorsteuervortrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bBerichtigt` INT NOT NULL DEFAULT 0,
  `bWiderrufEinzugerm` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerrechngErstattgsbetrag` TINYINT(1) NOT NULL DEFAULT 0,
  `bGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  `bBerichtigteGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  `bBelegeEingereicht` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`UStVAID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `ustvapositionen` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UStVAID` INT,
  `aBezeichnung` VARCHAR(255),
  `fpBetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Kennzahl` INT,
  `UStZeile` INT,
  `UStSpalte` INT,
  PRIMARY KEY (`ID`),
  KEY `UStVAID` (`UStVAID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `ustpositionen` (
  `UStID` INT NOT NULL AUTO_INCREMENT,
  `Jahr` INT NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `UStZeile` INT NOT NULL DEFAULT 0,
  `UStSpalte` INT NOT NULL DEFAULT 0,
  `Kennzahl` INT,
  `Options` INT NOT NULL DEFAULT 0,
  `ElsterNummer` VARCHAR(255),
  PRIMARY KEY (`UStID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `ustvakontozuordnung` (
  `UStID` INT NOT NULL,
  `SkID` INT NOT NULL,
  KEY `SkID` (`SkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Umstellung der Steuersätze (WaWi.MehrwertsteuerUmstellung, je Kontenrahmen eine Zeile normal und eine ermäßigt; die
-- Voranmeldung lädt sie); die Zeilen sind Stammdaten und werden nicht mitgeliefert
CREATE TABLE IF NOT EXISTS `mwstumstellung` (
  `MwStID` INT NOT NULL AUTO_INCREMENT,
  `bErmaesigt` TINYINT(1) NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `dateUmstellung` DATETIME,
  `fpSteuersatzAlt` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatzNeu` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatzAltBeleg` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpSteuersatzNeuBeleg` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `StSchlEinkaufNeu` INT NOT NULL DEFAULT 0,
  `StSchlVerkaufNeu` INT NOT NULL DEFAULT 0,
  `KontoNeuKosten` INT,
  `KontoNeuErloes` INT,
  `KontoNeuInnerErloese` INT,
  `KontoNeuInnerErwerbe` INT,
  `KontoNeuInnerErloeseMwSt` INT,
  `KontoNeuInnerErloeseVSt` INT,
  `KontoNeuInnerErwerbeMwSt` INT,
  `KontoNeuInnerErwerbeVSt` INT,
  `KontoNeuMwSt` INT,
  `KontoNeuMwStNF` INT,
  `KontoNeuSkontiKunden` INT,
  `KontoNeuSkontiLieferanten` INT,
  `KontoNeuVSt` INT,
  PRIMARY KEY (`MwStID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Finanzämter nach Bundesfinanzamtsnummer (ElsterEinrichtung.Finanzamt*; Stammdaten, nicht mitgeliefert)
-- (Finanzämter-Fenster 018 und Finanzamt 015: alle Spalten aus Fenvito.Dal.Schema.FinanzaemterTable, Schlüssel FinanzamtID)
CREATE TABLE IF NOT EXISTS `finanzaemter` (
  `FinanzamtID` INT NOT NULL AUTO_INCREMENT,
  `BUFA_Nr` INT,
  `Finanzamtsname` VARCHAR(255),
  `Strasse` VARCHAR(255),
  `PLZ` VARCHAR(20),
  `Ort` VARCHAR(255),
  `Ergaenzung_FAName` VARCHAR(255), `Telefon` VARCHAR(255), `FAX` VARCHAR(255), `PLZ_Grosskunden` VARCHAR(255),
  `PLZ_Postfach` VARCHAR(255), `Postfach_Nr` VARCHAR(255), `BLZ_1` VARCHAR(255), `Kontonummer_1` VARCHAR(255),
  `Bankbezeichnung_1` VARCHAR(255), `IBAN_1` VARCHAR(255), `BIC_1` VARCHAR(255),
  `Kontoinhaber_1_BUFA_Nr` VARCHAR(255), `BLZ_oertlich` VARCHAR(255), `Kontonummer_oertlich` VARCHAR(255),
  `Bankbezeichnung_oertlich` VARCHAR(255), `IBAN_oertlich` VARCHAR(255), `BIC_oertlich` VARCHAR(255),
  `Kontoinhaber_oertlich_BUFA_Nr` VARCHAR(255), `Oeffnungszeiten` VARCHAR(255), `EMAIL_Adresse` VARCHAR(255),
  `EMAIL_Adresse_neuerDS` VARCHAR(255), `URL` VARCHAR(255), `URL_neuerDS` VARCHAR(255),
  `Bemerkung` VARCHAR(255), `Hauptstelle_BUFA_Nr` VARCHAR(255), `Hauptstelle_Aussenstellen` VARCHAR(255),
  `LandID` INT, `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0, `bSystem` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`FinanzamtID`),
  KEY `BUFA_Nr` (`BUFA_Nr`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Quellensteuermeldung (PeriodenAbschluss.Quellensteuer.QStMeldung, nur kolumbianische Kontenrahmen): Kopf, gespeicherte
-- Beträge je Formularzeile/-spalte, die Formularzeilen je Jahr, Kontenrahmen und Ort (Stammdaten, hier leer) und ihre Sachkonten
CREATE TABLE IF NOT EXISTS `qstmeldung` (
  `QStMeldungID` INT NOT NULL AUTO_INCREMENT,
  `dateDatum` DATETIME,
  `dateGesendet` DATETIME,
  `Periode` INT NOT NULL DEFAULT 0,
  `Jahr` INT NOT NULL DEFAULT 0,
  `OrtID` INT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `fpQStZahllast` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bBerichtigt` TINYINT NOT NULL DEFAULT 0,
  `bBerichtigteGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  `bZusatzbeitrag` TINYINT(1) NOT NULL DEFAULT 0,
  `eSanktion` INT NOT NULL DEFAULT 0,
  `bGemeldet` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`QStMeldungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `qstmeldungpositionen` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `QStMeldungID` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `fpBetrag` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `Kennzahl` INT NOT NULL DEFAULT 0,
  `QStZeile` INT NOT NULL DEFAULT 0,
  `QStSpalte` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  KEY `QStMeldungID` (`QStMeldungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `qstpositionen` (
  `QStID` INT NOT NULL AUTO_INCREMENT,
  `Jahr` INT NOT NULL DEFAULT 0,
  `eSKR` INT NOT NULL DEFAULT 0,
  `OrtID` INT,
  `QStZeile` INT NOT NULL DEFAULT 0,
  `QStSpalte` INT NOT NULL DEFAULT 0,
  `Kennzahl` INT NOT NULL DEFAULT 0,
  `Options` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `aDetailliert` TEXT,
  PRIMARY KEY (`QStID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `qstgwstkontozuordnung` (
  `QStID` INT NOT NULL,
  `SkID` INT NOT NULL,
  PRIMARY KEY (`QStID`, `SkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Quellensteuerkategorien je Ort (FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselKategorie)
CREATE TABLE IF NOT EXISTS `quellenkategorien` (
  `QuellenkategorieID` INT NOT NULL AUTO_INCREMENT,
  `ePeriodenintervallQSt` INT NOT NULL DEFAULT 0,
  `bDienstleistung` TINYINT(1) NOT NULL DEFAULT 0,
  `Nummer` VARCHAR(255),
  `fpSteuersatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `QStID` INT,
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `OrtID` INT,
  PRIMARY KEY (`QuellenkategorieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- Quellensteuer-Restriktionen je Schlüsselart und Steuerregelung von Kunde und Lieferant
-- (FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion)
CREATE TABLE IF NOT EXISTS `steuerrestriktionen` (
  `SteuerrestriktionenID` INT NOT NULL AUTO_INCREMENT,
  `eSchluesselart` INT NOT NULL DEFAULT 0,
  `eSteuerregelungKunde` INT NOT NULL DEFAULT 0,
  `eSteuerregelungLieferant` INT NOT NULL DEFAULT 0,
  `QStSchlID` INT,
  `bQStBefreitLieferant` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`SteuerrestriktionenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- gedruckte Mahnungen und die gemahnten offenen Posten je Mahnung mit Stufe und Mahndatum vor der Mahnung
-- (ReWeModul.Mahnwesen.Mahnung/OPMahnung; die OPMahnungID vergibt OPMahnung selbst)
CREATE TABLE IF NOT EXISTS `gedrucktemahn` (
  `MahnungID` INT NOT NULL AUTO_INCREMENT,
  `KundenID` INT,
  `MahnungNr` INT,
  `aFirma` VARCHAR(255),
  `AnspID` INT,
  `AnschriftID` INT,
  `MahnStufe` INT NOT NULL DEFAULT 0,
  `AnzahlOP` INT NOT NULL DEFAULT 0,
  `dateMahnung` DATETIME,
  `dateZahlungsziel` DATETIME,
  `dateLtzBuch` DATETIME,
  `fpBetragM` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpGebuehrM` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpZinsenM` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `aText` TEXT,
  `VersionHash` BIGINT UNSIGNED NOT NULL DEFAULT 0,
  `bSeitenumbruch` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`MahnungID`),
  KEY `KundenID` (`KundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `opmahnungzuordnung` (
  `OPMahnungID` INT NOT NULL,
  `MahnungID` INT,
  `OPID` INT,
  `eOPTyp` INT NOT NULL DEFAULT 0,
  `eZahlungsart` INT NOT NULL DEFAULT 0,
  `dateFaelligohneSK` DATETIME,
  `aBuchBelegNr` VARCHAR(255) NOT NULL DEFAULT '',
  `dateBelegdatum` DATETIME,
  `dateLtzMahnOP` DATETIME,
  `MahnStufeOP` INT NOT NULL DEFAULT 0,
  `fpZinsenOP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpBetragOP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  PRIMARY KEY (`OPMahnungID`),
  KEY `MahnungID` (`MahnungID`),
  KEY `OPID` (`OPID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `OPMahnungZuordnung` AS SELECT * FROM `opmahnungzuordnung`', 'DO 0');
-- Kontenauswertung der GuV je Sachkonto (AuswertungModul.GuV.GuVRechnung.GuV_Rechnung füllt sie für einen Zeitraum neu)
CREATE TABLE IF NOT EXISTS `kontenauswertung` (
  `PositionID` INT,
  `Nummer` VARCHAR(20),
  `SachkontoID` INT,
  `aBezeichnung` VARCHAR(255),
  `fpwert1` DECIMAL(20,6),
  `fpwert2` DECIMAL(20,6)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Grundzeilen der eingerichteten Finanzbuchhaltung, wie sie die erste Einrichtung (FiBuParameter.ErsteFiBuEinrichtung)
-- schreibt: das erste Geschäftsjahr ab dem 1. Januar des laufenden Jahres, Kontenrahmen SKR 03 mit vierstelligen
-- Sachkonten, zwei Nachkommastellen, Sollbesteuerung; die Einrichtungszeile 1 mit dem Verkaufsschlüssel 19 und dem
-- Einkaufsschlüssel 519 (je 19 %) und der Nullschlüssel 0, den FiBuParameter.NullSteuerschlüssel und FBToolkit laden.
INSERT IGNORE INTO `geschaeftsjahr` (`JahrID`, `aBezeichnung`, `dateBeginn`, `dateEnde`, `bRumpfJahr`, `eJahresabschluss`, `eJahrTyp`)
  VALUES (1, YEAR(CURDATE()), MAKEDATE(YEAR(CURDATE()), 1), MAKEDATE(YEAR(CURDATE()) + 1, 1) - INTERVAL 1 DAY, 0, 0, 1);
INSERT IGNORE INTO `steuerschluessel` (`SteuerschluesselID`, `Nummer`, `aBezeichnung`, `eSchluesselart`, `fpSteuersatz`, `bAktiv`, `SKRNummer`) VALUES
  (1, 0, 'Nullschlüssel', 0, 0, 1, 3),
  (2, 19, 'Umsatzsteuer 19 %', 1, 19, 1, 3),
  (3, 519, 'Vorsteuer 19 %', 2, 19, 1, 3);
-- fahrt1: die Sachkonten des SKR 03, die die erste Einrichtung als Standardkonten lädt (FiBuParameter.UmstellungSKR sucht
-- sie über ihre Nummer und legt keine an): Kassen, Posten-, Sammel-, Steuer-, Kursdifferenz-, Wareneingangs-, Erlös-,
-- Skonto- und Saldenvortragskonten; die Automatikkonten mit dem Steuerschlüssel 19 bzw. 519; GuV und Bilanz1: die Position
-- der GuV bzw. der Bilanz (guvpositionen, bilanzaufbau), ohne die GuVRechnung jedes bebuchte Konto unter 9000 abweist. Ohne Verbindlichkeitenkonto
-- speichert Basisartikel.Save keinen Artikel (SammelkontoEK).
INSERT IGNORE INTO `sachkonto` (`SachKontoID`, `Nummer`, `Jahr`, `SKRNummer`, `aBezeichnung`, `eFunktion`, `StSchl`, `GuV`, `Bilanz1`) VALUES
  (1000, '1000', YEAR(CURDATE()), 3, 'Kasse', 3, NULL, NULL, 7),
  (1001, '1001', YEAR(CURDATE()), 3, 'Nebenkasse', 3, NULL, NULL, 7),
  (1250, '1250', YEAR(CURDATE()), 3, 'Postenkonto', 0, NULL, NULL, 7),
  (1400, '1400', YEAR(CURDATE()), 3, 'Forderungen aus Lieferungen und Leistungen', 4, NULL, NULL, 5),
  (1576, '1576', YEAR(CURDATE()), 3, 'Abziehbare Vorsteuer 19 %', 0, NULL, NULL, 5),
  (1600, '1600', YEAR(CURDATE()), 3, 'Verbindlichkeiten aus Lieferungen und Leistungen', 4, NULL, NULL, 17),
  (1766, '1766', YEAR(CURDATE()), 3, 'Umsatzsteuer nicht fällig 19 %', 0, NULL, NULL, 17),
  (1776, '1776', YEAR(CURDATE()), 3, 'Umsatzsteuer 19 %', 0, NULL, NULL, 17),
  (2150, '2150', YEAR(CURDATE()), 3, 'Aufwendungen aus Kursdifferenzen', 0, NULL, 12, NULL),
  (2660, '2660', YEAR(CURDATE()), 3, 'Erträge aus Kursdifferenzen', 0, NULL, 4, NULL),
  (3400, '3400', YEAR(CURDATE()), 3, 'Wareneingang 19 % Vorsteuer', 2, 3, 5, NULL),
  (3735, '3735', YEAR(CURDATE()), 3, 'Erhaltene Skonti 19 % Vorsteuer', 2, 3, 5, NULL),
  (8400, '8400', YEAR(CURDATE()), 3, 'Erlöse 19 % USt', 1, 2, 1, NULL),
  (8735, '8735', YEAR(CURDATE()), 3, 'Gewährte Skonti 19 % USt', 1, 2, 1, NULL),
  (9000, '9000', YEAR(CURDATE()), 3, 'Saldenvorträge Sachkonten', 0, NULL, NULL, NULL),
  (9008, '9008', YEAR(CURDATE()), 3, 'Saldenvorträge Debitoren', 0, NULL, NULL, NULL),
  (9009, '9009', YEAR(CURDATE()), 3, 'Saldenvorträge Kreditoren', 0, NULL, NULL, NULL);
-- fahrt1: die Einrichtungszeile mit diesen Standardkonten, wie UmstellungSKR(SKR03, erste Einrichtung) sie setzt
INSERT IGNORE INTO `fibuparameter` (`FiBuParameterID`, `eSKR`, `eKontonummern`, `Nachkomma`, `bSollbesteuerung`, `bBelegeEinzeln`,
  `ZinsenMahnStufe`, `StSchlVerkaufID`, `StSchlEinkaufID`, `GeschaeftsJahrID`, `bEingerichtet`,
  `KontoHauptkasse`, `KontoKasse`, `KontoPosten`, `KontoForderungen`, `KontoVorsteuer`, `KontoVerbindlichkeiten`, `KontoMwSt`,
  `KontoAufwendungenKursdiff`, `KontoErtraegeKursdiff`, `KontoKosten`, `KontoLiSkonti`, `KontoErloese`, `KontoKuSkonti`,
  `KontoSaldenvortragSK`, `KontoSaldenvortragKu`, `KontoSaldenvortragLi`)
  VALUES (1, 3, 4, 2, 1, 0, 1, 2, 3, 1, 1,
  1000, 1001, 1250, 1400, 1576, 1600, 1776, 2150, 2660, 3400, 3735, 8400, 8735, 9000, 9008, 9009);
-- die Standardzahlungsbedingung (Zahlungsbedingung.GetStandardZBedingung lädt die ID 1, die jeder neue Beleg ohne Vorgabe
-- erhält; Zahlungsbedingung.Delete lässt sie nicht löschen)
INSERT IGNORE INTO `zahlungsbedingungen` (`ZBedID`, `aMatchcode`, `aBezeichnung`, `NettoTage`) VALUES (1, 'sofort netto', 'sofort netto', 0);

-- GuV nach dem Gesamtkostenverfahren: GuVRechnung liest die Zeilen über die GuVPositionID (Sachkonto.GuV) 1 bis 27;
-- 22 (Zeile 14) und 25 (Zeile 17) sind Summen, die sie selbst bildet. GruppeID1/GruppeID2/GruppeID3 ordnen die Unterzeilen
-- und die "davon"-Zeilen ihrer Zeile zu (GuVPosition.WertErmitteln).
INSERT IGNORE INTO `guvpositionen` (`GuVPositionID`, `GuVPosition`, `aGuVZeile`, `aBezeichnung`, `GruppeID1`, `GruppeID2`, `GruppeID3`) VALUES
  (1, '1', '1', 'Umsatzerlöse', 1, 0, 0),
  (2, '2', '2', 'Erhöhung oder Verminderung des Bestands an fertigen und unfertigen Erzeugnissen', 2, 0, 0),
  (3, '3', '3', 'andere aktivierte Eigenleistungen', 3, 0, 0),
  (4, '4', '4', 'sonstige betriebliche Erträge', 4, 0, 0),
  (5, '5a', '5a', 'Aufwendungen für Roh-, Hilfs- und Betriebsstoffe und für bezogene Waren', 5, 1, 0),
  (6, '5b', '5b', 'Aufwendungen für bezogene Leistungen', 5, 2, 0),
  (7, '6a', '6a', 'Löhne und Gehälter', 6, 1, 0),
  (8, '6b', '6b', 'soziale Abgaben und Aufwendungen für Altersversorgung und für Unterstützung', 6, 2, 0),
  (9, '6b', '6b davon', 'davon für Altersversorgung', 6, 2, 1),
  (10, '7a', '7a', 'Abschreibungen auf immaterielle Vermögensgegenstände des Anlagevermögens und Sachanlagen', 7, 1, 0),
  (11, '7b', '7b', 'Abschreibungen auf Vermögensgegenstände des Umlaufvermögens, soweit diese die üblichen Abschreibungen überschreiten', 7, 2, 0),
  (12, '8', '8', 'sonstige betriebliche Aufwendungen', 8, 0, 0),
  (13, '9', '9', 'Erträge aus Beteiligungen', 9, 0, 0),
  (14, '9', '9 davon', 'davon aus verbundenen Unternehmen', 9, 1, 0),
  (15, '10', '10', 'Erträge aus anderen Wertpapieren und Ausleihungen des Finanzanlagevermögens', 10, 0, 0),
  (16, '10', '10 davon', 'davon aus verbundenen Unternehmen', 10, 1, 0),
  (17, '11', '11', 'sonstige Zinsen und ähnliche Erträge', 11, 0, 0),
  (18, '11', '11 davon', 'davon aus verbundenen Unternehmen', 11, 1, 0),
  (19, '12', '12', 'Abschreibungen auf Finanzanlagen und auf Wertpapiere des Umlaufvermögens', 12, 0, 0),
  (20, '13', '13', 'Zinsen und ähnliche Aufwendungen', 13, 0, 0),
  (21, '13', '13 davon', 'davon an verbundene Unternehmen', 13, 1, 0),
  (22, '14', '14', 'Ergebnis der gewöhnlichen Geschäftstätigkeit', 14, 0, 0),
  (23, '15', '15', 'außerordentliche Erträge', 15, 0, 0),
  (24, '16', '16', 'außerordentliche Aufwendungen', 16, 0, 0),
  (25, '17', '17', 'außerordentliches Ergebnis', 17, 0, 0),
  (26, '18', '18', 'Steuern vom Einkommen und vom Ertrag', 18, 0, 0),
  (27, '19', '19', 'sonstige Steuern', 19, 0, 0);

-- Bilanzgliederung nach § 266 HGB für die deutschen Kontenrahmen (Sachkonto.Bilanz1 bis Bilanz4; GruppeID0 1 Aktiva,
-- 2 Passiva); die kolumbianischen Kontenrahmen (SKRNummer 97/98) haben ihre eigene Gliederung nach Kontonummern
INSERT IGNORE INTO `bilanzaufbau` (`BilanzpositionID`, `Nummer`, `aBezeichnung`, `GruppeID0`) VALUES
  (1, 'A.I', 'Immaterielle Vermögensgegenstände', 1),
  (2, 'A.II', 'Sachanlagen', 1),
  (3, 'A.III', 'Finanzanlagen', 1),
  (4, 'B.I', 'Vorräte', 1),
  (5, 'B.II', 'Forderungen und sonstige Vermögensgegenstände', 1),
  (6, 'B.III', 'Wertpapiere', 1),
  (7, 'B.IV', 'Kassenbestand, Guthaben bei Kreditinstituten und Schecks', 1),
  (8, 'C', 'Rechnungsabgrenzungsposten', 1),
  (9, 'D', 'Aktive latente Steuern', 1),
  (10, 'E', 'Aktiver Unterschiedsbetrag aus der Vermögensverrechnung', 1),
  (11, 'A.I', 'Gezeichnetes Kapital', 2),
  (12, 'A.II', 'Kapitalrücklage', 2),
  (13, 'A.III', 'Gewinnrücklagen', 2),
  (14, 'A.IV', 'Gewinnvortrag/Verlustvortrag', 2),
  (15, 'A.V', 'Jahresüberschuss/Jahresfehlbetrag', 2),
  (16, 'B', 'Rückstellungen', 2),
  (17, 'C', 'Verbindlichkeiten', 2),
  (18, 'D', 'Rechnungsabgrenzungsposten', 2),
  (19, 'E', 'Passive latente Steuern', 2);

-- Zeilen der Umsatzsteuer-Voranmeldung (eTyp 0) ab dem Formularjahr 2025 für SKR 03 und SKR 04: die Zeilen und Kennzahlen,
-- die UStVoranmeldung (Steuersatzzeilen 13/14/15 und 25/26/27) und ZMeldung (41, 42, 21) nennen; Spalte 1 Bemessungsgrundlage,
-- Spalte 2 Steuer. Options -1 kehrt das Vorzeichen um (Erwerbe und Vorsteuer stehen im Soll), -2 ist die Summe der
-- Umsatzsteuer, -3 zieht die Vorsteuer davon ab (die letzte Summenzeile, Kennzahl 83, ist die Zahllast).
-- Welche Sachkonten in eine Zeile gehen, trägt der Anwender in ustvakontozuordnung ein.
INSERT IGNORE INTO `ustpositionen` (`UStID`, `Jahr`, `eTyp`, `eSKR`, `UStZeile`, `UStSpalte`, `Kennzahl`, `Options`) VALUES
  (1, 2025, 0, 3, 13, 1, 81, 0),
  (2, 2025, 0, 3, 13, 2, 0, 0),
  (3, 2025, 0, 3, 14, 1, 86, 0),
  (4, 2025, 0, 3, 14, 2, 0, 0),
  (5, 2025, 0, 3, 15, 1, 35, 0),
  (6, 2025, 0, 3, 15, 2, 36, 0),
  (7, 2025, 0, 3, 18, 1, 41, 0),
  (8, 2025, 0, 3, 25, 1, 89, -1),
  (9, 2025, 0, 3, 25, 2, 0, 0),
  (10, 2025, 0, 3, 26, 1, 93, -1),
  (11, 2025, 0, 3, 26, 2, 0, 0),
  (12, 2025, 0, 3, 27, 1, 95, -1),
  (13, 2025, 0, 3, 27, 2, 98, 0),
  (14, 2025, 0, 3, 29, 1, 42, 0),
  (15, 2025, 0, 3, 31, 1, 21, 0),
  (16, 2025, 0, 3, 36, 2, 0, -2),
  (17, 2025, 0, 3, 37, 2, 66, -1),
  (18, 2025, 0, 3, 38, 2, 61, -1),
  (19, 2025, 0, 3, 48, 2, 83, -3);
INSERT IGNORE INTO `ustpositionen` (`UStID`, `Jahr`, `eTyp`, `eSKR`, `UStZeile`, `UStSpalte`, `Kennzahl`, `Options`)
  SELECT `UStID` + 100, `Jahr`, `eTyp`, 4, `UStZeile`, `UStSpalte`, `Kennzahl`, `Options` FROM `ustpositionen` WHERE `eSKR` = 3 AND `UStID` <= 19;

-- Kennzahlen der Auswertung (AuswertungModul.Kennzahlen lädt und bearbeitet sie über die KZID, legt aber keine an)
INSERT IGNORE INTO `kennzahlen` (`KZID`, `KZNr`, `aBezeichnung`, `aDetailliert`, `aText`) VALUES
  (1, 1, 'Liquidität 1', 'Liquidität 1. Grades', 'Liquide Mittel / kurzfristige Verbindlichkeiten x 100'),
  (2, 2, 'Liquidität 2', 'Liquidität 2. Grades', '(Liquide Mittel + kurzfristige Forderungen) / kurzfristige Verbindlichkeiten x 100'),
  (3, 3, 'Liquidität 3', 'Liquidität 3. Grades', 'Umlaufvermögen / kurzfristige Verbindlichkeiten x 100'),
  (4, 4, 'Anlagendeckung', 'Anlagendeckung', '(Eigenkapital + langfristiges Fremdkapital) / Anlagevermögen x 100'),
  (5, 5, 'Verschuldungsgrad', 'Verschuldungsgrad', 'Fremdkapital / Eigenkapital x 100'),
  (6, 6, 'EK-Rentabilität', 'Eigenkapitalrentabilität', 'Gewinn / Eigenkapital x 100'),
  (7, 7, 'GK-Rentabilität', 'Gesamtkapitalrentabilität', '(Gewinn + Fremdkapitalzinsen) / Gesamtkapital x 100'),
  (8, 8, 'Umsatzrentabilität', 'Umsatzrentabilität', 'Gewinn / Umsatzerlöse x 100'),
  (9, 9, 'Kapitalumschlag', 'Kapitalumschlagshäufigkeit', 'Umsatzerlöse / Gesamtkapital');

-- fahrt2: die Steuerschlüssel 19 und 519 mit ihren Konten, wie die erste Einrichtung sie verknüpft
UPDATE `steuerschluessel` SET `ErloesKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '8400' AND `SKRNummer` = 3),
  `MwStKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '1776' AND `SKRNummer` = 3),
  `SkontoKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '8735' AND `SKRNummer` = 3),
  `MwStNFKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '1766' AND `SKRNummer` = 3)
  WHERE `Nummer` = 19 AND `SKRNummer` = 3 AND `MwStKonto` IS NULL;
UPDATE `steuerschluessel` SET `KostenKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '3400' AND `SKRNummer` = 3),
  `VstKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '1576' AND `SKRNummer` = 3),
  `SkontoKonto` = (SELECT `SachKontoID` FROM `sachkonto` WHERE `Nummer` = '3735' AND `SKRNummer` = 3)
  WHERE `Nummer` = 519 AND `SKRNummer` = 3 AND `VstKonto` IS NULL;
-- fahrt2: die Zeilen der Umsatzsteuer-Voranmeldung der ausgelieferten Konten (SKR 03): Erlöse 19 % und gewährte Skonti
-- unter Kennzahl 81, ihre Umsatzsteuer 1776 in der Steuerspalte derselben Zeile (13, Spalte 2; ohne sie bleibt die
-- Summe der Umsatzsteuer und damit die Zahllast der Kennzahl 83 bei 0), die Vorsteuer 19 % unter Kennzahl 66 (ohne sie
-- bleibt die Voranmeldung leer: UStVoranmeldung liest nur Konten mit bUStVA und einer Zeile in ustvakontozuordnung)
UPDATE `sachkonto` SET `bUStVA` = 1 WHERE `SKRNummer` = 3 AND `Nummer` IN ('8400', '8735', '1576', '1776');
INSERT INTO `ustvakontozuordnung` (`UStID`, `SkID`)
  SELECT u.`UStID`, s.`SachKontoID` FROM `ustpositionen` u JOIN `sachkonto` s ON s.`SKRNummer` = 3
    AND ((u.`Kennzahl` = 81 AND s.`Nummer` IN ('8400', '8735')) OR (u.`Kennzahl` = 66 AND s.`Nummer` = '1576')
      OR (u.`UStZeile` = 13 AND u.`UStSpalte` = 2 AND s.`Nummer` = '1776'))
  WHERE u.`eSKR` = 3 AND u.`eTyp` = 0
    AND NOT EXISTS (SELECT 1 FROM `ustvakontozuordnung` z WHERE z.`SkID` = s.`SachKontoID`);
-- fahrt2: Hauptkategorien des Anlagevermögens (Gliederung nach § 266 HGB). Anlagengut.Save verlangt eine Kategorie,
-- AnlagenKategorie lädt sie nur, und keine Klasse legt eine an; KategorieNr ist der Anfang der Inventarnummern.
INSERT IGNORE INTO `anlagenkategorien` (`KategorieID`, `ParentID`, `KategorieNr`, `aKategorieName`) VALUES
  (1, NULL, 1, 'Immaterielle Vermögensgegenstände'),
  (2, NULL, 2, 'Grundstücke und Bauten'),
  (3, NULL, 3, 'Technische Anlagen und Maschinen'),
  (4, NULL, 4, 'Andere Anlagen, Betriebs- und Geschäftsausstattung'),
  (5, NULL, 5, 'Finanzanlagen');
-- fahrt2: die erste Buchungsperiode, die die erste Einrichtung anlegt (FiBuParameter.ErsteBuchungsperiodeSetzen: Januar
-- des ersten Geschäftsjahres als aktuelle Periode, Februar als Folgeperiode, BuchungPeriode.ErstePeriode/SetFolgePeriode);
-- ohne sie findet keine Buchung, kein Kassenbuch und keine Sitzung ihre Periode ("Die Buchungsperiode wurde nicht gefunden!")
INSERT INTO `buchungsperiode` (`PeriodeID`, `aBezeichnung`, `Nummer`, `Monat`, `Jahr`, `eStatus`, `bGesperrt`, `Quartal`, `JahrID`)
  SELECT 1, CONCAT('01/', YEAR(CURDATE())), 1, 1, YEAR(CURDATE()), 1, 0, 1, 1 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `buchungsperiode`)
  UNION ALL SELECT 2, CONCAT('02/', YEAR(CURDATE())), 2, 2, YEAR(CURDATE()), 2, 0, 1, 1 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `buchungsperiode`);
