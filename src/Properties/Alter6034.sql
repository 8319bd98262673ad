-- Eingeschränkte Benutzergruppe um HiMi-Adoc erweitern (AlterDB.EingeschraenkteBenutzergruppeUmHiMiAdocErweitern,
-- läuft in STAMM): Spalte IsHimiAdocEnabled in ZUGRIFFSGRUPPENBERECHTIGUNGEN, wo diese Tabelle besteht.
IF OBJECT_ID('ZUGRIFFSGRUPPENBERECHTIGUNGEN', 'U') IS NOT NULL AND COL_LENGTH('ZUGRIFFSGRUPPENBERECHTIGUNGEN', 'IsHimiAdocEnabled') IS NULL
    ALTER TABLE ZUGRIFFSGRUPPENBERECHTIGUNGEN ADD IsHimiAdocEnabled BIT NOT NULL DEFAULT 0
GO
