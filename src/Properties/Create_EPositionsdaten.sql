-- EREZEPTjjjj..EPositionsdaten: Positionen der E-Rezepte (Schluessel ERezeptId, Stelle)
IF OBJECT_ID('EPositionsdaten', 'U') IS NULL
CREATE TABLE EPositionsdaten (
    ERezeptId                  varchar(22)     NOT NULL
  , JJMM                       int             NOT NULL
  , ApoIK                      int             NOT NULL
  , PIC                        int             NOT NULL
  , Stelle                     tinyint         NOT NULL
  , Pzn                        bigint          NULL
  , Faktordezimal              decimal(12,6)   NULL
  , Packungen                  int             NULL
  , EinzelTaxe                 int             NULL
  , BerechneteTaxe             int             NULL
  , Zuzahlung                  int             NULL
  , Abgabedatum                datetime        NULL
  , KostentraegerIK            int             NULL
  , AbrechnungsKennzeichen     int             NULL
  , ApoRabatt                  bigint          NULL
  , Artikelkennzeichen         int             NULL
  , Aufzahlung                 bigint          NULL
  , ChargenNr                  smallint        NULL
  , ChargenPos                 smallint        NULL
  , Eigenbeteiligung           bigint          NULL
  , PackungsstatistikRelevant  bit             NULL
  , Produktabgabe              bit             NULL
  , Sonderkennzeichen          bit             NULL
  , SprStBedarf                bit             NULL
  , ZusatzdatenVorhanden       bit             NULL
  , Mehrkosten                 bigint          NULL
  , KostenVersicherter         bigint          NULL
)
GO
