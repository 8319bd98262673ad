-- EREZEPTjjjj..ERezeptCore: Kerndaten der E-Rezepte
IF OBJECT_ID('ERezeptCore', 'U') IS NULL
CREATE TABLE ERezeptCore (
    ERezeptId           varchar(22)  NOT NULL
  , JJMM                int          NOT NULL
  , ApoIK               int          NOT NULL
  , PIC                 int          NOT NULL
  , ZustandId           smallint     NULL
  , StatusId            smallint     NULL
  , QuittungsDatum      datetime     NULL
  , SignierungsDatum    datetime     NULL
  , EinreichungsDatum   datetime     NULL
  , AusstellungsDatum   datetime     NULL
  , Geburtsdatum        datetime     NULL
  , VersichertenNr      varchar(12)  NULL
  , ArztNr              varchar(9)   NULL
  , BetriebsstaettenNr  varchar(9)   NULL
  , CreateDate          datetime     NULL
  , Eigenbeteiligung    bigint       NULL
  , KostenVersicherter  bigint       NULL
  , Mehrkosten          bigint       NULL
  , Zuzahlung           bigint       NULL
)
GO
