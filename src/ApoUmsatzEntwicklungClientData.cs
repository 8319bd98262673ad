/*
 * Loads sales key figures (prescription count, gross, co-payment, packs, net gross profit,
 * prescriptions and two per-unit quotients) for one pharmacy, a group of pharmacies or a named
 * benchmark from SQL Server, per month, quarter or year, and returns them as a DataView sorted by
 * Periode descending. getDataView runs the query from getSQLStatement and turns each row into an
 * ApothekenAuswertSatz held in a per-instance dictionary keyed by Periode. It derives each
 * period's percent change against the same period one year earlier and copies the results into the
 * table built by getNewTable. For a single pharmacy, doFillBenchmarksTable then adds benchmark
 * absolute values and percent gaps per benchmark prefix into the same rows, over the same open
 * connection. doVorjahrAnpassen can run afterwards on a quarter or year view: it reloads months
 * through getDataView and rewrites the percent columns of one row from month sums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;


namespace De.BradeFen.CommonLib.Objects
{
  /// <summary>
  /// Die relevanten Kennzahlen fuer eine einzelne Apotheke oder eine Gruppe von
  /// Apotheken; umgewandelt in ein ApothekenUmsatzEntwicklung-Array, das dann im
  /// ApothekenGruppenUmsatzInformationsClient angezeigt werden kann
  /// </summary>
  public class ApoUmsatzEntwicklungClientData
  {
    #region Konstanten

    #region Definition der Benchmark-Spalten

    /// <summary>
    /// Measure names walked by doFillBenchmarksTable and doVorjahrAnpassen through the instance
    /// list benchColumnsAL, so changing that list changes which measures are processed. Each name
    /// must equal a column alias in the SQL queries and a column in getNewTable, and each prefix
    /// plus name plus "_ABS" or "_P" must exist there too, or the DataRow indexer throws.
    /// doVorjahrAnpassen leaves the two entries ending in "_Q" out of its benchmark recomputation.
    /// </summary>
    private static readonly string[] BENCHMARK_COLUMNS = {
	    "Rezeptanzahl"
	  , "GesamtBrutto"
	  , "GesamtZuzahlung"
	  , "Packungen"
	  , "RohgewinnNetto"
	  , "Verordnungen"
    , "Rezeptwert_Q"
    , "ApoRohgewinnProPackung_Q"
      };

    /// <summary>
    /// Spalten des Benchmarks, die berechnet werden können
    /// </summary>
    public ArrayList benchColumnsAL = new ArrayList(BENCHMARK_COLUMNS);

    #endregion

    #region Trennzeichen fuer ZeitraumDetailText

    /// <summary>
    /// Joins the lines of the generated SQL; SQL Server reads the newline as whitespace, so it only
    /// keeps keywords and expressions from running together.
    /// </summary>
    private const String NL = "\n"; // new line

    #endregion

    #region TMP_Table

    private static readonly String TMP_TABLE = "#ApoUmsatzEntwicklung";

    #endregion

    #region

    /// <summary>
    /// Picks a String.Format pattern for a result column. Names ending in "_ABS" that hold
    /// "_Rezeptanzahl_", "_Packungen_" or "_Verordnungen_" after position 0 get a grouped whole
    /// number, other "_ABS" names get a currency format, and every other name gets a two-decimal
    /// number with a percent sign. Example: "B_BU_Packungen_ABS" finds "_Packungen_" at index 4 and
    /// returns "{0:#,0}"; "B_BU_GesamtBrutto_ABS" returns "{0:c}"; "P_GesamtBrutto" returns
    /// "{0:n2}%". A null name throws.
    /// </summary>
    public static string getCustomFormatStringForFieldName(string fieldName) {
      if (fieldName.EndsWith("_ABS")) {
        // The snippets carry underscores on both sides, so only prefixed names match; a bare
        // "Packungen_ABS" has no leading underscore and falls through to the currency format.
        if (fieldName.IndexOf(SNIPPED_Rezeptanzahl_) > 0 ||
            fieldName.IndexOf(SNIPPED_Packungen_) > 0 ||
            fieldName.IndexOf(SNIPPED_Verordnungen_) > 0)
        {
          return "{0:#,0}";
        }
        else
        {
          return "{0:c}";
        }
      }
      else
      {
        return "{0:n2}%";
      }

    }

    #endregion

    #region Zeitraum

    /// <summary>
    /// Codes for the typeOfZeitraum parameters. getDataView and doVorjahrAnpassen reject any other
    /// value with UngueltigerTypeOfZeitraumException, and the query builders branch on these three.
    /// </summary>
    public const byte TYPE_OF_ZEITRAUM_MONAT = 0;
    public const byte TYPE_OF_ZEITRAUM_QUARTAL = 1;
    public const byte TYPE_OF_ZEITRAUM_JAHR = 2;

    /// <summary>
    /// ZEITRAUM_JAHR also serves as the name of the "Jahr" column, both when reading the query
    /// result and in getNewTable and setDataRow, so its text must stay equal to the SQL alias.
    /// </summary>
    public const string ZEITRAUM_MONAT = "Monat";
    public const string ZEITRAUM_QUARTAL = "Quartal";
    public const string ZEITRAUM_JAHR = "Jahr";

    #endregion

    #region Snippets

    // fuer Datenbank-Spaltenname
    private const String SNIPPED_Rezeptanzahl_ = "_Rezeptanzahl_";
    private const String SNIPPED_Packungen_ = "_Packungen_";
    private const String SNIPPED_Verordnungen_ = "_Verordnungen_";

    #endregion

    #region Spaltennamen

    #region Spaltennamen, die in ApothekenUmsatzEntwicklungClientData verwendet werden

    /// <summary>
    /// Column names shared by the SQL aliases, the reader lookups in getDataView and the columns of
    /// getNewTable; the same eight names appear in BENCHMARK_COLUMNS.
    /// </summary>
    private const String COLUMN_REZEPTANZAHL = "Rezeptanzahl";
    private const String COLUMN_GESAMTBRUTTO = "GesamtBrutto";
    private const String COLUMN_GESAMTZUZAHLUNG = "GesamtZuzahlung";
    private const String COLUMN_PACKUNGEN = "Packungen";
    private const String COLUMN_ROHGEWINNNETTO = "RohgewinnNetto";
    private const String COLUMN_VERORDNUNGEN = "Verordnungen";
    private const String COLUMN_REZEPTWERT_Q = "Rezeptwert_Q";
    private const String COLUMN_APOROHGEWINNPROPACKUNG_Q = "ApoRohgewinnProPackung_Q";

    #endregion

    #endregion

    #endregion

    #region Attribute

    private readonly string bezeichnung;

    /// <summary>
    /// In diesem Attribut wird der Identifier des Benchmarks gespeichert;
    /// es wird nur fuer einen Benchmark benutzt - ansonsten ist es unbesetzt
    /// </summary>
    private string benchmarkName;

    /// <summary>
    /// In diesem Attribut wird abgelegt, ob die Daten zu einem Benchmark oder
    /// einer oder mehreren Apotheken gehoeren
    /// </summary>
    private bool isBenchmark;

    /// <summary>
    /// In diesem Attribut wird abgelegt, ob die Daten zu einer einzelnen Apotheke
    /// gehoeren
    /// </summary>
    private bool isEinzelApotheke;

    /// <summary>
    /// In diesem Attribut wird abgelegt, ob die Daten zu einer Gruppe von Apotheken
    /// gehoeren
    /// </summary>
    private bool isApothekenGruppe;

    /// <summary>
    /// Liste der Apotheken-Stammdatensaetze, die zu der Gruppe gehoeren
    /// </summary>
    private readonly Apotheke[] apotheken;

    /// <summary>
    /// Enthaelt das Kennzeichen der Region des Gebietes, in dem die (erste) Apotheke
    /// liegt; bei einem Benchmark ist es null
    /// </summary>
    private readonly string regionKZ;

    /// <summary>
    /// Falls isEinzelApotheke true ist, enthaelt das Attribut die Bezeichnung des
    /// Bundeslandes, in dem die Apotheke liegt;
    /// ansonsten ist es null
    /// </summary>
    private readonly string bundeslandDerApotheke;

    #endregion

    #region Konstruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="apotheken">
    /// die Apotheken-Stammdatensaetze, die zu den Apotheken gehoeren, die angezeigt
    /// oder in ein Tabellenblatt exportiert werden sollen
    /// </param>
    /// <param name="bezeichnung">
    /// die Bezeichnung der Apotheke
    /// </param>
    public ApoUmsatzEntwicklungClientData
      ( 
      Apotheke[] apotheken
      , string bezeichnung
      )
    {
      // The array is kept by reference and must hold at least one pharmacy. Element 0 is read for
      // the region code, so an empty array throws IndexOutOfRangeException and null throws
      // NullReferenceException.
      this.apotheken = apotheken;
      this.bezeichnung = bezeichnung;

      this.regionKZ = apotheken[0].getRegionCode();

      this.isBenchmark = false;
      // One pharmacy makes an individual view and two or more make a group; only an individual
      // view gets benchmark columns in getDataView.
      this.isApothekenGruppe = apotheken.Length > 1;
      this.isEinzelApotheke = (apotheken.Length == 1);

      // Only a single pharmacy records its Bundesland; groups leave bundeslandDerApotheke null.
      if (this.isEinzelApotheke)
      {
        this.regionKZ = apotheken[0].getRegionCode();
        this.bundeslandDerApotheke = apotheken[0].BundeslandName;
      }
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="benchmarkName">
    /// der Identifier des Benchmarks
    /// </param>
    /// <param name="bezeichnung">
    /// die Bezeichnung des Benchmarks
    /// </param>
    public ApoUmsatzEntwicklungClientData
      ( 
      string benchmarkName,
      string bezeichnung
      )
    {
      // A benchmark instance has no pharmacies, region or Bundesland. Apotheken stays null, so
      // doVorjahrAnpassen does nothing for it, and isEinzelApotheke stays false, so getDataView
      // adds no benchmark columns.
      this.benchmarkName = benchmarkName;
      this.bezeichnung = bezeichnung;

      this.isBenchmark = true;
    }

    #endregion

    #region Getter und Setter

    /// <summary>
    /// Returns the constructor's array itself, not a copy, so callers see and can change the same
    /// elements.
    /// </summary>
    public Apotheke[] Apotheken
    {
      get { return this.apotheken; }
    }

    public string Bezeichnung
    {
      get { return this.bezeichnung; }
    }

    public bool IsBenchmark
    {
      get { return this.isBenchmark; }
    }

    public bool IsApothekengruppe
    {
      get { return this.isApothekenGruppe; }
    }

    public bool IsEinzelApotheke
    {
      get { return this.isEinzelApotheke; }
    }

    /// <summary>
    /// kann nur verwendet werden, wenn der Parameter 'isBenchmark' auf 'true' gesetzt ist,
    /// ansonsten ist das Ergebnis 'null'
    /// </summary>
    public String BenchmarkName
    {
      get { return this.benchmarkName; }
    }

    #endregion

    #region Hilfsmethoden

    /// <summary>
    /// wenn diese Klasse eine Benchmark repraesentiert, wird als Liste in einer
    /// SQL-'in'-Bedingung der Identifier des Benchmarks zurueckgeliefert;
    ///
    /// ansonsten wird hier eine SQL-'in'-Bedingung zurueckgeliefert, in der die
    /// Liste von Apotheken enthalten ist, die zu diesem gruppierten Datensatz
    /// gehoert
    /// </summary>
    /// <returns>
    /// SQL-'in'-Bedingung, die die IKs oder den Identifier des Benchmarks enthaelt
    /// </returns>
    private String getIdentifiers()
    {
      // Benchmark
      if (this.isBenchmark) {
        // Returns a single quoted SQL literal for the IN list. Embedded quotes are doubled and
        // null becomes an empty literal; for example, A'B yields 'A''B'.
        return "'" + (this.benchmarkName ?? "").Replace("'", "''") + "'";
      }
     
      // einzelne Apotheke oder Gruppe
      return Tools.getStringSqlInClauseFromApothekenArray(this.apotheken);
    }

    #endregion
    
    /// <summary>
    /// Liefert zu dem uebergebenen 'fieldName' den zugehoerigen Prozent-Wert-Fieldname (Prozent) bzw.
    /// den zugehoerigen ABS-Wert-Fieldname (Chars) zurueck.
    ///
    /// Es wird davon ausgegogen, dass die Spaltenstruktur der Tabelle der APOUmsatzEntwicklungsInformation dem
    /// uebergebenen 'fieldName' entspricht!
    /// </summary>
    /// <param name="fieldName">FieldName des Prozentwertes bzw. Absolutwertes</param>
    /// <returns>FieldName der Prozent- bzw. ABS-Absolutwertespalte</returns>
    public static string getKorrospondierendenFieldNameForFieldName(string fieldName)
    {
      // Name pairs follow a suffix rule: a "_P" name maps to itself, an "_ABS" name maps to the
      // same name without the four-character suffix, and any other name maps to the name plus
      // "_ABS". Example: "B_RE_Packungen" gives "B_RE_Packungen_ABS", and that gives
      // "B_RE_Packungen" back.
      if (fieldName.EndsWith("_P"))
      { return fieldName; }
      else if (fieldName.EndsWith("_ABS"))
      {
        return fieldName.Substring(0, fieldName.Length - 4);
      }
      else
      {
        return fieldName + "_ABS";
      }
    }

    /// <summary>
    /// Betrachtet den uebergebenen "FieldName", ob es eine Wert der Vergleichsgruppe betrifft
    /// </summary>
    /// <param name="fieldName">FieldName, der untersucht werden soll</param>
    /// <returns>true - der Wert ist ein Wert der Vergleichsgruppe, sonst false.</returns>
    public static bool isBenchmarkFieldName(string fieldName)
    { return fieldName.StartsWith("B_"); }

    /// <summary>
    /// Untersucht den uebergebenen "FieldName", ob der "FieldName" eine Kategorie-
    /// vergleichswert betrifft.
    /// </summary>
    /// <param name="fieldName">FieldName des zuuntersuchenden Wertes</param>
    /// <returns>
    /// True - es ist ein Kategorie-Vergleichswert, 'false' der Wert ist kein 
    /// Kategorie-Vergleichswert
    /// </returns>
    public static bool isKategorieFieldName(string fieldName)
    { return fieldName.StartsWith("B_K"); }


    #region schreibweise des Bechnmark-Identifiers

    /// <summary>
    /// liefert zu dem uebergebenen Benchmark-Prefix den Identifier des Benchmarks,
    /// der zu dieser Apotheke gehoert
    /// </summary>
    /// <returns>
    /// zu benutzender Benchmark-Identifier
    /// </returns>
    private String getBenchmarkIdentifier(String benchmarkPrefix)
    {
      // Only doFillBenchmarksTable calls this, and it runs for a single pharmacy, so the
      // constructor has set bundeslandDerApotheke. A Bundesland prefix yields the Bundesland name,
      // a region prefix yields "Region " plus the region code, and an ApoKlassen prefix yields the
      // value from ApothekenBenchmark. The result is bound as the @Identifier query parameter.
      String mBenchmarkIdentifier;

      if (ApothekenBenchmark.isBundeslandIdentifier(benchmarkPrefix)) {
        mBenchmarkIdentifier = this.bundeslandDerApotheke;
      }
      else if (ApothekenBenchmark.isRegionIdentifier(benchmarkPrefix)) {
        mBenchmarkIdentifier = "Region " + this.regionKZ;
      }
      else if (ApothekenBenchmark.isApoKlassenIdentifier(benchmarkPrefix)) {
        mBenchmarkIdentifier = ApothekenBenchmark.getApoKlassenIdentifier(benchmarkPrefix);
      }
      else {
        // Any other prefix aborts the whole benchmark fill, and with it getDataView, because
        // nothing on the way catches the exception.
        throw new Exception("Unbekannter Benchmark Identifier: " + benchmarkPrefix);
      }

      return mBenchmarkIdentifier;
    }

    #endregion

    #region Hilfsklasse ANSATZ

    /// <summary>
    /// One period of query results: the key figures plus, for each, a P_ value holding the percent
    /// change against the same period a year earlier, left at 0 when it cannot be computed.
    /// </summary>
    public class ApothekenAuswertSatz 
    {
      public ApothekenAuswertSatz
      (
      int jahr, int zeitraumDetailZahl, String zeitraumDetailText, int periode, String periodeText,
      int rezeptanzahl, double p_Rezeptanzahl,
      double gesamtBrutto, double p_GesamtBrutto,
      double gesamtZuzahlung, double p_GesamtZuzahlung,
      int packungen, double p_Packungen,
      double rohgewinnNetto, double p_RohgewinnNetto,
      int verordnungen, double p_Verordnungen, 
      double rezeptwert_Q, double p_Rezeptwert_Q,
      double apoRohgewinnProPackung_Q, double p_ApoRohgewinnProPackung_Q 
       )
      {
        this.Jahr = jahr;
        this.ZeitraumDetailZahl = zeitraumDetailZahl;
        this.ZeitraumDetailText = zeitraumDetailText;
        this.Periode = periode;
        this.PeriodeText = periodeText;

        this.Rezeptanzahl = rezeptanzahl;
        this.P_Rezeptanzahl = p_Rezeptanzahl;
        this.GesamtBrutto = gesamtBrutto;
        this.P_GesamtBrutto = p_GesamtBrutto;
        this.GesamtZuzahlung = gesamtZuzahlung;
        this.P_GesamtZuzahlung = p_GesamtZuzahlung;
        this.Packungen = packungen;
        this.P_Packungen = p_Packungen;
        this.RohgewinnNetto = rohgewinnNetto;
        this.P_RohgewinnNetto = p_RohgewinnNetto;
        this.Verordnungen = verordnungen;
        this.P_Verordnungen = p_Verordnungen;
         this.Rezeptwert_Q = rezeptwert_Q;
         this.P_Rezeptwert_Q = p_Rezeptwert_Q;
         this.ApoRohgewinnProPackung_Q = apoRohgewinnProPackung_Q;
         this.P_ApoRohgewinnProPackung_Q = p_ApoRohgewinnProPackung_Q;
      }

      /// <summary>
      /// Periode comes straight from the query; it is also the dictionary key, the value rows are
      /// looked up by and the sort column of the returned view.
      /// </summary>
      public int Jahr { get; set; }
      public int ZeitraumDetailZahl { get; set; }
      public String ZeitraumDetailText { get; set; }
      public int Periode { get; set; }
      public String PeriodeText { get; set; }
      public int Rezeptanzahl { get; set; }
      public double P_Rezeptanzahl { get; set; }
      public double GesamtBrutto { get; set; }
      public double P_GesamtBrutto { get; set; }
      public double GesamtZuzahlung { get; set; }
      public double P_GesamtZuzahlung { get; set; }
      public int Packungen { get; set; }
      public double P_Packungen { get; set; }
      public double RohgewinnNetto { get; set; }
      public double P_RohgewinnNetto { get; set; }
      public int Verordnungen { get; set; }
      public double P_Verordnungen { get; set; }
      public double Rezeptwert_Q { get; set; }
      public double P_Rezeptwert_Q { get; set; }
      public double ApoRohgewinnProPackung_Q { get; set; }
      public double P_ApoRohgewinnProPackung_Q { get; set; }
    }

    /// <summary>
    /// Collects the rows of one getDataView call keyed by Periode, so that a row can find its
    /// prior-year partner by key. getDataView empties it in its finally block, which stops a second
    /// call on the same instance from failing on duplicate keys. Concurrent calls on one instance
    /// share this dictionary.
    /// </summary>
    private Dictionary<int, ApothekenAuswertSatz> apothekenAuswertSatzDIC = new Dictionary<int, ApothekenAuswertSatz>(); 

    #endregion

    #region getDataView und Hilfsmethoden

    #region getDataView
    /// <summary>
    /// zur Bearbeitung in einem DataGrid wird hier die Tabelle der einzelnen Informationen
    /// erstellt und als DataView zurueckgeliefert; jeder Apotheke bzw. jede Gruppe von
    /// Apotheken wird dabei eine DataView zugeordnet
    /// </summary>
    /// <returns>
    /// Tabelle mit den Informationen als DataView
    /// </returns>
    public DataView getDataView(byte typeOfKennzahl, byte typeOfZeitraum, int vonPeriode, int bisPeriode)
    {
      // Both start as null so the finally block can tell which resources were opened before a
      // failure.
      SqlConnection sqlConnection = null;
      SqlDataReader reader = null;

      // pruefe auf gueltigen TypeOfKennzahl (BTM, Misbr, FZ)
      Kennzahlen.pruefeTypeOfKennzahl(typeOfKennzahl);

      // The period type is checked before any connection is opened; getSQLStatement and
      // doFillBenchmarksTable build no query for other values and depend on this check.
      switch (typeOfZeitraum) {
        case TYPE_OF_ZEITRAUM_MONAT:
        case TYPE_OF_ZEITRAUM_QUARTAL:
        case TYPE_OF_ZEITRAUM_JAHR:
          // ok
          break;
        default:
          // Fehler
          throw new UngueltigerTypeOfZeitraumException("Unbekannter TypeOfZeitraum: " + typeOfZeitraum.ToString());
      }

      try {
        #region Pruefungen und Datenbankverbindung aufbauen

        // Tabelle ApoMonat in Catalog BENCH oder in KUMULATIV ?
        if (this.isBenchmark)
        {
          // Benchmark figures are read from the BENCH catalog and pharmacy figures from the KUMUL
          // catalog. doFillBenchmarksTable reuses the KUMUL connection and reaches the benchmark
          // tables through Bench.. qualified names.
          sqlConnection = DBWork.getConnectionForCatalogBENCH();
        }
        else
        {
          sqlConnection = DBWork.getConnectionForCatalogKUMUL();
        }

        sqlConnection.Open();

        #endregion

        #region Daten der Apotheke sammeln

        // die Daten aller Apotheken der Gruppe werden zu einem Basis-Datenbestand
        // aufsummiert
        SqlCommand sqlCommand = sqlConnection.CreateCommand();
        // The query returns one grouped row per period in ascending Periode order. The
        // year-over-year step below depends on that order, because a period can only find its
        // predecessor once that row has been added.
        sqlCommand.CommandText = getSQLStatement(typeOfKennzahl, typeOfZeitraum, vonPeriode, bisPeriode);
        reader = sqlCommand.ExecuteReader();

        while (reader.Read())
        {
          // Field names must match the aliases in getSQLStatement; the money measures are read
          // through getDecimalField and converted to double.
          int jahr = Tools.getIntField(reader, ZEITRAUM_JAHR);
          int zeitraumDetailZahl = Tools.getIntField(reader, "ZeitraumDetailZahl");
          String zeitraumDetailText = Tools.getStringField(reader, "ZeitraumDetailText");
          int periode = Tools.getIntField(reader, "Periode");
          String periodeText = Tools.getStringField(reader, "PeriodeText");
          int rezeptanzahl = Tools.getIntField(reader, COLUMN_REZEPTANZAHL);
          double gesamtBrutto = (double) Tools.getDecimalField(reader, COLUMN_GESAMTBRUTTO);
          double gesamtZuzahlung = (double) Tools.getDecimalField(reader, COLUMN_GESAMTZUZAHLUNG);
          int packungen = Tools.getIntField(reader, COLUMN_PACKUNGEN);
          double rohgewinnNetto = (double)Tools.getDecimalField(reader, COLUMN_ROHGEWINNNETTO);
          int verordnungen = Tools.getIntField(reader, COLUMN_VERORDNUNGEN);
          double rezeptwert_Q = Tools.getDoubleField(reader, COLUMN_REZEPTWERT_Q);
          double apoRohgewinnProPackung_q = Tools.getDoubleField(reader, COLUMN_APOROHGEWINNPROPACKUNG_Q);

          // dicKey is the Periode of the same period one year earlier. Month: Jahr 2023 and month
          // 5 give 202205, the Periode of that month; quarter: Jahr 2023 and quarter 2 give 20222;
          // year: 2023 gives 2022.
          int dicKey = 0;
          switch (typeOfZeitraum) {
            case TYPE_OF_ZEITRAUM_MONAT:
              dicKey = ((jahr - 1) * 100) + zeitraumDetailZahl;
              break;
            case TYPE_OF_ZEITRAUM_QUARTAL:
              dicKey = ((jahr - 1) * 10) + zeitraumDetailZahl;
              break;
            case TYPE_OF_ZEITRAUM_JAHR:
              dicKey = (jahr - 1);
              break;
          }
          // All percent values start at 0 and stay 0 when there is no prior-year row or when
          // either value is not positive.
          ApothekenAuswertSatz apothekenAuswertSatz = new ApothekenAuswertSatz(
              jahr, zeitraumDetailZahl, zeitraumDetailText, periode, periodeText, 
              rezeptanzahl, 0, 
              gesamtBrutto, 0, 
              gesamtZuzahlung, 0, 
              packungen, 0,
              rohgewinnNetto, 0,
              verordnungen, 0,
              rezeptwert_Q, 0,
              apoRohgewinnProPackung_q, 0);
          // Vorjahreszeitraum in den vorhandenen Daten suchen, um den Prozentwert zu berechnen
          ApothekenAuswertSatz testAuswertSatz;
          if (this.apothekenAuswertSatzDIC.TryGetValue(dicKey, out testAuswertSatz))
          {
            // Both sides must be positive; this avoids dividing by zero and skips periods with
            // missing or negative figures.
            if (rezeptanzahl > 0 && testAuswertSatz.Rezeptanzahl > 0)
            {
              // Percent change rounded to two places: 120 prescriptions now against 100 a year
              // earlier gives 120*100/100-100 = 20.00, and 90 against 100 gives -10.00.
              apothekenAuswertSatz.P_Rezeptanzahl = Tools.round((rezeptanzahl *100.00) / testAuswertSatz.Rezeptanzahl - 100, 2);
            }
            if (gesamtBrutto > 0 && testAuswertSatz.GesamtBrutto > 0)
            {
              apothekenAuswertSatz.P_GesamtBrutto = Tools.round((gesamtBrutto * 100.00) / testAuswertSatz.GesamtBrutto - 100, 2);
            }
            if (gesamtZuzahlung > 0 && testAuswertSatz.GesamtZuzahlung > 0)
            {
              apothekenAuswertSatz.P_GesamtZuzahlung = Tools.round((gesamtZuzahlung * 100.00) / testAuswertSatz.GesamtZuzahlung - 100, 2);
            }
            if (packungen > 0 && testAuswertSatz.Packungen > 0)
            {
              apothekenAuswertSatz.P_Packungen = Tools.round((packungen * 100.00) / testAuswertSatz.Packungen - 100, 2);
            }
            if (rohgewinnNetto > 0 && testAuswertSatz.RohgewinnNetto > 0)
            {
              apothekenAuswertSatz.P_RohgewinnNetto = Tools.round((rohgewinnNetto * 100.00) / testAuswertSatz.RohgewinnNetto - 100, 2); ;
            }
            if (verordnungen > 0 && testAuswertSatz.Verordnungen > 0)
            {
              apothekenAuswertSatz.P_Verordnungen = Tools.round((verordnungen * 100.00) / testAuswertSatz.Verordnungen - 100, 2);
            }
            if (rezeptwert_Q > 0 && testAuswertSatz.Rezeptwert_Q > 0)
            {
              apothekenAuswertSatz.P_Rezeptwert_Q = Tools.round((rezeptwert_Q * 100.00) / testAuswertSatz.Rezeptwert_Q - 100, 2);
            }
            if (apoRohgewinnProPackung_q > 0 && testAuswertSatz.ApoRohgewinnProPackung_Q > 0)
            {
              apothekenAuswertSatz.P_ApoRohgewinnProPackung_Q = Tools.round((apoRohgewinnProPackung_q * 100.00) / testAuswertSatz.ApoRohgewinnProPackung_Q - 100, 2); ;
            }
          }
          // Stored under Periode, the same numbering dicKey uses, so later periods of the same
          // query can find this one. A repeated Periode would make Add throw, but the query groups
          // by the Periode expression, so each value comes back once.
          apothekenAuswertSatzDIC.Add(periode, apothekenAuswertSatz);
        }
        // The reader is closed before doFillBenchmarksTable opens its own readers on the same
        // connection, since a SqlConnection without multiple active result sets allows only one
        // open reader.
        reader.Close();
        reader = null;
        #endregion

        #region die neue Datentabelle erstellen und fuellen

        DataTable dataTable = this.getNewTable();
        // Rows go in using the dictionary's enumeration order; display order comes from the
        // Periode sort set further down, not from insertion.
        foreach (ApothekenAuswertSatz apothekenAuswertSatz in apothekenAuswertSatzDIC.Values)
        {
          setDataRow(dataTable, apothekenAuswertSatz);
        }
        #endregion

        #region falls einzelne Apotheke - zu den Informationen aller aggregierten
        // Benchmarks die Benchmark-Daten sammeln und in die selbe Tabelle
        // einfuegen

        if (this.isEinzelApotheke) {
          // Only a single pharmacy gets benchmark columns; for groups and benchmarks those columns
          // stay DBNull.
          doFillBenchmarksTable(
            sqlConnection, 
            typeOfKennzahl, 
            typeOfZeitraum, 
            vonPeriode,
            bisPeriode,
            dataTable);

          // doFillBenchmarksTable adds placeholder rows marked "TempBench" for periods in which
          // the pharmacy has no data, so later periods can still find prior-year benchmark values.
          // They are removed here once all prefixes are done. Rows that were only added and never
          // accepted leave the table on Delete.
          DataRow[] tempBenchRows = dataTable.Select("PeriodeText = 'TempBench'");
          if (tempBenchRows != null && tempBenchRows.Length > 0) {
            foreach (DataRow tempBenchRow in tempBenchRows) {
              tempBenchRow.Delete();
            }
          }
        }

        #endregion

        // Sorting by Periode descending puts the newest period first, both in the table's default
        // view and in the view returned.
        dataTable.DefaultView.Sort = "[Periode] DESC";
        // The table is placed in a DataSet so that a DataViewManager can create the returned view.
        using (DataSet ds = new DataSet())
        {
          ds.Tables.Add(dataTable);
          DataViewManager dataViewManager = new DataViewManager(ds);
          DataView dataView = dataViewManager.CreateDataView(dataTable);
          dataView.Sort = "[Periode] DESC";
          return dataView;
        }
      }
      finally {
        #region aufraeumen

        // Runs on success and on failure. It closes any reader left open by an exception, closes
        // and disposes the connection, and empties the shared dictionary so the next call starts
        // fresh.
        if (reader != null) { reader.Close(); }
        if (sqlConnection != null) {
          sqlConnection.Close();
          sqlConnection.Dispose();
        }
        apothekenAuswertSatzDIC.Clear();

        #endregion
      }

    } // getDataView

    #endregion

    #region Benchmark-Informationen

    #region doFillBenchmarksTable

    /// <summary>
    /// stellt zu diesem Objekt, wenn es sich auf eine einzelne oder um eine aggregierte
    /// Apotheken handelt, die zugehoerigen Benchmark-Informationen zusammen und fuegt
    /// sie in die uebergebene Tabelle aus und traegt sie in diese ein
    /// </summary>
    /// <param name="con">
    /// Verbindung zur Datenbank
    /// </param>
    /// <param name="typeOfKennzahl">
    /// TypeOfKennzahl (BTM, Misbr, FZ)
    /// </param>
    /// <param name="typeOfZeitraum">
    /// der Zeitraum, fuer den die Daten geholt werden sollen (0-Monat, 1-Quartal, 2-Jahr)
    /// </param>
    /// <param name="dataTable">
    /// Tabelle, in die die Alle Benchmark-Informationen eingefuegt werden sollen
    /// </param>
    private void doFillBenchmarksTable
      (
      SqlConnection con,
      byte typeOfKennzahl,
      byte typeOfZeitraum,
      int vonPeriode, int bisPeriode,
      DataTable dataTable
      ) {
      // One reader per benchmark prefix is opened and closed in turn; if an exception leaves one
      // open, the caller's finally block closes the connection with it.
      SqlDataReader reader = null;
      try {

        // sql keeps its previous text when typeOfZeitraum matches none of the three branches;
        // getDataView has already rejected such values.
        String sql = "";

        #region "identifier" der Benchmarks durchlaufen

        // iterate over all benchmarks
        foreach (String aThisBenchmarkTypesPrefix in ApothekenBenchmark.getBenchmarkTypenPrefixesAsStringArrayList()) {

          #region SQL holen

          // ********************************
          // Monat
          if (typeOfZeitraum == TYPE_OF_ZEITRAUM_MONAT)

            sql =
            "SELECT" + NL +
            "         FLOOR(M.Zeitraum / 100) + 2000                    AS Jahr" + NL +
            "       , M.Zeitraum % 100                                  AS ZeitraumDetailZahl" + NL +
            "       , 200000+M.Zeitraum                                 AS Periode" + NL +
            getSqlSpaltenSelectStatement(true) +
            "       , sum(CASE WHEN (IsNull(M.Rezeptanzahl, 0) = 0 OR" + NL +
            "         IsNull(M.GesamtBrutto, 0) = 0) THEN NULL ELSE Round(CONVERT(real, M.GesamtBrutto) / CONVERT(real, M.Rezeptanzahl), 2) END)" + NL +
            "         AS Rezeptwert_Q" + NL +
            "       , sum(CASE WHEN (IsNull(M.Packungen, 0) = 0 OR" + NL +
            "         IsNull(M.RohgewinnNetto, 0) = 0) THEN NULL ELSE Round(CONVERT(real, M.RohgewinnNetto) / CONVERT(real, M.Packungen), 2) END)" + NL +
            "         AS ApoRohgewinnProPackung_Q" + NL +
            "  FROM" + NL +
            "         Bench..ApoMonat M" + NL +
            " WHERE" + NL +
            "           Identifier = @Identifier" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND 200000+M.Zeitraum BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         FLOOR(M.Zeitraum / 100) + 2000" + NL +
            "       , M.Zeitraum % 100" + NL +
            "       , 200000+M.Zeitraum" + NL +
            "ORDER BY       " + NL +
            "         Periode";

          // ********************************
          // Quartal
          else if (typeOfZeitraum == TYPE_OF_ZEITRAUM_QUARTAL)

            sql =
            "SELECT" + NL +
            "         Jahr                                                             AS Jahr" + NL +
            "       , Quartal                                                          AS ZeitraumDetailZahl" + NL +
            "       , (Jahr * 10) + Quartal                                            AS Periode" + NL +
            getSqlSpaltenSelectStatement(false) +
            "  FROM " + NL +
            "         Bench..ApoQuartal" + NL +
            " WHERE       " + NL +
            "           Identifier = @Identifier" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND (Jahr * 10) + Quartal BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         Jahr           " + NL +
            "       , Quartal" + NL +
            "       , (Jahr * 10) + Quartal" + NL +
            "ORDER BY" + NL +
            "         Periode";

          // ********************************
          // Jahr
          else if (typeOfZeitraum == TYPE_OF_ZEITRAUM_JAHR)

            sql =
            "SELECT" + NL +
            "         Jahr                                                             AS Jahr" + NL +
            "       , Jahr                                                             AS ZeitraumDetailZahl" + NL +
            "       , Jahr                                                             AS Periode" + NL +
            getSqlSpaltenSelectStatement(false) +
            "  FROM" + NL +
            "         Bench..ApoJahr" + NL +
            " WHERE" + NL +
            "           Identifier = @Identifier" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND Jahr BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         Jahr" + NL +
            "ORDER BY" + NL +
            "         Periode";
          #endregion


          // Each query selects one benchmark's rows for the chosen period range and Kennzahl type,
          // using the same Jahr, ZeitraumDetailZahl, Periode and measure aliases as the pharmacy
          // query. In the month query the two quotients are summed per period, while the pharmacy
          // query averages them.
          SqlCommand sqlCommand = con.CreateCommand();
          sqlCommand.CommandText = sql;
          // Only the benchmark identifier is passed as a parameter; a null identifier is sent as
          // an empty string instead of DBNull.
          sqlCommand.Parameters.AddWithValue("@Identifier", getBenchmarkIdentifier(aThisBenchmarkTypesPrefix) ?? "");
          reader = sqlCommand.ExecuteReader();

          while (reader.Read()) {
            int jahr = Tools.getIntField(reader, "Jahr");
            int zeitraum = Tools.getIntField(reader, "ZeitraumDetailZahl");
            String zeitraumDetailText = "TempBench";
            int periode = Tools.getIntField(reader, "Periode");
            String periodeText = "TempBench";

            // dicKey is again the prior-year Periode (202305 to 202205 for months, 20232 to 20222
            // for quarters, 2023 to 2022 for years). Here it selects the prior-year row of the
            // table rather than a dictionary entry.
            int dicKey = 0;
            switch (typeOfZeitraum) {
              case TYPE_OF_ZEITRAUM_MONAT:
                dicKey = ((jahr - 1) * 100) + zeitraum;
                break;
              case TYPE_OF_ZEITRAUM_QUARTAL:
                dicKey = ((jahr - 1) * 10) + zeitraum;
                break;
              case TYPE_OF_ZEITRAUM_JAHR:
                dicKey = (jahr - 1);
                break;
            }

            #region neuen DataRow erstellen oder aus Tabelle lesen

            // Datumsteil im Benchmark-Datenbestand in Table einfügen
            DataRow[] dataRowsWithDatum = dataTable.Select("Periode = " + periode.ToString());
            // The prior-year row may be a pharmacy row or a TempBench row added by an earlier pass
            // of this loop, since each query returns its periods in ascending order.
            DataRow[] lastJahrDataRows = dataTable.Select("Periode = " + dicKey.ToString());

            DataRow dataRow;

            // falls noch nicht in Table vorhanden (neuer Monat/Quartal/Jahr),
            // dann neuen DataRow erzeugen und DatumsTeil eintragen
            if (dataRowsWithDatum == null || dataRowsWithDatum.Length == 0) {
              // A period for which the pharmacy has no figures gets a new row whose measure
              // columns stay DBNull. Both text columns are set to "TempBench" so that getDataView
              // can find and delete the row.
              dataRow = dataTable.NewRow();
              dataRow[ZEITRAUM_JAHR] = jahr;
              dataRow["ZeitraumDetailZahl"] = zeitraum;
              dataRow["ZeitraumDetailText"] = zeitraumDetailText;
              dataRow["Periode"] = periode;
              dataRow["PeriodeText"] = periodeText;
              dataTable.Rows.Add(dataRow);
            }
            // falls schon in Table vorhanden, dann vorhandenen DataRow holen
            else {
              // A Periode appears at most once in the table, because pharmacy rows come from a
              // dictionary keyed by Periode and new rows are only added when no match exists, so
              // the first match is the only one.
              dataRow = dataRowsWithDatum[0];
            }
            #endregion

            #region alle vorhandenen Inhalte in die anderen Datenspalten schreiben

            // For each measure the row receives the benchmark's absolute value under
            // prefix+name+"_ABS" and the pharmacy's percent gap under prefix+name. For two
            // prefixes it also receives the benchmark's year-over-year change under
            // prefix+name+"_P".
            foreach(string aBenchCol in benchColumnsAL)
            {
              double thisVal;
              double lastYearBenchVal;
              double benchVal;

              // DBNull is replaced by 0 in the row itself. A TempBench row therefore ends up with
              // 0 in its own measure columns and never gets a gap percentage, and the type test
              // below sees the column's type instead of DBNull.
              if (dataRow[aBenchCol] == DBNull.Value)
                dataRow[aBenchCol] = 0;

              // The branch follows the column type from getNewTable. Rezeptanzahl, Packungen and
              // Verordnungen are Int32, and so are their _ABS columns, which is why the unboxing
              // casts to int match.
              if (dataRow[aBenchCol].GetType() == Type.GetType("System.Int32"))
              {
                if (dataRow[aBenchCol] == DBNull.Value)
                  thisVal = 0;
                else
                  thisVal = (int)dataRow[aBenchCol];
                
                if (lastJahrDataRows.Length == 0 || lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] == DBNull.Value)
                  lastYearBenchVal = 0;
                else
                  lastYearBenchVal = (int)lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"];

                benchVal = Tools.getIntField(reader, aBenchCol);
                dataRow[aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] = benchVal;
              }
              else if (reader.GetFieldType(reader.GetOrdinal(aBenchCol)) == Type.GetType("System.Double"))
              {
                // Reached when the reader reports a double for this measure; the row value and the
                // prior-year _ABS value are unboxed as double, matching their Double columns.
                if (dataRow[aBenchCol] == DBNull.Value)
                  thisVal = 0;
                else
                  thisVal = (double)dataRow[aBenchCol];

                if (lastJahrDataRows.Length == 0 || lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] == DBNull.Value)
                  lastYearBenchVal = 0;
                else
                  lastYearBenchVal = (double)lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"];

                benchVal = Tools.getDoubleField(reader, aBenchCol);
                dataRow[aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] = benchVal;
              }
              else // decimal und evtl. auch nicht gefundene, vielleicht muessten wir dann hier noch mehr Abfangen
              {
                // Any other reader type is read as decimal and converted to double before it is
                // stored.
                if (dataRow[aBenchCol] == DBNull.Value)
                  thisVal = 0;
                else
                  thisVal = (double)dataRow[aBenchCol];

                if (lastJahrDataRows.Length == 0 || lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] == DBNull.Value)
                  lastYearBenchVal = 0;
                else
                  lastYearBenchVal = (double)lastJahrDataRows[0][aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"];

                benchVal = (double)Tools.getDecimalField(reader, aBenchCol);
                dataRow[aThisBenchmarkTypesPrefix + aBenchCol + "_ABS"] = benchVal;
              }


              // Gap between pharmacy and benchmark in percent: 80 against a benchmark of 100 gives
              // 80*100/100-100 = -20.00. If either side is 0, the column keeps its previous
              // content.
              if (thisVal > 0 && benchVal > 0)
              {
                dataRow[aThisBenchmarkTypesPrefix + aBenchCol] = Tools.round(thisVal * 100.00 / benchVal - 100, 2);
              }
              // Only the B_BU_ and B_RE_ prefixes have _P columns in getNewTable, and for them the
              // benchmark's own change is computed: 110 in this period against 100 in the
              // prior-year row gives 10.00. Without a prior-year row lastYearBenchVal is 0 and
              // nothing is written.
              if (aThisBenchmarkTypesPrefix == "B_BU_" ||
                 aThisBenchmarkTypesPrefix == "B_RE_")
              {
                if (benchVal > 0 && lastYearBenchVal > 0)
                {
                  dataRow[aThisBenchmarkTypesPrefix + aBenchCol + "_P"] = Tools.round(benchVal * 100.00 / lastYearBenchVal - 100, 2);
                }

              }
            }

            #endregion
          }
          // Closing here frees the connection for the next prefix's reader.
          reader.Close();
        } // foreach (String identifier ...

        #endregion
      }
      catch (Exception) {
        // Rethrows the original exception unchanged, with its stack trace.
        throw;
      }
    } // doFillBenchmarksTable

    #endregion

    #endregion

    #endregion

    #region SQL-Statement und Hilfsmethoden

    #region getSQLStatement

    /// <summary>
    /// ermittelt das SQL-Statement abhaengig davon, ob einzelnen oder gruppierte
    /// Apotheken angezeigt werden soll
    /// </summary>
    /// <param name="typeOfZeitraum">
    /// gibt an, ob Daten per Monat, Quartal, oder per Jahr benutzt werden sollen
    /// </param>
    /// <returns>
    /// zu verwendendes SQL-Statement
    /// </returns>
    private String getSQLStatement(
      byte typeOfKennzahl,
      byte typeOfZeitraum,
      int vonPeriode, int bisPeriode)
    {
      // Every value is concatenated into the SQL text: the IN list from getIdentifiers, the
      // Kennzahl byte and both period bounds as integers.
      string sql = null;

      switch (typeOfZeitraum) {

        #region Monat

        // Month rows come from ApoMonat, where Zeitraum holds a two-digit year times 100 plus the
        // month. Zeitraum 2305 gives Jahr 2023, ZeitraumDetailZahl 5 and Periode 202305, so
        // vonPeriode and bisPeriode must be YYYYMM. The two quotients are averaged from per-row
        // ratios; rows lacking either operand become NULL and are left out of avg.
        case TYPE_OF_ZEITRAUM_MONAT:
          sql =
            "SELECT" + NL +
            "         FLOOR(M.Zeitraum / 100) + 2000                    AS Jahr" + NL +
            "       , M.Zeitraum % 100                                  AS ZeitraumDetailZahl" + NL +
            "       , MB.MonatShortName                                 AS ZeitraumDetailText" + NL +
            "       , 200000+M.Zeitraum                                 AS Periode" + NL +
            "       , MB.MonatShortName + ' ' + Convert(varchar, FLOOR(M.Zeitraum / 100) + 2000)  AS PeriodeText" + NL +
            getSqlSpaltenSelectStatement(true) +
            "       , avg(CASE WHEN (IsNull(M.Rezeptanzahl, 0) = 0 OR" + NL +
            "         IsNull(M.GesamtBrutto, 0) = 0) THEN NULL ELSE Round(CONVERT(real, M.GesamtBrutto) / CONVERT(real, M.Rezeptanzahl), 2) END)" + NL +
            "         AS Rezeptwert_Q" + NL +
            "       , avg(CASE WHEN (IsNull(M.Packungen, 0) = 0 OR" + NL +
            "         IsNull(M.RohgewinnNetto, 0) = 0) THEN NULL ELSE Round(CONVERT(real, M.RohgewinnNetto) / CONVERT(real, M.Packungen), 2) END)" + NL +
            "         AS ApoRohgewinnProPackung_Q" + NL +
            "  FROM" + NL +
            "         ApoMonat M JOIN stamm..MonatsBez MB" + NL +
            "    ON" + NL +
            "         M.Zeitraum % 100 = MB.Monat" + NL +
            " WHERE" + NL +
            "           Identifier IN (" + getIdentifiers() + ")" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND 200000+M.Zeitraum BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         FLOOR(M.Zeitraum / 100) + 2000" + NL +
            "       , M.Zeitraum % 100" + NL +
            "       , MB.MonatShortName" + NL +
            "       , 200000+M.Zeitraum" + NL +
            "       , MB.MonatShortName + ' ' + Convert(varchar, FLOOR(M.Zeitraum / 100) + 2000) " + NL +
            "ORDER BY       " + NL +
            "         Periode";
          break;

        #endregion

        #region Quartal

        // Quarter rows use Periode = Jahr*10 + Quartal, so quarter 2 of 2023 is 20232 and the
        // bounds must use that form; the texts read "2Q" and "2Q 2023".
        case TYPE_OF_ZEITRAUM_QUARTAL:
          sql =
            "SELECT" + NL +
            "         Jahr                                                             AS Jahr" + NL +
            "       , Quartal                                                          AS ZeitraumDetailZahl" + NL +
            "       , Convert(varchar(3), Convert(char(1), Quartal) + 'Q')             AS ZeitraumDetailText" + NL +
            "       , (Jahr * 10) + Quartal                                            AS Periode" + NL +
            "       , Convert(varchar(10), Convert(char(1), Quartal) + 'Q ' + Convert(varchar, Jahr))  AS PeriodeText" + NL +
            getSqlSpaltenSelectStatement(false) +
            "  FROM " + NL +
            "         ApoQuartal" + NL +
            " WHERE       " + NL +
            "           Identifier IN (" + getIdentifiers() + ")" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND (Jahr * 10) + Quartal BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         Jahr           " + NL +
            "       , Quartal" + NL +
            "       , Convert(varchar(3), Convert(char(1), Quartal) + 'Q')" + NL +
            "       , (Jahr * 10) + Quartal" + NL +
            "       , Convert(varchar(10), Convert(char(1), Quartal) + 'Q ' + Convert(varchar, Jahr))" + NL +
            "ORDER BY" + NL +
            "         Periode";
          break;

        #endregion

        #region Jahr

        // Year rows use the year itself as Periode, detail number and text, so the bounds are
        // plain years.
        case TYPE_OF_ZEITRAUM_JAHR:
          sql =
            "SELECT" + NL +
            "         Jahr                                                             AS Jahr" + NL +
            "       , Jahr                                                             AS ZeitraumDetailZahl" + NL +
            "       , Convert(char(4), Jahr)                                           AS ZeitraumDetailText" + NL +
            "       , Jahr                                                             AS Periode" + NL +
            "       , Convert(char(4), Jahr)                                           AS PeriodeText" + NL +
            getSqlSpaltenSelectStatement(false) +
            "  FROM" + NL +
            "         ApoJahr" + NL +
            " WHERE" + NL +
            "           Identifier IN (" + getIdentifiers() + ")" + NL +
            "       AND TypeOfKennzahl = " + typeOfKennzahl.ToString() + NL +
            "       AND Jahr BETWEEN " + vonPeriode.ToString() + " AND " + bisPeriode.ToString() + NL +
            " GROUP BY" + NL +
            "         Jahr" + NL +
            "       , Jahr" + NL +
            "       , Convert(char(4), Jahr)" + NL +
            "       , Jahr" + NL +
            "       , Convert(char(4), Jahr)" + NL +
            "ORDER BY" + NL +
            "         Periode";
          break;

        #endregion
      }
      // Stays null for an unknown typeOfZeitraum; getDataView rejects those codes before calling.
      return sql;
    } 

    #endregion

    #region getSqlSpaltenSelectStatement

    /// <summary>
    /// liefert die Ausgabespalten des bearbeiteten Statements zurueck
    /// </summary>
    /// <returns>
    /// Liste der zu holenden Ausgabespalten (ohne 'SELECT')
    /// </returns>
    private string getSqlSpaltenSelectStatement(bool isMonat)
    {
      // The month query computes the two _Q averages itself; for quarters and years they are read
      // as stored and averaged.
      return
        "       , sum(Rezeptanzahl)                       AS Rezeptanzahl" + NL +
        "       , sum(GesamtBrutto)                       AS GesamtBrutto" + NL +
        "       , sum(GesamtZuzahlung)                    AS GesamtZuzahlung" + NL +
        "       , sum(Packungen)                          AS Packungen" + NL +
        "       , sum(RohgewinnNetto)                     AS RohgewinnNetto" + NL +
        "       , sum(Verordnungen)                       AS Verordnungen" + NL +
        (!isMonat ? "       , avg(Rezeptwert_Q)                       AS Rezeptwert_Q" + NL +
        "       , avg(ApoRohgewinnProPackung_Q)            AS ApoRohgewinnProPackung_Q" : "") + NL;
    }
    #endregion

    #endregion

    #region
    /// <summary>
    /// Untersucht den augerufenen "typeofZeitraum" (Monat, Quartal, Jahr) und passt den Anzeigezeitraum bei notwendigkeit an.
    /// it z.B. zu früher abzurechnen Monaten, Quartalen, Jahren.
    /// 
    /// Diese intern verwendete Methode passt den Anzeigezeitraum der betroffenen Daten an, falls das Abrechnungsdatum
    /// dies erfordert.
    /// </summary>
    /// <param name="typeOfKennzahl">Kennzahl, die angezeigt wird.</param>
    /// <param name="typeOfZeitraum">Zeitraum (0-Monat, 1-Quartal, 2-Jahr)</param>
    public void doVorjahrAnpassen(byte typeOfKennzahl, byte typeOfZeitraum, DataView newDataView)
    {
      // Today's month as a YYYYMM number, for example 202406; it is compared with the first
      // pharmacy's billing month to decide whether to recompute.
      int thisZeitraum = Convert.ToInt32(DateTime.Today.ToString("yyyyMM"));
      DataView lastDataView;

      switch (typeOfZeitraum) {
        case TYPE_OF_ZEITRAUM_MONAT:
          // keine Anpassung notwendig
          break;
        // Quarter and year views are only recomputed when the first pharmacy's billing month lies
        // before the current month; benchmark instances have no pharmacies and are skipped.
        case TYPE_OF_ZEITRAUM_QUARTAL:
        case TYPE_OF_ZEITRAUM_JAHR:
          // prüfe, ob eine Anpassung notwendig ist
          if (this.Apotheken != null &&
              this.Apotheken.Length >= 1 &&
              this.Apotheken[0].AbrechnungsMonatJJJJMM < thisZeitraum)
          {
            // lese das Vorjahr ein (voller Update): Update (2) + Vorjahr (100) + ersten Monat (01, 04)
            int vonPeriode;
            int bisPeriode;

            if (typeOfZeitraum == TYPE_OF_ZEITRAUM_QUARTAL) {
              // Start of the comparison window: the first month of the billing month's quarter,
              // one year back. Billing month 202405 in year 2024: (5-1)/3+1 = 2 and 2*3-2 = 4, so
              // vonPeriode is 202304 and bisPeriode is 202405.
              vonPeriode =
                ((this.Apotheken[0].AbrechnungsJahrJJJJ - 1) * 100) +
                    (((this.Apotheken[0].AbrechnungsMonatJJJJMM % 100 - 1) / 3 + 1) * 3 - 2);
              bisPeriode = this.Apotheken[0].AbrechnungsMonatJJJJMM;
            }
            else {
              // TYPE_OF_ZEITRAUM_JAHR
              vonPeriode = ((this.Apotheken[0].AbrechnungsJahrJJJJ - 1) * 100) + 1;
              // For years the window starts in January of the prior year: billing month 202405
              // gives 202301 to 202405.
              bisPeriode = this.Apotheken[0].AbrechnungsMonatJJJJMM;
            }

            // Re-reads the window as months through getDataView, which for a single pharmacy also
            // fills the benchmark columns of those months; that call empties the shared dictionary
            // again when it finishes.
            lastDataView = this.getDataView(typeOfKennzahl, TYPE_OF_ZEITRAUM_MONAT, vonPeriode, bisPeriode);

            // lastDataView: aus den Monaten die runden Quartals/Jahreswerte bilden
            if (newDataView.Table.Rows.Count > 0) {
              // The row rewritten is the last one in the table's row order, not in the view's sort
              // order.
              DataRow newDataRow = newDataView.Table.Rows[newDataView.Table.Rows.Count - 1];

              // Periode >= vonPeriode+100 keeps the months of the current year's span, and Periode
              // <= bisPeriode-100 keeps those of the prior year's span. With 202304 to 202405 that
              // is 202404 and 202405 against 202304 and 202305.
              DataRow[] lastDataRowCompleteQPeriods = lastDataView.Table.Select("Periode >= " + (vonPeriode + 100).ToString());
              DataRow[] lastDataRowIncompleteQPeriods = lastDataView.Table.Select("Periode <= " + (bisPeriode - 100).ToString());

              // Iteration ueber alle BenchSpalten
              foreach (String aBenchCol in benchColumnsAL) {
                // fromVon sums the measure over the current span and fromDiff over the prior-year
                // span; the two quotient measures are summed the same way as the others.
                double fromVon = 0;
                double fromDiff = 0;

                // iterate over completeQPeriods
                foreach (DataRow aDataRow in lastDataRowCompleteQPeriods) {
                  // Int32 values are read as int; everything else, DBNull included, goes through
                  // getDoubleFromColumn.
                  if (aDataRow[aBenchCol].GetType() == Type.GetType("System.Int32")) {
                    fromVon = fromVon + Tools.getInt32FromColumn(aDataRow, aBenchCol);
                  }
                  else {
                    fromVon = fromVon + Tools.getDoubleFromColumn(aDataRow, aBenchCol);
                  }
                } // foreach (DataRow aDataRow ...

                // iterate over incompleteQPeriods
                foreach (DataRow aDataRow in lastDataRowIncompleteQPeriods) {
                  if (aDataRow[aBenchCol].GetType() == Type.GetType("System.Int32")) {
                    fromDiff = fromDiff + Tools.getInt32FromColumn(aDataRow, aBenchCol);
                  }
                  else {
                    fromDiff = fromDiff + Tools.getDoubleFromColumn(aDataRow, aBenchCol);
                  }
                } // foreach (DataRow aDataRow ...


                // Overwrites the row's P_ column: 150 in the current span against 120 a year
                // earlier gives 25.00. If either sum is 0, the existing value stays.
                if (fromVon > 0 && fromDiff > 0) {
                  newDataRow["P_" + aBenchCol] = Tools.round((fromVon * 100.00) / fromDiff - 100, 2);
                }
              } // foreach(String aBenchCol ...

              // lastDataView: aus Monaten die Quartals/Jahreswerte der Benchmarks bilden
              foreach (String benchmarkTypePrefix in ApothekenBenchmark.getBenchmarkTypenPrefixesAsStringArrayList()) {

                foreach (String aBenchCol in benchColumnsAL) {
                  // The two "_Q" measures are skipped here, so their benchmark columns keep the
                  // values from the quarter or year query.
                  if (aBenchCol.IndexOf("_Q") <= 0) {
                    double benchVon = 0;
                    double benchDiff = 0;
                    double thisVon = 0;

                    // iterate over completeQPeriods
                    foreach (DataRow aDataRow in lastDataRowCompleteQPeriods) {
                      // A row is skipped only when both the pharmacy value and the benchmark's
                      // _ABS value are DBNull; otherwise the type of whichever is present decides
                      // between int and double reading for both.
                      Type valType = aDataRow[aBenchCol].GetType();
                      if (valType == Type.GetType("System.DBNull")) {
                        valType = aDataRow[benchmarkTypePrefix + aBenchCol + "_ABS"].GetType();
                        if (valType == Type.GetType("System.DBNull")) {
                          continue;
                        }
                      }
                      if (valType == Type.GetType("System.Int32")) {
                        thisVon = thisVon + Tools.getInt32FromColumn(aDataRow, aBenchCol);
                        benchVon = benchVon + Tools.getInt32FromColumn(aDataRow, benchmarkTypePrefix + aBenchCol + "_ABS");
                      }
                      else {
                        thisVon = thisVon + Tools.getDoubleFromColumn(aDataRow, aBenchCol);
                        benchVon = benchVon + Tools.getDoubleFromColumn(aDataRow, benchmarkTypePrefix + aBenchCol + "_ABS");
                      }
                    } // foreach (DataRow aDataRow ...

                    // iterate over incompleteQPeriods
                    foreach (DataRow aDataRow in lastDataRowIncompleteQPeriods) {
                      // benchDiff sums the benchmark's _ABS values over the prior-year span, typed
                      // by the _ABS column itself.
                      if (aDataRow[benchmarkTypePrefix + aBenchCol + "_ABS"].GetType() == Type.GetType("System.Int32")) {
                        benchDiff = benchDiff + Tools.getInt32FromColumn(aDataRow, benchmarkTypePrefix + aBenchCol + "_ABS");
                      }
                      else {
                        benchDiff = benchDiff + Tools.getDoubleFromColumn(aDataRow, benchmarkTypePrefix + aBenchCol + "_ABS");
                      }
                    } // foreach (DataRow aDataRow ...

                    // The benchmark's absolute value for the current span replaces the row's _ABS
                    // value; the gap percentage follows the same rule as in doFillBenchmarksTable.
                    newDataRow[benchmarkTypePrefix + aBenchCol + "_ABS"] = benchVon;
                    if (thisVon > 0 && benchVon > 0) {
                      newDataRow[benchmarkTypePrefix + aBenchCol] = Tools.round((thisVon * 100.00) / benchVon - 100, 2);
                    }

                    // As in doFillBenchmarksTable, only B_BU_ and B_RE_ get a _P value, comparing
                    // the benchmark's current span with its prior-year span.
                    if (benchmarkTypePrefix == "B_BU_" ||
                        benchmarkTypePrefix == "B_RE_")
                    {
                      if (benchVon > 0 && benchDiff > 0) {
                        newDataRow[benchmarkTypePrefix + aBenchCol + "_P"] = Tools.round((benchVon * 100.00) / benchDiff - 100, 2);
                      }
                    }
                  }
                } // foreach(String aBenchCol ...
              } // foreach(String benchmarkTypenIdentifier ...
            }
          }
          break;
        // Rejects any other code, as getDataView does.
        default:
          // Fehler
          throw new UngueltigerTypeOfZeitraumException("Unbekannter TypeOfZeitraum: " + typeOfZeitraum.ToString());
      }

    }
    #endregion

    #region Hilfsmethoden

    #region Tabelle
    /// <summary>
    /// Builds the empty result table. For each of the eight measures it holds the own value and a
    /// P_ year-over-year percent. For each of the prefixes B_BU_, B_KS_, B_KR_, B_KL_ and B_RE_ it
    /// holds a gap percentage and an _ABS benchmark value, with _P columns for B_BU_ and B_RE_
    /// only. Every prefix from ApothekenBenchmark and every name in benchColumnsAL must have these
    /// columns, because rows are addressed by built names and a missing name throws.
    /// </summary>
    private DataTable getNewTable()
    {
      // The _ABS columns of Rezeptanzahl, Packungen and Verordnungen are Int32 like their own
      // columns, and the int casts in doFillBenchmarksTable rely on that; all percentages are
      // Double.
      return new DataTable() {
        Columns = {
          {ZEITRAUM_JAHR, Type.GetType("System.Int32")},
          {"ZeitraumDetailZahl", Type.GetType("System.Int32")},
          {"ZeitraumDetailText", Type.GetType("System.String")},
          {"Periode", Type.GetType("System.Int32")},
          {"PeriodeText", Type.GetType("System.String")},
          
          {COLUMN_REZEPTANZAHL,        Type.GetType("System.Int32")},
          {"P_Rezeptanzahl",           Type.GetType("System.Double")},         
          {"B_BU_Rezeptanzahl",        Type.GetType("System.Double")},
          {"B_KS_Rezeptanzahl",        Type.GetType("System.Double")},
          {"B_KR_Rezeptanzahl",        Type.GetType("System.Double")},
          {"B_KL_Rezeptanzahl",        Type.GetType("System.Double")},
          {"B_RE_Rezeptanzahl",        Type.GetType("System.Double")},
          {"B_BU_Rezeptanzahl_ABS",    Type.GetType("System.Int32")},
          {"B_KS_Rezeptanzahl_ABS",    Type.GetType("System.Int32")},
          {"B_KR_Rezeptanzahl_ABS",    Type.GetType("System.Int32")},
          {"B_KL_Rezeptanzahl_ABS",    Type.GetType("System.Int32")},
          {"B_RE_Rezeptanzahl_ABS",    Type.GetType("System.Int32")},
          {"B_BU_Rezeptanzahl_P",      Type.GetType("System.Double")},
          {"B_RE_Rezeptanzahl_P",      Type.GetType("System.Double")},
          
          {COLUMN_GESAMTBRUTTO,           Type.GetType("System.Double")},
          {"P_GesamtBrutto",           Type.GetType("System.Double")},
          {"B_BU_GesamtBrutto",        Type.GetType("System.Double")},
          {"B_KS_GesamtBrutto",        Type.GetType("System.Double")},
          {"B_KR_GesamtBrutto",        Type.GetType("System.Double")},
          {"B_KL_GesamtBrutto",        Type.GetType("System.Double")},
          {"B_RE_GesamtBrutto",        Type.GetType("System.Double")},
          {"B_BU_GesamtBrutto_ABS",    Type.GetType("System.Double")},
          {"B_KS_GesamtBrutto_ABS",    Type.GetType("System.Double")},
          {"B_KR_GesamtBrutto_ABS",    Type.GetType("System.Double")},
          {"B_KL_GesamtBrutto_ABS",    Type.GetType("System.Double")},
          {"B_RE_GesamtBrutto_ABS",    Type.GetType("System.Double")},
          {"B_BU_GesamtBrutto_P",      Type.GetType("System.Double")},
          {"B_RE_GesamtBrutto_P",      Type.GetType("System.Double")},
          
          {COLUMN_GESAMTZUZAHLUNG,        Type.GetType("System.Double")},
          {"P_GesamtZuzahlung",         Type.GetType("System.Double")},
          {"B_BU_GesamtZuzahlung",      Type.GetType("System.Double")},
          {"B_KS_GesamtZuzahlung",      Type.GetType("System.Double")},
          {"B_KR_GesamtZuzahlung",      Type.GetType("System.Double")},
          {"B_KL_GesamtZuzahlung",      Type.GetType("System.Double")},
          {"B_RE_GesamtZuzahlung",      Type.GetType("System.Double")},
          {"B_BU_GesamtZuzahlung_ABS",  Type.GetType("System.Double")},
          {"B_KS_GesamtZuzahlung_ABS",  Type.GetType("System.Double")},
          {"B_KR_GesamtZuzahlung_ABS",  Type.GetType("System.Double")},
          {"B_KL_GesamtZuzahlung_ABS",  Type.GetType("System.Double")},
          {"B_RE_GesamtZuzahlung_ABS",  Type.GetType("System.Double")},
          {"B_BU_GesamtZuzahlung_P",    Type.GetType("System.Double")},
          {"B_RE_GesamtZuzahlung_P",    Type.GetType("System.Double")},
          
          {COLUMN_PACKUNGEN,      Type.GetType("System.Int32")},
          {"P_Packungen",       Type.GetType("System.Double")},
          {"B_BU_Packungen",    Type.GetType("System.Double")},
          {"B_KS_Packungen",    Type.GetType("System.Double")},
          {"B_KR_Packungen",    Type.GetType("System.Double")},
          {"B_KL_Packungen",    Type.GetType("System.Double")},
          {"B_RE_Packungen",    Type.GetType("System.Double")},
          {"B_BU_Packungen_ABS",Type.GetType("System.Int32")},
          {"B_KS_Packungen_ABS",Type.GetType("System.Int32")},
          {"B_KR_Packungen_ABS",Type.GetType("System.Int32")},
          {"B_KL_Packungen_ABS",Type.GetType("System.Int32")},
          {"B_RE_Packungen_ABS",Type.GetType("System.Int32")},
          {"B_BU_Packungen_P",  Type.GetType("System.Double")},
          {"B_RE_Packungen_P",  Type.GetType("System.Double")},
          
          {COLUMN_ROHGEWINNNETTO,               Type.GetType("System.Double")},
          {"P_RohgewinnNetto",               Type.GetType("System.Double")},
          {"B_BU_RohgewinnNetto",            Type.GetType("System.Double")},
          {"B_KS_RohgewinnNetto",            Type.GetType("System.Double")},
          {"B_KR_RohgewinnNetto",            Type.GetType("System.Double")},
          {"B_KL_RohgewinnNetto",            Type.GetType("System.Double")},
          {"B_RE_RohgewinnNetto",            Type.GetType("System.Double")},
          {"B_BU_RohgewinnNetto_ABS",        Type.GetType("System.Double")},
          {"B_KS_RohgewinnNetto_ABS",        Type.GetType("System.Double")},
          {"B_KR_RohgewinnNetto_ABS",        Type.GetType("System.Double")},
          {"B_KL_RohgewinnNetto_ABS",        Type.GetType("System.Double")},
          {"B_RE_RohgewinnNetto_ABS",        Type.GetType("System.Double")},
          {"B_BU_RohgewinnNetto_P",          Type.GetType("System.Double")},
          {"B_RE_RohgewinnNetto_P",          Type.GetType("System.Double")},
          
          {COLUMN_VERORDNUNGEN,            Type.GetType("System.Int32")},
          {"P_Verordnungen",            Type.GetType("System.Double")},
          {"B_BU_Verordnungen",         Type.GetType("System.Double")},
          {"B_KS_Verordnungen",         Type.GetType("System.Double")},
          {"B_KR_Verordnungen",         Type.GetType("System.Double")},
          {"B_KL_Verordnungen",         Type.GetType("System.Double")},
          {"B_RE_Verordnungen",         Type.GetType("System.Double")},
          {"B_BU_Verordnungen_ABS",     Type.GetType("System.Int32")},
          {"B_KS_Verordnungen_ABS",     Type.GetType("System.Int32")},
          {"B_KR_Verordnungen_ABS",     Type.GetType("System.Int32")},
          {"B_KL_Verordnungen_ABS",     Type.GetType("System.Int32")},
          {"B_RE_Verordnungen_ABS",     Type.GetType("System.Int32")},
          {"B_BU_Verordnungen_P",       Type.GetType("System.Double")},
          {"B_RE_Verordnungen_P",       Type.GetType("System.Double")},
          
          {COLUMN_REZEPTWERT_Q,           Type.GetType("System.Double")},
          {"P_Rezeptwert_Q",           Type.GetType("System.Double")},
          {"B_BU_Rezeptwert_Q",        Type.GetType("System.Double")},
          {"B_KS_Rezeptwert_Q",        Type.GetType("System.Double")},
          {"B_KR_Rezeptwert_Q",        Type.GetType("System.Double")},
          {"B_KL_Rezeptwert_Q",        Type.GetType("System.Double")},
          {"B_RE_Rezeptwert_Q",        Type.GetType("System.Double")},
          {"B_BU_Rezeptwert_Q_ABS",    Type.GetType("System.Double")},
          {"B_KS_Rezeptwert_Q_ABS",    Type.GetType("System.Double")},
          {"B_KR_Rezeptwert_Q_ABS",    Type.GetType("System.Double")},
          {"B_KL_Rezeptwert_Q_ABS",    Type.GetType("System.Double")},
          {"B_RE_Rezeptwert_Q_ABS",    Type.GetType("System.Double")},
          {"B_BU_Rezeptwert_Q_P",      Type.GetType("System.Double")},
          {"B_RE_Rezeptwert_Q_P",      Type.GetType("System.Double")},

          {COLUMN_APOROHGEWINNPROPACKUNG_Q,           Type.GetType("System.Double")},
          {"P_ApoRohgewinnProPackung_Q",           Type.GetType("System.Double")},
          {"B_BU_ApoRohgewinnProPackung_Q",        Type.GetType("System.Double")},
          {"B_KS_ApoRohgewinnProPackung_Q",        Type.GetType("System.Double")},
          {"B_KR_ApoRohgewinnProPackung_Q",        Type.GetType("System.Double")},
          {"B_KL_ApoRohgewinnProPackung_Q",        Type.GetType("System.Double")},
          {"B_RE_ApoRohgewinnProPackung_Q",        Type.GetType("System.Double")},
          {"B_BU_ApoRohgewinnProPackung_Q_ABS",    Type.GetType("System.Double")},
          {"B_KS_ApoRohgewinnProPackung_Q_ABS",    Type.GetType("System.Double")},
          {"B_KR_ApoRohgewinnProPackung_Q_ABS",    Type.GetType("System.Double")},
          {"B_KL_ApoRohgewinnProPackung_Q_ABS",    Type.GetType("System.Double")},
          {"B_RE_ApoRohgewinnProPackung_Q_ABS",    Type.GetType("System.Double")},
          {"B_BU_ApoRohgewinnProPackung_Q_P",      Type.GetType("System.Double")},
          {"B_RE_ApoRohgewinnProPackung_Q_P",      Type.GetType("System.Double")},
        }
      };
    }
    #endregion
    
    /// <summary>
    /// Copies one ApothekenAuswertSatz into a new row. Only the own values and their P_ columns are
    /// set; every benchmark column stays DBNull until doFillBenchmarksTable writes it.
    /// </summary>
    private void setDataRow(DataTable table, ApothekenAuswertSatz apothekenAuswertSatz)
    {
      DataRow aNewRow = table.NewRow();

      // Informationen ohne Benchmark einfügen
      aNewRow[ZEITRAUM_JAHR] = apothekenAuswertSatz.Jahr;
      aNewRow["ZeitraumDetailZahl"] = apothekenAuswertSatz.ZeitraumDetailZahl;
      aNewRow["ZeitraumDetailText"] = apothekenAuswertSatz.ZeitraumDetailText;
      aNewRow["Periode"] = apothekenAuswertSatz.Periode;
      aNewRow["PeriodeText"] = apothekenAuswertSatz.PeriodeText;
      aNewRow[COLUMN_REZEPTANZAHL] = Tools.setNullOrValue(apothekenAuswertSatz.Rezeptanzahl);
      aNewRow["P_Rezeptanzahl"] = Tools.setNullOrValue(apothekenAuswertSatz.P_Rezeptanzahl);
      aNewRow[COLUMN_GESAMTBRUTTO] = Tools.setNullOrValue(apothekenAuswertSatz.GesamtBrutto);
      aNewRow["P_GesamtBrutto"] = Tools.setNullOrValue(apothekenAuswertSatz.P_GesamtBrutto);
      aNewRow[COLUMN_GESAMTZUZAHLUNG] = Tools.setNullOrValue(apothekenAuswertSatz.GesamtZuzahlung);
      aNewRow["P_GesamtZuzahlung"] = Tools.setNullOrValue(apothekenAuswertSatz.P_GesamtZuzahlung);
      aNewRow[COLUMN_PACKUNGEN] = Tools.setNullOrValue(apothekenAuswertSatz.Packungen);
      aNewRow["P_Packungen"] = Tools.setNullOrValue(apothekenAuswertSatz.P_Packungen);
      aNewRow[COLUMN_ROHGEWINNNETTO] = Tools.setNullOrValue(apothekenAuswertSatz.RohgewinnNetto);
      aNewRow["P_RohgewinnNetto"] = Tools.setNullOrValue(apothekenAuswertSatz.P_RohgewinnNetto);
      aNewRow[COLUMN_VERORDNUNGEN] = Tools.setNullOrValue(apothekenAuswertSatz.Verordnungen);
      aNewRow["P_Verordnungen"] = Tools.setNullOrValue(apothekenAuswertSatz.P_Verordnungen);
      aNewRow[COLUMN_REZEPTWERT_Q] = Tools.setNullOrValue(apothekenAuswertSatz.Rezeptwert_Q);
      aNewRow["P_Rezeptwert_Q"] = Tools.setNullOrValue(apothekenAuswertSatz.P_Rezeptwert_Q);
      aNewRow[COLUMN_APOROHGEWINNPROPACKUNG_Q] = Tools.setNullOrValue(apothekenAuswertSatz.ApoRohgewinnProPackung_Q);
      aNewRow["P_ApoRohgewinnProPackung_Q"] = Tools.setNullOrValue(apothekenAuswertSatz.P_ApoRohgewinnProPackung_Q);

      // The row is added at once. doFillBenchmarksTable expects one row per Periode, so this must
      // run only once for each period.
      table.Rows.Add(aNewRow);
    }

    #endregion
  }
}
