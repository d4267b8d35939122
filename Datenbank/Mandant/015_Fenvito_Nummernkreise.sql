-- Mandantendatenbank, Teil 015_Fenvito: die Nummernkreise (laufendenummern), die der Code liest, ohne sie anzulegen.
-- Läuft nach 015_Fenvito.sql (legt die Tabelle an). aWert ist die nächste zu vergebende Nummer.
-- Belege: ein Kreis je Belegtyp unter dem Namen, den BelegBase.GetNummernBez gibt (belegTyp.ToString());
-- Laufnummer.GetLaufendeNummer liest …HB/…FB ohne die Endung (Rückgabe-, Rücknahmeauftrag) und legt Stornoauftrag,
-- Stornobestellung, AbrufKKL, VerbrauchsmeldungLKL, VerschrottungEK/VK selbst an. Die Kreise, die LaufnummerAlpha,
-- FreieLaufendeNummer und LaufendeNummer(DbConnection, Name, …) brauchen (Artikel-, Personalnummern …), legt der Code
-- beim ersten Gebrauch selbst an (mit 1); nur Kunden und Lieferanten stehen unten.

-- Einkauf
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES
  ('AbrufBestellung', 'AbrufBestellung', '1'),
  ('Beistelllieferschein', 'Beistelllieferschein', '1'),
  ('Bestellung', 'Bestellung', '1'),
  ('Eingangsrechnung', 'Eingangsrechnung', '1'),
  ('Einlagerung', 'Einlagerung', '1'),
  ('GutschriftEK', 'GutschriftEK', '1'),
  ('Preisanfrage', 'Preisanfrage', '1'),
  ('ProformarechnungEK', 'ProformarechnungEK', '1'),
  ('Rückgabeauftrag', 'Rückgabeauftrag', '1'),
  ('RüstscheinLBS', 'RüstscheinLBS', '1'),
  ('RüstscheinWR', 'RüstscheinWR', '1'),
  ('VerbrauchsmeldungLBS', 'VerbrauchsmeldungLBS', '1'),
  ('VorlageBelegEK', 'VorlageBelegEK', '1'),
  ('Wareneingang', 'Wareneingang', '1'),
  ('Warenrückgabe', 'Warenrückgabe', '1');

-- Verkauf
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES
  ('AbrufAuftrag', 'AbrufAuftrag', '1'),
  ('Angebot', 'Angebot', '1'),
  ('Auftrag', 'Auftrag', '1'),
  ('Ausgangsrechnung', 'Ausgangsrechnung', '1'),
  ('Beistelleingang', 'Beistelleingang', '1'),
  ('EinlagerungKBS', 'EinlagerungKBS', '1'),
  ('EinlagerungWR', 'EinlagerungWR', '1'),
  ('GutschriftVK', 'GutschriftVK', '1'),
  ('Kassenbon', 'Kassenbon', '1'),
  ('Lieferschein', 'Lieferschein', '1'),
  ('ProformarechnungVK', 'ProformarechnungVK', '1'),
  ('Rücknahmeauftrag', 'Rücknahmeauftrag', '1'),
  ('Rüstschein', 'Rüstschein', '1'),
  ('VerbrauchsmeldungKBS', 'VerbrauchsmeldungKBS', '1'),
  ('VorlageBelegVK', 'VorlageBelegVK', '1'),
  ('Warenrücknahme', 'Warenrücknahme', '1');

-- Belegtypen ohne Namen im ersten Stand, als die der Code Belege anlegt (Kassenblatt: Retoure, Kassenbuch: Kasseneinnahme,
-- Konsignationsliste: Verbrauchsmeldung, FremdleistungController: Fremdleistung)
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES
  ('Retoure', 'Retoure', '1'),
  ('Kasseneinnahme', 'Kasseneinnahme', '1'),
  ('Verbrauchsmeldung', 'Verbrauchsmeldung', '1'),
  ('Fremdleistung', 'Fremdleistung', '1');

-- die übrigen Belegtypen, in die eine Überführung einen Beleg anlegt (Komplettüberführung: Erzeuge_Beleg vor
-- der Prüfung des Quellbelegs): die Typen, die Belege.VorgängerBelegTypen als Zielbeleg kennt, die der Überführungsketten
-- (BelegBase.überführungsArten) und die Stornierung einer Rechnung (RechnungStorno). Ohne Kreis brach der Konstruktor mit
-- ArgumentNullException ab.
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES
  ('Anfrage', 'Anfrage', '1'),
  ('Bestellanforderung', 'Bestellanforderung', '1'),
  ('Beistellauftrag', 'Beistellauftrag', '1'),
  ('Lieferantenreklamation', 'Lieferantenreklamation', '1'),
  ('Beistellungsrückgabe', 'Beistellungsrückgabe', '1'),
  ('Wareneingangskontrolle', 'Wareneingangskontrolle', '1'),
  ('VersandInfo', 'VersandInfo', '1'),
  ('Reklamation', 'Reklamation', '1'),
  ('Reparaturauftrag', 'Reparaturauftrag', '1'),
  ('Beistellungsfertigung', 'Beistellungsfertigung', '1'),
  ('Beistellungsabrechnung', 'Beistellungsabrechnung', '1'),
  ('EinkaufsrechnungRetourenlieferschein', 'EinkaufsrechnungRetourenlieferschein', '1'),
  ('Retourenrüstschein', 'Retourenrüstschein', '1'),
  ('Lieferantenretoure', 'Lieferantenretoure', '1'),
  ('Beistellrüstschein', 'Beistellrüstschein', '1'),
  ('Einkaufsanzahlungsrechnung', 'Einkaufsanzahlungsrechnung', '1'),
  ('Produktionsauftrag', 'Produktionsauftrag', '1'),
  ('Produktion', 'Produktion', '1'),
  ('Retourenauftrag', 'Retourenauftrag', '1'),
  ('VerkaufsrechnungRetourenlieferschein', 'VerkaufsrechnungRetourenlieferschein', '1'),
  ('RetourenEinlagerungsschein', 'RetourenEinlagerungsschein', '1'),
  ('Anzahlungsrechnung', 'Anzahlungsrechnung', '1'),
  ('RechnungStorno', 'RechnungStorno', '1');

-- Verladungen (Verladung.Save: Laufnummer.GetLaufendeNummer("Verladung", …))
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES ('Verladung', 'Verladung', '1');
-- Stücklisten (Stückliste(DbConnection): aWert ist die zuletzt vergebene Nummer, die nächste ist aWert + 1)
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES ('aNummer', 'aNummer', '0');
-- Chargennummern (ObjektnummernGenerator; ohne Wert der Form JJJJMMTTNNNN beginnt er mit dem Tagesdatum und 1)
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES ('aChargenNr', 'aChargenNr', '1');

-- fahrt2: Kunden- und Lieferantennummern (Geschäftspartner: FreieLaufendeNummer "Kunde"/"Lieferant" je eTyp). Die Nummer
-- ist das Personenkonto der FiBu (PersonKonto.PersonKontoLaden sucht es über die Nummer, ohne den Typ zu trennen), die
-- Einrichtung führt Personenkonten 5-stellig (Kontonummern.S4P5): Debitoren ab 10000, Kreditoren ab 70000. Legte der Code
-- die Kreise selbst an, begännen beide mit 1, und Kunde 1 und Lieferant 1 buchten auf dasselbe Personenkonto.
INSERT IGNORE INTO `laufendenummern` (`aBez`, `aBeschreibung`, `aWert`) VALUES
  ('Kunde', 'Kunde', '10000'),
  ('Lieferant', 'Lieferant', '70000');
