-- STAMM..LoadData: Stand (JJJJMMTT) der eingelesenen Stammdaten-Dateien je Tabelle
IF OBJECT_ID('LoadData', 'U') IS NULL
CREATE TABLE LoadData (
    TabName   varchar(40)  NOT NULL
  , DataFrom  int          NULL
  , LoadedOn  datetime     NULL
)
GO
