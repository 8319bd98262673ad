-- eManager, Reiter Handlung notwendig: nicht abrechenbar (Status Hinweis, Verbesserbar oder Nicht abrechenbar
-- mit Fehler-Meldung) und zurückgewiesen (Status Rückweisung 3), jeweils nicht storniert und nicht in Vorprüfung
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
WITH g AS (SELECT * FROM ###GRUNDDATEN###)
SELECT N'Nicht abrechenbar' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM g
      WHERE StatusId IN (8, 7, 6) AND Art = 'Fehler' AND ZustandId NOT IN (6, 7) ###FILTER###) AS x
UNION ALL
SELECT N'Zurückgewiesen' AS Art
     , ISNULL(SUM(y.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(y.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(y.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT y.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM g
      WHERE StatusId = 3 AND ZustandId NOT IN (6, 7)) AS y
