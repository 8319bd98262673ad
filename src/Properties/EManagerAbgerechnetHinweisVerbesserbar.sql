-- eManager, Reiter Abgerechnet: abgerechnet (Status 1) mit Hinweis, Verbesserbar oder Fehler;
-- ein E-Rezept zählt nur bei seiner schwersten Meldungsart (Fehler vor Verbesserbar vor Hinweis)
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
SELECT 'Hinweis' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE StatusId = 1 AND Art = 'Hinweis'
        AND ERezeptId NOT IN (SELECT ERezeptId FROM ###GRUNDDATEN### WHERE Art <> 'Hinweis')) AS x
UNION ALL
SELECT 'Verbesserbar' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE StatusId = 1 AND ZustandId NOT IN (6, 7) AND Art = 'Verbesserbar'
        AND ERezeptId NOT IN (SELECT ERezeptId FROM ###GRUNDDATEN### WHERE Art = 'Fehler')) AS x
UNION ALL
SELECT 'Fehler' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE StatusId = 1 AND ZustandId NOT IN (6, 7) AND Art = 'Fehler') AS x
