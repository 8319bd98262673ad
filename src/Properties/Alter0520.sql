-- Menüstruktur Blutzucker-Teststreifen (AlterDB.doInsertMenuestruckturBlutzuckerTeststreifen, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Blutzucker-Teststreifen')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Blutzucker-Teststreifen' FROM Funktionen
GO
