-- Menüpunkte der Kunden-Akte (AlterDB.doDeployKundenAkteMenuepunkte, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Kunden-Akte')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Kunden-Akte' FROM Funktionen
GO
