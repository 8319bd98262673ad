-- TMPDB: Blutzucker-Teststreifen-Datensaetze (Tabellenname wird vom Aufrufer ersetzt)
CREATE TABLE ###TMP### (
    JJJJMM                       int          NOT NULL
  , JJMM                         smallint     NOT NULL
  , Pic                          bigint       NOT NULL
  , Stelle                       smallint     NOT NULL
  , TA1                          int          NOT NULL
  , ApothekenIK                  int          NOT NULL
  , PZN                          bigint       NOT NULL
  , Packungen                    int          NOT NULL
  , Taxe                         float        NOT NULL
  , VersichertenNr               varchar(20)  NULL
  , KostentraegerIK              int          NOT NULL
  , KassenIKVersichertenAusweis  int          NOT NULL
  , IdStapel                     varchar(20)  NULL
  , AbgabeDatum                  varchar(10)  NULL
  , VdekTestStreifenKennzeichen  varchar(10)  NULL
  , Rezeptanzahl                 int          NOT NULL
)
GO
