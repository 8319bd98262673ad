-- Transferhinweise einrichten (AlterDB.doDeployTransferHinweise, läuft in STAMM): je Monat, für den der Hinweis
-- gezeigt wurde, eine Zeile (TransferHinweis.insert schreibt nur JJJJMM, ohne Spaltenliste).
IF OBJECT_ID('TransferHinweise', 'U') IS NULL
CREATE TABLE TransferHinweise (
    JJJJMM  INT NOT NULL
)
GO
