-- Alter 25.07.0.0 (PFLHIMI): HIMIAntragKopf um den Abrechnungsstatus der Anlage-3 nach §105 erweitern,
-- Tabelle Verarbeitungsstatus mit den Texten zum Abrechnungsstatus
IF OBJECT_ID('HIMIAntragKopf', 'U') IS NOT NULL AND COL_LENGTH('HIMIAntragKopf', 'AbrechnungsStatus') IS NULL
    ALTER TABLE HIMIAntragKopf ADD
        AbrechnungsStatus int          NULL,
        AbgerechnetInYYMM int          NULL,
        Grund             varchar(512) NULL,
        TA1               int          NULL
GO
IF OBJECT_ID('Verarbeitungsstatus') IS NULL
    CREATE TABLE Verarbeitungsstatus (
        id                int          NOT NULL PRIMARY KEY,
        abrechnungsstatus varchar(100) NOT NULL
    )
GO
