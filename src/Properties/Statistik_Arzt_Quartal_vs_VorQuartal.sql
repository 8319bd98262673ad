-- KUMUL (bzw. BENCH): ArztQuartal aus ArztMonat summiert, ArztQuartalVsVorQuartal mit den Werten des Vorquartals (V_...); Plus zusaetzlich mit ATNP
IF OBJECT_ID('ArztQuartalVsVorQuartalPlus', 'V') IS NOT NULL
  DROP VIEW ArztQuartalVsVorQuartalPlus
GO
IF OBJECT_ID('ArztQuartalVsVorQuartal', 'V') IS NOT NULL
  DROP VIEW ArztQuartalVsVorQuartal
GO
IF OBJECT_ID('ArztQuartal', 'V') IS NOT NULL
  DROP VIEW ArztQuartal
GO
CREATE VIEW ArztQuartal AS
SELECT
    M.Zeitraum / 100 + 2000 AS Jahr
  , (M.Zeitraum % 100 - 1) / 3 + 1 AS Quartal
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
  , (M.Zeitraum % 100 - 1) / 3 + 1
  , M.Identifier
  , M.TypeOfKennzahl
GO
CREATE VIEW ArztQuartalVsVorQuartal AS
SELECT
    A.Jahr
  , A.Quartal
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
FROM ArztQuartal A
LEFT OUTER JOIN ArztQuartal V ON
        V.Identifier = A.Identifier
    AND V.TypeOfKennzahl = A.TypeOfKennzahl
    AND V.Jahr = CASE WHEN A.Quartal = 1 THEN A.Jahr - 1 ELSE A.Jahr END
    AND V.Quartal = CASE WHEN A.Quartal = 1 THEN 4 ELSE A.Quartal - 1 END
GO
CREATE VIEW ArztQuartalVsVorQuartalPlus AS
SELECT
    A.Jahr
  , A.Quartal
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
FROM ArztQuartal A
LEFT OUTER JOIN ArztQuartal V ON
        V.Identifier = A.Identifier
    AND V.TypeOfKennzahl = A.TypeOfKennzahl
    AND V.Jahr = CASE WHEN A.Quartal = 1 THEN A.Jahr - 1 ELSE A.Jahr END
    AND V.Quartal = CASE WHEN A.Quartal = 1 THEN 4 ELSE A.Quartal - 1 END
GO
