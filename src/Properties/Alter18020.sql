-- Alter 18.0.2.0: DordadexAvnApp - zu entfernende App-Token (stamm..TokenToRemove)
IF OBJECT_ID('TokenToRemove') IS NULL
    CREATE TABLE TokenToRemove (
        Token      char(36) NOT NULL,
        ApoIK      int      NOT NULL,
        CreateDate datetime NOT NULL
    )
GO
