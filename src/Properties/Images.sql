-- IMGjjjj..TiffImages: Rezeptimages je Abrechnungsmonat (JJMM) und PIC
IF OBJECT_ID('TiffImages', 'U') IS NULL
BEGIN
  CREATE TABLE TiffImages (
      JJMM      smallint        NOT NULL
    , Pic       bigint          NOT NULL
    , ApoIK     int             NOT NULL
    , ByteData  varbinary(max)  NOT NULL
    , DataSize  int             NOT NULL
  )
  CREATE UNIQUE INDEX TiffImagesIdx0 ON TiffImages (JJMM, Pic)
END
GO
