-- Alter 26.05.0.0: stamm..HeartBeat mit den Herzschlägen AbrufNachrichten (1), DordadexKonstanten (2), AbrufReklamationen (3)
IF OBJECT_ID('HeartBeat') IS NULL
    CREATE TABLE HeartBeat (
        HeartId         int         NOT NULL PRIMARY KEY,
        LastBeatDate    datetime    NOT NULL,
        WorkstationName varchar(40) NOT NULL
    )
GO
INSERT INTO HeartBeat (HeartId, LastBeatDate, WorkstationName)
SELECT n.HeartId, '19000101', ''
  FROM (VALUES (1), (2), (3)) AS n (HeartId)
 WHERE NOT EXISTS (SELECT * FROM HeartBeat h WHERE h.HeartId = n.HeartId)
GO
