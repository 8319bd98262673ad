-- Alter 7.0.3.0: Menüpunkt 'Hilfreiche Web-Links' in stamm..Funktionen
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Hilfreiche Web-Links')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Hilfreiche Web-Links' FROM Funktionen
GO
