-- Alter 19.0.7.9: Neuer Menüpunkt PKV-Manager und die Tabellen der PKV-Manager-Klassen (XPO, Katalog PKVTest
-- wie in PkvConstants.InitialisiereXPO; AutoCreateOption.None, daher werden die Tabellen hier angelegt)
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'PKV-Manager')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'PKV-Manager' FROM Funktionen
GO
IF DB_ID('PKVTest') IS NULL
    CREATE DATABASE PKVTest
GO
IF OBJECT_ID('PKVTest.dbo.PkvAuftrag') IS NULL
    CREATE TABLE PKVTest.dbo.PkvAuftrag (
        Oid                       int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        AuftragsId                bigint        NULL,
        ApoIK                     int           NULL,
        Aponame                   nvarchar(100) NULL,
        AnzahlBelege              int           NULL,
        IndexOfAufragsStatus      int           NULL,
        PkvName                   nvarchar(100) NULL,
        PkvStrasse                nvarchar(100) NULL,
        PkvHausNr                 nvarchar(100) NULL,
        PkvPlz                    nvarchar(100) NULL,
        PkvOrt                    nvarchar(100) NULL,
        AnredeKunde               nvarchar(100) NULL,
        VornameKunde              nvarchar(100) NULL,
        NachnameKunde             nvarchar(100) NULL,
        StrasseKunde              nvarchar(100) NULL,
        HausNrKunde               nvarchar(100) NULL,
        PlzKunde                  nvarchar(100) NULL,
        OrtKunde                  nvarchar(100) NULL,
        GeborenKunde              datetime      NULL,
        HasKaskadierendeAbrech    bit           NULL,
        VersichertenNr            nvarchar(100) NULL,
        IndexOfVersichertenstatus int           NULL,
        Anteil                    int           NULL,
        TypeOfFuersorge           int           NULL,
        AnredeFuersorge           nvarchar(100) NULL,
        VornameFuersorge          nvarchar(100) NULL,
        NachnameFuersorge         nvarchar(100) NULL,
        StrasseFuersorge          nvarchar(100) NULL,
        HausNrFuersorge           nvarchar(100) NULL,
        PlzFuersorge              nvarchar(100) NULL,
        OrtFuersorge              nvarchar(100) NULL,
        GeborenFuersorge          datetime      NULL,
        GesamtBrutto              float         NULL,
        Pzn1                      bigint        NULL,
        Pzn2                      bigint        NULL,
        Pzn3                      bigint        NULL,
        Packungen1                int           NULL,
        Packungen2                int           NULL,
        Packungen3                int           NULL,
        Taxe1                     float         NULL,
        Taxe2                     float         NULL,
        Taxe3                     float         NULL,
        AustellungsDatum          datetime      NULL,
        AbgabeDatum               datetime      NULL,
        LastStateChange           datetime      NULL,
        LastDataChange            datetime      NULL,
        Created                   datetime      NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvBeleg') IS NULL
    CREATE TABLE PKVTest.dbo.PkvBeleg (
        Oid                int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        AuftragsId         bigint         NULL,
        LfdNr              int            NULL,
        IndexOfViewingMode int            NULL,
        CryptedDataFront   varbinary(max) NULL,
        CryptedDataBack    varbinary(max) NULL,
        CreateDate         datetime       NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvKunde') IS NULL
    CREATE TABLE PKVTest.dbo.PkvKunde (
        Oid                       int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        IndexOfAnrede             int           NULL,
        Vorname                   nvarchar(100) NULL,
        Nachname                  nvarchar(100) NULL,
        Strasse                   nvarchar(100) NULL,
        HausNr                    nvarchar(100) NULL,
        Plz                       nvarchar(100) NULL,
        Ort                       nvarchar(100) NULL,
        Geboren                   datetime      NULL,
        HasKaskadierendeAbrech    bit           NULL,
        VersichertenNr            nvarchar(100) NULL,
        OidOfPkv                  int           NULL,
        IndexOfVersichertenstatus int           NULL,
        Anteil                    int           NULL,
        TypeOfFuersorge           int           NULL,
        OidOfFuersorge            int           NULL,
        LastChangeDate            datetime      NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvFuersorge') IS NULL
    CREATE TABLE PKVTest.dbo.PkvFuersorge (
        Oid             int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        TypeOfFuersorge int           NULL,
        IndexOfAnrede   int           NULL,
        Vorname         nvarchar(100) NULL,
        Nachname        nvarchar(100) NULL,
        Strasse         nvarchar(100) NULL,
        HausNr          nvarchar(100) NULL,
        Plz             nvarchar(100) NULL,
        Ort             nvarchar(100) NULL,
        Geboren         datetime      NULL,
        LastChangeDate  datetime      NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvAdresse') IS NULL
    CREATE TABLE PKVTest.dbo.PkvAdresse (
        Oid            int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        Name           nvarchar(100) NULL,
        Strasse        nvarchar(100) NULL,
        HausNr         nvarchar(100) NULL,
        Plz            nvarchar(100) NULL,
        Ort            nvarchar(100) NULL,
        LastChangeDate datetime      NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvDirektAbrech') IS NULL
    CREATE TABLE PKVTest.dbo.PkvDirektAbrech (
        Oid        int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        OidOfKunde int      NULL,
        ApoIK      int      NULL,
        PrintDate  datetime NULL
    )
GO
IF OBJECT_ID('PKVTest.dbo.PkvPatientAbrech') IS NULL
    CREATE TABLE PKVTest.dbo.PkvPatientAbrech (
        Oid        int IDENTITY(1,1) NOT NULL PRIMARY KEY,
        OidOfKunde int      NULL,
        ApoIK      int      NULL,
        PrintDate  datetime NULL
    )
GO
