-- Alter 20.0.9.0: Neue Tabelle stamm..CsvZuordnungen (Spaltenfolge wie CsvZuordnung.Insert)
IF OBJECT_ID('CsvZuordnungen') IS NULL
    CREATE TABLE CsvZuordnungen (
        HashCode           varchar(64) NOT NULL,
        ApoIK              int         NOT NULL,
        JJMM               int         NOT NULL,
        StatusCsv          int         NOT NULL,
        ImageId            bigint      NOT NULL,
        JJMMZugeordnet     int         NOT NULL,
        PositionZugeordnet int         NOT NULL,
        VorgangsId         varchar(32) NOT NULL,
        Muster16Id         int         NOT NULL,
        CreateDate         datetime    NOT NULL
    )
GO
