-- Menüpunkte apoabgleich und Pflegehilfsmittel (AlterDB.doInsertMenuepunkteApoabgleichPflegehilfsmittel, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'apoabgleich')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'apoabgleich' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Pflegehilfsmittel')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Pflegehilfsmittel' FROM Funktionen
GO
