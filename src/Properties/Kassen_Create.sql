-- STAMM..Kassen: Krankenkassen
IF OBJECT_ID('Kassen', 'U') IS NULL
CREATE TABLE Kassen (
    KassenIK         int            NOT NULL
  , KostentraegerIK  int            NOT NULL
  , KassenArt        tinyint        NOT NULL
  , KurzBez          nvarchar(3)    NULL
  , KassenName       nvarchar(60)   NULL
  , Strasse          nvarchar(34)   NULL
  , Plz              nvarchar(10)   NULL
  , Ort              nvarchar(30)   NULL
  , Telefon          nvarchar(20)   NULL
  , Fax              nvarchar(20)   NULL
  , FusionsIK        int            NOT NULL
  , JJMM             int            NOT NULL
  , IsValid          bit            NOT NULL
  , CONSTRAINT PK_Kassen PRIMARY KEY CLUSTERED (KassenIK)
)
GO
