-- ARZNEI..Arzneidaten in die Form bringen, die Arzneimitteldatensatz liest und schreibt (AlterDB.doErweiterArzneimitteldaten).
-- Die Tabelle wurde im selben Schritt geleert (doTruncateArzneidaten). getSQLInsertStatement schreibt ohne
-- Spaltenliste genau 47 Werte mit JJMM als letzter Spalte; hat die Tabelle diese Form nicht, wird sie neu angelegt,
-- so wie das Skript Arzneidaten sie anlegt.
IF OBJECT_ID('Arzneidaten', 'U') IS NOT NULL
   AND ((SELECT COUNT(*) FROM sys.columns WHERE object_id = OBJECT_ID('Arzneidaten')) <> 47
        OR ISNULL(COLUMNPROPERTY(OBJECT_ID('Arzneidaten'), 'JJMM', 'ColumnId'), 0) <> 47)
    DROP TABLE Arzneidaten
GO
IF OBJECT_ID('Arzneidaten', 'U') IS NULL
CREATE TABLE Arzneidaten (
    PZN                         BIGINT       NOT NULL
  , Gueltig                     INT          NOT NULL
  , UnGueltig                   INT          NOT NULL
  , Kurzname                    VARCHAR(255) NOT NULL
  , Menge                       VARCHAR(50)  NOT NULL
  , Einheit                     VARCHAR(50)  NOT NULL
  , Form                        VARCHAR(50)  NOT NULL
  , AnbieterNr                  INT          NOT NULL
  , ATCCode                     VARCHAR(20)  NOT NULL
  , Apothekenpflicht            TINYINT      NOT NULL
  , Arzneimittel                TINYINT      NOT NULL
  , Rezeptpflicht               TINYINT      NOT NULL
  , AMPVSGB                     TINYINT      NOT NULL
  , AMPVAMG                     TINYINT      NOT NULL
  , BTM                         TINYINT      NOT NULL
  , IsHilfsmittel               BIT          NOT NULL
  , Packungsgroesse             TINYINT      NOT NULL
  , ApoVK                       INT          NOT NULL
  , ApoEK                       INT          NOT NULL
  , KeyFestbetragsGruppe        INT          NOT NULL
  , BedingteErstattung          TINYINT      NOT NULL
  , GrosshandelEK               INT          NOT NULL
  , HMzumVerbrauch              TINYINT      NOT NULL
  , Import                      TINYINT      NOT NULL
  , Lifestyle                   TINYINT      NOT NULL
  , Medizinprodukt              TINYINT      NOT NULL
  , MwSt                        TINYINT      NOT NULL
  , Negativliste                TINYINT      NOT NULL
  , Apothekenrabatt             TINYINT      NOT NULL
  , HerstellerRabattOriginale   INT          NOT NULL
  , HerstellerRabattGenerika    INT          NOT NULL
  , HerstellerRabattPreisMora   INT          NOT NULL
  , Auswahltabelle              INT          NOT NULL
  , TFG                         TINYINT      NOT NULL
  , VertriebsStatus             TINYINT      NOT NULL
  , VertriebsWegApo             TINYINT      NOT NULL
  , VertriebsWegGrosshandel     TINYINT      NOT NULL
  , VertriebsWegKrankenhausApo  TINYINT      NOT NULL
  , VertriebsWegSonstige        TINYINT      NOT NULL
  , VerkehrsStatus              TINYINT      NOT NULL
  , Nachfolge_PZN               BIGINT       NOT NULL
  , PZN_des_Originals           BIGINT       NOT NULL
  , ZuzahlBefreiTeststreifen    TINYINT      NOT NULL
  , ZuzahlBefreiFestbetrag      TINYINT      NOT NULL
  , IsRezeptur                  BIT          NOT NULL
  , IsPackungsStatistikRelevant BIT          NOT NULL
  , JJMM                        INT          NOT NULL
)
GO
