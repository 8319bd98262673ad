-- TMPDB: Rezeptpositionen einer Online-Portal-CSV-Datei, gleicher Aufbau wie APOjjjj..Positionsdaten (Tabellenname wird vom Aufrufer ersetzt)
CREATE TABLE ###TMP### (
    JJMM                         smallint     NOT NULL
  , ApoIK                        int          NOT NULL
  , PIC                          bigint       NOT NULL
  , Stelle                       tinyint      NOT NULL
  , PZN                          bigint       NOT NULL
  , Packungen                    int          NOT NULL
  , TaxeAusgewiesen              int          NOT NULL
  , TaxeBerechnet                int          NOT NULL
  , ZuzahlungBerechnet           int          NOT NULL
  , ZuzahlungFiktiv              int          NOT NULL
  , MwSt                         tinyint      NOT NULL
  , ApoVK                        int          NOT NULL
  , ApoEK                        int          NOT NULL
  , HerstellerAbgabepreis        int          NOT NULL
  , ApoRabatt                    int          NOT NULL
  , HerstellerRabattOriginale    int          NOT NULL
  , HerstellerRabattGenerika     int          NOT NULL
  , HerstellerRabattPreisMora    int          NOT NULL
  , Mehrkostenverzicht           int          NOT NULL
  , ImportKZ                     tinyint      NOT NULL
  , RabattVertragsKZ             tinyint      NOT NULL
  , WertDesOriginals             int          NOT NULL
  , IsAutIdem                    bit          NOT NULL
  , NichtVerfuegbarkeit          tinyint      NOT NULL
  , Festbetrag                   int          NOT NULL
  , ArtikelKennzeichen           tinyint      NOT NULL
  , Eigenanteil                  int          NOT NULL
  , Rohgewinn                    int          NOT NULL
  , IsPackungsStatistikRelevant  bit          NOT NULL
  , IsAuswertungsRelevant        bit          NOT NULL
  , ZusatzdatenPosition          int          NOT NULL
  , Faktor                       int          NOT NULL
)
GO
