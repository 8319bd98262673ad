-- Positionsdaten um IsAuswertungsRelevant erweitern (AlterDB.doErweiterPositionsdaten2008und2009UmIsAuswertungsRelevant,
-- läuft in APO2008 und APO2009). Bisherige Positionen gelten als auswertungsrelevant, wie beim Einlesen
-- der Datenquelle ohne dieses Feld (Positionsdatensatz, Format ab 200801).
IF OBJECT_ID('Positionsdaten', 'U') IS NOT NULL AND COL_LENGTH('Positionsdaten', 'IsAuswertungsRelevant') IS NULL
    ALTER TABLE Positionsdaten ADD IsAuswertungsRelevant BIT NOT NULL DEFAULT 1
GO
