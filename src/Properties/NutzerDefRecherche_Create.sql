-- STAMM: nutzerdefinierte PZN-Recherchen, ihre PZNs und die Liste der angelegten PZNs
IF OBJECT_ID('NutzerDefRecherche', 'U') IS NULL
CREATE TABLE NutzerDefRecherche (
    Id              int IDENTITY(1,1)  NOT NULL
  , RechercheName   varchar(255)       NOT NULL
)
IF OBJECT_ID('NutzerDefRecherchePzn', 'U') IS NULL
CREATE TABLE NutzerDefRecherchePzn (
    PZNId        int           NOT NULL
  , PZNListId    int           NOT NULL
  , PZN          bigint        NOT NULL
  , Description  varchar(255)  NULL
)
IF OBJECT_ID('NutzerDefRecherchePznList', 'U') IS NULL
CREATE TABLE NutzerDefRecherchePznList (
    Id           int IDENTITY(1,1)  NOT NULL
  , PZN          bigint             NOT NULL
  , Description  varchar(255)       NULL
  , ReadOnly     bit                NOT NULL
)
GO
