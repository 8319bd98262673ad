-- Alter 18.0.2.2: Apotheken-Extradaten um die Sperrfelder BearbeitetAm/BearbeitetVon erweitern
-- (die Tabelle selbst legt ApothekenExtraDaten_Create an)
IF OBJECT_ID('ApothekenExtraDaten') IS NOT NULL AND COL_LENGTH('ApothekenExtraDaten', 'BearbeitetAm') IS NULL
    ALTER TABLE ApothekenExtraDaten ADD BearbeitetAm datetime NULL, BearbeitetVon int NULL
GO
