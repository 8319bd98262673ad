-- eManager, Reiter Handlung empfohlen -> Zusätzliche Hinweise: Detaildaten der E-Rezepte mit Status Hinweis (6)
-- und Hinweis-Meldungen, nicht storniert und nicht in Vorprüfung; nach E-Rezept-Id sortiert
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
FROM ###GRUNDDATEN###
WHERE StatusId = 6 AND ZustandId NOT IN (6, 7) AND Art = 'Hinweis'
ORDER BY ERezeptId, Stelle, ChargenNr, ChargenPos
