-- STAMM..ApothekenExtraDaten: Kontakt- und Bankdaten je Apotheke und Datentyp, mit Bearbeitungssperre
IF OBJECT_ID('ApothekenExtraDaten', 'U') IS NULL
CREATE TABLE ApothekenExtraDaten (
    ApoIK          int           NOT NULL
  , DatTyp         tinyint       NOT NULL
  , Telefon        nvarchar(30)  NULL
  , Fax            nvarchar(30)  NULL
  , EMail          nvarchar(60)  NULL
  , WebPage        nvarchar(60)  NULL
  , Bankname       nvarchar(60)  NULL
  , BIC            nvarchar(50)  NULL
  , IBAN           nvarchar(50)  NULL
  , StNr           nvarchar(15)  NULL
  , UStIdNr        nvarchar(15)  NULL
  , CreditorID     nvarchar(50)  NULL
  , Strasse        nvarchar(60)  NULL
  , PLZ            nvarchar(10)  NULL
  , Ort            nvarchar(60)  NULL
  , Reserve1       nvarchar(50)  NULL
  , Reserve2       nvarchar(50)  NULL
  , Reserve3       nvarchar(50)  NULL
  , BearbeitetAm   datetime      NULL
  , BearbeitetVon  int           NULL
)
GO
