-- Gibt jedem Benutzer das Recht auf die Funktion ###FuncNr### (AlterDB.GiveAccessToFuncNrForAllBenutzerNrn).
-- Die Rechte eines Benutzers stehen in RechteBenutzerGrp unter seiner eigenen Gruppe
-- (BenutzerGrpNr = BenutzerNr); ###FuncNr### wird vom Aufrufer durch die Funktionsnummer ersetzt.
UPDATE RechteBenutzerGrp
   SET IsExec = 1, IsRead = 1, IsWrite = 1, IsPrint = 1, IsExport = 1
 WHERE FuncNr = ###FuncNr###
   AND BenutzerGrpNr IN (SELECT BenutzerNr FROM Benutzer)
GO
INSERT INTO RechteBenutzerGrp (FuncNr, BenutzerGrpNr, IsExec, IsRead, IsWrite, IsPrint, IsExport)
SELECT ###FuncNr###, B.BenutzerNr, 1, 1, 1, 1, 1
  FROM Benutzer B
 WHERE NOT EXISTS (SELECT * FROM RechteBenutzerGrp R WHERE R.FuncNr = ###FuncNr### AND R.BenutzerGrpNr = B.BenutzerNr)
GO
