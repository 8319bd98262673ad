-- Alter 18.0.6.0: Umbenennung der Menüpunkte Blutzucker-Teststreifen Analyse und apoabgleich Bestandsabgleich
UPDATE Funktionen SET Bezeichnung = 'Blutzucker-Teststreifen Analyse' WHERE Bezeichnung = 'Blutzucker-Teststreifen'
UPDATE Funktionen SET Bezeichnung = 'apoabgleich Bestandsabgleich' WHERE Bezeichnung = 'apoabgleich'
GO
