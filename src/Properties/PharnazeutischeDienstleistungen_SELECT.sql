-- Pharmazeutische Dienstleistungen: Positionen der Recherche-Ergebnismenge (ein Rezept je Zeile, Positionen 1 bis 7
-- als PZN1..PZN7, Packungen1..Packungen7, TaxeAusgewiesen1..TaxeAusgewiesen7 in Euro) mit einer Sonder-PZN der pharmazeutischen
-- Dienstleistungen (wie PDLHelper.SQL_STATEMENT_FOR_SPZN_REZEPT)
SELECT r.JJMM
     , r.ApoIK
     , r.PIC
     , r.VersichertenNr
     , r.Abgabedatum
     , p.Stelle
     , p.PZN
     , p.Packungen
     , p.Taxe
FROM #TMP_Recherche r
CROSS APPLY (VALUES (1, r.PZN1, r.Packungen1, r.TaxeAusgewiesen1)
                  , (2, r.PZN2, r.Packungen2, r.TaxeAusgewiesen2)
                  , (3, r.PZN3, r.Packungen3, r.TaxeAusgewiesen3)
                  , (4, r.PZN4, r.Packungen4, r.TaxeAusgewiesen4)
                  , (5, r.PZN5, r.Packungen5, r.TaxeAusgewiesen5)
                  , (6, r.PZN6, r.Packungen6, r.TaxeAusgewiesen6)
                  , (7, r.PZN7, r.Packungen7, r.TaxeAusgewiesen7)) AS p (Stelle, PZN, Packungen, Taxe)
WHERE p.PZN IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872)
ORDER BY r.JJMM, r.ApoIK, r.PIC, p.Stelle
