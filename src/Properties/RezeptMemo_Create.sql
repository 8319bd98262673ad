-- STAMM: Rezeptnotizen mit Kategorien und Status
IF OBJECT_ID('RezeptMemo', 'U') IS NULL
CREATE TABLE RezeptMemo (
    Id            int IDENTITY(1,1)  NOT NULL
  , JJMM          smallint           NOT NULL
  , Pic           int                NOT NULL
  , ApoIK         int                NOT NULL
  , ByteData      varbinary(max)     NOT NULL
  , DataSize      int                NOT NULL
  , RtfData       varbinary(max)     NOT NULL
  , RtfDataSize   int                NOT NULL
  , Headline      varchar(200)       NOT NULL
  , DateFrom      datetime           NOT NULL
  , KategorieNr   int                NOT NULL
  , StatusNr      int                NOT NULL
  , InfoData      varbinary(max)     NULL
  , InfoDataSize  int                NULL
)
IF OBJECT_ID('RezeptMemoKategorien', 'U') IS NULL
BEGIN
  CREATE TABLE RezeptMemoKategorien (
      KategorieNr    int IDENTITY(1,1)  NOT NULL
    , KategorieName  varchar(80)        NOT NULL
  )
  INSERT INTO RezeptMemoKategorien VALUES ('Allgemeines')
END
IF OBJECT_ID('RezeptMemoStati', 'U') IS NULL
BEGIN
  CREATE TABLE RezeptMemoStati (
      StatusNr    int          NOT NULL
    , StatusName  varchar(80)  NOT NULL
  )
  INSERT INTO RezeptMemoStati VALUES (1, 'offen')
  INSERT INTO RezeptMemoStati VALUES (2, 'erledigt')
END
GO
