-- Alter 19.1.1.2: Neue Menüpunkte CSV-Bestandsabgleich und NVF-Analyse
INSERT INTO Funktionen (FuncNr, Bezeichnung)
SELECT n.FuncNr, n.Bezeichnung
  FROM (VALUES (550010, 'CSV-Bestandsabgleich'), (550011, 'NVF-Analyse')) AS n (FuncNr, Bezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Funktionen f WHERE f.FuncNr = n.FuncNr)
GO
