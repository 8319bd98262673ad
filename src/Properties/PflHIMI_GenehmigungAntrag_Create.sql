-- PFLHIMI..HIMIGenehmigungAntrag: gezippte PDF-Genehmigungen je Versichertennummer und Antrag
IF OBJECT_ID('HIMIGenehmigungAntrag', 'U') IS NULL
CREATE TABLE HIMIGenehmigungAntrag (
    AntragNr          int             NOT NULL
  , VersNr            varchar(12)     NOT NULL
  , ZipedPDFByteData  varbinary(max)  NOT NULL
  , DataSize          int             NOT NULL
  , CreateDate        datetime        NOT NULL
  , LastChangeDate    datetime        NOT NULL
)
GO
