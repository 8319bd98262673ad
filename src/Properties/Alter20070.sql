-- Alter 20.1.1.0: Neue Menüpunkte eRezepte, AdAM und easyfaktura
INSERT INTO Funktionen (FuncNr, Bezeichnung)
SELECT n.FuncNr, n.Bezeichnung
  FROM (VALUES (200050, 'eRezepte'), (200051, 'AdAM'), (200052, 'easyfaktura')) AS n (FuncNr, Bezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Funktionen f WHERE f.FuncNr = n.FuncNr)
GO
