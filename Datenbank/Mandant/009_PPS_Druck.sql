-- Tabellen der Drucke und Spezialberichte der Produktionsplanung (Part 009)

-- Lagereinrichtung (ein Satz, ID 1): StammEinrichtung (laufende Nummern, vom Werkbereichsbericht gelesen) sperrt und lädt
-- ihn; die Spalten sind die, die LagerEinrichtung.Load liest
CREATE TABLE IF NOT EXISTS `lagereinrichtung` (
  `LagerEinrichtungID` INT NOT NULL AUTO_INCREMENT,
  `StandardlagerID` INT,
  `InventurLoeschen` INT NOT NULL DEFAULT 0,
  `bInvLoeschFlag` TINYINT(1) NOT NULL DEFAULT 0,
  `bLagerplatzPruefung` TINYINT(1) NOT NULL DEFAULT 0,
  `bMLFuehren` TINYINT(1) NOT NULL DEFAULT 0,
  `DefaultStuecklistenPreislistenID` INT NOT NULL DEFAULT 0,
  `ZweitWaehrungID` INT NOT NULL DEFAULT 0,
  `fpObergrenzeA` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpUntergrenzeC` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `eDispositionsTypA` INT NOT NULL DEFAULT 0,
  `eDispositionsTypB` INT NOT NULL DEFAULT 0,
  `eDispositionsTypC` INT NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcUntergrenzeA` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcUntergrenzeB` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcAuswertungsArt` INT NOT NULL DEFAULT 0,
  `ArtikelUmsatzAbcBerechnungsArt` INT NOT NULL DEFAULT 0,
  `fpGemeinkostenZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpGewinnUndRisikoZuschlag` DECIMAL(18,6) NOT NULL DEFAULT 0,
  `fpLohnkostensatz` DECIMAL(18,6),
  `VersionHash` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`LagerEinrichtungID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
