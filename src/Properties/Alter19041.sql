-- Alter 19.1.1.2: Neue Menüpunkte CSV-Bestandsabgleich und NVF-Analyse
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'CSV-Bestandsabgleich')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'CSV-Bestandsabgleich' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'NVF-Analyse')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'NVF-Analyse' FROM Funktionen
GO
