-- Alter 7.0.9.4: Update .NET 4.6.2 und ClientOS (stamm..ClientOS, Spalten wie ClientOSV2)
IF OBJECT_ID('ClientOS') IS NULL
    CREATE TABLE ClientOS (
        Hostname          varchar(32) NOT NULL,
        SqlServerId       int         NULL,
        OSName            varchar(64) NULL,
        ApokompassVersion varchar(16) NULL,
        LastChange        datetime    NULL,
        ResX              int         NULL,
        ResY              int         NULL
    )
GO
