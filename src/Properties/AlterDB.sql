-- STAMM..AlterHistory: je ausgeführtem Alter-Block eine Zeile (AlterDB.createTable).
-- Genau diese zwei Spalten in dieser Reihenfolge: setAppVersionStatusIntoDB schreibt
-- "INSERT INTO STAMM..AlterHistory VALUES (@appVersion, @status)" ohne Spaltenliste.
CREATE TABLE AlterHistory (
    AppVersion  VARCHAR(12) NOT NULL
  , Status      INT         NOT NULL
)
GO
