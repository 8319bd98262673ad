-- EREZEPTjjjj..PerseusMeldungen: Pruefmeldungen zu E-Rezepten
IF OBJECT_ID('PerseusMeldungen', 'U') IS NULL
CREATE TABLE PerseusMeldungen (
    JJMM         int            NOT NULL
  , ApoIK        int            NOT NULL
  , ERezeptId    varchar(22)    NOT NULL
  , Titel        varchar(128)   NULL
  , Text         varchar(1024)  NULL
  , Art          varchar(32)    NULL
  , Fehlercode   varchar(32)    NULL
  , Hauptfehler  bit            NULL
  , CreateDate   datetime       NULL
)
GO
