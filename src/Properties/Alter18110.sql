-- Alter 18.1.1.0: stamm..CheckUrlSecurity (Datum der letzten URL-Prüfung)
IF OBJECT_ID('CheckUrlSecurity') IS NULL
    CREATE TABLE CheckUrlSecurity (
        LastCheckDate datetime NOT NULL
    )
GO
