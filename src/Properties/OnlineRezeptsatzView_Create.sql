-- TMPDB: Recherche-View ueber die Rezeptdaten einer Online-Portal-CSV-Datei, je Rezept eine Zeile mit den Positionen 1 bis 7
-- (PZN1..PZN7 usw., Betraege in Cent, TaxeAusgewiesen1..7 in Euro wie in APOABGLEICH..FlatRezepte); Abgabedatum als Text JJJJMMTT,
-- damit es sich in SmallDateTime wandeln laesst.
-- Namen von View und Tabellen werden vom Aufrufer ersetzt; der View-Name ist erst danach gueltig, daher per EXEC.
EXEC ('CREATE VIEW ###VIEW### AS
SELECT
    R.JJMM
  , R.PIC
  , R.ApoIK
  , R.MandantBereich1Stellig
  , R.TA1LfdNr
  , R.TA1RZ
  , R.AbrechnungsKZ
  , R.FKZ
  , R.KostentraegerIK
  , R.InterneKostentraegerNr
  , R.Abrechnungsart
  , R.LfdRechnungsNr
  , R.KassenNrVersAusweis
  , R.VersichertenNr
  , R.VersichertenNachname
  , R.VersichertenVorname
  , R.Geburtsdatum
  , R.Versichertenstatus1
  , R.Versichertenstatus24
  , R.Versichertenstatus5
  , R.BetriebsstaettenNr
  , R.ArztNr
  , R.IsVaendBedruckung
  , R.IsZahnarztKZ
  , R.GueltigBis
  , R.Ausstellungsdatum
  , CONVERT(char(8), R.Abgabedatum) AS Abgabedatum
  , R.Abgabedatum AS AbgabedatumYYYYMMDD
  , R.IsBVG
  , R.IsHilfsmittel
  , R.IsImpfstoff
  , R.IsSprStB
  , R.Begruendungspflicht
  , R.InterneApoNr
  , R.HauptApoIK
  , R.HauptApoInterneNr
  , R.GesamtZuzahlung
  , R.GesamtBrutto
  , R.IsGebuehrenfrei
  , R.IsGebuehrenpflichtig
  , R.IsNoctu
  , R.IsKZSonstige
  , R.IsKZUnfall
  , R.IsKZArbeitsunfall
  , R.IdStapel
  , R.Muster16ID
  , R.ERezeptIdX
  , IsNull(P1.PZN, 0) AS PZN1
  , IsNull(P2.PZN, 0) AS PZN2
  , IsNull(P3.PZN, 0) AS PZN3
  , IsNull(P4.PZN, 0) AS PZN4
  , IsNull(P5.PZN, 0) AS PZN5
  , IsNull(P6.PZN, 0) AS PZN6
  , IsNull(P7.PZN, 0) AS PZN7
  , IsNull(P1.Packungen, 0) AS Packungen1
  , IsNull(P2.Packungen, 0) AS Packungen2
  , IsNull(P3.Packungen, 0) AS Packungen3
  , IsNull(P4.Packungen, 0) AS Packungen4
  , IsNull(P5.Packungen, 0) AS Packungen5
  , IsNull(P6.Packungen, 0) AS Packungen6
  , IsNull(P7.Packungen, 0) AS Packungen7
  , CONVERT(money, IsNull(P1.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen1
  , CONVERT(money, IsNull(P2.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen2
  , CONVERT(money, IsNull(P3.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen3
  , CONVERT(money, IsNull(P4.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen4
  , CONVERT(money, IsNull(P5.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen5
  , CONVERT(money, IsNull(P6.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen6
  , CONVERT(money, IsNull(P7.TaxeAusgewiesen, 0)) / 100 AS TaxeAusgewiesen7
  , IsNull(P1.IsAutIdem, 0) AS IsAutIdem1
  , IsNull(P2.IsAutIdem, 0) AS IsAutIdem2
  , IsNull(P3.IsAutIdem, 0) AS IsAutIdem3
  , IsNull(P1.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant1
  , IsNull(P2.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant2
  , IsNull(P3.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant3
  , IsNull(P4.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant4
  , IsNull(P5.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant5
  , IsNull(P6.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant6
  , IsNull(P7.IsPackungsStatistikRelevant, 0) AS IsPackungsStatistikRelevant7
  , IsNull(P1.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant1
  , IsNull(P2.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant2
  , IsNull(P3.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant3
  , IsNull(P4.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant4
  , IsNull(P5.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant5
  , IsNull(P6.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant6
  , IsNull(P7.IsAuswertungsRelevant, 0) AS IsAuswertungsRelevant7
FROM ###REZ### R
LEFT OUTER JOIN ###POS### P1 ON P1.JJMM = R.JJMM AND P1.PIC = R.PIC AND P1.Stelle = 1
LEFT OUTER JOIN ###POS### P2 ON P2.JJMM = R.JJMM AND P2.PIC = R.PIC AND P2.Stelle = 2
LEFT OUTER JOIN ###POS### P3 ON P3.JJMM = R.JJMM AND P3.PIC = R.PIC AND P3.Stelle = 3
LEFT OUTER JOIN ###POS### P4 ON P4.JJMM = R.JJMM AND P4.PIC = R.PIC AND P4.Stelle = 4
LEFT OUTER JOIN ###POS### P5 ON P5.JJMM = R.JJMM AND P5.PIC = R.PIC AND P5.Stelle = 5
LEFT OUTER JOIN ###POS### P6 ON P6.JJMM = R.JJMM AND P6.PIC = R.PIC AND P6.Stelle = 6
LEFT OUTER JOIN ###POS### P7 ON P7.JJMM = R.JJMM AND P7.PIC = R.PIC AND P7.Stelle = 7
')
GO
