-- Alter 23.0.1.1: Erweiterung der Belegerfassung: Menüpunkt, Datenbank BELEGERFASSUNG, Tabelle Belege
-- (Spaltenfolge wie Beleg.SaveToDB, Beträge in Cent)
IF NOT EXISTS (SELECT * FROM Funktionen WHERE Bezeichnung = 'Belegerfassung')
    INSERT INTO Funktionen (FuncNr, Bezeichnung) SELECT ISNULL(MAX(FuncNr), 0) + 1, 'Belegerfassung' FROM Funktionen
GO
IF DB_ID('BELEGERFASSUNG') IS NULL
    CREATE DATABASE BELEGERFASSUNG
GO
IF OBJECT_ID('BELEGERFASSUNG.dbo.Belege') IS NULL
    CREATE TABLE BELEGERFASSUNG.dbo.Belege (
        BelegID                  int         NOT NULL,
        Belegart                 int         NOT NULL,
        ApoIK                    int         NOT NULL,
        FuerMonat                int         NOT NULL,
        Anzahl1                  int         NOT NULL,
        Gesamtbetrag1            int         NOT NULL,
        Anzahl2                  int         NOT NULL,
        Gesamtbetrag2            int         NOT NULL,
        HinweisGelesen           datetime    NULL,
        Abgerechnet              datetime    NULL,
        Ausgezahlt               datetime    NULL,
        GesendetAm               datetime    NULL,
        Status                   int         NOT NULL,
        Workstation              varchar(32) NOT NULL,
        UserName                 varchar(32) NOT NULL,
        CreateDate               datetime    NOT NULL,
        Anzahl3Laien             int         NOT NULL,
        Betrag3Laien             int         NOT NULL,
        Anzahl4UeberSelbst       int         NOT NULL,
        Betrag4UeberSelbst       int         NOT NULL,
        Anzahl5ManuelleGenesZert int         NOT NULL,
        Betrag5ManuelleGenesZert int         NOT NULL,
        Anzahl6AutoGenesZert     int         NOT NULL,
        Betrag6AutoGenesZert     int         NOT NULL,
        TypeOfFormat             int         NOT NULL,
        Anzahl16                 int         NOT NULL,
        Anzahl17                 int         NOT NULL,
        Anzahl18                 int         NOT NULL,
        Anzahl19                 int         NOT NULL,
        Anzahl20                 int         NOT NULL,
        Anzahl21                 int         NOT NULL,
        Anzahl22                 int         NOT NULL,
        Anzahl23                 int         NOT NULL,
        Anzahl24                 int         NOT NULL,
        Anzahl25                 int         NOT NULL,
        Anzahl26                 int         NOT NULL,
        Anzahl27                 int         NOT NULL
    )
GO
