-- Einlieferungsabgleich: Grunddaten der E-Rezept-Ids aus der CSV-Datei (Katalog EREZEPT)
-- Je E-Rezept, Position und Meldung eine Zeile; Parameter @apoIK, Ids in #TMP_ERezept_Id,
-- der Zeitraum wird als "BETWEEN jjmmVon AND jjmmBis" hinter c.JJMM eingesetzt
SELECT c.ERezeptId
     , CONVERT(int, c.JJMM)                   AS JJMM
     , CONVERT(int, c.ApoIK)                  AS ApoIK
     , CONVERT(int, c.PIC)                    AS PIC
     , c.StatusId
     , c.ZustandId
     , CASE c.StatusId
            WHEN 0 THEN N'Vor Prüfung'
            WHEN 1 THEN N'Abgerechnet'
            WHEN 2 THEN N'Storniert (zurückgeholt)'
            WHEN 3 THEN N'Rückweisung'
            WHEN 4 THEN N'Vor Abrechnung'
            WHEN 5 THEN N'Abrechenbar'
            WHEN 6 THEN N'Hinweis'
            WHEN 7 THEN N'Verbesserbar'
            WHEN 8 THEN N'Nicht abrechenbar'
            ELSE N'' END                      AS Statustext
     , CASE c.ZustandId
            WHEN 1 THEN N'Abgerechnet'
            WHEN 2 THEN N'Eingereicht'
            WHEN 3 THEN N'In Abrechnung'
            WHEN 4 THEN N'Nicht zur Abr. angenommen'
            WHEN 5 THEN N'Retaxiert'
            WHEN 6 THEN N'Storniert'
            WHEN 7 THEN N'Vorprüfung'
            ELSE N'' END                      AS Zustandtext
     , c.VersichertenNr
     , c.ArztNr
     , c.BetriebsstaettenNr
     , c.Geburtsdatum
     , c.AusstellungsDatum                    AS Ausstellungsdatum
     , c.EinreichungsDatum
     , c.SignierungsDatum
     , c.QuittungsDatum
     , CONVERT(tinyint, p.Stelle)             AS Stelle
     , CONVERT(smallint, p.ChargenNr)         AS ChargenNr
     , CONVERT(smallint, p.ChargenPos)        AS ChargenPos
     , CONVERT(bigint, p.Pzn)                 AS PZN
     , CONVERT(int, p.Packungen)              AS Packungen
     , CONVERT(decimal(12, 6), p.Faktordezimal) AS Faktordezimal
     , CONVERT(int, p.EinzelTaxe)             AS EinzelTaxe
     , CONVERT(int, p.Zuzahlung)              AS Zuzahlung
     , CONVERT(bigint, p.KostenVersicherter)  AS KostenVersicherter
     , CONVERT(int, p.KostentraegerIK)        AS KostentraegerIK
     , p.Abgabedatum
     , m.Titel
     , m.Text
     , m.Art
     , m.Fehlercode
     , CASE WHEN EXISTS (SELECT 1 FROM EREZEPT..Auge a WHERE a.ERezeptId = c.ERezeptId)
            THEN 1 ELSE 0 END                 AS Auge
     , n.ZustandText                          AS CustomZustand
INTO ###GRUNDDATEN###
FROM ERezeptCore c
LEFT OUTER JOIN EPositionsdaten p
    ON p.ERezeptId = c.ERezeptId AND p.JJMM = c.JJMM
LEFT OUTER JOIN PerseusMeldungen m
    ON m.ERezeptId = c.ERezeptId AND m.JJMM = c.JJMM
   AND m.Fehlercode NOT IN ('VSYS-004', 'INT-001')
LEFT OUTER JOIN EREZEPT..Notizen n
    ON n.ERezeptId = c.ERezeptId AND n.Position = p.Stelle
WHERE c.ApoIK = @apoIK
  AND c.ERezeptId IN (SELECT t.ERezeptId FROM #TMP_ERezept_Id t)
  AND c.JJMM ###JJMM_BETWEEN###
