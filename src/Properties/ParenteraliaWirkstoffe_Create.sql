-- TMPDB: Parenteralia-Wirkstoffdaten (Tabellenname wird vom Aufrufer ersetzt)
CREATE TABLE ###TMP### (
    PIC                  bigint    NOT NULL
  , JJMM                 smallint  NOT NULL
  , Position             smallint  NOT NULL
  , PZN                  bigint    NOT NULL
  , Packungen            smallint  NOT NULL
  , Taxe                 int       NOT NULL
  , AbgabeDatumJJJJMMTT  int       NOT NULL
)
GO
