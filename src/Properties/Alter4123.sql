-- Antrag und AntragPositionen für Pflege-Hilfsmittel einrichten (AlterDB.doDeployAntragUndAntragPositionenFuerPflegeHimi,
-- läuft in STAMM); Spaltenfolge wie in Antrag.insert und AntragPositionen.insert (INSERT ohne Spaltenliste).
IF OBJECT_ID('Antrag', 'U') IS NULL
CREATE TABLE Antrag (
    Id                            BIGINT       NOT NULL
  , TypeOfAnlage                  TINYINT      NOT NULL
  , ApoIK                         INT          NOT NULL
  , AntragNr                      INT          NOT NULL
  , LfdNr                         INT          NOT NULL
  , VersNr                        VARCHAR(12)  NOT NULL
  , KassenIK                      INT          NOT NULL
  , IsVerbucht                    BIT          NOT NULL
  , AntragDatumAsString           VARCHAR(10)  NOT NULL
  , VersorgungsMonatJJJJMM        INT          NOT NULL
  , GenehmigtAmAsString           VARCHAR(10)  NOT NULL
  , AngelegtAmAsString            VARCHAR(10)  NOT NULL
  , IsPGAntrag54                  BIT          NOT NULL
  , IsPGAntrag51                  BIT          NOT NULL
  , PGErteilt54                   INT          NOT NULL
  , PGErteilt51                   INT          NOT NULL
  , KassenArt                     INT          NOT NULL
  , KassenName                    VARCHAR(60)  NOT NULL
  , KassenAnschrift               VARCHAR(80)  NOT NULL
  , KundenDaten                   VARCHAR(100) NOT NULL
  , LieferDatumAsString           VARCHAR(10)  NOT NULL
  , ApoName                       VARCHAR(40)  NOT NULL
  , ApoDaten                      VARCHAR(100) NOT NULL
  , LastChangeDate                DATETIME     NOT NULL
  , IsBefreitPG51                 BIT          NOT NULL
  , IsBeihilfeberechtigt          BIT          NOT NULL
  , ZahlbetragBeihilfePG51InCent  INT          NOT NULL
  , ZahlbetragBeihilfePG54InCent  INT          NOT NULL
  , EigenanteilPG51BetragInCent   INT          NOT NULL
  , Geburtsdatum                  DATETIME     NOT NULL
)
GO
IF OBJECT_ID('AntragPositionen', 'U') IS NULL
CREATE TABLE AntragPositionen (
    Id                   BIGINT      NOT NULL
  , TypeOfAnlage         TINYINT     NOT NULL
  , ApoIK                INT         NOT NULL
  , AntragNr             INT         NOT NULL
  , LfdNr                INT         NOT NULL
  , AntragDatumAsString  VARCHAR(10) NOT NULL
  , ArtikelNr            VARCHAR(18) NOT NULL
  , ArtikelNrExt         VARCHAR(18) NOT NULL
  , AnzahlAntrag         INT         NOT NULL
  , EinheitAntrag        INT         NOT NULL
  , AnzahlErteilt        INT         NOT NULL
  , EinheitErteilt       INT         NOT NULL
  , Anzahl               INT         NOT NULL
  , Einheit              INT         NOT NULL
  , PreisNetto           INT         NOT NULL
  , PreisBrutto          INT         NOT NULL
  , MengenEinheit        VARCHAR(50) NOT NULL
  , IsPG51               BIT         NOT NULL
  , LastChangeDate       DATETIME    NOT NULL
)
GO
