-- Rezeptdaten um IdStapel erweitern, den der rezeptsatz_view danach zeigt
-- (AlterDB.doReplaceRezeptsatzViewUmIdStapel, läuft in APO2008 bis APO2010 vor dem Neuerzeugen des Views).
IF OBJECT_ID('Rezeptdaten', 'U') IS NOT NULL AND COL_LENGTH('Rezeptdaten', 'IdStapel') IS NULL
    ALTER TABLE Rezeptdaten ADD IdStapel BIGINT NOT NULL DEFAULT 0
GO
