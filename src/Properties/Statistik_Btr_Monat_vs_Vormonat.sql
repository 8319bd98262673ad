-- KUMUL (bzw. BENCH): Monatswerte BtrMonat mit den Werten des Vormonats (V_...); Plus zusaetzlich mit ATNP
IF OBJECT_ID('BtrMonatVsVorMonatPlus', 'V') IS NOT NULL
  DROP VIEW BtrMonatVsVorMonatPlus
GO
IF OBJECT_ID('BtrMonatVsVorMonat', 'V') IS NOT NULL
  DROP VIEW BtrMonatVsVorMonat
GO
CREATE VIEW BtrMonatVsVorMonat AS
SELECT
    M.Zeitraum / 100 + 2000 AS Jahr
  , M.Zeitraum % 100 AS Monat
  , M.Identifier
  , M.TypeOfKennzahl
  , M.Rezeptanzahl
  , M.GesamtBrutto
  , M.GesamtZuzahlung
  , M.Packungen
  , M.RohgewinnNetto
  , M.Verordnungen
  , CASE WHEN IsNull(M.Rezeptanzahl, 0) = 0 OR IsNull(M.GesamtBrutto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, M.GesamtBrutto) / CONVERT(real, M.Rezeptanzahl), 2) END AS Rezeptwert_Q
  , CASE WHEN IsNull(M.Packungen, 0) = 0 OR IsNull(M.RohgewinnNetto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, M.RohgewinnNetto) / CONVERT(real, M.Packungen), 2) END AS ApoRohgewinnProPackung_Q
  , V.Rezeptanzahl AS V_Rezeptanzahl
  , V.GesamtBrutto AS V_GesamtBrutto
  , V.GesamtZuzahlung AS V_GesamtZuzahlung
  , V.Packungen AS V_Packungen
  , V.RohgewinnNetto AS V_RohgewinnNetto
  , V.Verordnungen AS V_Verordnungen
  , CASE WHEN IsNull(V.Rezeptanzahl, 0) = 0 OR IsNull(V.GesamtBrutto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, V.GesamtBrutto) / CONVERT(real, V.Rezeptanzahl), 2) END AS V_Rezeptwert_Q
  , CASE WHEN IsNull(V.Packungen, 0) = 0 OR IsNull(V.RohgewinnNetto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, V.RohgewinnNetto) / CONVERT(real, V.Packungen), 2) END AS V_ApoRohgewinnProPackung_Q
FROM BtrMonat M
LEFT OUTER JOIN BtrMonat V ON
        V.Identifier = M.Identifier
    AND V.TypeOfKennzahl = M.TypeOfKennzahl
    AND V.Zeitraum = CASE WHEN M.Zeitraum % 100 = 1 THEN M.Zeitraum - 89 ELSE M.Zeitraum - 1 END
GO
CREATE VIEW BtrMonatVsVorMonatPlus AS
SELECT
    M.Zeitraum / 100 + 2000 AS Jahr
  , M.Zeitraum % 100 AS Monat
  , M.Identifier
  , M.TypeOfKennzahl
  , M.Rezeptanzahl
  , M.GesamtBrutto
  , M.GesamtZuzahlung
  , M.Packungen
  , M.RohgewinnNetto
  , M.Verordnungen
  , CASE WHEN IsNull(M.Rezeptanzahl, 0) = 0 OR IsNull(M.GesamtBrutto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, M.GesamtBrutto) / CONVERT(real, M.Rezeptanzahl), 2) END AS Rezeptwert_Q
  , CASE WHEN IsNull(M.Packungen, 0) = 0 OR IsNull(M.RohgewinnNetto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, M.RohgewinnNetto) / CONVERT(real, M.Packungen), 2) END AS ApoRohgewinnProPackung_Q
  , V.Rezeptanzahl AS V_Rezeptanzahl
  , V.GesamtBrutto AS V_GesamtBrutto
  , V.GesamtZuzahlung AS V_GesamtZuzahlung
  , V.Packungen AS V_Packungen
  , V.RohgewinnNetto AS V_RohgewinnNetto
  , V.Verordnungen AS V_Verordnungen
  , CASE WHEN IsNull(V.Rezeptanzahl, 0) = 0 OR IsNull(V.GesamtBrutto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, V.GesamtBrutto) / CONVERT(real, V.Rezeptanzahl), 2) END AS V_Rezeptwert_Q
  , CASE WHEN IsNull(V.Packungen, 0) = 0 OR IsNull(V.RohgewinnNetto, 0) = 0 THEN NULL ELSE Round(CONVERT(real, V.RohgewinnNetto) / CONVERT(real, V.Packungen), 2) END AS V_ApoRohgewinnProPackung_Q
  , M.ATNP
  , V.ATNP AS V_ATNP
FROM BtrMonat M
LEFT OUTER JOIN BtrMonat V ON
        V.Identifier = M.Identifier
    AND V.TypeOfKennzahl = M.TypeOfKennzahl
    AND V.Zeitraum = CASE WHEN M.Zeitraum % 100 = 1 THEN M.Zeitraum - 89 ELSE M.Zeitraum - 1 END
GO
