-- Pharmazeutische Dienstleistungen: Positionen der Recherche-Ergebnismenge (ein Rezept je Zeile, Positionen 1 bis 7
-- als PZN1..PZN7, Packungen1..Packungen7, Taxe1..Taxe7 in Cent) mit einer Sonder-PZN der pharmazeutischen
-- Dienstleistungen (wie PDLHelper.SQL_STATEMENT_FOR_SPZN_REZEPT)
SELECT r.JJMM
     , r.ApoIK
     , r.PIC
     , r.VersichertenNr
     , r.Abgabedatum
     , p.Stelle
     , p.PZN
     , p.Packungen
     , CONVERT(money, p.Taxe) / 100 AS Taxe
FROM #TMP_Recherche r
CROSS APPLY (VALUES (1, r.PZN1, r.Packungen1, r.Taxe1)
                  , (2, r.PZN2, r.Packungen2, r.Taxe2)
                  , (3, r.PZN3, r.Packungen3, r.Taxe3)
                  , (4, r.PZN4, r.Packungen4, r.Taxe4)
                  , (5, r.PZN5, r.Packungen5, r.Taxe5)
                  , (6, r.PZN6, r.Packungen6, r.Taxe6)
                  , (7, r.PZN7, r.Packungen7, r.Taxe7)) AS p (Stelle, PZN, Packungen, Taxe)
WHERE p.PZN IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872)
ORDER BY r.JJMM, r.ApoIK, r.PIC, p.Stelle
