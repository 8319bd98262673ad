-- ARZNEI..Hersteller: Anbieter der Arzneimittel
IF OBJECT_ID('Hersteller', 'U') IS NULL
CREATE TABLE Hersteller (
    AnbieterNr   int           NOT NULL
  , Firmenname   varchar(100)  NOT NULL
  , Strasse      varchar(100)  NOT NULL
  , HausNr       varchar(20)   NOT NULL
  , Land         varchar(10)   NOT NULL
  , Plz          varchar(10)   NOT NULL
  , Ort          varchar(100)  NOT NULL
)
GO
