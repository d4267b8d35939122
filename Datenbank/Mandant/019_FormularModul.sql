-- Mandantendatenbank, Teil 019/022 FormularModul: Formularvorlagen (bzip2-komprimierte Berichtsdateien
-- in blobDaten) und ihre Unterberichte. Spalten aus Fenvito.Dal.Schema.FormulareTable/FormulartorSubrptTable
-- und dem SQL in KernelBase, FormularSuchPanel und PaketManager; aName hält die mehrsprachige Bezeichnung (JSON).

CREATE TABLE IF NOT EXISTS `formulare` (
  `FormularID` INT NOT NULL,
  `FormularGrpID` INT,
  `aName` TEXT,
  `aFilename` VARCHAR(255),
  `aMatchcode` VARCHAR(255),
  `aFormcodes` VARCHAR(255),
  `aFilialdateiXML` TEXT,
  `bGesperrt` TINYINT(1) NOT NULL DEFAULT 0,
  `blobDaten` LONGBLOB,
  `Timestamp` DATETIME,
  `Version` INT NOT NULL DEFAULT 0,
  `SpracheID` INT,
  `BereicheID` INT,
  `GueltigAb` INT,
  `GueltigBis` INT,
  PRIMARY KEY (`FormularID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `formulartor_subrpt` (
  `SubRptID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  `aFilename` VARCHAR(255),
  `blobDaten` LONGBLOB,
  PRIMARY KEY (`SubRptID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Steuercodes der Nadel- und Etikettendrucker (CC_Custom): Basissatz, Codepage, Codes (Textzeilen "Name=Wert")
-- und die Drucker, denen der Satz zugeordnet ist (eine Zeile je Drucker).
CREATE TABLE IF NOT EXISTS `steuerbefehle` (
  `CCID` INT NOT NULL AUTO_INCREMENT,
  `aName` VARCHAR(255),
  `aBaseCC` VARCHAR(255),
  `Codepage` INT NOT NULL DEFAULT 0,
  `tCodes` MEDIUMBLOB,
  `tBeschreibung` TEXT,
  `tDruckerzuordnung` TEXT,
  PRIMARY KEY (`CCID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Postausgangsserver des Mandanten für den E-Mail-Versand (ZephirSmtpMailMessage über Mandant.SMTP_*)
ALTER TABLE `mandant` ADD COLUMN IF NOT EXISTS `aSMTP_Server` VARCHAR(255);
ALTER TABLE `mandant` ADD COLUMN IF NOT EXISTS `SMTP_Port` INT NOT NULL DEFAULT 0;
ALTER TABLE `mandant` ADD COLUMN IF NOT EXISTS `SMTP_Auth` INT NOT NULL DEFAULT 0;

-- Bevorzugtes Formular je Anwender, Parameter und Sprache (Tools.PrefFormID, Formularansicht2)
CREATE TABLE IF NOT EXISTS `formular_pref` (
  `FormPrefID` INT NOT NULL AUTO_INCREMENT,
  `FormularID` INT,
  `UserID` INT,
  `aParamName` VARCHAR(255),
  `SpracheID` INT,
  PRIMARY KEY (`FormPrefID`)
);

-- Druckereinstellungen je Formular, Parameter und Benutzer (NULL: alle); bQuick: Schnelldruck (KernelBase.LoadPrinterParams*,
-- FormularEinrichtung2, SchnelldruckEinrichtung). Ränder in Zehntelmillimetern.
CREATE TABLE IF NOT EXISTS `druckerparam` (
  `DruckerParamID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `FormularID` INT NOT NULL DEFAULT 0,
  `UserID` INT,
  `aParamName` VARCHAR(255),
  `aDruckerName` VARCHAR(255),
  `aPapierName` VARCHAR(255),
  `aPapierQuelle` VARCHAR(255),
  `bCustomFormat` TINYINT(1) NOT NULL DEFAULT 0,
  `bQuerformat` TINYINT(1) NOT NULL DEFAULT 0,
  `eDuplex` INT NOT NULL DEFAULT 1,
  `Kopien` SMALLINT NOT NULL DEFAULT 1,
  `bSortierung` TINYINT(1) NOT NULL DEFAULT 1,
  `RandOben` INT NOT NULL DEFAULT 0,
  `RandUnten` INT NOT NULL DEFAULT 0,
  `RandLinks` INT NOT NULL DEFAULT 0,
  `RandRechts` INT NOT NULL DEFAULT 0,
  `bQuick` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
