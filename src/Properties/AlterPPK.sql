-- STAMM..PrivatePublicKeys für 4K-RSA-Schlüssel (PrivatePublicKey.AlterTablePPKTo4KRSAKeys).
-- Die Schlüssel stehen verschlüsselt als Base64 darin: PuK bis 2000, PrK bis 8000 Zeichen.
ALTER TABLE PrivatePublicKeys ALTER COLUMN PuK VARCHAR(2000) NOT NULL
GO
ALTER TABLE PrivatePublicKeys ALTER COLUMN PrK VARCHAR(8000) NOT NULL
GO
