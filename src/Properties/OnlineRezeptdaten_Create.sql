-- Rezeptdaten einer Online-Portal-CSV-Datei in TMPDB bzw. EREZEPT..Rezeptdaten (Tabellenname und Datenbank werden vom Aufrufer ersetzt).
-- Geburtsdatum und Ausstellungsdatum als Text TT.MM.JJJJ, Abgabedatum als JJJJMMTT, Betraege in Cent.
USE TMPDB
GO
CREATE TABLE ###TMP### (
    JJMM                    smallint     NOT NULL
  , PIC                     bigint       NOT NULL
  , ApoIK                   int          NOT NULL
  , MandantBereich1Stellig  tinyint      NOT NULL
  , TA1LfdNr                int          NOT NULL
  , TA1RZ                   int          NOT NULL
  , AbrechnungsKZ           tinyint      NOT NULL
  , FKZ                     tinyint      NOT NULL
  , KostentraegerIK         int          NOT NULL
  , InterneKostentraegerNr  int          NOT NULL
  , Abrechnungsart          tinyint      NOT NULL
  , LfdRechnungsNr          tinyint      NOT NULL
  , KassenNrVersAusweis     int          NOT NULL
  , VersichertenNr          varchar(20)  NOT NULL
  , VersichertenNachname    varchar(60)  NOT NULL
  , VersichertenVorname     varchar(60)  NOT NULL
  , Geburtsdatum            varchar(10)  NOT NULL
  , Versichertenstatus1     tinyint      NOT NULL
  , Versichertenstatus24    int          NOT NULL
  , Versichertenstatus5     varchar(10)  NOT NULL
  , BetriebsstaettenNr      varchar(20)  NOT NULL
  , ArztNr                  varchar(20)  NOT NULL
  , IsVaendBedruckung       bit          NOT NULL
  , IsZahnarztKZ            bit          NOT NULL
  , GueltigBis              int          NOT NULL
  , Ausstellungsdatum       varchar(10)  NOT NULL
  , Abgabedatum             int          NOT NULL
  , IsBVG                   bit          NOT NULL
  , IsHilfsmittel           bit          NOT NULL
  , IsImpfstoff             bit          NOT NULL
  , IsSprStB                bit          NOT NULL
  , Begruendungspflicht     tinyint      NOT NULL
  , InterneApoNr            int          NOT NULL
  , HauptApoIK              int          NOT NULL
  , HauptApoInterneNr       int          NOT NULL
  , GesamtZuzahlung         int          NOT NULL
  , GesamtBrutto            int          NOT NULL
  , IsGebuehrenfrei         bit          NOT NULL
  , IsGebuehrenpflichtig    bit          NOT NULL
  , IsNoctu                 bit          NOT NULL
  , IsKZSonstige            bit          NOT NULL
  , IsKZUnfall              bit          NOT NULL
  , IsKZArbeitsunfall       bit          NOT NULL
  , IdStapel                bigint       NOT NULL
  , Muster16ID              bigint       NOT NULL
  , ERezeptIdX              varchar(22)  NOT NULL DEFAULT ''
)
GO
