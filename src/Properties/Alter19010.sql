-- Alter 19.0.1.0: Neuer Menüpunkt KVdigital
INSERT INTO Funktionen (FuncNr, Bezeichnung)
SELECT n.FuncNr, n.Bezeichnung
  FROM (VALUES (300050, 'KVdigital')) AS n (FuncNr, Bezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Funktionen f WHERE f.FuncNr = n.FuncNr)
GO
