-- STAMM..RezeptMemo um Kategorie, Status und Korrekturhinweis erweitern (AlterDB.doAnpassungRezeptMemo).
-- Spalten wie in RezeptMemo.saveToDB (INSERT ohne Spaltenliste); InfoData/InfoDataSize bleiben bei alten Memos leer,
-- das liest GetAllRezeptMemos als "ohne Korrekturhinweis". Fehlt die Tabelle, legt RezeptMemo_Create sie beim
-- ersten Gebrauch an, ebenso RezeptMemoKategorien und RezeptMemoStati. Alte Memos kommen in die erste Kategorie
-- (Allgemeines) und den Status 1 (offen), denn GetAllRezeptMemos verbindet beide per INNER JOIN.
IF OBJECT_ID('RezeptMemo', 'U') IS NOT NULL AND COL_LENGTH('RezeptMemo', 'KategorieNr') IS NULL
    ALTER TABLE RezeptMemo ADD KategorieNr INT NOT NULL DEFAULT 1
GO
IF OBJECT_ID('RezeptMemo', 'U') IS NOT NULL AND COL_LENGTH('RezeptMemo', 'StatusNr') IS NULL
    ALTER TABLE RezeptMemo ADD StatusNr INT NOT NULL DEFAULT 1
GO
IF OBJECT_ID('RezeptMemo', 'U') IS NOT NULL AND COL_LENGTH('RezeptMemo', 'InfoData') IS NULL
    ALTER TABLE RezeptMemo ADD InfoData VARBINARY(MAX) NULL
GO
IF OBJECT_ID('RezeptMemo', 'U') IS NOT NULL AND COL_LENGTH('RezeptMemo', 'InfoDataSize') IS NULL
    ALTER TABLE RezeptMemo ADD InfoDataSize INT NULL
GO
