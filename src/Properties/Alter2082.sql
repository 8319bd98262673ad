-- Menüpunkt Parenteralia Verwurfsdaten online abrufen (AlterDB.doInsertMenuepunktParenteraliaVerwurfsdatenOnlineAbrufen, läuft in STAMM).
-- Menüpunkte in stamm..Funktionen; die Funktionsnummer ist die nächste freie, ein schon vorhandener Menüpunkt bleibt.
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Parenteralia Verwurfsdaten online abrufen')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Parenteralia Verwurfsdaten online abrufen' FROM Funktionen
GO
