-- Alter 20.1.1.0: Neue Menüpunkte eRezepte, AdAM und easyfaktura
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'eRezepte')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'eRezepte' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'AdAM')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'AdAM' FROM Funktionen
GO
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'easyfaktura')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'easyfaktura' FROM Funktionen
GO
