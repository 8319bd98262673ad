-- Rezeptdaten um Muster16ID erweitern (AlterDB.doAlterRezeptdatenUmMuster16ID, läuft in APO2008 bis APO2011).
IF OBJECT_ID('Rezeptdaten', 'U') IS NOT NULL AND COL_LENGTH('Rezeptdaten', 'Muster16ID') IS NULL
    ALTER TABLE Rezeptdaten ADD Muster16ID BIGINT NOT NULL DEFAULT 0
GO
