-- Identifier von KUMUL..ArztMonat auf 31 Zeichen (AlterDB.doAlterIdentifierarztMonat):
-- APOIK-ARZTNR+BETRIEBSNR, wie Kumulierung die Arzt-Tabellen anlegt (22 + 9 Zeichen).
IF OBJECT_ID('ArztMonat', 'U') IS NOT NULL
    ALTER TABLE ArztMonat ALTER COLUMN Identifier VARCHAR(31) NOT NULL
GO
