-- ARZNEI..ATC: Klartexte der ATC-Codes (je Ebene ATC1..ATC5 mit Bezeichnung BEZ1..BEZ5)
IF OBJECT_ID('ATC', 'U') IS NULL
CREATE TABLE ATC (
    ATCCode      varchar(7)    NOT NULL
  , Bezeichnung  varchar(255)  NOT NULL
  , ATC1         varchar(7)    NOT NULL
  , ATC2         varchar(7)    NOT NULL
  , ATC3         varchar(7)    NOT NULL
  , ATC4         varchar(7)    NOT NULL
  , ATC5         varchar(7)    NOT NULL
  , BEZ1         varchar(255)  NOT NULL
  , BEZ2         varchar(255)  NOT NULL
  , BEZ3         varchar(255)  NOT NULL
  , BEZ4         varchar(255)  NOT NULL
  , BEZ5         varchar(255)  NOT NULL
)
GO
