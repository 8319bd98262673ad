-- ADBChecked einrichten (AlterDB.doDeployADBChecked, läuft in STAMM): je Monat und TA1 die Erledigung einer Anlage
-- der Berichtigungen; Spaltenfolge wie in ADBChecked.insert (INSERT ohne Spaltenliste).
IF OBJECT_ID('ADBChecked', 'U') IS NULL
CREATE TABLE ADBChecked (
    JJJJMM            INT         NOT NULL
  , TA1               INT         NOT NULL
  , LastChange        DATETIME    NOT NULL
  , UserNameErledigt  VARCHAR(40) NOT NULL
)
GO
