-- Mandantendatenbank, Teil 012_WaWi (Import/Export): Sperren der Importdateien (ImportSperreHandler).
-- Das SQL des Codes nennt die Tabelle "ImportSperre" (und "dbVerbindungen": Ansicht in 015_Fenvito.sql).

CREATE TABLE IF NOT EXISTS `importsperre` (
  `ImportSperreID` INT NOT NULL AUTO_INCREMENT,
  `aDateiPfad` VARCHAR(1024),
  `MandConnID` INT,
  PRIMARY KEY (`ImportSperreID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- nur ohne lower_case_table_names=1 (scripts/db-start.sh)
EXECUTE IMMEDIATE IF(@@lower_case_table_names = 0, 'CREATE OR REPLACE VIEW `ImportSperre` AS SELECT * FROM `importsperre`', 'DO 0');
