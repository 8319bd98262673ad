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
-- Recherchequelle fuer RechercheAvPDaten; dazu die Spalten, die MedListe_erstellen aus jeder Recherche liest:
-- je Zeile eine Position (PZN1, eine Packung; die AvP-Daten haben keine Taxe), JJMM aus dem Abgabedatum, die
-- Rezeptnummer als PIC (wie ZuzahlungsquittungAvpDaten)
CREATE VIEW RezeptsatzRechercheAvPDaten AS
SELECT
    A.*
  , CONVERT(int, CONVERT(char(8), A.ABGABEDATUM, 112)) AS AbgabedatumYYYYMMDD
  , CONVERT(smallint, (YEAR(A.ABGABEDATUM) % 100) * 100 + MONTH(A.ABGABEDATUM)) AS JJMM
  , A.REZEPTNR AS PIC
  , A.VERSICHERTEN_NR AS VersichertenNr
  , A.PZN AS PZN1
  , CONVERT(bigint, 0) AS PZN2
  , CONVERT(bigint, 0) AS PZN3
  , CONVERT(bigint, 0) AS PZN4
  , CONVERT(bigint, 0) AS PZN5
  , CONVERT(bigint, 0) AS PZN6
  , CONVERT(bigint, 0) AS PZN7
  , 1 AS Packungen1
  , 0 AS Packungen2
  , 0 AS Packungen3
  , 0 AS Packungen4
  , 0 AS Packungen5
  , 0 AS Packungen6
  , 0 AS Packungen7
  , CONVERT(money, 0) AS TaxeAusgewiesen1
  , CONVERT(money, 0) AS TaxeAusgewiesen2
  , CONVERT(money, 0) AS TaxeAusgewiesen3
  , CONVERT(money, 0) AS TaxeAusgewiesen4
  , CONVERT(money, 0) AS TaxeAusgewiesen5
  , CONVERT(money, 0) AS TaxeAusgewiesen6
  , CONVERT(money, 0) AS TaxeAusgewiesen7
FROM RezepteZuzahlungenAvPDaten A
GO
