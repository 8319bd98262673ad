-- eManager: Detaildaten (je Position) aus den Grunddaten, nach E-Rezept-Id sortiert;
-- die Bedingung des Reiters wird als WHERE-Klausel eingesetzt und spricht die Grunddaten als g an
WITH g AS (SELECT * FROM ###GRUNDDATEN###)
SELECT ERezeptId
     , Statustext
     , Zustandtext
     , Art
     , JJMM
     , PIC
     , Stelle
     , ChargenNr
     , ChargenPos
     , StatusId
     , ZustandId
     , PZN
     , Packungen
     , Faktordezimal
     , EinzelTaxe
     , Zuzahlung
     , VersichertenNr
     , KostentraegerIK AS KostentreagerIK
     , BetriebsstaettenNr
     , ArztNr
     , Geburtsdatum
     , Abgabedatum
     , Ausstellungsdatum
     , EinreichungsDatum
     , SignierungsDatum
     , QuittungsDatum
     , Auge
     , CustomZustand
FROM g ###WHERE###
ORDER BY ERezeptId, Stelle, ChargenNr, ChargenPos
