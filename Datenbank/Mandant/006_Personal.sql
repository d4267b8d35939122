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
  PRIMARY KEY (`SchichtplanID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtZuordnung` (
  `SchichtZuordnungID` INT NOT NULL AUTO_INCREMENT,
  `SchichtplanID` INT,
  `Wochennummer` INT,
  `eWochentag` INT NOT NULL DEFAULT 0,
  `SchichtID` INT,
  `dateGueltigVon` DATETIME,
  `dateGueltigBis` DATETIME,
  PRIMARY KEY (`SchichtZuordnungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `schichtplanZuordnung` (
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
  PRIMARY KEY (`SchichtabweichungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zefAnwesenheit` (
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

CREATE TABLE IF NOT EXISTS `zefUnterbrechung` (
  `ZefUnterbrechungID` INT NOT NULL AUTO_INCREMENT,
  `ZefAnwesenheitID` INT,
  `MinutenVon` INT,
  `MinutenBis` INT,
  `eErfassungTypVon` INT NOT NULL DEFAULT 0,
  `eErfassungTypBis` INT NOT NULL DEFAULT 0,
  `ZefUnterbrechungsartID` INT,
  PRIMARY KEY (`ZefUnterbrechungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `zefUnterbrechungsart` (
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

CREATE TABLE IF NOT EXISTS `zeitwirtschaftMeldung` (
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
  `alterDaten` INT,
  `RalvenorPause1Ab` INT,
  `RalvenorPause2Ab` INT,
  `RalvenorPause1` INT,
  `RalvenorPause2` INT,
  `FeiertagColor` INT,
  `FreierTagColor` INT,
  `KrankmeldungColor` INT,
  `FehlzeitEntschuldigtColor` INT,
  `FehlzeitStundenabbauColor` INT,
  `UrlaubColor` INT,
  `AnwesenheitBegonnenColor` INT,
  `UnterbrechungBegonnenColor` INT,
  `UnterbrechungDienstlichColor` INT,
  `AnwesenheitBeendetColor` INT,
  `AnwesenheitErwartetColor` INT,
  `RalvenorMandantGuid` VARCHAR(255),
  `RalvenorMandantKey` BLOB,
  `RalvenorServer` VARCHAR(255),
  `RalvenorServiceIntervallMinuten` INT,
  `MeldungenIntervallMinuten` INT,
  `LohnprogrammExportPfad` VARCHAR(255),
  `eLohnabrechnungsmonate` INT NOT NULL DEFAULT 0,
  `eOptionen` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`EinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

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
  PRIMARY KEY (`TerminID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `termineversendung` (
  `TerminversendungID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `AnUserID` INT,
  `TerminID` INT,
  `bBestatigt` TINYINT(1) NOT NULL DEFAULT 0,
  `bAngeschaut` TINYINT(1) NOT NULL DEFAULT 0,
  `neueTerminID` INT,
  PRIMARY KEY (`TerminversendungID`)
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

CREATE TABLE IF NOT EXISTS `Projektressourcen` (
  `ProjektRessourcenID` INT NOT NULL AUTO_INCREMENT,
  `fpSollstunden` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `AufgabenID` INT,
  `PersID` INT,
  `LeihArbID` INT,
  PRIMARY KEY (`ProjektRessourcenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `Projektstunden` (
  `ProjektstundenID` INT NOT NULL AUTO_INCREMENT,
  `aBemerkungen` TEXT,
  `dateDatum` DATETIME,
  `fpStunden` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `ProjektRessourcenID` INT,
  `bBerechnet` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ProjektstundenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

