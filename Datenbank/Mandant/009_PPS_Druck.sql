-- Tabellen der Drucke und Spezialberichte der Produktionsplanung (Part 009)

