-- eManager, Reiter Handlung optional/empfohlen: Status Hinweis (6) bzw. Verbesserbar (7) mit Meldungen dieser Art,
-- nicht storniert und nicht in Vorprüfung; eine Zeile je Art
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
SELECT x.Art AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT Art, ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE ZustandId NOT IN (6, 7) AND ((StatusId = 6 AND Art = 'Hinweis') OR (StatusId = 7 AND Art = 'Verbesserbar'))) AS x
GROUP BY x.Art
