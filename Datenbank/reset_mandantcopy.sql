-- Verknüpfungen eines importierten oder kopierten Mandanten zu externen Komponenten zurücksetzen
-- (DatenbankManager.StarteSkript, auf Nachfrage; läuft in der Zieldatenbank, mit dem Programm ausgeliefert).
-- Ralvenor: Server, Mandant (PersonalEinrichtung), Melder (PersonalBase: Mitarbeiter und Leiharbeiter)
UPDATE personaleinrichtung SET RalvenorServer = NULL, RalvenorMandantGuid = NULL, RalvenorMandantKey = NULL;
UPDATE personal SET RalvenorUserGuid = NULL, RalvenorLfdNummer = NULL;
UPDATE leiharbeiter SET RalvenorUserGuid = NULL, RalvenorLfdNummer = NULL;
-- ecoDMS-Server (DmsConfig, dmszentraldaten)
UPDATE dmszentraldaten SET Server = NULL, Port = 0;
-- ZEPHIR Services (ZephirService, je Dienst und Rechner eine Zeile)
DELETE FROM zephirservice;
