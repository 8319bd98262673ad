-- Medikamentenliste kumuliert: je Artikel Packungen und Umsatz aus #TmpListe (MedListe_erstellen),
-- Anteil = Anteil am Gesamtumsatz in Prozent
SELECT PZN
     , Kurzname
     , Form
     , MengeEinheit
     , ATCCode
     , Sum(Packungen) AS Packungen
     , Sum(Taxe) AS Umsatz
     , Sum(Taxe) / NullIf((SELECT Sum(Taxe) FROM #TmpListe), 0) * 100 AS Anteil
FROM #TmpListe
GROUP BY PZN, Kurzname, Form, MengeEinheit, ATCCode
ORDER BY Umsatz DESC
