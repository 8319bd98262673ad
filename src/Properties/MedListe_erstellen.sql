-- Medikamentenliste: legt aus der Recherche-Ergebnismenge (ein Rezept je Zeile, Positionen 1 bis 7 als
-- PZN1..PZN7, Packungen1..Packungen7, TaxeAusgewiesen1..TaxeAusgewiesen7 in Euro, wie die Recherche-Views sie liefern)
-- die Sitzungstabelle #TmpListe an, eine Zeile je Position mit PZN; Artikeldaten aus den zum Abgabedatum gültigen Arzneidaten
SELECT r.JJMM
     , r.ApoIK
     , r.PIC
     , r.VersichertenNr
     , r.Abgabedatum
     , p.Stelle
     , p.PZN
     , p.Packungen
     , p.Taxe
     , IsNull(a.Kurzname, 'k. A.') AS Kurzname
     , IsNull(a.Form, '') AS Form
     , IsNull(a.Menge + ' ' + a.Einheit, '') AS MengeEinheit
     , IsNull(a.ATCCode, '') AS ATCCode
INTO #TmpListe
FROM #TMP_Recherche r
CROSS APPLY (VALUES (1, r.PZN1, r.Packungen1, r.TaxeAusgewiesen1)
                  , (2, r.PZN2, r.Packungen2, r.TaxeAusgewiesen2)
                  , (3, r.PZN3, r.Packungen3, r.TaxeAusgewiesen3)
                  , (4, r.PZN4, r.Packungen4, r.TaxeAusgewiesen4)
                  , (5, r.PZN5, r.Packungen5, r.TaxeAusgewiesen5)
                  , (6, r.PZN6, r.Packungen6, r.TaxeAusgewiesen6)
                  , (7, r.PZN7, r.Packungen7, r.TaxeAusgewiesen7)) AS p (Stelle, PZN, Packungen, Taxe)
LEFT OUTER JOIN ARZNEI..Arzneidaten a
    ON a.PZN = p.PZN
   AND CONVERT(int, CONVERT(char(8), r.Abgabedatum, 112)) BETWEEN a.Gueltig AND a.UnGueltig
WHERE p.PZN > 0
