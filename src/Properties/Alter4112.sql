-- MultiInstance einrichten (AlterDB.doDeployMultiInstance, läuft in STAMM): die SQL-Server-Instanzen, die
-- MultiInstance liest und schreibt; Spaltenfolge wie in MultiInstance.insert (INSERT ohne Spaltenliste).
IF OBJECT_ID('MultiInstance', 'U') IS NULL
CREATE TABLE MultiInstance (
    Id              INT          NOT NULL
  , InstanceName    VARCHAR(32)  NOT NULL
  , ServerHostName  VARCHAR(32)  NOT NULL
  , Beschreibung    VARCHAR(256) NOT NULL
  , IsAktiv         BIT          NOT NULL
  , LastChange      DATETIME     NOT NULL
)
GO
