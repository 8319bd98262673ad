-- ApoKonfig einrichten (AlterDB.doDeployApoKonfigDBStructuren, läuft in STAMM): die Einstellungen je Apotheke, die
-- ApoKonfig und ApoKonfigParam lesen und schreiben; Spaltenfolge wie in ApoKonfigParam (INSERT ohne Spaltenliste).
-- TableDataViewIdentifiers, APOKONFIGLH, APOKONFIGHM und ApoKonfigMahnungsausdruck liest und schreibt diese Bibliothek nicht.
IF OBJECT_ID('ApoKonfig', 'U') IS NULL
CREATE TABLE ApoKonfig (
    ApoIK     INT          NOT NULL
  , FeldName  VARCHAR(64)  NOT NULL
  , FeldWert  VARCHAR(255) NOT NULL
  , FeldTyp   VARCHAR(10)  NOT NULL
)
GO
