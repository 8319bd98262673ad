-- Alter 20.0.2.0 (PFLHIMI): Tabelle Zahlbetraege (Spaltenfolge wie Zahlbetraege.insert; gelesen mit GetDouble, daher float)
IF OBJECT_ID('Zahlbetraege') IS NULL
    CREATE TABLE Zahlbetraege (
        AntragNr               int      NOT NULL,
        LfdNr                  int      NOT NULL,
        VersorgungsMonatJJJJMM int      NOT NULL,
        WarenwertPG51          float    NOT NULL,
        WarenwertPG54          float    NOT NULL,
        EigenanteilPatientPG51 float    NOT NULL,
        EigenanteilPatientPG54 float    NOT NULL,
        ZahlbetragPatientPG51  float    NOT NULL,
        ZahlbetragPatientPG54  float    NOT NULL,
        ZahlbetragKassePG51    float    NOT NULL,
        ZahlbetragKassePG54    float    NOT NULL,
        ZahlbetragBeihilfePG51 float    NOT NULL,
        ZahlbetragBeihilfePG54 float    NOT NULL,
        IsBefreitPG51          bit      NOT NULL,
        IsBeihilfeberechtigt   bit      NOT NULL,
        CreateDate             datetime NOT NULL,
        LastChangeDate         datetime NOT NULL
    )
GO
