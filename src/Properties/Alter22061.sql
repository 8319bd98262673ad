-- Alter 26.01.0.0: stamm..Benutzer um IsVorlaeufigesPasswortAendern erweitern (letzte Spalte, wie Benutzer.InsertBenutzer)
IF COL_LENGTH('Benutzer', 'IsVorlaeufigesPasswortAendern') IS NULL
    ALTER TABLE Benutzer ADD IsVorlaeufigesPasswortAendern bit NOT NULL DEFAULT 0
GO
