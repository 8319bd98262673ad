-- Alter 7.0.3.0: Menüpunkt 'Hilfreiche Web-Links' in stamm..Funktionen
INSERT INTO Funktionen (FuncNr, Bezeichnung)
SELECT n.FuncNr, n.Bezeichnung
  FROM (VALUES (800010, 'Hilfreiche Web-Links')) AS n (FuncNr, Bezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Funktionen f WHERE f.FuncNr = n.FuncNr)
GO
