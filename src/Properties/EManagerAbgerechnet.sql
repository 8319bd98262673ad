-- eManager, Reiter Abgerechnet: abgerechnet (Status 1), ohne Meldungen, nicht storniert und nicht in Vorprüfung
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
SELECT 'Ohne Meldungen' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE StatusId = 1 AND ZustandId NOT IN (6, 7) AND (Art IS NULL OR Art = '')) AS x
