-- Alter 25.11.3.0: stamm..HeartBeat erweitert um ResendAnlage3 (4), TA7Datensicherung (5) und HousekeepingOnlineKeys (6)
INSERT INTO HeartBeat (HeartId, LastBeatDate, WorkstationName)
SELECT n.HeartId, '19000101', ''
  FROM (VALUES (4), (5), (6)) AS n (HeartId)
 WHERE NOT EXISTS (SELECT * FROM HeartBeat h WHERE h.HeartId = n.HeartId)
GO
