-- Kunden-Akte: STAMM..Kunden anlegen, wo sie fehlt (AlterDB.doDeployKundenAkteDBStructures), mit den Spalten,
-- die Kunden liest und schreibt. KundenDokumMaster und KundenDokumDetails liest und schreibt diese Bibliothek nicht.
IF OBJECT_ID('Kunden', 'U') IS NULL
CREATE TABLE Kunden (
    KundenNr              INT           NOT NULL
  , Sex                   TINYINT       NULL
  , Titel                 NVARCHAR(15)  NULL
  , Vorname               NVARCHAR(30)  NULL
  , Nachname              NVARCHAR(30)  NULL
  , Strasse               NVARCHAR(40)  NULL
  , Plz                   NVARCHAR(10)  NULL
  , Ort                   NVARCHAR(40)  NULL
  , Telefon               NVARCHAR(30)  NULL
  , Fax                   NVARCHAR(30)  NULL
  , EMail                 NVARCHAR(50)  NULL
  , Geburtstag            SMALLDATETIME NULL
  , AnspNachname          NVARCHAR(30)  NULL
  , AnspVorname           NVARCHAR(30)  NULL
  , AnspTelefon           NVARCHAR(30)  NULL
  , Bemerkung             NVARCHAR(200) NULL
  , LastRezept            SMALLDATETIME NULL
  , IsAmLeben             BIT           NULL
  , AngelegtAm            DATETIME      NULL
  , AngelegtVon           INT           NULL
  , BearbeitetAm          DATETIME      NULL
  , BearbeitetVon         INT           NULL
  , ApothekenCardNr       BIGINT        NULL
  , IsHausApoModel        BIT           NULL
  , ZuzahlungBisJJJJMM    INT           NULL
  , IsEinwilligung        BIT           NULL
  , IsBeihilfeberechtigt  BIT           NULL
)
GO
