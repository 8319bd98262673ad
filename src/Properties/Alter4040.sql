-- Retax einrichten (AlterDB.doDeployRetax, läuft in STAMM): die Tabellen, die die Klassen unter Online/Retax lesen
-- und schreiben, werden angelegt, wo sie fehlen; Spaltenfolge wie in deren INSERT ohne Spaltenliste.
-- Dazu die Konfigspalte IsRetaxInstalliert in APO_ERWEITERT_BENUTZER, wo diese Tabelle besteht.
IF OBJECT_ID('APO_ERWEITERT_BENUTZER', 'U') IS NOT NULL AND COL_LENGTH('APO_ERWEITERT_BENUTZER', 'IsRetaxInstalliert') IS NULL
    ALTER TABLE APO_ERWEITERT_BENUTZER ADD IsRetaxInstalliert BIT NOT NULL DEFAULT 0
GO
-- RetaxV5
IF OBJECT_ID('Retax', 'U') IS NULL
CREATE TABLE Retax (
    VorgangsId                  INT           NOT NULL
  , JJJJMM                      INT           NOT NULL
  , TA1                         INT           NOT NULL
  , PIC                         INT           NOT NULL
  , BelegNummer                 BIGINT        NOT NULL
  , ApoIK                       INT           NOT NULL
  , KostentraegerIK             INT           NOT NULL
  , KostentraegerName           VARCHAR(100)  NOT NULL
  , Kategorie                   VARCHAR(100)  NOT NULL
  , MemoText                    VARCHAR(1024) NOT NULL
  , EinspruchText               VARCHAR(MAX)  NOT NULL
  , RueckforderungsbetragKasse  INT           NOT NULL
  , AkzeptierterBetragApo       INT           NOT NULL
  , AngelegtAm                  BIGINT        NOT NULL
  , IsChecked                   BIT           NOT NULL
  , CheckedAm                   BIGINT        NOT NULL
  , IsTransmited                BIT           NOT NULL
  , IsDeleted                   BIT           NOT NULL
  , IsEinspruch                 BIT           NOT NULL
  , RetaxVom                    BIGINT        NOT NULL
  , EinspruchVom                BIGINT        NOT NULL
  , PruefZentrumName            VARCHAR(60)   NOT NULL
  , Strasse                     VARCHAR(60)   NOT NULL
  , PLZ                         VARCHAR(10)   NOT NULL
  , Ort                         VARCHAR(60)   NOT NULL
  , StapelId                    BIGINT        NOT NULL
  , LastChange                  DATETIME      NOT NULL
  , UserNameErledigt            VARCHAR(32)   NOT NULL
  , OptionalTextPruefzentrum    VARCHAR(64)   NOT NULL
  , OptionalBetreff             VARCHAR(256)  NOT NULL
  , GutschriftStatus            VARCHAR(32)   NOT NULL
  , EinspruchStatus             VARCHAR(32)   NOT NULL
  , BuchungsBetrag              INT           NOT NULL
  , BuchungAmJJMM               SMALLINT      NOT NULL
  , RetaxGrund                  VARCHAR(64)   NOT NULL
  , RetaxStatus                 VARCHAR(64)   NOT NULL
  , Sachbearbeiter              VARCHAR(64)   NOT NULL
  , TypeOfRetax                 INT           NOT NULL
)
GO
-- RetaxKategorie
IF OBJECT_ID('RetaxKategorien', 'U') IS NULL
CREATE TABLE RetaxKategorien (
    KategorieId  INT          NOT NULL
  , Kategorie    VARCHAR(100) NOT NULL
)
GO
-- RetaxGrund: die Nummer vergibt die Datenbank
IF OBJECT_ID('RetaxGruende', 'U') IS NULL
CREATE TABLE RetaxGruende (
    GrundId    INT IDENTITY(1,1) NOT NULL
  , GrundText  VARCHAR(64)       NOT NULL
)
GO
-- RetaxStatus: die Nummer vergibt die Datenbank
IF OBJECT_ID('RetaxStatus', 'U') IS NULL
CREATE TABLE RetaxStatus (
    StatusId    INT IDENTITY(1,1) NOT NULL
  , StatusText  VARCHAR(64)       NOT NULL
)
GO
-- PruefZentrum: PruefZentrumName beginnt mit der neunstelligen Id
IF OBJECT_ID('PruefZentrum', 'U') IS NULL
CREATE TABLE PruefZentrum (
    PruefZentrumsId   INT         NOT NULL
  , PruefZentrumName  VARCHAR(60) NOT NULL
  , Strasse           VARCHAR(60) NOT NULL
  , PLZ               VARCHAR(10) NOT NULL
  , Ort               VARCHAR(60) NOT NULL
  , LastChange        DATETIME    NOT NULL
  , OptionalText      VARCHAR(64) NOT NULL
)
GO
-- EinspruchsText
IF OBJECT_ID('EinspruchsTexte', 'U') IS NULL
CREATE TABLE EinspruchsTexte (
    TextId          INT           NOT NULL
  , Beschreibung    VARCHAR(100)  NOT NULL
  , EinspruchsText  VARCHAR(MAX)  NOT NULL
  , LastChange      DATETIME      NOT NULL
)
GO
-- EinspruchBetreffVorlage: die Nummer vergibt die Datenbank
IF OBJECT_ID('EinspruchBetreffVorlage', 'U') IS NULL
CREATE TABLE EinspruchBetreffVorlage (
    BetreffId    INT IDENTITY(1,1) NOT NULL
  , Bezeichnung  VARCHAR(256)      NOT NULL
  , Betreff1     VARCHAR(256)      NOT NULL
  , Betreff2     VARCHAR(256)      NOT NULL
)
GO
-- RetaxScanDoc
IF OBJECT_ID('RetaxScanDocs', 'U') IS NULL
CREATE TABLE RetaxScanDocs (
    Id           INT            NOT NULL
  , BelegNummer  BIGINT         NOT NULL
  , DocName      VARCHAR(256)   NOT NULL
  , DocData      VARBINARY(MAX) NOT NULL
  , DocSize      INT            NOT NULL
  , TypeOfRetax  INT            NOT NULL
)
GO
-- ApothekenAlternativAdressen
IF OBJECT_ID('ApothekenAlternativAdressen', 'U') IS NULL
CREATE TABLE ApothekenAlternativAdressen (
    ApoIK            INT          NOT NULL
  , ApoName          VARCHAR(60)  NOT NULL
  , Inhaber          VARCHAR(60)  NOT NULL
  , Strasse          VARCHAR(60)  NOT NULL
  , PLZ              VARCHAR(10)  NOT NULL
  , Ort              VARCHAR(60)  NOT NULL
  , SonstigeAngaben  VARCHAR(100) NOT NULL
  , LastChange       DATETIME     NOT NULL
)
GO
