-- Menüpunkt Abholtermine anzeigen (AlterDB.doInsertMenuepunktAbholtermineAnzeigen, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Abholtermine anzeigen')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Abholtermine anzeigen' FROM Funktionen
GO
