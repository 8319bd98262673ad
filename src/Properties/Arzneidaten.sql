-- ARZNEI..Arzneidaten: Arzneimittelstammdaten je PZN und Gueltigkeitszeitraum (Gueltig..UnGueltig, JJJJMMTT); JJMM ist der Ladestand JJJJMMTT
CREATE TABLE Arzneidaten (
    PZN                          bigint       NOT NULL
  , Gueltig                      int          NOT NULL
  , UnGueltig                    int          NOT NULL
  , Kurzname                     varchar(255) NOT NULL
  , Menge                        varchar(50)  NOT NULL
  , Einheit                      varchar(50)  NOT NULL
  , Form                         varchar(50)  NOT NULL
  , AnbieterNr                   int          NOT NULL
  , ATCCode                      varchar(20)  NOT NULL
  , Apothekenpflicht             tinyint      NOT NULL
  , Arzneimittel                 tinyint      NOT NULL
  , Rezeptpflicht                tinyint      NOT NULL
  , AMPVSGB                      tinyint      NOT NULL
  , AMPVAMG                      tinyint      NOT NULL
  , BTM                          tinyint      NOT NULL
  , IsHilfsmittel                bit          NOT NULL
  , Packungsgroesse              tinyint      NOT NULL
  , ApoVK                        int          NOT NULL
  , ApoEK                        int          NOT NULL
  , KeyFestbetragsGruppe         int          NOT NULL
  , BedingteErstattung           tinyint      NOT NULL
  , GrosshandelEK                int          NOT NULL
  , HMzumVerbrauch               tinyint      NOT NULL
  , Import                       tinyint      NOT NULL
  , Lifestyle                    tinyint      NOT NULL
  , Medizinprodukt               tinyint      NOT NULL
  , MwSt                         tinyint      NOT NULL
  , Negativliste                 tinyint      NOT NULL
  , Apothekenrabatt              tinyint      NOT NULL
  , HerstellerRabattOriginale    int          NOT NULL
  , HerstellerRabattGenerika     int          NOT NULL
  , HerstellerRabattPreisMora    int          NOT NULL
  , Auswahltabelle               int          NOT NULL
  , TFG                          tinyint      NOT NULL
  , VertriebsStatus              tinyint      NOT NULL
  , VertriebsWegApo              tinyint      NOT NULL
  , VertriebsWegGrosshandel      tinyint      NOT NULL
  , VertriebsWegKrankenhausApo   tinyint      NOT NULL
  , VertriebsWegSonstige         tinyint      NOT NULL
  , VerkehrsStatus               tinyint      NOT NULL
  , Nachfolge_PZN                bigint       NOT NULL
  , PZN_des_Originals            bigint       NOT NULL
  , ZuzahlBefreiTeststreifen     tinyint      NOT NULL
  , ZuzahlBefreiFestbetrag       tinyint      NOT NULL
  , IsRezeptur                   bit          NOT NULL
  , IsPackungsStatistikRelevant  bit          NOT NULL
  , JJMM                         int          NOT NULL
)
GO
