-- Hochpreisige Arzneimittel kumuliert je Artikel aus #RAW_HP (Beträge in Cent);
-- ApoEK ist der heute (@TODAY, JJJJMMTT) gültige Einkaufspreis je Packung für die Bestellung
SELECT h.PZN
     , h.Kurzname
     , h.Form
     , h.Menge
     , h.Einheit
     , IsNull((SELECT TOP 1 CONVERT(int, a.ApoEK)
               FROM ARZNEI..Arzneidaten a
               WHERE a.PZN = h.PZN
                 AND @TODAY BETWEEN a.Gueltig AND a.UnGueltig), 0) AS ApoEK
     , Sum(h.Packungen)       AS Packungen
     , Sum(h.TaxeAusgewiesen) AS TaxeAusgewiesen
     , Sum(h.Rohgewinn)       AS Rohgewinn
FROM #RAW_HP h
GROUP BY h.PZN, h.Kurzname, h.Form, h.Menge, h.Einheit
ORDER BY Sum(h.TaxeAusgewiesen) DESC
