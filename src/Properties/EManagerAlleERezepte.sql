-- eManager, Reiter Alle: alle E-Rezepte des Monats
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
SELECT 'Alle' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE 1 = 1 ###OHNE_VORPRUEFUNG###) AS x
