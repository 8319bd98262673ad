-- KUMUL (bzw. BENCH): ArztJahr aus ArztMonat summiert, ArztJahrVsVorJahr mit den Werten des Vorjahres (V_...); Plus zusaetzlich mit ATNP
IF OBJECT_ID('ArztJahrVsVorJahrPlus', 'V') IS NOT NULL
  DROP VIEW ArztJahrVsVorJahrPlus
GO
IF OBJECT_ID('ArztJahrVsVorJahr', 'V') IS NOT NULL
  DROP VIEW ArztJahrVsVorJahr
GO
IF OBJECT_ID('ArztJahr', 'V') IS NOT NULL
  DROP VIEW ArztJahr
GO
CREATE VIEW ArztJahr AS
SELECT
    M.Zeitraum / 100 + 2000 AS Jahr
  , M.Identifier
  , M.TypeOfKennzahl
  , sum(M.Rezeptanzahl) AS Rezeptanzahl
  , sum(M.GesamtBrutto) AS GesamtBrutto
  , sum(M.GesamtZuzahlung) AS GesamtZuzahlung
  , sum(M.Packungen) AS Packungen
  , sum(M.RohgewinnNetto) AS RohgewinnNetto
  , sum(M.Verordnungen) AS Verordnungen
  , sum(M.ATNP) AS ATNP
  , CASE WHEN IsNull(sum(M.Rezeptanzahl), 0) = 0 OR IsNull(sum(M.GesamtBrutto), 0) = 0 THEN NULL ELSE Round(CONVERT(real, sum(M.GesamtBrutto)) / CONVERT(real, sum(M.Rezeptanzahl)), 2) END AS Rezeptwert_Q
  , CASE WHEN IsNull(sum(M.Packungen), 0) = 0 OR IsNull(sum(M.RohgewinnNetto), 0) = 0 THEN NULL ELSE Round(CONVERT(real, sum(M.RohgewinnNetto)) / CONVERT(real, sum(M.Packungen)), 2) END AS ApoRohgewinnProPackung_Q
FROM ArztMonat M
GROUP BY
    M.Zeitraum / 100 + 2000
  , M.Identifier
  , M.TypeOfKennzahl
GO
CREATE VIEW ArztJahrVsVorJahr AS
SELECT
    A.Jahr
  , A.Identifier
  , A.TypeOfKennzahl
  , A.Rezeptanzahl
  , A.GesamtBrutto
  , A.GesamtZuzahlung
  , A.Packungen
  , A.RohgewinnNetto
  , A.Verordnungen
  , A.Rezeptwert_Q
  , A.ApoRohgewinnProPackung_Q
  , V.Rezeptanzahl AS V_Rezeptanzahl
  , V.GesamtBrutto AS V_GesamtBrutto
  , V.GesamtZuzahlung AS V_GesamtZuzahlung
  , V.Packungen AS V_Packungen
  , V.RohgewinnNetto AS V_RohgewinnNetto
  , V.Verordnungen AS V_Verordnungen
  , V.Rezeptwert_Q AS V_Rezeptwert_Q
  , V.ApoRohgewinnProPackung_Q AS V_ApoRohgewinnProPackung_Q
FROM ArztJahr A
LEFT OUTER JOIN ArztJahr V ON
        V.Identifier = A.Identifier
    AND V.TypeOfKennzahl = A.TypeOfKennzahl
    AND V.Jahr = A.Jahr - 1
GO
CREATE VIEW ArztJahrVsVorJahrPlus AS
SELECT
    A.Jahr
  , A.Identifier
  , A.TypeOfKennzahl
  , A.Rezeptanzahl
  , A.GesamtBrutto
  , A.GesamtZuzahlung
  , A.Packungen
  , A.RohgewinnNetto
  , A.Verordnungen
  , A.Rezeptwert_Q
  , A.ApoRohgewinnProPackung_Q
  , V.Rezeptanzahl AS V_Rezeptanzahl
  , V.GesamtBrutto AS V_GesamtBrutto
  , V.GesamtZuzahlung AS V_GesamtZuzahlung
  , V.Packungen AS V_Packungen
  , V.RohgewinnNetto AS V_RohgewinnNetto
  , V.Verordnungen AS V_Verordnungen
  , V.Rezeptwert_Q AS V_Rezeptwert_Q
  , V.ApoRohgewinnProPackung_Q AS V_ApoRohgewinnProPackung_Q
  , A.ATNP
  , V.ATNP AS V_ATNP
FROM ArztJahr A
LEFT OUTER JOIN ArztJahr V ON
        V.Identifier = A.Identifier
    AND V.TypeOfKennzahl = A.TypeOfKennzahl
    AND V.Jahr = A.Jahr - 1
GO
