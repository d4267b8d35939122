-- Der erste Anwender eines neuen Mandanten: "admin" (der Standard-Administrator, User.DefaultAdminUser),
-- dazu die Zeile des Mandanten mit der Programmversion, wo sie noch fehlt. Mehrfach ausführbar.
-- Das Datenbankkonto des Anwenders (Name CryptoClass.Crypt("admin@<Mandant>"), Kennwort
-- CryptoClass.Crypt("admin:<Kennwort>@<Mandant>")) legt der Aufrufer an (scripts/start.sh, Tests/Start).
INSERT INTO mandant (aFirm1) SELECT 'Mandant' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM mandant);
UPDATE mandant SET aZephirVersion = '4.4.1' WHERE aZephirVersion IS NULL OR aZephirVersion = '';
INSERT INTO anschrift (aOrt) SELECT '' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM user WHERE aUserName = 'admin');
INSERT INTO user (aUserName, aUsernummer, logins, eTyp, AnschriftID)
  SELECT 'admin', '1', 0, 1, LAST_INSERT_ID() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM user WHERE aUserName = 'admin');
