-- Hochpreisige Arzneimittel: Abgaben eines kumulierten Artikels aus #RAW_HP (Beträge in Cent),
-- Name des Versicherten aus dem Kundenstamm
SELECT h.PZN
     , h.ApoEK
     , h.ApoVK
     , h.Packungen
     , h.TaxeAusgewiesen
     , h.Rohgewinn
     , h.Abgabedatum
     , h.AbgabedatumYYYYMMDD
     , h.IdStapel
     , h.JJMM
     , h.PIC
     , h.ApoIK
     , IsNull(h.VersichertenNr, '') AS VersichertenNr
     , IsNull(k.Vorname, '')        AS Vorname
     , IsNull(k.Nachname, '')       AS Nachname
     , h.Kurzname
     , h.Form
     , h.Menge
     , h.Einheit
FROM #RAW_HP h
OUTER APPLY (SELECT TOP 1 kd.Vorname, kd.Nachname
             FROM STAMM..VersichertenNr v
             JOIN STAMM..Kunden kd ON kd.KundenNr = v.KundenNr
             WHERE v.VersNr = h.VersichertenNr) k
WHERE h.PZN = @PZN
  AND h.Kurzname = @Kurzname
  AND h.Form = @Form
  AND h.Menge = @Menge
  AND h.Einheit = @Einheit
ORDER BY h.Abgabedatum, h.ApoIK, h.PIC
