-- STAMM..DontShowDocNr: Hinweise, die ein Benutzer nicht mehr sehen will
IF OBJECT_ID('DontShowDocNr', 'U') IS NULL
CREATE TABLE DontShowDocNr (
    BenutzerNr  int  NOT NULL
  , DocNr       int  NOT NULL
)
GO
