-- ARZNEI..Importe: Importarzneimittel mit dem zugehoerigen Original
IF OBJECT_ID('Importe', 'U') IS NULL
CREATE TABLE Importe (
    PZN              bigint  NOT NULL
  , PZNDesOriginals  bigint  NOT NULL
  , ImportKZ         char(1) NOT NULL
)
GO
