-- Menüstruktur Zuzahlung Seriendruck (AlterDB.doInsertMenuestruckturZuzahlungSeriendruck, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Zuzahlung Seriendruck')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Zuzahlung Seriendruck' FROM Funktionen
GO
