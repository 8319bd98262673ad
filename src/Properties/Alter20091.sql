-- Alter 20.0.9.1: Datensicherung/Datenrücksicherung erweitern um Zahlbeträge und HIMIGenehmigungAntrag
INSERT INTO Datensicherung (Catalog, TableName, TableBezeichnung, LetzteSicherung, IsChecked)
SELECT 'PFLHIMI', n.TableName, n.TableBezeichnung, NULL, 0
  FROM (VALUES ('Zahlbetraege', N'Pflegehilfsmittel-Zahlbeträge'),
               ('HIMIGenehmigungAntrag', N'Pflegehilfsmittel-Genehmigungen')) AS n (TableName, TableBezeichnung)
 WHERE NOT EXISTS (SELECT * FROM Datensicherung d WHERE d.TableName = n.TableName)
GO
