-- Mandantendatenbank, Teil 005/006/007/008: Kalender, Schichten, Zeiterfassung, Abwesenheiten, Personal-
-- abschlüsse, Termine und Aufgaben. Spaltennamen aus den Datensatzklassen (GetSaveParameter/LoadFieldsRaw),
-- Typen nach den Namensvorsilben (a… Text, b… Flag, fp… Dezimal, date… Datum/Zeit, e… Enum, …ID Zahl).

CREATE TABLE IF NOT EXISTS `feiertage` (
  `FeiertagID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `eBezug` INT NOT NULL DEFAULT 0,
  `eStrategie` INT NOT NULL DEFAULT 0,
  `dateBezug` DATETIME,
  `BezugTage` INT NOT NULL DEFAULT 0,
  `BezugFeiertagID` INT,
  `JahrGueltigVon` INT,
  `JahrGueltigBis` INT,
  `BundeslandID` INT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`FeiertagID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schicht` (
  `SchichtID` INT NOT NULL AUTO_INCREMENT,
  `aNummer` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `aMatchCode` VARCHAR(255),
  `aBemerkung` TEXT,
  `dateErstellt` DATETIME,
  `StrukturID` INT,
  `KategorieID` INT,
  `SollIstDiffPos` INT,
  `SollIstDiffNeg` INT,
  `PausendauerDiffPos` INT,
  `PausendauerDiffNeg` INT,
  `SchichtstartDiffPos` INT,
  `SchichtstartDiffNeg` INT,
  `SchichtendeDiffPos` INT,
  `SchichtendeDiffNeg` INT,
  `SchichtstartPuffer` INT,
  `SchichtendePuffer` INT,
  `Pause1UnterbrechungsartID` INT,
  `Pause2UnterbrechungsartID` INT,
  `ArbeitzeitModell` INT,
  `ModellZeitStart` INT,
  `ModellZeitEnde` INT,
  `Schichtverspaetungsregel` INT,
  `bUeberstundenErlaubt` TINYINT(1) NOT NULL DEFAULT 0,
  `bArchiv` TINYINT(1) NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `dateGeaendert` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`SchichtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichttag` (
  `SchichttagID` INT NOT NULL AUTO_INCREMENT,
  `SchichtID` INT,
  `eWochentag` INT NOT NULL DEFAULT 0,
  `MinutenSchichtVon` INT,
  `MinutenSchichtBis` INT,
  `MinutenPause1Von` INT,
  `MinutenPause1Bis` INT,
  `MinutenPause2Von` INT,
  `MinutenPause2Bis` INT,
  `bIsAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bArbeitAnFeiertag` TINYINT(1) NOT NULL DEFAULT 0,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  PRIMARY KEY (`SchichttagID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtplan` (
  `SchichtplanID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aMatchCode` VARCHAR(255),
  `aBemerkung` TEXT,
  `aNummer` VARCHAR(255),
  `eStatus` INT NOT NULL DEFAULT 0,
  `dateErstellt` DATETIME,
  `Color` INT,
  `dateGeaendert` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`SchichtplanID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtzuordnung` (
  `SchichtZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `SchichtplanID` INT,
  `Wochennummer` INT,
  `eWochentag` INT NOT NULL DEFAULT 0,
  `SchichtID` INT,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  PRIMARY KEY (`SchichtZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ein Satz Schichtplanzuordnungen je Person (PersonalBase.SchichtplanSetID); nur die Nummer
CREATE TABLE IF NOT EXISTS `schichtplanset` (
  `SchichtplanSetID` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`SchichtplanSetID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtplanzuordnung` (
  `SchichtplanZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `SchichtplanSetID` INT,
  `SchichtplanID` INT,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  `ArbeitsplatzID` INT,
  `UrlaubstagMinuten` INT,
  `AnfangsWochennummer` INT,
  `PersID` INT,
  `LeihArbID` INT,
  `ArbeitskraftID` INT,
  `MaschineID` INT,
  `dateGeaendert` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`SchichtplanZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtabweichung` (
  `SchichtabweichungID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `KontextID` INT,
  `eAbweichungKontext` INT NOT NULL DEFAULT 0,
  `eAbweichungTyp` INT NOT NULL DEFAULT 0,
  `eAbweichungIntervall` INT NOT NULL DEFAULT 0,
  `dateStart` DATETIME,
  `dateEnde` DATETIME,
  `MinutenVon` INT,
  `MinutenBis` INT,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`SchichtabweichungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zefanwesenheit` (
  `ZefAnwesenheitID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `LeiharbeiterID` INT,
  `dateSchichttag` DATETIME,
  `MinutenVon` INT,
  `MinutenBis` INT,
  `eErfassungTypVon` INT NOT NULL DEFAULT 0,
  `eErfassungTypBis` INT NOT NULL DEFAULT 0,
  `aBemerkungen` TEXT,
  `AnrechenbareZeitVorSchicht` INT,
  `AnrechenbareZeitNachSchicht` INT,
  `RalvenorLfdNummer` INT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`ZefAnwesenheitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zefunterbrechung` (
  `ZefUnterbrechungID` INT NOT NULL AUTO_INCREMENT,
  `ZefAnwesenheitID` INT,
  `MinutenVon` INT,
  `MinutenBis` INT,
  `eErfassungTypVon` INT NOT NULL DEFAULT 0,
  `eErfassungTypBis` INT NOT NULL DEFAULT 0,
  `ZefUnterbrechungsartID` INT,
  PRIMARY KEY (`ZefUnterbrechungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zefunterbrechungsart` (
  `ZefUnterbrechungsartID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `RalvenorEventGuid` VARCHAR(255),
  `Sortierposition` SMALLINT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ZefUnterbrechungsartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `pkorrektur` (
  `PKorrekturID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `LeiharbeiterID` INT,
  `Jahr` INT,
  `eMonat` INT NOT NULL DEFAULT 0,
  `KontoMinuten` INT,
  `aBezeichnung` VARCHAR(255),
  `aBemerkungen` TEXT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`PKorrekturID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zeitwirtschaftmeldung` (
  `MeldungID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `LeiharbeiterID` INT,
  `dateSchichttag` DATETIME,
  `eMeldungstyp` INT NOT NULL DEFAULT 0,
  `aText` TEXT,
  `bErledigt` TINYINT(1) NOT NULL DEFAULT 0,
  `AnwesenheitID` INT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`MeldungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `urlaub` (
  `UrlaubID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `VertretungID` INT,
  `UrlaubsartID` INT,
  `aTelefon` VARCHAR(255),
  `bHalbVon` TINYINT(1) NOT NULL DEFAULT 0,
  `bHalbBis` TINYINT(1) NOT NULL DEFAULT 0,
  `dateVon` DATETIME,
  `dateBis` DATETIME,
  `aBemerkungen` TEXT,
  `AnschriftID` INT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`UrlaubID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `krankmeldungen` (
  `KrankmeldungID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `KrankmeldungsartID` INT,
  `dateVon` DATETIME,
  `dateBis` DATETIME,
  `aArztName` VARCHAR(255),
  `aArztVorw` VARCHAR(255),
  `aArztTel` VARCHAR(255),
  `aArztVorwFax` VARCHAR(255),
  `aArztFax` VARCHAR(255),
  `ArztAnschriftID` INT,
  `aBemerkungen` TEXT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`KrankmeldungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fehlzeit` (
  `FehlzeitID` INT NOT NULL AUTO_INCREMENT,
  `PersonalID` INT,
  `FehlzeitartID` INT,
  `dateVon` DATETIME,
  `dateBis` DATETIME,
  `bGanzerSchichttag` TINYINT(1) NOT NULL DEFAULT 0,
  `MinutenVon` INT,
  `MinutenBis` INT,
  `aBemerkungen` TEXT,
  `aTelefon` VARCHAR(255),
  `AnschriftID` INT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`FehlzeitID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `maschinenmeldung` (
  `MeldungsID` INT NOT NULL AUTO_INCREMENT,
  `RessourcenHeaderID` INT,
  `PersID` INT,
  `datetimeVon` DATETIME,
  `datetimeBis` DATETIME,
  `aBeschreibung` TEXT,
  `eTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`MeldungsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `urlaubsarten` (
  `UrlaubsartID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`UrlaubsartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `krankmeldungsart` (
  `KrankmeldungsartID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`KrankmeldungsartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `fehlzeitarten` (
  `FehlzeitartID` INT NOT NULL AUTO_INCREMENT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`FehlzeitartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `personaleinrichtung` (
  `EinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `dateVerfall` DATETIME,
  `bAutoloeschen` TINYINT(1) NOT NULL DEFAULT 0,
  `alterDaten` INT NOT NULL DEFAULT 0,
  `RalvenorPause1Ab` INT NOT NULL DEFAULT 0,
  `RalvenorPause2Ab` INT NOT NULL DEFAULT 0,
  `RalvenorPause1` INT NOT NULL DEFAULT 0,
  `RalvenorPause2` INT NOT NULL DEFAULT 0,
  `FeiertagColor` INT NOT NULL DEFAULT 0,
  `FreierTagColor` INT NOT NULL DEFAULT 0,
  `KrankmeldungColor` INT NOT NULL DEFAULT 0,
  `FehlzeitEntschuldigtColor` INT NOT NULL DEFAULT 0,
  `FehlzeitStundenabbauColor` INT NOT NULL DEFAULT 0,
  `UrlaubColor` INT NOT NULL DEFAULT 0,
  `AnwesenheitBegonnenColor` INT NOT NULL DEFAULT 0,
  `UnterbrechungBegonnenColor` INT NOT NULL DEFAULT 0,
  `UnterbrechungDienstlichColor` INT NOT NULL DEFAULT 0,
  `AnwesenheitBeendetColor` INT NOT NULL DEFAULT 0,
  `AnwesenheitErwartetColor` INT NOT NULL DEFAULT 0,
  `RalvenorMandantGuid` VARCHAR(255),
  `RalvenorMandantKey` BLOB,
  `RalvenorServer` VARCHAR(255),
  `RalvenorServiceIntervallMinuten` INT NOT NULL DEFAULT 0,
  `MeldungenIntervallMinuten` INT NOT NULL DEFAULT 0,
  `LohnprogrammExportPfad` VARCHAR(255),
  `eLohnabrechnungsmonate` INT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- die Einrichtung der Zeitwirtschaft (PersonalEinrichtung lädt den Satz 1; die Einsatzplanung und die Historie der Plantafel lesen ihn)
INSERT IGNORE INTO `personaleinrichtung` (`EinrichtungID`) VALUES (1);

CREATE TABLE IF NOT EXISTS `arbeitshistorie` (
  `HistorieID` INT NOT NULL AUTO_INCREMENT,
  `FunkID` INT,
  `dateEintritt` DATETIME,
  `dateAustritt` DATETIME,
  `PersID` INT,
  `LeihArbID` INT,
  `eArt` INT NOT NULL DEFAULT 0,
  `PersGrupID` INT,
  PRIMARY KEY (`HistorieID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `pjahresabschluss` (
  `PJahresabschlussID` INT NOT NULL AUTO_INCREMENT,
  `Jahr` INT,
  `bVerfallen` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`PJahresabschlussID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `pmonatsabschluss` (
  `PMonatsabschlussID` INT NOT NULL AUTO_INCREMENT,
  `Jahr` INT,
  `eMonat` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`PMonatsabschlussID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `pmonatskonto` (
  `PMonatskontoID` INT NOT NULL AUTO_INCREMENT,
  `PersID` INT,
  `LeihArbID` INT,
  `Jahr` INT,
  `eMonat` INT NOT NULL DEFAULT 0,
  `KrankmeldungTage` INT,
  `Monatssaldo` INT,
  `KontoKorrektur` INT,
  `KontoSchicht` INT,
  `KontoInaktiv` INT,
  `KontoSchichtabweichungPos` INT,
  `KontoSchichtabweichungNeg` INT,
  `KontoFeiertag` INT,
  `KontoUrlaub` INT,
  `KontoFehlzeitEntschuldigt` INT,
  `KontoFehlzeitStundenabbau` INT,
  `KontoKrankmeldung` INT,
  `KontoAnwesenheit` INT,
  `KontoUnterbrechungPrivat` INT,
  PRIMARY KEY (`PMonatskontoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `termine` (
  `TerminID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `AnschriftID` INT,
  `bOhneUhrzeit` TINYINT(1) NOT NULL DEFAULT 0,
  `ePrioritaet` INT NOT NULL DEFAULT 0,
  `FahrzeugErinnerungID` INT,
  `dringlichkeit` INT,
  `aufgabenID` INT,
  `teilnehmerID` INT,
  `eTeilnehmerTyp` INT NOT NULL DEFAULT 0,
  `AbsenderID` INT,
  `aBetreff` VARCHAR(255),
  `aBemerkungen` TEXT,
  `bErledigt` TINYINT(1) NOT NULL DEFAULT 0,
  `bArt` TINYINT(1) NOT NULL DEFAULT 0,
  `bErinnerung` TINYINT(1) NOT NULL DEFAULT 0,
  `bSound` TINYINT(1) NOT NULL DEFAULT 0,
  `dateDatum` DATETIME,
  `dateDatumBis` DATETIME,
  `dateUhrzeit` DATETIME,
  `dateUhrzeitEnde` DATETIME,
  `dateErinnerungdatum` DATETIME,
  `dateErinnerungUhrzeit` DATETIME,
  `bPeriodisch` TINYINT(1) NOT NULL DEFAULT 0,
  `anzahltage` INT,
  `AnsprechpartnerID` INT,
  `OriginTerminID` INT,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  `bDeleted` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`TerminID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `termineversendung` (
  `SendeID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `AnUserID` INT,
  `TerminID` INT,
  `bBestatigt` TINYINT(1) NOT NULL DEFAULT 0,
  `bAngeschaut` TINYINT(1) NOT NULL DEFAULT 0,
  `neueTerminID` INT,
  PRIMARY KEY (`SendeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `aufgaben` (
  `AufgabenID` INT NOT NULL AUTO_INCREMENT,
  `AufgabenNummer` INT,
  `UeberaufgabeID` INT,
  `aBezeichnung` VARCHAR(255),
  `BearbeiterID` INT,
  `BearbeiterFremdpersonalID` INT,
  `ePrioritaet` INT NOT NULL DEFAULT 0,
  `AufgabenstatusID` INT,
  `Fortschritt` INT,
  `TicketNummer` INT,
  `aBeschreibung` TEXT,
  `fpStundenSoll` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `dateStart` DATETIME,
  `dateAbschluss` DATETIME,
  `KategorienID` INT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`AufgabenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `aufgabenstatus` (
  `AufgabenstatusID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `aBeschreibung` TEXT,
  `Sortierposition` INT,
  `eStatusBenachrichtigungAn` INT NOT NULL DEFAULT 0,
  `eKommentarBenachrichtigungAn` INT NOT NULL DEFAULT 0,
  `eBearbeitenVon` INT NOT NULL DEFAULT 0,
  `eEinsehenVon` INT NOT NULL DEFAULT 0,
  `eStatusSetzenVon` INT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`AufgabenstatusID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `aufgabenkommentar` (
  `AufgabenkommentarID` INT NOT NULL AUTO_INCREMENT,
  `ErstellerUserID` INT,
  `dtErstellt` DATETIME,
  `aText` TEXT,
  `AufgabenID` INT,
  `eBenachrichtigungAn` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`AufgabenkommentarID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `projektressourcen` (
  `ProjektRessourcenID` INT NOT NULL AUTO_INCREMENT,
  `fpSollstunden` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `AufgabenID` INT,
  `PersID` INT,
  `LeihArbID` INT,
  PRIMARY KEY (`ProjektRessourcenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `projektstunden` (
  `ProjektstundenID` INT NOT NULL AUTO_INCREMENT,
  `aBemerkungen` TEXT,
  `dateDatum` DATETIME,
  `fpStunden` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `ProjektRessourcenID` INT,
  `bBerechnet` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProjektstundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `standorte` (
  `StandortID` INT NOT NULL AUTO_INCREMENT,
  `aKennzeichen` VARCHAR(255),
  `OrtID` INT,
  `aBezeichnung` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  `BerechtigungsID` INT,
  PRIMARY KEY (`StandortID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `gebaeude` (
  `GebaeudeID` INT NOT NULL AUTO_INCREMENT,
  `StandortID` INT,
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `aStrasse` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  `BerechtigungsID` INT,
  PRIMARY KEY (`GebaeudeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `gebaeudebereiche` (
  `GebaeudebereichID` INT NOT NULL AUTO_INCREMENT,
  `GebaeudeID` INT,
  `OberbereichID` INT,
  `aBereicheTyp` VARCHAR(255),
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  `BerechtigungsID` INT,
  PRIMARY KEY (`GebaeudebereichID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `raeume` (
  `RaumID` INT NOT NULL AUTO_INCREMENT,
  `GebaeudebereichID` INT,
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  `BerechtigungsID` INT,
  PRIMARY KEY (`RaumID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tueren` (
  `TuerID` INT NOT NULL AUTO_INCREMENT,
  `RaumID` INT,
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  `bDuplikat` TINYINT(1) NOT NULL DEFAULT 0,
  `BerechtigungsID` INT,
  PRIMARY KEY (`TuerID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schliessberechtigungen` (
  `BerechtigungsID` INT NOT NULL AUTO_INCREMENT,
  `AnlagenID` INT,
  `AnlagenTyp` INT,
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `bLeer` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BerechtigungsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schliessungen` (
  `GruppenID` INT NOT NULL AUTO_INCREMENT,
  `aKennzeichen` VARCHAR(255),
  `aBezeichnung` VARCHAR(255),
  `bAdminBerechtigungen` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`GruppenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schliessungen_zuo` (
  `SchliessungenZuoID` INT NOT NULL AUTO_INCREMENT,
  `GruppenID` INT,
  `BerechtigungsID` INT,
  PRIMARY KEY (`SchliessungenZuoID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;


-- Personalstamm (PersonalBase/Mitarbeiter): Spalten, die GetSaveParameter schreibt
CREATE TABLE IF NOT EXISTS `personal` (
  `PersID` INT NOT NULL AUTO_INCREMENT,
  `SchichtModellSetID` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `SteuerID` VARCHAR(50),
  `sozialvers_nr` VARCHAR(255),
  `dateEintritt` DATE,
  `dateAustritt` DATE,
  `aVName` VARCHAR(255),
  `aName` VARCHAR(255),
  `Matchcode` VARCHAR(255),
  `Nummer` INT,
  `AusGrundId` INT,
  `AnredeID` INT NOT NULL DEFAULT 0,
  `TitelID` INT NOT NULL DEFAULT 0,
  `AbtID` INT,
  `FunkID` INT,
  `PersGrupID` INT,
  `aVorw` VARCHAR(255),
  `aTel` VARCHAR(255),
  `aFaxVorw` VARCHAR(255),
  `aFax` VARCHAR(255),
  `aHandyVorw` VARCHAR(255),
  `aHandy` VARCHAR(255),
  `aPagerVorw` VARCHAR(255),
  `aPager` VARCHAR(255),
  `aEmail` VARCHAR(255),
  `aWeb` VARCHAR(255),
  `aPrivTelVorw` VARCHAR(255),
  `aPrivTel` VARCHAR(255),
  `aPrivFaxVorw` VARCHAR(255),
  `aPrivFax` VARCHAR(255),
  `aPrivHandyVorw` VARCHAR(255),
  `aPrivHandy` VARCHAR(255),
  `aPrivPagerVorw` VARCHAR(255),
  `aPrivPager` VARCHAR(255),
  `aPrivEmail` VARCHAR(255),
  `bPPS` TINYINT(1) NOT NULL DEFAULT 0,
  `eDokArt` INT NOT NULL DEFAULT 0,
  `DokNr` INT,
  `BereichID` INT,
  `AnschriftID` INT,
  `aText` TEXT,
  `PMonatsabschlussID` INT NOT NULL DEFAULT 0,
  `PJahresabschlussID` INT NOT NULL DEFAULT 0,
  `fpStundenvortrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMaxUeberstunden` DECIMAL(18,4),
  `fpMaxMinusstunden` DECIMAL(18,4),
  `RalvenorUserGuid` VARCHAR(255),
  `RalvenorLfdNummer` INT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `BankVerbindungenID` INT,
  `faktor_vk_kalk` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Stundenlohn` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Vwl_monat` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Vwl_monat2` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpKinderfreibetrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bKinderVorhanden` TINYINT(1) NOT NULL DEFAULT 0,
  `bMinijob` TINYINT(1) NOT NULL DEFAULT 0,
  `Lohnkosten_min` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Verrechnung` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `rentenvers_nr` VARCHAR(255),
  `dateGeburtstag` DATE,
  `aGeburtsort` VARCHAR(255),
  `KrankenkasseID` INT,
  `LohngruppeID` INT,
  `SteuerklasseID` INT,
  `GehaltsgruppeID` INT,
  `FamID` INT,
  `bMitarbeiternochaktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `aGefahrtarifstelle` VARCHAR(255),
  `bBewerber` TINYINT(1) NOT NULL DEFAULT 0,
  `fpAnzUtage` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpRestVJ` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpZusatzurl` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpVerfallenerUrl` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `krankVortrag` INT NOT NULL DEFAULT 0,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`PersID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;


-- Leiharbeiter (Leiharbeiter: Spalten von PersonalBase und die eigenen)
CREATE TABLE IF NOT EXISTS `leiharbeiter` (
  `LeihArbID` INT NOT NULL AUTO_INCREMENT,
  `SchichtModellSetID` INT,
  `KostenstelleID` INT,
  `KostentraegerID` INT,
  `SteuerID` VARCHAR(50),
  `sozialvers_nr` VARCHAR(255),
  `dateEintritt` DATE,
  `dateAustritt` DATE,
  `aVName` VARCHAR(255),
  `aName` VARCHAR(255),
  `Matchcode` VARCHAR(255),
  `Nummer` INT,
  `AusGrundId` INT,
  `AnredeID` INT NOT NULL DEFAULT 0,
  `TitelID` INT NOT NULL DEFAULT 0,
  `AbtID` INT,
  `FunkID` INT,
  `PersGrupID` INT,
  `aVorw` VARCHAR(255),
  `aTel` VARCHAR(255),
  `aFaxVorw` VARCHAR(255),
  `aFax` VARCHAR(255),
  `aHandyVorw` VARCHAR(255),
  `aHandy` VARCHAR(255),
  `aPagerVorw` VARCHAR(255),
  `aPager` VARCHAR(255),
  `aEmail` VARCHAR(255),
  `aWeb` VARCHAR(255),
  `aPrivTelVorw` VARCHAR(255),
  `aPrivTel` VARCHAR(255),
  `aPrivFaxVorw` VARCHAR(255),
  `aPrivFax` VARCHAR(255),
  `aPrivHandyVorw` VARCHAR(255),
  `aPrivHandy` VARCHAR(255),
  `aPrivPagerVorw` VARCHAR(255),
  `aPrivPager` VARCHAR(255),
  `aPrivEmail` VARCHAR(255),
  `bPPS` TINYINT(1) NOT NULL DEFAULT 0,
  `eDokArt` INT NOT NULL DEFAULT 0,
  `DokNr` INT,
  `BereichID` INT,
  `AnschriftID` INT,
  `aText` TEXT,
  `PMonatsabschlussID` INT NOT NULL DEFAULT 0,
  `PJahresabschlussID` INT NOT NULL DEFAULT 0,
  `fpStundenvortrag` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `fpMaxUeberstunden` DECIMAL(18,4),
  `fpMaxMinusstunden` DECIMAL(18,4),
  `RalvenorUserGuid` VARCHAR(255),
  `RalvenorLfdNummer` INT,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `KSatzEinheitID` INT NOT NULL DEFAULT 0,
  `fpKostensatz` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `bNochaktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `aLieferantNummer` INT NOT NULL DEFAULT 0,
  `LieferantID` INT,
  `dateErstellt` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`LeihArbID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- die Vorlagen: ein neuer Mitarbeiter übernimmt seine Vorgaben aus PersID 1, neues Fremdpersonal aus LeihArbID 1
-- (Mitarbeiter(bool), Leiharbeiter()); Einsatzplanung, Abschlüsse und Zeiterfassung lassen beide aus
INSERT IGNORE INTO `personal` (`PersID`, `aName`, `aVName`, `Nummer`) VALUES (1, 'Vorlage', '', 0);
INSERT IGNORE INTO `leiharbeiter` (`LeihArbID`, `aName`, `aVName`, `Nummer`) VALUES (1, 'Vorlage', '', 0);

-- Projekte: die Hauptaufgabe trägt Nummer und Bezeichnung
CREATE TABLE IF NOT EXISTS `projekte` (
  `ProjektID` INT NOT NULL AUTO_INCREMENT,
  `bSperre` TINYINT(1) NOT NULL DEFAULT 0,
  `aBezeichnungID` INT,
  `HauptaufgabenID` INT,
  `VorlageProjektID` INT,
  PRIMARY KEY (`ProjektID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `projektplanung` (
  `ProjektPlanungID` INT NOT NULL AUTO_INCREMENT,
  `ProjektID` INT,
  `Jahr` INT,
  `fpPersonalkosten` DECIMAL(18,4),
  `fpMaterialkosten` DECIMAL(18,4),
  PRIMARY KEY (`ProjektPlanungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Einstellungen Marketing/Projekte (MarketingEinrichtung, ein Datensatz mit ID 1)
CREATE TABLE IF NOT EXISTS `marketingeinrichtung` (
  `MarketingeinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `KontakteArchivierenAb` INT NOT NULL DEFAULT 0,
  `BelegeInKontakteArchivieren` INT NOT NULL DEFAULT 0,
  `eKontaktausrichtung` INT NOT NULL DEFAULT 0,
  `ProjektplanTageZurueck` INT NOT NULL DEFAULT 0,
  `ProjektplanTageVor` INT NOT NULL DEFAULT 0,
  `TicketAdresse` VARCHAR(255),
  `AufgabeDauerMinuten` INT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`MarketingeinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- der Einstellungssatz (MarketingEinrichtung lädt den Satz 1; Projekte und Aufgaben lesen ihn)
INSERT IGNORE INTO `marketingeinrichtung` (`MarketingeinrichtungID`) VALUES (1);

-- Nachschlagetabellen des Personalstamms (ID und Bezeichnung)
CREATE TABLE IF NOT EXISTS `austrittsgrund` (
  `AusGrundID` INT NOT NULL AUTO_INCREMENT,
  `aAustrittsgrund` VARCHAR(255),
  PRIMARY KEY (`AusGrundID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `abteilung` (
  `AbtID` INT NOT NULL AUTO_INCREMENT,
  `aAbtName` VARCHAR(255),
  PRIMARY KEY (`AbtID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `funktion` (
  `FunkID` INT NOT NULL AUTO_INCREMENT,
  `aFunktion` VARCHAR(255),
  PRIMARY KEY (`FunkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `personengruppe` (
  `PersGrupID` INT NOT NULL AUTO_INCREMENT,
  `aPersGrup` VARCHAR(255),
  PRIMARY KEY (`PersGrupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `gehaltsgruppe` (
  `GehaltsgruppeID` INT NOT NULL AUTO_INCREMENT,
  `aGehaltsgruppe` VARCHAR(255),
  PRIMARY KEY (`GehaltsgruppeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `lohngruppe` (
  `LohngruppeID` INT NOT NULL AUTO_INCREMENT,
  `aLohngruppe` VARCHAR(255),
  PRIMARY KEY (`LohngruppeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `steuerklasse` (
  `SteuerklasseID` INT NOT NULL AUTO_INCREMENT,
  `aSteuerklasse` VARCHAR(255),
  PRIMARY KEY (`SteuerklasseID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `familienstand` (
  `FamID` INT NOT NULL AUTO_INCREMENT,
  `aFamilienstand` VARCHAR(255),
  PRIMARY KEY (`FamID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Zeile 0 der Abschlüsse: der Erstabschluss (Monatsabschluss.ErstabschlussFestlegen), auf den neues Personal zeigt
SET @hr_sql_mode = @@SESSION.sql_mode;
SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',NO_AUTO_VALUE_ON_ZERO');
INSERT IGNORE INTO `pmonatsabschluss` (`PMonatsabschlussID`, `Jahr`, `eMonat`) VALUES (0, 0, 0);
INSERT IGNORE INTO `pjahresabschluss` (`PJahresabschlussID`, `Jahr`) VALUES (0, 0);
SET SESSION sql_mode = @hr_sql_mode;

-- nur ohne lower_case_table_names=1 (scripts/db-start.sh): das SQL im Code nennt diese Tabellen auch so
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `schichtZuordnung` AS SELECT * FROM `schichtzuordnung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `schichtplanZuordnung` AS SELECT * FROM `schichtplanzuordnung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `zefAnwesenheit` AS SELECT * FROM `zefanwesenheit`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `zefUnterbrechung` AS SELECT * FROM `zefunterbrechung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `zefUnterbrechungsart` AS SELECT * FROM `zefunterbrechungsart`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `zeitwirtschaftMeldung` AS SELECT * FROM `zeitwirtschaftmeldung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Maschinenmeldung` AS SELECT * FROM `maschinenmeldung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `PJahresabschluss` AS SELECT * FROM `pjahresabschluss`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `PMonatsabschluss` AS SELECT * FROM `pmonatsabschluss`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Aufgaben` AS SELECT * FROM `aufgaben`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `projektRessourcen` AS SELECT * FROM `projektressourcen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ProjektRessourcen` AS SELECT * FROM `projektressourcen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Projektressourcen` AS SELECT * FROM `projektressourcen`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Projektstunden` AS SELECT * FROM `projektstunden`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Personal` AS SELECT * FROM `personal`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Leiharbeiter` AS SELECT * FROM `leiharbeiter`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Projekte` AS SELECT * FROM `projekte`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Abteilung` AS SELECT * FROM `abteilung`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Funktion` AS SELECT * FROM `funktion`', 'DO 0');
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `Personengruppe` AS SELECT * FROM `personengruppe`', 'DO 0');

-- Bankverbindungen eines Mitarbeiters (personal.BankVerbindungenID; BankenControls.KontenControls.Bankverbindungen/Bankverbindung,
-- die der Mitarbeiter beim Speichern mitspeichert); ein Satz je Konto, blobIBAN verschlüsselt, aIBAN nur alt
CREATE TABLE IF NOT EXISTS `bankverbindungen` (
  `BankverbindungenID` INT NOT NULL AUTO_INCREMENT,
  `aKontoinhaber` VARCHAR(255),
  PRIMARY KEY (`BankverbindungenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `bankverbindung` (
  `BankverbindungID` INT NOT NULL AUTO_INCREMENT,
  `BankverbindungenID` INT,
  `BankID` INT,
  `eKontotyp` SMALLINT NOT NULL DEFAULT 0,
  `aKontonummer` VARCHAR(100),
  `aIBAN` VARCHAR(100),
  `blobIBAN` BLOB,
  `aSWIFT` VARCHAR(50),
  `aBemerkung` TEXT,
  `bStandard` TINYINT(1) NOT NULL DEFAULT 0,
  `bIBANgeprueft` TINYINT(1) NOT NULL DEFAULT 0,
  `bIBANverifiziertOP` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`BankverbindungID`),
  KEY `BankverbindungenID` (`BankverbindungenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- alternative Lohnkosten je Person (PersonalModul.AlternativeLohnkosten; Vorlage sind die Zeilen von PersID 1)
CREATE TABLE IF NOT EXISTS `alternativelohnkosten` (
  `aLohnkostenID` INT NOT NULL AUTO_INCREMENT,
  `fpLohnkosten` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVKFaktor` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVKPreis` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `eTyp` INT NOT NULL DEFAULT 0,
  `PersID` INT,
  `aBezeichnung` VARCHAR(255),
  `ArbeitskraftID` INT,
  PRIMARY KEY (`aLohnkostenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Passbild je Person (PersonalBase.ImageData: ReadBlob/WriteBlob über die ID-Spalte des Mitarbeiters oder Leiharbeiters)
CREATE TABLE IF NOT EXISTS `pers_bild` (
  `PersBildID` INT NOT NULL AUTO_INCREMENT,
  `PersID` INT,
  `LeihArbID` INT,
  `blobPassbild` LONGBLOB,
  PRIMARY KEY (`PersBildID`),
  KEY (`PersID`), KEY (`LeihArbID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kategorien je Person (PersonalBase.KategorienListe; neue Personen erben die der Vorlage PersID 1)
CREATE TABLE IF NOT EXISTS `personalkategorienzuordnung` (
  `PersonalKategorienZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `KategorienID` INT NOT NULL,
  `PersID` INT,
  `LeihArbID` INT,
  PRIMARY KEY (`PersonalKategorienZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ausstattung und ihre Ausleihen (PersonalModul.Ausstattung); die IDs vergibt der Code (NextAvailableID).
-- Texte NOT NULL DEFAULT '': Ausstattung liest sie mit direkten Umwandlungen ((string)dr[...]).
CREATE TABLE IF NOT EXISTS `ausstattung` (
  `AusstattungID` INT NOT NULL,
  `aInventarnummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aBezeichnung` VARCHAR(255) NOT NULL DEFAULT '',
  `aBeschreibung` TEXT NOT NULL,
  `fpGesamtmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateKauf` DATETIME,
  `AusstattungTyp` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`AusstattungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ausleihe` (
  `AusleiheID` INT NOT NULL,
  `AusstattungsID` INT,
  `PersID` INT,
  `LeihArbID` INT,
  `LieferantenID` INT,
  `KundenID` INT,
  `BenutzerID` INT,
  `AnspID` INT,
  `aNachname` VARCHAR(255) NOT NULL DEFAULT '',
  `aVorname` VARCHAR(255) NOT NULL DEFAULT '',
  `aFirm` VARCHAR(255) NOT NULL DEFAULT '',
  `aBemerkungen` TEXT,
  `fpGesamtmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpAusgebucht` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpVerlust` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpDefekt` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRueckgabe` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `fpRestmenge` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateAusleihe` DATETIME,
  `dateRueckgabe` DATETIME,
  `dateRueckgabefrist` DATETIME,
  PRIMARY KEY (`AusleiheID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Schlüssel einer Ausstattung (Schlüsselverwaltung.Schlüssel; Lagerobjekte der WaWi) und ihre Typen
CREATE TABLE IF NOT EXISTS `schluessel` (
  `SchluesselID` INT NOT NULL,
  `AusstattungID` INT,
  `AusleiheID` INT,
  `Status` INT NOT NULL DEFAULT 0,
  `aSeriennummer` VARCHAR(255) NOT NULL DEFAULT '',
  `aCharge` VARCHAR(255) NOT NULL DEFAULT '',
  `aBez` VARCHAR(255) NOT NULL DEFAULT '',
  `aBemerkungen` TEXT,
  `TypID` INT,
  `BerechtigungsgruppenID` INT,
  `VariantenID` INT,
  `LagerplatzID` INT,
  `QuelllagerplatzID` INT,
  `LagerObjektID` INT,
  `LagervarianteID` INT,
  `LieferantID` INT,
  `fpEKP` DECIMAL(20,6) NOT NULL DEFAULT 0,
  `dateGekauft` DATETIME,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 0,
  `bDefekt` TINYINT(1) NOT NULL DEFAULT 0,
  `bVerloren` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`SchluesselID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schluesseltypen` (
  `SchluesseltypID` INT NOT NULL AUTO_INCREMENT,
  `aBez` VARCHAR(255),
  PRIMARY KEY (`SchluesseltypID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lohnarten (Daten.Mgmt.Personal.Lohnart): die Zeilen 1–8 lädt die Klasse beim ersten Zugriff als feste
-- Lohnarten; Eingabeart (eTyp) nach Lohnart.ListVerfügbareEingabeArten (0 Tage, 1 Stunden), die Nummer
-- für das Lohnprogramm trägt der Anwender ein
CREATE TABLE IF NOT EXISTS `lohnarten` (
  `LohnartID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnungIntern` VARCHAR(64) NOT NULL DEFAULT '',
  `Nummer` INT NOT NULL DEFAULT 0,
  `aBezeichnung` TEXT,
  `eTyp` INT NOT NULL DEFAULT 0,
  `bAktiv` TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (`LohnartID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT IGNORE INTO `lohnarten` (`LohnartID`, `aBezeichnungIntern`, `aBezeichnung`, `eTyp`) VALUES
  (1, 'StundenIst', 'Stunden Ist', 1), (2, 'StundenIstMinijob', 'Stunden Ist Minijob', 1),
  (3, 'BezahlterFeiertag', 'Bezahlter Feiertag', 0), (4, 'AlternativeLohnsätze', 'Alternative Lohnsätze', 1),
  (5, 'Urlaubsentgeld', 'Urlaubsentgeld', 1), (6, 'EntgeltBeiKrankheit', 'Entgelt bei Krankheit', 1),
  (7, 'Kurzarbeit', 'Kurzarbeit', 1), (8, 'Urlaubstage', 'Urlaubstage', 0);

-- Projekttagebuch (ProjektModul.ProjektTagebuch.ProjektTagebucheintrag; beim Kopieren eines Projekts verschoben mitkopiert)
CREATE TABLE IF NOT EXISTS `projekttagebucheintrag` (
  `ProjektTagebuchEintragID` INT NOT NULL AUTO_INCREMENT,
  `ProjektID` INT NOT NULL,
  `aName` VARCHAR(255),
  `aBeschreibung` TEXT,
  `dateDatum` DATETIME NOT NULL,
  `ProjektTagebuchEintragTypID` INT NOT NULL DEFAULT 0,
  `UserID` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProjektTagebuchEintragID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Angehörige einer Person (PersonalModul.Angehöriger; Texte liest der Code mit direkten Umwandlungen)
CREATE TABLE IF NOT EXISTS `angehoerige` (
  `AngehoerID` INT NOT NULL,
  `PersID` INT,
  `AnschriftID` INT,
  `aStatus` VARCHAR(255) NOT NULL DEFAULT '',
  `aNachname` VARCHAR(255) NOT NULL DEFAULT '',
  `aVorname` VARCHAR(255) NOT NULL DEFAULT '',
  `aTelefon` VARCHAR(255) NOT NULL DEFAULT '',
  `aEmail` VARCHAR(255) NOT NULL DEFAULT '',
  `aAnmerkungen` TEXT NOT NULL DEFAULT '',
  `dateGebDat` DATETIME,
  PRIMARY KEY (`AngehoerID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Qualifikationen je Person (PersonalModul.Qualifikation; Texte mehrsprachig als JSON); PersID oder LeihArbID
CREATE TABLE IF NOT EXISTS `qualifikation` (
  `QualifikationID` INT NOT NULL,
  `PersID` INT,
  `LeihArbID` INT,
  `aQualifikationsArt` TEXT,
  `aQualifikationsTyp` TEXT,
  `aBezeichnung` TEXT,
  `aAbschluss` TEXT,
  `aBewertung` TEXT,
  `aBemerkung` TEXT,
  `SpracheID` INT,
  `dateVon` DATETIME,
  `dateBis` DATETIME,
  `aDauer` VARCHAR(255),
  PRIMARY KEY (`QualifikationID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Arbeitsplätze (PersonalModul.Arbeitsplatz; Schichtplanzuordnungen nennen ihren Arbeitsplatz)
CREATE TABLE IF NOT EXISTS `arbeitsplaetze` (
  `ArbeitsplatzID` INT NOT NULL AUTO_INCREMENT,
  `aBezeichnung` VARCHAR(255),
  `BereicheID` INT,
  PRIMARY KEY (`ArbeitsplatzID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Schritte eines Projektplans (ProjektModul.ProjektPlan.Projektplan: NeuerSchritt legt nur Plan und laufende Nummer an)
CREATE TABLE IF NOT EXISTS `projektplan` (
  `SchrittID` INT NOT NULL AUTO_INCREMENT,
  `ProjektplanID` INT NOT NULL,
  `Schrittnummer` VARCHAR(20),
  `aBezeichnung` VARCHAR(255),
  `bBearbeiterTyp` INT NOT NULL DEFAULT 0,
  `BearbeiterID` INT,
  `bZuarbeiterTyp` INT NOT NULL DEFAULT 0,
  `ZuarbeiterID` INT,
  `Start` DATETIME,
  `Ende` DATETIME,
  `aBemerkung` TEXT,
  `Status` INT NOT NULL DEFAULT 0,
  `aStatus` VARCHAR(255),
  PRIMARY KEY (`SchrittID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
