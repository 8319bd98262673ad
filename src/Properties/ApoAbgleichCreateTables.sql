-- APOABGLEICH: Tabellen des Apo-Abgleichs (Auftraege, Images, FlatRezepte mit dem Recherche-View, 5Rx-Daten, gesendete M16-Daten,
-- Pruefvermerke, Krankenkassen)
IF OBJECT_ID('Auftraege', 'U') IS NULL
CREATE TABLE Auftraege (
    AuftragsId              int NOT NULL
  , ApoIK                   int NOT NULL
  , AnzahlRezepteSend       int NOT NULL
  , Sendedatum              datetime NOT NULL
  , WorkstationName         varchar(32) NOT NULL
  , UserName                varchar(32) NOT NULL
  , StatusRZ                smallint NOT NULL
  , StatusLocal             smallint NOT NULL
  , Bemerkung               varchar(500) NOT NULL
  , QueueNr                 int NOT NULL
  , AESKey                  varchar(1024) NOT NULL
  , AnzahlErkannt           int NOT NULL
  , AnzahlApoErfasst        int NOT NULL
  , AnzahlApoKorrigiert     int NOT NULL
  , AnzahlUnkownM16Id       int NOT NULL
  , AnzahlMissingFiveRx     int NOT NULL
  , AnzahlGeprueft          int NOT NULL
  , AnzahlUngeprueft        int NOT NULL
  , AnzahlRot               int NOT NULL
  , AnzahlGelb              int NOT NULL
  , LastChangeDate          datetime NOT NULL
  , AnzahlGruen             int NOT NULL
  , AnzahlNichtAbrechenbar  int NOT NULL
  , AnzahlUngesichtet       int NOT NULL
  , AnzahlVermerke          int NOT NULL
  , Auftragsname            varchar(64) NOT NULL
  , GesamtBrutto            int NOT NULL
  , GesamtZuzahlung         int NOT NULL
  , TypeOfService           int NOT NULL
  , Gesamt500               int NOT NULL
  , Anzahl500               int NOT NULL
)
GO
IF OBJECT_ID('Images', 'U') IS NULL
CREATE TABLE Images (
    ImageId                bigint NOT NULL
  , AuftragsId             int NOT NULL
  , Muster16Id             int NOT NULL
  , ImageByteData          varbinary(max) NOT NULL
  , DataSize               int NOT NULL
  , CreateDate             datetime NOT NULL
  , TypeOfRecognition      tinyint NOT NULL
  , CheckState             tinyint NOT NULL
  , Bemerkung              varchar(500) NULL
  , IsFiveRxDataAvailable  bit NOT NULL
  , PlausiText             varchar(1600) NULL
  , PlausiState            tinyint NOT NULL
  , LastChangeDate         datetime NOT NULL
  , IsUngesichtet          bit NOT NULL
  , FKZ                    int NOT NULL
  , isArchived             bit NOT NULL
  , JPGByteData            varbinary(max) NULL
  , JPGDataSize            int NOT NULL
  , JPGBackByteData        varbinary(max) NULL
  , JPGBackDataSize        int NOT NULL
  , HasBackSignatur        tinyint NOT NULL
  , HasBackDatum           tinyint NOT NULL
  , Vorname                varchar(32) NOT NULL
  , Nachname               varchar(32) NOT NULL
  , Geburtsdatum           datetime NOT NULL
)
GO
IF OBJECT_ID('FlatRezepte', 'U') IS NULL
CREATE TABLE FlatRezepte (
    ImageId                       bigint NOT NULL
  , AuftragsId                    int NOT NULL
  , JJMM                          smallint NOT NULL
  , ApoIK                         int NOT NULL
  , AuftragUndApoName             varchar(40) NULL
  , PlausiKategorie               tinyint NOT NULL
  , GesamtZuzahlung               money NOT NULL
  , GesamtBrutto                  money NOT NULL
  , KassenIK                      int NOT NULL
  , VersichertenNr                varchar(12) NOT NULL
  , Geburtsdatum                  smalldatetime NOT NULL
  , Ausstellungsdatum             smalldatetime NOT NULL
  , Abgabedatum                   smalldatetime NOT NULL
  , AbgabedatumYYYYMMDD           int NOT NULL
  , BetriebsstaettenNr            varchar(9) NULL
  , ArztNr                        varchar(9) NULL
  , IsGebuehrenpflichtig          bit NOT NULL
  , IsGebuehrenfrei               bit NOT NULL
  , IsNoctu                       bit NOT NULL
  , IsKZArbeitsunfall             bit NOT NULL
  , IsBVG                         bit NOT NULL
  , IsHilfsmittel                 bit NOT NULL
  , IsImpfstoff                   bit NOT NULL
  , IsSprStB                      bit NOT NULL
  , IsBegruendungspflicht         bit NOT NULL
  , PZN1                          bigint NOT NULL
  , PZN2                          bigint NOT NULL
  , PZN3                          bigint NOT NULL
  , PZN4                          bigint NOT NULL
  , PZN5                          bigint NOT NULL
  , PZN6                          bigint NOT NULL
  , PZN7                          bigint NOT NULL
  , Packungen1                    smallint NOT NULL
  , Packungen2                    smallint NOT NULL
  , Packungen3                    smallint NOT NULL
  , Packungen4                    smallint NOT NULL
  , Packungen5                    smallint NOT NULL
  , Packungen6                    smallint NOT NULL
  , Packungen7                    smallint NOT NULL
  , TaxeAusgewiesen1              money NOT NULL
  , TaxeAusgewiesen2              money NOT NULL
  , TaxeAusgewiesen3              money NOT NULL
  , TaxeAusgewiesen4              money NOT NULL
  , TaxeAusgewiesen5              money NOT NULL
  , TaxeAusgewiesen6              money NOT NULL
  , TaxeAusgewiesen7              money NOT NULL
  , IsAutIdem1                    bit NOT NULL
  , IsAutIdem2                    bit NOT NULL
  , IsAutIdem3                    bit NOT NULL
  , IsPackungsStatistikRelevant1  bit NOT NULL
  , IsPackungsStatistikRelevant2  bit NOT NULL
  , IsPackungsStatistikRelevant3  bit NOT NULL
  , IsPackungsStatistikRelevant4  bit NOT NULL
  , IsPackungsStatistikRelevant5  bit NOT NULL
  , IsPackungsStatistikRelevant6  bit NOT NULL
  , IsPackungsStatistikRelevant7  bit NOT NULL
  , IsAuswertungsRelevant1        bit NOT NULL
  , IsAuswertungsRelevant2        bit NOT NULL
  , IsAuswertungsRelevant3        bit NOT NULL
  , IsAuswertungsRelevant4        bit NOT NULL
  , IsAuswertungsRelevant5        bit NOT NULL
  , IsAuswertungsRelevant6        bit NOT NULL
  , IsAuswertungsRelevant7        bit NOT NULL
  , Muster16ID                    bigint NOT NULL
  , Sendedatum                    datetime NOT NULL
  , LastChangeDate                datetime NOT NULL
)
GO
-- RezeptsatzRecherche: Quelle der ApoabgleichRecherche, die FlatRezepte mit PIC (die ImageId) und JJMMPic
-- (JJMM und PIC hintereinander, wie JJMMPic.ToString), nach dem die Recherche sortiert
IF OBJECT_ID('RezeptsatzRecherche', 'V') IS NULL
EXEC ('CREATE VIEW RezeptsatzRecherche AS
SELECT F.*
     , F.ImageId AS PIC
     , CONVERT(varchar(4), F.JJMM) + CONVERT(varchar(20), F.ImageId) AS JJMMPic
FROM FlatRezepte F')
GO
IF OBJECT_ID('FiveRxData', 'U') IS NULL
CREATE TABLE FiveRxData (
    AuftragsId   int NOT NULL
  , Muster16Id   int NOT NULL
  , JJJJ         smallint NOT NULL
  , ApoIK        int NOT NULL
  , Brutto       int NOT NULL
  , Zuzahlung    int NOT NULL
  , PZN1         bigint NOT NULL
  , PZN2         bigint NOT NULL
  , PZN3         bigint NOT NULL
  , PZN4         bigint NOT NULL
  , PZN5         bigint NOT NULL
  , PZN6         bigint NOT NULL
  , PZN7         bigint NOT NULL
  , Packungen1   int NOT NULL
  , Packungen2   int NOT NULL
  , Packungen3   int NOT NULL
  , Packungen4   int NOT NULL
  , Packungen5   int NOT NULL
  , Packungen6   int NOT NULL
  , Packungen7   int NOT NULL
  , Taxe1        int NOT NULL
  , Taxe2        int NOT NULL
  , Taxe3        int NOT NULL
  , Taxe4        int NOT NULL
  , Taxe5        int NOT NULL
  , Taxe6        int NOT NULL
  , Taxe7        int NOT NULL
  , Abgabedatum  smalldatetime NOT NULL
)
GO
IF OBJECT_ID('SendM16Data', 'U') IS NULL
CREATE TABLE SendM16Data (
    ImageId            bigint NOT NULL
  , AuftragsId         int NOT NULL
  , ApoIK              int NOT NULL
  , NewMuster16Id      int NOT NULL
  , TypeOfRecognition  tinyint NOT NULL
  , CreateDate         datetime NOT NULL
)
GO
IF OBJECT_ID('WaWiChecked', 'U') IS NULL
CREATE TABLE WaWiChecked (
    ApoIK        int NOT NULL
  , Abgabedatum  int NOT NULL
  , Muster16Id   bigint NOT NULL
  , CreateDate   datetime NOT NULL
)
GO
IF OBJECT_ID('ApoAbgleichChecked', 'U') IS NULL
CREATE TABLE ApoAbgleichChecked (
    ImageId     bigint NOT NULL
  , CreateDate  datetime NOT NULL
)
GO
IF OBJECT_ID('Krankenkassen', 'U') IS NULL
CREATE TABLE Krankenkassen (
    IK    int PRIMARY KEY
  , NAME  varchar(64) NOT NULL
)
GO
