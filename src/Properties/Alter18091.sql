-- Alter 26.09.1.0: Erweiterung stamm..ClientOS um die Felder von ClientOSV3
IF COL_LENGTH('ClientOS', 'OsDisplayName') IS NULL
    ALTER TABLE ClientOS ADD
        OsDisplayName          varchar(100)  NULL,
        OsMajorVersion         int           NULL,
        OsMinorVersion         int           NULL,
        OsBuildNumber          int           NULL,
        ServicePackMajor       int           NULL,
        IsServer               bit           NULL,
        IsDomainController     bit           NULL,
        Is64BitOperatingSystem bit           NULL,
        TpmPresent             bit           NULL,
        TpmEnabled             bit           NULL,
        TpmActivated           bit           NULL,
        TpmOwned               bit           NULL,
        TpmSpecVersion         varchar(50)   NULL,
        TpmSpecVersionShort    varchar(10)   NULL,
        TpmExceptionText       varchar(1024) NULL,
        MachineName            varchar(63)   NULL
GO
