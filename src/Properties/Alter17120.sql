-- Alter 18.0.1.1: DordadexAvnApp und apoabgleich Recherche - zu bestätigende App-Geräte (stamm..AppTokenDeviceToConfirm)
IF OBJECT_ID('AppTokenDeviceToConfirm') IS NULL
    CREATE TABLE AppTokenDeviceToConfirm (
        Token       char(36)    NOT NULL,
        ApoIK       int         NOT NULL,
        Aponame     varchar(40) NOT NULL,
        DeviceId    char(36)    NOT NULL,
        DeviceName  varchar(40) NOT NULL,
        Workstation varchar(32) NOT NULL,
        Username    varchar(32) NOT NULL,
        CreateDate  datetime    NOT NULL
    )
GO
-- apoabgleich Recherche: APOABGLEICH..RezeptsatzRecherche (wie in ApoAbgleichCreateTables), wo APOABGLEICH besteht und der View fehlt
IF OBJECT_ID('APOABGLEICH..FlatRezepte', 'U') IS NOT NULL AND OBJECT_ID('APOABGLEICH..RezeptsatzRecherche', 'V') IS NULL
    EXEC APOABGLEICH.sys.sp_executesql N'CREATE VIEW RezeptsatzRecherche AS
SELECT F.*
     , F.ImageId AS PIC
     , CONVERT(varchar(4), F.JJMM) + CONVERT(varchar(20), F.ImageId) AS JJMMPic
FROM FlatRezepte F'
GO
