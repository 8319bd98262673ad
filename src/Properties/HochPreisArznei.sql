-- Hochpreisige Arzneimittel: Rohdaten eines APO-Katalogs nach #RAW_HP (der erste Katalog legt die Tabelle an,
-- die weiteren hängen an); Positionen mit ApoVK je Packung ab dem Betrag in Cent, Beträge in Cent,
-- Artikeldaten aus den zum Abgabedatum (JJJJMMTT) gültigen Arzneidaten
###INTO_APPEND###
SELECT CONVERT(bigint, p.PZN)                                 AS PZN
     , CONVERT(int, p.Packungen)                              AS Packungen
     , CONVERT(int, p.ApoEK)                                  AS ApoEK
     , CONVERT(int, p.ApoVK)                                  AS ApoVK
     , CONVERT(int, p.TaxeAusgewiesen)                        AS TaxeAusgewiesen
     , CONVERT(int, p.Rohgewinn)                              AS Rohgewinn
     , CONVERT(datetime, CONVERT(char(8), r.Abgabedatum), 112) AS Abgabedatum
     , CONVERT(int, r.Abgabedatum)                            AS AbgabedatumYYYYMMDD
     , CONVERT(bigint, IsNull(r.IdStapel, 0))                 AS IdStapel
     , CONVERT(smallint, r.JJMM)                              AS JJMM
     , CONVERT(bigint, r.PIC)                                 AS PIC
     , CONVERT(int, r.ApoIK)                                  AS ApoIK
     , CONVERT(varchar(4), r.JJMM) + CONVERT(varchar(20), r.PIC) AS JJMMPic
     , IsNull(a.Kurzname, '')                                 AS Kurzname
     , IsNull(a.Form, '')                                     AS Form
     , IsNull(a.Menge, '')                                    AS Menge
     , IsNull(a.Einheit, '')                                  AS Einheit
     , r.VersichertenNr ###INTO_CREATE###
FROM ###APO2YYY###..Rezeptdaten r
JOIN ###APO2YYY###..Positionsdaten p
    ON p.JJMM = r.JJMM
   AND p.PIC = r.PIC
LEFT OUTER JOIN ARZNEI..Arzneidaten a
    ON a.PZN = p.PZN
   AND r.Abgabedatum BETWEEN a.Gueltig AND a.UnGueltig
WHERE r.JJMM BETWEEN ###VON_JJMM### AND ###BIS_JJMM###
  AND r.ApoIK IN (###LIST_OF_APOIKS###)
  AND p.ApoVK >= ###BETRAG_IN_CENT###
