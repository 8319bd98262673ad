-- Positionsdaten um ZusatzdatenPosition und Faktor erweitern (AlterDB.doDatenbankAnpassungenFaktorInPositionsdaten,
-- läuft in APO2008 bis APO2016). Die Spalten folgen in der Reihenfolge von Positionsdatensatz.getSQLInsertStatement.
-- Bisher gespeicherte Positionen hatten Packungen = Faktor (Positionsdatensatz), daher wird Faktor daraus gefüllt.
IF OBJECT_ID('Positionsdaten', 'U') IS NOT NULL AND COL_LENGTH('Positionsdaten', 'ZusatzdatenPosition') IS NULL
    ALTER TABLE Positionsdaten ADD ZusatzdatenPosition INT NOT NULL DEFAULT 0
GO
IF OBJECT_ID('Positionsdaten', 'U') IS NOT NULL AND COL_LENGTH('Positionsdaten', 'Faktor') IS NULL
    ALTER TABLE Positionsdaten ADD Faktor INT NULL
GO
IF COLUMNPROPERTY(OBJECT_ID('Positionsdaten'), 'Faktor', 'AllowsNull') = 1
BEGIN
    UPDATE Positionsdaten SET Faktor = Packungen WHERE Faktor IS NULL
    ALTER TABLE Positionsdaten ALTER COLUMN Faktor INT NOT NULL
END
GO
