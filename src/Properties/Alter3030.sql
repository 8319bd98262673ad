-- Menüpunkte Nicht abgerechnete Rezepte und Anlage der Berichtigungen (AlterDB.doInsertMenuepunktRuecklaeuferInfos, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Nicht abgerechnete Rezepte')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Nicht abgerechnete Rezepte' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Anlage der Berichtigungen')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Anlage der Berichtigungen' FROM Funktionen
GO
