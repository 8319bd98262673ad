-- DATENUEBERNAHME..RezepteZuzahlungenAvPDaten: uebernommene AvP-Rezeptzuzahlungen (eine Zeile je Rezeptposition)
CREATE TABLE RezepteZuzahlungenAvPDaten (
    ApoIK              int           NOT NULL
  , NR                 int           NOT NULL
  , REZEPTNR           varchar(50)   NOT NULL
  , BETRIEBST_NR       int           NOT NULL
  , KASSENNAME         varchar(100)  NOT NULL
  , PZN                bigint        NOT NULL
  , NAME               varchar(255)  NOT NULL
  , VERSICHERTEN_NR    varchar(20)   NOT NULL
  , KassenIK           int           NOT NULL
  , VERORDNUNGDATUM    datetime      NOT NULL
  , ABGABEDATUM        datetime      NOT NULL
  , REZEPTE_ZUZAHLUNG  varchar(20)   NOT NULL
)
GO
-- Recherchequelle fuer RechercheAvPDaten
CREATE VIEW RezeptsatzRechercheAvPDaten AS
SELECT
    A.*
  , CONVERT(int, CONVERT(char(8), A.ABGABEDATUM, 112)) AS AbgabedatumYYYYMMDD
FROM RezepteZuzahlungenAvPDaten A
GO
