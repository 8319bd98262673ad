-- APOjjjj..ApoKorrekturdaten: Korrekturdatensaetze je Apotheke und Abrechnungsmonat (JJMM)
CREATE TABLE ApoKorrekturdaten (
    JJMM        smallint  NOT NULL
  , ApoIK       int       NOT NULL
  , PIC         int       NOT NULL
  , Status      int       NOT NULL
  , Aktion      int       NOT NULL
  , Zustand     int       NOT NULL
  , LastAccess  int       NOT NULL
  , AbwNeg      int       NOT NULL
  , AbwPos      int       NOT NULL
  , InsertFrom  int       NOT NULL
)
GO
