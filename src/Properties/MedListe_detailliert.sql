-- Medikamentenliste detailliert: je Position eine Zeile aus #TmpListe (MedListe_erstellen)
SELECT JJMM
     , ApoIK
     , PIC
     , VersichertenNr
     , Abgabedatum
     , Stelle
     , PZN
     , Kurzname
     , Form
     , MengeEinheit
     , ATCCode
     , Packungen
     , Taxe
FROM #TmpListe
ORDER BY JJMM, ApoIK, PIC, Stelle
