-- eManager, Reiter Storniert - zurückgeholt: storniert (Status 2 oder Zustand 6), nicht in Vorprüfung
-- Beträge in Cent; Positionen je E-Rezept nur einmal gezählt (die Grunddaten haben je Meldung eine Zeile)
SELECT 'Storniert' AS Art
     , ISNULL(SUM(x.EinzelTaxe), 0)         AS EinzelTaxe
     , ISNULL(SUM(x.KostenVersicherter), 0) AS KostenVersicherter
     , ISNULL(SUM(x.Packungen), 0)          AS Packungen
     , COUNT(DISTINCT x.ERezeptId)          AS AnzahlRezepte
FROM (SELECT DISTINCT ERezeptId, Stelle, ChargenNr, ChargenPos, EinzelTaxe, KostenVersicherter, Packungen
      FROM ###GRUNDDATEN###
      WHERE (StatusId = 2 OR ZustandId = 6) AND ZustandId <> 7) AS x
