-- EREZEPT..RezeptdatenPlus: Rezeptdaten mit der E-Rezept-Id (aus Rezeptdaten.ERezeptIdX, sonst aus ERezeptData)
IF OBJECT_ID('RezeptdatenPlus', 'V') IS NOT NULL
  DROP VIEW RezeptdatenPlus
GO
CREATE VIEW RezeptdatenPlus AS
SELECT
    R.*
  , COALESCE(NULLIF(R.ERezeptIdX, ''), D.ERezeptId) AS ERezeptId
FROM Rezeptdaten R
LEFT OUTER JOIN ERezeptData D ON
        D.ApoIK = R.ApoIK
    AND D.JJMM  = R.JJMM
    AND D.PIC   = R.PIC
GO
