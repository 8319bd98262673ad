-- ARZNEI..Hilfsmitteldaten: Hilfsmittelverzeichnis (HiMiNr zehnstellig)
IF OBJECT_ID('Hilfsmitteldaten', 'U') IS NULL
CREATE TABLE Hilfsmitteldaten (
    HiMiNr       varchar(10)   NOT NULL
  , LfdNr        int           NOT NULL
  , Art          varchar(100)  NOT NULL
  , Hersteller   varchar(100)  NOT NULL
  , Artikelname  varchar(255)  NOT NULL
)
GO
