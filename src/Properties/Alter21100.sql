-- Alter 26.11.0.0: Menüpunkte anpassen - die Menüpunkte, die AlterDB danach allen Benutzern freischaltet
-- (ClientOSKonfig 100005, ApothekenStammdaten 700016, Abrechnung->TaxCash/Kassenbewertung 900001/900002/900004)
INSERT INTO Funktionen (FuncNr, Bezeichnung)
SELECT n.FuncNr, n.Bezeichnung
  FROM (VALUES (100005, 'ClientOS-Konfiguration'),
               (700016, 'Apotheken-Stammdaten'),
               (900001, 'Abrechnung'),
               (900002, 'TaxCash'),
               (900004, 'Kassenbewertung')) AS n (FuncNr, Bezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Funktionen f WHERE f.FuncNr = n.FuncNr)
GO
