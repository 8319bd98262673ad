-- APOjjjj..ImportInfo: Importstatistik je Filialapotheke und Abrechnungsmonat (JJMM)
CREATE TABLE ImportInfo (
    JJMM                        smallint  NOT NULL
  , FilialApothekenIK           int       NOT NULL
  , KostentraegerIntern         int       NOT NULL
  , KostentraegerIK             int       NOT NULL
  , AbrechnungsArt              int       NOT NULL
  , LfdRechnungsNr              int       NOT NULL
  , Gesamtumsatz                int       NOT NULL
  , GesamtumsatzImporte         int       NOT NULL
  , FertigarzneimittelUmsatz    int       NOT NULL
  , ImportfaehigerUmsatz        int       NOT NULL
  , ImportAnteil                int       NOT NULL
  , ImportQuote                 int       NOT NULL
  , ImportSoll                  int       NOT NULL
  , Wirtschaftlichkeitsreserve  int       NOT NULL
  , ImportIst                   int       NOT NULL
  , WertDerOriginale            int       NOT NULL
  , Einsparung                  int       NOT NULL
  , GuthabenAlt                 int       NOT NULL
  , Kuerzung                    int       NOT NULL
  , GuthabenNeu                 int       NOT NULL
)
GO
