-- Alter 19.0.1.0: Neuer Menüpunkt KVdigital
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'KVdigital')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'KVdigital' FROM Funktionen
GO
