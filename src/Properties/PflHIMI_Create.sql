-- PFLHIMI: Antraege auf Pflegehilfsmittel (Kopf und Positionen) und Artikelstamm
IF OBJECT_ID('HIMIAntragKopf', 'U') IS NULL
CREATE TABLE HIMIAntragKopf (
    AntragNr                 int             NOT NULL
  , LfdNr                    int             NOT NULL
  , RzID                     bigint          NULL
  , UebertragenAm            smalldatetime   NULL
  , KundenNr                 int             NULL
  , VersNr                   nvarchar(12)    NULL
  , KassenIK                 int             NULL
  , IsVerbucht               bit             NULL
  , AntragDatum              smalldatetime   NULL
  , VersorgungsMonat         nvarchar(7)     NULL
  , GenehmigtAm              smalldatetime   NULL
  , GenehmigtBis             smalldatetime   NULL
  , AngelegtAm               datetime        NULL
  , AngelegtVon              int             NULL
  , BearbeitetAm             datetime        NULL
  , BearbeitetVon            int             NULL
  , IsPGAntrag54             bit             NULL
  , IsPGAntrag51             bit             NULL
  , PGErteilt54              tinyint         NULL
  , PGErteilt51              tinyint         NULL
  , KassenArt                tinyint         NULL
  , KassenName               nvarchar(60)    NULL
  , KassenAnschrift          nvarchar(80)    NULL
  , KundenDaten              nvarchar(100)   NULL
  , LieferDatum              smalldatetime   NULL
  , ApoIK                    int             NULL
  , ApoName                  varchar(40)     NULL
  , ApoDaten                 varchar(100)    NULL
  , Historie                 nvarchar(max)   NULL
  , Notiz                    nvarchar(max)   NULL
  , GUID                     varchar(36)     NULL
  , Vorname                  varchar(40)     NULL
  , Nachname                 varchar(40)     NULL
  , TypeOfAnlage             int             NULL
  , Genehmigungskennzeichen  varchar(32)     NULL
  , ApoAnschrift             varchar(100)    NULL
  , AbrechnungsStatus        int             NULL
  , AbgerechnetInYYMM        int             NULL
  , Grund                    varchar(512)    NULL
  , TA1                      int             NULL
)
IF OBJECT_ID('HIMIAntragPos', 'U') IS NULL
CREATE TABLE HIMIAntragPos (
    AntragNr        int            NOT NULL
  , LfdNr           int            NULL
  , ArtikelNr       nvarchar(18)   NULL
  , ArtikelNrExt    nvarchar(18)   NULL
  , AnzahlAntrag    int            NULL
  , AntragDatum     smalldatetime  NULL
  , EinheitAntrag   int            NULL
  , AnzahlErteilt   int            NULL
  , EinheitErteilt  int            NULL
  , Anzahl          int            NULL
  , Einheit         int            NULL
  , PreisNetto      money          NULL
  , PreisBrutto     money          NULL
  , MengenEinheit   nvarchar(50)   NULL
  , IsPG51          bit            NULL
)
IF OBJECT_ID('HIMIArtikel', 'U') IS NULL
CREATE TABLE HIMIArtikel (
    ArtikelNr         nvarchar(18)   NOT NULL
  , KurzBez           nvarchar(50)   NULL
  , LangText          nvarchar(50)   NULL
  , VorAktDatum       smalldatetime  NULL
  , VorPreisNetto     money          NULL
  , VorPreisBrutto    money          NULL
  , VorPreiseinheit   int            NULL
  , VorMengeneinheit  nvarchar(10)   NULL
  , ApoAktDatum       smalldatetime  NULL
  , ApoPreisNetto     money          NULL
  , ApoPreisBrutto    money          NULL
  , ApoPreiseinheit   int            NULL
  , ApoMengeneinheit  nvarchar(10)   NULL
  , IsPG51            bit            NULL
  , GrNr              int            NULL
  , GruppenName       nvarchar(50)   NULL
)
GO
