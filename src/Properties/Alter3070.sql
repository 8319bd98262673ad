-- Menüpunkte Hilfe und Hotline (AlterDB.doInsertMenuepunkteHilfeHotline, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Hilfe')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Hilfe' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Hotline')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Hotline' FROM Funktionen
GO
